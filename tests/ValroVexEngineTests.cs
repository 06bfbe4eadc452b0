using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;

namespace Tests
{
	public class ValroVexEngineTests
	{
		static string NewDir(string name)
		{
			string dn = Path.Combine(Path.GetTempPath(), "valro-" + name + "-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dn);
			return dn;
		}

		[Fact]
		public void GXtoolTableSavesFindsAndReadsRecords()
		{
			string dn = NewDir("gx");
			File.WriteAllText(Path.Combine(dn, "serviceenv.xml"), "<serviceenv><db>db</db><data>data</data><cos/></serviceenv>");
			valroVex.GXtool gt = new valroVex.GXtool();
			Assert.Equal(0, gt.SetTool(dn, null));
			Assert.Equal(0, gt.AddCo("C1", "会社", 0));
			Assert.Equal(-2, gt.AddCo("C1", "会社", 0));
			ArrayList dblst = new ArrayList();
			Hashtable sht = new Hashtable();
			gt.WriteTableNode(dblst, "C1", "t1", "<table><fname>t1</fname><tag>rec</tag><mkey>k1</mkey></table>",
				"<top><rec><name>k1:String:名前:Single/uniq</name><num>k2:String:番号:Single</num></rec></top>", sht);
			valroVex.OpenDbInfo odi = gt.GetDbInfoByTable(dblst, "C1", "t1");
			Assert.NotNull(odi);
			string[][] paths = gt.GetPathInfo("C1", "t1", null, 0);
			Assert.Equal(5, paths.Length);
			Assert.Equal("k1", paths[3][1]);
			Assert.Equal(0, odi.m_xdb.SaveData(paths, new string[] { "", "", "", "山田", "001" }, "", "", sht));
			Assert.Equal(1, odi.m_xdb.SaveData(paths, new string[] { "", "", "", "鈴木", "002" }, "", "", sht));
			Assert.Equal(-2, odi.m_xdb.SaveData(paths, new string[] { "", "", "", "山田", "003" }, "", "", sht));
			odi.m_xdb.Commit(sht);
			string[] rec = odi.m_xdb.GetData(paths, "k1", "鈴木", sht);
			Assert.Equal("鈴木", rec[3]);
			Assert.Equal("002", rec[4]);
			Assert.Equal("山田", odi.m_xdb.GetDataByNo(paths, 0)[3]);

			// a second tool opens the saved table from the folder
			valroVex.GXtool gt2 = new valroVex.GXtool();
			gt2.SetTool(dn, null);
			ArrayList dblst2 = new ArrayList();
			gt2.CreateCoXdb(dblst2, "C1", 0);
			valroVex.OpenDbInfo odi2 = gt2.GetDbInfoByTable(dblst2, "C1", "t1");
			Assert.Equal("002", odi2.m_xdb.GetData(paths, "k1", "鈴木", sht)[4]);
			Assert.Equal(0, odi2.m_xdb.GetId("k1", "山田"));
			byte[] map = odi2.m_xdb.GetMap(paths[3], "山田 or 鈴木", sht, null);
			Assert.Equal(2, odi2.m_xdb.GetDatasByMap(paths, map, -1, 0).Length);
		}

		static valroVex.MainInfo CdDoc(string pn, string an, string title, string pa)
		{
			valroVex.MainInfo mi = new valroVex.MainInfo();
			mi.bk = "00001";
			mi.wpn = pn;
			mi.an = an;
			mi.ipc.Add("G06F  17/30         ");
			mi.title = title;
			valroVex.CdPaInfo cpi = new valroVex.CdPaInfo();
			cpi.co = "JP";
			cpi.name = pa;
			cpi.num = "00000001234";
			mi.pa.Add(cpi);
			return mi;
		}

		static valroVex.DocPtr[] Ptrs(params int[] nos)
		{
			valroVex.DocPtr[] dps = new valroVex.DocPtr[nos.Length];
			for (int i = 0; i < nos.Length; i++)
			{
				dps[i] = new valroVex.DocPtr();
				dps[i].doc = nos[i];
				dps[i].ptr = nos[i];
			}
			return dps;
		}

		[Fact]
		public void PCdromWritesContentsAndIndexAndReadsThemBack()
		{
			string dn = NewDir("cd");
			string preki = Path.Combine(dn, "PatDocReki.xml");
			File.WriteAllText(preki, "<top><kss><ks><key>B9</key><sname>特許</sname><kstype>5</kstype><sort>4</sort></ks></kss></top>");

			valroVex.PCdrom pw = new valroVex.PCdrom(preki);
			pw.m_pver = 0;
			pw.ver = "01";
			pw.o_hdate = "(H)15.06.04     ";
			pw.o_cdtype = "P(H)15-001      ";
			pw.ban = "000001";
			valroVex.CdKsInfo cki = new valroVex.CdKsInfo();
			cki.name = "特許公報(B9)";
			cki.ks = "B9";
			cki.kstype = 1;
			cki.brange = "1234567-1234568    ";
			cki.buflen = 2048;
			cki.contentsar.Add(CdDoc("B9-1234567", "2003-012345", "検索装置", "特許株式会社"));
			cki.contentsar.Add(CdDoc("B9-1234568", "2003-012346", "表示装置", "特許株式会社"));
			valroVex.CdKeyListInfo pa = new valroVex.CdKeyListInfo();
			pa.key = "PA";
			pa.name = "出願人";
			pa.keylen = 65535;
			pa.keydoc = 0;
			pa.ht = new quaneTro.HTable();
			pa.ht.HTableAddObject("特許株式会社", Ptrs(0, 1));
			cki.keyar.Add(pa);
			valroVex.CdKeyListInfo an = new valroVex.CdKeyListInfo();
			an.key = "AN";
			an.name = "出願番号";
			an.keylen = 11;
			an.keydoc = 1;
			an.ht = new quaneTro.HTable();
			an.ht.HTableAddObject("2003-012345", Ptrs(0));
			an.ht.HTableAddObject("2003-012346", Ptrs(1));
			cki.keyar.Add(an);
			pw.ksar.Add(cki);
			pw.MakeAbstruct(dn, "CD1", "");

			valroVex.PCdrom pc = new valroVex.PCdrom(preki);
			Assert.Equal(0, pc.Open(Path.Combine(dn, "CD1")));
			Assert.Equal("P", pc.cdtype);
			Assert.Equal("B9", ((valroVex.CdKsInfo)pc.ksar[0]).ks);
			pc.ReadContents();
			pc.ReadKeyList();
			pc.ReadKeyData();
			Assert.Equal(2, pc.GetCdList("", null, null, 100).Count);

			ArrayList hits = pc.GetList(pc.Kensaku("AN", "2003-012346"));
			Assert.Single(hits);
			valroVex.MainInfo mi = (valroVex.MainInfo)hits[0];
			Assert.Equal("01234568", mi.file);
			Assert.Equal("特許1234568号", mi.wpn);
			Assert.Equal("表示装置", mi.title);
			Assert.Equal("特許株式会社", ((valroVex.CdPaInfo)mi.pa[0]).name);
			Assert.Equal("2003-012346", (string)mi.GetMainKeyInfo("AN").datar[0]);
			Assert.Equal(2, pc.GetList(pc.Kensaku("PA", "特許株式会社")).Count);
			Assert.Equal(new string[] { "2003-012345", "2003-012346" }, pc.GetKeyData("AN"));

			valroVex.MainInfo back = pc.GetMainInfo("B9", mi.pos);
			Assert.Equal("表示装置", back.title);
			Assert.Equal("2003-012346", back.an);
			Assert.Equal("G06F  17/30         ", (string)back.ipc[0]);

			string[][] rows = pc.GetDatasByMap(pc.GetPathInfo("cd", new string[] { "AN", "Title" }, 0), pc.Kensaku("AN", "2003-012345"));
			Assert.Equal(new string[] { "2003-012345", "検索装置" }, rows[0]);
		}
	}
}
