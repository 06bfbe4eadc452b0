/*
 * Provides byte-array helpers. These cover little- and big-endian integer packing, fixed-width
 * string fields in code page 932, several byte-wise compare routines, bitmaps held in byte arrays
 * or MemoryStreams, gzip compression and a base-62 text form built by the nested PushByte class.
 * Sorted integer lists are stored in a compact stream: WriteByteInt and the
 * GetIntByte/AddIntByte/MakeIntByte writers emit one byte per value plus a 0xFF byte each time the
 * running base must grow by 254. GetIntArray and the SetIntByByte/AddIntByte/IncIntByByte readers
 * rebuild the values by adding 254 per 0xFF. Writers only move the base upward, so values must
 * arrive in ascending order. The bit-mask tables are instance fields filled by the constructor, so
 * every bitmap method needs a ByteFunc instance while the other helpers are static.
 */
using System;
using System.Text;
using System.IO;
using System.IO.Compression;
using quaneTro;
using valroVex;

namespace calriRio
{
	/// <summary>
	/// ゐ傔儔僋僔儑僯僊僼
	/// </summary>
	public class ByteFunc
	{
		/// <summary>
		/// Masks indexed by bit number, lowest bit first. Bit n of a map lives in byte n/8 under
		/// bc[n%8], so bit 10 is byte 1, mask 0x04. Every bm_* method uses this order.
		/// </summary>
		public byte[] bc = new byte[8] ;				// 朹僷僞乕儞
		/// <summary>
		/// The same masks in reverse, highest bit first, used only by the bmh_* methods. Bit 10
		/// there is byte 1, mask 0x20, so a map written through one family reads differently
		/// through the other.
		/// </summary>
		public byte[] hensu = new byte[8] ;				// 柍朹僷僞乕儞

		/// <summary>
		/// Masks for 16-bit words, used by bms_qus. Indices 0–7 walk the low byte from 0x80 down to
		/// 0x01, and indices 8–15 walk the high byte from 0x8000 down to 0x0100.
		/// </summary>
		public ushort[] shensu = new ushort[16] ;		// 柍朹

		/// <summary>
		/// R儞僗僩儔僋僞
		/// </summary>
		public ByteFunc()
		{
			// The tables are filled here per instance, so bitmap calls on a ByteFunc made with new
			// always see these masks.
			bc[0] = 0x01 ;
			bc[1] = 0x02 ;
			bc[2] = 0x04 ;
			bc[3] = 0x08 ;
			bc[4] = 0x10 ;
			bc[5] = 0x20 ;
			bc[6] = 0x40 ;
			bc[7] = 0x80 ;
			hensu[0] = 0x80 ;
			hensu[1] = 0x40 ;
			hensu[2] = 0x20 ;
			hensu[3] = 0x10 ;
			hensu[4] = 0x08 ;
			hensu[5] = 0x04 ;
			hensu[6] = 0x02 ;
			hensu[7] = 0x01 ;
			shensu[0] = 0x80 ;
			shensu[1] = 0x40 ;
			shensu[2] = 0x20 ;
			shensu[3] = 0x10 ;
			shensu[4] = 0x08 ;
			shensu[5] = 0x04 ;
			shensu[6] = 0x02 ;
			shensu[7] = 0x01 ;
			shensu[8] = 0x8000 ;
			shensu[9] = 0x4000 ;
			shensu[10] = 0x2000 ;
			shensu[11] = 0x1000 ;
			shensu[12] = 0x0800 ;
			shensu[13] = 0x0400 ;
			shensu[14] = 0x0200 ;
			shensu[15] = 0x0100 ;
		}


		/// <summary>
		/// byte楍偺斾妑
		/// </summary>
		/// <param name="b1">斾妑孮1</param>
		/// <param name="b2">斾妑孮2</param>
		/// <returns>
		///  0 : b1==b2
		///  1 : b1>b2
		/// -1 : b1<b2
		/// </returns>
		public static int Compare( byte[] b1, byte[] b2 )
		{
			// Unsigned lexicographic compare: the first differing byte decides. For example, {1,5}
			// against {1,3} returns 1 at index 1.
			for( int	i=0; i<b1.Length; i++ ) {
				if( i<b2.Length ) {
					if( b1[i]>b2[i] ) {
						return(1);
					} else if( b1[i]<b2[i] ) {
						return(-1);
					}
				} else {
					// b2 ran out while all shared bytes matched, so the longer b1 counts as
					// greater.
					return(1);
				}
			}
			// b1 is a proper prefix of b2, so it sorts first: {1,2} against {1,2,3} gives -1.
			if( b1.Length<b2.Length ) {
				return(-1);
			}
			return 0;
		}

		/// <summary>
		/// byte楍偺斾妑
		/// </summary>
		/// <param name="b1">斾妑孮1</param>
		/// <param name="b2">斾妑孮2</param>
		/// <returns>
		///  0 : b1==b2
		///  1 : b1>b2
		/// -1 : b1<b2
		/// </returns>
		public static int CompareL( byte[] b1, byte[] b2 )
		{
			// Same scan as Compare, but running out on either side returns 0. So {1,2} against
			// {1,2,3} is 0 here, while Compare gives -1.
			for( int	i=0; i<b1.Length; i++ ) {
				if( i<b2.Length ) {
					if( b1[i]>b2[i] ) {
						return(1);
					} else if( b1[i]<b2[i] ) {
						return(-1);
					}
				} else {
					return 0;
				}
			}
			if( b1.Length<b2.Length ) {
				return 0;
			}
			return 0;
		}

		/// <summary>
		/// byte楍偺斾妑
		/// </summary>
		/// <param name="b1">斾妑孮1</param>
		/// <param name="b2">斾妑孮2</param>
		/// <returns>
		///  0 : b1==b2
		///  1 : b1>b2
		/// -1 : b1<b2
		/// </returns>
		public static int Compare( byte[] b1, byte[] b2, int pos, int len )
		{
			// Compares all of b1 with the window of b2 that starts at pos and is len bytes long.
			// b2 needs at least pos plus min(len, b1.Length) bytes.
			for( int	i=0; i<b1.Length; i++ ) {
				if( i<len ) {
					if( b1[i]>b2[i+pos] ) {
						return(1);
					} else if( b1[i]<b2[i+pos] ) {
						return(-1);
					}
				} else {
					// b1 is longer than the window and matched all of it, so b1 is greater.
					return(1);
				}
			}
			// b1 matched fully but the window is longer, so b1 sorts first.
			if( b1.Length<len ) {
				return(-1);
			}
			return 0;
		}


		/// <summary>
		/// byte楍偺斾妑
		/// </summary>
		/// <param name="b1">斾妑孮1</param>
		/// <param name="b2">斾妑孮2</param>
		/// <returns>
		///  0 : b1==b2
		///  1 : b1>b2
		/// -1 : b1<b2
		/// </returns>
		public static int Compare( byte[] b1, int apos, int alen, byte[] b2, int pos, int len )
		{
			// Compares the window b1[apos..apos+alen) with b2[pos..pos+len). Shorter windows with
			// equal prefixes sort first.
			for( int	i=0; i<alen; i++ ) {
				if( i<len ) {
					if( b1[i+apos]>b2[i+pos] ) {
						return(1);
					} else if( b1[i+apos]<b2[i+pos] ) {
						return(-1);
					}
				} else {
					return(1);
				}
			}
			if( alen<len ) {
				return(-1);
			}
			return 0;
		}

		/// <summary>
		/// byte楍偺斾妑
		/// </summary>
		/// <param name="b1">斾妑孮1</param>
		/// <param name="b2">斾妑孮2</param>
		/// <returns>
		///  0 : b1==b2
		///  1 : b1>b2
		/// -1 : b1<b2
		/// </returns>
		public static int CompareInt( byte[] b1, byte[] b2, int pos )
		{
			// A null array sorts before any array, and two nulls are equal.
			if( b1==null ) {
				if( b2==null ) return 0;
				return -1;
			} else if( b2==null ) {
				return 1;
			}
			// Walks bytes 3 down to 0, the order of a little-endian 4-byte value, so this is an
			// unsigned integer compare. For example, 00 01 00 00 against FF 00 00 00 ties at
			// indices 3 and 2, then index 1 gives 1 > 0, so the result is 1 (256 > 255).
			for( int	i=3; i>-1; i-- ) {
				if( b1[i]>b2[i+pos] ) {
					return(1);
				} else if( b1[i]<b2[i+pos] ) {
					return(-1);
				}
			}
			return 0;
		}
		/// <summary>
		/// byte楍偺斾妑
		/// </summary>
		/// <param name="b1">斾妑孮1</param>
		/// <param name="b2">斾妑孮2</param>
		/// <returns>
		///  0 : b1==b2
		///  1 : b1>b2
		/// -1 : b1<b2
		/// </returns>
		public static int CompareInt( byte[] b1, byte[] b2 )
		{
			// Compares the first four bytes of both arrays.
			return CompareInt( b1, b2, 0 );
		}


		/// <summary>
		/// 惓悈悢抣傪4byte偺byte楍偵婰榐偡傞
		/// </summary>
		/// <param name="iVal">昤壙屔</param>
		/// <param name="b">byte楍</param>
		public static void SetInt( int val, byte[] b, int pos )
		{
			// Little-endian: 0x01020304 becomes 04 03 02 01 starting at pos. Negative values are
			// stored in two's complement, and SubInt reads them back.
			b[pos ] = (byte)val;
			b[pos+1] = (byte)(val>>8);
			b[pos+2] = (byte)(val>>16);
			b[pos+3] = (byte)(val>>24);
		}

		/// <summary>
		/// 惓悈悢抣傪8byte偺byte楍偵婰榐偡傞
		/// </summary>
		/// <param name="iVal">昤壙屔</param>
		/// <param name="b">byte楍</param>
		public static void SetLong( long val, byte[] b, int pos )
		{
			// Eight little-endian bytes, the inverse of SubLong.
			b[pos ] = (byte)val;
			b[pos+1] = (byte)(val>>8);
			b[pos+2] = (byte)(val>>16);
			b[pos+3] = (byte)(val>>24);
			b[pos+4] = (byte)(val>>32);
			b[pos+5] = (byte)(val>>40);
			b[pos+6] = (byte)(val>>48);
			b[pos+7] = (byte)(val>>56);
		}

		/// <summary>
		/// 惓悈悢抣傪4byte偺byte楍傛傝悈昗
		/// </summary>
		/// <param name="b">昗弌byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>昗弌屔</returns>
		public static int SubInt( byte[] b, int pos )
		{
			int c;
			try {
				// Rebuilds the value written by SetInt from the top byte down. Under default
				// unchecked arithmetic, FF FF FF FF comes back as -1.
				c  = (int)b[pos+3];
				c <<= 8 ; c += (int)b[pos+2];
				c <<= 8 ; c += (int)b[pos+1];
				c <<= 8 ; c += (int)b[pos];
			} catch( System.IndexOutOfRangeException ) {
				// When any of the four bytes lies outside b, the method returns -2 instead of
				// throwing.
				return -2;
			}
			return c;
		}

		/// <summary>
		/// 惓悈悢抣傪3byte偺byte楍傛傝悈昗
		/// </summary>
		/// <param name="b">昗弌byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>昗弌屔</returns>
		public static int SubInt3( byte[] b, int pos )
		{
			int c;
			try {
				// Three little-endian bytes, so the result is 0 to 16777215, or -2 when out of
				// range.
				c  = (int)b[pos+2];
				c <<= 8 ; c += (int)b[pos+1];
				c <<= 8 ; c += (int)b[pos];
			} catch( System.IndexOutOfRangeException ) {
				return -2;
			}
			return c;
		}

		/// <summary>
		/// 惓悈悢抣傪8byte偺byte楍傛傝悈昗
		/// </summary>
		/// <param name="b">昗弌byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>昗弌屔</returns>
		public static long SubLong( byte[] b, int pos )
		{
			long c;
			try {
				// Eight little-endian bytes, the inverse of SetLong. Out of range gives -2.
				c  = (long)b[pos+7];
				c <<= 8 ; c += (long)b[pos+6];
				c <<= 8 ; c += (long)b[pos+5];
				c <<= 8 ; c += (long)b[pos+4];
				c <<= 8 ; c += (long)b[pos+3];
				c <<= 8 ; c += (long)b[pos+2];
				c <<= 8 ; c += (long)b[pos+1];
				c <<= 8 ; c += (long)b[pos];
			} catch( System.IndexOutOfRangeException ) {
				return -2;
			}
			return c;
		}

		/// <summary>
		/// 惓悈悢抣傪4byte偺byte楍傛傝悈昗(network byte order)
		/// </summary>
		/// <param name="b">昗弌byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>昗弌屔</returns>
		public static int SubIntn( byte[] b, int pos )
		{
			int c;
			try {
				// Big-endian, most significant byte first: {0,0,1,2} gives 258.
				c  = (int)b[pos];
				c <<= 8 ; c += (int)b[pos+1];
				c <<= 8 ; c += (int)b[pos+2];
				c <<= 8 ; c += (int)b[pos+3];
			} catch( System.IndexOutOfRangeException ) {
				return -2;
			}
			return c;
		}


		/// <summary>
		/// 惓悈悢抣傪2byte偺byte楍傛傝悈昗
		/// </summary>
		/// <param name="b">昗弌byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>昗弌屔</returns>
		public static int SubShort( byte[] b, int pos )
		{
			int c;
			try {
				// Two little-endian bytes read as unsigned, 0 to 65535: {0x34,0x12} gives 4660.
				if( b[pos+1]<0 ) {
					c = 256 + (int)b[pos+1];
				} else {
					c = (int)b[pos+1];
				}
				c <<= 8 ;
				if( b[pos]<0 ) {
					c += 256 + (int)b[pos];
				} else {
					c += (int)b[pos];
				}
			} catch( System.IndexOutOfRangeException ) {
				return -2;
			}
			return c;
		}


		/// <summary>
		/// 惓悈悢抣傪2byte偺byte楍傛傝悈昗
		/// </summary>
		/// <param name="b">昗弌byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>昗弌屔</returns>
		public static int SubShortn( byte[] b, int pos )
		{
			int c;
			try {
				// Two bytes big-endian: {0x12,0x34} gives 4660.
				if( b[pos]<0 ) {
					c = 256 + (int)b[pos];
				} else {
					c = (int)b[pos];
				}
				c <<= 8 ;
				if( b[pos+1]<0 ) {
					c += 256 + (int)b[pos+1];
				} else {
					c += (int)b[pos+1];
				}
			} catch( System.IndexOutOfRangeException ) {
				return -2;
			}
			return c;
		}


		/// <summary>
		/// 惓悈悢抣傪2byte偺byte楍偵婰榐偡傞
		/// </summary>
		/// <param name="iVal">昤壙屔</param>
		/// <param name="b">byte楍</param>
		public static void SetShort( int val, byte[] b, int pos )
		{
			// Only the low 16 bits are kept. For example, 70000 (0x11170) is stored as 0x70,0x11
			// and reads back as 4464.
			b[pos  ] = (byte)val;
			b[pos+1] = (byte)(val>>8);
		}


		/// <summary>
		/// String濄婥掆偺挿偝傪昗弌偡傞
		/// </summary>
		/// <param name="s">String</param>
		/// <returns>掆偺挿偝</returns>
		public static int GetStringLength( String	ss )
		{
			// Counts bytes in code page 932, not characters, so the result can exceed ss.Length
			// for double-byte characters.
			byte[]		b = System.Text.Encoding.GetEncoding(932).GetBytes( ss );
			return b.Length;
		}



		/// <summary>
		/// String傪昗弌婡擻
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <param name="len">掆偺挿偝</param>
		/// <returns>昗弌偟偨String</returns>
		public static String SubString( byte[] b, int pos, int len, System.Text.Encoding enc )
		{
			String		c = "";
			// A null encoding falls back to Encoding.Default.
			if( enc==null ) {
				c = System.Text.Encoding.Default.GetString( b, pos, len );
			} else {
				c = enc.GetString( b, pos, len );
			}
			return c;
		}
		/// <summary>
		/// String傪昗弌婡擻
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <param name="len">掆偺挿偝</param>
		/// <returns>昗弌偟偨String</returns>
		public static String SubString( byte[] b, int pos, int len )
		{
			// Always decodes with Encoding.Default.
			System.Text.Encoding	enc = System.Text.Encoding.Default ;

			String		c = enc.GetString( b, pos, len );
			return c;
		}
		/// <summary>
		/// String傪昗弌婡擻
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <param name="len">掆偺挿偝</param>
		/// <returns>昗弌偟偨String</returns>
		public static String SubString( String	b, int pos, int len )
		{
			// pos and len count bytes of the code page 932 form, not characters, so the string is
			// cut at byte offsets.
			byte[]		c = System.Text.Encoding.GetEncoding(932).GetBytes( b );
			String		d = SubString( c, pos, len, System.Text.Encoding.GetEncoding(932) ) ;
			return d;
		}
		/// <summary>
		/// String傪昗弌婡擻
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <returns>昗弌偟偨String(posずoё)</returns>
		public static String SubString( String bss, int pos )
		{
			// Takes everything from byte pos to the end of the code page 932 form.
			int			blen = GetStringLength( bss );
			String		c = SubString( bss, pos, blen-pos );
			return c;
		}

		/// <summary>
		/// char傪昗弌婡擻
		/// </summary>
		/// <param name="char*">char</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <param name="len">掆偺挿偝</param>
		/// <returns>昗弌偟偨char</returns>
		public static String SubString(char[] cc, int pos, int len )
		{
			String		c = "";
			try {
				// Clamps to what remains. For example, with cc.Length 5, pos 3 and len 4, the else
				// branch takes 2 characters. Errors from bad arguments leave the empty string.
				if (pos+len < cc.Length) {
					c = new String(cc, pos, len);
				} else {
					int	i = cc.Length - pos ;
					if (i > 0) {
						c = new String(cc, pos, i);
					}
				}
			} catch( System.IndexOutOfRangeException ) {
			} catch( System.NullReferenceException ) {
			}
			return c;
		}

		/// <summary>
		/// byte傪SET婡擻
		/// </summary>
		/// <param name="char*">char</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <returns></returns>
		public static void SetByte( byte s, byte[] b, int pos )
		{
			// A position at or past the end is ignored rather than written.
			if( pos<b.Length ) {
				b[pos] = s;
			}
		}

		/// <summary>
		/// byte楍傪SET婡擻
		/// </summary>
		/// <param name="byte[]">byte楍</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <param name="len">掆偺挿偝</param>
		/// <returns></returns>
		public static void SetByte( byte[] s, byte[] b, int pos, int len )
		{
			// Writes a fixed-width field of len bytes. Source bytes are copied first and zeros
			// fill the rest, so s {1,2} with len 4 writes 1,2,0,0. Positions past the end of b are
			// skipped.
			for( int i=0; i<len; i++ ) {
				if( pos+i<b.Length ) {
					if( i<s.Length ) {
						b[pos+i] = s[i];
					} else {
						b[pos+i] = 0x0;
					}
				}
			}
		}


		/// <summary>
		/// byte楍傪SET婡擻
		/// </summary>
		/// <param name="byte[]">byte楍</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <param name="len">掆偺挿偝</param>
		/// <returns></returns>
		public static void SetByte( byte[] s, int spos, byte[] b, int pos, int len )
		{
			// Same fixed-width write, reading the source from spos. Zeros fill once the source
			// runs out.
			for( int i=0; i<len; i++ ) {
				if( pos+i<b.Length ) {
					if( i+spos<s.Length ) {
						b[pos+i] = s[i+spos];
					} else {
						b[pos+i] = 0x0;
					}
				}
			}
		}


		/// <summary>
		/// byte楍傪String偱SET婡擻(挿偝傊偨敾掕)
		/// </summary>
		/// <param name="char*">char</param>
		/// <param name="pos">0宍幃偺byte楍偵偍偄偰偺強弌婎揰</param>
		/// <param name="len">掆偺挿偝</param>
		/// <param name="ss">掆偺挿偝傛傝抁偐偭偨帪偼嫮惂揑偵側傜偡</param>
		/// <returns></returns>
		public static void SetString(  byte[] s, byte[] b, int pos, int len, byte ss )
		{
			// Fixed-width field padded with ss: s {0x41} with len 3 and ss 0x20 writes 41 20 20. A
			// source longer than len is cut at len bytes.
			for( int i=0; i<len; i++ ) {
				if( pos+i<b.Length ) {
					if( i<s.Length ) {
						b[pos+i] = s[i];
					} else {
						b[pos+i] = ss;
					}
				}
			}
		}

		public static void SetString(  byte[] s, byte[] b, int pos, int len )
		{
			// Pads the field with zero bytes.
			SetString( s, b, pos, len, 0x0 ) ;
		}

		public static void SetString( string s, byte[] b, int pos, int len )
		{
			// Encodes the text in code page 932 before writing the zero-padded field.
			byte[] bb = System.Text.Encoding.GetEncoding(932).GetBytes( s );
			SetString( bb, b, pos, len, 0x0 ) ;
		}

		public static void SetString( string s, byte[] b, int pos, int len, byte ss )
		{
			// Code page 932 text with a caller-chosen pad byte.
			byte[] bb = System.Text.Encoding.GetEncoding(932).GetBytes( s );
			SetString( bb, b, pos, len, ss ) ;
		}

		public static void SetString( string s, byte[] b, int pos, int len, System.Text.Encoding enc )
		{
			// Caller-chosen encoding with zero padding.
			byte[] bb = enc.GetBytes( s );
			SetString( bb, b, pos, len, 0x0 ) ;
		}
		public static void SetString( string s, byte[] b, int pos, int len, byte ss, System.Text.Encoding enc )
		{
			// Caller-chosen encoding and pad byte.
			byte[] bb = enc.GetBytes( s );
			SetString( bb, b, pos, len, ss ) ;
		}

		/// <summary>
		/// byte楍偵String偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="bs">byte楍</param>
		/// <param name="cs1">斾妑傪峴偆String</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		///  1 : (bs!=null) && (cs1==null)
		/// -1 
		/// </returns>
		public static int Strcmp( byte[] bs, String	cs1 )
		{
			// Either argument being null returns -1.
			if( bs==null ) {
				return(-1);
			} else if( cs1==null ) {
				return(-1);
			}
			byte[]		bss = System.Text.Encoding.GetEncoding(932).GetBytes( cs1 );
			int			len = bs.Length ;
			int			len1 = bss.Length ;
			int			maxlen = len ;
			if( len1>len ) {
				maxlen = len1 ;
			}
			// Scans up to the longer length so the shorter side can be detected. Unsigned byte
			// order decides at the first difference.
			for( int	j=0; j<maxlen; j++ ) {
				// bs ended first with an equal prefix, so bs sorts first.
				if( j==len ) {
					return(-1);
				} else if( j==len1 ) {
					return(1);
				}
				if( bs[j]<bss[j] ) {
					return(-1);
				} else if( bs[j]>bss[j] ) {
					return(1);
				}
			}
			return 0;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆String</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		///  1 : (cs1!=null) && (cs==null)
		/// -1 : (cs!=null) && (cs1==null)
		/// </returns>
		public static int Strcmp( String cs, String cs1 )
		{
			if( cs==null ) {
				return(-1);
			} else if( cs1==null ) {
				return(-1);
			}
			byte[]		bss = System.Text.Encoding.GetEncoding(932).GetBytes( cs );
			// Encodes cs in code page 932 and reuses the byte-array compare.
			int		    rs = Strcmp( bss, cs1 );
			return rs;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆抙(綪敾掕)</param>
		/// <param name="hlen">斾妑挿</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		/// </returns>
		public static int Strncmp( String cs, String cs1, int hlen)
		{
			// Compares only the first hlen bytes of both code page 932 forms, with no null check.
			// If both end at the same index before hlen, the bs check comes first and returns -1.
			// For example, "AB" against "AB" with hlen 5 gives -1, while hlen 2 gives 0.
			byte[]		bss = System.Text.Encoding.GetEncoding(932).GetBytes( cs );
			byte[]		bss1 = System.Text.Encoding.GetEncoding(932).GetBytes( cs1 );
			int			len = bss.Length ;
			int			len1 = bss1.Length ;
			for(int	j=0; j<hlen; j++ ) {
				if( j==len ) {
					return(-1);
				} else if( j==len1 ) {
					return(1);
				}
				if( bss[j]<bss1[j] ) {
					return(-1);
				} else if( bss[j]>bss1[j] ) {
					return(1);
				}
			}
			return 0;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆抙(綪敾掕)</param>
		/// <param name="hlen">斾妑挿</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		/// </returns>
		public static int Strncmp( byte[] bs, String cs1, int hlen)
		{
			if( bs==null ) {
				return(-1);
			} else if( cs1==null ) {
				return(-1);
			}
			byte[]		bss1 = System.Text.Encoding.GetEncoding(932).GetBytes( cs1 );
			// Same bounded compare with bs already in bytes. Null on either side returns -1.
			int	        len  = bs.Length ;
			int			len1 = bss1.Length ;
			for(int	j=0; j<hlen; j++ ) {
				if( j==len ) {
					return(-1);
				} else if( j==len1 ) {
					return(1);
				}
				if( bs[j]<bss1[j] ) {
					return(-1);
				} else if( bs[j]>bss1[j] ) {
					return(1);
				}
			}
			return 0;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆抙(綪敾掕)</param>
		/// <param name="hlen">斾妑挿</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		/// </returns>
		public static int Strncmp( byte[] bs, int bss, String cs1, int hlen)
		{
			if( bs==null ) {
				return(-1);
			} else if( cs1==null ) {
				return(-1);
			}
			byte[]		bss1 = System.Text.Encoding.GetEncoding(932).GetBytes( cs1 );
			// len is the count of bytes left after offset bss, so the scan starts at bs[bss].
			int	        len  = bs.Length-bss ;
			int			len1 = bss1.Length ;
			for(int	j=0; j<hlen; j++ ) {
				if( j==len ) {
					return(-1);
				} else if( j==len1 ) {
					return(1);
				}
				if( bs[j+bss]<bss1[j] ) {
					return(-1);
				} else if( bs[j+bss]>bss1[j] ) {
					return(1);
				}
			}
			return 0;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆抙(綪敾掕)</param>
		/// <param name="hlen">斾妑挿</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		/// </returns>
		public static int Strncmp( byte[] bs, byte[] bs1, int hlen)
		{
			if( bs==null ) {
				return(-1);
			} else if( bs1==null ) {
				return(-1);
			}
			// Bounded compare of two byte arrays, first hlen bytes only.
			int	        len  = bs.Length ;
			int			len1 = bs1.Length ;
			for(int	j=0; j<hlen; j++ ) {
				if( j==len ) {
					return(-1);
				} else if( j==len1 ) {
					return(1);
				}
				if( bs[j]<bs1[j] ) {
					return(-1);
				} else if( bs[j]>bs1[j] ) {
					return(1);
				}
			}
			return 0;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆抙(綪敾掕)</param>
		/// <param name="hlen">斾妑挿</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		/// </returns>
		public static int Strncmp( byte[] bs, int bss, byte[] bs1, int hlen)
		{
			if( bs==null ) {
				return(-1);
			} else if( bs1==null ) {
				return(-1);
			}
			// Starts at bs[bss]. len counts only the remaining bytes of bs.
			int	        len  = bs.Length-bss ;
			int			len1 = bs1.Length ;
			for(int	j=0; j<hlen; j++ ) {
				if( j==len ) {
					return(-1);
				} else if( j==len1 ) {
					return(1);
				}
				if( bs[j+bss]<bs1[j] ) {
					return(-1);
				} else if( bs[j+bss]>bs1[j] ) {
					return(1);
				}
			}
			return 0;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?(戝暥帤彫暥帤姷傢偢)
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆String</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		///  1 : (cs1!=null) && (cs==null)
		/// -1 : (cs!=null) && (cs1==null)
		/// </returns>
		public static int Stricmp( String cs, String cs1 )
		{
			// Lower-cases both strings with the current culture before the byte compare, so "ABC"
			// and "abc" give 0.
			String		csl = cs.ToLower() ;
			String		cs1l = cs1.ToLower() ;
			int			rs = Strcmp( csl, cs1l );
			return rs;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?(戝暥帤彫暥帤姷傢偢)
		/// </summary>
		/// <param name="cs">byte楍</param>
		/// <param name="cs1">斾妑傪峴偆String</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		///  1 : (cs1!=null) && (cs==null)
		/// -1 : (cs!=null) && (cs1==null)
		/// </returns>
		public static int Stricmp( byte[] bs, String cs1 )
		{
			// Decodes bs with Encoding.Default, lower-cases it, then Strcmp re-encodes it in code
			// page 932.
			Encoding	enc = Encoding.Default ;
			String		css = enc.GetString(bs);
			String		csl = css.ToLower() ;
			String		cs1l = cs1.ToLower() ;
			int			rs = Strcmp( csl, cs1l );
			return rs;
		}

		/// <summary>
		/// String楍偵String偼娷傑傟傑偡偐?(戝暥帤彫暥帤姷傢偢)
		/// </summary>
		/// <param name="char*">String</param>
		/// <param name="cs1">斾妑傪峴偆抙(綪敾掕)</param>
		/// <param name="hlen">斾妑挿</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		/// </returns>
		public static int Strnicmp( String cs, String cs1, int hlen)
		{
			// Case-insensitive form of the bounded string compare.
			String		csl = cs.ToLower() ;
			String		cs1l = cs1.ToLower() ;
			int			rs = Strncmp( csl, cs1l, hlen );
			return rs;
		}

		/// <summary>
		/// char楍偵char楍偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="bs">char*</param>
		/// <param name="cs1">斾妑傪峴偆char*</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		///  1 : cs1 偑娷傑傟側偄(bs<cs1)
		/// -1 : s1 偑娷傑傟側偄(bs>cs1)
		/// </returns>
		public static int Strbcmp( String cs, int b, String cs1, int b1)
		{
			// Compares cs from byte b against cs1 from byte b1, both in code page 932.
			byte[]		bss = System.Text.Encoding.GetEncoding(932).GetBytes( cs );
			byte[]		bss1 = System.Text.Encoding.GetEncoding(932).GetBytes( cs1 );
			int			len = bss.Length ;
			int			len1 = bss1.Length ;
			// An empty cs1 matches any cs and returns 0.
			if( cs1=="" ) {
				return(0);
			}
			int			maxlen = len ;
			if( len1>len ) {
				maxlen = len1 ;
			}
			for( int	j=0; j<maxlen; j++ ) {
				// Running off the end of cs returns -1, and running off cs1 returns 1. The cs
				// check comes first.
				if( j+b==len ) {
					return(-1);
				} else if( j+b1==len1 ) {
					return(1);
				}
				if( bss[j+b]<bss1[j+b1] ) {
					return(-1);
				} else if( bss[j+b]>bss1[j+b1] ) {
					return(1);
				}
			}
			return 0;
		}


		/// <summary>
		/// char楍偵char楍偼娷傑傟傑偡偐?
		/// </summary>
		/// <param name="bs">char*</param>
		/// <param name="cs1">斾妑傪峴偆char*</param>
		/// <param name="hlen">斾妑挿</param>
		/// <returns>
		///  0 : cs1 偑娷傑傟傞
		///  1 : cs1 偑娷傑傟側偄(bs<cs1)
		/// -1 : s1 偑娷傑傟側偄(bs>cs1)
		/// </returns>
		public static int Strnbcmp( String cs, int b, String cs1, int b1, int hlen)
		{
			byte[]		bss = System.Text.Encoding.GetEncoding(932).GetBytes( cs );
			byte[]		bss1 = System.Text.Encoding.GetEncoding(932).GetBytes( cs1 );
			int			len = bss.Length ;
			int			len1 = bss1.Length ;
			// A negative start in cs returns -1 before any byte is read.
			if( b<0 ) {
				return(-1);
			}
			// An empty cs1 matches regardless of hlen.
			if( cs1=="" ) {
				return(0);
			}
			for(int	j=0; j<hlen; j++ ) {
				if( j+b==len ) {
					return(-1);
				} else if( j+b1==len1 ) {
					return(1);
				}
				if( bss[j+b]<bss1[j+b1] ) {
					return(-1);
				} else if( bss[j+b]>bss1[j+b1] ) {
					return(1);
				}
			}
			return 0;
		}

		/// <summary>
		/// byte楍傪Short偵偟偰曉偡
		/// </summary>
		/// <param name="cs">byte楍</param>
		public static int imgSubShort( byte[] iss, int spos, int inbf )
		{
			int		ix = 0;
			// inbf 0 selects little-endian; any other value selects big-endian.
			if( inbf==0 ) {
				ix = SubShort( iss, spos );
			} else {
				ix = SubShortn( iss, spos );
			}
			return( ix );
		}

		/// <summary>
		/// byte楍傪Int偵偟偰曉偡
		/// </summary>
		/// <param name="cs">byte楍</param>
		public static int imgSubInt( byte[] iss, int spos, int inbf )
		{
			int		ix = 0;
			// Same byte-order switch for 4-byte values.
			if( inbf==0 ) {
				ix = SubInt( iss, spos );
			} else {
				ix = SubIntn( iss, spos );
			}
			return( ix );
		}

		/// <summary>
		/// byte楍偺1byte傪Int偵偟偰曉偡
		/// </summary>
		/// <param name="b">byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>
		///  昗弌byte(byte楍掆曗偊)
		/// -1 堦抲摦偒偡偓
		/// </returns>
		public static int SubByte( byte[] b, int pos )
		{
			// Returns the byte as 0–255, or -1 when pos is at or past the end.
			int		c = -1;
			if( pos<b.Length ) {
				c = (int)b[pos];
			}
			return c;
		}
		public static void SubByte( byte[] val, byte[] b, int pos, int len )
		{
			// Copies len bytes from b[pos] into val with no bounds checks. Both arrays must be
			// large enough.
			for( int i=0; i<len; i++ ) {
				val[i] = b[i+pos] ;
			}
		}
		public static void SubByte( byte[] val, int vpos, byte[] b, int bpos, int len )
		{
			// Offset form of the copy: b[bpos..] goes into val[vpos..].
			for( int i=0; i<len; i++ ) {
				val[i+vpos] = b[i+bpos] ;
			}
		}
		public static byte[] SubByte( byte[] b, int pos, int len )
		{
			// Returns a new array holding b[pos..pos+len).
			byte[]	val = new byte[len];
			for( int i=0; i<len; i++ ) {
				val[i] = b[i+pos] ;
			}
			return(val);
		}

		/// <summary>
		/// byte楍偺1byte傪Int偵偟偰曉偡
		/// </summary>
		/// <param name="b">byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>
		///  昗弌byte(byte楍掆曗偊)
		/// -1 堦抲摦偒偡偓
		/// </returns>
		public static int imgSubByte( byte[] rbuf, sbyte[] buffer, int pos, int len )
		{
			for( int i=0; i<len; i++ ) {
				// Each sbyte is reinterpreted as its two's-complement byte, so -1 becomes 255.
				// Always returns 0.
				rbuf[i] = (byte)buffer[pos+i] ;
			}
			return( 0 );
		}
		public static int imgSubByte( byte[] rbuf, int bpos, sbyte[] buffer, int pos, int len )
		{
			for( int i=0; i<len; i++ ) {
				// Same conversion, writing from rbuf[bpos].
				rbuf[i+bpos] = (byte)buffer[pos+i] ;
			}
			return( 0 );
		}


		/// <summary>
		/// byte楍偺僐僺乕
		/// </summary>
		/// <param name="c1">byte楍1</param>
		/// <param name="c2">byte楍2</param>
		/// <returns>byte楍1+byte楍2恵偪傚側廆曄屻byte楍</returns>
		public static byte[] addByte( byte[] c1, byte[] c2 )
		{
			byte[]	c = null;
			int	i;

			// A null c1 yields a copy of c2. Otherwise the result is c1 followed by c2 in a new
			// array.
			if( c1==null ) {
				c = new byte[c2.Length];
				for( i=0; i<c2.Length; i++ ) {
					c[i] = c2[i];
				}
			} else {
				// The result is sized for both arrays; c2's bytes start right after c1's.
				c = new byte[c1.Length+c2.Length];
				for( i=0; i<c1.Length; i++ ) {
					c[i] = c1[i];
				}
				for( i=0; i<c2.Length; i++ ) {
					c[i+c1.Length] = c2[i];
				}
			}
			return c;
		}

		/// <summary>
		/// byte楍偺僐僺乕
		/// </summary>
		/// <param name="c1">byte楍1</param>
		/// <param name="s2">String2</param>
		/// <returns>byte楍1+byte楍2恵偪傚側廆曄屻byte楍</returns>
		public static byte[] addByte( byte[] c1, String s2 )
		{
			byte[]	c2;
			// The string side is encoded in code page 932 before joining.
			c2 = System.Text.Encoding.GetEncoding(932).GetBytes( s2 );
			return addByte( c1, c2 );
		}

		/// <summary>
		/// byte楍偺僐僺乕
		/// </summary>
		/// <param name="s1">String1</param>
		/// <param name="c1">byte楍2</param>
		/// <returns>byte楍1+byte楍2恵偪傚側廆曄屻byte楍</returns>
		public static byte[] addByte( String s1, byte[] c2 )
		{
			byte[]	c1;
			c1 = System.Text.Encoding.GetEncoding(932).GetBytes( s1 );
			return addByte( c1, c2 );
		}

		/// <summary>
		/// byte楍偺僐僺乕
		/// </summary>
		/// <param name="s1">String1</param>
		/// <param name="s2">String2</param>
		/// <returns>byte楍1+byte楍2恵偪傚側廆曄屻byte楍</returns>
		public static byte[] addByte( String s1, String s2 )
		{
			byte[]	c1;
			byte[]	c2;
			c1 = System.Text.Encoding.GetEncoding(932).GetBytes( s1 );
			c2 = System.Text.Encoding.GetEncoding(932).GetBytes( s2 );
			return addByte( c1, c2 );
		}

		/// <summary>
		/// byte楍偺偄偪偽傫屻傠偵byte傪捛壛偡傞
		/// </summary>
		/// <param name="c1">byte楍1</param>
		/// <param name="b2">byte</param>
		/// <returns>byte楍1+byte1恵偪傚側廆曄屻byte楍</returns>
		public static byte[] addByte( byte[] c1, byte b2 )
		{
			// Wraps the single byte so the array join appends it at the end.
			byte[]	cc2 = new byte[1];
			cc2[0] = b2;
			return addByte( c1, cc2 );
		}

		/// <summary>
		/// byte楍偺僐僺乕
		/// </summary>
		/// <param name="c1">byte楍1</param>
		/// <param name="s2">String2</param>
		/// <returns>byte楍1+byte楍2恵偪傚側廆曄屻byte楍</returns>
		public static byte[] addBrank( byte[] c1, int	bm )
		{
			byte[]	b;
			int		i;
			// Pads to bm bytes with 0x20. For example, {0x41} with bm 3 gives 41 20 20, and null
			// gives bm bytes of 0x20.
			if( c1!=null ) {
				if( c1.Length<bm ) {
					b = new byte[bm];
					for( i=0; i<c1.Length; i++ ) {
						b[i] = c1[i];
					}
					for( i=0; i<bm-c1.Length; i++ ) {
						b[i+c1.Length] = 0x20;
					}
				} else {
					// An array already bm bytes or longer is returned as the same instance,
					// neither copied nor cut.
					return c1;
				}
			} else {
				b = new byte[bm];
				for( i=0; i<bm; i++ ) {
					b[i] = 0x20;
				}
			}
			return b;
		}

		public static byte[] addChar( byte[] c1, int bm )
		{
			// Pads with zero bytes.
			byte[]	b = addChar( c1, bm, 0x0 );
			return b;
		}
		/// <summary>
		/// Same padding as addBrank with a chosen fill byte. Arrays already long enough come back
		/// as the same instance.
		/// </summary>
		public static byte[] addChar( byte[] c1, int bm, byte bb )
		{
			byte[]	b;
			int		i;
			if( c1!=null ) {
				if( c1.Length<bm ) {
					b = new byte[bm];
					for( i=0; i<c1.Length; i++ ) {
						b[i] = c1[i];
					}
					for( i=0; i<bm-c1.Length; i++ ) {
						b[i+c1.Length] = bb;
					}
				} else {
					return c1;
				}
			} else {
				b = new byte[bm];
				for( i=0; i<bm; i++ ) {
					b[i] = bb;
				}
			}
			return b;
		}
		/// <summary>
		/// String偐傜byte楍傪怳傞
		/// </summary>
		/// <param name="ss">String</param>
		/// <returns>byte楍</returns>
		public static byte[] newByte( String ss )
		{
			// Code page 932 bytes of the string.
			byte[]		b = System.Text.Encoding.GetEncoding(932).GetBytes( ss );
			return b;
		}
		public static byte[] newByte( byte[] ss )
		{
			// Returns a copy of the array, or null for null.
			byte[]		b = null;
			if( ss!=null ) {
				b = new byte[ss.Length];
				for( int	i=0; i<ss.Length; i++ ) {
					b[i] = ss[i];
				}
			}
			return b;
		}



		/// <summary>
		/// byte楍偺僐僺乕
		/// </summary>
		/// <param name="c1">byte楍1</param>
		/// <param name="c2">byte楍2</param>
		/// <returns>byte楍1+byte楍2恵偪傚側廆曄屻byte楍</returns>
		public static byte[] AddOver( byte[] ms, byte[] ms1 )
		{
			// The result has ms1.Length bytes: ms first, then ms1 from its start until full. For
			// example, ms {A,B} and ms1 {1,2,3,4} give {A,B,1,2}.
			byte[]	b = new byte[ms1.Length];
			int i;
			for( i=0; i<ms.Length; i++ ) {
				b[i] = ms[i];
			}
			for( i=ms.Length; i<ms1.Length; i++ ) {
				b[i] = ms1[i-ms.Length];
			}
			return b;
		}

		/// <summary>
		/// bytel楍傪16恑悢
		/// </summary>
		/// <param name="rb">byte楍</param>
		/// <returns>16恑悢幃</returns>
		public static String ToString( byte[] rb )
		{
			// Two uppercase hex digits per byte, with a leading zero added for values under 16, so
			// {0x0A,0xFF} becomes "0AFF".
			WsString		ws = new WsString();
			for( int i=0; i<rb.Length; i++ ) {
				String		c = rb[i].ToString("X");
				if( c.Length==1 ) {
					c = "0"+c;
				}
				ws.Write(c);
			}
			String	sss = ws.GetString();
			return sss;
		}

		/// <summary>
		/// bytel楍傪16恑悢乮String傪byte楍偵乯
		/// </summary>
		/// <param name="String">String</param>
		/// <returns>byte楍</returns>
		public static byte[] ToByte( String line )
		{
			// Parses hex digit pairs. A trailing odd character is ignored because the array holds
			// Length/2 bytes.
			byte[] rb = new byte[line.Length/2];
			for( int i=0; i<rb.Length*2; i+=2 ) {
				rb[i/2] = Convert.ToByte( line.Substring( i, 2 ), 16 );
			}
			return rb;
		}

		/// <summary>
		/// byte楍傪62悢乮 0伜9 btm伂btm-1 BTM尐暥帤(廫}庤侾億僀僪) #へ?乯
		/// </summary>
		/// <param name="rb">byte楍幃</param>
		/// <returns></returns>
		public static String ToString62( byte[] rb )
		{
			PushByte		pb = new PushByte();
			for( int i=0; i<rb.Length; i++ ) {
				// Each byte becomes its high and low nibble; both branches push the same two
				// nibbles. PushByte turns every four nibbles into three base-62 characters.
				if( rb[i]>15 ) {
					pb.Add(rb[i]/16);
					pb.Add(rb[i]%16);
				} else {
					pb.Add(0);
					pb.Add((int)rb[i]);
				}
			}
			// GetString flushes any partial group and closes the PushByte, which is used once.
			String	sss = pb.GetString();
			return sss;
		}

		/// <summary>
		/// 62悢乮 0伜9 bytem伂btm-1 BTM尐暥帤(廫}庤侾億僀僪) #へ?乯byte楍傪 byte楍偵曄姺偡傞
		/// </summary>
		/// <param name="line">62悢文幃String</param>
		/// <returns>byte楍</returns>
		public static byte[] ToByte62( String line )
		{
			PushByte		pb = new PushByte();
			// Feeds each character to PushByte. Base-62 digits become data, and '#' tells GetByte
			// to drop the padding byte.
			char[]			vc = line.ToCharArray() ;
			for( int i=0; i<vc.Length; i++ ) {
				pb.Add(vc[i]);
			}
			byte[]	 rb = pb.GetByte();
			return rb;
		}



		/// <summary>
		/// byte楍偺僐僺乕
		/// </summary>
		/// <param name="c1">byte楍1</param>
		/// <param name="c2">byte楍2</param>
		/// <returns>byte楍1+byte楍2恵偪傚側廆曄屻byte楍</returns>
		public static byte[] CopyByte( byte[] map )
		{
			// Copy of map with the same length.
			byte[]	nmap = new byte[map.Length];
			for( int i=0; i< map.Length; i++ ) {
				nmap[i] = map[i];
			}
			return nmap;
		}

		/// <summary>
		/// 惓悈悢抣攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] GetIntByte( byte[] rb, int minpos )
		{
			// Reads rb as a list stream, adding 254 per 0xFF, and writes every value plus minpos
			// into a new stream with its own 254-step base.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			byte[]	cs = new byte[1];
			int		timc = 0 ;
			int		rp = 254 ;
			for( int i=0; i<rb.Length; i+=1) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				// A 0xFF byte only raises the base and carries no value.
				if( rb[i]==0xff ) {				// 255偺帪偼
					timc += 254;
				} else {
					// The stored value is the byte plus the base, shifted up by minpos before
					// re-encoding.
					int		j = rb[i] + timc + minpos;
					int		td = 0;
					while( td==0 ) {
						// Emit 0xFF until the value fits under the current limit, then store value
						// % 254. For example, 300 with rp 254 writes FF, raises rp to 508, then
						// writes 46.
						if( j < rp ) {
							cs[0] = (byte)(j % 254);
							ms.WriteByte( cs[0] );
							td = 1;
						} else {
							cs[0] = 0xff;
							ms.WriteByte( cs[0] );
							rp += 254;
						}
					}
				}
			}
			ms.Flush();
			byte[] rb1 = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( rb1, 0, (int)ms.Length );
			ms.Close();
			return rb1;
		}
		/// <summary>
		/// 惓悈悢抣攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] GetIntByteByte( byte[] rb )
		{
			// Encodes 4-byte little-endian integers with no offset.
			byte[] rb1 = GetIntByteByte( rb, 0 );
			return rb1;
		}

		/// <summary>
		/// 惓悈悢抣攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] GetIntByteByte( byte[] rb, int minpos )
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			int		rp = 254 ;
			// rb is read as consecutive little-endian 4-byte ints. Each int plus minpos goes
			// through WriteByteInt, so ascending input gives a decodable stream.
			for( int i=0; i<rb.Length; i+=4) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				int		j = SubInt( rb, i ) + minpos;
				WriteByteInt( j, ref rp, ms );
			}
			ms.Flush();
			byte[] rb1 = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( rb1, 0, (int)ms.Length );
			ms.Close();
			return rb1;
		}


		/// <summary>
		/// 惓悈悢抣攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔人System.Collections.ArrayList</returns>
		public static byte[] GetIntByte( System.Collections.ArrayList objs, int minpos )
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			byte[]	cs = new byte[1];
			int		timc = 0 ;
			// Each list entry must be an int. The value minus minpos is stored, so decoding with
			// the same minpos restores the originals.
			for( int i=0; i< objs.Count; i++ ) {
				int			j = (int)objs[i] - minpos;
				int			td = 0;
				while( td==0 ) {
					// (timc+1)*254 is the current limit. It only rises, so entries must be
					// ascending after the shift.
					if( j < (timc+1)*254 ) {
						cs[0] = (byte)(j % 254);
						ms.WriteByte( cs[0] );
						td = 1;
					} else {
						cs[0] = 0xff;
						ms.WriteByte( cs[0] );
						timc++;
					}
				}
			}
			ms.Flush();
			byte[] rb1 = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( rb1, 0, (int)ms.Length );
			ms.Close();
			return rb1;
		}

		/// <summary>
		/// byte偺僗僩儕乕儉偐傜攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns></returns>
		public static void SetIntByByte( BmFunc bmf, byte[] rb )
		{
			SetIntByByte( bmf, rb, 0 ) ;
		}
		public static void SetIntByByte( BmFunc bmf, byte[] rb, int minpos )
		{
			// Decodes a list stream. For example, bytes 03 FF 2E give 3, then the base becomes
			// 254, then 46+254 = 300. Each value plus minpos goes to bmf.Set.
			int		timc = 0;
			for( int i=0; i< rb.Length; i++ ) {
				if( rb[i]==0xff ) {
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					bmf.Set( j + minpos );
				}
			}
		}


		/// <summary>
		/// byte偺僗僩儕乕儉偐傜攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns></returns>
		public static void SetIntByByte( System.Collections.ArrayList ar, byte[] rb )
		{
			SetIntByByte( ar, rb, 0 ) ;
		}
		public static void SetIntByByte( System.Collections.ArrayList ar, byte[] rb, int minpos )
		{
			// Same decoding, appending each value plus minpos to the ArrayList.
			int		timc = 0;
			for( int i=0; i< rb.Length; i++ ) {
				if( rb[i]==0xff ) {
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					ar.Add( j + minpos );
				}
			}
		}

		/// <summary>
		/// byte偺僗僩儕乕儉偐傜攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns></returns>
		public static void SetIntByByte( MyArray ar, byte[] rb )
		{
			SetIntByByte( ar, rb,0 ) ;
		}
		public static void SetIntByByte( MyArray ar, byte[] rb, int minpos )
		{
			// Same decoding, passing each value plus minpos to ar.IncAdd.
			int		timc = 0;
			for( int i=0; i< rb.Length; i++ ) {
				if( rb[i]==0xff ) {
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					ar.IncAdd( j + minpos );
				}
			}
		}

		/// <summary>
		/// byte偺僗僩儕乕儉偐傜攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns></returns>
		public static void AddIntByByte( MyArray ar, byte[] rb )
		{
			AddIntByByte( ar,rb,0 ) ;
		}
		public static void AddIntByByte( MyArray ar, byte[] rb, int minpos )
		{
			// Same decoding, passing each value plus minpos to ar.Add.
			int		timc = 0;
			for( int i=0; i< rb.Length; i++ ) {
				if( rb[i]==0xff ) {
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					ar.Add( j + minpos );
				}
			}
		}

		/// <summary>
		/// byte偺僗僩儕乕儉偐傜攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns></returns>
		public static void IncIntByByte( MyArray ar, byte[] rb )
		{
			IncIntByByte( ar,rb,0 ) ;
		}
		public static void IncIntByByte( MyArray ar, byte[] rb, int minpos )
		{
			// Same decoding as SetIntByByte for MyArray, through IncAdd.
			int		timc = 0;
			for( int i=0; i< rb.Length; i++ ) {
				if( rb[i]==0xff ) {
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					ar.IncAdd( j + minpos );
				}
			}
		}

		/// <summary>
		/// 攞摟byte楍
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static System.IO.MemoryStream GetIntByte( int bcnt, byte[] rb, int minpos )
		{
			// Builds a bitmap stream of bcnt zero bytes and sets the bit of each decoded value
			// plus minpos. Bits use the low-bit-first order of bm_set.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			byte[]		cs = new byte[bcnt];
			ms.Write( cs, 0, cs.Length );
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			// A local instance supplies the mask tables that the static method lacks.
			ByteFunc	bmf = new ByteFunc();
			int		timc = 0;
			for( int i=0; i< rb.Length; i+=1) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				if( rb[i]==0xff ) {				// 255偺帪偼
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					// bm_set seeks on its own, and out-of-range bits are swallowed by its catch.
					bmf.bm_set( ms, j + minpos );
				}
			}
			return ms;
		}
		public static System.IO.MemoryStream GetIntByte( int bcnt, byte[] rb )
		{
			System.IO.MemoryStream ms = GetIntByte( bcnt, rb, 0 );
			return ms;
		}

		/// <summary>
		/// byte楍偺攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔人int楍</returns>
		public static System.Collections.ArrayList GetIntArray( byte[] rb, int minpos )
		{
			// Decodes a list stream into an ArrayList of ints, each plus minpos.
			System.Collections.ArrayList	ar = new System.Collections.ArrayList();

			int		timc = 0;
			for( int i=0; i< rb.Length; i++ ) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				if( rb[i]==0xff ) {				// 255偺帪偼
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					ar.Add( j + minpos );
				}
			}
			return ar;
		}

		/// <summary>
		/// byte楍偺攞摟(偨偩偟mpos傛傝敿偨偣偰偄傞)
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔人int楍</returns>
		public static System.Collections.ArrayList GetIntArrayEx( byte[] rb, int minpos, int mpos )
		{
			System.Collections.ArrayList	ar = new System.Collections.ArrayList();

			int		timc = 0;
			for( int i=0; i< rb.Length; i++ ) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				if( rb[i]==0xff ) {				// 255偺帪偼
					timc += 254;
				} else {
					int		j = ((int)rb[i]) + timc;
					// The value equal to mpos is left out of the result.
					if( j+minpos!=mpos ) {
						ar.Add( j + minpos );
					}
				}
			}
			return ar;
		}


		/// <summary>
		/// int楍偺攞摟
		/// </summary>
		/// <param name="rb">昗弌byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] GetIntByte( System.Collections.ArrayList objs )
		{
			byte[]	rb = GetIntByte( objs, 0 );
			return rb;
		}

		/// <summary>
		/// 惓悈悢抣攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] GetIntByte( int val )
		{
			byte[]	rb = GetIntByte( val, 0 );
			return rb;
		}
		public static byte[] GetIntByte( int val, int minpos )
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			int		rp = 254 ;
			// Encodes a single value as val - minpos: 600 becomes FF FF 5C (two raises reach base
			// 508, and 600 % 254 = 92).
			int		j = val-minpos;
			WriteByteInt( j, ref rp, ms );
			ms.Flush();
			byte[] rb = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( rb, 0, (int)ms.Length );
			ms.Close();
			return rb;
		}

		/// <summary>
		/// byte楍偺攞摟
		/// </summary>
		/// <param name="rb">昗弌byte楍</param>
		/// <returns>攞摟屔人int楍</returns>
		public static System.Collections.ArrayList GetIntArray( byte[] rb )
		{
			System.Collections.ArrayList	ar = GetIntArray( rb, 0 );
			return ar;
		}

		/// <summary>
		/// 攞摟byte楍偺忋浡偒
		/// </summary>
		/// <param name="ar">攞摟人System.Collections.ArrayList</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] GetByteArray( System.Collections.ArrayList ar )
		{
			// Layout: a 4-byte count followed by each entry as a little-endian 4-byte int. Two
			// entries take 12 bytes.
			byte[]	rb = new byte[4+ar.Count*4];
			int		i = 0;
			SetInt( ar.Count, rb, i ) ;		 i += 4;
			for( int j = 0; j < ar.Count; j++, i+=4 ) {
				SetInt( (int)ar[j], rb, i );
			}
			return rb;
		}



		/// <summary>
		/// byte楍偺攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <param name="rb1">攞摟珛嫮byte楍</param>
		/// <param name="minpos">嵟彫抣</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] AddIntByte( byte[] rb, int	val )
		{
			byte[] rb1 = AddIntByte( rb, val, 0 );
			return rb1;
		}
		public static byte[] AddIntByte( byte[] rb, int	val, int minpos )
		{
			// Copies the existing stream unchanged while counting its 0xFF bytes into rp, then
			// appends val - minpos. val - minpos must not be below the stream's current base.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			int		rp = 254 ;
			int		i;
			for( i=0; i<rb.Length; i++ ) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				if( rb[i]==0xff ) {				// 255偺帪偼
					// rp tracks the limit the original writer reached, so the appended value
					// continues the same base sequence.
					rp += 254;
					ms.Write( rb, i, 1 );
				} else {
					ms.Write( rb, i, 1 );
				}
			}
			int		j = val-minpos ;
			WriteByteInt( j, ref rp, ms );
			ms.Flush();
			byte[] rb1 = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( rb1, 0, (int)ms.Length );
			ms.Close();
			return rb1;
		}

		/// <summary>
		/// byte楍偺攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <param name="rb1">攞摟珛嫮byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] AddIntByte( byte[] rb, byte[] arb, int minpos )
		{
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			// rp starts at 0 here and gains 254 per copied 0xFF, plus 254 once after the copy.
			// That reaches the same limit a writer starting at 254 would hold.
			int		rp = 0 ;
			int		i;
			for( i=0; i<rb.Length; i++ ) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				if( rb[i]==0xff ) {				// 255偺帪偼
					rp += 254;
					ms.Write( rb, i, 1 );
				} else {
					ms.Write( rb, i, 1 );
				}
			}
			rp += 254;
			int		j;
			byte[]	cs = new byte[1];
			for( i=0; i<arb.Length; i++) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				// A 0xFF in arb is copied as is and raises the shared limit.
				if( arb[i]==0xff ) {				// 255偺帪偼
					cs[0] = (byte)arb[i];
					ms.WriteByte( cs[0] );
					rp += 254;
				} else {
					// Any other byte in arb is taken as its raw value plus minpos, without arb's
					// own base, and is re-encoded against the combined limit.
					j = arb[i] + minpos;
					WriteByteInt( j, ref rp, ms );
				}
			}
			ms.Flush();
			byte[] rb1 = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( rb1, 0, (int)ms.Length );
			ms.Close();
			return rb1;
		}



		/// <summary>
		/// byte楍偺攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static void WriteByteInt( 
				int				no, 
				ref int			rp, 
				System.IO.MemoryStream	ms )
		{
			// The core writer that every encoder here shares. rp is the exclusive upper limit of
			// the current 254-wide band and is updated for the caller.
			byte[]	cs = new byte[1];
			int		td = 0;
			while( td==0 ) {
				// A value at or above the limit needs more 0xFF raises first.
				if( no < rp ) {
					// Within the band the low part is value % 254, 0 to 253, so a stored value
					// byte is never 0xFF. This equals value minus the band base only while values
					// ascend.
					cs[0] = (byte)(no % 254);
					ms.WriteByte( cs[0] );
					td = 1;
				} else {
					cs[0] = 0xff;
					ms.WriteByte( cs[0] );
					// Each 0xFF moves the band up by 254, matching the 254 that readers add per
					// 0xFF.
					rp = rp + 254;
				}
			}
		}

		/// <summary>
		/// byte楍偺攞摟
		/// </summary>
		/// <param name="rb">攞摟byte楍</param>
		/// <returns>攞摟屔byte楍</returns>
		public static byte[] MakeIntByte( byte[] rb, int mpos )
		{
			byte[] rb1 = MakeIntByte( rb, mpos, 0 );
			return rb1;
		}
		public static byte[] MakeIntByte( byte[] rb, int mpos, int minpos )
		{
			// rb holds little-endian 4-byte ints. Each minus minpos is written, and mpos - minpos
			// is appended as the last entry.
			System.IO.MemoryStream ms = new System.IO.MemoryStream();
			int		rp = 254 ;
			int		j;
			for( int i=0; i<rb.Length/4; i++ ) {		// 255傎偲傫偳側偄柤朹偄偭偖慺傪摝傞
				j = SubInt( rb, i*4 ) - minpos;
				WriteByteInt( j, ref rp, ms );
			}
			// mpos must not be below the last value, or it is written with the wrong base.
			WriteByteInt( mpos - minpos, ref rp, ms );
			ms.Flush();
			byte[] rb1 = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( rb1, 0, (int)ms.Length );
			ms.Close();
			return rb1;
		}

		public static byte[] SetMinPos( byte[] hbuf, int minpos )
		{
			// Inserts a 4-byte minpos into a header, so the result is 4 bytes longer.
			byte[] hbuf1 = new byte[hbuf.Length+4];
			int		i=1 ;
			// The 2-byte little-endian size at offset 1 says how many bytes follow the 3-byte
			// prefix. For example, with sz 5, bytes 0–7 are copied, minpos goes to 8–11 and
			// hbuf[8..] moves to 12.
			int		sz = SubShort( hbuf, i ) ; i+=2;
			SetByte( hbuf, hbuf1, 0, 0+3+sz );
			SetInt( minpos, hbuf1, 0+3+sz );
			SetByte( hbuf, 0+3+sz, hbuf1, 0+7+sz, hbuf.Length-3-sz );
			return hbuf1 ;
		}



		/// <summary>
		/// byte楍偺埵奅夋憸偺埵抲摼摍暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="rb">昗弌byte楍</param>
		/// <returns>昗傝弌偟偨No</returns>
		public byte[] Compress( byte[] rb )
		{
			// gzip-compresses rb into a new array. Any failure returns null.
			MemoryStream ms = new MemoryStream();
			byte[]		rb3 = null ;
			try {
			// leaveOpen is true so ms stays usable after the gzip stream closes.
			GZipStream sw = new GZipStream
			(ms,CompressionMode.Compress, true );
			sw.Write( rb, 0, rb.Length );
			// Closing the gzip stream writes its final block and trailer; ToArray before this
			// would return incomplete data.
			sw.Close() ;
			rb3 = ms.ToArray() ;
			} catch {
				rb3 = null ;
			}
			ms.Close();
			return rb3 ;
		}
		private int ReadAllBytesFromStream(Stream stream, byte[] buffer)
		{
			// Use this method is used to read all bytes from a stream.
			int offset = 0;
			int totalCount = 0;
			while (true)
			{
				// Reads in steps of 100 bytes into buffer until the stream reports 0, and returns
				// the total. The buffer needs room for the whole output plus the last step.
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
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="rb">昗弌byte楍</param>
		/// <returns>昗傝弌偟偨No</returns>
		public byte[] DeCompress( byte[] rb, int orglen )
		{
			// orglen is the expected uncompressed size. The buffer adds 100 bytes of room for the
			// final read step.
			MemoryStream ms = new MemoryStream(rb);
			GZipStream sr = new GZipStream
					(ms,CompressionMode.Decompress );
			byte[] bb = new byte[orglen+100] ;
			int	len = ReadAllBytesFromStream( sr, bb ) ;
			// The result is trimmed to the bytes actually read, which can be fewer than orglen.
			byte[] bbr = new byte[len] ;
			for( int i=0; i<len; i++ ) {
				bbr[i] = bb[i] ;
			}
			sr.Close();
			ms.Close();
			return bbr;
		}

		/// <summary>
		/// MemoryStream 偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public MemoryStream CreateMemoryStream( int cnt )
		{
			// Returns a stream of cnt zero bytes positioned at its end. bm_* stream methods seek
			// on their own.
			MemoryStream ms = new MemoryStream();
			byte[]		cs = new byte[cnt];
			ms.Write( cs, 0, cnt );
			return ms;
		}

		public void ReadMap( MemoryStream ms, byte[] map )
		{
			// Reads from the start into map, up to map.Length bytes.
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( map, 0, map.Length );
		}
		public byte[] ReadMap( MemoryStream ms )
		{
			// Copies the whole stream into a new array.
			byte[]				map = new byte[ms.Length];
			ms.Seek( 0, System.IO.SeekOrigin.Begin );
			ms.Read( map, 0, (int)ms.Length );
			return map;
		}


		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public byte[] bm_new( int bcnt, int cnt, int setvalue )
		{
			byte[] map;
			int i;
			map = new byte[bcnt];
			// With setvalue 1, bits 0 to cnt-1 are set low bit first. Bits beyond bcnt*8 are
			// skipped by bm_set's catch.
			if(setvalue == 1) {
				for( i=0; i<cnt; i++ )
					bm_set(map, i);
			}
			return map;
		}
		public byte[] bm_copy( byte[] b )
		{
			// Returns a new copy of b.
			byte[]				nmap = new byte[b.Length];
			for( int i=0; i< b.Length; i++ ) {
				nmap[i] = b[i];
			}
			return nmap;
		}
		public void bm_copy( byte[] b, byte[] b1 )
		{
			// Copies b1 into b over b1's length, so b must be at least as long.
			for( int i=0; i< b1.Length; i++ ) {
				b[i] = b1[i];
			}
		}
		/// <summary>
		/// byte楍偺僋儕傾
		/// </summary>
		/// <param name="b">byte楍</param>
		public void bm_zero( byte[] b )
		{
			// Sets every byte of b to zero.
			for( int i=0; i<b.Length; i++ ) {
				b[i] = 0 ;
			}
		}


		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public int bm_count(
				MemoryStream	map	,			/* 昗弌捸憿憸 */
				int				cnt	)			/* 擬憰叡悢 */
		{
			int						i, j, k;
			int						count = 0;

			// Counts set bits in the whole stream. cnt does not limit the count, so bits past cnt
			// are included.
			byte[]	map1 = new byte[map.Length];
			map.Seek( 0, System.IO.SeekOrigin.Begin );
			map.Read( map1, 0, (int)map.Length );
			for(k=map1.Length,i=0;i<k;i++) {
				for(j=0;j<8;j++) {
					if( (map1[i] & bc[j]) == bc[j]) {
						count++;
					}
				}
			}
			return(count);
		}
		public int bm_count(
				byte[]			b		,			/* 昗弌byte楍 */
				int				cnt		)			/* 擬憰叡悢 */
		{
			int						i, j, k;
			int						count = 0;

			// Counts every set bit in b. For example, {0x03,0x80} gives 3.
			for(k=b.Length,i=0;i<k;i++) {
				for(j=0;j<8;j++) {
					if( (b[i] & bc[j]) == bc[j]) {
						count++;
					}
				}
			}
			return(count);
		}

		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public int bm_first(
				MemoryStream	map				,		/* 昗弌捸憿憸 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						i, j, k;

			// Returns the index i*8+j of the lowest set bit, or -1 when none is set.
			byte[]	map1 = new byte[map.Length];
			map.Seek( 0, System.IO.SeekOrigin.Begin );
			map.Read( map1, 0, (int)map.Length );
			for(k=map1.Length,i=0;i<k;i++) {
				for(j=0;j<8;j++) {
					if( (map1[i] & bc[j]) == bc[j]) {
						// For example, b {0x00,0x04} returns 10: byte 1, mask bc[2].
						return(i*8+j);
					}
				}
			}
			return(-1);
		}
		public int bm_first(
				byte[]			b			,		/* 昗弌byte楍 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						i, j, k;

			// Array form: the same low-bit-first search, -1 when every byte is zero.
			for(k=b.Length,i=0;i<k;i++) {
				for(j=0;j<8;j++) {
					if( (b[i] & bc[j]) == bc[j]) {
						return(i*8+j);
					}
				}
			}
			return(-1);
		}


		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public int bm_qus(
				MemoryStream	map				,		/* 昗弌捸憿憸 */
				int				cnt				)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;
			byte[]					cs = new byte[1];

			try {
			// Bit cnt is in byte cnt/8 under bc[cnt%8]. Any exception during the seek or read ends
			// with 0.
			cpos = cnt / 8;
			mpos = cnt % 8;
			map.Seek( cpos, System.IO.SeekOrigin.Begin );
			map.Read( cs, 0, 1 );
			if((cs[0] & bc[mpos])==bc[mpos]) {
				return(1);
			}
			} catch {
			}
			// Clear and unreadable bits both report 0.
			return(0);
		}
		public int bm_qus(
				byte[]			b			,		/* 昗弌byte楍 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int				rb;
			// Tests bit cnt counted from the start of b.
			rb = bm_qus( b, 0, cnt );
			return rb;
		}
		public int bm_qus(
				byte[]			b			,		/* 昗弌byte楍 */
				int				bpos		,		/* 擬憰bpos */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;

			try {
			cpos = cnt / 8;
			mpos = cnt % 8;
			// bpos shifts the byte offset, so bit cnt is read from b[bpos + cnt/8]. Out-of-range
			// indexes give 0.
			if((b[cpos+bpos] & bc[mpos])==bc[mpos]) {
				return(1);
			}
			} catch {
			}
			return(0);
		}

		public int bm_qus(
				int				ib			,		/* 昗弌int */
				int				cnt			)		/* 擬憰叡悢 */
		{
			// The int is laid out little-endian and bits are low first, so bit cnt of ib is tested
			// for 0 to 31. For example, ib 0x100 with cnt 8 gives 1.
			byte[]			bb = new byte[4];
			SetInt( ib, bb, 0 );
			return bm_qus( bb, cnt );
		}

		public int bms_qus(
				ushort[]		sb			,		/* 昗弌int */
				int				cnt			)		/* 擬憰叡悢 */
		{
			// cnt selects word cnt/16 and mask shensu[cnt%16]. For example, cnt 17 tests word 1
			// under 0x40, while cnt 24 tests 0x8000. No bounds check is done.
			int				bcpos = cnt / 16;
			int				mpos = cnt % 16;
			if((sb[bcpos] & shensu[mpos])==shensu[mpos]) {
				return(1);
			}
			return( 0 );
		}


		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public int bmh_qus(
				byte[]			b			,		/* 昗弌byte楍 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;

			// Same test with highest-bit-first masks: cnt 0 tests 0x80 of byte 0. No bounds check,
			// so an index past the end throws.
			cpos = cnt / 8;
			mpos = cnt % 8;
			if((b[cpos] & hensu[mpos])==hensu[mpos]) {
				return(1);
			}
			return(0);
		}

		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public int bmh_set(
				MemoryStream	ms				,		/* 昗弌捸憿憸 */
				int				cnt				)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;
			byte[]					cs = new byte[1];

			// Read-modify-write of one byte at cnt/8. The second Seek is needed because Read moved
			// the position one byte on.
			cpos = cnt / 8;
			mpos = cnt % 8;
			ms.Seek( cpos, System.IO.SeekOrigin.Begin );
			ms.Read( cs, 0, 1 );
			cs[0] |= hensu[mpos];
			ms.Seek( cpos, System.IO.SeekOrigin.Begin );
			ms.Write( cs, 0, 1 );
			return(0);
		}
		public int bmh_set(
				byte[]			b			,		/* 昗弌byte楍 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;

			cpos = cnt / 8;
			mpos = cnt % 8;
			// Sets bit cnt in the highest-bit-first layout; always returns 0.
			b[cpos] |= hensu[mpos];
			return(0);
		}
		public int bmh_unset(
				byte[]			b			,		/* 昗弌byte楍 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;

			cpos = cnt / 8;
			mpos = cnt % 8;
			// Clears bit cnt in the highest-bit-first layout.
			b[cpos] &= (byte)~hensu[mpos];
			return(0);
		}
		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="bcnt">byte楍栚崻挿</param>
		/// <param name="cnt">擬憰叡悢</param>
		/// <param name="setvalue">
		///       0 : false
		///       1 : true
		/// </param>
		/// <returns>暘偐傜側偄</returns>
		public int bm_set(
				MemoryStream map			,		/* 昗弌捸憿憸 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;
			byte[]					cs = new byte[1];

			try {
				// Read-modify-write in the low-bit-first layout. The second Seek returns to the
				// byte just read. Any exception is swallowed and 0 is returned.
				cpos = cnt / 8;
				mpos = cnt % 8;
				map.Seek( cpos, System.IO.SeekOrigin.Begin );
				map.Read( cs, 0, 1 );
				cs[0] |= bc[mpos];
				map.Seek( cpos, System.IO.SeekOrigin.Begin );
				map.Write( cs, 0, 1 );
			} catch {
			}
			return(0);
		}
		public int bm_set(
				byte[]			b			,		/* 昗弌byte楍 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			// Sets bit cnt counted from the start of b.
			int				rb = bm_set( b, 0, cnt );
			return rb;
		}
		public int bm_set(
				byte[]			b			,		/* 昗弌byte楍 */
				int				bpos		,		/* 昗弌捸憿憸 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;

			try {
				cpos = cnt / 8;
				mpos = cnt % 8;
				// Bit cnt goes into b[bpos + cnt/8]. Out-of-range indexes are ignored by the
				// catch.
				b[cpos+bpos] |= bc[mpos];
			} catch {
			}
			return(0);
		}
		public int bm_unset(
				MemoryStream map			,		/* 昗弌捸憿憸 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;
			byte[]					cs = new byte[1];

			try {
			// Clears bit cnt in the stream with the same read, seek back, write steps. Failures
			// are swallowed.
			cpos = cnt / 8;
			mpos = cnt % 8;
			map.Seek( cpos, System.IO.SeekOrigin.Begin );
			map.Read( cs, 0, 1 );
			cs[0] &= (byte)~bc[mpos];
			map.Seek( cpos, System.IO.SeekOrigin.Begin );
			map.Write( cs, 0, 1 );
			} catch {
			}
			return(0);
		}
		public int bm_unset(
				byte[]			b			,		/* 昗弌byte楍 */
				int				cnt			)		/* 擬憰叡悢 */
		{
			int						cpos;
			int						mpos;

			try {
			cpos = cnt / 8;
			mpos = cnt % 8;
			// Clears bit cnt in b. Out-of-range indexes are ignored.
			b[cpos] &= (byte)~bc[mpos];
			} catch {
			}
			return(0);
		}


		/* AND偺僐僺乕 */
		public byte[] AndNew(params byte[][] args)
		{
			byte[]	rb = null ;

			// Returns a new array sized like the first argument, holding the AND of all arguments
			// byte by byte. With no arguments it returns null. Every argument must be at least as
			// long as the first.
			if (args.Length > 0) {
				rb = new byte[args[0].Length] ;
				for (int i = 0; i < rb.Length; i++) {
					rb[i] = args[0][i] ;
					for (int j = 1; j < args.Length; j++) {
						rb[i] &= args[j][i] ;
					}
				}
			}
			return rb ;
		}

		/* NOT偺僐僺乕 */
		public int bm_not(
				byte[]			b			,		// 昗弌byte楍
				int				cnt			)		// 擬憰叡悢
		{
			// Inverts every byte of b in place, so bits past cnt flip too. Always returns 0.
			for(int i = 0;i < b.Length;i++)
				b[i] = (byte)~b[i];
			return(0);
		}
		
		/* AND偺僐僺乕 */
		public int bm_and(
				byte[]			b	,		// 昗弌byte楍
				byte[]			b1	,		// byte楍
				int				cnt	)		// 擬憰叡悢
		{
			int				i, j;
			int				cndsw = 0;

			// ANDs b1 into b in place over b's length; b1 must be at least as long. Returns 0.
			for(j=b.Length,i=0;i<j;i++) {
				b[i] = (byte)(b[i] & b1[i]);
			}
			return(cndsw);
		}

		public int bm_and(
				MemoryStream	b		,		// 昗弌byte楍
				MemoryStream	b1		,		// byte楍
				int				cnt		)		// 擬憰叡悢
		{
			int				i, j;
			int				cndsw = 0;
			
			// Loads both streams into arrays, ANDs them over b's length and writes the result back
			// over b from the start. b1 must be at least as long as b.
			j = (int)b.Length;
			b.Seek( 0, System.IO.SeekOrigin.Begin );
			b1.Seek( 0, System.IO.SeekOrigin.Begin );
			var	b2 = new byte[b.Length];
			b.Read( b2, 0, (int)b.Length );
			var b3 = new byte[b1.Length];
			b1.Read( b3, 0, (int)b1.Length );
			for(i=0;i<j;i++) {
				b2[i] = (byte)(b2[i] & b3[i]);
			}
			// The rewrite starts at offset 0, leaving b positioned at its end.
			b.Seek( 0, System.IO.SeekOrigin.Begin );
			b.Write( b2, 0, b2.Length );
			return(cndsw);
		}

		/* OR偺僐僺乕 */
		public int bm_or(
				byte[]			b	,		// 昗弌byte楍
				byte[]			b1	,		// byte楍
				int				cnt	)		// 擬憰叡悢
		{
			int				i, j;
			int				cndsw = 0;

			// ORs b1 into b in place over b's length.
			for(j=b.Length,i=0;i<j;i++) {
				b[i] = (byte)(b[i] | b1[i]);
			}
			return(cndsw);
		}
		public int bm_or(
				MemoryStream	b		,		// 昗弌byte楍
				MemoryStream	b1		,		// byte楍
				int				cnt	)		// 擬憰叡悢
		{
			int				i, j;
			int				cndsw = 0;

			// Stream form of OR: both maps are read from the start and b is rewritten with the
			// result.
			j = (int)b.Length;
			b.Seek( 0, System.IO.SeekOrigin.Begin );
			b1.Seek( 0, System.IO.SeekOrigin.Begin );
			var	b2 = new byte[b.Length];
			b.Read( b2, 0, (int)b.Length );
			var b3 = new byte[b1.Length];
			b1.Read( b3, 0, (int)b1.Length );
			for(i=0;i<j;i++) {
				b2[i] = (byte)(b2[i] | b3[i]);
			}
			b.Seek( 0, System.IO.SeekOrigin.Begin );
			b.Write( b2, 0, b2.Length );
			return( cndsw );
		}


		public byte[] shiftByte( byte[] ib, int shift ) {
			int		i;
			// Returns a new array without the first shift bytes: {1,2,3} with shift 1 gives {2,3}.
			int		len = ib.Length - shift;
			byte[] rb = new byte[len];
			for( i=0; i < len; i++ ) {
				rb[i] = ib[i+shift];
			}
			return( rb );
		}

		/// <summary>
		/// byte楍偺塀姺夋憸偺暆揰弌梕弌椡(Win僶乕僕儑儞)
		/// </summary>
		/// <param name="b">byte楍</param>
		/// <param name="pos">昗弌堦抲</param>
		/// <returns>昗傝弌偟偨No</returns>
		public int Cdrom_bm_count(
					byte[][]			bmap,			/* CD-ROM昗弌捸憿憸 */
					int					cnt	)			/* 擬憰叡悢 */
		{
			int		z;
			int		count = 0;

			// Sums the set bits of every non-null map in the jagged array.
			for( int	v=0; v<bmap.Length; v++ ) {
				if( bmap[v]!=null ) {					/* CD暘 */
					z = bm_count( bmap[v],cnt);
					count += z;
				}
			}
			return(count);
		}

		public byte[][] Cdrom_bm_copy(
				byte[][]		bmap				,		/* CD-ROM昗弌捸憿憸 */
				int				cnt	)						/* 擬憰叡悢 */
		{
			// Deep copy: each inner map gets its own new array.
			byte[][]		nmap = new byte[bmap.Length][];
			for( int v=0; v<bmap.Length; v++ ) {
				nmap[v] = new byte[bmap[v].Length] ;
				for( int i=0; i< bmap[v].Length; i++ ) {
					nmap[v][i] = bmap[v][i];
				}
			}
			return nmap;
		}
	/* ANDSEARCH */
		public void Cdrom_bm_and(
				byte[][]		bmap				,	/* CD-ROM昗弌捸憿憸 */
				byte[][]		bmap1	,	/* CD-ROM曗崅捸憿憸 */
				int				cnt	)
		{
			// ANDs pairs in place, skipping any index where either side is null. bmap1 needs at
			// least bmap.Length entries.
			for( int	v=0; v<bmap.Length; v++ ) {
				if( bmap[v]!=null && bmap1[v]!=null ) {					/* CD暘 */
					bm_and( bmap[v],bmap1[v],cnt);
				}
			}
		}

		/* OR検忬 */
		public void Cdrom_bm_or(
				byte[][]		bmap				,	/* CD-ROM昗弌捸憿憸 */
				byte[][]		bmap1	,	/* CD-ROM曗崅捸憿憸 */
				int				cnt	)
		{
			// ORs pairs in place with the same null skipping.
			for( int	v=0; v<bmap.Length; v++ ) {
				if( bmap[v]!=null && bmap1[v]!=null ) {					/* CD暘 */
					bm_or( bmap[v],bmap1[v],cnt);
				}
			}
		}

		public byte[] MakeMapByStrings( string[][] dat, int cnt )
		{
			// The map holds cnt/8+1 bytes, enough for bits 0 to cnt.
			byte[] bbuffer = new byte[cnt/8+1] ;
			for( int i=0; i<dat.Length; i++ ) {
				// The first column of each row is a 1-based number, so "1" sets bit 0. Numbers
				// outside the map are dropped by bm_set's catch.
				int	j = Convert.ToInt32( dat[i][0] ) - 1;
				bm_set( bbuffer, j ) ;
			}
			return bbuffer;
		}

		public static int DLT_AUTOP = 32;


		/// <summary>
		/// Converts between bytes and base-62 text. Encoding packs four nibbles into three digits,
		/// and decoding turns three digits back into two bytes. Both directions share cnt and ms,
		/// and GetString or GetByte closes ms, so each instance serves one conversion in one
		/// direction.
		/// </summary>
		public class PushByte
		{
			/// <summary>
			/// Holds up to four pending nibbles while encoding.
			/// </summary>
			private byte[]				bb;
			/// <summary>
			/// Holds up to three pending digit values while decoding.
			/// </summary>
			private int[]				ii;
			/// <summary>
			/// Number of pending entries in bb or ii, depending on direction.
			/// </summary>
			private int					cnt;
			/// <summary>
			/// Set to -1 when '#' is read. GetByte then returns one byte fewer, dropping the
			/// padding byte.
			/// </summary>
			private int					rlen;
			/// <summary>
			/// Digit alphabet: the index of a character is its base-62 value.
			/// </summary>
			private char[]				cvs = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray() ;
			private System.IO.MemoryStream		ms = new System.IO.MemoryStream();
			private System.Text.Encoding		enc = System.Text.Encoding.Default ;
			public PushByte()
			{
				bb = new byte[4] ;
				bb[0] = 0;
				bb[1] = 0;
				bb[2] = 0;
				bb[3] = 0;
				ii = new int[3] ;
			}
		/// <summary>
		/// 0伜15傪byte楍傪8byte偵曄姺偡傞
		/// </summary>
		/// <param name="val">0伜15偺抣</param>
		/// <returns></returns>
			public void Add( int val )
			{
				// Each call stores one nibble. The fourth completes a 16-bit group, which is
				// written as three digits.
				bb[cnt] = (byte)val ;
				cnt ++ ;
				if( cnt==4 ) {
					// For example, nibbles 1,2,3,4 give 4660 = 1*3844 + 13*62 + 10, written as
					// "1DA". The largest group, 65535, needs a first digit of 17, within the
					// alphabet.
					int	val1 = bb[0]*4096+bb[1]*256+bb[2]*16+bb[3];
					int	ge = val1 % 62;
					val1 /= 62;
					int	ju = val1 % 62;
					val1 /= 62;
					int	hu = val1;
					ms.WriteByte((byte)cvs[hu]);
					ms.WriteByte((byte)cvs[ju]);
					ms.WriteByte((byte)cvs[ge]);
					cnt = 0 ;
					bb[0] = 0;
					bb[1] = 0;
					bb[2] = 0;
					bb[3] = 0;
				}
			}
			public String GetString()
			{
				int	ge, ju, hu;
			   // A partial group is zero-padded on the right and followed by '#'. For example, one
			   // byte 0xAB gives nibbles A,B,0,0, which encode as three digits and '#'.
			   if( cnt>0 ) {
					int	val = bb[0]*4096+bb[1]*256+bb[2]*16+bb[3];
					ge = val % 62;
					val /= 62;
					ju = val % 62;
					val /= 62;
					hu = val;
					ms.WriteByte((byte)cvs[hu]);
					ms.WriteByte((byte)cvs[ju]);
					ms.WriteByte((byte)cvs[ge]);
					ms.WriteByte((byte)'#' );
				}
				String		rs = "";
				ms.Flush();
				if( ms.Length>0 ) {
					byte[]	rbb = new byte[ms.Length];
					ms.Seek(0, System.IO.SeekOrigin.Begin);
					ms.Read(rbb, 0, (int)ms.Length);
					rs = enc.GetString(rbb);
				}
				// Closing ms ends this instance's use. A second call would fail on the closed
				// stream.
				ms.Close();
				return rs;
			}

		/// <summary>
		/// Returns the digit value, -1 for '#', or -2 for any other character.
		/// </summary>
		public int GetCharPos( char	vv )
		{
			for( int	i=0; i<cvs.Length; i++ ) {
				if( vv==cvs[i] ) {
					return i ;
				}
			}
			if( vv=='#' ) {
				return -1;
			}
			return -2;
		}

		public void Add( char iv )
		{
			int		val = this.GetCharPos( iv );
			
			// Digits are collected and '#' sets rlen. Any other character sets rlen to -2, which
			// makes GetByte return two bytes fewer.
			if( val>-1 ) {
				ii[cnt] = val ;
				cnt ++ ;
				if( cnt==3 ) {
					// Three digits give one 16-bit value split into high and low bytes. For
					// example, "1DA" gives 4660, which becomes 0x12 then 0x34.
					int	val1 = ii[0]*62*62 + ii[1]*62 + ii[2];
					int	ge = val1 % 16;
					val1 /= 16;
					int	ju = val1 % 16;
					val1 /= 16;
					int	hu = val1 % 16;
					val1 /= 16;
					int	gu = val1;
					byte	val2 = (byte)(gu*16+hu);
					ms.WriteByte(val2);
					val2 = (byte)(ju*16+ge);
					ms.WriteByte(val2);
					cnt = 0 ;
					ii[0] = 0;
					ii[1] = 0;
					ii[2] = 0;
				}
			} else {
				rlen = val;
			}
		}
		public byte[] GetByte()
		{
			int	ge, ju, hu, qu;
			byte	val;
		   // A final group of one or two digits is decoded as if the missing digits were zero.
		   if( cnt>0 ) {
				int	val1 = ii[0]*62*62 + ii[1]*62 + ii[2];
				ge = val1 % 16;
				val1 /= 16;
				ju = val1 % 16;
				val1 /= 16;
				hu = val1 % 16;
				val1 /= 16;
				qu = val1;
				val = (byte)(qu*16+hu);
				ms.WriteByte(val);
				val = (byte)(ju*16+ge);
				ms.WriteByte(val);
			}
			ms.Flush();
			byte[]		rbb = null;
			if( ms.Length>0 ) {
				// The length is reduced by rlen's magnitude, so after '#' the zero padding byte is
				// left out. With no decoded data the result is null.
				rbb = new byte[ms.Length+rlen];
				ms.Seek(0, System.IO.SeekOrigin.Begin);
				ms.Read(rbb, 0, (int)(ms.Length+rlen));
			}
			ms.Close();
			return rbb;
		}
		}
	}
}
