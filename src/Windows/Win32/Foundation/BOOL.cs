using System.CodeDom.Compiler;

namespace Windows.Win32.Foundation;

[GeneratedCode("Microsoft.Windows.CsWin32", "0.3.298+e4a7320acd.RR")]
internal readonly partial struct BOOL
{
    private readonly int value;

    internal BOOL(bool value) => this.value = value ? 1 : 0;

    public static implicit operator bool(BOOL value) => value.value != 0;

    public static implicit operator BOOL(bool value) => new BOOL(value);
}
