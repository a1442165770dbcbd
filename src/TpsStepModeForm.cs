/*
 * Builds a quick-set panel of four picture buttons, one for each RAPID step execution mode, and
 * marks the button for the current mode with a connection line drawn to the quick bar. The
 * constructor creates the buttons, runs Init and then draws the line for the active mode. At that
 * point _prevCtrl is still null, so nothing is erased. A click copies the button's image onto the
 * quick bar button and records which button was active. It then sets Rapid.ExecutionMode from the
 * button's Tag, broadcasts a StepModeChanged reflection message, and repaints the old line in the
 * background colour before drawing the new one.
 */
#region Using Directives

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Resources;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives

namespace DRAVEVIO.Robotics.Tps.Controls
{
	public class TpsStepModeForm: TpsQuickSetBase
	{
		#region Fields (10)

		private Controller.Grant _grantDEBUG;
		private TpsResourceManager _tpsRM;
		private Rapid _dclRapid;
		private Controller _dclController;
		private TpsCtrlPicButtonEx _prevCtrl;
		private TpsCtrlPicButtonEx _cmdStepOver;
		private TpsCtrlPicButtonEx _cmdStepOut;
		private TpsCtrlPicButtonEx _cmdNextMove;
		private TpsCtrlPicButtonEx _cmdStepIn;
		private TafReflectionMessage _msgStepMode = null;

		#endregion Fields

		#region Constructors (1)

		public TpsStepModeForm(Rapid dclRapid, Controller dclController,
			TpsQuickFormModes mode, TpsQuickBarInfo qBarInfo)
			: base(mode, qBarInfo)
		{
			try
			{
				_tpsRM = new TpsResourceManager();
				_dclRapid = dclRapid;
				_dclController = dclController;
				// The result is kept in _grantDEBUG, and uas_listView_Click treats a null result
				// as access denied.
				_grantDEBUG = _dclController.CheckUASRights("UAS_RAPID_DEBUG");

				// The buttons must exist before _GetActiveButton runs; otherwise it returns a null
				// field and no line is drawn.
				_createControlsAndAdjustDerived();
				CmdHalfOrDoubleVisible = false;
				Init();
				// Only the current mode's line is drawn here because the previous control is null;
				// a mode outside the four step modes also yields null and draws nothing.
				_DrawLineAndErasePrev(_prevCtrl, _GetActiveButton());
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "TpsStepModeForm", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsStepModeForm", ex);
			}
		}

		#endregion Constructors

		#region Methods (7)

		// Protected Methods (1) 

		protected override void Dispose(bool disposing)
		{
			try
			{
				// The IsDisposed guard keeps a second Dispose call from disposing the buttons or
				// the base form again.
				if (!IsDisposed)
				{
					if (disposing)
					{
						DclConsole.WriteLine("[TpsStepModeForm]::Dispose !!!");
						// Each button is disposed and its field cleared, so _GetActiveButton
						// returns null afterwards.
						if (_cmdStepIn != null)
						{
							_cmdStepIn.Dispose();
						}
						_cmdStepIn = null;
						if (_cmdStepOut != null)
						{
							_cmdStepOut.Dispose();
						}
						_cmdStepOut = null;
						if (_cmdStepOver != null)
						{
							_cmdStepOver.Dispose();
						}
						_cmdStepOver = null;
						if (_cmdNextMove != null)
						{
							_cmdNextMove.Dispose();
						}
						_cmdNextMove = null;
						if (_msgStepMode != null)
						{
							_msgStepMode = null;
						}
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
		/// Erases the old line first by repainting it in BackColor, then draws the new one in
		/// BorderColor. The order matters because every path shares its final segment to the quick
		/// bar, and erasing second would wipe that segment out. Clicking the already active button
		/// therefore erases its line and draws it again.
		/// </summary>
		private void _DrawLineAndErasePrev(TpsCtrlPicButtonEx ctrlPrev, TpsCtrlPicButtonEx ctrlCur)
		{
			try
			{
				if (ctrlPrev != null)
				{
					ctrlPrev.ConnectionLineColor = BackColor;
					_ConnectButton(ctrlPrev, BackColor);
				}
				if (ctrlCur != null)
				{
					ctrlCur.ConnectionLineColor = BorderColor;
					_ConnectButton(ctrlCur, BorderColor);
				}
				DrawBorderHole();
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_DrawLineAndErasePrev", ex);
			}
		}

		/// <summary>
		/// Draws a three-segment polyline: right from the button's connection point to the right
		/// border offset, vertically to the quick bar's connect Y, then right to the form's edge.
		/// For example, with Width 400, RightBorderOffset 20, a connection point (150,60) and
		/// QBarConnectY 200, the points are (150,60), (380,60), (380,200), (400,200).
		/// </summary>
		private void _ConnectButton(TpsCtrlPicButtonEx btn, Color color)
		{
			try
			{
				Point ptLineEndFirst = btn.ConnectionLineConnectPoint;
				Point ptLineEndSec = new Point(Width - RightBorderOffset,
					ptLineEndFirst.Y);
				Point ptLineEndThird = new Point(ptLineEndSec.X, _tpsQuickBarInfo.QBarConnectY);
				Point ptLineEndFourth = new Point(Width, ptLineEndThird.Y);

				Point[] pointList;
				pointList = new Point[4] { ptLineEndFirst, ptLineEndSec,
					ptLineEndThird, ptLineEndFourth };
				btn.ConnectionLineColor = color;
				DrawLine(color, pointList);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_ConnectButton", ex);
			}
		}

		/// <summary>
		/// Derives the button from the current execution mode rather than from stored state; any
		/// mode other than the four step modes returns null.
		/// </summary>
		private TpsCtrlPicButtonEx _GetActiveButton()
		{
			try
			{
				TpsCtrlPicButtonEx ctrlActive = null;

				switch (Rapid.ExecutionMode)
				{
					case ExecutionMode.StepIn:
						ctrlActive = _cmdStepIn;
						break;
					case ExecutionMode.StepOut:
						ctrlActive = _cmdStepOut;
						break;
					case ExecutionMode.StepMove:
						ctrlActive = _cmdNextMove;
						break;
					case ExecutionMode.StepOver:
						ctrlActive = _cmdStepOver;
						break;
				}

				return ctrlActive;
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_GetActiveButton", ex);
				// Rethrows after reporting, so a failure is not mistaken for a null "no active
				// button" result.
				throw;
			}
		}

		/// <summary>
		/// Stacks the four buttons in one centred column, each placed cmdSizeHeight + 2 * vOffset
		/// below the previous one. For example, with TopBorderOffset 30 and a 62-pixel image
		/// height, the tops are 35, 117, 199 and 281.
		/// </summary>
		private void _createControlsAndAdjustDerived()
		{
			try
			{
				int vOffset = 10;
				int top = TopBorderOffset + 5;

				// StepIn Button
				_cmdStepIn = new TpsCtrlPicButtonEx();
				_cmdStepIn.UpImage = _tpsRM.GetImage("stepIn62.png");
				_cmdStepIn.DownImage = null;
				// The StepIn image height spaces all four buttons, so a taller image on a later
				// button would overlap the one below it.
				int cmdSizeHeight = _cmdStepIn.UpImage.Height;
				_cmdStepIn.Text = _tpsRM.GetString("QUICKSE_TXT_STEPIN");
				// (Width_Col - width) / 2 centres the button in the column; integer division drops
				// an odd pixel.
				_cmdStepIn.Location = new Point(
					(Width_Col - _cmdStepIn.Width) / 2, top);
				// TpsQuickSetBase BackgrounCtrl Layout
				_cmdStepIn.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.bottom;
				_cmdStepIn.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.right;
				_cmdStepIn.ConnectionLineWidth = BorderWidth;
				// Starting in BackColor keeps every connection line invisible until
				// _DrawLineAndErasePrev paints the active one.
				_cmdStepIn.ConnectionLineColor = BackColor;
				// All four buttons share one handler, which tells them apart only by their Tag.
				_cmdStepIn.Click += new EventHandler(_OnStepModeButtonsClick);
				// The Tag holds the ExecutionMode that the click handler unboxes and applies, so
				// it must stay an ExecutionMode value.
				_cmdStepIn.Tag = ExecutionMode.StepIn;
				AnchorRightAdd(_cmdStepIn);
				Controls.Add(_cmdStepIn);

				// StepOut Button
				_cmdStepOut = new TpsCtrlPicButtonEx();
				_cmdStepOut.UpImage = _tpsRM.GetImage("stepOut62.png");
				_cmdStepOut.DownImage = null;
				_cmdStepOut.Text = _tpsRM.GetString("QUICKSE_TXT_STEPOUT");
				_cmdStepOut.Location = new Point(
					(Width_Col - _cmdStepOut.Width) / 2, top + cmdSizeHeight + 2 * vOffset);
				// TpsQuickSetBase BackgrounCtrl Layout
				_cmdStepOut.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.bottom;
				_cmdStepOut.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.right;
				_cmdStepOut.ConnectionLineWidth = BorderWidth;
				_cmdStepOut.ConnectionLineColor = BackColor;
				_cmdStepOut.Click += new EventHandler(_OnStepModeButtonsClick);
				_cmdStepOut.Tag = ExecutionMode.StepOut;
				AnchorRightAdd(_cmdStepOut);
				Controls.Add(_cmdStepOut);

				// StepOver Button
				_cmdStepOver = new TpsCtrlPicButtonEx();
				_cmdStepOver.UpImage = _tpsRM.GetImage("stepOver62.png");
				_cmdStepOver.DownImage = null;
				_cmdStepOver.Text = _tpsRM.GetString("QUICKSE_TXT_STEPOVER");
				_cmdStepOver.Location = new Point(
					(Width_Col - _cmdStepOver.Width) / 2, top + 2 * cmdSizeHeight + 2 * 2 * vOffset);
				// TpsQuickSetBase BackgrounCtrl Layout
				_cmdStepOver.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.bottom;
				_cmdStepOver.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.right;
				_cmdStepOver.ConnectionLineWidth = BorderWidth;
				_cmdStepOver.ConnectionLineColor = BackColor;
				_cmdStepOver.Click += new EventHandler(_OnStepModeButtonsClick);
				_cmdStepOver.Tag = ExecutionMode.StepOver;
				AnchorRightAdd(_cmdStepOver);
				Controls.Add(_cmdStepOver);

				// StepNextMove Button
				_cmdNextMove = new TpsCtrlPicButtonEx();
				_cmdNextMove.UpImage = _tpsRM.GetImage("stepNextMove62.png");
				_cmdNextMove.DownImage = null;
				_cmdNextMove.Text = _tpsRM.GetString("QUICKSE_TXT_STEPNEXT");
				_cmdNextMove.Location = new Point(
					(Width_Col - _cmdNextMove.Width) / 2, top + 3 * cmdSizeHeight + 2* 3 * vOffset);
				// TpsQuickSetBase BackgrounCtrl Layout
				_cmdNextMove.TextPos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExTextPos.bottom;
				_cmdNextMove.ConnectionLinePos = TpsCtrlPicButtonEx.TpsCtrlPicButtonExConnectionLinePos.right;
				_cmdNextMove.ConnectionLineWidth = BorderWidth;
				_cmdNextMove.ConnectionLineColor = BackColor;
				_cmdNextMove.Click += new EventHandler(_OnStepModeButtonsClick);
				_cmdNextMove.Tag = ExecutionMode.StepMove;
				AnchorRightAdd(_cmdNextMove);
				Controls.Add(_cmdNextMove);

				LeftCaption = _tpsRM.GetString("QUICKSE_TXT_SELPRG");
				RightCaption = _tpsRM.GetString("QUICKSE_TXT_STEPTITLE");
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_createControlsAndAdjustDerived", ex);
			}
		}

		private void _OnStepModeButtonsClick(object sender, EventArgs e)
		{
			try
			{
				TpsCtrlPicButtonEx ctrl = (TpsCtrlPicButtonEx)sender;
				((TpsCtrlPicButtonEx)QuickBarButton).UpImage = ctrl.UpImage;
				((TpsCtrlPicButtonEx)QuickBarButton).DownImage = (ctrl.DownImage == null ? ctrl.UpImage : ctrl.DownImage);

				// The previous button must be read before the mode changes, because
				// _GetActiveButton derives it from the current mode.
				_prevCtrl = _GetActiveButton();

				Rapid.ExecutionMode = (ExecutionMode)ctrl.Tag;

				// The message is created on the first click and reused for every later one.
				if (_msgStepMode == null)
				{
					_msgStepMode = new TafReflectionMessage("QUICKSETSTEPMODE", "StepModeChanged");
				}
				TafReflector.SendTafReflectorMessage(_msgStepMode);

				_DrawLineAndErasePrev(_prevCtrl, ctrl);
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "_OnStepModeButtonsClick", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "_OnStepModeButtonsClick", ex);
			}
		}

		private void uas_listView_Click(object sender, EventArgs e)
		{
			// A null grant from the UAS_RAPID_DEBUG check shows an access-denied box; with a grant
			// the click does nothing.
			if (_grantDEBUG == null)
			{
				GTPUMessageBox.Show(this, null,
					_tpsRM.GetString("VIEWUAS_TXT_ACCDENIEDMSG"),
					_tpsRM.GetString("VIEWUAS_TXT_ACCDENIED"),
					MessageBoxIcon.Asterisk,
					MessageBoxButtons.OK);
			}
		}

		#endregion Methods
	}
}
