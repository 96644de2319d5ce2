/*
 * Drives the connection strength button and its ConnectionDetailsDialog on a MainWindow, in two
 * ways: end to end against a local TCP listener, and directly with hand-built metrics. The
 * constructor turns on the isConnectionStrengthIndicatorEnabled feature flag in the current user's
 * registry before each test. Dispose removes that flag key and the settings key under this
 * instance's random session name, so no setting reaches later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Obrotro.DesktopViewer;
using Obrotro.DesktopViewer.Native;
using Xunit;

namespace CDViewer.Tests
{
    public class ConnectionDetailsTests : IDisposable
    {
        /// <summary>
        /// The random eight-hex-digit suffix keeps each instance's session title, and the registry
        /// key named by it, apart from every other run.
        /// </summary>
        private readonly string name = "Test " + Guid.NewGuid().ToString("N").Substring(0, 8);

        public ConnectionDetailsTests()
        {
            using RegistryKey flags = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Obrotro\FeatureFlags");
            flags.SetValue("isConnectionStrengthIndicatorEnabled", 1, RegistryValueKind.DWord);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Obrotro\FeatureFlags", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Obrotro\XenDesktop\DesktopViewer\" + name, false);
        }

        /// <summary>
        /// Searches every level below parent; Single fails the test if the name is missing or
        /// appears more than once.
        /// </summary>
        internal static string Text(Control parent, string control) => parent.Controls.Find(control, true).Single().Text;

        private MainWindow OpenAgainst(int port)
        {
            // The launch file's Address points at the test listener's port. Its TransactionId is
            // expected to show in the dialog as the session ID.
            var window = new MainWindow(LaunchTests.LaunchFile("App", name) + $"Address=127.0.0.1:{port}\r\nTransactionId=tx-42\r\n");
            window.Show();
            // Waits for the toolbar as well as the session, because the connection button is
            // looked up on the window next.
            Ui.Pump(() => window.SessionShown && window.Toolbar.Visible);
            return window;
        }

        [Fact]
        public void TheButtonShowsOnceStartedAndItsPopupOpensUnderItWithTheMeasuredValues()
        {
            // Port 0 makes the system pick a free port, which is read back from LocalEndpoint.
            // While this listener accepts, the measured strength is expected to be Excellent;
            // after Stop it is expected to become Interrupted.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Ui.Run(() =>
            {
                MainWindow window = OpenAgainst(((IPEndPoint)listener.LocalEndpoint).Port);
                ToolbarButton button = ToolbarTests.Button(window, "Connection");
                bool shown = false;
                // Pumps until the button is visible and a show attempt yields a dialog. The
                // assignment inside the condition keeps shown true, so TryShow is not called again
                // once it has succeeded.
                Ui.Pump(() => shown || (button.Visible && (shown = TryShow(window))));
                Assert.Equal("Connection strength: Excellent", ToolTip(button));
                ConnectionDetailsDialog dialog = window.DetailsDialog;
                Assert.True(dialog.Visible);
                // The popup is expected to be centred horizontally on the button, with its top
                // edge on the toolbar's bottom edge.
                Assert.Equal(window.Toolbar.GetConnectionStrengthButtonCenterX(), dialog.Left + dialog.Width / 2);
                Assert.Equal(window.Toolbar.Bottom, dialog.Top);
                Assert.Equal("Excellent", Text(dialog, "connectionStrengthLabel"));
                Assert.Equal("tx-42", Text(dialog, "sessionIdValueLabel"));
                Assert.EndsWith(" ms", Text(dialog, "roundTripTimeValueLabel"));
                Assert.Equal("127.0.0.1", Text(dialog, "remoteHostValueLabel"));

                // The details part is shown before the copy button is clicked. The click is
                // expected to change the button's text to Copied and to put a log containing the
                // session ID on the clipboard.
                dialog.ShowDetails();
                dialog.Controls.Find("copyLogButton", true).OfType<Button>().Single().PerformClick();
                Assert.Equal("Copied", Text(dialog, "copyLogButton"));
                Assert.Contains("Session ID: tx-42", Clipboard.GetText());

                // A second click on the button closes the popup rather than reopening it.
                button.OnButtonClick();
                Assert.False(dialog.Visible);

                listener.Stop();
                // After the listener stops, a fresh measurement is passed in directly, so the
                // check does not depend on when the window measures on its own.
                window.UpdateConnectionStrength(window.Engine.Measure());
                Assert.Equal("Connection strength: Interrupted", ToolTip(button));
                // Reopening with true is expected to leave the dialog's label at Excellent, the
                // value from before the listener stopped, even though the tooltip already says
                // Interrupted.
                window.ShowConnectionDetails(new MainWindow.ShowDetailsEventArgs(true));
                Assert.Equal("Excellent", Text(dialog, "connectionStrengthLabel"));
                window.Close();
                Ui.Pump(() => window.IsDisposed);
            });
        }

        /// <summary>
        /// Reads the non-public buttonToolTip field by reflection and returns the tip set on the
        /// button's label control.
        /// </summary>
        private static string ToolTip(ToolbarButton button) =>
            ((ToolTip)typeof(ToolbarButton).GetField("buttonToolTip", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(button)).GetToolTip(button.buttonLabel);

        private static bool TryShow(MainWindow window)
        {
            // Reports whether the call produced a dialog; the caller keeps retrying until
            // DetailsDialog is set.
            window.ShowConnectionDetails(new MainWindow.ShowDetailsEventArgs(false));
            return window.DetailsDialog != null;
        }

        [Fact]
        public void TheScoreLabelsAndTheNotApplicableRules()
        {
            Ui.Run(() =>
            {
                // A POOR score with four contributing metrics. The asserts expect the 20 ms round
                // trip to show as N/A at four metrics and as "20 ms" at five. The gateway is
                // expected to show N/A while gatewayName is unset.
                var metrics = new CCM_CONNECTION_STRENGTH_METRICS
                {
                    score = ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_POOR,
                    contributingMetrics = 4,
                    roundTripTimeInMilliseconds = 20,
                    estimatedBandwidthInBitsPerSecond = 12345678,
                    transportProtocol = "UDT -> HTML5".ToCharArray(),
                };
                CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                // 12345678 bits per second over 1,000,000, rounded to two places, gives 12.35.
                // Built under de-DE, the dialog is expected to show a decimal comma (12,35). After
                // the culture is restored, the later update is expected to show a point.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                using var dialog = new ConnectionDetailsDialog(DateTime.Now, "tx", metrics);
                Thread.CurrentThread.CurrentCulture = culture;
                Assert.Equal("Poor", Text(dialog, "connectionStrengthLabel"));
                Assert.Equal("N/A", Text(dialog, "roundTripTimeValueLabel"));
                Assert.Equal("12,35 Mb/s", Text(dialog, "estimatedBandwidthValueLabel"));
                // Only the text before the arrow, UDT, is expected. An empty character array later
                // gives N/A.
                Assert.Equal("UDT", Text(dialog, "transportProtocolValueLabel"));
                Assert.Equal("N/A", Text(dialog, "gatewayValueLabel"));

                metrics.score = ConnectionStrengthScore.CONNECTION_STRENGTH_INDICATOR_SCORE_EXCELLENT;
                metrics.contributingMetrics = 5;
                metrics.gatewayName = "gw";
                metrics.transportProtocol = new char[0];
                dialog.UpdateConnectionStrengthMetrics(metrics);
                Assert.Equal("Excellent", Text(dialog, "connectionStrengthLabel"));
                Assert.Equal("Your connection is excellent.", Text(dialog, "connectionStrengthDescriptionLabel"));
                Assert.Equal("20 ms", Text(dialog, "roundTripTimeValueLabel"));
                Assert.Equal("12.35 Mb/s", Text(dialog, "estimatedBandwidthValueLabel"));
                Assert.Equal("N/A", Text(dialog, "transportProtocolValueLabel"));
                Assert.Equal("gw", Text(dialog, "gatewayValueLabel"));
            });
        }
    }
}
