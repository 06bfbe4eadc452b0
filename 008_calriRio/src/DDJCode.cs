using System;
using System.Windows.Forms;
using quaneTro;

namespace calriRio
{
    // 文献の自社コード
    public partial class DDJCode : Form
    {
        // 文献番号
        public string m_docnumber = "";
        // 自社コードの項目と値
        public string[][] m_paths = null;
        /// <summary>
        /// Parallel to m_paths: 0 Upd, 1 ID, 2 docno, then one value per grid row, so row i maps to
        /// index i + 3.
        /// </summary>
        public string[] m_data = null;

        public DDJCode()
        {
            InitializeComponent();
        }

        private void DDJCode_Load(object sender, EventArgs e)
        {
            Program.m_util.OpenWindowRec(this, "DDJCode");
        }

        private void DDJCode_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "DDJCode");
        }

        // 文献の自社コードを表示
        public void SetLayout(string docnumber)
        {
            m_docnumber = docnumber;
            textBox1.Text = docnumber;
            dataGridView1.Rows.Clear();
            m_paths = Program.m_xmlclass.GetPathInfo("JCode", "keys", null);
            // m_data stays null here, which makes Save do nothing.
            if (m_paths == null || docnumber == "")
            {
                m_data = null;
                return;
            }
            m_data = Program.m_xmlclass.GetData("JCode", "keys", m_paths, "docno", docnumber);
            if (m_data == null)
            {
                // With no stored record yet, a new one is built; it is stored only on Save.
                m_data = Program.m_xmlclass.MakeJCodeData(docnumber, m_paths);
            }
            // 0:Upd 1:ID 2:docno
            for (int i = 3; i < m_paths.Length && i < m_data.Length; i++)
            {
                dataGridView1.Rows.Add(m_paths[i][1], m_data[i]);
            }
        }

        // 保存
        private void button1_Click(object sender, EventArgs e)
        {
            if (m_data == null)
            {
                return;
            }
            // Commits a cell still being edited so its text is included.
            dataGridView1.EndEdit();
            for (int i = 0; i < dataGridView1.Rows.Count; i++)
            {
                object val = dataGridView1.Rows[i].Cells[1].Value;
                // An empty cell is saved as "".
                m_data[i + 3] = (val == null) ? "" : val.ToString();
            }
            if (Program.m_xmlclass.SaveData("JCode", "keys", m_data) < 0)
            {
                MessageBox.Show("自社コードの保存に失敗しました。");
                return;
            }
            // Reloads so the grid shows the stored values.
            SetLayout(m_docnumber);
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
