// Stand-in for the game's Main.exe, a program that can't be had here: a small window that says what it
// is and ends the "game" when it is closed, so the launcher's JUGAR can be tried.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxneMex.Game
{
    internal static class Game
    {
        [STAThread]
        private static void Main()
        {
            Form window = new Form { Text = "IxneMex (juego de prueba)", ClientSize = new Size(420, 120), StartPosition = FormStartPosition.CenterScreen, BackColor = Color.FromArgb(12, 7, 7) };
            window.Controls.Add(new Label { Text = "Este Main.exe sustituye al juego IxneMex.\nCierra esta ventana para terminar la partida.", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.Gainsboro });
            Application.Run(window);
        }
    }
}
