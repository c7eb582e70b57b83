/*
 * Contract for UI items that refresh themselves from a string key.
 */
using UnityEngine;

namespace RenraVio.UI
{
    public interface IUIUnlockable
    {
        void RefreshItem(string key);
    }
}
