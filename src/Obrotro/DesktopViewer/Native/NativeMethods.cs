/*
 * Declares the Win32 and app-library interop the viewer calls: message and style constants, flag
 * and enum types, and P/Invoke signatures for window placement, DPI queries, session-change
 * notices, token information, an app-receiver client and a telemetry wrapper. The enums are passed
 * straight to the native functions, so each member value must stay equal to the native one. The
 * telemetry calls share one context handle: WrapperTelemetryContextCreate fills it, the other
 * calls take it, and WrapperTelemetryContextDestroy takes it last.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.DesktopViewer.Native
{
    internal static class NativeConstants
    {
        public const int WS_EX_LAYERED = 0x00080000;
    }

    internal static class DpiConstants
    {
        /// <summary>
        /// 96 is the DPI at which the scale factor is 1; for example, a window reporting 144 from
        /// GetDpiForWindow scales by 144 / 96 = 1.5.
        /// </summary>
        public const int DEFAULT_DPI_96 = 96;
    }

    /// <summary>
    /// Marked as flags so members can be combined with |, for example SWP_NOSIZE | SWP_NOZORDER to
    /// move a window while keeping its size and z-order.
    /// </summary>
    [Flags]
    internal enum SetWindowPosFlags : uint
    {
        SWP_NOSIZE = 0x0001,
        SWP_NOMOVE = 0x0002,
        SWP_NOZORDER = 0x0004,
        SWP_NOACTIVATE = 0x0010,
    }

    internal enum TOKEN_INFORMATION_CLASS
    {
        TokenElevationType = 18,
    }

    /// <summary>
    /// Values returned by GetAwarenessFromDpiAwarenessContext; -1 marks a context it could not
    /// read.
    /// </summary>
    internal enum DPI_AWARENESS
    {
        DPI_AWARENESS_INVALID = -1,
        DPI_AWARENESS_UNAWARE = 0,
        DPI_AWARENESS_SYSTEM_AWARE = 1,
        DPI_AWARENESS_PER_MONITOR_AWARE = 2,
    }

    internal static class NativeMethods
    {
        public const int WM_ENTERSIZEMOVE = 0x0231;
        public const int WM_EXITSIZEMOVE = 0x0232;
        public const int WM_SIZING = 0x0214;
        public const int WM_DPICHANGED = 0x02E0;
        public const int WM_WTSSESSION_CHANGE = 0x02B1;

        /// <summary>
        /// Every Wrapper telemetry call returns this; zero is success.
        /// </summary>
        public enum TelemetryError
        {
            TELEMETRY_ERROR_SUCCESS = 0,
            TELEMETRY_ERROR_FAILURE = 1,
        }

        [DllImport("user32.dll")]
        public static extern uint GetDpiForWindow(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(uint nIndex);

        /// <summary>
        /// SetLastError lets the caller read the failure code with Marshal.GetLastWin32Error right
        /// after a false return.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, SetWindowPosFlags uFlags);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDpiAwarenessContext(IntPtr hwnd);

        [DllImport("user32.dll")]
        public static extern DPI_AWARENESS GetAwarenessFromDpiAwarenessContext(IntPtr value);

        /// <summary>
        /// I1 marshals the return as a one-byte bool, not as the four-byte Win32 BOOL that the
        /// user32 calls use.
        /// </summary>
        [DllImport("AppReceiverClient.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool IsAppReceiverInstalled();

        /// <summary>
        /// CharSet.Unicode passes the strings as UTF-16.
        /// </summary>
        [DllImport("AppReceiverClient.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool RegisterAppMonitor(IntPtr hwnd, IntPtr reserved1, IntPtr reserved2, string appName);

        [DllImport("AppReceiverClient.dll")]
        public static extern void UnRegisterAppMonitor();

        [DllImport("AppReceiverClient.dll", CharSet = CharSet.Unicode)]
        public static extern void Bubble(IntPtr hwnd, string title, string text, IntPtr onClick);

        /// <summary>
        /// dwFlags chooses which sessions report to hWnd; the notices then arrive as
        /// WM_WTSSESSION_CHANGE, with a SessionState value as the reason.
        /// </summary>
        [DllImport("wtsapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WTSRegisterSessionNotification(IntPtr hWnd, int dwFlags);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool WTSUnRegisterSessionNotification(IntPtr hWnd);

        /// <summary>
        /// The caller owns the TokenInformation buffer and passes its size; ReturnLength reports
        /// the size the native side needed or wrote.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GetTokenInformation(IntPtr TokenHandle, TOKEN_INFORMATION_CLASS TokenInformationClass, IntPtr TokenInformation, int TokenInformationLength, out int ReturnLength);

        [DllImport("CtxTelemetry.dll", CharSet = CharSet.Unicode)]
        public static extern TelemetryError WrapperTelemetryContextCreate(string domain, out IntPtr context);

        [DllImport("CtxTelemetry.dll")]
        public static extern TelemetryError WrapperTelemetryContextAttachSink(IntPtr context);

        [DllImport("CtxTelemetry.dll", CharSet = CharSet.Unicode)]
        public static extern TelemetryError WrapperTelemetryContextAddProperty(IntPtr context, string name, string value);

        [DllImport("CtxTelemetry.dll", CharSet = CharSet.Unicode)]
        public static extern TelemetryError WrapperTelemetryContextSend(IntPtr context, string messageType);

        [DllImport("CtxTelemetry.dll", CharSet = CharSet.Unicode)]
        public static extern TelemetryError WrapperTelemetryContextSendSynchronously(IntPtr context, string messageType);

        [DllImport("CtxTelemetry.dll")]
        public static extern TelemetryError WrapperTelemetryContextDestroy(IntPtr context);
    }
}

namespace Obrotro.DesktopViewer.Native
{
    /// <summary>
    /// Aliases of the NativeMethods message values, so both names always hold the same number;
    /// PInvoke declares the same three messages in decimal (0x0231 is 561).
    /// </summary>
    internal static class WindowsMessageConstants
    {
        public const int WM_ENTERSIZEMOVE = NativeMethods.WM_ENTERSIZEMOVE;
        public const int WM_EXITSIZEMOVE = NativeMethods.WM_EXITSIZEMOVE;
        public const int WM_DPICHANGED = NativeMethods.WM_DPICHANGED;
    }

    /// <summary>The WM_WTSSESSION_CHANGE reasons.</summary>
    internal enum SessionState
    {
        WTS_CONSOLE_CONNECT = 1,
        WTS_CONSOLE_DISCONNECT = 2,
        WTS_REMOTE_CONNECT = 3,
        WTS_REMOTE_DISCONNECT = 4,
    }
}
