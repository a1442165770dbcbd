using System;
using System.Drawing;
using System.Windows.Forms;
using TpsControls;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsStepMode.
	/// </summary>
	public class TpsStepMode : TpsQuickObject
	{
		private TpsResourceManager	_tpsRM;
		private Dcl.Rapid.Rapid		_dclRapid;
		private Dcl.Controller		_dclController;

		private TpsStepModeForm		_qfrm = null;
		/// <summary>
		/// This starts as Small and carries the display mode from one form to the next, since each
		/// CreateOption builds a new form.
		/// </summary>
		private TpsQuickSetBase.TpsQuickFormModes _displayMode = TpsQuickSetBase.TpsQuickFormModes.Small;

		public TpsStepMode(Dcl.Rapid.Rapid dclRapid, Dcl.Controller dclController)
		{
			try
			{
				_tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();

				_dclRapid = dclRapid;
				_dclController = dclController;
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "TpsStepMode", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsStepMode", ex);
			}
		}

		public override void Dispose()
		{
			try
			{
				if (_qfrm != null) { _qfrm.Dispose(); }
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "Dispose", ex);
			}
		}

		public override void AddActiveUpAndDownImage()
		{
			try
			{
				#region Highlhgt depends on Execution mode
				// ExecutionMode is read statically from Rapid. The default branch covers step in
				// and any mode not listed.
				switch(DRAVEVIO.Robotics.Dcl.Rapid.Rapid.ExecutionMode)
				{
					// Step Over
					case Dcl.Rapid.ExecutionMode.StepOver:
					{
						UpImage = _tpsRM.GetImage("stepOver62.png");
						DownImage = null;
					}
					break;
		                
					// Step Out
					case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionMode.StepOut:
					{
						UpImage = _tpsRM.GetImage("stepOut62.png");
						DownImage = null;
					}
					break;
		                
					// Step MoveInstr
					case DRAVEVIO.Robotics.Dcl.Rapid.ExecutionMode.StepNextMoveInstruction:
					{
						UpImage = _tpsRM.GetImage("stepNextMove62.png");
						DownImage = null;
					}
					break;
		                
					// Step In
					default:
					{
						UpImage = _tpsRM.GetImage("stepIn62.png");
						DownImage = null;
					}
					break;
				}
				#endregion

			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "AddActiveUpAndDownImage", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "AddActiveUpAndDownImage", ex);
			}
		}
		public override void Init()
		{
		}
		public override TpsQuickSetBase CreateOption(Control sender, Control QuickB)
		{
			try
			{
				// sender is TpsQuickPictureBoxEx where the URL is specifed in QuickBar.xml
				// QuickB is the TpsQuickCtrl

				// Form height is 384
				Rectangle qsButtonRect = new Rectangle(0, 0, 0, 0);
				qsButtonRect = sender.RectangleToScreen(sender.ClientRectangle);

				int qbarY = qsButtonRect.Y + sender.Height / 2 - QuickB.Top;
				TpsQuickSetBase.TpsQuickBarInfo qbarInfo = new TpsQuickSetBase.TpsQuickBarInfo(qbarY, 
					QuickB.Left, QuickB.Top, 384);

				// Previously having quick set buttons was handle by "a singleton quickset form shared
				// between multiple instances of QuickSetBase objects" hence the previous values were
				// remember for next invocation, however, TPS QuickSet design has "one-Quickset-Form -per- 
				// QuickSet-object" implementation.  So, this special case is handled by passing the
				// display mode from the last invoke to the new invoke

				// create a step mode form
				_qfrm = new TpsStepModeForm(_dclRapid, _dclController, _displayMode, qbarInfo);

				// The layout logic of a QuickBar form (The slide-out menu buttons for StepIn, Goto..etc) requires
				// the calling button (StepIn/Goto) which is stored in the TpsQuickSetBase.QuickBarButton property 
				// This is then used to locate current button.Y location and place the 
				// QuickBar slideout menu at appropriate location.

				// Pass the quickbar menu 'open' button - this is used to locate the 'location' of the buttons
				_qfrm.QuickBarButton = sender;

				// return the step mode form to TpsQuickControlEx
				return _qfrm;
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "CreateOption", e);
				// The exception is rethrown so the caller never receives a missing form.
				throw;
			}
		}

		public override void CloseOption()
		{
			// retain the current display mode before closing down
			try
			{
				// The mode is read before base.CloseOption runs, while the form still holds it.
				// The next CreateOption passes it on.
				if (_qfrm != null) { _displayMode = _qfrm.Mode; }

				base.CloseOption();
			}
			catch(Exception e)
			{
				ExceptionHelp.GenerateException(this, "CloseOption", e);
			}
		}
	}
}
