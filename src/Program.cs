/*
 * Runs the form on an STA main thread after raising the process to High priority and setting
 * SustainedLowLatency, which asks the garbage collector to avoid blocking full collections where
 * it can.
 */
using System;
using System.Windows.Forms;

namespace NDIAudioDeembedder
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            System.Diagnostics.Process.GetCurrentProcess().PriorityClass = System.Diagnostics.ProcessPriorityClass.High;
            System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.SustainedLowLatency;
            Application.Run(new Form1());
        }
    }
}
