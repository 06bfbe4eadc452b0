using System;
using System.Windows.Forms;
using quaneTro;
using static quaneTro.ixriTecDoc;

namespace calriRio
{
    // ダウンロード文献のテキスト表示
    public partial class DDText : Form
    {
        // 文献番号
        public string m_docnumber = "";
        // 書誌の表示項目を取る印刷フォーム（表示のたびには作らない）
        PrintingForm m_pf = null;

        public DDText()
        {
            InitializeComponent();
        }

        private void DDText_Load(object sender, EventArgs e)
        {
            Program.m_util.OpenWindowRec(this, "DDText");
        }

        private void DDText_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "DDText");
        }

        // 文献のテキストを作成
        public string MakeText(string docnumber)
        {
            // Returns an empty string when no saved document.xml exists for the number, so the
            // text box is cleared rather than left as it was.
            DlClass dlc = new DlClass();
            string text = dlc.GetSaveText(docnumber);
            if (text == "")
            {
                return "";
            }
            DocSdoInfo dsi = dlc.MakemyuPatDoc(text, null);

            // 書誌の表示項目
            if (m_pf == null)
            {
                // Created on first use only and reused for later documents; it is disposed
                // together with this form.
                m_pf = new PrintingForm();
                m_pf.m_pfile = Program.m_util;
                m_pf.m_cdn = Program.m_form.m_cdn;
            }
            m_pf.GetBijs(dsi);

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < dsi.Sdos.Count; i++)
            {
                DocSdoRec dsr = (DocSdoRec)dsi.Sdos[i];
                for (int j = 0; j < dsr.Items.Count; j++)
                {
                    DocSdoItem di = (DocSdoItem)dsr.Items[j];
                    if (di.Type == "EMI")
                    {
                        // Images become a placeholder with the ID padded to six digits, e.g. ID 12
                        // gives 【図000012】.
                        sb.Append("【図" + di.ID.ToString("000000") + "】\r\n");
                    }
                    else
                    {
                        sb.Append(XmlUtil.XmlToText(dlc.TrimTag(di.Text)));
                    }
                }
                // Each section ends with a line break so sections stay apart.
                sb.Append("\r\n");
            }
            return sb.ToString();
        }

        public void SetLayout(string docnumber)
        {
            m_docnumber = docnumber;
            this.Text = "テキスト表示 " + docnumber;
            richTextBox1.Text = MakeText(docnumber);
        }
    }
}
