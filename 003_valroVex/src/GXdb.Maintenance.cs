/*
 * Rebuilds and repairs a table kept as data0.xml, data1.xml and onward, beside ctrl.xml and
 * membase.dat in the folder m_dn\m_co\m_table. MenteMemBase holds MemLock(2) unless nolock is
 * nonzero, closes m_tfilebase, recreates membase.dat and reads nextid from ctrl.xml. It then has
 * MakeMembase write one 12-byte record per XML line through AddMembase, stopping when a numbered
 * file is missing. MenteData lowers every id by one, and ReUpdateKey feeds each record's keys back
 * to UpdateKeyFunc. Nested classes give an in-memory record list, a bigram tokenizer and plain
 * records.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Threading;

using quaneTro;
using cyviVo;

namespace valroVex
{
	public partial class GXdb
	{
		/// <summary>
		/// Each new record takes gxdb.m_hostsid as its hostid and advances that shared counter,
		/// wrapping to 0 at m_hosts.Count, so records cycle over the hosts. With 3 hosts and the
		/// counter at 2, the record gets 2 and the counter returns to 0.
		/// </summary>
		public class KyRec
		{
			public int pos;
			public int epos;
			public byte[] buf;
			public int hostid = -1;

			public KyRec(int lpos,int lepos,byte[] lbuf,GXdb gxdb)
			{
				pos = lpos;
				epos = lepos;
				buf = lbuf;
				hostid = gxdb.m_hostsid;
				gxdb.m_hostsid++;
				if(gxdb.m_hostsid >= gxdb.m_hosts.Count)
					gxdb.m_hostsid = 0;
			}
		}

		/// <summary>
		/// Looks for an exact, case-sensitive match against each m_ref entry.
		/// </summary>
		public bool ExistRef(string rr)
		{
			for(int i=0;i<m_ref.Length;i++)
			{
				if(m_ref[i] == rr)
					return true;
			}

			return false;
		}
		
		/// <summary>
		/// For each line of sfn that begins with "using ", adds a Reference line for that name to
		/// fname unless m_ref already lists it. For each added name, fname is read, split before
		/// the first "  &lt;/ItemGroup&gt;" and rewritten. If that marker is absent, IndexOf gives
		/// -1 and Substring throws.
		/// </summary>
		public void InsertReference(string fname,string sfn)
		{
			System.IO.StreamReader rd = new System.IO.StreamReader(sfn);
			string rs = "";
			rs = rd.ReadLine();
			while(rs != null)
			{
				if(rs.IndexOf("using ") == 0)
				{
					// Drops "using " and the last character: "using System.Xml;" has length 17, so
					// Substring(6, 10) gives "System.Xml".
					string uusing = rs.Substring(6,rs.Length - 7);
					if(!ExistRef(uusing))
					{
						StringUtil su = new StringUtil();
						string txt = su.ReadFileString(fname);
						int vp = txt.IndexOf("  </ItemGroup>");

						string txt2 = txt.Substring(0,vp);
						string txt3 = txt.Substring(vp);

						txt = txt2 + "    <Reference Include=\"" + uusing + "\" />\r\n" + txt3;
						su.WriteFileString(fname,txt);
					}
				}
				else
				{
					rs = null;
				}
				rs = rd.ReadLine();
			}
			rd.Close();
		}

		/// <summary>
		/// Holds MemLock(2) and visits every index below MemBaseCount(0) after OpenTFileBase. With
		/// m_binary 0, the record is a MemInfo whose XML from GetOuterXml feeds GetDataByXml, and
		/// empty XML is skipped; otherwise GetOuterXml reads the BinaryInfo directly. Found keys go
		/// to UpdateKeyFunc with mode 1, and updateno, starting at -1, is passed through every call
		/// by ref.
		/// </summary>
		public int ReUpdateKey(string[][] paths,System.Collections.Hashtable sht)
		{
			this.MemLock(2);
			OpenTFileBase();
	    
			int i;
			int updateno = -1;
			for(i=0;i<this.MemBaseCount(0);i++)
			{
				string[] akeys = null;
				MemInfo mi = null;
				BinaryInfo bin = null;

				if(this.m_binary == 0)
				{
					mi = (MemInfo)GetDataToArray(0,i);

					string txt = this.GetOuterXml(mi,i,ref updateno);
				
					if(txt != "")
					{
						akeys = GetDataByXml(mi,txt,paths);
					}
				}
				else
				{
					bin = (BinaryInfo)GetDataToArray(0,i);
					akeys = this.GetOuterXml(bin,i,paths,ref updateno);
				}


				if(akeys != null)
				{
					UpdateKeyFunc(paths,akeys,sht,ref updateno,1);
				}
			}
			this.MemUnLock(2);
			return 0;
		}
	
		/// <summary>
		/// Sets /top/sys/nextid in ctrl.xml to 0 when that node exists. Then rewrites data0.xml
		/// upward, at most to data999.xml, and stops at the first missing file. In each line the
		/// first id="N" becomes N-1, and lines with no id are copied unchanged.
		/// </summary>
		public void MenteData()
		{
			int i;

			string fname = "";
			fname = this.m_dn + "\\" + this.m_co + "\\" + this.m_table + "\\ctrl.xml";
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			doc.Load(fname);

			System.Xml.XmlNode cc = doc.SelectSingleNode("/top/sys/nextid");
			if(cc != null)
			{
				cc.InnerText = "0";
			}
			doc.Save(fname);

		
			for(i=0;i<1000;i++)
			{
				fname = this.m_dn + "\\" + this.m_co + "\\" + this.m_table + "\\data" + i.ToString() + ".xml";
				if(File.Exists(fname))
				{
					LineFile lf = new LineFile();
					global::quaneTro.WsString ws = new WsString();

					if(lf.Open(fname,this.enc))
					{
						string xml = lf.ReadLine();
						while(xml != null)
						{
							int p0 = xml.IndexOf("id=\"");
							if(p0 < 0)
							{
								ws.Write(xml + "\r\n");
								xml = lf.ReadLine();
								continue;
							}
							// The closing quote is sought from p0 + 5, one character past the
							// start of the value, so the value must be at least one character
							// long.
							int p1 = xml.IndexOf("\"",p0 + 5);
						
							string xid = xml.Substring(p0 + 4,p1 - p0 - 4);
							int iid = System.Convert.ToInt32(xid);
							iid--;

							// Keeps everything up to id=", inserts the lowered number and resumes
							// at the closing quote, so id="12" becomes id="11".
							xml = xml.Substring(0,p0+4) + iid.ToString() + xml.Substring(p1) + "\r\n";
							ws.Write(xml);

							xml = lf.ReadLine();
						}
						lf.Close();
					}

					string txt = ws.GetString();
					string fndate = this.m_dn + "\\" + this.m_co + "\\" + this.m_table + "\\data" + i.ToString() + "$$$.xml";
					// The old file is kept as dataN$$$.xml before the new text is written.
					// File.Move throws if a file of that name already exists.
					System.IO.File.Move(fname,fndate);

					StringUtil su = new StringUtil();
					su.WriteFileString(fname,txt);
				}
				else
				{
					i = 1000;
				}
			}
		}

		/// <summary>
		/// Writes a 12-byte record at the stream's current position, with mi.id, mi.upd and -1 at
		/// offsets 0, 4 and 8, and counts updcnt when upd is positive. This is the same layout
		/// DbData keeps in memory, where -1 at offset 8 means no text.
		/// </summary>
		public int AddMembase(FileStream fs,int id,MemInfo mi)
		{
			if(mi.upd > 0)
				this.updcnt++;

			byte[] rb = new byte[12];
			ByteFunc.SetInt(mi.id,rb,0);
			ByteFunc.SetInt(mi.upd,rb,4);
			ByteFunc.SetInt(-1,rb,8);

			fs.Write(rb,0,12);
		
			return 0;
		}	

		/// <summary>
		/// xmlデータベースからメンバーベースを作成する。
		/// </summary>
		public int MakeMembase(FileStream fs,string tdn)
		{
			int sho = 0;
			int end = 0;
			int j = 0;
			while(end == 0)
			{
				string fname = "";
				if(tdn == null)
				{
					fname = this.m_dn + "\\" + this.m_co + "\\" + this.m_table + "\\data" 
						+ j.ToString() 
						+ ".xml";
				}
				else
				{
					fname = tdn + "\\data" 
						+ j.ToString() 
						+ ".xml";
				}
							
				if(File.Exists(fname))
				{
					StreamReader sr = new StreamReader(fname,this.enc);
					string xml = sr.ReadLine();
					while(xml != null)
					{
						MemInfo mi = new MemInfo();
						mi.id = GetIdFromXml(xml);
						if(mi.id > -1 || xml.IndexOf(" del=\"1\"") > -1)	//id属性の記述があることが肝要。削除したデータは空き
						{
							this.AddMembase(fs,mi.id,mi);
						}
						else
						{	// もし不正なデータがあったなら、ファイルを閉じて、やり直す。
							sr.Close();
							return -1;
						}
								
						if(mi.id > -1)
							sho = mi.id;
						xml = sr.ReadLine();
					}
					sr.Close();
				}
				else
				{
					end = 1;
				}
				j++;
			}
			return sho;
		}

		/// <summary>
		/// Creates or truncates fname and fills it from tdn only when that folder exists; otherwise
		/// the file stays empty. Returns 0 whatever MakeMembase returns.
		/// </summary>
		public int UpdateMemBase(string tdn,string fname)
		{
			FileStream fs = new FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
			if(Directory.Exists(tdn))
			{
				MakeMembase(fs,tdn);
			}
			fs.Close();
			return 0;
		}

		/// <summary>
		/// MemBaseをを、DBファイルに完全に書き出し、再構築する。
		/// </summary>
		public int MenteMemBase(int nolock,string tdn)
		{
			if(nolock == 0)
			{
				this.MemLock(2);
			}

			try
			{
				// Any error while closing m_tfilebase is swallowed, so the rebuild still goes on.
				if(this.m_tfilebase != null)
					this.m_tfilebase.Close();
				this.m_tfilebase = null;
				
			}
			catch
			{
			}
			
			FileStream fs = null;
			
			{
				string fname = "";
				try
				{
					if(tdn != null)
						fname = tdn + "\\membase.dat";
					else
						fname = this.m_dn 
							+ "\\" 
							+ this.m_co 
							+ "\\" 
							+ this.m_table 
							+ "\\membase.dat";

					if(File.Exists(fname))
					{
						File.Delete(fname);
					}

					fs = new FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
				}
				catch
				{
					if(nolock == 0)
					{
						this.MemUnLock(2);
					}

					return -1;
				}
			}


			try
			{
				// Resets updcnt so that AddMembase counts only the records written by this
				// rebuild.
				this.updcnt = 0;
				string fname = "";
				if(tdn != null)
					fname = tdn;
				else
					fname = this.m_dn 
						+ "\\" 
						+ this.m_co 
						+ "\\" 
						+ this.m_table;
				if(Directory.Exists(fname))
				{
					fname = fname + "\\ctrl.xml";
					if(File.Exists(fname))
					{
						System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
						doc.Load(fname);
						System.Xml.XmlNode cc = doc.SelectSingleNode("/top/sys/nextid");
						nextid = CnvInt(cc,-1);
						if(this.nextid != -1)
						{
							if(this.MakeMembase(fs,tdn) == -1)
							{
								// Truncates the file to zero length, so an invalid data file
								// leaves an empty membase.dat instead of a partial one.
								fs.SetLength(0);
								fs.Close();
								if(nolock == 0)
								{
									this.MemUnLock(2);
								}
								return -1;
							}
						}
					}
				}

				fs.Close();
				
			}
			catch
			{
				if(nolock == 0)
				{
					this.MemUnLock(2);
				}
				return -4;
			}

			if(nolock == 0)
			{
				this.MemUnLock(2);
			}
			return 0;
		}

		/// <summary>
		/// Works only for a key index of type 5. Each history entry adds a line break, a line with
		/// 検索文字： and m_moji, then m_hist. Any other key type gives an empty string.
		/// </summary>
		public string GetKensakuHistory(string key)
		{
			string hist = "";
			KeyIndex ki = GetKeyIndex(key);
			if(ki.m_keytype == 5)
			{
				for(int i=0;i<ki.m_gdb.m_history.Count;i++)
				{
					brariMexDB.KensakuHistoryInfo hi = (brariMexDB.KensakuHistoryInfo)ki.m_gdb.m_history[i];
					hist += "\r\n";
					hist = hist + "検索文字：" + hi.m_moji + "\r\n";
					hist += hi.m_hist;
				}
			}
			return hist;
		}

		public int DeleteTempFiles(string key)
		{
			int ret = -1;
			KeyIndex ki = GetKeyIndex(key);
			return ret;
		}

		public int RestoreTempFiles(string key)
		{
			int ret = -1;
			KeyIndex ki = GetKeyIndex(key);
			return ret;
		}


		/// <summary>
		/// In-memory form of a membase. m_membase holds 12-byte records with id at offset 0, upd at
		/// 4, and at 8 either a byte offset into m_txts or -1 for no text. m_txts holds encoded
		/// texts, each ending in \r\n. gdb, enc, dn, co, table and id must be set before
		/// ReadDataById runs.
		/// </summary>
		public class DbData
		{
			public GXdb gdb;
			public System.Text.Encoding enc;
			public Thread th;
			public int nextid;
			public int updcnt;
			public string dn = "";
			public string co = "";
			public string table = "";
			public int id = -1;
			public int no = -1;
	    
			public MemoryStream m_txts;
			public ArrayList m_membase;
			public int m_type;

			public DbData(int type)
			{
				m_txts = new MemoryStream();
				m_membase = new ArrayList();
				m_type = type;
			}
	    
			/// <summary>
			/// Stores mi in slot pos % gdb.mdiv; with mdiv 1000, id 2345 goes to slot 345. An
			/// existing slot is updated in place: its text is appended when it had none, or
			/// replaced inside m_txts. A slot beyond the list is added at the end, so with 5
			/// records a slot of 7 lands at index 5.
			/// </summary>
			public void SetDataToArrayById(int pos,MemInfo mi)
			{
				if(mi.upd > 0)
					this.updcnt++;

				pos = pos % gdb.mdiv;

				byte[] rb = null;
				if(pos < m_membase.Count)
				{
					rb = (byte[])m_membase[pos];
					if(mi.txt != "")
					{
						int oldsiz = -1;
						int iipos = ByteFunc.SubInt(rb,8);
						if(iipos == -1)
						{
							// 大きなテキストを追加
							iipos = (int)m_txts.Seek(0,SeekOrigin.End);
							byte[] dd = this.enc.GetBytes(mi.txt + "\r\n");
							m_txts.Write(dd,0,dd.Length);
							ByteFunc.SetInt(mi.id,rb,0);
							ByteFunc.SetInt(mi.upd,rb,4);
							ByteFunc.SetInt(iipos,rb,8);
						}
						else
						{
							// 大きなテキストの更新
							// サイズが変わったら、それ以後を移動する。
							byte[] ss0 = null;
							if(iipos > 0)
							{
								ss0 = new byte[iipos];
								m_txts.Seek(0,SeekOrigin.Begin);
								m_txts.Read(ss0,0,iipos);
							}

							byte[] ss2 = null;
							// The text being replaced ends where gdb.GetNextBrPos(iipos) points,
							// and everything from there is kept in ss2. When it returns -1, oldsiz
							// stays -1 and no offsets are shifted.
							int ss2pos = gdb.GetNextBrPos(iipos);
							if(ss2pos > -1)
							{
								oldsiz = ss2pos - iipos;
								ss2 = new byte[m_txts.Length - ss2pos];
								m_txts.Seek(ss2pos,SeekOrigin.Begin);
								m_txts.Read(ss2,0,(int)m_txts.Length - ss2pos);
							}
							m_txts.Close();
							m_txts = new MemoryStream();

							if(ss0 != null)
							{
								m_txts.Write(ss0,0,ss0.Length);
							}
							byte[] dd = this.enc.GetBytes(mi.txt + "\r\n");
							m_txts.Write(dd,0,dd.Length);
							if(ss2 != null)
							{
								m_txts.Write(ss2,0,ss2.Length);
							}

							ByteFunc.SetInt(mi.id,rb,0);
							ByteFunc.SetInt(mi.upd,rb,4);
							ByteFunc.SetInt(iipos,rb,8);

							// If the old text took 10 bytes and the new one takes 14,
							// UpdatePosMemBase(iipos, 4) moves the offsets of the texts stored
							// after it.
							if(oldsiz > -1 && oldsiz != dd.Length)
							{
								gdb.UpdatePosMemBase(iipos,dd.Length - oldsiz);
							}
						}
					}
					else
					{
						// Without text, only upd and the offset change; id keeps its stored value
						// and the old bytes stay in m_txts.
						ByteFunc.SetInt(mi.upd,rb,4);
						ByteFunc.SetInt(-1,rb,8);			// テキストのなし
					}
					m_membase[pos] = rb;
					return;
				}

				rb = new byte[12];
				ByteFunc.SetInt(mi.id,rb,0);
				ByteFunc.SetInt(mi.upd,rb,4);
				if(mi.txt != "")
				{
					// 大きなテキストを追加
					int iipos = (int)m_txts.Seek(0,SeekOrigin.End);
					byte[] dd = this.enc.GetBytes(mi.txt + "\r\n");
					m_txts.Write(dd,0,dd.Length);
					ByteFunc.SetInt(iipos,rb,8);
				}
				else
				{
					ByteFunc.SetInt(-1,rb,8);
				}
		
				m_membase.Add(rb);
			}
    
			/// <summary>
			/// Reads data{id}.xml from dn\co\table line by line. A line with an id goes to that
			/// id's slot and sets nextid to id + 1, so nextid follows the last id read rather than
			/// the largest. A line without an id goes to its line index n.
			/// </summary>
			public void ReadDataById()
			{
				string fname = this.dn + "\\" + this.co + "\\" + this.table + "\\data" + this.id.ToString() + ".xml";
				if(File.Exists(fname))
				{
					StreamReader sr = new StreamReader(fname,this.enc);
					int n = 0;
					string xml = sr.ReadLine();
					while(xml != null)
					{
						MemInfo mi = new MemInfo();
						mi.id = gdb.GetIdFromXml(xml);
						if(mi.id > -1)	//id属性の記述があることが肝要。
						{
							this.nextid = mi.id + 1;
							this.SetDataToArrayById(mi.id,mi);
						}
						else
						{
							this.SetDataToArrayById(n,mi);
						}
						n++;
						xml = sr.ReadLine();
					}
					sr.Close();
				}
			}

			public void StartReadData()
			{
				
				// Runs ReadDataById on a new thread kept in th. Nothing here waits for it, so join
				// th before reading m_membase or nextid.
				th = new Thread(new ThreadStart(this.ReadDataById));
				th.Start();
			}
		}


		/// <summary>
		/// Walks a string that may contain &lt;...&gt; tags and yields overlapping words of up to
		/// NUM text characters, skipping the tags. Open must be called first to set m_ss and reset
		/// pos to 0.
		/// </summary>
		public class NGram
		{
			public char[] m_ss;
			public string word;
			public int stno = 0;

			public int pos = -1;
			public int NUM = 2;			// bi-gram

			public NGram()
			{
			}
			public bool Open(string nai)
			{
				pos = 0;
				this.m_ss = nai.ToCharArray();

				return true;
			}

			/// <summary>
			/// Returns 0 for spaces, line breaks and the listed punctuation and brackets, 1 for 。,
			/// and -1 for any other character, which can then join a word.
			/// </summary>
			public int IsNGramWord(char cc)
			{
				char[] tanmatu1 = " \u3000\r\n、，・【】「」｛｝{}（）()".ToCharArray();
				foreach(char dd in tanmatu1)
				{
					if(cc == dd)
						return 0;
				}
				char[] tanmatu2 = "。".ToCharArray();
				foreach(char dd in tanmatu2)
				{
					if(cc == dd)
						return 1;
				}
				return -1;
			}

			public int NextTxt(int cpos)
			{
				int i;
				int c = 0;
	    
				for(i=cpos;i<this.m_ss.Length;i++)
				{
					c++;
					if(m_ss[i] == '>')
					{
						return i + 1;
					}
				}
	    
				return -1;
			}

			/// <summary>
			/// Turns ASCII digits into full-width digits, and ASCII letters of either case and
			/// full-width lowercase letters into full-width capitals, so 'b' and 'ｂ' both give 'Ｂ'.
			/// '*' becomes '＊', both dash forms become 'ー', and any other character is returned
			/// unchanged.
			/// </summary>
			public char ChangeChar(char cc)
			{
				char dd = cc;

				switch(cc)
				{
					case '*':	dd = '＊';break;
					case '―':	dd = 'ー';break;
					case '－':	dd = 'ー';break;
					case '0':	dd = '０';break;
					case '1':	dd = '１';break;
					case '2':	dd = '２';break;
					case '3':	dd = '３';break;
					case '4':	dd = '４';break;
					case '5':	dd = '５';break;
					case '6':	dd = '６';break;
					case '7':	dd = '７';break;
					case '8':	dd = '８';break;
					case '9':	dd = '９';break;
					case 'A':
					case 'a':
					case 'ａ':	dd = 'Ａ';break;
					case 'B':
					case 'b':
					case 'ｂ':	dd = 'Ｂ';break;
					case 'C':
					case 'c':
					case 'ｃ':	dd = 'Ｃ';break;
					case 'D':
					case 'd':
					case 'ｄ':	dd = 'Ｄ';break;
					case 'E':
					case 'e':
					case 'ｅ':	dd = 'Ｅ';break;
					case 'F':
					case 'f':
					case 'ｆ':	dd = 'Ｆ';break;
					case 'G':
					case 'g':
					case 'ｇ':	dd = 'Ｇ';break;
					case 'H':
					case 'h':
					case 'ｈ':	dd = 'Ｈ';break;
					case 'I':
					case 'i':
					case 'ｉ':	dd = 'Ｉ';break;
					case 'J':
					case 'j':
					case 'ｊ':	dd = 'Ｊ';break;
					case 'K':
					case 'k':
					case 'ｋ':	dd = 'Ｋ';break;
					case 'L':
					case 'l':
					case 'ｌ':	dd = 'Ｌ';break;
					case 'M':
					case 'm':
					case 'ｍ':	dd = 'Ｍ';break;
					case 'N':
					case 'n':
					case 'ｎ':	dd = 'Ｎ';break;
					case 'O':
					case 'o':
					case 'ｏ':	dd = 'Ｏ';break;
					case 'P':
					case 'p':
					case 'ｐ':	dd = 'Ｐ';break;
					case 'Q':
					case 'q':
					case 'ｑ':	dd = 'Ｑ';break;
					case 'R':
					case 'r':
					case 'ｒ':	dd = 'Ｒ';break;
					case 'S':
					case 's':
					case 'ｓ':	dd = 'Ｓ';break;
					case 'T':
					case 't':
					case 'ｔ':	dd = 'Ｔ';break;
					case 'U':
					case 'u':
					case 'ｕ':	dd = 'Ｕ';break;
					case 'V':
					case 'v':
					case 'ｖ':	dd = 'Ｖ';break;
					case 'W':
					case 'w':
					case 'ｗ':	dd = 'Ｗ';break;
					case 'X':
					case 'x':
					case 'ｘ':	dd = 'Ｘ';break;
					case 'Y':
					case 'y':
					case 'ｙ':	dd = 'Ｙ';break;
					case 'Z':
					case 'z':
					case 'ｚ':	dd = 'Ｚ';break;
				}
				return dd;
			}
	    
			/// <summary>
			/// Skips tags from pos, then builds word from up to NUM following text characters,
			/// skipping tags between them and folding each one with ChangeChar. A delimiter ends
			/// the word early, and 。 also increments stno; if the first character is a delimiter,
			/// word stays null. pos then moves on by one and is returned, or -1 once pos has
			/// reached the end. For &lt;b&gt;ab&lt;/b&gt;c the calls give ＡＢ, ＢＣ and Ｃ, then -1.
			/// </summary>
			public int Read()
			{
				this.word = null;
				int ret = -1;
	    
				if(this.pos < this.m_ss.Length)
				{
					int end = 0;
		    
					end = 0;
					while(end == 0)
					{
						if(this.m_ss[this.pos] == '<')
						{
							this.pos = NextTxt(this.pos);
							if(this.pos == -1)
								this.pos = this.m_ss.Length;
						}
						if(this.pos < this.m_ss.Length)
						{
							if(this.m_ss[this.pos] != '<')
							{
                                end = 1;
							}
						}
						else
						{
							end = 2;
						}
					}
					if(end == 1)
					{
						int j;		// N-Gram用
						int vi = 0;
						for(j=0;j<NUM;j++)	// N-Gram用
						{
							if(this.pos + j + vi < this.m_ss.Length)
							{
								end = 0;
								while(end == 0)
								{
									if(this.m_ss[this.pos + j + vi] == '<')
									{
										int vv = NextTxt(this.pos + j + vi);
										if(vv == -1)
											vv = this.m_ss.Length;
										vi = vv - this.pos - j;
									}
									if(this.pos + j + vi < this.m_ss.Length)
									{
										if(this.m_ss[this.pos + j + vi] != '<')
										{
											end = 1;
										}
									}
									else
									{
										end = 2;
									}
								}
								if(end == 1)
								{
									int ret2 = IsNGramWord(this.m_ss[this.pos + j + vi]);
									if(ret2 == -1)
									{
										char cc;

										cc = ChangeChar(this.m_ss[this.pos + j + vi]);
	                        
										if(this.word == null)
											this.word = "" + cc;
										else
											this.word = this.word + cc;
									}
									else
									{
										j = NUM;
                                
										if(ret2 == 1)
										{
											this.stno++;
										}
									}
								}
							}
						}
					}
					// After a trailing tag, pos already equals the length, so this call returns
					// length + 1 with word null, and the next call returns -1.
					this.pos++;
					ret = this.pos;
				}
				return ret;
			}
	    
			public void Close()
			{
			}
		}

		public class CalcResult
		{
			public int type;
			public bool b;
			public byte[] map;

			public CalcResult()
			{
			}
		}

		public class RunkDat
		{
			public double val;
			public string xdat = "";

			public RunkDat()
			{
			}
		}

		public class AddDataRec
		{
			public MemInfo mi;
			public string xdat;

			public AddDataRec()
			{
			}
		}

		public class OutDllInfo
		{
			public byte[] m_rb;
			public string m_stdout = "";

			public OutDllInfo()
			{
			}
		}
	}
}
