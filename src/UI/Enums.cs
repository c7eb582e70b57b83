/*
 * Defines behavior-free UI enums for menu screens, visible error kinds, UI sounds, sides, tutorial
 * triggers, info tabs and card highlight styles.
 */
using UnityEngine;

namespace RenraVio.UI
{
    public enum UIMenuType
    {
        SplashScreen,
        MainMenu,
        UnlockScreen,
        Collection,
        CollectionItem,
        ComingSoon,
        PreMatch,
        ManageTeam,
        ChallengeScreen,
        BattleScreen,
        MatchEnd,
        PauseScreen,
        SkillDetails,
        Settings,
        LoginScreen,
        Loading,
        StatusFeedback,
        UserConfirmation,
        BattleLoading,
        ElementsRelations,
        LogoScreen,
        /// <summary>
        /// NONE is -1, below SplashScreen's implicit 0, so it never matches a listed screen.
        /// </summary>
        NONE = -1
    }
    public enum VisibleErrorType
    {
        ServerError,
        ServerSync,
        InternetError,
        UserPassWrong,
        InvalidCode,
        DuplicatedCode,
        BlockedUser,
        NoOnlineBattle,
        NoOnlineRewards,
        Version
    }
    public enum UISound
    {
        Generic,
        Confirm,
        BackExit,
        ContextualMenu,
        Success,
        Error,
        /// <summary>
        /// NONE is fixed at 100, apart from the sequential sounds 0 through 5.
        /// </summary>
        NONE = 100
    }
    public enum SideDirection
    {
        Right,
        Left
    }
    public enum TutorialTrigger
    {
        Timed,
        ClickAnywhere,
        /// <summary>
        /// Custom is pinned at 100, while Timed and ClickAnywhere take 0 and 1.
        /// </summary>
        Custom = 100
    }

    public enum InfoTabType
    {
        Info,
        Combat
    }
    public enum CardHighlightType
    {
        Selection,
        Glow
    }
}
