/*
 * Runs a borderless launcher window that keeps the game folder in step with a signed remote
 * manifest and then starts the game. When the window is shown, CheckForUpdatesAsync downloads the
 * manifest and its signature, then verifies and validates the manifest. It compares each listed
 * file with the local copy by existence, size and SHA-256. ApplyUpdatesAsync downloads the
 * differing files under temporary names, checks their hashes and swaps them in. Files picked out
 * by RequiresExternalReplacement are queued instead and handed to an external updater through a
 * JSON plan, after which the launcher closes. The manifest, forceRepair and the button states are
 * shared between these steps, and ApplyUpdatesAsync runs a check itself when no manifest is held.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;
using System.Windows.Forms;

namespace IxneMex.Launcher {
public sealed class LauncherForm : Form {
    /// <summary>
    /// Shared by the manifest, signature and file requests and disposed together with the form.
    /// </summary>
    private readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromMinutes(15) };
    private readonly Label status = new Label();
    private readonly Label percent = new Label();
    private readonly Label localVersion = new Label();
    private readonly ProgressBar progress = new ProgressBar();
    private readonly Button play = new Button();
    private readonly Button update = new Button();
    private readonly Button repair = new Button();
    /// <summary>
    /// Verified temporary files that RequiresExternalReplacement keeps from being moved into place.
    /// DownloadFileAsync fills the list during one ApplyUpdatesAsync pass, the list is cleared at
    /// the start of each pass, and it is serialized into the updater's plan.
    /// </summary>
    private readonly List<PendingReplacement> delayedReplacements = new List<PendingReplacement>();
    /// <summary>
    /// Last manifest that passed the signature check and validation; any failed check sets it to
    /// null, so ApplyUpdatesAsync checks again before using it.
    /// </summary>
    private UpdateManifest manifest;
    /// <summary>
    /// Set by the repair button so every listed file is downloaded again whatever its size or hash;
    /// cleared only after a full apply succeeds.
    /// </summary>
    private bool forceRepair;
    /// <summary>
    /// Cursor position inside the pressed control at mouse-down; DragWindow moves the borderless
    /// window by the cursor's travel from it.
    /// </summary>
    private Point dragOrigin;

    public LauncherForm() {
        Text="IxneMex Launcher"; ClientSize=new Size(952,536); FormBorderStyle=FormBorderStyle.None;
        StartPosition=FormStartPosition.CenterScreen; MaximizeBox=false; BackgroundImageLayout=ImageLayout.Stretch; DoubleBuffered=true;
        LoadBackground(); BuildInterface();
        MouseDown += BeginDrag; MouseMove += DragWindow;
        // The update starts only once the window is visible, so its status text and progress can
        // be seen while it runs.
        Shown += async (s,e)=>await RunAutomaticUpdateAsync();
        Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath);
    }

    /// <summary>
    /// Sets a dark back colour first, so a missing or unreadable image still leaves a coloured
    /// window. Image.FromFile reports bad image data as OutOfMemoryException, hence that catch.
    /// </summary>
    private void LoadBackground() {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Assets", "fondo.png");
        BackColor = Color.FromArgb(12,7,7);
        if (!File.Exists(path)) return;
        try {
            using (Image loaded = Image.FromFile(path)) {
                // The copy into a new Bitmap frees the file lock that Image.FromFile keeps.
                BackgroundImage = new Bitmap(loaded);
            }
        } catch (ArgumentException) { BackgroundImage = null; } catch (OutOfMemoryException) { BackgroundImage = null; }
    }

    private void BuildInterface() {
        Panel center = new Panel { Left=0, Top=360, Width=952, Height=176, BackColor=Color.Transparent };
        Controls.Add(center);
        AddLogo();
        AddWindowButton("×", 912, Color.DarkRed, (s,e)=>Close());
        AddWindowButton("—", 876, Color.FromArgb(35,35,38), (s,e)=>WindowState=FormWindowState.Minimized);
        AddLinkButton("WEB", 830, 112, LauncherConfiguration.WebsiteUrl);
        AddLinkButton("DISCORD", 830, 170, LauncherConfiguration.DiscordUrl);
        AddLinkButton("RANKING", 830, 228, LauncherConfiguration.RankingUrl);
        AddLinkButton("WHATSAPP", 830, 286, LauncherConfiguration.WhatsAppUrl);
        // Shows the text of the local version file, or 0.0.0 when the file does not exist, until
        // WriteLocalVersion replaces it.
        localVersion.SetBounds(45,128,235,24); StyleLabel(localVersion, 9F, Color.Gainsboro); localVersion.Text="Versión local: " + ReadLocalVersion(); center.Controls.Add(localVersion);
        status.SetBounds(285,145,430,25); StyleLabel(status, 9F, Color.Gainsboro); status.Text="Buscando actualizaciones..."; center.Controls.Add(status);
        percent.SetBounds(660,125,55,22); StyleLabel(percent, 10F, Color.Gold); percent.Text="0%"; center.Controls.Add(percent);
        progress.SetBounds(285,126,365,14); progress.Style=ProgressBarStyle.Continuous; center.Controls.Add(progress);
        repair.SetBounds(823,91,115,29); StyleAction(repair, "REPARAR", Color.FromArgb(70,35,10));
        // Repair marks every manifest file as pending for the check, then the apply downloads them
        // all.
        repair.Click += async (s,e)=>{forceRepair=true;await CheckForUpdatesAsync();await ApplyUpdatesAsync();}; center.Controls.Add(repair);
        Button audio = new Button();
        audio.SetBounds(823,126,115,29); StyleAction(audio, "OPCIONES", Color.FromArgb(35,35,38));
        audio.Click += (s,e)=>{using(AudioOptionsForm options=new AudioOptionsForm()){options.ShowDialog(this);}}; center.Controls.Add(audio);
        play.SetBounds(823,31,115,54); StyleAction(play, "JUGAR", Color.FromArgb(125,7,3));
        play.Font=new Font("Georgia",17F,FontStyle.Bold); play.Enabled=false; play.Click+=PlayClick; center.Controls.Add(play);
        Label credit = new Label { Text="© 2026 IxneMex", AutoSize=true, ForeColor=Color.Silver, BackColor=Color.Transparent, Left=45, Top=510 };
        Controls.Add(credit); credit.BringToFront();
    }

    private async Task RunAutomaticUpdateAsync() {
        await CheckForUpdatesAsync();
        // update.Enabled is true here only when the check found pending files, so a client that is
        // already current skips the apply.
        if (manifest != null && update.Enabled) await ApplyUpdatesAsync();
    }

    private void AddLogo() {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"Data","Assets","logo.png");
        if (!File.Exists(path)) return;
        PictureBox logo = new PictureBox { Left=54, Top=8, Width=190, Height=70, SizeMode=PictureBoxSizeMode.Zoom, BackColor=Color.Transparent, Image=Image.FromFile(path) };
        Controls.Add(logo); logo.MouseDown += BeginDrag; logo.MouseMove += DragWindow;
    }

    private void AddWindowButton(string text,int left,Color color,EventHandler click) {
        Button b=new Button{Text=text,Left=left,Top=7,Width=30,Height=28,FlatStyle=FlatStyle.Flat,BackColor=color,ForeColor=Color.White}; b.FlatAppearance.BorderSize=0; b.Click+=click; Controls.Add(b); b.BringToFront();
    }
    private void AddLinkButton(string text,int left,int top,string url) {
        Button b=new Button{Text=text,Left=left,Top=top,Width=115,Height=39,FlatStyle=FlatStyle.Flat,BackColor=Color.FromArgb(170,8,5,5),ForeColor=Color.Goldenrod,Font=new Font("Georgia",9F,FontStyle.Bold),Cursor=Cursors.Hand};
        b.FlatAppearance.BorderColor=Color.FromArgb(220,75,20); b.Click+=(s,e)=>OpenUrl(url); Controls.Add(b); b.BringToFront();
    }
    private static void StyleAction(Button button,string text,Color color) {
        button.Text=text; button.FlatStyle=FlatStyle.Flat; button.FlatAppearance.BorderColor=Color.OrangeRed; button.FlatAppearance.BorderSize=1;
        button.BackColor=color; button.ForeColor=Color.White; button.Cursor=Cursors.Hand;
    }
    private static void StyleLabel(Label label,float size,Color color) { label.ForeColor=color; label.BackColor=Color.Transparent; label.Font=new Font("Segoe UI",size); }

    /// <summary>
    /// Decides whether an update is needed and sets the buttons. With nothing pending, play depends
    /// on the main executable existing and the manifest version is stored; with files pending,
    /// update is enabled and play disabled. On a network or format error play still follows the
    /// executable's presence, so the game can start without the server.
    /// </summary>
    private async Task CheckForUpdatesAsync() {
        SetBusy(true,"Descargando manifiesto...");
        try {
            byte[] manifestBytes = await http.GetByteArrayAsync(LauncherConfiguration.ManifestUrl);
            string signature = await http.GetStringAsync(LauncherConfiguration.ManifestSignatureUrl);
            // The signature is checked over the raw downloaded bytes before any decoding, so a
            // manifest that fails verification is never parsed; both catch paths below clear the
            // manifest, so no update can run from one that was refused.
            ManifestSignatureVerifier.Verify(manifestBytes,signature);
            // The strict decoder throws on invalid UTF-8 instead of substituting characters, and
            // that error lands in the general catch.
            string json = new UTF8Encoding(false,true).GetString(manifestBytes);
            manifest = new JavaScriptSerializer().Deserialize<UpdateManifest>(json);
            if(manifest == null || manifest.Files == null) throw new InvalidDataException("El manifiesto no tiene el formato esperado.");
            ValidateManifest(manifest);
            // With forceRepair set, every present file counts as pending without being hashed.
            List<ManifestFile> pending = await GetPendingFilesAsync(manifest.Files, forceRepair);
            if(pending.Count == 0) {
                status.Text="Cliente actualizado. Listo para jugar."; percent.Text="100%"; progress.Value=100;
                play.Enabled=File.Exists(FullPath(LauncherConfiguration.MainExecutable)); update.Enabled=false;
                WriteLocalVersion(manifest.Version);
            } else {
                status.Text=string.Format("Actualización disponible: {0} archivo(s).",pending.Count);
                progress.Value=0; percent.Text="0%"; update.Enabled=true; play.Enabled=false;
            }
        } catch(CryptographicException ex) {
            manifest=null; status.Text="SEGURIDAD: " + ex.Message; play.Enabled=false;
            MessageBox.Show(ex.Message,"IxneMex - Firma inválida",MessageBoxButtons.OK,MessageBoxIcon.Error);
        } catch(Exception ex) { manifest=null; status.Text="No se pudo comprobar: " + ex.Message; play.Enabled=File.Exists(FullPath(LauncherConfiguration.MainExecutable)); }
        finally { SetBusy(false,null); }
    }

    /// <summary>
    /// Any failed download or hash check throws out of the loop, skips the version write and leaves
    /// forceRepair set. Files already moved into place stay where they are.
    /// </summary>
    private async Task ApplyUpdatesAsync() {
        if(manifest == null) { await CheckForUpdatesAsync(); if(manifest == null) return; }
        SetBusy(true,"Preparando actualización..."); play.Enabled=false;
        try {
            delayedReplacements.Clear();
            // Pending files are worked out again rather than reused from the check, so files that
            // changed since then are judged afresh.
            List<ManifestFile> pending = await GetPendingFilesAsync(manifest.Files, forceRepair);
            // Progress counts bytes across all pending files. With files of 40 and 60 bytes, 30
            // bytes into the second file shows (40+30)*100/100 = 70%.
            long total=pending.Sum(x=>x.Size), completed=0;
            foreach(ManifestFile file in pending) {
                status.Text="Descargando: " + file.Path;
                await DownloadFileAsync(file,completed,total); completed += file.Size;
            }
            // The version is written before the external updater starts, so it is recorded while
            // deferred files still sit under their temporary names.
            WriteLocalVersion(manifest.Version); forceRepair=false;
            if(delayedReplacements.Count > 0) {
                StartExternalUpdater();
            } else {
                progress.Value=100; percent.Text="100%"; status.Text="Actualización terminada. Listo para jugar.";
                play.Enabled=File.Exists(FullPath(LauncherConfiguration.MainExecutable)); update.Enabled=false;
            }
        } catch(Exception ex) {
            status.Text="Error de actualización: " + ex.Message;
            MessageBox.Show(ex.Message,"IxneMex AutoUpdate",MessageBoxButtons.OK,MessageBoxIcon.Error);
        } finally { SetBusy(false,null); }
    }

    /// <summary>
    /// A file is pending when it is missing, when all is true, when its length differs from the
    /// manifest size, or when its SHA-256 differs (ignoring hex case). The hash is only read when
    /// the size already matches, so files whose size differs are never read in full.
    /// </summary>
    private async Task<List<ManifestFile>> GetPendingFilesAsync(IEnumerable<ManifestFile> files, bool all) {
        List<ManifestFile> result = new List<ManifestFile>();
        foreach(ManifestFile file in files) {
            string local = FullPath(file.Path);
            if(!File.Exists(local)) { result.Add(file); continue; }
            bool needed = all || new FileInfo(local).Length != file.Size;
            if(!needed) needed = !string.Equals(await HashUtility.Sha256Async(local),file.Sha256,StringComparison.OrdinalIgnoreCase);
            if(needed) result.Add(file);
        }
        return result;
    }

    /// <summary>
    /// Streams into a sibling file named after the destination plus .ixnemex-download, so a partial
    /// or bad download never overwrites the live file. The finished temporary file is hashed before
    /// it is moved in or queued.
    /// </summary>
    private async Task DownloadFileAsync(ManifestFile file,long alreadyCompleted,long total) {
        string destination=FullPath(file.Path);
        string directory=Path.GetDirectoryName(destination);
        if(!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        string temporary=destination + ".ixnemex-download";
        // Backslashes become slashes in the URL: the manifest path Data\Maps\a.map is fetched from
        // FilesBaseUrl, minus its trailing slash, plus /Data/Maps/a.map.
        string url=LauncherConfiguration.FilesBaseUrl.TrimEnd('/') + "/" + file.Path.Replace('\\','/');
        // ResponseHeadersRead returns as soon as the headers arrive, so the body is copied in 80
        // KiB chunks with progress updates instead of being buffered whole.
        using(HttpResponseMessage response=await http.GetAsync(url,HttpCompletionOption.ResponseHeadersRead)) {
            response.EnsureSuccessStatusCode();
            using(Stream input=await response.Content.ReadAsStreamAsync())
            using(FileStream output=new FileStream(temporary,FileMode.Create,FileAccess.Write,FileShare.None)) {
                byte[] buffer=new byte[81920]; int read; long current=0;
                while((read=await input.ReadAsync(buffer,0,buffer.Length))>0) {
                    await output.WriteAsync(buffer,0,read); current += read; UpdateProgress(alreadyCompleted+current,total);
                }
            }
        }
        if(!string.Equals(await HashUtility.Sha256Async(temporary),file.Sha256,StringComparison.OrdinalIgnoreCase)) {
            // The rejected temporary file is removed, and the exception stops the remaining
            // downloads in ApplyUpdatesAsync.
            File.Delete(temporary);
            throw new InvalidDataException("Hash inválido para " + file.Path);
        }
        if(RequiresExternalReplacement(destination)) {
            delayedReplacements.Add(new PendingReplacement { TemporaryPath = temporary, DestinationPath = destination, Sha256 = file.Sha256 });
        } else {
            ReplaceFile(temporary,destination);
        }
    }

    /// <summary>
    /// Deletes first because File.Move throws when the destination already exists.
    /// </summary>
    private static void ReplaceFile(string temporary,string destination) {
        if(File.Exists(destination)) File.Delete(destination);
        File.Move(temporary,destination);
    }

    /// <summary>
    /// Defers the running launcher executable and the two asset images at the listed relative
    /// paths. destination comes from FullPath, so it starts with root, and the text after root is
    /// the relative path, normalised to forward slashes for the comparison.
    /// </summary>
    private static bool RequiresExternalReplacement(string destination) {
        if(string.Equals(Path.GetFullPath(destination),Path.GetFullPath(Application.ExecutablePath),StringComparison.OrdinalIgnoreCase)) return true;
        string root=Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory);
        string relative=destination.Substring(root.Length).TrimStart(Path.DirectorySeparatorChar,Path.AltDirectorySeparatorChar).Replace('\\','/');
        return string.Equals(relative,"Data/Assets/fondo.png",StringComparison.OrdinalIgnoreCase) ||
               string.Equals(relative,"Data/Assets/logo.png",StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Throws when the updater is missing, which ApplyUpdatesAsync reports as an update error. The
    /// plan holds the launcher's full path and the queued replacements as UTF-8 JSON without a
    /// byte-order mark. The updater gets this process's id and the quoted plan path as its
    /// arguments.
    /// </summary>
    private void StartExternalUpdater() {
        string updater=FullPath(LauncherConfiguration.UpdaterExecutable);
        if(!File.Exists(updater)) throw new FileNotFoundException("Falta IxneMexUpdater.exe. Instálalo una sola vez junto al launcher.",updater);
        string planPath=FullPath(LauncherConfiguration.UpdatePlanFile);
        string directory=Path.GetDirectoryName(planPath);
        if(!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
        SelfUpdatePlan plan=new SelfUpdatePlan { LauncherPath=Path.GetFullPath(Application.ExecutablePath), Replacements=delayedReplacements };
        File.WriteAllText(planPath,new JavaScriptSerializer().Serialize(plan),new UTF8Encoding(false));
        status.Text="Reiniciando para completar la actualización...";
        ProcessStartInfo info=new ProcessStartInfo {
            FileName=updater,Arguments=Process.GetCurrentProcess().Id + " \"" + planPath + "\"",
            WorkingDirectory=AppDomain.CurrentDomain.BaseDirectory,UseShellExecute=true
        };
        // Close is posted with BeginInvoke, so it runs after the current handler returns rather
        // than inside it.
        Process.Start(info); BeginInvoke(new Action(Close));
    }

    /// <summary>
    /// The value is capped at 100 and is 0 when total is zero or less: 30 of 120 bytes gives
    /// 30*100/120 = 25.
    /// </summary>
    private void UpdateProgress(long current,long total) { int value=total<=0?0:(int)Math.Min(100,current*100/total); progress.Value=value; percent.Text=value.ToString()+"%"; }

    /// <summary>
    /// Minimizes the launcher while the game runs and closes it when the game process exits; on a
    /// failed start the window is restored and the error is shown.
    /// </summary>
    private void PlayClick(object sender,EventArgs e) {
        string executable=FullPath(LauncherConfiguration.MainExecutable);
        if(!File.Exists(executable)) { MessageBox.Show("No se encontró "+LauncherConfiguration.MainExecutable,"IxneMex Launcher",MessageBoxButtons.OK,MessageBoxIcon.Error); return; }
        try {
            WindowState=FormWindowState.Minimized;
            ProcessStartInfo info=new ProcessStartInfo {
                FileName=executable,WorkingDirectory=AppDomain.CurrentDomain.BaseDirectory,UseShellExecute=true
            };
            Process process=Process.Start(info);
            if(process == null) {
                WindowState=FormWindowState.Normal;
                MessageBox.Show("No se pudo iniciar "+LauncherConfiguration.MainExecutable+".");
                return;
            }
            process.EnableRaisingEvents=true;
            // Exited is raised off the UI thread, so Close is marshalled with BeginInvoke, and
            // only while the form still has a live handle.
            process.Exited+=delegate {
                if(!IsDisposed && IsHandleCreated) BeginInvoke(new Action(Close));
            };
        } catch(Exception ex) {
            WindowState=FormWindowState.Normal;
            MessageBox.Show("No se pudo iniciar el juego:\n\n"+ex.Message,"IxneMex Launcher",MessageBoxButtons.OK,MessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// This can only clear update, never set it. CheckForUpdatesAsync sets it true before the
    /// finally call, and it keeps that value because busy is false there. Repair is disabled while
    /// busy so it cannot start a second run during one.
    /// </summary>
    private void SetBusy(bool busy,string message) { update.Enabled = !busy && update.Enabled; repair.Enabled=!busy; if(!string.IsNullOrEmpty(message)) status.Text=message; UseWaitCursor=busy; }
    private string ReadLocalVersion() { string p=FullPath(LauncherConfiguration.LocalVersionFile); return File.Exists(p)?File.ReadAllText(p).Trim():"0.0.0"; }
    private void WriteLocalVersion(string version) { if(string.IsNullOrWhiteSpace(version)) return; string p=FullPath(LauncherConfiguration.LocalVersionFile); Directory.CreateDirectory(Path.GetDirectoryName(p)); File.WriteAllText(p,version); localVersion.Text="Versión local: "+version; }
    /// <summary>
    /// Resolves a manifest or settings path under the launcher folder, so Data/Launcher/version.dat
    /// becomes root\Data\Launcher\version.dat. A path whose full form falls outside root, such as
    /// ../x, throws InvalidDataException.
    /// </summary>
    internal static string FullPath(string relative) { string root=Path.GetFullPath(AppDomain.CurrentDomain.BaseDirectory); string full=Path.GetFullPath(Path.Combine(root,relative.Replace('/',Path.DirectorySeparatorChar))); if(!full.StartsWith(root,StringComparison.OrdinalIgnoreCase)) throw new InvalidDataException("Ruta no permitida: " + relative); return full; }
    /// <summary>
    /// Rejects the whole manifest at the first bad entry. That is more than 50,000 files, a null or
    /// blank path, or a path that starts with /, contains a colon or has a .. segment. A duplicate
    /// path also counts, as does a size below 0 or above 10 GiB (10,737,418,240 bytes), or a hash
    /// that is not 64 hex digits.
    /// </summary>
    private static void ValidateManifest(UpdateManifest value) {
        if(value.Files.Count > 50000) throw new InvalidDataException("El manifiesto excede el límite de archivos.");
        // Paths are compared after backslash normalisation and ignoring case, so Data\a.txt and
        // data/A.txt count as duplicates.
        HashSet<string> paths=new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach(ManifestFile file in value.Files) {
            if(file==null || string.IsNullOrWhiteSpace(file.Path)) throw new InvalidDataException("El manifiesto contiene una ruta vacía.");
            string normalized=file.Path.Replace('\\','/');
            if(normalized.StartsWith("/") || normalized.Contains(":") || normalized.Split('/').Any(x => x == "..")) throw new InvalidDataException("Ruta no permitida en el manifiesto: " + file.Path);
            if(!paths.Add(normalized)) throw new InvalidDataException("Ruta duplicada en el manifiesto: " + file.Path);
            if(file.Size < 0 || file.Size > 10L*1024*1024*1024) throw new InvalidDataException("Tamaño no permitido: " + file.Path);
            if(string.IsNullOrWhiteSpace(file.Sha256) || file.Sha256.Length != 64 || file.Sha256.Any(c => !Uri.IsHexDigit(c))) throw new InvalidDataException("SHA-256 inválido: " + file.Path);
        }
    }
    /// <summary>
    /// Hands the address to the shell's default handler; a failure only shows a message.
    /// </summary>
    private static void OpenUrl(string url) { try { Process.Start(new ProcessStartInfo { FileName=url, UseShellExecute=true }); } catch(Exception ex) { MessageBox.Show(ex.Message,"No se pudo abrir el enlace"); } }
    /// <summary>
    /// Attached to both the form and the logo; e.X and e.Y are relative to the control under the
    /// cursor, so the offset stays consistent within one drag.
    /// </summary>
    private void BeginDrag(object sender,MouseEventArgs e) { if(e.Button==MouseButtons.Left) dragOrigin=new Point(e.X,e.Y); }
    private void DragWindow(object sender,MouseEventArgs e) { if(e.Button==MouseButtons.Left) Location=new Point(Location.X+e.X-dragOrigin.X,Location.Y+e.Y-dragOrigin.Y); }
    /// <summary>
    /// The background is the Bitmap copy made in LoadBackground and belongs to the form, so it is
    /// disposed here with the HTTP client.
    /// </summary>
    protected override void Dispose(bool disposing) { if(disposing) { http.Dispose(); BackgroundImage?.Dispose(); } base.Dispose(disposing); }

    private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LauncherForm));
            this.SuspendLayout();
            // LauncherForm
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "LauncherForm";
            this.ResumeLayout(false);

        }
}
}
