/*
 * Defines the shared battle vocabulary as plain enums: action kinds, sides, elements, match kinds,
 * elemental attack strength and rotation direction.
 */
using UnityEngine;

namespace RenraVio.Battle
{
    public enum BattleActionType
    {
        PhysicalAttack,
        ElementalAttack,
        RotateClockwise,
        RotateCounterClockwise,
        HyperBeastAttack
    }
    public enum BattlePosition
    {
        Left,
        Right
    }
    public enum Element
    {
        Fire,
        Ice,
        Wind,
        Rock,
        Dark,
        Light,
        Neutral,
        /// <summary>
        /// Neutral implicitly takes 6, while NONE is fixed at 100, outside that sequential run.
        /// </summary>
        NONE = 100
    }
    public enum MatchType
    {
        Training,
        Random,
        Challenge,
        Tutorial
    }

    public enum ElementalAttackType
    {
        None,
        Normal,
        Strong
    }

    public enum RotationDirection
    {
        Clockwise,
        CounterClockwise
    }


}
