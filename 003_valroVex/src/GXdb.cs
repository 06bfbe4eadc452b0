/*
 * Keeps a table of fixed 12-byte slots (id, update value, body offset) beside a stream of record
 * bodies, either wholly in memory or, when m_newdb is positive, backed by membase.dat on disk.
 * Each slot's offset points into m_txts, which holds Shift-JIS text lines ending in CRLF or
 * length-prefixed binary rows built by WriteLineData. SetDataToArray rewrites a body in place,
 * then shifts the offsets of later slots through UpdatePosMemBase. In disk mode, reads with rw 0
 * go to a cached copy of membase.dat loaded under a lock on m_lockh, while writes go to
 * m_tfilebase; FlushMemBase closes that stream before membase.dat$$$ replaces membase.dat. The
 * rest reads key settings from m_baseNode to build KeyDoc and KeyIndex objects, pulls values out
 * of XML-like lines and column arrays, and loads data files directly or through DbData workers.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections;
using System.Threading;
using quaneTro;

namespace valroVex
{
	//-------------
	// GXdb
	//-------------
	#region GXdb
	public partial class GXdb {
		/// <summary>
		/// Shift-JIS encoding, set in the constructor, used for every text line and column value
		/// written to or read from m_txts.
		/// </summary>
		System.Text.Encoding	enc;

		int		mdiv;			// 作業サブ割合
		public string 	m_tdn;			// データベースのパス
		public string 	m_dn;			// データベースのパス
		public string		m_data;	// データベースのパス
		string 	m_co;			// コレクションの名前
		string 	m_table;		// テーブルの名前
		int		cdiv;			// 作業割合
		int		m_mem;			// メモリ50M/10M

		public int		m_space;		// 空きスペース
		public string 	m_subserver;	// サブサーバ
		string	m_mkey;			// キーのインデックス
		public XmlNode	m_baseNode;		// テーブル要素のパス
		public string		m_tag;			// タグ名

		XmlNode		m_subhosts;
		int			nextid;			// 次にセットするId（primary id)
		int			autocommit;		// autocommit

		public int	m_newnextid;
		public int	m_zload;
		public int	m_zcount;

		/// <summary>
		/// Counts calls to either SetDataToArray overload whose record had upd greater than zero.
		/// </summary>
		int		updcnt;

		/// <summary>
		/// Write side of the slot table in disk mode: PutMemBase, AddMemBase and
		/// MemBaseCount/GetMemBase with rw 1 use it, and FlushMemBase and CloseMemBase close it and
		/// set it to null.
		/// </summary>
		System.IO.FileStream	m_tfilebase;
		/// <summary>
		/// Used only as a lock object here, guarding the load of membase.dat and reads from the
		/// cached m_membase.
		/// </summary>
		public System.IO.MemoryStream	m_lockh;
		/// <summary>
		/// Slot table: the full table when m_newdb is 0, or a read-only cached copy of membase.dat
		/// in disk mode, loaded lazily by OpenRFileBase.
		/// </summary>
		public System.IO.MemoryStream	m_membase;
		/// <summary>
		/// Whole seconds from GetTick, refreshed each time the cached slot table is loaded or read.
		/// </summary>
		public long		m_lasttick;

		/// <summary>
		/// Slot numbers marked deleted by DeleteDataToArray; SetDataToArray removes a slot number
		/// again when it writes that slot.
		/// </summary>
		ArrayList		m_delbase;
		/// <summary>
		/// Record bodies addressed by the offset in bytes 8-11 of each slot; offsets stay valid
		/// only because every in-place rewrite is followed by UpdatePosMemBase.
		/// </summary>
		MemoryStream	m_txts;
		ArrayList		m_infos;
		HTable[]		m_hkey;
		public KeyDoc[]		m_keydoc;
		public KeyIndex[]	m_keyindex;
		int				m_minpos;
		/// <summary>
		/// Positive selects the disk-backed mode; 0 keeps the slot table only in m_membase. Set
		/// once in the constructor before InitMemBase runs.
		/// </summary>
		int				m_newdb;
		Mutex			mu;
		Mutex			wmu;
		public string		m_myhost;
		public int			m_binary;
		public ArrayList	m_hosts;
		public int			m_hostsid;
		ArrayList		m_lar;
		/// <summary>
		/// Filled by the constructor with seven namespace names split from one comma-separated
		/// string.
		/// </summary>
		public string[]		m_ref;
		
		/// <summary>
		/// Prepares the slot table for the directory tdn. In disk mode no stream is opened;
		/// UpdateMemBase is called only when the directory exists, membase.dat is absent and
		/// data0.xml is present. In memory mode an empty m_membase is created. m_delbase is reset
		/// in both modes.
		/// </summary>
		public void InitMemBase(string tdn)
		{
			m_tdn = tdn;
			if(m_newdb > 0)
			{
				if(Directory.Exists(tdn)==true)
				{
					// UpdateMemBase（バックアップの旧バージョン
					string fn = tdn + "\\membase.dat";
					if(File.Exists(fn) == false)
					{
						// data0.xml が存在している場合
						string ckf = tdn + "\\data0.xml";
						if(File.Exists(ckf) == true)
						{
							UpdateMemBase(tdn,fn);
						}
					}
				}
			}
			else
			{
				m_membase = new MemoryStream();
			}
			m_delbase = new ArrayList();
		}

		/// <summary>
		/// Only acts in disk mode with an open write stream. The write stream is flushed and closed
		/// before the files are touched, then membase.dat is deleted if present and membase.dat$$$
		/// is renamed to membase.dat. The cached read copy is also dropped so the next read reloads
		/// the new file.
		/// </summary>
		public void FlushMemBase()
		{
			if(m_newdb > 0 && m_tfilebase != null)
			{
				m_tfilebase.Flush();
				m_tfilebase.Close();
				string fn = m_tdn + "\\membase.dat";
				string fn2 = m_tdn + "\\membase.dat$$$";

				if(File.Exists(fn) == true) File.Delete(fn);
				File.Move(fn2,fn);

				m_tfilebase = null;
				if(m_membase != null)
				{
					m_membase.Close();
					m_membase = null;
				}
			}
		}

		/// <summary>
		/// Loads membase.dat into memory in one read only when no cache exists; a missing file
		/// gives an empty table. The lock on m_lockh is re-entrant, so callers that already hold it
		/// can call this safely.
		/// </summary>
		public void OpenRFileBase()
		{
			if(m_membase == null)
			{
				string fn;

				fn = m_tdn + "\\membase.dat";

				if(File.Exists(fn) == true)
				{
					FileStream f;
					byte[] wbuf;
					lock(m_lockh)
					{
						f = new FileStream(fn,FileMode.Open);
						wbuf = new byte[f.Length];
						f.Read(wbuf,0,wbuf.Length);
						f.Close();
						m_membase = new MemoryStream(wbuf);
						m_lasttick = GetTick();
					}
				}
				else
				{
					m_membase = new MemoryStream();					
				}
			}
		}

		/// <summary>
		/// DateTime ticks are 100 ns, so dividing by 10,000,000 gives whole seconds; for example
		/// 25,000,000 ticks give 2.
		/// </summary>
		public long GetTick()
		{
			DateTime mdt;
			long	tk;
			mdt = DateTime.Now;
			tk = mdt.Ticks / 10000000L; // 1秒毎
			return(tk);
		}

		/// <summary>
		/// Frees the cached slot table so the next read reloads it, and sets nextid to 0.
		/// </summary>
		public void InitMemBase()
		{
			// メモリを解放して次回オープン 検索後のデータの場合
			if(m_membase != null)
			{
				m_membase.Close();
				m_membase = null;
			}
			nextid = 0;
		}

		/// <summary>
		/// Returns the slot count as byte length divided by 12; for example 1,200 bytes give 100
		/// slots. rw 0 counts the cached read copy (loading it first), rw 1 counts the write
		/// stream, or 0 if it is closed. In memory mode rw is ignored.
		/// </summary>
		public int MemBaseCount(int rw)
		{
			int	sz = -1;
			if(m_newdb > 0)
			{
				if(rw == 0)
				{
					lock(m_lockh)
					{
						OpenRFileBase();
						sz = (int)m_membase.Length / 12;
						m_lasttick = GetTick();
					}
				}
				else
				{
					if(m_tfilebase != null) sz = (int)m_tfilebase.Length / 12;
					else sz = 0;
				}
			}
			else
			{
				sz = (int)m_membase.Length / 12;
			}

			return(sz);		
		}

		/// <summary>
		/// Reads the 12 bytes at offset no*12, so slot 3 starts at byte 36. rw selects the cached
		/// read copy or the write stream in disk mode, as in MemBaseCount.
		/// </summary>
		public byte[] GetMemBase(int rw,int no)
		{
			byte[] wbuf = new byte[12];
			if(m_newdb > 0)
			{
				if(rw == 0)
				{
					lock(m_lockh)
					{
						OpenRFileBase();
						m_membase.Seek(no*12,System.IO.SeekOrigin.Begin);
						m_membase.Read(wbuf,0,12);
						m_lasttick = GetTick();
					}
				}
				else
				{
					m_tfilebase.Seek(no*12,System.IO.SeekOrigin.Begin);
					m_tfilebase.Read(wbuf,0,12);
				}
			}
			else
			{
				m_membase.Seek(no*12,System.IO.SeekOrigin.Begin);
				m_membase.Read(wbuf,0,12);
			}
			return(wbuf);	
		}

		/// <summary>
		/// Overwrites slot no in place. In disk mode this always targets the write stream, so
		/// m_tfilebase must be open.
		/// </summary>
		public void PutMemBase(int no,byte[] buf)
		{
			if(m_newdb > 0)
			{
				m_tfilebase.Seek(no*12,System.IO.SeekOrigin.Begin);
				m_tfilebase.Write(buf,0,12);
			}
			else
			{
				m_membase.Seek(no*12,System.IO.SeekOrigin.Begin);
				m_membase.Write(buf,0,12);
			}			
		}

		/// <summary>
		/// Appends one slot at the end of the table, whatever the current position; the first 12
		/// bytes of buf are written.
		/// </summary>
		public void AddMemBase(byte[] buf)
		{
			if(m_newdb > 0)
			{
				m_tfilebase.Seek(0,System.IO.SeekOrigin.End);
				m_tfilebase.Write(buf,0,12);
			}
			else
			{
				m_membase.Seek(0,System.IO.SeekOrigin.End);
				m_membase.Write(buf,0,12);
			}
		}

		/// <summary>
		/// Disk mode closes only the write stream and leaves the cached read copy alone; memory
		/// mode closes and drops the whole in-memory table.
		/// </summary>
		public void CloseMemBase()
		{
			if(m_newdb > 0)
			{
				if(m_tfilebase != null) m_tfilebase.Close();
				m_tfilebase = null;
			}
			else
			{
				m_membase.Close();
				m_membase = null;
			}
		}




		//-----------------
		// コンストラクタ
		//-----------------
		public GXdb(string tdn,int newdb)
		{
			// Sets default values; m_newdb must be assigned before InitMemBase(tdn), because that
			// call branches on it.
			mdiv = 10000;	// サブワーク割合
			cdiv = 100;		// 作業割合
			autocommit = 200000;
			m_tdn = "";		// データベースのパス
			m_dn = "";		// データベースのパス
			m_data = "";
			m_co = "";		// コレクションの名前
			m_table = "";	// テーブルの名前
			m_subserver = "";
			m_mkey = "";	// キーのインデックス
			m_tag = "";		// タグ名
			nextid = -1;	// 検索中ならレコード番号

			m_newnextid = 1;

			m_lockh = new MemoryStream();
			m_lasttick = -1;
			m_minpos = -1;

			m_adds = new ArrayList();

			m_dar = new ArrayList();

			m_myhost = "local";

			m_hosts = new ArrayList();
			m_lar = new ArrayList();

			string rs = "System,System.Collections,System.Collections.Generic,System.Text,System.IO,System.Data,System.Xml";
			m_ref = rs.Split(',');

			m_newdb = newdb;

			enc = Encoding.GetEncoding("SHIFT-JIS");
			m_dn = "";
			InitMemBase(tdn);	// メモリの領域を初期化

			m_txts = new MemoryStream();
			m_infos = new ArrayList();
		}

		//--------------
		// hosts 取得
		//--------------
		public string[] GetHostIds(string skey)
		{
			// Counts the records in ctl.dat, each a 4-byte id, a 2-byte length and that many
			// bytes, and fills an array of that size with "0". Then every subs child in ctl.xml
			// writes its host into the index given by its id. Example: 3 records and one sub with
			// id 1 and host h give {"0","h","0"}. Returns null when ctl.dat is missing.
			string[] ret = null;

			string fn = m_dn + "\\" + m_co + "\\" + m_table + "\\key"+ skey + "\\ctl.dat";
			if(File.Exists(fn) == true)
			{
				int mlen = 0;
				FileStream fid;
				fid = new FileStream(fn,FileMode.Open,FileAccess.Read);
				byte[] gbuf;
				gbuf = new byte[fid.Length];
				fid.Read(gbuf,0,(int)fid.Length);
				mlen = (int)fid.Length;
				fid.Close();

				int htno = 0;
				int si;
				si = 0;
				while(si < mlen)
				{
					int tid = ByteFunc.SubInt(gbuf,si); si+=4;
					int len = ByteFunc.SubShort(gbuf,si); si+=2;
					// member len
					si+=len;
					htno++;
				}
				ret = new string[htno];
				for(int i=0;i<ret.Length;i++)
				{
					ret[i] = "0";
				}

				fn = m_dn + "\\" + m_co + "\\" + m_table + "\\key"+ skey + "\\ctl.xml";
				if(File.Exists(fn) == true)
				{
					XmlDocument doc = new XmlDocument();
					doc.Load(fn);

					XmlNode sNodes = doc.SelectSingleNode("top/subs");
					for(int i=0;i<sNodes.ChildNodes.Count;i++)
					{
						XmlNode sNode = sNodes.ChildNodes[i].SelectSingleNode("id");
						int tid = Convert.ToInt32(sNode.InnerText);
						sNode = sNodes.ChildNodes[i].SelectSingleNode("host");
						ret[tid] = sNode.InnerText;
					}
				}
			}
			return(ret);
		}

		// host,port 取得
		public Hashtable GetSubHostNamePort(string xdn)
		{
			// For each child of /serviceenv/subhosts in serviceenv.xml, stores "no,host,port"
			// under the integer key no; for example no 2, host a, port 80 gives ht[2] = "2,a,80".
			// A null xdn returns an empty table.
			Hashtable ht = new Hashtable();
			if(xdn != null)
			{
				string gn = xdn + "\\" + "serviceenv.xml";
				XmlDocument doc = new XmlDocument();
				doc.Load(gn);

				XmlNode sNodes = doc.SelectSingleNode("/serviceenv/subhosts");
				for(int i=0;i<sNodes.ChildNodes.Count;i++)
				{
					XmlNode sNode = sNodes.ChildNodes[i].SelectSingleNode("no");
					int tid = Convert.ToInt32(sNode.InnerText);

					sNode = sNodes.ChildNodes[i].SelectSingleNode("host");
					string host = sNode.InnerText;

					sNode = sNodes.ChildNodes[i].SelectSingleNode("port");
					string port = sNode.InnerText;
				
					ht[tid] = tid.ToString() + "," + host + "," + port;
				}

			}
			return(ht);
		}

		public byte[] ReadIdxData(string skey,int no)
		{
			string fn;

			// Returns the whole of dat-<no>.dat from the key directory of the current collection
			// and table.
			fn = m_dn + "\\" + m_co + "\\" + m_table + "\\key"+ skey + "\\dat-" + no + ".dat";
			FileStream fip = new FileStream(fn,FileMode.Open,FileAccess.Read);
			byte[] buf = new byte[fip.Length];
			fip.Read(buf,0,(int)fip.Length);
			fip.Close();
			return(buf);
		}

		//---------------------
		// membase位置変更 
		//---------------------
		public void UpdatePosMemBase(int tpos,int mplen)
		{
			// Called after a body at tpos changed length by mplen bytes. Every slot whose offset
			// lies strictly after tpos is moved by mplen. Example: a line at 120 grows from 10 to
			// 14 bytes, so mplen is 4 and a slot pointing at 130 now points at 134. The rewritten
			// slot itself, at exactly tpos, is left alone. This works on the write side (rw 1).
			byte[] buf=null;

			int cnt = MemBaseCount(1);
			for(int i=0;i<cnt;i++)
			{
				buf = GetMemBase(1,i);
				int txtpos = ByteFunc.SubInt(buf,8);
				if(txtpos > tpos)
				{
					ByteFunc.SetInt(txtpos+mplen,buf,8);
					PutMemBase(i,buf);
				}
			}
		}

		//----------------------
		// 改行位置を探す
		//----------------------
		public int GetNextBrPos(int tpos)
		{
			// Scans m_txts byte by byte from tpos for a line feed and returns the offset just
			// after it; for "abc\r\n" at 100 it returns 105. Returns -1 when tpos is at or past
			// the end.
			byte[] buf = new byte[1];
			int ret = -1;
			if(tpos < m_txts.Length)
			{
				m_txts.Seek(tpos,System.IO.SeekOrigin.Begin);
				int pos=0;
				int f=0;
				while(f==0)
				{
					m_txts.Read(buf,0,1);
					if(buf[0] == 10)
					{
						f = 1;
						ret = tpos+pos+1;
					}
					pos++;
				}
			}
			return(ret);
		}


		/// <summary>
		/// Stores a text record in slot pos. If the slot exists and mi.txt is not empty, a slot
		/// with no body gets the line appended to m_txts. Otherwise m_txts is rebuilt as prefix,
		/// new line, rest, and later offsets are shifted by the size change. An empty mi.txt clears
		/// the offset to -1 and keeps the old id. A pos at or past the count appends a new slot.
		/// </summary>
		public void SetDataToArray(int rw,int pos,MemInfo mi)
		{
			if(mi.upd > 0)
			{
				updcnt++;
			}

			byte[] nxtbuf = null;
			if(pos < MemBaseCount(rw))
			{
				nxtbuf = GetMemBase(rw,pos);
				if(mi.txt != "")
				{
					int dpos = -1;

					int txtpos = ByteFunc.SubInt(nxtbuf,8);
					if(txtpos == -1)
					{
						// 追加
						txtpos = (int)m_txts.Seek(0,SeekOrigin.End);

						byte[] d2 = enc.GetBytes(mi.txt + "\r\n");
						m_txts.Write(d2,0,d2.Length);

						ByteFunc.SetInt(mi.id,nxtbuf,0);
						ByteFunc.SetInt(mi.upd,nxtbuf,4);
						ByteFunc.SetInt(txtpos,nxtbuf,8);
					}
					else
					{
						byte[] buf1 = null;

						// 前 0-txtpos 
						if(txtpos > 0)
						{
							buf1 = new byte[txtpos];
							m_txts.Seek(0,System.IO.SeekOrigin.Begin);
							m_txts.Read(buf1,0,txtpos);
						}

						// 次の行から最後まで
						byte[] buf2 = null;
						int nxtpos = GetNextBrPos(txtpos);
						if(nxtpos > -1)
						{
							// dpos is the old line length including CRLF; it stays -1 when no line
							// end is found, and then no offsets are shifted.
							dpos = nxtpos - txtpos;
							buf2 = new byte[m_txts.Length - nxtpos];
							m_txts.Seek(nxtpos,System.IO.SeekOrigin.Begin);
							m_txts.Read(buf2,0,(int)m_txts.Length-nxtpos);
						}

						// m_txts is replaced by a fresh stream, so the new line lands exactly at
						// txtpos and later bodies follow it.
						m_txts.Close();
						m_txts = new MemoryStream();
						if(buf1 != null)
						{
							m_txts.Write(buf1,0,buf1.Length);
						}
						byte[] d2 = enc.GetBytes(mi.txt + "\r\n");
						m_txts.Write(d2,0,d2.Length);
						if(buf2 != null)
						{
							m_txts.Write(buf2,0,buf2.Length);
						}

						ByteFunc.SetInt(mi.id,nxtbuf,0);
						ByteFunc.SetInt(mi.upd,nxtbuf,4);
						ByteFunc.SetInt(txtpos,nxtbuf,8);

						if(dpos > -1)
						{
							if(dpos != d2.Length)
							{
								UpdatePosMemBase(txtpos,d2.Length - dpos);
							}
						}
					}
				}
				else
				{
					ByteFunc.SetInt(mi.upd,nxtbuf,4);
					ByteFunc.SetInt(-1,nxtbuf,8);
				}
				// Writing a slot undoes an earlier delete of the same slot number.
				int di = m_delbase.IndexOf(pos);
				if(di > -1) m_delbase.RemoveAt(di);
				PutMemBase(pos,nxtbuf);
			}
			else
			{
				nxtbuf = new byte[12];
				ByteFunc.SetInt(mi.id,nxtbuf,0);
				ByteFunc.SetInt(mi.upd,nxtbuf,4);
				if(mi.txt != "")
				{
					int txtpos = (int)m_txts.Seek(0,SeekOrigin.End);

					byte[] d2 = enc.GetBytes(mi.txt + "\r\n");
					m_txts.Write(d2,0,d2.Length);

					ByteFunc.SetInt(txtpos,nxtbuf,8);
				}
				else
				{
					ByteFunc.SetInt(-1,nxtbuf,8);
				}
				AddMemBase(nxtbuf);
			}
		}

		/// <summary>
		/// Encodes a row as a 2-byte column count (dat.Length), then for each non-null column from
		/// index 2 on: a 2-byte index, a 2-byte byte length and the Shift-JIS bytes. Columns 0 and
		/// 1 are never written. Example: {"x","y","7",null,"ab"} gives header 5, entry (2,1,"7")
		/// and entry (4,2,"ab"), 13 bytes in all.
		/// </summary>
		public byte[] WriteLineData(string[] dat)
		{
			MemoryStream ms = new MemoryStream();
			ByteFunc bf = new ByteFunc();
			byte[] sno = new byte[2];
			ByteFunc.SetShort(dat.Length,sno,0);
			ms.Write(sno,0,2);

			for(int i=2;i<dat.Length;i++)
			{
				if(dat[i] != null)
				{
					ByteFunc.SetShort(i,sno,0);
					ms.Write(sno,0,2);
					byte[] hgbuf = enc.GetBytes(dat[i]);
					ByteFunc.SetShort(hgbuf.Length,sno,0);
					ms.Write(sno,0,2);
					ms.Write(hgbuf,0,hgbuf.Length);
				}
			}
			ms.Flush();
			ms.Seek(0,SeekOrigin.Begin);
			byte[] buf = new byte[ms.Length];
			ms.Read(buf,0,(int)ms.Length);
			ms.Close();
			return(buf);
		}

		/// <summary>
		/// Linear search returning the first position in cno that holds kno, or -1.
		/// </summary>
		public int ConvertPathNo(int[] cno,int kno)
		{
			for(int i=0;i<cno.Length;i++)
			{
				if(cno[i] == kno) return(i);
			}
			return(-1);
		}


		/// <summary>
		/// Decodes a WriteLineData row. With paths null, the result has one entry per column:
		/// entries 0 and 1 are "" and missing columns stay null. With paths, entry j gets the
		/// column chosen for paths[j]; when two paths choose the same column, only the first one
		/// gets a value.
		/// </summary>
		public string[] ReadLineData(byte[] bdat,string[][] paths)
		{
			int dlen = ByteFunc.SubShort(bdat,0);

			string[] ret=null;
			int pos = 2;

			// Path はコレクション以下のディレクトリで作成されているか?
			// また、排他をチェック

			int[]	cno = null;
			if(paths != null)
			{
				ret = new string[paths.Length];
				cno = new int[paths.Length];
				for(int j=0;j<paths.Length;j++)
				{
					// @system, @filter and @id map to columns 0, 1 and 2; other paths map to the
					// value from paths[j][1] plus 2. For rows built by WriteLineData, columns 0
					// and 1 are never present, so @system and @filter entries stay null.
					if(paths[j][0] == "@system") cno[j] = 0;
					else if(paths[j][0] == "@filter") cno[j] = 1;
					else if(paths[j][0] == "@id") cno[j] = 2;
					else
					{
						cno[j] = StringUtil.ToIntKBan(paths[j][1])+2;
					}
				}
			}
			else
			{
				ret = new string[dlen];
				ret[0] = "";
				ret[1] = "";
			}

			while(pos < bdat.Length)
			{
				int	colno = ByteFunc.SubShort(bdat,pos);
				pos+=2;
				int	valsLen = ByteFunc.SubShort(bdat,pos);

				pos+=2;

				if(paths == null)
				{
					ret[colno] = enc.GetString(bdat,pos,valsLen);
					pos+= valsLen;
				}
				else
				{
					int km = ConvertPathNo(cno,colno);
					if(km > -1)
					{
						ret[km] = enc.GetString(bdat,pos,valsLen);
						pos+= valsLen;
					}
					else
					{
						pos+= valsLen;
					}
				}
			}
			return(ret);
		}

		/// <summary>
		/// Same slot logic as the text overload, but each body in m_txts is a 2-byte length
		/// followed by a WriteLineData row. To replace a body, the old length prefix is read to
		/// find where the next body starts. Example: an old 13-byte row at 40 ends at 55, and a new
		/// 20-byte row shifts later offsets by 7. The prefix itself never changes size.
		/// </summary>
		public void SetDataToArray(int rw,int pos,BinaryInfo bi)
		{
			byte[] d0=new byte[2];

			if(bi.upd > 0)
			{
				updcnt++;
			}

			byte[] nxtbuf=null;
			if(pos < MemBaseCount(rw))
			{
				nxtbuf = GetMemBase(rw,pos);
				if(bi.dat != null)
				{
					int dpos = -1;

					int txtpos = ByteFunc.SubInt(nxtbuf,8);
					if(txtpos == -1)
					{
						// 追加
						txtpos = (int)m_txts.Seek(0,SeekOrigin.End);

						byte[] d2 = WriteLineData(bi.dat);
						ByteFunc.SetShort(d2.Length,d0,0);
						m_txts.Write(d0,0,2);
						m_txts.Write(d2,0,d2.Length);
						ByteFunc.SetInt(bi.id,nxtbuf,0);
						ByteFunc.SetInt(bi.upd,nxtbuf,4);
						ByteFunc.SetInt(txtpos,nxtbuf,8);
					}
					else
					{
						byte[] buf1 = null;
						// 前 0-txtpos 
						if(txtpos > 0)
						{
							buf1 = new byte[txtpos];
							m_txts.Seek(0,System.IO.SeekOrigin.Begin);
							m_txts.Read(buf1,0,txtpos);
						}

						// 次のレコードから最後まで
						byte[] buf2 = null;
						int nxtpos = -1;
						if(txtpos < m_txts.Length)
						{
							m_txts.Seek(txtpos,System.IO.SeekOrigin.Begin);
							m_txts.Read(d0,0,2);
							nxtpos = txtpos + 2 + ByteFunc.SubShort(d0,0);
						}
						if(nxtpos > -1)
						{
							dpos = nxtpos - txtpos - 2;
							buf2 = new byte[m_txts.Length - nxtpos];
							m_txts.Seek(nxtpos,System.IO.SeekOrigin.Begin);
							m_txts.Read(buf2,0,(int)m_txts.Length-nxtpos);
						}

						m_txts.Close();
						m_txts = new MemoryStream();
						if(buf1 != null)
						{
							m_txts.Write(buf1,0,buf1.Length);
						}
						byte[] d2 = WriteLineData(bi.dat);
						ByteFunc.SetShort(d2.Length,d0,0);
						m_txts.Write(d0,0,2);
						m_txts.Write(d2,0,d2.Length);
						if(buf2 != null)
						{
							m_txts.Write(buf2,0,buf2.Length);
						}

						ByteFunc.SetInt(bi.id,nxtbuf,0);
						ByteFunc.SetInt(bi.upd,nxtbuf,4);
						ByteFunc.SetInt(txtpos,nxtbuf,8);

						if(dpos > -1)
						{
							if(dpos != d2.Length)
							{
								UpdatePosMemBase(txtpos,d2.Length-dpos);
							}
						}
					}
				}
				else
				{
					ByteFunc.SetInt(bi.upd,nxtbuf,4);
					ByteFunc.SetInt(-1,nxtbuf,8);
				}
				int di = m_delbase.IndexOf(pos);
				if(di > -1) m_delbase.RemoveAt(di);
				PutMemBase(pos,nxtbuf);
			}
			else
			{
				nxtbuf = new byte[12];
				ByteFunc.SetInt(bi.id,nxtbuf,0);
				ByteFunc.SetInt(bi.upd,nxtbuf,4);
				if(bi.dat != null)
				{
					int txtpos = (int)m_txts.Seek(0,SeekOrigin.End);

					byte[] d2 = WriteLineData(bi.dat);
					ByteFunc.SetShort(d2.Length,d0,0);
					m_txts.Write(d0,0,2);
					m_txts.Write(d2,0,d2.Length);
					ByteFunc.SetInt(txtpos,nxtbuf,8);
				}
				else
				{
					ByteFunc.SetInt(-1,nxtbuf,8);
				}
				AddMemBase(nxtbuf);
			}
		}

		// データの削除
		public void DeleteDataToArray(int no)
		{
			// Marks slot no deleted with id -1, upd 2 and offset -1, and records the number in
			// m_delbase. The body bytes stay in m_txts with nothing pointing to them. The slot is
			// read on the write side, so in disk mode m_tfilebase must be open.
			byte[] nxtbuf = GetMemBase(1,no);
			ByteFunc.SetInt(-1,nxtbuf,0);
			ByteFunc.SetInt(2,nxtbuf,4);
			ByteFunc.SetInt(-1,nxtbuf,8);
			PutMemBase(no,nxtbuf);
			m_delbase.Add(no);
		}

		//------------
		// セット
		//------------
		public void SetData(object dat,int flg)
		{
			// Setter chosen by flg; dat must be the exact type each branch casts to, and flg
			// values outside 0-9 are ignored. Flag 3 replaces m_baseNode only when the named file
			// exists. Flag 5 parses dat as XML text rather than as a path.
			if(flg == 0)		// データベースディレクトリ名
			{
				m_dn = (string)dat;
			}
			else if(flg == 1) 	//	メモリ
			{
				m_mem = (int)dat;

			}
			else if(flg == 2) 
			{
				if(dat != null) 
				{
					m_mkey = (string)dat;	// キーにセットする項目名

				}
			}
			else if(flg == 3) 
			{
				if(File.Exists((string)dat) == true)
				{
					XmlDocument doc = new XmlDocument();
					doc.Load((string)dat);
					m_baseNode = doc.SelectSingleNode("/top");
				}
			}
			else if(flg == 4) 
			{
				m_tag = (string)dat;	// タグの名前

			}
			else if(flg == 5) 	
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml((string)dat);
				m_subhosts = doc.SelectSingleNode("subhosts");
			}
			else if(flg == 6) 	
			{
				mdiv = (int)dat;
			}
			else if(flg == 7) 	
			{
				m_space = (int)dat;
			}
			else if(flg == 8) 	
			{
				m_subserver = (string)dat;
			}
			else if(flg == 9) 	
			{
				m_data = (string)dat;
			}
		}

		//------------
		// int変換
		//------------
		public int CnvInt(XmlNode fNode,int err)
		{
			// Returns err for any exception, including a null node.
			int	ret;
			ret = err;
			try
			{
				ret = Convert.ToInt32(fNode.InnerText);
			}
			catch
			{
				ret = err;
			}
			return(ret);
		}

		/// <summary>
		/// An empty string or text that cannot be parsed returns err; a null string passes the
		/// check and Convert.ToInt32 turns it into 0.
		/// </summary>
		public int CnvInt(string sdat,int err)
		{
			int	ret;
			ret = err;
			if(sdat != "")
			{
				try
				{
					ret = Convert.ToInt32(sdat);
				}
				catch
				{
				}
			}
			return(ret);
		}

		/// <summary>
		/// Parses the first double-quoted value in the line; &lt;r id="42"&gt; gives 42. A line
		/// without two quotes or with a non-numeric value gives -1.
		/// </summary>
		public int GetIdFromXml(string line)
		{
			int ret;
			int is0,is1;
			string fm;
			ret = -1;
			try
			{
				is0 = line.IndexOf("\"",0);
				is1 = line.IndexOf("\"",is0+1);
				fm = line.Substring(is0+1,is1-is0-1);
				ret = Convert.ToInt32(fm);
			}
			catch
			{
			}
			return(ret);
		}

		public string GetDataFromXml(string tag,string[] dat)
		{
			string retv = null;

			if(tag.Substring(0,1) == "@")
			{
				if(tag == "@id")
				{
					return(dat[2]);
				}
			}
			else
			{
				int cno = StringUtil.ToIntKBan(tag) + 2;
				return(dat[cno]);
			}
			return(retv);
		}

		//-------------------
		// XMLからデータ取得
		//-------------------
		public string GetDataFromXml(string tag,string line)
		{
			// A "@name" tag reads the attribute name="..." found after a space; for ' k="ab"' it
			// returns ab. A plain tag returns the text between <tag> and </tag>. It returns ""
			// when only </tag> appears, and null when neither appears.
			string retv = null;
			if(tag.Substring(0,1) == "@")
			{
				string tmptag = " " + tag.Substring(1) + "=\"";
				int ss = line.IndexOf(tmptag);
				if(ss > -1)
				{
					int en = line.IndexOf("\"",ss+tmptag.Length+1);
					if(en > -1)
					{
						retv = line.Substring(ss+tmptag.Length,en-ss-tmptag.Length);
					}
				}
			}
			else
			{
				string fgetTag = "<" + tag + ">";
				int ss = line.IndexOf(fgetTag);
				if(ss > -1)
				{
					int en = line.IndexOf("</"+tag+">");
					retv = line.Substring(ss+fgetTag.Length,en-ss-fgetTag.Length);
				}
				else
				{
					ss = line.IndexOf("</"+tag+">");
					if(ss > -1)
					{
						retv = "";
					}
				}
			}
			return(retv);
		}

		//-------------------
		// XMLへデータ設定
		//-------------------
		public string SetDataFromXml(string tag,string val,string line)
		{
			// Replaces the text between the first <tag> and the following </tag> with val;
			// <n>x</n> with val y becomes <n>y</n>. A line without <tag> is returned unchanged.
			string retv = line;

			string fgetTag = "<" + tag + ">";
			int ss = line.IndexOf(fgetTag);
			if(ss > -1)
			{
				int en = line.IndexOf("</"+tag+">");
				retv = line.Substring(0,ss+fgetTag.Length);
				retv += val;
				retv += line.Substring(en);
			}

			return(retv);
		}

		//----------------------
		// メモリへデータ読み込み (単スレッド)
		//----------------------
		public void ReadData(string fdn)
		{
			int		fnum;
			fnum = 0;
			int fl = 0;
			while(fl == 0)
			{
				// Reads data0.xml, data1.xml and so on, stopping at the first missing number.
				string fin = fdn + "\\data"+fnum+".xml";
				if(File.Exists(fin) == true)
				{
					StreamReader fio = new StreamReader(fin,enc);
					int lno=0;
					string tdat = fio.ReadLine();
					while(tdat != null)
					{
						MemInfo mi = new MemInfo();
						// A line with a numeric id goes into slot id and sets nextid to that id
						// plus 1, taken from the last such line read rather than the largest.
						// Otherwise the line number within the current file is used, and it
						// restarts at 0 for each file.
						mi.id = GetIdFromXml(tdat);

						if(mi.id > -1)
						{
							nextid = mi.id + 1;
							SetDataToArray(0,mi.id,mi);
						}
						else
						{
							SetDataToArray(0,lno,mi);
						}
						lno++;

						tdat = fio.ReadLine();
					}
					fio.Close();
				}
				else
				{
					fl = 1;
				}
				fnum++;
			}

		}

		/// <summary>
		/// Not read or written in the shown code apart from its creation in the constructor.
		/// </summary>
		public ArrayList	m_adds;
		/// <summary>
		/// DbData workers, each with its own thread and nextid, started by ReadData_new and joined
		/// by WaitReadData.
		/// </summary>
		public ArrayList	m_dar;

		public void WaitReadData()
		{
			int i;
			int fl = 0;
			// Polls until no worker thread is alive, sleeping 200 ms per worker on every pass, so
			// three workers cost 600 ms per pass.
			while(fl == 0)
			{
				fl = 1;
				for(i=0;i<m_dar.Count;i++)
				{
					DbData sd = (DbData)(m_dar[i]);
					if(sd.th.IsAlive == true)
					{
						fl = 0;
					}
					Thread.Sleep(200);
				}
			}
			// nextid becomes the largest worker nextid; with workers at 120 and 340 it is 340, and
			// with no workers it stays -1.
			nextid = -1;
			for(i=0;i<m_dar.Count;i++)
			{
				DbData sd = (DbData)(m_dar[i]);
				if(sd.nextid > nextid)
				{
					nextid = sd.nextid;
				}
			}
		}

		// データ個数
		public int GetLastId()
		{
			// Slot count from the size of membase.dat, with 12 bytes per slot; 0 when the file is
			// missing.
			int lastId=0;

			string fn = m_tdn + "\\membase.dat";

			if(File.Exists(fn) == true)
			{
				FileInfo fi = new FileInfo(fn);
				lastId = (int)fi.Length / 12;
			}
			return(lastId);
		}

		public void ReadData_new()
		{
			// With workers, starts each one and then blocks until all finish; otherwise nextid is
			// taken from the slot count on disk.
			if(m_dar.Count > 0)	// すでに分割されている
			{
				for(int tf=0;tf<m_dar.Count;tf++)
				{
					DbData at = (DbData)(m_dar[tf]);
					at.StartReadData();
				}

				WaitReadData();
			}
			else
			{
				nextid = GetLastId();
			}
		}

		//------------------
		// 項目タイプの取得
		//  flg : 0=Type 1=NGram2
		//------------------
		public int GetKeyType(string key,int flg,ref int lvl,ref int press)
		{
			int retv=0;
			lvl = 0;
			press = 0;
			// Each child of the first child of m_baseNode holds colon-separated text: the field
			// name is the first part, the type name is the second, and the index setting is the
			// fourth. flg 0 maps String, Integer and node to 0, 1 and -1. flg 1 takes the part of
			// the index setting before "|" and before "-": NGramPos gives 1, NGram2 gives 2,
			// NGram3 gives 3, AGram3 gives 4, zindex gives 5, anything else gives 0. Example:
			// "zindex-abc|3|p" gives 5 with lvl 3 and press 1. Unmatched cases return 0.
			for(int i=0;i<m_baseNode.FirstChild.ChildNodes.Count;i++)
			{
				string fwt = m_baseNode.FirstChild.ChildNodes[i].InnerText;
				string[] fwts;
				fwts = fwt.Split(':');
				if(fwts[0] == key)
				{
					if(flg == 0)
					{
						if(fwts[1] == "String") return(0);
						if(fwts[1] == "Integer") return(1);
						if(fwts[1] == "node") return(-1);
					}
					else if(flg == 1)
					{
						string[] cwts = fwts[3].Split('|');
						string[] gwts = cwts[0].Split('-');
						if(gwts[0] == "NGramPos") return(1);
						if(gwts[0] == "NGram2") return(2);
						if(gwts[0] == "NGram3") return(3);
						if(gwts[0] == "AGram3") return(4);
						if(gwts[0] == "zindex")
						{
							if(cwts.Length > 1)
							{
								lvl = Convert.ToInt32(cwts[1]);
								if(cwts.Length > 2 && cwts[2] == "p") press = 1;
							}
							return(5);
						}
						else return(0);
					}
				}
			}
			return(retv);
		}

		public string GetKeySDO(string key)
		{
			// Returns the part after "-" in the index setting for AGram3 and zindex fields, such
			// as abc from "zindex-abc|3"; every other case returns "".
			for(int i=0;i<m_baseNode.FirstChild.ChildNodes.Count;i++)
			{
				string fwt = m_baseNode.FirstChild.ChildNodes[i].InnerText;
				string[] fwts;
				fwts = fwt.Split(':');
				if(fwts[0] == key)
				{
					string[] cwts = fwts[3].Split('|');
					string[] gwts = cwts[0].Split('-');
					if(gwts[0] == "AGram3")
					{
						return(gwts[1]);
					}
					if(gwts[0] == "zindex")
					{
						if(gwts.Length > 1)
						{
							return(gwts[1]);
						}
						return("");
					}
					return("");
				}
			}
			return("");
		}

		//------------------
		// キーXMLの設定
		//------------------
		public KeyDoc ReadKeyDoc(string fdn,string[] ktmp)
		{
			int lvl = 0;
			int press = 0;
			KeyDoc kDoc = new KeyDoc();
			// The flg 0 call writes lvl and press into throwaway locals; only the flg 1 call fills
			// the KeyDoc fields.
			kDoc.m_type = GetKeyType(ktmp[0],0,ref lvl,ref press);
			kDoc.m_keytype = GetKeyType(ktmp[0],1,ref kDoc.m_lvl,ref kDoc.m_press);
			if(ktmp.Length > 1)
			{
				kDoc.m_ffind = System.Convert.ToInt32(ktmp[1]);
			}
			kDoc.m_sdo = GetKeySDO(ktmp[0]);
			kDoc.Open(fdn,ktmp[0]);
			kDoc.m_co = m_co;
			kDoc.m_table = m_table;

			// For zindex keys, makes sure the zkey directory named after kDoc.m_skey exists and
			// opens a brariMexDB under it. This step runs after Open.
			if(kDoc.m_keytype == 5)
			{
				if(Directory.Exists(m_dn+"\\"+m_co+"\\"+m_table+"\\zkey"+kDoc.m_skey) == false)
				{
					Directory.CreateDirectory(m_dn+"\\"+m_co+"\\"+m_table+"\\zkey"+kDoc.m_skey);
				}
				kDoc.m_gdb = new brariMexDB(m_dn,m_co+"\\"+m_table+"\\zkey"+kDoc.m_skey);
			}
			return(kDoc);
		}

		public KeyIndex ReadKeyIndex(string fdn,string[] ktmp)
		{
			int lvl=0;
			int press=0;
			// Same setup as ReadKeyDoc, without the optional ktmp[1] value and the zindex store;
			// m_myhost is copied before Open is called.
			KeyIndex kIndex = new KeyIndex();
			kIndex.m_type = GetKeyType(ktmp[0],0,ref lvl,ref press);
			kIndex.m_keytype = GetKeyType(ktmp[0],1,ref kIndex.m_lvl,ref kIndex.m_press);
			kIndex.m_myhost = m_myhost;

			kIndex.m_sdo = GetKeySDO(ktmp[0]);
			kIndex.Open(fdn,ktmp[0]);
			kIndex.m_co = m_co;
			kIndex.m_table = m_table;
			return(kIndex);
		}
	}

	#endregion
}
