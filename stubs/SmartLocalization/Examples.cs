// Stand-in for the SmartLocalization plug-in's example namespace, which src/ConfigManager.cs and
// src/DataManager.cs only import. A `using` needs the namespace to hold a type in a referenced
// assembly; an internal one is enough (checked with a build), so nothing here is visible to the game.
namespace SmartLocalization.Examples
{
    internal static class NamespacePlaceholder
    {
    }
}
