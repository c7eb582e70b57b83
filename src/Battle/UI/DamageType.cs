/*
 * Lists the three kinds of damage the battle UI distinguishes.
 */
using UnityEngine;

namespace RenraVio.Battle.UI
{
    #region enums
    public enum DamageType
    {
        Base,
        Critical,
        Focus
    }

    #endregion
}
