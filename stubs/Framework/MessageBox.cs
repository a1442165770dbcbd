// Stand-in for the pendant framework: the pendant message box. It does not block: it shows a
// small message window (caption, text, OK) over the parent's window, or over the main window when
// there is no parent, and calls the handler when that window is closed.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public delegate void MessageBoxEventHandler(object sender, MessageBoxEventArgs e);

    public class MessageBoxEventArgs : EventArgs
    {
    }

    public static class GTPUMessageBox
    {
        /// <summary>Shows the message and returns at once; closed (may be null) runs when it is closed.</summary>
        public static void Show(Control parent, MessageBoxEventHandler closed, string text, string caption,
                                MessageBoxIcon icon, MessageBoxButtons buttons)
        {
            Form owner = parent != null && !parent.IsDisposed ? parent.FindForm() : null;
            if (owner == null || owner.IsDisposed || !owner.Visible)
                owner = MainForm();
            var box = new MessageWindow(caption, text);
            Form root = owner;
            while (root != null && root.Owner != null)
                root = root.Owner;
            Rectangle area = root != null ? root.Bounds : Screen.PrimaryScreen.WorkingArea;
            box.Location = new Point(area.X + (area.Width - box.Width) / 2, area.Y + (area.Height - box.Height) / 2);
            if (owner != null)
                box.Owner = owner;
            box.FormClosed += delegate
            {
                if (closed != null)
                    closed(box, new MessageBoxEventArgs());
            };
            box.Show();
        }

        private static Form MainForm()
        {
            foreach (Form form in Application.OpenForms)
                if (form.Owner == null && form.Visible && !(form is MessageWindow))
                    return form;
            return null;
        }

        private sealed class MessageWindow : Form
        {
            private const int BoxWidth = 360;
            private const int CaptionHeight = 28;

            public MessageWindow(string caption, string text)
            {
                AutoScaleMode = AutoScaleMode.None;
                FormBorderStyle = FormBorderStyle.None;
                StartPosition = FormStartPosition.Manual;
                ShowInTaskbar = false;
                BackColor = Color.White;
                Text = caption ?? string.Empty;

                var captionLabel = new Label();
                captionLabel.Text = caption ?? string.Empty;
                captionLabel.Font = TpsFont.Font10b;
                captionLabel.ForeColor = Color.White;
                captionLabel.BackColor = TpsControl.DRAVEVIO_BG_Head_B;
                captionLabel.TextAlign = ContentAlignment.MiddleLeft;
                captionLabel.Bounds = new Rectangle(2, 2, BoxWidth - 4, CaptionHeight);
                Controls.Add(captionLabel);

                Font textFont = TpsFont.Font10b;
                Size measured = TextRenderer.MeasureText(text ?? string.Empty, textFont, new Size(BoxWidth - 24, 0),
                                                         TextFormatFlags.WordBreak);
                int textHeight = Math.Max(40, Math.Min(260, measured.Height + 8));
                var textLabel = new Label();
                textLabel.Text = text ?? string.Empty;
                textLabel.Font = textFont;
                textLabel.UseMnemonic = false;
                textLabel.Bounds = new Rectangle(12, CaptionHeight + 12, BoxWidth - 24, textHeight);
                Controls.Add(textLabel);

                var ok = new Button();
                ok.Text = "OK";
                ok.Font = TpsFont.Font10b;
                ok.Size = new Size(90, 34);
                ok.Location = new Point(BoxWidth - ok.Width - 12, textLabel.Bottom + 10);
                ok.Click += delegate { Close(); };
                Controls.Add(ok);

                ClientSize = new Size(BoxWidth, ok.Bottom + 12);
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                using (var pen = new Pen(TpsControl.DRAVEVIO_BG_Head_B, 2))
                {
                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    e.Graphics.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                }
            }
        }
    }
}
