// Stand-in for the EventKit plug-in, which src/UI/UICard.cs only imports. A `using` needs the
// namespace to hold a type in a referenced assembly; an internal one is enough (checked with a build),
// so nothing here is visible to the game.
namespace EventKit
{
    internal static class NamespacePlaceholder
    {
    }
}
