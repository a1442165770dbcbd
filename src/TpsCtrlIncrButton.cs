/*
 * Quickset button that shows the current incremental jog mode as one of five images. The
 * constructor loads the images, sizes the button to the no-increment image and starts the mode at
 * None. Changing IncrementalMode repaints, and OnPaint maps the mode to an image before the base
 * class draws it.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Drawing;
    using DRAVEVIO.Robotics.Controllers.MotionDomain;
    using DRAVEVIO.Robotics.Tps.Resources;

    internal class TpsCtrlIncrButton : TpsCtrlQuicksetButton
    {
        private Image _cmdNoIncr;
        private Image _cmdSmall;
        private Image _cmdMedium;
        private Image _cmdLarge;
        private Image _cmdUserDef;
        private IncrementalModeType _incrementalModeType;

        public TpsCtrlIncrButton()
        {
            try
            {
                this.InitializeComponent();
                // Starts at None, so a new button shows the no-increment image.
                _incrementalModeType = IncrementalModeType.None;
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsCtrlIncrButton", ex);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlIncrButton", ex);
            }
        }

        private void InitializeComponent()
        {
            try
            {
                _cmdNoIncr = ResourceManager.GetImage("TpsQuickSetIncrNo.png");
                _cmdSmall = ResourceManager.GetImage("TpsQuickSetIncrSmallUp.png");
                _cmdMedium = ResourceManager.GetImage("TpsQuickSetIncrMediumUp.png");
                _cmdLarge = ResourceManager.GetImage("TpsQuickSetIncrLargeUp.png");
                _cmdUserDef = ResourceManager.GetImage("TpsQuickSetIncrUserUp.png");
                this.Size = _cmdNoIncr.Size;
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        // Getter and Setter for the IncrementalMode property
        public IncrementalModeType IncrementalMode
        {
            get { return _incrementalModeType; }

            set
            {
                try
                {
                    // Repaints only when the mode actually changes.
                    if (_incrementalModeType != value)
                    {
                        _incrementalModeType = value;

                        // Invalidate to force a repaint
                        this.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    Robotics.Dcl.ExceptionHelp.GenerateException(this, "set IncrementalModeType", ex);
                }
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs paintEventData)
        {
            // set the image to hold the correct image according to the incremental mode
            try
            {
                Image = _cmdNoIncr; // start from the no-increment image

                switch (_incrementalModeType)
                {
                    // Grouped with None, so an unlisted mode value shows the no-increment image.
                    default:
                    case IncrementalModeType.None:
                        Image = _cmdNoIncr;
                        break;

                    case IncrementalModeType.Small:
                        Image = _cmdSmall;
                        break;

                    case IncrementalModeType.Medium:
                        Image = _cmdMedium;
                        break;

                    case IncrementalModeType.Large:
                        Image = _cmdLarge;
                        break;

                    case IncrementalModeType.UserDefined:
                        Image = _cmdUserDef;
                        break;
                }

                // The base draws Image here, so the assignment above must come first.
                base.OnPaint(paintEventData);
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }
    }
}
