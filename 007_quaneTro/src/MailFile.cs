/*
 * Parses raw internet mail text into fields and attachments, builds outgoing MIME messages, and
 * runs POP3 and SMTP sessions over one TcpClient that can be wrapped in an SslStream. RecMail
 * splits a message into lines, unfolds and decodes the top headers in GetHeaders, and then either
 * decodes a single body with GetBodys or walks multipart sections through GetBoundarys,
 * GetBHeaders and GetBBody, filling body, html and the attachment list. The outer class keeps the
 * socket, the two streams and m_ssl as shared state, so Open must succeed before any other
 * protocol method is called. Sending follows SendStart, then SendMail repeated until it returns
 * false, then SendEnd. Receiving uses ReadStart, ReadMail in a loop and ReadEnd, or the single
 * ReadAllMail call.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Collections;

namespace quaneTro
{
	// メールファイルクラス
	public class MailFile
	{
		// 受信メール情報クラス
		public class MailInfo
		{
			/// <summary>
			/// Set by GetMailInfo from the first UIDL column; it is the number sent with TOP, RETR
			/// and DELE.
			/// </summary>
			public int m_no = -1;  // メール番号
			/// <summary>
			/// Second UIDL column, the server's unique id for the message.
			/// </summary>
			public string m_messageid = ""; // メールID
			/// <summary>
			/// Octet count from the LIST reply, looked up by m_no.
			/// </summary>
			public int m_size = -1; // サイズ
			/// <summary>
			/// Raw RETR reply bytes, including the status line and terminator, stored by ReadMail
			/// or ReadAllMail.
			/// </summary>
			public byte[] m_buf = null; // バッファ
			public int m_type = 0; // タイプ
			public int m_error = -1; // エラー数
			public int m_rdat = 1; // 日付
			public string m_rdate = ""; // 日付文字列
			public int m_check = -1; // チェック値
			public string m_from = ""; // 送信者
			public string m_subject = ""; // 件名
		}

		// 添付ファイル一時保管情報クラス
		public class TempFileRec
		{
			/// <summary>
			/// Attachment name: decoded from the part headers when parsing, MIME-encoded into name
			/// and filename when sending.
			/// </summary>
			public string fname = ""; // ファイル名
			/// <summary>
			/// Decoded attachment bytes; null when the part was empty or used an encoding other
			/// than base64 or quoted-printable. MakeSendMailData needs it non-null.
			/// </summary>
			public byte[] tdat = null; // データ
		}

		// 受信メールクラス
		public class RecMail
		{
			/// <summary>
			/// Whole message text as handed to RecMailFunc.
			/// </summary>
			public string org = ""; // メールデータ
			/// <summary>
			/// Message-ID value with its angle brackets stripped.
			/// </summary>
			public string mid = ""; // ユニーク番号
			public string fid = ""; // 送信先ユニーク番号
			public string subject = ""; // メール件名
			public string from = ""; // 送信者
			/// <summary>
			/// From value before MIME decoding; from holds the decoded form.
			/// </summary>
			public string orgfrom = ""; // 送信者（変換前）
			public string to = ""; // 宛先
			public string cc = ""; // CC
			public string body = ""; // メール本文
			public string html = ""; // HTML本文
			public string date = ""; // 受信日時
			public string date1 = ""; // 現在日付
			public string inreplyto = ""; // 変信記録用ユニーク番号
			public string replyto = ""; // 返信先
			public string xpriority = ""; // 優先度
			public string sender = ""; // 送信者
			public string mailer = ""; // メーラー
			public string myureply = ""; // 返信記録用ユニーク番号
			public string myuans = ""; // 開封通知
			/// <summary>
			/// Set when the top Content-Type or any text/html part mentions html.
			/// </summary>
			public bool typehtml = false; // HTML扱いフラグ
			public ArrayList references = new ArrayList(); // 参照関係
			public string m_uid = ""; // サーバメールID
			/// <summary>
			/// One TempFileRec per attachment part found by GetBBody.
			/// </summary>
			public ArrayList tar = new ArrayList(); // 添付ファイル
			public int result = 0; // 送信結果
			/// <summary>
			/// Unfolded top header lines, with decoded From, To and Subject values put back in;
			/// null when no blank line ends the header block.
			/// </summary>
			public ArrayList m_header = new ArrayList(); // ヘッダ内容

			// コンストラクタ
			public RecMail()
			{
			}

			/// <summary>
			/// Parses the message at once; both argument forms end in RecMailFunc.
			/// </summary>
			public RecMail(string msg)
			{
				RecMailFunc(msg, 0);
			}
			public RecMail(string msg, int bflg)
			{
				RecMailFunc(msg, bflg);
			}

			/// <summary>
			/// Walks lines until the first empty one, which ends the header block, and compares the
			/// first space-separated token, colon included, case-insensitively with headcmd. On a
			/// match it returns the named parameter from that line, else "". Continuation lines are
			/// not joined here, so only parameters on the header's first physical line are seen.
			/// </summary>
			public string GetHeaderValue(StringUtil su, ArrayList llines, string headcmd, string param)
			{
				headcmd = headcmd.ToLower();
				for (int i = 0; i < llines.Count; i++)
				{
					string ss = (string)llines[i];
					if (ss == "") return "";
					string[] items = ss.Split(' ');
					if (items[0].ToLower() ==  headcmd) {
						string iss = su.GetTagValueIgnoreCase(ss, param);
						return iss;
					}
				}
				return "";
			}

			/// <summary>
			/// Buffers header lines in hbuf until the first empty line, then turns each buffered
			/// header into a field and a line of the returned list. m is set to the index just past
			/// that empty line. The loop never looks at the last line, and null is returned if no
			/// empty line comes before it.
			/// </summary>
			public ArrayList GetHeaders(ArrayList llines, ref int m, ref string boundary, ref string charset, ref string tenc)
			{
				ArrayList hs = new ArrayList();
				ArrayList hbuf = new ArrayList();
				StringUtil su = new StringUtil();
				// The charset is read up front because From, To, Cc and Subject are decoded with
				// it even when Content-Type comes after them.
				string orgcharset = GetHeaderValue(su, llines, "Content-Type:", "charset");
				m = 0;
				for (; m < llines.Count - 1; m++)
				{
					string buf = (string)llines[m];
					if (buf == "")
					{
						string ss = "";
						for (int i = 0; i < hbuf.Count; i++)
						{
							buf = (string)hbuf[i];
							if (buf != "")
							{
								string[] items = buf.Split(' ');
								items[0] = items[0].ToLower();
								if (items[0].ToLower() == "message-id:")
								{
									// 12 skips "Message-ID: ", eleven characters plus the space.
									mid = buf.Substring(12).Replace("<", "").Replace(">", "");
									ss = buf;
								}
								else if (items[0].ToLower() == "from:")
								{
									// "From:" alone is 5 characters, so anything longer has a
									// value from index 6 on.
									if (buf.Length > 5)
									{
										orgfrom = buf.Substring(6);
										from = su.FromMimeString(orgfrom, orgcharset); // ユニコードも変換
										// The returned line keeps the original header name and
										// puts the decoded address after it.
										ss = buf.Substring(0, 6) + from;
									}
									else
									{
										orgfrom = ""; from = ""; ss = buf;
									}
								}
								else if (items[0].ToLower() == "to:")
								{
									// 4 skips "To: "; an empty "To:" line of length 3 would throw
									// here.
									to = buf.Substring(4);
									to = su.FromMimeString(to, orgcharset);
									ss = buf.Substring(0, 4) + to;
								}
								else if (items[0].ToLower() == "cc:")
								{
									if (items.Length > 1)
									{
										cc = buf.Substring(4);
										cc = su.FromMimeString(cc, orgcharset);
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "subject:")
								{
									if (buf.Length > 8)
									{
										// "Subject: " is 9 characters; the length check above lets
										// a bare "Subject:" through as an empty subject.
										subject = buf.Substring(9);
										subject = su.FromMimeString(subject, orgcharset);
										ss = buf.Substring(0, 9) + subject;
									}
									else
									{
										subject = ""; ss = buf;
									}
								}
								else if (items[0] == "content-type:")
								{
									if (items.Length > 1)
									{
										// Only the top-level boundary and charset are kept; a
										// non-empty boundary later sends parsing to GetBoundarys.
										boundary = su.GetTagValueIgnoreCase(buf, "Boundary");
										charset = su.GetTagValueIgnoreCase(buf, "charset");
										if (items[1].ToLower().IndexOf("html") > -1)
											typehtml = true;
									}
									ss = buf;
								}
								else if (items[0] == "content-transfer-encoding:")
								{
									if (items.Length > 1)
									{
										// Stored lowercased so GetBodys can compare it with
										// "base64", "quoted-printable" and "7bit".
										tenc = items[1].ToLower();
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "date:")
								{
									if (items.Length > 1)
									{
										// 6 skips "Date: "; ToSysDate converts the rest.
										date = su.ToSysDate(buf.Substring(6));
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "in-reply-to:")
								{
									if (items.Length > 1)
									{
										// 13 skips "In-Reply-To: " before the brackets are
										// removed.
										inreplyto = buf.Substring(13).Replace("<", "").Replace(">", "");
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "reply-to:")
								{
									if (items.Length > 1)
									{
										// Only the first word after the name is kept, so a display
										// name followed by an address keeps just its first word.
										replyto = items[1];
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "x-priority:")
								{
									if (items.Length > 1)
									{
										xpriority = items[1];
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "x-msmail-priority:")
								{
									if (items.Length > 1)
									{
										xpriority = items[1];
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "sender:")
								{
									if (items.Length > 1)
									{
										sender = items[1];
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "x-mailer:")
								{
									if (items.Length > 1)
									{
										// 10 skips "X-Mailer: ".
										mailer = buf.Substring(10);
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "x-myumail-reply:")
								{
									if (items.Length > 1)
									{
										myureply = buf.Substring(17).Replace("<", "").Replace(">", "");
									}
									ss = buf;
								}
								else if (items[0].ToLower() == "disposition-notification-to:")
								{
									if (buf.Length > 28)
									{
										// 29 skips the 28-character header name and the space
										// after it.
										myuans = buf.Substring(29);
									}
									ss = buf;
								}
								else
									ss = buf;
							}
							else
								ss = "";
							// Empty buffered entries are written to the list as "".
							hs.Add(ss);
						}
						// Moves m past the blank separator so the body starts on the next line.
						m++;
						return hs;
					}
					// A line starting with space or tab continues the previous header and is
					// joined to it with one space. For example, "Subject: a" followed by "\tb"
					// becomes "Subject: a b".
					if (buf[0] == ' ' || buf[0] == '\t')
					{
						string ss = (string)hbuf[hbuf.Count - 1];
						ss = ss + " " + buf.Substring(1);
						hbuf[hbuf.Count - 1] = ss;
					}
					else
					{
						hbuf.Add(buf);
					}
				}
				return null;
			}

			/// <summary>
			/// Joins lines from m with CRLF, dropping the final line if it is the "." POP
			/// terminator, then decodes the text. base64 and quoted-printable become bytes, 7bit is
			/// re-encoded, and the bytes are read back with the charset. With no charset, with
			/// us-ascii or with another encoding, the joined text is returned as it is.
			/// </summary>
			public string GetBodys(ArrayList llines, int m, string tenc, string charset)
			{
				StringUtil su = new StringUtil();
				WsString wstr = new WsString();
				for (;m < llines.Count;m++)
				{
					string buf = (string)llines[m];
					if (m == llines.Count - 1)
					{
						if (buf != ".")
							wstr.Write(buf + "\r\n");
					}
					else
						wstr.Write(buf + "\r\n");
				}
				string stxt = wstr.GetString();
				if (stxt != "")
				{
					if (charset != "")
					{
						if (charset != "us-ascii")
						{
							byte[] buf = null;
							// Convert.FromBase64String skips the CRLFs added above. For example,
							// "aGk=\r\n" with charset utf-8 gives the bytes of "hi" and then the
							// string "hi".
							if (tenc == "base64")
								buf = Convert.FromBase64String(stxt);
							else if (tenc == "quoted-printable")
							{
								buf = su.ConvertQuotedPrintable(stxt);
							}
							else if (tenc == "7bit")
							{
								// For 7bit the text goes through the charset's encoder and decoder
								// and is not otherwise transformed.
								buf = Encoding.GetEncoding(charset).GetBytes(stxt);
							}
							// バイナリ変換
							if (buf != null)
							{
								stxt = Encoding.GetEncoding(charset).GetString(buf);
							}
						}
					}
				}
				return stxt;
			}

			/// <summary>
			/// Appends every following line that starts with tab or space, each after one space,
			/// and moves i past them so the caller's loop skips them. It stops at an empty line, a
			/// non-continuation line or the end of the list. For example, lines "Content-Type:
			/// multipart/mixed;" and "\tboundary=\"b\"" with i 0 give " \tboundary=\"b\"", and i
			/// becomes 1.
			/// </summary>
			public string CheckNextLine(ArrayList blines, ref int i)
			{
				string hstr = "";
				int rend = 0;
				while (rend == 0)
				{
					if (i + 1 < blines.Count)
					{
						string tstr = (string)blines[i + 1];
						if (tstr != "")
						{
							if (tstr[0] == '\t' || tstr[0] == ' ')
							{
								hstr = hstr + " " + tstr;
								i++;
							}
							else
								rend = 1;
						}
						else
							rend = 1;
					}
					else
						rend = 1;
				}
				return hstr;
			}

			/// <summary>
			/// Reads the header lines of one multipart section and returns the index of its first
			/// body line, one past the blank line, or -1 when there is no blank line. Only
			/// Content-Type picks up folded continuation lines. Out values stay untouched when a
			/// header is missing, so callers pass in "".
			/// </summary>
			public int GetBHeaders(ArrayList blines, ref string boundary, ref string contenttype,
				ref string charset, ref string name, ref string filename, ref string tenc)
			{
				StringUtil su = new StringUtil();
				for (int i = 0; i < blines.Count; i++)
				{
					string bb = (string)blines[i];
					if (bb == "")
					{
						return (i + 1);
					}
					string[] items = bb.Split(' ');
					items[0] = items[0].ToLower();
					if (items[0] == "content-type:")
					{
						string hstr = CheckNextLine(blines, ref i);
						bb = bb + hstr;
						// The media type token is kept with any trailing ";" (for example
						// "text/plain;"); GetBBody matches it by prefix, so the semicolon does no
						// harm.
						contenttype = items[1].ToLower();
						boundary = su.GetTagValueIgnoreCase(bb, "Boundary");
						charset = su.GetTagValueIgnoreCase(bb, "charset");
						name = su.GetTagValueIgnoreCase(bb, "name");
						if (name != "")
						{
							// Part names are decoded with an empty charset argument, unlike top
							// headers, which use the message charset.
							name = su.FromMimeString(name, "");
						}
					}
					else if (items[0] == "content-disposition:")
					{
						filename = su.GetTagValueIgnoreCase(bb, "filename");
						if (filename != "")
						{
							filename = su.FromMimeString(filename, "");
						}
					}
					else if (items[0] == "content-transfer-encoding:")
					{
						tenc = items[1].ToLower();
					}
				}
				return -1;
			}

			/// <summary>
			/// Joins the section's body lines from bm with CRLF and decodes them the same way
			/// GetBodys does, using tenc and charset. Both bh values take the same steps. Unlike
			/// GetBodys no "." line is removed, since a section ends at the next boundary line.
			/// </summary>
			public string GetPlain(StringUtil su, ArrayList blines, int bm, string tenc, string charset, int bh)
			{
				WsString wstr = new WsString();
				for (int i = bm; i < blines.Count; i++)
				{
					string buf = (string)blines[i];
					wstr.Write(buf + "\r\n");
				}
				string stxt = wstr.GetString();
				if (stxt != "")
				{
					// テキスト部
					if (bh == 0)
					{
						if (charset != "")
						{
							if (charset != "us-ascii")
							{
								byte[] buf = null;
								if (tenc == "base64")
									buf = Convert.FromBase64String(stxt);
								else if (tenc == "quoted-printable")
								{
									buf = su.ConvertQuotedPrintable(stxt);
								}
								else if (tenc == "7bit")
								{
									buf = Encoding.GetEncoding(charset).GetBytes(stxt);
								}
								// バイナリ変換
								if (buf != null)
								{
									stxt = Encoding.GetEncoding(charset).GetString(buf);
								}
							}
						}
					}
					// Htmlテキスト部
					else
					{
						if (charset != "")
						{
							if (charset != "us-ascii")
							{
								byte[] buf = null;
								if (tenc == "base64")
									buf = Convert.FromBase64String(stxt);
								else if (tenc == "quoted-printable")
								{
									buf = su.ConvertQuotedPrintable(stxt);
								}
								else if (tenc == "7bit")
								{
									buf = Encoding.GetEncoding(charset).GetBytes(stxt);
								}
								// バイナリ変換
								if (buf != null)
								{
									stxt = Encoding.GetEncoding(charset).GetString(buf);
								}
							}
						}
					}
				}
				return stxt;
			}

			/// <summary>
			/// Collects the section's lines from bm, joined with CRLF, and decodes them into
			/// tfr.tdat. Only quoted-printable and base64 are decoded; other encodings and empty
			/// content leave tdat null. The trailing blank line before the boundary does not
			/// disturb base64 decoding.
			/// </summary>
			public MailFile.TempFileRec GetAttachment(StringUtil su, ArrayList blines, int bm, string name,
				string tenc)
			{
				MailFile.TempFileRec tfr = new TempFileRec();
				tfr.fname = name;
				WsString wstr = new WsString();
				for (int i = bm; i < blines.Count; i++)
				{
					string buf = (string)blines[i];
					wstr.Write(buf + "\r\n");
				}
				string ss = wstr.GetString();
				if (ss != "")
				{
					if (tenc == "quoted-printable")
					{
						tfr.tdat = su.ConvertQuotedPrintable(ss);
					}
					else if (tenc == "base64")
					{
						tfr.tdat = Convert.FromBase64String(ss);
					}
				}
				else
					tfr.tdat = null;
				return tfr;
			}

			/// <summary>
			/// Routes one section by its media type. multipart recurses into GetBoundarys with the
			/// section's own boundary. A type with no slash, including "" when Content-Type is
			/// missing, or a plain subtype sets body. html sets html. Anything else becomes an
			/// attachment only when a name or filename exists, with name preferred. A later plain
			/// or html section overwrites an earlier one, and a text/plain section with a filename
			/// is read as body.
			/// </summary>
			public void GetBBody(StringUtil su, ArrayList blines, int bm, string bboundary, string contenttype,
				string bcharset, string name, string filename, string tenc)
			{
				string ss = contenttype;
				string[] items = ss.Split('/');
				// マルチパート
				if (items[0].IndexOf("multipart") == 0)
				{
					// バウンダリ取得
					GetBoundarys(su, blines, bm, blines.Count, bboundary, bcharset);
				}
				// テキスト
				else if (items.Length < 2 || items[1].IndexOf("plain") == 0)
				{
					body = GetPlain(su, blines, bm, tenc, bcharset, 0);
				}
				// HTMLテキスト
				else if (items[1].IndexOf("html") == 0)
				{
					html = GetPlain(su, blines, bm, tenc, bcharset, 1);
					typehtml = true;
				}
				// 添付ファイル
				else if (name != "" || filename != "")
				{
					MailFile.TempFileRec tfr = GetAttachment(su, blines, bm, name != "" ? name : filename, tenc);
					tar.Add(tfr);
				}
			}

			/// <summary>
			/// Until the first "--boundary" line blines is null, so preamble lines are dropped.
			/// Each later delimiter hands the collected section to GetBHeaders and GetBBody and
			/// clears the list, and the closing "--boundary--" hands over the last section. cnt
			/// bounds the scan. For example, lines "x", "--b", "Content-Type: text/plain", "",
			/// "hi", "--b--" give body "hi\r\n": GetBHeaders returns 2 and GetPlain joins the rest.
			/// </summary>
			public void GetBoundarys(StringUtil su, 
				ArrayList llines, int m, int cnt, string boundary, string charset)
			{

				ArrayList blines = null;
				for (; m < cnt; m++)
				{
					string buf = (string)llines[m];
					if (buf == "--" + boundary)
					{
						if (blines == null)
						{
							blines = new ArrayList();
						}
						else
						{
							// boundaryまでの解析し直し
							string bboundary = "";
							string contenttype = "";
							string bcharset = "";
							string name = "";
							string filename = "";
							string tenc = "";
							// A section without a blank line after its headers returns -1 and is
							// skipped.
							int bm = GetBHeaders(blines, ref bboundary, ref contenttype, ref bcharset, ref name, ref filename, ref tenc);
							if (bm > -1)
							{
								// Base64の場合は、コンバートする
								GetBBody(su,
									blines, bm, bboundary, contenttype, bcharset, name, filename, tenc);

							}
							blines.Clear();
						}
					}
					else if (buf == "--" + boundary + "--")
					{
						if (blines != null)
						{
							// boundaryまでの解析し直し
							string bboundary = "";
							string contenttype = "";
							string bcharset = "";
							string name = "";
							string filename = "";
							string tenc = "";
							int bm = GetBHeaders(blines, ref bboundary, ref contenttype, ref bcharset, ref name, ref filename, ref tenc);
							if (bm > -1)
							{
								// Base64の場合は、コンバートする
								GetBBody(su,
									blines, bm, bboundary, contenttype, bcharset, name, filename, tenc);
							}
						}
					}
					else
					{
						if (buf == "")
						{
							if (blines != null)
								blines.Add(buf);
						}
						else
						{
							if (blines != null)
								blines.Add(buf);
						}
					}
				}

			}

			// メールデータ読み込み
			public void RecMailFunc(string msg, int bflg)
			{
				// Resets the main text fields before parsing. cc, html, tar and the other fields
				// keep earlier values if the instance is reused.
				org = msg;
				mid = "";
				subject = "";
				from = "";
				to = "";
				body = "";
				date = "";

				// ローカル変数定義
				StringUtil su = new StringUtil();
				// date1 records when the message was parsed, not its Date header.
				date1 = su.GetDateString(DateTime.Now, 0);
				m_header.Clear();
				ArrayList hbuf = new ArrayList();
				ArrayList retar = new ArrayList();
				string s;
				Encoding enc = Encoding.GetEncoding("SHIFT-JIS");

				// The text is round-tripped through Shift-JIS only so StreamReader.ReadLine can
				// split it. ReadLine accepts CR, LF or CRLF endings and leaves them out of the
				// line.
				MemoryStream ms = new MemoryStream(enc.GetBytes(msg));
				StreamReader sr = new StreamReader(ms, enc);
				string boundary = "";
				string charset = "";
				string tenc = "";

				ArrayList llines = new ArrayList();

				// メール行保存
				s = sr.ReadLine();
				while (s != null)
				{
					llines.Add(s);
					s = sr.ReadLine();
				}
				sr.Close();
				ms.Close();

				int m = 0;
				// GetHeaders sets m to the first body line and fills boundary, charset and tenc
				// from the top headers.
				m_header = GetHeaders(llines, ref m, ref boundary, ref charset, ref tenc);
				if (m_header != null)
				{
					if (boundary == "")
					{
						body = GetBodys(llines, m, tenc, charset);
					}
					else
					{
						// Count - 1 keeps the final line, normally the POP "." terminator, out of
						// the multipart scan.
						GetBoundarys(su, llines, m, llines.Count - 1, boundary, charset);
					}
				}
			}


			/// <summary>
			/// Single-pass state machine over the lines, driven by m. 0 means top headers. 1 means
			/// body text. 2 means preamble before the first delimiter. 3 means headers of the first
			/// section, whose content then goes to body. 4 means headers of a later section. 5
			/// means collecting a later section's content into wb64 as an attachment. bflg other
			/// than 0 skips writing body and attachment content.
			/// </summary>
			public void RecMailFunc_Old(string msg, int bflg)
			{
				org = msg;
				mid = "";
				subject = "";
				from = "";
				to = "";
				body = "";
				date = "";

				// ローカル変数定義
				StringUtil su = new StringUtil();
				date1 = su.GetDateString(DateTime.Now, 0);
				m_header.Clear();
				ArrayList hbuf = new ArrayList();
				ArrayList retar = new ArrayList();
				string s;
				Encoding enc = Encoding.GetEncoding("SHIFT-JIS");

				MemoryStream ms = new MemoryStream(enc.GetBytes(msg));
				StreamReader sr = new StreamReader(ms, enc);
				int m = 0;
			
				int i, j;
				int snum = 0;
				int textctl = 0;
				WsString wstr = new WsString();
				string boundary = "";
				string charset = "";
				string tenc = "";
				string name = "";
				WsString wb64 = null;

				ArrayList llines = new ArrayList();

				// メール行保存
				s = sr.ReadLine();
				while (s != null)
				{
					llines.Add(s);
					s = sr.ReadLine();
				}
				sr.Close();

				// The scan stops two lines before the end, so the last two lines are never
				// examined.
				for (i = 0; i < llines.Count - 2; i++)
				{
					s = (string)llines[i];
					if (s == "")
					{
						// ステータス(1:本文 or 2:ボーダ或いはヘッダ 8:ボーダまでのヘッダ拡張のロード)をチェック
						if ( m == 1 )
							wstr.Write("\r\n");
						else
							hbuf.Add(s);

						// At the end of the top header block, the buffered headers are decoded
						// into fields and m_header. The next state depends on whether a boundary
						// was found.
						if (m == 0)
						{
							string ss;
							for (j = 0; j < hbuf.Count; j++)
							{
								s = (string)hbuf[j];
								if (s != "")
								{
									string[] items = s.Split(' ');
									items[0] = items[0].ToLower();
									if (items[0].ToLower() == "message-id:")
									{
										mid = s.Substring(12).Replace("<", "").Replace(">", "");
										ss = s;
									}
									else if (items[0].ToLower() == "from:")
									{
										if (s.Length > 5)
										{
											orgfrom = s.Substring(6);
											from = su.MimeDecode(orgfrom);
											ss = s.Substring(0, 5) + from;
										}
										else
										{
											orgfrom = ""; from = ""; ss = s;
										}
									}
									else if (items[0].ToLower() == "to:")
									{
										to = s.Substring(4);
										to = su.MimeDecode(to);
										ss = s.Substring(0, 4) + to;
									}
									else if (items[0].ToLower() == "subject:")
									{
										if (s.Length > 8)
										{
											subject = s.Substring(9);
											subject = su.MimeDecode(subject);
											ss = s.Substring(0, 9) + subject;
										}
										else
										{
											subject = ""; ss = s;
										}
									}
									else if (items[0] == "content-type:")
									{
										boundary = su.GetTagValueIgnoreCase(s, "Boundary");
										charset = su.GetTagValueIgnoreCase(s, "charset");
										ss = s;
									}
									else if (items[0].ToLower() == "date:")
									{
										date = su.ToSysDate(s.Substring(6));
										ss = s;
									}
									else
										ss = s;
								}
								else
									ss = "";
								m_header.Add(ss);
							}

							// No boundary means the rest is a single body; otherwise the preamble
							// state follows.
							if (boundary == "")
								m = 1;
							else
								m = 2;
						}
						// 添付のboundaryの場合
						else if (m == 3)
						{
							m = 1;
						}
						// 本文が見つかった場合の処理
						else if (m == 4)
						{
							// Before a new section's headers are applied, the content collected
							// for the previous section is decoded and saved as an attachment.
							if(wb64 != null )
							{
								TempFileRec tfr = new TempFileRec();
								tfr.fname = name;
								string wss = wb64.GetString();
								if (tenc == "quoted-printable")
								{
									tfr.tdat = su.ConvertQuotedPrintable(wss);
								}
								else if (tenc == "base64")
								{
									tfr.tdat = Convert.FromBase64String(wss);
								}
								tar.Add(tfr);
							}

							// ヘッダまでのboundaryの解析し直し
							for (j = snum; j < hbuf.Count; j++)
							{
								s = (string)hbuf[j];
								if (s != "")
								{
									string[] items = s.Split(' ');
									items[0] = items[0].ToLower();
									if (items[0] == "content-type:")
									{
										name = su.GetTagValueIgnoreCase(s, "name");
									}
									else if (items[0] == "content-transfer-encoding:")
									{
										tenc = items[1].ToLower();
									}
								}
							}

							wb64 = new WsString();
							m = 5;
						}
						// 本文終了
						else if (m == 6)
						{
							m = 7;
							retar.Clear();
						}
						else if (m == 8)
						{
							m = 1;
						}
					}
					else if (boundary != "" && s == "--" + boundary)
					{
						hbuf.Add(s);
						// 本文部
						if (m == 2)
						{
							m = 3;
						}
						// まだ添付ファイルの本文をスキャンしている場合
						else if (m == 7)
						{
							m = 8;
						}
						// 添付ファイルがあった場合の処理
						else
						{
							// A delimiter met while in body or attachment state starts a new
							// section, and snum marks where its headers begin in hbuf.
							snum = hbuf.Count;
							m = 4;
						}
					}
					else if (boundary != "" && s == "--" + boundary + "--")
					{
						// The closing delimiter flushes the pending attachment and clears wb64, so
						// no later blank line saves it twice.
						if (wb64 != null)
						{
							TempFileRec tfr = new TempFileRec();
							tfr.fname = name;
							string wss = wb64.GetString();
							if (wss != "")
							{
								if (tenc == "quoted-printable")
								{
									tfr.tdat = su.ConvertQuotedPrintable(wss);
								}
								else if (tenc == "base64")
								{
									tfr.tdat = Convert.FromBase64String(wss);
								}
							}
							else
								tfr.tdat = null;
							tar.Add(tfr);
							m = 4;
							wb64 = null;
						}
					}
					else
					{
						// A line beginning "This is a multi-part message" is skipped in every
						// state.
						if (s.IndexOf("This is a multi-part message") == 0)
							textctl = 1;
						// ヘッダ行は、読み飛ばす
						else if (m == 0 || m == 3 || m == 4)
						{
							if (s[0] == ' ' || s[0] == '\t') {
								string ss = (string)hbuf[hbuf.Count - 1];
								ss = ss + " " + s.Substring(1);
								hbuf[hbuf.Count - 1] = ss;
							}
							else
								hbuf.Add(s);
						}
						else if (m == 8)
						{
							if (s[0] == ' ' || s[0] == '\t')
							{
								string ss = (string)retar[retar.Count - 1];
								ss = ss + " " + s.Substring(1);
								retar[retar.Count - 1] = ss;
							}
							else
								retar.Add(s);
						}
						// 本文
						else if (m == 1)
						{
							// Each non-empty, non-"." body line is base64-decoded on its own when
							// a non-ASCII charset is set. This branch ignores the
							// transfer-encoding header.
							if (bflg == 0) {
								if (charset != "")
								{
									if (charset != "us-ascii")
									{
										if (s != ".")
										{
											if (s != "")
											{
												byte[] buf = Convert.FromBase64String(s);
												// バイナリ変換
												s = Encoding.GetEncoding(charset).GetString(buf);
											}
										}
									}
								}
								wstr.Write(s + "\r\n");
							}
						}
						// 本文処理
						else if (m == 2)
						{
							hbuf.Add(s);
						}
						// 添付ファイル処理
						else if (m == 5)
						{
							if (bflg == 0) {
								wb64.Write(s + "\r\n");
							}
						}
					}
				}
				ms.Close();

				// メール本文
				body = wstr.GetString();
			}
		}

		/// <summary>
		/// The single connection used by every protocol method. Close closes it and nothing reopens
		/// it, so an instance serves one session.
		/// </summary>
		private TcpClient client = new TcpClient(); // ソケット
		/// <summary>
		/// Raw network stream; when TLS is used it is also the stream under sslstream.
		/// </summary>
		private NetworkStream stream; // 非SSLストリーム
		private SslStream sslstream = null; // SSLストリーム
		public MemoryStream m_ms = new MemoryStream(); // メールデータ
		public bool m_retr = true; // TOP 0利用
		/// <summary>
		/// Set to 1 only after a successful TLS handshake in Open. Every send and receive path
		/// checks it to pick a stream.
		/// </summary>
		public int m_ssl = 0; // 暗号化フラグ（SSL利用時1）
		/// <summary>
		/// Outgoing message bytes from SendStart, written in chunks by SendMail starting at m_spos.
		/// </summary>
		public byte[] m_sdata = null; // 送信データ
		public int m_spos = 0; // 送信データ位置
		// 送受信データタイプ
		public static int POP = 0; // POP3
		public static int SMTP = 1; // SMTP

		// コンストラクタ
		public MailFile()
		{
			// Timeouts are in milliseconds. A blocked read or write gives up after 10 seconds and
			// raises IOException, which the callers' catch blocks turn into error codes.
			client.ReceiveTimeout = 10000;
			client.SendTimeout = 10000;
		}
		
		// メールデータ送信
		private void SendData(string msg, Encoding enc)
		{
			// Writes the encoded text with no framing, so callers append CRLF themselves; an empty
			// string writes nothing.
			byte[] sbuffer = enc.GetBytes(msg);
			if (m_ssl == 0)
				stream.Write(sbuffer, 0, sbuffer.Length);
			else
				sslstream.Write(sbuffer, 0, sbuffer.Length);
		}
		private void SendData(string msg)
		{
			SendData(msg, Encoding.ASCII);
		}

		// メールデータ受信
		private string ReceiveData(bool multiLines, int bufferSize, Encoding enc)
		{
			// Appends each read to a memory buffer and re-decodes the whole buffer every time, so
			// a character split across reads decodes correctly. A single-line reply ends once the
			// text ends in CRLF and, on the plain stream, no more data is waiting. A multi-line
			// reply ends at "\r\n.\r\n". A reply starting "-ERR" is returned at once as text, so
			// callers test for it themselves. A closed connection raises IOException.
			byte[] rbuffer = new byte[bufferSize];

			int received;
			string rmsg = "";
			MemoryStream ms = new MemoryStream();
			if (m_ssl == 0) {
				do
				{
					received = stream.Read(rbuffer, 0, rbuffer.Length);  // 受信
					if (received == 0)
						throw new IOException("Connection closed");
					ms.Write(rbuffer, 0, received);
					rmsg = enc.GetString(ms.ToArray());

					// エラー
					if (rmsg.StartsWith("-ERR"))
						return rmsg; // エラー

				} while (stream.DataAvailable ||
					!(multiLines || rmsg.EndsWith("\r\n"))
					|| (multiLines && !rmsg.EndsWith("\r\n.\r\n")));
			} else {
				do
				{
					received = sslstream.Read(rbuffer, 0, rbuffer.Length);  // 受信
					if (received == 0)
						throw new IOException("Connection closed");
					ms.Write(rbuffer, 0, received);
					rmsg = enc.GetString(ms.ToArray());

					// エラー
					if (rmsg.StartsWith("-ERR"))
						return rmsg; // エラー

				} while (!(multiLines || rmsg.EndsWith("\r\n"))
					|| (multiLines && !rmsg.EndsWith("\r\n.\r\n")));
			}
			ms.Close();

			if (rmsg.StartsWith("-ERR"))
				throw new ApplicationException("Received Error"); // 例外

			return rmsg;
		}
		private string ReceiveData(bool multiLines, int bufferSize)
		{
			// Replies are decoded with code page 50220 unless a caller gives another encoding.
			return ReceiveData(multiLines, bufferSize, Encoding.GetEncoding(50220));
		}
		private string ReceiveData(bool multiLines)
		{
			return ReceiveData(multiLines, 65536);
		}
		private string ReceiveData()
		{
			return ReceiveData(false);
		}
		/// <summary>
		/// Same framing as ReceiveData, but the raw bytes are returned and ASCII is used only to
		/// test for terminators. The result includes the "+OK" status line and the "\r\n.\r\n"
		/// terminator. A reply starting "-ERR" raises ApplicationException.
		/// </summary>
		private byte[] ReceiveBuf(bool multiLines, int bufferSize)
		{

			byte[] rbuffer = new byte[bufferSize];
			Encoding enc = Encoding.ASCII;

			int received;
			string rmsg = "";
			MemoryStream ms = new MemoryStream();
			if (m_ssl == 0) {
				do
				{
					received = stream.Read(rbuffer, 0, rbuffer.Length);  // 受信
					if (received == 0)
						throw new IOException("Connection closed");
					ms.Write(rbuffer, 0, received);
					rmsg = enc.GetString(ms.ToArray());
					// 最後のCRLFまで受信するまで繰り返し受信
				} while (stream.DataAvailable
					|| !(
						(multiLines && !rmsg.StartsWith("-ERR")) || rmsg.EndsWith("\r\n")
						)
					|| (multiLines && !rmsg.EndsWith("\r\n.\r\n")));
			} else {
				do
				{
					received = sslstream.Read(rbuffer, 0, rbuffer.Length);  // 受信
					if (received == 0)
						throw new IOException("Connection closed");
					ms.Write(rbuffer, 0, received);
					rmsg = enc.GetString(ms.ToArray());
					// 最後のCRLFまで受信するまで繰り返し受信
				} while (
					!(multiLines && (!rmsg.StartsWith("-ERR") || rmsg.EndsWith("\r\n")))
					|| (multiLines && !rmsg.EndsWith("\r\n.\r\n")));
			}

			ms.Flush();
			ms.Seek(0, SeekOrigin.Begin);
			byte[] buf = new byte[ms.Length];
			ms.Read(buf, 0, buf.Length);
			ms.Close();

			if (rmsg.StartsWith("-ERR"))
				throw new ApplicationException("Received Error"); // 例外

			return buf;
		}
		private byte[] ReceiveBuf(bool multiLines)
		{
			return ReceiveBuf(multiLines, 65536);
		}

		// ユーザ認証文字列をBase64でエンコードに変換
		private string ConvertToBase64(string ss)
		{
			// Encodes the text as code page 932 bytes and returns their base64 form; empty input
			// gives "".
			if (ss.Length <= 0) return "";
			byte[] xs = Encoding.GetEncoding(932).GetBytes(ss);
			string s1 = Convert.ToBase64String(xs, 0, xs.Length);
			return s1;
		}

		// 暗号化用文字列取得
		public string GetAPopMsg(string msg)
		{
			// Returns the first "<...>" span of the greeting, brackets included. For example, "+OK
			// ready <123.456@host>" gives "<123.456@host>". null means no APOP challenge, so Open
			// falls back to USER and PASS.
			int n1 = msg.IndexOf('<');
			int n2 = msg.IndexOf('>');
			if (n1 > -1 && n2 > n1)
			{
				string app = msg.Substring(n1, n2 - n1 + 1);
				return app;
			}
			else
				return null;
		}

		// md5による文字列変換
		public string ConvertMD5(string app)
		{
			// Hashes the UTF-8 bytes with MD5 and returns 32 lowercase hex digits, the form APOP
			// expects.
			byte[] temp;
			Encoding encoder = Encoding.UTF8;
			temp = encoder.GetBytes(app);
			System.Security.Cryptography.MD5CryptoServiceProvider md5alg = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] md5pw = md5alg.ComputeHash(temp);
			string md5password = BitConverter.ToString(md5pw).Replace("-", "").ToLower();
			return md5password;
		}

		// ホスト名取得
		public string GetHostName()
		{
			// Falls back to "localhost" if the lookup throws or returns nothing; the name is sent
			// in EHLO and HELO.
			string name = "";
			try {
				name = System.Net.Dns.GetHostName();
			} catch {
			}
			if (name == "") name = "localhost";
			return name;
		}

		// POP3 Open(SMTP)
		public int Open(string host, int portno, string user, string passwd, int ps, int ssl)
		{
			string localhost = GetHostName();
			string rmsg = "";
			int ret = 0;

			//ソケットを作成して、ホストに接続する
			try
			{
				client.Connect(host, portno);
			}
			catch
			{
				ret = -1000; // 接続失敗
			}
			// 認証
			if (ret == 0)
			{
				if (ps == POP)
				{
					//////////////POP///////////////
					try
					{
						stream = client.GetStream();
						if (ssl == 1) {
							sslstream = new SslStream(stream);
							sslstream.AuthenticateAsClient(host);
							m_ssl = ssl;
						}
						// The POP greeting is read first because it may carry the APOP challenge.
						rmsg = ReceiveData();
						string msg = GetAPopMsg(rmsg);
						if (msg != null)
						{
							// APOP
							string md5 = ConvertMD5(msg + passwd);
							SendData("APOP " + user + " " + md5 + "\r\n");
							rmsg = ReceiveData();
							if (rmsg.StartsWith("-ERR"))
							{
								client.Close();
								return -1003; // passwd error
							}
						}
						else
						{
							// USER
							SendData("USER " + user + "\r\n");
							rmsg = ReceiveData();
							if (rmsg.StartsWith("-ERR"))
							{
								client.Close();
								return -1002; // user error
							}

							// PASS
							SendData("PASS " + passwd + "\r\n");
							rmsg = ReceiveData();
							if (rmsg.StartsWith("-ERR"))
							{
								client.Close();
								return -1003; // passwd error
							}
						}
					}
					catch
					{
						client.Close();
						return -1001; // disconnect error
					}
				}
				else if (ps == SMTP)
				{
					//////////////SMTP///////////////
					try
					{
						stream = client.GetStream();
						if (ssl == 1) {
							sslstream = new SslStream(stream);
							sslstream.AuthenticateAsClient(host);
							m_ssl = ssl;
						}
						// 応答
						SendData("");
						rmsg = ReceiveData();
						if (rmsg.IndexOf("220") != 0)
						{
							client.Close();
							return -1001; // disconnect error
						}
						// 認証
						if (user != "")
						{
							// EHLO
							SendData("EHLO " + localhost + "\r\n");
							rmsg = ReceiveData();
							// A reply starting with 5 is a permanent failure. Here it means EHLO
							// is not supported, so the session resets and continues with HELO and
							// no authentication.
							if (rmsg[0] == '5')
							{
								SendData("RSET\r\n");
								rmsg = ReceiveData();
								SendData("HELO " + localhost + "\r\n");
								rmsg = ReceiveData();
							}
							else
							{
								// AUTH PLAIN
								String cmsg = ConvertToBase64(user + "\0" + user + "\0" + passwd);
								SendData("AUTH PLAIN " + cmsg + "\r\n");
								rmsg = ReceiveData();
								if (rmsg[0] == '5')
								{
									SendData("QUIT\r\n");
									rmsg = ReceiveData();
									client.Close();
									return -1002; // user error
								}
							}
						}
						else
						{
							// HELO
							SendData("HELO " + localhost + "\r\n");
							rmsg = ReceiveData();
						}
					}
					catch
					{
						client.Close();
						return -1001; // disconnect error
					}
				}
			}
			return ret;
		}

		// MAIL FROM,RCPT TO 送信
		public bool SmtpInfo(string from, string to)
		{
			StringUtil su = new StringUtil();
			string mfrom = su.TrimFrom(from); // MAIL FROM
			SendData("MAIL FROM: <" + mfrom + ">\r\n");
			string rmsg = ReceiveData();
			if (!rmsg.StartsWith("2"))
			{
				client.Close();
				return false;
			}
			string mto = su.TrimFrom(to);
			SendData("RCPT TO: <" + mto + ">\r\n");
			rmsg = ReceiveData();
			if (!rmsg.StartsWith("2"))
			{
				client.Close();
				return false;
			}
			return true;
		}
		// RCPT TO 送信
		public bool AddTo(string to)
		{
			StringUtil su = new StringUtil();
			string mto = su.TrimFrom(to);
			SendData("RCPT TO: <" + mto + ">\r\n");
			string rmsg = ReceiveData();
			if (!rmsg.StartsWith("2"))
			{
				client.Close();
				return false;
			}

			return true;
		}

		// サーバサイズ取得
		private Hashtable GetMailSize(string msg, Encoding enc)
		{
			Hashtable hash = new Hashtable();
			MemoryStream mem = new MemoryStream(enc.GetBytes(msg));
			StreamReader sr = new StreamReader(mem, enc);
			string s = sr.ReadLine();
			s = sr.ReadLine(); // 読み飛ばし
			while (s != null)
			{
				if (s != ".") {
					string[] items = s.Split(' ');
					hash[Convert.ToInt32(items[0])] = Convert.ToInt32(items[1]);
				}
				s = sr.ReadLine();
			}
			sr.Close();
			mem.Close();
			return hash;
		}

		// サーバメールID、および、サイズ取得
		public ArrayList GetMailInfo()
		{
			Encoding enc = Encoding.GetEncoding("SHIFT-JIS");

			// UIDL送信
			SendData("UIDL\r\n");
			// UIDL受信
			string umsg = ReceiveData(true);
			// エラー
			if (umsg.StartsWith("-ERR"))
				return null;

			// LIST送信
			SendData("LIST\r\n");
			string lmsg = ReceiveData(true);
			// エラー
			if (lmsg.StartsWith("-ERR"))
				return null;
			// メールサイズ取得
			Hashtable hash = GetMailSize(lmsg, enc);

			ArrayList retar = new ArrayList();
			MemoryStream ms = new MemoryStream(enc.GetBytes(umsg));
			StreamReader sr = new StreamReader(ms, enc);
			string s = sr.ReadLine();
			s = sr.ReadLine(); // 読み飛ばし
			while (s != null)
			{
				if (s != ".") {
					// 番号、メールIDに分解
					string[] items = s.Split(' ');
					if (items.Length > 1) {
						MailInfo hinf = new MailInfo();
						hinf.m_no = Convert.ToInt32(items[0]);
						hinf.m_messageid = items[1];
						hinf.m_size = (int)hash[hinf.m_no];
						retar.Add(hinf); // メールサイズ追加
					}
				}
				s = sr.ReadLine();
			}
			sr.Close();
			ms.Close();
			return retar;
		}

		public string ReadTopMail(MailInfo mi)
		{
			m_retr = true;
			string rmsg = null;

			//リクエストを送信する
			try
			{
				// "TOP n 0" asks for headers only. If the server rejects it, the whole message is
				// fetched with RETR and m_retr is set false, which IsTopRead reports. Exceptions
				// are swallowed, so rmsg may be null.
				SendData("TOP " + mi.m_no + " 0\r\n");
				rmsg = ReceiveData(true);
				// エラー
				if (rmsg.StartsWith("-ERR"))
				{
					SendData("RETR " + mi.m_no + "\r\n");
					rmsg = ReceiveData(true);
					m_retr = false;
				}
			}
			catch
			{
			}

			return rmsg;

		}

		public bool IsTopRead()
		{
			return m_retr;
		}

		// メール削除
		public bool DeleteMail(MailInfo mi)
		{
			//リクエストを送信する
			try
			{
				// A reply starting "-ERR" or any exception gives false. POP3 deletes messages when
				// QUIT is sent, which Close does.
				SendData("DELE " + mi.m_no + "\r\n");
				string rmsg = ReceiveData();
				// エラー
				if (rmsg.StartsWith("-ERR"))
					return false;
			}
			catch
			{
				return false;
			}

			return true;
		}

		// メール受信開始
		public bool ReadStart(MailInfo mi)
		{

			//リクエストを送信する
			bool bret = true;
			try
			{
				// Sends RETR without waiting for a reply and starts an empty buffer. The caller
				// then calls ReadMail until it returns false, and then ReadEnd.
				SendData("RETR " + mi.m_no + "\r\n");
				m_ms = new MemoryStream();
			}
			catch
			{
				bret = false;
			}

			return bret;

		}

		// メール読み込み
		public bool ReadMail(MailInfo mi)
		{
			bool bret = true;
			byte[] rbuf = new byte[1000];
			// Reads up to 1000 bytes per call and appends them at the end of m_ms. The position
			// must be moved to the end first because the terminator check below leaves it
			// elsewhere.
			int read = (m_ssl == 0) ? stream.Read(rbuf, 0, 1000) : sslstream.Read(rbuf, 0, 1000); // データ読み込み
			m_ms.Seek(0, SeekOrigin.End);
			m_ms.Write(rbuf, 0, read);
			if (m_ms.Length > 5)
			{
				m_ms.Seek(-5, SeekOrigin.End);
				byte[] rbuf1 = new byte[5];
				m_ms.Read(rbuf1, 0, 5);
				// The last five bytes CR LF "." CR LF end a POP multi-line reply. The whole
				// buffer, status line included, is then copied into mi.m_buf, and false tells the
				// caller to stop.
				if (rbuf1[0] == 13 && rbuf1[1] == 10 && rbuf1[2] == 46 &&
					rbuf1[3] == 13 && rbuf1[4] == 10)
				{
					m_ms.Flush();
					m_ms.Seek(0, SeekOrigin.Begin);
					mi.m_buf = new byte[m_ms.Length];
					m_ms.Read(mi.m_buf, 0, mi.m_buf.Length);
					m_ms.Close();
					bret = false;
				}
			}
			return bret;
		}

		// メール読み込み終了
		public void ReadEnd()
		{
			m_ms = null;
		}

		// メール送信開始
		public int SendStart(string smsg)
		{
			int tlen = -1;
			try
			{
				// DATA is accepted with a 2xx or 3xx reply. The message text is then converted
				// with ASCII, so non-ASCII characters become "?"; MakeSendMailData MIME-encodes
				// them beforehand for this reason. Returns the byte count, -2 if DATA is refused
				// (connection closed), or -1 if an exception occurs.
				SendData("DATA\r\n");
				string rmsg = ReceiveData();
				if (!rmsg.StartsWith("2") && !rmsg.StartsWith("3"))
				{
					client.Close();
					return -2; // data error
				}
				Encoding enc = Encoding.ASCII;
				m_sdata = enc.GetBytes(smsg);
				m_spos = 0;
				if (m_sdata != null)
					tlen = m_sdata.Length;
			}
			catch
			{
			}
			return tlen;
		}

		// メール送信
		public bool SendMail()
		{
			bool errbl = true;
			int len = 1000;
			// 残りの長さが1000バイト以下の場合
			if (!(m_sdata.Length - m_spos > 1000))
			{
				len = m_sdata.Length - m_spos;
				errbl = false;
			}
			if (m_ssl == 0)
				stream.Write(m_sdata, m_spos, len); // データ送信
			else
				sslstream.Write(m_sdata, m_spos, len); // データ送信
			m_spos += 1000;
			return errbl;
		}

		// メール送信終了
		public bool SendEnd()
		{
			// Reads the server's verdict after the whole message, whose "\r\n.\r\n" terminator is
			// part of the sent data. A reply not starting with 2 closes the connection.
			string rmsg = ReceiveData();
			if (!rmsg.StartsWith("2"))
			{
				client.Close();
				return false; // error
			}

			m_sdata = null;
			m_spos = 0;
			return true;
		}

		// メール全体読み込み
		public int ReadAllMail(MailInfo mi)
		{
			int retc = 0;
			try
			{
				// Fetches the whole message in one blocking read. Any exception, including
				// ApplicationException for a "-ERR" reply, gives -1100.
				SendData("RETR " + mi.m_no + "\r\n");
				mi.m_buf = ReceiveBuf(true);
			}
			catch
			{
				retc = -1100;
			}

			return retc;
		}

		// クローズ
		public void Close()
		{
			try
			{
				// クローズ
				SendData("QUIT\r\n");
				string rmsg = ReceiveData();
			}
			catch
			{
				client.Close();
			}
			finally
			{
				client.Close();
			}
		}

		// メール情報取得
		public ArrayList GetMailInfos(string host, int port, string login, string passwd, ref string emsg, int ssl)
		{
			emsg = "";
			ArrayList hinfos = null;
			// Uses a separate MailFile for the whole exchange, so this instance's connection is
			// left alone. Returns null when the connection fails, with emsg set, or when UIDL or
			// LIST fails.
			MailFile mf = new MailFile();

			// サーバーに接続
			if (mf.Open(host, port, login, passwd, MailFile.POP, ssl) == 0)
			{
				// メールIDリスト取得
				hinfos = mf.GetMailInfo();
				mf.Close();
			}
			else
			{
				emsg = "Connect Error host=" + host;
			}
			return hinfos;
		}

		// ユニークメールID取得
		public string GetMessageId(string sn)
		{
			string mid = "";
			string localhost = System.Net.Dns.GetHostName();
			DateTime dt = DateTime.Now;
			// Builds the timestamp to the minute, ".AA", a five-digit count of milliseconds within
			// the minute, the host name, "." and sn. For example, second 5 and millisecond 42 give
			// 5*1000+42 = 5042, written "05042".
			string time = dt.ToString("yyyyMMddHHmm") + ".AA" +
				(dt.Second * 1000 + dt.Millisecond).ToString("00000") + localhost + "." + sn;

			mid = time;
			return mid;
		}

		// 境界用文字列取得
		public string GetBoundaryId(string sn)
		{
			DateTime dt = DateTime.Now;
			// A fixed prefix, the timestamp to the second, "." and three-digit milliseconds,
			// followed by sn.
			string bid = "------------------zenvatroMail." +
				dt.ToString("yyyyMMddHHmmss") + "." + dt.Millisecond.ToString("000") + sn;
			return bid;
		}

		// メールアドレス取得
		public string GetHeadMail(string mails)
		{
			// Returns the first comma-separated address as reduced by TrimFrom; "" stays "".
			if (mails != "")
			{
				string[] ss = mails.Split(',');
				StringUtil su = new StringUtil();
				string rs = su.TrimFrom(ss[0]);
				return rs;
			}
			return mails;
		}

		// メール送信データ作成
		public string MakeSendMailData(string to, string from, string subject, string cc, string bcc,
			string body, ArrayList afiles, string mid, string sn, int openret, string version)
		{
			// Defaults to a text/plain body and no value for the extra reply header.
			string sdata = MakeSendMailData(to, from, subject, cc, bcc,
				body, afiles, mid, sn, "", openret, version, "text/plain");

			return sdata;
		}
		public string MakeSendMailData(string to, string from, string subject, string cc, string bcc,
			string body, ArrayList afiles, string mid, string sn, int openret, string version, string ctype)
		{
			string sdata = MakeSendMailData(to, from, subject, cc, bcc,
				body, afiles, mid, sn, "", openret, version, ctype);

			return sdata;
		}

		// メール送信データ作成
		public string MakeSendMailData(string to, string from, string subject, string cc, string bcc,
			string body, ArrayList afiles, string mid, string sn, string mmid, int openret, string version, string ctype)
		{
			StringUtil su = new StringUtil();
			WsString ws = new WsString();
			string bid = GetBoundaryId(sn);

			ws.Write("Message-Id: <" + GetMessageId(sn) + ">\r\n");
			ws.Write("From: " + su.ToMimeString(from, "iso-2022-jp") + "\r\n");
			ws.Write("Date: " + su.GetDateString(30) + "\r\n");
			ws.Write("To: " + su.ToMimeString(to, "iso-2022-jp") + "\r\n");
			if (cc != "") {
				ws.Write("Cc: " + su.ToMimeString(cc, "iso-2022-jp") + "\r\n");
			}
			// BCCは、送信メールファイルにしか保存されないので出力しない

			// メールタイトルを必要に応じてMIMEエンコードで出力する
			ws.Write("Subject: " + su.ToMimeString(subject, "iso-2022-jp") + "\r\n");

			if (mid != "") {
				ws.Write("In-Reply-To: <" + mid + ">\r\n");
			}
			if (mmid != "") {
				ws.Write("X-ZenvatroMail-Reply: <" + mmid + ">\r\n");
			}
			if (openret == 1) {
				ws.Write("Disposition-Notification-To: " + GetHeadMail(from) + "\r\n");
			}
			ws.Write("MIME-Version: 1.0\r\n");

			ws.Write("X-Mailer: " + version + "\r\n");

			// 添付ファイル存在時
			if (afiles != null && afiles.Count > 0)
			{
				ws.Write("Content-Type: multipart/mixed;\r\n");
				ws.Write("\tboundary=\"" + bid + "\"\r\n");
				ws.Write("\r\nThis is multipart message.\r\n");
				// The first delimiter comes right after the preamble text, so the body section
				// below becomes the first part.
				ws.Write("\r\n--" + bid + "\r\n");
			}

			// ISO-2022-JP変換必要
			if (su.IsDoubleWord(body))
			{
				ws.Write("Content-Type: " + ctype + "; charset=iso-2022-jp\r\n");
				ws.Write("Content-Transfer-Encoding: base64\r\n\r\n");
				string b64dat = su.MimeEncode(body, "iso-2022-jp");

				string[] b64ss = su.GetDivLines(b64dat, 95);
				for (int i = 0; i < b64ss.Length; i++)
				{
					ws.Write(b64ss[i] + "\r\n");
				}
			}
			// ISO-2022-JP変換不要
			else
			{
				ws.Write("Content-Type: " + ctype + "; charset=us-ascii\r\n\r\n");
				string[] ss = su.GetDivLines(body, 95);
				if (ss != null)
				{
					for (int i = 0; i < ss.Length; i++)
					{
						// Dot-stuffing: a line starting with "." gets one more "." so the server
						// does not read it as the end of the data.
						ws.Write((ss[i].StartsWith(".") ? "." : "") + ss[i] + "\r\n");
					}
				}
			}


			// 添付ファイル存在時
			if (afiles != null && afiles.Count > 0)
			{

				for (int i = 0; i < afiles.Count; i++)
				{
					TempFileRec tfr = (TempFileRec)afiles[i];
					string tname = su.ToMimeString(tfr.fname, "iso-2022-jp");
					ws.Write("\r\n--" + bid + "\r\n");
					ws.Write("Content-Type: application/octet-stream;\r\n");
					ws.Write("\tname=\"" + tname + "\"\r\n");
					ws.Write("Content-Transfer-Encoding: base64\r\n");
					ws.Write("Content-Disposition: attachment;\r\n");
					ws.Write("\tfilename=\"" + tname + "\"\r\n\r\n");

					// Each attachment is base64-encoded and split into 76-character lines; tdat
					// must not be null, or Convert.ToBase64String throws.
					string bstr = Convert.ToBase64String(tfr.tdat);
					string[] ss = su.GetDivLines(bstr, 76);
					for (int j = 0; j < ss.Length; j++)
					{
						ws.Write(ss[j] + "\r\n");
					}
				}

				ws.Write("\r\n--" + bid + "--\r\n");
			}

			// Every earlier write ends in CRLF, so this appends an empty line and then the "."
			// line that ends DATA.
			ws.Write("\r\n.\r\n");

			string sdata = ws.GetString();
			return sdata;
		}

		// データ送信
		public int SendMail(string host, int port, string login, string passwd, int ssl,
			string to, string from, string sdata)
		{
			int errc = SendMail(host, port, login, passwd, ssl,
				to, from, "", "", sdata);
			return errc;
		}
		/// <summary>
		/// Returns 0 on success. -1 means Open failed, -4 means MAIL FROM or the first To failed,
		/// -5, -6 and -7 mean an extra To, Cc or Bcc address failed, -8 means DATA was refused, -2
		/// means SendStart threw, and -3 means the final reply was not 2xx. Addresses are split on
		/// commas. Early returns leave no open session, since SmtpInfo, AddTo, SendStart and
		/// SendEnd close the client on failure.
		/// </summary>
		public int SendMail(string host, int port, string login, string passwd, int ssl,
			string to, string from, string cc, string bcc, string sdata)
		{
			int errc = 0;

			// 選択したメールサーバーに接続します。
			if (Open(host, port, login, passwd, SMTP, ssl) == 0)
			{

				// 送信情報を設定する
				string[] tos = to.Split(',');
				if (!SmtpInfo(from, tos[0]))
				{
					// エラー
					return -4;
				}

				for (int i = 1; i < tos.Length; i++)
				{
					if (!AddTo(tos[i]))
					{
						return -5;
					}
				}

				if (cc != "")
				{
					string[] ccs = cc.Split(',');
					for (int i = 0; i < ccs.Length; i++)
					{
						if (!AddTo(ccs[i]))
						{
							return -6;
						}
					}
				}

				if (bcc != "")
				{
					string[] bccs = bcc.Split(',');
					for (int i = 0; i < bccs.Length; i++)
					{
						if (!AddTo(bccs[i]))
						{
							return -7;
						}
					}
				}

				// メール送信開始
				int start = SendStart(sdata);
				if (start == -2) {
					return -8;
				} else if (start > -1) {
					bool dataerr = true;
					// SendMail returns true while more chunks remain.
					while (dataerr)
					{
						// １０００バイト送信
						dataerr = SendMail();
					}
					errc = 0;
					// メール送信終了
					if (!SendEnd())
					{
						return -3;
					}
				} else {
					errc = -2; // データエラー
				}

				Close();
			}
			else
			{
				errc = -1;
			}
			return errc;
		}

		// 文字コード取得						  
		public string GetCharSet(byte[] buf)
		{
			StringUtil su = new StringUtil();
			Encoding enc = Encoding.Default;
			int snum = 0;
			string ctype = "";
			string charset = "";
			int rend = 0;
			// 文字コード取得
			for (int i = 0; i < buf.Length; i++)
			{
				// CR
				if (buf[i] == 10)
				{
					// The length i - 1 - snum leaves out the CR before the LF.
					string iss = enc.GetString(buf, snum, i - 1 - snum);
					if (iss != "")
					{
						if (ctype != "")
						{
							if (iss == "")
							{
								rend = 1;
							}
							else if (iss[0] == ' ' || iss[0] == '\t')
							{
								ctype = ctype + iss;
							}
							else
								rend = 1;
						}
						else
						{
							// ヘッダのフォーマットチェック
							string[] items = iss.Split(' ');
							if (items[0].ToLower() == "content-type:")
							{
								ctype = iss;
							}
						}
					}
					else
					{
						if (ctype != "")
							rend = 1;
					}
					if (rend == 1)
					{
						charset = su.GetTagValueIgnoreCase(ctype, "charset");
						if (charset != "")
							return charset;

						if (ctype.IndexOf("multipart") == -1)
							return "iso-2022-jp";

						rend = 0;
						ctype = "";
					}

					snum = i + 1;
					i++;
				}
			}
			return "iso-2022-jp";
		}

		// 文字コード変換
		public string ConvertMailMessage(byte[] buf)
		{
			// Decodes each LF-ended line with the charset from GetCharSet, dropping a CR before
			// the LF, and rejoins the lines with CRLF. For example, "A\r\nB\r\n" gives
			// "A\r\nB\r\n". Bytes after the last LF are not included, and an unknown charset name
			// makes Encoding.GetEncoding throw.
			StringUtil su = new StringUtil();
			string charset = GetCharSet(buf);
			WsString ws = new WsString();
			Encoding enc = Encoding.GetEncoding(charset);

			// 文字コード取得
			int j = 0;
			for (int i = 0; i < buf.Length; i++)
			{
				// CR
				if (buf[i] == 10)
				{
					int fcr = 0;
					if (i > 0)
					{
						if (buf[i - 1] == 13)
							fcr = 1;
					}
					string ss = enc.GetString(buf, j, i - fcr - j);
					ws.Write(ss + "\r\n");
					j = i + 1;
					i++;
				}
			}
			string retss = ws.GetString();
			return retss;
		}
	}
}
