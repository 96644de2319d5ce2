using System;
using System.Linq;
using System.Windows.Forms;
using Obrotro.DesktopViewer.PrefUI;
using Obrotro.Features;

// Prints whether the new settings UI is on, then asks for traceroute consent (owned by a window
// with --owner) and prints the answer.
internal static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        Console.WriteLine("New settings UI: " + (FeatureCheck.IsNewSettingsUIEnabled() ? "on" : "off"));
        using var dialog = new TracerouteConsentDialog();
        TracerouteConsentResult result;
        if (args.Contains("--owner"))
        {
            using var owner = new Form { Text = "Owner" };
            owner.Show();
            result = dialog.ShowConsentDialog(owner);
        }
        else
        {
            result = dialog.ShowConsentDialog();
        }
        Console.WriteLine("Consent: " + (result == null ? "not asked" : result.Allowed ? "allowed" : "denied"));
    }
}
