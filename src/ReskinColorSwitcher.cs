/*
 * Sets the Image color to the reskin color when the reskin applies, and otherwise back to the
 * color saved in Awake.
 */
using RenraVio;
using UnityEngine;
using UnityEngine.UI;

public class ReskinColorSwitcher : AbstractReskinUpdater {
    public Color reskinColor;
    Color originalColor;

    void Awake() {
        originalColor = GetComponent<Image>().color;
    }

    protected override void Activate(bool choice) {
        GetComponent<Image>().color = choice ? reskinColor : originalColor;
    }
}
