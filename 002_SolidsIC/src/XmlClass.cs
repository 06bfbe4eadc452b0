/*
 * Wraps an XdbServer connection and a set of XML files that hold a coded document database. It
 * opens a remote or local server, loads table definitions into in-memory CoInfo/TableInfo lists,
 * and passes reads, writes and commits to the JCodeRtObject returned by GetMyObject(0), adding
 * m_conmsg to most calls. Most data methods need OpenXmlServer or CreateXmlServer to have set
 * m_xserver first, and SetContactInfo to have filled m_conmsg. The maintenance methods build
 * folders and XML definition files under a database folder whose path is kept in serviceenv.xml,
 * which GetDbPath and GetInstDb read back.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using quaneTro;
using valroVex;

namespace lorveVik
{
	public class XmlClass
	{
		/// <summary>
		/// One table of a co: its name, its HTable and its loaded XML document. OpenXmlDb sets Name
		/// and m_doc; m_ht stays as constructed here.
		/// </summary>
		public class TableInfo
		{
			public string Name = "";
			public HTable m_ht = new HTable();
			public XmlDocument m_doc = new XmlDocument();
		}
		/// <summary>
		/// Groups TableInfo entries under a co code. GetCoTableHTable and GetCoTableDocument search
		/// m_cotables by these names, and the first match wins.
		/// </summary>
		public class CoInfo
		{
			public string Name = "";
			public ArrayList m_tables = new ArrayList();
		}

		public XdbServer m_xserver;
		public bool		m_localmode;
		public int UserLevel;
		/// <summary>
		/// Path caches filled on first use by GetJCodePaths and GetUserPaths and replaced by
		/// UpdateTable; null means not fetched yet.
		/// </summary>
		public string[][]	m_jcodepaths;
		public string[][]	m_userspaths;
		/// <summary>
		/// Connection message set by SetContactInfo and passed to the runtime object on each data
		/// call; it stays empty until SetContactInfo runs.
		/// </summary>
		public string	m_conmsg = "";
		public string m_dn = "";

		public XmlDocument	m_doc = new XmlDocument();
		public ArrayList	m_cotables = new ArrayList();
		/// <summary>
		/// -1 before any open, 0 while OpenXmlServer runs, and back to -1 if the open fails.
		/// </summary>
		public int ErrorNo = -1;

		public XmlClass()
		{
		}

		////////////////////////////
		// 環境管理

		public bool OpenXmlServer(string host,string port,bool localmode,string appcode)
		{
			ErrorNo = 0;
			m_localmode = localmode;
			m_xserver = new XdbServer();
			if ( !localmode ) {
				// Remote mode opens by host and port, and local mode opens from the program folder
				// m_cdn. On failure m_xserver is reset to null, so IsOpenXmlServer then reports
				// false.
				if ( !m_xserver.SOpen(host,port,"JCode","自社コード","MPS01") ) {
					m_xserver = null;
					ErrorNo = -1;
					return false;
				}
			}			
			else {
				if ( !m_xserver.LocalOpen(Program.m_form.m_cdn,"JCode","自社コード","MPT01") ) {
					m_xserver = null;
					ErrorNo = -1;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Forces local mode and takes the database path from serviceenv.xml, with the port fixed
		/// at 29345. Unlike OpenXmlServer, m_xserver stays set when Create fails.
		/// </summary>
		public bool CreateXmlServer(string appcode)
		{
			m_localmode = true;
			m_dn = GetDbPath(Program.m_form.m_cdn);
			m_xserver = new XdbServer();
			if ( !m_xserver.Create(Program.m_form.m_cdn,m_dn,29345,"localhost","JCode","独自コード",appcode) ) {
				return false;
			}
			return true;		
		}

		public bool SetContactInfo(string number,string passwd)
		{
			bool	rc = true;
			// Needs an open server, because GetMyObject is called on m_xserver without a null
			// check.
			JCodeRtObject jro = m_xserver.GetMyObject(0);
			m_conmsg = jro.SetContactInfo(number,passwd);
			// An empty message means failure. It is still stored, so later data calls receive the
			// empty message.
			if ( m_conmsg == "" ) {
				rc = false;
			}
			return rc;

		}
		/// <summary>
		/// Needs an open server, since Close is called on m_xserver directly. Afterwards m_xserver
		/// is null and IsOpenXmlServer returns false.
		/// </summary>
		public void CloseXmlServer()
		{
			m_xserver.Close();
			m_xserver = null;
		}

		public bool IsOpenXmlServer()
		{
			if ( m_xserver != null ) {
				return true;
			}
			return false;
		}
		/// <summary>
		/// Linear search, first by co name and then by table name. It returns null when either name
		/// is not in m_cotables.
		/// </summary>
		public HTable GetCoTableHTable(string co,string table)
		{
			for ( int i = 0; i < m_cotables.Count; i++) {
				XmlClass.CoInfo ci = (XmlClass.CoInfo)m_cotables[i];
				if ( ci.Name != co ) continue;
				for ( int ii = 0; ii < ci.m_tables.Count; ii++) {
					XmlClass.TableInfo ti = (XmlClass.TableInfo)ci.m_tables[ii];
					if ( ti.Name != table ) continue;
					return ti.m_ht;
				}
			}
			return null;
		}
		public int IsInitDb()
		{
			int rc = m_xserver.IsInitDb();
			return rc;
		}
		public bool InitDb(string dn)
		{
			// Creates a server object when none exists, so InitDb can run before any open call.
			if ( m_xserver == null ) {
				m_xserver = new XdbServer();
			}
			bool	rc = m_xserver.InitDb(dn);
			return rc;
		}
		/// <summary>
		/// Reads the database folder from dn\serviceenv.xml at /serviceenv/channels/channel/db. It
		/// returns an empty string when the file or the node is missing, and Load throws on
		/// malformed XML.
		/// </summary>
		public string GetDbPath(string dn)
		{
			string	db = "";
			string fnm = dn + "\\serviceenv.xml";
			XmlDocument doc = new XmlDocument();			
			if ( File.Exists(fnm) ) {
				doc.Load(fnm);
				XmlNode nd = doc.SelectSingleNode("/serviceenv/channels/channel/db");
				if ( nd != null ) {
					db = nd.InnerText;
				}
			}
			return db;
		}
		public bool OpenXmlDb(string dn)
		{
			// Any exception, such as a missing per-table file, makes the result false. m_cotables
			// is never cleared, so cos added before a failure stay, and repeated calls append the
			// same cos again.
			try {
				// XMLのデータベースの定義を吸い上げる
				m_dn = GetDbPath(dn);
				if ( File.Exists(m_dn + "\\JCodeDb.xml") ) {
					m_doc.Load(m_dn + "\\JCodeDb.xml");
				}
				else {
					// When JCodeDb.xml is missing, the Tables list is empty, so no cos are loaded
					// and the call still succeeds.
					m_doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Tables/></top>");
				}

				XmlNode nd = m_doc.SelectSingleNode("/top/Tables");
				for ( int c = 0; c < nd.ChildNodes.Count; c++) {
					CoInfo	ci = new CoInfo();
					ci.Name = XmlUtil.GetInnerText(nd.ChildNodes[c],"Code","");
	
					// Each co node must have a KeyInfos child; otherwise nd2 is null, the loop
					// throws and the catch returns false.
					XmlNode nd2 = nd.ChildNodes[c].SelectSingleNode("KeyInfos");
					for ( int t = 0; t < nd2.ChildNodes.Count; t++) {
						TableInfo	ti = new TableInfo();
						ti.Name = XmlUtil.GetInnerText(nd2.ChildNodes[t],"Key","");
						// Per-table file name: co "JCode" and table "keys" give
						// m_dn\JCode-keys.xml.
						ti.m_doc.Load(m_dn  + "\\" + ci.Name + "-" + ti.Name + ".xml");
						ci.m_tables.Add(ti);
					}
					m_cotables.Add(ci);
				}
			}
			catch {
				return false;
			}
			return true;

		}

		//
		// X-Kanzachiの実験用のテーブルを提供
		//

		public string[]	CreateTable(string co,string table)
		{
			// Returns tab-separated definitions "code\ttitle\tflag" only for Organize user/group
			// and JCode keys/comment, and null for any other pair.
			string[]	keys = null;
			if ( co == "Organize") {
				if ( table == "user" ) {
					keys = new string[8];
					keys[0] = "login\tログイン\ttrue";
					keys[1] = "name\t氏名\ttrue";
					keys[2] = "passwd\tパスワード\tfalse";
					keys[3] = "level\tレベル\tfalse";
					keys[4] = "SN\tシリアル番号\ttrue";
					keys[5] = "HkCode\t発行コード\tfalse";
					keys[6] = "mail\tメール\tfalse";
					keys[7] = "gid\tグループ\ttrue";
					
				}
				else if ( table == "group" ) {
					keys = new string[3];
					keys[0] = "name\tグループ名\ttrue";
					keys[1] = "gid\t上位グループＩＤ\ttrue";
					keys[2] = "lvl\tレベル\tfalse";
				}
			}
			else if ( co == "JCode") {
				if ( table == "keys" ) {
					keys = new string[1];
					keys[0] = "docno\tドキュメントＮｏ\ttrue";
				}
				else if ( table == "comment" ) {
					keys = new string[5];
					keys[0] = "docno\tドキュメントＮｏ\ttrue";
					keys[1] = "login\tログイン\ttrue";
					keys[2] = "date\t日付\ttrue";
					keys[3] = "msg\tコメント\ttrue";
					keys[4] = "gid\tグループＩＤ\ttrue";
				}
			}
			return keys;
		}

		public void CreateTable(string co,string table,string title)
		{
			StringUtil	su = new StringUtil();
			string[]	keys = CreateTable(co,table);
			// Unknown co/table pairs get no definitions, so nothing is added to the server.
			if ( keys != null ) {
				m_xserver.AddTable(co,table,title,keys);
			}
		}


		public bool InitTable(string co,string cotitle,string table,string tabletitle)
		{
			bool
				rc = m_xserver.AddCo(co,cotitle);

			// The table is created only after AddCo succeeds, and the result reports only AddCo.
			if ( rc ) {
				CreateTable(co,table,tabletitle);
			}
			return rc;
		}

		public string[]	MakePMain(string login,string passwd,string sn,string hkcode,string mail)
		{
			// Builds a nine-column user record: the first two columns are empty, login is at 2,
			// password at 4 and level "10" at 5. LoginXmlDb reads the same positions, 2, 4 and 5.
			string[] dat = new string[9];
			dat[0] = "";
			dat[1] = "";
			dat[2] = login;
			dat[3] = "管理者";
			dat[4] = passwd;
			dat[5] = "10";
			dat[6] = sn;
			dat[7] = hkcode;
			dat[8] = mail;
			return dat;
		}
		public XmlDocument GetCoTableDocument(string co,string table)
		{
			for ( int i = 0; i < m_cotables.Count; i++) {
				CoInfo ci = (CoInfo)m_cotables[i];
				if ( ci.Name != co ) continue;
				for ( int ii = 0; ii < ci.m_tables.Count; ii++) {
					TableInfo ti = (TableInfo)ci.m_tables[ii];
					if ( ti.Name != table ) continue;
					return ti.m_doc;
				}
			}			
			return null;
		}

		/// <summary>
		/// Returns the /top/Docs node, or null when doc is null or has no such node.
		/// </summary>
		public XmlNode	GetRootPath(XmlDocument doc)
		{
			XmlNode ret = null;
			if ( doc != null ) {
				ret = doc.SelectSingleNode("/top/Docs");
			}
			return ret;
		}


		public int SaveData(string co,string table,string[] dat)
		{
			// Stays -1 when there is no runtime object. The commit runs right after the save,
			// whatever rcode the save returned.
			int rcode = -1;
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				rcode = jro.SaveData(co,table,dat,m_conmsg);
				jro.Commit(co,table,m_conmsg);	// コミット
			}
			return rcode;
		}
		public void Commit(string co,string table)
		{
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				jro.Commit(co,table,m_conmsg);	// コミット
			}
		}
		public void CancelCommit(string co,string table)
		{
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				jro.CancelCommit(co,table,m_conmsg);
			}
		}

		////////////////////////
		// 管理データベース専用

		public bool	LoginXmlDb(string login,string passwd)
		{
			JCodeRtObject jro = m_xserver.GetMyObject(0);
			string[] dat = jro.GetData("Organize","user","login",login,m_conmsg);
			// The stored password in column 4 is decrypted with the login in column 2 and a fixed
			// key, then compared with the given password.
			if ( dat != null ) {
				JcPasswd jp = new JcPasswd();
				string repasswd = jp.DecryptPasswd(dat[4],dat[2],"LOCAL_PASSWORD_KEY_PLACEHOLDER");
				if ( repasswd == passwd ) {
					// A level column that is not numeric leaves UserLevel at 0, but the login
					// still succeeds. For example, level "10" gives UserLevel 10.
					UserLevel = 0;
					try {
						UserLevel = Convert.ToInt32(dat[5]);
					}
					catch {
					}
					return true;
				}
			}
			return false;
		}


		public string[][]	GetPathInfo(string co,string table,string outkeys)
		{
			string[][]
				dat = null;
			
			// Routes the request to the remote server registered for this co. The result is null
			// when no server owns the co (-1) or its info is missing.
			int	serverno = m_xserver.GetRemoteNoByCo(co);
			if ( serverno > -1 ) {
				XdbServer.RemoteInfo
					ri = m_xserver.GetRemoteInfo(serverno);
				if ( ri != null ) {
					dat = ri.remote.GetPathInfo(co,table,outkeys);
				}
			}
			return dat;
		}

		public string[][]	GetJCodePaths()
		{
			// Only the first call fetches from the server. Later calls return the cached array
			// until UpdateTable replaces it.
			if ( m_jcodepaths == null) {
				m_jcodepaths = m_xserver.GetPathInfo("JCode","keys",null);
			}
			return m_jcodepaths;
		}
		public string[][]	GetUserPaths()
		{
			if ( m_userspaths == null) {
				m_userspaths = m_xserver.GetPathInfo("Organize","user",null);
			}
			return m_userspaths;
		}

		public string[][]	GetAllDatas(string co,string table,string[][] paths)
		{
			string[][]
				dat = null;
			
			int	serverno = m_xserver.GetRemoteNoByCo(co);
			if ( serverno > -1 ) {
				XdbServer.RemoteInfo
					ri = m_xserver.GetRemoteInfo(serverno);
				if ( ri != null ) {
					// Reads up to 30000 rows from the remote that owns the co.
					dat = ri.remote.GetAllDatas(co,table,paths,30000,m_conmsg);
				}
			}
			return dat;
		}
		public bool UpdateTable(string co,string table,string[] dbdat)
		{
			// Returns true whatever the server does. New paths replace the cache only for
			// Organize/user and JCode/keys, the two cached tables.
			string[][] 
				newpath = m_xserver.UpdateTable(co,table,dbdat,m_conmsg);
			if ( newpath != null ) {
				if ( co == "Organize" && table == "user" ) {
					m_userspaths = newpath;
				}
				else if ( co == "JCode" && table == "keys" ) {
					m_jcodepaths = newpath;
				}
			}
			return true;
		}

		public void	SaveDatas(string co,string table,string[][] paths,string[][] dats)
		{
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				// Saves, commits, then writes each returned id into column 1 of the matching row.
				// For example, three rows with ids [5,6,7] give dats[0][1]="5". When the counts
				// differ, dats is left unchanged.
				int[]	ids = jro.SaveDatas(co,table,paths,dats,m_conmsg);
				jro.Commit(co,table,m_conmsg);
				if ( ids != null && ids.Length == dats.Length ) {
					for ( int i = 0; i < ids.Length; i++) {
						dats[i][1] = ids[i].ToString();
					}
				}
			}
		}

		public void	SaveDatasEx(string co,string table,string[][] paths,string[][] dats
									,string eco,string etable,string key,string ekey)
		{
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				// Same flow as SaveDatas, with eco, etable, key and ekey passed straight to the
				// runtime object.
				int[]	ids = jro.SaveDatasEx(co,table,paths,dats,eco,etable,key,ekey,m_conmsg);
				jro.Commit(co,table,m_conmsg);
				if ( ids != null && ids.Length == dats.Length ) {
					for ( int i = 0; i < ids.Length; i++) {
						dats[i][1] = ids[i].ToString();
					}
				}
			}
		}

		public string[][] GetDatasByDatas(string co,string table,string[][] paths,string[][] gdat,int sid)
		{
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);
			if ( jro != null ) {
				// When there is no runtime object, the input gdat is returned unchanged.
				gdat = jro.GetDatasByDatas(co,table,paths,gdat,sid,m_conmsg);
			}
			return gdat;
		}

		public string[] GetData(string co,string table,string[][] paths,string key,string dat)
		{
			string[] ret = null;
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				ret = jro.GetData(co,table,key,dat,m_conmsg);
			}
			return ret;
		}

		public string[][] GetDatas(string co,string table
			,string[][] paths,string key,string dat,int type)
		{

			string[][] ret = null;
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				// Capped at 10000 rows; Kensaku makes the same call with a cap of 30000.
				ret = jro.GetDatas(co,table,paths,key,dat,type,10000,m_conmsg);
			}
			return ret;
		}

		///////////////////////////////
		// 旧版
		///////////////////////////////

		public string[]	MakeJCodeData(string docno)
		{
			string[][]
				keys = GetJCodePaths();
			// Builds an empty row with one column per JCode keys path and puts docno at index 2.
			// For example, five paths give ["","",docno,"",""]; fewer than three paths throw
			// IndexOutOfRangeException.
			string[] dat = new string[keys.Length];

			for ( int i = 0; i < dat.Length; i++) {
				dat[i] = "";
			}
			dat[2] = docno;
			return dat;
		}


		public string[] GetKeyDatas(string co,string table,string key,string moji)
		{
			string[]
				dat = GetKeyDatas(co,table,key,moji,-1,10000);

			return dat;
		}
		public string[] GetKeyDatas(string co,string table,string key,string moji,int len)
		{
			string[]
				dat = GetKeyDatas(co,table,key,moji,len,10000);

			return dat;
		}
		public string[] GetKeyDatas(string co,string table,string key,string moji,int len,int max)
		{
			string[] ret = null;
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				ret = jro.GetKeyDatas(co,table,key,moji,len,max,m_conmsg);
			}
			return ret;
		}

		public string[][] Kensaku(string co,string table,string[][] paths
			,string key,string value,int type)
		{
			string[][] ret = null;
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {
				ret = jro.GetDatas(co,table,paths
					,key,value,type,30000,m_conmsg);
			}
			return ret;
		}

		public bool SetIdsByDatas(string co,string table,string[][] dats,int sid)
		{
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);

			if ( jro != null ) {

				// Fills column 1 of each row with the id the server found. The result is true only
				// when one id came back per row.
				string[] ids = jro.GetIdsByDatas(co,table,dats,sid,m_conmsg);
				if ( ids != null && ids.Length == dats.Length ) {
					for ( int i = 0; i < ids.Length; i++) {
						dats[i][1] = ids[i];
					}
					return true;
				}
			}
			return false;
		}

		public byte[]	GetMap(string co,string table,string key,string dat,int flg)
		{
			byte[] map = null;
			JCodeRtObject jro = m_xserver.GetMyObject(0);
			if ( jro != null ) {
				// The byte map returned here is the input type taken by GetDatesByMap and
				// GetMapByMap.
				map = jro.GetMap(co,table,key,dat,flg,m_conmsg);
			}
			return map;
		}
		
		public string[][] GetDatesByMap(string co,string table,byte[] map,int max)
		{
			string[][] dates = null;

			JCodeRtObject jro = m_xserver.GetMyObject(0);
			if ( jro != null ) {
				dates = jro.GetDatasByMap(co,table,map,max,m_conmsg);
			}
			return dates;
		}
		public byte[] GetMapByMap(string oco,string otable,
				string sco,string stable,byte[] map,string okey,string skey)
		{
			byte[] outmap = null;
			JCodeRtObject jro = m_xserver.GetMyObject(0);
			if ( jro != null ) {
				// Translates a map over the source co/table into one over the other co/table,
				// matching okey with skey.
				outmap = jro.GetMapByMap(oco,otable,sco,stable,map,okey,skey,m_conmsg);
			}
			return outmap;
		}
		
		////////////////////////////
		// 契約関連処理
		/// 注文処理ToHマスター管理
		public class TohInfo
		{
			public string code = "";				// 自社コード
			public string hk = "";					// 発行コード
			public string sn = "";					// シリアルＮｏ
			public string limit = "";				// 契約期限
			public ArrayList versions = new ArrayList();
			public string op1_key = "";				// 社外発行1解除キー
			public string op1_hk = "";				// 社外発行1解除発行コード
		}
		public TohInfo GetTohInfo()
		{
			TohInfo ti = null;
			string[] dat;
			string[] tmp;
			int c;

			JCodeRtObject jro = m_xserver.GetMyObject(0);

			// Reads four strings from the server and returns null when none come back. dat[0] is
			// "code\tsn\thk", so "A\tB\tC" gives code A, sn B and hk C. dat[1] is the limit,
			// dat[2] is "key\thk" for the op1 fields, and dat[3] is a tab-separated version list.
			dat = jro.GetTohInfo("");
			if ( dat != null ) {
				ti = new TohInfo();
				tmp = dat[0].Split('\t');
				ti.code = tmp[0];
				ti.sn = tmp[1];
				ti.hk = tmp[2];
				ti.limit = dat[1];
				tmp = dat[2].Split('\t');
				ti.op1_key = tmp[0];
				ti.op1_hk  = tmp[1];
				tmp = dat[3].Split('\t');
				for ( c = 0; c < tmp.Length; c++) {
					ti.versions.Add(tmp[c]);
				}
			}
			return ti;
		}
		public bool SaveTohInfo(TohInfo ti)
		{
			bool rc = false;
			JCodeRtObject jro = m_xserver.GetMyObject(0);
			if ( jro != null ) {
				// Writes back the first three strings in the layout GetTohInfo reads; versions is
				// not written.
				string[] tmp = new string[3];
				tmp[0] = ti.code + "\t" + ti.sn + "\t" + ti.hk;
				tmp[1] = ti.limit;
				tmp[2] = ti.op1_key + "\t" + ti.op1_hk;
               	rc = jro.SaveTohInfo(tmp,"");
			}
			return rc;
		}

		
		///////////////////////////////
		// メンテナンス

		public string GetInstDb()
		{
			string db = "";
			string fnm = Program.m_form.m_cdn + "\\serviceenv.xml";
			if ( File.Exists(fnm) ) {
				XmlDocument doc = new XmlDocument();
				doc.Load(fnm);
				XmlNode nd = doc.SelectSingleNode("/serviceenv/channels/channel/db");
				// Unlike GetDbPath, the path is returned only when the node is non-empty and names
				// an existing directory.
				if ( nd != null && nd.InnerText != "" && Directory.Exists(nd.InnerText) ) {
					db = nd.InnerText;
				}
			}
			return db;
		}

		public string[] MakeKeys(string p1,string p2,bool p3,bool p4,string type)
		{
			// A five-column key definition: code, title, p3 and p4 as "True"/"False", and type.
			// AddCoTable writes these to Code, Title, HT, KZen and Type.
			string[] dat = new string[5];
			dat[0] = p1;
			dat[1] = p2;
			dat[2] = p3.ToString();
			dat[3] = p4.ToString();
			dat[4] = type;
			return dat;

		}
		public string[][] GetCoTableKeys(string co,string table)
		{
			// Stays null for any co/table pair not listed below. AddCoTable reads keys.Length, so
			// it needs one of these pairs.
			string[][] keys = null;

			if ( co == "Contract") {
				if ( table == "main" ) {
					keys = new string[5][];
					keys[0] = MakeKeys("number","契約Ｎｏ",true,false,"Single");
					keys[1] = MakeKeys("passwd","パスワード",false,false,"Single");
					keys[2] = MakeKeys("name","契約者",false,false,"Single");
					keys[3] = MakeKeys("co","契約者コード",false,false,"Single");
					keys[4] = MakeKeys("limit","契約期限",false,false,"Single");
				}
			}
			else if ( co == "Organize" ) {
				if ( table == "user" ) {
					keys = new string[8][];
					keys[0] = MakeKeys("login","ログイン",true,false,"Single");
					keys[1] = MakeKeys("name","氏名",true,false,"Single");
					keys[2] = MakeKeys("passwd","パスワード",false,false,"Single");
					keys[3] = MakeKeys("level","レベル",false,false,"Single");
					keys[4] = MakeKeys("SN","シリアルＮＯ",true,false,"Single");
					keys[5] = MakeKeys("HkCode","発行コード",false,false,"Single");
					keys[6] = MakeKeys("mail","メール",false,false,"Single");
					keys[7] = MakeKeys("gid","グループ",true,false,"Single");
				}
				else if ( table == "group" ) {
					keys = new string[2][];
					keys[0] = MakeKeys("name","グループ名",true,false,"Single");
					keys[1] = MakeKeys("gid","グループ",true,false,"Single");
				}
			}
			else if ( co == "JCode") {
				if ( table == "keys" ) {
					keys = new string[1][];
					keys[0] = MakeKeys("docno","ドキュメントＮｏ",true,false,"Single");
				}
				else if ( table == "comment" ) {
					keys = new string[5][];
					keys[0] = MakeKeys("docno","ドキュメントＮｏ",true,false,"Single");
					keys[1] = MakeKeys("uid","ユーザID",true,false,"Single");
					keys[2] = MakeKeys("gid","グループID",true,false,"Single");
					keys[3] = MakeKeys("date","日付",true,false,"Single");
					keys[4] = MakeKeys("msg","コメント",true,false,"Single");
				}
				else if ( table == "siori" ) {
					keys = new string[5][];
					keys[0] = MakeKeys("docno","ドキュメントＮｏ",true,false,"Single");
					keys[1] = MakeKeys("uid","ユーザID",true,false,"Single");
					keys[2] = MakeKeys("gid","グループID",true,false,"Single");
					keys[3] = MakeKeys("date","日付",true,false,"Single");
					keys[4] = MakeKeys("dat","しおり",true,false,"Siori");
				}
			}
			return keys;

		}

		public void AddCoTable(string dn,string co,string table,string name)
		{
			// ディレクトリ作成

			string dir = dn + "\\" + co;
			// Builds dn\co, then dn\co\Tables.xml, then the dn\co\table folder. Existing folders
			// and nodes are reused, so repeat calls are harmless.
			if ( !Directory.Exists(dir) ) {
				Directory.CreateDirectory(dir);
			}

			// テーブルの定義を取り出しておく
			string[][] keys = GetCoTableKeys(co,table);
			
			// テーブル定義ファイル・オブジェクトの作成
			string fname = dir + "\\Tables.xml";
			XmlDocument doc = new XmlDocument();
			if ( File.Exists(fname) ) {
				doc.Load(fname);
			}
			else {
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Tables/></top>");
			}

			// テーブル定義のノードの作成
			XmlNode ndTables = doc.SelectSingleNode("/top/Tables");
			XmlNode ndTable = ndTables.SelectSingleNode("Table[Key='" + table + "']");
			// The Table node is matched by its Key child and is created only once, but its Title
			// is rewritten on every call.
			if ( ndTable == null ) {
				ndTable = doc.CreateNode(XmlNodeType.Element,"Table","");
				XmlUtil.SetInnerText(ndTable,"Key",table);
				ndTables.AppendChild(ndTable);
			}
			XmlUtil.SetInnerText(ndTable,"Title",name);
			XmlNode ndTags = ndTable.SelectSingleNode("Tags");
			if ( ndTags == null ) {
				ndTags = doc.CreateNode(XmlNodeType.Element,"Tags","");
				ndTable.AppendChild(ndTags);
			}

			// キーの定義を作成
			for ( int k = 0; k < keys.Length; k++) {
				XmlNode ndKey = ndTags.SelectSingleNode("Tag[Code='" + keys[k][0] + "']");
				// Tag Title and Type are set only when the Tag is created, while HT and KZen are
				// refreshed on every call.
				if ( ndKey == null ) {
					ndKey = doc.CreateNode(XmlNodeType.Element,"Tag","");
					XmlUtil.SetInnerText(ndKey,"Code",keys[k][0]);
					XmlUtil.SetInnerText(ndKey,"Title",keys[k][1]);
					XmlUtil.SetInnerText(ndKey,"Type",keys[k][4]);
					ndTags.AppendChild(ndKey);
				}
				XmlUtil.SetInnerText(ndKey,"HT",keys[k][2]);
				XmlUtil.SetInnerText(ndKey,"KZen",keys[k][3]);
			}
			doc.Save(fname);			

			// 実体テーブルの作成
			fname = dir + "\\" + table;
			if ( !Directory.Exists(fname) ) {
				Directory.CreateDirectory(fname);
			}
		}

		public bool InitJCodeDB(string dn,string port,string title)
		{
			bool rc = false;
			try {
				// サーバー環境設定ファイルにデータベースを書く
				string fnm = Program.m_form.m_cdn + "\\serviceenv.xml";
				XmlDocument doc = new XmlDocument();
				if ( File.Exists(fnm) ) {
					doc.Load(fnm);
				}
				else {
					// A new settings file takes the given port and name. An existing file keeps
					// its own values and only its db node is overwritten.
					doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><serviceenv><channels>"
					+ "<channel><port>" + port
					+ "</port><db></db><name>" + title
					+ "</name></channel></channels></serviceenv>");
				}
				XmlNode nd = doc.SelectSingleNode("/serviceenv/channels/channel/db");
				if ( nd != null ) {
					nd.InnerText = dn;
				}
				doc.Save(fnm);

				// データベースの設定
				fnm = dn + "\\Cos.xml";
				doc = new XmlDocument();
				if ( File.Exists(fnm) ) {
					doc.Load(fnm);
				}
				else {
					doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Cos/></top>");
				}

				XmlNode ndCos = doc.SelectSingleNode("/top/Cos");

				nd = ndCos.SelectSingleNode("Co[Code='Contract']");
				if ( nd == null ) {
					nd = doc.CreateNode(XmlNodeType.Element,"Co","");
					XmlUtil.SetInnerText(nd,"Code","Contract");
					XmlUtil.SetInnerText(nd,"Title","契約");
					ndCos.AppendChild(nd);
				}
				// Contract and Organize tables are written before Cos.xml is saved, so a failure
				// in between leaves table folders without their co entries.
				AddCoTable(dn,"Contract","main","契約");

				nd = ndCos.SelectSingleNode("Co[Code='Organize']");
				if ( nd == null ) {
					nd = doc.CreateNode(XmlNodeType.Element,"Co","");
					XmlUtil.SetInnerText(nd,"Code","Organize");
					XmlUtil.SetInnerText(nd,"Title","組織");
					ndCos.AppendChild(nd);
				}
				AddCoTable(dn,"Organize","user","ユーザ");
				AddCoTable(dn,"Organize","group","グループ");

				nd = ndCos.SelectSingleNode("Co[Code='JCode']");
				if ( nd == null ) {
					nd = doc.CreateNode(XmlNodeType.Element,"Co","");
					XmlUtil.SetInnerText(nd,"Code","JCode");
					XmlUtil.SetInnerText(nd,"Title","独自コード");
					ndCos.AppendChild(nd);
				}
				doc.Save(fnm);

				//	管理テーブル
				AddCoTable(dn,"JCode","keys","独自コード");
				AddCoTable(dn,"JCode","comment","コメント");
				AddCoTable(dn,"JCode","siori","しおり");
				
				rc = true;
			}
			catch {
			}
			return rc;
		}
		public bool SetInstDb(string db,string port,string title)
		{

			try {
				// サーバー環境設定ファイルにデータベースを書く
				string fnm = Program.m_form.m_cdn + "\\serviceenv.xml";
				XmlDocument doc = new XmlDocument();
				if ( File.Exists(fnm) ) {
					doc.Load(fnm);
				}
				else {
					doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?>"
					+ "<serviceenv><channels>"
					+ "<channel><port>" + port
					+ "</port><db></db><name>"+ title
					+"</name></channel></channels></serviceenv>");
				}
				XmlNode nd = doc.SelectSingleNode("/serviceenv/channels/channel/db");
				if ( nd != null ) {
					nd.InnerText = db;
				}
				doc.Save(fnm);
			}
			catch {
				return false;
			}
			return true;
		}

		public bool TohIpdlData(string docnumber,string name,byte[] rb)
		{
			bool rc = false;
			JCodeRtObject
				jro = m_xserver.GetMyObject(0);
			// Passes the document number, name and bytes straight to the runtime object, with no
			// null check on it.
			rc = jro.TohIpdlData(docnumber,name,rb);
			return rc;
		}
	}
}
