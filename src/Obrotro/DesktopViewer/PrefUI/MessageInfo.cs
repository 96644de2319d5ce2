/*
 * Holds one table entry: its type, caption and text resource names, and buttons.
 */
using System.Windows.Forms;

namespace Obrotro.DesktopViewer.PrefUI;

internal class MessageInfo
{
    public MessageBoxType Type;
    public string CaptionResourceName;
    public string TextResourceName;
    public MessageBoxButtons Buttons;
}
