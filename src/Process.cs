/*
 * Runs the stick-preparation sequence for a UsbDisk and reports progress through a callback. The
 * public flags and the directory list set before calling process decide which steps run. Steps run
 * in a fixed order: back up the stick's contents into a fresh temp folder, format, write the
 * FreeDOS files, copy the backup back and delete it, then copy each queued directory onto the
 * stick. Each step wraps its failure in an Exception with a localized message from Res, so the
 * first failing step ends the run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
namespace BootStick
{
    public class Process
    {
        /// <summary>
        /// Receives step/steps as a fraction between 0 and 1, plus a localized status text.
        /// </summary>
        public delegate void ProgressCallback(double percent, string info);
        /// <summary>
        /// Has the same shape as process, so an instance's process method can be bound to it.
        /// </summary>
        public delegate void ProcessDelegate(UsbDisk disk, ProgressCallback callback);
        /// <summary>
        /// Die Liste enthält die zu kopierenden Verzeichnisse.
        /// </summary>
        private List<string> copy_directories;
        /// <summary>Sichern ausführen (Siehe: <see cref="backup" />)</summary>
        private bool _backup;
        /// <summary>FreeDOS aufspielen (Siehe: <see cref="fdos" />)</summary>
        private bool _fdos;
        /// <summary>Formatieren ausführen (Siehe: <see cref="format" />)</summary>
        private bool _format;
        /// <summary>
        /// Initalisiert das dynamische Verhalten.
        /// </summary>
        public Process()
        {
            // All three steps are on by default and no extra directories are queued, so a bare
            // instance does backup, format and FreeDOS.
            this.copy_directories = new List<string>();
            this._backup = true;
            this._fdos = true;
            this._format = true;
        }
        /// <summary>
        /// Vor dem formatieren eine Sicherung ausführen?
        /// </summary>
        public bool backup
        {
            get
            {
                return this._backup;
            }
            set
            {
                this._backup = value;
            }
        }
        /// <summary>
        /// Soll FreeDOS aufgespielt werden?
        /// </summary>
        public bool fdos
        {
            get
            {
                return this._fdos;
            }
            set
            {
                this._fdos = value;
            }
        }
        /// <summary>
        /// Soll der Stick formatiert werden?
        /// </summary>
        public bool format
        {
            get
            {
                return this._format;
            }
            set
            {
                this._format = value;
            }
        }
        /// <summary>
        /// Einen Ordner für spätere Bearbeitungen merken.
        /// </summary>
        /// <param name="path">Vollständiger Pfad angeben.</param>
        public void add_copy_directory(string path)
        {
            this.copy_directories.Add(path);
        }
        /// <summary>
        /// Führt den Erstellungsvorgang mit <paramref name="this" /> aus.
        /// Während des Vorgangs wird ein Ordner im temporären Verzeichnis
        /// angelegt um eine Sicherung des Sticks zu erstellen.
        /// </summary>
        /// <param name="disk">Der zu bearbeitende Stick.</param>
        /// <param name="callback">Nimmt den aktuellen
        /// Fortschritt entgegen.</param>
        public void process(UsbDisk disk, ProgressCallback callback)
        {
            // With a null disk nothing runs and the callback is never called.
            if(disk != null)
            {
                if(callback == null)
                {
                    // A missing callback falls back to Module1.progress_cb, so the later calls
                    // never hit a null delegate.
                    callback = Module1.progress_cb;
                }
                // Backup counts twice (create and restore), and the trailing +1 reserves a slot
                // for the final done call. With all flags set and two directories, steps is
                // 2+1+1+2+1 = 7, giving 1/7, 2/7, 3/7, 4/7, 5/7 and 6/7 before the final 1.0.
                double steps = (this._backup ? 2 : 0) + ((_format ? 1 : 0) +
                    (_fdos ? 1 : 0) + copy_directories.Count) + 1;
                double step = 0;
                #region Kopieren
                Folder temp = null;
                // Stays empty without a backup. Otherwise it holds the temp path text, which is
                // appended to format and FreeDOS errors so the user can find their data.
                string note = "";
                try
                {
                    if(_backup)
                    {
                        step += 1;
                        callback(step / steps, Res.get("STEP_BACKUP_CREATE"));
                        temp = Folder.create_temp(Res.get("TEMP_NAME"));
                        note = Res.format("TEMP_NOTE", temp.path());
                        try
                        {
                            // Folder.copy strips the source prefix, so the stick's contents land
                            // directly inside the temp folder rather than in a subfolder.
                            new Folder(disk.path).copy(temp.path());
                        }
                        catch(Exception ex)
                        {
                            throw new Exception(Res.get("STEP_BACKUP_CREATE_ERR"), ex);
                        }
                    }
                    #endregion
                    #region Formatierung
                    if(_format)
                    {
                        step += 1;
                        callback(step / steps, Res.get("STEP_FORMAT"));
                        try
                        {
                            disk.format();
                            // Formatting may change the drive, so model, size and PnP-ID are
                            // re-read before the drive is checked.
                            disk.refresh();
                            DriveInfo drive = new DriveInfo(Path.GetFullPath(disk.path));
                            // A drive that is not ready only triggers a message box. The run
                            // continues with the FreeDOS and copy steps.
                            if(!drive.IsReady)
                            {
                                MessageBox.Show(Res.format("MSG_DRIVE_NOT_READY", disk.path),
                                                Res.get("MSG_TITLE_DRIVE_NOT_READY"));
                            }
                        }
                        catch(Exception ex)
                        {
                            throw new Exception(Res.format("STEP_FORMAT_ERR", ex.Message) + note, ex);
                        }
                    }
                    #endregion
                    #region FreeDOS
                    // Needs the drive already formatted or otherwise writable. Each ResourceFile
                    // is saved to the stick root.
                    if(_fdos)
                    {
                        step += 1;
                        callback(step / steps, Res.get("STEP_FREEDOS"));
                        try
                        {
                            // Kernel
                            new ResourceFile("KERNEL.SYS").save(disk.path);
                            // Shell
                            new ResourceFile("COMMAND.COM").save(disk.path);
                            // Konfierguration Unterstützung für Hardward und Speicher
                            new ResourceFile("CONFIG.SYS").save(disk.path);
                            // Anleitung für den Start
                            new ResourceFile("AUTOEXEC.BAT").save(disk.path);
                            // Lizenz/a
                            new ResourceFile("ThirdPartyLicenses.txt").save(disk.path);
                        }
                        catch(Exception ex)
                        {
                            throw new Exception(Res.format("STEP_FREEDOS_ERR") + note, ex);
                        }
                    }
                    #endregion
                    #region Backup
                    if(_backup)
                    {
                        step += 1;
                        callback(step / steps, Res.get("STEP_BACKUP_RESTORE"));
                        try
                        {
                            // Restoring after FreeDOS lets backed-up files with the same names
                            // overwrite the freshly written ones, because Folder.copy overwrites.
                            // The temp folder is removed only if the copy back succeeded.
                            temp.copy(disk.path);
                            temp.remove();
                        }
                        catch(Exception ex)
                        {
                            // The message names the temp path, because the backup is still there
                            // when the restore fails.
                            throw new Exception(Res.format("STEP_BACKUP_RESTORE_ERR", temp.path()), ex);
                        }
                    }
                    #endregion
                    #region Ordner kopieren
                    // Tracks the directory being copied, so the error message can name the one
                    // that failed.
                    string el = null;
                    try
                    {
                        foreach(string dir in copy_directories)
                        {
                            el = dir;
                            step += 1;
                            callback(step / steps, Res.format("STEP_COPY", dir));
                            // Copies the directory's contents, not the folder itself, into the
                            // stick root.
                            new Folder(dir).copy(disk.path);
                        }
                    }
                    catch(Exception ex)
                    {
                        throw new Exception(Res.format("STEP_COPY_ERR", el), ex);
                    }
                    #endregion
                    // Reports completion as exactly 1, independent of the step arithmetic.
                    callback(1d, Res.get("STEP_DONE"));
                }
                finally
                {
                }
            }
        }
    }
}
