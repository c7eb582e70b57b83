/*
 * On each enable, copies the current match title from the match manager into the linked title
 * widget.
 */
using UnityEngine;

namespace RenraVio.UI
{
    public class UIChallangeScreen : MonoBehaviour 
    {
        public UIChallangeTitle uiChallangeTitle;

        void OnEnable() 
        {
            uiChallangeTitle.SetChallangeTitle(Singleton<DataManager>.I.matchManager.MatchTitle);
        }
    }
}
