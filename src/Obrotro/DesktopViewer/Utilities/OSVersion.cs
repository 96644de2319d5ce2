/*
 * Maps the running Windows major and minor version to a small ordinal code and answers yes-or-no
 * version questions from it. Every predicate calls Version again instead of taking the number,
 * then compares against fixed codes, so an unmapped version makes all of them return false.
 */
using System;

namespace Obrotro.DesktopViewer.Utilities
{
    /// <summary>
    ///  OSVersion is for getting the OS version to differentiate different versions of Windows
    ///  OS.
    ///  Call Version() to get the version number first, pass the number to all other API i.e.
    ///  IsWindows8OrServer2012().
    /// </summary>
    public class OSVersion
    {
        /// <summary>
        /// All members are static, so an instance carries no state.
        /// </summary>
        public OSVersion()
        {
        }

        /// <summary>
        /// Reads Environment.OSVersion on each call: 5.0, 5.1 and 5.2 give 1 to 3, 6.0 to 6.3 give
        /// 4 to 7, and 10.0 gives 8. Any other pair, such as 6.4 or 11.0, falls through to 0.
        /// </summary>
        public static int Version()
        {
            int osVersion = 0;
            switch (Environment.OSVersion.Version.Major)
            {
                case 5:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 0:
                            osVersion = 1;
                            break;
                        case 1:
                            osVersion = 2;
                            break;
                        case 2:
                            osVersion = 3;
                            break;
                        default:
                            break;
                    }
                    break;
                case 6:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 0:
                            osVersion = 4;
                            break;
                        case 1:
                            osVersion = 5;
                            break;
                        case 2:
                            osVersion = 6;
                            break;
                        case 3:
                            osVersion = 7;
                            break;
                        default:
                            break;
                    }
                    break;
                case 10:
                    switch (Environment.OSVersion.Version.Minor)
                    {
                        case 0:
                            osVersion = 8;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return osVersion;
        }

        /// <summary>
        /// Query if the OS version is Win8 or win2012
        /// </summary>
        /// <returns>true if it is; false otherwise.</returns>
        public static bool IsWindows8OrServer2012()
        {
            int osVersion = Version();
            bool isWindows8 = false;
            // Codes 6 and 7 cover both 6.2 and 6.3, the two versions that
            // IsWindows80OrServer2012R0 and IsWindows81OrServer2012R2 tell apart.
            if (osVersion == 6 || osVersion == 7)
            {
                isWindows8 = true;
            }
            return isWindows8;
        }

        public static bool IsWindows7OrServer2008R2()
        {
            int osVersion = Version();
            bool isWindows7 = false;
            // Code 5 comes only from version 6.1.
            if (osVersion == 5)
            {
                isWindows7 = true;
            }
            return isWindows7;
        }

        public static bool IsWindows80OrServer2012R0()
        {
            int osVersion = Version();
            bool isWindows80 = false;
            // Code 6 comes only from version 6.2.
            if (osVersion == 6)
            {
                isWindows80 = true;
            }
            return isWindows80;
        }

        public static bool IsWindows81OrServer2012R2()
        {
            int osVersion = Version();
            bool isWindows81 = false;
            // Code 7 comes only from version 6.3.
            if (osVersion == 7)
            {
                isWindows81 = true;
            }
            return isWindows81;
        }

        /// <summary>
        /// Query if the OS version is Windows 10
        /// </summary>
        /// <returns>true if it is; false otherwise.</returns>
        public static bool IsWindows10()
        {
            int osVersion = Version();
            bool isWindows10 = false;
            // Code 8 is reported only for major version 10 with minor version 0.
            if (osVersion == 8)
            {
                isWindows10 = true;
            }
            return isWindows10;
        }
    }
}
