/*
 * A white panel for adjusting jog speed. It holds a 32x32 joystick icon, a label showing the speed
 * percentage, and decrease and increase image buttons along its bottom. Each button click is
 * passed on through IncrJogSpeedButtonClicked or DecrJogSpeedButtonClicked, with the panel as
 * sender and null event data. The panel does not change the speed itself: the owner handles those
 * events and sets the shown value through SpeedRatio. OnPaint adds the icon and a light grey
 * one-pixel outline.
 */
using System;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.GTPU.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Summary description for TpsCtrlJogSpeedSettings.
  /// </summary>
  internal class TpsCtrlJogSpeedSettings : Panel
  {
    /// <summary>
    /// The resource manager and the image attributes must exist before InitializeComponent, because
    /// it loads images through the manager and sets the colour key on the attributes.
    /// </summary>
    public TpsCtrlJogSpeedSettings()
    {
      try
      {
        _tpsRM                  = new TpsResourceManager();
        _imageAttribute         = new ImageAttributes();
        _penBorder              = new Pen( Color.LightGray );
        InitializeComponent();
      }
      catch ( GeneralException genExc )
      {
        ExceptionHelp.ReThrowException( this, "TpsCtrlCoordinateSystemButton", genExc );
      }
      catch ( Exception exc )
      {
          ExceptionHelp.GenerateException( this, "TpsCtrlCoordinateSystemButton", exc );
      }
    }

    private void InitializeComponent()
    {
      BackColor = Color.White;
      _lblSpeedDisplay = new Label();
      _lblSpeedDisplay.Font = TpsFont.Font12b;
      _lblSpeedDisplay.Size = new Size( 62, 20 );
      _lblSpeedDisplay.TextAlign = ContentAlignment.TopCenter;
      _lblSpeedDisplay.Text = "100 %";
      _joystickImage = _tpsRM.GetImage( "tpu-Jogging32.png" );
      _imageAttribute.SetColorKey( System.Drawing.Color.Magenta, System.Drawing.Color.Magenta );
      _incrSpeedButton = new TpsCtrlBasicButton( _tpsRM.GetImage( "TpsQuickSetSpeedIncr.png" ), null );
      _decrSpeedButton = new TpsCtrlBasicButton( _tpsRM.GetImage( "TpsQuickSetSpeedDecr.png" ), null );
      Size = new Size( 15 + 2 * _decrSpeedButton.Width, 115 );
      _decrSpeedButton.Location = new Point( 5, Height - _incrSpeedButton.Height - 5 );
      _incrSpeedButton.Location = new Point( _decrSpeedButton.Right + 5, Height - _incrSpeedButton.Height - 5 );
      _lblSpeedDisplay.Location = new Point( 36, _incrSpeedButton.Top - _lblSpeedDisplay.Height );
      _incrSpeedButton.Click += new System.EventHandler( _incrSpeedButton_Click );
      _decrSpeedButton.Click += new System.EventHandler( _decrSpeedButton_Click );
      Controls.Add( _lblSpeedDisplay );
      Controls.Add( _incrSpeedButton );
      Controls.Add( _decrSpeedButton );
    }

    /// <summary>
    /// The value is shown as is with a " %" suffix, so 75 shows as "75 %". The value is not checked
    /// or limited.
    /// </summary>
    public int SpeedRatio
    {
      set
      {
        _lblSpeedDisplay.Text = value + " %";
        _lblSpeedDisplay.Invalidate();
      }
    }

    protected override void Dispose( bool disposing )
    {
      try
      {
        if( disposing )
        {
          // The child buttons are disposed and cleared explicitly, along with the pen and the
          // attributes this panel created.
          if ( _incrSpeedButton != null )
          {
            _incrSpeedButton.Dispose();
            _incrSpeedButton = null;
          }
          if ( _decrSpeedButton != null )
          {
            _decrSpeedButton.Dispose();
            _decrSpeedButton = null;
          }
          if ( _penBorder != null )
          {
            _penBorder.Dispose();
            _penBorder = null;
          }
          if ( _imageAttribute != null )
          {
            _imageAttribute.Dispose();
            _imageAttribute = null;
          }
        }
        base.Dispose( disposing );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "Dispose", exc );
      }
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Graphics gphs = e.Graphics;
      // The icon is always drawn from the top-left 32x32 pixels of the loaded image into a fixed
      // spot at (50,4).
      gphs.DrawImage( _joystickImage, new Rectangle( 50, 4, 32, 32 ), 0, 0, 32, 32, GraphicsUnit.Pixel, _imageAttribute );
      // Using Width-1 and Height-1 keeps the one-pixel outline inside the client area.
      gphs.DrawRectangle( _penBorder, 0, 0, Width - 1, Height - 1 );
      base.OnPaint( e );
    }

    private void _incrSpeedButton_Click(object sender, EventArgs e)
    {
      try
      {
        // The click is raised as the panel's own event, with the panel as sender and null
        // EventArgs.
        IncrJogSpeedButtonClicked( this, null );
      }
      catch ( GeneralException genExc )
      {
        ExceptionHelp.ReThrowException( this, "_incrSpeedButton_Click", genExc );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "_incrSpeedButton_Click", exc );
      }
    }

    private void _decrSpeedButton_Click(object sender, EventArgs e)
    {
      try
      {
        DecrJogSpeedButtonClicked( this, null );
      }
      catch ( GeneralException genExc )
      {
        ExceptionHelp.ReThrowException( this, "_decrSpeedButton_Click", genExc );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "_decrSpeedButton_Click", exc );
      }
    }

    public event System.EventHandler IncrJogSpeedButtonClicked;
    public event System.EventHandler DecrJogSpeedButtonClicked;

    #region variables
    private TpsResourceManager                    _tpsRM;
    private TpsCtrlBasicButton                    _incrSpeedButton;
    private TpsCtrlBasicButton                    _decrSpeedButton;
    private Label                                 _lblSpeedDisplay;
    private Image                                 _joystickImage;
    private ImageAttributes                       _imageAttribute;
    private Pen                                   _penBorder;
    #endregion
  }
}
