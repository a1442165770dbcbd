/*
 * Drives the quick-set bar entry for incremental jogging, keeping the bar button's images matched
 * to the jogging object's active increment and building the option form on request. When Jogging
 * raises IncrementalModeTypeChanged, the handler reads ActiveIncrement, setImage chooses UpImage
 * and DownImage, and the copy onto the button is invoked through _guiControl. CreateOption builds
 * a TpsIncrModeForm in the remembered display mode, and CloseOption saves that form's mode for the
 * next opening. Dispose removes the event subscription and releases the form and the invoke
 * control.
 */
namespace DRAVEVIO.Robotics.Tps.Controls {
	using System;
	using DRAVEVIO.Robotics.Tps.Resources;
	using DRAVEVIO.Robotics.Dcl;
	using System.Drawing;
	using System.Windows.Forms;
	using DRAVEVIO.Robotics.Controllers.Messaging;
	using DRAVEVIO.Robotics.Controllers.MotionDomain;
	using DRAVEVIO.Robotics.Tps.Windows.Forms;
	using DRAVEVIO.Robotics.Controllers.RapidDomain;
	using DRAVEVIO.Robotics.Controllers.ConfigurationDomain;
	using Controls;

	internal class TpsIncrMode : TpsQuickObject {
		private TpsResourceManager _tpsRM;
		private TpsIncrModeForm _qfrm;
		private Jogging _dclJogging;
		private TpsControl _guiControl;
		/// <summary>
		/// Starts as Small, and after each CloseOption it holds whatever mode the last option form
		/// ended in.
		/// </summary>
		private TpsQuickSetBase.TpsQuickFormModes _displayMode = TpsQuickSetBase.TpsQuickFormModes.Small;

		public TpsIncrMode(Jogging dclJogging) {
			try {
				_tpsRM = new TpsResourceManager();
				// Serves only as the Invoke target, so button image changes run on the thread that
				// owns this control.
				_guiControl = new DRAVEVIO.Robotics.Tps.Windows.Forms.TpsControl();
				_dclJogging = dclJogging;
				// Delegate equality compares target and method, so the removal in Dispose with a
				// new EventHandler detaches this same handler.
				_dclJogging.IncrementalModeTypeChanged += new EventHandler(Jogging_IncrementalModeChange);
			} catch (DRAVEVIO.Robotics.GeneralException ge) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsIncrMode", ge);
			} catch (System.Exception e) {
				ExceptionHelp.GenerateException(this, "TpsIncrMode", e);
			}
		} // TpsIncrMode
	
		public override void Dispose() {
			try {
				if (_qfrm != null) {
					_qfrm.Dispose();
				}
				_dclJogging.IncrementalModeTypeChanged -= new EventHandler(Jogging_IncrementalModeChange);
				_dclJogging = null;
				if (_guiControl != null) {
					_guiControl.Dispose();
				}
				_guiControl = null;
			} catch (DRAVEVIO.Robotics.GeneralException ge) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "Dispose", ge);
			} catch (System.Exception e) {
				ExceptionHelp.GenerateException(this, "Dispose", e);
			}
		} // Dispose

		/// <summary>
		/// updates the button if the jogging mode changes
		/// </summary>
		private void Jogging_IncrementalModeChange(Object sender, EventArgs args) {
			try {
				// After Dispose has cleared the field, a late event does nothing here.
				if (_dclJogging != null) {
					updateButtonImage(_dclJogging.ActiveIncrement );
				}
			} catch (System.Exception e) {
				ExceptionHelp.HandleException(this, "Jogging_IncrementalModeChange", e);
			}
		} // Jogging_IncrementalModeChange

		private void updateButtonImage(IncrementalModeType type) {
			try {
				// Before a bar button exists, the event changes neither the images nor the button.
				if(Button != null){
					setImage(type);
 					// The images are chosen on the calling thread, and only the assignment to the
 					// button is marshalled. Invoke blocks until _updateButtonImage has run,
 					// receiving null as both sender and args.
 					_guiControl.Invoke(new EventHandler(_updateButtonImage), new object[] {null, null});
				}
			} catch (GeneralException ge) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "updateButtonImage", ge);
			} catch (Exception e) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "updateButtonImage", e);
			}
		} // updateButtonImage

		private void _updateButtonImage(object sender, EventArgs args){
			try{
                ((TpsCtrlPicButtonEx)Button).UpImage = UpImage;
				((TpsCtrlPicButtonEx)Button).DownImage = DownImage;
			}catch(Exception e){
				// The cast throws if Button is not a TpsCtrlPicButtonEx, and that exception goes
				// to GenerateException.
				ExceptionHelp.GenerateException(this, "_Jogging_IncrementalModeChange", e);
			}
		} // _updateButtonImage

		private void setImage(DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType type) {
			try {
				// Up and down images are the same file in every case, and any mode value not
				// listed falls back to the Small image.
				switch (type) {
					case DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType.None:
						UpImage = _tpsRM.GetImage("TpsQuickSetIncrNo.png");
						DownImage = _tpsRM.GetImage("TpsQuickSetIncrNo.png");
						break;
					case DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType.Small:
						UpImage = _tpsRM.GetImage("TpsQuickSetIncrSmallUp.png");
						DownImage = _tpsRM.GetImage("TpsQuickSetIncrSmallUp.png");
						break;
					case DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType.Medium:
						UpImage = _tpsRM.GetImage("TpsQuickSetIncrMediumUp.png");
						DownImage = _tpsRM.GetImage("TpsQuickSetIncrMediumUp.png");
						break;
					case DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType.Large:
						UpImage = _tpsRM.GetImage("TpsQuickSetIncrLargeUp.png");
						DownImage = _tpsRM.GetImage("TpsQuickSetIncrLargeUp.png");
						break;
					case DRAVEVIO.Robotics.Controllers.MotionDomain.IncrementalModeType.User:
						UpImage = _tpsRM.GetImage("TpsQuickSetIncrUserUp.png");
						DownImage = _tpsRM.GetImage("TpsQuickSetIncrUserUp.png");
						break;
					default:
						UpImage = _tpsRM.GetImage("TpsQuickSetIncrSmallUp.png");
						DownImage = _tpsRM.GetImage("TpsQuickSetIncrSmallUp.png");
						break;
				}
			} catch (System.Exception e) {
				ExceptionHelp.GenerateException(this, "setImage", e);
			}
		} // setImage
		
		///<summary>
		///Set the correct button appearence.
		///</summary>
		public override void AddActiveUpAndDownImage() {
			try {
				// Reads the increment directly instead of waiting for a change event, so the
				// images are correct before the first event.
				setImage(_dclJogging.ActiveIncrement);
			} catch (DRAVEVIO.Robotics.GeneralException ge) {
				ExceptionHelp.ReThrowException(this, "AddActiveUpAndDownImage", ge);
			} catch (System.Exception e) {
				ExceptionHelp.GenerateException(this, "AddActiveUpAndDownImage", e);
			}
		} // AddActiveUpAndDownImage

		public override void Init() {
 		} // Init

		public override TpsQuickSetBase CreateOption(Control sender, Control QuickB) {
			try {
				// Retrieve bounds of the quickb.bar button
				Rectangle senderBounds = new Rectangle (0, 0, 0, 0);
				// The initial empty rectangle is overwritten here. With the button at screen Y
				// 100, height 60 and QuickB.Top 40, arrow_midy is 100 + 30 - 40 = 90, the button's
				// midpoint measured from the top of the bar, using integer division.
				senderBounds = sender.RectangleToScreen (sender.ClientRectangle);

				// Calculate the coordinates for the arrow of the option ui, need to be a little tricky here...
				int arrow_midy = senderBounds.Y + sender.Height / 2 - QuickB.Top;

				// Create quickformbar info
				DRAVEVIO.Robotics.Tps.Controls.TpsQuickSetBase.TpsQuickBarInfo barInfo =
					new DRAVEVIO.Robotics.Tps.Controls.TpsQuickSetBase.TpsQuickBarInfo(
					arrow_midy, QuickB.Left, QuickB.Top, 384);

				// Create option form
				_qfrm = new TpsIncrModeForm(
					this._dclJogging, _displayMode, barInfo);
				_qfrm.QuickBarButton = sender;

				// The form is kept in _qfrm so that CloseOption can read its Mode and Dispose can
				// release it.
				return _qfrm;
			} catch (GeneralException ge) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "CreateOption", ge);
				throw;
			} catch (Exception e) {
				DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "CreateOption", e);
				throw;
			}
		} // CreateOption

		public override void CloseOption() {
			try{
				if(_qfrm != null){
					// The form's mode is saved before base.CloseOption runs, so the next
					// CreateOption reopens it in the same mode.
					_displayMode = _qfrm.Mode;
				}
				base.CloseOption();
			} catch (Exception e) {
				ExceptionHelp.GenerateException(this, "CloseOption", e);
			}
		} // CloseOption
	}
}
