/*
 * Collects USB devices reported by the UsbManager, raises one toast for them through AppReceiver,
 * and after the toast is dismissed sends the manager the devices to attach. ShowInsertNotification
 * appends the manager's insert list to the pending array and asks AppReceiver to show a toast,
 * passing this form's handle and a static native callback. OnNotificationClick maps that handle
 * back to the form and starts a worker thread that runs ShowInsertDialog. The worker either lets
 * the user pick devices or marks all of them not to attach, then sends the list and clears it.
 * shuttingDownLock guards the pending devices, the toast flag and the shutdown flag, and
 * Initialize must supply a manager first, or no devices are gathered or sent.
 */
namespace Obrotro.DesktopViewer.PrefUI
{
    using System;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Obrotro.Diagnostics.Tracing;
    using Obrotro.RedirectionManager;

    /// <summary>
    /// Class adding tooltip notification to support UsbInsertDialog dialog
    /// </summary>
    public class UsbInsertNotfication : System.Windows.Forms.Form, IUsbInsertNotification, IDisposable
    {
        /// <summary>
        /// Counts live instances across the process; the last one disposed unregisters from
        /// AppReceiver, so every constructor increment must be matched by a Dispose(bool) call.
        /// The finalizer thread changes it too, so both changes are interlocked.
        /// </summary>
        static int _instanceCount = 0;
        private bool disposed = false;
        private UsbManager usbManager = null;
        private uint sessionID = 0;
        private UsbInsertDialog insertDialog = null;
        private bool _IsDesktopViewerProcess = false;

        /// <summary>
        /// Set when a toast is requested and cleared in ShowInsertDialog's finally block, so
        /// ShowInsertNotification never requests a second toast while one is outstanding.
        /// </summary>
        private bool notificationPresent = false;
        /// <summary>
        /// Set by Dispose under the lock; once it is set, ShowInsertDialog returns without sending
        /// and ShowInsertNotification requests no toast.
        /// </summary>
        private bool shuttingDown = false;
        private readonly object shuttingDownLock = new object();
        /// <summary>
        /// Dispose polls for the lock in 100 ms steps up to this limit, which gives 50 attempts (0,
        /// 100, ... 4900).
        /// </summary>
        private const int WaitForNotificationMax = 5000;

        /// <summary>
        /// ShowInsertNotification appends to this array, and ShowInsertDialog replaces it with the
        /// dialog's result, sends it and then sets it to null.
        /// </summary>
        private UsbDevice[] devices = null;
        /// <summary>
        /// OnNotificationClick aborts any live worker before it starts the next, so only one is
        /// kept.
        /// </summary>
        private Thread ShowInsertDialogThread = null;
        private ParameterizedThreadStart ShowInsertDialogDelegate;

        /// <summary>
        /// The delegate is held in a static field so it stays reachable while native code holds the
        /// function pointer made from it; the callback is static and finds the form from the window
        /// handle it receives.
        /// </summary>
        private static Delegate_for_OnNotificationClick OnNotificationClickDelegate =
            new Delegate_for_OnNotificationClick(OnNotificationClick);

        /// <summary>
        /// Cdecl sets the calling convention native code must use when it invokes the pointer from
        /// Marshal.GetFunctionPointerForDelegate.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void Delegate_for_OnNotificationClick(
            IntPtr handle,
            bool clicked);


        /// <summary>
        /// Default constructor
        /// </summary>
        public UsbInsertNotfication()
        {
            // This increment is paired with the decrement in Dispose(bool); when the count returns
            // to zero, the AppReceiver registration is dropped.
            Interlocked.Increment(ref _instanceCount);

            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                // The delegate is created once here so OnNotificationClick can start a new thread
                // from it on each dismissal.
                ShowInsertDialogDelegate = new ParameterizedThreadStart(ShowInsertDialog);
            }
        }
        /// <summary>
        /// Reached by Dispose(), by the form's own Close and Dispose, and by both finalizers; the
        /// instance is counted off once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation("Disposing: {0}", disposing);
                if (disposed)
                {
                    return;
                }
                disposed = true;

                // A running worker holds shuttingDownLock while the insert dialog is shown, so
                // this loop polls TryEnter every 100 ms until the worker releases it. If the lock
                // is not free within 5000 ms, the loop ends without setting shuttingDown and
                // disposal carries on.
                for (int msWaited = 0; msWaited < WaitForNotificationMax; msWaited += 100)
                {
                    if (Monitor.TryEnter(shuttingDownLock))
                    {
                        try
                        {
                            shuttingDown = true;
                            break;
                        }
                        finally
                        {
                            Monitor.Exit(shuttingDownLock);
                        }
                    }
                    else
                    {
                        Thread.Sleep(100);
                    }
                }

                // AppReceiver is used through static calls, so its registration is shared by the
                // process; only the instance that takes the count to zero unregisters.
                if (Interlocked.Decrement(ref _instanceCount) == 0)
                {
                    AppReceiver.UnRegister();
                }
            }
            // This line runs only on the first call, because a repeated call returns from the
            // whole method at the guard above.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Releases the notification
        /// </summary>
        public void Dispose()
        {
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                Dispose(true);
                // tell Garbage collector not to finalize us - we're now disposed
                GC.SuppressFinalize(this);
            }
        }

        ~UsbInsertNotfication()
        {
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                // Dispose(false) runs first, which sets the shutdown flag if it can take the lock,
                // so a worker still waiting for the lock returns without sending.
                Dispose(false);

                if ((ShowInsertDialogThread != null) && ShowInsertDialogThread.IsAlive)
                {
                    TraceModule<MyTraceModuleInstaller>.TraceError("UsbInsertNotfication::~UsbInsertNotfication : worker thread still running, aborting it");
                    ShowInsertDialogThread.Abort();
                    ShowInsertDialogThread.Join();
                    ShowInsertDialogThread = null;
                }
                ShowInsertDialogDelegate = null;
            }
        }
        /// <summary>
        /// Stores the manager that both supplies and receives the insert lists, and sets the icon
        /// of the form whose handle is given to AppReceiver.
        /// </summary>
        public void Initialize(uint id, UsbManager usbMgr, IntPtr ptrAppReceiverInstance, bool isDesktopViewerProcess)
        {
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                Icon = PrefUI.Properties.Resources.dazzleSmall;
                usbManager = usbMgr;
                sessionID = id;
                _IsDesktopViewerProcess = isDesktopViewerProcess;
            }
        }

        /// <summary>
        /// Used internally as a thread delegate for showing the dialog
        /// </summary>
        /// <param name="data">true, if the dialog is be shown</param>
        ///

        public void ShowInsertDialog(Object data)
        {
            // The argument is the boxed clicked flag passed to Thread.Start, or false from
            // ShowInsertNotification's fallback.
            bool shouldShow = (bool)data;
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation("Clicked: {0}", shouldShow);

                // The lock is held for the whole call, including while ShowInsertDialog waits for
                // the user's choice, so ShowInsertNotification and Dispose wait on it until the
                // user answers.
                Monitor.Enter(shuttingDownLock);
                try
                {
                    // An early return still clears notificationPresent in the finally block, and
                    // any pending devices are left unsent.
                    if (usbManager == null || shuttingDown)
                    {
                        return;
                    }

                    // With no devices pending, the call only resets the toast flag.
                    if (devices != null && devices.Length > 0)
                    {
                        if (shouldShow)
                        {
                            // A dialog is created only when none is held; the array it returns
                            // replaces the pending devices and is what gets sent below.
                            if (insertDialog == null)
                            {
                                // Create the dialog
                                insertDialog = new UsbInsertDialog();

                                // Let the user decide which devices to insert
                                devices = insertDialog.ShowInsertDialog(devices, usbManager.Parent);
                            }
                            else
                            {
                                // UsbInsert dialog is already present
                                if (insertDialog.Visible)
                                {
                                    // DA-79141 - Skip asking for notification if its already present. DA-78966 as well.
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // None to be inserted
                            foreach (UsbDevice device in devices)
                            {
                                // A declined toast still sends every pending device, each with
                                // Attach set to false, so the manager receives every one of them.
                                device.Attach = false;
                            }
                        }

                        // Let the manager know of the insert list
                        usbManager.SetInsertList(devices);
                        usbManager.SendInsertList();

                        // Both are cleared after sending, so the next ShowInsertNotification
                        // starts a new batch and the next click creates a new dialog.
                        insertDialog = null;
                        devices = null;
                    }
                }
                finally
                {
                    // The flag is cleared on every exit, including the early returns, so a later
                    // ShowInsertNotification may raise a new toast.
                    notificationPresent = false;
                    Monitor.Exit(shuttingDownLock);
                }
            }
        }
        /// <summary>
        /// Called when the toaster is dismissed - this method shows/hides the dialog
        /// </summary>
        /// <param name="handle">Handle of the notification window.</param>
        /// <param name="clicked">Whether or not the notification was clicked.</param>
        ///
        public static void OnNotificationClick(IntPtr handle, bool clicked)
        {
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                TraceModule<MyTraceModuleInstaller>.TraceInformation("Clicked: {0}", clicked);

                // If the handle is zero or maps to no UsbInsertNotfication form, the call is only
                // traced: no worker starts and notificationPresent stays set.
                if (handle != IntPtr.Zero)
                {
                    UsbInsertNotfication instance = System.Windows.Forms.Control.FromHandle(handle) as UsbInsertNotfication;
                    if (instance != null)
                    {
                        if ((instance.ShowInsertDialogThread != null) && instance.ShowInsertDialogThread.IsAlive)
                        {
                            TraceModule<MyTraceModuleInstaller>.TraceError("UsbInsertNotfication::OnNotificationClick : worker thread already running, aborting it");

                            instance.ShowInsertDialogThread.Abort();
                            instance.ShowInsertDialogThread.Join();
                            instance.ShowInsertDialogThread = null;
                        }

                        // The callback returns right after Start, so the native caller does not
                        // wait while the dialog is open.
                        instance.ShowInsertDialogThread = new Thread(instance.ShowInsertDialogDelegate);
                        instance.ShowInsertDialogThread.Start(clicked);
                    }
                    else
                    {
                        TraceModule<MyTraceModuleInstaller>.TraceError("UsbInsertNotfication::OnNotificationClick : could not get UsbInsertNotfication instance");
                    }
                }
                else
                {
                    TraceModule<MyTraceModuleInstaller>.TraceError("UsbInsertNotfication::OnNotificationClick : invalid handle for UsbInsertNotfication instance");
                }
            }
        }

        /// <summary>
        /// Shows the toast for media insertion notification (if it is available/appropriate to do so)
        /// </summary>
        /// <returns>true, if notification has been shown; false, otherwise</returns>
        public bool ShowInsertNotification()
        {
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                if (usbManager != null)
                {
                    // The worker sends and clears the pending devices under this lock, so they
                    // are merged under it as well.
                    Monitor.Enter(shuttingDownLock);
                    try
                    {
                        int oldLen = 0, newLen = 0, totLen;

                        if (devices != null && devices.Length > 0)
                        {
                            oldLen = devices.Length;
                        }

                        // If the manager returns null or an empty array, it counts as zero new
                        // devices.
                        UsbDevice[] newDevices = usbManager.GetInsertList();
                        if (newDevices != null && newDevices.Length > 0)
                        {
                            newLen = newDevices.Length;
                        }

                        // For example, 2 devices still pending from an earlier toast plus 3 new
                        // ones give oldLen 2, newLen 3 and totLen 5; tmpDevices holds the old
                        // devices at indexes 0–1 and the new ones at 2–4.
                        totLen = oldLen + newLen;

                        TraceModule<MyTraceModuleInstaller>.TraceInformation("UsbInsertNotfication::ShowInsertNotification : new length {0} and old length {1}", totLen, oldLen);

                        if (totLen > 0)
                        {
                            UsbDevice[] tmpDevices = new UsbDevice[totLen];

                            for (int iCtrOld = 0; iCtrOld < oldLen; iCtrOld++)
                            {
                                tmpDevices[iCtrOld] = devices[iCtrOld];
                            }

                            for (int iCtrNew = 0; iCtrNew < newLen; iCtrNew++)
                            {
                                tmpDevices[iCtrNew + oldLen] = newDevices[iCtrNew];
                            }


                            devices = tmpDevices;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(shuttingDownLock);
                    }
                }
                else
                {
                    TraceModule<MyTraceModuleInstaller>.TraceError("UsbInsertNotfication::ShowInsertNotification : USB manager does not exist");
                }

                // Reading Handle creates the window if it does not exist yet; this is the handle
                // that OnNotificationClick later maps back to this instance.
                if (!AppReceiver.IsRegistered())
                {
                    TraceModule<MyTraceModuleInstaller>.TraceInformation("UsbInsertNotfication::ShowInsertNotification : Register with AppReceiver for toaster notification");
                    AppReceiver.Register(Handle);
                }

                // The check is repeated because Register may fail, and its result decides between
                // showing a toast and the fallback below.
                if (AppReceiver.IsRegistered())
                {
                    TraceModule<MyTraceModuleInstaller>.TraceInformation("UsbInsertNotfication::ShowInsertNotification : Registered with AppReceiver");

                    Monitor.Enter(shuttingDownLock);
                    try
                    {
                        // If a toast is already showing, the newly merged devices join the pending
                        // array and are handled when that toast is dismissed.
                        if (!shuttingDown && !notificationPresent)
                        {
                            TraceModule<MyTraceModuleInstaller>.TraceInformation("UsbInsertNotfication::ShowInsertNotification : Request AppReceiver to show toaster notification");

                            AppReceiver.ShowSimpleNotification(
                                Handle,
                                BrandingHelperUI.BrandingHelperUI.BrandName,
                                String.Format(Properties.Resources.UsbInsertNotificationMessage, BrandingHelperUI.BrandingHelperUI.BrandName),
                                Marshal.GetFunctionPointerForDelegate(OnNotificationClickDelegate));

                            notificationPresent = true;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(shuttingDownLock);
                    }
                    // True means registration succeeded, even when no new toast was raised because
                    // one was already present or shutdown had begun.
                    return true;
                }
                else
                {
                    TraceModule<MyTraceModuleInstaller>.TraceInformation("UsbInsertNotfication::ShowInsertNotification : Failed to register with AppReceiver");
                    // Without registration, no toast can be dismissed, so the devices are handled
                    // at once on this thread as a decline.
                    ShowInsertDialog(false);
                    return false;
                }

            }
        }

        /// <summary>
        /// The deviceIDs during notification and after accepting toast
        /// </summary>
        /// <returns>device Ids</returns>
        public string[] DeviceIDsDuringNotification()
        {
            using (TraceModule<MyTraceModuleInstaller>.TraceEntryExit())
            {
                // Returns null instead of an empty array when no toast is pending or there are no
                // devices; this is read without taking the lock, once, as the worker may clear it.
                UsbDevice[] pending = devices;
                // For example, with a toast showing and three pending devices, the result holds
                // their three DeviceId values in array order, with the older devices first.
                if (notificationPresent && pending != null && pending.Length > 0)
                {
                    string[] deviceIds = new string[pending.Length];
                    for (int iCtrNew = 0; iCtrNew < pending.Length; iCtrNew++)
                    {
                        deviceIds[iCtrNew] = pending[iCtrNew].DeviceId;
                    }

                    return deviceIds;
                }

                return null;
            }
        }
    }
}
