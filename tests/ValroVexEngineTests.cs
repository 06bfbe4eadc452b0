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
		}
	}
}
