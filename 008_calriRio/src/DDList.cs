using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using quaneTro;

namespace calriRio
{
    // ダウンロード文献一覧
    public partial class DDList : Form
    {
        public DDList()
        {
            InitializeComponent();
        }

        private void DDList_Load(object sender, EventArgs e)
        {
            // 前回位置を復元
            Program.m_util.OpenWindowRec(this, "DDList");
            Program.m_util.OpenListViewColumn(listView1, "DDList");

            int nFontSize = Program.m_util.GetProfileInt("DownLoad", "FontSize", 9);
            listView1.Font = new System.Drawing.Font(listView1.Font.FontFamily, (float)nFontSize);

            // The stored index must be 0 to 2, or setting SelectedIndex throws. The change event
            // fires here before SetList fills the list, so no document is shown yet.
            comboBox1.SelectedIndex = Program.m_util.GetProfileInt("DownLoad", "DispType", 0);

            SetList();
        }

        private void DDList_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "DDList");
            Program.m_util.SaveListViewColumn(listView1, "DDList");
        }

        // フォルダ名から文献番号を作成（再表・米抄の番号は"/"を"-"にして保存している）
        public static string GetDocNumberByDir(string dname)
        {
            // Only these two prefixes are converted, and every "-" in such a name becomes "/".
            if (dname.StartsWith("再表") || dname.StartsWith("米抄"))
            {
                return dname.Replace("-", "/");
            }
            return dname;
        }

        // 発明の名称を取得
        public static string GetTitle(string text)
        {
            DlClass dlc = new DlClass();
            int pos = text.IndexOf("【発明の名称】");
            if (pos < 0)
            {
                pos = text.IndexOf("【考案の名称】");
            }
            if (pos < 0)
            {
                return "";
            }
            // 7 is the length of both markers, so the title starts right after "】".
            string ss = text.Substring(pos + 7);
            // The title ends at the first "<BR/>". Without one it runs to the end of the text.
            int epos = ss.IndexOf("<BR/>");
            if (epos > -1)
            {
                ss = ss.Substring(0, epos);
            }
            return dlc.TrimTag(ss).Trim();
        }

        // ダウンロード文献を一覧に表示
        public void SetList()
        {
            listView1.Items.Clear();

            string sdn = DlClass.GetSaveDn() + "\\SaveDData";
            // Without a SaveDData folder the list stays empty.
            if (!Directory.Exists(sdn))
            {
                return;
            }
            DlClass dlc = new DlClass();
            string[] dirs = Directory.GetDirectories(sdn);
            Array.Sort(dirs);
            listView1.BeginUpdate();
            for (int i = 0; i < dirs.Length; i++)
            {
                DirectoryInfo di = new DirectoryInfo(dirs[i]);
                string fname = di.FullName + "\\document.xml";
                // Only folders holding document.xml are listed.
                if (!File.Exists(fname))
                {
                    continue;
                }
                string docno = GetDocNumberByDir(di.Name);
                ListViewItem lvi = new ListViewItem(docno);
                lvi.SubItems.Add(GetTitle(dlc.GetSaveText(docno)));
                // The date shown is document.xml's last write time.
                lvi.SubItems.Add(File.GetLastWriteTime(fname).ToString("yyyy/MM/dd HH:mm"));
                // Tag holds the number with "/" restored, and GetSelectDocNumber reads it from
                // here.
                lvi.Tag = docno;
                listView1.Items.Add(lvi);
            }
            listView1.EndUpdate();
        }

        // 選択されている文献番号
        public string GetSelectDocNumber()
        {
            if (listView1.SelectedItems.Count > 0)
            {
                return (string)listView1.SelectedItems[0].Tag;
            }
            return "";
        }

        // 表示ウインドウを取得する（開いていなければ開き、位置の記録がなければ整列する）
        private Form OpenViewer(string name)
        {
            // Reuses an already open window. A newly opened one triggers window arrangement only
            // when no position is stored under its name. Any name other than the three listed
            // opens DDImage.
            Form f = Program.m_form.GetForm(name);
            if (f == null)
            {
                if (name == "DDText")
                    Program.m_form.OpenDDText();
                else if (name == "SLayoutForm")
                    Program.m_form.OpenSLayout();
                else if (name == "KLayout")
                    Program.m_form.OpenKLayout();
                else
                    Program.m_form.OpenDDImage();
                f = Program.m_form.GetForm(name);
                if (Program.m_util.GetProfileString("WindowRec", name, "") == "")
                {
                    Program.m_form.SetSeikiWindowRec();
                }
            }
            return f;
        }

        // 選択された文献を表示ウインドウ（表示の種類のウインドウと図面）に表示する
        public void DispDocument()
        {
            string docno = GetSelectDocNumber();
            if (docno == "")
            {
                return;
            }
            // Indexes 0, 1 and 2 match the combo entries テキスト, 抄録 and 簡易抄録. The image viewer is
            // updated every time.
            if (comboBox1.SelectedIndex == 0)
                ((DDText)OpenViewer("DDText")).SetLayout(docno);
            else if (comboBox1.SelectedIndex == 1)
                ((SLayoutForm)OpenViewer("SLayoutForm")).SetLayout(docno);
            else if (comboBox1.SelectedIndex == 2)
                ((KLayout)OpenViewer("KLayout")).SetLayout(docno);
            ((DDImage)OpenViewer("DDImage")).SetLayout(docno);

            SetDDJCode(docno);
            // Returns focus to the list after the viewers are opened or refreshed.
            this.Activate();
        }

        // 自社コード画面が開いていれば文献を表示
        private void SetDDJCode(string docno)
        {
            // Updated only if already open; this method never opens it.
            DDJCode dj = (DDJCode)Program.m_form.GetForm("DDJCode");
            if (dj != null)
            {
                dj.SetLayout(docno);
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Also fires when the selection clears. GetSelectDocNumber then returns "" and nothing
            // is shown.
            DispDocument();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skipped unless the form manager exists and this form is an MDI child.
            if (Program.m_form == null || this.MdiParent == null)
            {
                return;
            }
            DispDocument();
        }

        // 印刷
        private void button1_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                Program.m_form.OpenPrintingForm(listView1);
            }
        }

        // 出力
        private void button2_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                Program.m_form.OpenOutPdfForm(listView1);
            }
        }

        // 自社コード
        private void button3_Click(object sender, EventArgs e)
        {
            string docno = GetSelectDocNumber();
            if (docno == "")
            {
                return;
            }
            // SetDDJCode finds the window through GetForm, so OpenDDJCode must register it first
            // or nothing is shown.
            Program.m_form.OpenDDJCode();
            SetDDJCode(docno);
        }

        // 更新
        private void button4_Click(object sender, EventArgs e)
        {
            SetList();
        }
    }
}
