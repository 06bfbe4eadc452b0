/*
 * Implements a WinForms control for editing a page layout of rectangular items that are stored in
 * layout units (2100 by 3200 by default) and drawn scaled to a display width given through
 * SetLayout. Clicks either select items, hit-testing the topmost first, or drop a pending
 * AddItemData item. Hovering a selected item picks one of nine zones in a 3x3 grid, which sets the
 * cursor, and a left-button drag then moves or resizes every selected item by the same layout-unit
 * delta. Items, SelectedItems, AddItemData, m_HitItem and m_hit are shared by the mouse handlers,
 * so the hover that sets m_hit must come before the drag that reads it. Copy and Past carry
 * selected items through an XML string shaped as top/Items/Item, using the find-or-create and
 * default-returning node helpers at the end of the class.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
namespace SyriRel
{
    /// <summary>
    /// Field-only holder for a map view column header; m_no and nSort start at -1, and Map and Tag
    /// are untyped object slots.
    /// </summary>
    public class myColMapHeader
    {
        public String Text = "";
        public String Name = "";
        public int Width = 0;
        public int Style = 0;
        public int m_stat = 0;
        public int m_no = -1;
        public int nSort = -1;
        public Object Map = null;
        public Object Tag = null;
    }
    /// <summary>
    /// Field-only holder for a map view row: Cells is created empty for each instance, Width starts
    /// at 20, Height at -1 and Visible at false.
    /// </summary>
    public class myMapViewItem
    {
        public Collection<myMapViewCell> Cells = new Collection<myMapViewCell>();
        public String Text = "";
        public Object Map = null;
        public int Width = 20;
        public int Height = -1;
        public bool Visible = false;
        public int m_stat = 0;
        public int m_no = -1;
        public bool Selected = false;
        public object Tag = null;
    }
    /// <summary>
    /// Field-only holder for one cell; Row and Col start at -1 and Text starts as null rather than
    /// empty.
    /// </summary>
    public class myMapViewCell
    {
        public int Row = -1;
        public int Col = -1;
        public String Text = null;
        public bool Selected = false;
    }
    /// <summary>
    /// Control whose item coordinates live in layout units; each conversion is integer math of the
    /// form v * m_dw / m_layw to reach the screen or v * m_layw / m_dw to reach layout units,
    /// multiplying before dividing so small values are not truncated to zero first.
    /// </summary>
    public class myLayouter: UserControl
    {
        /// <summary>
        /// One rectangle on the layout: x, y, w and h are in layout units, Select marks it for
        /// drawing with its 3x3 grid, and hit holds the zone last found for it by SelectObject.
        /// </summary>
        public class myLayoutItem
        {
            public string type = "";
            public string title = "";
            public bool deltitle = false;
            public bool deltail = false;
            public int x=-1;
            public int y=-1;
            public int w=-1;
            public int h=-1;
            public bool multline = false;
            public int fs=-1;
            public int gkan = -1;
            public int cols = -1;
            public int rows = -1;
            public bool expand = false;
            public bool wexpand = false;
            public bool Select = false;
            public int hit = -1;
            public Object dat = null;
            /// <summary>
            /// Returns a new item with all eighteen fields copied one by one; dat is an object
            /// reference, so the clone and the original share the same dat instance.
            /// </summary>
            public myLayouter.myLayoutItem Clone()
            {
                myLayouter.myLayoutItem tmp;
                tmp = new myLayouter.myLayoutItem();
                tmp.type = type;
                tmp.title = title;
                tmp.deltitle = deltitle;
                tmp.deltail = deltail;

                tmp.x = x;
                tmp.y = y;
                tmp.w = w;
                tmp.h = h;

                tmp.multline = multline;
                tmp.fs = fs;
                tmp.gkan = gkan;
                tmp.Select = Select;
                tmp.hit = hit;
                tmp.dat = dat;
                tmp.cols = cols;
                tmp.rows = rows;

                tmp.expand = expand;
                tmp.wexpand = wexpand;

                return tmp;
            }
        }
        /// <summary>
        /// All three event delegates take a sender and EventArgs; the control raises them with the
        /// real sender and MouseEventArgs from a click or drag, or with a null sender from
        /// AddedItemData.
        /// </summary>
        public delegate void myLayouterItemAdded(object sender, EventArgs e);
        public delegate void myLayouterItemValueChanged(object sender, EventArgs e);
        public delegate void myLayouterSelectedIndexChanged(object sender, EventArgs e);

        /// <summary>
        /// Every item on the layout in draw order; later items paint over earlier ones, and
        /// SelectObject scans from the end so the topmost one wins.
        /// </summary>
        public Collection<myLayoutItem> Items = new Collection<myLayoutItem>();
        public Collection<int> SelectedIndices = new Collection<int>();
        /// <summary>
        /// Selected items in the order they were picked; index 0 is the reference item for
        /// ArrangeObject, and every move or resize is applied to all entries.
        /// </summary>
        public Collection<myLayoutItem> SelectedItems = new Collection<myLayoutItem>();
        /// <summary>
        /// Size of the layout space in layout units; m_layw is the divisor of every
        /// layout-to-screen conversion, and m_layh sets the height of the page frame.
        /// </summary>
        public int m_layw = 2100;
        public int m_layh = 3200;
        /// <summary>
        /// Display size set by SetLayout(w, h, 1); only m_dw takes part in scaling, so both axes
        /// use the same width ratio. With the -1 default the conversions give negative coordinates,
        /// and a zero makes the integer screen-to-layout divisions throw DivideByZeroException.
        /// </summary>
        public int m_dw = -1;
        public int m_dh = -1;
        /// <summary>
        /// Font family used to draw the titles of Text items.
        /// </summary>
        public String m_fnt = "MS UI Gothic";
        /// <summary>
        /// Pending item to place; while it is non-null, a left click drops it at the click point
        /// instead of selecting, mouse moves skip hover and drag, and a right click discards it.
        /// </summary>
        public myLayouter.myLayoutItem AddItemData = null;
        /// <summary>
        /// Screen position of the previous mouse event in a drag; MouseMove rewrites it on each
        /// step so the deltas are incremental, and -1 marks no drag start.
        /// </summary>
        public int m_startx = -1;
        public int m_starty = -1;
        /// <summary>
        /// Selected item under the cursor as found by MoveSelectedHit; while it is non-null a left
        /// click leaves the selection alone, and ResizeMoveObject uses its size for the
        /// minimum-size checks.
        /// </summary>
        public myLayouter.myLayoutItem m_HitItem = null; 
        /// <summary>
        /// Hover zone from MoveSelectedHit: 0 to 8 in row-major order over a 3x3 grid of the hit
        /// item (0 top-left, 4 center, 8 bottom-right), or -1 when the cursor is over no selected
        /// item.
        /// </summary>
        public int m_hit=-1;

        /* methods */

        protected override void Dispose(bool disposing)
        {
            // Releases designer components only on an explicit Dispose, not when called from a
            // finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer setup: white background, font-based autoscaling, and the Paint, MouseMove,
        /// MouseClick and MouseDown handlers that drive all editing.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // myLayouter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "myLayouter";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.myLayouter_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.myLayouter_MouseMove);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.myLayouter_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.myLayouter_MouseDown);
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Each public event keeps its subscribers in a private delegate field so the myLayouter_*
        /// raise methods below can invoke them.
        /// </summary>
        private myLayouterSelectedIndexChanged selectedIndexChangedHandler;
        public event myLayouterSelectedIndexChanged SelectedIndexChanged
        {
            add { selectedIndexChangedHandler += value; }
            remove { selectedIndexChangedHandler -= value; }
        }

        private myLayouterItemAdded itemAddedHandler;
        public event myLayouterItemAdded ItemAdded
        {
            add { itemAddedHandler += value; }
            remove { itemAddedHandler -= value; }
        }

        private myLayouterItemValueChanged itemValueChangedHandler;
        public event myLayouterItemValueChanged ItemValueChanged
        {
            add { itemValueChangedHandler += value; }
            remove { itemValueChangedHandler -= value; }
        }

        public myLayouter()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Raises SelectedIndexChanged only when there are subscribers; the null check avoids
        /// calling an empty delegate. The two raise methods below work the same way.
        /// </summary>
        private void myLayouter_SelectedIndexChanged(System.Object sender,EventArgs e)
        {
            if (selectedIndexChangedHandler != null)
            {
                selectedIndexChangedHandler((Object)sender, (EventArgs)e);
            }
        }
        private void myLayouter_ItemAdded(System.Object sender, EventArgs e)
        {
            if (itemAddedHandler != null)
            {
                itemAddedHandler((Object)sender, (EventArgs)e);
            }
        }
        private void myLayouter_ItemValueChanged(System.Object sender, EventArgs e)
        {
            if (itemValueChangedHandler != null)
            {
                itemValueChangedHandler((Object)sender, (EventArgs)e);
            }
        }
        /// <summary>
        /// Type 0 sets the layout space size and type 1 the display size used for scaling; any
        /// other type leaves both unchanged. Example: SetLayout(700, 990, 1) with the default
        /// m_layw of 2100 maps layout x 300 to screen x 300 * 700 / 2100 = 100.
        /// </summary>
        public void SetLayout(int w, int h, int type)
        {
            if (type == 0)
            {
                m_layw = w;
                m_layh = h;
            }
            else if (type == 1)
            {
                m_dw = w;
                m_dh = h;
            }

        }
        /// <summary>
        /// Appends the item and also lists it as selected, without touching its Select flag or
        /// raising any event; Past uses this so pasted items end up selected.
        /// </summary>
        public void AddLayoutItem(myLayoutItem item)
        {
            Items.Add(item);
            SelectedItems.Add(item);
        }

        /// <summary>
        /// Repaints by drawing the whole layout onto the paint Graphics.
        /// </summary>
        private void myLayouter_Paint(object sender,PaintEventArgs e)
        {
            DrawForm(e.Graphics);
        }
        /// <summary>
        /// Draws every item in list order, adding the title for Text items, then a page frame at
        /// layout (100, 150) that is 1900 wide and m_layh - 270 tall; with the default height of
        /// 3200 the frame ends at y 3080.
        /// </summary>
        public void DrawForm(Graphics g)
        {
            int strw=10;
            strw = TextRenderer.MeasureText(g, "A", this.Font).Width;

            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].type == "Text")
                {
                    float fs;
                    Font f;
                    // Font size scales with item height: for h 100, m_dw 700 and m_layw 2100 the
                    // size is 60 * 700 / 2100 = 20.
                    fs = (float)(Items[i].h * 0.6) * m_dw / m_layw;
                    f = new Font(m_fnt, fs);
                    // The title is drawn at the item's top-left corner; y is scaled by the width
                    // ratio like every other vertical value.
                    g.DrawString(Items[i].title, f, Brushes.Black, (float)(Items[i].x * m_dw / m_layw), (float)(Items[i].y * m_dw / m_layw));
                    f.Dispose();
                }
                // A selected item gets its outline plus two vertical and two horizontal lines at
                // the thirds, showing the nine zones that SelectObject and MoveSelectedHit test.
                if (Items[i].Select == true)
                {
                    g.DrawRectangle(new Pen(Brushes.Black), Items[i].x * m_dw / m_layw, Items[i].y * m_dw / m_layw, Items[i].w * m_dw / m_layw, Items[i].h * m_dw / m_layw);
                    g.DrawLine(new Pen(Brushes.Black), (Items[i].x + Items[i].w / 3) * m_dw / m_layw, Items[i].y * m_dw / m_layw, (Items[i].x + Items[i].w / 3) * m_dw / m_layw, (Items[i].y + Items[i].h) * m_dw / m_layw);
                    g.DrawLine(new Pen(Brushes.Black), (Items[i].x + Items[i].w * 2 / 3) * m_dw / m_layw, Items[i].y * m_dw / m_layw, (Items[i].x + Items[i].w * 2 / 3) * m_dw / m_layw, (Items[i].y + Items[i].h) * m_dw / m_layw);
                    g.DrawLine(new Pen(Brushes.Black), Items[i].x * m_dw / m_layw, (Items[i].y + Items[i].h / 3) * m_dw / m_layw, (Items[i].x + Items[i].w) * m_dw / m_layw, (Items[i].y + Items[i].h / 3) * m_dw / m_layw);
                    g.DrawLine(new Pen(Brushes.Black), Items[i].x * m_dw / m_layw, (Items[i].y + Items[i].h * 2 / 3) * m_dw / m_layw, (Items[i].x + Items[i].w) * m_dw / m_layw, (Items[i].y + Items[i].h * 2 / 3) * m_dw / m_layw);
                }
                else
                {
                    g.DrawRectangle(new Pen(Brushes.Black), Items[i].x * m_dw / m_layw, Items[i].y * m_dw / m_layw, Items[i].w * m_dw / m_layw, Items[i].h * m_dw / m_layw);
                }
            }
            /* A4 */
            g.DrawRectangle(new Pen(Brushes.Black), 100 * m_dw / m_layw, 150 * m_dw / m_layw, 1900 * m_dw / m_layw, (m_layh-270) * m_dw / m_layw);

        }
        /// <summary>
        /// Removes each selected item from Items, then clears the selection and m_HitItem so a
        /// later drag or click cannot reach a removed item, and repaints.
        /// </summary>
        public void DeleteItem()
        {
            for (int i = 0; i < SelectedItems.Count; i++)
            {
                Items.Remove(SelectedItems[i]);
            }
            SelectedItems.Clear();
            m_HitItem = null;
            this.Refresh();
        }
        /// <summary>
        /// Aligns or sizes every selected item to the first one in SelectedItems, which stays
        /// unchanged: flg 0 aligns left edges, 1 top edges, 2 bottom edges and 3 right edges, 10
        /// copies the width and 11 the height. Other values change nothing but still repaint.
        /// </summary>
        public void ArrangeObject(int flg)
        {

            if (SelectedItems.Count > 0)
            {
                for (int i = 1; i < SelectedItems.Count; i++)
                {
                    if (flg == 0)
                    {
                        SelectedItems[i].x = SelectedItems[0].x;
                    }
                    else if (flg == 1)
                    {
                        SelectedItems[i].y = SelectedItems[0].y;
                    }
                    else if (flg == 2)
                    {
                        // Keeps bottom edges equal: with a reference y of 100 and h of 50, an item
                        // of height 20 gets y 100 + 50 - 20 = 130.
                        SelectedItems[i].y = SelectedItems[0].y + SelectedItems[0].h - SelectedItems[i].h;
                    }
                    else if (flg == 3)
                    {
                        SelectedItems[i].x = SelectedItems[0].x + SelectedItems[0].w - SelectedItems[i].w;
                    }
                    else if (flg == 10)
                    {
                        SelectedItems[i].w = SelectedItems[0].w;
                    }
                    else if (flg == 11)
                    {
                        SelectedItems[i].h = SelectedItems[0].h;
                    }
                }
            }
            this.Refresh();
        }
        /// <summary>
        /// Empties the items and both selection lists without repainting.
        /// </summary>
        public void Clear()
        {
            SelectedIndices.Clear();
            SelectedItems.Clear();
            Items.Clear();
        }
        /// <summary>
        /// Unselects by emptying SelectedItems and clearing Select on each item in Items; an item
        /// not yet in Items keeps its flag.
        /// </summary>
        public void ClearSelect()
        {
            SelectedItems.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Select = false;
            }
        }

        /// <summary>
        /// Hit-tests a screen point against Items, marks the hit item selected, records its zone in
        /// hit, appends it to SelectedItems and returns it; returns null when nothing is under the
        /// point.
        /// </summary>
        public myLayouter.myLayoutItem SelectObject(int x, int y)
        {
            myLayouter.myLayoutItem obj=null;
            int dx,dy;
            // Both screen coordinates are divided by m_dw, matching the width-only scaling in
            // DrawForm.
            dx = x * m_layw / m_dw;
            dy = y * m_layw / m_dw;

            // Scanning from the end finds the item drawn last, so the visible one wins when
            // rectangles overlap, and the return stops at that one item.
            for (int i = (Items.Count - 1); i > -1; i--)
            {
                // The outer test includes all four edges while the zone tests are half-open, so a
                // point on the right or bottom edge falls into the last column or row through the
                // else branches.
                if ((Items[i].x <= dx && dx <= (Items[i].x + Items[i].w)) && (Items[i].y <= dy && dy <= (Items[i].y + Items[i].h)))
                {
                    Items[i].Select = true;
                    // Zones use integer thirds: for x 0 and w 90, dx 0 to 29 is column 0, 30 to 59
                    // is column 1, and 60 to 90 is column 2; rows work the same way with h.
                    if ((Items[i].y <= dy && dy < (Items[i].y + Items[i].h / 3)))
                    {
                        /* 左上 */
                        if ((Items[i].x <= dx && dx < (Items[i].x + Items[i].w / 3)))
                        {
                            Items[i].hit = 0;
                        }
                        else if ((Items[i].x + Items[i].w / 3) <= dx && dx < (Items[i].x + Items[i].w * 2 / 3)) {
                            Items[i].hit = 1;
                        }
                        else
                        {
                            Items[i].hit = 2;
                        }
                    }

                    else if ((Items[i].y + Items[i].h / 3) <= dy && dy < (Items[i].y + Items[i].h * 2 / 3))
                    {
                        if ((Items[i].x <= dx && dx < (Items[i].x + Items[i].w / 3)))
                        {
                            Items[i].hit = 3;
                        }
                        else if ((Items[i].x + Items[i].w / 3) <= dx && dx < (Items[i].x + Items[i].w * 2 / 3))
                        {
                            Items[i].hit = 4;
                        }
                        else
                        {
                            Items[i].hit = 5;
                        }
                    }
                    else
                    {
                        if ((Items[i].x <= dx && dx < (Items[i].x + Items[i].w / 3)))
                        {
                            Items[i].hit = 6;
                        }
                        else if ((Items[i].x + Items[i].w / 3) <= dx && dx < (Items[i].x + Items[i].w * 2 / 3))
                        {
                            Items[i].hit = 7;
                        }
                        else
                        {
                            Items[i].hit = 8;
                        }
                    }
                    obj = Items[i];
                    // No check is made for an item already in SelectedItems, so Control-clicking a
                    // selected item lists it again.
                    SelectedItems.Add(Items[i]);
                    return obj;

                }
            }
            return obj;
        }
        /// <summary>
        /// Places the pending AddItemData at a screen point as a left click would, then raises
        /// ItemAdded and SelectedIndexChanged with a null sender and a right-button MouseEventArgs
        /// carrying the point. AddItemData must be non-null, or the first assignment throws.
        /// </summary>
        public void AddedItemData(int x, int y)
        {
            AddItemData.x = x * m_layw / m_dw;
            AddItemData.y = y * m_layw / m_dw;
            // Select is set before ClearSelect, which works because ClearSelect resets only items
            // already in Items and the new item is added after it.
            AddItemData.Select = true;
            ClearSelect();

            Items.Add(AddItemData);
            SelectedItems.Add(AddItemData);

            // Clearing the pending item ends add mode, so later clicks select again.
            AddItemData = null;

            MouseEventArgs ex;
            ex = new MouseEventArgs(MouseButtons.Right, 0, x, y, 0);
            myLayouter_ItemAdded(null, ex); 
            myLayouter_SelectedIndexChanged(null, ex);


            this.Refresh();
        }
        /// <summary>
        /// Left click: with no pending item, the selection changes only when the cursor is not over
        /// a selected item (m_HitItem is null), so releasing a drag on a selected item keeps the
        /// selection, and Control extends the selection instead of replacing it. With a pending
        /// item, the click drops it at the click point. Right click cancels a pending item.
        /// </summary>
        private void myLayouter_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (AddItemData == null)
                {
                    if (m_HitItem == null)
                    {
                        if ((ModifierKeys & Keys.Control) != Keys.Control)
                        {
                            ClearSelect();
                        }
                        SelectObject(e.Location.X, e.Location.Y);
                        myLayouter_SelectedIndexChanged(sender, e);
                    }
                }
                else
                {
                    // Same placement steps as AddedItemData, keeping the Select-then-ClearSelect
                    // order so the new item stays flagged.
                    AddItemData.x = e.Location.X * m_layw / m_dw;
                    AddItemData.y = e.Location.Y * m_layw / m_dw;
                    AddItemData.Select = true;
                    ClearSelect();

                    Items.Add(AddItemData);
                    SelectedItems.Add(AddItemData);

                    AddItemData = null;

                    myLayouter_ItemAdded(sender, e);
                    myLayouter_SelectedIndexChanged(sender, e);
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                AddItemData = null;
                SetCurrentCursor(Cursors.Default);
            }
            // Repaints after every click, whichever button was used.
            this.Refresh();
        }
     
        /// <summary>
        /// Records the drag start only when something is selected; otherwise it resets the start to
        /// -1 and forgets the hit item.
        /// </summary>
        private void myLayouter_MouseDown(object sender, MouseEventArgs e)
        {
            if (SelectedItems.Count > 0)
            {
                m_startx = e.Location.X;
                m_starty = e.Location.Y;
            }
            else
            {
                m_startx = -1;
                m_starty = -1;
                m_HitItem = null;
            }
        }
        /// <summary>
        /// Finds the first selected item, in SelectedItems order, that contains the screen point,
        /// stores it in m_HitItem and returns its zone 0 to 8 using the same thirds as
        /// SelectObject; returns -1 with m_HitItem null when the point is over no selected item.
        /// </summary>
        public int MoveSelectedHit(int x, int y)
        {
            int dx,dy;
            dx = x * m_layw / m_dw;
            dy = y * m_layw / m_dw;

            // Reset first so that moving off all selected items clears the hit item that
            // MouseClick checks.
            m_HitItem = null;
            for (int i = 0; i < SelectedItems.Count; i++)
            {
                if ((SelectedItems[i].x <= dx && dx <= (SelectedItems[i].x + SelectedItems[i].w)) && (SelectedItems[i].y <= dy && dy <= (SelectedItems[i].y + SelectedItems[i].h)))
                {
                    m_HitItem = SelectedItems[i];
                    if ((SelectedItems[i].y <= dy && dy < (SelectedItems[i].y + SelectedItems[i].h / 3)))
                    {
                        /* 左上 */
                        if ((SelectedItems[i].x <= dx && dx < (SelectedItems[i].x + SelectedItems[i].w / 3)))
                        {
                            return 0;
                        }
                        else if ((SelectedItems[i].x + SelectedItems[i].w / 3) <= dx && dx < (SelectedItems[i].x + SelectedItems[i].w * 2 / 3))
                        {

                            return 1;
                        }
                        else
                        {
                            return 2;
                        }
                    }
                    else if ((SelectedItems[i].y + SelectedItems[i].h / 3) <= dy && dy < (SelectedItems[i].y + SelectedItems[i].h * 2 / 3))
                    {
                        if ((SelectedItems[i].x <= dx && dx < (SelectedItems[i].x + SelectedItems[i].w / 3)))
                        {

                            return 3;
                        }
                        else if ((SelectedItems[i].x + SelectedItems[i].w / 3) <= dx && dx < (SelectedItems[i].x + SelectedItems[i].w * 2 / 3))
                        {
                            return 4;
                        }
                        else
                        {
                            return 5;
                        }
                    }
                    else
                    {
                        if ((SelectedItems[i].x <= dx && dx < (SelectedItems[i].x + SelectedItems[i].w / 3)))
                        {

                            return 6;
                        }
                        else if ((SelectedItems[i].x + SelectedItems[i].w / 3) <= dx && dx < (SelectedItems[i].x + SelectedItems[i].w * 2 / 3))
                        {

                            return 7;
                        }
                        else
                        {

                            return 8;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Assigns only on change, so hover events do not reset the cursor each time.
        /// </summary>
        public void SetCurrentCursor(Cursor cur)
        {
            if (this.Cursor != cur)
            {
                this.Cursor = cur;
            }
        }
        /// <summary>
        /// Adds the same deltas to every selected item, so dragging one selected item moves or
        /// resizes all of them together.
        /// </summary>
        public void ResizeMoveData(int rx,int ry,int rw,int rh)
        {
            for (int i = 0; i < SelectedItems.Count; i++)
            {
                SelectedItems[i].x = SelectedItems[i].x + rx;
                SelectedItems[i].y = SelectedItems[i].y + ry;
                SelectedItems[i].w = SelectedItems[i].w + rw;
                SelectedItems[i].h = SelectedItems[i].h + rh;
            }
        }
        /// <summary>
        /// Applies a layout-unit drag delta according to the hover zone in m_hit. Left-edge zones
        /// (0, 3, 6) shift x and shrink w by dx so the right edge stays put, and top-edge zones (0,
        /// 1, 2) do the same with y and h. Right and bottom zones only grow or shrink w or h, and
        /// zone 4 moves without resizing. Nothing happens when m_HitItem is null.
        /// </summary>
        public void ResizeMoveObject(int dx, int dy)
        {
            if (m_HitItem != null)
            {
                // A shrinking step is refused only when the hit item is already 24 units or
                // smaller, checked before the step: with w 30 and dx 10 the width becomes 20, and
                // the next shrinking step is refused. Other selected items are not checked and can
                // get smaller.
                if (m_hit == 0)
                {
                    /* 左上 */
                    if (dx <= 0 || (dx > 0 && m_HitItem.w > 24))
                    {
                        ResizeMoveData(dx, 0, (-1) * dx, 0);
                    }
                    if (dy <= 0 || (dy > 0 && m_HitItem.h > 24))
                    {
                        ResizeMoveData(0, dy, 0, (-1) * dy);
                    }
                }
                else if (m_hit == 1)
                {
                    /* 上 */
                    if (dy <= 0 || (dy > 0 && m_HitItem.h > 24))
                    {
                        ResizeMoveData(0, dy, 0, (-1) * dy);
                    }
                }
                else if (m_hit == 2)
                {
                    /* 右上 */
                    if (dx >= 0 || (dx < 0 && m_HitItem.w > 24))
                    {
                        ResizeMoveData(0, 0, dx, 0);
                    }
                    if (dy <= 0 || (dy > 0 && m_HitItem.h > 24))
                    {
                        ResizeMoveData(0, dy, 0, (-1) * dy);
                    }
                }

                else if (m_hit == 3)
                {
                    /* 左中 */
                    if (dx <= 0 || (dx > 0 && m_HitItem.w > 24))
                    {
                        ResizeMoveData(dx, 0, (-1) * dx, 0);
                    }
                }
                else if (m_hit == 4)
                {
                    /* 全位置 */
                    ResizeMoveData(dx, dy, 0, 0);
                }
                else if (m_hit == 5)
                {
                    /* 右中 */
                    if (dx >= 0 || (dx < 0 && m_HitItem.w > 24))
                    {
                        ResizeMoveData(0, 0, dx, 0);
                    }
                }
                else if (m_hit == 6)
                {
                    /* 左下 */
                    if (dx <= 0 || (dx > 0 && m_HitItem.w > 24))
                    {
                        ResizeMoveData(dx, 0, (-1) * dx, 0);
                    }
                    // Bottom zones change h by dy and leave y unchanged, so the top edge stays
                    // fixed.
                    if (dy >= 0 || (dy < 0 && m_HitItem.h > 24))
                    {
                        ResizeMoveData(0, 0, 0, dy);
                    }

                }
                else if (m_hit == 7)
                {
                    /* 下 */
                    if (dy >= 0 || (dy < 0 && m_HitItem.h > 24))
                    {
                        ResizeMoveData(0, 0, 0, dy);
                    }
                }
                else if (m_hit == 8)
                {
                    /* 右下 */
                    if (dx >= 0 || (dx < 0 && m_HitItem.w > 24))
                    {
                        ResizeMoveData(0, 0, dx, 0);
                    }
                    if (dy >= 0 || (dy < 0 && m_HitItem.h > 24))
                    {
                        ResizeMoveData(0, 0, 0, dy);
                    }
                }
            }
        }

        /// <summary>
        /// Hover and drag run only when no item is pending and something is selected. With the left
        /// button held, the item chosen by the last hover is resized or moved; with no button, the
        /// hover zone and cursor are recomputed, so m_hit stays fixed for the whole drag.
        /// </summary>
        private void myLayouter_MouseMove(object sender, MouseEventArgs e)
        {
            if (AddItemData == null)
            {
                if (SelectedItems.Count > 0)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        int dx, dy;
                        double rr;
                        rr = e.Location.X - m_startx;
                        // The pixel delta is scaled to layout units in double and then rounded:
                        // with m_dw 700 and m_layw 2100, a 3 pixel move becomes 9 units and a 1
                        // pixel move becomes 3.
                        rr = rr * m_layw / m_dw;
                        dx = (int)Math.Round(rr);

                        rr = e.Location.Y - m_starty;
                        rr = rr * m_layw / m_dw;
                        dy = (int)Math.Round(rr);
                        // Updating the start on each event makes each delta relative to the
                        // previous move, not to the MouseDown point.
                        m_startx = e.Location.X;
                        m_starty = e.Location.Y;

                        ResizeMoveObject(dx, dy);

                        // ItemValueChanged is raised on each left-drag move, whether or not
                        // ResizeMoveObject changed anything.
                        myLayouter_ItemValueChanged(sender, e);
                        this.Refresh();
                    }
                    else if (e.Button == MouseButtons.None)
                    {
                        m_hit = MoveSelectedHit(e.Location.X, e.Location.Y);
                        // Corners get diagonal cursors, top and bottom edges vertical ones, left
                        // and right edges horizontal ones, and the center the four-way move
                        // cursor.
                        if (m_hit == 0)
                        {
                            SetCurrentCursor(Cursors.SizeNWSE);
                        }
                        else if (m_hit == 1)
                        {
                            SetCurrentCursor(Cursors.SizeNS);
                        }
                        else if (m_hit == 2)
                        {
                            SetCurrentCursor(Cursors.SizeNESW);
                        }
                        else if (m_hit == 3)
                        {
                            SetCurrentCursor(Cursors.SizeWE);
                        }
                        else if (m_hit == 4)
                        {
                            SetCurrentCursor(Cursors.SizeAll);
                        }
                        else if (m_hit == 5)
                        {
                            SetCurrentCursor(Cursors.SizeWE);
                        }
                        else if (m_hit == 6)
                        {
                            SetCurrentCursor(Cursors.SizeNESW);
                        }
                        else if (m_hit == 7)
                        {
                            SetCurrentCursor(Cursors.SizeNS);
                        }
                        else if (m_hit == 8)
                        {
                            SetCurrentCursor(Cursors.SizeNWSE);
                        }
                        else
                        {
                            SetCurrentCursor(Cursors.Default);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Walks tmp from index no, finding each segment as a child through SelectSingleNode or
        /// creating an element with that name, and returns the deepest node. pNode needs a non-null
        /// OwnerDocument, so it must be a node inside a document rather than the XmlDocument
        /// itself.
        /// </summary>
        public XmlNode CreatePathFunc(XmlNode pNode, String[] tmp,int no)
        {
            XmlNode tmpNode;
            tmpNode = pNode.SelectSingleNode(tmp[no]);
            if (tmpNode == null)
            {
                tmpNode = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, tmp[no], "");
                pNode.AppendChild(tmpNode);
            }

            if ((no + 1) < tmp.Length){
                tmpNode = CreatePathFunc(tmpNode,tmp,no+1);
            }

            return tmpNode;
        }

        /// <summary>
        /// Splits tag on '/' and builds that path under pNode: "a/b" finds or creates a, then b
        /// inside it, and returns b. An empty tag returns null.
        /// </summary>
        public XmlNode CreatePath(XmlNode pNode,String tag)
        {
            String[] sTmp;
            XmlNode retNode;
            if (tag != ""){
                sTmp = tag.Split('/');
                retNode = CreatePathFunc(pNode, sTmp, 0);
                return retNode;
            }
            return null;
        }

        /// <summary>
        /// Writes val into the node at tag, creating the path when SelectSingleNode finds nothing;
        /// SetInnerInt and SetInnerBool below follow the same steps with the value converted by
        /// ToString.
        /// </summary>
        public void SetInnerText(XmlNode pNode, String tag, String val)
        {
            XmlNode nd;
            nd = pNode.SelectSingleNode(tag);
            if (nd == null)
            {
                nd = CreatePath(pNode, tag);
            }
            if (nd != null){
                nd.InnerText = val;
            }
        }

        public void SetInnerInt(XmlNode pNode, String tag, int val)
        {
            XmlNode nd;
            nd = pNode.SelectSingleNode(tag);
            if (nd == null)
            {
                nd = CreatePath(pNode, tag);
            }
            if (nd != null)
            {
                nd.InnerText = val.ToString();
            }
        }
        public void SetInnerBool(XmlNode pNode, String tag, bool val)
        {
            XmlNode nd;
            nd = pNode.SelectSingleNode(tag);
            if (nd == null)
            {
                nd = CreatePath(pNode, tag);
            }
            if (nd != null)
            {
                // bool.ToString writes True or False, which Convert.ToBoolean in GetInnerBool
                // reads back.
                nd.InnerText = val.ToString();
            }
        }

        /// <summary>
        /// Returns def when pNode is null or tag matches no node; an existing empty element gives
        /// an empty string, not def.
        /// </summary>
        public String GetInnerText(XmlNode pNode, String tag, String def)
        {
            String Ret = def;
            XmlNode Node;
            if (pNode != null)
            {
                Node = pNode.SelectSingleNode(tag);
                if (Node != null)
                {
                    Ret = Node.InnerText;
                }
            }
            return (Ret);
        }

        /// <summary>
        /// Returns def when the node is missing or its text cannot be converted; the empty catch
        /// swallows the conversion exception, so text such as "" or "abc" also gives def.
        /// </summary>
        public int GetInnerInt(XmlNode pNode, String tag, int def)
        {
            int Ret = def;
            try
            {
                XmlNode Node;
                if (pNode != null)
                {
                    Node = pNode.SelectSingleNode(tag);
                    if (Node != null)
                    {
                        Ret = Convert.ToInt32(Node.InnerText);
                    }
                }
            }
            catch
            {
            }
            return (Ret);
        }

        /// <summary>
        /// Same fallback as GetInnerInt: a missing node or text that is not a Boolean string gives
        /// def.
        /// </summary>
        public bool GetInnerBool(XmlNode pNode, String tag, bool def)
        {
            bool Ret = def;
            try
            {
                XmlNode Node;
                if (pNode != null)
                {
                    Node = pNode.SelectSingleNode(tag);
                    if (Node != null)
                    {
                        Ret = Convert.ToBoolean(Node.InnerText);
                    }
                }
            }
            catch
            {
            }
            return (Ret);
        }

        /// <summary>
        /// Writes the serialized fields of one item as child elements of cNode; wexpand, Select,
        /// hit and dat are not written, so Past leaves them at their defaults except Select, which
        /// it sets itself.
        /// </summary>
        public void SetNode(myLayouter.myLayoutItem Item,XmlNode cNode)
        {
            SetInnerText(cNode, "type", Item.type);
            SetInnerText(cNode, "title", Item.title);
            SetInnerBool(cNode, "deltitle", Item.deltitle);
            SetInnerBool(cNode, "deltail", Item.deltail);
            SetInnerInt(cNode, "x", Item.x);
            SetInnerInt(cNode, "y", Item.y);
            SetInnerInt(cNode, "w", Item.w);
            SetInnerInt(cNode, "h", Item.h);
            SetInnerBool(cNode, "multline", Item.multline);
            SetInnerInt(cNode, "fs", Item.fs);
            SetInnerInt(cNode, "gkan", Item.gkan);
            SetInnerInt(cNode, "cols", Item.cols);
            SetInnerInt(cNode, "rows", Item.rows);
            SetInnerBool(cNode, "expand", Item.expand);
        }
        /// <summary>
        /// Serializes SelectedItems, in selection order, as Item elements under top/Items and
        /// returns the text including the XML declaration; with nothing selected the Items element
        /// is empty.
        /// </summary>
        public String Copy()
        {
            XmlDocument doc = new XmlDocument();
            XmlNode tmpNode;
            XmlNode cNode;
            doc.LoadXml(@"<?xml version=""1.0"" encoding=""Shift_JIS""?><top><Items/></top>");
            cNode = doc.SelectSingleNode("/top/Items");

            for (int i = 0; i < SelectedItems.Count; i++)
            {
                tmpNode = doc.CreateNode(XmlNodeType.Element, "Item", "");
                SetNode(SelectedItems[i],tmpNode);
                cNode.AppendChild(tmpNode);
            }

            return doc.OuterXml;

        }
        /// <summary>
        /// Parses cmsg and returns its /top/Items node, or null when cmsg is null, is not
        /// well-formed XML or has no such element. XmlResolver is set to null so that no external
        /// resources are fetched while loading.
        /// </summary>
        public XmlNode GetItemNode(String cmsg)
        {
            if (cmsg != null)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    XmlNode Nd;
                    XmlNode tmpNode;
                    doc.XmlResolver = null;
                    doc.LoadXml(cmsg);
                    Nd = doc.SelectSingleNode("/top/Items");
                    tmpNode = Nd;
                    return tmpNode;
                }
                catch {
                    return null;
                }
            }

            return null;

        }

        /// <summary>
        /// True when any item has exactly the same top-left corner as li; size and type are
        /// ignored.
        /// </summary>
        public bool IsSamePosition(myLayouter.myLayoutItem li)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].x == li.x && Items[i].y == li.y)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Adds each child of top/Items in cmsg as a new selected item, replacing the current
        /// selection when there is at least one child; missing or unreadable fields fall back to
        /// empty, false or -1. It does not repaint or raise events.
        /// </summary>
        public void Past(String cmsg)
        {
            XmlNode wNode;
            int i;
            myLayouter.myLayoutItem obj;
            wNode = GetItemNode(cmsg);
            if (wNode != null)
            {
                if(wNode.ChildNodes.Count > 0)
                {
                   ClearSelect();
                }
                for (i = 0; i < wNode.ChildNodes.Count; i++)
                {
                    obj = new myLayouter.myLayoutItem();
                    obj.type = GetInnerText(wNode.ChildNodes[i], "type", "");
                    obj.title = GetInnerText(wNode.ChildNodes[i], "title", "");
                    obj.deltitle = GetInnerBool(wNode.ChildNodes[i], "deltitle", false);
                    obj.deltail = GetInnerBool(wNode.ChildNodes[i], "deltail", false);

                    obj.x = GetInnerInt(wNode.ChildNodes[i], "x", -1);
                    obj.y = GetInnerInt(wNode.ChildNodes[i], "y", -1);
                    obj.w = GetInnerInt(wNode.ChildNodes[i], "w", -1);
                    obj.h = GetInnerInt(wNode.ChildNodes[i], "h", -1);
                    obj.multline = GetInnerBool(wNode.ChildNodes[i], "multline", false);
                    obj.fs = GetInnerInt(wNode.ChildNodes[i], "fs", -1);
                    obj.gkan = GetInnerInt(wNode.ChildNodes[i], "gkan", -1);
                    obj.cols = GetInnerInt(wNode.ChildNodes[i], "cols", -1);
                    obj.rows = GetInnerInt(wNode.ChildNodes[i], "rows", -1);
                    obj.expand = GetInnerBool(wNode.ChildNodes[i], "expand", false);

                    // A single pasted item is moved 50 units right and down until its corner
                    // matches no existing item: copying an item at (300, 400) and pasting it gives
                    // (350, 450), or (400, 500) if that spot is also taken. Pastes of several
                    // items keep their stored positions.
                    if (wNode.ChildNodes.Count == 1)
                    {
                        bool isSamePos = true;
                        while (isSamePos == true)
                        {
                            if (IsSamePosition(obj) == true)
                            {
                                obj.x += 50;
                                obj.y += 50;
                            }
                            else
                            {
                                isSamePos = false;
                            }
                        }
                    }
                    // Setting Select and calling AddLayoutItem leaves each pasted item both
                    // flagged and listed in SelectedItems, so it is drawn with its zone grid.
                    obj.Select = true;
                    AddLayoutItem(obj);
                }
            }
        }

    }
}
