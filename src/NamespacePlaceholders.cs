// Placeholders only: some files import these namespaces (box.GameData in ConfigManager,
// DataManager and CollectionManager; box.SheetData in ConfigManager; RenraVio.Gameplay in
// UI/UISplashScreen and UI/UIUnlockScreen) but use nothing from them, and a C# namespace exists
// only while it holds a type.

namespace box.GameData
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace box.SheetData
{
	internal static class NamespacePlaceholder
	{
	}
}

namespace RenraVio.Gameplay
{
	internal static class NamespacePlaceholder
	{
	}
}
