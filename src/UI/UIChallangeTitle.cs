/*
 * Writes the given string into the first Text found among this object's children, looking it up
 * again on every call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI 
{
    public class UIChallangeTitle : MonoBehaviour 
    {
        private Text textUI;
        public  void SetChallangeTitle(string str)
        {
            textUI = GetComponentInChildren<Text>();
            textUI.text = str;
        }
    }
}
