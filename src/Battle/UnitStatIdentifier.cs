/*
 * Keeps six stat labels as constants in one place, so a mistyped name fails to compile instead of
 * missing a stat.
 */
namespace RenraVio.Battle
{
	/// <summary>
	/// The stat labels UnitData.GetStat reads.
	/// </summary>
	public static class UnitStatIdentifier
	{
		public const string vitality = "vitality";
		public const string agility = "agility";
		public const string attackPhysical = "attackPhysical";
		public const string defencePhysical = "defencePhysical";
		public const string attackElemental = "attackElemental";
		public const string defenceElemental = "defenceElemental";
	}
}
