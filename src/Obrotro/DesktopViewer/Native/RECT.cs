/*
 * Rectangle stored by its edges; size is derived, so Left 10 and Right 50 give Width 40.
 */
namespace Obrotro.DesktopViewer.Native
{
    internal struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width => Right - Left;
        public int Height => Bottom - Top;
    }
}
