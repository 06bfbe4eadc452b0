/*
 * Converts patent-style dates and document numbers between western-year, Japanese-era and prefixed
 * layouts, and turns free-text citations into a normalized number plus its document-type record.
 * Every lookup reads one XML settings tree, loaded once by the file-path constructor and held in
 * m_topNode; its wrekis hold the era entries, kss the document types, and the DocNumberInfo and
 * JpDocNumberInfo Headers the citation prefixes. Conversions run in two steps that share the m_
 * fields: SetDate or SetNumber parses the input into year, era and serial-number fields, then
 * GetDate or GetNumber formats them. CnvDate and CnvNumber chain those two calls. CleanUp and the
 * Jp/Sys helpers build on the same lookups.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace quaneTro
{
	/// <summary>
	/// 年号及抄録系情報管理
	/// </summary>
	public class PatReki
	{
		/// <summary>
		/// Negative, so it cannot clash with any format code below. SetNumber treats AUTONUMBER as
		/// a request to infer the input layout from the text itself and from the requested output
		/// code.
		/// </summary>
		public int AUTONUMBER = -1;
		public int AUTODATE = -2;
		// 番号系
		public int YYYYMMDD = 0;
		/// <summary>
		/// The format codes are compared with == in if/else chains in SetDate, GetDate, SetNumber
		/// and GetNumber, so each value must stay distinct from every other code; a repeated value
		/// would always be caught by whichever branch comes first.
		/// </summary>
		public int YYNNNNNN = 10;
		public int RRRRRRRR = 11;
		public int PRYYNNNNNN = 12;
		public int PRYYYYNNNNNN = 13;
		public int YYYYHNNNNNN = 15;
		public int WOYYYYNNNNNN = 16;
		public int WOYYYYSNNNNNN = 17;
		public int WOYYNNNNNN = 18;
		public int WOYYSNNNNNN = 19;
		/// <summary>
		/// Keyed date code: the first character is matched against a wreki key element rather than
		/// its number or short name.
		/// </summary>
		public int KYYMMDD = 100;
		public int WYYHNNNNNN = 210;
		public int KYYHNNNNNN = 211;
		public int IYYMMDD = 300;
		public int WYYDMMDDD = 358;//平成16年(2004年)11月1日 => 平16.11.01
		public int WYYKYYYYKDMMDDD = 359;//平成16年(2004年)11月1日 => 平16(2004).11.01
		public int WYYKYYYYK = 360;//平成16年(2004年)11月1日 => 平16(2004)
		public int WWYNMGDPKYYYYDMDDD = 370;//平成16年11月1日(2004.11.01) => 平16.11.01
		/// <summary>
		/// Like IYYMMDD, but a six-digit serial number follows the era digit and the two-digit era
		/// year.
		/// </summary>
		public int IYYNNNNNN = 310;

		// 明細書番号系
		public int DVYYYYNNNNNN = 410;
		/// <summary>
		/// Twelve-digit zero-padded plain number. SetNumber parses the input as a whole integer,
		/// and GetNumber pads it back to twelve digits.
		/// </summary>
		public int DVRRRRRRRRRR = 411;

		// ADバン系
		public int NNSNNNNNN = 1000;
		/// <summary>
		/// Four-digit year followed directly by the serial number; SetNumber splits it at position
		/// 4.
		/// </summary>
		public int YYYYNNNNNN = 1001;
		/// <summary>
		/// Year and number separated by "/"; SetNumber splits on the slash.
		/// </summary>
		public int YYYYSNNNNNN = 1002;

		// US
		public int USNUMBER = 999;
		/// <summary>
		/// In AUTONUMBER mode a value containing "/" is read as YYYYSNNNNNN and written as
		/// YYYYNNNNNN; SetNumber swaps the output code and returns it.
		/// </summary>
		public int USPUBLIC = 998;

		// KR
		public int KRNUMBER = 3000;
		/// <summary>
		/// Two numbers joined by "-". The leading part goes into m_usclass and is printed with two
		/// digits; the serial is printed with seven.
		/// </summary>
		public int KRJNUMBER = 3001;

		/// <summary>
		/// Input string as last stored by SetNumber, after any AUTONUMBER rewriting; SetDate only
		/// clears it when a parse fails.
		/// </summary>
		public string m_dat = "";
		/// <summary>
		/// Format code of the most recent SetDate or SetNumber input.
		/// </summary>
		public int m_inf = -1;
		/// <summary>
		/// Era number from the wreki no element. A value of -1 means no era has been resolved, and
		/// GetDate and GetNumber then derive one from m_yy.
		/// </summary>
		public int m_wno = -1;
		/// <summary>
		/// Era key character, taken from the input for KYYMMDD or copied from the matched wreki.
		/// </summary>
		public string m_wkey = "";
		/// <summary>
		/// Era full name from the wreki name element; SetDate and SetNumber do not clear it, so it
		/// can hold a value from an earlier call.
		/// </summary>
		public string m_wname = "";
		public string m_wsname = "";
		/// <summary>
		/// First character of a KYYHNNNNNN input, kept as typed.
		/// </summary>
		public string m_ksname = "";
		/// <summary>
		/// Year within the era, counted from 1 for the era's first year.
		/// </summary>
		public int m_wyy = -1;
		/// <summary>
		/// Western four-digit year. Two-digit inputs are widened before they are stored here.
		/// </summary>
		public int m_yy = -1;
		public int m_mm = -1;
		public int m_dd = -1;
		/// <summary>
		/// Serial number part of a document number; -1 means not parsed, and most GetNumber
		/// branches then return null.
		/// </summary>
		public int m_bango = -1;
		/// <summary>
		/// Leading numeric part of NNSNNNNNN and KRJNUMBER values; SetNumber does not reset it.
		/// </summary>
		public int m_usclass = -1;
		/// <summary>
		/// Two-character prefix kept by the PR formats and written back unchanged by GetNumber.
		/// </summary>
		public string m_pr = "";
		public string m_kt = "";
		/// <summary>
		/// Lowercased document-type key from SetNumber. GetWRekiNumber uses it as a child element
		/// name inside each wreki.
		/// </summary>
		public string m_ks = "";
		/// <summary>
		/// Key element of the header that CleanUp matched last, or "" when none had one.
		/// </summary>
		public string m_key = "";

		/// <summary>
		/// Stays null unless the constructor found the settings file. Nearly every method below
		/// queries it without a null check.
		/// </summary>
		public XmlNode m_topNode = null;
		/// <summary>
		/// Characters RemoveChar keeps; it cuts the string at the first character outside this set.
		/// The settings file can replace it.
		/// </summary>
		public string m_docchar = "0123456789-WO/平昭大明";
		/// <summary>
		/// Character set kept by RemoveWOChar, which has no era-name step.
		/// </summary>
		public string m_wochar = "0123456789-WO/";
		/// <summary>
		/// Working citation text that CleanUp builds step by step; DataCase searches it, so CleanUp
		/// has to set it first.
		/// </summary>
		public string m_docnum = "";

		public PatReki() {}

		/// <summary>
		/// Loads xname when it exists. Otherwise m_topNode stays null and the default character
		/// sets stay in force.
		/// </summary>
		public PatReki( string xname )
		{
			if ( File.Exists( xname ) )
			{
				XmlDocument xm = new XmlDocument();
				xm.Load( xname );
				// Every later XPath is relative to this element, so the document root must be
				// named top.
				m_topNode = xm.SelectSingleNode("/top");

				// Optional override of the kept-character sets; an absent element leaves the
				// defaults above.
				XmlNode nd1 = m_topNode.SelectSingleNode( "DocNumberInfo/RemoveChar" );
				if ( nd1 != null ) {
					m_docchar = nd1.InnerText;
				}
				nd1 = m_topNode.SelectSingleNode( "DocNumberInfo/RemoveWOChar" );
				if ( nd1 != null ) {
					m_wochar = nd1.InnerText;
				}
			}
		}

		// システムバージョンから取得バージョンを取得する
		public int GetMVer( string ver )
		{
			// Finds the ver entry whose dvd child equals ver and returns its mver as an integer.
			// Returns -1 when there is no such entry or its text is not a valid integer.
			int mver = -1;
			XmlNode nd1 = m_topNode.SelectSingleNode( "vers/ver[dvd='" + ver + "']/mver" );
			if ( nd1 != null ) {
				try
				{
					mver = Convert.ToInt32( nd1.InnerText );
				} 
				catch( Exception e2 )
				{
				}
			}

			return ( mver );
		}
		//文字が年号文字かチェックする
		public bool IsSreki( string sss )
		{
			// True when any wreki has a key child whose whole text equals sss; InputConvertKeyData
			// uses it to test the first character of a date or number.
			bool ret = false;

			XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/key[.='" + sss + "']" );
			if ( nd1 != null ) {
				ret = true;
			}

			return ( ret );
		}
		//文字が年号省略文字かチェックする
		public bool IsWreki( string wss )
		{
			// Same test against the sname children; SetNumber uses it to spot an era-prefixed
			// number in AUTONUMBER mode.
			bool ret = false;

			XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/sname[.='" + wss + "']" );
			if ( nd1 != null ) {
				ret = true;
			}

			return ( ret );
		}

		/// <summary>
		/// 日付をセットする
		/// </summary>
		/// <param name="idate">日付</param>
		/// <param name="inf">日付の形式</param>
		public void SetDate( string idate, int inf )
		{
			// Clears the era and date fields before parsing. m_wno back at -1 is what makes
			// GetDate look up the era later for a western-year input. Era names are not cleared
			// here.
			m_inf = inf;
			m_wno = -1;
			m_wyy = -1;
			m_yy = -1;
			m_mm = -1;
			m_dd = -1;

			if ( inf == YYYYMMDD ) {
				// Fixed positions with no try block, e.g. "20041101" gives 2004, 11 and 1. A
				// shorter or non-numeric string throws to the caller.
				m_yy = Convert.ToInt32( idate.Substring(0,4) );
				m_mm = Convert.ToInt32( idate.Substring(4,2) );
				m_dd = Convert.ToInt32( idate.Substring(6,2) );
			} else {
				if ( inf == IYYMMDD ) {
					try
					{
						// Layout is era digit, two-digit era year, month, day; e.g. "n161101"
						// gives era n, year 16, 11, 01. The era digit must match a wreki no
						// element.
						m_wno = Convert.ToInt32( idate.Substring(0,1) );
						m_wyy = Convert.ToInt32( idate.Substring(1,2) );
						m_mm = Convert.ToInt32( idate.Substring(3,2) );
						m_dd = Convert.ToInt32( idate.Substring(5,2) );
						// The trailing "/.." selects the wreki element that owns the matching no
						// child, so its siblings can be read.
						XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/no[.='" + m_wno.ToString() + "']/.." );
						if ( nd1 != null ) {
							XmlNode nd2 = nd1.SelectSingleNode( "range" );
							// Western year is the first four characters of range plus era year
							// minus one. With a range starting 1989, era year 16 gives 1989 + 16 -
							// 1 = 2004.
							m_yy = Convert.ToInt32( nd2.InnerText.Substring(0,4) ) + m_wyy - 1;

							nd2 = nd1.SelectSingleNode( "name" );
							m_wname = nd2.InnerText;
							nd2 = nd1.SelectSingleNode( "sname" );
							m_wsname = nd2.InnerText;
						}
					}
					catch( Exception e3 )
					{
						// On a parse failure m_dat is cleared. Fields assigned before the failure
						// keep their new values.
						m_dat = "";
					}
				} else if ( inf == KYYMMDD ) {
					try
					{
						// Same positions as IYYMMDD, but the first character is matched against
						// key. When no era matches, every date field stays -1.
						m_wkey = idate.Substring(0,1);
						XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/key[.='" + m_wkey + "']/.." );
						if ( nd1 != null ) {
							XmlNode nd2 = nd1.SelectSingleNode( "no" );
							m_wno = Convert.ToInt32( nd2.InnerText );
							m_wyy = Convert.ToInt32( idate.Substring(1,2) );
							m_mm = Convert.ToInt32( idate.Substring(3,2) );
							m_dd = Convert.ToInt32( idate.Substring(5,2) );
							nd2 = nd1.SelectSingleNode( "range" );
							m_yy = Convert.ToInt32( nd2.InnerText.Substring(0,4) ) + m_wyy - 1;

							nd2 = nd1.SelectSingleNode( "name" );
							m_wname = nd2.InnerText;
							nd2 = nd1.SelectSingleNode( "sname" );
							m_wsname = nd2.InnerText;
						}
					}
					catch( Exception e3 )
					{
						m_dat = "";
					}
				} else if ( inf == WYYDMMDDD ) {
					try
					{
						// Short-name layout such as the "平16.11.01" example above. The dots sit at
						// positions 3 and 6, so month is read at 4 and day at 7.
						m_wsname = idate.Substring(0,1);
						XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/sname[.='" + m_wsname + "']/.." );
						if ( nd1 != null ) {
							XmlNode nd2 = nd1.SelectSingleNode( "no" );
							m_wno = Convert.ToInt32( nd2.InnerText );
							m_wyy = Convert.ToInt32( idate.Substring(1,2) );
							m_mm = Convert.ToInt32( idate.Substring(4,2) );
							m_dd = Convert.ToInt32( idate.Substring(7,2) );
							nd2 = nd1.SelectSingleNode( "range" );
							m_yy = Convert.ToInt32( nd2.InnerText.Substring(0,4) ) + m_wyy - 1;
							nd2 = nd1.SelectSingleNode( "key" );
							m_wkey = nd2.InnerText;
							nd2 = nd1.SelectSingleNode( "name" );
							m_wname = nd2.InnerText;
						}
					}
					catch( Exception e3 )
					{
					}
				} else if ( inf == WWYNMGDPKYYYYDMDDD ) {
					try
					{
						// The text passes through su.ToHankaku first, and all the parsing below
						// reads its output. Failures are swallowed without clearing m_dat.
						StringUtil su = new StringUtil();
						       
						idate = su.ToHankaku( idate, 0 );
						// The first two characters are taken as the era's full name, and the
						// fields are then cut out between the 年, 月 and 日 markers.
						// "平成16年11月1日(...)" gives 16, 11 and 1, and the western date in brackets
						// is ignored.
						m_wname = idate.Substring(0,2);
						XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/name[.='" + m_wname + "']/.." );
						if ( nd1 != null ) {
							XmlNode nd2 = nd1.SelectSingleNode( "no" );
							m_wno = Convert.ToInt32( nd2.InnerText );

							int start = 2;
							// A missing marker makes IndexOf return -1, so the Substring length
							// goes negative and throws. The catch below absorbs it and leaves the
							// fields parsed so far.
							int index = idate.IndexOf( "年", 2 );
							m_wyy = Convert.ToInt32( idate.Substring(2,index - 2) );
									
							start = index + 1;
							index = idate.IndexOf( "月", start );
							m_mm = Convert.ToInt32( idate.Substring(start,index-start) );

							start = index + 1;
							index = idate.IndexOf( "日", start );
							m_dd = Convert.ToInt32( idate.Substring(start,index-start) );
							nd2 = nd1.SelectSingleNode( "range" );
							m_yy = Convert.ToInt32( nd2.InnerText.Substring(0,4) ) + m_wyy - 1;
							nd2 = nd1.SelectSingleNode( "key" );
							m_wkey = nd2.InnerText;
							nd2 = nd1.SelectSingleNode( "sname" );
							m_wsname = nd2.InnerText;
						}
					}
					catch( Exception e3 )
					{
					}
				} else {
				}
			}
		}

		/// <summary>
		/// hdd is a YYYYMMDD string compared as a string with each range text. The scan runs from
		/// the last range back and stops at the first one not greater than hdd. With wreki entries
		/// listed oldest first, that is the newest era already begun. Returns false when hdd
		/// precedes every range or the matched wreki lacks no, key, name or sname; m_wyy may
		/// already have changed by then.
		/// </summary>
		public bool GetWReki( string hdd )
		{
			XmlNodeList nds = m_topNode.SelectNodes( "wrekis/wreki/range" );
			for ( int i = nds.Count - 1 ; i > -1 ; i-- ) {
				if ( hdd.CompareTo( nds[i].InnerText ) >= 0 ) {
					XmlNode nd1 = nds[i].ParentNode;
					XmlNode nd2 = nd1.SelectSingleNode( "range" );
					// Only the year parts count: 2004 against a range starting 1989 gives 2004 -
					// 1989 + 1 = 16.
					int rootnen = Convert.ToInt32( hdd.Substring(0,4) );
					int wreki1nen = Convert.ToInt32( nd2.InnerText.Substring(0,4) );
					m_wyy = rootnen - wreki1nen + 1;
							
					nd2 = nd1.SelectSingleNode( "no" );
					if ( nd2 != null ) {
						m_wno = Convert.ToInt32( nd2.InnerText );
					} else {
						return false;
					}
					nd2 = nd1.SelectSingleNode( "key" );
					if ( nd2 != null ) {
						m_wkey = nd2.InnerText;
					} else {
						return false;
					}
					nd2 = nd1.SelectSingleNode( "name" );
					if ( nd2 != null ) {
						m_wname = nd2.InnerText;
					} else {
						return false;
					}
					nd2 = nd1.SelectSingleNode( "sname" );
					if ( nd2 != null ) {
						m_wsname = nd2.InnerText;
					} else {
						return false;
					}

					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// hdd is a four-digit year followed by a six-digit serial. Boundaries specific to a
		/// document type are tried first, then era start years.
		/// </summary>
		public bool GetWRekiNumber( string hdd )
		{
			// 全年号での検索
			XmlNodeList nds;
			if ( m_ks != "" )
			{
				// Per-type boundaries: each wreki may have a child named after the lowercased type
				// key, holding the first number issued under that era.
				nds = m_topNode.SelectNodes( "wrekis/wreki/" + m_ks );
				if ( nds.Count > 0 )
				{
					for ( int i = nds.Count - 1 ; i > -1 ; i-- ) {
						if ( hdd.CompareTo( nds[i].InnerText ) >= 0 ) {
							XmlNode nd1 = nds[i].ParentNode;
							XmlNode nd2 = nd1.SelectSingleNode( "range" );
							int rootnen = Convert.ToInt32( hdd.Substring(0,4) );
							int wreki1nen = Convert.ToInt32( nd2.InnerText.Substring(0,4) );
							m_wyy = rootnen - wreki1nen + 1;
							
							nd2 = nd1.SelectSingleNode( "no" );
							if ( nd2 != null ) {
								m_wno = Convert.ToInt32( nd2.InnerText );
							} else {
								return false;
							}
							nd2 = nd1.SelectSingleNode( "key" );
							if ( nd2 != null ) {
								m_wkey = nd2.InnerText;
							} else {
								return false;
							}
							nd2 = nd1.SelectSingleNode( "name" );
							if ( nd2 != null ) {
								m_wname = nd2.InnerText;
							} else {
								return false;
							}
							nd2 = nd1.SelectSingleNode( "sname" );
							if ( nd2 != null ) {
								m_wsname = nd2.InnerText;
							} else {
								return false;
							}

							return ( true );
						}
					}

					// When per-type boundaries exist but hdd precedes all of them, the method
					// stops here and does not fall back to the start-year search.
					return ( false );
				}
			}

			// 公告年からの検索
			nds = m_topNode.SelectNodes( "wrekis/wreki/range" );
			for ( int i = nds.Count - 1 ; i > -1 ; i-- ) {
				// The boundary becomes the era's start year plus "000001", so any number from that
				// year counts as the new era. A start year of 1989 gives "1989000001", and
				// "1989000123" matches it.
				if ( hdd.CompareTo( nds[i].InnerText.Substring( 0, 4 ) + "000001" ) >= 0 ) {
					XmlNode nd1 = nds[i].ParentNode;
					XmlNode nd2 = nd1.SelectSingleNode( "range" );
					int rootnen = Convert.ToInt32( hdd.Substring(0,4) );
					int wreki1nen = Convert.ToInt32( nd2.InnerText.Substring(0,4) );
					m_wyy = rootnen - wreki1nen + 1;
							
					nd2 = nd1.SelectSingleNode( "no" );
					if ( nd2 != null ) {
						m_wno = Convert.ToInt32( nd2.InnerText );
					} else {
						return false;
					}
					nd2 = nd1.SelectSingleNode( "key" );
					if ( nd2 != null ) {
						m_wkey = nd2.InnerText;
					} else {
						return false;
					}
					nd2 = nd1.SelectSingleNode( "name" );
					if ( nd2 != null ) {
						m_wname = nd2.InnerText;
					} else {
						return false;
					}
					nd2 = nd1.SelectSingleNode( "sname" );
					if ( nd2 != null ) {
						m_wsname = nd2.InnerText;
					} else {
						return false;
					}

					return ( true );
				}
			}

			return ( false );
		}


		/// <summary>
		/// Formats the fields left by SetDate. Era outputs first run GetWReki on m_yy/m_mm/m_dd
		/// when m_wno is -1. If that finds no era, m_wno stays -1 and "" comes back. An unknown
		/// outf also yields "".
		/// </summary>
		public string GetDate( int outf )
		{
			StringUtil su = new StringUtil();
			string rdat = "";

			if ( outf == IYYMMDD ) {
				if ( m_wno == -1 ) {
					// Rebuilds the western date as YYYYMMDD for GetWReki, e.g. 2004, 11, 1 gives
					// "20041101".
					string hdd = m_yy.ToString("0000") + m_mm.ToString("00") + m_dd.ToString("00");
					GetWReki( hdd );
				}
				if ( m_wno != -1 ) {
					// The era digit is written unpadded, then year, month and day as two digits
					// each: era n, 16, 11, 1 gives "n161101".
					rdat = m_wno.ToString("0") + m_wyy.ToString("00") + m_mm.ToString("00") + m_dd.ToString("00");
				}
			} else if ( outf == KYYMMDD ) {
				if ( m_wno == -1 ) {
					string hdd = m_yy.ToString("0000") + m_mm.ToString("00") + m_dd.ToString("00");
					GetWReki( hdd );
				}
				if ( m_wno != -1 ) {
					rdat = m_wkey + m_wyy.ToString("00") + m_mm.ToString("00") + m_dd.ToString("00");
				}
			} else if ( outf == WYYDMMDDD ) {
				if ( m_wno == -1 ) {
					string hdd = m_yy.ToString("0000") + m_mm.ToString("00") + m_dd.ToString("00");
					GetWReki( hdd );
				}
				if ( m_wno != -1 ) {
					rdat = m_wsname + m_wyy.ToString("00") + "." + m_mm.ToString("00") + "." + m_dd.ToString("00");
				}
			}  else if ( outf == YYYYMMDD ) {
				rdat = m_yy.ToString("0000") + m_mm.ToString("00") + m_dd.ToString("00");
			} else if ( outf == WYYKYYYYKDMMDDD ) {
				if ( m_wno == -1 ) {
					string hdd = m_yy.ToString("0000") + m_mm.ToString("00") + m_dd.ToString("00");
					GetWReki( hdd );
				}
				if ( m_wno != -1 ) {
					// Produces the "平16(2004).11.01" layout from the constant's comment: short
					// name, era year, the western year in brackets, then month and day.
					rdat = m_wsname + m_wyy.ToString("00") + "(" + m_yy.ToString("0000") + ")." + m_mm.ToString("00") + "." + m_dd.ToString("00");
				}
			} else if ( outf == WYYKYYYYK ) {
				if ( m_wno == -1 ) {
					string hdd = m_yy.ToString("0000") + m_mm.ToString("00") + m_dd.ToString("00");
					GetWReki( hdd );
				}
				if ( m_wno != -1 ) {
					rdat = m_wsname + m_wyy.ToString("00") + "(" + m_yy.ToString("0000") + ")";
				}
			} else if ( outf == WWYNMGDPKYYYYDMDDD ) {
				if ( m_wno == -1 ) {
					string hdd = m_yy.ToString("0000") + m_mm.ToString("00") + m_dd.ToString("00");
					GetWReki( hdd );
				}
				if ( m_wno != -1 ) {
					// The era-year, month and day numbers pass through su.ToBaikaku before 年, 月
					// and 日. The western copy in brackets uses m_mm and m_dd unpadded, e.g.
					// "(2004.11.1)".
					rdat = m_wname + su.ToBaikaku( m_wyy.ToString(), 0 ) + "年" + su.ToBaikaku( m_mm.ToString(), 0 ) + "月" + su.ToBaikaku( m_dd.ToString(), 0 ) + "日(" + m_yy.ToString("0000") + "." + m_mm + "." + m_dd + ")";
				}
			} else {
			}

			return ( rdat );
		}

		public string CnvDate( string idate, int inf, int outf )
		{
			// The order matters: GetDate reads only the fields that SetDate has just set.
			SetDate( idate, inf );
			string rdat = GetDate( outf );

			return ( rdat );
		}
		public string CnvNumber( string idoc, string kt, string ks, int inf, int outf )
		{
			// SetNumber may swap the output code, for example for US and KR numbers in AUTONUMBER
			// mode, so its return value is what gets formatted. -1 means parsing threw, and null
			// is returned.
			outf = SetNumber( idoc, kt, ks, inf, outf );
			if ( outf != -1 ) {
				string rdat = GetNumber( outf );
				return ( rdat );
			}

			return ( null );
		}


		/// <summary>
		/// 指定の番号をセットする
		/// </summary>
		/// <param name="idoc">番号</param>
		/// <param name="kt">公報タイプ</param>
		/// <param name="ks">公報種別</param>
		/// <param name="inf">番号の形式</param>
		public int SetNumber( string idoc, string kt, string ks, int inf, int outf )
		{
			// The try covers the whole body. Branches without their own try (DV, plain, US, KR)
			// turn any parse error into -1. Branches with an inner try swallow errors and still
			// return outf, with partly set fields.
			try
			{
				// 自動判別
				if ( inf == AUTONUMBER ) {
					string num1;
					string[] nums;
					int iyy;
					string sstr;
					string hstr;
					// The first two characters are dropped as the WO prefix, and the rest decides
					// the layout. "WO2004/012345" becomes WOYYYYSNNNNNN and "WO04-012345" becomes
					// WOYYSNNNNNN with the dash turned into "/". "WO2004012345" (rest 10 long)
					// becomes WOYYYYNNNNNN and "WO04012345" (rest 8 long) becomes WOYYNNNNNN.
					if ( ( outf == WOYYNNNNNN ) || ( outf == WOYYSNNNNNN ) || ( outf == WOYYYYNNNNNN) || ( outf == WOYYYYSNNNNNN) ) {
						num1 = idoc.Substring( 2 );

						nums = num1.Split("/".ToCharArray());
						if ( nums.Length == 2 )
						{
							if ( nums[0].Length == 4 )
							{
								inf = WOYYYYSNNNNNN;
								m_dat = idoc;
							} else {
								inf = WOYYSNNNNNN;
								m_dat = idoc;
							}
						}
						else if ( nums.Length == 1 )
						{
							nums = num1.Split("-".ToCharArray());
							if ( nums.Length == 2 )
							{
								idoc = idoc.Replace( "-", "/" );
								if ( nums[0].Length == 4 )
								{
									inf = WOYYYYSNNNNNN;
									m_dat = idoc;
								} else {
									inf = WOYYSNNNNNN;
									m_dat = idoc;
								}
							}
							else
							{
								if ( num1.Length < 9 ) {
									inf = WOYYNNNNNN;
									m_dat = idoc;
								} else {
									inf = WOYYYYNNNNNN;
									m_dat = idoc;
								}
							}
						}
					} else if ( ( outf == DVRRRRRRRRRR ) || ( outf == RRRRRRRR ) ) {
						// A plain-number output means the input is read as one integer.
						inf = RRRRRRRR;
						m_dat = idoc;
					} else if ( outf == USNUMBER ) {
						// A "/" after the first character marks a class/number pair, and both
						// codes change to NNSNNNNNN. Otherwise the value is a plain number, so
						// both become RRRRRRRR. The changed outf is returned to the caller.
						if ( idoc.IndexOf('/') > 0 ) {
							inf = NNSNNNNNN;
							outf = NNSNNNNNN;
						} else {
							inf = RRRRRRRR;
							outf = RRRRRRRR;
						}
						m_dat = idoc;
					} else if ( outf == USPUBLIC ) {
						// Without a slash both codes stay as they were. No parse branch below
						// matches, and GetNumber finds no USPUBLIC branch, so the result is null.
						if ( idoc.IndexOf('/') > 0 ) {
							inf = YYYYSNNNNNN;
							outf = YYYYNNNNNN;
						}
					} else if ( outf == KRJNUMBER ) {
						// A dash marks the two-part KRJNUMBER layout; otherwise input and output
						// both become the plain seven-digit KRNUMBER.
						if ( idoc.IndexOf('-') > 0 ) {
							inf = KRJNUMBER;
						} else {
							inf = KRNUMBER;
							outf = KRNUMBER;
						}
					} else {
						// Any other output. An input starting with an era short name is read as
						// WYYHNNNNNN.
						sstr = idoc.Substring(0,1);
						if ( IsWreki( sstr ) ) {
							inf = WYYHNNNNNN;
							m_dat = idoc;
						} else {
							// A dashed input is year-number. Two-digit years below 60 become 20xx
							// and the rest 19xx, so "04-123" becomes "2004-123" and "98-5" becomes
							// "1998-5". Years of 100 or more are kept.
							nums = idoc.Split("-".ToCharArray());
							if ( nums.Length > 1 ) {
								iyy = Convert.ToInt32( nums[0] );
								if ( iyy < 100 ) {
									if ( iyy < 60 ) {
										iyy += 2000;
									} else {
										iyy += 1900;
									}
									inf = YYYYHNNNNNN;
									idoc = iyy.ToString("0000") + "-" + nums[1];
									m_dat = idoc;
								} else {
									inf = YYYYHNNNNNN;
									m_dat = idoc;
								}
							} else {
								// An undashed input longer than nine characters whose first four
								// digits lie in 1921..2079 is taken as year plus number and
								// rewritten with "00" in front, e.g. "2004012345" becomes
								// "002004012345". Otherwise inf stays AUTONUMBER and no parse
								// branch runs.
								if ( idoc.Length > 9 ) {
									sstr = idoc.Substring(0,4);
									iyy = Convert.ToInt32( sstr );
									if ( ( iyy > 1920 ) && ( iyy < 2080 ) ) {
										hstr = idoc.Substring(4);
										inf = DVYYYYNNNNNN;
										idoc = "00" + sstr + hstr;
									}
								}
							}
						}
					}
				} else {
					m_dat = idoc;
				}

				// Stores the possibly rewritten input whatever branch ran. kt and ks must not be
				// null, because the ToLower calls would throw and the method would return -1.
				m_dat = idoc;
				m_kt = kt.ToLower();
				m_ks = ks.ToLower();
				m_inf = inf;
				// m_mm, m_dd, m_pr and m_usclass are not reset, so they can still hold values from
				// an earlier call.
				m_wno = -1;
				m_wyy = -1;
				m_yy = -1;
				m_bango = -1;

				if ( inf == IYYNNNNNN ) {
					try
					{
						// Era digit, two-digit era year, six-digit serial; e.g. "n16012345" gives
						// era n, 16, 12345.
						m_wno = Convert.ToInt32( idoc.Substring(0,1) );
						XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/no[.='" + m_wno.ToString() + "']/.." );
						if ( nd1 != null ) {
							m_wyy = Convert.ToInt32( idoc.Substring(1,2) );
							m_bango = Convert.ToInt32( idoc.Substring(3,6) );

							XmlNode nd2 = nd1.SelectSingleNode( "range" );
							m_yy = Convert.ToInt32( nd2.InnerText.Substring(0,4) ) + m_wyy - 1;
							nd2 = nd1.SelectSingleNode( "key" );
							m_wkey = nd2.InnerText;
							nd2 = nd1.SelectSingleNode( "name" );
							m_wname = nd2.InnerText;
							nd2 = nd1.SelectSingleNode( "sname" );
							m_wsname = nd2.InnerText;
						}

						// Era year and serial are set again even when no wreki matched the era
						// digit; m_yy then stays -1.
						m_wyy = Convert.ToInt32( idoc.Substring(1,2) );
						m_bango = Convert.ToInt32( idoc.Substring(3,6) );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == YYNNNNNN ) {
					try
					{
						// Two-digit year with a pivot of 50: "04012345" gives 2004 and 12345,
						// while "98012345" gives 1998.
						m_yy = Convert.ToInt32( idoc.Substring(0,2) );
						if ( m_yy < 50 ) {
							m_yy += 2000;
						} else {
							m_yy += 1900;
						}
						m_bango = Convert.ToInt32( idoc.Substring(2,6) );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == YYYYHNNNNNN ) {
					try
					{
						// Splits "2004-12345" into year 2004 and serial 12345.
						string[] nums = idoc.Split("-".ToCharArray());
						m_yy = Convert.ToInt32( nums[0] );
						m_bango = Convert.ToInt32( nums[1] );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == YYYYNNNNNN ) {
					try
					{
						m_yy = Convert.ToInt32( idoc.Substring(0,4) );
						m_bango = Convert.ToInt32( idoc.Substring(4) );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == PRYYNNNNNN ) {
					try
					{
						// Keeps the two-character prefix and widens the two-digit year with the
						// same pivot of 50 as YYNNNNNN.
						m_pr = idoc.Substring( 0, 2 );
						m_yy = Convert.ToInt32( idoc.Substring(2,2) );
						if ( m_yy < 50 ) {
							m_yy += 2000;
						} else {
							m_yy += 1900;
						}
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == PRYYYYNNNNNN ) {
					try
					{
						// Two-character prefix, a four-digit year at positions 2–5, then a
						// six-digit serial at 6–11.
						m_pr = idoc.Substring( 0, 2 );
						m_yy = Convert.ToInt32( idoc.Substring(2,4) );
						m_bango = Convert.ToInt32( idoc.Substring(6,6) );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == WOYYYYNNNNNN ) {
					try
					{
						// Skips the two-character prefix: "WO2004012345" gives 2004 and 12345.
						m_yy = Convert.ToInt32( idoc.Substring(2,4) );
						m_bango = Convert.ToInt32( idoc.Substring(6) );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == WOYYYYSNNNNNN ) {
					try
					{
						// Position 6 holds the "/", so the serial starts at 7: "WO2004/012345"
						// gives 2004 and 12345.
						m_yy = Convert.ToInt32( idoc.Substring(2,4) );
						m_bango = Convert.ToInt32( idoc.Substring(7) );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == WOYYNNNNNN ) {
					try
					{
						// Two-digit year after the prefix with the pivot of 50; the rest of the
						// string is the serial.
						m_yy = Convert.ToInt32( idoc.Substring(2,2) );
						if ( m_yy < 50 ) {
							m_yy += 2000;
						} else {
							m_yy += 1900;
						}
						m_bango = Convert.ToInt32( idoc.Substring(4) );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == WOYYSNNNNNN ) {
					try
					{
						// After the two-character prefix, the part before "/" is a two-digit year
						// widened with the pivot of 50: "WO04/012345" gives 2004 and 12345.
						string num1 = idoc.Substring(2);

						string[] nums = num1.Split("/".ToCharArray());
						m_yy = Convert.ToInt32( nums[0] );
						if ( m_yy < 50 ) {
							m_yy += 2000;
						} else {
							m_yy += 1900;
						}
						m_bango = Convert.ToInt32( nums[1] );
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == WYYHNNNNNN ) {
					try
					{
						// The short-name character picks the era, then era year "-" serial
						// follows. If the era's range starts 1989, "平16-012345" gives era year 16,
						// m_yy 2004 and serial 12345. A year part of 1000 or more is taken as the
						// western year directly.
						m_wsname = idoc.Substring(0,1);
						XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/sname[.='" + m_wsname + "']/.." );
						if ( nd1 != null ) {
							XmlNode nd2 = nd1.SelectSingleNode( "no" );
							m_wno = Convert.ToInt32( nd2.InnerText );
							string[] nums = idoc.Substring(1).Split("-".ToCharArray());
							m_wyy = Convert.ToInt32( nums[0] );
							m_bango = Convert.ToInt32( nums[1] );

							if ( m_wyy < 1000 ) {
								nd2 = nd1.SelectSingleNode( "range" );
								m_yy = Convert.ToInt32( nd2.InnerText.Substring(0,4) ) + m_wyy - 1;
								nd2 = nd1.SelectSingleNode( "key" );
								m_wkey = nd2.InnerText;
								nd2 = nd1.SelectSingleNode( "name" );
								m_wname = nd2.InnerText;
							} else {
								m_yy = m_wyy;
							}
						}
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == KYYHNNNNNN ) {
					try
					{
						// Same layout as WYYHNNNNNN, but the first character is matched against
						// the era key and also kept in m_ksname.
						m_ksname = idoc.Substring(0,1);
						XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis/wreki/key[.='" + m_ksname + "']/.." );
						if ( nd1 != null ) {
							XmlNode nd2 = nd1.SelectSingleNode( "no" );
							m_wno = Convert.ToInt32( nd2.InnerText );
							string[] nums = idoc.Substring(1).Split("-".ToCharArray());
							m_wyy = Convert.ToInt32( nums[0] );
							m_bango = Convert.ToInt32( nums[1] );

							if ( m_wyy < 1000 ) {
								nd2 = nd1.SelectSingleNode( "range" );
								m_yy = Convert.ToInt32( nd2.InnerText.Substring(0,4) ) + m_wyy - 1;
								nd2 = nd1.SelectSingleNode( "key" );
								m_wkey = nd2.InnerText;
								nd2 = nd1.SelectSingleNode( "name" );
								m_wname = nd2.InnerText;
							} else {
								m_yy = m_wyy;
							}
						}
					} 
					catch( Exception e3 )
					{
					}
				} else if ( inf == DVYYYYNNNNNN ) {
					// Two leading characters are skipped, then four year digits and a six-digit
					// serial: "002004012345" gives 2004 and 12345.
					m_yy = Convert.ToInt32( idoc.Substring(2,4) );
					m_bango = Convert.ToInt32( idoc.Substring(6,6) );
				} else if ( inf == RRRRRRRR ) {
					m_bango = Convert.ToInt32( idoc );
				} else if ( inf == DVRRRRRRRRRR ) {
					m_bango = Convert.ToInt32( idoc );
				} else if ( inf == NNSNNNNNN ) {
					// "nn/nnnnnn": the part before the slash goes to m_usclass and the part after
					// to m_bango. With no slash, nums[1] is out of range and the method returns
					// -1.
					string[] nums = idoc.Split("/".ToCharArray());
					m_usclass = Convert.ToInt32( nums[0] );
					m_bango = Convert.ToInt32( nums[1] );
				} else if ( inf == YYYYSNNNNNN ) {
					string[] nums = idoc.Split("/".ToCharArray());
					m_yy = Convert.ToInt32( nums[0] );
					m_bango = Convert.ToInt32( nums[1] );
				} else if ( inf == KRJNUMBER ) {
					string[] nums = idoc.Split("-".ToCharArray());
					m_usclass = Convert.ToInt32( nums[0] );
					m_bango = Convert.ToInt32( nums[1] );
				} else if ( inf == KRNUMBER ) {
					m_bango = Convert.ToInt32( idoc );
				} else {
				}
			}
			catch( Exception e1 )
			{
				return ( -1 );
			}

			// Returns the output code, possibly changed by the AUTONUMBER logic above, which
			// CnvNumber then formats.
			return ( outf );
		}

		/// <summary>
		/// Formats the fields left by SetNumber. Returns null when a needed field is still -1 or
		/// outf has no branch.
		/// </summary>
		public string GetNumber( int outf )
		{
			int swyy;
			string rdoc = null;

			if ( outf == YYNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					// Keeps only the last two year digits: 2004 and 12345 give "04012345".
					rdoc = (m_yy % 100).ToString("00") + m_bango.ToString("000000");
				}
			} else if ( outf == YYYYHNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					rdoc = m_yy.ToString("0000") + "-" + m_bango.ToString("000000");
				}
			} else if ( outf == IYYNNNNNN ) {
				if ( m_wno == -1 ) {
					// Builds year plus six-digit serial, e.g. "2004012345", for the era search in
					// GetWRekiNumber. That search uses m_ks boundaries when present.
					string hdd = m_yy.ToString("0000") + m_bango.ToString("000000");
					GetWRekiNumber( hdd );
				}
				if ( m_wno != -1 ) {
					rdoc = m_wno.ToString("0") + m_wyy.ToString("00") + m_bango.ToString("000000");
				}
			} else if ( outf == WYYHNNNNNN ) {
				if ( m_wno == -1 ) {
					string hdd = m_yy.ToString("0000") + m_bango.ToString("000000");
					GetWRekiNumber( hdd );
				}
				// Checks m_wyy and m_bango rather than m_wno, so an era year parsed earlier is
				// still printed even when no era record was found.
				if ( ( m_wyy > -1 ) && ( m_bango > -1 ) ) {
					rdoc = m_wsname + m_wyy.ToString("00") + "-" + m_bango.ToString("000000");
				}
			} else if ( outf == DVYYYYNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					rdoc = "00" + m_yy.ToString("0000") + m_bango.ToString("000000");
				}
			} else if ( outf == WOYYNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					swyy = m_yy % 100;
					rdoc = "WO" + swyy.ToString("00") + m_bango.ToString("000000");
				}
			} else if ( outf == WOYYSNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					swyy = m_yy % 100;
					rdoc = "WO" + swyy.ToString("00") + "/" + m_bango.ToString("000000");
				}
			} else if ( outf == WOYYYYNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					rdoc = "WO" + m_yy.ToString("0000") + m_bango.ToString("000000");
				}
			} else if ( outf == WOYYYYSNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					rdoc = "WO" + m_yy.ToString("0000") + "/" + m_bango.ToString("000000");
				}
			} else if ( outf == PRYYNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					swyy = m_yy % 100;
					rdoc = m_pr + swyy.ToString("00") + m_bango.ToString("000000");
				}
			} else if ( outf == PRYYYYNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					rdoc = m_pr + m_yy.ToString("0000") + m_bango.ToString("000000");
				}
			} else if ( outf == DVRRRRRRRRRR ) {
				if ( m_bango > -1 ) {
					// Zero-pads to twelve digits: 1234567 gives "000001234567".
					rdoc = m_bango.ToString("000000000000");
				}
			} else if ( outf == RRRRRRRR ) {
				if ( m_bango > -1 ) {
					rdoc = m_bango.ToString("00000000");
				}
			} else if ( outf == NNSNNNNNN ) {
				if ( m_bango > -1 ) {
					// Two-digit class, "/", six-digit serial: class 7 and 123 give "07/000123".
					rdoc = m_usclass.ToString("00") + "/" + m_bango.ToString("000000");
				}
			} else if ( outf == YYYYNNNNNN ) {
				if ( ( m_yy > -1 ) && ( m_bango > -1 ) ) {
					rdoc = m_yy.ToString("0000") + m_bango.ToString("000000");
				}
			} else if ( outf == KRJNUMBER ) {
				if ( m_bango > -1 ) {
					// Two-digit leading part, "-", seven-digit serial: 10 and 1234 give
					// "10-0001234".
					rdoc = m_usclass.ToString("00") + "-" + m_bango.ToString("0000000");
				}
			} else if ( outf == KRNUMBER ) {
				if ( m_bango > -1 ) {
					rdoc = m_bango.ToString("0000000");
				}
			}

			return ( rdoc );
		}

		/// <summary>
		/// Maps between the han and date children of an ipcs/ipc entry. HAN2DATE looks up by han
		/// and returns date; any other flg goes the other way. Returns "" when nothing matches.
		/// </summary>
		public string GetIpcHan( string dat, int flg )
		{
			string rdat = "";
			XmlNode nd1;

			if ( flg == HAN2DATE ) {
				nd1 = m_topNode.SelectSingleNode( "ipcs/ipc/han[.='" + dat + "']/../date" );
				if ( nd1 != null ) {
					rdat = nd1.InnerText;
				}
			} else {
				nd1 = m_topNode.SelectSingleNode( "ipcs/ipc/date[.='" + dat + "']/../han" );
				if ( nd1 != null ) {
					rdat = nd1.InnerText;
				}
			}

			return ( rdat );
		}
		/// <summary>
		/// Direction codes for GetIpcHan. Field order does not matter in C#, so declaring them
		/// after the method is fine.
		/// </summary>
		public int HAN2DATE = 0;
		public int DATE2HAN = 1;

		/// <summary>
		/// One document-type (ks) entry copied out of the settings file. Missing children keep the
		/// defaults below, and numbers that fail to parse keep theirs too. docnum and co are never
		/// read from XML; FindKsInfo, CleanUp and GetKsInfoByJpDoc fill them.
		/// </summary>
		public class KsInfo
		{
			public string key = "";
			public string sname = "";
			public string name = "";
			public string aname = "";
			public int kstype = -1;
			public int htstype = -1;
			public int doctype = -1;
			public int autype = -1;
			public string tail = "";
			public string docnum = "";
			public string dockey = "";
			/// <summary>
			/// Filled from the makelink element, not from one named linkdoc.
			/// </summary>
			public string linkdoc = "";
			public int adddate = 0;
			public string co = "";
			public int sort = 0;

			public KsInfo( XmlNode fNode )
			{
				XmlNode nd = fNode.SelectSingleNode( "key" );
				if ( nd != null ) {
					key = nd.InnerText;
				}
				nd = fNode.SelectSingleNode( "sname" );
				if ( nd != null ) {
					sname = nd.InnerText;
				}
				nd = fNode.SelectSingleNode( "name" );
				if ( nd != null ) {
					name = nd.InnerText;
				}
				nd = fNode.SelectSingleNode( "aname" );
				if ( nd != null ) {
					aname = nd.InnerText;
				}
				nd = fNode.SelectSingleNode( "kstype" );
				if ( nd != null ) {
					try
					{
						kstype = Convert.ToInt32( nd.InnerText );
					} 
					catch( Exception e3 )
					{
					}
				}
				nd = fNode.SelectSingleNode( "htstype" );
				if ( nd != null ) {
					try
					{
						htstype = Convert.ToInt32( nd.InnerText );
					} 
					catch( Exception e3 )
					{
					}
				}
				nd = fNode.SelectSingleNode( "doctype" );
				if ( nd != null ) {
					try
					{
						doctype = Convert.ToInt32( nd.InnerText );
					} 
					catch( Exception e3 )
					{
					}
				}
				// Read through XmlUtil.GetInnerInt, passing -1 as the default argument; sort below
				// passes 0.
				autype = XmlUtil.GetInnerInt( fNode, "autype", -1 );
				nd = fNode.SelectSingleNode( "tail" );
				if ( nd != null ) {
					tail = nd.InnerText;
				}

				nd = fNode.SelectSingleNode( "dockey" );
				if ( nd != null ) {
					dockey = nd.InnerText;
				}

				nd = fNode.SelectSingleNode( "makelink" );
				if ( nd != null ) {
					linkdoc = nd.InnerText;
				}
				nd = fNode.SelectSingleNode( "adddate" );
				if ( nd != null ) {
					try
					{
						adddate = Convert.ToInt32( nd.InnerText );
					} 
					catch( Exception e3 )
					{
					}
				}
				sort = XmlUtil.GetInnerInt( fNode, "sort", 0 );
			}
		}

		//公報種別情報
		public KsInfo FindKsInfo( string pn )
		{
			// Takes the first kss child, in document order, whose sname begins pn, so an earlier,
			// shorter sname shadows a later, longer one. For doctype 2 the prefix is stripped from
			// docnum; otherwise docnum is the whole pn. Returns null when nothing matches.
			XmlNode nd1 = m_topNode.SelectSingleNode( "kss" );

			for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
				XmlNode fNode = nd1.ChildNodes[i].SelectSingleNode( "sname" );
				if ( pn.IndexOf( fNode.InnerText ) == 0 ) {
					KsInfo rKsInfo = new KsInfo( nd1.ChildNodes[i] );
					if ( rKsInfo.doctype == 2 ) {
						rKsInfo.docnum = pn.Substring( fNode.InnerText.Length );
					} else {
						rKsInfo.docnum = pn;
					}

					return ( rKsInfo );
				}
			}

			return ( null );
		}
		//公報種別名称
		public string GetKsSName( string ks )
		{
			// ks is uppercased to match the stored key. Without a match the fixed fallback "不明"
			// comes back; GetKsName does the same for the full name.
			string sname = "不明";

			XmlNode nd1 = m_topNode.SelectSingleNode( "kss/ks[key='" + ks.ToUpper() + "']/sname" );
			if ( nd1 != null ) {
				return ( nd1.InnerText );
			}

			return ( sname );
		}
		//公報種別名称
		public string GetKsName( string ks )
		{
			string name = "不明";

			XmlNode nd1 = m_topNode.SelectSingleNode( "kss/ks[key='" + ks.ToUpper() + "']/name" );
			if ( nd1 != null ) {
				return ( nd1.InnerText );
			}

			return ( name );
		}
		//公報種別情報
		public KsInfo GetKsInfo( string tag, string dat )
		{
			// tag names the ks child to match and dat its exact text, so GetKsInfo("key", "A")
			// finds the entry whose key is A. Returns null when none matches.
			XmlNode nd1 = m_topNode.SelectSingleNode( "kss/ks/" + tag + "[.='" + dat + "']/.." );
			if ( nd1 != null ) {
				KsInfo rKsInfo = new KsInfo( nd1 );
				return ( rKsInfo );
			}

			return ( null );
		}
		// 条件による公報種別情報一覧
		public ArrayList GetKsInfos( int kstype, int hts )
		{
			// A kstype of -1 disables that filter; otherwise an entry is kept when its kstype is
			// strictly below the argument. With kstype 3, entries of 0, 1 and 2 pass, and so does
			// one with no kstype element, since it defaults to -1. hts -1 accepts any htstype,
			// otherwise it must match exactly.
			ArrayList kis = new ArrayList();


			XmlNode nd1 = m_topNode.SelectSingleNode( "kss" );

			for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
				KsInfo rKsInfo = new KsInfo( nd1.ChildNodes[i] );
				if ( ( kstype == -1 ) || ( rKsInfo.kstype < kstype ) ) {
					if ( ( hts == -1 ) || rKsInfo.htstype == hts ) {
						kis.Add( rKsInfo );
					}
				}
			}

			return ( kis );
		}

		/// <summary>
		/// First replaces the full name of the first era, in wrekis order, that appears in num with
		/// that era's short name. Then it truncates at the first character not in m_docchar. With
		/// the default set, "平16-012345号" is cut before 号.
		/// </summary>
		public string RemoveChar( string num )
		{
			String cnum = num;

			// 年号部分を省略記号にかえる
			int spos = -1;
			XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis" );
			for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
				XmlNode nd2 = nd1.ChildNodes[i].SelectSingleNode( "name" );
				if ( num.IndexOf( nd2.InnerText ) > -1 ) {
					XmlNode nd3 = nd1.ChildNodes[i].SelectSingleNode( "sname" );
					num = num.Replace( nd2.InnerText, nd3.InnerText );
					i = nd1.ChildNodes.Count;
				}
			}

			// Loop exit is forced by setting i to the length, so only the first disallowed
			// position is kept.
			char[] ns = num.ToCharArray();
			for ( int i = 0 ; i < ns.Length ; i++  ) {
				if ( m_docchar.IndexOf( ns[i] ) == -1 ) {
					spos = i;
					i = ns.Length;
				}
			}
			if ( spos > -1 ) {
				cnum = num.Substring( 0, spos );
			}

			return ( cnum );
		}

		public string RemoveWOChar( string num )
		{
			// Same truncation against m_wochar without the era step: "WO2004/012345A" becomes
			// "WO2004/012345".
			String cnum = num;

			int spos = -1;
			char[] ns = num.ToCharArray();
			for ( int i = 0 ; i < ns.Length ; i++  ) {
				if ( m_wochar.IndexOf( ns[i] ) == -1 ) {
					spos = i;
					i = ns.Length;
				}
			}
			if ( spos > -1 ) {
				cnum = num.Substring( 0, spos );
			}

			return ( cnum );
		}

		public bool IsWarekiChar( string cnum )
		{
			// An empty string is false. Otherwise only the first character is compared with each
			// wreki sname.
			if ( cnum != "" ) {
				string strWareki = cnum.Substring( 0, 1 );
				XmlNode ndWareki = m_topNode.SelectSingleNode( "wrekis/wreki/sname[.='" + strWareki + "']" );
				if ( ndWareki != null ) {
					return ( true );
				}
			}

			return ( false );
		}

		public bool IsWarekiChar( string cnum, string tag )
		{
			// True when the text of the tag child of any wreki is a prefix of cnum; GetWarekiInfo
			// below returns that wreki itself.
			if ( cnum != "" ) {
				XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis" );
				for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
					XmlNode nd2 = nd1.ChildNodes[i].SelectSingleNode( tag );
					if ( nd2 != null ) {
						if ( cnum.IndexOf( nd2.InnerText ) == 0 ) {
							return ( true );
						}
					}
				}
			}

			return ( false );
		}

		public XmlNode GetWarekiInfo( string cnum, string tag )
		{
			if ( cnum != "" ) {
				XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis" );
				for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
					XmlNode nd2 = nd1.ChildNodes[i].SelectSingleNode( tag );
					if ( nd2 != null ) {
						if ( cnum.IndexOf( nd2.InnerText ) == 0 ) {
							return ( nd1.ChildNodes[i] );
						}
					}
				}
			}

			return ( null );
		}

		public bool IsHeadNumber( string head )
		{
			// Substring test against the digit run. Callers pass one character, so it amounts to
			// "is a digit".
			if ( "0123456789".IndexOf( head ) > -1 ) {
				return ( true );
			} else {
				return ( false );
			}
		}

		/// <summary>
		/// Scans the header's cases entries of type "in". Each entry whose dat text appears
		/// anywhere in m_docnum replaces the result with the type named by its ks key. The loop
		/// does not stop, so the last matching case wins, and null means none matched.
		/// </summary>
		public KsInfo DataCase( XmlNode pNode )
		{
			KsInfo rKsInfo = null;
			XmlNode nd1 = pNode.SelectSingleNode( "cases" );
			if ( nd1 != null ) {
				for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
					XmlNode nd2 = nd1.ChildNodes[i].SelectSingleNode( "type" );
					if ( nd2.InnerText == "in" ) {
						nd2 = nd1.ChildNodes[i].SelectSingleNode( "dat" );
						if ( nd2 != null ) {
							if ( m_docnum.IndexOf( nd2.InnerText ) > -1 ) {
								nd2 = nd1.ChildNodes[i].SelectSingleNode( "ks" );
								rKsInfo = GetKsInfo( "key", nd2.InnerText );
							}
						}
					}
				}
			}

			return ( rKsInfo );
		}

		/// <summary>
		/// Turns a free-text citation into m_docnum and returns the document type it belongs to.
		/// Returns null when an Omits entry matches early in the text or nothing is recognized.
		/// m_key is cleared first and only set when a header with a key matches.
		/// </summary>
		public KsInfo CleanUp( string num )
		{
			KsInfo rKsInfo = null;
			string cono = "";

			m_key = "";
			m_docnum = num;
			// Only a string that starts with a space is trimmed here; all other spaces go later.
			int ppos = m_docnum.IndexOf( " " );
			if ( ppos == 0 ) {
				char[] chars = " ".ToCharArray();
				m_docnum = m_docnum.TrimStart( chars );
			}
			// Punctuation is dropped and several characters are mapped onto 平, 昭, 第 and 公 so
			// headers and era names only need their usual forms. "H" and "S" are replaced wherever
			// they occur, not just at the front.
			m_docnum = m_docnum.Replace( ",", "" );
			m_docnum = m_docnum.Replace( "、", "" );
			m_docnum = m_docnum.Replace( "「", "" );
			m_docnum = m_docnum.Replace( "(", "" );
			m_docnum = m_docnum.Replace( "・", "" );
			m_docnum = m_docnum.Replace( "閉", "平" );
			m_docnum = m_docnum.Replace( "兵", "平" );
			m_docnum = m_docnum.Replace( "H", "平" );
			m_docnum = m_docnum.Replace( "S", "昭" );
			m_docnum = m_docnum.Replace( "称", "昭" );
			m_docnum = m_docnum.Replace( "弟", "第" );
			m_docnum = m_docnum.Replace( "広", "公" );
			m_docnum = m_docnum.Replace( "登録大", "登録第" );
			m_docnum = m_docnum.Replace( "第第", "第" );
			if ( m_docnum.IndexOf( ":" ) == 0 ) {
				m_docnum = m_docnum.Substring( 1 );
			}

			// For a text starting with 特許文献, everything up to the first ":" is dropped, else up to
			// the first space, else through "とは", each only when that marker lies within the first
			// ten characters.
			if ( m_docnum.IndexOf( "特許文献" ) == 0 ) {
				ppos = m_docnum.IndexOf( ":" );
				if ( ( ppos > 0 ) && ( ppos < 10 ) ) {
					m_docnum = m_docnum.Substring( ppos + 1 );
				} else {
					ppos = m_docnum.IndexOf( ' ' );
					if ( ( ppos > 0 ) && ( ppos < 10 ) ) {
						m_docnum = m_docnum.Substring( ppos + 1 );
					} else {
						ppos = m_docnum.IndexOf( "とは" );
						if ( ( ppos > 0 ) && ( ppos < 10 ) ) {
							m_docnum = m_docnum.Substring( ppos + 2 );
						}
					}
				}
			}

			// From here on the text has no spaces or colons, so every later match sees the
			// compacted string.
			m_docnum = m_docnum.Replace( " ", "" );
			m_docnum = m_docnum.Replace( ":", "" );

			int jp_flg = 0;
			// Country prefixes are stripped; only a bare leading "JP" sets jp_flg for the fallback
			// further down.
			if ( m_docnum.IndexOf( "日本国" ) == 0 ) {
				m_docnum = m_docnum.Substring( 3 );
			} else if ( m_docnum.IndexOf( "日本" ) == 0 ) {
				m_docnum = m_docnum.Substring( 2 );
			} else if ( m_docnum.IndexOf( "JP " ) == 0 ) {
				m_docnum = m_docnum.Substring( 3 );
			} else if ( m_docnum.IndexOf( "JP" ) == 0 ) {
				m_docnum = m_docnum.Substring( 2 );
				jp_flg = 1;
			}
			// Any Omits entry found in the first 15 characters (index 0 to 14) rejects the
			// citation with null.
			XmlNode nd1 = m_topNode.SelectSingleNode( "DocNumberInfo/Omits" );
			for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
				int ipos = m_docnum.IndexOf( nd1.ChildNodes[i].InnerText );
				if ( ( ipos > -1 ) && ( ipos < 15 ) ) {
					return ( null );
				}
			}
			// The first header whose Moji begins the text wins, and its Moji is stripped. A
			// following "平成16年第012345号" becomes "平成16-012345号", and RemoveChar turns it into the
			// era short name plus "16-012345". Then add is prefixed, co and key are copied and the
			// type is resolved.
			nd1 = m_topNode.SelectSingleNode( "DocNumberInfo/Headers" );
			for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
				XmlNode nn = nd1.ChildNodes[i].SelectSingleNode( "Moji" );
				if ( m_docnum.IndexOf( nn.InnerText ) == 0 ) {
					m_docnum = m_docnum.Substring( nn.InnerText.Length );
					if ( m_docnum.IndexOf( "平成" ) == 0 ) {
						m_docnum = m_docnum.Replace( "年第", "-" );
					}
					m_docnum = RemoveChar( m_docnum );
					nn = nd1.ChildNodes[i].SelectSingleNode( "add" );
					if ( nn != null ) {
						m_docnum = nn.InnerText + m_docnum;
					}
					nn = nd1.ChildNodes[i].SelectSingleNode( "co" );
					cono = nn.InnerText;

					nn = nd1.ChildNodes[i].SelectSingleNode( "key" );
					if ( nn != null ) {
						m_key = nn.InnerText;
					}
					nn = nd1.ChildNodes[i].SelectSingleNode( "ks" );
					if ( nn != null ) {
						// For types A, U and T the "/" separators become "-", the form SetNumber
						// and GetJpDocBySys split on.
						if ( ( nn.InnerText == "A" ) ||
							( nn.InnerText == "U" ) ||
							( nn.InnerText == "T" ) ) {
							m_docnum = m_docnum.Replace( "/", "-" );
						}
						// A matching cases entry under the header takes priority over the header's
						// own ks; co is copied onto whichever record is found, and doctype 1 gets
						// the WO character trim.
						rKsInfo = DataCase( nd1.ChildNodes[i] );
						if ( rKsInfo == null ) {
							rKsInfo = GetKsInfo( "key", nn.InnerText );
						}
						if ( rKsInfo != null ) {
							rKsInfo.co = cono;
							if ( rKsInfo.doctype == 1 ) {
								m_docnum = RemoveWOChar( m_docnum );
							}
						}
					}

					return ( rKsInfo );
				}
			}

			// "JP" with no matching header is treated as type A with country JP; the text is then
			// cleaned like an A number.
			if ( jp_flg == 1 ) {
				rKsInfo = GetKsInfo( "key", "A" );
				rKsInfo.co = "JP";
				m_docnum = m_docnum.Replace( "/", "-" );
				m_docnum = RemoveChar( m_docnum );
			} else {
				if ( m_docnum != "" ) {
					// Without a leading header, the first character decides the type: 第 gives B9,
					// an era short name gives A, and a digit gives A only if more than five
					// characters survive RemoveChar. Anything else leaves ksstr empty, and null is
					// returned.
					string chgnd = m_docnum.Substring( 0 , 1 );
					string ksstr = "";
					if ( chgnd == "第" ) {
						ksstr = "B9";
						cono = "JP";
					} else if ( IsWarekiChar( chgnd ) ) {
						ksstr = "A";
						cono = "JP";
					} else if ( IsHeadNumber( chgnd ) ) {
						m_docnum = m_docnum.Replace( ",", "" );
						m_docnum = RemoveChar( m_docnum );
						if ( m_docnum.Length > 5 ) {
							ksstr = "A";
							cono = "JP";
						}
					}
					if ( ksstr != "" ) {
						// Second pass: a header Moji may now appear anywhere in the text, not only
						// at the start, and the first header found settles the type.
						for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
							XmlNode nn = nd1.ChildNodes[i].SelectSingleNode( "Moji" );
							int ipos= m_docnum.IndexOf( nn.InnerText );
							if ( ipos > -1 ) {
								// Era-first text such as "平成16年<Moji>012345" is rebuilt as short
								// name + "16-" + the cleaned digits after Moji. The era year is
								// read from position 2 up to 年, which assumes a two-character era
								// name. If the era has no sname, "平" is used.
								XmlNode wreki = GetWarekiInfo( m_docnum, "name" );
								if ( wreki != null ) {
									// 平成誤り対応
									int wpos = m_docnum.IndexOf( "年" );
									string syy = m_docnum.Substring( 2, wpos - 2 );
									string hdat = m_docnum.Substring( ipos + nn.InnerText.Length );
									hdat = RemoveChar( hdat );

									nn = nd1.ChildNodes[i].SelectSingleNode( "co" );
									cono = nn.InnerText;
									nn = nd1.ChildNodes[i].SelectSingleNode( "key" );
									if ( nn != null ) {
										m_key = nn.InnerText;
									}

									nn = nd1.ChildNodes[i].SelectSingleNode( "ks" );
									if ( nn != null ) {
										rKsInfo = DataCase( nd1.ChildNodes[i] );
										if ( rKsInfo == null ) {
											rKsInfo = GetKsInfo( "key", nn.InnerText );
										}
										m_docnum = XmlUtil.GetInnerText( wreki, "sname", "平" ) + syy + "-" + hdat;
										if ( rKsInfo != null ) {
											rKsInfo.co = cono;
										}
									}
								} else {
									// Without an era name the first character is dropped before
									// cleaning, and the header's add text is prefixed as in the
									// first pass.
									m_docnum = m_docnum.Substring( 1 );
									m_docnum = m_docnum.Replace( ",", "" );
									m_docnum = RemoveChar( m_docnum );

									nn = nd1.ChildNodes[i].SelectSingleNode( "add" );
									if ( nn != null ) {
										m_docnum = nn.InnerText + m_docnum;
									}
									nn = nd1.ChildNodes[i].SelectSingleNode( "co" );
									cono = nn.InnerText;
									nn = nd1.ChildNodes[i].SelectSingleNode( "ks" );
									if ( nn != null ) {
										rKsInfo = DataCase( nd1.ChildNodes[i] );
										if ( rKsInfo == null ) {
											rKsInfo = GetKsInfo( "key", nn.InnerText );
										}
										if ( rKsInfo != null ) {
											rKsInfo.co = cono;
										}
									}
								}

								return ( rKsInfo );
							}
						}

						// No header appears anywhere, so the type chosen from the first character
						// is used directly. GetKsInfo must find that key, because co is assigned
						// at once.
						rKsInfo = GetKsInfo( "key", ksstr );
						rKsInfo.co = cono;
						m_docnum = m_docnum.Replace( ",", "" );
						m_docnum = RemoveChar( m_docnum );
					} else {
					}
				}
			}

			return ( rKsInfo );
		}
		//公報番号情報
		public KsInfo GetKsInfoByJpDoc( string dnum )
		{
			// First JpDocNumberInfo header whose Moji begins dnum. Its ks key gives the record,
			// and the rest of dnum becomes docnum: doctype 1 gets "WO" in front, doctype 2 loses 号
			// and 第. Returns null without a match.
			XmlNode nd1 = m_topNode.SelectSingleNode( "JpDocNumberInfo/Headers" );

			for ( int i = 0 ; i < nd1.ChildNodes.Count ; i++  ) {
				XmlNode fNode = nd1.ChildNodes[i].SelectSingleNode( "Moji" );
				if ( fNode != null ) {
					if ( dnum.IndexOf( fNode.InnerText ) == 0 ) {
						XmlNode ksNode = nd1.ChildNodes[i].SelectSingleNode( "ks" );
						if ( ksNode != null ) {
							KsInfo rKsInfo = GetKsInfo( "key", ksNode.InnerText );
							rKsInfo.docnum = dnum.Substring( fNode.InnerText.Length );
							if ( rKsInfo.doctype == 1 ) {
								rKsInfo.docnum = "WO" + rKsInfo.docnum;
							} else if ( rKsInfo.doctype == 2 ) {
								rKsInfo.docnum = rKsInfo.docnum.Replace( "号", "" ).Replace( "第", "" );
							}

							return ( rKsInfo );
						}
					}
				}
			}

			return ( null );
		}
		//公報番号変換
		public string GetSysDocByJp( string dnum )
		{
			// Returns key + "@" + the number in its stored layout, or dnum unchanged when no
			// header matches. For doctype 0, "2004-012345" is read as YYYYHNNNNNN and written
			// "002004012345". For doctype 1, "WO2004/012345" becomes "WO2004012345". For doctype
			// 2, "1234567" becomes "000001234567". A null from CnvNumber leaves just key + "@".
			string rnum = dnum;

			KsInfo rKsInfo = GetKsInfoByJpDoc( dnum );
			if ( rKsInfo != null ) {
				rnum = rKsInfo.key + "@";
				if ( rKsInfo.doctype == 0 ) {
					rnum = rnum + CnvNumber( rKsInfo.docnum, "", rKsInfo.key, AUTONUMBER, DVYYYYNNNNNN );
				} else if ( rKsInfo.doctype == 1 ) {
					rnum = rnum + CnvNumber( rKsInfo.docnum, "", rKsInfo.key, AUTONUMBER, WOYYYYNNNNNN );
				} else if ( rKsInfo.doctype == 2 ) {
					rnum = rnum + CnvNumber( rKsInfo.docnum, "", rKsInfo.key, RRRRRRRR, DVRRRRRRRRRR );
				}
			}

			return ( rnum );
		}
		//補正対応情報
		public string GetKsRange( XmlNode cNode, string ks, ref string rrange )
		{
			// Returns the wreki start year plus "000001", comparable with year + six-digit
			// strings. rrange receives the text of the child named by the lowercased type key, or
			// "" when that child is absent. Without a range both come back as "" and rrange is
			// left as passed.
			string retrange = "";
			XmlNode nd1 = cNode.SelectSingleNode( "range" );
			if ( nd1 != null ) {
				retrange = nd1.InnerText.Substring( 0, 4 ) + "000001";

				nd1 = cNode.SelectSingleNode( ks.ToLower() );
				if ( nd1 == null ) {
					rrange = "";
				} else {
					rrange = nd1.InnerText;
				}
			}

			return ( retrange );
		}

		public string GetWNen( XmlNode fNode, int nyy )
		{
			// Short name followed by the unpadded era year: 2004 with a start year of 1989 gives
			// the short name plus "16".
			string wname = "";
			XmlNode nd1 = fNode.SelectSingleNode( "sname" );
			XmlNode nd2 = fNode.SelectSingleNode( "range" );
			if ( ( nd1 != null ) && ( nd2 != null ) ) {
				int wreki1nen = Convert.ToInt32( nd2.InnerText.Substring(0,4) );
				wname = nd1.InnerText + ( nyy - wreki1nen + 1 ).ToString();
			}

			return ( wname );
		}
		public string GetJpDocBySys( string ks, string dnum, int flg )
		{
			// Writes a stored number in display form, prefixed with the type's sname when flg is 0
			// or its aname when flg is 1. Years from 2000 stay western; earlier ones become an era
			// year. The type key must exist in kss.
			string retnum = dnum;

			KsInfo rKsInfo = GetKsInfo( "key", ks );
			if ( flg == 0 ) {
				if ( rKsInfo.doctype == 0 ) {
					int iyy = -1;
					int ibango = -1;
					// Accepted inputs: "YY-N" or "YYYY-N" (two-digit years below 60 become 20xx),
					// ten characters "YYYYNNNNNN", or twelve characters with two leading
					// characters before the year. Any other shape leaves both values at -1 and
					// returns dnum unchanged.
					string[] nums = dnum.Split("-".ToCharArray());
					if ( nums.Length > 1 ) {
						iyy = Convert.ToInt32( nums[0] );
						if ( iyy < 100 ) {
							if ( iyy < 60 ) {
								iyy += 2000;
							} else {
								iyy += 1900;
							}
						}
						ibango = Convert.ToInt32( nums[1] );
					} else if ( dnum.Length == 10 ) {
						string strdata = dnum.Substring( 0, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 4 );
						ibango = Convert.ToInt32( strdata );
					} else if ( dnum.Length == 12 ) {
						string strdata = dnum.Substring( 2, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 6 );
						ibango = Convert.ToInt32( strdata );
					}

					if ( ( iyy > -1 ) && ( ibango > -1 ) ) {
						if ( iyy >= 2000 ) {
							retnum = rKsInfo.sname + iyy.ToString() + "-" + ibango.ToString("000000");
						} else {
							string syyyy = iyy.ToString("0000") + ibango.ToString("000000");
							XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis" );
							// Scans eras from the last to the first and takes the first whose
							// start key is not above the number. When the era has its own boundary
							// for this type and the number is below it, the previous era is used.
							// With a boundary of "1989000500", "1989000100" takes the previous
							// era, so a start year of 1926 gives era year 64.
							for ( int i = nd1.ChildNodes.Count - 1 ; i > -1 ; i-- ) {
								string soldrange = "";
								string strrange = GetKsRange( nd1.ChildNodes[i], ks.ToString(), ref soldrange );
								
								if ( syyyy.CompareTo( strrange ) >= 0 ) {
									if ( soldrange != "" ) {
										if ( syyyy.CompareTo( soldrange ) >= 0 ) {
											retnum = rKsInfo.sname + GetWNen( nd1.ChildNodes[i], iyy ) + "-" + ibango.ToString("000000");
										} else {
											retnum = rKsInfo.sname + GetWNen( nd1.ChildNodes[i - 1], iyy ) + "-" + ibango.ToString("000000");
										}
									} else {
										retnum = rKsInfo.sname + GetWNen( nd1.ChildNodes[i], iyy ) + "-" + ibango.ToString("000000");
									}
									i = -1;
								}
							}
						}
					}
				} else if ( rKsInfo.doctype == 1 ) {
				} else if ( rKsInfo.doctype == 2 ) {
					// doctype 2 keeps only the number after the last "-", padded to eight digits:
					// "2004-1234567" gives sname + "01234567".
					string[] nums = dnum.Split("-".ToCharArray());
					int ibango = Convert.ToInt32( nums[nums.Length - 1] );
					retnum = rKsInfo.sname + ibango.ToString("00000000");
				}
			} else if ( flg == 1 ) {
				if ( rKsInfo.doctype == 0 ) {
					int iyy = -1;
					int ibango = -1;
					string[] nums = dnum.Split("-".ToCharArray());
					if ( nums.Length > 1 ) {
						iyy = Convert.ToInt32( nums[0] );
						if ( iyy < 100 ) {
							if ( iyy < 60 ) {
								iyy += 2000;
							} else {
								iyy += 1900;
							}
						}
						ibango = Convert.ToInt32( nums[1] );
					} else if ( dnum.Length == 10 ) {
						string strdata = dnum.Substring( 0, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 4 );
						ibango = Convert.ToInt32( strdata );
					} else if ( dnum.Length == 12 ) {
						string strdata = dnum.Substring( 2, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 6 );
						ibango = Convert.ToInt32( strdata );
					}

					if ( ( iyy > -1 ) && ( ibango > -1 ) ) {
						if ( iyy >= 2000 ) {
							retnum = rKsInfo.aname + iyy.ToString() + "-" + ibango.ToString("000000");
						} else {
							string syyyy = iyy.ToString("0000") + ibango.ToString("000000");
							XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis" );
							// The flg 1 branches pick the era by start year only and ignore the
							// per-type boundary that the flg 0 branch checks.
							for ( int i = nd1.ChildNodes.Count - 1 ; i > -1 ; i-- ) {
								string soldrange = "";
								string strrange = GetKsRange( nd1.ChildNodes[i], ks.ToString(), ref soldrange );

								if ( syyyy.CompareTo( strrange ) >= 0 ) {
									retnum = rKsInfo.aname + GetWNen( nd1.ChildNodes[i], iyy ) + "-" + ibango.ToString("000000");
									i = -1;
								}
							}
						}
					}
				} else if ( rKsInfo.doctype == 1 ) {
					int iyy = -1;
					int ibango = -1;
					string[] nums = dnum.Split("-".ToCharArray());
					if ( nums.Length > 1 ) {
						iyy = Convert.ToInt32( nums[0] );
						if ( iyy < 100 ) {
							if ( iyy < 60 ) {
								iyy += 2000;
							} else {
								iyy += 1900;
							}
						}
						ibango = Convert.ToInt32( nums[1] );
					} else if ( dnum.Length == 10 ) {
						string strdata = dnum.Substring( 0, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 4 );
						ibango = Convert.ToInt32( strdata );
					} else if ( dnum.Length == 12 ) {
						string strdata = dnum.Substring( 2, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 6 );
						ibango = Convert.ToInt32( strdata );
					}

					if ( ( iyy > -1 ) && ( ibango > -1 ) ) {
						if ( iyy >= 2000 ) {
							retnum = rKsInfo.aname + iyy.ToString() + "-" + ibango.ToString("000000");
						} else {
							string syyyy = iyy.ToString("0000") + ibango.ToString("000000");
							XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis" );
							for ( int i = nd1.ChildNodes.Count - 1 ; i > -1 ; i-- ) {
								string soldrange = "";
								string strrange = GetKsRange( nd1.ChildNodes[i], ks.ToString(), ref soldrange );

								if ( syyyy.CompareTo( strrange ) >= 0 ) {
									retnum = rKsInfo.aname + GetWNen( nd1.ChildNodes[i], iyy ) + "-" + ibango.ToString("000000");
									i = -1;
								}
							}
						}
					}
				} else if ( rKsInfo.doctype == 2 ) {
					int iyy = -1;
					int ibango = -1;
					string[] nums = dnum.Split("-".ToCharArray());
					if ( nums.Length > 1 ) {
						iyy = Convert.ToInt32( nums[0] );
						if ( iyy < 100 ) {
							if ( iyy < 60 ) {
								iyy += 2000;
							} else {
								iyy += 1900;
							}
						}
						ibango = Convert.ToInt32( nums[1] );
					} else if ( dnum.Length == 10 ) {
						string strdata = dnum.Substring( 0, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 4 );
						ibango = Convert.ToInt32( strdata );
					} else if ( dnum.Length == 12 ) {
						string strdata = dnum.Substring( 2, 4 );
						iyy = Convert.ToInt32( strdata );
						strdata = dnum.Substring( 6 );
						ibango = Convert.ToInt32( strdata );
					}

					if ( ( iyy > -1 ) && ( ibango > -1 ) ) {
						if ( iyy >= 2000 ) {
							retnum = rKsInfo.aname + iyy.ToString() + "-" + ibango.ToString("000000");
						} else {
							string syyyy = iyy.ToString("0000") + ibango.ToString("000000");
							XmlNode nd1 = m_topNode.SelectSingleNode( "wrekis" );
							for ( int i = nd1.ChildNodes.Count - 1 ; i > -1 ; i-- ) {
								string soldrange = "";
								string strrange = GetKsRange( nd1.ChildNodes[i], ks.ToString(), ref soldrange );

								if ( syyyy.CompareTo( strrange ) >= 0 ) {
									retnum = rKsInfo.aname + GetWNen( nd1.ChildNodes[i], iyy ) + "-" + ibango.ToString("000000");
									i = -1;
								}
							}
						}
					}
				}
			}

			return ( retnum );
		}
		//入力情報変換
		public string InputConvertKeyData( int type, string dat )
		{
			// type 2 takes dates, 10 year-number pairs, 11 WO numbers and 13 plain numbers. Any
			// other type, or input that fails to parse, returns dat exactly as passed in, before
			// the case and separator changes. The -1 checks compare with the default passed to
			// StringUtil.ConvertToInt32.
			string rdat = dat;
			StringUtil su = new StringUtil();

			if ( type == 2 ) {
				// Every "/", "," and "-" becomes ".", so "04/11/1" and "04-11-1" are split the
				// same way.
				dat = dat.Replace( '/', '.' );
				dat = dat.Replace( ',', '.' );
				dat = dat.Replace( '-', '.' );
				dat = dat.ToUpper();

				if ( dat.IndexOf( '.' ) > -1 ) {
					string[] nums = dat.Split( '.' );
					if ( nums.Length == 3 ) {
						if ( ( nums[0] != "" ) && ( nums[1] != "" ) && ( nums[2] != "" ) ) {
							int iyy = StringUtil.ConvertToInt32( nums[0], -1 );
							int imm = -1;
							int idd = -1;
							if ( iyy != -1 ) {
								if ( iyy != -1 ) {
									// Two-digit years above 60 become 19xx and the rest 20xx, so
									// 60 itself gives 2060, unlike the SetNumber pivot. "04.11.1"
									// gives "20041101" and "99.1.2" gives "19990102".
									if ( iyy < 100 ) {
										if ( iyy > 60 ) {
											iyy += 1900;
										} else {
											iyy += 2000;
										}
									}
									imm = StringUtil.ConvertToInt32( nums[1], -1 );
									if ( imm != -1 ) {
										idd = StringUtil.ConvertToInt32( nums[2], -1 );
										if ( idd != -1 ) {
											rdat = iyy.ToString("0000") + imm.ToString("00") + idd.ToString("00");							
										}
									}
								}
							} else {
								// A non-numeric year is read as an era key plus era year.
								// "k16.11.1" becomes "k161101" and then goes through CnvDate from
								// KYYMMDD to YYYYMMDD.
								string wkey = nums[0].Substring( 0, 1 );
								if ( IsSreki( wkey ) ) {
					               iyy = StringUtil.ConvertToInt32( nums[0].Substring( 1 ), -1 );
									if ( iyy != -1 ) {
										imm = StringUtil.ConvertToInt32( nums[1], -1 );
										if ( imm != -1 ) {
											idd = StringUtil.ConvertToInt32( nums[2], -1 );
											if ( idd != -1 ) {
												dat = wkey + iyy.ToString("00") + imm.ToString("00") + idd.ToString("00");							
												rdat = CnvDate( dat, KYYMMDD, YYYYMMDD );
											}
										}
									}
								}
							}
						}
					}
				}
			} else if ( type == 10 ) {
				dat = dat.ToUpper();
				// Year-number input: "04-123" gives "2004000123". An era-key year is rebuilt as
				// key + two-digit year + "-" + six digits and converted through CnvNumber to
				// YYYYNNNNNN.
				if ( dat.IndexOf( '-' ) > -1 ) {
					string[] nums = dat.Split( '-' );
					if ( nums.Length == 2 ) {
						if ( ( nums[0] != "" ) && ( nums[1] != "" ) ) {
							int iyy = StringUtil.ConvertToInt32( nums[0], -1 );
							int ibango = -1;
							if ( iyy != -1 ) {
								if ( iyy != -1 ) {
									if ( iyy < 100 ) {
										if ( iyy > 60 ) {
											iyy += 1900;
										} else {
											iyy += 2000;
										}
									}
									ibango = StringUtil.ConvertToInt32( nums[1], -1 );
									if ( ibango != -1 ) {
										rdat = iyy.ToString("0000") + ibango.ToString("000000");							
									}
								}
							} else {
								string wkey = nums[0].Substring( 0, 1 );
								if ( IsSreki( wkey ) ) {
									iyy = StringUtil.ConvertToInt32( nums[0].Substring( 1 ), -1 );
									if ( iyy != -1 ) {
										ibango = StringUtil.ConvertToInt32( nums[1], -1 );
										if ( ibango != -1 ) {
											dat = wkey + iyy.ToString("00") + "-" + ibango.ToString("000000");							
											rdat = CnvNumber( dat, "", "", KYYHNNNNNN, YYYYNNNNNN );
										}
									}
								}
							}
						}
					}
				}
			} else if ( type == 11 ) {
				dat = dat.ToUpper();
				// An optional "WO" is dropped and the rest must be year "/" number: "WO04/123"
				// gives "WO2004000123", using the same pivot of 60.
				if ( dat.StartsWith( "WO" ) ) {
					dat = dat.Substring( 2 );
				}
				string[] nums = dat.Split( '/' );
				if ( nums.Length == 2 ) {
					int iyy = StringUtil.ConvertToInt32( nums[0], -1 );
					int ibango = -1;
					if ( iyy != -1 ) {
						ibango = StringUtil.ConvertToInt32( nums[1], -1 );
						if ( ibango != -1 ) {
							if ( iyy < 100 ) {
								if ( iyy > 60 ) {
									iyy += 1900;
								} else {
									iyy += 2000;
								}
							}
							rdat = "WO" + iyy.ToString("0000") + ibango.ToString("000000");							
						}
					}
				}
			} else if ( type == 13 ) {
				// A whole-number input is zero-padded to ten digits: "12345" gives "0000012345".
				int ibango = StringUtil.ConvertToInt32( dat, -1 );
				if ( ibango != -1 ) {
					rdat = ibango.ToString("0000000000");
				}
			}

			return ( rdat );
		}
	}
}
