/*
 * Lists removable USB disks in a window, lets the user pick one, and runs a formatting process on
 * it in the background while showing progress. A second class copies an embedded assembly resource
 * to a file. In the window, the constructor localizes all texts and fills the list through
 * btnRefresh_Click. select keeps the chosen stick and the Format button in step with the combo
 * box. btnFormat_Click asks for confirmation and then calls begin_process, which starts
 * process.process asynchronously; progress and end_process pass results back to the UI thread, and
 * end_process reports the outcome, raises OnFormatFinish and rebuilds the list. ResourceFile opens
 * its stream in the constructor, and save copies it using two alternating buffers.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.IO;
using System.Management;
using Microsoft.Win32;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BootStick
{
  /// <summary>
  /// Raised after a format run on the UI thread; exception is null on success, otherwise it is the
  /// error that ended the run.
  /// </summary>
  public delegate void FormatFinishHandler(object sender, UsbDisk disk, Exception exception);
  public class frmBootStick : Form
  {
    // Events
    public event FormatFinishHandler OnFormatFinish;

    // Fields
    private frmAbout about;
    private Button btnAbout;
    private Button btnFormat;
    private Button btnRefresh;
    private CheckBox chkKeep;
    private ComboBox cbxSticks;
    private IContainer components;
    private Label lblInfo;
    private Label lblSticks;
    private Label lblTitle;
    private PictureBox imgLogo;
    private Panel pnlHeader;
    private Process process;
    private ProgressBar prgFormat;
    private TableLayoutPanel tlpBody;
    private TableLayoutPanel tlpMain;
    private ToolTip ttBootStick;
    private UsbDisk stick;
    private UsbList usbs;

    // Methods
    public frmBootStick( Process process )
    {
      // Stays false if any step below throws, so the finally block disposes the half-built form
      // before the exception leaves the constructor.
      bool constructed = false;
      try
      {
        this.InitializeComponent();
        this.usbs = new UsbList();
        this.stick = null;
        this.process = process;
        this.about = null;
        // Backup can only be toggled when process.format is set, and it starts checked only if
        // both backup and format are set.
        this.chkKeep.Enabled = process.format;
        this.chkKeep.Checked = process.backup && process.format;
        this.btnAbout.Text = Res.get( "UI_ABOUT" );
        this.btnFormat.Text = Res.get( "UI_FORMAT" );
        this.btnRefresh.Text = Res.get( "UI_REFRESH" );
        this.lblSticks.Text = Res.get( "UI_STICKS" );
        this.cbxSticks.Text = Res.get( "UI_STICKS_REFRESH" );
        this.lblTitle.Text = Res.get( "UI_TITLE" );
        this.chkKeep.Text = Res.get( "UI_BACKUP" );
        this.Text = Res.get( "UI_TITLE" );
        this.lblInfo.Text = Res.get( "UI_INFO" );
        this.ttBootStick.SetToolTip( this.btnAbout, Res.get( "TT_ABOUT" ) );
        this.ttBootStick.SetToolTip( this.btnFormat, Res.get( "TT_FORMAT" ) );
        this.ttBootStick.SetToolTip( this.btnRefresh, Res.get( "TT_REFRESH" ) );
        this.ttBootStick.SetToolTip( this.cbxSticks, Res.get( "TT_STICKS" ) );
        this.ttBootStick.SetToolTip( this.chkKeep, Res.get( "TT_BACKUP" ) );
        // Fills the device list at once; with exactly one disk found, that disk is preselected.
        this.btnRefresh_Click( null, null );
        constructed = true;
      }
      finally
      {
        if ( !constructed )
        {
          base.Dispose( true );
        }
      }
    }

    /// <summary>
    /// Preselects the stick with the given drive letter and locks the list and Refresh so the
    /// choice can't change; letter 0 does nothing, and a letter matching no listed disk throws.
    /// </summary>
    public void select_letter( sbyte letter )
    {
      // Search stick with matching drive letter.
      if ( letter != 0 )
      {
        for ( int i = 0; i < this.usbs.disks.Count; i++ )
        {
          if ( this.usbs.disks[ i ].letter == letter )
          {
            this.select( i );
            this.cbxSticks.Enabled = false;
            this.btnRefresh.Enabled = false;
            return;
          }
        }
        throw new Exception( Res.format( "ARGS_ERR_LETTER", (char)letter ) );
      }
    }

    /// <summary>
    /// Called from Dispose(true); process is disposed only when its type implements IDisposable.
    /// </summary>
    private void release_resources()
    {
      if ( this.components != null )
      {
        this.components.Dispose();
      }
      if ( this.process != null )
      {
        IDisposable disposable = this.process as IDisposable;
        if ( disposable != null )
        {
          disposable.Dispose();
        }
      }
      if ( this.about != null )
      {
        this.about.Dispose();
      }
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager( typeof( frmBootStick ) );
      this.btnRefresh = new Button();
      this.tlpMain = new TableLayoutPanel();
      this.pnlHeader = new Panel();
      this.lblTitle = new Label();
      this.imgLogo = new PictureBox();
      this.tlpBody = new TableLayoutPanel();
      this.cbxSticks = new ComboBox();
      this.lblSticks = new Label();
      this.prgFormat = new ProgressBar();
      this.btnAbout = new Button();
      this.btnFormat = new Button();
      this.chkKeep = new CheckBox();
      this.lblInfo = new Label();
      this.ttBootStick = new ToolTip( this.components );
      this.tlpMain.SuspendLayout();
      this.pnlHeader.SuspendLayout();
      ( (ISupportInitialize)this.imgLogo ).BeginInit();
      this.tlpBody.SuspendLayout();
      base.SuspendLayout();
      this.btnRefresh.Dock = DockStyle.Top;
      this.btnRefresh.Location = new Point( 0x228, 0x4e );
      this.btnRefresh.Name = "btnRefresh";
      this.btnRefresh.Size = new Size( 0x4f, 0x17 );
      this.btnRefresh.TabIndex = 5;
      this.btnRefresh.Text = "Refresh";
      this.ttBootStick.SetToolTip( this.btnRefresh, "Rescan the computer for elegible devices." );
      this.btnRefresh.UseVisualStyleBackColor = true;
      this.btnRefresh.Click += new EventHandler( this.btnRefresh_Click );
      this.tlpMain.ColumnCount = 1;
      this.tlpMain.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100f ) );
      this.tlpMain.Controls.Add( this.pnlHeader, 0, 0 );
      this.tlpMain.Controls.Add( this.tlpBody, 0, 1 );
      this.tlpMain.Dock = DockStyle.Fill;
      this.tlpMain.Location = new Point( 0, 0 );
      this.tlpMain.Margin = new Padding( 0 );
      this.tlpMain.Name = "tlpMain";
      this.tlpMain.RowCount = 2;
      this.tlpMain.RowStyles.Add( new RowStyle( SizeType.Absolute, 91f ) );
      this.tlpMain.RowStyles.Add( new RowStyle( SizeType.Percent, 100f ) );
      this.tlpMain.Size = new Size( 0x27a, 0xfd );
      this.tlpMain.TabIndex = 2;
      this.pnlHeader.BackColor = Color.White;
      this.pnlHeader.BackgroundImage = (System.Drawing.Image)resources.GetObject( "pnlHeader.BackgroundImage" );
      this.pnlHeader.Controls.Add( this.lblTitle );
      this.pnlHeader.Controls.Add( this.imgLogo );
      this.pnlHeader.Dock = DockStyle.Fill;
      this.pnlHeader.Location = new Point( 0, 0 );
      this.pnlHeader.Margin = new Padding( 0 );
      this.pnlHeader.Name = "pnlHeader";
      this.pnlHeader.Size = new Size( 0x27a, 0x5b );
      this.pnlHeader.TabIndex = 10;
      this.lblTitle.Anchor = AnchorStyles.Left;
      this.lblTitle.AutoSize = true;
      this.lblTitle.BackColor = Color.Transparent;
      this.lblTitle.Font = new Font( "Microsoft Sans Serif", 15.75f );
      this.lblTitle.Location = new Point( 0x12, 0x20 );
      this.lblTitle.Margin = new Padding( 0 );
      this.lblTitle.Name = "lblTitle";
      this.lblTitle.Size = new Size( 0x67, 0x19 );
      this.lblTitle.TabIndex = 1;
      this.lblTitle.Text = "BootStick";
      this.imgLogo.Dock = DockStyle.Right;
      this.imgLogo.Image = (System.Drawing.Image)resources.GetObject( "imgLogo.Image" );
      this.imgLogo.Location = new Point( 0x1ec, 0 );
      this.imgLogo.Margin = new Padding( 0 );
      this.imgLogo.Name = "imgLogo";
      this.imgLogo.Size = new Size( 0x8e, 0x5b );
      this.imgLogo.SizeMode = PictureBoxSizeMode.StretchImage;
      this.imgLogo.TabIndex = 0;
      this.imgLogo.TabStop = false;
      this.tlpBody.ColumnCount = 3;
      this.tlpBody.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 85f ) );
      this.tlpBody.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 100f ) );
      this.tlpBody.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 85f ) );
      this.tlpBody.Controls.Add( this.btnRefresh, 2, 1 );
      this.tlpBody.Controls.Add( this.cbxSticks, 1, 1 );
      this.tlpBody.Controls.Add( this.lblSticks, 0, 1 );
      this.tlpBody.Controls.Add( this.prgFormat, 0, 2 );
      this.tlpBody.Controls.Add( this.btnAbout, 2, 3 );
      this.tlpBody.Controls.Add( this.btnFormat, 1, 3 );
      this.tlpBody.Controls.Add( this.chkKeep, 0, 3 );
      this.tlpBody.Controls.Add( this.lblInfo, 0, 0 );
      this.tlpBody.Dock = DockStyle.Fill;
      this.tlpBody.Location = new Point( 0, 0x5b );
      this.tlpBody.Margin = new Padding( 0 );
      this.tlpBody.Name = "tlpBody";
      this.tlpBody.RowCount = 4;
      this.tlpBody.RowStyles.Add( new RowStyle( SizeType.Percent, 100f ) );
      this.tlpBody.RowStyles.Add( new RowStyle( SizeType.Absolute, 29f ) );
      this.tlpBody.RowStyles.Add( new RowStyle( SizeType.Absolute, 29f ) );
      this.tlpBody.RowStyles.Add( new RowStyle( SizeType.Absolute, 29f ) );
      this.tlpBody.Size = new Size( 0x27a, 0xa2 );
      this.tlpBody.TabIndex = 11;
      this.cbxSticks.Dock = DockStyle.Fill;
      this.cbxSticks.FormattingEnabled = true;
      this.cbxSticks.Location = new Point( 0x58, 0x4e );
      this.cbxSticks.Name = "cbxSticks";
      this.cbxSticks.Size = new Size( 0x1ca, 0x15 );
      this.cbxSticks.TabIndex = 0;
      this.ttBootStick.SetToolTip( this.cbxSticks, "A list of USB devices applicable for formatting." );
      this.cbxSticks.SelectedValueChanged += new EventHandler( this.cbxSticks_SelectedValueChanged );
      this.lblSticks.AutoSize = true;
      this.lblSticks.Dock = DockStyle.Fill;
      this.lblSticks.Location = new Point( 3, 0x4b );
      this.lblSticks.Name = "lblSticks";
      this.lblSticks.Size = new Size( 0x4f, 0x1d );
      this.lblSticks.TabIndex = 4;
      this.lblSticks.Text = "Devices";
      this.lblSticks.TextAlign = ContentAlignment.MiddleLeft;
      this.tlpBody.SetColumnSpan( this.prgFormat, 3 );
      this.prgFormat.Dock = DockStyle.Fill;
      this.prgFormat.Location = new Point( 3, 0x6b );
      this.prgFormat.Maximum = 20;
      this.prgFormat.Name = "prgFormat";
      this.prgFormat.Size = new Size( 0x274, 0x17 );
      this.prgFormat.Style = ProgressBarStyle.Continuous;
      this.prgFormat.TabIndex = 1;
      this.prgFormat.Visible = false;
      this.btnAbout.Dock = DockStyle.Fill;
      this.btnAbout.Location = new Point( 0x228, 0x88 );
      this.btnAbout.Name = "btnAbout";
      this.btnAbout.Size = new Size( 0x4f, 0x17 );
      this.btnAbout.TabIndex = 9;
      this.btnAbout.Text = "About";
      this.ttBootStick.SetToolTip( this.btnAbout, "Information about this tool and license texts." );
      this.btnAbout.UseVisualStyleBackColor = true;
      this.btnAbout.Click += new EventHandler( this.btnAbout_Click );
      this.btnFormat.Dock = DockStyle.Fill;
      this.btnFormat.Location = new Point( 0x58, 0x88 );
      this.btnFormat.Name = "btnFormat";
      this.btnFormat.Size = new Size( 0x1ca, 0x17 );
      this.btnFormat.TabIndex = 2;
      this.btnFormat.Text = "Format";
      this.ttBootStick.SetToolTip( this.btnFormat, "Click here to start the process of backing up/formatting/restoring your selected stick." );
      this.btnFormat.UseVisualStyleBackColor = true;
      this.btnFormat.Click += new EventHandler( this.btnFormat_Click );
      this.chkKeep.Anchor = AnchorStyles.Left;
      this.chkKeep.AutoSize = true;
      this.chkKeep.Checked = true;
      this.chkKeep.CheckState = CheckState.Checked;
      this.chkKeep.Location = new Point( 3, 0x8b );
      this.chkKeep.Name = "chkKeep";
      this.chkKeep.Size = new Size( 0x3f, 0x11 );
      this.chkKeep.TabIndex = 10;
      this.chkKeep.Text = "Backup";
      this.chkKeep.UseVisualStyleBackColor = true;
      this.lblInfo.AutoSize = true;
      this.tlpBody.SetColumnSpan( this.lblInfo, 3 );
      this.lblInfo.Dock = DockStyle.Fill;
      this.lblInfo.Location = new Point( 3, 0 );
      this.lblInfo.Name = "lblInfo";
      this.lblInfo.Padding = new Padding( 10 );
      this.lblInfo.Size = new Size( 0x274, 0x4b );
      this.lblInfo.TabIndex = 11;
      this.lblInfo.Text = "BootStick";
      base.AutoScaleDimensions = new SizeF( 6f, 13f );
      base.AutoScaleMode = AutoScaleMode.Font;
      this.BackColor = Color.White;
      base.ClientSize = new Size( 0x27a, 0xfd );
      base.Controls.Add( this.tlpMain );
      this.Icon = (System.Drawing.Icon)resources.GetObject( "$this.Icon" );
      base.MinimumSize = new Size( 500, 0xd6 );
      this.Name = "frmBootStick";
      this.Text = "BootStick";
      this.tlpMain.ResumeLayout( false );
      this.pnlHeader.ResumeLayout( false );
      this.pnlHeader.PerformLayout();
      ( (ISupportInitialize)this.imgLogo ).EndInit();
      this.tlpBody.ResumeLayout( false );
      this.tlpBody.PerformLayout();
      base.ResumeLayout( false );
    }

    /// <summary>
    /// Expects progress as a fraction of the bar; for example 0.5 with Maximum 20 sets the bar to
    /// 10.
    /// </summary>
    private void progress( double progress, string step )
    {
      if ( base.InvokeRequired )
      {
        // On another thread, need to pass this to main thread.
        base.BeginInvoke( new Process.ProgressCallback( this.progress ), progress, step );
        return;
      }

      this.prgFormat.Value = (int)( this.prgFormat.Maximum * progress );
      // The step text replaces the Format button caption during the run; end_process restores it.
      this.btnFormat.Text = step;
    }

    private void begin_process()
    {
      // Initialize the progress.
      this.prgFormat.Visible = true;
      // Disabling the whole form blocks further clicks until end_process re-enables it.
      this.Enabled = false;

      this.cbxSticks.Enabled = false;
      this.process.backup = this.chkKeep.Checked;

      // Begin the process.
      Process.ProcessDelegate caller = new Process.ProcessDelegate( process.process );
      // The delegate runs process.process on a thread-pool thread and is passed as the async state
      // so end_process can call EndInvoke on it.
      caller.BeginInvoke( this.stick, new Process.ProgressCallback( this.progress ), new AsyncCallback( this.end_process ), caller );
    }

    /// <summary>
    /// This completion callback arrives on the worker thread, so it re-posts itself to the UI
    /// thread before touching any control.
    /// </summary>
    private void end_process( IAsyncResult result )
    {
      if ( base.InvokeRequired )
      {
        base.BeginInvoke( new AsyncCallback( this.end_process ), result );
        return;
      }

      string message = null;
      string title   = null;
      Exception exception = null;

      Process.ProcessDelegate caller = (Process.ProcessDelegate)result.AsyncState;

      this.prgFormat.Value = this.prgFormat.Maximum;
      try
      {
        // EndInvoke rethrows any exception from process.process, which selects the failure message
        // and the exception handed to OnFormatFinish.
        caller.EndInvoke( result );
        message   = Res.get( "MSG_FORMAT_SUCCESS" );
        title     = Res.get( "MSG_TITLE_FORMAT_SUCCESS" );
        exception = null;
      }
      catch ( Exception err )
      {
        message       = Res.format( "MSG_FORMAT_FAIL", err.Message );
        title         = Res.get( "MSG_TITLE_FORMAT_FAIL" );
        exception     = err;
      }

      // Let the user select next disk.
      this.cbxSticks.Enabled = true;
      // Finish process, enable window.
      this.Enabled = true;
      this.prgFormat.Visible = false;
      this.btnFormat.Text = Res.get( "UI_FORMAT" );
      // Inform the user on status.
      MessageBox.Show( message, title );

      // The handler still receives the stick that was formatted, because the refresh below is what
      // resets stick.
      FormatFinishHandler handler = this.OnFormatFinish;
      if ( handler != null )
      {
        handler( this, this.stick, exception );
      }

      // Update list of devices.
      this.btnRefresh_Click( null, null );
    }

    /// <summary>
    /// Keeps stick, the Format button and the placeholder text consistent with the combo index; -1
    /// clears the selection and disables Format.
    /// </summary>
    private void select( int index )
    {
      // Update the selection of drives.
      this.cbxSticks.SelectedIndex = index;
      if ( this.cbxSticks.SelectedIndex != -1 )
      {
        this.btnFormat.Enabled = true;
        this.stick = (UsbDisk)this.cbxSticks.SelectedItem;
      }
      else
      {
        this.btnFormat.Enabled = false;
        this.stick = null;
        // With an empty list the user is told to refresh; with disks listed but none chosen, to
        // select one.
        if ( this.cbxSticks.Items.Count == 0 )
        {
          this.cbxSticks.Text = Res.get( "UI_STICKS_REFRESH" );
        }
        else
        {
          this.cbxSticks.Text = Res.get( "UI_STICKS_SELECT" );
        }
      }
    }

    /// <summary>
    /// Routes user changes through select so that stick and the Format button follow the list.
    /// </summary>
    private void cbxSticks_SelectedValueChanged( object sender, EventArgs e )
    {
      // Pass this to function; index updated from wrong scope.
      this.select( this.cbxSticks.SelectedIndex );
    }

    private void btnFormat_Click( object sender, EventArgs e )
    {
      // Select message to inform user.
      if ( this.stick == null )
      {
        return;
      }

      // When backup is enabled and checked, the user confirms the backup; when enabled and
      // unchecked, the user confirms formatting without backup; when backup is disabled, neither
      // dialog appears. Formatting starts only if every shown dialog gets Yes.
      DialogResult backup = ( (this.chkKeep.Enabled) && ( this.chkKeep.Checked ) )
        ? MessageBox.Show( this, Res.get( "MSG_BACKUP" ),    Res.get( "MSG_TITLE_BACKUP" ),     MessageBoxButtons.YesNo )
        : DialogResult.Yes;

      DialogResult format = ( (this.chkKeep.Enabled) && ( !this.chkKeep.Checked ) )
        ? MessageBox.Show( this, Res.get( "MSG_NO_BACKUP" ), Res.get( "MSG_TITLE_NO_BACKUP" ),  MessageBoxButtons.YesNo )
        : DialogResult.Yes;

      // Begin formatting if yes.
      if ( backup == DialogResult.Yes && format == DialogResult.Yes )
      {
        this.begin_process();
      }
    }

    /// <summary>
    /// Clearing and rebuilding the items drops any previous selection. For example, one disk found
    /// gives index 0 and is selected; two disks give -1, and the user must choose.
    /// </summary>
    private void btnRefresh_Click( object sender, EventArgs e )
    {
      // Find all removable media and add it to the dropdown-list.
      this.cbxSticks.Items.Clear();
      this.usbs.build();
      foreach ( UsbDisk disk in this.usbs.disks )
      {
        this.cbxSticks.Items.Add( disk );
      }

      // Reselect the only item, if possible.
      // Otherwise, clear the selection.
      int index = ( this.cbxSticks.Items.Count == 1 ) ? 0 : -1;

      this.select( index );
    }

    /// <summary>
    /// Reuses an About window that is still shown; a new one is created when none exists or the old
    /// one was disposed or hidden.
    /// </summary>
    private void btnAbout_Click( object sender, EventArgs e )
    {
      // Create a new instance, if we need one.
      if ( this.about == null || this.about.IsDisposed || !this.about.Visible )
      {
        this.about = new frmAbout();
        this.about.Show();
      }
    }

    protected override void Dispose( bool disposing )
    {
      if ( disposing )
      {
        try
        {
          this.release_resources();
        }
        finally
        {
          // Runs in finally so the base form is disposed even if releasing resources throws.
          base.Dispose( true );
        }
      }
      else
      {
        base.Dispose( false );
      }
    }
  }

  /// <summary>
  /// The name is used both to find the embedded resource and as the target file name.
  /// </summary>
  public class ResourceFile : IDisposable
  {
    // Fields
    private string name;
    private Stream rstream;

    // Methods
    public ResourceFile( string name )
    {
      this.name = name;
      // GetManifestResourceStream returns null when no such resource exists; save then fails
      // inside its try block and reports RES_ERR_COPY.
      this.rstream = typeof( ResourceFile ).Assembly.GetManifestResourceStream( name );
    }

    protected virtual void Dispose( bool disposing )
    {
      if ( disposing )
      {
        if ( this.rstream != null )
        {
          this.rstream.Close();
        }
      }
    }

    /// <summary>
    /// Creates or overwrites the named file under path. While one buffer is being written, the next
    /// read fills the other buffer, so reading and writing overlap.
    /// </summary>
    public void save( string path )
    {
      Stream destination = null;

      // Copy files between streams by double buffering.
      try
      {
        destination = new FileStream( Path.Combine( path, this.name ), FileMode.Create );

        // Buffer structure.
        int buffer_size    = 1024 * 32 -1;

        if ( !this.rstream.CanRead )
        {
          throw new InvalidOperationException( "Could not read resource." );
        }
        if ( !destination.CanWrite )
        {
          throw new InvalidOperationException( "Could not write to disk." );
        }

        byte[][] buffers   = new byte[2][] { new byte[buffer_size], new byte[buffer_size] };
        int[]    lengths   = new int[2] { 0, 0 };

        // Choose buffer and read into it.
        int i = 0;
        byte[] ra_buffer = buffers[i];
        IAsyncResult ra_task = this.rstream.BeginRead( ra_buffer, 0, ra_buffer.Length, null, null );

        IAsyncResult wa_task = null;

        // Loop until there's nothing to read.
        while ( true )
        {
          // Wait for read to finish.
          ra_task.AsyncWaitHandle.WaitOne();
          // A length of 0 means the end of the resource stream.
          lengths[i] = this.rstream.EndRead( ra_task );

          // EOF reached, finish.
          if ( lengths[i] == 0 )
          {
            // Wait for last write.
            if ( wa_task != null )
            {
              wa_task.AsyncWaitHandle.WaitOne();
              destination.EndWrite( wa_task );
            }

            destination.Flush();
            break;
          }

          // Wait for last write.
          if ( wa_task != null )
          {
            // The previous write used the buffer that the coming read will refill, so it must
            // finish first; for example, buffer 0 is written, buffer 1 is read, and buffer 0 is
            // refilled only after its write completes.
            wa_task.AsyncWaitHandle.WaitOne();
            destination.EndWrite( wa_task );
          }

          // Write last buffer from disk.
          wa_task = destination.BeginWrite( buffers[i], 0, lengths[i], null, null );

          // Swap buffers.
          i = ( i == 0 ) ? 1 : 0;

          // Read next buffer from stream.
          ra_buffer = buffers[i];
          ra_task   = this.rstream.BeginRead( ra_buffer, 0, ra_buffer.Length, null, null );
        }
      }
      catch ( Exception e )
      {
        // Wraps any failure with the resource name and target path, keeping the original exception
        // as the inner one.
        throw new Exception( Res.format( "RES_ERR_COPY", this.name, path, e.Message ), e );
      }

      finally
      {
        if ( destination != null )
        {
          // Closes the destination even on failure; a partly written file is left on disk.
          destination.Close();
        }
      }
    }

    /// <summary>
    /// Closes the resource stream; no finalizer needs to run afterwards.
    /// </summary>
    public void Dispose()
    {
      this.Dispose( true );
      GC.SuppressFinalize( this );
    }
  }
}
