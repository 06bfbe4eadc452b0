using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using quaneTro;

namespace lorveVik
{
    public partial class Login : Form
    {
        public Login()
        {
            InitializeComponent();
        }

        private string m_contract = "";

        private void Login_Load(object sender, EventArgs e)
        {
            textBox1.Text = Program.m_form.m_login;
            checkBox1.Checked = Program.m_form.m_local;

            // 契約のある環境では契約パスワードを求める
            string fnm = Program.m_form.m_cdn + "\\serviceenv.xml";
            if (File.Exists(fnm))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(fnm);
                m_contract = XmlUtil.GetInnerText(doc, "/serviceenv/adm", "");
            }
            textBox3.Enabled = (m_contract != "");
        }

        // 新しいデータベースを作り、入力したログインを管理者として登録する
        public bool MakeDb()
        {
            string dn = Program.m_xmlclass.GetDbPath(Program.m_form.m_cdn);
            if (dn == "")
            {
                return false;
            }
            if (!Directory.Exists(dn))
            {
                Directory.CreateDirectory(dn);
            }
            if (!Program.m_xmlclass.InitDb(dn))
            {
                return false;
            }
            Program.m_xmlclass.InitTable("Organize", "組織", "user", "ユーザ");
            Program.m_xmlclass.InitTable("Organize", "組織", "group", "グループ");
            Program.m_xmlclass.InitTable("JCode", "独自コード", "keys", "独自コード");
            Program.m_xmlclass.InitTable("JCode", "独自コード", "comment", "コメント");

            string passwd = UcGroupUser.EncryptPasswd(Program.m_form.m_passwd, Program.m_form.m_login);
            string[] dat = Program.m_xmlclass.MakePMain(Program.m_form.m_login, passwd, "", "", "");
            return Program.m_xmlclass.SaveData("Organize", "user", dat) > -1;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Program.m_form.m_login = textBox1.Text;
            Program.m_form.m_passwd = textBox2.Text;
            Program.m_form.m_local = checkBox1.Checked;

            if (Program.m_xmlclass.OpenXmlServer("localhost", "29345", Program.m_form.m_local, "WPT01"))
            {
                if (m_contract != "")
                {
                    Program.m_xmlclass.SetContactInfo(m_contract, textBox3.Text);
                }
                if (Program.m_xmlclass.IsInitDb() != 0)
                {
                    if (MessageBox.Show("データベースが作成されていません。作成して、このログインを管理者として登録しますか？", "検索代行管理", MessageBoxButtons.YesNo) != DialogResult.Yes)
                    {
                        return;
                    }
                    if (!MakeDb())
                    {
                        MessageBox.Show("データベースの作成に失敗しました。serviceenv.xml のデータベースを確認してください。");
                        return;
                    }
                }
            }

            if (Program.m_form.LoginFunc())
            {
                this.DialogResult = DialogResult.OK;
            }
        }
    }
}
