/*
 * Runs a two-team battle on Unity's fixed timestep: it builds the player and enemy teams, queues
 * action requests raised by teams and units, and releases them through a coroutine once their
 * gating checks pass. Team and unit events feed HandleActionRequest, which orders pendingActions.
 * CheckPerformActionsCO starts queued requests, and FinishAction removes them and restarts ticking
 * once no turn-based request remains. FixedUpdate advances battle ticks through NextTick, scaled
 * by battleSpeedFactor, until some team has no living unit; then EndBattle records the match
 * result. InitialiseBattle must run before PrepareBattle and StartBattle, because it fills
 * battleTeams and starts the coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.Battle
{
    /// <summary>
    /// Single scene-wide battle controller, reached through MonoSingleton&lt;BattleManager&gt;.I by
    /// ActionRequest and presumably by other code.
    /// </summary>
    public class BattleManager : MonoSingleton<BattleManager>
    {
        /// <summary>
        /// The field battlePhase is never set before PrepareBattle, so it starts as Prepare, the
        /// enum's default.
        /// </summary>
        public enum BattlePhase
        {
            Prepare,
            Play,
            End
        }

        /// <summary>
        /// Scales battle ticks per fixed step in NextTick: whole values above one run that many
        /// ticks per step, and values near or below a half run one tick every few steps.
        /// </summary>
        [Header( "Test" )]
        public float battleSpeedFactor = 1.0f;

        public Action onBattleIntro;
        public Action onBattleStart;
        public Action onBattleEnd;

        /// <summary>
        /// Index 0 is always the player team and index 1 the enemy team, because InitialiseBattle
        /// generates them in that order; PlayerBattleTeam, EnemyBattleTeam and GetOpponentTeam rely
        /// on it.
        /// </summary>
        List<BattleTeam> battleTeams = new List<BattleTeam>();

        bool tickEnabled = false;
        /// <summary>
        /// Counts every fixed step spent in the Play phase, even while ticking is disabled, and
        /// nothing shown here resets it; totalBattleTicks counts only simulated battle ticks and is
        /// reset by PrepareBattle.
        /// </summary>
        int totalTicks = 0;
        int totalBattleTicks = 0;

        bool testBattle = false;

        /// <summary>
        /// Queue read from its end by CheckPerformActionsCO: turn-based requests sit at the high
        /// indices, oldest last, and non-turn requests sit at the low indices, newest first.
        /// </summary>
        List<ActionRequest> pendingActions = new List<ActionRequest>();
        /// <summary>
        /// Team requests already handed to their BattleTeam, held until its onActionEnd event names
        /// the same team and action.
        /// </summary>
        List<ActionRequest> pendingTeamRequests = new List<ActionRequest>();

        /// <summary>
        /// These counters and the win and loss tallies below only feed the instant-battle summary,
        /// and PrepareBattle does not reset them, so they add up across restarted battles.
        /// </summary>
        int focusAttackPlayer = 0;
        int focusAttackEnemy = 0;
        int elementalAttackPlayer = 0;
        int elementalAttackEnemy = 0;

        int battles = 0;
        int lostByPlayer = 0;
        int lostByEnemy = 0;

        float totalBattleSecondsSum = 0;

        #region Test

        [Header( "Units" )]
        public bool useOnlyFirstUnit = false;
        public bool mirrorFrontUnit = false;
        public TeamDefinition playerTeamTest;
        public TeamDefinition enemyTeamTest;

        #endregion

        #region Interface

        public BattleTeam PlayerBattleTeam { get { return battleTeams [ 0 ]; } }
        public BattleTeam EnemyBattleTeam { get { return battleTeams [ 1 ]; } }

        public bool IsTestBattle
        {
            get { return testBattle; }
        }

        #endregion

        BattlePhase battlePhase;


        /// <summary>
        /// One queued action; canPerform is its gate, checked each frame by the coroutine, and
        /// actionLogic starts it; isPerforming is set by PerformAction and cleared by FinishAction.
        /// </summary>
        private class ActionRequest
        {
            public BattleActionType action;

            public Action<ActionRequest> actionLogic;

            public BattleUnit battleUnit;

            public BattleTeam battleTeam;

            public Func<bool> canPerform;

            public bool isPerforming;

            public override string ToString()
            {
                // Team requests carry no unit, so they print "..." in place of a unit name.
                return battleTeam.name + " - " + ( battleUnit ? battleUnit.Name : "..." ) + " " + action;
            }

            public bool IsTurnBasedAction()
            {
                return MonoSingleton<BattleManager>.I.IsTurnBasedAction( action );
            }

            public bool IsTeamAction()
            {
                // Exactly these three action types count as team actions; IsAnyTeamActionPending
                // relies on this check.
                return action == BattleActionType.HyperBeastAttack
                    || action == BattleActionType.RotateClockwise
                    || action == BattleActionType.RotateCounterClockwise;
            }
        }

        #region Config

        public bool verboseBattle { get { return MonoSingleton<ConfigManager>.I.battleConfig.battleVerbose; } }
        public bool instantBattle { get { return MonoSingleton<ConfigManager>.I.battleConfig.instantBattle; } }
        public int instantBattlesNumber { get { return MonoSingleton<ConfigManager>.I.battleConfig.instantBattlesNumber; } }

        public bool testVFX { get { return MonoSingleton<ConfigManager>.I.battleConfig.testVFX; } }

        /// <summary>
        /// Instant battles skip animations, so HandleActionRequest runs each request the moment it
        /// is queued.
        /// </summary>
        public bool SkipAnimations { get { return instantBattle; } }

        #endregion

        public bool IsPhase( BattlePhase battlePhase )
        {
            return this.battlePhase == battlePhase;
        }

        public bool BattleEnded
        {
            get { return battlePhase == BattlePhase.End; }
        }

        #region Initialization

        /// <summary>
        /// In a test battle the teams are built from the inspector definitions; otherwise both
        /// teams come from DataManager's team and match managers.
        /// </summary>
        public void InitialiseBattle( bool testBattle )
        {
            this.testBattle = testBattle;

            #region Generate Teams

            TeamData playerTeamData;
            TeamData enemyTeamData;

            if ( testBattle )
            {
                TeamDefinition playerTeamDef = new TeamDefinition();
                playerTeamDef.unitDefinitions = new UnitDefinition [ 3 ];

                TeamDefinition enemyTeamDef = new TeamDefinition();
                enemyTeamDef.unitDefinitions = new UnitDefinition [ 3 ];

                // Every slot on both sides gets the first unit of the player test team, so the
                // enemy test definition is ignored.
                if ( useOnlyFirstUnit )
                {
                    playerTeamDef.unitDefinitions [ 0 ] = playerTeamTest.unitDefinitions [ 0 ];
                    playerTeamDef.unitDefinitions [ 1 ] = playerTeamTest.unitDefinitions [ 0 ];
                    playerTeamDef.unitDefinitions [ 2 ] = playerTeamTest.unitDefinitions [ 0 ];

                    enemyTeamDef.unitDefinitions [ 0 ] = playerTeamTest.unitDefinitions [ 0 ];
                    enemyTeamDef.unitDefinitions [ 1 ] = playerTeamTest.unitDefinitions [ 0 ];
                    enemyTeamDef.unitDefinitions [ 2 ] = playerTeamTest.unitDefinitions [ 0 ];
                }
                else if ( mirrorFrontUnit )
                {
                    playerTeamDef.unitDefinitions [ 0 ] = playerTeamTest.unitDefinitions [ 0 ];
                    playerTeamDef.unitDefinitions [ 1 ] = playerTeamTest.unitDefinitions [ 1 ];
                    playerTeamDef.unitDefinitions [ 2 ] = playerTeamTest.unitDefinitions [ 2 ];

                    enemyTeamDef.unitDefinitions [ 0 ] = playerTeamTest.unitDefinitions [ 0 ];
                    enemyTeamDef.unitDefinitions [ 1 ] = playerTeamTest.unitDefinitions [ 1 ];
                    enemyTeamDef.unitDefinitions [ 2 ] = playerTeamTest.unitDefinitions [ 2 ];
                }
                else
                {
                    playerTeamDef = playerTeamTest;
                    enemyTeamDef = enemyTeamTest;
                }

                playerTeamData = new TeamData( playerTeamDef );
                enemyTeamData = new TeamData( enemyTeamDef );
            }
            else
            {
                playerTeamData = Singleton<DataManager>.I.teamManager.PlayerTeam;
                enemyTeamData = Singleton<DataManager>.I.matchManager.EnemyTeam;
            }

            // Whether the player team is AI-driven comes from the battle config, but the enemy
            // team is always AI-driven.
            GenerateTeam( playerTeamData, "Player", MonoSingleton<ConfigManager>.I.battleConfig.aiPlayerTeam );
            GenerateTeam( enemyTeamData, "Enemy", true );

            #endregion

            tickEnabled = false;

            MonoSingleton<BattleManagerView>.I.Initialise( this );

            // The coroutine runs for the manager's lifetime and idles while paused or ended, so it
            // has to start only once.
            StartCoroutine( CheckPerformActionsCO() );
        }

        #endregion

        /// <summary>
        /// Each team lives on its own child GameObject; the manager subscribes to the team's events
        /// and to every unit that exists at this point, so a unit added later would raise requests
        /// nobody hears.
        /// </summary>
        void GenerateTeam( TeamData teamData, string name, bool aiControlled )
        { 
            GameObject teamGO = new GameObject( $"BattleTeam_{name}" );
            teamGO.transform.SetParent( transform );

            BattleTeam battleTeam = teamGO.AddComponent<BattleTeam>();

            battleTeam.SetTeam( teamData );

            if ( aiControlled )
            {
                battleTeam.SetAIControlled();
            }

            battleTeam.onActionEnd += HandleTeamActionEnd;
            battleTeam.onActionRequest += HandleTeamActionRequest;

            foreach ( var battleUnit in battleTeam.Units )
            {
                battleUnit.onActionRequest += HandleUnitActionRequest;
            }

            battleTeams.Add( battleTeam );
        }

        void HandleTeamActionRequest( BattleTeam battleTeam, BattleActionType actionType )
        {
            // The lambdas capture the team and action type, so the request can start and gate
            // itself without the manager looking anything up later.
            ActionRequest actionRequest = new ActionRequest()
            {
                battleTeam = battleTeam,
                action = actionType,
                actionLogic = ( ActionRequest request ) => PerformTeamAction( request, battleTeam, actionType ),
                canPerform = () => CanPerformTeamAction( battleTeam ),
                isPerforming = false,
            };
            
            HandleActionRequest( actionRequest );
        }

        void HandleUnitActionRequest( BattleUnit battleUnit, BattleActionType actionType )
        {
            ActionRequest actionRequest = new ActionRequest()
            {
                battleUnit = battleUnit,
                battleTeam = battleUnit.BattleTeam,
                action = actionType,
                actionLogic = ( ActionRequest request ) => PerformUnitAction( request, battleUnit, actionType ),
                canPerform = () => CanPerformUnitAction( actionType, battleUnit ),
                isPerforming = false,
            };
            
            HandleActionRequest( actionRequest );
        }

        /// <summary>
        /// A team action waits until no animation is playing anywhere, so a rotation or team attack
        /// never overlaps another animation.
        /// </summary>
        bool CanPerformTeamAction( BattleTeam battleTeam )
        {
            if ( IsAnyAnimationPlaying() )
            {
                // Can't start until there is no pending animation or acting unit
                return false;
            }

            return true;
        }

        /// <summary>
        /// Example: a unit whose opponent in the same slot is dead is checked against the live unit
        /// that GetAliveFrontOpponentUnit falls back to, so it waits while that unit is acting.
        /// </summary>
        bool CanPerformUnitAction( BattleActionType actionType, BattleUnit battleUnit )
        {
            if ( actionType == BattleActionType.ElementalAttack
                && IsAnyAnimationPlaying() )
            {
                // Can't start until there is no pending animation
                return false;
            }

            if ( battleUnit.IsActing )
            {
                return false;
            }
            else
            {
                BattleUnit aliveFrontOpponentUnit = GetAliveFrontOpponentUnit( battleUnit.BattleTeam, battleUnit );
                if ( aliveFrontOpponentUnit != null
                    && aliveFrontOpponentUnit.IsActing )
                {
                    return false;
                }
            }

            return true;
        }

        void HandleActionRequest( ActionRequest newActionRequest )
        {
            // Add to the correct location in the actions list: behind other turn actions, ahead of non-turn actions
            if ( newActionRequest.IsTurnBasedAction() )
            {
                // Scanning from index 0, the new request goes just before the first existing
                // turn-based request; since the coroutine reads from the end, it then runs after
                // every earlier turn-based request.
                bool addedFlag = false;

                for ( int i = 0; i < pendingActions.Count; i++ )
                {
                    ActionRequest pendingAction = pendingActions [ i ];

                    if ( pendingAction.IsTurnBasedAction() )
                    {
                        addedFlag = true;

                        pendingActions.Insert( i, newActionRequest );
                        break;
                    }
                }

                // Didn't find another turn action, add to the end of the list
                if ( !addedFlag )
                {
                    pendingActions.Add( newActionRequest );
                }
            }
            else
            {
                // Non-turn requests go to index 0, the last place the coroutine reaches, so they
                // only start once every turn-based request is already performing or none is
                // queued.
                pendingActions.Insert( 0, newActionRequest );
            }

            // The request is already marked performing here, so the coroutine skips it even though
            // it is still in the list.
            if ( SkipAnimations )
            {
                // Perform the action straight away
                PerformAction( newActionRequest );
            }
        }

        /// <summary>
        /// Each frame it walks pendingActions from the end, starting every request whose gate
        /// passes, and stops at the first turn-based request it reaches that is not yet performing,
        /// so later turn-based requests and the non-turn requests behind them wait.
        /// </summary>
        IEnumerator CheckPerformActionsCO()
        {
            while ( true )
            {
                // The loop still runs in the Prepare phase, so requests raised before StartBattle
                // can start.
                if ( paused
                    || battlePhase == BattlePhase.End )
                {
                    yield return null;
                    continue;
                }
                
                for ( int i = pendingActions.Count - 1; i >= 0; i-- )
                {
                    if ( i >= pendingActions.Count ) continue;
                    ActionRequest battleAction = pendingActions [ i ];

                    // A request already started stays queued until FinishAction removes it, so it
                    // is passed over here.
                    if ( battleAction.isPerforming )
                    {
                        continue;
                    }

                    if ( battleAction.canPerform() )
                    {
                        // Play the action
                        PerformAction( battleAction );

                        // Yielding one frame after starting an action lets the view register the
                        // new animation before canPerform is asked again. Meanwhile FinishAction and
                        // RemoveAllActionsOf may take entries out, so an index past the list's end
                        // is skipped at the top of the loop.
                        yield return null; // Wait until it's not possible to perform another action
                    }

                    if ( battleAction.IsTurnBasedAction() )
                    {
                        // Break after finding a turn-based action that is not being performed
                        break;
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// isPerforming is set before actionLogic runs, because the logic can call FinishAction at
        /// once, for example for a dead unit, and that must clear the flag last.
        /// </summary>
        void PerformAction( ActionRequest actionRequest )
        {
            actionRequest.isPerforming = true;
            actionRequest.actionLogic( actionRequest );
        }

        #region Utils

        public bool IsAnyUnitActing()
        {
            // Both checks defer to the view, which owns the animations and unit acting states.
            return MonoSingleton<BattleManagerView>.I.AnyUnitIsActing;
        }

        public bool IsAnyAnimationPlaying()
        {
            return MonoSingleton<BattleManagerView>.I.AnyAnimationIsPlaying;
        }

        /// <summary>
        /// True only if the team has a queued or performing HyperBeastAttack or rotation; unit
        /// requests of the same team are ignored.
        /// </summary>
        public bool IsAnyTeamActionPending( BattleTeam team )
        {
            foreach ( ActionRequest request in pendingActions )
            {
                if ( request.battleTeam != team )
                {
                    continue;
                }

                if ( request.IsTeamAction() )
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsUnitActionPending( BattleUnit battleUnit, BattleActionType actionType )
        {
            return pendingActions.Any( x =>
                x.battleUnit == battleUnit
                && x.action == actionType );
        }

        public bool IsTeamActionPending( BattleTeam battleTeam, BattleActionType actionType )
        {
            return pendingActions.Any( x =>
                x.battleTeam == battleTeam
                && x.action == actionType );
        }

        /// <summary>
        /// Unlike IsUnitActionPending, a request that has already started does not count.
        /// </summary>
        public bool IsUnitActionPendingAndNotPerforming( BattleUnit battleUnit, BattleActionType actionType )
        {
            return pendingActions.Any( x =>
                x.battleUnit == battleUnit
                && x.action == actionType
                && !x.isPerforming );
        }

        #endregion

        #region Perform Actions

        /// <summary>
        /// The request stays in pendingActions and finishes only when the team raises onActionEnd,
        /// which HandleTeamActionEnd matches back to it.
        /// </summary>
        void PerformTeamAction( ActionRequest request, BattleTeam battleTeam, BattleActionType actionType )
        {
            pendingTeamRequests.Add( request );

            battleTeam.PerformAction( actionType );
        }

        void PerformUnitAction( ActionRequest request, BattleUnit battleUnit, BattleActionType actionType )
        {
            // A request can outlive its unit, so a dead attacker or an opposing side with no
            // living unit just finishes the request without acting.
            if ( battleUnit.IsDead )
            {
                FinishAction( request );
                return;
            }

            BattleTeam battleTeam = battleUnit.BattleTeam;
            BattleUnit opponentUnit = GetAliveFrontOpponentUnit( battleTeam, battleUnit );

            if ( opponentUnit == null )
            {
                FinishAction( request );
                return;
            }

            UnitActionParameters pars = new UnitActionParameters()
            {
                attackingUnit = battleUnit,
                defendingUnit = null,
                actionType = actionType,
                elementalAttackType = ElementalAttackType.None,
                isFocusAttack = false,
            };

            if ( verboseBattle ) Debug.Log( $"{battleUnit.name} performs {actionType} at time {TicksToSeconds( totalBattleTicks ).ToString( "0.00" )}" );

            pars.defendingUnit = opponentUnit;

            int damageDealt = 0;
            bool isFocusAttack = false;

            // The elemental attack is read before RemovePowerFor, and a focus attack spends the
            // whole team's focus power, so both costs are paid when the action starts, before any
            // animation runs.
            if ( actionType == BattleActionType.ElementalAttack )
            {
                var elementalAttackType = battleUnit.RetrieveCurrentElementalAttack();

                battleUnit.RemovePowerFor( elementalAttackType );

                pars.elementalAttackType = elementalAttackType;

                if ( battleUnit.BattleTeam == PlayerBattleTeam )
                {
                    elementalAttackPlayer++;
                }
                else
                {
                    elementalAttackEnemy++;
                }

                if ( battleUnit.IsUsingFocusAttack() )
                {
                    battleUnit.BattleTeam.SpendAllFocusPower();

                    isFocusAttack = true;

                    if ( battleUnit.BattleTeam == PlayerBattleTeam )
                    {
                        focusAttackPlayer++;
                    }
                    else
                    {
                        focusAttackEnemy++;
                    }
                }

                pars.isFocusAttack = isFocusAttack;

                // Damage is computed now, from the stats at the start of the action, and applied
                // only in the callback after the unit's animation.
                damageDealt = BattleFormulas.ElementalAttackDamageFromTo( elementalAttackType, isFocusAttack, battleUnit, opponentUnit );
            }
            else
            {
                damageDealt = BattleFormulas.PhysicalAttackDamageFromTo( battleUnit, opponentUnit );
            }

            // The callback applies damage to both sides, makes the attacker available again and
            // then removes the request, so the next turn-based request can only start after it
            // runs.
            battleUnit.PerformAction( actionType, pars, () =>
            {
                if ( verboseBattle ) Debug.Log( $"{opponentUnit.name} receives {damageDealt} damage" );

                battleUnit.InflictDamage( damageDealt, actionType, isFocusAttack );

                opponentUnit.ReceiveDamage( battleUnit, damageDealt, actionType, pars.elementalAttackType, isFocusAttack );

                battleUnit.SetActionAvailable();

                // Finish action
                FinishAction( request );
            } );
        }

        void HandleTeamActionEnd( BattleTeam team, BattleActionType actionType )
        {
            // The first stored request with the same team and action type is taken as the one that
            // ended, so two equal requests from one team finish in the order they started.
            ActionRequest responsibleRequest = pendingTeamRequests.FirstOrDefault( r =>
                r.battleTeam == team
                && r.action == actionType );

            pendingTeamRequests.Remove( responsibleRequest );

            FinishAction( responsibleRequest );
        }

        /// <summary>
        /// Once no turn-based request remains queued, ResumeAction re-enables ticking unless the
        /// battle or the tutorial has paused it.
        /// </summary>
        void FinishAction( ActionRequest request )
        {
            request.isPerforming = false;

            pendingActions.Remove( request );

            bool noTurnActions = !pendingActions.Any( x => x.IsTurnBasedAction() );
            if ( noTurnActions )
            {
                ResumeAction();
            }
        }

        #endregion

        #region Getters

        /// <summary>
        /// The opponent sits in the same slot index on the other team, dead or alive.
        /// </summary>
        public BattleUnit GetFrontOpponentUnit( BattleTeam battleTeam, BattleUnit battleUnit )
        {
            return GetFrontOpponentUnit( battleTeam, battleTeam.GetUnitSlot( battleUnit ) );
        }

        public BattleUnit GetFrontOpponentUnit( BattleTeam battleTeam, int frontSlot )
        {
            var opponentTeam = GetOpponentTeam( battleTeam );

            var opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );

            return opponentUnit;
        }
        
        public BattleUnit GetAliveFrontOpponentUnit( BattleTeam battleTeam, BattleUnit battleUnit )
        {
            var frontSlot = ( battleTeam.GetUnitSlot( battleUnit ) );

            return GetAliveFrontOpponentUnit( battleTeam, frontSlot );
        }
        /// <summary>
        /// Falls back from the same slot to the nearest other one: slot 0 tries 1 then 2, slot 2
        /// tries 1 then 0, and slot 1 tries 0 then 2; null means the opposing team has no living
        /// unit.
        /// </summary>
        public BattleUnit GetAliveFrontOpponentUnit( BattleTeam battleTeam, int frontSlot )
        {
            var opponentTeam = GetOpponentTeam( battleTeam );

            var opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );

            if ( opponentUnit.IsAlive )
            {
                return opponentUnit;
            }

            if ( frontSlot == 0 )
            {
                frontSlot = 1;
                opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );
                if ( opponentUnit.IsAlive ) return opponentUnit;

                frontSlot = 2;
                opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );
                if ( opponentUnit.IsAlive ) return opponentUnit;
            }
            else if ( frontSlot == 2 )
            {
                frontSlot = 1;
                opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );
                if ( opponentUnit.IsAlive ) return opponentUnit;

                frontSlot = 0;
                opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );
                if ( opponentUnit.IsAlive ) return opponentUnit;
            }
            else
            {
                frontSlot = 0;
                opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );
                if ( opponentUnit.IsAlive ) return opponentUnit;

                frontSlot = 2;
                opponentUnit = opponentTeam.GetUnitAtSlot( frontSlot );
                if ( opponentUnit.IsAlive ) return opponentUnit;
            }

            return null;
        }

        /// <summary>
        /// With two teams the next index wraps round, so index 0 maps to 1 and index 1 to 0.
        /// </summary>
        public BattleTeam GetOpponentTeam( BattleTeam battleTeam )
        {
            int battleTeamIdx = battleTeams.IndexOf( battleTeam );

            int opponentTeamIdx = battleTeamIdx + 1;
            if ( opponentTeamIdx >= 2 ) opponentTeamIdx = 0;

            return battleTeams [ opponentTeamIdx ];
        }

        #endregion

        #region Pause/Resume

        /// <summary>
        /// Stops battle ticks while leaving the battle unpaused, so the action queue keeps running;
        /// it is cleared by ResumeAction.
        /// </summary>
        public void PauseAction()
        {
            pausedActions = true;

            tickEnabled = false;
        }

        /// <summary>
        /// Does nothing during a battle pause or a tutorial pause; in that case pausedActions stays
        /// set, and TutorialResumeAction keeps ticking off.
        /// </summary>
        public void ResumeAction()
        {
            if ( paused || tutorialPausedAction )
            {
                return;
            }

            pausedActions = false;
            tickEnabled = true;
        }

        public void TutorialPauseAction()
        {
            tutorialPausedAction = true;

            tickEnabled = false;
        }

        /// <summary>
        /// Ticking comes back only if no action pause is pending, so a tutorial resume never
        /// overrides PauseAction.
        /// </summary>
        public void TutorialResumeAction()
        {
            tutorialPausedAction = false;

            tickEnabled = !pausedActions;
        }



        bool pausedActions = false;
        bool tutorialPausedAction = false;

        #endregion

        #region Battle Play

        /// <summary>
        /// Both steps run together, so a restarted battle skips any wait between the intro event
        /// and the start.
        /// </summary>
        public void RestartBattle()
        {
            PrepareBattle();
            StartBattle();
        }

        public void PrepareBattle()
        {
            // The debug speed-up multiplies Unity's time scale by five; NextTick also multiplies
            // its tick count by five under the same flag.
            if ( ConfigManager.BattleConfig.ultraSpeedForDebug )
            {
                Time.timeScale = 5;
            }

            totalBattleTicks = 0;

            foreach ( BattleTeam team in battleTeams )
            {
                team.ResetState();
            }

            battlePhase = BattlePhase.Prepare;
            tickEnabled = false;

            // Team state is reset before the intro event fires, so listeners see the fresh battle.
            onBattleIntro.Trigger();
        }

        public void StartBattle()
        {
            battlePhase = BattlePhase.Play;
            tickEnabled = true;

            onBattleStart.Trigger();
        }

        /// <summary>
        /// When EndBattle is reached with no team wiped out, as after the 100000-tick guard,
        /// GetWinningTeam gives the player team, so the player counts as the winner.
        /// </summary>
        public void EndBattle()
        {
            PlayerWon = GetWinningTeam() == PlayerBattleTeam;

            quitBattle = false;

            SharedBattleEnd();
        }

        bool quitBattle;

        /// <summary>
        /// ResumeBattle runs first so that time scale and pause state are back to normal before the
        /// quit is recorded as a loss.
        /// </summary>
        public void QuitBattle()
        {
            ResumeBattle();

            PlayerWon = false;

            quitBattle = true;

            SharedBattleEnd();
        }

        /// <summary>
        /// The phase is set to End before the results are built and before onBattleEnd fires, so
        /// listeners find the finished state and the stored MatchResult.
        /// </summary>
        private void SharedBattleEnd()
        {
            MusicManager.I.StopMusic();

            battlePhase = BattlePhase.End;
            tickEnabled = false;

            PrepareMatchResults();

            ResetRotations();

            onBattleEnd.Trigger();
        }

        /// <summary>
        /// Only the player team is put back to its initial rotation.
        /// </summary>
        void ResetRotations()
        {
            PlayerBattleTeam.ResetToInitialRotation();
        }

        /// <summary>
        /// Shards are granted only for a won Challenge match, using the next challenge's data.
        /// </summary>
        private void PrepareMatchResults()
        {
            bool won = PlayerWon;

            // Optional data
            int shardsGain = 0;

            MatchType matchType = Singleton<DataManager>.I.matchManager.MatchConfig.MatchType;

            if ( won && matchType == MatchType.Challenge )
            {
                shardsGain = Singleton<DataManager>.I.matchManager.GetNextChallengeData().shards;
            }

            MatchResult matchResult = new MatchResult()
            {
                matchType = matchType,

                playerWon = won,

                quitBattle = quitBattle,

                shardsGain = shardsGain,

                duration = (int)TicksToSeconds( totalTicks ),

                showResultsScreen = Singleton<DataManager>.I.matchManager.MatchConfig.showResultsScreen,
            };

            // Setup the match results
            Singleton<DataManager>.I.matchManager.SetMatchResults( matchResult );
        }

        #endregion

        #region Pausing

        /// <summary>
        /// Ticking stops now, but Time.timeScale drops to zero only when the call deferred by 0.5
        /// through InvokeMethod runs; StopActualPause cancels that call.
        /// </summary>
        public void PauseBattle()
        {
            paused = true;
            tickEnabled = false;

            this.InvokeMethod( ActualPause, 0.5f );
        }

        public void StopActualPause()
        {
            this.CancelInvokeMethod( ActualPause );
        }

        void ActualPause()
        {
            Time.timeScale = 0;
        }

        /// <summary>
        /// Restores the time scale, including the debug five-times speed, and re-enables ticking
        /// even if PauseAction or TutorialPauseAction had stopped it.
        /// </summary>
        public void ResumeBattle()
        {
            paused = false;
            tickEnabled = true;

            Time.timeScale = 1;

            if ( ConfigManager.BattleConfig.ultraSpeedForDebug )
            {
                Time.timeScale = 5;
            }
        }

        bool paused = false;

        public bool IsPaused { get { return paused; } }

        /// <summary>
        /// Gives the current time scale, or 0 while paused.
        /// </summary>
        public float DT
        {
            get
            {
                if ( paused )
                {
                    return 0.0f;
                }

                return Time.timeScale;
            }
        }

        #endregion


        /// <summary>
        /// The Q key quits test battles, and it is checked before the phase test.
        /// </summary>
        public void FixedUpdate()
        {
            if ( testBattle )
            {
                if ( Input.GetKeyDown( KeyCode.Q ) )
                {
                    QuitBattle();
                }
            }

            if ( battlePhase != BattlePhase.Play )
                return;

            totalTicks++;

            // With ticking disabled, a tick still runs when some team is already wiped out, so the
            // battle can end even while actions are paused.
            if ( !tickEnabled && !CheckBattleEnd() )
            {
                return;
            }

            #region Battle Speed

            // Instant battles simulate the whole battle within one fixed step; because
            // CheckInstantBattles can restart the battle, one step may run every scheduled battle
            // in turn.
            if ( instantBattle )
            {
                while ( battlePhase == BattlePhase.Play )
                {
                    NextTick();

                    // totalBattleTicks is reset per battle, so this limit applies to each battle
                    // separately.
                    if ( totalBattleTicks >= 100000 )
                    {
                        Debug.LogError( "Neverending battle! Forcing end" );
                        EndBattle();
                        break;
                    }
                }
            }
            else
            {
                NextTick();
            }

            #endregion
        }

        /// <summary>
        /// Counts calls to NextTick while the speed factor is below one; it only advances the
        /// battle when it reaches divisionFactor.
        /// </summary>
        int battleTickBuildup = 0;
            
        void NextTick()
        {
            // Example: factor 3 gives multiplierFactor 3, so three battle ticks run per call;
            // factor 0.25 gives multiplierFactor 0 and divisionFactor 4, so one tick runs every
            // fourth call.
            int multiplierFactor = Mathf.RoundToInt( battleSpeedFactor );
            int divisionFactor = Mathf.RoundToInt( 1.0f / battleSpeedFactor );

            if ( ConfigManager.BattleConfig.ultraSpeedForDebug )
            {
                multiplierFactor *= 5;
            }

            int iterations = 0;

            if ( multiplierFactor >= 1 )
            {
                iterations = multiplierFactor;
            }
            else if ( divisionFactor > 1 )
            {
                battleTickBuildup++;

                if ( battleTickBuildup == divisionFactor )
                {
                    battleTickBuildup = 0;

                    iterations = 1;
                }
            }

            // The loop also stops when the phase leaves Play, so ticks left over from a battle
            // that just ended do not carry into the End phase.
            for ( int i = 0; i < iterations && battlePhase == BattlePhase.Play; ++i )
            {
                totalBattleTicks++;

                if ( CheckBattleEnd() )
                {
                    EndBattle();

                    if ( verboseBattle ) Debug.Log( "Battle ended!" );
                    if ( verboseBattle ) Debug.Log( StatusText );

                    // CheckInstantBattles may restart the battle and set the phase back to Play,
                    // in which case Tick runs straight away for the new battle.
                    CheckInstantBattles();
                }

                if ( battlePhase == BattlePhase.Play )
                {
                    Tick();
                }
            }
        }

        /// <summary>
        /// True as soon as any team has no living unit; it does not say which team.
        /// </summary>
        private bool CheckBattleEnd()
        {
            bool anyTeamDead = false;
            foreach ( var team in battleTeams )
            {
                if ( team.AllUnitsDead() )
                {
                    anyTeamDead = true;
                }
            }
            return anyTeamDead;
        }

        /// <summary>
        /// Example: after 50 instant battles with instantBattlesNumber 50 and 30 enemy losses, the
        /// summary reports a player win rate of 60.0%.
        /// </summary>
        private void CheckInstantBattles()
        {
            if ( instantBattle && instantBattlesNumber >= 1 )
            {
                battles++;
                totalBattleSecondsSum += TicksToSeconds( totalBattleTicks );

                if ( GetLosingTeam() == PlayerBattleTeam )
                {
                    lostByPlayer++;

                    // Per-battle results are logged only for runs of five battles or fewer.
                    if ( instantBattlesNumber <= 5 ) Debug.Log( $"Enemy team won in {TicksToSeconds( totalBattleTicks )} seconds!" );
                }
                else
                {
                    lostByEnemy++;

                    if ( instantBattlesNumber <= 5 ) Debug.Log( $"Player team won in {TicksToSeconds( totalBattleTicks )} seconds!" );
                }

                if ( battles < instantBattlesNumber )
                {
                    RestartBattle();
                }
                else
                {
                    Debug.Log( $"Player Team: {PlayerBattleTeam.Units.ElementAt( 0 ).Name}, {PlayerBattleTeam.Units.ElementAt( 1 ).Name}, {PlayerBattleTeam.Units.ElementAt( 2 ).Name}" );
                    Debug.Log( $"Enemy Team: {EnemyBattleTeam.Units.ElementAt( 0 ).Name}, {EnemyBattleTeam.Units.ElementAt( 1 ).Name}, {EnemyBattleTeam.Units.ElementAt( 2 ).Name}" );

                    Debug.Log( $"Average Player Focus/Elemental Attack: {( ( focusAttackPlayer * 1.0f ) / instantBattlesNumber ).ToString( "0.00" )}/{( ( elementalAttackPlayer * 1.0f ) / instantBattlesNumber ).ToString( "0.00" )}" );
                    Debug.Log( $"Average Enemy Focus/Elemental Attack: {( ( focusAttackEnemy * 1.0f ) / instantBattlesNumber ).ToString( "0.00" )}/{( ( elementalAttackEnemy * 1.0f ) / instantBattlesNumber ).ToString( "0.00" )}" );

                    Debug.Log( $"Player wins: {( ( lostByEnemy * 1.0f ) / instantBattlesNumber * 100.0f ).ToString( "0.0" )}%" );
                    Debug.Log( $"Average battle duration: {( totalBattleSecondsSum / instantBattlesNumber ).ToString( "0.00" )} seconds" );
                }
            }
        }

        public bool PlayerWon { get; private set; }

        /// <summary>
        /// The player team is checked first, so if both teams are wiped out on the same tick the
        /// player is the loser.
        /// </summary>
        private BattleTeam GetLosingTeam()
        {
            foreach ( BattleTeam team in battleTeams )
                if ( team.AllUnitsDead() )
                {
                    return team;
                }
            return null;
        }

        private BattleTeam GetWinningTeam()
        {
            return GetLosingTeam() == PlayerBattleTeam ? EnemyBattleTeam : PlayerBattleTeam;
        }

        /// <summary>
        /// Each team ticks in list order, player before enemy.
        /// </summary>
        void Tick()
        {
            if ( BattleEnded )
                return;

            foreach ( BattleTeam team in battleTeams )
            {
                team.Tick();
            }
        }

        /// <summary>
        /// The action queue is printed in list order, which is the reverse of the order the
        /// coroutine reads it.
        /// </summary>
        public string StatusText
        {
            get
            {
                string text = "Battle Status: \n";

                text += "Total ticks elapsed: " + totalTicks + "\n";
                text += "Total time elapsed: " + ( totalTicks * 1.0f * Time.fixedDeltaTime ).ToString("0.00") + "\n";
                text += "Battle ticks elapsed: " + totalBattleTicks + ( pausedActions ? " - ACTION PAUSED" : string.Empty ) + "\n";
                text += "Battle time elapsed: " + ( totalBattleTicks * 1.0f * Time.fixedDeltaTime ).ToString( "0.00" ) + "\n\n";

                foreach ( BattleTeam battleTeam in battleTeams )
                {
                    text += battleTeam.StatusText + "\n\n";
                }

                text += "\nAction queue: \n";

                foreach ( ActionRequest request in pendingActions )
                {
                    text += request.ToString() + "\n";
                }

                return text;
            }
        }

        /// <summary>
        /// Both conversions use the current fixed step; for example, at 0.02 a value of 1.5 seconds
        /// gives 75 ticks and 75 ticks give 1.5 seconds.
        /// </summary>
        public static float TicksToSeconds( int tick )
        {
            return tick * Time.fixedDeltaTime;
        }

        public static int SecondsToTicks( float seconds )
        {
            return Mathf.RoundToInt( seconds / Time.fixedDeltaTime );
        }

        /// <summary>
        /// Decides where HandleActionRequest places a request and where the coroutine stops its
        /// scan.
        /// </summary>
        public bool IsTurnBasedAction( BattleActionType actionType )
        {
            if ( MonoSingleton<ConfigManager>.I.battleConfig.physicalAttackTurnBased )
            {
                // Turn-based, always queue
                return true;
            }
            else
            {
                // Not turn-based, only queue if it's not a normal attack
                return actionType != BattleActionType.PhysicalAttack;
            }
        }

        /// <summary>
        /// Requests are removed whether or not they are performing, so their completion callbacks
        /// later remove nothing from this list.
        /// </summary>
        public void RemoveAllActionsOf( BattleUnit battleUnit )
        {
            pendingActions.RemoveAll( x => x.battleUnit == battleUnit );
        }

        /// <summary>
        /// Reads the enemy team's data, so it needs both teams in place.
        /// </summary>
        public bool IsTrainingBattle
        {
            get { return EnemyBattleTeam.Data.IsTrainingTeam; }
        }

        public bool IsTutorialBattle
        {
            get { return Singleton<DataManager>.I.profileManager.IsTutorial; }
        }
    }
}
