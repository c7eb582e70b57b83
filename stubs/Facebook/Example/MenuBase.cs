// Stand-in for the social-network SDK plug-in's example menu base: draws a menu each frame and shows
// the answers of the SDK calls.
using UnityEngine;

namespace Facebook.Unity.Example
{
    public abstract class MenuBase : ConsoleBase
    {
        protected abstract void GetGui();

        protected void HandleResult(IResult result)
        {
            string text;
            if (result == null)
            {
                text = "Empty response";
            }
            else if (!string.IsNullOrEmpty(result.Error))
            {
                text = (result.Cancelled ? "Cancelled with error: " : "Error: ") + result.Error;
            }
            else if (result.Cancelled)
            {
                text = "Cancelled";
            }
            else
            {
                text = "Success: " + result.RawResult;
            }
            Status = text;
            LogView.AddLog(text);
        }

        protected void OnGUI()
        {
            GetGui();
            if (!string.IsNullOrEmpty(Status))
            {
                GUILayout.Label(Status);
            }
        }
    }
}
