/*
 * Two-skill panel. Choosing a skill hides the other button, greys the chosen one, shows its stats
 * and puts its localized description in place. A second click closes the panel. UISession records
 * the chosen index, 0 or 1, for other views. Open and Close set isOpen, the buttons' enabled state
 * and the hiding panel. Close also restores both buttons through ResetState, and every enable
 * starts closed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenraVio.UI
{
	public class UISkillPanel : MonoBehaviour, IOpenable
	{
		public UISkillItemButton skill1Button;
		public UISkillItemButton skill2Button;

		public GameObject hidingPanelGO;

		public Text descriptionText;
		public GameObject skill1Stats;
		public GameObject skill2Stats;
		bool isOpen = false;
		
		void OnEnable()
		{
			Close();
		}

		void ResetState()
		{
			skill1Button.gameObject.SetActive(true);
			skill2Button.gameObject.SetActive(true);
			skill1Stats.SetActive(false);
			skill2Stats.SetActive(false);
			skill1Button.GetComponent<Image>().color = Color.white;
			skill2Button.GetComponent<Image>().color = Color.white;
		}

		void Awake()
		{
			gameObject.AddComponent<UICloseAnywhere>();
			
			skill1Button.onClick += HandleSkill1;
			skill2Button.onClick += HandleSkill2;
		}

		void HandleSkill1()
		{
			UISession.I.SetCurrentSelectedSkillNumber( 0 );
			// The skill number is saved even when this click only closes the panel.
			if(isOpen){Close();}
			else{

				skill2Button.gameObject.SetActive(false);
				skill1Stats.SetActive(true);
				skill2Stats.SetActive(false);
				skill1Button.GetComponent<Image>().color = Color.gray;
				// The description key is "desc_skill1_" plus the item key, so item ab reads
				// desc_skill1_ab.
				Localization.GetTextUI(descriptionText, "desc_skill1_" +  UISession.I.currentSelectedItem.key);
				Open();
			}
		}
		void HandleSkill2()
		{
			UISession.I.SetCurrentSelectedSkillNumber( 1 );
			if(isOpen){Close();}
			else{
				
				skill1Button.gameObject.SetActive(false);
				skill1Stats.SetActive(false);
				skill2Stats.SetActive(true);
				skill2Button.GetComponent<Image>().color = Color.gray;
				Localization.GetTextUI(descriptionText, "desc_skill2_" +  UISession.I.currentSelectedItem.key);
				Open();
			}
		}

		public void Open()
		{
			isOpen = true;
			skill1Button.SetEnabled(false, false);
			skill2Button.SetEnabled(false, false);
			hidingPanelGO.SetActive(true);
		}

		public void Close() {
			isOpen = false;
			skill1Button.SetEnabled(true, false);
			skill2Button.SetEnabled(true, false);
			hidingPanelGO.SetActive(false);
			//Reset the skills to unselected
			ResetState();
		}
		

	}
}
