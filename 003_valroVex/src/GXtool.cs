/*
 * Manages a service environment kept in serviceenv.xml under a base directory, together with one
 * folder per co that holds tables.xml and a base subfolder of per-table definition XML. SetTool
 * must run first: it records the base directory m_dn, loads the document into m_doc and resolves
 * the db and data roots. Most readers then go through the shared topNode, which ReLoad refreshes
 * from disk before the co-editing calls. Table methods read or rewrite a co's tables.xml and base
 * files and keep a caller-owned ArrayList of OpenDbInfo entries in step by opening, refreshing or
 * removing their GXdb objects. The two GetPathInfo overloads turn a table's base XML into path
 * descriptors.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.Runtime.Remoting;
using System.Security;
using quaneTro;
using cyviVo;

namespace valroVex
{
	public class GXtool
	{
		/// <summary>
		/// Loaded serviceenv.xml; SetSubServer, AddCo, UpdCoName, DeleteCo, SetServiceEnvNode and
		/// AddTable save it back to m_dn\serviceenv.xml.
		/// </summary>
		public XmlDocument m_doc;
		/// <summary>
		/// Root serviceenv element, null until SetTool or ReLoad finds it; GetConnectNos,
		/// GetMyHost, GetSubDir, GetData and GetDatas dereference it without a check, so they need
		/// a successful SetTool with the file present.
		/// </summary>
		XmlNode topNode;
		/// <summary>
		/// Base directory; every path in the class is built from it with backslash separators.
		/// </summary>
		public string m_dn;
		/// <summary>
		/// Resolved roots from the db and data elements; they stay empty when the element is
		/// absent.
		/// </summary>
		public string m_db;
		public string m_data;
		public ByteFunc m_bf;
	
		

		/// <summary>
		/// Leaves topNode null and all paths empty, so SetTool has to run before most other calls.
		/// </summary>
		public GXtool()
		{
			m_doc = new XmlDocument();
			m_dn = "";
			m_db = "";
			m_data="";
			m_bf = new ByteFunc();
			topNode = null;

		}
		/// <summary>
		/// Resolves a configured path against m_dn: empty input is returned unchanged and nothing
		/// is created; a leading "." is joined to m_dn and normalized by DirectoryInfo.FullName,
		/// e.g. m_dn "C:\svc\app" with "..\db" gives "C:\svc\db"; a colon in second position keeps
		/// the path as given.
		/// </summary>
		public string SetDbDataPath(string ddn)
		{
			string ndn;
			ndn = ddn;
			if (ddn != "") {
				if (ddn.Substring(0, 1) == ".") {
					string dn = m_dn + "\\" + ddn;
					DirectoryInfo d = new DirectoryInfo(dn);
					string gn = d.FullName;
					ndn = gn;
				}
				else
				if (ddn.Length > 1) {
					// Only a drive colon marks a path as absolute; anything else, such as
					// "db\main" or a one-character name, gets m_dn prefixed.
					if (ddn.Substring(1, 1) != ":") {
						ndn = m_dn + "\\" + ddn;
					}
				}
				else {
					ndn = m_dn + "\\" + ddn;
				}
				// Any non-empty input ends with the directory existing, so SetTool creates the db
				// and data folders as a side effect.
				if (!Directory.Exists(ndn)) {
					Directory.CreateDirectory(ndn);
				}
			}
			return (ndn);
		}
		/// <summary>
		/// Returns 0 on success and also when serviceenv.xml is missing (topNode then stays null
		/// while m_dn is still set); returns -2 when the root is not serviceenv or when loading or
		/// path resolution throws.
		/// </summary>
		public int SetTool(string dn, Hashtable ht)
		{
			int rc = 0;
			try {
				m_dn = dn;
				if (File.Exists(m_dn + "\\serviceenv.xml")) {
					m_doc.Load(m_dn + "\\serviceenv.xml");
					topNode = m_doc.SelectSingleNode("/serviceenv");
					if (topNode == null) {
						rc = -2;
					} 
					else {
						XmlNode n = topNode.SelectSingleNode("db");
						if (n != null) {
							m_db = SetDbDataPath(n.InnerText);
						}
						n = topNode.SelectSingleNode("data");
						if (n != null) {
							m_data = SetDbDataPath(n.InnerText);
						}
					}
				}
			}
			catch {
				rc = -2;
			}
			return (rc);
		}

		public void ReLoad() 
		{
			if (File.Exists(m_dn + "\\serviceenv.xml")) {
				m_doc.Load(m_dn + "\\serviceenv.xml");
				// From the document node the relative name selects the same root element that
				// SetTool finds with "/serviceenv". If the file is gone, the previous document and
				// topNode are kept, and any unsaved in-memory edits are replaced by the disk copy
				// otherwise.
				topNode = m_doc.SelectSingleNode("serviceenv");
			} 
		}

		/// <summary>
		/// Returns position strings rather than content: one per child of channels, counting every
		/// node type, so three children give {"0","1","2"}; null when there is no channels element.
		/// </summary>
		public string[] GetConnectNos() 
		{
			string[] nos = null;
			XmlNode cNode = topNode.SelectSingleNode("channels");
			if (cNode != null) {
				nos = new string[cNode.ChildNodes.Count];
				for (int i = 0;i < cNode.ChildNodes.Count;i++) {
					nos[i] = i.ToString();
				}
			}
			return (nos);
		}

		/// <summary>
		/// Builds the OpenDbInfo for one table element of a co's tables.xml: it creates a GXdb
		/// rooted at m_db\co\fname, copies the co-wide load settings, and pushes the table settings
		/// through numbered SetData slots (defaults: div 2000, space 0).
		/// </summary>
		public void AddDbInfo(ArrayList dblst,string co,XmlNode tbNode,int newdb,int zload,int zcount,int newnextid,
			string myhost,int binary)
		{
			int ret;

			OpenDbInfo odi = new OpenDbInfo();

			string tag = XmlUtil.GetInnerText(tbNode,"tag","");
			string dat = XmlUtil.GetInnerText(tbNode,"mem","");
			int mem = 0;
			// A non-numeric mem text leaves mem at 0 because the conversion error is swallowed.
			try {
				if (dat != "") {
					mem = Convert.ToInt32(dat);
				}
			}
			catch {
			}
			string mkey = XmlUtil.GetInnerText(tbNode,"mkey","");
			odi.m_co = co;
			odi.m_table = XmlUtil.GetInnerText(tbNode,"fname","");
			// E.g. m_db "C:\svc\db", co "A", table "T" give "C:\svc\db\A\T".
			string[] xd = new string[] {m_db,"\\",co,"\\",odi.m_table};
			odi.m_xdb = new GXdb(String.Concat(xd),newdb);
			odi.m_xdb.m_zload = zload;
			odi.m_xdb.m_zcount = zcount;
			odi.m_xdb.m_newnextid = newnextid;
			odi.m_xdb.m_myhost = myhost;
			odi.m_xdb.m_binary = binary;
			odi.m_xdb.SetData(m_db,0);	// DBルート
			odi.m_xdb.SetData(m_data,9);	// DBデータ共通ルート
			odi.m_xdb.SetData(mem,1);	// DB作業用メモリ
			odi.m_xdb.SetData(mkey,2);	// 系列
			odi.m_xdb.SetData(m_dn + "\\" + co + "\\base\\"+odi.m_table +".xml",3);	// DB定義ファイル Name
			odi.m_xdb.SetData(tag,4);	// ROOT TAG
			odi.m_xdb.SetData(XmlUtil.GetInnerInt(tbNode,"div",2000),6);	// キーブロックのRecord
			odi.m_xdb.SetData(XmlUtil.GetInnerInt(tbNode,"space",0),7);	// 連番を作成しない
			odi.m_xdb.SetData(XmlUtil.GetInnerText(tbNode,"subserver",""),8);

			ret = -1;
			// m_subserver is read after the slot-8 SetData; when it is non-empty the table is not
			// opened locally, and the entry is listed as it is.
			if (odi.m_xdb.m_subserver == "") {
				ret = odi.m_xdb.OpenCoTable(co,odi.m_table);
			}
			else {
				ret = 0;
			}
			// Only a 0 from OpenCoTable lists the table; any other result drops it without a
			// report.
			if (ret == 0) {
				dblst.Add(odi);
			}
		}
		/// <summary>
		/// Only refreshes series slot 2 of an entry already in dblst that matches co and fname;
		/// when no entry matches, nothing changes.
		/// </summary>
		public void UpdDbInfo(ArrayList dblst,string co,XmlNode tbNode,int newdb,int zload,int zcount,int newnextid,
			string myhost,int binary)
		{
			string tag = XmlUtil.GetInnerText(tbNode,"tag","");
			string dat = XmlUtil.GetInnerText(tbNode,"mem","");
			int mem = 0;
			try {
				if (dat != "") {
					mem = Convert.ToInt32(dat);
				}
			}
			catch {
			}
			string mkey = XmlUtil.GetInnerText(tbNode,"mkey","");
			string fname = XmlUtil.GetInnerText(tbNode,"fname","");
			OpenDbInfo odi = GetDbInfoByTable(dblst,co,fname);
			if (odi != null) {
				odi.m_xdb.SetData(mkey,2);	// 系列
			}
		}
		/// <summary>
		/// Falls back to "local" when serviceenv has no myhost element.
		/// </summary>
		public string GetMyHost()
		{
			string myhost = "local";
			
			XmlNode mhNode = topNode.SelectSingleNode("myhost");
			if (mhNode != null) {
				myhost = mhNode.InnerText;
			}
			return (myhost);
		}

		/// <summary>
		/// Opens every table of the co whose no child equals the given number, always with newdb 2,
		/// using LoadZKey, ZCount, newnextid and Binary from the co's /top. Does nothing when
		/// tables.xml is missing.
		/// </summary>
		public void CreateCoXdb(ArrayList dblst,string co,int no)
		{
			string myhost = GetMyHost();

			XmlNode coNode = GetCoTable(co);
			if (coNode != null) {
				string mode;
				int newdb = 2;
				// This local shadows the field and points at the co document's /top, not at the
				// serviceenv root.
				XmlNode topNode = coNode.SelectSingleNode("/top");
				int zload = XmlUtil.GetInnerInt(topNode,"LoadZKey",0);
				int zcount = XmlUtil.GetInnerInt(topNode,"ZCount",0);
				int newnextid = XmlUtil.GetInnerInt(topNode,"newnextid",1);
				int binary = XmlUtil.GetInnerInt(topNode,"Binary",0);

				XmlNode tbsNode = coNode.SelectSingleNode("/top/tables");
				if (tbsNode != null) {
					for (int i = 0; i < tbsNode.ChildNodes.Count; i++) {
						mode = "0";
						// A missing or empty no counts as "0"; the match is exact text, so "01"
						// does not select number 1.
						string smode = XmlUtil.GetInnerText(tbsNode.ChildNodes[i],"no","");
						if (smode != "") {
							mode = smode;
						}
						if (mode == no.ToString()) {
							AddDbInfo(dblst,co,tbsNode.ChildNodes[i] ,newdb,zload,zcount,newnextid,myhost,binary);
						}
					}
				}
			}
		}

		public string GetSubDir(int port) 
		{
			string ndn = "";

			// Picks the Save element whose Port child equals the port and returns its Dn text, or
			// "" when there is none.
			XmlNode sNode = topNode.SelectSingleNode("Save[Port='" + port.ToString() + "']/Dn");
			if (sNode != null) {
				ndn = sNode.InnerText;
			}
			return (ndn);
		}
		// Ｏｐｅｎ時最上位のＮｏ収集
		public ArrayList GetTopPcode(HTable ht,int zload)
		{
			// Walks ht.hsidx from the last bucket back to the first and takes each bucket's objs
			// in order until zload codes are collected. E.g. zload 3, last bucket with 2 codes,
			// previous bucket with 5 codes: both codes of the last bucket plus the first code of
			// the previous one. With zload 0 or below the check is already true after the first
			// add, so at most one code is returned.
			ArrayList pcodes = new ArrayList();

			HTable.HTableNum hsd;
			int ic;
			for (int cr = ht.hsidx.Count - 1;cr > -1;cr--) {
				hsd = (HTable.HTableNum)ht.hsidx[cr];
				for (ic = 0;ic < hsd.objs.Count;ic++) {
					pcodes.Add((string)hsd.objs[ic]);
					if (pcodes.Count > zload - 1) {
						return pcodes;
					}
				}
			}
			return pcodes;
		}
		/// <summary>
		/// Per db and skey record; an mload above 0 turns on counting in InCreaseKensaku.
		/// </summary>
		public class SubMemoryInfo
		{
			public string db = "";
			public string skey = "";
			public ArrayList m_loadpcode = new ArrayList();
			public int mload = 0;
		}
		/// <summary>
		/// Result of the first GetPathInfo overload: one XdbPathItem per described path.
		/// </summary>
		public class XdbPathInfo 
		{
			public ArrayList Items = new ArrayList();
		}
		public class XdbPathItem{
			public string name = "";
			public string shortname = "";
			/// <summary>
			/// mult and uniq below become 1 when the definition's flag field holds "Mult" or
			/// "uniq".
			/// </summary>
			public int type = -1;	// 0 = 固定文字、1 = Xml定義文字 
			public string title = "";
			public int mult = 0;
			public int uniq = 0;
		}
		/// <summary>
		/// Linear search that returns the first entry matching both db and skey, or null.
		/// </summary>
		public SubMemoryInfo GetSubMemoryInfo(ArrayList sublst,string idx,string skey)
		{
			for (int i = 0;i < sublst.Count;i++) {
				SubMemoryInfo smi = (SubMemoryInfo)sublst[i];
				if (smi.db == idx && smi.skey == skey) {
					return smi;
				}
			}
			return null;
		}
		/// <summary>
		/// Keeps a file of 4-byte counters per level at dn\idx\skey\CountTable-lvl.dat, one slot
		/// per pcode at byte offset pcode*4 (pcode 5 is offset 20); it does nothing unless smi has
		/// mload above 0. The dn\idx\skey folder is not created here, so it must already exist.
		/// </summary>
		public void InCreaseKensaku(SubMemoryInfo smi,string dn,string idx,string skey,int lvl,int pcode)
		{
			if (smi != null && smi.mload > 0) {
				string fnm = dn + "\\" + idx + "\\" + skey + "\\CountTable-" + lvl.ToString() +".dat";
				FileStream fs = null;
				if (File.Exists(fnm)) {
					byte[] bvaly = new byte[4];
					fs = new FileStream(fnm,FileMode.Open,FileAccess.ReadWrite);
					fs.Seek((long)(pcode * 4),SeekOrigin.Begin);
					fs.Read(bvaly,0,4);
					int val = ByteFunc.SubInt(bvaly,0);
					// Counting stops at Int32.MaxValue - 1, so the slot never overflows.
					if (val < Int32.MaxValue - 1) {
						ByteFunc.SetInt(val + 1,bvaly,0);
						fs.Seek((long)(pcode * 4),SeekOrigin.Begin);
						fs.Write(bvaly,0,4);
					}
					fs.Close();
				}
				else {
					// A new file gets 22900 zeroed slots with only this pcode's slot set to 1, so
					// pcode must be below 22900 here.
					byte[] y = new byte[4 * 22900];
					for (int i = 0;i < y.Length;i++) { y[i] = 0; }
					int val = ByteFunc.SubInt(y,pcode * 4);
					ByteFunc.SetInt(val + 1,y,pcode * 4);
					fs = new FileStream(fnm,FileMode.Create,FileAccess.ReadWrite);
					fs.Write(y,0,y.Length);
					fs.Close();
				}
			}
		}

		/// <summary>
		/// One "name\thost\tport" string per subservers child, the same layout SetSubServer splits;
		/// null when there is no topNode, no subservers element or no children.
		/// </summary>
		public string[] GetSubServer()
		{
			string[] s = null;
			if (topNode != null) {
				XmlNode cNode = topNode.SelectSingleNode("subservers");
				if (cNode != null && cNode.ChildNodes.Count > 0) {
					s = new string[cNode.ChildNodes.Count];
					for (int i = 0;i < cNode.ChildNodes.Count;i++) {
						s[i] = XmlUtil.GetInnerText(cNode.ChildNodes[i],"name","")
							+ "\t" + XmlUtil.GetInnerText(cNode.ChildNodes[i],"host","")
							+ "\t" + XmlUtil.GetInnerText(cNode.ChildNodes[i],"port","");
					}
				}
			}
			return (s);
		}
		/// <summary>
		/// Returns {name, host, port} for the first subserver whose name child matches, or null.
		/// </summary>
		public string[] GetSubServer(string name)
		{
			string[] s = null;
			if (topNode != null) {
				XmlNode cNode = topNode.SelectSingleNode("subservers/subserver[name='" + name + "']");
				if (cNode != null) {
					s = new string[3];
					s[0] = name;
					s[1] = XmlUtil.GetInnerText(cNode,"host","");
					s[2] = XmlUtil.GetInnerText(cNode,"port","");
				}
			}
			return (s);
		}
		/// <summary>
		/// Replaces the whole subservers list and saves at once; a null ssv leaves an empty list
		/// that is still saved. Each entry needs at least three tab-separated fields, or indexing
		/// s[1] and s[2] throws.
		/// </summary>
		public void SetSubServer(string[] ssv)
		{
			if (topNode != null) {
				XmlNode cNode = topNode.SelectSingleNode("subservers");
				if (cNode == null) {
					// topNode.OwnerDocument is m_doc, so the new element belongs to the same
					// document as the subserver nodes added below.
					cNode = topNode.OwnerDocument.CreateNode(XmlNodeType.Element,"subservers","");
					topNode.AppendChild(cNode);
				}
				else {
					cNode.RemoveAll();
				}
				if (ssv != null) {
					XmlNode ssNode;
					for (int cr = 0;cr < ssv.Length;cr++) {
						string[] s = ssv[cr].Split('\t');
						ssNode = m_doc.CreateNode(XmlNodeType.Element,"subserver","");
						XmlUtil.SetInnerText(ssNode,"name",s[0]);
						XmlUtil.SetInnerText(ssNode,"host",s[1]);
						XmlUtil.SetInnerText(ssNode,"port",s[2]);
						cNode.AppendChild(ssNode);
					}
				}
				m_doc.Save(m_dn + "\\serviceenv.xml");
			}
		}

		/// <summary>
		/// Re-reads the file first; returns each channel's dat text, or null when there are none.
		/// </summary>
		public string[] GetPorts() 
		{
			ReLoad();
			string[] pts = null;
			if (topNode != null) {
				XmlNodeList pNodes = topNode.SelectNodes("channels/channel/dat");
				if (pNodes.Count > 0) {
					pts = new string[pNodes.Count];
					for (int i = 0;i < pNodes.Count;i++) {
						pts[i] = pNodes[i].InnerText;
					}
				}
			}
			return (pts);
		}

		/// <summary>
		/// After a reload, returns an empty array when serviceenv has no co ids, and null only when
		/// topNode is null.
		/// </summary>
		public string[] GetCos() 
		{
			ReLoad();
			string[] cos = null;
			if (topNode != null) {
				XmlNodeList coNodes = topNode.SelectNodes("cos/co/id");
				cos = new string[coNodes.Count];
				for (int i = 0;i < coNodes.Count;i++) {
					cos[i] = coNodes[i].InnerText;
				}
			}
			return (cos);
		}
		/// <summary>
		/// Returns 0 when the co was added, -2 when the id already exists and -1 without topNode.
		/// The cos element must already exist, because the append below uses it unchecked.
		/// </summary>
		public int AddCo(string co,string name,int binary)
		{
			ReLoad();
			int rc = 0;
			if (topNode != null) {
				XmlNode coNode = topNode.SelectSingleNode("cos/co/id[.='" + co + "']");
				if (coNode == null) {
					XmlNode cNode = topNode.SelectSingleNode("cos");
					coNode = m_doc.CreateNode(XmlNodeType.Element,"co","");
					// SecurityElement.Escape turns markup characters in the id and name into
					// entities, so they cannot change the element structure.
					coNode.InnerXml = "<id>" + SecurityElement.Escape(co) + "</id><name>" + SecurityElement.Escape(name) + "</name>";
					cNode.AppendChild(coNode);
					m_doc.Save(m_dn + "\\serviceenv.xml");
					// The environment is saved before the folders are created, so the co is
					// registered even if creating them fails.
					if (!Directory.Exists(m_dn + "\\" + co)) {
						Directory.CreateDirectory(m_dn + "\\" + co);
					}
					if (!Directory.Exists(m_dn + "\\" + co + "\\base")) {
						Directory.CreateDirectory(m_dn + "\\" + co + "\\base");
					}
					string fnm = m_dn + "\\" + co + "\\tables.xml";
					if(!(File.Exists(fnm))) {
						XmlDocument fdoc = new XmlDocument();
						// XmlDocument.Save writes using the encoding named in this declaration, so
						// the starter tables.xml is Shift_JIS. An existing tables.xml is left as
						// it is.
						fdoc.LoadXml(@"<?xml version=""1.0"" encoding=""Shift_JIS""?><top>" + 
						@"<Binary>" + binary.ToString() + @"</Binary>" +
						@"<tables/></top>");
						fdoc.Save(fnm);
					}
				}
				else {
					rc = -2;
				}
			}
			else {
				rc = -1;
			}
			return (rc);
		}
		/// <summary>
		/// Returns 0 after renaming, -2 for an unknown id and -1 without topNode; a missing name
		/// element is created next to id.
		/// </summary>
		public int UpdCoName(string co,string nnamee)
		{
			ReLoad();
			int rc = 0;
			if (topNode != null) {
				XmlNode coNode = topNode.SelectSingleNode("cos/co/id[.='" + co + "']");
				if (coNode != null) {
					// From the id node, "../name" is the sibling name element under the same co.
					XmlNode nameNode = coNode.SelectSingleNode("../name");
					if (nameNode == null) {
						nameNode = coNode.OwnerDocument.CreateNode(XmlNodeType.Element,"name","");
						nameNode.InnerText = nnamee;
						coNode.ParentNode.AppendChild(nameNode);
					}
					else {
						nameNode.InnerText = nnamee;
					}
					m_doc.Save(m_dn + "\\serviceenv.xml");
				}
				else {
					rc = -2;
				}
			}
			else {
				rc = -1;
			}
			return (rc);
		}
		/// <summary>
		/// Always returns 0. First deletes each table's base definition file, then the base folder,
		/// tables.xml and the co folder. Directory.Delete here is not recursive, so a folder that
		/// still holds other files throws; that is swallowed and the rest of the block is skipped,
		/// while the co entry is still removed and saved.
		/// </summary>
		public int DeleteCo(string co)
		{
			ReLoad();
			if (topNode != null) {
				XmlNode cosNode = topNode.SelectSingleNode("cos");
				if (cosNode != null) {
					XmlNode coNode = cosNode.SelectSingleNode("co[id='" + co + "']");
					if (coNode != null) {
						string fnm = m_dn + "\\" + co + "\\tables.xml";
						if (File.Exists(fnm)) {
							XmlDocument tdoc = new XmlDocument(); 
							tdoc.Load(fnm);
							XmlNode tesNode = tdoc.SelectSingleNode("/top/tables");
							for (int cr = 0;cr < tesNode.ChildNodes.Count;cr++) {
								string fname = XmlUtil.GetInnerText(tesNode.ChildNodes[cr],"fname","");
								if (fname != "") {
									string fnb = m_dn + "\\" + co + "\\base\\" + fname + ".xml";
									if (File.Exists(fnb)) {
										File.Delete(fnb);
									}
								}
							}
							try {
								Directory.Delete(m_dn + "\\" + co + "\\base");
								File.Delete(fnm);
								Directory.Delete(m_dn + "\\" + co);
							}
							catch {
							}
						}
						cosNode.RemoveChild(coNode);
						m_doc.Save(m_dn + "\\serviceenv.xml");
					}
				}
			}
			return (0);
		}
		public int UpdateCoTables(string co,string tables)
		{
			return (0);
		}

		/// <summary>
		/// Returns the inner XML of the node the XPath selects under the root, or "" without
		/// topNode; the node must exist.
		/// </summary>
		public string GetServiceEnvNode(string node) 
		{
			string nai = "";
			if (topNode != null) {
				XmlNode tNode = topNode.SelectSingleNode(node);
				nai = tNode.InnerXml;
			}
			return (nai);
		}
		/// <summary>
		/// Replaces the selected node's inner XML and saves the environment immediately.
		/// </summary>
		public void SetServiceEnvNode(string node,string nai) 
		{
			if (topNode != null) {
				XmlNode tNode = topNode.SelectSingleNode(node);
				tNode.InnerXml = nai;
				m_doc.Save(m_dn + "\\serviceenv.xml");
			}
		}
		/// <summary>
		/// Returns the text of the first match or null; GetDatas returns every match, or null when
		/// there are none.
		/// </summary>
		public string GetData(string tag)
		{
			XmlNode tNode = topNode.SelectSingleNode(tag);
			if (tNode != null) {
				return (tNode.InnerText);
			}
			return (null);
		}
		public string[] GetDatas(string tag)
		{
			XmlNodeList tNodes = topNode.SelectNodes(tag);
			if (tNodes.Count > 0) {
				string[] datas = new string[tNodes.Count];
				for (int i = 0;i < tNodes.Count;i++) {
					datas[i] = tNodes[i].InnerText;
				}
				return (datas);
			}
			return (null);
		}
		public void LogOut(string msg)
		{
		}

		/// <summary>
		/// Loads the co's tables.xml fresh on each call and returns its /top, or null when the file
		/// is missing; nothing caches that document, so edits to the returned node are never
		/// written.
		/// </summary>
		public XmlNode GetCoTable(string co)
		{
			string fnm = m_dn + "\\" + co + "\\tables.xml";
			if (File.Exists(fnm)) {
				XmlDocument cdoc = new XmlDocument();
				cdoc.Load(fnm);
				XmlNode ctnode = cdoc.SelectSingleNode("/top");

				return (ctnode);
			}
			LogOut("DBテーブル定義ファイルがありません。");
			return (null);
		}
		public XmlNode GetTableNode(XmlNode ctNode,string fname)
		{
			// Matches the fname child by exact text and climbs to its table element with "..".
			XmlNode tbNode = ctNode.SelectSingleNode("tables/table/fname[.='" + fname + "']/..");
			return (tbNode);
		}
		/// <summary>
		/// Creates m_db\co\fname when needed and writes ctrl.xml with nextid 0, overwriting any
		/// existing control file.
		/// </summary>
		public void MakeZeroData(string co,string fname)
		{
			string npath = m_db + "\\" + co;
			if (!Directory.Exists(npath)) { Directory.CreateDirectory(npath); }
			npath = npath + "\\" + fname;
			if (!Directory.Exists(npath)) { Directory.CreateDirectory(npath); }
			npath = npath + "\\ctrl.xml";
			XmlDocument ctrldoc = new XmlDocument();
			ctrldoc.LoadXml(@"<?xml version=""1.0"" encoding=""Shift_JIS""?><top><sys><nextid>0</nextid></sys></top>");
			ctrldoc.Save(npath);
		}
		/// <summary>
		/// Diffs two comma lists of mkey entries, appending to the lists the caller passes: addkeys
		/// gets the new entries (dpNode) that are absent from the old ones (ttopNode), and delkeys
		/// gets the old entries absent from the new ones. E.g. old "a,b" and new "b,c" give add [c]
		/// and del [a]. Nothing happens when either mkey element is missing.
		/// </summary>
		public void UpdateMKey(XmlNode ttopNode,XmlNode dpNode,ArrayList addkeys,ArrayList delkeys)
		{
			XmlNode tmkeyNode = ttopNode.SelectSingleNode("mkey");
			XmlNode mkeyNode = dpNode.SelectSingleNode("mkey");
			if (tmkeyNode != null && mkeyNode != null) {
				string[] tkeys = null;
				if (tmkeyNode.InnerText != "") {
					tkeys = tmkeyNode.InnerText.Split(',');
				}
				string[] keys = null;
				if (mkeyNode.InnerText != "") {
					keys = mkeyNode.InnerText.Split(',');
				}
	
				if (keys != null) {
					for (int i = 0;i < keys.Length;i++) {
						addkeys.Add(keys[i]);
					}
				}
				if (tkeys != null) {
					for (int i = 0;i < tkeys.Length;i++) {
						// ArrayList.Remove drops only the first occurrence, so with new "b,b" and
						// old "b" one "b" stays in addkeys.
						if (addkeys.IndexOf(tkeys[i]) != -1) {
							addkeys.Remove(tkeys[i]);
						}
					}
				}
				if (tkeys != null) {
					for (int i = 0;i < tkeys.Length;i++) {
						delkeys.Add(tkeys[i]);
					}
				}
				if (keys != null) {
					for (int i = 0;i < keys.Length;i++) {
						if (delkeys.IndexOf(keys[i]) != -1) {
							delkeys.Remove(keys[i]);
						}
					}
				}
			}
		}

		/// <summary>
		/// xdat must hold a table element. The method merges it into the co's tables.xml: an
		/// existing entry is diffed and then overwritten, and a new one is appended along with its
		/// zero data. It then saves, writes the base XML from xmsg and opens or refreshes the dblst
		/// entry. It always returns 0.
		/// </summary>
		public int WriteTableNode(ArrayList dblst,string co,string fname,string xdat,string xmsg,
			Hashtable sht)
		{
			string myhost = GetMyHost();

			XmlDocument tDoc = new XmlDocument();
			tDoc.LoadXml(xdat);
			XmlNode tNode = tDoc.SelectSingleNode("/table");
			XmlDocument doc = new XmlDocument();
			string npath = m_dn + "\\" + co;
			if (!Directory.Exists(npath)) { Directory.CreateDirectory(npath); }
			npath = m_dn + "\\" + co + "\\tables.xml";
			if (File.Exists(npath)) {
				doc.Load(npath);
			}
			else {
				// This starter has no Binary element, unlike the one AddCo writes.
				doc.LoadXml(@"<?xml version=""1.0"" encoding=""Shift_JIS""?><top><tables/></top>");
			}
			ArrayList addkeys = new ArrayList();
			ArrayList delkeys = new ArrayList();
			XmlNode mkNode = doc.SelectSingleNode("/top/tables/table/fname[.='" + fname + "']/..");
			if (mkNode != null) {
				// The key diff has to run before the old children are overwritten, because it
				// reads the old mkey from mkNode.
				UpdateMKey(mkNode,tNode,addkeys,delkeys);
				mkNode.InnerXml = tNode.InnerXml;
			}
			else {
				XmlNode tbsNode = doc.SelectSingleNode("/top/tables");
				if (tbsNode != null) {
					XmlNode tdoc = doc.CreateNode(XmlNodeType.Element,"table","");
					tdoc.InnerXml = tNode.InnerXml;
					tbsNode.AppendChild(tdoc);
					MakeZeroData(co,fname);
				}
			}
			doc.Save(npath);

			// BaseXml を保存
			WriteBaseXml(co,fname,xmsg);
			
			UpdateTable(dblst,co,fname,addkeys,delkeys,sht);

			return(0);
		}
		/// <summary>
		/// DtaDB の管理下データをすべて削除する。
		/// </summary>
		public int DeleteTohData(string co,string fname)
		{
			// Returns 0 whether or not the folder existed.
			string t = m_db + "\\" + co + "\\" + fname;
			if(Directory.Exists(t)){
				DirUtil du = new DirUtil();
				du.DirectoryDelete(t);
			}
			return(0);
		}
		/// <summary>
		/// Removes the table entry from tables.xml and deletes its data folder under m_db; the base
		/// definition file is left for DeleteBaseXml. The file is saved even when no entry matched,
		/// and /top/tables must exist.
		/// </summary>
		public int DeleteTableNode(string co,string fname)
		{
			XmlDocument doc = new XmlDocument();
			string npath = m_dn + "\\" + co + "\\tables.xml";
			if (File.Exists(npath)) {
				doc.Load(npath);
				XmlNode tbsNode = doc.SelectSingleNode("/top/tables");

				XmlNode mkNode = tbsNode.SelectSingleNode("table/fname[.='" + fname + "']/..");
				if (mkNode != null) {
					tbsNode.RemoveChild(mkNode);
					DeleteTohData(co,fname);
				}
				doc.Save(npath);
			}
			return (0);
		}
		/// <summary>
		/// Edits serviceenv.xml rather than tables.xml: it adds a table under the tables child of
		/// the co with this id. Returns 0 when added, -3 when fname already exists, -2 when the co
		/// or its tables element is missing, and -1 without topNode.
		/// </summary>
		public int AddTable(string co,string fname,string tag)
		{
			int rc = 0;
			if (topNode != null) {
				XmlNode tbsNode = topNode.SelectSingleNode("cos/co/id[.='" + co + "']/../tables");
				if (tbsNode != null) {
					XmlNode tbNode = tbsNode.SelectSingleNode("table/fname[.='" + fname + "']");
					if (tbNode == null) {
						tbNode = m_doc.CreateNode(XmlNodeType.Element,"table","");
						tbNode.InnerXml = "<fname>" + fname + "</fname><tag>" + tag + "</tag>";
						tbsNode.AppendChild(tbNode);
						m_doc.Save(m_dn + "\\serviceenv.xml");
					}
					else {
						rc = -3;
					}
				}
				else {
					rc = -2;
				}
			}
			else {
				rc = -1;
			}
			return(rc);
		}
	
		/// <summary>
		/// Returns the definition re-serialized by XmlDocument rather than the raw file text, or ""
		/// when the file is missing.
		/// </summary>
		public string GetBaseXml(string co,string fname)
		{
			string xmldata = "";
			string fnm = m_dn + "\\" + co + "\\base\\" + fname + ".xml";
			XmlDocument xdoc;
			if (File.Exists(fnm)) {
				xdoc = new XmlDocument();
				xdoc.Load(fnm);
				xmldata = xdoc.OuterXml;
			}
			return(xmldata);
		}
		/// <summary>
		/// xmsg must be well-formed XML; otherwise LoadXml throws before anything is written. An
		/// existing file is overwritten.
		/// </summary>
		public int WriteBaseXml(string co,string fname,string xmsg)
		{
			string npath = m_dn + "\\" + co;
			XmlDocument xdoc;
			if (!Directory.Exists(npath)) { Directory.CreateDirectory(npath); }
			npath = npath + "\\base";
			if (!Directory.Exists(npath)) { Directory.CreateDirectory(npath); }
			npath = m_dn + "\\" + co + "\\base\\" + fname + ".xml";
			xdoc = new XmlDocument();
			xdoc.LoadXml(xmsg);
			xdoc.Save(npath);

			return(0);
		}
		public int DeleteBaseXml(string co,string fname)
		{
			string fnm = m_dn + "\\" + co + "\\base\\" + fname + ".xml";
			if (File.Exists(fnm)) {
				File.Delete(fnm);
			}
			return(0);
		}
		/// <summary>
		/// Returns the first entry whose co and table both match, or null.
		/// </summary>
		public OpenDbInfo GetDbInfoByTable(ArrayList dblst,string co,string fname)
		{
			for (int i = 0; i < dblst.Count; i++) {
				OpenDbInfo odi = (OpenDbInfo)dblst[i];
				if (odi.m_co == co && odi.m_table == fname) {
					return (odi);
				}
			}

			return null;
		}
		/// <summary>
		/// Unlike GetKeyIndex below, this needs a non-null array.
		/// </summary>
		public KeyDoc GetKeyDoc(KeyDoc[] bkeydocs,string key)
		{
			for (int ia = 0;ia < bkeydocs.Length;ia++) {
				if (bkeydocs[ia].m_skey == key) {
					return (bkeydocs[ia]);
				}
			}
			return (null);
		}

		public KeyIndex GetKeyIndex(KeyIndex[] bkeyindexs,string key)
		{
			if (bkeyindexs != null) {
				for (int ia = 0;ia < bkeyindexs.Length;ia++) {
					if (bkeyindexs[ia].m_skey == key) {
						return (bkeyindexs[ia]);
					}
				}
			}
			return (null);
		}
		/// <summary>
		/// Copies the keys into a string array and builds them all in one MakeKey call with mode 1;
		/// an empty list builds nothing. CreateNewKeyIndex below does the same.
		/// </summary>
		public void CreateNewKeyDB(OpenDbInfo odi,ArrayList addkeys,Hashtable sht)
		{
			if (addkeys.Count > 0) {
				string[] asd = new string[addkeys.Count];
				for (int i = 0;i < addkeys.Count;i++) {
					asd[i] = (string)addkeys[i];
				}
				odi.m_xdb.MakeKey(asd,1,sht);
			}
		}
		public void DeleteNewKeyDB(OpenDbInfo odi,ArrayList delkeys)
		{
		}
		public void CreateNewKeyIndex(OpenDbInfo odi,ArrayList addkeys,Hashtable sht)
		{
			if (addkeys.Count > 0) {
				string[] asd = new string[addkeys.Count];
				for (int i = 0;i < addkeys.Count;i++) {
					asd[i] = (string)addkeys[i];
				}
				odi.m_xdb.MakeKey(asd,1,sht);
			}
		}
		public void DeleteNewKeyIndex(OpenDbInfo odi,ArrayList delkeys)
		{
		}

		/// <summary>
		/// Stores the new mkey, builds the added keys, then rebuilds the key array in mkey order.
		/// Objects are matched by the text before the first ':' of each entry, existing ones are
		/// reused, and new ones are read from m_dn\co\tag. newdb 2 uses KeyIndex and 1 uses KeyDoc;
		/// any other value only updates mkey. E.g. mkey "name:x,date:y" gives keys "name" and
		/// "date".
		/// </summary>
		public void UpdateDbInfo(OpenDbInfo odi,string co,XmlNode tbNode,int newdb,ArrayList addkeys,
			ArrayList delkeys,Hashtable sht)
		{
			string tag = XmlUtil.GetInnerText(tbNode,"tag","");
			if (tag == "全文") return;	// コンテンツは、対象外とする。
			string mkey = XmlUtil.GetInnerText(tbNode,"mkey","");
			odi.m_xdb.SetData(mkey,2);  // 系列

			KeyIndex[] bki;
			string[] paths; 
			if (newdb == 2) {
				CreateNewKeyIndex(odi,addkeys,sht);
				DeleteNewKeyIndex(odi,delkeys);
				bki = null;
				// The old array is copied before it is replaced so existing index objects can be
				// reused; keys no longer in mkey are simply not carried over.
				if (odi.m_xdb.m_keyindex != null) {
					bki = new KeyIndex[odi.m_xdb.m_keyindex.Length];
					for (int i = 0;i < odi.m_xdb.m_keyindex.Length;i++) {
						bki[i] = odi.m_xdb.m_keyindex[i];
					}
				}
				// An empty mkey leaves the previous array in place.
				if (mkey != "") {
					paths = mkey.Split(',');
					odi.m_xdb.m_keyindex = new KeyIndex[paths.Length];
					for (int i = 0;i < paths.Length;i++) {
						string[] apts = paths[i].Split(':');
						KeyIndex ki = GetKeyIndex(bki,apts[0]);
						if (ki == null) {
							ki = odi.m_xdb.ReadKeyIndex(odi.m_xdb.m_dn + "\\"  + co + "\\"  + tag,apts);
						}
						odi.m_xdb.m_keyindex[i] = ki;
					}
				}
				return;
			}
			else
			if (newdb == 1) {
				CreateNewKeyDB(odi,addkeys,sht);
				DeleteNewKeyDB(odi,delkeys);
				// Unlike the KeyIndex branch, m_keydoc must already be non-null here.
				KeyDoc[] bkdoc = new KeyDoc[odi.m_xdb.m_keydoc.Length];
				for (int i = 0; i < odi.m_xdb.m_keydoc.Length; i++) {
					bkdoc[i] = odi.m_xdb.m_keydoc[i];
				}
				if (mkey != "") {
					paths = mkey.Split(',');
					odi.m_xdb.m_keydoc = new KeyDoc[paths.Length];
					for (int i = 0;i < paths.Length;i++) {
						string[] apts = paths[i].Split(':');
						KeyDoc kd = GetKeyDoc(bkdoc,apts[0]);
						if (kd == null) {
							kd = odi.m_xdb.ReadKeyDoc(odi.m_xdb.m_dn + "\\"  + co + "\\"  + tag,apts);
						}
						odi.m_xdb.m_keydoc[i] = kd;
					}
				}
			}
		}

		/// <summary>
		/// A table that is not yet listed is opened through AddDbInfo with /top/new, defaulting to
		/// 0. A listed one is refreshed through UpdateDbInfo with /top/new defaulting to 2, which
		/// throws if that text is not numeric. Always returns 0.
		/// </summary>
		public int UpdateTable(ArrayList dblst,string co,string fname,ArrayList addkeys,ArrayList delkeys,
			Hashtable sht)
		{
			OpenDbInfo odi = GetDbInfoByTable(dblst,co,fname);
			if (odi == null) {
				// Create OpenDbInfo
				string myhost = GetMyHost();
				XmlNode ctNode = GetCoTable(co);
				if (ctNode != null) {
					XmlNode topNode = ctNode.SelectSingleNode("/top");
					int no = XmlUtil.GetInnerInt(topNode,"new",0);
					int zload = XmlUtil.GetInnerInt(topNode,"LoadZKey",0);
					int zcount = XmlUtil.GetInnerInt(topNode,"ZCount",0);
					int newnextid = XmlUtil.GetInnerInt(topNode,"newnextid",1);
					int binary = XmlUtil.GetInnerInt(topNode,"Binary",0);
					XmlNode tbNode = ctNode.SelectSingleNode("tables/table/fname[.='" + fname + "']/..");
					if (tbNode != null) {
						AddDbInfo(dblst,co,tbNode,no,zload,zcount,newnextid,myhost,binary);
					}
				}
			}
			else {
				XmlNode ctNode = GetCoTable(co);
				if (ctNode != null) {
					int no = 2;
					XmlNode tbTopNode = ctNode.SelectSingleNode("/top/new");
					if (tbTopNode != null) {
						no = Convert.ToInt32(tbTopNode.InnerText);
					}
					XmlNode tbNode = ctNode.SelectSingleNode("tables/table/fname[.='" + fname + "']/..");
					if (tbNode != null) {
						UpdateDbInfo(odi,co,tbNode,no,addkeys,delkeys,sht);
					}
				}
			}
			return (0);
		}
		/// <summary>
		/// Only takes the first matching entry out of the list; no files are touched.
		/// </summary>
		public int DeleteTable(ArrayList dblst,string co,string fname)
		{
			OpenDbInfo odi = GetDbInfoByTable(dblst,co,fname);
			if (odi != null) {
				dblst.Remove(odi);
			}
			return(0);
		}

		/// <summary>
		/// Returns the table's tag from tables.xml, or fname itself when the file or tag is
		/// missing.
		/// </summary>
		public string GetRootTag(string co,string fname)
		{
			string ret = fname;
			string npath = m_dn + "\\" + co + "\\tables.xml";
			if (File.Exists(npath)) {
				XmlDocument doc = new XmlDocument();
				doc.Load(npath);
				XmlNode tgNode = doc.SelectSingleNode("/top/tables/table/fname[.='" + fname + "']/../tag");
				if (tgNode != null) {
					ret = tgNode.InnerText;
				}
			}

			return (ret);
		}
		/// <summary>
		/// Walks the tree recursively and adds "path/name:text" for every element with a non-empty
		/// text child, with paths relative to the element first passed in (a child of the document
		/// element). E.g.
		/// &lt;top&gt;&lt;T&gt;&lt;a&gt;&lt;b&gt;s:1:T:Mult&lt;/b&gt;&lt;/a&gt;&lt;/T&gt;&lt;/top&gt;
		/// from T gives "a/b:s:1:T:Mult".
		/// </summary>
		public void GetPathData(ArrayList ar,XmlNode rNode,string path)
		{
			for (int i = 0;i < rNode.ChildNodes.Count;i++) {
				if (rNode.ChildNodes[i].NodeType == XmlNodeType.Element) {
					GetPathData(ar,rNode.ChildNodes[i],rNode.ParentNode == rNode.OwnerDocument.DocumentElement ? path : (path != "" ? path + "/" : "") + rNode.Name);
				}
				else
				if (rNode.ChildNodes[i].NodeType == XmlNodeType.Text 
						&& rNode.ChildNodes[i].InnerText != "") {
					string dn = "";
					if (path != "") {
						dn = path + "/";
					}
					dn = dn + rNode.Name + ":";
					ar.Add(dn + rNode.ChildNodes[i].InnerText);
				}
			}
		}
		/// <summary>
		/// Reads the base definition under /top/roottag. Path names starting with "@" become fixed
		/// type 0 items. Other paths are looked up by XPath, and their text needs at least four ':'
		/// fields: shortname, unused, title, and '/'-separated flags. A path that is not found is
		/// skipped.
		/// </summary>
		public XdbPathInfo GetPathInfo(string co,string fname,string[] paths)
		{
			XdbPathInfo xpi = new XdbPathInfo();

			string fnm = m_dn + "\\" + co + "\\base\\" + fname + ".xml";
			XmlDocument xdoc;
			if (File.Exists(fnm)) {
				xdoc = new XmlDocument();
				xdoc.Load(fnm);
				string rtag = GetRootTag(co,fname);
				XmlNode roNode = xdoc.SelectSingleNode("/top/" + rtag);
				if (roNode != null) {
					if (paths != null) {
						for (int i = 0;i < paths.Length;i++) {
							if (paths[i] != "" && paths[i].Substring(0,1) == "@") {
								XdbPathItem xpif = new XdbPathItem();
								xpif.name = paths[i];
								xpif.shortname = "";
								xpif.type = 0;		// 固定
								xpif.title = "";
								xpi.Items.Add(xpif);
							}
							else {
								XmlNode aNode = roNode.SelectSingleNode(paths[i]);
								if (aNode != null && aNode.InnerText != "") {
									string[] apts = aNode.InnerText.Split(':');
									XdbPathItem xpif = new XdbPathItem();
									xpif.name = paths[i];
									xpif.shortname = apts[0];
									xpif.type = 1;	// xml定義
									xpif.title = apts[2];
									string[] mecs = apts[3].Split('/'); 
									for (int mt = 0;mt < mecs.Length;mt++) {
										if (mecs[mt] == "Mult") {
											xpif.mult = 1;
										}
										else
										if (mecs[mt] == "uniq") {
											xpif.uniq = 1;
										}
									}
									xpi.Items.Add(xpif);
								}
							}
						}
					}
					else {
						// With no paths, every leaf is described, preceded by @system, @filter and
						// @id as type 1 items when any leaf exists. Leaf fields shift by one
						// because each entry starts with its path: "name:nm:1:Title:Mult/uniq"
						// gives shortname "nm", title "Title", mult 1 and uniq 1.
						ArrayList pp = new ArrayList();
						GetPathData(pp,roNode,"");
						if (pp.Count > 0) {
							XdbPathItem xpif = new XdbPathItem();
							xpif.name = "@system";
							xpif.shortname = "";
							xpif.type = 1;	// xml定義
							xpif.title = "";
							xpi.Items.Add(xpif);
	
							xpif = new XdbPathItem();
							xpif.name = "@filter";
							xpif.shortname = "";
							xpif.type = 1;	// xml定義
							xpif.title = "";
							xpi.Items.Add(xpif);

							xpif = new XdbPathItem();
							xpif.name = "@id";
							xpif.shortname = "";
							xpif.type = 1;	// xml定義
							xpif.title = "";
							xpi.Items.Add(xpif);
						}
						for (int i = 0;i < pp.Count;i++) {
							string ap = (string)pp[i];
							string[] apts = ap.Split(':');
							XdbPathItem xpif = new XdbPathItem();
							xpif.name = apts[0];
							xpif.shortname = apts[1];
							xpif.type = 1;	// xml定義
							xpif.title = apts[3];
							string[] mecs = apts[4].Split('/'); 
							for (int mt = 0;mt < mecs.Length;mt++) {
								if (mecs[mt] == "Mult") {
									xpif.mult = 1;
								}
								else
								if (mecs[mt] == "uniq") {
									xpif.uniq = 1;
								}
							}
							xpi.Items.Add(xpif);
						}
					}
				}
			}
			return (xpi);
		}

		public string[][] GetPathInfo(string co,string fname,string[] paths,int mc)
		{
			string[][] mem = null;

			string fnm = m_dn + "\\" + co + "\\base\\" + fname + ".xml";
			XmlDocument xdoc;
			if (File.Exists(fnm)) {
				xdoc = new XmlDocument();
				xdoc.Load(fnm);
				string rtag = GetRootTag(co,fname);
				XmlNode roNode = xdoc.SelectSingleNode("/top/" + rtag);
				if (roNode != null) {
					if (paths != null) {
						mem = new string[paths.Length][];
						for (int i = 0;i < paths.Length;i++) {
							mem[i] = null;
							if (paths[i] != "" && paths[i].Substring(0,1) == "@") {
								mem[i] = (paths[i] + "::System::Single").Split(':');
							}
							else {
								XmlNode aNode = roNode.SelectSingleNode(paths[i]);
								if (aNode != null && aNode.InnerText != "") {
									string yen = paths[i] + ":" + aNode.InnerText;
									mem[i] = yen.Split(':');
								}
							}
						}
					}
					else {
						ArrayList pp = new ArrayList();
						GetPathData(pp,roNode,"");
						if (pp.Count > 0) {
							mem = new string[pp.Count +3][];
							mem[0] = ("@system::System::Single").Split(':');
							mem[1] = ("@filter::System::Single").Split(':');
							mem[2] = ("@id::System::Single").Split(':');
							for (int i = 0;i < pp.Count;i++) {
								string ap = (string)pp[i];
								mem[i + 3] = ap.Split(':');
							}
						}
					}
				}
			}
			return (mem);
		}

	}
}
