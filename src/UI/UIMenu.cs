/*
 * Shows and hides one menu object by activating it, firing onAppear and onDisappear callbacks,
 * with StartHiding giving child pop-ups time to play their close animation before deactivation.
 */
using UnityEngine;
using System.Collections;
using System;

namespace RenraVio.UI
{
	public class UIMenu : MonoBehaviour
	{
		public UIMenuType Type;

        //if this is true, it will remain on screen and be shown with ShowModal instead of ShowMenu
        public bool IsModal;

        public Action onAppear    = null;
        public Action onDisappear = null;

        public void ForceHiding()
		{
			OnDisappear();
			gameObject.SetActive(false);
		}

        public void StartHiding()
        {
            OnDisappear();

            // An inactive menu cannot run coroutines, so only the callback fires and it stays
            // inactive.
            if (gameObject.activeInHierarchy == true)
            {
                StartCoroutine(HideCO());
            }
        }

        public IEnumerator HideCO()
        {
            // Only active pop-ups are found, since the default overload skips inactive children.
            UIPopUp[] popups = GetComponentsInChildren<UIPopUp>();

            foreach (var p in popups)
                p.Close();

            yield return new WaitForSeconds(0.3f);

            gameObject.SetActive(false);
        }

        public void CompleteHiding()
        {
            gameObject.SetActive(false);
        }

        public void StartShowing()
        {
			// Activating first lets OnEnable of child pop-ups play their open animation before
			// onAppear fires.
			gameObject.SetActive(true);
			OnAppear();
		}
        
        protected virtual void OnAppear()
        {
            onAppear.Trigger();
        }

        protected virtual void OnDisappear()
        {
            onDisappear.Trigger();
        }

		public IEnumerator ShowCO()
		{
            StartShowing();
            yield return null;
		}
	}
}
