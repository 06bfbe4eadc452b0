using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Tests
{
	public class LibraryTests
	{
		[Fact]
		public void QuaneTroMakePdfWritesTextObjects()
		{
			quaneTro.MakePdf mp = new quaneTro.MakePdf();
			Assert.True(mp.Open("ＭＳ ゴシック"));
			// A second font is made so the check below can tell its /F resource from the default
			// font's.
			int f2 = mp.pdf.CreatePdfFont("Ryumin-Light", 0, "EUC-H");
			mp.StartPage();
			mp.pdf.ShowPdfDrawText("ABC123", 100, 100, 1, mp.font, 12);
			mp.pdf.ShowPdfDrawText("DEF456", 100, 200, 1, f2, 12);
			mp.pdf.ShowPdfDrawBox(50, 50, 300, 200, 2);
			// 抄録レイアウト (calriRio OutPdfForm と同じく SetPdfLayout): 文字と MMR の代表図
			quaneTro.SyourokuInfo si = new quaneTro.SyourokuInfo("<top><Header><Div>1</Div><DrawBox>true</DrawBox><LayHeight>1000</LayHeight></Header><Docs/><Items/></top>");
			quaneTro.SyourokuInfo.SyourokuItem txt = new quaneTro.SyourokuInfo.SyourokuItem();
			txt.type = "BIJ"; txt.Text = "XYZ789"; txt.x = 120; txt.y = 200; txt.w = 1000; txt.h = 40;
			quaneTro.SyourokuInfo.SyourokuItem img = new quaneTro.SyourokuInfo.SyourokuItem();
			quaneTro.ImgUtil iu = new quaneTro.ImgUtil();
			// x, y, w and h place the figure in layout units. Pw and Ph are its pixel size, 64 by
			// 16, which the PDF gives as /Columns and /Rows.
			img.type = "Image"; img.x = 120; img.y = 300; img.w = 640; img.h = 160; img.Pw = 64; img.Ph = 16;
			// The figure goes in as MR data and is written to the PDF under CCITTFaxDecode.
			img.Image = iu.ConvImage(QuaneTroTests.MakeBmp(64, 16), iu.BM, iu.MR, new int[2], 1);
			mp.SetPdfLayout(si, new System.Collections.ArrayList { txt, img }, 0, null, null);
			mp.EndPage();
			string pdf = Encoding.ASCII.GetString(mp.Close());
			Assert.StartsWith("%PDF", pdf);
			Assert.Contains("GothicBBB-Medium", pdf);
			Assert.Contains("ABC123", pdf);
			Assert.Matches(@"/F" + f2 + @" [\d.]+ Tf", pdf);
			Assert.Contains("XYZ789", pdf);
			Assert.Contains("/Filter[/CCITTFaxDecode]", pdf);
			Assert.Contains("/Columns 64/Rows 16/K -1", pdf);
			// the figure's stream is as long as its /Length says (MR header left out)
			Match m = Regex.Match(pdf, @"/CCITTFaxDecode.*?/Length (\d+)\n>>\nstream\n", RegexOptions.Singleline);
			Assert.Equal("endstream", pdf.Substring(m.Index + m.Length + int.Parse(m.Groups[1].Value), 9));
			Assert.Contains("%%EOF", pdf);
		}

		[Fact]
		public void SyriRelLayouterCopiesAndPastesItems()
		{
			SyriRel.myLayouter lay = new SyriRel.myLayouter();
			SyriRel.myLayouter.myLayoutItem item = new SyriRel.myLayouter.myLayoutItem();
			item.type = "TXT"; item.title = "【要約】"; item.x = 10; item.y = 20; item.w = 300; item.h = 40;
			lay.AddLayoutItem(item);
			string xml = lay.Copy();
			Assert.Contains("【要約】", xml);
			// Past adds a copy 50 to the right of the original (x 10 → 60) with the same width.
			lay.Past(xml);
			Assert.Equal(2, lay.Items.Count);
			Assert.Equal("【要約】", lay.Items[1].title);
			Assert.Equal(60, lay.Items[1].x);
			Assert.Equal(300, lay.Items[1].w);
		}

		[Fact]
		public void SyriRelListViewShowsRows()
		{
			using (Form f = new Form())
			{
				SyriRel.myListView lv = new SyriRel.myListView();
				lv.Dock = DockStyle.Fill;
				f.Controls.Add(lv);
				SyriRel.myColumnHeader ch = new SyriRel.myColumnHeader();
				ch.Text = "番号"; ch.Width = 100;
				lv.Columns.Add(ch);
				for (int i = 0; i < 3; i++)
				{
					lv.Items.Add(new SyriRel.myListViewItem("特開2004-00000" + i));
				}
				f.Show();
				lv.SetScrollBar();
				lv.SetSelect(1);
				Application.DoEvents();
				Assert.Equal(3, lv.Items.Count);
				Assert.Single(lv.SelectedItems);
				// SetSelect(1) leaves exactly one selected row, index 1.
				Assert.Equal(1, Assert.Single(lv.SelectedIndices));
				Assert.Equal("特開2004-000001", lv.SelectedItems[0].SubItems[0].Text);
			}
		}
	}
}
