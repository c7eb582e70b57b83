/*
 * Runs the live battle state of one team and its units, built from a TeamData by SetTeam, which
 * makes one child GameObject with a BattleUnit for each unit entry. Each team Tick runs its AI
 * first (when the team is AI controlled and AI is enabled in config), then ticks every unit, then
 * adds focus power up to a cap from BattleFormulas. Each unit builds up attack ticks and elemental
 * power every tick; when its attack counter fills, it resets and the unit raises a physical attack
 * request through onActionRequest. Hits arrive through ReceiveDamage on the target and
 * InflictDamage on the attacker, which feed the unit's elemental power and the team's focus power.
 * Team actions are split into request and perform: RequestAction only raises onActionRequest,
 * PerformAction raises onActionPerform, and the view layer raises onActionEnd when the animation
 * is done. ElementsHelper turns a fixed cycle of element strengths into damage multipliers.
 */
using RenraVio.Battle.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RenraVio.Battle
{
    public class BattleTeam : MonoBehaviour
    {
        /// <summary>
        /// Serializable holder for the team's mutable battle state; ResetState sets the focus power
        /// back to zero.
        /// </summary>
        [Serializable]
        private class BattleTeamState
        {
            public int focusPowerBuildup;
        }

        /// <summary>
        /// Source data for the team; its slot order (rotation) decides which unit sits in which
        /// slot.
        /// </summary>
        private TeamData teamData;
        /// <summary>
        /// One BattleUnit per entry in teamData.Units, in that order; null until SetTeam runs.
        /// </summary>
        private List<BattleUnit> battleUnits;
        /// <summary>
        /// Only created by SetAIControlled; Tick reads it only when aiControlled is set.
        /// </summary>
        private AITeam aiTeam;
        private bool aiControlled;

        /// <summary>
        /// Raised by RequestAction; the listener decides whether and when PerformAction runs.
        /// </summary>
        public Action<BattleTeam, BattleActionType> onActionRequest;
        /// <summary>
        /// Raised once the action is performed; the view layer listens here to start the rotation
        /// or hyperbeast animation.
        /// </summary>
        public Action<BattleTeam, BattleActionType> onActionPerform;
        /// <summary>
        /// Raised from outside this class, by the view coroutines, after the action's animation has
        /// finished.
        /// </summary>
        public Action<BattleTeam, BattleActionType> onActionEnd;

        private BattleTeamState state = new BattleTeamState();

        public int CurrentFocusPower => state.focusPowerBuildup;
        public int MaximumFocusPower => BattleFormulas.FocusPowerCap(teamData);

        public TeamData Data => teamData;
        /// <summary>
        /// Iterates the list through a yield, so callers get an enumeration that can't be cast back
        /// to the List and changed; enumerating it before SetTeam throws because battleUnits is
        /// null.
        /// </summary>
        public IEnumerable<BattleUnit> Units { get { foreach (var unit in battleUnits) yield return unit; } }

        /// <summary>
        /// Builds a fresh unit list and gives each unit a back-reference to this team, which
        /// BattleUnit needs for SlotIndex, focus power and focus attack checks.
        /// </summary>
        public void SetTeam(TeamData teamData)
        {
            this.teamData = teamData;
            battleUnits = new List<BattleUnit>();

            foreach (var unitData in teamData.Units)
            {
                var unitGo = new GameObject("BattleUnit_" + unitData.ItemKey);
                unitGo.transform.SetParent(this.transform);

                var unit = unitGo.AddComponent<BattleUnit>();
                unit.SetUnit(unitData);
                unit.SetTeam(this);

                battleUnits.Add(unit);
            }
        }

        public AITeam AITeam => aiTeam;

        /// <summary>
        /// Tick drives the AI only for teams that got this call; a team that never does is left to
        /// its listeners.
        /// </summary>
        public void SetAIControlled()
        {
            aiControlled = true;
            aiTeam = new AITeam(this);
        }

        /// <summary>
        /// Runs in a fixed order each tick: the AI decides first, then units build up attacks and
        /// power, then the team gains its per-tick focus power.
        /// </summary>
        public void Tick()
        {
            if (aiControlled && MonoSingleton<ConfigManager>.I.battleConfig.aiEnabled)
            {
                aiTeam.Tick();
            }

            foreach (var unit in battleUnits)
            {
                unit.Tick();
            }

            BuildUpFocusPower(BattleFormulas.PerTickGainedFocusPower());
        }

        /// <summary>
        /// Adds power and clamps at the cap. For example, with a cap of 100 and 95 stored, adding
        /// 10 gives 105, which is clamped to 100. A negative value is not floored here.
        /// </summary>
        public void BuildUpFocusPower(int power)
        {
            state.focusPowerBuildup += power;

            var maximum = MaximumFocusPower;
            if (state.focusPowerBuildup >= maximum)
            {
                state.focusPowerBuildup = maximum;
            }
        }

        /// <summary>
        /// Only the two rotations and the hyperbeast attack are handled; any other action type,
        /// such as PhysicalAttack, does nothing.
        /// </summary>
        public void PerformAction(BattleActionType actionType)
        {
            switch (actionType)
            {
                case BattleActionType.RotateClockwise:
                    RotateClockwise();
                    break;

                case BattleActionType.RotateCounterClockwise:
                    RotateCounterClockwise();
                    break;

                case BattleActionType.HyperBeastAttack:
                    HyperBeastAttack();
                    break;
            }
        }

        public void RequestAction(BattleActionType actionType)
        {
            onActionRequest.Trigger(this, actionType);
        }

        public void ResetToInitialRotation()
        {
            Data.ResetToInitialRotation();
        }

        /// <summary>
        /// Any direction other than Clockwise is treated as counter-clockwise.
        /// </summary>
        public void RotateRequest(RotationDirection direction)
        {
            if (direction == RotationDirection.Clockwise)
            {
                RequestAction(BattleActionType.RotateClockwise);
            }
            else
            {
                RequestAction(BattleActionType.RotateCounterClockwise);
            }
        }

        /// <summary>
        /// Only plays the sound and raises the event; the TeamData rotation itself is applied later
        /// by the view's rotation coroutine, once running animations finish.
        /// </summary>
        void RotateClockwise()
        {
            SFXManager.I.PlaySFX("Battle_Rotation");
            onActionPerform.Trigger(this, BattleActionType.RotateClockwise);
        }

        void RotateCounterClockwise()
        {
            SFXManager.I.PlaySFX("Battle_Rotation");
            onActionPerform.Trigger(this, BattleActionType.RotateCounterClockwise);
        }

        public void HyperBeastRequest()
        {
            RequestAction(BattleActionType.HyperBeastAttack);
        }

        void HyperBeastAttack()
        {
            onActionPerform.Trigger(this, BattleActionType.HyperBeastAttack);
        }

        /// <summary>
        /// The slot comes from the team data's current rotation, so it changes after every
        /// rotation.
        /// </summary>
        public int GetUnitSlot(BattleUnit battleUnit)
        {
            return Data.GetSlotIndex(battleUnit.UnitData);
        }

        /// <summary>
        /// Matches by UnitData reference; Find returns null when no unit holds that data.
        /// </summary>
        public BattleUnit GetUnitAtSlot(int slotIndex)
        {
            var unitData = Data.GetUnitDataAtSlot(slotIndex);
            return battleUnits.Find(x => x.UnitData == unitData);
        }

        /// <summary>
        /// Resets every unit (health, power, attack counter) and then the team's focus power.
        /// </summary>
        public void ResetState()
        {
            foreach (var unit in battleUnits)
            {
                unit.ResetState();
            }
            state.focusPowerBuildup = 0;
        }

        /// <summary>
        /// Returns true for a team with no units, since the loop never finds a living one.
        /// </summary>
        public bool AllUnitsDead()
        {
            foreach (var unit in battleUnits)
            {
                if (unit.IsAlive) return false;
            }
            return true;
        }

        public string StatusText
        {
            get
            {
                string status = string.Empty;
                // Shows focus power as current over cap, for example "FP: 40/100".
                status += "\n FP: " + state.focusPowerBuildup + "/" + BattleFormulas.FocusPowerCap(teamData) + "\n";
                status += name.Replace("BattleUnit_", string.Empty);

                foreach (var unit in Units)
                {
                    status += "\n- " + unit.StatusText;
                }

                return status;
            }
        }

        /// <summary>
        /// Compares against the special attack requirement, not the cap, so a team can be ready
        /// before its bar is full.
        /// </summary>
        public bool CanPerformFocusAttack()
        {
            return state.focusPowerBuildup >= BattleFormulas.FocusPowerRequiredForSpecialAttack(teamData);
        }

        /// <summary>
        /// Subtracts only the special attack requirement, floored at zero; any focus power above
        /// that requirement stays stored.
        /// </summary>
        public void SpendAllFocusPower()
        {
            SpendFocusPower(BattleFormulas.FocusPowerRequiredForSpecialAttack(teamData));
        }

        void SpendFocusPower(int value)
        {
            var currentPower = state.focusPowerBuildup;
            state.focusPowerBuildup = Mathf.Max(0, currentPower - value);
        }

        /// <summary>
        /// Adds the special attack requirement through BuildUpFocusPower, so the result is still
        /// clamped at the cap.
        /// </summary>
        public void ForceFullFocusPower()
        {
            BuildUpFocusPower(BattleFormulas.FocusPowerRequiredForSpecialAttack(teamData));
        }
    }

    /// <summary>
    /// Runtime state and events for one unit in battle: health, elemental power and the attack tick
    /// counter, plus the request, perform and availability events the battle flow listens to.
    /// </summary>
    public class BattleUnit : MonoBehaviour
    {
        private UnitData unitData;

        public Action<BattleUnit, BattleActionType> onActionRequest;
        /// <summary>
        /// The last argument is the action's logic, passed through to listeners with the action
        /// parameters.
        /// </summary>
        public Action<BattleUnit, BattleActionType, UnitActionParameters, Action> onActionPerform;
        public Action<BattleUnit> onActionUnavailable;
        public Action<BattleUnit> onActionAvailable;
        /// <summary>
        /// Arguments are attacker, target, damage, elemental attack type and action type, in the
        /// order ReceiveDamage passes them.
        /// </summary>
        public EventExtensions.Action<BattleUnit, BattleUnit, int, ElementalAttackType, BattleActionType> onReceiveDamage;
        public Action<BattleUnit> onDie;

        /// <summary>
        /// remainingHealth starts at 0, so a unit counts as dead until ResetState sets it to its
        /// max health.
        /// </summary>
        [Serializable]
        private class BattleUnitState
        {
            public int remainingHealth;
            public int elementalPowerBuildup;
            public int attackTicksBuildup;
        }

        /// <summary>
        /// Keeps health at 1 or more in ReceiveDamage; the hyperbeast coroutine in
        /// BattleManagerView clears it on every enemy unit.
        /// </summary>
        public bool immortal;
        private BattleUnitState state = new BattleUnitState();

        public UnitData UnitData => unitData;
        public BattleTeam BattleTeam { get; private set; }

        public void SetUnit(UnitData unitData)
        {
            this.unitData = unitData;
        }

        public void SetTeam(BattleTeam battleTeam)
        {
            this.BattleTeam = battleTeam;
        }

        public int CurrentElementalPower => state.elementalPowerBuildup;
        public int MaximumElementalPower => BattleFormulas.ElementalPowerCap(unitData);
        public int CurrentAttackTicks => state.attackTicksBuildup;
        public int MaximumAttackTicks => BattleFormulas.AttackTicks(unitData);

        /// <summary>
        /// Must run after SetTeam, because it is what gives the unit its starting health; it also
        /// clears IsActing so a unit left mid-action can act again.
        /// </summary>
        public void ResetState()
        {
            state.remainingHealth = BattleFormulas.MaxHealth(this);

            state.elementalPowerBuildup = 0;
            state.attackTicksBuildup = 0;

            IsActing = false;

            if (BattleManager.I.verboseBattle)
            {
                PrintStats();
            }
        }

        void PrintStats()
        {
            string str = Name + " Stats";
            str += "\nlevel: " + unitData.Level;
            str += "\n- vitality:" + unitData.GetStat("vitality");
            str += "\n- agility:" + unitData.GetStat("agility");
            str += "\n- attackPhysical:" + unitData.GetStat("attackPhysical");
            str += "\n- defencePhysical:" + unitData.GetStat("defencePhysical");
            str += "\n- attackElemental:" + unitData.GetStat("attackElemental");
            str += "\n- defenceElemental:" + unitData.GetStat("defenceElemental");
            str += "\n- health:" + BattleFormulas.MaxHealth(this);
            str += "\n- attack ticks:" + BattleFormulas.AttackTicks(unitData);
            str += "\n- attack seconds:" + BattleManager.TicksToSeconds(BattleFormulas.AttackTicks(unitData));

            Debug.Log(str);
        }

        /// <summary>
        /// Dead units and training units gain neither elemental power nor attack ticks.
        /// </summary>
        public void Tick()
        {
            if (IsDead)
            {
                return;
            }

            if (unitData.IsTrainingUnit)
            {
                return;
            }

            BuildUpElementalPower(BattleFormulas.PerTickGainedElementalPower(unitData));
            // The attack counter advances by one per tick, so a unit attacks once every
            // AttackTicks ticks.
            BuildUpPhysicalAttack(1);
        }

        /// <summary>
        /// With AttackTicks of 30, the counter reaches 30 on the 30th tick, resets to 0 and
        /// requests a physical attack. It resets even when TryRequestAction refuses, so a refused
        /// attack waits a full cycle. testVFX sets the gain to zero, which stops attacks.
        /// </summary>
        void BuildUpPhysicalAttack(int value)
        {
            if (BattleManager.I.testVFX)
            {
                value = 0;
            }

            state.attackTicksBuildup += value;

            var maximum = BattleFormulas.AttackTicks(unitData);
            if (state.attackTicksBuildup >= maximum)
            {
                state.attackTicksBuildup = 0;
                TryRequestAction(BattleActionType.PhysicalAttack);
            }
        }

        /// <summary>
        /// testVFX forces a gain of 10 per call; otherwise power builds up and is clamped at the
        /// elemental cap.
        /// </summary>
        void BuildUpElementalPower(int power)
        {
            if (BattleManager.I.testVFX)
            {
                power = 10;
            }

            state.elementalPowerBuildup += power;

            var maximum = MaximumElementalPower;
            if (state.elementalPowerBuildup >= maximum)
            {
                state.elementalPowerBuildup = maximum;
            }
        }

        /// <summary>
        /// Called on the attacker. Elemental attacks feed the team's focus power, physical attacks
        /// feed this unit's elemental power, and any other action type gives nothing.
        /// </summary>
        public void InflictDamage(int damageValue, BattleActionType actionType, bool isSpecialPower)
        {
            switch (actionType)
            {
                case BattleActionType.ElementalAttack:
                    BattleTeam.BuildUpFocusPower(BattleFormulas.PerElementalAttackGainedFocusPower(damageValue, unitData));
                    break;

                case BattleActionType.PhysicalAttack:
                    BuildUpElementalPower(BattleFormulas.PerHitInflictedElementalPower(damageValue, unitData));
                    break;
            }
        }

        /// <summary>
        /// Health is floored at 0 first and then raised to 1 for immortal or training units. For
        /// example, 20 health taking 35 damage drops to 0, but an immortal unit is left at 1 and
        /// still alive. The damage event fires before death is handled.
        /// </summary>
        public void ReceiveDamage(BattleUnit attackerUnit, int damageValue, BattleActionType actionType, ElementalAttackType elementalAttackType, bool isFocusAttack)
        {
            if (BattleManager.I.testVFX)
            {
                return;
            }

            state.remainingHealth =  Mathf.Max(0, state.remainingHealth - damageValue);

            if (immortal || unitData.IsTrainingUnit)
            {
                state.remainingHealth = Mathf.Max(1, state.remainingHealth);
            }

            onReceiveDamage.Trigger(attackerUnit, this, damageValue, elementalAttackType, actionType);

            if (!IsAlive)
            {
                if (actionType == BattleActionType.ElementalAttack || actionType == BattleActionType.HyperBeastAttack)
                {
                    SFXManager.I.PlaySFX("Attack_hit_death", 0.5f);
                }
                // A dying unit loses all stored elemental power before onDie is raised.
                SpendElementalPower(CurrentElementalPower);
                onDie.Trigger(this);
            }
            else
            {
                if (actionType == BattleActionType.ElementalAttack || actionType == BattleActionType.HyperBeastAttack)
                {
                    SFXManager.I.PlaySFX("Attack_hit", 0.3f);
                }
                // Only surviving units gain elemental power from the hit.
                BuildUpElementalPower(BattleFormulas.PerHitReceivedElementalPower(damageValue, actionType, unitData));
            }
        }

        public float RemainingHealth => state.remainingHealth;

        public bool IsAlive => state.remainingHealth > 0;
        public bool IsDead => !IsAlive;

        public int GetStat(string label)
        {
            return unitData.GetStat(label);
        }

        public Element Element => unitData.Element;

        /// <summary>
        /// Only the centre slot (index 1) gets the bonus; with slotAttackModifier 0.2 the
        /// multiplier is 1.2, and 1 anywhere else.
        /// </summary>
        public float PositionAttackMultiplier => IsInCenterSlot ? (1 + ConfigManager.BattleConfig.slotAttackModifier) : 1;
        public float PositionDefenseMultiplier => IsInCenterSlot ? (1 + ConfigManager.BattleConfig.slotDefenseModifier) : 1;

        public bool IsInCenterSlot => SlotIndex == 1;
        /// <summary>
        /// Recomputed on each access from the team data, so it follows rotations without any update
        /// here.
        /// </summary>
        public int SlotIndex => BattleTeam.GetUnitSlot(this);

        public string Key => unitData.ItemKey;
        public string Name => unitData.Name;

        public string StatusText
        {
            get
            {
                string status = string.Empty;
                status += Name;

                if (IsDead)
                {
                    status += "  +++ DEAD +++";
                }

                status += "\n He: " + state.remainingHealth + "/" + BattleFormulas.MaxHealth(this);
                    // Shows attack ticks padded to two digits, then the same counter and its
                    // maximum converted to seconds with two decimals.
                    status += "\n At: " + state.attackTicksBuildup.ToString("00") + "/" + BattleFormulas.AttackTicks(unitData) + "(" + BattleManager.TicksToSeconds(state.attackTicksBuildup).ToString("0.00") + "/" + BattleManager.TicksToSeconds(BattleFormulas.AttackTicks(unitData)).ToString("0.00") + ")";
                status += "\n EP: " + state.elementalPowerBuildup + "/" + BattleFormulas.ElementalPowerCap(unitData);
                if (CanPerformElementalAttack(ElementalAttackType.Normal))
                {
                    status += " (1)";
                }
                if (CanPerformElementalAttack(ElementalAttackType.Strong))
                {
                    status += " (2)";
                }
                if (CanPerformFocusAttack())
                {
                    status += " (S)";
                }

                status += "\n DMG multiplier: " + PositionAttackMultiplier;
                status += "\n DEF multiplier: " + PositionDefenseMultiplier;

                return status;
            }
        }

        /// <summary>
        /// Refuses when the unit is dead, when an elemental attack lacks power for a normal attack,
        /// or when BattleManager already has this action pending. Otherwise it raises
        /// onActionUnavailable before the request and returns true.
        /// </summary>
        public bool TryRequestAction(BattleActionType actionType)
        {
            if (IsDead)
                return false;

            if (actionType == BattleActionType.ElementalAttack && !CanPerformAnElementalAttack())
                return false;

            if (BattleManager.I.IsUnitActionPending(this, actionType))
                return false;

            onActionUnavailable.Trigger(this);

            onActionRequest.Trigger(this, actionType);
            return true;
        }

        public bool IsActing { get; private set; }

        /// <summary>
        /// IsActing stays true until SetActionAvailable or ResetState clears it; BattleManagerView
        /// reads it to wait for actions to finish.
        /// </summary>
        public void PerformAction(BattleActionType actionType, UnitActionParameters pars, Action actionLogic)
        {
            IsActing = true;

            onActionPerform.Trigger(this, actionType, pars, actionLogic);
        }

        public void SetActionAvailable()
        {
            IsActing = false;
            onActionAvailable.Trigger(this);
        }

        /// <summary>
        /// The normal attack threshold is the only check.
        /// </summary>
        public bool CanPerformAnElementalAttack()
        {
            return CanPerformElementalAttack(ElementalAttackType.Normal);
        }

        /// <summary>
        /// Prefers the strong attack when power allows it, falls back to normal, and returns None
        /// when neither threshold is met.
        /// </summary>
        public ElementalAttackType RetrieveCurrentElementalAttack()
        {
            if (CanPerformElementalAttack(ElementalAttackType.Strong))
            {
                return ElementalAttackType.Strong;
            }
            if (CanPerformElementalAttack(ElementalAttackType.Normal))
            {
                return ElementalAttackType.Normal;
            }
            return ElementalAttackType.None;
        }

        /// <summary>
        /// Passing None or any other value throws, so callers must pass Normal or Strong.
        /// </summary>
        public bool CanPerformElementalAttack(ElementalAttackType type)
        {
            switch (type)
            {
                case ElementalAttackType.Normal:
                    return state.elementalPowerBuildup >= BattleFormulas.ElementalPowerRequiredForNormalAttack(unitData);

                case ElementalAttackType.Strong:
                    return state.elementalPowerBuildup >= BattleFormulas.ElementalPowerRequiredForStrongAttack(unitData);

                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }

        /// <summary>
        /// Needs a living unit, enough power for a normal elemental attack, and a team ready for a
        /// focus attack.
        /// </summary>
        public bool CanPerformFocusAttack()
        {
            if (IsDead) return false;
            if (!CanPerformAnElementalAttack()) return false;

            return BattleTeam.CanPerformFocusAttack();
        }

        /// <summary>
        /// Checks only the team's focus power, not this unit's health or elemental power.
        /// </summary>
        public bool IsUsingFocusAttack()
        {
            return BattleTeam.CanPerformFocusAttack();
        }

        /// <summary>
        /// Spends the threshold of the given attack type; None throws like
        /// CanPerformElementalAttack.
        /// </summary>
        public void RemovePowerFor(ElementalAttackType elementalAttackType)
        {
            switch (elementalAttackType)
            {
                case ElementalAttackType.Normal:
                    SpendElementalPower(BattleFormulas.ElementalPowerRequiredForNormalAttack(unitData));
                    break;

                case ElementalAttackType.Strong:
                    SpendElementalPower(BattleFormulas.ElementalPowerRequiredForStrongAttack(unitData));
                    break;

                default:
                    throw new ArgumentOutOfRangeException("elementalAttackType", elementalAttackType, null);
            }
        }

        /// <summary>
        /// Floors at zero, so spending more than is stored empties the store.
        /// </summary>
        void SpendElementalPower(int value)
        {
            var currentPower = state.elementalPowerBuildup;
            state.elementalPowerBuildup = Mathf.Max(0, currentPower - value);
        }

        /// <summary>
        /// Adds the strong attack requirement through BuildUpElementalPower, so the cap still
        /// applies.
        /// </summary>
        public void ForceElementalPowerForStrongAttack()
        {
            BuildUpElementalPower(BattleFormulas.ElementalPowerRequiredForStrongAttack(unitData));
        }
    }

    /// <summary>
    /// Element matchups and helpers; elements not listed as keys or values in strengths, such as
    /// Dark, are neutral against everything.
    /// </summary>
    public static class ElementsHelper
    {
        /// <summary>
        /// Each key beats its value, forming the cycle Fire &gt; Wind &gt; Rock &gt; Ice &gt; Fire.
        /// </summary>
        public static Dictionary<Element, Element> strengths = new Dictionary<Element, Element>
        {
            { Element.Fire, Element.Wind },
            { Element.Wind, Element.Rock },
            { Element.Rock, Element.Ice },
            { Element.Ice, Element.Fire },
        };

        /// <summary>
        /// Returns the four cycle elements plus Dark; Neutral, Light and NONE are not included.
        /// </summary>
        public static List<Element> GetAllElements()
        {
            var elements = new List<Element>();
            elements.Add(Element.Fire);
            elements.Add(Element.Wind);
            elements.Add(Element.Rock);
            elements.Add(Element.Ice);
            elements.Add(Element.Dark);
            return elements;
        }

        /// <summary>
        /// True when el1 beats el2, for example Fire against Wind.
        /// </summary>
        public static bool IsElementStrongAgainst(Element el1, Element el2)
        {
            if (!strengths.ContainsKey(el1)) return false;
            return  strengths[el1] == el2;
        }

        /// <summary>
        /// True when el2 beats el1, for example Wind against Fire, since strengths[Fire] is Wind.
        /// </summary>
        public static bool IsElementWeakAgainst(Element el1, Element el2)
        {
            if (!strengths.ContainsKey(el2)) return false;
            return strengths[el2] == el1;
        }

        /// <summary>
        /// With elementalStrengthModifier 0.25, Fire against Wind gives 1.25, Wind against Fire
        /// gives 0.75, and Fire against Rock gives 1.
        /// </summary>
        public static float GetElementModifierAgainst(Element el1, Element el2)
        {
            if (IsElementStrongAgainst(el1, el2)) return 1 + ConfigManager.BattleConfig.elementalStrengthModifier;
            if (IsElementWeakAgainst(el1, el2)) return 1 - ConfigManager.BattleConfig.elementalStrengthModifier;
            return 1;
        }
    }
}
