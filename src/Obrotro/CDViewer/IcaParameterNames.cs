/*
 * Declares string constants whose values spell exactly their own identifiers, so code in the
 * assembly can use one fixed spelling for each name. Being const, each value is copied into the
 * code that uses it at compile time.
 */
namespace Obrotro.CDViewer
{
    internal static class IcaParameterNames
    {
        /// <summary>
        /// Each value matches its identifier, including case, so renaming a constant without also
        /// changing its string breaks that one-to-one match.
        /// </summary>
        public const string CcmSessionId = "CcmSessionId";
        public const string ClSessionId = "ClSessionId";
        public const string IcaFileContent = "IcaFileContent";
        public const string IcaFileContentKey = "IcaFileContentKey";
        public const string IcaFilePath = "IcaFilePath";
        public const string IcaFileSize = "IcaFileSize";
        public const string RDPConnection = "RDPConnection";
        public const string TransactionId = "TransactionId";
        public const string ReconnectHwnd = "ReconnectHwnd";
        public const string CMMainWindowHandle = "CMMainWindowHandle";
        public const string IsBrowserExtensionLaunch = "IsBrowserExtensionLaunch";
        public const string ResourceId = "ResourceId";
        public const string StoreUrl = "StoreUrl";
        public const string GatewayUrl = "GatewayUrl";
    }
}
