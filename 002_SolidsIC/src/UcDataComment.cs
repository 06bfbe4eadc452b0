using System;
using System.Windows.Forms;

namespace lorveVik
{
    public partial class UcDataComment : UserControl
    {
        public UcDataComment()
        {
            InitializeComponent();
        }

        public void SetParam()
        {
            listView1.Items.Clear();
            textBox1.Text = "";
            string[][] dats = Program.m_xmlclass.GetAllDatas("JCode", "comment", null);
            if (dats != null)
            {
                for (int i = 0; i < dats.Length; i++)
                {
                    ListViewItem lvi = listView1.Items.Add(dats[i][2]);
                    lvi.SubItems.Add(dats[i][3]);
                    lvi.SubItems.Add(dats[i][4]);
                    lvi.SubItems.Add(dats[i][5]);
                    lvi.Tag = dats[i];
                }
            }
        }

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                textBox1.Text = ((string[])listView1.SelectedItems[0].Tag)[5];
            }
        }

        // 更新
        private void button1_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                ListViewItem lvi = listView1.SelectedItems[0];
                string[] dat = (string[])lvi.Tag;
                dat[5] = textBox1.Text;
                Program.m_xmlclass.SaveData("JCode", "comment", dat);
                lvi.SubItems[3].Text = dat[5];
            }
        }

        // 削除
        private void button2_Click(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count > 0)
            {
                ListViewItem lvi = listView1.SelectedItems[0];
                string[] dat = (string[])lvi.Tag;
                dat[0] = "Del";
                Program.m_xmlclass.SaveData("JCode", "comment", dat);
                lvi.Remove();
                textBox1.Text = "";
            }
        }
    }
}
