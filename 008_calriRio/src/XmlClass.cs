/*
 * Wraps a database server object and the remote object it hands out through GetMyObject(0), so the
 * UI can open or create the server, log a user in, read and save table rows, and manage profiles
 * and mail logs. It also reads and writes local XML files. serviceenv.xml names the database
 * directory, JCodeDb.xml lists the co/table pairs loaded into m_cotables, and InitJCodeDB and
 * AddCoTable build the Cos.xml and per-co Tables.xml schema files. Many remote calls pass
 * m_conmsg, which SetContactInfo fills, so calls made before it is set send an empty string. A
 * remote call that throws raises the NetError event, and the wrapper returns its default value.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using valroVex;
using quaneTro;
using SyriRel;
using System.IO;


namespace calriRio
{
	public class XmlClass
	{
		/// <summary>
		/// One table of a co. In OpenXmlDb, Name comes from a KeyInfos Key element, and m_doc is
		/// loaded from the file "&lt;co&gt;-&lt;Name&gt;.xml" in the database directory.
		/// </summary>
		public class TableInfo
		{
			public string Name = "";
			public HTable m_ht = new HTable();
			public XmlDocument m_doc= new XmlDocument();
			public TableInfo()
			{
			}
		};
		/// <summary>
		/// Groups the TableInfo entries of one co code; OpenXmlDb appends one CoInfo per child of
		/// /top/Tables to m_cotables.
		/// </summary>
		public class CoInfo
		{
			public string Name="";
			public ArrayList m_tables = new ArrayList();
			public CoInfo()
			{
			}
		};

		/// <summary>
		/// Message returned by SetContactInfo and passed along to most remote data calls; it stays
		/// empty until SetContactInfo gets a non-empty reply.
		/// </summary>
		public string m_conmsg = "";

		/// <summary>
		/// Null until OpenXmlServer, CreateXmlServer or InitDb assigns it; a failed OpenXmlServer
		/// and CloseXmlServer set it back to null, which is what IsOpenXmlServer tests.
		/// </summary>
		public XdbServer m_xserver= null;
		public bool m_localmode=false;

		/// <summary>
		/// Database directory read from serviceenv.xml by GetDbPath; empty when that file or its db
		/// node is missing.
		/// </summary>
		public string m_dn="";

		public XmlDocument m_doc = new XmlDocument();

		/// <summary>
		/// Set by LoginXmlDb from field 5 of the user row; it stays 0 when that field does not
		/// parse as an integer.
		/// </summary>
		public int UserLevel=0;

		/// <summary>
		/// Path arrays cached by UpdateTable: this one for JCode/keys, the next for Organize/user;
		/// each stays null until UpdateTable gets non-null paths for that pair.
		/// </summary>
		public string[][] m_jcodepaths=null;
		public string[][] m_userspaths=null;
		public delegate void xmlClassNetError(object sender, EventArgs e);

		public event xmlClassNetError NetError;
		/// <summary>
		/// Every remote wrapper's catch block calls this with null sender and args; the null check
		/// skips raising when nothing is subscribed.
		/// </summary>
		private void xmlClass_NetError(object sender, EventArgs e)
		{
			if(NetError != null)
				NetError(sender,e);

		}

		/// <summary>
		/// Set to 0 when OpenXmlServer starts and back to -1 if the open fails, so after a call 0
		/// means success.
		/// </summary>
		public int ErrorNo=-1;

		public XmlClass()
		{

		}
		/// <summary>
		/// Remote mode connects by host and port with SOpen; local mode opens the directory in
		/// Program.m_form.m_cdn with LocalOpen. On failure m_xserver is cleared, so IsOpenXmlServer
		/// then reports false.
		/// </summary>
		public bool OpenXmlServer(string host, string port, bool localmode, string appcode)
		{

			ErrorNo=0;

			m_localmode=localmode;

			m_xserver = new XdbServer();

			if(!localmode)
			{
				if(!m_xserver.SOpen(host,port,"JCode","自社コード","MPS01"))
				{
					m_xserver = null;

					ErrorNo=-1;

					return false;
				}

			}
			else
			{
				if(!m_xserver.LocalOpen(Program.m_form.m_cdn,"JCode","自社コード","MPT01"))
				{
					m_xserver = null;

					ErrorNo=-1;

					return false;
				}

			}


			return true;
		}
		public bool CreateXmlServer(string appcode)
		{
			// Always local: the database directory comes from serviceenv.xml under m_cdn, and the
			// server is created on localhost with a fixed port. Unlike OpenXmlServer, m_xserver
			// stays assigned even when Create fails.
			m_localmode=true;

			m_dn = GetDbPath(Program.m_form.m_cdn);
		
			m_xserver = new XdbServer();

			if(!m_xserver.Create(Program.m_form.m_cdn,m_dn,29345,"localhost","JCode","独自コード", appcode))
			{
				return false;
			}

			return true;
		}
		public bool SetContactInfo(string number, string passwd)
		{

			bool rc=true;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			try
			{

				// An empty reply counts as rejection and makes the method return false; the reply
				// is kept in m_conmsg either way.
				m_conmsg = jobject.SetContactInfo(number,passwd);
				if(m_conmsg=="")
				{
					rc=false;

				}

			}
			catch
			{
				xmlClass_NetError(null,null);
			}

			return rc;
		}

		//xmlサーバーを閉じる
		public void CloseXmlServer()
		{
			// Clearing the reference after Close is what makes IsOpenXmlServer return false
			// afterwards.
			m_xserver.Close();
			m_xserver=null;
		}
		//xmlサーバーを開けたかどうか
		public bool IsOpenXmlServer()
		{
			//サーバー接続ができてるかどうか。
			if(m_xserver != null)
				return true;

			return false;
		}


		//1テーブルのコードと登録されたタイトルの情報（データベースのファイルパスと登録されたタイトルのHTABLEドキュメントをセットにしたコードのリスト）のリストを作る
		public ArrayList m_cotables = new ArrayList();
	

		//共通テーブルのタイトルと契約者コードのHTableをゲットする
		public HTable GetCoTableHTable(string co, string table)
		{

			// Linear scan over every co and table; the first pair matching both names wins, and
			// null means no match. Duplicate pairs left by repeated OpenXmlDb calls therefore
			// resolve to the earliest one.
			for(int i=0;i<m_cotables.Count;i++)
			{
				CoInfo coinfo = (CoInfo) m_cotables[i];

				for(int j=0;j<coinfo.m_tables.Count;j++)
				{
					TableInfo ti = (TableInfo) coinfo.m_tables[j];

					if(coinfo.Name == co && ti.Name == table)
						return ti.m_ht;

				}

			}

			return null;
		}
		public int IsInitDb()
		{
		    int i = m_xserver.IsInitDb();
		    return i;
		}
		//データベースを初期化する
		public bool InitDb(string dn)
		{
			// Creating the server on demand lets InitDb run before any open call.
			if(m_xserver == null)
			{
				m_xserver = new XdbServer();

			}

			bool rc = m_xserver.InitDb(dn);

			return rc;
		}
		public string GetDbPath(string dn)
		{
			string dbp="";

			// For example, dn "C:\app" reads "C:\app\serviceenv.xml"; only the first channel's db
			// node is used, and "" is returned when the file or node is missing.
			string servicepath = dn + @"\serviceenv.xml";

			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

			if(System.IO.File.Exists(servicepath))
			{
				doc.Load(servicepath);

				XmlNode dbnode = doc.SelectSingleNode("/serviceenv/channels/channel/db");
				if(dbnode != null)
				{
					dbp = dbnode.InnerText;
				}

			}


			return dbp;
		}

		public bool OpenXmlDb(string dn)
		{
			try
			{

				// m_cotables is not cleared here, so a second successful call appends a second
				// copy of every co.
				m_dn = GetDbPath(dn);

				if(File.Exists(m_dn + @"\JCodeDb.xml"))
				{
					m_doc.Load(m_dn + @"\JCodeDb.xml");
				}
				else
				{
					// An empty Tables element makes the loop below run zero times, leaving
					// m_cotables unchanged.
					m_doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Tables/></top>");
				}


				XmlNode nodes = m_doc.SelectSingleNode("/top/Tables");

				for(int i=0; i<nodes.ChildNodes.Count;i++)
				{
					CoInfo coinfo = new CoInfo();

					coinfo.Name = XmlUtil.GetInnerText(nodes.ChildNodes[i],"Code","");

					// Every Tables child must have a KeyInfos node and every table file must
					// exist; otherwise the exception falls to the catch and the method returns
					// false. Cos completed before the failure stay in m_cotables.
					XmlNode nkeys = nodes.ChildNodes[i].SelectSingleNode("KeyInfos");

					for(int j=0; j<nkeys.ChildNodes.Count;j++)
					{
						TableInfo t = new TableInfo();

						t.Name = XmlUtil.GetInnerText(nkeys.ChildNodes[j],"Key","");

						// For co "JCode" and key "keys" this loads "<m_dn>\JCode-keys.xml".
						t.m_doc.Load(m_dn + @"\" + coinfo.Name + "-" + t.Name + ".xml");

						coinfo.m_tables.Add(t);
					}
					

					// The co is added only after all of its tables have loaded, so a co that fails
					// partway is never listed.
					m_cotables.Add(coinfo);
				}


			}
			catch
			{
				return false;
			}


			return true;
		}

		public string[] CreateTable(string co,string table)
		{
			// Returns tab-separated "field\ttitle\tflag" strings for the known co/table pairs, for
			// example "docno\t<title>\ttrue" for JCode/keys; any other pair returns null.
			string[] keys = null;

			if(co=="Organize")
			{
				if (table=="user")
				{
					keys = new string[8];
							
					keys[0]="login" + "\tログイン\t" + "true";
					keys[1]="name" + "\t氏名\t" + "true";
					keys[2]="passwd" + "\tパスワード\t" + "false";
					keys[3]="level" + "\tレベル\t" + "false";
					keys[4]="SN" + "\tシリアル番号\t" + "true";
					keys[5]="HkCode" + "\t発行コード\t" + "false";
					keys[6]="mail" + "\tメール\t" + "false";
					keys[7]="gid" + "\tグループ\t" + "true";
	
				}
				else if (table=="group")
				{
					keys = new string[3];

					keys[0]="name" + "\tグループ名\t" + "true";
					keys[1]="gid" + "\t上位グループＩＤ\t" + "true";
					keys[2]="lvl" + "\tレベル\t" + "false";

				}
			}
			else if(co=="JCode")
			{
				if(table=="keys")
				{
					keys = new string[1];

					keys[0]="docno" + "\tドキュメントＮｏ\t" + "true" ;
				}
				if(table=="comment")
				{
					keys = new string[5];

					keys[0]="docno" + "\tドキュメントＮｏ\t" + "true" ;
					keys[1]="login" + "\tログイン\t" + "true" ;
					keys[2]="date" + "\t日付\t" + "true" ;
					keys[3]="msg" + "\tコメント\t" + "true" ;
					keys[4]="gid" + "\tグループＩＤ\t" + "true" ;
				}
			}

			return keys;
		}
		public void CreateTable(string co, string table, string title)
		{
			StringUtil su = new StringUtil();

			string[] keys = CreateTable(co,table );

			// Unknown co/table pairs produce null keys, and then no table is added on the server.
			if(keys != null)
				m_xserver.AddTable(co,table,title,keys);

		}

		public bool InitTable(string co, string cotitle, string table, string tabletitle)
		{

			// The table is created only when AddCo succeeds, and the AddCo result is what gets
			// returned.
			bool rc = m_xserver.AddCo(co,cotitle);

			if(rc)
			{
				CreateTable(co,table, tabletitle);
			}

			return rc;
		}

		
		public string[] MakeGroup(string gname)
		{
			// Rows hold two leading slots before the fields in key order. Slot 1 receives the
			// record ID, from SaveDatas and SetIdsByDatas, so here slot 2 is the group name, 3 the
			// parent gid "-1" and 4 the level "10".
			string[] data = new string[5];

			data[0] = "";
			data[1] = "";
			data[2] = gname;
			data[3] = "-1";
			data[4] = "10";

			return data;

		}


		public string[] MakePMain(string login, string passwd, string sn, string hkcode, string mail, int gid)
		{
			// Same layout as a user row: slot 2 is the login, 3 a fixed name title, 4 the
			// password, 5 level "10", 6 to 8 SN, code and mail, and 9 the gid. LoginXmlDb reads
			// back slots 2, 4, 5 and 9 by these positions.
			string[] data = new string[10];

			data[0] = "";
			data[1] = "";
			data[2] = login;
			data[3] = "管理者";
			data[4] = passwd;
			data[5] = "10";
			data[6] = sn;
			data[7] = hkcode;
			data[8] = mail;
			data[9] = gid.ToString();

			return data;
		}
		//共通テーブルのドキュメントをゲットする
		public XmlDocument GetCoTableDocument(string co, string table)
		{
			// Same lookup as GetCoTableHTable, but it returns the table's loaded XML document, or
			// null when the pair is unknown.
			int i,j;

			for(i=0;i<m_cotables.Count;i++)
			{
				//テーブル一覧コード
				CoInfo co1 = (CoInfo) m_cotables[i];

				//一致したら
				if(co1.Name == co)
				{
					//テーブル情報のリスト
					for(j=0;j<co1.m_tables.Count;j++)
					{
						//ローカルのテーブル情報
						TableInfo t1 = (TableInfo) co1.m_tables[j];

						//一致したら
						if(t1.Name == table)
							return t1.m_doc;


					}

				}

			}

			return null;
		}

		public XmlNode GetRootPath(XmlDocument doc)
		{

			XmlNode node=null;
			// Returns null both for a null document and for one with no /top/Docs node.
			if(doc != null)
				node = doc.SelectSingleNode("/top/Docs");

			return node;
		}

		public int SaveData(string co, string table, string[] dat)
		{

			int ret=-1;

			// Saving commits the same co/table right away; -1 is returned when there is no remote
			// object or the call throws.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try{

					ret = jobject.SaveData(co,table,dat,m_conmsg);
					jobject.Commit(co,table,m_conmsg);

				}
				catch
				{
					xmlClass_NetError(null,null);
				}
			}
	
			return ret;
		}
		public void Commit(string co, string table)
		{
			// Unlike the other wrappers, Commit and CancelCommit do not catch here, so a remote
			// exception reaches the caller instead of NetError.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				jobject.Commit(co,table,m_conmsg);
			}

		}

		public void CancelCommit(string co, string table)
		{
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				jobject.CancelCommit(co,table,m_conmsg);
			}

		}
	
		public bool LoginXmlDb(string login, string passwd, ref string[] dat)
		{

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);
			// Cleared first so the caller gets null when the lookup throws.
			dat = null;

			try
			{
				dat = jobject.GetData("Organize","user","login",login,m_conmsg);

			}
			catch
			{
				xmlClass_NetError(null,null);
			}

			if(dat != null)
			{
				JcPasswd pwc = new JcPasswd();

				// Decrypts the stored password in field 4, using the login in field 2 and a
				// constant as inputs, and compares the result with the plain password entered.
				string passw = pwc.DecryptPasswd(dat[4],dat[2],"LOCAL_PASSWORD_KEY_PLACEHOLDER");

				if(passw == passwd)
				{
					UserLevel = 0;

					try
					{
						// If the level does not parse, UserLevel stays 0 and the form's uid and
						// gid are left unchanged; the login still succeeds.
						UserLevel = Convert.ToInt32(dat[5]);

						Program.m_form.m_uid = dat[1];
						Program.m_form.m_gid = dat[9];
					}
					catch
					{
					}

					return true;
				}
			}

			return false;
		}

		public string[][] GetPathInfo(string co, string table, string outkeys)
		{

			string[][] paths = null;

			// A negative remote number means the co has no remote, and null is returned. This path
			// and the next two methods do not catch exceptions.
			int n = m_xserver.GetRemoteNoByCo(co);

			if(n > -1)
			{


				valroVex.XdbServer.RemoteInfo remote= m_xserver.GetRemoteInfo(n);

				if(remote != null)
					paths = remote.remote.GetPathInfo(co,table,outkeys);
			}

			return paths;


		}

		public int GetDbCount(string co, string table)
		{
			int ret=-1;

			int n = m_xserver.GetRemoteNoByCo(co);

			if(n > -1)
			{
				valroVex.XdbServer.RemoteInfo remote= m_xserver.GetRemoteInfo(n);

				if(remote != null)
					ret = remote.remote.GetDbCount(co,table,this.m_conmsg);

			}

			return ret;

		}


		public string[][] GetAllDatas(string co, string table, string[][] paths)
		{

			string[][] dats = null;

			int n = m_xserver.GetRemoteNoByCo(co);

			if(n > -1)
			{
				valroVex.XdbServer.RemoteInfo remote= m_xserver.GetRemoteInfo(n);

				if(remote != null)
					dats = remote.remote.GetAllDatas(co,table,paths,30000,this.m_conmsg);
			}

			return dats;

		}

		public bool UpdateTable(string co, string table, string[] dbdat)
		{

			// Only the path arrays of Organize/user and JCode/keys are cached; the method returns
			// true whatever the server does.
			string[][] paths = m_xserver.UpdateTable(co,table,dbdat,m_conmsg);
			if(paths !=null)
			{
				if(co=="Organize" && table=="user")
				{
					m_userspaths=paths;
				}
				else if(co=="JCode" && table=="keys")
				{
					m_jcodepaths=paths;
				}
			}
	
			return true;
		}

		//複数のユーザを一括保存
		public void SaveDatas(string co, string table, string[][] paths, string[][] dats)
		{

			// Saves all rows and commits in one call; exceptions raise NetError and leave rc null.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				int[] rc = null;

				try{

					rc= jobject.SaveDatas(co,table,paths,dats,m_conmsg);
					jobject.Commit(co,table,m_conmsg);
				}
				catch
				{
					xmlClass_NetError(null,null);
				}
				if(rc != null)
				{
					// Results are written back only when there is one per row. For example, 3 rows
					// with rc {12,13,14} give dats[0][1]="12", and so on; on a length mismatch the
					// rows are left unchanged.
					if(rc.Length == dats.Length)
					{
						for(int i=0;i<rc.Length;i++)
						{
							dats[i][1] = rc[i].ToString();
						}
					}
				}
			}

		}
		//排他モードでデータを保存
		public void SaveDatasEx(string co, string table, string[][] paths, string[][] dats, string eco, string etable, string key, string ekey)
		{
			// Same flow as SaveDatas with the extra co, table and key arguments passed through;
			// only the target co/table is committed.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				int[] rc = null;

				try
				{

					rc= jobject.SaveDatasEx(co,table,paths,dats,eco,etable,key,ekey,m_conmsg);
					jobject.Commit(co,table,m_conmsg);
				}
				catch
				{
					xmlClass_NetError( null, null );
				}
				if(rc != null)
				{
					if(rc.Length == dats.Length)
					{
						for(int i=0;i<rc.Length;i++)
						{
							dats[i][1] = rc[i].ToString();
						}
					}
				}
			}

			return ;

		}
		//データの配列が与えられて、そのＩＤの配列を返す
		public string[][] GetDatasByDatas(string co, string table, string[][] paths, string[][] gdat, int sid)
		{

			 // Returns the server's replacement array; with no remote object or on an exception
			 // the caller's gdat is returned as given.
			 valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					gdat = jobject.GetDatasByDatas(	co,table,paths,gdat,sid,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


			
			return gdat;

		}

		public string[] GetData(string co, string table,string[][] paths,  string key, string dat)
		{
			string[] data = null;
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					// The lookup matches field key against the value dat.
					data = jobject.GetData(co,table,key,dat,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}

			return data;
		}


		public string[][] GetDatas(string co, string table,string[][] paths,  string key, string dat, int type)
		{
			string[][] data = null;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					// GetDatas and Kensaku make the same remote call; they differ only in the row
					// cap, 10000 here and 30000 in Kensaku.
					data = jobject.GetDatas(co,table,paths,key,dat,type,10000,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}



			return data;
		}

		public string[] MakeJCodeData(string docno)
		{
			// Fetches the path info from the server on every call; use the other overload when
			// paths are already at hand.
			return MakeJCodeData(docno, GetPathInfo("JCode","keys",null));
		}

		//パス情報を読んだ後ならそれを渡す
		public string[] MakeJCodeData(string docno, string[][] paths)
		{

			// The row has one slot per path entry, all empty, with docno in slot 2, so paths needs
			// at least three entries.
			string[] data = new string[paths.Length];

			for(int i=0; i<data.Length; i++)
			{
				data[i] = "";
			}

			data[2] = docno;

			return data;

		}


		public string[] GetKeyDatas(string co, string table, string key, string moji)
		{

			// Defaults: len -1 and a cap of 10000 results; the next overload keeps that cap.
			string[] dats = GetKeyDatas(co,table,key,moji,-1,10000);

			return dats;
		}
		public string[] GetKeyDatas(string co, string table, string key, string moji, int len )
		{
			string[] dats = GetKeyDatas(co,table,key,moji,len,10000);

			return dats;
		}
		public string[] GetKeyDatas(string co, string table, string key, string moji, int len, int max)
		{
			string[] dats = null;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					dats = jobject.GetKeyDatas(co,table,key,moji,len,max,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


			return dats;
		}


		public string[][] Kensaku(string co, string table,string[][] paths, string key, string value, int type)
		{
			string[][] data=null;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);


			if(jobject != null)
			{

				try
				{

					data = jobject.GetDatas(co,table,paths,key,value,type,30000,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}

			return data;
		}

		//セットユーザID
		public bool SetIdsByDatas(string co, string table, string[][] dats, int sid)
		{

			// Returns true only when the server returns exactly one ID per row; each ID goes into
			// slot 1 of its row.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				string[] ids = null;

				try
				{

					ids = jobject.GetIdsByDatas(co,table,dats,sid,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}

				if(ids != null)
				{

					if(ids.Length == dats.Length)
					{
						for(int i=0;i<ids.Length;i++)
						{
							dats[i][1] = ids[i];
						}

						return true;
					}
				}
			}

			return false;

		}
		//指定されたＤＢにＩＤが作成されたか、そうでないかのマップをゲットする
		public Byte[] GetMap(string co, string table, string key, string dat, int flg)
		{

			// The returned byte map can be given to GetDatesByMap to fetch rows, or to GetMapByMap
			// to translate it to another table.
			Byte[] map=null;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					map = jobject.GetMap(co,table,key,dat,flg,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}

			return map;
		}
		//ＩＤのマップからデータをゲットする
		public string[][] GetDatesByMap(string co, string table, Byte[] map, int max)
		{
			// Fetches the rows named by the map, up to max rows; null on failure.
			string[][] data = null;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					data = jobject.GetDatasByMap(co,table,map,max,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


			return data;
		}
		public Byte[] GetMapByMap(string oco, string otable, string sco, string stable, byte[] map, string okey, string skey)
		{
			Byte[] nmap=null;
			// Translates a map over oco/otable into one over sco/stable by relating okey to skey
			// on the server.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					nmap = jobject.GetMapByMap(oco,otable,sco,stable,map,okey,skey,m_conmsg);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


			return nmap;
		}

		

		public class TohInfo
		{
			/// <summary>
			/// Filled by GetTohInfo from the server's string array and written back by SaveTohInfo.
			/// </summary>
			public string code="";
			public string hk="";
			public string sn="";
			public string limit="";
			public ArrayList versions = new ArrayList();
			public string op1_key="";
			public string op1_hk="";

			public TohInfo()
			{
			}
		}
		public TohInfo GetTohInfo()
		{
			TohInfo ti=null;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);


			string[] dats = null;

			try
			{
				dats = jobject.GetTohInfo("");

			}
			catch
			{
				xmlClass_NetError( null, null );
			}


			if(dats != null)
			{
				ti = new TohInfo();

				// Entry layout: 0 is "code\tsn\thk" and 1 the limit. Entry 2 is "op1_key\top1_hk".
				// Entry 3 is a tab-separated version list, for example "a\tb", which gives
				// versions {a, b}.
				string[] ss = dats[0].Split('\t');
				ti.code = ss[0];
				ti.sn = ss[1];
				ti.hk = ss[2];

				ti.limit = dats[1];

				ss = dats[2].Split('\t');
				ti.op1_key = ss[0];
				ti.op1_hk = ss[1];

				ss = dats[3].Split('\t');
				for(int i=0;i<ss.Length;i++)
				{
					ti.versions.Add(ss[i]);
				}
			}
		
			return ti;
		}


		public bool SaveTohInfo(TohInfo ti)
		{

			bool ret=false;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if (jobject != null)
			{
				// Rebuilds entries 0 to 2 in the same tab-separated layout that GetTohInfo parses.
				string[] dats = new string[3];

				dats[0] = ti.code + "\t" + ti.sn + "\t" + ti.hk;
				dats[1] = ti.limit;
				dats[2] = ti.op1_key + "\t" + ti.op1_hk;


				try
				{

					ret = jobject.SaveTohInfo(dats,"");

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


			return ret;
		}

		//インスト情報（serviceenv.xml）を読み込む。なければnull
		public XmlDocument GetInstEnv()
		{
			// Returns null when m_cdn has no serviceenv.xml.
			string servicepath = Program.m_form.m_cdn + @"\serviceenv.xml";
			if(!File.Exists(servicepath))
			{
				return null;
			}
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.Load(servicepath);
			return xmldoc;
		}

		//インスト情報からＤＢのアドレスをゲットする
		public string GetInstDb()
		{

			// Stricter than GetDbPath: the db text must be non-empty and name an existing
			// directory, otherwise "" is returned.
			string db="";
			string servicepath = Program.m_form.m_cdn + @"\serviceenv.xml";

			System.Xml.XmlDocument xmldoc;

			if(File.Exists(servicepath))
			{
				xmldoc = new XmlDocument();

				xmldoc.Load(servicepath);

				XmlNode dbnode = xmldoc.SelectSingleNode("/serviceenv/channels/channel/db");
				if(dbnode != null)
				{
					if(dbnode.InnerText != "")
					{
						if(Directory.Exists(dbnode.InnerText))
						{
							db = dbnode.InnerText;
						}
					}
				}

			}

			return db;

		}
		//データのフィールド名、フィールドタイトル、登録かどうかの情報のパラメータから
		public string[] MakeKeys(string p1, string p2, bool p3, bool p4, string type)
		{
			// The flags are stored as bool.ToString(), so they read "True"/"False", while
			// CreateTable writes lowercase "true"/"false". AddCoTable stores slot 2 as HT and slot
			// 3 as KZen.
			string[] dat = new string[5];

			dat[0] = p1;
			dat[1] = p2;
			dat[2] = p3.ToString();
			dat[3] = p4.ToString();
			dat[4] = type;

			return dat;
		}
		//テーブルのタイトル情報を用意する
		//return		dat[x][0]フィールド名	dat[x][1]フィールドタイトル	dat[x][2]登録できないかどうか	dat[x][3]フィールドの大小を判定するかどうか
		public string[][] GetCoTableKeys(string co, string table)
		{
			// Unknown co/table pairs return null, and AddCoTable cannot handle that. Only siori's
			// bookmark field uses the "Siori" type; every other field is "Single".
			string[][] dat=null;

			if(co=="Contract")
			{
				if(table=="main")
				{
					dat = new string[5][];

					dat[0] = MakeKeys("number","契約Ｎｏ",true,false,"Single");
					dat[1] = MakeKeys("passwd","パスワード",false,false,"Single");
					dat[2] = MakeKeys("name","契約者",false,false,"Single");
					dat[3] = MakeKeys("co","契約者コード",false,false,"Single");
					dat[4] = MakeKeys("limit","契約期限",false,false,"Single");

				}
			}
			else if(co=="Organize")
			{
				if(table=="user")
				{

					dat = new string[8][];

					dat[0] = MakeKeys("login","ログイン",true,false,"Single");
					dat[1] = MakeKeys("name","氏名",false,false,"Single");
					dat[2] = MakeKeys("passwd","パスワード",false,false,"Single");
					dat[3] = MakeKeys("lvl","レベル",false,false,"Single");
					dat[4] = MakeKeys("SN","シリアル番号",true,false,"Single");
					dat[5] = MakeKeys("HkCode","発行コード",false,false,"Single");
					dat[6] = MakeKeys("mail","メール",false,false,"Single");
					dat[7] = MakeKeys("gid","グループ",true,false,"Single");
				}
				else if(table=="group")
				{
					dat = new string[3][];

					dat[0] = MakeKeys("name","グループ名",true,false,"Single");
					dat[1] = MakeKeys("gid","グループ",true,false,"Single");
					dat[2] = MakeKeys("lvl","レベル",false,false,"Single");


				}
			}
			else if(co=="JCode")
			{
				if(table=="keys")
				{
					dat = new string[1][];

					dat[0] = MakeKeys("docno","ドキュメントＮｏ",true,false,"Single");

				}
				else if(table=="comment")
				{
					dat = new string[5][];

					dat[0] = MakeKeys("docno","ドキュメントＮｏ",true,false,"Single");
					dat[1] = MakeKeys("login","ログイン",true,false,"Single");
					dat[2] = MakeKeys("date","日付",true,false,"Single");
					dat[3] = MakeKeys("msg","コメント",false,false,"Single");
					dat[4] = MakeKeys("gid","グループID",true,false,"Single");
				}
				else if(table=="siori")
				{
					dat = new string[5][];

					dat[0] = MakeKeys("docno","ドキュメントＮｏ",true,false,"Single");
					dat[1] = MakeKeys("login","ログイン",true,false,"Single");
					dat[2] = MakeKeys("date","日付",true,false,"Single");
					dat[3] = MakeKeys("dat","しおり",true,false,"Siori");
					dat[4] = MakeKeys("gid","グループID",true,false,"Single");
				}
			}


			return dat;
		}


		//ローカルにテーブルを作成する
		public void AddCoTable(string dn, string co, string table, string name)
		{


			// Idempotent: rerunning updates the table Title and every tag's HT and KZen flags
			// without duplicating Table or Tag nodes. A tag's Code, Title and Type are written
			// only when the tag is first created.
			string codir = dn + @"\" + co;

			if(!Directory.Exists(codir))
				Directory.CreateDirectory(codir);


			// The co/table pair must be one GetCoTableKeys knows, because the loop below reads
			// keys.Length.
			string[][] keys = GetCoTableKeys(co,table);

			//テーブルコード
			string sftableeach = codir + @"\Tables.xml";

			//テーブル情報
			XmlDocument docftableeach = new XmlDocument();

			if(File.Exists(sftableeach))
				docftableeach.Load(sftableeach);
			else
				docftableeach.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Tables/></top>");


			int i;


			XmlNode ntableeach = docftableeach.SelectSingleNode("/top/Tables");

			XmlNode ntable =  ntableeach.SelectSingleNode("Table[Key='" + table + "']");
			if(ntable==null)
			{
				ntable = docftableeach.CreateNode(XmlNodeType.Element,"Table","");
				XmlUtil.SetInnerText(ntable,"Key",table);
				ntableeach.AppendChild(ntable);
			
			}
			XmlUtil.SetInnerText(ntable,"Title",name);

			XmlNode ntags = ntable.SelectSingleNode("Tags");

			if(ntags == null)
			{
				ntags = docftableeach.CreateNode(XmlNodeType.Element,"Tags","");
				ntable.AppendChild(ntags);
			}

			for (i=0;i<keys.Length;i++)
			{

				XmlNode ntag = ntags.SelectSingleNode("Tag[Code='"+ keys[i][0] + "']");

				if(ntag ==null)
				{
					ntag = docftableeach.CreateNode(XmlNodeType.Element,"Tag","");

					XmlUtil.SetInnerText(ntag,"Code",keys[i][0]);
					XmlUtil.SetInnerText(ntag,"Title",keys[i][1]);
					XmlUtil.SetInnerText(ntag,"Type",keys[i][4]);
					ntags.AppendChild(ntag);
				}

				XmlUtil.SetInnerText(ntag,"HT",keys[i][2]);
				XmlUtil.SetInnerText(ntag,"KZen",keys[i][3]);

			}

			// Tables.xml is saved before the table's data directory is created under the co
			// directory.
			docftableeach.Save(sftableeach);

			//テーブルのディレクトリ
			sftableeach = codir + @"\" + table;

			if(!Directory.Exists(sftableeach))
				Directory.CreateDirectory(sftableeach);


		}

		//ローカルでデータベースを初期化する
		public bool InitJCodeDB(string dn, string port, string title)
		{

			// Any exception returns false, but files already saved stay written. Cos.xml is saved
			// after the JCode co entry is added and before the JCode tables are created.
			bool ret = false;

			try
			{
				//サービス設定ファイル読む
				string servicepath = Program.m_form.m_cdn + @"\serviceenv.xml";


				XmlDocument xmldoc = new XmlDocument();

				if(File.Exists(servicepath))
				{
					xmldoc.Load(servicepath);
				}
				else
				{
					// The port and title are used only when serviceenv.xml does not exist yet; an
					// existing file keeps its own values and only its db path changes.
					xmldoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><serviceenv><channels><channel><port>" + port + "</port><db></db><name>" + title + "</name></channel></channels></serviceenv>");
								
				}


				XmlNode dbnode= xmldoc.SelectSingleNode("/serviceenv/channels/channel/db");
				if(dbnode != null)
				{
					dbnode.InnerText = dn;
				}

				xmldoc.Save(servicepath);

				string sfile = dn + @"\Cos.xml";

				//コード読む
				xmldoc = new XmlDocument();

				if(File.Exists(sfile))
				{
					xmldoc.Load(sfile);
				}
				else
				{
					xmldoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Cos/></top>");
				}

				//ない場合はつくる

				XmlNode nodes = xmldoc.SelectSingleNode("/top/Cos");

				// Each co entry is added only when missing, so running this again does not
				// duplicate Contract, Organize or JCode.
				XmlNode chanel = nodes.SelectSingleNode("Co[Code='Contract']");
				if (chanel == null)
				{
					chanel = xmldoc.CreateNode(XmlNodeType.Element,"Co","");
					XmlUtil.SetInnerText(chanel,"Code","Contract");
					XmlUtil.SetInnerText(chanel,"Title","契約");
					nodes.AppendChild(chanel);

				}

				AddCoTable(dn,"Contract", "main","契約");


				chanel = nodes.SelectSingleNode("Co[Code='Organize']");
				if (chanel == null)
				{
					chanel = xmldoc.CreateNode(XmlNodeType.Element,"Co","");
					XmlUtil.SetInnerText(chanel,"Code","Organize");
					XmlUtil.SetInnerText(chanel,"Title","組織");
					nodes.AppendChild(chanel);

				}

				AddCoTable(dn,"Organize", "user","ユーザ");
				AddCoTable(dn,"Organize", "group","グループ");

				chanel = nodes.SelectSingleNode("Co[Code='JCode']");
                if (chanel == null)
				{
					chanel = xmldoc.CreateNode(XmlNodeType.Element,"Co","");
					XmlUtil.SetInnerText(chanel,"Code","JCode");
					XmlUtil.SetInnerText(chanel,"Title","独自コード");
					nodes.AppendChild(chanel);

				}

				xmldoc.Save(sfile);


				AddCoTable(dn,"JCode", "keys","独自コード");
				AddCoTable(dn,"JCode", "comment","コメント");
				AddCoTable(dn,"JCode", "siori","しおり");

				ret=true;

			}
			catch 
			{
			}



			return ret;
		}

		//インストールＤＢのアドレスと契約名を設定する
		public bool SetInstDb(string db, string port, string title)
		{
				
			// Performs only the serviceenv.xml step of InitJCodeDB; false means reading or saving
			// that file threw.
			try
			{

				//サービス設定ファイル読む
				string servicepath = Program.m_form.m_cdn + @"\serviceenv.xml";


				XmlDocument xmldoc = new XmlDocument();

				if(File.Exists(servicepath))
				{
					xmldoc.Load(servicepath);
				}
				else
				{
					xmldoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><serviceenv><channels><channel><port>" + port + "</port><db></db><name>" + title + "</name></channel></channels></serviceenv>");
								
				}


				XmlNode dbnode= xmldoc.SelectSingleNode("/serviceenv/channels/channel/db");
				if(dbnode != null)
				{
					dbnode.InnerText = db;
				}

				xmldoc.Save(servicepath);

			}
			catch
			{
				return false;
			}
			return true;
		}
		//しおりのデータを換える
		public bool TohIpdlData(string docnumber, string name, byte[] rb)
		{

			// Returns false when the remote call throws.
			bool ret=false;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			
			try
			{
				ret = jobject.TohIpdlData(docnumber,name,rb);

			}
			catch
			{
				xmlClass_NetError( null, null );
			}
					


			return ret;
		}
		//ユーザプロフィールを読む
		public int GetUserProfileInt(string login, string sec, string param, int def)
		{
			// Returns def when there is no remote object or the call throws.
			int val=def;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);


			if(jobject != null)
			{
				try
				{

					val = jobject.GetUserProfileInt(login,sec,param,def);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


			return val;
		}
		public void WriteUserProfileInt(string login, string sec, string param, int val)
		{

			// Nothing is written when there is no remote object; a failure raises NetError.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					jobject.WriteUserProfileInt(login,sec,param,val);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}

		}

		//受信メールのログを登録する
		public bool SaveRecMailLog(string subject, string body, string to, string from, string cc, string tfname, string docs)
		{

			// Returns false when there is no remote object or the save throws.
			bool ret=false;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					ret = jobject.SaveRecMailLog(subject,body,to,from,cc,tfname,docs);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}

			return ret;

		}
		public string[] GetRecMailLog(string login)
		{
			// Null means no remote object or a failed call.
			string[] subject=null;

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					subject = jobject.GetRecMailLog(login);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


			return subject;
		}
		
		public string GetRecMailLogBody(string login, string key)
		{

			// An empty body means no remote object or a failed call.
			string body="";

			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					body = jobject.GetRecMailLogBody(login,key);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}

			return body;
		}
		public void DeleteRecMailLog(string login, string keys)
		{

			// Removes the log entries named by keys for that login; a failure raises NetError.
			valroVex.JCodeRtObject jobject = (valroVex.JCodeRtObject ) m_xserver.GetMyObject(0);

			if(jobject != null)
			{
				try
				{

					jobject.DeleteRecMailLog(login,keys);

				}
				catch
				{
					xmlClass_NetError( null, null );
				}
			}


		}


	}
}
