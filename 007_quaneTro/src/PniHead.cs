/*
 * Converts a one-bit-per-pixel bitmap into a two-color GIF89a image. The constructor reads width
 * and height from the input header and copies each pixel bit into idata, top row first. pnetEnGif
 * then writes the GIF headers, LZW-compresses idata through an LZ1_TBL, and splits the result into
 * data sub-blocks. LZ1_TBL keeps its string table as a tree of LZ_TREE nodes with one child per
 * pixel value. InitLz1Table must run before the first MakeLzCode call and again after each table
 * reset.
 */
namespace quaneTro
{
	public class PniHead
	{
		internal int w;
		internal int h;
		internal int isize;
		internal byte[] idata = null;
		private ByteFunc bf = new ByteFunc();
		
		internal PniHead(byte[] ib, int len, int type)
		{
			// Width and height come from bytes 18 and 22, and pixel bits begin at bit offset 496,
			// which is byte 62.
			w = ByteFunc.SubInt(ib, 18);
			h = ByteFunc.SubInt(ib, 22);
			
			if (w <= 0 || h <= 0 || (long) w * h > int.MaxValue)
				throw new System.ArgumentException("Invalid bitmap dimensions.", "ib");
			// Each source row is padded to a multiple of 32 bits, so w = 40 gives 64 bits per row,
			// and input too short for all h rows is rejected.
			long rowBits = ((long) w + 31) / 32 * 32;
			if ((496 + rowBits * h + 7) / 8 > ib.Length)
				throw new System.ArgumentException("Bitmap data is shorter than its dimensions require.", "ib");
			
			int j, i;
			int fw = w;
			int fh = h;
			if (fw % 32 != 0)
				fw += 32 - fw % 32;
			
			idata = new byte[w * h / 4 + 100];
			j = 0;
			while (j < idata.Length)
			{
				idata[j] = 0; j++;
			}
			j = 0;
			while (j < h)
			{
				i = 0;
				while (i < w)
				{
					// Mirrors the bit position inside each group of eight, so i = 0 gives 7 and i
					// = 9 gives 14. (fh - j - 1) reads source rows from the last one up, so idata
					// holds row j at bit i + j * w.
					int tx = i / 8 * 8 + 7 - i % 8;
					if (bf.bm_qus(ib, 496 + tx + (fh - j - 1) * fw) == 1)
					{
						bf.bm_set(idata, i + j * w);
					}
					i++;
				}
				j++;
			}
			
			isize = len;
		}
		
		/// <summary>
		/// Only the bytes actually written are returned, and the color table maps index 0 to black
		/// and index 1 to white.
		/// </summary>
		public virtual byte[] pnetEnGif()
		{
			LZ1_TBL altb = new LZ1_TBL(this);
			
			byte[] gifs;
			byte[] tmp = new byte[100];
			
			
			gifs = new byte[w * h / 4 + 100];
			int i;
			i = 0;
			while (i < gifs.Length)
			{
				gifs[i] = 0; i++;
			}
			
			int tms;
			
			int is_index = 0;
			ByteFunc.SetString("GIF89a", gifs, is_index, 6); is_index += 6;
			ByteFunc.SetShort((short) w, gifs, is_index); is_index += 2;
			ByteFunc.SetShort((short) h, gifs, is_index); is_index += 2;
			// 0x80 sets the global color table flag with the smallest table size of two entries,
			// which matches the six color bytes written below.
			tmp[0] = 0x80;
			ByteFunc.SetString(tmp, gifs, is_index, 1); is_index++;
			tmp[0] = 0; ByteFunc.SetString(tmp, gifs, is_index, 1); is_index++;
			ByteFunc.SetString(tmp, gifs, is_index, 1); is_index++;
			tmp[0] = 0; tmp[1] = 0; tmp[2] = 0; tmp[3] = 0xff; tmp[4] = 0xff; tmp[5] = 0xff; ByteFunc.SetString(tmp, gifs, is_index, 6); is_index += 6;
			
			tmp[0] = 0x21; tmp[1] = 0xf9; tmp[2] = 0x04; tmp[3] = 0x00; tmp[4] = 0x00; tmp[5] = 0x00; tmp[6] = 0x00; tmp[7] = 0x00; ByteFunc.SetString(tmp, gifs, is_index, 8); is_index += 8;
			tmp[0] = 0x2c; ByteFunc.SetString(tmp, gifs, is_index, 1); is_index += 1;
			
			// The image sits at position 0,0, and the zero left in tmp[0] also serves as the
			// packed field after w and h, so there is no local color table.
			tmp[0] = 0; tmp[1] = 0; tmp[2] = 0; tmp[3] = 0;
			ByteFunc.SetString(tmp, gifs, is_index, 4); is_index += 4;
			ByteFunc.SetShort((short) w, gifs, is_index); is_index += 2;
			ByteFunc.SetShort((short) h, gifs, is_index); is_index += 2;
			ByteFunc.SetString(tmp, gifs, is_index, 1); is_index += 1;
			// With LZW minimum code size 2, the clear code is 4, the end code is 5 and codes start
			// at mcode = 3 bits.
			tmp[0] = 0x02; ByteFunc.SetString(tmp, gifs, is_index, 1); is_index += 1;
			int index;
			byte[] imem;
			imem = new byte[w * h / 4 + 100];
			i = 0;
			while (i < imem.Length)
			{
				imem[i] = 0; i++;
			}
			index = 0;
			altb.mcode = 3;
			altb.InitLz1Table(2);
			tms = w * h;
			i = 0;
			// A MakeLzCode result above -1 is a code to emit and is written bit by bit at the
			// current mcode width.
			while (i < tms)
			{
				int kt;
				int j;
				int kls;
				kt = bf.bm_qus(idata, i);
				kls = altb.MakeLzCode(kt);
				if (kls > - 1)
				{
					j = 0;
					while (j < altb.mcode)
					{
						if (bf.bm_qus(kls, j) == 1)
						{
							bf.bm_set(imem, index);
						}
						index++;
						j++;
					}
				}
				// mflg 2 means the table is full at 12 bits, so a clear code is written and the
				// width and table are reset. The current pixel is then fed again to start a new
				// string, and the clear code that call returns is not written a second time.
				if (altb.mflg == 2)
				{
					kls = altb.clr;
					j = 0;
					while (j < altb.mcode)
					{
						if (bf.bm_qus(kls, j) == 1)
						{
							bf.bm_set(imem, index);
						}
						index++;
						j++;
					}
					altb.mcode = 3;
					altb.InitLz1Table(2);
					kls = altb.MakeLzCode(kt);
				}
				i++;
			}
			
			// Flushes the code of the string still pending in scode, then the end code 5.
			int j2;
			j2 = 0;
			while (j2 < altb.mcode)
			{
				if (bf.bm_qus(altb.scode, j2) == 1)
				{
					bf.bm_set(imem, index);
				}
				index++;
				j2++;
			}
			
			int kt2;
			kt2 = 5;
			j2 = 0;
			while (j2 < altb.mcode)
			{
				if (bf.bm_qus(kt2, j2) == 1)
				{
					bf.bm_set(imem, index);
				}
				index++;
				j2++;
			}
			int ptr, mx;
			// Rounds the bit count up to bytes, which are written as sub-blocks of at most 255
			// bytes, so 600 bytes become blocks of 255, 255 and 90.
			int ex = (index - 1) / 8 + 1;
			ptr = 0;
			mx = 0;
			while (mx == 0)
			{
				if (ex > 255)
				{
					ptr = 255;
					ex -= 255;
				}
				else
				{
					ptr = ex;
					mx = 1;
				}
				// Both branches store the low eight bits of the length.
				if (ptr > 127)
				{
					tmp[0] = (byte) (ptr - 256);
				}
				else
				{
					tmp[0] = (byte) ptr;
				}
				ByteFunc.SetString(tmp, gifs, is_index, 1); is_index += 1;
				ByteFunc.SetString(imem, gifs, is_index, ptr); is_index += ptr;
				imem = bf.shiftByte(imem, ptr);
			}
			// A zero-length block ends the image data and 0x3b ends the file.
			tmp[0] = 0;
			ByteFunc.SetString(tmp, gifs, is_index, 1); is_index += 1;
			tmp[0] = 0x3b;
			ByteFunc.SetString(tmp, gifs, is_index, 1); is_index += 1;
			
			byte[] g_gifs;
			g_gifs = new byte[is_index];
			i = 0;
			while (i < is_index)
			{
				g_gifs[i] = gifs[i]; i++;
			}
			return g_gifs;
		}
		
		/// <summary>
		/// mycode is the code of the string ending at this node, -1 when unused and -2 for the
		/// root, and point holds the child node for pixel value 0 or 1, or -1.
		/// </summary>
		public class LZ_TREE
		{
			private void  InitBlock(PniHead enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			public PniHead Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			internal int mycode;
			internal int[] point;
			private PniHead enclosingInstance;
			internal LZ_TREE(PniHead enclosingInstance)
			{
				InitBlock(enclosingInstance);
				point = new int[2];
				mycode = - 1;
				point[0] = - 1;
				point[1] = - 1;
			}
		}
		/// <summary>
		/// Holds the encoder state across MakeLzCode calls. ldat and ss hold the current string,
		/// oli and oi hold the node and position reached so far, and scode holds the code of the
		/// longest match.
		/// </summary>
		public class LZ1_TBL
		{
			public PniHead Enclosing_Instance
			{
				get
				{
					return enclosingInstance;
				}
				
			}
			internal LZ_TREE[] lt;
			internal int li;
			internal int oli;
			internal int oi;
			internal int[] ldat;
			internal byte[] sdat;
			internal int scode;
			internal int ncode;
			internal int mcode;
			internal int ss;
			internal int mflg;
			internal int clr;
			internal int end;
			private void  InitBlock(PniHead enclosingInstance)
			{
				this.enclosingInstance = enclosingInstance;
			}
			private PniHead enclosingInstance;
			internal LZ1_TBL(PniHead enclosingInstance)
			{
				InitBlock(enclosingInstance);
				lt = new LZ_TREE[4096];
				ldat = new int[4096];
				sdat = new byte[200];
			}
			
			/// <summary>
			/// Sets clr to 2 to the power min, so min 2 gives clr 4, end 5 and first free code 6,
			/// and then replaces all 4096 nodes with empty ones.
			/// </summary>
			public virtual void  InitLz1Table(int min)
			{
				int i;
				int bs;
				bs = 2;
				i = 1;
				while (i < min)
				{
					bs = bs * 2;
					i++;
				}
				clr = bs;
				end = bs + 1;
				ncode = bs + 2;
				i = 0;
				while (i < 4096)
				{
					lt[i] = new LZ_TREE(enclosingInstance);
					i++;
				}
				li = 0;
				i = 0;
				while (i < 4096)
				{
					ldat[i] = 0; i++;
				}
				ss = 0;
				mflg = 0;
				oli = 0;
				oi = 0;
			}
			public virtual int MakeLzCode(int code)
			{
				// A width increase flagged on the previous call takes effect here, after the code
				// that triggered it was written at the old width.
				if (mflg == 1)
				{
					mcode++;
					mflg = 0;
				}
				if (ss == 0)
				{
					ldat[0] = code;
					ss = 1;
					scode = code;
					lt[li].mycode = - 2;
					lt[li].point[code] = li + 1;
					li++;
					lt[li].mycode = code;
					return clr;
				}
				else
				{
					int i;
					int ps = - 1;
					int tx, ez;
					int ocli = - 1;
					ldat[ss] = code;
					ss++;
					// The walk along ldat resumes where the last call stopped, and a missing child
					// ends it by pushing oi past ss.
					while (oi < ss)
					{
						int kt;
						kt = ldat[oi];
						ocli = oli;
						if (lt[oli].point[kt] == - 1)
						{
							ps = - 1;
							oi = ss + 10;
						}
						else
						{
							oli = lt[oli].point[kt];
							ps = lt[oli].mycode;
						}
						oi++;
					}
					// With no match, a new node gets the next code, the previous match's code is
					// returned and the string restarts with this symbol.
					if (ps == - 1)
					{
						lt[ocli].point[code] = li + 1;
						if (oi > 0)
						{
							lt[li + 1].mycode = ncode++;
						}
						else
						{
							lt[li + 1].mycode = code;
						}
						li++;
						i = 0;
						while (i < ss)
						{
							ldat[i] = 0; i++;
						}
						ldat[0] = code;
						ss = 1;
						oli = 0;
						oi = 0;
						ez = 1;
						i = 0;
						while (i < mcode)
						{
							ez *= 2; i++;
						}
						// Once the new code reaches 2^mcode, such as 8 at width 3, the width grows
						// on the next call.
						if (!(lt[li].mycode < ez))
							mflg = 1;
						if (!(lt[li].mycode + 1 < ez))
						{
							if (mcode == 12)
							{
								tx = scode;
								mflg = 2;
								return tx;
							}
						}
						tx = scode;
						scode = code;
						return tx;
					}
					else
					{
						// On a match, this string's code is kept and nothing is emitted yet.
						scode = ps;
						return - 1;
					}
				}
			}
		}
	}
}
