using System;
using System.CodeDom.Compiler;

namespace Windows.Win32.UI.WindowsAndMessaging;

[Flags]
[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.298+e4a7320acd.RR")]
internal enum SET_WINDOW_POS_FLAGS : uint
{
    SWP_NOSIZE = 0x00000001,
    SWP_NOMOVE = 0x00000002,
    SWP_NOZORDER = 0x00000004,
    SWP_NOACTIVATE = 0x00000010,
}
