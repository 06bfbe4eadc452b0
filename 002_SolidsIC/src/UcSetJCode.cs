using System;
using System.Windows.Forms;

namespace lorveVik
{
    public partial class UcSetJCode : UserControl
    {
        public UcSetJCode()
        {
            InitializeComponent();
        }

        public void SetParam()
        {
            listView1.Items.Clear();
            string[][] paths = Program.m_xmlclass.GetJCodePaths();
            if (paths != null)
            {
                // Listing starts at index 2, so the first two entries of paths are never shown or
                // edited here.
                for (int n = 2; n < paths.Length; n++)
                {
                    ListViewItem lvi = listView1.Items.Add(paths[n][0]);
                    lvi.SubItems.Add(paths[n][1]);
                }
            }
            textBox1.Text = "";
            textBox2.Text = "";
            // Saving stays disabled until an add or change is made.
            button1.Enabled = false;
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                textBox1.Text = listView1.SelectedItems[0].Text;
                textBox2.Text = listView1.SelectedItems[0].SubItems[1].Text;
            }
        }

        // 追加・変更(保存するまでデータベースは変えない)
        private void button2_Click(object sender, EventArgs e)
        {
            if (textBox1.Text == "" || textBox2.Text == "")
            {
                return;
            }
            ListViewItem lvi = null;
            // Codes are matched exactly. An existing code gets its name replaced instead of a
            // second row.
            for (int n = 0; n < listView1.Items.Count; n++)
            {
                if (listView1.Items[n].Text == textBox1.Text)
                {
                    lvi = listView1.Items[n];
                }
            }
            if (lvi == null)
            {
                lvi = listView1.Items.Add(textBox1.Text);
                lvi.SubItems.Add(textBox2.Text);
            }
            else
            {
                lvi.SubItems[1].Text = textBox2.Text;
            }
            // Only the list changes here. The database is written when Save is pressed.
            button1.Enabled = true;
        }

        // 保存
        private void button1_Click(object sender, EventArgs e)
        {
            string[] dbdat = new string[listView1.Items.Count];
            for (int n = 0; n < dbdat.Length; n++)
            {
                // Each row becomes code, name and "true", joined by tabs; for example, code A1 and
                // name X give "A1\tX\ttrue". The whole list replaces the table.
                dbdat[n] = listView1.Items[n].Text + "\t" + listView1.Items[n].SubItems[1].Text + "\ttrue";
            }
            Program.m_xmlclass.UpdateTable("JCode", "keys", dbdat);
            SetParam();
        }

        // キャンセル
        private void button3_Click(object sender, EventArgs e)
        {
            // Reloading from the database discards every unsaved add or change.
            SetParam();
        }
    }
}
