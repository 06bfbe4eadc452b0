/*
 * Builds the main administration window, where a tree on the left chooses which of several docked
 * panels is shown on the right. The tree's organisation branch holds groups and users that are
 * loaded from Program.m_xmlclass on demand and can be rearranged by drag and drop. The constructor
 * reads /m, /l and /p switches; Load then either logs in with them and fills the tree, or starts a
 * timer whose tick opens a login dialog. Each node's Tag holds a TreeNodeInfo whose PanelName
 * equals the Name of one panel control, and selecting, expanding and dropping all branch on that
 * name. Moving a node rewrites a parent-id column in its string-array row and saves the row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using quaneTro;

namespace lorveVik
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Every panel is docked into Panel2 hidden, so DispPanel only has to toggle Visible; the
        /// panel objects already exist because field initialisers run before this body.
        /// </summary>
        public Form1(string[] argc)
        {
            InitializeComponent();

            // These Name values must match the PanelName strings given to MakeNode, since
            // DispPanel finds the panel to show by comparing Name.
            Uc_GroupTop.Name = "UcGroupTop";
            Uc_GroupTop.Visible = false;
            Uc_GroupTop.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(Uc_GroupTop);


            Uc_Group.Name = "UcGroup";
            Uc_Group.Visible = false;
            Uc_Group.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(Uc_Group);

            Uc_GroupUser.Name = "UcGroupUser";
            Uc_GroupUser.Visible = false;
            Uc_GroupUser.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(Uc_GroupUser);

            Uc_SetJCode.Name = "UcSetJCode";
            Uc_SetJCode.Visible = false;
            Uc_SetJCode.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(Uc_SetJCode);

            Uc_DataJCode.Name = "UcDataJCode";
            Uc_DataJCode.Visible = false;
            Uc_DataJCode.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(Uc_DataJCode);

            Uc_DataComment.Name = "UcDataComment";
            Uc_DataComment.Visible = false;
            Uc_DataComment.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(Uc_DataComment);

            Uc_AppInfo.Name = "UcAppInfo";
            Uc_AppInfo.Visible = false;
            Uc_AppInfo.Dock = DockStyle.Fill;
            this.splitContainer1.Panel2.Controls.Add(Uc_AppInfo);

            // Each switch is a prefix followed by its value with no separator: "/mlocal" sets
            // m_local, "/ladmin" gives m_login "admin", and "/pxyz" gives m_passwd "xyz". Any
            // other "/m" value and any unknown argument are ignored.
            if (argc != null)
            {
                for (int n = 0; n < argc.Length; n++)
                {
                    if (argc[n].StartsWith("/m"))
                    {
                        if (argc[n].Substring(2) == "local")
                        {
                            m_local = true;
                        }
                    }
                    else if (argc[n].StartsWith("/l"))
                    {
                        m_login = argc[n].Substring(2);
                    }
                    else if (argc[n].StartsWith("/p"))
                    {
                        m_passwd = argc[n].Substring(2);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a node whose Tag is a new TreeNodeInfo naming its panel, and attaches it under
        /// pNode, or at the tree root when pNode is null.
        /// </summary>
        public TreeNode MakeNode(TreeNode pNode, string title,string pname,bool havechild)
        {
            TreeNode n = new TreeNode(title);
            TreeNodeInfo tinfo = new TreeNodeInfo();

            tinfo.PanelName = pname;
            n.Tag = tinfo;

            if (pNode == null) treeView1.Nodes.Add(n);
            else pNode.Nodes.Add(n);

            TreeNode c = new TreeNode();
            // The placeholder child has a null Tag; IsFirstOpen recognises exactly that state, so
            // BeforeExpand knows the real children have not been loaded yet. Without it the node
            // would show no expand button.
            if (havechild)  n.Nodes.Add(c);
            return n;
        }

        /// <summary>
        /// One permission choice for a ComboBox item: Level is the numeric value and Title the text
        /// shown.
        /// </summary>
        public class UserLevelInfo
        {
            public int Level = -1;
            public string Title = "";
            public UserLevelInfo(int lvl, string title)
            {
                Level = lvl;
                Title = title;
            }
            /// <summary>
            /// ComboBox displays items through ToString, so returning Title makes the list show the
            /// names rather than the type name.
            /// </summary>
            public override string ToString()
            {
                return Title;
            }
        }

        /// <summary>
        /// Appends seven levels (0, 1, 2, 3, 8, 9 and 10) without clearing the box first, so
        /// calling it twice on one box lists each level twice.
        /// </summary>
        public void SetUserLevelInfo(ComboBox cb)
        {
            cb.Items.Add( new UserLevelInfo( 0, "DB参照権"));
            cb.Items.Add( new UserLevelInfo( 1, "コメント・しおり更新権"));
            cb.Items.Add( new UserLevelInfo( 2, "自社コード更新権"));
            cb.Items.Add( new UserLevelInfo( 3, "メール送信権"));
            cb.Items.Add( new UserLevelInfo( 8, "組織登録権"));
            cb.Items.Add( new UserLevelInfo( 9, "DB登録権"));
            cb.Items.Add( new UserLevelInfo( 10, "全権限"));
        }

        public void SetGroup()
        {
            SetUserLevelInfo(Uc_GroupUser.comboBox1);
            SetUserLevelInfo(Uc_Group.comboBox2);
            // Index 3 is the fourth item added above, which is level 3.
            Uc_Group.comboBox2.SelectedIndex = 3;

            // Top-level groups are fetched with "-1" as the gid value, the same value
            // ChangeUserGroup writes into a group's column 3 when it is dropped on the top node.
            string[][] trees = Program.m_xmlclass.GetDatas("Organize", "group", null,"gid","-1",0);
            if (trees != null)
            {
                for (int n = 0; n < trees.Length; n++)
                {
                    if (trees[n] != null)
                    {
                        // Column 2 of a group row is its display name, shown inside 【】 brackets;
                        // column 1 is its id, read in SetGroupNodeInfo.
                        string name = "【" + trees[n][2] + "】";
                        TreeNode tNode = MakeNode(this.m_gtopNode, name, "UcGroup",true);

                        SetGroupNodeInfo(tNode, trees[n]);
                    }
                }
            }
        }
        /// <summary>
        /// Kept so SetGroup can hang the top-level groups under the organisation root node after
        /// SetTreeMenu creates it.
        /// </summary>
        private TreeNode m_gtopNode;
        private TreeNode m_jcodeNode;
        private TreeNode m_setjcodeNode;
        private TreeNode m_datajcodeNode;
        private TreeNode m_commentNode;
        private TreeNode m_datacommentNode;

        /// <summary>
        /// Creates the fixed menu nodes, then the top-level groups under the organisation node. The
        /// "UcJCode" and "UcComment" nodes match no panel Name, so selecting them hides every
        /// panel.
        /// </summary>
        public void SetTreeMenu()
        {
            m_gtopNode = MakeNode(null, "組織", "UcGroupTop",false);

            m_jcodeNode = MakeNode(null, "自社コード", "UcJCode", false);
            m_setjcodeNode = MakeNode(m_jcodeNode, "設定", "UcSetJCode", false);
            m_datajcodeNode = MakeNode(m_jcodeNode, "自社コード入出力", "UcDataJCode", false);
            
            
            m_commentNode = MakeNode(null, "コメント", "UcComment", false);
            m_datacommentNode = MakeNode(m_commentNode, "コメント編集", "UcDataComment", false);

            MakeNode(null, "バージョン・登録情報", "UcAppInfo", false);

            SetGroup();
        }

        /// <summary>
        /// Opens the server connection, then logs in with the switches from the command line; each
        /// failure shows a message and returns false before going further.
        /// </summary>
        public bool LoginFunc()
        {
            string server = "WPT01";
            if (!Program.m_xmlclass.OpenXmlServer("localhost", "29345", m_local, server))
            {
                MessageBox.Show("社内サーバのオープンに失敗しました。");
                return false;
            }

            if (!Program.m_xmlclass.LoginXmlDb(m_login, m_passwd))
            {
                MessageBox.Show("ログインパスワードの誤りです。");
                return false;
            }

            return true;
        }

        public bool m_local = false;
        public string m_cdn = "";
        /// <summary>
        /// The current directory is captured here because DispHelp builds the help path from it
        /// later.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            Program.m_util.OpenWindowRec(this, "Form1");
            m_cdn = System.IO.Directory.GetCurrentDirectory();

            if (m_login != "")
            {        
                if (!LoginFunc())
                {
                    // The timer defers the login dialog until Load has returned, so the dialog
                    // opens after the form instead of during its loading; the same happens when no
                    // /l switch was given.
                    timer1.Start();
                    return;
                }

                SetTreeMenu();
            }
            else
            {
                timer1.Start();
            }
        }

        /// <summary>
        /// FormClosing is raised before FormClosed, so the window record is stored before
        /// SaveProfile runs.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "Form1");
        }

        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.m_util.SaveProfile();
        }
        /// <summary>
        /// The tree is filled only when the dialog returns OK; any other result ends the whole
        /// process with exit code -1.
        /// </summary>
        public void GoLogin()
        {
            Login dlg = new Login();
            DialogResult ret = dlg.ShowDialog();
            if (ret == DialogResult.OK)
            {
                SetTreeMenu();
            }
            else
            {
                System.Environment.Exit(-1);
            }
        }
        public string m_login = "";
        public string m_passwd = "";
        /// <summary>
        /// Stopping first makes the tick run once; while the modal dialog is open a running timer
        /// would keep firing and open further dialogs.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            GoLogin();
        }

        private HelpForm m_hform = new HelpForm();
        /// <summary>
        /// A closed help window is disposed, so a new one is created; an open one is brought to the
        /// front. In both cases the page is reloaded and the window shown.
        /// </summary>
        public void  DispHelp()
        {
            if (m_hform.IsDisposed)
            {
                m_hform = new HelpForm();
            }
            else
            {
                m_hform.Activate();        
            }     
            // The path is relative to the directory recorded in Form1_Load, not the directory
            // current at the time of the call.
            m_hform.webBrowser1.Url = new Uri(m_cdn + "\\Help\\JAdmHelp.htm");
            m_hform.Show();

        }
        /// <summary>
        /// Created with the form; the constructor names each one and places it in Panel2.
        /// </summary>
        public UcGroupTop Uc_GroupTop = new UcGroupTop();
        public UcGroup Uc_Group = new UcGroup();
        public UcGroupUser Uc_GroupUser = new UcGroupUser ();
        public UcSetJCode Uc_SetJCode = new UcSetJCode();
        public UcDataJCode Uc_DataJCode = new UcDataJCode();
        public UcDataComment Uc_DataComment = new UcDataComment();
        public UcAppInfo Uc_AppInfo = new UcAppInfo();


        /// <summary>
        /// Shows only the Panel2 control whose Name equals the node's PanelName and hides all
        /// others, then lets that panel load its data. Group and user panels get the node's row
        /// array; the rest are told to refresh through SetParam.
        /// </summary>
        public void DispPanel(TreeNode tNode)
        {
            TreeNodeInfo tinfo = (TreeNodeInfo)tNode.Tag;

            for (int n = 0; n < this.splitContainer1.Panel2.Controls.Count; n++)
            {
                UserControl u = (UserControl)this.splitContainer1.Panel2.Controls[n];
                if (u.Name == tinfo.PanelName)
                {
                    u.Visible = true;
                }
                else
                {
                    u.Visible = false;
                }
            }


            // "UcGroupTop" has no case here, so that panel is just made visible without loading
            // anything.
            switch (tinfo.PanelName)
            {

                case "UcGroup":
                    Uc_Group.SetData(tinfo.OrgInfo.dat);
                    break;
                case "UcGroupUser":
                    Uc_GroupUser.SetData(tinfo.OrgInfo.dat);
                    break;
                case "UcSetJCode":
                    Uc_SetJCode.SetParam();
                    break;
                case "UcDataJCode":
                    Uc_DataJCode.SetParam();
                    break;
                case "UcDataComment":
                    Uc_DataComment.SetParam();
                    break;
                case "UcAppInfo":
                    Uc_AppInfo.SetParam();
                    break;
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (this.treeView1.SelectedNode != null)
            {
                DispPanel(this.treeView1.SelectedNode);
            }
        }
        /// <summary>
        /// Data for a group node (type 0) or user node (type 1): dat is the row as read, and id is
        /// parsed from it.
        /// </summary>
        public class OrganizeInfo
        {
            public int type;
            public string[] dat;
            public string name = "";
            public int id = -1;
        }

        /// <summary>
        /// Stored in every node's Tag. OrgInfo is set only on group and user nodes, so it is null
        /// on the menu and organisation root nodes; the code reads it only where PanelName is
        /// "UcGroup" or "UcGroupUser".
        /// </summary>
        public class TreeNodeInfo
        {
            public OrganizeInfo OrgInfo;
            public string[][] jcodepath;
            public bool Modify;
            public string PanelName = "";
        }

        /// <summary>
        /// True only while the node's sole child is the null-Tag placeholder from MakeNode, meaning
        /// its children have not been loaded yet.
        /// </summary>
        public bool IsFirstOpen(TreeNode tNode)
        {
            if (tNode.Nodes.Count == 1)
            {
                if (tNode.Nodes[0].Tag == null) return true;
            }
            return false;
        }

        /// <summary>
        /// For groups, column 1 holds the id; an empty column becomes -1, and any other non-numeric
        /// text makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public void SetGroupNodeInfo(TreeNode tNode, string[] dat)
        {
            TreeNodeInfo tinfo = (TreeNodeInfo)tNode.Tag;

            tinfo.OrgInfo = new OrganizeInfo();
            tinfo.OrgInfo.dat = dat;
            tinfo.OrgInfo.type = 0;

            if (dat[1] != "")
            {
                tinfo.OrgInfo.id = Convert.ToInt32(dat[1]);
            }
            else
            {
                tinfo.OrgInfo.id = -1;
            }
        }

        /// <summary>
        /// For users, column 9 holds the owning group id, which becomes OrgInfo.id; there is no
        /// empty check, so Convert.ToInt32 throws on an empty or non-numeric value.
        /// </summary>
        public void SetUserNodeInfo(TreeNode tNode, string[] dat)
        {
            TreeNodeInfo tinfo = (TreeNodeInfo)tNode.Tag;

            tinfo.OrgInfo = new OrganizeInfo();
            tinfo.OrgInfo.dat = dat;
            tinfo.OrgInfo.type = 1;
            tinfo.OrgInfo.id = Convert.ToInt32(dat[9]);
        }
       

        /// <summary>
        /// Applies the IsFirstOpen test to the selected node, and returns false when nothing is
        /// selected.
        /// </summary>
        public bool IsExpand()
        {
            if (this.treeView1.SelectedNode != null)
            {
                if (this.treeView1.SelectedNode.Nodes.Count == 1)
                {
                    if (this.treeView1.SelectedNode.Nodes[0].Tag == null) return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Loads a group's children lazily on first expansion: subgroups, each with its own
        /// placeholder, then the users whose gid equals this group's id. Later expansions find real
        /// children and load nothing.
        /// </summary>
        private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node != null)
            {
                TreeNodeInfo tinfo = (TreeNodeInfo)e.Node.Tag;

                if (IsFirstOpen(e.Node))
                {
					// The placeholder must go first, or it would remain as an empty extra child
					// among the loaded nodes.
					e.Node.Nodes.Clear();

                    if (tinfo.PanelName == "UcGroup")
                    {
                        string[][] o1 = Program.m_xmlclass.GetDatas("Organize", "group", null, "gid", tinfo.OrgInfo.id.ToString(), 0);
                        if (o1 != null)
                        {
                            for (int n = 0; n < o1.Length; n++)
                            {
                                if (o1[n] != null)
                                {
                                    string name = "【" + o1[n][2] + "】";
                                    TreeNode tNode = MakeNode(e.Node, name, "UcGroup",true);

                                    SetGroupNodeInfo(tNode, o1[n]);
                                }
                            }
                        }

                        // Column 3 of a user row is its display name; users are added without a
                        // placeholder because they have no children.
                        o1 = Program.m_xmlclass.GetDatas("Organize", "user", null, "gid", tinfo.OrgInfo.id.ToString(), 0);
                        if (o1 != null)
                        {
                            for (int n = 0; n < o1.Length; n++)
                            {
                                if (o1[n] != null)
                                {
                                    TreeNode tNode = MakeNode(e.Node, o1[n][3], "UcGroupUser",false);

                                    SetUserNodeInfo(tNode, o1[n]);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// While the "UcSetJCode" panel is selected and its button1 is enabled, every attempt to
        /// select another node is cancelled with a message, keeping the user on that panel until
        /// the button is disabled.
        /// </summary>
        private void treeView1_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (e.Node != null)
            {
                if (this.treeView1.SelectedNode != null)
                {
                    TreeNodeInfo tinfo = (TreeNodeInfo)this.treeView1.SelectedNode.Tag;
                    if (tinfo != null)
                    {
                        TreeNodeInfo tbinfo = (TreeNodeInfo)e.Node.Tag;

                        if (tinfo.PanelName == "UcSetJCode")
                        {
                            if (this.Uc_SetJCode.button1.Enabled)
                            {
                                MessageBox.Show("自社コードが編集中です。保存するかキャンセルしてください。");
                                e.Cancel = true;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True when childNode lies anywhere below parentNode. For root A with child B and
        /// grandchild C, IsChildNode(A, C) checks C.Parent, which is B, then recurses with B, whose
        /// Parent is A, and returns true.
        /// </summary>
        private static bool IsChildNode(TreeNode parentNode, TreeNode childNode)
        {
            // 親ノードだった場合はTrueを返す
            if (childNode.Parent == parentNode) return true;

            // 親ノードが無くなるまで再帰実行
            return (childNode.Parent != null) && IsChildNode(parentNode, childNode.Parent);
        }


        /// <summary>
        /// Selecting the dragged node first matters: DragOver judges the move by the selected node,
        /// which at this point is the node being dragged.
        /// </summary>
        private void treeView1_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeView tv = (TreeView)sender;
            tv.SelectedNode = (TreeNode)e.Item;
            tv.Focus();

            DragDropEffects result = tv.DoDragDrop(e.Item, DragDropEffects.All);

            // DragDrop has already added a clone at the target, so the original is removed to
            // finish the move. Any other result leaves the tree unchanged.
            if ((result & DragDropEffects.Move) == DragDropEffects.Move)
            {
                //ドロップ先に移動したとき、このTreeViewからは削除する
                ((TreeNode)e.Item).Remove();
            }
        }

        /// <summary>
        /// Allows Move only for TreeNode data when the selected node is a group or user, or the top
        /// organisation node with a group being dragged. The target under the cursor must exist and
        /// must be neither the source nor inside its subtree. While an allowed drop is hovered,
        /// that target becomes the selection, which feeds the next check.
        /// </summary>
        private void treeView1_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                if ((e.AllowedEffect & DragDropEffects.Move) == DragDropEffects.Move)
                {
                    if (this.treeView1.SelectedNode != null)
                    {
                        TreeNodeInfo tinfo = (TreeNodeInfo)this.treeView1.SelectedNode.Tag;

                        if (tinfo.PanelName == "UcGroup" || tinfo.PanelName == "UcGroupUser")
                        {
                            e.Effect = DragDropEffects.Move;
                        }
                        else if ( tinfo.PanelName == "UcGroupTop")
                        {
                            // Only groups may be placed directly under the top organisation node;
                            // dragging a user over it gives None.
                            TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                            TreeNodeInfo spnodeinfo = (TreeNodeInfo)sourceNode.Tag;

                            if (spnodeinfo.PanelName == "UcGroup")
                            {
                                e.Effect = DragDropEffects.Move;
                            }
                            else
                            {
                                e.Effect = DragDropEffects.None;
                            }

                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
                else
                {
                    //Moveが不可能ならば、何もしない
                    e.Effect = DragDropEffects.None;
                }
            }
            else
            {
                //TreeNode以外は受け付けない
                e.Effect = DragDropEffects.None;
            }

            //ドロップ可能なとき、ドラッグカーソル下のノードを選択する
            if (e.Effect != DragDropEffects.None)
            {
                TreeView tv = (TreeView)sender;
                //ドラッグカーソル下のNodeを取得
                TreeNode targetNode = tv.GetNodeAt(tv.PointToClient(new Point(e.X, e.Y)));
                //ドラッグ中のNodeを取得
                TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));

                //マウス下のNodeが自分自身かその子でない時、ノードを選択する
                if (targetNode != null && targetNode != sourceNode && !IsChildNode(sourceNode, targetNode))
                {
                    //既に選択中と違うならば、選択をUP
                    if (!targetNode.IsSelected)
                    {
                        tv.SelectedNode = targetNode;
                    }
                }
                else
                {
                    //ドロップNGの場合(DropEffect:None)
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        /// <summary>
        /// Points the moved node's row at its new parent and saves it. A user gets the group's id
        /// in column 9; a group gets the group's id in column 3, or "-1" under the top node.
        /// DragDrop only lets a user land on a group, so for users the target's OrgInfo is always
        /// set.
        /// </summary>
        public void ChangeUserGroup( TreeNode gNode, TreeNode uNode)
        {
            if (gNode != null && uNode != null)
            {
                TreeNodeInfo tginfo = (TreeNodeInfo)gNode.Tag ;
                TreeNodeInfo tuinfo = (TreeNodeInfo)uNode.Tag;
                if (tginfo !=  null && tuinfo != null)
                {
                    if (tuinfo.PanelName == "UcGroupUser")
                    {
                        tuinfo.OrgInfo.dat[9] = tginfo.OrgInfo.dat[1];
                        Program.m_xmlclass.SaveData("Organize", "user", tuinfo.OrgInfo.dat);
                    }
                    else  if (tuinfo.PanelName == "UcGroup")
                    {
                        if (tginfo.PanelName == "UcGroupTop")
                        {
                            // The top node has no OrgInfo, so its fixed "-1" is written instead of
                            // reading an id from it.
                            tuinfo.OrgInfo.dat[3] = "-1";
                        }
                        else 
                        {
                            tuinfo.OrgInfo.dat[3] = tginfo.OrgInfo.dat[1];
                        }
                        Program.m_xmlclass.SaveData("Organize", "group", tuinfo.OrgInfo.dat);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts a copy of the dragged node at the target and saves its new parent; the original
        /// is removed by ItemDrag once DoDragDrop returns Move.
        /// </summary>
        private void treeView1_DragDrop(object sender, DragEventArgs e)
        {

            if (e.Data.GetDataPresent(typeof(TreeNode)))
            {
                TreeView tv = (TreeView)sender;
                TreeNode sourceNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                TreeNode targetNode = tv.GetNodeAt(tv.PointToClient(new Point(e.X, e.Y)));

                //マウス下のNodeが自分自身か空の時、何もしない
                if (targetNode != null && targetNode != sourceNode && !IsChildNode(sourceNode, targetNode))
                {
                    TreeNodeInfo tinfo = (TreeNodeInfo)targetNode.Tag;

                    // Same acceptance rule as DragOver, checked again at drop time because the
                    // node under the cursor is looked up afresh here.
                    if (tinfo.PanelName == "UcGroup" || (tinfo.PanelName == "UcGroupTop" && ((TreeNodeInfo)sourceNode.Tag).PanelName == "UcGroup"))
                    {
                        TreeNode cloneNode = (TreeNode)sourceNode.Clone();

                        // Expanding before adding lets BeforeExpand still see the lone placeholder
                        // and load the target's stored children; added afterwards, the clone would
                        // make the count two and that load would be skipped.
                        targetNode.Expand();
                        targetNode.Nodes.Add(cloneNode);


                        tv.SelectedNode = cloneNode;

                        // The row is saved only after the expansion load, so the moved item is not
                        // also read back as one of the target's stored children.
                        ChangeUserGroup(targetNode, cloneNode);
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }

            }
            else
            {
                // TreeNode以外は受け取らない
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Closing raises FormClosing and then FormClosed, which store the window record and the
        /// profile.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
