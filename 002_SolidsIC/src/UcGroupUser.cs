using System;
using System.Windows.Forms;
using quaneTro;

namespace lorveVik
{
    public partial class UcGroupUser : UserControl
    {
        public UcGroupUser()
        {
            InitializeComponent();
        }

        private string[] m_dat;

        // XmlClass.LoginXmlDb が復号するパスワード
        public static string EncryptPasswd(string passwd, string login)
        {
            // The login is part of the encryption input, so the same login must be given when the
            // password is re-encrypted.
            return new JcPasswd().EncryptPasswd(passwd, login, "LOCAL_PASSWORD_KEY_PLACEHOLDER");
        }

        public void SetData(string[] dat)
        {
            m_dat = dat;
            textBox1.Text = dat[2];
            textBox2.Text = dat[3];
            // The stored password is never shown. A blank box on update keeps it unchanged.
            textBox3.Text = "";
            UcGroup.SelectLevel(comboBox1, dat[5]);
            textBox4.Text = dat[6];
            textBox5.Text = dat[7];
            textBox6.Text = dat[8];
        }

        // 更新(パスワードは入力したときだけ変更する)
        private void button1_Click(object sender, EventArgs e)
        {
            m_dat[3] = textBox2.Text;
            if (textBox3.Text != "")
            {
                // The login box is read-only, so m_dat[2] is the same login used when the user was
                // created.
                m_dat[4] = EncryptPasswd(textBox3.Text, m_dat[2]);
            }
            m_dat[5] = UcGroup.GetLevel(comboBox1);
            m_dat[6] = textBox4.Text;
            m_dat[7] = textBox5.Text;
            m_dat[8] = textBox6.Text;
            Program.m_xmlclass.SaveData("Organize", "user", m_dat);
            // The node shows the name, matching the label that AddNode creates.
            Program.m_form.treeView1.SelectedNode.Text = m_dat[3];
            textBox3.Text = "";
        }

        // 削除
        private void button2_Click(object sender, EventArgs e)
        {
            // The row is not removed directly. It is saved with "Del" in index 0.
            m_dat[0] = "Del";
            Program.m_xmlclass.SaveData("Organize", "user", m_dat);
            Program.m_form.treeView1.SelectedNode.Remove();
        }
    }
}
