/*
 * Sends one telemetry event through native wrapper calls. LogTelemetryEvent creates a context for
 * the domain, attaches the sink, adds each name/value pair by index, and sends the event under
 * msgType, either queued or synchronously. It then destroys the context. The first step that fails
 * is traced and its error code returned, and the later steps are skipped.
 */
using System;
using Obrotro.DesktopViewer.Native;
using Obrotro.Diagnostics.Tracing;

namespace Obrotro.DesktopViewer
{
    public static class TelemetryHelperDesktopViewer
    {
        internal static NativeMethods.TelemetryError LogTelemetryEvent(string[] names, string[] values, string domain, string msgType, bool isAsync = true)
        {
            // Mismatched arrays are rejected before any native call, so there is no context to
            // destroy. Null arrays throw here instead.
            if (names.Length != values.Length)
            {
                // Error, the number of names is not the same as the number of values
                TraceModule<MyTraceModuleInstaller>.TraceError("Error adding telemetry context");

                return NativeMethods.TelemetryError.TELEMETRY_ERROR_FAILURE;
            }

            // Create the telemetry context
            IntPtr psContext;
            NativeMethods.TelemetryError ret = NativeMethods.WrapperTelemetryContextCreate(domain, out psContext);

            if (ret != NativeMethods.TelemetryError.TELEMETRY_ERROR_SUCCESS)
            {
                TraceModule<MyTraceModuleInstaller>.TraceError("Error creating telemetry context");
                // Creation failed, so this returns before reaching the destroy call at the end.
                return ret;
            }

            // Attach the sink to the context
            ret = NativeMethods.WrapperTelemetryContextAttachSink(psContext);

            if (ret != NativeMethods.TelemetryError.TELEMETRY_ERROR_SUCCESS)
            {
                TraceModule<MyTraceModuleInstaller>.TraceError("Error attaching telemetry sink");
            }
            else
            {
                // Add the name/value pairs to the context
                for (int i = 0; i < names.Length; ++i)
                {
                    ret = NativeMethods.WrapperTelemetryContextAddProperty(psContext, names[i], values[i]);

                    if (ret != NativeMethods.TelemetryError.TELEMETRY_ERROR_SUCCESS)
                    {
                        TraceModule<MyTraceModuleInstaller>.TraceError("Error adding telemetry context");
                        // Stops at the first failed property, so the remaining pairs are not added
                        // and the event is not sent.
                        break;
                    }
                }

                // With empty arrays the loop never runs and ret still holds the attach result, so
                // an event with no properties is sent.
                if (ret != NativeMethods.TelemetryError.TELEMETRY_ERROR_SUCCESS)
                {
                    TraceModule<MyTraceModuleInstaller>.TraceError("Error adding telemetry context");
                }
                else
                {
                    // Send event, asynchronously or synchronously
                    if (isAsync)
                    {
                        ret = NativeMethods.WrapperTelemetryContextSend(psContext, msgType);
                    }
                    else
                    {
                        ret = NativeMethods.WrapperTelemetryContextSendSynchronously(psContext, msgType);
                    }

                    if (ret != NativeMethods.TelemetryError.TELEMETRY_ERROR_SUCCESS)
                    {
                        TraceModule<MyTraceModuleInstaller>.TraceError("Error sending telemetry message");
                    }
                }
            }

            // Destroy the telemetry context
            NativeMethods.WrapperTelemetryContextDestroy(psContext);

            // The destroy result is not checked. The return value is the result of the last step
            // attempted, for example the attach error when attaching failed.
            return ret;
        }
    }
}
