/*
 * Converts Shift_JIS text (code page 932) into integer character codes one character at a time,
 * and maps such codes back to text. ToPCode reads incode from pos and turns each one- or two-byte
 * character into a linear code, recording its class in type. It remembers the last code of each
 * pairing class, so two adjacent characters of one class also yield a combined code in kmakecode,
 * and then it applies the filters selected through SetPropaty. Callers build the object from bytes
 * or a string, optionally call SetPropaty, then call ToPCode repeatedly until pos becomes -1,
 * reading type, dakuten and kmakecode after each call. FromPCode inverts the linear mapping for
 * codes below 8200, while GetKCode, GetSCode and the hash methods reduce codes to small indices or
 * bucket numbers.
 */
using System.Text;

namespace cyviVo {
    /// <summary>
    /// Each instance holds decoding state for one input stream; besides the return value of
    /// ToPCode, its public fields carry the results of the latest call.
    /// </summary>
    public class PpCode {
		/// <summary>
		/// Raw Shift_JIS bytes being decoded; ToPCode reads them starting at pos and never writes
		/// to them.
		/// </summary>
		public byte[] incode;
		/// <summary>
		/// Index of the next byte to decode, or -1 when no input remains. ToPCode advances it by
		/// one or two bytes, plus one more when a half-width mark follows, and sets it to -1 when
		/// it lands exactly on the end.
		/// </summary>
		public int pos;
		/// <summary>
		/// Shift_JIS encoding used by the string constructor and FromPCode. On .NET Core and later,
		/// GetEncoding(932) throws unless CodePagesEncodingProvider was registered first.
		/// </summary>
		public System.Text.Encoding enc = System.Text.Encoding.GetEncoding(932);
		/// <summary>
		/// Class of the last character from ToPCode: -3 inside angle brackets, -2 line feed, -1
		/// other control byte or filtered character, 0 single-byte printable, 1 other two-byte
		/// character or two-byte letter/digit, 2 byte 0xA0-0xDF, 3 two-byte code 471-557, 4
		/// two-byte code 378-460 or a BAIKAKU-converted type 2. The bracket test reads the previous
		/// value, so this field also carries state across calls.
		/// </summary>
		public int type = -1;
		/// <summary>
		/// Last code in the 471-557 window, or a BAIKAKU result; it is paired with the next such
		/// code in kmakecode, and -1 means there is no predecessor.
		/// </summary>
		public int mpcode = -1;
		/// <summary>
		/// Last code in the 378-460 window, paired unfolded with the next one; -1 means none.
		/// </summary>
		public int mpcode1 = -1;
		/// <summary>
		/// Last letter or digit code, single- or two-byte, paired with the next one after folding;
		/// -1 means none.
		/// </summary>
		public int mpcode2 = -1;
		/// <summary>
		/// Set to 1 or 2 when a half-width character is followed by byte 0xDE or 0xDF respectively,
		/// otherwise 0; ToPCode resets it on every call.
		/// </summary>
		public int dakuten;
		/// <summary>
		/// Combined code of the previous and current character when both fall into the same pairing
		/// class, otherwise -1. Values are 8200-13454 for the 471-557 class, 13600-19586 for the
		/// 378-460 class and 19775-22505 for letters and digits, all at or above 8200, where
		/// FromPCode stops converting.
		/// </summary>
		public int kmakecode = -1;
		/// <summary>
		/// Nesting depth of '&lt;' ... '&gt;' spans. The first '&lt;' at depth 0 switches type to
		/// -3, and the '&gt;' that brings the depth back to 0 sets type to -1.
		/// </summary>
		int kknum;
		/// <summary>
		/// Bit set of the filter flags below, tested at the end of ToPCode. It is 0 by default, so
		/// no filter applies until SetPropaty is called.
		/// </summary>
		public int m_npropaty;
		/// <summary>
		/// Distinct single-bit values for m_npropaty; combine them with bitwise OR, e.g. YOUON |
		/// BAIKAKU gives 10. They are instance fields, not constants.
		/// </summary>
		public int NAKAGURO = 1;
		public int YOUON = 2;
		public int CYOUON = 4;
		public int BAIKAKU = 8;
		public int OOMOJI = 16;


		/// <summary>
		/// With no input, pos starts at -1, so a loop that runs until pos is -1 ends at once;
		/// incode stays null.
		/// </summary>
		public PpCode() {
			pos = -1;
		}
		public PpCode(byte[] rb) {
			incode = rb;
			// An empty array starts out finished at -1; any other array starts at byte 0.
			pos = (rb != null && rb.Length == 0) ? -1 : 0;
		}
		public PpCode(string msg) {
			// enc is already set here because field initializers run before the constructor body.
			// An empty string yields an empty array and pos -1.
			incode = enc.GetBytes(msg);
			pos = (incode.Length == 0) ? -1 : 0;
		}



		/// <summary>
		/// Maps a linear code to an index from 0 to 72. The hex cases 0x1d8-0x22d are 472-557 in
		/// decimal, the window ToPCode labels type 3. Neighbouring codes often share an index
		/// (0x1d8 and 0x1d9 both give 0), and 0x227, 0x228, 0x22c and 0x22d reuse indices already
		/// given to lower codes.
		/// </summary>
		public int GetKCode(int code) {
			int kc = 0;

			switch (code) {
			case 0x1d8: kc = 0; break;
			case 0x1d9: kc = 0; break;
			case 0x1da: kc = 1; break;
			case 0x1db: kc = 1; break;
			case 0x1dc: kc = 2; break;
			case 0x1dd: kc = 2; break;
			case 0x1de: kc = 3; break;
			case 0x1df: kc = 3; break;
			case 0x1e0: kc = 4; break;
			case 0x1e1: kc = 4; break;
			case 0x1e2: kc = 5; break;
			case 0x1e3: kc = 6; break;
			case 0x1e4: kc = 7; break;
			case 0x1e5: kc = 8; break;
			case 0x1e6: kc = 9; break;
			case 0x1e7: kc = 10; break;
			case 0x1e8: kc = 11; break;
			case 0x1e9: kc = 12; break;
			case 0x1ea: kc = 13; break;
			case 0x1eb: kc = 14; break;
			case 0x1ec: kc = 15; break;
			case 0x1ed: kc = 16; break;
			case 0x1ee: kc = 17; break;
			case 0x1ef: kc = 18; break;
			case 0x1f0: kc = 19; break;
			case 0x1f1: kc = 20; break;
			case 0x1f2: kc = 21; break;
			case 0x1f3: kc = 22; break;
			case 0x1f4: kc = 23; break;
			case 0x1f5: kc = 24; break;
			case 0x1f6: kc = 25; break;
			case 0x1f7: kc = 26; break;
			case 0x1f8: kc = 27; break;
			case 0x1f9: kc = 28; break;
			case 0x1fa: kc = 29; break;
			case 0x1fb: kc = 29; break;
			case 0x1fc: kc = 30; break;
			case 0x1fd: kc = 31; break;
			case 0x1fe: kc = 32; break;
			case 0x1ff: kc = 33; break;
			case 0x200: kc = 34; break;
			case 0x201: kc = 35; break;
			case 0x202: kc = 36; break;
			case 0x203: kc = 37; break;
			case 0x204: kc = 38; break;
			case 0x205: kc = 39; break;
			case 0x206: kc = 40; break;
			case 0x207: kc = 41; break;
			case 0x208: kc = 42; break;
			case 0x209: kc = 43; break;
			case 0x20a: kc = 44; break;
			case 0x20b: kc = 45; break;
			case 0x20c: kc = 46; break;
			case 0x20d: kc = 47; break;
			case 0x20e: kc = 48; break;
			case 0x20f: kc = 49; break;
			case 0x210: kc = 50; break;
			case 0x211: kc = 51; break;
			case 0x212: kc = 52; break;
			case 0x213: kc = 53; break;
			case 0x214: kc = 54; break;
			case 0x215: kc = 55; break;
			case 0x216: kc = 56; break;
			case 0x217: kc = 57; break;
			case 0x218: kc = 58; break;
			case 0x219: kc = 59; break;
			case 0x21a: kc = 60; break;
			case 0x21b: kc = 60; break;
			case 0x21c: kc = 61; break;
			case 0x21d: kc = 61; break;
			case 0x21e: kc = 62; break;
			case 0x21f: kc = 62; break;
			case 0x220: kc = 63; break;
			case 0x221: kc = 64; break;
			case 0x222: kc = 65; break;
			case 0x223: kc = 66; break;
			case 0x224: kc = 67; break;
			case 0x225: kc = 68; break;
			case 0x226: kc = 68; break;
			case 0x227: kc = 1; break;
			case 0x228: kc = 3; break;
			case 0x229: kc = 69; break;
			case 0x22a: kc = 70; break;
			case 0x22b: kc = 71; break;
			case 0x22c: kc = 5; break;
			case 0x22d: kc = 11; break;
			// Code 13 is the only case outside that window and gets the top index 72; the OOMOJI
			// filter in ToPCode turns four codes into 13.
			case 0x0d: kc = 72; break;
			}
			// Any code not listed returns 0, the same value as 0x1d8, so the result alone does not
			// tell an unknown code from that one.
			return kc;
		}


		/// <summary>
		/// Looks up an index from 0 to 69 for specific codes between 1046 and 3987; the table
		/// itself ignores type. The parameter type hides the field of the same name, so the
		/// fallback tests the argument, not the state left by ToPCode.
		/// </summary>
		public int GetSCode(int code, int type) {
			int sc = 0;

			switch (code) {
					case 1046: sc = 69; break;
					case 1054: sc = 41; break;
					case 1064: sc = 69; break;
					case 1067: sc = 63; break;
					case 1071: sc = 58; break;
					case 1075: sc = 53; break;
					case 1077: sc = 49; break;
					case 1080: sc = 60; break;
					case 1086: sc = 65; break;
					case 1088: sc = 64; break;
					case 1092: sc = 63; break;
					case 1093: sc = 60; break;
					case 1094: sc = 65; break;
					case 1105: sc = 60; break;
					case 1109: sc = 27; break;
					case 1118: sc = 61; break;
					case 1121: sc = 69; break;
					case 1123: sc = 62; break;
					case 1133: sc = 64; break;
					case 1158: sc = 64; break;
					case 1165: sc = 65; break;
					case 1180: sc = 55; break;
					case 1190: sc = 63; break;
					case 1195: sc = 63; break;
					case 1199: sc = 66; break;
					case 1200: sc = 65; break;
					case 1206: sc = 62; break;
					case 1211: sc = 69; break;
					case 1213: sc = 62; break;
					case 1217: sc = 65; break;
					case 1218: sc = 65; break;
					case 1221: sc = 53; break;
					case 1222: sc = 61; break;
					case 1224: sc = 65; break;
					case 1237: sc = 69; break;
					case 1238: sc = 62; break;
					case 1246: sc = 59; break;
					case 1248: sc = 62; break;
					case 1249: sc = 38; break;
					case 1250: sc = 18; break;
					case 1254: sc = 65; break;
					case 1256: sc = 51; break;
					case 1257: sc = 55; break;
					case 1265: sc = 57; break;
					case 1266: sc = 68; break;
					case 1269: sc = 66; break;
					case 1278: sc = 63; break;
					case 1282: sc = 61; break;
					case 1286: sc = 61; break;
					case 1293: sc = 60; break;
					case 1301: sc = 61; break;
					case 1302: sc = 69; break;
					case 1303: sc = 56; break;
					case 1304: sc = 23; break;
					case 1315: sc = 66; break;
					case 1318: sc = 68; break;
					case 1321: sc = 65; break;
					case 1326: sc = 54; break;
					case 1327: sc = 67; break;
					case 1331: sc = 52; break;
					case 1333: sc = 68; break;
					case 1336: sc = 67; break;
					case 1339: sc = 67; break;
					case 1341: sc = 58; break;
					case 1353: sc = 56; break;
					case 1355: sc = 64; break;
					case 1357: sc = 64; break;
					case 1361: sc = 63; break;
					case 1364: sc = 62; break;
					case 1366: sc = 62; break;
					case 1369: sc = 64; break;
					case 1371: sc = 64; break;
					case 1373: sc = 68; break;
					case 1376: sc = 68; break;
					case 1383: sc = 63; break;
					case 1387: sc = 64; break;
					case 1389: sc = 65; break;
					case 1393: sc = 67; break;
					case 1399: sc = 67; break;
					case 1414: sc = 65; break;
					case 1421: sc = 63; break;
					case 1425: sc = 66; break;
					case 1431: sc = 62; break;
					case 1434: sc = 58; break;
					case 1445: sc = 63; break;
					case 1450: sc = 60; break;
					case 1451: sc = 63; break;
					case 1452: sc = 69; break;
					case 1458: sc = 67; break;
					case 1460: sc = 66; break;
					case 1463: sc = 34; break;
					case 1465: sc = 60; break;
					case 1471: sc = 60; break;
					case 1488: sc = 52; break;
					case 1489: sc = 41; break;
					case 1493: sc = 68; break;
					case 1501: sc = 62; break;
					case 1504: sc = 50; break;
					case 1507: sc = 50; break;
					case 1515: sc = 65; break;
					case 1516: sc = 3; break;
					case 1518: sc = 62; break;
					case 1530: sc = 63; break;
					case 1552: sc = 63; break;
					case 1556: sc = 65; break;
					case 1561: sc = 54; break;
					case 1562: sc = 60; break;
					case 1568: sc = 53; break;
					case 1572: sc = 66; break;
					case 1578: sc = 59; break;
					case 1581: sc = 64; break;
					case 1586: sc = 67; break;
					case 1589: sc = 64; break;
					case 1590: sc = 66; break;
					case 1598: sc = 58; break;
					case 1603: sc = 60; break;
					case 1610: sc = 69; break;
					case 1612: sc = 62; break;
					case 1617: sc = 69; break;
					case 1629: sc = 69; break;
					case 1630: sc = 68; break;
					case 1637: sc = 61; break;
					case 1638: sc = 69; break;
					case 1639: sc = 63; break;
					case 1640: sc = 58; break;
					case 1646: sc = 64; break;
					case 1658: sc = 67; break;
					case 1662: sc = 63; break;
					case 1663: sc = 57; break;
					case 1665: sc = 66; break;
					case 1669: sc = 67; break;
					case 1675: sc = 60; break;
					case 1678: sc = 61; break;
					case 1682: sc = 60; break;
					case 1702: sc = 67; break;
					case 1709: sc = 67; break;
					case 1715: sc = 58; break;
					case 1716: sc = 65; break;
					case 1722: sc = 56; break;
					case 1724: sc = 19; break;
					case 1725: sc = 61; break;
					case 1738: sc = 61; break;
					case 1739: sc = 64; break;
					case 1740: sc = 67; break;
					case 1746: sc = 61; break;
					case 1749: sc = 69; break;
					case 1759: sc = 66; break;
					case 1762: sc = 65; break;
					case 1763: sc = 60; break;
					case 1765: sc = 66; break;
					case 1766: sc = 53; break;
					case 1770: sc = 65; break;
					case 1786: sc = 54; break;
					case 1791: sc = 68; break;
					case 1796: sc = 66; break;
					case 1804: sc = 65; break;
					case 1806: sc = 65; break;
					case 1807: sc = 61; break;
					case 1811: sc = 61; break;
					case 1812: sc = 62; break;
					case 1814: sc = 61; break;
					case 1819: sc = 63; break;
					case 1821: sc = 63; break;
					case 1823: sc = 67; break;
					case 1824: sc = 58; break;
					case 1831: sc = 69; break;
					case 1848: sc = 65; break;
					case 1854: sc = 53; break;
					case 1855: sc = 52; break;
					case 1862: sc = 69; break;
					case 1863: sc = 67; break;
					case 1867: sc = 63; break;
					case 1872: sc = 42; break;
					case 1873: sc = 65; break;
					case 1875: sc = 59; break;
					case 1877: sc = 62; break;
					case 1878: sc = 59; break;
					case 1879: sc = 46; break;
					case 1884: sc = 60; break;
					case 1885: sc = 60; break;
					case 1888: sc = 60; break;
					case 1892: sc = 67; break;
					case 1898: sc = 62; break;
					case 1904: sc = 62; break;
					case 1908: sc = 36; break;
					case 1913: sc = 63; break;
					case 1916: sc = 64; break;
					case 1917: sc = 68; break;
					case 1924: sc = 60; break;
					case 1931: sc = 46; break;
					case 1940: sc = 65; break;
					case 1942: sc = 64; break;
					case 1943: sc = 57; break;
					case 1944: sc = 67; break;
					case 1945: sc = 54; break;
					case 1949: sc = 29; break;
					case 1950: sc = 7; break;
					case 1958: sc = 69; break;
					case 1973: sc = 60; break;
					case 1985: sc = 69; break;
					case 1987: sc = 62; break;
					case 1997: sc = 64; break;
					case 1998: sc = 62; break;
					case 1999: sc = 65; break;
					case 2004: sc = 68; break;
					case 2007: sc = 67; break;
					case 2011: sc = 63; break;
					case 2012: sc = 61; break;
					case 2019: sc = 68; break;
					case 2030: sc = 61; break;
					case 2033: sc = 61; break;
					case 2034: sc = 63; break;
					case 2035: sc = 57; break;
					case 2036: sc = 61; break;
					case 2037: sc = 42; break;
					case 2051: sc = 40; break;
					case 2052: sc = 69; break;
					case 2067: sc = 65; break;
					case 2070: sc = 69; break;
					case 2071: sc = 68; break;
					case 2083: sc = 68; break;
					case 2085: sc = 64; break;
					case 2089: sc = 63; break;
					case 2093: sc = 64; break;
					case 2094: sc = 61; break;
					case 2099: sc = 51; break;
					case 2103: sc = 65; break;
					case 2104: sc = 66; break;
					case 2107: sc = 60; break;
					case 2114: sc = 64; break;
					case 2117: sc = 44; break;
					case 2123: sc = 63; break;
					case 2124: sc = 60; break;
					case 2127: sc = 45; break;
					case 2130: sc = 56; break;
					case 2136: sc = 69; break;
					case 2137: sc = 61; break;
					case 2140: sc = 60; break;
					case 2141: sc = 68; break;
					case 2142: sc = 63; break;
					case 2145: sc = 63; break;
					case 2152: sc = 66; break;
					case 2153: sc = 67; break;
					case 2157: sc = 62; break;
					case 2160: sc = 53; break;
					case 2161: sc = 48; break;
					case 2162: sc = 59; break;
					case 2164: sc = 69; break;
					case 2168: sc = 60; break;
					case 2169: sc = 17; break;
					case 2172: sc = 60; break;
					case 2177: sc = 58; break;
					case 2178: sc = 66; break;
					case 2181: sc = 56; break;
					case 2189: sc = 61; break;
					case 2191: sc = 69; break;
					case 2194: sc = 61; break;
					case 2195: sc = 30; break;
					case 2205: sc = 63; break;
					case 2206: sc = 60; break;
					case 2209: sc = 63; break;
					case 2211: sc = 67; break;
					case 2213: sc = 63; break;
					case 2215: sc = 60; break;
					case 2216: sc = 66; break;
					case 2232: sc = 63; break;
					case 2233: sc = 53; break;
					case 2235: sc = 48; break;
					case 2240: sc = 61; break;
					case 2246: sc = 59; break;
					case 2250: sc = 60; break;
					case 2254: sc = 60; break;
					case 2255: sc = 57; break;
					case 2259: sc = 68; break;
					case 2265: sc = 63; break;
					case 2279: sc = 64; break;
					case 2283: sc = 64; break;
					case 2284: sc = 67; break;
					case 2285: sc = 54; break;
					case 2291: sc = 65; break;
					case 2292: sc = 54; break;
					case 2299: sc = 62; break;
					case 2303: sc = 9; break;
					case 2304: sc = 63; break;
					case 2305: sc = 62; break;
					case 2319: sc = 64; break;
					case 2320: sc = 68; break;
					case 2322: sc = 67; break;
					case 2326: sc = 64; break;
					case 2327: sc = 55; break;
					case 2328: sc = 67; break;
					case 2329: sc = 60; break;
					case 2336: sc = 63; break;
					case 2340: sc = 66; break;
					case 2347: sc = 62; break;
					case 2363: sc = 61; break;
					case 2364: sc = 61; break;
					case 2365: sc = 69; break;
					case 2367: sc = 69; break;
					case 2375: sc = 64; break;
					case 2377: sc = 66; break;
					case 2378: sc = 62; break;
					case 2384: sc = 65; break;
					case 2387: sc = 64; break;
					case 2389: sc = 62; break;
					case 2404: sc = 67; break;
					case 2409: sc = 63; break;
					case 2410: sc = 65; break;
					case 2416: sc = 66; break;
					case 2418: sc = 4; break;
					case 2421: sc = 67; break;
					case 2425: sc = 52; break;
					case 2428: sc = 61; break;
					case 2429: sc = 61; break;
					case 2431: sc = 64; break;
					case 2433: sc = 66; break;
					case 2434: sc = 32; break;
					case 2437: sc = 65; break;
					case 2445: sc = 69; break;
					case 2450: sc = 62; break;
					case 2451: sc = 62; break;
					case 2452: sc = 67; break;
					case 2456: sc = 66; break;
					case 2457: sc = 35; break;
					case 2463: sc = 63; break;
					case 2465: sc = 63; break;
					case 2466: sc = 65; break;
					case 2470: sc = 68; break;
					case 2474: sc = 64; break;
					case 2479: sc = 68; break;
					case 2485: sc = 63; break;
					case 2488: sc = 66; break;
					case 2490: sc = 69; break;
					case 2504: sc = 68; break;
					case 2505: sc = 1; break;
					case 2508: sc = 69; break;
					case 2509: sc = 67; break;
					case 2512: sc = 51; break;
					case 2527: sc = 50; break;
					case 2539: sc = 66; break;
					case 2540: sc = 68; break;
					case 2546: sc = 50; break;
					case 2547: sc = 67; break;
					case 2550: sc = 26; break;
					case 2551: sc = 2; break;
					case 2553: sc = 62; break;
					case 2558: sc = 59; break;
					case 2561: sc = 51; break;
					case 2563: sc = 65; break;
					case 2566: sc = 55; break;
					case 2570: sc = 55; break;
					case 2574: sc = 68; break;
					case 2584: sc = 66; break;
					case 2585: sc = 66; break;
					case 2586: sc = 60; break;
					case 2595: sc = 59; break;
					case 2597: sc = 40; break;
					case 2599: sc = 64; break;
					case 2600: sc = 31; break;
					case 2602: sc = 67; break;
					case 2603: sc = 53; break;
					case 2605: sc = 64; break;
					case 2609: sc = 61; break;
					case 2623: sc = 66; break;
					case 2628: sc = 68; break;
					case 2631: sc = 51; break;
					case 2632: sc = 66; break;
					case 2641: sc = 62; break;
					case 2647: sc = 24; break;
					case 2651: sc = 61; break;
					case 2657: sc = 69; break;
					case 2670: sc = 51; break;
					case 2671: sc = 61; break;
					case 2687: sc = 52; break;
					case 2693: sc = 63; break;
					case 2695: sc = 61; break;
					case 2700: sc = 66; break;
					case 2702: sc = 66; break;
					case 2705: sc = 61; break;
					case 2716: sc = 25; break;
					case 2717: sc = 64; break;
					case 2718: sc = 53; break;
					case 2723: sc = 56; break;
					case 2724: sc = 62; break;
					case 2729: sc = 56; break;
					case 2731: sc = 43; break;
					case 2733: sc = 66; break;
					case 2736: sc = 66; break;
					case 2737: sc = 61; break;
					case 2738: sc = 69; break;
					case 2739: sc = 60; break;
					case 2741: sc = 61; break;
					case 2743: sc = 67; break;
					case 2744: sc = 55; break;
					case 2749: sc = 64; break;
					case 2752: sc = 67; break;
					case 2755: sc = 60; break;
					case 2756: sc = 61; break;
					case 2764: sc = 66; break;
					case 2771: sc = 8; break;
					case 2773: sc = 44; break;
					case 2774: sc = 64; break;
					case 2776: sc = 64; break;
					case 2779: sc = 55; break;
					case 2781: sc = 67; break;
					case 2787: sc = 69; break;
					case 2794: sc = 67; break;
					case 2795: sc = 64; break;
					case 2796: sc = 56; break;
					case 2797: sc = 39; break;
					case 2799: sc = 59; break;
					case 2807: sc = 63; break;
					case 2822: sc = 63; break;
					case 2825: sc = 65; break;
					case 2836: sc = 60; break;
					case 2839: sc = 68; break;
					case 2845: sc = 63; break;
					case 2846: sc = 65; break;
					case 2847: sc = 50; break;
					case 2857: sc = 65; break;
					case 2858: sc = 57; break;
					case 2861: sc = 50; break;
					case 2864: sc = 59; break;
					case 2865: sc = 62; break;
					case 2866: sc = 64; break;
					case 2870: sc = 68; break;
					case 2873: sc = 6; break;
					case 2874: sc = 68; break;
					case 2876: sc = 66; break;
					case 2882: sc = 68; break;
					case 2885: sc = 67; break;
					case 2888: sc = 52; break;
					case 2889: sc = 51; break;
					case 2893: sc = 69; break;
					case 2895: sc = 69; break;
					case 2896: sc = 65; break;
					case 2901: sc = 69; break;
					case 2918: sc = 64; break;
					case 2920: sc = 61; break;
					case 2933: sc = 60; break;
					case 2935: sc = 65; break;
					case 2938: sc = 60; break;
					case 2943: sc = 60; break;
					case 2957: sc = 50; break;
					case 2975: sc = 69; break;
					case 2980: sc = 60; break;
					case 2981: sc = 65; break;
					case 2987: sc = 16; break;
					case 2989: sc = 65; break;
					case 2994: sc = 64; break;
					case 2996: sc = 63; break;
					case 3001: sc = 61; break;
					case 3002: sc = 68; break;
					case 3017: sc = 50; break;
					case 3019: sc = 61; break;
					case 3027: sc = 66; break;
					case 3029: sc = 67; break;
					case 3030: sc = 68; break;
					case 3033: sc = 64; break;
					case 3037: sc = 51; break;
					case 3039: sc = 56; break;
					case 3040: sc = 62; break;
					case 3043: sc = 68; break;
					case 3044: sc = 14; break;
					case 3046: sc = 67; break;
					case 3048: sc = 63; break;
					case 3055: sc = 66; break;
					case 3058: sc = 69; break;
					case 3064: sc = 37; break;
					case 3081: sc = 66; break;
					case 3089: sc = 68; break;
					case 3091: sc = 68; break;
					case 3093: sc = 60; break;
					case 3096: sc = 52; break;
					case 3097: sc = 69; break;
					case 3098: sc = 62; break;
					case 3110: sc = 64; break;
					case 3117: sc = 13; break;
					case 3118: sc = 52; break;
					case 3120: sc = 54; break;
					case 3126: sc = 69; break;
					case 3133: sc = 57; break;
					case 3136: sc = 51; break;
					case 3141: sc = 69; break;
					case 3142: sc = 64; break;
					case 3145: sc = 67; break;
					case 3146: sc = 61; break;
					case 3167: sc = 33; break;
					case 3182: sc = 66; break;
					case 3184: sc = 63; break;
					case 3190: sc = 69; break;
					case 3193: sc = 66; break;
					case 3194: sc = 68; break;
					case 3195: sc = 43; break;
					case 3196: sc = 67; break;
					case 3199: sc = 69; break;
					case 3202: sc = 65; break;
					case 3209: sc = 54; break;
					case 3210: sc = 69; break;
					case 3214: sc = 61; break;
					case 3215: sc = 66; break;
					case 3222: sc = 64; break;
					case 3223: sc = 62; break;
					case 3224: sc = 55; break;
					case 3231: sc = 69; break;
					case 3235: sc = 60; break;
					case 3238: sc = 68; break;
					case 3246: sc = 60; break;
					case 3251: sc = 68; break;
					case 3254: sc = 54; break;
					case 3255: sc = 68; break;
					case 3257: sc = 61; break;
					case 3272: sc = 68; break;
					case 3277: sc = 67; break;
					case 3281: sc = 65; break;
					case 3291: sc = 69; break;
					case 3304: sc = 11; break;
					case 3309: sc = 67; break;
					case 3317: sc = 68; break;
					case 3318: sc = 62; break;
					case 3319: sc = 60; break;
					case 3320: sc = 58; break;
					case 3323: sc = 62; break;
					case 3325: sc = 49; break;
					case 3328: sc = 67; break;
					case 3333: sc = 64; break;
					case 3336: sc = 62; break;
					case 3343: sc = 63; break;
					case 3344: sc = 68; break;
					case 3350: sc = 67; break;
					case 3359: sc = 60; break;
					case 3362: sc = 69; break;
					case 3368: sc = 62; break;
					case 3372: sc = 64; break;
					case 3376: sc = 61; break;
					case 3378: sc = 64; break;
					case 3395: sc = 61; break;
					case 3407: sc = 65; break;
					case 3412: sc = 50; break;
					case 3425: sc = 61; break;
					case 3435: sc = 61; break;
					case 3436: sc = 51; break;
					case 3438: sc = 68; break;
					case 3442: sc = 63; break;
					case 3451: sc = 63; break;
					case 3456: sc = 64; break;
					case 3467: sc = 0; break;
					case 3468: sc = 66; break;
					case 3470: sc = 66; break;
					case 3475: sc = 65; break;
					case 3476: sc = 62; break;
					case 3480: sc = 60; break;
					case 3481: sc = 65; break;
					case 3487: sc = 47; break;
					case 3489: sc = 20; break;
					case 3491: sc = 65; break;
					case 3497: sc = 63; break;
					case 3501: sc = 64; break;
					case 3508: sc = 60; break;
					case 3511: sc = 66; break;
					case 3513: sc = 62; break;
					case 3515: sc = 69; break;
					case 3518: sc = 62; break;
					case 3521: sc = 62; break;
					case 3525: sc = 65; break;
					case 3526: sc = 52; break;
					case 3527: sc = 63; break;
					case 3530: sc = 67; break;
					case 3531: sc = 66; break;
					case 3536: sc = 61; break;
					case 3538: sc = 60; break;
					case 3545: sc = 60; break;
					case 3558: sc = 68; break;
					case 3560: sc = 60; break;
					case 3569: sc = 62; break;
					case 3570: sc = 15; break;
					case 3572: sc = 54; break;
					case 3573: sc = 66; break;
					case 3578: sc = 69; break;
					case 3587: sc = 69; break;
					case 3601: sc = 66; break;
					case 3603: sc = 67; break;
					case 3607: sc = 68; break;
					case 3612: sc = 61; break;
					case 3631: sc = 21; break;
					case 3635: sc = 66; break;
					case 3642: sc = 68; break;
					case 3643: sc = 68; break;
					case 3647: sc = 58; break;
					case 3655: sc = 61; break;
					case 3657: sc = 64; break;
					case 3665: sc = 67; break;
					case 3669: sc = 67; break;
					case 3674: sc = 63; break;
					case 3686: sc = 62; break;
					case 3695: sc = 67; break;
					case 3696: sc = 67; break;
					case 3697: sc = 10; break;
					case 3709: sc = 12; break;
					case 3712: sc = 69; break;
					case 3725: sc = 57; break;
					case 3730: sc = 68; break;
					case 3733: sc = 63; break;
					case 3743: sc = 64; break;
					case 3745: sc = 68; break;
					case 3748: sc = 62; break;
					case 3749: sc = 66; break;
					case 3758: sc = 62; break;
					case 3764: sc = 65; break;
					case 3772: sc = 50; break;
					case 3778: sc = 68; break;
					case 3781: sc = 65; break;
					case 3782: sc = 69; break;
					case 3786: sc = 65; break;
					case 3788: sc = 64; break;
					case 3790: sc = 64; break;
					case 3797: sc = 57; break;
					case 3800: sc = 69; break;
					case 3804: sc = 60; break;
					case 3806: sc = 57; break;
					case 3808: sc = 5; break;
					case 3814: sc = 55; break;
					case 3821: sc = 67; break;
					case 3829: sc = 69; break;
					case 3831: sc = 56; break;
					case 3837: sc = 68; break;
					case 3847: sc = 61; break;
					case 3852: sc = 52; break;
					case 3855: sc = 68; break;
					case 3858: sc = 60; break;
					case 3861: sc = 61; break;
					case 3862: sc = 62; break;
					case 3865: sc = 63; break;
					case 3867: sc = 53; break;
					case 3870: sc = 66; break;
					case 3871: sc = 67; break;
					case 3872: sc = 62; break;
					case 3880: sc = 65; break;
					case 3883: sc = 60; break;
					case 3886: sc = 55; break;
					case 3894: sc = 62; break;
					case 3897: sc = 47; break;
					case 3899: sc = 61; break;
					case 3900: sc = 28; break;
					case 3909: sc = 65; break;
					case 3910: sc = 68; break;
					case 3917: sc = 62; break;
					case 3918: sc = 66; break;
					case 3920: sc = 22; break;
					case 3921: sc = 62; break;
					case 3936: sc = 62; break;
					case 3949: sc = 60; break;
					case 3954: sc = 67; break;
					case 3956: sc = 45; break;
					case 3957: sc = 66; break;
					case 3978: sc = 60; break;
					case 3979: sc = 66; break;
					case 3981: sc = 65; break;
					case 3982: sc = 68; break;
					case 3987: sc = 64; break;
					// Unlisted codes get 70 when the argument type is 1 and 71 for any other
					// value, so both fallbacks sit above every table result.
					default:
						if (type == 1) {
							sc = 70;
						} else {
							sc = 71;
						}
						break;
			}

			return sc;
		}

		/// <summary>
		/// Replaces the whole flag set rather than adding to it, so pass an OR of all wanted flag
		/// fields. The new flags apply from the next ToPCode call.
		/// </summary>
		public void SetPropaty(int setflg) {
			m_npropaty = setflg;
		}

		/// <summary>
		/// Tests for the letter and digit codes that take part in mpcode2 pairing. For single bytes
		/// the code is byte - 32, so 16-25 are ASCII '0'-'9', 33-58 'A'-'Z' and 65-90 'a'-'z'.
		/// </summary>
		public bool IsEisuu(int scode) {
			if ((scode >= 16) && (scode <= 25)) return true;
			if ((scode >= 33) && (scode <= 58)) return true;
			// Two-byte ranges: lead 0x82 with trail 0x4F gives 188 + 15 + 96 = 299, running to
			// 308. The ranges 316-341 and 348-373 follow the same way from trails 0x60 and 0x81.
			// The checks are not in ascending order, but the ranges do not overlap, so the order
			// has no effect.
			if ((scode >= 299) && (scode <= 308)) return true;
			if ((scode >= 65) && (scode <= 90)) return true;
			if ((scode >= 316) && (scode <= 341)) return true;
			if ((scode >= 348) && (scode <= 373)) return true;
			return false;
		}

		/// <summary>
		/// Folds a code onto a canonical value before pairing. flg 0 folds the type-3 window and
		/// flg 2 folds letter and digit codes. Any other flg, including the 1 that ToPCode passes
		/// for type-4 pairs, returns scode unchanged.
		/// </summary>
		public int GetSameCode(int scode, int flg) {
			int rsc = scode;

			// Maps every code below 558 into 472-543. Anything below 474 becomes 472, and pairs
			// such as 474/475 collapse to 473. Runs such as 482-505 shift down by 5, and 551, 552,
			// 556 and 557 jump to values that lower codes also produce. Example: 482 gives 477 and
			// 474 gives 473. Codes of 558 and above pass through.
			if (flg == 0) {
				if (scode < 474) rsc = 472;
				else if (scode < 476) rsc = 473;
				else if (scode < 478) rsc = 474;
				else if (scode < 480) rsc = 475;
				else if (scode < 482) rsc = 476;
				else if (scode < 506) rsc = scode - 5;
				else if (scode < 508) rsc = 501;
				else if (scode < 538) rsc = scode - 6;
				else if (scode < 540) rsc = 532;
				else if (scode < 542) rsc = 533;
				else if (scode < 544) rsc = 534;
				else if (scode < 549) rsc = scode - 9;
				else if (scode < 551) rsc = 540;
				else if (scode < 552) rsc = 473;
				else if (scode < 553) rsc = 475;
				else if (scode < 556) rsc = scode - 12;
				else if (scode < 557) rsc = 477;
				else if (scode < 558) rsc = 483;
			} else if (flg == 1) {
			} else if (flg == 2) {
				// Moves the two-byte digits 299-308 onto 16-25. It also moves the single-byte
				// codes 65-90 and the two-byte ranges 316-341 and 348-373 onto 33-58, so 'a', 'A'
				// and their two-byte forms all give one value. Other codes, including 16-25 and
				// 33-58 themselves, are unchanged.
				if ((scode >= 299) && (scode <= 308)) rsc -= 283;
				else if ((scode >= 65) && (scode <= 90)) rsc -= 32;
				else if ((scode >= 316) && (scode <= 341)) rsc -= 283;
				else if ((scode >= 348) && (scode <= 373)) rsc -= 315;
			}
			return rsc;
		}

		/// <summary>
		/// Shifts single-byte digit and letter codes (16-25, 33-58, 65-90) up by 283 into the
		/// two-byte ranges IsEisuu accepts, e.g. 33 becomes 316 and 65 becomes 348; any other code
		/// is returned as is.
		/// </summary>
		public int CnvBaikaku(int pcode) {
			int rpcode = pcode;
			if ((pcode > 15) && (pcode < 26)) {
				rpcode = pcode + 283;
			}	else if ((pcode > 32) && (pcode < 59)) {
				rpcode = pcode + 283;
			} else if ((pcode > 64) && (pcode < 91)) {
				rpcode = pcode + 283;
			}
			return rpcode;
		}

		/// <summary>
		/// Maps half-width codes 946-1001 (bytes 0xA6-0xDD after the +780 offset) to listed codes,
		/// nearly all inside the 472-557 window; codes outside the table keep their value.
		/// </summary>
		public int CnvBaikaku(int pcode, int dakuten) {
			int rpcode = pcode;

			switch (pcode) {
					case 946: rpcode = 553; break;
					case 947: rpcode = 472; break;
					case 948: rpcode = 474; break;
					case 949: rpcode = 476; break;
					case 950: rpcode = 478; break;
					case 951: rpcode = 480; break;
					case 957: rpcode = 473; break;
					case 958: rpcode = 475; break;
					case 959: rpcode = 477; break;
					case 960: rpcode = 479; break;
					case 961: rpcode = 481; break;
					case 952: rpcode = 538; break;
					case 953: rpcode = 540; break;
					case 954: rpcode = 542; break;
					case 955: rpcode = 506; break;
					case 956: rpcode = 123; break;
					case 962: rpcode = 482; break;
					case 963: rpcode = 484; break;
					case 964: rpcode = 486; break;
					case 965: rpcode = 488; break;
					case 966: rpcode = 490; break;
					case 967: rpcode = 492; break;
					case 968: rpcode = 494; break;
					case 969: rpcode = 496; break;
					case 970: rpcode = 498; break;
					case 971: rpcode = 500; break;
					case 972: rpcode = 502; break;
					case 973: rpcode = 504; break;
					case 974: rpcode = 507; break;
					case 975: rpcode = 509; break;
					case 976: rpcode = 511; break;
					case 977: rpcode = 513; break;
					case 978: rpcode = 514; break;
					case 979: rpcode = 515; break;
					case 980: rpcode = 516; break;
					case 981: rpcode = 517; break;
					case 982: rpcode = 518; break;
					case 983: rpcode = 521; break;
					case 984: rpcode = 524; break;
					case 985: rpcode = 527; break;
					case 986: rpcode = 530; break;
					case 987: rpcode = 533; break;
					case 988: rpcode = 534; break;
					case 989: rpcode = 535; break;
					case 990: rpcode = 536; break;
					case 991: rpcode = 537; break;
					case 992: rpcode = 539; break;
					case 993: rpcode = 541; break;
					case 994: rpcode = 543; break;
					case 995: rpcode = 544; break;
					case 996: rpcode = 545; break;
					case 997: rpcode = 546; break;
					case 998: rpcode = 547; break;
					case 999: rpcode = 548; break;
					case 1000: rpcode = 550; break;
					case 1001: rpcode = 554; break;
			}
			// A mark adds 1 or 2 to the mapped code, e.g. 947 gives 472, or 474 with dakuten 2.
			// Codes outside the table receive the same offset, and any other dakuten value adds
			// nothing.
			if (dakuten == 1) rpcode += 1;
			else if (dakuten == 2) rpcode += 2;
			return rpcode;
		}

		/// <summary>
		/// Decodes the character at pos, advances pos and returns its linear code: -2 for a line
		/// feed, -1 for other control bytes and filtered characters. pos must be a valid index, so
		/// the caller has to stop once pos is -1. The call also updates type, dakuten, kmakecode
		/// and the pairing fields, which carry state into the next call.
		/// </summary>
		public int ToPCode() {
			// Snapshot of the pairing fields. Filters that drop a character restore them from
			// here, so a dropped character does not break a pair formed across it.
			int svmpcode = mpcode;
			int svmpcode1 = mpcode1;
			int svmpcode2 = mpcode2;

			int epcode = -1;
			// Per-call results start clean; dakuten and kmakecode change only when this character
			// sets them.
			dakuten = 0;
			kmakecode = -1;

			// Control bytes yield -1, or -2 for byte 10, and leave the pairing fields as they
			// were, so a pair can span a control byte. Inside brackets type stays -3.
			if (incode[pos] < 0x20) {
				if (incode[pos] == 10) {
					epcode = -2;
					if (type != -3) type = -2;
				} else if (type != -3) {
					type = -1;
				}
				pos++;
			} else if (incode[pos] < 0x80) {
				// ASCII range: code = byte - 32, so a space is 0 and 'A' is 33.
				epcode = incode[pos] - 32;
				// Brackets nest, and only the outermost '<' enters type -3. The bracket bytes
				// themselves return their codes 28 and 30 and never touch the pairing fields.
				if (incode[pos] == 60) {
				if (kknum == 0) type = -3;
				kknum++;
				} else if (incode[pos] == 62) {
					kknum--;
					if (kknum == 0) type = -1;
				} else if (type != -3) {
					// Letters and digits pair with the previous letter or digit. Example: 'A' (33)
					// then 'B' (34) gives (33 - 1) * 64 + (34 - 1) + 18800 = 20881. Because 'a'
					// folds to 33, "ab" and "AB" give the same key.
					if (IsEisuu(epcode)==true) {
						type = 0;
						if (mpcode2 != -1) {
							kmakecode = (GetSameCode(mpcode2, 2) - 1) * 64 + (GetSameCode(epcode, 2) - 1) + 18800;
						}
						mpcode2 = epcode;
					} else {
						type = 0;
						mpcode = -1;
						mpcode1 = -1;
						mpcode2 = -1;
					}
				}
				pos++;
			} else if (incode[pos] < 0x85) {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0x81) * 188 + incode[pos + 1] - 0x40 + 96;
				} else {
					epcode = (incode[pos] - 0x81) * 188 + incode[pos + 1] - 0x40 - 1 + 96;
				}
				if (type != -3) {
					if (IsEisuu(epcode)==true) {
						type = 1;
						if (mpcode2 != -1) {
							kmakecode = (GetSameCode(mpcode2, 2) - 1) * 64 + (GetSameCode(epcode, 2) - 1) + 18800;
						}
						mpcode2 = epcode;
					} else if ((epcode > 470) && (epcode < 558)) {
						type = 3;
						if (mpcode != -1) {
							kmakecode = (GetSameCode(mpcode, 0) - 472) * 73 + (GetSameCode(epcode, 0) - 472) + 8200;
						}
						mpcode = epcode;
					} else if ((epcode > 377) && (epcode < 461)) {
						type = 4;
						if (mpcode1 != -1) {
							kmakecode = (GetSameCode(mpcode1, 1) - 378) * 72 + (GetSameCode(epcode, 1) - 378) + 13600;
						}
						mpcode1 = epcode;
					} else {
						type = 1;
						mpcode = -1;
						mpcode1 = -1;
						mpcode2 = -1;
					}
				}
				pos += 2;
			} else if (incode[pos] < 0x88) {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40 + 96;
				} else {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40 - 1 + 96;
				}
				if (type != -3) {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if (incode[pos] < 0x98) {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40;
				} else {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40 - 1;
				}
				if (type != -3) {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if (incode[pos] < 0x99) {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40;
				} else if (incode[pos + 1] < 0x9f) {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40 - 1;
				} else {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40 - 1 - 32;
				}
				if (type != -3) {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if (incode[pos] < 0xa0) {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40 - 32;
				} else {
					epcode = (incode[pos] - 0x83) * 188 + incode[pos + 1] - 0x40 - 1 - 32;
				}
				if (type != -3) {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if (incode[pos] < 0xE0) {
				epcode = incode[pos] + 780;
				if (type != -3) {
					type = 2;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}

				// A following 0xDE or 0xDF is consumed here and reported in dakuten rather than
				// returned as a character of its own. The bounds check keeps the last byte of the
				// input from reading past the end.
				if (pos + 1 < incode.Length) {
					if (incode[pos + 1] == 0xde) {
						dakuten = 1;
						pos++;
					} else if (incode[pos + 1] == 0xdf) {
						dakuten = 2;
						pos++;
					}
				}

				pos++;
			} else if (incode[pos] < 0xEB) {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0xc3) * 188 + incode[pos + 1] - 0x40 - 32;
				} else {
					epcode = (incode[pos] - 0xc3) * 188 + incode[pos + 1] - 0x40 - 1 - 32;
				}
				if (type != -3) {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else if (incode[pos] < 0xEF) {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0xc5) * 188 + incode[pos + 1] - 0x40 - 120;
				} else {
					epcode = (incode[pos] - 0xc5) * 188 + incode[pos + 1] - 0x40 - 1 - 120;
				}
				if (type != -3) {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			} else {
				if (incode[pos + 1] < 0x7f) {
					epcode = (incode[pos] - 0xd0) * 188 + incode[pos + 1] - 0x40 - 120;
				} else {
					epcode = (incode[pos] - 0xd0) * 188 + incode[pos + 1] - 0x40 - 1 - 120;
				}
				if (type != -3) {
					type = 1;
					mpcode = -1;
					mpcode1 = -1;
					mpcode2 = -1;
				}
				pos += 2;
			}
			// Reaching the exact end marks the input finished with -1, the value callers loop on.
			if (pos == incode.Length) pos = -1;


			// Codes 0 (byte 0x20) and 96 (0x81 0x40) are dropped outside brackets: the result
			// becomes -1, type -1, and the pairing fields return to their snapshot. The characters
			// on either side of a space therefore still pair. Inside brackets these codes are
			// returned as they are.
			if ((epcode == 0) || (epcode == 96)) {
				if (type != -3) {
					type = -1;
					mpcode = svmpcode;
					mpcode1 = svmpcode1;
					mpcode2 = svmpcode2;
					epcode = -1;
				}
			}
			// Before the other filters, codes 940, 945 and 101 get type -1 but keep their code;
			// code 101 is dropped entirely further down.
			if ((m_npropaty & (int)NAKAGURO) == NAKAGURO) {
				if ((epcode == 940) || (epcode == 945) || (epcode == 101)) {
					type = -1;
				}
			}
			// OOMOJI moves codes 65-90 and 348-373 down 32, onto 33-58 and 316-341. It also turns
			// 123, 124, 125 and 156 into 13 with type 0. It runs after kmakecode is computed, so
			// pair codes are unaffected. It runs before CYOUON, so with both flags set these four
			// codes end up dropped.
			if ((m_npropaty & (int)OOMOJI) == OOMOJI) {
				if ((epcode > 64) && (epcode < 91)) {
					epcode -= 32;
				} else if ((epcode > 347) && (epcode < 374)) {
					epcode -= 32;
				} else if ((epcode == 123) || (epcode == 124) || (epcode == 125) || (epcode == 156)) {
					epcode = 13;
					type = 0;
				}
			}
			// BAIKAKU converts type 2 codes with CnvBaikaku, including the dakuten, and reports
			// them as type 4; for type 0 it shifts only letters and digits, by 283. The result is
			// also stored in mpcode, so a following two-byte code in the 471-557 window pairs with
			// it.
			if ((m_npropaty & (int)BAIKAKU) == BAIKAKU) {
				if (type == 2) {
					epcode = mpcode = CnvBaikaku(epcode, dakuten);
					type = 4;
				} else if (type == 0) {
					epcode = mpcode = CnvBaikaku(epcode);
				}
			}

			// YOUON raises the listed codes to a neighbouring code, e.g. 472 becomes 473, while
			// 556 and 557 go to 482 and 488. mpcode takes the same value, so later pairing uses
			// the raised code.
			if ((m_npropaty & (int)YOUON) == YOUON) {
				switch (epcode) {
					case 472: mpcode = epcode = 473; break;
					case 474: mpcode = epcode = 475; break;
					case 476: mpcode = epcode = 477; break;
					case 478: mpcode = epcode = 479; break;
					case 480: mpcode = epcode = 481; break;
					case 506: mpcode = epcode = 507; break;
					case 538: mpcode = epcode = 539; break;
					case 540: mpcode = epcode = 541; break;
					case 542: mpcode = epcode = 543; break;
					case 549: mpcode = epcode = 550; break;
					case 556: mpcode = epcode = 482; break;
					case 557: mpcode = epcode = 488; break;
				}
			}

			// CYOUON drops codes 13, 123, 124, 125 and 156 the same way as spaces, giving -1, type
			// -1 and restored pairing fields. This check applies inside brackets as well.
			if ((m_npropaty & (int)CYOUON) == CYOUON) {
				if ((epcode == 13) || (epcode == 123) || (epcode == 124) || (epcode == 125) || (epcode == 156) ) {
					type = -1;
					mpcode = svmpcode;
					mpcode1 = svmpcode1;
					mpcode2 = svmpcode2;
					epcode = -1;
				}
			}
			// NAKAGURO drops code 101 the same way. Codes 940 and 945 were only retyped earlier
			// and are still returned.
			if ((m_npropaty & (int)NAKAGURO) == NAKAGURO) {
				if (epcode == 101) {
					type = -1;
					mpcode = svmpcode;
					mpcode1 = svmpcode1;
					mpcode2 = svmpcode2;
					epcode = -1;
				}
			}
			return epcode;
		}

		/// <summary>
		/// Turns one linear code back into its Shift_JIS character by rebuilding the lead and trail
		/// bytes for its range, mirroring ToPCode. Codes of 8200 and above, where pair codes live,
		/// give an empty string. Dakuten marks are not restored.
		/// </summary>
		public string FromPCode(int pcode) {
			string rs = "";
			byte[] byte_out = null;
			// Codes below 96 are single bytes, byte = code + 32, so 33 gives 'A'.
			if (pcode < 96) {
				byte_out = new byte[1];
				byte_out[0] = (byte)(pcode + 32);
			} else if (pcode < 848) {
				byte_out = new byte[2];
				int c1 = (pcode - 96) / 188;
				int c2 = (pcode - 96) % 188;
				byte_out[0] = (byte)(0x81 + c1);
				if (c2 < 63) {
					byte_out[1] = (byte)(0x40 + c2);
				} else {
					byte_out[1] = (byte)(0x40 + 1 + c2);
				}
			} else if (pcode < 940) {
				byte_out = new byte[2];
				int c1 = (pcode - 96) / 188;
				int c2 = (pcode - 96) % 188;
				byte_out[0] = (byte)(0x83 + c1);
				if (c2 < 63) {
					byte_out[1] = (byte)(0x40 + c2);
				} else {
					byte_out[1] = (byte)(0x40 + 1 + c2);
				}
			} else if (pcode < 1004) {
				byte_out = new byte[1];
				byte_out[0] = (byte)(pcode - 780);
			} else if (pcode < 4010) {
				byte_out = new byte[2];
				int c1 = (pcode) / 188;
				int c2 = (pcode) % 188;
				byte_out[0] = (byte)(0x83 + c1);
				if (c2 < 63) {
					byte_out[1] = (byte)(0x40 + c2);
				} else {
					byte_out[1] = (byte)(0x40 + 1 + c2);
				}
			} else if (pcode < 5420) {
				byte_out = new byte[2];
				int c1 = (pcode + 32) / 188;
				int c2 = (pcode + 32) % 188;
				byte_out[0] = (byte)(0x83 + c1);
				if (c2 < 63) {
					byte_out[1] = (byte)(0x40 + c2);
				} else {
					byte_out[1] = (byte)(0x40 + 1 + c2);
				}
			} else if (pcode < 7400) {
				byte_out = new byte[2];
				int c1 = (pcode + 32) / 188;
				int c2 = (pcode + 32) % 188;
				byte_out[0] = (byte)(0xc3 + c1);
				if (c2 < 63) {
					byte_out[1] = (byte)(0x40 + c2);
				} else {
					byte_out[1] = (byte)(0x40 + 1 + c2);
				}
			} else if (pcode < 7762) {
				byte_out = new byte[2];
				int c1 = (pcode + 120) / 188;
				int c2 = (pcode + 120) % 188;
				byte_out[0] = (byte)(0xc5 + c1);
				if (c2 < 63) {
					byte_out[1] = (byte)(0x40 + c2);
				} else {
					byte_out[1] = (byte)(0x40 + 1 + c2);
				}
			} else if (pcode < 8200) {
				byte_out = new byte[2];
				int c1 = (pcode + 120) / 188;
				int c2 = (pcode + 120) % 188;
				byte_out[0] = (byte)(0xd0 + c1);
				if (c2 < 63) {
					byte_out[1] = (byte)(0x40 + c2);
				} else {
					byte_out[1] = (byte)(0x40 + 1 + c2);
				}
			}
			// When no range matched (8200 and above), byte_out stays null and the empty string is
			// returned.
			if (byte_out != null) {
				rs = enc.GetString(byte_out);
			}
			return rs;
		}

		/// <summary>
		/// Combines the first hcnt codes, in argument order, into one number by Horner's rule with
		/// base hssu, then reduces it modulo bbase. hcnt must not exceed 7, the size of spc, and
		/// bbase must be nonzero.
		/// </summary>
		public int makehash(int pcode, int pcode1, int pcode2, int pcode3, int pcode4, int pcode5, int pcode6, int hssu, int hcnt, int bbase) {
			int rtc = 0;
			int[] spc = new int[7];
			spc[0] = pcode;
			spc[1] = pcode1;
			spc[2] = pcode2;
			spc[3] = pcode3;
			spc[4] = pcode4;
			spc[5] = pcode5;
			spc[6] = pcode6;

			// Example: codes 3 and 5 with hssu 7 and hcnt 2 give 3 * 7 + 5 = 26; with bbase 10 the
			// result is 6.
			for (int i = 0; i < hcnt; i++) {
				if (spc[i] > -1) {
					rtc = rtc * hssu + spc[i];
				} else {
					// Any negative code among the first hcnt, such as the -1 or -2 ToPCode
					// returns, makes the whole hash -1. Codes after the first hcnt are not
					// inspected.
					return -1;
				}
			}
			return rtc % bbase;
		}

		/// <summary>
		/// Computes the same hash as makehash, but over the first hcnt codes in reverse order, so
		/// the last of them becomes the most significant digit.
		/// </summary>
		public int makeinvhash(int pcode, int pcode1, int pcode2, int pcode3, int pcode4, int pcode5, int pcode6, int hssu, int hcnt, int bbase) {
			int rtc = 0;
			int[] spc = new int[hcnt];
			// Only hcnt from 2 to 7 copies codes. For hcnt 0, 1 or above 7, spc stays all zero and
			// the result is 0.
			if (hcnt == 2) {
				spc[1] = pcode;
				spc[0] = pcode1;
			} else if (hcnt == 3) {
				spc[2] = pcode;
				spc[1] = pcode1;
				spc[0] = pcode2;
			} else if (hcnt == 4) {
				spc[3] = pcode;
				spc[2] = pcode1;
				spc[1] = pcode2;
				spc[0] = pcode3;
			} else if (hcnt == 5) {
				spc[4] = pcode;
				spc[3] = pcode1;
				spc[2] = pcode2;
				spc[1] = pcode3;
				spc[0] = pcode4;
			} else if (hcnt == 6) {
				spc[5] = pcode;
				spc[4] = pcode1;
				spc[3] = pcode2;
				spc[2] = pcode3;
				spc[1] = pcode4;
				spc[0] = pcode5;
			} else if (hcnt == 7) {
				spc[6] = pcode;
				spc[5] = pcode1;
				spc[4] = pcode2;
				spc[3] = pcode3;
				spc[2] = pcode4;
				spc[1] = pcode5;
				spc[0] = pcode6;
			}
			// Example: codes 3 and 5 with hssu 7 and hcnt 2 give 5 * 7 + 3 = 38, against 26 from
			// makehash.
			for (int i = 0; i < hcnt; i++) {
				if (spc[i] > -1) {
					rtc = rtc * hssu + spc[i];
				} else {
					return -1;
				}
			}
			return rtc % bbase;
		}

		/// <summary>
		/// Picks a hash variant by flg. Each case fixes the base, the number of codes and whether
		/// they are read forward (makehash) or reversed (makeinvhash), and passes bbase through. A
		/// flg outside 0-17 returns -1, the same value as a hash over a negative code.
		/// </summary>
		public int MakeJPCode(int pcode, int pcode1, int pcode2, int pcode3, int pcode4, int pcode5, int pcode6, int flg, int bbase) {
			int rtcode = -1;

			switch (flg) {
			case 0:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 7, 2, bbase);
				break;
			case 1:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 11, 2, bbase);
				break;
			case 2:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 17, 2, bbase);
				break;
			case 3:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 7, 3, bbase);
				break;
			case 4:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 13, 3, bbase);
				break;
			case 5:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 5, 3, bbase);
				break;
			case 6:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 3, 2, bbase);
				break;
			case 7:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 17, 5, bbase);
				break;
			case 8:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 7, 5, bbase);
				break;
			case 9:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 17, 5, bbase);
				break;
			case 10:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 7, 3, bbase);
				break;
			case 11:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 7, 5, bbase);
				break;
			case 12:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 37, 2, bbase);
				break;
			case 13:
				rtcode = makehash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 13, 4, bbase);
				break;
			case 14:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 13, 2, bbase);
				break;
			case 15:
				rtcode = makeinvhash(pcode, pcode1, pcode2, pcode3, pcode4, pcode5, pcode6, 11, 3, bbase);
				break;
			case 16:
				// flg 16 hashes every other code (pcode, pcode2, pcode4, pcode6) with base 17. The
				// -1 padding lies beyond the four codes read, so it never forces a -1 result.
				rtcode = makehash(pcode, pcode2, pcode4, pcode6, -1, -1, -1, 17, 4, bbase);
				break;
			case 17:
				// flg 17 reads only pcode and pcode2, reversed, so pcode2 is the most significant
				// digit.
				rtcode = makeinvhash(pcode, pcode2, pcode4, pcode6, -1, -1, -1, 17, 2, bbase);
				break;
			}

			return rtcode;
		}
	}
}
