/*
 * Shows every direct child of this object when the reskin applies, and hides them all otherwise.
 */
using RenraVio;
using UnityEngine;
using UnityEngine.UI;

public class ReskinChildrenActivator : AbstractReskinUpdater {
    
    

    protected override void Activate(bool choice)
    {
        foreach (Transform tf in transform) {
            tf.gameObject.SetActive(choice);
        }
    }
}
