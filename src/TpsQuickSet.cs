/*
 * Draws a quick-settings launcher button and builds the popup bar of setting buttons it opens,
 * keeping both in step with controller state, operating mode, jogging and RAPID execution mode.
 * Setup runs in three phases: the pre-phase loads images, pens and brushes; the main phase creates
 * the controller, jogging, RAPID and configuration objects, builds the ordered quick-object list
 * and subscribes to events; the post-phase starts views and checks the joystick. CreateForm turns
 * the quick-object list into bar buttons in list order, so a button's position in the bar panel
 * equals its object's index, and click handling, closing and _activeIndex all depend on that
 * match. Most controller and jogging handlers pass their UI work to the control's thread with
 * Invoke or BeginInvoke before touching fields that painting reads. On the SxTPU3 platform,
 * reflector messages switch the mechanical unit, motion mode and increment while holding edit
 * mastership.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Internal;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Dcl.Cfg;
using static DRAVEVIO.Robotics.Dcl.Controller;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.IMC;
using DRAVEVIO.Robotics.WinCore.Base;
using DRAVEVIO.Robotics.Dcl.Motion;
using DRAVEVIO.Robotics.Controllers.MotionDomain;
using DRAVEVIO.Robotics.Tps.Controls;
using DRAVEVIO.Robotics.Taf.Base;
using DRAVEVIO.Robotics.WinCore.TPAppFwk.GoldenFrame;
using DRAVEVIO.Robotics.WinCore.TPAppFwk.Base;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
using DRAVEVIO.Robotics.Tps.Settings;



namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// A launcher for a TOOL container that overrides CreateForm and GetNewFormPos, so the base
    /// launcher opens the Quickbar built here and places it just above this button.
    /// ITacSetupPrePhase, ITacSetup and ITacSetupPostPhase split setup into three Install calls. A
    /// single Uninstall undoes what ITacSetup.Install subscribed.
    /// </summary>
    [Tac(TacContainerType.TOOL)]
    public class TpsQuickSet : TacFormLauncherBase, ITacSetup, ITacSetupPrePhase, ITacSetupPostPhase, IMrsAdaptions
    {
        #region Member data

        /// <summary>
        /// Width of the frame drawn on SxTPU3. The rectangle is drawn two pixels narrower than
        /// this, so it is 88 wide.
        /// </summary>
        private const int QuickSetWidth = 90;
        /// <summary>
        /// Height of the SxTPU3 frame. Icon rows are placed at QuickSetHeight - 26 = 15, so
        /// 23-pixel icons end at 38, inside the 41-pixel frame.
        /// </summary>
        const int QuickSetHeight = 41;

        /// <summary>
        /// Index into _tpsQuickObjects, which is also the bar panel position, of the option form
        /// now shown. -1 means no form is open. CloseForms resets it, and so does clicking the
        /// button that is already active.
        /// </summary>
        private int _activeIndex = -1;
        /// <summary>
        /// Set in the pre-phase Install and cleared first in Uninstall. The operating-mode, state
        /// and jog-error handlers check it, so events that arrive after Uninstall change nothing.
        /// </summary>
        private bool _active;
        private TpsResourceManager _tpsRM = null;
        private DeviceServer _deviceserver = null;
        private Controller _dclController = null;
        private Rapid _dclRapid = null;
        private Jogging _dclJogging = null;
        private Cfg _dclCfg = null;
        private TpsExecute _tpsExecute = null;
        /// <summary>
        /// Ordered TpsQuickObject list built by _InitQuickObjects. Its order fixes the button order
        /// in the bar, and _activeIndex indexes it.
        /// </summary>
        private ArrayList _tpsQuickObjects = null;
        /// <summary>
        /// Bar buttons in the same order as _tpsQuickObjects. Each button's Tag is its quick
        /// object, and that is how buttons are found by object type.
        /// </summary>
        private ArrayList _btns = null;
        /// <summary>
        /// _image and _imageSel are loaded from the same resource, so the generic paint path looks
        /// the same pressed and released.
        /// </summary>
        private Image _image = null;
        private Image _imageSel = null;
        private Image _imgIncrement = null;
        private Image _imgMotionMode = null;
        private Image _imgStepMode = null;
        private Pen _coordPen = null;
        private Brush _brush = null;
        private Brush _brushInverted = null;
        private Brush _brushPressed = null;
        private Font _font = null;
        private ITafSite _itafSite = null;
        private bool _installed = false;
        private Quickbar _quickBar = null;
        /// <summary>
        /// Last known controller state. Uninitialized, the system-failure state, blocks clicks and
        /// mouse-down and suppresses the SxTPU3 icons. Install reads it first and OnStateChange
        /// updates it.
        /// </summary>
        private StateType _state = StateType.Undefined;
        /// <summary>
        /// Last known operating mode. Automatic and RemoteNonRapid disable the mech-unit and
        /// increment buttons and make reflector jogging commands do nothing.
        /// </summary>
        private OperatingModeType _mode = OperatingModeType.Undefined;
        /// <summary>
        /// When true, CHANGE_MECH swaps back to previousMechanicalUnit. When false it cycles
        /// through mechs by index.
        /// </summary>
        private bool toggleMechs = false;
        /// <summary>
        /// Active mechanical unit as last seen on the UI thread. OnActiveMechUnitChangedUI moves
        /// its old value into previousMechanicalUnit.
        /// </summary>
        private MechUnitInfo lastMechanicalUnit;
        private MechUnitInfo previousMechanicalUnit;
        /// <summary>
        /// Set when GetMechUnits returns at most one unit. CHANGE_MECH then returns without taking
        /// mastership.
        /// </summary>
        private bool onlyOneMechInstalled = false;
        /// <summary>
        /// Result of the most recent GetMotionModes call. allowedMotionModes refreshes it together
        /// with the six flags below.
        /// </summary>
        private MotionModeType[] modes;
        /// <summary>
        /// These six flags are cleared and then set again from GetMotionModes on every
        /// allowedMotionModes call. A mode missing from the list leaves its flag false.
        /// </summary>
        private bool linearModeAllowed = false;
        private bool reorientModeAllowed = false;
        private bool armModeAllowed = false;
        private bool axisgroup1Allowed = false;
        private bool axisgroup2Allowed = false;
        private bool axisgroup3Allowed = false;
        /// <summary>
        /// Motion mode as last recorded here. CHANGE_A12 chooses its next axis group from this
        /// value rather than from the live jogging mode.
        /// </summary>
        private MotionModeType lastMotionMode;
        private MotionModeType previousMotionMode;
        /// <summary>
        /// Last increment other than Off. CHANGE_INCREMENT restores it when it switches increment
        /// back on. OnIncrementalModeChangeUI keeps it and _fpSysSettings in step.
        /// </summary>
        private IncrementalModeType lastSavedIncrement;
        /// <summary>
        /// Mechanical units from GetMechUnits, taken once at install. activeMechIndex is the active
        /// unit's position in this array, found by name.
        /// </summary>
        private MechUnitInfo[] mechs;
        private int activeMechIndex;
        /// <summary>
        /// Text drawn across the top of the SxTPU3 button. It is updated whenever the active
        /// mechanical unit changes.
        /// </summary>
        private string mechanicalUnitName = string.Empty;
        private FPQuickSetSysSettings _fpSysSettings;
        /// <summary>
        /// Result of the UAS_RAPID_DEBUG rights check. When it is null, OnClick reads the
        /// UASViewLevel setting to enable or disable the run-mode and task buttons.
        /// </summary>
        private Grant _grantDebug;
        TpsFPSystemSettings userSystemSetting;
        string _uasViewLevel = string.Empty;
        /// <summary>
        /// Colour key with both bounds at Magenta. Every DrawImage that passes it leaves pure
        /// magenta pixels transparent.
        /// </summary>
        private ImageAttributes _imageAttribute;
        /// <summary>
        /// True while the joystick warning opened by ShowMsgEx is showing. Msg_Closed clears it, so
        /// repeated state changes open only one box.
        /// </summary>
        private bool _bActiveMsg = false;

        #endregion
        #region Construction

        public TpsQuickSet()
        {
            try
            {
                // These collections are created before any install phase, so Dispose and the
                // button loops can iterate them without null checks.
                _tpsQuickObjects = new ArrayList();
                _imageAttribute = new ImageAttributes();
                // Low and high key are both Magenta, so only that exact colour is keyed out.
                _imageAttribute.SetColorKey(Color.Magenta, Color.Magenta);
                _btns = new ArrayList();
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "TpsQuickSet", e);
            }
            // Set outside the try, so the control gets its name even if creating the collections
            // threw.
            Name = "QuickSetButton";
        }
        #endregion

        #region ITacSetup and ITacSetupPostPhase Members

        /// <summary>
        /// Undoes ITacSetup.Install. The unsubscribes mirror the subscribes, including the platform
        /// condition. They run whatever _state is now, because removing a handler that was never
        /// attached does nothing.
        /// </summary>
        public void Uninstall()
        {
            try
            {
                // Cleared before any unsubscribing, so a handler that runs during Uninstall sees
                // the control as inactive and returns without acting.
                _active = false;
                _installed = false;
                _itafSite = null;
                if (_tpsExecute != null)
                {
                    // Nulled after disposing so Dispose later skips it rather than disposing it
                    // again.
                    _tpsExecute.Dispose();
                    _tpsExecute = null;
                }

                if (_dclController != null)
                {
                    _dclController.StateChange -= new StateChangeHandler(OnStateChange);
                    _dclController.OperatingModeChange -= new OperatingModeChangeHandler(OnOperatingModeChange);
                    if (_dclJogging != null)
                    {
                        _dclJogging.JogError -= new EventHandler(_dclJogging_JogError);
                        if (DclBase.Platform == DevicePlatform.SxTPU3)
                        {
                            TafReflector.UnsubscribeCategory(this,
                                                             new TafReflectorEventHandler(OnTafReflectorMessage),
                                                             new string[] { "JOGGINGKEYS", "QUICKSETSTEPMODE" });
                            _dclJogging.IncrementalModeTypeChanged -= new EventHandler(OnIncrementalModeChange);
                            _dclJogging.ActiveMechUnitDataChanged -=
                                new MechUnitDataEventHandler(OnActiveMechUnitDataChanged);
                            _dclJogging.ActiveMechUnitChanged -= new EventHandler(OnActiveMechUnitChanged);
                        }
                    }
                }
            }
            catch (GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "Uninstall", e);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "Uninstall", e);
            }
        }
        /// <summary>
        /// The explicit interface member forwards to the public Uninstall and reports errors under
        /// its own name.
        /// </summary>
        void ITacSetup.Uninstall()
        {
            try
            {
                Uninstall();
            }
            catch (GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "ITacSetup.Uninstall", e);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ITacSetup.Uninstall", e);
            }
        }

        /// <summary>
        /// Pre-phase setup that only loads drawing resources and stores the site, without touching
        /// the controller. ITacSetup.Install later reads _tpsRM and _itafSite, so this has to run
        /// first.
        /// </summary>
        public bool Install(object tafSite, object initData)
        {
            try
            {
                // Setting this in the pre-phase means the handlers subscribed in ITacSetup.Install
                // act as soon as they are attached.
                _active = true;
                _itafSite = (ITafSite)tafSite;

                _tpsRM = new TpsResourceManager();
                _image = _tpsRM.GetImage("TpsQuickSet.png");
                _imageSel = _tpsRM.GetImage("TpsQuickSet.png");
                _coordPen = new Pen(TpsControl.DRAVEVIO_BG_Head_B);
                // The brush takes ForeColor at install time. A SolidBrush keeps its colour, so
                // later ForeColor changes do not alter the text colour.
                _brush = new SolidBrush(ForeColor);
                // _brushInverted refers to the same brush object, so the pressed and released text
                // branches in OnPaintSxTPU3 draw in the same colour.
                _brushInverted = _brush;
                // Mid-grey fill (127,127,127) painted behind the SxTPU3 content while the button
                // is pressed.
                _brushPressed = new SolidBrush(Color.FromArgb(127, 127, 127));
            }
            catch (GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "Install", e);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "Install", e);
            }
            return true;
        }

        /// <summary>
        /// The ITacSetupPrePhase entry point forwards to the public Install, so both paths load the
        /// same resources.
        /// </summary>
        bool ITacSetupPrePhase.Install(object tafSite, object initData)
        {
            try
            {
                Install(tafSite, initData);
            }
            catch (GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "ITacSetupPrePhase.Install", e);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ITacSetupPrePhase.Install", e);
            }
            return true;
        }

        /// <summary>
        /// Main setup that creates the controller-facing objects, the quick objects and the
        /// execution helper, and attaches the event handlers. In system failure it stops after
        /// reading mode and state, so _dclJogging, _tpsExecute and the quick objects stay unset and
        /// the bar is empty.
        /// </summary>
        bool ITacSetup.Install(object tafSite, object initData)
        {
            try
            {
                _dclController = new Controller();
                if (_dclController != null)
                {
                    // Mode and state are read before the handlers are attached, so the handlers
                    // only need to track changes from these starting values.
                    _mode = _dclController.OperatingMode;
                    _state = _dclController.State;

                    // In system failure, nothing beyond the controller is created and no events
                    // are subscribed.
                    if (_state != StateType.Uninitialized)
                    {
                        try
                        {
                            _dclJogging = Jogging.CreateDclJogging();

                            // Reading NoOfAxis forces access to ActiveMechUnit. When no active
                            // unit exists, the NoActiveMechUnitFound error nulls _dclJogging, and
                            // every jogging feature is then skipped. A GeneralException with any
                            // other code is swallowed too, and _dclJogging keeps whatever value it
                            // was given.
                            int noOfAxis = _dclJogging.ActiveMechUnit.NoOfAxis;
                        }
                        catch (GeneralException e)
                        {
                            if (e.HResult == (int)JoggingError.NoActiveMechUnitFound)
                            {
                                _dclJogging = null;
                            }
                        }

                        // The device server, RAPID and configuration objects are created before
                        // _InitQuickObjects and TpsExecute, which receive them.
                        _deviceserver = new DeviceServer();
                        _dclRapid = new Rapid();
                        _dclCfg = new Cfg();

                        _grantDebug = _dclController.CheckUASRights("UAS_RAPID_DEBUG");

                        _InitQuickObjects();
                        _tpsExecute = new TpsExecute(this, _itafSite, _deviceserver,_dclController, _dclRapid);
                        // Hold-to-run is read from system configuration. GetHoldToRunStatus needs
                        // _dclCfg, which was created just above.
                        _tpsExecute.HoldToRunInManualMode = GetHoldToRunStatus();

                        // Controller events are attached only after the quick objects and
                        // TpsExecute exist, so a handler that closes forms or shows a message
                        // finds them in place.
                        _dclController.StateChange += new StateChangeHandler(OnStateChange);
                        _dclController.OperatingModeChange += new OperatingModeChangeHandler(OnOperatingModeChange);

                        if (_dclJogging != null)
                        {
                            _dclJogging.JogError += new EventHandler(_dclJogging_JogError);
                            if (DclBase.Platform == DevicePlatform.SxTPU3)
                            {
                                toggleMechs = false;
                                _font = TpsFont.Font8b;
                                // The unit that is active at install becomes lastMechanicalUnit.
                                // previousMechanicalUnit starts equal to it and is changed just
                                // below only when more than one unit exists.
                                lastMechanicalUnit = _dclJogging.ActiveMechUnit;
                                previousMechanicalUnit = lastMechanicalUnit;
                                mechs = _dclJogging.GetMechUnits();
                                activeMechIndex = 0;
                                if (mechs.Length > 1)
                                {
                                    // The previous unit is the second unit unless that is the
                                    // active one, in which case it is the first. Example with
                                    // units A, B, C: if C is active, previous is B; if B is
                                    // active, previous is A.
                                    if (lastMechanicalUnit.Name != mechs[1].Name)
                                    {
                                        previousMechanicalUnit = mechs[1];
                                    }
                                    else
                                    {
                                        previousMechanicalUnit = mechs[0];
                                    }
                                    // Position of the active unit in mechs, found by name. It
                                    // falls back to 0 if the name is missing.
                                    activeMechIndex = indexForActiveMech(lastMechanicalUnit);
                                }
                                else
                                {
                                    // With one unit or none, activeMechIndex stays 0 and unit
                                    // switching is disabled.
                                    onlyOneMechInstalled = true;
                                }
                                mechanicalUnitName = lastMechanicalUnit.Name;
                                lastMotionMode = _dclJogging.ActiveMotionMode;
                                previousMotionMode = lastMotionMode;
                                // Fills the allowed-mode flags for the unit that is active at
                                // install. OnTafReflectorMessage calls it again before handling
                                // each message.
                                allowedMotionModes();
                                _fpSysSettings = new FPQuickSetSysSettings();
                                // Starts from the increment kept in FPQuickSetSysSettings, the
                                // same store OnIncrementalModeChangeUI writes to, so
                                // CHANGE_INCREMENT has a value to restore even before any
                                // increment event.
                                lastSavedIncrement = _fpSysSettings.Incremental;
                                // The increment icon starts as the no-increment image whatever the
                                // jogging increment really is. It changes on the first
                                // IncrementalModeTypeChanged event.
                                _imgIncrement = _tpsRM.GetImage("TpsQuickSetIncrNo_small.png");
                                _imgMotionMode = getImageForMotionMode(lastMotionMode);
                                _imgStepMode = _tpsRM.GetImage("TpsQuickSetStepMode.png");
                                // The reflector subscription and these three jogging events exist
                                // only on SxTPU3 with jogging. Uninstall detaches them under the
                                // same two conditions.
                                TafReflector.SubscribeCategory(this,
                                                               new TafReflectorEventHandler(OnTafReflectorMessage),
                                                               new string[] { "JOGGINGKEYS", "QUICKSETSTEPMODE" });
                                _dclJogging.IncrementalModeTypeChanged += new EventHandler(OnIncrementalModeChange);
                                _dclJogging.ActiveMechUnitDataChanged +=
                                    new MechUnitDataEventHandler(OnActiveMechUnitDataChanged);
                                _dclJogging.ActiveMechUnitChanged += new EventHandler(OnActiveMechUnitChanged);
                            }
                        }
                    }
                }
                // Reached in system failure as well. OnPaint draws nothing until this flag is set,
                // so if setup throws earlier the button stays blank.
                _installed = true;
            }
            catch (GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "ITacSetup.Install", e);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ITacSetup.Install", e);
            }
            return true;
        }

        /// <summary>
        /// Returns true only when the configured HoldToRun value is exactly "TRUE". The comparison
        /// is case-sensitive, so "true" gives false. If the configuration instance does not exist
        /// the result is false. Any other error is passed to the rethrow helper.
        /// </summary>
        private bool GetHoldToRunStatus()
        {
            bool holdToRun = false;
            try
            {
                string holdToRunStatus = string.Empty;
                _dclCfg.ReadData(DclBase.ControllerUrl + "/CONFIG/SYS/MASTER_BOOL/HoldToRun/Select", out holdToRunStatus);
                if (holdToRunStatus == "TRUE")
                {
                    holdToRun = true;
                }
            }
            catch (GeneralException ge)
            {
                if (ge.HResult != (int)DclCfgError.DCLCFG_INSTANCE_NOT_FOUND)
                {
                    ExceptionHelp.ReThrowException(this, "GetHoldToRunStatus", ge);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.ReThrowException(this, "GetHoldToRunStatus", ex);
            }
            return holdToRun;
        }

        /// <summary>
        /// Called in the post-phase. GetJogStatus fills the joystick number and an active flag.
        /// When the flag comes back false, other subscribers receive JOYSTICK_MSG with "OFF" on the
        /// reflector and a warning box is shown.
        /// </summary>
        private void CheckJoystick()
        {
            try
            {
                if (_dclJogging != null)
                {
                    int joyNo = 0;
                    bool joystickActive = true;
                    _dclJogging.GetJogStatus(ref joyNo, ref joystickActive);
                    if (!joystickActive)
                    {
                        TafReflector.SendTafReflectorMessage(new TafReflectionMessage(
                        "JOYSTICK_MSG",
                        "OFF"));

                        GTPUMessageBox.Show(null, null, _tpsRM.GetString("QUICKSE_TXT_JOYSTICK_MSG_START") +
                        _tpsRM.GetString("QUICKSE_TXT_JOYSTICK_MSG_INFO"),
                        _tpsRM.GetString("QUICKSE_TXT_JOYSTICK_MSG_CAPTION"),
                        MessageBoxIcon.Warning,
                        MessageBoxButtons.OK);
                    }
                }
            }
            catch (GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "CheckJoystick", ge);
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "CheckJoystick", ex);
            }
        }

        /// <summary>
        /// When a jog error occurs while linear or reorient jogging is active, the unit is switched
        /// to Axis123. Edit mastership is held during the switch. Other error states and other
        /// motion modes are left alone.
        /// </summary>
        private void _dclJogging_JogError(object sender, EventArgs e)
        {
            bool lockedMastership = false;

            try
            {
                if (_active)
                {
                    JogErrorArgs jogArgs = e as JogErrorArgs;
                    if (jogArgs.State == JogErrorState.Occurred)
                    {
                        if (_dclJogging.ActiveMotionMode == MotionModeType.TCPManualMove ||
                            _dclJogging.ActiveMotionMode == MotionModeType.TCPManualReOrient)
                        {
                            _dclController.RequestMaster(MastershipResource.Edit);
                            // The flag is set only after RequestMaster returns, so the finally
                            // block releases mastership only when it was actually obtained.
                            lockedMastership = true;
                            _dclJogging.ActiveMotionMode = MotionModeType.Axis123;
                        }
                    }
                }
            }
            catch (GeneralException ge)
            {
                ExceptionHelp.HandleException(this, "_dclJogging_JogError", ge);
            }
            catch (Exception ex)
            {
                ExceptionHelp.HandleException(this, "_dclJogging_JogError", ex);
            }
            finally
            {
                if (lockedMastership)
                {
                    _dclController.ReleaseMaster(MastershipResource.Edit);
                }
            }
        }

        /// <summary>
        /// Post-phase setup, run after the other Install phases. In system failure TpsExecute was
        /// never created, so auto-start is skipped and only the joystick check runs.
        /// </summary>
        bool ITacSetupPostPhase.Install(object tafSite, object initData)
        {
            try
            {
                if (_tpsExecute != null)
                {
                    _tpsExecute.AutoStartViews();
                }
                CheckJoystick();
            }
            catch (GeneralException e)
            {
                ExceptionHelp.ReThrowException(this, "ITacSetupPostPhase.Install", e);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ITacSetupPostPhase.Install", e);
            }
            return true;
        }


        #endregion

        #region Public methods

        /// <summary>
        /// Stores the new mode on the calling thread, then runs the UI part synchronously through
        /// Invoke. Sender and args are passed in the object array that matches the EventHandler
        /// signature.
        /// </summary>
        private void OnOperatingModeChange(object sender, OperatingModeTypeArgs mode)
        {
            try
            {
                if (_active)
                {
                    _mode = mode.OperatingMode;
                    Invoke(new EventHandler(OnOperatingModeChangeUI), new object[] { sender, mode });
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "OnOperatingModeChange", e);
            }
        }

        /// <summary>
        /// Disables the mech-unit and increment buttons in Automatic or RemoteNonRapid and enables
        /// them in every other mode. Without SoftSafety it also closes the option form when index 0
        /// or 1 is open. With jogging present and no SoftSafety, those two indices belong to the
        /// mech-unit and increment objects. Every bar button and this control are repainted
        /// afterwards.
        /// </summary>
        private void OnOperatingModeChangeUI(object sender, EventArgs args)
        {
            try
            {
                OperatingModeTypeArgs mode = args as OperatingModeTypeArgs;

                if (mode != null)
                {
                    // The first test reads the event's mode and the second reads _mode.
                    // OnOperatingModeChange has just copied the event's mode into _mode, so both
                    // name the same value.
                    if (mode.OperatingMode == OperatingModeType.Automatic || _mode == OperatingModeType.RemoteNonRapid)
                    {
                        // The Count guard keeps EnableButtonsState from running before CreateForm
                        // has added the buttons.
                        if (_btns != null && _btns.Count >= 2)
                        {
                            EnableButtonsState(false);
                        }
                        if (!Controller.IsSoftSafety)
                        {
                            if (_activeIndex == 0 || _activeIndex == 1)
                            {
                                CloseForms();
                            }
                        }
                    }
                    else
                    {
                        if (_btns != null && _btns.Count >= 2)
                        {
                            EnableButtonsState(true);
                        }
                    }
                }
                else
                {
                    if (_btns != null && _btns.Count >= 2)
                    {
                        EnableButtonsState(true);
                    }
                }

                foreach (TpsCtrlPicButtonEx tpb in _btns)
                {
                    tpb.Invalidate();
                }
                Invalidate();
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "OnOperatingModeChange", e);
            }
        }

        /// <summary>
        /// Stores the new controller state and closes the bar on entering system failure. On WinCE,
        /// when the state becomes Running in Automatic or RemoteNonRapid, a jog status that is
        /// enabled with a negative device number raises the joystick warning.
        /// </summary>
        private void OnStateChange(object sender, StateTypeArgs stateArgs)
        {
            try
            {
                if (_active)
                {
                    _state = stateArgs.State;
                    if (_state == StateType.Uninitialized)
                    {
                        CloseForms();
                    }
                    // The check uses the operating system platform, not DclBase.Platform, so this
                    // warning path is separate from the SxTPU3 jogging features.
                    if (Environment.OSVersion.Platform == PlatformID.WinCE)
                    {
                        if (_state == StateType.Running)
                        {
                            if (_mode == OperatingModeType.Automatic || _mode == OperatingModeType.RemoteNonRapid)
                            {
                                if (_dclJogging != null)
                                {
                                    int iDevice = 0;
                                    bool enabled = true;
                                    _dclJogging.GetJogStatus(ref iDevice, ref enabled);
                                    if (enabled && iDevice < 0)
                                    {
                                        ShowMsg();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "OnStateChange", e);
            }
        }

        /// <summary>
        /// Does nothing before CreateForm has built the bar. Otherwise it runs the overload below
        /// synchronously on the control's thread.
        /// </summary>
        private void CloseForms()
        {
            try
            {
                if (_quickBar != null)
                {
                    Invoke(new EventHandler(CloseForms), new object[] { });
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "CloseForms", e);
            }
        }

        /// <summary>
        /// The active form is closed first, because _CloseActiveQuickForm reads _activeIndex. The
        /// index is then reset and the bar hidden.
        /// </summary>
        private void CloseForms(object sender, EventArgs args)
        {
            try
            {
                _CloseActiveQuickForm();
                _activeIndex = -1;
                _quickBar.Visible = false;
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "CloseForms", e);
            }
        }

        /// <summary>
        /// BeginInvoke queues the message without blocking the thread that raised the state change.
        /// </summary>
        private void ShowMsg() // this is called from State Changed
        {
            try
            {
                BeginInvoke(new EventHandler(ShowMsgEx), new object[] { });
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "ShowMsg", e);
            }
        }
        /// <summary>
        /// The flag stops a second box while one is open. The box's close callback, Msg_Closed,
        /// clears it.
        /// </summary>
        private void ShowMsgEx(object sender, EventArgs arg) // only this thread can work with UI (pup-up)
        {
            try
            {
                if (!_bActiveMsg)
                {
                    GTPUMessageBox.Show(
                    null, new MessageBoxEventHandler(Msg_Closed),
                    _tpsRM.GetString("QUICKSE_TXT_JOYSTICK_MSG") +
                    _tpsRM.GetString("QUICKSE_TXT_JOYSTICK_MSG_INFO"),
                    _tpsRM.GetString("QUICKSE_TXT_JOYSTICK_MSG_CAPTION"),
                    MessageBoxIcon.Hand,
                    MessageBoxButtons.OK);
                    _bActiveMsg = true;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.HandleException(this, "ShowMsgEx", e);
            }
        }
        /// <summary>
        /// Clears the flag so the next qualifying state change can show the warning again.
        /// </summary>
        private void Msg_Closed(object sender, MessageBoxEventArgs e) // called from UI thrd
        {
            try
            {
                _bActiveMsg = false;
            }
            catch (Exception e1)
            {
                ExceptionHelp.GenerateException(this, "Msg_Closed", e1);
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds the quick objects in a fixed order: TpsAsimov with SoftSafety, then the mech-unit
        /// and increment objects when jogging exists, then run mode, step mode, speed and tasks,
        /// and finally the key-less mode switch when either option is present. Example: without
        /// SoftSafety, with jogging and without the options, there are six objects, with mech unit
        /// at 0 and increment at 1. Each object is initialised before it is added, and an exception
        /// part-way keeps the objects added so far.
        /// </summary>
        private void _InitQuickObjects()
        {
            TpsMecUnit mecUnit;
            try
            {
                if (Controller.IsSoftSafety)
                {
                    TpsAsimov tpsAsimov = new TpsAsimov(_dclController);
                    _tpsQuickObjects.Add(tpsAsimov);
                }

                if (_dclJogging != null)
                {
                    mecUnit = new TpsMecUnit(_dclJogging, _dclController, this);
                   mecUnit.Init();

                   _tpsQuickObjects.Add(mecUnit);

                    TpsIncrMode incrMode = new TpsIncrMode(_dclJogging);
                    incrMode.Init();

                    _tpsQuickObjects.Add(incrMode);
                }

                TpsRunMode runMode = new TpsRunMode(_dclRapid, _dclController);
                runMode.Init();
                _tpsQuickObjects.Add(runMode);

                TpsStepMode stepMode = new TpsStepMode(_dclRapid, _dclController);
                stepMode.Init();
                _tpsQuickObjects.Add(stepMode);

                TpsSpeedSet speedSet = new TpsSpeedSet(_dclController);
                speedSet.Init();
                _tpsQuickObjects.Add(speedSet);

                TpsTaskSet tasksSet = new TpsTaskSet(_dclRapid, _dclController);
                tasksSet.Init();
                _tpsQuickObjects.Add(tasksSet);

                // Either option name adds the key-less mode switch object.
                if (_dclController.IsOptionPresent("KLMODESWITCH") || 
                    _dclController.IsOptionPresent("KLMODESWITCH2")) // Key less mode switch
                {
                    TpsKeyLessModeSwitch keyLessModeObj = new TpsKeyLessModeSwitch(_dclController);
                    keyLessModeObj.Init();
                    _tpsQuickObjects.Add(keyLessModeObj);
                }
            }
            catch (GeneralException ge)
            {
                ExceptionHelp.ReThrowException(this, "_InitQuickObjects", ge);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "_InitQuickObjects", e);
            }
        }

        /// <summary>
        /// Creates one button per quick object in list order and adds it both to _btns and to the
        /// bar. Bar position, _btns index and _tpsQuickObjects index therefore agree. The button
        /// images come from the object after AddActiveUpAndDownImage. If the controller is already
        /// in Automatic or RemoteNonRapid, the mech-unit and increment buttons are disabled.
        /// </summary>
        private void _AddQuickbarButtons()
        {
            try
            {
                for (int i = 0; i < _tpsQuickObjects.Count; i++)
                {
                    TpsCtrlPicButtonEx btn = new TpsCtrlPicButtonEx();
                    // remember that each new Icon has to be put, 
                    // the pictures have to be put in the same position, and the same order as in the list
                    TpsQuickObject tpsQuickObject = (TpsQuickObject)_tpsQuickObjects[i];
                    // Here the pictures has to be linked depending on:
                    // Active, inActive or Disabled.
                    tpsQuickObject.AddActiveUpAndDownImage();
                    btn.UpImage = tpsQuickObject.UpImage;
                    btn.DownImage = tpsQuickObject.DownImage;
                    btn.CrossDisabled = true; //Red cross should not be displayed in GoldenPopup anymore

                    // Tag and Button link each object and its button both ways. The lookups by
                    // type in EnableButtonsState, DrawCoordRect, GetMechUnitPicBtnRef and OnClick
                    // go through these links.
                    btn.Tag = tpsQuickObject;
                    tpsQuickObject.Button = btn;
                    btn.Click += new EventHandler(OnQuickbarButtonsClick);
                    _btns.Add(btn);
                    _quickBar.AddButton(btn);
                }
                // Reads the live operating mode from the controller rather than _mode, because the
                // bar may be built long after the last mode event.
                if (_dclController.OperatingMode == OperatingModeType.Automatic || _dclController.OperatingMode == OperatingModeType.RemoteNonRapid)
                {
                    if (_btns != null && _btns.Count >= 2)
                    {
                        EnableButtonsState(false);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "_AddQuickbarButtons", e);
            }
        }

       /// <summary>
       /// Enables or disables only the buttons whose Tag.ToString() equals one of the two full type
       /// names. With the default object ToString that is the runtime type's full name. The other
       /// buttons keep their enabled state.
       /// </summary>
       private void EnableButtonsState(bool btnState)
        {
            foreach (object obj in _btns)
            {
                if (((TpsCtrlPicButtonEx)obj).Tag.ToString() == "DRAVEVIO.Robotics.Tps.Controls.TpsMecUnit" || ((TpsCtrlPicButtonEx)obj).Tag.ToString() == "DRAVEVIO.Robotics.Tps.Controls.TpsIncrMode")//Do not remove String, we need to disable only these buttons.
                {
                    ((TpsCtrlPicButtonEx)obj).Enabled = btnState;
                }
            }
        }

        /// <summary>
        /// Closes the open option on both the quick object and the bar when _activeIndex is 0 or
        /// greater. It leaves _activeIndex as it is, so callers set it.
        /// </summary>
        private void _CloseActiveQuickForm()
        {
            try
            {
                if (_activeIndex >= 0)
                {
                    TpsQuickObject obj = (TpsQuickObject)_tpsQuickObjects[_activeIndex];
                    obj.CloseOption();
                    _quickBar.CloseOption();
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "_CloseActiveQuickForm", e);
            }
        }

        /// <summary>
        /// The clicked index is the sender's position in the bar panel, which matches the object
        /// index because buttons were added in list order. The open form is closed first in every
        /// case. Example: with form 2 open, clicking button 4 closes 2 and opens 4, and clicking 4
        /// again closes it and sets the index to -1.
        /// </summary>
        private void OnQuickbarButtonsClick(object sender, EventArgs e)
        {
            try
            {
                TpsQuickObject obj;
                int clickedIndex = _quickBar._pnlButtons.Controls.IndexOf((Control)sender);

                _CloseActiveQuickForm();

                // Is it another quickset form to display?
                if (clickedIndex != _activeIndex)
                {
                    obj = (TpsQuickObject)_tpsQuickObjects[clickedIndex];
                    TpsQuickSetBase form = obj.CreateOption((Control)sender, _quickBar);
                    _quickBar.ShowOption(form);
                    _activeIndex = clickedIndex;
                }
                else
                {
                    // Current form
                    _activeIndex = -1; // No form!
                }
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "OnQuickbarButtonsClick", exc);
            }
        }
        #endregion

        #region Protected methods

        /// <summary>
        /// The IsDisposed check makes a repeat call do nothing. Quick objects go first, then
        /// TpsExecute, before the device server, RAPID and controller it was built with, then
        /// jogging and configuration, then the drawing objects. The base Dispose runs last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (IsDisposed == false)
                {
                    if (disposing == true)
                    {
                        TpsQuickObject tpsQuickObject;
                        for (int i = 0; i < _tpsQuickObjects.Count; i++)
                        {
                            tpsQuickObject = (TpsQuickObject)_tpsQuickObjects[i];
                            if (tpsQuickObject != null)
                            {
                                tpsQuickObject.Dispose();
                            }
                        }

                        if (_tpsExecute != null)
                        {
                            _tpsExecute.Dispose();
                            _tpsExecute = null;
                        }
                        if (_deviceserver != null)
                        {
                            _deviceserver.Dispose();
                            _deviceserver = null;
                        }
                        if (_dclRapid != null)
                        {
                            _dclRapid.Dispose();
                            _dclRapid = null;
                        }
                        if (_dclJogging != null)
                        {
                            _dclJogging.Dispose();
                            _dclJogging = null;
                        }
                        if (_dclCfg != null)
                        {
                            _dclCfg.Dispose();
                            _dclCfg = null;
                        }
                        if (_dclController != null)
                        {
                            _dclController.Dispose();
                            _dclController = null;
                        }
                        if (_coordPen != null)
                        {
                            _coordPen.Dispose();
                            _coordPen = null;
                        }
                        if (_brush != null)
                        {
                            _brush.Dispose();
                            _brush = null;
                        }
                        if (_brushPressed != null)
                        {
                            _brushPressed.Dispose();
                            _brushPressed = null;
                        }
                        if (_brushInverted != null)
                        {
                            _brushInverted.Dispose();
                            _brushInverted = null;
                        }
                    }
                    // calling Dispose(bool) from the base class of the current object
                    base.Dispose(disposing);
                }
              }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "Dispose", e);
            }
        }

        /// <summary>
        /// Draws nothing until ITacSetup.Install has finished, and in that case the base OnPaint is
        /// skipped as well. SxTPU3 with jogging gets the detailed layout. Otherwise the single
        /// button image is drawn at its natural size. The base call comes after the custom drawing,
        /// so Paint subscribers draw on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (!_installed)
                {
                    return;
                }

                if (DclBase.Platform == DevicePlatform.SxTPU3 && _dclJogging != null)
                {
                    OnPaintSxTPU3(e);
                }
                else
                {
                    Image img = _image;
                    if (Pressed)
                    {
                        img = _imageSel;
                    }
                    else
                    {
                        img = _image;
                    }
                    // This rectangle is the destination passed to DrawImage. It starts at the
                    // client origin with the image's own size, so the image is not scaled.
                    Rectangle source = new System.Drawing.Rectangle(ClientRectangle.X, ClientRectangle.Y, img.Width, img.Height);
                    e.Graphics.DrawImage(img, source, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, _imageAttribute);
                }

                //Call the OnPaint method of the base class. 
                base.OnPaint(e);
            }
            catch (Exception e1)
            {
                ExceptionHelp.HandleException(this, "OnPaint", e1);
            }
        }

        /// <summary>
        /// Outlines an 88x41 frame, or fills it grey while pressed. In system failure nothing else
        /// is drawn. Outside Automatic it shows the unit name in the top 20 pixels and the
        /// motion-mode and increment icons at y 15. In Automatic it shows the plain button image. A
        /// step-mode icon at x 5 appears whenever the RAPID execution mode is not StepForward.
        /// </summary>
        private void OnPaintSxTPU3(PaintEventArgs e)
        {
            try
            {
                Rectangle destRectangle = new Rectangle(ClientRectangle.X, ClientRectangle.Y, QuickSetWidth - 2, QuickSetHeight);
                if (Pressed)
                {
                    e.Graphics.FillRectangle(_brushPressed, destRectangle);
                }
                else
                {
                    e.Graphics.DrawRectangle(_coordPen, destRectangle);
                }

                if (_state != StateType.Uninitialized)
                {
                    // default position for the RAPID execution modes
                    Rectangle stepModeRect = new Rectangle(5, QuickSetHeight - 26, 26, 23);

                    if (_mode != OperatingModeType.Automatic)
                    {
                        SizeF sizeMechanicalUnitName;
                        string truncatedMechUnitName;

                        float mechUnitStringStart = 0;

                        Rectangle motionModeRect;
                        Rectangle incrementRect;

                        sizeMechanicalUnitName = e.Graphics.MeasureString(mechanicalUnitName, _font);
                        truncatedMechUnitName = truncateSingleString(mechanicalUnitName, "...", _font, e.Graphics, Width);
                        // The centring uses the full name's width even though the truncated text
                        // is drawn. Example: Width 90 with a 60-pixel name starts at 15; a name
                        // wider than the control starts at 0.
                        mechUnitStringStart = ((Width - sizeMechanicalUnitName.Width) / 2f) > 0 ? ((Width - sizeMechanicalUnitName.Width) / 2f) : 0;
                        // Without StepForward the row is step 5-30, motion 31-56 and increment
                        // 58-83. With StepForward the step icon is absent, so motion moves to
                        // 10-35 and increment to 55-80.
                        motionModeRect = Rapid.ExecutionMode != ExecutionMode.StepForward ?
                                         new Rectangle(31, QuickSetHeight - 26, 26, 23) :
                                         new Rectangle(10, QuickSetHeight - 26, 26, 23);
                        incrementRect = Rapid.ExecutionMode != ExecutionMode.StepForward ? 
                                         new Rectangle(58, QuickSetHeight - 26, 26, 23) : 
                                         new Rectangle(55, QuickSetHeight - 26, 26, 23);

                        if (Pressed)
                        {
                            // The vertical offset centres the text in 20 pixels. Example: a text
                            // height of 12 gives (20-12)/2 = 4.
                            e.Graphics.DrawString(truncatedMechUnitName, _font, _brushInverted, mechUnitStringStart, (20f - sizeMechanicalUnitName.Height) / 2);
                            e.Graphics.DrawImage(_imgMotionMode, motionModeRect, 0, 0, _imgMotionMode.Width, _imgMotionMode.Height, GraphicsUnit.Pixel, _imageAttribute);
                            e.Graphics.DrawImage(_imgIncrement, incrementRect, 0, 0, _imgIncrement.Width, _imgIncrement.Height, GraphicsUnit.Pixel, _imageAttribute);
                        }
                        else
                        {
                            e.Graphics.DrawString(truncatedMechUnitName, _font, _brush, mechUnitStringStart, (20f - sizeMechanicalUnitName.Height) / 2);
                            e.Graphics.DrawImage(_imgMotionMode, motionModeRect, 0, 0, _imgMotionMode.Width, _imgMotionMode.Height, GraphicsUnit.Pixel, _imageAttribute);
                            e.Graphics.DrawImage(_imgIncrement, incrementRect, 0, 0, _imgIncrement.Width, _imgIncrement.Height, GraphicsUnit.Pixel, _imageAttribute);
                        }
                    }
                    else
                    {
                        Rectangle imageRect = new Rectangle(ClientRectangle.X, ClientRectangle.Y, _image.Width, _image.Height);
                        e.Graphics.DrawImage(_image, imageRect, 0, 0, _image.Width, _image.Height, GraphicsUnit.Pixel, _imageAttribute);
                    }

                    if (Rapid.ExecutionMode != ExecutionMode.StepForward)
                    {
                        e.Graphics.DrawImage(_imgStepMode, stepModeRect, 0, 0, _imgStepMode.Width, _imgStepMode.Height, GraphicsUnit.Pixel, _imageAttribute);
                    }
                }
            }
            catch (Exception e1)
            {
                ExceptionHelp.HandleException(this, "OnPaintSxTPU3", e1);
            }
        }

        /// <summary>
        /// Returns s if it fits in width minus 10. Otherwise it estimates a character count and
        /// measures prefixes plus endString one character at a time. Example: width 90 becomes 80,
        /// and font size 8 gives (int)(80/6.56) = 12 characters to try first. It returns null when
        /// measuring throws.
        /// </summary>
        private string truncateSingleString(string s, string endString, Font f, Graphics g, int width)
        {
            string truncateString;

            try
            {
                width -= 10; // the left border of the button plus a potentially missing last character
                if (g.MeasureString(s, f).Width <= width)
                {
                    truncateString = s;
                }
                else
                {
                    // guess what you might shorten to 
                    int charToTry = (int)(width / (f.Size * .82));

                    // but dont go over the end of a string
                    if (charToTry > s.Length)
                    {
                        charToTry = s.Length;
                    }

                    truncateString = s;
                    // guessed too short?  
                    if (g.MeasureString(s.Substring(0, charToTry) + endString, f).Width < width)
                    {
                        for (int i = charToTry; i < s.Length; i++)
                        {
                            if (g.MeasureString(s.Substring(0, i) + endString, f).Width > width) // add a char til no longer fit
                            {
                                truncateString = s.Substring(0, i - 1) + endString;
                                break;
                            }
                        }
                    }
                    // never fit immediately? 
                    else
                    {
                        // Shrinking branch: it counts down from one below the estimate to the
                        // first prefix under the limit and returns one character more than that
                        // prefix. If none fits down to one character, the full string is returned.
                        for (int i = charToTry - 1; i > 0; i--)
                        {
                            if (g.MeasureString(s.Substring(0, i) + endString, f).Width < width) // delete a char til it fits
                            {
                                truncateString = s.Substring(0, i + 1) + endString;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.GenerateException(this, "TruncateSingleString", e);
                return null;
            }

            return truncateString;
        }

        /// <summary>
        /// In system failure a warning box is shown and the base click is skipped. Otherwise, when
        /// the debug grant is null, the UASViewLevel setting is read on every click. "Hide" gives
        /// the run-mode and task buttons disabled images and disables them. Any other value
        /// restores and enables them. The base click runs after that.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            try
            {
                if (_state == StateType.Uninitialized)
                {
                    // The system is in failure
                    GTPUMessageBox.Show(null, null,
                              _tpsRM.GetString("COMMON_TXT_INSYSTEMFAILURE"), // "The robot cannot perform any movements until the system failure has been dealt with"
                              _tpsRM.GetString("COMMON_TXT_INSYSTEMFAILURETITLE"), //"System Failure"
                              MessageBoxIcon.Warning,
                              MessageBoxButtons.OK);
                }
                else
                {
                    // The Count check skips the setting read when setup ended in system failure
                    // and no quick objects were built.
                    if (_grantDebug == null && _tpsQuickObjects.Count>0)
                    {
                        userSystemSetting = new TpsFPSystemSettings(string.Empty);
                        _uasViewLevel = userSystemSetting.GetProperty("UASViewLevel", "level");

                        for (int i = 0; i < _tpsQuickObjects.Count; i++)
                        {

                            if (_tpsQuickObjects[i] is TpsRunMode)
                            {
                                TpsRunMode tpsrunMode
                                    = (TpsRunMode)_tpsQuickObjects[i];
                                if (_uasViewLevel.Equals("Hide"))
                                {
                                    tpsrunMode.UpImage
                                        = _tpsRM.GetImage("TpsQuickSetStartCycleDis.png");
                                    tpsrunMode.Button.Enabled = false;
                                }
                                else
                                {
                                    tpsrunMode.UpImage
                                        = _tpsRM.GetImage("TpsQuickSetStartCycle.png");
                                    tpsrunMode.Button.Enabled = true;
                                }
                            }
                            if (_tpsQuickObjects[i] is TpsTaskSet)
                            {
                                TpsTaskSet tpsTaskSet
                                    = (TpsTaskSet)_tpsQuickObjects[i];
                                if (_uasViewLevel.Equals("Hide"))
                                {
                                    tpsTaskSet.UpImage
                                        = _tpsRM.GetImage("TpsQuickSetTaskPanelUpDis.png");
                                    tpsTaskSet.Button.Enabled = false;
                                }
                                else
                                {
                                    tpsTaskSet.UpImage
                                        = _tpsRM.GetImage("TpsQuickSetTaskPanelUp.png");
                                    tpsTaskSet.Button.Enabled = true;
                                }
                            }
                        }
                    }

                    base.OnClick(e);
                }
            }
            catch (Exception ex)
            {
                ExceptionHelp.GenerateException(this, "OnClick", ex);
            }
        }

        /// <summary>
        /// In system failure the base mouse-down handling is skipped. Other states pass through.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            try
            {
                if (_state == StateType.Uninitialized)
                {
                    return;
                }
                base.OnMouseDown(e);
            }
            catch (Exception e1)
            {
                ExceptionHelp.GenerateException(this, "OnMouseDown", e1);
            }
        }

        /// <summary>
        /// The bar's left edge comes from the bar itself. Its top is the button's screen top minus
        /// Quickbar.DEFAULT_HEIGHT minus 1. Example: a button at screen y 500 with a default height
        /// of 60 puts the bar's top at 439. After the helper reports an error it is rethrown,
        /// because no fallback position exists.
        /// </summary>
        protected override Point GetNewFormPos()
        {
            try
            {
                Point p = PointToScreen(new Point(0, 0));

                return new Point(_quickBar.GetLeftPos(), p.Y - Quickbar.DEFAULT_HEIGHT - 1);
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "GetNewFormPos", e);
                throw;
            }
        }

        protected override TafFormBase CreateForm()
        {
            try
            {
                // _quickBar is assigned before _AddQuickbarButtons runs, because that method adds
                // the buttons to it.
                _quickBar = new Quickbar(this);
                _AddQuickbarButtons();
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "CreateForm", e);
            }

            return _quickBar;
        }
        #endregion

        #region Public methods specific for TpsQuickSet
        /// <summary>
        /// Acts on the first button whose Tag is a TpsMecUnit. With the timer flag set, two nested
        /// rectangles are drawn straight onto the button through CreateGraphics, and the next
        /// repaint of the button erases them. Without the flag the button is invalidated so it
        /// repaints normally.
        /// </summary>
        public void DrawCoordRect(bool updateOnTimerEvent)
        {
            try
            {
                // Only redraw the button that contain the TpsMecUnit
                foreach (TpsCtrlPicButtonEx btn in _btns)
                {
                    TpsMecUnit tpsunit = btn.Tag as TpsMecUnit;

                    if (tpsunit != null)
                    {
                        if (updateOnTimerEvent)
                        {
                            Graphics gfx = btn.CreateGraphics();
                            // Example for a 40x30 up image: the outer rectangle is 38x29 at one
                            // pixel right of the image, and the inner one is 36x27 one pixel
                            // further in.
                            gfx.DrawRectangle(_coordPen, btn.ImageLeft + 1, btn.ImageTop, btn.UpImage.Width - 2,
                                              btn.UpImage.Height - 1);
                            gfx.DrawRectangle(_coordPen, btn.ImageLeft + 2, btn.ImageTop + 1, btn.UpImage.Width - 4,
                                              btn.UpImage.Height - 3);
                            gfx.Dispose();
                        }
                        else
                        {
                            // Must be called from a StateChange event
                            btn.Invalidate();
                        }
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "DrawCoordRect", e);
            }
        }

        /// <summary>
        /// Depends on a mech-unit button existing. When none is found the null result fails here,
        /// and the error is reported and rethrown.
        /// </summary>
        public Image GetMechUnitImageRef()
        {
            try
            {
                return GetMechUnitPicBtnRef().UpImage;
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "GetMechUnitImageRef", e);
                throw;
            }
        }

        /// <summary>
        /// Scans every button without stopping and returns the last TpsMecUnit button, or null if
        /// none. _InitQuickObjects adds at most one, so that is also the first.
        /// </summary>
        public TpsCtrlPicButtonEx GetMechUnitPicBtnRef()
        {
            TpsCtrlPicButtonEx btnRef = null;
            try
            {
                // Find the button that contains the TpsMecUnit
                foreach (TpsCtrlPicButtonEx btn in _btns)
                {
                    TpsMecUnit tpsunit = btn.Tag as TpsMecUnit;

                    if (tpsunit != null)
                    {
                        btnRef = btn;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "GetMechUnitPicBtnRef", e);
            }
            return btnRef;
        }
        #endregion
        #region Traffic between PoPUp's

        /// <summary>
        /// Ignored after disposal and, for jogging commands, in Automatic or RemoteNonRapid and for
        /// messages this control sent itself. Allowed modes are refreshed before anything else.
        /// Each jogging command takes edit mastership, sets one value on _dclJogging, releases
        /// mastership and returns. A NotMaster error is dropped silently and other
        /// GeneralExceptions are traced. The icons are updated by the jogging change handlers, not
        /// here.
        /// </summary>
        private void OnTafReflectorMessage(object sender, TafReflectionMessage msg)
        {
            bool lockedMastership = false;
            try
            {
                if (this.IsDisposed == true)
                {
                    // Not while disposing, do nothing!
                    NetTrace.Write("TpsCtrlQuickSet::TafReflector_TafReflectorMessage. Event but we are disposed\n");
                    return;
                }

                // Refreshed on every message so the motion-mode branches test the current unit's
                // modes.
                allowedMotionModes();

                // ignore if in Auto mode
                if (_mode != OperatingModeType.Automatic && _mode != OperatingModeType.RemoteNonRapid)
                {
                    if (msg.Sender != this)
                    {
                        if (msg.Category == "JOGGINGKEYS")
                        {
                            if (msg.Message != string.Empty)
                            {
                                if (msg.Message == "CHANGE_MECH")
                                {
                                    if (!onlyOneMechInstalled)
                                    {
                                        try
                                        {
                                            _dclController.RequestMaster(MastershipResource.Edit);
                                            lockedMastership = true;
                                            // toggleMechs is set false at install and nothing
                                            // sets it true, so the else branch cycles
                                            // through mechs in order. Example with three units:
                                            // index 2 goes to 3, which wraps back to 0.
                                            if (toggleMechs)
                                            {
                                                _dclJogging.ActiveMechUnit = previousMechanicalUnit;
                                            }
                                            else
                                            {
                                                activeMechIndex++;
                                                if (activeMechIndex >= mechs.Length)
                                                {
                                                    activeMechIndex = 0;
                                                } // else just increment by one
                                                _dclJogging.ActiveMechUnit = mechs[activeMechIndex];
                                            }
                                        }
                                        catch (GeneralException ge)
                                        {
                                            if (ge.HResult != (int)DclControllerError.NotMaster)
                                            {
                                                ExceptionHelp.TraceHandledSystemExceptions(this, "OnTafReflectorMessage",
                                                                                           ge);
                                            }
                                        }
                                        finally
                                        {
                                            if (lockedMastership)
                                            {
                                                _dclController.ReleaseMaster(MastershipResource.Edit);
                                            }
                                        }
                                    }
                                    // else do nothing, tried to change robot units, but there is just one robot!
                                    return;
                                }
                                else if (msg.Message == "CHANGE_LR")
                                {
                                    // Cycle: Linear goes to Reorient if allowed. Reorient goes to
                                    // Arm if allowed, otherwise to Linear if allowed. Any other
                                    // mode goes to Linear if allowed. newmode starts as
                                    // TCPManualMove, so when the chosen step is not allowed Linear
                                    // is still requested. Example: in Linear with reorient not
                                    // allowed, Linear is set again.
                                    MotionModeType newmode = MotionModeType.TCPManualMove;

                                    if (_dclJogging.ActiveMotionMode == MotionModeType.TCPManualMove) // Linear
                                    {
                                        if (reorientModeAllowed)
                                        {
                                            newmode = MotionModeType.TCPManualReOrient;
                                            previousMotionMode = MotionModeType.TCPManualMove;
                                            lastMotionMode = MotionModeType.TCPManualReOrient;
                                        }
                                    }
                                    else if (_dclJogging.ActiveMotionMode == MotionModeType.TCPManualReOrient) // Reorient
                                    {
                                        if (armModeAllowed)
                                        {
                                            newmode = MotionModeType.Axis1to3;
                                            previousMotionMode = MotionModeType.TCPManualReOrient;
                                            lastMotionMode = MotionModeType.Axis1to3;
                                        }
                                        else if (linearModeAllowed)
                                        {
                                            previousMotionMode = _dclJogging.ActiveMotionMode;
                                            newmode = MotionModeType.TCPManualMove;
                                            lastMotionMode = MotionModeType.TCPManualMove;
                                        }
                                    }
                                    else // else go to linear
                                    {
                                        if (linearModeAllowed)
                                        {
                                            previousMotionMode = _dclJogging.ActiveMotionMode;
                                            newmode = MotionModeType.TCPManualMove;
                                            lastMotionMode = MotionModeType.TCPManualMove;
                                        }
                                    }
                                    try
                                    {
                                        _dclController.RequestMaster(MastershipResource.Edit);
                                        lockedMastership = true;
                                        _dclJogging.ActiveMotionMode = newmode;
                                    }
                                    catch (GeneralException ge)
                                    {
                                        if (ge.HResult != (int)DclControllerError.NotMaster)
                                        {
                                            ExceptionHelp.TraceHandledSystemExceptions(this, "OnTafReflectorMessage",
                                                                                       ge);
                                        }
                                    }
                                    finally
                                    {
                                        if (lockedMastership)
                                        {
                                            _dclController.ReleaseMaster(MastershipResource.Edit);
                                        }
                                    }
                                    return;
                                }
                                else if (msg.Message == "CHANGE_A12")
                                {
                                    // Cycles axis groups from lastMotionMode: Axis123 goes to
                                    // Axis456 if allowed, else stays Axis123. Axis456 goes to
                                    // Axis789 if allowed, else back to Axis123. Axis789 goes to
                                    // Axis123. Any other mode, such as Linear, goes to Axis123,
                                    // and the mode being left is recorded only when axis group 1
                                    // is allowed.
                                    MotionModeType newmode = MotionModeType.Axis123;
                                    if (lastMotionMode == MotionModeType.Axis123)
                                    {
                                        if (axisgroup2Allowed)
                                        {
                                            newmode = MotionModeType.Axis456;
                                        }
                                    }
                                    else if (lastMotionMode == MotionModeType.Axis456)
                                    {
                                        if (axisgroup3Allowed)
                                        {
                                            newmode = MotionModeType.Axis789;
                                        }
                                        else
                                        {
                                            newmode = MotionModeType.Axis123;
                                        }
                                    }
                                    else if (lastMotionMode == MotionModeType.Axis789)
                                    {
                                        newmode = MotionModeType.Axis123;
                                    }
                                    else if (axisgroup1Allowed)
                                    {
                                        previousMotionMode = _dclJogging.ActiveMotionMode;
                                    }
                                    try
                                    {
                                        _dclController.RequestMaster(MastershipResource.Edit);
                                        lockedMastership = true;
                                        _dclJogging.ActiveMotionMode = newmode;
                                    }
                                    catch (GeneralException ge)
                                    {
                                        if (ge.HResult != (int)DclControllerError.NotMaster)
                                        {
                                            ExceptionHelp.TraceHandledSystemExceptions(this, "OnTafReflectorMessage",
                                                                                       ge);
                                        }
                                    }
                                    finally
                                    {
                                        if (lockedMastership)
                                        {
                                            _dclController.ReleaseMaster(MastershipResource.Edit);
                                        }
                                    }
                                    return;
                                }
                                else if (msg.Message == "CHANGE_INCREMENT")
                                {
                                    // From Mech unit ---> to OFF
                                    try
                                    {
                                        // Toggles between Off and lastSavedIncrement. Example:
                                        // Small becomes Off, and the next press restores Small,
                                        // because OnIncrementalModeChangeUI saved Small when it
                                        // was set.
                                        _dclController.RequestMaster(MastershipResource.Edit);
                                        lockedMastership = true;

                                        IncrementalModeType imode = _dclJogging.ActiveIncrement;
                                        if (imode != IncrementalModeType.Off)
                                        {
                                            _dclJogging.ActiveIncrement = IncrementalModeType.Off;
                                        }
                                        else
                                        {
                                            _dclJogging.ActiveIncrement = lastSavedIncrement;
                                        }
                                    }
                                    catch (GeneralException ge)
                                    {
                                        if (ge.HResult != (int)DclControllerError.NotMaster)
                                        {
                                            ExceptionHelp.TraceHandledSystemExceptions(this, "OnTafReflectorMessage",
                                                                                       ge);
                                        }
                                    }
                                    finally
                                    {
                                        if (lockedMastership)
                                        {
                                            _dclController.ReleaseMaster(MastershipResource.Edit);
                                        }
                                    }
                                    return;
                                }
                                // Non-empty JOGGINGKEYS messages other than the four above are
                                // ignored. An empty message falls through to the end.
                                return;
                            }
                        }
                        else if (msg.Category == "QUICKSETSTEPMODE")
                        {
                            // A step-mode change only needs a repaint, because OnPaintSxTPU3 reads
                            // Rapid.ExecutionMode directly to place the icons.
                            if (msg.Message == "StepModeChanged")
                            {
                                Invalidate();
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.HandleException(this, "OnTafReflectorMessage", e);
            }
        }

        // Changed Icon on the QuickSet button if Increment on -> Icon changed, and vice versa.
        private void OnIncrementalModeChange(object sender, EventArgs args)
        {
            try
            {
                // Runs the UI part synchronously on the control's thread before the event returns.
                Invoke(new EventHandler(OnIncrementalModeChangeUI), new object[] { });
            }
            catch (Exception e)
            {
                ExceptionHelp.HandleException(this, "OnIncrementalModeChange", e);
            }
        }

        /// <summary>
        /// Reads the current increment while holding edit mastership. Only values other than Off
        /// are saved and persisted, so switching to Off never overwrites the value CHANGE_INCREMENT
        /// restores. The icon is updated for every value, Off included. If mastership cannot be
        /// obtained, nothing changes for this event.
        /// </summary>
        private void OnIncrementalModeChangeUI(object sender, EventArgs args)
        {
            bool lockedMastership = false;
            try
            {
                try
                {
                    _dclController.RequestMaster(MastershipResource.Edit);
                    lockedMastership = true;
                    IncrementalModeType imode = _dclJogging.ActiveIncrement;
                    if (imode != IncrementalModeType.Off)
                    {
                        lastSavedIncrement = imode;
                        _fpSysSettings.Incremental = lastSavedIncrement;
                    }
                    _imgIncrement = getImageForIncrement(imode);
                    Invalidate();
                }
                catch (GeneralException ge)
                {
                    if (ge.HResult != (int)DclControllerError.NotMaster)
                    {
                        ExceptionHelp.TraceHandledSystemExceptions(this, "OnIncrementalModeChangeUI", ge);
                    }
                }
                catch (Exception e1)
                {
                    ExceptionHelp.GenerateException(this, "OnIncrementalModeChangeUI", e1);
                }
            }
            finally
            {
                if (lockedMastership)
                {
                    _dclController.ReleaseMaster(MastershipResource.Edit);
                }
            }
        }

        /// <summary>
        /// Maps each jogging motion mode to its small icon. Unlisted modes, and any failure during
        /// lookup, give the generic button image loaded first. Each call loads the image from the
        /// resource manager again.
        /// </summary>
        private Image getImageForMotionMode(MotionModeType mm)
        {
            Image img = _tpsRM.GetImage("TpsQuickSet.png");
            try
            {
                switch (mm)
                {
                    case MotionModeType.TCPManualMove:
                        img = _tpsRM.GetImage("TpsQuickSetMotionLinearSmall.png");
                        break;
                    case MotionModeType.TCPManualReOrient:
                        img = _tpsRM.GetImage("TpsQuickSetMotionReorientSmall.png");
                        break;
                    case MotionModeType.Axis123:
                        img = _tpsRM.GetImage("TpsQuickSetIconMotionAxis13Small.png");
                        break;
                    case MotionModeType.Axis456:
                        img = _tpsRM.GetImage("TpsQuickSetIconMotionAxis46Small.png");
                        break;
                    case MotionModeType.Axis789:
                        img = _tpsRM.GetImage("TpsQuickSetIconMotionAxis79Small.png");
                        break;
                    case MotionModeType.Axis1to3:
                        img = _tpsRM.GetImage("TpsQuickSetMotionArmSmall.png");
                        break;
                    default:
                        img = _tpsRM.GetImage("TpsQuickSet.png");
                        break;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "getImageForMotionMode", e);
            }

            return img;
        }

        /// <summary>
        /// Maps each increment size to its small icon. Off and any other value fall to the
        /// no-increment image, which is also the result if lookup throws.
        /// </summary>
        private Image getImageForIncrement(IncrementalModeType inc)
        {
            Image img = _tpsRM.GetImage("TpsQuickSetIncrNo_small.png");
            try
            {
                switch (inc)
                {
                    case IncrementalModeType.Large:
                        img = _tpsRM.GetImage("TpsQuickSetIncrLargeUp_small.png");
                        break;
                    case IncrementalModeType.Medium:
                        img = _tpsRM.GetImage("TpsQuickSetIncrMediumUp_small.png");
                        break;
                    case IncrementalModeType.Small:
                        img = _tpsRM.GetImage("TpsQuickSetIncrSmallUp_small.png");
                        break;
                    case IncrementalModeType.UserDefined:
                        img = _tpsRM.GetImage("TpsQuickSetIncrUserUp_small.png");
                        break;
                    default:
                        img = _tpsRM.GetImage("TpsQuickSetIncrNo_small.png");
                        break;
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "getImageForIncrement", e);
            }
            return img;
        }
        #endregion

        #region Change between MechUnits

        void OnActiveMechUnitChanged(object sender, EventArgs args)
        {
            try
            {
                // Passes the change to the UI thread synchronously, because the UI part rewrites
                // fields that painting reads.
                Invoke(new EventHandler(OnActiveMechUnitChangedUI), new object[] { });
            }
            catch (Exception e)
            {
                ExceptionHelp.HandleException(this, "OnActiveMechUnitChanged", e);
            }
        }

        /// <summary>
        /// Finds the unit by name and returns its position in mechs. It returns 0 when no name
        /// matches or the search throws.
        /// </summary>
        private int indexForActiveMech(MechUnitInfo mech)
        {
            int index = 0;

            try
            {
                for (int i = 0; i < mechs.Length; i++)
                {
                    if (mech.Name == mechs[i].Name)
                    {
                        index = i;
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "indexForActiveMech", e);
            }
            return index;
        }

        /// <summary>
        /// Moves the old unit into previousMechanicalUnit and reads the new active unit and its
        /// index, so CHANGE_MECH continues from the real unit even when it was changed elsewhere.
        /// The allowed modes are refreshed before the motion mode is read, so they describe the new
        /// unit. last and previous motion mode both reset to the current one, then the icon and
        /// name are refreshed.
        /// </summary>
        private void OnActiveMechUnitChangedUI(object sender, EventArgs args)
        {
            try
            {
                previousMechanicalUnit = lastMechanicalUnit;
                lastMechanicalUnit = _dclJogging.ActiveMechUnit;
                activeMechIndex = indexForActiveMech(lastMechanicalUnit);

                // upper level now, update the modes in the quick set
                allowedMotionModes();
                lastMotionMode = _dclJogging.ActiveMotionMode;
                previousMotionMode = lastMotionMode;
                _imgMotionMode = getImageForMotionMode(lastMotionMode);

                mechanicalUnitName = lastMechanicalUnit.Name;

                Invalidate();
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "OnActiveMechUnitChangedUI", e);
            }
        }

        /// <summary>
        /// If GetMotionModes throws, every flag stays false from the reset above and modes keeps
        /// the previous array.
        /// </summary>
        private void allowedMotionModes()
        {
            try
            {
                // Assess allowed settings for mode
                linearModeAllowed = false;
                reorientModeAllowed = false;
                axisgroup1Allowed = false;
                axisgroup2Allowed = false;
                axisgroup3Allowed = false;
                armModeAllowed = false;
                modes = _dclJogging.GetMotionModes();
                foreach (MotionModeType mode in modes)
                {
                    if (mode == MotionModeType.TCPManualMove)
                    {
                        linearModeAllowed = true;
                    }
                    else if (mode == MotionModeType.TCPManualReOrient)
                    {
                        reorientModeAllowed = true;
                    }
                    else if (mode == MotionModeType.Axis123)
                    {
                        axisgroup1Allowed = true;
                    }
                    else if (mode == MotionModeType.Axis456)
                    {
                        axisgroup2Allowed = true;
                    }
                    else if (mode == MotionModeType.Axis789)
                    {
                        axisgroup3Allowed = true;
                    }
                    else if (mode == MotionModeType.Axis1to3)
                    {
                        armModeAllowed = true;
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "allowedMotionModes", e);
            }
        }
        private void OnActiveMechUnitDataChanged(MechUnit sender, MechUnitDataEventArgs data)
        {
            try
            {
                // sender and data are passed through Invoke, but the UI part ignores them and
                // reads the live motion mode from _dclJogging.
                Invoke(new EventHandler(OnActiveMechUnitDataChangedUI), new object[]{sender, data});
            }
            catch (Exception e)
            {
                ExceptionHelp.HandleException(this, "OnActiveMechUnitDataChanged", e);
            }
        }

        /// <summary>
        /// Shifts the recorded motion mode into previousMotionMode, records the active one and
        /// repaints with its icon.
        /// </summary>
        private void OnActiveMechUnitDataChangedUI(object sender, EventArgs args)
        {
            try
            {
                previousMotionMode = lastMotionMode;
                lastMotionMode = _dclJogging.ActiveMotionMode;
                _imgMotionMode = getImageForMotionMode(lastMotionMode);
                Invalidate();
            }
            catch (Exception e)
            {
                ExceptionHelp.GenerateException(this, "OnActiveMechUnitDataChangedUI", e);
            }
        }

        #endregion
    }
}
