using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using quaneTro;

namespace calriRio
{
    // ＩＰＤＬ検索（テキスト検索・番号検索・ダウンロード）
    public partial class IpdlKensaku : Form
    {
        // 検索の１行（検索項目・キーワード・AND/OR）
        public class KenLine
        {
            public ComboBox key;
            public TextBox value;
            public ComboBox orand;
        }

        /// <summary>
        /// Index i matches item i of comboBox1 and checkbox i+1, so the three lists must keep the
        /// same order and length.
        /// </summary>
        public static string[] m_ks = { "A", "B", "W", "C", "D", "X", "Y", "Z" };
        public ArrayList m_lines = new ArrayList();
        public string[][] m_keys = null;     // 検索項目 [値, 名前]
        public int m_pagelines = 0;          // 検索ページにはじめからある行数

        public IpdlKensaku()
        {
            InitializeComponent();
        }

        private void IpdlKensaku_Load(object sender, EventArgs e)
        {
            IPDLClass ic = Program.m_ipdlclass;
            m_keys = ic.GetKeyList();
            if (m_keys == null)
            {
                // An empty table keeps AddLine, GetKeyValue and GetBangoKey working when no keys
                // are returned.
                m_keys = new string[0][];
            }
            ArrayList akn = ic.GetKeyInputName(0);
            m_pagelines = akn.Count;
            foreach (IPDLClass.KeyInputName kin in akn)
            {
                AddLine(kin.Key, kin.Value, kin.OrAnd);
            }
            // Guarantees a valid index into m_ks for the number search.
            comboBox1.SelectedIndex = 0;
        }

        // 検索行を追加
        public KenLine AddLine(string key, string value, string orand)
        {
            KenLine kl = new KenLine();
            // AutoScrollPosition.Y is zero or negative, so rows stay placed in content coordinates
            // when the panel is scrolled. For example, a third row (Count 2) with the panel
            // scrolled down 30 gets y = 4 + 52 - 30 = 26.
            int y = 4 + m_lines.Count * 26 + panel1.AutoScrollPosition.Y;
            kl.key = new ComboBox();
            kl.key.DropDownStyle = ComboBoxStyle.DropDownList;
            kl.key.SetBounds(4, y, 150, 20);
            for (int i = 0; i < m_keys.Length; i++)
            {
                kl.key.Items.Add(m_keys[i][1]);
                // Matches either the value or the display name. If several items match, the last
                // one wins.
                if (m_keys[i][1] == key || m_keys[i][0] == key)
                {
                    kl.key.SelectedIndex = i;
                }
            }
            // With no match, the first item is used. With no keys at all, nothing is selected and
            // GetKeyValue returns "".
            if (kl.key.SelectedIndex < 0 && kl.key.Items.Count > 0)
            {
                kl.key.SelectedIndex = 0;
            }
            kl.key.SelectedIndexChanged += new EventHandler(key_SelectedIndexChanged);
            kl.value = new TextBox();
            kl.value.SetBounds(160, y, 290, 19);
            kl.value.Text = value;
            kl.value.Enter += new EventHandler(value_Enter);
            // Both controls point back to their row so the shared event handlers can find it.
            kl.value.Tag = kl;
            kl.key.Tag = kl;
            kl.orand = new ComboBox();
            kl.orand.DropDownStyle = ComboBoxStyle.DropDownList;
            kl.orand.Items.AddRange(new object[] { "AND", "OR" });
            kl.orand.SetBounds(456, y, 70, 20);
            // A missing or unparsable value leaves oa at 0. Only 1 selects OR; anything else gives
            // AND.
            int oa = 0;
            try
            {
                oa = Convert.ToInt32(orand);
            }
            catch
            {
            }
            kl.orand.SelectedIndex = (oa == 1) ? 1 : 0;
            panel1.Controls.Add(kl.key);
            panel1.Controls.Add(kl.value);
            panel1.Controls.Add(kl.orand);
            m_lines.Add(kl);
            SetKeyHelp(kl);
            return kl;
        }

        // 検索項目の値
        public string GetKeyValue(KenLine kl)
        {
            if (kl.key.SelectedIndex < 0)
            {
                return "";
            }
            return m_keys[kl.key.SelectedIndex][0];
        }

        // 検索項目の説明と入力モード
        public void SetKeyHelp(KenLine kl)
        {
            string keyno = GetKeyValue(kl);
            string helpid = "";
            label2.Text = Program.m_ipdlclass.GetKeyHelp(keyno, ref helpid);
            int ime = Program.m_ipdlclass.GetImeMode(keyno);
            // A negative value leaves the current IME mode unchanged.
            if (ime >= 0)
            {
                kl.value.ImeMode = (ImeMode)ime;
            }
        }

        void key_SelectedIndexChanged(object sender, EventArgs e)
        {
            SetKeyHelp((KenLine)((Control)sender).Tag);
        }

        void value_Enter(object sender, EventArgs e)
        {
            SetKeyHelp((KenLine)((Control)sender).Tag);
        }

        // 検索
        private void button1_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                GoKensaku();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        public string[][] GoKensaku()
        {
            IPDLClass ic = Program.m_ipdlclass;
            // Moves to the search page and clears its rows before the document types and rows are
            // set.
            ic.MoveKensaku();
            ic.ClearKenLine();
            ic.SetKs(checkBox1.Checked, checkBox2.Checked, checkBox3.Checked, checkBox4.Checked,
                checkBox5.Checked, checkBox6.Checked, checkBox7.Checked, checkBox8.Checked);
            int no = 0;
            foreach (KenLine kl in m_lines)
            {
                if (kl.value.Text.Trim() == "")
                {
                    continue;
                }
                no++;
                // Rows are numbered only among non-blank lines, and the page starts with
                // m_pagelines rows. Extra rows must be added before they are set: with m_pagelines
                // 3, the fourth non-blank line calls AddKenLine first.
                if (no > m_pagelines)
                {
                    ic.AddKenLine();
                }
                string[] Params = new string[4];
                Params[0] = "no\t" + no.ToString();
                Params[1] = "key\t" + GetKeyValue(kl);
                Params[2] = "value\t" + kl.value.Text.Trim();
                Params[3] = "orand\t" + kl.orand.Text;
                ic.SetKenLine(Params);
            }
            if (no == 0)
            {
                MessageBox.Show("検索キーワードを入力してください。");
                return null;
            }
            label1.Text = ic.GoKensaku();
            // label1 is updated even when an error message follows.
            if (ic.GoErrorMsg != "")
            {
                MessageBox.Show(ic.GoErrorMsg);
                return null;
            }
            string[][] tdata = ic.GetListTable();
            OpenIpdlList<IpdlList>(tdata);
            return tdata;
        }

        // 行追加
        private void button2_Click(object sender, EventArgs e)
        {
            AddLine("", "", "0");
        }

        // クリア
        private void button3_Click(object sender, EventArgs e)
        {
            Program.m_ipdlclass.ReSetKensaku();
            Program.m_ipdlclass.CurrentPage = "Kensaku";
            foreach (KenLine kl in m_lines)
            {
                kl.value.Text = "";
            }
            label1.Text = "";
        }

        // 番号検索
        private void button4_Click(object sender, EventArgs e)
        {
            if (textBox1.Text.Trim() == "")
            {
                return;
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                GoBangoKensaku(m_ks[comboBox1.SelectedIndex], textBox1.Text.Trim());
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        // 文献番号の検索項目
        public string GetBangoKey()
        {
            for (int i = 0; i < m_keys.Length; i++)
            {
                if (m_keys[i][1] == "文献番号")
                {
                    return m_keys[i][0];
                }
            }
            // Returns "" when no key is named 文献番号.
            return "";
        }

        public string[][] GoBangoKensaku(string ks, string number)
        {
            IPDLClass ic = Program.m_ipdlclass;
            ic.MoveKensaku();
            if (ic.GoBangoList(ks, GetBangoKey(), number) == false)
            {
                return null;
            }
            string[][] tdata = ic.GetListTable();
            OpenIpdlList<IpdlList>(tdata);
            return tdata;
        }

        // 一覧（T: IpdlList か IpdlSubList、フォーム名はクラス名）を開いて（なければ作って）、tdata を表示する
        public void OpenIpdlList<T>(string[][] tdata) where T : IpdlList, new()
        {
            // The form is looked up by class name, so the list form must be registered under its
            // class name.
            T il = (T)Program.m_form.GetForm(typeof(T).Name);
            if (il == null)
            {
                il = new T();
                il.MdiParent = this.MdiParent;
                il.Show();
            }
            il.SetList(tdata);
            il.Activate();
        }

        // 文献番号の文献キー（dk）と、その種別の検索キー・番号。文献キーがなければ null
        private string[] GetKeyNo(string docno, out string[] dk)
        {
            dk = XmlUtil.GetDocKey(Program.m_form.m_pr, docno);
            if (dk == null)
            {
                return null;
            }
            // Splits into the search key and the number. DispSdiData uses only entries with
            // exactly two parts.
            return XmlUtil.GetKeyNoByKs(dk[0]).Split(',');
        }

        // 受信ＳＤＩの文献を番号照会して、サブ一覧に表示する
        public void DispSdiData(string docs)
        {
            IPDLClass ic = Program.m_ipdlclass;
            ArrayList ar = new ArrayList();
            // Accepts comma or tab separators. Entries that have no document key are skipped.
            foreach (string docno in docs.Split(new char[] { ',', '\t' }))
            {
                string[] dk;
                string[] kn = GetKeyNo(docno.Trim(), out dk);
                if (kn == null)
                {
                    continue;
                }
                if (kn.Length == 2)
                {
                    // Each entry has the form key@number@dk[2].
                    ar.Add(kn[0] + "@" + kn[1] + "@" + dk[2]);
                }
            }
            if (ar.Count == 0)
            {
                return;
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                ic.OpenBangoKensaku();
                ic.MoveInq();
                OpenIpdlList<IpdlSubList>(ic.GoInq(ar));
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        // 文献をIEに表示して、その内容を取得する（IEの一覧にない文献は番号検索で一覧に出す）
        public IPDLClass.DownLoadData GetDocument(string docno)
        {
            IPDLClass ic = Program.m_ipdlclass;
            // A number search runs only when the current list lacks the document. The list is
            // checked again afterwards, because DispDocWait needs the row to be shown.
            if (FindRow(ic.GetListTable(), docno) == false)
            {
                string[] dk;
                string[] kn = GetKeyNo(docno, out dk);
                if (kn == null)
                {
                    return null;
                }
                ic.MoveKensaku();
                if (ic.GoBangoList(kn[0], GetBangoKey(), docno) == false)
                {
                    return null;
                }
                if (FindRow(ic.GetListTable(), docno) == false)
                {
                    return null;
                }
            }
            if (ic.DispDocWait(docno, "0", "0", docno, "0") == false)
            {
                return null;
            }
            return ic.DownLoad();
        }

        // 文献をダウンロードする。登録情報で許されない文献はダウンロードしない
        public bool DownLoadDoc(string docno)
        {
            // Checked before any page access, so a document the registration info does not allow
            // never starts a download.
            if (Program.m_form.CheckAppInfo(docno) == false)
            {
                return false;
            }
            IPDLClass.DownLoadData dd = GetDocument(docno);
            if (dd == null || dd.xml == "")
            {
                return false;
            }
            string dn = DlClass.GetSaveDir(docno);
            Directory.CreateDirectory(dn);
            // These same Shift-JIS bytes are written to the file and passed to TohIpdlData, so the
            // two always match.
            byte[] rb = System.Text.Encoding.GetEncoding("SHIFT-JIS").GetBytes(dd.xml);
            File.WriteAllBytes(dn + "\\document.xml", rb);
            foreach (IPDLClass.DownLoadImageData id in dd.imgs)
            {
                File.WriteAllBytes(dn + "\\" + id.id + ".gif", id.img);
            }
            Program.m_xmlclass.TohIpdlData(docno, "document.xml", rb);
            return true;
        }

        // 選ばれた文献をダウンロードして、ダウンロード一覧を更新する
        public void DownLoadDocs(ArrayList docs)
        {
            int cnt = 0;
            string ng = "";
            Cursor = Cursors.WaitCursor;
            try
            {
                foreach (string docno in docs)
                {
                    if (DownLoadDoc(docno))
                    {
                        cnt++;
                    }
                    else
                    {
                        ng += "\r\n" + docno;
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // An open download list is refreshed even when nothing succeeded. A new one is opened
            // only if at least one document was saved.
            DDList dl = (DDList)Program.m_form.GetForm("DDList");
            if (dl != null)
            {
                dl.SetList();
            }
            else if (cnt > 0)
            {
                Program.m_form.OpenDlList();
            }
            if (ng != "")
            {
                MessageBox.Show(cnt.ToString() + "件ダウンロードしました。\r\n次の文献はダウンロードできませんでした（登録情報を確認してください）。" + ng);
            }
        }

        // 表（先頭行は見出し）に文献番号があるか
        public static bool FindRow(string[][] tdata, string docno)
        {
            if (tdata != null)
            {
                // Starts at 1 to skip the heading row. A match in any column counts.
                for (int i = 1; i < tdata.Length; i++)
                {
                    if (Array.IndexOf(tdata[i], docno) > -1)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        // 文献の内容を表示する（テキストと図面）
        public static void SetDocView(IPDLClass.DownLoadData dd, TextBox tb, ComboBox cb)
        {
            tb.Text = "";
            cb.Items.Clear();
            cb.Tag = null;
            if (dd == null)
            {
                return;
            }
            DlClass dlc = new DlClass();
            // Line breaks are inserted before tags are trimmed, so the breaks marked by BR and SDO
            // tags survive in the text.
            tb.Text = XmlUtil.XmlToText(dlc.TrimTag(dd.xml.Replace("<BR/>", "\r\n").Replace("</SDO>", "\r\n")));
            // Tag holds the image list in the same order as Items, and SetImageView indexes it by
            // SelectedIndex.
            cb.Tag = dd.imgs;
            foreach (IPDLClass.DownLoadImageData id in dd.imgs)
            {
                cb.Items.Add(id.id);
            }
            if (cb.Items.Count > 0)
            {
                cb.SelectedIndex = 0;
            }
        }

        public static void SetImageView(ComboBox cb, PictureBox pb)
        {
            if (cb.SelectedIndex < 0)
            {
                pb.Image = null;
                return;
            }
            IPDLClass.DownLoadImageData id = (IPDLClass.DownLoadImageData)((ArrayList)cb.Tag)[cb.SelectedIndex];
            // The stream is left open because Image.FromStream needs it for the image's lifetime.
            pb.Image = Image.FromStream(new MemoryStream(id.img));
        }
    }
}
