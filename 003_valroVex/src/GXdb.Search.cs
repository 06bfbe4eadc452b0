/*
 * Looks up and reads entries of the in-memory XML store held by GXdb. It uses whichever index
 * exists for a key and otherwise scans every slot of member base 0. Lookups try index structures
 * in a fixed preference: KeyIndex bitmaps, then KeyDoc bitmaps, then HTable number lists, then a
 * full scan. Entry text comes from GetOuterXml, either as one XML string (m_binary == 0) or as a
 * string array, and values are compared with RegcmpArray, where 0 means a match. Most public
 * readers bracket their work with MemLock(0) and MemUnLock(0), releasing the lock before every
 * early return, and hit lists are split into blocks of at most nn numbers.
 */
using System;
using System.Xml;
using System.Collections;
using System.Runtime.Remoting;
using System.IO;
using System.Text;

using quaneTro;

namespace valroVex
{
	/// <summary>
	/// XMLDB のクラス
	/// </summary>
	public partial class GXdb
	{
		// ----------------( 1 つのキーを指定して、エントリ番号を取り出す )----------------
		public int GetId( string tag, string dat )
		{
			// Returns the first entry whose value under tag matches dat, or -1 when none does.
			// With an HTable for the tag, the candidate numbers are sorted and the loop returns on
			// its first pass, so only the smallest number is read and its MemInfo id is returned;
			// an empty list falls through to -1. Without an HTable, every slot is scanned in order
			// and the number read from the matching slot is returned.
			Regcmp reg = new Regcmp();
			string datat;
			MemInfo mi;
			BinaryInfo bi;
			int s=-1;
			HTable ht = GetHTable( tag );
			if( ht != null ) {
				ArrayList nos = GetKeyAr( ht, tag, dat );
				if( nos != null ) {
					// データがある場合。
					nos.Sort();	// 小さい順に並び替える。
					for( int i=0; i<nos.Count; i++ ) {
						int no = (int)nos[i];
						mi = (MemInfo)GetDataToArray( 0, no );
						return mi.id;
					}
				}
			} else {
				XmlDocument doc = new XmlDocument();
				byte[] memberBase = null;
				for( int i=0; i<MemBaseCount(0); i++ ) {
					memberBase = GetMemBase(0,i);
					int i1 = ByteFunc.SubInt( memberBase, 0 );
					// A negative number at offset 0 of a member-base record marks a slot that the
					// scan skips.
					if( i1 <= -1 ) {
						continue;
					}
					// m_binary selects the storage form: 0 reads one XML string per entry, any
					// other value reads a string array, and GetDataFromXml has an overload for
					// each.
					if( m_binary == 0 ) {
						mi = (MemInfo)GetDataToArray( 0, i1 );
						string xdat = GetOuterXml( mi, i1, ref s );
						if( xdat != "" ) {
							datat = GetDataFromXml( tag, xdat );
							if( datat != null ) {
								// RegcmpArray returns 0 on a match.
								if( RegcmpArray( reg, dat, datat, '\t' ) == 0 ) {
									return i1;
								}
							}
						}
					} else {
						bi = (BinaryInfo)GetDataToArray( 0, i1 );
						string[] xdats = GetOuterXml( bi, i1, (string[][])null, ref s );
						if( xdats != null ) {
							datat = GetDataFromXml( tag, xdats );
							if( datat != null ) {
								if( RegcmpArray( reg, dat, datat, '\t' ) == 0 ) {
									return i1;
								}
							}
						}
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Copies an ArrayList of boxed ints into an int array of the same length; an empty list
		/// gives an empty array, and a non-int element makes the cast throw.
		/// </summary>
		public int[] MakeInts( ArrayList ar )
		{	
			int[] nos = new int[ar.Count];
			for( int k=0; k<ar.Count; k++ ) {
				nos[k] = (int)ar[k];
			}
			return nos;
		}
		// ----------------( 1 つのキーを指定して、エントリ番号を取り出す )----------------
		public int[][] GetNos( string key, string dat, int nn )
		{
			// Collects the numbers of entries whose value under key matches dat, grouped into
			// blocks of nn; with a null key every live slot is returned. For 5 hits and nn = 2 the
			// result is {a,b},{c,d},{e}. With nn of 0 or less the count never equals nn after an
			// Add, so all hits land in one block. No hits gives null rather than an empty array.
			MemLock(0);
			Regcmp reg = new Regcmp();
			int[][] nos;
			int[] k;
			ArrayList noss = new ArrayList();
			ArrayList nosi = new ArrayList();
			string	datat;
			byte[] b = new byte[12];
			int s=-1;
			int i=0;
			if( key != null ) {
				HTable ht = GetHTable( key );
				if( ht != null ) {
					// Index numbers are taken in the order GetKeyAr gives them; unlike GetId, they
					// are not sorted here.
					ArrayList nos1 = GetKeyAr( ht, key, dat );
					if( nos1 != null ) {
						for( i=0; i<nos1.Count; i++ ) {
							int no = (int)nos1[i];
							nosi.Add( (int)no );
							if( nosi.Count == nn ) {
								k = MakeInts( nosi );
								noss.Add( k );
								nosi.Clear();
							}
						}
					}
				} else {
					// The scan records the slot position i, not the number ii read from the slot.
					for( i=0; i<MemBaseCount(0); i++ ) {
						b = GetMemBase(0,i);
						int ii = ByteFunc.SubInt( b, 0 );
						if( ii > -1 ) {
							if( m_binary == 0 ) {
								MemInfo mi = (MemInfo)GetDataToArray( 0, ii );
								string xdat = GetOuterXml( mi, ii, ref s );
								if( xdat != "" ) {
									datat = GetDataFromXml( key, xdat );
									if( datat != null ) {
										if( RegcmpArray( reg, dat, datat, '\t' ) == 0 ) {
											nosi.Add( (int)i );
											if( nosi.Count == nn ) {
												k = MakeInts( nosi );
												noss.Add( k );
												nosi.Clear();
											}
										}
									}
								}
							} else {
								BinaryInfo bi = (BinaryInfo)GetDataToArray( 0, ii );
								string[] xdats = GetOuterXml( bi, ii, (string[][])null, ref s );
								// In binary form only the part of key before the first ':' is used
								// as the tag name; a key without ':' is used whole.
								string[] keys = key.Split(':');
								string xdat = GetDataFromXml( keys[0], xdats );
								if( xdat != null ) {
									if( RegcmpArray( reg, dat, xdat, '\t' ) == 0 ) {
										nosi.Add( (int)i );
										if( nosi.Count == nn ) {
											k = MakeInts( nosi );
											noss.Add( k );
											nosi.Clear();
										}
									}
								}
							}
						}
					}
				}
			} else {
				// With no key, every slot whose stored number is not negative is returned.
				for( i=0; i<MemBaseCount(0); i++ ) {
					b = GetMemBase(0,i);
					int i2 = ByteFunc.SubInt( b, 0 );
					if( i2 > -1 ) {
						nosi.Add( (int)i );
						if( nosi.Count == nn ) {
							k = MakeInts( nosi );
							noss.Add( k );
							nosi.Clear();
						}
					}
				}
			}
			// The last block may be shorter than nn; it is added here so trailing hits are not
			// lost.
			if( nosi.Count > 0 ) {
				k = MakeInts( nosi );
				noss.Add( k );
			}
			if( noss.Count > 0 ) {
				nos = new int[noss.Count][];
				for( i=0; i<noss.Count; i++ ) {
					nos[i] = (int[])noss[i];
				}
			} else {
				nos = null;
			}
			MemUnLock(0);
			return nos;
		}
		/// <summary>
		/// Resolves a KeyIndex per key name, all or nothing: it returns null as soon as one key has
		/// no index, so callers can fall back to another lookup. An empty key array gives an empty
		/// result.
		/// </summary>
		public KeyIndex[] GetKeyIndexs( string[] keys )
		{
			KeyIndex[] kis = new KeyIndex[keys.Length];
			for( int i=0; i<keys.Length; i++ ) {
				kis[i] = GetKeyIndex( keys[i] );
				if( kis[i] == null ) {
					return null;
				}
			}
			return kis;
		}
		/// <summary>
		/// Same all-or-nothing lookup, for KeyDoc objects.
		/// </summary>
		public KeyDoc[] GetKeyDocs( string[] keys )
		{
			KeyDoc[] kis = new KeyDoc[keys.Length];
			for( int i=0; i<keys.Length; i++ ) {
				kis[i] = GetKeyDoc( keys[i] );
				if( kis[i] == null ) {
					return null;
				}
			}
			return kis;
		}
		/// <summary>
		/// Builds one bitmap of kcnt bits per key, each filled by that key's index for the dats
		/// entry at the same position. It folds them into the first map with bm_and when ao is 0,
		/// or bm_or otherwise. kis and dats must be aligned by position, and an empty kis returns
		/// null.
		/// </summary>
		public MemoryStream GetKeyMap( ByteFunc bf, KeyIndex[] kis, string[] keys, string[] dats, int ao, int kcnt, Hashtable sht )
		{
			MemoryStream ms = null;
			for( int i=0; i<kis.Length; i++ ) {
				if( ms == null ) {
					ms = GetBaseMap( kcnt );
					kis[i].GetKeyMap( null, ms, kcnt, dats[i] );
				}else {
					MemoryStream ms1 = GetBaseMap( kcnt );
					kis[i].GetKeyMap( null, ms1, kcnt, dats[i] );
					if( ao == 0 ) {
						bf.bm_and( ms, ms1, 0 );
					}else {
						bf.bm_or( ms, ms1, 0 );
					}
				}
			}
			return ms;
		}
		/// <summary>
		/// KeyDoc counterpart of the bitmap fold above; the difference is that sht is handed to
		/// each KeyDoc when it fills its map.
		/// </summary>
		public MemoryStream GetKeyMap( ByteFunc bf, KeyDoc[] kfs, string[] keys, string[] dats, int ao, int kcnt, Hashtable sht )
		{
			MemoryStream ms = null;
			for( int i=0; i<kfs.Length; i++ ) {
				if( ms == null ) {
					ms = GetBaseMap( kcnt );
					kfs[i].GetKeyMap( ms, kcnt, dats[i], sht );
				}else {
					MemoryStream ms1 = GetBaseMap( kcnt );
					kfs[i].GetKeyMap( ms1, kcnt, dats[i], sht );
					if( ao == 0 ) {
						bf.bm_and( ms, ms1, 0 );
					}else {
						bf.bm_or( ms, ms1, 0 );
					}
				}
			}
			return ms;
		}
		/// <summary>
		/// Tests one entry's XML against all key and value pairs. With ao 0, every key must be
		/// present and match, so a missing value fails the entry. Otherwise the first matching key
		/// succeeds and missing values are skipped. With no keys, the AND case yields true and the
		/// OR case false.
		/// </summary>
		public bool CheckDataFormxml( Regcmp reg, string xdat, string[] keys, string[] dats, int ao )
		{
			bool fnd = true;
			if( ao == 0 ) {
				for( int i=0; i<keys.Length; i++ ) {
					string datat = GetDataFromXml( keys[i], xdat );
					if( datat != null ) {
						if( RegcmpArray( reg, dats[i], datat, '\t' ) != 0 ) {
							return false;
						}
					} else {
						return false;
					}
				}
			} else {
				fnd = false;
				for( int i=0; i<keys.Length; i++ ) {
					string datat = GetDataFromXml( keys[i], xdat );
					if( datat != null ) {
						if( RegcmpArray( reg, dats[i], datat, '\t' ) == 0 ) {
							return true;
						}
					}
				}
			}
			return fnd;
		}
		/// <summary>
		/// Same AND/OR rule as CheckDataFormxml, applied to the string-array form of an entry; a
		/// key counts as a hit only when its value exists and RegcmpArray returns 0.
		/// </summary>
		private bool CheckDataFormBinary( Regcmp reg, string[] xdats, string[] keys, string[] dats, int ao )
		{
			for( int i=0; i<keys.Length; i++ ) {
				string datat = GetDataFromXml( keys[i], xdats );
				bool hit = ( datat != null && RegcmpArray( reg, dats[i], datat, '\t' ) == 0 );
				if( ao == 0 && !hit ) {
					return false;
				}
				if( ao != 0 && hit ) {
					return true;
				}
			}
			return ao == 0;
		}
		/// <summary>
		/// Returns a new array whose element n is the mask for bit n of a byte, from 0x01 at index
		/// 0 to 0x80 at index 7.
		/// </summary>
		public byte[] MakeBc()
		{
			byte[] bc = {0x01,0x02,0x04,0x08,0x10,0x20,0x40,0x80};
			return bc;
		}
		public int[][] GetNos( string[] keys, string[] dats, int ao, int nn, Hashtable sht )
		{
			// Multi-key form of GetNos: ao 0 joins the conditions with AND, and any other value
			// with OR. Bitmaps are used when every key has a KeyIndex, or failing that when every
			// key has a KeyDoc; a mix of the two falls back to reading each entry. Output blocks
			// and the null result follow the single-key GetNos.
			MemLock(0);
			Regcmp reg = new Regcmp();
			ByteFunc bf = new ByteFunc();
			int[][] nos;
			int[] k,nos0;
			ArrayList noss = new ArrayList();
			ArrayList nosi = new ArrayList();
			string	datat;
			byte[] b = new byte[12];
			int s=-1;
			int i;
			if( keys != null ) {
				KeyIndex[] kis = GetKeyIndexs( keys );
				if( kis != null ) {
					// The map holds one bit per member-base slot, and bm_qus returns 1 where a
					// slot passed the combined condition.
					int kcnt=MemBaseCount(0);
					MemoryStream ms = GetKeyMap( bf, kis, keys, dats, ao, kcnt, sht );
					for( i=0; i<kcnt; ++i ) {
						if( bf.bm_qus( ms, i ) == 1 ) {
							nosi.Add( (int)i );
							if( nosi.Count == nn ) {
								k = MakeInts( nosi );
								noss.Add( k );
								nosi.Clear();
							}
						}
					}
				} else {
					KeyDoc[] kfs = GetKeyDocs( keys );
					if( kfs != null ) {
						int kcnt=MemBaseCount(0);
						MemoryStream ms = GetKeyMap( bf, kfs, keys, dats, ao, kcnt, sht );
						for( i=0; i<kcnt; ++i ) {
							if( bf.bm_qus( ms, i ) == 1 ) {
								nosi.Add( (int)i );
								if( nosi.Count == nn ) {
									k = MakeInts( nosi );
									noss.Add( k );
									nosi.Clear();
								}
							}
						}
					} else {
						for( i=0; i<MemBaseCount(0); i++ ) {
							b = GetMemBase(0,i);
							int ii = ByteFunc.SubInt( b, 0 );
							if( ii > -1 ) {
								bool fnd;
								if( m_binary == 0 ) {
									MemInfo mi = (MemInfo)GetDataToArray( 0, ii );
									string xdat = GetOuterXml( mi, ii, ref s );
									// An empty XML string counts as no match without calling the
									// checker.
									fnd = ( xdat != "" && CheckDataFormxml( reg, xdat, keys, dats, ao ) );
								} else {
									BinaryInfo bi = (BinaryInfo)GetDataToArray( 0, ii );
									string[] xdats = GetOuterXml( bi, ii, (string[][])null, ref s );
									fnd = ( xdats != null && CheckDataFormBinary( reg, xdats, keys, dats, ao ) );
								}
								if( fnd ) {
									nosi.Add( (int)i );
									if( nosi.Count == nn ) {
										k = MakeInts( nosi );
										noss.Add( k );
										nosi.Clear();
									}
								}
							}
						}
					}
				}
			} else {
				for( i=0; i<MemBaseCount(0); i++ ) {
					b = GetMemBase(0,i);
					int ii = ByteFunc.SubInt( b, 0 );
					if( ii > -1 ) {
						nosi.Add( (int)i );
						if( nosi.Count == nn ) {
							k = MakeInts( nosi );
							noss.Add( k );
							nosi.Clear();
						}
					}
				}
			}
			if( nosi.Count > 0 ) {
				k = MakeInts( nosi );
				noss.Add( k );
			}
			if( noss.Count > 0 ) {
				nos = new int[noss.Count][];
				for( i=0; i<noss.Count; i++ ) {
					nos[i] = (int[])noss[i];
				}
			} else {
				nos = null;
			}
			MemUnLock(0);
			return nos;
		}
		// ----------------( ビットマップを指定して、エントリ番号を取り出す )----------------
		public int[][] GetNosByMap( byte[] map, int nn )
		{
			// Turns a bitmap into entry numbers, bit i standing for entry i, and blocks them like
			// GetNos; a 2-byte map covers bits 0 to 15. It takes no lock, and a map with no set
			// bits gives null.
			ByteFunc bf = new ByteFunc();
			ArrayList noss = new ArrayList();
			ArrayList nosi = new ArrayList();
			int[][] nos;
			int[] k;
			for( int i=0; i<map.Length*8; ++i ) {
				if( bf.bm_qus( map, i ) == 1 ) {
					nosi.Add( (int)i );
					if( nosi.Count == nn ) {
						k = MakeInts( nosi );
						noss.Add( k );
						nosi.Clear();
					}
				}
			}
			if( nosi.Count > 0 ) {
				k = MakeInts( nosi );
				noss.Add( k );
			}
			if( noss.Count > 0 ) {
				nos = new int[noss.Count][];
				for( int i=0; i<noss.Count; i++ ) {
					nos[i] = (int[])noss[i];
				}
			} else {
				nos = null;
			}
			return nos;
		}
		public string GetTagEnd( char[] ss, ref int i )
		{
			// Called with i on a '<'; collects the characters up to the next '>' and leaves i on
			// that '>'. If no '>' follows, it returns the rest of the text with i at the end.
			string ret="";
			i++;
			while( i < ss.Length ) {
				if( ss[i] == '>' ) {
					return ret;
				}
				ret += ss[i];
				i++;
			}
			return ret;
		}
		public bool TagCom( char[] endtag, char[] ss, int sp )
		{
			// Compares endtag with ss starting at sp and returns false at the first differing
			// character.
			for( int i=0; i<endtag.Length; i++ ) {
				if( endtag[i] != ss[sp+i]) {
					return false;
				}
			}
			return true;
		}
		public string[] GetTagLine( char[] ss, ref int i )
		{
			// Called with i on a '<'; returns {name, text}, where name is everything up to the
			// next '>' and text runs until the matching "</name>". For "<a>xy</a>" it returns
			// {"a","xy"} and leaves i on the '<' of "</a>". Null means the closing tag was never
			// found.
			string[] ret = new string[2];
			ret[0]="";
			ret[1]="";
			int scan=0;
			char[] endtag=null;
			i++;
			while( i < ss.Length ) {
				if( scan == 0 ) {
					if( ss[i] == '>' ) {
						scan=1;
						// The closing tag is built from the full text between '<' and '>'.
						endtag = ("</"+ret[0]+">").ToCharArray();
					} else {
						ret[0] += ss[i];
					}
				} else if( scan == 1 ) {
					if( TagCom( endtag, ss, i ) ) {
						return ret;
					} else {
						ret[1] += ss[i];
					}
				}
				i++;
			}
			return null;
		}
		public string[] GetDataByXml( MemInfo mi, string xdat, string[][] paths )
		{
			// Projects one entry's XML into the columns named by paths. The first tag is skipped,
			// and each later child is stored by name with its raw inner text; a repeated name
			// keeps the last value. Column i checks paths[i][0] for the special names and
			// otherwise looks up paths[i][1], giving null when that child is absent. For
			// "<r><n>A</n></r>" and a path {"x","n"}, the column is "A".
			string[] dat = new string[paths.Length];
			char[] ss = xdat.ToCharArray();
			Hashtable dht =new Hashtable();
			int scan;
			string dat0;
			string[] tagln;
			int i;
			scan = 0;
			for( i=0; i<ss.Length; i++ ) {
				if( scan == 0 ) {
					if( ss[i] == '<' ) {
						dat0 = GetTagEnd( ss, ref i );
						scan = 1;
					}
				} else if( scan == 1 ) {
					if( ss[i] == '<' ) {
						tagln = GetTagLine( ss, ref i );
						// After a child is read, i sits on the '<' of its end tag and the loop
						// step moves past it, so end tags are not read as new children. Elements
						// nested inside a child stay part of its text. An unmatched tag, such as
						// the root's end, gives null and is ignored.
						if( tagln != null ) {
							dht[tagln[0]] = tagln[1];
						}
					}
				}
			}
			for( i=0; i<paths.Length; i=i+1 ) {
				// "@id" yields the MemInfo id, while "@system" and "@filter" always give an empty
				// string.
				if( paths[i][0] == "@id" ) {
					dat[i] = mi.id.ToString();
				}else if( paths[i][0] == "@system" ) {
					dat[i] = "";
				}else if( paths[i][0] == "@filter" ) {
					dat[i] = "";
				}else {
					dat[i] = (string)dht[paths[i][1]];
				}
			}
			return dat;
		}
		public string GetNodeByNo( int no )
		{
			// Returns the text GetRXmlNode builds from entry no and m_baseNode's inner XML, or an
			// empty string for a negative number or an entry with no XML.
			string dat="";
			MemLock(0);
			int s=-1;
			if( no > -1 ) {
				MemInfo mi = (MemInfo)GetDataToArray( 0, no );
				string xdat = GetOuterXml( mi, no, ref s );
				if( xdat != "" ) {
					dat = GetRXmlNode( xdat, m_baseNode.InnerXml );
				}
			}
			MemUnLock(0);
			return dat;
		}
		public string GetNodesByNos( int[] nos )
		{
			// Joins the GetRXmlNode text of each listed entry, each followed by CRLF, skipping
			// entries whose XML is empty.
			MemLock(0);
			WsString wss = new WsString();
			int i;
			int s=-1;
			for( i=0; i<nos.Length; i++ ) {
				MemInfo mi = (MemInfo)GetDataToArray( 0, nos[i] );
				string xdat = GetOuterXml( mi, nos[i], ref s );
				if( xdat != "" ) {
					string dat = GetRXmlNode( xdat, m_baseNode.InnerXml );
					wss.Write( dat+"\r\n" );
				}
			}
			MemUnLock(0);
			return wss.GetString();
		}
		public string[][] GetDatasByNos( string[][] paths, int[] nos )
		{
			// Reads the path columns for each listed entry, one row per number in the same order.
			// In text form a row stays null when the entry has no XML; in binary form GetOuterXml
			// returns the projected row directly.
			MemLock(0);
			string[][] data = new string[nos.Length][];
			int i;
			int s=-1;
			for( i=0; i<nos.Length; i++ ) {
				if( m_binary == 0 ) {
					MemInfo mi = (MemInfo)GetDataToArray( 0, nos[i] );
					string xdat = GetOuterXml( mi, nos[i], ref s );
					if( xdat != "" ) {
						data[i] = GetDataByXml( mi, xdat, paths );
					}
				} else {
					BinaryInfo bi= (BinaryInfo)GetDataToArray( 0, nos[i] );
					data[i] = GetOuterXml( bi, nos[i], paths, ref s );
				}
			}
			MemUnLock(0);
			return data;
		}
		public string[] GetData( string[][] paths, string tag, string dat, Hashtable sht )
		{
			// Returns the path columns of the first matching entry, or null. With a null tag, dat
			// is a whole condition line, evaluated through CalcLineHTable, CalcLineKeyDoc or
			// CalcLine depending on which tables exist. With a tag, the order is KeyIndex, KeyDoc,
			// HTable, then a scan.
			MemLock(0);
			ArrayList ar = new ArrayList();
			Regcmp reg = new Regcmp();
			MemInfo mi;
			BinaryInfo bi;
			int s=-1;
			int i;
			string xdat;
			ByteFunc bf = new ByteFunc();
			string datat;
			if( tag == null ) {
				Hashtable htbl =GetHTables( dat );
				if( htbl != null ) {
					CalcLineHTable( null, reg, htbl, dat );
				} else {
					// Here GetKeyDocs(dat) returns a Hashtable for the condition line, and htbl is
					// reused to hold it.
					htbl = GetKeyDocs( dat );
					if( htbl != null ) {
						CalcResult cr = CalcLineKeyDoc( bf, null, reg, htbl, dat, sht );
						if( cr.map != null ) {
							// bm_first gives the lowest set bit within GetCount() bits, or a
							// negative value when none is set.
							int no = bf.bm_first( cr.map, GetCount() );
							if( no > -1 ) {
								mi = (MemInfo)GetDataToArray( 0, no );
								xdat = GetOuterXml( mi, no, ref s );
								if( xdat != "" ) {
									string[] retdat = GetDataByXml( mi, xdat, paths );
									MemUnLock(0);
									return retdat;
								}
							}
						}
					} else {
						XmlDocument doc = new XmlDocument();
						byte[] memberBase = null;
						for( i=0; i<MemBaseCount(0); i++ ) {
							memberBase = GetMemBase(0,i);
							int i1 = ByteFunc.SubInt( memberBase, 0 );
							if( i1 <= -1 ) {
								continue;
							}
							mi = (MemInfo)GetDataToArray( 0, i1 );
							xdat = GetOuterXml( mi, i1, ref s );
							if( xdat != "" ) {
								CalcResult cr = CalcLine( null, reg, xdat, dat );
								if( cr.b ) {
									// An exception while projecting a matching entry is swallowed,
									// and the scan moves on to the next slot.
									try {
										string[] retdat = GetDataByXml( mi, xdat, paths );
										MemUnLock(0);
										return retdat;
									}catch {
										continue;
									}
								}
							}
						}
					}
				}
			} else {
				KeyIndex kid = GetKeyIndex( tag );
				if( kid != null ) {
					int sz = -1;
					// GetBaseMsMap supplies the map and sets sz to its size; the stream is closed
					// before each return and after a miss.
					MemoryStream ms = GetBaseMsMap( ref sz );
					kid.GetKeyMap( null, ms, sz, dat );
					if( ms != null ) {
						int no = bf.bm_first( ms, sz );
						if( no > -1 ) {
							if( m_binary == 0 ) {
								mi = (MemInfo)GetDataToArray( 0, no );
								xdat = GetOuterXml( mi, no, ref s );
								if( xdat != "" ) {
									string[] retdat = GetDataByXml( mi, xdat, paths );
									ms.Close();
									MemUnLock(0);
									return retdat;
								}
							} else {
								bi = (BinaryInfo)GetDataToArray( 0, no );
								string[] xdats = GetOuterXml( bi, no, paths, ref s );
								ms.Close();
								MemUnLock(0);
								return xdats;
							}
						}
					}
					ms.Close();
				} else {
					KeyDoc kd = GetKeyDoc( tag );
					if( kd != null ) {
						int sz = -1;
						MemoryStream ms = GetBaseMsMap( ref sz );
						kd.GetKeyMap( ms, sz, dat, sht );
						if( ms != null ) {
							int no = bf.bm_first( ms, sz );
							if( no > -1 ) {
								mi = (MemInfo)GetDataToArray( 0, no );
								xdat = GetOuterXml( mi, no, ref s );
								if( xdat != "" ) {
									string[] retdat = GetDataByXml( mi, xdat, paths );
									ms.Close();
									MemUnLock(0);
									return retdat;
								}
							}
						}
						ms.Close();
					} else {
						HTable ht = GetHTable( tag );
						if( ht != null ) {
							ar = GetKeyAr( ht, tag, dat );
							if( ar != null ) {
								// Sorting makes the smallest matching number the one returned, as
								// in GetId.
								ar.Sort();	// 小さい順に並び替える。
								for( i=0; i<ar.Count; i++ ) {
									int no = (int)ar[i];
									mi = (MemInfo)GetDataToArray( 0, no );
									xdat = GetOuterXml( mi, no, ref s );
									if( xdat != "" ) {
										string[] retdat = GetDataByXml( mi, xdat, paths );
										MemUnLock(0);
										return retdat;
									}
								}
							}
						} else {
							XmlDocument doc = new XmlDocument();
							byte[] memberBase = null;
							for( i=0; i<MemBaseCount(0); i++ ) {
								memberBase = GetMemBase(0,i);
								int i1 = ByteFunc.SubInt( memberBase, 0 );
								if( i1 <= -1 ) {
									continue;
								}
								if( m_binary == 0 ) {
									mi = (MemInfo)GetDataToArray( 0, i1 );
									xdat = GetOuterXml( mi, i1, ref s );
									if( xdat != "" ) {
										datat = GetDataFromXml( tag, xdat );
										if( datat != null ) {
											if( RegcmpArray( reg, dat, datat, '\t' ) == 0 ) {
												string[] retdat = GetDataByXml( mi, xdat, paths );
												MemUnLock(0);
												return retdat;
											}
										}
									}
								} else {
									bi = (BinaryInfo)GetDataToArray( 0, i1 );
									string[] xdats = GetOuterXml( bi, i1, paths, ref s );
									if( xdats != null ) {
										string xdat1 = GetDataFromXml( tag, xdats );
										if( xdat1 != null ) {
											if( RegcmpArray( reg, dat, xdat1, '\t' ) == 0 ) {
												MemUnLock(0);
												return xdats;
											}
										}
									}
								}
							}
						}
					}
				}
			}
			MemUnLock(0);
			return null;
		}
		public string[] GetDataByNo( string[][] paths, int no )
		{
			// Reads the path columns of one entry; in text form the result is null when the entry
			// has no XML.
			MemLock(0);
			string[] dat=null;
			int s=-1;
			if( m_binary == 0 ) {
				MemInfo mi = (MemInfo)GetDataToArray( 0, no );
				string xdat = GetOuterXml( mi, no, ref s );
				if( xdat != "" ) {
					dat = GetDataByXml( mi, xdat, paths );
				}
			}else {
				BinaryInfo bi = (BinaryInfo)GetDataToArray( 0, no );
				dat = GetOuterXml( bi, no, paths, ref s );
			}
			MemUnLock(0);
			return dat;
		}
		public void GetDatasByDatas( string[][] paths, string[][] dat, int sid, Hashtable sht )
		{
			// Fills rows of dat in place. Column sid of each row is the lookup value, and every
			// other column is overwritten from an entry whose sid value matches. Rows that are
			// null or find no entry are left as they are. When several entries match, later ones
			// overwrite earlier ones, except on the HTable path, which uses only the first number
			// in its list.
			MemLock(0);
			ArrayList ar = new ArrayList();
			Regcmp reg = new Regcmp();
			MemInfo mi;
			BinaryInfo bi;
			int s=-1;
			int i,j,k;
			ByteFunc bf = new ByteFunc();
			XmlDocument doc = new XmlDocument();
			byte[] memberBase = null;
			KeyIndex kid = GetKeyIndex( paths[sid][1] );
			if( kid != null ) {
				int sz=-1;
				// One map serves all rows; each hit bit is cleared after use, so one row's hits do
				// not carry into the next row's lookup.
				MemoryStream ms = GetBaseMsMap( ref sz );
				for( i=0; i<dat.Length; i=i+1 ) {
					if( dat[i] != null ) {
						kid.GetKeyMap( null, ms, sz, dat[i][sid] );
						for( j=0; j<sz; j=j+1 ) {
							if( bf.bm_qus( ms, j ) == 1 ) {
								if( m_binary == 0 ) {
									mi = (MemInfo)GetDataToArray( 0, j );
									string xdat = GetOuterXml( mi, j, ref s );
									if( xdat != "" ) {
										string[] datat = GetDataByXml( mi, xdat, paths );
										for( k=0; k<dat[i].Length; k=k+1 ) {
											if( k != sid ) {
												dat[i][k] = datat[k];
											}
										}
									}
								} else {
									bi = (BinaryInfo)GetDataToArray( 0, j );
									string[] datat = GetOuterXml( bi, j, paths, ref s );
									if( datat != null ) {
										for( k=0; k<dat[i].Length; k=k+1 ) {
											if( k != sid ) {
												dat[i][k] = datat[k];
											}
										}
									}
								}
								bf.bm_unset( ms, j );
							}
						}
					}
				}
				ms.Close();
			} else {
				KeyDoc kfd = GetKeyDoc( paths[sid][1] );
				if( kfd != null ) {
					int sz=-1;
					MemoryStream ms = GetBaseMsMap( ref sz );
					for( i=0; i<dat.Length; i=i+1 ) {
						if( dat[i] != null ) {
							kfd.GetKeyMap( ms, sz, dat[i][sid], sht );
							for( j=0; j<sz; j=j+1 ) {
								if( bf.bm_qus( ms, j ) == 1 ) {
									mi = (MemInfo)GetDataToArray( 0, j );
									string xdat = GetOuterXml( mi, j, ref s );
									if( xdat != "" ) {
										string[] datat = GetDataByXml( mi, xdat, paths );
										for( k=0; k<dat[i].Length; k=k+1 ) {
											if( k != sid ) {
												dat[i][k] = datat[k];
											}
										}
									}
									bf.bm_unset( ms, j );
								}
							}
						}
					}
					ms.Close();
				} else {
					HTable ht = GetHTable( paths[sid][1] );
					if( ht != null ) {
						for( i=0; i<dat.Length; i++ ) {
							if( dat[i] != null ) {
								ArrayList nos = GetKeyAr( ht, paths[sid][1], dat[i][sid] );
								if( nos != null ) {
									if( nos.Count > 0 ) {
										int no = (int)nos[0];
										mi = (MemInfo)GetDataToArray( 0, no );
										string xdat = GetOuterXml( mi, no, ref s );
										if( xdat != "" ) {
											string[] datat = GetDataByXml( mi, xdat, paths );
											for( k=0; k<dat[i].Length; k=k+1 ) {
												if( k != sid ) {
													dat[i][k] = datat[k];
												}
											}
										}
									}
								}
							}
						}
					} else {
						byte[] memberBase1 = new byte[12];
						for( i=0; i<MemBaseCount(0); i++ ) {
							memberBase1 = GetMemBase(0,i);
							int i1 = ByteFunc.SubInt( memberBase1, 0 );
							if( i1 <= -1 ) {
								continue;
							}
							mi = (MemInfo)GetDataToArray( 0, i1 );
							string xdat = GetOuterXml( mi, i1, ref s );
							if( xdat != "" ) {
								string[] datat = GetDataByXml( mi, xdat, paths );
								for( j=0; j<dat.Length; j=j+1 ) {
									// String == compares values here, and each entry updates every
									// row that carries its sid value.
									if( dat[j] != null && dat[j][sid] == datat[sid] ) {
										for( k=0; k<dat[j].Length; k=k+1 ) {
											if( k != sid ) {
												dat[j][k] = datat[k];
											}
										}
									}
								}
							}
						}
					}
				}
			}
			MemUnLock(0);
		}
		public KeyDoc[] GetKeyDocAnd( string[][] paths, int[] sid )
		{
			// Resolves the KeyDoc for each column listed in sid, by the name in paths[sid[i]][1];
			// it returns null if any column lacks one.
			KeyDoc[] kdd = new KeyDoc[sid.Length];
			for( int i=0; i<sid.Length; i++ ) {
				kdd[i] = GetKeyDoc( paths[sid[i]][1] );
				if( kdd[i] == null ) {
					return null;
				}
			}
			return kdd;
		}
		public KeyIndex[] GetKeyIndexAnd( string[][] paths, int[] sid )
		{
			// KeyIndex counterpart of GetKeyDocAnd, with the same all-or-nothing result.
			KeyIndex[] kii = new KeyIndex[sid.Length];
			for( int i=0; i<sid.Length; i=i+1 ) {
				kii[i] = GetKeyIndex( paths[sid[i]][1] );
				if( kii[i] == null ) {
					return null;
				}
			}
			return kii;
		}
		public MemoryStream GetKeyMapAnd( ByteFunc bf, KeyDoc[] kfs, int kcnt, string[] dat, int[] sid, Hashtable sht )
		{
			// ANDs one bitmap per key column of the row dat; kfs[i] must be the key object for
			// column sid[i], as GetKeyDocAnd builds it. An empty sid returns null.
			MemoryStream ms=null;
			for( int i=0; i<sid.Length; i=i+1 ) {
				if( ms == null ) {
					ms = GetBaseMap( kcnt );
					kfs[i].GetKeyMap( ms, kcnt, dat[sid[i]], sht );
				} else {
					MemoryStream ms2 = GetBaseMap( kcnt );
					kfs[i].GetKeyMap( ms2, kcnt, dat[sid[i]], sht );
					bf.bm_and( ms, ms2, 0 );
				}
			}
			return ms;
		}
		public MemoryStream GetKeyMapAnd( ByteFunc bf, KeyIndex[] kis, int kcnt, string[] dat, int[] sid, Hashtable sht )
		{
			// KeyIndex version of the same AND fold.
			MemoryStream ms=null;
			for( int i=0; i<sid.Length; i=i+1 ) {
				if( ms == null ) {
					ms = GetBaseMap( kcnt );
					kis[i].GetKeyMap( null, ms, kcnt, dat[sid[i]] );
				} else {
					MemoryStream ms2 = GetBaseMap( kcnt );
					kis[i].GetKeyMap( null, ms2, kcnt, dat[sid[i]] );
					bf.bm_and( ms, ms2, 0 );
				}
			}
			return ms;
		}
		public bool SetKenData( string[][] dat, string[] ddat, int[] sid, int[] sflg )
		{
			// Applies ddat to every row of dat whose sid columns all equal ddat's. Each such row
			// is flagged in sflg, and its columns for which StringUtil.IsAttrs(sid, j) is false
			// are overwritten. Returns true while any flag in sflg is still 0; flags are only ever
			// set, so across repeated calls the result turns false once every row has matched. For
			// two rows where only row 1 matches, sflg becomes {0,1} and the result is true.
			int i;
			for( i=0; i<dat.Length; i=i+1 ) {
				int j;
				int mm=1;
				for( j=0; j<sid.Length; j=j+1 ) {
					if( dat[i][sid[j]] != ddat[sid[j]] ) {
						mm=0;
						// Setting j to sid.Length ends the inner loop at the first mismatch.
						j=sid.Length;
					}
				}
				if( mm == 1 ) {
					sflg[i] = 1;
					for( j=0; j<ddat.Length; j=j+1 ) {
						if( StringUtil.IsAttrs( sid, j ) == false ) {
							dat[i][j] = ddat[j];
						}
					}
				}
			}
			for( i=0; i<sflg.Length; i=i+1 ) {
				if( sflg[i] == 0 ) {
					return true;
				}
			}
			return false;
		}
		public string MakeKeyData( string[] dat, int[] sid )
		{
			// Joins the sid columns of one row with '-'; for {"a","b","c"} and sid {2,0} it gives
			// "c-a", and an empty sid gives "".
			string s="";
			for( int i=0; i<sid.Length; i=i+1 ) {
				if( i > 0 ) {
					s += "-";
				}
				s += dat[sid[i]];
			}
			return s;
		}
		public HTable MakeHTableDat( string[][] dat, int[] sid )
		{
			// Builds an HTable mapping each row's MakeKeyData string to the row itself.
			HTable ht = new HTable();
			for( int i=0; i<dat.Length; i=i+1 ) {
				string s = MakeKeyData( dat[i], sid );
				ht.HTableAddObject( s, dat[i] );
			}
			return ht;
		}
	}
}
