using System;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BootStick.Tests
{
    /// <summary>
    /// Ein leeres Arbeitsverzeichnis mit einer Datei der Platzhalter-Laufwerke F und G;
    /// nur F hat einen Datenträger, mit readme.txt und docs/note.txt.
    /// </summary>
    public class Scratch : IDisposable
    {
        public readonly string dir;
        private readonly string previous;
        public Scratch()
        {
            // Res must be initialised before any message lookup.
            Res.init();
            previous = Directory.GetCurrentDirectory();
            // A fresh random folder, so no test sees volumes left by another.
            dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(volume('F'), "docs"));
            File.WriteAllText(Path.Combine(volume('F'), "readme.txt"), "hello");
            File.WriteAllText(Path.Combine(volume('F'), "docs", "note.txt"), "note");
            // The volumes in the drive file are relative "X:\" names, so they resolve inside dir
            // only while it is the current directory. This process-wide state is why parallel
            // tests are disabled.
            Directory.SetCurrentDirectory(dir);
            Environment.SetEnvironmentVariable("BOOTSTICK_DRIVES", Path.Combine(dir, "drives.txt"));
            drives("Stick", 'F', 'G');
        }
        /// <summary>
        /// Schreibt die Laufwerke mit den Buchstaben <paramref name="letters" /> in die Datei.
        /// </summary>
        public void drives(string model, params char[] letters)
        {
            File.WriteAllLines(Path.Combine(dir, "drives.txt"), letters.Select(letter =>
                String.Format(@"\\.\PHYSICALDRIVE{0}|{1} {0}|{2}|USBSTOR\DISK&{0}|{0}", letter, model, 8L << 30)));
        }
        public string volume(char letter)
        {
            return Path.Combine(dir, letter + ":\\");
        }
        public void Dispose()
        {
            // Restored before the delete, so dir is no longer the working directory when it is
            // removed.
            Directory.SetCurrentDirectory(previous);
            Environment.SetEnvironmentVariable("BOOTSTICK_DRIVES", null);
            Directory.Delete(dir, true);
        }
    }
}
