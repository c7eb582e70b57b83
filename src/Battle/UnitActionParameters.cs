using UnityEngine;
using RenraVio.Battle;


namespace RenraVio.Battle
{
    /// <summary>
    /// Estructura de datos 
    /// </summary>
    public struct UnitActionParameters
    {
        /// <summary>
        /// Unidad que enviará la accion
        /// </summary>
        public BattleUnit attackingUnit;

        /// <summary>
        /// Unidad que recibirá la accion
        /// </summary>
        public BattleUnit defendingUnit;

        /// <summary>
        /// Tipo de accion que se realizará
        /// </summary>
        public ElementalAttackType elementalAttackType;

        public BattleActionType actionType;

        public bool isFocusAttack;
    }

}
