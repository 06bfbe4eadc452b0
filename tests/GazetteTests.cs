using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using cyviVo;
using quaneTro;
using valroVex;
using Xunit;

namespace Tests
{
	// The gazette full-text database: JCodeRtObject's gazette calls through ZdbClass to cyviVo.ZRtObject,
	// in-process (ZConnectInfo.xml local True) and on ZdbHost (local False, 127.0.0.1, ports 29420-29429).
	public class GazetteTests
	{
		/// <summary>
		/// Doc1 and Doc2 hold the words the searches below turn on: 紙送り only in Doc1, 衣類 and 洗う
		/// only in Doc2, and 装置 in the claims of both but only in Doc1's abstract. 洗濯機 appears only
		/// in Doc2's BIJ, and the search for it finds nothing.
		/// </summary>
		static readonly string[][] Doc1 = {
			new string[] { "BIJ", "【公開番号】特開2004-123456\r\n【発明の名称】印刷装置\r\n" },
			new string[] { "ABJ", "【要約】\r\n【課題】紙送りを速くする装置。\r\n" },
			new string[] { "CLJ", "【請求項1】紙を送る装置。\r\n" } };
		static readonly string[][] Doc2 = {
			new string[] { "BIJ", "【公開番号】特開2004-123457\r\n【発明の名称】洗濯機\r\n" },
			new string[] { "ABJ", "【要約】\r\n【課題】衣類を水で洗う。\r\n" },
			new string[] { "CLJ", "【請求項1】衣類を洗う装置。\r\n" } };
		static readonly string[] Sdos = { "BIJ", "ABJ", "CLJ" };

		// A gazette .DOC bundle as ixriTecDoc reads it: 12-byte header (TXT, IMG, POS lengths), TXT in EUC-JP,
		// POS records of 14 bytes (command, SDO name, TXT offset); one page (DP) per SDO, no images.
		static byte[] MakeDoc(string[][] sdos)
		{
			Encoding euc = Encoding.GetEncoding("EUC-JP");
			MemoryStream txt = new MemoryStream();
			MemoryStream pos = new MemoryStream();
			// Pages count on across all SDOs from 0001, so a three-SDO document has pages 0001 to
			// 0003, and GetPageXml later reports TotalPage 3.
			int page = 1;
			foreach (string[] sd in sdos)
			{
				string[][] recs = {
					new string[] { "SDO", "<SDO " + sd[0] + ">" },
					new string[] { "DP", "<DP N=" + (page++).ToString("0000") + ">" },
					new string[] { "TXF", "<TXF FR=0001 HE=020 WI=080 LX=0100 LY=0200>" + sd[1] + "</TXF>" } };
				foreach (string[] r in recs)
				{
					// Each POS record is 14 bytes: the command padded with spaces to 4 bytes, the
					// SDO name padded to 6 at offset 4, and the TXT offset as an int at 10.
					byte[] rec = new byte[14];
					ByteFunc.SetString(r[0], rec, 0, 4, 0x20);
					ByteFunc.SetString(sd[0], rec, 4, 6, 0x20);
					// The offset is taken before this record's text is written, so it points at
					// the record's own start in TXT; the first record of a document gets 0.
					ByteFunc.SetInt((int)txt.Length, rec, 10);
					pos.Write(rec, 0, 14);
					byte[] b = euc.GetBytes(r[1]);
					txt.Write(b, 0, b.Length);
				}
			}
			// The IMG length at offset 4 stays 0 because these bundles carry no images. The bundle
			// is written as header, TXT, POS, with no IMG bytes between.
			byte[] head = new byte[12];
			ByteFunc.SetInt((int)txt.Length, head, 0);
			ByteFunc.SetInt((int)pos.Length, head, 8);
			MemoryStream doc = new MemoryStream();
			doc.Write(head, 0, 12);
			txt.WriteTo(doc);
			pos.WriteTo(doc);
			return doc.ToArray();
		}

		// home: zserviceenv.xml (the gazette channel's idx and db), PatDocReki.xml (publication kind A);
		// home/db: the JCode database with ZConnectInfo.xml and zconnectzserver.xml
		static string MakeHome(string name, int zport, bool local)
		{
			string home = ServerTests.NewDir(name);
			foreach (string d in new string[] { "db", "zidx", "zdb" })
			{
				Directory.CreateDirectory(Path.Combine(home, d));
			}
			TestUtil.WriteXml(Path.Combine(home, "PatDocReki.xml"), "<top><kss><ks><key>A</key><sname>特開</sname></ks></kss></top>");
			// The channel port here and the zdb port in zconnectzserver.xml are the same zport, so
			// the client reaches the channel this home sets up.
			TestUtil.WriteXml(Path.Combine(home, "zserviceenv.xml"), "<serviceenv><channels><channel><port>" + zport + "</port><idx>"
				+ Path.Combine(home, "zidx") + "</idx><db>" + Path.Combine(home, "zdb") + "</db></channel></channels></serviceenv>");
			TestUtil.WriteXml(Path.Combine(home, "db", "ZConnectInfo.xml"), "<top><contactnumber/><contactpasswd/><local>" + (local ? "True" : "False") + "</local></top>");
			TestUtil.WriteXml(Path.Combine(home, "db", "zconnectzserver.xml"), "<top><zdbs><zdb><host>127.0.0.1</host><port>" + zport + "</port></zdb></zdbs></top>");
			return home;
		}

		// as belriTro starts: InitDir, InitXdb (which opens the gazette servers through the static ZdbClass)
		static JCodeRtObject Open(string home)
		{
			JCodeRtObject jro = new JCodeRtObject();
			jro.UnInitXdb();
			// m_zdbclass is static and shared by every JCodeRtObject. Replacing it on each Open
			// keeps one test's gazette servers out of the next.
			JCodeRtObject.m_zdbclass = new ZdbClass();
			jro.InitDir(home, 29429, "MPT01");
			jro.InitXdb(Path.Combine(home, "db"));
			return jro;
		}

		// one row per document in PAT/main, the documents copied to the gazette server and indexed
		static void CopyAndIndex(JCodeRtObject jro)
		{
			Assert.True(jro.AddCo("PAT", "公報"));
			Assert.True(jro.AddTable("PAT", "main", "公報", new string[] { "pn\t公報番号" }));
			// The third column is pn. Rows are saved in this order, so map bit 0 is 04123456 and
			// bit 1 is 04123457.
			jro.SaveDatas("PAT", "main", null, new string[][] { new string[] { "", "", "04123456" }, new string[] { "", "", "04123457" } }, "");
			jro.Commit("PAT", "main", "");
			jro.CopyPatDatas("cd1", 0, "A", "04123456", 0, MakeDoc(Doc1), "", 0);
			jro.CopyPatDatas("cd1", 0, "A", "04123457", 0, MakeDoc(Doc2), "", 0);
			// Matches the two CopyPatDatas calls above.
			jro.SetCopyCount(2, 0);
			Assert.True(jro.PatDbToh("", 0));
			// Indexing goes on after PatDbToh returns; the third value of GetPatDbToh turns -1
			// when it is done.
			Assert.True(ServerTests.WaitFor(() => jro.GetPatDbToh("", 0)[2] == -1));
		}

		/// <summary>
		/// Returns two characters, bit 0 then bit 1 of the hit map: "10" means only 04123456
		/// matched.
		/// </summary>
		static string Hits(JCodeRtObject jro, string words, int kflg)
		{
			byte[] map = jro.GetMap("PAT", "zindex", "zkey", words, kflg, "");
			ByteFunc bf = new ByteFunc();
			return "" + bf.bm_qus(map, 0) + bf.bm_qus(map, 1);
		}

		[Fact]
		public void CopiedDocumentsAreIndexed()
		{
			string home = MakeHome("gzcopy", 29420, true);
			JCodeRtObject jro = Open(home);
			CopyAndIndex(jro);
			Assert.Equal(new int[] { 2, 2, -1 }, jro.GetPatDbToh("", 0));
			// 04123456 is filed under 04123001/04123401/04123451: the number rounded down to the
			// thousand, the hundred and the ten, each plus one.
			Assert.True(File.Exists(Path.Combine(home, "zdb", "cd1", "DOCUMENT", "A", "04123001", "04123401", "04123451", "04123456.doc")));
			Assert.Equal(new string[] { "2", Path.Combine(home, "zidx"), Path.Combine(home, "zdb"), "False" }, jro.GetZDbList()[0]);
			Assert.Equal(2, JCodeRtObject.m_zdbclass.m_zserver.GetMyObject(0).GetCopyCount());
		}

		[Fact]
		public void SearchFindsDocumentsByWordsTheyContain()
		{
			JCodeRtObject jro = Open(MakeHome("gzsearch", 29421, true));
			CopyAndIndex(jro);
			Assert.Equal("10", Hits(jro, "紙送り", 0));
			Assert.Equal("01", Hits(jro, "洗う", 0));
			Assert.Equal("11", Hits(jro, "装置", 0));
			Assert.Equal("00", Hits(jro, "自動車", 0));
			Assert.Equal("00", Hits(jro, "洗濯機", 0));
			// Words are separated by tabs. With kflg 0 any word is enough; with kflg 1 a document
			// needs them all.
			Assert.Equal("11", Hits(jro, "紙送り\t洗う", 0));
			Assert.Equal("00", Hits(jro, "紙送り\t洗う", 1));
			foreach (System.Collections.ArrayList a in new ZRtObject().GetPCodeLevel("", 18))
			{
				Assert.Empty(a);
			}
			byte[] map = jro.GetMap("PAT", "zindex", "zkey", "衣類", 0, "");
			Assert.Equal("04123457", jro.GetDatasByMap("PAT", "main", map, 10, "").Single()[2]);
		}

		[Fact]
		public void RankedSearchWeighsAbstractAndClaims()
		{
			JCodeRtObject jro = Open(MakeHome("gzrank", 29422, true));
			CopyAndIndex(jro);
			// 装置 is in Doc1's abstract and claims but only in Doc2's claims. With 2 as the third
			// argument Doc1 comes first with the higher score; with 0 the two score the same.
			int[][] jun = jro.JunKensakuNos("PAT", "装置", 2, 1, null, 0, "");
			Assert.Equal(new int[] { 0, 1 }, jun.Select(j => j[0]).ToArray());
			Assert.True(jun[0][1] > jun[1][1]);
			jun = jro.JunKensakuNos("PAT", "装置", 0, 1, null, 0, "");
			Assert.Equal(jun[0][1], jun[1][1]);
			string[][] rows = jro.JunKensakuList("PAT", "衣類", 1, 1, null, 0, "");
			Assert.Equal("04123457", rows.Single()[2]);
		}

		[Fact]
		public void DocumentTextPageAndPdfComeBack()
		{
			string home = MakeHome("gzdoc", 29423, true);
			CopyAndIndex(Open(home));
			// the gazette servers count their documents when opened
			JCodeRtObject jro = Open(home);
			Assert.Contains("【課題】紙送りを速くする装置。", jro.GetSdoText(0, "cd1", "A", "04123456", new string[] { "ABJ" }, ""));
			Assert.Equal("【請求項1】衣類を洗う装置。\r\n", jro.GetSdoTexts(0, "cd1", "A", "04123457", new string[] { "BIJ", "CLJ" }, "")[1]);
			// Page 2 of Doc2 is its ABJ page, so the abstract is there and the BIJ title 洗濯機 is
			// not.
			string page = jro.GetPageXml(1, "cd1", "A", "04123457", "", 0, Sdos, 2, 10, 10, 0);
			Assert.Contains("<Page>2</Page><TotalPage>3</TotalPage>", page);
			Assert.Contains("【課題】衣類を水で洗う。", page);
			Assert.DoesNotContain("洗濯機", page);
			byte[] pdf = jro.GetPdfData(0, "cd1", "A", "04123456", 5, Sdos, "");
			Assert.Equal("%PDF", Encoding.ASCII.GetString(pdf, 0, 4));
			// A number that was never copied gives null, not an empty PDF.
			Assert.Null(jro.GetPdfData(0, "cd1", "A", "04999999", 5, Sdos, ""));
		}

		[Fact]
		public void ZdbHostServesTheSameCallsOverRemoting()
		{
			string home = MakeHome("gzremote", 29424, false);
			ServerTests.CopyPrograms(home, "ZdbHost.exe", "cyviVo.dll", "quaneTro.dll");
			Process host = ServerTests.Mono(home, "ZdbHost.exe port=29424");
			try
			{
				Assert.True(ServerTests.WaitFor(() => ServerTests.Listening(29424)));
				JCodeRtObject jro = Open(home);
				// With local False, the object behind the first gazette server is a remoting proxy
				// to ZdbHost, not an in-process instance.
				Assert.True(RemotingServices.IsTransparentProxy(JCodeRtObject.m_zdbclass.m_zserver.GetMyObject(0)));
				CopyAndIndex(jro);
				Assert.Equal("01", Hits(jro, "洗う", 0));
				Assert.Equal("00", Hits(jro, "自動車", 0));
				Assert.Equal(new int[] { 0, 1 }, jro.JunKensakuNos("PAT", "装置", 2, 1, null, 0, "").Select(j => j[0]).ToArray());
				Assert.Contains("【課題】紙送りを速くする装置。", jro.GetSdoText(0, "cd1", "A", "04123456", new string[] { "ABJ" }, ""));

				// restarted, the host counts the copied documents: pages come back by document number
				ServerTests.Kill(host);
				host = ServerTests.Mono(home, "ZdbHost.exe port=29424");
				Assert.True(ServerTests.WaitFor(() => ServerTests.Listening(29424)));
				jro = Open(home);
				Assert.Contains("【課題】衣類を水で洗う。", jro.GetPageXml(1, "cd1", "A", "04123457", "", 0, Sdos, 2, 10, 10, 0));
				Assert.Equal("%PDF", Encoding.ASCII.GetString(jro.GetPdfData(0, "cd1", "A", "04123457", 5, Sdos, ""), 0, 4));
			}
			finally
			{
				// The host is killed in finally as well, so a failed assertion does not leave
				// ZdbHost holding port 29424.
				ServerTests.Kill(host);
			}
		}
	}
}
