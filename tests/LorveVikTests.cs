using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using lorveVik;
using Xunit;

namespace Tests
{
	// lorveVik (admin tool) in local mode (/mlocal): its own database in a temp folder named by serviceenv.xml there.
	public class LorveVikTests : IDisposable
	{
		readonly string m_dir;
		readonly string m_cwd;
		Form1 m_form;

		/// <summary>
		/// Each test gets its own folder holding serviceenv.xml and runs with it as the current
		/// directory. Dispose puts the old directory back before deleting the folder.
		/// </summary>
		public LorveVikTests()
		{
			m_cwd = Directory.GetCurrentDirectory();
			m_dir = TestUtil.NewDir("lorvetest-");
			TestUtil.WriteServiceEnv(m_dir, "", 29450, Path.Combine(m_dir, "db"), "JCode", null, true);
			Directory.SetCurrentDirectory(m_dir);
		}

		public void Dispose()
		{
			if (m_form != null)
			{
				m_form.Close();
				m_form.Dispose();
			}
			// Some tests close the server themselves, so the second close is skipped.
			if (Program.m_xmlclass.IsOpenXmlServer())
			{
				Program.m_xmlclass.CloseXmlServer();
			}
			Directory.SetCurrentDirectory(m_cwd);
			Directory.Delete(m_dir, true);
		}

		// As the Login dialog does on a database that is not set up: open it, make it, the administrator is admin/secret.
		static void MakeDb()
		{
			// IsInitDb is nonzero on a database that is not set up, and 0 once Login.MakeDb has
			// made it.
			Assert.True(Program.m_xmlclass.OpenXmlServer("localhost", "29345", true, "WPT01"));
			Assert.NotEqual(0, Program.m_xmlclass.IsInitDb());
			Assert.True(new Login().MakeDb());
			Assert.Equal(0, Program.m_xmlclass.IsInitDb());
		}

		// lorveVik /mlocal /ladmin /psecret: Form1's Load logs in and builds the tree.
		Form1 Start(bool newdb)
		{
			// Program.m_xmlclass and Program.m_form are static, so each start replaces them before
			// Form1's Load uses them.
			Program.m_xmlclass = new XmlClass();
			m_form = new Form1(new string[] { "/mlocal", "/ladmin", "/psecret" });
			Program.m_form = m_form;
			// m_cdn and the database must be in place before Show, because Load logs in as
			// admin/secret and builds the tree then.
			m_form.m_cdn = m_dir;
			if (newdb)
			{
				MakeDb();
			}
			m_form.Show();
			Application.DoEvents();
			Assert.Equal(4, m_form.treeView1.Nodes.Count);
			return m_form;
		}

		static T Find<T>(Control c, string name) where T : Control
		{
			// Searches nested controls as well. A name that is not found throws
			// IndexOutOfRangeException and fails the test.
			return (T)c.Controls.Find(name, true)[0];
		}

		static void Click(Control c, string name)
		{
			Find<Button>(c, name).PerformClick();
			// Lets the click's handlers, and the messages they post, run before the test reads any
			// state.
			Application.DoEvents();
		}

		TreeNode Select(TreeNode n)
		{
			m_form.treeView1.SelectedNode = n;
			Application.DoEvents();
			return n;
		}

		/// <summary>
		/// Rows are positional. Group rows hold the id at 1, the name at 2, the parent gid at 3 (-1
		/// for a top group) and the level at 4. User rows hold the login at 2, the name at 3, the
		/// password at 4, the level at 5, the mail at 8 and the group id at 9.
		/// </summary>
		static string[] Row(params string[] dat)
		{
			return dat;
		}

		[Fact]
		public void LoginOnNewDatabaseMakesAdministratorAndRefusesWrongPassword()
		{
			Program.m_xmlclass = new XmlClass();
			m_form = new Form1(new string[] { "/mlocal", "/ladmin", "/psecret" });
			Program.m_form = m_form;
			m_form.m_cdn = m_dir;
			Assert.True(m_form.m_local);
			MakeDb();
			Assert.True(m_form.LoginFunc());
			// admin gets level 10.
			Assert.Equal(10, Program.m_xmlclass.UserLevel);
			Assert.False(Program.m_xmlclass.LoginXmlDb("admin", "wrong"));
			Assert.False(Program.m_xmlclass.LoginXmlDb("nobody", "secret"));
			// Closed so that the second start below opens the same database again from scratch.
			Program.m_xmlclass.CloseXmlServer();

			// second start: the database is set up, the administrator logs in
			Program.m_xmlclass = new XmlClass();
			Assert.True(Program.m_xmlclass.OpenXmlServer("localhost", "29345", true, "WPT01"));
			Assert.Equal(0, Program.m_xmlclass.IsInitDb());
			Assert.True(m_form.LoginFunc());
		}

		[Fact]
		public void TreeShowsGroupsAndUsersSavedThroughXmlClass()
		{
			Program.m_xmlclass = new XmlClass();
			Program.m_form = new Form1(null);
			Program.m_form.m_cdn = m_dir;
			Program.m_form.m_login = "admin";
			Program.m_form.m_passwd = "secret";
			MakeDb();
			XmlClass xc = Program.m_xmlclass;
			// SaveData returns the new row's id, which is used as the parent of 東京 and as taro's
			// group.
			int top = xc.SaveData("Organize", "group", Row("", "", "営業部", "-1", "3"));
			xc.SaveData("Organize", "group", Row("", "", "東京", top.ToString(), "3"));
			xc.SaveData("Organize", "user", Row("", "", "taro", "山田太郎", "", "2", "", "", "", top.ToString()));
			xc.CloseXmlServer();
			// The rows are saved with no form showing. Start(false) then reopens the database and
			// builds the tree from the stored rows.
			Program.m_form.Dispose();

			Form1 f = Start(false);
			TreeNodeCollection nodes = f.treeView1.Nodes;
			Assert.Equal(new[] { "組織", "自社コード", "コメント", "バージョン・登録情報" },
				new[] { nodes[0].Text, nodes[1].Text, nodes[2].Text, nodes[3].Text });
			Assert.Equal(1, nodes[0].Nodes.Count);
			TreeNode g = nodes[0].Nodes[0];
			// Groups are shown in 【】; users are shown by their name.
			Assert.Equal("【営業部】", g.Text);
			g.Expand();
			Assert.Equal(2, g.Nodes.Count);
			Assert.Equal("【東京】", g.Nodes[0].Text);
			Assert.Equal("山田太郎", g.Nodes[1].Text);
			Assert.Equal(new[] { "設定", "自社コード入出力" }, new[] { nodes[1].Nodes[0].Text, nodes[1].Nodes[1].Text });
		}

		[Fact]
		public void GroupPanelsAddGroupSubgroupAndUser()
		{
			Form1 f = Start(true);
			Select(f.treeView1.Nodes[0]);
			Assert.True(f.Uc_GroupTop.Visible);
			Find<TextBox>(f.Uc_GroupTop, "textBox1").Text = "営業部";
			Click(f.Uc_GroupTop, "button1");
			TreeNode g = Select(f.treeView1.Nodes[0].Nodes[0]);
			Assert.Equal("【営業部】", g.Text);
			Assert.True(f.Uc_Group.Visible);

			Find<TextBox>(f.Uc_Group, "textBox1").Text = "営業一部";
			// Index 6 is stored as level "10" on the group. The user added below also ends up with
			// "10".
			f.Uc_Group.comboBox2.SelectedIndex = 6;
			Click(f.Uc_Group, "button1");
			// button1 saves the group, button3 adds a subgroup from textBox2, and button4 adds a
			// user from textBoxes 3 to 5.
			Find<TextBox>(f.Uc_Group, "textBox2").Text = "東京";
			Click(f.Uc_Group, "button3");
			Find<TextBox>(f.Uc_Group, "textBox3").Text = "taro";
			Find<TextBox>(f.Uc_Group, "textBox4").Text = "山田太郎";
			Find<TextBox>(f.Uc_Group, "textBox5").Text = "pw1";
			Click(f.Uc_Group, "button4");

			Assert.Equal("【営業一部】", g.Text);
			Assert.Equal(new[] { "【東京】", "山田太郎" }, new[] { g.Nodes[0].Text, g.Nodes[1].Text });
			string[][] top = Program.m_xmlclass.GetDatas("Organize", "group", null, "gid", "-1", 0);
			Assert.Single(top);
			Assert.Equal("営業一部", top[0][2]);
			Assert.Equal("10", top[0][4]);
			string[] user = Program.m_xmlclass.GetData("Organize", "user", null, "login", "taro");
			// The user's column 9 holds the id from column 1 of its group row.
			Assert.Equal(top[0][1], user[9]);
			Assert.Equal("10", user[5]);
			Assert.True(Program.m_xmlclass.LoginXmlDb("taro", "pw1"));
		}

		[Fact]
		public void UserPanelEditsAndDeletesUser()
		{
			Form1 f = Start(true);
			XmlClass xc = Program.m_xmlclass;
			int gid = xc.SaveData("Organize", "group", Row("", "", "営業部", "-1", "3"));
			// Passwords are stored through EncryptPasswd with the login, so LoginXmlDb accepts
			// pw1. Level "2" shows as 自社コード更新権.
			xc.SaveData("Organize", "user", Row("", "", "taro", "山田太郎", UcGroupUser.EncryptPasswd("pw1", "taro"), "2", "", "", "", gid.ToString()));
			// The rows were saved behind the form, so the tree is rebuilt to show them.
			f.treeView1.Nodes.Clear();
			f.SetTreeMenu();
			TreeNode g = f.treeView1.Nodes[0].Nodes[0];
			g.Expand();
			TreeNode u = Select(g.Nodes[0]);
			Assert.True(f.Uc_GroupUser.Visible);
			Assert.Equal("taro", Find<TextBox>(f.Uc_GroupUser, "textBox1").Text);
			Assert.Equal("自社コード更新権", f.Uc_GroupUser.comboBox1.Text);

			Find<TextBox>(f.Uc_GroupUser, "textBox2").Text = "山田次郎";
			Find<TextBox>(f.Uc_GroupUser, "textBox3").Text = "pw2";
			Find<TextBox>(f.Uc_GroupUser, "textBox6").Text = "taro@example.jp";
			Click(f.Uc_GroupUser, "button1");
			Assert.Equal("山田次郎", u.Text);
			string[] user = xc.GetData("Organize", "user", null, "login", "taro");
			Assert.Equal("山田次郎", user[3]);
			Assert.Equal("taro@example.jp", user[8]);
			Assert.Equal(gid.ToString(), user[9]);
			Assert.True(xc.LoginXmlDb("taro", "pw2"));
			// Saving a new password makes the old one fail.
			Assert.False(xc.LoginXmlDb("taro", "pw1"));

			Click(f.Uc_GroupUser, "button2");
			Assert.Empty(g.Nodes);
			Assert.False(xc.LoginXmlDb("taro", "pw2"));
		}

		// Form1's DragDrop handler as the tree calls it when a node is dropped at the target's place
		void Drop(TreeNode source, TreeNode target)
		{
			// DragEventArgs carries screen coordinates. A point 2 pixels inside the target's
			// bounds lets the handler find that node.
			System.Drawing.Point p = m_form.treeView1.PointToScreen(new System.Drawing.Point(target.Bounds.X + 2, target.Bounds.Y + 2));
			DragEventArgs e = new DragEventArgs(new DataObject(source), 0, p.X, p.Y, DragDropEffects.All, DragDropEffects.Move);
			// The handler is called directly, since no real drag runs in the test.
			TestUtil.Call(m_form, "treeView1_DragDrop", m_form.treeView1, e);
			Application.DoEvents();
		}

		[Fact]
		public void UserDroppedOnGroupMovesThereAndOnRootIsRefused()
		{
			Form1 f = Start(true);
			XmlClass xc = Program.m_xmlclass;
			int g1 = xc.SaveData("Organize", "group", Row("", "", "営業部", "-1", "3"));
			int g2 = xc.SaveData("Organize", "group", Row("", "", "開発部", "-1", "3"));
			xc.SaveData("Organize", "user", Row("", "", "taro", "山田太郎", "", "2", "", "", "", g1.ToString()));
			f.treeView1.Nodes.Clear();
			f.SetTreeMenu();
			TreeNode root = f.treeView1.Nodes[0];
			root.ExpandAll();
			TreeNode u = root.Nodes[0].Nodes[0];

			// Dropping a user on the root leaves its group id unchanged.
			Drop(u, root);
			Assert.Equal(g1.ToString(), xc.GetData("Organize", "user", null, "login", "taro")[9]);

			Drop(u, root.Nodes[1]);
			Assert.Equal(g2.ToString(), xc.GetData("Organize", "user", null, "login", "taro")[9]);
			Assert.Equal("山田太郎", root.Nodes[1].Nodes[0].Text);
		}

		[Fact]
		public void JCodeSettingAddsFieldOnSave()
		{
			Form1 f = Start(true);
			Select(f.treeView1.Nodes[1].Nodes[0]);
			ListView lv = Find<ListView>(f.Uc_SetJCode, "listView1");
			Assert.Equal("docno", lv.Items[0].Text);
			Assert.False(f.Uc_SetJCode.button1.Enabled);
			Find<TextBox>(f.Uc_SetJCode, "textBox1").Text = "bunrui";
			Find<TextBox>(f.Uc_SetJCode, "textBox2").Text = "分類";
			// button2 only adds the field to the panel and enables button1. JCode keys go from 3
			// to 4 only when button1 saves.
			Click(f.Uc_SetJCode, "button2");
			Assert.True(f.Uc_SetJCode.button1.Enabled);
			Assert.Equal(3, Program.m_xmlclass.GetPathInfo("JCode", "keys", null).Length);
			Click(f.Uc_SetJCode, "button1");
			Assert.False(f.Uc_SetJCode.button1.Enabled);
			string[][] paths = Program.m_xmlclass.GetPathInfo("JCode", "keys", null);
			Assert.Equal(4, paths.Length);
			Assert.Equal(new[] { "bunrui", "分類" }, new[] { paths[3][0], paths[3][1] });
		}

		[Fact]
		public void JCodeDataExportsAndImportsTabSeparatedFile()
		{
			Form1 f = Start(true);
			XmlClass xc = Program.m_xmlclass;
			// The file's columns are in a different order from the keys. Imported rows follow the
			// key order (docno at 2, bunrui at 3), and importing the same file twice still leaves
			// 2 rows.
			xc.UpdateTable("JCode", "keys", new[] { "docno\tドキュメントＮｏ\ttrue", "bunrui\t分類\ttrue" });
			string fin = Path.Combine(m_dir, "in.txt");
			File.WriteAllText(fin, "bunrui\tdocno\n甲\tJP2020-000001\n乙\tJP2020-000002\n", Encoding.GetEncoding("shift_jis"));
			f.Uc_DataJCode.ImportFile(fin);
			f.Uc_DataJCode.ImportFile(fin);
			string[][] rows = xc.GetAllDatas("JCode", "keys", null);
			Assert.Equal(2, rows.Length);
			Assert.Equal(new[] { "JP2020-000002", "乙" }, new[] { rows[1][2], rows[1][3] });

			string fout = Path.Combine(m_dir, "out.txt");
			f.Uc_DataJCode.ExportFile(fout);
			// Export writes the header and the columns in key order, in Shift-JIS like the import.
			Assert.Equal(new[] { "docno\tbunrui", "JP2020-000001\t甲", "JP2020-000002\t乙" },
				File.ReadAllLines(fout, Encoding.GetEncoding("shift_jis")));
			Select(f.treeView1.Nodes[1].Nodes[1]);
			Assert.Equal("自社コード 2 件", Find<Label>(f.Uc_DataJCode, "label1").Text);
		}

		[Fact]
		public void CommentPanelEditsAndDeletesComments()
		{
			Form1 f = Start(true);
			XmlClass xc = Program.m_xmlclass;
			xc.SaveData("JCode", "comment", Row("", "", "JP2020-000001", "taro", "20201201", "最初", "0"));
			xc.SaveData("JCode", "comment", Row("", "", "JP2020-000002", "taro", "20201202", "二番目", "0"));
			Select(f.treeView1.Nodes[2].Nodes[0]);
			ListView lv = Find<ListView>(f.Uc_DataComment, "listView1");
			Assert.Equal(2, lv.Items.Count);
			lv.Items[0].Selected = true;
			Application.DoEvents();
			Assert.Equal("最初", Find<TextBox>(f.Uc_DataComment, "textBox1").Text);
			Find<TextBox>(f.Uc_DataComment, "textBox1").Text = "直した";
			Click(f.Uc_DataComment, "button1");
			Assert.Equal("直した", xc.GetData("JCode", "comment", null, "docno", "JP2020-000001")[5]);

			lv.Items[1].Selected = true;
			Application.DoEvents();
			// button2 deletes the selected comment only; the edited one stays.
			Click(f.Uc_DataComment, "button2");
			Assert.Single(lv.Items);
			string[][] rows = xc.GetAllDatas("JCode", "comment", null);
			Assert.Single(rows);
			Assert.Equal("直した", rows[0][5]);
		}

		[Fact]
		public void RegistrationShowsVersionsAndRefusesMadeUpCode()
		{
			Form1 f = Start(true);
			Select(f.treeView1.Nodes[3]);
			Assert.Contains("valroVex.dll", Find<TextBox>(f.Uc_AppInfo, "textBox5").Text);
			Find<TextBox>(f.Uc_AppInfo, "textBox1").Text = "WIS01";
			Find<TextBox>(f.Uc_AppInfo, "textBox2").Text = "12345";
			Find<TextBox>(f.Uc_AppInfo, "textBox3").Text = "ABCDEFGHIJ";
			string fn = Path.Combine(m_dir, "AppInfo.xml");
			string before = File.Exists(fn) ? File.ReadAllText(fn) : null;
			// A made-up code is refused. AppInfo.xml is left as it was, whether present or not,
			// and hk does not get the code.
			Assert.False(f.Uc_AppInfo.Regist());
			Assert.Equal(before, File.Exists(fn) ? File.ReadAllText(fn) : null);
			Assert.DoesNotContain("ABCDEFGHIJ", Program.m_xmlclass.GetTohInfo().hk);
		}
	}
}
