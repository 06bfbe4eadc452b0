/*
 * Maintains a sorted key index on disk in which each record holds a key and the integer positions
 * stored under it. Records are kept first in an in-memory sorted list, then written as numbered
 * data files under a key folder, with a control file that lists the boundary key of each block.
 * UpdateKeyData uses FindAddBuf to locate the key or its insertion point, and ReadBufData.Add
 * merges the new position, so a record grows from one position to a list and then to a packed byte
 * form. SaveKey either chunks the whole list into files on the first save, or routes the records
 * into the existing blocks and lets one thread per sub-host rewrite its blocks; it then rebuilds
 * ctl.dat and reloads the block keys through ReadDats. Lookups map a key or a wildcard pattern to
 * a range of blocks with GetBlockDoc, group those blocks by host from ctl.xml, and start one
 * ExeSubHostInfo thread per host; the readers share a cached block under a lock on this object.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using quaneTro;
using cyviVo;
using System.Xml;
using System.Threading;
namespace valroVex
{

public class KeyDoc {
	/// <summary>
	/// Parsed view of one key record: byte 0 is the record type, bytes 1-2 are the key length, then
	/// come the key bytes and a payload chosen by type. type stays -1 when built from null, and Add
	/// treats that as a brand-new key.
	/// </summary>
	public class ReadBufData {
		public byte[] rb = null;
		/// <summary>
		/// len is the key length and rpos the single position of a type 0 record. cnt is the number
		/// of position ints for type 1, and the packed byte count for types 2 and 3.
		/// </summary>
		public int len=-1,type=-1,cnt=-1,rpos = -1;//（２）
		/// <summary>
		/// ominpos is filled only when the record was read with rd 1. SetBm and SetAr use it in
		/// place of the caller's minpos whenever it is set.
		/// </summary>
		public int ominpos = -1;

		public ReadBufData() {
		}
		public ReadBufData(byte[] buf,int rd)
		{
			if (buf != null ) {
				int _pos = 0 ;
				// The cursor skips the type byte, the two-byte length and the key itself, so the
				// payload starts at 3 plus len. For a 5-byte key that is offset 8.
				type = ByteFunc.SubByte(buf,_pos);_pos++;
				len = ByteFunc.SubShort(buf,_pos);_pos+=2;
				_pos += len;//(1)

				if (type == 0) {
					rpos= ByteFunc.SubInt(buf,_pos);//(2)
				} else if (type ==1 ) {
					cnt = ByteFunc.SubInt(buf,_pos);_pos+=4;//(3)
					// rb keeps the raw position ints, four bytes each, so rb.Length is cnt times
					// 4.
					rb = ByteFunc.SubByte(buf,_pos,cnt*4);//(4)
				} else if (type ==2) {
					// With rd 1, a type 2 record carries its own base int before the byte count;
					// JReadBlock.Next and ReadBlockData parse the same layout. With rd 0, the
					// count follows the key directly.
					if (rd == 1) {
						ominpos = ByteFunc.SubInt(buf,_pos);_pos+=4;
					}
					cnt = ByteFunc.SubInt(buf,_pos);_pos+=4;//(3)
					rb = ByteFunc.SubByte(buf,_pos,cnt);
				} else if (type ==3) {
					cnt = ByteFunc.SubInt(buf,_pos);_pos+=4;//(3)
					rb = ByteFunc.SubByte(buf,_pos,cnt);
				}
			}
		}
		/// <summary>
		/// Returns a new record with mpos added and promotes the type as the record grows: no
		/// record becomes type 0, type 0 becomes a two-entry type 1, and a type 1 with more than
		/// 100 entries is packed into type 2 against minpos. The key bytes are copied from buf, so
		/// buf must be the record this object was parsed from, or null for a new key.
		/// </summary>
		public byte[] Add(byte[] buf,byte[] datdat,int mpos,int minpos) {
			//(3)
			byte[] rbuf = null;
			int _pos = 0;
			if (type == -1) {
				// Example: a 4-byte key gives 3+4+4 = 11 bytes, holding type 0, length 4, the key
				// and mpos.
				rbuf = new byte[3+datdat.Length+4];//(1)
				ByteFunc.SetByte((byte)0,rbuf,_pos);_pos++;
				ByteFunc.SetShort(datdat.Length,rbuf,_pos);_pos+=2;
				ByteFunc.SetByte(datdat , rbuf,_pos,datdat.Length);_pos+=datdat.Length;
				ByteFunc.SetInt(mpos,rbuf,_pos);//(2)
			} else if (type == 0) {
				// Layout is the key header, count 2, the old position and the new position. With
				// len 4 that is 3+4+12 = 19 bytes.
				rbuf = new byte[3+len+4+4+4];//(4)
				ByteFunc.SetByte((byte)1 , rbuf,_pos);_pos++;
				// Copying from offset 1 of buf reuses the length and key while the type byte
				// written above replaces the old one.
				ByteFunc.SetByte(buf , 1,rbuf,_pos,2+len);_pos+=2+len;//(4-1)
				ByteFunc.SetInt(2 , rbuf,_pos);_pos+=4;//(4-2)
				ByteFunc.SetInt(rpos , rbuf,_pos);_pos+=4;//(4-3)
				ByteFunc.SetInt(mpos , rbuf,_pos);//(4-4)
			} else if (type ==1) {
				// Past 100 entries, the plain int list is replaced by the packed form that
				// MakeIntByte builds from the old list, mpos and minpos. The count written here is
				// the packed byte length, not a number of entries.
				if (cnt > 100 ) {
					byte[] ibuf = ByteFunc.MakeIntByte(rb,mpos , minpos);
					rbuf = new byte[3+len+4+ibuf.Length];
					ByteFunc.SetByte((byte)2 , rbuf,_pos);_pos++;
					ByteFunc.SetByte(buf , 1,rbuf,_pos,2+len);_pos+=2+len;//(0-1)
					ByteFunc.SetInt(ibuf.Length,rbuf,_pos);_pos+=4;//(0-2)
					ByteFunc.SetByte(ibuf , rbuf,_pos,ibuf.Length);//(0-3)
				} else {
					// Otherwise the list grows by one int: 3+len bytes of header, 4 for the count
					// and (cnt+1)*4 for the entries, with mpos appended after the copied old
					// entries.
					rbuf = new byte[3+len+4+(cnt+1)*4];
					ByteFunc.SetByte((byte)type , rbuf,_pos);_pos++;
					ByteFunc.SetByte(buf , 1,rbuf,_pos,2+len);_pos+=2+len;//(0-1)
					ByteFunc.SetInt(cnt+1,rbuf,_pos);_pos+=4;//(0-2)
					ByteFunc.SetByte(rb , rbuf,_pos,rb.Length);_pos+=rb.Length;//(0-3)
					ByteFunc.SetInt(mpos,rbuf,_pos);
				}
			} else if (type ==2) {
				byte[] ibuf = ByteFunc.AddIntByte(rb,mpos , minpos);
				rbuf = new byte[3+len+4+ibuf.Length];
				// Types 2 and 3 keep their type byte, so the first 3+len bytes are copied whole;
				// only the byte count and the packed bytes change.
				ByteFunc.SetByte(buf ,rbuf , _pos,3+len);_pos+=3+len;//(0-1)
				ByteFunc.SetInt(ibuf.Length,rbuf,_pos);_pos+=4;//(0-2)
				ByteFunc.SetByte(ibuf , rbuf,_pos,ibuf.Length);//(0-3)
			} else if (type ==3) {
				// Type 3 is packed by AddIntByte without a base position, unlike type 2.
				byte[] ibuf = ByteFunc.AddIntByte(rb,mpos );
				rbuf = new byte[3+len+4+ibuf.Length];
				ByteFunc.SetByte(buf ,rbuf , _pos,3+len);_pos+=3+len;//(0-1)
				ByteFunc.SetInt(ibuf.Length,rbuf,_pos);_pos+=4;//(0-2)
				ByteFunc.SetByte(ibuf , rbuf,_pos,ibuf.Length);//(0-3)
			}
			return rbuf;
		}
		//(4)
		public byte[] Delete(byte[] buf,byte[] datdat,int mpos,int minpos) {
			//(4) 位置を除き、位置が残らなければnull
			byte[] rbuf = null;
			int _pos = 0;
			// A type 0 record either comes back unchanged as buf or, when its one position equals
			// mpos, gives null.
			if (type == 0) {
				if (rpos != mpos) {
					rbuf = buf;
				}
			} else if (type ==1) {
				// Copies each four-byte entry that differs from mpos, so every copy of mpos is
				// dropped. The copied header keeps type 1, and the new count is the surviving byte
				// length divided by 4.
				MemoryStream ms = new MemoryStream();
				for (int i = 0;i < rb.Length;i += 4) {
					if (ByteFunc.SubInt(rb,i) != mpos) {
						ms.Write(rb,i,4);
					}
				}
				if (ms.Length > 0) {
					rbuf = new byte[3+len+4+ms.Length];
					ByteFunc.SetByte(buf ,rbuf , _pos,3+len);_pos+=3+len;//(0-1)
					ByteFunc.SetInt((int)ms.Length/4,rbuf,_pos);_pos+=4;//(0-2)
					ByteFunc.SetByte(ms.ToArray() , rbuf,_pos,(int)ms.Length);//(0-3)
				}
			} else if (type ==2 || type ==3) {
				// Packed entries are handled with base minpos for type 2 and 0 for type 3, with
				// mpos passed to GetIntArrayEx. They are re-encoded with the same base only when
				// the returned list is not empty.
				ArrayList dar = ByteFunc.GetIntArrayEx(rb,(type == 2) ? minpos : 0,mpos);
				if (dar.Count > 0) {
					byte[] ibuf = ByteFunc.GetIntByte(dar,(type == 2) ? minpos : 0);
					rbuf = new byte[3+len+4+ibuf.Length];
					ByteFunc.SetByte(buf ,rbuf , _pos,3+len);_pos+=3+len;//(0-1)
					ByteFunc.SetInt(ibuf.Length,rbuf,_pos);_pos+=4;//(0-2)
					ByteFunc.SetByte(ibuf , rbuf,_pos,ibuf.Length);//(0-3)
				}
			}
			return rbuf;
		}
		//Delete
		//(5)
		public void SetBm(BmFunc bmf,int minpos) {
			// Sets a bit in bmf for each position of the record. Type 2 is decoded against ominpos
			// when the record carried its own base, and against the caller's minpos otherwise.
			if (type == 0) {//(5-a)
				bmf.Set(rpos);
			} else if (type ==1) {//(5-b)
				for (int _pos = 0 ; _pos < rb.Length ; _pos+=4) {
					int pos = ByteFunc.SubInt(rb,_pos);
					bmf.Set(pos);//(5-b-1)(5-b-2)
				}
			} else if (type ==2) {//(5-d)
				if (ominpos > -1) {
					ByteFunc.SetIntByByte(bmf,rb,ominpos);
				} else {
					ByteFunc.SetIntByByte(bmf,rb,minpos);
				}
			} else if (type ==3) {//(5-e)
				ByteFunc.SetIntByByte(bmf,rb);
			}
		}
		//(6)
		public void SetAr(ArFunc af,int minpos) {
			// Same walk as SetBm, but the positions are appended to af.m_ar in stored order;
			// AddDat uses this to gather the positions of two records into one list.
			if (type == 0) {//(5-a)
				af.m_ar.Add(rpos);
			} else if (type ==1) {//(5-b)
				for (int _pos = 0 ; _pos < rb.Length ; _pos+=4) {
					int pos = ByteFunc.SubInt(rb,_pos);
					af.m_ar.Add(pos);//(5-b-1)(5-b-2)
				}
			} else if (type ==2) {//(5-d)
				if (ominpos > -1) {
					ByteFunc.SetIntByByte(af.m_ar,rb,ominpos);
				} else {
					ByteFunc.SetIntByByte(af.m_ar,rb,minpos);
				}
			} else if (type ==3) {//(5-e)
				ByteFunc.SetIntByByte(af.m_ar,rb);
			}
		}
		//SetAr
	}
	//(7)
	public class WriteDbInfo {
		/// <summary>
		/// Writes ctl.dat entries. The constructor deletes any existing file, so each WriteDbInfo
		/// starts with an empty control file and no at 0.
		/// </summary>
		public FileStream fs=null;
		/// <summary>
		/// no is the next block number. Callers build the dat-no.dat file name from it before
		/// calling WriteDb, which then increments it, so file numbers and entry numbers stay equal.
		/// </summary>
		public int no=-1;
		public WriteDbInfo(string fname) {
			if (File.Exists(fname)) {
				File.Delete(fname);
			}
			fs = new FileStream(fname ,FileMode.Create , FileAccess.ReadWrite);
			this.no = 0;
		}
		public void Save() {
			if (fs != null) {
				fs.Close();
				fs = null;
			}
		}
		//Save
		public void WriteDb(byte[] hbuf , int flg) {//(7)
			byte[] buf = null;
			int len = 0;
			// Each entry is the block number, a two-byte key length and the key. With flg 0, hbuf
			// is the bare key; otherwise hbuf is a full record whose key length is read at offset
			// 1 and whose key bytes start at offset 3. Example: a 5-byte key gives 4+2+5 = 11
			// bytes.
			if (flg == 0) {
				len = hbuf.Length;
				buf = new byte[4+2+len];//(1)
				ByteFunc.SetInt(this.no,buf,0);this.no++;//(2)
				ByteFunc.SetShort(len,buf,4);//(3)
				ByteFunc.SetByte(hbuf , buf , 6 , len);//(4)
			} else {
				len = ByteFunc.SubShort(hbuf,1);
				buf = new byte[4+2+len];
				ByteFunc.SetInt(this.no , buf , 0);this.no++;
				ByteFunc.SetShort(len , buf , 4);
				ByteFunc.SetByte(hbuf , 3 ,buf , 6 , len);
			}
			fs.Write(buf , 0 , buf.Length);
		}
		//(4)
	}
	//WriteDbInfo
	//(8)
	public class JReadBlock {
		/// <summary>
		/// m_buf holds the whole current tmp file and m_pos is the read cursor in it; bno is the
		/// number of the next file to load.
		/// </summary>
		private byte[] m_buf = null;
		private int m_pos=0;
		public int bno=0;
		/// <summary>
		/// m_chg is reset to 0 on each call, and set to 1 on the call that moved into a file after
		/// the first one.
		/// </summary>
		public int m_chg = 0;
		public string m_dn = "";
		public string m_skey = "";
		public int m_len = -1;

		public JReadBlock() {
		}
		//(10)
		public byte[] ReadBufData(string title , int bno) {//(5-1)
			//(5-2)
			byte[] rbuf = null;
			string fname;
			FileStream fs;
			// Reads title-bno.dat under the key folder in one piece and deletes it afterwards, so
			// each file is consumed once. A missing file gives null.
			fname = m_dn + "\\key" + m_skey + "\\"+title+"-"+bno.ToString()+".dat";
			if (File.Exists(fname)) {
				fs = new FileStream(fname , FileMode.Open , FileAccess.Read);
				rbuf = new byte[fs.Length];
				fs.Read(rbuf , 0 , (int)fs.Length);
				fs.Close();
				File.Delete(fname);
			}
			return rbuf;
		}
		//ReadBufData
		//(13)
		public byte[] Next() {
			this.m_chg = 0;
			// When no file is loaded, the next numbered tmp file is read, and a missing file ends
			// the sequence with null.
			if (m_buf == null) {//(6-1)
				m_buf = ReadBufData("tmp" , bno);
				if (m_buf == null) {
					return null;
				}
				if (bno > 0 ) {
					m_chg = 1;
				}
				bno++;
				m_pos = 0;
			}
			byte[] rbuf=null;
			int _idx=0,rlen=0;
			// The record length follows from the type in the on-disk layout. Type 0 adds 4; type 1
			// adds 4 plus count*4; type 2 adds a base int and a count int plus count bytes; type 3
			// adds a count int plus count bytes. Example: type 1 with a 3-byte key and count 2 is
			// 3+3+4+8 = 18 bytes.
			if (m_pos < m_buf.Length) {
				_idx = m_pos;
				int type = ByteFunc.SubByte(m_buf , m_pos);m_pos++;
				m_len = ByteFunc.SubShort(m_buf , m_pos);m_pos+=2;
				m_pos += m_len;
				if (type == 0 ) {
					m_pos += 4;
				} else if (type == 1) {
					int cnt = ByteFunc.SubInt(m_buf , m_pos);
					m_pos+=4;
					m_pos += cnt*4;
				} else if (type == 2) {
					int minpos = ByteFunc.SubInt(m_buf , m_pos);
					m_pos+=4;
					int cnt = ByteFunc.SubInt(m_buf , m_pos);
					m_pos+=4;
					m_pos+=cnt;
				} else if (type == 3) {
					int cnt = ByteFunc.SubInt(m_buf , m_pos);
					m_pos+=4;
					m_pos+=cnt;
				}
				rlen = m_pos-_idx;
				rbuf = ByteFunc.SubByte(m_buf,_idx,rlen);
				// Dropping m_buf once the end is reached makes the next call load the next file.
				if (m_pos >= m_buf.Length) {
					m_buf = null;
				}
			}
			return rbuf;
		}
		//Next
	}
	//JReadBlock
	//(2)
	public KeyDoc() {
	}
	//(3)
	public int				m_ffind = -1;
	/// <summary>
	/// m_lastno and m_lastbuf remember the record UpdateKeyData wrote most recently, so FindAddBuf
	/// can answer a repeated key without searching when m_ffind is 2 or 12.
	/// </summary>
	public int				m_lastno = -1;
	/// <summary>
	/// m_lastbno and m_lastbd cache the block loaded most recently. Worker threads compare a
	/// block's no against m_lastbno and reload only when it differs.
	/// </summary>
	public int				m_lastbno=-1;
	/// <summary>
	/// m_type 0 treats keys as Shift-JIS bytes and 1 as four-byte integers; it drives both GetBytes
	/// and Compare.
	/// </summary>
	public int				m_type = 0;
	public int				m_keytype = -1;
	public string			m_sdo = "";
	public string			m_dn = "";//（１）これはデータベースファイルの配置フォルダ名を意味します。
	public string			m_skey = "";//（１）これはキーデータベースであることを表す文字列です。{ctl}or{key}or{adr}
	/// <summary>
	/// m_minpos is the base given to packed type 2 records when positions are added or saved.
	/// </summary>
	public int				m_minpos = -1;
	/// <summary>
	/// m_bar holds one DocBlock per saved data block, in the order of ctl.dat, each carrying the
	/// key recorded for that block.
	/// </summary>
	public ArrayList		m_bar = new ArrayList();
	/// <summary>
	/// m_addar is the sorted in-memory list of pending records; FindAddBuf searches it and SaveKey
	/// writes it out.
	/// </summary>
	public MyArray			m_addar = new MyArray();
	public int				m_maincount =-1;
	public byte[]			m_lastbuf = null;
	public BlockData		m_lastbd = null;
	/// <summary>
	/// km_no and km_eno are the shared cursor and end index for KeyMPosThread workers, and km_map
	/// collects the OR of all per-block bitmaps.
	/// </summary>
	public int				km_no=-1;
	public int				km_eno = -1;
	public MemoryStream	km_map = null;
	public brariMexDB			m_gdb = null;
	public string			m_co = "";
	public string			m_table = "";
	/// <summary>
	/// test_last_cnt and test_same_cnt count how often the last-record and same-as-last shortcuts
	/// in FindAddBuf answered a lookup.
	/// </summary>
	public int				test_last_cnt=0;
	public string			test_same_key = null;
	public int				test_same_cnt=0;
	public int				test_total_cnt=0;
	//デバッグ用
	public int				find_total_cnt=0;
	public int				find_first_cnt=0;
	public int				find_old_cnt=0;
	public int				m_lvl = 0;
	public int				m_press = 0;
	System.Text.Encoding m_enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
	/// <summary>
	/// Loads ctl.dat into m_bar, reading entries of a four-byte block number, a two-byte key length
	/// and the key until the end of the file. It appends without clearing, so SaveKey clears m_bar
	/// before calling it; a missing file leaves m_bar as it is.
	/// </summary>
	public void ReadDats() {
		string fname = m_dn+"\\key"+m_skey+"\\ctl.dat";
		if (File.Exists(fname) ) {
			int len=0;
			FileStream fs = new FileStream(fname , FileMode.Open , FileAccess.Read);
			//(5-3)
			byte[] rbuf = new byte[fs.Length];
			fs.Read(rbuf , 0 , (int)fs.Length);
			len = (int)fs.Length;
			fs.Close();
			int idx = 0;
			idx = 0;
			while (idx < len) {//(5-4)
				DocBlock bar = new DocBlock(m_type);//idx毎にブロックを作成
				bar.no = ByteFunc.SubInt(rbuf , idx);idx+=4;//(5-b)
				int len2 = ByteFunc.SubShort(rbuf,idx);idx+=2;
				bar.buf = ByteFunc.SubByte(rbuf,idx,len2);idx+=len2;
				m_bar.Add(bar);
			}
		}
	}
	/// <summary>
	/// Stores the two parts used in every path, so that the key folder is m_dn + \key + m_skey,
	/// then loads the block list. Call this before any lookup or save.
	/// </summary>
	public void Open(string dn , string skey) {
		m_dn = dn;
		m_skey = skey;
		ReadDats();
	}
	public void Close() {
	}
	/// <summary>
	/// Compares datdat with the key inside a record, which starts at offset 3 after the type byte
	/// and length. A negative result means datdat sorts before the record and a positive one after
	/// it; integer keys ignore len.
	/// </summary>
	public int Compare(byte[] datdat , byte [] buf , int len) {
		int cv=0;
		if (m_type == 0 ) {
			cv = ByteFunc.Compare(datdat , buf , 3 , len);
		} else if (m_type == 1 ) {
			cv = ByteFunc.CompareInt(datdat , buf , 3);
		}
		return cv;
	}
	/// <summary>
	/// Same ordering for two bare keys, used against DocBlock.buf.
	/// </summary>
	public int Compare(byte[] datdat , byte [] buf) {
		int cv=0;
		if (m_type == 0 ) {
			cv = ByteFunc.Compare(datdat , buf);
		} else if (m_type == 1 ) {
			cv = ByteFunc.CompareInt(datdat , buf);
		}
		return cv;
	}
	/// <summary>
	/// Finds datdat in the sorted m_addar. It returns the index on a match, -1 when the key sorts
	/// after the searched range or the list is empty, and -2 with ino set to the first larger
	/// record, where UpdateKeyData inserts the key. When obno is not -1, it is the starting index
	/// of the search.
	/// </summary>
	public int FindAddBuf(byte[] datdat ,int obno, ref int ino) {
		byte[] buf=null;
find_total_cnt++;
		if (m_addar.Count == 0 ) {//(7)
			return -1;
		}
		int ix,i2,_min,_max,chk;
		// Mode 1: a key greater than the last record can only be appended, so the search is
		// skipped.
		if (m_ffind == 1 ) {
			buf = (byte[])m_addar.GetLast();//(33-a)
			if (buf != null ) {
				int len = ByteFunc.SubShort(buf,1);
				if (Compare(datdat , buf ,len ) > 0) {//(33-c)
					test_last_cnt++;
					return -1;
				}
			}
		}
		// Mode 2: a repeat of the key written last returns that record's index.
		if (m_ffind == 2 && m_lastbuf != null) {
			//最後に保存された同じ値をさかのぼる
			int l = ByteFunc.SubShort(m_lastbuf,1);
			if (Compare(datdat , m_lastbuf , l) == 0 ) {//(44-b)
				test_same_cnt++;
				return m_lastno;
			}
		}
		// Mode 3: a key equal to the first record returns index 0.
		if (m_ffind == 3 ) {//(1)
			buf = (byte[])m_addar.GetFirst();//(2)(3)
			if (buf != null ) {//(4)
				int len =ByteFunc.SubShort(buf,1);//(5)
				if (Compare(datdat , buf , len) == 0 ) {//(6)
					return 0;//(7)
				}
			}
		}
		// Mode 12 combines the append check of mode 1 with the repeat check of mode 2.
		if (m_ffind == 12) {
			buf = (byte[])m_addar.GetLast();//(33-a)
			if (buf != null ) {
				int len = ByteFunc.SubShort(buf,1);
				if (Compare(datdat , buf ,len ) > 0) {//(33-c)
					test_last_cnt++;
					return -1;
				}
			}
			//最後に保存された同じ値をさかのぼる
			if (m_lastbuf != null) {
				int l = ByteFunc.SubShort(m_lastbuf,1);
				if (Compare(datdat , m_lastbuf , l) == 0 ) {//(44-b)
					test_same_cnt++;
					return m_lastno;
				}
			}
		}
find_old_cnt++;
		// Without a starting index, the divisor stays 2, which is plain bisection. Starting from
		// obno, a larger divisor makes the first probe land close to _min, 1/step of the remaining
		// range away, so keys just above obno take few probes.
		int step = 2;
		_max = m_addar.Count-1;
		if (obno == -1) {
			_min = 0;
		} else {
			_min = obno;
			if (_max - _min> 100000) {
				step = 5000;
			} else if (_max - _min> 10000) {
				step = 500;
			} else {
				step = 20;
			}
		}//(9)
		int fin = 0;
		while (fin == 0) {
			if (_max - _min < 20) {//(11)
				fin = 1;
			} else {
				// Example: _min 1000 and _max 201000 give step 5000 and ix = 200000/5000 + 1000 =
				// 1040. A smaller key switches to step 2; a larger one moves _min to 1040 and
				// picks the step again from the new range.
				ix = (_max-_min)/step+_min;//(12-b)
				buf = (byte[])m_addar.Get(ix);
				int len = ByteFunc.SubShort(buf,1);
				chk = Compare(datdat      , buf , len);
				if (chk == 0 ) {
					return ix;//(12-e)
				}
				if (chk <0) {//(12-c)
					_max = ix;
					step = 2;
				} else {//(12-d)
					_min = ix;
					// Once any probe lands above the key, step stays 2 for the rest of the search,
					// so the wide steps continue only while every probe is below the key.
					if (step > 2) {
						if (_max - _min> 100000) {
							step = 5000;
						} else if (_max - _min> 10000) {
							step = 500;
						} else {
							step = 20;
						}
					}
				}
			}
		}
		// The last fewer-than-20 records are scanned in order: the first larger record gives the
		// insertion point, an equal one gives its index, and no such record leaves -1.
		for (i2 = _min;i2 < _max+1 ; i2++) {
			buf = (byte[])m_addar.Get(i2);
			int len = ByteFunc.SubShort(buf,1);
			chk = Compare(datdat , buf , len);
			if (chk < 0 ) {//(14-e)
				ino = i2;//(14-d)
				return -2;//(14-c)
			} else if (chk == 0 ) {//(15)
				return i2;//(14-b)
			}
		}//forbreak
		return -1;//(14-a)
	}//method
	/// <summary>
	/// Parses buf as an in-memory record (rd 0) and returns Delete's result for mpos, which is null
	/// when no positions remain.
	/// </summary>
	public byte[] DeleteBuf(byte[] buf , byte[] datdat , int mpos , int minpos)
	{
		ReadBufData rd = new ReadBufData(buf , 0);
		byte[] rb = rd.Delete(buf,datdat,mpos,minpos);
		return rb;
	}
	/// <summary>
	/// Parses buf, which may be null for a new key, and returns a new record with mpos merged in.
	/// The caller must store the result, because buf itself is left as it was.
	/// </summary>
	public byte[] MakeBuf(byte[] buf , byte[] datdat , int mpos , int minpos)
	{
		//(15)
		ReadBufData rd = new ReadBufData(buf , 0);
		byte[] rb = rd.Add(buf,datdat,mpos,minpos);
		return rb;
	}
	/// <summary>
	/// Turns a key string into the bytes Compare expects. For integer keys, a non-numeric string
	/// gives null, and any m_type other than 0 or 1 also gives null.
	/// </summary>
	public byte[] GetBytes(string dat) {
		byte[] datdat=null;
		if (m_type == 0 ) {
			datdat = m_enc.GetBytes(dat);
		} else if (m_type == 1 ) {
			try {
				int idat = Convert.ToInt32(dat);
				datdat = new byte[4];
				ByteFunc.SetInt(idat,datdat,0);
			} catch {
				datdat = null;
			}
		}
		return datdat;
	}
	/// <summary>
	/// Records position mpos under key dat in m_addar and returns where the record ended up. obno 0
	/// resets m_addar's current record before the search, and obno is also FindAddBuf's starting
	/// index.
	/// </summary>
	public int UpdateKeyData(string dat , int mpos , int minpos , int obno) {
		byte [] datdat = GetBytes(dat);
		int ino = -1;
		if (obno == 0) {
			m_addar.MoveTopCurrentRec();
		}
		int no = FindAddBuf(datdat , obno , ref ino);//c charlen only
		// Existing key: the merged record replaces the old one at the same index.
		if (no > -1) {//(7-e)
			//データ更新
			m_lastbuf = MakeBuf((byte[])m_addar.Get(no) , datdat , mpos , minpos);
			m_lastno = no;
			m_addar.Set(no , m_lastbuf);
		} else if (no == -1 ) {
			//（６）データの追加
			m_lastbuf = MakeBuf(null , datdat , mpos , minpos);
			no = m_addar.Add(m_lastbuf);
			m_lastno = no-1;
		} else {
			// Key before record ino: the new record is inserted there, and later records shift up
			// by one.
			m_lastbuf = MakeBuf(null , datdat , mpos , minpos);
			m_addar.Insert(ino , m_lastbuf);
			no = ino;
			m_lastno = no;
		}
		//（10）
		return no;//（10-b）
	}
	//(5-d)
	//(5-e)
	public  void DeleteKeyData(string dat , int mpos , int minpos , int obno) {
		// Looks the key up the same way UpdateKeyData does, including the reset when obno is 0.
		byte [] datdat = GetBytes(dat);
		int ino = -1;
		if (obno == 0) {
			m_addar.MoveTopCurrentRec();
		}
		int no = FindAddBuf(datdat , obno , ref ino);//c charlen only
		if (no > -1) {
			return;//（１）とばす
		} else if (no == -1 ) {
		}
	}
	//(6)
	public void WriteCtl(FileStream cfs , int no , byte[] hbuf) {
		// hbuf starts with a two-byte key length followed by the key. The entry written is no
		// followed by those 2+len bytes, the layout ReadDats parses; a 5-byte key writes 11 bytes.
		int len = ByteFunc.SubShort(hbuf , 0);//(7)
		byte[] buf = new byte[4+2+len];//(8)
		ByteFunc.SetInt(no,buf,0);//(9)
		ByteFunc.SetByte(hbuf,buf,4,2+len);//(10)
		cfs.Write(buf , 0 , buf.Length);
	}
	//WriteCtl
	//(8)
	public int GetAddBlock(byte[] datdat) {
		// Picks the block a new key belongs to: bisection over the block keys until fewer than 20
		// remain, then the first block whose key is not below datdat. A key above every block maps
		// to the last block, and an empty m_bar gives -1.
		DocBlock bar;
		if (m_bar.Count == 0) {//(7)
			return -1;
		}
		int _min = 0,_max = (m_bar.Count-1) , fin=0;
		int ix,i2,chk;
		while (fin == 0) {
			if (_max-_min < 20) {
				fin=1;
			} else {
				ix = (_min+_max)/2;
				bar = (DocBlock)m_bar[ix];
				chk = Compare(datdat , bar.buf);
				if (chk == 0 ) {
					return ix;
				} else if (chk <0) {
					_max = ix;
				} else {
					_min = ix;
				}
			}
		}
		//
		int ino = -1;
		//20件以下なら順番に探す
		for (i2 = _min ; i2 < _max+1 ; i2++) {
			bar = (DocBlock)m_bar[i2];
			chk = Compare(datdat , bar.buf);
			if (chk <1 ) {
				return i2;
			}
			ino = i2;
		}
		return ino;
	}
	//(9)
	public void SaveNoChange(WriteDbInfo wdi , int bno) {
		// Carries the blocks before bno into the new numbering: each unsaved block's tmp file is
		// renamed to the next dat file and its key is written again to ctl.dat. The name uses
		// wdi.no before WriteDb increments it.
		DocBlock bar = null;
		string fname="";
		string f2name="";
		for (int i = 0 ; i < bno ; i++) {
			bar = (DocBlock)m_bar[i];
			if (bar.saved == 0 ) {
				f2name = m_dn+"\\key"+m_skey+"\\tmp-"+bar.no.ToString()+".dat";
				fname = m_dn+"\\key"+m_skey+"\\dat-"+wdi.no.ToString()+".dat";
				//ファイルの移動
				File.Move(f2name , fname);
				wdi.WriteDb(bar.buf , 0);
				bar.saved = 1;
			}
		}
	}
	public void SaveBlockData(WriteDbInfo wdi , int bno) {//(1)
		// Writes the records of block bno from m_dar into dat files, as many as DivCount gives
		// with a 3000 limit, after first carrying over the blocks before it.
		SaveNoChange(wdi,bno);
		DocBlock bar = (DocBlock)m_bar[bno];
		string fname="";
		int dcnt=0;
		if (bar.m_dar.Count > 0 ) {
			int idx , i;//(2)
			CalcUtil.DivCount dc = new CalcUtil.DivCount(bar.m_dar.Count , 3000);//(4)
			dcnt = 0;
			byte[] dat=null;
			for (idx = 0 ; idx < bar.m_dar.Count ; ) {
				fname = m_dn+"\\key"+m_skey+"\\dat-"+wdi.no.ToString()+".dat";//(5)
				FileStream fs = new FileStream(fname , FileMode.Create , FileAccess.ReadWrite);
				// Each file takes dc.inc consecutive records, and the bound check stops at the end
				// of m_dar. dat therefore ends as the last record actually written, and its key
				// becomes that file's entry in ctl.dat.
				for (i = 0 ; i < dc.inc ; i++) {
					if ((idx + i)< bar.m_dar.Count ) {
						dat = (byte [])bar.m_dar.Get(idx + i);
						fs.Write(dat , 0 , dat.Length);
					}
				}
				wdi.WriteDb(dat , 1);
				fs.Close();
				dcnt++;
				idx += dc.inc;
			}
			// Once its records are rewritten, the block's tmp file is removed and the block is
			// marked saved, so SaveNoChange skips it.
			fname = m_dn+"\\key"+m_skey+"\\tmp-"+bar.no.ToString()+".dat";
			File.Delete(fname);
			bar.m_dar.Clear();
			bar.saved =1 ;
		}
	}
	//(12)
	public void SaveBlockData(ArrayList bar , WriteDbInfo wdi , int bno) {//(1)
		// Same chunked write as the other overload, for a plain list of records, which is cleared
		// afterwards.
		string fname="";
		int dcnt=0;
		if (bar.Count > 0 ) {
			int idx , i;//(2)
			CalcUtil.DivCount dc = new CalcUtil.DivCount(bar.Count , 3000);//(4)
			dcnt = 0;
			byte[] dat=null;
			for (idx = 0 ; idx < bar.Count ; ) {
				fname = m_dn+"\\key"+m_skey+"\\dat-"+wdi.no.ToString()+".dat";//(5)
				FileStream fs = new FileStream(fname , FileMode.Create , FileAccess.ReadWrite);
				for (i = 0 ; i < dc.inc ; i++) {
					if ((idx + i)< bar.Count ) {
						dat = (byte [])bar[idx + i];
						fs.Write(dat , 0 , dat.Length);
					}
				}
				wdi.WriteDb(dat , 1);
				fs.Close();
				dcnt++;
				idx += dc.inc;
			}
			bar.Clear();
		}
	}
	//(7)
	public void ReadBlockData(int bno) {
		// Loads tmp-no.dat of block bno and splits it into whole records appended to m_dar. It
		// uses the on-disk layout, in which a type 2 record carries a base int before its byte
		// count.
		DocBlock bar = (DocBlock)m_bar[bno];
		string fname = m_dn+"\\key"+m_skey
			+"\\tmp-"+bar.no.ToString()+".dat";
		FileStream fs = new FileStream(fname , FileMode.Open , FileAccess.Read);
		byte[] buf = new byte[fs.Length];
		fs.Read(buf , 0 , (int)fs.Length);
		fs.Close();
		int len = buf.Length;
		int idx = 0;
		while (idx < len) {
			int ix = idx;
			int type = ByteFunc.SubByte(buf,idx);idx++;
			int klen = ByteFunc.SubShort(buf,idx);idx+=2;
			idx += klen;
			int cnt=0;
			if (type == 0) {
				cnt=4;
			} else if (type == 1) {
				int cnt2 = ByteFunc.SubInt(buf,idx);
				idx += 4;
				cnt = cnt2*4;
			} else if (type == 2) {
				int minpos = ByteFunc.SubInt(buf,idx);idx+=4;
				int cnt2 = ByteFunc.SubInt(buf,idx);
				idx += 4;
				cnt = cnt2;
			} else if (type == 3) {
				int cnt2 = ByteFunc.SubInt(buf,idx);
				idx += 4;
				cnt = cnt2;
			}
			idx += cnt;
			int iLen = idx-ix;
			byte[] hbuf = ByteFunc.SubByte(buf,ix,iLen);
			bar.m_dar.Add(hbuf);
		}
	}
	//(8)
	public int AddBufRec(int bno , byte[] dat , byte[] hbuf , int obno) {
		// Hands the record to the DocBlock at bno along with m_minpos and m_maincount, and returns
		// that block's result.
		DocBlock bar = (DocBlock)this.m_bar[bno];
		int buf_no = bar.AddBufRec(dat,hbuf , this.m_minpos , obno , this.m_maincount);
		return buf_no;
	}
	//(12)
	//(9)
	public void ReNameDbData() {
		//(9-a)ファイル名の修正
		for (int i = 0 ; i < m_bar.Count ; i++) {
			string fname;
			// Renames dat-i to tmp-i for each block index i and marks each block unsaved; here the
			// files are numbered by position in m_bar.
			fname = m_dn + "\\key"+m_skey+"\\dat-"+i.ToString()+".dat";
			string fname2;
			fname2 = m_dn + "\\key"+m_skey+"\\tmp-"+i.ToString()+".dat";
			File.Move(fname , fname2);//(9-b)
			DocBlock bar = (DocBlock)m_bar[i];
			bar.saved = 0;
		}
	}
	//ReNameDbData
	//(15)
	public void ExChangeDbData(int dcnt , int tcnt)
	{
		// Deletes the first dcnt dat files before renaming tmp files 0 to tcnt-1 to dat names,
		// because File.Move throws when the target name already exists.
		int i=0;
		for (; i < dcnt ; i++) {
			string sfname = m_dn+"\\key"+m_skey+"\\dat-"+i.ToString()+".dat";
			File.Delete(sfname);
		}//(1)
		i=0;
		for (; i < tcnt ; i++) {
			string sfname = m_dn+"\\key"+m_skey+"\\dat-"+i.ToString()+".dat";
			string stmpf = m_dn+"\\key"+m_skey+"\\tmp-"+i.ToString()+".dat";
			//Datの置きかえ
			File.Move(stmpf , sfname);
		}//(2)
	}
	//ExChangeDbData
	//(64)
	public byte[] AddDat(byte[] hbuf , byte[] abuf , int minpos , int maincount) {
		// Merges the positions of the in-memory record hbuf and the on-disk record abuf, read with
		// rd 1, into one record under hbuf's key.
		byte[] rb=null;
		if (hbuf != null ) {//(1)
			ArFunc af = new ArFunc();
			KeyDoc.ReadBufData hrd = new KeyDoc.ReadBufData(hbuf , 0);
			hrd.SetAr(af , minpos);
			KeyDoc.ReadBufData brd = new KeyDoc.ReadBufData(abuf , 1);
			brd.SetAr(af , minpos);
			byte[] hb = af.GetIntBytes();//(6)
			// The format depends on the merged count against a tenth of maincount: below that it
			// becomes a plain type 1 list, otherwise type 3 packed by GetIntByteByte. Example:
			// maincount 1000 sets the limit at 100, so 60 positions give 3+len+4+240 bytes.
			int cnt = hb.Length/4;
			if (cnt < maincount/10 ) {
				rb = new byte[3+hrd.len+4+hb.Length];//(8)
				int _pos = 0;//(9)
				ByteFunc.SetByte((byte)1 , rb , _pos);_pos++;//(10)
				ByteFunc.SetByte(hbuf , 1 , rb , _pos , hrd.len+2);_pos+=hrd.len+2;//(11)
				ByteFunc.SetInt(cnt , rb , _pos);_pos+=4;
				ByteFunc.SetByte(hb , rb , _pos , hb.Length);
			} else {
				byte[] hb2 = ByteFunc.GetIntByteByte(hb);
				rb = new byte[3+hrd.len+4+hb2.Length];//(8)
				int _pos = 0;//(9)
				ByteFunc.SetByte((byte)3 , rb , _pos);_pos++;//(10)
				ByteFunc.SetByte(hbuf , 1 , rb , _pos , hrd.len+2);_pos+=hrd.len+2;//(11)
				ByteFunc.SetInt(hb2.Length , rb , _pos);_pos+=4;
				ByteFunc.SetByte(hb2 , rb , _pos , hb2.Length);
			}
		} else {//(2)
			//加算できない場合
			BufInfo bI = new BufInfo(abuf , 2);//(13)
			byte[] ib = ByteFunc.GetIntByte(bI.mb , minpos);//(14)
			rb = new byte[2+bI.len+4+ib.Length];//(15)
			int _pos=0;
			ByteFunc.SetByte(abuf , rb , _pos , 2+bI.len);_pos+=2+bI.len;
			ByteFunc.SetInt(ib.Length , rb , _pos);_pos+=4;
			ByteFunc.SetByte(ib , rb , _pos , ib.Length);
		}
		return rb;
	}
	//AddDat
	//(68)
	public void SaveAddData() {
		// Writes every pending record of m_addar back to back into adddata.dat, replacing any
		// earlier file.
		string fname = m_dn+"\\key"+m_skey+"\\adddata.dat";
		if (File.Exists(fname)) {
			File.Delete(fname);
		}
		FileStream fs = new FileStream(fname , FileMode.Create , FileAccess.ReadWrite);
		for (int i = 0 ; i < this.m_addar.Count ; i++) {
			byte[] buf = (byte[])m_addar.Get(i);
			fs.Write(buf , 0 , buf.Length);
		}
		fs.Close();
	}
	//SaveAddData
	public class SaveSubHostInfo {
		/// <summary>
		/// One save job per sub-host: bnos lists the m_bar indexes assigned to host hid, and t_bar
		/// is the shared block list.
		/// </summary>
		public Thread		tH=null;
		public string		m_dn = "";
		public string		m_co = "";
		public string		m_table = "";
		public string		m_skey = "";
		public ArrayList	t_bar=null;
		public ArrayList	bnos = new ArrayList();//(2)
		public int			m_minpos=0;
		public int			m_maincount=0;
		public int			hid = -1;//(1)
		public SaveSubHostInfo() {
		}
		public void ThreadWork() {
			// Runs SaveTmp on each assigned block in turn, using the folder, minpos and maincount
			// that SaveKey copied in.
			for (int i = 0 ; i < bnos.Count ; i++) {
				DocBlock bar = (DocBlock)t_bar[(int)bnos[i]];
				bar.SaveTmp(m_dn , m_skey , m_minpos , m_maincount);
			}
		}//(72)
	}
	//(69)
	public KeyDoc.SaveSubHostInfo GetSaveSubHostInfoById(ArrayList ret , int hid) {
		// Returns the job for host hid from ret, or creates and appends one, so each host appears
		// once.
		KeyDoc.SaveSubHostInfo shI =null;
		for (int i = 0 ; i < ret.Count ; i++) {
			shI = (KeyDoc.SaveSubHostInfo)ret[i];
			if (shI.hid == hid) {
				return shI;
			}
		}//for
		shI = new KeyDoc.SaveSubHostInfo();
		shI.hid = hid;
		ret.Add(shI);
		return shI;
	}
	//GetSaveSubHostInfoById
	//(67)
	public ArrayList GetSaveSubHostInfoById() {
		// Groups all blocks by host: block i goes to the host read from sub[id='i']/host in
		// ctl.xml, or to host 0 when that node is absent. Without ctl.xml, one job for host 0 gets
		// every block.
		ArrayList ret = new ArrayList();
		string fname = m_dn+"\\key"+m_skey+"\\ctl.xml";
		if (File.Exists(fname)) {
			XmlDocument doc = new XmlDocument();
			doc.Load(fname);
			XmlNode top = doc.SelectSingleNode("/top/subs");
			for (int i = 0 ; i < m_bar.Count ; i++) {
				XmlNode node = top.SelectSingleNode("sub[id='"+i.ToString()+"']/host");
				if (node != null ) {//(5)(8)
					int hid = Convert.ToInt32(node.InnerText);
					KeyDoc.SaveSubHostInfo shI = GetSaveSubHostInfoById(ret , hid);
					shI.bnos.Add(i);
				} else {
					KeyDoc.SaveSubHostInfo shI = GetSaveSubHostInfoById(ret , 0);
					shI.bnos.Add(i);
				}
			}
		} else {
			KeyDoc.SaveSubHostInfo shI = new KeyDoc.SaveSubHostInfo();
			shI.hid = 0;
			for (int i = 0 ; i < m_bar.Count ; i++) {
				shI.bnos.Add(i);
			}
			ret.Add( shI);
		}//(13)
		return ret;
	}
	//GetSaveSubHostInfoById
	//(70)
	public int GetSubHostId(ArrayList ar , int no) {
		// Returns the host whose job lists block no, or -1 when no job does.
		for (int i = 0 ; i< ar.Count ; i++) {//(1)
			KeyDoc.SaveSubHostInfo shI = (KeyDoc.SaveSubHostInfo)ar[i];
			if (shI.bnos.IndexOf(no) > -1) {//(3)
				return shI.hid;
			}
		}//forbreak
		return -1;//(6)
	}
	//GetSubHostId
	public static int[] GetSubHostIds(string dn,int cnt) {
		// Builds one host id per block, defaulting to 0, from the id and host children of each
		// /top/subs entry in ctl.xml. An id outside 0 to cnt-1 throws, because it indexes the
		// array directly.
		int[] ids = new int[cnt];
		for (int i = 0 ; i < ids.Length ; i++) {//(1)
			ids[i] = 0;
		}
		string fname = dn+"\\ctl.xml";
		if (File.Exists(fname) ) {
			XmlDocument doc = new XmlDocument();
			doc.Load(fname);
			XmlNode top = doc.SelectSingleNode("/top/subs");
			for (int i = 0 ; i < top.ChildNodes.Count ; i++) {
				XmlNode node = top.ChildNodes[i].SelectSingleNode("id");
				int id = Convert.ToInt32(node.InnerText);
				node = top.ChildNodes[i].SelectSingleNode("host");
				int host = Convert.ToInt32(node.InnerText);
				ids[id] = host;
			}//(10)
		}
		return ids;
	}
	//GetSubHostIds
	public void Save(Hashtable ht ) {
		SaveKey(ht);
	}//(29)
	public void SaveKey(Hashtable ht) {
		// Writes m_addar into the key folder and reloads the block list. With no blocks yet, it
		// creates the folder and chunks the whole sorted list into dat files; otherwise it routes
		// the records into blocks and rewrites the blocks per host.
		int i,i2 ,cnt=0;//(1)
		string fname="";
		if (m_bar.Count == 0 ) {//(7)
		//新規
			fname = m_dn+"\\key"+m_skey;
			if (!Directory.Exists(fname)) {
				Directory.CreateDirectory(fname);//（８－１）
			}
			fname = m_dn+"\\key"+m_skey+"\\ctl.dat";
			//ＷｒｉｔｅDB情報の生成
			//（８－２）
			WriteDbInfo wdi = new WriteDbInfo(fname);
			byte[] buf =null;
			// The list is split into files of dc.inc records, with DivCount given the count and
			// 3000. wdi.no names each file, and its ctl.dat entry gets the key of the last record
			// in that file.
			CalcUtil.DivCount dc = new CalcUtil.DivCount(m_addar.Count , 3000);//８－３
			cnt = 0;
			for (i = 0 ; i < m_addar.Count ; ) {
				string wfname = m_dn+"\\key"+m_skey+"\\dat-"+wdi.no.ToString()+".dat";//(5-c)
				FileStream fs = new FileStream(wfname , FileMode.Create , FileAccess.ReadWrite);
				for (i2 = 0 ; i2 < dc.inc ; i2++) {
					if ((i+i2) < m_addar.Count ) {
						buf = (byte[])m_addar.Get(i+i2);
						// Type 2 records pass through SetMinPos with m_minpos before writing, and
						// the buffer returned is also the one whose key WriteDb records.
						if (buf[0] == 2) {
							buf = ByteFunc.SetMinPos(buf , m_minpos);
						}
						fs.Write(buf , 0 , buf.Length);
					}
				}
				wdi.WriteDb(buf , 1 );
				fs.Close();
				cnt++;
				i+=dc.inc;
			}
			wdi.Save();
			//（７）
		} else {
			//更新
			int ibar = 0;
			// Records arrive sorted, so one forward cursor over the blocks is enough: a record
			// joins the current block when the block key is not below it, and otherwise the cursor
			// moves on. The first move re-reads block 0 because ibar starts at 0, and records past
			// the last block join the last block.
			DocBlock bar = (DocBlock)m_bar[ibar];
			for (i = 0 ; i < m_addar.Count ; i++) {
				byte[] buf = (byte[])m_addar.Get(i);
				int len = ByteFunc.SubShort(buf , 1);
				int cmp = 0;
				while (cmp == 0 ) {
					//比較
					int chk = Compare(bar.buf , buf , len);
					if (chk > -1) {//(10-c)(10-f)
						bar.m_addar.Add(buf);
						cmp = 1;
					} else if (ibar < m_bar.Count) {
						bar = (DocBlock)m_bar[ibar];
						ibar++;
					} else {
						bar.m_addar.Add(buf);
						cmp = 1;
					}
				}
			}//(12-b)(12-c)
			// One thread per host saves its blocks, and all are joined before ctl.dat is rebuilt,
			// because the next step renames the tmp-i-i2 files, which must exist by then.
			ArrayList ar = GetSaveSubHostInfoById();
			for (i = 0 ; i < ar.Count ; i++) {
				KeyDoc.SaveSubHostInfo shI = (KeyDoc.SaveSubHostInfo)ar[i];
				shI.m_dn = m_dn;
				shI.m_co = m_co;
				shI.m_table = m_table;
				shI.m_skey = m_skey;
				shI.t_bar = m_bar;
				shI.m_minpos = m_minpos;
				shI.m_maincount = m_maincount;
				shI.tH = new Thread(new ThreadStart(shI.ThreadWork));
				shI.tH.Start();
			}//(16)(18)
			for (i = 0 ; i < ar.Count ; i++) {
				KeyDoc.SaveSubHostInfo shI = (KeyDoc.SaveSubHostInfo)ar[i];
				shI.tH.Join();
			}
			WsString hbuf = new WsString();
			hbuf.Write("<top><subs>");
			fname = m_dn+"\\key"+m_skey+"\\ctl.dat";
			// A fresh ctl.dat is started. For each block, tmp-i-0, tmp-i-1 and so on are renamed
			// to consecutive dat numbers until one is missing, and each gets the matching maxbuf
			// key as its entry.
			WriteDbInfo wdi = new WriteDbInfo(fname);
			for (i = 0 ;i < m_bar.Count ; i++) {
				int hid = GetSubHostId(ar , i);
				bar = (DocBlock)m_bar[i];
				if (bar.maxbuf != null) {
					for (i2 = 0 ; i2 < bar.maxbuf.Length ; i2++) {
						string stmp = m_dn+"\\key"+m_skey+"\\tmp-"+i.ToString()+"-"+i2.ToString()+".dat";//(4-2)
						if (File.Exists(stmp)) {
							string sname = m_dn+"\\key"+m_skey+"\\dat-"+wdi.no.ToString()+".dat";
							File.Move(stmp , sname);
						  } else {
							break;
						  }
						wdi.WriteDb(bar.maxbuf[i2] , 0);
					}
				}
			}
			wdi.Save();
			// The text collected in hbuf is parsed and saved as ctl.xml.
			hbuf.Write("</subs></top>");
			string str= hbuf.GetString();
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(str);
			string fname2 = m_dn+"\\key"+m_skey+"\\ctl.xml";
			doc.Save(fname2);
		}//(30)
		// m_bar is cleared first because ReadDats appends to it.
		m_bar.Clear();
		ReadDats();
	}
	//(31)
	public int GetReadBlock(MemoryStream kmap , byte[] datdat) {
		// Same bisection and short scan as GetAddBlock, but a key above every block gives -1
		// instead of the last block.
		DocBlock bar=null;
		if (m_bar.Count == 0 ) {//(7)
			return -1;
		}
		int _min = 0,_max = (m_bar.Count-1) , fin=0;
		int ix ,i2,chk;
		while (fin == 0) {
			if (_max-_min < 20) {
				fin=1;
			} else {
				ix = (_min+_max)/2;
				bar = (DocBlock)m_bar[ix];
				chk = Compare(datdat , bar.buf);
				if (chk == 0 ) {
					return ix;
				} else if (chk <0) {
					_max = ix;
				} else {
					_min = ix;
				}
			}
		}
		//
		int no = -1;
		//20件以下なら順番に探す
		for (i2 = _min ; i2 < _max+1 ; i2++) {
			bar = (DocBlock)m_bar[i2];
			chk = Compare(datdat , bar.buf);
			if (chk <1 ) {
				return i2;
			}
		}
		return no;
	}
	//(29)
	public int GetFBlock(byte[] datdat , int len) {
		DocBlock bar;
		// Finds the first block whose key is not below datdat. When len is above -1, block keys
		// longer than len are cut to their first len bytes, so datdat works as a prefix; an empty
		// m_bar gives -1 because the scan range is empty.
		int _min=0 , _max=m_bar.Count-1 , fin=0,chk;
		//二分探索
		while (fin == 0) {
			if (_max-_min < 20) {
				fin=1;
			} else {
				int ix = (_min+_max)/2;
				bar = (DocBlock)m_bar[ix];
				if (len > -1 && bar.buf.Length >len) {
					byte[] hbuf = ByteFunc.SubByte(bar.buf,0,len);
					chk = Compare(datdat , hbuf);
				} else {
					chk = Compare(datdat , bar.buf);
				}
				if (chk == 0 ) {
					return ix;
				} else if (chk <0) {
					_max = ix;
				} else {
					_min = ix;
				}
			}
		}
		//20件以下なら順番に探す
		for (int i2 = _min ; i2 < _max+1 ; i2++) {
			bar = (DocBlock)m_bar[i2];
			if (len > -1 && bar.buf.Length >len) {
				byte[] hbuf = ByteFunc.SubByte(bar.buf,0,len);
				chk = Compare(datdat , hbuf);
			} else {
				chk = Compare(datdat , bar.buf);
			}
			if (chk <1 ) {
				return i2;
			}
		}
		return -1;
	}

//(30)
	public class BlockDoc {
		/// <summary>
		/// A block range: cno is the first block, eno is one past the last, and wpos is the index
		/// of the first * or ? in the pattern, or -1.
		/// </summary>
		public int cno=-1;
		public int eno=-1;
		public int wpos=-1;
	}//BlockDoc
//(35)
	public KeyDoc.BlockDoc GetBlockDoc(string dat) {
		DocBlock bar;
		// Maps a key or pattern to a block range. A plain key covers one block, and a pattern
		// starting with a wildcard covers all blocks. Example: for AB* the prefix AB finds the
		// first block through a prefix compare, and the range ends just after the first later
		// block whose key prefix sorts above AB, or at the last block.
		int cno=-1 , eno=-1 , i,chk=-1 , wpos=-1;
		byte[] datdat = GetBytes(dat);
		int pos = dat.IndexOfAny("*?".ToCharArray());
		if (pos == -1) {
			//検索文字なし
			cno = this.GetFBlock(datdat , -1);
			eno = cno+1;//(4)
		} else if (pos == 0 ) {
			//全選択
			cno = 0;
			eno =m_bar.Count;//(6)
		} else {
			//範囲指定
			//検索文字まで
			string sdat = dat.Substring(0,pos);
			byte[] sdatdat = GetBytes(sdat);
			cno = this.GetFBlock(sdatdat , sdatdat.Length);
			eno = m_bar.Count;//(4)
			for (i = cno+1; i < m_bar.Count ; i++) {
				bar = (DocBlock)m_bar[i];
				byte[] hbuf=null;
				if (bar.buf.Length > sdatdat.Length) {
					hbuf = ByteFunc.SubByte(bar.buf , 0 , sdatdat.Length);
					chk = Compare(sdatdat , hbuf);
				} else {
					chk = Compare(sdatdat , bar.buf);
				}
				if (chk < 0 ) {
					eno = i+1;
					// Setting i to the count ends the scan once the first block past the prefix is
					// found; that block is included because keys before its own can still start
					// with the prefix.
					i = m_bar.Count;
				}
			}
		}
		KeyDoc.BlockDoc ret= null;
		// A key above all blocks gives cno -1 and therefore a null result.
		if (cno > -1 && eno > -1 ) {
			ret = new BlockDoc();
			ret.cno = cno;
			ret.eno = eno;
			ret.wpos = pos;
		}
		return ret;
	}
	//GetBlockDoc
//(31)
	public class KeyMPosThread {
		/// <summary>
		/// Worker that takes block indexes from the shared km_no cursor up to km_eno under a lock
		/// on t_kd, so each block goes to one worker. The constructor does not set t_kd; assign it
		/// before the thread starts.
		/// </summary>
		public Thread					tH=null;
		public KeyDoc				t_kd=null;
		public DocBlock			t_db=null;
		public int					t_kcnt =0;
		public int					t_flg=0;
		public string				t_dat=null;
		public Encoding			t_enc=null;
		private Regcmp				t_reg=null;
		private ByteFunc			t_bf = new ByteFunc();
		public KeyMPosThread(ByteFunc bf , int flg , string dat , Encoding enc , Regcmp reg) {
			this.t_bf = bf;
			this.t_flg = flg;
			this.t_dat = dat;
			this.t_enc = enc;
			this.t_reg = reg;
		}
		public void ThreadWork() {
			int fin =0;
			while (fin == 0) {
				t_db = null;
				lock(t_kd) {
					if (t_kd.km_no < t_kd.km_eno) {
						t_db = (DocBlock)t_kd.m_bar[t_kd.km_no];
						t_kd.km_no++;
					} else {
						fin = 1;
					}
				}//lock(t_kd)
				if (t_db != null ) {
					// The initial capacity is t_kcnt/8+1 bytes, one bit per position; kcnt 100
					// gives 13 bytes.
					MemoryStream hms = new MemoryStream(t_kcnt/8+1);
					// Loading the cached block and reading from it share one lock, because
					// m_lastbd is shared and another worker could replace it in between.
					lock(t_kd) {
					if (t_db.no != t_kd.m_lastbno) {
						t_kd.m_lastbno = t_db.no;
						t_kd.m_lastbd = t_db.ReadKeyBlockData( t_kd.m_dn , t_kd.m_skey , t_enc);
					}
					if (t_kd.m_lastbd != null ) {
						t_kd.m_lastbd.ReadKeyMPos(t_bf , hms , t_flg , t_dat , t_enc , t_reg);
					}
					}
					// The first finished bitmap becomes km_map itself, and later ones are ORed
					// into it.
					lock(t_kd) {
						if (t_kd.km_map == null) {
							t_kd.km_map = hms;
						} else {
							t_bf.bm_or(t_kd.km_map , hms , 0);
						}
					}//lock(
				}
			}
		}
	}
	//KeyMPosThread
//(1)
	public class ParamGetKeyMap {
		/// <summary>
		/// Bundles the search string, the mode flag and the position count.
		/// </summary>
		public string			dat="";
		public int				flg=-1;
		public int				kcnt=-1;
	}
	//ParamGetKeyMap
//(76)
	public class ParamGetTreeDatasByDatas {
		/// <summary>
		/// bhno holds, for each row of dat, the host number and block index chosen in
		/// GetTreeDatasByDatas; cid is passed through to ReadKeyData.
		/// </summary>
		public string[][]		dat=null;
		public byte[][]		datdat=null;
		public string[]		dat1=null;
		public int[][]			bhno=null;
		public int				cid=-1;
	}
	//ParamGetTreeDatasByDatas
//(32)
	public class ExeSubHostInfo {//(1)
		/// <summary>
		/// One job per host for a lookup. func selects the work in ThreadWork; bnos lists the
		/// blocks for GetKeyMap, GetKeyList, GetMapByOwnData and DeleteKey; results collect in t_ht
		/// or in the owner's km_map.
		/// </summary>
		public Thread							tH = null;
		public KeyDoc						t_kd=null;
		public DocBlock					t_db=null;
		public GXdb							t_gdb=null;
		public KeyDoc.ParamGetKeyMap	p_gkey=null;
		public KeyDoc.ParamGetTreeDatasByDatas
												p_gtdbd=null;
		public string						t_dat=null;
		public byte[]						t_datdat=null;
		public int							t_flg=0;
		public Encoding					t_enc=null;
		public Regcmp						t_reg=null;
		public int							t_withmpos=0;
		public int							t_kcnt = -1;
		public ByteFunc					t_bf=new ByteFunc();
		public string[]					t_dats=null;
//fromdb用
		public string						m_co = "";
		public string						m_table = "";
		public string						m_skey = "";
		public int							m_hno = -1;
//(34)
		public int							hid = -1;
		public ArrayList					bnos = new ArrayList();
		public int							m_mpos = -1;
		public ArrayList					m_codes = new ArrayList();
		public HTable						t_ht = new HTable();
		/// <summary>
		/// Defaults to GetKeyMap, so callers that leave func unset, such as the GetKeyMap method,
		/// get bitmap work.
		/// </summary>
		public string						func = "GetKeyMap";
		public int							t_len = -1;
		public void ThreadWork() {
			if (func == "GetKeyMap") {
			for (int i = 0 ; i < bnos.Count ; i++) {
				int no = (int)bnos[i];
				lock(t_kd) {
					t_db = (DocBlock)t_kd.m_bar[no];
				}
				MemoryStream hms = new MemoryStream();
				// A zero-filled stream of t_kcnt/8+1 bytes is written and rewound, so each block
				// starts from an all-clear bitmap of full size before it is handed to ReadKeyMPos.
				byte[] ibuf = new byte[t_kcnt/8+1];
				hms.Write(ibuf , 0 , ibuf.Length);
				hms.Seek(0 , SeekOrigin.Begin);
				lock(t_kd) {
				if (t_db.no != t_kd.m_lastbno) {
					t_kd.m_lastbno = t_db.no;
					t_kd.m_lastbd = t_db.ReadKeyBlockData(t_kd.m_dn , t_kd.m_skey , t_enc);
				}
				if (t_kd.m_lastbd != null ) {
					t_kd.m_lastbd.ReadKeyMPos(t_bf , hms , t_flg , t_dat , t_enc , t_reg);
				}
				}
				lock(t_kd) {
					if (t_kd.km_map == null) {
						t_kd.km_map = hms;
					} else {
						t_bf.bm_or(t_kd.km_map , hms , 0);
					}
				}//lock(
			}
} else if (func == "GetKeyList") {
			for (int i = 0 ; i < bnos.Count ; i++ ) {
				int no = (int)bnos[i];
				lock(t_kd) {
					t_db = (DocBlock)t_kd.m_bar[no];
				}
				// Each job writes only into its own t_ht, while the shared block cache is still
				// used under the lock.
				lock(t_kd) {
				if (t_db.no != t_kd.m_lastbno) {
					t_kd.m_lastbno = t_db.no;
					t_kd.m_lastbd = t_db.ReadKeyBlockData(t_kd.m_dn , t_kd.m_skey , t_enc);
				}
				if (t_kd.m_lastbd != null ) {
					t_kd.m_lastbd.ReadKeyList(t_bf ,t_ht , t_flg , t_dat , t_withmpos , t_kcnt , t_enc , t_reg);
				}
				}
			}
} else if (func == "GetMapByOwnData") {
			for (int i = 0 ; i < bnos.Count ; i++ ) {
				int no = (int)bnos[i];
				lock(t_kd) {
					t_db = (DocBlock)t_kd.m_bar[no];
				}
				lock(t_kd) {
				if (t_db.no != t_kd.m_lastbno) {
					t_kd.m_lastbno = t_db.no;
					t_kd.m_lastbd = t_db.ReadKeyBlockData(t_kd.m_dn , t_kd.m_skey , t_enc);
				}
				if (t_kd.m_lastbd != null ) {
					t_kd.m_lastbd.ReadMapByOwnData(t_bf ,t_ht , t_flg , t_dats , t_len , t_kcnt , t_enc , t_reg);
				}
				}
			}
		} else if (func == "GetTreeDatasByDatas") {
			int lastno =-1;
			// Each job scans all rows and handles only those whose host in bhno equals m_hno;
			// lastno carries over between the rows this job handles.
			for (int i = 0 ; i < p_gtdbd.bhno.Length ; i++) {
				if (p_gtdbd.bhno[i][0] == m_hno) {
					t_db = (DocBlock)t_kd.m_bar[p_gtdbd.bhno[i][1]];
					lock(t_kd) {
					if (t_db.no != t_kd.m_lastbno) {
						t_kd.m_lastbno = t_db.no;
						t_kd.m_lastbd = t_db.ReadKeyBlockData(t_kd.m_dn , t_kd.m_skey , t_enc);
					}
					if (t_kd.m_lastbd != null ) {
						t_kd.m_lastbd.ReadKeyData(
							t_gdb ,
							t_bf , t_flg , p_gtdbd.dat[i],t_enc,t_reg,ref lastno , p_gtdbd.cid);
					}
					}
				}//for
			}//for
		} else if (func == "DeleteKey") {
			//次に該当するＢｌｏｃｋを探す
			for (int i = 0 ; i < this.bnos.Count ; i++) {
				int bno = (int)this.bnos[i];
				lock(t_kd) {
					t_db = (DocBlock)t_kd.m_bar[bno];
				}
				MemoryStream hms = new MemoryStream();
				byte[] ibuf = new byte[t_kcnt/8+1];
				hms.Write(ibuf , 0 , ibuf.Length);
				hms.Seek(0 , SeekOrigin.Begin);
				// DeleteKeyBlockData runs only when the block differs from the one recorded in
				// m_lastbno.
				if (t_db.no != t_kd.m_lastbno) {
					t_kd.m_lastbno = t_db.no;
					t_db.DeleteKeyBlockData(
						t_kd.m_dn , t_kd.m_skey , t_datdat , this.m_mpos , t_enc);
				}
			}
		}
		//(34)
		}
	}
	//ExeSubHostInfo
	//(27-9)
	//(26)
//(30)
	public KeyDoc.ExeSubHostInfo GetExeSubHostInfoById(ArrayList ret , int hid , ByteFunc bf , int flg , string dat , Encoding enc , Regcmp reg) {
		// Finds or creates the job for a host. The search parameters are applied only when the job
		// is created, so all blocks of a host share the values from the first call.
		KeyDoc.ExeSubHostInfo esI=null;
		for (int i = 0 ; i < ret.Count ; i++) {
			esI = (KeyDoc.ExeSubHostInfo)ret[i];
			if (esI.hid == hid) {
				return esI;
			}
		}//for
		esI = new KeyDoc.ExeSubHostInfo();
		esI.hid = hid;
		esI.t_bf = bf;
		esI.t_flg = flg;
		esI.t_dat = dat;
		esI.t_enc = enc;
		esI.t_reg = reg;
		ret.Add(esI);
		return esI;
	}
	//GetExeSubHostInfoById
//(28)
	public ArrayList GetExeSubHostInfo(int sno,int eno , ByteFunc bf , int flg , string dat , Encoding enc , Regcmp reg) {
		// Spreads blocks sno to eno-1 over host jobs using ctl.xml, with host 0 as the default;
		// without ctl.xml, one host-0 job gets them all.
		ArrayList ret = new ArrayList();
		string fname = m_dn+"\\key"+m_skey+"\\ctl.xml";
		if (File.Exists(fname)) {//(4)
			XmlDocument doc = new XmlDocument();
			doc.Load(fname);
			XmlNode top = doc.SelectSingleNode("/top/subs");
			//ブロックごとに分配
			for (int i = sno ; i < eno ; i++) {
				XmlNode node = top.SelectSingleNode("sub[id='"+i.ToString()+"']/host");
				if (node != null ) {//(5)(8)
					int hid = Convert.ToInt32(node.InnerText);
					KeyDoc.ExeSubHostInfo esI = GetExeSubHostInfoById(ret , hid , bf , flg , dat , enc , reg);
					esI.bnos.Add(i);
				} else {
					KeyDoc.ExeSubHostInfo esI = GetExeSubHostInfoById(ret , 0 , bf , flg , dat , enc ,reg);
					esI.bnos.Add(i);
				}
			}
		} else {
			KeyDoc.ExeSubHostInfo esI = GetExeSubHostInfoById(ret , 0 , bf , flg , dat , enc , reg);
			esI.hid = 0;
			//この情報より、各サーバ毎に処理を振り分け
			for (int i = sno ; i < eno ; i++) {
				esI.bnos.Add(i);
			}//for
			//（１２）
		}//(13)
		return ret;
	}
	//GetExeSubHostInfo
	//(3)
	public string[][] MakeKeyListData(ArrayList shar) {
		// Flattens the keys collected by each job into two-string rows, host by host, with the key
		// in slot 0 and slot 1 left null. No keys at all gives null.
		string[][] keyms = null;
		int cnt=0,i,i2;
		for (i = 0 ; i < shar.Count ; i++) {
			KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
			cnt+= esI.t_ht.hsidx.Count;
		}//for
		if (cnt > 0 )
		{
			keyms = new string[cnt][];
			int idx=0;
			for (i = 0 ; i < shar.Count ; i++) {
				KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
				for (i2 = 0 ; i2 < esI.t_ht.hsidx.Count ; i2++ ) {
					HTable.HTableObj ho = (HTable.HTableObj)esI.t_ht.hsidx[i2];
					keyms[idx] = new string[2];
					keyms[idx][0] = ho.key;
					idx++;
				}//for
			}//for
		}
		return keyms;
	}
	//(5-k)
	//(3)
	public string[][] GetKeyList(string dat , int withmpos , int getcount , Hashtable ht) {
		//1
		string[][] keyms=null;
		// Lists the keys matching dat over the blocks GetBlockDoc selects and returns null when no
		// range is found. * uses mode 0 with no pattern, a plain key uses mode 1 with the key, and
		// a wildcard pattern uses mode 2 with a Regcmp. Each host job runs ReadKeyList on its
		// blocks; all jobs are joined, then their keys are merged.
		BlockDoc bd = GetBlockDoc(dat);//①
		if (bd != null ) {//（③）
			int[] ids = GetSubHostIds(m_dn+"\\key"+m_skey , m_bar.Count);
			ByteFunc bf = new ByteFunc();
			if (dat == "*") {
				ArrayList shar = GetExeSubHostInfo(bd.cno , bd.eno , bf,0 ,null , null , null);//①
				//②
				for (int i = 0 ; i < shar.Count ; i++) {
					//③
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.func = "GetKeyList";
					esI.t_kd = this;
					// GetExeSubHostInfo received a null encoding on this path, so it is set here
					// for each job.
					esI.t_enc = this.m_enc;
					esI.m_co = this.m_co;
					esI.m_table = this.m_table;
					esI.m_skey = m_skey;
					esI.t_withmpos = withmpos;
					esI.t_kcnt = getcount;
					esI.tH = new Thread(new ThreadStart(esI.ThreadWork));
					esI.tH.Start();
				}//for
				//②
				for (int i = 0 ; i < shar.Count ; i++) {
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.tH.Join();
				}//for
//MakeKeyList
				keyms = MakeKeyListData(shar);
			} else if (bd.wpos == -1 ) {
				//5-1
				ArrayList shar = GetExeSubHostInfo(bd.cno , bd.eno , bf , 1 , dat , m_enc , null);
				km_map = null;
				//(22)
				for (int i = 0 ; i < shar.Count ; i++) {
					//③
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.func = "GetKeyList";
					esI.t_kd = this;
					esI.m_co = this.m_co;
					esI.m_table = this.m_table;
					esI.m_skey = m_skey;
					esI.t_withmpos = withmpos;
					esI.t_kcnt = getcount;
					esI.tH = new Thread(new ThreadStart(esI.ThreadWork));
					esI.tH.Start();
				}//for
				//②
				for (int i = 0 ; i < shar.Count ; i++) {
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.tH.Join();
				}//for
				keyms = MakeKeyListData(shar);
			} else {
				Regcmp reg = new Regcmp();
				ArrayList shar = GetExeSubHostInfo(bd.cno , bd.eno , bf , 2 , dat , m_enc , reg);
				for (int i = 0 ; i < shar.Count ; i++) {
					//③
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.func = "GetKeyList";
					esI.t_kd = this;
					esI.m_co = this.m_co;
					esI.m_table = this.m_table;
					esI.m_skey = m_skey;
					esI.t_withmpos = withmpos;
					esI.t_kcnt = getcount;
					esI.tH = new Thread(new ThreadStart(esI.ThreadWork));
					esI.tH.Start();
				}//for
				//②
				for (int i = 0 ; i < shar.Count ; i++) {
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.tH.Join();
				}//for
				keyms = MakeKeyListData(shar);
			}
			//1
		}
		return keyms;
	}
	//(72)
	public byte[][] MakeMapByOwnData(ArrayList shar) {
		// Returns key bytes and maps alternately, two entries per collected item, so 3 items give
		// 6 entries. An empty job list gives null, and jobs with no items give an empty array.
		byte[][] keyms = null;
		if (shar.Count > 0) {
			int i,i2;
			int cnt=0;
			for (i = 0 ; i < shar.Count ; i++) {
				KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
				cnt+= esI.t_ht.hsidx.Count;
			}//for
			keyms = new byte[cnt*2][];
			cnt=0;
			for (i = 0 ; i < shar.Count ; i++) {
				KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
				for (i2 = 0 ; i2 < esI.t_ht.hsidx.Count ; i2++ ) {
					HTable.HTableByte ho = (HTable.HTableByte)esI.t_ht.hsidx[i2];
					keyms[cnt++] = GetBytes(ho.key);
					keyms[cnt++] = ho.map;
				}//for
			}//for
		}
		return keyms;
	}
	//MakeMapByOwnData
	//(69)
	public byte[][] GetMapByOwnData(string[] dats , int len , int kcnt , Hashtable ht) {
		// Runs GetMapByOwnData jobs over all blocks with the caller's strings, length and count,
		// then pairs each key with its map.
		byte[][] keyms = null;
		//1
		BlockDoc bd = GetBlockDoc("*");//①
		if (bd != null ) {//（③）
			int[] ids = GetSubHostIds(m_dn+"\\key"+m_skey , m_bar.Count);
			ByteFunc bf = new ByteFunc();
			ArrayList shar = GetExeSubHostInfo(bd.cno , bd.eno , bf ,0 ,null , m_enc , null);//①
			//②
			for (int i = 0 ; i < shar.Count ; i++) {
				//③
				KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
				esI.func = "GetMapByOwnData";
				esI.t_kd = this;
				esI.m_co = this.m_co;
				esI.m_table = this.m_table;
				esI.m_skey = m_skey;
				esI.t_dats = dats;
				esI.t_len = len;
				esI.t_kcnt = kcnt;
				esI.tH = new Thread(new ThreadStart(esI.ThreadWork));
				esI.tH.Start();
			}//for
			//②
			for (int i = 0 ; i < shar.Count ; i++) {
				KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
				esI.tH.Join();
			}//for
//MakeKeyList
			keyms = MakeMapByOwnData(shar);
			//1
		}
		return keyms;

	}
	//1
	public byte[] GetKeyMap(MemoryStream  kmap , int kcnt , string dat , Hashtable ht) {
		//1
		BlockDoc bd = GetBlockDoc(dat);//①
		if (bd != null ) {//（③）
			int[] ids = GetSubHostIds(m_dn+"\\key"+m_skey , m_bar.Count);
			ByteFunc bf = new ByteFunc();
			if (dat == "*") {
				ArrayList shar = GetExeSubHostInfo(bd.cno , bd.eno , bf,0 ,null , null , null);//①
				// km_map must be null before the jobs start, because the first job's bitmap is
				// adopted as km_map.
				km_map = null;
				//②
				for (int i = 0 ; i < shar.Count ; i++) {
					//③
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.t_kd = this;
					esI.t_kcnt = kcnt;
					esI.m_co = this.m_co;
					esI.m_table = this.m_table;
					esI.m_skey = m_skey;
					esI.tH = new Thread(new ThreadStart(esI.ThreadWork));
					esI.tH.Start();
				}//for
				//②
				for (int i = 0 ; i < shar.Count ; i++) {
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.tH.Join();
				}//for
				// All jobs are joined first, so each has merged into km_map before km_map is
				// combined into the caller's map and closed.
				bf.bm_or(kmap , km_map , 0);
				km_map.Close();
			} else if (bd.wpos == -1 ) {
				//5-1
				ArrayList shar = GetExeSubHostInfo(bd.cno , bd.eno , bf , 1 , dat , m_enc , null);
				km_map = null;
				//(22)
				for (int i = 0 ; i < shar.Count ; i++) {
					//③
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.t_kd = this;
					esI.t_kcnt = kcnt;
					esI.m_co = this.m_co;
					esI.m_table = this.m_table;
					esI.m_skey = m_skey;
					esI.tH = new Thread(new ThreadStart(esI.ThreadWork));
					esI.tH.Start();
				}//for
				//②
				for (int i = 0 ; i < shar.Count ; i++) {
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.tH.Join();
				}//for
				bf.bm_or(kmap , km_map , 0);
				km_map.Close();
			} else {
				//次に該当するＢｌｏｃｋを探す
				Regcmp reg = new Regcmp();
				ArrayList shar = GetExeSubHostInfo(bd.cno , bd.eno , bf , 2 , dat , m_enc , reg);
				km_map = null;
				for (int i = 0 ; i < shar.Count ; i++) {
					//③
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.t_kd = this;
					esI.t_kcnt = kcnt;
					esI.m_co = this.m_co;
					esI.m_table = this.m_table;
					esI.m_skey = m_skey;
					esI.tH = new Thread(new ThreadStart(esI.ThreadWork));
					esI.tH.Start();
				}//for
				for (int i = 0 ; i < shar.Count ; i++) {
					KeyDoc.ExeSubHostInfo esI = (KeyDoc.ExeSubHostInfo)shar[i];
					esI.tH.Join();
				}//for
				bf.bm_or(kmap , km_map , 0);
				km_map.Close();
			}
			//1
		}
		return null;
	}
	//2
//(32)
	public void GetTreeDatasByDatas(string[][] dat,Hashtable ht , GXdb gdb , int cid) {
		//1
		int[][] bhno = new int[dat.Length][];
		int i,i2;
		XmlNode top= null;
		string fname = m_dn+"\\key"+m_skey+"\\ctl.xml";
		if (File.Exists(fname)) {
			XmlDocument doc = new XmlDocument();
			doc.Load(fname);
			top = doc.SelectSingleNode("/top/subs");
		}
		ArrayList hids = new ArrayList();
		for (i = 0 ; i < dat.Length ; i++) {//②
			bhno[i] = new int[2];
			BlockDoc bd = GetBlockDoc(dat[i][0]);//①
			if (bd != null ) {//①③
				if (top != null ) {
					XmlNode node = top.SelectSingleNode("sub[id='']/host");
					if (node != null ) {//(5)(8)
						bhno[i][0] = Convert.ToInt32(node.InnerText);
					} else {
						bhno[i][0] = 0;
					}
				} else {
					bhno[i][0] = 0;
				}
				bhno[i][1] = bd.cno;
				if (hids.IndexOf(bhno[i][0]) == -1 ) {
					hids.Add(bhno[i][0]);
				}
				//1
			}
		}
		ArrayList mths = new ArrayList();
		for (i = 0 ; i < hids.Count ; i++) {
			int hno = (int)hids[i];
			KeyDoc.ExeSubHostInfo mth = new KeyDoc.ExeSubHostInfo();
			mth.func = "GetTreeDatasByDatas";
			mth.p_gtdbd = new KeyDoc.ParamGetTreeDatasByDatas();
			mth.p_gtdbd.dat = dat;
			mth.p_gtdbd.datdat = new byte[dat.Length][];
			for (i2 = 0 ; i2 < dat.Length ; i2++) {//②
				// Each job gets its own array of the key bytes of all rows.
				mth.p_gtdbd.datdat[i2] = GetBytes(dat[i2][0]);
			}
			mth.p_gtdbd.bhno = bhno;
			mth.p_gtdbd.cid = cid;
			mth.t_kd = this;
			mth.t_gdb = gdb;
			mth.t_flg = 1;
			mth.t_enc = this.m_enc;
			mth.m_co = this.m_co;
			mth.m_table = this.m_table;
			mth.m_skey = m_skey;
			mth.m_hno = hno;
			mth.tH = new Thread(new ThreadStart(mth.ThreadWork));
			mth.tH.Start();
			mths.Add(mth);
		}
		for (i = 0 ; i < mths.Count ; i++) {
			KeyDoc.ExeSubHostInfo mth = (KeyDoc.ExeSubHostInfo)mths[i];
			mth.tH.Join();
		}
	}
	//2
//(49)
	public void OutListToFile(string ofile) {
		// Writes a text listing of every block: a no= line, then one line per record with the key,
		// a colon and its positions. Type 2 is decoded against its stored base and type 3 without
		// one; files are named by each block's no, and the output replaces any existing file.
		if (File.Exists(ofile) ) {
			File.Delete(ofile);
		}
		StreamWriter sw = new StreamWriter(ofile , false , m_enc);
		for (int i = 0 ; i < m_bar.Count ; i++) {
			DocBlock bar = (DocBlock)m_bar[i];
			string fname = m_dn+"\\key"+m_skey+"\\dat-"+bar.no.ToString()+".dat";
			FileStream fs = new FileStream(fname , FileMode.Open , FileAccess.Read);
			byte[] buf = new byte[fs.Length];
			fs.Read(buf , 0 , buf.Length);
			fs.Close();
			sw.Write("no=" + bar.no.ToString()+"\r\n");
			int len = buf.Length;
			int idx = 0;
			while (idx < len) {
				int type = ByteFunc.SubByte(buf,idx);idx++;
				int klen = ByteFunc.SubShort(buf,idx);idx+=2;
				string key = ByteFunc.SubString(buf,idx,klen,m_enc);idx+=klen;
				sw.Write(key+" : ");
				if (type == 0) {
					int pos = ByteFunc.SubInt(buf,idx);idx+=4;
					sw.Write(pos.ToString());
				} else if (type == 1) {
					int cnt = ByteFunc.SubInt(buf,idx);idx+=4;
					for (int i2 = 0 ; i2 < cnt ; i2++) {
						int pos = ByteFunc.SubInt(buf,idx);idx+=4;
						sw.Write(pos.ToString()+" ");
					}
				} else if (type == 2) {
					int minpos = ByteFunc.SubInt(buf,idx);idx+=4;
					int ilen = ByteFunc.SubInt(buf,idx);idx+=4;
					byte[] hbuf = ByteFunc.SubByte(buf,idx,ilen);idx+=ilen;
					ArrayList ar = ByteFunc.GetIntArray(hbuf , minpos);
					for (int i2 = 0 ; i2 < ar.Count ; i2++) {
						int pos = (int)ar[i2];
						sw.Write(pos.ToString()+" ");
					}
				} else if (type == 3) {
					int cnt = ByteFunc.SubInt(buf,idx);idx+=4;
					byte[] hbuf = ByteFunc.SubByte(buf,idx,cnt);idx+=cnt;
					ArrayList ar = ByteFunc.GetIntArray(hbuf);
					for (int i2 = 0 ; i2 < ar.Count ; i2++) {
						int pos = (int)ar[i2];
						sw.Write(pos.ToString()+" ");
					}
				}
				sw.Write("\r\n");
			}//idx
			
		}//for(i=0
		sw.Close();
	}
}

}
