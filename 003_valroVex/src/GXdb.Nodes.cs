/*
 * Converts caller XML records into the shape of the template in m_baseNode, stores and deletes
 * them through the memory base, and reads them back as template-shaped XML. The write calls
 * (AddNode, UpdNode, DelNode) hold lock 2 while they reshape input with GetLXmlNodes, assign ids
 * and pass each record to SetDataToArray and UpdateKey or DeleteKey; AddNode and UpdNode then
 * commit once GetUpdCount reaches autocommit. The read calls hold lock 0 and find record numbers
 * either by scanning every memory-base slot or through a key table (GetHTable, GetKeyAr), then
 * rebuild output with GetRXmlNode. Stored text not held in memory is read in pages of mdiv records
 * into the shared m_lar list, and callers pass a page number (om) by ref so a page is only
 * reloaded when it changes.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using System.Text;

using System.Security.Cryptography;

using quaneTro;

namespace valroVex
{
	public partial class GXdb
	{
		/// <summary>
		/// Writes one template child. If cNode holds text rather than markup, the text before ':'
		/// names the output element, and the value is the escaped text of bNode's child with
		/// cNode's name, with WriteAttribute given that child. For example, template
		/// &lt;nm&gt;name:str&lt;/nm&gt; and data &lt;nm&gt;x&amp;y&lt;/nm&gt; give
		/// &lt;name&gt;x&amp;amp;y&lt;/name&gt;. If the data child is missing, an empty element is
		/// written. Markup content recurses into the template children using the matching data
		/// child, and writes nothing when that child is absent. An empty template child writes
		/// nothing, and ppath is only passed down.
		/// </summary>
		public void WriteChildData(WsString ws,XmlNode cNode,XmlNode bNode,string ppath)
		{

			if(cNode.InnerXml!="") {
				// The first character tells text from markup: InnerXml starting with '<' means the
				// template child has element children.
				if(cNode.InnerXml.Substring(0,1)!="<") {
					string[] ss	= cNode.InnerText.Split(':');
					XmlNode pNode	= bNode.SelectSingleNode(cNode.Name);
					if(pNode!=null) {
						ws.Write("<" +ss[0]);
						this.WriteAttribute(ws,pNode);
						ws.Write(">");
						ws.Write(System.Security.SecurityElement.Escape(pNode.InnerText));
						ws.Write("</" +ss[0] +">");
					}
					else {
						ws.Write("<" +ss[0] +"></" +ss[0] +">");
					}
				}
				else {
					XmlNode pNode	= bNode.SelectSingleNode(cNode.Name);
					if(pNode!=null) {
						int	i;
						for(i=0;i<cNode.ChildNodes.Count;i++) {
							WriteChildData(ws,cNode.ChildNodes[i],pNode,ppath);
						}
					}
				}
			}
		}

		/// <summary>
		/// Wraps one data record in &lt;data&gt; carrying the record's own attributes, such as id,
		/// and emits the fields in template order, so fields absent from the template are dropped.
		/// </summary>
		public void GetLXmlNodes(WsString ws,XmlNode pNode,XmlNode bNode)
		{
			ws.Write("<data");
			this.WriteAttribute(ws,pNode);
			ws.Write(">");
			int i;
			for(i=0;i<bNode.ChildNodes.Count;i++) {
				WriteChildData(ws,bNode.ChildNodes[i],pNode,bNode.ChildNodes[i].Name);
			}
			ws.Write("</data>");
		}

		/// <summary>
		/// Both strings are wrapped in &lt;top&gt; so they parse even when they hold several
		/// sibling records. The template record is the first child of the template, and each
		/// top-level input record becomes one &lt;data&gt; element in the returned string.
		/// </summary>
		public string GetLXmlNodes(string dat)
		{
			WsString	ws	= new WsString();
			XmlDocument	xdoc	= new XmlDocument();
			xdoc.LoadXml("<top>" +this.m_baseNode.InnerXml +"</top>");
			XmlNode	bNode	= xdoc.SelectSingleNode("/top");

			XmlDocument	xdoc1	= new XmlDocument();
			xdoc1.LoadXml("<top>" +dat +"</top>");
			XmlNode	dNode	= xdoc1.SelectSingleNode("/top");

			int	i;
			for(i=0;i<dNode.ChildNodes.Count;i++) {
				GetLXmlNodes(ws,dNode.ChildNodes[i],bNode.FirstChild);
			}
			string	r	= ws.GetString();
			return(r);
		}
		/// <summary>
		/// Every record gets a fresh id from GetNewId, and any id the caller supplied is
		/// overwritten. The finally block releases lock 2 even if parsing or conversion throws.
		/// </summary>
		public int AddNode(string dat,Hashtable sht)
		{
			MemLock(2);
			try {
			this.OpenTFileBase();
			string ndat	= GetLXmlNodes(dat);

			XmlDocument	xdoc	= new XmlDocument();
			xdoc.LoadXml("<top>" +ndat +"</top>");
			XmlNode pNode = xdoc.SelectSingleNode("top");

			int i;
			for(i=0;i<pNode.ChildNodes.Count;i++) {
				XmlNode	p1Node		= pNode.ChildNodes[i];
				XmlAttribute attr	= p1Node.Attributes["id"];
				if(attr==null) {
					attr	= xdoc.CreateAttribute("id");
					p1Node.Attributes.Append(attr);
				}
				attr.Value	= this.GetNewId().ToString();
				// upd = 1 marks the record as changed, and txt carries the whole converted <data>
				// element.
				MemInfo	mi	= new MemInfo();
				mi.id		= Convert.ToInt32(attr.Value);
				mi.upd		= (int)1;
				mi.txt		= p1Node.OuterXml;

				this.SetDataToArray(1,mi.id,mi);
				// The old-text argument is null here, whereas UpdNode passes the record's previous
				// XML in this position.
				this.UpdateKey(mi,0,null,(string[][])null,null);
			}
			// Below the autocommit threshold, changes are only staged, and a later call commits
			// them.
			if(this.GetUpdCount()>=autocommit) {
				CommitFunc(sht);
			}
			}
			finally {
				MemUnLock(2);
			}
			return(nextid-1);
		}
		/// <summary>
		/// Records without an id, or with an empty id, are stored as new under a fresh id.
		/// Otherwise the existing record is replaced in place. For example, id="7" reads record 7,
		/// fetches its current XML into oxml, and hands both the old and new text to UpdateKey. A
		/// non-numeric id makes Convert.ToInt32 throw, and the finally still releases the lock.
		/// </summary>
		public int UpdNode(string dat,Hashtable sht)
		{
			MemLock(2);
			try {
			this.OpenTFileBase();
			string ndat	= GetLXmlNodes(dat);

			XmlDocument	xdoc	= new XmlDocument();
			xdoc.LoadXml("<top>" +ndat +"</top>");
			XmlNode pNode = xdoc.SelectSingleNode("top");

			int i;
			for(i=0;i<pNode.ChildNodes.Count;i++) {
				string	oxml	= null;
				XmlNode	p1Node		= pNode.ChildNodes[i];
				XmlAttribute attr	= p1Node.Attributes["id"];
				if(attr==null) {
					attr	= xdoc.CreateAttribute("id");
					p1Node.Attributes.Append(attr);
					attr.Value	= this.GetNewId().ToString();
				}
				else if(attr.Value=="") {
					attr.Value	= this.GetNewId().ToString();
				}
				else {
					int	no	= Convert.ToInt32(attr.Value);
					MemInfo	mi	= (MemInfo)this.GetDataToArray(1,no);
					// om = -1 forces GetOuterXml to load the page if the old text is not in
					// memory.
					int	om	= -1;
					oxml	= this.GetOuterXml(mi,no,ref om);
				}

				MemInfo	omi	= new MemInfo();
				omi.id		= Convert.ToInt32(attr.Value);
				omi.upd		= (int)1;
				omi.txt		= p1Node.OuterXml;

				this.SetDataToArray(1,omi.id,omi);
				this.UpdateKey(omi,0,oxml,(string[][])null,null);
			}
			if(this.GetUpdCount()>=autocommit) {
				CommitFunc(sht);
			}
			}
			finally {
				MemUnLock(2);
			}
			return(nextid-1);
		}
		/// <summary>
		/// Only records with a non-empty id are deleted, and others are silently skipped. The key
		/// entries are removed before the memory-base entry. No commit threshold is checked here,
		/// and the return value is 0 in every case.
		/// </summary>
		public int DelNode(string dat)
		{
			MemLock(2);
			try {
			this.OpenTFileBase();
			string ndat	= GetLXmlNodes(dat);

			XmlDocument	xdoc	= new XmlDocument();
			xdoc.LoadXml("<top>" +ndat +"</top>");
			XmlNode	pNode = xdoc.SelectSingleNode("top");
			int	i;
			for(i=0;i<pNode.ChildNodes.Count;i++) {
				XmlNode	p1Node		= pNode.ChildNodes[i];
				XmlAttribute attr	= p1Node.Attributes["id"];
				if(attr!=null && attr.Value!="") {
					int no			= Convert.ToInt32(attr.Value);
					MemInfo	mi	= (MemInfo)this.GetDataToArray(1,no);
					this.DeleteKey(mi,0);
					this.DeleteDataToArray(no);
				}
			}
			}
			finally {
				MemUnLock(2);
			}
			return(0);
		}
		/// <summary>
		/// Replaces m_lar with page m of the stored data: dataM.xml read one line per record in
		/// text mode, or dataM.bdt in binary mode. For example, m = 3 reads "data3.xml" under
		/// m_dn\m_co\m_table. A missing file leaves m_lar empty.
		/// </summary>
		public void GetMDivData(int m)
		{
			m_lar.Clear();
			if(this.m_binary==0) {
				string	ff = this.m_dn +"\\" +this.m_co +"\\" +this.m_table +"\\data" +m.ToString() +".xml";
				if(File.Exists(ff)) {
					StreamReader	sr	= new StreamReader(ff,enc);
					string	ll	= sr.ReadLine();
					while(ll!=null) {
						m_lar.Add(ll);
						ll	= sr.ReadLine();
					}
					sr.Close();
				}
			}
			else {
				string	ff	= this.m_dn +"\\" +this.m_co +"\\" +this.m_table +"\\data" +m.ToString() +".bdt";
				if(File.Exists(ff)) {
					FileStream	fs	= new FileStream(ff,FileMode.Open,FileAccess.Read);
					byte[]	lb		= new byte[2];
					int	npos = 0;
					// Each binary record is a 2-byte length read by ByteFunc.SubShort followed by
					// that many bytes, so npos advances by 2 + len until it reaches the file
					// length.
					for(npos=0;npos<fs.Length;) {
						fs.Read(lb,0,2);
						npos	+= 2;
						int	len		= ByteFunc.SubShort(lb,0);
						byte[]	buf	= new byte[len];
						fs.Read(buf,0,len);
						npos	+= len;
						m_lar.Add(buf);
					}
					fs.Close();
				}
			}
		}
		/// <summary>
		/// When m_mem is nonzero, the in-memory text is returned as is. Otherwise non-empty pending
		/// text wins, and only then is the page file read. For example, with mdiv = 1000 and i =
		/// 2345 the code loads page 2 (skipped if om is already 2) and returns entry 345.
		/// </summary>
		public string GetOuterXml(MemInfo mi,int i,ref int om)
		{
			string	ss	= "";
			if(this.m_mem==0) {
				if(mi.txt!="") {
					ss = mi.txt;
				}
				else {
					int	m	= i/mdiv;
					if(m!=om) {
						GetMDivData(m);
						om	= m;
					}
					ss	= (string)m_lar[i%mdiv];
				}
			}
			else {
				ss = mi.txt;
			}
			return(ss);
		}
		/// <summary>
		/// Same paging as the text overload. Entries read from disk are split into fields by
		/// ReadLineData using paths, while in-memory dat is returned unfiltered.
		/// </summary>
		public string[] GetOuterXml(BinaryInfo bi,int i,string[][] paths,ref int om)
		{
			string[]	ss	= null;
			if(this.m_mem==0) {
				if(bi.dat!=null) {
					ss = bi.dat;
				}
				else {
					int	m	= i/mdiv;
					if(m!=om) {
						GetMDivData(m);
						om	= m;
					}
					byte[]	bb	= (byte[])m_lar[i%mdiv];
					ss	= ReadLineData(bb,paths);
				}
			}
			else {
				ss = bi.dat;
			}
			return(ss);
		}
		/// <summary>
		/// Always reads the stored copy from the page files, regardless of any in-memory text on
		/// the record.
		/// </summary>
		public string GetHDXml(MemInfo mi,int i,ref int om)
		{
			string	ss	= "";
			int	m	= i/mdiv;
			if(m!=om) {
				GetMDivData(m);
				om	= m;
			}
			ss	= (string)m_lar[i%mdiv];
			return(ss);
		}
		/// <summary>
		/// Binary counterpart that decodes the stored entry with no path filter.
		/// </summary>
		public string[] GetHDXml(BinaryInfo bi,int i,ref int om)
		{
			string[]	ss	= null;
			int	m	= i/mdiv;
			if(m!=om) {
				GetMDivData(m);
				om	= m;
			}
			byte[]	bb	= (byte[])m_lar[i%mdiv];
			ss	= ReadLineData(bb,null);
			return(ss);
		}
		/// <summary>
		/// m_mkey is a comma list of "tag:..." entries, and the position of the first entry whose
		/// tag matches indexes m_keyindex. For example, "code:x,name:y" with tag "name" returns
		/// m_keyindex[1]. Returns null when there is no match, when the array is null, or when
		/// m_mkey is empty.
		/// </summary>
		public KeyIndex GetKeyIndex(string tag)
		{
			if(this.m_keyindex!=null && this.m_mkey!="") {
				string	dat	= this.m_mkey;
				string[]	kkk	= dat.Split(',');
				int	j;
				for(j=0;j<kkk.Length;j++) {
					string[]	v	= kkk[j].Split(':');
					if(v[0]==tag) {
						return(this.m_keyindex[j]);
					}
				}
			}
			return(null);
		}
		/// <summary>
		/// Same lookup over m_mkey, indexing m_keydoc.
		/// </summary>
		public KeyDoc GetKeyDoc(string tag)
		{
			if(this.m_keydoc!=null && this.m_mkey!="") {
				string	dat	= this.m_mkey;
				string[]	kkk	= dat.Split(',');
				int	j;
				for(j=0;j<kkk.Length;j++) {
					string[]	v	= kkk[j].Split(':');
					if(v[0]==tag) {
						return(this.m_keydoc[j]);
					}
				}
			}
			return(null);
		}
		/// <summary>
		/// Same lookup over m_mkey, indexing the hash tables in m_hkey.
		/// </summary>
		public HTable GetHTable(string tag)
		{
			if(this.m_hkey!=null && this.m_mkey!="") {
				string	dat	= this.m_mkey;
				string[]	kkk	= dat.Split(',');
				int	j;
				for(j=0;j<kkk.Length;j++) {
					string[]	v	= kkk[j].Split(':');
					if(v[0]==tag) {
						return(this.m_hkey[j]);
					}
				}
			}
			return(null);
		}
		/// <summary>
		/// Returns the bytes of bucket gno, taken from the KyRec that is first in that bucket: its
		/// cached buf if present, otherwise bytes pos to epos read from the key file. Returns null
		/// for a negative gno, a gno past the last bucket, or a missing file, which GetKeyAr uses
		/// to end its scan.
		/// </summary>
		public byte[] GetChildData(string fname,HTable ht,int gno)
		{
			byte[] r	= null;
			if(gno<0) {
				return(r);
			}
			if(gno<ht.hsidx.Count) {
				HTable.HTableObj	h	= (HTable.HTableObj)ht.hsidx[gno];
				KyRec	k01	= (KyRec)h.objs[0];
				if(k01.buf!=null) {
					return(k01.buf);
				}
				if(File.Exists(fname)) {
					FileStream	fs	= new FileStream(fname, FileMode.Open);
					if(fs!=null) {
						r	= new byte[k01.epos-k01.pos];
						fs.Seek(k01.pos,SeekOrigin.Begin);
						fs.Read(r,0,r.Length);
						fs.Close();
					}
				}
			}
			return(r);
		}
		/// <summary>
		/// Like GetChildData, but stores the read bytes in k01.buf so later calls skip the file.
		/// gno is not range-checked, so the caller must pass an existing bucket index.
		/// </summary>
		public KyRec GetChildRec(string fname,HTable ht,int gno)
		{
			HTable.HTableObj	h	= (HTable.HTableObj)ht.hsidx[gno];
			KyRec	k01	= (KyRec)h.objs[0];
			if(k01.buf==null && File.Exists(fname)) {
				FileStream	fs	= new FileStream(fname, FileMode.Open);
				if(fs!=null) {
					k01.buf	= new byte[k01.epos-k01.pos];
					fs.Seek(k01.pos,SeekOrigin.Begin);
					fs.Read(k01.buf,0,k01.buf.Length);
					fs.Close();
				}
			}
			return(k01);
		}

		public byte[] GetKeyMap(HTable ht,string tag,string dat)
		{
			// Allocates one bit per memory-base slot. For example, 20 slots give (19)/8+1 = 3
			// zeroed bytes.
			int	max		= MemBaseCount(0);
			byte[]	bb	= new byte[(max-1)/8+1];
			return bb;
		}
		/// <summary>
		/// Collects record numbers for key value dat from key{tag}.xml, with '/' in the tag turned
		/// into '-' (tag "a/b" gives "keya-b.xml"). GetHsKeyNo picks a starting bucket from the
		/// whole value, or from the prefix before the first '*' or '?'. Buckets are then read
		/// forward until one is unavailable or a matching run ends.
		/// </summary>
		public ArrayList GetKeyAr(HTable ht,string tag,string dat)
		{
			string fname	= this.m_dn +"\\" +this.m_co +"\\" +this.m_table +"\\key" +tag.Replace('/','-') +".xml";

			ArrayList	ar	= new ArrayList();

			int	i,ssii,eend	= -2;
			int	ret	= -1,nno= -1;
			int	sskey	= dat.IndexOfAny("*?".ToCharArray());
			if(sskey==-1) {
				ret	= ht.GetHsKeyNo(dat,ref eend,1);
				if(ret>-1) {
					nno	= eend;
				}
				else if(ret==-2) {
					nno	= eend;
				}
				else if(ret==-1) {
					nno = -1;
					if(ht.hsidx.Count>0) {
						nno	= ht.hsidx.Count-1;
					}
					else {
						return(null);
					}
				}
			}
			else {
				string	key1	= dat.Substring(0,sskey);
				ret	= ht.GetHsKeyNo(key1,ref eend,1);
				if(ret>-1) {
					nno	= eend;
				}
				else if(ret==-2) {
					nno	= eend;
				}
			}
			Regcmp	regc	= new Regcmp();
			for(i=nno+1;i<ht.hsidx.Count;i++) {
				HTable.HTableObj	ho	= (HTable.HTableObj)ht.hsidx[i];
				ret	= regc.miRegcmp(dat,ho.key);
				if(ret==-1) {
					i	= ht.hsidx.Count;
				}
			}
			int	abc	= 0;
			// abc is the stop flag, set when a bucket cannot be read or once matches have been
			// passed.
			for(ssii=0;abc==0;) {
				byte[]	bbb	= this.GetChildData(fname,ht,nno);
				if(bbb!=null) {
					MemoryStream	ms	= new MemoryStream(bbb);
					StreamReader	sfr	= new StreamReader(ms,enc);
					int	sky			= -1;
					string	xdat	= sfr.ReadLine();
					while(xdat!=null) {
						// Each key line starts with <dat>key</dat>, and offset 5 is the length of
						// "<dat>".
						int	ep		= xdat.IndexOf("</dat>");
						string	key	= xdat.Substring(5,ep-5);
						if(ht.RegCmp(dat,key)==0) {
							sky	= 0;
							string	nlin	= GetDataFromXml("no",xdat);
							if(nlin!=null) {
								// The line's "no" value is a comma list of record numbers.
								// Unparsable entries stay -1 and are dropped, and duplicates are
								// skipped by the IndexOf check.
								string[] nolar	= nlin.Split(',');
								for(i=0;i<nolar.Length;i++) {
									int	nono	= -1;
									try{
										nono	= Convert.ToInt32(nolar[i]);
									}
									catch{}
									if(nono>-1 && ar.IndexOf(nono)==-1) {
										ar.Add(nono);
									}
								}
							}
						}
						else if(sky==0) {
							// Once a run of matches has begun, the first non-matching line ends
							// the scan, so matching keys are expected to sit together.
							abc	= 1;
						}
						xdat	= sfr.ReadLine();
					}
					sfr.Close();
					ms.Close();
				}
				else {
					abc	= 1;		//抜ける
				}
				nno	++;
			}
			return(ar);
		}
		/// <summary>
		/// Reads one text line from m_txts at byte position pos through LineFile. Returns null if
		/// the open fails.
		/// </summary>
		public string ReadLineFromBuffer(int pos)
		{
			string	xdat	= null;
			LineFile	lf	= new LineFile();
			if(lf.Open(this.m_txts,enc)) {
				lf.Seek(pos,SeekOrigin.Begin);
				xdat	= lf.ReadLine();
				lf.Close();
			}
			return(xdat);
		}
		/// <summary>
		/// Reads one record at pos in m_txts using the same 2-byte-length framing as the .bdt page
		/// files, and splits it with ReadLineData.
		/// </summary>
		public string[] ReadDataFromBuffer(int pos)
		{
			byte[]	lb	= new byte[2];
			this.m_txts.Seek(pos,SeekOrigin.Begin);
			this.m_txts.Read(lb,0,2);
			int	len		= ByteFunc.SubShort(lb,0);
			byte[]	bb	= new byte[len];
			this.m_txts.Read(bb,0,len);
			string[]	dat	= ReadLineData(bb,null);
			return(dat);
		}
		
		/// <summary>
		/// A memory-base entry holds the id in bytes 0–3, the upd flag in bytes 4–7, and, when upd
		/// is 1, the position of the record's text in m_txts in bytes 8–11, where -1 means none.
		/// Text mode returns a MemInfo and binary mode a BinaryInfo, so callers must cast to match
		/// m_binary.
		/// </summary>
		public object GetDataToArray(int rw,int no)
		{
			if(m_binary==0) {
				byte[]	mb	= this.GetMemBase(rw,no);
				MemInfo	mi	= new MemInfo();
				mi.id	= ByteFunc.SubInt(mb,0);
				mi.upd	= ByteFunc.SubInt(mb,4);
				if(mi.upd==1) {
					int	pos	= ByteFunc.SubInt(mb,8);
					if(pos>-1) {
						mi.txt	= this.ReadLineFromBuffer(pos);
					}
				}
				return((object)mi);
			}

			byte[]	bmb	= this.GetMemBase(rw,no);
			BinaryInfo	bi	= new BinaryInfo();
			bi.id	= ByteFunc.SubInt(bmb,0);
			bi.upd	= ByteFunc.SubInt(bmb,4);
			if(bi.upd==1) {
				int	pos	= ByteFunc.SubInt(bmb,8);
				if(pos>-1) {
					bi.dat	= this.ReadDataFromBuffer(pos);
				}
			}
			return((object)bi);
		}

		/// <summary>
		/// Fills each element of the template record from the stored record. Template text
		/// "name:type" names the stored element, matching what WriteChildData wrote. Type "node"
		/// copies inner markup and any other type copies text. A missing stored element clears the
		/// field. Template elements with empty text are left alone and are not recursed into. The
		/// text must contain ':', since sss[1] is read.
		/// </summary>
		public void SetRXmlNode(XmlNode tNode,XmlNode dNode)
		{
			for(int i=0;i<tNode.ChildNodes.Count;i++) {
				if(tNode.ChildNodes[i].NodeType==XmlNodeType.Element) {
					if(tNode.ChildNodes[i].InnerText!="") {
						string[]	sss	= tNode.ChildNodes[i].InnerText.Split(':');
						XmlNode 	sNode	= dNode.SelectSingleNode(sss[0]);
						if(sNode!=null) {
							if(sss[1]=="node") {
								tNode.ChildNodes[i].InnerXml	= sNode.InnerXml;
							}
							else {
								tNode.ChildNodes[i].InnerText	= sNode.InnerText;
							}
						}
						else {
							tNode.ChildNodes[i].InnerText	= "";
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds a stored record in template shape, on a fresh parse of basexml so the template
		/// itself is not changed. The stored id is copied onto the template's id attribute only
		/// when both have one.
		/// </summary>
		public string GetRXmlNode(string xdat,string basexml)
		{
			string	nbase	= basexml;
			XmlDocument	xdbase	= new XmlDocument();
			xdbase.LoadXml("<top>" +nbase +"</top>");
			XmlNode	nNode	= xdbase.SelectSingleNode("/top");

			XmlDocument	xddat	= new XmlDocument();
			xddat.LoadXml("<top>" +xdat +"</top>");
			XmlNode	dNode	= xddat.SelectSingleNode("/top");

			XmlAttribute	oAttr	= nNode.FirstChild.Attributes["id"];
			XmlAttribute	iAttr	= dNode.FirstChild.Attributes["id"];

			if(oAttr!=null && iAttr!=null) {
				oAttr.Value	= iAttr.Value;
			}
			this.SetRXmlNode(nNode.FirstChild,dNode.FirstChild);
			return(nNode.InnerXml);
		}
		/// <summary>
		/// Counts memory-base slots in region 0, including slots whose number is -1.
		/// </summary>
		public int GetCount()
		{
			int	max		= this.MemBaseCount(0);
			return(max);
		}

		/// <summary>
		/// An empty gval matches only an empty dat. Otherwise both are split by sp, and the result
		/// is 0 if any pair satisfies miRegcmp, else -1. For example, dat "a\tb" and gval "x\tb"
		/// match on the pair ("b","b") when miRegcmp returns 0 for it.
		/// </summary>
		public int RegcmpArray(Regcmp reg,string dat,string gval,char sp)
		{
			if(gval=="") {
				if(dat=="") {
					return(0);
				}
			}
			else {
				string[]	dats	= dat.Split(sp);
				string[]	gvar	= gval.Split(sp);
				int	x,y;
				for(x=0;x<dats.Length;x++) {
					for(y=0;y<gvar.Length;y++) {
						if(reg.miRegcmp(dats[x],gvar[y])==0) {
							return(0);
						}
					}
				}
			}
			return(-1);
		}
		/// <summary>
		/// Recursively blanks every non-element child, keeping the element structure and
		/// attributes.
		/// </summary>
		public void ClearInnerNode(XmlNode fNode)
		{
			for(int i=0;i<fNode.ChildNodes.Count;i++) {
				if(fNode.ChildNodes[i].NodeType==XmlNodeType.Element) {
					ClearInnerNode(fNode.ChildNodes[i]);
				}
				else {
					fNode.ChildNodes[i].InnerText	= "";
				}
			}
		}
		/// <summary>
		/// flg 0 returns an empty skeleton of the template, and any other flg returns it with its
		/// contents. Both work on a copy of m_baseNode.
		/// </summary>
		public string GetBaseNode(int flg)
		{
			XmlDocument	xdboo	= new XmlDocument();
			xdboo.LoadXml("<top>" +m_baseNode.InnerXml +"</top>");
			XmlNode		nNode	= xdboo.SelectSingleNode("/top");
			if(flg==0) {
				ClearInnerNode(nNode);
			}
			return(nNode.InnerXml);
		}
		public string[] GetBaseData()
		{
			XmlDocument	xdboo	= new XmlDocument();
			xdboo.LoadXml("<top>" +m_baseNode.InnerXml +"</top>");
			XmlNode		nNode	= xdboo.SelectSingleNode("/top");
			// The size is the number of template fields plus 3. For example, 5 fields give 8 empty
			// strings.
			string[]	narr	= new string[nNode.FirstChild.ChildNodes.Count+3];

			int	i;
			for(i=0;i<narr.Length;i++) {
				narr[i]	= "";
			}
			return(narr);
		}

		/// <summary>
		/// Appends ar1's items to ar, keeping duplicates. A null ar1 adds nothing.
		/// </summary>
		public void AddArrayList(ArrayList ar,ArrayList ar1)
		{
			if(ar1!=null) {
				int		ssii;
				for(ssii=0;ssii<ar1.Count;ssii++) {
					ar.Add(ar1[ssii]);
				}
			}
		}
		/// <summary>
		/// Returns the first matching record as template XML, or "" if none. Each exit releases
		/// lock 0 before returning.
		/// </summary>
		public string GetNode(string tag,string dat)
		{
			MemLock(0);
			Regcmp	reg	= new Regcmp();
			MemInfo	mi;
			int om=-1;
			if(tag==null) {
				//	条件からＨＴａｂｌｅｓ作成
				Hashtable	hts	= this.GetHTables(dat);
				if(hts==null) {
					byte[]	xbuf	= null;
					//	テーブル単体での評価(XmlDBで頑張る)
					int	hp;
					// A slot's first 4 bytes are its record number, and only slots with a number
					// above -1 are read.
					for(hp=0;hp<this.MemBaseCount(0);hp++) {
						xbuf	= this.GetMemBase(0,hp);
						int	no	= ByteFunc.SubInt(xbuf,0);
						if(no>-1) {
							mi	= (MemInfo)this.GetDataToArray(0,no);
							string	odat	= GetOuterXml(mi,no,ref om);
							if(odat!="") {
								// CalcLine evaluates the whole condition against the record's
								// stored XML.
								CalcResult	ret	= this.CalcLine(null,reg,odat,dat);
								if(ret.b==true) {
									string	res	= this.GetRXmlNode(odat,this.m_baseNode.InnerXml);
									MemUnLock(0);
									return(res);
								}
							}
						}
					}
				}
			}
			else {
				HTable	hkey	= this.GetHTable(tag);
				if(hkey!=null) {
					ArrayList	har	= null;
					// dat may hold several tab-separated values, and their record numbers are
					// unioned.
					string[]	kar	= dat.Split('\t');
					int	j;
					for(j=0;j<kar.Length;j++) {
						ArrayList	h	= this.GetKeyAr(hkey,tag,kar[j]);
						if(har==null) {
							har	= h;
						}
						else {
							AddArrayList(har,h);
						}
					}
					if(har!=null) {
						// Sorting makes the lowest matching record number the result.
						har.Sort();
						int	i=0;
						if(i<har.Count) {
							int	a	= (int)har[i];
							mi	= (MemInfo)this.GetDataToArray(0,a);
							string	odat	= this.GetOuterXml(mi,a,ref om);
							string	res	= this.GetRXmlNode(odat,this.m_baseNode.InnerXml);
							MemUnLock(0);
							return(res);
						}
					}
				}
				else {
					byte[]	xbuf	= null;
					//	テーブル単体での評価(XmlDBで頑張る)
					int	hp;
					for(hp=0;hp<this.MemBaseCount(0);hp++) {
						xbuf	= this.GetMemBase(0,hp);
						int	no	= ByteFunc.SubInt(xbuf,0);
						if(no>-1) {
							mi	= (MemInfo)this.GetDataToArray(0,no);
							string	odat	= GetOuterXml(mi,no,ref om);
							if(odat!="") {
								// Without a key table, the tag's value is read from the record and
								// compared value by value through RegcmpArray.
								string	lin	= GetDataFromXml(tag,odat);
								if(lin!=null) {
									if(RegcmpArray(reg,dat,lin,'\t')==0) {
										string	res	= this.GetRXmlNode(odat,this.m_baseNode.InnerXml);
										MemUnLock(0);
										return(res);
									}
								}
							}
						}
					}
				}
			}
			MemUnLock(0);
			return("");
		}

		/// <summary>
		/// Like GetNode, but writes every match followed by CRLF. When tag is null, every slot is
		/// scanned with CalcLine. The index path returns records in number order, and a record
		/// reached through two key values appears twice.
		/// </summary>
		public string GetNodes(string tag,string dat)
		{
			MemLock(0);
			Regcmp	reg	= new Regcmp();
			WsString	ws	= new WsString();
			MemInfo	mi;
			int om=-1;
			if(tag==null) {
				Hashtable	hts	= null;
				if(hts==null) {
					byte[]	xbuf	= null;
					//	テーブル単体での評価(XmlDBで頑張る)
					int	hp;
					for(hp=0;hp<this.MemBaseCount(0);hp++) {
						xbuf	= this.GetMemBase(0,hp);
						int	no	= ByteFunc.SubInt(xbuf,0);
						if(no>-1) {
							mi	= (MemInfo)this.GetDataToArray(0,no);
							string	odat	= GetOuterXml(mi,no,ref om);
							if(odat!="") {
								CalcResult	ret	= this.CalcLine(null,reg,odat,dat);
								if(ret.b==true) {
									string	res	= this.GetRXmlNode(odat,this.m_baseNode.InnerXml);
									ws.Write(res+"\r\n");
								}
							}
						}
					}
				}
			}
			else {
				HTable	hkey	= this.GetHTable(tag);
				if(hkey!=null) {
					ArrayList	har	= null;
					string[]	kar	= dat.Split('\t');
					int	j;
					for(j=0;j<kar.Length;j++) {
						ArrayList	h	= this.GetKeyAr(hkey,tag,kar[j]);
						if(har==null) {
							har	= h;
						}
						else {
							AddArrayList(har,h);
						}
					}
					if(har!=null) {
						har.Sort();
						int	i;
						for(i=0;i<har.Count;i++) {
							int	a	= (int)har[i];
							mi	= (MemInfo)this.GetDataToArray(0,a);
							string	odat	= GetOuterXml(mi,a,ref om);
							string	res	= this.GetRXmlNode(odat,this.m_baseNode.InnerXml);
							ws.Write(res+"\r\n");
						}
					}
				}
				else {
					byte[]	xbuf	= null;
					//	テーブル単体での評価(XmlDBで頑張る)
					int	hp;
					for(hp=0;hp<this.MemBaseCount(0);hp++) {
						xbuf	= this.GetMemBase(0,hp);
						int	no	= ByteFunc.SubInt(xbuf,0);
						if(no>-1) {
							mi	= (MemInfo)this.GetDataToArray(0,no);
							string	odat	= GetOuterXml(mi,no,ref om);
							if(odat!="") {
								string	lin	= GetDataFromXml(tag,odat);
								if(lin!=null) {
									if(RegcmpArray(reg,dat,lin,'\t')==0) {
										string	res	= this.GetRXmlNode(odat,this.m_baseNode.InnerXml);
										ws.Write(res+"\r\n");
									}
								}
							}
						}
					}
				}
			}
			MemUnLock(0);
			string	ss	= ws.GetString();
			return(ss);
		}
		/// <summary>
		/// Sets bit i for each occupied slot i, so bits follow slot positions rather than record
		/// numbers. An empty base still gets one byte, because (0-1)/8+1 = 1 in integer division.
		/// </summary>
		public byte[] GetAllMap()
		{
			MemLock(0);
			int	i;
			int	max		= this.MemBaseCount(0);
			byte[]	bb	= new byte[(max-1)/8+1];
			ByteFunc	bf	= new ByteFunc();
			byte[]	mb	= null;
			for(i=0;i<this.MemBaseCount(0);i++) {
				mb			= this.GetMemBase(0,i);
				int	no	= ByteFunc.SubInt(mb,0);
				if(no>-1) {
					bf.bm_set(bb,i);
				}
			}
			MemUnLock(0);
			return(bb);
		}
		/// <summary>
		/// Returns the record numbers of occupied slots in slot order, or null rather than an empty
		/// array when there are none.
		/// </summary>
		public int[] GetAllNos()
		{
			MemLock(0);
			ArrayList	ar	= new ArrayList();
			ByteFunc	bf	= new ByteFunc();
			byte[]	mb		= null;
			int	i;
			for(i=0;i<this.MemBaseCount(0);i++) {
				mb			= this.GetMemBase(0,i);
				int	no	= ByteFunc.SubInt(mb,0);
				if(no>-1) {
					ar.Add(no);
				}
			}
			int[]	nos	= null;
			if(ar.Count>0) {
				nos	= new int[ar.Count];
				for(i=0;i<ar.Count;i++) {
					nos[i]	= (int)ar[i];
				}
			}
			MemUnLock(0);
			return(nos);
		}

		/// <summary>
		/// Maps each field named in a condition to its key table. Every comparison operator is
		/// first reduced to '=', and each field name is the text after the last '(' or space before
		/// an '='. For example, "(code.eq.5 and name.ge.x)" yields "code" and "name". Returns null
		/// if any field lacks a table, and Hashtable.Add throws if a field appears twice.
		/// </summary>
		public Hashtable GetHTables(string dat)
		{
			Hashtable	hts	= new Hashtable();
			char[]	spt	= "( ".ToCharArray();
			int	sspt;
			dat	= dat.Replace(".eq.","=");
			dat	= dat.Replace(".ge.","=");
			dat	= dat.Replace(".gt.","=");
			dat	= dat.Replace(".le.","=");
			dat	= dat.Replace(".lt.","=");
			dat	= dat.Replace(".ne.","=");

			string[] ddd	= dat.Split('=');
			int	i;
			for(i=0;i<ddd.Length-1;i++) {
				sspt	= ddd[i].LastIndexOfAny(spt);
				string	key	= ddd[i].Substring(sspt+1);
				HTable	h	= this.GetHTable(key);
				if(h!=null) {
					hts.Add(key,h);
				}
				else {
					return(null);
				}
			}
			return(hts);
		}
		/// <summary>
		/// Same field extraction as GetHTables, mapping each field to its KeyDoc.
		/// </summary>
		public Hashtable GetKeyDocs(string dat)
		{
			Hashtable	hts	= new Hashtable();
			char[]	spt	= "( ".ToCharArray();
			int	sspt;
			dat	= dat.Replace(".eq.","=");
			dat	= dat.Replace(".ge.","=");
			dat	= dat.Replace(".gt.","=");
			dat	= dat.Replace(".le.","=");
			dat	= dat.Replace(".lt.","=");
			dat	= dat.Replace(".ne.","=");

			string[] ddd	= dat.Split('=');
			int	i;
			for(i=0;i<ddd.Length-1;i++) {
				sspt	= ddd[i].LastIndexOfAny(spt);
				string	key	= ddd[i].Substring(sspt+1);
				KeyDoc	h	= this.GetKeyDoc(key);
				if(h!=null) {
					hts.Add(key,h);
				}
				else {
					return(null);
				}
			}
			return(hts);
		}
		/// <summary>
		/// Resolves the innermost parentheses first by recursing on their contents, storing each
		/// sub-result in car and putting its index in place of the group. For example, "(a=1 or
		/// b=2) and c=3" becomes "0 and c=3". The remaining text is split into " or " branches and
		/// each branch into " and " terms, and cr.b becomes true when any branch's parm is still
		/// true.
		/// </summary>
		public CalcResult CalcLineHTable(ArrayList car,Regcmp reg,Hashtable hts,string dat)
		{
			CalcResult	cr	= new CalcResult();
			if(car==null) {
				car	= new ArrayList();
			}
			int count	= 0;
			while(count==0) {
				int fin	= dat.IndexOf(')');
				if(fin>-1) {
					int str	= dat.LastIndexOf('(',fin);
					string	ssss	= dat.Substring(str+1,fin-str-1);
					CalcResult	cx	= CalcLineHTable(car,reg,hts,ssss);
					int	aad			= car.Add(cx);
					dat			= dat.Substring(0,str) +aad +dat.Substring(fin+1);
				}
				else {
					string[] org	= dat.Replace(" or ","\t").Split('\t');
					cr.b	= false;
					int	oo;
					for(oo=0;oo<org.Length;oo++) {
						bool		parm	= true;
						string[] and	= org[oo].Replace(" and ","\t").Split('\t');
						int	aa;
						for(aa=0;aa<and.Length;aa++) {
							int	i	= and[aa].IndexOf('=');
							if(i>-1) {
								CalcResult	cp	= new CalcResult();
								string[] par	= and[aa].Split('=');
							}
						}
						if(parm) {
							cr.b	= true;
						}
					}
					return(cr);
				}
			}
			return(cr);
		}
	}
}
