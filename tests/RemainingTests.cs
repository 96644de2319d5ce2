/*
 * Covers two things. TracerouteConsentDialog should report consent only when the share button is
 * clicked. FeatureCheck.IsNewSettingsUIEnabled should be layered from the user's feature flag,
 * then a GACS value, then the user policy, then the machine policy, each later source overriding
 * the earlier ones. Answer shows the modal dialog and drives it from a timer that ticks inside the
 * dialog's own message loop.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using Obrotro.DesktopViewer.Native;
using Obrotro.DesktopViewer.PrefUI;
using Obrotro.Features;
using Xunit;

namespace CDViewer.Tests
{
    public class RemainingTests
    {
        /// <summary>Shows the dialog and, once it is up, does what the user does.</summary>
        private static TracerouteConsentResult Answer(Action<TracerouteConsentDialog> user, bool owned = false)
        {
            TracerouteConsentResult result = null;
            Ui.Run(() =>
            {
                using var dialog = new TracerouteConsentDialog(7);
                using var owner = new Form();
                // A WinForms timer ticks on the UI thread, so it still runs while
                // ShowConsentDialog blocks in its modal loop. It does nothing until the dialog is
                // visible.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (sender, e) =>
                {
                    if (dialog.Visible)
                    {
                        // The timer is stopped before the user action runs, so the action runs
                        // once even if the dialog stays open.
                        timer.Stop();
                        user(dialog);
                    }
                };
                timer.Start();
                // In the owned case the owner form is shown and passed to the overload that takes
                // an owner; otherwise it is created but never shown.
                if (owned)
                {
                    owner.Show();
                }
                result = owned ? dialog.ShowConsentDialog(owner) : dialog.ShowConsentDialog();
                timer.Dispose();
            });
            return result;
        }

        /// <summary>
        /// Finds a non-public instance method by name. If none exists, GetMethod returns null and
        /// the call throws.
        /// </summary>
        private static void Invoke(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);

        [Fact]
        public void TracerouteConsentIsGivenOnlyByShare()
        {
            Assert.True(Answer(d => ((Button)d.Controls.Find("_shareButton", true)[0]).PerformClick()).Allowed);
            Assert.False(Answer(d => ((Button)d.Controls.Find("_dontShareButton", true)[0]).PerformClick(), owned: true).Allowed);
            // Escape and the timeout tick are both expected to close the dialog without consent.
            Assert.False(Answer(d => Invoke(d, "OnKeyDown", new KeyEventArgs(Keys.Escape))).Allowed);
            Assert.False(Answer(d => Invoke(d, "TimeoutTimer_Tick", null, EventArgs.Empty)).Allowed);
        }

        [Fact]
        public void TheNewSettingsUiFollowsFlagThenPolicyThenSettingsService()
        {
            const string policy = @"SOFTWARE\Policies\Obrotro\Settings";
            try
            {
                // With none of the keys present, the feature is expected to be off.
                Assert.False(FeatureCheck.IsNewSettingsUIEnabled());
                using (RegistryKey flags = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Obrotro\FeatureFlags"))
                {
                    flags.SetValue("isNewSettingsUIEnabled", 1, RegistryValueKind.DWord);
                }
                Assert.True(FeatureCheck.IsNewSettingsUIEnabled());
                using (RegistryKey gacs = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Obrotro\GACS\root"))
                {
                    // A GACS value of 0 is expected to turn the feature off even though the
                    // feature flag is on.
                    gacs.SetValue("enableNewSettingsUI", 0, RegistryValueKind.DWord);
                }
                Assert.False(FeatureCheck.IsNewSettingsUIEnabled());
                using (RegistryKey user = Registry.CurrentUser.CreateSubKey(policy))
                {
                    user.SetValue("EnableNewSettingsUI", 1, RegistryValueKind.DWord);
                }
                // The user policy is expected to override the GACS value.
                Assert.True(FeatureCheck.IsNewSettingsUIEnabled());
                using (RegistryKey machine = Registry.LocalMachine.CreateSubKey(policy))
                {
                    machine.SetValue("EnableNewSettingsUI", 0, RegistryValueKind.DWord);
                }
                // The machine policy is expected to override the user policy.
                Assert.False(FeatureCheck.IsNewSettingsUIEnabled());
            }
            finally
            {
                // Removes every key the test may have written, passing false so an absent key is
                // not an error, so a failed assert leaves no setting behind.
                Registry.LocalMachine.DeleteSubKeyTree(policy, false);
                Registry.CurrentUser.DeleteSubKeyTree(policy, false);
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\GACS", false);
                Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\FeatureFlags", false);
            }
        }
    }
}
