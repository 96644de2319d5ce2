/*
 * Turns the process arguments into a serializable set of launch values, and can later fill in the
 * ICA file text from a shared memory section. Parse looks at each argument once. An argument that
 * is a well-formed path with a .ica extension becomes the absolute file path; any other argument
 * is matched against the known key prefixes in a fixed order, and unmatched arguments are ignored.
 * "/icafilecontent:" carries only a handle number, so TryReadMemMappedIcaFile must run after Parse
 * to map that handle and copy the text into IcaFileContent.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Obrotro.CDViewer.Native;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.CDViewer
{
    [System.Runtime.Serialization.DataContract]
    internal class CmdLineParams
    {
        /// <summary>
        /// Key prefixes are matched ignoring case and anywhere inside an argument; the text after
        /// the prefix becomes the value.
        /// </summary>
        private static class CmdLineParameters
        {
            public const string ClSessionId = "/clsessionid:";
            public const string ExtSessionId = "/extsessionid:";
            public const string IcaFileContent = "/icafilecontent:";
            public const string IcaFileContentSize = "/icacontentsize:";
            public const string TransactionId = "/transactionid:";
            public const string ReconnectHwnd = "/reconnecthwnd:";
            public const string CMMainWindowHandle = "/cmmainwindowhandle:";
            public const string IsBrowserExtensionLaunch = "/isbrowserextensionlaunch:";
            public const string ResourceId = "/resourceid:";
            public const string StoreUrl = "/storeurl:";
            public const string GatewayUrl = "/gatewayurl:";
        }


        [DataMember]
        public string CcmSessionId;

        [DataMember]
        public string ClSessionId;

        /// <summary>
        /// Parse never sets this field; it stays null until TryReadMemMappedIcaFile succeeds.
        /// </summary>
        [DataMember]
        public string IcaFileContent;

        /// <summary>
        /// Holds the decimal handle value of the shared memory section taken from
        /// "/icafilecontent:", not the ICA text itself.
        /// </summary>
        [DataMember]
        public string IcaFileContentKey;

        [DataMember]
        public string IcaFilePath;

        /// <summary>
        /// Optional byte count for the mapped view, taken from "/icacontentsize:"; it is kept as
        /// text and converted only when mapping.
        /// </summary>
        [DataMember]
        public string IcaFileSize;

        [DataMember]
        public string TransactionId;

        [DataMember]
        public string ReconnectHwnd;

        [DataMember]
        public string CMMainWindowHandle;

        /// <summary>
        /// Stays false when the argument is absent or when its value is not "true" or "false" in
        /// some letter case.
        /// </summary>
        [DataMember]
        public bool IsBrowserExtensionLaunch;

        [DataMember]
        public string ResourceId;

        [DataMember]
        public string StoreUrl;

        [DataMember]
        public string GatewayUrl;

        /// <summary>
        /// A later argument overwrites an earlier one for the same field, so "/resourceid:a
        /// /resourceid:b" leaves ResourceId as "b".
        /// </summary>
        public static CmdLineParams Parse(string[] args)
        {
            var parameters = new CmdLineParams();
            foreach (string arg in args)
            {
                TraceModule.TraceInformation("Parsing command line parameter: {0}.", arg);
                // Reset for each argument, because GetValue writes it only on a match.
                string value = string.Empty;
                // Checked before the key prefixes, so an argument that passes the .ica test is
                // never matched against a key.
                if (IsIcaFilePath(arg))
                {
                    // Made absolute here, as a running server reads it in its own directory.
                    parameters.IcaFilePath = Path.GetFullPath(arg);
                    TraceModule.TraceInformation("{0} parameter added: {1}.", nameof(parameters.IcaFilePath), arg);
                }
                else if (GetValue(arg, CmdLineParameters.ExtSessionId, ref value))
                {
                    parameters.CcmSessionId = value;
                }
                else if (GetValue(arg, CmdLineParameters.ClSessionId, ref value))
                {
                    parameters.ClSessionId = value;
                }
                else if (GetValue(arg, CmdLineParameters.IcaFileContent, ref value))
                {
                    // Only the handle is stored here; TryReadMemMappedIcaFile reads the content.
                    parameters.IcaFileContentKey = value;
                }
                else if (GetValue(arg, CmdLineParameters.TransactionId, ref value))
                {
                    parameters.TransactionId = value;
                }
                else if (GetValue(arg, CmdLineParameters.IcaFileContentSize, ref value))
                {
                    parameters.IcaFileSize = value;
                }
                else if (GetValue(arg, CmdLineParameters.ReconnectHwnd, ref value))
                {
                    parameters.ReconnectHwnd = value;
                }
                else if (GetValue(arg, CmdLineParameters.CMMainWindowHandle, ref value))
                {
                    parameters.CMMainWindowHandle = value;
                }
                else if (GetValue(arg, CmdLineParameters.IsBrowserExtensionLaunch, ref value))
                {
                    if (bool.TryParse(value, out bool isBrowserExtensionLaunch))
                    {
                        parameters.IsBrowserExtensionLaunch = isBrowserExtensionLaunch;
                    }
                    else
                    {
                        TraceModule.TraceWarning("Unable to parse {0} parameter value: {1}.", CmdLineParameters.IsBrowserExtensionLaunch, value);
                    }
                }
                else if (GetValue(arg, CmdLineParameters.ResourceId, ref value))
                {
                    parameters.ResourceId = value;
                }
                else if (GetValue(arg, CmdLineParameters.StoreUrl, ref value))
                {
                    parameters.StoreUrl = value;
                }
                else if (GetValue(arg, CmdLineParameters.GatewayUrl, ref value))
                {
                    parameters.GatewayUrl = value;
                }
            }
            return parameters;
        }

        /// <summary>
        /// Returns unchanged when no handle was given. Any failure to convert or read is traced and
        /// leaves IcaFileContent unset, so callers must check it for null.
        /// </summary>
        public static void TryReadMemMappedIcaFile(CmdLineParams parameters)
        {
            using (var t = TraceModule.TraceEntryExit())
            {
                if (string.IsNullOrEmpty(parameters.IcaFileContentKey))
                {
                    return;
                }

                try
                {
                    TraceModule.TraceInformation("Getting ICA file content from memory mapped file");
                    // The handle arrives as decimal text; a non-numeric or out-of-range value
                    // throws here and is handled by the catch below.
                    IntPtr hSharedMemory = new IntPtr(Convert.ToInt64(parameters.IcaFileContentKey));
                    UIntPtr icaFileSize = new UIntPtr(0);
                    // Without a size, 0 is passed, and MapViewOfFile then maps from offset 0 to
                    // the end of the section.
                    if (string.IsNullOrEmpty(parameters.IcaFileSize) == false)
                    {
                        icaFileSize = new UIntPtr(Convert.ToUInt64(parameters.IcaFileSize));
                    }

                    IntPtr pIcaFile = NativeMethods.MapViewOfFile(hSharedMemory, NativeMethods.FileMapAccess.FileMapRead, 0, 0, icaFileSize);
                    // Reads UTF-16 characters up to the first null character, so the text in the
                    // section must be null-terminated; the string is copied before the view is
                    // unmapped on the next line.
                    parameters.IcaFileContent = Marshal.PtrToStringUni(pIcaFile);
                    NativeMethods.UnmapViewOfFile(pIcaFile);
                }
                catch (Exception ex)
                {
                    TraceModule.TraceError("Exception occured while getting ICA file content from memory mapped file: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Finds key anywhere in param, ignoring case, and returns everything after it in its
        /// original case; e.g. param "/TransactionId:Ab1" with key "/transactionid:" gives keyPos
        /// 0, then 15, and value "Ab1".
        /// </summary>
        private static bool GetValue(string param, string key, ref string value)
        {
            int keyPos = param.ToLowerInvariant().IndexOf(key.ToLowerInvariant(), StringComparison.Ordinal);
            if (keyPos != -1)
            {
                keyPos += key.Length;
                value = param.Substring(keyPos, param.Length - keyPos);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true only when Path.GetFullPath accepts the argument and its extension is ".ica"
        /// in any case; every other outcome is traced and returns false.
        /// </summary>
        private static bool IsIcaFilePath(string filename)
        {
            bool isIcaFilePath = false;
            try
            {
                Path.GetFullPath(filename);
                isIcaFilePath = Path.GetExtension(filename).Equals(".ica", StringComparison.InvariantCultureIgnoreCase);
                if (!isIcaFilePath)
                {
                    // Thrown so that a wrong extension is traced through the same catch as a
                    // malformed path.
                    throw new Exception("Extension is not '.ica'");
                }
            }
            catch (Exception ex)
            {
                TraceModule.TraceInformation("Parameter is not a proper path: [param: '{0}', error: {1}]", filename, ex.Message);
            }
            return isIcaFilePath;
        }
    }
}
