using System.CodeDom.Compiler;

using Windows.Win32.Foundation;

namespace Windows.Win32.UI.WindowsAndMessaging;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.298+e4a7320acd.RR")]
internal enum GET_WINDOW_CMD : uint
{
    GW_CHILD = 5u,
    GW_ENABLEDPOPUP = 6u,
    GW_HWNDFIRST = 0u,
    GW_HWNDLAST = 1u,
    GW_HWNDNEXT = 2u,
    GW_HWNDPREV = 3u,
    GW_OWNER = 4u,
}
