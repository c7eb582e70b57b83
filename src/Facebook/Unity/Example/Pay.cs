/*
 * Example menu that sends the product typed into a text field to the canvas Pay dialog as a
 * purchase of quantity 1, with the result going to HandleResult.
 */
namespace Facebook.Unity.Example {
  using UnityEngine;

  internal class Pay : MenuBase {
    private string payProduct = string.Empty;

    protected override void GetGui() {
      // Passed by ref so edits persist in the field between GUI frames.
      this.LabelAndTextField("Product: ", ref this.payProduct);

      if (this.Button("Call Pay")) {
        this.CallFBPay();
      }

      GUILayout.Space(10);
    }

    private void CallFBPay() {
      FB.Canvas.Pay(
        this.payProduct,
        "purchaseitem",
        1, // quantity
        null,
        null,
        null,
        null,
        null,
        this.HandleResult);
    }
  }
}
