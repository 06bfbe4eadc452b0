using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace lorveVik
{
    public partial class UcDataJCode : UserControl
    {
        public UcDataJCode()
        {
            InitializeComponent();
        }

        public void SetParam()
        {
            string[][] dats = Program.m_xmlclass.GetAllDatas("JCode", "keys", null);
            label1.Text = "自社コード " + (dats == null ? 0 : dats.Length).ToString() + " 件";
        }

        // 1行目に項目コード、2行目から1件1行のタブ区切り(Shift_JIS)
        public void ExportFile(string fname)
        {
            string[][] paths = Program.m_xmlclass.GetJCodePaths();
            string[][] dats = Program.m_xmlclass.GetAllDatas("JCode", "keys", paths);
            using (StreamWriter sw = new StreamWriter(fname, false, Encoding.GetEncoding("shift_jis")))
            {
                string[] line = new string[paths.Length - 2];
                for (int n = 2; n < paths.Length; n++)
                {
                    line[n - 2] = paths[n][0];
                }
                sw.WriteLine(string.Join("\t", line));
                if (dats != null)
                {
                    for (int i = 0; i < dats.Length; i++)
                    {
                        Array.Copy(dats[i], 2, line, 0, line.Length);
                        sw.WriteLine(string.Join("\t", line));
                    }
                }
            }
        }

        public void ImportFile(string fname)
        {
            string[][] paths = Program.m_xmlclass.GetJCodePaths();
            string[] lines = File.ReadAllLines(fname, Encoding.GetEncoding("shift_jis"));
            if (lines.Length < 2)
            {
                return;
            }
            string[] codes = lines[0].Split('\t');
            ArrayList ar = new ArrayList();
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cols = lines[i].Split('\t');
                if (cols[0] == "")
                {
                    continue;
                }
                string[] dat = Program.m_xmlclass.MakeJCodeData("");
                for (int c = 0; c < codes.Length && c < cols.Length; c++)
                {
                    for (int n = 2; n < paths.Length; n++)
                    {
                        if (paths[n][0] == codes[c])
                        {
                            dat[n] = cols[c];
                        }
                    }
                }
                ar.Add(dat);
            }
            string[][] dats = (string[][])ar.ToArray(typeof(string[]));
            // 登録済みのドキュメントＮｏは更新、それ以外は追加
            Program.m_xmlclass.SetIdsByDatas("JCode", "keys", dats, 2);
            Program.m_xmlclass.SaveDatas("JCode", "keys", paths, dats);
        }

        private void button1_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "タブ区切りテキスト (*.txt)|*.txt|すべてのファイル (*.*)|*.*";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ExportFile(dlg.FileName);
                MessageBox.Show("出力しました。");
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "タブ区切りテキスト (*.txt)|*.txt|すべてのファイル (*.*)|*.*";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                ImportFile(dlg.FileName);
                SetParam();
                MessageBox.Show("入力しました。");
            }
        }
    }
}
