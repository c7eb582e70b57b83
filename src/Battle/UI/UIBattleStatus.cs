/*
 * Shows BattleManager's status text in this object's Text component, copying it every frame from a
 * manager found once in Awake.
 */
namespace RenraVio.Battle.UI
{
    using UnityEngine.UI;

    public class UIBattleStatus : UnityEngine.MonoBehaviour
    {
        private BattleManager BattleManager;

        private void Awake()
        {
            this.BattleManager = FindObjectOfType<BattleManager>();
        }

        private void Update()
        {
            GetComponent<Text>().text = this.BattleManager.StatusText;
        }
    }
}
