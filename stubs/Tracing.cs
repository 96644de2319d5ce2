// Stand-in for the Obrotro.Diagnostics.Tracing library (module tracing and Always On Logging).
// Every call writes a real trace line to the file named by OBROTRO_TRACE_FILE, or to stderr.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Obrotro.Diagnostics.Tracing
{
    public enum TraceComponent { Server }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TraceModuleAttribute : Attribute
    {
        public TraceModuleAttribute(string name, string moduleGuid, string providerGuid)
        {
            Name = name;
            ProviderGuid = providerGuid;
        }

        public string Name { get; }
        public string ProviderGuid { get; }
    }

    /// <summary>Call context: the line, method and file a trace line comes from.</summary>
    public class TC
    {
        public TC([CallerLineNumber] int line = 0, [CallerMemberName] string method = "", [CallerFilePath] string file = "")
        {
            Line = line;
            Method = method;
            File = Path.GetFileName(file?.Replace('\\', '/') ?? "");
        }

        public int Line { get; }
        public string Method { get; }
        public string File { get; }

        public static TC GenerateForMethod([CallerLineNumber] int line = 0, [CallerMemberName] string method = "", [CallerFilePath] string file = "")
            => new TC(line, method, file);

        public override string ToString() => $"{File}:{Line} {Method}";
    }

    internal static class TraceSink
    {
        private static readonly object sync = new object();

        public static void Write(string module, string level, object context, string format, object[] args)
        {
            string text;
            try
            {
                text = args == null || args.Length == 0 ? format : string.Format(format, args);
            }
            catch (FormatException)
            {
                text = format;
            }
            string line = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{Process.GetCurrentProcess().Id}:{Thread.CurrentThread.ManagedThreadId}] {level} {module}{(context == null ? "" : " (" + context + ")")}: {text}";
            lock (sync)
            {
                string path = Environment.GetEnvironmentVariable("OBROTRO_TRACE_FILE");
                if (string.IsNullOrEmpty(path))
                {
                    Console.Error.WriteLine(line);
                    return;
                }
                using var stream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                using var writer = new StreamWriter(stream);
                writer.WriteLine(line);
            }
        }

        public static string ModuleOf(Type installer) => installer.GetCustomAttribute<TraceModuleAttribute>()?.Name ?? installer.FullName;
    }

    /// <summary>Writes an entry line now and an exit line when disposed.</summary>
    public class EntryExitTracker : IDisposable
    {
        private readonly string module;
        private readonly string method;
        private bool disposed;

        public EntryExitTracker(string module, string method)
        {
            this.module = module;
            this.method = method;
            TraceSink.Write(module, "ENTRY", null, method, null);
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                TraceSink.Write(module, "EXIT", null, method, null);
            }
        }
    }

    /// <summary>Entry and exit traced through a given trace method.</summary>
    public sealed class TraceEntryExit : IDisposable
    {
        private readonly Action<string, object[]> trace;
        private readonly string method;

        public TraceEntryExit(Action<string, object[]> trace, [CallerMemberName] string method = "")
        {
            this.trace = trace;
            this.method = method;
            trace("Entry: {0}", new object[] { method });
        }

        public void Dispose() => trace("Exit: {0}", new object[] { method });
    }

    /// <summary>The process's default trace module.</summary>
    public class TraceModule
    {
        private const string Module = "CDViewer";

        public static EntryExitTracker TraceEntryExit([CallerMemberName] string method = "") => new EntryExitTracker(Module, method);
        public static void TraceVerbose(string format, params object[] args) => TraceSink.Write(Module, "VERBOSE", null, format, args);
        public static void TraceInformation(string format, params object[] args) => TraceSink.Write(Module, "INFO", null, format, args);
        public static void TraceWarning(string format, params object[] args) => TraceSink.Write(Module, "WARNING", null, format, args);
        public static void TraceError(string format, params object[] args) => TraceSink.Write(Module, "ERROR", null, format, args);
        public static void AoTraceCriticalInfo(string format, params object[] args) => TraceSink.Write(Module, "AO-CRITICAL", null, format, args);
        public static void MultiTraceInfo(string format, params object[] args) => TraceSink.Write(Module, "MULTI-INFO", null, format, args);
        public static void MultiTraceError(string format, params object[] args) => TraceSink.Write(Module, "MULTI-ERROR", null, format, args);
    }

    /// <summary>Base of a module installer; its own statics trace under the default module.</summary>
    public abstract class TraceModuleInstaller : TraceModule
    {
    }

    /// <summary>The trace module that the installer T names with its TraceModuleAttribute.</summary>
    public class TraceModule<T> where T : TraceModuleInstaller
    {
        private static readonly string Module = TraceSink.ModuleOf(typeof(T));

        public class EntryExitTracker : Tracing.EntryExitTracker
        {
            internal EntryExitTracker(string method) : base(Module, method)
            {
            }
        }

        public sealed class TC : EntryExitTracker
        {
            internal TC(string method) : base(method)
            {
            }
        }

        public static TC TraceEntryExit([CallerMemberName] string method = "") => new TC(method);
        public static TC TraceEntryExit(TraceComponent component, [CallerMemberName] string method = "") => new TC(component + " " + method);
        public static void TraceVerbose(string format, params object[] args) => TraceSink.Write(Module, "VERBOSE", null, format, args);
        public static void TraceInformation(string format, params object[] args) => TraceSink.Write(Module, "INFO", null, format, args);
        public static void TraceInformation(Tracing.TC context, string format, params object[] args) => TraceSink.Write(Module, "INFO", context, format, args);
        public static void TraceError(string format, params object[] args) => TraceSink.Write(Module, "ERROR", null, format, args);
        public static void TraceError(Tracing.TC context, string format, params object[] args) => TraceSink.Write(Module, "ERROR", context, format, args);
        public static void TraceError(TraceComponent component, string format, params object[] args) => TraceSink.Write(Module, "ERROR", component, format, args);
        public static void AoTraceImportantInfo(Tracing.TC context, string format, params object[] args) => TraceSink.Write(Module, "AO-INFO", context, format, args);
        public static void AoTraceImportantWarning(Tracing.TC context, string format, params object[] args) => TraceSink.Write(Module, "AO-WARNING", context, format, args);
    }

    /// <summary>Plain trace calls, under the default module.</summary>
    public static class Trace
    {
        public static void TraceInformation(string format, params object[] args) => TraceModule.TraceInformation(format, args);
    }

    /// <summary>Trace calls for code that holds no module of its own.</summary>
    public static class TraceModuleInstance
    {
        public static void TraceVerbose(string format, params object[] args) => TraceModule.TraceVerbose(format, args);
        public static void TraceInformation(string format, params object[] args) => TraceModule.TraceInformation(format, args);
        public static void TraceError(string format, params object[] args) => TraceModule.TraceError(format, args);
    }

    /// <summary>Always On Logging: a session of enabled providers, each start, enable and stop traced.</summary>
    public static class AlwaysOnLogging
    {
        private static readonly HashSet<Guid> providers = new HashSet<Guid>();
        private static bool started;

        public static void Start()
        {
            started = true;
            TraceModule.TraceInformation("Always On Logging started");
        }

        public static void Enable(Guid provider)
        {
            if (!started)
            {
                throw new InvalidOperationException("Always On Logging is not started");
            }
            providers.Add(provider);
            TraceModule.TraceInformation("Always On Logging enabled provider {0}", provider);
        }

        public static void Stop()
        {
            if (started)
            {
                TraceModule.TraceInformation("Always On Logging stopped ({0} provider(s))", providers.Count);
            }
            started = false;
            providers.Clear();
        }
    }
}
