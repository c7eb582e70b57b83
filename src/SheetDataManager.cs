using System.Collections;
using System.IO;
using box;
using UnityEngine;

namespace RenraVio
{
	/// <summary>
	/// Holds the five data sheets. Each loads from the copy SaveLocal left under the persistent
	/// data path, or else from Resources/Sheets/&lt;name&gt;.
	/// </summary>
	public class SheetDataManager : MonoSingleton<SheetDataManager>
	{
		public SheetInterface AppConfigSheet { get; } = new SheetInterface("AppConfig");
		public SheetInterface BattleDataSheet { get; } = new SheetInterface("BattleData");
		public SheetInterface ViewDataSheet { get; } = new SheetInterface("ViewData");
		public SheetInterface ChallengeSheet { get; } = new SheetInterface("Challenge");
		public SheetInterface CollectionSheet { get; } = new SheetInterface("Collection");

		SheetInterface[] Sheets
		{
			get { return new[] { AppConfigSheet, BattleDataSheet, ViewDataSheet, ChallengeSheet, CollectionSheet }; }
		}

		public IEnumerator InitialiseDataCO()
		{
			foreach (SheetInterface sheet in Sheets)
			{
				string localPath = LocalPath(sheet);
				if (File.Exists(localPath))
				{
					LoadFromDump(sheet, File.ReadAllText(localPath));
				}
				else
				{
					LoadFromDump(sheet, Resources.Load<TextAsset>("Sheets/" + sheet.name).text);
				}
			}
			yield break;
		}

		/// <summary>
		/// The dump has the format of the sheet files and replaces the sheet's whole content.
		/// </summary>
		public void LoadFromDump(SheetInterface sheet, string dump)
		{
			sheet.Load(dump);
		}

		public void SaveLocal()
		{
			foreach (SheetInterface sheet in Sheets)
			{
				string localPath = LocalPath(sheet);
				Directory.CreateDirectory(Path.GetDirectoryName(localPath));
				File.WriteAllText(localPath, sheet.Dump);
			}
		}

		string LocalPath(SheetInterface sheet)
		{
			return Application.persistentDataPath + "/Sheets/" + sheet.name + ".txt";
		}
	}
}
