/*
 * Shows an operator panel with a motor on/off button and Auto/Manual mode buttons, and drives the
 * controller by writing virtual input signals that InitIOSystem finds by name. Clicks only write
 * those signals and do not repaint the buttons. The visible state changes when the controller
 * raises OperatingModeChange or StateChange: those handlers run the update on the form's thread,
 * refresh the cached _opMode and _motorState fields, set whether the motor button is enabled, and
 * invalidate the group boxes. The group boxes' Paint handlers then draw a highlight ring around
 * the active mode button and, while it is enabled, around the motor button. The constructor must
 * look up the signals, build the controls, subscribe to the events and sync with the controller,
 * in that order; Dispose undoes the subscriptions.
 */
using System;
using System.Drawing;
using System.Resources;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.IOSystem;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using PaintEventArgs = System.Windows.Forms.PaintEventArgs;
using PaintEventHandler = System.Windows.Forms.PaintEventHandler;

namespace DRAVEVIO.Robotics.Tps.Controls
{

    
    public class TpsAsimovForm : TpsQuickSetBase, IPendingEventHandlerObjects
    {
        #region Member variables
        #region Enums
        /// <summary>
        /// Unknown is the starting value until the constructor reads the controller's mode;
        /// _gbOpMode_Paint draws no mode border while it is Unknown.
        /// </summary>
        private enum OPMode
        {
            Automatic = 1, Manual = 2, Unknown = 99
        }
        /// <summary>
        /// Unknown is the starting value until the constructor reads the controller state; after
        /// that only On or Off is assigned.
        /// </summary>
        private enum MotorState
        {
            On = 1, Off = 2, Unknown=99
        }
        #endregion Enums
        private TpsResourceManager _tpsRM = null;
        private Controller _dclController = null;
        /// <summary>
        /// Holds the result of the UAS_RAPID_DEBUG rights check; OnOperatingModeChange and
        /// OnStateChange pass updates to the UI only while it is non-null.
        /// </summary>
        private Controller.Grant _grantDEBUG;
        //
        // Controls.
        private GroupBox _gbmotorOnOff = null;
        private GroupBox _gbOpMode = null;
        private TpsCtrlPicButtonEx _btMotorOnOff = null;
        private TpsCtrlPicButtonEx _btAutoMode = null;
        private TpsCtrlPicButtonEx _btManualMode = null;
        private TpsLabel _tpsNoteWarningText;
        private PictureBox _pbNoteWarningIcon;
        //
        // internal use
        private OPMode _opMode = OPMode.Unknown;
        private MotorState _motorState = MotorState.Unknown;
        private IOSystem _dclIO = null;
        /// <summary>
        /// Each descriptor stays null when the controller has no input with that name. Every click
        /// handler and WriteIOSignal checks for null before use, so a missing signal makes its
        /// button do nothing.
        /// </summary>
        private IODataInfo _ios_VP_MOTOPB = null;
        private IODataInfo _ios_VP_MODEKEY = null;
        private IODataInfo _ios_VP_ENABLE = null;
        //
        #endregion Member variables
        // 
        #region Constructor
        public TpsAsimovForm(Controller dclController, TpsQuickFormModes mode, TpsQuickBarInfo qBarInfo)
            : base(mode, qBarInfo)
        {
            // _tpsRM must exist before _createControls loads images. The controls must exist
            // before the event subscriptions and the initial sync below, because both touch the
            // buttons and group boxes.
            try
            {
                _tpsRM = new TpsResourceManager();
                _dclController = dclController;
                //
                InitIOSystem();
                // A null grant makes the two controller event handlers skip their UI updates, so
                // the form then keeps showing the state read here.
                _grantDEBUG = _dclController.CheckUASRights("UAS_RAPID_DEBUG");
                //
                InitializeComponent();
                this.RightCaption = "         Operator Panel ";
                this.CmdHalfOrDoubleVisible = false;
                //
                // Create & init controls
                _createControls();
                //
                // Add event handler for controller events.
                _dclController.OperatingModeChange
                    += new Controller.OperatingModeChangeHandler(OnOperatingModeChange);
                _dclController.StateChange
                    += new Controller.StateChangeHandler(OnStateChange);
                //
                // Update image and text of motor on/off button.
                if (_dclController.State == Controller.StateType.MotorsOn)
                {
                    this._btMotorOnOff.UpImage = _tpsRM.GetImage("TpsQuickSetMotors.png");
                    this._btMotorOnOff.Text = "On";
                    this._motorState = MotorState.On;
                }
                else
                {
                    this._btMotorOnOff.UpImage = _tpsRM.GetImage("TpsQuickSetMotorsGuardStop.png");
                    this._btMotorOnOff.Text = "Off";
                    this._motorState = MotorState.Off;
                }

                // Update operating mode borders
                if (_dclController.OperatingMode == Controller.OperatingModeType.Automatic)
                    this._opMode = OPMode.Automatic;
                else
                    this._opMode = OPMode.Manual;

                // Repainting both groups makes their Paint handlers draw borders from the fields
                // just set.
                this._gbOpMode.Invalidate();
                this._gbmotorOnOff.Invalidate();
            }
            catch (GeneralException eDclGeneral)
            {
                // GeneralException from the controller library goes to ReThrowException; any other
                // exception goes to GenerateException.
                ExceptionHelp.ReThrowException(this, "TpsAsimovForm", eDclGeneral);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "TpsAsimovForm", e);
            }
        } // constructor END
        #endregion Constructor
        //
        #region Methods
        #region Initialize
        private void InitIOSystem()
        {
            try
            {
                // This IOSystem instance belongs to the form and is disposed in Dispose; only
                // input signals are scanned.
                _dclIO = new IOSystem();
                IODataInfoCollection ios_inputs = _dclIO.GetSignals(IOFilterType.Input);

                // Names must match exactly. If a name occurs more than once, the last match in the
                // collection is kept.
                foreach (IODataInfo info in ios_inputs)
                {
                    if (info.Name == "VP_MODEKEY")
                        _ios_VP_MODEKEY = info;
                    if (info.Name == "VP_MOTOPB")
                        _ios_VP_MOTOPB = info;
                    if (info.Name == "VP_ENABLE")
                        _ios_VP_ENABLE = info;
                }
            }
            catch (GeneralException dclExc)
            {
                ExceptionHelp.ReThrowException(this, "InitIOSystem", dclExc);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "InitIOSystem", exc);
            }
        } // InitIOSystem END
        private void _createControls()
        {
            try
            {
                //
                // Create and add motors on/off groupbox
                _gbmotorOnOff = new GroupBox();
                // Worked example for a 400x300 form: this group is 360x110 at (20,40), ending at
                // y=150. The operator-mode group gets the same size at (20,160), which leaves a
                // 10-pixel gap between them.
                this._gbmotorOnOff.Size = new Size(this.Width - 40, this.Height / 2 - 40);
                this._gbmotorOnOff.Location = new Point(20, 40);
                this._gbmotorOnOff.Title = "Motor On / Off";
                this._gbmotorOnOff.Paint += new PaintEventHandler(_gbmotorOnOff_Paint);

                base.Controls.Add(this._gbmotorOnOff);

                //
                // Create and add motor on/off picture buttons.
                this._btMotorOnOff = new TpsCtrlPicButtonEx();
                // This placeholder Off image and text are overwritten by the constructor right
                // after this method returns, using the real controller state.
                this._btMotorOnOff.UpImage = _tpsRM.GetImage("TpsQuickSetMotorsGuardStop.png");
                this._btMotorOnOff.DownImage = null;
                this._btMotorOnOff.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
                // The button's left edge sits 38 pixels left of the group's horizontal centre and
                // 20 pixels below its top, so it stays roughly centred as the form width changes.
                this._btMotorOnOff.Location = new Point(_gbmotorOnOff.Width / 2 - 38, 20);
                this._btMotorOnOff.FontName = new DesignerFont("Font9b");
                this._btMotorOnOff.Text = "OFF";
                this._btMotorOnOff.Click += new EventHandler(rbMotorOnOff_Click);
                
                this._gbmotorOnOff.Controls.Add(this._btMotorOnOff);

                //
                // Add icon and tekst in motor on/off groupbox
                _pbNoteWarningIcon = new PictureBox();
                _pbNoteWarningIcon.Font = TpsFont.Font12b;
                _pbNoteWarningIcon.BackColor = this.BackColor;
                _pbNoteWarningIcon.Location = new Point(5, 113);
                _pbNoteWarningIcon.Size = new Size(29, 29);
                _pbNoteWarningIcon.Text = "";
                _pbNoteWarningIcon.Image = _tpsRM.GetImage("tpu-waringSign32.png");
                this._gbmotorOnOff.Controls.Add(_pbNoteWarningIcon);

                // The label starts at x=22 and is 30 pixels narrower than the group. WordWrap lets
                // the resource text use its 40-pixel height.
                _tpsNoteWarningText = new TpsLabel();
                _tpsNoteWarningText.BackColor = System.Drawing.Color.White;
                _tpsNoteWarningText.FontName = new DesignerFont("Font9");
                _tpsNoteWarningText.Location = new Point(22, 111);
                _tpsNoteWarningText.Size = new System.Drawing.Size(_gbmotorOnOff.Width-30, 40);
                _tpsNoteWarningText.TextAlignment = System.Drawing.ContentAlignment.TopCenter;
                // The note text comes from the resource manager by key, while the group titles and
                // button captions are literals.
                _tpsNoteWarningText.Title = _tpsRM.GetString("QUICKSE_TXT_YUMINOTE");
                _tpsNoteWarningText.WordWrap = true;
                this._gbmotorOnOff.Controls.Add(_tpsNoteWarningText);

                //
                // Create and add operate mode groupbox
                _gbOpMode = new GroupBox();
                this._gbOpMode.Size = new Size(this.Width - 40, this.Height / 2 - 40);
                this._gbOpMode.Location = new Point(20, this.Height / 2 + 10);
                this._gbOpMode.Title = "Operator Mode";
                this._gbOpMode.Paint += new PaintEventHandler(_gbOpMode_Paint);

                base.Controls.Add(this._gbOpMode);

                //
                // Create and add operator mode picture buttons.
                this._btAutoMode = new TpsCtrlPicButtonEx();
                this._btAutoMode.UpImage = _tpsRM.GetImage("TpsQuickSetAutomaticMode.png");
                this._btAutoMode.DownImage = null;
                this._btAutoMode.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
                // Auto sits near one third of the group width and Manual near two thirds. Integer
                // division runs left to right: for width 361, Manual's x is 361/3=120, times 2 is
                // 240, minus 25 is 215, and Auto's x is 120-45=75.
                this._btAutoMode.Location = new Point(_gbOpMode.Width / 3 - 45, 45);
                this._btAutoMode.FontName = new DesignerFont("Font9b");
                this._btAutoMode.Text = "Auto";
                this._btAutoMode.Click += new EventHandler(rbAuto_Click);

                this._gbOpMode.Controls.Add(this._btAutoMode);

                this._btManualMode = new TpsCtrlPicButtonEx();
                this._btManualMode.UpImage = _tpsRM.GetImage("TpsQuickSetManualMode.png");
                this._btManualMode.DownImage = null;
                this._btManualMode.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
                this._btManualMode.Location = new Point(_gbOpMode.Width / 3 * 2 - 25, 45);
                this._btManualMode.FontName = new DesignerFont("Font9b");
                this._btManualMode.Text = "Manual";
                this._btManualMode.Click += new EventHandler(rbManual_Click);
                
                this._gbOpMode.Controls.Add(this._btManualMode);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_createControls", exc);
            }
        } // _createControls END

        private void InitializeComponent() {
        }

        #endregion Initialize
        #region EventHandler
        /// <summary>
        /// Invoke runs the update on the thread that owns the form and waits for it to finish. The
        /// args object is passed through unchanged as the EventArgs parameter.
        /// </summary>
        private void OnOperatingModeChange(object sender, Controller.OperatingModeTypeArgs mode)
        {
            try
            {
                if (this._grantDEBUG != null)
                {
                    this.Invoke(new EventHandler(_updateOnOperatingModeChange), new object[] { sender, mode });
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_dclController_OperatingModeChange", exc);
            }
        } // OnOperatingModeChange END
        /// <summary>
        /// Together with UpdateOnStateChange, this disables the motor button when the mode is
        /// Automatic and the motors are On, and enables it in Manual mode. Example: motors On in
        /// Automatic gives disabled; switching to Manual re-enables it; switching back to Automatic
        /// disables it again because _motorState is still On.
        /// </summary>
        private void _updateOnOperatingModeChange(object sender, EventArgs data)
        {
            try
            {
                // The cast holds because OnOperatingModeChange passes its OperatingModeTypeArgs as
                // the second Invoke argument.
                Controller.OperatingModeTypeArgs args = (Controller.OperatingModeTypeArgs)data;
                Controller.OperatingModeType mode = args.OperatingMode;

                if (mode == Controller.OperatingModeType.Automatic)
                {
                    this._opMode = OPMode.Automatic;
                    if (this._motorState == MotorState.On)
                        _btMotorOnOff.Enabled = false;
                    else
                        _btMotorOnOff.Enabled = true;
                }
                else
                {
                    // Every non-Automatic mode, ManualFullSpeed included, is treated as Manual
                    // here.
                    this._opMode = OPMode.Manual;
                    _btMotorOnOff.Enabled = true;
                }
                // Both groups repaint: the mode border moves between the buttons, and the motor
                // border appears or disappears as Enabled changes.
                this._gbOpMode.Invalidate();
                this._gbmotorOnOff.Invalidate();
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_updateOnOperatingModeChange", exc);
            }
        } // _updateOnOperatingModeChange END
        private void OnStateChange(object sender, Controller.StateTypeArgs stateArgs)
        {
            try
            {
                if (this._grantDEBUG != null)
                {
                    this.Invoke(new EventHandler(UpdateOnStateChange), new object[] { sender, stateArgs });
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "OnStateChange", exc);
            }
        } // OnStateChange END
        /// <summary>
        /// The decision is made from _dclController.State at the moment this runs on the UI thread.
        /// </summary>
        private void UpdateOnStateChange(object oSender, EventArgs eData)
        {
            try
            {
                Controller.StateTypeArgs args = (Controller.StateTypeArgs)eData;
                //update button image and text
                if (this._dclController.State == Controller.StateType.MotorsOn)
                {
                    // MotorsOn shows the motors image with the text On; every other state falls to
                    // the else branch and is shown as Off.
                    this._btMotorOnOff.UpImage = _tpsRM.GetImage("TpsQuickSetMotors.png");
                    this._btMotorOnOff.Text = "On";
                    this._motorState = MotorState.On;
                    // In automatic mode the button is disabled only while the motors are on.
                    if (this._opMode == OPMode.Automatic)
                        _btMotorOnOff.Enabled = false;
                }
                else
                {
                    this._btMotorOnOff.UpImage = _tpsRM.GetImage("TpsQuickSetMotorsGuardStop.png");
                    this._btMotorOnOff.Text = "Off";
                    this._motorState = MotorState.Off;
                    // With the motors off the button is re-enabled whatever the mode, so motors
                    // can be switched on from Automatic too.
                    _btMotorOnOff.Enabled = true;
                }
                // Only the motor group repaints, because the mode border does not depend on motor
                // state.
                this._gbmotorOnOff.Invalidate();
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "ConvertControllerStateToString", exc);
            }
        } // UpdateOnStateChange END
        /// <summary>
        /// The mode is requested by writing VP_MODEKEY: this handler drives it to 1 and
        /// rbManual_Click drives it to 0. Nothing is written when the signal already holds the
        /// target value, so a repeated click has no effect. The mode buttons' borders move only
        /// when the controller later raises OperatingModeChange.
        /// </summary>
        private void rbAuto_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (_ios_VP_MODEKEY != null)
                {
                    IOSignalState state = new IOSignalState();
                    _dclIO.ReadSignal(_ios_VP_MODEKEY, out state);
                    if (state.Value == 0)
                        WriteIOSignal(_ios_VP_MODEKEY, 1);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "rbAuto_Click", exc);
            }
        } // rbAuto_Click END
        private void rbManual_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (_ios_VP_MODEKEY != null)
                {
                    IOSignalState state = new IOSignalState();
                    _dclIO.ReadSignal(_ios_VP_MODEKEY, out state);
                    // A value of 1 is the only case that writes; 0 or any other value leaves the
                    // signal unchanged.
                    if (state.Value == 1)
                        WriteIOSignal(_ios_VP_MODEKEY, 0);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "rbManual_Click", exc);
            }
        } // rbManual_Click END
        /// <summary>
        /// The mode is read live from the controller rather than from _opMode. In Automatic, a
        /// click first raises VP_MOTOPB if it is low, and only when it is already high does it drop
        /// VP_ENABLE from 1 to 0. Example: MOTOPB=0 writes MOTOPB=1; MOTOPB=1 with ENABLE=1 writes
        /// ENABLE=0; MOTOPB=1 with ENABLE=0 writes nothing.
        /// </summary>
        private void rbMotorOnOff_Click(object sender, System.EventArgs e)
        {
            try
            {
                IOSignalState state = new IOSignalState();
                if (this._dclController.OperatingMode == Controller.OperatingModeType.Automatic)
                {
                    if (_ios_VP_MOTOPB != null)
                    {
                        _dclIO.ReadSignal(_ios_VP_MOTOPB, out state);
                        if (state.Value == 0)
                        {
                            WriteIOSignal(_ios_VP_MOTOPB, 1);
                        }
                        else if (_ios_VP_ENABLE != null)
                        {
                            _dclIO.ReadSignal(_ios_VP_ENABLE, out state);
                            if (state.Value == 1)
                                WriteIOSignal(_ios_VP_ENABLE, 0);
                        }
                    }
                }
                else
                {
                    // In Manual, one click can raise VP_MOTOPB and also toggle VP_ENABLE. Example:
                    // MOTOPB=0 and ENABLE=0 gives MOTOPB=1, ENABLE=1 and _motorState On. MOTOPB=1
                    // and ENABLE=1 gives ENABLE=0 and _motorState Off.
                    if (_ios_VP_MOTOPB != null)
                    {
                        _dclIO.ReadSignal(_ios_VP_MOTOPB, out state);
                        // 3HAC026664-001 Revision L
                        //
                        // Legacy handling of VP_MOTOPB signal. 
                        // VP_ENALBE is now given high priority in system model.
                        // I.e. VP_MOTOPB can still be set to high even if the enable switch is not pressed.
                        // In previous implementations VP_MOTOPB could be set high if the state was activated with VP_ENABLE
                        // so this control is a bit odd, but must be here to handle the old behavior correctly.
                        if (state.Value == 0)
                        {
                            WriteIOSignal(_ios_VP_MOTOPB, 1);
                            // _motorState is set here before the controller reports anything;
                            // UpdateOnStateChange later overwrites it from the controller state.
                            this._motorState = MotorState.On;
                        }
                    }
                    if (_ios_VP_ENABLE != null)
                    {
                        _dclIO.ReadSignal(_ios_VP_ENABLE, out state);
                        // Values other than 0 and 1 write nothing and leave _motorState as it was.
                        if (state.Value == 0)
                        {
                            WriteIOSignal(_ios_VP_ENABLE, 1);
                        }
                        else if (state.Value == 1)
                        {
                            WriteIOSignal(_ios_VP_ENABLE, 0);
                            this._motorState = MotorState.Off;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "rbMotorOnOff_Click", exc);
            }
        } // rbMotorOnOff_Click END
        
        /// <summary>
        /// A null descriptor makes this a no-op. Exceptions from WriteSignal are passed to
        /// ExceptionHelp.GenerateException inside this method rather than in the click handler's
        /// catch.
        /// </summary>
        private void WriteIOSignal(IODataInfo ios, int val)
        {
            try
            {
                if (ios != null)
                {
                    this._dclIO.WriteSignal(ios, val);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "WriteIOSignal", exc);
            }
        } // WriteIOSignal END
        #endregion
        #region Overrides
        /// <summary>
        /// The IsDisposed check keeps a repeated call from disposing the IOSystem again or
        /// unsubscribing twice. Removing a fresh delegate works because delegate removal matches on
        /// target object and method.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!this.IsDisposed)
                {
                    if (disposing)
                    {
                        if (_dclIO != null)
                            _dclIO.Dispose();
                        // _dclIO is set to null after disposal so later code sees no IO system.
                        _dclIO = null;
                        //unsubscribe event handlers
                        _dclController.OperatingModeChange
                            -= new Controller.OperatingModeChangeHandler(OnOperatingModeChange);
                        _dclController.StateChange
                            -= new Controller.StateChangeHandler(OnStateChange);
                    }
                    base.Dispose(disposing);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.HandleException(this, "Dispose", exc);
            }
        } // Dispose END
        protected override void OnPaint(PaintEventArgs pe)
        {
            try
            {
                base.OnPaint(pe);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "OnPaint", e);
            }
        }

        /// <summary>
        /// At most one mode button gets a border: Automatic marks Auto, Manual marks Manual, and
        /// Unknown marks neither.
        /// </summary>
        private void _gbOpMode_Paint(object sender, PaintEventArgs pe)
        {
            try
            {
                if (this._opMode == OPMode.Automatic)
                {
                    DrawButtonBorder(_btAutoMode, BorderColor, pe);
                }
                else if (this._opMode == OPMode.Manual)
                {
                    DrawButtonBorder(_btManualMode, BorderColor, pe);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_gbOpMode_Paint", exc);
            }
        }
        
        /// <summary>
        /// The border marks the motor button as clickable, so a disabled button is drawn without
        /// one.
        /// </summary>
        private void _gbmotorOnOff_Paint(object sender, PaintEventArgs pe)
        {
            try
            {
                if (_btMotorOnOff.Enabled)
                {
                    DrawButtonBorder(_btMotorOnOff, BorderColor, pe);
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "_gbmotorOnOff_Paint", exc);
            } 
        }
        /// <summary>
        /// This fills a rectangle 3 pixels larger than the button on each side in the given colour,
        /// then one 2 pixels larger in the back colour. That leaves a 1-pixel ring, and the button
        /// covers its own area. Example: a button at (10,20) sized 80x60 gives a border fill of
        /// (7,17,86,66) and a back fill of (8,18,84,64). Location is relative to the group box,
        /// which matches the group's Graphics.
        /// </summary>
        private void DrawButtonBorder(TpsCtrlPicButtonEx button, System.Drawing.Color color, PaintEventArgs pe)
        {
            try
            {
                int borderwidth = 3;
                int borderOffset = 1;
                Brush brush = new SolidBrush(color);
                Brush backBrush = new SolidBrush(this.BackColor);

                pe.Graphics.FillRectangle(brush, 
                                          button.Location.X - borderwidth,
                                          button.Location.Y - borderwidth,
                                          button.Width + borderwidth * 2,
                                          button.Height + borderwidth * 2);
                pe.Graphics.FillRectangle(backBrush,
                                          button.Location.X - (borderwidth - borderOffset),
                                          button.Location.Y - (borderwidth - borderOffset),
                                          button.Width + (borderwidth - borderOffset) * 2,
                                          button.Height + (borderwidth - borderOffset) * 2);
                brush.Dispose();
                backBrush.Dispose();
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "DrawButtonBorder", exc);
            }
        } // DrawButtonBorder END
        #endregion Overrides
        #region IPendingEventHandlerObjects Members
        void IPendingEventHandlerObjects.AddPendingObject(object obj) { } 
        void IPendingEventHandlerObjects.RemovePendingObject(object obj) { } 
        #endregion IPendingEventHandlerObjects Members
        #endregion Methods
        
    }
}
