/*
 * Builds a fixed-size Windows Forms panel that represents one mechanical unit: a jogging button
 * with the unit name under it, a motion-mode (joystick) button, a coordinate-system button, tool
 * and work object buttons with matching name labels, and optionally two arrow buttons for moving
 * the panel left or right. The owner assigns MechUnitInfo, which labels the panel and fetches the
 * active tool and work object names from the IMechUnitsCached cache. The owner then switches the
 * layout with GotoDetailedMode, ResizeActiveMechUnit, ResizeInactiveMechUnit and
 * ReturnFromDetailedMode. The current motion mode and coordinate system live only inside the two
 * buttons that display them. Each child click is re-raised as a panel event whose sender is the
 * panel. The outline painted in OnPaint depends on the static _detailsActive flag, which every
 * instance shares, together with this panel's own Active flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Controllers.RapidDomain;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;


namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Derives from Panel so it can be placed and sized like any control. The constructor creates
    /// every child and adds it to Controls, except the two arrow buttons, which only
    /// AddMechUnitSortButtons creates.
    /// </summary>
    internal class PanelMechUnit : System.Windows.Forms.Panel, IDisposable
    {
        /// <summary>
        /// Loads the images for the tool, work object and arrow buttons by file name.
        /// </summary>
        TpsResourceManager _tpsRM;

        TpsCtrlJoggingButton _buttonMechUnit;

        TpsLabel _labelMechUnitName;

        TpsCtrlJoystickButton _buttonJoystick;

        TpsCtrlCoordinateSystemButton _buttonCoordSystem;

        LabelButton _buttonTool;

        Label _labelToolName;

        LabelButton _buttonWorkObject;

        Label _labelWorkObjectName;

        TpsCtrlBorder _borderMechUnit;

        /// <summary>
        /// White strip behind the jogging button; ShowMechUnitSelected switches its back color to
        /// the header color and HideMechUnitSelected turns it white again.
        /// </summary>
        System.Windows.Forms.Panel _panelMechUnitSelected;

        DRAVEVIO.Robotics.Tps.Windows.Forms.Button _btnMovePanelRight;

        DRAVEVIO.Robotics.Tps.Windows.Forms.Button _btnMovePanelLeft;

        /// <summary>
        /// Description of the represented unit, set through MechUnitInfo. Its Type decides which
        /// buttons appear in the resize methods, and its Url is compared to skip reassigning the
        /// same unit.
        /// </summary>
        private MechUnitInfo _mechUnitInfo;

        /// <summary>
        /// Cache passed to the constructor; it is used to look up the live MechUnit for MotionModes
        /// and for the active tool and work object names.
        /// </summary>
        private IMechUnitsCached _iMechUnitsCache;

        /// <summary>
        /// Read only by DrawBorder, and only while _detailsActive is set, to pick between the
        /// active and the inactive outline.
        /// </summary>
        private bool _active;

        /// <summary>
        /// Static, so one assignment changes the outline choice of every PanelMechUnit at its next
        /// paint; no instance invalidates itself when this flag changes.
        /// </summary>
        public static bool _detailsActive;

        /// <summary>
        /// Reused by the ConnectionPoint getter on every read; because Point is a value type,
        /// callers receive a copy and cannot change this field.
        /// </summary>
        private Point _connectionPoint = new Point(0, 0);

        /// <summary>
        /// Height outside detailed mode. It starts at 260, grows when AddMechUnitSortButtons runs,
        /// and is the height ReturnFromDetailedMode restores.
        /// </summary>
        private int _noDetailsHeight = 260;

        /// <summary>
        /// This outline and the two that follow are computed once in InitializeBorderRectangles
        /// from the panel size and button position at construction time; DrawBorder only picks
        /// among them.
        /// </summary>
        private Rectangle _rectBorderNoDetail;

        private Rectangle _rectBorderDetailActive;

        private Rectangle _rectBorderDetailInActive;

        /// <summary>
        /// Shared pen for the outline. DrawBorder changes its color on each paint, and Dispose
        /// releases it explicitly because it is not a child control.
        /// </summary>
        private Pen _penBorder;

        /// <summary>
        /// Full names as assigned; labels and buttons show the shortened form produced by
        /// FormatDataName, while the getters return these unshortened values.
        /// </summary>
        private string _toolName;

        private string _workObjectName;

        /// <summary>
        /// Returns the jogging button object itself, so callers can read or change its state
        /// directly.
        /// </summary>
        public TpsCtrlJoggingButton ButtonMechUnit
        {
            get
            {
                return this._buttonMechUnit;
            }
        }

        /// <summary>
        /// Setting this does not repaint; the new value affects the outline only at the next paint,
        /// for example after an Invalidate from one of the resize methods.
        /// </summary>
        public bool Active
        {
            get
            {
                return this._active;
            }
            set
            {
                this._active = value;
            }
        }

        /// <summary>
        /// Looks up the cached MechUnit and asks it for its valid motion modes on every read. If
        /// either call throws, the exception is passed to ExceptionHelp, and if that call returns,
        /// the empty array created first is what the getter returns.
        /// </summary>
        public MotionModeType[] MotionModes
        {
            get
            {
                MotionModeType[] validModes = new MotionModeType[0];
                try
                {
                    MechUnit mechUnit = this._iMechUnitsCache.GetMechUnit(this._mechUnitInfo);
                    validModes = mechUnit.GetValidMotionModes();
                }
                catch (GeneralException generalException)
                {
                    ExceptionHelp.ReThrowException(this, "get MotionModes", generalException);
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get MotionModes", exception);
                }
                return validModes;
            }
        }

        /// <summary>
        /// The order of these steps matters. The resource manager must exist before
        /// InitializeComponent loads the button images, and InitializeBorderRectangles reads the
        /// button position and panel size that InitializeComponent has just set.
        /// </summary>
        public PanelMechUnit(IMechUnitsCached iMechUnits)
        {
            try
            {
                this._tpsRM = new TpsResourceManager();
                this._iMechUnitsCache = iMechUnits;

                // The pen starts in the header color, the same color DrawBorder resets it to
                // before every paint.
                this._penBorder = new Pen(TpsControl.DRAVEVIO_BG_Head_B);

                this.InitializeComponent();
                this.InitializeBorderRectangles();
            }
            catch (GeneralException generalException)
            {
                ExceptionHelp.ReThrowException(this, "PanelMechUnit", generalException);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "PanelMechUnit", exception);
            }
        }

        /// <summary>
        /// Creates every child at fixed pixel positions for the normal layout and adds it to
        /// Controls. The name label is centred under the selection strip: the strip centre is 34 +
        /// 72/2 = 70, and half the 99-pixel label is 49, so x = 21, and y is the strip's bottom
        /// edge. The hidden tool and work object name labels sit at y 124 and 147, just below where
        /// GotoDetailedMode puts the shrunken joystick (85 + 37 = 122). Windows Forms stacks
        /// earlier-added controls in front, so the jogging button covers the border, and the border
        /// covers the white strip.
        /// </summary>
        private void InitializeComponent()
        {
            try
            {
                this._borderMechUnit = new TpsCtrlBorder();
                this._panelMechUnitSelected = new System.Windows.Forms.Panel();

                this._buttonMechUnit = new TpsCtrlJoggingButton();
                this._labelMechUnitName = new TpsLabel();
                this._buttonJoystick = new TpsCtrlJoystickButton(MotionModeType.JointsOne);
                this._buttonCoordSystem = new TpsCtrlCoordinateSystemButton(CoordinateSystemType.Base);
                this._buttonTool = new LabelButton();
                this._labelToolName = new Label();
                this._buttonWorkObject = new LabelButton();
                this._labelWorkObjectName = new Label();

                // Border setup
                this._borderMechUnit.Location = new Point(36, 0);
                this._borderMechUnit.Size = new Size(68, 61);
                this._borderMechUnit.Thickness = 2;
                this._borderMechUnit.Color = TpsControl.DRAVEVIO_BG_Head_B;
                this._borderMechUnit.Visible = false;

                this._panelMechUnitSelected.Location = new Point(34, 0);
                this._panelMechUnitSelected.Size = new Size(72, this._buttonMechUnit.Height + 10);
                this._panelMechUnitSelected.BackColor = Color.White;

                this._buttonMechUnit.Location = new Point(39, 3);
                this._buttonMechUnit.Click += new EventHandler(this.ButtonMechUnit_Click);
                this._buttonMechUnit.MechType = MechanicalUnitType.Robot;

                this._labelMechUnitName.Size = new Size(99, 18);
                this._labelMechUnitName.Location = new Point(this._panelMechUnitSelected.Left + this._panelMechUnitSelected.Width / 2 - this._labelMechUnitName.Width / 2, this._panelMechUnitSelected.Bottom);
                this._labelMechUnitName.TextAlignment = ContentAlignment.TopCenter;
                this._labelMechUnitName.Font = TpsFont.Font12b;
                this._labelMechUnitName.Text = string.Empty;

                // Joystick Button
                this._buttonJoystick.Location = new Point(5, 109);
                this._buttonJoystick.Click += new EventHandler(this.ButtonJoystick_Click);

                // Coordinate system button
                this._buttonCoordSystem.Location = new Point(72, 109);
                this._buttonCoordSystem.Click += new EventHandler(this.ButtonCoordSystem_Click);
                this._buttonCoordSystem.CoordinateSystem = CoordinateSystemType.Base;

                // Tool Button
                this._buttonTool.Location = new Point(3, 169);
                this._buttonTool.Image = this._tpsRM.GetImage("Tool_small.png");
                this._buttonTool.Click += new EventHandler(this.ButtonTool_Click);

                this._labelToolName.Visible = false;
                this._labelToolName.Size = new Size(90, 20);
                this._labelToolName.TextAlign = ContentAlignment.TopCenter;
                this._labelToolName.Font = TpsFont.Font12b;
                this._labelToolName.Text = string.Empty;
                this._labelToolName.Location = new Point(27, 124);

                // WorkObject Button
                this._buttonWorkObject.Location = new Point(3, 214);
                this._buttonWorkObject.Image = this._tpsRM.GetImage("WorkObject_small.png");
                this._buttonWorkObject.Click += new EventHandler(this.ButtonWorkObject_Click);

                this._labelWorkObjectName.Visible = false;
                this._labelWorkObjectName.Size = new Size(90, 20);
                this._labelWorkObjectName.TextAlign = ContentAlignment.TopCenter;
                this._labelWorkObjectName.Font = TpsFont.Font12b;
                this._labelWorkObjectName.Text = string.Empty;
                this._labelWorkObjectName.Location = new Point(27, 147);

                // Panel MechUnit
                this.Location = new Point(0, 0);
                this.Size = new Size(139, this._noDetailsHeight);
                this.BackColor = Color.White;

                //Add controls to the panel
                this.Controls.Add(this._buttonMechUnit);
                this.Controls.Add(this._borderMechUnit);
                this.Controls.Add(this._panelMechUnitSelected);

                this.Controls.Add(this._buttonJoystick);
                this.Controls.Add(this._buttonCoordSystem);
                this.Controls.Add(this._buttonTool);
                this.Controls.Add(this._labelToolName);
                this.Controls.Add(this._labelWorkObjectName);
                this.Controls.Add(this._buttonWorkObject);
                this.Controls.Add(this._labelMechUnitName);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "InitializeComponent", exception);
            }
        }

        #region PanelMechUnit setup

        /// <summary>
        /// This method to set the size of the borderRectangles
        /// </summary>
        private void InitializeBorderRectangles()
        {
            // All three rectangles start near the jogging button's vertical middle, so the outline
            // appears to hang from the button. Integer division rounds each fraction down.
            try
            {
                // For the 139 x 260 panel, a button of height H at y 3 gives (0, 3 + H/2, 138, 260
                // - (3 + H/2) - 2). GDI+ DrawRectangle covers width + 1 pixels, so Width - 1 keeps
                // the right edge inside the panel.
                this._rectBorderNoDetail = new Rectangle(0, this._buttonMechUnit.Location.Y + this._buttonMechUnit.Height / 2,
                    this.Width - 1, this.Height - (this._buttonMechUnit.Location.Y + this._buttonMechUnit.Height / 2) - 2);

                // Same as the no-detail outline but one pixel taller, so in detailed mode the
                // active panel's lower line sits one pixel lower.
                this._rectBorderDetailActive = new Rectangle(0, this._buttonMechUnit.Location.Y + this._buttonMechUnit.Height / 2,
                    this.Width - 1, this.Height - (this._buttonMechUnit.Location.Y + this._buttonMechUnit.Height / 2) - 1);

                // A narrower box around the jogging button only. It starts at x 39 - 20 = 19 and y
                // 3 + 2H/3, is 54 pixels wider than the button, and is five pixels shorter than
                // the no-detail outline.
                this._rectBorderDetailInActive = new Rectangle(this._buttonMechUnit.Left - 20,
                    this._buttonMechUnit.Location.Y + this._buttonMechUnit.Height * 2 / 3, this._buttonMechUnit.Size.Width + 54,
                    this.Height - (this._buttonMechUnit.Location.Y + this._buttonMechUnit.Height / 2) - 7);
            }
            catch (GeneralException generalException)
            {
                ExceptionHelp.ReThrowException(this, "InitializeBorderRectangles", generalException);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "InitializeBorderRectangles", exception);
            }
        }

        /// <summary>
        /// Children and the pen are released and their fields nulled only when disposing is true.
        /// The arrow buttons may never have been created, which is why each field is checked for
        /// null. base.Dispose runs last in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    // The pen is not in Controls, so only this explicit call releases its GDI+
                    // handle.
                    if (this._penBorder != null)
                    {
                        this._penBorder.Dispose();
                        this._penBorder = null;
                    }
                    if (this._btnMovePanelRight != null)
                    {
                        this._btnMovePanelRight.Dispose();
                        this._btnMovePanelRight = null;
                    }
                    if (this._btnMovePanelLeft != null)
                    {
                        this._btnMovePanelLeft.Dispose();
                        this._btnMovePanelLeft = null;
                    }
                    if (this._borderMechUnit != null)
                    {
                        this._borderMechUnit.Dispose();
                        this._borderMechUnit = null;
                    }
                    if (this._panelMechUnitSelected != null)
                    {
                        this._panelMechUnitSelected.Dispose();
                        this._panelMechUnitSelected = null;
                    }
                    if (this._buttonMechUnit != null)
                    {
                        this._buttonMechUnit.Dispose();
                        this._buttonMechUnit = null;
                    }
                    if (this._labelMechUnitName != null)
                    {
                        this._labelMechUnitName.Dispose();
                        this._labelMechUnitName = null;
                    }
                    if (this._buttonJoystick != null)
                    {
                        this._buttonJoystick.Dispose();
                        this._buttonJoystick = null;
                    }
                    if (this._buttonCoordSystem != null)
                    {
                        this._buttonCoordSystem.Dispose();
                        this._buttonCoordSystem = null;
                    }
                    if (this._buttonTool != null)
                    {
                        this._buttonTool.Dispose();
                        this._buttonTool = null;
                    }
                    if (this._labelToolName != null)
                    {
                        this._labelToolName.Dispose();
                        this._labelToolName = null;
                    }
                    if (this._buttonWorkObject != null)
                    {
                        this._buttonWorkObject.Dispose();
                        this._buttonWorkObject = null;
                    }
                    if (this._labelWorkObjectName != null)
                    {
                        this._labelWorkObjectName.Dispose();
                        this._labelWorkObjectName = null;
                    }
                }
                // Runs after the fields are cleared, so the base Panel disposal works on the same
                // Controls collection the children were added to.
                base.Dispose(disposing);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "Dispose", exception);
            }
        }


        /// <summary>
        /// Chooses the outline from the shared _detailsActive flag and this panel's Active flag.
        /// With details off, it draws the full no-detail rectangle in the header color. With
        /// details on, an active panel gets the slightly taller full rectangle, and an inactive
        /// panel gets the narrow gray box around its jogging button.
        /// </summary>
        private void DrawBorder(PaintEventArgs e)
        {
            try
            {
                Rectangle rect = this._rectBorderNoDetail;

                // The color is reset on every paint because the inactive branch turns the shared
                // pen light gray; without the reset, a later active paint would keep the gray.
                this._penBorder.Color = TpsControl.DRAVEVIO_BG_Head_B;

                if (_detailsActive)
                {
                    if (this.Active)
                    {
                        rect = this._rectBorderDetailActive;
                    }
                    else if (!this.Active)
                    {
                        this._penBorder.Color = Color.LightGray;
                        rect = this._rectBorderDetailInActive;
                    }
                }

                // Draws on the Graphics of the current paint only, so the outline is redrawn each
                // time the panel is invalidated.
                e.Graphics.DrawRectangle(this._penBorder, rect);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "DrawBorder", exception);
            }
        }

        /// <summary>
        /// The outline is drawn before base.OnPaint, which raises the Paint event, so any Paint
        /// handlers draw on top of it. Exceptions here go to HandleException rather than
        /// GenerateException.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                this.DrawBorder(e);
                base.OnPaint(e);
            }
            catch (Exception exception)
            {
                ExceptionHelp.HandleException(this, "OnPaint", exception);
            }
        }

        /// <summary>
        /// Adds buttons to the panel used to move the panel
        /// left or right.
        /// </summary>
        public void AddMechUnitSortButtons()
        {
            // Each arrow button is created only if missing, so an existing instance is reused
            // rather than replaced.
            try
            {
                if (this._btnMovePanelRight == null)
                {
                    this._btnMovePanelRight = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
                }
                if (this._btnMovePanelLeft == null)
                {
                    this._btnMovePanelLeft = new DRAVEVIO.Robotics.Tps.Windows.Forms.Button();
                }

                // Set size and location of movement buttons
                this._btnMovePanelLeft.Size = new Size(62, this._buttonTool.Height);
                // Both arrows sit at y 259, the bottom of the original 260-pixel panel; the left
                // arrow lines up with the work object button's left edge.
                this._btnMovePanelLeft.Location = new Point(this._buttonWorkObject.Left, 259);
                this._btnMovePanelLeft.BackgroundImage = this._tpsRM.GetImage("LeftArrow.png");
                this._btnMovePanelLeft.BackColor = Color.White;
                this._btnMovePanelLeft.Click += new EventHandler(this.BtnMovePanelLeft_Click);

                this._btnMovePanelRight.Size = new Size(62, this._buttonTool.Height);
                // The right arrow's right edge meets the work object button's right edge; the code
                // subtracts the left arrow's width, which equals its own 62.
                this._btnMovePanelRight.Location = new Point(this._buttonWorkObject.Right - this._btnMovePanelLeft.Width, 259);
                this._btnMovePanelRight.BackgroundImage = this._tpsRM.GetImage("RightArrow.png");
                this._btnMovePanelRight.BackColor = Color.White;
                this._btnMovePanelRight.Click += new EventHandler(this.BtnMovePanelRight_Click);

                // Add buttons to panel
                this.Controls.Add(this._btnMovePanelRight);
                // Added after InitializeComponent's children, so the arrows are stacked behind
                // them; they sit below all of them, so nothing overlaps.
                this.Controls.Add(this._btnMovePanelLeft);

                // Change size of panel
                this.Height += this._btnMovePanelRight.Height + 5;
                // Storing the grown height makes ReturnFromDetailedMode restore the taller panel.
                // With tool buttons h pixels high, 260 becomes 260 + h + 5.
                this._noDetailsHeight = this.Height;

                // Forces a repaint so the outline is drawn again at the new panel size.
                this.Invalidate();
            }
            catch (GeneralException generalException)
            {
                ExceptionHelp.ReThrowException(this, "EnableMechUnitSortButtons", generalException);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "EnableMechUnitSortButtons", exception);
            }
        }

        /// <summary>
        /// Used to upate this control,
        /// </summary>    
        public void UpdateAll(MotionModeType motionMode, CoordinateSystemType coordinateSystem,
            string workObjectName, string toolName)
        {
            // Forwards each value to the property that owns it. It changes only displayed values,
            // not which buttons are visible: after a switch to a joint mode, the coordinate button
            // stays as it was until a resize method runs.
            try
            {
                this.MotionModeType = motionMode;
                this.CoordinateSystem = coordinateSystem;
                this.WorkObjectName = workObjectName;
                this.ToolName = toolName;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "UpdateAll", exception);
            }
        }

        #endregion


        /// <summary>
        /// This property determine if the joystick mode button 
        /// should be visible.
        /// </summary>
        public bool JoggingModeButtonVisible
        {
            get
            {
                try
                {
                    return this._buttonJoystick.Visible;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get JoggingModeButtonVisible", exception);
                    // The getters of these visibility properties rethrow after reporting, since a
                    // getter has no fallback value to return; the setters only report.
                    throw;
                }
            }
            set
            {
                try
                {
                    this._buttonJoystick.Visible = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set JoggingModeButtonVisible", exception);
                }
            }
        }

        /// <summary>
        /// Makes the joystick mode button visible
        /// </summary>
        public void ShowJoggingModeButton()
        {
            try
            {
                // Goes through the property, so a failure is reported by the property setter
                // before this method's own catch.
                this.JoggingModeButtonVisible = true;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ShowJoggingModeButton", exception);
            }
        }

        /// <summary>
        /// Makes the joystick mode button invisible
        /// </summary>
        public void HideJoggingModeButton()
        {
            try
            {
                this.JoggingModeButtonVisible = false;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "HideJoggingModeButton", exception);
            }
        }


        /// <summary>
        /// Property which deterim if the coordinate system 
        /// button should be visible.
        /// </summary>
        public bool CoordSystemButtonVisible
        {
            get
            {
                try
                {
                    return this._buttonCoordSystem.Visible;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get CoordSystemButtonVisible", exception);
                    throw;
                }
            }
            set
            {
                try
                {
                    this._buttonCoordSystem.Visible = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set CoordSystemButtonVisible", exception);
                }
            }
        }

        /// <summary>
        /// Makes the coordinate system button visible
        /// </summary>
        public void ShowCoordSystemButton()
        {
            try
            {
                this.CoordSystemButtonVisible = true;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ShowCoordSystemButton", exception);
            }
        }

        /// <summary>
        /// Makes the coordinate system button invisible
        /// </summary>
        public void HideCoordSystemButton()
        {
            try
            {
                this.CoordSystemButtonVisible = false;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "HideCoordSystemButton", exception);
            }
        }

        /// <summary>
        /// Returns false and ignores sets until AddMechUnitSortButtons has created the arrow, so
        /// owners may call it on any panel.
        /// </summary>
        public bool MovePanelRightButtonVisible
        {
            get
            {
                return (this._btnMovePanelRight == null) ? false : this._btnMovePanelRight.Visible;
            }
            set
            {
                if (this._btnMovePanelRight != null)
                {
                    this._btnMovePanelRight.Visible = value;
                }
            }
        }

        public bool MovePanelLeftButtonVisible
        {
            get
            {
                return (this._btnMovePanelLeft == null) ? false : this._btnMovePanelLeft.Visible;
            }
            set
            {
                if (this._btnMovePanelLeft != null)
                {
                    this._btnMovePanelLeft.Visible = value;
                }
            }
        }

        /// <summary>
        /// Property which determine if the active tool button 
        /// should be visible.
        /// </summary>
        public bool ActiveToolButtonVisible
        {
            get
            {
                try
                {
                    return this._buttonTool.Visible;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get ActiveToolButtonVisible", exception);
                    throw;
                }
            }
            set
            {
                try
                {
                    this._buttonTool.Visible = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set ActiveToolButtonVisible", exception);
                }
            }
        }

        /// <summary>
        /// Makes the tool button visible
        /// </summary>
        public void ShowActiveToolButton()
        {
            try
            {
                this.ActiveToolButtonVisible = true;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ShowActiveToolButton", exception);
            }
        }

        /// <summary>
        /// Makes the tool button invisible
        /// </summary>
        public void HideActiveToolButton()
        {
            try
            {
                this.ActiveToolButtonVisible = false;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "HideActiveToolButton", exception);
            }
        }

        /// <summary>
        /// Resize normal
        /// </summary>
        public void ReturnFromDetailedMode()
        {
            // Undoes GotoDetailedMode. The height returns to _noDetailsHeight, the joystick and
            // coordinate buttons come back at the full 62 x 55 size, and the tool and work object
            // buttons reappear while their name labels are hidden.
            try
            {
                this.Size = new Size(139, this._noDetailsHeight);

                this._buttonMechUnit.Location = new Point(39, 3);
                this._panelMechUnitSelected.Visible = true;
                // GotoDetailedMode disabled the joystick and coordinate buttons, and this method
                // is the only place that enables them again.
                this._buttonJoystick.Enabled = true;
                this._buttonJoystick.Visible = true;
                this._buttonJoystick.Size = new Size(62, 55);
                this._buttonJoystick.Location = new Point(5, 109);

                this._buttonCoordSystem.Visible = true;
                this._buttonCoordSystem.Enabled = true;
                this._buttonCoordSystem.Size = new Size(62, 55);
                this._buttonCoordSystem.Location = new Point(72, 109);

                this._buttonTool.Visible = true;
                this._buttonTool.Location = new Point(5, 169);

                this._labelToolName.Visible = false;
                this._buttonWorkObject.Visible = true;
                this._buttonWorkObject.Location = new Point(5, 214);
                this._labelWorkObjectName.Visible = false;

                // Every button is first made visible as for a robot, then trimmed: a non-robot
                // loses the coordinate system, tool and work object buttons.
                if (this._mechUnitInfo.Type != MechanicalUnitType.Robot)
                {
                    HideCoordSystemButton();
                    HideActiveToolButton();
                    HideActiveWorkObjectButton();
                }
                // IsAxisMode is true for JointsOne, JointsTwo and JointsThree, and in those modes
                // the coordinate button is hidden; this includes the JointsOne mode the joystick
                // starts in.
                if (this.IsAxisMode(this.MotionModeType))
                {
                    HideCoordSystemButton();
                }

                this.Invalidate();
            }
            catch (GeneralException generalException)
            {
                ExceptionHelp.ReThrowException(this, "ReturnFromDetailedMode", generalException);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ReturnFromDetailedMode", exception);
            }
        }

        /// <summary>
        /// Resize Active Normal
        /// Shows the tool and work object buttons (for robots) and hides
        /// the name labels, the joystick and the coordinate system buttons.
        /// </summary>
        public void ResizeActiveMechUnit()
        {
            // Shows the tool and work object as clickable buttons for a robot; for a non-robot
            // those two buttons keep whatever visibility they had. The joystick and coordinate
            // buttons are hidden in every case.
            try
            {
                if (this.MechUnitInfo.Type == MechanicalUnitType.Robot)
                {
                    this._buttonTool.Visible = true;
                    this._buttonWorkObject.Visible = true;
                }
                // The labels are hidden because the buttons already show the same shortened names.
                this._labelToolName.Visible = false;
                this._labelWorkObjectName.Visible = false;
                this._buttonJoystick.Visible = false;
                this._buttonCoordSystem.Visible = false;
                this.Invalidate();
            }
            catch (GeneralException generalException)
            {
                ExceptionHelp.ReThrowException(this, "ResizeActiveMechUnit", generalException);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ResizeActiveMechUnit", exception);
            }
        }

        /// <summary>
        /// Resize MechUnit to detailed mode
        /// The Size attribute of the PanelMechUnit is changed.
        /// Enable-, Size- and Location-attribute of buttons are configured.       
        /// </summary>
        public void GotoDetailedMode()
        {
            // Shrinks the panel and moves the tool and work object buttons under the name label.
            // The joystick and coordinate buttons are hidden, shrunk and disabled.
            // ResizeInactiveMechUnit can show them again, but they stay disabled until
            // ReturnFromDetailedMode.
            try
            {
                // The detailed height of 186 does not depend on _noDetailsHeight, so the arrow
                // buttons added below 259 fall outside the visible area.
                this.Size = new Size(139, 186);

                this._buttonJoystick.Visible = false;
                this._buttonCoordSystem.Visible = false;

                // At these sizes the joystick covers x 27 to 68 and y 85 to 122, and the
                // coordinate button covers x 100 to 130 and y 95 to 122; both sit above the name
                // labels at y 124 and 147.
                this._buttonJoystick.Size = new Size(41, 37);
                this._buttonCoordSystem.Size = new Size(30, 27);

                this._buttonJoystick.Location = new Point(27, 85);
                this._buttonCoordSystem.Location = new Point(100, 95);

                // Stacks the buttons with 3-pixel gaps: tool top = name label bottom + 3, and work
                // object top = tool bottom + 3.
                this._buttonTool.Location = new Point(5, this._labelMechUnitName.Bottom + 3);
                this._buttonWorkObject.Location = new Point(5, this._buttonTool.Bottom + 3);

                // Disabled rather than only hidden, so they cannot be clicked while
                // ResizeInactiveMechUnit shows them.
                this._buttonJoystick.Enabled = false;
                this._buttonCoordSystem.Enabled = false;
            }
            catch (GeneralException generalException)
            {
                ExceptionHelp.ReThrowException(this, "GotoDetailedMode", generalException);
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "GotoDetailedMode", exception);
            }
        }

        /// <summary>
        /// Resize Inactive normal       
        /// </summary>
        public void ResizeInactiveMechUnit()
        {
            // Shows the unit as a summary. The joystick appears, still disabled from
            // GotoDetailedMode, and the tool and work object buttons are hidden. A robot shows the
            // tool and work object names as plain labels instead.
            try
            {
                if (this.MechUnitInfo.Type == MechanicalUnitType.Robot)
                {
                    this._buttonCoordSystem.Visible = true;
                    this._labelToolName.Visible = true;
                    this._labelWorkObjectName.Visible = true;
                }
                else
                {
                    this._buttonCoordSystem.Visible = false;
                    this._labelToolName.Visible = false;
                    this._labelWorkObjectName.Visible = false;
                }
                this._buttonJoystick.Visible = true;
                this._buttonTool.Visible = false;
                this._buttonWorkObject.Visible = false;

                // Final coordinate button state: visible only for a robot that is not in a joint
                // mode. A robot in JointsTwo ends up hidden, and a non-robot ends up hidden in any
                // mode.
                if (this.IsAxisMode(this.MotionModeType))
                {
                    this._buttonCoordSystem.Visible = false;
                }
                else if (this.MechUnitInfo.Type == MechanicalUnitType.Robot)
                {
                    this._buttonCoordSystem.Visible = true;
                }

                this.Invalidate();
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ResizeSelected", exception);
            }
        }

        /// <summary>
        /// Determine if the work object button should be visible 
        /// </summary>
        public bool ActiveWorkObjectButtonVisible
        {
            get
            {
                try
                {
                    return this._buttonWorkObject.Visible;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get ActiveWorkObjectButtonVisible", exception);
                    throw;
                }
            }
            set
            {
                try
                {
                    this._buttonWorkObject.Visible = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set ActiveWorkObjectButtonVisible", exception);
                }
            }
        }

        /// <summary>
        /// Makes the work object button visible
        /// </summary>
        public void ShowActiveWorkObjectButton()
        {
            try
            {
                this.ActiveWorkObjectButtonVisible = true;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ShowActiveWorkObjectButton", exception);
            }
        }

        /// <summary>
        /// Makes the work object button invisible
        /// </summary>
        public void HideActiveWorkObjectButton()
        {
            try
            {
                this.ActiveWorkObjectButtonVisible = false;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "HideActiveWorkObjectButton", exception);
            }
        }

        #region Properties for the Mechunit and its buttons

        /// <summary>
        /// Makes the MechUnit border visible
        /// </summary>
        public void ShowMechUnitBorder()
        {
            // Shows the TpsCtrlBorder child around the jogging button, which is separate from the
            // outline that DrawBorder paints.
            try
            {
                this._borderMechUnit.Show();
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ShowMechUnitBorder", exception);
            }
        }

        /// <summary>
        /// Makes the MechUnit border invisible
        /// </summary>
        public void HideMechUnitBorder()
        {
            try
            {
                this._borderMechUnit.Hide();
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "HideMechUnitBorder", exception);
            }
        }

        /// <summary>
        /// Show the MechUnit is Selected by changing color of bsckground and button 
        /// </summary>
        public void ShowMechUnitSelected()
        {
            try
            {
                // The button's selected look and the strip color change together;
                // HideMechUnitSelected reverses both.
                this._buttonMechUnit.ButtonSelected = true;
                this._panelMechUnitSelected.BackColor = TpsControl.DRAVEVIO_BG_Head_W;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "ShowMechUnitSelected", exception);
            }
        }

        /// <summary>
        /// Remove the style implying that this MechUnit
		///  is Selected
        /// </summary>
        public void HideMechUnitSelected()
        {
            try
            {
                this._buttonMechUnit.ButtonSelected = false;
                this._panelMechUnitSelected.BackColor = Color.White;
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "HideMechUnitSelected", exception);
            }
        }

        /// <summary>
        /// Determine if the button should be colored
        /// to sign coordinated mode.
        /// </summary>
        public bool MechUnitCoordinated
        {
            get
            {
                try
                {
                    // The coordinated state lives only in the border control; the panel keeps no
                    // copy.
                    return this._borderMechUnit.Coordinated;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get MechUnitCoordinated", exception);
                    throw;
                }

            }
            set
            {
                try
                {
                    this._borderMechUnit.Coordinated = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set MechUnitCoordinated", exception);
                }
            }
        }

        public bool Blink
        {
            set
            {
                try
                {
                    // Write-only; the value is forwarded to the border control and cannot be read
                    // back here.
                    this._borderMechUnit.Blink = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get Blink", exception);
                }
            }
        }

        /// <summary>
        /// Gets the connection point for external representation
        /// </summary>
        public Point ConnectionPoint
        {
            get
            {
                try
                {
                    // X is the jogging button's horizontal centre and Y its top edge, in this
                    // panel's client coordinates. A 60-pixel-wide button at (39, 3) gives (69, 3).
                    // The point is recomputed on every read, so it follows any later move of the
                    // button.
                    this._connectionPoint.X = this._buttonMechUnit.Location.X + (this._buttonMechUnit.Width / 2);
                    this._connectionPoint.Y = this._buttonMechUnit.Location.Y;
                    return this._connectionPoint;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get ConnectionPoint", exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// MechUnitInfo
        /// </summary>
        public MechUnitInfo MechUnitInfo
        {
            get { return this._mechUnitInfo; }
            set
            {
                try
                {
                    // Comparing Url means that assigning info for the same unit again changes
                    // nothing, not even the stored info or the name label, and the cache is not
                    // queried.
                    if (value.Url != this._mechUnitInfo.Url)
                    {
                        this._mechUnitInfo = value;
                        this._buttonMechUnit.MechType = this._mechUnitInfo.Type;

                        // Names over 12 characters become the first 10 characters plus "...". A
                        // 15-character name shows as 13 characters; a name of exactly 12
                        // characters is shown whole.
                        if (this._mechUnitInfo.Name.Length > 12)
                        {
                            System.Text.StringBuilder res = new System.Text.StringBuilder();
                            res.Append(this._mechUnitInfo.Name.Substring(0, 10));
                            res.Append("...");
                            this._labelMechUnitName.Text = res.ToString();
                        }
                        else
                        {
                            this._labelMechUnitName.Text = this._mechUnitInfo.Name;
                        }
                        // Set information about active workobject and tool.
                        MechUnit mechUnit = this._iMechUnitsCache.GetMechUnit(this._mechUnitInfo);
                        // Uses the ToolName and WorkObjectName setters, so both names are also
                        // shortened for display.
                        this.ToolName = mechUnit.ActiveToolName;
                        this.WorkObjectName = mechUnit.ActiveWorkObjectName;
                    }
                }
                catch (GeneralException generalException)
                {
                    ExceptionHelp.ReThrowException(this, "set MechUnitInfo", generalException);
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set MechUnitInfo", exception);
                }
            }
        }

        /// <summary>
        /// MotionModeType for this MechUnit
        /// </summary>
        public MotionModeType MotionModeType
        {
            get
            {
                try
                {
                    // The joystick button holds the motion mode. ReturnFromDetailedMode and
                    // ResizeInactiveMechUnit read it back through this getter to decide whether
                    // the coordinate button is shown.
                    return this._buttonJoystick.MotionMode;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get MotionModeType", exception);
                    throw;
                }
            }
            set
            {
                try
                {
                    this._buttonJoystick.MotionMode = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set MotionModeType", exception);
                }
            }
        }

        /// <summary>
        /// CoordinateSystem for this MechUnit
        /// </summary>
        public CoordinateSystemType CoordinateSystem
        {
            get
            {
                try
                {
                    // The coordinate button holds the coordinate system; there is no separate
                    // field.
                    return this._buttonCoordSystem.CoordinateSystem;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get CoordinateSystem", exception);
                    throw;
                }
            }
            set
            {
                try
                {
                    this._buttonCoordSystem.CoordinateSystem = value;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set CoordinateSystem", exception);
                }

            }
        }

        /// <summary>
        /// ToolName
        /// </summary>
        public string ToolName
        {
            set
            {
                try
                {
                    // The full name is kept for the getter, and only the text shown on the label
                    // and button is shortened.
                    this._toolName = value;
                    string name = FormatDataName(this._toolName);
                    this._labelToolName.Text = name;
                    this._buttonTool.Text = name;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "set ToolName", exception);
                }
            }
            get { return this._toolName; }
        }

        /// <summary>
        /// WorkObjectName
        /// </summary>
        public string WorkObjectName
        {
            get { return this._workObjectName; }
            set
            {
                try
                {
                    // Same split as ToolName: the full value is stored, and the button and label
                    // show the shortened form.
                    this._workObjectName = value;
                    string name = FormatDataName(this._workObjectName);
                    this._buttonWorkObject.Text = name;
                    this._labelWorkObjectName.Text = name;
                }
                catch (Exception exception)
                {
                    ExceptionHelp.GenerateException(this, "get WorkObjectName", exception);
                }

            }
        }

        /// <summary>
        /// This method formats the data name so that any data name with
        /// more than 6 chars is cut to its first 5 chars followed by "...".
        /// Example DataName (azcuttool2).
        /// -->azcut...
        /// </summary>
        /// <param name="dataName">The data name which should be formatted.</param>
        /// <returns> A formatted string.</returns>
        private string FormatDataName(string dataName)
        {
            // On a null name, the Length check throws inside the try; the exception goes to
            // GenerateException, and if that call returns, the null is returned unchanged.
            string formattedDataName = dataName;
            try
            {
                // A six-character name stays whole. A seven-character name such as "wobjA12"
                // becomes "wobjA...", so the result never exceeds 8 characters.
                if (dataName.Length > 6)
                {
                    formattedDataName = dataName.Substring(0, 5) + "...";
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.GenerateException(this, "FormatDataName", exception);
            }
            return formattedDataName;
        }

        #endregion

        #region Eventhandlers for subControls

        /// <summary>
        /// Event for movePanelRight
        /// </summary>
        public event EventHandler MovePanelRightClick;

        /// <summary>
        /// Event is triggered by eventHandler BtnMovePanelRight_Click
        /// </summary>
        /// <param name="sender">The object which faise the event.</param>
        /// <param name="e"> The eventargument zero and enpty</param>
        private void BtnMovePanelRight_Click(object sender, EventArgs e)
        {
            try
            {
                // The null check skips raising the event when nothing is subscribed. The panel,
                // not the clicked child, is the sender, so one handler can tell which unit's panel
                // was used.
                if (this.MovePanelRightClick != null)
                {
                    this.MovePanelRightClick(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                // Exceptions thrown by subscribers also land here, because their handlers run
                // inside this try.
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "BtnMovePanelRight_Click", exception);
            }
        }

        /// <summary>
        /// Event for movePanelLeft
        /// </summary>
        public event EventHandler MovePanelLeftClick;

        /// <summary>
        /// Event is triggered by eventHandler BtnMovePanelLeft_Click
        /// </summary>
        /// <param name="sender">The object which faise the event.</param>
        /// <param name="e"> The eventargument zero and enpty</param>
        private void BtnMovePanelLeft_Click(object sender, EventArgs e)
        {
            try
            {
                // Same pattern as the right arrow: raises MovePanelLeftClick with the panel as
                // sender.
                if (this.MovePanelLeftClick != null)
                {
                    this.MovePanelLeftClick(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "BtnMovePanelLeft_Click", exception);
            }
        }

        /// <summary>
        /// Event for ButtonMechUnit
        /// </summary>
        public event EventHandler MechUnitClick;

        /// <summary>
        /// Event is triggered by eventHandler ButtonMechUnit_Click
        /// </summary>
        /// <param name="sender">The object which faise the event.</param>
        /// <param name="e"> The eventargument zero and enpty</param>
        private void ButtonMechUnit_Click(object sender, EventArgs e)
        {
            try
            {
                // Raises MechUnitClick when the jogging button is clicked; the panel itself does
                // not change its selected look here.
                if (this.MechUnitClick != null)
                {
                    this.MechUnitClick(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "ButtonMechUnit_Click", exception);
            }
        }

        /// <summary>
        /// Event for ButtonJoystick 
        /// </summary>
        public event EventHandler JoystickClick;

        /// <summary>
        /// Event is triggered by eventHandler ButtonJoystick_Click.
        /// </summary>
        /// <param name="sender">The object which faise the event.</param>
        /// <param name="e"> The eventargument zero and enpty</param>
        private void ButtonJoystick_Click(object sender, EventArgs e)
        {
            try
            {
                // The joystick button only raises JoystickClick; the motion mode shown changes
                // only when MotionModeType or UpdateAll is set.
                if (this.JoystickClick != null)
                {
                    this.JoystickClick(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "ButtonJoystick_Click", exception);
            }
        }

        /// <summary>
        /// Event for ButtonCoordSystem 
        /// </summary>
        public event EventHandler CoordSystemClick;

        /// <summary>
        /// Event is triggered by eventHandler ButtonCoordSystem_Click.
        /// </summary>
        /// <param name="sender">The object which faise the event.</param>
        /// <param name="e"> The eventargument zero and enpty</param>
        private void ButtonCoordSystem_Click(object sender, EventArgs e)
        {
            try
            {
                // Raises CoordSystemClick; the displayed coordinate system changes only through
                // CoordinateSystem or UpdateAll.
                if (this.CoordSystemClick != null)
                {
                    this.CoordSystemClick(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "ButtonCoordSystem_Click", exception);
            }
        }

        /// <summary>
        /// Event for ButtonTool 
        /// </summary>
        public event EventHandler ToolClick;

        /// <summary>
        /// Event is triggeres by eventHandler ButtonTool_Click.
        /// </summary>
        /// <param name="sender">The object which faise the event.</param>
        /// <param name="e"> The eventargument zero and enpty</param>
        private void ButtonTool_Click(object sender, EventArgs e)
        {
            try
            {
                // Raises ToolClick; the tool name changes only through ToolName, UpdateAll or a
                // new MechUnitInfo.
                if (this.ToolClick != null)
                {
                    this.ToolClick(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "ButtonTool_Click", exception);
            }
        }

        /// <summary>
        /// Event for ButtonWorkObject
        /// </summary>
        public event EventHandler WorkObjectClick;

        /// <summary>
        /// Event is triggered by eventHandler ButtonWorkObject_Click
        /// </summary>
        /// <param name="sender">The object which faise the event.</param>
        /// <param name="e"> The eventargument zero and enpty</param>
        private void ButtonWorkObject_Click(object sender, EventArgs e)
        {
            try
            {
                // Raises WorkObjectClick; the work object name changes only through
                // WorkObjectName, UpdateAll or a new MechUnitInfo.
                if (this.WorkObjectClick != null)
                {
                    this.WorkObjectClick(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                ExceptionHelp.TraceUnhandledSystemExceptions(this, "ButtonWorkObject_Click", exception);
            }
        }

        #endregion

        /// <summary>
        /// Internal, so other classes in the assembly can use the same test. It is true only for
        /// the three joint modes; every other MotionModeType value gives false.
        /// </summary>
        internal bool IsAxisMode(MotionModeType mode)
        {
            return (mode == MotionModeType.JointsOne) || (mode == MotionModeType.JointsTwo) ||
                (mode == MotionModeType.JointsThree);
        }
    }
}
