/*
 * Gives readable names to fixed GUID strings, written in uppercase hyphenated form, so one shared
 * value sits behind each identifier.
 */
namespace Obrotro.Utilities
{
    internal static class AolProviders
    {
        /// <summary>
        /// These are plain strings, not Guid values, so comparing them with == is case-sensitive
        /// and depends on the exact format.
        /// </summary>
        public const string CCM_ClientLibrary    = "8C2663EA-314A-48DC-A092-A0DFADBE7E92";
        public const string DesktopViewer_App    = "28F44065-782A-41DF-BCAC-1A197D986095";
        public const string DesktopViewer_Lib    = "BE18AFE0-6D78-4098-8D64-FC6FD91625C1";
        public const string EngineUI_App         = "7F16A85F-D507-44CA-8B6B-6CDDB6971E63";
        public const string PrefUI_App           = "7321C7B3-0123-4D91-BBCD-98F628CCA6CD";
        public const string PrefUI_Lib           = "7777E8D4-E638-4E92-92EA-E708F28128F2";
        public const string RedirectionManager   = "361B7154-D631-42C0-891E-F032201769FA";
    }
}
