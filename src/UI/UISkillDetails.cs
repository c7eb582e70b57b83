/*
 * On each enable, shows the selected item's key and skill number. Key ab with skill 1 shows "ab
 * skill 1".
 */
using UnityEngine.UI;
using UnityEngine;

namespace RenraVio.UI
{
	public class UISkillDetails : MonoBehaviour
	{
		void OnEnable()
		{
			var textComponent = GetComponent<Text>();
			CollectionItem itemData = UISession.I.currentSelectedItem;
			int skillNumber = UISession.I.currentSelectedSkillNumber;
			textComponent.text = itemData.key + " skill " + skillNumber;
		}
	}
}
