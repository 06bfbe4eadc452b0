/*
 * Draws and runs a list view by hand on a UserControl, with a column header strip, owner-drawn
 * rows, its own scroll bars, multi-row selection, column resizing and column sorting. The host
 * fills Columns and Items. Paint calls SetForm, which renumbers rows and columns and picks date
 * formats, and then DrawForm, which sizes the scroll bars, copies scroll offsets into
 * m_scrx/m_scry and draws the header and every row through DrawRow. Mouse and key handlers change
 * the Selected flags on items, queue the changed rows in RedrawRows and repaint them through
 * DrawLine. On mouse up they raise SelectedIndexChanged and ColumnClick for the host. Host hooks
 * such as ShowLined, GetDataItem and ItemPaint are raised from inside sorting, text gathering and
 * drawing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace SyriRel
{
    public partial class myListView : UserControl
    {
        /// <summary>
        /// Handler shape for ColumnClick; the column index it carries may have 10000 added when
        /// Ctrl was active, as built in myListView_MouseUp.
        /// </summary>
        public delegate void myListViewColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e);
        /// <summary>
        /// Private backing event for ColumnClick; the public accessors below only add and remove
        /// handlers on it.
        /// </summary>
        private event myListViewColumnClick z;
        public event myListViewColumnClick ColumnClick
        { add { z += value; } remove { z -= value; } }
        //呼び出し関数。
        protected virtual void OnColumnClick(System.Windows.Forms.ColumnClickEventArgs e)
        {
            // Raises ColumnClick with the control itself as sender, and does nothing when there
            // are no subscribers.
            if (z != null) z(this, e);
        }
        //イベント
        private void myListView_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
        {
            // Passes on the sender it was given, which from myListView_MouseUp is the control that
            // got the mouse event.
            if (z != null) z(sender, e);
        }
        //以下SelectedIndexChanged用関数。
        public delegate void myListViewSelectedIndexChanged(object sender, EventArgs e);
        /// <summary>
        /// Backing event for SelectedIndexChanged; internal callers pass either the mouse sender or
        /// vsbar1 with a made-up Up-key KeyEventArgs.
        /// </summary>
        private event myListViewSelectedIndexChanged v;
        public event myListViewSelectedIndexChanged SelectedIndexChanged
        { add { v += value; } remove { v -= value; } }
        //呼び出し関数。
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            // Raises SelectedIndexChanged with this control as sender when any handler is
            // attached.
            if (v != null) v(this, e);
        }
        //イベント
        private void myListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Called after the selection lists have been rebuilt, so handlers can read
            // SelectedIndex, SelectedItems and SelectedIndices.
            if (v != null) v(sender, e);
        }

        /// <summary>
        /// ItemPaint hands out the cell's drawing surface. The sender is a SubItemInfo, not the
        /// control.
        /// </summary>
        public delegate void myListViewItemPaint(object sender, System.Windows.Forms.PaintEventArgs e);
        private event myListViewItemPaint q;
        public event myListViewItemPaint ItemPaint
        { add { q += value; } remove { q -= value; } }
        //イベント
        private void myListView_ItemPaint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            // Raised by DrawRow for every visible cell in a Style 9 column; the PaintEventArgs
            // clip rectangle is that cell in client coordinates.
            if (q != null) q(sender, e);
        }

        /// <summary>
        /// ShowLined passes a row number and its item.
        /// </summary>
        public delegate void myListViewShowLined(int no, myListViewItem lvi);
        private event myListViewShowLined s;
        public event myListViewShowLined ShowLined
        { add { s += value; } remove { s -= value; } }
        //イベント
        private void myListView_ShowLined(int no, myListViewItem lvi)
        {
            // Raised for rows whose Tag is still null, right before their sub-item values are read
            // for sorting, drawing (when m_idxtype is 1) or text gathering.
            if (s != null) s(no, lvi);
        }

        /// <summary>
        /// GetDataItem carries an item and one of its sub-items.
        /// </summary>
        public delegate void myListViewGetDataItem(myListViewItem lvi, myListViewSubItem lvsi);
        private event myListViewGetDataItem t;
        public event myListViewGetDataItem GetDataItem
        { add { t += value; } remove { t -= value; } }
        //イベント
        private void myListView_GetDataItem(myListViewItem lvi, myListViewSubItem lvsi)
        {
            // Raised by GetLineAllMoji once for each sub-item, before that sub-item's text is
            // read.
            if (t != null) t(lvi, lvsi);
        }

        /// <summary>
        /// VsKeyDown reports keys pressed while the vertical scroll bar has focus.
        /// </summary>
        public delegate void myListViewVsKeyDown(object sender, System.Windows.Forms.KeyEventArgs e);
        private event myListViewVsKeyDown u;
        public event myListViewVsKeyDown VsKeyDown
        { add { u += value; } remove { u -= value; } }
        //イベント
        private void myListView_VsKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Raised by vsbar1_KeyDown after the key has already been applied to the selection.
            if (u != null) u(sender, e);
        }

        /// <summary>
        /// Both bars are created here but only join the control and get their handlers in
        /// SetScrollBar, which the Load handler calls.
        /// </summary>
        public VScrollBar vsbar1 = new VScrollBar();
        public HScrollBar hsbar1 = new HScrollBar();

        //グローバル変数
        public System.Collections.ObjectModel.Collection<myColumnHeader>
            Columns = new System.Collections.ObjectModel.Collection<myColumnHeader>();
        /// <summary>
        /// Row store. An item's Index is renumbered by sorting and deletion, and its m_no by
        /// SetForm.
        /// </summary>
        public System.Collections.ObjectModel.Collection<myListViewItem>
            Items = new System.Collections.ObjectModel.Collection<myListViewItem>();
        /// <summary>
        /// SelectedIndices and SelectedItems are rebuilt from the items' Selected flags by
        /// SetSelect, SelectAll, SetSelect(int) and DeleteListViewItems; some mouse paths add to
        /// SelectedItems directly before calling SetSelect.
        /// </summary>
        public System.Collections.ObjectModel.Collection<int>
            SelectedIndices = new System.Collections.ObjectModel.Collection<int>();
        public System.Collections.ObjectModel.Collection<myListViewItem>
            SelectedItems = new System.Collections.ObjectModel.Collection<myListViewItem>();
        
        /// <summary>
        /// Index of a selected row, or -1. SetSelect stores the first selected row,
        /// DeleteListViewItems the last one, and each left mouse press resets it to -1.
        /// </summary>
        public int SelectedIndex = -1;

        /// <summary>
        /// Header and row heights in pixels. DrawForm resets both to the measured text height plus
        /// 5 (a 15-pixel font gives 20), except that RowHeight is kept as set when MultLine is
        /// true.
        /// </summary>
        public int ColHeight = 20;
        public int RowHeight = 20;

        /// <summary>
        /// Rows moved per wheel notch; with RowHeight 20 one notch scrolls 5 × 20 = 100 pixels.
        /// </summary>
        public int WhellJump = 5;

        /// <summary>
        /// Written only by SetLayout with type 0.
        /// </summary>
        public int m_layw = 2100;
        public int m_layh = 3200;

        /// <summary>
        /// Written only by SetLayout with type 1.
        /// </summary>
        public int m_dw = -1;
        public int m_dh = -1;

        /// <summary>
        /// Scroll offsets in pixels, copied from the bars in DrawForm and subtracted from every
        /// drawn x and y. The vertical one is rounded down to whole rows: a bar value of 47 with
        /// RowHeight 20 gives 40.
        /// </summary>
        public int m_scrx = 0;
        public int m_scry = 0;

        /// <summary>
        /// Control width and height, refreshed in DrawForm. Drawing, keyboard scrolling and drag
        /// scrolling use them as the visible area.
        /// </summary>
        public int m_formw = 0;
        public int m_formh = 0;

        /// <summary>
        /// Column whose resize grip was pressed. MouseDown sets it on each left press (null when
        /// the press missed a grip), and MouseMove widens it while the button is held.
        /// </summary>
        private myColumnHeader m_col = null;

        /// <summary>
        /// Pointer x where the column width was last changed; a move is measured from here, so a
        /// refused move does not reset it.
        /// </summary>
        public int m_mdownx = -1;
        public int m_mdowny = -1;

        /// <summary>
        /// Anchor row for Shift-click ranges, or -1 when there is no anchor.
        /// </summary>
        public int m_row = -1;

        /// <summary>
        /// Set to 1 while the modifier key is down, from key events. m_ctrlkey is also forced to 1
        /// by a press in the first column (see m_mousectrl).
        /// </summary>
        public int m_shiftkey = 0;
        public int m_ctrlkey = 0;


        /// <summary>
        /// When true, DrawForm leaves RowHeight as set by the caller and only recomputes ColHeight.
        /// </summary>
        public bool MultLine = false;

        /// <summary>
        /// UpDown is true from a mouse press on this control until its release. UpDownReq marks
        /// that the press changed the selection, and only then does MouseUp raise
        /// SelectedIndexChanged.
        /// </summary>
        public bool UpDown = false;
        public bool UpDownReq = false;

        /// <summary>
        /// When not null, the next DrawForm repaints only these row indices through DrawGRow, which
        /// sets it back to null.
        /// </summary>
        public ArrayList m_chgrow = null;

        /// <summary>
        /// Age limit in hours. In DrawRow, a Style 10 row whose timestamp is newer than this gets
        /// icon 6 instead of 0.
        /// </summary>
        public int m_newrange = 1;
        /// <summary>
        /// Set to -1 on every press and to 0 when a left press falls in the 24-pixel header band
        /// without hitting a resize grip.
        /// </summary>
        public int m_mcmode = -1;

        /// <summary>
        /// Cleared when a drag resizes a column, so the release that ends the resize does not also
        /// raise ColumnClick.
        /// </summary>
        public bool NormalClick = true;

        /// <summary>
        /// Tab-separated strings. ToOrCC compares field 0 with dat[8] and field 1 with each address
        /// in dat[4].
        /// </summary>
        public ArrayList m_myaddress = null;

        /// <summary>
        /// 1 paints odd unselected rows LightBlue up to the column edge; any other value paints all
        /// unselected rows white.
        /// </summary>
        public int m_ud = 0;

        /// <summary>
        /// 1 makes DrawRow raise ShowLined for rows whose Tag is still null before drawing them.
        /// </summary>
        public int m_idxtype = 0;


        /// <summary>
        /// Set by a key press on vsbar1. The control's own KeyDown handler skips KeyDownFunc while
        /// it is 1 and clears it every time it runs.
        /// </summary>
        public int m_vbarkeydown = 0;

        /// <summary>
        /// Pixel widths of the seven date samples from GetDateDrawType, widest first. SetForm fills
        /// it.
        /// </summary>
        private int[] m_ddan = null;
        /// <summary>
        /// Date format chosen for each column by GetDrawWriteType, or -1 for columns that are not
        /// Style 1. It is indexed by column position, so SetForm must run after columns change and
        /// before DrawRow or DrawGRow.
        /// </summary>
        private int[] m_dwtype = null;

        /// <summary>
        /// Rows waiting to be repainted; DrawLine draws each one and empties the list.
        /// </summary>
        public System.Collections.ObjectModel.Collection<int>
            RedrawRows = new System.Collections.ObjectModel.Collection<int>();

        /// <summary>
        /// 1 when this press forced m_ctrlkey on by landing in column 0; MouseUp then clears both.
        /// </summary>
        public int m_mousectrl = 0;

        /// <summary>
        /// Rubber-band rectangle while dragging with the left button. DragFunc creates it on the
        /// first move and MouseUp sets it back to null.
        /// </summary>
        public MovePosition m_mmstart = null;
        /// <summary>
        /// Multiplier on RowHeight for drag auto-scroll steps and for row positions in IsSelectRow.
        /// </summary>
        public int Danraku = 1;

        /// <summary>
        /// MouseUp sets m_CurFindNo to SelectedIndex after a selection change. Clear resets both
        /// fields.
        /// </summary>
        public int m_CurFindNo = -1;
        public string m_CurFindMoji = "";

        /// <summary>
        /// Compares two items through one composite string key each, built from the columns listed
        /// in sortby. The keys are compared with string.CompareTo, which depends on the current
        /// culture.
        /// </summary>
        public class ItemsComparer : System.Collections.IComparer
        {
            /// <summary>
            /// Strips leading reply and forward prefixes, case-insensitively. All "re: " prefixes
            /// go first, then "fwd: ", then "fw: ". So "Re: RE: Fwd: hi" becomes "hi", but "Fw: Re:
            /// x" only loses "Fw: " and keeps "Re: x", because the "re: " pass has already run.
            /// </summary>
            public string ExpReString(string msg)
            {
                string mail = msg;

                int n = -1;
                n = mail.IndexOf("re: ",System.StringComparison.OrdinalIgnoreCase);
                // IndexOf returns 0 only while the prefix sits at the very start; a match further
                // in ends the loop.
                while (n == 0)
                {
                    mail = mail.Substring(4);
                    n = mail.IndexOf("re: ", System.StringComparison.OrdinalIgnoreCase);
                }
                n = mail.IndexOf("fwd: ", System.StringComparison.OrdinalIgnoreCase);
                while (n == 0)
                {
                    mail = mail.Substring(5);
                    n = mail.IndexOf("fwd: ", System.StringComparison.OrdinalIgnoreCase);
                }
                n = mail.IndexOf("fw: ", System.StringComparison.OrdinalIgnoreCase);
                while (n == 0)
                {
                    mail = mail.Substring(4);
                    n = mail.IndexOf("fw: ", System.StringComparison.OrdinalIgnoreCase);
                }

                return mail;
            }

            /// <summary>
            /// Layout made by GetSortColumn: sortby[0] is the direction (0 ascending, anything else
            /// descending), and sortby[1..] are column indices with the primary key first.
            /// </summary>
            public int[]
                sortby = null;
            public System.Collections.ObjectModel.Collection<myColumnHeader>
                mColumns = null;
            /// <summary>
            /// Both arguments must be myListViewItem, and each has to have a sub-item at every
            /// index listed in sortby.
            /// </summary>
            public int Compare(object x, object y)
            {
                myListViewItem listviewItem1 = (myListViewItem)x;
                myListViewItem listviewItem2 = (myListViewItem)y;

                string s1 = "";
                string s2 = "";
                // Starts at 1 to skip the direction slot. With sortby {1, 3, 5} each key is column
                // 3's value, a "-", then column 5's value, and the result is reversed.
                for (int i = 1; i < sortby.Length; i++)
                {
                    if (i > 1)
                    {
                        s1 += "-";
                        s2 += "-";
                    }

                    // A column named "subject" is compared without its reply and forward prefixes.
                    if (mColumns[sortby[i]].Name == "subject")
                    {
                        s1 += ExpReString(listviewItem1.SubItems[sortby[i]].Text);
                        s2 += ExpReString(listviewItem2.SubItems[sortby[i]].Text);
                    }
                    else if (mColumns[sortby[i]].Style == 10)
                    {
                        s1 += listviewItem1.SubItems[sortby[i]].Text;
                        s2 += listviewItem2.SubItems[sortby[i]].Text;
                    }
                    else
                    {
                        string[] name = mColumns[sortby[i]].Name.Split('/');
                        // Whether Tag or Text is used is decided by the first item alone, and that
                        // choice is applied to both items. Tag must then hold a string.
                        if (listviewItem1.SubItems[sortby[i]].Tag != null)
                        {
                            s1 += (string)listviewItem1.SubItems[sortby[i]].Tag;
                            s2 += (string)listviewItem2.SubItems[sortby[i]].Tag;
                        }
                        else
                        {
                            s1 += listviewItem1.SubItems[sortby[i]].Text;
                            s2 += listviewItem2.SubItems[sortby[i]].Text;
                        }
                    }
                }

                int re = 0;
                // Descending order comes from swapping the operands instead of negating the
                // result.
                if (sortby[0] == 0)
                {
                    re = s1.CompareTo(s2);
                }
                else
                {
                    re = s2.CompareTo(s1);
                }

                return re;
            }
        }

        /// <summary>
        /// Drag rectangle. X and Y are the start point in client pixels, and Width and Height are
        /// the signed distance to the pointer, negative when dragging left or up. The Min and Max
        /// fields are left at zero by the constructor.
        /// </summary>
        public class MovePosition
        {
             public int X; 
             public int Y; 
             public int MaxX; 
             public int MaxY; 
             public int MinX; 
             public int MinY; 
             public int Width; 
             public int Height; 

             public MovePosition(int x, int y, int width, int height)
             {
                X = x;
                Y = y;
                Width = width;
                Height = height;
             }
        }
 
        /// <summary>
        /// Sender that DrawRow gives to ItemPaint handlers, with the cell's sub-item, its row index
        /// and whether that row is selected.
        /// </summary>
        public class SubItemInfo
        {
            public myListViewSubItem
                SubItem = null;
            public int Index = -1;
            public bool Selected = false;
        }
        /// <summary>
        /// MouseWheel on the control and on either scroll bar is routed to MouseWheelFunc, so
        /// wheeling over a bar scrolls the same way as wheeling over the rows.
        /// </summary>
        public myListView()
        {
            InitializeComponent();
            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.myListView_MouseWheel);
            vsbar1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.vsbar1_MouseWheel);
            hsbar1.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.hsbar1_MouseWheel);
        }
        /// <summary>
        /// Each change of the bar's value repaints the whole control on a temporary Graphics, which
        /// also copies the new value into m_scrx/m_scry.
        /// </summary>
        private void vsbar1_ValueChanged(object sender, EventArgs e)
        {
            Graphics g = this.CreateGraphics();
            DrawForm(g);
            g.Dispose();
        }
        private void hsbar1_ValueChanged(object sender, EventArgs e)
        {
            Graphics g = this.CreateGraphics();
            DrawForm(g);
            g.Dispose();
        }

        private void vsbar1_KeyUp(Object send, KeyEventArgs e)
        {
            KeyUpFunc(e);
        }
        /// <summary>
        /// Flags the key for myListView_KeyDown to skip, applies it through KeyDownFunc with scr
        /// true so arrow keys are marked handled, and then reports it through VsKeyDown.
        /// </summary>
        private void vsbar1_KeyDown(Object send, KeyEventArgs e)
        {
            m_vbarkeydown = 1;
            KeyDownFunc(send, e, true);

            myListView_VsKeyDown(send, e);
        }
        private void hsbar1_KeyUp(Object send, KeyEventArgs e)
        {
            KeyUpFunc(e);
        }
        private void hsbar1_KeyDown(Object send, KeyEventArgs e)
        {
            KeyDownFunc(send, e, true);
        }

        /// <summary>
        /// Docks the bars and subscribes their handlers. Each call adds the bars again and
        /// subscribes again, so it should run once; the Load handler makes that call.
        /// </summary>
        public void SetScrollBar()
        {
            vsbar1.Dock = DockStyle.Right;
            this.Controls.Add(vsbar1);
            hsbar1.Dock = DockStyle.Bottom;
            this.Controls.Add(hsbar1);

            vsbar1.ValueChanged += new System.EventHandler(this.vsbar1_ValueChanged);
            hsbar1.ValueChanged += new System.EventHandler(this.hsbar1_ValueChanged);

            vsbar1.KeyUp += new KeyEventHandler(vsbar1_KeyUp);
            vsbar1.KeyDown += new KeyEventHandler(vsbar1_KeyDown);
            hsbar1.KeyUp += new KeyEventHandler(hsbar1_KeyUp);
            hsbar1.KeyDown += new KeyEventHandler(hsbar1_KeyDown);
        }
        /// <summary>
        /// Sets a transparent background before the bars are attached.
        /// </summary>
        private void myListView_Load(object sender, EventArgs e)
        {
            this.BackColor = Color.Transparent;
            SetScrollBar();
        }
        /// <summary>
        /// Finds the primary sort column: the last column whose nSort is 0 or 1. Columns with nSort
        /// above 1 become secondary keys in column order, not in nSort order. For nSort values [-1,
        /// 1, -1, 101] the result is {1, 1, 3}. It returns null when no column has 0 or 1, so a
        /// Style 10 column cycled to 2 or more only counts as a secondary key.
        /// </summary>
        private int[] GetSortColumn()
        {
            ArrayList index = new ArrayList();
            int key1 = -1;
            int key0 = -1;
            for (int i = 0; i < Columns.Count; i++)
            {
                if (Columns[i].nSort == 0)
                {
                    key0 = 0;
                    key1 = i;
                }
                else if (Columns[i].nSort == 1)
                {
                    key0 = 1;
                    key1 = i;
                }
                else if (Columns[i].nSort > 1)
                {
                    index.Add(i);
                }
            }
            if (key1 != -1)
            {
                index.Sort();
                // Two slots up front hold the direction and the primary column, and the secondary
                // columns follow.
                int[] sortby = new int[index.Count + 2];
                sortby[0] = key0;
                sortby[1] = key1;
                for (int i = 0; i < index.Count; i++)
                {
                    sortby[i+2] = (int)index[i];
                }

                return sortby;
            }
            return null;
        }
        /// <summary>
        /// Re-sorts Items with the current column sort states and does nothing when GetSortColumn
        /// finds no primary column.
        /// </summary>
        private void SortByColumn()
        {
            int[] sortby = GetSortColumn();

            if (sortby != null)
            {
                ArrayList rows = new ArrayList();

                for (int i = 0; i < Items.Count; i++)
                {
                    // Lets handlers fill a row through ShowLined before the comparer reads its
                    // sub-items.
                    if (Items[i].Tag == null)
                    {
                        myListView_ShowLined(i, Items[i]);
                    }
                    rows.Add(Items[i]);
                }

                ItemsComparer comparer = new ItemsComparer();

                comparer.mColumns = Columns;
                comparer.sortby = sortby;

                // ArrayList.Sort is not stable, so rows with equal keys may change their relative
                // order.
                rows.Sort(comparer);

                // Items is rebuilt in sorted order and Index renumbered to the new positions; m_no
                // keeps the old numbers until SetForm runs.
                Items.Clear();
                for (int i = 0; i < rows.Count; i++)
                {
                    myListViewItem item = (myListViewItem)rows[i];
                    item.Index = i;
                    Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Number of tab-separated fields in the first item's text for this column, or 1 when there
        /// are no items. Style 10 sorting uses it to limit its cycle.
        /// </summary>
        public int GetItemSplitCount(int col)
        {
            int cn = 1;

            if (Items.Count > 0)
            {
                myListViewItem item = Items[0];
                string moji = item.SubItems[col].Text;
                string[] mojir;

                mojir = moji.Split('\t');
                cn = mojir.Length;
            }

            return cn;
        }

        /// <summary>
        /// Scans the items' Selected flags rather than SelectedIndices, so it works even when the
        /// lists are out of date.
        /// </summary>
        public int GetTopSelected()
        {
            int sn = 0;
            while (sn < Items.Count)
            {
                if (Items[sn].Selected == true)
                {
                    return sn;
                }
                sn++;
            }

            return -1;
        }

        /// <summary>
        /// Column values above 9999 mean a Ctrl-click on column (Column - 10000), which must be a
        /// valid index. That column is added as an extra key without resetting the others. Any
        /// other value makes the clicked column the only sorted one and moves it to its next state.
        /// </summary>
        public void SortByColumn(int Column)
        {
            if (Column > 9999)
            {
                // Extra keys are numbered above 100. With no column above 100 the first Ctrl-click
                // gives 101, which DrawHead shows as "2)", and the next gives 102, shown as "3)".
                int maxSort = 100;
                for (int i = 0; i < Columns.Count; i++)
                {
                    if (Columns[i].nSort > maxSort)
                    {
                        maxSort = Columns[i].nSort;
                    }
                }

                // Only a column that is not yet sorted is added; Ctrl-clicking a column that is
                // already a key changes nothing.
                if (Columns[Column - 10000].nSort == -1)
                {
                    Columns[Column - 10000].nSort = maxSort + 1;
                }
            }
            else
            {
                for (int i = 0; i < Columns.Count; i++)
                {
                    if (i == Column)
                    {
                        if (Columns[i].Style == 10)
                        {
                            // A Style 10 column cycles through 0 .. 2×fields−1 and then wraps to
                            // 0. With 5 fields that is 0..9, each value with its own glyph in
                            // DrawHead.
                            int cn = GetItemSplitCount(i);

                            if (Columns[i].nSort == -1)
                            {
                                Columns[i].nSort = 0;
                            }
                            else if (Columns[i].nSort < cn * 2 - 1)
                            {
                                Columns[i].nSort++;
                            }
                            else if (Columns[i].nSort >= cn * 2 - 1)
                            {
                                Columns[i].nSort = 0;
                            }
                        }
                        else
                        {
                            // Other columns start at 0, then alternate between 0 and 1. An
                            // extra-key value above 1 goes back to 0.
                            if (Columns[i].nSort == -1)
                            {
                                Columns[i].nSort = 0;
                            }
                            else if (Columns[i].nSort == 0)
                            {
                                Columns[i].nSort = 1;
                            }
                            else if (Columns[i].nSort == 1)
                            {
                                Columns[i].nSort = 0;
                            }
                            else if (Columns[i].nSort > 1)
                            {
                                Columns[i].nSort = 0;
                            }
                        }
                    }
                    else
                    {
                        // Every other column loses its sort state, including extra keys added by
                        // earlier Ctrl-clicks.
                        Columns[i].nSort = -1;
                    }
                }
            }

            SortByColumn();

            // After sorting, the first selected row is scrolled into view (ShowLine redraws) and
            // then the whole control is drawn again.
            int idx = GetTopSelected();

            if (idx > -1)
            {
                ShowLine(idx);
            }

            DrawLayout();
        }


        /// <summary>
        /// Rebuilds the selection lists from the Selected flags and repaints, without raising
        /// SelectedIndexChanged.
        /// </summary>
        public void SelectRefresh()
        {
            SetSelect();
            DrawLayout();
        }

        /// <summary>
        /// Full repaint: sets row heights from the font, resizes the bars, copies the offsets and
        /// size into the layout fields, then draws the header and every row. When m_chgrow is set,
        /// only those rows are repainted instead.
        /// </summary>
        public void DrawForm(Graphics g)
        {
            if (m_chgrow == null)
            {
                Size so = TextRenderer.MeasureText(g, "A", this.Font);

                if (MultLine == false)
                {
                    RowHeight = so.Height + 5;
                    ColHeight = so.Height + 5;
                }
                else
                {
                    ColHeight = so.Height + 5;
                }

                LayoutScroll();

                // The vertical offset is rounded down to whole rows so rows always line up with
                // the header.
                SetLayout(hsbar1.Value, (vsbar1.Value / RowHeight) * RowHeight, 2);
                SetLayout(this.Size.Width, this.Size.Height, 3);

                DrawHead(g);
                if (Items != null)
                {
                    int i;
                    for (i = 0; i < Items.Count; i++)
                    {
                        // DrawRow is called for every item and itself skips rows outside the
                        // visible band.
                        DrawRow(g, i);
                    }
                    // After the last item, blanks out enough extra row slots to cover the window:
                    // with m_formh 400 and RowHeight 20 that is 21 slots, each filled only while
                    // its top is above the bottom edge.
                    int ss = m_formh / RowHeight + 1;
                    for (; i < Items.Count + ss; i++)
                    {
                        if (i * RowHeight - m_scry < m_formh)
                        {
                            g.FillRectangle(new SolidBrush(Color.White), 0, i * RowHeight + ColHeight - m_scry, m_formw, RowHeight);
                        }
                    }
                }
            }
            else
            {
                DrawGRow(g);
            }
        }
        /// <summary>
        /// Renumbers m_no on columns and items to their current positions and picks a date format
        /// for each Style 1 column from its width. It runs on every Paint and after every column
        /// resize.
        /// </summary>
        public void SetForm()
        {
            for (int i = 0; i < Columns.Count; i++)
            {
                Columns[i].m_no = i;
            }
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].m_no = i;
            }

            Graphics g = this.CreateGraphics();

            // The sample widths depend on the font, so they are measured again on each call.
            m_ddan = GetDateDrawType(g);
            m_dwtype = new int[Columns.Count];
            for (int i = 0; i < Columns.Count; i++)
            {
                myColumnHeader ch = Columns[i];
                if (ch.Style == 1)
                {
                    m_dwtype[i] = GetDrawWriteType(m_ddan, ch.Width);
                }
                else
                {
                    m_dwtype[i] = -1;
                }
            }

            g.Dispose();
        }

        /// <summary>
        /// Repaints just the row at SelectedIndex, and does nothing when it is -1.
        /// </summary>
        public void myuDrawSelected()
        {
            if (SelectedIndex > -1)
            {
                Graphics g = this.CreateGraphics();
                DrawRow(g, SelectedIndex);
                g.Dispose();
            }
        }
        /// <summary>
        /// Renumbers and re-measures through SetForm, then repaints everything.
        /// </summary>
        public void myuDraw()
        {
            SetForm();
            DrawLayout();
        }
        /// <summary>
        /// Updates the scroll bar ranges and repaints one row using the current m_scry. It does not
        /// copy a new offset from the bar.
        /// </summary>
        public void myuDrawLine(int lineno)
        {
            LayoutScroll();
            Graphics g = this.CreateGraphics();
            DrawRow(g, lineno);
            g.Dispose();
        }
        /// <summary>
        /// Full repaint outside a Paint event, on a Graphics created for this call.
        /// </summary>
        public void DrawLayout()
        {
            Graphics g = this.CreateGraphics();
            DrawForm(g);
            g.Dispose();
        }
        /// <summary>
        /// Hit test for a column's resize grip, which only counts in the top 24 pixels. For the
        /// first column with width 100, ColHeight 20 and no scroll, the grip spans x 99 to 124: it
        /// starts three quarters across the column and the whole band is shifted right by ColHeight
        /// + 4.
        /// </summary>
        private myColumnHeader IsColumnOver(int sx, int sy)
        {
            int ch = 0;

            for (int i = 0; i < Columns.Count; i++)
            {
                myColumnHeader cg = Columns[i];
                if (ch + (cg.Width * 3 / 4) + ColHeight + 4 - m_scrx <= sx &&
                    sx <= ch + cg.Width + ColHeight + 4 - m_scrx && 0 <= sy && sy <= 0 + 24 + 0)
                {
                    return cg;
                }

                ch += cg.Width;
            }

            return null;
        }
        /// <summary>
        /// Returns the index of the column under x at any height, or -1 to the right of the last
        /// column. The edges are inclusive, so an x exactly on a border belongs to the left-hand
        /// column.
        /// </summary>
        public int IsColumnArea(int sx, int sy)
        {
            int ch = 0;

            for (int i = 0; i < Columns.Count; i++)
            {
                myColumnHeader cg = Columns[i];
                if (ch - m_scrx <= sx &&
                    sx <= ch + cg.Width - m_scrx)
                {
                    return i;
                }

                ch += cg.Width;
            }

            return -1;
        }
        /// <summary>
        /// Same column search as IsColumnArea, but only when y lies within the header, 0 to
        /// ColHeight + 4.
        /// </summary>
        private myColumnHeader IsColumnClick(int sx, int sy)
        {
            int ch = 0;

            for (int i = 0; i < Columns.Count; i++)
            {
                myColumnHeader cg = Columns[i];
                if (ch - m_scrx <= sx &&
                    sx <= ch + cg.Width - m_scrx && 0 <= sy && sy <= 0 + ColHeight + 4 + 0)
                {
                    return cg;
                }

                ch += cg.Width;
            }

            return null;
        }
        /// <summary>
        /// Total width of all columns, which is the right edge of the drawn rows before scrolling.
        /// </summary>
        public int GetColumnWidth()
        {
            int w = 0;
            for (int i = 0; i < Columns.Count; i++)
            {
                myColumnHeader cg = Columns[i];
                w += cg.Width;
            }

            return w;
        }
        /// <summary>
        /// Row under a point. Rows start ColHeight + 5 pixels down. With RowHeight 20, ColHeight 20
        /// and no scroll, row 0 covers y 25 to 45 and y 50 gives row 1. A point to the right of the
        /// last column gives -1.
        /// </summary>
        public int IsRowClick(int sx, int sy)
        {
            int ans = -1;

            if (Items != null)
            {
                int ww = GetColumnWidth();

                for (int i = 0; i < Items.Count; i++)
                {
                    if (i * RowHeight + ColHeight + 5 - m_scry <= sy && sy <= (i + 1) * RowHeight + ColHeight + 5 - m_scry &&
                        sx + m_scrx <= ww)
                    {
                        return i;
                    }
                }
            }

            return ans;
        }
        /// <summary>
        /// Draws the queued rows on one temporary Graphics and empties the queue even when it was
        /// already empty.
        /// </summary>
        public void DrawLine()
        {
            if (RedrawRows.Count > 0)
            {
                Graphics g = this.CreateGraphics();
                for (int i = 0; i < RedrawRows.Count; i++)
                {
                    DrawRow(g, RedrawRows[i]);
                }
                g.Dispose();
            }
            RedrawRows.Clear();
        }
        /// <summary>
        /// Clears the selection first, because ClearSelect walks Items to reset the flags, and only
        /// then removes the items.
        /// </summary>
        public void Clear()
        {
            ClearSelect();
            Items.Clear();
            m_CurFindNo = -1;
            m_CurFindMoji = "";
        }
        /// <summary>
        /// Queues only the rows that were selected, so a following DrawLine repaints just those.
        /// SelectedIndices is left for SetSelect to rebuild.
        /// </summary>
        public void ClearSelect()
        {
            RedrawRows.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Selected == true)
                {
                    RedrawRows.Add(i);
                }
                Items[i].Selected = false;
            }
            SelectedItems.Clear();
            SelectedIndex = -1;
            m_row = -1;
        }
        /// <summary>
        /// flg 0 toggles the row and always queues it. Any other flg only turns selection on, and
        /// queues the row only if that changed it.
        /// </summary>
        public void SelectRow(int row, int flg)
        {
            if (flg == 0)
            {
                if (Items[row].Selected == false)
                {
                    Items[row].Selected = true;
                }
                else
                {
                    Items[row].Selected = false;
                }
                RedrawRows.Add(row);
            }
            else
            {
                if (Items[row].Selected == false)
                {
                    RedrawRows.Add(row);
                    Items[row].Selected = true;
                }
            }
        }
        /// <summary>
        /// The header band is a fixed 24 pixels tall, whatever x is and whatever ColHeight is.
        /// </summary>
        public bool IsColumArea(int sx, int sy)
        {
            if (0 <= sy && sy <= 0 + 24 + 0)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Rebuilds all three selection views from the Selected flags; SelectedIndex ends as the
        /// first selected row.
        /// </summary>
        private void SetSelect()
        {
            SelectedIndex = -1;
            SelectedIndices.Clear();
            SelectedItems.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i].Selected == true)
                {
                    if (SelectedIndex == -1)
                    {
                        SelectedIndex = i;
                    }
                    SelectedIndices.Add(i);
                    SelectedItems.Add(Items[i]);
                }
            }
        }
        /// <summary>
        /// Selects every row, repaints, and raises SelectedIndexChanged with vsbar1 as sender even
        /// when there are no items.
        /// </summary>
        public void SelectAll()
        {
            SelectedIndex = -1;
            SelectedItems.Clear();
            SelectedIndices.Clear();

            for (int i = 0; i < Items.Count; i++)
            {
                if (SelectedIndex == -1)
                {
                    SelectedIndex = i;
                }
                Items[i].Selected = true;
                SelectedItems.Add(Items[i]);
                SelectedIndices.Add(i);
            }
            DrawLayout();
            KeyEventArgs e = new KeyEventArgs(Keys.Up);
            myListView_SelectedIndexChanged(this.vsbar1, e);
        }
        /// <summary>
        /// Removes items by reference and renumbers Index. SelectedIndex ends as the last row still
        /// selected, and m_no waits for SetForm.
        /// </summary>
        public void DeleteListViewItems(ArrayList ar)
        {
            SelectedIndex = -1;
            SelectedItems.Clear();
            SelectedIndices.Clear();
            for (int i = 0; i < ar.Count; i++)
            {
                Items.Remove((myListViewItem)ar[i]);
            }
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Index = i;
                if (Items[i].Selected == true)
                {
                    SelectedIndex = i;
                    SelectedItems.Add(Items[i]);
                    SelectedIndices.Add(i);
                }
            }
            DrawLayout();
            KeyEventArgs e = new KeyEventArgs(Keys.Up);
            myListView_SelectedIndexChanged(this.vsbar1, e);
        }
        /// <summary>
        /// Single selection: only the given index stays selected. An index outside 0..Count-1
        /// clears everything, and the event is still raised.
        /// </summary>
        public void SetSelect(int index)
        {
            SelectedIndex = -1;
            SelectedItems.Clear();
            SelectedIndices.Clear();
            for (int i = 0; i < Items.Count; i++)
            {
                if (i == index)
                {
                    Items[i].Selected = true;
                    SelectedIndex = i;
                    SelectedItems.Add(Items[i]);
                    SelectedIndices.Add(i);
                }
                else
                {
                    Items[i].Selected = false;
                }
            }
            DrawLayout();
            KeyEventArgs e = new KeyEventArgs(Keys.Up);
            myListView_SelectedIndexChanged(this.vsbar1, e);
        }
        /// <summary>
        /// 0 moves up and any other value moves down, using a made-up arrow-key argument so the
        /// event looks like a key press.
        /// </summary>
        public void NextSelect(int updown)
        {
            KeyEventArgs e = null;
            if (updown == 0)
            {
                e = new KeyEventArgs(Keys.Up);
            }
            else
            {
                e = new KeyEventArgs(Keys.Down);
            }
            NextSelect(this.vsbar1, e, updown);
        }
        /// <summary>
        /// Moves a single selection by one row and scrolls to follow it. Nothing happens when two
        /// or more rows are selected.
        /// </summary>
        public void NextSelect(Object send, KeyEventArgs e, int updown)
        {
            if (SelectedItems.Count == 0 && Items.Count > 0)
            {
                Items[0].Selected = true;
                SelectedItems.Add(Items[0]);

                int rf = 0;
                // ScrollBar raises ValueChanged only when Value really changes, so if it is
                // already 0 the control is refreshed by hand.
                if (vsbar1.Value == 0)
                {
                    rf = 1;
                }
                vsbar1.Value = 0;
                if (rf == 1)
                {
                    this.Refresh();
                }
            }
            else if(SelectedItems.Count == 1)
            {
                // m_no is used as the row position, so it has to be current through SetForm.
                SelectedIndex = SelectedItems[0].m_no;
                if (updown == 0)
                {
                    int nidx = -1;
                    if (SelectedIndex > 0)
                    {
                        nidx = SelectedIndex - 1;
                        ClearSelect();
                        SelectRow(nidx, 1);

                        // Scrolls up one row when the new row's top is above the visible band.
                        int hs = nidx * RowHeight - m_scry;
                        if (hs < 0)
                        {
                            vsbar1.Value -= RowHeight;
                        }

                        SetSelect();
                        DrawLine();

                        myListView_SelectedIndexChanged(send, e);
                    }
                }
                else if (updown == 1)
                {
                    int nidx = -1;
                    if (SelectedIndex < Items.Count - 1)
                    {
                        nidx = SelectedIndex + 1;
                        ClearSelect();
                        SelectRow(nidx, 1);

                        int hs = nidx * RowHeight - m_scry;
                        // Lowest row top that is still fully visible. With m_formh 300, ColHeight
                        // 20, RowHeight 20 and no horizontal bar, vk is 260, so moving to row 14
                        // (hs 280) scrolls down 20 pixels.
                        int vk = m_formh - ColHeight - RowHeight;
                        if (hsbar1.Visible == true)
                        {
                            vk -= hsbar1.Size.Height;
                        }
                        if (hs > vk)
                        {
                            vsbar1.Value += RowHeight;
                        }

                        SetSelect();
                        DrawLine();

                        myListView_SelectedIndexChanged(send, e);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps track of Ctrl and Shift, and treats Left like Up and Right like Down. With scr
        /// true the arrow keys are marked handled.
        /// </summary>
        public void KeyDownFunc(Object send, KeyEventArgs e, bool scr)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                m_ctrlkey = 1;
            }
            else if (e.KeyCode == Keys.ShiftKey)
            {
                m_shiftkey = 1;
            }
            else if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Left)
            {
                NextSelect(send, e, 0);
                if (scr == true)
                {
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Right)
            {
                NextSelect(send, e, 1);
                if (scr == true)
                {
                    e.Handled = true;
                }
            }
        }
        /// <summary>
        /// Skips a key that vsbar1_KeyDown has just handled, then clears the flag either way.
        /// </summary>
        private void myListView_KeyDown(object sender, KeyEventArgs e)
        {
            if (m_vbarkeydown == 0)
            {
                KeyDownFunc(sender, e, false);
            }
            m_vbarkeydown = 0;
        }
        /// <summary>
        /// Applies keys at the preview stage too, turning the key data into a KeyEventArgs with scr
        /// set to true.
        /// </summary>
        private void myListView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            KeyEventArgs f = new KeyEventArgs(e.KeyData);

            KeyDownFunc(sender, f, true);
        }
        /// <summary>
        /// Only a key-up of Ctrl or Shift clears its flag; other keys are ignored.
        /// </summary>
        public void KeyUpFunc(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ControlKey)
            {
                m_ctrlkey = 0;
            }
            else if (e.KeyCode == Keys.ShiftKey)
            {
                m_shiftkey = 0;
            }
        }
        private void myListView_KeyUp(object sender, KeyEventArgs e)
        {
            KeyUpFunc(e);
        }
        private void myListView_MouseClick(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Snapshot of each row's Selected flag, in row order, for GetChangeSelect.
        /// </summary>
        private ArrayList GetRowSelect()
        {
            ArrayList ar = new ArrayList();
            for(int i=0; i<Items.Count;i++)
            {
                ar.Add(Items[i].Selected);
            }

            return ar;
        }
        /// <summary>
        /// Rows whose flag differs from the snapshot, or null when none changed. The snapshot must
        /// have at least as many entries as Items.
        /// </summary>
        private ArrayList GetChangeSelect(ArrayList sar)
        {
            ArrayList ar = null;
            for(int i=0; i<Items.Count;i++)
            {
                if (Items[i].Selected != (bool)sar[i])
                {
                    if (ar == null) ar = new ArrayList();
                    ar.Add(i);
                }
            }

            return ar;
        }
        /// <summary>
        /// False only when this row is already the one and only selection, so clicking it again
        /// changes nothing and raises nothing.
        /// </summary>
        private bool IsNewSelected(int row)
        {
            if(SelectedItems.Count == 1)
            {
                if (SelectedItems[0].m_no == Items[row].m_no)
                {
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Runs the header-band test at the current cursor position, converted from screen to
        /// client coordinates.
        /// </summary>
        public bool IsColumArea()
        {
            Point mm = this.PointToClient(Cursor.Position);

            bool ans =  IsColumArea(mm.X, mm.Y);

            return ans;
        }

        /// <summary>
        /// Left press. A resize grip starts a column resize and stops here. A press in the header
        /// band sets m_mcmode only. Anywhere else the press changes the row selection according to
        /// Shift, Ctrl and the anchor row, and sets UpDownReq so MouseUp raises
        /// SelectedIndexChanged.
        /// </summary>
        private void myListView_MouseDown(object sender, MouseEventArgs e)
        {
            NormalClick = true;

            m_mcmode = -1;
            m_mousectrl = 0;

            UpDown = true;

            if (e.Button == MouseButtons.Left)
            {
                // SelectedIndex is rebuilt by SetSelect whenever this press changes the selection.
                SelectedIndex = -1;

                m_col = IsColumnOver(e.Location.X, e.Location.Y);
                if (m_col != null)
                {
                    m_mdownx = e.Location.X;
                    m_mdowny = e.Location.Y;
                    // Sets m_stat on the column header being resized.
                    m_col.m_stat = 1;
                    return;
                }

                if (IsColumArea(e.Location.X, e.Location.Y) == false)
                {
                    int idx = IsColumnArea(e.Location.X, e.Location.Y);

                    // A press in the first column acts as if Ctrl were held, so it toggles that
                    // row without clearing others; MouseUp undoes the forced Ctrl.
                    if (idx == 0)
                    {
                        m_ctrlkey = 1;
                        m_mousectrl = 1;
                    }

                    if (m_shiftkey == 1)
                    {
                        int rw = IsRowClick(e.Location.X, e.Location.Y);
                        if (rw != -1)
                        {
                            // With no anchor, Shift-click toggles the row and makes it the anchor.
                            if (m_row == -1)
                            {
                                SelectRow(rw, 0);
                                SetSelect();
                                DrawLine();
                                UpDownReq = true;

                                m_row = rw;
                            }
                            else
                            {
                                // With an anchor, the rows from the anchor to the clicked row are
                                // selected and every row outside is deselected; the anchor stays,
                                // so later Shift-clicks extend from the same row.
                                int brow = m_row;
                                m_row = brow;

                                if (brow > rw)
                                {
                                    for (int i = 0; i < Items.Count; i++)
                                    {
                                        if (rw <= i && i <= brow)
                                        {
                                            if (Items[i].Selected == false)
                                            {
                                                Items[i].Selected = true;
                                                SelectedItems.Add(Items[i]);
                                                RedrawRows.Add(i);
                                            }
                                        }
                                        else 
                                        {
                                            if (Items[i].Selected == true)
                                            {
                                                Items[i].Selected = false;
                                                SelectedItems.Remove(Items[i]);
                                                RedrawRows.Add(i);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < Items.Count; i++)
                                    {
                                        if (brow <= i && i <= rw)
                                        {
                                            if (Items[i].Selected == false)
                                            {
                                                Items[i].Selected = true;
                                                SelectedItems.Add(Items[i]);
                                                RedrawRows.Add(i);
                                            }
                                        }
                                        else 
                                        {
                                            if (Items[i].Selected == true)
                                            {
                                                Items[i].Selected = false;
                                                SelectedItems.Remove(Items[i]);
                                                RedrawRows.Add(i);
                                            }
                                        }
                                    }
                                }
                                SetSelect();
                                DrawLine();
                                UpDownReq = true;
                            }
                        }
                    }
                    else if (m_shiftkey == 0)
                    {
                        // A plain click clears the others unless Ctrl is active, toggles the
                        // clicked row and makes it the anchor.
                        int rw = IsRowClick(e.Location.X, e.Location.Y);
                        if (rw != -1)
                        {
                            if (IsNewSelected(rw))
                            {
                                if(m_ctrlkey == 0)
                                {
                                    ClearSelect();
                                }
                                SelectRow(rw, 0);
                                m_row = rw;
                                SetSelect();
                                DrawLine();
                                UpDownReq = true;
                            }
                        }
                        else
                        {
                            // A click below the rows or to the right of the columns clears the
                            // whole selection and the anchor.
                            ClearSelect();
                            m_row = -1;
                            SetSelect();
                            DrawLine();
                            UpDownReq = true;
                        }
                    }
                }
                else
                {
                    m_mcmode = 0;
                }
            }
        }

        /// <summary>
        /// Height taken by the horizontal bar, or 0 while it is hidden.
        /// </summary>
        public int ScrollHeight(HScrollBar hsbar)
        {
            int hh = 0;
            if (hsbar.Visible == true)
            {
                hh = hsbar.Height;
            }

            return hh;
        }

        /// <summary>
        /// Auto-scrolls while dragging within 20 pixels of an edge. Each time the bar moves, the
        /// drag start point moves the other way by the same amount, so it stays on the same
        /// content. Horizontal steps are RowHeight × Danraku × 4 (80 pixels with 20 and 1) and
        /// vertical steps are RowHeight × Danraku.
        /// </summary>
        public void DragScrool(VScrollBar vsbar, HScrollBar hsbar, int x, int y)
        {
            if (x < 20)
            {
                if (hsbar.Value >= RowHeight * Danraku * 4)
                {
                    hsbar.Value -= RowHeight * Danraku * 4;
                    m_mmstart.X += RowHeight * Danraku * 4;
                    m_mmstart.Width -= RowHeight * Danraku * 4;
                }
            }
            else if (x > m_formw - 20 - ScrollHeight(hsbar))
            {
                if (hsbar.Value + RowHeight * Danraku * 4 < hsbar.Maximum - m_formw + 5)
                {
                    hsbar.Value += RowHeight * Danraku * 4;
                    m_mmstart.X -= RowHeight * Danraku * 4;
                    m_mmstart.Width += RowHeight * Danraku * 4;
                }
            }

            if (y < 20)
            {
                // Scrolls up only when the start point is more than one step below the top and the
                // bar can go back a full step.
                if (m_mmstart.Y > RowHeight * Danraku)
                {
                    if (vsbar.Value >= RowHeight * Danraku)
                    {
                        vsbar.Value -= RowHeight * Danraku;
                        m_mmstart.Y += RowHeight * Danraku;
                        m_mmstart.Height -= RowHeight * Danraku;
                    }
                }
            }
            else if (y > m_formh - 20 - ScrollHeight(hsbar))
            {
                if (m_mmstart.Y < m_formh - RowHeight * Danraku)
                {
                    // The bar stops 5 pixels short of its Maximum minus the window height.
                    if (vsbar.Value + RowHeight * Danraku < vsbar.Maximum - m_formh + 5)
                    {
                        vsbar.Value += RowHeight * Danraku;
                        m_mmstart.Y -= RowHeight * Danraku;
                        m_mmstart.Height += RowHeight * Danraku;
                    }
                }
            }
        }
        /// <summary>
        /// Only the vertical extent decides: the row span y..y+height is tested against the drag
        /// rectangle in content coordinates (start Y plus m_scry). A negative Height means an
        /// upward drag covering Y+Height..Y; start Y 100 and Height -50 with no scroll match rows
        /// that overlap 50..100.
        /// </summary>
        public bool IsInBox(int x, int y, int width, int height)
        {
            if (m_mmstart.Width < 0)
            {
                if (m_mmstart.Height < 0)
                {
                    if (m_mmstart.Y + m_scry + m_mmstart.Height <= y + height &&
                        y <= m_mmstart.Y + m_scry)
                    {
                        return true;
                    }
                }
                else
                {
                    if (m_mmstart.Y + m_scry <= y + height &&
                        y <= m_mmstart.Y + m_scry + m_mmstart.Height)
                    {
                        return true;
                    }
                }
            }
            else
            {
                if (m_mmstart.Height < 0)
                {
                    if (m_mmstart.Y + m_scry + m_mmstart.Height <= y + height &&
                        y <= m_mmstart.Y + m_scry)
                    {
                        return true;
                    }
                }
                else
                {
                    if (m_mmstart.Y + m_scry <= y + height &&
                        y <= m_mmstart.Y + m_scry + m_mmstart.Height)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Applies the rubber band. Rows overlapping it are selected, and rows outside are
        /// deselected unless Ctrl is active. Changed rows are queued and repainted at the end.
        /// </summary>
        public void IsSelectRow(object sender, MouseEventArgs e)
        {
            if (m_mmstart != null)
            {
                for (int i = 0; i < Items.Count; i++)
                {
                    // The same vertical test runs once per sub-item, and every sub-item index
                    // needs a matching entry in Columns.
                    for (int j = 0; j < Items[i].SubItems.Count; j++)
                    {
                        // Row tops here are i × RowHeight × Danraku + ColHeight, which is what
                        // IsInBox compares against.
                        if (IsInBox(0, i * RowHeight * Danraku + ColHeight, Columns[j].Width, RowHeight))
                        {
                            if (Items[i].Selected == false)
                            {
                                Items[i].Selected = true;
                                SelectedItems.Add(Items[i]);
                                RedrawRows.Add(i);
                                UpDownReq = true;
                            }
                        }
                        else
                        {
                            if (m_ctrlkey == 0)
                            {
                                if (Items[i].Selected == true)
                                {
                                    Items[i].Selected = false;
                                    SelectedItems.Remove(Items[i]);
                                    RedrawRows.Add(i);
                                    UpDownReq = true;
                                }
                            }
                        }
                    }
                }
            }
            DrawLine();
        }

        /// <summary>
        /// The first move only records the start point. Later moves update the extent and apply it
        /// to rows, and every call may auto-scroll.
        /// </summary>
        public void DragFunc(object sender, MouseEventArgs e, VScrollBar vsbar, HScrollBar hsbar, int mX, int mY)
        {
            int fr = 0;
            if (m_mmstart == null)
            {
                m_mmstart = new MovePosition(mX, mY, 0, 0);
                fr = 1;
            }
            m_mmstart.Width = mX - m_mmstart.X;
            m_mmstart.Height = mY - m_mmstart.Y;

            if (fr == 0)
            {
                IsSelectRow(sender, e);
            }

            DragScrool(vsbar, hsbar, mX, mY);
        }

        /// <summary>
        /// With the left button held, a move either resizes the grabbed column or extends the
        /// rubber band. With no button held, it switches the cursor over resize grips. UpDown is
        /// set to false while the handler runs and restored before it returns.
        /// </summary>
        private void myListView_MouseMove(object sender, MouseEventArgs e)
        {
            bool hkud = UpDown;
            UpDown = false;

            if (e.Button == MouseButtons.Left)
            {
                if (m_col != null)
                {
                    // A width of 20 pixels or less is refused. From width 100, pressed at x 200,
                    // moving to x 170 gives 70 and is accepted; moving on to x 115 would give 15
                    // and is refused.
                    if (m_col.Width + e.Location.X - m_mdownx > 20)
                    {
                        m_col.Width += e.Location.X - m_mdownx;
                        m_mdownx = e.Location.X;

                        // Date formats depend on column width, so they are picked again before
                        // redrawing.
                        SetForm();

                        Graphics g = this.CreateGraphics();
                        DrawForm(g);
                        g.Dispose();
                    }
                    // Any drag that started on a grip cancels the column click on release, even
                    // when no width change was accepted.
                    NormalClick = false;
                }
                else
                {
                    DragFunc(sender, e, vsbar1, hsbar1, e.Location.X, e.Location.Y);
                }
            }
            else if (e.Button == MouseButtons.None)
            {
                myColumnHeader cg = IsColumnOver(e.Location.X, e.Location.Y);
                if (cg != null)
                {
                    this.Cursor = Cursors.VSplit;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }

            UpDown = hkud;
        }
        /// <summary>
        /// Ends a drag. A left release that follows a press on this control raises
        /// SelectedIndexChanged if the selection changed and ColumnClick if it lands on a header.
        /// All press flags are reset afterwards.
        /// </summary>
        private void myListView_MouseUp(object sender, MouseEventArgs e)
        {
            m_mmstart = null;

            if (UpDown == true)
            {
                if (e.Button == MouseButtons.Left)
                {
                    if (UpDownReq == true)
                    {
                        m_CurFindNo = SelectedIndex;

                        myListView_SelectedIndexChanged(sender, e);
                    }

                    myColumnHeader cg = IsColumnClick(e.Location.X, e.Location.Y);
                    if (cg != null)
                    {
                        if (NormalClick == true)
                        {
                            // The click reports the column's m_no. Ctrl adds 10000, which
                            // SortByColumn(int) reads as a request for an extra key.
                            int ct = cg.m_no;

                            if (m_ctrlkey == 1)
                            {
                                ct += 10000;
                            }

                            ColumnClickEventArgs cd = new ColumnClickEventArgs(ct);

                            myListView_ColumnClick(sender, cd);
                        }
                    }
                    if (m_mousectrl == 1)
                    {
                        m_ctrlkey = 0;
                        m_mousectrl = 0;
                    }
                }
            }

            UpDown = false;
            UpDownReq = false;

            NormalClick = true;
        }

        /// <summary>
        /// Wheel down (negative Delta) scrolls by RowHeight × WhellJump and near the end jumps to a
        /// fixed last position. With Maximum 1000, m_formh 300, ColHeight 20 and step 100, Value
        /// 600 goes to 700, and the next notch goes to 730 because 800 is not below 725.
        /// </summary>
        public void MouseWheelFunc(MouseEventArgs e, bool scr)
        {
            if (e.Delta < 0)
            {
                if (vsbar1.Value + RowHeight * WhellJump < vsbar1.Maximum - m_formh + ColHeight + 5)
                {
                    vsbar1.Value += RowHeight * WhellJump;
                }
                else
                {
                    if (vsbar1.Maximum - m_formh + ColHeight + 10 >= vsbar1.Minimum &&
                        vsbar1.Maximum - m_formh + ColHeight + 10 <= vsbar1.Maximum)
                    {
                        vsbar1.Value = vsbar1.Maximum - m_formh + ColHeight + 10;
                    }
                }
            }
            else if (e.Delta > 0)
            {
                // Wheel up stops at 0 instead of going below the bar's Minimum.
                if (vsbar1.Value< RowHeight * WhellJump)
                {
                    vsbar1.Value = 0;
                }
                else
                {
                    vsbar1.Value -= RowHeight * WhellJump;
                }
            }
        }
        private void myListView_MouseWheel(object sender, MouseEventArgs e)
        {
            MouseWheelFunc(e, false);
        }
        private void vsbar1_MouseWheel(object sender, MouseEventArgs e)
        {
            MouseWheelFunc(e, true);
        }
        private void hsbar1_MouseWheel(object sender, MouseEventArgs e)
        {
            MouseWheelFunc(e, true);
        }
        public int GetRowCount()
        {
            int cnt = 0;

            if (Items != null)
            {
                cnt = Items.Count;
            }

            return cnt;
        }
        /// <summary>
        /// Sets the ranges of both bars from the content size and shows each bar only when its
        /// content is larger than its page.
        /// </summary>
        private void LayoutScroll()
        {
            {
                int width = GetColumnWidth();

                hsbar1.Minimum = 0;
                // Horizontal range is the total column width plus 50, and the page is the control
                // width.
                hsbar1.Maximum = width + 50;
                hsbar1.LargeChange = this.Width;
                hsbar1.SmallChange = RowHeight * 4;

                if (hsbar1.Maximum > hsbar1.LargeChange)
                {
                    hsbar1.Visible = true;
                }
                else
                {
                    hsbar1.Visible = false;
                }
            }
            {
                int rn = GetRowCount();

                vsbar1.Minimum = 0;
                // With 30 rows and RowHeight 20, Maximum is 620 (one spare row). A control 220
                // pixels high with ColHeight 20 gives a page of 200, so the bar is shown.
                vsbar1.Maximum = RowHeight * (rn + 1);
                vsbar1.LargeChange = ((this.Height - ColHeight) / RowHeight) * RowHeight;
                vsbar1.SmallChange = RowHeight;

                if (vsbar1.Maximum > vsbar1.LargeChange)
                {
                    vsbar1.Visible = true;
                }
                else
                {
                    vsbar1.Visible = false;
                }
            }
        }
        /// <summary>
        /// type picks which pair of layout fields gets w and h: 0 for m_layw/m_layh, 1 for
        /// m_dw/m_dh, 2 for the scroll offsets, 3 for the form size. Any other type does nothing.
        /// </summary>
        private void SetLayout(int w, int h, int type)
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
            else if (type == 2)
            {
                m_scrx = w;
                m_scry = h;
            }
            else if (type == 3)
            {
                m_formw = w;
                m_formh = h;
            }
        }
        /// <summary>
        /// Draws each column's header cell with bevel lines and a sort mark in front of its text, a
        /// closing separator, and a white fill to the right of the last column.
        /// </summary>
        private void DrawHead(Graphics g)
        {
            int cx = 0;

            for (int i = 0; i < Columns.Count; i++)
            {
                myColumnHeader cg = Columns[i];
                g.DrawLine(new Pen(Brushes.White), cx - m_scrx, 0, cx + cg.Width - m_scrx, 0);
                g.FillRectangle(Brushes.Beige, new Rectangle(cx - m_scrx, 1, cg.Width, ColHeight + 2));
                g.DrawLine(new Pen(Brushes.DarkGray), cx - m_scrx, ColHeight + 3, cx + cg.Width - m_scrx, ColHeight + 3);
                g.DrawLine(new Pen(Brushes.DarkGray), cx - m_scrx, 4, cx - m_scrx, ColHeight);
                g.DrawLine(new Pen(Brushes.White), cx + 1 - m_scrx, 4, cx + 1 - m_scrx, ColHeight);

                // Full-width space for unsorted columns and for values 10 to 100, so header text
                // stays aligned.
                string sot = "　";
                if (cg.nSort == 0)
                {
                    sot = "△";
                }
                else if (cg.nSort == 1)
                {
                    sot = "▽";
                }
                else if (cg.nSort == 2)
                {
                    sot = "▲";
                }
                else if (cg.nSort == 3)
                {
                    sot = "▼";
                }
                else if (cg.nSort == 4)
                {
                    sot = "↑";
                }
                else if (cg.nSort == 5)
                {
                    sot = "↓";
                }
                else if (cg.nSort == 6)
                {
                    sot = "∧";
                }
                else if (cg.nSort == 7)
                {
                    sot = "∨";
                }
                else if (cg.nSort == 8)
                {
                    sot = "Ａ";
                }
                else if (cg.nSort == 9)
                {
                    sot = "∀";
                }
                else if (cg.nSort > 100)
                {
                    // Extra keys show as a number: nSort 101 becomes "2)".
                    sot = (cg.nSort - 99).ToString() + ")";
                }
                
                g.DrawString(sot + cg.Text,
                    this.Font, Brushes.Black, cx + 4 - m_scrx, 4);

                cx += cg.Width;
            }

            g.DrawLine(new Pen(Brushes.DarkGray), cx - m_scrx, 4, cx - m_scrx, ColHeight);
            g.DrawLine(new Pen(Brushes.White), cx + 1 - m_scrx, 4, cx + 1 - m_scrx, ColHeight);

            g.FillRectangle(new SolidBrush(Color.White), cx - m_scrx + 1, 1, m_formw, ColHeight + 3);
        }
        
        /// <summary>
        /// Shortens a timestamp to the format GetDrawWriteType chose. Text is read by fixed
        /// character positions, as in the sample strings of GetDateDrawType. An empty text, or a
        /// dwtype outside 0–6 such as -1 for a too-narrow column, shows ".".
        /// </summary>
        public string GetDispDate(Graphics g, string txt, int dwtype)
        {
            string moji = ".";

            if (txt != "")
            {
                switch (dwtype)
                {
                    case 0:
                        moji = txt;
                        break;

                    case 1:
                        // Types 1 to 5 read up to character 16, and type 6 up to character 10;
                        // shorter text makes Substring throw.
                        moji = txt.Substring(0, 16);
                        break;

                    case 2:
                        moji = txt.Substring(2, 14);
                        break;

                    case 3:
                        moji = txt.Substring(5, 11);
                        break;

                    case 4:
                        moji = txt.Substring(8, 8);
                        break;

                    case 5:
                        moji = txt.Substring(8, 5);
                        break;

                    case 6:
                        moji = txt.Substring(8, 2);
                        break;
                }
            }

            return moji;

        }

        /// <summary>
        /// Shortens text until it fits the width. The first pass swaps the last character for "..",
        /// and each later pass drops three characters and adds ".." again, so one real character
        /// goes per pass: "abcdef" becomes "abcde..", then "abcd..", and so on. It stops once the
        /// text fits or gets too short to cut.
        /// </summary>
        public string GetDispText(Graphics g, string txt, int width)
        {
            int rf = 0;
            while (true)
            {
                Size so = TextRenderer.MeasureText(g, txt, this.Font);
                if (so.Width > width)
                {
                    if (rf == 0)
                    {
                        if (txt.Length > 0)
                        {
                            txt = txt.Substring(0, txt.Length - 1) + "..";
                            rf = 1;
                        }
                        else
                        {
                            break;
                        }
                    }
                    else
                    {
                        if (txt.Length > 2)
                        {
                            txt = txt.Substring(0, txt.Length - 3) + "..";
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }
            }

            return txt;
        }

        /// <summary>
        /// Redraws only the rows in m_chgrow, and only while each is in the visible band, then sets
        /// m_chgrow to null so the next DrawForm paints everything. It draws text over the existing
        /// background, and only selected rows get a blue fill first.
        /// </summary>
        private void DrawGRow(Graphics g)
        {
            if (Items != null)
            {
                int cw = GetColumnWidth();

                for (int j = 0; j < m_chgrow.Count; j++)
                {
                    int i = (int)m_chgrow[j];
                    myListViewItem lv = Items[i];

                    int cx = 0;
                    if (i * RowHeight + ColHeight + 5 >= m_scry &&
                        i * RowHeight + ColHeight + 5 < m_scry + m_formh)
                    {

                        if (lv.Selected == true)
                        {
                            g.FillRectangle(Brushes.MediumBlue, new Rectangle(0, i * RowHeight + ColHeight + 5 - m_scry, cw - m_scrx, RowHeight));
                        }

                        for (int k = 0; k < Columns.Count; k++)
                        {
                            myColumnHeader cg = Columns[k];
                            string txt = lv.SubItems[k].Text;
                            if (cg.Style == 0)
                            {
                                // Styles 0 and 2 are shortened to the column width here; other
                                // styles draw their full text.
                                txt = GetDispText(g, txt, cg.Width);
                            }
                            else if (cg.Style == 1)
                            {
                                txt = GetDispDate(g, txt, m_dwtype[k]);
                            }
                            else if (cg.Style == 2)
                            {
                                txt = GetDispText(g, txt, cg.Width);
                            }

                            if (lv.Selected == true)
                            {
                                g.DrawString(txt, this.Font,
                                    Brushes.White,
                                    new PointF(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry));
                            }
                            else
                            {
                                g.DrawString(txt, this.Font,
                                    Brushes.Black,
                                    new PointF(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry));
                            }
                            cx += cg.Width;
                        }
                    }
                }
            }
            m_chgrow = null;
        }

        /// <summary>
        /// Measures seven samples with the control's font, from the full date and time down to the
        /// day alone, so widths fall as the index rises.
        /// </summary>
        public int[] GetDateDrawType(Graphics g)
        {
            int[] ddan = new int[7];
            Size dto = TextRenderer.MeasureText(g, "2010/02/22 02:22:22", this.Font);
            ddan[0] = dto.Width;
            dto = TextRenderer.MeasureText(g, "2010/02/22 02:22", this.Font);
            ddan[1] = dto.Width;
            dto = TextRenderer.MeasureText(g, "10/02/22 02:22", this.Font);
            ddan[2] = dto.Width;
            dto = TextRenderer.MeasureText(g, "02/22 02:22", this.Font);
            ddan[3] = dto.Width;
            dto = TextRenderer.MeasureText(g, "22 02:22", this.Font);
            ddan[4] = dto.Width;
            dto = TextRenderer.MeasureText(g, "22 02", this.Font);
            ddan[5] = dto.Width;
            dto = TextRenderer.MeasureText(g, "22", this.Font);
            ddan[6] = dto.Width;

            return ddan;
        }
        /// <summary>
        /// Returns the first, and so longest, format whose sample is narrower than the column. With
        /// widths [130, 110, 95, 75, 55, 35, 15] and w 100 it returns 2, and -1 when even the last
        /// one doesn't fit.
        /// </summary>
        public int GetDrawWriteType(int[] ddan, int w)
        {
            int dwtype = -1;
            for (int i = 0; i < 7; i++)
            {
                if (w > ddan[i])
                {
                    dwtype = i;
                    // Setting i to 7 ends the loop after the first match.
                    i = 7;
                }
            }

            return dwtype;
        }

        /// <summary>
        /// Reads numbers at fixed positions. Text of 10 to 18 characters gives midnight of that
        /// day. Empty text, or any conversion or range error caught below, returns the current
        /// time.
        /// </summary>
        public DateTime GetDateTime(string dss)
        {
            System.DateTime dt = DateTime.Now;

            if (dss != "")
            {
                try
                {
                    int yy = 2000;
                    int mm = 1;
                    int dd = 1;
                    int hh = 0;
                    int nn = 0;
                    int ss = 0;

                    if (dss.Length > 9)
                    {
                        yy = Convert.ToInt32(dss.Substring(0, 4));
                        mm = Convert.ToInt32(dss.Substring(5, 2));
                        dd = Convert.ToInt32(dss.Substring(8, 2));

                        if (dss.Length > 18)
                        {
                            hh = Convert.ToInt32(dss.Substring(11, 2));
                            nn = Convert.ToInt32(dss.Substring(14, 2));
                            ss = Convert.ToInt32(dss.Substring(17, 2));
                        }
                    }

                    dt = new DateTime(yy, mm, dd, hh, nn, ss);
                }
                catch
                {
                }
            }

            return dt;
        }

        /// <summary>
        /// Lowercases and trims an address. For "Name &lt;X&gt;" it returns the text between the
        /// first '&lt;' and the first '&gt;', "x". For "x (Name)" it returns the part before '('.
        /// When '(' comes first, it returns the part after the last ')'. Only ASCII spaces are
        /// trimmed.
        /// </summary>
        public string TrimFrom(string from)
        {
            char[] spc = " ".ToCharArray();
            from = from.Trim(spc);
            if (from != "")
            {
                if (from[0] == '<' || from[from.Length-1] == '>')
                {
                    int n1 = from.IndexOf('<');
                    if (n1 > -1)
                    {
                        int n2 = from.IndexOf('>');
                        if (n2 > n1)
                        {
                            from = from.Substring(n1 + 1, n2 - n1 - 1).Trim(spc).ToLower();
                        }
                        else
                        {
                            from = from.Trim(spc).ToLower();
                        }
                    }
                    else
                    {
                        from = from.Trim(spc).ToLower();
                    }
                }
                else if (from[0] == '(' || from[from.Length - 1] == ')')
                {
                    int n1 = from.IndexOf('(');
                    // An index above 0 means text comes before '('. Otherwise the text after the
                    // last ')' is kept.
                    if (n1 > 0)
                    {
                        from = from.Substring(0, n1);
                        from = from.Trim(spc).ToLower();
                    }
                    else
                    {
                        int n2 = from.LastIndexOf(')');
                        from = from.Substring(n2 + 1);
                        from = from.Trim(spc).ToLower();
                    }
                }
            }

            return from;
        }

        /// <summary>
        /// Only icons 0 and 6 can change. With m_myaddress set, they stay as they are when an
        /// entry's field 0 equals dat[8] and its field 1 matches an address in comma-separated
        /// dat[4]; otherwise 0 becomes 8 and 6 becomes 9. dat needs at least nine entries.
        /// </summary>
        public int ToOrCC(int sel, string [] dat)
        {
            if (sel == 0 || sel == 6)
            {
                if (m_myaddress != null)
                {
                    for (int i = 0; i < m_myaddress.Count; i++)
                    {
                        string add = (string)m_myaddress[i];
                        string[] str = add.Split('\t');
                        if (str[0] == dat[8])
                        {
                            string[] tos = dat[4].Split(',');
                            for (int j = 0; j < tos.Length; j++)
                            {
                                string txt = TrimFrom(tos[j]);
                                if (str[1] == txt)
                                {
                                    return sel;
                                }
                            }
                        }
                    }

                    if (sel == 0)
                    {
                        return 8;
                    }
                    else
                    {
                        return 9;
                    }
                }
            }

            return sel;
        }

        /// <summary>
        /// Draws one row. For a row whose top lies above the scroll offset, it instead disposes the
        /// Image kept in the Tag of each Style 9 cell marked "Image" and clears that Tag, so an
        /// ItemPaint handler that uses the Tag finds it empty again. Rows below the window are
        /// neither drawn nor disposed.
        /// </summary>
        public void DrawRow(Graphics g, int i)
        {
            if (i * RowHeight < m_scry)
            {
                for (int k = 0; k < Columns.Count; k++)
                {
                    if (Columns[k].Style == 9)
                    {
                        if (Items[i].SubItems[k].Text == "Image")
                        {
                            if (Items[i].SubItems[k].Tag != null)
                            {
                                Image im = (Image)Items[i].SubItems[k].Tag;
                                im.Dispose();
                                Items[i].SubItems[k].Tag = null;
                            }
                        }
                    }
                }
            }
            else
            {
                // Visible when the row's top, ColHeight + 5 lower in content coordinates, lies
                // within [m_scry, m_scry + m_formh).
                if (i * RowHeight + ColHeight + 5 >= m_scry &&
                    i * RowHeight + ColHeight + 5 < m_scry + m_formh)
                {
                    StringFormat fm = new StringFormat(StringFormatFlags.NoWrap);

                    int cw = GetColumnWidth();

                    if (m_idxtype == 1)
                    {
                        if (Items[i].Tag == null)
                        {
                            myListView_ShowLined(i, Items[i]);
                        }
                    }

                    // A selected row is blue up to the right edge of the columns and white beyond
                    // it, so the highlight never runs past the last column.
                    if (Items[i].Selected == true)
                    {
                        g.FillRectangle(Brushes.MediumBlue, new Rectangle(0, i * RowHeight + ColHeight + 5 - m_scry, cw - m_scrx, RowHeight));
                        g.FillRectangle(Brushes.White, new Rectangle(cw - m_scrx, i * RowHeight + ColHeight + 5 - m_scry, m_formw - (cw - m_scrx), RowHeight));
                    }
                    else
                    {
                        if (m_ud == 1)
                        {
                            if (i % 2 == 1)
                            {
                                g.FillRectangle(Brushes.LightBlue, new Rectangle(0, i * RowHeight + ColHeight + 5 - m_scry, cw - m_scrx, RowHeight));
                                g.FillRectangle(Brushes.White, new Rectangle(cw - m_scrx, i * RowHeight + ColHeight + 5 - m_scry, m_formw - (cw - m_scrx), RowHeight));
                            }
                            else
                            {
                                g.FillRectangle(Brushes.White, new Rectangle(0, i * RowHeight + ColHeight + 5 - m_scry, m_formw, RowHeight));
                            }
                        }
                        else
                        {
                            g.FillRectangle(Brushes.White, new Rectangle(0, i * RowHeight + ColHeight + 5 - m_scry, m_formw, RowHeight));
                        }
                    }

                    if (Items[i].SubItems.Count > 0)
                    {

                        int cx = 0;
                        for (int k = 0; k < Columns.Count; k++)
                        {
                            myColumnHeader cg = Columns[k];
                            string txt = Items[i].SubItems[k].Text;
                            // Style 10 text is tab-separated. Five fields mean an icon plus
                            // fields[4] as text, two fields mean an icon plus fields[1], and any
                            // other count draws nothing in the cell.
                            if (cg.Style == 10)
                            {
                                string[] txts;

                                txts = txt.Split('\t');
                                if (txts.Length == 5)
                                {
                                    // Icon from which fields are filled: 1 and 2 give 4, only 1
                                    // gives 2, only 2 gives 3, only 0 gives 1, none gives 0.
                                    int off = 0;
                                    if (txts[1] != "" && txts[2] != "")
                                    {
                                        off = 4;
                                    }
                                    else
                                    {
                                        if (txts[1] != "")
                                        {
                                            off = 2;
                                        }
                                        else
                                        {
                                            if (txts[2] != "")
                                            {
                                                off = 3;
                                            }
                                            else
                                            {
                                                if (txts[0] != "")
                                                {
                                                    off = 1;
                                                }
                                            }
                                        }
                                    }
                                    if (off == 0)
                                    {
                                        // A timestamp in fields[3] newer than m_newrange hours
                                        // turns icon 0 into 6. GetDateTime returns the current
                                        // time for empty or unreadable text, so the age is about
                                        // zero and icon 6 is chosen.
                                        DateTime dt = GetDateTime(txts[3]);
                                        DateTime dn = System.DateTime.Now;
                                        TimeSpan ts = dn - dt;

                                        if (ts.TotalHours < m_newrange)
                                        {
                                            off = 6;
                                        }
                                    }

                                    // The row's Tag must be a ListTagInfo here; its m_dat is what
                                    // ToOrCC checks.
                                    ListTagInfo ift = (ListTagInfo)Items[i].Tag;
                                    off = ToOrCC(off, ift.m_dat);

                                    // The icon is a square of RowHeight pixels, and the text
                                    // starts right after it.
                                    g.DrawImage(imageList1.Images[off],
                                        new Rectangle(new Point(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry),
                                            new Size(RowHeight, RowHeight)));
                                    if (txts[4] != "")
                                    {
                                        if (Items[i].Selected == true)
                                        {
                                            g.DrawString(txts[4], this.Font,
                                                Brushes.White,
                                                new RectangleF(new PointF(cx - m_scrx + RowHeight, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width - RowHeight, RowHeight)), fm);
                                        }
                                        else
                                        {
                                            g.DrawString(txts[4], this.Font,
                                                Brushes.Black,
                                                new RectangleF(new PointF(cx - m_scrx + RowHeight, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width - RowHeight, RowHeight)), fm);
                                        }
                                    }
                                }
                                else if (txts.Length == 2)
                                {
                                    int off = 1;
                                    // Two-field form: "wait" gives icon 7, any other non-empty
                                    // first field gives 5, and an empty one gives 1.
                                    if (txts[0] == "wait")
                                    {
                                        off = 7;
                                    }
                                    else if (txts[0] != "")
                                    {
                                        off = 5;
                                    }
                                        
                                    g.DrawImage(imageList1.Images[off],
                                        new Rectangle(new Point(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry), 
                                            new Size(RowHeight, RowHeight)));
                                    if (txts[1] != "")
                                    {
                                        if (Items[i].Selected == true)
                                        {
                                            g.DrawString(txts[1], this.Font,
                                                Brushes.White,
                                                new RectangleF(new PointF(cx - m_scrx + RowHeight, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width - RowHeight, RowHeight)), fm);
                                        }
                                        else
                                        {
                                            g.DrawString(txts[1], this.Font,
                                                Brushes.Black,
                                                new RectangleF(new PointF(cx - m_scrx + RowHeight, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width - RowHeight, RowHeight)), fm);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (cg.Style == 9)
                                {
                                    // Style 9 cells are drawn by ItemPaint handlers. The arguments
                                    // share this Graphics and give the cell's client rectangle.
                                    PaintEventArgs pe = new PaintEventArgs(g, new Rectangle(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry, cg.Width, RowHeight));
                                    SubItemInfo si = new SubItemInfo() ;
                                    si.SubItem = Items[i].SubItems[k];
                                    si.Index = i;
                                    si.Selected = Items[i].Selected;
                                    myListView_ItemPaint(si, pe);
                                }
                                else
                                {
                                    if (cg.Style == 1)
                                    {
                                        txt = GetDispDate(g, txt, m_dwtype[k]);
                                    }

                                    // SFormat 0 draws on one line with NoWrap, and 1 lets text
                                    // wrap inside the cell. Other values draw no text.
                                    if (cg.SFormat == 0)
                                    {
                                        if (Items[i].Selected == true)
                                        {
                                            g.DrawString(txt, this.Font,
                                                Brushes.White,
                                                new RectangleF(new PointF(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width, RowHeight)), fm);
                                        }
                                        else
                                        {
                                            g.DrawString(txt, this.Font,
                                                Brushes.Black,
                                                new RectangleF(new PointF(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width, RowHeight)), fm);
                                        }
                                    }
                                    else if (cg.SFormat == 1)
                                    {
                                        if (Items[i].Selected == true)
                                        {
                                            g.DrawString(txt, this.Font,
                                                Brushes.White,
                                                new RectangleF(new PointF(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width, RowHeight)));
                                        }
                                        else
                                        {
                                            g.DrawString(txt, this.Font,
                                                Brushes.Black,
                                                new RectangleF(new PointF(cx - m_scrx, i * RowHeight + ColHeight + 5 - m_scry),
                                                    new SizeF(cg.Width, RowHeight)));
                                        }
                                    }
                                }
                            }
                            cx += cg.Width;
                        }
                    }
                }
            }
        }
        private void myListView_Paint(object sender, PaintEventArgs e)
        {

            // Renumbers and re-measures before drawing, so every repaint uses current positions
            // and date formats.
            SetForm();
            DrawForm(e.Graphics);
        }
        public void ShowLine(int line)
        {
            // Scrolls so the row is at the top. Near the end it clamps to the same last position
            // that MouseWheelFunc uses, and only when that position is within the bar's range. It
            // always repaints.
            int lh = RowHeight * line;

            if (lh < vsbar1.Maximum - m_formh + ColHeight + 5)
            {
                vsbar1.Value = lh;
            }
            else
            {
                if (vsbar1.Maximum - m_formh + ColHeight + 10 >= vsbar1.Minimum &&
                    vsbar1.Maximum - m_formh + ColHeight + 10 <= vsbar1.Maximum)
                {
                    vsbar1.Value = vsbar1.Maximum - m_formh + ColHeight + 10;
                }
            }

            DrawLayout();
        }

        /// <summary>
        /// Scrolls only when the row's top is above the view or more than one row past its bottom,
        /// and then puts the row at the top. The repaint comes from the bar's ValueChanged handler.
        /// </summary>
        public void EnsureVisible(int line)
        {
            int lh = RowHeight * line;

            if (lh < vsbar1.Value ||
                vsbar1.Value + m_formh - RowHeight < lh)
            {
                vsbar1.Value = RowHeight * line;
            }
        }

        /// <summary>
        /// For the markers "ABJ", "CLJ" and "ABCLJ" the text comes from Tag, which must then be a
        /// string. "Image" gives an empty string, and anything else gives Text.
        /// </summary>
        public string GetSubItemText(myListViewSubItem lvsi)
        {
            string lin = "";

            if (lvsi.Text == "ABJ" ||
                lvsi.Text == "CLJ" ||
                lvsi.Text == "ABCLJ")
            {
                lin = (string)lvsi.Tag;
            }
            else
            {
                if (lvsi.Text == "Image")
                {
                    return lin;
                }
                else
                {
                    lin = lvsi.Text;
                }
            }

            return lin;
        }

        /// <summary>
        /// Joins a row's non-empty sub-item texts with tabs, skipping sub-item 0. ShowLined and
        /// GetDataItem are raised first so handlers can fill in the values.
        /// </summary>
        public string GetLineAllMoji(int no)
        {
            string line = "";

            if (Items[no].Tag == null)
            {
                myListView_ShowLined(no, Items[no]);
            }
            for (int j = 1; j < Items[no].SubItems.Count; j++)
            {
                myListView_GetDataItem(Items[no], Items[no].SubItems[j]);
                string mj = GetSubItemText(Items[no].SubItems[j]);
                if (mj != "")
                {
                    if (line != "")
                        line += "\t";
                    line += mj;
                }
            }

            return line;
        }
    }
}
