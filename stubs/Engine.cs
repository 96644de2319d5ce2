// Stand-in for the remote-session engine (WFICALib). No remote session runs here: the engine
// takes the launch file's values, draws a plain desktop picture naming the session, split into
// the monitors the window hands it, exchanges the window messages a session would (by the names
// of Obrotro.Utility.WindowMessageType), takes the keys sent to the session, and measures its
// connection by timing TCP connects to the launch file's address.
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using Obrotro.Diagnostics.Tracing;

namespace WFICALib
{
    public sealed class SessionEngine : IDisposable
    {
        private const int DefaultPort = 1494;
        private readonly ISynchronizeInvoke window;
        private readonly Action<string, object> toWindow;
        private readonly Func<string, string, string> launchValue;
        private readonly Func<string, string, bool> launchFlag;
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<uint, SessionEngine> sessions = new System.Collections.Concurrent.ConcurrentDictionary<uint, SessionEngine>();
        private static int lastSessionId;
        private readonly string application;
        private bool started;
        private bool closed;
        private int lastScore;

        /// <param name="window">Where the engine's messages are delivered, on its thread.</param>
        /// <param name="launchValue">Reads a launch file value by section and name.</param>
        /// <param name="launchFlag">Reads a launch file switch by section and name.</param>
        /// <param name="application">The launch file's section of the session's application.</param>
        /// <param name="toWindow">Takes an ENG2UI message's name and argument.</param>
        /// <param name="sessionId">The connection manager's id for the session, or 0 for the next free one.</param>
        public SessionEngine(ISynchronizeInvoke window, Func<string, string, string> launchValue, Func<string, string, bool> launchFlag, string application, Action<string, object> toWindow, uint sessionId = 0)
        {
            this.window = window;
            this.launchValue = launchValue;
            this.launchFlag = launchFlag;
            this.application = application;
            this.toWindow = toWindow;
            SessionName = launchValue(application, "Title") ?? application;
            Address = launchValue(application, "Address") ?? "";
            // A launch that asks for a resolution gets a session of that fixed size.
            int.TryParse(launchValue(application, "DesiredHRES"), out int width);
            int.TryParse(launchValue(application, "DesiredVRES"), out int height);
            ResizingEnabled = width <= 0 || height <= 0;
            SessionSize = ResizingEnabled ? new Size(1024, 768) : new Size(width, height);
            StartTime = DateTime.Now;
            SessionId = sessionId != 0 ? sessionId : (uint)Interlocked.Increment(ref lastSessionId);
            sessions[SessionId] = this;
        }

        /// <summary>The session's id for the connection manager's calls.</summary>
        public uint SessionId { get; }

        /// <summary>The launch file's section of the session's application.</summary>
        public string Application => application;

        public static SessionEngine Find(uint sessionId) => sessions.TryGetValue(sessionId, out SessionEngine engine) ? engine : null;

        public string SessionName { get; }
        public string Address { get; }
        public DateTime StartTime { get; }
        public Size SessionSize { get; private set; }
        public bool ResizingEnabled { get; }
        public string LastInput { get; private set; } = "";

        /// <summary>The monitors the session splits the window into, as fractions of it, with their DPI.</summary>
        public (RectangleF Bounds, float Dpi)[] Monitors { get; private set; } = { (new RectangleF(0, 0, 1, 1), 96f) };

        public int PrimaryMonitor { get; private set; }

        public void SetMonitorLayout((RectangleF Bounds, float Dpi)[] monitors, int primary)
        {
            Monitors = monitors;
            PrimaryMonitor = primary;
            TraceModule.TraceInformation("Engine: the session takes {0} monitor(s), primary {1}", monitors.Length, primary);
        }

        /// <summary>Takes a UI2ENG message by its name, as a session would.</summary>
        public void Receive(string message, object argument)
        {
            TraceModule.TraceInformation("Engine: received {0} ({1})", message, argument);
            switch (message)
            {
                case "UI2ENG_WindowCreated":
                    if (!started)
                    {
                        started = true;
                        Send("ENG2UI_Started", null);
                    }
                    break;
                case "UI2ENG_Started":
                    Send(ResizingEnabled ? "ENG2UI_ResizingEnabled" : "ENG2UI_ResizingDisabled", null);
                    Send("ENG2UI_SessionShown", SessionSize);
                    if (launchFlag(application, "AppProtectionScreenCapture"))
                    {
                        Send("ENG2UI_EnableAppProtection", null);
                    }
                    break;
                case "UI2ENG_Maximize":
                    Send("ENG2UI_TopMostChanged", argument);
                    break;
                case "UI2ENG_CloseDisconnect":
                case "UI2ENG_CloseLogout":
                    if (!closed)
                    {
                        closed = true;
                        Send("ENG2UI_SessionClosing", message.Substring("UI2ENG_Close".Length));
                    }
                    break;
            }
        }

        /// <summary>Sizes the session to the window; the resize takes a moment, as a session's does.</summary>
        public void Resize(Size size)
        {
            if (!ResizingEnabled || size == SessionSize || size.Width <= 0 || size.Height <= 0)
            {
                return;
            }
            Send("ENG2UI_SessionSizeOrMoveInProgress", true);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Thread.Sleep(300);
                SessionSize = size;
                Send("ENG2UI_SessionResized", size);
            });
        }

        /// <summary>Keys sent to the session, such as "Ctrl+Alt+Del".</summary>
        public void SendKeys(string keys)
        {
            LastInput = keys;
            TraceModule.TraceInformation("Engine: session received keys {0}", keys);
        }

        /// <summary>Draws the session's desktop into the given rectangle.</summary>
        public void Render(Graphics graphics, Rectangle bounds)
        {
            using var desktop = new SolidBrush(Color.FromArgb(0, 90, 158));
            graphics.FillRectangle(desktop, bounds);
            using var title = new Font(FontFamily.GenericSansSerif, Math.Max(8, bounds.Height / 14f), FontStyle.Bold, GraphicsUnit.Pixel);
            using var detail = new Font(FontFamily.GenericSansSerif, Math.Max(6, bounds.Height / 32f), GraphicsUnit.Pixel);
            var centre = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            var upper = new RectangleF(bounds.X, bounds.Y, bounds.Width, bounds.Height * 0.55f);
            var lower = new RectangleF(bounds.X, bounds.Y + bounds.Height * 0.55f, bounds.Width, bounds.Height * 0.3f);
            graphics.DrawString(SessionName, title, Brushes.White, upper, centre);
            string text = $"{Address}  {SessionSize.Width}x{SessionSize.Height}{(LastInput.Length > 0 ? "\nLast keys: " + LastInput : "")}";
            graphics.DrawString(text, detail, Brushes.LightGray, lower, centre);
            if (Monitors.Length < 2)
            {
                return;
            }
            // Each monitor's outline and DPI, the primary one marked.
            for (int i = 0; i < Monitors.Length; i++)
            {
                RectangleF m = Monitors[i].Bounds;
                var r = new RectangleF(bounds.X + m.X * bounds.Width, bounds.Y + m.Y * bounds.Height, m.Width * bounds.Width, m.Height * bounds.Height);
                using var outline = new Pen(Color.White, i == PrimaryMonitor ? 3 : 1);
                graphics.DrawRectangle(outline, r.X + 1, r.Y + 1, r.Width - 3, r.Height - 3);
                graphics.DrawString($"Monitor {i + 1}{(i == PrimaryMonitor ? " (primary)" : "")}  {Monitors[i].Dpi} DPI", detail, Brushes.White, r.X + 6, r.Y + 6);
            }
        }

        /// <summary>
        /// Measures the connection as the session's strength indicator does: the time a TCP
        /// connect to the launch file's address takes. A failed connect reports the connection
        /// interrupted; a score that falls to poor or interrupted asks the window to show the
        /// connection details.
        /// </summary>
        public ConnectionReport Measure()
        {
            string[] parts = Address.Split(':');
            int port = parts.Length > 1 && int.TryParse(parts[1], out int p) ? p : DefaultPort;
            var report = new ConnectionReport { RemoteHost = parts[0], Protocol = "TCP", Score = 5 };
            var watch = Stopwatch.StartNew();
            try
            {
                using var client = new TcpClient();
                if (client.ConnectAsync(parts[0], port).Wait(3000))
                {
                    report.RoundTripMilliseconds = watch.ElapsedMilliseconds;
                    report.LocalAddress = ((System.Net.IPEndPoint)client.Client.LocalEndPoint).Address.ToString();
                    long rtt = watch.ElapsedMilliseconds;
                    report.Score = rtt < 50 ? 4 : rtt < 150 ? 3 : rtt < 300 ? 2 : 1;
                }
            }
            catch (Exception ex)
            {
                TraceModule.TraceInformation("Engine: connect to {0} failed: {1}", Address, ex.GetBaseException().Message);
            }
            if (report.Score <= 1 || report.Score == 5)
            {
                if (lastScore != report.Score && lastScore != 0)
                {
                    Send("ENG2UI_ShowConnectionDetailsRequested", report.Score);
                }
            }
            lastScore = report.Score;
            return report;
        }

        public void Dispose()
        {
            closed = true;
            sessions.TryRemove(SessionId, out _);
        }

        private void Send(string message, object argument)
        {
            TraceModule.TraceInformation("Engine: sending {0} ({1})", message, argument);
            try
            {
                window.BeginInvoke(toWindow, new[] { message, argument });
            }
            catch (InvalidOperationException)
            {
                TraceModule.TraceInformation("Engine: the window is gone; {0} dropped", message);
            }
        }
    }

    /// <summary>One measurement of the session's connection; Score runs 1 (poor) to 4 (excellent), 5 is interrupted.</summary>
    public sealed class ConnectionReport
    {
        public int Score { get; set; }
        public long? RoundTripMilliseconds { get; set; }
        public string LocalAddress { get; set; } = "";
        public string RemoteHost { get; set; } = "";
        public string Protocol { get; set; } = "";
    }
}
