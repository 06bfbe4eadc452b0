using System;
using System.Windows.Forms;

namespace lorveVik
{
    public partial class UcGroup : UserControl
    {
        /// <summary>
        /// Every item in a combo box passed to SelectLevel or GetLevel must be a
        /// Form1.UserLevelInfo, or the cast throws.
        /// </summary>
        public UcGroup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// This holds the caller's own array, so the buttons edit that array in place. Index 1 is
        /// the row id and index 0 becomes "Del" on delete.
        /// </summary>
        private string[] m_dat;

        public static void SelectLevel(ComboBox cb, string lvl)
        {
            // If no level matches, the current selection stays. If several match, the last one
            // wins.
            for (int n = 0; n < cb.Items.Count; n++)
            {
                if (((Form1.UserLevelInfo)cb.Items[n]).Level.ToString() == lvl)
                {
                    cb.SelectedIndex = n;
                }
            }
        }

        public static string GetLevel(ComboBox cb)
        {
            if (cb.SelectedItem == null)
            {
                // An empty string means no level is selected, and it is saved as such.
                return "";
            }
            return ((Form1.UserLevelInfo)cb.SelectedItem).Level.ToString();
        }

        public void SetData(string[] dat)
        {
            m_dat = dat;
            textBox1.Text = dat[2];
            SelectLevel(comboBox2, dat[4]);
        }

        // 更新
        private void button1_Click(object sender, EventArgs e)
        {
            m_dat[2] = textBox1.Text;
            m_dat[4] = GetLevel(comboBox2);
            Program.m_xmlclass.SaveData("Organize", "group", m_dat);
            // The 【】 wrapping must match the group label that UcGroupTop.AddNode creates.
            Program.m_form.treeView1.SelectedNode.Text = "【" + m_dat[2] + "】";
        }

        // 削除
        private void button2_Click(object sender, EventArgs e)
        {
            m_dat[0] = "Del";
            Program.m_xmlclass.SaveData("Organize", "group", m_dat);
            Program.m_form.treeView1.SelectedNode.Remove();
        }

        // 下位グループ追加
        private void button3_Click(object sender, EventArgs e)
        {
            if (textBox2.Text == "")
            {
                return;
            }
            // Index 3 is the parent, here this group's id. AddNode fills index 1 with the new id.
            string[] dat = new string[] { "", "", textBox2.Text, m_dat[1], GetLevel(comboBox2) };
            UcGroupTop.AddNode(Program.m_form.treeView1.SelectedNode, "group", dat);
            textBox2.Text = "";
        }

        // ユーザ追加
        private void button4_Click(object sender, EventArgs e)
        {
            if (textBox3.Text == "")
            {
                return;
            }
            // The password is encrypted with the login as the second argument. UcGroupUser does
            // the same on update, so both must stay paired.
            string[] dat = new string[] { "", "", textBox3.Text, textBox4.Text
                , UcGroupUser.EncryptPasswd(textBox5.Text, textBox3.Text), GetLevel(comboBox2), "", "", "", m_dat[1] };
            UcGroupTop.AddNode(Program.m_form.treeView1.SelectedNode, "user", dat);
            textBox3.Text = "";
            textBox4.Text = "";
            textBox5.Text = "";
        }
    }
}
