/*
 * A borderless popup with no taskbar entry shows a connection-strength rating and session, local
 * and remote details, and lets the user copy them or save them as a text file. The constructor
 * stores the start time and transaction id, builds the controls, replaces their captions, fills
 * fixed values, then applies the metrics struct through UpdateConnectionStrengthMetrics. A
 * one-second timer refreshes the clock and duration labels only while the form is visible. The
 * visibility of the details panel is the expand state, toggled by the link or the caret icon. Copy
 * and save both use GetFormContents, which reads the label texts back.
 */
namespace Obrotro.DesktopViewer
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Windows.Forms;
	using Obrotro.DesktopViewer.Native;
	using Obrotro.DesktopViewer.Properties;

	using global::Obrotro.Diagnostics.Tracing;

	using Microsoft.Win32;

	internal class ConnectionDetailsDialog : Form
	{
		#region Fields

		/// <summary>
		/// Known-folder id passed as the rfid argument of SHGetKnownFolderPath by
		/// getDefaultFolderForDownloads.
		/// </summary>
		private static Guid DownloadsFolder = new Guid("374DE290-123F-4565-9164-39C4925E467B");
		/// <summary>
		/// Set once by the constructor, then shown as the session id and embedded in the suggested
		/// log file name.
		/// </summary>
		private string transactionId;

		/// <summary>
		/// Owns the update timer, so Dispose releases the timer through this container.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Calls UpdateUiElements on each tick. VisibleChanged keeps its Enabled flag equal to the
		/// form's Visible flag.
		/// </summary>
		private System.Windows.Forms.Timer _UpdateTimer;
		private System.Windows.Forms.TableLayoutPanel tableRemoteLayoutPanel;
		private System.Windows.Forms.Label remoteHostLabel;
		private System.Windows.Forms.Label remoteHostValueLabel;
		private System.Windows.Forms.Label remoteOsLabel;
		private System.Windows.Forms.Label remoteOsValueLabel;
		private System.Windows.Forms.Label remoteVersionLabel;
		private System.Windows.Forms.Label remoteVersionValueLabel;
		private System.Windows.Forms.Label gatewayLabel;
		private System.Windows.Forms.Label gatewayValueLabel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label roundTripTimeLabel;
		private System.Windows.Forms.Label roundTripTimeValueLabel;
		private System.Windows.Forms.Label estimatedBandwidthLabel;
		private System.Windows.Forms.Label estimatedBandwidthValueLabel;
		private System.Windows.Forms.Label connectionStrengthLabel;
		private System.Windows.Forms.Label connectionStrengthDescriptionLabel;
		private System.Windows.Forms.LinkLabel showHideDetailsLinkLabel;
		private System.Windows.Forms.Label transportProtocolLabel;
		private System.Windows.Forms.Label transportProtocolValueLabel;
		private System.Windows.Forms.Label separator2;
		private System.Windows.Forms.Label separator1;
		private System.Windows.Forms.PictureBox connectionStrengthIconLabel;
		private System.Windows.Forms.Button downloadLogButton;
		private System.Windows.Forms.Button copyLogButton;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel2;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel3;
		private System.Windows.Forms.Label separator3;
		private System.Windows.Forms.PictureBox caretIconLabel;
		private System.Windows.Forms.TableLayoutPanel localDetailsTableLayout;
		private System.Windows.Forms.Label timestampLabel;
		private System.Windows.Forms.Label timestampValueLabel;
		private System.Windows.Forms.Label sessionDurationLabel;
		private System.Windows.Forms.Label sessionDurationValueLabel;
		private System.Windows.Forms.Label sessionIdLabel;
		private System.Windows.Forms.Label sessionIdValueLabel;
		private System.Windows.Forms.Label metricsLabel;
		private System.Windows.Forms.TableLayoutPanel tableLayoutLocalPanel;
		private System.Windows.Forms.Label clientVersionLabel;
		private System.Windows.Forms.Label clientVersionValueLabel;
		private System.Windows.Forms.Label localAddressLabel;
		private System.Windows.Forms.Label localOsLabel;
		private System.Windows.Forms.Label localAddressValueLabel;
		private System.Windows.Forms.Label localOsValueLabel;
		private System.Windows.Forms.Label localLabel;
		private System.Windows.Forms.Label remoteLabel;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// InitializeComponent must run first because the later steps write to its controls. The
		/// timer is created enabled but ticks only after its first 1000 ms interval, so the
		/// timestamp and duration labels keep their designer text until then.
		/// </summary>
		public ConnectionDetailsDialog(DateTime sessionStartTime, string transactionId_, CCM_CONNECTION_STRENGTH_METRICS metrics)
		{
			using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit(TraceComponent.Server))
			{
				SessionStartTime = sessionStartTime;
				transactionId = transactionId_;
				this.InitializeComponent();
				this.InitializeLocalizableResources();
				this.SetStaticFields();
				this.UpdateConnectionStrengthMetrics(metrics);
			}
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Restricting the search path to System32 keeps the DLL from being loaded from the
		/// application or current directory.
		/// </summary>
		[DllImport("winbrand.dll", CharSet = CharSet.Unicode)]
		[DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
		private static extern string BrandingFormatString(string format);

		/// <summary>
		/// Returns an HRESULT, where zero is success, and hands the folder path back through the
		/// out string.
		/// </summary>
		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern int SHGetKnownFolderPath(
			[MarshalAs(UnmanagedType.LPStruct)] Guid rfid,
			uint dwFlags,
			IntPtr hToken,
			out string pszPath);

		/// <summary>
		/// Read on every timer tick, so assigning a new value changes the shown duration from the
		/// next tick on.
		/// </summary>
		public DateTime SessionStartTime { get; set; }

		/// <summary>
		/// Cursor position in screen coordinates, captured when the popup loses activation. This
		/// class only writes it.
		/// </summary>
		public Point mousePositionOnCSIDeactivate { get; set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Collapses the popup to the header row by hiding the details panel and both log buttons.
		/// The caret and its accessible texts are switched back to the "show" wording.
		/// </summary>
		public void HideDetails()
		{
			showHideDetailsLinkLabel.Text = Resources.ConnectionDetailsShowDetails;
			flowLayoutPanel3.Visible = false;
			downloadLogButton.Visible = false;
			copyLogButton.Visible = false;
			caretIconLabel.Image = Resources.arrowCaretDown;
			caretIconLabel.AccessibleDescription = Resources.ConnectionDetailsShowDetails;
			caretIconLabel.AccessibleDefaultActionDescription = Resources.ConnectionDetailsShowDetails;
		}

		public void ShowDetails()
		{
			showHideDetailsLinkLabel.Text = Resources.ConnectionDetailsHideDetails;
			flowLayoutPanel3.Visible = true;
			downloadLogButton.Visible = true;
			copyLogButton.Visible = true;
			// Resetting the button texts here clears any "copied" caption left from the previous
			// expand.
			downloadLogButton.Text = Resources.ConnectionDetailsDownloadLog;
			copyLogButton.Text = Resources.ConnectionDetailsCopyLog;
			caretIconLabel.Image = Resources.arrowCaretUp;
			// Each expand scrolls the details back to the top.
			flowLayoutPanel3.AutoScrollPosition = new Point(0, 0);
			caretIconLabel.AccessibleDescription = Resources.ConnectionDetailsHideDetails;
			caretIconLabel.AccessibleDefaultActionDescription = Resources.ConnectionDetailsHideDetails;
		}

		/// <summary>
		/// Overwrites the captions that InitializeComponent loaded through ApplyResources, so it
		/// must run after that method. The value labels are left for SetStaticFields,
		/// UpdateConnectionStrengthMetrics and the timer.
		/// </summary>
		private void InitializeLocalizableResources()
		{
			timestampLabel.Text = Resources.ConnectionDetailsTimestampText;
			sessionDurationLabel.Text = Resources.ConnectionDetailsSessionDurationText;
			localLabel.Text = Resources.ConnectionDetailsLocalText;
			clientVersionLabel.Text = Resources.ConnectionDetailsClientVersionText;
			localAddressLabel.Text = Resources.ConnectionDetailsLocalAddressText;
			localOsLabel.Text = Resources.ConnectionDetailsLocalOsText;
			sessionIdLabel.Text = Resources.ConnectionDetailsSessionIdText;
			remoteHostLabel.Text = Resources.ConnectionDetailsRemoteHostText;
			remoteOsLabel.Text = Resources.ConnectionDetailsRemoteOsText;
			remoteVersionLabel.Text = Resources.ConnectionDetailsRemoteVersionText;
			transportProtocolLabel.Text = Resources.ConnectionDetailsTransportProtocolText;
			gatewayLabel.Text = Resources.ConnectionDetailsGatewayText;
			roundTripTimeLabel.Text = Resources.ConnectionDetailsRoundTripTimeText;
			estimatedBandwidthLabel.Text = Resources.ConnectionDetailsEstimatedBandwidthText;
			remoteLabel.Text = Resources.ConnectionDetailsRemoteText;
			metricsLabel.Text = Resources.ConnectionDetailsMetricsText;
		}

		/// <summary>
		/// Tick handler for _UpdateTimer. The hh format takes only the hours part of the TimeSpan
		/// and drops whole days. For example, a start at 10:00:00 with now at 11:02:05 shows
		/// "01:02:05", and a session of 1 day 2 hours shows "02:00:00".
		/// </summary>
		private void UpdateUiElements(object obj, EventArgs e)
		{
			DateTime now = DateTime.Now;
			timestampValueLabel.Text = now.ToString();
			sessionDurationValueLabel.Text = (now - SessionStartTime).ToString(@"hh\:mm\:ss");
		}

		/// <summary>
		/// Applies one metrics snapshot to the rating text, description, icon and every value label
		/// except the session id, timestamp, duration and local OS. All three lookup arrays are
		/// indexed by the same score.
		/// </summary>
		internal void UpdateConnectionStrengthMetrics(CCM_CONNECTION_STRENGTH_METRICS metrics)
		{
			string[] labels = {
				Resources.ConnectionStrengthStatus_Poor,
				Resources.ConnectionStrengthStatus_Fair,
				Resources.ConnectionStrengthStatus_Good,
				Resources.ConnectionStrengthStatus_Excellent
			};

			// The score must be 1 to 4, since it is used as a zero-based index after subtracting
			// one. For example, a score of 3 selects Good. A score of 0 or above 4 throws
			// IndexOutOfRangeException.
			connectionStrengthLabel.Text = labels[(int)metrics.score - 1];

			string[] descriptions = {
				Resources.ConnectionStrengthIndicator_PoorDescription,
				Resources.ConnectionStrengthIndicator_FairDescription,
				Resources.ConnectionStrengthIndicator_GoodDescription,
				Resources.ConnectionStrengthIndicator_ExcellentDescription
			};

			connectionStrengthDescriptionLabel.Text = descriptions[(int)metrics.score - 1];

			// Good and Excellent share the check icon, so only the text labels tell those two
			// ratings apart.
			Bitmap[] icons = {
				Resources.csi_alert,
				Resources.csi_warn,
				Resources.csi_check,
				Resources.csi_check
			};
			connectionStrengthIconLabel.Image = icons[(int)metrics.score - 1];
			connectionStrengthIconLabel.AccessibleDescription = labels[(int)metrics.score - 1];
			// These strings are copied as they are. Only the gateway name and the transport
			// protocol get an "N/A" fallback.
			clientVersionValueLabel.Text = metrics.clientVersion;
			localAddressValueLabel.Text = metrics.clientIP;
			remoteHostValueLabel.Text = metrics.remoteHostName;
			remoteOsValueLabel.Text = metrics.remoteOs;
			remoteVersionValueLabel.Text = metrics.remoteHostVersion;
			gatewayValueLabel.Text = string.IsNullOrEmpty(metrics.gatewayName) ? "N/A" : metrics.gatewayName;
			// The whole char array becomes the string, including any trailing '\0' characters. A
			// null array yields an empty string.
			String transportProtocol = new string(metrics.transportProtocol);
			// The " -> HTML5" text is removed wherever it appears, so only the remaining protocol
			// name is shown.
			if (transportProtocol.Contains(" -> HTML5"))
			{
				transportProtocol = transportProtocol.Replace(" -> HTML5", "");
			}
			// An empty protocol string is shown as "N/A", the same way a null or empty gateway
			// name is.
			transportProtocolValueLabel.Text = transportProtocol == "" ? "N/A" : transportProtocol;
			// Only bits 1 and 4 of contributingMetrics are read here. A value of 5 shows both
			// metrics, a value of 4 shows only bandwidth, and the round-trip time then reads
			// "N/A".
			bool hasRoundTripTime = ((metrics.contributingMetrics & (uint)ConnectionStrengthMetric.CONNECTION_STRENGTH_METRIC_ROUND_TRIP_TIME) != 0);
			bool hasBandwidth = ((metrics.contributingMetrics & (uint)ConnectionStrengthMetric.CONNECTION_STRENGTH_METRIC_BANDWIDTH) != 0);
			// The round-trip time is formatted as a whole number with the current culture. For
			// example, 45 becomes "45 ms".
			roundTripTimeValueLabel.Text = hasRoundTripTime ? metrics.roundTripTimeInMilliseconds.ToString() + " ms" : "N/A";
			// Bits per second are divided by 1e6 and shown with up to two decimals in the current
			// culture. For example, 12,345,678 becomes "12.35 Mb/s" and 5,000,000 becomes "5
			// Mb/s".
			estimatedBandwidthValueLabel.Text = hasBandwidth ? (metrics.estimatedBandwidthInBitsPerSecond / 1e6).ToString("0.##") + " Mb/s" : "N/A";
		}

		private void ConnectionDetailsDialog_VisibleChanged(object sender, EventArgs e)
		{
			// The timer runs only while the popup is shown, so hidden instances stop refreshing
			// the clock labels.
			_UpdateTimer.Enabled = Visible;
		}

		/// <summary>
		/// Fills values that do not come from the metrics struct: the branding string for the local
		/// OS and the session id.
		/// </summary>
		private void SetStaticFields()
		{
			try
			{
				// A failure in either assignment is traced and leaves the remaining labels with
				// their designer text.
				localOsValueLabel.Text = BrandingFormatString("%WINDOWS_LONG%");
				sessionIdValueLabel.Text = transactionId;
			}
			catch (Exception ex)
			{
				// The exception is only traced, so construction continues into
				// UpdateConnectionStrengthMetrics.
				TraceModule<MyTraceModuleInstaller>.TraceError(TraceComponent.Server, "Exception: {0}", ex);
			}
		}

		/// <summary>
		/// Shared by the link label and, through caretIconLabel_Click, by the caret image.
		/// </summary>
		private void showHideDetailsLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			// The visibility of the details panel is the only record of whether the popup is
			// expanded.
			if (flowLayoutPanel3.Visible)
			{
				HideDetails();
			}
			else
			{
				ShowDetails();
			}
		}

		/// <summary>
		/// Losing focus hides the popup instead of closing it, so the same instance can be shown
		/// again. The cursor position is stored for callers to read. The copy button text is also
		/// reset so the next showing starts with the original caption.
		/// </summary>
		protected override void OnDeactivate(EventArgs e)
		{
			// Hiding raises VisibleChanged, which stops the update timer until the popup is shown
			// again.
			this.Visible = false;
			this.mousePositionOnCSIDeactivate = Cursor.Position;
			copyLogButton.Text = Resources.ConnectionDetailsCopyLog;
		}

		/// <summary>
		/// The report is built from the label texts, so it matches the screen, including "N/A"
		/// values and the last timer tick. Line breaks come from this source file's line endings.
		/// </summary>
		private string GetFormContents()
		{
			// The report groups fields differently from the screen. Timestamp, duration and
			// session id go under the local heading, the transport protocol goes under remote, and
			// only round-trip time and bandwidth go under metrics.
			return $@"{Resources.ConnectionDetailsButtonLabel}
_________________________________________

{Resources.ConnectionDetailsLocalText}
    {timestampLabel.Text}: {timestampValueLabel.Text}
    {sessionDurationLabel.Text}: {sessionDurationValueLabel.Text}
    {sessionIdLabel.Text}: {sessionIdValueLabel.Text}
    {localAddressLabel.Text}: {localAddressValueLabel.Text}
    {localOsLabel.Text}: {localOsValueLabel.Text}
    {clientVersionLabel.Text}: {clientVersionValueLabel.Text}

{Resources.ConnectionDetailsRemoteText}
    {remoteHostLabel.Text}: {remoteHostValueLabel.Text}
    {remoteOsLabel.Text}: {remoteOsValueLabel.Text}
    {remoteVersionLabel.Text}: {remoteVersionValueLabel.Text}
    {gatewayLabel.Text}: {gatewayValueLabel.Text}
    {transportProtocolLabel.Text}: {transportProtocolValueLabel.Text}

{Resources.ConnectionDetailsMetricsText}
    {roundTripTimeLabel.Text}: {roundTripTimeValueLabel.Text}
    {estimatedBandwidthLabel.Text}: {estimatedBandwidthValueLabel.Text}";
		}

		private void copyLogButton_Click(object sender, EventArgs e)
		{
			// The caption switches to the "copied" text and stays that way until ShowDetails or
			// OnDeactivate restores it.
			Clipboard.SetText(GetFormContents());
			copyLogButton.Text = Resources.ConnectionDetailsCopyLogClicked;
		}

		/// <summary>
		/// The Downloads known folder is tried first. A nonzero HRESULT falls back to My Documents,
		/// and an exception returns an empty string instead of propagating.
		/// </summary>
		private string getDefaultFolderForDownloads()
		{
			try
			{
				string strPath;
				// A flags value of 0 and a null token ask for the current user's folder path.
				var hresult = SHGetKnownFolderPath(DownloadsFolder, 0, IntPtr.Zero, out strPath);
				if (hresult == 0) // Return HRESULT of S_OK
				{
					return strPath;
				}
				// Reached when the call returns a failure HRESULT without throwing.
				return Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			}
			catch (Exception)
			{
				// An empty InitialDirectory leaves the dialog's own starting folder in effect.
				return "";
			}
		}

		/// <summary>
		/// Offers a Save dialog with a generated file name and writes the same text report that the
		/// copy button places on the clipboard.
		/// </summary>
		private void downloadLogButton_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog saveFileDialog = new SaveFileDialog())
			{
				saveFileDialog.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
				// FilterIndex is one-based, so 2 preselects "All files".
				saveFileDialog.FilterIndex = 2;
				saveFileDialog.RestoreDirectory = true;
				saveFileDialog.InitialDirectory = getDefaultFolderForDownloads();
				// Unix epoch in UTC, compared against DateTime.UtcNow so the local time zone does
				// not affect the count.
				DateTime epochBase = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				// The whole seconds since the Unix epoch make each suggested file name differ from
				// one second to the next.
				int secondsSinceEpoch = (int)(DateTime.UtcNow - epochBase).TotalSeconds;
				// For example, transaction id "abc" at 1700000000 seconds gives
				// "Obrotro_CSI_abc_1700000000.txt". A null id is concatenated as empty text, which
				// leaves two adjacent underscores.
				saveFileDialog.FileName = "Obrotro_CSI_" + this.transactionId + "_" + secondsSinceEpoch + ".txt";
				// Cancelling the dialog writes nothing.
				if (saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					// SaveFileDialog.OpenFile creates the chosen file or overwrites it. The
					// UTF8Encoding(true) writer starts the file with a UTF-8 byte order mark, and
					// disposing the writer flushes and closes the stream.
					using (Stream stream = saveFileDialog.OpenFile())
					using (StreamWriter sw = new StreamWriter(stream, new UTF8Encoding(true)))
					{
						sw.Write(GetFormContents());
					}
				}
			}
		}

		/// <summary>
		/// Lets clicks on the caret image toggle the details the same way the link does.
		/// </summary>
		private void caretIconLabel_Click(object sender, EventArgs e)
		{
			// The link handler never reads its event args, so passing null is enough.
			showHideDetailsLinkLabel_LinkClicked(sender, null);
		}

		/// <summary>
		/// Disposing components releases the timer. The controls themselves are released by the
		/// base Form, which disposes its child controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Builds the control tree. flowLayoutPanel2 is the root and holds, in order, the header
		/// row flowLayoutPanel1, the details panel flowLayoutPanel3 and the two log buttons.
		/// ApplyResources loads each control's size, position and default text from the form's
		/// resources, so those values are not in code. Layout is suspended while controls are added
		/// and resumed at the end. The bandwidth pair sits in the local table, while the transport
		/// protocol shares a table with round-trip time.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionDetailsDialog));
			this._UpdateTimer = new System.Windows.Forms.Timer(this.components);
			this.tableRemoteLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.remoteHostLabel = new System.Windows.Forms.Label();
			this.remoteHostValueLabel = new System.Windows.Forms.Label();
			this.remoteVersionLabel = new System.Windows.Forms.Label();
			this.remoteVersionValueLabel = new System.Windows.Forms.Label();
			this.gatewayLabel = new System.Windows.Forms.Label();
			this.gatewayValueLabel = new System.Windows.Forms.Label();
			this.remoteOsLabel = new System.Windows.Forms.Label();
			this.remoteOsValueLabel = new System.Windows.Forms.Label();
			this.transportProtocolLabel = new System.Windows.Forms.Label();
			this.transportProtocolValueLabel = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.roundTripTimeLabel = new System.Windows.Forms.Label();
			this.roundTripTimeValueLabel = new System.Windows.Forms.Label();
			this.estimatedBandwidthLabel = new System.Windows.Forms.Label();
			this.estimatedBandwidthValueLabel = new System.Windows.Forms.Label();
			this.connectionStrengthLabel = new System.Windows.Forms.Label();
			this.connectionStrengthDescriptionLabel = new System.Windows.Forms.Label();
			this.showHideDetailsLinkLabel = new System.Windows.Forms.LinkLabel();
			this.separator2 = new System.Windows.Forms.Label();
			this.separator1 = new System.Windows.Forms.Label();
			this.connectionStrengthIconLabel = new System.Windows.Forms.PictureBox();
			this.downloadLogButton = new System.Windows.Forms.Button();
			this.copyLogButton = new System.Windows.Forms.Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.caretIconLabel = new System.Windows.Forms.PictureBox();
			this.flowLayoutPanel2 = new System.Windows.Forms.FlowLayoutPanel();
			this.flowLayoutPanel3 = new System.Windows.Forms.FlowLayoutPanel();
			this.localDetailsTableLayout = new System.Windows.Forms.TableLayoutPanel();
			this.timestampLabel = new System.Windows.Forms.Label();
			this.timestampValueLabel = new System.Windows.Forms.Label();
			this.sessionIdValueLabel = new System.Windows.Forms.Label();
			this.sessionDurationLabel = new System.Windows.Forms.Label();
			this.sessionDurationValueLabel = new System.Windows.Forms.Label();
			this.sessionIdLabel = new System.Windows.Forms.Label();
			this.metricsLabel = new System.Windows.Forms.Label();
			this.localLabel = new System.Windows.Forms.Label();
			this.tableLayoutLocalPanel = new System.Windows.Forms.TableLayoutPanel();
			this.clientVersionLabel = new System.Windows.Forms.Label();
			this.clientVersionValueLabel = new System.Windows.Forms.Label();
			this.localAddressLabel = new System.Windows.Forms.Label();
			this.localOsLabel = new System.Windows.Forms.Label();
			this.localAddressValueLabel = new System.Windows.Forms.Label();
			this.localOsValueLabel = new System.Windows.Forms.Label();
			this.separator3 = new System.Windows.Forms.Label();
			this.remoteLabel = new System.Windows.Forms.Label();
			this.tableRemoteLayoutPanel.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.connectionStrengthIconLabel)).BeginInit();
			this.flowLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.caretIconLabel)).BeginInit();
			this.flowLayoutPanel2.SuspendLayout();
			this.flowLayoutPanel3.SuspendLayout();
			this.localDetailsTableLayout.SuspendLayout();
			this.tableLayoutLocalPanel.SuspendLayout();
			this.SuspendLayout();
			//
			// _UpdateTimer
			//
			this._UpdateTimer.Enabled = true;
			this._UpdateTimer.Interval = 1000;
			this._UpdateTimer.Tick += new System.EventHandler(this.UpdateUiElements);
			//
			// tableRemoteLayoutPanel
			//
			resources.ApplyResources(this.tableRemoteLayoutPanel, "tableRemoteLayoutPanel");
			this.tableRemoteLayoutPanel.Controls.Add(this.remoteHostLabel, 0, 0);
			this.tableRemoteLayoutPanel.Controls.Add(this.remoteHostValueLabel, 1, 0);
			this.tableRemoteLayoutPanel.Controls.Add(this.remoteVersionLabel, 0, 1);
			this.tableRemoteLayoutPanel.Controls.Add(this.remoteVersionValueLabel, 1, 1);
			this.tableRemoteLayoutPanel.Controls.Add(this.gatewayLabel, 0, 2);
			this.tableRemoteLayoutPanel.Controls.Add(this.gatewayValueLabel, 1, 2);
			this.tableRemoteLayoutPanel.Controls.Add(this.remoteOsLabel, 0, 3);
			this.tableRemoteLayoutPanel.Controls.Add(this.remoteOsValueLabel, 1, 3);
			this.flowLayoutPanel3.SetFlowBreak(this.tableRemoteLayoutPanel, true);
			this.tableRemoteLayoutPanel.ForeColor = System.Drawing.Color.White;
			this.tableRemoteLayoutPanel.Name = "tableRemoteLayoutPanel";
			//
			// remoteHostLabel
			//
			resources.ApplyResources(this.remoteHostLabel, "remoteHostLabel");
			this.remoteHostLabel.ForeColor = System.Drawing.Color.White;
			this.remoteHostLabel.Name = "remoteHostLabel";
			//
			// remoteHostValueLabel
			//
			resources.ApplyResources(this.remoteHostValueLabel, "remoteHostValueLabel");
			this.remoteHostValueLabel.ForeColor = System.Drawing.Color.White;
			this.remoteHostValueLabel.Name = "remoteHostValueLabel";
			//
			// remoteVersionLabel
			//
			resources.ApplyResources(this.remoteVersionLabel, "remoteVersionLabel");
			this.remoteVersionLabel.ForeColor = System.Drawing.Color.White;
			this.remoteVersionLabel.Name = "remoteVersionLabel";
			//
			// remoteVersionValueLabel
			//
			resources.ApplyResources(this.remoteVersionValueLabel, "remoteVersionValueLabel");
			this.remoteVersionValueLabel.ForeColor = System.Drawing.Color.White;
			this.remoteVersionValueLabel.Name = "remoteVersionValueLabel";
			//
			// gatewayLabel
			//
			resources.ApplyResources(this.gatewayLabel, "gatewayLabel");
			this.gatewayLabel.ForeColor = System.Drawing.Color.White;
			this.gatewayLabel.Name = "gatewayLabel";
			//
			// gatewayValueLabel
			//
			resources.ApplyResources(this.gatewayValueLabel, "gatewayValueLabel");
			this.gatewayValueLabel.ForeColor = System.Drawing.Color.White;
			this.gatewayValueLabel.Name = "gatewayValueLabel";
			//
			// remoteOsLabel
			//
			resources.ApplyResources(this.remoteOsLabel, "remoteOsLabel");
			this.remoteOsLabel.ForeColor = System.Drawing.Color.White;
			this.remoteOsLabel.Name = "remoteOsLabel";
			//
			// remoteOsValueLabel
			//
			resources.ApplyResources(this.remoteOsValueLabel, "remoteOsValueLabel");
			this.remoteOsValueLabel.ForeColor = System.Drawing.Color.White;
			this.remoteOsValueLabel.Name = "remoteOsValueLabel";
			//
			// transportProtocolLabel
			//
			resources.ApplyResources(this.transportProtocolLabel, "transportProtocolLabel");
			this.transportProtocolLabel.ForeColor = System.Drawing.Color.White;
			this.transportProtocolLabel.Name = "transportProtocolLabel";
			//
			// transportProtocolValueLabel
			//
			resources.ApplyResources(this.transportProtocolValueLabel, "transportProtocolValueLabel");
			this.transportProtocolValueLabel.ForeColor = System.Drawing.Color.White;
			this.transportProtocolValueLabel.Name = "transportProtocolValueLabel";
			//
			// tableLayoutPanel2
			//
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.roundTripTimeLabel, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.roundTripTimeValueLabel, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.transportProtocolLabel, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.transportProtocolValueLabel, 1, 1);
			this.flowLayoutPanel3.SetFlowBreak(this.tableLayoutPanel2, true);
			this.tableLayoutPanel2.ForeColor = System.Drawing.Color.White;
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			//
			// roundTripTimeLabel
			//
			resources.ApplyResources(this.roundTripTimeLabel, "roundTripTimeLabel");
			this.roundTripTimeLabel.ForeColor = System.Drawing.Color.White;
			this.roundTripTimeLabel.Name = "roundTripTimeLabel";
			//
			// roundTripTimeValueLabel
			//
			resources.ApplyResources(this.roundTripTimeValueLabel, "roundTripTimeValueLabel");
			this.roundTripTimeValueLabel.Name = "roundTripTimeValueLabel";
			//
			// estimatedBandwidthLabel
			//
			resources.ApplyResources(this.estimatedBandwidthLabel, "estimatedBandwidthLabel");
			this.estimatedBandwidthLabel.ForeColor = System.Drawing.Color.White;
			this.estimatedBandwidthLabel.Name = "estimatedBandwidthLabel";
			//
			// estimatedBandwidthValueLabel
			//
			resources.ApplyResources(this.estimatedBandwidthValueLabel, "estimatedBandwidthValueLabel");
			this.estimatedBandwidthValueLabel.ForeColor = System.Drawing.Color.White;
			this.estimatedBandwidthValueLabel.Name = "estimatedBandwidthValueLabel";
			//
			// connectionStrengthLabel
			//
			resources.ApplyResources(this.connectionStrengthLabel, "connectionStrengthLabel");
			this.connectionStrengthLabel.ForeColor = System.Drawing.Color.White;
			this.connectionStrengthLabel.Name = "connectionStrengthLabel";
			//
			// connectionStrengthDescriptionLabel
			//
			resources.ApplyResources(this.connectionStrengthDescriptionLabel, "connectionStrengthDescriptionLabel");
			this.flowLayoutPanel1.SetFlowBreak(this.connectionStrengthDescriptionLabel, true);
			this.connectionStrengthDescriptionLabel.ForeColor = System.Drawing.Color.FromArgb(200, 200, 200);
			this.connectionStrengthDescriptionLabel.Name = "connectionStrengthDescriptionLabel";
			//
			// showHideDetailsLinkLabel
			//
			resources.ApplyResources(this.showHideDetailsLinkLabel, "showHideDetailsLinkLabel");
			this.showHideDetailsLinkLabel.LinkColor = System.Drawing.Color.FromArgb(133, 227, 229);
			this.showHideDetailsLinkLabel.Name = "showHideDetailsLinkLabel";
			this.showHideDetailsLinkLabel.TabStop = true;
			this.showHideDetailsLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.showHideDetailsLinkLabel_LinkClicked);
			//
			// separator2
			//
			this.separator2.BackColor = System.Drawing.Color.FromArgb(153, 153, 153);
			this.flowLayoutPanel3.SetFlowBreak(this.separator2, true);
			resources.ApplyResources(this.separator2, "separator2");
			this.separator2.Name = "separator2";
			//
			// separator1
			//
			this.separator1.BackColor = System.Drawing.Color.FromArgb(153, 153, 153);
			this.flowLayoutPanel3.SetFlowBreak(this.separator1, true);
			resources.ApplyResources(this.separator1, "separator1");
			this.separator1.Name = "separator1";
			//
			// connectionStrengthIconLabel
			//
			resources.ApplyResources(this.connectionStrengthIconLabel, "connectionStrengthIconLabel");
			this.flowLayoutPanel1.SetFlowBreak(this.connectionStrengthIconLabel, true);
			this.connectionStrengthIconLabel.Image = global::Obrotro.DesktopViewer.Properties.Resources.csi_check;
			this.connectionStrengthIconLabel.Name = "connectionStrengthIconLabel";
			this.connectionStrengthIconLabel.TabStop = false;
			//
			// downloadLogButton
			//
			resources.ApplyResources(this.downloadLogButton, "downloadLogButton");
			this.downloadLogButton.BackColor = System.Drawing.Color.FromArgb(133, 227, 229);
			this.downloadLogButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(133, 227, 229);
			this.downloadLogButton.FlatAppearance.BorderSize = 2;
			this.downloadLogButton.ForeColor = System.Drawing.Color.Black;
			this.downloadLogButton.Name = "downloadLogButton";
			this.downloadLogButton.UseVisualStyleBackColor = false;
			this.downloadLogButton.Click += new System.EventHandler(this.downloadLogButton_Click);
			//
			// copyLogButton
			//
			resources.ApplyResources(this.copyLogButton, "copyLogButton");
			this.copyLogButton.BackColor = System.Drawing.Color.Black;
			this.copyLogButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(133, 227, 229);
			this.copyLogButton.FlatAppearance.BorderSize = 2;
			this.copyLogButton.ForeColor = System.Drawing.Color.FromArgb(133, 227, 229);
			this.copyLogButton.Name = "copyLogButton";
			this.copyLogButton.UseVisualStyleBackColor = false;
			this.copyLogButton.Click += new System.EventHandler(this.copyLogButton_Click);
			//
			// flowLayoutPanel1
			//
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Controls.Add(this.connectionStrengthLabel);
			this.flowLayoutPanel1.Controls.Add(this.connectionStrengthIconLabel);
			this.flowLayoutPanel1.Controls.Add(this.connectionStrengthDescriptionLabel);
			this.flowLayoutPanel1.Controls.Add(this.showHideDetailsLinkLabel);
			this.flowLayoutPanel1.Controls.Add(this.caretIconLabel);
			this.flowLayoutPanel2.SetFlowBreak(this.flowLayoutPanel1, true);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			//
			// caretIconLabel
			//
			resources.ApplyResources(this.caretIconLabel, "caretIconLabel");
			this.caretIconLabel.Image = global::Obrotro.DesktopViewer.Properties.Resources.arrowCaretDown;
			this.caretIconLabel.InitialImage = global::Obrotro.DesktopViewer.Properties.Resources.arrowCaretDown;
			this.caretIconLabel.Name = "caretIconLabel";
			this.caretIconLabel.TabStop = false;
			this.caretIconLabel.Click += new System.EventHandler(this.caretIconLabel_Click);
			//
			// flowLayoutPanel2
			//
			resources.ApplyResources(this.flowLayoutPanel2, "flowLayoutPanel2");
			this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel1);
			this.flowLayoutPanel2.Controls.Add(this.flowLayoutPanel3);
			this.flowLayoutPanel2.Controls.Add(this.downloadLogButton);
			this.flowLayoutPanel2.Controls.Add(this.copyLogButton);
			this.flowLayoutPanel2.Name = "flowLayoutPanel2";
			//
			// flowLayoutPanel3
			//
			resources.ApplyResources(this.flowLayoutPanel3, "flowLayoutPanel3");
			this.flowLayoutPanel3.BackColor = System.Drawing.Color.FromArgb(82, 82, 82);
			this.flowLayoutPanel3.Controls.Add(this.localDetailsTableLayout);
			this.flowLayoutPanel3.Controls.Add(this.separator1);
			this.flowLayoutPanel3.Controls.Add(this.metricsLabel);
			this.flowLayoutPanel3.Controls.Add(this.tableLayoutPanel2);
			this.flowLayoutPanel3.Controls.Add(this.separator2);
			this.flowLayoutPanel3.Controls.Add(this.localLabel);
			this.flowLayoutPanel3.Controls.Add(this.tableLayoutLocalPanel);
			this.flowLayoutPanel3.Controls.Add(this.separator3);
			this.flowLayoutPanel3.Controls.Add(this.remoteLabel);
			this.flowLayoutPanel3.Controls.Add(this.tableRemoteLayoutPanel);
			this.flowLayoutPanel2.SetFlowBreak(this.flowLayoutPanel3, true);
			this.flowLayoutPanel3.Name = "flowLayoutPanel3";
			//
			// localDetailsTableLayout
			//
			resources.ApplyResources(this.localDetailsTableLayout, "localDetailsTableLayout");
			this.localDetailsTableLayout.Controls.Add(this.timestampLabel, 0, 0);
			this.localDetailsTableLayout.Controls.Add(this.timestampValueLabel, 1, 0);
			this.localDetailsTableLayout.Controls.Add(this.sessionIdValueLabel, 1, 1);
			this.localDetailsTableLayout.Controls.Add(this.sessionDurationLabel, 0, 2);
			this.localDetailsTableLayout.Controls.Add(this.sessionDurationValueLabel, 1, 2);
			this.localDetailsTableLayout.Controls.Add(this.sessionIdLabel, 0, 1);
			this.flowLayoutPanel3.SetFlowBreak(this.localDetailsTableLayout, true);
			this.localDetailsTableLayout.Name = "localDetailsTableLayout";
			//
			// timestampLabel
			//
			resources.ApplyResources(this.timestampLabel, "timestampLabel");
			this.timestampLabel.ForeColor = System.Drawing.Color.White;
			this.timestampLabel.Name = "timestampLabel";
			//
			// timestampValueLabel
			//
			resources.ApplyResources(this.timestampValueLabel, "timestampValueLabel");
			this.timestampValueLabel.ForeColor = System.Drawing.Color.White;
			this.timestampValueLabel.Name = "timestampValueLabel";
			//
			// sessionIdValueLabel
			//
			resources.ApplyResources(this.sessionIdValueLabel, "sessionIdValueLabel");
			this.sessionIdValueLabel.ForeColor = System.Drawing.Color.White;
			this.sessionIdValueLabel.Name = "sessionIdValueLabel";
			//
			// sessionDurationLabel
			//
			resources.ApplyResources(this.sessionDurationLabel, "sessionDurationLabel");
			this.sessionDurationLabel.ForeColor = System.Drawing.Color.White;
			this.sessionDurationLabel.Name = "sessionDurationLabel";
			//
			// sessionDurationValueLabel
			//
			resources.ApplyResources(this.sessionDurationValueLabel, "sessionDurationValueLabel");
			this.sessionDurationValueLabel.ForeColor = System.Drawing.Color.White;
			this.sessionDurationValueLabel.Name = "sessionDurationValueLabel";
			//
			// sessionIdLabel
			//
			resources.ApplyResources(this.sessionIdLabel, "sessionIdLabel");
			this.sessionIdLabel.ForeColor = System.Drawing.Color.White;
			this.sessionIdLabel.Name = "sessionIdLabel";
			//
			// metricsLabel
			//
			resources.ApplyResources(this.metricsLabel, "metricsLabel");
			this.flowLayoutPanel3.SetFlowBreak(this.metricsLabel, true);
			this.metricsLabel.ForeColor = System.Drawing.Color.FromArgb(212, 212, 212);
			this.metricsLabel.Name = "metricsLabel";
			//
			// localLabel
			//
			resources.ApplyResources(this.localLabel, "localLabel");
			this.flowLayoutPanel3.SetFlowBreak(this.localLabel, true);
			this.localLabel.ForeColor = System.Drawing.Color.FromArgb(212, 212, 212);
			this.localLabel.Name = "localLabel";
			//
			// tableLayoutLocalPanel
			//
			resources.ApplyResources(this.tableLayoutLocalPanel, "tableLayoutLocalPanel");
			this.tableLayoutLocalPanel.Controls.Add(this.clientVersionLabel, 0, 0);
			this.tableLayoutLocalPanel.Controls.Add(this.clientVersionValueLabel, 1, 0);
			this.tableLayoutLocalPanel.Controls.Add(this.estimatedBandwidthValueLabel, 1, 3);
			this.tableLayoutLocalPanel.Controls.Add(this.localAddressLabel, 0, 1);
			this.tableLayoutLocalPanel.Controls.Add(this.localOsLabel, 0, 2);
			this.tableLayoutLocalPanel.Controls.Add(this.localAddressValueLabel, 1, 1);
			this.tableLayoutLocalPanel.Controls.Add(this.localOsValueLabel, 1, 2);
			this.tableLayoutLocalPanel.Controls.Add(this.estimatedBandwidthLabel, 0, 3);
			this.flowLayoutPanel3.SetFlowBreak(this.tableLayoutLocalPanel, true);
			this.tableLayoutLocalPanel.Name = "tableLayoutLocalPanel";
			//
			// clientVersionLabel
			//
			resources.ApplyResources(this.clientVersionLabel, "clientVersionLabel");
			this.clientVersionLabel.ForeColor = System.Drawing.Color.White;
			this.clientVersionLabel.Name = "clientVersionLabel";
			//
			// clientVersionValueLabel
			//
			resources.ApplyResources(this.clientVersionValueLabel, "clientVersionValueLabel");
			this.clientVersionValueLabel.ForeColor = System.Drawing.Color.White;
			this.clientVersionValueLabel.Name = "clientVersionValueLabel";
			//
			// localAddressLabel
			//
			resources.ApplyResources(this.localAddressLabel, "localAddressLabel");
			this.localAddressLabel.ForeColor = System.Drawing.Color.White;
			this.localAddressLabel.Name = "localAddressLabel";
			//
			// localOsLabel
			//
			resources.ApplyResources(this.localOsLabel, "localOsLabel");
			this.localOsLabel.ForeColor = System.Drawing.Color.White;
			this.localOsLabel.Name = "localOsLabel";
			//
			// localAddressValueLabel
			//
			resources.ApplyResources(this.localAddressValueLabel, "localAddressValueLabel");
			this.localAddressValueLabel.ForeColor = System.Drawing.Color.White;
			this.localAddressValueLabel.Name = "localAddressValueLabel";
			//
			// localOsValueLabel
			//
			resources.ApplyResources(this.localOsValueLabel, "localOsValueLabel");
			this.localOsValueLabel.ForeColor = System.Drawing.Color.White;
			this.localOsValueLabel.Name = "localOsValueLabel";
			//
			// separator3
			//
			this.separator3.BackColor = System.Drawing.Color.FromArgb(153, 153, 153);
			this.flowLayoutPanel3.SetFlowBreak(this.separator3, true);
			resources.ApplyResources(this.separator3, "separator3");
			this.separator3.Name = "separator3";
			//
			// remoteLabel
			//
			resources.ApplyResources(this.remoteLabel, "remoteLabel");
			this.flowLayoutPanel3.SetFlowBreak(this.remoteLabel, true);
			this.remoteLabel.ForeColor = System.Drawing.Color.FromArgb(212, 212, 212);
			this.remoteLabel.Name = "remoteLabel";
			//
			// ConnectionDetailsDialog
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Black;
			this.ControlBox = false;
			this.Controls.Add(this.flowLayoutPanel2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConnectionDetailsDialog";
			this.ShowInTaskbar = false;
			this.VisibleChanged += new System.EventHandler(this.ConnectionDetailsDialog_VisibleChanged);
			this.tableRemoteLayoutPanel.ResumeLayout(false);
			this.tableRemoteLayoutPanel.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.connectionStrengthIconLabel)).EndInit();
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.caretIconLabel)).EndInit();
			this.flowLayoutPanel2.ResumeLayout(false);
			this.flowLayoutPanel2.PerformLayout();
			this.flowLayoutPanel3.ResumeLayout(false);
			this.flowLayoutPanel3.PerformLayout();
			this.localDetailsTableLayout.ResumeLayout(false);
			this.localDetailsTableLayout.PerformLayout();
			this.tableLayoutLocalPanel.ResumeLayout(false);
			this.tableLayoutLocalPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion Windows Form Designer generated code

		#endregion Methods
	}
}
