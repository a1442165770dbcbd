/*
 * Quickset button that shows one of two images for a supervision on/off flag. The constructor
 * loads both images and sizes the button to the "on" image. Setting MotionSupervision repaints
 * only on a real change, and OnPaint picks the image before the base class draws it.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Drawing;

    internal class MotionSupervisionButton : TpsCtrlQuicksetButton
    {
        private Image _cmdOn;
        private Image _cmdOff;
        private bool _bMotionSupervision;

        public MotionSupervisionButton()
        {
            try
            {
                InitializeComponent();

                // Starts in the on state, matching the image that set the size.
                _bMotionSupervision = true;
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                // GeneralException goes to ReThrowException; any other exception goes to
                // GenerateException.
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "MotionSupervisionButton", ex);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "MotionSupervisionButton", ex);
            }
        }

        private void InitializeComponent()
        {
            try
            {
                _cmdOn = ResourceManager.GetImage("SupervisionOnUp.png");
                _cmdOff = ResourceManager.GetImage("SupervisionOffUp.png");
                this.Size = _cmdOn.Size;

            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        public bool MotionSupervision
        {
            get { return _bMotionSupervision; }

            set
            {
                try
                {
                    if (_bMotionSupervision != value)
                    {
                        _bMotionSupervision = value;

                        // Invalidate to force a repaint
                        this.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    Robotics.Dcl.ExceptionHelp.GenerateException(this, "set MotionSupervision", ex);
                }
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs paintEventData)
        {
            try
            {
                if (_bMotionSupervision)
                {
                    // The base OnPaint draws whatever Image holds, so it has to be set before the
                    // call below.
                    Image = _cmdOn;
                }
                else
                {
                    Image = _cmdOff;
                }

                base.OnPaint(paintEventData);
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }
    }
}
