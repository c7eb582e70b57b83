// Stand-in for the Graphy performance-monitor plug-in: only the two enums that the game's module
// interfaces (src/Tayx/Graphy/UI) name.
namespace Tayx.Graphy
{
    public class GraphyManager
    {
        public enum ModuleState
        {
            FULL,
            TEXT,
            BASIC,
            BACKGROUND,
            OFF
        }

        public enum ModulePosition
        {
            TOP_RIGHT,
            TOP_LEFT,
            BOTTOM_RIGHT,
            BOTTOM_LEFT
        }
    }
}
