using System;
using System.Windows.Forms;

namespace velviLix
{
    public partial class Lay3SelCopy : Form
    {
        public Lay3SelCopy()
        {
            InitializeComponent();
        }
        //コピー元：抄録共通とレイアウトのある公報種別
        public void SetKsTree(TreeView tv)
        {
            // Top-level nodes are always copied. Children are copied only when their font is bold.
            // Tags are shared with the source tree, not duplicated.
            treeView1.Nodes.Clear();
            for (int i = 0; i < tv.Nodes.Count; i++) {
                TreeNode tn = new TreeNode(tv.Nodes[i].Text);
                tn.Tag = tv.Nodes[i].Tag;
                for (int j = 0; j < tv.Nodes[i].Nodes.Count; j++) {
                    TreeNode ctn = tv.Nodes[i].Nodes[j];
                    if (ctn.NodeFont != null && ctn.NodeFont.Bold) {
                        TreeNode ntn = new TreeNode(ctn.Text);
                        ntn.Tag = ctn.Tag;
                        tn.Nodes.Add(ntn);
                    }
                }
                treeView1.Nodes.Add(tn);
            }
            treeView1.ExpandAll();
            // The first top-level node starts selected when any exist.
            if (treeView1.Nodes.Count > 0) {
                treeView1.SelectedNode = treeView1.Nodes[0];
            }
        }
        //Mono では閉じてハンドルが破棄された TreeView の SelectedNode が最初の選択に戻るので、
        //ハンドルを先に破棄して選択を残す
        private void Lay3SelCopy_FormClosed(object sender, FormClosedEventArgs e)
        {
            TreeNode tn = treeView1.SelectedNode;
            treeView1.Dispose();
            treeView1.SelectedNode = tn;
        }
        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // OK stays disabled while no node is selected.
            button1.Enabled = (treeView1.SelectedNode != null);
        }
    }
}
