/*
 * Image button that draws a normal or pressed close image and tracks its own press state rather
 * than inheriting it from the quickset base. Mouse down records a left-button press, mouse move
 * updates whether the pointer is still inside during that press, and mouse up clears both flags.
 * OnPaint shows the pressed image only while the press is held inside the control. Magenta pixels
 * are drawn transparent through a color key, and Dispose releases that ImageAttributes object.
 */
namespace DRAVEVIO.Robotics.Tps.Controls
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows.Forms;
    using DRAVEVIO.Robotics.Tps.Resources;
    using DRAVEVIO.Robotics.Tps.Windows.Forms;

    internal class TpsCtrlCloseButton : DRAVEVIO.Robotics.Tps.Windows.Forms.Button
    {
        TpsResourceManager _tpsRM;
        Image _imageClose;
        Image _imageClosePressed;
        ImageAttributes _imageAttribute;

        bool _buttonDown;
        bool _mouseIn;

        public TpsCtrlCloseButton()
        {
            try
            {
                // Created before InitializeComponent, which loads both images through it.
                this._tpsRM = new TpsResourceManager();

                this.InitializeComponent();
                _imageAttribute = new System.Drawing.Imaging.ImageAttributes();
                // Using magenta as both the low and the high key makes exactly that color
                // transparent when drawing.
                _imageAttribute.SetColorKey(System.Drawing.Color.Magenta, System.Drawing.Color.Magenta);
            }
            catch (DRAVEVIO.Robotics.GeneralException ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.ReThrowException(this, "TpsCtrlCloseButton", ex);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "TpsCtrlCloseButton", ex);
            }
        }

        private void InitializeComponent()
        {
            try
            {
                _imageClose = _tpsRM.GetImage("TpsCloseButton.png");
                _imageClosePressed = _tpsRM.GetImage("TpsCloseButtonSel.png");

                this.Size = _imageClose.Size;
            }
            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
            }
        }

        #region Methods
        /// <summary>
        /// Releases the ImageAttributes. The images come from the resource manager and are not
        /// released by this class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                // The ImageAttributes is released only when disposing is true; nulling it keeps a
                // repeated call from disposing it twice.
                if (disposing && _imageAttribute != null)
                {
                    _imageAttribute.Dispose();
                    _imageAttribute = null;
                }
                base.Dispose(disposing);
            }
            catch (Exception ex)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.GenerateException(this, "Dispose", ex);
            }
        }
        #endregion

        //
        // Method Overrides
        //

        // on mouse down => set flag the button is down
        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs mouseEventArgs)
        {
            try
            {

                // Only the left button counts as a press; _mouseIn starts true for any button
                // because the pointer is over the control when the event arrives.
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
                // Pointer position matters only during a left press; moves without one are
                // ignored.
                if (this._buttonDown)
                {
                    bool mouseIn = this.ClientRectangle.Contains(mouseEventArgs.X, mouseEventArgs.Y);
                    // Repaints only when the pointer crosses the edge. Example: press inside and
                    // drag out, and the normal image returns; drag back in and the pressed image
                    // shows again.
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
                base.OnPaint(paintEventData);

                Graphics graphics = paintEventData.Graphics;
                Image tempImg = _imageClose;
                // Both flags are needed, so a non-left press or a pointer dragged outside never
                // shows the pressed image.
                if (this._buttonDown && this._mouseIn)
                {
                    tempImg = _imageClosePressed;
                }
                else
                {
                    tempImg = _imageClose;
                }

                // Reads a fixed 50 by 45 pixel region from the image's top-left corner and scales
                // it to the client rectangle.
                graphics.DrawImage(tempImg, this.ClientRectangle, 0, 0, 50, 45, GraphicsUnit.Pixel, _imageAttribute);
            }

            catch (Exception ex)
            {
                Robotics.Dcl.ExceptionHelp.HandleException(this, "OnPaint", ex);
            }
        }
    }
}
