// Stand-in for the pendant framework: the picture button of the quick-set panels (an image with
// an optional text beside, under or over it, and its part of a connector line to the panel edge).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using DRAVEVIO.Robotics.Tps.Windows.Forms;
using SWF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Controls
{
    /// <summary>
    /// Sizes itself from UpImage plus the text area (80 px to the right for Right, 20 px below for
    /// DOWN, bottom and Custom; none for Center, where the text lies over the image). Drawn pressed
    /// (DownImage, or UpImage shifted, with a frame) while the mouse is held. When disabled it is
    /// greyed and, unless CrossDisabled, crossed out in red.
    /// </summary>
    public class TpsCtrlPicButtonEx : PressableControl
    {
        public enum TpsCtrlPicButtonExTextPos { Center, Right, DOWN, bottom, Custom }

        public enum TpsCtrlPicButtonExConnectionLinePos { Right, MIDDLE_RIGHT, right }

        private const int RightTextWidth = 80;
        private const int BottomTextHeight = 20;
        private static readonly ImageAttributes _magentaKey = CreateMagentaKey();

        private Image _upImage;
        private Image _downImage;
        private Size _imageSize = new Size(62, 55);
        private TpsCtrlPicButtonExTextPos _textPos = TpsCtrlPicButtonExTextPos.Center;
        private TpsCtrlPicButtonExConnectionLinePos _linePos = TpsCtrlPicButtonExConnectionLinePos.Right;
        private int _lineWidth = 2;
        private Color _lineColor = Color.White;
        private bool _crossDisabled;
        private bool _coordinated;

        public TpsCtrlPicButtonEx()
        {
            SetStyle(SWF.ControlStyles.UserPaint | SWF.ControlStyles.AllPaintingInWmPaint |
                     SWF.ControlStyles.OptimizedDoubleBuffer | SWF.ControlStyles.ResizeRedraw, true);
            UpdateSize();
        }

        private static ImageAttributes CreateMagentaKey()
        {
            var attributes = new ImageAttributes();
            attributes.SetColorKey(Color.Magenta, Color.Magenta);
            return attributes;
        }

        /// <summary>The picture; setting it sizes the button. Null keeps the size and shows no picture.</summary>
        public Image UpImage
        {
            get { return _upImage; }
            set
            {
                _upImage = value;
                if (value != null)
                {
                    _imageSize = value.Size;
                    UpdateSize();
                }
                Invalidate();
            }
        }

        /// <summary>The picture while pressed; null uses UpImage.</summary>
        public Image DownImage
        {
            get { return _downImage; }
            set { _downImage = value; Invalidate(); }
        }

        public TpsCtrlPicButtonExTextPos TextPos
        {
            set { _textPos = value; UpdateSize(); Invalidate(); }
        }

        public DesignerFont FontName
        {
            set { if (value != null) Font = value.Font; }
        }

        public TpsCtrlPicButtonExConnectionLinePos ConnectionLinePos
        {
            set { _linePos = value; Invalidate(); }
        }

        public int ConnectionLineWidth
        {
            set { _lineWidth = Math.Max(1, value); Invalidate(); }
        }

        /// <summary>Colour of this button's part of the connector (the background colour erases it).</summary>
        public Color ConnectionLineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; Invalidate(); }
        }

        /// <summary>Where the panel's connector line starts, in the parent's coordinates: this button's right edge.</summary>
        public Point ConnectionLineConnectPoint
        {
            get { return new Point(Right, Top + LineY); }
        }

        /// <summary>True: a disabled button is drawn without the red cross.</summary>
        public bool CrossDisabled
        {
            set { _crossDisabled = value; Invalidate(); }
        }

        /// <summary>True: a frame is drawn around the picture.</summary>
        public bool IsCoordinated
        {
            set { _coordinated = value; Invalidate(); }
        }

        public int ImageLeft
        {
            get { return _textPos == TpsCtrlPicButtonExTextPos.Right ? 0 : (Width - _imageSize.Width) / 2; }
        }

        public int ImageTop
        {
            get { return TextBelow ? 0 : (Height - _imageSize.Height) / 2; }
        }

        private bool TextBelow
        {
            get
            {
                return _textPos == TpsCtrlPicButtonExTextPos.DOWN || _textPos == TpsCtrlPicButtonExTextPos.bottom ||
                       _textPos == TpsCtrlPicButtonExTextPos.Custom;
            }
        }

        private int LineY
        {
            get
            {
                if (_linePos == TpsCtrlPicButtonExConnectionLinePos.MIDDLE_RIGHT)
                    return Height / 2;
                return ImageTop + _imageSize.Height / 2;
            }
        }

        private void UpdateSize()
        {
            int width = _imageSize.Width + (_textPos == TpsCtrlPicButtonExTextPos.Right ? RightTextWidth : 0);
            int height = _imageSize.Height + (TextBelow ? BottomTextHeight : 0);
            Size = new Size(width, height);
        }

        protected override void OnPaint(SWF.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            var imageRect = new Rectangle(ImageLeft, ImageTop, _imageSize.Width, _imageSize.Height);
            Image image = IsPressed && _downImage != null ? _downImage : _upImage;
            if (image != null)
            {
                Rectangle target = imageRect;
                if (IsPressed && _downImage == null)
                    target.Offset(1, 1);
                g.DrawImage(image, target, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, _magentaKey);
                if (!Enabled)
                {
                    using (var wash = new SolidBrush(Color.FromArgb(140, Color.White)))
                        g.FillRectangle(wash, imageRect);
                }
            }
            if (IsPressed)
            {
                using (var pen = new Pen(DRAVEVIO_BG_Head_B))
                    g.DrawRectangle(pen, imageRect.X, imageRect.Y, imageRect.Width - 1, imageRect.Height - 1);
            }
            if (_coordinated)
            {
                using (var pen = new Pen(DRAVEVIO_BG_Head_B, 2))
                    g.DrawRectangle(pen, imageRect.X + 1, imageRect.Y + 1, imageRect.Width - 2, imageRect.Height - 2);
            }

            int lineStart = imageRect.Right;
            if (!string.IsNullOrEmpty(Text))
            {
                Color color = Enabled ? ForeColor : Color.Gray;
                SWF.TextFormatFlags flags = SWF.TextFormatFlags.NoPrefix | SWF.TextFormatFlags.WordBreak;
                Rectangle textRect;
                switch (_textPos)
                {
                    case TpsCtrlPicButtonExTextPos.Right:
                        textRect = new Rectangle(imageRect.Right + 4, 0, Math.Max(0, Width - imageRect.Right - 4), Height);
                        flags |= SWF.TextFormatFlags.VerticalCenter;
                        Size measured = SWF.TextRenderer.MeasureText(g, Text, Font, textRect.Size, flags);
                        lineStart = Math.Min(Width, textRect.X + measured.Width + 2);
                        break;
                    case TpsCtrlPicButtonExTextPos.Center:
                        textRect = imageRect;
                        flags |= SWF.TextFormatFlags.VerticalCenter | SWF.TextFormatFlags.HorizontalCenter;
                        break;
                    default:
                        textRect = new Rectangle(0, imageRect.Bottom, Width, Math.Max(0, Height - imageRect.Bottom));
                        flags |= SWF.TextFormatFlags.HorizontalCenter;
                        break;
                }
                SWF.TextRenderer.DrawText(g, Text, Font, textRect, color, flags);
            }
            if (lineStart < Width)
            {
                using (var pen = new Pen(_lineColor, _lineWidth))
                    g.DrawLine(pen, lineStart, LineY, Width, LineY);
            }

            if (!Enabled && !_crossDisabled)
            {
                using (var pen = new Pen(Color.Red, 2))
                {
                    g.DrawLine(pen, imageRect.Left, imageRect.Top, imageRect.Right, imageRect.Bottom);
                    g.DrawLine(pen, imageRect.Left, imageRect.Bottom, imageRect.Right, imageRect.Top);
                }
            }
            base.OnPaint(e);
        }

    }
}
