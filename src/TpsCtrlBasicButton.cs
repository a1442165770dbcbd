/*
 * An image button sized to its "up" image. It draws that image normally, and draws the "down"
 * image while a left-button press is held with the pointer inside. When no down image was given,
 * it shows the pressed state by drawing the up image with an outline over it. The mouse handlers
 * keep the press and inside flags that OnPaint reads. Dispose releases the pen and the image
 * attributes the button created.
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
  /// Summary description for TpsCtrlBasicButton.
  /// </summary>
  internal class TpsCtrlBasicButton : DRAVEVIO.Robotics.Tps.Windows.Forms.Button
  {
    /// <summary>
    /// upImage must be assigned before InitializeComponent, because that method sizes the control
    /// from upImage.Size. downImage may be null, which selects the outline style for the pressed
    /// look.
    /// </summary>
    public TpsCtrlBasicButton( Image upImage, Image downImage )
    {
      try
      {
        _upImage = upImage;
        _downImage = downImage;
        _penBorder = new Pen( DRAVEVIO_BG_Head_B );
        InitializeComponent();        
        _imageAttribute = new ImageAttributes();
        // Only pixels of exactly magenta are drawn transparent.
        _imageAttribute.SetColorKey( System.Drawing.Color.Magenta, System.Drawing.Color.Magenta );
      }
      catch (GeneralException genExc)
      {
        ExceptionHelp.ReThrowException(this, "TpsCtrlBasicButton", genExc);
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "TpsCtrlBasicButton", exc );
      }
    }

    protected override void OnMouseDown(MouseEventArgs mouseEventArgs)
    {
      try
      {
        // Only the left button counts as a press. The pointer is treated as inside because the
        // press happened on the control.
        _buttonDown = (mouseEventArgs.Button == MouseButtons.Left);
        _mouseIn = true;
        base.OnMouseDown(mouseEventArgs);
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "OnMouseDown", exc );
      }
    }

    protected override void OnMouseUp(MouseEventArgs mouseEventArgs)
    {
      try
      {
        _buttonDown                   = false;
        _mouseIn                      = false;
        base.OnMouseUp(mouseEventArgs);
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "OnMouseUp", exc );
      }
    }

    protected override void OnMouseMove(MouseEventArgs mouseEventArgs)
    {
      try
      {
        // While a press is held, the control repaints only when the pointer crosses the client
        // edge. Dragging out shows the up image again, and dragging back in restores the pressed
        // look.
        if (_buttonDown)
        {
          bool inside = ClientRectangle.Contains(mouseEventArgs.X, mouseEventArgs.Y);
          if (inside != _mouseIn)
          {
            _mouseIn = inside;
            Invalidate();
          }
        }
        base.OnMouseMove(mouseEventArgs);
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "OnMouseMove", exc );
      }
    }

    public Image ImageUp
    {
      get
      {
        return _upImage;
      }
    }

    public Image ImageDown
    {
      get
      {
        return _downImage;
      }
    }

    protected override void OnPaint(PaintEventArgs paintEventData)
    {
      try
      {
        base.OnPaint(paintEventData);
        Graphics gphs = paintEventData.Graphics;
        // Both flags must be true, so a press that has been dragged outside the control paints
        // like the unpressed state.
        if (_buttonDown && _mouseIn)
        {
          if ( _downImage == null )
          {
            // The source area is fixed at 62x55 pixels, so the images are expected to be at least
            // that size. The outline is drawn over the image.
            gphs.DrawImage( _upImage, ClientRectangle, 0, 0, 62, 55, GraphicsUnit.Pixel, _imageAttribute);
            gphs.DrawRectangle( _penBorder, ClientRectangle );
          }
          else
          {
            gphs.DrawImage( _downImage, ClientRectangle, 0, 0, 62, 55, GraphicsUnit.Pixel, _imageAttribute);
          }
        }
        else
        {
          // The unpressed state and a press dragged outside both use the up image.
          gphs.DrawImage(_upImage, ClientRectangle, 0, 0, 62, 55, GraphicsUnit.Pixel, _imageAttribute);
        }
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
        Size                    = _upImage.Size;
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "InitializeComponent", exc );
      }
    }

    /// <summary>
    /// The pen and the attributes are set to null after disposal, so a repeated call skips them.
    /// The images passed to the constructor are not disposed here.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      try
      {
        if( disposing )
        {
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
      catch ( GeneralException genExc )
      {
        ExceptionHelp.ReThrowException( this, "Dispose", genExc );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "Dispose", exc );
      }
    }

    #region variables
    private Image                                 _upImage;
    private Image                                 _downImage;
    private ImageAttributes                       _imageAttribute;
    private Pen                                   _penBorder;
    private bool                                  _buttonDown                   = false;
    private bool                                  _mouseIn                      = false;
    #endregion
  }
}
