using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using quaneTro;
using SyriRel;
using static quaneTro.ixriTecDoc;

namespace calriRio
{
    // ダウンロード文献の簡易抄録表示（本文・図面・図面リンク）
    public partial class KLayout : Form
    {
        // 文献番号
        public string m_docnumber = "";
        // 項目（SDO）
        private ArrayList m_sdos = new ArrayList();
        // 図面の見出し（図１など）とイメージID
        private Hashtable m_zus = new Hashtable();
        private bool m_zuover = false;
        // 図面のイメージ（イメージID→Image、文献ごとに一度だけ読み込む）
        private Hashtable m_imgs = new Hashtable();

        public KLayout()
        {
            InitializeComponent();
            myLayout1.m_Sample = true;
            myLayout1.ZuLink = true;
            myLayout1.ItemPaint += new myLayout.myLayoutItemPaint(myLayout1_ItemPaint);
            myLayout1.ZuOver += new myLayout.myLayoutZuOver(myLayout1_ZuOver);
            myLayout1.ZuClick += new myLayout.myLayoutZuClick(myLayout1_ZuClick);
            myLayout1.MouseMove += new MouseEventHandler(myLayout1_MouseMove);
        }

        private void KLayout_Load(object sender, EventArgs e)
        {
            Program.m_util.OpenWindowRec(this, "KLayout");
        }

        private void KLayout_FormClosing(object sender, FormClosingEventArgs e)
        {
            Program.m_util.SaveWindowRec(this, "KLayout");
        }

        // 図面番号を半角の「図n」にする
        public string ToZuban(string ss)
        {
            ss = ss.Replace("【", "").Replace("】", "").Trim();
            // 説明付きの見出し（図２振動制御のブロック図）は先頭の図番号まで
            int n = ss.StartsWith("図") ? 1 : ss.Length;
            while (n < ss.Length && myLayout1.IsNumber(ss[n]))
            {
                n++;
            }
            return myLayout1.ToHankakuZuban(ss.Substring(0, n));
        }

        // 文献を表示
        public void SetLayout(string docnumber)
        {
            m_docnumber = docnumber;
            this.Text = "簡易抄録表示 " + docnumber;
            myLayout1.ClearData();
            m_sdos.Clear();
            m_zus.Clear();
            m_imgs.Clear();
            comboBox1.Items.Clear();

            DlClass dlc = new DlClass();
            string text = dlc.GetSaveText(docnumber);
            if (text != "")
            {
                int fs = Program.m_util.GetProfileInt("DownLoad", "FontSize", 9);
                string fnt = myLayout1.m_fnt;
                myLayout1.SetLayout(myLayout1.Width, myLayout1.Height, 1);

                DocSdoInfo dsi = dlc.MakemyuPatDoc(text, null);
                System.Xml.XmlNode drj = dlc.GetDrjImageNos(dsi);
                if (drj != null)
                {
                    for (int i = 0; i < drj.ChildNodes.Count; i++)
                    {
                        string zu = ToZuban(XmlUtil.GetInnerText(drj.ChildNodes[i], "Title", ""));
                        if (zu != "" && !m_zus.ContainsKey(zu))
                        {
                            m_zus[zu] = XmlUtil.GetInnerInt(drj.ChildNodes[i], "Id", -1);
                        }
                    }
                }

                for (int i = 0; i < dsi.Sdos.Count; i++)
                {
                    DocSdoRec dsr = (DocSdoRec)dsi.Sdos[i];
                    string txt = "";
                    for (int j = 0; j < dsr.Items.Count; j++)
                    {
                        DocSdoItem di = (DocSdoItem)dsr.Items[j];
                        if (di.Type == "EMI")
                        {
                            if (txt != "")
                            {
                                myLayout1.DrawDispText(txt, fs, fs + 4, 0, fnt, dsr.Sdo, null, null);
                                txt = "";
                            }
                            DrawImage(di.ID, dsr.Sdo);
                        }
                        else
                        {
                            txt += di.Text;
                        }
                    }
                    if (txt != "")
                    {
                        myLayout1.DrawDispText(txt, fs, fs + 4, 0, fnt, dsr.Sdo, null, null);
                    }
                    m_sdos.Add(dsr.Sdo);
                    comboBox1.Items.Add(PatUtil.SdoName(dsr.Sdo));
                }
            }
            myLayout1.Refresh();
        }

        // 図面のイメージ（なければnull）
        private Image GetImage(int ino)
        {
            if (!m_imgs.ContainsKey(ino))
            {
                byte[] bp = new DlClass().GetDDImageData(m_docnumber, ino);
                m_imgs[ino] = bp == null ? null : Image.FromStream(new MemoryStream(bp));
            }
            return (Image)m_imgs[ino];
        }

        // 図面を配置
        private void DrawImage(int ino, string sdo)
        {
            Image img = GetImage(ino);
            if (img == null)
            {
                return;
            }
            int w = img.Width;
            if (w > myLayout1.Width - 80)
            {
                w = myLayout1.Width - 80;
            }
            myLayout1.DrawDispImage(ino, img.Width, img.Height, w, img.Height * w / img.Width, -1, 0);
            myLayout.myLayoutPage mlp = myLayout1.Pages[myLayout1.CurPage];
            mlp.Objects[mlp.Objects.Count - 1].m_sdo = sdo;
        }

        // 図面の描画
        void myLayout1_ItemPaint(object sender, PaintEventArgs e)
        {
            myLayout.SubDrawInfo sdi = (myLayout.SubDrawInfo)sender;
            Image img = GetImage(sdi.m_ino);
            if (img != null)
            {
                e.Graphics.DrawImage(img, e.ClipRectangle);
            }
        }

        void myLayout1_ZuOver(object sender, MouseEventArgs e)
        {
            m_zuover = true;
        }

        void myLayout1_MouseMove(object sender, MouseEventArgs e)
        {
            myLayout1.Cursor = m_zuover ? Cursors.Hand : Cursors.Default;
            m_zuover = false;
        }

        // 図面リンクのイメージID
        public string GetZuImageId(myLayout.myLayoutRec rec)
        {
            if (rec.aLink != null)
            {
                DlClass dlc = new DlClass();
                string id = dlc.GetImageNoByHref(rec.aLink);
                if (id != rec.aLink)
                {
                    return id;
                }
            }
            if (rec.zuText != null && m_zus.ContainsKey(rec.zuText))
            {
                return ((int)m_zus[rec.zuText]).ToString("000000");
            }
            return "";
        }

        // 図面リンクで図面ウインドウに表示
        void myLayout1_ZuClick(object sender, MouseEventArgs e)
        {
            string id = GetZuImageId((myLayout.myLayoutRec)sender);
            if (id == "")
            {
                return;
            }
            DDImage di = (DDImage)Program.m_form.GetForm("DDImage");
            if (di == null)
            {
                Program.m_form.OpenDDImage();
                di = (DDImage)Program.m_form.GetForm("DDImage");
            }
            if (di.m_docnumber != m_docnumber)
            {
                di.SetLayout(m_docnumber);
            }
            di.ChageImage(id);
            di.Activate();
        }

        // 項目へ移動
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBox1.SelectedIndex > -1)
            {
                myLayout1.JumpSdo((string)m_sdos[comboBox1.SelectedIndex]);
                myLayout1.Refresh();
            }
        }

        // 前を検索
        private void button1_Click(object sender, EventArgs e)
        {
            if (textBox1.Text != "")
            {
                myLayout1.FindString(textBox1.Text, 1);
                myLayout1.Refresh();
            }
        }

        // 次を検索
        private void button2_Click(object sender, EventArgs e)
        {
            if (textBox1.Text != "")
            {
                myLayout1.FindString(textBox1.Text, 0);
                myLayout1.Refresh();
            }
        }
    }
}
