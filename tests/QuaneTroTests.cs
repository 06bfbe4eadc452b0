using System;
using System.Collections;
using System.IO;
using System.Text;
using Xunit;
using static Tests.TestUtil;
using quaneTro;

namespace Tests
{
	public class QuaneTroTests
	{
		static PatReki LoadReki()
		{
			return new PatReki(AppDomain.CurrentDomain.BaseDirectory + "\\PatDocReki.xml");
		}

		// 1 ビット BMP (白 = 1, 黒 = 0): 左上に黒い四角
		internal static byte[] MakeBmp(int w, int h)
		{
			int stride = ((w + 31) / 32) * 4;
			byte[] bmp = new byte[62 + stride * h];
			ByteFunc.SetString("BM", bmp, 0, 2);
			ByteFunc.SetInt(bmp.Length, bmp, 2);
			ByteFunc.SetInt(62, bmp, 10);
			ByteFunc.SetInt(40, bmp, 14);
			ByteFunc.SetInt(w, bmp, 18);
			ByteFunc.SetInt(h, bmp, 22);
			ByteFunc.SetShort(1, bmp, 26);
			ByteFunc.SetShort(1, bmp, 28);
			ByteFunc.SetInt(stride * h, bmp, 34);
			bmp[58] = 255; bmp[59] = 255; bmp[60] = 255;
			for (int i = 62; i < bmp.Length; i++) bmp[i] = 255;
			for (int y = 2; y < 10; y++)
			{
				int row = 62 + (h - 1 - y) * stride;
				bmp[row + 1] = 0; bmp[row + 2] = 0x0F;
			}
			return bmp;
		}

		// ガゼット TIFF の IFD (MMR 1 枚)
		static TiffItem NewTiffItem()
		{
			TiffItem ti = new TiffItem();
			int[][] tags = { new int[] { 254, 4, 0 }, new int[] { 256, 4, 0 }, new int[] { 257, 4, 0 }, new int[] { 258, 3, 1 }, new int[] { 259, 3, 4 }, new int[] { 262, 3, 0 },
				new int[] { 266, 3, 1 }, new int[] { 273, 4, 0 }, new int[] { 278, 4, 0 }, new int[] { 279, 4, 0 }, new int[] { 282, 5, 0 }, new int[] { 283, 5, 0 } };
			foreach (int[] t in tags)
			{
				TiffId tid = new TiffId();
				tid.id = t[0]; tid.type = t[1]; tid.attr = 1; tid.val = t[2];
				ti.idar.Add(tid);
			}
			return ti;
		}

		static byte[] MakeTiff(byte[] mmr, int w, int h)
		{
			ImgFile img = new ImgFile();
			img.AddTiffItem(NewTiffItem(), mmr, 4, w, h, 0);
			return img.SaveMemory().ToArray();
		}

		[Fact]
		public void ImagesBmpMmrTiffGifRoundTrip()
		{
			ImgUtil iu = new ImgUtil();
			byte[] bmp = MakeBmp(64, 16);
			int[] wh = new int[2];
			byte[] mmr = iu.ConvImage(bmp, iu.BM, iu.MR, wh, 1);
			Assert.Equal("MR", Encoding.ASCII.GetString(mmr, 0, 2));
			Assert.Equal(64, wh[0]);
			Assert.Equal(16, wh[1]);

			// 画像の名前 (19 バイト) と番号は位置 (0) と別の 7 で書き、読み戻す
			ImgFile wimg = new ImgFile();
			TiffItem wti = NewTiffItem();
			Encoding.ASCII.GetBytes("04123456_0001.tif").CopyTo(wti.docname, 0);
			Encoding.ASCII.GetBytes("00000007").CopyTo(wti.idnumber, 0);
			wimg.AddTiffItem(wti, mmr, 4, 64, 16, 0);
			byte[] tif = wimg.SaveMemory().ToArray();
			Assert.Equal("II", Encoding.ASCII.GetString(tif, 0, 2));
			MemoryStream ms = new MemoryStream(tif);
			ImgFile img = new ImgFile();
			img.m_datalen = tif.Length;
			Assert.True(img.Open(ms, img.TIFF));
			TiffItem ti = img.GetTiffItem(0);
			Assert.NotNull(ti);
			Assert.Equal(64, ti.GetValue(TiffItem.Pw));
			Assert.Equal(4, ti.GetValue(TiffItem.Pcompress));
			Assert.Equal(wti.docname, ti.docname);
			Assert.Equal(7, ti.id);
			Assert.Same(ti, img.GetTiffItemById(7));
			byte[] mr2 = img.GetTiffData(ms, ti);

			int[] wh2 = new int[2];
			byte[] back = iu.ConvImage(mr2, iu.MR, iu.BM, wh2, 1);
			Assert.Equal("BM", Encoding.ASCII.GetString(back, 0, 2));
			Assert.Equal(64, wh2[0]);
			for (int i = 62; i < bmp.Length; i++)
			{
				Assert.Equal(bmp[i], back[i]);
			}

			byte[] gif = iu.ConvImage(bmp, iu.BM, iu.GIF, wh2, 1);
			Assert.Equal("GIF8", Encoding.ASCII.GetString(gif, 0, 4));
			using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(new MemoryStream(gif)))
			{
				Assert.Equal(64, b.Width);
				Assert.Equal(16, b.Height);
				Assert.Equal(0, b.GetPixel(10, 5).R);
				Assert.Equal(255, b.GetPixel(40, 5).R);
			}
			Assert.Equal("GIF8", Encoding.ASCII.GetString(iu.ConvImage(MakeBmp(8, 10), iu.BM, iu.GIF, new int[2], 1), 0, 4));
		}

		// 公報 1 件を DVD の形 (DOCUMENT\A\04123456.doc: ヘッダ 12 バイト + TXT + IMG + POS) で作る
		static string MakeGazetteDoc(string dn)
		{
			Encoding euc = Encoding.GetEncoding("EUC-JP");
			string[][] sdos = {
				new string[] { "BIJ", "<SDO BIJ>【公開番号】特開2004-123456\r\n【発明の名称】印刷装置\r\n" },
				new string[] { "ABJ", "<SDO ABJ><TXF>【要約】\r\n【課題】紙送りを速くする<SB>2</SB>。</TXF><EMI ID=1 WI=16.0 HE=4.0>" },
				new string[] { "CLJ", "<SDO CLJ>【請求項1】紙を送る装置。\r\n" } };
			MemoryStream txt = new MemoryStream();
			MemoryStream pos = new MemoryStream();
			byte[] rec = new byte[14];
			foreach (string[] sd in sdos)
			{
				ByteFunc.SetString("SDO", rec, 0, 4, 0x20);
				ByteFunc.SetString(sd[0], rec, 4, 6, 0x20);
				ByteFunc.SetInt((int)txt.Length, rec, 10);
				pos.Write(rec, 0, 14);
				byte[] b = euc.GetBytes(sd[1]);
				txt.Write(b, 0, b.Length);
			}
			ImgUtil iu = new ImgUtil();
			byte[] mmr = iu.ConvImage(MakeBmp(64, 16), iu.BM, iu.MR, new int[2], 1);
			byte[] tif = MakeTiff(mmr, 64, 16);
			byte[] head = new byte[12];
			ByteFunc.SetInt((int)txt.Length, head, 0);
			ByteFunc.SetInt(tif.Length, head, 4);
			ByteFunc.SetInt((int)pos.Length, head, 8);
			Directory.CreateDirectory(dn + "/DOCUMENT/A");
			using (FileStream fs = new FileStream(dn + "/DOCUMENT/A/04123456.doc", FileMode.Create))
			{
				fs.Write(head, 0, 12);
				txt.WriteTo(fs);
				fs.Write(tif, 0, tif.Length);
				pos.WriteTo(fs);
			}
			return dn + "\\DOCUMENT\\A\\04123456";
		}

		[Fact]
		public void GazetteDocumentReadsTextImagesAndAbstractLayout()
		{
			string dn = NewDir("qt");
			string path = MakeGazetteDoc(dn);
			PatReki pr = LoadReki();
			ixriTecDoc docs = new ixriTecDoc();
			Assert.True(docs.Open(pr, path));
			Assert.Equal("a", docs.m_ks);
			Assert.Equal("特開2004-123456", docs.m_pndocnumber);
			docs.SetSgml(-1, null, null, null, null, -1);

			string err = "";
			string[] txts = docs.GetText(new string[] { "BIJ", "CLJ" }, -1, -1, ref err);
			Assert.StartsWith("【公開番号】特開2004-123456", txts[0]);
			Assert.Equal("【請求項1】紙を送る装置。\r\n", txts[1]);
			string abj = docs.GetSdoText(new string[] { "ABJ" }, -1, -1, ref err);
			Assert.Contains("【課題】紙送りを速くする<sub>2</sub>。", abj);
			Assert.Contains("ShowImage.aspx?dat=04123456.img&amp;id=1\"", abj);

			ixriTecDoc.DocSdoInfo dsi = docs.GetDocSdoInfo(new string[] { "ABJ" });
			ixriTecDoc.DocSdoRec dsr = (ixriTecDoc.DocSdoRec)dsi.Sdos[0];
			ixriTecDoc.DocSdoItem emi = (ixriTecDoc.DocSdoItem)dsr.Items[1];
			Assert.Equal("EMI", emi.Type);
			Assert.Equal(64, emi.Pw);
			Assert.Equal(4, emi.Pcompress);

			TiffItem ti = docs.GetTiffItem(1);
			ImgUtil iu = new ImgUtil();
			byte[] bmp = iu.ConvImage(docs.GetTiffData(ti), iu.MR, iu.BM, new int[2], 1);
			Assert.Equal(MakeBmp(64, 16), bmp);

			// 抄録レイアウト (velviLix が書く形)
			File.WriteAllText(dn + "/layout.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><top><Layout><Div>3</Div><Items>"
				+ "<Item><Type>BIJ</Type><Title>【公開番号】</Title><DelTitle>true</DelTitle><X>10</X><Y>10</Y></Item>"
				+ "<Item><Type>Image</Type><X>10</X><Y>300</Y></Item></Items></Layout></top>");
			SyourokuInfo si = new SyourokuInfo(dn + "\\layout.xml");
			Assert.Equal((2970 - 150 - 120) / 3, si.m_LayHeight);
			string[] bij = docs.GetText(new string[] { "BIJ" }, -1, -1, ref err);
			ArrayList lay = si.GetLayoutData(docs, si.GetKsItems("A"), bij[0], "", "", "", "", 0, 0);
			Assert.Equal("特開2004-123456", ((SyourokuInfo.SyourokuItem)lay[0]).Text);
			Assert.Equal(64, ((SyourokuInfo.SyourokuItem)lay[1]).Pw);
			SyourokuInfo.SyourokuItem ab = new SyourokuInfo.SyourokuItem();
			ab.title = "課題";
			Assert.Equal("【課題】紙送り\r\n速くする。", si.GetBijData("【課題】紙送り\r\n速くする。", ab, 1));
			docs.Close();

			// 旧い読み手 PatDoc (valroVex の PosInfo/PCdrom が使う)
			PatDoc pd = new PatDoc();
			Assert.True(pd.Open(pr, path, "txt,pos"));
			Assert.Equal("特開2004-123456", pd.m_pndocnumber);
			Assert.StartsWith("<SDO BIJ>", Encoding.GetEncoding("EUC-JP").GetString(pd.m_tms.ToArray()));
			Assert.Equal(42, pd.m_pms.Length);
			pd.Close();

			// 壊れた文書: 見出しの長さがファイルに合わない .doc, "<SDO " で始まらない .txt
			byte[] doc = File.ReadAllBytes(dn + "/DOCUMENT/A/04123456.doc");
			File.WriteAllBytes(dn + "/DOCUMENT/A/04123457.doc", ByteFunc.SubByte(doc, 0, doc.Length - 10));
			Assert.Throws<InvalidDataException>(() => new PatDoc().Open(pr, dn + "\\DOCUMENT\\A\\04123457"));
			File.WriteAllText(dn + "/DOCUMENT/A/04123458.txt", "<XML>");
			Assert.False(new ixriTecDoc().Open(pr, dn + "\\DOCUMENT\\A\\04123458"));

			// the same document as .txt and .POS files: its chosen figure is looked up from the text and positions
			int tlen = ByteFunc.SubInt(doc, 0);
			File.WriteAllBytes(dn + "/DOCUMENT/A/04123459.txt", ByteFunc.SubByte(doc, 12, tlen));
			File.WriteAllBytes(dn + "/DOCUMENT/A/04123459.POS", ByteFunc.SubByte(doc, 12 + tlen + ByteFunc.SubInt(doc, 4), ByteFunc.SubInt(doc, 8)));
			ixriTecDoc sep = new ixriTecDoc();
			Assert.True(sep.Open(pr, dn + "\\DOCUMENT\\A\\04123459"));
			Assert.True(sep.GetPosInfo());
			sep.GetSgmlMem(new string[] { "ABJ" }, -1, -1, 0, ref err, 999999);
			Assert.Single(sep.m_choosen);
			sep.Close();
		}

		static ArrayList Bits(byte[] map)
		{
			ArrayList ar = new ArrayList();
			ByteFunc bf = new ByteFunc();
			for (int i = 0; i < map.Length * 8; i++)
			{
				if (bf.bm_qus(map, i) == 1) ar.Add(i);
			}
			return ar;
		}

		[Fact]
		public void SearchKeyTableWildcardsAndLogic()
		{
			// キー → 文書番号 (連続番号は範囲にまとまる)
			HTable ht = new HTable();
			ht.HTableAddMPosArray("特許", 3);
			ht.HTableAddMPosArray("特許", 4);
			ht.HTableAddMPosArray("特許", 5);
			ht.HTableAddMPosArray("特開", 9);
			ht.HTableAddMPosArray("実用", 2);
			ht.HTableAddMPosArray("実用", 9);
			ArrayList pos = ht.GetHsKeyObject("特許");
			Assert.Single(pos);
			Assert.Equal(new int[] { 3, 5 }, (int[])pos[0]);
			Assert.Equal("特許", ht.GetKeyValue(HTable.MAX));
			Assert.Equal(3, new ByteFunc().bm_count(ht.Clone().Kensaku("特許", 16), 0));
			HTable hd = new HTable();
			hd.HTableAdd("特許", "1");
			Assert.Equal("1", hd.Clone().GetHsKeyData("特許"));

			// ワイルドカード
			Regcmp reg = new Regcmp();
			Assert.Equal(0, reg.miRegcmp("特?", "特開"));
			Assert.NotEqual(0, reg.miRegcmp("特?", "実用"));
			Assert.Equal(0, reg.miRegcmp("*用", "実用"));
			Assert.NotEqual(0, reg.miRegcmp("特許*許公報", "特許公報"));
			Assert.Equal(new ArrayList { 3, 4, 5, 9 }, Bits(ht.Kensaku("特*", 16)));
			Assert.Equal(new ArrayList { 2, 9 }, Bits(ht.Kensaku("実用", 16)));

			// 論理式 "0*(1+2)" を GXdb と同じく ByteFunc のビット演算で
			ByteFunc bf = new ByteFunc();
			myCalcRonri cr = new myCalcRonri("0*(1+2)");
			cr.CalcAnd += delegate (object o1, object o2) { bf.bm_and((byte[])o1, (byte[])o2, 0); };
			cr.CalcOr += delegate (object o1, object o2) { bf.bm_or((byte[])o1, (byte[])o2, 0); };
			cr.SetObject(0, ht.Kensaku("実用", 16));
			cr.SetObject(1, ht.Kensaku("特開", 16));
			cr.SetObject(2, ht.Kensaku("特許", 16));
			byte[] map = (byte[])cr.GoCalc();
			Assert.Equal(new ArrayList { 9 }, Bits(map));

			// BmFunc (キー文書のビットマップ)
			BmFunc b1 = new BmFunc();
			b1.Set(1); b1.Set(10); b1.Set(17);
			BmFunc b2 = new BmFunc();
			b2.Set(10); b2.Set(17); b2.Set(40);
			b1.And(b2);
			Assert.Equal(new ArrayList { 10, 17 }, b1.GetIntArray());
			Assert.Equal(2, b1.Count());
			BmFunc b3 = new BmFunc(new byte[] { 0x02 });
			b3.Set(20);
			Assert.Equal(new ArrayList { 1, 20 }, b3.GetIntArray());
			calriRio.BmFunc c3 = new calriRio.BmFunc(new byte[] { 0x02 });
			c3.Set(20);
			Assert.Equal(new ArrayList { 1, 20 }, c3.GetIntArray());
		}

		[Fact]
		public void ProfileSavesValuesAndWindowLayoutsAndReadsThemBack()
		{
			string dn = NewDir("qt");
			File.WriteAllText(dn + "/PatlWindowInfo.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><top><Windows>"
				+ "<Window><Name>Lay3Form</Name><Title>抄録レイアウト</Title><MaximizeBox>true</MaximizeBox></Window></Windows></top>");
			Profile pf = new Profile(dn, "velviLix", "PatlWindowInfo");
			pf.WriteProfileString("Print", "Printer", "プリンタ1");
			pf.WriteProfileInt("Print", "Copies", 3);
			pf.WriteProfileBool("Print", "Color", true);
			pf.WriteProfileStrings("History", "Files", new string[] { "a.xml", "b.xml" });
			using (System.Windows.Forms.Form f = new System.Windows.Forms.Form())
			{
				f.Name = "Lay3Form";
				f.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
				f.SetBounds(40, 30, 500, 400);
				System.Windows.Forms.ListView lv = new System.Windows.Forms.ListView();
				lv.Columns.Add("番号", 120);
				lv.Columns.Add("名称", 200);
				System.Windows.Forms.SplitContainer sc = new System.Windows.Forms.SplitContainer();
				sc.SetBounds(0, 0, 400, 300);
				sc.SplitterDistance = 150;
				f.Controls.Add(lv);
				f.Controls.Add(sc);
				pf.SaveWindowRec(f, "Lay3Form");
				pf.SaveListViewColumn(lv, "List1");
				pf.SaveSplitContainer(sc, "Lay3Form");
			}
			pf.SaveProfile();
			Assert.True(File.Exists(dn + "/velviLix.xml"));

			Profile pf2 = new Profile(dn, "velviLix", "PatlWindowInfo");
			Assert.Equal("プリンタ1", pf2.GetProfileString("Print", "Printer", ""));
			Assert.Equal(3, pf2.GetProfileInt("Print", "Copies", 0));
			Assert.True(pf2.GetProfileBool("Print", "Color", false));
			Assert.Equal(7, pf2.GetProfileInt("Print", "None", 7));
			Assert.Equal(new string[] { "a.xml", "b.xml" }, pf2.GetProfileStrings("History", "Files"));
			using (System.Windows.Forms.Form f = new System.Windows.Forms.Form())
			{
				f.Name = "Lay3Form";
				System.Windows.Forms.ListView lv = new System.Windows.Forms.ListView();
				lv.Columns.Add("番号", 50);
				lv.Columns.Add("名称", 50);
				System.Windows.Forms.SplitContainer sc = new System.Windows.Forms.SplitContainer();
				f.Controls.Add(lv);
				f.Controls.Add(sc);
				pf2.OpenWindowRec(f, "Lay3Form");
				pf2.OpenListViewColumn(lv, "List1");
				pf2.OpenSplitContainer(sc, "Lay3Form");
				Assert.Equal(new System.Drawing.Rectangle(40, 30, 500, 400), f.Bounds);
				Assert.Equal("抄録レイアウト", f.Text);
				Assert.True(f.MaximizeBox);
				Assert.False(f.MinimizeBox);
				Assert.Equal(120, lv.Columns[0].Width);
				Assert.Equal(200, lv.Columns[1].Width);
				Assert.Equal(150, sc.SplitterDistance);
			}
		}

		// テスト用の小さな SMTP/POP3 相手 (127.0.0.1, 1 接続ずつ)
		class MailPeer
		{
			public string Stored = "";
			public ArrayList Log = new ArrayList();

			static string Md5(string s)
			{
				byte[] h = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.ASCII.GetBytes(s));
				return BitConverter.ToString(h).Replace("-", "").ToLower();
			}

			public System.Threading.Thread Serve(int port, bool pop)
			{
				System.Net.Sockets.TcpListener ls = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, port);
				ls.Start();
				System.Threading.Thread th = new System.Threading.Thread(delegate ()
				{
					using (System.Net.Sockets.TcpClient c = ls.AcceptTcpClient())
					{
						ls.Stop();
						StreamReader r = new StreamReader(c.GetStream(), Encoding.ASCII);
						StreamWriter w = new StreamWriter(c.GetStream(), Encoding.ASCII);
						w.AutoFlush = true;
						w.Write(pop ? "+OK POP3 ready <1896.697170952@localhost>\r\n" : "220 localhost ESMTP\r\n");
						string line;
						while ((line = r.ReadLine()) != null)
						{
							Log.Add(line);
							string cmd = line.Split(' ')[0].ToUpper();
							if (cmd == "QUIT") { w.Write(pop ? "+OK\r\n" : "221 bye\r\n"); break; }
							if (pop)
							{
								if (cmd == "APOP") w.Write(line == "APOP user " + Md5("<1896.697170952@localhost>pass") ? "+OK\r\n" : "-ERR\r\n");
								else if (cmd == "UIDL") w.Write("+OK\r\n1 uid0001\r\n.\r\n");
								else if (cmd == "LIST") w.Write("+OK\r\n1 " + Stored.Length + "\r\n.\r\n");
								else if (cmd == "RETR") w.Write("+OK\r\n" + Stored + ".\r\n");
								else if (cmd == "DELE") w.Write("+OK\r\n");
								else w.Write("-ERR\r\n");
							}
							else
							{
								if (cmd == "EHLO") w.Write("250-localhost\r\n250 AUTH PLAIN\r\n");
								else if (cmd == "AUTH") w.Write("235 ok\r\n");
								else if (cmd == "DATA")
								{
									w.Write("354 go\r\n");
									StringBuilder sb = new StringBuilder();
									while ((line = r.ReadLine()) != null && line != ".") sb.Append(line + "\r\n");
									Stored = sb.ToString();
									w.Write("250 queued\r\n");
								}
								else w.Write("250 ok\r\n");
							}
						}
					}
				});
				th.IsBackground = true;
				th.Start();
				return th;
			}
		}

		[Fact]
		public void MailSendsBySmtpAndReceivesByPop3()
		{
			MailPeer peer = new MailPeer();
			System.Threading.Thread th = peer.Serve(29650, false);
			MailFile mf = new MailFile();
			ArrayList afiles = new ArrayList();
			MailFile.TempFileRec tf = new MailFile.TempFileRec();
			tf.fname = "list.csv";
			tf.tdat = Encoding.ASCII.GetBytes("1,2,3");
			afiles.Add(tf);
			string sdata = mf.MakeSendMailData("to@example.jp", "from@example.jp", "特許の通知", "", "",
				"公報が届きました。", afiles, "", "1", 0, "quaneTro");
			Assert.Equal(0, mf.SendMail("127.0.0.1", 29650, "user", "pass", 0, "to@example.jp", "from@example.jp", sdata));
			th.Join(10000);
			Assert.Contains("AUTH PLAIN " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user\0user\0pass")), peer.Log.ToArray());
			Assert.Contains("RCPT TO: <to@example.jp>", peer.Log.ToArray());
			Assert.Contains("Content-Type: multipart/mixed;", peer.Stored);

			peer.Log.Clear();
			th = peer.Serve(29651, true);
			MailFile pop = new MailFile();
			Assert.Equal(0, pop.Open("127.0.0.1", 29651, "user", "pass", MailFile.POP, 0));
			ArrayList infos = pop.GetMailInfo();
			MailFile.MailInfo mi = (MailFile.MailInfo)infos[0];
			Assert.Equal("uid0001", mi.m_messageid);
			Assert.Equal(peer.Stored.Length, mi.m_size);
			Assert.Equal(0, pop.ReadAllMail(mi));
			Assert.True(pop.DeleteMail(mi));
			pop.Close();
			th.Join(10000);
			th = peer.Serve(29652, true);
			Assert.Equal(-1003, new MailFile().Open("127.0.0.1", 29652, "user", "wrong", MailFile.POP, 0));
			th.Join(10000);

			MailFile.RecMail rm = new MailFile.RecMail(pop.ConvertMailMessage(mi.m_buf));
			Assert.Equal("特許の通知", rm.subject);
			Assert.Contains("公報が届きました。", rm.body);
			Assert.Single(rm.tar);
			Assert.Equal("list.csv", ((MailFile.TempFileRec)rm.tar[0]).fname);
			Assert.Equal("1,2,3", Encoding.ASCII.GetString(((MailFile.TempFileRec)rm.tar[0]).tdat));
		}

		static CalendarUtil.CalendarDayInfo FindDay(CalendarUtil.CalendarMonthInfo cm, int day)
		{
			foreach (CalendarUtil.CalendarWeekInfo w in cm.Weeks)
			{
				foreach (CalendarUtil.CalendarDayInfo d in w.Days)
				{
					if (d.Day == day) return d;
				}
			}
			return null;
		}

		[Fact]
		public void CalendarMonthsWeeksAndHolidaysFromXml()
		{
			string dn = NewDir("qt");
			File.WriteAllText(dn + "/national.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><top><years><year><from>2007</from><to>2099</to>"
				+ "<laws><law>2</law><law>3</law></laws><nationals>"
				+ "<national><month>1</month><type>0</type><date>01</date><title>元日</title></national>"
				+ "<national><month>1</month><type>1</type><week>2</week><day>1</day><title>成人の日</title></national>"
				+ "<national><month>3</month><type>2</type><calc>(20.8431+0.242194*(#year#-1980)-(#year#-1980)%4)%1</calc><title>春分の日</title></national>"
				+ "<national><month>5</month><type>0</type><date>03</date><title>憲法記念日</title></national>"
				+ "<national><month>5</month><type>0</type><date>05</date><title>こどもの日</title></national>"
				+ "</nationals></year></years></top>");
			CalendarUtil cu = new CalendarUtil(dn + "\\national.xml");

			CalendarUtil.CalendarMonthInfo may = cu.GetMonthInfo("20240501");
			Assert.Equal(5, may.Weeks.Count);
			Assert.Equal(1, may.Weeks[0].Days[3].Day);	// 2024/5/1 は水曜
			Assert.Equal(-1, may.Weeks[0].Days[2].Day);
			Assert.Equal("憲法記念日", FindDay(may, 3).Title);
			Assert.Equal(2, FindDay(may, 3).DayType);
			Assert.Equal("国民の休日", FindDay(may, 4).Title);	// 祝日に挟まれた土曜
			Assert.Equal(1, FindDay(may, 11).DayType);	// 土曜
			Assert.Equal(2, FindDay(may, 5).DayType);	// 日曜の祝日
			Assert.Equal("振替え休日", FindDay(may, 6).Title);
			Assert.Equal(4, FindDay(may, 6).DayType);
			Assert.Equal(0, FindDay(may, 12).DayType);	// 日曜
			Assert.Equal(-1, FindDay(may, 7).DayType);

			Assert.Equal("成人の日", FindDay(cu.GetMonthInfo("20240115"), 8).Title);
			Assert.Equal("春分の日", FindDay(cu.GetMonthInfo("20240301"), 20).Title);
			Assert.Equal("20240301", cu.AddDayDate("20240228", 2));
		}

		[Fact]
		public void ProcessRunsProgramsAndReadsTheirOutput()
		{
			ProcUtil pu = new ProcUtil();
			// コマンド行は空白で区切り、"..." は一つの引数
			Assert.Equal(0, pu.ExeProcess("/bin/echo \"JP 2004\" 123456", pu.PWAIT | pu.PSOUT));
			Assert.Equal("JP 2004 123456\n", pu.m_stdout);
			string dn = NewDir("qt");
			Assert.Equal(0, pu.ExeProcess("/bin/pwd", "", dn, pu.PWAIT | pu.PSOUT));
			Assert.Equal(new DirectoryInfo(dn).FullName + "\n", pu.m_stdout);
			// 標準エラーは区切り線の後に
			Assert.Equal(0, pu.ExeProcess("/bin/ls", dn + "/none", "", pu.PWAIT | pu.PSOUT));
			Assert.Contains("------------\r\n", pu.m_stdout);
			Assert.Equal(0, pu.ExeProcess("/bin/echo", "JP", pu.PWAIT | pu.CSOUT));
			Assert.Equal("JP\n", pu.m_stdout);
			Assert.Equal(-1, pu.ExeProcess(dn + "/none.exe", pu.PWAIT));
		}

		[Fact]
		public void BytesStringsXmlShiftJisRoundTrips()
		{
			Encoding sjis = Encoding.GetEncoding(932);
			Encoding euc = Encoding.GetEncoding("EUC-JP");
			// 固定長レコード (Shift-JIS, 空白詰め)
			byte[] rec = new byte[20];
			ByteFunc.SetString("特許公報", rec, 0, 10, 0x20);
			ByteFunc.SetInt(123456, rec, 10);
			Assert.Equal("特許公報  ", ByteFunc.SubString(rec, 0, 10));
			Assert.Equal(123456, ByteFunc.SubInt(rec, 10));
			Assert.Equal(0, ByteFunc.Strcmp(ByteFunc.SubByte(rec, 0, 8), "特許公報"));
			Assert.True(ByteFunc.Strcmp(ByteFunc.SubByte(rec, 0, 8), "特開") > 0);
			ByteFunc bf = new ByteFunc();
			byte[] org = sjis.GetBytes("公開特許公報公開特許公報公開特許公報");
			Assert.Equal(org, bf.DeCompress(bf.Compress(org), org.Length));
			byte[] bits = new byte[2];
			bf.bm_unset(bits, 3);
			Assert.Equal(new byte[2], bits);
			Assert.Equal(0x0102, ByteFunc.imgSubShort(new byte[] { 1, 2 }, 0, 1));	// "MM" TIFF

			// SJIS <-> EUC
			StringUtil su = new StringUtil();
			byte[] e = su.ConvJab("平成16年　特開<B>", su.CJ_SJIS_EUC);
			Assert.Equal(euc.GetBytes("平成16年　特開<B>"), e);
			Assert.Equal("平成16年　特開<B>", su.ConvJa(e, su.CJ_EUC_SJIS));
			Assert.Equal("平成16年", su.ToHankaku("平成１６年", 0));
			Assert.Equal("１６", su.ToBaikaku("16", 0));
			Assert.Equal("2004", su.GetTagValue("<DOC no=\"2004\" ks=A>", "no"));
			Assert.Equal("A>", su.GetTagValue("<DOC no=\"2004\" ks=A>", "ks"));
			Assert.Equal("A", su.GetTagValue("<DOC ks=A no=\"2004\">", "ks"));
			Assert.Equal("", su.ConvJa("", su.CJ_SJIS_EUC));
			string mime = su.ToMimeString("特許の通知", "iso-2022-jp");
			Assert.StartsWith("=?iso-2022-jp?b?", mime.ToLower());
			Assert.Equal("特許の通知", su.FromMimeString(mime, ""));

			// WsString はバイト数を数える
			WsString ws = new WsString(WsString.WS_EUC);
			ws.Write("特許");
			ws.Write('A');
			Assert.Equal(5, ws.curPos);
			Assert.Equal(euc.GetBytes("特許A"), ws.GetBuffer());

			// XmlUtil
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.LoadXml("<top/>");
			System.Xml.XmlNode top = doc.DocumentElement;
			XmlUtil.SetInnerText(top, "Doc/Title", "印刷装置");
			XmlUtil.SetInnerInt(top, "Doc/Page", 12);
			XmlUtil.SetInnerBool(top, "Doc/Color", true);
			Assert.Equal("印刷装置", XmlUtil.GetInnerText(top, "Doc/Title", ""));
			Assert.Equal(12, XmlUtil.GetInnerInt(top, "Doc/Page", -1));
			Assert.True(XmlUtil.GetInnerBool(top, "Doc/Color", false));
			Assert.Equal(-1, XmlUtil.GetInnerInt(top, "Doc/None", -1));
			string dn = NewDir("qt");
			File.WriteAllText(dn + "/t.xsl", "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:output method=\"text\"/>"
				+ "<xsl:template match=\"/\">[<xsl:value-of select=\"top/Doc/Title\"/>]</xsl:template></xsl:stylesheet>");
			Assert.Contains("[印刷装置]", XmlUtil.TransForm(doc.OuterXml, dn + "\\t.xsl"));

			// ByteFile, CalcUtil
			File.WriteAllBytes(dn + "/b.dat", org);
			Assert.Equal(org, new ByteFile().ReadFile(dn + "\\b.dat"));
			Assert.Null(new ByteFile().ReadFile(dn + "\\none.dat"));
			Assert.Equal("14", new CalcUtil().mCalc("2+3*4"));
			Assert.Equal("7", new CalcUtil().mCalc("(20-5)%2"));
			Assert.Equal("-6", new CalcUtil().mCalc("2*(1-4)"));
			Assert.Equal("-6", new valroVex.CalcUtil().mCalc("2*(1-4)"));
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
			Assert.EndsWith("昭64-50", PatUtil.GetDocumentTitle(pr, "u", "89000050"));
		}
	}
}
