using System;
using System.IO;
namespace BootStick
{
    /// <summary>
    /// Wraps one DirectoryInfo; every operation below works on its FullName.
    /// </summary>
    public class Folder
    {
        /// <summary>
        /// Speicherung der enthaltenen Informationen.
        /// </summary>
        private DirectoryInfo dir;
        /// <summary>
        /// Mit <paramref name="dir" /> initalisieren.
        /// </summary>
        /// <param name="dir"></param>
        public Folder(DirectoryInfo dir)
        {
            this.dir = dir;
        }
        /// <summary>
        /// <paramref name="path" /> wird für die Initalisierung verwendet.
        /// </summary>
        /// <param name="path">Vollständiger Pfad des Verzeichnis.</param>
        public Folder(string path)
        {
            this.dir = new DirectoryInfo(path);
        }
        /// <summary>
        /// Kopiert <paramref name="this" /> nach <paramref name="dst" />.
        /// </summary>
        /// <param name="dst">Pfad der Zielverzeichnis.</param>
        public void copy(string dst)
        {
            string source = dir.FullName;
            // base_length is the prefix cut from each found path to get its relative part. When
            // source has no trailing separator, one more character is skipped. Example: "C:\a"
            // (length 4) gives 5, so "C:\a\b\c.txt" becomes "b\c.txt".
            int base_length = source.Length;
            if(source[base_length - 1] != Path.DirectorySeparatorChar)
            {
                base_length += 1;
            }
            // Directories are created first, empty ones included, so each file copy below finds
            // its target folder.
            string[] directories = Directory.GetDirectories(source, "*", SearchOption.AllDirectories);
            for(int i = 0; i < directories.Length; i++)
            {
                string str = directories[i];
                Directory.CreateDirectory(Path.Combine(dst, str.Substring(base_length)));
            }
            string[] files = Directory.GetFiles(source, "*.*", SearchOption.AllDirectories);
            for(int i = 0; i < files.Length; i++)
            {
                string str = files[i];
                // Overwrite is true, so files already present under dst are replaced.
                File.Copy(str, Path.Combine(dst, str.Substring(base_length)), true);
            }
        }
        /// <summary>
        /// Löscht <paramref name="this" />.
        /// </summary>
        public void remove()
        {
            // Read-only flags are cleared everywhere first, because a recursive Directory.Delete
            // fails on read-only entries.
            dir.Attributes = FileAttributes.Normal;
            string[] files = Directory.GetFiles(dir.FullName, "*", SearchOption.AllDirectories);
            for(int i = 0; i < files.Length; i++)
            {
                File.SetAttributes(files[i], FileAttributes.Normal);
            }
            string[] directories = Directory.GetDirectories(dir.FullName, "*",
                                                            SearchOption.AllDirectories);
            for(int i = 0; i < directories.Length; i++)
            {
                new DirectoryInfo(directories[i]).Attributes = FileAttributes.Normal;
            }
            Directory.Delete(dir.FullName, true);
        }
        /// <summary>
        /// Erstellt <paramref name="this" />.
        /// </summary>
        public void create()
        {
            dir.Create();
        }
        /// <summary>
        /// Gibt zurück ob <paramref name="this" /> leer ist.
        /// </summary>
        /// <returns>Wenn <paramref name="this" /> leer ist, <code>true</code>.</returns>
        public bool empty()
        {
            // Checks the top level only, counting files and subdirectories alike.
            return Directory.GetFileSystemEntries(dir.FullName).Length == 0;
        }
        /// <summary>
        /// Gibt den vollständigen Pfad von <paramref name="this" /> zurück.
        /// </summary>
        /// <returns>Der Pfad.</returns>
        public string path()
        {
            return dir.FullName;
        }
        /// <summary>
        /// Erstellt ein Unterordnerobjekt.
        /// </summary>
        /// <param name="i">Index des Unterordners.</param>
        /// <param name="subpath">Der Name der es als Datei gibt.</param>
        /// <returns>Unterordnerobjekt</returns>
        public Folder relative(int i, string subpath)
        {
            // A null subpath yields null instead of a Folder.
            if(subpath == null)
            {
                return null;
            }
            // Example: i = 2, subpath "boot" gives "<dir>\2_boot".
            return new Folder(Path.Combine(dir.FullName, String.Format("{0}_{1}", i, subpath)));
        }
        /// <summary>
        /// Erstellt einen noch nicht verwendeten temporären Verzeichnis.
        /// </summary>
        /// <param name="path">Root-Ordner.</param>
        /// <returns>Das Verzeichnis.</returns>
        public static Folder create_temp(string path)
        {
            string temp;
            do
            {
                // Random names under the temp path and the given subfolder are drawn until one
                // does not exist yet.
                temp = Path.Combine(Path.Combine(Path.GetTempPath(), path),
                                    Path.GetRandomFileName());
            } while(Directory.Exists(temp));
            try
            {
                return new Folder(Directory.CreateDirectory(temp));
            }
            catch(Exception ex)
            {
                // Any creation failure is wrapped with a localized message, with the original as
                // the inner exception.
                throw new Exception(Res.get("TEMP_ERR_CREATE"), ex);
            }
        }
    }
}
