using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using calriRio;
using Xunit;
using static Tests.TestUtil;

namespace Tests
{
	// calriRio's start: login, menus, options, registration, database maintenance, help, window position
	public class CalriRioTests
	{
		static Encoding sj = Encoding.GetEncoding(932);
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

		// a fresh calriRio (profile, XmlClass, Form1 after its Load) in its own folder, as Program.Main makes it
		static Form1 Init(string dn)
		{
			Directory.CreateDirectory(dn);
			Directory.SetCurrentDirectory(dn);
			// Clears Xdb state left in the process by earlier tests.
			new valroVex.JCodeRtObject().UnInitXdb();
			SetProgram("m_util", new lantevioUtil("calriRio"));
			SetProgram("m_xmlclass", new XmlClass());
			Form1 f = new Form1();
			SetProgram("m_form", f);
			// Form1_Load is called directly. timer1 is stopped so the login it would start never
			// appears.
			Call(f, "Form1_Load", null, null);
			((Timer)Get(f, "timer1")).Stop();
			return f;
		}

		static lantevioUtil Util { get { return (lantevioUtil)GetProgram("m_util"); } }
		static XmlClass Xml { get { return (XmlClass)GetProgram("m_xmlclass"); } }

		// clicks a handler that may show message boxes; closes them and returns their texts
		static List<string> WithMessageBoxes(Action a)
		{
			// Polls every 100 ms. The form timer still fires while a message box runs its modal
			// loop, so the box can be read and closed. One box is closed per tick.
			List<string> texts = new List<string>();
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.GetType().Name == "MessageBoxForm")
					{
						FieldInfo fi = f.GetType().GetField("msgbox_text", Any);
						// Takes the message from msgbox_text when the form has that field,
						// otherwise the window text.
						texts.Add(fi != null ? (string)fi.GetValue(f) : f.Text);
						f.Close();
						break;
					}
				}
			};
			t.Start();
			try
			{
				a();
			}
			finally
			{
				// Stopped in finally so a throwing handler does not leave the timer closing boxes
				// in later tests.
				t.Stop();
			}
			return texts;
		}

		// a local database with an administrator made as lorveVik's Login.MakeDb makes it
		static void MakeDbWithAdmin(string cdn, string login, string passwd)
		{
			string db = cdn + "/db";
			Directory.CreateDirectory(db);
			// Port 29345 must match the OpenXmlServer calls below.
			WriteServiceEnv(cdn, "", 29345, db, "JCodeDB", null, false);
			Assert.True(Xml.OpenXmlServer("localhost", "29345", true, "MPT01"));
			Assert.True(Xml.InitDb(db));
			Xml.InitTable("Organize", "組織", "user", "ユーザ");
			Xml.InitTable("Organize", "組織", "group", "グループ");
			Xml.InitTable("JCode", "独自コード", "keys", "独自コード");
			// Only the encrypted password is stored.
			string enc = new quaneTro.JcPasswd().EncryptPasswd(passwd, login, "LOCAL_PASSWORD_KEY_PLACEHOLDER");
			// A result above -1 is taken as saved.
			Assert.True(Xml.SaveData("Organize", "user", Xml.MakePMain(login, enc, "", "", "", 0)) > -1);
			// Closed so the test opens the server itself through OpenLogin.
			Xml.CloseXmlServer();
		}

		[Fact]
		public void OpenLoginLogsInAdminToolUserAndMenusFollowServer()
		{
			string dn = NewDir("calristart-");
			Form1 f = Init(dn);
			f.m_local = true;
			MakeDbWithAdmin(dn, "admin", "adminpw");

			// Before login, 開く is enabled and 閉じる is not. After login this is reversed.
			Call(f, "ファイルFToolStripMenuItem_DropDownOpening", null, null);
			Assert.True(((ToolStripMenuItem)Get(f, "開くOToolStripMenuItem")).Enabled);
			Assert.False(((ToolStripMenuItem)Get(f, "閉じるCToolStripMenuItem")).Enabled);

			// a wrong password is refused and the server closed again
			string[] dat = null;
			Assert.True(Xml.OpenXmlServer("localhost", "29345", true, "MPT01"));
			Assert.False(Xml.LoginXmlDb("admin", "wrong", ref dat));
			// dat is filled even when the login is refused.
			Assert.NotNull(dat);
			Xml.CloseXmlServer();

			using (OpenLogin ol = new OpenLogin())
			{
				ol.Show();
				((TextBox)Get(ol, "textBox1")).Text = "admin";
				((TextBox)Get(ol, "textBox2")).Text = "adminpw";
				((CheckBox)Get(ol, "checkBox2")).Checked = true;
				List<string> msgs = WithMessageBoxes(delegate { Call(ol, "button1_Click", null, null); });
				Assert.Empty(msgs);
				Assert.Equal(DialogResult.OK, ol.DialogResult);
			}
			Assert.True(Xml.IsOpenXmlServer());
			Assert.Equal("admin", f.m_login);
			Assert.Equal("管理者", f.m_name);
			Assert.Equal(10, Xml.UserLevel);
			Assert.Equal("admin", Util.GetProfileString("OpenLogin", "Login", ""));
			// the kept password is not stored as typed
			string kept = f.m_doc.SelectSingleNode("/top/LoginInfo/Passwd").InnerText;
			Assert.NotEqual("", kept);
			Assert.NotEqual("adminpw", kept);

			Call(f, "ファイルFToolStripMenuItem_DropDownOpening", null, null);
			Assert.False(((ToolStripMenuItem)Get(f, "開くOToolStripMenuItem")).Enabled);
			Assert.True(((ToolStripMenuItem)Get(f, "閉じるCToolStripMenuItem")).Enabled);
			Assert.True(((ToolStripMenuItem)Get(f, "サーバメンテナンスUToolStripMenuItem")).Enabled);
			f.GoCloseLogin();
			Assert.False(Xml.IsOpenXmlServer());
		}

		[Fact]
		public void OptionSavesDownloadListTypeAndFontInProfile()
		{
			Form1 f = Init(NewDir("calristart-"));
			using (Option o = new Option())
			{
				o.Show();
				((ComboBox)Get(o, "comboBox1")).SelectedIndex = 2;
				((NumericUpDown)Get(o, "numericUpDown1")).Value = 14;
				Call(o, "button1_Click", null, null);
				Assert.Equal(DialogResult.OK, o.DialogResult);
				Assert.True(o.ModifyedDownLoad);
				Assert.False(o.ModifyedIpdlList);
				Assert.False(o.ModifyedText);
			}
			XmlDocument doc = new XmlDocument();
			// The profile is calriRio.xml in m_cdn.
			doc.Load(Path.Combine(f.m_cdn, "calriRio.xml"));
			Assert.Equal("2", doc.SelectSingleNode("/top/Profile/DownLoad/DispType").InnerText);
			Assert.Equal("14", doc.SelectSingleNode("/top/Profile/DownLoad/FontSize").InnerText);
			// keys left as they were are not written
			Assert.Null(doc.SelectSingleNode("/top/Profile/TextPrint"));
		}

		[Fact]
		public void RegistrationRefusesMadeUpCode()
		{
			string dn = NewDir("calristart-");
			Directory.CreateDirectory(dn);
			// A made-up registration code. sn is shown again in textBox2.
			File.WriteAllText(dn + "/AppInfo.xml", "<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo><name>calriRio</name><code>MPT01</code><sn>TEST-0001</sn><hk>ABCDEFGHIJ</hk><limit></limit></AppInfo>", sj);
			Form1 f = Init(dn);
			// documents numbered even need the registration, odd ones not
			Assert.False(f.CheckAppInfo("特開2004-123456"));
			Assert.True(f.CheckAppInfo("特開2004-123457"));

			using (SaveAppInfo sa = new SaveAppInfo())
			{
				sa.m_mode = 0;
				sa.Show();
				Assert.Equal("TEST-0001", ((TextBox)Get(sa, "textBox2")).Text);
				((TextBox)Get(sa, "textBox3")).Text = "ZYXWVUTSRQ";
				List<string> msgs = WithMessageBoxes(delegate { Call(sa, "button1_Click", null, null); });
				Assert.Contains("登録情報が正しくありません。", msgs);
			}
			// A refused code leaves the file's hk unchanged.
			Assert.Contains("ABCDEFGHIJ", File.ReadAllText(dn + "/AppInfo.xml", sj));
			Assert.False(f.m_ai.IsAppInfo());
		}

		[Fact]
		public void DbUpdateSetsUpDatabaseFolder()
		{
			Form1 f = Init(NewDir("calristart-"));
			// m_local makes DbUpdate create the database locally in textBox1's folder.
			f.m_local = true;
			string db = f.m_cdn + "/newdb";
			using (DbUpdate du = new DbUpdate())
			{
				du.Show();
				((TextBox)Get(du, "textBox1")).Text = db;
				((TextBox)Get(du, "textBox3")).Text = "JCodeDB";
				List<string> msgs = WithMessageBoxes(delegate { Call(du, "button1_Click", null, null); });
				Assert.Contains("データベースを作成しました。", msgs);
			}
			Assert.True(File.Exists(db + "/Cos.xml"));
			Assert.True(File.Exists(db + "/Organize/Tables.xml"));
			Assert.Equal(db, Xml.GetInstDb());
			// 0 from IsInitDb after the database is created.
			Assert.Equal(0, Xml.IsInitDb());
			Xml.CloseXmlServer();
		}

		[Fact]
		public void HelpOpensAndClosingSavesWindowPosition()
		{
			Form1 f = Init(NewDir("calristart-"));
			// TrimEnd drops a trailing '/' so joined paths get a single separator.
			f.m_cdn = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
			Call(f, "目次CToolStripMenuItem_Click", null, null);
			quaneTro.HelpForm hf = (quaneTro.HelpForm)Get(f, "m_hform");
			Assert.True(hf.Visible);
			Assert.True(File.Exists(Path.Combine(f.m_cdn, "Help/Help.htm")));
			hf.Close();

			f.StartPosition = FormStartPosition.Manual;
			f.SetBounds(30, 40, 500, 400);
			// Closing handlers are called directly. StartsWith allows for fields after the bounds.
			Call(f, "Form1_FormClosing", null, null);
			Call(f, "Form1_FormClosed", null, null);
			lantevioUtil u = new lantevioUtil("calriRio");
			Assert.StartsWith("30,40,500,400", u.GetProfileString("WindowRec", "Form1", ""));
		}

		[Fact]
		public void LayouterMenuStartsVelviLixOnTheExtractFolder()
		{
			string bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
			Form1 f = Init(NewDir("calristart-"));
			Directory.SetCurrentDirectory(bin);
			f.m_cdn = bin;
			Call(f, "抄録ﾚｲｱｳﾀｰLToolStripMenuItem_Click", null, null);
			string found = null;
			// Scans /proc up to 100 × 100 ms = 10 s. cmdline separates arguments with NUL,
			// replaced by spaces here. Processes that vanish while being read are ignored.
			for (int i = 0; i < 100 && found == null; i++)
			{
				System.Threading.Thread.Sleep(100);
				foreach (string d in Directory.GetDirectories("/proc"))
				{
					string cmd = "";
					try { cmd = File.ReadAllText(d + "/cmdline").Replace('\0', ' '); } catch { }
					if (cmd.Contains("velviLix.exe") && cmd.Contains("dn="))
					{
						found = cmd;
						// Killed so velviLix does not outlive the test.
						System.Diagnostics.Process.GetProcessById(Convert.ToInt32(Path.GetFileName(d))).Kill();
						break;
					}
				}
			}
			Assert.NotNull(found);
			// The folder argument is passed with a backslash.
			Assert.Contains(bin + "\\Extract", found);
		}
	}
}
