/*
 * Byte-level string helpers for code page 932 (Shift_JIS), plus a wildcard matcher. The byte
 * routines convert both strings to code page 932 bytes and compare or search by byte offsets, so
 * lengths and positions count a double-byte character as two. GetRegWord splits a pattern on '*'
 * and '?' into RcWord pieces. miRegcmp walks those pieces left to right over the subject string,
 * keeping a current position and the type of the previous piece.
 */
using System;
using System.Text;
using System.Collections;

namespace quaneTro
{
	public class Regcmp
	{
		/// <summary>
		/// One pattern piece. word is the literal text before a wildcard. wtype is 0 for '*', 1 for
		/// '?', 2 for a '?' run that ends the pattern, and -1 for trailing literal text. wlen
		/// counts the '?' characters.
		/// </summary>
		public class RcWord 
		{
			public string word="";
			public int wtype=-1;
			public int wlen=0;
		}

		public Encoding encoding = System.Text.Encoding.Default;

		public Regcmp()
		{
		}
		/// <summary>
		/// Tokenizer in which pos[0] is an in/out byte cursor and sw is a set of single-byte
		/// delimiters. Returns the text from the cursor up to the next delimiter, moves the cursor
		/// past it and stores the delimiter's index in wr[0]. At the end it returns the rest and
		/// sets the cursor to -1; a cursor of -1 returns null. Example: val "a,b" and sw ",": the
		/// first call gives "a" with cursor 2 and wr 0, the second gives "b" with cursor -1.
		/// </summary>
		public string pnetGetDivWString(string val,int[] pos,string sw,int[] wr)
		{
			byte [] ba=Encoding.GetEncoding(932).GetBytes(val); 
			byte [] bb=Encoding.GetEncoding(932).GetBytes(sw); 
			int l = ba.Length;
			int c = bb.Length;
			
			
		
			if(pos[0] == (-1))
			{
				return(null);
			}
			int j,k;
			int sjsf=0;

			j = pos[0];
			for(; j < (l + 1); j++)
			{
				if(sjsf == 0)
				{
					if(j == l)
					{
						string rt=Encoding.GetEncoding(932).GetString(ba,pos[0],j-pos[0]);
						pos[0] = (-1);
						if(wr != null)wr[0] = (-1);
						return(rt);
					}
					// A lead byte of a two-byte character sets sjsf, so the next byte is skipped
					// and never mistaken for a delimiter.
					if(
						(ba[j] > 127 && ba[j] < 160)
						|| (ba[j] > 223 && ba[j] < 235)
						)
					{
						sjsf = 1;
					}
					else
					{
						for(k = 0;k < c;k++)
						{
							if(ba[j] == bb[k])
							{
								string rt=Encoding.GetEncoding(932).GetString(ba,pos[0],j-pos[0]);
								pos[0] = j+1;
								if(wr != null)wr[0] = k;
								return(rt);
							}
						}
					}
				}
				else
				{
					sjsf = 0;
				}
				if(j == l)
				{
					string rt=Encoding.GetEncoding(932).GetString(ba,pos[0],j-pos[0]);
					pos[0] = (-1);
					return(rt);
				}
			}
			return(null);
		}
		/// <summary>
		/// Compares at most hlen bytes of cs from offset b with cs1 from offset b1, returning -1, 0
		/// or 1. Running out of cs is checked first and counts as less. A negative b gives -1, and
		/// an empty cs1 matches only when hlen is 0.
		/// </summary>
		public int pnetStrnbcmp(string cs,int b,string cs1,int b1,int hlen)
		{

			byte [] cs_a = Encoding.GetEncoding(932).GetBytes(cs);
			byte [] cs1_a = Encoding.GetEncoding(932).GetBytes(cs1);
			int cs_l = cs_a.Length;
			int cs1_l = cs1_a.Length;

			if(b < 0)
			{
				return(-1);
			}
			if(cs1 == "")	/* 2003.06.19 */
			{
				if(hlen == 0) return(0);
				return(-1);
			}
			int i;
			int max_j = hlen; 
			for(i = 0;i < max_j;i++)
			{
				if(i + b == cs_l) /* hit */
				{
					return(-1);
				}
				if(i + b1 == cs1_l)
				{
					return(1);
				}
				if((byte)cs_a[i + b] < (byte)cs1_a[i + b1])
				{
					return((-1));
				}
				if((byte)cs_a[i + b] > (byte)cs1_a[i + b1])
				{
					return((1));
				}
			}
			return(0);
		}
		/// <summary>
		/// Length in code page 932 bytes, so a double-byte character counts as two.
		/// </summary>
		public int getStringLength(string ss)
		{
			
			byte [] cs_a = Encoding.GetEncoding(932).GetBytes(ss); 
		
			return(cs_a.Length);
		}
		
		/// <summary>
		/// Like pnetStrnbcmp but with no length limit: it compares until a difference or the end of
		/// either string. An empty cs1 always compares equal.
		/// </summary>
		public int pnetStrbcmp(string cs,int b,string cs1,int b1)
		{
			byte [] cs_a = Encoding.GetEncoding(932).GetBytes(cs); 
			byte [] cs1_a = Encoding.GetEncoding(932).GetBytes(cs1); 
			int cs_l = cs_a.Length;
			int cs1_l = cs1_a.Length;

			if(cs1 == "")	/* 2004/05/22 */
			{
				return(0);
			}
			int i;
			int max_j = cs_l;
			if(cs1_l > cs_l) max_j = cs1_l;
			for(i = 0;i < max_j;i++)
			{
				if(i + b == cs_l) /* hit */
				{
					return(-1);
				}
				if(i + b1 == cs1_l)
				{
					return(1);
				}
				if((byte)cs_a[i + b] < (byte)cs1_a[i + b1])
				{
					return((-1));
				}
				if((byte)cs_a[i + b] > (byte)cs1_a[i + b1])
				{
					return((1));
				}
			}
			return(0);

		}

		/// <summary>
		/// Returns the byte offset of the first occurrence of fs at or after byte offset pos in ms,
		/// or -1 if there is none; an empty fs returns pos.
		/// </summary>
		public int pnetStrstr(string ms,int pos,string fs)
		{
			byte [] ms_a = Encoding.GetEncoding(932).GetBytes(ms); 
			byte [] fs_a = Encoding.GetEncoding(932).GetBytes(fs); 
			int ms_l = ms_a.Length;
			int fs_l = fs_a.Length;

			if(fs == "") return(pos);
			if(ms_l == pos) return(-1);
			for(int i = pos; i < ms_l - fs_l + 1;i++)
			{
				int j;
				int sjsf = 1;
				for(j = 0;j < fs_l;j++)
				{
						
					if( !( ms_a[i + j] == fs_a[j] ) ) sjsf = 0;
				}
				if(sjsf == 1) return(i);
				continue;
			}
			return(-1);
		}

		/// <summary>
		/// Byte-wise lexicographic comparison in which a shorter prefix counts as less; a null
		/// argument gives -1.
		/// </summary>
		public int pnetStrcmp(byte [] bs,string cs1)
		{
			if(bs == null) return(-1);
			if(cs1 == null) return(-1);

			byte [] cs1_a = Encoding.GetEncoding(932).GetBytes(cs1); 

			int c1 = bs.Length;
			int c2 = cs1_a.Length;

			int i;
			int max_j = c1;
			if(c2 > c1) max_j = c2;
			for(i = 0;i < max_j;i++)
			{
				if(i== c1) 
				{
					return(-1);
				}
				if(i == c2)
				{
					return(1);
				}
				if((byte)bs[i] < (byte)cs1_a[i])
				{
					return(-1);
				}
				if((byte)bs[i] > (byte)cs1_a[i])
				{
					return(1);
				}
			}
			return(0);
		}

		public int pnetStrcmp(string cs,string cs1) 
		{
			if(cs == null ) return(-1);
			if(cs1 == null) return(-1);
			byte [] cs_a = Encoding.GetEncoding(932).GetBytes(cs); 
			return(pnetStrcmp(cs_a,cs1));
		}

		/// <summary>
		/// Splits a pattern into pieces. Example: "ab*cd?" gives ("ab", 0) and ("cd", 1, wlen 1),
		/// and because the pattern ends on '?' the last piece becomes type 2. A '?' directly after
		/// another '?', with no text between, only raises wlen.
		/// </summary>
		public ArrayList GetRegWord(string ws)
		{
			ArrayList rcar=new ArrayList();
			RcWord rw = null;
			string wk="";
			char [] cs=ws.ToCharArray();
			int befw=-1;
			for(int i=0; i < cs.Length;i++)
			{
				if(cs[i] == '*')
				{
					rw = new RcWord();
					rw.word = wk;
					rw.wtype=0; // forword(*+)
					rcar.Add(rw);
					wk="";
					befw = 0;
					continue;
				}
				else if(cs[i] == '?')
				{
					if(wk == "" && befw == 1)
					{
						rw.wlen++;
						continue;
					}
					rw = new RcWord();
					rw.word = wk;
					rw.wtype=1; // forword(?+)
					rw.wlen++;
					rcar.Add(rw);
					wk="";
					befw = 1;
					continue;
				}
				wk += cs[i];
				continue;
			}
			if(wk != "" )
			{
				rw = new RcWord();
				rw.word = wk;
				rw.wtype=-1; // not regexp
				rcar.Add(rw);
			}
			else
			{
				if(rw != null)
				{
					if(rw.wtype == 1)
					{
						rw.wtype = 2; // back regexp(+?)
					}
				}
			}
			return(rcar);
		}
		
		// 検索文字に'*','?'が含まれているか
		public int miRegcmp(string ws,string ds)
		{
			ArrayList rcar = GetRegWord(ws);
			int ok = miRegcmp(ws,ds,rcar);
			return(ok);
		}
		/// <summary>
		/// Returns 0 for a match and -1 otherwise; a pattern without wildcards returns
		/// StringUtil.pnetStrcmp's result. backf holds the previous piece's type and starts at 1,
		/// so the first piece must begin at position 0. A piece after '?' must start exactly where
		/// the previous one ended, while a piece after '*' may appear anywhere later. Example:
		/// "ab*cd" on "abxxcd" matches "ab" at 0, then finds "cd" at 4, ending at 6, which equals
		/// the length.
		/// </summary>
		public int miRegcmp(string ws,string ds,ArrayList rcar)
		{
			char [] cs="*?".ToCharArray();
			if(ws.IndexOfAny(cs) == -1)
			{
				int ok = StringUtil.pnetStrcmp(ws,ds);
				return(ok);
			}
			int i;
			int backf=1;
			int pw = 0;
			int lw =-1;

			for(i = 0;i < rcar.Count;i++)
			{
				RcWord rw=(RcWord)rcar[i];
				lw = pw;
				if(rw.wtype == 0)
				{
					if(rw.word != "")
					{
						pw=ds.IndexOf(rw.word,pw);
						if(pw == -1)
						{
							return(-1);
						}
						if(backf == 1)
						{
							if(lw != pw) 
							{ //検索文字'*?'と被検索文字が異なる場合はエラー
								return(-1);
							}
						}
						pw += rw.word.Length;
					}
				}
				else if(rw.wtype == 1)
				{
					if(rw.word != "")
					{
						pw=ds.IndexOf(rw.word,pw);
						if(pw == -1)
						{
							return(-1);
						}
						if(backf == 1)
						{
							if(lw != pw)
							{
								return(-1);
							}
						}
						pw += rw.word.Length;
					}
					// The '?' run consumes wlen characters, and they must still lie within ds.
					pw += rw.wlen;
					if(ds.Length < pw)
					{
						return(-1);
					}
				}
				else if(rw.wtype == 2)
				{
					if(rw.word != "")
					{
						// A type 2 piece is searched from the end, and after its '?' run the
						// position must land exactly at the end of ds.
						pw=ds.LastIndexOf(rw.word);
						if(pw < lw)
						{
							return(-1);
						}
						if(backf == 1)
						{
							if(lw != pw)
							{
								return(-1);
							}
						}
						pw += rw.word.Length;
					}
					pw += rw.wlen;
					if(pw != ds.Length)
					{
						return(-1);
					}
				}
				else if(rw.wtype == -1)
				{
					if(rw.word != "")
					{
						if(backf == 0)
						{ // 前が[***]のとき
							pw=ds.LastIndexOf(rw.word);
							if(pw >= lw)
							{
								pw += rw.word.Length;
							}
						}
						else
						{ // 前が[xxx*]のとき
							int pwork=ds.LastIndexOf(rw.word);
							if(pwork < pw)
							{
								pw=(-1);
							}
							else
							{
								pw += rw.word.Length;
							}
						}
					}
					// A trailing literal must end exactly at the end of ds.
					if(pw != ds.Length)
					{
						return(-1);
					}
				}

				backf = rw.wtype;
			}
			return(0);
		}
	}
}
