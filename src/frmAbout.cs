/*
 * Shows the About window as an embedded browser filled with HTML strings from Res. Loading shows
 * the "/doc" text, and links pointing at the host "bootstick" are turned into lookups of further
 * Res entries by URL path.
 */
using System;
using System.Windows.Forms;
namespace BootStick
{
    public class frmAbout : Form
    {
        private System.ComponentModel.Container components;
        private System.Windows.Forms.WebBrowser webBrowser1;
        /// <summary>
        /// Pairs of resource keys, a heading key and its text key, built once in the static
        /// constructor.
        /// </summary>
        protected static string[][] items;
        static frmAbout()
        {
            items = new string[4][];
            items[0] = new string[2];
            items[0][0] = "INFO_OSS";
            items[0][1] = "INFO_TEXT_OSS";
            items[1] = new string[2];
            items[1][0] = "INFO_DOCS";
            items[1][1] = "INFO_TEXT_DOCS";
            items[2] = new string[2];
            items[2][0] = "INFO_BS";
            items[2][1] = "INFO_TEXT_BS";
            items[3] = new string[2];
            items[3][0] = "INFO_GPL";
            items[3][1] = "INFO_TEXT_GPL";
        }
        public frmAbout()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                constructed = true;
            }
            finally
            {
                if(!constructed)
                {
                    // Releases the form's handle and resources if InitializeComponent throws, so a
                    // half-built form is not left behind.
                    base.Dispose(true);
                }
            }
        }
        private void Destruct()
        {
            if(this.components != null)
            {
                this.components.Dispose();
            }
        }
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAbout));
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(784, 562);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webBrowser1_Navigating);
            // 
            // frmAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 562);
            this.Controls.Add(this.webBrowser1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "frmAbout";
            this.Text = "Informationen";
            this.Load += new System.EventHandler(this.frmAbout_Load);
            this.ResumeLayout(false);

        }
        private void cbxLicense_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        private void frmAbout_Load(object sender, EventArgs e)
        {
            this.Text = Res.get("UI_ABOUT");
            webBrowser1.DocumentText = Res.get("/doc");
        }
        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if(e.Url.Scheme != "about" && e.Url.Host == "bootstick")
            {
                string html = Res.get(e.Url.AbsolutePath);
                webBrowser1.DocumentText = html;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                try
                {
                    // Disposes the designer components first, and the finally block still runs
                    // base disposal if that throws.
                    Destruct();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
