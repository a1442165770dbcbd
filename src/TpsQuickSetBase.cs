using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using Button = DRAVEVIO.Robotics.Tps.Windows.Forms.Button;

namespace DRAVEVIO.Robotics.Tps.Controls
{
  /// <summary>
  /// QuickSetBase class.
  /// 
  /// ------------------------------
  /// Overview:
  /// 
  /// The TpsQuickSetBase class is the baseclass for all QuickSet forms.
  /// Most of the form design is in this class. To implement a new
  /// quickset form just subclass this class and add the controls
  /// you need.
  /// The form consists of a left and a right column. To add controls
  /// to these columns use the inherited AnchorRightAdd and
  /// AnchorLeftAdd methods. Controls added here will appear in the
  /// designated column.
  /// 
  /// To create mode between half-double size use:
  ///   SetSize(TpsQuickFormModes size);
  /// or
  ///   Mode : TpsQuickFormModes
  /// 
  /// ------------------------------
  /// Initialise:
  /// 
  /// To Initialise a the window:
  ///   Init();
  /// must be called. Remember that code in your subclass
  /// constructor will run before the AnchorRightAdd and
  /// AnchorLeftAdd has been called, meaning that it is
  /// a bad place to access these columns. Use GotFocus
  /// instead.
  /// 
  /// ------------------------------
  /// Enable/Disable certain controls:
  /// 
  /// To enable or disable the half/double button use:
  ///   CmdHalfOrDoubleVisible
  ///   
  /// To change the text use:
  ///   CmdHalfOrDoubleText
  ///   
  /// To change the text label for the left or right
  /// column use:
  ///   LeftCaption / RightCaption
  ///   
  ///  ------------------------------
  ///  Drawing:
  ///  
  ///  To draw a line:
  ///    DrawLine(params Point[] points);
  /// 
  /// Points explanded:
  /// 
  ///     p[0]-------------------p[1]
  ///      X                     |
  ///                            |
  ///                            |
  ///      P[3]------------------p[2]
  /// 
  /// To draw a line twice as thick just pass it through again using:
  /// DrawLine(Color.Color, int2,  Point[]) where int2 is an integer 
  /// multiplier of the original line thickness and Point[] is an array
  /// of Points (as above). TGe size of the drawn line depends on
  /// border width.
  /// </summary>
  public abstract class TpsQuickSetBase : TpsControl
  {
    #region Struct : TpsQuickBarInfo
    /// <summary>
    /// Carries the geometry of the quick bar that a panel docks against. QBarConnectY is the row
    /// the border hole centres on.
    /// </summary>
    public struct TpsQuickBarInfo
    {
      private int _qBarConnection;
      private int _qBarLeftPos;
      private int _qBarTopPos;
      private int _qBarHeight;

      public TpsQuickBarInfo(int qBarConnection, int leftPosition, int topPosition, int qBarHeight)
      {
        _qBarConnection = qBarConnection;
        _qBarLeftPos = leftPosition;
        _qBarTopPos = topPosition;
        _qBarHeight = qBarHeight;
      }
      public int QBarConnectY
      {
        get
        {
          return _qBarConnection;
        }
      }
      public int QBarLeft
      {
        get
        {
          return _qBarLeftPos;
        }
      }
      public int QBarTop
      {
        get
        {
          return _qBarTopPos;
        }
      }
      public int QBarHeight
      {
        get
        {
          return _qBarHeight;
        }
      }
    }
    #endregion
    #region Enum : TpsQuickFormModes : enum quick form size = (large,small)
    public enum TpsQuickFormModes
    {
      Large,
      Small
    }
    #endregion

    #region Private Data

    // Standard colours
    private SolidBrush _brush = new SolidBrush(DRAVEVIO_BG_Head_B);
    private Font _textFont = TpsFont.Font12b;
    /// <summary>
    /// The difference of 320 pixels between LARGE_WIDTH and SMALL_WIDTH, Width_QuickSetSmall, is the
    /// shift that _adjustControls applies.
    /// </summary>
    protected const int LARGE_WIDTH = 570;
    protected const int SMALL_WIDTH = 250;
    // Width of one column, and (Width_QuickSetSmall) x where the right column starts in the Large layout.
    protected const int Width_Col = SMALL_WIDTH;
    protected const int Width_QuickSetSmall = LARGE_WIDTH - SMALL_WIDTH;
    private TpsQuickFormModes _mode = TpsQuickFormModes.Small;
    protected Label _lblLeftCaption = null;
    protected Label _lblRightCaption = null;
    protected Button _cmdHalfOrDouble = null;
    /// <summary>
    /// Stored for callers only; nothing in this class reads it.
    /// </summary>
    private Control _quickBarButton = null;
    protected TpsQuickBarInfo _tpsQuickBarInfo;
    /// <summary>
    /// The lists may hold null entries; the adjust loops skip them.
    /// </summary>
    private ArrayList _anchorRightCtrls = null;
    private ArrayList _anchorLeftCtrls = null;
    // This vector holds the points forming the border.
    private Point[] _points = null;
    // Border colour and width
    private Color _borderColor = DRAVEVIO_BG_Head_B;
    private int _borderWidth = 2;
    /// <summary>
    /// Created lazily by DrawBorderHole and shifted along with the width mode afterwards.
    /// </summary>
    private Point[] _borderHole = null;

    #endregion

    public TpsQuickSetBase(TpsQuickFormModes mode, TpsQuickBarInfo qBarInfo)
    {
      try
      {
        _mode = mode;
        _tpsQuickBarInfo = qBarInfo;
        _anchorRightCtrls = new ArrayList();
        _anchorLeftCtrls = new ArrayList();

        // This must run before Size is set and before the controls are created, because
        // _createControls places the button using Height.
        InitializeComponent();

        BackColor = Color.White;

        // The height is always 384; only the width depends on the mode.
        if (_mode == TpsQuickFormModes.Small)
          Size = new Size(SMALL_WIDTH, 384);
        else
          Size = new Size(LARGE_WIDTH, 384);

        // Create bottom quickset related buttons
        _createControls();

        // Places the panel just left of the quick bar, with a 2-pixel gap. Example: QBarLeft 600
        // and Width 250 give Left 348.
        Left = _tpsQuickBarInfo.QBarLeft - Width - 2;
        Top = _tpsQuickBarInfo.QBarTop;
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "TpsQuickSetBase", ex);
      }
    }
    public TpsQuickFormModes Mode
    {
      get
      {
        return _mode;
      }
    }
    public Control QuickBarButton
    {
      get
      {
        return _quickBarButton;
      }
      set
      {
        _quickBarButton = value;
      }
    }
    #region Public Methods

    /// <summary>
    /// Gets the width of the right border (always 10).
    /// </summary>
    public int RightBorderOffset
    {
      get
      {
        return 10;
      }
    }
    /// <summary>
    /// Gets the y of the bottom edge of the Small/Large button, or 8 when it is hidden.
    /// </summary>
    public int BottomBorderOffset
    {
      get
      {
        try
        {
          // When the button is hidden, a fixed 8-pixel margin is used instead of the button's
          // bottom edge.
          if (_cmdHalfOrDouble.Visible)
            return _cmdHalfOrDouble.Top + _cmdHalfOrDouble.Height;
          else
            return 8;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "get BottomBorderOffset", ex);
          throw;
        }
      }
    }
    /// <summary>
    /// Gets the y of the bottom edge of the right caption.
    /// </summary>
    public int TopBorderOffset
    {
      get
      {
        try
        { // No offset is needed due to the "form caption".
          // Example: a caption at Top 8 with Height 20 gives 28.
          return _lblRightCaption.Top + _lblRightCaption.Height;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "get TopBorderOffset", ex);
          throw;
        }
      }
    }

    /// <summary>
    /// Sets or gets the visibility state of the Small/large button.
    /// </summary>
    ///
    /// Default: True
    public bool CmdHalfOrDoubleVisible
    {
      get
      {
        try
        {
          // Throws if this is read after Dispose, because the button is then null.
          return _cmdHalfOrDouble.Visible;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "get CmdHalfOrDoubleVisible", ex);
          throw;
        }
      }
      set
      {
        try
        {
          _cmdHalfOrDouble.Visible = value;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "set CmdHalfOrDoubleVisible", ex);
        }
      }
    }

    /// <summary>
    /// Sets or gets the text of the Small/large button.
    /// </summary>
    ///
    /// Default: ""
    public string CmdHalfOrDoubleText
    {
      get
      {
        try
        {
          return _cmdHalfOrDouble.Text;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "get CmdHalfOrDoubleText", ex);
          throw;
        }
      }
      set
      {
        try
        {
          _cmdHalfOrDouble.Text = value;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "set CmdHalfOrDoubleText", ex);
        }
      }
    }
    /// <summary>
    /// Sets or gets the text of the left caption.
    /// </summary>
    ///
    /// Default: ""
    public string LeftCaption
    {
      get
      {
        try
        {
          return _lblLeftCaption.Text;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "get LeftCaption", ex);
          throw;
        }
      }
      set
      {
        try
        {
          _lblLeftCaption.Text = value;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "set LeftCaption", ex);
        }
      }
    }

    /// <summary>
    /// Sets or gets the text of the right caption.
    /// </summary>
    ///
    /// Default: ""
    public string RightCaption
    {
      get
      {
        try
        {
          return _lblRightCaption.Text;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "get RightCaption", ex);
          throw;
        }
      }
      set
      {
        try
        {
          _lblRightCaption.Text = value;
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "set RightCaption", ex);
        }
      }
    }
    /// <summary>
    /// Sets or gets the border width.
    /// </summary>
    ///
    /// Default: 2
    public int BorderWidth
    {
      get
      {
        return _borderWidth;
      }
      set
      {
        try
        {
          // The border is first repainted in the background colour to erase the old width. The
          // saved colour is then restored without a redraw, so the new border is drawn in the
          // original colour.
          Color c = _borderColor;
          BorderColor = this.BackColor;
          _borderColor = c;
          _borderWidth = value;

          using (Graphics g = CreateGraphics())
          {
            _drawBorder(g);
          }
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "set BorderWidth", ex);
        }
      }
    }

    /// <summary>
    /// Sets or gets the color of the form border.
    /// </summary>
    ///
    /// Default: DRAVEVIO_BG_Head_B
    public Color BorderColor
    {
      get
      {
        return _borderColor;
      }
      set
      {
        try
        {
          _borderColor = value;

          using (Graphics g = CreateGraphics())
          {
            _drawBorder(g);
          }
        }
        catch (Exception ex)
        {
          Dcl.ExceptionHelp.GenerateException(this, "set BorderColor", ex);
        }
      }
    }

    #endregion

    #region Protected Virtuals

    /// <summary>
    /// Action for small/lage button.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected virtual void OnHalfOrDoubleClick(object sender, EventArgs e)
    {
      try
      {
        // The current width is tested rather than _mode. A width set through SetSize(int) to any
        // other value therefore counts as small.
        if (Width == LARGE_WIDTH)
        {
          _mode = TpsQuickFormModes.Small;
          Width = SMALL_WIDTH;
        }
        else
        {
          _mode = TpsQuickFormModes.Large;
          Width = LARGE_WIDTH;
        }

        _adjustControls(false);

        Invalidate();
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "OnHalfOrDoubleClick", ex);
      }
    }

    #endregion

    #region Private

    private void _adjustControls(bool firstTime)
    {
      try
      {
        int adj = 0;

        // After construction, controls sit in the small layout. A later call shifts them by -320
        // for small or +320 for large. Init uses 0 for small and +320 for large.
        if (!firstTime)
        {
          // This runs on every non-first call. Calling it twice in the same mode shifts the
          // controls twice.
          adj = -Width_QuickSetSmall;
        }
        if (_mode == TpsQuickFormModes.Large)
        {
          adj = Width_QuickSetSmall;
        }
        // Adjust control positions
        foreach (Control c in _anchorRightCtrls)
        {
          if (c != null)
            c.Left += adj;
        }
        foreach (Control c in _anchorLeftCtrls)
        {
          if (c != null)
            c.Visible = _mode == TpsQuickFormModes.Large;
        }

        // Adjust border and marks
        if (_points != null)
        {
          for (int i = 0; i < _points.Length; i++)
          {
            // The points are offset in place. This changes the arrays passed to DrawLine with
            // store set to true, because they are stored by reference.
            _points[i].Offset(adj, 0);
          }
        }

        if (_borderHole != null)
        {
          for (int i = 0; i < _borderHole.Length; i++)
          {
            _borderHole[i].Offset(adj, 0);
          }
        }
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "_adjustControls", ex);
      }
    }


    /// <summary>
    /// Set Half or Double size
    /// </summary>
    /// <param name="size">Form size</param>
    public void SetSize(TpsQuickFormModes size)
    {
      try
      {
        // Returns early when the mode is unchanged, so controls are not shifted twice.
        if (_mode != size)
        {
          _mode = size;

          if (_mode == TpsQuickFormModes.Large)
          {
            Width = LARGE_WIDTH;
          }
          else
          {
            Width = SMALL_WIDTH;
          }
          _adjustControls(false);
        }
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "SetSize", ex);
      }
    }
    /// <summary>
    /// Changes only the width. The mode, control positions and stored points are left as they are.
    /// </summary>
    internal void SetSize(int width)
    {
      try
      {
        this.Width = width;
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "SetSize with width param", ex);
      }
    }
    public void Init()
    {
      try
      {
        // Call this once, after the subclass has added its column controls. A second call would
        // shift the large layout again.
        _adjustControls(true);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "Init", ex);
      }
    }
    public void AnchorRightAdd(Control ctrl)
    {
      try
      {
        _anchorRightCtrls.Add(ctrl);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "AnchorRightAdd", ex);
      }
    }
    /// <summary>
    /// Remove control from right column. This method now be used instead of
    /// locked _anchorRightCtrls.Remove().
    /// </summary>
    /// <param name="ctrl"></param>
    public void AnchorRightRemove(Control ctrl)
    {
      try
      {
        _anchorRightCtrls.Remove(ctrl);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "AnchorRightRemove", ex);
      }
    }
    public void AnchorLeftAdd(Control ctrl)
    {
      try
      {
        _anchorLeftCtrls.Add(ctrl);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "AnchorLeftAdd", ex);
      }
    }
    /// <summary>
    /// Remove control from left column. This method should be used instead of
    /// locked _anchorLeftCtrls.Remove().
    /// </summary>
    /// <param name="ctrl"></param>
    public void AnchorLeftRemove(Control ctrl)
    {
      try
      {
        _anchorLeftCtrls.Remove(ctrl);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "AnchorLeftRemove", ex);
      }
    }
    /// <summary>
    /// Draws the specified lines. 
    /// </summary>
    /// <param name="points">Any number of points.</param>
    public void DrawLine(params Point[] points)
    {
      try
      {
        // Stores the points so that OnPaint redraws them.
        DrawLine(_borderColor, _borderWidth, true, points);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "DrawLine", ex);
      }
    }

    /// <summary>
    /// Draws the specified lines. 
    /// </summary>
    /// <param name="lineColor">Line color.</param>
    /// <param name="points">Any number of points.</param>
    public void DrawLine(Color lineColor, params Point[] points)
    {
      try
      {
        DrawLine(lineColor, _borderWidth, true, points);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "DrawLine", ex);
      }
    }

    /// <summary>
    /// Draws the specified lines. 
    /// </summary>
    /// <param name="lineColor">Line color.</param>
    /// <param name="lineWidth">Line width.</param>
    /// <param name="points">Any number of Points.</param>
    public void DrawLine(Color lineColor, int lineWidth, bool store, params Point[] points)
    {
      try
      {
        if (store)
        {
          // The array is stored before its length is checked, so an array that is too short is
          // still kept.
          _points = points;
        }

        if (points.Length < 2)
        {
          throw new ArgumentException("Argument points has to be of lenght two or longer", "points");
        }

        using (Graphics g = CreateGraphics())
        {
          _brush.Color = lineColor;

          for (int i = 0; i < points.Length - 1; i++)
          {
            // Segments are assumed to be axis-aligned. Any segment whose X changes is drawn as
            // horizontal at the starting point's Y.
            if (points[i].X == points[i + 1].X)
            { // Vertical
              if (points[i].Y < points[i + 1].Y)
              {
                g.FillRectangle(_brush,
                                points[i].X,
                                points[i].Y,
                                lineWidth,
                                Math.Abs(points[i].Y - points[i + 1].Y));
              }
              else
              {
                g.FillRectangle(_brush,
                                points[i].X,
                                points[i + 1].Y,
                                lineWidth,
                                Math.Abs(points[i].Y - points[i + 1].Y));
              }
            }
            else
            { // Horizontal
              if (points[i].X < points[i + 1].X)
              {
                g.FillRectangle(_brush,
                                points[i].X,
                                points[i].Y,
                                Math.Abs(points[i].X - points[i + 1].X),
                                lineWidth);
              }
              else
              {
                g.FillRectangle(_brush,
                                points[i + 1].X,
                                points[i].Y,
                                Math.Abs(points[i].X - points[i + 1].X),
                                lineWidth);
              }
            }
            // When a segment goes up or left, a square of lineWidth is filled at its start so the
            // corner joins without a gap.
            if (points[i].Y > points[i + 1].Y)
            { // Fix overlapping
              g.FillRectangle(_brush,
                              points[i].X,
                              points[i].Y,
                              lineWidth,
                              lineWidth);
            }
            if (points[i].X > points[i + 1].X)
            { // Fix overlapping
              g.FillRectangle(_brush,
                              points[i].X,
                              points[i].Y,
                              lineWidth,
                              lineWidth);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "DrawLine", ex);
      }
    }
    /// <summary>
    /// Draws a 10-pixel gap in the right border where the panel meets the quick bar.
    /// </summary>
    public void DrawBorderHole()
    {
      try
      {
        if (_borderHole == null)
        {
          // The hole is 10 pixels tall, centred on QBarConnectY, on the right border. Its X is
          // fixed from the width at the first call.
          _borderHole = new Point[2];
          _borderHole[0] = new Point(this.Width - _borderWidth, _tpsQuickBarInfo.QBarConnectY - 5);
          _borderHole[1] = new Point(this.Width - _borderWidth, _tpsQuickBarInfo.QBarConnectY + 5);
        }
        // Painting in the background colour cuts a gap in the right border where the panel meets
        // the quick bar.
        DrawLine(this.BackColor, _borderWidth, false, _borderHole);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "DrawBorderHole", ex);
      }
    }
    #endregion

    #region Private

    /// <summary>
    /// Create components common to all quick form.
    /// </summary>
    private void _createControls()
    {
      try
      {
        _lblLeftCaption = new Label();
        _lblLeftCaption.Font = _textFont;
        _lblLeftCaption.Location = new System.Drawing.Point(8, 8);
        _lblLeftCaption.Size = new Size(224, 20);
        // The left caption belongs to the left column and is hidden in Small mode.
        AnchorLeftAdd(_lblLeftCaption);
        Controls.Add(_lblLeftCaption);

        _lblRightCaption = new Label();
        _lblRightCaption.Font = _textFont;
        // The right caption starts at the same place as the left one. In Large mode it is shifted
        // 320 pixels right.
        _lblRightCaption.Location = new System.Drawing.Point(8, 8);
        _lblRightCaption.Size = new Size(224, 20);
        AnchorRightAdd(_lblRightCaption);
        Controls.Add(_lblRightCaption);

        _cmdHalfOrDouble = new Button();
        _cmdHalfOrDouble.Font = _textFont;
        _cmdHalfOrDouble.Size = new Size(224, 32);
        // Example: height 384 minus button height 32 minus 8 puts the button's Top at 344.
        _cmdHalfOrDouble.Location = new System.Drawing.Point(8, Height - _cmdHalfOrDouble.Height - 8);
        _cmdHalfOrDouble.Click += new EventHandler(OnHalfOrDoubleClick);
        AnchorRightAdd(_cmdHalfOrDouble);
        Controls.Add(_cmdHalfOrDouble);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "_createControls", ex);
      }
    }
    private void _drawBorder(Graphics g)
    {
      try
      {
        _brush.Color = _borderColor;
        g.FillRectangle(_brush, 0, 0, Width, _borderWidth);                                // Top
        g.FillRectangle(_brush, Width - _borderWidth, 0, _borderWidth, Height);         // Right
        g.FillRectangle(_brush, 0, Height - _borderWidth, Width, _borderWidth);         // Bottom
        g.FillRectangle(_brush, 0, 0, _borderWidth, Height);                                // Left
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "_drawBorder", ex);
      }
    }

    #endregion

    #region Overrides

    protected override void Dispose(bool disposing)
    {
      try
      {
        // Guards against a second dispose releasing the brush and controls again.
        if (!IsDisposed)
        {
          // Always dispose
          if (disposing)
          {
            if (_brush != null)
              _brush.Dispose();
            _brush = null;

            if (_lblLeftCaption != null)
              _lblLeftCaption.Dispose();
            _lblLeftCaption = null;

            if (_lblRightCaption != null)
              _lblRightCaption.Dispose();
            _lblRightCaption = null;

            if (_cmdHalfOrDouble != null)
              _cmdHalfOrDouble.Dispose();
            _cmdHalfOrDouble = null;
          }

          base.Dispose(disposing);
        }
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "Dispose", ex);
      }
    }

    protected override void OnPaint(PaintEventArgs pe)
    {
      try
      {
        // Each paint resizes the left caption's height to fit its measured text; TopBorderOffset
        // reads the right caption's height instead.
        SizeF sz = pe.Graphics.MeasureString(_lblLeftCaption.Text, _lblLeftCaption.Font);
        _lblLeftCaption.Height = (int)sz.Height;

        // The border is drawn first, then the stored lines, and the hole last so it cuts through
        // both.
        _drawBorder(pe.Graphics);
        if (_points != null)
          DrawLine(_borderColor, _points);
        if (_borderHole != null)
          DrawBorderHole();

        base.OnPaint(pe);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "OPaint", ex);
      }
    }

    #endregion
    // Windows Form Designer generated code
    private void InitializeComponent()
    {
      try
      {
        this.ClientSize = new System.Drawing.Size(SMALL_WIDTH, 384);
      }
      catch (Exception ex)
      {
        Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
      }
    }

    // Public Virtuals
    public virtual void Activate()
    {
    }
    /// <summary>
    /// Default does nothing; subclasses override it when they react to the panel being hidden.
    /// </summary>
    public virtual void Deactivate()
    {
    }
  }
}
