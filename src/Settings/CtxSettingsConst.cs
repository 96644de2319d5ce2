/*
 * Gathers the settings layer's shared names and codes: feature flag keys, registry subkey paths,
 * library file names, a table of string fields, and numeric enums for analytics, block format,
 * status, storage, category and settings order. None of these values is read or combined here, so
 * each path or file name only makes sense once a caller joins it to its root or folder. Const
 * members are fixed at compile time, while the static string and int fields can be reassigned at
 * run time and any change is seen process-wide.
 */
namespace Settings { 
    public class CtxSettingsConst 
    {
        /// <summary>
        /// These are const, so their values are copied into calling assemblies at build time;
        /// editing one means rebuilding every project that uses it.
        /// </summary>
        public const string SETTINGS_FEATURE_FLAGS_PATH = "GlobalAppConfig";
        public const string SETTINGS_FEATURE_FLAG_NAME = "multiStorageConfigurationEnabled";
        public const string CNFGMGR_FEATURE_FLAG_NAME = "configManagerEnabled";
        public const string CONFIG_MANAGER_FEATURE_FLAG_IN_LAUNCH_DARKLY = "rfwin21475cwaconfigmanagerenable";
        public const string CONFIG_MANAGER_ADS_FEATURE_FLAG_IN_LAUNCH_DARKLY = "rfwin21665configmanageradsenabled";

        // Registry and File Location Constants
        public const string CWARegistryLocationX64 = @"Software\Wow6432Node\Obrotro\Install\ICA Client";
        /// <summary>
        /// The 64-bit form is X64BitRegistryLocation plus the same tail that this path adds to
        /// X86BitRegistryLocation, so the two must be edited together. Wow6432Node is the registry
        /// view 32-bit programs get on 64-bit Windows.
        /// </summary>
        public const string CWARegistryLocationX86 = @"Software\Obrotro\Install\ICA Client";
        public const string X64BitRegistryLocation = @"Software\Wow6432Node\";
        public const string X86BitRegistryLocation = @"Software\";

        // Dazzle's registry locations
        public const string CWADazzleRegistryLocation = @"Obrotro\Dazzle";
        /// <summary>
        /// Unlike the install paths above, these policy and data paths carry no Software\ prefix,
        /// so they cannot be swapped for them without adding one.
        /// </summary>
        public const string CWAPolicyCompliance = @"Policies\Obrotro\ICA Client\Compliance\Disable3rdPartyData";

        // CEIP registry locations
        public const string CEIPPolicyRegistry = @"Policies\Obrotro\ICA Client\CEIP";
        public const string CEIPRegistryLocation = @"Obrotro\ICA Client\CEIP";

        // CEIP values
        public const string EnableCEIP = "Enable_CEIP";
        public const string DisableSend = "DisableSend";
        public const string DisableCrashReporting = "DisableCrashReporting";

        //CWA Install Location
        public const string CWALaunchLocation = "InstallFolder";
        public const string SettingsLibName = "SettingsInterface.dll";
        public const string SslSdkLibName = "sslsdk_b.dll";
        /// <summary>
        /// Each Receiver entry is the matching bare file name with a Receiver\ folder prefix, so
        /// renaming a library means changing both constants.
        /// </summary>
        public const string SettingsLibNameInReceiver = "Receiver\\SettingsInterface.dll";
        public const string SslSdkLibNameInReceiver = "Receiver\\sslsdk_b.dll";
        public const string CppUtility = "Receiver\\UtilityCpp.dll";

        /// <summary>
        /// Only the first member is numbered; the others follow implicitly as 1 and 2, so inserting
        /// a member shifts later values.
        /// </summary>
        public enum Analytics
        {
            CEIP = 0,
            GoogleAnalytics,
            Sentry
        };

        /// <summary>
        /// Static and not readonly, so any code can change this limit at run time.
        /// </summary>
        public static int MAX_LENGTH = 10924;
        /// <summary>
        /// Each string in this run equals its own field name; none is const or readonly, so a
        /// reassignment anywhere changes it for every reader.
        /// </summary>
        public static string CtxGetPermission = "CtxGetPermission";
        public static string CtxGetBoolean = "CtxGetBoolean";
        public static string CtxGetNumeric = "CtxGetNumeric";
        public static string CtxGetString = "CtxGetString";
        public static string CtxGetBlock = "CtxGetBlock";
        public static string CtxSetBoolean = "CtxSetBoolean";
        public static string CtxSetNumeric = "CtxSetNumeric";
        public static string CtxSetString = "CtxSetString";
        public static string CtxSetBlock = "CtxSetBlock";
        public static string CtxSetFeatureFlag = "CtxSetFeatureFlag";
        public static string CtxGetFeatureFlag = "CtxGetFeatureFlag";
        public static string CtxAddBlockToList = "CtxAddBlockToList";
        public static string CtxGetBlockFromList = "CtxGetBlockFromList";
        public static string CtxRemoveBlockFromList = "CtxRemoveBlockFromList";
        public static string CtxValidateBlockInList = "CtxValidateBlockInList";
        public static string CtxSetPathMapping = "CtxSetPathMapping";
        public static string CtxGetPathMapping = "CtxGetPathMapping";
        public static string CtxResetPathMapping = "CtxResetPathMapping";
        public static string CtxRemoveBoolean = "CtxRemoveBoolean";
        public static string CtxRemoveNumeric = "CtxRemoveNumeric";
        public static string CtxRemoveString = "CtxRemoveString";
        public static string CtxSetStoragePath = "CtxSetStoragePath";
        public static string CtxGetStoragePath = "CtxGetStoragePath";
        public static string CtxGetSubPathCount = "CtxGetSubPathCount";
        public static string CtxGetSubPath = "CtxGetSubPath";
        public static string CtxGetValueCount = "CtxGetValueCount";
        public static string CtxGetValue = "CtxGetValue";
        public static string CtxSetSignature = "CtxSetSignature";
        public static string CtxGetSignature = "CtxGetSignature";
        public static string CtxResetSignature = "CtxResetSignature";
        public static string CtxSetPublicKey = "CtxSetPublicKey";
        public static string CtxGetPublicKey = "CtxGetPublicKey";
        public static string CtxResetPublicKey = "CtxResetPublicKey";
        public static string CtxResetStorage = "CtxResetStorage";
        public static string CtxRemoveBlocks = "CtxRemoveBlocks";
        public static string CtxVerifyCertChain = "CtxVerifyCertChain";
        public static string CtxVerifyCertChainV2 = "CtxVerifyCertChainV2";
        public static string CtxInitSettingsOrder = "CtxInitSettingsOrder";
        public static string CtxGetFeatureFlagWithoutLD = "CtxGetFeatureFlagWithoutLD";
        public static string IsCEIPLogCollectionAllowed = "IsCEIPLogCollectionAllowed";


        /// <summary>
        /// JSON is the only named format and starts at 1, so a default value of 0 has no name.
        /// </summary>
        public enum BlockFormatType : uint
        {
            SETTINGSBLOCKFORMATJSON = 1
        };

        /// <summary>
        /// Success is 0 and the rest count up by one, so for example NOT_FOUND is 7 and
        /// DATA_INTEGRITY_VIOLATED is 10; reordering members would change these codes.
        /// </summary>
        public enum StatusTypes : int
        {
            SETTINGS_STATUS_SUCCESS = 0,
            SETTINGS_STATUS_FAILURE,
            SETTINGS_STATUS_NOT_SUPPORTED,
            SETTINGS_STATUS_UNSUPPORTED_BLOCK_FORMAT,
            SETTINGS_STATUS_INVALID_BLOCK_FORMAT,
            SETTINGS_STATUS_INVALID_ARGUMENT,
            SETTINGS_STATUS_READONLY,
            SETTINGS_STATUS_NOT_FOUND,
            SETTINGS_STATUS_NOT_A_LIST,
            SETTINGS_STATUS_FEATURE_DISABLED,
            SETTINGS_STATUS_DATA_INTEGRITY_VIOLATED
        };

        /// <summary>
        /// Every value is set explicitly, so the comment groupings can be rearranged without
        /// changing any number.
        /// </summary>
        public enum StorageType : uint
        {
            None = 0,

            Application = 1,

            // Policy Storages Begin
            GPO = 2,
            Cloud = 3,
            // Policy Storages End

            // User Storages Begin
            User = 4,
            // User Storages End

            // Internal Storages Begin
            Internal = 5
            // Internal Storages End
        };

        /// <summary>
        /// Values are explicit, so PolicyRoot stays 8 even though it sits after CompanyReceiver at
        /// 5.
        /// </summary>
        public enum Category : uint
        {
            None = 0,
            Policy = 1,
            Company = 2,
            Automation = 3,
            CompanyRoot = 4,
            CompanyReceiver = 5,
            StoreUrl = 6,
            Workspace = 7,
            PolicyRoot = 8
        };

        /// <summary>
        /// There is no zero member, so default(SettingsFromStorage) is 0 and matches no named
        /// value.
        /// </summary>
        public enum SettingsFromStorage : uint
        {
            SETTINGS_FROM_ALL = 1,
            SETTINGS_FROM_CLOUD_ONLY = 2
        }

        /// <summary>
        /// All and OnlyCloud share the numbers 1 and 2 with SETTINGS_FROM_ALL and
        /// SETTINGS_FROM_CLOUD_ONLY, but this enum also names 0 as None.
        /// </summary>
        public enum SettingsOrder : uint
        {
            None = 0,
            All = 1,
            OnlyCloud = 2
        }
    }
}
