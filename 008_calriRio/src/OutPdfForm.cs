/*
 * Exports the documents in Docs on a background worker once the form is shown. When OutType is 0
 * it writes a Shift-JIS delimited text file; for any other value it builds PDFs from a layout. The
 * PDF path reads m_ppi.m_sInfo, which SetPpiPd fills, so SetPpiPd must run before the worker
 * starts. SLayoutPdf lays out a group of documents, SetPdfPage draws each page's objects, and
 * MakingPdf writes the accumulated objects to a file. The stop button sets ReqStop, which is
 * checked only between documents or groups, and the form closes when the worker completes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using quaneTro;
using SyriRel;
using System.IO;
using System.Text;
using Microsoft.VisualBasic;

namespace calriRio
{
	public partial class OutPdfForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// 0 selects the delimited text export; any other value selects PDF output.
		/// </summary>
		public int OutType = -1;
		public char OutKugiri = ',';
		public string OutDnFile = "";
		public bool OutWithDQ = false;
		/// <summary>
		/// OutItems and OutColumns run in parallel: a true entry i adds column name OutColumns[i]
		/// to the header and value dat[i+1] to each row, so OutColumns needs at least
		/// OutItems.Length entries.
		/// </summary>
		public bool[] OutItems = null;
		public string[] OutColumns = null;
		public bool OutAppend = false;
		/// <summary>
		/// Set on the UI thread by the stop button and read by the worker before each document or
		/// group, so the current one always finishes first.
		/// </summary>
		public bool ReqStop = false;
		/// <summary>
		/// Each element is a string[] whose element 0 is the document number and whose later
		/// elements are the field values.
		/// </summary>
		public System.Collections.ArrayList Docs = new ArrayList();
		public string m_layoutfile = "";
		public PrintPageInfo m_ppi = new PrintPageInfo();
		/// <summary>
		/// Scale factor set in SLayoutPdf; with left and right margins of 100 it is
		/// (2100-200)/2100, about 0.905.
		/// </summary>
		public float m_bai = 1;

		public string m_Doc = "";
		public string m_Msg = "";
		/// <summary>
		/// One-based counter shown as "n/total"; it is never reset within this form.
		/// </summary>
		public int CurDocNo = 1;
		public OutPdfForm()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
		}

		/// <summary>
		/// Touches controls, so the worker reaches it through Invoke.
		/// </summary>
		public void WriteStat()
		{
			textBox1.Text = m_Doc;
			textBox2.Text = m_Msg;
		}

		private void OutPdfForm_Shown(object sender, System.EventArgs e)
		{
			// Starting on Shown lets the form, including its stop button, appear before the work
			// begins.
			backgroundWorker1.RunWorkerAsync();
		}

		/// <summary>
		/// Resets m_ppi for sequential printing from page 1 with an effectively unlimited page
		/// count, then reads the three margins from the SLayoutPdf profile section, each defaulting
		/// to 100.
		/// </summary>
		public void SetPpiPd(SelectOutput soform , ListView lv)
		{
			m_ppi.m_mis.Clear();
			m_ppi.PrintStyle = 0;	//順次出力
			m_ppi.PrintType = 0; //印刷
			m_ppi.StartPage = 1;
			m_ppi.PrintPages = 999999999;

			soform.SetMis(m_ppi.m_mis , lv);
			// Built from m_layoutfile, so that field must be set before this call.
			m_ppi.m_sInfo = new SyourokuInfo(m_layoutfile);

			m_ppi.OutDn = soform.textBox1.Text;
			m_ppi.LayoutFile = soform.SelLayFile;

			m_ppi.TopMargin = Program.m_util.GetProfileInt("SLayoutPdf", "TopMargin" , 100);
			m_ppi.LeftMargin = Program.m_util.GetProfileInt("SLayoutPdf", "LeftMargin" , 100);
			m_ppi.RightMargin = Program.m_util.GetProfileInt("SLayoutPdf", "RightMargin" , 100);
		}


		public System.Collections.ArrayList GetLayoutData(string docnumber , int ino , System.Collections.ArrayList ar)
		{
			return ar;
		}
		
		public void WriteHeader(StreamWriter sr)
		{
			// The header always starts with a fixed "docno" column, and each selected column name
			// follows it with a separator in front.
			string Outs = "docno";
			for(int i=0;i<OutItems.Length;i++)
			{
				if(OutItems[i] == false) continue;
				Outs = Outs + OutKugiri + OutColumns[i];
			}
			sr.WriteLine(Outs);
		}

		public string DQItem(string dat)
		{
			if(OutWithDQ)
			{
				return "\""+dat+"\"";
			}
			else
			{
				return dat;
			}
		}
		public void WriteCsvLine(StreamWriter sr , string[] dat)
		{
			// The first output field joins parts 0 and 2 of the key from GetDocKey with "@" and is
			// quoted as one item.
			string[] docno = XmlUtil.GetDocKey(Program.m_form.m_pr , dat[0]);
			string outs = DQItem(docno[0]+"@"+docno[2]);
			for(int i=0;i<OutItems.Length;i++)
			{
				if(OutItems[i] == false) continue;
				outs = outs + OutKugiri + DQItem(dat[i+1]);
			}
			sr.WriteLine(outs);
		}

		public bool ExsitExpand()
		{
			for(int i=0;i<m_ppi.m_sInfo.m_items.Count;i++)
			{
				SyourokuInfo.SyourokuItem si = (SyourokuInfo.SyourokuItem)m_ppi.m_sInfo.m_items[i];
				if(si.expand) return true;
			}
			return false;
		}

		/// <summary>
		/// Returns false only when m_div is 1, some layout item has expand set, and PrintPages
		/// exceeds 1; DoWork then writes one PDF per document.
		/// </summary>
		public bool LayOneDocument()
		{
			if(m_ppi.m_sInfo.m_div == 1 && ExsitExpand() && m_ppi.PrintPages > 1)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Empty document numbers are skipped; otherwise the entry keeps the full number as title
		/// and takes ks and file from key parts 0 and 2.
		/// </summary>
		public void SetMi(SyourokuInfo sInfo ,  string docno)
		{
			if(docno == "") return;
			SyourokuInfo.SyourokuDoc resd = new SyourokuInfo.SyourokuDoc();

			string[] docno2 = XmlUtil.GetDocKey(Program.m_form.m_pr , docno);
			resd.title = docno;
			resd.ks = docno2[0];
			resd.file = docno2[2];
			sInfo.m_mis.Add(resd);
		}

		/// <summary>
		/// Only records with m_stat 512 are drawn; a record is skipped when no JPEG data comes back
		/// or GetJPEGSize returns nonzero, and cinv is 1 when param[2] is 0.
		/// </summary>
		public void DrawImagesFromObject(MakePdf mpdf ,myLayout.myLayoutObject mdobj)
		{
			DlClass dd = new DlClass();
			for(int i=0;i<mdobj.Recs.Count;i++)
			{
				if(mdobj.Recs[i].m_stat == 512)
				{
					myLayout.SubDrawInfo sd = (myLayout.SubDrawInfo)(object)mdobj.Recs[i].m_ss;
					byte[] jpg = dd.GetDDJpegData(sd.m_file , sd.m_ino);
					if(jpg == null)
					{
						continue;
					}
					int[] param = new int[6];
					int cinv = 0;
					if(mpdf.pdf.GetJPEGSize(jpg , param) != 0) continue;
					if(param[2] == 0) cinv = 1;
					// Layout coordinates are offset by the margin and then scaled, so x 0 with a
					// left margin of 100 and m_bai 0.905 lands at 90.
					mpdf.pdf.ShowPdfJpegBox(jpg , param[1] , param[0] , jpg.Length ,
						(int)((mdobj.Recs[i].m_x + m_ppi.LeftMargin)*m_bai) ,
						(int)((mdobj.Recs[i].m_y + m_ppi.TopMargin)*m_bai) ,
						(int)(mdobj.Recs[i].m_w * m_bai) ,
						(int)(mdobj.Recs[i].m_h * m_bai) ,
						cinv);
				}
			}
		}

		/// <summary>
		/// Joins consecutive character records that share a y into one string drawn at the first
		/// character's x; for example 'A' and 'B' at y 10 and then 'C' at y 20 draw "AB" and then
		/// "C". Because cury starts at -1, the first record always opens a run, and the last run is
		/// flushed after the loop.
		/// </summary>
		public void DrawLinesFromOjbect(MakePdf mpdf , myLayout.myLayoutObject mdobj)
		{
			int i;
			float curx=-1 , cury=-1;
			string curstr = null;
			for(i=0;i<mdobj.Recs.Count;i++)
			{
				if((object)mdobj.Recs[i].m_ss != null)
				{
					if(cury != mdobj.Recs[i].m_y)
					{
						if(curstr != null)
						{
							mpdf.pdf.ShowPdfTextBox(curstr , (int)((curx+m_ppi.LeftMargin)*m_bai) , (int)((cury + m_ppi.TopMargin)*m_bai) , 0 , 0 ,  "left" , "" , mpdf.font , (int)(mdobj.m_fs*m_bai));
							curstr = null;
						}
						curstr = curstr + ((char)(object)mdobj.Recs[i].m_ss).ToString();
						curx = mdobj.Recs[i].m_x;
						cury = mdobj.Recs[i].m_y;
					}
					else
					{
						curstr = curstr + ((char)(object)mdobj.Recs[i].m_ss).ToString();
					}
				}
			}
			if(curstr != null)
			{
				mpdf.pdf.ShowPdfTextBox(curstr , (int)((curx + m_ppi.LeftMargin)*m_bai) , (int)((cury + m_ppi.TopMargin)*m_bai) , 0 , 0 ,  "left" , "" , mpdf.font , (int)(mdobj.m_fs*m_bai));
			}
		}

		/// <summary>
		/// Type 1 objects draw images, type 6 draw text, type 5 draw a box, and every other type is
		/// ignored.
		/// </summary>
		public void SetPdfPage(MakePdf mpdf , myLayout.myLayoutPage mpage)
		{
			mpdf.StartPage();
			for(int i=0;i<mpage.Objects.Count;i++)
			{
				switch(mpage.Objects[i].m_type)
				{
					case 1:
						DrawImagesFromObject(mpdf , mpage.Objects[i]);
						break;
					case 6:
						DrawLinesFromOjbect(mpdf , mpage.Objects[i]);
						break;
					case 5:	//縦線を書く
						mpdf.pdf.ShowPdfDrawBox((int)((mpage.Objects[i].m_x + m_ppi.LeftMargin)*m_bai) , 
							(int)((mpage.Objects[i].m_y + m_ppi.TopMargin) * m_bai) , 
							(int)(mpage.Objects[i].m_w*m_bai) , 
							(int)(mpage.Objects[i].m_h*m_bai) , 1);
						break;
					default:
						break;
				}
			}
			mpdf.EndPage();
		}

		/// <summary>
		/// Nothing is written when makeBeginPDF returns null; otherwise PrintPages and CurPage
		/// track the count of objects written.
		/// </summary>
		public void MakingPdf(MakePdf mpdf ,  string fname)
		{
			StringUtil su = new StringUtil();
			PdfFile.makePdfInfo mpi = mpdf.pdf.makeBeginPDF(fname);
			if(mpi == null) return;

			if(mpdf.pdf.m_obj != null)
			{
				System.Collections.IEnumerator ie = mpdf.pdf.m_obj.GetEnumerator();
				m_ppi.PrintPages = mpdf.pdf.m_obj.Count;
				m_ppi.CurPage = 0;
				while(ie.MoveNext())
				{
					PdfObj po = (PdfObj)ie.Current;
					mpdf.pdf.makeObjPdf(mpi , po);
					m_ppi.CurPage++;
				}
			}
			mpdf.pdf.makeEndPDF(mpi);
		}

		public void SLayoutPdf(MakePdf mpdf , System.Collections.ArrayList docnos)
		{
			myLayout ds = new myLayout();
			// The page is 2100 by 2970 layout units, and the scale shrinks the whole page so that
			// its width minus both margins fits.
			this.m_bai = (2100 - m_ppi.LeftMargin - m_ppi.RightMargin)/(float)2100.0;
			m_ppi.lw = 2100;
			m_ppi.lh = 2970;
			ds.SetLayout((int)(m_ppi.lw) , (int)(m_ppi.lh) , 1);
			ds.TopMargin = m_ppi.TopMargin;
			ds.LeftMargin = m_ppi.LeftMargin;
			ds.m_cval = 1;

			DlClass dd = new DlClass();
			m_ppi.m_sInfo.m_mis.Clear();
			for(int i=0;i<docnos.Count;i++)
			{
				SetMi(m_ppi.m_sInfo , (string)docnos[i]);
			}
			if(m_ppi.m_sInfo.m_mis.Count > 0)
			{
				SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)m_ppi.m_sInfo.m_mis[0];
				m_Doc = sd.title;
				// CurDocNo advances once per call, so when a group holds several documents it
				// counts groups against a total of Docs.Count.
				m_Msg = CurDocNo.ToString()+"/"+Docs.Count.ToString();
				CurDocNo++;
				// This method runs on the worker thread, so status updates go through Invoke.
				this.Invoke(new WriteStatDelegate(WriteStat));
				SyourokuInfo sf = dd.GetLayXml(sd , m_ppi.m_sInfo);
				if(sf != null)
				{
					dd.SetLayoutByXml(ds , sf);
				}
				for(int i=0;i<ds.Pages.Count;i++)
				{
					SetPdfPage(mpdf , ds.Pages[i]);
				}
				m_ppi.CurPage++;
			}
		}

		/// <summary>
		/// Splits the documents into groups of div document numbers; five documents with div 2 give
		/// [d1,d2],[d3,d4],[d5], and a div of 0 or less puts every document in one group.
		/// </summary>
		public ArrayList DivDocNos(ArrayList Docs , int div)
		{
			ArrayList sv = new ArrayList();
			ArrayList cur = new ArrayList();
			for(int i=0;i<Docs.Count;i++)
			{
				string[] dar = (string[])Docs[i];
				cur.Add(dar[0]);
				if(cur.Count == div)
				{
					sv.Add(cur);
					cur = new ArrayList();
				}
			}
			if(cur.Count > 0)
			{
				sv.Add(cur);
			}
			return sv;
		}

		private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			/*出力前処理*/
			DlClass dd = new DlClass();
			if(OutType == 0)
			{
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
				// The header is written only when a new file is started, not when appending.
				StreamWriter sw = new StreamWriter(OutDnFile , OutAppend , enc);
				if(!OutAppend)
				{
					WriteHeader(sw);
				}

				for(int i=0;i<Docs.Count && !ReqStop;i++)
				{
					string[] d = (string[])Docs[i];
					m_Doc = d[0];
					WriteCsvLine(sw , d);
				}
				sw.Close();
			}
			else
			{
				string pFont = Program.m_util.GetProfileString("SLayoutPdf", "Font" , "ＭＳ ゴシック");

				// Each document gets its own MakePdf and a file named OutDn\LayoutFile-number.pdf
				// with "/" replaced by "-", so number "A/1" with layout "L" becomes "L-A-1.pdf".
				if(LayOneDocument() == false)
				{
					for(int i=0;i<Docs.Count && !ReqStop;i++)
					{
						MakePdf mpdf = new MakePdf();
						mpdf.Open(pFont);
						string[] d = (string[])Docs[i];
						string[] docno = XmlUtil.GetDocKey(Program.m_form.m_pr , d[0]);

						ArrayList ar = new ArrayList();
						ar.Add(d[0]);
						SLayoutPdf(mpdf , ar);
						MakingPdf(mpdf, m_ppi.OutDn +"\\"+ m_ppi.LayoutFile+"-"+d[0].Replace("/" , "-")+".pdf");
					}
				}
				else
				{
					// One MakePdf collects the pages of every group into a single file; after a
					// stop, the pages laid out so far are still written.
					MakePdf mpdf = new MakePdf();
					mpdf.Open(pFont);
					ArrayList sv = DivDocNos(Docs , m_ppi.m_sInfo.m_div);
					for(int i=0;i<sv.Count && !ReqStop;i++)
					{
						SLayoutPdf(mpdf , (ArrayList)sv[i]);
					}
					MakingPdf(mpdf , dd.MakeFileByDate(m_ppi.OutDn  ,m_ppi.LayoutFile ,".pdf"));
				}
			}
		}


		/// <summary>
		/// Wraps a MakePdf opened with the given font and nodan set to -1; the expected calls are
		/// StartPage, AddLayoutPage, EndPage, then GetPdfData, which closes the document. Both
		/// gaiji entries are null until assigned.
		/// </summary>
		public class PdfLayoutInfo
		{
			public int pver=0;
			public int orgpver=0;
			public ixriTecDoc mpd = new ixriTecDoc();
			public SyourokuInfo m_sInfo=null;
			public MakePdf mpdf = new MakePdf();
			public int font = -1;
			public byte[][] gaiji = new byte[2][];
			public PdfLayoutInfo(SyourokuInfo sInfo, string pfont)
			{
				this.m_sInfo = sInfo;
				this.mpdf.Open(pfont);
				this.mpdf.pdf.nodan = -1;
			}
			public void StartPage()
			{
				this.mpdf.StartPage();
			}
			public void AddLayoutPage(ArrayList items , int lno)
			{
				this.mpdf.SetPdfLayout(this.m_sInfo , items , lno , this.gaiji[0] , this.gaiji[1]);
			}
			public void EndPage()
			{
				this.mpdf.EndPage();
			}
			public byte[] GetPdfData()
			{
				byte[] dat = this.mpdf.Close();
				return dat;
			}
		}
		private delegate void WriteStatDelegate();

		private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			// Any worker error is shown first, and the form closes whether or not the worker
			// failed.
			if(e.Error != null)
			{
				MessageBox.Show(this, e.Error.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			this.Close();
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			ReqStop = true;
		}
	}
}
