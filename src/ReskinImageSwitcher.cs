/*
 * Sets the Image sprite to the reskin sprite when the reskin applies, and otherwise back to the
 * sprite saved in Awake.
 */
using RenraVio;
using UnityEngine;
using UnityEngine.UI;

public class ReskinImageSwitcher : AbstractReskinUpdater {
    public Sprite reskinSprite;
    Sprite originalSprite;

    void Awake() {
        originalSprite = GetComponent<Image>().sprite;
    }

    protected override void Activate(bool choice) {
        GetComponent<Image>().sprite = choice ? reskinSprite : originalSprite;
    }
}
