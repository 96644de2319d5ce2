/*
 * Declares a contract for starting an analytics client, attaching properties and custom
 * dimensions, and logging events, together with structs that carry event, property and
 * configuration data to native code. Each struct uses sequential layout, so fields keep their
 * declared order in memory. String fields marshal as ANSI null-terminated C strings, and pointer
 * fields are raw IntPtr values paired with separate int counts.
 */
using System;
using System.Runtime.InteropServices;

namespace Analytics
{
    public interface ICtxAnalytics
    {
        bool Init(String path);
        void SetProperty(AnalyticsProperty[] analyticsProp, int arrayLength);
        void SetCustomDimension(String CustomDimensionName, String CustomDimensionValue);
        int LogEvent(String category, String action, String label, int value);
        int LogEventSynchronous(String category, String action, String label, int value);
        int LogEventWithProperties(String category, String action, String label, int value,
                                            AnalyticsProperty[] propertyArray, int arrayLength,
                                            bool is_event_async);
        /// <summary>
        /// Unlike LogEventWithProperties, this takes one event name and an AnalyticsEventType
        /// instead of category, action, label and value, and adds sampling_rate.
        /// </summary>
        int LogEventWithPropertiesV2(String eventName, AnalyticsEventType eventType,
                                      AnalyticsProperty[] propertyArray, int arrayLength,
                                      bool is_event_async, int sampling_rate);
    };

    public enum AnalyticsEventType {
        UsageAnalyticsAction = 0,
        UsageAnalyticsMetadata = 1,
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct  AnalyticsEvent
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public String eventName;
        /// <summary>
        /// type is a plain int, so any integer fits here, not only AnalyticsEventType values.
        /// </summary>
        public int type;
        /// <summary>
        /// An IntPtr carries no length, so propertiesLength holds the count beside it.
        /// </summary>
        public IntPtr analyticsProperty;
        public int propertiesLength;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct  AnalyticsProperty
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public String propertyName;
        [MarshalAs(UnmanagedType.LPStr)]
        public String propertyValue;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct  ConfigParams
    {
        [MarshalAs(UnmanagedType.LPStr)]
        public String applicationID;
        [MarshalAs(UnmanagedType.LPStr)]
        public String platform;
        [MarshalAs(UnmanagedType.LPStr)]
        public String instanceID;
        [MarshalAs(UnmanagedType.LPStr)]
        public String secretKey;
        [MarshalAs(UnmanagedType.LPStr)]
        public String discoveryResponseFilePath;
        [MarshalAs(UnmanagedType.LPStr)]
        public String discoveryEndPoint;
        [MarshalAs(UnmanagedType.LPStr)]
        public String productName;
        [MarshalAs(UnmanagedType.LPStr)]
        public String clientVersion;
        [MarshalAs(UnmanagedType.LPStr)]
        public String url;
        public int platforms;
        [MarshalAs(UnmanagedType.LPStr)]
        public String logDumpLocation;
        /// <summary>
        /// Like analyticsProperty above, this raw pointer relies on properties_length for its
        /// count.
        /// </summary>
        public IntPtr user_property;
        public int properties_length; 
        public IntPtr appConfigManager; 
    }
}
