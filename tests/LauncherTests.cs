/*
 * Drives the real launcher window through RunningLauncher in an install folder that has no Data
 * folder and no Main.exe at the start of each test. The tests check the window's layout, its
 * title-bar buttons, the audio options, a failing link and JUGAR. Clicks are posted to the
 * window's thread and reads go through Invoke, so each result is polled for instead of being
 * expected at once.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace IxneMex.Tests
{
    /// <summary>
    /// Start, Window, Options, Links and Play, with no portal running, so every check ends in
    /// "No se pudo comprobar".
    /// </summary>
    public sealed class LauncherTests : IDisposable
    {
        private static readonly string MainExe = Path.Combine(RunningLauncher.Root, "Main.exe");

        public LauncherTests()
        {
            // xUnit builds a new instance for every test, so this runs before each test and
            // Dispose runs after it.
            RunningLauncher.CleanInstallFolder();
        }

        public void Dispose()
        {
            RunningLauncher.CleanInstallFolder();
        }

        [Fact]
        public void StartShowsTheWindowTheButtonsAndTheLocalVersion()
        {
            using (RunningLauncher launcher = new RunningLauncher())
            {
                Assert.Equal(new Size(952, 536), launcher.Read(() => launcher.Form.ClientSize));
                Assert.Equal(FormBorderStyle.None, launcher.Read(() => launcher.Form.FormBorderStyle));
                string[] texts = launcher.Read(() => RunningLauncher.Controls(launcher.Form).Select(c => c.Text).ToArray());
                foreach (string text in new[] { "JUGAR", "REPARAR", "OPCIONES", "WEB", "DISCORD", "RANKING", "WHATSAPP", "×", "—", "Versión local: 0.0.0" })
                    Assert.Contains(text, texts);
                // With nothing listening on the update address, the startup check ends in this
                // message; no version file exists yet, which is why 0.0.0 is shown above.
                launcher.WaitForText("No se pudo comprobar: ");
            }
            // The second launch reads this file; WaitForText only needs the label to start with
            // the given text.
            RunningLauncher.Write(Path.Combine(RunningLauncher.Root, "Data/Launcher/version.dat"), "2.5.1\n");
            using (RunningLauncher launcher = new RunningLauncher())
                launcher.WaitForText("Versión local: 2.5.1");
        }

        [Fact]
        public void MinimiseButtonMinimisesAndCloseButtonCloses()
        {
            using (RunningLauncher launcher = new RunningLauncher())
            {
                launcher.Click("—");
                // Click posts the press with BeginInvoke, so the state is polled instead of being
                // read once.
                RunningLauncher.WaitFor(() => launcher.Read(() => launcher.Form.WindowState) == FormWindowState.Minimized);
                launcher.Click("×");
                // Closing ends Application.Run on the UI thread, and that sets Closed.
                RunningLauncher.WaitFor(() => launcher.Closed);
            }
        }

        [Fact]
        public void OptionsKeepWhatIsSavedAndCancelChangesNothing()
        {
            string settings = Path.Combine(RunningLauncher.Root, "Data/Launcher/audio.dat");
            using (RunningLauncher launcher = new RunningLauncher())
            {
                launcher.Click("OPCIONES");
                // No audio.dat exists yet, so the dialog shows the defaults 100 and on; 40 and off
                // are then saved.
                Assert.Equal(Tuple.Create(100, true), Choose(launcher, 40, false, "GUARDAR"));
                // The saved bytes are kept so the cancelled change that follows can be shown to
                // leave the file untouched.
                byte[] saved = File.ReadAllBytes(settings);
                launcher.Click("OPCIONES");
                // The reopened dialog shows 40 and off read back from the file; 70 and on are then
                // set and cancelled.
                Assert.Equal(Tuple.Create(40, false), Choose(launcher, 70, true, "CANCELAR"));
                Assert.Equal(saved, File.ReadAllBytes(settings));
            }
            using (RunningLauncher launcher = new RunningLauncher())
            {
                launcher.Click("OPCIONES");
                // A new launcher still shows 40 and off, so the values come from the file and not
                // from the earlier window.
                Assert.Equal(Tuple.Create(40, false), Choose(launcher, 40, false, "CANCELAR"));
            }
        }

        /// <summary>
        /// Reads what the open options dialog shows, sets other values and presses one of its buttons.
        /// </summary>
        private static Tuple<int, bool> Choose(RunningLauncher launcher, int volume, bool sound, string button)
        {
            // The dialog opens after the posted click has run, so Dialog polls the open forms
            // until one with this title appears.
            Form dialog = launcher.Dialog("Opciones de audio");
            // Reading and setting happen in one Invoke on the UI thread, so the values returned
            // are the ones shown before the change.
            Tuple<int, bool> shown = launcher.Read(() =>
            {
                TrackBar trackBar = RunningLauncher.Controls(dialog).OfType<TrackBar>().Single();
                CheckBox checkBox = RunningLauncher.Controls(dialog).OfType<CheckBox>().Single();
                Tuple<int, bool> values = Tuple.Create(trackBar.Value, checkBox.Checked);
                trackBar.Value = volume;
                checkBox.Checked = sound;
                return values;
            });
            // Dismiss repeats the button press until the dialog has left Application.OpenForms.
            launcher.Dismiss(dialog, RunningLauncher.Controls(dialog).OfType<Button>().Single(b => b.Text == button).PerformClick);
            return shown;
        }

        [Fact]
        public void LinkThatCannotBeOpenedShowsTheDialog()
        {
            using (RunningLauncher launcher = new RunningLauncher())
            {
                launcher.Click("WEB");
                // The link fails to open here, so the launcher shows a message box with this
                // title; the test fails if it does not appear within 30 s.
                launcher.CloseDialog("No se pudo abrir el enlace");
            }
        }

        [Fact]
        public void PlayStartsMainExeMinimisesAndClosesWhenTheGameExits()
        {
            // The marker is a unique name in the temp folder, so CleanInstallFolder never removes
            // it and earlier runs cannot satisfy the wait.
            string marker = Path.Combine(Path.GetTempPath(), "ixnemex-played-" + Guid.NewGuid().ToString("N"));
            // The 2 s sleep keeps the game running while the window state is checked.
            RunningLauncher.WriteScript(MainExe, "touch \"" + marker + "\"; sleep 2");
            using (RunningLauncher launcher = new RunningLauncher())
            {
                launcher.WaitForText("No se pudo comprobar: ");
                launcher.Click("JUGAR");
                RunningLauncher.WaitFor(() => File.Exists(marker));
                // The game is still sleeping at this point, so the launcher must already be
                // minimised.
                Assert.Equal(FormWindowState.Minimized, launcher.Read(() => launcher.Form.WindowState));
                // The launcher closes by itself once the script exits.
                RunningLauncher.WaitFor(() => launcher.Closed);
            }
            File.Delete(marker);
        }

        [Fact]
        public void PlayWithoutMainExeSaysSoAndStartsNothing()
        {
            // Main.exe exists while the launcher starts and is deleted only afterwards, so its
            // absence is found when JUGAR is pressed.
            RunningLauncher.Write(MainExe, "");
            using (RunningLauncher launcher = new RunningLauncher())
            {
                launcher.WaitForText("No se pudo comprobar: ");
                File.Delete(MainExe);
                launcher.Click("JUGAR");
                Assert.Equal("No se encontró Main.exe", launcher.CloseDialog("IxneMex Launcher"));
                // The window stays Normal because nothing was started.
                Assert.Equal(FormWindowState.Normal, launcher.Read(() => launcher.Form.WindowState));
            }
        }
    }
}
