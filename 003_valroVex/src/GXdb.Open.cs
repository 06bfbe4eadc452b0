/*
 * Opens a table that lives under a company folder, serialises access to it with named mutexes, and
 * keeps its secondary key indexes in step as records are written. OpenCoTable and Open_new create
 * the mutexes, hold the read lock while reading nextid from ctrl.xml, and then load the data and
 * either KeyIndex or KeyDoc objects through ReadKey_new. Each UpdateKey overload walks the
 * comma-separated m_mkey list and, for each entry, uses the first non-null structure among
 * m_keyindex, m_hkey and m_keydoc. It removes the record id under its old values and registers it
 * under its new ones. For m_hkey, key lines of the form <dat>key</dat><no>id,id</no> are kept in
 * sorted text buffers; MakeLinePos and DeleteLinePos edit their id lists, and UpdateKeyData and
 * DivKyRec insert lines and split full buffers.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Xml;
using System.Xml.XPath;
using cyviVo;
using quaneTro;

namespace valroVex
{
	public partial class GXdb
	{
		// キーファイル読み込み
		public void ReadKey_new(string fdn,int dbtype)
		{
			// dbtype 1 fills m_keydoc and dbtype 2 fills m_keyindex; any other value does nothing.
			// If m_mkey is empty, neither array is touched, so earlier contents stay in place.
			if(dbtype == 1)
			{
				string[] ss = null;
				if(m_mkey != "")
				{
					ss = m_mkey.Split(',');
					// One slot per comma entry of m_mkey, so slot i lines up with entry i when
					// UpdateKey later splits m_mkey the same way and indexes these arrays by i.
					m_keydoc = new KeyDoc[ss.Length];
					for(int i = 0;i < m_keydoc.Length;i++)
					{
						// Every part of the "a:b" entry is passed on; UpdateKey itself uses only
						// s1[0] as the path into the record.
						string[] s1 = ss[i].Split(':');
						m_keydoc[i] = ReadKeyDoc(fdn,s1);
					}
				}
			}
			else if(dbtype == 2)
			{
				string[] ss = null;
				if(m_mkey != "")
				{
					ss = m_mkey.Split(',');
					m_keyindex = new KeyIndex[ss.Length];
					for(int i = 0;i < m_keyindex.Length;i++)
					{
						string[] s1 = ss[i].Split(':');
						m_keyindex[i] = ReadKeyIndex(fdn,s1);
						// Each index receives the table's m_binary setting after it is read.
						m_keyindex[i].m_binary = m_binary;
					}
				}
			}
		}

		// =============================================
		// メモリロックとメモリロック解除
		public void MemLock(int rw)
		{
			// rw 0 waits on mu only, rw 1 waits on wmu only, and rw 2 takes wmu first and then mu.
			// Any other value takes nothing. Calls must be paired with MemUnLock on the same
			// thread and with the same rw, because a Mutex belongs to the thread that acquired it.
			if(rw == 0)					// 読み込み
				mu.WaitOne();
			else if(rw == 1)					// 書き込み
				wmu.WaitOne();
			else if(rw == 2)					// 読み込み
			{
				wmu.WaitOne();
				mu.WaitOne();
			}
		}
		/// <summary>
		/// Releases in the opposite order to MemLock. For rw 2 that means mu and then wmu.
		/// </summary>
		public void MemUnLock(int rw)
		{
			if(rw == 0)					// 読み込み
				mu.ReleaseMutex();
			else if(rw == 1)					// 書き込み
				wmu.ReleaseMutex();
			else if(rw == 2)					// 読み込み
			{
				mu.ReleaseMutex();
				wmu.ReleaseMutex();
			}
		}


		// 会社テーブルを開く
		public int OpenCoTable(string co,string table)
		{
			// Named mutexes are shared by every instance and process that opens the same company
			// and table, so the lock spans them all. They must be created before MemLock(0), which
			// waits on mu.
			mu = new System.Threading.Mutex(false,"Read-" + co + "-" + table);
			wmu = new System.Threading.Mutex(false,"Write-" + co + "-" + table);

			MemLock(0);
			m_co = co;
			m_table = table;
			// 各会社のテーブルへのパス
			int rc = 0;
			// The table folder is m_dn\co\table. Return codes: -1 when the folder is missing, -2
			// when ctrl.xml is missing, -3 when nextid comes back as -1, and 0 on success. The
			// read lock is released at the end on each of these paths.
			string tblpath = m_dn + "\\" + co + "\\" + table;
			if(System.IO.Directory.Exists(tblpath))
			{
				string fname = tblpath + "\\ctrl.xml";
				if(System.IO.File.Exists(fname))
				{
					XmlDocument dom = new XmlDocument();
					dom.Load(fname);
					XmlNode node;
					node = dom.SelectSingleNode("/top/sys/nextid");
					// -1 is the fallback given to CnvInt. A result of -1 stops the load and yields
					// -3.
					nextid = this.CnvInt(node ,-1);
					if(this.nextid != -1)
					{
						ReadData_new();
						// Type 2 builds KeyIndex objects. Open_new repeats this method step for
						// step but passes 1 and builds KeyDoc objects instead.
						ReadKey_new(tblpath ,2);
					}
					else rc = -3;
				}
				else rc = -2;
			}
			else rc = -1;
			MemUnLock(0);

			return rc;
		}
		/// <summary>
		/// Follows the same steps and return codes as OpenCoTable, except that it loads the keys as
		/// KeyDoc (ReadKey_new type 1).
		/// </summary>
		public int Open_new(string co,string table)
		{
			mu = new System.Threading.Mutex(false,"Read-" + co + "-" + table);
			wmu = new System.Threading.Mutex(false,"Write-" + co + "-" + table);

			MemLock(0);
			m_co = co;
			m_table = table;
			// 各会社のテーブルへのパス
			int rc = 0;
			string tblpath = m_dn + "\\" + co + "\\" + table;
			if(System.IO.Directory.Exists(tblpath))
			{
				string fname = tblpath + "\\ctrl.xml";
				if(System.IO.File.Exists(fname))
				{
					XmlDocument dom = new XmlDocument();
					dom.Load(fname);
					XmlNode node;
					node = dom.SelectSingleNode("/top/sys/nextid");
					nextid = this.CnvInt(node ,-1);
					if(this.nextid != -1)
					{
						ReadData_new();
						ReadKey_new(tblpath ,1);
					}
					else rc = -3;
				}
				else rc = -2;
			}
			else rc = -1;
			MemUnLock(0);

			return rc;
		}

		// 開いているテーブルを閉じる
		public void Close()
		{
			// メモリクリア
			CloseMemBase();
			// テキストストリームをクローズ
			m_txts.Close();
			// The stream is closed before the reference is dropped. m_hkey and m_keydoc are closed
			// element by element and then set to null, so a later UpdateKey skips those branches.
			m_txts = null;
			// infosクリア
			m_infos.Clear();
			// keyインデックスクリア
			if(m_hkey != null)
			{
				for(int i = 0;i < m_hkey.Length;i++)
				{
					m_hkey[i].Close();
				}
				m_hkey = null;
			}
			// keydocクリア
			if(m_keydoc != null)
			{
				for(int i = 0;i < m_keydoc.Length;i++)
				{
					m_keydoc[i].Close();
				}
				m_keydoc = null;
			}
		}

		public void ReadAllKeyData(int flg)
		{
		}

		// Idがnosにあるかチェック
		public bool IsNosById(string nos,string id)
		{
			// Matches whole comma-separated elements exactly. For nos "3,15" and id "5" the result
			// is false, because "15" is not "5".
			foreach(string snos in nos.Split(','))
			{
				if(snos == id)
				{
					return true;
				}
			}
			return false;
		}
		// 行の<no></no>にIDを追加
		public string MakeLinePos(string line,string key,int id)
		{
			// p1 + 4 skips the four characters of "<no>". Both tags must be present. The line is
			// rebuilt from key and the id list alone, so nothing else in it survives. For example,
			// "<dat>abc</dat><no>3,7</no>" with id 9 becomes "...<no>3,7,9</no>", while id 7
			// leaves the list as "3,7" because duplicates are not appended.
			int p1 = line.IndexOf("<no>");
			int p2 = line.IndexOf("</no>");
			string nos = line.Substring(p1 + 4,p2 - p1 - 4);
			if(nos == "")
			{
				nos = id.ToString();
			}
			else
			{
				if(IsNosById(nos ,id.ToString()) == false)
				{
					nos += ("," + id.ToString());
				}
			}
			line = "<dat>" + key + "</dat><no>" + nos + "</no>";
			return line;
		}
		// 行の<no></no>からIDを削除
		public string DeleteLinePos(string line,string key,int id)
		{
			// Drops every element equal to id and rejoins the rest with commas. If no ids remain,
			// it returns null instead of a line. For example, removing 3 from "3,7" gives
			// "<no>7</no>", and removing 3 from "3" gives null.
			int p1 = line.IndexOf("<no>");
			int p2 = line.IndexOf("</no>");
			string nos = line.Substring(p1 + 4,p2 - p1 - 4);
			if(nos != "")
			{
				string[] ss = nos.Split(',');
				string id2 = id.ToString();
				nos = "";
				for(int i = 0;i < ss.Length;i++)
				{
					if(ss[i] != id2)
					{
						if(nos != "")
						{
							nos += ",";
						}
						nos += ss[i];
					}
				}
			}
			if(nos == "")
				line = null;
			else
				line = "<dat>" + key + "</dat><no>" + nos + "</no>";
			return line;
		}

		// ファイルからレコードを切り出す
		public byte[] GetDivBuffer(byte[] buf,int pos,int len)
		{
			// len is an end offset, not a count. The result holds the bytes from pos up to len, so
			// pos 10 and len 30 give 20 bytes starting at offset 10.
			MemoryStream ww = new MemoryStream(buf);
			byte[] b2 = new byte[len - pos];
			ww.Seek(pos ,SeekOrigin.Begin);
			ww.Read(b2 ,0 ,len - pos);
			ww.Close();
			return b2;
		}

		// 溢れたレコードを分割する
		public KyRec[] DivKyRec(byte[] buf ,ref string key1 ,ref string key2)
		{
			KyRec[] ret = new KyRec[2];

			// バッファを読み込み
			int n1 = 0;
			WsString twp = new WsString();
			MemoryStream ww = new MemoryStream(buf);
			StreamReader sr = new StreamReader(ww,enc);
			string ln;
			string lln = null;

			ln = sr.ReadLine();
			while(ln != null)
			{
				if(n1 != 0)
				{
					// The check runs before the current line is written, so line cdiv+1 becomes
					// the first line of the second buffer. A buffer of cdiv lines or fewer never
					// reaches this point, and ret[0] stays null.
					if(n1 == cdiv)
					{
						if(lln != null)
						{
							int p1 = lln.IndexOf("</dat>");
							// Substring(5, ...) skips the five characters of "<dat>" and keeps
							// everything up to "</dat>".
							key1 = lln.Substring(5,p1 - 5);
						}
						// 分割ファイル１
						ret[0] = new KyRec(0 ,0 ,twp.GetBuffer() ,this);
						twp = new WsString();
					}
				}
				twp.Write(ln + "\r\n");
				n1++;
				lln = ln;
				ln = sr.ReadLine();
			}
			if(lln != null)
			{
				int p1 = lln.IndexOf("</dat>");
				key2 = lln.Substring(5,p1 - 5);
			}
			sr.Close();

			// 分割ファイル２
			ret[1] = new KyRec(0 ,0 ,twp.GetBuffer() ,this);

			return ret;
		}

		// バッファをデバッグ出力
		public void WriteBufDebug(string fname,byte[] buf)
		{
			// FileMode.Create overwrites any existing file with the whole of buf.
			System.IO.FileStream fs =
				new System.IO.FileStream(fname ,System.IO.FileMode.Create ,System.IO.FileAccess.ReadWrite);
			fs.Write(buf ,0 ,buf.Length);
			fs.Close();
		}

		// 指定キーに溢れる所までバッファに書き込み
		public void UpdateKeyData(HTable ht,string tag,string dat,int id)
		{
			// The bucket file name comes from the tag with '/' replaced by '-'. For example, tag
			// "a/b" gives ...\table\keya-b.xml, which GetChildRec receives.
			string basename  = this.m_dn + "\\" + this.m_co + "\\" + this.m_table + "\\key" + tag.Replace('/','-') + ".xml";
			int cmpkey = -2;				// -１以下で大きい
			int atpos = ht.GetHsKeyNo(dat ,ref cmpkey ,1);
			int hsno2;
			// When GetHsKeyNo returns a value above -1 or exactly -2, cmpkey is used as the bucket
			// number. Any other result selects the last bucket, or -1 when hsidx is empty.
			if(atpos > -1)			// 等しい存在
			{
				hsno2 = cmpkey;
			}
			else
			{
				if(atpos == -2)			// 小さくて存在
				{
					hsno2 = cmpkey;
				}
				else					// １番目を超えて無し
				{
					hsno2 = -1;
					if(ht.hsidx.Count > 0)
					{
						hsno2 = ht.hsidx.Count - 1;
					}
				}
			}

			// hsno2 stays -1 only when the table has no buckets. In that case the else branch
			// creates a first bucket holding this single line.
			if(hsno2 > -1)
			{
				// 対象ファイルを読み込む
				KyRec keyrec = GetChildRec(basename ,ht ,hsno2);
				if(keyrec != null)
				{
					// データを書き込み直す
					WsString odt = new WsString();
					MemoryStream ww = new MemoryStream(keyrec.buf);
					StreamReader sr = new StreamReader(ww,enc);
					string line;
					int endp = 0;
					// Merges dat into lines that are already sorted. Smaller keys are copied as
					// they are, an equal key gets id through MakeLinePos, and the first larger key
					// has the new line written just before it. After the value is placed, dat
					// becomes null, so cmpkey is -1 and every remaining line is copied unchanged.
					// For example, keys "b","d" with dat "c" produce b, c, d, and endp ends at 3.
					for(line = sr.ReadLine();line != null;line = sr.ReadLine())
					{
						int p1 = line.IndexOf("</dat>");
						string kdat = line.Substring(5,p1 - 5);
						if(dat != null)
						{
							cmpkey = kdat.CompareTo(dat);			// 新データとの比較
						}
						else
						{
							cmpkey = -1;
						}
						if(cmpkey == 0)
						{
							line = MakeLinePos(line ,kdat ,id);
							odt.Write(line + "\r\n");
							dat = null;
							endp++;
						}
						else if(cmpkey < 0)				// 小さい
						{
							odt.Write(line + "\r\n");
							endp++;
						}
						else if(cmpkey > 0)				// 大きいので、ここで挿入
						{
							odt.Write("<dat>" + dat + "</dat><no>" + id + "</no>\r\n");
							endp++;

							dat = null;
							odt.Write(line + "\r\n");
							endp++;
						}
					}
					// A value larger than every line in the bucket is appended at the end. The
					// bucket key is raised to dat when it compared lower, so the key stays at
					// least as large as every line it holds.
					if(dat != null)						// 最後で未登録の場合
					{
						// キーの場合は書き直し
						HTable.HTableObj hto = (HTable.HTableObj)ht.hsidx[hsno2];
						if(hto.key.CompareTo(dat) == -1)	// 分割検索場合のみ、更新しているので、最大値に書き換える
						{
							hto.key = dat;
						}
						odt.Write("<dat>" + dat + "</dat><no>" + id + "</no>\r\n");
						endp++;
					}
					sr.Close();
					ww.Close();
					keyrec.buf = odt.GetBuffer();

					// 分割する
					if(endp >= (this.cdiv * 2))
					{
						// KyRecを分割
						string key1 = "";
						string key2 = "";
						KyRec[] krs = DivKyRec(keyrec.buf ,ref key1 ,ref key2);
						// 分割前のWkTableのキーを変更
						HTable.HTableObj hto = (HTable.HTableObj)ht.hsidx[hsno2];
						hto.key = key1;
						// 分割前のKyRec保存
						keyrec.buf = krs[0].buf;
						// 分割後のWkTableに追加
						ht.HTableAddObject(key2 ,krs[1]);
					}
				}
            }
			else
			{
				// 末尾に追加
				// ファイルを新規に作成
				// テーブルに追加
				WsString twp = new WsString();
				twp.Write("<dat>" + dat + "</dat><no>" + id + "</no>\r\n");
				KyRec krec = new KyRec(0 ,0 ,twp.GetBuffer() ,this);
				ht.HTableAddObject(dat ,krec);
			}
		}

		// キー情報更新
		public void UpdateKey(MemInfo mi , int flg, string xdat ,string txt ,string actxt
			,Hashtable sht)
		{
			// The first id passed in while m_minpos is -1 becomes m_minpos. The KeyDoc calls also
			// receive it.
			if(m_minpos == -1)
			{
				m_minpos = mi.id;
			}
			string[] ss = null;
			if(m_mkey != "")
			{
				// Entry i of m_mkey is matched with slot i of whichever key array is loaded. Only
				// one kind of key structure is used per call: m_keyindex if present, otherwise
				// m_hkey, otherwise m_keydoc. A field holding several values separated by tabs is
				// indexed once for each value.
				ss = m_mkey.Split(',');
				for(int i = 0;i < ss.Length;i++)
				{
					string[] s1 = ss[i].Split(':');
					if(m_keyindex != null)
					{
						if((m_keyindex[i] != null) && (m_keyindex[i].m_keytype == 0))
						{
							string dt = GetDataFromXml(s1[0] ,mi.txt);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										string[] codat = od.Split('\t');
										for(int j2 = 0;j2 < codat.Length;j2++)
										{
											this.m_keyindex[i].DeleteKeyData(codat[j2] ,mi.id);
										}
										if(dt != null && dt != "")
										{
											string[] cdat = dt.Split('\t');
											for(int j2 = 0;j2 < cdat.Length;j2++)
											{
												this.m_keyindex[i].UpdateKeyData(cdat[j2] ,mi.id);
											}
										}
									}
								}
								else
								{
									if(dt != null && dt != "")
									{
										string[] cdat = dt.Split('\t');
										for(int j2 = 0;j2 < cdat.Length;j2++)
										{
											this.m_keyindex[i].UpdateKeyData(cdat[j2] ,mi.id);
										}
									}
								}
							}
						}
					}
					else if (m_hkey != null)
					{
						if(m_hkey[i] != null)
						{
							string dt = GetDataFromXml(s1[0] ,mi.txt);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										string[] codat = od.Split('\t');
										for(int j2 = 0;j2 < codat.Length;j2++)
										{
											if(codat[j2] != "")			// "" だけはキーに登録しない
												DeleteKeyData(this.m_hkey[i] ,s1[0] ,codat[j2] ,mi.id);
										}
									}
								}
								// In this branch new values are added whenever the field exists,
								// even if they are unchanged. Adding again is harmless, because
								// MakeLinePos does not repeat an id already in the list. Empty
								// parts are skipped one by one.
								if(dt != null)
								{
									foreach (string cdat in dt.Split('\t'))
									{
										if(cdat != "")			// "" だけはキーに登録しない
											UpdateKeyData(this.m_hkey[i] ,s1[0] ,cdat ,mi.id);
									}
								}
							}
						}
					}
					else if (m_keydoc != null)
					{
						if(m_keydoc[i] != null)
						{
							m_keydoc[i].m_minpos = m_minpos;
							// KeyDoc entries, unlike the m_hkey branch, pass every tab-separated
							// part on, including empty strings.
							if(m_keydoc[i].m_keytype == 0)			// 文字列のみの対応とする
							{
								string dt = GetDataFromXml(s1[0] ,mi.txt);
								{
									if(xdat != null)
									{
										string od = GetDataFromXml(s1[0] ,xdat);
										// 値が存在してレコードと違うとき、前の値を消して置く
										if(od != null && dt != od)
										{
											string[] codat = od.Split('\t');
											for(int j2 = 0;j2 < codat.Length;j2++)
											{
												m_keydoc[i].DeleteKeyData(codat[j2] ,mi.id ,m_minpos ,0);
											}
											if(dt != null)
											{
												string[] cdat = dt.Split('\t');
												for(int j2 = 0;j2 < cdat.Length;j2++)
												{
													m_keydoc[i].UpdateKeyData(cdat[j2] ,mi.id ,m_minpos ,0);
												}
											}
										}
									}
									else
									{
										if(dt != null)
										{
											string[] cdat = dt.Split('\t');
											for(int j2 = 0;j2 < cdat.Length;j2++)
											{
												m_keydoc[i].UpdateKeyData(cdat[j2] ,mi.id ,m_minpos ,0);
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

		// キー情報更新
		public void UpdateKey(BinaryInfo bi , int flg, string[] xdat ,string txt ,string actxt
			,Hashtable sht)
		{
			// Follows the same steps as the MemInfo overload, but reads the new value from bi.dat
			// and the old one from an array of strings. The m_hkey branch again adds the current
			// values even when they have not changed.
			if(m_minpos == -1)
			{
				m_minpos = bi.id;
			}
			string[] ss = null;
			if(m_mkey != "")
			{
				ss = m_mkey.Split(',');
				for(int i = 0;i < ss.Length;i++)
				{
					string[] s1 = ss[i].Split(':');
					if(m_keyindex != null)
					{
						if((m_keyindex[i] != null) && (m_keyindex[i].m_keytype == 0))
						{
							string dt = GetDataFromXml(s1[0] ,bi.dat);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										foreach (string codat in od.Split('\t'))
										{
											this.m_keyindex[i].DeleteKeyData(codat ,bi.id);
										}
										if(dt != null && dt != "")
										{
											foreach (string cdat in dt.Split('\t'))
											{
												this.m_keyindex[i].UpdateKeyData(cdat ,bi.id);
											}
										}
									}
								}
								else
								{
									if(dt != null && dt != "")
									{
										foreach (string cdat in dt.Split('\t'))
										{
											this.m_keyindex[i].UpdateKeyData(cdat ,bi.id);
										}
									}
								}
							}
						}
					}
					else if (m_hkey != null)
					{
						if(m_hkey[i] != null)
						{
							string dt = GetDataFromXml(s1[0] ,bi.dat);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										foreach (string codat in od.Split('\t'))
										{
											if(codat != "")			// "" だけはキーに登録しない
												DeleteKeyData(this.m_hkey[i] ,s1[0] ,codat ,bi.id);
										}
									}
								}
								if(dt != null)
								{
									foreach (string cdat in dt.Split('\t'))
									{
										if(cdat != "")			// "" だけはキーに登録しない
											UpdateKeyData(this.m_hkey[i] ,s1[0] ,cdat ,bi.id);
									}
								}
							}
						}
					}
					else if (m_keydoc != null)
					{
						if(m_keydoc[i] != null)
						{
							m_keydoc[i].m_minpos = m_minpos;
							if(m_keydoc[i].m_keytype == 0)			// 文字列のみの対応とする
							{
								string dt = GetDataFromXml(s1[0] ,bi.dat);
								{
									if(xdat != null)
									{
										string od = GetDataFromXml(s1[0] ,xdat);
										// 値が存在してレコードと違うとき、前の値を消して置く
										if(od != null && dt != od)
										{
											foreach (string codat in od.Split('\t'))
											{
												m_keydoc[i].DeleteKeyData(codat ,bi.id ,m_minpos ,0);
											}
											if(dt != null)
											{
												foreach (string cdat in dt.Split('\t'))
												{
													m_keydoc[i].UpdateKeyData(cdat ,bi.id ,m_minpos ,0);
												}
											}
										}
									}
									else
									{
										if(dt != null)
										{
											foreach (string cdat in dt.Split('\t'))
											{
												m_keydoc[i].UpdateKeyData(cdat ,bi.id ,m_minpos ,0);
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

		// 属性文字列と属性文字列テーブルからテキストデータを取得
		public string GetText(string sdo ,string[][] sdotxt)
		{
			// Concatenates the second column of every row whose first column StringUtil.IsAttrs
			// accepts for sdo. A null or empty sdo selects all rows. For example, rows {"a","X"}
			// and {"b","Y"} with empty sdo give "XY".
			WsString twp = new WsString();
			for(int i = 0;i < sdotxt.Length;i++)
			{
				if(sdo == null || sdo == "" || StringUtil.IsAttrs(sdo ,sdotxt[i][0]))
				{
					twp.Write(sdotxt[i][1]);
				}
			}
			string ret = twp.GetString();
			return ret;
		}

		// キー情報更新
		public void UpdateKey(BinaryInfo bi , int flg, string[] xdat
			,string[][] sdotxt ,string[][] paths ,Hashtable sht)
		{
			// Same as the previous BinaryInfo overload, except in the m_hkey branch: when old text
			// is given, adding happens only if the value changed, and the new parts are taken from
			// an empty array when the field is absent.
			if(m_minpos == -1)
			{
				m_minpos = bi.id;
			}
			string[] ss = null;
			if(m_mkey != "")
			{
				ss = m_mkey.Split(',');
				for(int i = 0;i < ss.Length;i++)
				{
					string[] s1 = ss[i].Split(':');
					if(m_keyindex != null)
					{
						if((m_keyindex[i] != null) && (m_keyindex[i].m_keytype == 0))
						{
							string dt = GetDataFromXml(s1[0] ,bi.dat);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										string[] codat = od.Split('\t');
										for(int j2 = 0;j2 < codat.Length;j2++)
										{
											this.m_keyindex[i].DeleteKeyData(codat[j2] ,bi.id);
										}
										if(dt != null && dt != "")
										{
											string[] cdat = dt.Split('\t');
											for(int j2 = 0;j2 < cdat.Length;j2++)
											{
												this.m_keyindex[i].UpdateKeyData(cdat[j2] ,bi.id);
											}
										}
									}
								}
								else
								{
									if(dt != null && dt != "")
									{
										string[] cdat = dt.Split('\t');
										for(int j2 = 0;j2 < cdat.Length;j2++)
										{
											this.m_keyindex[i].UpdateKeyData(cdat[j2] ,bi.id);
										}
									}
								}
							}
						}
					}
					else if (m_hkey != null)
					{
						if(m_hkey[i] != null)
						{
							string dt = GetDataFromXml(s1[0] ,bi.dat);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										string[] codat = od.Split('\t');
										for(int j2 = 0;j2 < codat.Length;j2++)
										{
											if(codat[j2] != "")			// "" だけはキーに登録しない
												DeleteKeyData(this.m_hkey[i] ,s1[0] ,codat[j2] ,bi.id);
										}
										// A missing field gives an empty array, so the old values
										// are removed and nothing is added.
										string[] cdat = (dt != null) ? dt.Split('\t') : new string[0];
										for(int j2 = 0;j2 < cdat.Length;j2++)
										{
											if(cdat[j2] != "")			// "" だけはキーに登録しない
												UpdateKeyData(this.m_hkey[i] ,s1[0] ,cdat[j2] ,bi.id);
										}
									}
								}
								else
								{
									string[] cdat = (dt != null) ? dt.Split('\t') : new string[0];
									for(int j2 = 0;j2 < cdat.Length;j2++)
									{
										if(cdat[j2] != "")			// "" だけはキーに登録しない
											UpdateKeyData(this.m_hkey[i] ,s1[0] ,cdat[j2] ,bi.id);
									}
								}
							}
						}
					}
					else if (m_keydoc != null)
					{
						if(m_keydoc[i] != null)
						{
							m_keydoc[i].m_minpos = m_minpos;
							if(m_keydoc[i].m_keytype == 0)			// 文字列のみの対応とする
							{
								string dt = GetDataFromXml(s1[0] ,bi.dat);
								{
									if(xdat != null)
									{
										string od = GetDataFromXml(s1[0] ,xdat);
										// 値が存在してレコードと違うとき、前の値を消して置く
										if(od != null && dt != od)
										{
											string[] codat = od.Split('\t');
											for(int j2 = 0;j2 < codat.Length;j2++)
											{
												m_keydoc[i].DeleteKeyData(codat[j2] ,bi.id ,m_minpos ,0);
											}
											if(dt != null)
											{
												string[] cdat = dt.Split('\t');
												for(int j2 = 0;j2 < cdat.Length;j2++)
												{
													m_keydoc[i].UpdateKeyData(cdat[j2] ,bi.id ,m_minpos ,0);
												}
											}
										}
									}
									else
									{
										if(dt != null)
										{
											string[] cdat = dt.Split('\t');
											for(int j2 = 0;j2 < cdat.Length;j2++)
											{
												m_keydoc[i].UpdateKeyData(cdat[j2] ,bi.id ,m_minpos ,0);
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

		// キー情報更新
		public void UpdateKey(MemInfo mi , int flg, string xdat
			,string[][] sdotxt ,Hashtable sht)
		{
			// Uses the same m_hkey rule as the overload above it. In the m_keyindex branch,
			// however, only null is excluded, so an empty field string is still passed on as one
			// empty key value.
			if(m_minpos == -1)
			{
				m_minpos = mi.id;
			}
			string[] ss = null;
			if(m_mkey != "")
			{
				ss = m_mkey.Split(',');
				for(int i = 0;i < ss.Length;i++)
				{
					string[] s1 = ss[i].Split(':');
					if(m_keyindex != null)
					{
						if((m_keyindex[i] != null) && (m_keyindex[i].m_keytype == 0))
						{
							string dt = GetDataFromXml(s1[0] ,mi.txt);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										string[] codat = od.Split('\t');
										for(int j2 = 0;j2 < codat.Length;j2++)
										{
											this.m_keyindex[i].DeleteKeyData(codat[j2] ,mi.id);
										}
										if(dt != null)
										{
											string[] cdat = dt.Split('\t');
											for(int j2 = 0;j2 < cdat.Length;j2++)
											{
												this.m_keyindex[i].UpdateKeyData(cdat[j2] ,mi.id);
											}
										}
									}
								}
								else
								{
									if(dt != null)
									{
										string[] cdat = dt.Split('\t');
										for(int j2 = 0;j2 < cdat.Length;j2++)
										{
											this.m_keyindex[i].UpdateKeyData(cdat[j2] ,mi.id);
										}
									}
								}
							}
						}
					}
					else if (m_hkey != null)
					{
						if(m_hkey[i] != null)
						{
							string dt = GetDataFromXml(s1[0] ,mi.txt);
							{
								if(xdat != null)
								{
									string od = GetDataFromXml(s1[0] ,xdat);
									// 値が存在してレコードと違うとき、前の値を消して置く
									if(od != null && dt != od)
									{
										string[] codat = od.Split('\t');
										for(int j2 = 0;j2 < codat.Length;j2++)
										{
											if(codat[j2] != "")			// "" だけはキーに登録しない
												DeleteKeyData(this.m_hkey[i] ,s1[0] ,codat[j2] ,mi.id);
										}
										string[] cdat = (dt != null) ? dt.Split('\t') : new string[0];
										for(int j2 = 0;j2 < cdat.Length;j2++)
										{
											if(cdat[j2] != "")			// "" だけはキーに登録しない
												UpdateKeyData(this.m_hkey[i] ,s1[0] ,cdat[j2] ,mi.id);
										}
									}
								}
								else
								{
									string[] cdat = (dt != null) ? dt.Split('\t') : new string[0];
									for(int j2 = 0;j2 < cdat.Length;j2++)
									{
										if(cdat[j2] != "")			// "" だけはキーに登録しない
											UpdateKeyData(this.m_hkey[i] ,s1[0] ,cdat[j2] ,mi.id);
									}
								}
							}
						}
					}
					else if (m_keydoc != null)
					{
						if(m_keydoc[i] != null)
						{
							m_keydoc[i].m_minpos = m_minpos;
							if(m_keydoc[i].m_keytype == 0)			// 文字列のみの対応とする
							{
								string dt = GetDataFromXml(s1[0] ,mi.txt);
								{
									if(xdat != null)
									{
										string od = GetDataFromXml(s1[0] ,xdat);
										// 値が存在してレコードと違うとき、前の値を消して置く
										if(od != null && dt != od)
										{
											string[] codat = od.Split('\t');
											for(int j2 = 0;j2 < codat.Length;j2++)
											{
												m_keydoc[i].DeleteKeyData(codat[j2] ,mi.id ,m_minpos ,0);
											}
											if(dt != null)
											{
												string[] cdat = dt.Split('\t');
												for(int j2 = 0;j2 < cdat.Length;j2++)
												{
													m_keydoc[i].UpdateKeyData(cdat[j2] ,mi.id ,m_minpos ,0);
												}
											}
										}
									}
									else
									{
										if(dt != null)
										{
											string[] cdat = dt.Split('\t');
											for(int j2 = 0;j2 < cdat.Length;j2++)
											{
												m_keydoc[i].UpdateKeyData(cdat[j2] ,mi.id ,m_minpos ,0);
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


		// __end__
	}
}
