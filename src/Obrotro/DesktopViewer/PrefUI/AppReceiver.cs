/*
 * Wraps a native notification receiver. The static constructor checks once whether the receiver is
 * installed, and when it is not, every public call traces an error and does nothing. Register
 * binds a window handle and records the outcome for IsRegistered, and UnRegister releases the
 * binding. ShowSimpleNotification shows a bubble on a thread-pool thread, first registering a
 * hidden form when no window is given; ShowDeviceNotification is a fixed form of that call with a
 * branded title and a native click callback.
 */
using BrandingHelperUI;
using Obrotro.DesktopViewer.Native;
using Obrotro.DesktopViewer.PrefUI.Properties;
using Obrotro.Diagnostics.Tracing;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using static Obrotro.DesktopViewer.Native.NativeMethods;

namespace Obrotro.DesktopViewer.PrefUI;

public static class AppReceiver
{
    /// <summary>
    /// Set only by the static constructor, so it cannot change after the type is first used; while
    /// it is false, Register returns false and the other calls return without native work.
    /// </summary>
    private static readonly bool _initialized;
    /// <summary>
    /// Holds the result of the latest Register call that got past the initialization check.
    /// </summary>
    private static bool _registered;

    static AppReceiver()
    {
        MyTraceModuleInstaller.TraceInformation(
            "Checking if AppReceiver is installed."
        );
        if (!NativeMethods.IsAppReceiverInstalled())
        {
            MyTraceModuleInstaller.TraceError("AppReceiver is not installed.");
            return;
        }

        _initialized = true;
    }

    public static bool IsRegistered() => _registered;

    public static bool Register(IntPtr handle)
    {
        if (!_initialized)
        {
            MyTraceModuleInstaller.TraceError(
                "AppReceiver is not initialized."
            );
            return false;
        }

        MyTraceModuleInstaller.TraceInformation(
            "Registering with AppReceiver."
        );
        // Passes the handle, two zero pointers and a fixed name; success is decided by the boolean
        // result alone.
        var isSuccess = NativeMethods.RegisterAppMonitor(
            handle, IntPtr.Zero, IntPtr.Zero, "USBToolbar"
        );
        if (!isSuccess)
        {
            MyTraceModuleInstaller.TraceError(
                "Failed to register with AppReceiver."
            );
        }

        // A failed call clears the flag as well, so IsRegistered reflects the latest attempt.
        _registered = isSuccess;
        return isSuccess;
    }

    public static void UnRegister()
    {
        if (!_initialized)
        {
            MyTraceModuleInstaller.TraceError(
                "AppReceiver is not initialized."
            );
            return;
        }

        MyTraceModuleInstaller.TraceInformation(
            "Unregistering AppReceiver."
        );
        NativeMethods.UnRegisterAppMonitor();
    }

    /// <summary>
    /// The notification belongs to the given registered window, or to a hidden form of its own
    /// when the handle is zero.
    /// </summary>
    public static void ShowSimpleNotification(
        IntPtr handle, string title, string text, IntPtr onclickhandler
    )
    {
        if (!_initialized)
        {
            MyTraceModuleInstaller.TraceError(
                "AppReceiver is not initialized."
            );
            return;
        }

        // Each notification runs on a thread-pool thread; without a window of the caller's it gets its
        // own hidden form, which is registered before Bubble is called. Failures are only traced and never reach the caller.
        // The form is disposed once Bubble returns.
        Task.Run(() =>
        {
            try
            {
                using Form form = new();
                // The assignment runs only when handle is zero, because && short-circuits. Reading
                // form.Handle then creates the hidden window on this pool thread, and that handle
                // is both registered and passed to Bubble.
                if (handle == IntPtr.Zero && !Register(handle = form.Handle))
                {
                    throw new Exception(
                        "Failed to register with AppReceiver."
                    );
                }

                MyTraceModuleInstaller.TraceInformation(
                    "Showing AppReceiver notification."
                );
                NativeMethods.Bubble(
                    handle, title, text, onclickhandler
                );
            }
            catch (Exception e)
            {
                MyTraceModuleInstaller.TraceError("Exception: {0}", e.Message);
            }
        });
    }

    public static void ShowDeviceNotification(
        OnNotificationClickedDelegate onNotificationClicked
    )
    {
        // Always takes the hidden-form path by passing a zero handle. string.Format fills the
        // resource message's placeholders with the brand name, which is also the title.
        ShowSimpleNotification(
            IntPtr.Zero,
            BrandingHelperUI.BrandingHelperUI.BrandName,
            string.Format(
                Resources.UsbInsertNotificationMessage,
                BrandingHelperUI.BrandingHelperUI.BrandName
            ),
            Marshal.GetFunctionPointerForDelegate(onNotificationClicked)
        );
    }

    /// <summary>
    /// Cdecl tells the marshaller how native code calls back through the pointer made in
    /// ShowDeviceNotification, with a window handle and a clicked flag.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OnNotificationClickedDelegate(
        IntPtr handle, bool clicked
    );
}
