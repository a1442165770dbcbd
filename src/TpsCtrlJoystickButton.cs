/*
 * Quickset button that shows a motion mode as one of six images. The images load once in the
 * constructor and the button takes the linear image's size. OnPaint maps the current mode to an
 * image before the base class draws it, and changing MotionMode repaints.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Drawing;
    using DRAVEVIO.Robotics.Dcl.Motion;

    internal class TpsCtrlJoystickButton : TpsCtrlQuicksetButton
    {
        private Image _imageAxes1_3;
        private Image _imageAxes4_6;
        private Image _imageAxes7_9;
        private Image _imageLinear;
        private Image _imageReorient;
        private Image _imageArm;
        private MotionModeType _motionModeType;

        public TpsCtrlJoystickButton(MotionModeType mode)
        {
            try
            {
                this.InitializeComponent();
                // Stored after the images load; the image is chosen only when painting.
                this._motionModeType = mode;
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsCtrlJoystickButton", ex);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlJoystickButton", ex);
            }
        }

        private void InitializeComponent()
        {
            try
            {
                _imageAxes1_3 = ResourceManager.GetImage("TpsQuickSetMotionAxis13.png");
                _imageAxes4_6 = ResourceManager.GetImage("TpsQuickSetMotionAxis46.png");
                _imageAxes7_9 = ResourceManager.GetImage("TpsQuickSetMotionAxis79.png");
                _imageLinear = ResourceManager.GetImage("TpsQuickSetMotionLinear.png");
                _imageReorient = ResourceManager.GetImage("TpsQuickSetMotionReorient.png");
                _imageArm = ResourceManager.GetImage("TpsQuickSetMotionArm.png");
                this.Size = _imageLinear.Size;
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        public MotionModeType MotionMode
        {
            get { return _motionModeType; }
            set
            {
                try
                {
                    // Repaints only when the mode changes.
                    if (_motionModeType != value)
                    {
                        _motionModeType = value;

                        // Invalidate to force a repaint
                        this.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    Robotics.Dcl.ExceptionHelp.GenerateException(this, "set MotionMode", ex);
                }
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs paintEventData)
        {
            // set the Image to hold the correct image according to the motion mode
            try
            {
                // The switch below has no default, so any mode not listed keeps this linear image.
                Image = _imageLinear;

                switch (_motionModeType)
                {
                    // The all mode shares the linear image with the fallback above.
                    case MotionModeType.all: // Default is Linear motion
                        Image = _imageLinear;
                        break;

                    case MotionModeType.reorient:
                        Image = _imageReorient;
                        break;

                    case MotionModeType.joint_1_3:
                        Image = _imageAxes1_3;
                        break;

                    case MotionModeType.joint_4_6:
                        Image = _imageAxes4_6;
                        break;

                    case MotionModeType.joint_7_9:
                        Image = _imageAxes7_9;
                        break;

                    case MotionModeType.AdvancedJog:
                        Image = _imageArm;
                        break;
                }

                // The base draws the image chosen above.
                base.OnPaint(paintEventData);
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }
    }
}
