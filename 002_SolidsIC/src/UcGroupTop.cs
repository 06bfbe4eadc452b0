using System;
using System.Windows.Forms;

namespace lorveVik
{
    public partial class UcGroupTop : UserControl
    {
        public UcGroupTop()
        {
            InitializeComponent();
        }

        // 組織(group/user)の行を保存して、親ノードの下に表示する
        public static void AddNode(TreeNode pNode, string table, string[] dat)
        {
            // The row is saved first. A negative id means the save failed, and the tree is left
            // unchanged.
            int id = Program.m_xmlclass.SaveData("Organize", table, dat);
            if (id < 0)
            {
                return;
            }
            dat[1] = id.ToString();

            // Expanding loads the new row from the database, so adding it here as well would show
            // it twice.
            if (Program.m_form.IsFirstOpen(pNode))
            {
                // 未展開のノードは展開時にデータベースから読み込む
                pNode.Expand();
            }
            else if (table == "group")
            {
                TreeNode tNode = Program.m_form.MakeNode(pNode, "【" + dat[2] + "】", "UcGroup", true);
                Program.m_form.SetGroupNodeInfo(tNode, dat);
            }
            else
            {
                // User nodes show the name (index 3), as UcGroupUser sets on update.
                TreeNode tNode = Program.m_form.MakeNode(pNode, dat[3], "UcGroupUser", false);
                Program.m_form.SetUserNodeInfo(tNode, dat);
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (textBox1.Text == "")
            {
                return;
            }
            // Top-level groups use "-1" in the parent slot. UcGroup passes its own id there
            // instead.
            string[] dat = new string[] { "", "", textBox1.Text, "-1", "" };
            AddNode(Program.m_form.treeView1.SelectedNode, "group", dat);
            textBox1.Text = "";
        }
    }
}
