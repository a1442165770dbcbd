/*
 * Quick-bar entry for speed that keeps a controller reference and, each time its option opens,
 * builds a TpsSpeedForm anchored to the pressed button. CreateOption works out where the form's
 * connecting line meets the quick bar, creates the form, and keeps it so that Dispose can release
 * it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TpsControls;
using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Resources;

namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsSpeedSet.
	/// </summary>
	public class TpsSpeedSet : TpsQuickObject
	{
		TpsResourceManager		_tpsRM;
		/// <summary>
		/// Holds only the latest form, since each CreateOption call overwrites it.
		/// </summary>
		TpsSpeedForm			_qfrm = null;

		private Dcl.Controller	_dclController;

		public TpsSpeedSet(Dcl.Controller dclController)
		{
			try
			{
				_tpsRM = new DRAVEVIO.Robotics.Tps.Resources.TpsResourceManager();
				_dclController = dclController;
			}
			catch (GeneralException gex)
			{
				ExceptionHelp.ReThrowException(this, "TpsSpeedSet", gex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsSpeedSet", ex);
			}
		}

		public override void Dispose()
		{
			try
			{
				// Stays null until CreateOption has run, so the check covers disposal before any
				// form was opened.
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
				UpImage = _tpsRM.GetImage("TpsQuickSetSpeed.png");
				DownImage = null;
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
				// QuickB is TpsQuickCtrl

				Rectangle qsButtonRect = new Rectangle(0, 0, 0, 0);
				qsButtonRect = sender.RectangleToScreen(sender.ClientRectangle);

				// Vertical centre of the button minus the quick bar's top; for example, Y 200 and
				// height 60 with Top 50 gives 200 + 30 - 50 = 180.
				int qbarY = qsButtonRect.Y + sender.Height / 2 - QuickB.Top;
				TpsQuickSetBase.TpsQuickBarInfo qbarInfo = new TpsQuickSetBase.TpsQuickBarInfo(qbarY, 
																QuickB.Left, QuickB.Top, 384);

				// create a speed form
				_qfrm = new TpsSpeedForm(_dclController, TpsQuickSetBase.TpsQuickFormModes.Small, qbarInfo);

				// return the speed form to TpsQuickControlEx
				return _qfrm;
			}
			catch (Exception e)
			{
				ExceptionHelp.GenerateException(this, "CreateOption", e);
				// Rethrows after reporting, so the caller never gets a return value when creation
				// fails.
				throw;
			}
		}
	}
}
