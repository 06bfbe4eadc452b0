/*
 * Edits one layout file that holds several item layouts, one per key, with the empty key meaning
 * the common layout shown under the tree root. SetLayout loads the file into m_ksar, sizes the
 * canvas and builds the key tree. Selecting a tree node writes the canvas back into the current
 * entry (m_l3kd) and then loads clones of the newly chosen entry's items. Edits set Modify and put
 * a '*' on the title, and SaveLayout writes every entry back to XML. A property window (m_l3pform)
 * is kept showing the single selected item while it is visible.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Collections;

using SyriRel;
using quaneTro;

namespace velviLix
{
    public partial class Lay3Form : Form
    {
        /// <summary>
        /// Holds one Lay3KsData per key. Lookups go through GetLay3Ksdata, which returns the first
        /// entry with a matching key, so a second entry with the same key is never shown.
        /// </summary>
        public ArrayList m_ksar = new ArrayList();
        /// <summary>
        /// Pairs a key (m_ks) with its list of layout items (m_ar). The empty key holds the items
        /// read from /top/Layout/Items; any other key holds the items from a /top/Kss entry.
        /// </summary>
        public class Lay3KsData
        {
            public string m_ks = "";
            public ArrayList m_ar = new ArrayList();
        }
        /// <summary>
        /// Describes the layout file being edited. Here m_fname is the path that is read and
        /// written, m_name becomes the window title, and m_div is the division count that
        /// SetLayoutFunc reads and SaveLayout writes back.
        /// </summary>
        public class TagDataInfo
        {
            public int m_upd;
            public bool m_open;
            public int m_div = 3;
            public bool m_drawbox = true;
            public string m_name = "";
            public string m_oldname = "";
            public string m_fname = "";
        }
        /// <summary>
        /// Passed to each new property window in DispProperty.
        /// </summary>
        public string m_cdn = "";
        /// <summary>
        /// Escaped and written into the Owner element only when SaveLayout has to create a new
        /// file.
        /// </summary>
        public string m_login = "";
        /// <summary>
        /// This first instance is never shown, so its Visible stays false until DispProperty
        /// replaces it with a shown window.
        /// </summary>
        private Lay3Property m_l3pform = new Lay3Property();
        /// <summary>
        /// Current division count. It drives the canvas height through GetDivHight, is written as
        /// Div on save, and decides whether Expand and WExpand are kept on save.
        /// </summary>
        public int LayDiv = 3;
        public Lay3Form()
        {
            InitializeComponent();
            // These two canvas events are wired here rather than in InitializeComponent. Both mark
            // the layout as modified.
            myLayouter1.ItemAdded += new myLayouter.myLayouterItemAdded(myLayouter1_ItemAdded);
            myLayouter1.ItemValueChanged += new myLayouter.myLayouterItemValueChanged(myLayouter1_ItemValueChanged);
        }
        /// <summary>
        /// Maps a division count to a canvas height in layout units by dividing 2700 by div: 2
        /// gives 1350, 3 gives 900, 4 gives 675 and 5 gives 540.
        /// </summary>
        public int GetDivHight(int div)
        {
            // Any div other than 2 to 5, including 1, keeps the full 2700.
            int hw = 2700;

            if (div == 2) {
                hw = 1350;
            }
            else if (div == 3) {
                hw = 900;
            }
            else if (div == 4) {
                hw = 675;
            }
            else if (div == 5) {
                hw = 540;
            }

            return(hw);
        }
        /// <summary>
        /// Rebuilds the key tree. A root node with no Tag stands for the common layout, and each
        /// child carries its KsInfo in Tag. A bold font marks a key that already has an entry in
        /// m_ksar. contextMenuStrip2_Opening reads that Bold flag to choose between the create and
        /// delete items.
        /// </summary>
        public void SetKsTree()
        {
            treeView1.Nodes.Clear();
            TreeNode tn = new TreeNode("抄録共通");

            // When Program.m_pr is null, the tree holds only the root.
            if (Program.m_pr != null) {
                ArrayList ksar = Program.m_pr.GetKsInfos(50, 0);
                for (int i = 0; i < ksar.Count; i++) {
                    PatReki.KsInfo ki = (PatReki.KsInfo)ksar[i];
                    TreeNode ctn = new TreeNode(ki.name);
                    ctn.Tag = ki;
                    Lay3KsData l3kd = GetLay3Ksdata(ki.key);
                    if (l3kd != null) {
                        // A bold node means the key has its own layout. The create and delete
                        // handlers flip this font so it stays in step with m_ksar.
                        ctn.NodeFont = new Font("ＭＳ Ｐゴシック", 9, FontStyle.Bold); 
                    }
                    else {
                        ctn.NodeFont = new Font("ＭＳ Ｐゴシック", 9);
                        
                    }
                    tn.Nodes.Add(ctn);
                }
            }
            treeView1.Nodes.Add(tn);
            // Selecting the root, once the control has a handle, raises AfterSelect, which loads
            // the common layout onto the canvas.
            treeView1.SelectedNode = tn;
        }
        private void Lay3Form_Load(object sender, EventArgs e)
        {
            // Restores the window and splitter positions that FormClosing saves under the same
            // name.
            Program.m_pfile.OpenWindowRec(this, "Lay3Form");
            Program.m_pfile.OpenSplitContainer(splitContainer1, "Lay3Form");
        }
        /// <summary>
        /// Linear search for an exact key match. It returns null when no entry exists, which
        /// callers treat as "this key has no layout of its own".
        /// </summary>
        public Lay3KsData GetLay3Ksdata(string key)
        {
            for (int i = 0; i < m_ksar.Count; i++) {
                Lay3KsData l3kd = (Lay3KsData)m_ksar[i];
                if (key == l3kd.m_ks) return(l3kd);
            }
            return(null);
        }
        /// <summary>
        /// Replaces the entry's item list with the objects now on the canvas. This is how canvas
        /// edits reach m_ksar, so AfterSelect and SaveLayout call it before they switch entries or
        /// write the file.
        /// </summary>
        public void LayoutToArray(Lay3KsData l3kd)
        {
            l3kd.m_ar.Clear();
            for (int i = 0; i < myLayouter1.Items.Count; i++) {
                l3kd.m_ar.Add(myLayouter1.Items[i]);
            }
        }
        /// <summary>
        /// Loads an entry onto the canvas as clones. Edits on the canvas therefore leave the stored
        /// list alone until LayoutToArray copies them back.
        /// </summary>
        public void ArrayToLayout(Lay3KsData l3kd)
        {
            myLayouter1.Items.Clear();
	        myLayouter1.SelectedItems.Clear();
            for (int i = 0; i < l3kd.m_ar.Count; i++) {
                myLayouter.myLayoutItem li = (myLayouter.myLayoutItem)l3kd.m_ar[i];
                // Clears Select on the stored item before cloning, so no item comes up selected.
                li.Select = false;
                myLayouter1.Items.Add(li.Clone());
            }
        }
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Ignores the event when no node is selected.
            if (treeView1.SelectedNode != null) {
                // Stores the outgoing canvas into the entry being left. Without this step,
                // switching nodes would lose any unsaved edits for that key.
                if (m_l3kd != null) {
                    LayoutToArray(m_l3kd);
                }
                // The untagged root maps to the empty key, which is the common layout.
                if (treeView1.SelectedNode.Tag == null) {
                    m_l3kd = GetLay3Ksdata("");
                }
                else {
                    PatReki.KsInfo ki = (PatReki.KsInfo)treeView1.SelectedNode.Tag;
                    m_l3kd = GetLay3Ksdata(ki.key);
                }
                // If the new key has no entry, m_l3kd stays null and the canvas is left empty.
                // Past and DeleteItem then do nothing to stored data.
                myLayouter1.Items.Clear();
	            myLayouter1.SelectedItems.Clear();
                // The property window is cleared because the previous selection no longer exists
                // on the canvas.
                if (m_l3pform.Visible) {
                    m_l3pform.SetValue(null);
                }
                if (m_l3kd != null) {
                    for (int i = 0; i < m_l3kd.m_ar.Count; i++) {
                        myLayouter.myLayoutItem li = (myLayouter.myLayoutItem)m_l3kd.m_ar[i];
                        li.Select = false;
                        myLayouter1.Items.Add(li.Clone());
                    }
                }
                // Listeners are told that the shown key changed only after the canvas has been
                // refilled.
                Lay3Form_SelectedKsChanged(sender, e);
                myLayouter1.Refresh();
            }
        }
        /// <summary>
        /// Turns every child of cNode into one layout item. Each field falls back to a default when
        /// its element is missing: -1 for position and size, 32 for FontSize, 18 for GKan, 1 for
        /// Cols and Rows, and false for the flags.
        /// </summary>
        public Lay3KsData ReadLay3KsData(XmlNode cNode, string key)
        {
            Lay3KsData l3kd = new Lay3KsData();
            l3kd.m_ks = key;

            // The element names of the children are not checked, so each child node becomes an
            // item.
            for (int i = 0; i < cNode.ChildNodes.Count; i++) {
                myLayouter.myLayoutItem li = new myLayouter.myLayoutItem();
                li.type = XmlUtil.GetInnerText(cNode.ChildNodes[i], "Type", "");
                li.title = XmlUtil.GetInnerText(cNode.ChildNodes[i], "Title", "");
                li.deltitle = XmlUtil.GetInnerBool(cNode.ChildNodes[i], "DelTitle", false);
                li.deltail = XmlUtil.GetInnerBool(cNode.ChildNodes[i], "DelTail", false);
                li.x = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "X", -1);
                li.y = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "Y", -1);
                li.w = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "Width", -1);
                li.h = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "Height", -1);
                li.multline = XmlUtil.GetInnerBool(cNode.ChildNodes[i], "MultLine", false);
                // These fallbacks match the values that AddLayoutItem gives new items, so a field
                // dropped on save reads back with the same default.
                li.fs = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "FontSize", 32);
                li.gkan = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "GKan", 18);
    	        li.cols = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "Cols", 1);
		        li.rows = XmlUtil.GetInnerInt(cNode.ChildNodes[i], "Rows", 1);
                li.expand = XmlUtil.GetInnerBool(cNode.ChildNodes[i], "Expand", false);
                li.wexpand = XmlUtil.GetInnerBool(cNode.ChildNodes[i], "WExpand", false);
                l3kd.m_ar.Add(li);

            }
            return(l3kd);
        }
        /// <summary>
        /// Rebuilds m_ksar from the file at m_tdi.m_fname.
        /// </summary>
        public void SetItems()
        {
            // Existing entries are dropped, so anything that was not saved is discarded.
            m_ksar.Clear();

            XmlDocument cDocument = new XmlDocument();
            // Unlike SaveLayout, this step does not create the file when it is missing;
            // XmlDocument.Load throws instead.
            cDocument.Load(m_tdi.m_fname);
            // The common layout becomes the entry with the empty key.
            XmlNode tnode = cDocument.SelectSingleNode("/top/Layout/Items");
            if (tnode != null) {
                Lay3KsData l3kd = ReadLay3KsData(tnode, "");
                m_ksar.Add(l3kd);
            }
            // Each child of Kss that has a non-empty Key and an Items element adds one entry. A
            // child without a key or without Items is skipped.
            XmlNode ksnode = cDocument.SelectSingleNode("/top/Kss");
            if (ksnode != null) {
                for (int i = 0; i < ksnode.ChildNodes.Count; i++) {
                    string key = XmlUtil.GetInnerText(ksnode.ChildNodes[i], "Key", "");
                    if (key != "") {
                        tnode = ksnode.ChildNodes[i].SelectSingleNode("Items");
                        if (tnode != null) {
                            Lay3KsData l3kd = ReadLay3KsData(tnode, key);
                            m_ksar.Add(l3kd);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Sets the logical canvas size from m_tdi.m_div, fits the control to the panel, loads the
        /// entries and then builds the tree. Items must be loaded before SetKsTree, so that the
        /// bold marks and the root selection see the filled m_ksar.
        /// </summary>
        public void SetLayoutFunc()
        {
            LayDiv = m_tdi.m_div;
            int hw = GetDivHight(m_tdi.m_div);

            // The logical page is 2100 units wide and div height plus 270 tall. For div 3 that is
            // 2100 by 1170.
            myLayouter1.SetLayout(2100, hw + 270, 0);
            int w = splitContainer1.Panel2.Width-5;
            // Takes 24 more pixels off while the panel's vertical scrollbar shows, so the canvas
            // does not sit under it.
            if (splitContainer1.Panel2.VerticalScroll.Visible) w -= 24;
            // Keeps the aspect ratio of the logical page, multiplying before dividing so integer
            // division loses less. If m_layw and m_layh hold 2100 and 1170 and w is 504, the
            // height is 504*1170/2100 = 280.
            myLayouter1.Size = new Size(w, w * myLayouter1.m_layh / myLayouter1.m_layw);
            myLayouter1.SetLayout(myLayouter1.Size.Width, myLayouter1.Size.Height, 1);
            SetItems();
            SetKsTree();
        }

        /// <summary>
        /// Loads a layout file into the form. m_loading stays 1 for the whole load, so the
        /// item-added events raised while filling the canvas do not put a '*' on the title.
        /// </summary>
        public void SetLayout(TagDataInfo tdi)
        {
            myLayouter1.Clear();
            // UpdateList still sets Modify during the load. Only the title prefix is held back.
            m_loading = 1;
            // The list row link is reset here, so a caller that wants the row updated on save has
            // to set m_lvi after this call.
            m_lvi = null;
            Text = tdi.m_name;
            m_tdi = tdi;
            SetLayoutFunc();
            m_loading = 0;
        }

        public int m_new = 0;
        /// <summary>
        /// The list row shown next to this form. After each save, SaveLayout writes the date into
        /// sub-item 2 and the division count into sub-item 3.
        /// </summary>
        public ListViewItem m_lvi = null;
        /// <summary>
        /// 1 while SetLayout is running. UpdateList and ChangeLayDiv check it to skip the work that
        /// reacts to edits.
        /// </summary>
        public int m_loading = 0;
        /// <summary>
        /// 1 when there are unsaved changes. FormClosing asks whether to save, and SaveLayout
        /// resets it to 0.
        /// </summary>
        public int Modify = 0;
        /// <summary>
        /// Set by SetLayout and read by SetItems, SetLayoutFunc and SaveLayout, so it must be set
        /// before any of them run.
        /// </summary>
        public TagDataInfo m_tdi = null;
        /// <summary>
        /// The entry now shown on the canvas, or null when the selected key has no layout of its
        /// own.
        /// </summary>
        public Lay3KsData m_l3kd = null;

        /// <summary>
        /// Supplies the date string that SaveLayout writes into the file and into the list row.
        /// </summary>
        public StringUtil m_su = new StringUtil();

        /// <summary>
        /// Marks the layout as modified and, outside loading, puts one '*' in front of the title.
        /// For example, "A" becomes "*A", a title that already starts with '*' is left alone, and
        /// an empty title becomes "*".
        /// </summary>
        public void UpdateList()
        {
            Modify = 1;

            if (m_loading == 0) {
                if (Text == "") {
                    Text = "*";
                }
                else {
                    if (Text.Substring(0, 1) != "*") {
                        Text = "*" + Text;
                    }
                }
            }
        }
        
        public void DeleteItem()
        {
            if (m_l3kd != null) {
                // Drops the selected items from the stored list as well. m_ar is in any case
                // replaced as a whole by LayoutToArray on the next switch or save.
                for (int i = 0; i < myLayouter1.SelectedItems.Count; i++) {
                    m_l3kd.m_ar.Remove(myLayouter1.SelectedItems[i]);
                }
                
                UpdateList();
                // The canvas deletes its own selected items after the stored list and the modified
                // state have been updated.
                myLayouter1.DeleteItem();
            }
        }
        /// <summary>
        /// Passes the arrange mode straight to the canvas and then marks the layout as modified.
        /// </summary>
        public void ArrangeObject(int flg)
        {
            myLayouter1.ArrangeObject(flg);

            UpdateList();
        }

        /// <summary>
        /// Raised after the canvas selection changes and after Copy.
        /// </summary>
        public delegate void Lay3FormSelectedIndexChanged(object sender, EventArgs e);
        public event Lay3FormSelectedIndexChanged SelectedIndexChanged;
        /// <summary>
        /// Raised after a tree switch, and after a per-key layout is created or deleted.
        /// </summary>
        public delegate void Lay3FormSelectedKsChanged(object sender, EventArgs e);
        public event Lay3FormSelectedKsChanged SelectedKsChanged;

        private void Lay3Form_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedIndexChanged != null) {
                SelectedIndexChanged(sender, e);
            }
        }
        private void Lay3Form_SelectedKsChanged(object sender, EventArgs e)
        {
            if (SelectedKsChanged != null) {
                SelectedKsChanged(sender, e);
            }
        }


        /// <summary>
        /// Fits the canvas width to the panel in the same way as SetLayoutFunc, but leaves the
        /// logical page size unchanged. Only the on-screen scale follows the window.
        /// </summary>
        private void Lay3Form_Resize(object sender, EventArgs e)
        {
            int w = splitContainer1.Panel2.Width-5;
            if (splitContainer1.Panel2.VerticalScroll.Visible) w -= 24;
            myLayouter1.Size = new Size(w, w * myLayouter1.m_layh / myLayouter1.m_layw);
            myLayouter1.SetLayout(myLayouter1.Size.Width, myLayouter1.Size.Height, 1);
            myLayouter1.Refresh();
        }


        /// <summary>
        /// The point where the last context menu opened, in canvas client coordinates. The add-item
        /// menu handlers place the new item there.
        /// </summary>
        public Point m_mdownpos = new System.Drawing.Point();

        private void Lay3Form_Paint(object sender, PaintEventArgs e)
        {
            // Reapplies the current size mapping on every form paint before the canvas repaints.
            myLayouter1.SetLayout(myLayouter1.Size.Width, myLayouter1.Size.Height, 1);
            myLayouter1.Refresh();
        }
        /// <summary>
        /// Appends one Item element under cNode for each stored item. Which fields are written
        /// depends on Type: Text keeps title, geometry and font size; BIJ adds the DelTitle,
        /// DelTail, MultLine and GKan fields; ABJ, ABCLJ, CLJ and DEJ also add Expand and WExpand;
        /// Image keeps only geometry; Images adds Cols, Rows and the expand flags. An item of any
        /// other type gets only its Type element. Fields left out read back as ReadLay3KsData
        /// defaults.
        /// </summary>
        public void SaveLay3KsData(XmlNode cNode, Lay3KsData l3kd)
        {
            for (int i = 0; i < l3kd.m_ar.Count; i++) {
                myLayouter.myLayoutItem li = (myLayouter.myLayoutItem)l3kd.m_ar[i];

                // The new element is created in cNode's own document so that AppendChild can
                // accept it.
                XmlNode iNode = cNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Item", "");
                XmlUtil.SetInnerText(iNode, "Type", li.type);
                if (li.type == "Text") {
                    XmlUtil.SetInnerText(iNode, "Title", li.title);
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
                    XmlUtil.SetInnerInt(iNode, "FontSize", li.fs);
                }
                else if (li.type == "BIJ") {
                    XmlUtil.SetInnerText(iNode, "Title", li.title);
                    XmlUtil.SetInnerBool(iNode, "DelTitle", li.deltitle);
                    XmlUtil.SetInnerBool(iNode, "DelTail", li.deltail);
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
                    XmlUtil.SetInnerBool(iNode, "MultLine", li.multline);
                    XmlUtil.SetInnerInt(iNode, "FontSize", li.fs);
                    XmlUtil.SetInnerInt(iNode, "GKan", li.gkan);
                }
                else if (li.type == "ABJ") {
                    XmlUtil.SetInnerText(iNode, "Title", li.title);
                    XmlUtil.SetInnerBool(iNode, "DelTitle", li.deltitle);
                    XmlUtil.SetInnerBool(iNode, "DelTail", li.deltail);
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
                    XmlUtil.SetInnerBool(iNode, "MultLine", li.multline);
                    XmlUtil.SetInnerInt(iNode, "FontSize", li.fs);
                    XmlUtil.SetInnerInt(iNode, "GKan", li.gkan);
                    // The expand flags are kept only while the layout has one division. With any
                    // other count they are saved as false, so changing the division count and then
                    // saving discards them.
                    if (LayDiv == 1) {
                        XmlUtil.SetInnerBool(iNode, "Expand", li.expand);
                        XmlUtil.SetInnerBool(iNode, "WExpand", li.wexpand);
                    }
                    else {
                        XmlUtil.SetInnerBool(iNode, "Expand", false);
                        XmlUtil.SetInnerBool(iNode, "WExpand", false);
                    }
                }
                else if (li.type == "ABCLJ") {
                    XmlUtil.SetInnerText(iNode, "Title", li.title);
                    XmlUtil.SetInnerBool(iNode, "DelTitle", li.deltitle);
                    XmlUtil.SetInnerBool(iNode, "DelTail", li.deltail);
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
                    XmlUtil.SetInnerBool(iNode, "MultLine", li.multline);
                    XmlUtil.SetInnerInt(iNode, "FontSize", li.fs);
                    XmlUtil.SetInnerInt(iNode, "GKan", li.gkan);
                    if (LayDiv == 1) {
                        XmlUtil.SetInnerBool(iNode, "Expand", li.expand);
                        XmlUtil.SetInnerBool(iNode, "WExpand", li.wexpand);
                    }
                    else {
                        XmlUtil.SetInnerBool(iNode, "Expand", false);
                        XmlUtil.SetInnerBool(iNode, "WExpand", false);
                    }
                }
                else if (li.type == "CLJ") {
                    XmlUtil.SetInnerText(iNode, "Title", li.title);
                    XmlUtil.SetInnerBool(iNode, "DelTitle", li.deltitle);
                    XmlUtil.SetInnerBool(iNode, "DelTail", li.deltail);
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
                    XmlUtil.SetInnerBool(iNode, "MultLine", li.multline);
                    XmlUtil.SetInnerInt(iNode, "FontSize", li.fs);
                    XmlUtil.SetInnerInt(iNode, "GKan", li.gkan);
                    if (LayDiv == 1) {
                        XmlUtil.SetInnerBool(iNode, "Expand", li.expand);
                        XmlUtil.SetInnerBool(iNode, "WExpand", li.wexpand);
                    }
                    else {
                        XmlUtil.SetInnerBool(iNode, "Expand", false);
                        XmlUtil.SetInnerBool(iNode, "WExpand", false);
                    }
                }
                else if (li.type == "DEJ") {
                    XmlUtil.SetInnerText(iNode, "Title", li.title);
                    XmlUtil.SetInnerBool(iNode, "DelTitle", li.deltitle);
                    XmlUtil.SetInnerBool(iNode, "DelTail", li.deltail);
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
                    XmlUtil.SetInnerBool(iNode, "MultLine", li.multline);
                    XmlUtil.SetInnerInt(iNode, "FontSize", li.fs);
                    XmlUtil.SetInnerInt(iNode, "GKan", li.gkan);
                    if (LayDiv == 1) {
                        XmlUtil.SetInnerBool(iNode, "Expand", li.expand);
                        XmlUtil.SetInnerBool(iNode, "WExpand", li.wexpand);
                    }
                    else {
                        XmlUtil.SetInnerBool(iNode, "Expand", false);
                        XmlUtil.SetInnerBool(iNode, "WExpand", false);
                    }
                }
                else if (li.type == "Image") {
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
                }
                else if (li.type == "Images") {
                    XmlUtil.SetInnerInt(iNode, "X", li.x);
                    XmlUtil.SetInnerInt(iNode, "Y", li.y);
                    XmlUtil.SetInnerInt(iNode, "Width", li.w);
                    XmlUtil.SetInnerInt(iNode, "Height", li.h);
			        XmlUtil.SetInnerInt(iNode, "Cols", li.cols);
			        XmlUtil.SetInnerInt(iNode, "Rows", li.rows);

                    if (LayDiv == 1) {
                        XmlUtil.SetInnerBool(iNode, "Expand", li.expand);
                        XmlUtil.SetInnerBool(iNode, "WExpand", li.wexpand);
                    }
                    else {
                        XmlUtil.SetInnerBool(iNode, "Expand", false);
                        XmlUtil.SetInnerBool(iNode, "WExpand", false);
                    }
                }

                // Each item is appended after the ones already in cNode, so callers pass an
                // emptied Items node to avoid duplicates.
                cNode.AppendChild(iNode);
            }
        }
        /// <summary>
        /// Returns an empty Items element under /top/Kss/Ks for the given key, creating Kss, Ks,
        /// Key and Items as needed. A null topNode gives null.
        /// </summary>
        public XmlNode GetKsItemsNode(XmlNode topNode, string key)
        {
            if (topNode != null) {
                XmlNode ksNode = topNode.SelectSingleNode("Kss");
                XmlNode kNode = null;
                XmlNode iNode = null;

                // With no Kss yet, the whole chain is built new and its Items is returned still
                // empty.
                if (ksNode == null) {
                    ksNode = topNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Kss", "");
                    kNode = topNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Ks", "");
                    XmlUtil.SetInnerText(kNode, "Key", key);
                    iNode = topNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Items", "");
                    kNode.AppendChild(iNode);
                    ksNode.AppendChild(kNode);
                    topNode.AppendChild(ksNode);
                }
                else {
                    // SaveLayout empties Kss before it calls this method, so during a save this
                    // search finds nothing and a new Ks is appended for each key.
                    foreach (XmlNode cNode in ksNode.SelectNodes("Ks")) {
                        XmlNode keyNode = cNode.SelectSingleNode("key");
                        if (keyNode != null && keyNode.InnerText == key) {
                            kNode = cNode;
                            break;
                        }
                    }
                    if (kNode == null) {
                        kNode = topNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Ks", "");
                        XmlUtil.SetInnerText(kNode, "Key", key);
                        iNode = topNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Items", "");
                        kNode.AppendChild(iNode);
                        ksNode.AppendChild(kNode);
                    }
                    else {
                        // An existing Ks gets its Items emptied, or a new Items added, so the
                        // caller always writes into an empty element.
                        iNode = kNode.SelectSingleNode("Items");
                        if (iNode == null) {
                            iNode = topNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Items", "");
                            kNode.AppendChild(iNode);
                        }
                        else {
                            iNode.RemoveAll();
                        }
                    }
                }
                return(iNode);
            }
            return(null);
        }
        //書き込み
        public void SaveLayout()
        {
            // Copies the division count back into the file descriptor before anything is written.
            m_tdi.m_div = LayDiv;
            // Flushes the canvas into the current entry so that the latest edits reach the file.
            if (m_l3kd != null) {
                LayoutToArray(m_l3kd);
            }

            XmlDocument cDocument = new XmlDocument();
            // An existing file is updated in place, so elements this method does not touch, such
            // as Name, Owner and Open, keep their content.
            if (File.Exists(m_tdi.m_fname)) {
                cDocument.Load(m_tdi.m_fname);
            }
            else {
                // Skeleton for a new file. It declares Shift_JIS and escapes the login so that XML
                // special characters stay valid in Owner.
                string cDocStr;
                cDocStr = "<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>";
                cDocStr += "<top>";
                cDocStr += "<Layout>";
                cDocStr += "<Name></Name>";
                cDocStr += "<Date></Date>";
                cDocStr += "<Owner>" + System.Security.SecurityElement.Escape(m_login) + "</Owner>";
                cDocStr += "<Div></Div>";
                cDocStr += "<Open></Open>";
                cDocStr += "<Items/>";
                cDocStr += "</Layout></top>";

                cDocument.LoadXml(cDocStr);
            }

            // Date and Div are overwritten on every save.
            XmlNode topNode = cDocument.SelectSingleNode("/top/Layout");
            XmlUtil.SetInnerText(topNode, "Date", m_su.GetDateString(1));
            XmlUtil.SetInnerInt(topNode, "Div", LayDiv);

            // The common layout is always rewritten from scratch, whether Items is created or
            // emptied here.
            XmlNode tNode = topNode.SelectSingleNode("Items");
            if (tNode == null) {
                tNode = cDocument.CreateNode(XmlNodeType.Element, "Items", "");
                topNode.AppendChild(tNode);
            }
            else {
                tNode.RemoveAll();
            }
            // The common layout comes from the entry with the empty key.
            Lay3KsData l3kd = GetLay3Ksdata("");
            SaveLay3KsData(tNode, l3kd);

            XmlNode rootNode = cDocument.SelectSingleNode("/top");
            XmlNode ksNode = rootNode.SelectSingleNode("Kss");
            if (ksNode != null) {
                // Every per-key entry in the file is dropped and written again below from memory.
                ksNode.RemoveAll();
            }
            // Only keys in the current key list are written. An entry in m_ksar whose key is not
            // in that list is left out of the file.
            ArrayList ksar = Program.m_pr.GetKsInfos(50, 0);
            for (int i = 0; i < ksar.Count; i++) {
                PatReki.KsInfo ki = (PatReki.KsInfo)ksar[i];
                l3kd = GetLay3Ksdata(ki.key);
                // A key without an entry in m_ksar writes nothing, so it reads back as having no
                // layout of its own.
                if (l3kd != null) {
                    tNode = GetKsItemsNode(rootNode, ki.key);
                    if (tNode != null) {
                        SaveLay3KsData(tNode, l3kd);
                    }
                }
            }

            // The file is written only after all the nodes have been rebuilt.
            cDocument.Save(m_tdi.m_fname);

            // Keeps the list row in step with the values just saved.
            if (m_lvi != null) {
                m_lvi.SubItems[2].Text = m_su.GetDateString(1);
                m_lvi.SubItems[3].Text = LayDiv.ToString();
            }

            // Removes the unsaved-changes mark that UpdateList added.
            if (Text.Substring(0, 1) == "*") {
                Text = Text.Substring(1);
            }
            Modify = 0;
        }


        private void Lay3Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Yes saves and No closes without saving. The close itself is never cancelled here.
            if (Modify == 1) {
                if (MessageBox.Show("更新されています。保存しますか？", "確認", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    SaveLayout();
                }
            }
            // Stores the splitter and window positions that Lay3Form_Load restores.
            Program.m_pfile.SaveSplitContainer(splitContainer1, "Lay3Form");
            Program.m_pfile.SaveWindowRec(this, "Lay3Form");

            if (m_l3pform.Visible) {    //ｽﾚｲﾔｰﾌｫｰﾑがﾓｰﾀﾞﾚｽならﾌｫｰﾑを閉じるときに閉じる
                m_l3pform.Close();
            }
        }

        private void myLayouter1_SelectedIndexChanged(object sender, EventArgs e)
        {
	        // The property window shows an item only when exactly one is selected.
	        if (myLayouter1.SelectedItems.Count == 1) {
		        if (m_l3pform.Visible) {
			        m_l3pform.SetValue(myLayouter1.SelectedItems[0]);
		        }
	        }
            else {
                // With no items or several items selected, the property window is cleared even if
                // it is hidden.
                m_l3pform.SetValue(null);
            }
            Lay3Form_SelectedIndexChanged(sender, e);
        }
        /// <summary>
        /// Opens the property window, or keeps the one already open, and loads the single selected
        /// item into it. A hidden window is always replaced by a new one that gets the current
        /// m_cdn, this form and LayDiv, and it is shown owned by this form.
        /// </summary>
        public void DispProperty()
        {
            if (!m_l3pform.Visible) {
                m_l3pform = new Lay3Property();
                m_l3pform.m_cdn = m_cdn;
                m_l3pform.m_l3form = this;
                m_l3pform.m_divlay = LayDiv;
                m_l3pform.Show(this);
            }

	        // With no items or several selected, the window opens with no item loaded.
	        if (myLayouter1.SelectedItems.Count == 1) {
                        m_l3pform.SetValue(myLayouter1.SelectedItems[0]);
                }

        }
        private void myLayouter1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            DispProperty();
        }
        private void myLayouter1_MouseClick(object sender, MouseEventArgs e)
        {
            // Puts the pointer back to the default cursor after each click on the canvas.
            myLayouter1.Cursor = Cursors.Default;

            if (m_l3pform.Visible && (myLayouter1.SelectedItems.Count == 1)) {
                m_l3pform.SetValue(myLayouter1.SelectedItems[0]);
            }
        }

        /// <summary>
        /// A new item on the canvas counts as an edit, and the property window follows it when it
        /// is the only item selected.
        /// </summary>
        private void myLayouter1_ItemAdded(object sender, EventArgs e)
        {
            UpdateList();

            if (m_l3pform.Visible && (myLayouter1.SelectedItems.Count == 1)) {
                m_l3pform.SetValue(myLayouter1.SelectedItems[0]);
            }
        }
        /// <summary>
        /// Moves and resizes done on the canvas reach the property window here.
        /// </summary>
        private void myLayouter1_ItemValueChanged(object sender, EventArgs e)
        {
            UpdateList();

            if (m_l3pform.Visible && (myLayouter1.SelectedItems.Count == 1)) {
                m_l3pform.SetValue(myLayouter1.SelectedItems[0]);
            }
        }
        /// <summary>
        /// Hides rather than closes the window. The next DispProperty sees Visible false and builds
        /// a new window.
        /// </summary>
        public void CloseProperty()
        {
            if (m_l3pform.Visible) {
                m_l3pform.Visible = false;
            }
        }

        private void Lay3Form_TextChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Switches the division count and rebuilds the logical page in the same way as
        /// SetLayoutFunc. Calls made while loading are ignored.
        /// </summary>
        public void ChangeLayDiv(int div)
        {
            if (m_loading == 0) {
                bool udflg = false;
                // Only a real change of count marks the layout as modified. Applying the same
                // count again only rescales the canvas.
                if (LayDiv != div) {
                    udflg = true;
                }

                LayDiv = div;
                int hw = GetDivHight(LayDiv);

                // For example, a count of 2 gives a page 2100 wide and 1350+270 = 1620 tall.
                myLayouter1.SetLayout(2100, hw + 270, 0);
                int w = splitContainer1.Panel2.Width - 5;
                if (splitContainer1.Panel2.VerticalScroll.Visible) w -= 24;
                myLayouter1.Size = new Size(w, w * myLayouter1.m_layh / myLayouter1.m_layw);
                myLayouter1.SetLayout(myLayouter1.Size.Width, myLayouter1.Size.Height, 1);
                myLayouter1.Refresh();

                if (udflg) {
                    UpdateList();
                }

                // The property window is told the new count and reloads the first selected item,
                // even when several are selected.
                if (m_l3pform.Visible) {
                    m_l3pform.m_divlay = LayDiv;
                    if (myLayouter1.SelectedItems.Count > 0) {
                        m_l3pform.SetValue(myLayouter1.SelectedItems[0]);
                    }
                }
            }
        }

        private void プロパティPToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DispProperty();
        }

        private void コピーCToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Copy();
        }

        private void 貼り付けVToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Past();
        }

        /// <summary>
        /// Cut is Copy followed by DeleteItem, so the clipboard is filled before the items are
        /// removed.
        /// </summary>
        private void 切り取りTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Copy();
            DeleteItem();
        }

        private void 削除DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DeleteItem();
        }
        /// <summary>
        /// Fills AddItemData with the template for a new item. idx 0 to 7 follow the order of the
        /// add submenu: Text, BIJ, ABJ, ABCLJ, CLJ, DEJ, Image and Images. Each template starts at
        /// 200,200 with font size 32 and GKan 18. An idx outside 0 to 7 leaves a new item with only
        /// its constructor values.
        /// </summary>
        public void AddLayoutItem(int idx, int x, int y)
        {
            // A fresh object on each call, so a template never shares state with an item already
            // placed.
            myLayouter1.AddItemData = new myLayouter.myLayoutItem();
            if (idx == 0) {
                myLayouter1.AddItemData.type = "Text";
                myLayouter1.AddItemData.title = "文字";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 200;
                myLayouter1.AddItemData.h = 50;
                myLayouter1.AddItemData.multline = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
            }
            else if (idx == 1) {
                myLayouter1.AddItemData.type = "BIJ";
                myLayouter1.AddItemData.title = "";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 200;
                myLayouter1.AddItemData.h = 50;
                myLayouter1.AddItemData.multline = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
            }
            else if (idx == 2) {
                myLayouter1.AddItemData.type = "ABJ";
                myLayouter1.AddItemData.title = "";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 1000;
                myLayouter1.AddItemData.h = 500;
                myLayouter1.AddItemData.multline = true;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
            }
            else if (idx == 3) {
                myLayouter1.AddItemData.type = "ABCLJ";
                myLayouter1.AddItemData.title = "";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 1000;
                myLayouter1.AddItemData.h = 500;
                myLayouter1.AddItemData.multline = true;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
            }
            else if (idx == 4) {
                myLayouter1.AddItemData.type = "CLJ";
                myLayouter1.AddItemData.title = "";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 1000;
                myLayouter1.AddItemData.h = 500;
                myLayouter1.AddItemData.multline = true;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
            }
            else if (idx == 5) {
                myLayouter1.AddItemData.type = "DEJ";
                myLayouter1.AddItemData.title = "";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 500;
                myLayouter1.AddItemData.h = 500;
                myLayouter1.AddItemData.multline = true;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
            }
            else if (idx == 6) {
                myLayouter1.AddItemData.type = "Image";
                myLayouter1.AddItemData.title = "";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 300;
                myLayouter1.AddItemData.h = 300;
                myLayouter1.AddItemData.multline = true;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
            }
            else if (idx == 7) {
                myLayouter1.AddItemData.type = "Images";
                myLayouter1.AddItemData.title = "";
                myLayouter1.AddItemData.x = 200;
                myLayouter1.AddItemData.y = 200;
                myLayouter1.AddItemData.w = 300;
                myLayouter1.AddItemData.h = 300;
                myLayouter1.AddItemData.multline = true;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.deltail = false;
                myLayouter1.AddItemData.fs = 32;
                myLayouter1.AddItemData.gkan = 18;
                myLayouter1.AddItemData.cols = 1;
                myLayouter1.AddItemData.rows = 1;
                myLayouter1.AddItemData.expand = false;
                myLayouter1.AddItemData.wexpand = false;
            }
        }
        private void 文字TToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The template is filled first, and then the canvas places it at the point where the
            // context menu opened.
            AddLayoutItem(0, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void 書誌BToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLayoutItem(1, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void 要約AToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLayoutItem(2, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void 要約請求項YToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLayoutItem(3, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void 請求項CToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLayoutItem(4, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void 詳細DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLayoutItem(5, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void 代表図FToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLayoutItem(6, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void 図面RToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AddLayoutItem(7, 200, 200);
            myLayouter1.AddedItemData(m_mdownpos.X, m_mdownpos.Y);
        }

        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Records the position before the menu appears, because the add handlers read it
            // later, after the pointer has moved onto the menu.
            m_mdownpos = myLayouter1.PointToClient(Cursor.Position);
            // Copy, cut and delete are enabled only while at least one item is selected.
            if (myLayouter1.SelectedItems.Count > 0) {
                コピーCToolStripMenuItem.Enabled = true;
                切り取りTToolStripMenuItem.Enabled = true;
                削除DToolStripMenuItem.Enabled = true;
            }
            else {
                コピーCToolStripMenuItem.Enabled = false;
                切り取りTToolStripMenuItem.Enabled = false;
                削除DToolStripMenuItem.Enabled = false;
            }
            // Paste is enabled only when the clipboard text parses as a layout item.
            if (HaveClipboard()) {
                貼り付けVToolStripMenuItem.Enabled = true;
            }
            else {
                貼り付けVToolStripMenuItem.Enabled = false;
            }
        }

        private void 保存SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveLayout();
        }

        /// <summary>
        /// Creates and registers a new entry for key keyo that holds clones of the items of key
        /// keys. A null keys gives an empty entry, and an empty keys copies the common layout.
        /// </summary>
        public Lay3KsData CopyKsData(string keys, string keyo)
        {
            Lay3KsData l3kd = new Lay3KsData();
            l3kd.m_ks = keyo;

            if (keys != null) {
                Lay3KsData l3skd = GetLay3Ksdata(keys);
                for (int i = 0; i < l3skd.m_ar.Count; i++) {
                    myLayouter.myLayoutItem li = (myLayouter.myLayoutItem)l3skd.m_ar[i];
                    myLayouter.myLayoutItem ll = li.Clone();
                    l3kd.m_ar.Add(ll);
                }
            }

            // The entry is appended without checking for an existing entry with the same key. The
            // create menu is enabled only on nodes that are not bold, that is, keys without an
            // entry.
            m_ksar.Add(l3kd);
            return(l3kd);
        }

        private void 公報種別毎作成CToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null) {
                Lay3SelCopy ls = new Lay3SelCopy();
                ls.SetKsTree(treeView1);
                if (ls.ShowDialog() == DialogResult.OK) {
                    // The source key is null when nothing is picked in the dialog, empty when its
                    // root is picked, and the picked KsInfo key otherwise.
                    string keys = null;
                    if (ls.treeView1.SelectedNode != null) {
                        keys = "";
                        if (ls.treeView1.SelectedNode.Tag != null) {
                            PatReki.KsInfo ki = (PatReki.KsInfo)ls.treeView1.SelectedNode.Tag;
                            keys = ki.key;
                        }
                    }
                    // The target is the selected node of this form. contextMenuStrip2_Opening
                    // enables this item only on tagged nodes, so its Tag holds a KsInfo.
                    PatReki.KsInfo sli = (PatReki.KsInfo)treeView1.SelectedNode.Tag;
                    m_l3kd = CopyKsData(keys, sli.key);
                    ArrayToLayout(m_l3kd);

                    Modify = 1;
                    Lay3Form_SelectedKsChanged(sender, e);
                    myLayouter1.Refresh();
                    // The bold font marks that the key now has its own layout, which switches its
                    // context menu to delete.
                    treeView1.SelectedNode.NodeFont = new Font("ＭＳ Ｐゴシック", 9, FontStyle.Bold);
                }
            }
        }

        private void 公報種別毎削除DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (treeView1.SelectedNode != null) {
                if (m_l3kd != null) {
                    // The untagged root gives a null KsInfo and is skipped, so the common layout
                    // is never removed here.
                    PatReki.KsInfo sli = (PatReki.KsInfo)treeView1.SelectedNode.Tag;
                    if (sli != null) {
                        // Removes the shown entry from m_ksar. After the next save the key has no
                        // Ks element in the file.
                        m_ksar.Remove(m_l3kd);
                        myLayouter1.Items.Clear();
                        myLayouter1.SelectedItems.Clear();
                        m_l3kd = null;

                        Modify = 1;
                        Lay3Form_SelectedKsChanged(sender, e);
                        myLayouter1.Refresh();
                        treeView1.SelectedNode.NodeFont = new Font("ＭＳ Ｐゴシック", 9);
                    }
                }
            }
        }

        private void contextMenuStrip2_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (treeView1.SelectedNode != null) {
                if (treeView1.SelectedNode.Tag != null) {
                    // The bold font doubles as the flag for an existing entry: bold offers delete
                    // and normal offers create.
                    if (treeView1.SelectedNode.NodeFont.Bold) {
                        公報種別毎作成CToolStripMenuItem.Enabled = false; 
                        公報種別毎削除DToolStripMenuItem.Enabled = true;
                    }
                    else {
                        公報種別毎作成CToolStripMenuItem.Enabled = true; 
                        公報種別毎削除DToolStripMenuItem.Enabled = false;
                    }
                }
                else {
                    公報種別毎作成CToolStripMenuItem.Enabled = false; 
                    公報種別毎削除DToolStripMenuItem.Enabled = false;
                }
            }
            else {
                公報種別毎作成CToolStripMenuItem.Enabled = false; 
                公報種別毎削除DToolStripMenuItem.Enabled = false;
            }
        }
        public void Copy()
        {
            // The canvas turns the selected items into a string, and the string goes onto the
            // clipboard as text.
            string cip = myLayouter1.Copy();
            System.Windows.Forms.Clipboard.SetDataObject(cip); 
            EventArgs e = new System.EventArgs(); 
            // Raises SelectedIndexChanged with a null sender so that listeners can refresh, for
            // example the state of a paste command.
            Lay3Form_SelectedIndexChanged(null, e); 
        }
        public void Past()
        {
            // Pasting needs an entry to belong to. Without one, the user is told to create a
            // per-key layout from the tree's context menu.
            if (m_l3kd != null) {
                IDataObject iData = Clipboard.GetDataObject();
                // An empty clipboard returns without changing anything or marking the layout as
                // modified.
                if (iData == null) return;
                string strPast = (string)iData.GetData(DataFormats.Text);
                myLayouter1.Past(strPast);
                myLayouter1.Refresh();
                UpdateList();
            }
            else {
                MessageBox.Show("公報種別毎作成を実行してください。\r\n抄録公報種別ツリーの右ボタンメニューから実行します。");
            }
        }
        public bool HaveClipboard()
        {
            IDataObject iData = Clipboard.GetDataObject();
            if (iData == null) return(false);
            string strPast = (string)iData.GetData(DataFormats.Text);
            // The clipboard text counts as pasteable only when the canvas can turn it into an item
            // node.
            XmlNode iNode = myLayouter1.GetItemNode(strPast);
            if (iNode != null) {
                return(true);
            }
            return(false);
        }
    }
}
