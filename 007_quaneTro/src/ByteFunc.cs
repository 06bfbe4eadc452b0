/*
 * Byte-array helpers: little- and big-endian integer packing, byte-wise comparison of arrays and
 * of strings encoded with code page 932, padding and concatenation, hex and base-62 text, GZip,
 * and bitmaps held in byte arrays, ushort arrays or MemoryStreams. The bitmap methods need an
 * instance because they read the mask tables bc, hensu and shensu that the constructor fills; the
 * rest are static. Integer lists are stored as bytes in which 0xFF raises a running base by 254
 * and any other byte adds to that base. WriteByteInt and its callers write these lists,
 * GetIntArray and SetIntByByte read them, and GetIntByte(int, byte[], int) turns one into a bitmap
 * stream.
 */
using System;
using System.IO;
using System.Text;
using System.IO.Compression;
using System.Collections;

namespace quaneTro {
public class ByteFunc {
  public static int DLT_AUTOP = 32;

  /// <summary>
  /// Single-bit masks, lowest bit first: bc[n] is 1 &lt;&lt; n, so bit n of a bitmap lives in byte
  /// n / 8 under mask bc[n % 8]. The bm_ methods that test or change single bits use this order.
  /// </summary>
  public byte[] bc = new byte[8];
  /// <summary>
  /// Masks in the reverse order, highest bit first: hensu[n] is 0x80 &gt;&gt; n, so for the bmh_
  /// methods bit 0 is mask 0x80 of byte 0.
  /// </summary>
  public byte[] hensu = new byte[8];
  /// <summary>
  /// Sixteen masks for bms_qus. Indexes 0 to 7 run from 0x80 down to 0x01 in the low byte of a
  /// ushort, and indexes 8 to 15 run from 0x8000 down to 0x100 in the high byte, highest bit first
  /// within each byte.
  /// </summary>
  public ushort[] shensu = new ushort[16];

  /// <summary>
  /// Fills the three mask tables that the bitmap methods index by bit position.
  /// </summary>
  public ByteFunc() {
    bc[0] = 0x1;
    bc[1] = 0x2;
    bc[2] = 0x4;
    bc[3] = 0x8;
    bc[4] = 0x10;
    bc[5] = 0x20;
    bc[6] = 0x40;
    bc[7] = 0x80;

    hensu[0] = (byte)0x80;
    hensu[1] = 0x40;
    hensu[2] = 0x20;
    hensu[3] = 0x10;
    hensu[4] = 0x8;
    hensu[5] = 0x4;
    hensu[6] = 0x2;
    hensu[7] = 0x1;

    shensu[0] = 0x80;
    shensu[1] = 0x40;
    shensu[2] = 0x20;
    shensu[3] = 0x10;
    shensu[4] = 0x8;
    shensu[5] = 0x4;
    shensu[6] = 0x2;
    shensu[7] = 0x1;
    shensu[8] = 0x8000;
    shensu[9] = 0x4000;
    shensu[10] = 0x2000;
    shensu[11] = 0x1000;
    shensu[12] = 0x800;
    shensu[13] = 0x400;
    shensu[14] = 0x200;
    shensu[15] = 0x100;
  }

  /// <summary>
  /// Orders two arrays byte by byte as unsigned values, and the first differing byte decides. When
  /// one array is a prefix of the other, the shorter one is smaller. Example: {1,2} against {1,2,3}
  /// runs out of b1, reaches the length test and returns -1; {1,3} against {1,2,3} returns 1 at
  /// index 1.
  /// </summary>
  public static int Compare(byte[] b1, byte[] b2) {
    for (int i = 0; i < b1.Length; i++) {
      if (i < b2.Length) {
        if (b1[i] > b2[i]) {
          return 1;
        } else if (b1[i] < b2[i]) {
          return -1;
        }
      } else {
        // b1 still has bytes after b2 has ended, so b1 is longer and sorts after b2.
        return 1;
      }
    }
    if (b1.Length < b2.Length) {
      return -1;
    } else
      return 0;
  }

  /// <summary>
  /// Same byte-by-byte ordering as Compare, but a length difference never decides. When one array
  /// is a prefix of the other, or the two are equal, the result is 0; for example, {1,2} against
  /// {1,2,3} returns 0.
  /// </summary>
  public static int CompareL(byte[] b1, byte[] b2) {
    for (int i = 0; i < b1.Length; i++) {
      if (i < b2.Length) {
        if (b1[i] > b2[i]) {
          return 1;
        } else if (b1[i] < b2[i]) {
          return -1;
        }
      } else {
        return 0;
      }
    }
    if (b1.Length < b2.Length) {
      return 0;
    } else
      return 0;
  }
  /// <summary>
  /// Compares all of b1 with the len bytes of b2 that start at pos, using the same prefix rule as
  /// Compare. A b1 longer than len gives 1, and a shorter b1 with equal leading bytes gives -1. b2
  /// must hold pos + min(b1.Length, len) bytes.
  /// </summary>
  public static int Compare(byte[] b1, byte[] b2,int pos,int len) {
    for (int i = 0; i < b1.Length; i++) {
      if (i < len) {
        if (b1[i] > b2[i + pos]) {
          return 1;
        } else if (b1[i] < b2[i + pos]) {
          return -1;
        }
      } else {
        return 1;
      }
    }
    if (b1.Length < len) {
      return -1;
    } else
      return 0;
  }
  /// <summary>
  /// Compares the window of alen bytes at apos in b1 with the window of len bytes at pos in b2,
  /// byte by byte and then by window length. Both windows must lie inside their arrays; nothing
  /// here checks this.
  /// </summary>
  public static int Compare(byte[] b1, int apos, int alen, byte[] b2, int pos, int len) {
    for (int i = 0; i < alen; i++) {
      if (i < len) {
        if (b1[i + apos] > b2[i + pos]) {
          return 1;
        } else if (b1[i + apos] < b2[i + pos]) {
          return -1;
        }
      } else {
        return 1;
      }
    }
    if (alen < len) {
      return -1;
    } else
      return 0;
  }

  /// <summary>
  /// Compares the 4-byte little-endian value at the start of b1 with the one at pos in b2, from the
  /// most significant byte (index 3) down. The order is therefore that of unsigned 32-bit numbers,
  /// so 0xFFFFFFFF sorts above 1. A null array sorts below any non-null one, and two nulls are
  /// equal.
  /// </summary>
  public static int CompareInt(byte[] b1, byte[] b2, int pos) {
    if (b1 == null) {
      if (b2 != null) {
        return -1;
      } else {
        return 0;
      }
    } else {
      if (b2 == null) {
        return 1;
      } else {
        for (int i = 3; i > -1; i--) {
          if (b1[i] > b2[i + pos]) {
            return 1;
          } else if (b1[i] < b2[i + pos]) {
            return -1;
          }
        }
        return 0;
      }
    }
  }

  public static int CompareInt(byte[] b1, byte[] b2) {
    int r = CompareInt(b1, b2,0);
    return (r);
  }

  /*
  address	+0x00	+0x01	+0x02	+0x03
  数値１Byte	value		
  数値２Byte	lower	higher	
  数値４Byte	lower	   	   	   	higher
  */
  public static void SetInt(int val, byte[] b, int pos) {
    // Writes val least significant byte first into b[pos..pos+3], so 0x12345678 becomes 78 56 34
    // 12, the layout that SubInt reads back.
    b[pos] = (byte)val;
    b[pos + 1] = (byte)(val >> 8);
    b[pos + 2] = (byte)(val >> 16);
    b[pos + 3] = (byte)(val >> 24);
  }


  /// <summary>
  /// Eight-byte counterpart of SetInt, least significant byte first; SubLong reads it back.
  /// </summary>
  public static void SetLong(long val, byte[] b, int pos) {
    b[pos] = (byte)val;
    b[pos + 1] = (byte)(val >> 8);
    b[pos + 2] = (byte)(val >> 16);
    b[pos + 3] = (byte)(val >> 24);
    b[pos + 4] = (byte)(val >> 32);
    b[pos + 5] = (byte)(val >> 40);
    b[pos + 6] = (byte)(val >> 48);
    b[pos + 7] = (byte)(val >> 56);
  }

  /// <summary>
  /// Rebuilds a little-endian int from b[pos..pos+3] by shifting in the highest byte first. Bytes
  /// 78 56 34 12 give 0x12345678, and a top byte of 0x80 or more yields a negative int. Returns -2
  /// when any of the four indexes is outside b.
  /// </summary>
  public static int SubInt(byte[] b, int pos) {
    int s;

    try {
      s = b[pos + 3];
      s <<= 8;
      s += b[pos + 2];
      s <<= 8;
      s += b[pos + 1];
      s <<= 8;
      s += b[pos];
    } catch (System.IndexOutOfRangeException) {
      return -2;
    }
    return s;
  }

  /// <summary>
  /// Three-byte little-endian read, so the result ranges from 0 to 0xFFFFFF; returns -2 when an
  /// index falls outside b.
  /// </summary>
  public static int SubInt3(byte[] b, int pos) {
    int s;

    try {
      s = b[pos + 2];
      s <<= 8;
      s += b[pos + 1];
      s <<= 8;
      s += b[pos];
    } catch (System.IndexOutOfRangeException) {
      return -2;
    }
    return s;
  }

  /// <summary>
  /// Eight-byte little-endian read that matches SetLong; returns -2 when an index falls outside b.
  /// </summary>
  public static long SubLong(byte[] b, int pos) {
    long s;

    try {
      s = b[pos + 7];
      s <<= 8;
      s += b[pos + 6];
      s <<= 8;
      s += b[pos + 5];
      s <<= 8;
      s += b[pos + 4];
      s <<= 8;
      s += b[pos + 3];
      s <<= 8;
      s += b[pos + 2];
      s <<= 8;
      s += b[pos + 1];
      s <<= 8;
      s += b[pos];
    } catch (System.IndexOutOfRangeException) {
      return -2;
    }
    return s;
  }

  /*
  int型を４バイトずつ区切って3byte目，２byte目，１byte目，

  0byte目となるように区切って返す（MSBからLSBのイメージ）
  */

  public static int SubIntn(byte[] b, int pos) {
    // Big-endian read in which b[pos] becomes the top byte, so 12 34 56 78 gives 0x12345678;
    // returns -2 when an index is outside b.
    int s;

    try {
      s = b[pos];
      s <<= 8;
      s += b[pos + 1];
      s <<= 8;
      s += b[pos + 2];
      s <<= 8;
      s += b[pos + 3];
    } catch (System.IndexOutOfRangeException) {
      return -2;
    }
    return s;
  }

  /*
   2byte目、1byte目を上2ケタ、何もない下2ケタを0byte目
  */

  public static int SubShort(byte[] b, int pos) {
    // Little-endian 16-bit read with a result from 0 to 65535: bytes 34 12 give 0x1234. Returns -2
    // when pos + 1 is outside b.
    int s;
    try {
      if (b[pos + 1] < 0) {
        s = 256 + b[pos + 1];
      } else
        s = (b[pos + 1]);
      s <<= 8;
      if (b[pos] < 0) {
        s += (256 + b[pos]);
      } else
        s += (b[pos]);
    } catch (System.IndexOutOfRangeException) {
      return -2;
    };
    return s;
  }

  /*
    0byte目、1byte目を上2ケタ1byte目，下ケタを0byte目
  */
  public static int SubShortn(byte[] b, int pos) {
    // Big-endian 16-bit read: bytes 12 34 give 0x1234. Returns -2 when an index is outside b.
    int s;
    try {
      if (b[pos] < 0) {
        s = 256 + b[pos];
      } else
        s = (b[pos]);
      s <<= 8;
      if (b[pos + 1] < 0) {
        s += (256 + b[pos + 1]);
      } else
        s += (b[pos + 1]);
    } catch (System.IndexOutOfRangeException) {
      return -2;
    };

    return s;
  }

  /// <summary>
  /// Writes the low 16 bits of val, low byte first, and drops the higher bits, so 0x12345 is stored
  /// as 45 23.
  /// </summary>
  public static void SetShort(int val, byte[] b, int pos) {
    b[pos] = (byte)val;
    b[pos + 1] = (byte)(val >> 8);
  }

  /// <summary>
  /// Counts bytes, not characters: the string is encoded with code page 932, the same encoding the
  /// string overloads of SubString, SetString and Strcmp use, so positions computed from this
  /// length match theirs.
  /// </summary>
  public static int GetStringLength(string ss) {
    byte[] bc;
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    bc = enc.GetBytes(ss);
    return bc.Length;

  }
  // 半角・全角対策コード
  public static string SubString(byte[] b, int pos,int len, Encoding enc) {
    string lp = "";
    // Decodes len bytes starting at pos; a null enc falls back to Encoding.Default, the encoding
    // the three-argument overload always uses.
    if(enc==null){
		lp=Encoding.Default.GetString(b,pos,len);
    }else{
	lp=enc.GetString(b,pos,len);
    }
    return(lp);

  }
  public static string SubString(byte[] b, int pos, int len) {
    string lp = "";
    Encoding enc = System.Text.Encoding.Default;
    lp = enc.GetString(b, pos, len);
    return (lp);
  }
  /// <summary>
  /// pos and len are byte offsets into the code page 932 encoding of b, not character indexes. For
  /// an ASCII-only string the two coincide, so SubString("abcdef", 2, 3) is "cde".
  /// </summary>
  public static string SubString(string b, int pos, int len) {
    string lp = "";
    byte[] bc;
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    bc = enc.GetBytes(b);
     lp=SubString(bc,pos,len,enc);
    return (lp);
  }

  /// <summary>
  /// Returns everything from byte offset pos to the end; GetStringLength keeps both measures in
  /// code page 932 bytes.
  /// </summary>
  public static string SubString(string bss, int pos) {
    int cnt = GetStringLength(bss);
    string rs = SubString(bss, pos, cnt - pos);
    return (rs);
  }

  //文字コードと文字列をそのまま戻すように修正
  public static string SubString(char[] cc, int pos, int len) {
    // Clamps the length instead of failing: when pos + len reaches past the array, only the
    // characters from pos to the end are taken. A pos at or past the end gives "", and so does a
    // null array.
    string ss = "";

    try {
      if (pos + len < cc.Length) {
        ss = new string(cc, pos, len);
      } else {
        int l = cc.Length - pos;
        if (l > 0) {
          ss = new string(cc, pos, l);
        }
      }
    } catch (System.IndexOutOfRangeException ) {
    } catch (System.NullReferenceException ) {
    }

    return ss;
  }

  /// <summary>
  /// A pos past the end of b is ignored.
  /// </summary>
  public static void SetByte(byte s, byte[] b, int pos) {
    if (pos < b.Length) {
      b[pos] = s;
    }
  }

  /// <summary>
  /// Copies s into b at pos as a fixed-width field of len bytes. Bytes past the end of s are
  /// written as 0, and bytes past the end of b are dropped. Example: s = {1,2} with len = 4 gives
  /// 01 02 00 00.
  /// </summary>
  public static void SetByte(byte[] s, byte[] b, int pos, int len) {
    for (int i = 0; i < len; i++) {
      if (pos + i < b.Length) {
        if (i < s.Length) {
          b[pos + i] = s[i];
        } else
          b[pos + i] = 0;
      }
    }
  }
  /// <summary>
  /// Same fixed-width copy, but reads s from offset spos; positions past the end of s are
  /// zero-filled.
  /// </summary>
  public static void SetByte(byte[] s,int spos, byte[] b, int pos, int len) {
    for (int i = 0; i < len; i++) {
      if (pos + i < b.Length) {
        if (i+spos < s.Length) {
          b[pos + i] = s[i+spos];
        } else
          b[pos + i] = 0;
      }
    }
  }

  /// <summary>
  /// Fixed-width field copy like SetByte, but pads with ss instead of 0; for example, ss = 0x20
  /// gives a space-padded field. Input longer than len is cut at len bytes.
  /// </summary>
  public static void SetString(byte[] s, byte[] b, int pos, int len, byte ss) {
    for (int i = 0; i < len; i++) {
      if (pos + i < b.Length) {
        if (i < s.Length) {
          b[pos + i] = s[i];
        } else
          b[pos + i] = ss;
      }
    }
  }
  /// <summary>
  /// Zero-padded form of the byte-field copy.
  /// </summary>
  public static void SetString(byte[] s, byte[] b, int pos, int len) {
    SetString(s, b, pos, len, 0);
  }


  /// <summary>
  /// Encodes s with code page 932 and stores it as a zero-padded field of len bytes.
  /// </summary>
  public static void SetString(string s, byte[] b, int pos, int len) {
    byte[] bs;
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    bs = enc.GetBytes(s);

    SetString(bs, b, pos, len, 0);
  }

  /// <summary>
  /// Code page 932 field padded with ss.
  /// </summary>
  public static void SetString(string s, byte[] b, int pos, int len, byte ss) {
    byte[] bs;
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    bs = enc.GetBytes(s);

    SetString(bs, b, pos, len, ss);
  }
  /// <summary>
  /// Like the code page 932 overloads, but uses the caller's encoding and pads with 0.
  /// </summary>
  public static void SetString(string s, byte[] b, int pos, int len,Encoding enc) {
    byte[] bs;
    bs = enc.GetBytes(s);
    SetString(bs, b, pos, len, 0);
  }

  /// <summary>
  /// Uses the caller's encoding and pads with ss.
  /// </summary>
  public static void SetString(string s, byte[] b, int pos, int len, byte ss,Encoding enc) {
    byte[] bs;
    bs = enc.GetBytes(s);
    SetString(bs, b, pos, len, ss);
  }
  /*
	str1= 0，文字が一致
	str1> 0，str2よりstr1のほうが大きい
	str1< 0，str1よりstr2のほうが大きい
  */
  public static int Strcmp(byte[] bs, string cs1) {
    // Compares bs with the code page 932 bytes of cs1 as unsigned bytes. Of two arrays that agree
    // up to the end of the shorter one, the shorter is smaller, so bs from "AB" against "ABC"
    // returns -1. A null on either side returns -1.
    if (bs == null)
      return -1;
    if (cs1 == null)
      return -1;
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    byte[] c1 = enc.GetBytes(cs1);

    int l1 = bs.Length;
    int l2 = c1.Length;

    // l is the longer length, so the loop reaches the end of the shorter array and the length
    // checks inside it decide.
    int l;
    if (l2 > l1)
      l = l2;
    else
      l = l1;

    for (int i = 0; i < l; i++) {
      if (i == l1) {
        return -1;
      }

      if (i == l2) {
        return 1;
      }
      if (bs[i] < c1[i])
        return -1;
      if (bs[i] > c1[i])
        return 1;
    }

    return 0;

  }

  /// <summary>
  /// Encodes cs with code page 932 and defers to the byte overload; a null on either side returns
  /// -1.
  /// </summary>
  public static int Strcmp(string cs, string cs1) {
    if (cs == null)
      return -1;
    if (cs1 == null)
      return -1;
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    byte[] c = enc.GetBytes(cs);
    return Strcmp(c, cs1);
  }

  /// <summary>
  /// Compares at most hlen bytes of the two code page 932 encodings, so Strncmp("ABCx", "ABCy", 3)
  /// returns 0. If either string runs out within the first hlen bytes, the comparison ends there,
  /// and the first string is checked first.
  /// </summary>
  public static int Strncmp(string cs, string cs1, int hlen) {
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    byte[] c = enc.GetBytes(cs);
    byte[] c1 = enc.GetBytes(cs1);

    int l = c.Length;
    int l1 = c1.Length;
    for (int i = 0; i < hlen; i++) {
      if (i == l) {
        return -1;
      }

      if (i == l1) {
        return 1;
      }
      if (c[i] < c1[i])
        return -1;
      if (c[i] > c1[i])
        return 1;
    }
    
    return 0;
    
  }

  /// <summary>
  /// bs is taken as already encoded and is compared with the code page 932 bytes of cs1 for at most
  /// hlen bytes; a null on either side returns -1.
  /// </summary>
  public static int Strncmp(byte[] bs, string cs1, int hlen) {
    if (bs == null) {
      return -1;
    }
    if (cs1 == null) {
      return -1;
    }
    Encoding enc = System.Text.Encoding.GetEncoding(932);

    byte[] c1 = enc.GetBytes(cs1);

    int l1 = bs.Length;
    int l2 = c1.Length;

    for (int i = 0; i < hlen; i++) {
      if (i == l1) {
        return -1;
      }

      if (i == l2) {
        return 1;
      }

      if (bs[i] < c1[i])
        return -1;
      if (bs[i] > c1[i])
        return 1;
    }

    return 0;

  }

  /// <summary>
  /// Same as the previous overload, but reads bs from offset bss. l1 is the number of bytes left
  /// after bss, so running out of bs is detected relative to that offset.
  /// </summary>
  public static int Strncmp(byte[] bs, int bss,string cs1, int hlen) {
    if (bs == null) {
      return -1;
    }
    if (cs1 == null) {
      return -1;
    }
    Encoding enc = System.Text.Encoding.GetEncoding(932);

    byte[] c1 = enc.GetBytes(cs1);

    int l1 = bs.Length-bss;
    int l2 = c1.Length;

    for (int i = 0; i < hlen; i++) {
      if (i == l1) {
        return -1;
      }

      if (i == l2) {
        return 1;
      }

      if (bs[i+bss] < c1[i])
        return -1;
      if (bs[i+bss] > c1[i])
        return 1;
    }

    return 0;

  }


  /// <summary>
  /// Both sides are already bytes; at most hlen bytes are compared, and a null on either side
  /// returns -1.
  /// </summary>
  public static int Strncmp(byte[] bs, byte[] bs1, int hlen) {
    if (bs == null) {
      return -1;
    }
    if (bs1== null) {
      return -1;
    }

    int l1 = bs.Length;
    int l2 = bs1.Length;

    for (int i = 0; i < hlen; i++) {
      if (i == l1) {
        return -1;
      }

      if (i == l2) {
        return 1;
      }

      if (bs[i] < bs1[i])
        return -1;
      if (bs[i] > bs1[i])
        return 1;
    }

    return 0;

  }

  /// <summary>
  /// Compares bs from offset bss against bs1 from its start, for at most hlen bytes.
  /// </summary>
  public static int Strncmp(byte[] bs,int bss, byte[] bs1, int hlen) {
    if (bs == null) {
      return -1;
    }
    if (bs1== null) {
      return -1;
    }

    int l1 = bs.Length-bss;
    int l2 = bs1.Length;

    for (int i = 0; i < hlen; i++) {
      if (i == l1) {
        return -1;
      }

      if (i == l2) {
        return 1;
      }

      if (bs[i+bss] < bs1[i])
        return -1;
      if (bs[i+bss] > bs1[i])
        return 1;
    }

    return 0;

  }

  /// <summary>
  /// Case-insensitive: lowers both strings with the current culture before the code page 932
  /// comparison.
  /// </summary>
  public static int Stricmp(string cs, string cs1) {
    string cs2 = cs.ToLower();
    string cs3 = cs1.ToLower();
    int i = Strcmp(cs2, cs3);
    return i;
  }

  /// <summary>
  /// Decodes bs with Encoding.Default, lowers both sides, then compares them through Strcmp, which
  /// re-encodes both with code page 932.
  /// </summary>
  public static int Stricmp(byte[] bs, string cs1) {
    Encoding enc = System.Text.Encoding.Default;
    string cs0 = enc.GetString(bs);
    string cs2 = cs0.ToLower();
    string cs3 = cs1.ToLower();
    int i = Strcmp(cs2, cs3);
    return i;
  }

  /// <summary>
  /// Case-insensitive Strncmp over the first hlen bytes.
  /// </summary>
  public static int Strnicmp(string cs, string cs1, int hlen) {
    string cs2 = cs.ToLower();
    string cs3 = cs1.ToLower();
    int i = Strncmp(cs2, cs3, hlen);
    return i;
  }

  /// <summary>
  /// Compares the code page 932 bytes of cs from offset b with those of cs1 from offset b1 until
  /// one side runs out; an empty cs1 always returns 0. Example: Strbcmp("xxABD", 2, "ABC", 0)
  /// returns 1 at i = 2, since 'D' is greater than 'C'.
  /// </summary>
  public static int Strbcmp(string cs, int b, string cs1, int b1) {
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    byte[] c = enc.GetBytes(cs);
    byte[] c1 = enc.GetBytes(cs1);
    int l = c.Length;
    int l2 = c1.Length;
    if (cs1 == "")
      return 0;
    // The loop bound is the longer whole length; the offset checks inside the loop end it earlier.
    int l3 = l;
    if (l2 > l)
      l3 = l2;
    for (int i = 0; i < l3; i++) {
      if (i + b == l) {
        return -1;
      }
      if (i + b1 == l2) {
        return 1;
      }
      if (c[i + b] < c1[i + b1])
        return -1;
      if (c[i + b] > c1[i + b1])
        return 1;
    }
    return 0;
  }

  /// <summary>
  /// Bounded form of Strbcmp that compares at most hlen bytes from the two offsets. A negative b
  /// returns -1, and an empty cs1 returns 0 before anything is compared.
  /// </summary>
  public static int Strnbcmp(string cs, int b, string cs1, int b1, int hlen) {
    Encoding enc = System.Text.Encoding.GetEncoding(932);
    byte[] c = enc.GetBytes(cs);
    byte[] c1 = enc.GetBytes(cs1);
    int l = c.Length;
    int l2 = c1.Length;
    if (b < 0) {
      return -1;
    }
    if (cs1 == "")
      return 0;
    for (int i = 0; i < hlen; i++) {
      if (i + b == l) {
        return -1;
      }
      if (i + b1 == l2) {
        return 1;
      }
      if (c[i + b] < c1[i + b1])
        return -1;
      if (c[i + b] > c1[i + b1])
        return 1;
    }
    return 0;
  }

  /// <summary>
  /// Reads a 16-bit value in the byte order chosen by inbf: 0 means little-endian (SubShort), and
  /// any other value means big-endian (SubShortn).
  /// </summary>
  public static int imgSubShort(byte[] iss, int spos, int inbf) {
    int s = 0;
    if (inbf == 0) {
      s = SubShort(iss, spos);
    } else {
      s = SubShortn(iss, spos);
    }
    return s;
  }

  /// <summary>
  /// Same byte-order switch for 32-bit values: 0 uses SubInt, and any other value uses SubIntn.
  /// </summary>
  public static int imgSubInt(byte[] iss, int spos, int inbf) {
    int s = 0;
    if (inbf == 0) {
      s = SubInt(iss, spos);
    } else {
      s = SubIntn(iss, spos);
    }
    return s;
  }

  /// <summary>
  /// Returns the byte as a value from 0 to 255, or -1 when pos is at or past the end, so the two
  /// cases never overlap.
  /// </summary>
  public static int SubByte(byte[] b, int pos) {
    int s = -1;
    if (pos < b.Length) {
      s=(int)b[pos];
    }
    return s;
  }

  /// <summary>
  /// Copies len bytes from b at pos into the start of val; both ranges must fit inside their
  /// arrays.
  /// </summary>
  public static void SubByte(byte[] val, byte[] b, int pos,int len) {
    for (int i = 0; i < len; i++) {
      val[i] = b[i+pos];
    }
  }
  /// <summary>
  /// Copies len bytes from b at bpos into val at vpos.
  /// </summary>
  public static void SubByte(byte[] val, int vpos,byte[] b, int bpos,int len) {
    for (int i = 0; i < len; i++) {
      val[i+vpos] = b[i+bpos];
    }
  }
  /// <summary>
  /// Returns a new len-byte array holding b[pos..pos+len-1].
  /// </summary>
  public static byte[] SubByte(byte[] b, int pos,int len) {
    byte[] val=new byte[len];
    for (int i = 0; i < len; i++) {
      val[i] = b[i+pos];
    }
    return val;
  }

  /// <summary>
  /// Copies len signed bytes into rbuf, reinterpreting each as unsigned in the default unchecked
  /// context, so -1 becomes 255; always returns 0.
  /// </summary>
  public static int imgSubByte(byte[] rbuf, sbyte[] buffer, int pos, int len) {
    for (int i = 0; i < len; i++) {
      rbuf[i] = (byte)buffer[pos + i];
    }
    return 0;
  }
  /// <summary>
  /// Same copy, writing into rbuf from offset bpos.
  /// </summary>
  public static int imgSubByte(byte[] rbuf,int bpos, sbyte[] buffer, int pos, int len) {
    for (int i = 0; i < len; i++) {
      rbuf[i+bpos] = (byte)buffer[pos + i];
    }
    return 0;
  }

  /// <summary>
  /// Concatenates the two arrays into a new one; a null c1 yields a copy of c2, and c2 must not be
  /// null.
  /// </summary>
  public static byte[] addByte(byte[] c1, byte[] c2) {
    byte[] rc;
    if (c1 == null) {
      rc = new byte[c2.Length];
      for (int i = 0; i < c2.Length; i++) {
        rc[i] = c2[i];
      }
    } else {
      rc = new byte[c1.Length + c2.Length];
      for (int i = 0; i < c1.Length; i++) {
        rc[i] = c1[i];
      }
      for (int i = 0; i < c2.Length; i++) {
        rc[i + c1.Length] = c2[i];
      }
    }
    return rc;
  }

  /// <summary>
  /// Appends the code page 932 bytes of s2 to c1.
  /// </summary>
  public static byte[] addByte(byte[] c1, string s2) {
    Encoding enc = System.Text.Encoding.GetEncoding(932);

    byte[] c2 = enc.GetBytes(s2);

    return (addByte(c1, c2));
  }

  /// <summary>
  /// Encodes s1 with code page 932 and places it before c2.
  /// </summary>
  public static byte[] addByte(string s1, byte[] c2) {
    Encoding enc = System.Text.Encoding.GetEncoding(932);

    byte[] c1 = enc.GetBytes(s1);

    return (addByte(c1, c2));
  }

  /// <summary>
  /// Concatenates the code page 932 encodings of both strings.
  /// </summary>
  public static byte[] addByte(string s1, string s2) {
    Encoding enc = System.Text.Encoding.GetEncoding(932);

    byte[] c1 = enc.GetBytes(s1);
    byte[] c2 = enc.GetBytes(s2);

    return (addByte(c1, c2));
  }

  /// <summary>
  /// Appends one byte.
  /// </summary>
  public static byte[] addByte(byte[] c1, byte b2) {
    byte[] c2 = new byte[1];
    c2[0] = b2;

    return (addByte(c1, c2));
  }

  /// <summary>
  /// Pads c1 with 0x20 bytes up to bm bytes; {0x41} with bm = 3 gives 41 20 20. When c1 already has
  /// bm bytes or more, the same array is returned rather than a copy, so later writes to the result
  /// change c1. A null c1 gives bm bytes of 0x20.
  /// </summary>
  public static byte[] addBrank(byte[] c1, int bm) {
    byte[] rc;

    if (c1 != null) {
      if (c1.Length < bm) {
        rc = new byte[bm];
        for (int i = 0; i < c1.Length; i++) {
          rc[i] = c1[i];
        }
        for (int i = 0; i < bm - c1.Length; i++) {
          rc[i + c1.Length] = 0x20;
        }
      } else {
        return (c1);
      }
    } else {
      rc = new byte[bm];
      for (int i = 0; i < bm; i++) {
        rc[i] = 0x20;
      }
    }
    return rc;
  }
  
  /// <summary>
  /// Zero-padding form of addChar.
  /// </summary>
  public static byte[] addChar(byte[] c1, int bm) {
    byte[] rc=addChar(c1,bm,0);
    return rc;
  }

  /// <summary>
  /// Same padding rule as addBrank, but pads with the caller's byte bb; c1 itself is returned when
  /// it is already bm bytes or longer.
  /// </summary>
  public static byte[] addChar(byte[] c1, int bm,byte bb) {
    byte[] rc;

    if (c1 != null) {
      if (c1.Length < bm) {
        rc = new byte[bm];
        for (int i = 0; i < c1.Length; i++) {
          rc[i] = c1[i];
        }
        for (int i = 0; i < bm - c1.Length; i++) {
          rc[i + c1.Length] = bb;
        }
      } else {
        return (c1);
      }
    } else {
      rc = new byte[bm];
      for (int i = 0; i < bm; i++) {
        rc[i] = bb;
      }
    }
    return rc;
  }

  /// <summary>
  /// Returns the code page 932 bytes of ss.
  /// </summary>
  public static byte[] newByte(string ss) {
    Encoding enc = System.Text.Encoding.GetEncoding(932);

    return enc.GetBytes(ss);
  }

  /// <summary>
  /// Element-by-element copy; null stays null.
  /// </summary>
  public static byte[] newByte(byte[] ss) {
    byte[] rc = null;
    if (ss != null) {
      rc = new byte[ss.Length];
      for (int i = 0; i < ss.Length; i++) {
        rc[i] = ss[i];
      }
    }
    return rc;
  }

  /// <summary>
  /// Builds an array as long as ms1, holding the bytes of ms first and then bytes of ms1, taken
  /// from its start, to fill the remaining length. Example: ms = {A,B} and ms1 = {1,2,3,4} give A B
  /// 1 2. ms must not be longer than ms1.
  /// </summary>
  public static byte[] AddOver(byte[] ms, byte[] ms1) {
    byte[] ss = new byte[ms1.Length];
    for (int i = 0; i < ms.Length; i++) {
      ss[i] = ms[i];
    }
    for (int i = ms.Length; i < ms1.Length; i++) {
      ss[i] = ms1[i - ms.Length];
    }
    return ss;
  }

  /// <summary>
  /// Writes each byte as two uppercase hex digits, adding a leading 0 to single digits, and returns
  /// what WsString collects: {0x0A, 0xFF} gives "0AFF".
  /// </summary>
  public static string ToString(byte[] rb) {
    WsString rs = new WsString();
    for (int i = 0; i < rb.Length; i++) {
      string s = rb[i].ToString("X");
      if (s.Length == 1)
        s = "0" + s;
      rs.Write(s);
    }
    string ss = rs.GetString();
    return ss;
  }

  /// <summary>
  /// Inverse of ToString: each pair of hex digits, upper or lower case, becomes one byte. An odd
  /// final character is ignored because the length is halved with integer division.
  /// </summary>
  public static byte[] ToByte(string line) {
    byte[] ret = new byte[line.Length / 2];
    for (int i = 0; i < (ret.Length * 2); i += 2) {
      ret[i / 2] = Convert.ToByte(line.Substring(i, 2), 16);
    }
    return ret;
  }

  /// <summary>
  /// Base-62 codec state. One instance either encodes (Add(int), then GetString) or decodes
  /// (Add(char), then GetByte). Both paths share cnt and the MemoryStream, and each finishing call
  /// closes the stream, so an instance cannot be reused after finishing.
  /// </summary>
  public class PushByte {
    /// <summary>
    /// Four pending 4-bit values while encoding.
    /// </summary>
    byte[] bb = null;
    /// <summary>
    /// Three pending digit values while decoding.
    /// </summary>
    int[] ii = null;
    /// <summary>
    /// Digit alphabet, in which a character's index from 0 to 61 is its digit value.
    /// </summary>
    char[] cvs = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();
    /// <summary>
    /// Number of pending entries in bb or ii.
    /// </summary>
    int cnt = 0;
    /// <summary>
    /// Set from GetCharPos when a character outside the alphabet is read; GetByte adds it to the
    /// output length.
    /// </summary>
    int rlen = 0;

    MemoryStream ms = new MemoryStream();
    Encoding enc = System.Text.Encoding.Default;

    public PushByte() {
      bb = new byte[4];
      ii = new int[3];
      bb[0] = 0;
      bb[1] = 0;
      bb[2] = 0;
      bb[3] = 0;
    }

    /// <summary>
    /// Takes one 4-bit value. Every four values form a 16-bit number, first value most significant,
    /// which is written as three base-62 digits, highest first; since 62^3 = 238328 exceeds 65535,
    /// three digits always suffice. Example: values 1, 2, 3, 4 give 0x1234 = 4660 = 1*3844 + 13*62
    /// + 10, written as "1DA".
    /// </summary>
    public void Add(int val) {
      bb[cnt] = (byte)val;
      cnt++;
      if (cnt == 4) {
        int iv = bb[0] * 4096 + bb[1] * 256 + bb[2] * 16 + bb[3];
        int ii1 = iv % 62;
        iv = iv / 62;
        int ii2 = iv % 62;
        iv = iv / 62;
        int ii3 = iv;
        ms.WriteByte((byte)cvs[ii3]);
        ms.WriteByte((byte)cvs[ii2]);
        ms.WriteByte((byte)cvs[ii1]);
        cnt = 0;
        // Clearing bb matters because GetString encodes a partial group with whatever is left
        // here, so unused slots must be 0.
        bb[0] = 0;
        bb[1] = 0;
        bb[2] = 0;
        bb[3] = 0;
      }
    }

    /// <summary>
    /// Flushes a partial group, zero-filled on the right, and marks it with '#'. It then decodes
    /// the written digit bytes with Encoding.Default into the result. With input from ToString62, a
    /// partial group always holds two values, that is, one real byte; 0xAB becomes the group
    /// 0xAB00, written "BO4#".
    /// </summary>
    public string GetString() {
      if (cnt > 0) {
        int iv = bb[0] * 4096 + bb[1] * 256 + bb[2] * 16 + bb[3];
        int ii1 = iv % 62;
        iv = iv / 62;
        int ii2 = iv % 62;
        iv = iv / 62;
        int ii3 = iv;
        ms.WriteByte((byte)cvs[ii3]);
        ms.WriteByte((byte)cvs[ii2]);
        ms.WriteByte((byte)cvs[ii1]);
        ms.WriteByte((byte)'#');
      }
      string rt = "";
      ms.Flush();
      if (ms.Length > 0) {
        byte[] rb = new byte[ms.Length];
        ms.Seek(0, SeekOrigin.Begin);
        ms.Read(rb, 0, (int)ms.Length);
        rt = enc.GetString(rb);
      }
      ms.Close();
      return rt;
    }

    /// <summary>
    /// Returns the digit value of vv by linear search: -1 for the '#' marker and -2 for any other
    /// character.
    /// </summary>
    public int GetCharPos(char vv) {
      for (int i = 0; i < cvs.Length; i++) {
        if (vv == cvs[i]) {
          return i;
        }
      }
      if (vv == '#') {
        return -1;
      } else
        return -2;
    }

    /// <summary>
    /// Takes one base-62 digit. Every three digits are recombined into a number, which is split
    /// into four 4-bit parts and written as two bytes, high part first. Example: "1DA" gives 3844 +
    /// 806 + 10 = 4660 = 0x1234, written as 12 34. A '#' or unknown character does not count as a
    /// digit and only sets rlen.
    /// </summary>
    public void Add(char iv) {
      int ch = GetCharPos(iv);
      if (ch > -1) {
        ii[cnt] = ch;
        cnt++;
        if (cnt == 3) {
          int bv = ii[0] * 62 * 62 + ii[1] * 62 + ii[2];
          int b1 = bv % 16;
          bv = bv / 16;
          int b2 = bv % 16;
          bv = bv / 16;
          int b3 = bv % 16;
          bv = bv / 16;
          int b4 = bv;
          byte bval;
          bval = (byte)(b4 * 16 + b3);
          ms.WriteByte(bval);
          bval = (byte)(b2 * 16 + b1);
          ms.WriteByte(bval);
          cnt = 0;
          ii[0] = 0;
          ii[1] = 0;
          ii[2] = 0;
        }
      } else {
        rlen = ch;
      }
    }

    /// <summary>
    /// Flushes a partial group with its missing digits read as zero, then returns the written bytes
    /// shortened by -rlen. After a '#' this drops the zero byte that padded the last group: "BO4#"
    /// decodes to AB 00 and returns just 0xAB. Returns null when nothing was written.
    /// </summary>
    public byte[] GetByte() {
      if (cnt > 0) {
        int bv = ii[0] * 62 * 62 + ii[1] * 62 + ii[2];
        int b1 = bv % 16;
        bv = bv / 16;
        int b2 = bv % 16;
        bv = bv / 16;
        int b3 = bv % 16;
        bv = bv / 16;
        int b4 = bv;
        byte bval;
        bval = (byte)(b4 * 16 + b3);
        ms.WriteByte(bval);
        bval = (byte)(b2 * 16 + b1);
        ms.WriteByte(bval);
      }
      ms.Flush();
      byte[] ss = null;
      if (ms.Length > 0) {
        ss=new byte[ms.Length+rlen];
        ms.Seek(0, SeekOrigin.Begin);
        ms.Read(ss, 0, (int)(ms.Length+rlen));
      }
      ms.Close();
      return ss;
    }
  }

  /// <summary>
  /// Splits each byte into its high and low 4-bit halves and feeds them to PushByte; for bytes up
  /// to 15 the high half is 0 in either branch. Every two input bytes therefore become three
  /// characters, and an odd final byte becomes three characters plus '#'. Example: {0x12, 0x34}
  /// gives "1DA", and {0xAB} gives "BO4#".
  /// </summary>
  public static string ToString62(byte[] rb) {
    PushByte pb = new PushByte();
    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] > 15) {
        pb.Add(rb[i] / 16);
        pb.Add(rb[i] % 16);
      } else {
        pb.Add(0);
        pb.Add(rb[i]);
      }
    }
    string rs = pb.GetString();
    return rs;
  }

  /// <summary>
  /// Inverse of ToString62: feeds every character to a fresh PushByte and returns its bytes; an
  /// empty string gives null.
  /// </summary>
  public static byte[] ToByte62(string line) {
    PushByte pb = new PushByte();
    char[] cb = line.ToCharArray();
    for (int i = 0; i < cb.Length; i++) {
      pb.Add(cb[i]);
    }
    byte[] rb = pb.GetByte();
    return rb;
  }

  /// <summary>
  /// Element-by-element copy of map.
  /// </summary>
  public static byte[] CopyByte(byte[] map) {
    byte[] unit = new byte[map.Length];
    for (int j = 0; j < map.Length; j++) {
      unit[j] = map[j];
    }
    return unit;
  }

  // 切片用。　intをバイナリにして返す
  public static byte[] GetIntByte(byte[] rb, int minpos) {
    // Re-encodes a stored integer list with minpos added to every value. Reading follows
    // GetIntArray: 0xFF adds 254 to the base bp, and any other byte is the value minus that base.
    // Writing follows WriteByteInt, inlined here, with its own bound rp. Example: input 0A FF 2E
    // (10 and 300) with minpos 0 is written back unchanged.
    MemoryStream rs = new MemoryStream();
    byte[] inb = new byte[1];
    int bp = 0;
    // rp is the exclusive upper bound of the current base range and only grows, so values must
    // arrive in non-decreasing order.
    int rp = 254;
    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 255) {
        bp += 254;
      } else {
        int no = (rb[i] + bp) + minpos;
        int ini = 0;
        while (ini == 0) {
          if (no < rp) {
            inb[0] = (byte)(no % 254);
            rs.WriteByte(inb[0]);
            ini = 1;
          } else {
            inb[0] = 255;
            rs.WriteByte(inb[0]);
            rp = rp + 254;
          }
        }
      }
    }
    rs.Flush();
    byte[] irb = new byte[rs.Length];
    rs.Seek(0, SeekOrigin.Begin);
    rs.Read(irb, 0, (int)rs.Length);
    rs.Close();
    return irb;
  }

  public static byte[] GetIntByteByte(byte[] rb) {
    byte[] irb=GetIntByteByte(rb,0);
    return (irb);
  }
  /// <summary>
  /// Reads rb as consecutive 4-byte little-endian ints, adds minpos to each, and writes them as an
  /// integer list through WriteByteInt, whose rp carries the base from one value to the next.
  /// Example: ints 10 and 300 give 0A FF 2E.
  /// </summary>
  public static byte[] GetIntByteByte(byte[] rb,int minpos) {
    MemoryStream rs = new MemoryStream();
    byte[] inb = new byte[1];
    int rp = 254;
    int no;
    for (int i = 0; i < rb.Length; i+=4) {
      no = ByteFunc.SubInt(rb,i)+minpos;
      ByteFunc.WriteByteInt(no, ref rp, rs);
    }
    rs.Flush();
    byte[] irb = new byte[rs.Length];
    rs.Seek(0, SeekOrigin.Begin);
    rs.Read(irb, 0, (int)rs.Length);
    rs.Close();
    return irb;
  }

  // 切片用。　intをバイナリにして返す
  public static byte[] GetIntByte(ArrayList objs,int minpos) {
    // Encodes the boxed ints of objs, each minus minpos, as an integer list. bp counts the 0xFF
    // bytes written so far, which makes (bp + 1) * 254 the same bound that WriteByteInt keeps in
    // rp. Values must be ints in non-decreasing order. Example: {300, 310} with minpos 0 gives FF
    // 2E 38.
    MemoryStream rs = new MemoryStream();
    byte[] inb = new byte[1];
    int bp = 0;
    for (int i = 0; i < objs.Count; i++) {
      int no = (int)objs[i]-minpos;
      int ini = 0;
      while (ini == 0) {
        if (no < (bp+1)*254) {
          inb[0] = (byte)(no % 254);
          rs.WriteByte(inb[0]);
          ini = 1;
        } else {
          inb[0] = 255;
          rs.WriteByte(inb[0]);
          bp++;
        }
      }
    }
    rs.Flush();
    byte[] irb = new byte[rs.Length];
    rs.Seek(0, SeekOrigin.Begin);
    rs.Read(irb, 0, (int)rs.Length);
    rs.Close();
    return irb;
  }

  public static void SetIntByByte(BmFunc bmf,byte[] rb) {
    SetIntByByte(bmf,rb, 0);
  }

  // BmFuncにセットする
  public static void SetIntByByte(BmFunc bmf,byte[] rb, int minpos) {
    // Decodes the integer list in rb, where 0xFF adds 254 to the base and any other byte is an
    // offset from it, and passes each value plus minpos to bmf.Set in list order.
    int bp = 0;
    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 255) {
        bp += 254;
      } else {
        int futval = (rb[i] + bp);
        bmf.Set(futval + minpos);
      }
    }
  }
  // ArrayList本来の場所にセットする
  public static void SetIntByByte(ArrayList ar,byte[] rb) {
    SetIntByByte(ar, rb, 0);
  }
  /// <summary>
  /// Same decoding, appending each value plus minpos to ar as a boxed int; entries already in ar
  /// are kept.
  /// </summary>
  public static void SetIntByByte(ArrayList ar,byte[] rb, int minpos) {
    int bp = 0;
    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 255) {
        bp += 254;
      } else {
        int futval = (rb[i] + bp);
        ar.Add(futval + minpos);
      }
    }
  }



  // 切片用。　intをMemoryStreamにして返す
  public static MemoryStream GetIntByte(int bcnt, byte[] rb, int minpos) {
    // Builds a bitmap stream of bcnt zero bytes and, through bm_set, sets bit (value + minpos) for
    // each decoded entry of the integer list rb, lowest bit first. A value beyond bcnt * 8 bits
    // lengthens the stream, because MemoryStream fills the gap with zeros when written past its
    // end. Callers should seek before reading, as ReadMap does.
    MemoryStream rs = new MemoryStream();
    byte[] inb = new byte[bcnt];
    rs.Write(inb, 0, inb.Length);
    rs.Seek(0,SeekOrigin.Begin);
    ByteFunc bf = new ByteFunc();
    int bp = 0;
    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 255) {
        bp += 254;
      } else {
        int futval = (rb[i] + bp);
        bf.bm_set(rs, futval + minpos);
      }
    }
    return rs;
  }
  public static MemoryStream GetIntByte(int bcnt, byte[] rb) {
    MemoryStream irb = GetIntByte(bcnt, rb,0);
    return (irb);
  }

  /// <summary>
  /// Decodes the integer list into boxed ints, each plus minpos. Example: FF FF 5C gives base 508,
  /// then 508 + 92 = 600.
  /// </summary>
  public static ArrayList GetIntArray(byte[] rb,int minpos) {
    ArrayList rs = new ArrayList();
    int bp = 0;
    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 255) {
        bp += 254;
      } else {
        int futval = (rb[i] + bp);
        rs.Add(futval + minpos);
      }
    }
    return rs;
  }

  /// <summary>
  /// Same decoding, but leaves out every value that equals mpos after minpos is added.
  /// </summary>
  public static ArrayList GetIntArrayEx(byte[] rb, int minpos,int mpos) {
    ArrayList rs = new ArrayList();
    int bp = 0;
    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 255) {
        bp += 254;
      } else {
        int futval = (rb[i] + bp);
        if(futval+minpos!=mpos){
        	rs.Add(futval + minpos);
	   	}
      }
    }
    return rs;
  }

  /// <summary>
  /// Form with minpos 0.
  /// </summary>
  public static byte[] GetIntByte(ArrayList objs) {
    byte[] irb=GetIntByte(objs,0);
    return (irb);
  }
  public static byte[] GetIntByte(int val) {
    byte[] irb=GetIntByte(val,0);
    return (irb);
  }

  /// <summary>
  /// Encodes one value minus minpos as a list of its own, starting from a zero base, so large
  /// values cost one 0xFF per 254: 600 gives FF FF 5C.
  /// </summary>
  public static byte[] GetIntByte(int val,int minpos) {
    MemoryStream rs = new MemoryStream();
    byte[] inb = new byte[1];
    int rp = 254;
    int no = val-minpos;

    WriteByteInt(no,ref rp,rs);
    
    rs.Flush();
    byte[] irb = new byte[rs.Length];
    rs.Seek(0, SeekOrigin.Begin);
    rs.Read(irb, 0, (int)rs.Length);
    rs.Close();
    return irb;
    
  }
  public static ArrayList GetIntArray(byte[] rb) {
    ArrayList irb=GetIntArray(rb,0);
    return (irb);
  }

  /// <summary>
  /// Serializes boxed ints as a 4-byte little-endian count followed by each value in the same form:
  /// {5, 7} gives 02 00 00 00 05 00 00 00 07 00 00 00.
  /// </summary>
  public static byte[] GetByteArray(ArrayList ar) {
    byte[] rb=new byte[4+ar.Count*4];
    int cnt=0;
    ByteFunc.SetInt(ar.Count, rb, cnt);
    cnt+=4;
    for(int i=0;i<ar.Count;i++){
      ByteFunc.SetInt((int)ar[i],rb,cnt);
      cnt+=4;
    }
    return rb;
  }

  public static byte[] AddIntByte(byte[] rb, int val) {
    byte[] irb=AddIntByte(rb,val,0);
    return (irb);
  }
  /// <summary>
  /// Appends one value (val minus minpos) to an existing integer list. Copying rb restores the
  /// encoder state: each 0xFF in it raises rp by 254, so rp ends at 254 times one plus the number
  /// of 0xFF bytes. Example: rb = 0A FF 2E (10 and 300) with val 310 gives rp 508 and appends 38.
  /// val minus minpos must not be below the base of the last entry.
  /// </summary>
  public static byte[] AddIntByte(byte[] rb, int val,int minpos) {
    MemoryStream rs = new MemoryStream();
    int rp = 254;

    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 0xff) {
        rp += 254;
        rs.Write(rb,i,1);
      } else {
        rs.Write(rb,i,1);
      }
    }

    byte[] inb = new byte[1];
    int futval = val-minpos;

    WriteByteInt(futval,ref rp,rs);
    rs.Flush();
    
    byte[] irb = new byte[rs.Length];
    rs.Seek(0, SeekOrigin.Begin);
    rs.Read(irb, 0, (int)rs.Length);
    rs.Close();
    return irb;
  }
  /// <summary>
  /// Appends another list, arb, to rb. rp starts at 0 and gains 254 per 0xFF in rb; the extra 254
  /// below makes it equal the bound WriteByteInt would hold after writing rb. Each 0xFF in arb is
  /// copied and raises rp, and every other byte of arb is taken as arb[j] + minpos and written
  /// through WriteByteInt against that rp.
  /// </summary>
  public static byte[] AddIntByte(byte[] rb, byte[] arb,int minpos) {
    MemoryStream rs = new MemoryStream();
    int rp = 0;

    for (int i = 0; i < rb.Length; i++) {
      if (rb[i] == 0xff) {
        rp += 254;
        rs.Write(rb,i,1);
      } else {
        rs.Write(rb,i,1);
      }
    }
     rp += 254;

    byte[] inb = new byte[1];

    for (int j = 0; j < arb.Length; j++) {
      if (arb[j] == 0xff) {
        inb[0] = 0xff;
        rs.WriteByte(inb[0]);
        rp += 254;
      } else {
        int futval = (arb[j]+minpos);
	WriteByteInt(futval,ref rp,rs);
      }
    }

    rs.Flush();
    
    byte[] irb = new byte[rs.Length];
    rs.Seek(0, SeekOrigin.Begin);
    rs.Read(irb, 0, (int)rs.Length);
    rs.Close();
    return irb;
 
  }

  /// <summary>
  /// Core writer of the integer-list format. While no is at or above the bound rp, it writes 0xFF
  /// and raises rp by 254; it then writes no % 254. That equals no minus the base because every
  /// caller starts rp at a multiple of 254. rp is passed by ref so consecutive calls continue from
  /// the same base, and no must be non-negative and not below that base. Example from rp = 254: 10
  /// writes 0A, and 300 writes FF 2E, leaving rp at 508.
  /// </summary>
  public static void WriteByteInt(int no,ref int rp,MemoryStream ms) {
    byte[] inb = new byte[1];
    int ini = 0;
    while (ini == 0) {
      if (no < rp) {
        inb[0] = (byte)(no % 254);
        ms.WriteByte(inb[0]);
        ini = 1;
      } else {
        inb[0] = 0xff;
        ms.WriteByte(inb[0]);
        rp = rp + 254;
      }
    }
  }

  /// <summary>
  /// Form with minpos 0.
  /// </summary>
  public static byte[] MakeIntByte(byte[] rb, int mpos) {
    byte[] irb=MakeIntByte(rb,mpos,0);
    return irb;
  }
  /// <summary>
  /// Encodes each whole 4-byte little-endian int of rb, minus minpos, ignoring a trailing partial
  /// group. It then appends mpos minus minpos as the final entry, all through one rp. mpos must not
  /// be below the last value for the list to read back.
  /// </summary>
  public static byte[] MakeIntByte(byte[] rb, int mpos,int minpos) {
    MemoryStream rs = new MemoryStream();
    byte[] inb = new byte[1];
    int rp = 254;
    int no;
    for (int i = 0; i < (rb.Length/4); i++) {
      no = ByteFunc.SubInt(rb,i*4)-minpos;
      ByteFunc.WriteByteInt(no, ref rp, rs);
    }


    ByteFunc.WriteByteInt(mpos-minpos, ref rp, rs);
    rs.Flush();
    byte[] irb = new byte[rs.Length];
    rs.Seek(0, SeekOrigin.Begin);
    rs.Read(irb, 0, (int)rs.Length);
    rs.Close();
    return irb;
  }

  /// <summary>
  /// Copies hbuf into a buffer four bytes longer, inserting minpos as a little-endian int right
  /// after the leading part. That leading part is one byte, a 2-byte little-endian length len at
  /// offset 1, and len bytes. Example: hbuf = x 02 00 a b r gives x 02 00 a b, then minpos in four
  /// bytes, then r. The length field itself is copied unchanged.
  /// </summary>
  public static byte[] SetMinPos(byte[] hbuf, int minpos) {
    byte[] buf = new byte[hbuf.Length + 4];
    int pos = 1;
    int len = ByteFunc.SubShort(hbuf, pos);
    pos += 2;
    ByteFunc.SetByte(hbuf, buf, 0, 3 + len);
    ByteFunc.SetInt(minpos, buf, 3 + len);
    ByteFunc.SetByte(hbuf, 3 + len, buf, 7 + len,
    hbuf.Length - 3 - len);

    return (buf);
  }

  /// <summary>
  /// GZip-compresses rb into a new array. leaveOpen is true, so closing gout writes the gzip
  /// trailer without closing out0, whose ToArray then holds the complete stream. Any exception
  /// yields null.
  /// </summary>
  public byte[] Compress(byte[] rb) {
    MemoryStream out0 = new MemoryStream();
    byte[] rg = null;
    try {
      GZipStream gout = new GZipStream(out0, CompressionMode.Compress, true);
      gout.Write(rb, 0, rb.Length);
      gout.Close();
      rg = out0.ToArray();
    } catch {
      rg = null;
    }
    out0.Close();
    return rg;
  }

  /// <summary>
  /// Reads until Read returns 0, always asking for 100 bytes at offset, so buffer needs at least
  /// 100 free bytes past the last byte read or Read throws. Returns the number of bytes read.
  /// </summary>
  private int ReadAllBytesFromStream(Stream stream, byte[] buffer)
  {
    int offset = 0;
    int totalCount = 0;

    while (true)
    {
        int bytesRead = stream.Read(buffer, offset, 100);
        if (bytesRead == 0)
        {
            break;
        }
        offset += bytesRead;
        totalCount += bytesRead;
    }
    return totalCount;
  }

  /// <summary>
  /// Decompresses gzip data whose expanded size must not exceed orglen. The buffer is orglen + 100
  /// bytes to leave room for the final 100-byte read request, and the result is trimmed to the
  /// bytes actually produced.
  /// </summary>
  public byte[] DeCompress(byte[] rb, int orglen) {
    MemoryStream infs = new MemoryStream(rb);
    GZipStream gzi = new GZipStream(infs, CompressionMode.Decompress);
    byte[] ss = new byte[orglen+100];
    int dum = ReadAllBytesFromStream(gzi, ss);
    byte[] vss = new byte[dum];
    for(int i=0;i<dum;i++){
      vss[i]=ss[i];
    }
    gzi.Close();
    infs.Close();
    return vss;
  }

  /// <summary>
  /// Returns a stream of cnt zero bytes with its position at the end.
  /// </summary>
  public MemoryStream CreateMemoryStream(int cnt) {
    MemoryStream ms = new MemoryStream();
    byte[] b = new byte[cnt];
    ms.Write(b, 0, cnt);
    return ms;
  }

  /// <summary>
  /// Fills map from the start of ms, whatever the current position, reading at most map.Length
  /// bytes.
  /// </summary>
  public void ReadMap(MemoryStream ms, byte[] map) {
    ms.Seek(0, SeekOrigin.Begin);
    ms.Read(map, 0, map.Length);

  }

  /// <summary>
  /// Copies the whole stream from its start.
  /// </summary>
  public byte[] ReadMap(MemoryStream ms)
  {
    byte[] map = new byte[ms.Length];
    ms.Seek(0, SeekOrigin.Begin);
    ms.Read(map, 0, (int)ms.Length);
    return map;
  }

  /// <summary>
  /// Allocates a bitmap of bcnt bytes. When setvalue is 1, the first cnt bits are set; bcnt 2 with
  /// cnt 10 gives FF 03. Bits past bcnt * 8 are dropped silently by bm_set.
  /// </summary>
  public byte[] bm_new(int bcnt, int cnt, int setvalue) {
    byte[] b;
    int i;

    b = new byte[bcnt];

    if (setvalue == 1) {
      for (i = 0; i < cnt; i++) {
        bm_set(b, i);
      }
    }
    return b;
  }

  public byte[] bm_copy(byte[] b) {
    byte[] b1 = new byte[b.Length];
    for (int i = 0; i < b.Length; i++) {
      b1[i] = b[i];
    }
    return (b1);
  }
  /// <summary>
  /// Copies b1 into the start of b, so b must be at least as long as b1.
  /// </summary>
  public void bm_copy(byte[] b,byte[] b1) {
    for (int i = 0; i < b1.Length; i++) {
      b[i] = b1[i];
    }
  }

  public void bm_zero(byte[] b) {
    for (int i = 0; i < b.Length; i++) {
      b[i] = 0;
    }
  }

  /// <summary>
  /// Counts set bits in every byte of the stream, reading from its start and checking the eight
  /// masks of each byte.
  /// </summary>
  public int bm_count(MemoryStream map, int cnt) {
    int i, j, n;
    int count = 0;
    map.Seek(0,SeekOrigin.Begin);
    byte[] b=new byte[map.Length];
    map.Read(b,0,(int)map.Length);
    
    n = b.Length;
    for (i = 0; i < n; i++) {
      for (j = 0; j < 8; j++) {
        if ((b[i] & bc[j]) == bc[j]) {
          count++;
        }
      }
    }
    return count;
  }
  /// <summary>
  /// Counts set bits in every byte of b: {0x03, 0x80} gives 3.
  /// </summary>
  public int bm_count(byte[] b, int cnt) {
    int i, j, n;
    int count = 0;

    n = b.Length;
    for (i = 0; i < n; i++) {
      for (j = 0; j < 8; j++) {
        if ((b[i] & bc[j]) == bc[j]) {
          count++;
        }
      }
    }
    return count;
  }
  /// <summary>
  /// Returns the lowest set bit number, i * 8 + j, reading the stream from its start, or -1 when no
  /// bit is set.
  /// </summary>
  public int bm_first(MemoryStream map, int cnt) {
    int i, j, n;
    map.Seek(0,SeekOrigin.Begin);
    byte[] b=new byte[map.Length];
    map.Read(b,0,(int)map.Length);

    n = b.Length;
    for (i = 0; i < n; i++) {
      for (j = 0; j < 8; j++) {
        if ((b[i] & bc[j]) == bc[j]) {
          return (i*8+j);
        }
      }
    }
    return (-1);
  }
  /// <summary>
  /// Returns the lowest set bit number or -1: {0x00, 0x04} gives 10, since mask 0x04 of byte 1 is
  /// bc[2].
  /// </summary>
  public int bm_first(byte[] b, int cnt) {
    int i, j, n;

    n = b.Length;
    for (i = 0; i < n; i++) {
      for (j = 0; j < 8; j++) {
        if ((b[i] & bc[j]) == bc[j]) {
          return (i*8+j);
        }
      }
    }
    return (-1);
  }

  /// <summary>
  /// Tests bit cnt in the stream and returns 1 when it is set, otherwise 0. A byte past the end
  /// reads nothing and stays 0, and a Seek error is caught, so both count as unset. The stream
  /// position moves.
  /// </summary>
  public int bm_qus(MemoryStream map, int cnt) {
    try {
      int cnt1 = cnt / 8;
      int cnt2 = cnt % 8;
      byte[] b=new byte[1];
      map.Seek(cnt1,SeekOrigin.Begin);
      map.Read(b,0,1);
      
      if ((b[0] & bc[cnt2]) == bc[cnt2]) {
        return 1;
      }
    } catch {
    }
    return 0;
  }

  public int bm_qus(byte[] b, int cnt) {
      int ss=bm_qus(b,0,cnt);
      return(ss);
  }
  /// <summary>
  /// Tests bit cnt of a bitmap that starts at byte bpos of b; an index outside b returns 0 through
  /// the catch.
  /// </summary>
  public int bm_qus(byte[] b, int bpos, int cnt) {
    try {
      int cnt1 = cnt / 8;
      int cnt2 = cnt % 8;
      if ((b[cnt1+bpos] & bc[cnt2]) == bc[cnt2]) {
        return 1;
      }
    } catch {
    }
    return 0;
  }
  /// <summary>
  /// Tests bit cnt of ib by laying it out little-endian, so cnt 0 to 31 is the ordinary bit number;
  /// ib = 5 has bits 0 and 2 set.
  /// </summary>
  public int bm_qus(int ib,int cnt) {
    byte[] b=new byte[4];
    ByteFunc.SetInt(ib,b,0);
    return(bm_qus(b,cnt));
  }

  /// <summary>
  /// Tests bit cnt in an array of ushort, 16 bits per element, in shensu's order: cnt 0 is mask
  /// 0x80, cnt 8 is 0x8000, and cnt 17 is sb[1] &amp; 0x40. An index outside sb throws.
  /// </summary>
  public int bms_qus(ushort[] sb, int cnt) {
    int cnt0 = cnt / 16;
    int cnt1 = cnt % 16;
    if ((sb[cnt0] & shensu[cnt1]) == shensu[cnt1]) {
      return 1;
    } else
      return (0);
  }

  // 20160819
  public int bmh_qus(byte[] b, int cnt) {
    // Highest-bit-first test: cnt 9 checks mask 0x40 of byte 1. There is no range guard, so an
    // index outside b throws.
    int cnt1 = cnt / 8;
    int cnt2 = cnt % 8;
    if ((b[cnt1] & hensu[cnt2]) == hensu[cnt2]) {
      return 1;
    } else
      return (0);
  }

  /// <summary>
  /// Sets bit cnt in highest-bit-first order by reading the byte, ORing in its mask and writing it
  /// back at the same offset. Past the end, the read gets nothing and the write lengthens the
  /// stream.
  /// </summary>
  public int bmh_set(MemoryStream ms, int cnt) {
    int cnt1 = cnt / 8;
    int cnt2 = cnt % 8;
    byte[] wb=new byte[1];
	ms.Seek(cnt1,SeekOrigin.Begin);
	ms.Read(wb,0,1);
	wb[0]=(byte)(wb[0] | hensu[cnt2]);
	ms.Seek(cnt1,SeekOrigin.Begin);
	ms.Write(wb,0,1);

    return 0;
  }

  /// <summary>
  /// Highest-bit-first set in an array; an index outside b throws.
  /// </summary>
  public int bmh_set(byte[] b, int cnt) {
    int cnt1 = cnt / 8;
    int cnt2 = cnt % 8;
    b[cnt1] = (byte)(b[cnt1] | hensu[cnt2]);
    return 0;
  }

  /// <summary>
  /// Clears highest-bit-first bit cnt; an index outside b throws.
  /// </summary>
  public int bmh_unset(byte[] b, int cnt) {
    int cnt1 = cnt / 8;
    int cnt2 = cnt % 8;
    b[cnt1] = (byte)(b[cnt1] & ~(hensu[cnt2]));
    return (0);
  }

  /// <summary>
  /// Read-modify-write of one byte so the other seven bits survive, in lowest-bit-first order.
  /// Writing past the end lengthens the stream with zero bytes, and any exception is swallowed.
  /// </summary>
  public int bm_set(MemoryStream map, int cnt) {
    try{
      int cnt1 = cnt / 8;
      int cnt2 = cnt % 8;
    byte[] wb=new byte[1];
	map.Seek(cnt1,SeekOrigin.Begin);
	map.Read(wb,0,1);
	wb[0]=(byte)(wb[0] | bc[cnt2]);
	map.Seek(cnt1,SeekOrigin.Begin);
	map.Write(wb,0,1);
    }catch(Exception){
    }
    return 0;
  }

  /// <summary>
  /// Sets every bit from cnt - hinnum to cnt + hinnum inclusive, starting at bit 0 when cnt is
  /// below hinnum. It reads the spanned bytes, ORs partial masks into the first and last, fills the
  /// whole bytes between with 0xFF, and writes them back. Example: cnt 10 with hinnum 3 spans bits
  /// 7 to 13, so byte 0 gets 0x80 and byte 1 gets bits 0 to 5 (0x3F). Errors are swallowed.
  /// </summary>
  public int bm_wset(MemoryStream map, int cnt,int hinnum) {
    try{
      int cntss;
      int cnt2;
      if(cnt<hinnum){
	cntss=0;
	cnt2=0;
      }else{
        cntss=(cnt-hinnum) / 8;
	cnt2=(cnt-hinnum) % 8;
      }
      int cntee=(cnt+hinnum) / 8;
      int cntw=(cnt+hinnum) % 8;
    
      // If the stream is shorter than this span, the unread tail stays zero, and writing it back
      // lengthens the stream.
      byte[] b=new byte[cntee-cntss+1];
      map.Seek(cntss,SeekOrigin.Begin);
      map.Read(b,0,b.Length);
      int i;
      if(cntee==cntss){
        for(i=cnt2;i<cntw+1;i++){
          b[0]=(byte)(b[0] | bc[i]);
        }
      }else{
        for(i=cnt2;i<8;i++){
          b[0]=(byte)(b[0] | bc[i]);
        }
        for(i=1;i<b.Length-1;i++){
          b[i]=0xff;
        }
        for(i=0;i<cntw+1;i++){
          b[b.Length-1]=(byte)(b[b.Length-1] | bc[i]);
        }
      }
      map.Seek(cntss,SeekOrigin.Begin);
      map.Write(b,0,b.Length);
    }catch(Exception){
    }
    return 0;
  }

  public int bm_set(byte[] b, int cnt) {
    int rp=  bm_set(b,0,cnt);
    return (rp);
  }

  /// <summary>
  /// ORs the lowest-bit-first mask into byte bpos + cnt / 8; an index outside b is swallowed, so
  /// the call then does nothing.
  /// </summary>
  public int bm_set(byte[] b,int bpos, int cnt) {
    try{
      int cnt1 = cnt / 8;
      int cnt2 = cnt % 8;
      b[cnt1+bpos] = (byte)(b[cnt1+bpos] | bc[cnt2]);
    }catch(Exception){
    }
    return 0;
  }

  /// <summary>
  /// Clears bit cnt by a read-modify-write in the stream; errors are swallowed.
  /// </summary>
  public int bm_unset(MemoryStream map, int cnt) {
    try{
      int cnt1 = cnt / 8;
      int cnt2 = cnt % 8;
      byte[] b=new byte[1];
      map.Seek(cnt1,SeekOrigin.Begin);
      map.Read(b,0,1);
      b[0] = (byte)(b[0] & ~(bc[cnt2]));
      map.Seek(cnt1,SeekOrigin.Begin);
      map.Write(b,0,1);
    }catch{
    }
    return 0;

  }

  public int bm_unset(byte[] b, int cnt) {
    int rp = bm_unset(b,0,cnt);
    return(rp);
  }

  /// <summary>
  /// Clears bit cnt of a bitmap starting at byte bpos; an index outside b is ignored through the
  /// catch.
  /// </summary>
  public int bm_unset(byte[] b,int bpos, int cnt) {
    try{
      int cnt1 = cnt / 8;
      int cnt2 = cnt % 8;
      b[cnt1+bpos] = (byte)(b[cnt1+bpos] & ~(bc[cnt2]));
    }catch{
    }
    return 0;
  }

  /// <summary>
  /// Returns a new array, as long as the first argument, holding the AND of all arguments at each
  /// index. No arguments gives null, and every later array must be at least as long as the first.
  /// </summary>
  public byte[] AndNew(params byte[][] args) {
    byte[] cs=null;
    if (args.Length>0) {
      cs=new byte[args[0].Length];
      for(int i=0;i<cs.Length;i++){
        cs[i]=args[0][i];
        for (int j=1; j<args.Length;j++) {
          cs[i]&=args[j][i];
        }
      }
    }
    return (cs);
  }

  /// <summary>
  /// Inverts the first cnt bits of b and leaves the rest unchanged. Whole bytes are inverted for
  /// cnt / 8; the low cnt % 8 bits of the next byte are then toggled one by one through the bitmap
  /// that starts at byte cnt1. Example: cnt 10 inverts byte 0 and bits 0 and 1 of byte 1.
  /// </summary>
  public int bm_not(byte[] b, int cnt) {
    int i;
    int cnt1 = cnt / 8;
    int cnt2 = cnt % 8;

    for (i = 0; i < cnt1; i++) {
      b[i] = (byte)~b[i];
    }
    for (i = 0; i < cnt2; i++) {
      if (bm_qus(b, cnt1, i) == 0) {
        bm_set(b, cnt1, i);
      } else {
        bm_unset(b, cnt1, i);
      }
    }

    return (0);
  }

  /// <summary>
  /// ANDs b1 into b in place over the whole length of b, so b1 must be at least as long; returns 0.
  /// </summary>
  public int bm_and(byte[] b, byte[] b1, int cnt) {
    int i, n;
    int f = 0;

    n = b.Length;

    for (i = 0; i < n; i++) {
      b[i] &= b1[i];
    }

    return f;
  }


  /// <summary>
  /// Stream version of the in-place AND. It reads both streams from their starts, zeroes the bytes
  /// of b past the end of b1, and writes the result over b, leaving b's length unchanged and its
  /// position at the end.
  /// </summary>
  public int bm_and(MemoryStream b, MemoryStream b1,int cnt) {
    int i, n;
    int f = 0;
    n = (int)b.Length;
    b.Seek(0, SeekOrigin.Begin);
    b1.Seek(0, SeekOrigin.Begin);
    byte[] ss = new byte[b.Length];
    b.Read(ss, 0, (int)b.Length);
    byte[] ss1 = new byte[b1.Length];
    b1.Read(ss1, 0, (int)b1.Length);
    for (i = 0; i < n; i++) {
      if (i < ss1.Length) ss[i] &= ss1[i];
      else ss[i] = 0;
    }
    b.Seek(0, SeekOrigin.Begin);
    b.Write(ss, 0, ss.Length);
    return f;
  }

  /// <summary>
  /// ORs b1 into b in place over the length of b, so b1 must be at least as long.
  /// </summary>
  public int bm_or(byte[] b, byte[] b1, int cnt) {
    int i, n;
    int f = 0;

    n = b.Length;

    for (i = 0; i < n; i++) {
      b[i] |= b1[i];
    }

    return f;
  }
  
  /// <summary>
  /// Stream OR: reads both streams from the start and writes the result over b; b1 must be at least
  /// as long as b, since no index guard is applied.
  /// </summary>
  public int bm_or(MemoryStream b, MemoryStream b1, int cnt) {
    int i, n;
    int f = 0;
    n = (int)b.Length;
    b.Seek(0, SeekOrigin.Begin);
    b1.Seek(0, SeekOrigin.Begin);
    byte[] ss = new byte[b.Length];
    b.Read(ss, 0, (int)b.Length);
    byte[] ss1 = new byte[b1.Length];
    b1.Read(ss1, 0, (int)b1.Length);
    for (i = 0; i < n; i++) {
      ss[i] |= ss1[i];
    }
    b.Seek(0, SeekOrigin.Begin);
    b.Write(ss, 0, ss.Length);
    return f;
  }

  /// <summary>
  /// Drops the first shift whole bytes, not bits: shiftByte({1,2,3}, 1) gives {2,3}.
  /// </summary>
  public byte[] shiftByte
  (byte[] ib, int shift) {
    int i;
    int len = ib.Length - shift;
    byte[] ob = new byte[len];
    for (i = 0; i < len; i++) {
      ob[i] = ib[i + shift];
    }
    return (ob);
  }

    /// <summary>
    /// Sums bm_count over the non-null bitmaps of the set.
    /// </summary>
    public int Cdrom_bm_count(byte[][] bmap, int cnt) {
      int cn = 0;
      for (int i = 0; i < bmap.Length; i++) {
        if (bmap[i] != null) {
          cn += bm_count(bmap[i], cnt);
        }
      }
      return cn;
    }
    
    /// <summary>
    /// Deep copy of each bitmap in the set.
    /// </summary>
    public byte[][] Cdrom_bm_copy(byte[][] bmap,int cnt) {
      byte[][] b = new byte[bmap.Length][];
      for (int i = 0; i < bmap.Length; i++) {
        b[i] = new byte[bmap[i].Length];
        for (int j = 0; j < bmap[i].Length; j++) {
          b[i][j] = bmap[i][j];
        }
      }
      return b;
    }
    
    /// <summary>
    /// ANDs each pair of bitmaps in place, skipping any index where either is null; bmap1 must have
    /// at least as many entries as bmap.
    /// </summary>
    public void Cdrom_bm_and(byte[][] bmap, byte[][] bmap1, int cnt) {
      for (int i = 0; i < bmap.Length; i++) {
        if (bmap[i] != null && bmap1[i] != null) {
          bm_and(bmap[i], bmap1[i], cnt);
        }
      }
    }
    
    /// <summary>
    /// ORs each pair in place, with the same null skipping as the AND.
    /// </summary>
    public void Cdrom_bm_or(byte[][] bmap, byte[][] bmap1, int cnt) {
      for (int i = 0; i < bmap.Length; i++) {
        if (bmap[i] != null && bmap1[i] != null) {
          bm_or(bmap[i], bmap1[i], cnt);
        }
      }
    }
    
    /// <summary>
    /// Inverts each non-null bitmap over total[i] bits, or over all of its bits when total is null.
    /// </summary>
    public void Cdrom_bm_not(byte[][] bmap,int[] total) {
      for (int i = 0; i < bmap.Length; i++) {
        if (bmap[i] != null) {
          if (total != null) {
            bm_not(bmap[i], total[i]);
          } else {
            bm_not(bmap[i], bmap[i].Length * 8);
          }
        }
      }
    }

    /// <summary>
    /// Builds a bitmap of cnt / 8 + 1 bytes, enough for bits 0 to cnt. For each row it sets bit n -
    /// 1, where n is the 1-based number in the row's first field, so "1" sets bit 0 and "9" sets
    /// mask 0x01 of byte 1. bm_set drops numbers out of range.
    /// </summary>
    public byte[] MakeMapByStrings(string[][] dat,int cnt) {
      byte[] rt = new byte[(cnt / 8) + 1];
      for (int i = 0; i < dat.Length; i++) {
        int val = System.Convert.ToInt32(dat[i][0]) - 1;
        bm_set(rt, val);
      }
      return rt;
    }
  }
}
