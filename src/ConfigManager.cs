/*
 * Holds the two config assets and exposes them through static properties. At startup it copies
 * tuning values from the app config sheet over the asset fields in place. GetConfigParameter finds
 * the row whose parameter column equals the key and returns that row's value column.
 * OverrideConfigWithLiveData parses those strings into the challenge scheduling and experience
 * fields.
 */
using System.Globalization;
using UnityEngine;
using box.GameData;
using box.SheetData;
using SmartLocalization.Examples;

namespace RenraVio
{
	public class ConfigManager : MonoSingleton<ConfigManager>
	{
		
		public AppConfig appConfig;
		public BattleConfig battleConfig;

		public ConfigManager()
		{
		}

		/// <summary>
		/// Each key must exist in the config sheet and parse, or the exception ends initialisation
		/// partway through.
		/// </summary>
		public void OverrideConfigWithLiveData() {
			
			// int.Parse uses the current culture. The float fields below parse with
			// InvariantCulture so that a decimal point is read the same way on every device
			// locale.
			appConfig.nChallengesBeforeRepeat = int.Parse(GetConfigParameter("nChallengesBeforeRepeat"));
			appConfig.challengeAppearsAboveLevel = int.Parse(GetConfigParameter("challengeAppearsAboveLevel"));
			appConfig.battlesBeforeChallengeMax = int.Parse(GetConfigParameter("battlesBeforeChallengeMax"));
			appConfig.battlesBeforeChallengeMin = int.Parse(GetConfigParameter("battlesBeforeChallengeMin"));

			// CURVE
			battleConfig.expToReachLevelTwo = int.Parse(GetConfigParameter("expToReachLevelTwo"));
			battleConfig.expToLevelSlope = float.Parse(GetConfigParameter("expToLevelSlope"), CultureInfo.InvariantCulture);

			// EXP
			battleConfig.baseExpGainedPerBattle = int.Parse(GetConfigParameter("baseExpGainedPerBattle"));
			battleConfig.sigmaExpBonus = float.Parse(GetConfigParameter("sigmaExpBonus"), CultureInfo.InvariantCulture);
			battleConfig.maxExpBonus = int.Parse(GetConfigParameter("maxExpBonus"));
			battleConfig.difficultyExpMultiplier = float.Parse(GetConfigParameter("difficultyExpMultiplier"), CultureInfo.InvariantCulture);
			battleConfig.challengeExpMultiplier = float.Parse(GetConfigParameter("challengeExpMultiplier"), CultureInfo.InvariantCulture);
		}

		public string GetConfigParameter(string key) {
			// The sheets must already be loaded; InitialiseDataCO loads them before it calls
			// OverrideConfigWithLiveData.
			var appSheet = MonoSingleton<SheetDataManager>.I.AppConfigSheet;
			return appSheet.GetValue(appSheet.RowIndexWithValue("parameter", key), "value");
		}

		/// <summary>
		/// Static shortcut through the singleton instance I. BattleConfig below works the same way.
		/// </summary>
		public static AppConfig AppConfig
		{
			get
			{
				return I.appConfig;
			}
		}

		public static BattleConfig BattleConfig
		{
			get
			{
				return I.battleConfig;
			}
		}
	}
}
