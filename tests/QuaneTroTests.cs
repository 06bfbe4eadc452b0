using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;
using quaneTro;

namespace Tests
{
	public class QuaneTroTests
	{
		static string NewDir()
		{
			string dn = Path.Combine(Path.GetTempPath(), "qt" + Guid.NewGuid().ToString("N").Substring(0, 8));
			Directory.CreateDirectory(dn);
			return dn;
		}

		static PatReki LoadReki()
		{
			return new PatReki(AppDomain.CurrentDomain.BaseDirectory + "\\PatDocReki.xml");
		}

		[Fact]
		public void PatRekiConvertsEraDatesNumbersAndKinds()
		{
			PatReki pr = LoadReki();
			Assert.NotNull(pr.m_topNode);
			// 日付: 西暦 <-> 和暦
			Assert.Equal("平16.04.01", pr.CnvDate("20040401", pr.YYYYMMDD, pr.WYYDMMDDD));
			Assert.Equal("4160401", pr.CnvDate("20040401", pr.YYYYMMDD, pr.IYYMMDD));
			Assert.Equal("20040401", pr.CnvDate("H160401", pr.KYYMMDD, pr.YYYYMMDD));
			Assert.Equal("令01.05.01", pr.CnvDate("20190501", pr.YYYYMMDD, pr.WYYDMMDDD));
			Assert.Equal("昭64.01.07", pr.CnvDate("19890107", pr.YYYYMMDD, pr.WYYDMMDDD));
			// 番号
			Assert.Equal("2003123456", pr.CnvNumber("平15-123456", "", "", pr.WYYHNNNNNN, pr.YYYYNNNNNN));
			Assert.Equal("415123456", pr.CnvNumber("002003123456", "", "", pr.DVYYYYNNNNNN, pr.IYYNNNNNN));
			Assert.Equal("20040401", pr.InputConvertKeyData(2, "H16.4.1"));
			// 公報種別
			Assert.Equal("特開", pr.GetKsSName("a"));
			Assert.Equal("特許公報(B)", pr.GetKsName("B9"));
			Assert.Equal("A@002004123456", pr.GetSysDocByJp("特開2004-123456"));
			Assert.Equal("特開平7-123456", pr.GetJpDocBySys("A", "1995123456", 0));
			PatReki.KsInfo ki = pr.CleanUp("特許第3123456号");
			Assert.Equal("B9", ki.key);
			Assert.Equal("3123456", pr.m_docnum);
			Assert.Null(pr.CleanUp("特願2004-123456"));
			ArrayList kis = pr.GetKsInfos(50, 0);
			Assert.True(kis.Count >= 10);
			Assert.Equal(2, pr.GetMVer("2.0"));
			Assert.Equal("20060101", pr.GetIpcHan("8", pr.HAN2DATE));
			// PatUtil: 文書名から公報番号
			Assert.Equal("特開2004-123456", PatUtil.GetDocumentTitle(pr, "a", "04123456"));
			Assert.Equal("特許3123456号", PatUtil.GetDocumentTitle(pr, "b9", "03123456"));
		}
	}
}
