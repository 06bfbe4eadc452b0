using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace calriRio
{
	/// <summary>
	/// データベースメンテナンス
	/// </summary>
	public partial class DbUpdate : Form
	{
		public DbUpdate()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Maps IsInitDb codes 0, -2, -3 and -4 to messages; any other code, or a server that is
		/// not open, gives an empty status.
		/// </summary>
		public string GetDbState()
		{
			if (Program.m_xmlclass.IsOpenXmlServer() == false)
				return "";
			int i = Program.m_xmlclass.IsInitDb();
			if (i == 0)
				return "データベースは作成済みです。";
			if (i == -2)
				return "データベースが設定されていません。";
			if (i == -3)
				return "データベースフォルダがありません。";
			if (i == -4)
				return "データベースが作成されていません。";
			return "";
		}

		private void DbUpdate_Load(object sender, EventArgs e)
		{
			textBox1.Text = Program.m_xmlclass.GetInstDb();
			// Default port, kept when the environment file has no channel or no port element.
			textBox2.Text = "29345";
			XmlDocument doc = Program.m_xmlclass.GetInstEnv();
			if (doc != null)
			{
				XmlNode cnode = doc.SelectSingleNode("/serviceenv/channels/channel");
				if (cnode != null)
				{
					textBox2.Text = XmlUtil.GetInnerText(cnode, "port", "29345");
					textBox3.Text = XmlUtil.GetInnerText(cnode, "name", "");
				}
			}
			label4.Text = GetDbState();
		}

		private void button3_Click(object sender, EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.SelectedPath = textBox1.Text;
			if (fbd.ShowDialog() == DialogResult.OK)
			{
				textBox1.Text = fbd.SelectedPath;
			}
		}

		//サーバ（ローカルのときはこのＰＣ）のデータベースを切り替える
		public bool SetServerDb(string dn)
		{
			// In local mode, or with no open server, the server is (re)created and dn is not used;
			// only an open remote server is switched with InitDb.
			if (Program.m_form.m_local == true || Program.m_xmlclass.IsOpenXmlServer() == false)
			{
				if (Program.m_xmlclass.IsOpenXmlServer() == true)
					Program.m_xmlclass.CloseXmlServer();
				return Program.m_xmlclass.CreateXmlServer("MPT01");
			}
			return Program.m_xmlclass.InitDb(dn);
		}

		//データベースを作成する
		private void button1_Click(object sender, EventArgs e)
		{
			string dn = textBox1.Text;
			if (dn == "")
			{
				MessageBox.Show("データベースフォルダを入力してください。");
				return;
			}
			if (Directory.Exists(dn) == false)
				Directory.CreateDirectory(dn);
			// SetServerDb runs only after InitJCodeDB succeeds, since || stops at the first false.
			if (Program.m_xmlclass.InitJCodeDB(dn, textBox2.Text, textBox3.Text) == false || SetServerDb(dn) == false)
			{
				MessageBox.Show("データベースの作成に失敗しました。");
				return;
			}
			label4.Text = GetDbState();
			MessageBox.Show("データベースを作成しました。");
		}

		//既存のデータベースを設定する
		private void button4_Click(object sender, EventArgs e)
		{
			string dn = textBox1.Text;
			// A folder counts as an existing database only if it holds Cos.xml.
			if (Directory.Exists(dn) == false || File.Exists(dn + "\\Cos.xml") == false)
			{
				MessageBox.Show("データベースがありません。");
				return;
			}
			if (Program.m_xmlclass.SetInstDb(dn, textBox2.Text, textBox3.Text) == false || SetServerDb(dn) == false)
			{
				MessageBox.Show("データベースの設定に失敗しました。");
				return;
			}
			label4.Text = GetDbState();
			MessageBox.Show("データベースを設定しました。");
		}
	}
}
