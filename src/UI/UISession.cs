using System;
using UnityEngine;

namespace RenraVio.UI
{
	/// <summary>
	/// What the screens share: the collection item, tab and skill being looked at, and the texts
	/// and callbacks of the feedback and confirmation modals, which UIStatusFeedback and
	/// UIUserConfirmation read back when they open.
	/// </summary>
	public class UISession : MonoSingleton<UISession>
	{
		public UIUnlockScreen unlockScreen;

		#region COLLECTION SELECTION
		[HideInInspector]
		public CollectionItem currentSelectedItem;
		[HideInInspector]
		public InfoTabType currentSelectedTabType;
		/// <summary>
		/// 0-based: 0 is the first skill.
		/// </summary>
		[HideInInspector]
		public int currentSelectedSkillNumber;

		/// <summary>
		/// Throws for a key that is not in the collection, as CollectionManager.GetItem does.
		/// </summary>
		public void SetCurrentSelectedItem(string itemKey)
		{
			currentSelectedItem = Singleton<DataManager>.I.collectionManager.GetItem(itemKey);
		}

		public void SetCurrentSelectedCollectionTabType(InfoTabType tabType)
		{
			currentSelectedTabType = tabType;
		}

		public void SetCurrentSelectedSkillNumber(int skillNumber)
		{
			currentSelectedSkillNumber = skillNumber;
		}
		#endregion

		#region FEEDBACK
		[HideInInspector]
		public string feedbackText;
		public Action onFeedbackEnd;
		private bool correctFeedback;

		public bool FeedbackIsOpen
		{
			get { return MonoSingleton<UIManager>.I.IsModalOpen(UIMenuType.StatusFeedback); }
		}

		public bool IsCorrectFeedback()
		{
			return correctFeedback;
		}

		/// <summary>
		/// Opens the StatusFeedback modal. The text may be a localisation key or a text already
		/// shown as is; onEnd runs after the player closes it.
		/// </summary>
		public void ShowFeedback(bool correct, string text, Action onEnd)
		{
			correctFeedback = correct;
			feedbackText = Localization.GetText(text, false);
			onFeedbackEnd = onEnd;

			MonoSingleton<UIManager>.I.ShowModal(UIMenuType.StatusFeedback);
		}

		/// <summary>
		/// Shows the "Error_" text of the error type followed by the code, for example
		/// "Error_ServerSync" and " (A20)".
		/// </summary>
		public void ShowError(VisibleErrorType errorType, string errorCode)
		{
			string text = Localization.GetText("Error_" + errorType, false);
			if (!string.IsNullOrEmpty(errorCode))
			{
				text += " (" + errorCode + ")";
			}

			ShowFeedback(false, text, null);
		}
		#endregion

		#region CONFIRMATION
		[HideInInspector]
		public string userConfirmationTitle;
		[HideInInspector]
		public string userConfirmationMessage;
		public Action onAccept;
		public Action onReject;

		public bool ConfirmationIsOpen
		{
			get { return MonoSingleton<UIManager>.I.IsModalOpen(UIMenuType.UserConfirmation); }
		}

		/// <summary>
		/// Opens the UserConfirmation modal with the localised title and message; the modal closes
		/// before onAccept or onReject runs.
		/// </summary>
		public void ShowUserConfirmation(string titleKey, string messageKey, Action onAccept, Action onReject)
		{
			userConfirmationTitle = Localization.GetText(titleKey, false);
			userConfirmationMessage = Localization.GetText(messageKey, false);
			this.onAccept = onAccept;
			this.onReject = onReject;

			MonoSingleton<UIManager>.I.ShowModal(UIMenuType.UserConfirmation);
		}

		/// <summary>
		/// A confirmation titled "Error_[type]_title" with the message "Error_[type]".
		/// </summary>
		public void ShowErrorConfirmation(VisibleErrorType errorType, Action onAccept, Action onReject)
		{
			ShowUserConfirmation("Error_" + errorType + "_title", "Error_" + errorType, onAccept, onReject);
		}
		#endregion
	}
}
