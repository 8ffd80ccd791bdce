using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace IxneMex.Launcher
{
    /// <summary>
    /// IxneMexUpdater.exe &lt;launcher process id&gt; &lt;plan path&gt;: puts in place the files that the
    /// launcher could not overwrite while it ran, then starts the launcher again.
    /// </summary>
    internal static class UpdaterProgram
    {
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                WaitForExit(int.Parse(args[0]));
                SelfUpdatePlan plan = new JavaScriptSerializer().Deserialize<SelfUpdatePlan>(File.ReadAllText(args[1]));
                foreach (PendingReplacement replacement in plan.Replacements)
                {
                    // Only a temporary file that still has the hash the launcher verified replaces
                    // its destination; any other is dropped and the destination stays as it is.
                    if (String.Equals(HashUtility.Sha256Async(replacement.TemporaryPath).Result, replacement.Sha256, StringComparison.OrdinalIgnoreCase))
                    {
                        if (File.Exists(replacement.DestinationPath))
                            File.Delete(replacement.DestinationPath);
                        File.Move(replacement.TemporaryPath, replacement.DestinationPath);
                    }
                    else
                    {
                        File.Delete(replacement.TemporaryPath);
                    }
                }
                File.Delete(args[1]);
                Process.Start(new ProcessStartInfo { FileName = plan.LauncherPath, WorkingDirectory = Path.GetDirectoryName(plan.LauncherPath), UseShellExecute = true });
            }
            catch (Exception ex)
            {
                MessageBox.Show("No se pudo completar la actualización:\n\n" + ex.Message, "IxneMex Updater", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void WaitForExit(int processId)
        {
            try
            {
                // Under Mono, WaitForExit returns at once for a process that this one did not
                // start, so the exit is polled instead.
                using (Process process = Process.GetProcessById(processId))
                    while (!process.HasExited)
                        Thread.Sleep(100);
            }
            catch (ArgumentException)
            {
                // The launcher has already exited.
            }
        }
    }
}
