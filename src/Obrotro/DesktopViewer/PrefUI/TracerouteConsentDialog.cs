/*
 * Shows a modal, top-most prompt that resolves to a TracerouteConsentResult: the share button
 * gives Allowed true, while the other button, Escape, closing the window or the timer give false.
 * The constructor builds the controls, wires the handlers and starts the timer, so the countdown
 * is already running before ShowDialog is called. Each exit path stops the timer and stores an
 * answer in the private result field, which ShowConsentDialog reads once ShowDialog returns.
 * OnFormClosed fills that field only if nothing else did, so every answer is recorded.
 */
using System;
using System.Windows.Forms;
using Obrotro.Diagnostics.Tracing;
using Obrotro.DesktopViewer.PrefUI.Properties;
using System.ComponentModel;

namespace Obrotro.DesktopViewer.PrefUI
{
    /// <summary>
    /// Holds one answer; every path creates a new instance instead of changing an existing one.
    /// </summary>
    public class TracerouteConsentResult
    {
        public bool Allowed { get; set; }
    }

    /// <summary>
    /// Asks the user whether a diagnostic may run, and records a denial on timeout, Escape or close
    /// unless a button was chosen.
    /// </summary>
    public class TracerouteConsentDialog : Form
    {
        /// <summary>
        /// Stays null until a handler records an answer, and the null check in OnFormClosed depends
        /// on that.
        /// </summary>
        private TracerouteConsentResult _result;
        private const int TIMEOUT_SECONDS = 60;
        /// <summary>
        /// Used only in the trace message; it is 0 when the caller passes no session.
        /// </summary>
        private readonly uint _sessionId;

        public TracerouteConsentDialog(uint sessionId = 0)
        {
            _sessionId = sessionId;
            // Must run before the next two calls, because both use the buttons and the timer that
            // it creates.
            InitializeComponent();
            SetupEventHandlers();
            SetupTimeoutTimer();
        }

        private void SetupEventHandlers()
        {
            _shareButton.Click += ShareButton_Click;
            _dontShareButton.Click += DontShareButton_Click;
            _timeoutTimer.Tick += TimeoutTimer_Tick;
        }

        private void SetupTimeoutTimer()
        {
            // Overrides the designer interval so the timeout follows the constant; a value of 60
            // gives 60000 ms.
            _timeoutTimer.Interval = TIMEOUT_SECONDS * 1000;
            _timeoutTimer.Start();
            // Reading Handle here creates the window handle before the dialog is shown.
            TraceModule<MyTraceModuleInstaller>.TraceInformation($"Traceroute consent dialog started (session {_sessionId}, parent {Handle})");
        }

        private void TimeoutTimer_Tick(object? sender, EventArgs e)
        {
            TraceModule<MyTraceModuleInstaller>.TraceInformation($"Timeout - Deny");
            // Stopping the timer first keeps a late tick from replacing a result the user has
            // already given.
            _timeoutTimer.Stop();
            // Storing the result before Close means OnFormClosed finds it set and does not log a
            // second denial.
            _result = new TracerouteConsentResult { Allowed = false };
            DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void ShareButton_Click(object? sender, EventArgs e)
        {
            TraceModule<MyTraceModuleInstaller>.TraceInformation($"Allow");
            _timeoutTimer.Stop();
            _result = new TracerouteConsentResult { Allowed = true };
            // Setting DialogResult closes a modal form, so no explicit Close is needed; OK is used
            // for both answers and only Allowed tells them apart.
            DialogResult = System.Windows.Forms.DialogResult.OK;

        }

        private void DontShareButton_Click(object? sender, EventArgs e)
        {
            TraceModule<MyTraceModuleInstaller>.TraceInformation($"Deny");
            _timeoutTimer.Stop();
            // The same result object shape as a timeout, so a caller cannot tell a button denial
            // from a timeout or close.
            _result = new TracerouteConsentResult { Allowed = false };
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _timeoutTimer?.Stop();
            // Covers closing by the title bar or Alt+F4, where no handler has set a result.
            if (_result == null)
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation($"Dialog closed - Deny");
                _result = new TracerouteConsentResult { Allowed = false };
            }
            // The result is filled in before the base call, so FormClosed subscribers already see
            // a stored answer.
            base.OnFormClosed(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Only runs if the form gets key events; CancelButton otherwise sends Escape to the
            // deny button.
            if (e.KeyCode == Keys.Escape)
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation("Escape pressed - Deny");
                _timeoutTimer.Stop();
                _result = new TracerouteConsentResult { Allowed = false };
                DialogResult = DialogResult.Cancel;
                Close();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Returns null only when showing the dialog throws; every other path gives a result, and a
        /// missing one counts as a denial.
        /// </summary>
        public TracerouteConsentResult? ShowConsentDialog()
        {
            try
            {
                ShowDialog();
                // A result still null after ShowDialog is turned into a denial, so this path never
                // returns null.
                return _result ?? new TracerouteConsentResult { Allowed = false };
            }
            catch (Exception ex)
            {
                TraceModule<MyTraceModuleInstaller>.TraceError($"Error showing dialog: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// Follows the same flow as the parameterless overload, but with the dialog modal to the
        /// given owner window.
        /// </summary>
        public TracerouteConsentResult? ShowConsentDialog(IWin32Window owner)
        {
            try
            {
                ShowDialog(owner);
                return _result ?? new TracerouteConsentResult { Allowed = false };
            }
            catch (Exception ex)
            {
                TraceModule<MyTraceModuleInstaller>.TraceError($"Error showing dialog: {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// The timer is stopped and disposed directly, because InitializeComponent creates it
        /// without adding it to components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timeoutTimer?.Stop();
                _timeoutTimer?.Dispose();
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private IContainer? components;
        private Label _titleLabel = null!;
        private Label _bodyLabel = null!;
        private Button _shareButton = null!;
        private Button _dontShareButton = null!;
        /// <summary>
        /// Built without the components container, so only the explicit calls in Dispose release
        /// it.
        /// </summary>
        private System.Windows.Forms.Timer _timeoutTimer = null!;

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(TracerouteConsentDialog));
            this._titleLabel = new Label();
            this._bodyLabel = new Label();
            this._shareButton = new Button();
            this._dontShareButton = new Button();
            this._timeoutTimer = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // _titleLabel
            // 
            resources.ApplyResources(this._titleLabel, "_titleLabel");
            this._titleLabel.Font = new System.Drawing.Font("Segoe UI", 14F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            this._titleLabel.Name = "_titleLabel";
            this._titleLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // _bodyLabel
            // 
            resources.ApplyResources(this._bodyLabel, "_bodyLabel");
            this._bodyLabel.AccessibleName = "Diagnostic test information";
            this._bodyLabel.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._bodyLabel.Name = "_bodyLabel";
            this._bodyLabel.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // _shareButton
            // 
            resources.ApplyResources(this._shareButton, "_shareButton");
            this._shareButton.AccessibleName = "Allow diagnostic test button";
            this._shareButton.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._shareButton.Name = "_shareButton";
            this._shareButton.UseVisualStyleBackColor = true;
            // 
            // _dontShareButton
            // 
            resources.ApplyResources(this._dontShareButton, "_dontShareButton");
            this._dontShareButton.AccessibleName = "Deny diagnostic test button";
            this._dontShareButton.DialogResult = DialogResult.Cancel;
            this._dontShareButton.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this._dontShareButton.Name = "_dontShareButton";
            this._dontShareButton.UseVisualStyleBackColor = true;
            // 
            // _timeoutTimer
            // 
            this._timeoutTimer.Interval = 60000;
            // 
            // TracerouteConsentDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = this._shareButton;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this._dontShareButton;
            this.Controls.Add(this._dontShareButton);
            this.Controls.Add(this._shareButton);
            this.Controls.Add(this._bodyLabel);
            this.Controls.Add(this._titleLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = Resources.dazzleSmall;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TracerouteConsentDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.ResumeLayout(false);
        }

        #endregion
    }
}
