using System;
using System.Windows.Forms;
namespace BootStick
{
    /// <summary>
    /// Start des Programms.
    /// </summary>
    public static partial class Module1
    {
        /// <summary>
        /// Lädt die Texte und zeigt das Hauptfenster über einem <see cref="Process" />.
        /// </summary>
        /// <param name="args">Die Argumente der Befehlszeile.</param>
        [STAThread]
        public static int Main(string[] args)
        {
            Res.init();
            Process process = new Process();
            Application.EnableVisualStyles();
            Application.Run(new frmBootStick(process));
            return 0;
        }
        /// <summary>
        /// Schreibt den Fortschritt auf die Konsole.
        /// </summary>
        /// <param name="percent">Fortschritt von 0 bis 1.</param>
        /// <param name="info">Der aktuelle Schritt.</param>
        public static void progress_cb(double percent, string info)
        {
            Console.WriteLine("{0,3:0}% {1}", percent * 100, info);
        }
    }
}
