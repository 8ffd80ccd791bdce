/*
 * Each test publishes a temporary folder: Published writes the files, and StartPortal serves them
 * on the UpdateUrl port with a manifest that it hashes and signs when it starts. The launcher then
 * runs against that portal, and the test checks what lands in the install folder. A test can swap
 * the manifest bytes or the signing key during the run through portal.Publish. One test runs the
 * updater by itself on a plan it writes, and each test clears Data and Main.exe before and after.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;
using System.Windows.Forms;
using IxneMex.Launcher;
using IxneMex.Portal;
using Xunit;
using static IxneMex.Tests.RunningLauncher;

namespace IxneMex.Tests
{
    /// <summary>
    /// Update on open, Refusals, Repair and Self-update, against the stand-in portal.
    /// </summary>
    public sealed class UpdateTests : IDisposable
    {
        /// <summary>
        /// Used as a last-write time: a file the launcher leaves alone keeps it, and a rewritten
        /// file does not.
        /// </summary>
        private static readonly DateTime LongAgo = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public UpdateTests()
        {
            CleanInstallFolder();
        }

        public void Dispose()
        {
            CleanInstallFolder();
        }

        [Fact]
        public void FirstStartDownloadsEverythingAndTheNextDownloadsNothing()
        {
            using (StartPortal(Published("Data/a.bin", "uno", "Main.exe", "juego")))
            {
                using (RunningLauncher launcher = new RunningLauncher())
                {
                    launcher.WaitForText("Actualización terminada. Listo para jugar.");
                    // version.dat and the label both take the Version written into the manifest.
                    Assert.Equal("Versión local: " + UpdatePortal.Version, launcher.WaitForText("Versión local: "));
                    Assert.True(launcher.Read(() => Controls(launcher.Form).Single(c => c.Text == "JUGAR").Enabled));
                }
                Assert.Equal("uno", File.ReadAllText(Installed("Data/a.bin")));
                Assert.Equal(UpdatePortal.Version, File.ReadAllText(Installed("Data/Launcher/version.dat")));
                // The file's time is moved back. The next start must not touch the file, and that
                // is shown by the time still equalling LongAgo.
                File.SetLastWriteTimeUtc(Installed("Data/a.bin"), LongAgo);
                using (RunningLauncher launcher = new RunningLauncher())
                    launcher.WaitForText("Cliente actualizado. Listo para jugar.");
                Assert.Equal(LongAgo, File.GetLastWriteTimeUtc(Installed("Data/a.bin")));
            }
        }

        [Fact]
        public void ManifestSignedWithAnotherKeyIsRefused()
        {
            using (UpdatePortal portal = StartPortal(Published("Data/a.bin", "uno")))
            using (RSACryptoServiceProvider other = new RSACryptoServiceProvider(2048) { PersistKeyInCsp = false })
            {
                // The same manifest bytes are signed again with a fresh 2048-bit key, so the
                // signature no longer matches the key the launcher checks against.
                portal.Publish(portal.Manifest, other.ToXmlString(true));
                using (RunningLauncher launcher = new RunningLauncher())
                {
                    Assert.Equal("La firma RSA del manifiesto no es válida. Actualización cancelada.", launcher.CloseDialog("IxneMex - Firma inválida"));
                    launcher.WaitForText("SEGURIDAD: La firma RSA del manifiesto no es válida.");
                }
            }
            // Nothing was written at all, not even Data/Launcher, after the refusal.
            Assert.False(Directory.Exists(Installed("Data")));
        }

        [Fact]
        public void ManifestThatBreaksARuleIsRefusedAndRepairDownloadsNothingFromIt()
        {
            // The good entry matches Data/a.bin: "uno" is 3 bytes in UTF-8, and the hash is its
            // SHA-256.
            string hash = Sha256("uno"), good = Entry("Data/a.bin", 3, hash);
            // Each case pairs an entry with the expected refusal. "data\\\\A.BIN" becomes
            // data\A.BIN once the JSON is parsed, which repeats Data/a.bin apart from case and
            // separator. 10 GiB + 1 is 10737418241 bytes. "G" is not a hex digit.
            string[][] cases =
            {
                new[] { Entry("/Data/b.bin", 3, hash), "Ruta no permitida en el manifiesto: /Data/b.bin" },
                new[] { Entry("Data/../../b.bin", 3, hash), "Ruta no permitida en el manifiesto: Data/../../b.bin" },
                new[] { Entry("C:/Windows/b.bin", 3, hash), "Ruta no permitida en el manifiesto: C:/Windows/b.bin" },
                new[] { Entry("data\\\\A.BIN", 3, hash), "Ruta duplicada en el manifiesto: data\\A.BIN" },
                new[] { Entry("Data/b.bin", 10L * 1024 * 1024 * 1024 + 1, hash), "Tamaño no permitido: Data/b.bin" },
                new[] { Entry("Data/b.bin", 3, "G" + hash.Substring(1)), "SHA-256 inválido: Data/b.bin" },
            };
            // The real portal key is used, so each manifest's signature is valid and only the
            // broken rule can cause the refusal.
            string key = File.ReadAllText(Path.Combine(Root, "portal-key.xml"));
            using (UpdatePortal portal = StartPortal(Published("Data/a.bin", "uno", "Data/b.bin", "uno")))
            {
                // The first case is published before the launcher starts, so that launcher's
                // automatic check reads it.
                portal.Publish(Manifest(good, cases[0][0]), key);
                using (RunningLauncher launcher = new RunningLauncher())
                {
                    for (int i = 0; i < cases.Length; i++)
                    {
                        // The automatic check refuses the first manifest once; every REPARAR after it
                        // checks twice, once itself and once more before it would apply.
                        portal.Publish(Manifest(good, cases[i][0]), key);
                        if (i > 0) launcher.Click("REPARAR");
                        // The expected count after case i is 2i+1: case 0 waits for 1 message and
                        // case 2 waits for 5. The second condition ends the wait early if an
                        // update begins, so the assert below fails instead of timing out.
                        WaitFor(() => launcher.TimesShown("No se pudo comprobar: ") >= 2 * i + 1 || launcher.TimesShown("Preparando actualización") > 0);
                        Assert.Equal(0, launcher.TimesShown("Preparando actualización"));
                        Assert.Equal("No se pudo comprobar: " + cases[i][1], launcher.ShownTexts.Last(t => t.StartsWith("No se pudo comprobar: ")));
                    }
                }
            }
            // Even the valid entry for Data/a.bin is never downloaded from a refused manifest.
            Assert.False(File.Exists(Installed("Data/a.bin")));
        }

        [Fact]
        public void DownloadWithAnotherHashIsRefusedAndTheOldFileKept()
        {
            Write(Installed("Data/a.bin"), "viejo");
            string folder = Published("Data/a.bin", "nuevo");
            using (StartPortal(folder))
            {
                // The file changes after the portal has hashed it at start, so the manifest still
                // lists the hash of "nuevo" while "alterado" is served.
                File.WriteAllText(Path.Combine(folder, "Data/a.bin"), "alterado");
                using (RunningLauncher launcher = new RunningLauncher())
                {
                    Assert.Equal("Hash inválido para Data/a.bin", launcher.CloseDialog("IxneMex AutoUpdate"));
                    launcher.WaitForText("Error de actualización: Hash inválido para Data/a.bin");
                }
            }
            Assert.Equal("viejo", File.ReadAllText(Installed("Data/a.bin")));
            // The refused download leaves no temporary file behind next to the kept one.
            Assert.False(File.Exists(Installed("Data/a.bin.ixnemex-download")));
        }

        [Fact]
        public void RepairDownloadsEveryFileAgainAndRestoresADamagedOne()
        {
            using (StartPortal(Published("Data/a.bin", "uno", "Data/b.bin", "dos")))
            using (RunningLauncher launcher = new RunningLauncher())
            {
                launcher.WaitForText("Actualización terminada. Listo para jugar.");
                File.WriteAllText(Installed("Data/a.bin"), "mal");
                // a.bin is damaged while b.bin only gets an old time, so b.bin's new time below
                // shows that even an intact file is fetched again.
                File.SetLastWriteTimeUtc(Installed("Data/b.bin"), LongAgo);
                launcher.Click("REPARAR");
                // The first message came from the startup update, so a count of 2 means the repair
                // has finished.
                WaitFor(() => launcher.TimesShown("Actualización terminada. Listo para jugar.") == 2);
            }
            Assert.Equal("uno", File.ReadAllText(Installed("Data/a.bin")));
            Assert.NotEqual(LongAgo, File.GetLastWriteTimeUtc(Installed("Data/b.bin")));
        }

        [Fact]
        public void LauncherLeavesItsOwnFilesToTheUpdaterAndCloses()
        {
            string updater = Installed("IxneMexUpdater.exe"), aside = updater + ".aside";
            string arguments = Path.Combine(Path.GetTempPath(), "ixnemex-updater-" + Guid.NewGuid().ToString("N"));
            // The updater is moved aside so the first launcher finds none.
            File.Move(updater, aside);
            try
            {
                // Data/Assets/logo.png is the file the assertions below expect the launcher to
                // hand to the updater instead of writing it itself.
                using (StartPortal(Published("Data/Assets/logo.png", "logo")))
                {
                    using (RunningLauncher launcher = new RunningLauncher())
                    {
                        Assert.StartsWith("Falta IxneMexUpdater.exe.", launcher.CloseDialog("IxneMex AutoUpdate"));
                        launcher.WaitForText("Error de actualización: Falta IxneMexUpdater.exe.");
                    }
                    // A harmless updater that only notes its arguments, so nothing waits on the test host.
                    WriteScript(updater, "echo \"$@\" > \"" + arguments + "\"");
                    // The launcher closes itself after it starts the updater.
                    using (RunningLauncher launcher = new RunningLauncher())
                        WaitFor(() => launcher.Closed);
                }
                string planPath = Installed("Data/Launcher/update-plan.json");
                SelfUpdatePlan plan = new JavaScriptSerializer().Deserialize<SelfUpdatePlan>(File.ReadAllText(planPath));
                PendingReplacement replacement = plan.Replacements.Single();
                Assert.Equal(Installed("Data/Assets/logo.png"), replacement.DestinationPath);
                Assert.Equal(replacement.DestinationPath + ".ixnemex-download", replacement.TemporaryPath);
                Assert.Equal("logo", File.ReadAllText(replacement.TemporaryPath));
                // Compared without regard to case, since the plan may store the hash in another
                // case than Sha256 returns.
                Assert.Equal(Sha256("logo"), replacement.Sha256, StringComparer.OrdinalIgnoreCase);
                // The destination is still absent because only the updater may move the download
                // into place.
                Assert.False(File.Exists(replacement.DestinationPath));
                // The wait includes echo's final newline, so the file is read only after it has
                // been fully written.
                WaitFor(() => File.Exists(arguments) && File.ReadAllText(arguments).EndsWith("\n"));
                // The launcher runs inside the test process, so its id is the current process id,
                // followed by the plan path.
                Assert.Equal(Process.GetCurrentProcess().Id + " " + planPath, File.ReadAllText(arguments).Trim());
            }
            finally
            {
                // The real updater is put back even when an assertion fails, because later tests
                // run it.
                File.Delete(updater);
                File.Move(aside, updater);
                File.Delete(arguments);
            }
        }

        [Fact]
        public void UpdaterWaitsForTheLauncherPutsVerifiedFilesInPlaceAndStartsItAgain()
        {
            // logo.png's download holds "nuevo", which matches the plan's hash, but fondo.png's
            // holds "alterado", which does not.
            string folder = Published("logo.png", "viejo", "logo.png.ixnemex-download", "nuevo", "fondo.png", "viejo", "fondo.png.ixnemex-download", "alterado");
            string restarted = Path.Combine(folder, "restarted"), planPath = Path.Combine(folder, "update-plan.json");
            // The script leaves a file behind, which shows that the updater started the launcher
            // again.
            WriteScript(Path.Combine(folder, "launcher.sh"), "touch \"" + restarted + "\"");
            SelfUpdatePlan plan = new SelfUpdatePlan
            {
                LauncherPath = Path.Combine(folder, "launcher.sh"),
                Replacements = new[] { "logo.png", "fondo.png" }.Select(name => new PendingReplacement { DestinationPath = Path.Combine(folder, name), TemporaryPath = Path.Combine(folder, name + ".ixnemex-download"), Sha256 = Sha256("nuevo").ToLowerInvariant() }).ToList(),
            };
            // The plan's hashes are lowercase, yet logo.png is replaced below, so the updater
            // accepts them in that case.
            File.WriteAllText(planPath, new JavaScriptSerializer().Serialize(plan));
            using (Process launcher = Process.Start("sleep", "2"))
            using (Process updater = Process.Start(new ProcessStartInfo(Installed("IxneMexUpdater.exe"), launcher.Id + " \"" + planPath + "\"") { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(updater.WaitForExit(30000), "the updater did not finish");
                    Assert.True(launcher.HasExited, "the updater did not wait for the launcher");
                }
                finally
                {
                    // A hung updater is killed so that it does not outlive the test.
                    if (!updater.HasExited) updater.Kill();
                }
            }
            // The restart may finish after the updater exits, so the file is polled for.
            WaitFor(() => File.Exists(restarted));
            Assert.Equal("nuevo", File.ReadAllText(Path.Combine(folder, "logo.png")));
            // fondo.png keeps its old content because its download failed the hash check.
            Assert.Equal("viejo", File.ReadAllText(Path.Combine(folder, "fondo.png")));
            // Both downloads and the plan are removed, including the refused download.
            Assert.Empty(Directory.GetFiles(folder, "*.ixnemex-download"));
            Assert.False(File.Exists(planPath));
        }

        private static string Entry(string path, long size, string sha256)
        {
            // The text is joined without escaping, so a backslash pair in the C# literal arrives
            // in the JSON as one escaped backslash.
            return "{\"Path\":\"" + path + "\",\"Size\":" + size + ",\"Sha256\":\"" + sha256 + "\"}";
        }

        private static byte[] Manifest(params string[] entries)
        {
            // The bytes have no GeneratedAt field and are signed exactly as built when passed to
            // Publish.
            return Encoding.UTF8.GetBytes("{\"Version\":\"9.9.9\",\"Files\":[" + String.Join(",", entries) + "]}");
        }
    }
}
