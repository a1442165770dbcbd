/*
 * Abstract image button shared by the quickset controls. Subclasses set the protected Image,
 * usually in their own OnPaint just before calling this one. This OnPaint draws the image scaled
 * into the client rectangle with magenta transparent, adds a border when the button is pressed or
 * selected, and draws a red cross when Crossed is set. The mouse handlers keep press and
 * pointer-inside flags that subclasses read through ButtonDown and MouseIn, and Dispose releases
 * the two pens and the ImageAttributes created here.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using DRAVEVIO.Robotics.Tps.Resources;

    internal abstract class TpsCtrlQuicksetButton : DRAVEVIO.Robotics.Tps.Windows.Forms.Button
    {
        private ImageAttributes _imageAttribute;
        /// <summary>
        /// Created in this constructor, which runs before any subclass constructor body, so
        /// subclass InitializeComponent methods can load images through ResourceManager.
        /// </summary>
        private TpsResourceManager _tpsRM;
        /// <summary>
        /// Null until a subclass assigns it; OnPaint skips the image while it is null but still
        /// draws the cross.
        /// </summary>
        private Image _image;
        /// <summary>
        /// When true the control is also disabled and a red cross is drawn over it.
        /// </summary>
        private bool _crossed;
        private Pen _penCrossed;
        private Pen _penBorder;
        /// <summary>
        /// True only while a left press that began on this control is held.
        /// </summary>
        private bool _buttonDown;
        /// <summary>
        /// Whether the pointer is inside the client area; the pressed look needs this together with
        /// _buttonDown.
        /// </summary>
        private bool _mouseIn;
        /// <summary>
        /// Independent of the mouse; shows the same border as a held press.
        /// </summary>
        private bool _buttonSelected;

        public TpsCtrlQuicksetButton()
        {
            try
            {
                this._tpsRM = new TpsResourceManager();
                this._penCrossed = new Pen(Color.Red);
                this._penBorder = new Pen(Windows.Forms.TpsControl.DRAVEVIO_BG_Head_B);
                this.InitializeComponent();
                this._image = null;
                this._imageAttribute = new ImageAttributes();
                // Makes magenta pixels transparent when the image is drawn.
                this._imageAttribute.SetColorKey(Color.Magenta, Color.Magenta);                
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsCtrlQuicksetButton", ex);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlQuicksetButton", ex);
            }

        }

        //
        // Accessor Methods
        //

        protected TpsResourceManager ResourceManager
        {
            get
            {
                return this._tpsRM;
            }
        }

        protected Image Image
        {
            set { this._image = value; }
            get { return this._image; }
        }

        public bool Crossed
        {
            get
            {

                return this._crossed;
            }
            set
            {

                this._crossed = value;

                // A crossed button is disabled; clearing Crossed enables it again.
                this.Enabled = !value;

                // Selection is cleared whenever Crossed is written, whether it becomes true or
                // false.
                ButtonSelected = false;

                this.Invalidate();
            }
        }

        //
        // Private Methods
        //

        private void InitializeComponent()
        {
        }

        public bool ButtonSelected
        {
            get { return this._buttonSelected; }
            set
            {
                try
                {
                    // There is no equality check, so every write repaints.
                    this._buttonSelected = value;

                    this.Invalidate();
                }

                catch (Exception ex)
                {
                    Robotics.Dcl.ExceptionHelp.GenerateException(this, "set ButtonSelected", ex);
                }
            }
        }

        protected bool MouseIn
        {
            get { return this._mouseIn; }
        }

        protected bool ButtonDown
        {
            get { return this._buttonDown; }
        }

        //
        // Method Overrides
        //

        // on mouse down => set flag the button is down
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs mouseEventArgs)
        {
            try
            {
                // A press with any other button leaves _buttonDown false, so it never shows as
                // pressed.
                this._buttonDown = mouseEventArgs.Button == System.Windows.Forms.MouseButtons.Left;
                this._mouseIn = true;

                base.OnMouseDown(mouseEventArgs);
            }

            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "OnMouseDown", ex);
            }
        }

        // on mouse up => set flag the button is not down
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs mouseEventArgs)
        {
            try
            {
                // Clearing both on release returns the normal look even if the pointer left during
                // the press.
                this._buttonDown = false;
                this._mouseIn = false;

                base.OnMouseUp(mouseEventArgs);
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "OnMouseUp", ex);
            }
        }

        // on mouse move => flag if mouse is hovering in or out of the boundary rectangle of the control for better effect
        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs mouseEventArgs)
        {
            try
            {
                if (this._buttonDown)
                {
                    // Example: press inside and drag out, and mouseIn becomes false with one
                    // repaint to the normal look; further moves outside change nothing and repaint
                    // nothing.
                    bool mouseIn = this.ClientRectangle.Contains(mouseEventArgs.X, mouseEventArgs.Y);
                    if (mouseIn != this._mouseIn)
                    {
                        this._mouseIn = mouseIn;
                        this.Invalidate();
                    }
                }
                base.OnMouseMove(mouseEventArgs);
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "OnMouseMove", ex);
            }
        }

        // on paint event handler => draw control based on flags and properties
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs paintEventData)
        {
            try
            {
                // Base painting runs first so the image, border and cross are drawn on top of it.
                base.OnPaint(paintEventData);
                Graphics graphics = paintEventData.Graphics;
                if (this._image != null)
                {
                    // A press held inside and a selection both get the border; the image is drawn
                    // the same way in both branches.
                    if ((this.ButtonDown && this.MouseIn) || this.ButtonSelected)
                    {
                        graphics.DrawRectangle(this._penBorder, this.ClientRectangle);
                        // Reads a fixed 62 by 55 pixel region from the image's top-left corner and
                        // scales it to the client rectangle.
                        graphics.DrawImage(this._image, this.ClientRectangle, 0, 0, 62, 55, GraphicsUnit.Pixel, this._imageAttribute);
                    }
                    else
                    {
                        graphics.DrawImage(this._image, this.ClientRectangle, 0, 0, 62, 55, GraphicsUnit.Pixel, this._imageAttribute);
                    }
                }

                if (this._crossed)
                {
                    // Two corner-to-corner diagonals form the cross over whatever was drawn
                    // before.
                    graphics.DrawLine(this._penCrossed, 0, 0, this.Width, this.Height);
                    graphics.DrawLine(this._penCrossed, 0, this.Height, this.Width, 0);
                }
            }

            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }

        // on dispose event handler => close and dispose of resources 
        protected override void Dispose(bool disposing)
        {
            try
            {
                // Keeps a second Dispose call from releasing the pens and attributes again; each
                // field is also nulled after release.
                if (!this.IsDisposed)
                {
                    // The pens and ImageAttributes are released only when disposing is true.
                    if (disposing)
                    {
                        if (this._penBorder != null)
                        {
                            this._penBorder.Dispose();
                            this._penBorder = null;
                        }
                        if (this._penCrossed != null)
                        {
                            this._penCrossed.Dispose();
                            this._penCrossed = null;
                        }
                        if (this._imageAttribute != null)
                        {
                            this._imageAttribute.Dispose();
                            this._imageAttribute = null;
                        }
                    }
                    base.Dispose(disposing);
                }
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "Dispose", ex);
            }
        }

    }
}
