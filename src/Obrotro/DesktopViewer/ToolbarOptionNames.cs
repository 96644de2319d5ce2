/*
 * Holds the toolbar option names as constants and as a case-insensitive set built by reflecting
 * over the class's public fields, so any public constant added here also appears in GetAll.
 */
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.DesktopViewer
{
    public static class ToolbarOptionNames
    {
        /// <summary>
        /// GetFields returns only public fields, so this private set does not include itself. Const
        /// values are readable here whatever the field order.
        /// </summary>
        private static readonly HashSet<string> OptionSet = new HashSet<string>(
            typeof(ToolbarOptionNames).GetFields().Select(p => p.GetValue(null).ToString()),
            System.StringComparer.OrdinalIgnoreCase);

        public const string Usb = "Usb";
        public const string Connection = "Connection";
        public const string Lock = "Lock";
        public const string Disconnect = "Disconnect";
        public const string Fullscreen = "Fullscreen";
        public const string Preferences = "Preferences";

        /// <summary>
        /// Items come out in HashSet order, which is not declaration order.
        /// </summary>
        internal static IEnumerable<string> GetAll()
        {
            foreach (string opt in OptionSet)
            {
                yield return opt;
            }
        }
    }
}
