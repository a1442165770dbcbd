// Stand-in for the pendant framework: the pendant's owner-drawn list control with its own item,
// sub-item, column and collection types (not the Windows Forms ListView).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using SWF = System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    public enum SortOrder
    {
        None,
        Ascending,
        Descending,
    }

    public class ColumnHeader
    {
        public ColumnHeader()
        {
            Text = string.Empty;
            Width = 60;
        }

        public string Text { get; set; }
        public int Width { get; set; }
        internal SWF.HorizontalAlignment TextAlign { get; set; }
    }

    /// <summary>One cell of a row; sub-item 0 is the item's own text.</summary>
    public class ListViewSubItem
    {
        private string _text = string.Empty;
        private int _imageIndex = -1;

        public ListViewSubItem()
        {
        }

        public string Text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; Changed(); }
        }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; Changed(); }
        }

        internal ListViewItem Item { get; set; }

        private void Changed()
        {
            if (Item != null)
                Item.Changed();
        }
    }

    public class ListViewItem
    {
        private readonly ListViewSubItemCollection _subItems;
        private int _imageIndex = -1;
        private bool _checked;
        private bool _enabled = true;
        private bool _checkBoxVisible = true;

        public ListViewItem() : this(string.Empty)
        {
        }

        public ListViewItem(string text)
        {
            _subItems = new ListViewSubItemCollection(this);
            _subItems.Add(text);
        }

        public string Text
        {
            get { return _subItems[0].Text; }
            set { _subItems[0].Text = value; }
        }

        public object Tag { get; set; }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; Changed(); }
        }

        public bool Checked
        {
            get { return _checked; }
            set { _checked = value; Changed(); }
        }

        /// <summary>Selecting one item clears the selection of the others (single selection).</summary>
        public bool Selected
        {
            get { return IsSelected; }
            set
            {
                IsSelected = value;
                if (value && ListView != null)
                    ListView.Items.ClearSelectionExcept(this);
                Changed();
            }
        }

        /// <summary>A disabled item is greyed and cannot be selected or checked by a tap.</summary>
        public bool Enabled
        {
            get { return _enabled; }
            set { _enabled = value; Changed(); }
        }

        public bool CheckBoxVisible
        {
            get { return _checkBoxVisible; }
            set { _checkBoxVisible = value; Changed(); }
        }

        public int Index
        {
            get { return ListView != null ? ListView.Items.IndexOf(this) : -1; }
        }

        /// <summary>The row's rectangle in the list's client coordinates.</summary>
        public Rectangle Bounds
        {
            get
            {
                if (ListView == null)
                    return new Rectangle(0, 0, 0, ListView.DefaultItemHeight);
                return ListView.GetRowBounds(Index);
            }
        }

        public ListViewSubItemCollection SubItems
        {
            get { return _subItems; }
        }

        internal ListView ListView { get; set; }
        internal bool IsSelected { get; set; }

        internal void Changed()
        {
            if (ListView != null && !ListView.IsDisposed)
                ListView.Invalidate();
        }

        public class ListViewSubItemCollection
        {
            private readonly ListViewItem _owner;
            private readonly List<ListViewSubItem> _list = new List<ListViewSubItem>();

            internal ListViewSubItemCollection(ListViewItem owner)
            {
                _owner = owner;
            }

            public ListViewSubItem this[int index]
            {
                get { return _list[index]; }
            }

            internal int Count
            {
                get { return _list.Count; }
            }

            public ListViewSubItem Add(string text)
            {
                var subItem = new ListViewSubItem();
                subItem.Text = text;
                return Add(subItem);
            }

            public ListViewSubItem Add(ListViewSubItem item)
            {
                item.Item = _owner;
                _list.Add(item);
                _owner.Changed();
                return item;
            }
        }
    }

    /// <summary>
    /// An owner-drawn list: rows of ItemHeigth pixels, a header in Details view, optional check
    /// boxes and images. A tap on an enabled row selects it, toggles its check mark when
    /// CheckBoxes is on, and raises ItemActivate. TopItemIndex (or the mouse wheel) scrolls.
    /// </summary>
    public class ListView : TpsControl
    {
        internal const int DefaultItemHeight = 32;
        private const int HeaderHeight = 28;
        private const int CheckSize = 14;

        private readonly ListViewItemCollection _items;
        private readonly ColumnHeaderCollection _columns;
        private SWF.View _view = SWF.View.List;
        private SWF.ColumnHeaderStyle _headerStyle = SWF.ColumnHeaderStyle.Clickable;
        private SWF.BorderStyle _borderStyle = SWF.BorderStyle.FixedSingle;
        private SWF.ImageList _smallImageList;
        private SWF.ImageList _subItemsImageList;
        private SortOrder _sorting = SortOrder.None;
        private bool _showSelection = true;
        private bool _checkBoxes;
        private int _itemHeight = DefaultItemHeight;
        private int _borderSize = 1;
        private int _topItemIndex;
        private int _pressedRow = -1;

        public ListView()
        {
            SetStyle(SWF.ControlStyles.UserPaint | SWF.ControlStyles.AllPaintingInWmPaint |
                     SWF.ControlStyles.OptimizedDoubleBuffer | SWF.ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            _items = new ListViewItemCollection(this);
            _columns = new ColumnHeaderCollection(this);
            Size = new Size(200, 150);
        }

        public event EventHandler ItemActivate;

        public ListViewItemCollection Items
        {
            get { return _items; }
        }

        public ColumnHeaderCollection Columns
        {
            get { return _columns; }
        }

        public ListViewItem SelectedItem
        {
            get
            {
                foreach (ListViewItem item in _items)
                    if (item.IsSelected)
                        return item;
                return null;
            }
        }

        public SWF.View View
        {
            set { _view = value; Invalidate(); }
        }

        public bool ShowSelection
        {
            set { _showSelection = value; Invalidate(); }
        }

        /// <summary>Kept only: this list has no scroll buttons.</summary>
        public bool SelectionEnabledOverScrollbuttons { get; set; }

        public SWF.ImageList SmallImageList
        {
            get { return _smallImageList; }
            set { _smallImageList = value; Invalidate(); }
        }

        public SWF.ImageList SubItemsImageList
        {
            set { _subItemsImageList = value; Invalidate(); }
        }

        public SWF.ColumnHeaderStyle HeaderStyle
        {
            set { _headerStyle = value; Invalidate(); }
        }

        /// <summary>Kept only: the selection is always single.</summary>
        public bool MultiSelect { get; set; }

        public bool CheckBoxes
        {
            set { _checkBoxes = value; Invalidate(); }
        }

        /// <summary>When not None, items are kept sorted by text as they are added.</summary>
        public SortOrder Sorting
        {
            set { _sorting = value; if (value != SortOrder.None) Sort(); }
        }

        public int ItemHeigth
        {
            set { _itemHeight = Math.Max(1, value); Invalidate(); }
        }

        public SWF.BorderStyle BorderStyle
        {
            set { _borderStyle = value; Invalidate(); }
        }

        public int BorderSize
        {
            set { _borderSize = Math.Max(0, value); Invalidate(); }
        }

        public int TopItemIndex
        {
            get { return _topItemIndex; }
            set
            {
                int top = Math.Max(0, Math.Min(value, _items.Count - FullRows));
                if (top != _topItemIndex)
                {
                    _topItemIndex = top;
                    Invalidate();
                }
            }
        }

        public void EnsureVisible(int index)
        {
            if (index < 0 || index >= _items.Count)
                return;
            if (index < _topItemIndex)
                TopItemIndex = index;
            else if (index >= _topItemIndex + FullRows)
                TopItemIndex = index - FullRows + 1;
        }

        /// <summary>Sorts by text, descending when Sorting is Descending, else ascending.</summary>
        public void Sort()
        {
            _items.SortItems(_sorting == SortOrder.Descending ? -1 : 1);
            Invalidate();
        }

        private int Border
        {
            get { return _borderStyle == SWF.BorderStyle.None ? 0 : _borderSize; }
        }

        private bool ShowHeader
        {
            get { return _view == SWF.View.Details && _headerStyle != SWF.ColumnHeaderStyle.None; }
        }

        private int RowsTop
        {
            get { return Border + (ShowHeader ? HeaderHeight : 0); }
        }

        private int FullRows
        {
            get { return Math.Max(1, (ClientSize.Height - RowsTop - Border) / _itemHeight); }
        }

        internal int SortDirection
        {
            get { return _sorting == SortOrder.Descending ? -1 : _sorting == SortOrder.Ascending ? 1 : 0; }
        }

        internal Rectangle GetRowBounds(int index)
        {
            return new Rectangle(Border, RowsTop + (index - _topItemIndex) * _itemHeight,
                                 Math.Max(0, ClientSize.Width - 2 * Border), _itemHeight);
        }

        private int RowAt(Point p)
        {
            if (p.Y < RowsTop || p.X < 0 || p.X >= ClientSize.Width || p.Y >= ClientSize.Height - Border)
                return -1;
            int row = _topItemIndex + (p.Y - RowsTop) / _itemHeight;
            return row < _items.Count ? row : -1;
        }

        /// <summary>Cell rectangles of a row: one per column in Details view, else the whole row.</summary>
        private List<Rectangle> Cells(Rectangle row)
        {
            var cells = new List<Rectangle>();
            if (_view != SWF.View.Details || _columns.Count == 0)
            {
                cells.Add(row);
                return cells;
            }
            int x = row.X;
            for (int c = 0; c < _columns.Count; c++)
            {
                cells.Add(new Rectangle(x, row.Y, _columns[c].Width, row.Height));
                x += _columns[c].Width;
            }
            return cells;
        }

        protected override void OnPaint(SWF.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            int border = Border;
            var inner = new Rectangle(border, border, Math.Max(0, ClientSize.Width - 2 * border), Math.Max(0, ClientSize.Height - 2 * border));
            Region oldClip = g.Clip;
            g.SetClip(inner);

            if (ShowHeader)
            {
                var header = new Rectangle(inner.X, inner.Y, inner.Width, HeaderHeight);
                using (var brush = new SolidBrush(Color.FromArgb(226, 230, 238)))
                    g.FillRectangle(brush, header);
                using (var pen = new Pen(Color.FromArgb(160, 168, 184)))
                {
                    g.DrawLine(pen, header.Left, header.Bottom - 1, header.Right, header.Bottom - 1);
                    List<Rectangle> cells = Cells(header);
                    for (int c = 0; c < cells.Count && c < _columns.Count; c++)
                    {
                        DrawText(g, _columns[c].Text, Rectangle.Inflate(cells[c], -4, 0), DRAVEVIO_BG_Head_B, _columns[c].TextAlign);
                        g.DrawLine(pen, cells[c].Right - 1, header.Top + 4, cells[c].Right - 1, header.Bottom - 5);
                    }
                }
            }

            using (var linePen = new Pen(Color.FromArgb(225, 228, 234)))
            {
                for (int i = _topItemIndex; i < _items.Count; i++)
                {
                    Rectangle row = GetRowBounds(i);
                    if (row.Top >= inner.Bottom)
                        break;
                    PaintRow(g, _items[i], row);
                    g.DrawLine(linePen, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
                }
            }

            g.Clip = oldClip;
            if (border > 0)
            {
                using (var pen = new Pen(Enabled ? Color.FromArgb(150, 158, 175) : Color.LightGray, border))
                {
                    pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                    g.DrawRectangle(pen, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
                }
            }
            base.OnPaint(e);
        }

        private void PaintRow(Graphics g, ListViewItem item, Rectangle row)
        {
            bool selected = _showSelection && item.IsSelected;
            Color text = !Enabled || !item.Enabled ? Color.Gray : selected ? Color.White : ForeColor;
            if (selected)
            {
                using (var brush = new SolidBrush(DRAVEVIO_BG_Head_W))
                    g.FillRectangle(brush, row);
            }
            List<Rectangle> cells = Cells(row);
            for (int c = 0; c < cells.Count && c < item.SubItems.Count; c++)
            {
                Rectangle cell = cells[c];
                int x = cell.X + 4;
                if (c == 0)
                {
                    if (_checkBoxes && item.CheckBoxVisible)
                    {
                        DrawCheckBox(g, new Rectangle(x, cell.Y + (cell.Height - CheckSize) / 2, CheckSize, CheckSize),
                                     item.Checked, Enabled && item.Enabled);
                        x += CheckSize + 6;
                    }
                    else if (_checkBoxes)
                    {
                        x += CheckSize + 6;
                    }
                    x = DrawListImage(g, _smallImageList, item.ImageIndex, x, cell);
                }
                else
                {
                    x = DrawListImage(g, _subItemsImageList, item.SubItems[c].ImageIndex, x, cell);
                }
                SWF.HorizontalAlignment align = c < _columns.Count && _view == SWF.View.Details ? _columns[c].TextAlign : SWF.HorizontalAlignment.Left;
                DrawText(g, item.SubItems[c].Text, new Rectangle(x, cell.Y, Math.Max(0, cell.Right - x - 2), cell.Height), text, align);
            }
        }

        private static int DrawListImage(Graphics g, SWF.ImageList list, int index, int x, Rectangle cell)
        {
            if (list == null || index < 0 || index >= list.Images.Count)
                return x;
            Size size = list.ImageSize;
            list.Draw(g, x, cell.Y + (cell.Height - size.Height) / 2, size.Width, size.Height, index);
            return x + size.Width + 4;
        }

        private void DrawText(Graphics g, string text, Rectangle rect, Color color, SWF.HorizontalAlignment align)
        {
            if (string.IsNullOrEmpty(text) || rect.Width <= 0)
                return;
            SWF.TextFormatFlags flags = SWF.TextFormatFlags.VerticalCenter | SWF.TextFormatFlags.SingleLine |
                                        SWF.TextFormatFlags.EndEllipsis | SWF.TextFormatFlags.NoPrefix;
            if (align == SWF.HorizontalAlignment.Center)
                flags |= SWF.TextFormatFlags.HorizontalCenter;
            else if (align == SWF.HorizontalAlignment.Right)
                flags |= SWF.TextFormatFlags.Right;
            SWF.TextRenderer.DrawText(g, text, Font, rect, color, flags);
        }

        private static void DrawCheckBox(Graphics g, Rectangle box, bool isChecked, bool enabled)
        {
            g.FillRectangle(Brushes.White, box);
            using (var pen = new Pen(enabled ? DRAVEVIO_BG_Head_B : Color.Gray))
            {
                g.DrawRectangle(pen, box.X, box.Y, box.Width - 1, box.Height - 1);
                if (isChecked)
                {
                    pen.Width = 2;
                    g.DrawLines(pen, new[] {
                        new Point(box.X + 3, box.Y + box.Height / 2),
                        new Point(box.X + box.Width / 2 - 1, box.Bottom - 4),
                        new Point(box.Right - 3, box.Y + 3) });
                }
            }
        }

        protected override void OnMouseDown(SWF.MouseEventArgs e)
        {
            _pressedRow = e.Button == SWF.MouseButtons.Left ? RowAt(e.Location) : -1;
            if (!Focused)
                Focus();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(SWF.MouseEventArgs e)
        {
            int row = _pressedRow;
            _pressedRow = -1;
            base.OnMouseUp(e);
            if (row < 0 || row != RowAt(e.Location) || !Enabled)
                return;
            ListViewItem item = _items[row];
            if (!item.Enabled)
                return;
            item.Selected = true;
            if (_checkBoxes && item.CheckBoxVisible)
                item.Checked = !item.Checked;
            Invalidate();
            EventHandler handler = ItemActivate;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected override void OnMouseWheel(SWF.MouseEventArgs e)
        {
            TopItemIndex = _topItemIndex - Math.Sign(e.Delta);
            base.OnMouseWheel(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            Invalidate();
            base.OnEnabledChanged(e);
        }

        public class ListViewItemCollection : IEnumerable
        {
            private readonly ListView _owner;
            private readonly List<ListViewItem> _list = new List<ListViewItem>();

            internal ListViewItemCollection(ListView owner)
            {
                _owner = owner;
            }

            public ListViewItem this[int index]
            {
                get { return _list[index]; }
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public ListViewItem Add(ListViewItem item)
            {
                item.ListView = _owner;
                int direction = _owner.SortDirection;
                int index = _list.Count;
                if (direction != 0)
                {
                    while (index > 0 && Compare(_list[index - 1], item) * direction > 0)
                        index--;
                }
                _list.Insert(index, item);
                if (item.IsSelected)
                    ClearSelectionExcept(item);
                _owner.Invalidate();
                return item;
            }

            public void Clear()
            {
                foreach (ListViewItem item in _list)
                    item.ListView = null;
                _list.Clear();
                _owner._topItemIndex = 0;
                _owner.Invalidate();
            }

            public IEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }

            internal int IndexOf(ListViewItem item)
            {
                return _list.IndexOf(item);
            }

            internal void ClearSelectionExcept(ListViewItem selected)
            {
                foreach (ListViewItem item in _list)
                    if (item != selected)
                        item.IsSelected = false;
            }

            internal void SortItems(int direction)
            {
                // Insertion sort: stable, and the lists are short.
                for (int i = 1; i < _list.Count; i++)
                {
                    ListViewItem item = _list[i];
                    int j = i;
                    while (j > 0 && Compare(_list[j - 1], item) * direction > 0)
                    {
                        _list[j] = _list[j - 1];
                        j--;
                    }
                    _list[j] = item;
                }
            }

            private static int Compare(ListViewItem a, ListViewItem b)
            {
                return string.Compare(a.Text, b.Text, StringComparison.CurrentCulture);
            }
        }

        public class ColumnHeaderCollection
        {
            private readonly ListView _owner;
            private readonly List<ColumnHeader> _list = new List<ColumnHeader>();

            internal ColumnHeaderCollection(ListView owner)
            {
                _owner = owner;
            }

            public ColumnHeader this[int index]
            {
                get { return _list[index]; }
            }

            internal int Count
            {
                get { return _list.Count; }
            }

            public ColumnHeader Add(ColumnHeader column)
            {
                _list.Add(column);
                _owner.Invalidate();
                return column;
            }

            public ColumnHeader Add(string text, int width, SWF.HorizontalAlignment textAlign)
            {
                var column = new ColumnHeader();
                column.Text = text;
                column.Width = width;
                column.TextAlign = textAlign;
                return Add(column);
            }
        }
    }
}
