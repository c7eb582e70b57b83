/*
 * Drives a computer-controlled three-slot team: each Tick scores every unit for every slot, then
 * finds the rotation of the team whose summed scores are highest and requests a one-step turn
 * toward it. Per-unit state lives in an AIUnit keyed by BattleUnit: a rolled elemental power,
 * three slot scores and a debug status string. CheckUnitAI writes that state, and CheckRotation
 * and GetStatusText read it. Unit scoring has to run before CheckRotation in a tick, because the
 * rotation choice reads the scores it leaves behind. tickCount paces both rotations and power use
 * against intervals set in the battle config.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace RenraVio.Battle
{
    public class AITeam
    {
        /// <summary>
        /// Slots and setups are both counted by this value, and the rotation step math below relies
        /// on there being exactly three of them.
        /// </summary>
        private const int TeamSize = 3;

        /// <summary>
        /// Registers one AIUnit for each slot from 0 to TeamSize-1, keyed by the unit found there
        /// at construction; any unit looked up later, through Units or GetStatusText, must be one
        /// of these or the dictionary lookup throws.
        /// </summary>
        public AITeam(BattleTeam battleTeam)
        {
            this.battleTeam = battleTeam;

            for (int i = 0; i < TeamSize; i++)
            {
                var battleUnit = battleTeam.GetUnitAtSlot(i);

                aiUnits.Add(battleUnit, new AIUnit());
            }
        }

        /// <summary>
        /// Read from config on every access, so toggling aiVerbose takes effect mid-battle.
        /// </summary>
        bool verbose
        {
            get
            {
                return ConfigManager.I.battleConfig.aiVerbose;
            }
        }

        /// <summary>
        /// Index of the setup the AI last asked for, starting at 0; it is set when a rotation is
        /// requested, and Reset leaves it untouched.
        /// </summary>
        int currentSetup;

        private Dictionary<BattleUnit, AIUnit> aiUnits = new Dictionary<BattleUnit, AIUnit>();

        private BattleTeam battleTeam;

        // TEMP calculation for AI ticks
        int tickCount;

        /// <summary>
        /// Only restarts the tick counter; slot scores, rolled powers and currentSetup carry over.
        /// </summary>
        public void Reset()
        {
            tickCount = 0;
        }

        /// <summary>
        /// Every call counts a tick, even in tutorial battles where no decisions are made, so the
        /// interval checks follow the total tick count.
        /// </summary>
        public void Tick()
        {
            tickCount++;

            if (BattleManager.I.IsTutorialBattle)
            {
                return;
            }

            // Scores are refreshed for all units first, so CheckRotation below compares this
            // tick's values.
            foreach (var battleUnit in aiUnits.Keys)
            {
                CheckUnitAI(battleUnit);
            }

            CheckRotation();
        }

        // Main decision making for the Team, based on slot scores
        private void CheckRotation(bool forceAction = false)
        {
            string teamScoresDebug = string.Empty;

            // setupScores[i] is the team total if the units, in Units order, sat at slots i, i+1
            // and i+2, wrapped; for example, setup 1 puts units 0, 1 and 2 at slots 1, 2 and 0 and
            // sums those three slot scores.
            float[] setupScores = new float[TeamSize];

            for (int i = 0; i < TeamSize; i++)
            {
                float totalSetupScore = 0f;
                int unitCount = 0;
                string debugText = string.Empty;

                foreach (var battleUnit in battleTeam.Units)
                {
                    int slotAtSetup = i + unitCount;
                    // A single subtraction wraps the slot, which is enough while i plus the unit
                    // index stays below twice TeamSize.
                    if (slotAtSetup >= TeamSize)
                    {
                        slotAtSetup -= TeamSize;
                    }

                    debugText = debugText + " - " + battleUnit.Name + " at " + slotAtSetup;
                    totalSetupScore += aiUnits[battleUnit].slotScores[slotAtSetup];
                    unitCount++;
                }

                setupScores[i] = totalSetupScore;
                teamScoresDebug = teamScoresDebug + "Setup " + i + " (" + debugText + "): " + totalSetupScore + "\n";
            }

            if (verbose)
            {
                UnityEngine.Debug.Log(teamScoresDebug);
            }
            
            // Starting at 0 with a strict comparison means the lowest-numbered setup wins ties,
            // and setup 0 is kept when no total is above zero.
            float bestScore = 0;
            int bestSetup = 0;

            for (int i = 0; i < TeamSize; i++)
            {
                if (setupScores[i] > bestScore)
                {
                    bestScore = setupScores[i];
                    bestSetup = i;
                }
            }

            // Check if its time for action
            if (tickCount % ConfigManager.I.battleConfig.aiSwitchRotationEveryTicks == 0 || forceAction)
            {
                // Counts steps forward from the current setup to the best one, wrapped into 0..2;
                // for example, going from setup 2 to 0 gives -2 + 3 = 1, one clockwise turn, while
                // a diff of 2 is one step the other way.
                int diff = bestSetup - currentSetup;
                if (diff < 0)
                {
                    diff = TeamSize + diff;
                }

                if (bestSetup == currentSetup)
                {
                    if (verbose)
                    {
                        UnityEngine.Debug.LogWarning("ALREADY AT BEST SETUP");
                    }
                }
                else if (diff == 1)
                {
                    // currentSetup can jump straight to bestSetup because, with three setups,
                    // every other setup is exactly one turn away in one direction or the other.
                    currentSetup = bestSetup;
                    if (verbose)
                    {
                        UnityEngine.Debug.LogWarning("WE SHOULD ROTATE CLOCKWISE");
                    }
                    battleTeam.RotateRequest(RotationDirection.Clockwise);
                }
                else if (diff == 2)
                {
                    currentSetup = bestSetup;
                    if (verbose)
                    {
                        UnityEngine.Debug.LogWarning("WE SHOULD ROTATE CC");
                    }
                    battleTeam.RotateRequest(RotationDirection.CounterClockwise);
                }
            }
        }

        // Main decision making per unit, runs every tick, consider slot scores, elemental power rolls, etc
        private void CheckUnitAI(BattleUnit battleUnit)
        {
            // The status text is cleared first, so skipped training units show nothing.
            var aiUnit = aiUnits[battleUnit];
            aiUnit.unitStatusText = string.Empty;

            // Training units make no decisions and keep their previous slot scores, which
            // CheckRotation still sums.
            if (battleUnit.UnitData.IsTrainingUnit)
            {
                return;
            }

            // Roll for elemental power
            if (aiUnit.elementalAttackType == ElementalAttackType.None)
            {
                // Picks Strong with probability aiStrongPowerChance, otherwise Normal. The roll
                // sticks until the power is used.
                aiUnit.elementalAttackType = UnityEngine.Random.value <= ConfigManager.I.battleConfig.aiStrongPowerChance
                    ? ElementalAttackType.Strong
                    : ElementalAttackType.Normal;

                if (verbose)
                {
                    UnityEngine.Debug.Log("AI - rolled elemental attack " + aiUnit.elementalAttackType + " for unit " + battleUnit.Name);
                }
            }

            // Check if we want to try an elemental power now
            if (aiUnit.elementalAttackType != ElementalAttackType.None &&
                tickCount % ConfigManager.I.battleConfig.aiElementalPowerEveryTicks == 0)
            {
                // The power fires only on ticks that are multiples of aiElementalPowerEveryTicks
                // and only when the unit reports it can perform the rolled type; otherwise the
                // roll is kept for a later tick.
                bool canPerformElementalPower = battleUnit.CanPerformElementalAttack(aiUnits[battleUnit].elementalAttackType);

                if (canPerformElementalPower)
                {
                    // Check if we want to rotate this setup before using the elemental power
                    if (UnityEngine.Random.value <= ConfigManager.I.battleConfig.aiRotateBeforePowerChance)
                    {
                        if (verbose)
                        {
                            UnityEngine.Debug.LogError("AI - rotating before performing elemental attack!");
                        }

                        // A forced rotation here uses the slot scores already stored, so units not
                        // yet processed this tick still contribute last tick's values.
                        CheckRotation(forceAction: true);
                    }

                    // Perform the elemental power
                    if (verbose)
                    {
                        UnityEngine.Debug.Log("AI - using " + aiUnits[battleUnit].elementalAttackType + " by unit " + battleUnit.Name);
                    }
                    battleUnit.TryRequestAction(BattleActionType.ElementalAttack);
                    // The roll is cleared right after the request, whatever the request's outcome,
                    // so the next tick rolls a fresh type.
                    aiUnit.elementalAttackType = ElementalAttackType.None;
                }
            }

            string elementalDebug = "EP: " + aiUnit.elementalAttackType;
            if (aiUnit.elementalAttackType != ElementalAttackType.None)
            {
                elementalDebug = elementalDebug + " ready? " + battleUnit.CanPerformElementalAttack(aiUnit.elementalAttackType);
            }

            aiUnit.unitStatusText = elementalDebug + "\n";
            string[] debugValues = new string[TeamSize];

            // Zero score all slots if unit is dead
            if (battleUnit.IsDead)
            {
                // Dead units score 0 in every slot, so they add nothing to any setup total and do
                // not pull the team toward any rotation.
                aiUnit.unitStatusText = "+DEAD+";
                for (int i = 0; i < TeamSize; i++)
                {
                    aiUnits[battleUnit].slotScores[i] = 0;
                }
                return;
            }

            // Full match score per slot
            float bestScore = 0;
            // bestSlot starts at the current slot and changes only for a score above zero; it is
            // used just to highlight one line in the status text.
            int bestSlot = battleUnit.SlotIndex;

            for (int i = 0; i < TeamSize; i++)
            {
                // DEBUG per slot score
                string debugValue = string.Empty;
                float keepScore = 0f;

                if (battleUnit.SlotIndex == i)
                {
                    // The current slot gets 1 before weighting, so aiKeepSlotWeight acts as a
                    // bonus for staying put.
                    keepScore = 1 * 1;
                }
                keepScore *= ConfigManager.I.battleConfig.aiKeepSlotWeight;
                debugValue = debugValue + " K " + keepScore.ToString("0.00");

                float weaknessScore = 0f;
                var opponent = BattleManager.I.GetFrontOpponentUnit(battleTeam, i);
                // Only a living opponent facing slot i counts; with none, the weakness, physical,
                // elemental and finisher parts all stay 0, and survival switches to its unopposed
                // form.
                bool havePairedOpponent = opponent != null  && !opponent.IsDead;

                if (havePairedOpponent)
                {
                    // Exactly one of the three configured element scores is chosen, with strong
                    // checked before weak.
                    if (ElementsHelper.IsElementStrongAgainst(battleUnit.Element, opponent.Element))
                    {
                        weaknessScore += ConfigManager.I.battleConfig.aiStrongElementScore;
                    }
                    else if (ElementsHelper.IsElementWeakAgainst(battleUnit.Element, opponent.Element))
                    {
                        weaknessScore += ConfigManager.I.battleConfig.aiWeakElementScore;
                    }
                    else
                    {
                        weaknessScore += ConfigManager.I.battleConfig.aiNeutralElementScore;
                    }
                }
                else
                {
                    weaknessScore = 0;
                }
                weaknessScore *= ConfigManager.I.battleConfig.aiWeaknessWeight;
                debugValue = debugValue + " W " + weaknessScore.ToString("0.00");

                // Calculate the physical contribution for batte score, based on the enemy for this slot and other factors
                float physicalScore = 0;
                if (havePairedOpponent)
                {
                    // Both attacks multiplied, over both defences multiplied: own attack 10 and
                    // defence 5 against an opponent with attack 8 and defence 4 gives 80 / 20 = 4
                    // before weighting, and the leading 1f keeps the division in floating point.
                    physicalScore = 1f * battleUnit.GetStat("attackPhysical") * opponent.GetStat("attackPhysical") /
                                    (battleUnit.GetStat("defencePhysical") * opponent.GetStat("defencePhysical"));
                }
                physicalScore *= ConfigManager.I.battleConfig.aiPhysicalWeight;
                debugValue = debugValue + " P " + physicalScore.ToString("0.00");

                // Basically the same as phy causes but with atk and def elemental
                float elementalScore = 0;
                if (havePairedOpponent)
                {
                    // Own elemental attack over the opponent's elemental defence, for example 12 /
                    // 4 = 3, dropped to 0 when the unit cannot perform any elemental attack.
                    elementalScore = 1f * battleUnit.GetStat("attackElemental") / opponent.GetStat("defenceElemental");
                    if (!battleUnit.CanPerformAnElementalAttack())
                    {
                        elementalScore = 0;
                    }
                }
                elementalScore *= ConfigManager.I.battleConfig.aiElementalWeight;
                debugValue = debugValue + " E " + elementalScore.ToString("0.00");

                // Calculate the survival contribution, based on vit (own vs team), defences, RHP, etc
                // Score when team mate is a target: 0.5 (low score)
                float RHPrate = 1f * battleUnit.RemainingHealth / BattleFormulas.MaxHealth(battleUnit);
                // Each stat is scaled by the team's highest value, so vitRate reaches at most 2
                // and each defence rate at most 0.5.
                float vitRate = 2f * battleUnit.GetStat("vitality") / battleTeam.Units.Max(u => u.GetStat("vitality"));
                float pdefRate = 0.5f * battleUnit.GetStat("defencePhysical") / battleTeam.Units.Max(u => u.GetStat("defencePhysical"));
                float edefRate = 0.5f * battleUnit.GetStat("defenceElemental") / battleTeam.Units.Max(u => u.GetStat("defenceElemental"));
                // For example, full health, top vitality, top physical defence and half the top
                // elemental defence give (1 * 2 + 0.5 + 0.25) / 3, about 0.92; full health and top
                // in all three gives 1.
                float survivalRate = (RHPrate * vitRate + pdefRate + edefRate) / 3;

                // calculate if we are front or back (target or not)
                float survivalScore = 0f;
                if (havePairedOpponent)
                {
                    // With an opponent, slot 1 takes the unit's survival rate, while the other
                    // opposed slots get a flat 0.5.
                    if (i == 1)
                    {
                        survivalScore = survivalRate;
                    }
                    else
                    {
                        survivalScore = 0.5f;
                    }
                }
                else
                {
                    // With no living opponent the rate is inverted, so units with lower health and
                    // weaker stats gain most from an unopposed slot.
                    survivalScore = 1 - survivalRate;
                }
                
                survivalScore *= ConfigManager.I.battleConfig.aiSurvivalWeight;
                debugValue = debugValue + " S " + survivalScore.ToString("0.00");

                // Calculate the finisher contribution, based on the Paired Opponent RHP and defence (own vs team and pDef, eDef, RHP)
                float finisherScore = 0f;
                if (havePairedOpponent)
                {
                    // The same survival rate as above, computed for the opponent against its own
                    // team's highest stats.
                    float opponentRHPrate = 1f * opponent.RemainingHealth / BattleFormulas.MaxHealth(opponent);
                    float opponentVitRate = 2f * opponent.GetStat("vitality") / opponent.BattleTeam.Units.Max(u => u.GetStat("vitality"));
                    float opponentPDefRate = 0.5f * opponent.GetStat("defencePhysical") / opponent.BattleTeam.Units.Max(u => u.GetStat("defencePhysical"));
                    float opponentEDefRate = 0.5f * opponent.GetStat("defenceElemental") / opponent.BattleTeam.Units.Max(u => u.GetStat("defenceElemental"));
                    float opponentSurvivalRate = (opponentRHPrate * opponentVitRate + opponentPDefRate + opponentEDefRate) / 3;

                    // Weaker opponents give higher scores: an opponent at 25% health with top
                    // vitality and half the top of both defences rates (0.5 + 0.25 + 0.25) / 3,
                    // about 0.33, so this gives about 0.67 before weighting.
                    finisherScore = 1f - opponentSurvivalRate;
                }
                finisherScore *= ConfigManager.I.battleConfig.aiFinisherWeight;
                debugValue = debugValue + " F " + finisherScore.ToString("0.00");

                // FINAL SUM
                float finalScore = keepScore + weaknessScore + physicalScore + elementalScore + survivalScore + finisherScore;

                // DEBUG
                debugValue = finalScore.ToString("0.00") + " - " + debugValue;
                // Stored per slot for CheckRotation to sum into setup totals.
                aiUnits[battleUnit].slotScores[i] = finalScore;
                debugValues[i] = debugValue;
                
                if (finalScore > bestScore)
                {
                    bestSlot = i;
                    bestScore = UnityEngine.Mathf.Max(finalScore, bestScore);
                }
            }

            // Printing the results into the UI
            for(int i = 0; i < TeamSize; i ++)
            {
                if (i == bestSlot)
                {
                    // The best slot's line is wrapped in rich text color tags so it shows in
                    // yellow in the UI.
                    aiUnit.unitStatusText = aiUnit.unitStatusText + "<color=#FFFF00>" + debugValues[i] + "</color>\n";
                }
                else
                {
                    aiUnit.unitStatusText = aiUnit.unitStatusText + debugValues[i] + "\n";
                }
            }
        }

        /// <summary>
        /// Returns the text built by the latest CheckUnitAI run for this unit; a unit not
        /// registered in the constructor throws.
        /// </summary>
        public string GetStatusText(BattleUnit battleUnit)
        {
            return aiUnits[battleUnit].unitStatusText;
        }
    }
}
