using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using Xunit;

namespace Tests
{
	public class ValroVexEngineTests : IDisposable
	{
		ArrayList m_dirs = new ArrayList();

		string NewDir(string name)
		{
			string dn = TestUtil.NewDir("valro-" + name + "-");
			m_dirs.Add(dn);
			return dn;
		}

		public void Dispose()
		{
			foreach (string dn in m_dirs)
			{
				Directory.Delete(dn, true);
			}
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

			// a record saved again under its id takes its new key
			Assert.Equal(1, odi.m_xdb.SaveData(paths, new string[] { "", "", "1", "佐藤", "002" }, "", "", sht));
			odi.m_xdb.Commit(sht);
			Assert.Equal("002", odi.m_xdb.GetData(paths, "k1", "佐藤", sht)[4]);
			Assert.Null(odi.m_xdb.GetData(paths, "k1", "鈴木", sht));

			// of four records (ids 0-3) id 2 is deleted
			Assert.Equal(2, odi.m_xdb.SaveData(paths, new string[] { "", "", "", "田中", "003" }, "", "", sht));
			Assert.Equal(3, odi.m_xdb.SaveData(paths, new string[] { "", "", "", "高橋", "004" }, "", "", sht));
			odi.m_xdb.Commit(sht);
			odi.m_xdb.DeleteByNos(new int[][] { new int[] { 2 } });
			odi.m_xdb.Commit(sht);
			Assert.Null(odi.m_xdb.GetData(paths, "k1", "田中", sht));

			// a second tool opens the saved table from the folder
			valroVex.GXtool gt2 = new valroVex.GXtool();
			gt2.SetTool(dn, null);
			ArrayList dblst2 = new ArrayList();
			gt2.CreateCoXdb(dblst2, "C1", 0);
			valroVex.OpenDbInfo odi2 = gt2.GetDbInfoByTable(dblst2, "C1", "t1");
			Assert.Equal("002", odi2.m_xdb.GetData(paths, "k1", "佐藤", sht)[4]);
			Assert.Null(odi2.m_xdb.GetData(paths, "k1", "鈴木", sht));
			Assert.Equal(0, odi2.m_xdb.GetId("k1", "山田"));
			Assert.Null(odi2.m_xdb.GetData(paths, "k1", "田中", sht));
			Assert.Equal("004", odi2.m_xdb.GetData(paths, "k1", "高橋", sht)[4]);
			Assert.Equal(new string[] { "", "", "3", "高橋", "004" }, odi2.m_xdb.GetDataByNo(paths, 3));
			byte[] map = odi2.m_xdb.GetMap(paths[3], "山田 or 佐藤 or 高橋", sht, null);
			Assert.Equal(3, odi2.m_xdb.GetDatasByMap(paths, map, -1, 0).Length);
			byte[] m2 = odi2.m_xdb.GetMap(new string[] { "", null }, "(k1=山田) or (k1=佐藤)", sht, null);
			Assert.Equal(2, odi2.m_xdb.GetDatasByMap(paths, m2, -1, 0).Length);
		}

		[Fact]
		public void GXdbKeyDocTableSavesAndFindsRecords()
		{
			string dn = NewDir("gxd");
			File.WriteAllText(Path.Combine(dn, "serviceenv.xml"), "<serviceenv><db>db</db><cos/></serviceenv>");
			valroVex.GXtool gt = new valroVex.GXtool();
			gt.SetTool(dn, null);
			gt.AddCo("C1", "会社", 0);
			gt.WriteTableNode(new ArrayList(), "C1", "t2", "<table><fname>t2</fname><tag>rec</tag><mkey>k1</mkey></table>",
				"<top><rec><name>k1:String:名前:Single</name><num>k2:String:番号:Single</num></rec></top>", null);
			string[][] paths = gt.GetPathInfo("C1", "t2", null, 0);

			// the KeyDoc flavour of a table: GXdb opened with Open_new
			valroVex.GXdb gdb = new valroVex.GXdb(gt.m_db + "\\C1\\t2", 1);
			gdb.SetData(gt.m_db, 0);
			gdb.SetData("k1", 2);
			gdb.SetData(dn + "\\C1\\base\\t2.xml", 3);
			gdb.SetData("rec", 4);
			Assert.Equal(0, gdb.Open_new("C1", "t2"));
			Hashtable sht = new Hashtable();
			Assert.Equal(0, gdb.SaveData(paths, new string[] { "", "", "", "山田", "001" }, "", "", sht));
			Assert.Equal(1, gdb.SaveData(paths, new string[] { "", "", "", "鈴木", "002" }, "", "", sht));
			gdb.Commit(sht);
			Assert.Equal("002", gdb.GetData(paths, "k1", "鈴木", sht)[4]);
			Assert.Equal("001", gdb.GetData(paths, "k1", "山田", sht)[4]);

			// the records of a key as XML of the table's base (BlockData.ReadKeyData)
			string[][] tree = { new string[] { "鈴木", "" } };
			gdb.GetKeyDoc("k1").GetTreeDatasByDatas(tree, sht, gdb, 1);
			Assert.Equal("<rec><name>鈴木</name><num>002</num></rec>\r\n", tree[0][1]);
			gdb.Close();

			valroVex.GXdb again = new valroVex.GXdb(gt.m_db + "\\C1\\t2", 1);
			again.SetData(gt.m_db, 0);
			again.SetData("k1", 2);
			again.SetData(dn + "\\C1\\base\\t2.xml", 3);
			Assert.Equal(0, again.Open_new("C1", "t2"));
			Assert.Equal("002", again.GetData(paths, "k1", "鈴木", sht)[4]);
			Assert.Null(again.GetData(paths, "k1", "佐藤", sht));

			// a key's buffer of positions: one position deleted from a single one, a list and a packed list
			valroVex.KeyDoc kd = again.GetKeyDoc("k1");
			byte[] dat = Encoding.GetEncoding("SHIFT-JIS").GetBytes("佐藤");
			byte[] buf = kd.MakeBuf(null, dat, 5, 0);
			Assert.Null(kd.DeleteBuf(buf, dat, 5, 0));
			buf = kd.MakeBuf(buf, dat, 9, 0);
			Assert.Equal(new object[] { 9 }, KeyDocPositions(kd.DeleteBuf(buf, dat, 5, 0)).ToArray());
			for (int i = 10; i < 110; i++)
			{
				buf = kd.MakeBuf(buf, dat, i, 0);
			}
			ArrayList rest = KeyDocPositions(kd.DeleteBuf(buf, dat, 50, 0));
			Assert.Equal(101, rest.Count);
			Assert.DoesNotContain(50, rest.ToArray());
		}

		static ArrayList KeyDocPositions(byte[] buf)
		{
			quaneTro.BmFunc bmf = new quaneTro.BmFunc();
			new valroVex.KeyDoc.ReadBufData(buf, 0).SetBm(bmf, 0);
			return bmf.GetIntArray();
		}

		static valroVex.KeyIndexBlock KiBlock(valroVex.KeyIndex ki, params string[] keys)
		{
			valroVex.KeyIndexBlock kib = new valroVex.KeyIndexBlock();
			kib.m_rec = new valroVex.MyArray();
			for (int i = 0; i < keys.Length; i++)
			{
				valroVex.KeyIndexRec kir = new valroVex.KeyIndexRec();
				kir.m_dat = ki.GetBytes(keys[i]);
				kir.m_poss.Add(new valroVex.KeyIndexPos(keys[i][0] - 'A'));
				kib.m_rec.Add(kir);
				kib.m_dat = kir.m_dat;
			}
			return kib;
		}

		[Fact]
		public void KeyIndexFindsListsAndDeletesKeysOfItsBlocks()
		{
			valroVex.KeyIndex ki = new valroVex.KeyIndex();
			ki.m_type = 0;
			valroVex.KeyIndexBlock kib = KiBlock(ki, "B", "C", "D");

			// lookups that first test the block's top: a key past the top is looked for, one before it goes in at 0
			foreach (int ffind in new int[] { 3, 13, 23 })
			{
				ki.m_ffind = ffind;
				int ino = -1;
				Assert.NotNull(ki.GetKeyIndexRec(null, kib, ki.GetBytes("C"), ref ino));
				Assert.Equal(1, ino);
				ino = -1;
				Assert.Null(ki.GetKeyIndexRec(null, kib, ki.GetBytes("A"), ref ino));
				Assert.Equal(0, ino);
			}
			ki.m_ffind = -1;

			// the keys of a block whose records lie in a map
			quaneTro.HTable kht = new quaneTro.HTable();
			byte[] map = new byte[1];
			new quaneTro.ByteFunc().bm_set(map, 2);
			ki.GetKeyAllListRec(null, kht, kib, 0, map);
			Assert.Single(kht.hsidx);
			Assert.Equal("C", ((quaneTro.HTable.HTableDat)kht.hsidx[0]).key);

			// a key deleted from the first of two saved blocks: both blocks stay in the index
			string dn = NewDir("ki");
			ki.m_dn = dn;
			ki.m_skey = "k1";
			Directory.CreateDirectory(dn + "/kik1");
			valroVex.MyArray lblock = new valroVex.MyArray();
			lblock.Add(KiBlock(ki, "B", "C"));
			lblock.Add(KiBlock(ki, "E", "F"));
			ki.SaveKeyBlocks(lblock);
			valroVex.MyArray dblock = new valroVex.MyArray();
			dblock.Add(KiBlock(ki, "B"));
			ki.DeleteKeyBlocks(dblock);
			Assert.Equal(new string[] { "0\tC", "1\tF" }, File.ReadAllLines(dn + "/kik1/ctr.dat"));
			Assert.Equal(new string[] { "C\t2" }, File.ReadAllLines(dn + "/kik1/dat-0.dat"));
			Assert.Equal(2, File.ReadAllLines(dn + "/kik1/dat-1.dat").Length);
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

		[Fact]
		public void PCdromWritesDvdCsvContentsAndReadsThemBack()
		{
			string dn = NewDir("dvd");
			string preki = Path.Combine(dn, "PatDocReki.xml");
			File.WriteAllText(preki, "<top><kss><ks><key>A</key><sname>特開</sname><kstype>0</kstype><sort>1</sort></ks></kss></top>");

			valroVex.PCdrom pw = new valroVex.PCdrom(preki);
			pw.m_pver = 1;
			pw.m_thru = 1;
			pw.m_mver = 2;
			pw.ver = "2.0";
			pw.o_hdate = "(H)15.06.04";
			pw.o_cdtype = "P(2003)-001";
			pw.ban = "000001";
			valroVex.CdKsInfo cki = new valroVex.CdKsInfo();
			cki.name = "公開特許公報(A)";
			cki.ks = "A";
			cki.fpn = "2003-012345";
			cki.epn = "2003-012346";
			cki.buflen = 2048;
			for (int i = 0; i < 2; i++)
			{
				valroVex.MainInfo mi = CdDoc("", "2002-00010" + i, i == 0 ? "検索装置" : "", "特許株式会社");
				mi.pn = "2003-01234" + (5 + i);
				mi.si.Add("01");
				cki.contentsar.Add(mi);
			}
			valroVex.CdKeyListInfo an = new valroVex.CdKeyListInfo();
			an.key = "PN";
			an.name = "公開番号";
			an.keylen = 12;
			an.keydoc = 1;
			an.ht = new quaneTro.HTable();
			an.ht.HTableAddObject("002003012345", Ptrs(0));
			an.ht.HTableAddObject("002003012346", Ptrs(1));
			cki.keyar.Add(an);
			pw.ksar.Add(cki);
			pw.MakeAbstruct(dn, "DVD1", "");

			valroVex.PCdrom pc = new valroVex.PCdrom(preki);
			Assert.Equal(0, pc.Open(Path.Combine(dn, "DVD1")));
			Assert.Equal(1, pc.m_pver);
			Assert.Equal("2003", pc.nnen);
			pc.ReadContents();
			pc.ReadKeyList();
			pc.ReadKeyData();
			Assert.Equal(2, pc.GetCdList("", null, null, 100).Count);
			ArrayList hits = pc.GetList(pc.Kensaku("PN", "2003012346"));
			Assert.Single(hits);
			valroVex.MainInfo back = (valroVex.MainInfo)hits[0];
			Assert.Equal("2003012346", back.file);
			Assert.Equal("特開2003-12346", back.wpn);
			Assert.Equal("2002-000101", back.an);
			Assert.Equal("", back.title);
			Assert.Equal("01", (string)back.si[0]);
			Assert.Equal("特許株式会社", ((valroVex.CdPaInfo)back.pa[0]).name);
			Assert.Equal("検索装置", ((valroVex.MainInfo)((valroVex.CdKsInfo)pc.ksar[0]).contentsar[0]).title);
		}

		[Fact]
		public void PCdromWritesDesignCdCsvAndReadsItBack()
		{
			string dn = NewDir("dg");
			string preki = Path.Combine(dn, "PatDocReki.xml");
			File.WriteAllText(preki, "<top><wrekis><wreki><key>H</key><sname>平</sname><name>平成</name><no>4</no><range>19890108</range></wreki></wrekis></top>");

			valroVex.PCdrom pw = new valroVex.PCdrom(preki);
			pw.m_pver = 2;
			pw.hdate = "20030604";
			pw.cdtype = "D";
			pw.nban = "001";
			pw.ban = "000001";
			valroVex.CdKsInfo cki = new valroVex.CdKsInfo();
			cki.name = "意匠公報";
			cki.ename = "Design";
			cki.ks = "DG";
			cki.brange = "1234567-1234568";
			cki.Count = 2;
			string[] nums = { "1234567", "1234568/1" };
			for (int i = 0; i < nums.Length; i++)
			{
				valroVex.MainInfo mi = CdDoc(nums[i], "2002-00012" + i, i == 0 ? "椅子" : "机", "意匠株式会社");
				mi.ipc[0] = "C1-11";
				mi.pd = "2003.06.04";
				mi.ad = "2002.01.10";
				mi.file = "123456" + (7 + i);
				mi.eban = i == 0 ? "" : "_001";
				cki.contentsar.Add(mi);
			}
			valroVex.CdKeyListInfo rn = new valroVex.CdKeyListInfo();
			rn.name = "登録番号";
			rn.ename = "Registration Number";
			rn.lkey = "RN";
			rn.kid = "RN.IDX";
			rn.keynum = 2;
			rn.ht = new quaneTro.HTable();
			rn.ht.HTableAddObject("1234567", Ptrs(0));
			rn.ht.HTableAddObject("1234568", Ptrs(1));
			cki.keyar.Add(rn);
			pw.ksar.Add(cki);
			pw.MakeAbstruct(dn, "DVD1", "");

			valroVex.PCdrom pc = new valroVex.PCdrom(preki);
			Assert.Equal(0, pc.Open(Path.Combine(dn, "DVD1")));
			Assert.Equal(2, pc.m_pver);
			Assert.Equal("20030604", pc.hdate);
			Assert.Equal("D", pc.cdtype);
			Assert.Equal("001", pc.nban);
			pc.ReadContents();
			pc.ReadKeyList();
			pc.ReadKeyData();
			ArrayList kms = pc.Kensaku("RN", "1234568", "");
			Assert.Equal(1, pc.GetCountByKsMapArray(kms));
			string[][] rows = pc.GetDatasByMap(pc.GetPathInfo("cd", new string[] { "PN", "Title", "PA" }, 0), kms);
			Assert.Equal(new string[] { "1234568/1", "机", "意匠株式会社" }, rows[0]);
			valroVex.MainInfo back = (valroVex.MainInfo)((valroVex.CdKsInfo)pc.ksar[0]).contentsar[1];
			Assert.Equal("1234568", back.file);
			Assert.Equal("_001", back.eban);
			Assert.Equal("C1-11", (string)back.ipc[0]);
			Assert.Equal("2003.06.04", back.pd);
		}

		[Fact]
		public void BrariMexDBReadsMapFoldersAndRanksCodes()
		{
			string dn = NewDir("mex");
			Directory.CreateDirectory(Path.Combine(dn, "idx"));
			Directory.CreateDirectory(Path.Combine(dn, "zindex"));
			File.WriteAllBytes(Path.Combine(dn, "idx", "cd-0.map"), new byte[1]);
			File.WriteAllBytes(Path.Combine(dn, "idx", "cd-1.map"), new byte[1]);
			valroVex.brariMexDB gdb = new valroVex.brariMexDB(dn, "idx");
			Assert.Equal(new int[] { 0, 1 }, gdb.m_cdno);
			File.WriteAllBytes(Path.Combine(dn, "zindex", "cd-0-0.idx"), new byte[1]);
			File.WriteAllBytes(Path.Combine(dn, "zindex", "cd-0-1.idx"), new byte[1]);
			Assert.Equal(1, new valroVex.brariMexDB(dn, "zindex").m_lvl);
			Assert.Equal(0, gdb.CheckPressType(Path.Combine(dn, "zindex", "cd-0-0"), -1));
			Assert.Equal(-1, gdb.CheckPressType(Path.Combine(dn, "zindex", "cd-0-9"), -1));

			gdb.Initdsys(Path.Combine(dn, "idx"), 17);
			Assert.Equal(3, new FileInfo(Path.Combine(dn, "idx", "dsys.idx")).Length);
			Assert.Equal(new int[] { 4, 9 }, gdb.MakeMapPos(new string[][] { new string[] { "10", "", "1" }, new string[] { "5", "", "0" } }));

			// a two-letter word gives its letters and, between them, the pair code
			valroVex.PpCode pc = new valroVex.PpCode("AB");
			int mp = -1, mpos = 0;
			ArrayList codes = new ArrayList();
			while (pc.pos != -1)
			{
				codes.Add(gdb.GetTPCode(pc, ref mp, ref mpos));
			}
			Assert.Equal(3, codes.Count);
			Assert.Equal(33, (int)codes[0]);
			Assert.True((int)codes[1] >= 8200);
			Assert.Equal(34, (int)codes[2]);

			// the most frequent codes first, then the ranking of key counts
			quaneTro.HTable ht = new quaneTro.HTable();
			ht.HTableAddNumObject(3, "100");
			ht.HTableAddNumObject(9, "200");
			ht.HTableAddNumObject(5, "300");
			ArrayList top = gdb.GetTopPcode(ht, 2);
			Assert.Equal(new object[] { "200", "300" }, top.ToArray());
			ArrayList ranks = new ArrayList();
			foreach (string key in new string[] { "特許", "実用", "意匠" })
			{
				valroVex.brariMexDB.RKeyValue rk = new valroVex.brariMexDB.RKeyValue();
				rk.key = key;
				rk.cnt = key == "実用" ? 7 : 2;
				ranks.Add(rk);
			}
			ranks.Sort(new valroVex.brariMexDB.RKeyValueComparer());
			Assert.Equal(new string[] { "実用", "意匠" }, gdb.GetTitle(ranks, 2));
			Assert.Equal(new int[] { 7, 2, 2 }, gdb.GetData(ranks, 5));
			Assert.Equal(7, gdb.GetRKeyValue(ranks, "実用").cnt);
		}

		[Fact]
		public void HZenIndexWritesMapsThatHzFileAndHZenFileSearch()
		{
			string dn = NewDir("hz");
			string[] texts = { "ソフトウエア", "ココアハウス" };
			valroVex.HZenIndex hi = new valroVex.HZenIndex();
			hi.m_dn = dn;
			hi.m_cdno = 0;
			for (int i = 0; i < texts.Length; i++)
			{
				hi.HAddFile(i, texts[i]);
			}
			hi.WriteCdJMap();

			// HzFile: the positions of ア in each text
			valroVex.HzFile hf = new valroVex.HzFile();
			Assert.True(hf.Open(dn, 0));
			Assert.Equal(2, hf.m_count);
			int a = new valroVex.PpCode("ア").ToPCode();
			valroVex.HzFile.KensakuCodeInfo kci = new valroVex.HzFile.KensakuCodeInfo();
			kci.m_jbuf = new byte[hf.m_hp[a].m_len];
			hf.m_fs.Seek(hf.m_hp[a].m_pos, SeekOrigin.Begin);
			hf.m_fs.Read(kci.m_jbuf, 0, kci.m_jbuf.Length);
			hf.Close();
			int max = 0;
			kci.GetNextPoss(ref max);
			Assert.Equal(new object[] { 5 }, kci.m_par.ToArray());
			kci.GetNextPoss(ref max);
			Assert.Equal(new object[] { 2 }, kci.m_par.ToArray());

			// HZenFile: the maps of both texts written, then words found by their letters in a row
			valroVex.HZenFile hw = new valroVex.HZenFile();
			hw.InitHZen(dn);
			hw.Open(dn, 1);
			for (int i = 0; i < hi.m_files.Count; i++)
			{
				hw.TohMap(i, ((valroVex.HZenIndex.HZenIndexRec)hi.m_files[i]).jmap);
			}
			hw.Close();
			valroVex.HZenFile hr = new valroVex.HZenFile();
			hr.Open(dn, 0);
			quaneTro.ByteFunc bf = new quaneTro.ByteFunc();
			Assert.Equal(new byte[] { 0x01 }, hr.Kensaku(bf, "ウエア", 0, 2));
			Assert.Equal(new byte[] { 0x02 }, hr.Kensaku(bf, "コア", 0, 2));
			Assert.Equal(new byte[] { 0x03 }, hr.Kensaku(bf, "ウエア ハウス", 0, 2));
			Assert.Equal(new byte[] { 0x00 }, hr.Kensaku(bf, "ウエア ハウス", 1, 2));
			hr.Close();
		}

		[Fact]
		public void GMailBuildsSendsAndParsesMail()
		{
			valroVex.gMail gm = new valroVex.gMail();
			valroVex.gMail.TempFileRec tf = new valroVex.gMail.TempFileRec();
			tf.fname = "memo.txt";
			tf.tdat = Encoding.ASCII.GetBytes("attached data");
			ArrayList afiles = new ArrayList();
			afiles.Add(tf);
			string sdata = gm.MakeSendMailData("to@example.com", "from@example.com", "特許の件", "", "", "本文です。", afiles, "", "SN1", 0, "valroVex");

			// a small SMTP peer on 127.0.0.1 takes the mail
			SmtpPeer peer = new SmtpPeer(29670, null);
			int rc = gm.SendMail("127.0.0.1", 29670, "", "", "to@example.com", "from@example.com", sdata);
			peer.Stop();
			Assert.Equal(0, rc);
			Assert.Contains("HELO ", peer.dialog.ToString());
			Assert.Contains("MAIL FROM:from@example.com", peer.dialog.ToString());
			Assert.Contains("RCPT TO:to@example.com", peer.dialog.ToString());
			string received = peer.received;

			// what the peer got parses back: headers, the ISO-2022-JP body and the attachment
			valroVex.gMail.RecMail rm = new valroVex.gMail.RecMail(gm.ConvertMailMessage(Encoding.ASCII.GetBytes(received)));
			Assert.Equal("特許の件", rm.subject);
			Assert.Equal("from@example.com", rm.from);
			Assert.Equal(0, gm.ByCheck(rm, "from@", null, null));
			Assert.Equal("valroVex", rm.mailer);
			Assert.StartsWith("本文です。", rm.body);
			Assert.Single(rm.tar);
			Assert.Equal("memo.txt", ((valroVex.gMail.TempFileRec)rm.tar[0]).fname);
			Assert.Equal("attached data", Encoding.ASCII.GetString(((valroVex.gMail.TempFileRec)rm.tar[0]).tdat));

			// with a login it goes EHLO and AUTH PLAIN; a refused login ends the send
			SmtpPeer refuse = new SmtpPeer(29671, "AUTH");
			Assert.Equal(-1002, gm.SendMail("127.0.0.1", 29671, "user", "pw", "to@example.com", "from@example.com", sdata));
			refuse.Stop();
			Assert.StartsWith("EHLO ", refuse.dialog.ToString());
			Assert.DoesNotContain("MAIL FROM", refuse.dialog.ToString());
			SmtpPeer norcpt = new SmtpPeer(29672, "RCPT");
			Assert.Equal(-1004, gm.SendMail("127.0.0.1", 29672, "", "", "to@example.com", "from@example.com", sdata));
			norcpt.Stop();
			Assert.DoesNotContain("DATA", norcpt.dialog.ToString());

			// SendMailFunc_tmp with a login sends nothing to a peer without TLS
			SmtpPeer plain = new SmtpPeer(29673, null);
			Assert.Null(gm.SendMailFunc_tmp("127.0.0.1", 29673, "to@example.com", "from@example.com", "件名", "本文", null, "user", "pw", "SN1", "valroVex"));
			plain.Stop();
			Assert.DoesNotContain("MAIL FROM", plain.dialog.ToString());

			// a Shift_JIS mail in 8 bit
			byte[] sjis = Encoding.GetEncoding("shift_jis").GetBytes("Subject: plain\r\nContent-Type: text/plain; charset=Shift_JIS\r\nContent-Transfer-Encoding: 8bit\r\n\r\n明細書の本文\r\n.\r\n");
			valroVex.gMail.RecMail rs = new valroVex.gMail.RecMail(gm.ConvertMailMessage(sjis));
			Assert.Equal("plain", rs.subject);
			Assert.Equal("明細書の本文\r\n", rs.body);
		}

		// one SMTP session on 127.0.0.1: 250 to every command but the one to refuse (550), 354 to DATA
		class SmtpPeer
		{
			public StringBuilder dialog = new StringBuilder();
			public string received;
			TcpListener listener;
			Thread thread;

			public SmtpPeer(int port, string refuse)
			{
				listener = new TcpListener(IPAddress.Loopback, port);
				listener.Start();
				thread = new Thread(delegate ()
				{
					try
					{
						using (TcpClient c = listener.AcceptTcpClient())
						{
							NetworkStream ns = c.GetStream();
							StreamReader sr = new StreamReader(ns, Encoding.ASCII);
							StreamWriter sw = new StreamWriter(ns, Encoding.ASCII);
							sw.NewLine = "\r\n";
							sw.AutoFlush = true;
							sw.WriteLine("220 peer");
							string line;
							while ((line = sr.ReadLine()) != null)
							{
								dialog.Append(line).Append('\n');
								if (refuse != null && line.StartsWith(refuse))
								{
									sw.WriteLine("550 refused");
								}
								else if (line == "DATA")
								{
									sw.WriteLine("354 go");
									StringBuilder body = new StringBuilder();
									while ((line = sr.ReadLine()) != null && line != ".")
									{
										body.Append(line).Append("\r\n");
									}
									received = body.Append(".\r\n").ToString();
									sw.WriteLine("250 queued");
								}
								else if (line == "QUIT")
								{
									sw.WriteLine("221 bye");
									break;
								}
								else
								{
									sw.WriteLine("250 ok");
								}
							}
						}
					}
					catch (Exception)
					{
					}
				});
				thread.IsBackground = true;
				thread.Start();
			}

			public void Stop()
			{
				thread.Join(10000);
				listener.Stop();
			}
		}

		[Fact]
		public void GraphUtilReadsGraphItemsAndWritesPdf()
		{
			XmlDocument g = new XmlDocument();
			g.LoadXml("<Graph><Name>出願件数</Name><Type>BarGraph</Type><Style>Horizontal</Style>"
				+ "<Location><X>100</X><Y>200</Y></Location><Size><Width>800</Width></Size>"
				+ "<ClassSeriess><ClassSeries><Title>情報</Title><Siki>G06F</Siki></ClassSeries></ClassSeriess>"
				+ "<Datas><Data><Title>2003</Title><Value>5</Value><Color>Red</Color></Data><Data><Title>2004</Title><Value>8</Value></Data></Datas></Graph>");
			valroVex.GraphUtil.GraphTagData gt = new valroVex.GraphUtil.GraphTagData(g.DocumentElement);
			Assert.True(gt.Style);
			valroVex.GraphUtil.GraphTagData.LocationSize ls = gt.GetXYRWHT();
			Assert.Equal(100, ls.X);
			Assert.Equal(200, ls.Y);
			Assert.Equal(800, ls.Width);
			Assert.Equal(1600, ls.Height);
			Assert.Equal(1000, gt.GetXYRWHT("ArcGraph").X);
			Assert.Equal("G06F", ((valroVex.GraphUtil.ClassSerieInfo)gt.ClassSeries[0]).Siki);
			Assert.Equal("8", ((valroVex.GraphUtil.GraphItemData)gt.Datas[1]).Value);

			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<top><Pages><Page><Items>"
				+ "<Item><Type>Text</Type><Text>GraphTitle</Text><Position><X>100</X><Y>100</Y></Position></Item>"
				+ "<Item><Type>BarGraph</Type><Style>Vertical</Style><Position><X>200</X><Y>1500</Y></Position><Size><Width>1000</Width><Height>800</Height></Size>"
				+ "<Datas><Data><Title>2003</Title><Value>5</Value></Data><Data><Title>2004</Title><Value>8</Value></Data></Datas></Item>"
				+ "</Items></Page></Pages></top>");
			byte[] pdf = new valroVex.GraphUtil().CreatePdfFileData(doc);
			string s = Encoding.ASCII.GetString(pdf);
			Assert.StartsWith("%PDF", s);
			Assert.Contains("GraphTitle", s);
			Assert.Contains("%%EOF", s);
			doc.LoadXml("<top><Environment><FontName>Arial</FontName></Environment><Pages/></top>");
			Assert.Null(new valroVex.GraphUtil().CreatePdfFileData(doc));
		}

		[Fact]
		public void LineFileReadsLinesFromFileBytesAndStream()
		{
			string dn = NewDir("lf");
			string fn = Path.Combine(dn, "a.txt");
			Encoding sjis = Encoding.GetEncoding("SHIFT-JIS");
			string text = "一行目\r\n" + new string('x', 3000) + "\r\n\r\n最後";
			File.WriteAllBytes(fn, sjis.GetBytes(text));
			string[] want = { "一行目", new string('x', 3000), "", "最後" };
			valroVex.LineFile lf = new valroVex.LineFile();
			Assert.True(lf.Open(fn, null));
			foreach (string w in want)
			{
				Assert.Equal(w, lf.ReadLine());
			}
			Assert.Null(lf.ReadLine());
			lf.Close();
			Assert.False(new valroVex.LineFile().Open(Path.Combine(dn, "none.txt"), null));

			valroVex.LineFile lb = new valroVex.LineFile();
			lb.Open(sjis.GetBytes("a\nb"), sjis);
			Assert.Equal("a", lb.ReadLine());
			Assert.Equal("b", lb.ReadLine());
			Assert.Null(lb.ReadLine());

			valroVex.LineFile lm = new valroVex.LineFile();
			lm.Open(new MemoryStream(sjis.GetBytes("p\r\nq\r\n")), sjis);
			lm.Seek(3, SeekOrigin.Begin);
			Assert.Equal("q", lm.ReadLine());
		}

		[Fact]
		public void ArraysKeepSortedOrderAndMaps()
		{
			// MyArray: a sorted string list past its 20-item linear range, inserts and removes
			valroVex.MyArray ma = new valroVex.MyArray();
			ma.SetInc(0);
			string[] keys = new string[30];
			for (int i = 0; i < keys.Length; i++)
			{
				keys[i] = "K" + ((i * 7) % 30).ToString("00");
				ma.IncAdd(keys[i]);
			}
			ma.IncAdd("K05");
			Assert.Equal(30, ma.GetCount());
			ArrayList got = new ArrayList();
			for (object o = ma.GetFirst(); o != null; o = ma.GetNext())
			{
				got.Add(o);
			}
			Array.Sort(keys, StringComparer.Ordinal);
			Assert.Equal(keys, (string[])got.ToArray(typeof(string)));
			ma.RemoveAt(0);
			Assert.Equal("K01", ma.Get(0));
			MyArrayInt();

			// SimpleArray: sorted by the Shift_JIS bytes
			valroVex.SimpleArray sa = new valroVex.SimpleArray();
			sa.SetInc(0);
			foreach (string k in new string[] { "特許", "実用", "意匠", "実用" })
			{
				sa.IncAdd(k);
			}
			Assert.Equal(3, sa.GetCount());
			Encoding sjis = Encoding.GetEncoding("SHIFT-JIS");
			for (int i = 1; i < sa.GetCount(); i++)
			{
				Assert.True(quaneTro.ByteFunc.Compare(sjis.GetBytes((string)sa.Get(i - 1)), sjis.GetBytes((string)sa.Get(i))) < 0);
			}

			// ArFunc: sorted ints as bytes
			valroVex.ArFunc af = new valroVex.ArFunc();
			Assert.Null(af.GetIntBytes());
			af.m_ar.Add(300);
			af.m_ar.Add(2);
			byte[] ib = af.GetIntBytes();
			Assert.Equal(2, quaneTro.ByteFunc.SubInt(ib, 0));
			Assert.Equal(300, quaneTro.ByteFunc.SubInt(ib, 4));

			// JyunMap: positions as steps of 255/254/253 and a rest, read back by HZenFile
			valroVex.JyunMap jm = new valroVex.JyunMap();
			jm.Add(3);
			jm.Add(30000);
			byte[] map = jm.GetJMap();
			Assert.Equal(new byte[] { 3, 255, 254, 253, 253, 253, 253, 253, 253, 253, 253, 143 }, map);
			Assert.Equal(new object[] { 3, 30000 }, new valroVex.HZenFile().GetPosInt(map).ToArray());
		}

		static void MyArrayInt()
		{
			valroVex.MyArray mi = new valroVex.MyArray();
			mi.SetInc(10);
			foreach (int n in new int[] { 5, 1, 3 })
			{
				mi.IncAdd(n);
			}
			Assert.Equal(new object[] { 1, 3, 5 }, new object[] { mi.Get(0), mi.Get(1), mi.Get(2) });
		}

		[Fact]
		public void DatRonriParsesSearchExpressions()
		{
			valroVex.DatRonri dr = new valroVex.DatRonri("特許  and (装置 or 方法)");
			Assert.Equal("0*(1+2)", dr.ronri);
			Assert.Equal(new object[] { "特許", "装置", "方法" }, dr.rpar.ToArray());
			valroVex.DatRonri sp = new valroVex.DatRonri("特許 装置");
			Assert.Equal("0+1", sp.ronri);
		}

		[Fact]
		public void PcCtrlGetHostName()
		{
			Assert.Equal(Dns.GetHostName(), valroVex.PcCtrl.GetHostName());
		}
	}
}
