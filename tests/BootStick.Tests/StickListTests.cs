/*
 * Checks the loaded texts, which drives UsbList lists and how it reads them again, and which stick
 * the main window selects when it opens.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace BootStick.Tests
{
    public class StickListTests
    {
        [Fact]
        public void strings_load_and_format_and_an_unknown_id_fails_by_name()
        {
            Res.init();
            Assert.Equal(@"F:\ Stick (8192 MiB)", Res.format("USB_REPR", @"F:\", "Stick", 8192UL));
            Assert.Equal("Could not write FreeDOS to the stick.", Res.format("STEP_FREEDOS_ERR"));
            // An unknown id throws an exception that names the id; it does not return an empty
            // text.
            Assert.Contains("NO_SUCH_ID", Assert.Throws<Exception>(() => Res.get("NO_SUCH_ID")).Message);
        }

        [Fact]
        public void only_drives_with_a_volume_are_listed_and_refresh_rereads_a_drive()
        {
            using(Scratch scratch = new Scratch())
            {
                UsbList usbs = new UsbList();
                usbs.build();
                UsbDisk disk = Assert.Single(usbs.disks);
                Assert.Equal(@"\\.\PHYSICALDRIVEF", disk.deviceID);
                Assert.Equal((sbyte)'F', disk.letter);
                // Scratch writes 8L << 30 bytes per drive, which is shown as 8192 MiB. The model
                // reads "Stick F" because Scratch appends the letter to the model name.
                Assert.Equal(@"F:\ Stick F (8192 MiB)", disk.ToString());

                Directory.CreateDirectory(scratch.volume('G'));
                // build starts over instead of appending, giving two disks rather than three once
                // G also has a volume.
                usbs.build();
                Assert.Equal(2, usbs.disks.Count);

                scratch.drives("Other", 'F', 'G');
                // refresh reads the drives file again for the disk already held, picking up the
                // new model name.
                disk.refresh();
                Assert.Equal("Other F", disk.model);
            }
        }

        [Fact]
        public void the_window_lists_the_only_stick_selected()
        {
            using(Scratch scratch = new Scratch())
            using(frmBootStick form = new frmBootStick(new Process()))
            {
                ComboBox sticks = (ComboBox)form.Controls.Find("cbxSticks", true)[0];
                Assert.Equal("BootStick", form.Text);
                Assert.Equal(@"F:\ Stick F (8192 MiB)", sticks.SelectedItem.ToString());
                Assert.True(form.Controls.Find("btnFormat", true)[0].Enabled);
            }
        }
    }
}
