/*
 * Implements a file-backed table store as a remotable object. Companies own tables; records live
 * in numbered data files, and a position file holds 5 bytes per record. Each indexed column has
 * sorted key files that serve exact, wildcard and range searches, each returning a bitmap of
 * record numbers. Reads hold a table's named mutex, open the position file, resolve record numbers
 * and decode rows. SaveData/SaveDatas only queue rows; Commit rewrites or appends data files and
 * merges changed keys into the indexes. Static fields share loaded metadata, and most calls first
 * check an encrypted contract token.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using quaneTro;
using cyviVo;

namespace valroVex {
	/// <summary>
	/// JCodeRtObject の概要の説明です。
	/// </summary>
	public class JCodeRtObject : System.MarshalByRefObject {
		/// <summary>
		/// Metadata for one company: its code in Name, its Title and the XmlTableInfo objects of
		/// its tables, filled by InitTable(dn,co,title) and AddTable.
		/// </summary>
		public class XmlCoInfo {
			public string Title = "";
			public string Name = "";
			public ArrayList m_Tables = new ArrayList();

			public XmlCoInfo() {
			}
		}

		/// <summary>
		/// Runtime state of one table: column layout, folder, record count, queued changes and the
		/// streams of the current call. Rows always hold the update marker at index 0 and the
		/// record number (ID) at index 1, with user columns from index 2; Htflgs, Kzflgs and m_dIdx
		/// are indexed by user column, so their entry i belongs to Paths[i + 2].
		/// </summary>
		public class XmlTableInfo {
			/// <summary>
			/// When true, CreateMutec makes no mutex at load, so reads run unlocked; WriteLock
			/// creates the mutex on demand and WriteUnLock discards it again.
			/// </summary>
			public bool UnLockU = false;
			public string Title = "";
			public string Name = "";
			public string FDirName = "";
			/// <summary>
			/// Column definitions, each {code, title, type}; entries 0 and 1 are the fixed Upd and
			/// ID system columns that GetTagPaths puts first.
			/// </summary>
			public string[][] Paths;
			/// <summary>
			/// Per user column: true when the column keeps a key index (tag HT, default true).
			/// </summary>
			public bool[] Htflgs;
			/// <summary>
			/// Per user column: true when the per-character file key.kzb is rebuilt for its index
			/// after each commit (tag KZen, default false).
			/// </summary>
			public bool[] Kzflgs;
			/// <summary>
			/// Stream on dat.dps, which has one 5-byte entry per record number: a 4-byte offset
			/// into that record's data file and one flag byte. It is opened per call (OpenPosfs or
			/// Commit) and closed again before the call returns.
			/// </summary>
			public FileStream m_posfs;
			/// <summary>
			/// Number of record slots including deleted ones; ReadHTable derives it as dat.dps
			/// length / 5 and Commit raises it as records are appended.
			/// </summary>
			public int Total = 0;
			/// <summary>
			/// One DiskIdx per user column, holding the keys to add and to remove while Commit
			/// runs.
			/// </summary>
			public Collection<JCodeRtObject.DiskIdx> m_dIdx = new Collection<JCodeRtObject.DiskIdx>();
			public Encoding enc = Encoding.GetEncoding("shift_jis");
			//追加レコードリスト
			public ArrayList m_addlst = new ArrayList();
			//更新レコードリスト
			public ArrayList m_updlst = new ArrayList();
			//SaveDatas で指定された項目 (Commit で使う)
			public string[][] UpdatePaths;
			/// <summary>
			/// Named mutex WW-co-table, so every instance and every process that loads the same
			/// company and table code waits on the same lock; readers and Commit both take it when
			/// it exists.
			/// </summary>
			public Mutex WriteMutec = null;
			/// <summary>
			/// Gates the dat.dps scan in GetDeleteNo for reusable deleted slots; Commit resets it
			/// to false.
			/// </summary>
			public bool NoDeleteFlg = false;
			/// <summary>
			/// Index in the DataFileInfo list of the data file now open for reading, or -1;
			/// GetDataFile keeps at most one read stream per table and closes the previous one when
			/// the file number changes.
			/// </summary>
			public int CurrentReadDbNo = -1;
			/// <summary>
			/// Same as the read cursor but for the file open for appending or rewriting;
			/// CloseDataReadFile and CloseDataFile reset it to -1.
			/// </summary>
			public int CurrentWriteDbNo = -1;

			/// <summary>
			/// The name uses only the company and table codes, which is what makes the lock shared
			/// across instances and processes.
			/// </summary>
			public void CreateMutec(string co,string table) {
				if (UnLockU == false) {
					WriteMutec = new Mutex(false,"WW-" + co + "-" + table);
				}
			}

			public XmlTableInfo() {
			}

			#region ファイル操作関連

			/// <summary>
			/// Opens dat.dps read-only; without the file m_posfs stays null and MakeData returns
			/// null because its catch absorbs the failed seek.
			/// </summary>
			public void OpenPosfs() {
				string fn = FDirName + "\\dat.dps";
				if (File.Exists(fn) == true) {
					m_posfs = new FileStream(fn,FileMode.Open,FileAccess.Read);
				}
			}

			public void ClosePosfs() {
				if (m_posfs != null) {
					m_posfs.Close();
					m_posfs = null;
				}
			}

			/// <summary>
			/// Opens key.kps in the column folder Paths[kno][0]. It holds one 8-byte entry per
			/// distinct key in index order: a 4-byte kdt file number and the 4-byte offset of the
			/// key's entry there. Returns null for a column never indexed, which the search methods
			/// treat as no result.
			/// </summary>
			public FileStream OpenKeyPosfs(int kno) {
				FileStream kpfs = null;
				string fn = FDirName + "\\" + Paths[kno][0] + "\\key.kps";
				if (File.Exists(fn) == true) {
					kpfs = new FileStream(fn,FileMode.Open,FileAccess.Read);
				}
				return kpfs;
			}

			/// <summary>
			/// Accepts null, so callers may pass the result of OpenKeyPosfs unchecked.
			/// </summary>
			public void CloseKeyPosfs(FileStream kpfs) {
				if (kpfs != null) {
					kpfs.Close();
					kpfs = null;
				}
			}
			#endregion

			#region ディレクトリ操作

			/// <summary>
			/// Decodes a record body, i.e. the bytes after MakeLineByte's 4-byte length: 2-byte
			/// field count, 1-byte flag, then per field a 2-byte column index, 2-byte byte length
			/// and the encoded text. Each value lands at its stored column index, so columns
			/// missing from the record keep the empty strings of CreateDatBase; a body naming only
			/// columns 3 and 5 leaves dat[2] and dat[4] empty. A tombstone has count 0 and sets
			/// nothing.
			/// </summary>
			public void ReadLineBuf(byte[] rbuf,string[] dat,Encoding enc) {
				int pos = 0;
				//blen
				int len = ByteFunc.SubShort(rbuf,pos);
				pos += 2;
				//flg
				byte flg = (byte)ByteFunc.SubByte(rbuf,pos);
				pos++;
				for (int i = 0;i < len;i++) {
					int no = ByteFunc.SubShort(rbuf,pos);
					pos += 2;
					int dlen = ByteFunc.SubShort(rbuf,pos);
					pos += 2;
					dat[no] = ByteFunc.SubString(rbuf,pos,dlen,enc);
					pos += dlen;
				}
			}

			/// <summary>
			/// Builds an empty row of Paths.Length strings with the ID column set to no; a negative
			/// no leaves the ID empty, as rows still to be appended have it.
			/// </summary>
			public string[] CreateDatBase(int no) {
				string[] dat = new string[Paths.Length];
				dat[0] = "";
				if (no > -1) {
					dat[1] = no.ToString();
				} else {
					dat[1] = "";
				}
				for (int i = 2;i < Paths.Length;i++) {
					dat[i] = "";	
				}
				return dat;
			}

			/// <summary>
			/// Starts at index 2, so the system columns Upd and ID are never found and give -1 like
			/// an unknown code.
			/// </summary>
			public int GetKeyNo(string key) {
				if (Paths != null) {
					for (int i = 2;i < Paths.Length;i++) {
						if (Paths[i][0] == key) {
							return i;
						}
					}
				}
				return -1;
			}

			#region データ出力関連

			/// <summary>
			/// Serializes columns 2 onward into one record: 4-byte length of the rest, 2-byte field
			/// count, flag byte 0, then per column its index, its encoded length and its bytes,
			/// empty columns with length 0. For {Upd, ID, "ab", ""} in Shift_JIS, cnt = 7 + (4 + 2)
			/// + (4 + 0) = 17 and the prefix is 13. Byte 6 is the flag byte that Commit copies into
			/// dat.dps.
			/// </summary>
			public byte[] MakeLineByte(StringUtil su,Encoding enc,string[] dat) {
				int[] cnts = new int[dat.Length - 2];
				int cnt = 7;
				for (int i = 0;i < cnts.Length;i++) {
					cnts[i] = su.GetStringLength(dat[i + 2],enc);
					cnt += 4 + cnts[i];
				}
				int pos = 0;
				//出力データ
				byte[] oraw = new byte[cnt];
				// The prefix excludes its own four bytes, matching readers that read 4 bytes and
				// then exactly that many more.
				ByteFunc.SetInt(cnt - 4,oraw,pos);
				pos += 4;
				ByteFunc.SetShort(cnts.Length,oraw,pos);
				pos += 2;
				ByteFunc.SetByte(0x00,oraw,pos);
				pos++;
				for (int i = 0;i < cnts.Length;i++) {
					ByteFunc.SetShort(i + 2,oraw,pos);
					pos += 2;
					ByteFunc.SetShort(cnts[i],oraw,pos);
					pos += 2;
					if (cnts[i] > 0) {
						ByteFunc.SetString(dat[i + 2],oraw,pos,cnts[i],enc);
						pos += cnts[i];
					}
				}
				return oraw;
			}
                        
			/// <summary>
			/// Appends one record at the data file's current position and its 5-byte position entry
			/// (offset, flag 0) to m_posfs, returning the new record number, which is Total before
			/// the call. wpos must be the file offset where the record starts and is advanced by
			/// the record size for the next append. m_posfs must already sit at its end, as Commit
			/// arranges.
			/// </summary>
			public int AddRecData(FileStream fs,StringUtil su,ref int wpos,string[] dat) {
				int no;
				byte[] wbuf = MakeLineByte(su,enc,dat);
				fs.Write(wbuf,0,wbuf.Length);
				no = Total;
				//index書き込み
				byte[] ediatrr = new byte[5];
				ByteFunc.SetInt(wpos,ediatrr,0);
				wpos = wpos + wbuf.Length;
				ByteFunc.SetByte(0x00,ediatrr,4);
				m_posfs.Write(ediatrr,0,5);
				Total++;
				return no;
			}
			#endregion

			/// <summary>
			/// Creation errors are ignored and FDirName is set in every case.
			/// </summary>
			public void SetTableDir(string dn) {
				try {
					if (Directory.Exists(dn) == false) {
						Directory.CreateDirectory(dn);
					}
				} catch {
				}
				FDirName = dn;
			}

			/// <summary>
			/// Prepares a new, empty table: one DiskIdx per user column and zero records.
			/// ReadHTable does the same for an existing table and also restores Total.
			/// </summary>
			public void InitTable() {
				if (Paths != null) {
					for (int i = 0;i < (Paths.Length  - 2);i++) {
						m_dIdx.Add(new DiskIdx(i));
					}
				}
				Total = 0;
			}

			/// <summary>
			/// Lists db-0.dat, db-1.dat and so on up to the first missing number without opening
			/// streams; file k holds records k * DivDataCount through (k + 1) * DivDataCount - 1.
			/// Setting i to 1000000 ends the loop at the first gap.
			/// </summary>
			public ArrayList OpenDataFile(int mode) {
				ArrayList fsar = new ArrayList();
				if (Directory.Exists(FDirName) == true) {
					for (int i = 0;i < 999999;i++) {
						string fn = FDirName + @"\db-" + i.ToString() + ".dat";
						if (File.Exists(fn) == true) {
							DataFileInfo dfi = new DataFileInfo();
							dfi.FName = fn;
							dfi.Mode = mode;
							dfi.fs = null;
							dfi.rfs = null;
							fsar.Add(dfi);
						} else {
							i = 1000000;
						}
					}
				}
				return fsar;
			}

			/// <summary>
			/// Returns the stream of the data file holding record no, with mno = no / DivDataCount;
			/// record 250000 with DivDataCount 100000 lives in db-2.dat. Mode 0 opens read-only,
			/// mode 1 opens read-write and sets seekpos to the end, mode 2 renames the file to
			/// name$$$, keeps that copy in rfs and recreates the file empty. seekpos is set only
			/// when a stream is newly opened, so callers track offsets themselves afterwards.
			/// </summary>
			public FileStream GetDataFile(ArrayList fsar,int no,int mode,ref int seekpos,bool nflg) {
				int mno = no / JCodeRtObject.DivDataCount;
				if (mode == 0) {
					//読み込み
					if (CurrentReadDbNo != mno) {
						// Moving to another file closes the previous read stream, so a scan in
						// record order opens each file once.
						if (CurrentReadDbNo != -1) {
							DataFileInfo dfi = (DataFileInfo)fsar[CurrentReadDbNo];
							dfi.fs.Close();
							dfi.fs = null;
						}
						CurrentReadDbNo = mno;
					}
					if (mno < fsar.Count) {
						DataFileInfo dfi = (DataFileInfo)fsar[mno];
						if (dfi.fs == null) {
							dfi.fs = new FileStream(dfi.FName,FileMode.Open,FileAccess.Read);
							seekpos = 0;
						}
						return dfi.fs;
					}
					// A record beyond the last data file gives null and clears the read cursor.
					CurrentReadDbNo = -1;
				} else { 
					//書き込み
					if (CurrentWriteDbNo != mno) {
						if (CurrentWriteDbNo != -1) {
							DataFileInfo dfi = (DataFileInfo)fsar[CurrentWriteDbNo];
							dfi.fs.Close();
							dfi.fs = null;
						}
						CurrentWriteDbNo = mno;
					}
					if (mno < fsar.Count) {
						DataFileInfo dfi = (DataFileInfo)fsar[mno];
						// Append mode reuses an already open stream and only reports the end
						// offset on first opening.
						if (mode == 1) {
							if (dfi.fs == null) {
								dfi.fs = new FileStream(dfi.FName,FileMode.Open,FileAccess.ReadWrite);
								seekpos = (int)dfi.fs.Seek(0,SeekOrigin.End);
							}
							return dfi.fs;
						} else if (mode == 2) {
							if (dfi.fs == null) {
								if (File.Exists(dfi.FName + "$$$") == true) {
									File.Delete(dfi.FName + "$$$");
								}
								File.Move(dfi.FName,dfi.FName + "$$$");
								dfi.rfs = new FileStream(dfi.FName + "$$$",FileMode.Open,FileAccess.Read);
								dfi.fs = new FileStream(dfi.FName,FileMode.Create,FileAccess.ReadWrite);
								seekpos = 0;
								return dfi.fs;
							}
						}
					} else {
						// With nflg a record past the last file creates db-mno.dat, opens it empty
						// at offset 0 and adds it to fsar.
						if (nflg == true) {
							DataFileInfo dfi = new DataFileInfo();
							dfi.FName = FDirName + @"\db-" + mno + ".dat";
							dfi.Mode = mode;
							dfi.fs = new FileStream(dfi.FName,FileMode.Create,FileAccess.ReadWrite);	
							seekpos = 0;
							fsar.Add(dfi);
							return dfi.fs;
						}
					}
				}
				return null;
			}

			/// <summary>
			/// Returns the $$$ copy opened by mode 2, from which Commit reads the old records while
			/// it writes the new file.
			/// </summary>
			public FileStream GetDataReadFile(ArrayList fsar,int no) {
				int mno = no / JCodeRtObject.DivDataCount;
				DataFileInfo dfi = (DataFileInfo)fsar[mno];
				return (dfi.rfs);
			}

			/// <summary>
			/// Finishes a mode-2 rewrite: closes the new file and the $$$ copy, deletes the copy
			/// and clears the write cursor so the next GetDataFile call opens afresh.
			/// </summary>
			public void CloseDataReadFile(ArrayList fsar,int no) {
				int mno = no / JCodeRtObject.DivDataCount;
				DataFileInfo dfi = (DataFileInfo)fsar[mno];
				if (dfi.fs != null) {
					dfi.fs.Close();
					dfi.fs = null;
					if (dfi.rfs != null) {
						dfi.rfs.Close();
						if (File.Exists(dfi.FName + "$$$") == true) {
							File.Delete(dfi.FName + "$$$");
						}
						dfi.rfs = null;
					}
					this.CurrentWriteDbNo = -1;
				}
			}

			/// <summary>
			/// Closes whatever the read and write cursors still hold and deletes a leftover $$$
			/// copy; fsar must be the list that GetDataFile used.
			/// </summary>
			public void CloseDataFile(ArrayList fsar) {
				if (CurrentReadDbNo != -1) {
					DataFileInfo dfi = (DataFileInfo)fsar[CurrentReadDbNo];
					if (dfi.fs != null) {
						dfi.fs.Close();
						dfi.fs = null;
					}
					CurrentReadDbNo = -1;
				}
				if (CurrentWriteDbNo != -1) {
					DataFileInfo dfi = (DataFileInfo)fsar[CurrentWriteDbNo];
					if (dfi.fs != null) {
						dfi.fs.Close();
						dfi.fs = null;
					}
					if (dfi.rfs != null) {
						dfi.rfs.Close();
						if (File.Exists(dfi.FName + "$$$") == true) {
							File.Delete(dfi.FName + "$$$");
						}
						dfi.rfs = null;
					}
					CurrentWriteDbNo = -1;
				}
			}

			/// <summary>
			/// Gives each indexed column fresh in-memory tables for keys to add (m_ht) and keys to
			/// remove (m_delht); m_dIdx must already hold one entry per user column.
			/// </summary>
			public void OpenTmpFile() {
				for (int i = 0;i < (Paths.Length - 2);i++) {
					if (Htflgs[i] == true) {
						m_dIdx[i].m_ht = new HTable();
						m_dIdx[i].m_delht = new HTable();
					}
				}
			}

			/// <summary>
			/// Writes each indexed column's pending keys to tt.tmp (added) and dd.tmp (removed) in
			/// its index folder, in the key-N.kdt entry layout: 2-byte key length, key bytes,
			/// 4-byte pair count and 8 bytes per (start, end) pair. Any older file is deleted first
			/// and an empty table writes none, so SaveHTableKeys sees only this commit's changes.
			/// </summary>
			public void CloseTmpFile() {
				for (int j = 0;j < (Paths.Length - 2);j++) {
					if (Htflgs[j] == true) {
						if (Directory.Exists(FDirName + "\\" + Paths[j + 2][0]) == false) {
							Directory.CreateDirectory(FDirName + "\\" + Paths[j + 2][0]);
						}

						string fn = FDirName + "\\" + Paths[j + 2][0] + "\\tt.tmp";
						if (File.Exists(fn) == true) {
							File.Delete(fn);
						}
						if (m_dIdx[j].m_ht.hsidx.Count > 0) {
							byte[] bs = new byte[4];
							FileStream fts = new FileStream(fn,FileMode.Create,FileAccess.ReadWrite);
							for (int i = 0;i < m_dIdx[j].m_ht.hsidx.Count;i++) {
								HTable.HTableObj hto = (HTable.HTableObj)m_dIdx[j].m_ht.hsidx[i];
								byte[] dat = enc.GetBytes(hto.key);
								ByteFunc.SetShort(dat.Length,bs,0);
								fts.Write(bs,0,2);
								fts.Write(dat,0,dat.Length);

								// Count plus 8 bytes per pair; 3 pairs take 4 + 24 = 28 bytes.
								byte[] obs = new byte[hto.objs.Count * 8 + 4];
								ByteFunc.SetInt(hto.objs.Count,obs,0);
								for (int k = 0;k < hto.objs.Count;k++) {
									int[] wats = (int[])hto.objs[k];
									ByteFunc.SetInt(wats[0],obs,4 + k * 8);
									ByteFunc.SetInt(wats[1],obs,8 + k * 8);
								}
								fts.Write(obs,0,obs.Length);
							}
							fts.Close();
						}

						fn = FDirName + "\\" + Paths[j + 2][0] + "\\dd.tmp";
						if (File.Exists(fn) == true) {
							File.Delete(fn);
						}
						if (m_dIdx[j].m_delht.hsidx.Count > 0) {
							byte[] bs = new byte[4];
							FileStream fts = new FileStream(fn,FileMode.Create,FileAccess.ReadWrite);
							for (int i = 0;i < m_dIdx[j].m_delht.hsidx.Count;i++) {
								HTable.HTableObj hto = (HTable.HTableObj)m_dIdx[j].m_delht.hsidx[i];
								byte[] dat = enc.GetBytes(hto.key);
								ByteFunc.SetShort(dat.Length,bs,0);
								fts.Write(bs,0,2);
								fts.Write(dat,0,dat.Length);

								byte[] obs = new byte[hto.objs.Count * 8 + 4];
								ByteFunc.SetInt(hto.objs.Count,obs,0);
								for (int k = 0;k < hto.objs.Count;k++) {
									int[] wats = (int[])hto.objs[k];
									ByteFunc.SetInt(wats[0],obs,4 + k * 8);
									ByteFunc.SetInt(wats[1],obs,8 + k * 8);
								}
								fts.Write(obs,0,obs.Length);
							}
							fts.Close();
						}
						// Releases both HTables, so OpenTmpFile must run again before the next
						// commit.
						m_dIdx[j].OutHTable();
					}
				}
			}

			/// <summary>
			/// Unites the record lists of two entries with the same key by feeding kd1's pairs into
			/// kd's through MPosArray.AddMPosArray; the key bytes are taken from kd.
			/// </summary>
			public KdtData MargeKdtData(KdtData kd,KdtData kd1) {
				MPosArray mpa = new MPosArray();
				ArrayList opos = new ArrayList();
				for (int j = 0;j < kd.Be.Length;j++) {
					opos.Add(kd.Be[j]);
				}
				ArrayList mpos = new ArrayList();
				for (int j = 0;j < kd1.Be.Length;j++) {
					mpos.Add(kd1.Be[j]);
				}
				mpa.AddMPosArray(opos,mpos);
				KdtData nkd = new KdtData();
				nkd.Dat = kd.Dat;
				nkd.Be = new int[opos.Count][];
				for (int j = 0;j < opos.Count;j++) {
					nkd.Be[j] = (int[])opos[j];
				}
				return nkd;
			}

			/// <summary>
			/// Removes every record number named in kd1 from kd's list: a pair with end -1 names
			/// one record, otherwise each number from start to end inclusive is removed in turn.
			/// When nothing is left Be becomes null, and KdtWriter.WriteDat then leaves the key out
			/// of the index.
			/// </summary>
			public KdtData DeleteKdtData(KdtData kd,KdtData kd1) {
				MPosArray mpa = new MPosArray();
				ArrayList mpos = new ArrayList();
				for (int j = 0;j < kd.Be.Length;j++) {
					mpos.Add(kd.Be[j]);
				}
				for (int j = 0;j < kd1.Be.Length;j++) {
					if (kd1.Be[j][1] == -1) {
						mpa.DeleteMPosArray(mpos,kd1.Be[j][0]);
					} else {
						for (int k = kd1.Be[j][0];k <= kd1.Be[j][1];k++) {
							mpa.DeleteMPosArray(mpos,k);
						}
					}
				}
				KdtData nkd = new KdtData();
				nkd.Dat = kd.Dat;
				nkd.Be = null;
				if (mpos.Count > 0) {
					nkd.Be = new int[mpos.Count][];
					for (int j = 0;j < mpos.Count;j++) {
						nkd.Be[j] = (int[])mpos[j];
					}
				}
				return nkd;
			}

			/// <summary>
			/// Adds key number no to the list of every character code PpCode yields for moji; codes
			/// above 3998 share slot 3999, keeping the table at 4000 slots.
			/// </summary>
			public void TohKZenbunCode(Hashtable ht,string moji,int no) {
				PpCode pc = new PpCode(moji);
				MPosArray Mpa = new MPosArray();
				ArrayList mpos = null;
				int pcc = -1;
				while (pc.pos != -1) {
					pcc = pc.ToPCode();
					if (pcc != -1) {
						if (pcc > 3998) {
							//Asc0
							pcc = 3999;
						}
						mpos = (ArrayList)ht[pcc];
						if (mpos == null) {
							mpos = new ArrayList();
						}
						Mpa.AddMPosArray(mpos,no);
						ht[pcc] = mpos;
					}
				}
			}

			/// <summary>
			/// Builds key.kzb for one index folder. Key entries are numbered in reading order (m),
			/// which is also their key.kps order because KdtWriter writes both together. The file
			/// starts with 4000 four-byte offsets, one per character code, followed for each code
			/// by a 4-byte count and 8-byte (start, end) pairs of key numbers; a code with no keys
			/// gets count 0.
			/// </summary>
			public void TohKZenbun(string dn,string zname) {
				byte[] bs = new byte[8];
				byte[] dat = null;
				ByteFunc bf = new ByteFunc();
				//code,ipos idx
				Hashtable ht = new Hashtable();
				Encoding enc = Encoding.GetEncoding("shift_jis");
				int i,m,j;
				FileStream[] fss = OpenKdtFiles(dn);
				if (fss != null) {
					int lp = 0;
					m = 0;
					int len;
					string key;
					int cnt;
					for (i = 0;i < fss.Length;i++) {
						//念のため
						lp = 0;
						while (lp == 0) {
							if (fss[i].Read(bs,0,2) == 2) {
								len = ByteFunc.SubShort(bs,0);
								dat = new byte[len];
								fss[i].Read(dat,0,len);
								key = enc.GetString(dat);
								fss[i].Read(bs,0,4);
								cnt = ByteFunc.SubInt(bs,0);
								// The record list is skipped; only the key text feeds this map.
								fss[i].Seek(cnt * 8,SeekOrigin.Current);
								TohKZenbunCode(ht, key, m);
								m++;
							} else {
								lp = 1;
							}
						}
					}
				    CloseKdtFiles(fss);
					//新しいものにて作成 

					FileStream ofh = new FileStream(zname,FileMode.Create,FileAccess.ReadWrite);
					// The offset table is first written as zeros to reserve room, then rewritten
					// at the start once every section's offset is known.
					byte[] inif = new byte[4000 * 4];
					ofh.Write(inif,0,4000 * 4);
					m = 0;
					for (i = 0;i < 4000;i++) {
						int wpos = (int)ofh.Seek(0,SeekOrigin.Current);
						ByteFunc.SetInt(wpos,inif,i * 4);
						ArrayList ll = (ArrayList)ht[i];
						if (ll != null) {
							dat = new byte[4 + ll.Count * 8];
							ByteFunc.SetInt(ll.Count, dat, 0);
							for (j = 0;j < ll.Count;j++) {
								int[] wa = (int[])ll[j];
								ByteFunc.SetInt(wa[0],dat,j * 8 + 4);
								ByteFunc.SetInt(wa[1],dat,j * 8 + 8);
							}
							ofh.Write(dat,0,dat.Length);
						} else {
							ByteFunc.SetInt(0,bs,0);
							ofh.Write(bs,0,4);
						}
					}
					ofh.Seek(0,SeekOrigin.Begin);
					ofh.Write(inif,0,inif.Length);
					ofh.Close();
				}
			}

			/// <summary>
			/// Deletes old key-N.kdt$$$ copies and renames the current key-N.kdt files to them, so
			/// KdtReader can read the old index while KdtWriter creates new key-N.kdt files. Each
			/// loop stops at the first missing number.
			/// </summary>
			public void KdtBackDeleteAndMove(string dn) {
				int i;
				for (i = 0;i < 10000;i++) {
					string fn1 = dn + "\\key-" + i.ToString() + ".kdt$$$";
					if (File.Exists(fn1) == true) {
						File.Delete(fn1);
					} else {
						i = 10000;
					}
				}
				for (i = 0;i < 10000;i++) {
					string fn1 = dn + "\\key-" + i.ToString() + ".kdt";
					string fn2 = dn + "\\key-" + i.ToString() + ".kdt$$$";
					if (File.Exists(fn1) == true) {
						File.Move(fn1,fn2);
					} else {
						i = 10000;
					}
				}
			}

			/// <summary>
			/// Deletes the $$$ copies once the merge that read them has finished.
			/// </summary>
			public void KdtBackDelete(string dn) {
				int i;
				for (i = 0;i < 10000;i++) {
					string fn1 = dn + "\\key-" + i.ToString() + ".kdt$$$";
					if (File.Exists(fn1) == true) {
						File.Delete(fn1);
					} else {
						i = 10000;
					}
				}
			}

			/// <summary>
			/// For each indexed column, merges this commit's changes into its index in up to two
			/// passes, each reading the current key files (moved aside to $$$) and one temp file
			/// and writing fresh key-N.kdt files plus key.kps. dd.tmp removes record numbers first,
			/// then tt.tmp adds them. Both passes walk the two inputs together by ByteFunc.Compare
			/// on key bytes, relying on both being in the same ascending order. Temp files and
			/// backups are deleted afterwards and key.kzb is rebuilt for KZen columns.
			/// </summary>
			public void SaveHTableKeys() {
				for (int i = 0;i < (this.Paths.Length - 2);i++) {
					if (Htflgs[i] == true) {
						if (Directory.Exists(this.FDirName + "\\" + Paths[i + 2][0]) == false) {
							Directory.CreateDirectory(this.FDirName + "\\" + Paths[i + 2][0]);
						}
						//削除
						string odn = this.FDirName + "\\" + Paths[i + 2][0] + "\\key.kps";
						string fn = this.FDirName + "\\" + Paths[i + 2][0] + "\\dd.tmp";
						if (File.Exists(fn) == true) {
							//ファイル退避
							KdtBackDeleteAndMove(this.FDirName + "\\" + Paths[i + 2][0]);
							KdtReader kr = new KdtReader(this.FDirName + "\\" + Paths[i + 2][0],".kdt$$$",0);
							KdtReader kdr = new KdtReader(fn,"",1);
							KdtWriter kw = new KdtWriter(this.FDirName + "\\" + Paths[i + 2][0],odn);
							KdtData pdat = kr.ReadDat();
							KdtData ddat = kdr.ReadDat();
							//Merge
							int lpflg = 0; 
							// seekf shows which inputs are exhausted: -1 neither, 0 the old index,
							// 1 dd.tmp, 2 both, which ends the loop.
							while (lpflg == 0) {
								int seekf = -1;
								if (pdat == null) {
									seekf = 0;
								}
								if (ddat == null) {
									if (seekf == 0) {
										seekf = 2;
									} else {
										seekf = 1;
									}
								}
								if (seekf == -1) {
									int cmpf = ByteFunc.Compare(pdat.Dat,ddat.Dat);
									// A key only in the old index is copied, a key only in dd.tmp
									// is passed over, and a key in both keeps the old entry minus
									// the removed record numbers.
									if (cmpf < 0) {
										kw.WriteDat(pdat);
										pdat = kr.ReadDat();
									} else if (cmpf > 0) {
										ddat = kdr.ReadDat();
									} else if (cmpf == 0) {
										KdtData kd = DeleteKdtData(pdat,ddat);
										kw.WriteDat(kd);
										pdat = kr.ReadDat();
										ddat = kdr.ReadDat();
									}		
								} else if (seekf == 0) {
									// Once the old index runs out, the remaining dd.tmp entries
									// are written as they are.
									kw.WriteDat(ddat);
									ddat = kdr.ReadDat();
								} else if (seekf == 1) {
									kw.WriteDat(pdat);
									pdat = kr.ReadDat();
								} else if (seekf == 2) {
									lpflg = 1;
								}
							}
							kw.Close();
							kr.Close();
							kdr.Close();
						}
						//テンポラリキー配列を追加	tt.tmp
						fn = this.FDirName + "\\" + Paths[i + 2][0] + "\\tt.tmp";
						if (File.Exists(fn) == true) {
							//ファイル退避
							KdtBackDeleteAndMove(this.FDirName + "\\" + Paths[i + 2][0]);
							KdtReader kr = new KdtReader(this.FDirName + "\\" + Paths[i + 2][0],".kdt$$$",0);
							KdtReader kdr = new KdtReader(fn,"",1);
							KdtWriter kw = new KdtWriter(this.FDirName + "\\" + Paths[i + 2][0],odn);
							KdtData pdat = kr.ReadDat();
							KdtData ddat = kdr.ReadDat();
							//Merge
							int lpflg = 0; 
							while (lpflg == 0) {
								int seekf = -1;
								if (pdat == null) {
									seekf = 0;
								}
								if (ddat == null) {
									if (seekf == 0) {
										seekf = 2;
									} else {
										seekf = 1;
									}
								}
								if (seekf == -1) {
									// Keys in only one input are copied and keys in both get their
									// record lists united, so the result holds every key of both
									// in order.
									int cmpf = ByteFunc.Compare(pdat.Dat,ddat.Dat);
									if (cmpf < 0) {
										kw.WriteDat(pdat);
										pdat = kr.ReadDat();
									} else if (cmpf > 0) {
										kw.WriteDat(ddat);
										ddat = kdr.ReadDat();
									} else if (cmpf == 0) {
										KdtData kd = MargeKdtData(pdat,ddat);
										kw.WriteDat(kd);
										pdat = kr.ReadDat();
										ddat = kdr.ReadDat();
									}		
								} else if (seekf == 0) {
									kw.WriteDat(ddat);
									ddat = kdr.ReadDat();
								} else if (seekf == 1) {
									kw.WriteDat(pdat);
									pdat = kr.ReadDat();
								} else if (seekf == 2) {
									lpflg = 1;
								}
							}
							kw.Close();
							kr.Close();
							kdr.Close();
						}
						//削除
						fn = this.FDirName + "\\" + Paths[i + 2][0] + "\\tt.tmp";
						if (File.Exists(fn) == true) {
							File.Delete(fn);
						}
						KdtBackDelete(this.FDirName + "\\" + Paths[i + 2][0]);
						//削除
						fn = this.FDirName + "\\" + Paths[i + 2][0] + "\\dd.tmp";
						if (File.Exists(fn) == true) {
							File.Delete(fn);
						}
						// key.kzb is rebuilt only when key-0.kdt exists, that is when the column
						// has at least one index file.
						if (Kzflgs[i] == true) {
							if (File.Exists(FDirName + "\\" + Paths[i + 2][0] + "\\key-0.kdt") == true) {
								string zname = FDirName + "\\" + Paths[i + 2][0] + "\\key.kzb";
								if (File.Exists(zname) == true) {
									File.Delete(zname);
								}
								TohKZenbun(this.FDirName + "\\" + Paths[i + 2][0],zname);
							}
						}
					}
				}
			}

			/// <summary>
			/// Loads an existing table: one DiskIdx per user column and Total from the size of
			/// dat.dps at 5 bytes per record. When dat.dps is missing but data files exist, it is
			/// rebuilt by reading every record in order and writing its offset within its data file
			/// and the flag byte from its body.
			/// </summary>
			public void ReadHTable() {
				if (Paths != null) {
					for (int i = 0;i < Paths.Length  - 2;i++) {
						m_dIdx.Add(new DiskIdx(i));
					}
					string posf = FDirName + "\\dat.dps";
					if (File.Exists(posf) == true) {
						FileInfo fi = new FileInfo(posf);
						Total = (int)(fi.Length / 5);
					} else {
						//一度はディスクの中を見る
						ArrayList fsar = OpenDataFile(0);
						if (fsar.Count > 0) {
							//データファイルポジションを更新
							m_posfs = new FileStream(posf,FileMode.Create,FileAccess.ReadWrite);
							int no = 0;
							byte[] bs = new byte[4];
							byte[] lns = new byte[5];
							byte[] dat = null;
							int sno = 0;
							int mlp = 0;
							while (mlp == 0) {
								// GetDataFile resets sno to 0 whenever it opens the next data
								// file, so offsets restart per file, just as Commit writes them.
								FileStream fs = GetDataFile(fsar,no,0,ref sno,false);
								if (fs != null) {
									int rcnt = fs.Read(bs,0,4);
									if (rcnt == 4) {
										ByteFunc.SetInt(sno,lns,0);
										sno += rcnt;
										int dlen = ByteFunc.SubInt(bs,0);
										dat = new byte[dlen];
										fs.Read(dat,0,dlen);
										// dat is the body after the 4-byte length, so dat[2] is
										// the flag byte after the 2-byte field count.
										lns[4] = dat[2];
										m_posfs.Write(lns,0,5);
										sno += dlen;
										no++;
									} else {
										mlp = 1;
									}
								} else {
									mlp = 1;
								}
							}
							m_posfs.Close();
							CloseDataFile(fsar);
							Total = no;
						}
					}
				}
			}

			/// <summary>
			/// Unlike GetKeyNo it also searches indexes 0 and 1.
			/// </summary>
			public int GetTagNo(string[][] paths,string tag) {
				for (int i = 0;i < paths.Length;i++) {
					if (paths[i][0] == tag) {
						return i;
					}
				}
				return -1;
			}

			//引数を見て、指定された項目の値を配列に格納
			public string[] MakeData(FileStream fs,int no,ref bool isdel) {
				// Reads record no: its offset from dat.dps entry no * 5, then the 4-byte length
				// and body at that offset in fs, which must be the file GetDataFile returned for
				// the same no. A body of exactly 3 bytes is Commit's tombstone and sets isdel; the
				// row returned then holds only the ID. Null fs or any read error gives null.
				string[] mdat = null;
				isdel = false;
				try {
					if (fs != null) {
						m_posfs.Seek(no * 5,SeekOrigin.Begin);
						byte[] bs = new byte[4];
						m_posfs.Read(bs,0,4);
						int pos = ByteFunc.SubInt(bs,0);
						fs.Seek(pos,SeekOrigin.Begin);
						fs.Read(bs,0,4);
						int len = ByteFunc.SubInt(bs,0);
						byte[] dat = new byte[len];
						fs.Read(dat,0,len);
						//削除フラグ確認
						if (len == 3) {
							isdel = true;
						}
						mdat = CreateDatBase(no);
						ReadLineBuf(dat,mdat,enc);
						
					}
				} catch {
				}
				return mdat;
			}

			/// <summary>
			/// Projects a full row onto the columns listed in gar; gar {0, 1, 4} gives {Upd, ID,
			/// column 4}. The result is null when every projected user column (index 2 on) is
			/// empty, which drops tombstones and rows with nothing to show.
			/// </summary>
			public string[] SetOutData(int[] gar,string[] gdat) {
				string[] odat = new string[gar.Length];
				int fli =0;
				for (int i = 0;i < gar.Length;i++) {
					odat[i] = gdat[gar[i]];
					if (i > 1) {
						if (odat[i] != "") {
							fli = 1;
						}
					}
				}
				if (fli == 0) {
					odat = null;
				}
				return odat;
			}

			/// <summary>
			/// Maps each requested column to its index in this table's row, keeping 0 and 1 for the
			/// system columns; an unknown code maps to -1. fpath is not read.
			/// </summary>
			public int[] GetArrayNo( string[][] fpath, string[][] paths) {
				int[] gar = new int[paths.Length];
				gar[0] = 0;
				gar[1] = 1;
				for (int i = 2;i < paths.Length;i++) {
					gar[i] = GetKeyNo(paths[i][0]);
				}
				return gar;
			}

			/// <summary>
			/// Scans records 0 to Total - 1 in order. Without paths it returns full rows and skips
			/// tombstones; with paths it returns projected rows and skips those SetOutData nulls.
			/// max -1 means no limit, otherwise the scan stops once max rows are collected. Returns
			/// null when nothing is found; m_posfs must be open.
			/// </summary>
			public string[][] ReadDatas(string[][] paths,int max) {
				string[][] odat = null;
				if (paths == null) {
					ArrayList aresl = new ArrayList();
					try {
						ArrayList fsar = OpenDataFile(0);
						for (int i = 0;i < Total;i++) {
							int sno = -1;
							FileStream fs = GetDataFile(fsar,i,0,ref sno,false);
							bool isdel = false;
							string[] gdat = MakeData(fs,i,ref isdel);
							if (isdel == false) {
								aresl.Add(gdat);
								if (max != -1) {
									if (aresl.Count >= max) {
										i = Total;
									}
								}
							}
						}
						CloseDataFile(fsar);
						if (aresl.Count > 0) {
							odat = new string[aresl.Count][];
							for (int i = 0;i < aresl.Count;i++) {
								odat[i] = (string[])aresl[i];
							}
						}
					} catch {
					}
				} else {
					int[] gar = GetArrayNo(null,paths);
					ArrayList aresl = new ArrayList();
					ArrayList fsar = OpenDataFile(0);
					for (int i = 0;i < Total;i++) {
						int sno = -1;
						FileStream fs = GetDataFile(fsar,i,0,ref sno,false);
						bool isdel = false;
						string[] gdat = MakeData(fs,i,ref isdel);
						string[] odats = SetOutData(gar,gdat);
						if (odats != null) {
							aresl.Add(odats);
							if (max != -1) {
								if (aresl.Count >= max) {
									i = Total;								
								}
							}
						}
					}
					CloseDataFile(fsar);
					if (aresl.Count > 0) {
						odat = new string[aresl.Count][];
						for (int i = 0;i < aresl.Count;i++) {
							odat[i] = (string[])aresl[i];
						}
					}
				}
				return odat;
			}

			public void DeleteMPosArray(string[] dat,int no) {
				for (int i = 0;i < (dat.Length - 2);i++) {
					if (this.Htflgs[i] == true) {
						string hash = dat[i + 2];
						string[] chars = hash.Split('\t');
						for (int j = 0;j < chars.Length;j++) {
						}
					}
				}
			}

			/// <summary>
			/// When NoDeleteFlg is set, reads dat.dps flag bytes from record dno on and returns the
			/// first record whose flag bm_qus reports set at position 0, moving dno past it so
			/// later calls continue from there. Otherwise, or when none is found, returns -1.
			/// </summary>
			public int GetDeleteNo(ref int dno) {
				if (NoDeleteFlg == true) {
					m_posfs.Seek(dno * 5 + 4,SeekOrigin.Begin);
					byte[] bf = new byte[1];
					ByteFunc cbf = new ByteFunc();
					for (int i = dno;i < Total;i++) {
						m_posfs.Read(bf,0,1);
						if (cbf.bm_qus(bf,0) == 1) {
							dno = i + 1;
							return i;
						}
					}
					NoDeleteFlg = true;
				}
				return -1;
			}
			#endregion
			
			#region　索引ファイルアクセス（インデックス検索）

			/// <summary>
			/// Reads the key text of index entry mp: its key.kps entry gives the kdt file (returned
			/// in fsno) and offset, where a 2-byte length and the key bytes follow. The kdt stream
			/// is left just after the key, at the entry's 4-byte record count.
			/// </summary>
			public string GetKeyValue(FileStream ms,FileStream[] fss,int mp,ref int fsno) {
				byte[] bs = new byte[8];
				ms.Seek(mp * 8,SeekOrigin.Begin);
				ms.Read(bs,0,8);
				fsno = ByteFunc.SubInt(bs,0);
				int pos = ByteFunc.SubInt(bs,4);
				fss[fsno].Seek(pos,SeekOrigin.Begin);
				fss[fsno].Read(bs,0,2);
				int len = ByteFunc.SubShort(bs,0);
				byte[] dat = new byte[len];
				fss[fsno].Read(dat,0,len);
				string ss = ByteFunc.SubString(dat,0,len);
				return ss;
			}

			/// <summary>
			/// Searches the key-ordered key.kps for dat, comparing with Regcmp.miRegcmp. It halves
			/// [sp, ep] while the range spans 64 or more entries, then scans the rest linearly; a
			/// 1000-entry file starts with ep 999 and probes entry 499 first. Returns the entry on
			/// a match (also in no), -2 with no at the first larger key when dat falls between
			/// keys, and -1 for an empty file or when no key in the final window is larger. On a
			/// match fss[fsno] sits at the record count, which callers read next.
			/// </summary>
			public int GetFirstKey(FileStream ms,FileStream[] fss,Regcmp reg,string dat,ref int no,ref int fsno) {
				int sp = 0;
				int ep = 0;
				string gdat = "";
				int fl;
				int mlo;
				if (ms.Length == 0) {
					return -1;
				}
				//ファイルのレコード数を求める。
				ep = (int)ms.Length / 8 - 1;
				mlo = 0;
				while (mlo == 0) {
					if ((ep - sp) < 64) {
						mlo = 1;
					} else {
						int ip = sp + (ep - sp) / 2;
						gdat = GetKeyValue(ms,fss,ip,ref fsno);
						fl = reg.miRegcmp(gdat,dat);
						if (fl == 0) {
							no = ip;
							return ip;
						} else if (fl > 0) {
							ep = ip;
						} else {
							sp = ip;
						}
					}
				}
				for( int i = sp;i < ep + 1;i++ ) {
					gdat = GetKeyValue(ms,fss,i,ref fsno);
					fl = reg.miRegcmp(gdat,dat);
					if (fl == 0) {
						no = i;
						return i;
					} else if (fl > 0) {
						no = i;
						return -2;
					}
				}
				return -1;
			}

			/// <summary>
			/// Returns one record number for a value: the start of the first pair of the matching
			/// entry, or -1. Without * or ? it uses the binary search. With them it scans each kdt
			/// file up to its first matching key that has records, so a match in a later file
			/// replaces one from an earlier file.
			/// </summary>
			public int Inq(FileStream kpfs,int kno,string dat) {
					int ret = -1;
				if (kpfs != null) {
					FileStream[] pfss = OpenKdtFiles(FDirName + "\\" + Paths[kno][0]);
					if (pfss != null) {
					Regcmp reg = new Regcmp();
					ByteFunc bf = new ByteFunc();
					byte[] bs = new byte[4];
					byte[] obuf = null;
					char[] ws = "*?".ToCharArray();
					int idx = dat.IndexOfAny(ws);
					if (idx == -1) {
						int lp = -1;
						int fsno = -1;
						if (GetFirstKey(kpfs,pfss,reg,dat,ref lp,ref fsno) > -1) {
							pfss[fsno].Read(bs,0,4);
							int dco = ByteFunc.SubInt(bs,0);
							if (dco > 0) {
								obuf = new byte[dco * 8];
								pfss[fsno].Read(obuf,0,dco * 8);
								ret = ByteFunc.SubInt(obuf,0);
							}
						}
					} else {
						for (int ijj = 0;ijj < pfss.Length;ijj++) {
							int ijk = 0;
							while (ijk == 0) {
								int rcnt = pfss[ijj].Read(bs,0,2);
								if (rcnt == 2) {
									int len = ByteFunc.SubShort(bs,0);
									obuf = new byte[len];
									pfss[ijj].Read(obuf,0,len);
									string ss = ByteFunc.SubString(obuf,0,len);
									if (reg.miRegcmp(dat,ss) == 0) {
										pfss[ijj].Read(bs,0,4);
										int kco = ByteFunc.SubInt(bs,0);
										if (kco > 0) {
											obuf = new byte[kco * 8];
											pfss[ijj].Read(obuf,0,kco * 8);
											ret = ByteFunc.SubInt(obuf,0);
											ijk = 1;
										}
									} else {
										pfss[ijj].Read(bs,0,4);
										int kco = ByteFunc.SubInt(bs,0);
										if (kco > 0) {
											obuf = new byte[kco * 8];
											pfss[ijj].Read(obuf,0,kco * 8);
										}
									}
								} else {
									ijk = 1;
								}
							}
						}
					}
					CloseKdtFiles(pfss);
				}
				}
				return ret;
			}

			/// <summary>
			/// Walks the (start, end) pairs in buf, end -1 meaning one record, and returns the
			/// first record number set in kmap, or -1.
			/// </summary>
			public int QusHit(ByteFunc bf,byte[] kmap,byte[] buf,int ocnt) {
				for (int i = 0; i < ocnt;i++) {
					int ss = ByteFunc.SubInt(buf,i * 8);
					int ee = ByteFunc.SubInt(buf,i * 8 + 4);
					if (ee == -1) {
						if (bf.bm_qus(kmap,ss) == 1) {
							return ss;
						}
					} else {
						for (int j = ss;j <= ee;j++) {
							if (bf.bm_qus(kmap,j) == 1) {
								return j;
							}
						}
					}
				}
				return -1;
			}

			/// <summary>
			/// Same lookup as the other Inq, but a record only counts when kmap has it set, so a
			/// key shared by many records resolves to one that also passed an earlier search.
			/// </summary>
			public int Inq(FileStream kpfs,int kno,string dat,byte[] kmap) {
				int ret = -1;
				if (kpfs != null) {
					FileStream[] pfss = OpenKdtFiles(FDirName + "\\" + Paths[kno][0]);
					if (pfss != null) {
					Regcmp reg = new Regcmp();
					ByteFunc bf = new ByteFunc();
					byte[] bs = new byte[4];
					byte[] obuf = null;
					char[] ws = "*?".ToCharArray();
					int idx = dat.IndexOfAny(ws);
					if (idx == -1) {
						int lp = -1;
						int fsno = -1;
						if (GetFirstKey(kpfs,pfss,reg,dat,ref lp,ref fsno) > -1) {
							pfss[fsno].Read(bs,0,4);
							int dco = ByteFunc.SubInt(bs,0);
							if (dco > 0) {
								obuf = new byte[dco * 8];
								pfss[fsno].Read(obuf,0,dco * 8);
								ret = QusHit(bf,kmap,obuf,dco);
							}
						}
					} else {
						for (int ijj = 0;ijj < pfss.Length;ijj++) {
							int ijk = 0;
							while (ijk == 0) {
								int rcnt = pfss[ijj].Read(bs,0,2);
								if (rcnt == 2) {
									int len = ByteFunc.SubShort(bs,0);
									obuf = new byte[len];
									pfss[ijj].Read(obuf,0,len);
									string ss = ByteFunc.SubString(obuf,0,len);
									if (reg.miRegcmp(dat,ss) == 0) {
										pfss[ijj].Read(bs,0,4);
										int kco = ByteFunc.SubInt(bs,0);
										if (kco > 0) {
											obuf = new byte[kco * 8];
											pfss[ijj].Read(obuf,0,kco * 8);
											int hit = QusHit(bf,kmap,obuf,kco);
											if (hit > -1) {
												ret = hit;
												ijk = 1;
											}
										}
									} else {
										pfss[ijj].Read(bs,0,4);
										int kco = ByteFunc.SubInt(bs,0);
										if (kco > 0) {
											obuf = new byte[kco * 8];
											pfss[ijj].Read(obuf,0,kco * 8);
										}
									}
								} else {
									ijk = 1;
								}
							}
						}
					}
					CloseKdtFiles(pfss);
				}
				}
				return ret;
			}

			/// <summary>
			/// Builds a bitmap large enough for total entries from (start, end) pairs; total 20
			/// takes (20 - 1) / 8 + 1 = 3 bytes.
			/// </summary>
			public byte[] MakeKzMap(ByteFunc bf,int total,byte[] sbuf,int cnt) {
				byte[] map = new byte[(total - 1) / 8 + 1];
				for (int i = 0;i < cnt;i++) {
					int ss = ByteFunc.SubInt(sbuf,i * 8);
					int ee = ByteFunc.SubInt(sbuf,i * 8 + 4);
					if (ee == -1) {
						bf.bm_set(map,ss);
					} else {
						for (int j = ss;j <= ee;j++) {
							bf.bm_set(map,j);
						}
					}
				}
				return map;
			}
			/// <summary>
			/// Narrows a leading-wildcard search with key.kzb: wildcards are stripped from moji,
			/// and for each character code the map of key entries containing it is ANDed into the
			/// result. Returns null without key.kzb or when moji yields no code, and the caller
			/// then checks every key. total is the number of key.kps entries, so the map is over
			/// key entries, not records.
			/// </summary>
			public byte[] GetKzMap(ByteFunc bf,int kno,int total,string moji) {
				byte[] qmap = null;
				string zname = FDirName + "\\" + Paths[kno][0] + "\\key.kzb";
				if (File.Exists(zname) == true) {
					moji = moji.Replace("*","").Replace("?","");
					byte[] bs = new byte[4];
					byte[] dat = null;
					FileStream fs = new FileStream(FDirName + "\\" + Paths[kno][0] + "\\key.kzb",FileMode.Open,FileAccess.Read);
					PpCode pp = new PpCode(moji);
					while (pp.pos != -1) {
						int pcc = pp.ToPCode();
						if (pcc != -1) {
							if (pcc > 3998) {
								pcc = 3999;
							}
							// Jump to the code's slot in the 4000-entry offset table, then to its
							// list of key-entry pairs.
							fs.Seek(pcc * 4,SeekOrigin.Begin);
							fs.Read(bs,0,4);
							int pos = ByteFunc.SubInt(bs,0);
							fs.Seek(pos,SeekOrigin.Begin);
							fs.Read(bs,0,4);
							int cnt = ByteFunc.SubInt(bs,0);
							dat = new byte[cnt * 8];
							fs.Read(dat,0,cnt * 8);
							if (qmap == null) {
								qmap = MakeKzMap(bf,total,dat,cnt);
							} else {
								byte[] map = MakeKzMap(bf,total,dat,cnt);
								bf.bm_and(qmap,map,0);
							}
						}
					}
					fs.Close();
				}
				return qmap;
			}

			//対象配列作成
			public FileStream[] OpenKdtFiles(string dn) {
				// Opens key-0.kdt, key-1.kdt and so on up to the first missing number; null when
				// there is none, which the searches treat as an empty index. Each stream must be
				// closed through CloseKdtFiles.
				FileStream[] fss = null;
				int i;
				int len = 0;
				for (i = 0;i < 10000;i++) {
					string fn = dn + "\\key-" + i.ToString() + ".kdt";
					if (File.Exists(fn) == true) {
						len++;
					} else {
						i = 10000;
					}
				}
				if (len > 0) {
					fss = new FileStream[len];
					for (i = 0;i < len;i++) {
						string fn = dn + "\\key-" + i.ToString() + ".kdt";
						fss[i] = new FileStream(fn,FileMode.Open,FileAccess.Read);
					}
				}
				return (fss);
			}

			public void CloseKdtFiles(FileStream[] fss) {
				for (int i = 0;i < fss.Length;i++) {
					fss[i].Close();
					fss[i] = null;
				}
			}

			/// <summary>
			/// Returns a bitmap of Total bits marking records whose key in column kno matches dat,
			/// or null when the column has no index. No wildcard uses the binary search; a first
			/// wildcard after the start uses the text before it as a prefix and walks forward; *
			/// alone takes every key; a leading wildcard checks only keys preselected by GetKzMap,
			/// or all keys without it. Matching pairs mark one record (end -1) or start to end
			/// inclusive.
			/// </summary>
			public byte[] Kensaku(FileStream kpfs,int kno,string dat) {
				byte[] orslt = null;
				if (kpfs != null) {
					//データ数
					int dno = (int)kpfs.Length / 8;
					FileStream[] pfss = OpenKdtFiles(FDirName + "\\" + Paths[kno][0]);
					if (pfss != null) {
						orslt = new byte[(Total - 1) / 8 + 1];
						Regcmp reg = new Regcmp();
						ByteFunc bf = new ByteFunc();
						byte[] bs = new byte[8];
						byte[] obuf = null;
						char[] ws = "*?".ToCharArray();
						int idx = dat.IndexOfAny(ws);
						int i,j,k;
						if (idx == -1) {
							int lp = -1;
							int fsno = -1;
							if (GetFirstKey(kpfs,pfss,reg,dat,ref lp,ref fsno) > -1) {
								//アクセスリストを読む
								pfss[fsno].Read(bs,0,4);
								int cnt = ByteFunc.SubInt(bs,0);
								if (cnt > 0) {
									obuf = new byte[cnt * 8];
									pfss[fsno].Read(obuf,0,cnt * 8);
									//マップにセット
									for (i = 0;i < cnt;i++) {
										int ss = ByteFunc.SubInt(obuf,i * 8);
										int ee = ByteFunc.SubInt(obuf,i * 8 + 4);
										if (ee == -1) {
											bf.bm_set(orslt,ss);
										} else {
											for (j = ss;j <= ee;j++) {
												bf.bm_set(orslt,j);
											}
										}
									}
								}
							}
						} else if (idx > 0) {
							// For ab*c this searches for ab, then reads entries while they match
							// ab* and marks those that also match ab*c. lp is set even when ab
							// itself is absent (-2), pointing at the first larger key.
							string pdat = dat.Substring(0,idx);
							int lp = -1;
							int fsno = -1;
							GetFirstKey(kpfs,pfss,reg,pdat,ref lp,ref fsno);
							if (lp > -1) {
								//該当データの開始位置について
								//次の文字まで読み込んでいく。
								string ckey = pdat + "*";
								for (i = lp;i < kpfs.Length / 8;i++) {
									kpfs.Seek(i * 8,SeekOrigin.Begin);
									kpfs.Read(bs,0,8);
									fsno = ByteFunc.SubInt(bs,0);
									k = ByteFunc.SubInt(bs,4);
									pfss[fsno].Seek(k,SeekOrigin.Begin);
									if (pfss[fsno].Read(bs,0,2) == 2) {
										int len = ByteFunc.SubShort(bs,0);
										obuf = new byte[len];
										pfss[fsno].Read(obuf,0,len);
										string hdat = ByteFunc.SubString(obuf,0,len);
										if (reg.miRegcmp(ckey,hdat) == 0) {
											if (reg.miRegcmp(dat,hdat) == 0) {
												pfss[fsno].Read(bs,0,4);
												int cnt = ByteFunc.SubInt(bs,0);
												if (cnt > 0) {
													obuf = new byte[cnt * 8];
													pfss[fsno].Read(obuf,0,cnt * 8);
													//マップにセット
													for (j = 0;j < cnt;j++) {
														int ss = ByteFunc.SubInt(obuf,j * 8);
														int ee = ByteFunc.SubInt(obuf,j * 8 + 4);
														if (ee == -1) {
															bf.bm_set(orslt,ss);
														} else {
															for (k = ss;k <= ee;k++) {
																bf.bm_set(orslt,k);
															}
														}
													}
												}
											} else {
												//該当データいがいは読み飛ばす
												pfss[fsno].Read(bs,0,4);
												int cnt = ByteFunc.SubInt(bs,0);
												if (cnt > 0) {
													obuf = new byte[cnt * 8];
													pfss[fsno].Read(obuf,0,cnt * 8);
												}
											}
										} else {
											// Keys are sorted, so the first key outside the prefix
											// ends the scan; setting i to the last index exits
											// after this step.
											i = (int)kpfs.Length / 8 - 1;
										}
									} else {
										i = (int)kpfs.Length / 8 - 1;
									}
								}
							}
						} else if (dat == "*") {
							for (i = 0;i < pfss.Length;i++) {
								int ijk = 0;
								while (ijk == 0) {
									int rcnt = pfss[i].Read(bs,0,2);
									if (rcnt == 2) {
										int len = ByteFunc.SubShort(bs,0);
										// The key text is not needed when every key is taken, so
										// it is skipped.
										pfss[i].Seek(len,SeekOrigin.Current);
											pfss[i].Read(bs,0,4);
											int cnt = ByteFunc.SubInt(bs,0);
											if (cnt > 0) {
												obuf = new byte[cnt * 8];
												pfss[i].Read(obuf,0,cnt * 8);
												//マップにセット
												for (j = 0;j < cnt;j++) {
													int ss = ByteFunc.SubInt(obuf,j * 8);
													int ee = ByteFunc.SubInt(obuf,j * 8 + 4);
													if (ee == -1) {
														bf.bm_set(orslt,ss);
													} else {
														for (k = ss;k <= ee;k++) {
															bf.bm_set(orslt,k);
														}
													}
												}
											}
									} else {
										ijk = 1;
									}
								}
							}
						} else {
							//最初の文字のチェック
							byte[] qmap = GetKzMap(bf,kno,dno,dat);
							if (qmap == null) {
								for (i = 0;i < pfss.Length;i++) {
									int ijk = 0;
									while (ijk == 0) {
										int rcnt = pfss[i].Read(bs,0,2);
										if (rcnt == 2) {
											int len = ByteFunc.SubShort(bs,0);
											obuf = new byte[len];
											pfss[i].Read(obuf,0,len);
											string ss = ByteFunc.SubString(obuf,0,len);
											if (reg.miRegcmp(dat,ss) == 0) {
												pfss[i].Read(bs,0,4);
												int cnt = ByteFunc.SubInt(bs,0);
												if (cnt > 0) {
													obuf = new byte[cnt * 8];
													pfss[i].Read(obuf,0,cnt * 8);
													for (j = 0;j < cnt;j++) {
														int ss1 = ByteFunc.SubInt(obuf,j * 8);
														int ee = ByteFunc.SubInt(obuf,j * 8 + 4);
														if (ee == -1) {
															bf.bm_set(orslt,ss1);
														} else {
															for (k = ss1;k <= ee;k++) {
																bf.bm_set(orslt,k);
															}
														}
													}
												}
											} else {
												pfss[i].Read(bs,0,4);
												int cnt = ByteFunc.SubInt(bs,0);
												if (cnt > 0) {
													obuf = new byte[cnt * 8];
													pfss[i].Read(obuf,0,cnt * 8);
												}
											}
										} else {
											ijk = 1;
										}
									}
								}
							} else {
								// Only key entries set in qmap are read, each through its key.kps
								// entry, and each is still checked against the full pattern.
								for (i = 0;i < dno;i++) {
									if (bf.bm_qus(qmap,i) == 1) {
										kpfs.Seek(i * 8,SeekOrigin.Begin);
										kpfs.Read(bs,0,8);
										int fsno = ByteFunc.SubInt(bs,0);
										int pos = ByteFunc.SubInt(bs,4);
										pfss[fsno].Seek(pos,SeekOrigin.Begin);
										pfss[fsno].Read(bs,0,2);
										int len = ByteFunc.SubShort(bs,0);
										obuf = new byte[len];
										pfss[fsno].Read(obuf,0,len);
										string ss = ByteFunc.SubString(obuf,0,len);
										if (reg.miRegcmp(dat,ss) == 0) {
											pfss[fsno].Read(bs,0,4);
											int cnt = ByteFunc.SubInt(bs,0);
											if (cnt > 0) {
												obuf = new byte[cnt * 8];
												pfss[fsno].Read(obuf,0,cnt * 8);
												//マップにセット
												for (j = 0;j < cnt;j++) {
													int ss1 = ByteFunc.SubInt(obuf,j * 8);
													int ee = ByteFunc.SubInt(obuf,j * 8 + 4);
													if (ee == -1) {
														bf.bm_set(orslt,ss1);
													} else {
														for (k = ss1;k <= ee;k++) {
															bf.bm_set(orslt,k);
														}
													}
												}
											}
										}
									}
								}
							}
						}
						CloseKdtFiles(pfss);
					}
				}
				return orslt;
			}

			/// <summary>
			/// Cuts dat to its first len characters; -1 or a len not below dat's length keeps it
			/// whole.
			/// </summary>
			public string GetLengthData(string dat,int len) {
				string ods = "";
				if (len == -1) {
					ods = dat;
				} else if (len < dat.Length) {
					ods = dat.Substring(0,len);
				} else {
					ods = dat;
				}
				return ods;
			}

			/// <summary>
			/// Returns matching key texts rather than record numbers, each cut to len characters,
			/// gathered in an HTable. An exact value comes back alone when present; otherwise kdt
			/// entries are scanned in order and collection stops once the table holds max texts.
			/// </summary>
			public string[] KeyKensaku(FileStream kpfs,int kno,string dat, int len,int max) {
				string[] orslt = null;
				if (kpfs != null) {
					FileStream[] pfss = OpenKdtFiles(FDirName + "\\" + Paths[kno][0]);
					if (pfss != null) {
						Regcmp reg = new Regcmp();
						ByteFunc bf = new ByteFunc();
						byte[] bs = new byte[4];
						byte[] obuf = null;
						char[] ws = "*?".ToCharArray();
						int idx = dat.IndexOfAny(ws);
						int i,k;
						if (idx == -1) {
							int lp = -1;
							int fsno = -1;
							if (GetFirstKey(kpfs,pfss,reg,dat,ref lp,ref fsno) > -1) {
								{
									orslt = new string[1];
									orslt[0] = GetLengthData(dat,len);
								}
							}
						} else if (dat == "*") {
							HTable lt = new HTable();
							for (i = 0;i < pfss.Length;i++) {
								int ijk = 0;
								while (ijk == 0) {
									int rcnt = pfss[i].Read(bs,0,2);
									if (rcnt == 2) {
										int len1 = ByteFunc.SubShort(bs,0);
										obuf = new byte[len1];
										pfss[i].Read(obuf,0,len1);
										string ss = ByteFunc.SubString(obuf,0,len1);
										pfss[i].Read(bs,0,4);
										int cnt = ByteFunc.SubInt(bs,0);
										if (cnt > 0) {
											obuf = new byte[cnt * 8];
											pfss[i].Read(obuf,0,cnt * 8);
											lt.HTableAddObject(GetLengthData(ss,len),null);
											if (lt.hsidx.Count >= max) {
												ijk = 1;
												i = pfss.Length;
											}
										}
									} else {
										ijk = 1;
									}
								}
							}
							orslt = new string[lt.hsidx.Count];
							for (k = 0; k < lt.hsidx.Count; k++) {
								HTable.HTableObj hto = (HTable.HTableObj)lt.hsidx[k];
								orslt[k] = hto.key;
							}
						} else {
							HTable lt = new HTable();
							for (i = 0;i < pfss.Length;i++) {
								int ijk = 0;
								while (ijk == 0) {
									int rcnt = pfss[i].Read(bs,0,2);
									if (rcnt == 2) {
										int len1 = ByteFunc.SubShort(bs,0);
										obuf = new byte[len1];
										pfss[i].Read(obuf,0,len1);
										string ss = ByteFunc.SubString(obuf,0,len1);
										if (reg.miRegcmp(dat,ss) == 0) {
											pfss[i].Read(bs,0,4);
											int cnt = ByteFunc.SubInt(bs,0);
											if (cnt > 0) {
												obuf = new byte[cnt * 8];
												pfss[i].Read(obuf,0,cnt * 8);
												lt.HTableAddObject(GetLengthData(ss,len),null);
												if (lt.hsidx.Count >= max) {
													ijk = 1;
													i = pfss.Length;
												}
											}
										} else {
											pfss[i].Read(bs,0,4);
											int cnt = ByteFunc.SubInt(bs,0);
											if (cnt > 0) {
												obuf = new byte[cnt * 8];
												pfss[i].Read(obuf,0,cnt * 8);
											}
										}
									} else {
										ijk = 1;
									}
								}
							}
							orslt = new string[lt.hsidx.Count];
							for (k = 0; k < lt.hsidx.Count; k++) {
								HTable.HTableObj hto = (HTable.HTableObj)lt.hsidx[k];
								orslt[k] = hto.key;
							}
						}
						CloseKdtFiles(pfss);
					}
				}
				return orslt;
			}

			//指定された項目の最大と最小を指定して、レコードリストを作成する。
			public bool RangeCheck(string kdat,string mindat,string maxdat) {
				// Tests kdat against inclusive bounds with string.CompareTo; a null bound is open,
				// and two null bounds give false.
				if (mindat != null) {
					if (maxdat != null) {
						if ( kdat.CompareTo(mindat) >= 0 && kdat.CompareTo(maxdat) <= 0 ) {
							return true; 
						}
					} else {
						if ( kdat.CompareTo(mindat) >= 0 ) {
							return true;
						}
					}
				} else {
					if (maxdat != null) {
						if ( kdat.CompareTo(maxdat) <= 0 ) {
							return true;
						}
					}
				}
				return false;
			}

			/// <summary>
			/// Last entry number of key.kps, -1 when empty.
			/// </summary>
			public int GetMaxNo(FileStream ms) {
				//ファイルのレコード数を求める。
				int ml = (int)ms.Length / 8 - 1;
				return ml;
			}

			/// <summary>
			/// Marks the records of every key from mindat to maxdat inclusive by walking key.kps.
			/// Here ep is the first entry and sp the exclusive end: no mindat starts at 0, a found
			/// maxdat ends just after it, a maxdat between keys ends at the first larger key, and a
			/// maxdat above all keys or absent runs to the end. With keys A, C, E at 0 to 2, B to D
			/// gives ep 1 and sp 2, marking only C's records.
			/// </summary>
			public byte[] RangeKensaku(FileStream kpfs,int kno,string mindat,string maxdat) {
				byte[] orslt = null;
				if (kpfs != null) {
						int dno = (int)kpfs.Length / 8;
						//array作成
					FileStream[] pfss = OpenKdtFiles(FDirName + "\\" + Paths[kno][0]);
					if (pfss != null) {
						orslt = new byte[(Total - 1) / 8 + 1];
						Regcmp reg = new Regcmp();
						ByteFunc bf = new ByteFunc();
						byte[] bs = new byte[8];
						byte[] obuf = null;
						//文字列の検索
						int sp = -1;
						int ep = -1;
						int sfsno = -1;
						int efsno = -1;
						if (mindat != null) {
							GetFirstKey(kpfs,pfss,reg,mindat,ref ep,ref sfsno);
						} else {
							ep = 0;
						}
						if (maxdat != null) {
							int fli = GetFirstKey(kpfs,pfss,reg,maxdat,ref sp,ref efsno);
							if (fli == -1) {
								sp = GetMaxNo(kpfs) + 1;
							} else if (fli > -1) {
								sp = fli + 1;
							}
						} else {
							sp = GetMaxNo(kpfs) + 1;
						}
						int fsno = -1;
						if (ep > -1 && sp > -1) {
							for (int i = ep;i < sp;i++) {
								kpfs.Seek(i * 8,SeekOrigin.Begin);
								kpfs.Read(bs,0,8);
								fsno = ByteFunc.SubInt(bs,0);
								int pos = ByteFunc.SubInt(bs,4);
								pfss[fsno].Seek(pos,SeekOrigin.Begin);
								if (pfss[fsno].Read(bs,0,2) == 2) {
									int len = ByteFunc.SubShort(bs,0);
									obuf = new byte[len];
									pfss[fsno].Read(obuf,0,len);
										pfss[fsno].Read(bs,0,4);
										int cnt = ByteFunc.SubInt(bs,0);
										if (cnt > 0) {
											//対応のポジション
											obuf = new byte[cnt * 8];
											pfss[fsno].Read(obuf,0,cnt * 8);
											//マップにセット
											for (int j = 0;j < cnt;j++) {
												int ss = ByteFunc.SubInt(obuf,j * 8);
												int ee = ByteFunc.SubInt(obuf,j * 8 + 4);
												if (ee == -1) {
													bf.bm_set(orslt,ss);
												} else {
													for (int k = ss;k <= ee;k++) {
														bf.bm_set(orslt,k);
													}
												}
											}
										}
								}
							}
						}
						CloseKdtFiles(pfss);
					}
				}
				return orslt;
			}

			#endregion

			//提供項目と格納場所の対応表を作成する
			//保存時には変更される可能性が大。
			//index指定と、格納場所を配列に格納する。
			public int[] GetSetId(string[][] updpaths) {
				// Maps each column of updpaths to this table's column index, 0 and 1 for the
				// system columns; Commit uses it to place partial rows into full rows. Null paths
				// give null, meaning rows already come full width.
				int[] setid = null;
				if (updpaths != null) {
					setid = new int[updpaths.Length];
					setid[0] = 0;
					setid[1] = 1;
					for (int i = 2;i < updpaths.Length;i++) {
						setid[i] = GetKeyNo(updpaths[i][0]);
					}
				}
				return setid;
			}

			//ＨＴ書き込みクラス
			public class KdtData {
				/// <summary>
				/// One index entry: key bytes and their (start, end) record pairs, end -1 standing
				/// for a single record.
				/// </summary>
				public byte[] Dat;
				public int[][] Be;
				public KdtData() {
				}
			}

			/// <summary>
			/// Writes a new index in the order WriteDat is called. Entry k goes to key-N.kdt with N
			/// = k / KDMAX, so with KDMAX 1000000 entry 1000000 starts key-1.kdt, and its (file,
			/// offset) pair is appended to the key.kps stream pfs, so call order defines key.kps
			/// order. Up to 1000 kdt files can be open.
			/// </summary>
			public class KdtWriter {
				public string kdn = "";
				public int kdtno = -1;
				public FileStream pfs;
				public int wcnt = 0;
				public FileStream[] fss = new FileStream[1000];
				public int KDMAX = 1000000;

				public KdtWriter(string dn,string pname) {
					kdn = dn;
					pfs = new FileStream(pname,FileMode.Create,FileAccess.ReadWrite);
				}

				/// <summary>
				/// Entries with null Be are skipped, so keys left with no records drop out of the
				/// index.
				/// </summary>
				public void WriteDat(KdtData kd) {
					if (kd.Be != null) {
						int no = wcnt / KDMAX;
						wcnt++;
						byte[] buf = new byte[4];
						byte[] pbuf = new byte[8];
						if (fss[no] == null) {
							fss[no] = new FileStream(kdn + "\\key-" + no.ToString() + ".kdt",FileMode.Create,FileAccess.ReadWrite);
						}
						ByteFunc.SetInt(no,pbuf,0);
						ByteFunc.SetInt((int)fss[no].Seek(0,SeekOrigin.Current),pbuf,4);
						pfs.Write(pbuf,0,8);
						ByteFunc.SetShort(kd.Dat.Length,buf,0);
						fss[no].Write(buf,0,2);
						fss[no].Write(kd.Dat,0,kd.Dat.Length);
						buf = new byte[kd.Be.Length * 8 + 4];
						ByteFunc.SetInt(kd.Be.Length,buf,0);
						for (int j = 0;j < kd.Be.Length;j++) {
							ByteFunc.SetInt(kd.Be[j][0],buf,j * 8 + 4);
							ByteFunc.SetInt(kd.Be[j][1],buf,j * 8 + 8);
						}
						fss[no].Write(buf,0,buf.Length);
					}
				}

				public void Close() {
					for (int i = 0;i < fss.Length;i++) {
						if (fss[i] != null) {
							fss[i].Close();
							fss[i] = null;
						}
					}
					pfs.Close();
				}
			}

			/// <summary>
			/// Reads index entries in sequence, either across the key-N files of a folder with the
			/// given extension (type 0) or from one temp file (type 1). Type 0 serves each file to
			/// its end before the next, reproducing the order the set was written. Ends are found
			/// by comparing tracked positions with file lengths; ReadDat returns null at the end or
			/// when nothing was opened.
			/// </summary>
			public class KdtReader {
				public int[] flens;
				public int flen;
				public int[] poss;
				public int pos;
				public int Ktype = -1;
				public FileStream[] fss;
				public FileStream fs;

				public KdtReader(string fname,string ext,int type) {
					if (type == 0) {
						//対象配列作成
						int i;
						int len = 0;
						for (i = 0;i < 10000;i++) {
							string fn = fname + "\\key-" + i.ToString() + ext;
							if (File.Exists(fn) == true) {
								len++;
							} else {
								i = 10000;
							}
						}
						fss = new FileStream[len];
						poss = new int[len];
						flens = new int[len];
						flens = new int[len];
						for (i = 0;i < len;i++) {
							string fn = fname + "\\key-" + i.ToString() + ext;
							fss[i] = new FileStream(fn,FileMode.Open,FileAccess.Read);
							flens[i] = (int)fss[i].Length;
							poss[i] = 0;
						}
					} else {
						if (File.Exists(fname) == true) {
							fs = new FileStream(fname,FileMode.Open,FileAccess.Read);
							flen = (int)fs.Length;
							pos = 0;
						}
					}
					Ktype = type;
				}

				public KdtData ReadDat() {
					KdtData okd = null;
					if (Ktype == 0) {
						if (fss == null) {
							return okd;
						}
						for (int i = 0;i < poss.Length;i++) {
							if (poss[i] < flens[i]) {
								okd = new KdtData();
								byte[] bs = new byte[4];
								//flg
								fss[i].Read(bs,0,2);
								poss[i] += 2;
								int len = ByteFunc.SubShort(bs,0);
								okd.Dat = new byte[len];
								fss[i].Read(okd.Dat,0,len);
								poss[i] += len;
								fss[i].Read(bs,0,4);
								poss[i] += 4;
								len = ByteFunc.SubInt(bs,0);
								bs = new byte[len * 8];
								okd.Be = new int[len][];
								fss[i].Read(bs,0,len * 8);
								poss[i] += len * 8;
								for (int j = 0;j < len;j++) {
									okd.Be[j] = new int[2];
									okd.Be[j][0] = ByteFunc.SubInt(bs,j * 8);
									okd.Be[j][1] = ByteFunc.SubInt(bs,j * 8 + 4);
								}
								return okd;
							}
						}
					} else {
						if (fs == null) {
							return okd;
						}
						if (pos < flen) {
							okd = new KdtData();
							byte[] bs = new byte[4];
							//flg
							fs.Read(bs,0,2);
							pos += 2;
							int len = ByteFunc.SubShort(bs,0);
							okd.Dat = new byte[len];
							fs.Read(okd.Dat,0,len);
							pos += len;
							fs.Read(bs,0,4);
							pos += 4;
							//実データ格納位置
							len = ByteFunc.SubInt(bs,0);
							bs = new byte[len * 8];
							okd.Be = new int[len][];
							fs.Read(bs,0,len * 8);
							pos += len * 8;
							for (int j = 0;j < len;j++) {
								okd.Be[j] = new int[2];
								okd.Be[j][0] = ByteFunc.SubInt(bs,j * 8);
								okd.Be[j][1] = ByteFunc.SubInt(bs,j * 8 + 4);
							}
						}
					}
					return okd;
				}

				public void Close() {
					if (fss != null) {
						for (int i = 0;i < fss.Length;i++) {
							fss[i].Close();
						}
						fss = null;
					}
					if (fs != null) {
						fs.Close();
					}
				}
			}
		}

		/// <summary>
		/// One db-N.dat file: its path, the current stream fs and, during a rewrite, rfs on the $$$
		/// copy holding the old contents. XmlTableInfo.GetDataFile opens the streams on demand.
		/// </summary>
		public class DataFileInfo{
			public FileStream fs;
			public FileStream rfs;
			public int Mode = 0;
			public string FName = "";
			public bool Upd = false;

			public DataFileInfo() {
			}

			/// <summary>
			/// Mode 0 opens for reading; mode 1 moves an existing file to $$$, opens that copy as
			/// rfs and recreates the file for writing. Returns false when any step throws.
			/// </summary>
			public bool Open() {
				try {
					if (Mode == 0) {
						fs = new FileStream(FName,FileMode.Open,FileAccess.Read);;
					} else if (Mode == 1) {
							rfs = null;
							if (File.Exists(FName) == true) {
								if (File.Exists(FName + "$$$") == true) {
									File.Delete(FName + "$$$");
								}
								File.Move(FName,FName + "$$$");
								rfs = new FileStream(FName + "$$$",FileMode.Open,FileAccess.Read);
							}
							fs = new FileStream(FName,FileMode.Create,FileAccess.ReadWrite);
					}
					return true;
				} catch {
					//主に存在しないときにおこる。
				}
				return false;
			}

			/// <summary>
			/// Closes rfs and deletes the $$$ copy once a rewrite no longer needs it.
			/// </summary>
			public void ReadClose() {
				if (rfs != null) {
					rfs.Close();
					File.Delete(FName + "$$$");
					rfs = null;
				}
			}

			public void Close() {
				if (Mode == 0) {
					if (fs != null) {
						fs.Close();
						fs = null;
					}
				} else if (Mode == 1) {
					if (fs != null) {
						fs.Close();
						fs = null;
					}
					if (rfs != null) {
						rfs.Close();
						File.Delete(FName + "$$$");
						rfs = null;
					}
				}
			}
		}

		/// <summary>
		/// Per-column working state for index maintenance; the constructor's number is not stored.
		/// Commit fills m_ht with keys to add and m_delht with keys to remove, CloseTmpFile writes
		/// them out and OutHTable releases them.
		/// </summary>
		public class DiskIdx {
			public int FirstPos = -1;
			public ArrayList IdxAr = new ArrayList();
			public MPosArray m_mpos = new MPosArray();
			public HTable m_ht = null;
			public HTable m_delht = null;
			public FileStream m_rfs = null;
			public DiskIdx(int no) {
			}

			public class DiskPosInfo {
				public int Pos = -1;
				public bool NewIdx;
				public ArrayList Objs;
				public DiskPosInfo() {
				}
			}

			public void AddDispPosInfo(DiskPosInfo dpi,int no) {
				m_mpos.AddMPosArray(dpi.Objs,no);
			}
			
			/// <summary>
			/// Reads the record pairs of the kdt entry at pos in m_rfs, skipping its key, as
			/// {start, end} arrays; empty when the count is 0.
			/// </summary>
			public ArrayList ReadMPosDisk(int pos) {
				ArrayList objs = new ArrayList();
				byte[] bs = new byte[4];
				m_rfs.Seek(pos,SeekOrigin.Begin);
				//flg
				m_rfs.Read(bs,0,2);
				int len = ByteFunc.SubShort(bs,0);
				m_rfs.Seek(len,SeekOrigin.Current);
				m_rfs.Read(bs,0,4);
				len = ByteFunc.SubInt(bs,0);
				if (len > 0) {
					bs = new byte[len * 8];
					m_rfs.Read(bs,0,len * 8);
					for (int i = 0;i < len;i++) {
						int[] int1 = new int[2];
						int1[0] = ByteFunc.SubInt(bs,i * 8);
						int1[1] = ByteFunc.SubInt(bs,i * 8 + 4);
						objs.Add(int1);
					}
				}
				return objs;
			}

			public void OutHTable() {
				if (m_delht != null) {
					m_delht.Close();
					m_delht = null;
				}
				m_ht.Close();
				m_ht = null;
			}

			public void Close() {
				if (m_rfs != null) {
					m_rfs.Close();
					m_rfs = null;
				}
			}
		}

		/// <summary>
		/// Static fields are shared by every instance in the process: the loaded companies in
		/// m_Cos, folders, port, channel information and the CanUpdUser setting.
		/// </summary>
		public static ZdbClass m_zdbclass = new ZdbClass();
		public static ArrayList m_Cos = new ArrayList();
		public static string m_dir = "";
		public static string m_db_dn = "";
		public static int m_port = -1;
		public static string m_pdb = "";
		public static string m_ptitle = "";
		public static string m_ptype = "";
		/// <summary>
		/// Records per data file; record no lives in db-(no / DivDataCount).dat.
		/// </summary>
		public static int DivDataCount = 100000;
		public static zenvatroAppInfo m_ai = null;
		/// <summary>
		/// Set by InitDir from /serviceenv/adm. alluser (also the default) and myuserveradm make
		/// every token check pass; any other value is the one contract number allowed to update.
		/// </summary>
		public static string CanUpdUser = "";

		/// <summary>
		/// Named mutex shared by all instances and processes, serializing every read and write of
		/// the per-user mail logs.
		/// </summary>
		public Mutex RecMailLogMutec = new Mutex(false,"SendMailLog");
		public string m_eco = "";
		public string m_etable = "";
		public string m_key = "";
		public string m_ekey = "";
		/// <summary>
		/// Classification edition title from the last (51) line; GetKeyDatas(title, rb) compares it
		/// to decide whether to fill blanks from m_mipc, the previous classification line.
		/// </summary>
		public string m_ipchan = "";
		public string m_mipc = "";

		public JCodeRtObject() {
		}

		~JCodeRtObject() {
		}

		#region 認証

		/// <summary>
		/// Derives key and IV with PBKDF2 (Rfc2898DeriveBytes, 1000 iterations) from the password
		/// and the UTF-8 salt, taking keySize / 8 bytes and then the next blockSize / 8; with
		/// RijndaelManaged defaults that is 32 key bytes and 16 IV bytes. Equal inputs give equal
		/// key and IV, which lets DecryptString undo EncryptString.
		/// </summary>
		private void GenerateKeyFromPassword(string password,int keySize,out byte[] key,int blockSize,out byte[] iv,string ss) {
			byte[] salt = Encoding.UTF8.GetBytes(ss);
			Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes(password,salt);
			deriveBytes.IterationCount = 1000;
			key = deriveBytes.GetBytes(keySize / 8);
			iv = deriveBytes.GetBytes(blockSize / 8);
		}

		/// <summary>
		/// Encrypts the UTF-8 bytes in one TransformFinalBlock call under RijndaelManaged's default
		/// mode and padding.
		/// </summary>
		private byte[] EncryptString(string sourceString,string password,string ss) {
			RijndaelManaged rijndael = new RijndaelManaged();
			byte[] key,iv;
			GenerateKeyFromPassword(password,rijndael.KeySize,out key,rijndael.BlockSize,out iv,ss);
			rijndael.Key = key;
			rijndael.IV = iv;
			byte[] strBytes = Encoding.UTF8.GetBytes(sourceString);
			ICryptoTransform encryptor = rijndael.CreateEncryptor();
			byte[] encBytes = encryptor.TransformFinalBlock(strBytes,0,strBytes.Length);
			encryptor.Dispose();
			return encBytes;
		}

		private string DecryptString(byte[] strBytes,string password,string ss) {
			RijndaelManaged rijndael = new RijndaelManaged();
			byte[] key,iv;
			GenerateKeyFromPassword(password,rijndael.KeySize,out key,rijndael.BlockSize,out iv,ss);
			rijndael.Key = key;
			rijndael.IV = iv;
			ICryptoTransform decryptor = rijndael.CreateDecryptor();
			byte[] decBytes = decryptor.TransformFinalBlock(strBytes,0,strBytes.Length);
			decryptor.Dispose();
			return Encoding.UTF8.GetString(decBytes);
		}

		/// <summary>
		/// Empty input gives an empty string rather than ciphertext; otherwise the ciphertext is
		/// Base64 encoded.
		/// </summary>
		private string EncryptPasswd(string sourceString,string password,string ss) {
			string ret = "";
			if (sourceString != "") {
				byte[] encBytes = EncryptString(sourceString,password,ss);
				ret = Convert.ToBase64String(encBytes);
			}
			return ret;
		}

		private string DecryptPasswd(string strString,string password,string ss) {
			string ret = "";
			if (strString != "") {
				byte[] strBytes = Convert.FromBase64String(strString);
				ret = DecryptString(strBytes,password,ss);
			}
			return ret;
		}

		/// <summary>
		/// False only when CanUpdUser is alluser, the setting under which no token is checked.
		/// </summary>
		public bool IsContactInfo() {
			if (CanUpdUser == "alluser") {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Issues a token number&lt;TAB&gt;Base64(cipher of "number,millisecond") when the
		/// Contract/main row for number holds passwd in column 3. When no row exists and CanUpdUser
		/// is myuserveradm, the token is issued without a password check; otherwise the result is
		/// empty. The millisecond part only has to parse as an integer when checked.
		/// </summary>
		public string SetContactInfo(string number,string passwd) {
			string ret = "";
			string[] dat = GetDataSub("Contract","main","number",number);
			if (dat != null) {
				if (dat[3] == passwd) {
					ret = number + "\t" + EncryptPasswd(number + "," + DateTime.Now.Millisecond.ToString("000"),"YOUR_PASSWORD","YOUR_SALT_HERE");
				}
			} else if (CanUpdUser == "myuserveradm") {
				ret = number + "\t" + EncryptPasswd(number + "," + DateTime.Now.Millisecond.ToString("000"),"YOUR_PASSWORD","YOUR_SALT_HERE");
			}
			return ret;
		}

		/// <summary>
		/// Validates a token from SetContactInfo: the decrypted number must equal the clear number
		/// before the tab and its second part must parse as an integer. Updating calls, and any
		/// call on company Contract, also need that number to equal CanUpdUser. With CanUpdUser
		/// alluser or myuserveradm every call passes without reading cinfo.
		/// </summary>
		public bool CheckContactInfo(string cinfo,string co,bool updflg) {
			bool ret = false;
			if (co == "Contract") {
				updflg = true;
			}
			if (CanUpdUser == "alluser") {
				ret = true;
			} else if (CanUpdUser == "myuserveradm") {
				ret = true;
			} else {
				string[] infos = cinfo.Split('\t');
				if (infos.Length == 2) {
					string dec = DecryptPasswd(infos[1],"YOUR_PASSWORD","YOUR_SALT_HERE");
					string[] decs = dec.Split(',');
					if (infos[0] == decs[0]) {
						try {
							Convert.ToInt32(decs[1]);
							if (updflg == true) {
								if (infos[0] == CanUpdUser) {
									ret = true;
								}
							} else {
								ret = true;
							}
						} catch {
						}
					}
				}
			}
			return ret;
		}

		#endregion

		#region 環境設定

		/// <summary>
		/// Stores the home folder and port and reads serviceenv.xml: the channel whose port equals
		/// port supplies name, title and type, and /serviceenv/adm sets CanUpdUser. A missing file
		/// or adm node leaves CanUpdUser as alluser.
		/// </summary>
		public void InitDir(string hdir,int port,string appcode) {
			m_dir = hdir;
			m_port = port;
			m_ai = new zenvatroAppInfo(appcode,m_dir,1);
			if (File.Exists(m_dir + "\\serviceenv.xml") == true) {
				XmlDocument xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				xdoc.Load(m_dir + "\\serviceenv.xml");
				XmlNode cNode = xdoc.SelectSingleNode("/serviceenv/channels/channel[port='" + port + "']");
				if (cNode != null) {
					m_pdb = XmlUtil.GetInnerText(cNode,"name","");
					m_ptitle = XmlUtil.GetInnerText(cNode,"title","");
					m_ptype = XmlUtil.GetInnerText(cNode,"type","");
				}
				cNode = xdoc.SelectSingleNode("/serviceenv/adm");
				if (cNode != null) {
					CanUpdUser = cNode.InnerText;
				} else {
					CanUpdUser = "alluser";
				}
			} else {
				CanUpdUser = "alluser";
			}
		}

		public string GetPatDbName() {
			return m_pdb;
		}

		public string GetPatDbTitle() {
			return m_ptitle;
		}

		public string GetPatDbType() {
			return m_ptype;
		}

		public bool CheckDirctory(string db) {
			if (db != "" && Directory.Exists(db) == true) {
				return true;
			}
			return false;
		}

		public string GetDbPath() {
			return m_db_dn;
		}

		/// <summary>
		/// 0 when the database folder and its Cos.xml exist; -2 no folder set, -3 folder missing,
		/// -4 Cos.xml missing.
		/// </summary>
		public int IsInitDb() {
			int ret = -1;
			if (m_db_dn == "") {
				ret = -2;
			} else if (Directory.Exists(m_db_dn) == true) {
				if (File.Exists(m_db_dn + "\\Cos.xml") == true) {
					ret = 0;
				} else {
					ret = -4;
				}
			} else {
				ret = -3;
			}
			return ret;
		}

		/// <summary>
		/// Writes dn into this port's db element in serviceenv.xml. A missing file is replaced by a
		/// one-channel document for port 29345, so only that port finds its node; no matching
		/// channel, or any error, gives false.
		/// </summary>
		public bool InitDb(string dn) {
			m_db_dn = dn;
			try {
				XmlDocument xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				if (File.Exists(m_dir + "\\serviceenv.xml") == true) {
					xdoc.Load(m_dir + "\\serviceenv.xml");
				} else {
					xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><serviceenv><channels><channel><port>29345</port><db></db><name></name><title></title><type>SYS</type></channel></channels></serviceenv>");
				}
				XmlNode cNode = xdoc.SelectSingleNode("/serviceenv/channels/channel[port='" + m_port.ToString() + "']/db");
				if (cNode != null) {
					cNode.InnerText = dn;
					xdoc.Save(m_dir + "\\serviceenv.xml");
					return true;
				}
			} catch {
			}
			return false;
		}

		public string[] GetCos() {
			string[] cos = new string[m_Cos.Count];
			for (int i = 0;i < m_Cos.Count;i++) {
				XmlCoInfo xci = (XmlCoInfo)m_Cos[i];
				cos[i] = xci.Name;
			}
			return cos;
		}

		/// <summary>
		/// Lists every loaded table as company&lt;TAB&gt;table, or null when there is none.
		/// </summary>
		public string[] GetCoTables() {
			ArrayList ar = new ArrayList();
			for (int i = 0;i < m_Cos.Count;i++) {
				XmlCoInfo xci = (XmlCoInfo)m_Cos[i];
				for (int j = 0;j < xci.m_Tables.Count;j++) {
					XmlTableInfo xti = (XmlTableInfo)xci.m_Tables[j];
					ar.Add(xci.Name + "\t" + xti.Name);
				}
			}
			string[] tables = null;
			if (ar.Count > 0) {
				tables = new string[ar.Count];
				for (int i = 0;i < ar.Count;i++) {
					tables[i] = (string)ar[i];
				}
			}
			return tables;
		}

		/// <summary>
		/// Adds the company to Cos.xml only when its code is new; the file is saved either way and
		/// m_Cos gains an entry only for a new code. Errors give false.
		/// </summary>
		public bool AddCo(string co,string title) {
			bool ret = true;
			try {
				string fn = m_db_dn + "\\Cos.xml";
				XmlDocument xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				if (File.Exists(fn) == true) {
					xdoc.Load(fn);
				} else {
					xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Cos/></top>");
				}
				XmlCoInfo xci = null;
				XmlNode csNode = xdoc.SelectSingleNode("/top/Cos");
				if (csNode != null) {
					XmlNode cNode = csNode.SelectSingleNode("Co[Code='" + co + "']");
					if (cNode == null) {
						cNode = xdoc.CreateNode(XmlNodeType.Element,"Co","");
						XmlUtil.SetInnerText(cNode,"Code",co);
						XmlUtil.SetInnerText(cNode,"Title",title);
						csNode.AppendChild(cNode);
						xci = new XmlCoInfo();
						xci.Name = co;
						xci.Title = title;
					}
				}
				xdoc.Save(fn);
				if (xci != null) {
					m_Cos.Add(xci);
				}
			} catch {
				ret = false;
			}
			return ret;
		}

		public XmlCoInfo GetXmlCoInfo(string co) {
			for (int i = 0;i < m_Cos.Count;i++) {
				XmlCoInfo xci = (XmlCoInfo)m_Cos[i];
				if (xci.Name == co) {
					return xci;
				}
			}
			return null;
		}

		/// <summary>
		/// Creates a table under a loaded company. Each dbdat entry is code&lt;TAB&gt;title with an
		/// optional third field false that turns the column's index off. The Table element is
		/// saved, the folder created and the table initialised empty with its mutex. False when the
		/// company is not loaded, the table already exists or an error occurs.
		/// </summary>
		public bool AddTable(string co,string table,string title,string[] dbdat) {
			try {
				XmlCoInfo xci = GetXmlCoInfo(co);
				if (xci != null) {
					string fn = m_db_dn + "\\" + co;
					if (Directory.Exists(fn) == false) {
						Directory.CreateDirectory(fn);
					}
					fn = m_db_dn + "\\" + co + "\\Tables.xml";
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					if (File.Exists(fn) == true) {
						xdoc.Load(fn);
					} else {
						xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Tables/></top>");
					}
					XmlNode tsNode = xdoc.SelectSingleNode("/top/Tables");
					if (tsNode != null) {
						XmlNode tNode = tsNode.SelectSingleNode("Table[Key='" + table + "']");
						if (tNode == null) {
							tNode = xdoc.CreateNode(XmlNodeType.Element,"Table","");
							XmlUtil.SetInnerText(tNode,"Key",table);
							XmlUtil.SetInnerText(tNode,"Title",title);
							XmlNode tagsNode = xdoc.CreateNode(XmlNodeType.Element,"Tags","");
							for (int i = 0;i < dbdat.Length;i++) {
								XmlNode tagNode = xdoc.CreateNode(XmlNodeType.Element,"Tag","");
								string[] dats = dbdat[i].Split('\t');
								XmlUtil.SetInnerText(tagNode,"Code",dats[0]);
								XmlUtil.SetInnerText(tagNode,"Title",dats[1]);
								if (dats.Length > 2 && dats[2] == "false") {
									XmlUtil.SetInnerBool(tagNode,"HT",false);
								}
								tagsNode.AppendChild(tagNode);
							}
							tNode.AppendChild(tagsNode);
							tsNode.AppendChild(tNode);
							xdoc.Save(fn);
							XmlTableInfo xti = new XmlTableInfo();
							xti.Name = table;
							xti.Title = title;
							xti.SetTableDir(m_db_dn + "\\" + co + "\\" + table);
							xti.Paths = GetTagPaths(tNode,ref xti.Htflgs,ref xti.Kzflgs);
							xti.InitTable();
							xti.CreateMutec(co,table);
							xci.m_Tables.Add(xti);
							return true;
						}
					}
				}
			} catch {
			}
			return false;
		}

		/// <summary>
		/// Builds Paths from a Table element's Tags: Upd and ID first, then one {Code, Title, Type}
		/// per tag, filling htflgs (HT, default true) and kzflgs (KZen, default false) by tag
		/// order. A Table without Tags gives null for all three.
		/// </summary>
		public string[][] GetTagPaths(XmlNode kNode,ref bool[] htflgs,ref bool[] kzflgs) {
			htflgs = null;
			kzflgs = null;
			string[][] paths = null;
			XmlNode tsNode = kNode.SelectSingleNode("Tags");
			if (tsNode != null) {
				htflgs = new bool[tsNode.ChildNodes.Count];
				kzflgs = new bool[tsNode.ChildNodes.Count];
				paths = new string[tsNode.ChildNodes.Count + 2][];
				paths[0] = new string[] {"Upd","System","Sys"};
				paths[1] = new string[] {"ID","System","Sys"};
				for (int i = 0;i < tsNode.ChildNodes.Count;i++) {
					paths[i + 2] = new string[3];
					paths[i + 2][0] = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Code","");
					paths[i + 2][1] = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Title","");
					paths[i + 2][2] = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Type","");
					htflgs[i] = XmlUtil.GetInnerBool(tsNode.ChildNodes[i],"HT",true);
					kzflgs[i] = XmlUtil.GetInnerBool(tsNode.ChildNodes[i],"KZen",false);
				}
			}
			return paths;
		}

		/// <summary>
		/// Removes the first entry with the same company name, so the caller's following Add
		/// replaces a reloaded company instead of duplicating it.
		/// </summary>
		public void ExsitCheck(ArrayList cos,XmlCoInfo xci) {
			for (int i = 0;i < cos.Count;i++) {
				XmlCoInfo oxci = (XmlCoInfo)cos[i];
				if (oxci.Name == xci.Name) {
					cos.Remove(oxci);
					return;
				}
			}
		}

		/// <summary>
		/// Loads every table of one company from its Tables.xml, restoring each record count with
		/// ReadHTable and creating its mutex, then replaces the company's entry in m_Cos. Tables
		/// without a Key are skipped; a missing file loads nothing.
		/// </summary>
		public void InitTable(string dn,string co,string title) {
			string fn = dn + "\\" + co + "\\Tables.xml";
			if (File.Exists(fn) == true) {
				XmlDocument xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				xdoc.Load(fn);
				XmlNode tsNode = xdoc.SelectSingleNode("/top/Tables");
				if (tsNode != null) {
					XmlCoInfo xci = new XmlCoInfo();
					xci.Name = co;
					xci.Title = title;
					for (int i = 0;i < tsNode.ChildNodes.Count;i++) {
						string key = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Key","");
						if (key != "") {
							XmlTableInfo xti = new XmlTableInfo();
							xti.Name = key;
							xti.Title = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Title","");
							xti.UnLockU = XmlUtil.GetInnerBool(tsNode.ChildNodes[i],"Unlock",false);
							xti.SetTableDir(m_db_dn + "\\" + co + "\\" + key);
							xti.Paths = GetTagPaths(tsNode.ChildNodes[i],ref xti.Htflgs,ref xti.Kzflgs);
							xti.ReadHTable();
							xti.CreateMutec(co,key);
							xci.m_Tables.Add(xti);
						}
					}
					ExsitCheck(m_Cos,xci);
					m_Cos.Add(xci);
				}
			}
		}

		/// <summary>
		/// Sets the database folder, loads every company listed in Cos.xml and then opens the
		/// ZdbClass server on the home and database folders; a missing folder does nothing.
		/// </summary>
		public void InitXdb(string dn) {
			m_db_dn = dn;
			if (CheckDirctory(m_db_dn) == true) {
				if (File.Exists(m_db_dn + "\\Cos.xml") == true) {
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					xdoc.Load(m_db_dn + "\\Cos.xml");
					XmlNode csNode = xdoc.SelectSingleNode("/top/Cos");
					if (csNode != null) {
						for (int i = 0;i < csNode.ChildNodes.Count;i++) {
							string co = XmlUtil.GetInnerText(csNode.ChildNodes[i],"Code","");
							string title = XmlUtil.GetInnerText(csNode.ChildNodes[i],"Title","");
							InitTable(dn,co,title);
						}
					}
				}
				m_zdbclass.OpenZdbServer(m_dir,dn);
			}
		}

		public void UnInitXdb() {
			m_Cos.Clear();
		}

		/// <summary>
		/// Returns Total, which counts deleted slots too; GetDbCount counts live records. -1 when
		/// the token fails or the table is unknown.
		/// </summary>
		public int GetCount(string co,string table,string conmsg) {
			int cnt = -1;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					cnt = xti.Total;
				}
			}
			return cnt;
		}

		/// <summary>
		/// One row per remote ZRtObject: its GetTohCount value, index folder, copy folder and
		/// copy-list flag, all as strings; null when there are none.
		/// </summary>
		public string[][] GetZDbList() {
			string[][] list = null;
			if (m_zdbclass.m_zserver.remotear.Count > 0) {
				list = new string[m_zdbclass.m_zserver.remotear.Count][];
				for (int i = 0;i < m_zdbclass.m_zserver.remotear.Count;i++) {
					list[i] = new string[4];
					ZRtObject zro = (ZRtObject)m_zdbclass.m_zserver.remotear[i];
					list[i][0] = zro.GetTohCount().ToString();
					list[i][1] = zro.GetIdxDir();
					list[i][2] = zro.GetCopyDir();
					list[i][3] = zro.IsCopyList().ToString();
				}
			}
			return list;
		}

		public string[][] GetPathInfo(string co,string table) {
			string[][] paths = GetPathInfo(co,table,null);
			return paths;
		}

		/// <summary>
		/// Reads column definitions from Tables.xml rather than memory. With outkeys, a
		/// comma-separated code list, only those tags follow Upd and ID, in that order, and unknown
		/// codes are left out; a missing Type reads as Single.
		/// </summary>
		public string[][] GetPathInfo(string co,string table,string outkeys) {
			string[][] paths = null;
			if (CheckDirctory(m_db_dn) == true && Directory.Exists(m_db_dn + "\\" + co) == true && File.Exists(m_db_dn + "\\" + co + "\\Tables.xml") == true) {
				XmlDocument xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				xdoc.Load(m_db_dn + "\\" + co + "\\Tables.xml");
				XmlNode tsNode = xdoc.SelectSingleNode("/top/Tables/Table[Key='" + table + "']/Tags");
				if (tsNode != null) {
					if (outkeys != null) {
						ArrayList ar = new ArrayList();
						ar.Add(new string[] {"Upd","System","Sys"});
						ar.Add(new string[] {"ID","System","Sys"});
						string[] keys = outkeys.Split(',');
						for (int i = 0;i < keys.Length;i++) {
							XmlNode tNode = tsNode.SelectSingleNode("Tag[Code='" + keys[i] + "']");
							if (tNode != null) {
								string[] path = new string[3];
								path[0] = XmlUtil.GetInnerText(tNode,"Code","");
								path[1] = XmlUtil.GetInnerText(tNode,"Title","");
								path[2] = XmlUtil.GetInnerText(tNode,"Type","Single");
								ar.Add(path);
							}
						}
						paths = new string[ar.Count][];
						for (int i = 0;i < ar.Count;i++) {
							paths[i] = (string[])ar[i];
						}
					} else {
						paths = new string[tsNode.ChildNodes.Count + 2][];
						paths[0] = new string[] {"Upd","System","Sys"};
						paths[1] = new string[] {"ID","System","Sys"};
						for (int i = 0;i < tsNode.ChildNodes.Count;i++) {
							paths[i + 2] = new string[3];
							paths[i + 2][0] = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Code","");
							paths[i + 2][1] = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Title","");
							paths[i + 2][2] = XmlUtil.GetInnerText(tsNode.ChildNodes[i],"Type","Single");
						}
					}
				}
			}
			return paths;
		}

		/// <summary>
		/// Writes the given {code, title, type} columns into the table's Tags, adding missing tags
		/// and setting HT true and KZen false on each listed one, and rebuilds the DiskIdx list.
		/// Paths is then reread from the whole Tags element, so tags not listed in path remain
		/// columns.
		/// </summary>
		public string[][] SavePathInfo(string co,string table,string[][] path) {
			string[][] paths = null;
			if (CheckDirctory(m_db_dn) == true) {
				XmlDocument xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				xdoc.Load(m_db_dn + "\\" + co + "\\Tables.xml");
				XmlNode tNode = xdoc.SelectSingleNode("/top/Tables/Table[Key='" + table + "']");
				XmlNode tsNode = tNode.SelectSingleNode("Tags");
				if (tsNode != null) {
					XmlTableInfo xti = GetXmlTableInfo(co,table);
					if (xti != null) {
						xti.m_dIdx.Clear();
						paths = new string[path.Length + 2][];
						paths[0] = new string[] {"Upd","System","Sys"};
						paths[1] = new string[] {"ID","System","Sys"};
						for (int i = 0;i < path.Length;i++) {
							XmlNode tagNode = tsNode.SelectSingleNode("Tag[Code='" + path[i][0] + "']");
							if (tagNode == null) {
								tagNode = xdoc.CreateNode(XmlNodeType.Element,"Tag","");
								XmlUtil.SetInnerText(tagNode,"Code",path[i][0]);
								tsNode.AppendChild(tagNode);
							}
							XmlUtil.SetInnerText(tagNode,"Title",path[i][1]);
							XmlUtil.SetInnerText(tagNode,"Type",path[i][2]);
							XmlUtil.SetInnerBool(tagNode,"HT",true);
							XmlUtil.SetInnerBool(tagNode,"KZen",false);
							paths[i + 2] = new string[3];
							paths[i + 2][0] = path[i][0];
							paths[i + 2][1] = path[i][1];
							paths[i + 2][2] = path[i][2];
							xti.m_dIdx.Add(new DiskIdx(i));
						}
						xti.Htflgs = GetHtFlgs(tsNode);
						xti.Kzflgs = GetKzFlgs(tsNode);
						xti.Paths = GetTagPaths(tNode,ref xti.Htflgs,ref xti.Kzflgs);
						paths = xti.Paths;
					}
					xdoc.Save(m_db_dn + "\\" + co + "\\Tables.xml");
				}
			}
			return paths;
		}

		/// <summary>
		/// Returns the Data values stored under co, table and key in the database-wide
		/// JCodeData.xml; null when the file or path is missing.
		/// </summary>
		public string[] GetJCodeKitei(string co,string table,string key,string conmsg) {
			string[] dats = null;
			XmlDocument xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			string fn = m_db_dn + "\\JCodeData.xml";
			if (File.Exists(fn) == true) {
				xdoc.Load(fn);
				XmlNode dsNode = xdoc.SelectSingleNode("/top/Cos/Co[Code='" + co + "']/Tables/Table[Code='" + table + "']/Keys/Key[Code='" + key + "']/Datas");
				if (dsNode != null) {
					dats = new string[dsNode.ChildNodes.Count];
					for (int i = 0;i < dsNode.ChildNodes.Count;i++) {
						dats[i] = dsNode.ChildNodes[i].InnerText;
					}
				}
			}
			return dats;
		}

		/// <summary>
		/// Creates any missing Co, Tables, Table, Keys, Key and Datas elements, then replaces the
		/// Datas children with dat, none when dat is null. Returns 0 in every case.
		/// </summary>
		public int SaveJCodeKitei(string co,string table,string key,string[] dat,string conmsg) {
			int ret = 0;
			XmlDocument xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			string fn = m_db_dn + "\\JCodeData.xml";
			if (File.Exists(fn) == true) {
				xdoc.Load(fn);
			} else {
				xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Cos/></top>");
			}
			XmlNode csNode = xdoc.SelectSingleNode("/top/Cos");
			XmlNode cNode = csNode.SelectSingleNode("Co[Code='" + co + "']");
			if (cNode == null) {
				cNode = xdoc.CreateNode(XmlNodeType.Element,"Co","");
				XmlUtil.SetInnerText(cNode,"Code",co);
				csNode.AppendChild(cNode);
			}
			XmlNode tsNode = cNode.SelectSingleNode("Tables");
			if (tsNode == null) {
				tsNode = xdoc.CreateNode(XmlNodeType.Element,"Tables","");
				cNode.AppendChild(tsNode);
			}
			XmlNode tNode = tsNode.SelectSingleNode("Table[Code='" + table + "']");
			if (tNode == null) {
				tNode = xdoc.CreateNode(XmlNodeType.Element,"Table","");
				XmlUtil.SetInnerText(tNode,"Code",table);
				tsNode.AppendChild(tNode);
			}
			XmlNode ksNode = tNode.SelectSingleNode("Keys");
			if (ksNode == null) {
				ksNode = xdoc.CreateNode(XmlNodeType.Element,"Keys","");
				tNode.AppendChild(ksNode);
			}
			XmlNode kNode = ksNode.SelectSingleNode("Key[Code='" + key + "']");
			if (kNode == null) {
				kNode = xdoc.CreateNode(XmlNodeType.Element,"Key","");
				XmlUtil.SetInnerText(kNode,"Code",key);
				ksNode.AppendChild(kNode);
			}
			XmlNode dsNode = kNode.SelectSingleNode("Datas");
			if (dsNode == null) {
				dsNode = xdoc.CreateNode(XmlNodeType.Element,"Datas","");
				kNode.AppendChild(dsNode);
			}
			dsNode.RemoveAll();
			if (dat != null) {
				for (int i = 0;i < dat.Length;i++) {
					XmlNode dNode = xdoc.CreateNode(XmlNodeType.Element,"Data","");
					dNode.InnerText = dat[i];
					dsNode.AppendChild(dNode);
				}
			}
			xdoc.Save(fn);
			return ret;
		}

		/// <summary>
		/// Reads the company's own JCodeData.xml: for each Key of the table returns {code, values},
		/// values being the children of element Data + gtype + s joined by tabs, or null when there
		/// are none. For gtype A the element read is DataAs.
		/// </summary>
		public string[][] GetJCodeKiteis(string co,string table,string gtype,string conmsg) {
			string[][] kitei = null;
			XmlDocument xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			string fn = m_db_dn + "\\" + co + "\\JCodeData.xml";
			if (File.Exists(fn) == true) {
				xdoc.Load(fn);
				XmlNode ksNode = xdoc.SelectSingleNode("/top/Tables/Table[Code='" + table + "']/Keys");
				if (ksNode != null) {
					kitei = new string[ksNode.ChildNodes.Count][];
					for (int i = 0;i < ksNode.ChildNodes.Count;i++) {
						kitei[i] = new string[2];
						kitei[i][0] = XmlUtil.GetInnerText(ksNode.ChildNodes[i],"Code","");
						kitei[i][1] = null;
						string dat = "";
						XmlNode dsNode = ksNode.ChildNodes[i].SelectSingleNode("Data" + gtype + "s");
						if (dsNode != null) {
							for (int j = 0;j < dsNode.ChildNodes.Count;j++) {
								if (dat != "") {
									dat += "\t";
								}
								dat += dsNode.ChildNodes[j].InnerText;
							}
						}
						if (dat != "") {
							kitei[i][1] = dat;
						}
					}
				}
			}
			return kitei;
		}

		/// <summary>
		/// Counterpart of GetJCodeKiteis: each {code, tab-joined values} entry replaces that key's
		/// Data + gtype + s children; a null or empty value leaves the element empty.
		/// </summary>
		public void SaveJCodeKiteis(string co,string table,string gtype,string[][] kitei,string conmsg) {
			XmlDocument xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			string fn = m_db_dn + "\\" + co + "\\JCodeData.xml";
			if (File.Exists(fn) == true) {
				xdoc.Load(fn);
			} else {
				xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Tables/></top>");
			}
			XmlNode tsNode = xdoc.SelectSingleNode("/top/Tables");
			XmlNode tNode = tsNode.SelectSingleNode("Table[Code='" + table + "']");
			if (tNode == null) {
				tNode = xdoc.CreateNode(XmlNodeType.Element,"Table","");
				XmlUtil.SetInnerText(tNode,"Code",table);
				tsNode.AppendChild(tNode);
			}
			XmlNode ksNode = tNode.SelectSingleNode("Keys");
			if (ksNode == null) {
				ksNode = xdoc.CreateNode(XmlNodeType.Element,"Keys","");
				tNode.AppendChild(ksNode);
			}
			for (int i = 0;i < kitei.Length;i++) {
				XmlNode kNode = ksNode.SelectSingleNode("Key[Code='" + kitei[i][0] + "']");
				if (kNode == null) {
					kNode = xdoc.CreateNode(XmlNodeType.Element,"Key","");
					XmlUtil.SetInnerText(kNode,"Code",kitei[i][0]);
					ksNode.AppendChild(kNode);
				}
				XmlNode dsNode = kNode.SelectSingleNode("Data" + gtype + "s");
				if (dsNode == null) {
					dsNode = xdoc.CreateNode(XmlNodeType.Element,"Data" + gtype + "s","");
					kNode.AppendChild(dsNode);
				}
				dsNode.RemoveAll();
				if (kitei[i][1] != null && kitei[i][1] != "") {
					string[] dats = kitei[i][1].Split('\t');
					for (int j = 0;j < dats.Length;j++) {
						XmlNode dNode = xdoc.CreateNode(XmlNodeType.Element,"Data","");
						dNode.InnerText = dats[j];
						dsNode.AppendChild(dNode);
					}
				}
			}
			xdoc.Save(fn);
		}

		/// <summary>
		/// kNode is the Tags element; its children in order give the flags, matching Paths from
		/// index 2.
		/// </summary>
		public bool[] GetHtFlgs(XmlNode kNode) {
			bool[] flgs = new bool[kNode.ChildNodes.Count];
			for (int i = 0;i < kNode.ChildNodes.Count;i++) {
				flgs[i] = XmlUtil.GetInnerBool(kNode.ChildNodes[i],"HT",true);
			}
			return flgs;
		}

		public bool[] GetKzFlgs(XmlNode kNode) {
			bool[] flgs = new bool[kNode.ChildNodes.Count];
			for (int i = 0;i < kNode.ChildNodes.Count;i++) {
				flgs[i] = XmlUtil.GetInnerBool(kNode.ChildNodes[i],"KZen",false);
			}
			return flgs;
		}

		/// <summary>
		/// Adds or retitles columns from code&lt;TAB&gt;title entries and saves Tables.xml, then
		/// sets Paths to exactly these columns (each {code, title}) and rereads HT and KZen for
		/// every tag. A DiskIdx is added only for a new tag. Needs an update-capable token.
		/// </summary>
		public string[][] UpdateTable(string co,string table,string[] dat,string conmsg) {
			string[][] paths = null;
			if (CheckContactInfo(conmsg,"xx",true) == true && CheckDirctory(m_db_dn) == true) {
				XmlDocument xdoc = new XmlDocument();
				xdoc.XmlResolver = null;
				xdoc.Load(m_db_dn + "\\" + co + "\\Tables.xml");
				XmlNode tsNode = xdoc.SelectSingleNode("/top/Tables/Table[Key='" + table + "']/Tags");
				if (tsNode != null) {
					XmlTableInfo xti = GetXmlTableInfo(co,table);
					if (xti != null) {
						paths = new string[dat.Length + 2][];
						paths[0] = new string[] {"Upd","System"};
						paths[1] = new string[] {"ID","System"};
						for (int i = 0;i < dat.Length;i++) {
							paths[i + 2] = new string[2];
							string[] dats = dat[i].Split('\t');
							paths[i + 2][0] = dats[0];
							paths[i + 2][1] = dats[1];
							XmlNode tagNode = tsNode.SelectSingleNode("Tag[Code='" + dats[0] + "']");
							if (tagNode != null) {
								XmlUtil.SetInnerText(tagNode,"Title",dats[1]);
							} else {
								tagNode = xdoc.CreateNode(XmlNodeType.Element,"Tag","");
								XmlUtil.SetInnerText(tagNode,"Code",dats[0]);
								XmlUtil.SetInnerText(tagNode,"Title",dats[1]);
								tsNode.AppendChild(tagNode);
								xti.m_dIdx.Add(new DiskIdx(i));
							}
						}
						xdoc.Save(m_db_dn + "\\" + co + "\\Tables.xml");
						xti.Htflgs = GetHtFlgs(tsNode);
						xti.Kzflgs = GetKzFlgs(tsNode);
						xti.Paths = paths;
					}
				}
			}
			return paths;
		}

		/// <summary>
		/// Linear search of loaded companies and their tables; null when either is unknown.
		/// </summary>
		public XmlTableInfo GetXmlTableInfo(string co,string table) {
			for (int i = 0;i < m_Cos.Count;i++) {
				XmlCoInfo xci = (XmlCoInfo)m_Cos[i];
				if (xci.Name == co) {
					for (int j = 0;j < xci.m_Tables.Count;j++) {
						XmlTableInfo xti = (XmlTableInfo)xci.m_Tables[j];
						if (xti.Name == table) {
							return xti;
						}
					}
				}
			}
			return null;
		}

		#endregion

		#region データ取得

		/// <summary>
		/// Counts live records by reading every record under the table's mutex; ReadDatas already
		/// skips tombstones.
		/// </summary>
		public int GetDbCount(string co,string table,string conmsg) {
			int cnt = -1;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					cnt = 0;
					string[][] dats = xti.ReadDatas(null,-1);
					if (dats != null) {
						for (int i = 0;i < dats.Length;i++) {
							if (dats[i] != null) {
								cnt++;
							}
						}
					}
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return cnt;
		}

		public string[][] GetAllDatas(string co,string table,string[][] paths,int max,string conmsg) {
			string[][] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					odat = xti.ReadDatas(paths,max);
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		/// <summary>
		/// Returns the full row of the record found for dat in column key, holding the table's
		/// mutex throughout. No token is checked, which lets SetContactInfo use it before any token
		/// exists.
		/// </summary>
		private string[] GetDataSub(string co,string table,string key,string dat) {
			string[] odat = null;
			XmlTableInfo xti = GetXmlTableInfo(co,table);
			if (xti != null) {
				if (xti.WriteMutec != null) {
					xti.WriteMutec.WaitOne();
				}
				xti.OpenPosfs();
				int kno = xti.GetKeyNo(key);
				if (kno > -1) {
					FileStream kpfs = xti.OpenKeyPosfs(kno);
					int no = xti.Inq(kpfs,kno,dat);
					if (no > -1) {
						ArrayList fsar = xti.OpenDataFile(0);
						int sno = -1;
						FileStream fs = xti.GetDataFile(fsar,no,0,ref sno,false);
						bool isdel = false;
						odat = xti.MakeData(fs,no,ref isdel);
						xti.CloseDataFile(fsar);
					}
					xti.CloseKeyPosfs(kpfs);
				}
				xti.ClosePosfs();
				if (xti.WriteMutec != null) {
					xti.WriteMutec.ReleaseMutex();
				}
			}
			return odat;
		}

		public string[] GetData(string co,string table,string key,string dat,string conmsg) {
			string[] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				odat = GetDataSub(co,table,key,dat);
			}
			return odat;
		}

		/// <summary>
		/// Reads record no directly; a tombstone gives a row holding only its ID, and a number
		/// beyond the last data file gives null.
		/// </summary>
		public string[] GetDataByNo(string co,string table,int no,string conmsg) {
			string[] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					if (no > -1) {
						ArrayList fsar = xti.OpenDataFile(0);
						int sno = -1;
						FileStream fs = xti.GetDataFile(fsar,no,0,ref sno,false);
						bool isdel = false;
						odat = xti.MakeData(fs,no,ref isdel);
						xti.CloseDataFile(fsar);
					}
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		/// <summary>
		/// Searches column key for each tab-separated value and combines the maps, OR for flg 0 and
		/// AND for flg 1; any other flg keeps the first map. Without key.kps every record is
		/// compared with the whole dat. Matches are read in record order as full rows or projected
		/// onto paths, where empty projections come back null. An unknown column gives null.
		/// </summary>
		public string[][] GetDatas(string co,string table,string[][] paths,string key,string dat,int flg,int max,string conmsg) {
			string[][] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					int kno = xti.GetKeyNo(key);
					if (kno > -1) {
						FileStream kpfs = xti.OpenKeyPosfs(kno);
						ByteFunc bf = new ByteFunc();
						byte[] map = null;
						string[] dats = dat.Split('\t');
						if (kpfs != null) {
							for (int i = 0;i < dats.Length;i++) {
								if (map == null) {
									map = xti.Kensaku(kpfs,kno,dats[i]);
								} else {
									byte[] map1 = xti.Kensaku(kpfs,kno,dats[i]);
									if (flg == 0) {
										bf.bm_or(map,map1,0);
									} else if (flg == 1) {
										bf.bm_and(map,map1,0);
									}
								}
							}
						} else {
							//索引がない場合は全件照合
							Regcmp reg = new Regcmp();
							ArrayList fsar = xti.OpenDataFile(0);
							map = new byte[(xti.Total - 1) / 8 + 1];
							for (int i = 0;i < xti.Total;i++) {
								int sno = -1;
								FileStream fs = xti.GetDataFile(fsar,i,0,ref sno,false);
								bool isdel = false;
								string[] gdat = xti.MakeData(fs,i,ref isdel);
								if (gdat != null && reg.miRegcmp(dat,gdat[kno]) == 0) {
									bf.bm_set(map,i);
								}
							}
							xti.CloseDataFile(fsar);
						}
						if (map != null) {
							int cnt = 0;
							int mcnt = bf.bm_count(map,0);
							ArrayList fsar = xti.OpenDataFile(0);
							odat = new string[mcnt][];
							if (paths == null) {
								for (int i = 0;i < xti.Total;i++) {
									if (bf.bm_qus(map,i) == 1) {
										int sno = -1;
										FileStream fs = xti.GetDataFile(fsar,i,0,ref sno,false);
										bool isdel = false;
										odat[cnt] = xti.MakeData(fs,i,ref isdel);
										cnt++;
									}
								}
							} else {
								int[] gar = xti.GetArrayNo(xti.Paths,paths);
								for (int i = 0;i < xti.Total;i++) {
									if (bf.bm_qus(map,i) == 1) {
										int sno = -1;
										FileStream fs = xti.GetDataFile(fsar,i,0,ref sno,false);
										bool isdel = false;
										string[] gdat = xti.MakeData(fs,i,ref isdel);
										odat[cnt] = xti.SetOutData(gar,gdat);
										cnt++;
									}
								}
							}
							xti.CloseDataFile(fsar);
						}
						xti.CloseKeyPosfs(kpfs);
					}
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		/// <summary>
		/// Reads the records numbered nos[i][0] in the given order; the other elements of each
		/// nos[i] are not read.
		/// </summary>
		public string[][] GetDatasByNos(string co,string table,int[][] nos,string conmsg) {
			string[][] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					ArrayList fsar = xti.OpenDataFile(0);
					odat = new string[nos.Length][];
					for (int i = 0;i < nos.Length;i++) {
						int sno = -1;
						FileStream fs = xti.GetDataFile(fsar,nos[i][0],0,ref sno,false);
						bool isdel = false;
						odat[i] = xti.MakeData(fs,nos[i][0],ref isdel);
					}
					xti.CloseDataFile(fsar);
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		public string[][] GetDatasByDatas(string co,string table,string[][] paths,string[][] gdat,int sid,string conmsg) {
			string[][] odat = GetDatasByDatas(co,table,paths,gdat,sid,0,-1,conmsg);
			return odat;
		}

		/// <summary>
		/// Replaces gdat rows in place. Rows on page cur (pmax rows a page; -1 makes one page of
		/// all) are looked up by their column sid value and replaced by the stored record or null;
		/// rows off the page become null. With cur 1 and pmax 10, rows 10 to 19 are looked up. sid
		/// is a column index of this table and the same array is returned.
		/// </summary>
		public string[][] GetDatasByDatas(string co,string table,string[][] paths,string[][] gdat,int sid,int cur,int pmax,string conmsg) {
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (pmax == -1) {
						pmax = gdat.Length;
					}
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					FileStream kpfs = xti.OpenKeyPosfs(sid);
					xti.OpenPosfs();
					ArrayList fsar = xti.OpenDataFile(0);
					int[] gar = null;
					if (paths != null) {
						gar = xti.GetArrayNo(xti.Paths,paths);
					}
					for (int i = 0;i < gdat.Length;i++) {
						if (i >= cur * pmax && i < (cur + 1) * pmax) {
							int no = xti.Inq(kpfs,sid,gdat[i][sid]);
							if (no > -1) {
								int sno = -1;
								FileStream fs = xti.GetDataFile(fsar,no,0,ref sno,false);
								bool isdel = false;
								if (gar == null) {
									gdat[i] = xti.MakeData(fs,no,ref isdel);
								} else {
									string[] mdat = xti.MakeData(fs,no,ref isdel);
									gdat[i] = xti.SetOutData(gar,mdat);
								}
							} else {
								gdat[i] = null;
							}
						} else {
							gdat[i] = null;
						}
					}
					xti.CloseDataFile(fsar);
					xti.ClosePosfs();
					xti.CloseKeyPosfs(kpfs);
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return gdat;
		}

		/// <summary>
		/// Bitmap of records matching dat in column key, or null for an unknown column.
		/// </summary>
		public byte[] GetKeyDatMap(XmlTableInfo xti,string key,string dat) {
			byte[] map = null;
			int kno = xti.GetKeyNo(key);
			if (kno > -1) {
				FileStream kpfs = xti.OpenKeyPosfs(kno);
				map = xti.Kensaku(kpfs,kno,dat);
				xti.CloseKeyPosfs(kpfs);
			}
			return map;
		}

		/// <summary>
		/// Like GetDatasByDatas, but each row's lookup accepts only records already matching dat in
		/// column key. When that map is null, gdat comes back unchanged.
		/// </summary>
		public string[][] GetJCodeDatasByDatas(string co,string table,string key,string dat,string[][] gdat,int sid,int cur,int pmax,string conmsg) {
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					byte[] kmap = GetKeyDatMap(xti,key,dat);
					if (kmap != null) {
						if (pmax == -1) {
							pmax = gdat.Length;
						}
						FileStream kpfs = xti.OpenKeyPosfs(sid);
						xti.OpenPosfs();
						ArrayList fsar = xti.OpenDataFile(0);
						for (int i = 0;i < gdat.Length;i++) {
							if (i >= cur * pmax && i < (cur + 1) * pmax) {
								int no = xti.Inq(kpfs,sid,gdat[i][sid],kmap);
								if (no > -1) {
									int sno = -1;
									FileStream fs = xti.GetDataFile(fsar,no,0,ref sno,false);
									bool isdel = false;
									gdat[i] = xti.MakeData(fs,no,ref isdel);
								} else {
									gdat[i] = null;
								}
							} else {
								gdat[i] = null;
							}
						}
						xti.CloseDataFile(fsar);
						xti.ClosePosfs();
						xti.CloseKeyPosfs(kpfs);
					}
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return gdat;
		}

		/// <summary>
		/// Returns the last count record slots in record order; Total 10 and count 3 read records
		/// 7, 8 and 9. Tombstones come back as rows holding only their ID.
		/// </summary>
		public string[][] GetLastDatas(string co,string table,int count,string conmsg) {
			string[][] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					int cnt = 0;
					ArrayList fsar = xti.OpenDataFile(0);
					int sno = 0;
					if (xti.Total - count > 0) {
						sno = xti.Total - count;
					}
					odat = new string[xti.Total - sno][];
					for (int i = sno;i < xti.Total;i++) {
						int spos = -1;
						FileStream fs = xti.GetDataFile(fsar,i,0,ref spos,false);
						bool isdel = false;
						odat[cnt] = xti.MakeData(fs,i,ref isdel);
						cnt++;
					}
					xti.CloseDataFile(fsar);
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		/// <summary>
		/// For column cdno of table main, turns last (or last11), last2, last3 and last4, ignoring
		/// case and surrounding * or ?, into the IDs of the last 1 to 4 cdinfo records joined by
		/// tabs. Any other input is returned unchanged.
		/// </summary>
		public string GetDefinedKeyParam(string co,string table,string key,string dat,string conmsg) {
			string ret = dat;
			if (table == "main" && key == "cdno") {
				char[] ws = "*?".ToCharArray();
				string cmd = dat.Trim(ws);
				cmd = cmd.ToLower();
				string[][] ldat = null;
				if (cmd == "last" || cmd == "last11") {
					ldat = GetLastDatas(co,"cdinfo",1,conmsg);
				} else if (cmd == "last2") {
					ldat = GetLastDatas(co,"cdinfo",2,conmsg);
				} else if (cmd == "last3") {
					ldat = GetLastDatas(co,"cdinfo",3,conmsg);
				} else if (cmd == "last4") {
					ldat = GetLastDatas(co,"cdinfo",4,conmsg);
				}
				if (ldat != null) {
					ret = "";
					for (int i = 0;i < ldat.Length;i++) {
						if (ldat[i] != null) {
							if (ret != "") {
								ret += "\t";
							}
							ret += ldat[i][1];
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns a record bitmap. Table zindex is searched through ZdbClass using main's record
		/// count. Otherwise kflg 2 takes min&lt;TAB&gt;max, 3 a lower bound, 4 an upper bound, and
		/// other values are tab-separated terms combined with OR (0) or AND (1).
		/// </summary>
		public byte[] GetMap(string co,string table,string key,string dat,int kflg,string conmsg) {
			byte[] map = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				ByteFunc bf = new ByteFunc();
				if (table == "zindex") {
					XmlTableInfo xti = GetXmlTableInfo(co,"main");
					if (xti != null) {
						string[] dats = dat.Split('\t');
						for (int i = 0;i < dats.Length;i++) {
							if (map == null) {
								map = m_zdbclass.Kensaku(key,dats[i],xti.Total);
							} else {
								byte[] map1 = m_zdbclass.Kensaku(key,dats[i],xti.Total);
								if (kflg == 0) {
									bf.bm_or(map,map1,0);
								} else if (kflg == 1) {
									bf.bm_and(map,map1,0);
								}
							}
						}
					}
				} else {
					dat = GetDefinedKeyParam(co,table,key,dat,conmsg);
					XmlTableInfo xti = GetXmlTableInfo(co,table);
					if (xti != null) {
						if (xti.WriteMutec != null) {
							xti.WriteMutec.WaitOne();
						}
						int kno = xti.GetKeyNo(key);
						if (kno > -1) {
							FileStream kpfs = xti.OpenKeyPosfs(kno);
							if (kflg == 2) {
								string[] rdat = dat.Split('\t');
								map = xti.RangeKensaku(kpfs,kno,rdat[0],rdat[1]);
							} else if (kflg == 3) {
								map = xti.RangeKensaku(kpfs,kno,dat,null);
							} else if (kflg == 4) {
								map = xti.RangeKensaku(kpfs,kno,null,dat);
							} else {
								string[] dats = dat.Split('\t');
								for (int i = 0;i < dats.Length;i++) {
									if (map == null) {
										map = xti.Kensaku(kpfs,kno,dats[i]);
									} else {
										byte[] map1 = xti.Kensaku(kpfs,kno,dats[i]);
										if (kflg == 0) {
											bf.bm_or(map,map1,0);
										} else if (kflg == 1) {
											bf.bm_and(map,map1,0);
										}
									}
								}
							}
							xti.CloseKeyPosfs(kpfs);
						}
						if (xti.WriteMutec != null) {
							xti.WriteMutec.ReleaseMutex();
						}
					}
				}
			}
			return map;
		}

		/// <summary>
		/// Gets main's record numbers for moji from ZdbClass.JunKensaku and reads those records
		/// through GetDatasByNos.
		/// </summary>
		public string[][] JunKensakuList(string co,string moji,int xab,int xcl,int[] prate,int ptotal,string conmsg) {
			string[][] odat = null;
			XmlTableInfo xti = GetXmlTableInfo(co,"main");
			if (xti != null) {
				int[][] nos = m_zdbclass.JunKensaku(moji,xab,xcl,prate,ptotal,xti.Total);
				if (nos != null) {
					odat = GetDatasByNos(co,"main",nos,conmsg);
				}
			}
			return odat;
		}

		public int[][] JunKensakuNos(string co,string moji,int xab,int xcl,int[] prate,int ptotal,string conmsg) {
			int[][] nos = null;
			XmlTableInfo xti = GetXmlTableInfo(co,"main");
			if (xti != null) {
				nos = m_zdbclass.JunKensaku(moji,xab,xcl,prate,ptotal,xti.Total);
			}
			return nos;
		}

		/// <summary>
		/// Counts set records in map order and reads only those on page cur of size pmax; the array
		/// is sized for all hits, so slots off the page stay null. With 25 hits, cur 1 and pmax 10,
		/// slots 10 to 19 are filled.
		/// </summary>
		public string[][] GetDatasByMap(string co,string table,byte[] map,int cur,int pmax,string conmsg) {
			string[][] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					if (map != null) {
						ByteFunc bf = new ByteFunc();
						int cnt = 0;
						int mcnt = bf.bm_count(map,0);
						ArrayList fsar = xti.OpenDataFile(0);
						odat = new string[mcnt][];
						for (int i = 0;i < xti.Total;i++) {
							if (bf.bm_qus(map,i) == 1) {
								if (cnt >= cur * pmax && cnt < (cur + 1) * pmax) {
									int sno = -1;
									FileStream fs = xti.GetDataFile(fsar,i,0,ref sno,false);
									bool isdel = false;
									odat[cnt] = xti.MakeData(fs,i,ref isdel);
								}
								cnt++;
							}
						}
						xti.CloseDataFile(fsar);
					}
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		/// <summary>
		/// Reads the first max set records in record order and stops scanning once they are read.
		/// </summary>
		public string[][] GetDatasByMap(string co,string table,byte[] map,int max,string conmsg) {
			string[][] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					if (map != null) {
						ByteFunc bf = new ByteFunc();
						int cnt = 0;
						int mcnt = bf.bm_count(map,0);
						if (mcnt > max) {
							mcnt = max;
						}
						ArrayList fsar = xti.OpenDataFile(0);
						odat = new string[mcnt][];
						for (int i = 0;i < xti.Total;i++) {
							if (bf.bm_qus(map,i) == 1) {
								if (cnt < mcnt) {
									int sno = -1;
									FileStream fs = xti.GetDataFile(fsar,i,0,ref sno,false);
									bool isdel = false;
									odat[cnt] = xti.MakeData(fs,i,ref isdel);
								} else {
									i = xti.Total;
								}
								cnt++;
							}
						}
						xti.CloseDataFile(fsar);
					}
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		/// <summary>
		/// Looks each value up in column key with Inq and sets the one record number found per
		/// value, so a key shared by several records contributes only one.
		/// </summary>
		public byte[] GetMapByArray(string co,string table,string key,ArrayList ar,string conmsg) {
			byte[] map = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					int kno = xti.GetKeyNo(key);
					if (kno > -1) {
						FileStream kpfs = xti.OpenKeyPosfs(kno);
						map = new byte[(xti.Total - 1) / 8 + 1];
						ByteFunc bf = new ByteFunc();
						for (int i = 0;i < ar.Count;i++) {
							int no = xti.Inq(kpfs,kno,(string)ar[i]);
							if (no > -1) {
								bf.bm_set(map,no);
							}
						}
						xti.CloseKeyPosfs(kpfs);
					}
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return map;
		}

		/// <summary>
		/// Translates a map between tables: gathers column skey of every record set in map in
		/// sco/stable, then maps those values onto column okey of oco/otable through GetMapByArray.
		/// The source mutex is held during that call; a Mutex may be re-entered by its owning
		/// thread, so the same table on both sides does not block.
		/// </summary>
		public byte[] GetMapByMap(string oco,string otable,string sco,string stable,byte[] map,string okey,string skey,string conmsg) {
			byte[] omap = null;
			if (CheckContactInfo(conmsg,oco,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(sco,stable);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					xti.OpenPosfs();
					if (map != null) {
						int kno = xti.GetKeyNo(skey);
						if (kno > -1) {
							ArrayList ar = new ArrayList();
							ByteFunc bf = new ByteFunc();
							ArrayList fsar = xti.OpenDataFile(0);
							for (int i = 0;i < xti.Total;i++) {
								if (bf.bm_qus(map,i) == 1) {
									int sno = -1;
									FileStream fs = xti.GetDataFile(fsar,i,0,ref sno,false);
									bool isdel = false;
									string[] gdat = xti.MakeData(fs,i,ref isdel);
									if (gdat != null) {
										ar.Add(gdat[kno]);
									}
								}
							}
							xti.CloseDataFile(fsar);
							omap = GetMapByArray(oco,otable,okey,ar,conmsg);
						}
					}
					xti.ClosePosfs();
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return omap;
		}

		/// <summary>
		/// Returns matching key texts of column key through KeyKensaku.
		/// </summary>
		public string[] GetKeyDatas(string co,string table,string key,string moji,int len,int max,string conmsg) {
			string[] odat = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					int kno = xti.GetKeyNo(key);
					if (kno > -1) {
						FileStream kpfs = xti.OpenKeyPosfs(kno);
						odat = xti.KeyKensaku(kpfs,kno,moji,len,max);
						xti.CloseKeyPosfs(kpfs);
					}
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return odat;
		}

		public string[] GetKeyAllData(string co,string table,string key,int dlen,byte[] gmap) {
			string[] odat = null;
			return odat;
		}

		/// <summary>
		/// For each row of dats, the record number found for its column sid value as a string, or
		/// an empty string when nothing matches.
		/// </summary>
		public string[] GetIdsByDatas(string co,string table,string[][] dats,int sid,string conmsg) {
			string[] ids = null;
			if (CheckContactInfo(conmsg,co,false) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					FileStream kpfs = xti.OpenKeyPosfs(sid);
					ids = new string[dats.Length];
					xti.OpenDataFile(0);
					for (int i = 0;i < dats.Length;i++) {
						int no = xti.Inq(kpfs,sid,dats[i][sid]);
						if (no > -1) {
							ids[i] = no.ToString();
						} else {
							ids[i] = "";
						}
					}
					xti.CloseKeyPosfs(kpfs);
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
				}
			}
			return ids;
		}

		#endregion

		#region データ更新

		/// <summary>
		/// Waits for the table's write mutex, creating it for UnLockU tables, and returns false in
		/// every case. Pair it with WriteUnLock on the same thread.
		/// </summary>
		public bool WriteLock(string co,string table) {
			XmlTableInfo xti = GetXmlTableInfo(co,table);
			if (xti != null) {
				if (xti.WriteMutec == null) {
					xti.WriteMutec = new Mutex(false,"WW-" + co + "-" + table);
				}
				xti.WriteMutec.WaitOne();
			}
			return false;
		}

		/// <summary>
		/// Releases the mutex and, for UnLockU tables, drops it so their reads run unlocked again.
		/// </summary>
		public void WriteUnLock(string co,string table) {
			XmlTableInfo xti = GetXmlTableInfo(co,table);
			if (xti != null && xti.WriteMutec != null) {
				xti.WriteMutec.ReleaseMutex();
				if (xti.UnLockU == true) {
					xti.WriteMutec = null;
				}
			}
		}

		/// <summary>
		/// Queues one row for the next Commit and returns its record number; nothing reaches disk
		/// here. An empty ID queues an addition numbered Total plus queued additions, or an update
		/// of a deleted slot that GetDeleteNo returns. A set ID queues an update of that record,
		/// returning -1 when the ID is not a number.
		/// </summary>
		public int SaveData(string co,string table,string[] dat,string conmsg) {
			int no = -1;
			if (CheckContactInfo(conmsg,co,true) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					xti.OpenPosfs();
					if (dat[1] == "") {
						int dno = 0;
						int delno = xti.GetDeleteNo(ref dno);
						if (delno == -1) {
							no = xti.Total + xti.m_addlst.Count;
							xti.m_addlst.Add(dat);
						} else {
							no = delno;
							dat[1] = delno.ToString();
							xti.m_updlst.Add(dat);
						}
					} else {
						try {
							no = Convert.ToInt32(dat[1]);
						} catch {
						}
						xti.m_updlst.Add(dat);
					}
					xti.ClosePosfs();
				}
			}
			return no;
		}

		/// <summary>
		/// Queues many rows as SaveData does and stores paths as the column layout Commit uses to
		/// expand them. nos[i] is the record number each row is given, -1 when a set ID is not a
		/// number.
		/// </summary>
		public int[] SaveDatas(string co,string table,string[][] paths,string[][] dat,string conmsg) {
			int[] nos = null;
			if (CheckContactInfo(conmsg,co,true) == true) {
				nos = new int[dat.Length];
				for (int i = 0;i < dat.Length;i++) {
					nos[i] = -1;
				}
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					xti.UpdatePaths = paths;
					xti.OpenPosfs();
					int dno = 0;
					for (int i = 0;i < dat.Length;i++) {
						if (dat[i][1] == "") {
							int delno = xti.GetDeleteNo(ref dno);
							if (delno == -1) {
								nos[i] = xti.Total + dno;
								dno++;
								xti.m_addlst.Add(dat[i]);
							} else {
								nos[i] = delno;
								dat[i][1] = delno.ToString();
								xti.m_updlst.Add(dat[i]);
							}
						} else {
							int no = -1;
							try {
								no = Convert.ToInt32(dat[i][1]);
							} catch {
							}
							nos[i] = no;
							xti.m_updlst.Add(dat[i]);
						}
					}
					xti.ClosePosfs();
				}
			}
			return nos;
		}

		/// <summary>
		/// Keeps the extra company, table and key names in instance fields, then behaves as
		/// SaveDatas.
		/// </summary>
		public int[] SaveDatasEx(string co,string table,string[][] paths,string[][] dat,string eco,string etable,string key,string ekey,string conmsg) {
			m_eco = eco;
			m_etable = etable;
			m_key = key;
			m_ekey = ekey;
			int[] nos = SaveDatas(co,table,paths,dat,conmsg);
			return nos;
		}

		/// <summary>
		/// First queued row whose ID equals id, or null.
		/// </summary>
		public string[] GetUpdData(ArrayList updlst,string id) {
			for (int i = 0;i < updlst.Count;i++) {
				string[] dat = (string[])updlst[i];
				if (dat[1] == id) {
					return dat;
				}
			}
			return null;
		}

		/// <summary>
		/// Buckets queued updates by data file (ID / DivDataCount) so Commit rewrites only files
		/// with a non-null bucket; Commit finds the rows themselves through GetUpdData. IDs that
		/// are not numbers are ignored.
		/// </summary>
		public ArrayList[] GetUpdArrayList(int arcnt,ArrayList updlst) {
			ArrayList[] updars = new ArrayList[arcnt];
			for (int i = 0;i < updlst.Count;i++) {
				string[] dat = (string[])updlst[i];
				try {
					int no = Convert.ToInt32(dat[1]);
					int mno = no / DivDataCount;
					if (updars[mno] == null) {
						updars[mno] = new ArrayList();
						updars[mno].Add(dat);
					}
				} catch {
				}
			}
			return updars;
		}

		/// <summary>
		/// Copies a partial row into the full row odat at the positions setid gives: for
		/// UpdatePaths {Upd, ID, name} with name at table column 4, setid is {0, 1, 4} and dat[2]
		/// goes to odat[4]. With null setid dat is returned as is and must already be full width.
		/// </summary>
		public string[] SetFullData(string[] dat,string[] odat,int[] setid) {
			if (setid != null) {
				for (int i = 0;i < setid.Length;i++) {
					odat[setid[i]] = dat[i];
				}
				return odat;
			}
			return dat;
		}

		/// <summary>
		/// Applies the queued changes under the table's mutex. Each data file holding an update is
		/// rewritten from its $$$ copy with every dat.dps offset fixed; updated rows are merged
		/// over the old contents, old keys queued for removal and new keys for addition, and a Del
		/// row becomes a tombstone. Additions are appended with their position entries and keys.
		/// Key changes are then merged into the indexes, streams closed and UpdatePaths cleared.
		/// </summary>
		public void Commit(string co,string table,string conmsg) {
			StringUtil su = new StringUtil();
			if (CheckContactInfo(conmsg,co,true) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.WaitOne();
					}
					try {
					int[] setid = xti.GetSetId(xti.UpdatePaths);
					ArrayList fsar = xti.OpenDataFile(1);
					if (fsar.Count > 0) {
						// An existing dat.dps is updated in place; with no data files it is
						// created empty.
						xti.m_posfs = new FileStream(xti.FDirName + "\\dat.dps",FileMode.Open,FileAccess.ReadWrite);
					} else {
						xti.m_posfs = new FileStream(xti.FDirName + "\\dat.dps",FileMode.Create,FileAccess.ReadWrite);
					}
					xti.OpenTmpFile();
					//更新レコード
					if (xti.m_updlst.Count > 0) {
						ArrayList[] updars = GetUpdArrayList(fsar.Count,xti.m_updlst);
						byte[] lbs = new byte[4];
						byte[] pbs = new byte[4];
						byte[] rdat = null;
						byte[] fbs = new byte[1];
						for (int i = 0;i < updars.Length;i++) {
							if (updars[i] != null) {
								int lp = 0;
								// Record numbers in file i start at DivDataCount * i, 200000 for
								// db-2.dat, and advance by one per record read.
								int no = DivDataCount * i;
								int wpos = 0;
								FileStream wfs = xti.GetDataFile(fsar,i * DivDataCount,2,ref wpos,false);
								FileStream rfs = xti.GetDataReadFile(fsar,i * DivDataCount);
								while (lp == 0) {
									int rcnt = rfs.Read(lbs,0,4);
									if (rcnt == 4) {
										// A size change in any earlier record shifts later
										// offsets, so every record's position entry is rewritten
										// with its new offset wpos.
										xti.m_posfs.Seek(no * 5,SeekOrigin.Begin);
										ByteFunc.SetInt(wpos,pbs,0);
										xti.m_posfs.Write(pbs,0,4);
										int len = ByteFunc.SubInt(lbs,0);
										rdat = new byte[len];
										rfs.Read(rdat,0,len);
										string[] udat = GetUpdData(xti.m_updlst,no.ToString());
										if (udat != null) {
											xti.m_updlst.Remove(udat);
											string[] odat = xti.CreateDatBase(no);
											// A body longer than 3 bytes is live, so its current
											// keys go to the removal list before new values are
											// merged over it; a tombstone has no keys.
											if (len > 3) {
												//旧キーを削除リストへ
												xti.ReadLineBuf(rdat,odat,xti.enc);
												for (int j = 0;j < odat.Length - 2;j++) {
													if (xti.Htflgs[j] == true && odat[j + 2] != "") {
														string[] keys = odat[j + 2].Split('\t');
														for (int k = 0;k < keys.Length;k++) {
															xti.m_dIdx[j].m_delht.HTableAddMPosArray(keys[k],no);
														}
													}
												}
												udat = SetFullData(udat,odat,setid);
											} else {
												udat = SetFullData(udat,odat,setid);
											}
											// The tombstone is a length of 3, a field count of 0
											// and a flag byte set by bm_set: the 7 bytes MakeData
											// reports as deleted. Its flag byte is copied into
											// dat.dps so GetDeleteNo can find the slot.
											if (udat[0] == "Del") {
												byte[] ddat = new byte[7];
												ByteFunc.SetInt(3,ddat,0);
												ByteFunc.SetShort(0,ddat,4);
												ByteFunc bf = new ByteFunc();
												bf.bm_set(ddat,6,0);
												wfs.Write(ddat,0,7);
												fbs[0] = ddat[6];
												xti.m_posfs.Seek(no * 5 + 4,SeekOrigin.Begin);
												xti.m_posfs.Write(fbs,0,1);
												wpos += 7;
											} else {
												byte[] wdat = xti.MakeLineByte(su,xti.enc,udat);
												wfs.Write(wdat,0,wdat.Length);
												fbs[0] = wdat[6];
												xti.m_posfs.Seek(no * 5 + 4,SeekOrigin.Begin);
												xti.m_posfs.Write(fbs,0,1);
												wpos += wdat.Length;
												for (int j = 0;j < udat.Length - 2;j++) {
													if (xti.Htflgs[j] == true && udat[j + 2] != "") {
														string[] keys = udat[j + 2].Split('\t');
														for (int k = 0;k < keys.Length;k++) {
															xti.m_dIdx[j].m_ht.HTableAddMPosArray(keys[k],no);
														}
													}
												}
											}
										} else {
											// Unchanged records are copied byte for byte, keeping
											// their flag byte in dat.dps.
											wfs.Write(lbs,0,4);
											wfs.Write(rdat,0,len);
											wpos += 4 + len;
											fbs[0] = rdat[2];
											xti.m_posfs.Seek(no * 5 + 4,SeekOrigin.Begin);
											xti.m_posfs.Write(fbs,0,1);
										}
										no++;
									} else {
										lp = 1;
									}
								}
								xti.CloseDataReadFile(fsar,i * DivDataCount);
							}
						}
						xti.m_updlst.Clear();
					}
					//追加レコード
					if (xti.m_addlst.Count > 0) {
						int no = xti.Total;
						int wpos = -1;
						// Additions follow the last position entry, as AddRecData expects.
						xti.m_posfs.Seek(0,SeekOrigin.End);
						for (int i = 0;i < xti.m_addlst.Count;i++) {
							string[] adat = (string[])xti.m_addlst[i];
							if (adat[1] == "") {
								string[] bdat = xti.CreateDatBase(-1);
								adat = SetFullData(adat,bdat,setid);
								// wpos starts at -1 and receives the real end offset when
								// GetDataFile opens the file; while that file stays open
								// AddRecData carries it forward.
								FileStream wfs = xti.GetDataFile(fsar,no,1,ref wpos,true);
								if (wfs != null) {
									xti.AddRecData(wfs,su,ref wpos,adat);
									for (int j = 0;j < adat.Length - 2;j++) {
										if (xti.Htflgs[j] == true && adat[j + 2] != "") {
											string[] keys = adat[j + 2].Split('\t');
											for (int k = 0;k < keys.Length;k++) {
												xti.m_dIdx[j].m_ht.HTableAddMPosArray(keys[k],no);
											}
										}
									}
								}
							}
							no++;
							// Total grows with each addition so later readers see the new records.
							xti.Total = no;
						}
						xti.m_posfs.Close();
						xti.m_addlst.Clear();
					}
					// Keys are written and merged only after all data is written.
					xti.CloseTmpFile();
					xti.SaveHTableKeys();
					xti.CloseDataFile(fsar);
					xti.m_posfs.Close();
					xti.NoDeleteFlg = false;
					} finally {
					if (xti.WriteMutec != null) {
						xti.WriteMutec.ReleaseMutex();
					}
					}
					xti.UpdatePaths = null;
				}
			}
		}

		/// <summary>
		/// Discards queued updates, additions and UpdatePaths without touching disk.
		/// </summary>
		public void CancelCommit(string co,string table,string conmsg) {
			if (CheckContactInfo(conmsg,"xx",true) == true) {
				XmlTableInfo xti = GetXmlTableInfo(co,table);
				if (xti != null) {
					xti.m_updlst.Clear();
					xti.m_addlst.Clear();
					xti.UpdatePaths = null;
				}
			}
		}

		#endregion

		#region システム情報

		/// <summary>
		/// DirectoryInfo on the assembly's file path makes Parent the folder holding the assembly,
		/// where edname is looked up. Returns name: version, or name: alone when the file is
		/// missing, ending in CRLF.
		/// </summary>
		private string GetFileVersion(string edname) {
			string ret = "";
			DirectoryInfo di = new DirectoryInfo(Assembly.GetExecutingAssembly().Location);
			if (File.Exists(di.Parent.FullName + "\\" + edname) == true) {
				FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(di.Parent.FullName + "\\" + edname);
				ret = edname + ": " + fvi.FileVersion + "\r\n";
			} else {
				ret = edname + ": \r\n";
			}
			return ret;
		}

		/// <summary>
		/// Returns four strings: code, serial and hk joined by tabs; the limit; option 1 key and
		/// hk; and the versions of the three program files.
		/// </summary>
		public string[] GetTohInfo(string conmsg) {
			string[] info = null;
			if (CheckContactInfo(conmsg,"xx",true) == true) {
				info = new string[4];
				info[0] = m_ai.m_code + "\t" + m_ai.m_sn + "\t" + m_ai.m_hk;
				info[1] = m_ai.m_limit;
				info[2] = m_ai.m_op1key + "\t" + m_ai.m_op1hk;
				info[3] = GetFileVersion("solviVex.exe") + "\t" + GetFileVersion("belriTro.exe") + "\t" + GetFileVersion("valroVex.dll");
			}
			return info;
		}

		/// <summary>
		/// Takes exactly three strings shaped like the first three of GetTohInfo, updates m_ai and
		/// rewrites AppInfo.xml from scratch; the options element is written only when the option
		/// key is not empty.
		/// </summary>
		public bool SaveTohInfo(string[] dat,string conmsg) {
			bool ret = false;
			if (CheckContactInfo(conmsg,"xx",true) == true && dat.Length == 3) {
				try {
					string[] dats = dat[0].Split('\t');
					m_ai.m_code = dats[0];
					m_ai.m_sn = dats[1];
					m_ai.m_hk = dats[2];
					m_ai.m_limit = dat[1];
					dats = dat[2].Split('\t');
					m_ai.m_op1key = dats[0];
					m_ai.m_op1hk = dats[1];
					string fn = m_dir + "\\AppInfo.xml";
					XmlDocument xdoc = new XmlDocument();
					xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><AppInfo/>");
					XmlNode aNode = xdoc.SelectSingleNode("AppInfo");
					XmlUtil.SetInnerText(aNode,"name","solviVex");
					XmlUtil.SetInnerText(aNode,"code",m_ai.m_code);
					XmlUtil.SetInnerText(aNode,"sn",m_ai.m_sn);
					XmlUtil.SetInnerText(aNode,"hk",m_ai.m_hk);
					XmlUtil.SetInnerText(aNode,"limit",m_ai.m_limit);
					if (m_ai.m_op1key != "") {
						XmlNode osNode = xdoc.CreateNode(XmlNodeType.Element,"options","");
						XmlNode oNode = xdoc.CreateNode(XmlNodeType.Element,"option","");
						XmlUtil.SetInnerInt(oNode,"no",1);
						XmlUtil.SetInnerText(oNode,"key",m_ai.m_op1key);
						XmlUtil.SetInnerText(oNode,"hk",m_ai.m_op1hk);
						osNode.AppendChild(oNode);
						aNode.AppendChild(osNode);
					}
					xdoc.Save(fn);
					ret = true;
				} catch {
				}
			}
			return ret;
		}

		private bool ExsitTable(ArrayList Tables,string tbl) {
			for (int i = 0;i < Tables.Count;i++) {
				XmlTableInfo xti = (XmlTableInfo)Tables[i];
				if (xti.Name == tbl) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Names of loaded companies that have a cdinfo table, or null when none.
		/// </summary>
		public string[] GetPatDbList(string conmsg) {
			string[] list = null;
			if (CheckContactInfo(conmsg,"xx",true) == true) {
				string cos = "";
				for (int i = 0;i < m_Cos.Count;i++) {
					XmlCoInfo xci = (XmlCoInfo)m_Cos[i];
					if (ExsitTable(xci.m_Tables,"cdinfo") == true) {
						if (cos != "") {
							cos += "\t";
						}
						cos += xci.Name;
					}
				}
				if (cos != "") {
					list = cos.Split('\t');
				}
			}
			return list;
		}

		/// <summary>
		/// Folder names listed under /top/Dirctorys of SaveFolderList.xml, or null when none.
		/// </summary>
		public string[] GetSaveFolderList(string conmsg) {
			string[] list = null;
			if (CheckContactInfo(conmsg,"xx",true) == true) {
				string fn = m_dir + "\\SaveFolderList.xml";
				if (File.Exists(fn) == true) {
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					xdoc.Load(fn);
					XmlNode dsNode = xdoc.SelectSingleNode("/top/Dirctorys");
					string dirs = "";
					for (int i = 0;i < dsNode.ChildNodes.Count;i++) {
						if (dirs != "") {
							dirs += "\t";
						}
						dirs += dsNode.ChildNodes[i].InnerText;
					}
					if (dirs != "") {
						list = dirs.Split('\t');
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Folder stored for database pdb, or an empty string when the file or entry is missing.
		/// </summary>
		public string GetSaveFolder(string pdb,string conmsg) {
			string dn = "";
			if (CheckContactInfo(conmsg,"xx",true) == true) {
				string fn = m_dir + "\\SaveFolderList.xml";
				if (File.Exists(fn) == true) {
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					xdoc.Load(fn);
					XmlNode dNode = xdoc.SelectSingleNode("/top/SaveDirctorys/SaveDirctory[Db='" + pdb + "']/Dirctory");
					if (dNode != null) {
						dn = dNode.InnerText;
					}
				}
			}
			return dn;
		}

		/// <summary>
		/// Sets or adds the folder entry for pdb; nothing is written when SaveFolderList.xml does
		/// not exist.
		/// </summary>
		public void SaveSaveFolder(string pdb,string dn,string conmsg) {
			if (CheckContactInfo(conmsg,"xx",true) == true) {
				string fn = m_dir + "\\SaveFolderList.xml";
				if (File.Exists(fn) == true) {
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					xdoc.Load(fn);
					XmlNode dsNode = xdoc.SelectSingleNode("/top/SaveDirctorys");
					if (dsNode != null) {
						XmlNode dNode = dsNode.SelectSingleNode("SaveDirctory[Db='" + pdb + "']");
						if (dNode != null) {
							XmlUtil.SetInnerText(dNode,"Dirctory",dn);
						} else {
							dNode = xdoc.CreateNode(XmlNodeType.Element,"SaveDirctory","");
							XmlUtil.SetInnerText(dNode,"Db",pdb);
							XmlUtil.SetInnerText(dNode,"Dirctory",dn);
							dsNode.AppendChild(dNode);
						}
						xdoc.Save(fn);
					}
				}
			}
		}

		#endregion

		#region 公報データ

		public int GetZdbNo() {
			int no = m_zdbclass.GetZdbNo();
			return no;
		}

		public void CopyGaiji(string cdinfo,byte[][] gaiji,int zno) {
			m_zdbclass.CopyGaiji(cdinfo,gaiji,zno);
		}

		public void CopyPatDatas(string cdinfo,int pver,string ks,string file,int kstype,byte[] dat,string conmsg,int zno) {
			m_zdbclass.CopyPatDatas(cdinfo,pver,ks,file,kstype,dat,zno);
		}

		public void CopyPatDatas(string cdinfo,int pver,string ks,string file,int kstype,string conmsg,int zno) {
			m_zdbclass.CopyPatDatas(cdinfo,pver,ks,file,kstype,zno);
		}

		public void SetCopyCount(int cnt,int zno) {
			m_zdbclass.SetCopyCount(cnt,zno);
		}

		public bool PatDbToh(string conmsg,int zno) {
			bool ret = m_zdbclass.PatDbToh(zno);
			return ret;
		}

		public int[] GetPatDbToh(string conmsg,int zno) {
			int[] ret = m_zdbclass.GetPatDbToh(zno);
			return ret;
		}

		public byte[] GetSgmlByPage(int zno,string cdinfo,string ks,string file,string eban,int page) {
			byte[] ret = m_zdbclass.GetSgmlByPage(zno,cdinfo,ks,file,eban,page);
			return ret;
		}

		public string GetPageXml(int no,string cdinfo,string ks,string file,string eban,int pver,string[] sdo,int page,int fs,int fh,int gkan) {
			string ret = m_zdbclass.GetPageXml(no,cdinfo,ks,file,eban,pver,sdo,page,fs,fh,gkan);
			return ret;
		}

		public byte[] GetImageData(int no,string cdinfo,string ks,string file,int id,int bgflg,string conmsg) {
			byte[] ret = m_zdbclass.GetImageData(no,cdinfo,ks,file,id,bgflg);
			return ret;
		}

		/// <summary>
		/// The cast to object makes the null test a reference comparison, bypassing any == operator
		/// ZRtObject may define.
		/// </summary>
		public byte[] GetPatImageData(int zno,string cdinfo,string ks,string file,int id,int bgflg,string conmsg) {
			byte[] ret = null;
			ZRtObject zro = m_zdbclass.m_zserver.GetMyObjectByZId(zno);
			if ((object)zro != null) {
				ret = zro.GetImageData(cdinfo,ks,file,id,bgflg);
			}
			return ret;
		}

		public byte[] GetRawImageData(int no,string cdinfo,string ks,string file,int id,string conmsg) {
			byte[] ret = m_zdbclass.GetRawImageData(no,cdinfo,ks,file,id);
			return ret;
		}

		public byte[][] GetGaiji(int no,string cdinfo) {
			byte[][] ret = m_zdbclass.GetGaiji(no,cdinfo);
			return ret;
		}

		public string GetDrjImageNos(int no,string cdinfo,string ks,string file) {
			string ret = m_zdbclass.GetDrjImageNos(no,cdinfo,ks,file);
			return ret;
		}

		public string GetLayoutData(int no,string cdinfo,string ks,string file,int ino,string nai) {
			string ret = m_zdbclass.GetLayoutData(no,cdinfo,ks,file,ino,nai);
			return ret;
		}

		public string GetLayXml(string nai) {
			return "";
		}

		public string GetZubanInfo(int zno,string cdinfo,string ks,string file,string conmsg) {
			string ret = m_zdbclass.GetZubanInfo(zno,cdinfo,ks,file);
			return ret;
		}

		public string GetSdoText(int zno,string cdinfo,string ks,string file,string[] sdo,string conmsg) {
			string ret = m_zdbclass.GetSdoText(zno,cdinfo,ks,file,sdo);
			return ret;
		}

		public string[] GetSdoTexts(int zno,string cdinfo,string ks,string file,string[] sdo,string conmsg) {
			string[] ret = m_zdbclass.GetSdoTexts(zno,cdinfo,ks,file,sdo);
			return ret;
		}

		public string GetSdoXml(int no,string cdinfo,string ks,string file,string[] Sdo) {
			string ret = m_zdbclass.GetSdoXml(no,cdinfo,ks,file,Sdo);
			return ret;
		}

		public byte[] GetPdfData(int zno,string cdinfo,string ks,string file,int maxpage,string[] sdo,string conmsg) {
			byte[] ret = m_zdbclass.GetPdfData(zno,cdinfo,ks,file,maxpage,sdo);
			return ret;
		}

		public byte[] GetPatPdfData(int zno,string cdinfo,string ks,string file,int maxpage,string[] sdo,string conmsg) {
			byte[] ret = null;
			ZRtObject zro = m_zdbclass.m_zserver.GetMyObjectByZId(zno);
			if ((object)zro != null) {
				ret = zro.GetPdfData(cdinfo,ks,file,maxpage,sdo);
			}
			return ret;
		}

		public string GetPatSdoText(int zno,string cdinfo,string ks,string file,string[] sdo,string conmsg) {
			string ret = "";
			ZRtObject zro = m_zdbclass.m_zserver.GetMyObjectByZId(zno);
			if ((object)zro != null) {
				ret = zro.GetSdoText(cdinfo,ks,file,sdo);
			}
			return ret;
		}

		public string GetSyourokuDoc(int no,string cdinfo,string ks,string file,int ino,string nai,string conmsg) {
			string ret = m_zdbclass.GetSyourokuDoc(no,cdinfo,ks,file,ino,nai);
			return ret;
		}

		/// <summary>
		/// Reads every cdinfo record (the rows are not kept) before ZdbClass builds its copy list.
		/// </summary>
		public void MakeCopyList(string co,string conmsg) {
			GetAllDatas(co,"cdinfo",null,999999999,conmsg);
			m_zdbclass.MakeCopyList();
		}

		#endregion

		#region 公報項目解析

		/// <summary>
		/// Collects unique codes from text where (, ) and , end a code, and ( also drops any text
		/// gathered before it; results are joined by tabs. For (AB,CD),(AB) the result is
		/// AB&lt;TAB&gt;CD. Text after the last separator is never added.
		/// </summary>
		public string GetCos(string mds) {
			ArrayList ar = new ArrayList();
			char[] chars = mds.ToCharArray();
			string co = "";
			for (int i = 0;i < chars.Length;i++) {
				if (chars[i] == '(') {
					co = "";
				} else if (chars[i] == ')') {
					if (co != "") {
						if (ar.IndexOf(co) == -1) {
							ar.Add(co);
						}
						co = "";
					}
				} else if (chars[i] == ',') {
					if (co != "") {
						if (ar.IndexOf(co) == -1) {
							ar.Add(co);
						}
						co = "";
					}
				} else {
					co = co + chars[i];
				}
			}
			string cos = "";
			for (int i = 0;i < ar.Count;i++) {
				if (cos != "") {
					cos += "\t";
				}
				cos += (string)ar[i];
			}
			return cos;
		}

		/// <summary>
		/// Extracts one field's value from a text line whose heading ends in 】. key !date gives a
		/// date as YYYYMMDD; other keys take the text after 】 up to a full-width （ and normalize it
		/// per field. Parse failures inside the try blocks leave the partly processed text or an
		/// empty string.
		/// </summary>
		public string GetDataIpdl(PatReki pr,string line,string key) {
			string ret = "";
			StringUtil su = new StringUtil();
			// A date inside full-width parentheses: three parts split on ． such as 2001, 3 and 5
			// give 20010305; a single year part takes month and day from the text after the
			// closing parenthesis, so 2001 followed by 3月5日 also gives 20010305.
			if (key == "!date") {
				int tpos = line.IndexOf('】');
				int sp = line.IndexOf('（',tpos + 1);
				if (sp > -1) {
					int ep = line.IndexOf('）',sp + 1);
					ret = line.Substring(sp + 1,ep - sp - 1);
					ret = su.ToHankaku(ret,0);
					string[] dates = ret.Split('．');
					if (dates.Length == 3) {
						ret = "";
						try {
							int year = Convert.ToInt32(dates[0]);
							int month = Convert.ToInt32(dates[1]);
							int day = Convert.ToInt32(dates[2]);
							ret = year.ToString("0000") + month.ToString("00") + day.ToString("00");
						} catch {
						}
					} else if (dates.Length == 1) {
						try {
							int year = Convert.ToInt32(ret);
							string md = line.Substring(ep + 1);
							md = su.ToHankaku(md,0);
							int mpos = md.IndexOf("月");
							int dpos = md.IndexOf("日");
							if (mpos > -1 && dpos > -1) {
								int month = Convert.ToInt32(md.Substring(0,mpos));
								int day = Convert.ToInt32(md.Substring(mpos + 1,dpos - mpos - 1));
								ret = year.ToString("0000") + month.ToString("00") + day.ToString("00");
							}
						} catch {
						}
					}
				} else {
					// Without parentheses the text after 】 is converted by PatReki.CnvDate from
					// its WWYNMGDPKYYYYDMDDD format to its YYYYMMDD format.
					ret = line.Substring(tpos + 1);
					ret = pr.CnvDate(ret,pr.WWYNMGDPKYYYYDMDDD,pr.YYYYMMDD);
				}
			} else {
				int tpos = line.IndexOf('】');
				int sp = line.IndexOf('（',tpos + 1);
				if (tpos > -1) {
					if (sp > -1) {
						ret = line.Substring(tpos + 1,sp - tpos - 1);
					} else {
						ret = line.Substring(tpos + 1);
					}
					if (key == "ks") {
						// Publication type titles map to short type codes; an unlisted title is
						// returned unchanged.
						switch (ret) {
							case "公開特許公報":
								ret = "A";
								break;
							case "公表特許公報":
								ret = "T";
								break;
							case "再公表特許":
								ret = "S";
								break;
							case "特許公報":
								ret = "B9";
								break;
							case "登録実用新案公報":
								ret = "U9";
								break;
							case "実用新案公報":
								ret = "Y9";
								break;
						}
					} else if (key == "PN" || key == "AN" || key == "PNE") {
						// The first two characters are dropped; a number starting with 2 split on
						// - becomes a 4-digit year and 6-digit number, so 2001-123 gives
						// 2001000123, and others go through PatReki.CnvNumber.
						ret = su.ToHankaku(ret,2);
						if (ret.Length > 2) {
							ret = ret.Substring(2);
							if (ret.StartsWith("2") == true) {
								try {
									string[] nos = ret.Split('-');
									int year = Convert.ToInt32(nos[0]);
									int num = Convert.ToInt32(nos[1]);
									ret = year.ToString("0000") + num.ToString("000000");
								} catch {
								}
							} else {
								try {
									ret = pr.CnvNumber(ret,"","",pr.WYYHNNNNNN,pr.YYYYNNNNNN);
								} catch {
								}
							}
						}
					} else if (key == "PNI") {
						// The first two characters are a country code and the rest year/number;
						// two-digit years gain 1900, so WO99/12345 gives WO1999012345.
						try {
							ret = su.ToHankaku(ret,6);
							string country = ret.Substring(0,2);
							ret = ret.Substring(2);
							string[] nos = ret.Split('/');
							if (nos.Length == 2) {
								int year = Convert.ToInt32(nos[0]);
								if (year < 100) {
									year += 1900;
								}
								int num = Convert.ToInt32(nos[1]);
								ret = country + year.ToString("0000") + num.ToString("000000");
							}
						} catch {
						}
					} else if (key == "ANI") {
						// Three parts split on /: the second holds country and year, so
						// PCT/JP99/01234 gives JP1999001234.
						try {
							ret = su.ToHankaku(ret,6);
							string[] nos = ret.Split('/');
							if (nos.Length == 3) {
								string country = nos[1].Substring(0,2);
								nos[1] = nos[1].Substring(2);
								int year = Convert.ToInt32(nos[1]);
								if (year < 100) {
									year += 1900;
								}
								int num = Convert.ToInt32(nos[2]);
								ret = country + year.ToString("0000") + num.ToString("000000");
							}
						} catch {
						}
					} else if (key == "RN") {
						// The number between 第 and 号 padded to 10 digits: 第1234567号 gives
						// 0001234567.
						try {
							int npos = line.IndexOf("第");
							int gpos = line.IndexOf("号",npos + 1);
							if (npos > -1 && gpos > -1) {
								string num = line.Substring(npos + 1,gpos - npos - 1);
								num = su.ToHankaku(num,6);
								int rn = Convert.ToInt32(num);
								ret = rn.ToString("0000000000");
							}
						} catch {
						}
					} else if (key == "DS") {
						// The whole text after 】 is reduced to its tab-joined codes by GetCos.
						try {
							string ds = line.Substring(tpos + 1);
							ds = su.ToHankaku(ds,10);
							ret = GetCos(ds);
						} catch {
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Text between the first 【 and the next 】, or empty.
		/// </summary>
		public string GetWTitle(string line) {
			string title = "";
			int sp = line.IndexOf("【");
			if (sp > -1) {
				int ep = line.IndexOf("】",sp + 1);
				if (ep > -1) {
					title = line.Substring(sp + 1,ep - sp - 1);
				}
			}
			return title;
		}

		/// <summary>
		/// Maps a bracketed code from the start of a line, or a 【...】 heading, to {field name,
		/// value}. Some codes pick the field from the line's heading, e.g. (11) with 特許番号 gives RN.
		/// Fields whose values come on later lines (IC, PA, IN, AS, AT, FI, tc, ft) start empty.
		/// Other codes give null, and (86) with another heading gives a pair of nulls.
		/// </summary>
		public string[] GetKeyDatas(PatReki pr,string ktitle,string line) {
			string[] kdat = null;
			string wtitle = "";
			switch (ktitle) {
				case "(11)":
					kdat = new string[2];
					wtitle = GetWTitle(line);
					if (wtitle == "国際公開番号") {
						kdat[0] = "PNI";
						kdat[1] = GetDataIpdl(pr,line,"PNI");
					} else if (wtitle == "公告番号") {
						kdat[0] = "PNE";
						kdat[1] = GetDataIpdl(pr,line,"PNE");
					} else if (wtitle == "特許番号") {
						kdat[0] = "RN";
						kdat[1] = GetDataIpdl(pr,line,"RN");
					} else if (wtitle == "登録番号") {
						kdat[0] = "RN";
						kdat[1] = GetDataIpdl(pr,line,"RN");
					} else {
						kdat[0] = "PN";
						kdat[1] = GetDataIpdl(pr,line,"PN");
					}
					break;
				case "(12)":
					kdat = new string[2];
					kdat[0] = "ks";
					kdat[1] = GetDataIpdl(pr,line,"ks");
					break;
				case "(21)":
					kdat = new string[2];
					wtitle = GetWTitle(line);
					if (wtitle == "国際出願番号") {
						kdat[0] = "ANI";
						kdat[1] = GetDataIpdl(pr,line,"ANI");
					} else {
						kdat[0] = "AN";
						kdat[1] = GetDataIpdl(pr,line,"AN");
					}
					break;
				case "(22)":
					kdat = new string[2];
					kdat[0] = "AD";
					kdat[1] = GetDataIpdl(pr,line,"!date");
					break;
				case "(24)":
					kdat = new string[2];
					kdat[0] = "PDE";
					kdat[1] = GetDataIpdl(pr,line,"!date");
					break;
				case "(43)":
					kdat = new string[2];
					wtitle = GetWTitle(line);
					if (wtitle == "国際公開日") {
						kdat[0] = "PDI";
						kdat[1] = GetDataIpdl(pr,line,"!date");
					} else {
						kdat[0] = "PD";
						kdat[1] = GetDataIpdl(pr,line,"!date");
					}
					break;
				case "(45)":
					kdat = new string[2];
					kdat[0] = "hd";
					kdat[1] = GetDataIpdl(pr,line,"!date");
					break;
				case "(54)":
					kdat = new string[2];
					kdat[0] = "title";
					kdat[1] = GetDataIpdl(pr,line,"title");
					break;
				case "(51)":
					m_ipchan = GetWTitle(line);
					kdat = new string[2];
					kdat[0] = "IC";
					kdat[1] = "";
					break;
				case "(65)":
					kdat = new string[2];
					kdat[0] = "PN";
					kdat[1] = GetDataIpdl(pr,line,"PN");
					break;
				case "(71)":
					kdat = new string[2];
					kdat[0] = "PA";
					kdat[1] = "";
					break;
				case "(72)":
					kdat = new string[2];
					kdat[0] = "IN";
					kdat[1] = "";
					break;
				case "(73)":
					kdat = new string[2];
					kdat[0] = "AS";
					kdat[1] = "";
					break;
				case "(74)":
					kdat = new string[2];
					kdat[0] = "AT";
					kdat[1] = "";
					break;
				case "(81)":
					kdat = new string[2];
					kdat[0] = "DS";
					kdat[1] = GetDataIpdl(pr,line,"DS");
					break;
				case "(86)":
					kdat = new string[2];
					wtitle = GetWTitle(line);
					if (wtitle == "出願日") {
						kdat[0] = "AD";
						kdat[1] = GetDataIpdl(pr,line,"!date");
					} else if (wtitle == "国際出願番号") {
						kdat[0] = "ANI";
						kdat[1] = GetDataIpdl(pr,line,"ANI");
					}
					break;
				case "【公報種別】":
					kdat = new string[2];
					kdat[0] = "ks";
					kdat[1] = GetDataIpdl(pr,line,"ks");
					break;
				case "【ＦＩ】":
					kdat = new string[2];
					kdat[0] = "FI";
					kdat[1] = "";
					break;
				case "【テーマコード（参考）】":
					kdat = new string[2];
					kdat[0] = "tc";
					kdat[1] = "";
					break;
				case "【Ｆターム（参考）】":
					kdat = new string[2];
					kdat[0] = "ft";
					kdat[1] = "";
					break;
				case "【発行日】":
					kdat = new string[2];
					kdat[0] = "hd";
					kdat[1] = GetDataIpdl(pr,line,"!date");
					break;
				case "【出願番号】":
					kdat = new string[2];
					kdat[0] = "AN";
					kdat[1] = GetDataIpdl(pr,line,"AN");
					break;
				case "【指定国】":
					kdat = new string[2];
					kdat[0] = "DS";
					kdat[1] = GetDataIpdl(pr,line,"DS");
					break;
			}
			return kdat;
		}

		/// <summary>
		/// Replaces spaces in columns sp to sp + len - 1 of line with the characters in the same
		/// columns of mipc; sp 3 and len 4 fill blanks in the 4th to 7th characters from the
		/// previous classification line.
		/// </summary>
		public string BurankuSet(string line,string mipc,int sp,int len) {
			char[] lchars = line.ToCharArray();
			char[] mchars = mipc.ToCharArray();
			for (int i = sp;i < sp + len;i++) {
				if (lchars[i] == ' ') {
					lchars[i] = mchars[i];
				}
			}
			string ret = new string(lchars);
			return ret;
		}

		/// <summary>
		/// type 31 returns the text after 】 after ToHankaku, 32 the date as YYYYMMDD, 33 the text
		/// between the first ( and the next ), or the whole text without them.
		/// </summary>
		public string GetPrData(PatReki pr,StringUtil su,string line,int type) {
			string ret = "";
			int tpos = line.IndexOf('】');
			if (tpos > -1) {
				string dat = line.Substring(tpos + 1);
				dat = su.ToHankaku(dat,6);
				if (type == 31) {
					ret = dat;
				} else if (type == 32) {
					ret = GetDataIpdl(pr,line,"!date");
				} else if (type == 33) {
					int sp = dat.IndexOf('(');
					int ep = dat.IndexOf(')',sp + 1);
					if (sp > -1 && ep > -1) {
						ret = dat.Substring(sp + 1,ep - sp - 1);
					} else {
						ret = dat;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Parses a Shift_JIS markup document into {field, value} pairs: characters inside &lt;
		/// &gt; form a tag and the rest forms the current line, which is interpreted when a BR/ tag
		/// closes it. Lines opening with ( start a coded field, lines opening with 【 start headed
		/// fields or add names, and other lines continue the current field. Priority data gathered
		/// along the way is appended as PR and PRD at the end.
		/// </summary>
		public ArrayList GetKeyDatas(string title,byte[] rb) {
			PatReki pr = new PatReki(m_dir + "\\PatDocReki.xml");
			Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
			MemoryStream ms = new MemoryStream(rb);
			StreamReader sr = new StreamReader(ms,enc);
			string doc = sr.ReadToEnd();
			sr.Close();
			ms.Close();
			StringUtil su = new StringUtil();
			char[] chars = doc.ToCharArray();
			string tag = "";
			string line = "";
			string ktitle = "";
			string wtitle = "";
			ArrayList kdats = new ArrayList();
			string[] kdat = null;
			string prco = "";
			string prno = "";
			string prdate = "";
			string prs = "";
			string prds = "";
			m_ipchan = "";
			m_mipc = "";
			int tflg = 0;
			for (int i = 0;i < chars.Length;i++) {
				if (chars[i] == '<') {
					tflg = 1;
				} else if (chars[i] == '>') {
					if (tag.StartsWith("SDO ") == true) {
						string id = su.GetTagValue(tag,"id");
						// Parsing ends at the first SDO element whose id is not BIJ.
						if (id != "BIJ") {
							i = chars.Length;
						}
					}
					if (tag == "BR/") {
						if (line.StartsWith("(") == true) {
							int epos = line.IndexOf(')');
							if (epos > -1) {
								ktitle = line.Substring(0,epos + 1);
							}
							wtitle = "";
							// A line whose field name equals the current field's adds no entry, so
							// the current field stays the target of continuation lines.
							if (kdat == null) {
								kdat = GetKeyDatas(pr,ktitle,line);
								if (kdat != null) {
									kdats.Add(kdat);
								}
							} else {
								string[] ndat = GetKeyDatas(pr,ktitle,line);
								if (ndat != null && kdat[0] != ndat[0]) {
									kdat = ndat;
									kdats.Add(kdat);
								}
							}
							// Each (33) country is joined with the last (31) number into PR and
							// each (32) date into PRD, both tab-separated.
							if (ktitle == "(31)") {
								prno = GetPrData(pr,su,line,31);
							} else if (ktitle == "(32)") {
								prdate = GetPrData(pr,su,line,32);
								if (prds != "") {
									prds += "\t";
								}
								prds += prdate;
							} else if (ktitle == "(33)") {
								prco = GetPrData(pr,su,line,33);
								if (prs != "") {
									prs += "\t";
								}
								prs = prs + prco + " " + prno;
							}
						} else if (line.StartsWith("【") == true) {
							int epos = line.IndexOf('】');
							if (epos > -1) {
								wtitle = line.Substring(0,epos + 1);
								if (wtitle == "【公報種別】" || wtitle == "【ＦＩ】") {
									kdat = GetKeyDatas(pr,wtitle,line);
									kdats.Add(kdat);
								} else if (wtitle == "【氏名又は名称】" || wtitle == "【氏名】") {
									// Name lines add to the current party field (PA, AS, IN or
									// AT), tab-separated; for other fields they are ignored.
									if (kdat[0] == "PA" || kdat[0] == "AS" || kdat[0] == "IN" || kdat[0] == "AT") {
										line = line.Substring(epos + 1);
										if (kdat[1] != "") {
											kdat[1] += "\t";
										}
										kdat[1] += line;
									}
								} else if (wtitle == "【テーマコード（参考）】" || wtitle == "【Ｆターム（参考）】" || wtitle == "【発行日】" || wtitle == "【出願番号】" || wtitle == "【指定国】") {
									kdat = GetKeyDatas(pr,wtitle,line);
									kdats.Add(kdat);
								}
							}
						} else if (kdat == null) {
						} else if (kdat[0] == "IC" || kdat[0] == "FI") {
							if (line != "") {
								if (kdat[1] != "") {
									kdat[1] += "\t";
								}
								// For the 5th and 6th classification editions, blanks in columns 3
								// to 6 are taken from the previous line, and each line becomes the
								// model for the next.
								if (m_ipchan == "国際特許分類第５版" || m_ipchan == "国際特許分類第６版") {
									if (m_mipc != "") {
										line = BurankuSet(line,m_mipc,3,4);
									}
								}
								kdat[1] += line;
								m_mipc = line;
							}
						} else if (kdat[0] == "tc") {
							if (line != "") {
								if (kdat[1] != "") {
									kdat[1] += "\t";
								}
								kdat[1] += line;
							}
						} else if (kdat[0] == "ft" && line != "") {
							// An F-term line splits on spaces into a theme and codes, each code
							// stored with the theme: 4C086 AA01 BB02 gives 4C086 AA01 and 4C086
							// BB02.
							string[] fts = line.Split(' ');
							for (int j = 1;j < fts.Length;j++) {
								if (kdat[1] != "") {
									kdat[1] += "\t";
								}
								kdat[1] += fts[0] + " " + fts[j];
							}
						}
						line = "";
					}
					tflg = 0;
					tag = "";
				} else if (tflg == 0) {
					line = line + chars[i];
				} else {
					tag = tag + chars[i];
				}
			}
			if (prs != "") {
				kdat = new string[2];
				kdat[0] = "PR";
				kdat[1] = prs;
				kdats.Add(kdat);
			}
			if (prds != "") {
				kdat = new string[2];
				kdat[0] = "PRD";
				kdat[1] = prds;
				kdats.Add(kdat);
			}
			return kdats;
		}

		/// <summary>
		/// For a null dockey, reads /top/DBInfo/Data from DlDB\DlDBInfo.xml; when that folder does
		/// not exist it is created and \DlDB is appended. Any other dockey, a missing file or a
		/// failed creation gives an empty string.
		/// </summary>
		public string GetDlDataPath(string dockey) {
			string dn = "";
			if (dockey == null) {
				string fn = m_db_dn + "\\DlDB";
				if (Directory.Exists(fn) == true) {
					fn += "\\DlDBInfo.xml";
					if (File.Exists(fn) == true) {
						XmlDocument xdoc = new XmlDocument();
						xdoc.XmlResolver = null;
						xdoc.Load(fn);
						XmlNode dNode = xdoc.SelectSingleNode("/top/DBInfo/Data");
						if (dNode != null) {
							dn = dNode.InnerText;
							if (Directory.Exists(dn) == false) {
								try {
									Directory.CreateDirectory(dn);
									dn += "\\DlDB";
								} catch {
									dn = "";
								}
							}
						}
					}
				}
			}
			return dn;
		}

		/// <summary>
		/// Parses document.xml only when GetDlDataPath returns a folder; the parsed fields are not
		/// kept. Returns true in every case.
		/// </summary>
		public bool TohIpdlData(string dockey,string name,byte[] rb) {
			string dn = GetDlDataPath(dockey);
			if (dn != "" && name.ToLower() == "document.xml") {
				GetKeyDatas(dockey,rb);
			}
			return true;
		}

		#endregion

		#region 受信メールログ

		/// <summary>
		/// Adds an element named tag + s with one child per piece of dat split on sp; an empty dat
		/// still adds one empty child.
		/// </summary>
		public void AppendChild(XmlNode cNode,string dat,string tag,char sp) {
			XmlNode sNode = cNode.OwnerDocument.CreateNode(XmlNodeType.Element,tag + "s","");
			string[] dats = dat.Split(sp);
			for (int i = 0;i < dats.Length;i++) {
				XmlNode dNode = cNode.OwnerDocument.CreateNode(XmlNodeType.Element,tag,"");
				dNode.InnerText = dats[i];
				sNode.AppendChild(dNode);
			}
			cNode.AppendChild(sNode);
		}

		/// <summary>
		/// Unique names from the comma-separated to and cc lists, in first-seen order.
		/// </summary>
		public ArrayList MakeToUsers(string to,string cc) {
			ArrayList users = new ArrayList();
			string[] dats = null;
			if (to != "") {
				dats = to.Split(',');
				for (int i = 0;i < dats.Length;i++) {
					if (users.IndexOf(dats[i]) == -1) {
						users.Add(dats[i]);
					}
				}
			}
			if (cc != "") {
				dats = cc.Split(',');
				for (int i = 0;i < dats.Length;i++) {
					if (users.IndexOf(dats[i]) == -1) {
						users.Add(dats[i]);
					}
				}
			}
			return users;
		}

		//利用者名がUsersの中の一つのフォルダを指すか
		private static bool IsUserName(string login) {
			// Accepts only a name that stays one folder below Users: no \, / or : and not . or ..
			return login.IndexOfAny(new char[] {'\\','/',':'}) == -1 && login != "." && login != "..";
		}

		/// <summary>
		/// Reads an integer setting from the user's profile, returning def for a name that fails
		/// IsUserName.
		/// </summary>
		public int GetUserProfileInt(string login,string sec,string param,int def) {
			int ret = def;
			if (IsUserName(login) == false) {
				return ret;
			}
			Profile pf = new Profile(m_dir + "\\Users\\" + login,"UserProfile");
			ret = pf.GetProfileInt(sec,param,def);
			return ret;
		}

		/// <summary>
		/// Creates the user's folder when needed, writes the setting and saves the profile.
		/// </summary>
		public void WriteUserProfileInt(string login,string sec,string param,int val) {
			if (IsUserName(login) == false) {
				return;
			}
			Directory.CreateDirectory(m_dir + "\\Users\\" + login);
			Profile pf = new Profile(m_dir + "\\Users\\" + login,"UserProfile");
			pf.WriteProfileInt(sec,param,val);
			pf.SaveProfile();
		}

		/// <summary>
		/// Appends one entry to the user's RecMailLog.xml and writes the body to
		/// RecMailLog\&lt;key&gt;.txt. The user's MaxSave setting (default 50) caps the list, and
		/// the oldest entries and their body files are removed first.
		/// </summary>
		public void SaveRecMailLogByUser(string login,string subject,string body,string to,string from,string cc,string tfname,string docs) {
			if (IsUserName(login) == false) {
				return;
			}
			if (Directory.Exists(m_dir + "\\Users") == false) {
				Directory.CreateDirectory(m_dir + "\\Users");
			}
			if (Directory.Exists(m_dir + "\\Users\\" + login) == false) {
				Directory.CreateDirectory(m_dir + "\\Users\\" + login);
			}
			int max = GetUserProfileInt(login,"RecMail","MaxSave",50);
			string fn = m_dir + "\\Users\\" + login + "\\RecMailLog.xml";
			XmlDocument xdoc = new XmlDocument();
			xdoc.XmlResolver = null;
			if (File.Exists(fn) == true) {
				xdoc.Load(fn);
			} else {
				xdoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Sdis/></top>");
			}
			XmlNode sNode = xdoc.SelectSingleNode("/top/Sdis");
			if (sNode != null) {
				//保存件数を超えた古いものを削除
				if (sNode.ChildNodes.Count >= max) {
					// Leaves max - 1 entries before the new one: with max 50 and 52 entries, dcnt
					// = 3 and the list returns to 50.
					int dcnt = sNode.ChildNodes.Count - max + 1;
					for (int i = 0;i < dcnt;i++) {
						string dkey = XmlUtil.GetInnerText(sNode.ChildNodes[0],"Key","");
						string[] dkeys = dkey.Split('.');
						// Body files are named by the key up to its first dot, so key abc.eml uses
						// abc.txt.
						string dfn = m_dir + "\\Users\\" + login + "\\RecMailLog\\" + dkeys[0] + ".txt";
						if (File.Exists(dfn) == true) {
							File.Delete(dfn);
						}
						sNode.RemoveChild(sNode.ChildNodes[0]);
					}
				}
				XmlNode cNode = xdoc.CreateNode(XmlNodeType.Element,"Sdi","");
				XmlUtil.SetInnerText(cNode,"Key",tfname);
				XmlUtil.SetInnerText(cNode,"Date",DateTime.Now.ToString());
				XmlUtil.SetInnerText(cNode,"From",from);
				AppendChild(cNode,to,"To",',');
				AppendChild(cNode,cc,"Cc",',');
				AppendChild(cNode,docs,"Doc",'\t');
				XmlUtil.SetInnerText(cNode,"Subject",subject);
				sNode.AppendChild(cNode);
				xdoc.Save(fn);
				string[] keys = tfname.Split('.');
				if (Directory.Exists(m_dir + "\\Users\\" + login + "\\RecMailLog") == false) {
					Directory.CreateDirectory(m_dir + "\\Users\\" + login + "\\RecMailLog");
				}
				string bfn = m_dir + "\\Users\\" + login + "\\RecMailLog\\" + keys[0] + ".txt";
				Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
				StreamWriter sw = new StreamWriter(bfn,false,enc);
				sw.Write(body);
				sw.Close();
			}
		}

		/// <summary>
		/// Logs the mail for every distinct recipient in to and cc under the shared mutex; false
		/// when any step throws.
		/// </summary>
		public bool SaveRecMailLog(string subject,string body,string to,string from,string cc,string tfname,string docs) {
			bool ret = false;
			RecMailLogMutec.WaitOne();
			try {
				ArrayList users = MakeToUsers(to,cc);
				for (int i = 0;i < users.Count;i++) {
					SaveRecMailLogByUser((string)users[i],subject,body,to,from,cc,tfname,docs);
				}
				ret = true;
			} catch {
			}
			RecMailLogMutec.ReleaseMutex();
			return ret;
		}

		public string GetNodeDatas(XmlNode cNode,string tag) {
			string ret = "";
			XmlNode sNode = cNode.SelectSingleNode(tag);
			if (sNode != null) {
				for (int i = 0;i < sNode.ChildNodes.Count;i++) {
					if (ret != "") {
						ret += ",";
					}
					ret += sNode.ChildNodes[i].InnerText;
				}
			}
			return ret;
		}

		/// <summary>
		/// One entry as key, from, date, to list, cc list, document list and subject joined by
		/// tabs, the lists comma-joined.
		/// </summary>
		public string GetSdiData(XmlNode cNode) {
			string ret = "";
			string key = XmlUtil.GetInnerText(cNode,"Key","");
			string from = XmlUtil.GetInnerText(cNode,"From","");
			string date = XmlUtil.GetInnerText(cNode,"Date","");
			string tos = GetNodeDatas(cNode,"Tos");
			string ccs = GetNodeDatas(cNode,"Ccs");
			string docs = GetNodeDatas(cNode,"Docs");
			string subject = XmlUtil.GetInnerText(cNode,"Subject","");
			ret = key + "\t" + from + "\t" + date + "\t" + tos + "\t" + ccs + "\t" + docs + "\t" + subject;
			return ret;
		}

		/// <summary>
		/// All entries of the user's log in stored order, oldest first, or null when missing or
		/// unreadable.
		/// </summary>
		public string[] GetRecMailLog(string login) {
			string[] logs = null;
			RecMailLogMutec.WaitOne();
			try {
				string fn = m_dir + "\\Users\\" + login + "\\RecMailLog.xml";
				if (IsUserName(login) && File.Exists(fn) == true) {
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					xdoc.Load(fn);
					XmlNode sNode = xdoc.SelectSingleNode("/top/Sdis");
					if (sNode != null) {
						logs = new string[sNode.ChildNodes.Count];
						for (int i = 0;i < sNode.ChildNodes.Count;i++) {
							logs[i] = GetSdiData(sNode.ChildNodes[i]);
						}
					}
				}
			} catch {
			}
			RecMailLogMutec.ReleaseMutex();
			return logs;
		}

		/// <summary>
		/// Body text stored under the key's part before its first dot, or an empty string.
		/// </summary>
		public string GetRecMailLogBody(string login,string key) {
			string body = "";
			RecMailLogMutec.WaitOne();
			string[] keys = key.Split('.');
			string fn = m_dir + "\\Users\\" + login + "\\RecMailLog\\" + keys[0] + ".txt";
			if (IsUserName(login) && File.Exists(fn) == true) {
				Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
				StreamReader sr = new StreamReader(fn,enc);
				body = sr.ReadToEnd();
				sr.Close();
			}
			RecMailLogMutec.ReleaseMutex();
			return body;
		}

		/// <summary>
		/// Deletes the comma-separated keys' entries and body files, saving the log only when
		/// something was removed.
		/// </summary>
		public void DeleteRecMailLog(string login,string keys) {
			RecMailLogMutec.WaitOne();
			if (keys != "" && IsUserName(login)) {
				string fn = m_dir + "\\Users\\" + login + "\\RecMailLog.xml";
				if (File.Exists(fn) == true) {
					XmlDocument xdoc = new XmlDocument();
					xdoc.XmlResolver = null;
					xdoc.Load(fn);
					XmlNode sNode = xdoc.SelectSingleNode("/top/Sdis");
					if (sNode != null) {
						string[] dkeys = keys.Split(',');
						bool updflg = false;
						for (int i = 0;i < dkeys.Length;i++) {
							XmlNode cNode = sNode.SelectSingleNode("Sdi[Key='" + dkeys[i] + "']");
							if (cNode != null) {
								string[] names = dkeys[i].Split('.');
								string dfn = m_dir + "\\Users\\" + login + "\\RecMailLog\\" + names[0] + ".txt";
								if (File.Exists(dfn) == true) {
									File.Delete(dfn);
								}
								sNode.RemoveChild(cNode);
								updflg = true;
							}
						}
						if (updflg == true) {
							xdoc.Save(fn);
						}
					}
				}
			}
			RecMailLogMutec.ReleaseMutex();
		}

		#endregion

		/// <summary>
		/// Waits for every loaded table's write mutex, creating missing ones, and releases none;
		/// each stays owned by the calling thread.
		/// </summary>
		public void AllLock() {
			for (int i = 0;i < m_Cos.Count;i++) {
				XmlCoInfo xci = (XmlCoInfo)m_Cos[i];
				for (int j = 0;j < xci.m_Tables.Count;j++) {
					XmlTableInfo xti = (XmlTableInfo)xci.m_Tables[j];
					if (xti.WriteMutec == null) {
						xti.WriteMutec = new Mutex(false,"WW-" + xci.Name + "-" + xti.Name);
					}
					xti.WriteMutec.WaitOne();
				}
			}
		}
	}
}
