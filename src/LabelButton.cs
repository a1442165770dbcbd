/*
 * A push button that draws one of two background images, depending on whether it looks pressed. It
 * can add an optional 24x24 icon on the left and draws its text centred, with a lower limit on the
 * left indent. The mouse handlers track whether the left button is held and whether the pointer is
 * inside, and OnPaint combines that with ButtonSelected to pick the pressed look. The measured
 * text size is cached and cleared when Text or Font changes, and the text brush is rebuilt when
 * the effective ForeColor changes.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl;


namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Summary description for LabelButton.
  /// </summary>
  internal class LabelButton : DRAVEVIO.Robotics.Tps.Windows.Forms.Button
  {
    /// <summary>
    /// InitializeComponent runs first to load the button images and set the 129x40 size. The text
    /// brush is then built from the ForeColor at that point.
    /// </summary>
    internal LabelButton()
    {
      try
      {
        _tpsRM = new TpsResourceManager();
        InitializeComponent();
        _brushText = new SolidBrush(ForeColor);
      }
      catch ( GeneralException gexc )
      {
        ExceptionHelp.GenerateException( this, "LabelButton", gexc );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "LabelButton", exc );
      }
    }

    /// <summary>
    /// This is the optional icon. When it is null, no icon is drawn and the text may start as close
    /// as 2 pixels from the left.
    /// </summary>
    public Image Image
    {
      get { return _image; }
      set
      {
        try
        {
          _image = value;
          Invalidate();
        }
        catch ( Exception exc )
        {
          ExceptionHelp.GenerateException( this, "set Image", exc );
        }
      }
    }

    /// <summary>
    /// When true, the control is painted pressed, with the pressed image and offset text, whatever
    /// the mouse is doing.
    /// </summary>
    public bool ButtonSelected
    {
      get { return _buttonSelected; }
      set
      {
        try
        {
          _buttonSelected = value;
          Invalidate();
        }
        catch ( Exception exc )
        {
          ExceptionHelp.GenerateException( this, "set ButtonSelected", exc );
        }
      }
    }

    /// <summary>
    /// Only the left button starts a press. The pointer is treated as inside because the press
    /// happened on the control.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs mouseEventArgs )
    {
      try
      {
        _buttonDown = ( mouseEventArgs.Button==MouseButtons.Left );
        _mouseIn = true;
        base.OnMouseDown( mouseEventArgs );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "OnMouseDown", exc );
      }
    }

    protected override void OnMouseUp( MouseEventArgs mouseEventArgs )
    {
      try
      {
        _buttonDown         = false;
        _mouseIn            = false;
        base.OnMouseUp( mouseEventArgs );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "OnMouseUp", exc );
      }
    }

    protected override void OnMouseMove( MouseEventArgs mouseEventArgs )
    {
      try
      {
        // Position is only tracked during a press. Invalidate runs only when the pointer crosses
        // the client edge, so the pressed look follows the pointer in and out without repainting
        // on every move.
        if ( _buttonDown )
        {
          bool inside             = ClientRectangle.Contains( mouseEventArgs.X, mouseEventArgs.Y );
          if ( inside != _mouseIn )
          {
            _mouseIn              = inside;
            Invalidate();
          }
        }
        base.OnMouseMove( mouseEventArgs );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "OnMouseMove", exc );
      }
    }

    protected override void OnTextChanged( EventArgs e )
    {
      // Clearing the cache makes the next OnPaint measure the new text.
      textSize = SizeF.Empty;
      base.OnTextChanged( e );
    }

    protected override void OnFontChanged( EventArgs e )
    {
      textSize = SizeF.Empty;
      base.OnFontChanged( e );
    }

    public override Color ForeColor
    {
      get
      {
        try
        {
          return base.ForeColor;
        }
        catch ( Exception exc )
        {
          ExceptionHelp.GenerateException( this, "get ForeColor", exc );
          throw;
        }
      }
      // The old colour is compared with the value read back through the getter, so the brush is
      // rebuilt and the control repainted only when the effective colour actually changes.
      set
      {
        try
        {
          Color           oldColor = base.ForeColor;
          base.ForeColor = value;
          if ( oldColor != ForeColor )
          {
            if ( _brushText != null )
            {
              _brushText.Dispose();
              _brushText              = null;
            }
            _brushText = new SolidBrush( ForeColor );
            Invalidate();
          }
        }
        catch ( Exception exc )
        {
          ExceptionHelp.GenerateException( this, "set ForeColor", exc );
        }
      }
    }

    protected override void OnPaint( PaintEventArgs paintEventArgs )
    {
      try
      {
        base.OnPaint( paintEventArgs );
        Graphics gphs = paintEventArgs.Graphics;
        Image image = _imageButton;
        // The control looks pressed while a left press is under way with the pointer inside, or
        // whenever ButtonSelected is true.
        if ( ( _buttonDown && _mouseIn ) || _buttonSelected )
        {
          image = _imageButtonPressed;
        }
        else
        {
          image = _imageButton;
        }
        gphs.DrawImage( image, ClientRectangle, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, _imageAttribute );

        int maxWidth      = Width-4;
        int indent        = 2;
        int maxHeight     = Height;
        int indentTop     = 2;
        if ( _image != null )
        {
          int imageIndent = 4;
          int imageWH     = 24;
          // Centres the icon vertically but keeps it at least 4 pixels from the top. At Height 40
          // the top is (40-24)/2 = 8, while at Height 30 it is 3, which is raised to 4.
          int imageTop    = (Height-imageWH)/2;
          if ( imageTop < imageIndent )
          {
            imageTop      = imageIndent;
          }
          Rectangle iconRect  = new Rectangle( imageIndent, imageTop, imageWH, imageWH );
          gphs.DrawImage( _image, iconRect, 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel, _imageAttribute );
          // The icon takes up 28 pixels (4 + 24), so the minimum text indent becomes 30.
          indent         += imageIndent + imageWH;
        }
        // The text size is measured once and cached until Text or Font changes.
        if ( textSize.IsEmpty )
        {
          textSize      = gphs.MeasureString( Text, Font );                      
        }
        // The text is centred in Width-4. At Width 129 that area is 125, so a 50-pixel-wide text
        // starts at 37.5. A 100-pixel-wide text would start at 12.5, which is clamped to the
        // indent (2, or 30 with an icon).
        float textLeft   = (maxWidth-textSize.Width)/2.0f;
        if ( textLeft < indent )
        {
          textLeft       = indent;
        }
        float textTop    = (maxHeight-textSize.Height)/2.0f;
        if ( textTop < indentTop )
        {
          textTop        = indentTop;
        }
        // The pressed look shifts the text one pixel right and one pixel down.
        if ( ( _buttonDown && _mouseIn ) || _buttonSelected )
        {
          textLeft++;
          textTop++;
        }
        gphs.DrawString( Text, Font, _brushText, textLeft, textTop );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.HandleException( this, "OnPaint", exc );
      }
    }

    private void InitializeComponent()
    {
      try
      {
        _imageButton                  = _tpsRM.GetImage( "MrsLabelButton.jpg" );
        _imageButtonPressed           = _tpsRM.GetImage( "MrsLabelButtonSel.jpg" );
        BackgroundImage = _imageButton;
        Location = new Point( 0, 0 );
        Size = new Size( 129, 40 );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "InitalizeComponent", exc );
      }
    }

    #region variables
    private TpsResourceManager                    _tpsRM                        = null;
    private Image                                 _imageButton;
    private Image                                 _imageButtonPressed;
    private Image                                 _image;
    private bool                                  _buttonDown                   = false;
    private bool                                  _mouseIn                      = false;
    private bool                                  _buttonSelected               = false;
    private SolidBrush                            _brushText;
    private ImageAttributes                       _imageAttribute               = new ImageAttributes();
    /// <summary>
    /// SizeF.Empty means the text has not been measured since the last Text or Font change.
    /// </summary>
    private SizeF                                 textSize                      = SizeF.Empty;
    #endregion
  }
}
