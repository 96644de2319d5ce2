/*
 * Resolves the caption, text and buttons of a message box from its MessageBoxType through a fixed
 * table of resource names. Captions and texts are looked up in the project's resources on each
 * call, and GetText fills the text's placeholders from args with string.Format. The table holds
 * only DeviceAttachFailure and DeviceReleaseFailure, so any other type throws KeyNotFoundException
 * from the dictionary lookup.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Obrotro.DesktopViewer.PrefUI;

public static class MessageBoxHelper
{
    public static string GetCaption(MessageBoxType type)
    {
        string resource = _MessageMap[type].CaptionResourceName;
        return Properties.Resources.ResourceManager.GetString(resource);
    }

    public static string GetText(MessageBoxType type, params object[] args)
    {
        string resource = _MessageMap[type].TextResourceName;
        // A missing resource gives null and string.Format then throws ArgumentNullException; a
        // text with more placeholders than args throws FormatException.
        return string.Format(Properties.Resources.ResourceManager.GetString(resource), args);
    }

    public static MessageBoxButtons GetButtons(MessageBoxType type)
    {
        return _MessageMap[type].Buttons;
    }

    /// <summary>
    /// Each entry's Type repeats its key; the three getters read only the other members.
    /// </summary>
    private static readonly Dictionary<MessageBoxType, MessageInfo> _MessageMap = new Dictionary<MessageBoxType, MessageInfo>()
    { { MessageBoxType.DeviceAttachFailure, new MessageInfo() { Type = MessageBoxType.DeviceAttachFailure,
                                                                    CaptionResourceName = "MBCaption_DeviceAttachFailure",
                                                                    TextResourceName = "MBText_DeviceAttachFailure",
                                                                    Buttons = MessageBoxButtons.YesNo } },
        { MessageBoxType.DeviceReleaseFailure, new MessageInfo() { Type = MessageBoxType.DeviceReleaseFailure,
                                                                    CaptionResourceName = "MBCaption_DeviceReleaseFailure",
                                                                    TextResourceName = "MBText_DeviceReleaseFailure",
                                                                    Buttons = MessageBoxButtons.OK } } };
}
