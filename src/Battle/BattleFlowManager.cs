/*
 * Drives one full battle round trip as a coroutine: an optional connectivity check, then loading
 * the Battle scene, starting and watching the fight, holding at two exit gates, and returning to
 * the Menu scene with the right follow-up menu. LoadBattle is the entry point, and StartBattleCO
 * runs alongside it once the scene is loaded. BattleManager.BattleEnded is the only signal the
 * flow polls to learn the fight is over. Other code can hold the return to the menu through the
 * two isWaitingBeforeExiting flags and hook in through the matching onExitingBattle callbacks.
 */
using RenraVio.UI;
using System.Collections;
using UnityEngine;

namespace RenraVio.Battle
{
	public class BattleFlowManager : MonoSingleton<BattleFlowManager>
	{
		public bool verbose;
		/// <summary>
		/// Holds the label of the latest phase set through SetStatus, so the current step of the
		/// flow can be read from outside.
		/// </summary>
		public string StatusText;

		/// <summary>
		/// While true after the battle has ended, LoadBattleCO waits each frame before invoking
		/// onExitingBattle1; the second flag gates onExitingBattle2 the same way, and the two gates
		/// are passed in that order.
		/// </summary>
		[HideInInspector]
		public bool isWaitingBeforeExiting1;

		[HideInInspector]
		public bool isWaitingBeforeExiting2;

		public float preBattleWaitTime = 2f;

		public float introBattleTime = 2f;

		public float postBattleWaitTime = 2f;

		public System.Action onExitingBattle1;

		public System.Action onExitingBattle2;

		public bool JustPlayedOneBattle;

		public void LoadBattle()
		{
			StartCoroutine(LoadBattleCO());
		}

		private IEnumerator LoadBattleCO()
		{
			// Defers the whole flow by one frame after LoadBattle is called.
			yield return null;
			bool instantBattle = ConfigManager.I.battleConfig.instantBattle;
			SetStatus("Loading Battle scene");
			bool isOfflineBattle = false;

			// The check only runs for Challenge and Random matches. On a failed check the player
			// chooses between playing offline and going back to the PreMatch menu.
			if(ConfigManager.I.appConfig.OfflinePreBattleCheck)
			{
				if(DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Challenge ||
				DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Random) //Check connection
				{
					bool hasConfirmedBattle = false;

					ResponseWrapper<ProfileManager.CheckResponseData> checkResponse = new ResponseWrapper<ProfileManager.CheckResponseData>();                
					yield return DataManager.I.profileManager.CheckCO(new ProfileManager.CheckInputData(), checkResponse);
					if(checkResponse.Error())//No Connection
					{
						// The two callbacks set hasConfirmedBattle, and the loop below polls
						// ConfirmationIsOpen until the dialog is dismissed. Declining leaves the
						// flow before any scene is loaded.
						UISession.I.ShowErrorConfirmation(VisibleErrorType.NoOnlineBattle, () => {hasConfirmedBattle = true;}, () => {hasConfirmedBattle=false;});
						while(UISession.I.ConfirmationIsOpen)
						{
							yield return null;
						}
						if(hasConfirmedBattle==false)
						{
							UIManager.I.ShowMenu(UIMenuType.PreMatch);
							yield break;
						}
						else
						{
							isOfflineBattle= true;
						}
					}
				}
			}

#pragma warning disable
			// An offline battle skips the pre-battle game state update, which would need the
			// connection that just failed.
			if(!isOfflineBattle)
			{
				yield return StartCoroutine(DataManager.I.profileManager.UpdateGameStateBeforeBattleCO());
			}
#pragma warning restore
			UIManager.I.ShowMenu(RenraVio.UI.UIMenuType.BattleLoading);
			yield return StartCoroutine(SceneManager.I.LoadSceneCO("Battle"));

			//display
			if(!instantBattle)
			{
				yield return new WaitForSeconds(preBattleWaitTime);
			}
			UIManager.I.CloseLatestModal();
			SetStatus("Start Battle");
			// StartBattle starts its own coroutine and does not wait for it, so the intro delays
			// run in parallel. The loop below only watches BattleEnded.
			StartBattle(false);
			while (!BattleManager.I.BattleEnded)
			{
				yield return null;
			}
			// The post-battle pause is skipped for training and instant battles, so those return
			// as soon as the exit gates allow.
			if (!BattleManager.I.IsTrainingBattle && !instantBattle)
			{
				yield return new WaitForSeconds(postBattleWaitTime);
			}
			yield return null;
			while (isWaitingBeforeExiting1)
			{
				yield return null;
			}
			onExitingBattle1.Trigger();
			while (isWaitingBeforeExiting2)
			{
				yield return null;
			}
			onExitingBattle2.Trigger();

			if (DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Tutorial)
			{
				yield return new WaitForSeconds(3f);
				yield return DataManager.I.profileManager.FinishTutorialCO();
			}
			SetStatus("Loading Menu scene");
			UIManager.I.ShowMenu(UIMenuType.BattleLoading);
			yield return StartCoroutine(SceneManager.I.LoadSceneCO("Menu"));
			MusicManager.I.PlayMenuMusic();
			UIManager.I.CloseLatestModal();

			// Restores normal time flow in case the battle scene changed it, before any menu is
			// shown.
			Time.timeScale = 1f;

			if(!DataManager.I.matchManager.MatchConfig.showResultsScreen || ConfigManager.AppConfig.disableMatchEnd)
			{
				UIManager.I.ShowMenu(UIMenuType.MainMenu);
			}
			else if (DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Challenge ||
					 DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Random) 
			{
				// Offline Challenge or Random battles never show MatchEnd. For Random matches the
				// enemy team is reset before going to the main menu.
				if(isOfflineBattle)
				{
					if(DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Random)
					{
						DataManager.I.GetGameState().profile.ResetEnemyTeam();
					}
					UIManager.I.ShowMenu (UIMenuType.MainMenu);
					JustPlayedOneBattle = true;
					yield break;
				}
				UIManager.I.ShowMenu (UIMenuType.MatchEnd);
			}
			else if (DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Tutorial)
			{
				UIManager.I.ShowMenu(UIMenuType.MatchEnd);
			}
			else
			{
				UIManager.I.ShowMenu(UIMenuType.MainMenu);
			}

			// Set once the fight has been played (the offline exit above sets it too); leaving
			// before the scene loads leaves it unchanged.
			JustPlayedOneBattle = true;
		}

		/// <summary>
		/// Stores the phase label and writes it to the log only when verbose is set.
		/// </summary>
		private void SetStatus(string txt)
		{
			StatusText = txt;

			if (verbose)
			{
				Debug.Log(StatusText);
			}
		}

		/// <summary>
		/// Returns false without doing anything when no BattleManager exists. Otherwise it starts a
		/// test battle and returns true. Battle and AI logging are turned off only when more than
		/// one instant battle is being run.
		/// </summary>
		public bool CheckAutoBattle()
		{
			BattleManager battleManager = BattleManager.I;
			if (battleManager == null)
			{
				return false;
			}

			//Force config to make battles simulate faster
			if (battleManager.instantBattlesNumber > 1 && battleManager.instantBattle)
			{
				ConfigManager.I.battleConfig.battleVerbose = false;
				ConfigManager.I.battleConfig.aiVerbose = false;

			}

			//Start Battle
			StartBattle(true);
			return true;
		}

		private void StartBattle(bool testBattle)
		{
			StartCoroutine(StartBattleCO(testBattle));
		}

		/// <summary>
		/// Music is picked by match type. The order is InitialiseBattle, then PrepareBattle, then
		/// the optional special-intro wait, then introBattleTime (skipped for instant battles),
		/// then BattleManager.StartBattle. The two waits add up when both apply.
		/// </summary>
		private IEnumerator StartBattleCO(bool testBattle)
		{
			BattleManager battleManager = BattleManager.I;
			if (battleManager == null)
			{
				yield break;
			}

			if (DataManager.I.matchManager.MatchConfig.MatchType == MatchType.Challenge)
			{
				MusicManager.I.PlayChallengeMusic();
			}
			else
			{
				MusicManager.I.PlayBattleMusic();
			}

			battleManager.InitialiseBattle(testBattle);
			battleManager.PrepareBattle();

			if (BattleManagerView.I.uiSpecialIntro.CanPerformSpecialintro())
			{
				yield return new WaitForSeconds(BattleManagerView.I.uiSpecialIntro.TotalDuration);

			}
			if (!ConfigManager.I.battleConfig.instantBattle)
			{
				yield return new WaitForSeconds(introBattleTime);
			}

			battleManager.StartBattle();
		}
	}
}
