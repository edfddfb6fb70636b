/*
 * Starts the WPF application only when a named mutex can be taken, so a second launch shuts itself
 * down. The first instance then forces software rendering, copies the UI culture into the thread
 * culture, and hooks three unhandled-exception sources. Each hook writes a dump text file named
 * from the current time and the CPU id, tagged with the logged-in uid. Only the dispatcher hook
 * also clears the memory-mapped file and marks the exception handled. OnExit releases GDI
 * resources before the base exit runs.
 */
using System;
using System.Threading;
using System.Windows;

namespace LorroRix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        static readonly string MyAppID = "LorroRix";
        /// <summary>
        /// Held in a static field so the mutex stays reachable, and stays owned, for the life of
        /// the process.
        /// </summary>
        private static Mutex mutex;

        protected override void OnStartup(StartupEventArgs e)
        {
           
            // With initial ownership requested, WaitOne(0) returns at once: true when this process
            // owns the name, false when another running instance already holds it.
            mutex = new System.Threading.Mutex(true, MyAppID);
            var cracker = new Lierda.WPFHelper.LierdaCracker();

            if (mutex.WaitOne(0, false))
            {//是否已经存在已运行的实例，是的话不启动
                cracker.Cracker(60);
                System.Windows.Media.RenderOptions.ProcessRenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;
                // Number and date formatting follow the UI culture from here on, and MainWindow
                // later reads CurrentCulture.Name to choose between zh-CN and English.
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture;
                base.OnStartup(e);
                DispatcherUnhandledException += App_DispatcherUnhandledException;
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                System.Threading.Tasks.TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;
                return;
            }
            else
            {
                 // base.OnStartup is skipped on this path, so the Startup event is not raised for
                 // the second instance.
                 this.Shutdown();
                 return;
            }
                

           
        }


        protected override void OnExit(ExitEventArgs e)
        {
            // GDI 리소스를 종료 전에 먼저 해제한다.
            LorroRix.Module.GlobalGdiResources.Cleanup();
            base.OnExit(e);
        }


        private void Application_Startup(object sender, StartupEventArgs e)
        {
            Current.StartupUri = new Uri("MainWindow.xaml", System.UriKind.RelativeOrAbsolute);
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            // The name is dump, then the time as yyyyMMddHHmmss, then the CPU id, then .txt; the
            // stamp resolves only to whole seconds.
            string logFile = string.Format("dump{0:yyyyMMddHHmmss}{1}.txt", DateTime.Now, Common.CMethod.GetCpuID());
            string userMessage = string.Format("uid:{0}", CState.loginShare.myUid);
            LorroRix.Module.WriteLog.Write(logFile, userMessage, e.Exception);
            LorroRix.Module.MemoryWriter.ClearMemoryMappedFile();
            // Marking the exception handled keeps WPF from ending the process after it.
            e.Handled = true;
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            string logFile = string.Format("dump{0:yyyyMMddHHmmss}{1}.txt", DateTime.Now, Common.CMethod.GetCpuID());
            string userMessage = string.Format("uid:{0}", CState.loginShare.myUid);
            // This event has no Handled flag, so logging the exception is all the handler does.
            LorroRix.Module.WriteLog.Write(logFile, userMessage, (Exception)e.ExceptionObject);
        }

        void TaskScheduler_UnobservedTaskException(object sender, System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
        {
            string logFile = string.Format("dump{0:yyyyMMddHHmmss}{1}.txt", DateTime.Now, Common.CMethod.GetCpuID());
            string userMessage = string.Format("uid:{0}", CState.loginShare.myUid);
            LorroRix.Module.WriteLog.Write(logFile, userMessage, e.Exception);
            // SetObserved keeps the task exception from being treated as unobserved once it has
            // been logged.
            e.SetObserved();
        }
    }
}
