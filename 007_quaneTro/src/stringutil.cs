/*
 * Text, file, date and encoding helpers, most of which read no instance state beyond the encoding
 * field, the cvs digit table and the constant-valued GDS_* and CJ_* fields. Several groups chain
 * together. inConvJa routes each Shift-JIS or EUC-JP character through chgcode's table and the
 * conv_* arithmetic. MimeDecode and FromMimeString find =?charset?enc?text?= words, decode them
 * with Base64 or ConvertQuotedPrintable, and splice the results back in. Scramble and DeScramble
 * swap bit pairs through ChangeBit. GetBijVal pulls sections out with GetBijValTitle and converts
 * them through CnvDocData and ToHankaku, and MakeKenLine rebuilds search expressions with
 * RemoveDoubleBlank, AddWCard and ToReplace. Files use Shift-JIS unless an encoding name is
 * passed, and a reader from Open needs ReadLine calls and then Close.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace quaneTro
{
	/// <summary>
	/// Instances carry only field values that are fixed at construction, so the fresh instances
	/// that HScramble, HDeScramble and FromMimeString create behave the same as the caller's.
	/// </summary>
	public class StringUtil
	{
		/// <summary>
		/// Bit flags for inConvJa's flg, combined with |: 1 converts EUC-JP input to Shift-JIS, 2
		/// the reverse, 4 drops &lt;...&gt; spans. They are instance fields, so callers read them
		/// through an instance.
		/// </summary>
		public int CJ_EUC_SJIS = 1;
		public int CJ_SJIS_EUC = 2;
		public int CJ_IG_TAG = 4;
		/// <summary>
		/// Digit alphabet for the base-62 and base-36 helpers: indexes 0-9 are digits, 10-35
		/// uppercase letters, 36-61 lowercase letters; base 36 uses only the first 36.
		/// </summary>
		private char[] cvs = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();
		/// <summary>
		/// Decoding and encoding used by ConvJa, mk16s, ToNetString, FromNetString,
		/// GetTagValInt(byte[]) and the scramble methods; Encoding.Default depends on the runtime
		/// and system settings, so their byte results can differ between machines.
		/// </summary>
		public Encoding encoding = Encoding.Default;
		public string	mEncShiftJis = "SHIFT-JIS";
		public string	mEncEUC      = "EUC-JP";

		//MakeDateStrng
		public int GDS_YYYYSMMSDD_HHKDDKSS = 0;
		/// <summary>
		/// Selectors for GetDateString: 0 gives yyyy/MM/dd HH:mm:ss, 1 yyyy/MM/dd, 2 yyyy/MM, 3
		/// yyyy. GetDateString also accepts two unnamed values: 4 gives date plus hours and
		/// minutes, and 30 gives day, English month abbreviation, year, time and a literal +0900.
		/// </summary>
		public int GDS_YYYYSMMSDD = 1;
		public int GDS_YYYYSMM = 2;
		public int GDS_YYYY = 3;

		/// <summary>
		/// Packed forms of selectors 0-2: 10 gives 14 digits yyyyMMddHHmmss, 11 gives yyyyMMdd, 12
		/// gives yyyyMM.
		/// </summary>
		public int GDS_YYYYMMDDHHDDSS = 10;
		public int GDS_YYYYMMDD = 11;
		public int GDS_YYYYMM = 12;

		/// <summary>
		/// Time-only selectors: 20 gives HH:mm:ss, 21 gives HHmmss.
		/// </summary>
		public int GDS_HHKDDKSS = 20;
		public int GDS_HHDDSS = 21;

		public StringUtil()
		{
		}

		//位置使用構造体作成
		public static int[] MakeBEPos(int bpos)
		{
			// A begin position alone gets -1 as its end, packed through the two-argument overload.
			int rpo = -1;
			int [] pos = StringUtil.MakeBEPos(bpos,rpo);

			return pos;
		}

		//開始終了←→バイト使用構造体作成
		public static int[] MakeBEPos(int bpos,int epos)
		{
			// Index 0 holds the begin and index 1 the end; callers read the pair by position.
			int [] pos = new int[2];
			pos[0] = bpos;
			pos[1] = epos;

			return pos;
		}

		//金額情報取得
		public StringUtil.KingakuInfo GetKingakuInfo(string value)
		{
			// Parses value as a 64-bit integer and builds thousands-separated text with a leading
			// '-' for negatives; ao is false only for negatives. Empty input gives Text "" with ao
			// left true, and null reads as 0. Text that Convert.ToInt64 rejects, and long.MinValue
			// (whose Math.Abs overflows), are caught and return null.
			KingakuInfo rval = null;
			
			try{
				rval = new KingakuInfo();
				// Empty text is checked first because Convert.ToInt64 would throw on it.
				if(value == ""){
					rval.Text = "";
				}
				else{
					long ival = Convert.ToInt64(value);			
					if(ival < 0){
						rval.ao = false;
						ival = Math.Abs(ival);
						rval.Text = "-";
					}
					else{
						rval.ao = true;
						rval.Text = "";
					}
					string value2 = ival.ToString();
					// A comma goes before digit i when the digits from i to the end number a
					// multiple of three: for 1234567 (length 7), i=1 and i=4 qualify, giving
					// 1,234,567.
					for(int i = 0;i < value2.Length;i++){
						if(i > 0){
							if((value2.Length - i) % 3 == 0){
								rval.Text += ",";
							}
						}
						rval.Text += value2[i];
					}
				}
			}catch{
				rval = null;
			}
			return rval;
		}
		
		//文字列表現の10進数をＮＵＬＬの場合はｄｅｆにして数値型に変換
		public static int ConvertToInt32(string sint,int def)
		{
			// Returns def for null, empty or unparseable text, including values outside the int
			// range, which Convert.ToInt32 rejects.
			int rval = def;
			
		
			try{
				if((sint != null) && (sint != "")){
					rval = Convert.ToInt32(sint);
				}
			}catch{
			}
			return rval;
		}

		//文字列表現の10進数を[-],[-]を含むかチェック
		public static bool CheckInt(string sint,int type)
		{
			// type 0 accepts any int, 1 requires a value of 0 or more, and 2 requires a value
			// above 0. Any other type, or text that does not parse, returns false. Convert.ToInt32
			// turns null into 0, so null passes types 0 and 1.
			bool rval = false;

			try{
				int val = Convert.ToInt32(sint);
				if(type == 0){
					rval = true;
				}
				else if(type == 1){
					if(val > -1){
						rval = true;
					}
				}
				else if(type == 2){
					if(val > 0){
						rval = true;
					}
				}
			}catch{
			}
			return rval;
		}

		/// <summary>
		/// Reads lowercase letters as bijective base 26 with a=1 through z=26, so "z" is 26, "aa"
		/// is 27 and "ab" is 1*26+2=28. Empty input returns 0, and characters outside a-z give
		/// values off that scale.
		/// </summary>
		public static int ToIntKBan(string kb)
		{
			int rval = 0;
			char [] ckb = kb.ToCharArray();
			for(int i = 0;i < ckb.Length;i ++){
				rval *= 26;
				rval += ckb[i] - 'a' + 1;
			}
			return rval;
		}

		/// <summary>
		/// Inverse of ToIntKBan for kn of 1 or more. Subtracting 1 before each % and / makes the
		/// digits run from 1 to 26 with no zero. For 28: 27%26=1 gives 'b' and kn becomes 27/26=1;
		/// then 0%26=0 gives 'a' and kn becomes 0, so the result is "ab".
		/// </summary>
		public static string ToStringKBan(int kn)
		{
			string rval = "";
			int  ikn;
			int  ctn = 0;

			ctn = 0;
			while(ctn == 0){
				ikn = (kn - 1) % 26;
				rval = (char)('a' + ikn) + rval;
				kn = (kn - 1) / 26;
				if(kn == 0)
					ctn = 1;
			}
			
			return rval;
		}

		/// <summary>
		/// Returns the index of the ')' that closes a '(' opened before spos, skipping nested
		/// pairs, or -1 when there is none. For "f(a(b)c)" with spos=2: the '(' at 3 raises level
		/// to 1, the ')' at 5 drops it to 0, and the ')' at 7 is reached at level 0 and returned.
		/// </summary>
		public static int GetTojiKakko(string cline,int spos)
		{
			string	om;
			int level = 0;

			int om_pos = spos;
			while(om_pos != -1){
				// IndexOfAny scans from om_pos for either bracket; level counts the '(' characters
				// met since spos that are still open.
				om_pos = cline.IndexOfAny("()".ToCharArray(),om_pos);
				if(om_pos > -1){
					om = cline.Substring(om_pos,1);
					if(om == "("){
						level ++;
					}
					else if(om == ")"){
						if(level == 0){
							return om_pos;
						}
						level --;
					}
					// Step past the bracket just handled; IndexOfAny returning -1 ends the loop.
					om_pos ++;
				}
			}
			return -1;
		}

		//ファイル読み出し 
		public System.IO.StreamReader Open(string fname)
		{
			// Opens fname for Shift-JIS reading and returns null when the reader can't be created.
			// The caller owns the reader: it reads with ReadLine and must release it with Close.
			System.Text.Encoding enc =System.Text.Encoding.GetEncoding("SHIFT-JIS");
            System.IO.StreamReader rval = null;
			try{
				rval = new System.IO.StreamReader(fname,enc);
			}catch{
			}
			return rval;
		}
		
		//文字列１行読み出し
		public string ReadLine(System.IO.StreamReader sr)
		{	
			// Returns null at end of stream, which is how callers detect the last line.
			string ss = sr.ReadLine();
			return ss;
		}

		//ファイルクローズ
		public void Close(System.IO.StreamReader sr)
		{
			sr.Close();
		}

		/// <summary>
		/// Creates or truncates fname and writes data as Shift-JIS bytes, so the file holds exactly
		/// data afterwards. Exceptions from opening or writing reach the caller; true is returned
		/// once the stream is closed.
		/// </summary>
		public bool WriteFileString(string fname,string data)
		{
			System.IO.FileStream fs;
            bool rval = false;

			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
            fs = new FileStream(fname,FileMode.Create,FileAccess.Write);
            if(fs != null){

                byte [] bb = enc.GetBytes(data);
                fs.Write(bb,0,bb.Length);   
                fs.Close();
                rval = true;

            }

			return rval;
		}

		/// <summary>
		/// Same as the two-argument form, with the encoding named by encname in a form
		/// Encoding.GetEncoding accepts.
		/// </summary>
		public bool WriteFileString(string fname,string data,string encname)
		{
			System.IO.FileStream fs;
            bool rval = false;

			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encname);
            fs = new FileStream(fname,FileMode.Create,FileAccess.Write);
            if(fs != null){

                byte [] bb = enc.GetBytes(data);
                fs.Write(bb,0,bb.Length);   
                fs.Close();
                rval = true;

            }

			return rval;
		}

		/// <summary>
		/// Appends data as Shift-JIS bytes, creating fname when it is absent; no line break is
		/// added, so callers supply their own.
		/// </summary>
		public bool AddFileString(string fname,string data)
		{
			System.IO.FileStream fs;
            bool rval = false;

			System.Text.Encoding enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
            fs = new FileStream(fname,
                                FileMode.Append,FileAccess.Write);
            if(fs != null){

                byte [] bb = enc.GetBytes(data);
                fs.Write(bb,0,bb.Length);   
                fs.Close();
                rval = true;

            }
			
            return rval;
		}
		
		/// <summary>
		/// Append with a named encoding; a name GetEncoding rejects throws before the file is
		/// touched.
		/// </summary>
		public bool AddFileString(string fname,string data,string encname)
		{
			System.IO.FileStream fs;
            bool rval = false;

			System.Text.Encoding enc = System.Text.Encoding.GetEncoding(encname);
            fs = new FileStream(fname,
                                FileMode.Append,FileAccess.Write);
            if(fs != null){

                byte [] bb = enc.GetBytes(data);
                fs.Write(bb,0,bb.Length);   
                fs.Close();
                rval = true;

            }
			
            return rval;
		}

		//ファイル読み出し 
		public string ReadFileString(string fname)
		{
			// Returns the whole file decoded as Shift-JIS, or null when the file is missing or
			// reading throws; an empty file gives "".
			string rval = null;
			if(File.Exists(fname) == true){
				try{
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
					
					System.IO.StreamReader sr = new System.IO.StreamReader(fname,enc);
					rval = sr.ReadToEnd();
					sr.Close();
				}
				catch{
				}
			}
			return rval;
		}

		/// <summary>
		/// Returns the file's bytes, or null when the file is missing or opening throws.
		/// </summary>
		public byte [] ReadFileByte(string fname)
		{
			byte [] brval = null;
			if(File.Exists(fname) == true){
				try{
					System.IO.FileStream fs = new System.IO.FileStream(fname,FileMode.Open,FileAccess.Read);
					// The buffer is sized from the stream length when the file is opened.
					brval = new byte[fs.Length];
					fs.Read(brval,0,brval.Length);
					fs.Close();
				}
				catch{
				}
			}
			return brval;
		}

		/// <summary>
		/// Deletes any existing file and writes wb to a new one. Returns 0 on success and -1 when
		/// any step throws, a null wb included.
		/// </summary>
		public int WriteFileByte(string fname,byte [] wb)
		{
			int rval = 0;
			try{
				if(File.Exists(fname) == true){
					File.Delete(fname);
				}
				System.IO.FileStream fs = new System.IO.FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
				fs.Write(wb,0,wb.Length);
				fs.Close();
			}
			catch{
				rval = -1;
			}
			return rval;
		}

		//ファイル読み出し
		public string ReadFileString(System.IO.MemoryStream ms)
		{
			// Decodes ms as Shift-JIS from its current position to the end. Closing the reader
			// also closes ms, so the stream can't be used afterwards.
			string rval = null;
			if(ms != null){
				try{
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
									
					System.IO.StreamReader sr = new System.IO.StreamReader(ms,enc);
					rval = sr.ReadToEnd();
					sr.Close();
				}
				catch{
				}
			}
			return rval;
		}

		//ファイル読み出し
		public string ReadFileString(System.IO.FileStream fs)
		{
			// Same as the MemoryStream form; fs is closed along with the reader.
			string rval = null;
			if(fs != null){
				try{
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
									
					System.IO.StreamReader sr = new System.IO.StreamReader(fs,enc);
					rval = sr.ReadToEnd();
					sr.Close();
				}
				catch{
				}
			}
			return rval;
		}

		//ファイル読み出し 
		public Object ReadFileLine(string nai,int exbrank,int rettype)
		{	
			// Splits nai into lines (StringReader accepts \r\n, \n and \r). rettype picks the
			// result shape: 0 the ArrayList, 1 a string[], 2 a string[][] of tab-separated
			// columns, 3 the same columns behind three empty cells, and any other value null.
			// exbrank 0 keeps blank lines, 1 drops them, and any other value adds no lines at all.
			ArrayList al = new ArrayList();
			
			StringReader st = new StringReader(nai);
			
			string	line = "";
			line = st.ReadLine();
			while(line != null)
			{
				if(exbrank == 0){
					al.Add(line);
				}
				else if(exbrank == 1){
					if(line != ""){
						al.Add(line);
					}
				}
				line = st.ReadLine();
			}
			
			if(rettype == 0){
				return al;
			}
			else if(rettype == 1){
				string [] rval = new string[al.Count];
				for(int i = 0;i < al.Count;i++){
					rval[i] = (string)al[i];
				}
				return rval;
			}
			else if(rettype == 2){
				string [][] rval = new string[al.Count][];

				for(int i = 0;i < al.Count;i ++){
					line = (string)al[i];
					rval[i] = line.Split('\t');

					for(int j = 0;j < rval[i].Length;j ++){
						// A backspace inside a column stands for a tab that would otherwise have
						// split it, so it becomes a tab again after the split.
						rval[i][j] = rval[i][j].Replace('\x08','\t');
					}
				}
				return rval;
			}
			else if(rettype == 3){
				string [][] rval = new string[al.Count][];

				for(int i = 0;i < al.Count;i ++){
					line = (string)al[i];
					string [] cols = line.Split('\t');

					// Three empty cells come first, so column j of the line lands at index j+3;
					// "x\ty" becomes ["", "", "", "x", "y"].
					rval[i] = new string[cols.Length + 3];
					rval[i][0] = "";
					rval[i][1] = "";
					rval[i][2] = "";

					for(int j = 0;j < cols.Length;j ++){
						rval[i][j + 3] = cols[j].Replace('\x08','\t');
					}
				}
				return rval;
			}
			return null;
		}

		//文字列の長さを調べ
		public int GetStringLength(String msg,Encoding lenc)
		{
			// Length in bytes under lenc, not in characters.
			byte [] utfbytes = lenc.GetBytes(msg);
			return utfbytes.Length;
		}
		
		//文字列の長さを調べ
		public int GetStringLength(String msg,string senc)
		{
			Encoding sencs = Encoding.GetEncoding(senc);
			byte [] utfbytes = sencs.GetBytes(msg);
			return utfbytes.Length;
		}
		
		//文字列の長さを調べ
		public int GetStringLength(String msg)
		{
			// Uses Encoding.Default, so the count depends on the system: under a Shift-JIS code
			// page a full-width character counts 2, and under UTF-8 it counts 3.
			Encoding mlenc = Encoding.Default;
			byte [] utfbytes = mlenc.GetBytes(msg);
			return utfbytes.Length;
		}

		//ファイル読み出し 
		public string ReadFileString(string fname,string ess)
		{
			// Reads with the encoding named by ess; a bad name, a missing file or a read error all
			// give null.
			string rval = null;
			if(File.Exists(fname) == true){
				try{
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding(ess);
					System.IO.StreamReader sr = new System.IO.StreamReader(fname,enc);
					rval = sr.ReadToEnd();
					sr.Close();
				}
				catch{
				}
			}
			return rval;
		}

		//ファイル読み出し
		public string ReadFileString(System.IO.MemoryStream ms,string ess)
		{
			string rval = null;
			if(ms != null){
				try{
					System.Text.Encoding enc = System.Text.Encoding.GetEncoding(ess);						
					System.IO.StreamReader sr = new System.IO.StreamReader(ms,enc);
					rval = sr.ReadToEnd();
					sr.Close();
				}
				catch{
				}
			}
			return rval;
		}

		//パスワードの作成
		public string MakePasswd(string login,string passwd)
		{
			// Builds a code from login and passwd. Two characters record the two lengths, then the
			// characters of both strings follow interleaved (login[0], passwd[0], login[1], ...),
			// each substituted from st1 to the same position in st2. GetPasswd reverses this. A
			// length of 64 or more indexes past st2 and throws.
			string rval = "";

			int i,k;
			const string st1 = "_-0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			const string st2 = "Z1kOdtefXC-0TzAUlmxn3QV4ghYioD_M9a6bqF2jPRyBWpLH8E57rINsuvwJKcGS";
			char [] ch1,ch2,ch3,ch4;
			int m,n;

			ch1 = st1.ToCharArray();
			ch2 = st2.ToCharArray();
			ch3 = login.ToCharArray();
			ch4 = passwd.ToCharArray();

			m = ch3.Length;
			n = ch4.Length;

			// st2 at the login and password lengths, so GetPasswd knows how many characters of
			// each stream follow.
			rval += ch2[m];
			rval += ch2[n];

			// Once the shorter string runs out, only the longer one contributes: login "ab" with
			// passwd "x" interleaves as a, x, b.
			for(i = 0;i < m + n;i ++){
				if(i < m){
					for(k = 0;k < 64;k ++){
						if(ch3[i] == ch1[k]){
							rval += ch2[k];
							// k = 100 ends the search and the loop's k++ then makes it 101, so k <
							// 100 below means the character is not in st1 and is copied unchanged.
							k = 100;
						}
					}
					if(k < 100){
						rval += ch3[i];
					}
				}
				if(i < n){
					for(k = 0;k < 64;k ++){
						if(ch4[i] == ch1[k]){
							rval += ch2[k];
							k = 100;
						}
					}
					if(k < 100){
						rval += ch4[i];
					}
				}
			}

			return rval;
		}

		//パスワードの取得
		public string GetPasswd(string login,string pcode)
		{
			// Reverses MakePasswd for pcode. The first two characters give the login and password
			// lengths as st2 positions, and the interleaved characters follow. Login characters
			// are gathered into lo and not returned. Password characters are mapped back from st2
			// to st1, and a character not in st2 adds nothing.
			string rval = "";
			const string st1 = "_-0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			const string st2 = "Z1kOdtefXC-0TzAUlmxn3QV4ghYioD_M9a6bqF2jPRyBWpLH8E57rINsuvwJKcGS";
			char [] ch1,ch2,ch3;

			int kk_lo = 0;
			int kk_hi = 0;
			int len;
			int i,k;
			ch1 = st1.ToCharArray();
			ch2 = st2.ToCharArray();
			// The three-character prefix puts the length characters at indexes 3 and 4 and the
			// payload from index 5.
			ch3 = ("New" + pcode).ToCharArray();
			
			// kk_lo and kk_hi are the st2 positions of the two length characters, which are the
			// login and password lengths MakePasswd recorded.
			for(k = 0;k < 64;k ++){
				if(ch3[3] == ch2[k]){
					kk_lo = k;
					k = 100;
				}
			}
			for(k = 0;k < 64;k ++){
				if(ch3[4] == ch2[k]){
					kk_hi = k;
					k = 100;
				}
			}

			len = ch3.Length;
			int lo_count = 0;
			int hi_count = 0;
			string lo = "";

			rval = "";
			// Each pass takes one login character while any remain, then one password character
			// while any remain, the same order MakePasswd used.
			for(i = 5;i < len;){
				if(lo_count < kk_lo){
					lo += ch3[i];
					i ++;
					lo_count ++;
				}
				if(hi_count < kk_hi){
					for(k = 0;k < 64;k ++){
						if(ch3[i] == ch2[k]){
							rval += ch1[k];
							k = 100;
						}
					}
					i ++;
					hi_count ++;
				}
			}
			return rval;
		}

		/// <summary>
		/// English three-letter month name for 1-12, "" for any other value; GetDateString's
		/// selector 30 uses it.
		/// </summary>
		public string GetShortMonth(int mon)
		{
			string rval = "";
			switch(mon){
				case 1:
					rval = "Jan";break;
				case 2:
					rval = "Feb";break;
				case 3:
					rval = "Mar";break;
				case 4:
					rval = "Apr";break;
				case 5:
					rval = "May";break;
				case 6:
					rval = "Jun";break;
				case 7:
					rval = "Jul";break;
				case 8:
					rval = "Aug";break;
				case 9:
					rval = "Sep";break;
				case 10:
					rval = "Oct";break;
				case 11:
					rval = "Nov";break;
				case 12:
					rval = "Dec";break;
			}
			return rval;
		}
		
		//DateTime形式から文字列を作成
		public string GetDateString(DateTime dt,int flg)
		{
			// Formats dt by a GDS_* selector with zero padding (year to 4 digits, other parts to
			// 2); an unknown flg gives "".
			string rval = "";
			
			if(flg == GDS_YYYYSMMSDD_HHKDDKSS){
				rval = dt.Year.ToString("0000") + "/" +
							dt.Month.ToString("00") + "/" +
							dt.Day.ToString("00") + " "+ 
							dt.Hour.ToString("00") + ":" + 
							dt.Minute.ToString("00") + ":" + 
							dt.Second.ToString("00");
			}
			else if(flg == GDS_YYYYSMMSDD){
				rval = dt.Year.ToString("0000") + "/" +
							dt.Month.ToString("00") + "/" +
							dt.Day.ToString("00");
			}
			else if(flg == GDS_YYYYSMM){
				rval = dt.Year.ToString("0000") + "/" +
							dt.Month.ToString("00");
			}
			else if(flg == GDS_YYYY){
				rval = dt.Year.ToString("0000");
			}
			else if(flg == 4){
				rval = dt.Year.ToString("0000") + "/" +
							dt.Month.ToString("00") + "/" +
							dt.Day.ToString("00") + " "+ 
							dt.Hour.ToString("00") + ":" + 
							dt.Minute.ToString("00");
			}
			else if(flg == GDS_YYYYMMDDHHDDSS){
				rval = dt.Year.ToString("0000") +
							dt.Month.ToString("00") +
							dt.Day.ToString("00") + 
							dt.Hour.ToString("00") + 
							dt.Minute.ToString("00") + 
							dt.Second.ToString("00");
			}
			else if(flg == GDS_YYYYMMDD){
				rval = dt.Year.ToString("0000") +
							dt.Month.ToString("00") +
							dt.Day.ToString("00");
			}
			else if(flg == GDS_YYYYMM){
				rval = dt.Year.ToString("0000") +
							dt.Month.ToString("00");
			}
			else if(flg == GDS_HHKDDKSS){
				rval = dt.Hour.ToString("00") + ":" +
							dt.Minute.ToString("00") + ":" +
							dt.Second.ToString("00");
			}
			else if(flg == GDS_HHDDSS){
				rval = dt.Hour.ToString("00") +
							dt.Minute.ToString("00") +
							dt.Second.ToString("00");
			}
			else if(flg == 30){
				// Day without padding, then month abbreviation, year and time; the +0900 suffix is
				// fixed text, and dt is used as given.
				rval = dt.Day.ToString() + " " +
							GetShortMonth(dt.Month) + " " + 
							dt.Year.ToString() + " "+ 
							dt.Hour.ToString("00") + ":" + 
							dt.Minute.ToString("00") + ":" + 
							dt.Second.ToString("00") +
							" +0900";
			}

			return rval;
		}
		
		//日付を文字列に変換する
		public string GetDateString(int flg)
		{
			// Formats the current local time.
			DateTime dt = System.DateTime.Now;
			string rval = GetDateString(dt,flg);
			return rval;
		}

		//ＹＹＹＹＭＭＤＤＨＨＤＤＳＳから[yyyy/MM/dd(曜日) hh:dd:ss]に変換する
		public string GetDateString(string datess,int flg)
		{
			// datess must start with at least 14 digits: year (4), then month, day, hour, minute
			// and second (2 each). Shorter or non-numeric text, or an impossible date, throws.
			DateTime dt = new DateTime(Convert.ToInt32(datess.Substring(0,4)),
										Convert.ToInt32(datess.Substring(4,2)),
										Convert.ToInt32(datess.Substring(6,2)),
										Convert.ToInt32(datess.Substring(8,2)),
										Convert.ToInt32(datess.Substring(10,2)),
										Convert.ToInt32(datess.Substring(12,2)));
			string rval = GetDateString(dt,flg);
			return rval;
		}
		
		//ｙｙｙｙＭＭＤＤｈｈｄｄ
		public DateTime GetDateTime(string sdate)
		{
			// Same as flg 0, for packed digits.
			DateTime dt = GetDateTime(sdate,0);
			return dt;
		}

		//ｙｙｙｙ＊ＭＭ＊ＤＤｈｈｄｄ
		public DateTime GetDateTime(string sdate,int flg)
		{
			// flg 0 reads packed yyyyMMdd, and HHmmss too when there are at least 14 characters.
			// flg 1 reads the same fields at offsets 0, 5, 8 and 11, 14, 17, so one separator sits
			// between fields. Fields not read keep the defaults year 2000, month 1, day 1 and
			// 00:00:00, so text that is too short, or an unknown flg, returns that default;
			// non-numeric fields throw.
			int year = 2000;
			int month = 1;
			int day = 1;
			int hh = 0;
			int dd = 0;
			int ss = 0;

			if(flg == 0){
				// A length above 7 guarantees the 8 date digits, and above 13 the 6 time digits.
				if(sdate.Length > 7){
					year = Convert.ToInt32(sdate.Substring(0,4));
					month = Convert.ToInt32(sdate.Substring(4,2));
					day = Convert.ToInt32(sdate.Substring(6,2));
					if(sdate.Length > 13){
						hh = Convert.ToInt32(sdate.Substring(8,2));
						dd = Convert.ToInt32(sdate.Substring(10,2));
						ss = Convert.ToInt32(sdate.Substring(12,2));
					}
				}
			}
			else if(flg == 1){
				// For flg 1, 10 characters cover the date and 19 the time.
				if(sdate.Length > 9){
					year = Convert.ToInt32(sdate.Substring(0,4));
					month = Convert.ToInt32(sdate.Substring(5,2));
					day = Convert.ToInt32(sdate.Substring(8,2));
					if(sdate.Length > 18){
						hh = Convert.ToInt32(sdate.Substring(11,2));
						dd = Convert.ToInt32(sdate.Substring(14,2));
						ss = Convert.ToInt32(sdate.Substring(17,2));
					}
				}
			}
			DateTime rval = new DateTime(year,month,day,hh,dd,ss);
			return rval;
		}
		
		//ｙｙｙｙＭＭＤＤｈｈｄｄｓｓを作る
		public string MakeDateTime(DateTime dt)
		{
			// Same 14-digit layout as selector 10; GetDateTime with flg 0 reads it back.
			string rval =  dt.Year.ToString("0000") +
						dt.Month.ToString("00") +
						dt.Day.ToString("00") + 
						dt.Hour.ToString("00") + 
						dt.Minute.ToString("00") + 
						dt.Second.ToString("00");
			return  rval;
		}
		
		//ｙｙｙｙＭＭＤＤｈｈｄｄｓｓを作る
		public string MakeDateTime()
		{
			DateTime dt = System.DateTime.Now;
			string rval = MakeDateTime(dt);
			return  rval;
		}
		
		//cc文字をlenつなげた文字列を作る
		public string MakeLoopMoji(char cc,int len)
		{
			// len copies of cc; len 0 gives "", and a negative len throws when the array is
			// created.
			char [] cs = new char[len];
			int i;

			for(i = 0;i < len;i ++){
				cs[i] = cc;
			}
			string rval = new string(cs);
			return rval;
		}

		//指定文字長にする
		public string StringFmt(string ss,char cc,int len,int attr)
		{
			// Pads ss with cc up to len, measured in Encoding.Default bytes, on the right when
			// attr is 0 and on the left otherwise. Longer input is returned uncut.
			// StringFmt("ab",'0',5,1) gives "000ab".
			string rval = "";
			string cs1 = "";

			// Byte length lets double-byte characters take two padding slots.
			int len1 = GetStringLength(ss);
			if((len - len1) > 0){
				cs1 = MakeLoopMoji(cc,len - len1);
			}
			if(attr == 0){
				rval = ss + cs1;
			}
			else{
				rval = cs1 + ss;
			}

			return rval;
		}

		/// <summary>
		/// Maps full-width digits to ASCII digits, and full-width letters and ASCII lowercase
		/// letters to ASCII uppercase; every other character, ASCII uppercase and digits included,
		/// is copied. "ａb１" becomes "AB1".
		/// </summary>
		public static string ToHankakuZuban(string ss)
		{
			string rval = "";
			char [] cc = ss.ToCharArray();
			for(int i = 0;i < cc.Length;i ++){
				if(cc[i] == '０'){
					rval += "0";
				}
				else if(cc[i] == '１'){
					rval += "1";
				}
				else if(cc[i] == '２'){
					rval += "2";
				}
				else if(cc[i] == '３'){
					rval += "3";
				}
				else if(cc[i] == '４'){
					rval += "4";
				}
				else if(cc[i] == '５'){
					rval += "5";
				}
				else if(cc[i] == '６'){
					rval += "6";
				}
				else if(cc[i] == '７'){
					rval += "7";
				}
				else if(cc[i] == '８'){
					rval += "8";
				}
				else if(cc[i] == '９'){
					rval += "9";
				}
				else if(cc[i] == 'ａ'){
					rval += "A";
				}
				else if(cc[i] == 'ｂ'){
					rval += "B";
				}
				else if(cc[i] == 'ｃ'){
					rval += "C";
				}
				else if(cc[i] == 'ｄ'){
					rval += "D";
				}
				else if(cc[i] == 'ｅ'){
					rval += "E";
				}
				else if(cc[i] == 'ｆ'){
					rval += "F";
				}
				else if(cc[i] == 'ｇ'){
					rval += "G";
				}
				else if(cc[i] == 'ｈ'){
					rval += "H";
				}
				else if(cc[i] == 'ｉ'){
					rval += "I";
				}
				else if(cc[i] == 'ｊ'){
					rval += "J";
				}
				else if(cc[i] == 'ｋ'){
					rval += "K";
				}
				else if(cc[i] == 'ｌ'){
					rval += "L";
				}
				else if(cc[i] == 'ｍ'){
					rval += "M";
				}
				else if(cc[i] == 'ｎ'){
					rval += "N";
				}
				else if(cc[i] == 'ｏ'){
					rval += "O";
				}
				else if(cc[i] == 'ｐ'){
					rval += "P";
				}
				else if(cc[i] == 'ｑ'){
					rval += "Q";
				}
				else if(cc[i] == 'ｒ'){
					rval += "R";
				}
				else if(cc[i] == 'ｓ'){
					rval += "S";
				}
				else if(cc[i] == 'ｔ'){
					rval += "T";
				}
				else if(cc[i] == 'ｕ'){
					rval += "U";
				}
				else if(cc[i] == 'ｖ'){
					rval += "V";
				}
				else if(cc[i] == 'ｗ'){
					rval += "W";
				}
				else if(cc[i] == 'ｘ'){
					rval += "X";
				}				
				else if(cc[i] == 'ｙ'){
					rval += "Y";
				}
				else if(cc[i] == 'ｚ'){
					rval += "Z";
				}
				else if(cc[i] == 'Ａ'){
					rval += "A";
				}
				else if(cc[i] == 'Ｂ'){
					rval += "B";
				}
				else if(cc[i] == 'Ｃ'){
					rval += "C";
				}
				else if(cc[i] == 'Ｄ'){
					rval += "D";
				}
				else if(cc[i] == 'Ｅ'){
					rval += "E";
				}
				else if(cc[i] == 'Ｆ'){
					rval += "F";
				}
				else if(cc[i] == 'Ｇ'){
					rval += "G";
				}
				else if(cc[i] == 'Ｈ'){
					rval += "H";
				}
				else if(cc[i] == 'Ｉ'){
					rval += "I";
				}
				else if(cc[i] == 'Ｊ'){
					rval += "J";
				}
				else if(cc[i] == 'Ｋ'){
					rval += "K";
				}
				else if(cc[i] == 'Ｌ'){
					rval += "L";
				}
				else if(cc[i] == 'Ｍ'){
					rval += "M";
				}
				else if(cc[i] == 'Ｎ'){
					rval += "N";
				}
				else if(cc[i] == 'Ｏ'){
					rval += "O";
				}
				else if(cc[i] == 'Ｐ'){
					rval += "P";
				}
				else if(cc[i] == 'Ｑ'){
					rval += "Q";
				}
				else if(cc[i] == 'Ｒ'){
					rval += "R";
				}
				else if(cc[i] == 'Ｓ'){
					rval += "S";
				}
				else if(cc[i] == 'Ｔ'){
					rval += "T";
				}
				else if(cc[i] == 'Ｕ'){
					rval += "U";
				}
				else if(cc[i] == 'Ｖ'){
					rval += "V";
				}
				else if(cc[i] == 'Ｗ'){
					rval += "W";
				}
				else if(cc[i] == 'Ｘ'){
					rval += "X";
				}
				else if(cc[i] == 'Ｙ'){
					rval += "Y";
				}
				else if(cc[i] == 'Ｚ'){
					rval += "Z";
				}
				
				else if(cc[i] == 'a'){
					rval += "A";
				}
				else if(cc[i] == 'b'){
					rval += "B";
				}
				else if(cc[i] == 'c'){
					rval += "C";
				}
				else if(cc[i] == 'd'){
					rval += "D";
				}
				else if(cc[i] == 'e'){
					rval += "E";
				}
				else if(cc[i] == 'f'){
					rval += "F";
				}
				else if(cc[i] == 'g'){
					rval += "G";
				}
				else if(cc[i] == 'h'){
					rval += "H";
				}
				else if(cc[i] == 'i'){
					rval += "I";
				}
				else if(cc[i] == 'j'){
					rval += "J";
				}
				else if(cc[i] == 'k'){
					rval += "K";
				}
				else if(cc[i] == 'l'){
					rval += "L";
				}
				else if(cc[i] == 'm'){
					rval += "M";
				}
				else if(cc[i] == 'n'){
					rval += "N";
				}
				else if(cc[i] == 'o'){
					rval += "O";
				}
				else if(cc[i] == 'p'){
					rval += "P";
				}
				else if(cc[i] == 'q'){
					rval += "Q";
				}
				else if(cc[i] == 'r'){
					rval += "R";
				}
				else if(cc[i] == 's'){
					rval += "S";
				}
				else if(cc[i] == 't'){
					rval += "T";
				}
				else if(cc[i] == 'u'){
					rval += "U";
				}
				else if(cc[i] == 'v'){
					rval += "V";
				}
				else if(cc[i] == 'w'){
					rval += "W";
				}
				else if(cc[i] == 'x'){
					rval += "X";
				}
				else if(cc[i] == 'y'){
					rval += "Y";
				}
				else if(cc[i] == 'z'){
					rval += "Z";
				}
				else{
					rval += "" + cc[i];
				}
			}
			return rval;
		}

		//半角に変換
		public string ToHankaku(string ss,int flg)
		{
			//文字の分解
			string rval;
			// Converts full-width characters to half-width in stages chosen by flg, each case
			// falling into the next through goto. 10 handles kana and Japanese punctuation, then
			// goes to 5. 6 turns full-width letters into uppercase and 5 keeps their case, both
			// then going to 2. 2 handles full-width symbols, then 1. 1 handles parentheses and
			// minus, then 0, which converts digits. Every entry point ends with digit conversion,
			// and any other flg copies the text unchanged.
			char [] cc = ss.ToCharArray();
			rval = "";

			for(int i = 0;i < cc.Length;i ++){
				// f stays 1 while the current character is unconverted. Each stage tests only when
				// f is 1 and resets it to 1 if nothing matched, so the first matching stage wins
				// and later stages pass through.
				int f = 1;
				switch(flg){
					// Voiced and semi-voiced katakana become two half-width characters, the base
					// kana and a separate mark, so the output can be longer than the input.
					case 10:
						f = 0;
						if(cc[i] == '。')
							rval += "｡";
						else if(cc[i] == '「')
							rval += "｢";
						else if(cc[i] == '」')
							rval += "｣";
						else if(cc[i] == '、')
							rval += "､";
						else if(cc[i] == '・')
							rval += "･";
						else if(cc[i] == 'ヲ')
							rval += "ｦ";
						else if(cc[i] == 'ァ')
							rval += "ｧ";
						else if(cc[i] == 'ィ')
							rval += "ｨ";
						else if(cc[i] == 'ゥ')
							rval += "ｩ";
						else if(cc[i] == 'ェ')
							rval += "ｪ";
						else if(cc[i] == 'ォ')
							rval += "ｫ";
						else if(cc[i] == 'ャ')
							rval += "ｬ";
						else if(cc[i] == 'ュ')
							rval += "ｭ";
						else if(cc[i] == 'ョ')
							rval += "ｮ";
						else if(cc[i] == 'ッ')
							rval += "ｯ";
						else if(cc[i] == 'ー')
							rval += "ｰ";
						else if(cc[i] == 'ア')
													rval += "ｱ";
						else if(cc[i] == 'イ')
													rval += "ｲ";
						else if(cc[i] == 'ウ')
													rval += "ｳ";
						else if(cc[i] == 'エ')
													rval += "ｴ";
						else if(cc[i] == 'オ')
													rval += "ｵ";
						else if(cc[i] == 'カ')
													rval += "ｶ";
						else if(cc[i] == 'キ')
													rval += "ｷ";
						else if(cc[i] == 'ク')
													rval += "ｸ";
						else if(cc[i] == 'ケ')
													rval += "ｹ";
						else if(cc[i] == 'コ')
													rval += "ｺ";
						else if(cc[i] == 'サ')
													rval += "ｻ";
						else if(cc[i] == 'シ')
													rval += "ｼ";
						else if(cc[i] == 'ス')
													rval += "ｽ";
						else if(cc[i] == 'セ')
													rval += "ｾ";
						else if(cc[i] == 'ソ')
													rval += "ｿ";
						else if(cc[i] == 'タ')
													rval += "ﾀ";
						else if(cc[i] == 'チ')
													rval += "ﾁ";
						else if(cc[i] == 'ツ')
													rval += "ﾂ";
						else if(cc[i] == 'テ')
													rval += "ﾃ";
						else if(cc[i] == 'ト')
													rval += "ﾄ";
						else if(cc[i] == 'ナ')
													rval += "ﾅ";
						else if(cc[i] == 'ニ')
													rval += "ﾆ";
						else if(cc[i] == 'ヌ')
													rval += "ﾇ";
						else if(cc[i] == 'ネ')
													rval += "ﾈ";
						else if(cc[i] == 'ノ')
													rval += "ﾉ";
						else if(cc[i] == 'ハ')
													rval += "ﾊ";
						else if(cc[i] == 'ヒ')
													rval += "ﾋ";
						else if(cc[i] == 'フ')
													rval += "ﾌ";
						else if(cc[i] == 'ヘ')
													rval += "ﾍ";
						else if(cc[i] == 'ホ')
													rval += "ﾎ";
						else if(cc[i] == 'マ')
													rval += "ﾏ";
						else if(cc[i] == 'ミ')
													rval += "ﾐ";
						else if(cc[i] == 'ム')
													rval += "ﾑ";
						else if(cc[i] == 'メ')
													rval += "ﾒ";
						else if(cc[i] == 'モ')
													rval += "ﾓ";
						else if(cc[i] == 'ヤ')
													rval += "ﾔ";
						else if(cc[i] == 'ユ')
													rval += "ﾕ";
						else if(cc[i] == 'ヨ')
													rval += "ﾖ";
						else if(cc[i] == 'ラ')
													rval += "ﾗ";
						else if(cc[i] == 'リ')
													rval += "ﾘ";
						else if(cc[i] == 'ル')
													rval += "ﾙ";
						else if(cc[i] == 'レ')
													rval += "ﾚ";
						else if(cc[i] == 'ロ')
													rval += "ﾛ";
						else if(cc[i] == 'ワ')
													rval += "ﾜ";
						else if(cc[i] == 'ン')
													rval += "ﾝ";
						else if(cc[i] == 'ガ')
													rval += "ｶﾞ";
						else if(cc[i] == 'ギ')
													rval += "ｷﾞ";
						else if(cc[i] == 'グ')
													rval += "ｸﾞ";
						else if(cc[i] == 'ゲ')
													rval += "ｹﾞ";
						else if(cc[i] == 'ゴ')
													rval += "ｺﾞ";
						else if(cc[i] == 'ザ')
													rval += "ｻﾞ";
						else if(cc[i] == 'ジ')
													rval += "ｼﾞ";
						else if(cc[i] == 'ズ')
													rval += "ｽﾞ";
						else if(cc[i] == 'ゼ')
													rval += "ｾﾞ";
						else if(cc[i] == 'ゾ')
													rval += "ｿﾞ";
						else if(cc[i] == 'ダ')
													rval += "ﾀﾞ";
						else if(cc[i] == 'ヂ')
													rval += "ﾁﾞ";
						else if(cc[i] == 'ヅ')
													rval += "ﾂﾞ";
						else if(cc[i] == 'デ')
													rval += "ﾃﾞ";
						else if(cc[i] == 'ド')
													rval += "ﾄﾞ";
						else if(cc[i] == 'バ')
													rval += "ﾊﾞ";
						else if(cc[i] == 'ビ')
													rval += "ﾋﾞ";
						else if(cc[i] == 'ブ')
													rval += "ﾌﾞ";
						else if(cc[i] == 'ベ')
													rval += "ﾍﾞ";
						else if(cc[i] == 'ボ')
													rval += "ﾎﾞ";
						else if(cc[i] == 'パ')
													rval += "ﾊﾟ";
						else if(cc[i] == 'ピ')
													rval += "ﾋﾟ";
						else if(cc[i] == 'プ')
													rval += "ﾌﾟ";
						else if(cc[i] == 'ペ')
													rval += "ﾍﾟ";
						else if(cc[i] == 'ポ')
													rval += "ﾎﾟ";
						else if(cc[i] == '゛')
													rval += "ﾞ";
						else if(cc[i] == '゜')
													rval += "ﾟ";
						else
							f = 1;
						// Goes to case 5 and skips case 6, so flg 10 keeps the case of full-width
						// letters.
						goto case 5;
					case 6:
						if(f == 1){
							// Full-width lowercase letters become ASCII uppercase here, unlike in
							// case 5.
							f = 0;
							if(cc[i] == 'ａ'){
								rval += "A";
							}
							else if(cc[i] == 'ｂ'){
								rval += "B";
							}				
							else if(cc[i] == 'ｃ'){
								rval += "C";
							}				
							else if(cc[i] == 'ｄ'){
								rval += "D";
							}				
							else if(cc[i] == 'ｅ'){
								rval += "E";
							}
							else if(cc[i] == 'ｆ'){
								rval += "F";
							}				
							else if(cc[i] == 'ｇ'){
								rval += "G";
							}				
							else if(cc[i] == 'ｈ'){
								rval += "H";
							}				
							else if(cc[i] == 'ｉ'){
								rval += "I";
							}				
							else if(cc[i] == 'ｊ'){
								rval += "J";
							}
							else if(cc[i] == 'ｋ'){
								rval += "K";
							}				
							else if(cc[i] == 'ｌ'){
								rval += "L";
							}				
							else if(cc[i] == 'ｍ'){
								rval += "M";
							}				
							else if(cc[i] == 'ｎ'){
								rval += "N";
							}				
							else if(cc[i] == 'ｏ'){
								rval += "O";
							}
							else if(cc[i] == 'ｐ'){
								rval += "P";
							}				
							else if(cc[i] == 'ｑ'){
								rval += "Q";
							}				
							else if(cc[i] == 'ｒ'){
								rval += "R";
							}				
							else if(cc[i] == 'ｓ'){
								rval += "S";
							}				
							else if(cc[i] == 'ｔ'){
								rval += "T";
							}
							else if(cc[i] == 'ｕ'){
								rval += "U";
							}				
							else if(cc[i] == 'ｖ'){
								rval += "V";
							}				
							else if(cc[i] == 'ｗ'){
								rval += "W";
							}				
							else if(cc[i] == 'ｘ'){
								rval += "X";
							}				
							else if(cc[i] == 'ｙ'){
								rval += "Y";
							}
							else if(cc[i] == 'ｚ'){
								rval += "Z";
							}				
							else if(cc[i] == 'Ａ'){
								rval += "A";
							}				
							else if(cc[i] == 'Ｂ'){
								rval += "B";
							}				
							else if(cc[i] == 'Ｃ'){
								rval += "C";
							}				
							else if(cc[i] == 'Ｄ'){
								rval += "D";
							}				
							else if(cc[i] == 'Ｅ'){
								rval += "E";
							}
							else if(cc[i] == 'Ｆ'){
								rval += "F";
							}				
							else if(cc[i] == 'Ｇ'){
								rval += "G";
							}				
							else if(cc[i] == 'Ｈ'){
								rval += "H";
							}				
							else if(cc[i] == 'Ｉ'){
								rval += "I";
							}				
							else if(cc[i] == 'Ｊ'){
								rval += "J";
							}
							else if(cc[i] == 'Ｋ'){
								rval += "K";
							}				
							else if(cc[i] == 'Ｌ'){
								rval += "L";
							}				
							else if(cc[i] == 'Ｍ'){
								rval += "M";
							}				
							else if(cc[i] == 'Ｎ'){
								rval += "N";
							}				
							else if(cc[i] == 'Ｏ'){
								rval += "O";
							}
							else if(cc[i] == 'Ｐ'){
								rval += "P";
							}				
							else if(cc[i] == 'Ｑ'){
								rval += "Q";
							}				
							else if(cc[i] == 'Ｒ'){
								rval += "R";
							}				
							else if(cc[i] == 'Ｓ'){
								rval += "S";
							}				
							else if(cc[i] == 'Ｔ'){
								rval += "T";
							}
							else if(cc[i] == 'Ｕ'){
								rval += "U";
							}				
							else if(cc[i] == 'Ｖ'){
								rval += "V";
							}				
							else if(cc[i] == 'Ｗ'){
								rval += "W";
							}				
							else if(cc[i] == 'Ｘ'){
								rval += "X";
							}				
							else if(cc[i] == 'Ｙ'){
								rval += "Y";
							}
							else if(cc[i] == 'Ｚ'){
								rval += "Z";
							}
							else
								f = 1;
						}
						// Jumps over case 5 so a letter is converted only once.
						goto case 2;
					case 5:
						if(f == 1){
							f = 0;
							if(cc[i] == 'ａ'){
								rval += "a";
							}
							else if(cc[i] == 'ｂ'){
								rval += "b";
							}				
							else if(cc[i] == 'ｃ'){
								rval += "c";
							}				
							else if(cc[i] == 'ｄ'){
								rval += "d";
							}				
							else if(cc[i] == 'ｅ'){
								rval += "e";
							}
							else if(cc[i] == 'ｆ'){
								rval += "f";
							}				
							else if(cc[i] == 'ｇ'){
								rval += "g";
							}				
							else if(cc[i] == 'ｈ'){
								rval += "h";
							}				
							else if(cc[i] == 'ｉ'){
								rval += "i";
							}				
							else if(cc[i] == 'ｊ'){
								rval += "j";
							}
							else if(cc[i] == 'ｋ'){
								rval += "k";
							}				
							else if(cc[i] == 'ｌ'){
								rval += "l";
							}				
							else if(cc[i] == 'ｍ'){
								rval += "m";
							}				
							else if(cc[i] == 'ｎ'){
								rval += "n";
							}				
							else if(cc[i] == 'ｏ'){
								rval += "o";
							}
							else if(cc[i] == 'ｐ'){
								rval += "p";
							}				
							else if(cc[i] == 'ｑ'){
								rval += "q";
							}				
							else if(cc[i] == 'ｒ'){
								rval += "r";
							}				
							else if(cc[i] == 'ｓ'){
								rval += "s";
							}				
							else if(cc[i] == 'ｔ'){
								rval += "t";
							}
							else if(cc[i] == 'ｕ'){
								rval += "u";
							}				
							else if(cc[i] == 'ｖ'){
								rval += "v";
							}				
							else if(cc[i] == 'ｗ'){
								rval += "w";
							}				
							else if(cc[i] == 'ｘ'){
								rval += "x";
							}				
							else if(cc[i] == 'ｙ'){
								rval += "y";
							}
							else if(cc[i] == 'ｚ'){
								rval += "z";
							}				
							else if(cc[i] == 'Ａ'){
								rval += "A";
							}				
							else if(cc[i] == 'Ｂ'){
								rval += "B";
							}				
							else if(cc[i] == 'Ｃ'){
								rval += "C";
							}				
							else if(cc[i] == 'Ｄ'){
								rval += "D";
							}				
							else if(cc[i] == 'Ｅ'){
								rval += "E";
							}
							else if(cc[i] == 'Ｆ'){
								rval += "F";
							}				
							else if(cc[i] == 'Ｇ'){
								rval += "G";
							}				
							else if(cc[i] == 'Ｈ'){
								rval += "H";
							}				
							else if(cc[i] == 'Ｉ'){
								rval += "I";
							}				
							else if(cc[i] == 'Ｊ'){
								rval += "J";
							}
							else if(cc[i] == 'Ｋ'){
								rval += "K";
							}				
							else if(cc[i] == 'Ｌ'){
								rval += "L";
							}				
							else if(cc[i] == 'Ｍ'){
								rval += "M";
							}				
							else if(cc[i] == 'Ｎ'){
								rval += "N";
							}				
							else if(cc[i] == 'Ｏ'){
								rval += "O";
							}
							else if(cc[i] == 'Ｐ'){
								rval += "P";
							}				
							else if(cc[i] == 'Ｑ'){
								rval += "Q";
							}				
							else if(cc[i] == 'Ｒ'){
								rval += "R";
							}				
							else if(cc[i] == 'Ｓ'){
								rval += "S";
							}				
							else if(cc[i] == 'Ｔ'){
								rval += "T";
							}
							else if(cc[i] == 'Ｕ'){
								rval += "U";
							}				
							else if(cc[i] == 'Ｖ'){
								rval += "V";
							}				
							else if(cc[i] == 'Ｗ'){
								rval += "W";
							}				
							else if(cc[i] == 'Ｘ'){
								rval += "X";
							}				
							else if(cc[i] == 'Ｙ'){
								rval += "Y";
							}
							else if(cc[i] == 'Ｚ'){
								rval += "Z";
							}				
							else
								f = 1;
						}
						goto case 2;
					case 2:
						if(f == 1){
							f = 0;
							// Several dash-like characters, among them the katakana long vowel
							// mark and '～', all become '-'; under flg 10 the long vowel mark was
							// already taken by the kana stage.
							if(cc[i] == '　'){
								rval += " ";
							}
							else if(cc[i] == '！'){
								rval += "!";
							}
							else if(cc[i] == '”'){
								rval += "\"";
							}
							else if(cc[i] == '＃'){
								rval += "#";
							}
							else if(cc[i] == '＄'){
								rval += "$";
							}
							else if(cc[i] == '％'){
								rval += "%";
							}
							else if(cc[i] == '＆'){
								rval += "&";
							}
							else if(cc[i] == '’'){
								rval += "'";
							}
							else if(cc[i] == '（'){
								rval += "(";
							}
							else if(cc[i] == '）'){
								rval += ")";
							}
							else if(cc[i] == '＝'){
								rval += "=";
							}
							else if(cc[i] == '－'){
								rval += "-";
							}
							else if(cc[i] == 'ー'){
								rval += "-";
							}
							else if(cc[i] == '―'){
								rval += "-";
							}
							else if(cc[i] == '‐'){
								rval += "-";
							}
							else if(cc[i] == '～'){
								rval += "-";
							}
							else if(cc[i] == '＾'){
								rval += "^";
							}
							else if(cc[i] == '｜'){
								rval += "|";
							}
							else if(cc[i] == '￥'){
								rval += "\\";
							}
							else if(cc[i] == '‘'){
								rval += "`";
							}
							else if(cc[i] == '＠'){
								rval += "@";
							}
							else if(cc[i] == '｛'){
								rval += "{";
							}
							else if(cc[i] == '［'){
								rval += "[";
							}
							else if(cc[i] == '＋'){
								rval += "+";
							}
							else if(cc[i] == '；'){
								rval += ";";
							}
							else if(cc[i] == '＊'){
								rval += "*";
							}
							else if(cc[i] == '：'){
								rval += ":";
							}
							else if(cc[i] == '｝'){
								rval += "}";
							}
							else if(cc[i] == '］'){
								rval += "]";
							}
							else if(cc[i] == '＜'){
								rval += "<";
							}
							else if(cc[i] == '，'){
								rval += ",";
							}
							else if(cc[i] == '＞'){
								rval += ">";
							}
							else if(cc[i] == '．'){
								rval += ".";
							}
							else if(cc[i] == '？'){
								rval += "?";
							}
							else if(cc[i] == '／'){
								rval += "/";
							}
							else if(cc[i] == '＿'){
								rval += "_";
							}
							else
								f = 1;
						}
						goto case 1;
						case 1:
							if(f == 1){
								f = 0;
								// These entries repeat part of case 2, so flg 1 converts
								// parentheses and minus without the rest of the symbol table.
								if(cc[i] == '（'){
									rval += "(";
								}
								else if(cc[i] == '）'){
									rval += ")";
								}
								else if((cc[i] == '．') && (flg == 0)){
									rval += ".";
								}
								else if(cc[i] == '－'){
									rval += "-";
								}
								else if((cc[i] == 'Ｐ') && (flg == 0)){
									rval += "P";
								}
								else
									f = 1;
							}
							goto case 0;
						case 0:
							if(f == 1){
								f = 0;
								if(cc[i] == '０'){
									rval += "0";
								}
								else if(cc[i] == '１'){
									rval += "1";
								}
								else if(cc[i] == '２'){
									rval += "2";
								}
								else if(cc[i] == '３'){
									rval += "3";
								}
								else if(cc[i] == '４'){
									rval += "4";
								}
								else if(cc[i] == '５'){
									rval += "5";
								}
								else if(cc[i] == '６'){
									rval += "6";
								}
								else if(cc[i] == '７'){
									rval += "7";
								}
								else if(cc[i] == '８'){
									rval += "8";
								}
								else if(cc[i] == '９'){
									rval += "9";
								}
								else
									f = 1;
							}
							break;
				}
				// A character no stage matched is copied as it is.
				if(f == 1){
					rval += "" + cc[i];
				}
			}
			return rval;
		}
		//全角に変換
		public string ToBaikaku(string ss,int flg)
		{
			//文字の分解
			string rval;
			// Only flg 0 does anything, turning ASCII digits into full-width digits; other
			// characters, and all characters under other flg values, are copied.
			char [] cc = ss.ToCharArray();
			rval = "";

			for(int i = 0;i < cc.Length;i ++){
				int f = 1;
				switch(flg){
					case 0:
						if(f == 1){
							f = 0;
							if(cc[i] == '0'){
								rval += "０";
							}
							else if(cc[i] == '1'){
								rval += "１";
							}
							else if(cc[i] == '2'){
								rval += "２";
							}
							else if(cc[i] == '3'){
								rval += "３";
							}
							else if(cc[i] == '4'){
								rval += "４";
							}
							else if(cc[i] == '5'){
								rval += "５";
							}
							else if(cc[i] == '6'){
								rval += "６";
							}
							else if(cc[i] == '7'){
								rval += "７";
							}
							else if(cc[i] == '8'){
								rval += "８";
							}
							else if(cc[i] == '9'){
								rval += "９";
							}
							else
								f = 1;
						}
						break;
				}
				if(f == 1){
					rval += "" + cc[i];
				}
			}
			return rval;
		}

		//一行の文字数で分割
		public string [] GetDivLines(string txt,int maxlen)
		{
			// Splits txt at '\r' (so "\r\n" breaks once and a lone '\n' is ignored) and at width,
			// where ASCII counts 1 and other characters 2. A line is cut right after the character
			// that pushes it past maxlen, so it can be maxlen+1 or maxlen+2 wide: with maxlen 4,
			// "abcdef" gives "abcde" and "f". Returns null when no lines result.
			ArrayList al = new ArrayList();
			
			char [] cl = txt.ToCharArray();
			int len = 0;
			string lin = "";
			for(int k = 0;k < cl.Length;k ++){
				if(cl[k] == '\n'){
						continue;
				}
				else if(cl[k] == '\r'){
					//空行もOK
					al.Add(lin);
					lin = "";
					len = 0;
				}
				else{
					lin += cl[k];
					// Characters below 128 count one column and all others two.
					if(cl[k] < 128){
						len ++;
					}
					else{
						len +=2;
					}
					if(len > maxlen){
						al.Add(lin);
						lin = "";
						len = 0;
					}
				}
			}
			// A trailing partial line is kept; text that ends exactly at a break adds no empty
			// line.
			if(len > 0){
				al.Add(lin);
			}

			string [] rval = null;
			if(al.Count > 0){
				rval = new string[al.Count];
				for(int i = 0;i < al.Count;i ++){
					rval[i] = (string)al[i];
				}
			}
			return rval;
		}

		/// <summary>
		/// Finds tag= in line and returns its value: the text between quotes when a quote directly
		/// follows the =, otherwise the text up to the next space or the end. For a=1 b="x y", tag
		/// b gives x y, tag a gives 1, and a missing tag gives "".
		/// </summary>
		public string GetTagValue(string line,string tag)
		{
			string rval = "";
			int ptr = line.IndexOf(tag + "=");
			if(ptr > -1){
				int ptr1 = line.IndexOf("\"",ptr);
				// IndexOf returns the first quote after the tag, which may belong to a later
				// attribute, so comparing it with the position right after = decides whether this
				// value is quoted.
				if(ptr1 != ptr + tag.Length + 1){
					ptr1 = ptr + tag.Length + 1;
					int ptr2 = line.IndexOf(" ",ptr);
					if(ptr2 == -1){
						rval = line.Substring(ptr1);
					}
					else{
						rval = line.Substring(ptr1,ptr2 - ptr1);
					}
				}
				else{
					int ptr2 = line.IndexOf("\"",ptr1+1);
					// An unclosed quote takes the rest of the line.
					if(ptr2 == -1) ptr2 = line.Length;
					rval = line.Substring(ptr1+1,ptr2 - ptr1 - 1);
				}
			}
			return rval;
		}

		/// <summary>
		/// Same parsing, returning def when tag= is absent.
		/// </summary>
		public string GetTagValue(string line,string tag,string def)
		{
			string rval = def;
			int ptr = line.IndexOf(tag + "=");
			if(ptr > -1){
				int ptr1 = line.IndexOf("\"",ptr);
				if(ptr1 != ptr + tag.Length + 1){
					ptr1 = ptr + tag.Length + 1;
					int ptr2 = line.IndexOf(" ",ptr);
					if(ptr2 == -1){
						rval = line.Substring(ptr1);
					}
					else{
						rval = line.Substring(ptr1,ptr2 - ptr1);
					}
				}
				else{
					int ptr2 = line.IndexOf("\"",ptr1+1);
					if(ptr2 == -1) ptr2 = line.Length;
					rval = line.Substring(ptr1+1,ptr2 - ptr1 - 1);
				}
			}
			return rval;
		}

		/// <summary>
		/// Decodes the bytes with the encoding field before parsing.
		/// </summary>
		public int GetTagValInt(byte [] tags,string name,int def)
		{
			string stag = encoding.GetString(tags);
			int val =  GetTagValInt(stag,name,def);
			return val;
		}

		/// <summary>
		/// The default travels as text through GetTagValue; a present but non-numeric value makes
		/// Convert.ToInt32 throw to the caller, unlike GetTagValReal.
		/// </summary>
		public int GetTagValInt(string tag,string name,int def)
		{
			string sdef = "" + def;
			string sval;
			sval = GetTagValue(tag,name,sdef);
			return Convert.ToInt32(sval);
		}

		/// <summary>
		/// Any parse failure falls back to def.
		/// </summary>
		public double GetTagValReal(string tag,string name,double def)
		{
			double rval = def;
			try{
				string sdef = "" + def;
				string sval;
				sval = GetTagValue(tag,name,sdef);
				rval = Convert.ToDouble(sval);
			}
			catch{
			}
			return rval;
		}

		/// <summary>
		/// Searches for tag= ignoring case, then strips a trailing run of ';' from the value, so
		/// abc;; becomes abc.
		/// </summary>
		public string GetTagValueIgnoreCase(string line,string tag)
		{
			string rval = "";
			int ptr = line.IndexOf(tag + "=",0,StringComparison.OrdinalIgnoreCase);
			if(ptr > -1){
				int ptr1 = line.IndexOf("\"",ptr);
				if(ptr1 != ptr + tag.Length + 1){
					ptr1 = ptr + tag.Length + 1;
					int ptr2 = line.IndexOf(" ",ptr);
					if(ptr2 == -1){
						rval = line.Substring(ptr1);
					}
					else{
						rval = line.Substring(ptr1,ptr2 - ptr1);
					}
				}
				else{
					int ptr2 = line.IndexOf("\"",ptr1+1);
					if(ptr2 == -1) ptr2 = line.Length;
					rval = line.Substring(ptr1+1,ptr2 - ptr1 - 1);
				}
			}
			if(rval != ""){
				char [] st = ";".ToCharArray();
				rval = rval.TrimEnd(st);
			}
			return rval;
		}

		/// <summary>
		/// Exact, case-sensitive test of whether tag is one of the sp-separated fields of tags.
		/// </summary>
		public static bool IsAttrs(string tags,string tag,char sp)
		{
			string [] cols = tags.Split(sp);
			for(int i = 0;i < cols.Length;i ++){
				if(cols[i] == tag){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Comma-separated form; null tags gives false.
		/// </summary>
		public static bool IsAttrs(string tags,string tag)
		{
			if(tags != null){
				string [] cols = tags.Split(',');
				for(int i = 0;i < cols.Length;i ++){
					if(cols[i] == tag){
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Array form; a null array gives false.
		/// </summary>
		public static bool IsAttrs(string [] tags,string tag)
		{
			if(tags != null){
				for(int i = 0;i < tags.Length;i ++){
					if(tags[i] == tag){
						return true;
					}
				}
			}
			return false;
		}

		public static bool IsAttrs(int [] tags,int tag)
		{
			for(int i = 0;i < tags.Length;i ++){
				if(tags[i] == tag){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Removes every field equal to tag and rejoins the rest with sp: ("a,b,c,b","b",',') gives
		/// "a,c". A leading empty field disappears, because no separator is added while the result
		/// is still empty.
		/// </summary>
		public static string ExAttrs(string tags,string tag,char sp)
		{
			string [] cols = tags.Split(sp);
			string rval = "";
			for(int i = 0;i < cols.Length;i ++){
				if(cols[i] != tag){
					if(rval != ""){
						rval += sp;
					}
					rval += cols[i];
				}
			}
			return rval;
		}

		/// <summary>
		/// Returns 0 when snum is digits with an optional leading + or -, and -1 otherwise. There
		/// is no length or range check, so "" and a lone "-" return 0.
		/// </summary>
		public int IsNumber(string snum)
		{
			char [] st = snum.ToCharArray();
			for(int i = 0; i < st.Length;i ++){
				if(i == 0){
					if("+-0123456789".IndexOf(st[i]) == -1){
						return -1;
					}
				}
				else{
					if("0123456789".IndexOf(st[i]) == -1){
						return -1;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Like IsNumber but also allows '.'; more than one '.' returns -1. '.' is at index 12 of
		/// the first-character set and index 10 of the other, which is what the ms comparisons
		/// count.
		/// </summary>
		public int IsReal(string sreal)
		{
			char [] st = sreal.ToCharArray();
			int ms;
			int cnt = 0;
			for(int i = 0; i < st.Length;i ++){
				if(i == 0){
					ms = "+-0123456789.".IndexOf(st[i]);
					if(ms == -1){
						return -1;
					}
					if(ms == 12){
						cnt ++;
					}
				}
				else{
					ms = "0123456789.".IndexOf(st[i]);
					if(ms == -1){
						return -1;
					}
					if(ms == 10){
						cnt ++;
					}
				}
			}
			if(cnt > 1){
				return -1;
			}
			return 0;
		}




		/// <summary>
		/// mpos should point at the "=?" of an encoded word =?charset?B?text?=. The fourth '?'
		/// after it opens the closing "?=", so i + 2 is the index just past the word. Returns -1
		/// when fewer than four '?' follow.
		/// </summary>
		public int GetEndQus(string msg,int mpos)
		{
			char [] st = msg.ToCharArray();
			int qus = 0;
			for(int i = mpos;i < st.Length;i ++){
				if(st[i] == '?'){
					qus ++;
					if(qus == 4){
						return i + 2;
					}
				}
			}
			return -1;
		}
		
		/// <summary>
		/// Base64 of msg's bytes in encoding ename, without the =?...?= wrapper that ToMimeFunc
		/// adds.
		/// </summary>
		public string MimeEncode(string msg,string ename)
		{
    		Encoding enc = Encoding.GetEncoding(ename);
    		byte [] btxt = enc.GetBytes(msg);
            string rval = Convert.ToBase64String(btxt);
			return rval;
		}

		/// <summary>
		/// Replaces encoded words one at a time. Decoding stops at the first word whose encoding
		/// letter is neither B nor Q, or that has no end, and the words after it stay encoded.
		/// </summary>
		public string MimeDecode(string msg)
		{
			int bpos,epos;
			int flg = 0;
			while(flg == 0){
				// Each pass searches from index 0 again because the replacement shifted later
				// positions.
				bpos = msg.IndexOf("=?");
				if(bpos > -1){
					epos = GetEndQus(msg,bpos);
					if(epos > -1){
						string combase64 = msg.Substring(bpos,epos - bpos);
						// For =?cs?B?data?= the split yields "=", cs, B, data and "=", so col[1]
						// is the charset, col[2] the encoding letter and col[3] the payload.
						string [] col = combase64.Split('?');
						if(col[2].ToUpper() == "B"){
							byte [] cb = Convert.FromBase64String(col[3]);
							string smoji = Encoding.GetEncoding(col[1]).GetString(cb);
							// Replace changes every copy of this exact word, so identical repeated
							// words are decoded in one pass.
							msg = msg.Replace(combase64,smoji);
						}
						else if(col[2].ToUpper() == "Q"){
							byte [] cb = ConvertQuotedPrintable(col[3]);
							string smoji = Encoding.GetEncoding(col[1]).GetString(cb);
							msg = msg.Replace(combase64,smoji);
						}
						else{
							flg = 1;
						}
					}
					else{
						flg = 1;
					}
				}
				else{
					flg = 1;
				}
			}
			return msg;
		}
		
		/// <summary>
		/// Wraps word as a single B-encoded word labelled with ename.
		/// </summary>
		public string ToMimeFunc(string word,string ename)
		{
			Encoding enc = Encoding.GetEncoding(ename);
			byte [] btxt = enc.GetBytes(word);
			string rval = "=?" + ename + "?B?" + Convert.ToBase64String(btxt) + "?=";
			return rval;
		}
		/// <summary>
		/// True when any character is above 127.
		/// </summary>
		public bool IsDoubleWord(string txt)
		{
			char [] st = txt.ToCharArray();
			
			for(int i = 0;i < st.Length;i ++){
				if(st[i] > 127){
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// ASCII-only text passes through unchanged; anything else becomes one B-encoded word in
		/// ename.
		/// </summary>
		public string ToMimeString(string txt,string ename)
		{
			string rval = txt;
			if(IsDoubleWord(txt) == true){
				rval = ToMimeFunc(txt,ename);
			}

			return rval;
		}

		/// <summary>
		/// Replaces len characters at pos with nwd: SetString("abcdef","X",2,2) gives "abXef". When
		/// pos + len reaches the end, no tail is kept.
		/// </summary>
		public string SetString(string txt,string nwd,int pos,int len)
		{
			string fw = "";
			string rw = "";
			if(pos > 0){
				fw = txt.Substring(0,pos);
			}
			if((pos + len) < txt.Length){
				rw = txt.Substring(pos+len);
			}
			string rval = fw + nwd + rw;
			return rval;
		}

		/// <summary>
		/// Decodes each =?charset?enc?text?= word in place. A non-empty charset overrides only
		/// words labelled iso-2022-jp, and other words use their own label. After a decode the scan
		/// restarts from 0. An unknown encoding letter skips past the word, while a decode error or
		/// a malformed word stops the scan and returns what was decoded so far.
		/// </summary>
		public string FromMimeString(string txt,string charset)
		{
			StringUtil su = new StringUtil();
			string setname = "";
			string enctype = "";
			string mimestr = "";

			int begin,end,mpos;
			begin = -1;
			end = -1;
			mpos = -1;
			
			int pos = 0;
			while(pos > -1){
				pos = txt.IndexOf("=?",pos);
				if(pos > -1){
					begin = pos;	//文字列切り出し初期位置
					// Each '?' found in turn closes the charset and then the encoding letter; the
					// text runs to the next "?=".
					mpos = txt.IndexOf("?",pos + 2);	//文字列終了
					if(mpos > -1){
						setname = txt.Substring(pos+2,mpos-pos-2);
						pos = mpos + 1;
						mpos = txt.IndexOf("?",pos);	//文字列終了
						if(mpos > -1){
							enctype = txt.Substring(pos,mpos-pos);
							pos = mpos + 1;
							mpos = txt.IndexOf("?=",pos);	//文字列終了
							if(mpos > -1){
								end = mpos + 2;
								mimestr = txt.Substring(pos,mpos - pos);
							
								try{
									byte [] btxt = null;
									if(enctype.ToLower() == "b"){
										btxt = Convert.FromBase64String(mimestr);
									}
									else if(enctype.ToLower() == "q"){
										btxt = su.ConvertQuotedPrintable(mimestr);
									}
									if(btxt != null){
										string rdat = "";
										// An empty charset trusts each word's own label.
										if(charset == ""){
											rdat = Encoding.GetEncoding(setname.ToLower()).GetString(btxt);
										}
										else{
											// Only iso-2022-jp labels give way to the caller's
											// charset.
											if(setname.ToLower() == "iso-2022-jp"){
												rdat = Encoding.GetEncoding(charset).GetString(btxt);
											}
											else{
												rdat = Encoding.GetEncoding(setname.ToLower()).GetString(btxt);
											}
										}
										txt = SetString(txt,rdat,begin,end-begin);
									}
									// Restarts at 0 after a decode because the text length
									// changed; when btxt is null, moving to end keeps the same
									// word from being retried forever.
									pos = (btxt != null) ? 0 : end;
								}catch{
									pos = -1;
								}
							}
							else{
								pos = -1;
							}
						}
						else{
							pos = -1;
						}
					}
					else{
						pos = -1;
					}
				}
			}
			return txt;
		}

		/// <summary>
		/// Variant that splits each candidate word on '?' and needs exactly five parts; a non-empty
		/// charset overrides every word's label. Words that fail to parse or decode are skipped,
		/// and the scan goes on.
		/// </summary>
		public string FromMimeString_old(string txt,string charset)
		{
			int end;
			end = 0;
			
			string cmime = "";

			int pos = 0;
			while(pos > -1){
				pos = txt.IndexOf("=?",pos);
				if(pos > -1){
					end = txt.IndexOf("?=",pos);
					if(end > -1){
						cmime = txt.Substring(pos,end-pos+2);
						string [] cols = cmime.Split('?');
						// Five parts means four '?' between "=?" and "?=", with no extra ones.
						if(cols.Length == 5){
							try{
								byte [] btxt = null;
								if(cols[2].ToLower() == "b"){
									btxt = Convert.FromBase64String(cols[3]);
								}
								else if(cols[2].ToLower() == "q"){
									btxt = ConvertQuotedPrintable(cols[3]);
								}
								if(btxt != null){
									string rdat = "";
									if(charset == ""){
										rdat = Encoding.GetEncoding(cols[1].ToLower()).GetString(btxt);
									}
									else{
										rdat = Encoding.GetEncoding(charset).GetString(btxt);
									}
									txt = SetString(txt,rdat,pos,end-pos+2);
								}
								// Restarts at 0 after a decode, otherwise continues from the end
								// marker.
								pos = (btxt != null) ? 0 : end;
							}catch{
								// A failed decode skips this word and the scan continues.
								pos = end;
							}
						}
						else{
							pos = end;
						}
					}
					else{
						pos = -1;
					}
				}
			}
			return txt;
		}

		/// <summary>
		/// Parses a mail Date header (optional weekday and comma, then day, month name, year, H:M:S
		/// and zone) and returns it as yyyy/MM/dd HH:mm:ss moved to the +0900 zone. flg steps
		/// through the tokens in that order, and empty tokens from repeated spaces are skipped.
		/// </summary>
		public string ToSysDate(string mdate)
		{
    		string [] cols,cols2;
    		int yyyy,mm,dd,hh,dk,ss;
    		//					  Mon, 13 Jan 2003 16:16:46 +0900 (JST)
            
    		//ローカルタイムの取得
    		cols = mdate.Split(',');
			DateTime dt;
    		// Without a comma the whole string is split into tokens; a leading weekday then fails
    		// the day parse and is skipped, since flg advances only on success.
    		if(cols.Length < 2){
    			cols2 = cols[0].Split(' ');
			}
			else{
    			cols2 = cols[1].Split(' ');
			}
			dd = 0;
    		mm = 0;
    		yyyy = 0;
    		hh = 0;
    		dk = 0;
    		ss = 0;
    		int k = 0;
    		int flg = 0;
    		// After the zone, flg stays 4, so a later token such as a parenthesized zone name is
    		// tried as a zone again and is ignored when it fails to parse.
    		while(k < cols2.Length){
    			if(cols2[k] != ""){
					if(flg == 0){
						try{
        					dd = Convert.ToInt32(cols2[k]);
    						flg = 1;
						}catch{}
    				}
    				else if(flg == 1){
    					if(cols2[k] == "Jan"){
    						mm = 1;
    					}
    					else if(cols2[k] == "Feb"){
    						mm = 2;
    					}
    					else if(cols2[k] == "Mar"){
    						mm = 3;
    					}
    					else if(cols2[k] == "Apr"){
    						mm = 4;
    					}
    					else if(cols2[k] == "May"){
    						mm = 5;
    					}
    					else if(cols2[k] == "Jun"){
    						mm = 6;
    					}
    					else if(cols2[k] == "Jul"){
    						mm = 7;
    					}
    					else if(cols2[k] == "Aug"){
    						mm = 8;
    					}
    					else if(cols2[k] == "Sep"){
    						mm = 9;
    					}
    					else if(cols2[k] == "Oct"){
    						mm = 10;
    					}
    					else if(cols2[k] == "Nov"){
    						mm = 11;
    					}
    					else if(cols2[k] == "Dec"){
    						mm = 12;
    					}
    					// An unknown month name leaves mm at 0, which then appears as 00 in the
    					// result.
    					flg = 2;
    				}
    				else if(flg == 2){
						try{
        					yyyy = Convert.ToInt32(cols2[k]);
						}catch{}
    					flg = 3;
    				}
    				else if(flg == 3){
						try{
							string [] cs = cols2[k].Split(':');
        					hh = Convert.ToInt32(cs[0]);
        					dk = Convert.ToInt32(cs[1]);
        					ss = Convert.ToInt32(cs[2]);
						}catch{}
    					flg = 4;
    				}
    				else if(flg == 4){
						try{
							int cval = 0;
							if(cols2[k] == "EST"){
								cval = -14;
							}
							else if(cols2[k] == "CST"){
								cval = -15;
							}
							else if(cols2[k] == "MST"){
								cval = -16;
							}
							else if(cols2[k] == "PST"){
								cval = -17;
							}
							else{
        						// cval is the zone's hour offset minus 9: +0000 gives -9 and the
        						// time moves 9 hours forward, and -0500 gives -14, the same value
        						// used for EST. The /100 drops the offset's minutes.
        						cval = Convert.ToInt32(cols2[k])/100 -9;
							}
							// A +0900 zone needs no change; an unparseable zone or an invalid date
							// throws inside the try and leaves the fields as read.
							if(cval != 0){
								dt = new DateTime(yyyy,mm,dd,hh,dk,ss);
								dt = dt.AddHours(-1 * cval);
								yyyy = dt.Year;
								mm = dt.Month;
								dd = dt.Day;
								hh = dt.Hour;
								dk = dt.Minute;
								ss = dt.Second;
							}
						}catch{}
    				}
    			}
    			k ++;
    		}
			
			string rval = yyyy.ToString("0000") + "/" + mm.ToString("00") + "/" + dd.ToString("00") + " " + hh.ToString("00") + ":" + dk.ToString("00") + ":" + ss.ToString("00");
			return rval;
		}

		/// <summary>
		/// Turns quoted-printable text into bytes. =XX becomes one byte from its two hex digits,
		/// "=\r\n" (a soft line break) adds nothing, and other characters are written as their low
		/// 8 bits. An '=' without two characters after it is dropped along with what follows, and
		/// invalid hex throws to the caller.
		/// </summary>
		public byte [] ConvertQuotedPrintable(string msg)
		{
   			//= を除く
   			char [] st = msg.ToCharArray();
			MemoryStream ms = new MemoryStream();
			byte [] cc = new byte[1];
			for(int i = 0;i < st.Length;i ++){
				if(st[i] == '='){
					if(i + 2 < st.Length){
						string sc = "";
						sc += st[i+1];
						sc += st[i+2];
						// "=\r\n" is a soft line break and produces no byte.
						if(sc != "\r\n"){
							cc[0] = Convert.ToByte(sc,16);
							ms.Write(cc,0,1);
						}
					}
					// Together with the loop's i++ this moves past the '=' and both following
					// characters.
					i += 2;
				}
				else{
					// The cast keeps only the low byte, so this path expects ASCII.
					cc[0] = (byte) st[i];
					ms.Write(cc,0,1);
				}					
			}
			// The stream is rewound and copied into an array of exactly its length.
			ms.Flush();
			byte [] rval = new byte[ms.Length];
			ms.Seek(0,SeekOrigin.Begin);
			ms.Read(rval,0,(int)ms.Length);
			ms.Close();
			return rval;
		}

		/// <summary>
		/// Looks up a two-byte code in two parallel 57-entry tables. With flg 0, a pair matching
		/// (dc[i], hc[i]) returns (dc1[i], hc1[i]); with any other flg, a pair matching (dc1[i],
		/// hc1[i]) returns (dc[i], hc[i]). Returns null when the pair isn't listed, and conv_g1 and
		/// conv_kanji then fall back to arithmetic.
		/// </summary>
		public byte [] chgcode(byte c1,byte c2,int flg){
  			byte [] hc = new byte[57];
  			byte [] dc = new byte[57];
  			byte [] hc1 = new byte[57];
  			byte [] dc1 = new byte[57];
  			int	i;
  			//class_2の初期化
			
			dc[0] = (byte) 0xa2; hc[0] = (byte) 0xcc; dc1[0] = (byte) 0xFa;  hc1[0] = (byte) 0x54;
			dc[1] = (byte) 0xa2; hc[1] = (byte) 0xe8; dc1[1] = (byte) 0xFa;  hc1[1] = (byte) 0x5b;
			dc[2] = (byte) 0xb0; hc[2] = (byte) 0xb3; dc1[2] = (byte) 0xe9;  hc1[2] = (byte) 0xcb;
			dc[3] = (byte) 0xb2; hc[3] = (byte) 0xa9; dc1[3] = (byte) 0xe9;  hc1[3] = (byte) 0xf2;
			dc[4] = (byte) 0xb3; hc[4] = (byte) 0xc2; dc1[4] = (byte) 0xe5;  hc1[4] = (byte) 0x79;
			dc[5] = (byte) 0xb3; hc[5] = (byte) 0xc9; dc1[5] = (byte) 0x9d;  hc1[5] = (byte) 0x98;
			dc[6] = (byte) 0xb3; hc[6] = (byte) 0xf6; dc1[6] = (byte) 0xe2;  hc1[6] = (byte) 0x7d;
			dc[7] = (byte) 0xb4; hc[7] = (byte) 0xc3; dc1[7] = (byte) 0x9f;  hc1[7] = (byte) 0xf3;
			dc[8] = (byte) 0xb4; hc[8] = (byte) 0xd2; dc1[8] = (byte) 0xe6;  hc1[8] = (byte) 0x7c;
			dc[9] = (byte) 0xb6; hc[9] = (byte) 0xc6; dc1[9] = (byte) 0xea;  hc1[9] = (byte) 0x9f;
			dc[10] = (byte) 0xb7; hc[10] = (byte) 0xdb; dc1[10] = (byte) 0xe8;  hc1[10] = (byte) 0xf2;
			dc[11] = (byte) 0xb9; hc[11] = (byte) 0xb7; dc1[11] = (byte) 0xfa;  hc1[11] = (byte) 0xd0;
			dc[12] = (byte) 0xb9; hc[12] = (byte) 0xdc; dc1[12] = (byte) 0xe1;  hc1[12] = (byte) 0xe6;
			dc[13] = (byte) 0xbc; hc[13] = (byte) 0xc9; dc1[13] = (byte) 0xe5;  hc1[13] = (byte) 0x41;
			dc[14] = (byte) 0xbf; hc[14] = (byte) 0xd9; dc1[14] = (byte) 0xe8;  hc1[14] = (byte) 0xd5;
			dc[15] = (byte) 0xc1; hc[15] = (byte) 0xa8; dc1[15] = (byte) 0xe6;  hc1[15] = (byte) 0xcb;
  			dc[16] = (byte) 0xc4; hc[16] = (byte) 0xdb; dc1[16] = (byte) 0x9a;  hc1[16] = (byte) 0xe2;
			dc[17] = (byte) 0xc5; hc[17] = (byte) 0xd7; dc1[17] = (byte) 0xe1;  hc1[17] = (byte) 0xe8;
			dc[18] = (byte) 0xc5; hc[18] = (byte) 0xee; dc1[18] = (byte) 0x9e;  hc1[18] = (byte) 0x8d;
			dc[19] = (byte) 0xc5; hc[19] = (byte) 0xf3; dc1[19] = (byte) 0x9f;  hc1[19] = (byte) 0xb7;
			dc[20] = (byte) 0xc6; hc[20] = (byte) 0xf6; dc1[20] = (byte) 0xe7;  hc1[20] = (byte) 0x8e;
			dc[21] = (byte) 0xc7; hc[21] = (byte) 0xe8; dc1[21] = (byte) 0xe5;  hc1[21] = (byte) 0xa2;
			dc[22] = (byte) 0xc9; hc[22] = (byte) 0xb0; dc1[22] = (byte) 0x9e;  hc1[22] = (byte) 0x77;
			dc[23] = (byte) 0xcb; hc[23] = (byte) 0xea; dc1[23] = (byte) 0xea;  hc1[23] = (byte) 0xa0;
			dc[24] = (byte) 0xcb; hc[24] = (byte) 0xf9; dc1[24] = (byte) 0x98;  hc1[24] = (byte) 0xd4;
			dc[25] = (byte) 0xcc; hc[25] = (byte) 0xf9; dc1[25] = (byte) 0xe5;  hc1[25] = (byte) 0x4d;
			dc[26] = (byte) 0xcd; hc[26] = (byte) 0xda; dc1[26] = (byte) 0xea;  hc1[26] = (byte) 0xa1;
			dc[27] = (byte) 0xcf; hc[27] = (byte) 0xb6; dc1[27] = (byte) 0xe2;  hc1[27] = (byte) 0xc4;
			dc[28] = (byte) 0xd0; hc[28] = (byte) 0xd6; dc1[28] = (byte) 0x96;  hc1[28] = (byte) 0x99;
			dc[29] = (byte) 0xd4; hc[29] = (byte) 0xe4; dc1[29] = (byte) 0x92;  hc1[29] = (byte) 0xd9;
			dc[30] = (byte) 0xd9; hc[30] = (byte) 0xf8; dc1[30] = (byte) 0x8a;  hc1[30] = (byte) 0x68;
			dc[31] = (byte) 0xdb; hc[31] = (byte) 0xd8; dc1[31] = (byte) 0x95;  hc1[31] = (byte) 0x4f;
			dc[32] = (byte) 0xdb; hc[32] = (byte) 0xed; dc1[32] = (byte) 0x93;  hc1[32] = (byte) 0x8e;
			dc[33] = (byte) 0xde; hc[33] = (byte) 0xb9; dc1[33] = (byte) 0x93;  hc1[33] = (byte) 0x93;
			dc[34] = (byte) 0xde; hc[34] = (byte) 0xf5; dc1[34] = (byte) 0x8a;  hc1[34] = (byte) 0xc1;
			dc[35] = (byte) 0xdf; hc[35] = (byte) 0xe6; dc1[35] = (byte) 0xea;  hc1[35] = (byte) 0xa4;
			dc[36] = (byte) 0xe0; hc[36] = (byte) 0xf6; dc1[36] = (byte) 0xea;  hc1[36] = (byte) 0xa2;
			dc[37] = (byte) 0xe2; hc[37] = (byte) 0xe8; dc1[37] = (byte) 0x8d;  hc1[37] = (byte) 0x7b;
			dc[38] = (byte) 0xe2; hc[38] = (byte) 0xea; dc1[38] = (byte) 0x93;  hc1[38] = (byte) 0x76;
			dc[39] = (byte) 0xe3; hc[39] = (byte) 0xde; dc1[39] = (byte) 0x8a;  hc1[39] = (byte) 0x96;
			dc[40] = (byte) 0xe4; hc[40] = (byte) 0xc6; dc1[40] = (byte) 0x98;  hc1[40] = (byte) 0x55;
			dc[41] = (byte) 0xe9; hc[41] = (byte) 0xa2; dc1[41] = (byte) 0x8e;  hc1[41] = (byte) 0xc7;
			dc[42] = (byte) 0xe9; hc[42] = (byte) 0xae; dc1[42] = (byte) 0x96;  hc1[42] = (byte) 0xf7;
			dc[43] = (byte) 0xe9; hc[43] = (byte) 0xda; dc1[43] = (byte) 0x8a;  hc1[43] = (byte) 0x61;
			dc[44] = (byte) 0xea; hc[44] = (byte) 0xa4; dc1[44] = (byte) 0x94;  hc1[44] = (byte) 0x88;
			dc[45] = (byte) 0xeb; hc[45] = (byte) 0xdd; dc1[45] = (byte) 0x8a;  hc1[45] = (byte) 0xd0;
			dc[46] = (byte) 0xec; hc[46] = (byte) 0xcd; dc1[46] = (byte) 0x91;  hc1[46] = (byte) 0x47;
			dc[47] = (byte) 0xed; hc[47] = (byte) 0xee; dc1[47] = (byte) 0x93;  hc1[47] = (byte) 0xf4;
			dc[48] = (byte) 0xf0; hc[48] = (byte) 0xd7; dc1[48] = (byte) 0x90;  hc1[48] = (byte) 0x78;
			dc[49] = (byte) 0xf0; hc[49] = (byte) 0xf4; dc1[49] = (byte) 0x8c;  hc1[49] = (byte) 0x7a;
			dc[50] = (byte) 0xf2; hc[50] = (byte) 0xcd; dc1[50] = (byte) 0x88;  hc1[50] = (byte) 0xb1;
			dc[51] = (byte) 0xf2; hc[51] = (byte) 0xf4; dc1[51] = (byte) 0x89;  hc1[51] = (byte) 0xa7;
			dc[52] = (byte) 0xf4; hc[52] = (byte) 0xa1; dc1[52] = (byte) 0x8b;  hc1[52] = (byte) 0xc4;
			dc[53] = (byte) 0xf4; hc[53] = (byte) 0xa2; dc1[53] = (byte) 0x96;  hc1[53] = (byte) 0x8a;
			dc[54] = (byte) 0xf4; hc[54] = (byte) 0xa3; dc1[54] = (byte) 0x97;  hc1[54] = (byte) 0x79;
			dc[55] = (byte) 0xf4; hc[55] = (byte) 0xa4; dc1[55] = (byte) 0xe0;  hc1[55] = (byte) 0xf4;
			dc[56] = (byte) 0xf4; hc[56] = (byte) 0xa6; dc1[56] = (byte) 0xe0;  hc1[56] = (byte) 0x86;
  			//変換コード
  			byte [] gomi;
  			if(flg == 0){
  				for(i = 0;i < 57;i ++){
  					if(c1 == dc[i]){
  						if(c2 == hc[i]){
  							gomi = new byte [2];
  							gomi[0] = dc1[i];
  							gomi[1] = hc1[i];
  							return gomi;
  						}
  					}
  				}
  			}
  			else{	//反対の場合
  				for(i = 0;i < 57;i ++){
  					if(c1 == dc1[i]){
  						if(c2 == hc1[i]){
  							gomi = new byte [2];
  							gomi[0] = dc[i];
  							gomi[1] = hc[i];
  							return gomi;
  						}
  					}
  				}
  			}
  			return null;
  		}

		/// <summary>
		/// Converts one Shift-JIS double-byte character (lead ic, trail ic1) to EUC-JP, through
		/// chgcode's table first and otherwise by arithmetic. Leads up to 0x9f, and from 0xa0 to
		/// 0xf9, map two Shift-JIS rows onto each pair of EUC rows, while leads of 0xfa and above
		/// get fixed codes chosen by the trail byte.
		/// </summary>
		public byte [] conv_kanji(byte ic,byte ic1)
		{
			byte c2,c3;
			int flg;
			byte [] cc = null;
			//未加工で
			c2 = (byte) 0xb0;
  			// Fallback pair for leads of 0xfa and above whose trail matches neither listed value.
  			c3 = (byte) 0xa9;
  			flg = 1;
  			
  			cc = chgcode(ic,ic1,1);
  			// A table hit skips the arithmetic.
  			if(cc == null){
				if(ic <= (byte)0x9f){
	  				// Lead 0x81 maps to EUC row 0xa2 before the trail adjustment; leads from 0xe0
	  				// continue the sequence through ic - 0xc1, which closes the gap Shift-JIS
	  				// leaves at 0xa0-0xdf for single-byte kana.
	  				c2 = (byte) ((ic - 0x81) * 2 + 0xa2);
  				}
  				else if(ic >= (byte) 0xfa){
  					flg = 3;
  				}
  				else{
	  				c2 = (byte) ((ic - 0xc1) * 2 + 0xa2);
	  			}
  				// Leads of 0xfa and above have no arithmetic mapping: trail 0x62 and trail 0x71
  				// get their own codes, and every other trail gets the default pair.
  				if(flg == 3){	//そのほかの場合
		  			if(ic1 == (byte) 0x62){
			  			c2 = (byte) 0xf4;
			  			c3 = (byte) 0xa1;
			  		}
			  		else if(ic1 == (byte) 0x71){
			  			c2 = (byte) 0xb1;
			  			c3 = (byte) 0xac;
			  		}
			  		else{
			  			c2 = (byte) 0xb0;
			  			c3 = (byte) 0xa9;
			  		}
		  		}
		  		else{
		  			// Trail bytes up to 0x9e belong to the odd row of the pair, so the row drops
		  			// by one; 0x7f is not a trail byte, hence +0x61 below it and +0x60 above.
		  			// Trails from 0x9f belong to the even row and get +2. Example 0x88 0x9f: c2 =
		  			// 7*2+0xa2 = 0xb0, and the trail is above 0x9e, so c3 = 0xa1, giving 0xb0
		  			// 0xa1.
		  			if(ic1 <= (byte) 0x9e){
		  				c2 = (byte) (c2 - 0x01);
		  				if(ic1 <= (byte) 0x7e){	//0x7e
		  					c3 = (byte) (ic1 + 0x61);
		  				}
		  				else{	//0x80 ～ 0x9e
		  					c3 = (byte) (ic1 + 0x60);
		  				}
		  			}
		  			else{
		  				c3 = (byte) (ic1 + 0x02);
		  			}
		  		}
				cc = new byte[2];
				cc[0] = c2;
				cc[1] = c3;
  			}
  			return cc;
}

		/// <summary>
		/// A half-width kana byte becomes its EUC-JP two-byte form, the 0x8e prefix followed by the
		/// same byte.
		/// </summary>
		public byte [] conv_kana(byte b1)
		{
			byte [] cc = new byte[2];
  			cc[0] = (byte) 0x8e;
  			cc[1] = (byte) b1;
  			return cc;
  		}

		/// <summary>
		/// Converts an EUC-JP double-byte character to Shift-JIS, through chgcode first and
		/// otherwise by arithmetic. Returns null for a zero byte, for a trail outside 0xa1-0xfe,
		/// and for leads 0xa9-0xaf other than 0xad; inConvJa writes nothing for a null result.
		/// </summary>
		public byte [] conv_g1(byte ic,byte ic1)
		{
			byte c4,c5;
			byte [] cd = new byte[1];
			byte [] ce = new byte[1];
			byte [] cc = null;
			if((ic == 0) || (ic1 == 0))
				return null;
			else{
				if((ic > 0xa8) && (ic < 0xb0)){
					// In the 0xa9-0xaf lead band only 0xad is converted, by the same arithmetic as
					// below.
					if(ic == (byte)0xad){
						cc = chgcode(ic,ic1,0);
						if(cc == null){
							c4 = (byte) ((ic - 0xa1) / 0x2 + 0x81);
				  			if(c4 > 0x9f) c4 += 0x40;
				  			if((ic1 >= (byte) 0xa1) && (ic1 <= (byte) 0xfe)){
					  			if(ic % 2 == 0){
					  				c5 = (byte) (ic1 - 0x02);
					  			}
					  			else{
					  				if(ic1 <= 0xdf){	//0xdf
					  					c5 = (byte) (ic1 - 0x61);
					  				}
					  				else{
					  					c5 = (byte) (ic1 - 0x60);
					  				}
					  			}
					  			cc = new byte[2];
				  				cc[0] = c4;
				  				cc[1] = c5;
							}
						}
					}
				}
				else{
					cc = chgcode(ic,ic1,0);
					if(cc == null){
						// Two EUC rows share one Shift-JIS lead, (ic-0xa1)/2 + 0x81, moved up by
						// 0x40 past 0x9f to skip the single-byte kana range. An even EUC lead is
						// the pair's second row, so its trail is ic1 - 2, and an odd lead maps to
						// 0x40-0x7e or 0x80-0x9e, skipping 0x7f. Example 0xb0 0xa1: lead 0x0f/2 +
						// 0x81 = 0x88, even, trail 0x9f, giving 0x88 0x9f, the inverse of
						// conv_kanji's example.
						c4 = (byte) ((ic - 0xa1) / 0x2 + 0x81);
			  			if(c4 > 0x9f) c4 += 0x40;
			  			if((ic1 >= (byte) 0xa1) && (ic1 <= (byte) 0xfe)){
				  			if(ic % 2 == 0){
				  				c5 = (byte) (ic1 - 0x02);
				  			}
				  			else{
				  				if(ic1 <= 0xdf){	//0xdf
				  					c5 = (byte) (ic1 - 0x61);
				  				}
				  				else{
				  					c5 = (byte) (ic1 - 0x60);
				  				}
				  			}
				  			cc = new byte[2];
			  				cc[0] = c4;
			  				cc[1] = c5;
						}
					}
				}
				//jisに走査して変更できないものは見逃す
				return cc;
			}
		}

		/// <summary>
		/// For an EUC-JP SS2 pair, the kana byte b2 alone is the Shift-JIS form.
		/// </summary>
		public byte [] conv_g2(byte b1,byte b2)
  		{
  			//カナ
  			if((b1 == 0) || (b2 == 0))
  				return null;
  			else{
  				byte [] cc = new byte[1];
  				cc[0] = (byte) b2;
  				return cc;
  			}
  		}		

		/// <summary>
		/// A three-byte EUC-JP character (0x8f prefix) comes out as two ASCII spaces.
		/// </summary>
		public byte [] conv_g3(byte b1,byte b2,byte b3)
		{
			if((b3 == 0) || (b2 == 0) || (b1 == 0))
				return null;
			else{
				byte [] cc = new byte[2];
				cc[0] = 0x20;
				cc[1] = 0x20;
				return cc;
			}
		}

		/// <summary>
		/// Encodes the string as code page 932 (Shift-JIS), converts the bytes per flg, and decodes
		/// the result with the encoding field; returns "" when nothing was produced.
		/// </summary>
		public string ConvJa(string is_Renamed,int flg)
  		{
  			byte [] inn = System.Text.Encoding.GetEncoding(932).GetBytes(is_Renamed);
  			byte [] rval = inConvJa(inn,flg);
  			string s = (rval != null) ? encoding.GetString(rval) : "";

			return s;
  		}

		/// <summary>
		/// Byte-input form; inn must already be in the source encoding that flg names.
		/// </summary>
		public string ConvJa(byte [] inn,int flg)
		{
  			byte [] rval = inConvJa(inn,flg);
  			string s = (rval != null) ? encoding.GetString(rval) : "";

			return s;
		}

		/// <summary>
		/// Returns the converted bytes, or null when none were produced.
		/// </summary>
		public byte [] ConvJab(string is_Renamed,int flg)
  		{
  			byte [] inn = System.Text.Encoding.GetEncoding(932).GetBytes(is_Renamed);
  			byte [] rval = inConvJa(inn,flg);

			return rval;
  		}

		public byte [] ConvJab(byte [] inn,int flg)
		{
  			byte [] rval = inConvJa(inn,flg);
			return rval;
		}

		/// <summary>
		/// Walks inn and writes converted bytes to ttt. With CJ_EUC_SJIS, a high-bit byte is
		/// dispatched by value: 0xff copies the next two bytes unchanged, 0x8e goes to conv_g2,
		/// 0x8f to conv_g3, and others to conv_g1. Otherwise, with CJ_SJIS_EUC, Shift-JIS leads go
		/// to conv_kanji and 0xa1-0xdf to conv_kana. CJ_EUC_SJIS is tested first when both bits are
		/// set.
		/// </summary>
		public byte [] inConvJa(byte [] inn,int flg)
		{
			// No branch writes more than two bytes per input byte consumed (a half-width kana
			// gains its 0x8e prefix), so twice the length plus slack always suffices.
			byte [] ttt = new byte[inn.Length * 2 + 100];
			byte [] cc,rval;
			int i,j,cnst,need_final;

			need_final = 0;
			j = 0;
			cnst = inn.Length;
			rval = null;
			try{
			for(i = 0;i < cnst;){
				//tag無視のflgが立っている場合
				if((flg & CJ_IG_TAG) == CJ_IG_TAG){
					// With CJ_IG_TAG, a '<' sets need_final and the bytes up to and including the
					// next '>' are skipped, so tags disappear from the output.
					if(inn[i] == '<')
						need_final = 1;
				}
				if(need_final == 0){
					if((inn[i] & 0x80) == 0x80){	//日本語の場合
						if((flg & CJ_EUC_SJIS) == CJ_EUC_SJIS){
							// 0xff works as an escape: the two bytes after it are copied without
							// conversion.
							if(inn[i] == (byte) 0xff){	//byt2,[3] を出力
								i ++;
								ttt[j++] = inn[i++];
								ttt[j++] = inn[i++];
							}
							else if(inn[i] == (byte) 0x8e){
								cc = conv_g2(inn[i],inn[i+1]);
								if(cc != null){
									for(int ii = 0;ii < cc.Length;ii ++){
										ttt[j++] = cc[ii];
									}
								}
								i += 2;
							}
							else if(inn[i] == (byte) 0x8f){
								cc = conv_g3(inn[i],inn[i+1],inn[i+2]);
								if(cc != null){
									for(int ii = 0;ii < cc.Length;ii ++){
										ttt[j++] = cc[ii];
									}
								}
								i += 3;
							}
				  			else{
								cc = conv_g1(inn[i],inn[i+1]);
								if(cc != null){
									for(int ii = 0;ii < cc.Length;ii ++){
										ttt[j++] = cc[ii];
									}
								}
								i += 2;
							}
						}
						else if((flg & CJ_SJIS_EUC) == CJ_SJIS_EUC){
							// Shift-JIS lead bytes are 0x81-0x9f and 0xe0 upward, 0xa1-0xdf are
							// single-byte half-width kana, and the remaining high bytes (0x80,
							// 0xa0) are copied.
							if(((inn[i] >= (byte) 0x81) && (inn[i] <= (byte) 0x9f)) || ((inn[i] >= (byte) 0xe0) && (inn[i] <= (byte) 0xff))){
								cc = conv_kanji(inn[i],inn[i+1]);
								if(cc != null){
									for(int ii = 0;ii < cc.Length;ii ++){
										ttt[j++] = cc[ii];
									}
								}
								i += 2;
							}
							else{
								if((inn[i] >= (byte)0xa1) && (inn[i] <= (byte) 0xdf)){
									cc = conv_kana(inn[i]);
									if(cc != null){
										for(int ii = 0;ii < cc.Length;ii ++){
											ttt[j++] = cc[ii];
										}
									}
									i ++;
								}
								else{
									ttt[j++] = inn[i];
									i ++;
								}
							}
						}
					}
					else{
						// NUL bytes are dropped from ASCII runs.
						if(inn[i] != (byte) 0){
							ttt[j++] = inn[i];
						}
						i ++;
					}
				}
				else{
					i ++;
				}
				// The '>' test runs after each step, consuming the closing bracket so conversion
				// resumes on the byte after it.
				if((flg & CJ_IG_TAG) == CJ_IG_TAG){
					if(i < cnst){
						if(inn[i] == '>'){
							need_final = 0;
							i ++;
						}
					}
				}
			}
			}catch(IndexOutOfRangeException){
			}
			// A multi-byte sequence cut off at the end reads past inn and throws, and the catch
			// keeps everything converted before it. The result is trimmed to j bytes, or null when
			// j is 0.
			if(j > 0){
				rval = new byte[j];
				for(int ii = 0;ii < j;ii ++){
					rval[ii] = ttt[ii];
				}
			}
			return rval;
		}

		/// <summary>
		/// x to the power y for y of 0 or more, by repeated multiplication: kk_pow(16,2) = 256, and
		/// y = 0 gives 1.
		/// </summary>
		public int kk_pow(int x,int y)
		{
			if(y == 0)
				return 1;
			else{
				int i;
				int res = x;
				for(i = 0;i < y-1;i ++){
					res = res * x;
				}
				return res;
			}
		}

		/// <summary>
		/// Reads base_Renamed hex digits in the form mk16s writes, the last digit least
		/// significant, then subtracts 256, so a byte value v comes back as v - 256: "A1" gives 161
		/// - 256 = -95. FromNetString depends on this offset for its kana range test. A character
		/// matching no digit counts as 0.
		/// </summary>
		public int mk16(byte [] ss,int base_Renamed)
		{
			byte ce;
			int [] cct = new int[100];
			int	res,k;
			int	i;
			byte [] hans = System.Text.Encoding.GetEncoding(932).GetBytes("0123456789ABCDEF");

			//初期化
			res = 0;
			//計算
			for(i = 0;i < base_Renamed;i ++){
				ce = ss[base_Renamed - 1 - i];
				cct[i] = 0;
				k = 0;
				for(int j = 0;j < 16 && (k == 0);j++){
				  	if((ce == hans[j]) || (ce == (hans[j] - (byte) 0x20))){
				  		cct[i] = j;
				  		k = 1;
				  	}
				}
				// cct[i] is the i-th digit from the right, weighted by 16^i.
				res += cct[i] * kk_pow(16,i);
			}
			res -= 256;
			return res;
		}

  		/// <summary>
  		/// Hex text of rc in uppercase digits with no padding: 0x82 gives "82" and 0x5c gives "5C".
  		/// At least one digit is produced, "0" for zero.
  		/// </summary>
  		public string mk16s(int rc,int base_Renamed)
  		{
			string st1,st3;
			int k;
			int kari;
			int kcnt;
			byte [] hans = System.Text.Encoding.GetEncoding(932).GetBytes("0123456789ABCDEF");
			
			st1 = "";
			k = kcnt = 0;
			
			for(;kcnt == 0;k ++){
				kari = rc % 16;
				st3 = encoding.GetString(hans,kari,1);
				st1 = st3 + st1;
				rc = rc / 16;
				if(rc == 0)
					kcnt = 1;
			}
			return st1;
		}

		/// <summary>
		/// Escapes a string into ASCII over its code page 932 bytes. Each byte above 127 becomes $
		/// plus hex digits, space becomes +, $ becomes $$, \ becomes $X, and ( and ) become $Y and
		/// $Z. Other ASCII passes through, and FromNetString reverses the mapping.
		/// </summary>
		public string ToNetString(string in_Renamed)
		{
  			byte [] is_Renamed = System.Text.Encoding.GetEncoding(932).GetBytes(in_Renamed);
  			string rval,ss1;
  			byte [] ts = new byte[10];
  			int	i,n;
  			int to_japan = 0;

  			rval = "";
  			n = is_Renamed.Length;
  			for(i = 0;i < n;i++){
  				// to_japan is 1 right after a double-byte lead. Half-width kana (161-223) are
  				// single bytes and clear it, and a high trail byte toggles it back to 0.
  				if(is_Renamed[i] > 127){
  					rval += "$";
  					rval += mk16s(is_Renamed[i],2);
  					//何バイト文字だったかを知る
  					if((is_Renamed[i] >= 161) && (is_Renamed[i]  <= 223)){
  						to_japan = 0;
  					}
  					else{
  						if(to_japan == 0){
  							to_japan = 1;
  						}
  						else{
  							to_japan = 0;
  						}
  					}
  				}
  				else if(is_Renamed[i] == 32){
  					if(to_japan == 1)
  						to_japan = 0;
  					rval += "+";
  				}
  				else if(is_Renamed[i] == '$'){
  					if(to_japan == 1)
  						to_japan = 0;
  					rval += "$$";
				}
				else if(is_Renamed[i] == '\\'){
					// A '\' seen with to_japan set is the trail byte of a double-byte character,
					// so it is written as $5C rather than $X, and FromNetString pairs it with the
					// pending lead.
					if(to_japan == 1){
						to_japan = 0;
						rval += "$";
						rval += mk16s(is_Renamed[i],2);
					}
					else{
						rval += "$X";
					}
				}
				else if(is_Renamed[i] == '('){
					if(to_japan == 1)
						to_japan = 0;
					rval += "$Y";
  				}
  				else if(is_Renamed[i] == ')'){
  					if(to_japan == 1)
  						to_japan = 0;
  					rval += "$Z";
  				}
  				else{
  					if(to_japan == 1)
  						to_japan = 0;
					ss1 = encoding.GetString(is_Renamed,i,1);
  					rval += ss1;
  				}
  			}
			return rval;
		}

		/// <summary>
		/// Reverses ToNetString. Bytes from $hh collect in ts2: a byte in the half-width kana range
		/// decodes alone, otherwise a second byte completes a double-byte character. A plain ASCII
		/// character after a pending lead becomes its trail, so $83A decodes 0x83 0x41 together.
		/// Decoding uses the encoding field, which must be code page 932 for a round trip.
		/// </summary>
		public string FromNetString(string in_Renamed)
		{
  			byte [] is_Renamed = System.Text.Encoding.GetEncoding(932).GetBytes(in_Renamed);
  			string rval,ss1;
  			byte [] ts1 = new byte[10];
  			byte [] ts2 = new byte[10];
  			int	rc;
  			int	i,n;
  			int cnt = 0;

  			rval = "";
  			n = is_Renamed.Length;
  			for(i = 0;i < n;i ++){
  				if(is_Renamed[i] == '$'){
  					if(is_Renamed[i+1] == '$'){
  						i ++;
  						rval += "$";
  					}
					else if(is_Renamed[i+1] == 'X'){
						i ++;
						rval += "\\";
					}
					else if(is_Renamed[i+1] == 'Y'){
						i ++;
						rval += "(";
					}
					else if(is_Renamed[i+1] == 'Z'){
						i ++;
						rval += ")";
					}
  					else{
  						i ++;
  						ts1[0] = is_Renamed[i];
  						i ++;
  						ts1[1] = is_Renamed[i];
  						ts1[2] = 0;
  						rc = mk16(ts1,2);
  						// In the default unchecked context, casting the negative rc to byte wraps
  						// it back to the byte value: -95 becomes 161.
  						ts2[cnt] = (byte) rc;
  						if(cnt == 1){	//日本語の場合
							// cnt 1 means ts2[0] already holds a lead byte, so this byte completes
							// the pair.
							ss1 = encoding.GetString(ts2,0,2);
							rval += ss1;
							cnt = 0;
						}
						else{
							// -95 to -33 is 0xa1-0xdf after mk16's -256 offset, the single-byte
							// kana range.
							if((-95 <= rc) && (-33 >= rc)){	//最初に出てくる文字が半角カナだった場合
								ss1 = encoding.GetString(ts2,0,1);
								rval += ss1;
								cnt = 0;
							}
							else{
								cnt ++;
							}
						}
					}
  				}
  				else if(is_Renamed[i] == '+'){
  					ts1[0] = 32;
  					ts1[1] = 0;
					ss1 = " ";
  					rval += ss1;
  				}
  				else{
  					// A pending lead in ts2[0] decodes together with this ASCII byte; with none
  					// pending, cnt is 0 and the byte decodes alone.
  					ts2[cnt] = is_Renamed[i];
  					rval += encoding.GetString(ts2,0,cnt + 1);
  					cnt = 0;
  				}
  			}
			return rval;
		}

		//指定ビットを入れ替えて返す。
		public void ChangeBit(ByteFunc bf,byte [] bb,int b1,int b2)
		{
			// Exchanges bits b1 and b2 of bb, with indexes counted across the whole array, given
			// that bmh_qus returns a bit as 1 or 0 and bmh_set/bmh_unset write one. The old b2 is
			// saved in bj, b2 is set from b1, then b1 is set from bj. An exchange undoes itself,
			// which is why DeScramble can reuse the same pairs.
			int bj = 0;
			if(bf.bmh_qus(bb,b2) == 1){
				bj = 1;
			}
			if(bf.bmh_qus(bb,b1) == 1){
				if(bf.bmh_qus(bb,b2) == 0){
					bf.bmh_set(bb,b2);
				}
			}
			else{
				if(bf.bmh_qus(bb,b2) == 1){
					bf.bmh_unset(bb,b2);
				}
			}
			if(bj == 1){
				if(bf.bmh_qus(bb,b1) == 0){
					bf.bmh_set(bb,b1);
				}
			}
			else{
				// b2 now holds the old b1, so a 1 here means b1 is set and must be cleared to take
				// bj's 0.
				if(bf.bmh_qus(bb,b2) == 1){
					bf.bmh_unset(bb,b1);
				}
			}
		}
		
		/// <summary>
		/// Returns "" unless a + b equals 999. Otherwise ten counters start at 0-9, counter j adds
		/// char * (j+2) / 3 for each character, and each counter modulo 26 picks a letter, giving a
		/// 10-letter code that depends only on ss.
		/// </summary>
		public string GetNewAppCode(string ss,int a,int b)
		{
     		const int ALPHABET_NUMBER_MIN = 'Z' - 'A'+ 1; // アルファベットの個数

			string rval = "";

			if(a+b == 999){
      			string[] appcode_id_alp = { "A", "B", "C", "D", "E", "F", "G", "H", "I",
      			 				 "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S",
      			 				"T", "U", "V", "W", "X", "Y", "Z"};
      			int	i,j;

				int [] appcode = new int[10];
				for(i = 0;i < appcode.Length;i ++){
					appcode[i] = i;
				}
				char [] ss1 = ss.ToCharArray();
				for(i = 0;i < ss1.Length;i ++){
					for(j = 0;j < appcode.Length;j ++){
						// The char widens to its code before the multiply, and the division by 3
						// truncates separately for each character.
						appcode[j] += (ss1[i] * (j + 2) / 3);
					}
				}
				for(i = 0;i < appcode.Length;i ++){
					rval += appcode_id_alp[appcode[i] % ALPHABET_NUMBER_MIN];
				}
			}
			return rval;
		}

		//アプリケーションコードの作成
		public string GetZenvatroAppCode(string ss)
		{
     		// Same scheme without the /3 and without the a + b gate. For "A" (65): counter 0 is 0
     		// + 65*2 = 130, and 130 % 26 = 0 gives 'A'; counter 1 is 1 + 195 = 196, and 196 % 26 =
     		// 14 gives 'O'.
     		const int ALPHABET_NUMBER_MIN = 'Z' - 'A'+ 1; // アルファベットの個数

      		string[] appcode_id_alp = { "A", "B", "C", "D", "E", "F", "G", "H", "I",
      			 				 "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S",
      			 				"T", "U", "V", "W", "X", "Y", "Z"};
      		int	i,j;

			int [] appcode = new int[10];
			for(i = 0;i < appcode.Length;i ++){
				appcode[i] = i;
			}
			char [] ss1 = ss.ToCharArray();
			for(i = 0;i < ss1.Length;i ++){
				for(j = 0;j < appcode.Length;j ++){
					appcode[j] += (ss1[i] * (j + 2));
				}
			}
			string rval = "";
			for(i = 0;i < appcode.Length;i ++){
				rval += appcode_id_alp[appcode[i] % ALPHABET_NUMBER_MIN];
			}
			return rval;
		}

		//スクランブル
		public string Scramble(string ss)
		{
			// Prefixes the last digit of the current second and encodes with the encoding field.
			// It then swaps one bit pair in each byte, in a pattern repeating every four bytes
			// ((1,5), (3,2), (0,4), (6,7)), and renders the bytes with ByteFunc.ToString62. The
			// time digit lets one input give up to ten outputs, and DeScramble drops it. Empty
			// input returns "".
			string ac = "";
			if(ss != ""){
				ByteFunc bf = new ByteFunc();

				System.DateTime dt = System.DateTime.Now;
				// secb is 0-9, a single ASCII digit, so DeScramble drops exactly one character.
				int secb = dt.Second % 10;
				byte [] org = encoding.GetBytes(secb.ToString() + ss);

				for(int i = 0;i < org.Length;i ++){
					switch(i % 4){
						case 0:
							// Offsetting by i*8 keeps each swap inside byte i.
							ChangeBit(bf,org,1 + i*8,5 + i*8);
							break;
						case 1:
							ChangeBit(bf,org,3 + i*8,2 + i*8);
							break;
						case 2:
							ChangeBit(bf,org,0 + i*8,4 + i*8);
							break;
						case 3:
							ChangeBit(bf,org,6 + i*8,7 + i*8);
							break;
					}
				}
				ac = ByteFunc.ToString62(org);
			}
			return ac;
		}

		//スクランブルキーのチェック
		public int CheckScrambleKey(byte [] key)
		{
			if(key.Length == 4){
			}
			return -1;
		}

		//スクランブルしたデータを復号する
		public string DeScramble(string ss,byte [] key)
		{
			// Returns null when CheckScrambleKey does not return 0; otherwise it performs the same
			// steps as the one-argument DeScramble.
			string ac = "";
			if(CheckScrambleKey(key) == 0){
				if(ss != ""){
					ByteFunc bf = new ByteFunc();
					byte [] org = ByteFunc.ToByte62(ss);
					for(int i = 0;i < org.Length;i ++){
						switch(i % 4){
							case 0:
								ChangeBit(bf,org,5 + i*8,1 + i*8);
								break;
							case 1:
								ChangeBit(bf,org,2 + i*8,3 + i*8);
								break;
							case 2:
								ChangeBit(bf,org,4 + i*8,0 + i*8);
								break;
							case 3:
								ChangeBit(bf,org,7 + i*8,6 + i*8);
								break;
						}
					}
					ac = encoding.GetString(org);
					ac = ac.Substring(1);
				}
			}
			else{
				ac = null;
			}
			return ac;
		}

		//スクランブルしたデータを復号する
		//日時で少しずらす
		public string DeScramble(string ss)
		{
			// Reverses Scramble: ToByte62 turns the text back into bytes, the same bit pairs are
			// exchanged again, the bytes are decoded with the encoding field, and the leading time
			// digit is removed. The round trip relies on ToByte62 inverting ToString62 and on the
			// same encoding field on both sides.
			string ac = "";
			if(ss != ""){
				ByteFunc bf = new ByteFunc();
				byte [] org = ByteFunc.ToByte62(ss);

				for(int i = 0;i < org.Length;i ++){
					switch(i % 4){
						case 0:
							ChangeBit(bf,org,5 + i*8,1 + i*8);
							break;
						case 1:
							ChangeBit(bf,org,2 + i*8,3 + i*8);
							break;
						case 2:
							ChangeBit(bf,org,4 + i*8,0 + i*8);
							break;
						case 3:
							ChangeBit(bf,org,7 + i*8,6 + i*8);
							break;
					}
				}
				ac = encoding.GetString(org);
				ac = ac.Substring(1);
			}
			return ac;
		}

		//HSCRAMBLE
		//日時で少しずらす
		public string HScramble(string ss)
		{
			// Inserts one digit after each character, taken from a random five-digit string ("ab"
			// with 01234 becomes "a0b1"), then scrambles the result. HDeScramble keeps the even
			// positions.
			string rval = "";
			if(ss != ""){
				char [] css = ss.ToCharArray();
				char [] cms = new char[css.Length * 2];
				const int ff = 100000;
				string  ss1 = "00000";
				int     i;
				DateTime dm = System.DateTime.Now;
				// The seed is the current millisecond, so two calls in the same millisecond insert
				// the same digits.
				Random rd = new Random(dm.Millisecond);
				// Exactly five digits; position i takes digit i % 5.
				string rs = rd.Next(ff).ToString(ss1);
				for(i = 0;i < css.Length;i ++){
					cms[i*2] = css[i];
					cms[i*2+1] = rs[i % 5];
				}
				string rs1 = new string(cms);
				StringUtil su = new StringUtil();
				rval = su.Scramble(rs1);
			}
			return rval;
		}

		/// <summary>
		/// Descrambles, then keeps characters 0, 2, 4 and so on, dropping the inserted digits.
		/// </summary>
		public string HDeScramble(string ss)
		{
			string rval = "";
			if(ss != ""){
				StringUtil su = new StringUtil();
				ss = su.DeScramble(ss);
				char [] sz = ss.ToCharArray();
				char [] tsz = new char[sz.Length/2];
				for(int i = 0;i < sz.Length;i += 2){
					tsz[i/2] = sz[i];
				}
				rval = new string(tsz);
			}
			return rval;
		}

		//アスキーかどうか
		public bool IsAscii(string str)
		{
			
			// True when every character is in 0x20-0x7f; control characters and anything above 127
			// give false, and "" gives true.
			char [] cs = str.ToCharArray();
			for(int i = 0;i < cs.Length;i ++){
				if(cs[i] < 0x20){
					return false;
				}
				if(cs[i] >= 128){
					return false;
				}
			}
			return true;
		}

		//７０００８００１を削除
		public string TrimFi(string dat)
		{
			// Removes trailing spaces, writes '_' at index 12 when the string is longer than 12,
			// then removes the remaining spaces. The '_' goes in before the spaces are removed, so
			// it marks position 12 of the spaced layout.
			dat = dat.TrimEnd(' ');
			if(dat.Length > 12){
        		char [] cs = dat.ToCharArray();
        		cs[12] = '_';
        		dat = new string(cs);
        	}
        	dat = dat.Replace(" ","");
        	return dat;
		}

		//文字列から指定項目を取り出して結合
		//clr 
		// 0 (クリアなし）
		// 1 【の除外
		// 2 （の除外
		//mline
		// 0 元の\t
		// 1 \r\n
		public string GetBijValTitle(string [] lines,string title,string clr,string mline)
		{
			 // Collects the lines belonging to any of title's '/'-separated alternatives. A line
			 // starts a capture when it contains one, or when its current "(...)" and "【...】"
			 // headers together equal one. Returns null when nothing matched; captured lines are
			 // joined with "\r\n" when mline is "1" and with tabs otherwise.
			 string [] titles = title.Split('/');
			 string ret = null;
			 string line_head = "";
			 string line_head2 = "";
			 int title_no = 0;
			 int is_kako = 0;

			 // A title starting with 【 runs until the next line starting with 【; any other title
			 // runs until the next line starting with (.
			 if(title.Substring(0,1) == "【"){	//【から始まるとき
			 	is_kako = 1;
			 }
			 for(int i = 0;i < lines.Length;i ++){
				 if(lines[i] != ""){
					 //ヘッダの取得
					 if(lines[i].IndexOf("(") == 0){
						 int b2 = lines[i].IndexOf(")");
						 line_head = lines[i].Substring(0,b2+1);
						 // A "(...)" line opens a new section, so the previous section's 【】
						 // sub-header is cleared.
						 line_head2 = "";
					 }
					 else if(lines[i].IndexOf("【") == 0){
						 int b2 = lines[i].IndexOf("】");
						 line_head2 = lines[i].Substring(0,b2+1);
					 }
					 //チェック
					 for(int j = 0;j < titles.Length;j ++){
						 // The end test runs before the title test, so a line that ends one
						 // capture and also contains a title starts a new one. With mline "0"
						 // every line ends the capture, so only lines that match themselves are
						 // taken.
						 if(title_no == 1){	//終わりの検索
							 if(mline == "0"){
								 title_no = 0;
							 }
							 if(is_kako == 0){
								if(lines[i].IndexOf("(") == 0){
									title_no = 0;
								}
							}
							else{
								if(lines[i].IndexOf("【") == 0){
									title_no = 0;
								}
							}
						}
						 // Moving j past the end stops at the first matching alternative.
						 if(lines[i].IndexOf(titles[j]) > -1){
							 title_no = 1;
							 j = titles.Length;
						 }
						 else if(line_head + line_head2 == titles[j]){
							 title_no = 1;
							 j = titles.Length;
						 }
					 }
					 if(title_no == 1){
						 // The first captured line gets no separator, and none is added while ret
						 // is still empty.
						 if(ret == null){
							 ret = "";
						 }
						 else{
							 if(ret != ""){
								 if(mline == "1"){
									 ret += "\r\n";
								 }
								 else{
									 ret += "\t";
								 }
							 }
						 }
						 // clr "1" strips through the first 】, or a leading (...) when there is no
						 // 】; otherwise clr "0" strips only a leading (...).
						 int b = -1;
						 string kaka = lines[i];
						 //ヘッダ部分を除く
						 if(clr.IndexOf("1") > -1){	//【の除外
						 	b = kaka.IndexOf("】");
						 	if(b < 0){
						 		if(kaka.IndexOf("(")==0){
						 			b = kaka.IndexOf(")");
						 		}
						 	}
						 }
						 else if(clr.IndexOf("0") > -1){
						 	if(kaka.IndexOf("(")==0){
						 		b = kaka.IndexOf(")");
						 	}
						 }
						 if(b > -1){
							 kaka = kaka.Substring(b+1);
						 }
						 //ヘッダ部分を除く
						 b = -1;
						 // clr "2" drops a trailing full-width （...）, cutting at the first （ in
						 // the line.
						 if(clr.IndexOf("2") > -1){	//（の除外
						 	if(kaka[kaka.Length-1] == '）'){
								b = kaka.IndexOf('（');
						 	}
						 }
						 if(b > -1){
						 	kaka = kaka.Substring(0,b);
						 }
						 ret += kaka;
					 }
				 }
			 }
			 return ret;
		}
		/// <summary>
		/// Simpler form: a capture ends at any line starting with ( or 【, a leading header through
		/// 】 or ) is stripped, lines are joined by tabs, and "" (not null) means no match.
		/// </summary>
		public string GetBijValTitle(string [] lines,string title)
		{
			 string [] titles = title.Split('/');
			 string ret = "";
			 int title_no = 0;

			 for(int i = 0;i < lines.Length;i ++){
				 if(lines[i] != ""){
					 //チェック
					 for(int j = 0;j < titles.Length;j ++){
						 if(title_no == 1){	//終わりの検索
							 if(lines[i].IndexOf("(") == 0){
								 title_no = 0;
							 }
							 if(lines[i].IndexOf("【") == 0){
								 title_no = 0;
							 }
						}
						 if(lines[i].IndexOf(titles[j]) > -1){
							 title_no = 1;
							 j = titles.Length;
						 }
					 }
					 if(title_no == 1){
						 int b = lines[i].IndexOf("】");
						 if(b < 0){
						 	if(lines[i].IndexOf("(")==0){
						 		b = lines[i].IndexOf(")");
						 	}
						 }
						 if(ret != ""){
							 ret += "\t";
						 }
						 if(b > -1){
							 ret += lines[i].Substring(b+1);
						 }
						 else{
							 ret += lines[i];
						 }
					 }
				 }
			 }
			 return ret;
		}
		
		public static bool IsIpcNumber(char ss)
		{
			if((ss >= '0') && (ss <= '9')){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Accepts only the section letters A-H.
		/// </summary>
		public static bool IsIpcHead(char ss)
		{
			if((ss >= 'A') && (ss <= 'H')){
				return true;
			}
			return false;
		}

		public static bool IsIpcAlpha(char ss)
		{
			if((ss >= 'A') && (ss <= 'Z')){
				return true;
			}
			return false;
		}

		/// <summary>
		/// Overlays ss on the template bss. flg 0 right-aligns and drops leading characters that
		/// don't fit; any other flg left-aligns and drops trailing ones. ("    ","12",0) gives "
		/// 12", and with flg 1 it gives "12  ".
		/// </summary>
		public static string ToIpcString(string bss,string ss,int flg)
  		{
			char [] cs1,cs;
			int i,j;
			
  			cs1 = bss.ToCharArray();
			cs = ss.ToCharArray();
			if(flg == 0){
				// j walks the template from the right while i walks ss from the right; characters
				// of ss left over once j goes negative are dropped.
				j = cs1.Length - 1;
				for(i = cs.Length-1;i > -1;i --){
					if(j > -1){
						cs1[j] = cs[i];
					}
					j --;
				}
			}
			else{
				for(i = 0;i < cs.Length;i ++){
					if(i < cs1.Length){
						cs1[i] = cs[i];
					}
				}
			}
			string s1 = new string(cs1);
			return s1;
  		}

  		/// <summary>
  		/// Lays out a compact classification code at fixed width: the first four characters as they
  		/// are, then the digits up to the first non-digit right-aligned in 4, that non-digit, and
  		/// the digits after it left-aligned in 6. "A01B1/00" gives A01B, "   1", "/", "00    ". A
  		/// trailing '*' is kept at the end, and a '*' anywhere else returns the input unchanged.
  		/// </summary>
  		public static string ConvertOrgIpcDat(string dat)
  		{
  			string ret = dat;

  			string cds1 = "";
  			string cds2 = "";
  			string cds3 = "";
  			string cds4 = "";
  			string roma = "";

  			// A trailing '*' is set aside so the layout is built from the code alone, then
  			// appended again.
  			if(dat.EndsWith("*")){
  				roma = "*";
  				dat = dat.Substring(0,dat.Length-1);
  			}
  			if(dat.IndexOf("*") > -1){
  				ret = dat + roma;
  			}
  			else{
	  			char [] cd1 = dat.ToCharArray();

		  		int flg = 0;
  				for(int i = 0;i < cd1.Length;i ++){

  					// The first four characters are copied without checks.
  					if(i < 4){
  						cds1 += cd1[i];
  						continue;
  					}
  					// flg records the last part reached: 1 for digits before the separator, 2 for
  					// the separator, 3 for digits after it. Non-digits after the separator are
  					// skipped.
  					if(cds2 == ""){
  						if(IsIpcNumber(cd1[i]) == true){
  							flg = 1;
  							cds3 += cd1[i];
  						}
  						else{
  							cds2 = "" + cd1[i];
  							flg = 2;
  						}
  					}
					else{
  						if(IsIpcNumber(cd1[i]) == true){
  							flg = 3;
  							cds4 += cd1[i];
  						}
					}
  				}
	  			// Parts are appended only as far as flg reached, so a code with no separator gets
	  			// only the padded number.
	  			ret = cds1;
  				if(flg > 0){
  					ret += ToIpcString("    ",cds3,0);
  					if(flg > 1){
  						ret += cds2;
  						if(flg > 2){
  							ret += ToIpcString("      ",cds4,1);
  						}
  					}
  				}
  				ret += roma;
  			}
  			return ret;
  		}

  		//ハングル対応
  		public static string ConvertOrgIpcDat(string han,string dat)
  		{
  			// Same layout with han in front and widths 3 and 5 instead of 4 and 6; a code with '*'
  			// before its end is returned with han prefixed.
  			string ret = dat;

  			string cds1 = "";
  			string cds2 = "";
  			string cds3 = "";
  			string cds4 = "";
  			string roma = "";

  			if(dat.EndsWith("*")){
  				roma = "*";
  				dat = dat.Substring(0,dat.Length-1);
  			}
  			if(dat.IndexOf("*") > -1){
  				ret = han + dat + roma;
  			}
  			else{
	  			char [] cd1 = dat.ToCharArray();

		  		int flg = 0;
  				for(int i = 0;i < cd1.Length;i ++){

  					if(i < 4){
  						cds1 += cd1[i];
  						continue;
  					}
  					if(cds2 == ""){
  						if(IsIpcNumber(cd1[i]) == true){
  							flg = 1;
  							cds3 += cd1[i];
  						}
  						else{
  							cds2 = "" + cd1[i];
  							flg = 2;
  						}
  					}
					else{
  						if(IsIpcNumber(cd1[i]) == true){
  							flg = 3;
  							cds4 += cd1[i];
  						}
					}
  				}

	  			ret = han + cds1;
  				if(flg > 0){
  					ret += ToIpcString("   ",cds3,0);
  					if(flg > 1){
  						ret += cds2;
  						if(flg > 2){
  							ret += ToIpcString("     ",cds4,1);
  						}
  					}
  				}
  				ret += roma;
  			}
  			return ret;
  		}

		/// <summary>
		/// Lays out a longer code: first four characters, digits right-aligned in 3, separator,
		/// digits left-aligned in 5, further digits right-aligned in 3, and a final letter. Without
		/// a trailing '*', the result is left-aligned in 17 characters. "A01B1/00.5" gives A01B, "
		/// 1", "/", "00   ", "  5", then one space of padding.
		/// </summary>
		public static string ConvertOrgFiDat(string dat)
  		{
  			string ret = dat;

  			string cds1 = "";
  			string cds2 = "";
  			string cds3 = "";
  			string cds4 = "";
  			string cds5 = "";
  			string cds6 = "";

  			string hed = "";
  			
  			int hedflg = 0;
  			string roma = "";

  			if(dat.EndsWith("*")){
  				roma = "*";
  				dat = dat.Substring(0,dat.Length-1);
  			}
  			if(dat.IndexOf("*") > -1){
  				ret = dat + roma;
  			}
  			else{
	  			char [] cd1 = dat.ToCharArray();

		  		int flg = 0;
  				for(int i = 0;i < cd1.Length;i ++){
					// A '.' is not copied; it switches to the tail part, where digits go to cds6
					// and a non-digit to hed.
					if(cd1[i] == '.'){
						hedflg = 1;
						continue;
					}
 					if(hedflg == 0){
  						if(i < 4){
  							cds1 += cd1[i];
  							continue;
  						}
  						if(cds2 == ""){
  							if(IsIpcNumber(cd1[i]) == true){
  								flg = 1;
  								cds3 += cd1[i];
  							}
  							else{
  								cds2 = "" + cd1[i];
  								flg = 2;
  							}
  						}
						else{
  							if(cds4 == ""){
  								if(IsIpcNumber(cd1[i]) == true){
  									flg = 3;
  									cds5 += cd1[i];
  								}
  								else{
  									cds4 = "" + cd1[i];
	  								flg = 4;
  								}
							}
							else{
	  							if(IsIpcNumber(cd1[i]) == true){
  									flg = 5;
  									cds6 += cd1[i];
  								}
  								else{
  									hed = "" + cd1[i];
  									flg = 6;
  								}
							}
  						}
 					}
					else{
	  						if(IsIpcNumber(cd1[i]) == true){
  								flg = 5;
  								cds6 += cd1[i];
  							}
  							else{
  								hed = "" + cd1[i];
  								flg = 6;
  							}
					}
  				}
	  				
	  			ret = cds1;
  				if(flg > 0){	//FIの２桁目判定テーブル
  					ret += ToIpcString("   ",cds3,0);
  					if(flg > 1){
  						ret += cds2;
  						if(flg > 2){
  							if(flg > 3){
  								ret += ToIpcString("     ",cds5,1);
	  							if(flg > 4){
  									ret += ToIpcString("   ",cds6,0);
  									if(flg > 5){
  										ret += hed;
  									}
  								}
  							}
  							else{
  								ret += cds5;
  							}
  						}
  					}
  				}
  				// Codes ending in '*' skip the 17-character padding.
  				if(roma == ""){
  					ret = ToIpcString("                 ",ret,1);
  				}
  				ret += roma;
  			}
  			return ret;
  		}

		//仕様テーブル
		//数字A(整置)　　[A ][H|A][1-8][A-Z][数字1−9][数　　字　　　　　　　　　　　　　　　　　　　　　　　　　　　　][||||]
		public static bool IsIpc(string ipc)
		{
			// Checks character classes by position: A-H, two digits, an uppercase letter, a digit,
			// then digits up to one non-digit separator, with only digits after it. A string
			// shorter than a full code passes when its prefix fits, and "" returns true.
			char [] cs = ipc.ToCharArray();
			string hs1 = null;
			string hs2 = null;
			string hs3 = null;
			for(int i = 0;i < cs.Length;i ++){
				if(i == 0){
					if(IsIpcHead(cs[i]) == false){
						return false;
					}
				}
				else if((i == 1) || (i == 2)){
					if(IsIpcNumber(cs[i]) == false){
						return false;
					}
				}
				else if(i == 3){
					if(IsIpcAlpha(cs[i]) == false){
						return false;
					}
				}
				else if(i == 4){
					if(IsIpcNumber(cs[i]) == false){
						return false;
					}
					hs1 = "" + cs[i];
				}
				else{
					if(hs3 == null){
						if(IsIpcNumber(cs[i]) == false){
							hs3 = "" + cs[i];
						}
						else{
							hs1 = hs1 + cs[i];
						}
					}
					else{
						if(IsIpcNumber(cs[i]) == false){
							return false;
						}
						if(hs2 == null){
							hs2 = "" + cs[i];
						}
						else{
							hs2 = hs2 + cs[i];
						}
					}
				}
			}
			return true;
		}

		//画面入力用にキーデータを変換
		public static string GuiKeyDataConvert(string key,string dat)
		{
			// For AN, PN and RN keys, prefixes "00" unless dat starts with '*'; GuiConvertKeyData
			// strips it again.
			string rval = dat;
			if(!dat.StartsWith("*")){
				if((key == "AN") || (key == "PN") || (key == "RN")){
					rval = "00" + dat;
				}
			}
			return rval;
		}

		//キーデータを画面表示用に変換
		public static string GuiConvertKeyData(PatReki pr,string key,string dat)
		{
			// For IC, when pr is given and dat starts with a digit, dat is rebuilt from characters
			// 1-4, 5-13, a date from pr.GetIpcHan and character 17, so dat needs at least 18
			// characters there. In every IC case the last 9 characters and then trailing spaces
			// are removed. For AN, PN and RN longer than 9 characters, the first two are removed.
			string rval = dat;
			if(key == "IC"){
				if(pr != null){
					string han = dat.Substring(0,1);
					if((han[0] >= '0') && (han[0] <= '9')){
						string hdate = pr.GetIpcHan(han,pr.HAN2DATE);
						dat = dat.Substring(1,4) + " " + dat.Substring(5,9) + " " + hdate + dat.Substring(17,1);
					}
				}
				rval = dat.Substring(0,dat.Length - 9);
				rval = rval.TrimEnd(' ');
			}
			else if((key == "AN") || (key == "PN") || (key == "RN")){
				if(dat.Length > 9){
					rval = dat.Substring(2);
				}
			}
			return rval;
		}

		//書誌データの変換
		public string CnvDocData(PatReki pr,string val,string cnv)
		{
			// Converts each tab-separated value by cnv ("date", "ipc" or "docnumber") and joins
			// the results with "\n"; any other cnv yields only the separators. For docnumber the
			// value is made half-width by ToHankaku flg 5 and parsed by pr.CleanUp. It is then
			// formatted by pr.CnvNumber, using the format constant ks.doctype selects.
			string rval = "";
			string [] vals = val.Split('\t');
			for(int i = 0;i < vals.Length;i ++){
				if(cnv == "date"){
					rval += pr.CnvDate(vals[i],pr.WWYNMGDPKYYYYDMDDD,pr.YYYYMMDD);
				}
				else if(cnv == "ipc"){
					rval += vals[i];
				}
				else if(cnv == "docnumber"){
					string hval = ToHankaku(vals[i],5);
					PatReki.KsInfo ks = pr.CleanUp(hval);
					// A doctype not listed adds nothing for that value; a null from CleanUp adds
					// two tabs and pr.m_docnum.
					if(ks != null){
						if(ks.doctype == 0){
							rval += ks.co + "\t" + ks.key + "\t" + pr.CnvNumber(pr.m_docnum,"","",pr.AUTONUMBER,pr.DVYYYYNNNNNN);
						}
						else if(ks.doctype == 1){
							rval += ks.co + "\t" + ks.key + "\t" + pr.CnvNumber(pr.m_docnum,"","",pr.AUTONUMBER,pr.WOYYYYNNNNNN);
						}
						else if(ks.doctype == 2){
							rval += ks.co + "\t" + ks.key + "\t" + pr.CnvNumber(pr.m_docnum,"","",pr.AUTONUMBER,pr.DVRRRRRRRRRR);
						}
						else if(ks.doctype == 101){
							rval += ks.co + "\t" + ks.key + "\t" + pr.CnvNumber(pr.m_docnum,"","",pr.AUTONUMBER,pr.USNUMBER);
						}
						else if(ks.doctype == 102){
							rval += ks.co + "\t" + ks.key + "\t" + pr.CnvNumber(pr.m_docnum,"","",pr.AUTONUMBER,pr.USPUBLIC);
						}
						else if(ks.doctype == 301){
							rval += ks.co + "\t" + ks.key + "\t" + pr.CnvNumber(pr.m_docnum,"","",pr.AUTONUMBER,pr.KRJNUMBER);
						}
						else if(ks.doctype == 99){
							rval += ks.co + "\t" + ks.key + "\t" + pr.CnvNumber(pr.m_docnum,"","",pr.YYYYSNNNNNN,pr.YYYYNNNNNN);
						}
					}
					else{
						rval = rval + "\t\t" + pr.m_docnum;
					}
				}
				if(i < vals.Length - 1){
					rval += "\n";
				}
			}
			return rval;
		}

		//書誌データから指定項目を取り出す
		//titles
		//	title:cnv:clr:mline,
		public string [] GetBijVal(PatReki pr,string [][] sdotxt,string fsdo,string titles)
		{
			// Each comma-separated spec title:cnv:clr:mline fills one result slot, "" by default.
			// sdotxt rows are [key, text]. Each matching row overwrites earlier results, except
			// that a null from the four-argument GetBijValTitle keeps the previous value.
			string [] tls = titles.Split(',');
			string [] rval = new string[tls.Length];
			for(int i = 0;i < rval.Length;i ++){
				rval[i] = "";
			}
			if(sdotxt != null){
				for(int i = 0;i < sdotxt.Length;i ++){
					if((fsdo == null) || (sdotxt[i][0] == fsdo)){
						// Line breaks become tabs so that both act as line boundaries; with fsdo
						// null every row is read.
						string txt = sdotxt[i][1].Replace("\r\n","\t");
						string [] lines = txt.Split('\t');
						for(int j = 0;j < tls.Length;j ++){
							string [] cols = tls[j].Split(':');
							if(cols[0] != ""){
								// Specs with fewer than three parts use the two-argument
								// GetBijValTitle; from three parts on, clr and the optional mline
								// go to the four-argument form.
								if(cols.Length < 3){
									rval[j] = GetBijValTitle(lines,cols[0]);
									if(rval[j] != ""){
										if(cols.Length > 1){
											rval[j] = CnvDocData(pr,rval[j],cols[1]);
										}
									}
								}
								else{
									string bv = GetBijValTitle(lines,cols[0],cols[2],(cols.Length > 3) ? cols[3] : "");
									if(bv != null){
										rval[j] = bv;
										if(rval[j] != ""){
											if(cols.Length > 1){
												if(cols[1] != ""){
													rval[j] = CnvDocData(pr,rval[j],cols[1]);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return rval;
		}

		//文字列からnoの文字を取得
		public int GetNoInteger(char [] cvs,char ss)
		{
			// Position of ss in cvs, or 0 when absent, so an unknown character reads as the digit
			// 0.
			for(int i = 0;i < cvs.Length;i ++){
				if(cvs[i] == ss){
					return i;
				}
			}
			return 0;
		}

		/// <summary>
		/// Base-62 text of val in cvs digits, most significant first: 61 gives "z", 62 gives "10",
		/// and 0 gives "0".
		/// </summary>
		public string ToNumString62(int val)
		{
			string ret = "";
			int end = 0;
			while(end == 0){
				int vl = val % 62;
				ret = cvs[vl] + ret;
				val /= 62;
				if(val == 0){
					end = 1;
				}
			}
			return ret;
		}

		/// <summary>
		/// Base 36 uses cvs[0..35], digits and uppercase letters: 35 gives "Z", and 1500 gives
		/// "15O" (1*1296 + 5*36 + 24).
		/// </summary>
		public string ToNumString36(int val)
		{
			string ret = "";
			int end = 0;
			while(end == 0){
				int vl = val % 36;
				ret = cvs[vl] + ret;
				val /= 36;
				if(val == 0){
					end = 1;
				}
			}
			return ret;
		}

		/// <summary>
		/// Horner's rule over cvs positions: "10" gives 62, and an unknown character counts as 0.
		/// </summary>
		public int ToNumInteger62(string val)
		{
			int rval = 0;
			char [] cvals = val.ToCharArray();
			for(int i = 0;i < cvals.Length;i ++){
				int ii = GetNoInteger(cvs,cvals[i]);
				rval = rval * 62 + ii;
			}

			return rval;
		}

		public int ToNumInteger36(string val)
		{
			int rval = 0;
			char [] cvals = val.ToCharArray();
			for(int i = 0;i < cvals.Length;i ++){
				int ii = GetNoInteger(cvs,cvals[i]);
				rval = rval * 36 + ii;
			}

			return rval;
		}

		//フォーマット通りの文字列にする
		public string FormatString(string ss,string fmt)
		{
			// Right-aligns ss over the template fmt, keeping fmt's leading characters:
			// ("1Z","00000000") gives "0000001Z".
			char [] cds = fmt.ToCharArray();
			char [] ys = ss.ToCharArray();
			for(int i = 0;i < ys.Length;i ++){
				// Both arrays are indexed from the right; ss longer than fmt drives the index
				// below 0 and throws.
				cds[cds.Length - 1 - i] = ys[ys.Length - 1 - i];
			}
			string rval = new string(cds);
			return rval;
		}

		//FROMから（）<>を削除
		public string TrimFrom(string from)
		{
			// Extracts the address part of a mail From value: "Name <x>" gives x, "x (Name)" gives
			// x, and "(Name) x" gives x. Results of these forms are lowercased; a value with no
			// bracket at either end is returned space-trimmed with its case kept.
			char [] fbk = " ".ToCharArray();
			from =  from.Trim(fbk);
			string rval = from;
			if(rval != ""){
				//<>項目の除外
				int kakko;
				if((from[0] == '<') || (from[from.Length-1] == '>')){
					kakko = from.IndexOf('<');
					// Without a '>' after the '<', the whole value is returned lowercased.
					if(kakko > -1){	//<から始まったとき
						int tt = from.IndexOf('>');
						if(tt > kakko){
							rval = from.Substring(kakko+1,tt-kakko-1).Trim(fbk).ToLower();
						}
						else{
							rval = from.Trim(fbk).ToLower();
						}
					}
					else{	//(>で終わったとき
						rval = from.Trim(fbk).ToLower();
					}
				}
				//(aaa)bbb　の場合は　bbb
				//aaabbb(ccc) の場合は aaabbb
				else if((from[0] == '(') || (from[from.Length-1] == ')')){
					// A '(' after position 0 keeps the text before it; a leading '(' keeps the
					// text after the last ')'.
					kakko = from.IndexOf('(');
					if(kakko > 0){
						rval = from.Substring(0,kakko);
						rval = rval.Trim(fbk).ToLower();
					}
					else{
						kakko = from.LastIndexOf(')');
						rval = from.Substring(kakko+1);
						rval = rval.Trim(fbk).ToLower();
					}
				}
			}
			return rval;
		}

		//FROMから（）<>を削除
		//主に(aaa)bbb は　aaaと返却
		public string TitleFrom(string from)
		{
			// Extracts the display name: "Name <x>" and "<x> Name" both give Name, and for the
			// parenthesized forms the text inside wins, so "x (Name)" and "(Name) x" both give
			// Name.
			char [] fbk = " ".ToCharArray();
			string rval = from.Trim(fbk);
			if(rval != ""){
				//<>項目の除外
				int kakko;
				if((rval[0] == '<') || (rval[rval.Length-1] == '>')){
					kakko = rval.IndexOf('<');
					// A '<' after position 0 keeps the text before it; otherwise the text after
					// the first '>' is the name.
					if(kakko > 0){	//from[0] != '<'の場合
						rval = rval.Substring(0,kakko);
						rval = rval.Trim(fbk);
					}
					else{
						kakko = rval.IndexOf('>');
						rval = rval.Substring(kakko+1);
						rval = rval.Trim(fbk);
					}
					// An empty name falls back to the untrimmed input.
					if(rval == ""){
						rval = from;
					}
				}
				//(aaa)bbb　の場合は　aaa
				//aaabbb(ccc) の場合は ccc
				else if((rval[0] == '(') || (rval[rval.Length-1] == ')')){
					kakko = rval.IndexOf('(');
					if(kakko > -1){	//from[0] != '('の場合
						int rt = rval.LastIndexOf(')');
						if(kakko < rt){
							rval = rval.Substring(kakko+1,rt-kakko-1);
							rval = rval.Trim(fbk);
						}
						else{
							rval = rval.Trim(fbk);
						}
					}
					else{	//rval == ")"
						rval = rval.Trim(fbk);
					}
				}
			}
			return rval;
		}

		//Ｒｅ：とＦｗｄ：を削除し返却
		public string ExpReString(string msg)
		{
			// Strips leading prefixes case-insensitively, each kind repeatedly but in the fixed
			// order "re: ", "fwd: ", "fw: ". "Re: Fwd: Re: x" loses Re: and Fwd: but keeps the
			// second Re:, because its loop has already ended. Each prefix needs the space after
			// the colon.
			string rval = msg;
			int f = -1;
			f = rval.IndexOf("re: ",StringComparison.OrdinalIgnoreCase);
			// IndexOf == 0 requires the prefix at the very start.
			while(f == 0){
				rval = rval.Substring(4);
				f = rval.IndexOf("re: ",StringComparison.OrdinalIgnoreCase);
			}
        	f = rval.IndexOf("fwd: ",StringComparison.OrdinalIgnoreCase);
        	while(f == 0){
        		rval = rval.Substring(5);
				f = rval.IndexOf("fwd: ",StringComparison.OrdinalIgnoreCase);
        	}
        	f = rval.IndexOf("fw: ",StringComparison.OrdinalIgnoreCase);
        	while(f == 0){
        		rval = rval.Substring(4);
				f = rval.IndexOf("fw: ",StringComparison.OrdinalIgnoreCase);
        	}
			return rval;
		}

		//半角かどうかをチェックする
		public static bool IsHankaku(string msg)
		{
			// True when no character is above 127; "" is true.
			char [] cs = msg.ToCharArray();
			for(int i = 0;i < cs.Length;i ++){
				if(cs[i] > 127){
					return false;
				}
			}
			return true;
		}

		//データパスを作成する
		public string MakeMailPath(string dn,int no)
		{
			// Builds dn\NNNNNNNN\XXXXXXXX.dat, where the folder is no / 1000 as eight decimal
			// digits and the file name is no in base 36 padded to eight. no 1500 gives folder
			// 00000001 and file 0000015O.dat. The folder is created when missing.
			string rval = "";
			string nm = ToNumString36(no);
			// Integer division puts 0-999 in folder 0, 1000-1999 in folder 1, and so on.
			int dram = no / 1000;

			nm = FormatString(nm,"00000000");
			rval = dn + @"\" + dram.ToString("00000000");
			if(!Directory.Exists(rval)){
				Directory.CreateDirectory(rval);
			}
			rval = rval + @"\" + nm + ".dat";
			return rval;
		}

		//文字が複数利用できるかどうか
		public int CanInputString(string moji,string ss)
		{
			// -1 for empty moji, -2 when a character is not in ss (ASCII letters and digits by
			// default), 0 otherwise.
			if(moji == ""){
				return -1;
			}
			if(ss == null){
				ss = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			}
			char [] cs = moji.ToCharArray();
			for(int i = 0;i < cs.Length;i ++){
				if(ss.IndexOf(cs[i]) == -1){
					return -2;	//全角が含まれている
				}
			}
			return 0;
		}

		//指定禁止文字
		public int CheckInputString(string moji,string yoyaku,string ss)
		{
			// -1 for empty moji, -3 when moji equals one of the comma-separated reserved words, -2
			// when it contains a character of ss (by default the characters Windows forbids in
			// file names, plus comma), 0 otherwise. The reserved-word test comes first.
			if(moji == ""){
				return -1;
			}
			if(yoyaku != null){
				string [] cs = yoyaku.Split(',');
				for(int i = 0;i < cs.Length;i ++){
					// Reserved words must match moji exactly, case included.
					if(cs[i] == moji){
						return -3;
					}
				}
			}
			if(ss == null){
				ss = "\\/:*?\"<>|,";
			}
			char [] cs1 = ss.ToCharArray();
			if(moji.IndexOfAny(cs1) > -1){
				return -2;
			}
			return 0;
		}

		//ｘｘｘ情報４５４１３５７１４５１２のxxxｘｘｘを返却する
		public string GetDataByOutput(string nai,string title)
		{
			// Returns the text after title on the first line containing it, or "" when no line
			// does.
			StringReader st = new StringReader(nai);
			
			string	line = "";
			line = st.ReadLine();
			while(line != null)
			{
				int ptr = line.IndexOf(title);
				if(ptr > -1){
					string rval = line.Substring(ptr+title.Length);
					return rval;
				}
				line = st.ReadLine();
			}
			return "";
		}

		//ｘｘｘ情報　　　＝　　　４５４１３５７１４５１２のイコールのxxxｘｘｘ　　　　　＝　　　　　　　４５４１３５７１４５１２
		//を返却する
		public string ExBrankEq(string line)
		{
			// Removes spaces around each '=': the first part loses trailing spaces, middle parts
			// both sides, and the last part leading spaces. "a = 1 b = 2" becomes "a=1 b=2".
			string [] old = line.Split('=');
			char [] sp = " ".ToCharArray();
			string newst = "";
			for(int i = 0;i < old.Length;i ++){
				if(i > 0){
					newst += "=";
					if(i < old.Length - 1){
						newst += old[i].Trim(sp);
					}
					else{
						newst += old[i].TrimStart(sp);
					}
				}
				else{
					newst += old[i].TrimEnd(sp);
				}
			}
			return newst;
		}

		//ｘｘｘ＝＝＝＝という一行より以下の＝＝＝＝をex＿に返再する
		//rval = "xxx="ex_value"222"とする
		public string ExTagValueFunc(string item,string param,string exvalue)
		{
			// item must contain exactly one '='. When its name equals param ignoring case, the
			// value becomes exvalue, quoted if the old value began with a quote; otherwise item is
			// returned unchanged.
			string [] cs = item.Split('=');
			string nc = item;
			if(cs.Length == 2){
				if(param.ToLower() == cs[0].ToLower()){
					// exvalue is inserted as given, without escaping.
					if(cs[1].IndexOf('"') == 0){
						cs[1] = "\"" + exvalue + "\"";
					}
					else{
						cs[1] = exvalue;
					}
					nc = cs[0] + "=" + cs[1];
				}
			}
			return nc;
		}

//タグを分解、入れ替えを行うためここで処理をしています。
		public string ExTagValue(string line,string param,string exvalue)
		{
			// Splits line into tokens at spaces outside double quotes, passes each token through
			// ExTagValueFunc, and rejoins them with single spaces, so runs of spaces collapse.
			// Quote characters stay in the tokens.
			char [] cs = line.ToCharArray();
			string rval = "";
			int mflg = 0;
			string g1 = "";
			ArrayList al = new ArrayList();
			for(int i = 0;i < cs.Length;i ++){
				// mflg toggles on each double quote, so a space inside a quoted value doesn't
				// split the token.
				if(cs[i] == '\"'){
					if(mflg == 0){
						mflg = 1;
					}
					else{
						mflg = 0;
					}
				}
				if((cs[i] == ' ') && (mflg == 0)){
					//alへ格納
					if(g1 != ""){
						al.Add(g1);
						g1 = "";
					}
				}
				else{
					g1 += cs[i];
				}
			}
			if(g1 != ""){
				al.Add(g1);
			}
			for(int i = 0;i < al.Count;i ++){
				if(i > 0)
					rval += " ";
				g1 = (string)al[i];
				g1 = ExTagValueFunc(g1,param,exvalue);
				rval += g1;
			}
			return rval;
		}
		//ＨＴＭＬの指定タグの値を入れ替える
		public string ExChangeTagValue(string html,string tag,string param,string exvalue)
		{
			// Changes param only in the first <tag ...> of html. The text between '<' and the next
			// '>' loses its line breaks and the spaces around '=', gets the new value, and is
			// spliced back. For <img src="p" width=10> with tag img, param width and exvalue 20,
			// the result is <img src="p" width=20>.
			string rval = html;
			int pos = html.IndexOf("<" + tag+ " ");
			if(pos > -1){
				//<xxx のあとから処理開始
				int pos1 = html.IndexOf(">",pos+1);
				if(pos1 > -1){
					//<xxx からタグまでを取り出す
					string line = html.Substring(pos+1,pos1-pos-1);
					//改行の削除
					line = ExBrankEq(line.Replace("\r","").Replace("\n",""));
					//指定タグに新しいタグに入れ替え
					line = ExTagValue(line,param,exvalue);
					// The '<' and everything from the '>' on come from the original html; only the
					// inside is rebuilt.
					rval = html.Substring(0,pos+1) + line + html.Substring(pos1);
				}
			}
			return rval;
		}

		//タグを日時に置き換える
		public string ConveMyudata(string dat,string [] tag)
		{
			// For each tag found in dat, every occurrence is replaced: #today# with the current
			// time as yyyyMMddHHmmss, and any other tag with "".
			for(int i = 0;i < tag.Length;i ++){
				if(dat.IndexOf(tag[i]) > -1){
					string val = "";
					if(tag[i] == "#today#"){
						val = System.DateTime.Now.Year.ToString("0000") + 
								System.DateTime.Now.Month.ToString("00") + 
								System.DateTime.Now.Day.ToString("00") + 
								System.DateTime.Now.Hour.ToString("00") + 
								System.DateTime.Now.Minute.ToString("00") + 
								System.DateTime.Now.Second.ToString("00");
					}
					dat = dat.Replace(tag[i],val);
				}
			}
			return dat;
		}

		/// <summary>
		/// Schema rows for a named store and table, each tab-separated: field name, column id,
		/// type, label, and a setting such as Single or Mult. Column ids run a, b, ..., z, aa, ab,
		/// which is ToStringKBan of the row index plus one. An unknown co or table gives null.
		/// </summary>
		public string[] CreateTable(string co,string table)
		{
			string [] rval = null;
			if(co == "Organize"){
				if(table == "user"){
					rval = new string[13];
					rval[0] = "code\ta\tString\tユーザコード\tSingle";
					rval[1] = "name\tb\tString\tユーザ名\tSingle";
					rval[2] = "ename\tc\tString\tユーザ名（英字）\tSingle";
					rval[3] = "gid\td\tString\tグループID\tSingle";
					rval[4] = "email\te\tString\tメールアドレス\tSingle";
					rval[5] = "email1\tf\tString\tメールアドレス１\tSingle";
					rval[6] = "email2\tg\tString\tメールアドレス２\tSingle";
					rval[7] = "lvl\th\tString\tユーザレベル\tSingle";
					rval[8] = "stat\ti\tString\tステータス\tSingle";
					rval[9] = "passwd\tj\tString\tパスワード\tSingle";
					rval[10] = "boss\tk\tString\tboss\tMult";
					rval[11] = "Singai\tl\tString\tSingai\tMult";
					rval[12] = "App\tm\tString\tアプリケーション\tSingle";
				}
			}
			else if(co == "Trans"){
				if(table == "system"){
					rval = new string[12];
					rval[0] = "host\ta\tString\tメールホスト\tSingle";
					rval[1] = "login\tb\tString\tlogin\tSingle";
					rval[2] = "passwd\tc\tString\tpasswd\tSingle";
					rval[3] = "slogin\td\tString\tsmtplogin\tSingle";
					rval[4] = "spasswd\te\tString\tsmtppasswd\tSingle";
					rval[5] = "sender\tf\tString\tsender\tSingle";
					rval[6] = "check\tg\tString\tcheck\tSingle";
					rval[7] = "onlysubject\th\tString\tonlysubject\tSingle";
					rval[8] = "version\ti\tString\tversion\tSingle";
					rval[9] = "vmode\tj\tString\tvmode\tSingle";
					rval[10] = "limit\tk\tString\tlimit\tSingle";
					rval[11] = "rcheck\tl\tString\trcheck\tSingle";
				}
				else if(table == "mailhost"){
					rval = new string[9];
					rval[0] = "name\ta\tString\tname\tSingle";
					rval[1] = "pop\tb\tString\tPOP\tSingle";
					rval[2] = "pport\tc\tString\tPOP Port\tSingle";
					rval[3] = "smtp\td\tString\tSMTP\tSingle";
					rval[4] = "sport\te\tString\tSMTP Port\tSingle";
					rval[5] = "stype\tf\tString\tSMTP type\tSingle";
					rval[6] = "snumber\tg\tString\tSMTP number\tSingle";
					rval[7] = "owner\th\tString\towner\tSingle";
					rval[8] = "open\ti\tString\topen\tSingle";
				}
				else if(table == "taddrinfo"){
					rval = new string[3];
					rval[0] = "code\ta\tString\tユーザコード\tSingle";
					rval[1] = "taddr\tb\tString\t転送アドレス\tSingle";
					rval[2] = "type\tc\tString\t一致条件\tSingle";
				}
				else if(table == "usertrans"){
					rval = new string[11];
					rval[0] = "code\ta\tString\tcode\tSingle";
					rval[1] = "host\tb\tString\tメールホスト\tSingle";
					rval[2] = "login\tc\tString\tlogin\tSingle";
					rval[3] = "passwd\td\tString\tpasswd\tSingle";
					rval[4] = "slogin\te\tString\tsmtplogin\tSingle";
					rval[5] = "spasswd\tf\tString\tsmtppasswd\tSingle";
					rval[6] = "tempfile\tg\tString\ttempfile\tSingle";
					rval[7] = "maxchar\th\tString\tmaxchar\tSingle";
					rval[8] = "stat\ti\tString\tstat\tSingle";
					rval[9] = "cpasswd\tj\tString\tcpasswd\tSingle";
					rval[10] = "onlysubject\tk\tString\tonlysubject\tSingle";
				}
			}
			else if(co == "MailBox"){
				if(table == "address"){
					rval = new string[7];
					rval[0] = "pid\ta\tString\t上位グループＩＤ\tSingle";
					rval[1] = "name\tb\tString\t名前\tSingle";
					rval[2] = "type\tc\tString\t種別\tSingle";
					rval[3] = "address\td\tString\tメールアドレス\tSingle";
					rval[4] = "ks\te\tString\t敬称\tSingle";
					rval[5] = "hname\tf\tString\tホスト名\tSingle";
					rval[6] = "sort\tg\tString\tソート\tSingle";
				}
				else if(table == "SendMail"){
					rval = new string[14];
					rval[0] = "mid\ta\tString\tMessageID\tSingle";
					rval[1] = "to\tb\tString\t送信先\tSingle";
					rval[2] = "from\tc\tString\t送信元\tSingle";
					rval[3] = "subject\td\tString\tタイトル\tSingle";
					rval[4] = "sdate\te\tString\t送信日\tSingle";
					rval[5] = "hname\tf\tString\tホスト名\tSingle";
					rval[6] = "tmp\tg\tString\t添付ファイル\tSingle";
					rval[7] = "rdate\th\tString\t受信日\tSingle";
					rval[8] = "cc\ti\tString\tCc\tSingle";
					rval[9] = "sendtype\tj\tString\t送信タイプ\tSingle";
					rval[10] = "flg\tk\tString\tフラグ\tSingle";
					rval[11] = "type\tl\tString\t送受信\tSingle";
					rval[12] = "reply\tm\tString\tIn-Reply-To\tSingle";
					rval[13] = "read\tn\tString\tReadDate\tSingle";
				}
				else if(table == "RecMail"){
					rval = new string[16];
					rval[0] = "mid\ta\tString\tMessageID\tSingle";
					rval[1] = "to\tb\tString\t送信先\tSingle";
					rval[2] = "from\tc\tString\t送信元\tSingle";
					rval[3] = "subject\td\tString\tタイトル\tSingle";
					rval[4] = "sdate\te\tString\t送信日\tSingle";
					rval[5] = "hname\tf\tString\tホスト名\tSingle";
					rval[6] = "tmp\tg\tString\t添付ファイル\tSingle";
					rval[7] = "rdate\th\tString\t受信日\tSingle";
					rval[8] = "cc\ti\tString\tCc\tSingle";
					rval[9] = "open\tj\tString\t開封\tSingle";
					rval[10] = "flg\tk\tString\tフラグ\tSingle";
					rval[11] = "type\tl\tString\t送受信\tSingle";
					rval[12] = "reply\tm\tString\tIn-Reply-To\tSingle";
					rval[13] = "uid\tn\tString\tUserMailID\tSingle";
					rval[14] = "return\to\tString\t最新返信日\tSingle";
					rval[15] = "transfer\tp\tString\t最新転送日\tSingle";
				}
			}
			else if(co == "PatentDB"){
				if(table == "system"){
					rval = new string[12];
					rval[0] = "host\ta\tString\tメールホスト\tSingle";
					rval[1] = "login\tb\tString\tlogin\tSingle";
					rval[2] = "passwd\tc\tString\tpasswd\tSingle";
					rval[3] = "slogin\td\tString\tsmtplogin\tSingle";
					rval[4] = "spasswd\te\tString\tsmtppasswd\tSingle";
					rval[5] = "sender\tf\tString\tsender\tSingle";
					rval[6] = "check\tg\tString\tcheck\tSingle";
					rval[7] = "onlysubject\th\tString\tonlysubject\tSingle";
					rval[8] = "version\ti\tString\tversion\tSingle";
					rval[9] = "vmode\tj\tString\tvmode\tSingle";
					rval[10] = "limit\tk\tString\tlimit\tSingle";
					rval[11] = "rcheck\tl\tString\trcheck\tSingle";
				}
				else if(table == "userpat"){
					rval = new string[11];
					rval[0] = "code\ta\tString\tcode\tSingle";
					rval[1] = "host\tb\tString\tメールホスト\tSingle";
					rval[2] = "login\tc\tString\tlogin\tSingle";
					rval[3] = "passwd\td\tString\tpasswd\tSingle";
					rval[4] = "slogin\te\tString\tsmtplogin\tSingle";
					rval[5] = "spasswd\tf\tString\tsmtppasswd\tSingle";
					rval[6] = "tempfile\tg\tString\ttempfile\tSingle";
					rval[7] = "maxchar\th\tString\tmaxchar\tSingle";
					rval[8] = "stat\ti\tString\tstat\tSingle";
					rval[9] = "cpasswd\tj\tString\tcpasswd\tSingle";
					rval[10] = "onlysubject\tk\tString\tonlysubject\tSingle";
				}
			}
			else if(co == "PatDB"){
				if(table == "cdinfo"){
					rval = new string[8];
					rval[0] = "name\ta\tString\t名称\tSingle";
					rval[1] = "type\tb\tString\t種別\tSingle";
					rval[2] = "ver\tc\tString\tVer\tSingle";
					rval[3] = "hdate\td\tString\t発行日\tSingle";
					rval[4] = "ban\te\tString\t通番\tSingle";
					rval[5] = "nban\tf\tString\t年通番\tSingle";
					rval[6] = "tdir\tg\tString\t登録場所\tSingle";
					rval[7] = "cdver\th\tString\tCdVersin\tSingle";
				}
				else if(table == "keys"){
					rval = new string[43];
					rval[0] = "mid\ta\tString\tdocno\tSingle";
					rval[1] = "AN\tb\tString\t出願番号\tSingle";
					rval[2] = "ANI\tc\tString\t国際出願番号\tSingle";
					rval[3] = "TN\td\tString\t審判番号\tSingle";
					rval[4] = "ON\te\tString\t異議番号\tSingle";
					rval[5] = "PN\tf\tString\t公開番号\tSingle";
					rval[6] = "PNI\tg\tString\t国際公開番号\tSingle";
					rval[7] = "PNE\th\tString\t公告番号\tSingle";
					rval[8] = "EDN\ti\tString\t請求公告番号\tSingle";
					rval[9] = "RN\tj\tString\t特許（実新）番号\tSingle";
					rval[10] = "AD\tk\tString\t出願日\tSingle";
					rval[11] = "OD\tl\tString\t異議申立日\tSingle";
					rval[12] = "PD\tm\tString\t公開日\tSingle";
					rval[13] = "PDP\tn\tString\t特許公報発行日\tSingle";
					rval[14] = "PDU\to\tString\t登録公報発行日\tSingle";
					rval[15] = "PAD\tp\tString\t国際出願日\tSingle";
					rval[16] = "PDI\tq\tString\t国際公開日\tSingle";
					rval[17] = "PDE\tr\tString\t公告日\tSingle";
					rval[18] = "EDD\ts\tString\t請求公告日\tSingle";
					rval[19] = "RD\tt\tString\t登録日\tSingle";
					rval[20] = "DD\tu\tString\t異議決定日\tSingle";
					rval[21] = "ODD\tv\tString\t異議決定確定日\tSingle";
					rval[22] = "PR\tw\tString\t優先権主張国・番号\tSingle";
					rval[23] = "PRD\tx\tString\t優先権主張日\tSingle";
					rval[24] = "DS\ty\tString\t指定国\tSingle";
					rval[25] = "IC\tz\tString\tＩＰＣ・展開記号\tMult";
					rval[26] = "FI\taa\tString\tＦＩ\tMult";
					rval[27] = "ICF\tab\tString\tファセット\tSingle";
					rval[28] = "OC\tac\tString\t異議決定分類\tSingle";
					rval[29] = "IN\tad\tString\t発明者又は考案者\tSingle";
					rval[30] = "PA\tae\tString\t出願人\tMult";
					rval[31] = "PAC\taf\tString\t出願人の識別番号\tMult";
					rval[32] = "AS\tag\tString\t特許権者\tMult";
					rval[33] = "ASC\tah\tString\t特許権者識別番号\tMult";
					rval[34] = "TA\tai\tString\t請求人\tSingle";
					rval[35] = "AT\taj\tString\t代理人\tSingle";
					rval[36] = "OP\tak\tString\t異議申立人\tSingle";
					rval[37] = "CTA\tal\tString\t訂正請求人\tSingle";
					rval[38] = "TI\tam\tString\t発明の名称の語句\tSingle";
					rval[39] = "AB\tan\tString\t要約の語句\tMult";
					rval[40] = "MN\tao\tString\t管理番号\tSingle";
					rval[41] = "OPD\tap\tString\t異議決定公報発行日\tSingle";
					rval[42] = "ATC\taq\tString\t代理人識別番号\tSingle";
				}
				else if(table == "LinkDoc"){
					rval = new string[5];
					rval[0] = "dockey\ta\tString\t自公報\tSingle";
					rval[1] = "pdockey\tb\tString\t先公報\tSingle";
					rval[2] = "type\tc\tString\ttype\tSingle";
					rval[3] = "co\td\tString\tco\tSingle";
					rval[4] = "doc\te\tString\tdoc\tSingle";
				}
				else if(table == "main"){
					rval = new string[14];
					rval[0] = "bk\ta\tString\t部門区分\tSingle";
					rval[1] = "wpn\tb\tString\t公報番号\tSingle";
					rval[2] = "an\tc\tString\t出願番号\tSingle";
					rval[3] = "title\td\tString\t発明の名称\tSingle";
					rval[4] = "file\te\tString\tファイル\tSingle";
					rval[5] = "ks\tf\tString\t公報種別\tSingle";
					rval[6] = "sis\tg\tnode\t審査請求\tSingle";
					rval[7] = "ipcs\th\tnode\tＩＰＣ\tSingle";
					rval[8] = "pas\ti\tnode\t出願人\tSingle";
					rval[9] = "cdno\tj\tString\tCdNo\tSingle";
					rval[10] = "zindex\tk\tString\t全文検索\tzindex|18|p";
					rval[11] = "zac\tl\tString\t要約請求項検索\tzindex-ABJ,CLJ|0|p";
					rval[12] = "dockey\tm\tString\tdockey\tdockey";
					rval[13] = "fimg\tn\tString\tfimg\tSingle";
				}
			}
			return rval;
		}

		/// <summary>
		/// Default row values for two tables. len sets the array size and must be at least 16 for
		/// Organize/user and 15 for Trans/system, or the assignments throw. Slots not assigned stay
		/// null, and an unknown co or table gives null.
		/// </summary>
		public string[] MakeInitData(string co,string table,int len)
		{
			string [] rval = null;
			if(co == "Organize"){
				if(table == "user"){
					rval = new string[len];
					rval[0] = "";		//cde
					rval[1] = "";		//name
					rval[2] = "";		//ename
					rval[3] = "TransAdm";		//gid
					rval[4] = "メール転送管理者";		//email
					rval[5] = "TransAdm";		//email1
					rval[6] = "0";		//email2
					rval[7] = "";		//lvl
					rval[8] = "";		//stat
					rval[9] = "";		//passwd
					rval[10] = "10";		//boss
					rval[11] = "0";		//singai
					rval[12] = "000";		//app
					rval[13] = "";
					rval[14] = "";
					rval[15] = "TransAdm";
				}
			}
			else if(co == "Trans"){
				if(table == "system"){
					rval = new string[len];
					rval[0] = "";	//host
					rval[1] = "";	//login
					rval[2] = "";	//passwd
					rval[3] = "";	//slogin
					rval[4] = "";	//spasswd
					rval[5] = "";	//sender
					rval[6] = "";	//check
					rval[7] = "";	//onlysubject
					rval[8] = "";	//version
					rval[9] = "5";	//vmode
					rval[10] = "";	//limit
					rval[11] = "";
					rval[12] = "";
					rval[13] = "";
					rval[14] = "20";
				}
			}
			return rval;
		}
		
		//２重スペースの削除
		public string RemoveDoubleBlank(string dat)
		{
			// Repeats each replacement until it finds nothing: doubled spaces collapse, then
			// spaces before and after '(' and ')' are removed. "a  ( b ) c" becomes "a(b)c".
			int flg = 0;
			while(flg == 0){
				// Replace works on non-overlapping pairs, so three spaces become two and the loop
				// runs again.
				if(dat.IndexOf("  ") > -1){
					dat = dat.Replace("  "," ");
				}
				else{
					flg = 1;
				}
			}
			flg = 0;
			while(flg == 0){
				if(dat.IndexOf(" (") > -1){
					dat = dat.Replace(" (","(");
				}
				else{
					flg = 1;
				}
			}
			flg = 0;
			while(flg == 0){
				if(dat.IndexOf(" )") > -1){
					dat = dat.Replace(" )",")");
				}
				else{
					flg = 1;
				}
			}
			flg = 0;
			while(flg == 0){
				if(dat.IndexOf("( ") > -1){
					dat = dat.Replace("( ","(");
				}
				else{
					flg = 1;
				}
			}
			flg = 0;
			while(flg == 0){
				if(dat.IndexOf(") ") > -1){
					dat = dat.Replace(") ",")");
				}
				else{
					flg = 1;
				}
			}
			return dat;
		}

		/// <summary>
		/// kpori 1 wraps item in '*', 2 adds a trailing '*', and 3 a leading one, each only when
		/// missing; other values leave item unchanged.
		/// </summary>
		public string AddWCard(string item,int kpori)
		{
			if(kpori == 1){
				if(!item.StartsWith("*")){
					item = "*" + item;
				}
				if(!item.EndsWith("*")){
					item = item + "*";
				}
			}
			else if(kpori == 2){
				if(!item.EndsWith("*")){
					item = item + "*";
				}
			}
			else if(kpori == 3){
				if(!item.StartsWith("*")){
					item = "*" + item;
				}
			}
			return item;
		}

		/// <summary>
		/// Turns MakeKenLine's markers back into operators: '\n' becomes " &amp; ", '\r' becomes "
		/// + ", and '\t' becomes a space; other characters pass through.
		/// </summary>
		public string ToReplace(char cc)
		{
			string rval = "" + cc;
			if(cc == '\n'){
				rval = " & ";
			}
			else if(cc == '\r'){
				rval = " + ";
			}
			else if(cc == '\t'){
				rval = " ";
			}
			return rval;
		}

		/// <summary>
		/// Normalizes a search expression. Full-width operators become ASCII, ")*(" becomes AND,
		/// &amp; and + (spaced or not) become '\n' and '\r' markers, and remaining spaces become
		/// tabs. Each term between markers and parentheses goes through pr.InputConvertKeyData and
		/// AddWCard, and ToReplace rebuilds the operators. Returns null for ")(" or unbalanced
		/// parentheses.
		/// </summary>
		public string MakeKenLine(PatReki pr,string dat,int ktype,int kpori)
		{
			dat = RemoveDoubleBlank(dat);
			dat = dat.Replace("　"," ");
			dat = dat.Replace("＋","+");
			dat = dat.Replace("＆","&");
			dat = dat.Replace("＊","*");
			dat = dat.Replace("（","(");
			dat = dat.Replace("）",")");
			// Groups joined by * are treated as AND.
			dat = dat.Replace(")*(",")&(");
			// Spaced forms are replaced before bare ones, so " & " leaves no spaces behind to
			// become tabs.
			dat = dat.Replace(" & ","\n");
			dat = dat.Replace(" + ","\r");
			dat = dat.Replace("&","\n");
			dat = dat.Replace("+","\r");
			dat = dat.Replace(" ","\t");
			// Two groups with no operator between them are rejected.
			if(dat.IndexOf(")(") > -1){
				return null;
			}
			char [] cd = dat.ToCharArray();
			string rval = "";			//入力文字
			string gl = "";
			int  kako = 0;
			for(int i = 0;i < cd.Length;i ++){
				if((cd[i] == '\n') || (cd[i] == '\r') || (cd[i] == '\t') || (cd[i] == '(') || (cd[i] == ')') || (cd[i] == '+')){
					if(cd[i] == '('){
						kako ++;
					}
					else if(cd[i] == ')'){
						kako --;
					}
					// A pending term is flushed at each separator or bracket, converted for ktype,
					// and wildcarded.
					if(gl != ""){
						gl = pr.InputConvertKeyData(ktype,gl);
						rval += AddWCard(gl,kpori);
						gl = "";
					}
					rval += ToReplace(cd[i]);
				}
				else{
					gl += cd[i];
				}
			}
			if(gl != ""){
				gl = pr.InputConvertKeyData(ktype,gl);
				rval += AddWCard(gl,kpori);
			}
			// kako counts open parentheses, and only a final count of 0 passes, so "(a" and "a)"
			// both return null.
			if(kako !=0){
				return null;
			}
			return rval;
		}

		/// <summary>
		/// Compares byte arrays lexicographically by unsigned byte value, and when one is a prefix
		/// of the other the shorter is less. Returns -1, 0 or 1, and -1 when either argument is
		/// null.
		/// </summary>
		public static int pnetStrcmp(byte []bs,byte [] bs1)
		{
			if(bs == null) return -1;
			if(bs1 == null) return -1;
			int oside,side;

			oside = bs.Length;
			side = bs1.Length;
			int mj = oside;
			if(side > oside) mj = side;
			// mj is the longer length, so running out of one array first decides the result; bytes
			// are unsigned, so high Shift-JIS bytes sort after ASCII.
			for(int ii = 0;ii < mj;ii ++){
				if(ii == oside){
					return -1;
				}
				else if(ii == side){
					return 1;
				}
				//１文字目から調査開始
				if(bs[ii] < bs1[ii]){
					return -1;
				}
				else if(bs[ii] > bs1[ii]){
					return 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Compares the code page 932 bytes of both strings, so the order follows Shift-JIS byte
		/// values rather than char values.
		/// </summary>
		public static int pnetStrcmp(string cs,string cs1)
		{
			if(cs == null) return -1;
			if(cs1 == null) return -1;
			byte [] bs = System.Text.Encoding.GetEncoding(932).GetBytes(cs);
			byte [] bs1 = System.Text.Encoding.GetEncoding(932).GetBytes(cs1);
			return pnetStrcmp(bs,bs1);
		}

		//ArrayListをstring配列に変換
		public static string [] ArrayListToString(ArrayList ar)
		{
			// Each element must be a string or null; other types throw InvalidCastException.
			string [] rval = new string[ar.Count];
			for(int i = 0;i < ar.Count;i ++){
				rval[i] = (string)ar[i];
			}
			return rval;
		}


		/// <summary>
		/// type 0 gives yyyyMMdd|yyyyMMdd; type 1 joins the culture's short-date forms with a
		/// full-width '～'; any other type gives "".
		/// </summary>
		public static string GetRangeString(DateTime bdt,DateTime dt,int type)
		{
			string rval = "";
			if(type == 0){
				rval = bdt.Year.ToString("0000") + bdt.Month.ToString("00") + bdt.Day.ToString("00") + "|" + dt.Year.ToString("0000") + dt.Month.ToString("00") + dt.Day.ToString("00");
			}
			else if(type == 1){
				rval = bdt.ToString("d") + "～" + dt.ToString("d");
			}

			return rval;
		}

		/// <summary>
		/// Maps a case-sensitive key prefix to a range ending today. day is today alone, week
		/// starts on the most recent Sunday, and Week covers the last seven days. month starts on
		/// the 1st and Month one month back plus a day. year starts on the first day of the year
		/// and Year one year back plus a day. An unmatched key, or day with a type other than 0 or
		/// 1, is returned unchanged.
		/// </summary>
		public static string GetSSRange(string key,int type)
		{
			string rval = key;
			DateTime dt = System.DateTime.Now;
			int dif;
			DateTime adt = System.DateTime.Now;

			if(key.StartsWith("day")){
				if(type == 0){
					rval = dt.Year.ToString("0000") + dt.Month.ToString("00") + dt.Day.ToString("00");
				}
				else if(type == 1){
					rval = dt.ToString("d");
				}
			}
			else if(key.StartsWith("week")){
				dif = 0;
				// dif is minus the weekday counted from Sunday, so adding it lands on Sunday,
				// which is today on a Sunday.
				switch(dt.DayOfWeek){
					case DayOfWeek.Sunday:
						break;
					case DayOfWeek.Monday:
						dif = -1;
						break;
					case DayOfWeek.Tuesday:
						dif = -2;
						break;
					case DayOfWeek.Wednesday:
						dif = -3;
						break;
					case DayOfWeek.Thursday:
						dif = -4;
						break;
					case DayOfWeek.Friday:
						dif = -5;
						break;
					case DayOfWeek.Saturday:
						dif = -6;
						break;
				}
				adt = dt.AddDays(dif);
				rval = GetRangeString(adt,dt,type);
			}
			else if(key.StartsWith("Week")){
				adt = dt.AddDays(-6);
				rval = GetRangeString(adt,dt,type);
			}
			else if(key.StartsWith("month")){
                adt = new DateTime(dt.Year,dt.Month,1);
				rval = GetRangeString(adt,dt,type);
			}
			else if(key.StartsWith("Month")){
				// One month back plus one day, so the range spans a month ending today.
				adt = dt.AddMonths(-1).AddDays(1);
				rval = GetRangeString(adt,dt,type);
			}
			else if(key.StartsWith("year")){
				adt = new DateTime(dt.Year,1,1);
				rval = GetRangeString(adt,dt,type);
			}
			else if(key.StartsWith("Year")){
				adt = dt.AddYears(-1).AddDays(1);
				rval = GetRangeString(adt,dt,type);
			}

			return rval;
		}




	  //ArrayListからhairetutoへ
		public static string [][] GetHairetuFromArrayList(ArrayList ar)
		{
			// Each element must be a string[]; an empty list gives null rather than an empty
			// array.
			string [][] rval = null;
			if(ar.Count > 0){
				rval = new string[ar.Count][];
				for(int i = 0;i < ar.Count;i ++){
					rval[i] = (string [])ar[i];
				}
			}
			return rval;
		}




		

		//カンマ文字を含む分割ロジック
		private static ArrayList GetLineItem(string line,char kugiri)
		{
			// Splits one line at kugiri outside double quotes. Quote characters are removed, so
			// a"b,c"d gives the single field ab,cd, and a doubled quote inside a quoted field
			// disappears.
			ArrayList ar = new ArrayList();
			char [] cs = line.ToCharArray();
			string g1 = "";
			int qus = 0;
			for(int i = 0;i < cs.Length;i ++){
				// A quote only toggles quoting and is not copied.
				if(cs[i] == '\"'){
					if(qus == 0){
						qus = 1;
					}
					else{
						qus = 0;
					}
				}
				else{
					if(qus == 0){
						if(cs[i] == kugiri){
							ar.Add(g1);
							g1 = "";
						}
						else{
							g1 += cs[i];
						}
					}
					else{
						g1 += cs[i];
					}
				}
			}
			// The last field is added even when empty, so "a," gives a and "", and "" gives one
			// empty field.
			ar.Add(g1);
			return ar;
		}



		/// <summary>
		/// Same conversion as ArrayListToString.
		/// </summary>
		private static string [] ArrayToList(ArrayList ar)
		{
			string [] rval = new string[ar.Count];
			for(int i = 0;i < ar.Count;i ++){
				rval[i] = (string)ar[i];
			}
			return rval;
		}

		/// <summary>
		/// null for an empty list; elements must be string[].
		/// </summary>
		private static string [][] ArrayToDList(ArrayList ar)
		{
			string [][] rval = null;
			if(ar.Count > 0){
				rval = new string[ar.Count][];
				for(int i = 0;i < ar.Count;i ++){
					rval[i] = (string [])ar[i];
				}
			}
			return rval;
		}

		/// <summary>
		/// Reads a Shift-JIS delimited file whose first line is the header; whichever of tab or
		/// comma splits that line into more fields becomes kugiri. The header is split without
		/// quote handling, while data lines go through GetLineItem. Returns null when there are no
		/// data lines, and rows may differ in length.
		/// </summary>
		public static string [][] GetDatasByCsv(string fname,ref string [] header,ref char kugiri)
		{
			System.Text.Encoding enc =System.Text.Encoding.GetEncoding("SHIFT-JIS");
			System.IO.StreamReader sr = null;
			sr = new System.IO.StreamReader(fname,enc);
			string ret = sr.ReadLine();

			//文字列から項目の数を決める
			string [] ss1 = ret.Split(',');
			string [] ss2 = ret.Split('\t');
			// Tab wins only with strictly more fields, so a single-column header picks comma.
			if(ss1.Length < ss2.Length){
				kugiri = '\t';
				header = ss2;
			}
			else{
				kugiri = ',';
				header = ss1;
			}

			ArrayList al1 = new ArrayList();

			ret = sr.ReadLine();
			while(ret != null){
				ArrayList al = GetLineItem(ret,kugiri);
				al1.Add(ArrayToList(al));
				ret = sr.ReadLine();
			}
			sr.Close();
			return ArrayToDList(al1);
		}
		/// <summary>
		/// Parses the inside of a tag such as img src="a b" w=3 into cmd (img) and id/value pairs
		/// (src is a b, w is 3). Spaces and '=' inside quotes stay in the value, and quote
		/// characters are dropped.
		/// </summary>
		public class TagValueClass
		{
			public string cmd = "";
			public System.Collections.ArrayList IdVals = new System.Collections.ArrayList();
			public TagValueClass(string tag)
			{
				char [] cs = tag.ToCharArray();
				// mode is 0 while reading cmd, 1 while reading an id, 2 while reading a value, and
				// -1 after a closing quote until the next space; characters arriving in mode -1
				// are ignored.
				int mode = 0;
				int quts = 0;
				StringUtil.IdValInfo pair = null;
				for(int i = 0;i < cs.Length;i ++){
					if(cs[i] == ' '){	//スペース
						// A space starts a new pair in every mode except 1, so a trailing space
						// leaves an empty pair at the end.
						if(mode == -1){	//cmd直後の場合は終了へ
							mode = 1;
							//新グループ
							pair = new IdValInfo();
							IdVals.Add(pair);
						}
						else if(mode == 0){
							pair = new IdValInfo();
							IdVals.Add(pair);
							mode = 1;
						}
						else if(mode == 1){	//無意味　すでに項目が入っています。
						}
						else if(mode == 2){
							if(quts == 1){	//クォーテーション内の空白は値に含める
								pair.val += cs[i];
							}
							else{
								pair = new IdValInfo();
								IdVals.Add(pair);
								mode = 1;
							}
						}
					}
					else if(cs[i] == '='){	//イコール
						if(quts == 1){	//クォーテーション内のイコールは値に含める
							pair.val += cs[i];
						}
						else{
							mode = 2;
						}
					}
					else if(cs[i] == '\"'){	//クォーテーション
						if(quts == 0){
							quts = 1;
						}
						else{
							quts = 0;
							// After a closing quote the value is complete, and mode -1 waits for
							// the space that starts the next pair.
							mode = -1;	//待ちがかかる
						}
					}
					else{
						if(mode == 0){
							cmd += cs[i];
						}
						else if(mode == 1){
							pair.id += cs[i];
						}
						else if(mode == 2){
							pair.val += cs[i];
						}
					}
				}
			}

			/// <summary>
			/// Value of the first pair with this id, or def.
			/// </summary>
			public string GetTagString(string id,string def)
			{
				for(int i = 0;i < IdVals.Count;i ++){
					StringUtil.IdValInfo ii = (StringUtil.IdValInfo)IdVals[i];
					if(ii.id == id){
						return ii.val;
					}
				}
				return def;
			}

			/// <summary>
			/// First matching pair parsed as an int; a non-numeric value gives def.
			/// </summary>
			public int GetTagInt(string id,int def)
			{
				try{
					for(int i = 0;i < IdVals.Count;i ++){
						StringUtil.IdValInfo ii = (StringUtil.IdValInfo)IdVals[i];
						if(ii.id == id){
							return Convert.ToInt32(ii.val);
						}
					}
				}catch{
				}
				return def;
			}

		}
		/// <summary>
		/// Result of GetKingakuInfo: Text is the comma-grouped amount, and ao is false only for a
		/// negative amount.
		/// </summary>
		public class KingakuInfo
		{
			public string	Text = "";
			public bool	ao = true;//+
		}

		/// <summary>
		/// One id/value pair from TagValueClass; both start as "" so characters can be appended.
		/// </summary>
		public class IdValInfo
		{
			public string id = "";
			public string val = "";
		}

	}
}
