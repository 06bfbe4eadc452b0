using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace calriRio
{
	/// <summary>
	/// ＪＣｏｄｅサーバへのログイン
	/// </summary>
	public partial class OpenLogin : Form
	{
		public OpenLogin()
		{
			InitializeComponent();
		}

		//サービス設定ファイルのポート
		public string GetServicePort()
		{
			string port = "29345";
			XmlDocument doc = Program.m_xmlclass.GetInstEnv();
			if (doc != null)
			{
				XmlNode pnode = doc.SelectSingleNode("/serviceenv/channels/channel/port");
				if (pnode != null && pnode.InnerText != "")
				{
					port = pnode.InnerText;
				}
			}
			return port;
		}

		private void OpenLogin_Load(object sender, EventArgs e)
		{
			textBox1.Text = Program.m_util.GetProfileString("OpenLogin", "Login", "");
			checkBox1.Checked = Program.m_form.m_local;

			//保存したパスワード
			XmlNode node = Program.m_form.m_doc.SelectSingleNode("/top/LoginInfo/Passwd");
			// The login name is an input to the decryption, so the saved password is restored only
			// when a login name was loaded too.
			if (node != null && node.InnerText != "" && textBox1.Text != "")
			{
				textBox2.Text = Program.m_util.DecryptPasswd(node.InnerText, textBox1.Text, "LOCAL_PASSWORD_KEY_PLACEHOLDER");
				checkBox2.Checked = true;
			}
		}

		private void button1_Click(object sender, EventArgs e)
		{
			Program.m_form.m_local = checkBox1.Checked;

			string host = Program.m_util.GetProfileString("OpenLogin", "Host", "localhost");
			// The port comes from the "Port" profile entry first, then from the service settings
			// file, and otherwise from the default in GetServicePort.
			string port = Program.m_util.GetProfileString("OpenLogin", "Port", GetServicePort());
			if (Program.m_xmlclass.OpenXmlServer(host, port, Program.m_form.m_local, "MPS01") == false)
			{
				MessageBox.Show("サーバに接続できません。サーバ管理者に確認してください。");
				return;
			}

			string[] dat = null;
			if (Program.m_xmlclass.LoginXmlDb(textBox1.Text, textBox2.Text, ref dat) == false)
			{
				// Drop the connection opened above; the dialog stays open for another try.
				Program.m_xmlclass.CloseXmlServer();
				MessageBox.Show("ログインまたはパスワードが違います。");
				return;
			}

			Program.m_form.m_login = textBox1.Text;
			Program.m_form.m_passwd = textBox2.Text;
			// A successful login is expected to return at least four items.
			Program.m_form.m_name = dat[3];

			//登録情報
			XmlClass.TohInfo ti = Program.m_xmlclass.GetTohInfo();
			if (ti != null)
			{
				Program.m_form.m_sv_code = ti.code;
				Program.m_form.m_sv_sn = ti.sn;
				Program.m_form.m_sv_limit = ti.limit;
			}

			Program.m_util.WriteProfileString("OpenLogin", "Login", textBox1.Text);
			if (checkBox2.Checked)
				Program.m_form.SavePasswd(Program.m_util.EncryptPasswd(textBox2.Text, textBox1.Text, "LOCAL_PASSWORD_KEY_PLACEHOLDER"));
			else
				Program.m_form.SavePasswd("");

			this.DialogResult = DialogResult.OK;
		}
	}
}
