/*
 * Draws a directional scroll button from bitmaps, switching to a pressed bitmap while a
 * left-button press is held and the pointer stays over the control. The constructor loads eight
 * images through the resource manager and sets a magenta color key, so magenta pixels are drawn
 * transparent. The mouse handlers keep two flags, button-down and pointer-inside, and invalidate
 * the control when they change. OnPaint reads those flags and the direction to pick one image.
 * Setting ScrollDirection resizes the control to the matching unpressed image, and each member
 * passes exceptions to ExceptionHelp.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;

using DRAVEVIO.Robotics.Dcl;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using DRAVEVIO.Robotics.Tps.Resources;


namespace DRAVEVIO.Robotics.Tps.Controls
{
	/// <summary>
	/// Summary description for TpsCtrlScrollButton.
	/// </summary>
	internal class TpsCtrlScrollButton : TpsControl
	{
		#region Public Enums

		public enum Direction
		{
			Up,
			Down,
			Left,
			Right
		};

		#endregion Public Enums

		#region Private Attributes

		private Direction _direction;
		/// <summary>
		/// True only while a left-button press that began on this control is held; other buttons
		/// leave it false.
		/// </summary>
		private bool _buttonDown;
		/// <summary>
		/// Whether the pointer is inside the client area during a press; with _buttonDown it
		/// decides whether the pressed image is drawn.
		/// </summary>
		private bool _mouseIn;

		private Image _imageScrollUp;
		private Image _imageScrollDown;
		private Image _imageScrollLeft;
		private Image _imageScrollRight;
		private Image _imageScrollUpPressed;
		private Image _imageScrollDownPressed;
		private Image _imageScrollLeftPressed;
		private Image _imageScrollRightPressed;
		private ImageAttributes _imageAttribute;
        private TpsResourceManager _tpsRM;
		
		#endregion Private Attributes

		#region Public Constructors

		public TpsCtrlScrollButton()
		{
			try
			{
                // The resource manager must exist before InitializeComponent runs, because every
                // image is read through it.
                _tpsRM = new TpsResourceManager();
				InitializeComponent();

				_imageAttribute = new ImageAttributes();
				// The low and high keys are both magenta, so only that exact color becomes
				// transparent when drawing.
				_imageAttribute.SetColorKey(Color.Magenta, Color.Magenta);
		
				// Up is the default, and InitializeComponent has already sized the control from
				// the Up image, so no resize is needed here.
				_direction = Direction.Up;
			}
			catch( Exception ex )
			{
				ExceptionHelp.GenerateException(this, "TpsCtrlScrollButton", ex);
			}
		}

		#endregion Public Constructors

		#region Private Methods

		private void InitializeComponent()
		{
			try
			{
				_imageScrollUp = _tpsRM.GetImage("TpsRapidEditorScrollUp.bmp");
				_imageScrollDown = _tpsRM.GetImage("TpsRapidEditorScrollDown.bmp");
				_imageScrollLeft = _tpsRM.GetImage("TpsRapidEditorScrollLeft.bmp");
				_imageScrollRight = _tpsRM.GetImage("TpsRapidEditorScrollRight.bmp");
				_imageScrollUpPressed = _tpsRM.GetImage("TpsRapidEditorScrollUpSel.bmp");
				_imageScrollDownPressed = _tpsRM.GetImage("TpsRapidEditorScrollDownSel.bmp");
				_imageScrollLeftPressed = _tpsRM.GetImage("TpsRapidEditorScrollLeftSel.bmp");
				_imageScrollRightPressed = _tpsRM.GetImage("TpsRapidEditorScrollRightSel.bmp");
				Size = _imageScrollUp.Size;				
			}
			catch( Exception ex )
			{
				ExceptionHelp.GenerateException(this, "InitializeComponent", ex);
			}
		}

		#endregion Private Methods

		#region Public Properties

        public Direction ScrollDirection
        {
			get
			{
				return _direction;
			}
			set
			{
				try
				{
					_direction =value;
            
					// Down reuses the Up image's size and Right reuses the Left image's size; the
					// pressed images are never consulted for sizing.
					switch (_direction)
					{
						case Direction.Up:
						case Direction.Down:
							Size =_imageScrollUp.Size;
							break;
						case Direction.Left:
						case Direction.Right:
							Size =_imageScrollLeft.Size;
							break;
					}
				}
				catch( Exception ex )
				{
					ExceptionHelp.GenerateException(this, "set ScrollDirection", ex);
				}
			}
        }

		#endregion Public Properties

		#region Protected Methods

		// Releases the ImageAttributes. The images come from the resource manager and are not
		// released here.
		protected override void Dispose(bool disposing)
		{
			if (disposing && _imageAttribute != null)
			{
				_imageAttribute.Dispose();
				_imageAttribute = null;
			}
			base.Dispose(disposing);
		}

        protected override void OnMouseDown(MouseEventArgs mouseEventArgs)
        {
			try
			{
				// A right or middle click still marks the pointer as inside but leaves _buttonDown
				// false, so the pressed image is not shown.
				_buttonDown = (mouseEventArgs.Button == MouseButtons.Left);
				_mouseIn = true;
				Invalidate();

				base.OnMouseDown(mouseEventArgs);
			}
			catch( Exception ex )
			{
				ExceptionHelp.GenerateException(this, "OnMouseDown", ex);
			}
        }

        protected override void OnMouseUp(MouseEventArgs mouseEventArgs)
        {
			try
			{
				_buttonDown = false;
				_mouseIn = false;
				Invalidate();

				base.OnMouseUp(mouseEventArgs);
			}
			catch( Exception ex )
			{
				ExceptionHelp.GenerateException(this, "OnMouseUp", ex);
			}
        }

        protected override void OnMouseMove(MouseEventArgs mouseEventArgs)
        {
			try
			{
				// Without a held press, movement changes nothing and causes no repaint.
				if( _buttonDown)
				{
					// Tracks the pointer dragging out and back in. Repainting only when the state
					// changes avoids a redraw on every move event.
					bool mouseIn = ClientRectangle.Contains(mouseEventArgs.X, mouseEventArgs.Y);
					if( mouseIn != _mouseIn )
					{
						_mouseIn = mouseIn;
						Invalidate();
					}
				}

				base.OnMouseMove(mouseEventArgs);
			}
			catch( Exception ex )
			{
				ExceptionHelp.GenerateException(this, "OnMouseMove", ex);
			}
        }

		protected override void OnPaint(PaintEventArgs paintEventData)
		{
			try
			{
				Graphics g = paintEventData.Graphics;
				Image imageScroll;
				switch (_direction)
				{
					case Direction.Up:
						// The pressed image is used only while the press is held and the pointer
						// is still inside; dragging out shows the normal image again.
						if( _buttonDown && _mouseIn )
							imageScroll = _imageScrollUpPressed;
						else
							imageScroll = _imageScrollUp;

						// A 125 by 50 pixel source region from the image's top-left is stretched
						// into the client rectangle. The Left and Right cases use 50 by 125
						// instead.
						g.DrawImage(
							imageScroll,
							ClientRectangle, 
							0, 
							0, 
							125, 
							50, 
							GraphicsUnit.Pixel,
							_imageAttribute);
						break;
            
					case Direction.Down:
						if( _buttonDown && _mouseIn )
							imageScroll = _imageScrollDownPressed;
						else
							imageScroll = _imageScrollDown;

						g.DrawImage(
							imageScroll,
							ClientRectangle, 
							0, 
							0, 
							125, 
							50, 
							GraphicsUnit.Pixel,
							_imageAttribute);
						break;
            
					case Direction.Left:
						if( _buttonDown && _mouseIn )
							imageScroll = _imageScrollLeftPressed;
						else
							imageScroll = _imageScrollLeft;

						g.DrawImage(
							imageScroll,
							ClientRectangle, 
							0, 
							0, 
							50, 
							125, 
							GraphicsUnit.Pixel,
							_imageAttribute);
						break;
            
					case Direction.Right:
						if( _buttonDown && _mouseIn )
							imageScroll = _imageScrollRightPressed;
						else
							imageScroll = _imageScrollRight;

						g.DrawImage(
							imageScroll,
							ClientRectangle, 
							0, 
							0, 
							50, 
							125, 
							GraphicsUnit.Pixel,
							_imageAttribute);
						break;
				}
						
				// Base painting runs after the image is drawn, so anything it paints lands on top
				// of the image.
				base.OnPaint(paintEventData);
			}
			catch( Exception ex )
			{
				ExceptionHelp.HandleException(this, "OnPaint", ex);
			}
		}
        #endregion Protected Methods
    }
}
