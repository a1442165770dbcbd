/*
 * Builds the quick-set jog panel: a top row of four coordinate-system buttons and a lower row of
 * six motion-mode buttons, both right-aligned, plus a jog speed control at the top left, an
 * increment button at the bottom left and, only when the controller reports the "CODE" option, a
 * motion supervision button beside it. Clicks on these child controls are not acted on here; they
 * are re-raised as this panel's own events. The owner then calls SelectCoordinateSystem and
 * SelectMotionMode to move the highlight, and ValidMotionModes to restrict and re-pack the mode
 * row. The constructor must read the option before InitializeComponent runs, because that flag
 * decides whether the supervision button is created. GeneralException is passed on through
 * ExceptionHelp.ReThrowException, other exceptions go through GenerateException, and paint and
 * click handlers use HandleException.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Resources;
using IncrementalModeType = DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// This class derives from System.Windows.Form.Panel and is a panel
  /// of form Taf.QuickSetForm that contains all controls with which the user can 
  /// select motion modes (types) and coordinate sytems.
  /// </summary>
  internal class PanelDetails : Panel, IDisposable
  {
    #region Private Variables
    /// <summary>
    /// Fixed panel width; the right-aligned rows take their left start from it as SizeX - count *
    /// 68 - 3, so four coordinate buttons start at x = 285.
    /// </summary>
    private const int SizeX = 560;
    /// <summary>
    /// Fixed panel height; the increment and supervision buttons are placed 5 pixels above this
    /// bottom edge.
    /// </summary>
    private const int SizeY = 184;

    private TpsResourceManager _tpsRM;

    /// <summary>
    /// Order here is World, Base, Wobj, Tool, and that order is the left-to-right order on screen.
    /// </summary>
    private List<JogButton> _buttonsCoord;
    /// <summary>
    /// Joint, Linear, Reorient, Axis1Axis3, Axis4Axis6, Axis7Axis9 in screen order;
    /// GetButton(MotionModeType) returns the first button whose mode matches.
    /// </summary>
    private List<JogButton> _buttonsMode;
    private TpsCtrlIncrButton _buttonIncrement;
    /// <summary>
    /// Stays null when collision detection is not installed, which is why MotionSupervision and
    /// Dispose check for null.
    /// </summary>
    private MotionSupervisionButton _buttonSupervision;

    /// <summary>
    /// Holds the last mode passed to SelectMotionMode so that its button can be deselected on the
    /// next call.
    /// </summary>
    private MotionModeType            _activeMotionMode;
    private DRAVEVIO.Robotics.Controllers.    RapidDomain.
            CoordinateSystemType _activeCoordinateSystem;

    /// <summary>
    /// Control to display, increment and decrement jog speed.
    /// </summary>
    private TpsCtrlJogSpeedSettings _jogSpeedSettings;

    /// <summary>
    /// Starts true, so until an owner sets it false ShowJogSupervision depends only on whether the
    /// option is installed.
    /// </summary>
    private bool _bJogSupervisionStatus = true;

    #region Private Variables for Customized Attributes

    /// <summary>
    /// Y position of the motion-mode row: button height 65 + margin 5 + click offset 1 = 71, set in
    /// InitializeComponent and reused by ValidMotionModes when it re-packs the row.
    /// </summary>
    private int ModeY;

    #endregion

    private Pen _penBorder;
    /// <summary>
    /// Set in the constructor from the controller option query; read through
    /// CollisionDetectionInstalled while InitializeComponent builds the controls.
    /// </summary>
    private bool _bColDectInstalled = false;

    #endregion

    #region Events

    /// <summary>
    /// Handler receives the coordinate system of the button that was clicked.
    /// </summary>
    public delegate void CoordSystemEventHandler(CoordinateSystemType type);
    public event CoordSystemEventHandler CoordSystemButtonClicked ;  ///< Event handler for selecting coordinate system.

    public delegate void MotionModeEventHandler(MotionModeType type);
    public event MotionModeEventHandler MotionModeButtonClicked ;    ///< Event handler for selecting motion mode.

    public event EventHandler SupervisionButtonClicked ;             ///< Event handler for clicking Motion Supervision button when active.

    public event EventHandler IncrementalModeButtonClicked ;         ///< Event handler for clicking increment button.

    /// <summary>
    /// Event handler for clicking Increase Jog Mode Speed button.
    /// </summary>
    public event EventHandler IncrJogSpeedButtonClicked; 

    /// <summary>
    /// Event handler for clicking Decrease Jog Mode Speed button.
    /// </summary>
    public event EventHandler DecrJogSpeedButtonClicked; 

    #endregion

    #region Public (Readonly-) Properties

    /// <summary>
    /// Speed ratio for the manipulator
    /// </summary>
    public int SpeedRatio
    {
      // Write-only; the value is handed straight to the jog speed control, which does the
      // displaying.
      set { _jogSpeedSettings.SpeedRatio = value; }
    }

    /// <summary>
    /// Indication about collision detection is installed or not.
    /// </summary>
    public bool CollisionDetectionInstalled
    {
      get {return (_bColDectInstalled);}
    }

    /// <summary>
    /// Indication about joge supervision is enabled at system parameters view.
    /// </summary>
    public bool JogSupervisionStatus
    {
      get {return (_bJogSupervisionStatus);}
      set {_bJogSupervisionStatus = value;}
    }


    /// <summary>
    /// Indication about joge supervision is enabled for panel display.
    /// </summary>
    public bool ShowJogSupervision
    {
      // True only when the option is installed and supervision is also enabled in the system
      // parameters.
      get {return (CollisionDetectionInstalled && JogSupervisionStatus);}
    }

    /// <summary>
    /// Gets/Sets current incremental mode. Refer DRAVEVIO.Robotics.Controllers for further details.
    /// </summary>
    public IncrementalModeType IncrementalMode
    {
      get
      {
        // Starts at the enum default so the getter has a value to return on every path.
        IncrementalModeType type = default(IncrementalModeType);
        try
        {
          type = _buttonIncrement.IncrementalMode;
        }
        catch(GeneralException ex)
        {
          // GeneralException is passed on through the helper; any other exception is wrapped by
          // GenerateException below.
          ExceptionHelp.ReThrowException(this, "get IncrementalMode", ex);
        }
        catch(Exception ex)
        {
          ExceptionHelp.GenerateException(this, "get IncrementalMode", ex);
        }
        return type;
      }
      set
      {
        try
        {
          _buttonIncrement.IncrementalMode = value;
        }
        catch(GeneralException ex)
        {
          ExceptionHelp.ReThrowException(this, "set IncrementalMode", ex);
        }
        catch(Exception ex)
        {
          ExceptionHelp.GenerateException(this, "set IncrementalMode", ex);
        }
      } 
    }

    public MotionSupervisionButton MotionSupervisionButton
    {      get { return _buttonSupervision; }
    } 
    
    public bool MotionSupervision
    {
      // Reports false when no supervision button exists instead of failing.
      get { return (_buttonSupervision != null &&
                   _buttonSupervision.MotionSupervision); }
      // Ignored when there is no supervision button.
      set { if(_buttonSupervision != null) _buttonSupervision.MotionSupervision = value; }
    }
    #endregion

    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public PanelDetails(Dcl.Controller controller)
    {
      try
      {
        // initialize the new resource manager for here
        _tpsRM = new TpsResourceManager();

        // special color for border drawing
        _penBorder = new Pen(TpsControl.DRAVEVIO_BG_Head_B);

        // Must run before InitializeComponent, which creates the supervision button only when this
        // is true.
        _bColDectInstalled = controller.IsOptionPresent("CODE");

        // do the initialization :
        InitializeComponent();
      }
      catch(GeneralException ex)
      {
        ExceptionHelp.ReThrowException(this, "TpsCtrlCoordSystemSelection", ex);
      }
      catch(Exception ex)
      {
        ExceptionHelp.GenerateException(this, "TpsCtrlCoordSystemSelection", ex);
      }
    }
    #endregion

    /// <summary>
    /// This method only initialize the current control (graphics stuff).
    /// </summary>
    #region Initialization
    private void InitializeComponent()
    {
      try
      {
        Size = new System.Drawing.Size(SizeX, SizeY);
        BackColor = Color.White;

        // allocate and init jog speed control
        _jogSpeedSettings = new TpsCtrlJogSpeedSettings();
        _jogSpeedSettings.Location = new System.Drawing.Point(5, 5);

        // prepare list of coordinate system buttons
        _buttonsCoord = new List<JogButton>(4);
        _buttonsCoord.Add(new JogButton(CoordinateSystemType.World));
        _buttonsCoord.Add(new JogButton(CoordinateSystemType.Base));
        _buttonsCoord.Add(new JogButton(CoordinateSystemType.Wobj));
        _buttonsCoord.Add(new JogButton(CoordinateSystemType.Tool));

        // prepare list of motion mode buttons
        _buttonsMode = new List<JogButton>(6);
        _buttonsMode.Add(new JogButton(MotionModeType.Joint));
        _buttonsMode.Add(new JogButton(MotionModeType.Linear));
        _buttonsMode.Add(new JogButton(MotionModeType.Reorient));
        _buttonsMode.Add(new JogButton(MotionModeType.Axis1Axis3));
        _buttonsMode.Add(new JogButton(MotionModeType.Axis4Axis6));
        _buttonsMode.Add(new JogButton(MotionModeType.Axis7Axis9));

        // layout settings
        const int marginY     = 5;
        const int marginX     = 3;
        Size size             = new Size(68, 65);
        const int clickOffset = 1;  // fix for push buttons

        ModeY = size.Height + marginY + clickOffset;

        foreach (JogButton button in _buttonsCoord)
        {
          button.Click  += new EventHandler(_coordinateSystemButton_Click);
          button.Size    = size;
          button.MarginY = marginY;
          button.MarginX = marginX;
        }
        foreach (JogButton button in _buttonsMode)
        {
          button.Click  += new EventHandler(_motionModeButton_Click);
          button.Size    = size;
          button.MarginY = marginY;
          button.MarginX = marginX;
        }

        int leftMode  = SizeX - (_buttonsMode.Count * size.Width) - marginX;
        int leftCoord = SizeX - (_buttonsCoord.Count * size.Width) - marginX;

        LayoutButtons(_buttonsMode, leftMode, ModeY);
        LayoutButtons(_buttonsCoord, leftCoord, marginY);

        _buttonIncrement = new TpsCtrlIncrButton();
        _buttonIncrement.Location = new System.Drawing.Point(10
          , this.Height - _buttonIncrement.Height - 5);
        _buttonIncrement.Click  += new EventHandler(_buttonIncrement_Click);

        if (CollisionDetectionInstalled)
        {
          _buttonSupervision = new MotionSupervisionButton();
          _buttonSupervision.Location = new System.Drawing.Point(
              _buttonIncrement.Right + 5
            , this.Height - _buttonSupervision.Height - 5);
          _buttonSupervision.Click  += new EventHandler(_buttonSupervision_Click);

        }

        _jogSpeedSettings.IncrJogSpeedButtonClicked 
          += new EventHandler(_jogSpeedSettings_IncrJogSpeedButtonClicked);
        _jogSpeedSettings.DecrJogSpeedButtonClicked
          += new EventHandler(_jogSpeedSettings_DecrJogSpeedButtonClicked);
        
        
        Controls.Add(_buttonIncrement);
        if (_buttonSupervision != null)
          Controls.Add(_buttonSupervision);

        foreach (JogButton button in _buttonsCoord)
        {
          Controls.Add(button);
        }
        foreach (JogButton button in _buttonsMode)
        {
          Controls.Add(button);
        }

        this.Controls.Add(_jogSpeedSettings);
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
      }
    }
    #endregion
    #region Dispose

    /// <summary>
    /// Disposes every child created in InitializeComponent, then the base panel; the lists
    /// themselves are kept but emptied.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (disposing)
        {
          if (_penBorder != null)
          {
            _penBorder.Dispose();
            _penBorder = null;
          }

          if (_jogSpeedSettings != null)
          {
            _jogSpeedSettings.Dispose();
            _jogSpeedSettings = null;
          }

          // Each button is disposed, its slot set to null and the list cleared, so later lookups
          // find no buttons.
          for (int i = 0; i < _buttonsCoord.Count; ++i)
          {
            if (_buttonsCoord[i] != null)
            {
              _buttonsCoord[i].Dispose();
              _buttonsCoord[i] = null;
            }
          }
          _buttonsCoord.Clear();

          for (int i = 0; i < _buttonsMode.Count; ++i)
          {
            if (_buttonsMode[i] != null)
            {
              _buttonsMode[i].Dispose();
              _buttonsMode[i] = null;
            }
          }
          _buttonsMode.Clear();

          if (_buttonIncrement != null)
          {
            _buttonIncrement.Dispose();
            _buttonIncrement = null;
          }

          if (_buttonSupervision != null)
          {
            _buttonSupervision.Dispose();
            _buttonSupervision= null;
          }
        }

        // make sure to call base class' dispose method.
        base.Dispose( disposing );
      }
      catch (GeneralException ex)
      {
        ExceptionHelp.ReThrowException(this, "Dispose", ex);
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "Dispose", ex);
      }
    }
    #endregion
    #region public methods

    /// <summary>
    /// Hides the coordinate system buttons
    /// </summary>
    public void HideCoordinateSystemButtons()
    {
      // Buttons stay visible: they are disabled and drawn crossed instead of being hidden.
      try
      {
        foreach (JogButton button in _buttonsCoord)
        {
          button.Enabled = false;
          button.Crossed = true;
        }
      }
      catch(Exception ex)
      {
        ExceptionHelp.GenerateException(this, "HideCoordinateSystemButtons", ex);
      }
    }

    /// <summary>
    /// Shows the coordinate system buttons
    /// </summary>
    public void ShowCoordinateSystemButtons()
    {
      try
      {
        foreach (JogButton button in _buttonsCoord)
        {
          button.Enabled = true;
          button.Crossed = false;
        }
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "ShowCoordinateSystemButtons", ex);
      }
    }

    #region layout methods
    // count how many buttons of group that are valid
    private int GetValidCount(List<JogButton> items)
    {
      // Only buttons marked Valid count; disabled or crossed buttons that are still valid are
      // included.
      int count = 0;
      foreach (JogButton button in items)
      {
        if (button.Valid)
          count++;
      }
      return count;
    }

    // layout valid buttons
    private void LayoutButtons(List<JogButton> items, int left, int y)
    {
      // prev is the last button placed, so each valid button is put right after it with no gap.
      JogButton prev = null;
      foreach (JogButton button in items)
      {
        if (button.Valid)
        {
          // The first valid button goes at left and each later one at prev.Left + prev.Width; with
          // six valid 68-wide buttons and left = 149 they land at 149, 217, 285 and so on, ending
          // at 557. Invalid buttons are hidden and take no slot.
          int x = left;
          if (prev != null)
            x = prev.Left + prev.Width;

          button.Location = new Point(x, y);
          button.Show();
          prev = button;
        }
        else
          button.Hide();
      }
    }

    // find button from motion mode
    private JogButton GetButton(MotionModeType mode)
    {
      // Returns null when no button has that mode.
      JogButton button = null;
      foreach (JogButton b in _buttonsMode)
      {
        if (b.MotionMode == mode)
        {
          button = b;
          break;
        }
      }
      return button;
    }

    // make sure special modes are hidden
    private void HideMotionModes()
    {
      // Reorient and Axis7Axis9 are cleared to invalid on every validation, so they appear only
      // when the caller lists them again.
      MotionModeType[] modes = new MotionModeType[]
      {
        MotionModeType.Reorient,
        MotionModeType.Axis7Axis9  
      };
      
      for (int i = 0; i < modes.Length; ++i)
      {
        JogButton button = GetButton(modes[i]);
        if (button != null)
          button.Valid = false;
      }
    }

    // update button state from array
    private void EnableMotionModes(MotionModeType[] modes)
    {
      // Modes without a matching button are skipped; buttons for modes not listed are left as they
      // are.
      for (int i = 0; i < modes.Length; ++i)
      {
        JogButton button = GetButton(modes[i]);

        if (button != null)
        {
          button.Enabled = true;
          button.Valid = true;
          button.Crossed = false;
        }
      }
    }
    #endregion
    /// <summary>
    /// Validates motion modes (types)
    /// </summary>
    public void ValidMotionModes(MotionModeType[] modes)
    {
      try
      {
        // Order matters: reset the special modes, disable and cross every mode button, re-enable
        // only the listed ones, then re-pack the row.
        HideMotionModes();
        foreach (JogButton button in _buttonsMode)
        {            
          button.Enabled = false;
          button.Crossed = true;
        }
        
        EnableMotionModes(modes);
        
        // relayout buttons
        int left = SizeX - (GetValidCount(_buttonsMode) * _buttonsMode[0].Width) - 3;
        // The start is computed from the valid count times the first button's width; with five
        // valid buttons it is 560 - 340 - 3 = 217, so the row stays flush right. The count can
        // include ordinary buttons that are crossed but still valid.
        LayoutButtons(_buttonsMode, left, ModeY);
      }
      catch(Exception ex)
      { 
        ExceptionHelp.GenerateException(this, "ValidMotionModes", ex);
      }
    }

    /// <summary>
    /// Same lookup as the motion-mode version, over the coordinate-system buttons.
    /// </summary>
    private JogButton GetButton(CoordinateSystemType type)
    {
      JogButton button = null;
      foreach (JogButton b in _buttonsCoord)
      {
        if (b.CoordinateSystem == type)
        {
          button = b;
          break;
        }
      }
      return button;
    }

    /// <summary>
    /// Selects specified coordinate system type.
    /// </summary>
    public void SelectCoordinateSystem(CoordinateSystemType coordinateSystem)
    {
      try
      {
        // Before the first call this is the enum default, so that default's button, if one exists,
        // is the one deselected.
        JogButton button = GetButton(_activeCoordinateSystem);
        if (button != null)
          button.Selected = false;

        _activeCoordinateSystem = coordinateSystem;

        button = GetButton(coordinateSystem);
        if (button != null)
          button.Selected = true;
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "SelectCoordinateSystem", ex);
      }
    }

    /// <summary>
    /// Selects specified motion mode (type).
    /// </summary>
    public void SelectMotionMode(MotionModeType motionMode)
    {
      try
      {
        // deselect old one
        // The mode passed in last time is looked up again. Before the first call, this is the
        // default value of MotionModeType.
        JogButton button = GetButton(_activeMotionMode);
        if (button != null)
          button.Selected = false;

        _activeMotionMode = motionMode;

        // select new one
        button = GetButton(motionMode);
        if (button != null)
          button.Selected = true;
      }
      catch (Exception ex)
      {
        ExceptionHelp.GenerateException(this, "SelectMotionMode", ex);
      }
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Draws a one-pixel border in the panel's border colour, then lets the base panel paint.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      try
      {
        Graphics g = e.Graphics;
        // Width-1 and Height-1 because DrawRectangle covers width + 1 pixels, so the full size
        // would clip the right and bottom edges.
        g.DrawRectangle(_penBorder, 0, 0, Width-1, Height-1);

        base.OnPaint (e);
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "OnPaint", ex);
      }
    }
    #endregion

    #region event members
    private void _motionModeButton_Click(object o, EventArgs e)
    {
      try
      {
        // The sender is cast to read the mode it carries, and only that mode is passed on to the
        // subscribers.
        TpsCtrlJoystickButton button = (TpsCtrlJoystickButton)o;
        MotionModeButtonClicked(button.MotionMode);
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "_motionModeButton_Click", ex);
      }
    }

    private void _coordinateSystemButton_Click(object o, EventArgs e)
    {
      try
      {
        TpsCtrlCoordinateSystemButton button = (TpsCtrlCoordinateSystemButton)o;
        // Relays the coordinate system of the clicked button; this panel does not change the
        // selection itself.
        CoordSystemButtonClicked(button.CoordinateSystem);
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "_coordinateSystemButton_Click", ex);
      }
    }

    private void _buttonIncrement_Click(object sender, EventArgs e)
    {
      try
      {
        // Re-raised with the panel as sender and the original event arguments.
        IncrementalModeButtonClicked(this,  e);
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "_buttonIncrement_Click", ex);
      }
    }

    private void _buttonSupervision_Click(object sender, EventArgs e)
    {
      try
      {
        // Raised only when something is subscribed.
        if (SupervisionButtonClicked != null)
          SupervisionButtonClicked(this,  e);
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "_buttonSupervision_Click", ex);
      }
    }


    /// <summary>
    /// Event handler for clicking Increase Jog Mode Speed button
    /// </summary>
    private void _jogSpeedSettings_IncrJogSpeedButtonClicked(object sender,
      EventArgs e)
    {
      try
      {
        // Re-raised with the panel as sender and null arguments, so subscribers cannot tell which
        // inner control was clicked.
        IncrJogSpeedButtonClicked(this, null);
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "_jogSpeedSettings_IncrJogSpeedButtonClicked", ex);
      }
    }

    /// <summary>
    /// Event handler for clicking Decrease Jog Mode Speed button
    /// </summary>
    private void _jogSpeedSettings_DecrJogSpeedButtonClicked(object sender,
      EventArgs e)
    {
      try
      {
        // Same relay as the increase handler, for the decrease button.
        DecrJogSpeedButtonClicked(this, null);
      }
      catch (Exception ex)
      {
        ExceptionHelp.HandleException(this, "_jogSpeedSettings_DecrJogSpeedButtonClicked", ex);
      }
    }
    #endregion
  }
}
