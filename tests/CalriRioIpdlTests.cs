using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using calriRio;
using Xunit;
using static Tests.TestUtil;

namespace Tests
{
	// The IPDL site replacement (stubs/IpdlSite) on 127.0.0.1:29561, answering from a folder of four documents the tests write.
	public class IpdlSiteFixture : IDisposable
	{
		/// <summary>
		/// Must match the address Init writes into Ipdl.xml. OpenIpdlFailsWithoutTheSite replaces
		/// exactly that text.
		/// </summary>
		public const int Port = 29561;
		public IpdlSite.Site m_site;
		public string m_docdir;

		public IpdlSiteFixture()
		{
			m_docdir = NewDir("ipdldocs-");
			Doc("JPA2005000011", "特開2005-000011", "A", "光ファイバ接続装置", "光ファイバ同士を接続する。");
			Doc("JPA2005000012", "特開2005-000012", "A", "光ファイバ増幅器", "光ファイバで光を増幅する。");
			Doc("JPA2005000013", "特開2005-000013", "A", "コネクタ", "光ファイバ用のコネクタ。");
			Doc("JPB0001234567", "特許1234567", "B", "画像処理装置", "画像のノイズを除く。");
			// Start runs on this thread before Run begins, so it has finished before the first
			// test uses the site. Run loops on a background thread, which does not keep the test
			// process alive.
			m_site = new IpdlSite.Site(Port, m_docdir);
			m_site.Start();
			Thread th = new Thread(m_site.Run);
			th.IsBackground = true;
			th.Start();
		}

		/// <summary>
		/// One site document folder holding doc.xml (UTF-8) and a 20×10 figure. The download test
		/// checks that width.
		/// </summary>
		void Doc(string id, string no, string ks, string title, string abst)
		{
			string dn = Path.Combine(m_docdir, id);
			Directory.CreateDirectory(dn);
			File.WriteAllText(Path.Combine(dn, "doc.xml"), "<?xml version=\"1.0\" encoding=\"utf-8\"?><doc><No>" + no + "</No><Ks>" + ks
				+ "</Ks><Title>" + title + "</Title><Applicant>株式会社試験</Applicant><Date>2005/01/01</Date><Ipc>G02B 6/38</Ipc><Abstract>" + abst
				+ "</Abstract><Claims>【請求項１】" + title + "。</Claims><Description>説明。</Description><Figures><Figure id=\"000001\">【図１】構成図</Figure></Figures></doc>", Encoding.UTF8);
			using (Bitmap b = new Bitmap(20, 10))
			{
				b.Save(Path.Combine(dn, "000001.gif"), ImageFormat.Gif);
			}
		}

		public void Dispose()
		{
			m_site.Stop();
		}
	}

	// calriRio's IPDL jobs: keyword and number search, download behind the registration check, received SDI mail
	public class CalriRioIpdlTests : IClassFixture<IpdlSiteFixture>
	{
		const int DbPort = 29562;

		// a fresh calriRio in its own folder (profile, unregistered Form1, the shipped IPDL script pointed at the test site)
		static string Init(bool server)
		{
			string dn = NewDir("calriipdl-");
			Directory.SetCurrentDirectory(dn);
			string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Ipdl.xml"), Encoding.UTF8);
			File.WriteAllText(Path.Combine(dn, "Ipdl.xml"), script.Replace("127.0.0.1:29560", "127.0.0.1:" + IpdlSiteFixture.Port), Encoding.UTF8);
			SetProgram("m_util", new lantevioUtil("calriRio"));
			SetProgram("m_xmlclass", new XmlClass());
			SetProgram("m_ipdlclass", new IPDLClass());
			Form1 f = new Form1();
			f.m_cdn = dn;
			f.m_login = "user1";
			f.m_ai = new valroVex.zenvatroAppInfo("MPT01", dn, 1);
			SetProgram("m_form", f);
			if (server)
			{
				// Only the download and mail tests need the database; DbPort keeps it off the
				// site's port.
				WriteServiceEnv(dn, "", DbPort, Path.Combine(dn, "db"), "JCode", null, false);
				Assert.True(((XmlClass)GetProgram("m_xmlclass")).OpenXmlServer("", "", true, "MPS01"));
			}
			return dn;
		}

		static IpdlKensaku OpenKensaku(string dn)
		{
			Assert.True(((IPDLClass)GetProgram("m_ipdlclass")).OpenIpdl(dn, false));
			IpdlKensaku k = new IpdlKensaku();
			Call(k, "IpdlKensaku_Load", k, EventArgs.Empty);
			return k;
		}

		/// <summary>
		/// Row 0 is the header and column 1 the 文献番号. The sort makes the result independent of hit
		/// order. A header-only result gives an empty array, but tdata must hold at least the
		/// header: a zero-length array makes new string[-1] throw.
		/// </summary>
		static string[] DocNos(string[][] tdata)
		{
			string[] nos = new string[tdata.Length - 1];
			for (int i = 1; i < tdata.Length; i++)
			{
				nos[i - 1] = tdata[i][1];
			}
			Array.Sort(nos);
			return nos;
		}

		[Fact]
		public void KeywordSearchListsTheDocumentsHoldingTheWord()
		{
			string dn = Init(false);
			IpdlKensaku k = OpenKensaku(dn);
			// The form offers three search lines.
			Assert.Equal(3, k.m_lines.Count);
			((IpdlKensaku.KenLine)k.m_lines[0]).value.Text = "光ファイバ";
			string[][] tdata = k.GoKensaku();
			Assert.Equal(new string[] { "No.", "文献番号", "発明の名称", "出願人", "発行日" }, tdata[0]);
			// The three A documents hold 光ファイバ; the B document does not.
			Assert.Equal(new string[] { "特開2005-000011", "特開2005-000012", "特開2005-000013" }, DocNos(tdata));

			// a second line joined with AND narrows the hits; the list form shows them
			((IpdlKensaku.KenLine)k.m_lines[1]).value.Text = "増幅";
			tdata = k.GoKensaku();
			// Of those, only 000012 also holds 増幅.
			Assert.Equal(new string[] { "特開2005-000012" }, DocNos(tdata));
			// Each search opens an IpdlList, so the newest one is taken.
			IpdlList il = OpenForms<IpdlList>().LastOrDefault();
			Assert.Equal("特開2005-000012", (string)il.listView1.Items[0].Tag);
			il.Close();
		}

		[Fact]
		public void NumberSearchFindsOneDocument()
		{
			string dn = Init(false);
			IpdlKensaku k = OpenKensaku(dn);
			string[][] tdata = k.GoBangoKensaku("B", "特許1234567");
			Assert.Equal(new string[] { "特許1234567" }, DocNos(tdata));
			tdata = k.GoBangoKensaku("A", "特開2005-000099");
			// A number the site does not have still returns the header row.
			Assert.Empty(DocNos(tdata));
			CloseLists();
		}

		[Fact]
		public void DownloadSavesTextAndFiguresAndRefusesWhatTheRegistrationRefuses()
		{
			string dn = Init(true);
			IpdlKensaku k = OpenKensaku(dn);
			((IpdlKensaku.KenLine)k.m_lines[0]).value.Text = "光ファイバ";
			k.GoKensaku();
			Assert.True(k.DownLoadDoc("特開2005-000011"));
			Assert.True(k.DownLoadDoc("特開2005-000013"));
			// unregistered: a number ending in an even number is refused and not downloaded
			Assert.False(k.DownLoadDoc("特開2005-000012"));

			string sd = Path.Combine(dn, "SaveDData");
			Assert.False(Directory.Exists(Path.Combine(sd, "特開2005-000012")));
			// Saved documents are read as code page 932 (Shift_JIS).
			string xml = File.ReadAllText(Path.Combine(sd, "特開2005-000011", "document.xml"), Encoding.GetEncoding(932));
			Assert.Contains("<SDO id=\"BIJ\">", xml);
			Assert.Contains("(54)【発明の名称】光ファイバ接続装置<BR/>", xml);
			// The site's 【図１】 is saved with a half-width digit, 【図1】.
			Assert.Contains("alt=\"【図1】 ID=000001\"", xml);
			using (Image img = Image.FromFile(Path.Combine(sd, "特開2005-000011", "000001.gif")))
			{
				Assert.Equal(20, img.Width);
			}

			// ダウンロード一覧 lists the two, with their titles
			DDList dl = new DDList();
			dl.SetList();
			Assert.Equal(2, dl.listView1.Items.Count);
			Assert.Equal("特開2005-000011", dl.listView1.Items[0].Text);
			Assert.Equal("光ファイバ接続装置", dl.listView1.Items[0].SubItems[1].Text);
			CloseServer();
			CloseLists();
		}

		[Fact]
		public void ReceivedSdiMailIsListedAndItsDocumentsAreShown()
		{
			string dn = Init(true);
			XmlClass xc = (XmlClass)GetProgram("m_xmlclass");
			// The last argument lists the mail's documents separated by tabs. SelectDocs returns
			// them separated by commas.
			xc.SaveRecMailLog("SDI配信 2005/01", "本文です。", "user1", "sdi@example.jp", "", "1001.eml", "特開2005-000011\t特許1234567");

			RecSdiList rl = new RecSdiList();
			Call(rl, "RecSdiList_Load", rl, EventArgs.Empty);
			Assert.Equal(1, rl.listView1.Items.Count);
			Assert.Equal("SDI配信 2005/01", rl.listView1.Items[0].SubItems[2].Text);
			rl.listView1.Items[0].Checked = true;
			Call(rl, "button1_Click", rl, EventArgs.Empty);
			Assert.Equal(DialogResult.OK, rl.DialogResult);
			Assert.Equal("特開2005-000011,特許1234567", rl.SelectDocs);

			IpdlKensaku k = OpenKensaku(dn);
			k.DispSdiData(rl.SelectDocs);
			IpdlSubList sl = OpenForms<IpdlSubList>().LastOrDefault();
			Assert.Equal(2, sl.listView1.Items.Count);
			// a document of the mail is shown though no search listed it
			IPDLClass.DownLoadData dd = k.GetDocument("特許1234567");
			Assert.Contains("画像処理装置", dd.xml);
			Assert.Single(dd.imgs);
			CloseServer();
			CloseLists();
		}

		[Fact]
		public void OpenIpdlFailsWithoutTheSite()
		{
			string dn = Init(false);
			// Points the script at port 29563, where nothing listens. This relies on the text Init
			// wrote.
			File.WriteAllText(Path.Combine(dn, "Ipdl.xml"), File.ReadAllText(Path.Combine(dn, "Ipdl.xml")).Replace("127.0.0.1:" + IpdlSiteFixture.Port, "127.0.0.1:29563"));
			Assert.False(((IPDLClass)GetProgram("m_ipdlclass")).OpenIpdl(dn, false));
		}

		[Fact]
		public void FigureIdIsReadFromTheImageSource()
		{
			IPDLClass ic = new IPDLClass();
			Assert.Equal("000002", ic.GetIdBySrc("http://127.0.0.1/img/JPA/000002.gif"));
			// The id is read from the N0553= value before ".gif".
			Assert.Equal("000003", ic.GetIdBySrc("http://127.0.0.1/drw?id=JPA&amp;N0553=000003.gif"));
			// An unquoted attribute gets quotes and a bare one gets an empty value.
			Assert.Equal("IMG src=\"/i/1.gif\" alt=\"\"", ic.RevisionTag("IMG src=/i/1.gif alt"));
		}

		static void CloseServer()
		{
			((XmlClass)GetProgram("m_xmlclass")).CloseXmlServer();
		}

		/// <summary>
		/// IpdlList forms stay open between tests; searches open them, and the next test takes the
		/// newest.
		/// </summary>
		static void CloseLists()
		{
			foreach (Form f in OpenForms<IpdlList>())
			{
				f.Close();
			}
		}
	}
}
