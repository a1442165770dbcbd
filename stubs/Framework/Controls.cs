// Stand-in for the pendant framework: the basic pendant widgets on plain Windows Forms (TpsControl,
// Button, fonts, label, group box, picture box, check box, text box and the numeric keypad).
using System;
using System.Drawing;
using SWF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// Base of the pendant controls. A plain TpsControl (not a subclass) creates its window handle
    /// at once, since such instances serve only to Invoke onto the UI thread.
    /// </summary>
    public class TpsControl : SWF.Control
    {
        /// <summary>Header colour: borders, connector lines, frames, text on white.</summary>
        public static readonly Color DRAVEVIO_BG_Head_B = Color.FromArgb(36, 62, 110);
        /// <summary>Selected background, with white text.</summary>
        public static readonly Color DRAVEVIO_BG_Head_W = Color.FromArgb(70, 110, 170);

        public TpsControl()
        {
            // Every tap is a click: a quick second tap is not turned into a double-click.
            SetStyle(SWF.ControlStyles.StandardDoubleClick, false);
            if (GetType() == typeof(TpsControl))
                CreateHandle();
        }

        // Invoke and BeginInvoke as on Windows: an EventHandler given no arguments is called with
        // (this, EventArgs.Empty). Mono's Control passes the empty argument list on as it is.
        public new object Invoke(Delegate method)
        {
            return base.Invoke(method, EventHandlerArgs(method, null));
        }

        public new object Invoke(Delegate method, params object[] args)
        {
            return base.Invoke(method, EventHandlerArgs(method, args));
        }

        public new IAsyncResult BeginInvoke(Delegate method)
        {
            return base.BeginInvoke(method, EventHandlerArgs(method, null));
        }

        public new IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            return base.BeginInvoke(method, EventHandlerArgs(method, args));
        }

        private object[] EventHandlerArgs(Delegate method, object[] args)
        {
            if (method is EventHandler && (args == null || args.Length == 0))
                return new object[] { this, EventArgs.Empty };
            return args;
        }
    }

    /// <summary>The pendant fonts, named by point size and "b" for bold; shared, not to be disposed.</summary>
    public static class TpsFont
    {
        private static readonly object _lock = new object();
        private static readonly System.Collections.Generic.Dictionary<string, Font> _fonts =
            new System.Collections.Generic.Dictionary<string, Font>(StringComparer.Ordinal);

        public static Font Font8 { get { return Get("Font8"); } }
        public static Font Font8b { get { return Get("Font8b"); } }
        public static Font Font10b { get { return Get("Font10b"); } }
        public static Font Font12b { get { return Get("Font12b"); } }

        /// <summary>"Font" + size + optional "b"; anything else gives Font9.</summary>
        internal static Font Get(string name)
        {
            lock (_lock)
            {
                Font font;
                if (_fonts.TryGetValue(name ?? string.Empty, out font))
                    return font;
                string spec = name != null && name.StartsWith("Font", StringComparison.Ordinal) ? name.Substring(4) : string.Empty;
                bool bold = spec.EndsWith("b", StringComparison.Ordinal);
                if (bold)
                    spec = spec.Substring(0, spec.Length - 1);
                float points;
                if (!float.TryParse(spec, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out points) || points <= 0)
                    points = 9f;
                // Sized in pixels, so that texts fit the small fixed-height labels of the pendant screen.
                font = new Font(FontFamily.GenericSansSerif, points + 2, bold ? FontStyle.Bold : FontStyle.Regular, GraphicsUnit.Pixel);
                _fonts[name ?? string.Empty] = font;
                return font;
            }
        }
    }

    /// <summary>A pendant font by its TpsFont name (e.g. "Font9b").</summary>
    public class DesignerFont
    {
        private readonly string _name;

        public DesignerFont(string name)
        {
            _name = name;
        }

        internal Font Font
        {
            get { return TpsFont.Get(_name); }
        }
    }

    /// <summary>
    /// Base of the stand-in's buttons: drawn pressed while the left mouse button is held, and
    /// redrawn when its text or enabled state changes.
    /// </summary>
    public abstract class PressableControl : TpsControl
    {
        protected bool IsPressed { get; private set; }

        protected override void OnMouseDown(SWF.MouseEventArgs e)
        {
            if (e.Button == SWF.MouseButtons.Left)
            {
                IsPressed = true;
                Invalidate();
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(SWF.MouseEventArgs e)
        {
            if (IsPressed)
            {
                IsPressed = false;
                Invalidate();
            }
            base.OnMouseUp(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }
    }

    /// <summary>A push button: BackColor, a stretched BackgroundImage, and its Text centred.</summary>
    public class Button : PressableControl
    {
        public Button()
        {
            SetStyle(SWF.ControlStyles.UserPaint | SWF.ControlStyles.AllPaintingInWmPaint |
                     SWF.ControlStyles.OptimizedDoubleBuffer | SWF.ControlStyles.ResizeRedraw, true);
            Size = new Size(100, 32);
        }

        protected override void OnPaintBackground(SWF.PaintEventArgs e)
        {
            using (var brush = new SolidBrush(BackColor))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(SWF.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle r = ClientRectangle;
            if (BackgroundImage != null)
            {
                g.DrawImage(BackgroundImage, r);
            }
            else
            {
                if (IsPressed)
                {
                    using (var brush = new SolidBrush(Color.FromArgb(210, 218, 232)))
                        g.FillRectangle(brush, r);
                }
                using (var pen = new Pen(Enabled ? DRAVEVIO_BG_Head_B : Color.Gray))
                    g.DrawRectangle(pen, 0, 0, r.Width - 1, r.Height - 1);
            }
            if (!string.IsNullOrEmpty(Text))
            {
                SWF.TextFormatFlags flags = SWF.TextFormatFlags.HorizontalCenter | SWF.TextFormatFlags.VerticalCenter |
                                            SWF.TextFormatFlags.WordBreak;
                SWF.TextRenderer.DrawText(g, Text, Font, r, Enabled ? ForeColor : Color.Gray, flags);
            }
            base.OnPaint(e);
        }

    }

    /// <summary>A text label; Title is the text shown.</summary>
    public class TpsLabel : TpsControl
    {
        private ContentAlignment _alignment = ContentAlignment.TopLeft;
        private bool _wordWrap;

        public TpsLabel()
        {
            SetStyle(SWF.ControlStyles.UserPaint | SWF.ControlStyles.AllPaintingInWmPaint |
                     SWF.ControlStyles.OptimizedDoubleBuffer | SWF.ControlStyles.ResizeRedraw, true);
            Size = new Size(100, 20);
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public DesignerFont FontName
        {
            set { if (value != null) Font = value.Font; }
        }

        public ContentAlignment TextAlignment
        {
            set { _alignment = value; Invalidate(); }
        }

        public bool WordWrap
        {
            set { _wordWrap = value; Invalidate(); }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnPaint(SWF.PaintEventArgs e)
        {
            if (!string.IsNullOrEmpty(Text))
            {
                SWF.TextFormatFlags flags = _wordWrap ? SWF.TextFormatFlags.WordBreak : SWF.TextFormatFlags.SingleLine;
                switch (_alignment)
                {
                    case ContentAlignment.TopCenter: flags |= SWF.TextFormatFlags.HorizontalCenter; break;
                    case ContentAlignment.TopRight: flags |= SWF.TextFormatFlags.Right; break;
                    case ContentAlignment.MiddleLeft: flags |= SWF.TextFormatFlags.VerticalCenter; break;
                    case ContentAlignment.MiddleCenter: flags |= SWF.TextFormatFlags.VerticalCenter | SWF.TextFormatFlags.HorizontalCenter; break;
                    case ContentAlignment.MiddleRight: flags |= SWF.TextFormatFlags.VerticalCenter | SWF.TextFormatFlags.Right; break;
                    case ContentAlignment.BottomLeft: flags |= SWF.TextFormatFlags.Bottom; break;
                    case ContentAlignment.BottomCenter: flags |= SWF.TextFormatFlags.Bottom | SWF.TextFormatFlags.HorizontalCenter; break;
                    case ContentAlignment.BottomRight: flags |= SWF.TextFormatFlags.Bottom | SWF.TextFormatFlags.Right; break;
                }
                SWF.TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, Enabled ? ForeColor : Color.Gray, flags);
            }
            base.OnPaint(e);
        }
    }

    /// <summary>A framed container with its Title in the frame; raises Paint for its client area.</summary>
    public class GroupBox : TpsControl
    {
        private string _title = string.Empty;

        public GroupBox()
        {
            SetStyle(SWF.ControlStyles.UserPaint | SWF.ControlStyles.AllPaintingInWmPaint |
                     SWF.ControlStyles.OptimizedDoubleBuffer | SWF.ControlStyles.ResizeRedraw, true);
            Size = new Size(200, 100);
        }

        public string Title
        {
            set { _title = value ?? string.Empty; Invalidate(); }
        }

        protected override void OnPaint(SWF.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Size textSize = _title.Length > 0 ? SWF.TextRenderer.MeasureText(g, _title, Font) : Size.Empty;
            int top = textSize.Height / 2;
            using (var pen = new Pen(Color.FromArgb(150, 158, 175)))
                g.DrawRectangle(pen, 0, top, Width - 1, Height - top - 1);
            if (_title.Length > 0)
            {
                var textRect = new Rectangle(8, 0, Math.Min(textSize.Width + 4, Math.Max(0, Width - 16)), textSize.Height);
                using (var brush = new SolidBrush(BackColor))
                    g.FillRectangle(brush, textRect);
                SWF.TextRenderer.DrawText(g, _title, Font, textRect, DRAVEVIO_BG_Head_B,
                    SWF.TextFormatFlags.HorizontalCenter | SWF.TextFormatFlags.SingleLine);
            }
            base.OnPaint(e);
        }
    }

    /// <summary>A picture box that stretches its Image over its size.</summary>
    public class PictureBox : SWF.PictureBox
    {
        public PictureBox()
        {
            SizeMode = SWF.PictureBoxSizeMode.StretchImage;
        }
    }

    /// <summary>A check box; Checked is already toggled when Click is raised.</summary>
    public class CheckBox : SWF.CheckBox
    {
    }

    /// <summary>A read-only line of text.</summary>
    public class TextBox : SWF.TextBox
    {
        public TextBox()
        {
            ReadOnly = true;
            BorderStyle = SWF.BorderStyle.None;
            BackColor = Color.White;
        }
    }

    /// <summary>
    /// An on-screen numeric keypad (204x204) that types into Target. OK and Cancel set DialogResult
    /// and raise Closed; the keypad does not hide itself.
    /// </summary>
    public class TpsCtrlNumPadWrapper : TpsControl
    {
        private const int KeyWidth = 46, KeyHeight = 36, Gap = 4;
        private SWF.Button _point;
        private SWF.Button _sign;
        private SWF.DialogResult _result = SWF.DialogResult.None;

        public TpsCtrlNumPadWrapper()
        {
            BackColor = Color.FromArgb(236, 240, 246);
            Size = new Size(4 * KeyWidth + 5 * Gap, 5 * KeyHeight + 6 * Gap);
            string[] keys = { "7", "8", "9", "\u2190", "4", "5", "6", "-", "1", "2", "3", "." };
            for (int i = 0; i < keys.Length; i++)
            {
                SWF.Button key = AddKey(keys[i], i % 4, i / 4, 1);
                if (keys[i] == ".")
                    _point = key;
                else if (keys[i] == "-")
                    _sign = key;
            }
            AddKey("0", 0, 3, 2);
            AddKey("C", 2, 3, 2);
            AddKey("OK", 0, 4, 2);
            AddKey("Cancel", 2, 4, 2);
        }

        /// <summary>The text box the keys type into.</summary>
        public SWF.TextBox Target { get; set; }

        public SWF.DialogResult DialogResult
        {
            get { return _result; }
        }

        public bool EnablePoint
        {
            set { _point.Enabled = value; }
        }

        public bool EnableSign
        {
            set { _sign.Enabled = value; }
        }

        public event EventHandler Closed;

        private SWF.Button AddKey(string text, int column, int row, int span)
        {
            var key = new SWF.Button();
            key.Text = text;
            key.Font = TpsFont.Font10b;
            key.BackColor = Color.White;
            key.Bounds = new Rectangle(Gap + column * (KeyWidth + Gap), Gap + row * (KeyHeight + Gap),
                                       span * KeyWidth + (span - 1) * Gap, KeyHeight);
            key.Click += OnKey;
            Controls.Add(key);
            return key;
        }

        private void OnKey(object sender, EventArgs e)
        {
            string key = ((SWF.Button)sender).Text;
            if (key == "OK" || key == "Cancel")
            {
                _result = key == "OK" ? SWF.DialogResult.OK : SWF.DialogResult.Cancel;
                EventHandler closed = Closed;
                if (closed != null)
                    closed(this, EventArgs.Empty);
                return;
            }
            SWF.TextBox target = Target;
            if (target == null)
                return;
            _result = SWF.DialogResult.None;
            string text = target.Text ?? string.Empty;
            int start = Math.Min(Math.Max(0, target.SelectionStart), text.Length);
            int length = Math.Min(Math.Max(0, target.SelectionLength), text.Length - start);
            switch (key)
            {
                case "C":
                    target.Text = string.Empty;
                    return;
                case "\u2190":
                    if (length == 0 && start > 0)
                    {
                        start--;
                        length = 1;
                    }
                    key = string.Empty;
                    break;
                case "-":
                    target.Text = text.StartsWith("-", StringComparison.Ordinal) ? text.Substring(1) : "-" + text;
                    target.SelectionStart = target.Text.Length;
                    return;
                case ".":
                    if (text.Remove(start, length).IndexOf('.') >= 0)
                        return;
                    break;
            }
            target.Text = text.Remove(start, length).Insert(start, key);
            target.SelectionStart = start + key.Length;
            target.SelectionLength = 0;
        }
    }
}
