/*
 * Implements a POP3 and SMTP client over a TcpClient, optionally wrapped in an SslStream, plus
 * helpers that build outgoing MIME text and parse received mail. Open connects and logs in, and it
 * must run first, because every later command writes to the stream it sets up; m_ssl decides
 * whether the raw stream or sslstream is used. POP callers list messages with GetMailInfo and
 * fetch them by number with ReadTopMail, ReadAllMail or the ReadStart/ReadMail/ReadEnd chunk loop,
 * and Close sends QUIT. SMTP sending runs SmtpInfo and AddTo, then SendStart, repeated SendMail
 * calls and SendEnd, with the host-based SendMail overload driving the whole sequence. The nested
 * RecMail class turns a received message string into header fields, body, HTML and attachments.
 */
namespace calriRio
{
	using System;
	using System.IO;
	using System.Net;
	using System.Net.Sockets;
	using System.Security.Cryptography;
	using System.Net.Security;
	using System.Text;
	using System.Collections;
	using quaneTro;

	/// <summary>
	/// Each instance owns one TcpClient, created with the object and connected by Open. After Close
	/// the socket is gone, so another session needs a new MailFile, which is why GetMailInfos
	/// creates its own.
	/// </summary>
	public class MailFile 
	{
		TcpClient client = new TcpClient();
		/// <summary>
		/// stream is the raw socket stream, and sslstream wraps it when Open is asked for SSL.
		/// m_ssl selects which one every send and read uses: 0 means the raw stream and any other
		/// value means sslstream.
		/// </summary>
		private NetworkStream stream;
		private SslStream sslstream;
		public int	m_ssl;

		/// <summary>
		/// Protocol selectors passed as the ps argument of Open.
		/// </summary>
		public static 	int	POP	= 0;
		public static 	int	SMTP= 1;
		
		/// <summary>
		/// Outgoing message bytes and the offset of the next chunk. SendStart sets them, SendMail
		/// advances the offset in 1000-byte steps and SendEnd clears them.
		/// </summary>
		public byte[]	m_sdata;
		public int		m_spos;

		/// <summary>
		/// Accumulates a message fetched piecewise by ReadMail. ReadStart replaces it with a fresh
		/// stream for each message and ReadEnd drops it.
		/// </summary>
		public System.IO.MemoryStream	m_ms = new MemoryStream();
		/// <summary>
		/// Becomes false when ReadTopMail had to fall back from TOP to RETR; IsTopRead reports the
		/// value.
		/// </summary>
		public	bool	m_retr = true;

		//=================================================================
		public MailFile()
		{
			// The timeouts are in milliseconds, so any blocking read or write gives up after ten
			// seconds with an exception, which the callers' catch blocks turn into error codes.
			client.ReceiveTimeout = 10000;	//10秒
			client.SendTimeout    = 10000;	//10秒
		}

		//送信
		//=================================================================
		private void SendData(string msg, Encoding enc)
		{
			// The whole string is encoded and written in one call, and no line ending is added, so
			// callers append CRLF themselves.
			byte[] ary = enc.GetBytes(msg);
			if (m_ssl == 0) {
				stream.Write(ary, 0, ary.Length);
			}
			else {
				sslstream.Write(ary, 0, ary.Length);
			}
		}
		//=================================================================
		private void SendData(string msg)
		{
			// Protocol commands go out as ASCII, where characters outside that range become '?'.
			SendData(msg, System.Text.Encoding.ASCII);
		}

		//受信
		//=================================================================
		private string ReceiveData(bool multiLines, int bufferSize, Encoding enc)
		{
			// Reads until a whole reply is buffered. Bytes pile up in a MemoryStream and the full
			// buffer is decoded again after every read, so a multibyte character split across two
			// reads decodes correctly once the rest arrives.
			byte[] buffer = new byte[bufferSize];
	
			int bytesRead;
			string strResult = "";
			MemoryStream	ms = new MemoryStream();

			if (m_ssl == 0) {
				// The loop ends only when no more bytes are waiting and the text ends with CRLF
				// for a single-line reply, or with CRLF.CRLF for a multi-line one. For example,
				// '+OK 2 messages\r\n1 120\r\n.\r\n' meets the multi-line test.
				do {
					bytesRead = stream.Read(buffer, 0, buffer.Length);
					// A zero-byte read means the peer closed the connection; throwing keeps the
					// loop from spinning forever.
					if (bytesRead == 0)
						throw new IOException("Connection closed");

					ms.Write(buffer, 0, bytesRead);
					strResult = enc.GetString(ms.ToArray());
					// A reply starting with -ERR is returned at once, without waiting for a
					// terminator, so callers check for that prefix themselves.
					if (strResult.StartsWith("-ERR") == true) {
						return strResult; 
					}

					// マルチラインのレスポンスを受信中の場合
					if (!stream.DataAvailable && ((multiLines == false && strResult.EndsWith("\r\n")) || 
						(multiLines == true && strResult.EndsWith(("\r\n.\r\n"))))) 
						break;
				} while (true);
			}
			else {
				// SslStream has no DataAvailable, so this branch stops as soon as the accumulated
				// text ends with the terminator.
				do {
					bytesRead = sslstream.Read(buffer, 0, buffer.Length);
					if (bytesRead == 0)
						throw new IOException("Connection closed");

					ms.Write(buffer, 0, bytesRead);
					strResult = enc.GetString(ms.ToArray());
					if (strResult.StartsWith("-ERR") == true) {
						return strResult; 
					}

					// マルチラインのレスポンスを受信中の場合
					if (multiLines == false && strResult.EndsWith("\r\n") ||
						multiLines == true && strResult.EndsWith(("\r\n.\r\n"))) 
						break;
				} while (true);
			}
			ms.Close();
		
			if (strResult.StartsWith("-ERR") == true)
				throw new ApplicationException("Received Error");
			
			return strResult;
		}
		//-----------------------------------------------------------------
		private string ReceiveData(bool multiLines, int bufferSize)
		{
			// Replies are decoded with code page 50220 unless an encoding is passed.
			return ReceiveData(multiLines, bufferSize, Encoding.GetEncoding(50220));
		}
		//-----------------------------------------------------------------
		private string ReceiveData(bool multiLines)
		{
			// The 64 KB buffer limits a single read, not the reply size, because reads repeat
			// until the terminator arrives.
			return ReceiveData(multiLines, 65536);
		}
		//-----------------------------------------------------------------
		private string ReceiveData()
		{
			// Single-line reply with default settings, as used after every simple command.
			return ReceiveData(false);
		}

		//=================================================================
		private byte[] ReceiveBuf(bool multiLines, int bufferSize)
		{
			// Uses the same read loop as ReceiveData but returns raw bytes. ASCII decoding is used
			// only to test for terminators, so the message bytes reach the caller unchanged.
			byte[] buffer = new byte[bufferSize];
			Encoding enc = System.Text.Encoding.ASCII;
	
			int bytesRead;
			string strResult = "";
			MemoryStream	ms = new MemoryStream();

			if (m_ssl == 0) {
				// In multi-line mode a -ERR line ending in CRLF also ends the read, because an
				// error reply to RETR is one line and never carries the CRLF.CRLF terminator.
				do {
					bytesRead = stream.Read(buffer, 0, buffer.Length);
					if (bytesRead == 0)
						throw new IOException("Connection closed");

					ms.Write(buffer, 0, bytesRead);
					strResult = enc.GetString(ms.ToArray());
					// マルチラインのレスポンスを受信中の場合
					if (!stream.DataAvailable && ((multiLines == false && strResult.EndsWith("\r\n")) || 
						(multiLines == true && 
						((strResult.StartsWith("-ERR") && strResult.EndsWith("\r\n")) || strResult.EndsWith(("\r\n.\r\n"))))))
						break;
				} while (true);
			}
			else {
				do {
					bytesRead = sslstream.Read(buffer, 0, buffer.Length);
					if (bytesRead == 0)
						throw new IOException("Connection closed");

					ms.Write(buffer, 0, bytesRead);
					strResult = enc.GetString(ms.ToArray());
					// マルチラインのレスポンスを受信中の場合
					if (multiLines == false && strResult.EndsWith("\r\n") ||
						multiLines == true && 
						((strResult.StartsWith("-ERR") && strResult.EndsWith("\r\n")) || strResult.EndsWith(("\r\n.\r\n"))))
						break;
				} while (true);
			}
			ms.Flush();
			// Rewinds and copies every accumulated byte into a new array of the stream's length.
			ms.Seek(0, SeekOrigin.Begin);
			byte[] ary = new byte[ms.Length];
			ms.Read(ary, 0, ary.Length);
			ms.Close();
		
			// A -ERR reply becomes an ApplicationException here, which ReadAllMail catches and
			// reports as -1100.
			if (strResult.StartsWith("-ERR") == true)
				throw new ApplicationException("Received Error");
			
			return ary;
		}
		//-----------------------------------------------------------------
		private byte[] ReceiveBuf(bool multiLines)
		{
			return ReceiveBuf(multiLines, 65536);
		}

		//=================================================================
		private string ConvertToBase64(string ss)
		{
			// Empty input gives an empty string. Otherwise the text is encoded as shift_jis bytes
			// and then as Base64, which is how the AUTH PLAIN credential string is built.
			if (ss.Length <= 0)	return "";

			byte[]	ary = System.Text.Encoding.GetEncoding("shift_jis").GetBytes(ss);
			string rs = System.Convert.ToBase64String(ary, 0, ary.Length);
			return rs;
		}

		//pop3サーバーから送られたメッセージからタイムスタンプを抜き出す
		//=================================================================
		public string GetAPopMsg(string msg)
		{
			// Takes the first '<' and the first '>' in the greeting and returns the span including
			// both, so '+OK ready <1.2@h>' gives '<1.2@h>'. It returns null when either is missing
			// or '>' comes first, which makes Open use USER/PASS.
			int		pos	= msg.IndexOf('<');
			int		pos1= msg.IndexOf('>');

			if (pos > -1 && pos1 > pos) {
				string	apopmsg = msg.Substring(pos, pos1 - pos + 1);
				return apopmsg;
			}
			return null;
		}

		//pwd部分をMD5で暗号化する
		//=================================================================
		public string ConvertMD5(string app)
		{
			// Hashes the UTF-8 bytes with MD5 and turns the 16-byte digest into 32 lowercase hex
			// digits, by stripping the dashes from BitConverter's 'AB-CD-...' form.
			byte[]	mdat = System.Text.Encoding.UTF8.GetBytes(app);
			MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
			byte[]	rdat = provider.ComputeHash(mdat);
			string	res = System.BitConverter.ToString(rdat).ToLower().Replace("-", "");
			return res;
		}

		//=================================================================
		public string GetHostName()
		{
			// If the DNS lookup fails or gives an empty name, the result is 'localhost', so the
			// EHLO/HELO argument is never empty.
			string	hname = "";

			try {
				hname = System.Net.Dns.GetHostName();
			}
			catch {}

			if (hname == "") {
				hname = "localhost";
			}
			return hname;
		}

/* -1000 サーバ接続できない
 * -1001 POP3サーバー側から想定外の応答を受信
 * -1002 POP3サーバーにはユーザーが存在しない
 * -1003 POP3サーバーにユーザーがいるがパスワードの指定が間違っている。
 */
		//=================================================================
		public int Open(string host, int portno, string user, string passwd, int ps, int ssl)
		{
			// Returns 0 on success or one of the negative codes listed above. A failed connect
			// sets -1000 and skips everything else. A ps value that is neither POP nor SMTP
			// connects and returns 0 without talking to the server.
			string	hname = GetHostName();
			string	msg="";
			int		res = 0;

			try {
				client.Connect(host, portno);
			}
			catch {
				res = -1000;
			}
			if (res == 0) {
			if (ps == POP) {
				try {
					stream = client.GetStream();
					// SSL is negotiated right after the TCP connect, with the host argument as the
					// expected server name. m_ssl is set only after a successful handshake, and
					// from then on all sends and reads use sslstream.
					if (ssl == 1) {
						sslstream = new SslStream(stream);
						sslstream.AuthenticateAsClient(host);
						m_ssl = ssl;
					}
					// The greeting carries the bracketed timestamp when the server supports APOP.
					msg = ReceiveData();
		
					string	apopmsg = GetAPopMsg(msg);

					if (apopmsg != null) {
						// pop3サーバー側がAPOP認証IDを送ってきた
						// APOPログイン。パスワードをAPOPIDに連結しMD5にかけて送信
						string	apass = ConvertMD5(apopmsg+passwd);
						// The digest covers the timestamp followed directly by the password. For
						// example, '<1.2@h>' and password 'pw' hash the string '<1.2@h>pw', and
						// the result is sent in lowercase hex.
						SendData("APOP " + user + " " + apass + "\r\n");
						msg = ReceiveData();
						// An APOP -ERR closes the socket and is reported as -1003.
						if (msg.StartsWith("-ERR") == true) {
							client.Close();
							return	-1003;
						}
					}else {
						// pop3サーバがAPOP認証IDを送ってこない場合
						// 平文でID、パスワードを送信
						SendData("USER " + user + "\r\n");
						msg = ReceiveData();
						if (msg.StartsWith("-ERR") == true) {
							client.Close();
							// A -ERR to USER means the server rejected the user name (-1002); a
							// -ERR to PASS gives -1003.
							return	-1002;
						}
						SendData("PASS " + passwd + "\r\n");
						msg = ReceiveData();
						if (msg.StartsWith("-ERR") == true) {
							client.Close();
							return	-1003;
						}
					}
				}
				catch {
					// Any exception, such as a failed SSL handshake or a read timeout, closes the
					// socket and returns -1001.
					client.Close();
					return	-1001;
				}
			}else if (ps == SMTP) {	//SMTP
				try {
					stream = client.GetStream();
					if (ssl == 1) {
						sslstream = new SslStream(stream);
						sslstream.AuthenticateAsClient(host);
						m_ssl = ssl;
					}

					// Writing an empty string sends no bytes; the read after it takes the server's
					// 220 greeting.
					SendData("");
					msg = ReceiveData();
					// IndexOf("220") != 0 means the reply must begin with 220.
					if (msg.IndexOf("220") != 0) {
						client.Close();
						return -1001;
					}
					// A non-empty user name selects EHLO plus authentication. With no user, plain
					// HELO is sent and no login is tried.
					if (user != "") {
						SendData("EHLO "+hname+"\r\n");
						msg = ReceiveData();
						// A reply starting with '5' means EHLO was refused. The session is reset
						// and falls back to HELO without authenticating.
						if (msg[0] == '5') {
							SendData("RSET\r\n");
							msg = ReceiveData();
							SendData("HELO "+hname+"\r\n");
							msg = ReceiveData();
						}
						else {
							// The AUTH PLAIN fields are authorization id, NUL, user, NUL,
							// password, in Base64, with the user name filling the first two. For
							// example, user 'a' and password 'b' encode 'a\0a\0b'.
							string	app = ConvertToBase64(user + "\0" + user + "\0" + passwd);
							SendData("AUTH PLAIN "+app+"\r\n");
							msg = ReceiveData();
							// A 5xx answer to AUTH sends QUIT, closes the socket and returns
							// -1002.
							if (msg[0] == '5') {
								SendData("QUIT\r\n");
								msg = ReceiveData();
								client.Close();
								return -1002;
							}
						}
					}else {
						SendData("HELO "+hname+"\r\n");
						msg = ReceiveData();
					}
				}
				catch {
					client.Close();
					return	-1001;
				}
			}
			}
			// res is still 0 here unless the connect failed.
			return	res;
		}

		//SMTPの場合の送信者・宛先指定
		//=================================================================
		public bool SmtpInfo(string from, string to)
		{
			// Both addresses go through StringUtil.TrimFrom and are then wrapped in angle
			// brackets. Any reply not starting with '2' closes the connection and returns false,
			// so the caller must not continue the session.
			StringUtil	su = new StringUtil();
			string sfrom = su.TrimFrom(from);
			SendData("MAIL FROM: <"+sfrom+">\r\n");

			string msg = ReceiveData();
			if (msg.StartsWith("2") == false) {
				client.Close();
				return false;
			}
			string sto = su.TrimFrom(to);

			SendData("RCPT TO: <"+sto+">\r\n");
			msg = ReceiveData();
			if (msg.StartsWith("2") == false) {
				client.Close();
				return false;
			}
			return true;
		}
		//=================================================================
		public bool AddTo(string to)
		{
			// Adds one more recipient to an open SMTP transaction, so it must follow a successful
			// SmtpInfo. A non-2xx reply closes the connection.
			StringUtil	su = new StringUtil();
			string sto = su.TrimFrom(to);

			SendData("RCPT TO: <"+sto+">\r\n");
			string msg = ReceiveData();
			if (msg.StartsWith("2") == false) {
				client.Close();
				return false;
			}
			return true;
		}


		//TestServer対応情報取得
		//=================================================================
		private Hashtable GetMailSize(string msg, Encoding enc)
		{
			// Turns a LIST reply into a table from message number to size. The +OK status line is
			// skipped and the lone '.' is ignored. Every other line must be 'number size' or
			// Convert.ToInt32 throws; for example, '1 1200' stores h[1] = 1200.
			Hashtable	h = new Hashtable();
			MemoryStream	ms = new MemoryStream(enc.GetBytes(msg));
			StreamReader	sr = new StreamReader(ms, enc);
			string		line;

			line = sr.ReadLine();	//1行目
			line = sr.ReadLine();	//流れてくる行
			while (line != null) {
				if (line != ".") {
					string[]	vals = line.Split(' ');
					h[Convert.ToInt32(vals[0])] = Convert.ToInt32(vals[1]);
				}
				line = sr.ReadLine();
			}
			sr.Close();
			ms.Close();
			return h;
		}
		//============================= TestServerと通信
		public ArrayList GetMailInfo()
		{
			// Sends UIDL and then LIST, and joins the replies by message number: each UIDL line
			// gives a MailInfo with its number, the unique id in m_messageid and the size from
			// LIST. Returns null if either command gets -ERR. The replies are re-encoded as
			// SHIFT-JIS only so they can be read line by line.
			Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
			SendData("UIDL\r\n");
			string msg = ReceiveData(true);
			if (msg.StartsWith("-ERR")== true) {
				return null;
			}
			SendData("LIST\r\n");
			string msg2 = ReceiveData(true);
			if (msg2.StartsWith("-ERR")== true) {
				return null;
			}
			Hashtable	h = GetMailSize(msg2, enc);

			ArrayList	al = new ArrayList();
			MemoryStream	ms = new MemoryStream(enc.GetBytes(msg));
			StreamReader	sr = new StreamReader(ms, enc);
			string		line;

			line = sr.ReadLine();	//1行目
			line = sr.ReadLine();	//流れてくる行
			while (line != null) {
				if (line != ".") {
					string[]	vals = line.Split(' ');
					// Lines without a second space-separated field are skipped.
					if (vals.Length > 1) {
						MailInfo	mi = new MailInfo();
						mi.m_no   = Convert.ToInt32(vals[0]);
						mi.m_messageid    = vals[1];
						// Unboxing throws if LIST had no entry for a number that UIDL listed,
						// because the Hashtable then returns null.
						mi.m_size = (int)h[mi.m_no];
						al.Add(mi);
					}
				}
				line = sr.ReadLine();
			}
			sr.Close();
			ms.Close();
			return al;
		}
		//=================================================================
		public string ReadTopMail(MailInfo mi)
		{
			// Asks for headers only with 'TOP n 0'. On -ERR it fetches the whole message with RETR
			// instead and clears m_retr, so IsTopRead returns false. Exceptions are swallowed, so
			// the result may be null or a -ERR line.
			m_retr = true;
			string rsp = null;
			try {
				SendData("TOP "+mi.m_no.ToString()+" 0\r\n");
				rsp = ReceiveData(true);
				if (rsp.StartsWith("-ERR")) {
					SendData("RETR "+mi.m_no.ToString()+"\r\n");
					rsp = ReceiveData(true);
					m_retr = false;
				}
			}
			catch {
			}
			return rsp;
		}
		//=================================================================
		public bool IsTopRead()
		{
			return m_retr;
		}
		//=================================================================
		public bool DeleteMail(MailInfo mi)
		{
			try {
				// Marks message n for deletion; a POP server removes it only at QUIT, which Close
				// sends. Returns false on -ERR or on any exception.
				SendData("DELE "+mi.m_no.ToString()+"\r\n");
				string rsp = ReceiveData();
				if (rsp.StartsWith("-ERR")) {
					return false;
				}
			}
			catch {
				return false;
			}
			return true;
		}
		//=================================================================
		public bool ReadStart(MailInfo mi)
		{
			bool	rc = true;

			try {
				// Only sends RETR and resets m_ms. The reply is then pulled by calling ReadMail
				// until it returns false, followed by ReadEnd.
				SendData("RETR "+mi.m_no.ToString()+"\r\n");
				m_ms = new MemoryStream();
			}
			catch {
				rc = false;
			}
			return rc;
		}
		//=================================================================
		public bool ReadMail(MailInfo mi)
		{
			bool	rc = true;

			// Each call reads at most 1000 bytes and appends them to m_ms. It returns true while
			// more is expected. Once the stored bytes end in 13,10,46,13,10 (CR LF '.' CR LF), it
			// copies the whole reply, status line included, into mi.m_buf, closes m_ms and returns
			// false.
			byte[]	ary = new byte[1000];
			int	n;
			if (m_ssl == 0) {
				n = stream.Read(ary, 0, 1000);
			}
			else {
				n = sslstream.Read(ary, 0, 1000);
			}
			// The seek to the end is needed because the tail check below leaves the position five
			// bytes back.
			m_ms.Seek(0, SeekOrigin.End);
			m_ms.Write(ary, 0, n);
			// The check needs more than five stored bytes, and the terminator counts only when it
			// is at the very end of what has been read so far.
			if (m_ms.Length > 5) {
				m_ms.Seek(-5, SeekOrigin.End);
				byte[] ay = new byte[5];
				m_ms.Read(ay, 0, 5);
				if (ay[0] == 13 && ay[1] == 10 && 
					ay[2] == 46 && ay[3] == 13 && ay[4] == 10) {

					m_ms.Flush();
					m_ms.Seek(0, SeekOrigin.Begin);
					mi.m_buf = new byte[m_ms.Length];
					m_ms.Read(mi.m_buf, 0, mi.m_buf.Length);
					m_ms.Close();
					rc = false;
				}
			}
			return rc;
		}
		//=================================================================
		public void ReadEnd()
		{
			m_ms = null;
		}
		//======================================================
		public int	SendStart(string smsg)
		{
			// Sends DATA and expects a reply starting with 2 or 3 (servers answer 354); otherwise
			// it closes and returns -2. On success it stores the text as ASCII bytes, sets the
			// offset to 0 and returns their length; an exception returns -1. The text must already
			// end with CRLF.CRLF, which MakeSendMailData appends.
			int	rsz = -1;
			try {
				SendData("DATA\r\n");
				string msg = ReceiveData();
				if (msg.StartsWith("2") == false && msg.StartsWith("3") == false) {
					client.Close();
					return -2;
				}

				Encoding enc = System.Text.Encoding.ASCII;
				m_sdata = enc.GetBytes(smsg);
				m_spos = 0;
				if (m_sdata != null) {
					rsz = m_sdata.Length;
				}
			}
			catch {
			}
			return rsz;
		}
		//=================================================================
		public bool	SendMail()
		{
			// Writes the next chunk of up to 1000 bytes from m_spos. When 1000 or fewer remain, it
			// writes exactly those and returns false. For example, a 2500-byte message goes out as
			// 1000, 1000 and 500 bytes, with the third call returning false. The offset always
			// grows by 1000.
			bool	rc = true;
			int	nsz = 1000;

			if ((m_sdata.Length - m_spos) <= 1000) {
				nsz = m_sdata.Length - m_spos;
				rc = false;
			}
			if (m_ssl == 0) {
				stream.Write(m_sdata, m_spos, nsz);
			}
			else {
				sslstream.Write(m_sdata, m_spos, nsz);
			}
			m_spos += 1000;
			return rc;
		}
		//======================================================
		public bool SendEnd()
		{
			// Reads the server's reply to the end-of-data marker. A non-2xx reply closes the
			// connection and returns false; otherwise the send buffer is released.
			string msg = ReceiveData();
			if (msg.StartsWith("2") == false) {
				client.Close();
				return false;
			}

			m_sdata = null;
			m_spos = 0;
			return	true;
		}

		//=================================================================
		public int ReadAllMail(MailInfo mi)
		{
			// Fetches a whole message in one read loop into mi.m_buf as raw bytes, status line and
			// final '.' included. Any failure, including -ERR from RETR, returns -1100.
			int	rc = 0;
			try {
				SendData("RETR "+mi.m_no.ToString()+"\r\n");
				mi.m_buf = ReceiveBuf(true);
			}
			catch {
				rc = -1100;
			}
			return	rc;
		}

/* -2000  OutLook側からサーバへのデータ送信の問題
 * -3000  サーバ側からOutLookへのデータ送信の問題
 */

		//=================================================================
		public void Close()
		{
			// Sends QUIT and reads the answer so a POP server carries out deletions. The socket is
			// closed whether or not that exchange throws.
			try {
				SendData("QUIT\r\n");
				ReceiveData();
			}
			catch {
				client.Close();
			}
			finally {
				client.Close();
			}
		}

		//++++++= 人体の呼び出し用 +++++++++
		//=================================================================
		public ArrayList GetMailInfos(string host, int port,string login, string passwd,
			ref string emsg, int ssl)
		{
			// Works on a separate MailFile, not this instance: it opens a POP session, lists the
			// messages and closes. Returns null with emsg set when Open fails, and null without
			// emsg when the listing gets -ERR.
			emsg = "";
			ArrayList ar = null;
			MailFile	mf=new MailFile();

			if (mf.Open(host, port, login, passwd, MailFile.POP, ssl) == 0) {
				ar = mf.GetMailInfo();
				mf.Close();
			}
			else {
				emsg = "Connect Error host="+host;
			}
			return ar;
		}

		//--- 送信用 関数 ---
		//Message-Id用のID
		//=======================================================
		public string GetMessageId(string sn)
		{
			string	mid = "";

			// The id is local time to the minute, then '.AA', then seconds and milliseconds joined
			// into a five-digit number, then the host name and the caller's suffix. For example,
			// 12 s 345 ms gives 12*1000+345 = 12345.
			string host = System.Net.Dns.GetHostName();

			DateTime dt = DateTime.Now;
			mid = dt.Year.ToString("0000")+dt.Month.ToString("00")+dt.Day.ToString("00")+
				dt.Hour.ToString("00")+dt.Minute.ToString("00")+
				".AA"+((dt.Second * 1000)+dt.Millisecond).ToString("00000")+
				host+"."+sn;
			return mid;
		}

		//Content-TypeのBoundary用のID
		//=======================================================
		public string GetBoundaryId(string sn)
		{
			// The boundary is a fixed dash prefix and label, then local time to the millisecond,
			// then the caller's suffix. Two messages built in the same millisecond with the same
			// suffix therefore share a boundary.
			DateTime dt = DateTime.Now;
			string bid = "------------------myuMail."+dt.Year.ToString("0000")+
				dt.Month.ToString("00")+dt.Day.ToString("00")+
				dt.Hour.ToString("00")+dt.Minute.ToString("00")+
				dt.Second.ToString("00")+"."+dt.Millisecond.ToString("000")+sn;
			return bid;
		}

		//=======================================================
		public string GetHeadMail(string mails)
		{
			// Returns the first address of a comma-separated list after TrimFrom, or passes an
			// empty string back unchanged; used for the read-receipt header.
			if (mails != "") {
				string[]	ms = mails.Split(',');
				StringUtil	su = new StringUtil();
				string mm = su.TrimFrom(ms[0]);
				return mm;
			}
			return mails;
		}

		//=======================================================
		public string MakeSendMailData(string to, string from, string subject, string cc, string bcc,
			string body, ArrayList afiles, string mid, string sn, int openret, string version)
		{
			// These overloads pass an empty custom reply id, and the first one also uses
			// text/plain as the content type.
			string sdat = MakeSendMailData(to, from, subject, cc, bcc, body, afiles, mid, sn, "", openret, version, "text/plain");
			return	sdat;
		}
		//=======================================================
		public string MakeSendMailData(string to, string from, string subject, string cc, string bcc,
			string body, ArrayList afiles, string mid, string sn, int openret, string version, string ctype)
		{
			string sdat = MakeSendMailData(to, from, subject, cc, bcc, body, afiles, mid, sn, "", openret, version, ctype);
			return	sdat;
		}
		//=======================================================
		public string MakeSendMailData(string to, string from, string subject, string cc, string bcc,
			string body, ArrayList afiles, string mid, string sn, string mmid, int openret, string version, string ctype)
		{
			// Builds the full DATA payload as one string: headers, optional multipart wrapper,
			// body, attachments and the closing CRLF.CRLF. From, To, Cc and Subject pass through
			// ToMimeString with iso-2022-jp. Bcc is accepted but never written, so blind
			// recipients appear only in RCPT commands.
			StringUtil	su = new StringUtil();
			WsString	ws = new WsString();
			
			string	bid = GetBoundaryId(sn);

			ws.Write("Message-Id: <"+GetMessageId(sn)+">\r\n");
			ws.Write("From: "+su.ToMimeString(from, "iso-2022-jp")+"\r\n");
			ws.Write("Date: "+su.GetDateString(30)+"\r\n");
			ws.Write("To: "+su.ToMimeString(to, "iso-2022-jp")+"\r\n");
			if (cc != "") {
				ws.Write("Cc: "+su.ToMimeString(cc, "iso-2022-jp")+"\r\n");
			}
			ws.Write("Subject: "+su.ToMimeString(subject, "iso-2022-jp")+"\r\n");
			// An empty mid or mmid leaves out the matching reply header. openret 1 asks for a read
			// receipt sent to the first From address.
			if (mid != "") {
				ws.Write("In-Reply-To: <"+mid+">\r\n");
			}
			if (mmid != "") {
				ws.Write("X-MyuMail-Reply: <"+mmid+">\r\n");
			}
			if (openret == 1) {
				ws.Write("Disposition-Notification-To: "+GetHeadMail(from)+"\r\n");
			}
			ws.Write("MIME-Version: 1.0\r\n");
			ws.Write("X-Mailer: "+version+"\r\n");

			// Only a message with attachments is wrapped in multipart/mixed, and the body then
			// becomes the first part after the opening boundary line.
			if (afiles != null && afiles.Count > 0) {
			ws.Write("Content-Type: multipart/mixed;\r\n");
			ws.Write("\tboundary=\""+bid+"\"\r\n");
			ws.Write("\r\nThis is multipart message.\r\n");

			ws.Write("\r\n--"+bid+"\r\n");
			}

			// When IsDoubleWord is true, the body goes through MimeEncode with iso-2022-jp and is
			// split by GetDivLines at 95. Otherwise it is sent as us-ascii lines split the same
			// way.
			if (su.IsDoubleWord(body)) {
				ws.Write("Content-Type: "+ctype+"; charset=iso-2022-jp\r\n");
				ws.Write("Content-Transfer-Encoding: base64\r\n\r\n");

				string	b64 = su.MimeEncode(body, "iso-2022-jp");
				string[]	mss = su.GetDivLines(b64,95);
				for (int i = 0; i < mss.Length; i++) {
					ws.Write(mss[i]+ "\r\n");
				}
			}
			else {
				ws.Write("Content-Type: "+ctype+"; charset=us-ascii\r\n\r\n");

				string[]	mss = su.GetDivLines(body,95);
				if (mss != null) {
					for (int i = 0; i < mss.Length; i++) {
						// Dot-stuffing adds a '.' to any line that starts with one, so the SMTP
						// server does not read it as end of data; for example, '.x' is sent as
						// '..x'.
						ws.Write((mss[i].StartsWith(".") ? "." : "") + mss[i] + "\r\n");
					}
				}
			}

			if (afiles != null && afiles.Count > 0) {
				for (int i = 0; i < afiles.Count; i++) {
					// Every ArrayList item must be a TempFileRec or the cast throws. The encoded
					// file name goes in both name and filename, and the bytes are sent as Base64
					// in 76-character lines.
					TempFileRec tfr = (TempFileRec)afiles[i];
				
					string fn = su.ToMimeString(tfr.fname, "iso-2022-jp");
					ws.Write("\r\n--"+bid+"\r\n");
					ws.Write("Content-Type: application/octet-stream;\r\n");
					ws.Write("\tname=\""+fn+"\"\r\n");
					ws.Write("Content-Transfer-Encoding: base64\r\n");
					ws.Write("Content-Disposition: attachment;\r\n");
					ws.Write("\tfilename=\""+fn+"\"\r\n"+"\r\n");

					string	b64 = System.Convert.ToBase64String(tfr.tdat);

					string[]	mss = su.GetDivLines(b64,76);
					for (int k = 0; k < mss.Length; k++) {
						ws.Write(mss[k]+ "\r\n");
					}
				}
				// The boundary with a trailing '--' closes the multipart body.
				ws.Write("\r\n--"+bid+"--\r\n");
			}

			// SMTP end-of-data marker. SendMail sends it as part of the text, and SendEnd then
			// reads the server's answer.
			ws.Write("\r\n.\r\n");
			string	sdat = ws.GetString();
			return sdat;
		}

		//------posting mail ---------- Main Process
		//     送信テスト用コード
		//=======================================================
		public int SendMail(string host, int port, string login, string passwd, int ssl,
			string to, string from, string sdata)
		{
			// Overload with no Cc or Bcc.
			int rc = SendMail(host, port, login, passwd, ssl, to, from, "", "", sdata);
			return rc;
		}
		//=======================================================
		public int SendMail(string host, int port, string login, string passwd, int ssl,
			string to, string from, string cc, string bcc, string sdata)
		{
			// Returns 0 when sent, -1 if connect or login failed, -4 if MAIL FROM or the first
			// RCPT was rejected, -5/-6/-7 for a rejected later To, Cc or Bcc, -8 if DATA was
			// refused, -2 for any other SendStart failure and -3 if the message was not accepted.
			// Every comma-separated address becomes one RCPT command.
			int rc = 0;

			if (Open(host, port, login, passwd, MailFile.SMTP, ssl) == 0) {
				string[]	sto = to.Split(',');
				if (SmtpInfo(from, sto[0]) == false) {
					return	-4;
				}
				for (int i = 1; i < sto.Length; i++) {
					if (AddTo(sto[i]) == false) {
						return	-5;
					}
				}
				if (cc != "") {
					sto = cc.Split(',');
					for (int i = 0; i < sto.Length; i++) {
						if (AddTo(sto[i]) == false) {
							return	-6;
						}
					}
				}
				if (bcc != "") {
					sto = bcc.Split(',');
					for (int i = 0; i < sto.Length; i++) {
						if (AddTo(sto[i]) == false) {
							return	-7;
						}
					}
				}

				int	rcc = SendStart(sdata);
				if (rcc == -2) {
					return -8;
				}
				else if (rcc > -1) {
					int nn = 0;

					bool	sts = true;
					// Each SendMail call writes one chunk and returns false after the last one.
					while (sts) {
						sts = SendMail();
						nn += 1000;
					}
					rc = 0;
					if (SendEnd() == false) {
						return	-3;
					}
				}
				else {
					rc = -2;
				}
				Close();
			}
			else {
				rc = -1;
			}
			return rc;
		}

		//++++++++++ public  Parts ++++++++++++++
		//=======================================================
		public string GetCharSet(byte[] buf)
		{
			// Scans raw bytes line by line, split at LF and decoded with the default encoding, for
			// a Content-Type header and its folded lines. At the header's end it returns the
			// charset parameter if there is one. A non-multipart type without charset gives
			// iso-2022-jp; a multipart type is dropped and the scan goes on through the parts.
			// With no match the result is iso-2022-jp.
			StringUtil	su = new StringUtil();
			Encoding enc = Encoding.Default;
			int	spos = 0;
			int	i;
			string ltyp = "";	//content-dataを格納
			string rchr = "";	//Cellsetを格納
			int ast = 0;
			for (i = 0; i < buf.Length; i++) {
				if (buf[i] == 10) {
					// The length i-1-spos drops the byte before each LF, so lines are assumed to
					// end in CRLF.
					string line = enc.GetString(buf, spos, i-1-spos);

					if (line != "") {
						if (ltyp != "") {
							if (line == "") {
								ast = 1;
							}
							else if (line[0] == ' ' || line[0] == '\t') {
								ltyp += line;
							}
							else {
								ast = 1;
							}
						}else {
							string[]	ss = line.Split(' ');
							if (ss[0].ToLower() == "content-type:") {
								ltyp = line;
							}
						}
					}
					else {
						if (ltyp != "") {
							ast = 1;
						}
					}
					if (ast == 1) {
						rchr = su.GetTagValueIgnoreCase(ltyp, "charset");
						if (rchr != "") {
							return rchr;
						}
						if (ltyp.IndexOf("multipart") == -1) {
							return "iso-2022-jp";
						}
						else {
							ast = 0;
							ltyp = "";
						}
					}
					spos = i+1;
					i++;
				}
			}
			return "iso-2022-jp";
		}
		//=======================================================
		public string ConvertMailMessage(byte[] buf)
		{
			// Decodes the raw bytes with the charset from GetCharSet and rebuilds the text with
			// CRLF line endings, whether lines ended in CRLF or a bare LF. An unknown charset name
			// makes Encoding.GetEncoding throw.
			StringUtil	su = new StringUtil();
			string	cset = GetCharSet(buf);

			WsString	ws = new WsString();
			Encoding enc = Encoding.GetEncoding(cset);
			int	i;
			int	spos = 0;
			for (i = 0; i < buf.Length; i++) {
				if (buf[i] == 10) {
					int	t = 0;
					// t drops a CR that comes directly before the LF.
					if (i > 0 && buf[i-1] == 13) {
						t = 1;
					}
					string	s = enc.GetString(buf, spos, i-t-spos);
					ws.Write(s+"\r\n");
					spos = i+1;
					i++;
				}
			}
			string bss = ws.GetString();
			return bss;
		}

		//読み込んだマスターを格納する領域
		//=================================================================
		public class	MailInfo
		{
			//===========================
			public byte[]	m_buf = null;
			public int		m_type;
			/// <summary>
			/// GetMailInfo fills m_no, m_messageid (the UIDL id) and m_size, and ReadMail or
			/// ReadAllMail put the raw message bytes in m_buf; -1 marks a number not yet set.
			/// </summary>
			public int		m_no=-1;
			public string	m_messageid="";
			public int		m_size=-1;
			public int		m_error = -1;
			public int		m_rdat = 1;
			public string	m_rdate = "";
			public int		m_check = -1;

			public string	m_from="";
			public string	m_subject="";
		}
		//=================================================================
		public class	TempFileRec
		{
			/// <summary>
			/// Holds one attachment's bytes and name. MakeSendMailData reads it when sending and
			/// RecMail fills it for received parts, where tdat stays null if a part was empty.
			/// </summary>
			public	byte[]	tdat = null;
			public	string	fname = "";
		}

		//受信データのカプセル用クラス
		//=================================================================
		public class RecMail 
		{
			/// <summary>
			/// typehtml becomes true when a Content-Type mentions html or an HTML part is found;
			/// tar collects the TempFileRec attachments.
			/// </summary>
			public bool		typehtml;
			public int		result;
			public ArrayList	m_header = new ArrayList();

			public string	org = "";
			public string	mid = "";			//mail id
			public string	fid = "";			//folder id
			public string	subject = "";
			public string	from = "";
			public string	orgfrom = "";
			public string	to = "";
			public string	cc = "";
			public string	body = "";
			public string	html = "";
			public string	date = "";
			public string	date1 = "";
			public string	inreplyto = "";
			public string	replyto = "";
			public string	xpriority = "";
			public string	sender = "";
			public string	mailer = "";
			public string	myureply = "";
			public string	myuans = "";
			public ArrayList	references = new ArrayList();
			public string		m_uid = "";

			public ArrayList	tar = new ArrayList();	//attachfiles

			//=================================================================
			public RecMail()
			{
			}
			//=================================================================
			public RecMail(string msg)
			{
				// Both constructors parse right away, with bflg defaulting to 0.
				RecMailFunc(msg, 0);
			}
			//=================================================================
			public RecMail(string msg, int bflg)
			{
				RecMailFunc(msg, bflg);
			}
			public string CheckNextLine(ArrayList blines, ref int i)
			{
				// Joins header continuation lines. While the line after index i starts with a tab
				// or space, it is appended after one space and i moves forward, so on return i
				// points at the last line used. Returns only the added text, which is empty when
				// there is none.
				string s = "";
				int	h = 0;
				while (h == 0) {
					if (i+1 < blines.Count) {
						string line = (string)blines[i+1];
						if (line != "") {
							if (line[0] == '\t' || line[0] == ' ') {
								s += " "+line;
								i++;
							}else {
								h = 1;
							}
						}
						else {
							h = 1;
						}
					}
					else {
						h = 1;
					}
				}
				return s;
			}
			public string GetHeaderValue(StringUtil su, ArrayList llines, string headcmd, string param)
			{
				// Finds the first line whose first word matches headcmd in any case and returns
				// the named parameter from it. The search stops at the first empty line, so only
				// the top header block is checked, and continuation lines are not joined.
				headcmd = headcmd.ToLower();
				for (int i = 0; i < llines.Count; i++) {
					string line = (string)llines[i];
					if (line == "")	return "";

					string[]	ss = line.Split(' ');
					if (ss[0].ToLower() == headcmd) {
						string	s = su.GetTagValueIgnoreCase(line, param);
						return s;
					}
				}
				return "";
			}
			public ArrayList GetHeaders(ArrayList llines, ref int m, ref string boundary, ref string charset, ref string tenc)
			{
				// Collects the top header block up to the first empty line, joining folded lines.
				// It then sets the message fields and the ref outputs, and returns the header
				// lines with From, To and Subject decoded. m ends at the first body line. Null
				// means no empty line came before the last line.
				ArrayList	heads = new ArrayList();
				ArrayList	xlines = new ArrayList();
				StringUtil	su = new StringUtil();
				// The top-level charset is read first so encoded From, To, Cc and Subject can be
				// decoded with it.
				string	xcharset = GetHeaderValue(su, llines, "Content-Type:", "charset");
				// The loop stops before the last line, which in a POP reply is the '.' terminator.
				for (m = 0; m < llines.Count-1; m++) {
					string line = (string)llines[m];
					if (line == "")	{
						string	rets;
						for (int i = 0; i < xlines.Count; i++) {
							line = (string)xlines[i];
							if (line != "") {
								string[] ss = line.Split(' ');
								ss[0] = ss[0].ToLower();
								if (ss[0].ToLower() == "message-id:") {
									// Each Substring offset is the header name's length plus one
									// space, so 'Message-Id: ' is 12 characters; the Replace calls
									// strip the angle brackets.
									mid = line.Substring(12).Replace("<","").Replace(">","");
									rets = line;
								}
								else if (ss[0].ToLower() == "from:") {
									// A From line with no value (shorter than six characters)
									// clears both from fields.
									if (line.Length > 5) {
										orgfrom = line.Substring(6);
										from = su.FromMimeString(orgfrom, xcharset);
										// The returned line keeps the original header name but
										// carries the decoded value.
										rets = line.Substring(0, 6)+from;
									}
									else {
										orgfrom = "";
										from = "";
										rets = line;
									}
								}
								else if (ss[0].ToLower() == "to:") {
									to = line.Substring(4);
									to = su.FromMimeString(to, xcharset);
									rets = line.Substring(0, 4)+to;
								}
								else if (ss[0].ToLower() == "cc:") {
									if (ss.Length > 1) {
									cc = line.Substring(4);
									cc = su.FromMimeString(cc, xcharset);
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "subject:") {
									if (line.Length > 8) {
										subject = line.Substring(9);
										subject = su.FromMimeString(subject, xcharset);
										rets = line.Substring(0, 9)+subject;
									}
									else {
										subject = "";
										rets = line;
									}
								}
								else if (ss[0] == "content-type:") {
									if (ss.Length > 1) {
										boundary = su.GetTagValueIgnoreCase(line, "Boundary");
										charset = su.GetTagValueIgnoreCase(line, "charset");
										if (ss[1].ToLower().IndexOf("html") > -1) {
											typehtml = true;
										}
									}
									rets = line;
								}
								else if (ss[0] == "content-transfer-encoding:") {
									if (ss.Length > 1) {
										// Only the first word of the encoding is kept, in
										// lowercase, and it then picks the decoder in GetBodys.
										tenc = ss[1].ToLower();
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "date:") {
									if (ss.Length > 1) {
										// ToSysDate converts the text after 'Date: '; date stays
										// empty when the header has no value.
										date = su.ToSysDate(line.Substring(6));
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "in-reply-to:") {
									if (ss.Length > 1) {
										inreplyto = line.Substring(13).Replace("<","").Replace(">","");
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "reply-to:") {
									if (ss.Length > 1) {
										// Reply-To, X-Priority and Sender keep only the first
										// space-separated word, so 'X-Priority: 3 (Normal)' gives
										// '3'.
										replyto = ss[1];
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "x-priority:") {
									if (ss.Length > 1) {
										xpriority = ss[1];
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "x-msmail-priority:") {
									if (ss.Length > 1) {
										// This header writes the same field as X-Priority, so
										// whichever comes later wins.
										xpriority = ss[1];
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "sender:") {
									if (ss.Length > 1) {
										sender = ss[1];
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "x-mailer:") {
									if (ss.Length > 1) {
										mailer = line.Substring(10);
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "x-myumail-reply:") {
									if (ss.Length > 1) {
										myureply = line.Substring(17).Replace("<","").Replace(">","");
									}
									rets = line;
								}
								else if (ss[0].ToLower() == "disposition-notification-to:") {
									if (line.Length > 28) {
										// 29 is the length of 'Disposition-Notification-To: ', so
										// the rest of the line is the receipt address.
										myuans = line.Substring(29);
									}
									rets = line;
								}
								else {
									rets = line;
								}
							}
							else {
								rets = "";
							}
							// Every header line, known or not, is returned in its original order.
							heads.Add(rets);
						}
						// m moves past the empty separator line so it points at the first body
						// line.
						m++;
						return heads;
					}
					else if (line[0] == ' ' || line[0] == '\t') {
						string	w = (string)xlines[xlines.Count-1];
						w = w + " "+line.Substring(1);
						xlines[xlines.Count-1] = w;
					}
					else {
						xlines.Add(line);
					}
				}
				return null;
			}
			//------------------------
			public string GetBodys(ArrayList llines, int m, string tenc, string charset)
			{
				// Joins the body lines from m with CRLF and leaves out a final '.' line. When a
				// charset other than us-ascii is known, base64 or quoted-printable text is decoded
				// to bytes, 7bit text is re-encoded with that charset, and the bytes are then read
				// with it. Other encodings and bodies with no charset are returned as received.
				StringUtil	su = new StringUtil();
				WsString	ws = new WsString();
				for (; m < llines.Count;m++) {
					string	line = (string)llines[m];
					if (m == llines.Count-1) {
						if (line != ".") {
							ws.Write(line+"\r\n");
						}
					}
					else {
						ws.Write(line+"\r\n");
					}
				}
				string str1 = ws.GetString();
				if (str1 != "" && charset != "" && charset != "us-ascii") {
					byte[]	ary = null;
					if (tenc == "base64") {
						// Convert.FromBase64String skips the CR LF between lines, so the joined
						// text decodes as one block.
						ary = System.Convert.FromBase64String(str1);
					}
					else if (tenc == "quoted-printable") {
						ary = su.ConvertQuotedPrintable(str1);
					}
					else if (tenc == "7bit") {
						ary = Encoding.GetEncoding(charset).GetBytes(str1);
					}
					if (ary != null) {
						str1 = Encoding.GetEncoding(charset).GetString(ary);
					}
				}
				return str1;
			}
			//------------------------
			public int GetBHeaders(ArrayList blines,
				ref string boundary, ref string contenttype, ref string charset,
				ref string name, ref string filename, ref string tenc)
			{
				//	ret:-1等　データの先頭までのn値

				StringUtil	su = new StringUtil();
				// Reads one part's header block and, at the first empty line, returns the index of
				// the line after it, where the content starts; -1 means no empty line.
				// Content-Type gives the lowercased type plus its boundary, charset and name,
				// Content-Disposition gives filename, and names pass through FromMimeString.
				for (int m = 0; m < blines.Count; m++) {
					string line = (string)blines[m];
					if (line == "") {
						return m+1;
					}
					string[]	ss = line.Split(' ');
					ss[0] = ss[0].ToLower();
					if (ss[0] == "content-type:") {
						// CheckNextLine moves m past the continuation lines so they are not read
						// again as headers.
						string add = CheckNextLine(blines, ref m);
						line += add;

						// The media type is the second word as written, so 'Content-Type:
						// text/plain; charset=x' gives 'text/plain;', and GetBBody still matches
						// 'plain' at the start of the subtype.
						contenttype = ss[1].ToLower();
						boundary = su.GetTagValueIgnoreCase(line, "Boundary");
						charset = su.GetTagValueIgnoreCase(line, "charset");
						name = su.GetTagValueIgnoreCase(line, "name");
						if (name != "") {
							name = su.FromMimeString(name, "");
						}
					}
					else if (ss[0] == "content-disposition:") {
						filename = su.GetTagValueIgnoreCase(line, "filename");
						if (filename != "") {
							filename = su.FromMimeString(filename, "");
						}
					}
					else if (ss[0] == "content-transfer-encoding:") {
						tenc = ss[1].ToLower();
					}
				}
				return	-1;
			}
			//--------------------------
			public string GetPlain(StringUtil su, ArrayList blines, int bm, string tenc, string charset, int bh)
			{
				// Joins the part lines from bm with CRLF. For a charset other than us-ascii it
				// decodes base64 or quoted-printable text, or re-encodes 7bit text, using that
				// charset. bh separates the plain (0) and HTML calls, which decode the same way.
				WsString	ws = new WsString();
				for (int m = bm; m < blines.Count;m++) {
					string	line = (string)blines[m];
					ws.Write(line+"\r\n");
				}
				string str1 = ws.GetString();
				if (str1 != "") {
					if (bh == 0) {
						if (charset != "" && charset != "us-ascii") {
							byte[]	ary = null;
							if (tenc == "base64") {
								ary = System.Convert.FromBase64String(str1);
							}
							else if (tenc == "quoted-printable") {
								ary = su.ConvertQuotedPrintable(str1);
							}
							else if (tenc == "7bit") {
								ary = Encoding.GetEncoding(charset).GetBytes(str1);
							}
							if (ary != null) {
								str1 = Encoding.GetEncoding(charset).GetString(ary);
							}
						}
					}
					else {
						if (charset != "" && charset != "us-ascii") {
							byte[]	ary = null;
							if (tenc == "base64") {
								ary = System.Convert.FromBase64String(str1);
							}
							else if (tenc == "quoted-printable") {
								ary = su.ConvertQuotedPrintable(str1);
							}
							else if (tenc == "7bit") {
								ary = Encoding.GetEncoding(charset).GetBytes(str1);
							}
							if (ary != null) {
								str1 = Encoding.GetEncoding(charset).GetString(ary);
							}
						}
					}
				}
				return str1;
			}
			//--------------------------
			public TempFileRec GetAttachment(StringUtil su, ArrayList blines, int bm, string name, string tenc)
			{
				// Joins the part lines with CRLF and decodes them to bytes for quoted-printable or
				// base64. With any other transfer encoding, or an empty part, tdat stays null.
				TempFileRec	tfr = new TempFileRec();
				tfr.fname = name;
				WsString	ws = new WsString();
				for (int m = bm; m < blines.Count;m++) {
					string	line = (string)blines[m];
					ws.Write(line+"\r\n");
				}
				string str1 = ws.GetString();
				if (str1 != "") {
					if (tenc == "quoted-printable") {
						tfr.tdat = su.ConvertQuotedPrintable(str1);
					}
					else if (tenc == "base64") {
						tfr.tdat = System.Convert.FromBase64String(str1);
					}
				}
				else {
					tfr.tdat = null;
				}
				return tfr;
			}
			//------------------------
			public void GetBBody(StringUtil su, ArrayList blines, int bm,
				string bboundary, string contenttype, string bcharset, string name, string filename, string tenc )
			{
				// Dispatches one part by media type. Multipart recurses with the part's own
				// boundary; plain, or a type with no '/', replaces body; html replaces html and
				// sets typehtml; anything else with a name or filename becomes an attachment,
				// using name first. Other parts are dropped, and a later plain or html part
				// overwrites an earlier one.
				string[]	cs = contenttype.Split('/');
				if (cs[0].IndexOf("multipart") == 0) {
					GetBoundarys(su, blines, bm, blines.Count, bboundary, bcharset);
				}
				else if (cs.Length < 2 || cs[1].IndexOf("plain") == 0) {
					body = GetPlain(su, blines, bm, tenc, bcharset, 0);
				}
				else if (cs[1].IndexOf("html") == 0) {
					html = GetPlain(su, blines, bm, tenc, bcharset, 1);
					typehtml = true;
				}
				else if (name != "" || filename != "") {
					TempFileRec	tfr = GetAttachment(su, blines, bm, name != "" ? name : filename, tenc);
					tar.Add(tfr);
				}
			}

			//------------------------
			public void GetBoundarys(StringUtil su, ArrayList llines, int m, int cnt,
				string boundary, string charset)
			{
				// Splits the lines from m up to cnt at '--boundary' lines. The first delimiter
				// starts collecting, each later one passes the collected part to GetBHeaders and
				// GetBBody and clears the list, and '--boundary--' handles the last part. A
				// preamble is ignored because blines is still null, and a part with no blank
				// header separator is skipped.
				ArrayList blines=null;
				for (; m < cnt; m++) {
					string line = (string)llines[m];
					if (line == "--"+boundary) {

						if (blines == null) {
							//バイナリーの始まり
							blines = new ArrayList();
						}else {
							//1つのバイナリーを処理
							string	bboundary="", bcharset="", contenttype="";
							string	name="", filename="", tenc="";
							int	bm = GetBHeaders(blines, 
								ref bboundary, ref contenttype, ref bcharset,
								ref name, ref filename, ref tenc);
							if (bm > -1) {
								GetBBody(su, blines, bm, bboundary, contenttype, bcharset,
									name, filename, tenc);
							}
							blines.Clear();
						}
					}
					else if (line == "--"+boundary+"--") {
						if (blines != null) {
							//1つのバイナリーを処理
							string	bboundary="", bcharset="", contenttype="";
							string	name="", filename="", tenc="";
							int	bm = GetBHeaders(blines, 
								ref bboundary, ref contenttype, ref bcharset,
								ref name, ref filename, ref tenc);
							if (bm > -1) {
								GetBBody(su, blines, bm, bboundary, contenttype, bcharset,
									name, filename, tenc);
							}
						}
					}
					else if (line == "") {
						if (blines != null) {
							blines.Add(line);
						}
					}
					else {
						if (blines != null) {
							blines.Add(line);
						}
					}
				}
			}

			//--------------------------
		   	// メール文字列 
            // の解析
			//=================================================================
			public void RecMailFunc(string msg, int bflg)
			{
				// Resets the main fields, splits msg into lines and reads the top headers. It then
				// parses either one body with GetBodys when there is no boundary, or the MIME
				// parts with GetBoundarys. date1 records when parsing ran. If GetHeaders finds no
				// end of headers, m_header becomes null and no body is parsed.
				org = msg;
				mid = "";
				subject = "";
				from = "";
				to = "";
				body = "";
				date = "";
				StringUtil su = new StringUtil();
				date1 = su.GetDateString(DateTime.Now, 0);

				m_header.Clear();
				ArrayList hlines = new ArrayList();
				ArrayList xlines = new ArrayList();

				string line;
				// msg is turned into SHIFT-JIS bytes and read back only to split it into lines;
				// ReadLine accepts CR, LF or CRLF endings.
				Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
				MemoryStream mss = new MemoryStream(enc.GetBytes(msg));
				StreamReader ss = new StreamReader(mss, enc);
				WsString	ws = new WsString();
				string	boundary = "";
				string	charset = "";
				string	tenc = "";
				ArrayList	llines = new ArrayList();
				line = ss.ReadLine();
				while (line != null) {
					llines.Add(line);
					line = ss.ReadLine();
				}
				ss.Close();
				mss.Close();
				int	m=0;
				m_header = GetHeaders(llines, ref m, ref boundary, ref charset, ref tenc);
				if (m_header != null) {
					if (boundary == "") {
						body = GetBodys(llines, m, tenc, charset);
					}
					else {
						// The last line is left out of part scanning, matching the '.' terminator
						// of a POP reply.
						GetBoundarys(su, llines, m, llines.Count-1, boundary, charset);
					}
				}
			}		// End Function RecMail //
			//--------------------------
			//--------------------------
		   	// メール文字列 
            // の解析
			//=================================================================
			public void RecMailFunc_Old(string msg, int bflg)
			{
				// A single-pass parser driven by the state m. It starts at 0 for the top headers
				// and moves to 1 for a plain body or 2 for a multipart one; boundary and blank
				// lines then move it through the part states. Headers are decoded with MimeDecode
				// instead of FromMimeString.
				org = msg;
				mid = "";
				subject = "";
				from = "";
				to = "";
				body = "";
				date = "";
				StringUtil	su = new StringUtil();
				date1 = su.GetDateString(DateTime.Now, 0);

				m_header.Clear();
				ArrayList hlines = new ArrayList();
				ArrayList xlines = new ArrayList();
				
				string line;
				Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
				MemoryStream ms = new MemoryStream(enc.GetBytes(msg));
				StreamReader sr = new StreamReader(ms, enc);
				int	m=0;
				string	boundary="", charset="";
				WsString	ws1 = new WsString();
				int x = 0;
				int br1;
				string abinname = "";
				string abintenc = "";
				WsString	abinary = null;

				ArrayList	np = new ArrayList();

				//すべての行を読み込む
				line = sr.ReadLine();
				while (line != null) {
					np.Add(line);
					line = sr.ReadLine();
				}
				sr.Close();
 				
				// The loop checks every line except the last two.
				for (br1 = 0; br1 < np.Count -2 ;br1 ++) {
					line = (string)np[br1];

					if (line == "") {
						// In body state a blank line is kept as a line break; in other states it
						// goes into xlines and ends a header block.
						if (m == 1) {
							ws1.Write("\r\n");
						}else {
							xlines.Add(line);
						}
						if (m == 0) {
							string fset;
							for (int j = 0; j < xlines.Count; j++) {
								line = (string)xlines[j];
								if (line != "") {
									string[] ss = line.Split(' ');
									ss[0] = ss[0].ToLower();
									if (ss[0].ToLower() == "message-id:") {
										mid = line.Substring(12).Replace("<","").Replace(">","");
										fset = line;
									}
									else if (ss[0].ToLower() == "from:") {
										if (line.Length > 5) {
											orgfrom = line.Substring(6);
											from = su.MimeDecode(orgfrom);
											fset = line.Substring(0, 5)+from;
										}
										else {
											orgfrom = "";
											from = "";
											fset = line;
										}
									}
									else if (ss[0].ToLower() == "to:") {
										to = line.Substring(4);
										to = su.MimeDecode(to);
										fset = line.Substring(0, 4)+to;
									}
									else if (ss[0].ToLower() == "subject:") {
										if (line.Length > 8) {
											subject = line.Substring(9);
											subject = su.MimeDecode(subject);
											fset = line.Substring(0, 9)+subject;
										}
										else {
											subject = "";
											fset = line;
										}
									}
									else if (ss[0] == "content-type:") {
										boundary = su.GetTagValueIgnoreCase(line, "Boundary");
										charset = su.GetTagValueIgnoreCase(line, "charset");
										fset = line;
									}
									else if (ss[0].ToLower() == "date:") {
										date = su.ToSysDate(line.Substring(6));
										fset = line;
									}
									else {
										fset = line;
									}
								}
								else {
									fset = "";
								}
								m_header.Add(fset);
							}
							if (boundary == "") {
								// With no boundary the rest is body text (state 1); with one, the
								// parser waits for the first delimiter (state 2).
								m = 1;
							}
							else {
								m = 2;
							}
						}
						else if (m == 3) {
							m = 1;
						}
						else if (m == 4) {	//バイナリーの取得
							// A blank line in state 4 saves the previous attachment, if any. It
							// then reads the part headers collected since index x for the name and
							// transfer encoding, and starts a new attachment buffer.
							if (abinary != null) {
								TempFileRec	tfr = new TempFileRec();
								tfr.fname = abinname;
								string	ss = abinary.GetString();
								if (abintenc == "quoted-printable") {
									tfr.tdat = su.ConvertQuotedPrintable(ss);
								}
								else if (abintenc == "base64") {
									tfr.tdat = System.Convert.FromBase64String(ss);
								}
								tar.Add(tfr);
							}

							for (int j = x; j < xlines.Count; j++) {
								line = (string)xlines[j];
								if (line != "") {
									string[] ss = line.Split(' ');
									ss[0] = ss[0].ToLower();
									if (ss[0] == "content-type:") {
										abinname = su.GetTagValueIgnoreCase(line, "name");
									}
									else if (ss[0] == "content-transfer-encoding:") {
										abintenc = ss[1].ToLower();
									}
								}
							}
							abinary = new WsString();
							m = 5;
						}
						else if (m == 6) {	//multipart中のheader部分を処理
							m = 7;
							hlines.Clear();
						}
						else if (m == 8) {	//multipart中のBody部分を処理	boundary表記なし
							m = 1;
						}
					}
					else if (boundary != "" && line == "--"+boundary) {

						xlines.Add(line);

						if (m == 2) {
							m = 3;
						}
						else if (m == 7) {	//multipart中のheader部分を処理
							m = 8;
						}
						else {	//バイナリー部分の始まり
							// x marks where this part's headers start in xlines.
							x = xlines.Count;
							m = 4;
						}
					}
					else if (boundary != "" && line == "--"+boundary+"--") {	//最後のブロック
						// The closing delimiter saves the pending attachment; an empty one is
						// stored with null data.
						if (abinary != null) {
							TempFileRec	tfr = new TempFileRec();
							tfr.fname = abinname;
							string	ss = abinary.GetString();
							if (ss != "") {
								if (abintenc == "quoted-printable") {
									tfr.tdat = su.ConvertQuotedPrintable(ss);
								}
								else if (abintenc == "base64") {
									tfr.tdat = System.Convert.FromBase64String(ss);
								}
							}
							else {
								tfr.tdat = null;
							}
							tar.Add(tfr);
	
							m = 4;
							abinary = null;
						}
					}
					else if (line.IndexOf("This is a multi-part message") == 0) {

					}
					else {
						if (m == 0 || m == 3 || m == 4) {
							// Folded header lines are joined to the last entry of xlines, or of
							// hlines in state 8.
							if (line[0]==' ' || line[0]=='\t') {
								string	w = (string)xlines[xlines.Count-1];
								w = w + " "+line.Substring(1);
								xlines[xlines.Count-1] = w;
							}
							else {
								xlines.Add(line);
							}
						}else if (m == 8) {
							if (line[0]==' ' || line[0]=='\t') {
								string	w = (string)hlines[hlines.Count-1];
								w = w + " "+line.Substring(1);
								hlines[hlines.Count-1] = w;
							}
							else {
								hlines.Add(line);
							}
						}else if (m == 1) {
							// With bflg 0 body and attachment text is kept; any other value drops
							// it.
							if (bflg == 0) {
								if (charset != "" &&
									charset != "us-ascii" && line != "." && line != "") {

									// Each body line is Base64-decoded on its own and read with
									// the charset, so this state expects base64 lines whenever a
									// charset is set.
									byte[]	ba = System.Convert.FromBase64String(line);
									line = Encoding.GetEncoding(charset).GetString(ba);
								}
								ws1.Write(line+"\r\n");
							}
						}else if (m == 2) {	//最初の要素
							xlines.Add(line);
						}else if (m == 5) {
							if (bflg == 0) {
								abinary.Write(line+"\r\n");
							}
						}
					}
				}
				ms.Close();

				// Body text gathered in state 1 becomes body; attachments are already in tar.
				body = ws1.GetString();
			}		// End Function RecMail //
			//--------------------------
			
		}
		//-----------------------------------------------------------------
		// Class RecMail //

	}
	//-----------------------------------------------------------------
	// Class MailFile //
}
