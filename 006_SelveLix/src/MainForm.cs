using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using quaneTro;

namespace velviLix
{
    public partial class MainForm : Form
    {
        public string m_dn = "";
        public string m_cdn = "";
        public string m_login = "";
        public int m_loading = 0;
        public StringUtil m_su = new StringUtil();

        public MainForm(string[] argc)
        {
            InitializeComponent();
            m_cdn = Directory.GetCurrentDirectory();
            m_dn = m_cdn;
            m_login = Environment.UserName;
            // Only arguments starting with dn= set the folder, with quotes stripped: dn="C:\lay"
            // gives C:\lay. The last one wins.
            for (int i = 0; i < argc.Length; i++) {
                if (argc[i].StartsWith("dn=")) {
                    m_dn = argc[i].Substring(3).Trim('"');
                }
            }
            // Makes sure the folder exists, so Directory.GetFiles in SetList does not throw.
            Directory.CreateDirectory(m_dn);
        }
        private void MainForm_Load(object sender, EventArgs e)
        {
            Program.m_pfile.OpenWindowRec(this, "MainForm");
            Program.m_pfile.OpenListViewColumn(listView1, "MainForm");
            SetList();
            UpdateTools();
        }
        //フォルダのレイアウトファイル一覧
        public void SetList()
        {
            listView1.Items.Clear();
            string[] files = Directory.GetFiles(m_dn, "*.xml");
            // Sorting by full path orders the list by file name.
            Array.Sort(files);
            for (int i = 0; i < files.Length; i++) {
                AddListItem(files[i]);
            }
        }
        /// <summary>
        /// Returns null and adds nothing when the file fails to load or has no /top/Layout node. An
        /// empty Name falls back to the file name, and a missing Div gives 3.
        /// </summary>
        public ListViewItem AddListItem(string fname)
        {
            XmlDocument cDocument = new XmlDocument();
            try {
                cDocument.Load(fname);
            }
            catch {
                return(null);
            }
            XmlNode lNode = cDocument.SelectSingleNode("/top/Layout");
            if (lNode == null) return(null);

            Lay3Form.TagDataInfo tdi = new Lay3Form.TagDataInfo();
            tdi.m_fname = fname;
            tdi.m_name = XmlUtil.GetInnerText(lNode, "Name", "");
            if (tdi.m_name == "") {
                tdi.m_name = Path.GetFileNameWithoutExtension(fname);
            }
            tdi.m_div = XmlUtil.GetInnerInt(lNode, "Div", 3);

            ListViewItem lvi = new ListViewItem(tdi.m_name);
            // Subitems must follow the column order: owner, date, then div.
            lvi.SubItems.Add(XmlUtil.GetInnerText(lNode, "Owner", ""));
            lvi.SubItems.Add(XmlUtil.GetInnerText(lNode, "Date", ""));
            lvi.SubItems.Add(tdi.m_div.ToString());
            lvi.Tag = tdi;
            listView1.Items.Add(lvi);
            return(lvi);
        }
        public string GetLayoutFileName(string name)
        {
            return(m_dn + "\\" + name + ".xml");
        }
        //新規作成
        public ListViewItem NewLayout()
        {
            string name = "新規レイアウト";
            // Numbering starts at 2: the base name first, then the base name followed by 2, 3 and
            // so on until no file has that name.
            for (int i = 2; File.Exists(GetLayoutFileName(name)); i++) {
                name = "新規レイアウト" + i.ToString();
            }
            XmlDocument cDocument = new XmlDocument();
            cDocument.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Layout/></top>");
            XmlNode lNode = cDocument.SelectSingleNode("/top/Layout");
            XmlUtil.SetInnerText(lNode, "Name", name);
            XmlUtil.SetInnerText(lNode, "Date", m_su.GetDateString(1));
            XmlUtil.SetInnerText(lNode, "Owner", m_login);
            XmlUtil.SetInnerInt(lNode, "Div", 3);
            XmlUtil.SetInnerBool(lNode, "Open", false);
            XmlUtil.SetInnerBool(lNode, "DrawBox", true);
            XmlUtil.SetInnerText(lNode, "Items", "");
            cDocument.Save(GetLayoutFileName(name));
            return(AddListItem(GetLayoutFileName(name)));
        }
        public Lay3Form FindLay3Form(Lay3Form.TagDataInfo tdi)
        {
            foreach (Form f in MdiChildren) {
                Lay3Form l3f = f as Lay3Form;
                // Windows are matched by the same TagDataInfo instance, so each list item has at
                // most one open window.
                if (l3f != null && l3f.m_tdi == tdi) return(l3f);
            }
            return(null);
        }
        //レイアウトを開く
        public Lay3Form OpenLayout(ListViewItem lvi)
        {
            Lay3Form.TagDataInfo tdi = (Lay3Form.TagDataInfo)lvi.Tag;
            Lay3Form l3f = FindLay3Form(tdi);
            if (l3f == null) {
                l3f = new Lay3Form();
                l3f.m_cdn = m_cdn;
                l3f.m_login = m_login;
                l3f.MdiParent = this;
                l3f.SelectedIndexChanged += new Lay3Form.Lay3FormSelectedIndexChanged(Lay3Form_Changed);
                l3f.SelectedKsChanged += new Lay3Form.Lay3FormSelectedKsChanged(Lay3Form_Changed);
                l3f.FormClosed += new FormClosedEventHandler(Lay3Form_Changed);
                l3f.Show();
                l3f.SetLayout(tdi);
                l3f.m_lvi = lvi;
            }
            l3f.Activate();
            UpdateTools();
            return(l3f);
        }
        //削除
        public void DeleteLayout(ListViewItem lvi)
        {
            Lay3Form.TagDataInfo tdi = (Lay3Form.TagDataInfo)lvi.Tag;
            File.Delete(tdi.m_fname);
            listView1.Items.Remove(lvi);
        }
        public Lay3Form GetActiveLay3Form()
        {
            return(ActiveMdiChild as Lay3Form);
        }
        public void UpdateTools()
        {
            Lay3Form l3f = GetActiveLay3Form();
            bool sel = (listView1.SelectedItems.Count == 1);
            toolStripButton2.Enabled = sel;
            toolStripButton3.Enabled = sel;
            toolStripComboBox1.Enabled = (l3f != null);
            toolStripButton4.Enabled = (l3f != null);
            // Arranging needs at least two selected objects.
            toolStripDropDownButton1.Enabled = (l3f != null && l3f.myLayouter1.SelectedItems.Count > 1);
            if (l3f != null) {
                // m_loading stops the programmatic SelectedIndex change from running ChangeLayDiv
                // again in toolStripComboBox1_SelectedIndexChanged.
                m_loading = 1;
                // LayDiv 1..5 maps to combo index 0..4; a value outside that range makes
                // SelectedIndex throw.
                toolStripComboBox1.SelectedIndex = l3f.LayDiv - 1;
                m_loading = 0;
            }
        }
        private void Lay3Form_Changed(object sender, EventArgs e)
        {
            UpdateTools();
        }
        private void MainForm_MdiChildActivate(object sender, EventArgs e)
        {
            foreach (Form f in MdiChildren) {
                Lay3Form l3f = f as Lay3Form;
                // Only the active child keeps its property view open.
                if (l3f != null && l3f != ActiveMdiChild) {
                    l3f.CloseProperty();
                }
            }
            UpdateTools();
        }
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateTools();
        }
        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 1) {
                OpenLayout(listView1.SelectedItems[0]);
            }
        }
        private void listView1_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // Editing is switched off after every edit, so only a layout just made by the new
            // button can be renamed.
            listView1.LabelEdit = false;
            // A null label means the edit was cancelled or left unchanged; empty names are
            // ignored.
            if (e.Label == null || e.Label == "" || e.Item < 0) return;
            Lay3Form.TagDataInfo tdi = (Lay3Form.TagDataInfo)listView1.Items[e.Item].Tag;
            if (e.Label == tdi.m_name) return;
            string fname = GetLayoutFileName(e.Label);
            // A rename is refused while the layout is open, when the target file exists, or when
            // the name has characters not allowed in a file name; CancelEdit puts the old label
            // back.
            if (FindLay3Form(tdi) != null || File.Exists(fname) || e.Label.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || e.Label.IndexOf('\\') >= 0) {
                MessageBox.Show("名前を変更できません。", "確認");
                e.CancelEdit = true;
                return;
            }
            XmlDocument cDocument = new XmlDocument();
            cDocument.Load(tdi.m_fname);
            XmlUtil.SetInnerText(cDocument.SelectSingleNode("/top/Layout"), "Name", e.Label);
            // Name is saved inside the file before the move, so the stored name and the file name
            // stay equal.
            cDocument.Save(tdi.m_fname);
            File.Move(tdi.m_fname, fname);
            // tdi is updated only after the move succeeds, so later opens and deletes use the new
            // path.
            tdi.m_name = e.Label;
            tdi.m_fname = fname;
        }
        private void toolStripButton1_Click(object sender, EventArgs e)
        {
            ListViewItem lvi = NewLayout();
            lvi.Selected = true;
            listView1.LabelEdit = true;
            lvi.BeginEdit();
        }
        private void toolStripButton2_Click(object sender, EventArgs e)
        {
            listView1_DoubleClick(sender, e);
        }
        private void toolStripButton3_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 1) {
                ListViewItem lvi = listView1.SelectedItems[0];
                if (FindLay3Form((Lay3Form.TagDataInfo)lvi.Tag) != null) {
                    MessageBox.Show("レイアウトを閉じてから削除してください。", "確認");
                }
                else if (MessageBox.Show(lvi.Text + " を削除しますか？", "確認", MessageBoxButtons.YesNo) == DialogResult.Yes) {
                    DeleteLayout(lvi);
                }
            }
        }
        private void toolStripButton4_Click(object sender, EventArgs e)
        {
            Lay3Form l3f = GetActiveLay3Form();
            if (l3f != null) {
                l3f.DispProperty();
            }
        }
        private void toolStripComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            Lay3Form l3f = GetActiveLay3Form();
            if (l3f != null && m_loading == 0) {
                // Combo index 0..4 becomes div 1..5.
                l3f.ChangeLayDiv(toolStripComboBox1.SelectedIndex + 1);
            }
        }
        private void ArrangeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Lay3Form l3f = GetActiveLay3Form();
            if (l3f != null) {
                // The menu Tag strings "0" to "3", "10" and "11" are passed on as integers.
                l3f.ArrangeObject(Convert.ToInt32(((ToolStripMenuItem)sender).Tag));
            }
        }
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Column widths and window bounds are stored while the form still exists; the profile
            // is written after it closes.
            Program.m_pfile.SaveListViewColumn(listView1, "MainForm");
            Program.m_pfile.SaveWindowRec(this, "MainForm");
        }
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.m_pfile.SaveProfile();
        }
    }
}
