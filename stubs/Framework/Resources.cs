// Stand-in for the pendant framework: the resource manager. Texts come from QuickSetTexts.txt
// beside the program ("KEY=text" a line; "\n" in a text is a line break); a missing key returns the
// key itself. There is no art: each image name gets a plain placeholder picture of the size the
// code draws it at, with the name written small on it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.IO;
using System.Text;

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public class TpsResourceManager
    {
        private const string TextFileName = "QuickSetTexts.txt";

        private static readonly object _lock = new object();
        private static Dictionary<string, string> _texts;
        private static readonly Dictionary<string, Image> _images = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);
        private static readonly Size DefaultImageSize = new Size(62, 55);
        private static readonly Dictionary<string, Size> _imageSizes = CreateImageSizes();

        public TpsResourceManager()
        {
        }

        public string GetString(string key)
        {
            if (key == null)
                return string.Empty;
            string text;
            if (Texts.TryGetValue(key, out text))
                return text;
            return key;
        }

        /// <summary>A shared placeholder picture for the name; never null, not to be disposed.</summary>
        public Image GetImage(string fileName)
        {
            string name = fileName ?? string.Empty;
            lock (_lock)
            {
                Image image;
                if (!_images.TryGetValue(name, out image))
                {
                    image = CreatePlaceholder(name);
                    _images.Add(name, image);
                }
                return image;
            }
        }

        private static Dictionary<string, string> Texts
        {
            get
            {
                lock (_lock)
                {
                    if (_texts == null)
                        _texts = LoadTexts();
                    return _texts;
                }
            }
        }

        private static Dictionary<string, string> LoadTexts()
        {
            var texts = new Dictionary<string, string>(StringComparer.Ordinal);
            try
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                string path = Path.Combine(dir, TextFileName);
                if (!File.Exists(path))
                    return texts;
                foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
                {
                    if (line.Length == 0 || line[0] == '#')
                        continue;
                    int eq = line.IndexOf('=');
                    if (eq <= 0)
                        continue;
                    texts[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
                }
            }
            catch (Exception e)
            {
                DRAVEVIO.Robotics.Dcl.ExceptionHelp.HandleException("TpsResourceManager", "LoadTexts", e);
            }
            return texts;
        }

        private static Dictionary<string, Size> CreateImageSizes()
        {
            var sizes = new Dictionary<string, Size>(StringComparer.OrdinalIgnoreCase);
            Action<Size, string[]> add = (size, names) => { foreach (string n in names) sizes[n] = size; };
            add(new Size(26, 23), new[] {
                "TpsQuickSetIconMotionAxis13Small.png", "TpsQuickSetIconMotionAxis46Small.png",
                "TpsQuickSetIconMotionAxis79Small.png", "TpsQuickSetMotionArmSmall.png",
                "TpsQuickSetMotionLinearSmall.png", "TpsQuickSetMotionReorientSmall.png",
                "TpsQuickSetIncrLargeUp_small.png", "TpsQuickSetIncrMediumUp_small.png",
                "TpsQuickSetIncrNo_small.png", "TpsQuickSetIncrSmallUp_small.png",
                "TpsQuickSetIncrUserUp_small.png", "TpsQuickSetStepMode.png" });
            add(new Size(90, 41), new[] { "TpsQuickSet.png" });
            add(new Size(50, 45), new[] { "TpsCloseButton.png", "TpsCloseButtonSel.png" });
            add(new Size(125, 50), new[] {
                "TpsRapidEditorScrollUp.bmp", "TpsRapidEditorScrollUpSel.bmp",
                "TpsRapidEditorScrollDown.bmp", "TpsRapidEditorScrollDownSel.bmp" });
            add(new Size(50, 125), new[] {
                "TpsRapidEditorScrollLeft.bmp", "TpsRapidEditorScrollLeftSel.bmp",
                "TpsRapidEditorScrollRight.bmp", "TpsRapidEditorScrollRightSel.bmp" });
            add(new Size(7, 7), new[] {
                "TpsDRAVEVIOMenuLeftLower.gif", "TpsDRAVEVIOMenuLeftMid.gif", "TpsDRAVEVIOMenuLeftUpperRounded.gif",
                "TpsDRAVEVIOMenuMidLower.gif", "TpsDRAVEVIOMenuMidUpperRounded.gif", "TpsDRAVEVIOMenuRightLower.gif",
                "TpsDRAVEVIOMenuRightMid.gif", "TpsDRAVEVIOMenuRightUpper.gif" });
            add(new Size(129, 40), new[] { "MrsLabelButton.jpg", "MrsLabelButtonSel.jpg" });
            add(new Size(24, 24), new[] { "Tool_small.png", "WorkObject_small.png" });
            add(new Size(32, 32), new[] { "tpu-Jogging32.png" });
            add(new Size(29, 29), new[] { "tpu-waringSign32.png" });
            add(new Size(30, 25), new[] { "InstantRun.png", "InstantStop.png" });
            add(new Size(62, 40), new[] { "LeftArrow.png", "RightArrow.png" });
            return sizes;
        }

        private static Image CreatePlaceholder(string fileName)
        {
            Size size;
            if (!_imageSizes.TryGetValue(fileName, out size))
                size = DefaultImageSize;
            string label = Label(fileName);
            bool selected = label.EndsWith("Sel", StringComparison.Ordinal);
            bool grey = label.EndsWith("Dis", StringComparison.Ordinal) || label.EndsWith("Gray", StringComparison.Ordinal);
            Color fill = selected ? Color.FromArgb(196, 212, 236) : grey ? Color.FromArgb(226, 226, 226) : Color.FromArgb(232, 238, 247);
            Color border = Color.FromArgb(104, 116, 140);
            Color text = grey ? Color.FromArgb(130, 130, 130) : Color.FromArgb(32, 40, 64);

            var bitmap = new Bitmap(size.Width, size.Height);
            using (Graphics g = Graphics.FromImage(bitmap))
            using (var pen = new Pen(border))
            {
                g.Clear(fill);
                g.DrawRectangle(pen, 0, 0, size.Width - 1, size.Height - 1);
                if (size.Width >= 16 && size.Height >= 12)
                {
                    float px = Math.Max(7f, Math.Min(10f, size.Height / 4f));
                    using (var font = new Font(FontFamily.GenericSansSerif, px, GraphicsUnit.Pixel))
                    using (var brush = new SolidBrush(text))
                    using (var format = new StringFormat())
                    {
                        // The code may draw its own text over the middle of a picture, so the name goes to
                        // the bottom (and, on a wide skin, to the corner).
                        format.Alignment = size.Width >= 3 * size.Height ? StringAlignment.Far : StringAlignment.Center;
                        format.LineAlignment = StringAlignment.Far;
                        format.Trimming = StringTrimming.None;
                        g.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                        g.DrawString(label, font, brush, new RectangleF(1, 1, size.Width - 2, size.Height - 2), format);
                    }
                }
            }
            return bitmap;
        }

        /// <summary>The name without extension and common prefixes, split into words.</summary>
        private static string Label(string fileName)
        {
            string name = Path.GetFileNameWithoutExtension(fileName);
            foreach (string prefix in new[] { "TpsQuickSetIcon", "TpsQuickSet", "TpsDRAVEVIOMenu", "TpsRapidEditor", "Tps", "tpu-" })
            {
                if (name.StartsWith(prefix, StringComparison.Ordinal) && name.Length > prefix.Length)
                {
                    name = name.Substring(prefix.Length);
                    break;
                }
            }
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c == '_' || c == '-')
                {
                    sb.Append(' ');
                    continue;
                }
                if (i > 0 && char.IsUpper(c) && !char.IsUpper(name[i - 1]) && name[i - 1] != '_')
                    sb.Append(' ');
                sb.Append(c);
            }
            return sb.ToString().Trim();
        }
    }
}
