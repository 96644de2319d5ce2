/*
 * Holds four GUID strings as compile-time constants, written in hyphenated form without braces and
 * visible only inside this assembly because the class is internal.
 */
namespace Obrotro.CDViewer
{
    internal static class Constants
    {
        //AO GUIDs
        public const string AoGuid_DesktopViewerApp = "28F44065-782A-41DF-BCAC-1A197D986095";
        public const string AoGuid_DesktopViewerLib = "BE18AFE0-6D78-4098-8D64-FC6FD91625C1";
        public const string AoGuid_RedirectionManagerLib = "361B7154-D631-42C0-891E-F032201769FA";
        public const string AoGuid_PrefUILib = "7777E8D4-E638-4E92-92EA-E708F28128F2";
        
    }
}
