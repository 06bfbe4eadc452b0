using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using calriRio;
using Xunit;
using static Tests.TestUtil;

namespace Tests
{
	// calriRio's printing (抄録, text, list) on the PDF queue and its export (CSV, 抄録 PDF)
	public class CalriRioPrintTests
	{
		static Encoding sj = Encoding.GetEncoding(932);

		// a fresh calriRio in its own folder with the shipped 抄録 layout and three downloaded documents
		static string Init()
		{
			string dn = NewDir("calriprint-");
			Directory.SetCurrentDirectory(dn);
			Directory.CreateDirectory(dn + "/Extract");
			// style 0 (抄録) prints with this layout, copied from the build output.
			File.Copy(AppDomain.CurrentDomain.BaseDirectory + "/Extract/Syouroku.xml", dn + "/Extract/Syouroku.xml");
			SetProgram("m_util", new lantevioUtil("calriRio"));
			SetProgram("m_xmlclass", new XmlClass());
			Form1 f = new Form1();
			f.m_cdn = dn;
			// PatReki keeps its file inside the test folder.
			f.m_pr = new quaneTro.PatReki(dn + "/PatDocReki.xml");
			SetProgram("m_form", f);

			string sd = dn + "/SaveDData/";
			Write(sd + "特開2004-123456/document.xml", "<SDO id=\"BIJ\">(11)【公開番号】特開2004-123456(P2004-123456A)<BR/>(54)【発明の名称】画像処理装置<BR/></SDO>"
				+ "<SDO id=\"ABJ\">(57)【要約】<BR/>【課題】輪郭を抽出する。<BR/></SDO>"
				+ "<SDO id=\"DEJ\">【０００１】<BR/>図１は構成を示す。<BR/></SDO>"
				+ "<SDO id=\"DRJ\">【図１】<BR/><IMG src=\"/i/1.gif\" alt=\"【図１】 ID=000001\" width=\"40\" height=\"30\"/><BR/></SDO>");
			Write(sd + "再表2004-012345/document.xml", "<SDO id=\"BIJ\">(11)【国際公開番号】WO2004/012345<BR/>(54)【発明の名称】液体噴射ヘッド<BR/></SDO>"
				+ "<SDO id=\"ABJ\">(57)【要約】<BR/>ノズル板に圧力室を設ける。<BR/></SDO>");
			Write(sd + "特許3456789/document.xml", "<SDO id=\"BIJ\">(11)【特許番号】特許第3456789号<BR/>(54)【発明の名称】半導体装置の製造方法<BR/></SDO>");
			using (Bitmap b = new Bitmap(40, 30))
			{
				b.Save(sd + "特開2004-123456/000001.gif", ImageFormat.Gif);
			}
			return dn;
		}

		// the download list as DDList shows it, all rows selected
		static ListView MakeList(Form host)
		{
			ListView lv = new ListView();
			lv.View = View.Details;
			lv.Columns.Add("文献番号");
			lv.Columns.Add("発明の名称");
			lv.Columns.Add("ダウンロード日時");
			// Rows as DDList shows them: the 再表 number is in slash form while its folder uses a
			// hyphen.
			string[][] rows = {
				new string[] { "特開2004-123456", "画像処理装置", "2026/12/10 10:00" },
				new string[] { "再表2004/012345", "液体噴射ヘッド", "2026/12/10 10:01" },
				new string[] { "特許3456789", "半導体装置の製造方法", "2026/12/10 10:02" } };
			foreach (string[] r in rows)
			{
				lv.Items.Add(new ListViewItem(r));
			}
			host.Controls.Add(lv);
			// The list is shown before its rows are selected. The count is asserted so a selection
			// that did not take fails here, not as an empty print.
			host.Show();
			foreach (ListViewItem lvi in lv.Items)
			{
				lvi.Selected = true;
			}
			Assert.Equal(3, lv.SelectedItems.Count);
			return lv;
		}

		/// <summary>
		/// The folder under HOME where the PDF queue writes its files.
		/// </summary>
		static string PdfDir { get { return Path.Combine(Environment.GetEnvironmentVariable("HOME"), "PDF"); } }

		static int PdfCount()
		{
			return Directory.Exists(PdfDir) ? Directory.GetFiles(PdfDir, "*.pdf").Length : 0;
		}

		// the text of the PDFs the queue writes after 'before' (cups-pdf writes them a moment after the job)
		static string NewPdfText(int before, int expect)
		{
			// Waits up to 300 × 100 ms = 30 s for the expected files. The extra 500 ms lets the
			// last one finish writing.
			for (int i = 0; i < 300 && PdfCount() < before + expect; i++)
			{
				Thread.Sleep(100);
			}
			Thread.Sleep(500);
			string[] files = Directory.GetFiles(PdfDir, "*.pdf");
			// Sorted by write time so files[before..] are the new ones. This assumes the older
			// files were all written earlier.
			Array.Sort(files, delegate (string a, string b) { return File.GetLastWriteTime(a).CompareTo(File.GetLastWriteTime(b)); });
			Assert.Equal(before + expect, files.Length);
			StringBuilder sb = new StringBuilder();
			for (int i = before; i < files.Length; i++)
			{
				sb.Append(PdfText(files[i]));
			}
			return sb.ToString();
		}

		static string PdfText(string fn)
		{
			// -raw keeps the text in content order; "-" sends it to standard output.
			ProcessStartInfo psi = new ProcessStartInfo("pdftotext", "-raw \"" + fn + "\" -");
			psi.UseShellExecute = false;
			psi.RedirectStandardOutput = true;
			psi.StandardOutputEncoding = Encoding.UTF8;
			using (Process p = Process.Start(psi))
			{
				string s = p.StandardOutput.ReadToEnd();
				p.WaitForExit();
				// Spaces and line breaks are removed so words split by layout still match. For
				// example, "画像 処理\n装置" becomes "画像処理装置".
				return s.Replace(" ", "").Replace("\n", "");
			}
		}

		// prints the list through SelectPrint and PrintingForm as Form1.OpenPrintingForm does (without its modal SelectPrint)
		static void Print(ListView lv, int style, string[] sdos)
		{
			using (SelectPrint sp = new SelectPrint())
			{
				sp.Show();
				// Style 0 is 抄録, 1 is text, 2 is list.
				sp.comboBox4.SelectedIndex = style;
				if (sdos != null)
				{
					// Index 1 switches to chosen SDOs. Each SDO is checked only if it is in sdos.
					sp.comboBox6.SelectedIndex = 1;
					for (int i = 0; i < sp.checkedListBox2.Items.Count; i++)
					{
						sp.checkedListBox2.SetItemChecked(i, Array.IndexOf(sdos, ((SelectPrint.CheckSDO)sp.checkedListBox2.Items[i]).Sdo) >= 0);
					}
				}
				// The default printer must be the PDF queue, or no file appears.
				Assert.Equal("PDF", sp.comboBox1.Text);
				using (PrintingForm pf = new PrintingForm())
				{
					pf.m_pfile = (lantevioUtil)GetProgram("m_util");
					pf.m_cdn = Directory.GetCurrentDirectory();
					pf.m_layoutfile = sp.GetLayoutFile();
					pf.SetPpiPd(sp, null, null, lv, 0);
					pf.m_ppi.PrintListItems = sp.GetPrintListItems(lv);
					pf.ShowDialog();
				}
			}
		}

		[Fact]
		public void SyourokuPrintPutsDocumentsOnPdfQueue()
		{
			Init();
			using (Form host = new Form())
			{
				ListView lv = MakeList(host);
				int before = PdfCount();
				Print(lv, 0, null);
				// The 抄録 of all three documents comes out as one PDF.
				string text = NewPdfText(before, 1);
				Assert.Contains("2004-123456", text);
				Assert.Contains("WO2004/012345", text);
				Assert.Contains("液体噴射ヘッド", text);
				Assert.Contains("半導体装置の製造方法", text);
			}
		}

		[Fact]
		public void TextPrintPrintsAllOrChosenSdos()
		{
			Init();
			using (Form host = new Form())
			{
				ListView lv = MakeList(host);
				int before = PdfCount();
				Print(lv, 1, null);
				// The text print writes one PDF per document, so 3.
				string all = NewPdfText(before, 3);
				Assert.Contains("画像処理装置", all);
				Assert.Contains("図１は構成を示す。", all);
				Assert.Contains("3456789", all);

				before = PdfCount();
				Print(lv, 1, new string[] { "BIJ" });
				// With BIJ only, the titles remain but the DEJ and ABJ text is gone.
				string chosen = NewPdfText(before, 3);
				Assert.Contains("画像処理装置", chosen);
				Assert.Contains("WO2004/012345", chosen);
				Assert.DoesNotContain("図１は構成を示す。", chosen);
				Assert.DoesNotContain("ノズル板", chosen);
			}
		}

		[Fact]
		public void ListPrintPrintsOneTable()
		{
			Init();
			using (Form host = new Form())
			{
				ListView lv = MakeList(host);
				int before = PdfCount();
				Print(lv, 2, null);
				// one table of the three rows (pdftotext loses the glyphs ghostscript keeps in Type 3 fonts, so each row is checked by what it keeps)
				string text = NewPdfText(before, 1);
				Assert.Contains("特開2004-123456", text);
				Assert.Contains("2004/012345液体噴射ヘッド", text);
				Assert.Contains("半導体装置の製造方法", text);
			}
		}

		[Fact]
		public void OutputWritesShiftJisCsvAndSyourokuPdf()
		{
			string dn = Init();
			using (Form host = new Form())
			{
				ListView lv = MakeList(host);
				using (SelectOutput so = new SelectOutput())
				{
					so.SetColumns(lv);
					so.Show();
					((TextBox)Get(so, "textBox2")).Text = dn + "/out.csv";
					((CheckedListBox)Get(so, "checkedListBox1")).SetItemChecked(1, false);
					OutPdfForm of = new OutPdfForm();
					so.SetOutPdfForm(of, lv);
					of.ShowDialog();
				}
				string[] csv = File.ReadAllLines(dn + "/out.csv", sj);
				// Numbers are written as keys: 特開2004-123456 → A@2004123456, 再表2004/012345 →
				// S@2004012345, 特許3456789 → B9@0003456789 (ten digits, zero-padded).
				Assert.Equal(new string[] { "docno,発明の名称", "A@2004123456,画像処理装置", "S@2004012345,液体噴射ヘッド", "B9@0003456789,半導体装置の製造方法" }, csv);

				using (SelectOutput so = new SelectOutput())
				{
					so.SetColumns(lv);
					so.Show();
					((RadioButton)Get(so, "radioButton2")).Checked = true;
					so.textBox1.Text = dn;
					OutPdfForm of = new OutPdfForm();
					so.SetOutPdfForm(of, lv);
					of.ShowDialog();
				}
				string[] pdfs = Directory.GetFiles(dn, "Syouroku-*.pdf");
				Assert.Single(pdfs);
				// Reading as ASCII is enough to check the "%PDF" header.
				Assert.StartsWith("%PDF", File.ReadAllText(pdfs[0], Encoding.ASCII));
				string text = PdfText(pdfs[0]);
				Assert.Contains("画像処理装置", text);
				Assert.Contains("WO2004/012345", text);
				Assert.Contains("特許第3456789号", text);
			}
		}

		[Fact]
		public void StopEndsPrintingAndOutput()
		{
			string dn = Init();
			using (Form host = new Form())
			{
				ListView lv = MakeList(host);
				int before = PdfCount();
				using (SelectPrint sp = new SelectPrint())
				{
					sp.Show();
					sp.comboBox4.SelectedIndex = 1;
					using (PrintingForm pf = new PrintingForm())
					{
						pf.m_pfile = new lantevioUtil("calriRio");
						pf.m_cdn = dn;
						pf.SetPpiPd(sp, null, null, lv, 0);
						// Stop is clicked before the dialog runs, so the print loop sees it at
						// once.
						Call(pf, "button1_Click", null, null);		// 印刷中止
						pf.ShowDialog();
					}
					// Waits 2 s so a file the queue wrote late would still be counted.
					Thread.Sleep(2000);
					Assert.Equal(before, PdfCount());
					// nothing chosen: the print loop ends by itself
					sp.comboBox4.SelectedIndex = -1;
					using (PrintingForm pf = new PrintingForm())
					{
						pf.m_pfile = new lantevioUtil("calriRio");
						pf.m_cdn = dn;
						pf.SetPpiPd(sp, null, null, lv, 0);
						// Guard against a loop that never ends. After 30 s it sets Stopping under
						// the m_ppi lock, and timedout fails the test instead of hanging it.
						System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
						bool timedout = false;
						t.Interval = 30000;
						t.Tick += delegate { timedout = true; lock (pf.m_ppi) { pf.m_ppi.Stopping = true; } t.Stop(); };
						t.Start();
						pf.ShowDialog();
						t.Stop();
						Assert.False(timedout);
					}
				}

				using (SelectOutput so = new SelectOutput())
				{
					so.SetColumns(lv);
					so.Show();
					((TextBox)Get(so, "textBox2")).Text = dn + "/stop.csv";
					OutPdfForm of = new OutPdfForm();
					so.SetOutPdfForm(of, lv);
					// Stopped before the dialog runs: the CSV keeps only its header line.
					Call(of, "button1_Click", null, null);		// 出力中止
					of.ShowDialog();
				}
				Assert.Single(File.ReadAllLines(dn + "/stop.csv", sj));
			}
		}
	}
}
