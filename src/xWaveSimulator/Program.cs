/*
 * Starts the simulator as a single instance. A named global mutex turns away a second launch with
 * a message box. The first instance shows a splash form for about three seconds while pumping
 * messages. It then creates the main form, applies the theme name the form returns, creates the
 * form's window, runs its auto-start and enters a message loop not tied to any form.
 */
using System.Diagnostics;
using System;
using System.Threading;
using System.Windows.Forms;
using DRAVOLIA;

namespace xWaveSimulator
{
    /// <summary>
    /// Main entry point.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The Global\ prefix makes the mutex visible across all sessions on the machine, not just
        /// the current one.
        /// </summary>
        private const String MutexName = @"Global\DorberenDeviceSimulator_Mutex";

        [STAThread]
        static void Main()
        {
            // Single‐instance guard
            bool isNewInstance;
            // The using declaration holds the mutex until Main returns, so other launches stay
            // blocked for the whole run.
            using var singleInstanceMutex = new Mutex(initiallyOwned: true, MutexName, out isNewInstance);
            if (!isNewInstance)
            {
                MessageBox.Show(
                    "An instance of Dorberen Device Simulator is already running.",
                    "Already Running",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information
                );
                return;
            }

            // Initialize WinForms
            ApplicationConfiguration.Initialize();

            using (var splash = new SplashForm())
            {
                splash.FormBorderStyle = FormBorderStyle.None;
                splash.StartPosition = FormStartPosition.CenterScreen;
                splash.Show();

                var sw = Stopwatch.StartNew();
                // Calling DoEvents every 10 ms lets the splash paint and handle messages while
                // this thread waits for three seconds.
                while (sw.Elapsed < TimeSpan.FromSeconds(3))
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }

                splash.Close();
            }

            // Launch the main simulator UI
            var mainForm = new Form1();
            // The theme is set before the loop starts, so it applies to the controls the form
            // creates later.
            Telerik.WinControls.ThemeResolutionService.ApplicationThemeName = mainForm.appSchemeName();
            // Reading Handle creates the native window without showing the form, before
            // DoAutoStart runs.
            IntPtr _ = mainForm.Handle;
            mainForm.DoAutoStart();
            // Run without a form does not end when a form closes. The loop ends only when
            // Application.Exit or ExitThread is called.
            Application.Run();
        }
    }
}
