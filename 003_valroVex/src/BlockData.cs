/*
 * Maps ordered keys to record positions and answers lookups on them. Keys are either encoded text
 * (m_type 0) or 4-byte integers (m_type 1). GetBytes turns a query string into the same form, and
 * the Compare overloads choose text or integer ordering to match. GetBdKeyNo finds a single entry
 * by a binary search over kar, so kar must stay sorted under that ordering. The read methods
 * expand an entry's positions into record XML, a bitmap, a table of key lists or per-prefix
 * bitmaps; an entry holds one number, a list of 4-byte integers, or a form that ByteFunc decodes.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using quaneTro;

namespace valroVex
{
    public class BlockData
    {
        /// <summary>
        /// Chooses key handling for GetBytes and Compare: 0 for encoded text, 1 for 4-byte
        /// integers; any other value makes GetBytes return null and Compare return 0.
        /// </summary>
        public int m_type = 0;
        /// <summary>
        /// BufData entries; GetBdKeyNo and the flg 2 scans rely on them being ascending by Compare
        /// on their keys.
        /// </summary>
        public System.Collections.ArrayList kar = new System.Collections.ArrayList(); 
        public BlockData(int type)
        {
            m_type = type;
        }
        /// <summary>
        /// Turns a query string into key bytes comparable with stored keys. For type 1, "42"
        /// becomes a 4-byte buffer written by ByteFunc.SetInt. Text that Convert.ToInt32 rejects or
        /// that overflows an int yields null instead of an exception.
        /// </summary>
        public byte[] GetBytes(System.Text.Encoding enc, string dat)
        {
            byte [] buf = null;
            if( m_type == 0 )
            {
                buf = enc.GetBytes( dat );
            }
            else if(m_type == 1 )
            {
                try
                {
                    int i = Convert.ToInt32(dat);
                    buf = new byte[4];
                    ByteFunc.SetInt(i, buf, 0);
                }
                catch(Exception e)
                {
                    buf = null;
                }
            }
            return buf;
        }

        /// <summary>
        /// Returns the ordering of the query against a stored key; a negative result means the
        /// query sorts before it, which is how GetBdKeyNo steers its search.
        /// </summary>
        public int Compare(byte []datdat, byte []buf)
        {
            int ret = 0;

            if( m_type == 0 )
            {
                ret = ByteFunc.Compare(datdat, buf);
            }
            else if( m_type == 1)
            {
                ret = ByteFunc.CompareInt(datdat, buf);
            }
            return ret;
        }
        /// <summary>
        /// Same choice of comparison, but passes a fixed start of 3, and for text the length len,
        /// on to ByteFunc.
        /// </summary>
        public int Compare(byte []datdat, byte []buf, int len)
        {
            int ret = 0;

            if( m_type == 0 )
            {
                ret = ByteFunc.Compare(datdat, buf, 3, len);
            }
            else if( m_type == 1)
            {
                ret = ByteFunc.CompareInt(datdat, buf, 3);
            }
            return ret;

        }

        /// <summary>
        /// Finds the entry whose key equals datdat, or returns null. A binary search narrows
        /// [st,en] while the range spans 20 or more slots; st and en move to i, not i±1, so the
        /// probed slot stays in range. The remainder is scanned linearly. Example: with 100 entries
        /// the first probe is kar[49], and a smaller query sets en to 49. enc and reg are not used
        /// here.
        /// </summary>
        public BufData GetBdKeyNo(byte []datdat, System.Text.Encoding enc, Regcmp reg)
        {
            BufData bd;
            int st;
            int en = kar.Count-1;
            st = 0;

            int i, cp, j;
            int flg = 0;
            while(flg == 0)
            {
                if( en - st < 20 )
                {
                    flg = 1;
                    break;
                }
                i = st + ((en-st)/2);
                bd = (BufData)kar[i];
                cp = Compare(datdat, bd.key);
                if( cp == 0 )
                {
                    return bd;
                }
                else if( cp < 0)
                {
                    en = i;
                }
                else
                {
                    st = i;
                }
            }
            for(j = st; j < en+1; j++ )
            {
                bd = (BufData)kar[j];
                cp = Compare(datdat, bd.key);
                if( cp == 0 )
                {
                    return bd;
                }
                else if( cp < 0)
                {
                    // Keys ascend, so a stored key larger than the query means the query is
                    // absent.
                    return null;
                }
            }
            return null;
        }
        /// <summary>
        /// キー dat[0] のレコードを dat[cid] に取得する
        /// </summary>
        public void ReadKeyData(GXdb gdb, ByteFunc bf, int flg, string[] dat, System.Text.Encoding enc, Regcmp reg, ref int lastno, int cid)
        {
            // Leaves dat and lastno untouched when the block is empty or the key is not found.
            if( kar.Count == 0 )
            {
                return;
            }
            BufData bd = GetBdKeyNo(GetBytes(enc,dat[0]),enc,reg);
            if( bd == null )
            {
                return;
            }
            ArrayList mposs = new ArrayList();
            // Type 0 keeps its single position in cnt, and type 1 keeps cnt positions as 4-byte
            // integers in mbuf. Other types leave mposs empty, so nothing is appended for them.
            if( bd.type == 0 )
            {
                mposs.Add(bd.cnt);
            }
            else if( bd.type == 1 )
            {
                for(int j = 0;j < bd.cnt;j++)
                {
                    mposs.Add(ByteFunc.SubInt(bd.mbuf,j*4));
                }
            }
            for(int j = 0;j < mposs.Count;j++)
            {
                int mpos = (int)mposs[j];
                int xpos = -1;
                // Each position's record is fetched, rendered as XML relative to the base node,
                // and appended with CRLF. dat[cid] gains one line per position, and lastno ends as
                // the last position read.
                MemInfo mi = (MemInfo)gdb.GetDataToArray(0,mpos);
                string s = gdb.GetOuterXml(mi,mpos,ref xpos);
                dat[cid] += gdb.GetRXmlNode(s,gdb.m_baseNode.InnerXml) + "\r\n";
                lastno = mpos;
            }
        }
        /// <summary>
        /// Sets bits in map for each record position of the matching entries; bits already set are
        /// left alone. flg 1 finds one key by binary search. Any other flg scans kar in order: flg
        /// 0 takes every entry, and flg 2 takes those whose key text miRegcmp reports as matching
        /// dat.
        /// </summary>
        public void ReadKeyMPos(ByteFunc bf, MemoryStream map, int flg, string dat, System.Text.Encoding enc, Regcmp reg)
        {
            BufData bd;
            byte [] datbuf = null;

            if( flg == 1 )
            {
                datbuf = GetBytes(enc,dat);
            }
            if(flg == 1) {
				if( kar.Count > 0 ) {
					BufData ret = GetBdKeyNo(datbuf,enc,reg);
					if( ret != null ) {
						if( ret.type == 0 ) {
							int mpos = ret.cnt;
							if(bf.bm_qus(map,mpos) == 0) {
								bf.bm_set(map,mpos);
								return;
							}
						}
						else if(ret.type == 1 ) {
							for(int j = 0;j < ret.cnt;j++) {
								int mpos = ByteFunc.SubInt(ret.mbuf,j*4);
								if(bf.bm_qus(map,mpos) == 0) {
									bf.bm_set(map,mpos);
								}
							}
							return;
						}
						else if(ret.type == 2 ) {
							// For types 2 and 3, ByteFunc expands the positions into a bitmap as
							// long as map, which is ORed into map from offset 0; a null result
							// sets nothing.
							MemoryStream bits = ByteFunc.GetIntByte((int)map.Length,ret.mbuf,ret.minpos);
							if(bits != null ) {
								bf.bm_or(map,bits,0);
								bits.Close();
								return;
							}
						}
						else if(ret.type == 3 ) {
                            MemoryStream bits = ByteFunc.GetIntByte((int)map.Length, ret.mbuf);
							if(bits != null ) {
								bf.bm_or(map,bits,0);
								bits.Close();
								return;
							}
						}
					}
				}
			}
			else {
				for( int i = 0; i < kar.Count; i++ ) {	
					BufData tmp = (BufData)kar[i];
					int match = 0;
					if( flg == 0 ) {
						match = 1;
					}
					else if(flg == 1) {
						int ret = Compare(datbuf,tmp.key);
						if(ret == 0) {
							match = 1;
						}
					}
					else if(flg == 2) {
						string buf = enc.GetString(tmp.key);
						int ret = reg.miRegcmp(dat,buf);
						if(ret == 0 ) {
							match = 1;
						}
						else if(ret > 0){
							// A positive miRegcmp result ends the scan, relying on kar's order so
							// that no later key can match.
							return;
						}
					}
					if(tmp.type == 0) {
						if(match == 1) {
							int mpos = tmp.cnt;
							if(bf.bm_qus(map,mpos) == 0) {
								bf.bm_set(map,mpos);
							}
						}
					}
					else if(tmp.type == 1) {
						if(match == 1) {
							for(int j = 0;j < tmp.cnt;j++) {
								int mpos = ByteFunc.SubInt(tmp.mbuf,j*4);
								if(bf.bm_qus(map,mpos) == 0) {
									bf.bm_set(map,mpos);
								}
							}
						}
					}
					else if(tmp.type == 2) {
						if(match == 1) {
							ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf,tmp.minpos);
							for(int j = 0;j < ar.Count;j++) {
                                int mpos = (int)ar[j];
								if(bf.bm_qus(map,mpos) == 0) {
									bf.bm_set(map,mpos);
								}
							}
						}
					}
					else if(tmp.type == 3) {
						if(match == 1) {
                            ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf);
							for(int j = 0;j < ar.Count;j++) {
                                int mpos = (int)ar[j];
								if(bf.bm_qus(map,mpos) == 0) {
									bf.bm_set(map,mpos);
								}
							}
						}
					}
					if(match == 1 && flg == 1) {
						return;
					}
				}
			}
        }
        /// <summary>
        /// Like ReadKeyMPos, but results go into ht instead of a bitmap. Each matching entry adds
        /// its key text with a list of its positions, or with an empty list when withmpos is not 1.
        /// Matching follows the same rules: flg 1 by lookup, flg 0 every entry, and flg 2 by
        /// miRegcmp with a stop on a positive result.
        /// </summary>
        public void ReadKeyList(ByteFunc bf, HTable ht,int flg, string dat, int withmpos,int getcount, System.Text.Encoding enc, Regcmp reg)
        {
            BufData bd;
            byte [] datbuf = null;

            if( flg == 1 )
            {
                datbuf = GetBytes(enc,dat);
            }
            if(flg == 1) {
				if( kar.Count > 0 ) {
					BufData ret = GetBdKeyNo(datbuf,enc,reg);
					if( ret != null ) {
						if( ret.type == 0 ) {
							ArrayList ds = new ArrayList();
							if(withmpos == 1 ) {
								int mpos = ret.cnt;
								ds.Add(mpos);
							}
							// Key bytes are decoded with enc for the table key, so integer keys
							// become the text of their raw bytes.
							string str = enc.GetString(ret.key);
							ht.HTableAddObjects(str,ds);
							return;
						}
						else if(ret.type == 1 ) {
							ArrayList ds = new ArrayList();
							if( withmpos == 1 ) {
								for(int j = 0;j < ret.cnt;j++) {
									int mpos = ByteFunc.SubInt(ret.mbuf,j*4);
									ds.Add(mpos);
								}
							}
							string str = enc.GetString(ret.key);
							ht.HTableAddObjects(str,ds);
							return;
						}
						else if(ret.type == 2 ) {
							ArrayList ds = new ArrayList();
							if( withmpos == 1 ) {
                                ArrayList ar = ByteFunc.GetIntArray(ret.mbuf, ret.minpos);
								for(int j = 0;j < ar.Count;j++) {
                                    int mpos = (int)ar[j];
									ds.Add(mpos);
								}
							}
							string str = enc.GetString(ret.key);
							ht.HTableAddObjects(str,ds);
							return;
						}
						else if(ret.type == 3 ) {
							ArrayList ds = new ArrayList();
							if( withmpos == 1 ) {
                                ArrayList ar = ByteFunc.GetIntArray(ret.mbuf);
								for(int j = 0;j < ar.Count;j++) {
                                    int mpos = (int)ar[j];
									ds.Add(mpos);
								}
							}
							string str = enc.GetString(ret.key);
							ht.HTableAddObjects(str,ds);
							return;
						}
					}
				}
			}
			else {
				for( int i = 0; i < kar.Count; i++ ) {	
					BufData tmp = (BufData)kar[i];
					int match = 0;
					if( flg == 0 ) {
						match = 1;
					}
					else if(flg == 1) {
						int ret = Compare(datbuf,tmp.key);
						if(ret == 0) {
							match = 1;
						}
					}
					else if(flg == 2) {
						string buf = enc.GetString(tmp.key);
						int ret = reg.miRegcmp(dat,buf);
						if(ret == 0 ) {
							match = 1;
						}
						else if(ret > 0){
							// Same early stop as in ReadKeyMPos: later keys sort after one that
							// already compared greater.
							return;
						}
					}
					if(tmp.type == 0) {
						if(match == 1) {
							ArrayList ds = new ArrayList();
							if(withmpos == 1 ) {
								int mpos = tmp.cnt;
								ds.Add(mpos);
							}
							string str = enc.GetString(tmp.key);
							ht.HTableAddObjects(str,ds);
						}
					}
					else if(tmp.type == 1) {
						if(match == 1) {
							ArrayList ds = new ArrayList();
							if( withmpos == 1 ) {
								for(int j = 0;j < tmp.cnt;j++) {
									int mpos = ByteFunc.SubInt(tmp.mbuf,j*4);
									ds.Add(mpos);
								}
							}
							string str = enc.GetString(tmp.key);
							ht.HTableAddObjects(str,ds);
						}
                    }
					else if(tmp.type == 2) {
						if(match == 1) {
							ArrayList ds = new ArrayList();
							if( withmpos == 1 ) {
                                ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf, tmp.minpos);
								for(int j = 0;j < ar.Count;j++) {
                                    int mpos = (int)ar[j];
									ds.Add(mpos);
								}
							}
							string str = enc.GetString(tmp.key);
							ht.HTableAddObjects(str,ds);
						}
					}
					else if(tmp.type == 3) {
						if(match == 1) {
							ArrayList ds = new ArrayList();
							if( withmpos == 1 ) {
                                ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf);
								for(int j = 0;j < ar.Count;j++) {
                                    int mpos = (int)ar[j];
									ds.Add(mpos);
								}
							}
							string str = enc.GetString(tmp.key);
							ht.HTableAddObjects(str,ds);
						}
					}
					if(match == 1 && flg == 1) {
						return;
					}
				}
			}
        }
        
        /// <summary>
        /// Cuts key to its first len characters. A negative len, or one not shorter than the key,
        /// returns the key unchanged. Example: ("ABCDE", 3) gives "ABC" and ("AB", 3) gives "AB". A
        /// null key with len of 0 or more comes back null, because the exception from key.Length is
        /// swallowed.
        /// </summary>
        public string MakeOwnKey(string key, int len)
        {
			string ret = key;
			if( len > -1 ) {
				try {
					if( len < key.Length ) {
						ret = key.Substring(0,len);
					}
				}
				catch{
				}
			}
			return ret;
        }
        /// <summary>
        /// Groups every entry by the first len characters of its key and keeps one bitmap per group
        /// in ht. A bit is set for each record position of each member, so entries sharing a prefix
        /// are merged; "AB1" and "AB2" with len 2 both land in "AB". dats is not read.
        /// </summary>
        public void ReadMapByOwnData(ByteFunc bf, HTable ht, int flg, string []dats, int len, int kcnt, System.Text.Encoding enc, Regcmp reg)
        {
			for( int i = 0; i < kar.Count; i++ ) {	
				BufData tmp = (BufData)kar[i];
				int match = 1;
				if(tmp.type == 0) {
					if(match == 1) {
						string str = enc.GetString(tmp.key);
						str = MakeOwnKey(str,len);
						byte []buf = ht.GetHsKeyByte(str);
						if( buf == null ) {
							// A new bitmap holds kcnt/8+1 bytes. With kcnt 20 that is 3 bytes, or
							// 24 bits, covering positions 0 to 23.
							buf = new byte[kcnt / 8 + 1];
							int mpos = tmp.cnt;
							bf.bm_set(buf,mpos);
							ht.HTableAddByte(str,buf);
						}
						else {
							int mpos = tmp.cnt;
							bf.bm_set(buf,mpos);
						}
					}
				}
				else if(tmp.type == 1) {
					if(match == 1) {
						string str = enc.GetString(tmp.key);
						str = MakeOwnKey(str,len);
						byte []buf = ht.GetHsKeyByte(str);
						if( buf == null ) {
							buf = new byte[kcnt / 8 + 1];
							for(int j = 0;j < tmp.cnt;j++) {
								int mpos = ByteFunc.SubInt(tmp.mbuf,j*4);
								bf.bm_set(buf,mpos);
							}
							ht.HTableAddByte(str,buf);
						}
						else {
							for(int j = 0;j < tmp.cnt;j++) {
								int mpos = ByteFunc.SubInt(tmp.mbuf,j*4);
								bf.bm_set(buf,mpos);
							}
						}
					}
				}
				else if(tmp.type == 2) {
					if(match == 1) {
						string str = enc.GetString(tmp.key);
						str = MakeOwnKey(str,len);
						byte []buf = ht.GetHsKeyByte(str);
                        if (buf == null)
                        {
							buf = new byte[kcnt / 8 + 1];
                            // Type 2 positions are decoded from mbuf starting at minpos, and type
                            // 3 from the whole of mbuf, just as in the other read methods.
                            ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf, tmp.minpos);
							for(int j = 0;j < ar.Count;j++) {
                                int mpos = (int)ar[j];
								bf.bm_set(buf,mpos);
							}
							ht.HTableAddByte(str,buf);
						}
						else {
                            ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf, tmp.minpos);
							for(int j = 0;j < ar.Count;j++) {
                                int mpos = (int)ar[j];
								bf.bm_set(buf,mpos);
							}
						}
					}
				}
				else if(tmp.type == 3) {
					if(match == 1) {
						string str = enc.GetString(tmp.key);
						str = MakeOwnKey(str,len);
						byte []buf = ht.GetHsKeyByte(str);
						if( buf == null ) {
							buf = new byte[kcnt / 8 + 1];
                            ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf);
							for(int j = 0;j < ar.Count;j++) {
                                int mpos = (int)ar[j];
								bf.bm_set(buf,mpos);
							}
							ht.HTableAddByte(str,buf);
						}
						else {
                            ArrayList ar = ByteFunc.GetIntArray(tmp.mbuf);
							for(int j = 0;j < ar.Count;j++) {
                                int mpos = (int)ar[j];
								bf.bm_set(buf,mpos);
							}
						}
                    }
				}
				// match is always 1 here, so with flg 1 only the first entry is grouped before
				// returning.
				if(match == 1 && flg == 1) {
					return;
				}
			}
		}
    }
    
}
