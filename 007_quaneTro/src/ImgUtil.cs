/*
 * Converts bilevel images between an uncompressed 1-bit bitmap layout and a two-dimensional,
 * line-by-line bit code whose data follows a 10-byte header of "MR", width and height. Decoding
 * reads the code bit by bit through the cursor g_bn/g_hn. mode_get picks how the next run ends,
 * set_fugo, set_fugo8 or set_fugo9 paint it into fugoka relative to the previous line held in
 * sansyo, and line_end_func packs the finished line and makes it the next reference. set_allbit
 * drives this once per row and scales the rows into a bitmap; it calls init_img first, which
 * decoding needs, because a0 only starts at -1 and sansyo only carries its end marker after that
 * call. Encoding runs the other way in the nested MmrInfo, which compares each bitmap row with the
 * row above and writes mode and run-length codes as '0'/'1' text that MakeMMR packs into bits;
 * ConvImage picks decode, encode or pass-through by format number, and PressImage halves an image
 * into a new bitmap.
 */
using System;
using System.ServiceProcess;
using System.IO;
using System.Xml.XPath;
using System.Collections;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace quaneTro
{
	/// <summary>
	/// All decoding state lives in instance fields, so one instance decodes one image at a time;
	/// MakeBMP and PressImage build their own ImgUtil and ByteFunc objects for helper calls and
	/// leave this instance's state alone.
	/// </summary>
	public class ImgUtil
	{
		/// <summary>
		/// Reference line, one byte per pixel: 1 for black, 0 for white, and 2 as the end marker
		/// that init_img puts at index width, so widths must stay below 4000; after each line it
		/// holds the line just decoded.
		/// </summary>
		public byte[] sansyo = new byte[4000];
		/// <summary>
		/// Line being decoded, coded like sansyo; line_end_func copies it into sansyo and clears it
		/// back to 0 (white) after each line.
		/// </summary>
		public byte[] fugoka = new byte[4000];
		/// <summary>
		/// Bit cursor into the coded data: g_bn is the byte index and g_hn the bit index 0..7
		/// inside it; every get_* read moves it forward and back_byte moves it back one bit.
		/// </summary>
		public int g_bn;
		public int g_hn;
		/// <summary>
		/// Position in the current line where the next run starts; -1 means no run has been decoded
		/// on this line yet, and line_end_func resets it to that. set_fugo8 also accepts -2.
		/// </summary>
		public int a0;
		/// <summary>
		/// Last mode read by mode_get; disp_img tests it before reading, so once it is 999 every
		/// later disp_img call returns a blank row until init_img resets it.
		/// </summary>
		public int mode;
		/// <summary>
		/// Colour of the next run, 0 white and 1 black; the set_fugo methods other than set_fugo8
		/// derive it from the last pixel they placed.
		/// </summary>
		public int last_bw;
		/// <summary>
		/// Bytes in one line padded to 16 pixels, set by init_img; disp_img and line_end_func size
		/// their result arrays from it.
		/// </summary>
		public int bitsize;
		/// <summary>
		/// Format numbers matching ConvImage's inf and outf cases: 0 bitmap, 1 the MR code, 2 the
		/// case that goes through PniHead.
		/// </summary>
		public int BM, MR, GIF, JPEG;
		ByteFunc bf = new ByteFunc();
		public string codes = 0.ToString("0000") + ": ";
		public int cline = 0;
		public int dwrite = 0;

		public ImgUtil()
		{
			this.BM = 0;
			this.MR = 1;
			this.GIF = 2;
			this.JPEG = 3;
		}

		/// <summary>
		/// Resets the cursor, mode and both line buffers, so the first reference line is all white,
		/// and marks sansyo[iw] as the line end. The width is rounded up to 16: iw = 100 gives 100
		/// % 16 = 4, ww = 112, so bitsize and the return value are 14 bytes.
		/// </summary>
		public int init_img(int iw)
		{
			int ww;
			g_bn = 0;
			g_hn = 0;
			mode = 0;
			for (int i = 0; i < 4000; i++)
			{
				sansyo[i] = 0;
				fugoka[i] = 0;
			}
			sansyo[iw] = 2;
			if (iw % 16 == 0)
				ww = iw;
			else
				ww = iw + (16 - iw % 16);
			a0 = -1;
			bitsize = ww / 8;

			return ww / 8;
		}

		/// <summary>
		/// Reads the bit at the cursor, tested with mask bf.hensu[g_hn], as 0 or 1; after bit index
		/// 7 the cursor moves to bit 0 of the next byte.
		/// </summary>
		public int get_byte(byte[] bb)
		{
			int current;

			if ((bb[g_bn] & bf.hensu[g_hn]) == 0)
				current = (int)0;
			else
				current = (int)1;
			g_hn++;
			if (g_hn == 8)
			{
				g_hn = 0;
				g_bn++;
			}

			return current;
		}

		/// <summary>
		/// Reads two bits into 0..3, the first ORed in as bf.hensu[6] and the second as
		/// bf.hensu[7]; going by the decode tables in this class, the first bit read is the more
		/// significant one.
		/// </summary>
		public int get_2byte(byte[] bb)
		{
			int current;
			int kai = 0;
			for (current = 1; current > -1; current--)
			{
				if ((bb[g_bn] & bf.hensu[g_hn]) != 0)
				{
					kai |= bf.hensu[7 - current];
				}

				g_hn++;
				if (g_hn == 8)
				{
					g_hn = 0;
					g_bn++;
				}
			}

			return kai;
		}

		/// <summary>
		/// Like get_2byte for three bits, masks hensu[5] to hensu[7], giving 0..7 with the first
		/// bit read most significant.
		/// </summary>
		public int get_3byte(byte[] bb)
		{
			int current;
			int kai = 0;
			for (current = 2; current > -1; current--)
			{
				if ((bb[g_bn] & bf.hensu[g_hn]) != 0)
				{
					kai |= bf.hensu[7 - current];
				}

				g_hn++;
				if (g_hn == 8)
				{
					g_hn = 0;
					g_bn++;
				}
			}

			return kai;
		}

		/// <summary>
		/// Like get_2byte for four bits, masks hensu[4] to hensu[7], giving 0..15.
		/// </summary>
		public int get_4byte(byte[] bb)
		{
			int current;
			int kai = 0;
			for (current = 3; current > -1; current--)
			{
				if ((bb[g_bn] & bf.hensu[g_hn]) != 0)
				{
					kai |= bf.hensu[7 - current];
				}

				g_hn++;
				if (g_hn == 8)
				{
					g_hn = 0;
					g_bn++;
				}
			}

			return kai;
		}

		/// <summary>
		/// Moves the cursor back one bit, to bit 7 of the previous byte when at bit 0. The black
		/// decoder uses it after a three-bit read when only the first two bits belong to the code.
		/// Always returns 0.
		/// </summary>
		public int back_byte()
		{
			if (g_hn == 0)
			{
				g_bn--;
				g_hn = 7;
			}
			else
			{ 
				g_hn--;
			}

			return 0;
		}

		/// <summary>
		/// Reads one mode code and returns its mode number, which equals the index of the same bit
		/// string in MmrInfo.bmode. A leading 1 gives mode 1; otherwise two more bits give 2, 5 or
		/// 9, and 00 leads on to the longer codes for 3, 4, 6, 7 and 8.
		/// </summary>
		public int mode_get(byte[] bb)
		{
			if (get_byte(bb) == 1)
			{
				return 1;
			}

			int wk = get_2byte(bb);

			switch (wk)
			{
				case 0:
					if (get_byte(bb) == 1)
					{
						return 8;
					}

					wk = get_2byte(bb);
					switch (wk)
					{
						case 3:
							return 3;
						case 2:
							return 6;
						case 1:
							if (get_byte(bb) == 1)
								return 4;
							else
								return 7;
						// Six zero bits so far. A following 1 consumes three more bits and yields
						// 99, which disp_img ignores. Four more zeros and then a 1, twelve bits in
						// all, consume twelve further bits and yield 999, the end of the image.
						// Anything else gives -1.
						case 0:
							if (get_byte(bb) == 1)
							{
								get_byte(bb);
								get_2byte(bb);
								return 99;
							}
							if (get_4byte(bb) == 0)
								if (get_byte(bb) == 1)
								{
									get_4byte(bb);
									get_4byte(bb);
									get_4byte(bb);
									return 999;
								}
							return -1;
					}
					break;
				case 1:
					return 9; // Pass
				case 2:
					return 5; // Horizontal
				case 3:
					return 2;

			}

			return -1;
		}

		/// <summary>
		/// Decodes modes 1..7, which disp_img maps to offsets 0, +1, +2, +3, -1, -2 and -3. The
		/// scan stops at the first reference position i+1 whose colour changes to a value other
		/// than the current colour bn, or at the end marker; the loop increment leaves i on that
		/// position, and the run ends at i + offset.
		/// </summary>
		public int set_fugo(int offset)
		{
			int i = 0;
			int current;
			int ii = 0;

			// An out-of-range index anywhere in this block ends the method quietly: fields already
			// changed keep their new values, and the caller still gets 0.
			try
			{
				char bn, hai;
				if (this.a0 == -1)
					bn = (char)(0);
				else
					bn = (char)(last_bw);
				// Example: at line start (a0 = -1, bn = 0) with reference 0,0,1,1 the scan passes
				// i = -1 and 0, stops at i = 1 because sansyo[2] = 1, and leaves i = 2. Offset 0
				// gives a0 = 2, nothing is painted because the run is white, and fugoka[1] = 0
				// makes last_bw = 1.
				current = 0;
				for (i = a0; current == 0; i++)
				{
					if (i != -1)
						hai = (char)(sansyo[i]);
					else
						hai = (char)(0);
					if (sansyo[i + 1] == 2)
					{
						current = 1;
					}
					else  if (hai != sansyo[i + 1])
						if (bn != sansyo[i + 1])
						{
							current = 1;
						}
				}
				ii = i + offset;
				// Only black runs need writing, because fugoka is cleared to white after every
				// line.
				if (bn == 1)
				{
					for (i = a0; i < ii; i++)
					{
						fugoka[i] = (byte)bn;
					}

				}
				// The next colour is the opposite of the pixel just before the new a0; at a0 = 0
				// nothing lies before it and the next run is taken as black.
				this.a0 = ii;
				if (this.a0 == 0)
					last_bw = 1;
				else
				{
					if (fugoka[this.a0 - 1] == 1)
						last_bw = 0;
					else
						last_bw = 1;
				}
			}
			catch (IndexOutOfRangeException) { }

			return 0;
		}

		/// <summary>
		/// Mode 8 fills fugoka from a0 with the current colour up to a point found by counting
		/// reference changes back to that colour. last_bw is left as it was, so the next run
		/// continues in the same colour.
		/// </summary>
		public int set_fugo8()
		{
			int i, current;
			char kai, hai;

			if (this.a0 == -1) // first line
			{
				this.a0 = 0;
				last_bw = (int)0;
				kai = hai = (char)0;
			}
			else if (this.a0 == -2) // last line
			{
				this.a0 = 0;
				hai = kai = (char)last_bw;
			}
			else // normal line
			{
				kai = hai = (char)(last_bw);
			}
			// flg counts changes to the current colour. It starts at 1 when the reference pixel at
			// a0 already has that colour, so the scan ends at the next such change, and at 0
			// otherwise, so it ends at the second one. At a0 = 0, a white current colour also
			// starts it at 1.
			int flg = 0;
			if (hai == sansyo[a0])
			{
				// set_fugoka
				current = 0;
				flg = 1;
			}
			else
			{
				// search_sansyo
				current = 0;
				flg = 0;
				if (this.a0 == 0)
				{
					flg = 0;
					kai = (char)0;
					if (hai == kai)
						flg = 1;
				}
				else
				{
					if (hai == sansyo[a0 - 1])
						flg = 0;
				}
			}
			// Every visited index is painted, including the one where the scan stops, so a0 ends
			// on the reference position where the change lands. Example: a0 = 0, white, reference
			// 0,1,1,0 gives flg = 1, the change at index 3 makes flg = 2, indices 0..2 are painted
			// and a0 = 3.
			for (i = a0; current == 0; i++)
			{
				if (sansyo[i + 1] == 2)
				{
					current = 1;
				}
				else
				{
					if (sansyo[i] != sansyo[i + 1])
					{
						if (hai == sansyo[i + 1])
						{
							flg++;
						}
						if (flg > 1)
							current = 1;
					}
				}
				fugoka[i] = (byte)hai;
			}
			a0 = i;
			return 0;
		}

		/// <summary>
		/// Places two explicit runs from a0: length wlen in colour bw, then length blen in the
		/// other colour, painting whichever of them is black. Example: a0 = -1, wlen = 3, blen = 2,
		/// bw = 0 gives ii = 3 and a0 = 5, paints fugoka[3] and fugoka[4], and sets last_bw = 0 so
		/// the next run is white again.
		/// </summary>
		public int set_fugo9(int wlen, int blen, int bw)
		{
			int i, ii, iii;

			if (a0 == -1)
			{
				ii = wlen;
				a0 = ii + blen;
				iii = 0;
			}
			else
			{
				ii = a0 + wlen;
				iii = a0;
				a0 = ii + blen;
			}
			if (bw == 0)
			{
				for (i = ii; i < a0; i++)
				{
					fugoka[i] = 1;
				}
			}
			else
			{
				for (i = iii; i < ii; i++)
				{
					fugoka[i] = 1;
				}
			}
			if (fugoka[a0 - 1] == 1)
				last_bw = 0;
			else
				last_bw = 1;

			return 0;
		}

		/// <summary>
		/// Decodes one white run-length code as a tree of 4-, 2- and 1-bit reads and returns the
		/// length, the same one MmrInfo.wcnt lists beside that bit string in wmap. For example, the
		/// string in wmap[7] returns 7. Results above 63 are multiples of 64 that disp_img follows
		/// with another code; an unmatched pattern returns -1 with its bits already consumed.
		/// </summary>
		public int white_get(byte[] bb)
		{
			int point = get_4byte(bb);
			switch (point)
			{
				case 15:
					return 7;
				case 14:
					return 6;
				case 13:
					if (get_byte(bb) == 1)
						return 64;
					return 14 + get_byte(bb);
				case 12:
					return 5;
				case 11:
					return 4;
				case 10:
					if (get_byte(bb) == 0)
						return 9;
					return 16 + get_byte(bb);
				case 9:
					if (get_byte(bb) == 1)
						return 8;
					return 128;
				case 8:
					return 3;
				case 7:
					return 2;
				case 6:
					point = get_2byte(bb);
					switch (point)
					{
						case 3:
							point = get_byte(bb);
							switch (point)
							{
								case 1:
									return 256;
								case 0:
									return 1216 + get_2byte(bb) * 64;
							}
							break;
						case 2:
							point = get_2byte(bb);
							switch (point)
							{
								case 3:
									return 1088 + get_byte(bb) * 64;
								case 2:
									return 960 + get_byte(bb) * 64;
								case 1:
									return 832 + get_byte(bb) * 64;
								case 0:
									return 576;
							}
							break;
						case 1:
							point = get_2byte(bb);
							switch (point)
							{
								case 3:
									return 640;
								case 2:
									return 704 + get_byte(bb) * 64;
								case 1:
									return 512;
								case 0:
									return 448;
							}
							break;
						case 0:
							return	1664;
					}
					break;
				case 5:
					point = get_2byte(bb);
					switch (point)
					{
						case 3:
							return	192;
						case 2:
							return 55 + get_2byte(bb);
						case 1:
							if (get_byte(bb) == 1)
								return 25;
							else
								return 51 + get_byte(bb);
						case 0:
							if (get_byte(bb) == 1)
								return 49 + get_byte(bb);
							else
								return 24;
					}
					break;
				case 4:
					if (get_byte(bb) == 1)
					{
						point = get_2byte(bb);
						switch (point)
						{
							case 3:
								return 18;
							case 2:
								point = get_2byte(bb);
								switch (point)
								{
									case 3:
										return 1728;
									case 2:
										return 1600;
									case 1:
										return 1536;
									case 0:
										return 1472;
								}
								break;
							case 1:
								return 59 + get_byte(bb);
							case 0:
								return 27;
						}
					}
					else
						return 11;
					break;
				case 3:
					if (get_byte(bb) == 1)
						return 10;
					if (get_byte(bb) == 1)
					{
						point = get_2byte(bb);
						switch (point)
						{
							case 3:
								return 384;
							case 2:
								return 320;
							case 1:
								// This path reads the eight bits of wmap[0] and so returns the
								// zero-length run.
								return 0;
							case 0:
								return 63;
							default:
								return -1;
						}
					}
					if (get_byte(bb) == 1)
						return 61 + get_byte(bb);
					return 28;
				case 2:
					point = get_2byte(bb);
					switch (point)
					{
						case 3:
							if (get_byte(bb) == 1)
								return 21;
							return 43 + get_byte(bb);
						case 2:
							return 39 + get_2byte(bb);
						case 1:
							if (get_byte(bb) == 1)
								return 26;
							return 53 + get_byte(bb);
						case 0:
							return 12;
					}
					break;
				case 1:
					point = get_2byte(bb);
					switch (point)
					{
						case 3:
							return 1;
						case 2:
							if (get_byte(bb) == 1)
								return 31 + get_byte(bb);
							return 19;
						case 1:
							return 35 + get_2byte(bb);
						case 0:
							if (get_byte(bb) == 1)
								return 33 + get_byte(bb);
							return 20;
					}
					break;
				case 0:
					point = get_2byte(bb);
					switch (point)
					{
						case 3:
							return 13;
						case 2:
							if (get_byte(bb) == 1)
								return 47 + get_byte(bb);
							return 23;
						case 1:
							if (get_byte(bb) == 1)
								return 22;
							return 45 + get_byte(bb);
						case 0:
							point = get_2byte(bb);
							switch (point)
							{
								case 3:
									return 30;
								case 2:
									return 29;
								case 1:
									point = get_3byte(bb);
									switch (point)
									{
										case 0:
											return 1792;
										case 4:
											return 1856;
										case 5:
											return 1920;
										case 1:
											if (get_byte(bb) == 0)
												return 1984;
											return 2048;
										case 2:
											if (get_byte(bb) == 0)
												return 2112;
											return 2176;
										case 3:
											if (get_byte(bb) == 0)
												return 2240;
											return 2304;
										case 6:
											if (get_byte(bb) == 0)
												return 2368;
											return 2432;
										case 7:
											if (get_byte(bb) == 0)
												return 2496;
											return 2560;
									}
									break;
							}
							break;
					}
					break;
			}

			return -1;
		}

		/// <summary>
		/// Decodes one black run-length code the same way, matching bcnt and bmap. Some three-bit
		/// reads overshoot shorter codes and hand the extra bit back with back_byte. Unmatched
		/// patterns give -1.
		/// </summary>
		public int black_get(byte[] bb)
		{
			int wk;

			int point = get_2byte(bb);
			switch (point)
			{
				case 3:
					return 2;
				case 2:
					return 3;
				case 1:
					// After 01, a 0 gives length 1 and a 1 gives length 4, the codes in bmap[1]
					// and bmap[4].
					return 1 + get_byte(bb) * 3;
				case 0:
					point = get_2byte(bb);
					switch (point)
					{
						case 3:
							return 5;
						case 2:
							return 6;
						case 1:
							if (get_byte(bb) == 1)
								return 7;
							// After 00 and 01, a 1 gives 7; otherwise the result is 9 minus the
							// next bit, so 8 for a 1 and 9 for a 0.
							return 9 - get_byte(bb);
						case 0:
							point = get_3byte(bb);
							switch (point)
							{
								case 7:
									return 12;
								case 5:
									return 11;
								case 4:
									return 10;
								case 6:
									point = get_2byte(bb);
									switch (point)
									{
										case 0:
											return 15;
										case 3:
											if (get_byte(bb) == 1)
												return 0;
											if (get_byte(bb) == 1)
												return 42 + get_byte(bb);
											return 21;
										case 2:
											wk = get_3byte(bb);
											switch (wk)
											{
												// Values 0 and 1 mean the first two of these three
												// bits were 0 and the code is already complete;
												// back_byte returns the third bit to the next read.
												case 0:
												case 1:
													back_byte();
													return 20;
												default:
													return 32 + wk;
											}
										case 1:
											wk = get_3byte(bb);
											switch (wk)
											{
												case 6:
												case 7:
													back_byte();
													return 19;
												case 1:
													return 192;
												case 0:
													return 128;
												default:
													return 24 + wk;
											}
									}
									break;
								case 3:
									if (get_byte(bb) == 1)
										return 14;
									point = get_2byte(bb);
									switch (point)
									{
										case 0:
											return 17;
										case 2:
											return 30 + get_2byte(bb);
										case 1:
											point = get_2byte(bb);
											switch (point)
											{
												case 0:
													return 48;
												case 1:
													return 49;
												case 2:
													return 62;
												case 3:
													return 63;
											}
											break;
										case 3:
											if (get_byte(bb) == 1)
												return 22;
											return 40 + get_byte(bb);
									}
									break;
								case 2:
									if (get_byte(bb) == 0)
										return 13;
									point = get_2byte(bb);
									switch (point)
									{
										case 3:
											return 16;
										case 2:
											point = get_2byte(bb);
											switch (point)
											{
												case 3:
													return 256;
												case 2:
													return 61;
												case 1:
													return 58;
												case 0:
													return 57;
											}
											break;
										case 1:
											return 44 + get_2byte(bb);
										case 0:
											if (get_byte(bb) == 0)
												return 23;
											return 50 + get_byte(bb);
									}
									break;
								case 1:
									point = get_3byte(bb);
									switch (point)
									{
										case 7:
											return 64;
										case 0:
											return 18;
										case 6:
											wk = get_3byte(bb);
											switch (wk)
											{
												case 0:
												case 1:
													back_byte();
													return 54;
												default:
													return 768 + wk * 64;
											}
										case 5:
											point = get_2byte(bb);
											switch (point)
											{
												case 3:
													return 53;
												case 2:
													return 512 + get_byte(bb) * 64;
												case 1:
													return 448;
												case 0:
													return 384;
											}
											break;
										case 4:
											if (get_byte(bb) == 0)
												return 25;
											if (get_byte(bb) == 1)
												return 320;
											return 1664 + get_byte(bb) * 64;
										case 3:
											if (get_byte(bb) == 1)
												return 24;
											if (get_byte(bb) == 0)
												return 60;
											return 1536 + get_byte(bb) * 64;
										case 2:
											wk = get_3byte(bb);
											switch (wk)
											{
												case 6:
												case 7:
													back_byte();
													return 59;
												case 0:
												case 1:
													back_byte();
													return 56;
												default:
													return 1152 + wk * 64;
											}
										case 1:
											wk = get_3byte(bb);
											switch (wk)
											{
												case 6:
												case 7:
													back_byte();
													return 55;
												case 0:
												case 1:
													back_byte();
													return 52;
												default:
													return 512 + wk * 64;
											}
									}
									break;
								case 0:
									point = get_4byte(bb);
									switch (point)
									{
										case 8:
											return 1792;
										case 12:
											return 1856;
										case 13:
											return 1920;
										case 9:
											if (get_byte(bb) == 0)
												return 1984;
											return 2048;
										case 10:
											if (get_byte(bb) == 0)
												return 2112;
											return 2176;
										case 11:
											if (get_byte(bb) == 0)
												return 2240;
											return 2304;
										case 14:
											if (get_byte(bb) == 0)
												return 2368;
											return 2432;
										case 15:
											if (get_byte(bb) == 0)
												return 2496;
											return 2560;
									}
									break;
							}
							break;
					}
					break;
			}

			return -1;
		}
		/// <summary>
		/// Packs fugoka into 16-pixel words. Each word starts at 65535 and has bf.shensu[bit] XORed
		/// out for every black pixel, while each pixel is copied into sansyo as the next reference
		/// and fugoka is cleared. Example: ww = 100 fills six full words and a seventh from the
		/// last 4 pixels.
		/// </summary>
		public ushort[] line_end_func(int ww)
		{
			int i, current, kai, bit;

			ushort[] wk = new ushort[bitsize];
			ushort unit;

			fugoka[a0] = 2;
			i = 0;
			kai = ww / 16;
			for (current = 0; current < kai; current++)
			{
				unit = (ushort)65535;
				for (bit = 0; bit < 16; bit++)
				{
					sansyo[i] = fugoka[i];
					if (fugoka[i] == 1)
					{
						unit ^= bf.shensu[bit];
						fugoka[i] = 0;
					}

					i++;
				}

				wk[current] = unit;
			}

			unit = (ushort)65535;
			kai = ww % 16;
			for (bit = 0; bit < kai; bit++)
			{
				sansyo[i] = fugoka[i];
				if (fugoka[i] == 1)
				{
					unit ^= bf.shensu[bit];
					fugoka[i] = 0;
				}

				i++;
			}

			if (kai > 0)
			{
				wk[current] = unit;
			}
			// After the loops i equals ww, and sansyo keeps the end marker init_img put there, so
			// the scans on the next line still stop at it.
			if (sansyo[i] != 2)
			{
				sansyo[i] = fugoka[i];
			}
			fugoka[i] = 0;
			// -1 tells the set_fugo methods that the next line starts with a white run at position
			// 0.
			this.a0 = -1;

			return wk;
		}

		/// <summary>
		/// Decodes one line: applies modes until a0 reaches iw, then returns line_end_func's packed
		/// words. Modes -1 and 99 match no case and leave the line as is. If 999 ends the loop
		/// first, a row of bitsize words each set to 255 is returned instead; ih is not read.
		/// </summary>
		public ushort[] disp_img(int iw, int ih, byte[] bb)
		{
			int cepar, cepar1, cepar2;
			int wall, wall2, wall3;
			int wk, wk2, wk3;

			while (mode != 999)
			{
				mode = mode_get(bb);
				switch (mode)
				{
					case 1:
						this.set_fugo(0);
						break;
					case 2:
						this.set_fugo(1);
						break;
					case 3:
						this.set_fugo(2);
						break;
					case 4:
						this.set_fugo(3);
						break;
					case 5:
						this.set_fugo(-1);
						break;
					case 6:
						this.set_fugo(-2);
						break;
					case 7:
						this.set_fugo(-3);
						break;
					case 8:
						this.set_fugo8();
						break;
					// Mode 9 carries two explicit lengths: first the current colour (white at line
					// start), then the other one. A white value above 63 is a multiple of 64 and
					// is followed by another code, up to four codes in all; black allows up to
					// three. Example: white codes 64 and 5 give cepar = 69.
					case 9:	// Pass 
						if (a0 == -1)
							cepar2 = 0;
						else
							cepar2 = last_bw;
						if (cepar2 == 0)	// white
						{
							cepar = white_get(bb);
							if (cepar > 63)
							{
								wall = white_get(bb);
								if (wall > 63)
								{
									wall2 = white_get(bb);
									if (wall2 > 63)
									{
										wall3 = white_get(bb);
										cepar += wall + wall2 + wall3;
									}
									else
									{
										cepar += wall + wall2;
									}
								}
								else
								{
									cepar += wall;
								}
							}

							cepar1 = black_get(bb);
							if (cepar1 > 63)
							{
								wk = black_get(bb);
								if (wk > 63)
								{
									wk2 = black_get(bb);
									cepar1 += wk + wk2;
								}
								else
								{
									cepar1 += wk;
								}
							}
						}
						else // black
						{
							// With black as the current colour the order flips: a black length
							// first, then a white one, with the same limits on follow-on codes.
							cepar = black_get(bb);
							if (cepar > 63)
							{
								wall = black_get(bb);
								if (wall > 63)
								{
									wall2 = black_get(bb);
									cepar += wall + wall2;
								}
								else
								{
									cepar += wall;
								}
							}

							cepar1 = white_get(bb);
							if (cepar1 > 63)
							{
								wk = white_get(bb);
								if (wk > 63)
								{
									wk2 = white_get(bb);
									if (wk2 > 63)
									{
										wk3 = white_get(bb);
										cepar1 += wk + wk2 + wk3;
									}
									else
									{
										cepar1 += wk + wk2;
									}
								}
								else
								{
									cepar1 += wk;
								}
							}
						}
						// cepar2 tells set_fugo9 which of the two runs is black and must be
						// painted.
						this.set_fugo9(cepar, cepar1, cepar2);
						break;
				}

				// The line counts as done once a0 reaches iw, even if the last run overshoots it.
				if (a0 >= iw)
				{
					return line_end_func(iw);
				}
			}

			ushort[] ret;
			ret = new ushort[bitsize];
			for (int i = 0; i < bitsize; i++)
			{
				ret[i] = 255;
			}

			return ret;
		}

		/// <summary>
		/// Decodes the coded image ib into the 1-bit bitmap buffer mb, shrinking it by div in both
		/// directions; iw is the output row width padded to 32 pixels and ih the output height. mb
		/// starts as all 255 (white), and each black source pixel clears its target bit, so a
		/// target pixel turns black if any source pixel mapped onto it is black.
		/// </summary>
		public void set_allbit(byte[] mb, byte[] ib, int iw, int ih, int width, int height, int div)
		{
			ushort[] wk;
			int cepar;
			int wall;

			int www = width;
			if (www % 32 != 0)
				www += 32 - www % 32;
			for (cepar = 0; cepar < mb.Length; cepar++)
			{
				mb[cepar] = (byte)255;
			}
			// File header: signature, a file size of ih*iw/8 + 62, two reserved zeros, and pixel
			// data at byte 62, after the 14-byte file header, the 40-byte info header and two
			// 4-byte palette entries.
			ByteFunc.SetString("BM", mb, 0, 2);
			ByteFunc.SetInt(ih * iw / 8 + 62, mb, 2);
			ByteFunc.SetShort((ushort)0, mb, 6);
			ByteFunc.SetShort((ushort)0, mb, 8);
			ByteFunc.SetInt(62, mb, 10);

			// Palette entry 1 (bytes 58..61) is white, while the last SetInt below writes entry 0
			// at bytes 54..57 as zero, black; so a set bit is white and a cleared bit black.
			mb[58] = 255;
			mb[59] = 255;
			mb[60] = 255;
			mb[61] = 255;

			// Info header: size 40, width, height/div, one plane, one bit per pixel, no
			// compression, image size mb.Length - 62, then resolution and colour-count fields left
			// at 0.
			wall = 14;
			ByteFunc.SetInt(40, mb, wall);
			wall += 4;
			ByteFunc.SetInt(width, mb, wall);
			wall += 4;
			ByteFunc.SetInt(height / div, mb, wall);
			wall += 4;
			ByteFunc.SetShort((ushort)1, mb, wall);
			wall += 2;
			ByteFunc.SetShort((ushort)1, mb, wall);
			wall += 2;
			ByteFunc.SetInt(0, mb, wall);
			wall += 4;
			ByteFunc.SetInt(mb.Length - 62, mb, wall);
			wall += 4;
			ByteFunc.SetInt(0, mb, wall);
			wall += 4;
			ByteFunc.SetInt(0, mb, wall);
			wall += 4;
			ByteFunc.SetInt(0, mb, wall);
			wall += 4;
			ByteFunc.SetInt(0, mb, wall);
			wall += 4;
			ByteFunc.SetInt(0, mb, wall);
			wall += 4;
			wall += 3;
			mb[wall] = 0;
			// The 10-byte header MakeMMR writes is passed to bf.shiftByte with that length before
			// decoding begins at the first code bit.
			byte[] gbcm = bf.shiftByte(ib, 10);

			init_img(width);
			for (cepar = 0; cepar < height; cepar++)
			{
				wk = disp_img(width, height, gbcm);
				for (int ii = 0; ii < www; ii++)
				{
					if (ii < width)
					{
						if (bf.bms_qus(wk, ii) == 0)
						{
							// Bitmap rows are stored bottom-up, so source row cepar goes to stored
							// row (height - cepar - div) / div, clamped at 0. Example: height 100,
							// div 2: row 0 gives 98/2 = 49, the top line; rows 1 and 2 give 48;
							// rows 97 to 99 give 0. The bit offset is then (row * iw/8 + 62) * 8 +
							// ii/div.
							int moji = height - cepar - div;
							if (moji < 0)
								moji = 0;
							if (bf.bmh_qus(mb,
								 (moji / div * iw / 8 + 62) * 8 + ii / div) == 1)
							{
								bf.bmh_unset(mb,
									(moji / div * iw / 8 + 62) * 8 + ii / div);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Packs bar's text, one '0' or '1' character per bit, after a 10-byte header of "MR", the
		/// width at byte 2 and the height at byte 6. The character at stream position p sets bit p
		/// + 80, past the header's 80 bits. Length/8 + 11 adds one byte for a final partial byte:
		/// 21 characters give 2 + 11 = 13 bytes, with bits 80..100 in bytes 10..12. bar is closed
		/// before returning.
		/// </summary>
		public byte[] MakeMMR(ByteFunc bf, WsString bar, int width, int height)
		{
			bar.Flush();
			MemoryStream dat = bar.GetStream();
			byte[] bb = new byte[(int)(dat.Length / 8) + 11];
			for (int i = 0; i < bb.Length; i++)
				bb[i] = 0;
			ByteFunc.SetString("MR", bb, 0, 2);
			ByteFunc.SetInt(width, bb, 2);
			ByteFunc.SetInt(height, bb, 6);
			dat.Seek(0, SeekOrigin.Begin);
			int cepar;
			byte[] temp = new byte[2000];
			for (int kai = 0; kai < dat.Length; kai += 2000)
			{
				int len = dat.Read(temp, 0, 2000);
				for (cepar = 0; cepar < len; cepar++)
				{
					if (temp[cepar] == '1')
					{
						bf.bmh_set(bb, kai + cepar + 80);
					}
				}
			}
			bar.Close();
			return bb;
		}

		/// <summary>
		/// Bitmap rows here are padded to 32 pixels, so a width of 100 becomes 128.
		/// </summary>
		public int GetBmpWidth(int iww)
		{
			int ret = GetBmpWidth(iww, 32);
			return ret;
		}

		/// <summary>
		/// Rounds iww up to the next multiple of mod: 100 with mod 4 stays 100, and 101 becomes
		/// 104.
		/// </summary>
		public int GetBmpWidth(int iww, int mod)
		{
			if (iww % mod != 0)
			{
				iww += mod - iww % mod;
			}

			return iww;
		}

		// read bmp data
		public ArrayList ReadBmpLine(byte[] bmp, ref int width)
		{
			// Splits a 1-bit bitmap into rows, with list index 0 as the top row. Width and height
			// come from byte offsets 18 and 22, pixel data is taken to start at byte 62, and each
			// row is GetBmpWidth(width)/8 bytes, read from the end because rows are stored
			// bottom-up. width is returned through the ref parameter.
			width = ByteFunc.SubInt(bmp, 18);
			int height = ByteFunc.SubInt(bmp, 22);
			int www = GetBmpWidth(width);
			ArrayList ret = new ArrayList();
			for (int i = 0; i < height; i++)
			{
				byte[] work = new byte[www / 8];
				byte[] line = ByteFunc.SubByte(bmp, 62 + (height - i - 1) * www / 8,
					www / 8);
				ret.Add(line);
			}

			return ret;
		}

		// convert to image
		public virtual byte[] ConvImage(byte[] ib, int inf, int outf, int[] wh, int div)
		{
			// Converts ib from format inf to outf (0 bitmap, 1 the MR code, 2 through PniHead);
			// wh[0] and wh[1] receive width and height on the paths that read them, and div
			// shrinks a decoded MR image.
			byte[] gb = null;
			byte[] gbcm = null;
			// When inf equals outf, MR data comes back without its 10-byte header after wh is
			// filled from that header; any other format is returned unchanged.
			if (inf == outf)
			{
				if (inf == 1)
				{
					wh[0] = ByteFunc.SubInt(ib, 2);
					wh[1] = ByteFunc.SubInt(ib, 6);
					gb = bf.shiftByte(ib, 10);
					return (gb);
				}
				else
					return ib;
			}
			int width;
			int height;
			int height2;
			int www;
			int size;
			int i;
			switch (inf)
			{
				case 0:
					gb = new byte[ib.Length];
					for (i = 0; i < ib.Length; i++)
					{
						gb[i] = ib[i];
					}
					break;
				// convert from MMR
				case 1:
					// Decoded bitmap size is width/div rounded up to 32 pixels, times height/div
					// rows, plus 62 header bytes. Example: width 1728, height 2200, div 2 gives
					// www = 864, height2 = 1100 and 1100 * 864 / 8 + 62 = 118862 bytes.
					width = ByteFunc.SubInt(ib, 2);
					height = ByteFunc.SubInt(ib, 6);
					www = width / div;
					height2 = height / div;
					if (www % 32 != 0)
						www += 32 - www % 32;
					size = height2 * www / 8 + 62;
					wh[0] = width;
					wh[1] = height;
					gb = new byte[size];
					set_allbit(gb, ib, www, height2, width, height, div);
					break;
				// Input format 2 leaves gb null, so outf 0 returns null and outf 1 skips encoding.
				case 2:
					break;
			}
			switch (outf)
			{
				case 0:
					return gb;
				case 1:
					// Encodes row by row, each against the row above; the first row's reference is
					// all 255 bytes, a white line.
					if (gb != null)
					{
						WsString bar = new WsString();
						MmrInfo minf = new MmrInfo();
						int width2 = 0, tlen = 0;
						ArrayList barline = this.ReadBmpLine(gb, ref width2);
						byte[] bline = new byte[width2 / 8 + 1];
						for (i = 0; i < bline.Length; i++)
							bline[i] = 255;
						for (i = 0; i < barline.Count; i++)
						{
							if (i > 0)
								bline = (byte[])barline[i - 1];
							byte[] line = (byte[])barline[i];
							minf.GetLineMMR(bf, bline, line, width2, ref tlen, bar, i);
						}
						wh[0] = width2;
						wh[1] = barline.Count;
						gbcm = MakeMMR(bf, bar, width2, barline.Count);
					}
					break;
				case 2:
					PniHead phead = new PniHead(gb, gb.Length, BM);
					wh[0] = phead.w;
					wh[1] = phead.h;
					gbcm = phead.pnetEnGif();
					break;
			}

			return gbcm;
		}

		/// <summary>
		/// Returns a new array for one line of iww pixels, iww/8 bytes with every bit 0 (black).
		/// </summary>
		public byte[] NewByte(int iww)
		{
			byte[] temp = new byte[iww / 8];
			return temp;
		}

		// make bmp by black/white line
		public byte[] MakeBMP(ArrayList nar, int width, int height, int div)
		{
			// Builds a 1-bit bitmap from the rows in nar (index 0 is the top row), in which a 0
			// bit is black. The buffer starts all 255, white, with the same header set_allbit
			// writes, and each 0 bit clears bit (wall/div * www/8 + 62) * 8 + i/div.
			ByteFunc bf = new ByteFunc();
			ImgUtil iu = new ImgUtil();
			int www = width / div;
			int height2 = height / div;
			www = iu.GetBmpWidth(www);
			int w2 = height2 * www / 8 + 62;
			byte[] bar = new byte[w2];
			int wall;
			int cepar, wall2;
			int www2 = width;
			if (www2 % 32 != 0)
				www2 += 32 - www2 % 32;
			for (cepar = 0; cepar < bar.Length; cepar++)
			{
				bar[cepar] = (byte)255;
			}
			ByteFunc.SetString("BM", bar, 0, 2);
			ByteFunc.SetInt(height2 * www / 8 + 62, bar, 2);
			ByteFunc.SetShort((ushort)0, bar, 6);
			ByteFunc.SetShort((ushort)0, bar, 8);
			ByteFunc.SetInt(62, bar, 10);

			bar[58] = 255;
			bar[59] = 255;
			bar[60] = 255;
			bar[61] = 255;

			wall2 = 14;
			ByteFunc.SetInt(40, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(width, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(height / div, bar, wall2);
			wall2 += 4;
			ByteFunc.SetShort((ushort)1, bar, wall2);
			wall2 += 2;
			ByteFunc.SetShort((ushort)1, bar, wall2);
			wall2 += 2;
			ByteFunc.SetInt(0, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(bar.Length - 62, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(0, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(0, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(0, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(0, bar, wall2);
			wall2 += 4;
			ByteFunc.SetInt(0, bar, wall2);
			wall2 += 4;
			wall2 += 3;
			bar[wall2] = 0;
			for (cepar = 0; cepar < nar.Count; cepar++)
			{
				byte[] bline = (byte[])nar[cepar];
				for (int i = 0; i < www2; i++)
				{
					if (i < width)
					{
						if (bf.bmh_qus(bline, i) == 0)
						{
							// Stored row for source row cepar, counting bottom-up: with div 1 and
							// height 3, rows 0, 1 and 2 go to 1-based... stored rows 2, 1 and 0.
							wall = height - cepar - div;
							bf.bmh_unset(bar,
								(wall / div * www / 8 + 62) * 8 + i / div);
						}
					}
				}
			}

			return bar;
		}

		/// <summary>
		/// Turns a level cno into 1 or 0. Above 250 it is always 1 and at 5 or below always 0; in
		/// between it is 1 with chance cno/256, since rd.Next(256) is 0..255 and exactly cno of
		/// those values exceed 255 - cno. Example: cno = 128 gives 1 for draws 128..255, half the
		/// time.
		/// </summary>
		public int IsBW(int cno, Random rd)
		{
			int ret = 0;
			if (cno > 250)
			{
				ret = 1;
			}
			else if (cno > 5)
			{
				if (rd.Next(256) > 255 - cno)
				{
					ret = 1;
				}
			}
			return ret;
		}

		/// <summary>
		/// Halves an image in both directions into a 1-bit bitmap via MakeBMP. Type 0 takes a 1-bit
		/// bitmap, type 1 any image System.Drawing can load, and other types return null. An output
		/// bit is set (white) only when all four pixels of its 2x2 block are set, or both pixels on
		/// a last unpaired row, so any black source pixel makes the output black.
		/// </summary>
		public byte[] PressImage(byte[] mb, int type)
		{
			byte[] gbcm = null;
			ByteFunc bf = new ByteFunc();
			ImgUtil iu = new ImgUtil();
			int i, ii;
			int width = 0, height = 0, www = 0;
			if (type == 0)
			{
				ArrayList wk = iu.ReadBmpLine(mb, ref width);
				height = wk.Count;
				// The output width is half the source width rounded up: 101 gives 51, and a
				// 51-pixel row takes 64 bits, so kline is 8 bytes.
				www = (width + 1) / 2;
				int www2 = iu.GetBmpWidth(www);
				ArrayList karr = new ArrayList();
				for (i = 0; i < height; i += 2)
				{
					byte[] bline = (byte[])wk[i];
					byte[] bline2 = null;
					if (i + 1 < height)
					{
						bline2 = (byte[])wk[i + 1];
					}
					byte[] kline = new byte[www2 / 8];
					for (ii = 0; ii < kline.Length; ii++)
						kline[ii] = 0;
					// With an odd width, ii + 1 reaches width and reads a padding bit, which the
					// rows from ReadBmpLine still contain.
					for (ii = 0; ii < width; ii += 2)
					{
						if (bline2 != null)
						{
							int cepar = 0;
							if (bf.bmh_qus(bline, ii) == 1)
							{
								cepar++;
							}
							if (bf.bmh_qus(bline, ii + 1) == 1)
							{
								cepar++;
							}
							if (bf.bmh_qus(bline2, ii) == 1)
							{
								cepar++;
							}
							if (bf.bmh_qus(bline2, ii + 1) == 1)
							{
								cepar++;
							}
							if (cepar > 3)
							{
								bf.bmh_set(kline, ii / 2);
							}
						}
						else
						{
							int cepar = 0;
							if (bf.bmh_qus(bline, ii) == 1)
							{
								cepar++;
							}
							if (bf.bmh_qus(bline, ii + 1) == 1)
							{
								cepar++;
							}
							if (cepar > 1)
							{
								bf.bmh_set(kline, ii / 2);
							}
						}
					}
					karr.Add(kline);
				}
				gbcm = MakeBMP(karr, www, karr.Count, 1);
			}
			else if (type == 1)
			{
				// Re-saves the loaded image as a bitmap and reads its rows one byte per pixel from
				// offset 1078, which is 14 + 40 + 256 * 4, the file and info headers plus a
				// 256-entry palette. Rows are width rounded up to 4 bytes and stored bottom-up, so
				// row i starts at 1078 + (Height - i - 1) * www3.
				MemoryStream ms = new MemoryStream(mb);
				Bitmap bit = new Bitmap(ms);
				height = bit.Height;
				width = bit.Width;
				www = (width + 1) / 2;
				int www2 = iu.GetBmpWidth(www);
				int www3 = iu.GetBmpWidth(width, 4);
				ArrayList karr = new ArrayList();
				MemoryStream ms2 = new MemoryStream();
				bit.Save(ms2, System.Drawing.Imaging.ImageFormat.Bmp);
				// Each byte passes through IsBW, so levels between 6 and 250 can come out
				// differently on every call.
				Random rd = new Random();
				byte[] ar = ms2.GetBuffer();
				for (i = 0; i < bit.Height; i += 2)
				{
					byte[] kline = iu.NewByte(www2);
					if (i + 1 < height)
					{
						byte[] bline = new byte[www3];
						byte[] bline2 = new byte[www3];
						ms2.Seek(1078 + (bit.Height - i - 1) * www3, SeekOrigin.Begin);
						ms2.Read(bline, 0, www3);
						ms2.Seek(1078 + (height - i - 2) * www3, SeekOrigin.Begin);
						ms2.Read(bline2, 0, www3);
						for (ii = 0; ii < width; ii += 2)
						{
							int cepar = 0;
							if (iu.IsBW(bline[ii], rd) == 1)
							{
								cepar++;
							}
							if (iu.IsBW(bline[ii + 1], rd) == 1)
							{
								cepar++;
							}
							if (iu.IsBW(bline2[ii], rd) == 1)
							{
								cepar++;
							}
							if (iu.IsBW(bline2[ii + 1], rd) == 1)
							{
								cepar++;
							}
							if (cepar > 3)
							{
								bf.bmh_set(kline, ii / 2);
							}
						}
					}
					else
					{
						byte[] bline = new byte[www3];
						ms2.Seek(1078 + (height - i - 1) * www3, SeekOrigin.Begin);
						ms2.Read(bline, 0, www3);
						for (ii = 0; ii < width; ii += 2)
						{
							int cepar = 0;
							if (iu.IsBW(bline[ii], rd) == 1)
							{
								cepar++;
							}
							if (iu.IsBW(bline[ii + 1], rd) == 1)
							{
								cepar++;
							}
							if (cepar > 1)
							{
								bf.bmh_set(kline, ii / 2);
							}
						}
					}
					karr.Add(kline);
				}
				ms2.Close();
				ms.Close();
				gbcm = MakeBMP(karr, www, karr.Count, 1);
			}
			return gbcm;
		}

			/// <summary>
			/// Encoder state and code tables for one image. colorflg is the colour of the run being
			/// coded, 1 for white and 0 for black, to match bitmap bits where 1 is white; bcolorflg
			/// is its opposite, and mode is the last mode written.
			/// </summary>
			public class MmrInfo
			{
				public int[] wcnt;
				public string[] wmap;
				public int[] bcnt;
				public string[] bmap;
				public string[] bmode;
				public int a0 = -1;
				public int colorflg = 1;
				public int bcolorflg = 0;
				public int mode = 0;

				/// <summary>
				/// Indices 0..63 hold the codes for run lengths 0..63; 64..90 hold multiples of 64
				/// up to 1728, with separate white and black strings; 91..103 hold lengths
				/// 1792..2560, whose codes the closing loop copies so both colours share them.
				/// bmode lists the mode codes under the numbers ImgUtil.mode_get returns.
				/// </summary>
				public MmrInfo()
				{
					wcnt = new int[104];
					wmap = new string[104];
					bcnt = new int[104];
					bmap = new string[104];
					wcnt[0] = 0;
					wmap[0] = "00110101";
					bcnt[0] = 0;
					bmap[0] = "0000110111";
					wcnt[1] = 1;
					wmap[1] = "000111";
					bcnt[1] = 1;
					bmap[1] = "010";
					wcnt[2] = 2;
					wmap[2] = "0111";
					bcnt[2] = 2;
					bmap[2] = "11";
					wcnt[3] = 3;
					wmap[3] = "1000";
					bcnt[3] = 3;
					bmap[3] = "10";
					wcnt[4] = 4;
					wmap[4] = "1011";
					bcnt[4] = 4;
					bmap[4] = "011";
					wcnt[5] = 5;
					wmap[5] = "1100";
					bcnt[5] = 5;
					bmap[5] = "0011";
					wcnt[6] = 6;
					wmap[6] = "1110";
					bcnt[6] = 6;
					bmap[6] = "0010";
					wcnt[7] = 7;
					wmap[7] = "1111";
					bcnt[7] = 7;
					bmap[7] = "00011";
					wcnt[8] = 8;
					wmap[8] = "10011";
					bcnt[8] = 8;
					bmap[8] = "000101";
					wcnt[9] = 9;
					wmap[9] = "10100";
					bcnt[9] = 9;
					bmap[9] = "000100";
					wcnt[10] = 10;
					wmap[10] = "00111";
					bcnt[10] = 10;
					bmap[10] = "0000100";
					wcnt[11] = 11;
					wmap[11] = "01000";
					bcnt[11] = 11;
					bmap[11] = "0000101";
					wcnt[12] = 12;
					wmap[12] = "001000";
					bcnt[12] = 12;
					bmap[12] = "0000111";
					wcnt[13] = 13;
					wmap[13] = "000011";
					bcnt[13] = 13;
					bmap[13] = "00000100";
					wcnt[14] = 14;
					wmap[14] = "110100";
					bcnt[14] = 14;
					bmap[14] = "00000111";
					wcnt[15] = 15;
					wmap[15] = "110101";
					bcnt[15] = 15;
					bmap[15] = "000011000";
					wcnt[16] = 16;
					wmap[16] = "101010";
					bcnt[16] = 16;
					bmap[16] = "0000010111";
					wcnt[17] = 17;
					wmap[17] = "101011";
					bcnt[17] = 17;
					bmap[17] = "0000011000";
					wcnt[18] = 18;
					wmap[18] = "0100111";
					bcnt[18] = 18;
					bmap[18] = "0000001000";
					wcnt[19] = 19;
					wmap[19] = "0001100";
					bcnt[19] = 19;
					bmap[19] = "00001100111";
					wcnt[20] = 20;
					wmap[20] = "0001000";
					bcnt[20] = 20;
					bmap[20] = "00001101000";
					wcnt[21] = 21;
					wmap[21] = "0010111";
					bcnt[21] = 21;
					bmap[21] = "00001101100";
					wcnt[22] = 22;
					wmap[22] = "0000011";
					bcnt[22] = 22;
					bmap[22] = "00000110111";
					wcnt[23] = 23;
					wmap[23] = "0000100";
					bcnt[23] = 23;
					bmap[23] = "00000101000";
					wcnt[24] = 24;
					wmap[24] = "0101000";
					bcnt[24] = 24;
					bmap[24] = "00000010111";
					wcnt[25] = 25;
					wmap[25] = "0101011";
					bcnt[25] = 25;
					bmap[25] = "00000011000";
					wcnt[26] = 26;
					wmap[26] = "0010011";
					bcnt[26] = 26;
					bmap[26] = "000011001010";
					wcnt[27] = 27;
					wmap[27] = "0100100";
					bcnt[27] = 27;
					bmap[27] = "000011001011";
					wcnt[28] = 28;
					wmap[28] = "0011000";
					bcnt[28] = 28;
					bmap[28] = "000011001100";
					wcnt[29] = 29;
					wmap[29] = "00000010";
					bcnt[29] = 29;
					bmap[29] = "000011001101";
					wcnt[30] = 30;
					wmap[30] = "00000011";
					bcnt[30] = 30;
					bmap[30] = "000001101000";
					wcnt[31] = 31;
					wmap[31] = "00011010";
					bcnt[31] = 31;
					bmap[31] = "000001101001";
					wcnt[32] = 32;
					wmap[32] = "00011011";
					bcnt[32] = 32;
					bmap[32] = "000001101010";
					wcnt[33] = 33;
					wmap[33] = "00010010";
					bcnt[33] = 33;
					bmap[33] = "000001101011";
					wcnt[34] = 34;
					wmap[34] = "00010011";
					bcnt[34] = 34;
					bmap[34] = "000011010010";
					wcnt[35] = 35;
					wmap[35] = "00010100";
					bcnt[35] = 35;
					bmap[35] = "000011010011";
					wcnt[36] = 36;
					wmap[36] = "00010101";
					bcnt[36] = 36;
					bmap[36] = "000011010100";
					wcnt[37] = 37;
					wmap[37] = "00010110";
					bcnt[37] = 37;
					bmap[37] = "000011010101";
					wcnt[38] = 38;
					wmap[38] = "00010111";
					bcnt[38] = 38;
					bmap[38] = "000011010110";
					wcnt[39] = 39;
					wmap[39] = "00101000";
					bcnt[39] = 39;
					bmap[39] = "000011010111";
					wcnt[40] = 40;
					wmap[40] = "00101001";
					bcnt[40] = 40;
					bmap[40] = "000001101100";
					wcnt[41] = 41;
					wmap[41] = "00101010";
					bcnt[41] = 41;
					bmap[41] = "000001101101";
					wcnt[42] = 42;
					wmap[42] = "00101011";
					bcnt[42] = 42;
					bmap[42] = "000011011010";
					wcnt[43] = 43;
					wmap[43] = "00101100";
					bcnt[43] = 43;
					bmap[43] = "000011011011";
					wcnt[44] = 44;
					wmap[44] = "00101101";
					bcnt[44] = 44;
					bmap[44] = "000001010100";
					wcnt[45] = 45;
					wmap[45] = "00000100";
					bcnt[45] = 45;
					bmap[45] = "000001010101";
					wcnt[46] = 46;
					wmap[46] = "00000101";
					bcnt[46] = 46;
					bmap[46] = "000001010110";
					wcnt[47] = 47;
					wmap[47] = "00001010";
					bcnt[47] = 47;
					bmap[47] = "000001010111";
					wcnt[48] = 48;
					wmap[48] = "00001011";
					bcnt[48] = 48;
					bmap[48] = "000001100100";
					wcnt[49] = 49;
					wmap[49] = "01010010";
					bcnt[49] = 49;
					bmap[49] = "000001100101";
					wcnt[50] = 50;
					wmap[50] = "01010011";
					bcnt[50] = 50;
					bmap[50] = "000001010010";
					wcnt[51] = 51;
					wmap[51] = "01010100";
					bcnt[51] = 51;
					bmap[51] = "000001010011";
					wcnt[52] = 52;
					wmap[52] = "01010101";
					bcnt[52] = 52;
					bmap[52] = "000000100100";
					wcnt[53] = 53;
					wmap[53] = "00100100";
					bcnt[53] = 53;
					bmap[53] = "000000110111";
					wcnt[54] = 54;
					wmap[54] = "00100101";
					bcnt[54] = 54;
					bmap[54] = "000000111000";
					wcnt[55] = 55;
					wmap[55] = "01011000";
					bcnt[55] = 55;
					bmap[55] = "000000100111";
					wcnt[56] = 56;
					wmap[56] = "01011001";
					bcnt[56] = 56;
					bmap[56] = "000000101000";
					wcnt[57] = 57;
					wmap[57] = "01011010";
					bcnt[57] = 57;
					bmap[57] = "000001011000";
					wcnt[58] = 58;
					wmap[58] = "01011011";
					bcnt[58] = 58;
					bmap[58] = "000001011001";
					wcnt[59] = 59;
					wmap[59] = "01001010";
					bcnt[59] = 59;
					bmap[59] = "000000101011";
					wcnt[60] = 60;
					wmap[60] = "01001011";
					bcnt[60] = 60;
					bmap[60] = "000000101100";
					wcnt[61] = 61;
					wmap[61] = "00110010";
					bcnt[61] = 61;
					bmap[61] = "000001011010";
					wcnt[62] = 62;
					wmap[62] = "00110011";
					bcnt[62] = 62;
					bmap[62] = "000001100110";
					wcnt[63] = 63;
					wmap[63] = "00110100";
					bcnt[63] = 63;
					bmap[63] = "000001100111";
					wcnt[64] = 64;
					wmap[64] = "11011";
					bcnt[64] = 64;
					bmap[64] = "0000001111";
					wcnt[65] = 128;
					wmap[65] = "10010";
					bcnt[65] = 128;
					bmap[65] = "000011001000";
					wcnt[66] = 192;
					wmap[66] = "010111";
					bcnt[66] = 192;
					bmap[66] = "000011001001";
					wcnt[67] = 256;
					wmap[67] = "0110111";
					bcnt[67] = 256;
					bmap[67] = "000001011011";
					wcnt[68] = 320;
					wmap[68] = "00110110";
					bcnt[68] = 320;
					bmap[68] = "000000110011";
					wcnt[69] = 384;
					wmap[69] = "00110111";
					bcnt[69] = 384;
					bmap[69] = "000000110100";
					wcnt[70] = 448;
					wmap[70] = "01100100";
					bcnt[70] = 448;
					bmap[70] = "000000110101";
					wcnt[71] = 512;
					wmap[71] = "01100101";
					bcnt[71] = 512;
					bmap[71] = "0000001101100";
					wcnt[72] = 576;
					wmap[72] = "01101000";
					bcnt[72] = 576;
					bmap[72] = "0000001101101";
					wcnt[73] = 640;
					wmap[73] = "01100111";
					bcnt[73] = 640;
					bmap[73] = "0000001001010";
					wcnt[74] = 704;
					wmap[74] = "011001100";
					bcnt[74] = 704;
					bmap[74] = "0000001001011";
					wcnt[75] = 768;
					wmap[75] = "011001101";
					bcnt[75] = 768;
					bmap[75] = "0000001001100";
					wcnt[76] = 832;
					wmap[76] = "011010010";
					bcnt[76] = 832;
					bmap[76] = "0000001001101";
					wcnt[77] = 896;
					wmap[77] = "011010011";
					bcnt[77] = 896;
					bmap[77] = "0000001110010";
					wcnt[78] = 960;
					wmap[78] = "011010100";
					bcnt[78] = 960;
					bmap[78] = "0000001110011";
					wcnt[79] = 1024;
					wmap[79] = "011010101";
					bcnt[79] = 1024;
					bmap[79] = "0000001110100";
					wcnt[80] = 1088;
					wmap[80] = "011010110";
					bcnt[80] = 1088;
					bmap[80] = "0000001110101";
					wcnt[81] = 1152;
					wmap[81] = "011010111";
					bcnt[81] = 1152;
					bmap[81] = "0000001110110";
					wcnt[82] = 1216;
					wmap[82] = "011011000";
					bcnt[82] = 1216;
					bmap[82] = "0000001110111";
					wcnt[83] = 1280;
					wmap[83] = "011011001";
					bcnt[83] = 1280;
					bmap[83] = "0000001010010";
					wcnt[84] = 1344;
					wmap[84] = "011011010";
					bcnt[84] = 1344;
					bmap[84] = "0000001010011";
					wcnt[85] = 1408;
					wmap[85] = "011011011";
					bcnt[85] = 1408;
					bmap[85] = "0000001010100";
					wcnt[86] = 1472;
					wmap[86] = "010011000";
					bcnt[86] = 1472;
					bmap[86] = "0000001010101";
					wcnt[87] = 1536;
					wmap[87] = "010011001";
					bcnt[87] = 1536;
					bmap[87] = "0000001011010";
					wcnt[88] = 1600;
					wmap[88] = "010011010";
					bcnt[88] = 1600;
					bmap[88] = "0000001011011";
					wcnt[89] = 1664;
					wmap[89] = "011000";
					bcnt[89] = 1664;
					bmap[89] = "0000001100100";
					wcnt[90] = 1728;
					wmap[90] = "010011011";
					bcnt[90] = 1728;
					bmap[90] = "0000001100101";
					wcnt[91] = 1792;
					wmap[91] = "00000001000";
					wcnt[92] = 1856;
					wmap[92] = "00000001100";
					wcnt[93] = 1920;
					wmap[93] = "00000001101";
					wcnt[94] = 1984;
					wmap[94] = "000000010010";
					wcnt[95] = 2048;
					wmap[95] = "000000010011";
					wcnt[96] = 2112;
					wmap[96] = "000000010100";
					wcnt[97] = 2176;
					wmap[97] = "000000010101";
					wcnt[98] = 2240;
					wmap[98] = "000000010110";
					wcnt[99] = 2304;
					wmap[99] = "000000010111";
					wcnt[100] = 2368;
					wmap[100] = "000000011100";
					wcnt[101] = 2432;
					wmap[101] = "000000011101";
					wcnt[102] = 2496;
					wmap[102] = "000000011110";
					wcnt[103] = 2560;
					wmap[103] = "000000011111";
					for (int i = 91; i < 104; i++)
					{
						bcnt[i] = wcnt[i];
						bmap[i] = wmap[i];
					}
					bmode = new string[10];
					bmode[0] = "";
					bmode[1] = "1";
					bmode[2] = "011";
					bmode[3] = "000011";
					bmode[4] = "0000011";
					bmode[5] = "010";
					bmode[6] = "000010";
					bmode[7] = "0000010";
					bmode[8] = "0001";
					bmode[9] = "001";
				}

				/// <summary>
				/// wflg 1 gives the mode number as decimal text and any other value gives the bit
				/// string from bmode; SetMode passes 0.
				/// </summary>
				public string GetMode(int mode, int wflg)
				{
					if (wflg == 1)
					{
						return mode.ToString();
					}
					else
						return bmode[mode];
				}

				// return MMR code
				public string GetMMRMap(int flg, int val, int wflg)
				{
					// Builds the code for a run of val pixels, white when flg is 1. With wflg 1
					// the result is readable text. Otherwise the loop takes the largest table
					// length not above val, appends its code and restarts on the rest. If every
					// code taken was 64 or more, sss stays 1 and the zero-length code at index 0
					// is appended. Example, white 70: wcnt[64] leaves 6, and wcnt[6] ends it with
					// sss 0; white 64 gives wmap[64] + wmap[0]; val 0 gives the index 0 code
					// alone.
					string ret = "";
					if (wflg == 1)
					{
						if (flg == 1)
						{
							return "(w_" + val + ")";
						}
						else
						{
							return "(b_" + val + ")";
						}
					}
					else
					{
						int i;
						int sss = 1;
						for (i = 103; i > -1; i--)
						{
							if (flg == 1)
							{
								if (val >= wcnt[i])
								{
									ret += wmap[i];
									val -= wcnt[i];
									if (wcnt[i] < 64)
									{
										sss = 0;
									}
									// Setting i to 104 lets the loop's decrement restart the
									// search at 103.
									i = 104;
								}
								if (val == 0)
								{
									if (sss == 1)
									{
										ret += wmap[0];
									}
									return ret;
								}
							}
							else
							{
								if (val >= bcnt[i])
								{
									ret += bmap[i];
									val -= bcnt[i];
									if (wcnt[i] < 64)
									{
										sss = 0;
									}
									i = 104;
								}
								if (val == 0)
								{
									if (sss == 1)
									{
										ret += bmap[0];
									}
									return ret;
								}
							}
						}

						return ret;
					}
				}

				/// <summary>
				/// Counts pixels from no whose bit equals flg and stops at the first other pixel or
				/// at width; returns 0 when the pixel at no already differs.
				/// </summary>
				public int GetColorLen(ByteFunc bf, byte[] line, int no, int flg,
					int width)
				{
					int cnt = 0;
					for (int i = no; i < width; i++)
					{
						if (bf.bmh_qus(line, i) == flg)
						{
							cnt++;
						}
						else
						{
							return cnt;
						}
					}
					return cnt;
				}

				/// <summary>
				/// Each line starts with a white run, colorflg 1, just as the decoder starts each
				/// line white.
				/// </summary>
				public void InitLineMMR(ByteFunc bf, byte[] line, byte[] bline,
					int width)
				{
					colorflg = 1;
					bcolorflg = 0;
					mode = 0;
				}

				/// <summary>
				/// Switches to the other colour and returns the position after the run, i + colen.
				/// </summary>
				public int NextMMR(int colen, int i)
				{
					if (colorflg == 0)
					{
						colorflg = 1;
						bcolorflg = 0;
					}
					else
					{
						colorflg = 0;
						bcolorflg = 1;
					}
					return i + colen;
				}

				/// <summary>
				/// Appends each character of dat to bar as a separate element.
				/// </summary>
				public void AddBar(ArrayList bar, string dat)
				{
					char[] moji = dat.ToCharArray();
					for (int i = 0; i < moji.Length; i++)
					{
						bar.Add(moji[i]);
					}
				}

				public void SetMode(int setmode, WsString bar)
				{
					mode = setmode;
					bar.Write(GetMode(setmode, 0));
				}

				public void SetColorLength(int flg, int len, WsString bar)
				{
					bar.Write(GetMMRMap(flg, len, 0));
				}

				/// <summary>
				/// Distance from no to the end of the first run of flg pixels at or after no,
				/// counting any other pixels before it; it returns width - no when that run reaches
				/// width or none is found. Example: flg 1 over 0,0,1,1,0 from no gives 4.
				/// </summary>
				public int GetColorChgPoint(ByteFunc bf, byte[] bline, int no,
					int width, int flg)
				{
					int wk = 0;
					int isdata = 0;
					for (int i = no; i < width; i++)
					{
						if (bf.bmh_qus(bline, i) == flg)
						{
							isdata = 1;
							wk++;
						}
						else
						{
							if (isdata == 1)
							{
								return wk;
							}
							wk++;
						}
					}
					return wk;
				}

				/// <summary>
				/// Tried when the current run is longer than bcolen. wk is the distance from no +
				/// bcolen to the end of the next bflg run in the reference. If the current run
				/// covers that whole stretch, bcolen + wk comes back; otherwise width comes back.
				/// Example: colen 10, bcolen 3, wk 4 returns 7.
				/// </summary>
				public int SerchMode8(ByteFunc bf, byte[] bline, int no, int colen,
					int bcolen, int flg, int bflg, int width)
				{
					if (colen > bcolen)
					{
						int wk = GetColorChgPoint(bf, bline, no + bcolen, width, bflg);
						if (colen >= (bcolen + wk))
						{
							return bcolen + wk;
						}
					}
					return width;
				}

				/// <summary>
				/// Distance from no in the reference to the end of its first run of colour flg,
				/// counting other pixels before it; 0 when no such run appears before width. At no
				/// = 0 with flg not 0, the run must start at no itself, so a differing first pixel
				/// gives 0. Example: flg 1 at no = 5 over 0,1,1,0 gives 3.
				/// </summary>
				public int GetBColorLen(ByteFunc bf, byte[] bline, int no, int flg,
					int width)
				{
					int ret = 0;
					int isB = 0;
					if (no == 0)
						if (isB != flg)
						{
							isB = 1;
						}
					for (int i = no; i < width; i++)
					{
						if (bf.bmh_qus(bline, i) == flg)
						{
							ret++;
							isB = 1;
						}
						else
						{
							if (isB == 0)
							{
								ret++;
							}
							else
							{
								return ret;
							}
						}
					}
					return ret * isB;
				}

				/// <summary>
				/// Writes the codes for row line against reference row bline, with l moving across
				/// the row. Each step compares the current run length colen with the reference
				/// distance bcolen, which after a mode 9 comes from GetColorChgPoint instead.
				/// </summary>
				public void GetLineMMR(ByteFunc bf, byte[] bline, byte[] line,
					int width, ref int len, WsString bar, int ii)
				{
					int colen;
					int bcolen;
					InitLineMMR(bf, line, bline, width);
					int l = 0;
					while (l < width)
					{
						colen = GetColorLen(bf, line, l, colorflg, width);
						if (mode != 9)
						{
							bcolen = GetBColorLen(bf, bline, l, colorflg, width);
						}
						else
						{
							bcolen = GetColorChgPoint(bf, bline, l, width, colorflg);
						}
						int set8 = 0;
						// Mode 8 moves l without NextMMR, so the colour stays and the next step
						// measures the rest of the same run.
						if (bcolen < colen)
						{
							int hogehoge = SerchMode8(bf, bline, l, colen, bcolen,
								colorflg, bcolorflg, width);
							if (hogehoge < colen)
							{
								SetMode(8, bar);
								l += hogehoge;
								set8 = 1;
							}
						}
						if (set8 == 0)
						{
							// A difference of up to 3 picks a mode whose offset set_fugo adds back
							// when decoding: 2, 3 or 4 when the run is one, two or three longer
							// than bcolen, and 5, 6 or 7 when it is shorter. Example: colen 5,
							// bcolen 7 gives mode 6, decoded as offset -2.
							if (colen == bcolen && bcolen > 0)
							{
								SetMode(1, bar);
							}
							else if (colen + 1 == bcolen && bcolen > 0)
							{
								SetMode(5, bar);
							}
							else if (colen - 1 == bcolen && bcolen > 0)
							{
								SetMode(2, bar);
							}
							else if (colen + 2 == bcolen && bcolen > 0)
							{
								SetMode(6, bar);
							}
							else if (colen + 3 == bcolen && bcolen > 0)
							{
								SetMode(7, bar);
							}
							else if (colen - 2 == bcolen && bcolen > 0)
							{
								SetMode(3, bar);
							}
							else if (colen - 3 == bcolen && bcolen > 0)
							{
								SetMode(4, bar);
							}
							else if (colen == 0 && bcolen == 0)
							{
								SetMode(1, bar);
							}
							else if ((((l + colen) < width)
								|| ((l == 0) && (colen == width)))
								|| (((l + colen) == width) && ((l + bcolen) != width)))
							{
								SetMode(9, bar); // Pass
								SetColorLength(colorflg, colen, bar);
								l = NextMMR(colen, l);
								colen = GetColorLen(bf, line, l, colorflg, width);
								SetColorLength(colorflg, colen, bar);
							}
							else
							{
								SetMode(1, bar);
							}
							l = NextMMR(colen, l);
						}
					}
				}
			}
		}
}
