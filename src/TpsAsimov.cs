/*
 * Supplies a quick-bar entry whose button shows a robot image and, when pressed, opens a
 * TpsAsimovForm bound to the stored controller. CreateOption turns the pressed button's screen
 * position into a connection offset on the quick bar and builds the form in Small mode. The last
 * form created is kept so Dispose can release it.
 */
using System;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// Summary description for TpsAsimov.
  /// </summary>
  internal class TpsAsimov : TpsQuickObject
  {
    private TpsResourceManager _tpsRM;
    /// <summary>
    /// Null until CreateOption runs; each call replaces it with the new form.
    /// </summary>
    private TpsAsimovForm _qfrm;

    private Controller _dclController;    
    
    //***************************************************************************************
    // Public Methods
    //***************************************************************************************
    #region Construction and Destruction

    /// <summary>
    /// Constructor.
    /// </summary>
    public TpsAsimov(Controller dclController)
    {
      try
      {
        _tpsRM = new TpsResourceManager();
        _dclController = dclController;
      }
      catch (GeneralException ex)
      {
        ExceptionHelp.ReThrowException(this, "TpsAsimov", ex);
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "TpsAsimov", ex);
      }
    }

    public override void Dispose()
    {
      try
      {
        // Dispose can run before any form was ever created.
        if (_qfrm != null)
          _qfrm.Dispose();
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "Dispose", ex);
      }
    }
    #endregion

    /// <summary>
    /// Load appropriate images 
    /// </summary>
    public override void AddActiveUpAndDownImage()
    {
      try
      {
        UpImage = _tpsRM.GetImage("TpsAsimovRobot.png");
        // No pressed-state image; DownImage stays null.
        DownImage = null;
      }
      catch (GeneralException ex)
      {
        ExceptionHelp.ReThrowException(this, "AddActiveUpAndDownImage", ex);
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "AddActiveUpAndDownImage", ex);
      }
    }

    public override TpsQuickSetBase CreateOption(System.Windows.Forms.Control sender, System.Windows.Forms.Control QuickB)
    {
      try
      {
        // Example: a 40-pixel button at screen Y 200 with the bar top at 100 gives a connection
        // offset of 200 + 20 - 100 = 120.
        System.Drawing.Rectangle r = new System.Drawing.Rectangle(0, 0, 0, 0);
        // Translate the button dimensions to screen coordinates
        r = sender.RectangleToScreen(sender.ClientRectangle);
        // Vertical centre of the button, relative to the quick bar's top
        int qbarY = (r.Y + sender.Height / 2) - QuickB.Top;
        // Pass the offset and the bar position to the quick bar info
        TpsQuickSetBase.TpsQuickBarInfo tpsQuickBarInfo = new TpsQuickSetBase.TpsQuickBarInfo(qbarY, QuickB.Left, QuickB.Top, 384);
        // The base constructor places the form left of the bar: with QuickB.Left 600 and Small
        // width 250, Left is 600 - 250 - 2 = 348.
        _qfrm = new TpsAsimovForm(_dclController, TpsQuickSetBase.TpsQuickFormModes.Small, tpsQuickBarInfo);
        return _qfrm;
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "CreateOption", ex);
        // Rethrows so the method never returns without a form.
        throw;
      }
    }
  }
}
