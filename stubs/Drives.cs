// Platzhalter (stand-in) für die USB-Sticks, die Windows sieht: sie stehen in einer
// Textdatei, die der WMI-Platzhalter (Management.cs) und die Datenträgerschicht
// von Module1 (Module1.cs) lesen.
using System;
using System.Collections.Generic;
using System.IO;
namespace BootStick
{
    /// <summary>
    /// Die Laufwerke aus der Datei in der Umgebungsvariable BOOTSTICK_DRIVES, eines je Zeile,
    /// Felder durch "|" getrennt: Geräte-ID, Modell, Größe in Byte, PnP-ID, Laufwerksbuchstabe.
    /// Der Datenträger eines Laufwerks ist das Verzeichnis "X:\" im Arbeitsverzeichnis.
    /// </summary>
    public static class StandInDrives
    {
        /// <summary>
        /// Liest alle Laufwerke; ohne Datei gibt es keine.
        /// </summary>
        /// <returns>Die Felder je Laufwerk.</returns>
        public static List<string[]> read()
        {
            List<string[]> drives = new List<string[]>();
            string file = Environment.GetEnvironmentVariable("BOOTSTICK_DRIVES");
            if(String.IsNullOrEmpty(file))
            {
                return drives;
            }
            foreach(string line in File.ReadAllLines(file))
            {
                if(line.Trim().Length != 0)
                {
                    drives.Add(line.Split('|'));
                }
            }
            return drives;
        }
        /// <summary>
        /// Sucht das Laufwerk mit der Geräte-ID <paramref name="deviceID" />.
        /// </summary>
        /// <returns>Die Felder des Laufwerks, sonst <code>null</code>.</returns>
        public static string[] find(string deviceID)
        {
            foreach(string[] drive in read())
            {
                if(drive[0] == deviceID)
                {
                    return drive;
                }
            }
            return null;
        }
        /// <summary>
        /// Gibt das Verzeichnis des Datenträgers mit dem Buchstaben <paramref name="letter" /> zurück.
        /// </summary>
        public static string volume(char letter)
        {
            return letter + ":\\";
        }
    }
}
