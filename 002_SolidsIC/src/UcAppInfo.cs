using System;
using System.Windows.Forms;

namespace lorveVik
{
    public partial class UcAppInfo : UserControl
    {
        public UcAppInfo()
        {
            InitializeComponent();
        }

        private XmlClass.TohInfo m_ti;

        public void SetParam()
        {
            m_ti = Program.m_xmlclass.GetTohInfo();
            if (m_ti == null)
            {
                m_ti = new XmlClass.TohInfo();
            }
            textBox5.Text = string.Join("", (string[])m_ti.versions.ToArray(typeof(string)));
            textBox1.Text = m_ti.code;
            textBox2.Text = m_ti.sn;
            textBox3.Text = m_ti.hk;
            textBox4.Text = m_ti.limit;
        }

        // 発行コードが正しいときだけ登録する
        public bool Regist()
        {
            zenvatroAppInfo ai = new zenvatroAppInfo();
            if (!ai.CheckHkCode(textBox1.Text, textBox2.Text, textBox3.Text, textBox4.Text))
            {
                return false;
            }
            m_ti.code = textBox1.Text;
            m_ti.sn = textBox2.Text;
            m_ti.hk = textBox3.Text;
            m_ti.limit = textBox4.Text;
            return Program.m_xmlclass.SaveTohInfo(m_ti);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (Regist())
            {
                MessageBox.Show("登録しました。");
            }
            else
            {
                MessageBox.Show("発行コードが正しくありません。");
            }
        }
    }
}
