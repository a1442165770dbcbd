using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using TpsControls;
using DRAVEVIO.Robotics.Dcl;
using static DRAVEVIO.Robotics.Dcl.Controller;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.TpsLib.TextMenus;


namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Quick-set form that shows and changes the speed ratio.
	/// </summary>
	public class TpsSpeedForm : TpsQuickSetBase
	{
		private TpsResourceManager	_tpsRM;

		private Dcl.Controller		_dclController;
		private Dcl.Controller.Grant	_grantSPEED;

		// The 'No Speed Change' grant
		private Label				_lblSpeedDisplay;
		private System.Windows.Forms.TextBox             _noGrant;

		// The command buttons
		private TpsCtrlPicButtonEx	_cmd25;
		private TpsCtrlPicButtonEx	_cmdIncr1;
		private TpsCtrlPicButtonEx	_cmdDecr1;
		private TpsCtrlPicButtonEx	_cmdIncr5;
		private TpsCtrlPicButtonEx	_cmdDecr5;
		private TpsCtrlPicButtonEx	_cmd100;
		private TpsCtrlPicButtonEx	_cmd50;
		private TpsCtrlPicButtonEx	_cmd0;

        string _uasViewLevel = String.Empty;
		private int width = 280;
		/// <summary>
		/// Order matters: SetSize runs before the controls are created and laid out because
		/// _LayoutControls reads Width and Height. The controls exist before the label text is set,
		/// and _DrawLine runs after layout because it reads the label's final position.
		/// </summary>
		public TpsSpeedForm(Controller dclController, TpsQuickFormModes mode, TpsQuickBarInfo qBarInfo)
			: base(mode, qBarInfo)
		{
			try
			{
				_tpsRM = new TpsResourceManager();
				_dclController = dclController;

				// disable the change speed buttons and display the message that there is
				// a different grant for the speed
				_grantSPEED = _dclController.CheckUASRights("UAS_SPEED_DECREASE");
				// create the DCL controls
				InitializeComponent();
				// The form must have its size before _LayoutControls, which divides Height into
				// rows and centers on Width/2.
				SetSize(width);

				RightCaption = _tpsRM.GetString("QUICKSE_TXT_SPEED");


				CmdHalfOrDoubleVisible = false;

				// create the TPS controls
				_createControls();

				// lay out the visual components
				_LayoutControls();

				// set the current display
				_lblSpeedDisplay.Text = _dclController.SpeedRatio.ToString() + " %";

				// - draw a line between then current percent and the select button
				_DrawLine();

				// - set up this controls events to deal with speed/operating mode changes
				_dclController.SpeedRatioChange += new SpeedChangeHandler(_dclController_SpeedRatioChange);
				// Both handlers are removed in Dispose. Otherwise the controller would keep
				// calling Invoke on a form that is gone.
				_dclController.OperatingModeChange += new OperatingModeChangeHandler(_dclController_OperatingModeChange);

				// check the operating mode, if it's '100% and auto' and there is no 'speed grant', 
				// we can't change the speed
				if (_grantSPEED == null)
				{
					// This applies the same rule as SetSpeedRatio and the mode-change handler, so
					// a form opened at 100 % in AUTO starts with the buttons already hidden.
					if ((_dclController.SpeedRatio == 100) && (_dclController.OperatingMode == OperatingModeType.AUTO))
					{
						// disable the speed control
						_disableSpeedChange();
					}
				}
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "TpsSpeedForm", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsSpeedForm", ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// This guard keeps a second Dispose call from unsubscribing and disposing twice.
				if (!IsDisposed)
				{
					if (disposing)
					{
						DclConsole.WriteLine("[TpsSpeedForm]::Dispose !!!");

						if (_noGrant != null) { _noGrant.Dispose(); }
						_noGrant = null;

						if (_lblSpeedDisplay != null) { _lblSpeedDisplay.Dispose(); }
						_lblSpeedDisplay = null;

						if (_cmdIncr1 != null) { _cmdIncr1.Dispose(); }
						_cmdIncr1 = null;

						if (_cmdDecr1 != null) { _cmdDecr1.Dispose(); }
						_cmdDecr1 = null;

						if (_cmdIncr5 != null) { _cmdIncr5.Dispose(); }
						_cmdIncr5 = null;

						if (_cmdDecr5 != null) { _cmdDecr5.Dispose(); }
						_cmdDecr5 = null;

						if (_cmd0 != null) { _cmd0.Dispose(); }
						_cmd0 = null;

						if (_cmd25 != null) { _cmd25.Dispose(); }
						_cmd25 = null;

						if (_cmd50 != null) { _cmd50.Dispose(); }
						_cmd50 = null;

						if (_cmd100 != null) { _cmd100.Dispose(); }
						_cmd100 = null;
					}

					_dclController.SpeedRatioChange -= new SpeedChangeHandler(_dclController_SpeedRatioChange);
					// Unsubscribing happens whether or not disposing is true, so controller events
					// stop reaching this form on either path.
					_dclController.OperatingModeChange -= new OperatingModeChangeHandler(_dclController_OperatingModeChange);

					base.Dispose(disposing);
				}
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "Dispose", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			try
			{
				base.OnPaint(pe);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "OnPaint", ex);
			}
		}

		/// <summary>
		/// Lay out the controls on this form
		/// </summary>
		private void _LayoutControls()
		{
			try
			{
				int y;
				int gapButton = 2;
				// The client height between the top and bottom borders is split into four equal
				// bands, and each row is centered in its band at 0.5, 1.5, 2.5 and 3.5 bands. For
				// example, Height 384 with TopBorderOffset 12 gives gapLine 90, so the first row
				// centers at y = 57.
				int gapLine = (Height - 2 * TopBorderOffset) / 4;
				int centerX = Width/2;
				// Every button is placed as if it had the same image size as the +1 button.
				int heightButton = _cmdIncr1.UpImage.Height;
				int widthButton = _cmdIncr1.UpImage.Width;


				// display the speed percent in the first 
				y = TopBorderOffset + (int) (0.5 * gapLine) - _lblSpeedDisplay.Height/2;
				_lblSpeedDisplay.Location = new Point(centerX - (_lblSpeedDisplay.Width/2), y);

				// 2nd line
				y = TopBorderOffset + (int) (1.5 * gapLine) - heightButton/2;
				// Each pair sits either side of centerX with gapButton between them. With centerX
				// 140 and widthButton 60, -1 is placed at x 79 and +1 at x 141.
				_cmdDecr1.Location = new Point(centerX - gapButton/2 - widthButton, y);
				_cmdIncr1.Location = new Point(centerX + gapButton/2, y);
								
				// 3rd line
				y = TopBorderOffset + (int) (2.5 * gapLine) - heightButton/2;
				_cmdDecr5.Location = new Point(centerX - gapButton/2 - widthButton, y);
				_cmdIncr5.Location = new Point(centerX + gapButton/2, y);

				// 4th line
				y = TopBorderOffset + (int) (3.5 * gapLine) - heightButton/2;
				// Four buttons share one row. With gapButton 2 and integer division, the gaps
				// between them come out as 1, 2 and 1 pixels, and the row stays symmetric about
				// centerX.
				_cmd0.Location = new Point(centerX - 2*widthButton - gapButton, y);
				_cmd25.Location = new Point(centerX -   widthButton - gapButton/2, y);
				_cmd50.Location = new Point(centerX + gapButton/2,   y);
				_cmd100.Location = new Point(centerX +  widthButton + gapButton,   y);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_LayoutControls", ex);
			}
		}

		/// <summary>
		/// Create appropriate TPS Controls to use on this form
		/// </summary>
		private void _createControls()
		{
			try
			{
				#region No Change Speed Grant
				// The 'No Change Speed Grant'
				_noGrant = new System.Windows.Forms.TextBox();
				// Bring back the native windows form TextBox's behaviors
				//         Different translations have different word counts and ends in different locations 
				//         resulting in some translations to have only 3 lines of text before having to scroll
				//         TpsCtrlTextBox do not support the multiline properly...
				//         (physical blank lines appear between the paragraphs even with the value 0 for the spacing)

				_noGrant.Multiline = true;
				_noGrant.WordWrap = true;
				_noGrant.ReadOnly = true;
				_noGrant.Font = TpsFont.Font12b;
				_noGrant.BackColor = this.BackColor;
				// The notice has a fixed place over the button rows. It is visible only while the
				// buttons are hidden, so the two never show together.
				_noGrant.Location = new Point(10, 110);
				_noGrant.Size = new Size(220, 250);
				_noGrant.Text = _tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG2");
				_noGrant.Visible = false;

				Controls.Add(_noGrant);
				#endregion 

				#region display of speed %
				_lblSpeedDisplay = new Label();
				_lblSpeedDisplay.Font = TpsFont.Font12b;
				_lblSpeedDisplay.BackColor = this.BackColor;
				// The label has a fixed size. Layout centers it by this Width, and _DrawLine
				// starts at its right edge.
				_lblSpeedDisplay.Size = new Size(62,40);
				Controls.Add(_lblSpeedDisplay);
				#endregion

				#region command buttons
				// +1 %
				_cmdIncr1 = new TpsCtrlPicButtonEx();
				_cmdIncr1.UpImage = _tpsRM.GetImage("TpsQuickSetSpeedIncr.png");
				_cmdIncr1.DownImage = null;
				_cmdIncr1.Text = "+ 1 %";
				_cmdIncr1.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;

				_cmdIncr1.Click += new EventHandler(_OnIncr1Click);
				Controls.Add(_cmdIncr1);

				// -1 %
				_cmdDecr1 = new TpsCtrlPicButtonEx();
				_cmdDecr1.UpImage = _tpsRM.GetImage("TpsQuickSetSpeedDecr.png");
				_cmdDecr1.DownImage = null;
				_cmdDecr1.Text = "- 1 %";
				_cmdDecr1.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
				_cmdDecr1.Click += new EventHandler(_OnDecr1Click);
				Controls.Add(_cmdDecr1);

				//
				// ---------------------------------------
				//

				// +5 %
				_cmdIncr5 = new TpsCtrlPicButtonEx();
				_cmdIncr5.UpImage = _tpsRM.GetImage("TpsQuickSetSpeedIncr.png");
				_cmdIncr5.DownImage = null;
				_cmdIncr5.Text = "+ 5 %";
				_cmdIncr5.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;

				_cmdIncr5.Click += new EventHandler(_OnIncr5Click);
				Controls.Add(_cmdIncr5);

				// -5 %
				_cmdDecr5 = new TpsCtrlPicButtonEx();
				_cmdDecr5.UpImage = _tpsRM.GetImage("TpsQuickSetSpeedDecr.png");
				_cmdDecr5.DownImage = null;
				_cmdDecr5.Text = "- 5 %";
				_cmdDecr5.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
				_cmdDecr5.Click += new EventHandler(_OnDecr5Click);
				Controls.Add(_cmdDecr5);

				//
				// ---------------------------------------
				//

				// 0 %
				_cmd0 = new TpsCtrlPicButtonEx();
				_cmd0.UpImage = _tpsRM.GetImage("TpsQuickSetSpeed0.png");
				_cmd0.DownImage = null;
				_cmd0.Text = "0 %";
				_cmd0.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
				_cmd0.Click += new EventHandler(_On0Click);
				Controls.Add(_cmd0);

				// 25 %
				_cmd25 = new TpsCtrlPicButtonEx();
				_cmd25.UpImage = _tpsRM.GetImage("TpsQuickSetSpeed25.png");
				_cmd25.DownImage = null;
				_cmd25.Text = "25 %";
				_cmd25.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
				_cmd25.Click += new EventHandler(_On25Click);
				Controls.Add(_cmd25);

				//
				// ---------------------------------------
				//

				// 50 %
				_cmd50 = new TpsCtrlPicButtonEx();
				_cmd50.UpImage = _tpsRM.GetImage("TpsQuickSetSpeed50.png");
				_cmd50.DownImage = null;
				_cmd50.Text = "50 %";
				_cmd50.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
				_cmd50.Click += new EventHandler(_On50Click);
				Controls.Add(_cmd50);

				// 100 %
				_cmd100 = new TpsCtrlPicButtonEx();
				_cmd100.UpImage = _tpsRM.GetImage("TpsQuickSetSpeed100.png");
				_cmd100.DownImage = null;
				_cmd100.Text = "100 %";
				_cmd100.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.Center;
				_cmd100.Click += new EventHandler(_On100Click);
				Controls.Add(_cmd100);
				#endregion
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_createControls", ex);
			}
		}

		/// <summary>
		/// Draw the line between the Current percent and the Select button location
		/// </summary>
		private void _DrawLine()
		{
			try
			{
				// The line runs from the label's right edge, at its vertical middle, across to the
				// right border. From there it runs vertically to the quick bar's connect Y and
				// then out to the form's edge.
				Point point1 = new Point(_lblSpeedDisplay.Left + _lblSpeedDisplay.Width,
													_lblSpeedDisplay.Top + (_lblSpeedDisplay.Height - BorderWidth) / 2);
				Point point2 = new Point(Width - RightBorderOffset, point1.Y);
				Point point3 = new Point(point2.X, _tpsQuickBarInfo.QBarConnectY);
				Point point4 = new Point(Width, point3.Y);
				DrawLine(new Point[] { point1, point2, point3, point4 });
				DrawBorderHole();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_DrawLine", ex);
			}
		}

		/// <summary>
		/// This call is required by the Windows Form Designer.
		/// </summary>
		private void InitializeComponent()
		{
		}

		/// <summary>
		/// Set the current speed ratio on the DCL controller
		/// </summary>
		private void SetSpeedRatio(int value)
		{
			try
			{
				// The speed is written first. If the setter throws, the hide check below is
				// skipped.
				_dclController.SpeedRatio = value;

				// check the operating mode, if it's '100% and auto' and there is no 'speed grant', 
				// we can't change the speed
				if (_grantSPEED == null)
				{
					// This tests the requested value rather than re-reading the controller, so
					// reaching 100 in AUTO hides the buttons immediately.
					if ((value == 100) && (_dclController.OperatingMode == OperatingModeType.AUTO))
					{
						// disable the speed control
						_disableSpeedChange();
					}
				}
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "SetSpeedRatio", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "SetSpeedRatio", ex);
			}
		}

		private void _OnIncr1Click(object sender, EventArgs e)
		{
			try
			{
				int current = _dclController.SpeedRatio;
				// This stops at 100; a click at 100 does nothing.
				if (current < 100)
				{
					SetSpeedRatio(current + 1);
				}
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_OnIncr1Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_OnIncr1Click", ex);
			}
		}

		private void _OnDecr1Click(object sender, EventArgs e)
		{
			try
			{
				int current = _dclController.SpeedRatio;
				// This stops at 0; a click at 0 does nothing.
				if (current > 0)
				{
					SetSpeedRatio(current - 1);
				}
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_OnDecr1Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_OnDecr1Click", ex);
			}
		}

		private void _OnIncr5Click(object sender, EventArgs e)
		{
			try
			{
				int current = _dclController.SpeedRatio;
				// +5 saturates at 100, so 97 becomes 100.
				if (current <= 95)
				{
					SetSpeedRatio(current + 5);
				}
				else if (current > 95)
				{
					SetSpeedRatio(100);
				}
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_OnIncr5Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_OnIncr5Click", ex);
			}
		}

		private void _OnDecr5Click(object sender, EventArgs e)
		{
			try
			{
				int current = _dclController.SpeedRatio;
				// -5 saturates at 0, so 3 becomes 0.
				if (current >= 5)
				{
					SetSpeedRatio(current - 5);
				}
				else if (current < 5)
				{
					SetSpeedRatio(0);
				}
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_OnDecr5Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_OnDecr5Click", ex);
			}
		}

		private void _On100Click(object sender, EventArgs e)
		{
			try
			{
				SetSpeedRatio(100);
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_On100Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_On100Click", ex);
			}
		}

		private void _On50Click(object sender, EventArgs e)
		{
			try
			{
				SetSpeedRatio(50);
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_On50Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_On50Click", ex);
			}
		}

		private void _On25Click(object sender, EventArgs e)
		{
			try
			{
				SetSpeedRatio(25);
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_On25Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_On25Click", ex);
			}
		}

		private void _On0Click(object sender, EventArgs e)
		{
			try
			{
				SetSpeedRatio(0);
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "_On0Click", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_On0Click", ex);
			}
		}

		/// <summary>
		/// Handles the SpeedRatioChange event from outside this class
		/// such as from other QuickBar button (TpsSpeedSet.cs)
		/// </summary>
		/// <param name="sender">Event source</param>
		/// <param name="data">Event data</param>
		private void _dclController_SpeedRatioChange(object sender, SpeedTypeArgs data)
		{
			try
			{
				// Invoke runs the update on the form's UI thread and blocks until it finishes. The
				// event can be raised by the controller outside that thread.
				Invoke(new EventHandler(_updateSpeedDisplay), new object[] { sender, data });
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_dclController_SpeedRatioChange", ex);
			}
		}

		/// <summary>
		/// This is meant for the invoke call
		/// Update the speed display
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data"></param>
		private void _updateSpeedDisplay(object sender, EventArgs data)
		{
			try
			{
				SpeedTypeArgs speedData = (SpeedTypeArgs)data;
				// The shown value comes from the event data, not from re-reading the controller.
				_lblSpeedDisplay.Text = speedData.SpeedRatio.ToString() + "%";
				_lblSpeedDisplay.Invalidate();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_dclController_SpeedRatioChange", ex);
			}
		}

		/// <summary>
		/// Handles the OperatingModeChange event from outside this class
		/// If operating mode change when the Speed is 100, we need to disable the speed controls
		/// </summary>
		/// <param name="mode"></param>
		private void _dclController_OperatingModeChange(object sender, OperatingModeTypeArgs mode)
		{
			try
			{
				// While a speed grant is held, mode changes never alter button visibility.
				if (_grantSPEED == null)	// if no speed grant, controls the speed
				{
					Invoke(new EventHandler(_updateOnOperatingModeChange), new object[] { sender, mode });
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_dclController_OperatingModeChange", ex);
			}
		}

		/// <summary>
		/// Operating Mode Change handle - for use when there is no speed grant
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="data"></param>
		private void _updateOnOperatingModeChange(object sender, EventArgs data)
		{
			try
			{
				OperatingModeTypeArgs args = (OperatingModeTypeArgs)data;

				// if change to auto and speed is 100 then disable the speed change buttons
				if ((args.OperatingMode == OperatingModeType.AUTO) && (_dclController.SpeedRatio == 100))
				{
					_disableSpeedChange();
				}
				else
				{
					// change from auto - need to re-enable the speed change buttons
					_enableSpeedChange();
				}
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_updateOnOperatingModeChange", ex);
			}
		}

		/// <summary>
		/// Disables the speed change controls 
		/// </summary>
		private void _disableSpeedChange()
		// This is called to disable the change speed controls if the operating mode is 'Auto'
		// and the speed is '100 %' and there is no speed change grant
		{
			// The buttons are hidden rather than disabled, and the notice takes their place.
			_cmdIncr1.Visible  = false;
			_cmdDecr1.Visible  = false;
			_cmdIncr5.Visible  = false;
			_cmdDecr5.Visible  = false;
			_cmd0.Visible	   = false;
			_cmd25.Visible	   = false;
			_cmd50.Visible	   = false;
			_cmd100.Visible    = false;

			// set up the message about not having the grant visible
			_noGrant.Visible = true;
		}

		/// <summary>
		/// Enables the speed change controls
		/// </summary>
		private void _enableSpeedChange()
		{
			_cmdIncr1.Visible  = true;
			_cmdDecr1.Visible  = true;
			_cmdIncr5.Visible  = true;
			_cmdDecr5.Visible  = true;
			_cmd0.Visible	   = true;
			_cmd25.Visible	   = true;
			_cmd50.Visible	   = true;
			_cmd100.Visible    = true;

			// no longer display the message about not having the grant
			_noGrant.Visible = false;
		}
	}
}
