/*
 * Sends exception reports to a remote service at most once per distinct title for the life of the
 * process. Report builds a short title from the exception type, the class and method of the first
 * stack frame and an optional context, and drops it if the singleton's shared title set already
 * holds it. Otherwise it builds a plain-text body and submits both on a thread-pool task. Every
 * failure inside Report and inside the task is swallowed, so reporting never throws back to the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using LorroRix.Api;
using LorroRix.Common;

namespace LorroRix.Module
{
    public class CrashReporter
    {
        /// <summary>
        /// Guards both the lazy creation of the instance and the check-and-add on the title set.
        /// </summary>
        private static readonly object _lock = new object();
        private static CrashReporter _instance;
        /// <summary>
        /// Titles already submitted; a repeated title is dropped before any content is built.
        /// </summary>
        private HashSet<string> _reportedTitles = new HashSet<string>();
        private string _lastVersion = "pc_26.07.12";

        private CrashReporter() { }

        public static CrashReporter Instance
        {
            get
            {
                // Double-checked locking: the outer check skips the lock once the instance exists,
                // and the inner check stops two threads that both passed the outer check from each
                // creating an instance.
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new CrashReporter();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// 异步上报崩溃日志
        /// </summary>
        public void Report(Exception ex, string context = "")
        {
            try
            {
                // A null exception is ignored without reporting anything.
                if (ex == null) return;

                string title = BuildTitle(ex, context);
                // 检查是否需要刷新去重记录（版本号变了）
                if (_lastVersion != "pc_26.07.12")
                {
                    _reportedTitles.Clear();
                    _lastVersion = "pc_26.07.12";
                }
                // 去重检查（原子操作）
                lock (_lock)
                {
                    // Contains and Add run under one lock, so two threads reporting the same title
                    // cannot both get past this point.
                    if (_reportedTitles.Contains(title)) return;
                    _reportedTitles.Add(title);
                }

                string content = BuildContent(ex, context);
                // The call runs on the thread pool so the caller is not blocked by the network
                // call. Its errors are caught inside the task because the outer catch cannot see
                // them.
                Task.Run(() =>
                {
                    try
                    {
                        ApiOtherV5 api = new ApiOtherV5();
                        api.SubmitCrashReport(title, content);
                    }
                    catch { }
                });
            }
            catch { }
        }

        private string BuildTitle(Exception ex, string context)
        {
            string exType = ex.GetType().Name;
            string firstMethod = ExtractFirstMethod(ex.StackTrace);
            if (!string.IsNullOrEmpty(context))
                return exType + "@" + firstMethod + "[" + context + "]";
            return exType + "@" + firstMethod;
        }

        /// <summary>
        /// Returns "unknown" for a missing or unparsable trace. For example "   at
        /// LorroRix.Module.Foo.Bar(Int32 x) in ..." gives "Foo.Bar".
        /// </summary>
        private string ExtractFirstMethod(string stackTrace)
        {
            if (string.IsNullOrEmpty(stackTrace)) return "unknown";
            try
            {
                // Only the first non-empty line of the trace is used, which is the frame where the
                // exception was thrown.
                var firstLine = stackTrace.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
                if (firstLine != null)
                {
                    int atIdx = firstLine.IndexOf("at ");
                    if (atIdx >= 0)
                    {
                        string methodPart = firstLine.Substring(atIdx + 3).Trim();
                        int parenIdx = methodPart.IndexOf('(');
                        // The check uses parenIdx > 0, so a "(" at position 0 leaves the text
                        // whole.
                        if (parenIdx > 0)
                            methodPart = methodPart.Substring(0, parenIdx);
                        // The last two dot-separated segments are kept; a name with no dot is
                        // returned as it is.
                        var parts = methodPart.Split('.');
                        if (parts.Length >= 2)
                            return parts[parts.Length - 2] + "." + parts[parts.Length - 1];
                        return methodPart;
                    }
                }
            }
            catch { }
            return "unknown";
        }

        /// <summary>
        /// Body is "key: value" lines: type and message, optional context, stack trace, one level
        /// of inner exception, then OS, architecture, app version and the logged-in user's uid.
        /// </summary>
        private string BuildContent(Exception ex, string context)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"exception_type: {ex.GetType().FullName}");
            sb.AppendLine($"exception_message: {ex.Message}");

            if (!string.IsNullOrEmpty(context))
                sb.AppendLine($"context: {context}");

            if (!string.IsNullOrEmpty(ex.StackTrace))
            {
                sb.AppendLine("stack_trace:");
                sb.AppendLine(ex.StackTrace);
            }

            // Only the direct inner exception is written; deeper inner exceptions are not walked.
            if (ex.InnerException != null)
            {
                sb.AppendLine("inner_exception: " + ex.InnerException.GetType().FullName);
                sb.AppendLine($"inner_message: {ex.InnerException.Message}");
                if (!string.IsNullOrEmpty(ex.InnerException.StackTrace))
                {
                    sb.AppendLine("inner_stack_trace:");
                    sb.AppendLine(ex.InnerException.StackTrace);
                }
            }

            sb.AppendLine($"os_version: {RuntimeInformation.OSDescription}");
            sb.AppendLine($"os_arch: {RuntimeInformation.ProcessArchitecture}");
            sb.AppendLine("app_version: pc_26.07.12");
            sb.AppendLine($"uid: {CState.loginShare.myUid}");

            return sb.ToString();
        }
    }
}
