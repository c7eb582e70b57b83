/*
 * Contract for UI that displays a UnitData and exposes a string Key.
 */
using UnityEngine;
using RenraVio.Battle;

namespace RenraVio.UI
{
    public interface IUnitUI
    {
        void SetUnitData(UnitData unitData);
        string Key { get; }
    }
}
