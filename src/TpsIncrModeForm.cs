/*
 * Shows and edits the jog increment settings of the active mechanical unit on a quick-set panel.
 * Five picture buttons set the increment mode (none, small, medium, large, user) on the shared
 * Jogging object, and a line drawn from the chosen button to the quick bar marks which one is
 * active. In Large mode a list shows the step sizes of that mode: angles are kept as radian
 * strings and shown in degrees or radians as the combo box selects, and linear steps are shown in
 * millimetres. In user mode a row can be tapped to open a numpad, whose Closed handler writes the
 * new step to the mechanical unit and reloads the list. Controller events are marshalled to the UI
 * thread with Invoke and refresh the line and the list.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Globalization;

	using DRAVEVIO.Robotics.Dcl;
	using DRAVEVIO.Robotics.Dcl.Cfg;
    using DRAVEVIO.Robotics.Dcl.Motion;

	using DRAVEVIO.Robotics.Controllers;
	using DRAVEVIO.Robotics.Controllers.MotionDomain;

	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Tps.Settings;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;

	using ListView = DRAVEVIO.Robotics.Tps.Windows.Forms.ListView;
	using ListViewItem = DRAVEVIO.Robotics.Tps.Windows.Forms.ListViewItem;
	using GroupBox = DRAVEVIO.Robotics.Tps.Windows.Forms.GroupBox;
	using Label = System.Windows.Forms.Label;
	using TextBox = System.Windows.Forms.TextBox;
	using ComboBox = System.Windows.Forms.ComboBox;

	internal class TpsIncrModeForm : TpsQuickSetBase
	{
		/// <summary>
		/// Display unit for angular steps; the values follow the combo box item order, where index
		/// 0 is degrees and index 1 is radians.
		/// </summary>
		public enum AngleUnit 
		{
			Degrees = 0,
			Radians = 1
		};
		/// <summary>
		/// Upper limit shown for the axis step, held in radians and formatted by FormatAngle: in
		/// degrees 0.0025 × 57.29578 gives 0.14324, shown with N4 as "0.1432".
		/// </summary>
		private const string _axisAngleUnitMaxValue = "0.0025";
		/// <summary>
		/// Upper limit shown for the reorient step, in radians: in degrees 0.009 × 57.29578 gives
		/// 0.51566, shown with N3 as "0.516".
		/// </summary>
		private const string _reorientAngleUnitMaxValue = "0.009";
		/// <summary>
		/// These HResult codes are compared with GeneralException.HResult when reading or writing
		/// user step sizes; the not-available code is swallowed on read, and the others choose the
		/// message shown on write.
		/// </summary>
		private const int _hrStepSizeNotAvailable = -1073437691;
		private const int _hrAccessDenied = -1073445867;
		private const int _hrMasterError = -1073445859;
		private const int _hrParamNameInvalid = -1073437689;
		/// <summary>
		/// Unit suffix for angular rows, set to _degreesText or _radianText; InitializeText must
		/// run before the list is first loaded, or the unit column is empty.
		/// </summary>
		private string _angleUnitText = string.Empty;
		private string _radianText = string.Empty;
		private string _degreesText = string.Empty;
		private string _mmText = string.Empty;

		private Cfg _dclCfg;
		/// <summary>
		/// FormatNumber switches to exponent format for any value above this.
		/// </summary>
		private int _largeNr = 9999999;
		/// <summary>
		/// Step strings for the current mode. Angles are invariant-culture radian text and the
		/// linear step is already scaled to millimetres; an empty string means the unit has no such
		/// step and its row is left out.
		/// </summary>
		private string _joint_step = string.Empty;
		private string _reorient_step = string.Empty;
		private string _linear_step = string.Empty;
		private string _extAxisRev_step = string.Empty;
		private string _extAxisPris_step=string.Empty;
		/// <summary>
		/// View level read from the system settings; together with _grantCfgProp it decides whether
		/// a user step may be edited.
		/// </summary>
		private string _uasViewLevel = string.Empty;
		private TpsResourceManager _tpsRM;

		/// <summary>
		/// Button whose connection line was last drawn in BorderColor; it is repainted white when
		/// another button becomes active.
		/// </summary>
		private TpsCtrlPicButtonEx _prevCtrl;
		private Jogging _dclJogging;

		private TpsCtrlPicButtonEx _cmdNoIncr;
		private TpsCtrlPicButtonEx _cmdSmall;
		private TpsCtrlPicButtonEx _cmdMedium;
		private TpsCtrlPicButtonEx _cmdLarge;
		private TpsCtrlPicButtonEx _cmdUserDef;

		private ListView _listView;

		private enum GuiMode
		{
			NormalMode,
			SetNumMode
		}

		/// <summary>
		/// NormalMode shows the full list; SetNumMode shows one row with the numpad, the limits box
		/// and the edit box over it.
		/// </summary>
		private GuiMode _mode;

		private TpsCtrlNumPadWrapper _numpad;
		private TextBox _numpadTextbox;

		/// <summary>
		/// TextBox whose Text setter raises TextChanged itself if the text changed but no
		/// TextChanged passed through OnTextChanged during the base setter.
		/// </summary>
		private class FixedTextBox : TextBox

		{
			/// <summary>
			/// Cleared before each Text assignment and set by OnTextChanged, so the setter can tell
			/// whether the base class already raised the event.
			/// </summary>
			bool TextChangedFired;

			public override string Text 

			{

				get
				{
					return base.Text;
				}

				set
				{
					// The old text is kept so the event is raised only on a real change: setting
					// "5" over "5" raises nothing.
					string originalText=base.Text;

					TextChangedFired = false;

					base.Text = value;

					if ((base.Text != originalText) && !TextChangedFired)

					{

						OnTextChanged(new EventArgs());

					}

				}



			}

			protected override void OnTextChanged(EventArgs e)
			{
				TextChangedFired = true;

				base.OnTextChanged (e);
			}

		}

		private Label _lblMin;
		private Label _lblMax;
		private Label _lblAngleUnitText;


		private Label _userIncrDescrLbl;

		private GroupBox _groupBox;
		private Label _lblMinVal;
		private Label _lblMaxVal;

		/// <summary>
		/// Starts as Degrees to match SelectedIndex 0 set on the combo box.
		/// </summary>
		private AngleUnit _angleUnit = AngleUnit.Degrees; 
		/// <summary>
		/// Invariant number format, so decimals always use a dot whatever the panel language.
		/// </summary>
		private static NumberFormatInfo NFI_US = CultureInfo.InvariantCulture.NumberFormat;

		private ComboBox _cmbAngleUnit;

		/// <summary>
		/// Row being edited in SetNumMode; its Tag ("INCAXIS", "INCLINEAR" or "INCREORIENT") picks
		/// the step kind and limits.
		/// </summary>
		private ListViewItem _active_listitem;
		/// <summary>
		/// Result of the UAS_CFG_WRITE rights check; the code treats null as no write right.
		/// </summary>
		private DRAVEVIO.Robotics.Dcl.Controller.Grant _grantCfgProp;

		public TpsIncrModeForm(Jogging dclJogging, TpsQuickFormModes mode, 
			TpsQuickBarInfo qBarInfo) : base(mode, qBarInfo) 
		{
			try
			{
                // Resources and the Jogging object must be set before the controls are built,
                // since building them reads strings, images and the active unit's name.
                _tpsRM = new TpsResourceManager();

				_dclJogging=dclJogging;
				_dclCfg = new Cfg();

				_createControlsAndAdjustDerived();

				InitializeText();

				Init();

				// No line has been drawn yet, so _prevCtrl is null here and only the active
				// button's line is drawn.
				_DrawLineAndErasePrev(_prevCtrl, _GetActiveButton());

				if (Mode == TpsQuickFormModes.Large)
				{
					_UpdateGui(GuiMode.NormalMode);
				}

				// The controller events are hooked last, after every control exists; Dispose
				// unhooks the same three handlers.
				GetUASInfo();

				_dclJogging.IncrementalModeTypeChanged += new EventHandler(Jogging_IncrementalModeChange);
				_dclJogging.ActiveMechUnitDataChanged += new MechUnitDataEventHandler(Jogging_ActiveMechUnitDataChanged);
				_dclJogging.ActiveMechUnitChanged += new EventHandler(Jogging_ActiveMechUnitChanged);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "TpsIncrModeForm", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsIncrModeForm", ex);
			}
		}

		private void InitializeText()
		{
			try
			{
				_radianText = "(rad)";
				_degreesText = "(deg)";
				_mmText = "(mm)";
				_angleUnitText = _degreesText;
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "InitializeText", ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// The IsDisposed guard makes a second Dispose call do nothing.
				if (!IsDisposed)
				{
					if (disposing)
					{
						DclConsole.WriteLine("[TpsIncrModeForm]::Dispose !!!");

						if (_cmbAngleUnit != null)
						{
							_cmbAngleUnit.SelectedIndexChanged -= new EventHandler(_cmbAngleUnit_SelectedIndexChanged);
							_cmbAngleUnit.Dispose();
							_cmbAngleUnit = null;
						}

						if (_lblAngleUnitText != null)
						{
							_lblAngleUnitText.Dispose();
							_lblAngleUnitText = null;
						}

						if (_listView != null)
						{
							_listView.Dispose();
						}
						_listView = null;

						if (_cmdNoIncr != null)
						{
							_cmdNoIncr.Dispose();
						}
						_cmdNoIncr = null;

						if (_cmdSmall != null)
						{
							_cmdSmall.Dispose();
						}
						_cmdSmall = null;

						if (_cmdMedium != null)
						{
							_cmdMedium.Dispose();
						}
						_cmdMedium = null;

						if (_cmdLarge != null)
						{
							_cmdLarge.Dispose();
						}
						_cmdLarge = null;

						if (_cmdUserDef != null)
						{
							_cmdUserDef.Dispose();
						}
						_cmdUserDef = null;

						if (_dclCfg != null)
						{
							_dclCfg.Dispose();
						}
						_dclCfg = null;

						if (_numpadTextbox != null)
						{
							_numpadTextbox.Dispose();
						}
						_numpadTextbox = null;

						if (_numpad != null)
						{
							_numpad.Dispose();
						}
						_numpad = null;

						if (_userIncrDescrLbl != null)
						{
							_userIncrDescrLbl.Dispose();
						}
						_userIncrDescrLbl = null;

						if (_numpadTextbox != null)
						{
							_numpadTextbox.Dispose();
						}
						_numpadTextbox = null;

						if (_groupBox != null)
						{
							_groupBox.Dispose();
						}
						_groupBox = null;

						// The handlers are removed before _dclJogging is cleared so the controller
						// no longer calls into this disposed form.
						_dclJogging.IncrementalModeTypeChanged -= new EventHandler(Jogging_IncrementalModeChange);
						_dclJogging.ActiveMechUnitDataChanged -= new MechUnitDataEventHandler(Jogging_ActiveMechUnitDataChanged);
						_dclJogging.ActiveMechUnitChanged -= new EventHandler(Jogging_ActiveMechUnitChanged);
						_dclJogging = null;
					}
					base.Dispose(disposing);
				}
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

		/// <summary>
		/// Sets the caption to the active unit's name, reloads the list and rights in NormalMode,
		/// then shows or hides the numpad for the given mode.
		/// </summary>
		private void _UpdateGui(GuiMode mode)
		{
			try
			{
				_mode = mode;
				LeftCaption = _tpsRM.GetString("QUICKSE_TXT_INCMECHUNIT") + _dclJogging.ActiveMechUnit.Name;

				if (mode != GuiMode.SetNumMode)
				{
					_loadListView();
					GetUASInfo();
					// With no write grant and a read-only view level, the hint label is blanked so
					// it does not invite editing.
					if (_grantCfgProp == null && _uasViewLevel.Equals(UASViewLevelTypes.ReadOnly.ToString()))
					{
						_userIncrDescrLbl.Text = string.Empty;
					}
				}

				_UpdateNumpad(mode);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_UpdateGui", ex);
			}
		}

		/// <summary>
		/// Switches the edit controls between the two modes and records the mode in _mode.
		/// </summary>
		private void _UpdateNumpad(GuiMode mode)
		{
			try
			{
				_mode = mode;
				if (mode == GuiMode.SetNumMode)
				{
					_numpadTextbox.Font = _listView.Font;
					// The edit box is sized to the value column and the row height, less 4 pixels
					// of margin.
					_numpadTextbox.Size = new Size(_listView.Columns[1].Width, _active_listitem.Bounds.Height - 4);
					// The box is placed over the last list row. With the single row left by
					// _OnItemClick the list is 60 high, so Y is TopBorderOffset + 68 minus the row
					// height; X skips the first column plus 16 pixels.
					_numpadTextbox.Location = new Point(_listView.Columns[0].Width + 16,
						_listView.Height + TopBorderOffset + 8 - _active_listitem.Bounds.Height);
					_numpad.Target = _numpadTextbox;
					_numpadTextbox.Text = _active_listitem.SubItems[1].Text;
					// Closed is hooked each time edit mode opens and unhooked when it leaves, so
					// one close runs _numpad_Closed once.
					_numpad.Closed += new EventHandler(_numpad_Closed);

					_numpad.Visible = _numpadTextbox.Visible = _groupBox.Visible = true;
					_numpad.BringToFront();
					_groupBox.BringToFront();
					_numpadTextbox.SelectAll();
					_numpadTextbox.BringToFront();
					_numpadTextbox.Focus();
					_listView.Enabled = false;
				}
				else if (_numpad != null)
				{
					// Delegate equality lets this new delegate remove the one added when edit mode
					// opened.
					_numpad.Closed -= new EventHandler(_numpad_Closed);

					_numpad.Visible = _numpadTextbox.Visible = _groupBox.Visible = false;
					_numpad.SendToBack();
					_numpadTextbox.SendToBack();
					_groupBox.SendToBack();

					// The list stays clickable only in user mode, the only mode whose steps can be
					// edited.
					if (_dclJogging.ActiveIncrement == IncrementalModeType.User)
					{
						_listView.Enabled = true;
					}
					else
					{
						_listView.Enabled = false;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_UpdateNumpad", ex);
			}
		}

		/// <summary>
		/// Formats a value for display. Anything within 1e-05 of zero gives "0.0"; above 9999999 it
		/// uses "E" format; otherwise it uses the given format with the invariant culture. Example:
		/// 0.0572958 with "N5" gives "0.05730".
		/// </summary>
		private string FormatNumber(double nr, string format)
		{
			string result = "0.0";
			try
			{
				if (Math.Abs(nr) > 1e-05)
				{
					if (nr > _largeNr)
					{
						result = nr.ToString("E");
					}
					else
					{
						result = nr.ToString(format, NFI_US);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "FormatNumber", ex);
			}
			return result;
		}

		/// <summary>
		/// Turns a radian string into display text in the selected unit; in radians mode the value
		/// is only reformatted, so "0.001" with N5 gives "0.00100".
		/// </summary>
		private string FormatAngle(string radians, string format)
		{
			if (_angleUnit == AngleUnit.Degrees)
			{
				return ToDegrees(radians, format);
			}
			return FormatNumber(Convert.ToDouble(radians, CultureInfo.InvariantCulture), format);
		}

		/// <summary>
		/// Rebuilds the step list for the active increment mode and unit type, then sizes it and
		/// shows the hint and unit controls.
		/// </summary>
		private void _loadListView()
		{
			try
			{
				// Every row is rebuilt from fresh strings, so rows cut down in edit mode come back
				// here.
				_listView.Items.Clear();
				_listView.ShowSelection = false;
				_userIncrDescrLbl.Visible = false;
				_userIncrDescrLbl.SendToBack();
				_lblAngleUnitText.Visible = false;
				_lblAngleUnitText.SendToBack();
				_cmbAngleUnit.Visible = false;
				_cmbAngleUnit.SendToBack();
				// Layout is suspended while rows are added and resumed near the end.
				_listView.SuspendLayout();

				ListViewItem axisItem = new ListViewItem(_tpsRM.GetString("QUICKSE_TXT_INCAXIS"));
				axisItem.ImageIndex = 0;
				// Tags name the step kind for _updateLimits and _numpad_Closed, which read them
				// back as strings.
				axisItem.Tag = "INCAXIS";

				ListViewItem linearItem = new ListViewItem(_tpsRM.GetString("QUICKSE_TXT_INCLINEAR"));
				linearItem.ImageIndex = 1;
				linearItem.Tag = "INCLINEAR";

				ListViewItem reorientItem = new ListViewItem(_tpsRM.GetString("QUICKSE_TXT_INCREORIENT"));
				reorientItem.ImageIndex = 2;
				reorientItem.Tag = "INCREORIENT";

				ListViewItem axisRevItem = new ListViewItem(_tpsRM.GetString("QUICKSE_TXT_INCAXISREV"));
				axisRevItem.ImageIndex = 0;
				axisRevItem.Tag = "INCAXISREV";

				ListViewItem axisPrisItem = new ListViewItem(_tpsRM.GetString("QUICKSE_TXT_INCAXISPRIS"));
				axisPrisItem.ImageIndex = 0;
				axisPrisItem.Tag = "INCAXISPRIS";

				switch (_dclJogging.ActiveIncrement)
				{
					case IncrementalModeType.User:
						// A step the unit does not have stays empty, so its row is left out
						// instead of showing a preset step.
						_joint_step = _linear_step = _reorient_step = _extAxisRev_step = _extAxisPris_step = string.Empty;
						using (MechUnit mechUnit = new MechUnit(_dclJogging.ActiveMechUnit))
						{
							try
							{
								double axisStep = mechUnit.GetUserDefIncStepSize(UserDefIncStepSizeMode.Axis);
								// The axis step is kept in radians with 8 decimals; 0.001 becomes
								// "0.00100000", shown as 0.05730 in degrees.
								_joint_step = axisStep.ToString("N8", CultureInfo.InvariantCulture);
								// In user mode the revolving and prismatic external axis rows show
								// the same step as the axis row.
								_extAxisRev_step = _joint_step;
								_extAxisPris_step = _joint_step;
							}
							catch (GeneralException ex)
							{
								// Any error other than "step size not available" is passed on. The
								// not-available case leaves the string empty.
								if (ex.HResult != _hrStepSizeNotAvailable)
								{
									ExceptionHelp.ReThrowException(this, string.Format("GetUserDefINcStepSize of Axis for mechanical unit {0}", mechUnit.MechUnitInfo.Name), ex);
								}
							}

							// Linear and reorient steps exist only for a TCP robot. For other
							// units those strings stay empty.
							if (mechUnit.MechUnitInfo.Type == MechanicalUnitType.TcpRobot)
							{
								try
								{
									double linearStep = mechUnit.GetUserDefIncStepSize(UserDefIncStepSizeMode.Linear);
									// The linear step is multiplied by 1000 so it matches the (mm)
									// label: 0.0005 becomes "0.50000".
									_linear_step = (linearStep * 1000d).ToString("N5", CultureInfo.InvariantCulture);
								}
								catch (GeneralException ex)
								{
									if (ex.HResult != _hrStepSizeNotAvailable)
									{
										ExceptionHelp.ReThrowException(this, string.Format("GetUserDefINcStepSize of Linear for mechanical unit {0}", mechUnit.MechUnitInfo.Name), ex);
									}
								}

								try
								{
									double reorientStep = mechUnit.GetUserDefIncStepSize(UserDefIncStepSizeMode.Reorient);
									_reorient_step = reorientStep.ToString("N8", CultureInfo.InvariantCulture);
								}
								catch (GeneralException ex)
								{
									if (ex.HResult != _hrStepSizeNotAvailable)
									{
										ExceptionHelp.ReThrowException(this, string.Format("GetUserDefINcStepSize of Reorient for mechanical unit {0}", mechUnit.MechUnitInfo.Name), ex);
									}
								}
							}
						}
						break;

					case IncrementalModeType.None:
						// The preset modes read fixed steps from the Jogging object; the linear
						// step is scaled by 1000 for the (mm) column like the user step.
						_joint_step = _dclJogging.NoneIncrStep.AxisStep.ToString(CultureInfo.InvariantCulture);
						_linear_step = (_dclJogging.NoneIncrStep.LinearStep * 1000f).ToString(CultureInfo.InvariantCulture);
						_reorient_step = _dclJogging.NoneIncrStep.ReorientStep.ToString(CultureInfo.InvariantCulture);
						_extAxisRev_step = _dclJogging.NoneIncrStep.AxisRevStep.ToString(CultureInfo.InvariantCulture);
						_extAxisPris_step = _dclJogging.NoneIncrStep.AxisPrisStep.ToString(CultureInfo.InvariantCulture);
						break;

					case IncrementalModeType.Small:
						_joint_step = _dclJogging.SmallIncrStep.AxisStep.ToString(CultureInfo.InvariantCulture);
						_linear_step = (_dclJogging.SmallIncrStep.LinearStep * 1000f).ToString(CultureInfo.InvariantCulture);
						_reorient_step = _dclJogging.SmallIncrStep.ReorientStep.ToString(CultureInfo.InvariantCulture);
						_extAxisRev_step = _dclJogging.SmallIncrStep.AxisRevStep.ToString(CultureInfo.InvariantCulture);
						_extAxisPris_step = _dclJogging.SmallIncrStep.AxisPrisStep.ToString(CultureInfo.InvariantCulture);
						break;

					case IncrementalModeType.Medium:
						_joint_step = _dclJogging.MediumIncrStep.AxisStep.ToString(CultureInfo.InvariantCulture);
						_linear_step = (_dclJogging.MediumIncrStep.LinearStep * 1000f).ToString(CultureInfo.InvariantCulture);
						_reorient_step = _dclJogging.MediumIncrStep.ReorientStep.ToString(CultureInfo.InvariantCulture);
						_extAxisRev_step = _dclJogging.MediumIncrStep.AxisRevStep.ToString(CultureInfo.InvariantCulture);
						_extAxisPris_step = _dclJogging.MediumIncrStep.AxisPrisStep.ToString(CultureInfo.InvariantCulture);
						break;

					case IncrementalModeType.Large:
						_joint_step = _dclJogging.LargeIncrStep.AxisStep.ToString(CultureInfo.InvariantCulture);
						_linear_step = (_dclJogging.LargeIncrStep.LinearStep * 1000f).ToString(CultureInfo.InvariantCulture);
						_reorient_step = _dclJogging.LargeIncrStep.ReorientStep.ToString(CultureInfo.InvariantCulture);
						_extAxisRev_step = _dclJogging.LargeIncrStep.AxisRevStep.ToString(CultureInfo.InvariantCulture);
						_extAxisPris_step = _dclJogging.LargeIncrStep.AxisPrisStep.ToString(CultureInfo.InvariantCulture);
						break;
				}

				MechUnitInfo activeUnit = _dclJogging.ActiveMechUnit;
				// Robot and SingleAxis units show at most the two external axis rows; any other
				// type, TcpRobot included, shows at most the axis, linear and reorient rows.
				switch (activeUnit.Type)
				{
					case MechanicalUnitType.Robot:
					case MechanicalUnitType.SingleAxis:
						if (_extAxisRev_step != string.Empty)
						{
							axisRevItem.SubItems.Add(FormatAngle(_extAxisRev_step, "N5"));
							axisRevItem.SubItems.Add(_angleUnitText);
							_listView.Items.Add(axisRevItem);
						}
						if (_extAxisPris_step != string.Empty)
						{
							axisPrisItem.SubItems.Add(FormatAngle(_extAxisPris_step, "N5"));
							axisPrisItem.SubItems.Add(_angleUnitText);
							_listView.Items.Add(axisPrisItem);
						}
						break;

					default:
						if (_joint_step != string.Empty)
						{
							axisItem.SubItems.Add(FormatAngle(_joint_step, "N5"));
							axisItem.SubItems.Add(_angleUnitText);
							_listView.Items.Add(axisItem);
						}
						if (_linear_step != string.Empty)
						{
							linearItem.SubItems.Add(_linear_step);
							linearItem.SubItems.Add(_mmText);
							_listView.Items.Add(linearItem);
						}
						if (_reorient_step != string.Empty)
						{
							reorientItem.SubItems.Add(FormatAngle(_reorient_step, "N5"));
							reorientItem.SubItems.Add(_angleUnitText);
							_listView.Items.Add(reorientItem);
						}
						break;
				}

				// Height is 32 pixels per row plus 28 for the header: three rows give 124, none
				// gives 28.
				_listView.Height = _listView.Items.Count * 32 + 28;

				// With no rows the error text takes the hint label's place just under the list.
				if (_listView.Items.Count == 0)
				{
					_userIncrDescrLbl.Text = _tpsRM.GetString("QUICKSE_TXT_INCDESCERR");
					_userIncrDescrLbl.Visible = true;
					_userIncrDescrLbl.Location = new Point(8, TopBorderOffset + 5 + _listView.Height + 8);
					_userIncrDescrLbl.BringToFront();
				}
				else if (_dclJogging.ActiveMechUnit.Type != MechanicalUnitType.SingleAxis)
				{
					// The editing hint and row selection appear only in user mode and only for
					// unit types other than Robot and SingleAxis.
					if (_dclJogging.ActiveMechUnit.Type != MechanicalUnitType.Robot && _dclJogging.ActiveIncrement == IncrementalModeType.User)
					{
						_listView.ShowSelection = true;
						_userIncrDescrLbl.Text = _tpsRM.GetString("QUICKSE_TXT_INCDESC");
						_userIncrDescrLbl.Visible = true;
						_userIncrDescrLbl.Location = new Point(8, TopBorderOffset + 5 + _listView.Height + 8);
						_userIncrDescrLbl.BringToFront();
					}
				}

				_lblAngleUnitText.Visible = true;
				_lblAngleUnitText.BringToFront();
				_cmbAngleUnit.Visible = true;
				_cmbAngleUnit.BringToFront();

				// Only disables here; the list is enabled again in _UpdateNumpad and
				// _OnIncrModeButtonsClick when the mode is User.
				if (_dclJogging.ActiveIncrement != IncrementalModeType.User)
				{
					_listView.Enabled = false;
				}

				_listView.ResumeLayout();
				_listView.Invalidate();
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_loadListView", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_loadListView", ex);
			}
		}

		/// <summary>
		/// Paints the previous button's line white and the current one's in BorderColor, then
		/// redraws the border hole. GetCurrentButton depends on these colours to find the active
		/// button.
		/// </summary>
		private void _DrawLineAndErasePrev(TpsCtrlPicButtonEx ctrlPrev, TpsCtrlPicButtonEx ctrlCur)
		{
			try
			{
				if (ctrlPrev != null)
				{
					ctrlPrev.ConnectionLineColor = Color.White;
					_ConnectButton(ctrlPrev, Color.White);
				}
				if (ctrlCur != null)
				{
					ctrlCur.ConnectionLineColor = BorderColor;
					_ConnectButton(ctrlCur, BorderColor);
				}
				DrawBorderHole();
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_DrawLineAndErasePrev", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_DrawLineAndErasePrev", ex);
			}
		}

		/// <summary>
		/// Draws a four-point line: right from the button to the border, along the border to the
		/// quick bar's Y, then to the form's right edge.
		/// </summary>
		private void _ConnectButton(TpsCtrlPicButtonEx btn, Color color)
		{
			try
			{
				Point start = btn.ConnectionLineConnectPoint;
				Point borderPoint = new Point(Width - RightBorderOffset, start.Y);
				Point barLevelPoint = new Point(borderPoint.X, _tpsQuickBarInfo.QBarConnectY);
				Point end = new Point(Width, barLevelPoint.Y);

				Point[] points = new Point[] { start, borderPoint, barLevelPoint, end };

				btn.ConnectionLineColor = color;
				DrawLine(color, points);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_ConnectButton", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_ConnectButton", ex);
			}
		}

		/// <summary>
		/// Maps the Jogging object's active increment to its button; any value not listed falls
		/// back to the no-increment button.
		/// </summary>
		private TpsCtrlPicButtonEx _GetActiveButton()
		{
			try
			{
				TpsCtrlPicButtonEx button = _cmdNoIncr;
				switch (_dclJogging.ActiveIncrement)
				{
					case IncrementalModeType.Small:
						button = _cmdSmall;
						break;
					case IncrementalModeType.Medium:
						button = _cmdMedium;
						break;
					case IncrementalModeType.Large:
						button = _cmdLarge;
						break;
					case IncrementalModeType.User:
						button = _cmdUserDef;
						break;
				}
				return button;
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_GetActiveButton", ex);
				// The throw keeps the compiler's return-path rule satisfied and passes the
				// exception up if the helper returns.
				throw;
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_GetActiveButton", ex);
				throw;
			}
		}

		private void _createControlsAndAdjustDerived()
		{
			try
			{
				int spacing = 8;
				// Buttons stack downward from here in steps of button height plus 8 pixels; every
				// offset uses the no-increment button's image height.
				int top = TopBorderOffset + 5;

				_cmdNoIncr = new TpsCtrlPicButtonEx();
				_cmdNoIncr.UpImage = _tpsRM.GetImage("TpsQuickSetIncrNo.png");
				int buttonHeight = _cmdNoIncr.UpImage.Height;
				_cmdNoIncr.DownImage = null;
				_cmdNoIncr.Text = _tpsRM.GetString("QUICKSE_TXT_NOINC");
				_cmdNoIncr.Location = new Point((Width_Col - _cmdNoIncr.Width) / 2, top);
				_cmdNoIncr.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Right;
				_cmdNoIncr.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.Right;
				_cmdNoIncr.ConnectionLineWidth = BorderWidth;
				_cmdNoIncr.ConnectionLineColor = BackColor;
				_cmdNoIncr.Click += new EventHandler(_OnIncrModeButtonsClick);
				// Each button's Tag holds its IncrementalModeType, which _OnIncrModeButtonsClick
				// writes to the Jogging object.
				_cmdNoIncr.Tag = IncrementalModeType.None;
				AnchorRightAdd(_cmdNoIncr);
				Controls.Add(_cmdNoIncr);

				_cmdSmall = new TpsCtrlPicButtonEx();
				_cmdSmall.UpImage = _tpsRM.GetImage("TpsQuickSetIncrSmallUp.png");
				_cmdSmall.DownImage = null;
				_cmdSmall.Text = _tpsRM.GetString("QUICKSE_TXT_SMALLINC");
				_cmdSmall.Location = new Point((Width_Col - _cmdSmall.Width) / 2, top + buttonHeight + spacing);
				_cmdSmall.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Right;
				_cmdSmall.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.Right;
				_cmdSmall.ConnectionLineWidth = BorderWidth;
				_cmdSmall.ConnectionLineColor = BackColor;
				_cmdSmall.Click += new EventHandler(_OnIncrModeButtonsClick);
				_cmdSmall.Tag = IncrementalModeType.Small;
				AnchorRightAdd(_cmdSmall);
				Controls.Add(_cmdSmall);

				_cmdMedium = new TpsCtrlPicButtonEx();
				_cmdMedium.UpImage = _tpsRM.GetImage("TpsQuickSetIncrMediumUp.png");
				_cmdMedium.DownImage = null;
				_cmdMedium.Text = _tpsRM.GetString("QUICKSE_TXT_MEDIUMINC");
				_cmdMedium.Location = new Point((Width_Col - _cmdMedium.Width) / 2, top + 2 * buttonHeight + 2 * spacing);
				_cmdMedium.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Right;
				_cmdMedium.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.Right;
				_cmdMedium.ConnectionLineWidth = BorderWidth;
				_cmdMedium.ConnectionLineColor = BackColor;
				_cmdMedium.Click += new EventHandler(_OnIncrModeButtonsClick);
				_cmdMedium.Tag = IncrementalModeType.Medium;
				AnchorRightAdd(_cmdMedium);
				Controls.Add(_cmdMedium);

				_cmdLarge = new TpsCtrlPicButtonEx();
				_cmdLarge.UpImage = _tpsRM.GetImage("TpsQuickSetIncrLargeUp.png");
				_cmdLarge.DownImage = null;
				_cmdLarge.Text = _tpsRM.GetString("QUICKSE_TXT_LARGEINC");
				_cmdLarge.Location = new Point((Width_Col - _cmdLarge.Width) / 2, top + 3 * buttonHeight + 3 * spacing);
				_cmdLarge.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Right;
				_cmdLarge.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.Right;
				_cmdLarge.ConnectionLineWidth = BorderWidth;
				_cmdLarge.ConnectionLineColor = BackColor;
				_cmdLarge.Click += new EventHandler(_OnIncrModeButtonsClick);
				_cmdLarge.Tag = IncrementalModeType.Large;
				AnchorRightAdd(_cmdLarge);
				Controls.Add(_cmdLarge);

				_cmdUserDef = new TpsCtrlPicButtonEx();
				_cmdUserDef.UpImage = _tpsRM.GetImage("TpsQuickSetIncrUserUp.png");
				_cmdUserDef.DownImage = null;
				_cmdUserDef.Text = _tpsRM.GetString("QUICKSE_TXT_USERINC");
				_cmdUserDef.Location = new Point((Width_Col - _cmdUserDef.Width) / 2, top + 4 * buttonHeight + 4 * spacing);
				_cmdUserDef.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Right;
				_cmdUserDef.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.Right;
				_cmdUserDef.ConnectionLineWidth = BorderWidth;
				_cmdUserDef.ConnectionLineColor = BackColor;
				_cmdUserDef.Click += new EventHandler(_OnIncrModeButtonsClick);
				_cmdUserDef.Tag = IncrementalModeType.User;
				AnchorRightAdd(_cmdUserDef);
				Controls.Add(_cmdUserDef);

				_listView = new ListView();
				_listView.View = View.Details;
				_listView.ShowSelection = false;
				_listView.Font = TpsFont.Font10b;
				_listView.Size = new Size(312, 125);
				_listView.Location = new Point(8, top);
				_listView.SelectionEnabledOverScrollbuttons = true;
				_listView.ItemActivate += new EventHandler(_OnItemClick);
				_listView.SmallImageList = new ImageList();
				_listView.SmallImageList.ImageSize = new Size(26, 23);
				_listView.SmallImageList.Images.Add(_tpsRM.GetImage("TpsQuickSetIconMotionAxis13Small.png"));
				_listView.SmallImageList.Images.Add(_tpsRM.GetImage("TpsQuickSetMotionLinearSmall.png"));
				_listView.SmallImageList.Images.Add(_tpsRM.GetImage("TpsQuickSetMotionReorientSmall.png"));
				// With the 312 pixel width the columns are 124, 124 and 62 pixels wide under
				// integer division.
				_listView.Columns.Add(_tpsRM.GetString("QUICKSE_TXT_INCMODE"), 2 * _listView.Width / 5, HorizontalAlignment.Left);
				_listView.Columns.Add(_tpsRM.GetString("QUICKSE_TXT_INCVAL"), 2 * _listView.Width / 5, HorizontalAlignment.Left);
				// The third column holds only the unit suffix such as "(deg)" or "(mm)".
				_listView.Columns.Add("", _listView.Width / 5, HorizontalAlignment.Left);
				AnchorLeftAdd(_listView);
				Controls.Add(_listView);

				_numpad = new TpsCtrlNumPadWrapper();
				_numpad.Location = new Point(Width_QuickSetSmall - _numpad.Width, Height - _numpad.Height - 8);
				AnchorLeftAdd(_numpad);
				Controls.Add(_numpad);
				_numpad.Visible = false;
				_numpad.SendToBack();

				_numpadTextbox = new TextBox();
				_numpadTextbox.Visible = false;
				AnchorLeftAdd(_numpadTextbox);
				Controls.Add(_numpadTextbox);

				_userIncrDescrLbl = new Label();
				_userIncrDescrLbl.Text = _tpsRM.GetString("QUICKSE_TXT_INCDESC");
				_userIncrDescrLbl.Size = new Size(Width_QuickSetSmall - top, 25);
				_userIncrDescrLbl.Font = TpsFont.Font10b;
				_userIncrDescrLbl.Location = new Point(8, top + _listView.Height + spacing);
				AnchorLeftAdd(_userIncrDescrLbl);
				Controls.Add(_userIncrDescrLbl);
				_userIncrDescrLbl.Visible = false;
				_userIncrDescrLbl.SendToBack();

				_lblAngleUnitText = new Label();
				_lblAngleUnitText.Font = TpsFont.Font10b;
				_lblAngleUnitText.Text = _tpsRM.GetString("VIEWJOG_FORMAT_UNIT");
				_lblAngleUnitText.Size = new Size(Width_QuickSetSmall - top, 25);
				_lblAngleUnitText.Location = new Point(8, top + _listView.Height + spacing + 50);
				AnchorLeftAdd(_lblAngleUnitText);
				Controls.Add(_lblAngleUnitText);
				_lblAngleUnitText.Visible = false;
				_lblAngleUnitText.SendToBack();

				_cmbAngleUnit = new ComboBox();
				_cmbAngleUnit.Font = TpsFont.Font12b;
				_cmbAngleUnit.Items.Insert(0, _tpsRM.GetString("VIEWRCO_FORMAT_DEGREES"));
				_cmbAngleUnit.Items.Insert(1, _tpsRM.GetString("VIEWJOG_FORMAT_RADIANS"));
				_cmbAngleUnit.Location = new Point(8, top + _listView.Height + spacing + 80);
				// Index 0 is degrees, matching the starting value of _angleUnit; the handler is
				// hooked after this line, so setting it does not fire.
				_cmbAngleUnit.SelectedIndex = 0;
				_cmbAngleUnit.Size = new Size(150, 30);
				_cmbAngleUnit.SelectedIndexChanged += new EventHandler(_cmbAngleUnit_SelectedIndexChanged);
				AnchorLeftAdd(_cmbAngleUnit);
				Controls.Add(_cmbAngleUnit);
				_cmbAngleUnit.Visible = false;
				_cmbAngleUnit.SendToBack();

				// The limits box sits at the bottom left, level with the numpad, and shows the
				// allowed range of the step being edited.
				_groupBox = new GroupBox();
				_groupBox.Size = new Size(106, _numpad.Height);
				_groupBox.Location = new Point(4, Height - _numpad.Height - 8);
				_groupBox.Title = _tpsRM.GetString("QUICKSE_TXT_INCLIM");

				_lblMin = new Label();
				_lblMin.Font = TpsFont.Font10b;
				_lblMin.Text = _tpsRM.GetString("COMMON_TXT_MIN") + ":";
				_lblMin.Size = new Size(40, 20);
				_lblMin.Location = new Point(5, 20);
				_groupBox.Controls.Add(_lblMin);

				_lblMinVal = new Label();
				_lblMinVal.Font = TpsFont.Font10b;
				_lblMinVal.Size = new Size(120, 20);
				_lblMinVal.Location = new Point(5, 40);
				_groupBox.Controls.Add(_lblMinVal);

				_lblMax = new Label();
				_lblMax.Font = TpsFont.Font10b;
				_lblMax.Text = _tpsRM.GetString("COMMON_TXT_MAX") + ":";
				_lblMax.Size = new Size(41, 20);
				_lblMax.Location = new Point(5, 65);
				_groupBox.Controls.Add(_lblMax);

				_lblMaxVal = new Label();
				_lblMaxVal.Font = TpsFont.Font10b;
				_lblMaxVal.Size = new Size(120, 20);
				_lblMaxVal.Location = new Point(5, 85);
				_groupBox.Controls.Add(_lblMaxVal);

				AnchorLeftAdd(_groupBox);
				Controls.Add(_groupBox);
				_groupBox.Visible = false;
				_groupBox.SendToBack();

				_lblRightCaption.Width = 230;
				LeftCaption = _tpsRM.GetString("QUICKSE_TXT_INCMECHUNIT") + _dclJogging.ActiveMechUnit.Name;
				RightCaption = _tpsRM.GetString("QUICKSE_TXT_INCMODE");

				// The toggle button text shows the action that is offered: hide in Large mode,
				// show otherwise.
				if (Mode == TpsQuickFormModes.Large)
				{
					CmdHalfOrDoubleText = _tpsRM.GetString("QUICKSE_TXT_INCHIDE");
				}
				else
				{
					CmdHalfOrDoubleText = _tpsRM.GetString("QUICKSE_TXT_INCSHOW");
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_createControlsAndAdjustDerived", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_createControlsAndAdjustDerived", ex);
			}
		}

		/// <summary>
		/// Converts a radian string to degrees by multiplying by 180/π and formats it; if parsing
		/// fails the error is handled and an empty string is returned.
		/// </summary>
		private string ToDegrees(string radians, string format)
		{
			string result = string.Empty;
			try
			{
				result = FormatNumber(Convert.ToDouble(radians, CultureInfo.InvariantCulture) * 57.29577951308232, format);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "ConvertRadianstoDegrees", ex);
			}
			return result;
		}

		/// <summary>
		/// Updates the unit state and rewrites the angle cells in place without reloading the list;
		/// rows are found by position, and the linear row is left alone because it is in
		/// millimetres.
		/// </summary>
		private void _cmbAngleUnit_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Both unit fields are set before any cell is rewritten, since FormatAngle and the
				// unit column read them.
				_angleUnit = _cmbAngleUnit.SelectedIndex == 0 ? AngleUnit.Degrees : AngleUnit.Radians;
				_angleUnitText = _cmbAngleUnit.SelectedIndex == 0 ? _degreesText : _radianText;

				MechUnitInfo activeUnit = _dclJogging.ActiveMechUnit;
				switch (activeUnit.Type)
				{
					case MechanicalUnitType.Robot:
					case MechanicalUnitType.SingleAxis:
						if (!string.IsNullOrEmpty(_extAxisRev_step))
						{
							_listView.Items[0].SubItems[1].Text = FormatAngle(_extAxisRev_step, "N5");
							_listView.Items[0].SubItems[2].Text = _angleUnitText;
						}
						if (!string.IsNullOrEmpty(_extAxisPris_step))
						{
							_listView.Items[1].SubItems[1].Text = FormatAngle(_extAxisPris_step, "N5");
							_listView.Items[1].SubItems[2].Text = _angleUnitText;
						}
						break;

					default:
						if (!string.IsNullOrEmpty(_joint_step))
						{
							_listView.Items[0].SubItems[1].Text = FormatAngle(_joint_step, "N5");
							_listView.Items[0].SubItems[2].Text = _angleUnitText;
						}
						if (!string.IsNullOrEmpty(_reorient_step))
						{
							_listView.Items[2].SubItems[1].Text = FormatAngle(_reorient_step, "N5");
							_listView.Items[2].SubItems[2].Text = _angleUnitText;
						}
						break;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_cmbAngleUnit_SelectedIndexChanged", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_cmbAngleUnit_SelectedIndexChanged", ex);
			}
		}

		/// <summary>
		/// Moves the connection line to the button for the given mode and copies that button's
		/// images onto the quick bar button.
		/// </summary>
		private void redrawLine(IncrementalModeType type)
		{
			try
			{
				TpsCtrlPicButtonEx button = _cmdNoIncr;
				switch (type)
				{
					case IncrementalModeType.Small:
						button = _cmdSmall;
						break;
					case IncrementalModeType.Medium:
						button = _cmdMedium;
						break;
					case IncrementalModeType.Large:
						button = _cmdLarge;
						break;
					case IncrementalModeType.User:
						button = _cmdUserDef;
						break;
				}

				// The previous button is found from the line colours, so a mode change made
				// elsewhere still erases the right line.
				_prevCtrl = GetCurrentButton();
				_DrawLineAndErasePrev(_prevCtrl, button);

				TpsCtrlPicButtonEx quickBarButton = (TpsCtrlPicButtonEx)QuickBarButton;
				quickBarButton.UpImage = button.UpImage;
				// Every button here has a null DownImage, so the quick bar button uses the up
				// image for both states.
				quickBarButton.DownImage = button.DownImage == null ? button.UpImage : button.DownImage;
				_prevCtrl = button;
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "redrawLine", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "redrawLine", ex);
			}
		}

		/// <summary>
		/// Returns the first button whose connection line is in BorderColor, or null if none is.
		/// </summary>
		private TpsCtrlPicButtonEx GetCurrentButton()
		{
			try
			{
				if (_cmdNoIncr.ConnectionLineColor == BorderColor)
				{
					return _cmdNoIncr;
				}
				if (_cmdSmall.ConnectionLineColor == BorderColor)
				{
					return _cmdSmall;
				}
				if (_cmdMedium.ConnectionLineColor == BorderColor)
				{
					return _cmdMedium;
				}
				if (_cmdLarge.ConnectionLineColor == BorderColor)
				{
					return _cmdLarge;
				}
				if (_cmdUserDef.ConnectionLineColor == BorderColor)
				{
					return _cmdUserDef;
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "GetCurrentButton", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "GetCurrentButton", ex);
			}
			return null;
		}

		/// <summary>
		/// Fills the limits box for the row being edited; angular maxima follow the current angle
		/// unit, and the linear range is fixed at 0.0 to 5.0 mm. Tags other than the three checked
		/// leave the labels unchanged.
		/// </summary>
		private void _updateLimits()
		{
			string tag = _active_listitem.Tag.ToString();
			if (tag == "INCAXIS")
			{
				_lblMinVal.Text = "0.0 ";
				_lblMaxVal.Text = FormatAngle(_axisAngleUnitMaxValue, "N4");
			}
			else if (tag == "INCLINEAR")
			{
				_lblMinVal.Text = "0.0";
				_lblMaxVal.Text = "5.0";
			}
			else if (tag == "INCREORIENT")
			{
				_lblMinVal.Text = "0.0 ";
				_lblMaxVal.Text = FormatAngle(_reorientAngleUnitMaxValue, "N3");
			}
			_groupBox.Invalidate();
		}

		/// <summary>
		/// Refreshes the write grant and the view level; both are read again before each edit so a
		/// rights change is honoured.
		/// </summary>
		private void GetUASInfo()
		{
			try
			{
				using (DRAVEVIO.Robotics.Dcl.Controller controller = new DRAVEVIO.Robotics.Dcl.Controller())
				{
					_grantCfgProp = controller.CheckUASRights("UAS_CFG_WRITE");
				}

				TpsFPSystemSettings settings = new TpsFPSystemSettings(string.Empty);
				_uasViewLevel = settings.GetProperty("UASViewLevel", "level");
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_GetUASInfo", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_GetUASInfo", ex);
			}
		}

		/// <summary>
		/// Starts editing a user step: only in user mode, only when not already editing, and only
		/// with a write grant or a view level other than ReadOnly.
		/// </summary>
		private void _OnItemClick(object sender, EventArgs e)
		{
			try
			{
				if (_dclJogging.ActiveIncrement == IncrementalModeType.User && _mode != GuiMode.SetNumMode)
				{
					GetUASInfo();
					if (_grantCfgProp != null || !_uasViewLevel.Equals(UASViewLevelTypes.ReadOnly.ToString()))
					{
						_active_listitem = _listView.SelectedItem;
						_active_listitem.Selected = true;
						// The list is cut down to the tapped row so the edit box can be placed
						// over it; _UpdateGui restores the full list later.
						_listView.Items.Clear();
						_listView.Items.Add(_active_listitem);
						_listView.Height = _listView.Items.Count * 32 + 28;

						_userIncrDescrLbl.Visible = false;
						_userIncrDescrLbl.SendToBack();
						_lblAngleUnitText.Visible = false;
						_lblAngleUnitText.SendToBack();
						_cmbAngleUnit.Visible = false;
						_cmbAngleUnit.SendToBack();
						_listView.Invalidate();

						// Edit mode opens before the limits are filled, and _active_listitem must
						// already be set because both read it.
						_UpdateNumpad(GuiMode.SetNumMode);
						_updateLimits();
					}
				}
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.TraceHandledSystemExceptions(this, "_OnItemClick", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_OnItemClick", ex);
			}
		}

		private void Jogging_IncrementalModeChange(object sender, EventArgs args)
		{
			try
			{
				// The event may arrive on a controller thread, so Invoke runs the handler on the
				// UI thread; the two null arguments are not read.
				Invoke(new EventHandler(_Jogging_IncrementalModeChange), new object[2]);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "Jogging_IncrementalModeChange", ex);
			}
		}

		private void _Jogging_IncrementalModeChange(object sender, EventArgs args)
		{
			try
			{
				if (_dclJogging != null)
				{
					redrawLine(_dclJogging.ActiveIncrement);
					if (Mode == TpsQuickFormModes.Large)
					{
						_UpdateGui(GuiMode.NormalMode);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_Jogging_IncrementalModeChange", ex);
			}
		}

		private void Jogging_ActiveMechUnitChanged(object sender, EventArgs args)
		{
			try
			{
				Invoke(new EventHandler(_Jogging_ActiveMechUnitChanged), new object[2]);
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "Jogging_ActiveMechUnitChanged", ex);
			}
		}

		private void _Jogging_ActiveMechUnitChanged(object sender, EventArgs args)
		{
			try
			{
				// The list is refreshed on a unit change only while the form is hidden and in
				// Large mode.
				if (!Visible && _dclJogging != null && Mode == TpsQuickFormModes.Large)
				{
					_UpdateGui(GuiMode.NormalMode);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_Jogging_ActiveMechUnitChanged", ex);
			}
		}

		private void Jogging_ActiveMechUnitDataChanged(MechUnit sender, MechUnitDataEventArgs data)
		{
			try
			{
				// Sender and data are passed on so the UI-thread handler can check the change
				// reason.
				Invoke(new EventHandler(_Jogging_ActiveMechUnitDataChanged), new object[] { sender, data });
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "Jogging_ActiveMechUnitDataChanged", ex);
			}
		}

		private void _Jogging_ActiveMechUnitDataChanged(object sender, EventArgs args)
		{
			try
			{
				MechUnitDataEventArgs dataArgs = args as MechUnitDataEventArgs;
				// Reloads only for user step size changes, and only while the form is hidden and
				// in Large mode.
				if (dataArgs != null && !Visible && _dclJogging != null
					&& dataArgs.Reason == MechanicalUnitDataChangeReason.UserDefIncStepSize
					&& Mode == TpsQuickFormModes.Large)
				{
					_UpdateGui(GuiMode.NormalMode);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_Jogging_ActiveMechUnitDataChanged", ex);
			}
		}

		private void _OnIncrModeButtonsClick(object sender, EventArgs e)
		{
			TpsCtrlPicButtonEx button = null;
			try
			{
				button = (TpsCtrlPicButtonEx)sender;
				// The old active button is recorded before the mode changes, since
				// _GetActiveButton reads the Jogging object's mode.
				_prevCtrl = _GetActiveButton();
				_dclJogging.ActiveIncrement = (IncrementalModeType)button.Tag;

				if (Mode == TpsQuickFormModes.Large)
				{
					_UpdateGui(GuiMode.NormalMode);
				}

				if (_dclJogging.ActiveIncrement == IncrementalModeType.User)
				{
					_listView.Enabled = true;
				}
				else
				{
					_listView.Enabled = false;
				}
			}
			catch (Exception ex)
			{
				// If setting the mode fails, an error box is shown and the method returns, so the
				// line stays on the old button.
				GTPUMessageBox.Show(this, (MessageBoxEventHandler)null,
					_tpsRM.GetString("QUICKSE_TXT_INCRERR"),
					_tpsRM.GetString("QUICKSE_TXT_INCRERRCAPTION"),
					MessageBoxIcon.Hand, MessageBoxButtons.OK);
				ExceptionHelp.TraceHandledSystemExceptions(this, "_OnIncrModeButtonsClick", ex);
				return;
			}

			try
			{
				// The line is redrawn in its own try so a drawing failure is only traced and does
				// not show the mode error.
				_DrawLineAndErasePrev(_prevCtrl, button);
			}
			catch (Exception ex)
			{
				ExceptionHelp.TraceUnhandledSystemExceptions(this, "_OnIncrModeButtonsClick", ex);
			}
		}

		protected override void OnHalfOrDoubleClick(object sender, EventArgs e)
		{
			try
			{
				// The base handler runs first, and Mode is read after it to pick the button text
				// and decide whether to reload.
				base.OnHalfOrDoubleClick(sender, e);
				if (Mode == TpsQuickFormModes.Large)
				{
					CmdHalfOrDoubleText = _tpsRM.GetString("QUICKSE_TXT_INCHIDE");
					_UpdateGui(GuiMode.NormalMode);
				}
				else
				{
					CmdHalfOrDoubleText = _tpsRM.GetString("QUICKSE_TXT_INCSHOW");
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "OnHalfOrDoubleClick", ex);
			}
		}

		/// <summary>
		/// Handles the numpad closing. On OK in edit mode it parses the entry, converts it to
		/// controller units and writes it to the active unit; on any other result it returns to the
		/// full list.
		/// </summary>
		private void _numpad_Closed(object sender, EventArgs e)
		{
			try
			{
				if (_numpad.DialogResult == DialogResult.OK)
				{
					if (_mode == GuiMode.SetNumMode)
					{
						string message = string.Empty;
						string caption = string.Empty;
						MessageBoxIcon icon = MessageBoxIcon.Hand;
						// The text is parsed with the invariant culture, matching how the values
						// were formatted into the edit box.
						double value = double.Parse(_numpad.Target.Text, CultureInfo.InvariantCulture);
						UserDefIncStepSizeMode stepMode = UserDefIncStepSizeMode.Axis;

						string tag = _active_listitem.Tag.ToString();
						switch (tag)
						{
							case "INCAXIS":
								stepMode = UserDefIncStepSizeMode.Axis;
								break;
							case "INCLINEAR":
								// Millimetres are divided by 1000 before writing: an entry of 2
								// sends 0.002.
								value /= 1000d;
								stepMode = UserDefIncStepSizeMode.Linear;
								break;
							case "INCREORIENT":
								stepMode = UserDefIncStepSizeMode.Reorient;
								break;
							default:
								ExceptionHelp.GenerateException(this, "_numpad_Closed", string.Format("Strange Tag {0}", tag));
								break;
						}

						try
						{
							using (MechUnit mechUnit = new MechUnit(_dclJogging.ActiveMechUnit))
							{
								if (stepMode == UserDefIncStepSizeMode.Linear)
								{
									mechUnit.SetUserDefIncStepSize(stepMode, value);
								}
								else
								{
									// Angles entered in degrees are multiplied by π/180 first:
									// 0.05 degrees sends about 0.000873 radians; radian entries
									// are sent as typed.
									mechUnit.SetUserDefIncStepSize(stepMode, _angleUnit == AngleUnit.Degrees ? 0.017453292519943295 * value : value);
								}
							}
						}
						catch (ArgumentOutOfRangeException)
						{
							// The linear value is scaled back by 1000 so the message shows the
							// number as entered: 0.002 is shown as 2.
							if (_active_listitem.Tag.ToString() == "INCLINEAR")
							{
								value *= 1000d;
							}
							message = string.Format(_tpsRM.GetString("VIEWCPSP_TXT_PARAM_INVALID"), value);
						}
						catch (GeneralException ex)
						{
							switch (ex.HResult)
							{
								case _hrAccessDenied:
									message = _tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG");
									caption = _tpsRM.GetString("VIEWUAS_TXT_ACCDENIED");
									icon = MessageBoxIcon.Asterisk;
									break;
								case _hrMasterError:
									message = _tpsRM.GetString("VIEWCPSP_TXT_MASTER_ERROR");
									break;
								case _hrParamNameInvalid:
									message = string.Format(_tpsRM.GetString("VIEWCPSP_TXT_PARAM_NAME_INVALID"), value);
									break;
								default:
									message = string.Format(_tpsRM.GetString("VIEWCPSP_TXT_PARAM_INVALID"), value);
									break;
							}
						}

						// On any error the message box is shown and the method returns without
						// _UpdateGui, leaving the single row and edit controls in place.
						if (message != string.Empty)
						{
							GTPUMessageBox.Show(this, (MessageBoxEventHandler)null, message, caption, icon, MessageBoxButtons.OK);
							return;
						}

						// On success the list is reloaded, so the row shows the value the unit now
						// reports.
						_active_listitem = _listView.Items[0];
						_UpdateGui(GuiMode.NormalMode);
					}
				}
				else
				{
					_UpdateGui(GuiMode.NormalMode);
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.HandleException(this, "_numpad_Closed", ex);
			}
		}
	}
}
