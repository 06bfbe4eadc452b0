/*
 * Serves a file-based bitmap index and a document store, using directories held in static fields.
 * InitZdb or LocalSetIdxDn must set the index root m_idx and the store root m_db first, and
 * InitDir must set m_dir and the history object m_pr that every document reader passes to Open.
 * CopyPatDatas writes documents into the store and appends each one to copy.lst. PatDbToh then
 * runs PatDbTohThread on a background thread, which reads that list, indexes each document either
 * as per-code bitmaps through TohCdInfo or through KZClass, reports progress in static counters
 * and deletes the list. Kensaku turns query text into codes per level, reads each code's bitmap
 * row from the shared memory cache or from the map, kmap or smap index files, and ANDs the rows
 * together; the rest of the methods open a stored document by its computed path and return text,
 * XML, images, PDF or layout strings.
 */
using System;
using System.Xml;
using System.Xml.Xsl;
using System.Text;
using System.Collections;
using System.IO;

using quaneTro;

namespace cyviVo
{
	/// <summary>
	/// Derives from MarshalByRefObject, so callers in another application domain use it through a
	/// proxy; because nearly all state is static, every instance in one domain shares the same
	/// roots, cache and progress counters.
	/// </summary>
	public class ZRtObject : MarshalByRefObject
	{
		/// <summary>
		/// Root directory for the document history file and the Toh error list, set by InitDir.
		/// </summary>
		private static string m_dir = "";
		private static int m_port = -1;
		/// <summary>
		/// Index root; empty until InitZdb or LocalSetIdxDn runs, and CopyPatDatas and
		/// PatDbTohThread do nothing while it is empty.
		/// </summary>
		private static string m_idx = "";
		/// <summary>
		/// Store root under which each cdinfo subdirectory holds documents and GAIJI files.
		/// </summary>
		private static string m_db = "";

		/// <summary>
		/// Gaiji font and index bytes held between CopyPatGaiji and the next MakeGaiji, which
		/// writes them into a newly created store directory and then clears them.
		/// </summary>
		private static byte[] m_gaiji = null;
		private static byte[] m_gaijiindex = null;
		/// <summary>
		/// Remainder modulo 8 used to align document numbering in the dbver 0 indexing run; reset
		/// to 0 after each block is flushed in ZTohIdx.
		/// </summary>
		public int m_cmod = 0;

		/// <summary>
		/// Shared in-memory cache of bitmap rows for every key, filled in InitZdb and consulted by
		/// PCodeLevelInfo.GetLoadPCode.
		/// </summary>
		private static MemLoadInfo m_memload = new MemLoadInfo();

		private static PatReki m_pr = null;

		/// <summary>
		/// Code-space sizes passed to MakeJPCode for the three code families; ZBase is also the
		/// number of row slots per level in the memory cache and the number of 4-byte counts in
		/// each Count-N.dat file.
		/// </summary>
		public static int ZBase = 4340;
		public static int KBase = 5329;
		public static int SBase = 5184;

		public class PCodeCountInfo
		{
			public int setcount;
			public Hashtable m_kcht = new Hashtable();
		}

		/// <summary>
		/// Holds the codes of one level of one family, the inputs for a lookup, and the ANDed
		/// bitmap left in m_map by GoCKensaku; m_zk picks the family, 0 for map, 1 for kmap and 2
		/// for smap files.
		/// </summary>
		public class PCodeLevelInfo
		{
			public int lvl = -1;
			public ByteFunc m_bf = new ByteFunc();
			public System.Collections.ArrayList pcodes = new ArrayList();
			public byte[] m_map;
			public string m_dname = "";
			public string m_key = "";
			public string m_subhost = "";
			public string m_hist = "";

			public System.Threading.Thread m_tH;
			public Hashtable m_ht;
			public int m_zload;
			public int m_zk;

			public int m_zcount;

			public bool IsExit(int[] cds, int id)
			{
				for (int i = 0; i < cds.Length; i++)
				{
					if (cds[i] == id)
						return true;
				}
				return false;
			}

			/// <summary>
			/// Sums the second tab-separated field of every line in key\idcount.dat, skipping lines
			/// where it is empty; lines "a\t10" and "b\t5" give 15. Returns 0 when the file is
			/// absent. The total is the number of bits in each bitmap row.
			/// </summary>
			public int GetCdCount(string dn, string key)
			{
				int retv = 0;
				string fn = dn + "\\" + key + "\\idcount.dat";
				if (File.Exists(fn) == true)
				{
					Encoding encoding = Encoding.GetEncoding("SHIFT-JIS");
					StreamReader sr = new StreamReader(fn, encoding);
					string ig = sr.ReadLine();
					while (ig != null)
					{
						string[] toks = ig.Split('\t');
						if (toks[1] != "")
							retv += Convert.ToInt32(toks[1]);
						ig = sr.ReadLine();
					}
					sr.Close();
				}
				return retv;
			}

			/// <summary>
			/// Cache lookup only; null when the row is not held in memory.
			/// </summary>
			public byte[] GetLoadPCode(string key, int lvl, int pcode)
			{
				byte[] m = m_memload.GetLoadPCode(key, lvl, pcode);
				return m;
			}

			/// <summary>
			/// Reads one bitmap row for pcode from map-, kmap- or smap-&lt;lvl&gt;.idx under
			/// dname\key, chosen by zk. A row holds one bit per counted item rounded up to whole
			/// bytes: with count 20 a row is 19/8+1 = 3 bytes, so pcode 5 starts at offset 15.
			/// Returns null when the file is absent.
			/// </summary>
			public byte[] GetDiskPCode(string dname, string key, int count, int lvl, int pcode, int zk)
			{
				byte[] map = null;
				if (zk == 0)
				{
					string idx = dname + "\\" + key + "\\map-" + lvl + ".idx";
					if (File.Exists(idx) == true)
					{
						FileStream fs = new FileStream(idx, FileMode.Open);
						fs.Seek(pcode * ((count - 1) / 8 + 1), SeekOrigin.Begin);
						map = new byte[(count - 1) / 8 + 1];
						fs.Read(map, 0, ((count - 1) / 8 + 1));
						fs.Close();
					}
				}
				else if (zk == 1)
				{
					string idx = dname + "\\" + key + "\\kmap-" + lvl + ".idx";
					if (File.Exists(idx) == true)
					{
						FileStream fs = new FileStream(idx, FileMode.Open);
						fs.Seek(pcode * ((count - 1) / 8 + 1), SeekOrigin.Begin);
						map = new byte[(count - 1) / 8 + 1];
						fs.Read(map, 0, ((count - 1) / 8 + 1));
						fs.Close();
					}
				}
				else
				{
					string idx = dname + "\\" + key + "\\smap-" + lvl + ".idx";
					if (File.Exists(idx) == true)
					{
						FileStream fs = new FileStream(idx, FileMode.Open);
						fs.Seek(pcode * ((count - 1) / 8 + 1), SeekOrigin.Begin);
						map = new byte[(count - 1) / 8 + 1];
						fs.Read(map, 0, ((count - 1) / 8 + 1));
						fs.Close();
					}
				}
				return map;
			}

			/// <summary>
			/// For family 0 checks the memory cache first, then the disk, and records the lookup
			/// with AddMemLoad, so the hit count rises even when the row came from memory; families
			/// 1 and 2 always read from disk and are not counted.
			/// </summary>
			public byte[] GetPCodeMap(string dname, string key, int lvl, int pcode, int tcount, Hashtable ht)
			{
				byte[] map = null;
				if (m_zk == 0)
				{
					map = GetLoadPCode(key, lvl, pcode);
					if (map == null)
						map = GetDiskPCode(dname, key, tcount, lvl, pcode, 0);
					// AddMemLoad stores the row only into an empty slot whose rank is within the
					// load limit, so a row read from disk can enter the cache here.
					m_memload.AddMemLoad(key, lvl, pcode, map);
				}
				else if (m_zk == 1)
				{
					map = GetDiskPCode(dname, key, tcount, lvl, pcode, 1);
				}
				else if (m_zk == 2)
				{
					map = GetDiskPCode(dname, key, tcount, lvl, pcode, 2);
				}
				return map;
			}
			/// <summary>
			/// ANDs the rows of every code in pcodes, so a bit survives only if every code that has
			/// a row sets it. The first row passes through bm_copy and later rows are ANDed into
			/// that result. A code without a row is skipped rather than clearing the result and is
			/// logged in hist as a "pcode/lvl:-1" line; if no code has a row the result is null.
			/// </summary>
			public byte[] GetPCodeMap(string dname, string key, int lvl, ArrayList pcodes, string subhost, ref string hist, Hashtable ht, int zload)
			{
				byte[] retv = null;
				// The row width comes from idcount.dat and is read once per call, before any row
				// is fetched.
				int tcount = GetCdCount(dname, key);
				hist = "";
				for (int i = 0; i < pcodes.Count; i++)
				{
					int pcode = (int)pcodes[i];
					byte[] map = GetPCodeMap(dname, key, lvl, pcode, tcount, ht);
					if (map != null)
					{
						if (retv == null)
						{
							retv = m_bf.bm_copy(map);
						}
						else
						{
							m_bf.bm_and(retv, map, 0);
						}
					}
					else
					{
						hist += pcode + "/" + lvl + ":-1\r\n";
					}
				}
				return retv;
			}

			/// <summary>
			/// Runs the lookup with the fields CKensakuByArray sets, so those fields must be set
			/// first.
			/// </summary>
			public void GoCKensaku()
			{
				m_map = GetPCodeMap(m_dname, m_key, lvl, pcodes, m_subhost, ref m_hist, m_ht, m_zload);
			}
		}

		/// <summary>
		/// Linear search for the entry of level lno; null when there is none.
		/// </summary>
		public PCodeLevelInfo GetPCodeLevelInfo(ArrayList ar, int lno)
		{
			for (int i = 0; i < ar.Count; i++)
			{
				PCodeLevelInfo pci = (PCodeLevelInfo)ar[i];
				if (pci.lvl == lno)
				{
					return pci;
				}
			}
			return null;
		}
		/// <summary>
		/// Groups codes by level: negative codes are ignored, a new level gets its own entry, and a
		/// code already present at that level is not added twice.
		/// </summary>
		public void AddPCodeLevel(ArrayList ar, int pcode, int lno)
		{
			if (pcode > -1)
			{
				PCodeLevelInfo pci = GetPCodeLevelInfo(ar, lno);
				if (pci == null)
				{
					pci = new PCodeLevelInfo();
					pci.lvl = lno;
					pci.pcodes.Add(pcode);
					ar.Add(pci);
				}
				else
				{
					if (pci.pcodes.IndexOf(pcode) == -1)
					{
						pci.pcodes.Add(pcode);
					}
				}
			}
		}

		/// <summary>
		/// Walks the text through PpCode and returns three lists of per-level entries: index 0 for
		/// single codes, index 1 for pairs of consecutive codes inside one code range, index 2 for
		/// pairs of any consecutive codes. Level 0 holds the code itself; level i+1, for i from 0
		/// to lvl-2, holds MakeJPCode of the code and up to six earlier codes of the same family,
		/// giving lvl levels in all.
		/// </summary>
		public ArrayList[] GetPCodeLevel(string moji, int lvl)
		{
			ArrayList[] retv = new ArrayList[3];
			retv[0] = new ArrayList();
			retv[1] = new ArrayList();
			retv[2] = new ArrayList();
			int i;
			PpCode pc = new PpCode(moji);
			pc.SetPropaty(pc.NAKAGURO | pc.YOUON | pc.OOMOJI | pc.BAIKAKU);
			// Stays null in this method, so the first branch in the level loop is the one taken.
			int[] jscodes = null;
			int m_pcode = -1;
			int m_ppos = 0;
			int code;
			int tm1 = -1;
			int tm2 = -1;
			int tm3 = -1;
			int tm4 = -1;
			int tm5 = -1;
			int  tm6 = -1;
			int tm8 = -1;
			int k1 = -1;
			int k2 = -1;
			int k7 = -1;
			int k8 = -1;
			int kt1 = -1;
			int kt2 = -1;
			int kt3 = -1;
			int kt4 = -1;
			int kt5 = -1;
			int kt6 = -1;
			int s1 = -1;
			int s2 = -1;
			int s7 = -1;
			int s8 = -1;
			int st1 = -1;
			int st2 = -1;
			int st3 = -1;
			int st4 = -1;
			int st5 = -1;
			int st6 = -1;
			// The loop relies on GetTPCode moving pc on, and ends when pc.pos becomes -1.
			while (pc.pos != -1)
			{
				code = GetTPCode(pc, ref m_pcode, ref m_ppos);
				if (code > -1 && pc.type > -1)
				{
					AddPCodeLevel(retv[0], code, 0);
					for (i = 0; i < lvl - 1; i++)
					{
						if (jscodes == null)
						{
							tm8 = pc.MakeJPCode(code,tm1,tm2,tm3,tm4,tm5,tm6,i,ZBase);
							AddPCodeLevel(retv[0], tm8, i + 1);
						}
					  else if (StringUtil.IsAttrs(jscodes, i) == true)
					  {
							tm8 = pc.MakeJPCode(code, tm1, tm2, tm3, tm4, tm5, tm6, i, ZBase);
							AddPCodeLevel(retv[0], tm8, i + 1);
					  }
					}
					// Shifts the history of earlier single codes by one, keeping at most six:
					// after codes 5, 7 and 9, tm1 is 9, tm2 is 7 and tm3 is 5. A slot fills only
					// once the slot before it is set, so the history grows by one slot per code;
					// MakeJPCode above saw it before the current code was added.
					if (tm1 > -1)
					{
						if (tm2 > -1)
						{
							if (tm3 > -1)
							{
								if (tm4 > -1)
								{
									if (tm5 > -1)
										tm6 = tm5;
									tm5 = tm4;
								}
								tm4 = tm3;
							}
							tm3 = tm2;
						}
						tm2 = tm1;
					}
					tm1 = code;
					// Only codes 472 to 557 and code 13 take part in this family, and any other
					// code resets the pair so pairs never span it. The first qualifying code only
					// primes k1; from the second on k1 and k2 slide over the last two, so codes
					// 500, 501, 502 give the pairs (500,501) then (501,502).
					if ((471 < code && code < 558) || code == 13)
					{
						if (k1 == -1)
						{
							k1 = code;
						}
						else
						{
							if (k2 == -1)
							{
								k2 = code;
							}
							else
							{
								k1 = k2;
								k2 = code;
							}
							// Combines the two mapped codes as first * 73 + second into one pair
							// code, then records it at level 0 and at higher levels like single
							// codes, with its own six-slot history kt1 to kt6.
							k8 = pc.GetKCode(k1) * 73 + pc.GetKCode(k2);
							AddPCodeLevel(retv[1], k8, 0);
							for (i = 0; i < lvl - 1; i++)
							{
								k7 = pc.MakeJPCode(k8, kt1, kt2, kt3, kt4, kt5, kt6, i, KBase);
								AddPCodeLevel(retv[1], k7, i + 1);
							}
							if (kt1 > -1)
							{
								if (kt2 > -1)
								{
									if (kt3 > -1)
									{
										if (kt4 > -1)
										{
											if (kt5 > -1)
												kt6 = kt5;
											kt5 = kt4;
										}
										kt4 = kt3;
									}
									kt3 = kt2;
								}
								kt2 = kt1;
							}
							kt1 = k8;
						}
					}
					else
					{
						k1 = -1;
						k2 = -1;
					}
					// The same sliding pair over every code regardless of range, combined as first
					// * 72 + second through GetSCode with the current pc.type; its history st1 to
					// st6 is kept apart.
					if (s1 == -1)
					{
						s1 = code;
					}
					else
					{
						if (s2 == -1)
						{
							s2 = code;
						}
						else
						{
							s1 = s2;
							s2 = code;
						}
						s8 = pc.GetSCode(s1, pc.type) * 72 + pc.GetSCode(s2, pc.type);
					  AddPCodeLevel(retv[2], s8, 0);
						for (i = 0; i < lvl - 1; i++)
						{
							s7 = pc.MakeJPCode(s8, st1, st2, st3, st4, st5, st6, i, SBase);
							AddPCodeLevel(retv[2], s7, i + 1);
						}
						if (st1 > -1)
						{
							if (st2 > -1)
							{
								if (st3 > -1)
								{
									if (st4 > -1)
									{
										if (st5 > -1)
											st6 = st5;
										st5 = st4;
									}
									st4 = st3;
								}
								st3 = st2;
							}
							st2 = st1;
						}
						st1 = s8;
					}
				}
			}
			return retv;
		}

		/// <summary>
		/// Points every level entry at the index directory and key, sets m_zk to 0, 1 or 2 by list,
		/// and runs the lookups one after another. Afterwards it re-ranks the cache for this key
		/// and ANDs the bitmaps of all levels of all three families into one result; entries whose
		/// bitmap is null are skipped, so the result is null only when no entry found any row.
		/// </summary>
		public byte[] CKensakuByArray(string zidx, string key, ArrayList[] plar, string moji, string subhost, Hashtable ht, int zload)
		{
			ByteFunc bf = new ByteFunc();
			int i;
			for (i = 0; i < plar[0].Count; i++)
			{
				PCodeLevelInfo p1 = (PCodeLevelInfo)plar[0][i];
				p1.m_dname = zidx;
				p1.m_key = key;
				p1.m_zk = 0;
				p1.m_subhost = subhost;
				p1.m_ht = ht;
				p1.m_zload = zload;
				p1.GoCKensaku();
			}
			for (i = 0; i < plar[1].Count; i++)
			{
				PCodeLevelInfo p1 = (PCodeLevelInfo)plar[1][i];
				p1.m_dname = zidx;
				p1.m_key = key;
				p1.m_zk = 1;
				p1.m_subhost = subhost;
				p1.m_ht = ht;
				p1.m_zload = zload;
				p1.GoCKensaku();
			}
			for (i = 0; i < plar[2].Count; i++)
			{
				PCodeLevelInfo p1 = (PCodeLevelInfo)plar[2][i];
				p1.m_dname = zidx;
				p1.m_key = key;
				p1.m_zk = 2;
				p1.m_subhost = subhost;
				p1.m_ht = ht;
				p1.m_zload = zload;
				p1.GoCKensaku();
			}
			// Re-ranking here lets rows whose counts rose during this search enter the cached set,
			// while a row whose rank falls past the limit loses its cached bytes.
			m_memload.Sort(key);

			// merge
			string sHist = "";
			byte[] retv = null;
			for (i = 0; i < plar[0].Count; i++)
			{
				PCodeLevelInfo p1 = (PCodeLevelInfo)plar[0][i];
				sHist += p1.m_hist;
				if (p1.m_map != null)
				{
					if (retv == null)
					{
						retv = bf.bm_copy(p1.m_map);
					}
					else
					{
						bf.bm_and(retv, p1.m_map, 0);
					}
				}
			}
			for (i = 0; i < plar[1].Count; i++)
			{
				PCodeLevelInfo p1 = (PCodeLevelInfo)plar[1][i];
				sHist += p1.m_hist;
				if (p1.m_map != null)
				{
					if (retv == null)
					{
						retv = bf.bm_copy(p1.m_map);
					}
					else
					{
						bf.bm_and(retv, p1.m_map, 0);
					}
				}
			}
			for (i = 0; i < plar[2].Count; i++)
			{
				PCodeLevelInfo p1 = (PCodeLevelInfo)plar[2][i];
				sHist += p1.m_hist;
				if (p1.m_map != null)
				{
					if (retv == null)
					{
						retv = bf.bm_copy(p1.m_map);
					}
					else
					{
						bf.bm_and(retv, p1.m_map, 0);
					}
				}
			}
			return retv;
		}

		/// <summary>
		/// Opens the KZClass index at zidx\k&lt;key&gt; and searches with full-width ＠ turned into
		/// @; flg is not passed on.
		/// </summary>
		public byte[] KKensakuByArray(string zidx, string key, string moji, int flg)
		{
			KZClass kz = new KZClass();
			kz.Open(zidx + "\\k" + key);
			byte[] r = kz.Kensaku(moji.Replace("＠", "@"), 0, 0, 10);
			return r;
		}

		/// <summary>
		/// Returns the second tab field of the last non-empty line of zkey\idcount.dat, or -1 when
		/// every line is empty; the file must exist.
		/// </summary>
		public int GetZCount()
		{
			int retv = -1;
			string fn = m_idx + "\\zkey" + "\\idcount.dat";
			Encoding encoding = Encoding.GetEncoding("shift_jis");
			StreamReader sr = new StreamReader(fn, encoding);
			string topline = "";
			string ig = "";
			ig = sr.ReadLine();
			while (ig != null)
			{
				if (ig != "")
					topline = ig;
				ig = sr.ReadLine();
			}
			if (topline != "")
			{
				string[] toks = topline.Split('\t');
				retv = Convert.ToInt32(toks[1]);
			}
			return retv;
		}

		/// <summary>
		/// Reads the key's Level and the DbVer from DbInfo.xml, defaulting to 18 and 1, also when
		/// the file is absent. DbVer 0 selects the bitmap search with a fresh Hashtable; any other
		/// value selects the KZClass search.
		/// </summary>
		public byte[] Kensaku(string key, string moji)
		{
			int level = 18;
			int dbver = 1;
			string fn = m_idx + "\\DbInfo.xml";
			if (File.Exists(fn) == true)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(fn);
				XmlNode node = doc.SelectSingleNode("/top/DbInfo/Keys/Key[Id='" + key + "']");
				level = XmlUtil.GetInnerInt(node, "Level", 18);
				node = doc.SelectSingleNode("/top/DbInfo");
				dbver = XmlUtil.GetInnerInt(node, "DbVer", 1);
			}
			byte[] retv = null;
			if (dbver == 0)
			{
				ArrayList[] alar = GetPCodeLevel(moji, level);
				Hashtable ht = new Hashtable();
				retv = CKensakuByArray(m_idx, key, alar, moji, "", ht, 0);
			}
			else
			{
				retv = KKensakuByArray(m_idx, key, moji, 0);
			}
			return retv;
		}

		/// <summary>
		/// Passes the ranked search to the KZClass index at kzkey.
		/// </summary>
		public ArrayList JunKensaku(string moji, int xab, int xcl, int[] irate, int ptotal)
		{
			KZClass kz = new KZClass();
			kz.Open(m_idx + "\\kzkey");
			ArrayList retv = kz.JunKensaku(moji, xab, xcl, ptotal, irate);
			return retv;
		}

		public void CopyPatGaiji(string cdinfo, byte[] gaiji, byte[] gaijiindex)
		{
			m_gaiji = gaiji;
			m_gaijiindex = gaijiindex;
		}

		/// <summary>
		/// Writes FONT.32 and GAIINDEX only when cdir\GAIJI does not exist yet; either way the held
		/// arrays are cleared afterwards, so gaiji passed once is written into at most one store
		/// directory.
		/// </summary>
		public void MakeGaiji(string cdir)
		{
			string fn = cdir + "\\GAIJI";
			if (Directory.Exists(fn) == false)
			{
				Directory.CreateDirectory(fn);
				fn = cdir + "\\GAIJI\\FONT.32";
				FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.ReadWrite);
				fs.Write(m_gaiji, 0, m_gaiji.Length);
				fs.Close();
				fn = cdir + "\\GAIJI\\GAIINDEX";
				fs = new FileStream(fn, FileMode.Create, FileAccess.ReadWrite);
				fs.Write(m_gaijiindex, 0, m_gaijiindex.Length);
				fs.Close();
			}
			m_gaiji = null;
			m_gaijiindex = null;
		}

		/// <summary>
		/// Does nothing but return true unless both roots are set. When gaiji is held and the
		/// cdinfo directory is new, the directory is created and the gaiji written into it. The
		/// document goes to its computed path plus .doc, and a tab-separated line of pver, kstype
		/// and path is appended to copy.lst for PatDbTohThread. The path layout uses pver 0 here;
		/// pver only reaches the list line.
		/// </summary>
		public bool CopyPatDatas(string cdinfo, int pver, string ks, string file, int kstype, byte[] dat)
		{
			if (m_idx != "" && m_db != "")
			{
				if (m_gaiji != null)
				{
					string cdir = m_db + "\\" + cdinfo;
					if (Directory.Exists(cdir) == false)
					{
						Directory.CreateDirectory(cdir);
						MakeGaiji(cdir);
					}
				}
				string path = GetPatPath(m_db + "\\" + cdinfo, ks, file, "", 0);
				PatUtil.MakePatPathDir(path);
				if (dat != null)
				{
					FileStream fs = new FileStream(path + ".doc", FileMode.Create, FileAccess.ReadWrite);
					fs.Write(dat, 0, dat.Length);
					fs.Close();
				}
				StringUtil su = new StringUtil();
				su.AddFileString(m_idx + "\\copy.lst", pver + "\t" + kstype + "\t" + path + "\r\n");
			}
			return true;
		}

		/// <summary>
		/// Lists a document for indexing without writing any document file.
		/// </summary>
		public bool CopyPatDatas(string cdinfo, int pver, string ks, string file, int kstype)
		{
			if (m_idx != "" && m_db != "")
			{
				string path = GetPatPath(m_db + "\\" + cdinfo, ks, file, "", 0);
				StringUtil su = new StringUtil();
				su.AddFileString(m_idx + "\\copy.lst", pver + "\t" + kstype + "\t" + path + "\r\n");
			}
			return true;
		}

		/// <summary>
		/// Adds cnt to the Count stored in CopyCount.xml, starting from a template document when
		/// the file is absent; the static Count returned by GetCount is not changed.
		/// </summary>
		public void SetCopyCount(int cnt)
		{
			string fn = m_idx + "\\CopyCount.xml";
			XmlDocument doc = new XmlDocument();
			if (File.Exists(fn) == true)
			{
				doc.Load(fn);
			}
			else
			{
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><CopyInfo/></top>");
			}
			XmlNode node = doc.SelectSingleNode("/top/CopyInfo");
			int count = XmlUtil.GetInnerInt(node, "Count", 0);
			XmlUtil.SetInnerInt(node, "Count", count + cnt);
			doc.Save(fn);
		}

		public int GetCopyCount()
		{
			int retv = 0;
			string fn = m_idx + "\\CopyCount.xml";
			XmlDocument doc = new XmlDocument();
			if (File.Exists(fn) == true)
			{
				doc.Load(fn);
				XmlNode node = doc.SelectSingleNode("/top/CopyInfo");
				retv = XmlUtil.GetInnerInt(node, "Count", 0);
			}
			return retv;
		}

		/// <summary>
		/// Returns the value InitZdb loaded from CopyCount.xml, or -1 if it has not run or the file
		/// was absent.
		/// </summary>
		public int GetCount()
		{
			return Count;
		}

		public ZRtObject()
		{
		}

		~ZRtObject()
		{
		}

		/// <summary>
		/// Sets the root for the error list and builds m_pr from PatDocReki.xml, which every
		/// document reader below passes to Open.
		/// </summary>
		public void InitDir(string dn, string appcode)
		{
			m_dir = dn;
			m_pr = new PatReki(dn + "\\PatDocReki.xml");
		}

		/// <summary>
		/// Sets the roots without loading the memory cache or the copy count.
		/// </summary>
		public void LocalSetIdxDn(string idx, string dn)
		{
			m_idx = idx;
			m_db = dn;
		}

		/// <summary>
		/// Sets the roots, then, when DbVer is 0 (also the default when the element is missing),
		/// loads each key listed under Keys into the memory cache with its Level and LoadCount,
		/// defaulting to 18 and 100. A second call adds another entry per key, and
		/// GetMemLoadKeyInfo returns the first one found.
		/// </summary>
		public void InitZdb(int port, string idx, string db)
		{
			m_port = port;
			m_idx = idx;
			m_db = db;

			// Mem Load
			string fn = m_idx + "\\DbInfo.xml";
			if (File.Exists(fn) == true)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(fn);
				XmlNode node = doc.SelectSingleNode("/top/DbInfo");
				int ver = XmlUtil.GetInnerInt(node, "DbVer", 0);
				if (ver == 0)
				{
					XmlNode nkey = doc.SelectSingleNode("/top/DbInfo/Keys");
					for (int i = 0; i < nkey.ChildNodes.Count; i++)
					{
						string key = XmlUtil.GetInnerText(nkey.ChildNodes[i], "Id", "");
						int level = XmlUtil.GetInnerInt(nkey.ChildNodes[i], "Level", 18);
						int loadcnt = XmlUtil.GetInnerInt(nkey.ChildNodes[i], "LoadCount", 100);
						m_memload.LoadMemory(key, level, loadcnt);
					}
				}
			}
			fn = m_idx + "\\CopyCount.xml";
			if (File.Exists(fn) == true)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(fn);
				XmlNode node = doc.SelectSingleNode("/top/CopyInfo");
				Count = XmlUtil.GetInnerInt(node, "Count", 0);
			}
		}

		public static int Count = -1;

		/// <summary>
		/// One cached row slot: cnt is its lookup count, rank its place after the latest GoRanking,
		/// and map the cached bytes or null.
		/// </summary>
		public class MemLoadPCodeInfo
		{
			public int cnt;
			public int rank;
			public byte[] map;
			public int lvl = -1;
			public int pcode = -1;
		}

		public class MemLoadKeyInfo
		{
			/// <summary>
			/// Orders by cnt, highest first; equal counts compare as 0, so their relative order
			/// after Sort is not fixed.
			/// </summary>
			public class RankingComparer : IComparer
			{
				public int Compare(object x, object y)
				{
					MemLoadPCodeInfo xv = (MemLoadPCodeInfo)x;
					MemLoadPCodeInfo yv = (MemLoadPCodeInfo)y;
					int retv = 0;

					if (xv.cnt < yv.cnt)
						retv = 1;
					else if (xv.cnt > yv.cnt)
						retv = -1;
					return retv;
				}
				public RankingComparer()
				{
				}
			}
			public string key = "";
			/// <summary>
			/// maxcnt is the number of top-ranked slots allowed to hold a row; count is the row
			/// width in bits taken from idcount.dat.
			/// </summary>
			public int maxcnt;
			public int loadcnt;
			public int lvl = 18;
			public MemLoadPCodeInfo[][] mpi;
			public int count = -1;
			public ArrayList Ranking = new ArrayList();
			/// <summary>
			/// Sorts every slot of every level by count and renumbers rank; slots ranked at or
			/// beyond maxcnt drop their row. Slots ranked within maxcnt that are still empty stay
			/// empty until a lookup passes a row through AddMemLoad.
			/// </summary>
			public void GoRanking()
			{
				RankingComparer rc = new RankingComparer();
				Ranking.Sort(rc);
				for (int i = 0; i < Ranking.Count; i++)
				{
					MemLoadPCodeInfo mpi = (MemLoadPCodeInfo)Ranking[i];
					mpi.rank = i;
					if (i >= this.maxcnt && mpi.map != null)
					{
						mpi.map = null;
					}
				}
			}

			/// <summary>
			/// Halves every count with integer division, so 10001 becomes 5000 and 1 becomes 0;
			/// older hits weigh less while the order is mostly kept.
			/// </summary>
			public void AllDivCount()
			{
				for (int lvl = 0; lvl < this.lvl; lvl++)
				{
					for (int pcode = 0; pcode < ZBase; pcode++)
					{
						mpi[lvl][pcode].cnt = mpi[lvl][pcode].cnt / 2;
					}
				}
			}

			/// <summary>
			/// Writes each level's counts as ZBase 4-byte values to Count-&lt;lvl&gt;.dat through
			/// ByteFunc.SetInt, overwriting from the start of the file.
			/// </summary>
			public void SaveCountDat()
			{
				for (int lvl = 0; lvl < this.lvl; lvl++)
				{
					int pcode;
					string fn = m_idx + "\\" + key + "\\Count-" + lvl + ".dat";
					byte[] rb = new byte[ZBase * 4];
					for (pcode = 0; pcode < ZBase; pcode++)
					{
						ByteFunc.SetInt(mpi[lvl][pcode].cnt, rb, pcode * 4);
					}
					FileStream fs = new FileStream(fn, FileMode.OpenOrCreate, FileAccess.ReadWrite);
					fs.Write(rb, 0, ZBase * 4);
					fs.Close();
				}
			}

			/// <summary>
			/// Reads the rows of the top maxcnt ranked slots whose count is above 0 from
			/// map-&lt;lvl&gt;.idx, with the same row width and offset as GetDiskPCode; only family
			/// 0 rows are ever cached.
			/// </summary>
			public void LoadPCode()
			{
				for (int i = 0; i < maxcnt; i++)
				{
					MemLoadPCodeInfo mpi = (MemLoadPCodeInfo)Ranking[i];
					if (mpi.cnt > 0)
					{
						string fn = m_idx + "\\" + key + "\\map-" + mpi.lvl + ".idx";

						if (File.Exists(fn) == true)
						{
							FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read);
							fs.Seek(mpi.pcode * ((this.count - 1) / 8 + 1), SeekOrigin.Begin);
							mpi.map = new byte[(this.count - 1) / 8 + 1];
							fs.Read(mpi.map, 0, (this.count - 1) / 8 + 1);
							fs.Close();
						}
					}
				}
			}
		}

		/// <summary>
		/// A single instance is shared through m_memload, so addcnt counts lookups across all keys
		/// together.
		/// </summary>
		public class MemLoadInfo
		{
			public string dn = "";
			public ArrayList keys = new ArrayList();
			public int addcnt = 0;

			/// <summary>
			/// The same summation as PCodeLevelInfo.GetCdCount, against the static index root.
			/// </summary>
			public int GetMapCount(string key)
			{
				int retv = 0;
				string fn = m_idx + "\\" + key + "\\idcount.dat";
				if (File.Exists(fn) == true)
				{
					Encoding encoding = Encoding.GetEncoding("SHIFT-JIS");
					StreamReader sr = new StreamReader(fn, encoding);
					string ig = sr.ReadLine();
					while (ig != null)
					{
						string[] toks = ig.Split('\t');
						if (toks[1] != "")
							retv += Convert.ToInt32(toks[1]);
						ig = sr.ReadLine();
					}
					sr.Close();
				}
				return retv;
			}

			/// <summary>
			/// Builds one key's cache: for each level it reads ZBase counts from
			/// Count-&lt;i&gt;.dat, or creates that file filled with zeros when absent, adds every
			/// slot to the ranking, then ranks and loads the top rows. With level 18 that is 18 *
			/// ZBase slots. m_idx must be set first, since every path here uses it.
			/// </summary>
			public void LoadMemory(string key, int lvl, int loadcnt)
			{
				MemLoadKeyInfo info = new MemLoadKeyInfo();
				info.key = key;
				info.count = GetMapCount(key);
				info.lvl = lvl;
				info.maxcnt = loadcnt;
				info.mpi = new MemLoadPCodeInfo[lvl][];
				string idname = m_idx + "\\" + key;
				if (Directory.Exists(idname) == false)
					Directory.CreateDirectory(idname);

				for (int i = 0; i < lvl; i++)
				{
					info.mpi[i] = new MemLoadPCodeInfo[ZBase];
					string cdname = m_idx + "\\" + key + "\\Count-" + i + ".dat";
					if (File.Exists(cdname) == true)
					{
						FileStream fs = new FileStream(cdname, FileMode.Open, FileAccess.Read);
						byte[] buf = new byte[fs.Length];
						fs.Read(buf, 0, (int)fs.Length);
						fs.Close();
						for (int j = 0; j < ZBase; j++)
						{
							info.mpi[i][j] = new MemLoadPCodeInfo();
							info.mpi[i][j].lvl = i;
							info.mpi[i][j].pcode = j;
							info.mpi[i][j].cnt = ByteFunc.SubInt(buf, j * 4);
							info.Ranking.Add(info.mpi[i][j]);
						}
					}
					else
					{
						FileStream fs = new FileStream(cdname, FileMode.Create, FileAccess.ReadWrite);
						byte[] buf = new byte[ZBase*4];
						fs.Write(buf, 0, ZBase * 4);
						fs.Close();
						for (int j = 0; j < ZBase; j++)
						{
							info.mpi[i][j] = new MemLoadPCodeInfo();
							info.mpi[i][j].lvl = i;
							info.mpi[i][j].pcode = j;
							info.mpi[i][j].cnt = 0;
							info.Ranking.Add(info.mpi[i][j]);
						}
					}
				}
				// cnt を見て sort する
				info.GoRanking();
				info.LoadPCode();

				keys.Add(info);
			}

			public MemLoadKeyInfo GetMemLoadKeyInfo(string key)
			{
				for (int i = 0; i < keys.Count; i++)
				{
					MemLoadKeyInfo mli = (MemLoadKeyInfo)keys[i];
					if (mli.key == key)
						return mli;
				}
				return null;
			}

			/// <summary>
			/// Adds one to a single stored count in place, reading and writing the same 4 bytes;
			/// nothing happens when the file is absent.
			/// </summary>
			public void IncreaseCount(string key, int lvl, int pcode)
			{
				string fn = m_idx + "\\" + key + "\\Count-" + lvl + ".dat";
				if (File.Exists(fn) == true)
				{
					FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.ReadWrite);
					fs.Seek(pcode * 4, SeekOrigin.Begin);
					byte[] buf = new byte[4];
					fs.Read(buf, 0, 4);
					int ic = ByteFunc.SubInt(buf, 0);
					ByteFunc.SetInt(ic + 1, buf, 0);
					fs.Seek(pcode * 4, SeekOrigin.Begin);
					fs.Write(buf, 0, 4);
					fs.Close();
				}
			}

			/// <summary>
			/// Counts one lookup for a loaded key: when a count passes 10000, all counts of the key
			/// are halved, and a row is cached only into an empty slot whose last rank is within
			/// maxcnt. Every 1001 lookups across all keys, this key is re-ranked and its counts
			/// saved; counts gathered since the last save live only in memory.
			/// </summary>
			public void AddMemLoad(string key, int lvl, int pcode, byte[] rb)
			{
				MemLoadKeyInfo info = GetMemLoadKeyInfo(key);
				if (info != null)
				{
					info.mpi[lvl][pcode].cnt++;
					if (info.mpi[lvl][pcode].cnt > 10000)
					{
						info.AllDivCount();
					}
					if (info.mpi[lvl][pcode].rank < info.maxcnt)
					{
						if (info.mpi[lvl][pcode].map == null)
						{
							info.mpi[lvl][pcode].map = rb;
						}
					}
					addcnt++;
					if (addcnt > 1000)
					{
						info.GoRanking();
						info.SaveCountDat();
						addcnt = 0;
					}
				}
			}

			/// <summary>
			/// Does nothing for a key that was never loaded.
			/// </summary>
			public void Sort(string key)
			{
				MemLoadKeyInfo info = GetMemLoadKeyInfo(key);
				if (info != null)
				{
					info.GoRanking();
				}
			}

			/// <summary>
			/// Returns null for an unknown key or an empty slot, so callers fall back to the disk.
			/// </summary>
			public byte[] GetLoadPCode(string key, int lvl, int pcode)
			{
				MemLoadKeyInfo info = GetMemLoadKeyInfo(key);
				if (info == null || info.mpi == null || info.mpi[lvl] == null || info.mpi[lvl][pcode] == null)
					return null;
				return info.mpi[lvl][pcode].map;
			}
		}

		/// <summary>
		/// Shared state of the current dbver 0 indexing run, created by BeginTohCd and used by
		/// AddFile and ZTohIdx.
		/// </summary>
		public static TohCdInfo m_tci = null;
		public static int m_lvl = 0;
		public void BeginTohCd(string zidx, int id, int max, int lvl, string cdn)
		{
			m_lvl = lvl;
			m_tci = new TohCdInfo(zidx, id, max, lvl, cdn);
			m_tci.InitTohCd();
		}

		/// <summary>
		/// Wraps each field except BIJ, OFJ, DRJ and those with empty text in its own tag, in input
		/// order: {"ABJ","x"} and {"CLJ",""} give "&lt;ABJ&gt;x&lt;/ABJ&gt;".
		/// </summary>
		public string GetZSdoText(string[][] sdotxt)
		{
			string temp = "";
			for (int j = 0; j < sdotxt.Length; j++)
			{
				if(sdotxt[j][0] != "BIJ" &&
					sdotxt[j][0] != "OFJ" &&
					sdotxt[j][0] != "DRJ" &&
					sdotxt[j][0] != "OFJ" &&
						sdotxt[j][1] != "")
				{
					temp += "<" + sdotxt[j][0] + ">" + sdotxt[j][1] + "</" + sdotxt[j][0] + ">";
				}
			}
			return temp;
		}

		/// <summary>
		/// Folds codes above 3999 into tens: 4125 becomes 125/10 + 4000 = 4012, so codes 4120 to
		/// 4129 share one value, while lower codes pass through; m_pcode and m_ppos are left as
		/// they are.
		/// </summary>
		public int GetTPCode(PpCode pc, ref int m_pcode, ref int m_ppos)
		{
			int code = pc.ToPCode();
			if (code > 3999)
			{
				code = (code - 4000) / 10 + 4000;
			}
			return code;
		}

		/// <summary>
		/// Indexes one document's text under the current number of m_tci and returns that number,
		/// or -1 when no run is active. The code walk mirrors GetPCodeLevel but sets bits with
		/// SetMap, with the family in its last argument. An empty text still records the position
		/// and takes a number, which PatDbTohThread uses for padding.
		/// </summary>
		public int AddFile(string txt,int mid)
		{
			int retv = -1;
			if(m_tci != null)
			{
				retv = m_tci.no;
				m_tci.WriteMPos(mid);
				if(txt != "")
				{
					PpCode pc = new PpCode(txt);
					pc.SetPropaty(pc.NAKAGURO | pc.YOUON | pc.OOMOJI | pc.BAIKAKU);
					int m_pcode = -1;
					int m_ppos = 0;
					int code;
					int tm1 = -1;
					int tm2 = -1;
					int tm3 = -1;
					int tm4 = -1;
					int tm5 = -1;
					int tm6 = -1;
					int tm8 = -1;
					int k1 = -1;
					int k2 = -1;
					int k7 = -1;
					int k8 = -1;
					int kt1 = -1;
					int kt2 = -1;
					int kt3 = -1;
					int kt4 = -1;
					int kt5 = -1;
					int kt6 = -1;
					int s1 = -1;
					int s2 = -1;
					int s7 = -1;
					int s8 = -1;
					int st1 = -1;
					int st2 = -1;
					int st3 = -1;
					int st4 = -1;
					int st5 = -1;
					int st6 = -1;
					while (pc.pos != -1)
					{
						code = GetTPCode(pc,ref m_pcode,ref m_ppos);
						if (code > -1 && pc.type > -1)
						{
							// A code at or above ZBase ends the walk and returns -1 at once,
							// skipping the increment of m_tci.no below.
							if ( code < ZBase )
							{
								m_tci.SetMap(0, code, m_tci.no, 0);
								// Single codes fill levels 1 through m_tci.lvl here, while the
								// pair families below fill levels 1 through m_tci.lvl-1 and skip
								// negative results.
								for (int i = 0; i < m_tci.lvl; i++)
								{
									tm8 = pc.MakeJPCode(code, tm1, tm2, tm3, tm4, tm5, tm6, i, m_tci.ZBase);
									m_tci.SetMap(i + 1, tm8, m_tci.no, 0);
								}
								if (tm1 > -1)
								{
									if (tm2 > -1)
									{
										if (tm3 > -1)
										{
											if (tm4 > -1)
											{
												if (tm5 > -1)
													tm6 = tm5;
												tm5 = tm4;
											}
											tm4 = tm3;
										}
										tm3 = tm2;
									}
									tm2 = tm1;
								}
								tm1 = code;
							}
							else
								return -1;
							// Same pair rule as in GetPCodeLevel: only 472 to 557 and 13 qualify,
							// and any other code breaks the pair.
							if ((471 < code && code < 558) || code == 13)
							{
								if (k1 == -1)
								{
									k1 = code;
								}
								else
								{
									if (k2 == -1)
									{
										k2 = code;
									}
									else
									{
										k1 = k2;
										k2 = code;
									}
									k8 = pc.GetKCode(k1) * 73 + pc.GetKCode(k2);
									m_tci.SetMap(0, k8, m_tci.no, 1);
									for (int i = 1; i < m_tci.lvl; i++)
									{
										k7 = pc.MakeJPCode(k8, kt1, kt2, kt3, kt4, kt5, kt6, i - 1, m_tci.KBase);
										if (k7 > -1)
											m_tci.SetMap(i, k7, m_tci.no, 1);
									}
									if (kt1 > -1)
									{
										if (kt2 > -1)
										{
											if (kt3 > -1)
											{
												if (kt4 > -1)
												{
													if (kt5 > -1)
														kt6 = kt5;
													kt5 = kt4;
												}
												kt4 = kt3;
											}
											kt3 = kt2;
										}
										kt2 = kt1;
									}
									kt1 = k8;
								}
							}
							else
							{
								k1 = -1;
								k2 = -1;
							}
							if (s1 == -1)
							{
								s1 = code;
							}
							else
							{
								if (s2 == -1)
								{
									s2 = code;
								}
								else
								{
									s1 = s2;
									s2 = code;
								}
								s8 = pc.GetSCode(s1, pc.type) * 72 + pc.GetSCode(s2, pc.type);
								m_tci.SetMap(0, s8, m_tci.no, 2);
								for (int i = 1; i < m_tci.lvl; i++)
								{
									s7 = pc.MakeJPCode(s8, st1, st2, st3, st4, st5, st6, i - 1, m_tci.SBase);
									if (s7 > -1)
										m_tci.SetMap(i, s7, m_tci.no, 2);
								}
								if (st1 > -1)
								{
									if (st2 > -1)
									{
										if (st3 > -1)
										{
											if (st4 > -1)
											{
												if (st5 > -1)
													st6 = st5;
												st5 = st4;
											}
											st4 = st3;
										}
										st3 = st2;
									}
									st2 = st1;
								}
								st1 = s8;
							}
						}
					}
				}
				m_tci.no++;
			}
			return retv;
		}

		/// <summary>
		/// Appends the document name to TohErrorFiles.lst under m_dir, one name per line.
		/// </summary>
		public void WriteTohError(string fn)
		{
			StringUtil su = new StringUtil();
			su.AddFileString(m_dir + "\\TohErrorFiles.lst", fn + "\r\n"); 
		}

		/// <summary>
		/// Every KSIZE*8 documents, except at number 0, flushes the run's bits to a temp file
		/// before indexing the next document. Any failure in reading text or indexing is written to
		/// the error list instead of stopping the run; a document that fails to open or lacks
		/// position info is skipped without an entry.
		/// </summary>
		public void ZTohIdx(PatReki pr, int pver, int kstype,string fname, int no)
		{
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(pr, fname) == true)
			{
				if (docs.GetPosInfo() == true)
				{
					string ks = "";
					if (no > 0 && (no % (m_tci.KSIZE * 8)) == 0)
					{
						m_tci.WriteTempFile(m_lvl, m_tci.KSIZE * 8, m_cmod);
						m_cmod = 0;
					}
					try
					{
						string[][] sdotxts = docs.GetText(kstype, 0, ref ks);
						if(sdotxts != null)
						{
							string all = GetZSdoText(sdotxts);
							if (AddFile(all, no) == -1)
							{
								WriteTohError(fname);
							}
						}
						else
						{
							WriteTohError(fname);
						}
					}
					catch
					{
						WriteTohError(fname);
					}
				}
				docs.Close();
			}
		}

		public void EndTohCd()
		{
			TohCdInfo info = m_tci;
		}

		/// <summary>
		/// Progress of the current run, written by the worker thread and read through GetPatDbToh.
		/// </summary>
		public static int TohPer = 0;
		public static int TohCount = 0;
		public static int TohTotal = 0;

		/// <summary>
		/// Starts the run on a new thread and returns at once; mod sets the padding for the dbver 0
		/// run.
		/// </summary>
		public void PatDbToh(int mod)
		{
			TohMod = mod;
			TohPer = 0;
			TohThreadHt = new System.Threading.Thread(new System.Threading.ThreadStart(PatDbTohThread));
			TohThreadHt.Start();
		}

		public static System.Threading.Thread TohThreadHt = null;
		public int TohMod = -1;

		/// <summary>
		/// Reads the already-indexed total from kzkey\Total.xml, 0 if absent; the KZClass run
		/// numbers new documents from it.
		/// </summary>
		public int GetTohCount()
		{
			int retv = 0;
			string csvfn = m_idx + "\\kzkey" + "\\Total.xml";
			if (File.Exists(csvfn) == true)
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(csvfn);
				XmlNode node = doc.SelectSingleNode("/top");
				retv = XmlUtil.GetInnerInt(node, "Count", 0);
			}
			return retv;
		}

		public bool IsCopyList()
		{
			bool retv = false;
			string lstfn = m_idx + "\\copy.lst";
			if (File.Exists(lstfn) == true)
			{
				retv = true;
			}
			return retv;
		}

		/// <summary>
		/// Runs only when m_idx is set and copy.lst exists, and deletes the list at the end; TohPer
		/// becomes -1 in every case to mark the end. TohTotal counts every line, including lines
		/// without exactly three fields, which are later skipped.
		/// </summary>
		public void PatDbTohThread()
		{
			TohPer = 0;
			TohCount = 0;
			TohTotal = 0;
			if (m_idx != "")
			{
				string lstfn = m_idx + "\\copy.lst";
				if (File.Exists(lstfn) == true)
				{
					int level = 18;
					int dbver = 1;
					int TMax = 10000;
					string fn = m_idx + "\\DbInfo.xml";
					if (File.Exists(fn) == true)
					{
						XmlDocument doc = new XmlDocument();
						doc.Load(fn);
						XmlNode node = doc.SelectSingleNode("/top/DbInfo/Keys/Key[Id='zkey']");
						level = XmlUtil.GetInnerInt(node, "Level", 18);
						node = doc.SelectSingleNode("/top/DbInfo");
						dbver = XmlUtil.GetInnerInt(node, "DbVer", 1);
						TMax = XmlUtil.GetInnerInt(node, "TMax", 10000);
					}
					Encoding encoding = Encoding.GetEncoding("shift_jis");
					StreamReader sr = new StreamReader(lstfn, encoding);
					TohTotal = 0;
					string ig = sr.ReadLine();
					while (ig != null)
					{
						TohTotal++;
						ig = sr.ReadLine();
					}
					sr.Close();
					if (TohTotal > 0)
					{
						if (dbver == 0)
						{
							sr = new StreamReader(lstfn, encoding);
							PatReki pr = new PatReki(m_dir + "\\PatDocReki.xml");
							// Pads with TohMod % 8 empty documents first: mod 13 gives 5, numbered
							// 0 to 4, so listed documents start at 5.
							m_cmod = TohMod % 8;
							BeginTohCd(m_idx + "\\zkey", 0, TohTotal + m_cmod, level, "xxx");
							TohCount = 0;
							for (int j = 0; j < m_cmod; j++)
							{
								AddFile("", TohCount);
								TohCount++;
							}
							string idcfn = m_idx + "\\zkey" + "\\idcount.dat";
							int zisub = m_tci.GetLastDivCount(idcfn);
							// m_cmod is then replaced by the last count in idcount.dat modulo 8,
							// and that value is what the progress formula and the final flush use.
							m_cmod = zisub % 8;
							ig = sr.ReadLine();
							while (ig != null)
							{
								string[] toks = ig.Split('\t');
								if (toks.Length == 3)
								{
									int pver = Convert.ToInt32(toks[0]);
									int kstype = Convert.ToInt32(toks[1]);
									ZTohIdx(pr, pver, kstype, toks[2], TohCount);
									TohCount++;
									// With TohTotal 200, m_cmod 3 and TohCount 53, progress is
									// (50*100)/200 = 25.
									TohPer = ((TohCount - m_cmod) * 100) / TohTotal;
								}
								ig = sr.ReadLine();
							}
							// Flushes the documents after the last full block.
							m_tci.WriteTempFile(m_lvl, TohCount % (m_tci.KSIZE * 8), m_cmod);
							sr.Close();
							EndTohCd();
						}
						else
						{
							// Numbers each document as the earlier total plus its place in the
							// list; KZClass output is closed and reopened every TMax documents,
							// default 10000.
							int tcount = GetTohCount();
							int tohflow = 0;
							ixriTecDoc docs = new ixriTecDoc();
							KZClass kz = new KZClass();
							kz.TohOpen(m_idx + "\\kzkey");

							// toh
							sr = new StreamReader(lstfn, encoding);
							PatReki pr = new PatReki(m_dir + "\\PatDocReki.xml");
							string ig1 = sr.ReadLine();
							while (ig1 != null)
							{
								string[] toks = ig1.Split('\t');
								if (toks.Length == 3)
								{
									int pver = Convert.ToInt32(toks[0]);
									int kstype = Convert.ToInt32(toks[1]);
									if (docs.Open(pr, toks[2]) == true)
									{
										if(docs.GetPosInfo() == true)
										{
											string ks = "";
											string[][] sdotxts = docs.GetText(-1, 0, ref ks);
											if (sdotxts != null)
											{
												string all = GetZSdoText(sdotxts);
												kz.KZAddFile(tcount + TohCount, all);
											}
											else
											{
												WriteTohError(toks[2]);
											}
										}
										docs.Close();
									}
									// TohCount advances even when a document cannot be opened, so
									// numbers follow list order.
									TohCount++;
									tohflow++;
									if (tohflow >= TMax)
									{
										kz.TohClose();
										kz.TohOpen(m_idx + "\\kzkey");
										tohflow = 0;
									}
									TohPer = ((TohCount - m_cmod) * 100) / TohTotal;
								}
								ig1 = sr.ReadLine();
							}
							kz.TohClose();
							sr.Close();
					  	}
					}
					System.IO.File.Delete(lstfn);
				}
			}
			TohPer = -1;
		}

		/// <summary>
		/// Returns count, total and percent in that order; a percent of -1 means the thread has
		/// finished.
		/// </summary>
		public int[] GetPatDbToh()
		{
			int[] retv = new int[3];
			retv[0] = TohCount;
			retv[1] = TohTotal;
			retv[2] = TohPer;
			return retv;
		}
		public string GetIdxDir()
		{
			return m_idx;
		}
		public string GetCopyDir()
		{
			return m_db;
		}

		/// <summary>
		/// Creates the store and GAIJI directories as needed and writes gaiji[0] to FONT.32 and
		/// gaiji[1] to GAIINDEX, each only when that file is missing.
		/// </summary>
		public void CopyGaiji(string cdinfo, byte[][] gaiji)
		{
			string cdir = m_db + "\\" + cdinfo;
			if (Directory.Exists(cdir) == false)
				Directory.CreateDirectory(cdir);
			cdir += "\\GAIJI";
			if (Directory.Exists(cdir) == false)
				Directory.CreateDirectory(cdir);

			if (File.Exists(cdir + "\\FONT.32") == false)
			{
				FileStream fs = new FileStream(cdir + "\\FONT.32", FileMode.Create, FileAccess.ReadWrite);
				fs.Write(gaiji[0], 0, gaiji[0].Length);
				fs.Close();
			}
			if (File.Exists(cdir + "\\GAIINDEX") == false)
			{
				FileStream fs = new FileStream(cdir + "\\GAIINDEX", FileMode.Create, FileAccess.ReadWrite);
				fs.Write(gaiji[1], 0, gaiji[1].Length);
				fs.Close();
			}
		}

		/// <summary>
		/// Builds dn\DOCUMENT\ks\ plus three nested directories from the number at the end of file,
		/// grouped by tens, hundreds and thousands. For pver 0 and "AB000123": 123-1 = 122 becomes
		/// 121, giving AB000001\AB000101\AB000121\AB000123. pver 1 uses 8 digits and pver 2 appends
		/// eban to the file name; "99999999" goes straight under ks. A short or non-numeric name,
		/// or another pver, gives "".
		/// </summary>
		public string GetPatPath(string dn, string ks, string file, string eban, int pver)
		{
			string retv = "";
			try
			{
				if (file == "99999999")
				{
					retv = dn + "\\DOCUMENT\\" + ks + "\\" + file;
				}
				else
				{
					if (pver == 0)
					{
						string file6 = file.Substring(file.Length - 6,6);
						int i6 = Convert.ToInt32(file6) - 1;
						i6 = (i6 / 10) * 10 + 1;
						string fiel1 = i6.ToString("000000");
						string fiel2 = fiel1.Substring(0, 4) + "0" + fiel1.Substring(5, 1);
						string fiel3 = fiel1.Substring(0, 3) + "00" + fiel1.Substring(5, 1);
						string file1 = file.Substring(0, file.Length - 6);
						retv = dn + "\\DOCUMENT\\" + ks + "\\"
							+ file1 + fiel3 + "\\" + file1 + fiel2 + "\\" + file1 + fiel1 + "\\" + file;
					}
					else if (pver == 1)
					{
						string file6 = file.Substring(file.Length - 8, 8);
						int i7 = Convert.ToInt32(file6) - 1;
						i7 = (i7 / 10) * 10 + 1;
						string fiel1 = i7.ToString("00000000");
						string fiel2 = fiel1.Substring(0, 6) + "0" + fiel1.Substring(7, 1);
						string fiel3 = fiel1.Substring(0, 5) + "00" + fiel1.Substring(7, 1);
						string file1 = file.Substring(0, file.Length - 8);
						retv = dn + "\\DOCUMENT\\" + ks + "\\"
							+ file1 + fiel3 + "\\" + file1 + fiel2 + "\\" + file1 + fiel1 + "\\" + file;
					}
					else if (pver == 2)
					{
						string file6 = file.Substring(file.Length - 6, 6);
						int i6 = Convert.ToInt32(file6) - 1;
						i6 = (i6 / 10) * 10 + 1;
						string fiel1 = i6.ToString("000000");
						string fiel2 = fiel1.Substring(0, 4) + "0" + fiel1.Substring(5, 1);
						string fiel3 = fiel1.Substring(0, 3) + "00" + fiel1.Substring(5, 1);
						string file1 = file.Substring(0, file.Length - 6);
						retv = dn + "\\DOCUMENT\\" + ks + "\\"
							+ file1 + fiel3 + "\\" + file1 + fiel2 + "\\" + file1 + fiel1 + "\\"
							+ file + eban;
					}
				}
			}
			catch
			{
			}
			return retv;
		}
		
		/// <summary>
		/// Reads the whole stored .doc file, or returns null when it does not exist.
		/// </summary>
		public byte[] GetSgml(string cdinfo, string ks, string file, string eban)
		{
			byte[] sgml = null;

			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0) + ".doc";
			if (File.Exists(path) == true)
			{

				FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
				sgml = new byte[fs.Length];
				fs.Read(sgml, 0, sgml.Length);
				fs.Close();
			}
			return sgml;
		}

		public byte[] GetSgmlByPage(string cdinfo, string ks, string file, string eban, int page)
		{
			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0);
			return null;
		}

		/// <summary>
		/// Opens the stored document with the shared history m_pr and lets it render the page; ""
		/// means it could not be opened. The readers below follow the same pattern of Open, SetSgml
		/// with defaults, one query and Close.
		/// </summary>
		public string GetPageXml(string cdinfo, string ks, string file, string eban, int pver, string[] sdo, int page, int fs,int fh,int gkan)
		{
			string retv = "";
			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				retv = docs.GetPageXml(sdo, page, fs, fh, gkan, pver);
				docs.Close();
			}
			return retv;
		}

		public string GetSdoXml(string cdinfo, string ks, string file, string eban, string[] sdo)
		{
			string retv = "";
			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				retv = docs.GetSdoXml(sdo);
				docs.Close();
			}
			return retv;
		}

		public string GetZubanInfo(string cdinfo, string ks, string file)
		{
			string retv = "";
			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				string eban = "";
				retv = docs.GetZubanInfo(ref eban);
				docs.Close();
			}
			return retv;
		}

		public string GetSdoText(string cdinfo, string ks, string file, string[] sdo)
		{
			string retv = "";
			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				string ks1 = "";
				retv = docs.GetSdoText(sdo, -1, -1, ref ks1);
				docs.Close();
			}
			return retv;
		}

		public string[] GetSdoTexts(string cdinfo, string ks, string file, string[] sdo)
		{
			string[] retv = null;
			string path = GetPatPath(m_db + "\\" + cdinfo, ks, file, "", 0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				string ks1 = "";
				retv = docs.GetText(sdo, -1, -1, ref ks1);
				docs.Close();
			}
			return retv;
		}

		/// <summary>
		/// Compression value 4 is converted through ImgUtil, to BM when bgflg is 0 and to GIF
		/// otherwise; value 6 is returned as stored, and any other value or a missing image gives
		/// null.
		/// </summary>
		public byte[] GetImageData(string cdinfo, string ks, string file, int id,int bgflg)
		{
			byte[] imgbuf = null;
			ixriTecDoc docs = new ixriTecDoc();

			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0);
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				TiffItem tgi = docs.GetTiffItem(id);
				if (tgi != null)
				{
					if (tgi.GetValue(TiffItem.Pcompress) == 4)
					{
						byte[] mrimg = docs.GetTiffData(tgi);
						ImgUtil iu = new ImgUtil();
						int[] info = new int[2];
						if (bgflg == 0)
						{
							imgbuf = iu.ConvImage(mrimg, iu.MR, iu.BM, info, 1);
						}
						else
						{
							imgbuf = iu.ConvImage(mrimg, iu.MR, iu.GIF, info, 1);
						}
					}
					else if (tgi.GetValue(TiffItem.Pcompress) == 6)
					{
						byte[] jimg = docs.GetTiffData(tgi);
						imgbuf = jimg;
					}
				}
				docs.Close();
			}
			return imgbuf;
		}
		
		public byte[] GetRawImageData(string cdinfo, string ks, string file, int id)
		{
			byte[] retv = null;
			string path = GetPatPath((m_db + "\\" + cdinfo), ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				TiffItem ti = docs.GetTiffItem(id);
				retv = docs.GetTiffData(ti);
				docs.Close();
			}
			return retv;
		}

		/// <summary>
		/// Returns null when the GAIJI directory is absent; otherwise both files are read into a
		/// two-element array.
		/// </summary>
		public byte[][] GetGaiji(string cdinfo)
		{
			byte[][] retv = null;
			string gidir = m_db + "\\" + cdinfo;
			if (Directory.Exists(gidir + "\\GAIJI") == true)
			{
				retv = new byte[2][];
				retv[0] = null;
				retv[1] = null;
				ByteFile bf = new ByteFile();
				retv[0] = bf.ReadFile(gidir + "\\GAIJI\\font.32");
				retv[1] = bf.ReadFile(gidir + "\\GAIJI\\GAIINDEX");
			}
			return retv;
		}

		/// <summary>
		/// Lists the images of the first DRJ record as ImageInfo elements with Id, Title, Pw and
		/// Ph. Each TXF item sets the title, without trailing CR and LF, for the EMI items after
		/// it; an image with no TIFF entry gets -1 sizes. Returns "" when there is no DRJ record.
		/// </summary>
		public string GetDrjImageNos(string cdinfo, string ks, string file)
		{
			string retv = "";
			ixriTecDoc.DocSdoInfo info = null;
			string path = GetPatPath((m_db + "\\" + cdinfo), ks, file, "", 0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, ("DRJ").Split(','), -1);
				info = docs.GetDocSdoInfo(("DRJ").Split(','));
				if (info.Sdos.Count > 0)
				{
					XmlDocument doc = new XmlDocument();
					doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><ImageInfos/></top>");
					XmlNode nImageInfos = doc.SelectSingleNode("/top/ImageInfos");
					ixriTecDoc.DocSdoRec r = (ixriTecDoc.DocSdoRec)info.Sdos[0];
					string title = "";
					char[] trimchar = ("" + (char)0x0D + (char)0x0A).ToCharArray();
					for (int j = 0; j < r.Items.Count; j++)
					{
						ixriTecDoc.DocSdoItem item = (ixriTecDoc.DocSdoItem)r.Items[j];
						if (item.Type == "TXF")
						{
							title = item.Text.TrimEnd(trimchar);
						}
						else if (item.Type == "EMI")
						{
							XmlNode nImageInfo =  doc.CreateNode(XmlNodeType.Element, "ImageInfo", "");
							XmlUtil.SetInnerInt(nImageInfo, "Id", item.ID);
							XmlUtil.SetInnerText(nImageInfo, "Title", title);
							int Pw = -1;
							int Ph = -1;
							TiffItem tgi = docs.GetTiffItem(item.ID);
							if (tgi != null)
							{
								Pw = tgi.GetValue(TiffItem.Pw);
								Ph = tgi.GetValue(TiffItem.Ph);
							}
							XmlUtil.SetInnerInt(nImageInfo, "Pw", Pw);
							XmlUtil.SetInnerInt(nImageInfo, "Ph", Ph);
							nImageInfos.AppendChild(nImageInfo);
						}
					}
					retv = doc.OuterXml;
				}
				docs.Close();
			}
			return retv;
		}

		public string GetSdoXml(string cdinfo, string ks, string file, string[] sdo)
		{
			string retv = "";
			string path = GetPatPath(m_db + "\\" + cdinfo, ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				retv = docs.GetSdoXml(sdo);
				docs.Close();
			}
			return retv;
		}

		/// <summary>
		/// Maps ks to a type number for SetSgml and asks for at most maxpage pages; m_Sample is set
		/// before Open.
		/// </summary>
		public byte[] GetPdfData(string cdinfo, string ks, string file, int maxpage, string[] sdo)
		{
			byte[] retv = null;
			int key = PatUtil.GetKsType(ks, 0);
			string path = GetPatPath((m_db + "\\" + cdinfo), ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			docs.m_Sample = true;
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(key, null, null, null, null, -1);
				string ks1 = "";
				retv = docs.GetPdf(sdo, "", -1, -1, maxpage, "", 0, ref ks1);
				docs.Close();
			}
			return retv;
		}

		/// <summary>
		/// Collects which of BIJ, ABJ, CLJ and DEJ the layout names, with ABCLJ counting as both
		/// ABJ and CLJ, and reads only those sections: items BIJ and ABCLJ give "BIJ,ABJ,CLJ".
		/// Image items then take the id and TIFF sizes of image ino when it is not negative.
		/// </summary>
		public string GetLayoutData(string cdinfo, string ks, string file, int ino, string nai)
		{
			string retv = "";
			SyourokuInfo si = new SyourokuInfo();
			ArrayList ar = si.GetItemsString(nai);
			bool i1 = false, i2 = false, i3 = false, i4 = false;
			for (int i = 0; i < ar.Count; i++)
			{
				SyourokuInfo.SyourokuItem item = (SyourokuInfo.SyourokuItem)ar[i];
				if (item.type == "BIJ")
					i1 = true;
				else if (item.type == "ABJ")
					i2 = true;
				else if (item.type == "CLJ")
					i3 = true;
				else if (item.type == "DEJ")
					i4 = true;
				// ABCLJ
				else if (item.type == "ABCLJ")
				{
					i2 = true;
					i3 = true;
				}
			}
			string teis = "";
			if (i1 == true)
			{
				if (teis != "")
					teis += ",";
				teis += "BIJ";
			}
			if (i2 == true)
			{
				if (teis != "")
					teis += ",";
				teis += "ABJ";
			}
			if (i3 == true)
			{
				if (teis != "")
					teis += ",";
				teis += "CLJ";
			}
			if (i4 == true)
			{
				if (teis != "")
					teis += ",";
				teis += "DEJ";
			}
			string path = GetPatPath((m_db + "\\" + cdinfo), ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
					ArrayList sdorecs = docs.GetSdoPosRec(teis.Split(','));

				string s_bij = docs.GetSdoString(sdorecs, "BIJ");
				string s_abj = docs.GetSdoString(sdorecs, "ABJ");
				string s_clj = docs.GetSdoString(sdorecs, "CLJ");
				string s_dej = docs.GetSdoString(sdorecs, "DEJ");

				ar = si.GetLayoutData(docs,ar ,s_bij,s_abj,s_clj,s_dej, "" ,0 ,ino );
				for (int i = 0; i < ar.Count; i++)
				{
					SyourokuInfo.SyourokuItem item = (SyourokuInfo.SyourokuItem)ar[i];
					if (item.type == "Image")
					{
						if (ino > -1)
						{
							TiffItem tgi = docs.GetTiffItem(ino);
							if (tgi != null)
							{
								item.ID = ino;
								item.Pw = tgi.GetValue(TiffItem.Pw);
								item.Ph = tgi.GetValue(TiffItem.Ph);
								item.ImageType = tgi.GetValue(TiffItem.Pcompress);
							}
						}
						//imageデータの大きさを取りに行く
					}
				}

				retv = si.MakeItemsString(ar);
				docs.Close();
			}
			return retv;
		}

		/// <summary>
		/// Works like GetLayoutData, but always reads all four sections and leaves image items
		/// unchanged.
		/// </summary>
		public string GetSyourokuDoc(string cdinfo, string ks, string file, int ino, string nai)
		{
			string retv = "";
			SyourokuInfo si = new SyourokuInfo();
			ArrayList ar = si.GetItemsString(nai);
			string path = GetPatPath((m_db + "\\" + cdinfo), ks,file,"",0);
			ixriTecDoc docs = new ixriTecDoc();
			if (docs.Open(m_pr, path) == true)
			{
				docs.SetSgml(-1, null, null, null, null, -1);
				ArrayList sdorecs = docs.GetSdoPosRec(("BIJ,ABJ,CLJ,DEJ").Split(','));

				string s_bij = docs.GetSdoString(sdorecs, "BIJ");
				string s_abj = docs.GetSdoString(sdorecs, "ABJ");
				string s_clj = docs.GetSdoString(sdorecs, "CLJ");
				string s_dej = docs.GetSdoString(sdorecs, "DEJ");

				ar = si.GetLayoutData(docs,ar ,s_bij,s_abj,s_clj,s_dej, "" ,0 ,ino );

				retv = si.MakeItemsString(ar);
				docs.Close();
			}
			return retv;
		}

		public void MakeCopyList()
		{
		}
	}
}
