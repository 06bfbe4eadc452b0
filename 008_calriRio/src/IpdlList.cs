using System;
using System.Collections;
using System.Windows.Forms;

namespace calriRio
{
    // Ｉｐｄｌ一覧（検索結果の一覧。文献の表示とダウンロード）
    public partial class IpdlList : Form
    {
        public int m_doccol = 1;         // 文献番号の列

        public IpdlList()
        {
            InitializeComponent();
        }

        private void IpdlList_Load(object sender, EventArgs e)
        {
            int nFontSize = Program.m_util.GetProfileInt("IpdlList", "FontSize", 9);
            listView1.Font = new System.Drawing.Font(listView1.Font.FontFamily, (float)nFontSize);
        }

        // 一覧表（先頭行は見出し）を表示する
        public void SetList(string[][] tdata)
        {
            listView1.BeginUpdate();
            listView1.Items.Clear();
            listView1.Columns.Clear();
            int cnt = 0;
            if (tdata != null && tdata.Length > 0)
            {
                for (int i = 0; i < tdata[0].Length; i++)
                {
                    listView1.Columns.Add(tdata[0][i], (tdata[0][i] == "No.") ? 50 : 150);
                    if (tdata[0][i] == "文献番号")
                    {
                        m_doccol = i;
                    }
                }
                for (int i = 1; i < tdata.Length; i++)
                {
                    ListViewItem lvi = new ListViewItem(tdata[i]);
                    lvi.Tag = (m_doccol < tdata[i].Length) ? tdata[i][m_doccol] : "";
                    listView1.Items.Add(lvi);
                    cnt++;
                }
            }
            listView1.EndUpdate();
            label1.Text = cnt.ToString() + "件";
            textBox1.Text = "";
            comboBox1.Items.Clear();
            pictureBox1.Image = null;
        }

        public IpdlKensaku GetKensaku()
        {
            IpdlKensaku ik = (IpdlKensaku)Program.m_form.GetForm("IpdlKensaku");
            if (ik == null)
            {
                MessageBox.Show("Ｉｐｄｌ検索を開いてください。");
            }
            return ik;
        }

        // 文献表示
        private void button1_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
            {
                return;
            }
            IpdlKensaku ik = GetKensaku();
            if (ik == null)
            {
                return;
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                IPDLClass.DownLoadData dd = ik.GetDocument((string)listView1.SelectedItems[0].Tag);
                IpdlKensaku.SetDocView(dd, textBox1, comboBox1);
                if (comboBox1.Items.Count == 0)
                {
                    pictureBox1.Image = null;
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        // チェックした文献をダウンロード
        private void button2_Click(object sender, EventArgs e)
        {
            ArrayList docs = new ArrayList();
            foreach (ListViewItem lvi in listView1.CheckedItems)
            {
                docs.Add((string)lvi.Tag);
            }
            if (docs.Count == 0)
            {
                MessageBox.Show("ダウンロードする文献をチェックしてください。");
                return;
            }
            IpdlKensaku ik = GetKensaku();
            if (ik != null)
            {
                ik.DownLoadDocs(docs);
            }
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            IpdlKensaku.SetImageView(comboBox1, pictureBox1);
        }
    }
}
