/*
 * Runs Process.process on stick F inside a Scratch directory. It checks the files left on the
 * volume, the order of the progress steps, the backup folders in the temp directory and the exact
 * error messages. Each test gets its disk through UsbList, as the window does. File lists are
 * compared as sorted relative paths, so the order in which the file system returns them does not
 * matter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Xunit;

namespace BootStick.Tests
{
    public class FormatJobTests
    {
        /// <summary>
        /// With ordinal sorting, uppercase names come before lowercase ones, so appending
        /// "docs/note.txt" and "readme.txt" keeps this list in the order that files() produces.
        /// </summary>
        private static readonly string[] freedos =
            { "AUTOEXEC.BAT", "COMMAND.COM", "CONFIG.SYS", "KERNEL.SYS", "ThirdPartyLicenses.txt" };

        /// <summary>
        /// Der Stick F, wie das Fenster ihn findet.
        /// </summary>
        private static UsbDisk stick()
        {
            // Returns null once F has no volume directory, which the wipe test relies on.
            UsbList usbs = new UsbList();
            usbs.build();
            return usbs.by_letter((sbyte)'F');
        }

        /// <summary>
        /// Die Dateien unter <paramref name="dir" />, relativ und sortiert.
        /// </summary>
        private static string[] files(string dir)
        {
            // Cuts off dir and the separator after it, giving paths such as "docs/note.txt", then
            // sorts them ordinally.
            return Directory.GetFiles(dir, "*", SearchOption.AllDirectories)
                            .Select(file => file.Substring(dir.Length).TrimStart('/')).OrderBy(file => file, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Die Sicherungsordner im temporären Verzeichnis.
        /// </summary>
        private static string[] backups()
        {
            // Taken before and after a run, so any difference is a backup folder that the run left
            // behind.
            string root = Path.Combine(Path.GetTempPath(), Res.get("TEMP_NAME"));
            return Directory.Exists(root) ? Directory.GetDirectories(root) : new string[0];
        }

        [Fact]
        public void format_with_backup_puts_freedos_beside_the_sticks_files()
        {
            using(Scratch scratch = new Scratch())
            {
                string[] before = backups();
                List<string> steps = new List<string>();
                double last = 0;
                // Backup is on by default; the callback records each step text and the last
                // fraction.
                new Process().process(stick(), (percent, info) => { steps.Add(info); last = percent; });

                Assert.Equal(freedos.Concat(new[] { "docs/note.txt", "readme.txt" }), files(scratch.volume('F')));
                Assert.Equal("hello", File.ReadAllText(Path.Combine(scratch.volume('F'), "readme.txt")));
                // The backup is made before formatting and restored after FreeDOS is written. The
                // run ends at exactly 1, and no backup folder remains afterwards.
                Assert.Equal(new[] { "STEP_BACKUP_CREATE", "STEP_FORMAT", "STEP_FREEDOS", "STEP_BACKUP_RESTORE", "STEP_DONE" }
                             .Select(Res.get), steps);
                Assert.Equal(1d, last);
                Assert.Equal(before, backups());
            }
        }

        [Fact]
        public void without_backup_only_freedos_stays_and_progress_goes_to_the_console()
        {
            using(Scratch scratch = new Scratch())
            {
                StringWriter console = new StringWriter();
                TextWriter previous = Console.Out;
                Console.SetOut(console);
                try
                {
                    // A null callback sends progress to the console; the previous writer is put
                    // back in finally even if the run throws.
                    new Process { backup = false }.process(stick(), null);
                }
                finally
                {
                    Console.SetOut(previous);
                }
                // Without a backup, the format removes readme.txt and docs, so only FreeDOS is
                // left.
                Assert.Equal(freedos, files(scratch.volume('F')));
                // The console format "{0,3:0}%" prints the final fraction of 1 as "100%".
                Assert.Contains("100% " + Res.get("STEP_DONE"), console.ToString());
            }
        }

        [Fact]
        public void copy_folders_land_on_the_stick_with_their_sub_folders()
        {
            using(Scratch scratch = new Scratch())
            {
                string extra = Path.Combine(scratch.dir, "extra");
                Directory.CreateDirectory(Path.Combine(extra, "sub"));
                File.WriteAllText(Path.Combine(extra, "sub", "tool.exe"), "tool");
                Process process = new Process { backup = false };
                process.add_copy_directory(extra);
                process.process(stick(), (percent, info) => { });

                // The folder's contents go to the root of the stick, so extra/sub/tool.exe becomes
                // sub/tool.exe.
                Assert.Equal(freedos.Concat(new[] { "sub/tool.exe" }), files(scratch.volume('F')));
            }
        }

        [Fact]
        public void a_stick_taken_away_fails_the_format_and_names_the_kept_backup()
        {
            using(Scratch scratch = new Scratch())
            {
                string[] before = backups();
                UsbDisk disk = stick();
                // The disk was found while F was listed. Rewriting the drives file with only G
                // makes the device unknown, so formatting fails with code 2.
                scratch.drives("Stick", 'G');
                Exception error = Assert.Throws<Exception>(() => new Process().process(disk, (percent, info) => { }));

                // Exactly one new backup folder is kept and named in the message; the test deletes
                // it itself because Scratch removes only its own directory.
                string backup = backups().Except(before).Single();
                string reason = Res.format("USB_ERR_FORMAT", disk.path, 2, new Win32Exception(2).Message);
                Assert.Equal(Res.format("STEP_FORMAT_ERR", reason) + Res.format("TEMP_NOTE", backup), error.Message);
                Assert.Equal(new[] { "docs/note.txt", "readme.txt" }, files(backup));
                Directory.Delete(backup, true);
            }
        }

        [Fact]
        public void a_missing_copy_folder_is_named()
        {
            using(Scratch scratch = new Scratch())
            {
                string missing = Path.Combine(scratch.dir, "missing");
                Process process = new Process { backup = false };
                process.add_copy_directory(missing);
                // add_copy_directory accepts a path that does not exist; the error only comes from
                // process.
                Exception error = Assert.Throws<Exception>(() => process.process(stick(), (percent, info) => { }));

                Assert.Equal(Res.format("STEP_COPY_ERR", missing), error.Message);
            }
        }

        [Fact]
        public void wipe_takes_the_volume_and_fails_on_a_missing_device()
        {
            using(Scratch scratch = new Scratch())
            {
                UsbDisk disk = stick();
                disk.wipe();
                Assert.False(Directory.Exists(scratch.volume('F')));
                // Wiping removes F's volume directory, so the rebuilt list no longer contains F.
                Assert.Null(stick());

                // A drives file with no lines leaves no device for the disk still held, so wipe
                // fails with code 2.
                scratch.drives("Stick");
                Exception error = Assert.Throws<Exception>(() => disk.wipe());
                Assert.Equal(Res.format("USB_ERR_WIPE", disk.path, 2, new Win32Exception(2).Message), error.Message);
            }
        }
    }
}
