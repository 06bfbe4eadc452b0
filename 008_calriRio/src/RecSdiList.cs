using System;
using System.Collections;
using System.Windows.Forms;

namespace calriRio
{
    // 受信ＳＤＩメールの一覧。選んだメールの文献を SelectDocs（","区切り）に返す
    public partial class RecSdiList : Form
    {
        public string SelectDocs = "";

        public RecSdiList()
        {
            InitializeComponent();
        }

        private void RecSdiList_Load(object sender, EventArgs e)
        {
            SetList();
        }

        // ログ: Key \t From \t Date \t To \t Cc \t Docs(","区切り) \t Subject
        public void SetList()
        {
            listView1.Items.Clear();
            textBox1.Text = "";
            string[] logs = Program.m_xmlclass.GetRecMailLog(Program.m_form.m_login);
            if (logs == null)
            {
                return;
            }
            // Walks the log from the end, so the last log line is shown at the top of the list.
            for (int i = logs.Length - 1; i >= 0; i--)
            {
                string[] sdi = logs[i].Split('\t');
                // Lines with fewer than 7 tab fields are skipped because sdi[6] is read below.
                if (sdi.Length < 7)
                {
                    continue;
                }
                ListViewItem lvi = new ListViewItem(sdi[2]);
                lvi.SubItems.Add(sdi[1]);
                lvi.SubItems.Add(sdi[6]);
                lvi.SubItems.Add(sdi[5]);
                // The whole field array is kept: sdi[0] is the key for the body and for deletion,
                // and sdi[5] holds the documents.
                lvi.Tag = sdi;
                listView1.Items.Add(lvi);
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                string[] sdi = (string[])listView1.SelectedItems[0].Tag;
                textBox1.Text = Program.m_xmlclass.GetRecMailLogBody(Program.m_form.m_login, sdi[0]);
            }
        }

        // チェックしたメール（なければ選択したメール）
        public ArrayList GetSelectSdis()
        {
            ArrayList sdis = new ArrayList();
            foreach (ListViewItem lvi in listView1.CheckedItems)
            {
                sdis.Add(lvi.Tag);
            }
            // Checked items take precedence. The selected item is used only when nothing is
            // checked.
            if (sdis.Count == 0 && listView1.SelectedItems.Count > 0)
            {
                sdis.Add(listView1.SelectedItems[0].Tag);
            }
            return sdis;
        }

        // 表示
        private void button1_Click(object sender, EventArgs e)
        {
            SelectDocs = "";
            foreach (string[] sdi in GetSelectSdis())
            {
                string docs = sdi[5];
                // Mails without documents add nothing. If none of them has documents, the dialog
                // stays open.
                if (docs == "")
                {
                    continue;
                }
                if (SelectDocs != "")
                {
                    SelectDocs += ",";
                }
                SelectDocs += docs;
            }
            if (SelectDocs == "")
            {
                MessageBox.Show("文献のあるメールを選んでください。");
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        // 削除
        private void button2_Click(object sender, EventArgs e)
        {
            string keys = "";
            foreach (string[] sdi in GetSelectSdis())
            {
                if (keys != "")
                {
                    keys += ",";
                }
                keys += sdi[0];
            }
            // With nothing checked or selected, returns without asking.
            if (keys == "")
            {
                return;
            }
            if (MessageBox.Show("選んだメールを削除しますか？", "受信ＳＤＩメール", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                Program.m_xmlclass.DeleteRecMailLog(Program.m_form.m_login, keys);
                // Reloads the list, which also clears the body text.
                SetList();
            }
        }
    }
}
