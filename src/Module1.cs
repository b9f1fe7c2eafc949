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
        /// Lädt die Texte und zeigt das Hauptfenster über einem <see cref="Process" />,
        /// den die Befehlszeile einstellt: ein Laufwerksbuchstabe wie "F:" wählt den Stick,
        /// "/noformat", "/nobackup" und "/nofdos" lassen den Schritt aus, "/copy:Ordner"
        /// kopiert den Ordner auf den Stick.
        /// </summary>
        /// <param name="args">Die Argumente der Befehlszeile.</param>
        /// <returns>0, oder 1 für einen Buchstaben ohne Stick.</returns>
        [STAThread]
        public static int Main(string[] args)
        {
            Res.init();
            Process process = new Process();
            sbyte letter = 0;
            foreach(string arg in args)
            {
                string option = arg.ToLowerInvariant();
                if(option == "/noformat")
                {
                    process.format = false;
                }
                else if(option == "/nobackup")
                {
                    process.backup = false;
                }
                else if(option == "/nofdos")
                {
                    process.fdos = false;
                }
                else if(option.StartsWith("/copy:"))
                {
                    process.add_copy_directory(arg.Substring(6));
                }
                else if(arg.Length == 2 && arg[1] == ':')
                {
                    letter = (sbyte)Char.ToUpperInvariant(arg[0]);
                }
            }
            Application.EnableVisualStyles();
            frmBootStick form = new frmBootStick(process);
            try
            {
                form.select_letter(letter);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, Res.get("UI_TITLE"));
                return 1;
            }
            Application.Run(form);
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
