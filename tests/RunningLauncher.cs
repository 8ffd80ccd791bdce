using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using IxneMex.Launcher;
using IxneMex.Portal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxneMex.Tests
{
    /// <summary>
    /// The real LauncherForm, run as Program.Main runs it, in the test folder as install folder; what a
    /// test writes there is removed before and after it. Every launcher runs on the same STA thread,
    /// one after the other, since Mono's WindowsFormsSynchronizationContext posts every await's
    /// continuation to the first thread that used it.
    /// </summary>
    internal sealed class RunningLauncher : IDisposable
    {
        public static readonly string Root = AppDomain.CurrentDomain.BaseDirectory;

        private static readonly BlockingCollection<Action> UiWork = StartUiThread();

        private readonly ManualResetEventSlim closed = new ManualResetEventSlim();

        private readonly List<string> shownTexts = new List<string>();

        public RunningLauncher()
        {
            ManualResetEventSlim shown = new ManualResetEventSlim();
            UiWork.Add(() =>
            {
                Form = new LauncherForm();
                foreach (Label label in Controls(Form).OfType<Label>())
                    label.TextChanged += (s, e) => { lock (shownTexts) shownTexts.Add(label.Text); };
                Form.Shown += (s, e) => shown.Set();
                Application.Run(Form);
                closed.Set();
            });
            Assert.True(shown.Wait(30000), "the launcher window did not open");
        }

        private static BlockingCollection<Action> StartUiThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return work;
        }

        public LauncherForm Form { get; private set; }

        public bool Closed { get { return closed.IsSet; } }

        /// <summary>
        /// Every text that a label of the window has shown, in order.
        /// </summary>
        public List<string> ShownTexts
        {
            get { lock (shownTexts) return shownTexts.ToList(); }
        }

        public int TimesShown(string prefix)
        {
            return ShownTexts.Count(t => t.StartsWith(prefix));
        }

        /// <summary>
        /// Starts the stand-in portal on the port of the UpdateUrl setting, publishing the folder.
        /// </summary>
        public static UpdatePortal StartPortal(string folder)
        {
            return new UpdatePortal(folder, new Uri(ConfigurationManager.AppSettings["UpdateUrl"]).Port);
        }

        public static string Published(params string[] pathsAndContents)
        {
            string folder = Path.Combine(Path.GetTempPath(), "ixnemex-portal-" + Guid.NewGuid().ToString("N"));
            for (int i = 0; i < pathsAndContents.Length; i += 2)
                Write(Path.Combine(folder, pathsAndContents[i]), pathsAndContents[i + 1]);
            return folder;
        }

        public static string Installed(string path)
        {
            return Path.Combine(Root, path);
        }

        public static string Sha256(string content)
        {
            using (SHA256 sha256 = SHA256.Create())
                return BitConverter.ToString(sha256.ComputeHash(Encoding.UTF8.GetBytes(content))).Replace("-", "");
        }

        /// <summary>
        /// Writes a shell script that Process.Start can run, as Main.exe or IxneMexUpdater.exe.
        /// </summary>
        public static void WriteScript(string path, string commands)
        {
            Write(path, "#!/bin/sh\n" + commands + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        public static void Write(string path, string content)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
        }

        public static void CleanInstallFolder()
        {
            if (Directory.Exists(Path.Combine(Root, "Data"))) Directory.Delete(Path.Combine(Root, "Data"), true);
            File.Delete(Path.Combine(Root, "Main.exe"));
        }

        public T Read<T>(Func<T> read)
        {
            return (T)Form.Invoke(read);
        }

        public void Click(string text)
        {
            Form.BeginInvoke(new Action(() => Controls(Form).OfType<Button>().First(b => b.Text == text).PerformClick()));
        }

        /// <summary>
        /// Waits until a control of the window shows a text that starts with the prefix, and returns it.
        /// </summary>
        public string WaitForText(string prefix)
        {
            string found = null;
            WaitFor(() => (found = Read(() => Controls(Form).Select(c => c.Text).FirstOrDefault(t => t.StartsWith(prefix)))) != null);
            return found;
        }

        /// <summary>
        /// Waits for a window other than the launcher with this title, such as an open dialog.
        /// </summary>
        public Form Dialog(string caption)
        {
            Form dialog = null;
            WaitFor(() => (dialog = Read(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form && f.Text == caption))) != null);
            return dialog;
        }

        /// <summary>
        /// Closes the message box with this title and returns its message, which Mono's managed
        /// message box keeps in msgbox_text.
        /// </summary>
        public string CloseDialog(string caption)
        {
            Form dialog = Dialog(caption);
            string message = (string)dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
            Dismiss(dialog, dialog.Close);
            return message;
        }

        /// <summary>
        /// Runs close on the window's thread until the dialog is gone: a dialog that is still being
        /// shown can miss the first call.
        /// </summary>
        public void Dismiss(Form dialog, Action close)
        {
            WaitFor(() =>
            {
                Form.Invoke(close);
                Thread.Sleep(100);
                return Read(() => !Application.OpenForms.Cast<Form>().Contains(dialog));
            });
        }

        public static IEnumerable<Control> Controls(Control parent)
        {
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c))).ToList();
        }

        public static void WaitFor(Func<bool> condition)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "timed out");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            if (!Closed) Form.BeginInvoke(new Action(Form.Close));
            closed.Wait(10000);
        }
    }
}
