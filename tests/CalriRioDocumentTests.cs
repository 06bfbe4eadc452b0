using System;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using calriRio;
using Xunit;
using static Tests.TestUtil;

namespace Tests
{
	// calriRio's downloaded documents: list, text, abstract layout, KLayout view, figures, 自社コード
	public class CalriRioDocumentTests
	{
		/// <summary>
		/// Writes a blank 40×30 GIF. The tests only need the figure file to exist and load as an
		/// image; its pixels are never checked.
		/// </summary>
		static void Gif(string fn)
		{
			using (Bitmap b = new Bitmap(40, 30))
			{
				b.Save(fn, ImageFormat.Gif);
			}
		}

		// a fresh calriRio (profile, Form1) in its own folder, with three documents saved as IPDLClass.MakeSaveData writes them
		static string Init()
		{
			// The per-test folder is both the profile folder and the download root.
			string dn = NewDir("calridoc-");
			string cwd = Directory.GetCurrentDirectory();
			// lantevioUtil is built while dn is the current directory, so anything it takes from
			// the working directory points into dn. The previous directory is restored right
			// after.
			Directory.SetCurrentDirectory(dn);
			SetProgram("m_util", new lantevioUtil("calriRio"));
			Directory.SetCurrentDirectory(cwd);
			SetProgram("m_xmlclass", new XmlClass());
			Form1 f = new Form1();
			f.m_cdn = dn;
			SetProgram("m_form", f);
			lantevioUtil u = (lantevioUtil)GetProgram("m_util");
			// Downloads are looked up under SaveDn + "/SaveDData", so every document below must be
			// written under dn/dl.
			u.WriteProfileString("DownLoad", "SaveDn", dn + "/dl");

			// Folder names use a hyphen ("再表2004-012345"), while the lists and viewers take the
			// slash form ("再表2004/012345").
			string sd = dn + "/dl/SaveDData/";
			// The 選択図 link in ABJ carries N0553=000002, so the representative figure is the second
			// image, not the first. The KLayout test relies on this.
			Write(sd + "特開2004-123456/document.xml", "<SDO id=\"BIJ\">(11)【公開番号】特開2004-123456(P2004-123456A)<BR/>(54)【発明の名称】画像処理装置<BR/>(71)【出願人】<BR/>【氏名又は名称】東西電機株式会社<BR/></SDO>"
				+ "<SDO id=\"ABJ\">(57)【要約】<BR/>【課題】輪郭を抽出する。<BR/>【選択図】<A href=\"/tjk/drw.ipdl?N0000=237&amp;N0553=000002\">図２</A><BR/></SDO>"
				+ "<SDO id=\"DEJ\">【０００１】<BR/>図１は構成を示す。<BR/></SDO>"
				+ "<SDO id=\"DRJ\">【図１】構成図<BR/><IMG src=\"/i/1.gif\" alt=\"【図１】 ID=000001\" width=\"40\" height=\"30\"/><BR/>【図２】振動制御のブロック図<BR/><IMG src=\"/i/2.gif\" alt=\"【図２】 ID=000002\" width=\"40\" height=\"30\"/><BR/></SDO>");
			Gif(sd + "特開2004-123456/000001.gif");
			Gif(sd + "特開2004-123456/000002.gif");
			Write(sd + "再表2004-012345/document.xml", "<SDO id=\"BIJ\">(11)【国際公開番号】WO2004/012345<BR/>(54)【発明の名称】液体噴射ヘッド<BR/></SDO>"
				+ "<SDO id=\"ABJ\">(57)【要約】<BR/>ノズル板に圧力室を設ける。<BR/>【選択図】<A href=\"/tjk/drw.ipdl?N0553=000001\">図１</A><BR/></SDO>"
				+ "<SDO id=\"DRJ\">【図１】<BR/><IMG src=\"/i/1.gif\" alt=\"【図１】 ID=000001\" width=\"40\" height=\"30\"/><BR/></SDO>");
			Gif(sd + "再表2004-012345/000001.gif");
			// Here the IMG follows <SDO id="DRJ"> directly with no caption line. This is the case
			// the last KLayout check covers.
			Write(sd + "特許3456789/document.xml", "<SDO id=\"BIJ\">(11)【特許番号】特許第3456789号<BR/>(54)【発明の名称】半導体装置の製造方法<BR/></SDO>"
				+ "<SDO id=\"DRJ\"><IMG src=\"/i/1.gif\" alt=\"【図１】 ID=000001\" width=\"40\" height=\"30\"/><BR/></SDO>");
			Gif(sd + "特許3456789/000001.gif");
			return dn;
		}

		// the text of a myLayout object (one char per record)
		static string ObjectText(SyriRel.myLayout.myLayoutObject o)
		{
			StringBuilder sb = new StringBuilder();
			foreach (SyriRel.myLayout.myLayoutRec r in o.Recs)
			{
				if (r.m_ss is char) sb.Append((char)r.m_ss);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Each object's text is followed by '|' so text from two objects is never joined. For
		/// example, objects "AB" and "C" give "AB|C|".
		/// </summary>
		static string LayoutText(SyriRel.myLayout lay)
		{
			StringBuilder sb = new StringBuilder();
			foreach (SyriRel.myLayout.myLayoutPage p in lay.Pages)
				foreach (SyriRel.myLayout.myLayoutObject o in p.Objects)
					sb.Append(ObjectText(o)).Append('|');
			return sb.ToString();
		}

		[Fact]
		public void DDListListsTheSavedDocumentsWithSlashNumbers()
		{
			Init();
			DDList dl = new DDList();
			dl.SetList();
			Assert.Equal(3, dl.listView1.Items.Count);
			ListViewItem saihyo = null;
			foreach (ListViewItem lvi in dl.listView1.Items)
			{
				if (lvi.Text.StartsWith("再表")) saihyo = lvi;
			}
			Assert.NotNull(saihyo);
			Assert.Equal("再表2004/012345", saihyo.Text);
			Assert.Equal("液体噴射ヘッド", saihyo.SubItems[1].Text);
			// A two-digit year is widened and the number kept: "再表01/012345" gives "2001012345" at
			// index 2.
			Assert.Equal("2001012345", XmlUtil.GetDocKey(null, "再表01/012345")[2]);
		}

		[Fact]
		public void DDTextShowsTheTextWithTheChosenBibliographicLines()
		{
			string dn = Init();
			lantevioUtil u = (lantevioUtil)GetProgram("m_util");
			// Only the bibliographic lines listed in DispBIJ are shown. Here only (54), so (71)
			// must be absent.
			u.WriteProfileString("Text", "DispBIJ", "(54)");
			DDText dt = new DDText();
			dt.SetLayout("特開2004-123456");
			string text = dt.richTextBox1.Text;
			Assert.Equal("特開2004-123456", dt.m_docnumber);
			Assert.Contains("(54)【発明の名称】画像処理装置", text);
			Assert.DoesNotContain("(71)【出願人】", text);
			Assert.Contains("【課題】輪郭を抽出する。", text);
			// The 選択図 link is shown by its image id (000002), not by the caption's figure number.
			Assert.Contains("【図000002】", text);
			Assert.DoesNotContain("<", text);

			// a figure inside the bibliographic lines
			Write(dn + "/dl/SaveDData/特開2005-000001/document.xml", "<SDO id=\"BIJ\">(11)【公開番号】特開2005-000001<BR/>(54)【発明の名称】接続装置<BR/>"
				+ "<IMG src=\"/i/1.gif\" alt=\"【図１】 ID=000001\" width=\"40\" height=\"30\"/>(71)【出願人】東西電機株式会社<BR/></SDO>");
			// DispBIJ takes a comma-separated list of line heads.
			u.WriteProfileString("Text", "DispBIJ", "(54),(71)");
			dt.SetLayout("特開2005-000001");
			text = dt.richTextBox1.Text;
			Assert.Contains("(71)【出願人】東西電機株式会社", text);
			// An IMG inside BIJ must not repeat the (54) line. The first and last positions are
			// equal only if it appears once.
			Assert.Equal(text.IndexOf("(54)【発明の名称】接続装置"), text.LastIndexOf("(54)【発明の名称】接続装置"));

			// With no folder for the number, the box is emptied; the previous document's text is
			// not kept.
			dt.SetLayout("特開2099-999999");
			Assert.Equal("", dt.richTextBox1.Text);
		}

		[Fact]
		public void SLayoutFormDrawsTheAbstractInTheVelviLixLayout()
		{
			string dn = Init();
			Write(dn + "/Extract/a.xml", "<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Layout><Name>抄録</Name><Div>1</Div><Items>"
				+ "<Item><Type>BIJ</Type><Title>(54)【発明の名称】</Title><X>100</X><Y>200</Y><Width>1800</Width><Height>60</Height><MultLine>false</MultLine><FontSize>40</FontSize></Item>"
				+ "<Item><Type>ABJ</Type><Title></Title><X>100</X><Y>300</Y><Width>1000</Width><Height>800</Height><MultLine>true</MultLine><FontSize>32</FontSize><GKan>18</GKan></Item>"
				+ "<Item><Type>Image</Type><Title></Title><X>1200</X><Y>300</Y><Width>700</Width><Height>700</Height></Item>"
				+ "</Items></Layout></top>");
			SLayoutForm sl = new SLayoutForm();
			Assert.NotNull(sl.m_sInfo);
			// SetLayout takes the slash form even though the folder is stored with a hyphen.
			sl.SetLayout("再表2004/012345");
			string text = LayoutText(sl.myLayout1);
			Assert.Contains("液体噴射ヘッド", text);
			Assert.Contains("ノズル板に圧力室を設ける。", text);
			// the representative figure (【選択図】) of the document
			SyriRel.myLayout.SubDrawInfo img = null;
			foreach (SyriRel.myLayout.myLayoutObject o in sl.myLayout1.Pages[0].Objects)
				foreach (SyriRel.myLayout.myLayoutRec r in o.Recs)
					if (r.m_ss is SyriRel.myLayout.SubDrawInfo) img = (SyriRel.myLayout.SubDrawInfo)r.m_ss;
			Assert.NotNull(img);
			// m_ino 1 comes from N0553=000001 in this document's 選択図 link. m_file keeps the slash
			// form.
			Assert.Equal(1, img.m_ino);
			Assert.Equal("再表2004/012345", img.m_file);

			// the layout chosen in オプション (DownLoad/SLayoutFile = Extract\<file>)
			Write(dn + "/Extract/b.xml", "<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Layout><Name>名称</Name><Div>1</Div><Items>"
				+ "<Item><Type>BIJ</Type><Title>(54)【発明の名称】</Title><X>100</X><Y>200</Y><Width>1800</Width><Height>60</Height><MultLine>false</MultLine><FontSize>40</FontSize></Item>"
				+ "</Items></Layout></top>");
			lantevioUtil u = (lantevioUtil)GetProgram("m_util");
			// A relative path with a backslash, as the option stores it. SetLayoutFile has to be
			// called again before the new layout is used.
			u.WriteProfileString("DownLoad", "SLayoutFile", "Extract\\b.xml");
			sl.SetLayoutFile();
			sl.SetLayout("再表2004/012345");
			text = LayoutText(sl.myLayout1);
			Assert.Contains("液体噴射ヘッド", text);
			// b.xml has no ABJ item, so the abstract disappears while the title stays.
			Assert.DoesNotContain("ノズル板", text);
		}

		[Fact]
		public void KLayoutShowsTheDocumentWithFigureLinks()
		{
			Init();
			KLayout kl = new KLayout();
			kl.SetLayout("特開2004-123456");
			string[] sdos = new string[kl.comboBox1.Items.Count];
			kl.comboBox1.Items.CopyTo(sdos, 0);
			// One entry per SDO in document order: BIJ, ABJ, DEJ, DRJ.
			Assert.Equal(new string[] { "書誌事項", "要約", "詳細な説明", "図面" }, sdos);
			string text = LayoutText(kl.myLayout1);
			Assert.Contains("画像処理装置", text);
			Assert.Contains("図１は構成を示す。", text);

			// "図１" in the text (the caption 【図１】構成図) and the 選択図 link lead to the figures' image ids
			SyriRel.myLayout.myLayoutRec zu1 = null, link = null;
			int images = 0;
			foreach (SyriRel.myLayout.myLayoutObject o in kl.myLayout1.Pages[0].Objects)
			{
				// m_type 11 marks an image object. The two IMGs in DRJ give 2.
				if (o.m_type == 11) images++;
				foreach (SyriRel.myLayout.myLayoutRec r in o.Recs)
				{
					// zuText holds a half-width digit ("図1") although the text has "図１".
					if (r.zuLink == 1 && r.zuText == "図1" && zu1 == null) zu1 = r;
					if (r.aLink != null && link == null) link = r;
				}
			}
			Assert.Equal(2, images);
			Assert.NotNull(zu1);
			// "図１" in the text resolves through the caption 【図１】 to image id 000001.
			Assert.Equal("000001", kl.GetZuImageId(zu1));
			Assert.NotNull(link);
			// The first aLink is the 選択図 link, whose href carries N0553=000002.
			Assert.Equal("000002", kl.GetZuImageId(link));

			// a figure that follows <SDO> directly is kept
			kl.SetLayout("特許3456789");
			images = 0;
			foreach (SyriRel.myLayout.myLayoutObject o in kl.myLayout1.Pages[0].Objects)
				if (o.m_type == 11 && o.m_sdo == "DRJ") images++;
			Assert.Equal(1, images);
		}

		[Fact]
		public void DDListChoiceShowsTheDocumentInTheViewersAndItsFigures()
		{
			string dn = Init();
			Form1 f = (Form1)GetProgram("m_form");
			DDList dl = new DDList();
			string cwd = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(dn);	// Form1_Load takes it as m_cdn
			f.Show();
			Directory.SetCurrentDirectory(cwd);
			// no login dialog: Form1_Load starts timer1 for it
			((System.Windows.Forms.Timer)Get(f, "timer1")).Stop();
			dl.MdiParent = f;
			dl.Show();
			try
			{
				// Index 0 opens DDText and DDImage; index 2 below opens KLayout.
				dl.comboBox1.SelectedIndex = 0;
				dl.SetList();
				foreach (ListViewItem lvi in dl.listView1.Items)
					lvi.Selected = lvi.Text == "再表2004/012345";
				dl.DispDocument();
				DDText dt = (DDText)f.GetForm("DDText");
				DDImage di = (DDImage)f.GetForm("DDImage");
				Assert.NotNull(dt);
				Assert.Equal("再表2004/012345", dt.m_docnumber);
				Assert.Contains("ノズル板に圧力室を設ける。", dt.richTextBox1.Text);
				Assert.NotNull(di);
				Assert.Equal("再表2004/012345", di.m_docnumber);

				dl.comboBox1.SelectedIndex = 2;
				dl.DispDocument();
				KLayout kl = (KLayout)f.GetForm("KLayout");
				Assert.NotNull(kl);
				Assert.Equal("再表2004/012345", kl.m_docnumber);
			}
			finally
			{
				// Disposed in finally so a failing assert does not leave Form1 and its MDI
				// children open.
				f.Dispose();
			}
		}

		[Fact]
		public void DDJCodeSavesTheCodeAndShowsItAgain()
		{
			string dn = Init();
			string db = dn + "/db";
			Write(db + "/Cos.xml", "<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Cos><Co><Code>JCode</Code><Title>独自コード</Title></Co></Cos></top>");
			Write(db + "/JCode/Tables.xml", "<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Tables><Table><Key>keys</Key><Title>独自コード</Title><Tags>"
				+ "<Tag><Code>docno</Code><Title>ドキュメントＮｏ</Title><Type>Single</Type><HT>True</HT><KZen>False</KZen></Tag>"
				+ "<Tag><Code>jcode1</Code><Title>自社分類</Title><Type>Single</Type><HT>True</HT><KZen>False</KZen></Tag>"
				+ "</Tags></Table></Tables></top>");
			Directory.CreateDirectory(db + "/JCode/keys");
			XmlClass xc = (XmlClass)GetProgram("m_xmlclass");
			xc.m_xserver = new valroVex.XdbServer();
			// Starts the JCode table server on port 29531. The grids below read and write through
			// it.
			Assert.True(xc.m_xserver.Create(dn, db, 29531, "localhost", "JCode", "独自コード", "MPT01"));

			DDJCode dj = new DDJCode();
			dj.SetLayout("再表2004/012345");
			// Only jcode1 becomes a row; docno, the first tag, is not shown.
			Assert.Equal(1, dj.dataGridView1.Rows.Count);
			Assert.Equal("自社分類", dj.dataGridView1.Rows[0].Cells[0].Value);
			Assert.Equal("", dj.dataGridView1.Rows[0].Cells[1].Value);
			dj.dataGridView1.Rows[0].Cells[1].Value = "A-01";
			Call(dj, "button1_Click", null, null);

			// A fresh DDJCode proves the value comes back from the server, not from dj's grid.
			DDJCode dj2 = new DDJCode();
			dj2.SetLayout("再表2004/012345");
			Assert.Equal("A-01", dj2.dataGridView1.Rows[0].Cells[1].Value);
			dj2.SetLayout("特許3456789");
			// A document with no code shows "", not the value last shown.
			Assert.Equal("", dj2.dataGridView1.Rows[0].Cells[1].Value);
		}
	}
}
