/*
 * Provides a quick-set panel for switching the controller's operating mode between automatic,
 * manual and manual full speed. It also turns the motors on and locks or unlocks the operating
 * mode with a four-digit PIN. The constructor reads the operating mode, lock state and motor state
 * into private enums, and UpdateButtonStates derives every button's enabled state, image, cross
 * and frame from those three fields before calling LayoutControls. Controller events are
 * marshalled to the UI thread with Invoke before the mapping and refresh run, while the lock state
 * is polled by a one-second timer and also re-read on each mode change. A lock or unlock request
 * stores its intent in _lockAction and enlarges the form to show a numeric pad, and NumPad_Closed
 * then validates the PIN and sends the request.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Quickset for Key less Mode switch.
	/// </summary>
	public class TpsKeyLessModeSwitchForm : TpsQuickSetBase {

		/// <summary>
		/// Local copy of the controller's operating mode; Unknown is the starting value and is also
		/// used for the controller's Undefined mode.
		/// </summary>
		private enum OPMode {
			Automatic	= 1,
			Manual		= 2,
			ManualFS	= 3,
			Unknown		= 99,
		}

		private enum MotorState {
			On			= 1,
			Off			= 2,
			GuardStop	= 3,
			Unknown = 99,
		}

		private enum LockState {
			Locked		= 1,
			UnLocked	= 2,
			PermanentLock = 3,
			PendingPermanentLock = 4,
			Unknown = 99,
		}

		/// <summary>
		/// Set just before the numeric pad is shown and read in NumPad_Closed to choose between
		/// lock and unlock. It is not reset after the pad closes, so it keeps the last requested
		/// action.
		/// </summary>
		private LockAction _lockAction = LockAction.NONE;

		private enum LockAction {
			Lock,
			Unlock,
			NONE,
		}

		private TpsResourceManager _tpsRM;
		private Controller _dclController;

		private TpsCtrlPicButtonEx _cmdAutoMode;
		private TpsCtrlPicButtonEx _cmdManualMode;
		private TpsCtrlPicButtonEx _cmdManualModeFS;
		private TpsCtrlPicButtonEx _cmdMotorsOnOff;
		private TpsCtrlPicButtonEx _cmdLockUnLock;
		private System.Windows.Forms.TextBox _txtPINCode;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox _chkBoxPermanentLock;
		private DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox _txtPermanentLock;
		private TpsCtrlNumPadWrapper _numPad;

		/// <summary>
		/// True when the controller returns a non-null result for the mode-selector right. It
		/// changes the layout, shows the permanent-lock checkbox or text, and lets
		/// OnLockUnLockRequest unlock without asking for a PIN.
		/// </summary>
		private bool IsKeyMaster {
			get { return _isKeyMaster; }
			set { _isKeyMaster = value; }
		}
		private bool _isKeyMaster;

		private string _uasViewLevel = string.Empty;

		/// <summary>
		/// Small shows only the panel column; Large also shows the PIN box and numeric pad on the
		/// left and shifts the column right by Width_QuickSetSmall.
		/// </summary>
		private TpsQuickFormModes _mode;
		/// <summary>
		/// _motorBlinkOnOff and _padlockBlinkOnOff pick which of two images the next blink tick
		/// shows, and each tick flips them.
		/// </summary>
		private Timer _motorBlinkTimer;
		private bool _motorBlinkOnOff;
		private Timer _padlockBlinkTimer;
		private bool _padlockBlinkOnOff = true;
		private Timer _lockStateTimer;

		/// <summary>
		/// All three start as Unknown until the constructor reads the controller. Every refresh in
		/// UpdateButtonStates is derived only from these fields plus IsKeyMaster.
		/// </summary>
		private OPMode			_opMode = OPMode.Unknown;
		private OPMode			_opModePrevious = OPMode.Unknown;
		private LockState		_lockState = LockState.Unknown;
		private MotorState		_motorState = MotorState.Unknown;

		#region Constructor

		/// <summary>
		/// Public constructor.
		/// </summary>
		/// <param name="dclController">Dcl controller object.</param>
		/// <param name="mode">Mode</param>
		/// <param name="qBarInfo">Info from the UI.</param>
		public TpsKeyLessModeSwitchForm(Controller dclController, TpsQuickFormModes mode, TpsQuickBarInfo qBarInfo) : base(mode, qBarInfo) {
			// The timers are created before anything else because the first UpdateButtonStates
			// enables or disables the blink timers, and that would fail on null timers.
			try {
				_padlockBlinkTimer = new Timer();
				_padlockBlinkTimer.Interval = 500;
				_padlockBlinkTimer.Enabled = false;
				_padlockBlinkTimer.Tick += new EventHandler(OnPadlockBlinkTimerTick);

				_motorBlinkTimer = new Timer();
				_motorBlinkTimer.Interval = 1000;
				_motorBlinkTimer.Enabled = false;
				_motorBlinkTimer.Tick += new EventHandler(OnMotorBlinkTimerTick);

				_lockStateTimer = new Timer();
				_lockStateTimer.Interval = 1000;
				_lockStateTimer.Enabled = false;
				_lockStateTimer.Tick += new EventHandler(OnLockStateTimerTick);

				_mode = TpsQuickFormModes.Small;
				this.CmdHalfOrDoubleVisible = false;
				_tpsRM = new TpsResourceManager();
				_dclController = dclController;

				// This is computed before CreateControls and LayoutControls because the layout
				// branches on IsKeyMaster.
				IsKeyMaster = _dclController != null && _dclController.CheckUASRights("UAS_KL_MODE_SELECTOR") != null;
				InitializeComponent();
				SetSize(TpsQuickFormModes.Small);
				CreateControls();

				// All three states are read before the first layout, because the lock button
				// position for a key master depends on _lockState.
				UpdateOPMode();
				UpdateLockState();
				UpdateMotorsState();
				LayoutControls();

				// UpdateButtonStates ends with another LayoutControls, so positions also follow
				// the images and states it sets.
				UpdateButtonStates();

				// The controller events are subscribed only after the controls exist, since both
				// handlers update the buttons.
				_dclController.StateChange += new Controller.StateChangeHandler(OnStateChange);
				_dclController.OperatingModeChange += new Controller.OperatingModeChangeHandler(OnOperatingModeChange);

				// Polling starts last; from here each tick re-reads the lock state once a second.
				EnableLockStatePollingTimer(true);
			} catch (GeneralException ex){
				ExceptionHelp.ReThrowException(this, "TpsKeyLessModeSwitchForm", ex);
			} catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "TpsKeyLessModeSwitchForm", ex);
			}
		}

		#endregion

		/// <summary>
		/// In Large mode the left caption holds the PIN prompt above the pad; in Small mode it is
		/// cleared because the left area is not shown.
		/// </summary>
		private void SetHeadingText() {
			if (_mode == TpsQuickFormModes.Small) {
				RightCaption = _tpsRM.GetString("QUICKSE_TXT_KLMODESWITCH");
				LeftCaption = null;
			}
			else {
				RightCaption = _tpsRM.GetString("QUICKSE_TXT_KLMODESWITCH");
				LeftCaption = _tpsRM.GetString("QUICKSE_TXT_KLMODESWITCH_ENTER_PIN");
			}
		}

		#region protected and private methods

		/// <summary>
		/// Override the Dispose function to perform any needed cleanup.
		/// </summary>
		/// <param name="disposing">Indication of disposal.</param>
		protected override void Dispose(bool disposing) {
			// The IsDisposed guard keeps a second Dispose call from disposing the controls or
			// removing the handlers twice.
			try {
				if (!this.IsDisposed) {
					if (disposing) {
						DclConsole.WriteLine("[TpsKeyLessModeSwitchForm]::Dispose !!!");

						// The timers are disposed before the buttons so no Tick handler runs
						// against an already disposed button.
						if (_lockStateTimer != null) {
							_lockStateTimer.Dispose();
						}
						_lockStateTimer = null;

						if (_motorBlinkTimer != null) {
							_motorBlinkTimer.Dispose();
						}
						_motorBlinkTimer = null;

						if (_padlockBlinkTimer != null) {
							_padlockBlinkTimer.Dispose();
						}
						_padlockBlinkTimer = null;

						if (_cmdAutoMode != null) {
							_cmdAutoMode.Dispose();
						}
						_cmdAutoMode = null;

						if (_cmdManualMode != null) {
							_cmdManualMode.Dispose();
						}
						_cmdManualMode = null;

						if (_cmdManualModeFS != null) {
							_cmdManualModeFS.Dispose();
						}
						_cmdManualModeFS = null;

						if (_cmdMotorsOnOff != null) {
							_cmdMotorsOnOff.Dispose();
						}
						_cmdMotorsOnOff = null;

						if (_cmdLockUnLock != null) {
							_cmdLockUnLock.Dispose();
						}
						_cmdLockUnLock = null;

						if (_chkBoxPermanentLock != null) {
							_chkBoxPermanentLock.Dispose();
						}
						_chkBoxPermanentLock = null;

						if (_txtPermanentLock != null) {
							_txtPermanentLock.Dispose();
						}
						_txtPermanentLock = null;

						if (_numPad != null){
							_numPad.Dispose();
						}
						_numPad = null;

						if (_txtPINCode != null) {
							_txtPINCode.Dispose();
						}
						_txtPINCode = null;
					}

					// Removing a newly created delegate works because delegate equality compares
					// the target and the method. This runs whether or not disposing is true.
					_dclController.StateChange -= new Controller.StateChangeHandler(OnStateChange);
					_dclController.OperatingModeChange -= new Controller.OperatingModeChangeHandler(OnOperatingModeChange);

					base.Dispose(disposing);
				}
			}
			catch (GeneralException ex) {
				ExceptionHelp.ReThrowException(this, "Dispose", ex);
			}
			catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}

		/// <summary>
		/// Called when the QuickSet need to be updated
		/// </summary>
		/// <param name="pe">The occurred PaintEvent object.</param>
		protected override void OnPaint(PaintEventArgs pe) {
			// The frames are drawn on the form surface rather than inside the buttons, so each
			// paint redraws them. The active mode and motors-on get BorderColor, and the others
			// are painted in the back color to hide an old frame.
			try {
				bool drawAuto		= (_opMode == OPMode.Automatic);
				bool drawManual		= (_opMode == OPMode.Manual);
				bool drawManualFS	= (_opMode == OPMode.ManualFS);
				bool drawMotorsOn	= (_motorState == MotorState.On);

				DrawFrame(drawAuto, _cmdAutoMode);
				DrawFrame(drawManual, _cmdManualMode);
				DrawFrame(drawManualFS, _cmdManualModeFS);
				DrawFrame(drawMotorsOn, _cmdMotorsOnOff);

				// This draws a vertical separator at the left edge of the panel column: x is 0 in
				// Small mode and Width_QuickSetSmall in Large mode.
				int startX = (_mode == TpsQuickFormModes.Small) ? 0 : Width_QuickSetSmall;
				Point		startBottom = new Point(startX, this.Bottom);
				Point		startTop = new Point(startX, this.Top);
				Color		colorFrame = BorderColor;
				int			widthFrame = BorderWidth;
				bool		createOpaque = false;				
				DrawLine(colorFrame, widthFrame, createOpaque, startBottom, startTop);
							
				// This draws a horizontal separator 10 px above the motors button across the
				// column width.
				int	y = _cmdMotorsOnOff.Top - 10;
				Point leftPoint = new Point(startX, y);
				Point rightPoint = new Point(startX + Width_Col, y);

				Color		color = BorderColor;
				int			width = BorderWidth;
				bool		opaque = false;
				DrawLine(color, width, opaque, leftPoint, rightPoint);
				base.OnPaint(pe);
			}
			catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "OnPaint", ex);
			}
		}

		/// <summary>
		/// Place the controls in their correct positions
		/// </summary>
		private void LayoutControls() {
			try {
				int startX = (_mode == TpsQuickFormModes.Small) ? 0 : Width_QuickSetSmall; //x start pos for small or large mode

				// The three mode buttons sit in 83-pixel slots, each centered in its slot. With
				// startX 0 and a 63-pixel button, they land at x 10, 93 and 176.
				int buttonWidth = 83;
				int centerPositionX = startX + Width_Col / 2;

				int yPos = this.TopBorderOffset+10; //+10 for frame
				_cmdAutoMode.Location = new Point(startX+(buttonWidth-_cmdAutoMode.Width)/2, yPos);
				_cmdManualMode.Location = new Point(startX + buttonWidth + (buttonWidth - _cmdManualMode.Width) / 2, yPos);
				_cmdManualModeFS.Location = new Point(startX + 2 * buttonWidth + (buttonWidth - _cmdManualModeFS.Width) / 2, yPos);

				// The motors button is anchored to the bottom edge and centered horizontally in
				// the column.
				yPos = this.Height - (BottomBorderOffset+5 + _cmdMotorsOnOff.Height); // +5 for size of frame
				_cmdMotorsOnOff.Location = new Point(centerPositionX - (_cmdMotorsOnOff.Width / 2), yPos);

				if(IsKeyMaster == false) {
					yPos = _cmdMotorsOnOff.Top - 20 - _cmdLockUnLock.Height;
					_cmdLockUnLock.Location = new Point(startX + Width_Col - _cmdLockUnLock.Width - RightBorderOffset, yPos);
				}
				else {
					// For a key master the lock button moves up to clear the checkbox row, except
					// in Locked and PermanentLock. PendingPermanentLock and Unknown also take the
					// raised position.
					yPos = (_lockState == LockState.PermanentLock || _lockState == LockState.Locked)? _cmdMotorsOnOff.Top - 20 - _cmdLockUnLock.Height: _cmdMotorsOnOff.Top - 30 - _cmdLockUnLock.Height - _chkBoxPermanentLock.Height;
					_cmdLockUnLock.Location = new Point(startX + Width_Col - _cmdLockUnLock.Width - RightBorderOffset, yPos);
					
					// The checkbox and the permanent-lock text share one spot; UpdateButtonStates
					// makes at most one of them visible in every lock state.
					yPos = _cmdMotorsOnOff.Top - 20 - _chkBoxPermanentLock.Height;
					_chkBoxPermanentLock.Location = new Point(startX + 10, yPos);
					_txtPermanentLock.Location = new Point(startX + 10, yPos);
				}

				// The PIN box and pad are centered in the left area of width Width_QuickSetSmall,
				// and the left caption is aligned with the PIN box.
				if (_mode == TpsQuickFormModes.Large) {
					_txtPINCode.Width = _numPad.Width;
					_txtPINCode.Location = new Point((Width_QuickSetSmall / 2 - (_numPad.Width / 2)), 2 * TopBorderOffset);
					_txtPINCode.Visible = true;
					_lblLeftCaption.Left = _txtPINCode.Left;
				}
				else {
					_txtPINCode.Visible = false;
				}

                if (_mode == TpsQuickFormModes.Large)
                {
                    // The pad starts 1.5 PIN-box heights below the box's top. With TopBorderOffset
                    // 20 and a 20-pixel box, the box is at y 40 and the pad at y 70.
                    _numPad.Location = new Point((Width_QuickSetSmall / 2 - (_numPad.Width / 2)), 2 * TopBorderOffset + (int)(_txtPINCode.Height * 1.5));
                    _numPad.Visible = true;
                }
				else
					_numPad.Visible = false;

				// The caption follows the mode just set, and Invalidate makes OnPaint redraw the
				// frames and separators at the new positions.
				SetHeadingText();
				// Refresh
				this.Invalidate();
			}
			catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "LayoutControls", ex);
			}
		}

		/// <summary>
		/// Create some usefull controls and set its properties
		/// </summary>
		private void CreateControls() {
			// Every mode and motors button starts crossed out; UpdateButtonStates later clears the
			// cross only on the active mode.
			try {
				_cmdAutoMode = new TpsCtrlPicButtonEx();
				_cmdAutoMode.UpImage = _tpsRM.GetImage("TpsQuickSetAutomaticMode.png");
				_cmdAutoMode.DownImage = null;
				_cmdAutoMode.Click += new EventHandler(OnAutomaticModeChangeRequest);				
				_cmdAutoMode.CrossDisabled = true;
				this.Controls.Add(_cmdAutoMode);

				_cmdManualMode = new TpsCtrlPicButtonEx();
				_cmdManualMode.UpImage = _tpsRM.GetImage("TpsQuickSetManualMode.png");
				_cmdManualMode.DownImage = null;
				_cmdManualMode.Click += new EventHandler(OnManualModeChangeRequest);					
				_cmdManualMode.CrossDisabled = true;
				this.Controls.Add(_cmdManualMode);

				_cmdManualModeFS = new TpsCtrlPicButtonEx();
				_cmdManualModeFS.UpImage = _tpsRM.GetImage("TpsQuickSetManualModeFS.png");
				_cmdManualModeFS.DownImage = null;
				_cmdManualModeFS.Click += new EventHandler(OnManualModeFSChangeRequest);
				_cmdManualModeFS.CrossDisabled = true;
				// The full-speed manual button is visible only when the controller reports this
				// option. It is still created so that the layout and refresh code can always use
				// it.
				_cmdManualModeFS.Visible = this._dclController.IsOptionPresent("KLMODESWITCH");
				this.Controls.Add(_cmdManualModeFS);

				// The image set here is temporary; UpdateButtonStates replaces it according to the
				// lock state.
				_cmdLockUnLock = new TpsCtrlPicButtonEx();
				_cmdLockUnLock.UpImage = _tpsRM.GetImage("TpsQuickSetOPModeLocked.png");
				_cmdLockUnLock.DownImage = null;
				_cmdLockUnLock.Click += new EventHandler(OnLockUnLockRequest);
				this.Controls.Add(_cmdLockUnLock);

				_chkBoxPermanentLock = new DRAVEVIO.Robotics.Tps.Windows.Forms.CheckBox();
				_chkBoxPermanentLock.Text = _tpsRM.GetString("QUICKSE_TXT_REQUEST_PERMANENT_LOCK");
				_chkBoxPermanentLock.Size = new Size(Width_Col - 20, 20);
				_chkBoxPermanentLock.Click += new EventHandler(OnPermanentLockChecked);
				this.Controls.Add(_chkBoxPermanentLock);

				_txtPermanentLock = new DRAVEVIO.Robotics.Tps.Windows.Forms.TextBox(); 
				_txtPermanentLock.Text = _tpsRM.GetString("QUICKSE_TXT_PERMANENT_LOCK");
				_txtPermanentLock.Size = new Size((Width_Col - 20) - _cmdLockUnLock.Width, 20);
				_txtPermanentLock.Enabled = true;
				this.Controls.Add(_txtPermanentLock);

				_cmdMotorsOnOff = new TpsCtrlPicButtonEx();
				_cmdMotorsOnOff.UpImage = _tpsRM.GetImage("TpsQuickSetMotors.png");
				_cmdMotorsOnOff.DownImage = null;
				_cmdMotorsOnOff.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Custom;
				_cmdMotorsOnOff.Click += new EventHandler(OnMotorsOnOffChangeRequest);				
				_cmdMotorsOnOff.CrossDisabled = true;
				this.Controls.Add(_cmdMotorsOnOff);

				_txtPINCode = new System.Windows.Forms.TextBox();
				_txtPINCode.Text = "";
				_txtPINCode.Enabled = true;
				_txtPINCode.Visible = true;
				this.Controls.Add(_txtPINCode);

				// Target ties the pad to _txtPINCode, so the typed digits land in that box.
				// NumPad_Closed reads them back through Target.Text.
				_numPad = new TpsCtrlNumPadWrapper();
				_numPad.BringToFront();
				_numPad.Visible = true;
				_numPad.Enabled = true;
				_numPad.EnablePoint = false;
				_numPad.EnableSign = false;
				_numPad.Target = _txtPINCode;
				_numPad.Closed += new EventHandler(NumPad_Closed);
				this.Controls.Add(_numPad);
			}
			catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "CreateControls", ex);
			}
		}

		/// <summary>
		/// Send request to UAS to retreive current operatingMode
		/// </summary>
		private void UpdateOPMode() {
			// Each Update method does one synchronous read and stores the result through its Map
			// method. None of them refreshes the UI, so callers must follow with
			// UpdateButtonStates.
			Controller.OperatingModeType mode = _dclController.OperatingMode;
			MapOPMode(mode);
		}

		/// <summary>
		/// Send request to UAS to retreive current lockState
		/// </summary>
		private void UpdateLockState() {
			Controller.OperatingModeLockStateType state = _dclController.OperatingModeLockState;
			MapOPModeLockState(state);
		}

		/// <summary>
		/// Send request to UAS to retreive current state
		/// </summary>
		private void UpdateMotorsState() {
			Controller.StateType state = _dclController.State;
			MapMotorsState(state);
		}

		/// <summary>
		/// A negative result is reported through ShowMessage, and zero or a positive result is
		/// silent. The padlock catches up when the polling timer sees the new lock state.
		/// </summary>
		private void LockOPMode(uint pinCode, bool permanently) {
			try {
				if (_dclController != null) {
					int result = _dclController.LockOperationModeEx(pinCode, permanently);

					if (result < 0) {
						this.ShowMessage(result);
					}
				}
			} catch (GeneralException e) {
				ExceptionHelp.ReThrowException(this, "LockOPMode", e);
			} catch (Exception e) {
				ExceptionHelp.GenerateException(this, "LockOPMode", e);
			}
		}

		/// <summary>
		/// The key-master path in OnLockUnLockRequest calls this with PIN 0; other callers pass the
		/// PIN typed on the pad.
		/// </summary>
		private void UnLockOPMode(uint pinCode) {
			try {
				if (_dclController != null) {
					int result = _dclController.UnLockOperationMode(pinCode);

					if (result < 0) {
						this.ShowMessage(result);
					}
				}
			} catch (GeneralException e) {
				ExceptionHelp.ReThrowException(this, "UnLockOPMode", e);
			} catch (Exception e) {
				ExceptionHelp.GenerateException(this, "UnLockOPMode", e);
			}
		}

		/// <summary>
		/// Any unmatched value becomes Unknown, which disables the lock button and the mode buttons
		/// and clears the padlock image.
		/// </summary>
		private void MapOPModeLockState(Controller.OperatingModeLockStateType state) {
			switch (state) {
				case Controller.OperatingModeLockStateType.Locked:
					_lockState = LockState.Locked;
					break;
				case Controller.OperatingModeLockStateType.Unlocked:
					_lockState = LockState.UnLocked;
					break;
				case Controller.OperatingModeLockStateType.Permanent:
					_lockState = LockState.PermanentLock;
					break;
				case Controller.OperatingModeLockStateType.PendingPermanent:
					_lockState = LockState.PendingPermanentLock;
					break;
				default:
					_lockState = LockState.Unknown;
					break;
			}
		}

		/// <summary>
		/// The remote and invalid modes leave both fields untouched, so the buttons keep showing
		/// the last local mode. Each recognized mode saves the prior value in _opModePrevious
		/// first.
		/// </summary>
		private void MapOPMode(Controller.OperatingModeType mode) {
			switch (mode) {
				case Controller.OperatingModeType.Auto:
					_opModePrevious = _opMode;
					_opMode = OPMode.Automatic;
					break;
				case Controller.OperatingModeType.ManFS:
					_opModePrevious = _opMode;
					_opMode = OPMode.ManualFS;
					break;
				case Controller.OperatingModeType.Man:
					_opModePrevious = _opMode;
					_opMode = OPMode.Manual;
					break;
				case Controller.OperatingModeType.Undefined:
					_opModePrevious = _opMode;
					_opMode = OPMode.Unknown;
					break;
				case Controller.OperatingModeType.EditRemote:
				case Controller.OperatingModeType.ExecRemote:
				case Controller.OperatingModeType.Invalid:
				default:
					break;
			}
		}

		/// <summary>
		/// Emergency stop and its reset are grouped with guard stop, so they get the blinking image
		/// and an enabled motors button. SystemFailure maps to Unknown, which disables the button,
		/// while Undefined and other values map to Off, which enables it.
		/// </summary>
		private void MapMotorsState(Controller.StateType state) {
			switch (state) {
				case Controller.StateType.MotorsOn:
					_motorState = MotorState.On;
					break;

				case Controller.StateType.MotorsOff:
					_motorState = MotorState.Off;
					break;

				case Controller.StateType.GuardStop:					
				case Controller.StateType.EmergencyStop:
				case Controller.StateType.EmergencyStopReset:
					_motorState = MotorState.GuardStop;
					break;

				case Controller.StateType.SystemFailure:
					_motorState = MotorState.Unknown;
					break;

				case Controller.StateType.Undefined:
				default:
					_motorState = MotorState.Off;
					break;
			}
		}

		/// <summary>
		/// Only exactly four characters are accepted: "0042" gives 42 and true, "123" gives false,
		/// and "12a4" throws FormatException, which gives false. pinCode stays 0 whenever false is
		/// returned.
		/// </summary>
		private bool ValidateAndConvertPIN(string pinTxt, out uint pinCode) {
			pinCode = 0;
			try {
				if (pinTxt != null && pinTxt.Length == 4) {
					// uint.Parse also takes a leading "+" and surrounding spaces, so "+123" and
					// " 123" pass; a negative value such as "-123" throws OverflowException, which
					// is not caught here.
					pinCode = uint.Parse(pinTxt);
					return true;
				}
			}
			catch (FormatException) {
			}

			return false;
		}

		/// <summary>
		/// Clearing the target text stops an earlier PIN from being resubmitted. _mode is set
		/// before LayoutControls because the layout reads it.
		/// </summary>
		private void ShowNumPad() {
			_numPad.Target.Text = "";
			_mode = TpsQuickFormModes.Large;
			this.SetSize(TpsQuickFormModes.Large);
			this.LayoutControls();
		}

		private void HideNumPad() {
			_mode = TpsQuickFormModes.Small;
			this.SetSize(TpsQuickFormModes.Small);
			this.LayoutControls();
		}

		private void EnableLockStatePollingTimer(bool state) {
			_lockStateTimer.Enabled = state;
		}

		/// <summary>
		/// Enabling resets the phase so the first tick shows the plain motors image after the
		/// guard-stop image set by UpdateButtonStates. Every refresh during a guard stop resets it
		/// again.
		/// </summary>
		private void EnableMotorBlinkTimer(bool state) {
			if (state) {
				_motorBlinkOnOff = true;
			}
			_motorBlinkTimer.Enabled = state;
		}

		/// <summary>
		/// Enabling starts with the gray phase, since UpdateButtonStates has just set the locked
		/// image.
		/// </summary>
		private void EnablePadlockBlinkTimer(bool state) {
			if (state) {
				_padlockBlinkOnOff = false;
			}
			_padlockBlinkTimer.Enabled = state;
		}

		/// <summary>
		/// Mode changes are allowed only when Unlocked or PendingPermanentLock, and only one step
		/// away. From Manual the Auto or ManualFS button is enabled, and from Auto or ManualFS only
		/// the Manual button is enabled. For example, Unlocked in Auto enables the Manual button
		/// alone.
		/// </summary>
		private void UpdateButtonStates() {
			Image		newImagePadlock = _tpsRM.GetImage("TpsQuickSetOPModeLocked.png");
			Image		newImageAuto = _tpsRM.GetImage("TpsQuickSetAutomaticMode.png");
			Image		newImageMan = _tpsRM.GetImage("TpsQuickSetManualMode.png");
			Image		newImageManFS = _tpsRM.GetImage("TpsQuickSetManualModeFS.png");
			Image		newImageMotors = null;
			string		txtMotorGuardStop = null;

			bool		enableLockUnLock = false;
			bool		enableAuto = false;
			bool		enableMan = false;
			bool		enableManFS = false;
			bool		enableMotors = false;
			bool		enablepermanentLockChecked = false;
			bool		showpermanentLockText = false;
			bool		showpermanentLockCheck = false;		

			bool		drawAuto		= (_opMode == OPMode.Automatic);
			bool		drawManual		= (_opMode == OPMode.Manual);
			bool		drawManualFS	= (_opMode == OPMode.ManualFS);
			bool		drawMotorsOn	= (_motorState == MotorState.On);

			switch (_lockState) {
				case LockState.Locked:
					enableLockUnLock = true;
					enableAuto = false;
					enableMan = false;
					enableManFS = false;
					enablepermanentLockChecked = false;
					showpermanentLockText = false;
					showpermanentLockCheck = false;
					newImagePadlock = _tpsRM.GetImage("TpsQuickSetOPModeLocked.png");
					break;

				case LockState.UnLocked:
					enableLockUnLock = true;
					enableAuto = (_opMode == OPMode.Manual);
					enableMan = (_opMode == OPMode.Automatic || _opMode == OPMode.ManualFS);
					enableManFS = (_opMode == OPMode.Manual);
					enablepermanentLockChecked = IsKeyMaster;
					showpermanentLockText = false;
					showpermanentLockCheck = IsKeyMaster;
					newImagePadlock = _tpsRM.GetImage("TpsQuickSetOPModeUnLocked.png");
					break;

				case LockState.PermanentLock:
					enableLockUnLock = true;
					enableAuto = false;
					enableMan = false;
					enableManFS = false;
					enablepermanentLockChecked = false;
					showpermanentLockText = IsKeyMaster;
					showpermanentLockCheck = false;
					newImagePadlock = _tpsRM.GetImage("TpsQuickSetOPModeLocked.png");
					break;

				// While a permanent lock is pending, the lock button is disabled and its padlock
				// blinks, but mode switching still works as when unlocked.
				case LockState.PendingPermanentLock:
					enableLockUnLock = false;
					enableAuto = (_opMode == OPMode.Manual);
					enableMan = (_opMode == OPMode.Automatic || _opMode == OPMode.ManualFS);
					enableManFS = (_opMode == OPMode.Manual);
					enablepermanentLockChecked = false;
					showpermanentLockText = IsKeyMaster;
					showpermanentLockCheck = false;
					newImagePadlock = _tpsRM.GetImage("TpsQuickSetOPModeLocked.png");
					break;

				default:
					enableLockUnLock = false;
					enableAuto = false;
					enableMan = false;
					enableManFS = false;
					enablepermanentLockChecked = false;
					showpermanentLockText = false;
					showpermanentLockCheck = false;
					newImagePadlock = null;
					break;
			}

			// The motors button is enabled only for Off and GuardStop; in both states a click
			// requests MotorsOn.
			switch (_motorState) {
				case MotorState.On:
					enableMotors = false;
					newImageMotors = _tpsRM.GetImage("TpsQuickSetMotors.png");
					txtMotorGuardStop = _tpsRM.GetString("QUICKSE_TXT_MOTORS_ON");
					break;

				case MotorState.Off:
					enableMotors = true;
					newImageMotors = _tpsRM.GetImage("TpsQuickSetMotors.png");
					txtMotorGuardStop = _tpsRM.GetString("QUICKSE_TXT_MOTORS_OFF");
					break;

				case MotorState.GuardStop:
					enableMotors = true;
					newImageMotors = _tpsRM.GetImage("TpsQuickSetMotorsGuardStop.png");
					txtMotorGuardStop = _tpsRM.GetString("QUICKSE_TXT_MOTORS_GUARDSTOP");
					break;

				default:
					enableMotors = false;
					newImageMotors = _tpsRM.GetImage("TpsQuickSetMotors.png");
					txtMotorGuardStop = "";
					break;
			}

			// The cross is drawn over every mode button except the one matching the current mode,
			// whether or not that button is enabled.
			_cmdAutoMode.CrossDisabled = !(_opMode == OPMode.Automatic);
			_cmdManualMode.CrossDisabled = !(_opMode == OPMode.Manual);
			_cmdManualModeFS.CrossDisabled = !(_opMode == OPMode.ManualFS);
			
			_cmdAutoMode.Enabled = enableAuto;
			_cmdManualMode.Enabled = enableMan;
			_cmdManualModeFS.Enabled = enableManFS;

			// The images are set again on every refresh because the blink ticks overwrite UpImage.
			_cmdLockUnLock.UpImage = newImagePadlock;
			_cmdAutoMode.UpImage = newImageAuto;
			_cmdManualMode.UpImage = newImageMan;
			_cmdManualModeFS.UpImage = newImageManFS;

			_cmdLockUnLock.Enabled = enableLockUnLock;
			_chkBoxPermanentLock.Enabled = enablepermanentLockChecked;
			_chkBoxPermanentLock.Visible = showpermanentLockCheck;
			_txtPermanentLock.Visible = showpermanentLockText;
			_cmdMotorsOnOff.Enabled = enableMotors;
			_cmdMotorsOnOff.UpImage = newImageMotors;
			_cmdMotorsOnOff.Text = txtMotorGuardStop;

			// The frames are drawn now for an immediate update, and OnPaint draws them again on
			// each later paint.
			DrawFrame(drawAuto, _cmdAutoMode);
			DrawFrame(drawManual, _cmdManualMode);
			DrawFrame(drawManualFS, _cmdManualModeFS);
			DrawFrame(drawMotorsOn, _cmdMotorsOnOff);

			// The blink timers follow the state: any refresh outside GuardStop or
			// PendingPermanentLock stops the matching timer.
			this.EnableMotorBlinkTimer( (_motorState == MotorState.GuardStop) );
			this.EnablePadlockBlinkTimer( (_lockState == LockState.PendingPermanentLock) );

			this.LayoutControls();
		}

		/// <summary>
		/// The inactive case paints in the back color so a frame left from an earlier mode is
		/// erased.
		/// </summary>
		private void DrawFrame(bool drawFrame, TpsCtrlPicButtonEx button ) {
			DrawFrame(button, drawFrame? BorderColor: this.BackColor);
		}

		/// <summary>
		/// This draws a closed 2-pixel rectangle 3 px outside the button, with the fifth point
		/// closing the path. A 63x50 button at (10,30) gets corners (7,27) and (76,83).
		/// </summary>
		private void DrawFrame(TpsCtrlPicButtonEx button, Color color ) {
			try {
				Point topLeft = new Point(button.Left - 3, button.Top - 3);
				Point topRight = new Point(button.Right + 3, button.Top - 3);
				Point bottomRight = new Point(button.Right + 3, button.Bottom + 3);
				Point bottomLeft = new Point(button.Left - 3, button.Bottom + 3);

				DrawLine(color, 2, false, topLeft, topRight, bottomRight, bottomLeft, topLeft);
			}
			catch (Exception e) {
				ExceptionHelp.GenerateException(this, "DrawFrame", e);
			}
		}

		/// <summary>
		/// The code is tested on its low 16 bits, and one value selects the faulty-PIN text.
		/// Otherwise a non-positive code whose low 16 bits lie in 0xf000–0xffff gets the generic
		/// text; for example, -1 masks to 0xffff. Any other code shows nothing.
		/// </summary>
		private void ShowMessage(int code) {
			string	strMessage = null;

			if ((code & 0xffff) == 43795) {
				strMessage = _tpsRM.GetString("QUICKSE_TXT_FAULTY_PIN_CODE");
			}
			else if (code <= 0 && (code & 0xffff) >= 0xf000 && (code & 0xffff) <= 0xffff) {
				strMessage = string.Format(_tpsRM.GetString("VIEW_TXT_UNKNOWN_ERROR_CODE"), code);
			}

			if (strMessage != null) {
				GTPUMessageBox.Show(null, null, strMessage, _tpsRM.GetString("COMMON_TXT_WARNING"), System.Windows.Forms.MessageBoxIcon.Warning, System.Windows.Forms.MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// InitializeComponent
		/// </summary>
		private void InitializeComponent() {
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// callback for onstatechange event
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="state"></param>
		private void OnStateChange(object sender, Controller.StateTypeArgs state) {
			// Invoke runs OnStateChangeUI on the UI thread and blocks the caller until it returns.
			// The arguments travel through the EventHandler signature and are cast back there.
			EventHandler d = new EventHandler(OnStateChangeUI);
			base.Invoke(d, new object[] { sender, state });
		}

		private void OnStateChangeUI(object sender, EventArgs data) {
			try {
				Controller.StateTypeArgs arg = (Controller.StateTypeArgs)data;

				MapMotorsState(arg.State);
				UpdateButtonStates();
			}
			catch (GeneralException e) {
				ExceptionHelp.HandleException(this, "OnStateChangeUI", e);
			}
			catch (Exception e) {
				ExceptionHelp.HandleException(this, "OnStateChangeUI", e);
			}
		}

		/// <summary>
		/// The buttons are rebuilt only when the polled lock state actually changed. An exception
		/// stops polling for good, because nothing here re-enables the timer.
		/// </summary>
		private void OnLockStateTimerTick(object sender, EventArgs e) {
			try {
				LockState oldLockState = _lockState;

				UpdateLockState();

				if (oldLockState != _lockState) {
					UpdateButtonStates();
				}
			}
			catch(Exception ex) {
				EnableLockStatePollingTimer(false);
				ExceptionHelp.HandleException(this, "OnLockStateTimerTick", ex);
			}
		}

		/// <summary>
		/// In GuardStop the image alternates between plain and guard-stop. In any other state img
		/// stays null, and UpdateButtonStates stops this timer for those states.
		/// </summary>
		private void OnMotorBlinkTimerTick(object sender, EventArgs e) {
			try {
				Image img = null;

				switch (_motorState) {
					case MotorState.GuardStop:
						if (_motorBlinkOnOff) {
							img = _tpsRM.GetImage("TpsQuickSetMotors.png");
						}
						else {
							img = _tpsRM.GetImage("TpsQuickSetMotorsGuardStop.png");
						}
						_motorBlinkOnOff = !_motorBlinkOnOff;
						break;

					default:
						break;
				}

				_cmdMotorsOnOff.UpImage = img;
			} catch (Exception ex) {
				EnableMotorBlinkTimer(false);
				ExceptionHelp.HandleException(this, "OnMotorBlinkTimerTick", ex);
			}
		}

		/// <summary>
		/// This alternates between the locked and gray padlock on each 500 ms tick, which gives one
		/// full blink per second.
		/// </summary>
		private void OnPadlockBlinkTimerTick(object sender, EventArgs e) {
			try {
				Image img;

				if (_padlockBlinkOnOff) {
					img = _tpsRM.GetImage("TpsQuickSetOPModeLocked.png");
				}
				else {
					img = _tpsRM.GetImage("TpsQuickSetOPModeLockedGray.png");
				}
				_padlockBlinkOnOff = !_padlockBlinkOnOff;

				_cmdLockUnLock.UpImage = img;
			}
			catch (Exception ex) {
				EnablePadlockBlinkTimer(false);
				ExceptionHelp.HandleException(this, "OnPadlockBlinkTimerTick", ex);
			}
		}

		/// <summary>
		/// Only OK proceeds. An invalid PIN shows a warning and returns before HideNumPad, so the
		/// pad stays open for another try, while any other result just hides the pad.
		/// </summary>
		private void NumPad_Closed(object sender, EventArgs e) {
			try {
				if (_numPad.DialogResult == DialogResult.OK) {
					uint pinCode;
					if (!this.ValidateAndConvertPIN(_numPad.Target.Text, out pinCode)) {
						GTPUMessageBox.Show(this, null, _tpsRM.GetString("QUICKSE_TXT_FAULTY_PIN_CODE"), _tpsRM.GetString("COMMON_TXT_WARNING"), MessageBoxIcon.Warning, MessageBoxButtons.OK);
						return;
					}

					if (_lockAction == LockAction.Lock) {
						// A permanent lock is requested only when the box is checked and the user
						// holds the key-master right.
						LockOPMode(pinCode, (_chkBoxPermanentLock.Checked && _isKeyMaster) );
					}
					else if (_lockAction == LockAction.Unlock) {
						UnLockOPMode(pinCode);
					}
				}
				HideNumPad();
			}
			catch (Exception ex) {
				ExceptionHelp.HandleException(this, "NumPad_Closed", ex);
			}
		}

		/// <summary>
		/// The mode buttons only send the request; the display changes when the controller raises
		/// OperatingModeChange.
		/// </summary>
		private void OnAutomaticModeChangeRequest(object sender, EventArgs e) {
			try {
				if (_dclController != null) {
					int result = _dclController.SetOperationMode(Controller.OperatingModeType.Auto);

					if (result < 0) {
						this.ShowMessage(result);
					}
				}
			} catch (GeneralException ex) {
				ExceptionHelp.ReThrowException(this, "OnAutomaticModeChangeRequest", ex);
			} catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "OnAutomaticModeChangeRequest", ex);
			}
		}

		private void OnManualModeChangeRequest(object sender, EventArgs e){
			try {
				if (_dclController != null) {
					int result = _dclController.SetOperationMode(Controller.OperatingModeType.Man);

					if (result < 0) {
						this.ShowMessage(result);
					}
				}
			} catch (GeneralException ex) {
				ExceptionHelp.ReThrowException(this, "OnManualModeChangeRequest", ex);
			} catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "OnManualModeChangeRequest", ex);
			}
		}

		private void OnManualModeFSChangeRequest(object sender, EventArgs e){
			try {
				if (_dclController != null) {
					int result = _dclController.SetOperationMode(Controller.OperatingModeType.ManFS);

					if (result < 0) {
						this.ShowMessage(result);
					}
				}
			} catch (GeneralException ex) {
				ExceptionHelp.ReThrowException(this, "OnManualModeFSChangeRequest", ex);
			} catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "OnManualModeFSChangeRequest", ex);
			}
		}
        
		/// <summary>
		/// An Unknown motor state sends nothing, so result stays 0 and no message appears.
		/// </summary>
		private void OnMotorsOnOffChangeRequest(object sender, EventArgs e){
			try {
				if (_dclController != null) {
					int result = 0;
					switch (_motorState) {
						case MotorState.On:
							result = _dclController.SetControllerStateKeyLess(Controller.StateType.MotorsOff);
							break;
						case MotorState.GuardStop:
							result = _dclController.SetControllerStateKeyLess(Controller.StateType.MotorsOn);
							break;
						case MotorState.Off:
							result = _dclController.SetControllerStateKeyLess(Controller.StateType.MotorsOn);
							break;
					}

					if (result < 0) {
						this.ShowMessage(result);
					}
				}
			} catch (GeneralException ex) {
				ExceptionHelp.ReThrowException(this, "OnMotorsOnOffChangeRequest", ex);
			} catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "OnMotorsOnOffChangeRequest", ex);
			}
		}

		/// <summary>
		/// Unlocked opens the pad to lock. Locked or PermanentLock needs a PIN unless the user is
		/// key master, in which case it unlocks at once and clears the checkbox.
		/// PendingPermanentLock and Unknown do nothing.
		/// </summary>
		private void OnLockUnLockRequest(object sender, EventArgs e) {
			try {
				//If Operation Mode is in Unlock state.
				if (_lockState == LockState.UnLocked) {
					_lockAction = LockAction.Lock;
					ShowNumPad();
				}
				else if (_lockState == LockState.Locked || _lockState == LockState.PermanentLock) {
					if (_isKeyMaster == false) {
						_lockAction = LockAction.Unlock;
						ShowNumPad();
					}
					else
					{
						_chkBoxPermanentLock.Checked = false;
						UnLockOPMode(0);	// Pincode is "0"
					}
				}
			}
			catch (GeneralException ex) {
				ExceptionHelp.ReThrowException(this, "OnLockRequest", ex);
			}
			catch (Exception ex) {
				ExceptionHelp.GenerateException(this, "OnLockRequest", ex);
			}
		}

		/// <summary>
		/// Checking the box while Unlocked opens the pad for a lock request, and unchecking does
		/// nothing. The box is read again when the pad closes to decide whether the lock is
		/// permanent.
		/// </summary>
		private void OnPermanentLockChecked(object sender, EventArgs e) {
			try
			{
				if (_lockState == LockState.UnLocked && _chkBoxPermanentLock.Checked) {
					_lockAction = LockAction.Lock;
					ShowNumPad();
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "OnPermanentLockChecked", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "OnPermanentLockChecked", ex);
			}
		}	
	
		void OnOperatingModeChange(object sender, Controller.OperatingModeTypeArgs mode) {
			try {
				EventHandler d = new EventHandler(OnOperatingModeChangeUI);
				base.Invoke(d, new object[] { sender, mode });
			}
			catch (Exception e) {
				ExceptionHelp.GenerateException(this, "OnOperatingModeChange", e);
			}
		}

		/// <summary>
		/// The lock state is re-read together with the mode, so this refresh does not wait for the
		/// next poll.
		/// </summary>
		void OnOperatingModeChangeUI(object sender, EventArgs data) {
			try {
				Controller.OperatingModeTypeArgs arg = (Controller.OperatingModeTypeArgs)data;
				
				MapOPMode(arg.OperatingMode);
				UpdateLockState();
				UpdateButtonStates();
			}
			catch (Exception e) {
				ExceptionHelp.GenerateException(this, "OnOperatingModeChangeUI", e);
			}
		}
		#endregion
	}
}
