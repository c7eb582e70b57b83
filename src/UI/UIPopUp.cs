/*
 * Plays an open animation whenever the pop-up is enabled and a close animation on request; Close
 * leaves it active.
 */
using UnityEngine;

namespace RenraVio.UI
{
public class UIPopUp : MonoBehaviour {
    UnityEngine.Animation animation;


    void Awake() { animation = GetComponent<UnityEngine.Animation>(); }

    void OnEnable() { Open(); }

    public void Open()
    {
        animation.Play("PopupGenericOpen");
    }

    public void Close()
    {
        animation.Play("PopupGenericClose");
    }
}
}
