using System;
using System.CodeDom.Compiler;

namespace Windows.Win32.UI.WindowsAndMessaging;

[Flags]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.298+e4a7320acd.RR")]
internal enum LAYERED_WINDOW_ATTRIBUTES_FLAGS : uint
{
    LWA_ALPHA = 0x00000002,
    LWA_COLORKEY = 0x00000001,
}
