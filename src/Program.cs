/*
 * Runs LauncherForm with visual styles on an STA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace IxneMex.Launcher {
internal static class Program {
    [STAThread]
    private static void Main() { Application.EnableVisualStyles(); Application.Run(new LauncherForm()); }
}
}
