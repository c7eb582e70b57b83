/*
 * Example menu button that logs an unlocked-achievement app event with a description parameter and
 * no value to sum, then points the log view to this app's analytics page.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity.Example {
  internal class AppEvents : MenuBase {
    protected override void GetGui() {
      if (this.Button("Log FB App Event")) {
        this.Status = "Logged FB.AppEvent";
        var parameters = new Dictionary<string, object>();
        parameters.Add(AppEventParameterName.Description, "Clicked 'Log AppEvent' button");
        FB.LogAppEvent(
          AppEventName.UnlockedAchievement,
          null,
          parameters);
        LogView.AddLog("You may see results showing up at https://www.facebook.com/analytics/" + FB.AppId);
      }
    }
  }
}
