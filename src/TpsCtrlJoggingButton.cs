/*
 * Quickset button that shows a mechanical unit type as a robot, multi-axis or single-axis image,
 * each with a pressed and an unpressed variant. It stores no images and asks TpsMechUnitImage for
 * one on each request, and the button is sized from the unpressed robot image. Setting MechType
 * repaints on change. OnPaint picks the variant from the base press and selection flags, then the
 * base class draws it, and ImageUp and ImageDown expose the same type-to-image mapping outside
 * painting.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Drawing;
    using DRAVEVIO.Robotics.Controllers.MotionDomain;
    using DRAVEVIO.Robotics.Tps.Resources;

    internal class TpsCtrlJoggingButton : TpsCtrlQuicksetButton
    {
        /// <summary>
        /// Set to Robot by the constructor.
        /// </summary>
        private MechanicalUnitType _mechUnitType;

        public Image ImageUp
        {
            get
            {
                // External shares the multi-axis image, as in OnPaint. Every type other than
                // Robot, MultiAxisMechUnit and External falls through to the single-axis image.
                if (this._mechUnitType == MechanicalUnitType.Robot)
                    return TpsMechUnitImage.TCPRobotButtonImage(false);
                else if (this._mechUnitType == MechanicalUnitType.MultiAxisMechUnit || this._mechUnitType == MechanicalUnitType.External)
                    return TpsMechUnitImage.ExtMultiAxisButtonImage(false);
                else
                    return TpsMechUnitImage.ExtSingleAxisButtonImage(false);
            }
        }

        /// <summary>
        /// Pressed counterpart of ImageUp, with the same type-to-image mapping.
        /// </summary>
        public Image ImageDown
        {
            get
            {
                if (this._mechUnitType == MechanicalUnitType.Robot)
                    return TpsMechUnitImage.TCPRobotButtonImage(true);
                else if (this._mechUnitType == MechanicalUnitType.MultiAxisMechUnit || this._mechUnitType == MechanicalUnitType.External)
                    return TpsMechUnitImage.ExtMultiAxisButtonImage(true);
                else
                    return TpsMechUnitImage.ExtSingleAxisButtonImage(true);
            }
        }


        public TpsCtrlJoggingButton()
        {
            try
            {
                this.InitializeComponent();
                // Set after InitializeComponent, which sizes from the robot image regardless of
                // this field.
                this._mechUnitType = MechanicalUnitType.Robot;
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsCtrlJoggingButton", ex);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlJoggingButton", ex);
            }
        }

        private void InitializeComponent()
        {
            try
            {
                this.Size = TpsMechUnitImage.TCPRobotButtonImage(false).Size;
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        // Getter and Setter for the MechType property
        public DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType MechType
        {
            get { return this._mechUnitType; }

            set
            {
                try
                {
                    // Writing the same value skips the repaint.
                    if (this._mechUnitType != value)
                    {
                        this._mechUnitType = value;

                        // Invalidate to force a repaint
                        this.Invalidate();
                    }
                }
                catch (Exception ex)
                {
                    Robotics.Dcl.ExceptionHelp.GenerateException(this, "set MechType", ex);
                }
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs paintEventData)
        {
            // set the Image to hold the correct image according to the mechanical unit type
            try
            {
                // Cleared first; each branch of the switch below assigns a new image.
                Image = null;

                switch (this._mechUnitType)
                {
                    // The pressed variant shows while a left press is held inside the control or
                    // while the button is selected, the same condition the base uses for its
                    // border.
                    case DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.SingleAxisMechUnit:
                        // Set the correct image based on whether or not this button is pressed
                        if ((this.ButtonDown && this.MouseIn) || this.ButtonSelected)
                        {
                            Image = TpsMechUnitImage.ExtSingleAxisButtonImage(true);
                        }
                        else
                        {
                            Image = TpsMechUnitImage.ExtSingleAxisButtonImage(false);
                        }

                        break;

                    // External shares the multi-axis image with MultiAxisMechUnit.
                    case DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.External:
                    case DRAVEVIO.Robotics.Controllers.MotionDomain.MechanicalUnitType.MultiAxisMechUnit:
                        // Set the correct image based on whether or not this button is pressed
                        if ((this.ButtonDown && this.MouseIn) || this.ButtonSelected)
                        {
                            Image = TpsMechUnitImage.ExtMultiAxisButtonImage(true);
                        }
                        else
                        {
                            Image = TpsMechUnitImage.ExtMultiAxisButtonImage(false);
                        }

                        break;

                    // Robot and every type not matched above use the robot image.
                    default: // Robot
                        // Set the correct image based on whether or not this button is pressed
                        if ((this.ButtonDown && this.MouseIn) || this.ButtonSelected)
                        {
                            Image = TpsMechUnitImage.TCPRobotButtonImage(true);
                        }
                        else
                        {
                            Image = TpsMechUnitImage.TCPRobotButtonImage(false);
                        }

                        break;
                }

                // The base draws the chosen image and, when Crossed is set, the red cross over it.
                base.OnPaint(paintEventData);
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }
    }
}
