/*
 * Draws a decorative frame around a control from eight bitmap pieces: four edge strips and four
 * corner pieces. The constructor loads the pieces through a resource manager, makes pure magenta
 * pixels transparent, and lays out the edge and corner rectangles for a 248x295 size. OnResize
 * rebuilds those rectangles from the control's current size, and OnPaint stretches each piece into
 * its rectangle. The edge and corner thickness stays at 7 pixels whatever the size.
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
  /// Summary description for DialogBorder.
  /// </summary>
  internal class DialogBorder : Control
  {
    /// <summary>
    /// The resource manager must exist before InitializeComponent runs, because that method loads
    /// all eight images through it. The rectangles set here only hold until the first OnResize
    /// replaces them with ones built from the real Width and Height.
    /// </summary>
    public DialogBorder()
    {
      try
      {
        _tpsRM = new TpsResourceManager();
        InitializeComponent();
        _imageAttribute = new ImageAttributes();
        // The low and high keys are both magenta, so only pixels of exactly that colour become
        // transparent when an image is drawn with these attributes.
        _imageAttribute.SetColorKey(System.Drawing.Color.Magenta, System.Drawing.Color.Magenta);

        // One thickness is shared by every edge and corner, so changing it here also changes the
        // layout that OnResize builds.
        _borderThickness = 7;

        // With the 248x295 size, the right strip starts at x 241 (248-7) and the bottom strip
        // starts at y 288 (295-7).
        _rectLeftBorder           = new Rectangle(                  0,                    0,               _borderThickness,       295);
        _rectTopBorder            = new Rectangle(                  0,                    0,               248,            _borderThickness);
        _rectRightBorder          = new Rectangle(248-_borderThickness,                    0,               _borderThickness,       295);
        _rectBottomBorder         = new Rectangle(                  0,      295-_borderThickness,          248,            _borderThickness);

        _rectLeftTopCorner        = new Rectangle(                  0,                    0,               _borderThickness,  _borderThickness);
        _rectRightTopCorner       = new Rectangle(248-_borderThickness,                    0,               _borderThickness,  _borderThickness);
        _rectLeftBottomCorner     = new Rectangle(                  0,      295-_borderThickness,          _borderThickness,  _borderThickness);
        _rectRightBottomCorner    = new Rectangle(248-_borderThickness,   295-_borderThickness,          _borderThickness,  _borderThickness);
      }
      catch ( GeneralException genExc )
      {
        // A GeneralException goes to ReThrowException, while any other exception goes to
        // GenerateException.
        ExceptionHelp.ReThrowException( this, "DialogBorder", genExc );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "DialogBorder", exc );
      }
    }

    private void InitializeComponent()
    {

      try
      {
        _imageLeftBorder = _tpsRM.GetImage( "TpsDRAVEVIOMenuLeftMid.gif" );
        _imageTopBorder = _tpsRM.GetImage( "TpsDRAVEVIOMenuMidUpperRounded.gif" );
        _imageRightBorder = _tpsRM.GetImage( "TpsDRAVEVIOMenuRightMid.gif" );
        _imageBottomBorder = _tpsRM.GetImage( "TpsDRAVEVIOMenuMidLower.gif" );
        _imageLeftTopCorner = _tpsRM.GetImage( "TpsDRAVEVIOMenuLeftUpperRounded.gif" );
        _imageRightTopCorner = _tpsRM.GetImage( "TpsDRAVEVIOMenuRightUpper.gif" );
        _imageLeftBottomCorner = _tpsRM.GetImage( "TpsDRAVEVIOMenuLeftLower.gif" );
        _imageRightBottomCorner = _tpsRM.GetImage( "TpsDRAVEVIOMenuRightLower.gif" );
        BackColor = System.Drawing.Color.White;
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "InitializeComponent", exc );
      }
    }

    /// <summary>
    /// Rebuilds the same layout as the constructor from the current size, so the edge strips
    /// stretch with the control while the corners stay 7x7. For example, at Width 300 the right
    /// strip and the right corners start at x 293.
    /// </summary>
    protected override void OnResize( EventArgs e )
    {

      try
      {
        base.OnResize( e );
        // Each edge strip spans the full width or height, so its ends overlap the corner
        // rectangles. OnPaint draws the corners last, so they cover those ends.
        _rectLeftBorder           = new Rectangle(                  0,                    0,               _borderThickness,                                           Height);
        _rectTopBorder            = new Rectangle(                  0,                    0,               Width,                                                      _borderThickness);
        _rectRightBorder          = new Rectangle(Width-_borderThickness,                    0,               _borderThickness,                                           Height);
        _rectBottomBorder         = new Rectangle(                  0,         Height-_borderThickness,         Width,                                                      _borderThickness);

        _rectLeftTopCorner        = new Rectangle(                  0,                    0,               _borderThickness,  _borderThickness);
        _rectRightTopCorner       = new Rectangle(Width-_borderThickness,                    0,               _borderThickness,  _borderThickness);
        _rectLeftBottomCorner     = new Rectangle(                  0,      Height-_borderThickness,         _borderThickness,  _borderThickness);
        _rectRightBottomCorner    = new Rectangle(Width-_borderThickness, Height-_borderThickness,         _borderThickness,  _borderThickness);
      }
      catch ( Exception exc )
      {
        ExceptionHelp.HandleException( this, "OnResize", exc );
      }
    }

    /// <summary>
    /// Each DrawImage call takes the whole source image and scales it into the target rectangle,
    /// applying the magenta colour key. The edges are drawn first and the corners after them so the
    /// corners end up on top.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      try
      {
        Graphics gphs                        = e.Graphics;

        gphs.DrawImage( _imageLeftBorder, _rectLeftBorder, 0, 0, _imageLeftBorder.Width, _imageLeftBorder.Height, GraphicsUnit.Pixel, _imageAttribute );
        gphs.DrawImage( _imageTopBorder, _rectTopBorder, 0, 0, _imageTopBorder.Width, _imageTopBorder.Height, GraphicsUnit.Pixel, _imageAttribute );
        gphs.DrawImage( _imageRightBorder, _rectRightBorder, 0, 0, _imageRightBorder.Width, _imageRightBorder.Height, GraphicsUnit.Pixel, _imageAttribute );
        gphs.DrawImage( _imageBottomBorder, _rectBottomBorder, 0, 0, _imageBottomBorder.Width, _imageBottomBorder.Height, GraphicsUnit.Pixel, _imageAttribute );

        gphs.DrawImage( _imageLeftTopCorner, _rectLeftTopCorner, 0, 0, _imageLeftTopCorner.Width, _imageLeftTopCorner.Height, GraphicsUnit.Pixel, _imageAttribute );
        gphs.DrawImage( _imageRightTopCorner, _rectRightTopCorner, 0, 0, _imageRightTopCorner.Width, _imageRightTopCorner.Height, GraphicsUnit.Pixel, _imageAttribute );
        gphs.DrawImage( _imageLeftBottomCorner, _rectLeftBottomCorner, 0, 0, _imageLeftBottomCorner.Width, _imageLeftBottomCorner.Height, GraphicsUnit.Pixel, _imageAttribute );
        gphs.DrawImage( _imageRightBottomCorner, _rectRightBottomCorner, 0, 0, _imageRightBottomCorner.Width, _imageRightBottomCorner.Height, GraphicsUnit.Pixel, _imageAttribute );

        // base.OnPaint runs after the frame is drawn, so anything the base class or Paint handlers
        // draw lands over the frame.
        base.OnPaint( e );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.HandleException( this, "OnPaint", exc );
      }
    }

    #region variables
    private TpsResourceManager                  _tpsRM                  = null;
    private Image                               _imageLeftBorder;
    private Image                               _imageTopBorder;
    private Image                               _imageRightBorder;
    private Image                               _imageBottomBorder;
    private Image                               _imageLeftTopCorner;
    private Image                               _imageRightTopCorner;
    private Image                               _imageLeftBottomCorner;
    private Image                               _imageRightBottomCorner;
    private Rectangle                           _rectLeftBorder;
    private Rectangle                           _rectTopBorder;
    private Rectangle                           _rectRightBorder;
    private Rectangle                           _rectBottomBorder;
    private Rectangle                           _rectLeftTopCorner;
    private Rectangle                           _rectRightTopCorner;
    private Rectangle                           _rectLeftBottomCorner;
    private Rectangle                           _rectRightBottomCorner;
    /// <summary>
    /// This one instance is shared by all eight DrawImage calls in OnPaint.
    /// </summary>
    private ImageAttributes                     _imageAttribute;
    private int                                 _borderThickness;
    #endregion
  }
}
