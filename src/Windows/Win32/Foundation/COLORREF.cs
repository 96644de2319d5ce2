using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.298+e4a7320acd.RR")]
internal readonly partial struct COLORREF
{
    internal readonly uint Value;

    internal COLORREF(uint value) => this.Value = value;
}
