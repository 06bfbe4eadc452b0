/*
 * Sends mail over raw SMTP sockets or System.Net.Mail, and reads mail from a POP3 server: counting
 * messages, listing unique ids, retrieving and optionally deleting them. MakeSendMailData builds
 * the full DATA payload, with MIME headers, a plain or base64 body, base64 attachment parts and
 * the closing lone dot, and the SMTP senders transmit it as is. On receipt, ReceiveBuf returns a
 * message's raw bytes. ConvertMailMessage decodes those bytes line by line in the charset
 * GetCharSet finds. RecMail then splits the text into header fields, a text or HTML body and
 * attachment records. The socket dialogs all go through the private SendData and ReceiveData
 * helpers, and ReceiveData raises ApplicationException on any reply starting with -ERR.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using quaneTro;
using cyviVo;
using System.Text;
using System.Windows.Forms;


namespace valroVex
{
	/// <summary>
	/// Has no instance fields, so one instance can be reused or created per call. Each network
	/// method builds its own TcpClient with 10-second send and receive timeouts.
	/// </summary>
	public class gMail
	{

		/// <summary>
		/// 送信ファイル情報
		/// </summary>
		public class TempFileRec
		{
			/// <summary>
			/// Written into the name= and filename= parameters of an outgoing part; on receipt it
			/// is taken from the part's Content-Type name parameter.
			/// </summary>
			public string fname="";
			/// <summary>
			/// Holds the decoded part bytes. It must be non-null when passed to MakeSendMailData,
			/// because Convert.ToBase64String throws on null.
			/// </summary>
			public byte[] tdat;
      
			/**********************************************************************
			 * コンストラクタ
			 * arg :
			 * ret :
			 **********************************************************************/
			public TempFileRec()
			{
			}      
		}
      
		/// <summary>
		/// Message-Id情報
		/// </summary>
		public class RecMessageId{
			/// <summary>
			/// Filled either from the second column of a UIDL line or from a Message-ID header,
			/// without the angle brackets.
			/// </summary>
			public string m_messageid="";
			/// <summary>
			/// Stays -1 when the id comes from a raw message rather than from a numbered UIDL line.
			/// </summary>
			public int m_no=-1;
			public string m_host="";

      
			/**********************************************************************
			 * コンストラクタ
			 * arg :
			 * ret :
			 **********************************************************************/
			public RecMessageId(){
			}
      
			/**********************************************************************
			 * コンストラクタ
			 * arg :
			 * ret :
			 **********************************************************************/
			public RecMessageId(int no , string msg){
				// Parses msg only for its Message-ID header and keeps the number it is given.
				m_no = no;

				// The text is turned into Shift-JIS bytes only so that StreamReader.ReadLine can
				// split it into lines; characters Shift-JIS cannot hold come back as the encoder's
				// replacement character.
				Encoding shiftEncoding = Encoding.GetEncoding("SHIFT-JIS");
				MemoryStream memoryStream = new MemoryStream(shiftEncoding.GetBytes(msg));
				StreamReader sr = new StreamReader(memoryStream, shiftEncoding);


				string line = "";
        
				line = sr.ReadLine();
				while(line != null){

					if(line == ""){
						line = null;
					}
					else{
						char[] spc = " ".ToCharArray();
          
						string[] argll = line.Split(spc);
						// Only a header written with a space after the colon splits so that the
						// name is the first token, and the name is compared case-insensitively.
						if(argll[0].ToLower() == "message-id:"){
							char[] sp = " <".ToCharArray();
							char[] ep = "> ".ToCharArray();
							// Example: "Message-ID: <abc@host>" gives the token "<abc@host>";
							// TrimStart drops the "<" and TrimEnd drops the ">", leaving
							// "abc@host".
							m_messageid = argll[1].TrimStart(sp).TrimEnd(ep);
							line = null;
						}
					}
					line = sr.ReadLine();
				}
				sr.Close();
				memoryStream.Close();
			}
		}
    
		/// <summary>
		/// 受信情報
		/// </summary>
		public class RecMail{
			/// <summary>
			/// Holds the unfolded header lines in arrival order, with From, To and Subject replaced
			/// by their decoded text and blank entries kept as "". It becomes null when GetHeaders
			/// finds no blank line ending the header.
			/// </summary>
			public ArrayList m_header = new ArrayList();
			/// <summary>
			/// The complete message text as passed to RecMailFunc, before any splitting.
			/// </summary>
			public string org="";
			/// <summary>
			/// The Message-ID value with every '&lt;' and '&gt;' removed.
			/// </summary>
			public string mid="";
			public string fid=""; 
			public string subject="" ; 
			public string from="" ; 
			/// <summary>
			/// The From value exactly as received; from holds its MIME-decoded form.
			/// </summary>
			public string orgfrom="" ; 
			public string to="";
			public string cc="";
			public string body="" ;
			public string html="" ;
			/// <summary>
			/// Set when the top-level Content-Type or any part's subtype mentions html.
			/// </summary>
			public bool typehtml;
			/// <summary>
			/// date is the Date header passed through ToSysDate; date1 records when the message was
			/// parsed, not when it was sent.
			/// </summary>
			public string date="" ; 
			public string date1="" ; 
			public string inreplyto =""; 
			public string replyto =""; 
			public string xpriority =""; 
			public string sender =""; 
			public string mailer ="";
			public string myureply="";
			public string myuans="";
			public ArrayList references = new ArrayList();
			/// <summary>
			/// Filled by ReceiveMail from the second token of the matching id entry.
			/// </summary>
			public string m_uid="";
			/// <summary>
			/// Collects TempFileRec entries for every named non-text part found while walking
			/// multipart boundaries.
			/// </summary>
			public ArrayList tar = new ArrayList();
			public int result;

      
			/// <summary>
			/// Leaves every field at its initial value; nothing is parsed.
			/// </summary>
			public RecMail(){
			}


			/**********************************************************************
			 * コンストラクタ
			 * arg : msg 
			 * ret :
			 **********************************************************************/
			public RecMail(string msg){
				// Parses headers and body at once, with the same steps as the two-argument form.
				RecMailFunc(msg,0);
			}

			/**********************************************************************
			 * コンストラクタ
			 * arg :msg , bflg bflg 0 ヘッダのみ、非0 両方
			 * ret :
			 **********************************************************************/
			public RecMail(string msg , int bflg){
				RecMailFunc(msg,bflg);
			}

			/**********************************************************************
			 * ヘッダの属性値を求める
			 * arg :  
			 * ret :
			 **********************************************************************/
			public string GetHeaderValue(StringUtil su , ArrayList llines ,  string headcmd , string param){
				// Searches only the raw header lines before the first blank line. It returns the
				// named parameter from the first header whose first space-separated token matches
				// headcmd, ignoring case. Continuation lines are not joined here, so only the
				// physical line that holds the header name is searched.
				headcmd = headcmd.ToLower();
				for(int i = 0 ; i < llines.Count ; i++){
					string line = (string)llines[i];
					if(line == "")
						return "";

					char[] sp = " ".ToCharArray();
					string[] argll = line.Split(sp);
					if(argll[0].ToLower() == headcmd){
						string s = su.GetTagValueIgnoreCase(line , param);
						return s;
					}
				}
				return "";
			}

			/**********************************************************************
			 * 本文切り分け
			 * arg :  
			 * ret :
			 **********************************************************************/
			public ArrayList GetHeaders(ArrayList llines , ref int m , ref string boundary  , ref string charset , ref string tenc){
				// Walks lines up to the first blank line, joining folded continuation lines into
				// msg. It then decodes each collected header into the public fields and returns
				// the rebuilt list. Example: ["From: a","Subject: x","","hi","."] stops at index
				// 2, returns two entries and leaves m at 3, the first body line. The last line is
				// never inspected, so a message whose only blank line is its final line returns
				// null.
				ArrayList rtn = new ArrayList();
				ArrayList msg = new ArrayList();
				StringUtil su = new StringUtil();

				// The top-level charset is used as the fallback when decoding encoded words in
				// From, To, Cc and Subject.
				string firstcharset = GetHeaderValue(su,llines,"Content-Type:","charset");
				for(m = 0 ; m < llines.Count-1 ; m++){
					string line = (string)llines[m];
					if(line == ""){
						string sn = "";
						for(int i = 0 ; i < msg.Count ; i++){
							line = (string)msg[i];
							if(line != ""){
								char[] sp = " ".ToCharArray();
								string[] argll = line.Split(sp);
								argll[0] = argll[0].ToLower();
								if(argll[0].ToLower()=="message-id:"){
									// Substring(12) skips "Message-ID: ", which is twelve
									// characters including the space.
									mid = line.Substring(12).Replace("<","").Replace(">","");
									sn = line;
								}
								else if(argll[0].ToLower()=="from:"){
									// A length over 5 means something follows "From:".
									// Substring(6) then skips "From: ", giving "" when nothing
									// follows the space.
									if(line.Length > 5){
										orgfrom = line.Substring(6);
										from = su.FromMimeString(orgfrom,firstcharset);
										from = from.Replace("\r" ,"").Replace("\n","");
										// The stored header line carries the decoded display text
										// with CR and LF removed, so m_header shows readable
										// names.
										sn = line.Substring(0,6)+from;
									}
									else{
										orgfrom = "";
										from = "";
										sn = line;
									}
								}
								else if(argll[0].ToLower()=="to:"){
									// Substring(4) skips "To: ".
									to = line.Substring(4);
									to = su.FromMimeString(to,firstcharset);
									to = to.Replace("\r" ,"").Replace("\n","");
									sn = line.Substring(0,4)+to;
								}
								else if(argll[0].ToLower()=="cc:"){
									// Cc is decoded only when a space-separated value follows the
									// name; otherwise the field keeps whatever it held before.
									if(argll.Length > 1){
										cc = line.Substring(4);
										cc = su.FromMimeString(cc,firstcharset);
										cc = cc.Replace("\r" ,"").Replace("\n","");
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="subject:"){
									// Substring(9) skips "Subject: "; a bare "Subject:" leaves the
									// subject empty.
									if(line.Length > 8){
										subject = line.Substring(9);
										subject = su.FromMimeString(subject, firstcharset);
										subject = subject.Replace("\r" ,"").Replace("\n","");
										sn = line.Substring(0,9)+subject;
									}
									else{
										subject = "";
										sn = line;
									}
								}
								else if(argll[0] == "content-type:"){
									if(argll.Length > 1){
										// A non-empty boundary later sends RecMailFunc down the
										// multipart path instead of treating everything after the
										// header as one body.
										boundary = su.GetTagValueIgnoreCase(line , "Boundary");
										charset = su.GetTagValueIgnoreCase(line , "charset");
										if(argll[1].ToLower().IndexOf("html") > -1){
											typehtml = true;
										}
									}
									sn = line;
								}
								else if(argll[0] == "content-transfer-encoding:"){
									if(argll.Length > 1){
										// The encoding token keeps its original case, while
										// GetBodys compares against lowercase names such as
										// "base64".
										tenc = argll[1];
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="date:"){
									if(argll.Length > 1){
										// Substring(6) skips "Date: " before the value is
										// converted by ToSysDate.
										date = su.ToSysDate(line.Substring(6));
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="in-reply-to:"){
									if(argll.Length > 1){
										// Substring(13) skips "In-Reply-To: "; the angle brackets
										// are removed, as for Message-ID.
										inreplyto = line.Substring(13).Replace("<" , "").Replace(">" , "");
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="reply-to:"){
									if(argll.Length > 1){
										replyto = argll[1];
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="x-priority:"){
									if(argll.Length > 1){
										xpriority = argll[1];
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="x-msmail-priority:"){
									// X-Priority and X-MSMail-Priority share one field, so
									// whichever header comes later in the message wins.
									if(argll.Length > 1){
										xpriority = argll[1];
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="sender:"){
									if(argll.Length > 1){
										this.sender = argll[1];
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="x-mailer:"){
									if(argll.Length > 1){
										// Substring(10) skips "X-Mailer: " and keeps the rest,
										// spaces included.
										mailer = line.Substring(10);
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="x-myumail-reply:"){
									if(argll.Length > 1){
										// This header is the one MakeSendMailData writes when it
										// gets an mmid. Substring(17) skips its name and the
										// following space.
										myureply = line.Substring(17).Replace("<","").Replace(">","");
									}
									sn = line;
								}
								else if(argll[0].ToLower()=="disposition-notification-to:"){
									if(line.Length > 28){
										// The notification address, as MakeSendMailData writes it
										// when openret is 1; 29 characters cover the name, colon
										// and space.
										myuans = line.Substring(29);
									}
									sn = line;
								}
								else{
									sn = line;
								}
							}
							else{
								sn ="";
							}

							// Every collected header adds exactly one entry, so m_header keeps the
							// message's header order.
							rtn.Add(sn);
						}
						// Steps past the blank separator so that the caller's m points at the
						// first body line.
						m++;
						return rtn;
					}

					// A line starting with a space or tab continues the previous header: its first
					// whitespace character is replaced by a single space and the text is appended
					// to that header.
					if(line[0]==' ' || line[0]=='\t'){
						string sb= (string)msg[msg.Count-1];
						sb = sb + " "+line.Substring(1);
						msg[msg.Count-1]=sb;
					}
					else{
						msg.Add(line);
					}
				}

				// Reached only when no blank line occurs before the last line.
				return null;
			}

			/**********************************************************************
			 * 本文切り分け
			 * arg :  
			 * ret :
			 **********************************************************************/
			public string GetBodys(ArrayList llines , int m , string tenc , string charset){
				// Joins the lines from m onward with CRLF, dropping a final "." line left by the
				// POP3 terminator, and then decodes the text for a declared charset other than
				// us-ascii.
				StringUtil su = new StringUtil();
				WsString wsb = new WsString();

				string line;
				for(; m < llines.Count ; m++){
					line = (string)llines[m];
					// Only the very last line is checked against ".", so an earlier dot line stays
					// in the body.
					if(m == (llines.Count-1)){
						if(line != "."){
							wsb.Write(line + "\r\n");
						}
					}
					else{
						wsb.Write(line + "\r\n");
					}
				}

				string bs = wsb.GetString();
				// With no charset, or with us-ascii, the text is returned as is, whatever the
				// transfer encoding.
				if(bs != "" && charset != "" && charset != "us-ascii"){

					byte[] debuf= null;
					if(tenc == "base64"){
						// Convert.FromBase64String accepts the CRLFs added above as whitespace, so
						// the joined lines decode as one block.
						debuf = Convert.FromBase64String(bs);
					}
					else if(tenc == "quoted-printable"){
						debuf = su. ConvertQuotedPrintable(bs);
					}
					else if(tenc == "7bit"){
						// For 7bit the text goes through the charset and back, which only changes
						// characters the charset cannot encode.
						debuf = Encoding.GetEncoding(charset).GetBytes(bs);
					}

					// An unrecognised encoding such as 8bit leaves debuf null, and the text is
					// returned unchanged.
					if(debuf != null){
						bs = Encoding.GetEncoding(charset).GetString(debuf);
					}
				}

				return bs;
			}        
    
			/**********************************************************************
			 * 次行チェック
			 * arg :  
			 * ret :
			 **********************************************************************/
			public string CheckNextLine(ArrayList blines , ref int i){
				// Starting after index i, appends each following line that begins with a space or
				// tab, keeping that whitespace and adding one space before it. It advances i past
				// each such line. Example: a next line "\tcharset=x" returns " \tcharset=x" and
				// moves i by one.
				string msg = "";
				int exit = 0;
				while(exit == 0){
					if(i+1 < blines.Count){  
						string line = (string)blines[i+1];
						if(line != ""){
							if(line[0]=='\t' || line[0]==' '){
								msg = msg + " " + line;
								i = i+1;
							}
							else{
								exit = 1;
							}
						}
						else{
							exit = 1;
						}
					}
					else{
						exit = 1;
					}
				}
				return msg;
			}


			/**********************************************************************
			 * BODYの分割ヘッダ
			 * arg :  
			 * ret :
			 **********************************************************************/
			public int GetBHeaders(ArrayList blines , ref string boundary , ref string contenttype , ref string charset , ref string name , ref string filename , ref string tenc){
				// Reads a part's header block and returns the index of its first body line, or -1
				// when the part has no blank line. Only Content-Type is joined with its
				// continuation lines, through CheckNextLine.
				StringUtil su = new StringUtil();
				for(int i = 0 ; i < blines.Count ; i++){
					string line = (string)blines[i];
					if(line == ""){
						return i+1;
					}

					char[] sp = " ".ToCharArray();
					string[] argll = line.Split(sp);
					argll[0] = argll[0].ToLower();

					if(argll[0] == "content-type:"){
						string nl = CheckNextLine(blines , ref i);
						line = line+nl;

						// The media-type token keeps any trailing ';' and is lowercased; for
						// example "Text/Plain;" gives "text/plain;", which GetBBody still matches
						// by prefix.
						contenttype = argll[1].ToLower();
						boundary = su.GetTagValueIgnoreCase(line , "Boundary");
						charset = su.GetTagValueIgnoreCase(line , "charset");
						name = su.GetTagValueIgnoreCase(line , "name");
						if(name != ""){
							// The name is decoded with no fallback charset.
							name = su.FromMimeString(name,"");
						}
					}
					else if(argll[0] == "content-disposition:"){
						// Unlike Content-Type, this line is not joined with its continuation
						// lines, so only the physical Content-Disposition line is searched.
						filename = su.GetTagValueIgnoreCase(line , "filename");
						if(filename != ""){
							filename = su.FromMimeString(filename,"");
						}
					}
					else if(argll[0] == "content-transfer-encoding:"){
						// Lowercased here, so GetPlain and GetAttachment can compare against
						// lowercase names.
						tenc = argll[1].ToLower();
					}
				}

				return -1;
			}
              
			/**********************************************************************
			 * BODYのTEXT
			 * arg :  
			 * ret :
			 **********************************************************************/
			public string GetPlain(StringUtil su , ArrayList blines , int bm , string tenc , string charset , int bh){
				// Joins the part's body lines with CRLF from bm to the end of the part.
				WsString wsb = new WsString();

				int i;
				string line;
				for(i = bm ; i < blines.Count ; i++){
					line = (string)blines[i];
					wsb.Write(line + "\r\n");
				}

				string bs = wsb.GetString();
				if(bs != ""){
					if(bh == 0){
						// Decoding follows the same rules as GetBodys: base64, quoted-printable
						// and 7bit are decoded only when a non-ASCII charset is declared.
						if(charset != "" && charset != "us-ascii"){
							byte[] debuf= null;
							if(tenc == "base64"){
								debuf = Convert.FromBase64String(bs);
							}
							else if(tenc == "quoted-printable"){
								debuf = su. ConvertQuotedPrintable(bs);
							}
							else if(tenc == "7bit"){
								debuf = Encoding.GetEncoding(charset).GetBytes(bs);
							}

							if(debuf != null){
								bs = Encoding.GetEncoding(charset).GetString(debuf);
							}
						}
					}
					else{
						if(charset != "" && charset != "us-ascii"){
							byte[] debuf= null;
							if(tenc == "base64"){
								debuf = Convert.FromBase64String(bs);
							}
							else if(tenc == "quoted-printable"){
								debuf = su. ConvertQuotedPrintable(bs);
							}
							else if(tenc == "7bit"){
								debuf = Encoding.GetEncoding(charset).GetBytes(bs);
							}

							if(debuf != null){
								bs = Encoding.GetEncoding(charset).GetString(debuf);
							}
						}
					}
				}
				return bs;
			}

			/**********************************************************************
			 * BODYの添付ファイル
			 * arg :  
			 * ret :
			 **********************************************************************/
			public gMail.TempFileRec GetAttachment(StringUtil su , ArrayList blines , int bm , string name , string tenc){
				// Collects the part's body and decodes it by transfer encoding. An empty body sets
				// tdat to null, and an encoding other than quoted-printable or base64 leaves it
				// unset.
				gMail.TempFileRec tf = new gMail.TempFileRec();;
				tf.fname = name;
				WsString wsb = new WsString();

				int i;
				string line;
				for(i = bm ; i < blines.Count ; i++){
					line = (string)blines[i];
					wsb.Write(line + "\r\n");
				}

				string bs = wsb.GetString();
				if(bs != ""){
					if(tenc == "quoted-printable"){
						tf.tdat = su.ConvertQuotedPrintable(bs);
					}
					else if(tenc == "base64"){
						tf.tdat = Convert.FromBase64String(bs);
					}
				}
				else{
					tf.tdat = null;
				}
				return tf;
			}
                        
			/**********************************************************************
			 * BODYの処理
			 * arg :  
			 * ret :
			 **********************************************************************/
			public void GetBBody(StringUtil su , ArrayList blines , int bm , string bboundary , string contenttype , string bcharset , string name , string filename , string tenc){
				// Sends a part by media type. For example "multipart/alternative;" recurses into
				// that part's own boundary, "text/plain;" without a name becomes body, and an html
				// subtype becomes html. Any remaining part with a name becomes an attachment; a
				// part without a name that matches none of these is dropped.
				char[] sp = "/".ToCharArray();
				string[] argll = contenttype.Split(sp);
				if(argll[0].IndexOf("multipart") == 0){
					// The nested boundary from the part's own Content-Type splits the part's
					// lines; the outer boundary is not involved.
					GetBoundarys(su , blines , bm , blines.Count, bboundary , bcharset);	
					return;
				}

				// A plain part that carries a name skips this branch and is stored as an
				// attachment. A later plain part overwrites an earlier body.
				if(argll[1].IndexOf("plain") == 0 && name == ""){
					body = GetPlain( su , blines , bm , tenc , bcharset , 0);
					return;
				}
				else if(argll[1].IndexOf("html") == 0){
					html = GetPlain( su , blines , bm , tenc , bcharset , 1);
					typehtml = true;
					return;
				}

				if(name != ""){
					gMail.TempFileRec tf = GetAttachment( su , blines , bm , name , tenc);
					tar.Add(tf);
				}
			}

			/**********************************************************************
			 * 本文の分割を行う
			 * arg :  
			 * ret :
			 **********************************************************************/
			public void GetBoundarys(StringUtil su , ArrayList llines , int m , int cnt, string boundary , string charset){
				// Lines before the first "--boundary" are preamble and are ignored, because blines
				// stays null until then. Each later delimiter processes the lines gathered since
				// the previous one as a part and clears the list. The closing "--boundary--"
				// processes the last part. Example: "--b","Content-Type:
				// text/plain","","hi","--b--" yields body "hi\r\n".
				ArrayList blines = null;
				for( ; m < cnt ; m++){
					string line = (string)llines[m];
					if(line == "--" + boundary){
						if(blines == null){
							blines = new ArrayList();
							continue;
						}
						else{
							string bboundary = "";
							string bcharset = "";
							string contenttype = "";
							string name = "";
							string tenc = "";
							string filename = "";
							int bm = GetBHeaders(blines , ref bboundary , ref contenttype , ref bcharset , ref name , ref filename , ref tenc);
							// A part with no blank line after its headers is skipped without
							// affecting the parts around it.
							if(bm > -1){
								GetBBody(su , blines , bm , bboundary , contenttype , bcharset , name , filename , tenc);
							}
							blines.Clear();
						}
					}
					else if(line == "--" + boundary + "--"){
						if(blines != null){
							string bboundary = "";
							string bcharset = "";
							string contenttype = "";
							string name = "";
							string tenc = "";
							string filename = "";
							int bm = GetBHeaders(blines , ref bboundary , ref contenttype , ref bcharset , ref name , ref filename , ref tenc);
							if(bm > -1){
								GetBBody(su , blines , bm , bboundary , contenttype , bcharset , name , filename , tenc);
							}
						}
					}
					else{
						if(line == ""){
							if(blines != null){
								blines.Add(line);
							}
						}
						else{
							if(blines != null){
								blines.Add(line);
							}
						}
					}

				}
			}

      
			/**********************************************************************
			 * 受信情報作成メイン処理
			 * arg : msg , bflg bflg 0 ヘッダのみ、非0 両方
			 * ret :
			 **********************************************************************/
			public void RecMailFunc(string msg , int bflg){

				// Resets only the fields listed here plus m_header and tar. Fields such as cc,
				// html and typehtml keep values from any earlier call on the same object.
				org = msg;
				mid = "";
				subject = "";
				from = "";
				to = "";
				body = "";
				date = "";

				StringUtil su = new StringUtil();
				this.date1 = su.GetDateString(DateTime.Now,0);
				this.m_header.Clear();

				string line;

				//初期化
				tar.Clear();

				// The Shift-JIS round trip exists only to split lines with ReadLine, which accepts
				// CR, LF or CRLF as line ends.
				Encoding shiftEncoding = Encoding.GetEncoding("SHIFT-JIS");
				MemoryStream memoryStream = new MemoryStream(shiftEncoding.GetBytes(msg));
				StreamReader sr = new StreamReader(memoryStream, shiftEncoding);

				ArrayList lines = new ArrayList();


				line = sr.ReadLine();
				while(line != null){
					lines.Add(line);
					line = sr.ReadLine();
				}

				sr.Close();
				memoryStream.Close();

				string boundary = "";
				string charset = "";
				string tenc = "";
				int m=0;

				// m comes back pointing at the first body line, and boundary, charset and tenc
				// come from the top-level headers.
				m_header = GetHeaders(lines , ref m , ref boundary , ref charset , ref tenc);

				if(m_header != null){
					// A single-part body is decoded as a whole. For multipart, the last line, the
					// POP3 dot, is excluded through the count lines.Count-1.
					if(boundary == ""){
						body = GetBodys(lines , m , tenc , charset);
					}
					else{
						GetBoundarys(su , lines , m , lines.Count-1, boundary , charset);	
					}
				}
			}

    
			/**********************************************************************
			 * 受信情報作成メイン処理
			 * arg : msg , bflg
			 * ret :
			 **********************************************************************/
			public void RecMailFunc_Old(string msg , int bflg){

				// Parses the message in one pass with the flg state machine, collecting headers
				// into m_header, text into body and attachments into tar.
				org = msg;
				mid = "";
				subject = "";
				from = "";
				to = "";
				body = "";
				date = "";

				StringUtil su = new StringUtil();
				this.date1 = su.GetDateString(DateTime.Now,0);
				this.m_header.Clear();

				string line;

				ArrayList header = new ArrayList();

	      
				Encoding shiftEncoding = Encoding.GetEncoding("SHIFT-JIS");
				MemoryStream memoryStream = new MemoryStream(shiftEncoding.GetBytes(msg));
				StreamReader sr = new StreamReader(memoryStream, shiftEncoding);
        
				//メール分解 , bflg 0 ヘッダのみ、非0 両方

				int flg = 0;
				// Index into header where the current part's own header lines start; it is set at
				// each boundary after the first part.
				int bhfw = 0;
				WsString wsb = new WsString();
				//Multipart用
				WsString twsb = null;
				string boundary = "";
				string charset = "";
				ArrayList bheader = new ArrayList();
				string bfilename = "";
				string btransfer = "";

				ArrayList files = new ArrayList();

				
				line = sr.ReadLine();
				while(line != null){
					files.Add(line);
					line = sr.ReadLine();
				}

				sr.Close();
				memoryStream.Close();

				// flg 0 reads the top headers, 1 the text body, 2 the multipart preamble and 3 the
				// first part's headers. flg 4 and 5 read a later part's headers and then its
				// attachment data. The last two lines of the list are never visited.
				for(int finx = 0 ; finx < files.Count-2 ; finx++){
					line = (string)files[finx];
					if(line == ""){
						if(flg == 1){
							wsb.Write("\r\n");
						}
						else{
							header.Add(line);
						}
						
						//新規ヘッダ生成
						if(flg == 0){
							string sn = "";
							for(int i = 0 ; i < header.Count ; i++){
								line = (string)header[i];
								if(line != ""){
									char[] sp = " ".ToCharArray();
									string[] argll = line.Split(sp);
									argll[0] = argll[0].ToLower();
									if(argll[0].ToLower()=="message-id:"){
										mid = line.Substring(12).Replace("<","").Replace(">","");
										sn = line;
									}
									else if(argll[0].ToLower()=="from:"){
										if(line.Length > 5){
											orgfrom = line.Substring(6);
											from = su.MimeDecode(orgfrom);
											sn = line.Substring(0,5)+from;
										}
										else{
											orgfrom = "";
											from = "";
											sn = line;
										}
									}
									else if(argll[0].ToLower()=="to:"){
										to = line.Substring(4);
										to = su.MimeDecode(to);
										sn = line.Substring(0,4)+to;
									}
									else if(argll[0].ToLower()=="subject:"){
										if(line.Length > 8){
											subject = line.Substring(9);
											subject = su.MimeDecode(subject);
											sn = line.Substring(0,9)+subject;
										}
										else{
											subject = "";
											sn = line;
										}
									}
									else if(argll[0] == "content-type:"){
										string name = su.GetTagValueIgnoreCase(line , "Boundary");
										boundary = name;
										charset = su.GetTagValueIgnoreCase(line , "charset");
										sn = line;
									}
									else if(argll[0].ToLower()=="date:"){
										date = su.ToSysDate(line.Substring(6));
										sn = line;
									}
									else{
										sn = line;
									}
								}
								else{
									sn ="";
								}
								m_header.Add(sn);
							}
							// A boundary on the top Content-Type switches to preamble mode;
							// otherwise the body starts at once.
							if(boundary == ""){
								flg = 1;
							}
							else{
								flg = 2;
							}
						}
						else if(flg == 3){
							flg  = 1;
						}
						else if(flg == 4){
							//渡すときに前のをクリアする
							if(twsb != null){
								gMail.TempFileRec tf = new gMail.TempFileRec();;
								tf.fname = bfilename;
								string sb1 = twsb.GetString();
								if(btransfer == "quoted-printable"){
									tf.tdat = su.ConvertQuotedPrintable(sb1);
								}
								else if(btransfer == "base64"){
									tf.tdat = Convert.FromBase64String(sb1);
								}
								tar.Add(tf);
							}

							//渡し終わったらクリア
							for(int rguid = bhfw ; rguid < header.Count ; rguid++){
								line = (string)header[rguid];
								if(line != ""){
									char[] sp = " ".ToCharArray();
									string[] argll = line.Split(sp);
									argll[0] = argll[0].ToLower();
									if(argll[0] == "content-type:"){
										bfilename = su.GetTagValueIgnoreCase(line , "name");
									}
									else if(argll[0] == "content-transfer-encoding:"){
										btransfer = argll[1].ToLower();
									}
								}
							}

							twsb = new WsString();
							flg = 5;
						}
						else if(flg == 6){
							flg = 7;
							bheader.Clear();
						}
						else if(flg == 8){
							flg = 1;
						}
					}
					else if(boundary != "" && line == "--"+boundary){
						header.Add(line);
						if(flg == 2){
							flg  = 3;
						}
						else if(flg == 7){
							flg  = 8;
						}
						else{
							bhfw = header.Count;
							flg = 4;
						}
					}
					else if(boundary != "" && line == "--"+boundary+"--"){
						//渡すときに前のをクリアする
						if(twsb != null){
							gMail.TempFileRec tf = new gMail.TempFileRec();;
							tf.fname = bfilename;
							string sb1 = twsb.GetString();
							if(sb1 != ""){
								if(btransfer == "quoted-printable"){
									tf.tdat = su.ConvertQuotedPrintable(sb1);
								}
								else if(btransfer == "base64"){
									tf.tdat = Convert.FromBase64String(sb1);
								}
							}
							else{
								tf.tdat = null;
							}
							tar.Add(tf);

							twsb = null;
							flg = 4;
						}
					}
					else{

						//分割ヘッダ最後の検索
						if(line.IndexOf("This is a multi-part message") == 0){
							continue;
						}
						else if(flg == 0 || flg== 3 || flg == 4){
							if(line[0]==' ' || line[0]=='\t'){
								string sb= (string)header[header.Count-1];
								sb = sb + " "+line.Substring(1);
								header[header.Count-1]=sb;
							}
							else{
								header.Add(line);
							}
						}
						else if(flg == 8){
							if(line[0]==' ' || line[0]=='\t'){
								string sb= (string)bheader[bheader.Count-1];
								sb = sb + " "+line.Substring(1);
								bheader[bheader.Count-1]=sb;
							}
							else{
								bheader.Add(line);
							}
						}
						else if(flg == 1){
							if(bflg == 0){
								// Each body line is base64-decoded on its own when a non-ASCII
								// charset was declared, so the body is expected to be base64 whole
								// lines.
								if(charset != "" && charset != "us-ascii" && line != "." && line !=""){
									byte[] debuf = Convert.FromBase64String(line);
									line = Encoding.GetEncoding(charset).GetString(debuf);
								}
								wsb.Write(line + "\r\n");
							}
						}
						else if(flg == 2){
							header.Add(line);
						}
						else if(flg == 5){
							if(bflg == 0){
								twsb.Write(line + "\r\n");
							}
						}
					}
				}
				body = wsb.GetString();
			}
		}





		/**********************************************************************
		 * コンストラクタ
		 * arg :
		 * ret :
		 **********************************************************************/
		public gMail()
		{
		}


		/// <summary>
		/// Base64変換
		/// </summary>
		private string ConvertToBase64(string ss){
			// Empty input gives ""; otherwise the Shift-JIS bytes of the string are base64-encoded
			// on one line.
			if(ss.Length <= 0){
				return "";
			}
			byte[] enc = System.Text.Encoding.GetEncoding("SHIFT-JIS").GetBytes(ss);

			// Chage to baae64
			string s1 = Convert.ToBase64String(enc, 0, enc.Length);
			return s1;
		}


		/// <summary>
		/// 送信メイン処理
		/// </summary>
		public int SendMail(string host , int port , string login , string passwd ,string to , string from , string sdata){
			// Returns 0 on success. The failure codes are -1001 when the greeting is not 220,
			// -1002 when AUTH PLAIN gets a 5xx reply, -1003 or -1004 when MAIL FROM or RCPT TO
			// gets no 250, and -1017 for a DATA or payload failure or any exception.
			int rc = 0;
			string hostname = PcCtrl.GetHostName();

			StringUtil su = new StringUtil();

			string line="";

			TcpClient client = new TcpClient();
			// Each read and write waits up to 10000 ms before the socket call throws, which the
			// catch below turns into -1017.
			client.ReceiveTimeout = 10000;
			client.SendTimeout = 10000;
      
			try{

				//TCP接続コネクション生成・制御
				client.Connect(  host , port );
				NetworkStream stream = client.GetStream();

				line = ReceiveData(stream);
				if(line.IndexOf("220") != 0){
					client.Close();
					return -1001;
				}

				//SMTP-AUTH認証
				if(login != ""){
					SendData(stream, "EHLO " + hostname + "\r\n");
					line = gMail.ReceiveData(stream);

					// A 5xx reply to EHLO makes the code reset and greet with HELO, and the dialog
					// then goes on without authenticating.
					if(line[0] == '5'){
						SendData(stream, "RSET\r\n");
						line = gMail.ReceiveData(stream);

						SendData(stream, "HELO " + hostname + "\r\n");
						line = gMail.ReceiveData(stream);
					}
					else{
						// AUTH PLAIN expects authorisation id, login id and password separated by
						// NUL characters; the login fills both ids. Example: "u" and "p" give
						// "u\0u\0p" before base64 encoding.
						string sn = login + ((char)0) + login + ((char)0) + passwd;
						string sdat = ConvertToBase64(sn);
						SendData(stream, "AUTH PLAIN " + sdat + "\r\n");
						line = gMail.ReceiveData(stream);
						if(line[0] == '5'){
							SendData(stream, "QUIT\r\n");
							line = gMail.ReceiveData(stream);
							stream.Close();
							return -1002;
						}
					}
				}
				else{
					SendData(stream, "HELO " + hostname + "\r\n");
					line = gMail.ReceiveData(stream);
				}

				string sfrom = su.TrimFrom(from);
				SendData(stream, "MAIL FROM:" + sfrom + "\r\n");
				line = gMail.ReceiveData(stream);
				if(line.IndexOf("250") != 0){
					stream.Close();
					return -1003;
				}


				string sto = su.TrimFrom(to);
				SendData(stream, "RCPT TO:" + sto + "\r\n");
				line = gMail.ReceiveData(stream);
				if(line.IndexOf("250") != 0){
					stream.Close();
					return -1004;
				}

				SendData(stream, "DATA\r\n");
				line = gMail.ReceiveData(stream);
				if(line.IndexOf("354") != 0){
					stream.Close();
					return -1017;
				}

				// sdata must already end with "\r\n.\r\n", as MakeSendMailData writes it.
				// Otherwise the server keeps waiting, the read times out and the catch returns
				// -1017.
				SendData(stream,sdata);
				line = gMail.ReceiveData(stream);
				if(line.IndexOf("250") != 0){
					stream.Close();
					return -1017;
				}

				SendData(stream, "QUIT\r\n");
				line = gMail.ReceiveData(stream);

				client.Close();
			}
			catch{
				// Any exception maps to the same code as a rejected DATA step, so callers cannot
				// tell the two apart.
				rc = -1017;
			}

			return rc;
		}



		/// <summary>
		/// Message-ID作成
		/// </summary>
		public string GetMessageId(string sn){
			string rtn = "";

			string host = Dns.GetHostName();
			DateTime dt = DateTime.Now;
			// The stamp is year, month, day, hour and minute, then ".AA", then seconds times 1000
			// plus milliseconds in five digits, then the host name and sn. Example: second 7 and
			// millisecond 42 give 7042, written "07042".
			rtn = dt.Year.ToString("0000")+dt.Month.ToString("00")+dt.Day.ToString("00")+dt.Hour.ToString("00")+dt.Minute.ToString("00")+".AA"+ ((dt.Second*1000)+dt.Millisecond).ToString("00000") + host + "." + sn;
			return rtn;
		}

		/// <summary>
		/// Message-boundary作成
		/// </summary>
		public string GetBoundaryId(string sn){
			DateTime dt = DateTime.Now;
			string rtn;
			// The stamp runs down to the second, with milliseconds padded to three digits; sn is
			// appended to keep boundaries distinct within one millisecond.
			rtn = "------------------myuMail."+dt.Year.ToString("0000")+dt.Month.ToString("00")+dt.Day.ToString("00")+dt.Hour.ToString("00")+dt.Minute.ToString("00")+dt.Second.ToString("00")+"."+ dt.Millisecond.ToString("000") + sn;
			return rtn;
		}

    
		/**********************************************************************
		 * 送信メール作成
		 * arg : 
		 * ret : 
		 **********************************************************************/
		public string MakeSendMailData(string to , string from , string subject , string cc , string bcc , string body , ArrayList afiles , string mid , string sn , int openret , string version){
			// Same payload as the full overload, with no X-MyuMail-Reply header.
			string rtn = MakeSendMailData(to,from,subject,cc,bcc,body,afiles,mid,sn,"",openret,version);
			return rtn;
		}

		/// <summary>
		/// Returns the first comma-separated address after TrimFrom; an empty string is returned as
		/// is.
		/// </summary>
		public string GetHeadMail(string mails){
			if(mails != ""){
				char[] sp = ",".ToCharArray();
				string[] mail = mails.Split(sp);
				StringUtil su = new StringUtil();
				string rtn = su.TrimFrom(mail[0]);

				return rtn;
			}
			return mails;
		}

		/// <summary>
		/// Builds the complete DATA payload, including the terminating dot line, for SendMail and
		/// SendMailFunc. bcc is not written into any header; SendMailFunc delivers to those
		/// recipients only through RCPT TO.
		/// </summary>
		public string MakeSendMailData(string to , string from , string subject , string cc , string bcc , string body , ArrayList afiles , string mid , string sn , string mmid, int openret , string version){
			StringUtil su = new StringUtil();
			string boundary = this.GetBoundaryId(sn);

			WsString wss = new WsString();

			//MessageIDヘッダ
			wss.Write("Message-Id: <" + GetMessageId(sn) + ">\r\n");
			wss.Write("From: " + su.ToMimeString(from,"iso-2022-jp") + "\r\n");
			wss.Write("Date: " + su.GetDateString(30) + "\r\n");
			wss.Write("To: " + su.ToMimeString(to,"iso-2022-jp") + "\r\n");
			if(cc != ""){
				wss.Write("Cc: " + su.ToMimeString(cc,"iso-2022-jp") + "\r\n");
			}
			wss.Write("Subject: " + su.ToMimeString(subject,"iso-2022-jp") + "\r\n");

			if(mid != ""){
				wss.Write("In-Reply-To: <" + mid + ">\r\n");
			}
			if(mmid != ""){
				wss.Write("X-MyuMail-Reply: <" + mmid + ">\r\n");
			}
			// openret 1 asks for a read notification to the sender's first address.
			if(openret == 1){
				wss.Write("Disposition-Notification-To: " + this.GetHeadMail(from) + "\r\n");
			}
			wss.Write("MIME-Version: 1.0\r\n");
			wss.Write("X-Mailer: " + version + "\r\n");

			//添付ファイルが存在した場合
			if(afiles != null && afiles.Count > 0){
				wss.Write("Content-Type: multipart/mixed;\r\n");
				wss.Write("\tboundary=\"" + boundary + "\"\r\n");
				wss.Write("\r\nThis is multipart message.\r\n");
				wss.Write("\r\n--" + boundary + "\r\n");
			}

			//BODYのエンコード
			if(su.IsDoubleWord(body)){
				wss.Write("Content-Type: text/plain; charset=iso-2022-jp\r\n");
				wss.Write("Content-Transfer-Encoding: base64\r\n\r\n");
				string decbody= su.MimeEncode(body,"iso-2022-jp");
				string[] tmps = su.GetDivLines(decbody,95);
				for(int tmpi = 0 ; tmpi < tmps.Length ; tmpi++){
					wss.Write(tmps[tmpi] + "\r\n");
				}
			}
			else{
				//BODYは改行単位に分割しないとだめ
				wss.Write("Content-Type: text/plain; charset=us-ascii\r\n\r\n");
				string[] tmps = su.GetDivLines(body,95);
				if(tmps != null){
					for(int tmpi = 0 ; tmpi < tmps.Length ; tmpi++){
						// Dot-stuffing: a line starting with "." gets one more, so ".x" is sent as
						// "..x" and the server does not read it as the end of DATA. Base64 lines
						// need no stuffing, because the base64 alphabet has no dot.
						wss.Write((tmps[tmpi].StartsWith(".") ? "." : "") + tmps[tmpi] + "\r\n");
					}
				}
			}

			//添付ファイルの書き出し
			if(afiles != null && afiles.Count > 0){
				for(int fi = 0 ; fi < afiles.Count ; fi++){
					gMail.TempFileRec tf = (gMail.TempFileRec)afiles[fi];

					string itemname1 = su.ToMimeString(tf.fname,"iso-2022-jp");
					wss.Write("\r\n--" + boundary + "\r\n");
					wss.Write("Content-Type: application/octet-stream;\r\n");
					wss.Write("\tname=\"" + itemname1 + "\"\r\n");
					wss.Write("Content-Transfer-Encoding: base64\r\n");
					wss.Write("Content-Disposition: attachment;\r\n");
					wss.Write("\tfilename=\"" + itemname1 + "\"\r\n\r\n");

					// Every attachment is sent as application/octet-stream in base64 lines of 76
					// characters, the MIME line limit.
					string as1 = System.Convert.ToBase64String(tf.tdat);
					string[] tmps1 = su.GetDivLines(as1,76);
					for(int tmpi = 0 ; tmpi < tmps1.Length ; tmpi++){
						wss.Write(tmps1[tmpi] + "\r\n");
					}
				}
				wss.Write("\r\n--" + boundary + "--\r\n");
			}
			// The CRLF, dot, CRLF sequence ends the SMTP DATA phase.
			wss.Write("\r\n.\r\n");
			string ret= wss.GetString();
			return ret;
		}

    
		/**********************************************************************
		 * 送信メール作成
		 * arg : 
		 * ret : 
		 **********************************************************************/
		public string SendMailFunc(string host , int port , string to , string from , string subject , string cc , string bcc , string body , ArrayList afiles , string login , string passwd , string mid , string sn , string version){

			// Sends with openret 0 and no mmid. Server replies are read only to keep command and
			// response in step; none is checked. Returns the sent payload, or null when any step
			// throws.
			string buf = MakeSendMailData(to , from , subject , cc , bcc , body , afiles , mid , sn , 0 , version);
      
			StringUtil su = new StringUtil();

			TcpClient client = new TcpClient();
			client.ReceiveTimeout = 10000;
			client.SendTimeout = 10000;
			try{
      
				//TCP接続コネクション生成・制御
				client.Connect(  host , port );
				NetworkStream stream = client.GetStream();
      
				//ダミー読み出し
				ReceiveData(stream);
          
				SendData(stream, "HELO client.example\r\n");

				ReceiveData(stream);
				string sfrom = su.TrimFrom(from);

				SendData(stream,  "MAIL FROM:" + sfrom + "\r\n");

				ReceiveData(stream);
				string sto = su.TrimFrom(to);

				SendData(stream,  "RCPT TO:" + sto + "\r\n");

				ReceiveData(stream);

				// Cc and Bcc recipients each get their own RCPT TO. Example: cc "a@x, b@y" and an
				// empty bcc split into "a@x", " b@y" and "", and the empty entry is skipped.
				foreach(string rcpt in (cc + "," + bcc).Split(',')){
					if(rcpt.Trim() != ""){
						SendData(stream,  "RCPT TO:" + su.TrimFrom(rcpt) + "\r\n");
						ReceiveData(stream);
					}
				}

				SendData(stream, "DATA\r\n");
				ReceiveData(stream);

				SendData(stream,buf);
				ReceiveData(stream);

				SendData(stream, "QUIT\r\n");
				ReceiveData(stream);

				//切断
				client.Close();
				return buf;
			}
			catch{
			}
			return null;
		}

    

		/**********************************************************************
		 * 送信メール作成
		 * arg : 
		 * ret : 
		 **********************************************************************/
		public string SendMailFunc_tmp(string host , int port , string to , string from , string subject , string body , ArrayList afiles , string login , string passwd , string sn , string version){

			// Here afiles holds file paths as strings, not TempFileRec entries as in the other
			// send methods.
			System.Net.Mail.MailMessage message = new System.Net.Mail.MailMessage(from , to , subject , body);


            //ヘッダーにXMailerを追加
            message.Headers.Add("X-Mailer", version);

            //添付ファイルデータ追加
            if (afiles != null)
            {
                for (int i = 0; i < afiles.Count; i++)
                {
                    string sa = (string)afiles[i];
                    message.Attachments.Add(new System.Net.Mail.Attachment(sa));
                }
            }

			//送信
			System.Net.Mail.SmtpClient sc = new System.Net.Mail.SmtpClient();
			sc.Host = host;
			sc.Port = port; 
			// Any non-null login, even "", sets credentials and turns on SSL.
			if(login != null){
				sc.Credentials = new System.Net.NetworkCredential(login , passwd) ;
				sc.EnableSsl = true;
			}

			string rtn = null;
            try
            {
                // Allows five minutes (300000 ms) for the whole send.
                sc.Timeout = 5 * 60 * 1000;

                sc.Send(message);

                // On success returns one "Name: value" line per header in message.Headers; on
                // failure rtn stays null.
                rtn = "";
                for (int i = 0; i < message.Headers.Keys.Count; i++)
                {
                    string ssd = message.Headers.Keys[i];
                    string sss = message.Headers[ssd];
                    rtn = rtn + ssd + ": " + sss + "\r\n";
                }
			}
			catch{
			}

			// Disposing the message also releases the attachment files opened from their paths,
			// whether or not the send succeeded.
			message.Dispose();

			return rtn;
		}

		/// <summary>
		/// 新着メール数受信（POP BEFORE SMTP対応）
		/// </summary>
		public int ReceiveMailCount(string host , int portno , string user , string passwd , bool delflg , ref string emsg){
			// Logs in with USER and PASS and returns the message count from STAT. It returns -1
			// with emsg set when any step fails, including a -ERR reply, which ReceiveData raises
			// as an exception.
			int rc = -1;
			string line="";

			TcpClient client = new TcpClient();
			client.ReceiveTimeout = 10000;
			client.SendTimeout = 10000;

			try{
				//TCP接続コネクション生成・制御
				client.Connect(  host , portno );

				//NetworkStream取得
				NetworkStream stream = client.GetStream();

				//サーバから最初の110レスポンス
				line = ReceiveData(stream);

				//ユーザ名送信
				SendData(stream, "USER " + user +"\r\n");
				//レスポンスコード（+OK）受理
				line = ReceiveData(stream);

				//パスワード送信
				SendData(stream,  "PASS " + passwd + "\r\n");
				//レスポンス（+OK）受理
				line = ReceiveData(stream);
          
				//ヘッドコマンド送信
				SendData(stream, "STAT\r\n");
				line = ReceiveData(stream);
				// The STAT reply "+OK 3 1200" splits into "+OK", "3" and "1200", so the count is
				// 3.
				rc = Int32.Parse(line.Split(' ')[1]);

				// QUIT
				SendData(stream, "QUIT\r\n");
				// 受信確認文字列
				line = ReceiveData(stream);

			}
			catch{
				emsg = "送受信エラー" ;
				client.Close();
			}
			finally{
				client.Close();
			}
			return rc;
		}

		/// <summary>
		/// 文字セットを取得する
		/// </summary>
		public string GetCharSet(byte[] buf){
			// Finds the charset parameter of the first Content-Type header in the raw bytes,
			// including its continuation lines. A non-multipart Content-Type without a charset
			// gives iso-2022-jp. A multipart one is dropped and the search moves on to the next
			// Content-Type.
			string line;
			StringUtil su = new StringUtil();

			Encoding demp = Encoding.Default;
			int lasti = 0;
			int	i;
			string cstr = "";
			string hmsg = "";

			int findcsflg = 0;
			for(i = 0 ; i < buf.Length ; i++){
				if(buf[i] == 0x0a){
					// The length leaves out the byte before LF as a CR. A CRLF blank line starting
					// at lasti has length 0 and gives "", which ends a collected Content-Type.
					line =  demp.GetString(buf,lasti,i-1-lasti);
					if(line != ""){
						if(cstr != ""){
							if(line == ""){
								findcsflg = 1;
							}
							else if(line[0] == ' ' || line[0]=='\t'){
								cstr = cstr + line;
							}
							else{
								findcsflg = 1;
							}
						}
						else{
							char[] sp = " ".ToCharArray();
							string[] lines = line.Split(sp);
							if(lines[0].ToLower()=="content-type:"){
								cstr = line;
							}
						}
					}
					else{
						if(cstr != ""){
							findcsflg = 1;
						}
					}

					if(findcsflg == 1){
						hmsg = su.GetTagValueIgnoreCase(cstr , "charset");
						if(hmsg != ""){
							return hmsg;
						}
						else{
							if(cstr.IndexOf("multipart") == -1){
								return "iso-2022-jp";
							}
							else{
								findcsflg = 0;
								cstr="";
							}
						}
					}

					lasti = i + 1;
					// Skips the first byte of the next line, which is not checked for LF.
					i++; 
				}
			}
			return "iso-2022-jp";
		}

		/// <summary>
		/// 日本語文字列を取得する
		/// </summary>
		public string ConvertMailMessage(byte[] buf){
			// Decodes every LF-terminated line in the detected charset, drops a CR before the LF
			// and re-emits each line with CRLF. Bytes after the last LF are left out.
			StringUtil su = new StringUtil();

			string charset = GetCharSet(buf);

			WsString wss = new WsString();

			// Encoding.GetEncoding throws on a charset name the platform does not know, and the
			// callers' catch handles it.
			Encoding gs = Encoding.GetEncoding(charset);

			int lasti = 0;
			int	i;
			int pr;
			string wstr;
			for(i = 0 ; i < buf.Length ; i++){
				if(buf[i] == 0x0a){
					pr = 0;
					if(i > 0 && buf[i-1] == 0x0d){
						pr = 1;
					}
					// Example: the line "A\r\n" gives pr 1 and a length of 1, so only "A" is
					// decoded.
					wstr = gs.GetString(buf,lasti,i-pr-lasti);
					wss.Write(wstr + "\r\n");
					lasti = i + 1;
					i++; 
				}
			}
			string sret = wss.GetString();
			return sret;
		}



		/// <summary>
		/// 受信Message-idの生成
		/// </summary>
		public RecMessageId[] GetRecMessageId(string msg){

			// Parses a UIDL listing into RecMessageId entries, using the first token as the
			// message number and the second as the id. Returns null when no entry line is found.
			RecMessageId[] maillist = null;

			ArrayList midlist = new ArrayList();

			//メールデータを1行にMessageIdが大量にあるのでありえない。
			//なのでバイナリでは判断しない
			Encoding shiftEncoding = Encoding.GetEncoding("SHIFT-JIS");
			MemoryStream memoryStream = new MemoryStream(shiftEncoding.GetBytes(msg));
			StreamReader sr = new StreamReader(memoryStream, shiftEncoding);


			string line="";


			//-OK 以下はmessag-idが入っている。
			line = sr.ReadLine();
			// The second ReadLine skips the +OK status line, so parsing starts at the first entry.
			line = sr.ReadLine();
			string[] mn;
			while(line != null){
				if(line != "."){
					char[] spc = " ".ToCharArray();

					mn = line.Split(spc);

					if(mn.Length > 1){
						RecMessageId one = new RecMessageId();
						// Convert.ToInt32 throws on a non-numeric first token, for example on
						// wrapped text.
						one.m_no = Convert.ToInt32(mn[0]);
						one.m_messageid = mn[1];
						midlist.Add(one);
					}
				}
				line = sr.ReadLine();
			}

			sr.Close();
			memoryStream.Close();

			if(midlist.Count > 0){
				maillist = new RecMessageId[midlist.Count];
				for(int i = 0 ; i < midlist.Count ; i++){
					maillist[i] = (RecMessageId)midlist[i];
				}
			}

			return maillist;
		}


		/// <summary>
		/// MessageIdを呼び出す
		/// </summary>
		public RecMessageId[] ReceiveMessageId(string host , int portno , string user , string passwd , ref string emsg){
			// Logs in, sends UIDL and reads the listing up to its dot terminator. Returns the
			// parsed entries, or null with emsg set on failure.
			RecMessageId[] rlines = null;

			string line="";

			TcpClient client = new TcpClient();
			client.ReceiveTimeout = 10000;
			client.SendTimeout = 10000;


			try{
				//TCP接続コネクション生成・制御
				client.Connect(  host , portno );
				//NetworkStream取得
				NetworkStream stream = client.GetStream();

				//サーバから最初の110レスポンス
				line = ReceiveData(stream);

				//ユーザ名送信
				SendData(stream, "USER " + user +"\r\n");
				//レスポンスコード（+OK）受理
				line = ReceiveData(stream);

				//パスワード送信
				SendData(stream,  "PASS " + passwd + "\r\n");
				//レスポンス（+OK）受理
				line = ReceiveData(stream);


				//ヘッドコマンド送信
				SendData(stream,  "UIDL\r\n");
				line = ReceiveData(stream , true);
				rlines = GetRecMessageId(line);



				// QUIT
				SendData(stream, "QUIT\r\n");
				// 受信確認文字列
				line = gMail.ReceiveData(stream);

			}
			catch{
				emsg = "送受信エラー" ;
				client.Close();
			}
			finally{
				client.Close();
			}

			return rlines;
		}


		/// <summary>
		/// 新着メール受信（POP BEFORE SMTP対応）
		/// </summary>
		public RecMail[] ReceiveMail(string host , int portno , string user , string passwd , bool delflg , ArrayList ids , ref string emsg){
			// For each "number uid" entry in ids, retrieves that message, parses it and sets
			// m_uid, deleting it on the server when delflg is true. rlines[i] matches ids[i].
			// Returns null when ids is empty. Nothing here catches exceptions, so a -ERR reply or
			// a timeout reaches the caller.
			RecMail[] rlines = null;

			string line="";

			TcpClient client = new TcpClient();
			client.ReceiveTimeout = 10000;
			client.SendTimeout = 10000;
			client.Connect(  host , portno );

			//NetworkStream取得
			NetworkStream stream = client.GetStream();

			//サーバから最初の110レスポンス
			line = ReceiveData(stream);

			//ユーザ名送信
			SendData(stream, "USER " + user +"\r\n");
			//レスポンスコード（+OK）受理
			line = ReceiveData(stream);

			//パスワード送信
			SendData(stream,  "PASS " + passwd + "\r\n");
			//レスポンス（+OK）受理
			line = ReceiveData(stream);

			if(ids.Count>0){
				rlines = new RecMail[ids.Count];
				for(int i = 0 ; i < ids.Count ; i++){
					string sn = (string)ids[i];
					char[] spc = " ".ToCharArray();
					string[] names;
					names = sn.Split(spc);

					int j = Convert.ToInt32(names[0]);

					SendData(stream, "RETR "+ j.ToString() + "\r\n");
					byte[] buf = ReceiveBuf(stream,true);
					line = ConvertMailMessage(buf);
					// Cutting at the first CRLF removes the +OK status line from RETR before
					// RecMail sees the message.
					rlines[i] = new RecMail(line.Substring(line.IndexOf("\r\n")+2));

					rlines[i].m_uid = names[1];

					if(delflg){
						SendData(stream, "DELE "+ j.ToString() + "\r\n");
						line = ReceiveData(stream);
					}
				}
			}

			// QUIT
			SendData(stream, "QUIT\r\n");
			// 受信確認文字列
			line = ReceiveData(stream);

			client.Close();

			return rlines;
		}

		/// <summary>
		/// 読み込みデータを置くかれたサーバからのベータを読み込む方法
		/// </summary>
		private static string ReceiveData(NetworkStream stream , bool multiLines , int bufferSize , Encoding enc){
			//barray1 用にメモリを確保する 
			byte[] buf = new byte[bufferSize];
			// Reads chunks into ms and re-decodes the whole buffer each time. It stops once no
			// further data is waiting and the text ends correctly: with CRLF for a single-line
			// reply or any -ERR, and with "\r\n.\r\n" for a multi-line reply. Example: "+OK\r\n1
			// a\r\n" followed by a pause keeps a multi-line read waiting.
			int size;
			string wstr = "";
			MemoryStream ms = new MemoryStream();
			do{
				size = stream.Read(buf,0,buf.Length);
				ms.Write(buf,0,size);
				wstr = enc.GetString(ms.ToArray());  
      
				if(stream.DataAvailable == false){
					if(multiLines == false || wstr.StartsWith("-ERR")){
						if(wstr.EndsWith("\r\n") == false){
							continue;
						}
					}
					if(multiLines == false || wstr.EndsWith("\r\n.\r\n")){
						break;
					}
				}
			}while(true);
			ms.Close();

			//エラー受信ならば、文字列の解析を行っていくが、とりあえずはこのままで。
			if(wstr.StartsWith("-ERR")){
				// -ERR becomes ApplicationException, which the POP3 methods' catch blocks turn
				// into an emsg.
				throw new ApplicationException("Received Error");
			}
			return wstr;
		}


		/// <summary>
		/// 読み込みデータを置くかれたサーバからのベータを読み込む方法
		/// </summary>
		private static byte[] ReceiveBuf(NetworkStream stream , bool multiLines , int bufferSize ){
			//barray1 用にメモリを確保する 
			byte[] buf = new byte[bufferSize];
			// ASCII is used only to test for the end markers; the raw bytes are returned so the
			// charset can be chosen later by GetCharSet.
			Encoding enc = System.Text.Encoding.ASCII;
			int size;
			string wstr = "";
			MemoryStream ms = new MemoryStream();
			do{
				size = stream.Read(buf,0,buf.Length);
				ms.Write(buf,0,size);
				wstr = enc.GetString(ms.ToArray());  

				if(stream.DataAvailable == false){
					if(multiLines == false || wstr.StartsWith("-ERR")){
						if(wstr.EndsWith("\r\n") == false){
							continue;
						}
					}
					if(multiLines == false || wstr.EndsWith("\r\n.\r\n")){
						break;
					}
				}
			}while(true);
			ms.Flush();
    
			// Rewinds before copying, because the writes left the position at the end.
			ms.Seek(0,SeekOrigin.Begin);
			byte[] rbuf = new byte[ms.Length];
			ms.Read(rbuf,0,rbuf.Length);
			ms.Close();

			//エラー受信ならば、文字列の解析を行っていくが、とりあえずはこのままで。
			if(wstr.StartsWith("-ERR")){
				throw new ApplicationException("Received Error");
			}
			return rbuf;
		}



		/// <summary>
		/// 読み込みデータを置くかれたサーバからのベータを読み込む方法
		/// </summary>
		private static string ReceiveData(NetworkStream stream ,bool multiLines , int bufferSize){
			// The text overloads decode replies with code page 50220.
			return ReceiveData(stream , multiLines , bufferSize, System.Text.Encoding.GetEncoding(50220));
		}
		private static string ReceiveData(NetworkStream stream ,bool multiLines ){
			// Each Read asks for up to 65536 bytes.
			return ReceiveData(stream , multiLines , 64 * 1024);
		}
		private static string ReceiveData(NetworkStream stream ){
			// The default expects a one-line reply ending in CRLF.
			return ReceiveData(stream , false);
		}
		private static byte[] ReceiveBuf(NetworkStream stream ,bool multiLines ){
			return ReceiveBuf(stream , multiLines , 64 * 1024);
		}

    



		/**********************************************************************
		 * チェックする
		 * arg :  
		 * ret :
		 **********************************************************************/
		public int ByCheck(gMail.RecMail rmail , string byfrom , string bysubject , string bynai ){
			// Returns -1 when all three filters are null, 1 when any given filter fails and 0 when
			// every given filter matches. From matches as a substring, Subject exactly and the
			// body only as a prefix. Example: a matching byfrom sets 0, a differing subject sets
			// 1, and a later body match cannot undo the 1. GetMail keeps only 0, so passing no
			// filters keeps nothing.
			int rc = -1;

			//問い合わせ
			if(byfrom != null){
				if(rmail.from.IndexOf(byfrom) > -1){
					rc = 0;
				}
				else{
					rc = 1;
				}
			}
			if(bysubject != null){
				if(rmail.subject == bysubject){
					if(rc != 1){
						rc = 0;
					}
				}
				else{
					rc = 1;
				}
			}
			if(bynai != null){
				if(rmail.body.IndexOf(bynai) == 0){
					if(rc != 1){
						rc = 0;
					}
				}
				else{
					rc = 1;
				}
			}

			return rc;
		}

		/**********************************************************************
		 * 受信チェック
		 * arg :  
		 * ret :
		 **********************************************************************/
		public RecMail[] GetMail(string host , int portno , string user , string passwd , bool delflg , string byfrom , string bysubject , string bynai , ref string emsg){

			// Uses STAT to count messages and retrieves each with RETR. It keeps the messages that
			// pass ByCheck and deletes only those when delflg is true. After an error, the
			// messages collected so far are still returned together with emsg. Returns null when
			// none matched.
			ArrayList files = new ArrayList();
			RecMail[] rlines = null;

			string line="";

			TcpClient client = new TcpClient();
			client.ReceiveTimeout = 10000;
			client.SendTimeout = 10000;

			try{
				//TCP接続コネクション生成・制御
				client.Connect(  host , portno );
				//NetworkStream取得
				NetworkStream stream = client.GetStream();

				//サーバから最初の110レスポンス
				line = ReceiveData(stream);

				//ユーザ名送信
				SendData(stream, "USER " + user +"\r\n");
				//レスポンスコード（+OK）受理
				line = ReceiveData(stream);

				//パスワード送信
				SendData(stream,  "PASS " + passwd + "\r\n");
				//レスポンス（+OK）受理
				line = ReceiveData(stream);
          
				//-OK? ## octets 以下はメールサイズが入っている。
				SendData(stream, "STAT" + "\r\n");
				line = ReceiveData(stream);

				int num;
				num = Int32.Parse(line.Split(' ')[1]);


				if(num > 0){
					// POP3 message numbers start at 1 and run up to the STAT count.
					for (int i = 1 ; i <= num ;i++){
          
						//受信処理
						SendData(stream, "RETR "+ i.ToString() + "\r\n");
						byte[] buf = ReceiveBuf(stream,true);
						line = ConvertMailMessage(buf);

						gMail.RecMail rmail = new gMail.RecMail(line.Substring(line.IndexOf("\r\n")+2));

						//条件に合わない
						if(ByCheck(rmail , byfrom , bysubject , bynai) != 0){
							continue;
						}

						files.Add(rmail);

						// メール削除
						if(delflg){
							SendData(stream, "DELE "+ i.ToString() + "\r\n");
							line = ReceiveData(stream);
						}
					}
				}


				// QUIT
				SendData(stream, "QUIT\r\n");
				// 受信確認文字列
				line = ReceiveData(stream);

			}
			catch{
				emsg = "送受信エラー" ;
				client.Close();
			}
			finally{
				client.Close();
			}

			if(files.Count > 0){
				rlines = new RecMail[files.Count];
				for(int i = 0 ; i < files.Count ; i++){
					rlines[i] = (gMail.RecMail)files[i];
				}
			}

			return rlines;
		}




    
		/// <summary>
		/// 送信用メソッド
		/// </summary>
    
		// 文字列を送信する
		//   引数：　NetworkStreamと送信文字列
		//   戻り値：なし
		private static void SendData(NetworkStream stream, string msg,Encoding enc){
			//文字列を適当なエンコードでbyteに変換
			byte[] byteArray = enc.GetBytes(msg);
			//ストリームに書き出し
			stream.Write(byteArray, 0, byteArray.Length);
			//表示(表示のみ、認証情報は伏せる)
			string logmsg = msg;
			// Writes the command before logging it. The console copy masks everything after the
			// last space, so "PASS secret\r\n" logs as "PASS ****".
			if(msg.StartsWith("PASS ") || msg.StartsWith("AUTH PLAIN ")){
				logmsg = msg.Substring(0, msg.LastIndexOf(' ') + 1) + "****\r\n";
			}
			System.Console.Write("C: " + logmsg);
		}
		// SendData呼び出しの簡素化のためのオーバーロード
		private static void SendData(NetworkStream stream, string msg){
			// Encoding.ASCII turns any non-ASCII character into '?', so commands and payloads must
			// already be 7-bit text.
			SendData(stream, msg, System.Text.Encoding.ASCII);
		}
	}
}
