/*
 * Shows a fixed-size dialog with a 0–100 volume slider and a sound check box, which LoadSettings
 * fills at the end of the constructor once every control exists. GUARDAR writes both values
 * through SaveSettings and then closes the dialog with OK. CANCELAR closes with Cancel and writes
 * nothing, so the file keeps its last saved pair.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace IxneMex.Launcher {
/// <summary>
/// Audio options kept in Data/Launcher/audio.dat: the volume (0–100) on the first line and the sound
/// switch (1 or 0) on the second. The launcher itself plays nothing; it only keeps the choice.
/// </summary>
internal sealed class AudioOptionsForm : Form {
    private readonly TrackBar volume = new TrackBar();
    private readonly Label volumeValue = new Label();
    private readonly CheckBox sound = new CheckBox();

    public AudioOptionsForm() {
        Text="Opciones de audio"; ClientSize=new Size(320,170); FormBorderStyle=FormBorderStyle.FixedToolWindow; StartPosition=FormStartPosition.CenterParent;
        MaximizeBox=false; MinimizeBox=false; ShowInTaskbar=false; BackColor=Color.FromArgb(12,7,7); ForeColor=Color.Gainsboro; Font=new Font("Segoe UI",9F);
        Controls.Add(new Label { Text="Volumen", Left=20, Top=18, Width=80, Height=20 });
        volume.SetBounds(20,40,230,45); volume.Minimum=0; volume.Maximum=100; volume.TickFrequency=10; volume.ValueChanged+=(s,e)=>volumeValue.Text=volume.Value+"%"; Controls.Add(volume);
        volumeValue.SetBounds(255,45,50,20); volumeValue.ForeColor=Color.Gold; Controls.Add(volumeValue);
        sound.SetBounds(20,90,200,24); sound.Text="Sonido activado"; sound.FlatStyle=FlatStyle.Flat; Controls.Add(sound);
        Button save=AddButton("GUARDAR",80,Color.FromArgb(125,7,3)); save.Click+=(s,e)=>{SaveSettings();DialogResult=DialogResult.OK;}; AcceptButton=save;
        Button cancel=AddButton("CANCELAR",200,Color.FromArgb(35,35,38)); cancel.DialogResult=DialogResult.Cancel; CancelButton=cancel;
        LoadSettings();
    }

    private Button AddButton(string text,int left,Color color) {
        Button b=new Button{Text=text,Left=left,Top=128,Width=100,Height=29,FlatStyle=FlatStyle.Flat,BackColor=color,ForeColor=Color.White,Cursor=Cursors.Hand};
        b.FlatAppearance.BorderColor=Color.OrangeRed; Controls.Add(b); return b;
    }
    /// <summary>
    /// Without the file the volume is 100 and the sound is on.
    /// </summary>
    private void LoadSettings() {
        string p=LauncherForm.FullPath(LauncherConfiguration.AudioSettingsFile); string[] lines=File.Exists(p)?File.ReadAllLines(p):new string[0]; int value;
        // The parsed volume is clamped because TrackBar.Value throws outside Minimum..Maximum:
        // "150" gives 100, "-5" gives 0, and a missing or unparsable line gives 100. The label is
        // also set here because ValueChanged does not fire when the value stays the same, such as
        // a saved 0 on the slider's starting 0.
        volume.Value=lines.Length>0 && int.TryParse(lines[0],out value)?Math.Max(0,Math.Min(100,value)):100; volumeValue.Text=volume.Value+"%";
        // Only a second line that is exactly "0" after trimming turns the sound off; a missing
        // line or any other text, such as "no", leaves it on.
        sound.Checked=lines.Length<2 || lines[1].Trim()!="0";
    }
    /// <summary>
    /// The folder is created first because WriteAllLines needs it to exist; volume 40 with sound
    /// off is written as the lines "40" and "0".
    /// </summary>
    private void SaveSettings() { string p=LauncherForm.FullPath(LauncherConfiguration.AudioSettingsFile); Directory.CreateDirectory(Path.GetDirectoryName(p)); File.WriteAllLines(p,new[]{volume.Value.ToString(),sound.Checked?"1":"0"}); }
}
}
