/*
 * Draws a rectangular outline of adjustable thickness, made of nested one-pixel rectangles in a
 * single pen colour. Blink switches the outline on or off and repaints, Thickness is kept at 1 or
 * more, and Color replaces the pen. Dispose releases the pen.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Dcl;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Summary description for TpsCtrlBorder.
  /// </summary>
  internal class TpsCtrlBorder : TpsControl
  {
    public TpsCtrlBorder()
    {
      try
      {
        _pen = new Pen(DRAVEVIO_BG_Head_B);
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "TpsCtrlBorder", exc );
      }
    } 

    protected override void Dispose( bool disposing )
    {
      try
      {
        // The IsDisposed check keeps a second Dispose call from touching the pen again.
        if (!IsDisposed)
        {
          if( disposing && ( _pen != null ) )
          {
            _pen.Dispose();
            _pen = null;
          }
        }
        base.Dispose( disposing );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.GenerateException( this, "Dispose", exc );
      }
    }

    /// <summary>
    /// Replaces the pen without calling Invalidate, so the new colour appears at the next repaint.
    /// </summary>
    public Color Color
    {
      set
      {
        try
        {
          if ( _pen != null )
          {
            _pen.Dispose();
          }
          _pen = new Pen( value );
        }
        catch ( Exception exc )
        {
          ExceptionHelp.GenerateException( this, "set Color", exc );
        }
      }
    }

    public int Thickness
    {
      get { return _thickness; }
      set
      {
        try
        {
          // The comparison uses the raw value, before clamping. For example, setting 0 while the
          // thickness is 3 stores 1 and repaints, and setting 0 again stores 1 again and repaints
          // once more.
          if (value != _thickness)
          {
            _thickness = value;
            if (_thickness < 1)
            {
              _thickness = 1;
            }      
            Invalidate();
          }
        }
        catch ( Exception exc )
        {
          ExceptionHelp.GenerateException( this, "set Thickness", exc );
        }
      }
    }

    public bool Coordinated
    {
      get { return _isCoordinated; }
      set
      {
        _isCoordinated = value;
      }
    }

    public bool Blink
    {
      set
      {
        try
        {
          // False hides the outline at the next paint and true shows it again.
          _showBorder = value;
          Invalidate();
        }
        catch ( Exception exc )
        {
          ExceptionHelp.GenerateException( this, "set Blink", exc );
        }
      }
    }

    protected override void OnPaint( PaintEventArgs paintEventArgs )
    {
      try
      {
        if (_showBorder)
        {
          Graphics gphs                        = paintEventArgs.Graphics;
          // Each pass draws one pixel further in and two pixels smaller. At thickness 3 on a
          // 100x50 control, the rectangles are (0,0,99,49), (1,1,97,47) and (2,2,95,45).
          for ( int thickness = 0; thickness < _thickness; thickness++ )
          {
            gphs.DrawRectangle( _pen, thickness, thickness, ClientRectangle.Width-1 - 2*thickness, ClientRectangle.Height-1 - 2*thickness);
          }
        }
        base.OnPaint( paintEventArgs );
      }
      catch ( Exception exc )
      {
        ExceptionHelp.HandleException( this, "OnPaint", exc );
      }
    }

    #region variables
    private bool                                _isCoordinated      = false;
    private int                                 _thickness          = 1;
    private Pen                                 _pen;
    private bool                                _showBorder         = true;
    #endregion
  }
}
