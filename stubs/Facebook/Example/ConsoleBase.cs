// Stand-in for the social-network SDK plug-in's example console: the immediate-mode controls that the
// example menus in src/Facebook/Unity/Example draw.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public class ConsoleBase : MonoBehaviour
    {
        /// <summary>
        /// The line shown under the menu, set by the menu after each action.
        /// </summary>
        protected string Status { get; set; } = string.Empty;

        protected bool Button(string label)
        {
            return GUILayout.Button(label);
        }

        protected void LabelAndTextField(string label, ref string text)
        {
            GUILayout.Label(label);
            text = GUILayout.TextField(text);
        }
    }
}
