using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using quaneTro;
using SyriRel;

namespace calriRio
{
    // ダウンロード文献の抄録表示
    public partial class SLayoutForm : Form
    {
        // 文献番号
        public string m_docnumber = "";
        // 抄録レイアウト
        public SyourokuInfo m_sInfo = null;
        // 図面のイメージ（文献番号とイメージID→Image、文献ごとに一度だけ読み込む）
        private System.Collections.Hashtable m_imgs = new System.Collections.Hashtable();

        public SLayoutForm()
        {
            InitializeComponent();
            myLayout1.m_Sample = true;
            myLayout1.ItemPaint += new myLayout.myLayoutItemPaint(myLayout1_ItemPaint);
            // The layout is read only here. A changed option takes effect only after SetLayoutFile
            // is called again.
            SetLayoutFile();
        }

        private void SLayoutForm_Load(object sender, EventArgs e)
        {
            Program.m_util.OpenWindowRec(this, "SLayoutForm");
        }

        private void SLayoutForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "SLayoutForm");
        }

        // 抄録レイアウトファイル名を取得（オプションで選んだ"Extract\\ファイル名"、なければ抄録レイアウターのExtractフォルダの最初のもの）
        public static string GetLayoutFile()
        {
            string fname = Program.m_util.GetProfileString("DownLoad", "SLayoutFile", "");
            if (fname != "")
            {
                // The option value is relative to m_cdn.
                return Program.m_form.m_cdn + "\\" + fname;
            }
            string[] fs = SelectPrint.GetExtractFiles(Program.m_form.m_cdn);
            if (fs.Length > 0)
            {
                return fs[0];
            }
            // An empty result leaves m_sInfo null, and SetLayout then shows nothing.
            return "";
        }

        // 抄録レイアウトを読み込む
        public void SetLayoutFile()
        {
            m_sInfo = null;
            string fname = GetLayoutFile();
            if (fname != "" && File.Exists(fname))
            {
                m_sInfo = new SyourokuInfo(fname);
            }
        }

        // 文献を抄録レイアウトで表示
        public void SetLayout(string docnumber)
        {
            m_docnumber = docnumber;
            this.Text = "抄録表示 " + docnumber;
            myLayout1.ClearData();
            m_imgs.Clear();
            if (m_sInfo != null && docnumber != "")
            {
                DlClass dlc = new DlClass();
                myLayout1.SetLayout(myLayout1.Width, myLayout1.Height, 1);
                // Cleared so that the layout holds only this document.
                m_sInfo.m_mis.Clear();
                SyourokuInfo.SyourokuDoc sd = new SyourokuInfo.SyourokuDoc();
                string[] arr_pat = XmlUtil.GetDocKey(Program.m_form.m_pr, docnumber);
                sd.title = docnumber;
                // Index 0 is used as ks and index 2 as file. A null result leaves them unset.
                if (arr_pat != null)
                {
                    sd.ks = arr_pat[0];
                    sd.file = arr_pat[2];
                }
                m_sInfo.m_mis.Add(sd);
                SyourokuInfo si = dlc.GetLayXml(sd, m_sInfo);
                dlc.SetLayoutByXml(myLayout1, si);
            }
            myLayout1.Refresh();
        }

        // 図面の描画
        void myLayout1_ItemPaint(object sender, PaintEventArgs e)
        {
            myLayout.SubDrawInfo sdi = (myLayout.SubDrawInfo)sender;
            string key = sdi.m_file + "\t" + sdi.m_ino;
            if (!m_imgs.ContainsKey(key))
            {
                byte[] bp = new DlClass().GetDDImageData(sdi.m_file, sdi.m_ino);
                // A null result is cached as well, so a missing image is not fetched again on
                // every paint.
                m_imgs[key] = bp == null ? null : Image.FromStream(new MemoryStream(bp));
            }
            Image img = (Image)m_imgs[key];
            if (img != null)
            {
                // Fits the image to the clip height keeping its aspect ratio, and fits it to the
                // width if it would be too wide. Example: a 200x100 clip with a 400x100 image
                // gives 400, which is too wide, so the size becomes 200x50.
                int width = e.ClipRectangle.Height * img.Width / img.Height;
                int height = e.ClipRectangle.Height;
                if (width > e.ClipRectangle.Width)
                {
                    width = e.ClipRectangle.Width;
                    height = e.ClipRectangle.Width * img.Height / img.Width;
                }
                e.Graphics.DrawImage(img, new Rectangle(e.ClipRectangle.X, e.ClipRectangle.Y, width, height));
            }
        }
    }
}
