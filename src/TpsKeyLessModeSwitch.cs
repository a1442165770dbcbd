/*
 * Provides a quick-bar entry for the operating mode. It keeps the quick-bar button's image in step
 * with the controller's mode and, when opened, builds a TpsKeyLessModeSwitchForm positioned
 * against that button. Mode change events are run through a private TpsControl's Invoke before
 * UpdateButtonState picks one of three images and pushes it to Button. Dispose releases the form,
 * the helper control and the event subscription.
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
    public class TpsKeyLessModeSwitch : TpsQuickObject
    {
        private TpsResourceManager _tpsRM = null;
        /// <summary>
        /// Holds the form most recently built by CreateOption; Dispose disposes this one.
        /// </summary>
        private TpsKeyLessModeSwitchForm _qfrm = null;
        private Controller _dclController = null;
        /// <summary>
        /// Used only as the Invoke target in OnOperatingModeChange, so mode updates run on that
        /// control's thread.
        /// </summary>
        private TpsControl _guiControl = null;

        #region Constructor
        public TpsKeyLessModeSwitch(Controller dclController)
        {
            try
            {
                _tpsRM = new TpsResourceManager();
                _dclController = dclController;
                _guiControl = new TpsControl();
                //
                // Add event handler for controller events.
                _dclController.OperatingModeChange
                    += new Controller.OperatingModeChangeHandler(OnOperatingModeChange);
            }
            catch (GeneralException dclGeneralException)
            {
                ExceptionHelp.ReThrowException(this, "TpsKeyLessModeSwitch", dclGeneralException);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "TpsKeyLessModeSwitch", exc);
            }
        } // constructor END
        #endregion Constructor
        #region Methods
        #region Public
        /// <summary>
        /// The order is: form, helper control, then unsubscribe. Removing a fresh delegate detaches
        /// the one added in the constructor, because removal matches on target object and method.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (_qfrm != null)
                    _qfrm.Dispose();
                if (_guiControl != null)
                    _guiControl.Dispose();
                _guiControl = null;
                //unsubscribe event handlers
                if(_dclController != null)
                    _dclController.OperatingModeChange
                        -= new Controller.OperatingModeChangeHandler(OnOperatingModeChange);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "Dispose", exc);
            }
        } // Dispose END
        /// <summary>
        /// Clears DownImage and sets UpImage for the current mode. If the mode has no image below,
        /// UpImage keeps its previous value.
        /// </summary>
        public override void AddActiveUpAndDownImage()
        {
            try
            {
                DownImage = null;
                UpdateButtonState();
            }
            catch (GeneralException eGE)
            {
                ExceptionHelp.ReThrowException(this, "AddActiveUpAndDownImage", eGE);
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "AddActiveUpAndDownImage", exc);
            }
        } // AddActiveUpAndDownImage END
        public override void Init()
        {
        } // Init END
        //
        // Create and fill option window.
        //
        public override TpsQuickSetBase CreateOption(Control sender, Control QuickB)
        {
            try
            {
                Rectangle bounds = new Rectangle(0, 0, 0, 0);

                // Calculate offset from top of actual button to equal offset in quickset menu.		
                bounds = sender.RectangleToScreen(sender.ClientRectangle);
                // The offset is the sender's vertical centre in screen coordinates minus
                // QuickB.Top. Example: screen top 500, height 40 and QuickB.Top 100 give
                // 500+20-100=420.
                int offset = bounds.Y + sender.Height / 2 - QuickB.Top;
                // Create quickmenu databar info
                TpsQuickSetBase.TpsQuickBarInfo qBarInfo = new TpsQuickSetBase.TpsQuickBarInfo(offset, QuickB.Left, QuickB.Top, 384);
                // Create quickmenu form
                _qfrm = new TpsKeyLessModeSwitchForm(this._dclController, TpsQuickSetBase.TpsQuickFormModes.Small, qBarInfo);
                _qfrm.QuickBarButton = sender;

                return _qfrm;
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "CreateOption", exc);
                // The exception is rethrown after GenerateException, so no form is returned on
                // failure.
                throw;
            }
        } // CreateOption END
        
        #endregion
        #region Private
        private void OnOperatingModeChange(object sender, Controller.OperatingModeTypeArgs mode)
        {
            try
            {
                // Invoke waits for OnOperatingModeChangeUI to finish on _guiControl's thread. The
                // UI method reads the mode from the controller, not from the args.
                this._guiControl.Invoke(new EventHandler(OnOperatingModeChangeUI), new object[] { sender, mode });
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "OnOperatingModeChange", exc);
            }
        } // OnOperatingModeChange END
        private void OnOperatingModeChangeUI(object sender, EventArgs data)
        {
            try
            {
                UpdateButtonState();
                // Button may be null. UpImage still keeps the new image in that case.
                if (Button != null)
                    ((TpsCtrlPicButtonEx)Button).UpImage = UpImage;
            }
            catch (Exception exc)
            {
                ExceptionHelp.GenerateException(this, "OnOperatingModeChangeUI", exc);
            }
        } // OnOperatingModeChangeUI END
        /// <summary>
        /// A mode outside the three cases leaves currentImage null, so the previous UpImage stays
        /// in place.
        /// </summary>
        private void UpdateButtonState()
        {
            Image currentImage = null;
            switch (_dclController.OperatingMode)
            {
                case Controller.OperatingModeType.Automatic:
                    currentImage = _tpsRM.GetImage("TpsQuickSetKeyLessMenuAuto.png");
                    break;
                case Controller.OperatingModeType.Manual:
                    currentImage = _tpsRM.GetImage("TpsQuickSetKeyLessMenuManual.png");
                    break;
                case Controller.OperatingModeType.ManualFullSpeed:
                    currentImage = _tpsRM.GetImage("TpsQuickSetKeyLessMenuManualFS.png");
                    break;
                default:
                    break;
            }
            if (currentImage != null)
            {
                UpImage = currentImage;
            }
        } // UpdateButtonState END
        #endregion
        #endregion Methods
    } // TpsKeyLessModeSwitch END
}
