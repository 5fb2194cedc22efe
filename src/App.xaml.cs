/*
 * Allows only one running copy of the application by using a named system-wide semaphore as a
 * marker. At startup it tries to create the semaphore; if one with the same name already exists,
 * it shows a message and shuts down before the main startup runs. The semaphore is never waited
 * on, because its existence alone is the lock. Both normal exit and an unhandled exception release
 * and close it, so a later launch can create it again.
 */
using System;
using System.Threading;
using System.Windows;

using SXController.Properties;

namespace SXController
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        internal const string lockName = @"SXController_{ED1A5812-330F-4F56-9CFC-10176F0EA666}";
        /// <summary>
        /// Holds the semaphore created by this process. It is null once the semaphore has been
        /// closed, and both cleanup paths check for null so they do not close it twice.
        /// </summary>
        internal static Semaphore appLockObj;

        protected override void OnStartup(StartupEventArgs e)
        {
            // The handler is attached before the lock is taken, so a crash later in startup still
            // frees the semaphore.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            bool isCreated = false;
            // The initial count is 0 and the maximum is 1; isCreated is false when another process
            // already owns a semaphore with this name.
            appLockObj = new Semaphore(0, 1, lockName, out isCreated);
            if (!isCreated)
            {
                MessageBox.Show(SXController.Properties.Resources.MSG_APPLICATION_RUNNING, SXController.Properties.Resources.CAPTION_SX800_CONTROLLER, MessageBoxButton.OK, MessageBoxImage.Information);
                // The duplicate instance closes only its own handle to the existing semaphore and
                // does not call Release. This leaves the first instance's lock in place.
                appLockObj.Close();
                appLockObj = null;
                Shutdown();
                return;
            }

            base.OnStartup(e);
        }

        void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (appLockObj != null)
            {
                // Release raises the count from 0 to its maximum of 1, so this runs at most once
                // before the handle is nulled.
                appLockObj.Release();
                appLockObj.Close();
                appLockObj = null;
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (appLockObj != null)
            {
                appLockObj.Release();
                appLockObj.Close();
                appLockObj = null;
            }
            base.OnExit(e);
        }
    }
}
