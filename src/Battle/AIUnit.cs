namespace RenraVio.Battle
{
    // Working object for AI calculation
    public class AIUnit
    {
        public ElementalAttackType elementalAttackType;
        public string unitStatusText;
        /// <summary>
        /// One score per team slot, indexed by slot. The length must match TeamSize in AITeam.
        /// </summary>
        public float[] slotScores = new float[3];
    }
}
