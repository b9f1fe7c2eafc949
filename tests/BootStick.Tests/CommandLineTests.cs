/*
 * Checks how the window handles a drive letter passed as on the command line, and the title of the
 * about box. Each test loads the texts first, either directly or through Scratch, which calls
 * Res.init.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace BootStick.Tests
{
    public class CommandLineTests
    {
        [Fact]
        public void a_letter_selects_its_stick_and_locks_the_list_and_one_without_a_stick_is_named()
        {
            using(Scratch scratch = new Scratch())
            {
                Directory.CreateDirectory(scratch.volume('G'));
                using(frmBootStick form = new frmBootStick(new Process()))
                {
                    // Creating G's volume directory makes both F and G listed. Q is not in the
                    // drives file, so selecting it throws, and the message contains "Q:".
                    Assert.Contains("Q:", Assert.Throws<Exception>(() => form.select_letter((sbyte)'Q')).Message);

                    form.select_letter((sbyte)'G');
                    ComboBox sticks = (ComboBox)form.Controls.Find("cbxSticks", true)[0];
                    Assert.Equal(@"G:\ Stick G (8192 MiB)", sticks.SelectedItem.ToString());
                    Assert.False(sticks.Enabled);
                    Assert.False(form.Controls.Find("btnRefresh", true)[0].Enabled);
                }
            }
        }

        [Fact]
        public void about_opens_with_its_title()
        {
            Res.init();
            using(frmAbout about = new frmAbout())
            {
                about.Show();
                Assert.Equal("About", about.Text);
            }
        }
    }
}
