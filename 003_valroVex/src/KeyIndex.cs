/*
 * Maintains a sorted, disk-backed key index for one key of a table: each key maps to record
 * positions stored as runs (a lone begin, or a begin and end), kept in numbered block files
 * dat-N.dat under a ki<skey> folder and listed by a ctr.dat control file. Two block models sit
 * side by side: BlockHead entries in m_bheads, loaded by Open and used by GetKeyList, GetKeyMap,
 * GetKeyAllData and Save, and KeyIndexBlock entries in m_block or m_dds holding KeyIndexRec
 * records, used by the record-level search, merge and transfer methods. UpdateKeyData and
 * DeleteKeyData only buffer changes in m_uht and m_dht, and Save applies the deletions first and
 * then merges the additions, re-splitting large blocks and rewriting ctr.dat. Rewrites first
 * rename existing block files with a $$$ suffix, then move or recreate them under new consecutive
 * numbers in key order. KeyIndexRec bytes and comparisons depend on m_type, while BlockHead
 * lookups compare plain strings.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using quaneTro;

namespace valroVex
{
	/// <summary>
	/// KeyIndex の概要の説明です。
	/// </summary>
	public class KeyIndex
	{
		/// <summary>
		/// Selects how keys become bytes in GetBytes, GetString and Compare: 0 means Shift-JIS
		/// text, 1 means a 4-byte integer parsed from decimal text. With any other value GetBytes
		/// returns null and Compare reports equal.
		/// </summary>
		public int m_type;
		public int KB_LAST = -2;

		public brariMexDB m_gdb;
		public int m_lvl;
		/// <summary>
		/// Split threshold for KeyIndexBlock record lists: once a list holds more than m_divblock *
		/// 2 records (4000 by default) it is split with DivArray(m_divblock).
		/// </summary>
		public int m_divblock = 2000;
		/// <summary>
		/// Shift-JIS is used for ctr.dat, the text block files and the key bytes when m_type is 0.
		/// </summary>
		Encoding m_enc = Encoding.GetEncoding("SHIFT-JIS");

		/// <summary>
		/// Ordered KeyIndexBlock list; each block's m_dat is its upper key bound (reset to its last
		/// record's key after splits and appends), m_bno its file number, and m_rec its records or
		/// null when they exist only on disk.
		/// </summary>
		public MyArray m_block = new MyArray();
		/// <summary>
		/// BlockHead list in ascending key order; its position in the list equals the line in
		/// ctr.dat and, after OpenSub, the block file number.
		/// </summary>
		public ArrayList m_bheads = new ArrayList();
		public ArrayList m_openblk = new ArrayList();
		public string m_dn = "";
		public string m_subdn = "";
		public string m_skey = "";
		public string m_co  = "";
		public string m_table = "";
		/// <summary>
		/// Chooses which shortcut probes GetKeyIndexBlock and GetKeyIndexRec try before their
		/// search (last, last accessed, top, or a combination); -1 skips all shortcuts.
		/// </summary>
		public int m_ffind = -1;
		public int m_keytype = -1;
		public string m_sdo = "";
		public MyArray m_uds = new MyArray();
		public MyArray m_dds = new MyArray();
		/// <summary>
		/// m_uht collects pending additions (key to positions) and m_dht pending deletions; both
		/// are applied and replaced with empty tables by Save.
		/// </summary>
		public HTable m_uht = new HTable();
		public HTable m_dht = new HTable();
		public int m_press;
		public int[][] m_paddr;
		public string m_myhost = "local";
		
		/// <summary>
		/// 0 stores KeyIndexBlock files as text lines; any other value stores length-prefixed
		/// binary records built by GetBmRecByte and parsed by ReadBlock.
		/// </summary>
		public int m_binary = 0;
		/// <summary>
		/// One block of the BlockHead index: key is the highest key the block covers, which
		/// GetFBlock and GetBlockHead compare against; bno is its file number; ht holds the block's
		/// entries only while loaded between ReadBlock and SaveBlock; count is the entry count at
		/// the last save; m_bposs gathers the position runs of the whole block, which
		/// ReadKeyIndexBlock uses to mark a block without reading its file.
		/// </summary>
		public class BlockHead
		{
			public string key = "";
			public int bno = -1;
			public int count = -1;
			public HTable ht = new HTable();
			public int ncnt = 1;

			public ArrayList m_bposs = new ArrayList();

			/// <summary>
			/// Writes each loaded entry as key, tab, position string to dn\lkey\dat-bno.dat,
			/// rebuilding m_bposs from the entries as it goes, so bno must be set first and the
			/// file is overwritten.
			/// </summary>
			public void SaveBlock(StringUtil su,string dn,string lkey,Encoding enc)
			{
				string fname;
			
				fname = dn + "\\" + lkey;

				// Creating the folder here lets the first save of a brand-new index succeed
				// without separate setup.
				if(!Directory.Exists(fname))
					Directory.CreateDirectory(fname);

				// m_bposs is cleared and rebuilt so it reflects exactly the entries being saved,
				// not earlier contents.
				m_bposs.Clear();
				WsString ws = new WsString();

				int i;
				for(i=0;i<ht.hsidx.Count;i++)
					{
						HTable.HTableObj hto = (HTable.HTableObj)ht.hsidx[i];

						ht.m_mpa.AddMPosArray(m_bposs,hto.objs);
						string s = ht.m_mpa.GetMPosArrayString(hto.objs);

						ws.Write(hto.key + "\t" + s + "\r\n");
					}

				ws.Save(fname + "\\dat-" + bno.ToString() + ".dat");

				// After saving, count keeps the entry total for MargeBlock's split test and ht is
				// replaced, so the block is unloaded and must be read again before its entries are
				// used.
				count = ht.hsidx.Count;
				ht = new HTable();
			}
			/// <summary>
			/// ob is appended to the file name: "" reads the live file, "$$$" reads the copy set
			/// aside by MoveBlock. Each line must hold a tab, since sa[1] is read unconditionally.
			/// </summary>
			public void ReadBlock(StringUtil su,string dn,string lkey,Encoding enc,string ob)
			{
				string fname;

				fname = dn + "\\" + lkey + "\\dat-" + bno.ToString() +
				".dat" + ob;

				StreamReader sr = new StreamReader(fname,enc);

				string s = "";
				s = sr.ReadLine();

				while(s != null)
					{
						string[] sa = s.Split('\t');
						HTable.HTableObj hto = new HTable.HTableObj();

						hto.key = sa[0];
						ht.m_mpa.SetMPosArray(hto.objs,sa[1]);

						// Entries are appended to whatever ht already holds, so callers read into
						// an empty table, as after SaveBlock or construction.
						ht.hsidx.Add(hto);

						s = sr.ReadLine();
					}

				sr.Close();
			}

			//ブロックデータファイルを移動させる。
			public void MoveBlock(string dn,string lkey,int nbno)
			{
				string fnameo,fnames;
			
				// nbno -1 sets the live file aside as dat-bno.dat$$$; any other value moves that
				// set-aside file to dat-nbno.dat and adopts the new number. Doing all set-asides
				// before any renumbering keeps a move such as block 3 to 4 from colliding with
				// block 4's still-live file.
				if(nbno == -1)
					{
						fnameo = dn + "\\" + lkey + "\\dat-" + bno.ToString() + ".dat";
						fnames = dn + "\\" + lkey + "\\dat-" + bno.ToString() + ".dat$$$";
						File.Move(fnameo,fnames);
					}
				else
					{
						fnameo = dn + "\\" + lkey + "\\dat-" + bno.ToString() + ".dat$$$";
						fnames = dn + "\\" + lkey + "\\dat-" + nbno.ToString() + ".dat";
						File.Move(fnameo,fnames);
						bno = nbno;
					}
				return;
			}
			/// <summary>
			/// Deletes the block file with suffix ob if it exists; a missing file is not an error
			/// here.
			/// </summary>
			public void DeleteBlock(string dn,string lkey,string ob)
			{
				string fnameo;
			
				fnameo = dn + "\\" + lkey + "\\dat-" + bno.ToString() + ".dat" + ob;
				if(File.Exists(fnameo))
					File.Delete(fnameo);

				return;
			}

		}

		/// <summary>
		/// Groups the request rows that GetBlockDoc mapped to the same starting block cno, so
		/// GetTreeDatasByDatas reads each block once for all of its rows.
		/// </summary>
		public class TreeDataBy
		{
			public int cno = -1;
			public ArrayList ar = new ArrayList();
		}

		/// <summary>
		/// Result of GetBlockDoc: blocks cno up to but not including eno, and wpos, the index of
		/// the first '*' or '?' in the pattern, -1 for none, or -2 for the lone pattern "*".
		/// </summary>
		public class BlockDoc
		{
			public byte[] wdatdat;
			public int cno = -1;
			public int eno = -1;
			public int wpos = -1;
		}

		public KeyIndex()
		{
		}
		/// <summary>
		/// Each ctr.dat line becomes a BlockHead numbered by its line position, starting at 0;
		/// column 0 is the key and an optional column 1 is parsed into m_bposs. Block entries are
		/// not loaded here, and heads are appended without clearing m_bheads.
		/// </summary>
		public void OpenSub(StreamReader sr)
		{
			string s = "";
			int cnt = 0;

			s = sr.ReadLine();

			while(s != null)
				{
					string[] sa = s.Split('\t');
					BlockHead bh  = new BlockHead();
					bh.bno = cnt;
					
					bh.key = sa[0];
					if(sa.Length > 1)
						bh.ht.m_mpa.SetMPosArray(bh.m_bposs,sa[1]);

					m_bheads.Add(bh);

					cnt++;
					s = sr.ReadLine();
				}
		}
		/// <summary>
		/// A missing ctr.dat leaves m_bheads as it is, which for a new object means an empty index;
		/// m_dn and m_skey are stored either way and every later path is built from them.
		/// </summary>
		public void Open(string dn,string skey)
		{
			m_dn = dn;
			m_skey = skey;

			string fname = m_dn + "\\ki" + m_skey + "\\ctr.dat";

			if(File.Exists(fname))
				{
					StreamReader sr = new StreamReader(fname,m_enc);
					OpenSub(sr);
					sr.Close();
				}
		}

		/// <summary>
		/// Parses a ctr.dat image already in memory, as ReadSaveDataSO passes it, with the same
		/// rules as the file overload.
		/// </summary>
		public void Open(byte[] rb)
		{
			MemoryStream ms = new MemoryStream(rb);
			StreamReader sr = new StreamReader(ms,m_enc);
			OpenSub(sr);
			sr.Close();
		}
		/// <summary>
		/// Returns the index of the first head whose key is greater than or equal to key, using
		/// string.CompareTo, or -1 when key is above every head or there are no heads. Example:
		/// heads "b","d","f" and key "c": "c" is above "b", below "d", so 1 is returned.
		/// </summary>
		public int GetFBlock(string key)
		{
			int start = 0;
			int end = m_bheads.Count -1;
			int rcnt = 0;

			BlockHead bh;
			int i;
			int cp;

			while(rcnt == 0)
				{
					// The halving stops once fewer than 20 heads remain in the window; start and
					// end are set to i rather than i plus or minus one, and this cutoff is what
					// ends the loop.
					if(end - start < 20)
						{
							rcnt = 1;
							continue;
						}
					i = (start + end) / 2;

					bh = (BlockHead)m_bheads[i];
					cp = key.CompareTo(bh.key);

					if(cp == 0)
						return i;
					if(cp < 0)
						end = i;
					else
						start = i;
				}
			
			for(i=start;i<end+1;i++)
				{
					bh = (BlockHead)m_bheads[i];
					cp = key.CompareTo(bh.key);
					// cp < 1 means key sorts at or before this head's key, so this is the first
					// block that can hold it.
					if(cp < 1)
						return i;
				}

			return -1;
		}
		/// <summary>
		/// Picks the block range to visit for a pattern: a plain key uses its single block, a
		/// pattern starting with a wildcard uses all blocks, and a pattern like "ab*" uses blocks
		/// from the first one reaching "ab" onward. Returns null when the starting block is -1.
		/// </summary>
		public BlockDoc GetBlockDoc(string dat)
		{
			int start = -1;
			int end = -1;
			int wpos = dat.IndexOfAny("*?".ToCharArray());
			int i;

			if(wpos == -1)
				{
					start = GetFBlock(dat);
					end = start + 1;
				}
			else if(wpos == 0)
				{
					start = 0;
					end = m_bheads.Count;
					// Only the exact pattern "*" becomes -2, which callers treat as take
					// everything; "*x" keeps wpos 0 and is matched record by record.
					if(dat == "*")
						wpos = -2;
				}
			else
				{
					string stext = dat.Substring(0,wpos);
					start = GetFBlock(stext);
					end = start + 1;
					// Extends end over following blocks while their key cut to the prefix length
					// is not above the prefix, and includes the first block that is above it,
					// since head keys are upper bounds. Example: prefix "ab", heads
					// "aa","abc","abz","ac","b": start 1, "abz" keeps going, "ac" stops with end
					// 4, so blocks 1 to 3.
					for(i=start+1;i<m_bheads.Count;i++)
						{
							BlockHead bh = (BlockHead)m_bheads[i];
							string s = bh.key;
							if(s.Length > stext.Length)
								s = s.Substring(0,stext.Length);

							int cp = stext.CompareTo(s);

							if(cp < 0)
								{
									end = i+1;
									i = m_bheads.Count;
								}
							else
								end = i+1;
						}
				}
			BlockDoc rbd = null;

			// start is -1 when the key or prefix is above every head, which yields null; end is
			// then never used.
			if(start > -1 && end > -1)
				{
					rbd = new BlockDoc();
					rbd.cno = start;
					rbd.eno = end;
					rbd.wpos = wpos;
				}

			return rbd;
		}

		/// <summary>
		/// With blockall every position in the head's m_bposs is marked in kmap without opening the
		/// block file; otherwise the block is read, KensakuMPosArray supplies the matching position
		/// lists for dat, each is marked, and ht is replaced so the block is unloaded again.
		/// </summary>
		public void ReadKeyIndexBlock(StringUtil su,ByteFunc bf,Encoding enc,MemoryStream kmap,
		BlockHead kib,string dat,int kcnt,bool blockall)
		{
			//データブロックを全て読むか？
			if(blockall)
				{
					kib.ht.m_mpa.SetMapByMPos(bf,kmap,kib.m_bposs);
				}
			else
				{
					kib.ReadBlock(su,m_dn,"ki" + m_skey,enc,"");
					ArrayList aa = kib.ht.KensakuMPosArray(dat);
					if(aa != null)
						{
							for(int i=0;i<aa.Count;i++)
								kib.ht.m_mpa.SetMapByMPos(bf,kmap,(ArrayList)aa[i]);
						}

					kib.ht = new HTable();
				}
		}
		/// <summary>
		/// Fills kmap with the positions of all keys matching dat. Blocks strictly inside the range
		/// are marked whole, as is every block for "*"; only the first and last blocks are read and
		/// filtered. Example: cno 2, eno 6 marks blocks 3 and 4 whole and filters 2 and 5. The
		/// result is left in kmap; the return value is null.
		/// </summary>
		public byte[] GetKeyMap(JCodeRtObject remote,MemoryStream kmap,int kcnt,string dat)
		{
			StringUtil su = new StringUtil();
			ByteFunc bf = new ByteFunc();
			Encoding enc = Encoding.GetEncoding("SHIFT-JIS");

			BlockDoc kd = GetBlockDoc(dat);
			if(kd != null)
			{
				for(int bno = kd.cno;bno < kd.eno;bno++)
					{
						BlockHead kib = (BlockHead)m_bheads[bno];
		
						if(kib == null) continue;

						bool blockall = false;

						if(dat == "*")
							blockall = true;
						else if(kd.cno < bno && bno < kd.eno - 1)
							blockall = true;
						

						ReadKeyIndexBlock(su,bf,enc,kmap,kib,dat,kcnt,blockall);
					}
			}

			// The bitmap is delivered through kmap, so callers read kmap rather than this return
			// value.
			return null;
		}

		/// <summary>
		/// Linear search by cno: a row joins the existing group for its block or starts a new
		/// group, so group order follows each block's first appearance.
		/// </summary>
		public void AddTreeArray(ArrayList tar,int cno,string[] dat)
		{
			TreeDataBy tdb = null;
			int i;
			
			for(i=0;i<tar.Count;i++)
				{
					tdb = (TreeDataBy)tar[i];
					if(tdb.cno == cno)
						{
							tdb.ar.Add(dat);
							return;
						}
				}
			tdb = new TreeDataBy();
			tdb.cno = cno;
			tdb.ar.Add(dat);
			tar.Add(tdb);
		}
		/// <summary>
		/// Uses the records already in kib.m_rec when present; otherwise it reads them from the
		/// block file, and the result is not stored back into kib.
		/// </summary>
		public MyArray GetKeyRec(JCodeRtObject remote,KeyIndexBlock kib)
		{
			MyArray mrec = kib.m_rec;

			if(mrec == null)
				mrec = ReadBlock(remote,kib.m_bno);

			return mrec;
		}
		/// <summary>
		/// Exact-match lookup of dat in a sorted record list: halving until fewer than 20 records
		/// remain, then a linear scan of the window, returning null when no record equals the key
		/// bytes.
		/// </summary>
		public KeyIndexRec GetKeyIndexRec(MyArray mrec,string dat)
		{
			byte[] datdat = GetBytes(dat);

			KeyIndexRec kir;
			int start = 0;
			int end = mrec.Count - 1;
			int rcnt = 0;

			int i,cp;
			while(rcnt == 0)
				{
					if(end - start < 20)
						{
							rcnt = 1;
							continue;
						}
					i = (start + end) / 2;

					kir = (KeyIndexRec)mrec.Get(i);
					cp = Compare(datdat,kir.m_dat);

					if(cp == 0)
						return kir;
					if(cp < 0)
						end = i;
					else
						start = i;
				}
			
			for(i=start;i<end+1;i++)
				{
					kir = (KeyIndexRec)mrec.Get(i);
					cp = Compare(datdat,kir.m_dat);
					if(cp == 0)
						return kir;
					if(cp < -1)
						return null;
				}
			return null;
		}

		/// <summary>
		/// Builds the XML for every position in the runs, one node per line: a run with m_epos -1
		/// yields its single position, otherwise each position from m_bpos to m_epos inclusive.
		/// Example: run 5-7 yields three lines.
		/// </summary>
		public string GetXmlDataByMposArray(ByteFunc bf,ArrayList poss,GXdb gdb)
		{
			WsString ws = new WsString();
			int i;

			for(i=0;i<poss.Count;i++)
				{
					int bmp,xpos;
					string s;
					MemInfo mi;

					KeyIndexPos kip = (KeyIndexPos)poss[i];
					if(kip.m_epos == -1)
						{
							mi = (MemInfo)gdb.GetDataToArray(0,kip.m_bpos);
							xpos = -1;
							s = gdb.GetOuterXml(mi,kip.m_bpos,ref xpos);
							ws.Write(gdb.GetRXmlNode(s,gdb.m_baseNode.InnerXml) +"\r\n");
							continue;
						}

					for(bmp = kip.m_bpos;bmp < kip.m_epos + 1;bmp++)
						{
							mi = (MemInfo)gdb.GetDataToArray(0,bmp);
							xpos = -1;
							s = gdb.GetOuterXml(mi,bmp,ref xpos);
							ws.Write(gdb.GetRXmlNode(s,gdb.m_baseNode.InnerXml) +"\r\n");
						}
				}
			
			string xstr = ws.GetString();

			return xstr;
		}


		//指定の文字列から、それを含む文字列をキーに持つレコードを取得し、対応する
		//取引データを配列(指定項目以降にセットする)に取得する
		public void GetTreeDatasByDatas(JCodeRtObject remote,string[][] dat,Hashtable ht,GXdb gdb,int cid)
		{
			// Each row of dat carries its key in column 0 and receives its XML text in column cid;
			// rows whose key is not found keep their previous value in that column.
			if(dat != null)
			{
				ByteFunc bf = new ByteFunc();
				ArrayList tarar = new ArrayList();

				int i;
				for(i=0;i<dat.Length;i++)
				{
					// Rows whose key is above every head get no BlockDoc and are dropped from the
					// grouping.
					BlockDoc kd = GetBlockDoc(dat[i][0]);
					if(kd != null)
						AddTreeArray(tarar,kd.cno,dat[i]);
				}
				for(i=0;i<tarar.Count;i++)
				{
					TreeDataBy tdb = (TreeDataBy)tarar[i];
					if(tdb.cno > -1)
					{
						// The cno computed from m_bheads is used as an index into m_block, so the
						// two lists are expected to be numbered the same way.
						KeyIndexBlock kib = (KeyIndexBlock)m_block.Get(tdb.cno);
						MyArray mrec = GetKeyRec(remote,kib);

						int j;
						for(j=0;j<tdb.ar.Count;j++)
						{
							string[] dats = (string[])tdb.ar[j];
							KeyIndexRec kir = GetKeyIndexRec(mrec,dats[0]);
							if(kir != null)
							{
								dats[cid] = GetXmlDataByMposArray(bf,kir.m_poss,gdb);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Collects matching keys of one block as two-element arrays whose second slot stays null.
		/// wpos -2 returns every key; -1 returns only the exact match and stops at the first
		/// greater record; 0 or more matches with Regcmp.miRegcmp and stops once it returns a
		/// positive value. Empty key strings are never added.
		/// </summary>
		public ArrayList GetKeyListRec(JCodeRtObject remote,KeyIndexBlock kib,string dat,byte[] datdat,int wpos,int withmpos,int fflg)
		{
			//kib.m_recがnullならそれをRemoteから取得する。
			Regcmp rc = null;
			ByteFunc bf = new ByteFunc();
			ArrayList rar = new ArrayList();

			if(wpos > -1)
				rc = new Regcmp();
		
			MyArray mrec = kib.m_rec;
			if(mrec == null)
				mrec = ReadBlock(remote,kib.m_bno);
			if(mrec != null)
				{
					int start = 0;
					int end = mrec.Count - 1;
					KeyIndexRec kir = null;
					int cp = -1;
					// A leading wildcard (wpos 0) has no prefix to seek by, so only plain keys or
					// trailing wildcards with fflg 1 start from GetFRecord's position; start -1
					// means every record sorts below the key and the result stays empty.
					if(wpos == -1 || wpos > 0)
						{
							if(fflg == 1)
								start = GetFRecord(mrec,datdat,ref cp);
						}
					if(start > -1)
						{
							for(int i=start;i<end+1;i++)
								{
									kir = (KeyIndexRec)mrec.Get(i);
									if(wpos == -2)
										{
											string[] sa = new string[2];
											sa[0] = GetString(kir.m_dat);
											if(sa[0] != "")	rar.Add(sa);
											continue;
										}

									if(wpos == -1)
										{
											cp = Compare(datdat,kir.m_dat);
											if(cp < 0)
												return rar;
											// -0 equals 0, so this is the exact-match case, after
											// which no later record can match.
											if(cp == -0)
												{
													string[] sa = new string[2];
													sa[0] = GetString(kir.m_dat);
													if(sa[0] != "")	rar.Add(sa);
													return rar;
												}
										}
									if(wpos > -1)
										{
											string s = GetString(kir.m_dat);
											int rci = rc.miRegcmp(dat,s);
											if(rci == 0)
												{
													string[] sa = new string[2];
													sa[0] = GetString(kir.m_dat);
													if(sa[0] != "")	rar.Add(sa);
												}
											if(rci > 0)
												return rar;
										}
								}
						}
				}
			return rar;
		}
		/// <summary>
		/// Loads the block only when its table is empty and leaves it loaded afterwards, so
		/// repeated calls on the same head reuse the entries; KensakuKeyData decides which keys
		/// match dat.
		/// </summary>
		public ArrayList GetKeyListRec(BlockHead kib,string dat,int wpos,int withmpos)
		{
			ByteFunc bf = new ByteFunc();
			Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
			StringUtil su = new StringUtil();
			ArrayList rar = new ArrayList();

			if(kib.ht.hsidx.Count == 0)
				kib.ReadBlock(su,m_dn,"ki" + m_skey,enc,"");

			if(kib.ht.hsidx.Count > 0)
				{
					ArrayList aa = kib.ht.KensakuKeyData(dat);
					if(aa != null)
						rar = aa;
				}
			
			return rar;
		}
		/// <summary>
		/// Tells whether any position in mpos has its bit set in map; a null map means no filter
		/// and always returns true. Each entry may be a KeyIndexPos or an int[] {begin, end} with
		/// end -1 for a single position. Example: {10,12} tests bits 10, 11 and 12.
		/// </summary>
		public bool IsMap(byte[] map,ArrayList mpos)
		{
			if(map != null)
				{
					ByteFunc bf = new ByteFunc();
					for(int i=0;i<mpos.Count;i++)
						{
							//KeyIndexRecの位置はKeyIndexPosで持つ
							int[] ma = mpos[i] is KeyIndexPos ? new int[] {((KeyIndexPos)mpos[i]).m_bpos,((KeyIndexPos)mpos[i]).m_epos} : (int[])mpos[i];
							if(ma[1] == -1)
								{
									if(bf.bm_qus(map,ma[0]) == 1)
										return true;
								}
							else
								{
									for(int j = ma[0];j<ma[1] + 1;j++)
										{
											if(bf.bm_qus(map,j) == 1)
												return true;
										}
								}
						}

					return false;
				}
			return true;
		}
		/// <summary>
		/// Adds every record key whose positions pass IsMap into kht, cut to datalen characters
		/// when datalen is positive. Example: datalen 3 and key "ABCDE" add "ABC", so different
		/// keys sharing a prefix add the same string.
		/// </summary>
		public void GetKeyAllListRec(JCodeRtObject remote,HTable kht,KeyIndexBlock kib,int datalen,byte[] map)
		{
			//kib.m_recがnullならそれをRemoteから取得する。
			MyArray mrec = kib.m_rec;
			if(mrec == null)
				mrec = ReadBlock(remote,kib.m_bno);
			if(mrec != null)
				{
					for(int i=0;i<mrec.Count;i++)
						{
							KeyIndexRec kir = (KeyIndexRec)mrec.Get(i);
							if(IsMap(map,kir.m_poss))
								{
									string s = GetString(kir.m_dat);
									if(datalen > 0 && s.Length > datalen)
										s = s.Substring(0,datalen);
									kht.HTableAdd(s,s);
								}
						}
				}
		}
		/// <summary>
		/// BlockHead form of the same scan; the block is read only when not loaded and is left
		/// loaded afterwards.
		/// </summary>
		public void GetKeyAllListRec(JCodeRtObject remote,HTable kht,BlockHead kib,int datalen,byte[] map)
		{
			StringUtil su = new StringUtil();
			Encoding enc = Encoding.GetEncoding("SHIFT-JIS");

			if(kib.ht.hsidx.Count == 0)
				kib.ReadBlock(su,m_dn,"ki" + m_skey,enc,"");

			for(int i=0;i<kib.ht.hsidx.Count;i++)
				{
					HTable.HTableObj hto = (HTable.HTableObj)kib.ht.hsidx[i];
					if(IsMap(map,hto.objs))
						{
							string s = hto.key;
							if(datalen > 0 && s.Length > datalen)
								s = s.Substring(0,datalen);
							kht.HTableAdd(s,s);
						}
				}
		}
		/// <summary>
		/// Flattens the per-block result lists into one array in block order; a total of zero gives
		/// null rather than an empty array.
		/// </summary>
		public string[][] MakeKeyListByArray(ArrayList[] tar)
		{
			string[][] rdats = null;

			int i,j;
			int cnt = 0;
			for(i=0;i<tar.Length;i++)
				{
					ArrayList ar = tar[i];
					cnt += ar.Count;
				}

			if(cnt > 0)
				{
					rdats = new string[cnt][];
					int cnt2 = 0;
					for(i=0;i<tar.Length;i++)
					{
						ArrayList ar = tar[i];
						for(j=0;j<ar.Count;j++)
							{
								rdats[cnt2] = (string[])ar[j];
								cnt2++;
							}
					}
				}

			return rdats;
		}
		//取得するキーを＊をつかって合成し、検索文字列をセットする
		//その文字列を 含む もので検索し、要素をArrayListにセットしたものを
		//配列にコピーして最終的に返す。
		public string[][] GetKeyList(JCodeRtObject remote,string dat,int withmpos,int getcount)
		{
			// One result list per block in the GetBlockDoc range, flattened by MakeKeyListByArray;
			// null comes back when no block is in range or no key matched.
			string[][] rdats = null;

			BlockDoc kd = GetBlockDoc(dat);
			if(kd != null)
			{
				ArrayList[] tar = new ArrayList[kd.eno - kd.cno];

				int i;
				int bcnt = 0;
				for(i=kd.cno;i<kd.eno;i++)
					{
						BlockHead kib = (BlockHead)m_bheads[i];
		
						tar[bcnt] = GetKeyListRec(kib,dat,kd.wpos,withmpos);

						bcnt++;
					}
				rdats = MakeKeyListByArray(tar);
			}

			return rdats;
		}
		//該当のパラメータのキー部分全てを配列に取得し返す。
		public string[] GetKeyAllData(JCodeRtObject remote,int datalen,byte[] map)
		{
			// Reads every block of the BlockHead index in order, gathering filtered keys in kht,
			// and leaves every block loaded; kht's hsidx entries are then read as HTableDat for
			// their keys. No keys gives null.
			string[] rdat = null;
			HTable kht = new HTable();
			for(int i=0;i<m_bheads.Count;i++)
				{
					BlockHead kib = (BlockHead)m_bheads[i];
				
					GetKeyAllListRec(remote,kht,kib,datalen,map);
				}

			if(kht.hsidx.Count > 0)
				{
					rdat = new string[kht.hsidx.Count];

					for(int i=0;i<kht.hsidx.Count;i++)
						{
							HTable.HTableDat htd = (HTable.HTableDat)kht.hsidx[i];
							rdat[i] = htd.key;
						}
				}

			return rdat;
		}
		/// <summary>
		/// One bit per position: kcnt/8 + 1 bytes, so kcnt 20 gives 3 bytes covering positions 0 to
		/// 23. Runs are expanded position by position.
		/// </summary>
		public byte[] GetMposMap(ByteFunc bf,ArrayList poss,int kcnt)
		{
			byte[] map = new byte[kcnt/8 + 1];
		
			for(int j=0;j<poss.Count;j++)
				{
					KeyIndexPos kip = (KeyIndexPos)poss[j];
					if(kip.m_epos == -1)
						{
							bf.bm_set(map,kip.m_bpos);
							continue;
						}
					for(int k = kip.m_bpos;k<kip.m_epos + 1;k++)
						bf.bm_set(map,k);
				}

			return map;
		}
		/// <summary>
		/// One entry per record: a two-element array of the key bytes and the position bitmap from
		/// GetMposMap.
		/// </summary>
		public ArrayList GetKeyDataMap(JCodeRtObject remote,ByteFunc bf,KeyIndexBlock kib,int kcnt)
		{
			ArrayList rar = new ArrayList();

			MyArray mrec = kib.m_rec;
			if(mrec == null)
				mrec = ReadBlock(remote,kib.m_bno);
			if(mrec != null)
				{
					for(int i=0;i<mrec.Count;i++)
						{

							KeyIndexRec kir = (KeyIndexRec)mrec.Get(i);
							byte[][] bb = new byte[2][];
							bb[0] = kir.m_dat;
							bb[1] = GetMposMap(bf,kir.m_poss,kcnt);
							rar.Add(bb);
						}
				}
			return rar;
		}

		public byte[][] GetMapByOwnData(JCodeRtObject remote,string[] dats,int len,int kcnt,Hashtable ht)
		{
			ByteFunc bf = new ByteFunc();
			byte[][] rb = null;

			// Only a null dats produces output; the result alternates key bytes and bitmap, rb[2k]
			// and rb[2k+1] for the k-th record across all blocks in order. A non-null dats returns
			// null.
			if(dats == null)
				{
					ArrayList[] tars = new ArrayList[m_block.Count];
					for(int i=0;i<m_block.Count;i++)
						{
							KeyIndexBlock kib = (KeyIndexBlock)m_block.Get(i);
							tars[i] = GetKeyDataMap(remote,bf,kib,kcnt);
						}

					int cnt = 0;
					for(int i=0;i<tars.Length;i++)
						cnt += tars[i].Count;
				
					if(cnt > 0)
						{
							// Two slots per record, so 3 records across all blocks give 6 slots.
							rb = new byte[cnt*2][];
							int cnt2 = 0;
							for(int i=0;i<tars.Length;i++)
							{
								for(int j=0;j<tars[i].Count;j++)
									{
										byte[][] bb = (byte[][])tars[i][j];
										rb[cnt2] = bb[0];
										cnt2++;
										rb[cnt2] = bb[1];
										cnt2++;
									}
							}
						}
				}

			return rb;
		}
		/// <summary>
		/// Length of bf.ms, or 0 when it is null.
		/// </summary>
		public int GetMPosLength(BbFunc bf)
		{
			int res = 0;
			
			if(bf.ms != null)
				res = bf.ms.Length;

			return res;
		}

		//バイト配列から位置参照配列を得る
		public ArrayList ReadBrList(byte[] mbuf,ref int mpos)
		{
			ArrayList res = null;
			int i;
			// A 4-byte buffer holds a single integer, which goes to mpos with a null list; any
			// other length is read as 8-byte pairs (no, to), so 16 bytes give two BmRec entries.
			if(mbuf.Length == 4)
			{
				mpos = ByteFunc.SubInt(mbuf,0);
				return null;
			}
			
			res = new ArrayList();
			for(i=0;i<mbuf.Length;i+=8)
			{
				int no = ByteFunc.SubInt(mbuf,i);
				int to = ByteFunc.SubInt(mbuf,i+4);
				BmRec bmr = new BmRec(no);
				bmr.m_to = to;
				res.Add(bmr);
			}

			return res;
		}
		//位置参照バイト配列を得る
		public byte[] WriteBrList(ArrayList bar)
		{
			// Inverse of ReadBrList's pair form: 8 bytes per BmRec, no first then to.
			byte[] buf = new byte[bar.Count * 8];
			int i;
			for(i=0;i<bar.Count;i++)
			{
				BmRec bmr = (BmRec)bar[i];
				ByteFunc.SetInt(bmr.m_no,buf,i*8);
				ByteFunc.SetInt(bmr.m_to,buf,i*8 + 4);
			}
			return buf;
		}
		//パラメータなどより、比較用のバイト配列を生成する
		public byte[] GetBytes(string dat)
		{
			byte[] datdat = null;
			if(m_type == 0)
			{
				datdat = m_enc.GetBytes(dat);
			}
			else if(m_type == 1)
			{
				// Text that is not a decimal integer or does not fit an int makes Convert throw,
				// and the catch turns that into null bytes. Example: "42" becomes 4 bytes written
				// by SetInt.
				try
				{
					int num = Convert.ToInt32(dat);
					datdat = new byte[4];
					ByteFunc.SetInt(num,datdat,0);
				}
				catch
				{
					datdat = null;
				}
			}

			return datdat;
		}
		//バイト配列から表記用文字列を生成する。
		public string GetString(byte[] dat)
		{
			// Every m_type other than 0 is read back as the integer in the first 4 bytes.
			string res = "";
			if(m_type == 0)
			{
				res = m_enc.GetString(dat);
			}
			else
			{
				res = ByteFunc.SubInt(dat,0).ToString();
			}
			return res;
		}

		//比較(Greater-> 1  Equal -> 0 Less -> -1)
		public int Compare(byte[] datdat,byte[] buf)
		{
			// Per the comment above, 1, 0 or -1; with an m_type other than 0 or 1 every pair
			// compares equal.
			int res = 0;
			if(m_type == 0)
			{
				res = ByteFunc.Compare(datdat,buf);
			}
			else if(m_type == 1)
			{
				res = ByteFunc.CompareInt(datdat,buf);
			}
			return res;
		}
		public int CompareL(byte[] datdat,byte[] buf)
		{
			// Same as Compare except text keys go through ByteFunc.CompareL; integer keys compare
			// identically.
			int res = 0;
			if(m_type == 0)
			{
				res = ByteFunc.CompareL(datdat,buf);
			}
			else if(m_type == 1)
			{
				res = ByteFunc.CompareInt(datdat,buf);
			}
			return res;
		}

		//キー内容を以下のパターンで動的に変える。最終キーの値を最も小さい値として
		//値が追加される場合を無視するかしないか
		//0:キー配列の内容全体を対象とする
		//1:最後のキー以外の配列内容全体を対象とする
		//2:バッファにあって、最終の参照キーのみを対象とする
		//3:配列の先頭キーのみを対象とする
		//12:最終キーで異なる場合は、その次にあるバッファの値も対象とする
		//23:バッファの先頭にあって、配列の先頭と等しいものを探し、なければ、
		//    配列の先頭にあるものをさがす

		public KeyIndexBlock GetKeyIndexBlock(MyArray block,byte[] datdat)
		{
			// Uses flg 1, the insertion mode, so a key above every bound picks the last block and
			// raises its bound.
			return GetKeyIndexBlock(block,datdat,1);
		}

		/// <summary>
		/// flg 1 finds the block to insert into, flg 0 looks a key up. In insertion mode a key at
		/// or above the last block's bound returns that block after setting its bound to the key.
		/// Example: last bound "m", key "p": last block returned with bound "p". In lookup mode a
		/// key above that bound returns null.
		/// </summary>
		public KeyIndexBlock GetKeyIndexBlock(MyArray block,byte[] datdat,int flg)
		{
			int start = 0;
			int end = block.Count -1;
			int quick=0;
			int cnt = 2;
			int i,cp;
			KeyIndexBlock kib = null;

			// GetLast, GetLastAccess and GetTop assume the list is not empty; UpdateKeyDataReal
			// and LocalDeleteKeyData handle the empty case before calling.
			if(m_ffind == 1) // -> 1
			{
				kib = (KeyIndexBlock)block.GetLast();
				cp = Compare(datdat,kib.m_dat);
				if(flg == 1)
				{
					if(cp >= 0)
					{
						kib.m_dat = datdat;
						return kib;
					}
				}
				else if(flg == 0)
				{
					if(cp == 0)
						return kib;
					else if(cp > 0)
						return null;
				}
			}

			if(m_ffind == 2) // -> 2
			{
				kib = (KeyIndexBlock)block.GetLastAccess();
				cp = Compare(datdat,kib.m_dat);
				if(cp == 0)
					return kib;
			}
			
			if(m_ffind == 3) // -> 3
			{
				kib = (KeyIndexBlock)block.GetTop();
				cp = Compare(datdat,kib.m_dat);
				if(cp == 0)
					return kib;
			}
			if(m_ffind == 12) // -> 12
			{
				kib = (KeyIndexBlock)block.GetLast();
				cp = Compare(datdat,kib.m_dat);
				if(flg == 1)
				{
					if(cp >= 0)
					{
						kib.m_dat = datdat;
						return kib;
					}
				}
				else if(flg == 0)
				{
					if(cp == 0)
						return kib;
					else if(cp > 0)
						return null;
				}


				kib = (KeyIndexBlock)block.GetLastAccess();
				cp = Compare(datdat,kib.m_dat);
				if(cp == 0)
					return kib;
			}
			if(m_ffind == 13) // -> 13
			{
				kib = (KeyIndexBlock)block.GetLast();
				cp = Compare(datdat,kib.m_dat);
				if(flg == 1)
				{
					if(cp >= 0)
					{
						kib.m_dat = datdat;
						return kib;
					}
				}
				else if(flg == 0)
				{
					if(cp == 0)
						return kib;
					else if(cp > 0)
						return null;
				}
				kib = (KeyIndexBlock)block.GetTop();
				cp = Compare(datdat,kib.m_dat);
				if(cp == 0)
					return kib;
			}
			if(m_ffind == 23)
			{
				kib = (KeyIndexBlock)block.GetLastAccess();
				cp = Compare(datdat,kib.m_dat);
				if(cp == 0)
					return kib;

				kib = (KeyIndexBlock)block.GetTop();
				cp = Compare(datdat,kib.m_dat);
				if(cp == 0)
					return kib;
			}


			// Probes start + (end - start) / cnt, the midpoint while cnt is 2, narrowing until
			// fewer than 20 blocks remain.
			while(quick == 0)
				{
					if(end - start < 20)
						{
							quick = 1;
							continue;
						}
					i = (end - start) / cnt + start;
					kib = (KeyIndexBlock)block.Get(i);
					
					cp = Compare(datdat,kib.m_dat);

					if(cp == 0)
						return kib;
					if(cp < 0)
					{
						end = i;
						cnt = 2;
					}
					else
					{
						start = i;
						if(cnt > 2)
							{
								if(end - start > 100000)
									cnt = 5000;
								else if(end - start > 10000)
									cnt = 500;
								else
									cnt = 20;
							}
					}
				}
			// Bounds are each block's last key, so the first block whose bound is at or above the
			// key is where it belongs.
			for(i=start;i<end+1;i++)
				{
					kib = (KeyIndexBlock)block.Get(i);
					cp = Compare(datdat,kib.m_dat);
					if(cp < 0)
						return kib;
					else if(cp == 0)
						return kib;
				}

			// The key is above every bound: insertion extends the last block to cover it, lookup
			// reports null.
			if(flg == 1)
			{
				kib = (KeyIndexBlock)block.GetLast();
				kib.m_dat = datdat;
			}
			else if(flg == 0)
				kib = null;
			return kib;
		}
		//ブロックファイルから、指定したブロックのデータを取得し応答する
		public MyArray ReadBlock(JCodeRtObject remote,int bno)
		{
			// Loads the records of block bno from disk, preferring the set-aside dat-bno.dat$$$
			// copy when present, since during a rewrite the live name may already have been moved.
			// Text lines are key, tab, comma-separated base-62 runs "a" or "a-b"; binary records
			// mirror GetBmRecByte.
			StringUtil su = new StringUtil();
			MyArray mrec = new MyArray();

			string fname = m_dn + "\\ki" + m_skey + "\\dat-" + bno.ToString() + ".dat";
			string fnames = m_dn + "\\ki" + m_skey + "\\dat-" + bno.ToString() + ".dat$$$";

			//比較値のバイト値、位置参照バイト値、次のレコードの位置
			//比較値部分を可変長にする必要あり

			if(m_binary == 0)
				{
					StreamReader sr = null;
					if(File.Exists(fnames))
						fname = fnames;
					sr = new StreamReader(fname,m_enc);
                    
					string line = "";
					line = sr.ReadLine();

					while(line != null)
						{
							// Each line needs a tab and position text; sa[1] is split on commas
							// and each piece on '-'.
							string[] sa = line.Split('\t');
							KeyIndexRec kir = new KeyIndexRec();
							kir.m_dat = GetBytes(sa[0]);
							foreach(string s in sa[1].Split(','))
								{
									string[] ss = s.Split('-');
									if(ss.Length ==1)
										kir.m_poss.Add(new KeyIndexPos(su.ToNumInteger62(ss[0])));
									else
										kir.m_poss.Add(new KeyIndexPos(su.ToNumInteger62(ss[0]),su.ToNumInteger62(ss[1])));
								}
							mrec.Add(kir);

							line = sr.ReadLine();
						}							
					sr.Close();
				}
			else
			{
				FileStream fs=null;
				if(File.Exists(fnames))
					fname = fnames;

				fs = new FileStream(fname,FileMode.Open,FileAccess.Read);
				if(fs != null)
					{
						// Binary layout: an 8-byte record length, then a 2-byte key length, the
						// key bytes, and per run a 4-byte begin, a 1-byte flag, and a 4-byte end
						// only when the flag is 1. Example: 3-byte key with one single and one
						// range: 2 + 3 + 5 + 9 = 19 bytes after the length.
						byte[] wkb = new byte[8];
						long reclen = 0;
						long rrlen = 0;
						while(rrlen < fs.Length)
							{
								fs.Read(wkb,0,8);
								rrlen += 8;
								reclen = ByteFunc.SubLong(wkb,0);

								byte[] wb = new byte[reclen];

								fs.Read(wb,0,(int)reclen);
								rrlen += reclen;

								KeyIndexRec kir = new KeyIndexRec();
								int dlen = ByteFunc.SubShort(wb,0);
								kir.m_dat = ByteFunc.SubByte(wb,2,dlen);

								int cnt = 2 + dlen;
								while(cnt < wb.Length)
								{
									int fpos = ByteFunc.SubInt(wb,cnt);
									cnt += 4;
									int epos = ByteFunc.SubByte(wb,cnt);
									cnt += 1;
									// Flag 1 marks a range with an end value; any other flag is a
									// single position.
									if(epos == 1)
										{
											int lpos = ByteFunc.SubInt(wb,cnt);
											cnt += 4;
											kir.m_poss.Add(new KeyIndexPos(fpos,lpos));
										}
									else
										kir.m_poss.Add(new KeyIndexPos(fpos));
								}
								mrec.Add(kir);
							}

						fs.Close();
					}
			}
				
			return mrec;
		}
		public int SubIntMs(MemoryStream ms,int pos)
		{
			// Reads 4 bytes at the absolute offset pos and moves the stream there first.
			byte[] wkb = new byte[4];
			ms.Seek(pos,SeekOrigin.Begin);
			ms.Read(wkb,0,4);
			int next = ByteFunc.SubInt(wkb,0);
			return next;
		}
		public byte[] SubByteMs(MemoryStream ms,int pos,int len)
		{
			byte[] rb = new byte[len];
			ms.Seek(pos,SeekOrigin.Begin);
			ms.Read(rb,0,len);
			return rb;
		}
		/// <summary>
		/// Returns the index of the first record at or above datdat, or -1 when all are below. ino
		/// gets that index on a binary-search hit, but on the linear path it receives the
		/// comparison result (0 for equal, negative for below) instead.
		/// </summary>
		public int GetFRecord(MyArray mrec,byte[] datdat,ref int ino)
		{
			KeyIndexRec kir;
			int start = 0;
			int end = mrec.Count - 1;
			int rcnt = 0;
			ino = -1;

			int i,cp;
			while(rcnt == 0)
				{
					if(end - start < 20)
						{
							rcnt = 1;
							continue;
						}
					i = (start + end) / 2;

					kir = (KeyIndexRec)mrec.Get(i);
					cp = Compare(datdat,kir.m_dat);

					if(cp == 0)
					{
						ino = i;
						return i;
					}
					if(cp < 0)
						end = i;
					else
						start = i;
				}
			
			for(i=start;i<end+1;i++)
				{
					kir = (KeyIndexRec)mrec.Get(i);
					cp = Compare(datdat,kir.m_dat);
					if(cp < 1)
					{
						ino = cp;
						return i;
					}
				}
			return -1;

		}

		/// <summary>
		/// Sets the bit of every position in each run, both ends included.
		/// </summary>
		public void SetMapByMPos(ByteFunc bf,MemoryStream kmap,ArrayList poss)
		{
			for(int i = 0;i<poss.Count;i++)
				{
					KeyIndexPos kip = (KeyIndexPos)poss[i];
					if(kip.m_epos == -1)
						bf.bm_set(kmap,kip.m_bpos);
					else
					{
						for(int j = kip.m_bpos;j <= kip.m_epos;j++)
						{
							bf.bm_set(kmap,j);
						}
					}
				}
		}

		/// <summary>
		/// Marks matching records' positions in kmap with the same wpos rules as GetKeyListRec:
		/// wdatdat seeks the starting record and datdat is compared for exact matches. Wildcard
		/// patterns are tested on every record from the start to the end of the block.
		/// </summary>
		public void ReadKeyIndexRec(JCodeRtObject remote,MemoryStream kmap,KeyIndexBlock kib,
		string dat,byte[] datdat,int wpos,byte[] wdatdat,int kcnt,int fflg)
		{
			//kib.m_recがnullならそれをRemoteから取得する。
			Regcmp rc = null;
			ByteFunc bf = new ByteFunc();
			MyArray mrec = kib.m_rec;

			if(wpos > -1)
				rc = new Regcmp();

			if(mrec == null)
				mrec = ReadBlock(remote,kib.m_bno);
			if(mrec != null)
				{
					int start = 0;
					int end = mrec.Count - 1;
					KeyIndexRec kir = null;
					int cp = -1;
					// A leading wildcard (wpos 0) cannot seek, so the scan starts at record 0 in
					// that case.
					if(wpos == -1 || wpos > 0)
						{
							if(fflg == 1)
								start = GetFRecord(mrec,wdatdat,ref cp);
						}
					if(start > -1)
						{
							for(int i=start;i<end+1;i++)
								{
									kir = (KeyIndexRec)mrec.Get(i);
									if(wpos == -2)
										{
											//全データを取得する
											SetMapByMPos(bf,kmap,kir.m_poss);
											continue;
										}
									if(wpos == -1)
										{
											cp = Compare(datdat,kir.m_dat);
											if(cp < 0)
												return;
											if(cp == 0)
											{
												SetMapByMPos(bf,kmap,kir.m_poss);
												return;
											}
										}
									if(wpos > -1)
										{
											string dat2 = GetString(kir.m_dat);
											int rci = rc.miRegcmp(dat,dat2);
											if(rci == 0)
												SetMapByMPos(bf,kmap,kir.m_poss);
										}
								}
						}
				}
		}

		/// <summary>
		/// Finds datdat in the block, loading and keeping kib.m_rec when absent. It returns the
		/// record, or null with ino set to where the key should be inserted, or -1 when it belongs
		/// at the end. Example: records "b","d","f": key "c" gives null, ino 1; key "g" gives null,
		/// ino -1.
		/// </summary>
		public KeyIndexRec GetKeyIndexRec(JCodeRtObject remote,KeyIndexBlock kib,
		byte[] datdat,ref int ino,int addflg)
		{
			if(kib.m_rec == null)
				kib.m_rec = ReadBlock(remote,kib.m_bno);

			int start = 0;
			int end = kib.m_rec.Count -1;
			int quick=0;
			int cnt = 2;
			int i,cp;

			KeyIndexRec kir = null;

			//addflg = 1だと、そのキーが追加できるかを確認するとき
			//なので、最も大きな値の場合は、それに該当する時、
			//それ以上のキーを登録するので、比較する前にかえちゃうのは
			//いけないので、分ける。0はキーを参照するとき
			if(addflg == 0)
				{
					if(m_ffind == 1) // *- -> 1
						{
							kir = (KeyIndexRec)kib.m_rec.GetLast();
							cp = Compare(datdat,kir.m_dat);
							// A key above the last record returns null with ino left at the
							// caller's -1, so the caller appends it.
							if(cp > 0)
								return null;
							if(cp == 0)
								{
									ino = kib.m_rec.GetLastAccessNo();
									return kir;
								}
						}
					if(m_ffind == 2) // -> 2
						{
							kir = (KeyIndexRec)kib.m_rec.GetLastAccess();
							if(kir != null)
								{
									cp = Compare(datdat,kir.m_dat);
									if(cp == 0)
									{
										ino = kib.m_rec.GetLastAccessNo();
										return kir;
									}
								}
						}
					
					if(m_ffind == 3) // -> 3
						{
							kir = (KeyIndexRec)kib.m_rec.GetTop();
							cp = Compare(datdat,kir.m_dat);
							if(cp < 0)
								{
									// A key below the first record returns null with ino 0, so the
									// caller inserts it at the front.
									ino = 0;
									return null;
								}
							if(cp == 0)
								{
									ino = kib.m_rec.GetLastAccessNo();
									return kir;
								}
						}
					if(m_ffind == 12) // -> 12
						{
							kir = (KeyIndexRec)kib.m_rec.GetLast();
							cp = Compare(datdat,kir.m_dat);
							if(cp > 0)
								return null;
							if(cp == 0)
								{
									ino = kib.m_rec.GetLastAccessNo();
									return kir;
								}

							kir = (KeyIndexRec)kib.m_rec.GetLastAccess();
							if(kir != null)
								{
									cp = Compare(datdat,kir.m_dat);
									if(cp == 0)
										{
											ino = kib.m_rec.GetLastAccessNo();
											return kir;
										}
								}
						}
					if(m_ffind == 13) // -> 13
						{
							kir = (KeyIndexRec)kib.m_rec.GetLast();
							cp = Compare(datdat,kir.m_dat);
							if(cp > 0)
								return null;
							if(cp == 0)
								{
									ino = kib.m_rec.GetLastAccessNo();
									return kir;
								}
							kir = (KeyIndexRec)kib.m_rec.GetTop();
							cp = Compare(datdat,kir.m_dat);
							if(cp < 0)
								{
									ino = 0;
									return null;
								}
							if(cp == 0)
								{
									ino = kib.m_rec.GetLastAccessNo();
									return kir;
								}
						}
					if(m_ffind == 23)
						{
							cp = -1;
							kir = (KeyIndexRec)kib.m_rec.GetLastAccess();
							if(kir != null)
								{
									cp = Compare(datdat,kir.m_dat);
									if(cp == 0)
										{
											ino = kib.m_rec.GetLastAccessNo();
											return kir;
										}
								}

							kir = (KeyIndexRec)kib.m_rec.GetTop();
							cp = Compare(datdat,kir.m_dat);
							if(cp < 0)
								{
									ino = 0;
									return null;
								}
							if(cp == 0)
								{
									ino = kib.m_rec.GetLastAccessNo();
									return kir;
								}
						}

				}
			// Cleared so a miss during the search reports -1, append at end, unless the scan finds
			// a greater record.
			ino = -1;
			while(quick == 0)
				{
					if(end - start < 20)
						{
							quick = 1;
							continue;
						}
					i = (end - start) / cnt + start;
					kir = (KeyIndexRec)kib.m_rec.Get(i);
					
					cp = Compare(datdat,kir.m_dat);

					if(cp == 0)
					{
						ino = i;
						return kir;
					}
					if(cp < 0)
					{
						end = i;
						cnt = 2;
					}
					else
					{
						start = i;
						if(cnt > 2)
						{
							if(end - start > 100000)
								cnt = 5000;
							else if(end - start > 10000)
								cnt = 500;
							else
								cnt = 20;
						}
					}
				}
			for(i=start;i<end+1;i++)
				{
					kir = (KeyIndexRec)kib.m_rec.Get(i);
					cp = Compare(datdat,kir.m_dat);
	
					// The first record above the key is the insertion point, so its index goes to
					// ino together with a null result.
					if(cp < 0){
						ino = i;
						return null;
					}
					if(cp == 0){
						ino = i;
						return kir;
					}
				}
			
			return null;
		}
		/// <summary>
		/// Lookup mode (addflg 0), so the m_ffind shortcuts are tried before the search.
		/// </summary>
		public KeyIndexRec GetKeyIndexRec(JCodeRtObject remote,KeyIndexBlock kib,
		byte[] datdat,ref int ino)
		{
			KeyIndexRec kir = GetKeyIndexRec(remote,kib,datdat,ref ino,0);
			return kir;
		}
		//pにあるKIPに位置を追加
		public int AddTail(KeyIndexPos kip,int pos)
		{
			// Returns 0 when pos is absorbed by the run (it extends the end by one or is already
			// inside), 1 when pos lies beyond end + 1 so a new run belongs after this one, and -1
			// when pos is before the run. Example: run 5-7: pos 8 gives 5-8 and 0, pos 10 gives 1,
			// pos 6 gives 0, pos 3 gives -1.
			if(kip.m_epos == -1)
				{
					if(kip.m_bpos + 1 == pos)
						{
							kip.m_epos = pos;
							return 0;
						}
					else if(kip.m_bpos + 1 < pos)
						return 1;
					else if(kip.m_bpos == pos)
						return 0;
				}
			else
				{
					if(kip.m_epos + 1 == pos)
						{
							kip.m_epos = pos;
							return 0;
						}
					else if(kip.m_epos + 1 < pos)
						return 1;
					else if(kip.m_bpos <= pos && pos <= kip.m_epos)
						return 0;
				}
			return -1;
		}
		//mkipと次のPOSを結合
		public bool MargePos(KeyIndexPos kip,KeyIndexPos mkip)
		{
			// Joins mkip onto kip when kip ends right before mkip begins. Example: 3-5 and 6-9
			// make kip 3-9 and return true; the caller then removes mkip.
			if(mkip == null) return false;
			if(kip.m_epos + 1 == mkip.m_bpos)
				{
					if(mkip.m_epos == -1)
						kip.m_epos = mkip.m_bpos;
					else
						kip.m_epos = mkip.m_epos;

					return true;
				}
			return false;
		}
		/// <summary>
		/// Prepends pos to mkip when pos is right before its begin. Example: pos 4 and single 5
		/// make 4-5; pos 4 and 5-9 make 4-9.
		/// </summary>
		public bool AddHead(int pos,KeyIndexPos mkip)
		{
			if(mkip != null)
			{
				if(mkip.m_epos == -1)
				{
					if(mkip.m_bpos == pos + 1)
					{
						mkip.m_epos = mkip.m_bpos;
						mkip.m_bpos = pos;
						return true;
					}
				}
				else
				{
					if(mkip.m_bpos == pos + 1)
					{
						mkip.m_bpos = pos;
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Adds one position while keeping poss sorted and runs merged, scanning from the last run
		/// back. Example: [1-3, 6] plus 5 gives [1-3, 5-6]; then plus 4 extends 1-3 to 1-4 and
		/// merges it with 5-6 into [1-6].
		/// </summary>
		public void AddPosArray(ArrayList poss,int mpos)
		{
			int i;
			KeyIndexPos bkip = null;
			//後ろ順に確認した方が、ヒットの可能性が高い
			//逆順に確認
			for(i=poss.Count-1;i>-1;i--)
				{
					KeyIndexPos kip = (KeyIndexPos)poss[i];
					// bkip is the run checked just before, the one right after kip in the list, so
					// absorbing pos may close the gap between them.
					int stat = AddTail(kip,mpos);
					if(stat == 0)
						{
							if(MargePos(kip,bkip))
								poss.Remove(bkip);

							return;
						}
					else if(stat == 1)
					{
						// pos falls between kip and the run after it: it either grows that run at
						// its head or becomes a new single run after kip.
						if(!AddHead(mpos,bkip))
							poss.Insert(i+1,new KeyIndexPos(mpos));
						return;
					}
					bkip = kip;
				}
			// pos is below every run, or the list is empty, so it becomes the first run.
			poss.Insert(0,new KeyIndexPos(mpos));
			//先頭側に挿入
		}

		/// <summary>
		/// Classifies mpos against a run: 0 equals a single, 1 is a range's begin, 2 its end, 3
		/// strictly inside, 9 before the run, -1 after it.
		/// </summary>
		public int HitRangePos(KeyIndexPos kip,int mpos)
		{
			if(kip.m_epos == -1)
				{
					if(kip.m_bpos == mpos)
						return 0;
					if(mpos < kip.m_bpos)
						return 9;
				}
			else
				{
					if(mpos == kip.m_bpos)
						return 1;
					if(mpos == kip.m_epos)
						return 2;
					if(mpos > kip.m_bpos && mpos < kip.m_epos)
						return 3;
					if(mpos < kip.m_bpos)
						return 9;
				}
			return -1;
		}

		/// <summary>
		/// Removes one position from sorted runs. Example: removing 6 from 5-7 leaves singles 5 and
		/// 7; removing 5 from 5-6 leaves single 6.
		/// </summary>
		public void DeletePosArray(ArrayList poss,int mpos)
		{
			for(int i=0;i<poss.Count;i++)
				{
					KeyIndexPos kip = (KeyIndexPos)poss[i];
					int hitRange = HitRangePos(kip,mpos);
					// -1 (after this run) moves on to the next run; 9 (before this run) and any
					// hit end the loop, since later runs lie further up.
					if(hitRange < 9)
						{
							if(hitRange == 0)
								{
									poss.Remove(kip);
								}
							else if(hitRange == 1)
								{
									kip.m_bpos++;
									if(kip.m_bpos == kip.m_epos)
										kip.m_epos = -1;
								}
							else if(hitRange == 2)
								{
									kip.m_epos--;
									if(kip.m_bpos == kip.m_epos)
										kip.m_epos = -1;
								}
							else if(hitRange == 3)
								{
									// Splits the range around mpos: the left part ends at mpos - 1
									// and a new run from mpos + 1 to the old end follows it, each
									// becoming a single when only one position remains.
									int epos = kip.m_epos;
									kip.m_epos = mpos - 1;
									if(kip.m_bpos == kip.m_epos)
										kip.m_epos = -1;

									KeyIndexPos kip2 = null;
									if(mpos + 1 == epos)
										kip2 = new KeyIndexPos(mpos+1);
									else
										kip2 = new KeyIndexPos(mpos+1,epos);

									poss.Insert(i+1,kip2);
								}
							else
								continue;
						}
					break;
				}
		}

		/// <summary>
		/// Applies one key and position directly to the in-memory m_block: the position joins an
		/// existing record or a new record is placed in key order.
		/// </summary>
		public void UpdateKeyDataReal(JCodeRtObject remote,string dat,int mpos)
		{
			//キーテーブルにあるかを検索する。
			byte[] datdat = GetBytes(dat);
			KeyIndexBlock kib;
			KeyIndexRec kir;

			// The first key creates a block holding one record, and that key is also the block's
			// bound.
			if(m_block.Count == 0)
			{
				kib = new KeyIndexBlock();
				kib.m_dat = datdat;
				kir = new KeyIndexRec();
				kir.m_dat = datdat;

				//位置参照データバイト列を作成してkirにセットする必要あり
				AddPosArray(kir.m_poss,mpos);

				kib.m_rec = new MyArray();
				kib.m_rec.Add(kir);

				m_block.Add(kib);

				return;
			}
			// Insertion mode, so a key above every bound lands in the last block.
			kib = GetKeyIndexBlock(m_block,datdat);


			if(kib != null)
			{
				//キーインデックスブロックからキーインデックスレコードを取得する
				int ino = -1;
				kir = GetKeyIndexRec(remote,kib,datdat,ref ino);
				if(kir != null)
				{
					AddPosArray(kir.m_poss,mpos);
					return;
				}
				//該当のデータがなければ、キーレコードを作り挿入
				kir = new KeyIndexRec();
				kir.m_dat = datdat;
				AddPosArray(kir.m_poss,mpos);
				// ino from the miss marks the insertion point; -1 appends.
				if(ino > -1)
				{
					kib.m_rec.Insert(ino,kir);
				}
				else
					kib.m_rec.Add(kir);
				//挿入してレコードオーバーになったらそれをブロックに展開する。
				if(kib.m_rec.Count > m_divblock * 2)
				{
					// The split-off records from DivArray form a new block added at the end of
					// m_block, and each block's bound becomes its last record's key.
					KeyIndexBlock kib2 = new KeyIndexBlock();
					kib2.m_rec = kib.m_rec.DivArray(m_divblock);
					kir = (KeyIndexRec)kib2.m_rec.GetLast();
					kib2.m_dat = kir.m_dat;
					m_block.Add(kib2);
					kir = (KeyIndexRec)kib.m_rec.GetLast();
					kib.m_dat = kir.m_dat;
				}
			}
		}
		/// <summary>
		/// Only buffers the pair in m_uht; nothing reaches the disk until Save.
		/// </summary>
		public void LocalUpdateKeyData(string dat,int mpos)
		{
			m_uht.HTableAddObject(dat,mpos);
		}
		public void UpdateKeyData(string dat,int mpos)
		{
			LocalUpdateKeyData(dat,mpos);
		}

		public void UpdateKeyDatasReal(JCodeRtObject remote,KeyIndexBlock kib)
		{
			KeyIndexRec kir
				= (KeyIndexRec)kib.m_rec.GetFirst();
						
			while(kir != null)
				{
					kir = (KeyIndexRec)kib.m_rec.GetNext();
				}
		}
		/// <summary>
		/// Writes the block only while m_block is empty; otherwise nothing happens.
		/// </summary>
		public void SaveKeyBlock(KeyIndexBlock kib,int no)
		{
			if(m_block.Count == 0)
				{
					SaveBlock(kib,no);
					return;
				}
		}
		//m_blockにデータがセットされているとき
		public MyArray.MyRec GetHitBlock(MyArray block,MyArray.MyRec mrec,
			byte[] dat,ref int bno,StreamWriter sw)
		{
			// Moves mrec forward through block until a block's bound is at or above dat, or the
			// last block is reached. It never steps back, so incoming keys must arrive in
			// ascending order; block.GetNextRec advances that list's own cursor.
			int stat = 0;

			stat = 0;

			while(stat == 0)
				{
					KeyIndexBlock kib;
					kib = (KeyIndexBlock)mrec.Val;
					int cp = Compare(kib.m_dat,dat);
					if(cp >= 0)
						{
							return mrec;
						}

					if(mrec.nRec == null)
						{
							return mrec;
						}

					mrec = block.GetNextRec();
				}
			return null;
		}
		/// <summary>
		/// Adds each position of kir to mkir one at a time through AddPosArray, so runs stay
		/// merged. Example: run 3-5 makes three calls.
		/// </summary>
		public void MargeMPosArray(KeyIndexRec mkir,KeyIndexRec kir)
		{
			//kirのposを帰納法でmkirに追加されていく
			int i;
			for(i=0;i<kir.m_poss.Count;i++)
				{
					KeyIndexPos kip = (KeyIndexPos)kir.m_poss[i];
					if(kip.m_epos == -1)
					{
						AddPosArray(mkir.m_poss,kip.m_bpos);
						continue;
					}
					int j;
					for(j=kip.m_bpos;j<kip.m_epos+1;j++)
						AddPosArray(mkir.m_poss,j);
				}
		}
		/// <summary>
		/// Merges the incoming blocks of lblock into m_block and rewrites ctr.dat and every block
		/// file. With no existing blocks each incoming block is saved as is and adopted; otherwise
		/// each incoming record joins or is inserted into the block GetHitBlock picks.
		/// </summary>
		public void SaveKeyBlocks(MyArray lblock)
		{
			string fname = m_dn + "\\ki" + m_skey + "\\ctr.dat";
			// ctr.dat is truncated here, before any block is written.
			StreamWriter sw = new StreamWriter(fname,false,m_enc);
			if(m_block.Count == 0)
				{
					int bno = 0;
					for(KeyIndexBlock kib = (KeyIndexBlock)lblock.GetFirst();kib != null;kib=(KeyIndexBlock)lblock.GetNext())
						{
							WriteBlockHead(sw,kib.m_dat,bno);
							SaveBlock(kib,bno);
							m_block.Add(kib);
							bno++;
						}
				}
			else
				{
					MyArray.MyRec mr = m_block.GetFirstRec();
					KeyIndexBlock kib = null,bkib;
					KeyIndexRec nkir,kir;
					int bno = 0;
					int ino;

					//ここに着たら、データブロックがあって追加データがあるとき
					//追加データの一番目とブロックから次の人の内容を順に照らし合わせて
					//いく。(kibは追加データの取引データ名)
					//kibがbkibより小さくなった時点でブロックを確定し
					for(bkib=(KeyIndexBlock)lblock.GetFirst();bkib != null;bkib=(KeyIndexBlock)lblock.GetNext())
						{
							kir = (KeyIndexRec)bkib.m_rec.GetFirst();

							while(kir != null)
								{
									// Once mr reaches the last block no further advance happens
									// and every remaining key goes into that block.
									if(mr.nRec != null)
										mr = GetHitBlock(m_block,mr,kir.m_dat,ref bno,sw);

									kib = (KeyIndexBlock)mr.Val;
									
									//フィールドブロック内から、該当のキー値を探す。
									ino = -1;
									nkir = GetKeyIndexRec(null,kib,kir.m_dat,ref ino);
									if(nkir != null)
									{
										MargeMPosArray(nkir,kir);
									}
									else
									{
										if(ino > -1)
										{
											kib.m_rec.Insert(ino,kir);
										}
										else
										{
											kib.m_rec.Add(kir);
											// Appending past the last record raises the block's
											// bound to the new key.
											kib.m_dat = kir.m_dat;
										}

										//挿入してレコードオーバーになったらそれをブロックに展開する。
										if(kib.m_rec.Count > m_divblock * 2)
										{
											KeyIndexBlock kib2 = new KeyIndexBlock();
											kib2.m_rec = kib.m_rec.DivArray(m_divblock);
											kir = (KeyIndexRec)kib2.m_rec.GetLast();
											kib2.m_dat = kir.m_dat;

											// The split-off block is placed through
											// InsertAfter(-2, ...) rather than appended.
											m_block.InsertAfter(-2,kib2);

											kir = (KeyIndexRec)kib.m_rec.GetLast();
											kib.m_dat = kir.m_dat;
										}
									}
									kir = (KeyIndexRec)bkib.m_rec.GetNext();
								}
						}
					bno = 0;

					// Every block is renumbered from 0 in list order, with a head line written for
					// each before its data.
					for(kib = (KeyIndexBlock)m_block.GetFirst();kib != null;kib = (KeyIndexBlock)m_block.GetNext())
						{
							WriteBlockHead(sw,kib.m_dat,bno);
							SaveBlock(kib,bno);
							bno++;
						}
				}
			sw.Close();
		}
		
		public void UpdateKeyDatas(MyArray lblock)
		{
			for(KeyIndexBlock kib = (KeyIndexBlock)lblock.GetFirst();kib != null;
			kib=(KeyIndexBlock)lblock.GetNext())
			{
				UpdateKeyDatasReal(null,kib);
			}
		}


		public void DeleteMPosArray(KeyIndexRec mkir,KeyIndexRec kir)
		{
			int i;
			for(i=0;i<kir.m_poss.Count;i++)
			{
				KeyIndexPos kip = (KeyIndexPos)kir.m_poss[i];
				if(kip.m_epos == -1)
				{
					DeletePosArray(mkir.m_poss,kip.m_bpos);
					continue;
				}
				int j;
				for(j=kip.m_bpos;j<kip.m_epos+1;j++)
					DeletePosArray(mkir.m_poss,j);
			}
		}

		/// <summary>
		/// Removes the positions in lblock from the matching m_block records, then rewrites ctr.dat
		/// and all blocks; an empty m_block leaves ctr.dat truncated.
		/// </summary>
		public void DeleteKeyBlocks(MyArray lblock)
		{
			string fname = m_dn + "\\ki" + m_skey + "\\ctr.dat";
			StreamWriter sw = new StreamWriter(fname,false,m_enc);
			if(m_block.Count > 0)
				{
					MyArray.MyRec mr = m_block.GetFirstRec();
					KeyIndexBlock kib,bkib;
					KeyIndexRec nkir,kir;
					int bno = 0;
					int ino;

					for(bkib=(KeyIndexBlock)lblock.GetFirst();bkib != null;bkib=(KeyIndexBlock)lblock.GetNext())
					{
						kir = (KeyIndexRec)bkib.m_rec.GetFirst();
						while(kir != null)
							{
								if(mr.nRec != null)
									mr = GetHitBlock(m_block,mr,kir.m_dat,ref bno,sw);

								kib = (KeyIndexBlock)mr.Val;
								//フィールドブロック内から、該当のキー値を探す。
								ino = -1;
								nkir = GetKeyIndexRec(null,kib,kir.m_dat,ref ino);
								if(nkir != null)
								{
									DeleteMPosArray(nkir,kir);
									// A record with no positions left is removed at the index the
									// lookup returned.
									if(nkir.m_poss.Count == 0)
										kib.m_rec.RemoveAt(ino);
								}
								kir = (KeyIndexRec)bkib.m_rec.GetNext();
							}
					}
					bno = 0;
					for(kib = (KeyIndexBlock)m_block.GetFirst();kib != null;kib = (KeyIndexBlock)m_block.GetNext())
						{
							WriteBlockHead(sw,kib.m_dat,bno);
							SaveBlock(kib,bno);
							bno++;
						}
				}
			sw.Close();
		}
		/// <summary>
		/// Records the pair in m_dht for Save and also builds m_dds, a sorted KeyIndexBlock list of
		/// the deletions, with the same placement and split rules as UpdateKeyDataReal.
		/// </summary>
		public void LocalDeleteKeyData(string dat,int mpos)
		{
			m_dht.HTableAddObject(dat,mpos);
			byte[] datdat = GetBytes(dat);
			KeyIndexBlock kib;
			KeyIndexRec kir;
			if(m_dds.Count == 0)
			{
				kib = new KeyIndexBlock();
				kib.m_dat = datdat;
				kir = new KeyIndexRec();
				kir.m_dat = datdat;

				//位置参照データバイト列を作成してkirにセットする必要あり
				AddPosArray(kir.m_poss,mpos);

				kib.m_rec = new MyArray();
				kib.m_rec.Add(kir);

				m_dds.Add(kib);

				return;
			}
			kib = GetKeyIndexBlock(m_dds,datdat);


			if(kib != null)
				{
					//キーインデックスブロックからキーインデックスレコードを取得する
					int ino=-1;
					kir = GetKeyIndexRec(null,kib,datdat,ref ino);
					if(kir != null)
					{
						AddPosArray(kir.m_poss,mpos);
						return;
					}
					//該当のデータがなければ、キーレコードを作り挿入
					kir = new KeyIndexRec();
					kir.m_dat = datdat;
					AddPosArray(kir.m_poss,mpos);
					if(ino > -1)
					{
						kib.m_rec.Insert(ino,kir);
					}
					else
						kib.m_rec.Add(kir);
					//挿入してレコードオーバーになったらそれをブロックに展開する。
					if(kib.m_rec.Count > m_divblock * 2)
					{
						KeyIndexBlock kib2 = new KeyIndexBlock();
						kib2.m_rec = kib.m_rec.DivArray(m_divblock);
						kir = (KeyIndexRec)kib2.m_rec.GetLast();
						kib2.m_dat = kir.m_dat;
						m_dds.InsertAfter(-2,kib2);
						kir = (KeyIndexRec)kib.m_rec.GetLast();
						kib.m_dat = kir.m_dat;
					}
				}
		}
		public void DeleteKeyData(string dat,int mpos)
		{
			LocalDeleteKeyData(dat,mpos);
		}
		//一つのブロック内キー配列情報を一時配列から取厚かせ
		public byte[] GetBmRecByte(KeyIndexRec kir)
		{
			// Builds one binary record in the layout ReadBlock parses: an 8-byte length of the
			// rest, a 2-byte key length, the key, and 5 bytes per single run or 9 per range.
			// Example: 4-byte key with runs [7, 10-12]: 10 + 4 + 5 + 9 = 28 bytes, header holding
			// 20.
			byte[] bmrb = null;
		
			long reclen = 10+kir.m_dat.Length;
			int i;

			for(i=0;i<kir.m_poss.Count;i++)
				{
					KeyIndexPos kip = (KeyIndexPos)kir.m_poss[i];
					if(kip.m_epos == -1)
						reclen += 5;
					else
						reclen += 9;
				}

			int bpos=0;
			bmrb = new byte[reclen];
			ByteFunc.SetLong(reclen-8,bmrb,0);
			bpos += 8;
			ByteFunc.SetShort(kir.m_dat.Length,bmrb,bpos);
			bpos += 2;
			
			ByteFunc.SetByte(kir.m_dat,bmrb,bpos,kir.m_dat.Length);
			bpos += kir.m_dat.Length;

			for(i=0;i<kir.m_poss.Count;i++)
				{
					KeyIndexPos kip = (KeyIndexPos)kir.m_poss[i];
					if(kip.m_epos == -1)
						{
							ByteFunc.SetInt(kip.m_bpos,bmrb,bpos);
							bpos += 4;
							ByteFunc.SetByte((byte)0,bmrb,bpos);
							bpos += 1;
						}
					else
						{
							ByteFunc.SetInt(kip.m_bpos,bmrb,bpos);
							bpos += 4;
							ByteFunc.SetByte((byte)1,bmrb,bpos);
							bpos += 1;
							ByteFunc.SetInt(kip.m_epos,bmrb,bpos);
							bpos += 4;
						}
				}
			
			return bmrb;
		}
		//一つのブロック内キー配列情報を一時配列から取厚かせ
		//62進表現で返す
		public string GetBmRecString(StringUtil su,ArrayList poss)
		{
			// Text form of the runs as base-62 numbers, "a" for a single and "a-b" for a range,
			// joined by commas.
			if(su == null)
				su = new StringUtil();
			string rstr = "";
			if(poss.Count == 1)
				{
					KeyIndexPos kip = (KeyIndexPos)poss[0];
					if(kip.m_epos == -1)
						rstr = su.ToNumString62(kip.m_bpos);
					else
						rstr = su.ToNumString62(kip.m_bpos) + "-" + su.ToNumString62(kip.m_epos);
				}
			else
			{
				WsString ws = new WsString();
				for(int i =0;i<poss.Count;i++)
					{
						KeyIndexPos kip = (KeyIndexPos)poss[i];
						if(i > 0)
							ws.Write(",");
						if(kip.m_epos == -1)
							ws.Write(su.ToNumString62(kip.m_bpos));
						else
							ws.Write(su.ToNumString62(kip.m_bpos) +"-"+su.ToNumString62(kip.m_epos));
					}
				rstr = ws.GetString();
			}
		
			return rstr;
		}
		//新規ブロックを保存する
		//ただし、もともとブロックデータがあって、追加データの場合は
		//m_recはnullなのでわざわざ導入した判定基準で、(これはSaveKeyBlockの部分で説明)
		//スルーする。
		public void SaveBlock(KeyIndexBlock kib,int no)
		{
			string fname,bufname;
			string fnames;

			// A block whose records are not loaded is only renamed from its set-aside
			// dat-oldno.dat$$$ file to the new number, when that file exists.
			if(kib.m_rec == null)
			{
				bufname = m_dn + "\\ki" + m_skey + "\\dat-" + kib.m_bno.ToString() + ".dat$$$";
				fname = m_dn + "\\ki" + m_skey + "\\dat-" + no.ToString() + ".dat";
				if(File.Exists(bufname))
					File.Move(bufname,fname);

				kib.m_bno = no;
				return;
			}
			
			// A loaded block with a previous number drops its set-aside copy, since its data is
			// written in full below.
			if(kib.m_bno > -1)
				{
					fnames = m_dn + "\\ki" + m_skey + "\\dat-" + kib.m_bno.ToString() + ".dat$$$";
					File.Delete(fnames);
				}
			if(m_binary == 0)
				{
					StreamWriter sw = null;
					fname = m_dn + "\\ki" + m_skey + "\\dat-" + no.ToString() + ".dat";
                    
					sw = new StreamWriter(fname,false,m_enc);

					StringUtil su = new StringUtil();

					int i;

					for(i=0;i<kib.m_rec.Count;i++)
						{

							KeyIndexRec kir = (KeyIndexRec)kib.m_rec.Get(i);
							sw.WriteLine(GetString(kir.m_dat) + "\t" + GetBmRecString(su,kir.m_poss));
						}
					sw.Close();
				}
			else
			{
				FileStream sw = null;
				fname = m_dn + "\\ki" + m_skey + "\\dat-" + no.ToString() + ".dat";
				sw = new FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
				
				StringUtil su = new StringUtil();
				int i;
				for(i=0;i<kib.m_rec.Count;i++)
					{
						KeyIndexRec kir = (KeyIndexRec)kib.m_rec.Get(i);
						byte[] bb = GetBmRecByte(kir);
						sw.Write(bb,0,bb.Length);
					}
				sw.Close();
			}

			// The records are released and the block keeps its new number, so later access reloads
			// it from disk.
			kib.m_rec.Clear();
			kib.m_bno = no;
			kib.m_rec = null;
		}
		//新規ブロックを保存する
		//ただし、もともとブロックデータがあって、追加データの場合は
		//m_recはnullなのでわざわざ導入した判定基準で、(これはSaveKeyBlockの部分で説明)
		//スルーする。
		public byte[][] SaveBlockData(KeyIndexBlock kib,int no)
		{
			byte[][] rb = null;
			// Same decision as SaveBlock, but returns {old number as 4 bytes, text data} instead
			// of writing; a null second slot tells SaveSubData to rename the old file rather than
			// write data.
			if(kib.m_rec == null)
			{
				rb = new byte[2][];
				rb[0] = new byte[4];
				// rb[0] keeps the old m_bno, taken before it is replaced, so SaveSubData can find
				// the set-aside file.
				ByteFunc.SetInt(kib.m_bno,rb[0],0);
				return rb;
			}

			rb = new byte[2][];

				rb[0] = new byte[4];
				ByteFunc.SetInt(kib.m_bno,rb[0],0);

				WsString ws = new WsString();
				StringUtil su = new StringUtil();
				int i;
				for(i=0;i<kib.m_rec.Count;i++)
						{
							KeyIndexRec kir = (KeyIndexRec)kib.m_rec.Get(i);
							ws.Write(GetString(kir.m_dat) + "\t" + GetBmRecString(su,kir.m_poss) +
								"\r\n");
						}
				rb[1] = ws.GetBuffer();
				ws.Close();

			kib.m_rec.Clear();
			kib.m_bno = no;
			kib.m_rec = null;

			return rb;
		}
		/// <summary>
		/// Head line "number TAB key"; the StreamWriter overload below writes the same line.
		/// </summary>
		public void WriteBlockHead(WsString ws,byte[] dat,int no)
		{
			string s;
			s = GetString(dat);
			ws.Write(no.ToString() + "\t" + s + "\r\n");
		}
		public void WriteBlockHead(StreamWriter sw,byte[] dat,int no)
		{
			string s;
			s = GetString(dat);
			sw.WriteLine(no.ToString() + "\t" + s);
		}
		/// <summary>
		/// Moves every current block file to its $$$ name, by its present m_bno, under the folder
		/// dn.
		/// </summary>
		public void RenameOldBlockData(string dn)
		{
			KeyIndexBlock kib = (KeyIndexBlock)m_block.GetFirst();
			
			while(kib != null)
				{
					string fname;
					fname = dn + "\\ki" + m_skey + "\\dat-" + kib.m_bno.ToString() + ".dat";
					File.Move(fname,fname + "$$$");
					kib = (KeyIndexBlock)m_block.GetNext();
				}
		}
		/// <summary>
		/// Like GetHitBlock, but each block passed over is finished: its head line and data go to
		/// ws and bar under number bno, which then increases, so output numbers follow block order.
		/// </summary>
		public MyArray.MyRec GetHitBlockSO(ArrayList bar,MyArray block,MyArray.MyRec mrec,
			byte[] dat,ref int bno,WsString ws)
		{
			int stat = 0;
			stat = 0;

			while(stat == 0)
				{
					KeyIndexBlock kib;
					kib = (KeyIndexBlock)mrec.Val;
					int cp = Compare(kib.m_dat,dat);
					if(cp >= 0)
						{
							return mrec;
						}

					if(mrec.nRec == null)
						{
							return mrec;
						}

					WriteBlockHead(ws,kib.m_dat,bno);
					byte[][] rb = SaveBlockData(kib,bno);
					bar.Add(rb);

					bno++;
					mrec = block.GetNextRec();
				}
			return null;
		}
		/// <summary>
		/// Parses the MakeSendData layout: block count, then per block its number, key length and
		/// key, record count, and per record key length, key, run count and (begin, end) pairs. A
		/// block sent with zero records gets a null m_rec, and an end of -1 stays a single.
		/// </summary>
		public MyArray MakeReciveData(byte[] sb)
		{
			MyArray mrec = new MyArray();
			int i;
			int bpos = 0;
			int rcnt = ByteFunc.SubInt(sb,0);
			bpos += 4;

			int j,k,l;

			for(i=0;i<rcnt;i++)
				{
					KeyIndexBlock kib = new KeyIndexBlock();
					kib.m_bno = ByteFunc.SubInt(sb,bpos);
					bpos += 4;
					l = ByteFunc.SubInt(sb,bpos);
					bpos += 4;
					kib.m_dat = new byte[l];
					ByteFunc.SubByte(kib.m_dat,sb,bpos,l);
					bpos += l;

					k = ByteFunc.SubInt(sb,bpos);
					bpos += 4;

					if(k > 0)
						{
							kib.m_rec = new MyArray();
							for(j=0;j<k;j++)
								{
									KeyIndexRec kir = new KeyIndexRec();
									l = ByteFunc.SubInt(sb,bpos);
									bpos += 4;
									kir.m_dat = new byte[l];
									ByteFunc.SubByte(kir.m_dat,sb,bpos,l);
									bpos += l;
									int n = ByteFunc.SubInt(sb,bpos);
									bpos += 4;
									int m;
									for(m =0;m<n;m++)
										{
											int mno = ByteFunc.SubInt(sb,bpos);
											bpos += 4;
											int lno = ByteFunc.SubInt(sb,bpos);
											bpos += 4;
											KeyIndexPos kip = new KeyIndexPos(mno,lno);
											kir.m_poss.Add(kip);
										}

									kib.m_rec.Add(kir);
								}
						}

					mrec.Add(kib);
				}
			return mrec;
		}
		/// <summary>
		/// Writes results under maindb\m_co\m_table\ki&lt;m_skey&gt;: rb[0] becomes ctr.dat, and
		/// each later pair (rb[i], rb[i+1]) is output block (i-1)/2. Example: i 3 is block 1. An
		/// empty maindb writes nothing.
		/// </summary>
		public void SaveSubData(string maindb,byte[][] rb)
		{
			if(maindb != "")
			{
				if(!Directory.Exists(maindb + "\\" + m_co))
					Directory.CreateDirectory(maindb + "\\" + m_co);
				if(!Directory.Exists(maindb + "\\" + m_co + "\\" + m_table))
					Directory.CreateDirectory(maindb + "\\" + m_co + "\\" + m_table);
				if(!Directory.Exists(maindb + "\\" + m_co + "\\" + m_table + "\\ki" + m_skey))
					Directory.CreateDirectory(maindb + "\\" + m_co + "\\" + m_table + "\\ki" + m_skey);

				string nname = maindb + "\\" + m_co + "\\" + m_table + "\\ki" + m_skey + "\\ctr.dat";
				if(File.Exists(nname))
					File.Delete(nname);

				FileStream sw = null;
				int i;
				string fname,fnames;
				int no;
				string delname;

				if(rb[0] != null)
				{
					sw = new FileStream(nname,FileMode.Create,FileAccess.ReadWrite);
					sw.Write(rb[0],0,rb[0].Length);
					sw.Close();
				}
				for(i=1;i<rb.Length;i+=2)
					{
						// No data means the block was unchanged, so its set-aside file is renamed
						// to the new number.
						if(rb[i+1] == null)
							{
								no = ByteFunc.SubInt(rb[i],0);

								fname = maindb + "\\" + m_co + "\\" + m_table + "\\" + "ki" + m_skey + 
									"\\dat-" + no.ToString() + ".dat$$$";

								fnames = maindb + "\\" + m_co + "\\" + m_table + "\\" + "ki" + m_skey + "\\dat-" + 
									((i-1)/2).ToString()
									+ ".dat";

								if(File.Exists(fname))
									File.Move(fname,fnames);
							}
						else
							{
								no = ByteFunc.SubInt(rb[i],0);
								// Old number -1 marks a block with no earlier file; otherwise the
								// set-aside copy is deleted before the new data is written.
								if(no > -1)
									{
										delname = maindb + "\\" + m_co + "\\" + m_table + "\\" + "ki" + m_skey + 
											"\\dat-" + no.ToString() + ".dat$$$";
										File.Delete(delname);
									}
								sw = new FileStream(
									maindb + "\\" + m_co + "\\" + m_table + "\\" + "ki" + m_skey + "\\dat-" + ((i-1)/2).ToString()
									+ ".dat",FileMode.Create,FileAccess.ReadWrite);
								sw.Write(rb[i+1],0,rb[i+1].Length);
								sw.Close();
							}
					}
			}
		}
		/// <summary>
		/// Takes the last two path segments. Example: "x\co1\tbl" gives m_co "co1" and m_table
		/// "tbl"; a path with fewer than two segments throws.
		/// </summary>
		public void SetCoTable(string dn)
		{
			string s = dn;
			string[] sa = s.Split('\\');
			m_co = sa[sa.Length-2];
			m_table = sa[sa.Length-1];
		}
		/// <summary>
		/// Reads a whole file into memory, or returns null when it does not exist.
		/// </summary>
		public byte[] GetFileData(string fname)
		{
			byte[] rb = null;

			if(File.Exists(fname))
			{
				FileStream fs = new FileStream(fname,FileMode.Open);
				rb = new byte[fs.Length];
				fs.Read(rb,0,rb.Length);
				fs.Close();
			}
			return rb;
		}

		
		public byte[][] ReadSaveDataSO(JCodeRtObject remote,string dn,string skey,
			byte[] sb,string maindb,int dreturn)
		{
			// Merges incoming blocks, encoded by MakeSendData, into the index under maindb and
			// writes the result with SaveSubData; dreturn 1 returns null instead of the written
			// data, and m_block is emptied at the end either way.
			byte[] ctrb = null;

			SetCoTable(dn);
			m_subdn = maindb;

			//サブ側のBLOCK HEADを取得し、展開する。
			string fname = m_subdn + "\\" + m_co + "\\" + m_table + "\\" + "ki" + skey + "\\" +
				"ctr.dat";
			ctrb = GetFileData(fname);

			if(ctrb != null)
				Open(ctrb);

			//サブ側のデータブロックを全て取得する。

			byte[][] foot = null;
			// Incoming records are expected in ascending key order, as the merge below walks
			// m_block forward only.
			MyArray mrec = MakeReciveData(sb);

			if(m_block.Count == 0)
				{
					// Layout: slot 0 is ctr.dat text, then a (number, data) pair per block at 2k+1
					// and 2k+2.
					foot = new byte[mrec.Count*2+1][];

					WsString ws = new WsString();
					int hcnt = 0;
					for(KeyIndexBlock kib=(KeyIndexBlock)mrec.GetFirst();kib != null;kib=(KeyIndexBlock)mrec.GetNext())
						{
							WriteBlockHead(ws,kib.m_dat,hcnt);
							byte[][] rb = SaveBlockData(kib,hcnt);
							foot[hcnt*2+1] = rb[0];
							foot[hcnt*2+1+1] = rb[1];
							hcnt++;
						}
					foot[0] = ws.GetBuffer();
					ws.Close();

					//サブ側のブロックを保存する
					SaveSubData(maindb,foot);

					if(dreturn == 1)
						foot = null;
				}
			else
				{
					MyArray.MyRec mr = m_block.GetFirstRec();
					KeyIndexBlock kib = null,bkib;
					KeyIndexRec nkir,kir;
					int rcnt = 0;

						//ここに着たら、データブロックがあって追加データがあるとき
						//追加データの一番目とブロックから次の人の内容を順に照らし合わせて
						//いく。(kibは追加データの取引データ名)
						//kibがbkibより小さくなった時点でブロックを確定し

					WsString ws = new WsString();
					ArrayList bar = new ArrayList();
					byte[][] rb = null;
					int ino;

					for(bkib=(KeyIndexBlock)mrec.GetFirst();bkib != null;bkib=(KeyIndexBlock)mrec.GetNext())
						{
							kir = (KeyIndexRec)bkib.m_rec.GetFirst();
							while(kir != null)
								{
									if(mr.nRec != null)
										{
											mr = GetHitBlockSO(bar,m_block,mr,kir.m_dat,ref rcnt,ws);
										}
									kib = (KeyIndexBlock)mr.Val;
									ino = -1;
									nkir = GetKeyIndexRec(remote,kib,kir.m_dat,ref ino);
									if(nkir != null)
										{
											MargeMPosArray(nkir,kir);
										}
									else
										{
											if(ino > -1)
												kib.m_rec.Insert(ino,kir);
											else
											{
												kib.m_rec.Add(kir);
												kib.m_dat = kir.m_dat;
											}

											//挿入してレコードオーバーになったらそれをブロックに展開する。
											if(kib.m_rec.Count > m_divblock * 2)
												{
													KeyIndexBlock kib2 = new KeyIndexBlock();
													kib2.m_rec = kib.m_rec.DivArray(m_divblock);
													KeyIndexRec lkir = (KeyIndexRec)kib2.m_rec.GetLast();
													kib2.m_dat = lkir.m_dat;

													m_block.InsertAfter(-2,kib2);
													lkir = (KeyIndexRec)kib.m_rec.GetLast();
													kib.m_dat = lkir.m_dat;

													// After a split, a current key above kib's new bound
													// means kib is finished: it is emitted under the
													// next number and the cursor moves on.
													if(Compare(kib.m_dat,kir.m_dat) < 0)
														{
															WriteBlockHead(ws,kib.m_dat,rcnt);
															rb = SaveBlockData(kib,rcnt);
															bar.Add(rb);
															rcnt++;

															mr = m_block.GetNextRec();
														}
												}
										}
									kir = (KeyIndexRec)bkib.m_rec.GetNext();
								}
						}
					// The list's last block is emitted after the loop, since GetHitBlockSO emits
					// only blocks it passes over.
					kib = (KeyIndexBlock)m_block.GetLast();
					WriteBlockHead(ws,kib.m_dat,rcnt);
					rb = SaveBlockData(kib,rcnt);
					bar.Add(rb);

					foot = new byte[bar.Count*2+1][];
					foot[0] = ws.GetBuffer();

					for(int i=0;i<bar.Count;i++)
						{
							rb = (byte[][])bar[i];
							foot[i*2+1] = rb[0];
							foot[i*2+1+1] = rb[1];
						}
					ws.Close();

					fname = m_subdn + "\\" + m_co + "\\" + m_table;
					// Existing block files are moved to $$$ names first, so SaveSubData can rename
					// or delete them by their old numbers.
					RenameOldBlockData(fname);

					//サブ側のブロックを保存する
					SaveSubData(maindb,foot);

					if(dreturn == 1)
						foot = null;
				}
			m_block.Clear();
			m_block = new MyArray();
			return foot;
		}
		/// <summary>
		/// Encodes blocks into the layout MakeReciveData reads, with 4-byte integers; a block
		/// without loaded records sends a count of 0, and each run sends both begin and end, -1 for
		/// singles.
		/// </summary>
		public byte[] MakeSendData(MyArray uds)
		{
			KeyIndexBlock kib = null;
			byte[] rb =null;
			MemoryStream ms = new MemoryStream();
			byte[] ib = new byte[8];

			ByteFunc.SetInt(uds.Count,ib,0);
			ms.Write(ib,0,4);
			for(kib=(KeyIndexBlock)uds.GetFirst();kib != null;kib=(KeyIndexBlock)uds.GetNext())
				{
					ByteFunc.SetInt(kib.m_bno,ib,0);
					ms.Write(ib,0,4);
					ByteFunc.SetInt(kib.m_dat.Length,ib,0);
					ms.Write(ib,0,4);
					
					ms.Write(kib.m_dat,0,kib.m_dat.Length);

					if(kib.m_rec == null)
					{
						ByteFunc.SetInt(0,ib,0);
						ms.Write(ib,0,4);
					}
					else
					{
						ByteFunc.SetInt(kib.m_rec.Count,ib,0);
						ms.Write(ib,0,4);

						KeyIndexRec kir = (KeyIndexRec)kib.m_rec.GetFirst();
						while(kir != null)
							{
								ByteFunc.SetInt(kir.m_dat.Length,ib,0);
								ms.Write(ib,0,4);

								ms.Write(kir.m_dat,0,kir.m_dat.Length);
								
								ByteFunc.SetInt(kir.m_poss.Count,ib,0);
								ms.Write(ib,0,4);
								int i;
								for(i=0;i<kir.m_poss.Count;i++)
									{
										KeyIndexPos kip = (KeyIndexPos)kir.m_poss[i];
										ByteFunc.SetInt(kip.m_bpos,ib,0);
										ByteFunc.SetInt(kip.m_epos,ib,4);
										ms.Write(ib,0,8);
									}
								kir = (KeyIndexRec)kib.m_rec.GetNext();
							}
					}
				}
			ms.Flush();
			ms.Seek(0,SeekOrigin.Begin);
			rb = new byte[ms.Length];
			ms.Read(rb,0,rb.Length);
			ms.Close();

			return rb;
		}
		/// <summary>
		/// Rewrites ctr.dat as key TAB position string per head in m_bheads order, which OpenSub
		/// later turns into block numbers. With no heads the old file is deleted and none is
		/// created.
		/// </summary>
		public void WriteCtrlDat(StringUtil su,string dn,string lkey,
			Encoding enc)
		{
			string fname = dn + "\\" + lkey + "\\ctr.dat";

			if(File.Exists(fname))
				File.Delete(fname);

			if(m_bheads.Count > 0)
				{
					StreamWriter sw = new StreamWriter(fname,false,enc);
					for(int i=0;i<m_bheads.Count;i++)
						{
							BlockHead bh = (BlockHead)m_bheads[i];
							sw.WriteLine(bh.key + "\t" + bh.ht.m_mpa.GetMPosArrayString(bh.m_bposs));
						}
					sw.Close();
				}
		}
		/// <summary>
		/// Linear search for the first head whose key is at or above key. A key above all heads
		/// goes to the last head, whose key is raised to it so the bound covers it; the list must
		/// not be empty.
		/// </summary>
		public BlockHead GetBlockHead(string key)
		{
			//キーからそれを含む最初のブロックがどのブロックにあるか
			BlockHead bh = null;
			for(int i=0;i<m_bheads.Count;i++)
				{
					bh = (BlockHead)m_bheads[i];
					int pos = bh.key.CompareTo(key);
					if(pos >= 0)
						return bh;
				}

			bh = (BlockHead)m_bheads[m_bheads.Count-1];
			bh.key = key;

			return bh;
		}

		/// <summary>
		/// Adds pending entries from ht to the BlockHead index and rewrites ctr.dat. A new index is
		/// cut into 2000-entry blocks, each bounded by its last key. Example: 4500 entries give
		/// blocks 0, 1 and 2 of 2000, 2000 and 500.
		/// </summary>
		public void MargeBlock(StringUtil su,string dn,string key,HTable ht,
			Encoding enc)
		{
			int nbno = 0;

			if(m_bheads.Count == 0)
				{
					BlockHead nbh = new BlockHead();
					


					int i;
					for(i=0;i<ht.hsidx.Count;i++)
						{
							HTable.HTableObj hto = (HTable.HTableObj)ht.hsidx[i];
							HTable.HTableObj hto2 = ht.ConvertMPosArrayObj(hto);

							nbh.ht.hsidx.Add(hto2);
							nbh.key = hto.key;

							if(nbh.ht.hsidx.Count == 2000)
								{
									nbh.bno = nbno;
									nbno++;
									nbh.SaveBlock(su,dn,key,enc);
									m_bheads.Add(nbh);
									nbh = new BlockHead();
								}
						}

					if(nbh.ht.hsidx.Count > 0)
						{
							nbh.bno = nbno;
							nbno++;
							nbh.SaveBlock(su,dn,key,enc);
							m_bheads.Add(nbh);
						}

				}
			else
				{
					BlockHead bh = null;

					int i;
					for(i=0;i<ht.hsidx.Count;i++)
						{
							HTable.HTableObj hto = (HTable.HTableObj)ht.hsidx[i];
							BlockHead bh2 = GetBlockHead(hto.key);

							// The current block is saved and the next one read only when an entry
							// routes to a different block; returning to an earlier block reads it
							// again.
							if(bh != null)
								{
									if(bh.bno != bh2.bno)
										{
											//次のブロックが前のブロックと違うなら
											//前のブロックを保存する
											bh.SaveBlock(su,dn,key,enc);
											//次のブロックを読み込む
											bh2.ReadBlock(su,dn,key,enc,"");

											//前のブロックを次のブロックにおきかえる
											bh = bh2;
										}
								}
							else
								{
									//次のブロックを読み込む
									bh2.ReadBlock(su,dn,key,enc,"");
									//前のブロックを次のブロックにおきかえる
									bh = bh2;
								}
							bh.ht.HTableAddArray(hto.key,hto.objs);
						}

					//最後のブロックを保存
					if(bh != null)
						{
							bh.SaveBlock(su,dn,key,enc);
						}

					ArrayList lbh = new ArrayList();

					for(i =0;i<m_bheads.Count;i++)
						{
							bh = (BlockHead)m_bheads[i];
							// Every block file is set aside first so renumbering below cannot
							// collide with a live file.
							bh.MoveBlock(dn,key,-1); //元ブロックにサフィックスを付けて退避する
						}

					for(i =0;i<m_bheads.Count;i++)
						{
							bh = (BlockHead)m_bheads[i];
							if(bh.count >= 4000)
							{
								// Blocks of 4000 or more entries are re-split into about
								// count/2000 parts. Example: 4500 gives m 2 and divcnt 2252, so
								// parts of 2252 and 2248; 6100 gives m 3 and divcnt 2036, so 2036,
								// 2036 and 2028.
								int m = bh.count / 2000;
								int divcnt = bh.count / m + m;
								
								bh.ReadBlock(su,dn,key,enc,"$$$");

								//キーファイルを分割する
								BlockHead nbh2 = new BlockHead();
					
								for(int j=0;j<bh.ht.hsidx.Count;j++)
								{
									HTable.HTableObj hto = (HTable.HTableObj)bh.ht.hsidx[j];
									nbh2.ht.hsidx.Add(hto);
									nbh2.key = hto.key;

									if(nbh2.ht.hsidx.Count == divcnt)
										{
											nbh2.bno = nbno;
											nbh2.SaveBlock(su,dn,key,enc);
											nbno ++;
											lbh.Add(nbh2);
											nbh2.ht = new HTable();
											nbh2 = new BlockHead();
										}
								}

								// The remainder after the last full part becomes one more block.
								if(nbh2.ht.hsidx.Count > 0)
									{
										nbh2.bno = nbno;
										nbh2.SaveBlock(su,dn,key,enc);
										lbh.Add(nbh2);
										nbno ++;
									}

								//fname + ".dat$$$"のデータ削除
								bh.DeleteBlock(dn,key,"$$$");
								
							}
							else
							{
								//調べたブロックを保存する
								bh.MoveBlock(dn,key,nbno);
								lbh.Add(bh);
								nbno ++;
							}
						}
					for(i =0;i<m_bheads.Count;i++)
						{
							bh = (BlockHead)m_bheads[i];
							//fname + ".dat$$$"のデータ削除
							bh.DeleteBlock(dn,key,"$$$");
						}
					// The new list replaces m_bheads with numbers consecutive from 0, matching the
					// file names just written.
					m_bheads = lbh;
				}

			WriteCtrlDat(su,dn,key,enc);
		}



		//削除したキーの位置をブロックから外す
		public void DeleteBlocks(StringUtil su,string dn,string key,HTable ht,
			Encoding enc)
		{
			// Each deleted key goes to the first head at or above it, and keys above every head
			// are skipped. Blocks are loaded and saved as the target block changes, and ctr.dat is
			// rewritten only when at least one block was touched.
			BlockHead bh = null;
			for(int i=0;i<ht.hsidx.Count;i++)
				{
					HTable.HTableObj hto = (HTable.HTableObj)ht.hsidx[i];
					BlockHead bh2 = null;
					for(int j=0;j<m_bheads.Count && bh2 == null;j++)
						{
							if(((BlockHead)m_bheads[j]).key.CompareTo(hto.key) >= 0)
								bh2 = (BlockHead)m_bheads[j];
						}
					if(bh2 == null)
						continue;
					if(bh != bh2)
						{
							if(bh != null)
								bh.SaveBlock(su,dn,key,enc);
							bh2.ReadBlock(su,dn,key,enc,"");
							bh = bh2;
						}
					for(int j=0;j<hto.objs.Count;j++)
						bh.ht.HTableDeleteMPosArray(hto.key,(int)hto.objs[j]);
				}
			if(bh != null)
				{
					bh.SaveBlock(su,dn,key,enc);
					WriteCtrlDat(su,dn,key,enc);
				}
		}

		/// <summary>
		/// Requires Open to have set m_dn and m_skey. Deletions are applied before additions, so a
		/// key and position both deleted and added in the same batch end up present.
		/// </summary>
		public void Save()
		{
			StringUtil su = new StringUtil();
			Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
			DeleteBlocks(su,m_dn,"ki" + m_skey,m_dht,enc);
			m_dht = new HTable();
			MargeBlock(su,m_dn,"ki" + m_skey,m_uht,enc);
			
			m_uht = new HTable();
		}
	}
}
