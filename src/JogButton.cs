/*
 * Wraps one quickset button, either a coordinate-system button or a joystick motion-mode button
 * depending on the constructor overload, together with a caption label inside a panel. Each
 * constructor creates the inner button first. CreateItems then builds the panel and label and
 * nests them, and OnResize lays them out: the panel fills the control, the label runs along the
 * bottom and the button sits at the MarginX/MarginY offset. Click, Crossed and Selected forward to
 * the inner button, and Selected also recolors the panel and label through the private color
 * properties.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;

    internal class JogButton : TpsControl
    {
        /// <summary>
        /// Fixed height in pixels of the caption strip, which OnResize pins to the bottom edge; at
        /// the 72 by 75 default size the label covers rows 59 to 74.
        /// </summary>
        private const int LabelHeight = 16;

        /// <summary>
        /// Declared as the base type so either kind of inner button fits; MotionMode and
        /// CoordinateSystem test its runtime type before reading mode-specific data.
        /// </summary>
        private TpsCtrlQuicksetButton _btn;

        private Panel _panel;
        private Label _label;

        /// <summary>
        /// Chains to the one-argument constructor, so the inner button, panel and label exist
        /// before Text writes to the label.
        /// </summary>
        public JogButton(DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType type, string text)
            : this(type)
        {
            this.Text = text;
        }

        /// <summary>
        /// Offset of the inner button from the panel's top-left corner, read by OnResize and
        /// changed through MarginX and MarginY.
        /// </summary>
        private int _offsetX = 5;
        private int _offsetY = 5;
        private bool _valid = true;

        public JogButton(DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType type)
        {
            // Assigned before CreateItems because CreateItems adds this button to the panel.
            this._btn = new TpsCtrlCoordinateSystemButton(type);
            this.CreateItems();
        }

        public JogButton(DRAVEVIO.Robotics.Dcl.Motion.MotionModeType mode, string text, bool visible)
            : this(mode, text)
        {
            this.Visible = visible;
        }

        public JogButton(DRAVEVIO.Robotics.Dcl.Motion.MotionModeType mode, string text)
            : this(mode)
        {
            this.Text = text;
        }

        public JogButton(DRAVEVIO.Robotics.Dcl.Motion.MotionModeType mode)
        {
            this._btn = new TpsCtrlJoystickButton(mode);
            this.CreateItems();
        }


        /// <summary>
        /// Creates all the items in the JogButton
        /// </summary>
        private void CreateItems()
        {
            // Panel and label are created before Size is set below, because OnResize reads both of
            // them along with the inner button.
            this._panel = new Panel();
            this._label = new Label();
            //
            // this
            //
            this.Size = new Size(72, 75);
            //
            // panel
            //

            this._panel.Location = new Point(0, 0);
            //
            // label
            //
            this._label.TextAlign = ContentAlignment.TopCenter;
            this._label.Font = TpsFont.Font10b;
            //
            // Background and Foreground Color for disabled buttons
            //
            this.BackColor = Color.White;
            // Starting caption color; once Selected is set, the caption switches between white and
            // black instead.
            this.ForeColor = TpsControl.DRAVEVIO_BG_Head_B;
            //
            // Add Control
            //
            this.Controls.Add(this._panel);
            this._panel.Controls.Add(this._btn);
            this._panel.Controls.Add(this._label);
        }

        /// <summary>
        /// Handlers attach only to the inner button, so clicks on the label or the panel margin do
        /// not raise this event.
        /// </summary>
        public event System.EventHandler Click
        {
            add { this._btn.Click += value; }
            remove { this._btn.Click -= value; }
        }
        protected override void OnResize(EventArgs e)
        {
            // Example: at size 72 by 75 with both margins 5, the panel is 72 by 75, the label is
            // 72 by 16 at (0, 59) and the button sits at (5, 5).
            this._panel.Size = this.Size;
            this._label.Size = new Size(this.Width, LabelHeight);
            this._label.Location = new Point(0, this.Height - this._label.Height);
            this._btn.Location = new Point(this._offsetX, this._offsetY);
            base.OnResize(e);
        }

        public string Text
        {
            get { return this._label.Text; }
            set
            {
                this._label.Text = value;
                // Hides the label when the caption is null or empty, so an empty caption leaves no
                // colored strip.
                this._label.Visible = this._label.Text != null && this._label.Text.Length > 0;
            }
        }
        public int MarginX
        {
            get { return this._offsetX; }
            set
            {
                this._offsetX = value;
                // Calls OnResize directly so the inner button moves at once without waiting for a
                // size change.
                this.OnResize(EventArgs.Empty);
            }
        }

        public int MarginY
        {
            get { return this._offsetY; }
            set
            {
                this._offsetY = value;
                this.OnResize(EventArgs.Empty);
            }
        }

        public bool Valid
        {
            get { return this._valid; }

            set
            {

                this._valid = value;
            }
        }

        public bool Crossed
        {
            set
            {
                // The inner button disables itself and clears its own selection; when crossing,
                // Selected is also cleared here so the panel and label return to the unselected
                // colors.
                this._btn.Crossed = value;
                if (value)
                {
                    this.Selected = false;
                }
            }
        }

        private Color BackColor
        {
            get { return this._panel.BackColor; }
            set
            {
                // Panel and label share one background so the caption strip blends with the area
                // around the button.
                this._panel.BackColor = this._label.BackColor = value;
            }
        }

        private Color ForeColor
        {
            get { return this._label.ForeColor; }

            set
            {
                this._label.ForeColor = value;
            }
        }

        // Getter for the Motion Mode property
        public DRAVEVIO.Robotics.Dcl.Motion.MotionModeType MotionMode
        {
            get
            {
                // Fallback returned when the inner button is a coordinate-system button rather
                // than a joystick button.
                Dcl.Motion.MotionModeType motionmode = Dcl.Motion.MotionModeType.joint_1_3;

                if (this._btn is TpsCtrlJoystickButton)
                {
                    motionmode = ((TpsCtrlJoystickButton)this._btn).MotionMode;
                }
                return motionmode;
            }
        }

        // Getter for the Coordinate System property
        public DRAVEVIO.Robotics.Controllers.RapidDomain.CoordinateSystemType CoordinateSystem
        {
            get
            {
                // Fallback returned when the inner button is a joystick button rather than a
                // coordinate-system button.
                Controllers.RapidDomain.CoordinateSystemType csType = Controllers.RapidDomain.CoordinateSystemType.Base;

                if (this._btn is TpsCtrlCoordinateSystemButton)
                {
                    csType = ((TpsCtrlCoordinateSystemButton)this._btn).CoordinateSystem;
                }
                return csType;
            }
        }

        public bool Selected
        {
            set
            {
                this._btn.ButtonSelected = value;
                // Selected uses the header color with white text; unselected uses white with black
                // text, which differs from the starting caption color set in CreateItems.
                this.BackColor = value ? TpsControl.DRAVEVIO_BG_Head_W : Color.White;
                this.ForeColor = value ? Color.White : Color.Black;
            }
            get { return this._btn.ButtonSelected; }
        }
    }
}
