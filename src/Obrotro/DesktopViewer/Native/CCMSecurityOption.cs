/*
 * Security option codes numbered 1 to 5 in sequence, so they are not bit flags and cannot be
 * combined.
 */
namespace Obrotro.DesktopViewer.Native
{
    internal enum CCMSecurityOption
    {
        NoSelection = 0x0,
        FileAccess = 0x0000_0001,
        AudioAccess = 0x0000_0002,
        PDAAccess = 0x0000_0003,
        TWNAccess = 0x0000_0004,
        FlashAccess = 0x0000_0005,
    }
}
