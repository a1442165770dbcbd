/*
 * Provides the quick-bar entry for task selection. It supplies the entry's up image and, when
 * opened, builds a small TpsTaskForm placed level with the vertical centre of the control that
 * triggered it. The Rapid and Controller passed to the constructor are only stored and handed on
 * to that form. Each opening replaces the stored form, and Dispose releases only the most recent
 * one.
 */
#region Using Directives

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Dcl.Rapid;
using DRAVEVIO.Robotics.Tps.Resources;

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion Using Directives

namespace DRAVEVIO.Robotics.Tps.Controls
{
	public class TpsTaskSet:TpsQuickObject
	{
		private TpsResourceManager _tpsRM;
		private TpsTaskForm _qfrm;
		private Controller _dclController;
		private Rapid _dclRapid;

		#region Constructors (1)

		public TpsTaskSet(Rapid dclRapid, Controller dclController)
		{
			try
			{
				_tpsRM = new TpsResourceManager();
				_dclRapid = dclRapid;
				_dclController = dclController;
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "TpsSpeedSet", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "TpsSpeedSet", ex);
			}
		}

		#endregion Constructors

		#region Methods (4)

		// Public Methods (4) 

		public override void Dispose()
		{
			try
			{
				// _qfrm stays null until CreateOption runs, so disposing earlier does nothing.
				if (_qfrm != null)
				{
					_qfrm.Dispose();
				}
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
				UpImage = _tpsRM.GetImage("TpsQuickSetTaskPanelUp.png");
				DownImage = null;
			}
			catch (GeneralException ex)
			{
				ExceptionHelp.ReThrowException(this, "AddActiveUpAndDownImage", ex);
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "AddActiveUpAndDownImage", ex);
			}
		}

		public override void Init()
		{ }

		public override TpsQuickSetBase CreateOption(Control sender, Control QuickB)
		{
			try
			{
				Rectangle cRect = new Rectangle(0, 0, 0, 0);
				cRect = sender.RectangleToScreen(sender.ClientRectangle);

				// Takes the sender's vertical centre in screen coordinates relative to the quick
				// bar's top; for example, screen Y 300, height 40 and QuickB.Top 100 give 300 + 20
				// - 100 = 220.
				int top = cRect.Y + sender.Height / 2 - QuickB.Top;
				int left = QuickB.Left;

				TpsQuickSetBase.TpsQuickBarInfo qBarInfo =
					new TpsQuickSetBase.TpsQuickBarInfo(top, left, QuickB.Top, 384);
                // Overwrites any earlier form, which is then no longer reachable from Dispose.
                _qfrm = new TpsTaskForm(_dclRapid, _dclController, TpsQuickSetBase.TpsQuickFormModes.Small, qBarInfo);

				return _qfrm;
			}
			catch (Exception ex)
			{
				ExceptionHelp.GenerateException(this, "CreateOption", ex);
				// Rethrows after reporting, so the caller never receives a null form.
				throw;
			}
		}
		#endregion Methods
	}
}
