/*
 * Loads a disc catalogue directory and answers searches and document requests against it, and can
 * write the same catalogue back out in another layout. Open reads the header file in one of three
 * forms: plain CSV, CSV starting with "D2", or fixed-length binary records. It fills the header
 * strings and ksar with one CdKsInfo per section. ReadContents must then run before ReadKeyList
 * and ReadKeyData, because binary key entries are resolved through each section's posht map, which
 * is filled from the contents records. Searches return bitmaps: KensakuFunc and GetList index the
 * flat m_cdlst that GetCdList builds, while KsMapInfo maps are per section. Document access goes
 * through the single shared m_pd, which each retrieval method opens and closes itself.
 */
using System;
using System.Xml;
using System.Text;
using System.Net.Sockets;
using System.Collections;
using System.IO;
using quaneTro;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices;
using cyviVo;

namespace valroVex
{
    public partial class PCdrom
    {
	public static int TypeDVD = 0;
	public static int TypeCD = 1;
	/// <summary>
	/// Header values filled by Open; both constructors start them as empty strings because GetCdId,
	/// GetCdName and MakeAbstruct concatenate them directly.
	/// </summary>
	public string ver;
	public string hdate;
	public string cdtype;
	public string nnen;
	public string nban;
	public string ban;
        /// <summary>
        /// Record-format selector: Open sets 10 for a D2 header, 0 for a binary header, 20 for an
        /// XML file, and otherwise takes PatReki.GetMVer; MakeAbstruct uses it to choose between
        /// 3-digit and 5-digit length prefixes.
        /// </summary>
        public int m_mver;
        /// <summary>
        /// The /top node of PCdrom.xml, loaded by SetBaseKey; the key name and type lookups return
        /// empty results while it is null.
        /// </summary>
        public XmlNode m_topNode;
        /// <summary>
        /// Total number of contents records across all sections; ReadContents adds to it and Close
        /// resets it to zero.
        /// </summary>
        public int Count;
	/// <summary>
	/// Raw header strings as read by Open; when they are non-empty, MakeAbstruct writes them back
	/// unchanged instead of rebuilding them from hdate and cdtype.
	/// </summary>
	public string o_hdate = "";
	public string o_cdtype = "";
        /// <summary>
        /// One CdKsInfo per header section line, in file order; that order fixes the bit offsets
        /// used by KensakuFunc and GetKeyAllData.
        /// </summary>
        public ArrayList ksar = new ArrayList();
        public PatReki m_pr;
        /// <summary>
        /// Flat result list built by GetCdList; GetAllMap, SetMapByDockey, KensakuFunc, GetList and
        /// GetMainInfos all treat bit i as entry i of this list, so it must be built before any of
        /// them is called.
        /// </summary>
        public ArrayList m_cdlst;

	/// <summary>
	/// Root directory given to Open; every catalogue, index and document path is built under it.
	/// </summary>
	public string m_dn = "";
	/// <summary>
	/// -1 until Open runs; then 0 for binary, 1 for CSV, 2 for D2 CSV and 10 for an XML file. It
	/// drives MakeFileName, ConvertVerData, MakeAbstruct and document path lookup.
	/// </summary>
	public int m_pver = -1;
	public int m_orgpver = -1;
	/// <summary>
	/// Union of key definitions across sections, built by AddKeyList; when two sections use the
	/// same key, only the first definition is kept.
	/// </summary>
	public ArrayList keyar = new ArrayList();
	public string m_xslpath = "G:\\PatXsl";
	public string m_zidxpath = "";
	public byte[] m_gaiji;
	public byte[] m_gindex;
	public string m_mkeys = "PR,PRD,DS,IC,FI,ICF,OC,IN,PA,PAC,AS,ASC,AT,TI,AB";
	public string m_preki = "";
	public int m_cnvpori = 1;
        /// <summary>
        /// Suffix added to the ABSTRACT, CONTENTS and INDEX names; the value "1" also switches
        /// binary contents records to 4-digit length prefixes and counted fields.
        /// </summary>
        public string m_extendkey = "";
	/// <summary>
	/// EUC-JP is used for every catalogue text field that is read or written; only the numeric size
	/// prefixes are decoded with Encoding.Default.
	/// </summary>
	Encoding enc = Encoding.GetEncoding("EUC-JP");
	/// <summary>
	/// Compared as text with the query value for the cdno and dvdno searches.
	/// </summary>
	public int m_openno = -1;
	/// <summary>
	/// One reader shared by every retrieval method; each method calls Open, then Close, around its
	/// own use, so these calls must not overlap.
	/// </summary>
	public ixriTecDoc m_pd = new ixriTecDoc();
	public PosInfo m_pi = new PosInfo();
	public XmlNode m_INode;
	/// <summary>
	/// MakeAbstruct writes CSV output only when this is 1 and m_pver is 1; GetBlockData uses it to
	/// decide whether a converted IC value also replaces the value stored on the content.
	/// </summary>
	public int m_thru;
	/// <summary>
	/// Block counts saved by CalcBlockCount; MakeDataBlock reads m_b1cnt and m_b2cnt so that data
	/// block numbers continue after all key blocks, and array block numbers continue after both.
	/// </summary>
	private int m_b1cnt;
	private int m_b2cnt;
	private int m_bacnt;

	/// <summary>
	/// Maps a CSV header row to column positions, so that data rows can be read by column title.
	/// </summary>
	public class ISTitle
	{
	    public string [] tts;
	    public ISTitle(string line)
	    {
		tts = line.Split(',');
	    }
	    /// <summary>
	    /// Returns the field under the first header equal to title. flg 0 returns the whole field,
	    /// 1 the part before the first '/', and 2 the part after it, or an empty string when there
	    /// is no '/'. An unknown title or another flg value gives an empty string. Example: headers
	    /// "A,B", row ["x","y/z"], title "B", flg 2 gives "z".
	    /// </summary>
	    public string GetDataFunc(string [] tmp, string title, int flg)
	    {
		for (int i=0;i<tts.Length;i++) {
		    if (tts[i]==title) {
			if (flg==0) {
			    return tmp[i];
			} else if (flg==1) {
			    string [] tttts = tmp[i].Split('/');
			    return tttts[0];
			} else if (flg==2) {
			    string [] tttts = tmp[i].Split('/');
			    if (tttts.Length>1) {
				return tttts[1];
			    } else {
				return "";
			    }
			}
		    }
		}
		return "";
	    }
	    public string GetData(string [] tmp, string title)
	    {
		string ret = GetDataFunc(tmp, title, 0);
		return ret;
	    }
	    public string GetData(string [] tmp, string title, int flg)
	    {
		string ret = GetDataFunc(tmp, title, flg);
		return ret;
	    }
	}

	/// <summary>
	/// Holds an index into contentsar; it is stored in posht under a record's file position so that
	/// GetMainNoByPos can map a position back to an index.
	/// </summary>
	public class PosId
	{
	    public int Id=-1;
	    public PosId(int id)
	    {
		Id = id;
	    }
	}

	/// <summary>
	/// A per-section bitmap with one bit per contents record, used by the section-level search and
	/// combination methods.
	/// </summary>
	public class KsMapInfo
	{
	    public byte [] map;
	    public string ks="";
	    /// <summary>
	    /// Allocates cnt/8+1 bytes, all cleared; for example, cnt 16 gives 3 bytes and cnt 0 gives
	    /// 1 byte.
	    /// </summary>
	    public KsMapInfo(string lks, int cnt)
	    {
		ks = lks;
		map = new byte [cnt/8+1];
		for (int i=0;i<map.Length;i++) {
		    map[i] = 0;
		}
	    }
	    /// <summary>
	    /// Copies the bytes one by one, so the new map, and therefore Clone, does not share storage
	    /// with lmap.
	    /// </summary>
	    public KsMapInfo(string lks, byte [] lmap)
	    {
		ks = lks;
		map = new byte [lmap.Length];
		for (int i=0;i<map.Length;i++) {
		    map[i] = lmap[i];
		}
	    }
	    public KsMapInfo Clone()
	    {
		KsMapInfo ksmi = new KsMapInfo(ks, map);
		return ksmi;
	    }
	}
	public PCdrom()
	{
	    ver = "";
	    hdate = "";
	    cdtype = "";
	    nnen = "";
	    nban = "";
	    ban = "";
	}
	public PCdrom(string preki)
	{
	    ver = "";
	    hdate = "";
	    cdtype = "";
	    nnen = "";
	    nban = "";
	    ban = "";
	    m_preki = preki;
	    m_pr = new PatReki(preki);
	}
	/// <summary>
	/// Requires GetCdList to have run, because m_cdlst is null until then.
	/// </summary>
	public int GetCount()
	{
	    int cnt = m_cdlst.Count;
	    return cnt;
	}

	/// <summary>
	/// Sizes the map as (Count-1)/8+1 bytes: 16 entries give 2 bytes and 17 give 3; for 0 entries,
	/// integer division toward zero gives 1 byte. flg 0 returns an empty map; any other value sets
	/// one bit per entry of m_cdlst.
	/// </summary>
	public byte [] GetAllMap(int flg)
	{
	    byte [] ret = new byte[(m_cdlst.Count-1)/8+1];
	    if (flg == 0) {
		for (int i=0;i<ret.Length;i++) {
		    ret[i] = 0;
		}
	    } else {
		ByteFunc bf = new ByteFunc();
		for (int i=0;i<m_cdlst.Count;i++) {
		    bf.bm_set(ret, i);
		}
	    }
	    return ret;
	}

	/// <summary>
	/// dockey has the form ks@file. Returns the index of the first m_cdlst entry with that ks and
	/// file, setting its bit when ret is non-null, or -1 when nothing matches. A key without '@'
	/// has no second part and throws.
	/// </summary>
	public int SetMapByDockey(byte [] ret, string dockey)
	{
	    string [] dks = dockey.Split('@');
	    for (int j=0;j<m_cdlst.Count;j++) {
		MainInfo mi = (MainInfo)m_cdlst[j];
		if (mi.ks==dks[0] && mi.file==dks[1]) {
		    if (ret != null) {
			ByteFunc bf = new ByteFunc();
			bf.bm_set(ret, j);
		    }
		    return j;
		}
	    }
	    return -1;
	}

	/// <summary>
	/// Returns null when id is negative, when the document cannot be opened, or when it has no
	/// image with that id. OpenImageFile must be called before GetTiffItem.
	/// </summary>
	public byte [] GetImageData(string ks, string file, int id)
	{
	    byte [] retbuf = null;
	    if (id>-1) {
		MainInfo cki = new MainInfo();
		cki.file = file;
		cki.ks = ks;
		string fname = cki.GetPatPath(m_dn, m_pver);
		if (m_pd.Open(m_pr, fname)) {
		    m_pd.OpenImageFile();
		    TiffItem ti = m_pd.GetTiffItem(id);
		    if (ti!=null) {
			MemoryStream ms = m_pd.GetImageOne(ti);
			ms.Flush();
			// Rewinds before copying, so the whole stream is returned whatever its current
			// position.
			ms.Seek(0, SeekOrigin.Begin);
			retbuf = new byte [ms.Length];
			ms.Read(retbuf, 0, (int)ms.Length);
			ms.Close();
		    }
		    m_pd.Close();
		}
	    }
	    return retbuf;
	}
	/// <summary>
	/// Unlike GetImageData, this does not check id; it calls SetSgml with empty arguments and
	/// returns the stored image bytes from GetTiffData without going through an image stream.
	/// </summary>
	public byte [] GetRawImageData(string ks, string file, int id)
	{
	    byte [] retbuf = null;
	    MainInfo cki = new MainInfo();
	    cki.file = file;
	    cki.ks = ks;
	    string fname = cki.GetPatPath(m_dn, m_pver);
	    if (m_pd.Open(m_pr, fname)) {
		m_pd.SetSgml(-1, null, null, null, null, -1);
		TiffItem ti = m_pd.GetTiffItem(id);
		retbuf = m_pd.GetTiffData(ti);
		m_pd.Close();
	    }
	    return retbuf;
	}
	/// <summary>
	/// Returns null when there is no path or the document will not open. Sample must be set on the
	/// shared reader before SetSgml and GetPdf run; the file name that GetPdf returns through
	/// fnamex is discarded.
	/// </summary>
	public byte [] GetPdfData(MainInfo mi, string[] sdo, int pages, string pfont, bool Sample)
	{
	    byte [] retbuf = null;
	    string fname = mi.GetPatPath(m_dn, m_pver);
	    if (fname!=null && m_pd.Open(m_pr, fname)) {
		m_pd.m_Sample = Sample;
		m_pd.SetSgml(mi.kstype, null, null, null, sdo, -1);
		string fnamex = "";
		retbuf = m_pd.GetPdf(sdo, "", -1, -1, pages, pfont, m_orgpver,  ref fnamex);
		m_pd.Close();
	    }
	    return retbuf;
	}

	public ixriTecDoc.DocSdoInfo GetSdoXml(MainInfo mi, string [] sdo)
	{
	    ixriTecDoc.DocSdoInfo dsdoi = null;
	    string fname = mi.GetPatPath(m_dn, m_pver);
	    if (m_pd.Open(m_pr, fname)) {
		m_pd.SetSgml(-1, null, null, null, sdo, -1);
		dsdoi = m_pd.GetDocSdoInfo(sdo);
		m_pd.Close();
	    }
	    return dsdoi;
	}

	/// <summary>
	/// The value returned by SetSgml is passed into GetDocPageInfo. m_AbjImage is copied from the
	/// shared reader after Close, so it reflects this call only when no other call has used m_pd in
	/// between.
	/// </summary>
	public ixriTecDoc.DocPageInfo GetPageXml(MainInfo mi, string [] sdo, int page, int fs, int fh, int gkan)
	{
	    ixriTecDoc.DocPageInfo dpi = null;
	    string fname = mi.GetPatPath(m_dn, m_pver);
	    if (m_pd.Open(m_pr, fname)) {
		int sflg = m_pd.SetSgml(-1, null, null, null, sdo, page);
		dpi = m_pd.GetDocPageInfo(sdo, page, fs,fh, gkan, m_orgpver, sflg);
		m_pd.Close();
	    }
	    if (dpi!=null) {
		dpi.m_AbjImage = m_pd.m_AbjImage;
	    }
	    return dpi;
	}


	/// <summary>
	/// For each listed document this reads the BIJ, ABJ, CLJ and DEJ sections and the first image
	/// number, then stores the layout result in the document's m_items. Documents that fail to open
	/// keep their previous items. The same SyourokuInfo instance is returned.
	/// </summary>
	public SyourokuInfo GetSyourokuInfo(SyourokuInfo sInfo)
	{
	    for (int i=0;i<sInfo.m_mis.Count;i++) {
		SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)sInfo.m_mis[i];
		MainInfo mi = new MainInfo();
		mi.file = sd.file;
		mi.ks = sd.ks;
		string fname = mi.GetPatPath(m_dn, m_pver);
		if (m_pd.Open(m_pr, fname)) {
		    m_pd.SetSgml(mi.kstype, null, null, null, null, -1);
		    ArrayList sdosar = m_pd.GetSdoPosRec("BIJ,ABJ,CLJ,DEJ".Split(','));
		    string bidat = m_pd.GetSdoString(sdosar, "BIJ");
		    string abdat = m_pd.GetSdoString(sdosar, "ABJ");
		    string cbdat = m_pd.GetSdoString(sdosar, "CLJ");
		    string dedat = m_pd.GetSdoString(sdosar, "DEJ");
		    int fn = GetFirstImageNo(mi.ks, mi.file, 1);
		    sd = (SyourokuInfo.SyourokuDoc)sInfo.m_mis[i];
		    sd.m_items = sInfo.GetLayoutData(m_pd, sInfo.GetKsItems(sd.ks), bidat, abdat, cbdat, dedat, "", 0, fn);
		    m_pd.Close();
		}
	    }
	    return sInfo;
	}

	/// <summary>
	/// Builds an XML list of the images in the DRJ section. Each EMI item becomes an ImageInfo with
	/// its id, the text of the most recent TXF item (trailing CR and LF trimmed), and the pixel
	/// width and height from the image entry, or -1 when there is no entry. Returns an empty string
	/// when the document will not open or has no DRJ section.
	/// </summary>
	public string GetDrjImageNos(string ks, string file)
	{
	    string ret = "";
	    ixriTecDoc.DocSdoInfo dsdoi = null;
	    MainInfo mi = new MainInfo();
	    mi.ks = ks;
	    mi.file = file;
	    string fname = mi.GetPatPath(m_dn, m_pver);
	    if (m_pd.Open(m_pr, fname)) {
		m_pd.SetSgml(-1, null, null, null, ("DRJ").Split(','), -1);
		dsdoi = m_pd.GetDocSdoInfo(("DRJ").Split(','));
		if (dsdoi.Sdos.Count>0) {
		    XmlDocument nDoc = new XmlDocument();
		    nDoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><ImageInfos/></top>");
		    XmlNode root = nDoc.SelectSingleNode("/top/ImageInfos");
		    ixriTecDoc.DocSdoRec dsr = (ixriTecDoc.DocSdoRec)dsdoi.Sdos[0];
		    string title = "";
		    char [] tch = "\r\n".ToCharArray();
		    for (int i=0;i<dsr.Items.Count;i++) {
			ixriTecDoc.DocSdoItem dsi = (ixriTecDoc.DocSdoItem)dsr.Items[i];
			if (dsi.Type=="TXF") {
			    title = dsi.Text.TrimEnd(tch);
			} else if (dsi.Type=="EMI") {
			    XmlNode cnode = nDoc.CreateNode(XmlNodeType.Element, "ImageInfo", "");
			    XmlUtil.SetInnerInt(cnode, "Id", dsi.ID);
			    XmlUtil.SetInnerText(cnode, "Title", title);
			    int Pw = -1;
			    int Ph = -1;
			    TiffItem ti = m_pd.GetTiffItem(dsi.ID);
			    if (ti!=null) {
				Pw = ti.GetValue(TiffItem.Pw);
				Ph = ti.GetValue(TiffItem.Ph);
			    }
			    XmlUtil.SetInnerInt(cnode, "Pw", Pw);
			    XmlUtil.SetInnerInt(cnode, "Ph", Ph);
			    root.AppendChild(cnode);
			}
		    }
		    ret = nDoc.OuterXml;
		}
		m_pd.Close();
	    }
	    return ret;
	}

	/// <summary>
	/// Returns a two-element array; both elements stay null when there is no GAIJI folder. Open
	/// loads the same two files into m_gaiji and m_gindex.
	/// </summary>
	public byte [][] GetGaiji()
	{
	    byte [][] ret = new byte[2][];
	    if (Directory.Exists(m_dn+"\\GAIJI")) {
		ByteFile bf = new ByteFile();
		ret[0] = bf.ReadFile(m_dn+"\\GAIJI\\font.32");
		ret[1] = bf.ReadFile(m_dn+"\\GAIJI\\GAIINDEX");
	    }
	    return ret;
	}

	/// <summary>
	/// Probes in the same order Open uses: 0 when ABSTRACT.CSV exists, 2 when both ABSTRACT and
	/// ABSTRACT1 exist, 1 when only ABSTRACT exists, and -1 when none do.
	/// </summary>
	public static int IsKeyPori(string dn)
	{
	    string fname = dn+"\\ABSTRACT.CSV";
	    if (File.Exists(fname)) {
		return 0;
	    } else {
		fname = dn+"\\ABSTRACT";
		if (File.Exists(fname)) {
		    fname = dn+"\\ABSTRACT1";
		    if (File.Exists(fname)) {
			return 2;
		    } else {
			return 1;
		    }
		} else {
		    return -1;
		}
	    }
	}
	/// <summary>
	/// Runs the same block-packing loop as MakeDataBlock but writes nothing. Only the final counts
	/// in m_b1cnt, m_b2cnt and m_bacnt are kept, for MakeDataBlock to number its blocks; the start
	/// and count fields it sets on each key list are overwritten when MakeDataBlock repeats the
	/// loop.
	/// </summary>
	public void CalcBlockCount(CdKsInfo cki)
	{
	    ArrayList bar1 = new ArrayList();
	    ArrayList bar2 = new ArrayList();
	    ArrayList bar3 = new ArrayList();
	    StringUtil su = new StringUtil();
	    int b1max = 0;
	    int b2max = 0;
	    int pos1 = 2;
	    int pos2 = 2;
	    int ba3 = 0;
	    int pos3 = 0;
	    int bcnt1 = 0;
	    byte [] ablk = new byte [cki.buflen];
	    byte [] dblk = new byte [cki.buflen];
	    byte [] dblk3 = new byte [cki.buflen];
	    // Each key list starts on fresh blocks, so its starting key block and data block can be
	    // recorded in CONTROL.
	    for (int i=0;i<cki.keyar.Count;i++) {
		CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		ckli.nblk1 = 0;
		ckli.nblk2 = 0;
		ckli.sblk1 = bar1.Count;
		ckli.sblk2 = m_b1cnt+(bar2.Count);
		int datcnt2 = 0;
		int datlen = 0;
		pos2 = 2;
		pos3 = 0;
		int prelen = -1;
		string prekey = "";
		for (int j=0;j<ckli.ht.hsidx.Count;j++) {
		    HTable.HTableObj hto = (HTable.HTableObj)(ckli.ht.hsidx[j]);
		    string key = hto.key;
		    if (ckli.keylen==65535) {
			datlen = su.GetStringLength(key, "EUC-JP");
		    } else {
			datlen = ckli.keylen;
		    }
		    // Closes the current data block when the next entry would not fit. Every entry takes
		    // 10+datlen bytes: 8 bytes of pointer data, a 2-byte length and the key. Example with
		    // buflen 2048 and 9-byte keys: entries are 19 bytes, and after 107 entries pos2 is
		    // 2035, so the 108th entry starts a new block.
		    if (pos2+datlen+10>cki.buflen) {
			if (pos1+4+prelen>cki.buflen) {
			    ByteFunc.SetShort(bcnt1, ablk, 0);
			    bcnt1 = 0;
			    bar1.Add(ablk);
			    ckli.nblk1++;
			    ablk = new byte [cki.buflen];
			    pos1 = 2;
			}
			if (pos1+4+prelen<=cki.buflen) {
			    ByteFunc.SetShort(m_b1cnt+(bar2.Count), ablk, pos1);
			    pos1+=2;
			    ByteFunc.SetShort(prelen, ablk, pos1);
			    pos1+=2;
			    ByteFunc.SetString(prekey, ablk, pos1, prelen, enc);
			    pos1+=prelen;
			    bcnt1++;
			} else {
			    b1max++;
			    pos1=4+prelen+2;
			}
			ByteFunc.SetShort(datcnt2, dblk, 0);
			datcnt2 = 0;
			bar2.Add(dblk);
			ckli.nblk2++;
			dblk = new byte [cki.buflen];
			pos2 = 2;
		    }
		    prelen = datlen;
		    DocPtr [] aptrs = (DocPtr [])hto.objs[0];
		    if (ckli.keydoc==0) {
			ByteFunc.SetInt(aptrs.Length, dblk, pos2);
			pos2+=4;
			ByteFunc.SetShort(m_b1cnt+m_b2cnt+ba3, dblk, pos2);
			pos2+=2;
			ByteFunc.SetShort(pos3, dblk, pos2);
			pos2+=2;
			for (int k=0;k<aptrs.Length;k++) {
			    if (pos3+8>cki.buflen) {
				ba3++;
				bar3.Add(dblk3);
				dblk3 = new byte [cki.buflen];
				pos3 = 0;
			    }
			    ByteFunc.SetInt(aptrs[k].doc, dblk3, pos3);
			    pos3+=4;
			    ByteFunc.SetInt(GetPosByMainNo(cki, (aptrs[k].ptr)), dblk3, pos3);
			    pos3+=4;
			}
		    } else {
			ByteFunc.SetInt(aptrs[0].doc, dblk, pos2);
			pos2+=4;
			ByteFunc.SetInt(GetPosByMainNo(cki, aptrs[0].ptr), dblk, pos2);
			pos2+=4;
		    }
		    ByteFunc.SetShort(datlen, dblk, pos2);
		    pos2+=2;
		    ByteFunc.SetString(key, dblk, pos2, datlen, enc);
		    pos2+=datlen;
		    prekey = key;
		    datcnt2++;
		}
		if (pos1+4+prelen>cki.buflen) {
		    ByteFunc.SetShort(bcnt1, ablk, 0);
		    bar1.Add(ablk);
		    bcnt1 = 0;
		    ckli.nblk1++;
		    ablk = new byte [cki.buflen];
		    pos1 = 2;
		}
		ByteFunc.SetShort(m_b1cnt+(bar2.Count), ablk, pos1);
		pos1+=2;
		ByteFunc.SetShort(prelen, ablk, pos1);
		pos1+=2;
		ByteFunc.SetString(prekey, ablk, pos1, prelen, enc);
		pos1+=prelen;
		bcnt1++;

		ByteFunc.SetShort(bcnt1, ablk, 0);
		bcnt1 = 0;
		bar1.Add(ablk);
		ckli.nblk1++;
		ablk = new byte [cki.buflen];
		b1max++;
		if (pos2>2) {
		    b2max++;
		    ByteFunc.SetShort(datcnt2, dblk, 0);
		    datcnt2 = 0;
		    bar2.Add(dblk);
		    ckli.nblk2++;
		    dblk = new byte [cki.buflen];
		}
		pos1 = 2;
		pos2 = 2;
		if (pos3>0) {
		    bar3.Add(dblk3);
		    dblk3 = new byte [cki.buflen];
		    ba3++;
		    pos3 = 0;
		}
	    }
	    m_b1cnt = bar1.Count;
	    m_b2cnt = bar2.Count;
	    m_bacnt = bar3.Count;
	}

	public int GetPosByMainNo(CdKsInfo cki, int no)
	{
	    if (no==-1) {
		return -1;
	    } else {
		MainInfo mi = (MainInfo)cki.contentsar[no];
		return mi.pos;
	    }
	}

	/// <summary>
	/// Writes KEYINDEX as three runs of buflen-byte blocks: key blocks, then data blocks, then
	/// array blocks. A data block holds a 2-byte entry count followed by entries, each made of
	/// pointer data, a 2-byte length and the key bytes. A key block holds the last key of each data
	/// block, together with that block's number, which serves as a sparse lookup table. Array
	/// blocks hold 8-byte pairs: the doc value and the contents position.
	/// </summary>
	public void MakeDataBlock(CdKsInfo cki, string odn, string mkver)
	{
	    ArrayList bar1 = new ArrayList();
	    ArrayList bar2 = new ArrayList();
	    ArrayList bar3 = new ArrayList();
	    StringUtil su = new StringUtil();
	    int b1max = 0;
	    int b2max = 0;
	    int pos1 = 2;
	    int pos2 = 2;
	    int ba3 = 0;
	    int pos3 = 0;
	    int bcnt1 = 0;
	    byte [] ablk = new byte [cki.buflen];
	    byte [] dblk = new byte [cki.buflen];
	    byte [] dblk3 = new byte [cki.buflen];
	    for (int i=0;i<cki.keyar.Count;i++) {
		CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		ckli.nblk1 = 0;
		ckli.nblk2 = 0;
		ckli.sblk1 = bar1.Count;
		// sblk2 is a file-wide block number (key blocks come first); it is what ReadKsKeyData
		// seeks to, without adding any offset.
		ckli.sblk2 = m_b1cnt+(bar2.Count);
		int datcnt2 = 0;
		int datlen = 0;
		pos2 = 2;
		pos3 = 0;
		int prelen = -1;
		string prekey = "";
		for (int j=0;j<ckli.ht.hsidx.Count;j++) {
		    HTable.HTableObj hto = (HTable.HTableObj)(ckli.ht.hsidx[j]);
		    string key = hto.key;
		    if (ckli.keylen==65535) {
			datlen = su.GetStringLength(key, "EUC-JP");
		    } else {
			datlen = ckli.keylen;
		    }
		    // Before a full data block is closed, its last key (prekey) and its future block
		    // number are added to the key block; a key block that cannot hold the entry is written
		    // out first.
		    if (pos2+datlen+10>cki.buflen) {
			if (pos1+4+prelen>cki.buflen) {
			    ByteFunc.SetShort(bcnt1, ablk, 0);
			    bcnt1 = 0;
			    bar1.Add(ablk);
			    ckli.nblk1++;
			    ablk = new byte [cki.buflen];
			    pos1 = 2;
			}
			if (pos1+4+prelen<=cki.buflen) {
			    ByteFunc.SetShort(m_b1cnt+(bar2.Count), ablk, pos1);
			    pos1+=2;
			    ByteFunc.SetShort(prelen, ablk, pos1);
			    pos1+=2;
			    ByteFunc.SetString(prekey, ablk, pos1, prelen, enc);
			    pos1+=prelen;
			    bcnt1++;
			} else {
			    b1max++;
			    pos1=4+prelen+2;
			}
			ByteFunc.SetShort(datcnt2, dblk, 0);
			datcnt2 = 0;
			bar2.Add(dblk);
			ckli.nblk2++;
			dblk = new byte [cki.buflen];
			pos2 = 2;
		    }
		    prelen = datlen;
		    DocPtr [] aptrs = (DocPtr [])hto.objs[0];
		    // With keydoc 0, an entry stores the pointer count, the array block number and the
		    // offset where the pointers start, and the pointers themselves go to array blocks.
		    // Otherwise, the single pointer is stored inline. Both forms take 8 bytes before the
		    // length field.
		    if (ckli.keydoc==0) {
			ByteFunc.SetInt(aptrs.Length, dblk, pos2);
			pos2+=4;
			ByteFunc.SetShort(m_b1cnt+m_b2cnt+ba3, dblk, pos2);
			pos2+=2;
			ByteFunc.SetShort(pos3, dblk, pos2);
			pos2+=2;
			// The reader loads all array blocks into one contiguous buffer, so a pointer run may
			// cross into the next array block even though its start offset refers to the earlier
			// block.
			for (int k=0;k<aptrs.Length;k++) {
			    if (pos3+8>cki.buflen) {
				ba3++;
				bar3.Add(dblk3);
				dblk3 = new byte [cki.buflen];
				pos3 = 0;
			    }
			    ByteFunc.SetInt(aptrs[k].doc, dblk3, pos3);
			    pos3+=4;
			    // Stores the record's file position, not its index; ReadContents maps positions
			    // back to indexes through posht.
			    ByteFunc.SetInt(GetPosByMainNo(cki, (aptrs[k].ptr)), dblk3, pos3);
			    pos3+=4;
			}
		    } else {
			ByteFunc.SetInt(aptrs[0].doc, dblk, pos2);
			pos2+=4;
			ByteFunc.SetInt(GetPosByMainNo(cki, aptrs[0].ptr), dblk, pos2);
			pos2+=4;
		    }
		    ByteFunc.SetShort(datlen, dblk, pos2);
		    pos2+=2;
		    ByteFunc.SetString(key, dblk, pos2, datlen, enc);
		    pos2+=datlen;
		    prekey = key;
		    datcnt2++;
		}
		// Adds the entry for the final, possibly partial, data block to the key block, and then
		// always writes the key block out, because the next key list starts on a new block.
		if (pos1+4+prelen>cki.buflen) {
		    ByteFunc.SetShort(bcnt1, ablk, 0);
		    bar1.Add(ablk);
		    bcnt1 = 0;
		    ckli.nblk1++;
		    ablk = new byte [cki.buflen];
		    pos1 = 2;
		}
		ByteFunc.SetShort(m_b1cnt+(bar2.Count), ablk, pos1);
		pos1+=2;
		ByteFunc.SetShort(prelen, ablk, pos1);
		pos1+=2;
		ByteFunc.SetString(prekey, ablk, pos1, prelen, enc);
		pos1+=prelen;
		bcnt1++;

		ByteFunc.SetShort(bcnt1, ablk, 0);
		bcnt1 = 0;
		bar1.Add(ablk);
		ckli.nblk1++;
		ablk = new byte [cki.buflen];
		b1max++;
		// A partial data block is written only when it has at least one entry; pos2 is 2 when the
		// block holds nothing but the count slot.
		if (pos2>2) {
		    b2max++;
		    ByteFunc.SetShort(datcnt2, dblk, 0);
		    datcnt2 = 0;
		    bar2.Add(dblk);
		    ckli.nblk2++;
		    dblk = new byte [cki.buflen];
		}
		pos1 = 2;
		pos2 = 2;
		if (pos3>0) {
		    bar3.Add(dblk3);
		    dblk3 = new byte [cki.buflen];
		    ba3++;
		    pos3 = 0;
		}
	    }
	    // The block totals are stored on cki, and MakeAbstruct writes them into the CONTROL
	    // header.
	    cki.b1 = bar1.Count;
	    cki.b2 = bar2.Count;
	    cki.ba = bar3.Count;
	    string fname = odn+"\\DOCUMENT\\"+cki.ks+"\\INDEX"+mkver+"\\KEYINDEX";
	    FileStream fs = new FileStream(fname, FileMode.Create);
	    if (fs!=null) {
		for (int i=0;i<bar1.Count;i++) {
		    byte [] ablk2 = (byte [])bar1[i];
		    fs.Write(ablk2, 0, cki.buflen);
		}
		for (int i=0;i<bar2.Count;i++) {
		    byte [] dblk2 = (byte [])bar2[i];
		    fs.Write(dblk2, 0, cki.buflen);
		}
		for (int i=0;i<bar3.Count;i++) {
		    byte [] dblk3x = (byte [])bar3[i];
		    fs.Write(dblk3x, 0, cki.buflen);
		}
		fs.Close();
	    }
	}

	/// <summary>
	/// Groups key names by the number and date conversions that ConvertVerData applies: 0, 1, 2, 3
	/// and 4. Any other key gives -1 and is left untouched.
	/// </summary>
	public int GetKeyDataType(string key)
	{
	    if (key=="AN" || key=="PN" || key=="TN" || key=="ON") {
		return 0;
	    } else if (key=="AD" || key=="PD" || key=="PAD" || key=="PDI" || key=="PRD" || key=="PDP" || key=="RD"
		       || key=="PDU" || key=="DD" || key=="OPD") {
		return 1;
	    } else if (key=="ANI" || key=="PNI") {
		return 2;
	    } else if (key=="RN") {
		return 3;
	    } else if (key=="IC") {
		return 4;
	    }
	    return -1;
	}

	/// <summary>
	/// Classifies the first character: '0' gives 2 and is checked before the digit range so it is
	/// not reported as 0, '1' to '9' give 0, 'A' to 'H' give 1, and anything else, or an empty
	/// string, gives -1.
	/// </summary>
	public int GetHeaderMojiType(string gdata)
	{
	    int htype = -1;
	    if (gdata!="") {
		char ch = gdata[0];
		if (ch=='0') {
		    htype = 2;
		} else if (ch>='0' && ch<='9') {
		    htype = 0;
		} else if (ch>='A' && ch<='H') {
		    htype = 1;
		}
	    }
	    return htype;
	}
	/// <summary>
	/// Rewrites loaded key values and fixed key lengths in place. When cver is empty and m_pver is
	/// 1, it converts to the shorter forms (lengths 9, 7, 10, 8 and 17). When cver is non-empty and
	/// m_pver is 0, it converts back to the longer forms (12, 8, 12, 12 and 24). Key lists of type
	/// -1 keep both their length and their values.
	/// </summary>
	public void ConvertVerData(string cver)
	{
	    if (cver=="") {
		if (m_pver==1) {
		    for (int i=0;i<ksar.Count;i++) {
			CdKsInfo cki = (CdKsInfo)ksar[i];
			for (int j=0;j<cki.keyar.Count;j++) {
			    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[j];
			    int kdtype = GetKeyDataType(ckli.key);
			    switch (kdtype) {
			    case 0:
				ckli.keylen = 9;
				break;
			    case 1:
				ckli.keylen = 7;
				break;
			    case 2:
				ckli.keylen = 10;
				break;
			    case 3:
				ckli.keylen = 8;
				break;
			    case 4:
				ckli.keylen = 17;
				break;
			    }
			    for (int k=0;k<ckli.ht.hsidx.Count;k++) {
				HTable.HTableObj hto = (HTable.HTableObj)ckli.ht.hsidx[k];
				string key = hto.key;
				switch (kdtype) {
				case 0:
				    hto.key = m_pr.CnvNumber(key, "", "", m_pr.DVYYYYNNNNNN, m_pr.IYYNNNNNN);
				    break;
				case 1:
				    hto.key = m_pr.CnvDate(key, m_pr.YYYYMMDD, m_pr.IYYMMDD);
				    break;
				case 2:
				    hto.key = m_pr.CnvNumber(key, "", "", m_pr.WOYYYYNNNNNN, m_pr.WOYYNNNNNN);
				    break;
				case 3:
				    hto.key = m_pr.CnvNumber(key, "", "", m_pr.DVRRRRRRRRRR, m_pr.RRRRRRRR);
				    break;
				case 4:
				    // Header type 1: characters 15 to 22 go through GetIpcHan, and the result is
				    // placed before the first 15 characters and character 23. Header type 0: the
				    // leading character goes through GetIpcHan and is moved toward the end, with
				    // spaces inserted. Keys shorter than 24 characters throw.
				    int hmtype = GetHeaderMojiType(key);
				    if (hmtype==1) {
					string yymmdd = key.Substring(15, 8);
					string han = m_pr.GetIpcHan(yymmdd, m_pr.DATE2HAN);
					hto.key = han+key.Substring(0, 15)+key.Substring(23, 1);
				    } else if (hmtype==0) {
					string hsym = key.Substring(0, 1);
					string hen = m_pr.GetIpcHan(hsym, m_pr.HAN2DATE);
					hto.key = key.Substring(1, 4)+" "+key.Substring(5, 9)+" "+hen+key.Substring(17, 1);
				    }
				    break;
				}
			    }
			}
		    }
		}
	    } else {
		if (m_pver==0) {
		    for (int i=0;i<ksar.Count;i++) {
			CdKsInfo cki = (CdKsInfo)ksar[i];
			for (int j=0;j<cki.keyar.Count;j++) {
			    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[j];
			    int kdtype = GetKeyDataType(ckli.key);
			    switch (kdtype) {
			    case 0:
				ckli.keylen = 12;
				break;
			    case 1:
				ckli.keylen = 8;
				break;
			    case 2:
				ckli.keylen = 12;
				break;
			    case 3:
				ckli.keylen = 12;
				break;
			    case 4:
				ckli.keylen = 24;
				break;
			    }
			    for (int k=0;k<ckli.ht.hsidx.Count;k++) {
				HTable.HTableObj hto = (HTable.HTableObj)ckli.ht.hsidx[k];
				string key = hto.key;
				switch (kdtype) {
				case 0:
				    hto.key = m_pr.CnvNumber(key, "", "", m_pr.IYYNNNNNN, m_pr.DVYYYYNNNNNN);
				    break;
				case 1:
				    hto.key = m_pr.CnvDate(key, m_pr.IYYMMDD, m_pr.YYYYMMDD);
				    break;
				case 2:
				    hto.key = m_pr.CnvNumber(key, "", "", m_pr.WOYYNNNNNN, m_pr.WOYYYYNNNNNN);
				    break;
				case 3:
				    hto.key = m_pr.CnvNumber(key, "", "", m_pr.RRRRRRRR, m_pr.DVRRRRRRRRRR);
				    break;
				case 4:
				    string hsym = key.Substring(0, 1);
				    string hen = m_pr.GetIpcHan(hsym, m_pr.HAN2DATE);
				    hto.key = key.Substring(1, 4)+" "+key.Substring(5, 9)+" "+hen+key.Substring(17, 1);
				    break;
				}
			    }
			}
		    }
		} else if (m_pver==2) {
		    for (int i=0;i<ksar.Count;i++) {
			CdKsInfo cki = (CdKsInfo)ksar[i];
			for (int j=0;j<cki.keyar.Count;j++) {
			    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[j];
			    int kdtype = GetKeyDataType(ckli.key);
			    for (int k=0;k<ckli.ht.hsidx.Count;k++) {
				HTable.HTableObj hto = (HTable.HTableObj)ckli.ht.hsidx[k];
				string key = hto.key;
			    }
			}
		    }
		}
	    }
	}
	/// <summary>
	/// Joins file plus eban for each pointer with commas; for example, pointers to records with
	/// files "A" and "B" and eban "_001" and "" give "A_001,B".
	/// </summary>
	public string GetContentsFile(ArrayList contentsar, DocPtr [] dps)
	{
	    string ret = "";
	    for (int i=0;i<dps.Length;i++) {
		MainInfo mi = (MainInfo)contentsar[dps[i].ptr];
		if (ret!="") {
		    ret+=",";
		}
		ret=ret+mi.file+mi.eban;
	    }
	    return ret;
	}
	/// <summary>
	/// Writes a text key index named by kid: the entry count on the first line, then one line per
	/// key in the form "key,n,file1,...". SetHTableKey reads this back, skipping the first line and
	/// resolving each file with GetMainNoByData.
	/// </summary>
	public void WriteKeyIndex(string fname, CdKeyListInfo ckli, ArrayList contentsar, Encoding enc)
	{
	    FileStream fs = new FileStream(fname+"\\"+ckli.kid, FileMode.Create);
	    int cnt = ckli.ht.hsidx.Count;
	    string wdat = cnt+"\r\n";
	    byte [] buf = enc.GetBytes(wdat);
	    fs.Write(buf, 0, buf.Length);
	    for (int i=0;i<ckli.ht.hsidx.Count;i++) {
		HTable.HTableObj hto = (HTable.HTableObj)ckli.ht.hsidx[i];
		DocPtr [] aptrs = (DocPtr [])hto.objs[0];
		wdat = hto.key+","+aptrs.Length+","+GetContentsFile(contentsar, aptrs)+"\r\n";
		buf = enc.GetBytes(wdat);
		fs.Write(buf, 0, buf.Length);
	    }
	    fs.Close();
	}
	/// <summary>
	/// mkn "1" produces the variable CSV record, with counts and length prefixes measured by
	/// StringUtil.GetStringLength; ReadKsContents parses this form. Any other value produces a
	/// fixed layout: seven si slots (blank slots are two spaces), one ipc entry or 20 spaces, the
	/// title, and the first pa entry or three empty fields.
	/// </summary>
	public string MakeTitle(StringUtil su, MainInfo mi, ref int pos, string mkn)
	{
	    string ret;
	    if (mkn=="1") {
		ret = mi.bk+","+su.StringFmt(mi.pn, ' ', 13, 0)+","+su.StringFmt(mi.an, ' ', 11, 0)+","+mi.si.Count.ToString("00");
		for (int i=0;i<mi.si.Count;i++) {
		    ret = ret + "," + (string)mi.si[i];
		}
		ret = ret + "," + mi.ipc.Count.ToString("00");
		for (int i=0;i<mi.ipc.Count;i++) {
		    ret = ret + "," + (string)mi.ipc[i];
		}
		ret = ret + "," + su.GetStringLength(mi.title).ToString("000") + "," + mi.title;
		ret = ret + "," + mi.pa.Count.ToString("00");
		for (int i=0;i<mi.pa.Count;i++) {
		    CdPaInfo pai = (CdPaInfo)mi.pa[i];
		    // Each pa entry contributes five fields: co length, co, num, name length, name.
		    // ReadKsContents relies on this stride of 5 when it reads them back.
		    ret = ret + "," + su.GetStringLength(pai.co).ToString("00") + "," + pai.co + "," + pai.num+"," + su.GetStringLength(pai.name).ToString("000") + "," + pai.name;
		}
	    } else {
		ret = mi.bk+","+su.StringFmt(mi.pn, ' ', 13, 0)+","+su.StringFmt(mi.an, ' ', 11, 0)+","+mi.si.Count.ToString("00");
		for (int i=0;i<7;i++) {
		    if (i<mi.si.Count) {
			ret = ret + "," + (string)mi.si[i];
		    } else {
			ret += ",  ";
		    }
		}
		if (mi.ipc.Count>0) {
		    ret = ret + "," + (string)mi.ipc[0];
		} else {
		    ret += ",                    ";
		}
		ret = ret + "," + mi.title;
		if (mi.pa.Count>0) {
		    CdPaInfo pai = (CdPaInfo)mi.pa[0];
		    ret = ret + "," + pai.co + "," + pai.num+"," + pai.name;
		} else {
		    ret += ",,,";
		}
	    }
	    return ret;
	}
	/// <summary>
	/// Records each pa name with its num; MakeAbstruct writes these pairs to IDTABLE with the
	/// surrounding parentheses trimmed.
	/// </summary>
	public void SetIdTable(HTable itht, MainInfo mi)
	{
	    for (int i=0;i<mi.pa.Count;i++) {
		CdPaInfo pai = (CdPaInfo)mi.pa[i];
		itht.HTableAdd(pai.name, pai.num);
	    }
	}
	/// <summary>
	/// Has three output modes: D2 CSV when m_pver is 2 and mkver is empty; CSV when m_pver is 1 and
	/// m_thru is 1; fixed-length binary otherwise. In each mode, the contents files are written
	/// before the indexes, because each record's mi.pos is reset to its new file position, and the
	/// index blocks store these positions.
	/// </summary>
	public void MakeAbstruct(string outd, string cdid, string mkver)
	{
	    HTable ht = new HTable();
	    if (m_pver==2 && mkver=="") {
		string fname = outd+"\\"+cdid+"\\ABSTRACT.CSV";
		PatUtil.MakePatPathDir(fname);
		StringUtil su = new StringUtil();
		// The D2 header lines are: "D2", the converted date, the type line, ban, then one line per
		// section with name, ename, ks, brange and Count. This is the layout Open reads back.
		string buf = "D2\r\n";
		buf = buf + m_pr.CnvDate(hdate, m_pr.YYYYMMDD, m_pr.WWYNMGDPKYYYYDMDDD) + "\r\n";
		buf = buf + cdtype + m_pr.CnvDate(hdate, m_pr.YYYYMMDD, m_pr.WYYKYYYYK) + "-" + nban + "\r\n";
		buf = buf + ban + "\r\n";
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    buf = buf + cki.name + "," + cki.ename + "," + cki.ks + "," + cki.brange + "," + cki.Count + "\r\n";
		}
		su.WriteFileString(fname, buf, su.mEncEUC);
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    if (cki.contentsar.Count>0 && PatUtil.GetKsType(cki.ks, 0)<1000) {
			fname = outd+"\\"+cdid+"\\DOCUMENT\\"+cki.ks+"\\CONTENTS.CSV";
			PatUtil.MakePatPathDir(fname);
			FileStream fs = new FileStream(fname, FileMode.Create);
			// Two header rows are written; ReadKsContents builds its column map from the first row
			// and skips the second.
			string lap = ",登録番号,意匠分類,意匠に係る物品,登録日,出願番号,出願日,都道府県国等,意匠権者\r\n";
			byte [] obuf = enc.GetBytes(lap);
			fs.Write(obuf, 0, obuf.Length);
			lap = ",Registration Number,Classification,Article,Registration Date,Application Number,Application Date,Area,Owner\r\n";
			obuf = enc.GetBytes(lap);
			fs.Write(obuf, 0, obuf.Length);
			for (int j=0;j<cki.contentsar.Count;j++) {
			    MainInfo mi = (MainInfo)cki.contentsar[j];
			    int pos = -1;
			    byte [] ret = mi.MakeTitle(su, m_pver, ref pos, m_pr, mkver, enc);
			    // The position is taken before the write, so it marks the start of the record.
			    mi.pos = (int)fs.Position;
			    fs.Write(ret, 0, pos);
			    SetIdTable(ht, mi);
			}
			fs.Close();
		    }
		}
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    if (cki.contentsar.Count>0) {
			if (m_pver==1 || PatUtil.GetKsType(cki.ks, 0)<3000) {
			    fname = outd+"\\"+cdid+"\\DOCUMENT\\"+cki.ks+"\\INDEX";
			    if (!Directory.Exists(fname)) {
				Directory.CreateDirectory(fname);
			    }
			    // CONTROL.CSV holds the key-list count, then one "name,ename,lkey,kid,keynum" line
			    // per list; ReadKsKeyList skips the first line and rebuilds the lists from the
			    // rest.
			    string buf2 = cki.keyar.Count+"\r\n";
			    for (int j=0;j<cki.keyar.Count;j++) {
				CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[j];
				buf2 = buf2 + ckli.name + "," + ckli.ename + "," + ckli.lkey + "," + ckli.kid + "," + ckli.keynum+"\r\n";
				WriteKeyIndex(fname, ckli, cki.contentsar, enc);
			    }
			    su.WriteFileString(fname+"\\CONTROL.CSV", buf2, su.mEncEUC);
			}
		    }
		}
		return;
	    }
	    if (m_pver==1 && m_thru==1) {
		string fname = outd+"\\"+cdid+"\\ABSTRACT.CSV";
		PatUtil.MakePatPathDir(fname);
		StringUtil su = new StringUtil();
		// The CSV header line is ver, date, type and ban. The original strings read by Open are
		// preferred so that a file read and rewritten keeps the same text.
		string buf = ver+",";
		if (o_hdate!="") {
		    buf = buf + o_hdate + ",";
		} else {
		    buf = buf + m_pr.CnvDate(hdate, m_pr.YYYYMMDD, m_pr.WWYNMGDPKYYYYDMDDD) + ",";
		}
		if (o_cdtype!="") {
		    buf = buf + o_cdtype + ",";
		} else {
		    buf = buf + cdtype + m_pr.CnvDate(hdate, m_pr.YYYYMMDD, m_pr.WYYKYYYYK) + "-" + nban + ",";
		}
		buf = buf + ban + "\r\n";
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    // Section lines hold the name padded to 40, the range padded to 24 and the count as 5
		    // digits; Open's CSV branch reads these three fields and extracts the ks from the name
		    // with GetKsFromName.
		    buf = buf + su.StringFmt(cki.name, ' ', 40, 0) + "," + su.StringFmt(cki.fpn+"～"+cki.epn, ' ', 24, 0)+","+cki.Count.ToString("00000") + "\r\n";
		}
		su.WriteFileString(fname, buf, su.mEncEUC);
		byte [] obuf = null;
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    if (cki.contentsar.Count>0 && cki.kshts<100) {
			fname = outd+"\\"+cdid+"\\DOCUMENT\\"+cki.ks+"\\CONTENTS1.CSV";
			PatUtil.MakePatPathDir(fname);
			FileStream fs = new FileStream(fname, FileMode.Create);
			for (int j=0;j<cki.contentsar.Count;j++) {
			    MainInfo mi = (MainInfo)cki.contentsar[j];
			    int pos = -1;
			    string ret = MakeTitle(su, mi, ref pos, "1");
			    string ret2 = "";
			    // With m_mver 1, the prefix covers itself: 3 digits, a comma and CRLF add 6. Past
			    // 999 the prefix grows to 4 digits, so 1 more is added; for example, a
			    // 994-character body gives l1 1000 and the prefix "1001,". Otherwise the prefix is
			    // 5 digits, and the extra is 8.
			    if (m_mver==1) {
				int l1 = su.GetStringLength(ret)+6;
				if (l1>999) {
				    ret2 = (l1+1).ToString("0000") + "," + ret + "\r\n";
				} else {
				    ret2 = l1.ToString("000") + "," + ret + "\r\n";
				}
			    } else {
				int l1 = su.GetStringLength(ret)+8;
				ret2 = l1.ToString("00000") + "," + ret + "\r\n";
			    }
			    obuf = enc.GetBytes(ret2);
			    // Only CONTENTS1 records update mi.pos, so the index written afterwards points
			    // into CONTENTS1, not CONTENTS2.
			    mi.pos = (int)fs.Position;
			    fs.Write(obuf, 0, obuf.Length);
			    SetIdTable(ht, mi);
			}
			fs.Close();
			fname = outd+"\\"+cdid+"\\DOCUMENT\\"+cki.ks+"\\CONTENTS2.CSV";
			fs = new FileStream(fname, FileMode.Create);
			for (int j=0;j<cki.contentsar.Count;j++) {
			    MainInfo mi = (MainInfo)cki.contentsar[j];
			    int pos = -1;
			    string ret = MakeTitle(su, mi, ref pos, "2");
			    string ret2 = "";
			    if (m_mver==1) {
				int l1 = su.GetStringLength(ret)+6;
				if (l1>999) {
				    ret2 = (l1+1).ToString("0000") + "," + ret + "\r\n";
				} else {
				    ret2 = l1.ToString("000") + "," + ret + "\r\n";
				}
			    } else {
				int l1 = su.GetStringLength(ret)+8;
				ret2 = l1.ToString("00000") + "," + ret + "\r\n";
			    }
			    obuf = enc.GetBytes(ret2);
			    fs.Write(obuf, 0, obuf.Length);
			}
			fs.Close();
		    }
		}
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    if (cki.contentsar.Count>0) {
			if (m_pver==1 || PatUtil.GetKsType(cki.ks, 0)<3000) {
			    fname = outd+"\\"+cdid+"\\DOCUMENT\\"+cki.ks+"\\INDEX";
			    if (!Directory.Exists(fname)) {
				Directory.CreateDirectory(fname);
			    }
			    // The dry run must come first: MakeDataBlock numbers its data and array blocks
			    // from the totals CalcBlockCount leaves in m_b1cnt and m_b2cnt.
			    CalcBlockCount(cki);
			    MakeDataBlock(cki, outd+"\\"+cdid, mkver);
			    fname = fname + "\\CONTROL";
			    FileStream fs = new FileStream(fname, FileMode.Create);
			    // CONTROL is a 10-byte header (key count, buflen, b1, b2, ba, each 2 bytes)
			    // followed by one 38-byte entry per key list. Each entry holds a 20-byte name, a
			    // 3-byte space-padded key, a 1-byte keydoc flag, keylen, a 4-byte keynum, sblk1,
			    // nblk1, sblk2 and nblk2. For example, two key lists give 86 bytes.
			    int len = cki.keyar.Count*38+10;
			    byte [] cbuf = new byte [len];
			    ByteFunc.SetShort(cki.keyar.Count, cbuf, 0);
			    ByteFunc.SetShort(cki.buflen, cbuf, 2);
			    ByteFunc.SetShort(cki.b1, cbuf, 4);
			    ByteFunc.SetShort(cki.b2, cbuf, 6);
			    ByteFunc.SetShort(cki.ba, cbuf, 8);
			    for (int i1=0;i1<cki.keyar.Count;i1++) {
				CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i1];
				ByteFunc.SetString(ckli.key, cbuf, 38*i1+30, 3, (byte)' ', enc);
				ByteFunc.SetString(ckli.name, cbuf, 38*i1+10, 20, enc);
				if (ckli.keydoc==0) {
				    ByteFunc.SetString("N", cbuf, 38*i1+33, 1);
				} else {
				    ByteFunc.SetString("1", cbuf, 38*i1+33, 1);
				}
				ByteFunc.SetShort(ckli.keylen, cbuf, 38*i1+34);
				ByteFunc.SetInt(ckli.keynum, cbuf, 38*i1+36);
				ByteFunc.SetShort(ckli.sblk1, cbuf, 38*i1+40);
				ByteFunc.SetShort(ckli.nblk1, cbuf, 38*i1+42);
				ByteFunc.SetShort(ckli.sblk2, cbuf, 38*i1+44);
				ByteFunc.SetShort(ckli.nblk2, cbuf, 38*i1+46);
			    }
			    fs.Write(cbuf, 0, len);
			    fs.Close();
			}
		    }
		}
		// IDTABLE is written only here and in the binary branch; the D2 branch returns before
		// reaching this point.
		fname = outd+"\\"+cdid+"\\IDTABLE.CSV";
		string buf3 = "";
		char [] trimch = "()".ToCharArray();
		for (int i=0;i<ht.hsidx.Count;i++) {
		    HTable.HTableDat hd = (HTable.HTableDat)ht.hsidx[i];
		    buf3 = buf3 + hd.key + "," + hd.dat.Trim(trimch) + "\r\n";
		}
		su.WriteFileString(fname, buf3, su.mEncEUC);
	    } else {
		string fname = outd+"\\"+cdid+"\\ABSTRACT"+mkver;
		PatUtil.MakePatPathDir(fname);
		StringUtil su = new StringUtil();
		// A single 2000-byte scratch buffer is reused for every record; each record begins with
		// its total length as 3 digits, including those digits.
		byte [] buf = new byte [2000];
		FileStream fs = new FileStream(fname, FileMode.Create);
		// The header record is 45 bytes: the length, ver (2 bytes), the date (16 bytes) and the
		// type string (24 bytes). Open reads the same offsets after stripping the 3-byte prefix.
		ByteFunc.SetString("045", buf, 0, 3);
		ByteFunc.SetString(ver, buf, 3, 2);
		string dt = "";
		if (o_hdate!="") {
		    dt = o_hdate;
		} else {
		    dt = m_pr.CnvDate(hdate, m_pr.YYYYMMDD, m_pr.WYYKYYYYKDMMDDD);
		}
		ByteFunc.SetString(enc.GetBytes(dt), buf, 5, 16);
		string [] dtt = null;
		if (o_cdtype!="") {
		    dt = o_cdtype + ban + "\r\n";
		    ByteFunc.SetString(enc.GetBytes(dt), buf, 21, 24);
		} else {
		    ByteFunc.SetString(enc.GetBytes(cdtype), buf, 21, 2);
		    // Without an original type string, the text is built from the part of the date before
		    // its first '.', then "-", nban, and ban as six digits; Convert.ToInt32 throws when
		    // ban is not numeric.
		    dtt = dt.Split('.');
		    int nban2 = Convert.ToInt32(ban);
		    dt = dtt[0]+"-"+nban+nban2.ToString("000000")+"\r\n";
		    ByteFunc.SetString(enc.GetBytes(dt), buf, 23, 22);
		}
		fs.Write(buf, 0, 45);
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    int bcnt = cki.bar.Count;
		    // Capped at 100 entries, so the largest record, 70+13*100 = 1370 bytes, fits in the
		    // 2000-byte buffer.
		    if (bcnt>100) {
			bcnt=100;
		    }
		    int len = 70+bcnt*13;
		    ByteFunc.SetString(len.ToString("000"), buf, 0, 3);
		    string bname = "";
		    if (m_pver==2) {
			bname = cki.name+"("+cki.ks+")"+new string(' ', 40);
			ByteFunc.SetString(enc.GetBytes(bname), buf, 3, 40);
		    } else {
			ByteFunc.SetString(enc.GetBytes(cki.name), buf, 3, 40);
		    }
		    // For m_pver 0 and 2 the range is brange when set; otherwise it is fpn followed by the
		    // part of epn after its single '-', or by the whole epn when it does not split into
		    // exactly two parts.
		    if (m_pver==0 || m_pver==2) {
			if (cki.brange=="") {
			    string [] bkeyar = cki.epn.Split('-');
			    if (bkeyar.Length==2) {
				bname = cki.fpn+"～"+bkeyar[1];
			    } else {
				bname = cki.fpn+"～"+cki.epn;
			    }
			} else {
			    bname = cki.brange;
			}
		    } else {
			// For m_pver 1, brange is split at the range mark. Section type 0 converts the first
			// part and keeps the text after '-' in the second part; other types keep characters 2
			// to 9 of each part.
			string [] bkeyar = cki.brange.Replace('～', '\t').Split('\t');
			if (cki.kstype==0) {
			    dt = m_pr.CnvNumber(bkeyar[0], "", "", m_pr.YYYYHNNNNNN, m_pr.WYYHNNNNNN);
			    string [] bkeyar2 = bkeyar[1].Split('-');
			    bname = dt + "～" + bkeyar2[1];
			} else {
			    bname = bkeyar[0].Substring(2, 8) + "～" + bkeyar[1].Substring(2, 8);
			}
		    }
		    ByteFunc.SetString(enc.GetBytes(bname), buf, 43, 19);
		    dt = cki.contentsar.Count.ToString("0000");
		    ByteFunc.SetString(dt, buf, 62, 4);
		    // Only m_pver 0 writes the 13-byte entries from cki.bar, which Open reads back at the
		    // same offsets. Other versions write a zero count and a fixed 83-byte record.
		    if (m_pver==0) {
			ByteFunc.SetString(bcnt.ToString("00"), buf, 66, 2);
			int j = 0;
			for (j=0;j<bcnt;j++) {
			    ByteFunc.SetString((string)cki.bar[j], buf, 68+j*13, 13);
			}
			ByteFunc.SetString("\r\n", buf, 68+j*13, 2);
			fs.Write(buf, 0, 70+bcnt*13);
		    } else {
			ByteFunc.SetString("00\r\n", buf, 66, 17);
			ByteFunc.SetString("083", buf, 0, 3);
			fs.Write(buf, 0, 83);
		    }
		}
		fs.Close();
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    if (cki.contentsar.Count>0 && PatUtil.GetKsType(cki.ks, 0)<1000) {
			fname = outd+"\\"+cdid+"\\DOCUMENT\\"+cki.ks+"\\CONTENTS"+mkver;
			PatUtil.MakePatPathDir(fname);
			fs = new FileStream(fname, FileMode.Create);
			for (int j=0;j<cki.contentsar.Count;j++) {
			    MainInfo mi = (MainInfo)cki.contentsar[j];
			    int pos = -1;
			    // MainInfo.MakeTitle returns the bytes and sets pos to the number of bytes to
			    // write.
			    buf = mi.MakeTitle(su, m_pver, ref pos, m_pr, mkver, enc);
			    mi.pos = (int)fs.Position;
			    fs.Write(buf, 0, pos);
			}
			fs.Close();
		    }
		}
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    if (cki.contentsar.Count>0) {
			if (m_pver==1 || PatUtil.GetKsType(cki.ks, 0)<3000) {
			    fname = outd+"\\"+cdid+"\\DOCUMENT\\"+cki.ks+"\\INDEX"+mkver;
			    if (!Directory.Exists(fname)) {
				Directory.CreateDirectory(fname);
			    }
			    CalcBlockCount(cki);
			    MakeDataBlock(cki, outd+"\\"+cdid, mkver);
			    fname = fname + "\\CONTROL";
			    fs = new FileStream(fname, FileMode.Create);
			    int len = cki.keyar.Count*38+10;
			    buf = new byte [len];
			    ByteFunc.SetShort(cki.keyar.Count, buf, 0);
			    ByteFunc.SetShort(cki.buflen, buf, 2);
			    ByteFunc.SetShort(cki.b1, buf, 4);
			    ByteFunc.SetShort(cki.b2, buf, 6);
			    ByteFunc.SetShort(cki.ba, buf, 8);
			    for (int i1=0;i1<cki.keyar.Count;i1++) {
				CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i1];
				ByteFunc.SetString(ckli.key, buf, 38*i1+30, 3, (byte)' ', enc);
				ByteFunc.SetString(ckli.name, buf, 38*i1+10, 20, enc);
				if (ckli.keydoc==0) {
				    ByteFunc.SetString("N", buf, 38*i1+33, 1);
				} else {
				    ByteFunc.SetString("1", buf, 38*i1+33, 1);
				}
				ByteFunc.SetShort(ckli.keylen, buf, 38*i1+34);
				ByteFunc.SetInt(ckli.keynum, buf, 38*i1+36);
				ByteFunc.SetShort(ckli.sblk1, buf, 38*i1+40);
				ByteFunc.SetShort(ckli.nblk1, buf, 38*i1+42);
				ByteFunc.SetShort(ckli.sblk2, buf, 38*i1+44);
				ByteFunc.SetShort(ckli.nblk2, buf, 38*i1+46);
			    }
			    fs.Write(buf, 0, len);
			    fs.Close();
			}
		    }
		}
		fname = outd+"\\"+cdid+"\\IDTABLE"+mkver;
		string buf3 = "";
		char [] trimch = "()".ToCharArray();
		for (int i=0;i<ht.hsidx.Count;i++) {
		    HTable.HTableDat hd = (HTable.HTableDat)ht.hsidx[i];
		    buf3 = buf3 + hd.key + "," + hd.dat.Trim(trimch) + "\r\n";
		}
		su.WriteFileString(fname, buf3, su.mEncEUC);
	    }
	}
	/// <summary>
	/// Copies the header values and clones each section and key list. m_pr is shared rather than
	/// copied, and o_hdate, o_cdtype, m_mver, m_extendkey and the document reader start fresh in
	/// the copy.
	/// </summary>
	public PCdrom Clone()
	{
	    PCdrom ncl = new PCdrom();
	    ncl.m_pr = m_pr;
	    ncl.ver = ver;
	    ncl.hdate = hdate;
	    ncl.cdtype = cdtype;
	    ncl.nnen = nnen;
	    ncl.nban = nban;
	    ncl.ban = ban;
	    ncl.m_dn = m_dn;
	    ncl.m_pver = m_pver;
	    for (int i=0;i<ksar.Count;i++) {
		CdKsInfo cki = (CdKsInfo)ksar[i];
		ncl.ksar.Add(cki.Clone());
	    }
	    for (int i=0;i<keyar.Count;i++) {
		CdKeyListInfo ckli = (CdKeyListInfo)keyar[i];
		ncl.keyar.Add(ckli.Clone());
	    }
	    return ncl;
	}
	/// <summary>
	/// Returns the text between the first '(' and the next ')', with trailing spaces trimmed; for
	/// example, "X(K1 )" gives "K1". Returns an empty string when there is no such pair.
	/// </summary>
	public string GetKsFromName(string name)
	{
	    string ret = "";
	    int i = name.IndexOf("(");
	    if (i>-1) {
		int j = name.IndexOf(")", i);
		if (j>-1) {
		    ret = name.Substring(i+1, j-i-1);
		    char [] tch = " ".ToCharArray();
		    ret = ret.TrimEnd(tch);
		}
	    }
	    return ret;
	}
	/// <summary>
	/// flg 0 to 3 expect well-formed input and throw otherwise: 0 joins the text inside the
	/// parentheses with the next two '.'-separated numbers as two digits each, so "X(12).3.4" gives
	/// "120304"; 1 takes the first character; 2 takes the text inside the parentheses; 3 takes the
	/// part after the first '-'. flg 10 to 13 are tolerant variants: 10 reads "a.b.c" inside the
	/// parentheses, so "X(7.3.4)" gives "70304"; 12 and 13 return an empty string when there is no
	/// '(' or no '-'.
	/// </summary>
	public string CnvPCd(string hdat, int flg)
	{
	    string ret = "";
	    if (flg==0) {
		string [] s1 = hdat.Split('.');
		int s = s1[0].IndexOf('(');
		int d = s1[0].IndexOf(')');
		string str = s1[0].Substring(s+1, d-s-1);
		int y = Convert.ToInt32(s1[1]);
		int m = Convert.ToInt32(s1[2]);
		ret = str+y.ToString("00")+m.ToString("00");
	    } else if (flg==1) {
		ret = hdat.Substring(0, 1);
	    } else if (flg==2) {
		int s = hdat.IndexOf('(');
		int d = hdat.IndexOf(')');
		ret = hdat.Substring(s+1, d-s-1);
	    } else if (flg==3) {
		string [] s1 = hdat.Split('-');
		ret = s1[1];
	    } else if (flg==10) {
		int s = hdat.IndexOf('(');
		int d = hdat.IndexOf(')');
		if (s>-1) {
		    string str = hdat.Substring(s+1, d-s-1);
		    string [] s1 = str.Split('.');
		    ret = s1[0] + Convert.ToInt32(s1[1]).ToString("00") + Convert.ToInt32(s1[2]).ToString("00");
		}
	    } else if (flg==11) {
		ret = hdat.Substring(0, 1);
	    } else if (flg==12) {
		int s = hdat.IndexOf('(');
		int d = hdat.IndexOf(')');
		if (s>-1) {
		    ret = hdat.Substring(s+1, d-s-1);
		}
	    } else if (flg==13) {
		string [] s1 = hdat.Split('-');
		if (s1.Length>1) {
		    ret = s1[1];
		}
	    }
	    return ret;
	}
	/// <summary>
	/// Probes, in order, ABSTRACT.CSV, then ABSTRACT plus m_extendkey, then dn itself as an .xml
	/// file. Returns 0 on success, -1 when none of these exists, and -2 when reading or parsing
	/// throws. ksar is appended to, not cleared, so sections from an earlier Open remain until
	/// Close.
	/// </summary>
	public int Open(string dn)
	{
	    int rcode = 0;
	    m_dn = dn;
	    string fname = dn+"\\ABSTRACT.CSV";
	    if (File.Exists(fname)) {
		m_pver = 1;
		try {
		    FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
		    StreamReader sr = new StreamReader(fs, enc);
		    string line = sr.ReadLine();
		    // A first line of exactly "D2" selects the D2 layout: date line, type line, ban line,
		    // then section lines with five fields. Any other first line is the comma-separated CSV
		    // header.
		    if (line=="D2") {
			m_mver = 10;
			m_pver = 2;
			line = sr.ReadLine();
			hdate = CnvPCd(line, 10);
			line = sr.ReadLine();
			cdtype = CnvPCd(line, 11);
			nnen = CnvPCd(line, 12);
			nban = CnvPCd(line, 13);
			ban = sr.ReadLine();
			line = sr.ReadLine();
			while (line!=null) {
			    CdKsInfo cki = new CdKsInfo();
			    string [] lars = line.Split(',');
			    cki.name = lars[0];
			    cki.ename = lars[1];
			    cki.ks = lars[2];
			    cki.ksno = PatUtil.GetKsType(cki.ks, 0);
			    cki.kstype = PatUtil.GetKsType(cki.ks, 1);
			    cki.kshts = PatUtil.GetKsType(cki.ks, 0);
			    cki.brange = lars[3];
			    cki.Count = Convert.ToInt32(lars[4]);
			    ksar.Add(cki);
			    line = sr.ReadLine();
			}
		    } else {
			string [] lars = line.Split(',');
			ver = lars[0];
			if (m_pr!=null) {
			    m_mver = m_pr.GetMVer(ver);
			}
			o_hdate = lars[1];
			hdate = CnvPCd(lars[1], 0);
			o_cdtype = lars[2];
			cdtype = CnvPCd(lars[2], 1);
			nnen = CnvPCd(lars[2], 2);
			nban = CnvPCd(lars[2], 3);
			ban = lars[3];
			line = sr.ReadLine();
			while (line!=null) {
			    CdKsInfo cki = new CdKsInfo();
			    var lars2 = line.Split(',');
			    cki.name = lars2[0];
			    cki.ks = GetKsFromName(cki.name);
			    cki.ksno = PatUtil.GetKsType(cki.ks, 0);
			    cki.kstype = PatUtil.GetKsType(cki.ks, 1);
			    cki.kshts = PatUtil.GetKsType(cki.ks, 0);
			    cki.brange = lars2[1];
			    cki.Count = Convert.ToInt32(lars2[2]);
			    ksar.Add(cki);
			    line = sr.ReadLine();
			}
		    }
		    sr.Close();
		    fs.Close();
		}
		catch {
		    rcode = -2;
		}
	    } else {
		fname = dn+"\\ABSTRACT"+m_extendkey;
		if (File.Exists(fname)) {
		    m_pver = 0;
		    m_mver = 0;
		    try {
			FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
			byte [] buf = new byte [3];
			int c = 0;
			int len = fs.Read(buf, 0, 3);
			// Each binary record starts with a 3-digit total length that includes those digits, so
			// the body is length-3 bytes. A non-numeric prefix makes CnvToInt return -1, and the
			// body is not read. The first record is the header; every later record describes one
			// section.
			while (len==3) {
			    int a = CnvToInt(buf);
			    if (a>-1) {
				a = a-3;
				byte [] cbuf = new byte [a];
				fs.Read(cbuf, 0, a);
				if (c==0) {
				    ver = enc.GetString(cbuf, 0, 2);
				    string dt = enc.GetString(cbuf, 2, 16);
				    o_hdate = dt;
				    hdate = CnvPCd(dt, 0);
				    dt = enc.GetString(cbuf, 18, 16);
				    o_cdtype = dt;
				    cdtype = CnvPCd(dt, 1);
				    nnen = CnvPCd(dt, 2);
				    nban = CnvPCd(dt, 3);
				    ban = enc.GetString(cbuf, 34, 6);
				} else {
				    CdKsInfo cki = new CdKsInfo();
				    cki.name = enc.GetString(cbuf, 0, 40);
				    cki.ks = GetKsFromName(cki.name);
				    cki.kstype = PatUtil.GetKsType(cki.ks, 1);
				    cki.kshts = PatUtil.GetKsType(cki.ks, 0);
				    cki.brange = enc.GetString(cbuf, 40, 19);
				    string dt = "";
				    int startpos = 59;
				    if (m_extendkey=="") {
					dt = enc.GetString(cbuf, startpos, 4);
					startpos+=4;
				    } else { 
					dt = enc.GetString(cbuf, startpos, 4);
					startpos+=4;
				    }
				    cki.Count = Convert.ToInt32(dt);
				    dt = enc.GetString(cbuf, startpos, 2);
				    startpos+=2;
				    int bcnt = Convert.ToInt32(dt);
				    for (int i=0;i<bcnt;i++) {
					dt = enc.GetString(cbuf, startpos+i*13, 13);
					cki.bar.Add(dt);
				    }
				    ksar.Add(cki);
				}
			    }
			    c++;
			    len = fs.Read(buf, 0, 3);
			}
			fs.Close();
		    }
		    catch {
			rcode = -2;
		    }
		} else {
		    if (File.Exists(dn)) {
			FileInfo fi = new FileInfo(dn);
			// An .xml file sets m_pver 10 and m_mver 20. Its lines are fed to WsString, which
			// restarts at each line equal to the UTF-8 XML declaration. A file with any other
			// extension leaves rcode at 0.
			if (fi.Extension.ToLower()==".xml") {
			    m_pver = 10;
			    m_mver = 20;
			    WsString wcnv = new WsString();
			    FileStream fileStream = new FileStream(dn, FileMode.Open, FileAccess.Read);
			    StreamReader streamReader = new StreamReader(fileStream, System.Text.Encoding.ASCII);
			    String line = streamReader.ReadLine();
			    while (line!=null) {
				if (line=="<?xml version=\"1.0\" encoding=\"UTF-8\"?>") {
				    wcnv.GetString();
				    wcnv = new WsString();
				    wcnv.Write(line);
				} else {
				    wcnv.Write(line);
				}
				line = streamReader.ReadLine();
			    }
			    wcnv.GetString();
			    streamReader.Close();
			    fileStream.Close();
			}
		    } else {
			rcode = -1;
		    }
		}
	    }
	    // Gaiji data is loaded only after a successful open.
	    if (rcode==0) {
		if (Directory.Exists(m_dn+"\\GAIJI")) {
		    ByteFile bf = new ByteFile();
		    m_gaiji = bf.ReadFile(m_dn+"\\GAIJI\\font.32");
		    m_gindex = bf.ReadFile(m_dn+"\\GAIJI\\GAIINDEX");
		}
	    }
	    return rcode;
	}
	/// <summary>
	/// Releases the loaded contents, the key tables and the flat list, so that Open can be called
	/// again; header strings, m_pver and m_dn are left as they are.
	/// </summary>
	public void Close()
	{
	    for (int i=0;i<ksar.Count;i++) {
		CdKsInfo cki = (CdKsInfo)ksar[i];
		cki.contentsar.Clear();
		for (int j=0;j<cki.keyar.Count;j++) {
		    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[j];
		    ckli.ht.hsidx.Clear();
		}
	    }
	    ksar.Clear();
	    keyar.Clear();
	    if (m_cdlst!=null) {
		m_cdlst.Clear();
	    }
	    Count = 0;
	}
	/// <summary>
	/// Reads PCdrom.xml from cdn, which may differ from m_dn; m_topNode keeps its previous value
	/// when the file is missing.
	/// </summary>
	public void SetBaseKey(String cdn)
	{
		String fname = cdn+"\\PCdrom.xml";
		if (File.Exists(fname)) {
			XmlDocument baseDoc = new XmlDocument();
			baseDoc.Load(fname);
			m_topNode = baseDoc.SelectSingleNode("/top");
		}
	}
	public void SetChoosenImgList()
	{
		String fname = m_dn+"\\ChoosenImgList.xml";
		if (File.Exists(fname)) {
			XmlDocument bDoc = new XmlDocument();
			bDoc.Load(fname);
			m_INode = bDoc.SelectSingleNode("/top/ImageNos");
		}
	}
	/// <summary>
	/// With a loaded image list, returns the No of the ImageNo matching both Ks and File; -1
	/// becomes 1, and no match returns def. Without a list, the number is read from the .pos file
	/// next to the document.
	/// </summary>
	public int GetFirstImageNo(string ks, string file, int def)
	{
	    int ret = def;
	    if (m_INode!=null) {
		XmlNode cnode = m_INode.SelectSingleNode("ImageNo[Ks='"+ks+"' and File='"+file+"']");
		if (cnode!=null) {
		    ret = XmlUtil.GetInnerInt(cnode, "No", def);
		    if (ret==-1) {
			ret = 1;
		    }
		}
	    } else {
		string ffname = GetPatPath(ks, 0, file);
		ret = PatUtil.GetFirstImageNoByPosFile(ffname+".pos", m_pver);
	    }
	    return ret;
	}
	public bool IsMKey(string key)
	{
	    foreach (string mk in m_mkeys.Split(',')) {
		if (mk==key) {
		    return true;
		}
	    }
	    return false;
	}
        public string GetCdId()
        {
	    string ret = hdate + cdtype + ver + ban + nban;
	    return ret;
        }
        public string GetCdName()
        {
            string ret = cdtype+hdate+nban;
            return ret;
        }
	public string GetCdTohId()
        {
            string ret = cdtype+hdate+nban;
            return ret;
	}
        /// <summary>
        /// Maps a number string to a file name by version and section type, for example: m_pver 1
        /// type 0 "A-12" gives "A000012"; type 1 "x-123" gives "0000000123"; type 2 "ab12/5" gives
        /// "12000005"; m_pver 0 type 3 "42" gives "00000042"; m_pver 2 type 10 "K/7" gives "K" with
        /// eban "_007". Any exception, and any unlisted type, yields an empty string.
        /// </summary>
        public string MakeFileName(string pn, CdKsInfo cki, string mkver, ref string eban)
        {
	    string ret = "";
	    try {
		if (m_pver==0) {
		    switch (cki.kstype) {
		    case 0:
			ret = m_pr.CnvNumber(pn, "", "", m_pr.WYYHNNNNNN, m_pr.YYNNNNNN);
			break;
		    case 1:
			string [] fi = pn.Split('-');
			int no = Convert.ToInt32(fi[1]);
			ret = no.ToString("00000000");
			break;
		    case 2:
			string [] fi2 = pn.Split('/');
			int no2 = Convert.ToInt32(fi2[1]);
			ret = fi2[0].Substring(2) + no2.ToString("000000");
			break;
		    case 3:
			int no4 = Convert.ToInt32(pn);
			ret = no4.ToString("00000000");
			break;
		    default:
			break;
		    }
		} else if (m_pver==1) {
		    switch (cki.kstype) {
		    case 0:
			string [] fi = pn.Split('-');
			int no = Convert.ToInt32(fi[1]);
			ret = fi[0] + no.ToString("000000");
			break;
		    case 1:
			string [] fi3 = pn.Split('-');
			int no3 = Convert.ToInt32(fi3[1]);
			ret = no3.ToString("0000000000");
			break;
		    case 2:
			string [] fi2 = pn.Split('/');
			int no2 = Convert.ToInt32(fi2[1]);
			ret = fi2[0].Substring(2) + no2.ToString("000000");
			break;
		    default:
			break;
		    }
		} else if (m_pver==2) {
		    switch (cki.kstype) {
		    case 10:
			string [] fi = pn.Split('/');
			if (fi.Length>1) {
			    int no = Convert.ToInt32(fi[1]);
			    ret = fi[0];
			    eban = "_"+no.ToString("000");
			} else {
			    ret = fi[0];
			}
			break;
		    default:
			break;
		    }
		}
	    }
	    catch {
	    }
	    return ret;
        }
        /// <summary>
        /// Collects the name before the first '.' of each .xml, .txt or .sgm file found exactly
        /// three directory levels below the start directory; files at shallower levels are not
        /// collected.
        /// </summary>
        public void GetXmlTxtFiles(ArrayList ar, string dn, int lvl)
        {
	    if (lvl==3) {
		foreach (string fn in Directory.GetFiles(dn)) {
		    FileInfo fi = new FileInfo(fn);
		    if (fi.Extension.ToLower()==".xml" || fi.Extension.ToLower()==".txt" || fi.Extension.ToLower()==".sgm") {
			string [] tars = fi.Name.Split('.');
			ar.Add(tars[0]);
		    }
		}
	    } else {
		if (Directory.Exists(dn)) {
		    string [] dns = Directory.GetDirectories(dn);
		    for (int i=0;i<dns.Length;i++) {
			GetXmlTxtFiles(ar, dns[i], lvl+1);
		    }
		}
	    }
        }
        public ArrayList GetXmlTxtFiles(string dn)
        {
	    ArrayList ar = new ArrayList();
	    GetXmlTxtFiles(ar, dn, 0);
	    return ar;
        }
	/// <summary>
	/// Counts consecutive ASCII digit bytes from pos, stopping at 10; for example, "012abc" gives
	/// 3. Contents readers use it to detect whether a 3-digit title length is present.
	/// </summary>
	public int GetNumberLenFromBuf(byte [] lbuf, int pos)
	{
	    int j;
	    int nlen = 0;
	    for (j=0;j<10;j++) {
		if (lbuf[pos+j]<0x30 || lbuf[pos+j]>0x39) {
		    return nlen;
		}
		nlen++;
	    }
	    return nlen;
	}
	/// <summary>
	/// Reads one binary contents record at file position mpos, but only when neither CSV contents
	/// file exists; otherwise, or when the size prefix is blank, it returns null. Fields are fixed
	/// byte counts in EUC-JP, so lengths are in bytes, not characters.
	/// </summary>
	public MainInfo GetMainInfo(string ks, int mpos)
	{
	    MainInfo ret = null;
	    string fname = m_dn+"\\DOCUMENT\\"+ks+"\\CONTENTS1.CSV";
	    if (!File.Exists(fname)) {
		fname = m_dn+"\\DOCUMENT\\"+ks+"\\CONTENTS.CSV";
		if (!File.Exists(fname)) {
		    fname = m_dn+"\\DOCUMENT\\"+ks+"\\CONTENTS"+m_extendkey;
		    if (File.Exists(fname)) {
			char [] spchs = " \0".ToCharArray();
			FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
			fs.Seek(mpos, SeekOrigin.Begin);
			// The size prefix is 3 digits, or 4 when m_extendkey is "1", and the total it gives
			// includes the prefix itself.
			int MEN = 3;
			if (m_extendkey=="1") {
			    MEN = 4;
			}
			byte [] lbuf = new byte [MEN];
			int len = fs.Read(lbuf, 0, MEN);
			if (len==MEN) {
			    string dataSize = Encoding.Default.GetString(lbuf);
			    dataSize = dataSize.TrimEnd(spchs);
			    if (dataSize!="") {
				int alen = Convert.ToInt32(dataSize);
				byte [] abuf = new byte [alen-MEN];
				len = fs.Read(abuf, 0, alen-MEN);
				int pos = 0;
				ret = new MainInfo();
				ret.pos = mpos;
				ret.ks = ks;
				ret.kstype = PatUtil.GetKsType(ret.ks, 0);

				ret.bk = Encoding.Default.GetString(abuf, pos, 5);
				pos+=5;
				string str = "";
				if (m_extendkey=="") {
				    str = enc.GetString(abuf, pos, 2);
				    pos += 2;
				    if (str!="  ") {
					ret.si.Add(str);
				    }
				} else {
				    str = enc.GetString(abuf, pos, 2);
				    pos += 2;
				    int cnt = Convert.ToInt32(str);
				    for (int i=0;i<cnt;i++) {
					str = enc.GetString(abuf, pos, 2);
					pos += 2;
					ret.si.Add(str);
				    }
				}
				int wnol = 11;
				if (m_extendkey=="1") {
				    str = Encoding.Default.GetString(abuf, pos, 2);
				    pos += 2;
				    wnol = Convert.ToInt32(str);
				    ret.wpn = enc.GetString(abuf, pos, wnol);
				    pos+=wnol;
				} else {
				    ret.wpn = enc.GetString(abuf, pos, wnol);
				    pos+=wnol;
				}
				CdKsInfo cki = GetKsInfo(ks);
				ret.file = MakeFileName(ret.wpn, cki, m_extendkey, ref ret.eban);
				ret.an = enc.GetString(abuf, pos, 11);
				pos+=11;
				str = Encoding.Default.GetString(abuf, pos, 2);
				pos += 2;
				int cnt2 = Convert.ToInt32(str);
				for (int i=0;i<cnt2;i++) {
				    str = enc.GetString(abuf, pos, 20);
				    pos += 20;
				    ret.ipc.Add(str);
				}
				// The title length is read only when exactly three digits follow; otherwise the
				// title stays unset and reading continues at the pa count.
				int tnol = GetNumberLenFromBuf(abuf, pos);
				if (tnol==3) {
				    str = enc.GetString(abuf, pos, 3);
				    pos += 3;
				    int tls = Convert.ToInt32(str);
				    if (tls>0) {
					ret.title = enc.GetString(abuf, pos, tls);
					pos+=tls;
				    }
				}
				str = enc.GetString(abuf, pos, 2);
				pos += 2;
				int cnt3 = Convert.ToInt32(str);
				for (int i=0;i<cnt3;i++) {
				    CdPaInfo pai = new CdPaInfo();
				    str = enc.GetString(abuf, pos, 2);
				    pos += 2;
				    len = Convert.ToInt32(str);
				    pai.co = enc.GetString(abuf, pos, len);
				    pos+=len;
				    str = enc.GetString(abuf, pos, 3);
				    pos += 3;
				    len = Convert.ToInt32(str);
				    pai.name = enc.GetString(abuf, pos, len);
				    pos+=len;
				    pai.num = enc.GetString(abuf, pos, 11);
				    pos+=11;
				    ret.pa.Add(pai);
				}
			    }
			}
			fs.Close();
		    }
		}
	    }
	    return ret;
	}
	/// <summary>
	/// Fills contentsar from the first contents source that exists: CONTENTS1.CSV, CONTENTS.CSV,
	/// binary CONTENTS plus m_extendkey, or failing all of these, a scan of document files. Each
	/// record's pos is its start offset in that file, which is the value the binary key index
	/// stores.
	/// </summary>
	public void ReadKsContents(CdKsInfo cki)
	{
	    string fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\CONTENTS1.CSV";
	    if (File.Exists(fname)) {
		PatReki.KsInfo ksi = m_pr.GetKsInfo("key", cki.ks.ToUpper());
		LineFile lf = new LineFile();
		if (lf.Open(fname, enc)) {
		    lf.bufsize = (int)lf.Length;
		    char [] cch = " ".ToCharArray();
		    int pos = 0;
		    string line = lf.ReadLine();
		    while (line!=null) {
			string [] lars = line.Split(',');
			// When m_mver is still -1, the width of the first length prefix decides it: 5 digits
			// gives 2, anything else gives 1.
			if (m_mver==-1) {
			    if (lars[0].Length==5) {
				m_mver = 2;
			    } else {
				m_mver = 1;
			    }
			}
			MainInfo mi = new MainInfo();
			mi.pos = pos;
			mi.ks = cki.ks;
			mi.kstype = PatUtil.GetKsType(mi.ks, 0);
			mi.kssno = ksi.sort;
			mi.bk = lars[1].TrimEnd(cch);
			mi.pn = lars[2].TrimEnd(cch);
			mi.file = MakeFileName(mi.pn, cki, "", ref mi.eban);
			mi.wpn = PatUtil.GetDocumentTitle(m_pr, mi.ks, mi.file);
			mi.an = lars[3].TrimEnd(cch);
			int sic = Convert.ToInt32(lars[4]);
			int i=0;
			for (i=0;i<sic;i++) {
			    mi.si.Add(lars[5+i]);
			}
			int ipcc = Convert.ToInt32(lars[5+sic]);
			for (i=0;i<ipcc;i++) {
			    mi.ipc.Add(lars[5+sic+1+i]);
			}
			// The title field is always present even when its length is zero, so the index of the
			// pa count is fixed at two past the title length, and each pa entry spans five fields.
			int titl = Convert.ToInt32(lars[5+sic+1+ipcc]);
			if (titl>0) {
			    titl = 1;
			}
			if (titl>0) {
			    mi.title = lars[5+sic+1+ipcc+titl];
			}
			int pac = Convert.ToInt32(lars[5+sic+1+ipcc+2]);
			for (i=0;i<pac;i++) {
			    CdPaInfo pai = new CdPaInfo();
			    pai.co = lars[5+sic+1+ipcc+4+i*5];
			    pai.num = lars[5+sic+1+ipcc+5+i*5];
			    pai.name = lars[5+sic+1+ipcc+7+i*5];
			    mi.pa.Add(pai);
			}
			cki.contentsar.Add(mi);
			pos = lf.curPos;
			line = lf.ReadLine();
		    }
		    lf.Close();
		}
	    } else {
		fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\CONTENTS.CSV";
		if (File.Exists(fname)) {
		    LineFile lf = new LineFile();
		    if (lf.Open(fname, enc)) {
			int pos = 0;
			// Array Start Pos
			string line = lf.ReadLine();
			// The first line supplies the column titles; the second header row is skipped, and the
			// position is taken after it, so the first data record's pos is its own start.
			ISTitle its = new ISTitle(line);
			line = lf.ReadLine();
			pos = lf.curPos;
			// Array Data
			line = lf.ReadLine();
			while (line!=null) {
			    string [] lars = line.Split(',');
			    MainInfo mi = new MainInfo();
			    mi.pos = pos;
			    mi.ks = cki.ks;
			    mi.kstype = PatUtil.GetKsType(mi.ks, 0);
			    mi.bk = "";
			    if (lars[0]!="")
				mi.si.Add(lars[0]);
			    mi.wpn = its.GetData(lars, "登録番号");
			    mi.file = MakeFileName(mi.wpn, cki, "", ref mi.eban);
			    mi.pd = its.GetData(lars, "登録日");
			    mi.an = its.GetData(lars, "出願番号");
			    mi.ad = its.GetData(lars, "出願日");
			    mi.ipc.Add(its.GetData(lars, "意匠分類"));
			    mi.title = its.GetData(lars, "意匠に係る物品");
			    CdPaInfo pai = new CdPaInfo();
			    pai.co = its.GetData(lars, "都道府県国等");
			    pai.name = its.GetData(lars, "意匠権者");
			    mi.pa.Add(pai);
			    cki.contentsar.Add(mi);
			    pos = lf.curPos;
			    line = lf.ReadLine();
			}
			lf.Close();
		    }
		} else {
		    fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\CONTENTS"+m_extendkey;
		    if (File.Exists(fname)) {
			PatReki.KsInfo ksi = m_pr.GetKsInfo("key", cki.ks.ToUpper());
			char [] spchs = " \0".ToCharArray();
			FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
			int MEN = 3;
			if (m_extendkey=="1") {
			    MEN = 4;
			}
			byte [] lbuf = new byte [MEN];
			int ppos = 0;
			int len = fs.Read(lbuf, 0, MEN);
			while (len==MEN) {
			    string dataSize = Encoding.Default.GetString(lbuf);
			    dataSize = dataSize.TrimEnd(spchs);
			    if (dataSize!="") {
				int alen = Convert.ToInt32(dataSize);
				byte [] abuf = new byte [alen-MEN];
				len = fs.Read(abuf, 0, alen-MEN);
				int pos = 0;
				MainInfo mi = new MainInfo();
				mi.pos = ppos;
				mi.ks = cki.ks;
				mi.kstype = PatUtil.GetKsType(mi.ks, 0);
				mi.kssno = ksi.sort;
				mi.bk = Encoding.Default.GetString(abuf, pos, 5);
				pos+=5;
				string str = "";
				// A record whose si contains that marker keeps only bk and si but is still added,
				// so indexes stay aligned with record order.
				bool ktban = false;
				if (m_extendkey=="") {
				    str = enc.GetString(abuf, pos, 2);
				    pos += 2;
				    if (str!="  ") {
					mi.si.Add(str);
					if (str=="欠") {
					    ktban = true;
					}
				    }
				} else {
				    str = enc.GetString(abuf, pos, 2);
				    pos += 2;
				    int cnt = Convert.ToInt32(str);
				    for (int i=0;i<cnt;i++) {
					str = enc.GetString(abuf, pos, 2);
					pos += 2;
					mi.si.Add(str);
					if (str=="欠") {
					    ktban = true;
					}
				    }
				}
				if (!ktban) {
				    int wnol = 11;
				    if (m_extendkey=="1") {
					str = Encoding.Default.GetString(abuf, pos, 2);
					pos += 2;
					wnol = Convert.ToInt32(str);
					mi.pn = enc.GetString(abuf, pos, wnol);
					pos+=wnol;
				    } else {
					mi.pn = enc.GetString(abuf, pos, wnol);
					pos+=wnol;
				    }
				    mi.file = MakeFileName(mi.pn, cki, m_extendkey, ref mi.eban);
				    mi.an = enc.GetString(abuf, pos, 11);
				    pos+=11;
				    mi.wpn = PatUtil.GetDocumentTitle(m_pr, mi.ks, mi.file);
				    str = Encoding.Default.GetString(abuf, pos, 2);
				    pos += 2;
				    int cnt2 = Convert.ToInt32(str);
				    for (int i=0;i<cnt2;i++) {
					str = enc.GetString(abuf, pos, 20);
					pos += 20;
					mi.ipc.Add(str);
				    }
				    int tnol = GetNumberLenFromBuf(abuf, pos);
				    if (tnol==3) {
					str = enc.GetString(abuf, pos, 3);
					pos += 3;
					int tls = Convert.ToInt32(str);
					if (tls>0) {
					    mi.title = enc.GetString(abuf, pos, tls);
					    pos+=tls;
					}
				    }
				    str = enc.GetString(abuf, pos, 2);
				    pos += 2;
				    int cnt3 = Convert.ToInt32(str);
				    for (int i=0;i<cnt3;i++) {
					CdPaInfo pai = new CdPaInfo();
					str = enc.GetString(abuf, pos, 2);
					pos += 2;
					len = Convert.ToInt32(str);
					pai.co = enc.GetString(abuf, pos, len);
					pos+=len;
					str = enc.GetString(abuf, pos, 3);
					pos += 3;
					len = Convert.ToInt32(str);
					pai.name = enc.GetString(abuf, pos, len);
					pos+=len;
					pai.num = enc.GetString(abuf, pos, 11);
					pos+=11;
					mi.pa.Add(pai);
				    }
				}
				cki.contentsar.Add(mi);
			    }
			    // The next record's position is taken from the stream before its prefix is read.
			    ppos = (int)fs.Seek(0, SeekOrigin.Current);
			    len = fs.Read(lbuf, 0, MEN);
			}
			fs.Close();
		    } else {
			fname = m_dn+"\\DOCUMENT\\"+cki.ks;
			ArrayList ar = GetXmlTxtFiles(fname);
			// When no document file is found three levels down, a 99999999.TXT directly in the
			// section folder is used instead; the list is sorted so that order does not depend on
			// the directory listing.
			if (ar.Count==0) {
			    fname = fname+"\\99999999.TXT";
			    if (File.Exists(fname)) {
				ar.Add("99999999");
			    }
			}
			ar.Sort();
			for (int i=0;i<ar.Count;i++) {
			    string file = (string)ar[i];
			    MainInfo mi = new MainInfo();
			    mi.pos = -1;
			    mi.ks = cki.ks;
			    mi.kstype = PatUtil.GetKsType(mi.ks, 0);
			    mi.bk = "";
			    mi.wpn = "";
			    mi.file = file;
			    mi.an = "";
			    mi.title = "";
			    cki.contentsar.Add(mi);
			}
		    }
		}
	    }
	}
	/// <summary>
	/// For each section, contents are read and posht is filled with position-to-index pairs. This
	/// must run before ReadKeyData, whose binary decoding resolves pointers through posht.
	/// </summary>
	public void ReadContents()
	{
	    for (int i=0;i<ksar.Count;i++) {
		CdKsInfo cki = (CdKsInfo)ksar[i];
		ReadKsContents(cki);
		for (int j=0;j<cki.contentsar.Count;j++) {
		    MainInfo mi = (MainInfo)cki.contentsar[j];
		    cki.posht[mi.pos] = new PosId(j);
		}
		Count+=cki.contentsar.Count;
	    }
	}
	/// <summary>
	/// Maps the English key names from CONTROL.CSV to the short codes the search and conversion
	/// code compares against; any other name comes back unchanged.
	/// </summary>
	public string ConvertShortKeyName(string lkey)
	{
	    if (lkey=="Registration Number") {
		return "RN";
	    } else if (lkey=="Article") {
		return "AR";
	    } else if (lkey=="Classification") {
		return "OC";
	    } else if (lkey=="Locarno Classification") {
		return "LC";
	    } else if (lkey=="D-term") {
		return "DT";
	    } else if (lkey=="Application Number") {
		return "AN";
	    } else if (lkey=="Priority Number") {
		return "PR";
	    } else if (lkey=="Number of Appeal/Trial") {
		return "TN";
	    } else if (lkey=="Creator") {
		return "CT";
	    } else if (lkey=="Identification Number (Owner)") {
		return "ASC";
	    } else if (lkey=="Owner") {
		return "AS";
	    } else if (lkey=="Identification Number (Attorney)") {
		return "ATC";
	    } else if (lkey=="Attorney") {
		return "AT";
	    } else if (lkey=="") {
		return "";
	    } else if (lkey=="") {
		return "";
	    } else if (lkey=="") {
		return "";
	    } else if (lkey=="") {
		return "";
	    } else if (lkey=="") {
		return "";
	    } else if (lkey=="") {
		return "";
	    }
	    return lkey;
	}
	/// <summary>
	/// The binary CONTROL uses the 10-byte header and 38-byte entries that MakeAbstruct writes; a
	/// flag byte of 'N' (0x4E) means keydoc 0. The CSV fallback fixes buflen at 2048 and skips its
	/// count line.
	/// </summary>
	public void ReadKsKeyList(CdKsInfo cki)
	{
	    int no;
	    string fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\INDEX"+m_extendkey+"\\CONTROL";
	    if (File.Exists(fname)) {
		FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
		byte [] abuf = new byte[fs.Length];
		fs.Read(abuf, 0, (int)fs.Length);
		fs.Close();
		int cnt = ByteFunc.SubShort(abuf, 0);
		cki.buflen = ByteFunc.SubShort(abuf, 2);
		cki.b1 = ByteFunc.SubShort(abuf, 4);
		cki.b2 = ByteFunc.SubShort(abuf, 6);
		cki.ba = ByteFunc.SubShort(abuf, 8);
		char [] spch = " \0".ToCharArray();
		for (no=0;no<cnt;no++) {
		    CdKeyListInfo ckli = new CdKeyListInfo();
		    ckli.key = ByteFunc.SubString(abuf, 38*no+30, 3, enc);
		    ckli.key = ckli.key.TrimEnd(spch);
		    ckli.name = ByteFunc.SubString(abuf, 38*no+10, 20, enc);
		    ckli.name = ckli.name.TrimEnd(spch);
		    if (abuf[38*no+33]==0x4E) {
			ckli.keydoc = 0;
		    } else {
			ckli.keydoc = 1;
		    }
		    ckli.keylen = ByteFunc.SubShort(abuf, 38*no+34);
		    ckli.keynum = ByteFunc.SubInt(abuf, 38*no+36);
		    ckli.sblk1 = ByteFunc.SubShort(abuf, 38*no+40);
		    ckli.nblk1 = ByteFunc.SubShort(abuf, 38*no+42);
		    ckli.sblk2 = ByteFunc.SubShort(abuf, 38*no+44);
		    ckli.nblk2 = ByteFunc.SubShort(abuf, 38*no+46);
		    cki.keyar.Add(ckli);
		}
	    } else {
		fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\INDEX\\CONTROL.CSV";
		if (File.Exists(fname)) {
		    cki.buflen = 2048;
		    LineFile lf = new LineFile();
		    if (lf.Open(fname, enc)) {
			string line = lf.ReadLine();
			line = lf.ReadLine();
			while (line!=null) {
			    CdKeyListInfo ckli = new CdKeyListInfo();
			    string [] lars = line.Split(',');
			    ckli.name = lars[0];
			    ckli.ename = lars[1];
			    ckli.key = ConvertShortKeyName(lars[1]);
			    ckli.lkey = lars[2];
			    ckli.kid = lars[3];
			    ckli.keynum = Convert.ToInt32(lars[4]);
			    cki.keyar.Add(ckli);
			    line = lf.ReadLine();
			}
			lf.Close();
		    }
		}
	    }
	}
	public bool IsKeyArray(string key)
	{
	    for (int i=0;i<keyar.Count;i++) {
		CdKeyListInfo ckl = (CdKeyListInfo)keyar[i];
		if (ckl.key==key) {
		    return true;
		}
	    }
	    return false;
	}
	/// <summary>
	/// Keeps the first list seen for each key, so sections read later cannot replace it.
	/// </summary>
	public void AddKeyList(ArrayList kar)
	{
	    for (int i=0;i<kar.Count;i++) {
		CdKeyListInfo ckl = (CdKeyListInfo)kar[i];
		if (!IsKeyArray(ckl.key)) {
		    keyar.Add(ckl);
		}
	    }
	}
	public void ReadKeyList()
	{
	    for (int i=0;i<ksar.Count;i++) {
		CdKsInfo cki = (CdKsInfo)ksar[i];
		ReadKsKeyList(cki);
		AddKeyList(cki.keyar);
	    }
	}
	/// <summary>
	/// Returns an empty list while m_topNode is null; keys with no Type node are returned only when
	/// gtype is "Other".
	/// </summary>
	public ArrayList GetKeysByType(string gtype)
	{
	    ArrayList retar = new ArrayList();
	    for (int i=0;i<keyar.Count;i++) {
		CdKeyListInfo ckl = (CdKeyListInfo)keyar[i];
		if (m_topNode!=null) {
		    XmlNode knode = m_topNode.SelectSingleNode("Keys/Key/Id[.='"+ckl.key+"']/../Type");
		    if (knode!=null) {
			if (knode.InnerText==gtype) {
			    retar.Add(ckl);
			}
		    } else {
			if (gtype=="Other") {
			    retar.Add(ckl);
			}
		    }
		}
	    }
	    return retar;
	}
	public int GetMainNoByPos(CdKsInfo cki, int ptr)
	{
	    if (cki.posht[ptr]!=null) {
		PosId idid = (PosId)cki.posht[ptr];
		return idid.Id;
	    } else {
		return -1;
	    }
	}
	/// <summary>
	/// Linear match on file plus eban, the same form that GetContentsFile writes; returns -1 when
	/// no record matches.
	/// </summary>
	public int GetMainNoByData(CdKsInfo cki, string dat)
	{
	    for (int i=0;i<cki.contentsar.Count;i++) {
		MainInfo mi = (MainInfo)cki.contentsar[i];
		if (mi.file+mi.eban==dat) {
		    return i;
		}
	    }
	    return -1;
	}
	/// <summary>
	/// Adds dat to the key entry of every record a pointer refers to, creating the entry on first
	/// use; uniq is set only at creation, and pointers of -1 are skipped.
	/// </summary>
	public void SetKeyToContent(CdKsInfo cki, string key, DocPtr [] dps, string dat, int uniq)
	{
	    for (int i=0;i<dps.Length;i++) {
		if (dps[i].ptr>-1) {
		    MainInfo mi = (MainInfo)cki.contentsar[dps[i].ptr];
		    MainKeyInfo mki = mi.GetMainKeyInfo(key);
		    if (mki==null) {
			mki = new MainKeyInfo(key);
			mki.uniq = uniq;
			mi.keyar.Add(mki);
		    }
		    mki.datar.Add(dat);
		}
	    }
	}
	/// <summary>
	/// Trims trailing spaces, then turns the remaining spaces into '_'; for example, "AB CD  "
	/// gives "AB_CD".
	/// </summary>
	public string TrimBrank(string gdata)
	{
	    char [] brank = " ".ToCharArray();
	    gdata = gdata.TrimEnd(brank);
	    gdata = gdata.Replace(' ', '_');
	    return gdata;
	}
	/// <summary>
	/// Decodes one data-block entry at spos+pos2 and advances pos2 past it. abuf holds only the
	/// array blocks, which start after b1+b2 blocks, so that count is subtracted; for example, b1
	/// 3, b2 5, block 9 and offset 16 read at (9-8)*2048+16 = 2064.
	/// </summary>
	public void GetBlockData(CdKsInfo cki, CdKeyListInfo ckli, byte [] ablk, byte [] buf, int spos, ref int pos2)
	{
	    int uniq = 0;
	    DocPtr [] docPtrs = null;
	    int pos = pos2;
	    if (ckli.keydoc==0) {
		uniq = 1;
		int aelem = ByteFunc.SubInt(buf, spos+pos);
		pos+=4;
		int ablki = ByteFunc.SubShort(buf, spos+pos);
		pos+=2;
		int apos = ByteFunc.SubShort(buf, spos+pos);
		pos+=2;
		docPtrs = new DocPtr [aelem];
		for (int i=0;i<aelem;i++) {
		    docPtrs[i] = new DocPtr();
		    docPtrs[i].doc = ByteFunc.SubInt(ablk, (ablki-cki.b1-cki.b2)*2048+apos+i*8);
		    int aptr = ByteFunc.SubInt(ablk, (ablki-cki.b1-cki.b2)*2048+apos+i*8+4);
		    docPtrs[i].ptr = GetMainNoByPos(cki, aptr);
		}
	    } else {
		docPtrs = new DocPtr [1];
		docPtrs[0] = new DocPtr();
		docPtrs[0].doc = ByteFunc.SubInt(buf, spos+pos);
		pos+=4;
		int ptr = ByteFunc.SubInt(buf, spos+pos);
		pos+=4;
		docPtrs[0].ptr = GetMainNoByPos(cki, ptr);
	    }
	    int len = ByteFunc.SubShort(buf, spos+pos);
	    pos+=2;
	    string str = ByteFunc.SubString(buf, spos+pos, len, enc);
	    pos+=len;
	    string odat = str;
	    // PR values are trimmed and underscored both in the hash table and on the contents. IC
	    // values with m_mver below 2 are rearranged; with m_thru 0 the contents get the rearranged
	    // form, otherwise the contents keep the stored form.
	    if (ckli.key == "PR") {
		str = TrimBrank(str);
		odat = str;
	    } else if (ckli.key == "IC") {
		if (m_thru==0) {
		    if (m_mver < 2) {
			string hsym = str.Substring(0, 1);
			string hen = m_pr.GetIpcHan(hsym, m_pr.HAN2DATE);
			str = str.Substring(1, 4)+" "+str.Substring(5, 9)+" "+hen+str.Substring(17, 1);
			odat = str;
		    }
		} else {
		    if (m_mver < 2) {
			string hsym = str.Substring(0, 1);
			string hen = m_pr.GetIpcHan(hsym, m_pr.HAN2DATE);
			str = str.Substring(1, 4)+" "+str.Substring(5, 9)+" "+hen+str.Substring(17, 1);
		    }
		}
	    }
	    ckli.ht.HTableAddObject(str, docPtrs);
	    SetKeyToContent(cki, ckli.key, docPtrs, odat, uniq);
	    pos2 = pos;
	}
	/// <summary>
	/// Loads all of KEYINDEX into memory, copies the array area from block b1+b2, and then decodes
	/// each list's nblk2 data blocks; each block starts with a 2-byte entry count. Each list's
	/// table is replaced. Without KEYINDEX, only lists whose table is null are filled from the text
	/// key files.
	/// </summary>
	public void ReadKsKeyData(CdKsInfo cki)
	{
	    string fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\INDEX"+m_extendkey+"\\KEYINDEX";
	    if (File.Exists(fname)) {
		FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
		byte [] fileBuf = new byte[fs.Length];
		fs.Read(fileBuf, 0, (int)fs.Length);
		MemoryStream ms = new MemoryStream(fileBuf);
		byte [] abuf = new byte [cki.buflen*cki.ba];
		ms.Seek((cki.b1+cki.b2)*cki.buflen, SeekOrigin.Begin);
		ms.Read(abuf, 0, cki.buflen*cki.ba);
		for (int i=0;i<cki.keyar.Count;i++) {
		    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		    ckli.ht = new HTable();
		    byte [] tmpbuf = new byte [ckli.nblk2*cki.buflen];
		    ms.Seek(ckli.sblk2*cki.buflen, SeekOrigin.Begin);
		    ms.Read(tmpbuf, 0, ckli.nblk2*cki.buflen);
		    for (int no=0;no<ckli.nblk2;no++) {
			int cnt = ByteFunc.SubShort(tmpbuf, no*2048);
			int pos2 = 2;
			for (int j=0;j<cnt;j++) {
			    GetBlockData(cki, ckli, abuf, tmpbuf, no*2048, ref pos2);
			}
		    }
		}
		ms.Close();
		fs.Close();
	    } else {
		for (int i=0;i<cki.keyar.Count;i++) {
		    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		    if (ckli.ht==null) {
			ckli.ht = SetHTableKey(cki, ckli.key);
		    }
		}
	    }
	}
	public string GetDataByControl(CdKsInfo cki, string key, int flg)
	{
	    for (int i=0;i<cki.keyar.Count;i++) {
		CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		if (ckli.key==key) {
		    return ckli.kid;
		}
	    }
	    return null;
	}
	/// <summary>
	/// Reads the text key file named by the list's kid, skipping its count line. Each line is key,
	/// pointer count, then that many files; files that match no record give a pointer of -1.
	/// Returns null when there is no kid or no file.
	/// </summary>
	public HTable SetHTableKey(CdKsInfo cki, string key)
	{
	    HTable ht = null;
	    string fid = GetDataByControl(cki, key, 2);
	    if (fid!=null) {
		string fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\INDEX\\"+fid;
		if (File.Exists(fname)) {
		    LineFile lf = new LineFile();
		    if (lf.Open(fname, enc)) {
			ht = new HTable();
			DocPtr [] docPtrs = null;
			string line = lf.ReadLine();
			line = lf.ReadLine();
			while (line!=null) {
			    string [] ldats = line.Split(',');
			    if (ldats[1]=="1") {
				docPtrs = new DocPtr [1];
				docPtrs[0] = new DocPtr();
				docPtrs[0].ptr = GetMainNoByData(cki, ldats[2]);
			    } else {
				int dketa = Convert.ToInt32(ldats[1]);
				docPtrs = new DocPtr [dketa];
				for (int i=0;i<dketa;i++) {
				    docPtrs[i] = new DocPtr();
				    docPtrs[i].ptr = GetMainNoByData(cki, ldats[2+i]);
				}
			    }
			    ht.HTableAddObject(ldats[0], docPtrs);
			    line = lf.ReadLine();
			}
			lf.Close();
		    }
		}
	    }
	    return ht;
	}
	/// <summary>
	/// Loads only the named key, and only when its table is still null, seeking inside the file
	/// instead of reading it whole, so repeated calls are cheap.
	/// </summary>
	public void ReadKsKeyData(CdKsInfo cki, string key)
	{
	    string fname = m_dn+"\\DOCUMENT\\"+cki.ks+"\\INDEX"+m_extendkey+"\\KEYINDEX";
	    if (File.Exists(fname)) {
		FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
		byte [] abuf = new byte [cki.buflen*cki.ba];
		fs.Seek((cki.b1+cki.b2)*cki.buflen, SeekOrigin.Begin);
		fs.Read(abuf, 0, cki.buflen*cki.ba);
		for (int i=0;i<cki.keyar.Count;i++) {
		    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		    if (ckli.key==key) {
			if (ckli.ht==null) {
			    ckli.ht = new HTable();
			    byte [] tmpbuf = new byte [ckli.nblk2*cki.buflen];
			    fs.Seek(ckli.sblk2*cki.buflen, SeekOrigin.Begin);
			    fs.Read(tmpbuf, 0, ckli.nblk2*cki.buflen);
			    for (int no=0;no<ckli.nblk2;no++) {
				int cnt = ByteFunc.SubShort(tmpbuf, no*2048);
				int pos2 = 2;
				for (int j=0;j<cnt;j++) {
				    GetBlockData(cki, ckli, abuf, tmpbuf, no*2048, ref pos2);
				}
			    }
			}
		    }
		}
		fs.Close();
	    } else {
		for (int i=0;i<cki.keyar.Count;i++) {
		    CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		    if (ckli.key==key) {
			if (ckli.ht==null) {
			    ckli.ht = SetHTableKey(cki, key);
			}
		    }
		}
	    }
	}
	public void ReadKeyData()
	{
	    for (int i=0;i<ksar.Count;i++) {
		CdKsInfo cki = (CdKsInfo)ksar[i];
		ReadKsKeyData(cki);
	    }
	}
	public void ReadKeyData(string key)
	{
	    for (int i=0;i<ksar.Count;i++) {
		CdKsInfo cki = (CdKsInfo)ksar[i];
	        ReadKsKeyData(cki, key);
	    }
	}
	/// <summary>
	/// key may be a '/'-separated list; returns the first list in the section that
	/// StringUtil.IsAttrs accepts against those names, or null when none does.
	/// </summary>
	public CdKeyListInfo GetCdKeyListInfo(CdKsInfo cki, string key)
	{
	    for (int i=0;i<cki.keyar.Count;i++) {
		CdKeyListInfo ckli = (CdKeyListInfo)cki.keyar[i];
		if (StringUtil.IsAttrs(key.Split('/'), ckli.key)) {
		    return ckli;
		}
	    }
	    return null;
	}
	/// <summary>
	/// Sets the bit at the contents index for every valid pointer of every entry that KensakuObject
	/// returns for dat; sections lacking the key or its loaded table leave the map untouched.
	/// </summary>
	public void KensakuKs(byte [] map, CdKsInfo cki, string key, string dat, string dat1)
	{
	    ByteFunc bf = new ByteFunc();
	    CdKeyListInfo ckli = GetCdKeyListInfo(cki, key);
	    if (ckli!=null && ckli.ht!=null) {
		ArrayList ar = ckli.ht.KensakuObject(dat);
		if (ar!=null) {
		    for (int j=0;j<ar.Count;j++) {
			DocPtr [] dps = (DocPtr [])ar[j];
			if (dps!=null) {
			    for (int k=0;k<dps.Length;k++) {
				if (dps[k].ptr>-1) {
				    bf.bm_set(map, dps[k].ptr);
				}
			    }
			}
		    }
		}
	    }
	}
	/// <summary>
	/// Returns a bitmap over m_cdlst. For hdate, cdname and cdno/dvdno, all bits are set or none
	/// are. For ks and key searches, bits go at each section's running offset, counting only
	/// sections with kshts below 100, which lines up with m_cdlst only when it holds those
	/// sections' full contents in ksar order. Full-text keys return null.
	/// </summary>
	public byte [] KensakuFunc(ByteFunc bf, string key, string dat)
	{
	    byte [] bar = null;
	    if (key=="hdate") {
		bar = new byte [(m_cdlst.Count-1)/8+1];
		Regcmp rr = new Regcmp();
		if (rr.miRegcmp(dat, hdate)==0) {
		    for (int i=0;i<m_cdlst.Count;i++) {
			bf.bm_set(bar, i);
		    }
		}
	    } else if (key=="cdno" || key=="dvdno") {
		bar = new byte [(m_cdlst.Count-1)/8+1];
		if (dat==m_openno.ToString()) {
		    for (int i=0;i<m_cdlst.Count;i++) {
			bf.bm_set(bar, i);
		    }
		}
	    } else if (key=="cdname") {
		bar = new byte [(m_cdlst.Count-1)/8+1];
		Regcmp rr = new Regcmp();
		if (rr.miRegcmp(dat, cdtype+hdate)==0) {
		    for (int i=0;i<m_cdlst.Count;i++) {
			bf.bm_set(bar, i);
		    }
		}
	    } else if (key=="ks") {
		bar = new byte [(m_cdlst.Count-1)/8+1];
		int pos = 0;
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cci = (CdKsInfo)ksar[i];
		    if (cci.kshts<100) {
			if (StringUtil.IsAttrs(dat.Split('\t'), cci.ks)) {
			    for (int j=0;j<cci.contentsar.Count;j++) {
				bf.bm_set(bar, j+pos);
			    }
			}
			pos+=cci.contentsar.Count;
		    }
		}
	    } else if (key=="全文") {
	    } else if (key=="zindex") {
	    } else {
		bar = new byte [(m_cdlst.Count-1)/8+1];
		int pos = 0;
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cki = (CdKsInfo)ksar[i];
		    if (cki.kshts<100) {
			KsMapInfo ksmi = new KsMapInfo(cki.ks, cki.contentsar.Count);
			string dat2 = dat;
			if (key=="IC") {
			    if (m_thru==0) {
				// CD->DVD
				dat2 = StringUtil.ConvertOrgIpcDat(dat2);
			    } else {
				// DVD->CD
				dat2 = StringUtil.ConvertOrgIpcDat(dat2);
			    }
			} else if (key == "FI") {
			    dat2 = StringUtil.ConvertOrgFiDat(dat2);
			} else {
			    if (m_pver==1) {
				dat2 = StringUtil.GuiKeyDataConvert(key, dat2);
			    }
			}
			KensakuKs(ksmi.map, cki, key, dat2, "");
			for (int j=0;j<cki.contentsar.Count;j++) {
			    if (bf.bm_qus(ksmi.map, j)==1) {
				bf.bm_set(bar, j+pos);
			    }
			}
			pos+=cki.contentsar.Count;
		    }
		}
	    }
	    return bar;
	}
	/// <summary>
	/// Both handlers combine in place into the first operand, which is the bitmap the expression
	/// evaluator keeps.
	/// </summary>
	void mycr_CalcAnd(object obj1, object obj2)
	{
	    byte [] o1 = (byte [])obj1;
	    byte [] o2 = (byte [])obj2;
	    ByteFunc bf = new ByteFunc();
	    bf.bm_and(o1, o2, 0);
	}
	void mycr_CalcOr(object obj1, object obj2)
	{
	    byte [] o1 = (byte [])obj1;
	    byte [] o2 = (byte [])obj2;
	    ByteFunc bf = new ByteFunc();
	    bf.bm_or(o1, o2, 0);
	}
	/// <summary>
	/// dat is parsed into terms joined by a logical expression; for each '/'-separated key, every
	/// term is searched and the bitmaps are combined by that expression. Results for different keys
	/// are ORed into the first key's bitmap, so "AN/PN" matches under either key.
	/// </summary>
	public byte [] Kensaku(string keys, string dat)
	{
	    byte [] bar = null;
	    ByteFunc bf = new ByteFunc();
	    string [] ar = keys.Split('/');
	    DatRonri dr = new DatRonri(dat);
	    for (int i=0;i<ar.Length ;i++ ) {
		myCalcRonri mycr = new myCalcRonri(dr.ronri);
		mycr.CalcAnd += new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcAnd);
		mycr.CalcOr += new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcOr);
		for (int j=0;j<dr.rpar.Count;j++) {
		    byte [] bb = KensakuFunc(bf, ar[i], (string)dr.rpar[j]);
		    mycr.SetObject(j, bb);
		}
		byte [] b2 = null;
		if (bar==null) {
		    bar = (byte [])mycr.GoCalc();
		} else {
		    b2 = (byte [])mycr.GoCalc();
		    bf.bm_or(bar, b2, 0);
		}
	    }
	    return bar;
	}
	/// <summary>
	/// Returns one section map per section per key, without merging, so the list can hold several
	/// maps for the same section; full-text keys are skipped.
	/// </summary>
	public ArrayList Kensaku(string keys, string dat, string dat1)
	{
	    ArrayList retar = new ArrayList();
	    string [] ar = keys.Split('/');
	    for (int i=0;i<ar.Length;i++ ) {
		if (ar[i]=="全文" || ar[i]=="zindex") {
		} else {
		    for (int j=0;j<ksar.Count;j++) {
			CdKsInfo ksinfo = (CdKsInfo)ksar[j];
			KsMapInfo ksmi = new KsMapInfo(ksinfo.ks, ksinfo.contentsar.Count);
			KensakuKs(ksmi.map, ksinfo, ar[i], dat, dat1);
			retar.Add(ksmi);
		    }
		}
	    }
	    return retar;
	}
	public KsMapInfo GetKsMapInfoByKs(ArrayList kmar, string ks)
	{
	    for (int i=0;i<kmar.Count;i++) {
		KsMapInfo ksmi = (KsMapInfo)kmar[i];
		if (ksmi.ks==ks) {
		    return ksmi;
		}
	    }
	    return null;
	}
	/// <summary>
	/// ANDs in place into ret1's maps; sections present on only one side are dropped. Only the
	/// first map with a given section is used from ret2.
	/// </summary>
	public ArrayList ByteAnd(ArrayList ret1, ArrayList ret2)
	{
	    ArrayList nar = new ArrayList();
	    ByteFunc bf = new ByteFunc();
	    for (int i=0;i<ret1.Count;i++) {
		KsMapInfo ksmi1 = (KsMapInfo)ret1[i];
		KsMapInfo ksmi2 = GetKsMapInfoByKs(ret2, ksmi1.ks);
		if (ksmi2!=null) {
		    bf.bm_and(ksmi1.map, ksmi2.map, 0);
		    nar.Add(ksmi1);
		}
	    }
	    return nar;
	}
	/// <summary>
	/// ORs in place into ret1's maps and keeps every section from both sides; maps found only in
	/// ret2 are added as they are.
	/// </summary>
	public ArrayList ByteOr(ArrayList ret1, ArrayList ret2)
	{
	    ArrayList nar = new ArrayList();
	    ByteFunc bf = new ByteFunc();
	    for (int i=0;i<ret1.Count;i++) {
		KsMapInfo ksmi1 = (KsMapInfo)ret1[i];
		KsMapInfo ksmi2 = GetKsMapInfoByKs(ret2, ksmi1.ks);
		if (ksmi2!=null) {
		    bf.bm_or(ksmi1.map, ksmi2.map, 0);
		    nar.Add(ksmi1);
		} else {
		    nar.Add(ksmi1);
		}
	    }
	    for (int i=0;i<ret2.Count;i++) {
		KsMapInfo ksmi2 = (KsMapInfo)ret2[i];
		KsMapInfo ksmi1 = GetKsMapInfoByKs(ret1, ksmi2.ks);
		if (ksmi1==null) {
		    nar.Add(ksmi2);
		}
	    }
	    return nar;
	}
	public int GetCountByKsMapArray(ArrayList ksmar)
	{
	    ByteFunc bf = new ByteFunc();
	    int rcnt = 0;
	    for (int i=0;i<ksmar.Count;i++) {
		KsMapInfo ksmi = (KsMapInfo)ksmar[i];
		rcnt+=bf.bm_count(ksmi.map, 0);
	    }
	    return rcnt;
	}
	public ArrayList GetList(byte [] map)
	{
	    ArrayList nar = new ArrayList();
	    ByteFunc bf = new ByteFunc();
	    for (int i=0;i<m_cdlst.Count;i++) {
		if (bf.bm_qus(map, i)==1) {
		    nar.Add(m_cdlst[i]);
		}
	    }
	    return nar;
	}
	/// <summary>
	/// Builds the list only when key is null, taking records of matching sections with kstype below
	/// mtype, with an empty kss matching every section. Each taken record's ksno is set to its
	/// index within its section.
	/// </summary>
	public ArrayList GetCdList(string kss, string key, string data, int mtype)
	{
	    m_cdlst = new ArrayList();
	    int aflg = 0;
	    if (kss=="") {
		aflg = 1;
	    }
	    if (key == null) {
		for (int j=0;j<ksar.Count;j++) {
		    if (aflg==1 || StringUtil.IsAttrs(kss, ((CdKsInfo)ksar[j]).ks)) {
			CdKsInfo cci = (CdKsInfo)ksar[j];
			for (int i=0;i<cci.contentsar.Count;i++) {
			    MainInfo mi = (MainInfo)cci.contentsar[i];
			    if (mi.kstype<mtype) {
				mi.ksno = i;
				m_cdlst.Add(mi);
			    }
			}
		    }
		}
	    }
	    return m_cdlst;
	}
	/// <summary>
	/// Each item is "code|extra", and only the code is used. Rows are [code, "", Type, Name],
	/// looked up in PCdrom.xml.
	/// </summary>
	public string [][] GetPathInfo(string ditems)
	{
	    string [] ktr = ditems.Split(',');
	    string [] kar = new string [ktr.Length];
	    for (int i=0; i<ktr.Length; i++) {
		string [] ktar = ktr[i].Split('|');
		kar[i] = ktar[0];
	    }
	    string [][] rar = new string [kar.Length][];
	    for (int i=0;i<rar.Length;i++) {
		XmlNode anode = GetKeyNode(kar[i]);
		rar[i] = new string [4];
		rar[i][0] = kar[i];
		rar[i][1] = "";
		rar[i][2] = XmlUtil.GetInnerText(anode, "Type", "");
		rar[i][3] = XmlUtil.GetInnerText(anode, "Name", "");
	    }
	    return rar;
	}
		
		
	/// <summary>
	/// With paths given, rows are "table.path" with the key type and name; without paths, one row
	/// per child of Keys. Returns null when neither source is available.
	/// </summary>
	public string [][] GetPathInfo(string table, string [] paths, int mc)
	{
	    string [][] rar = null;
	    if (paths!=null) {
		rar = new string [paths.Length][];
		for (int i=0;i<rar.Length;i++) {
		    rar[i] = new string [4];
		    rar[i][0] = table+"."+paths[i];
		    rar[i][1] = "";
		    rar[i][2] = GetKeyType(paths[i]);
		    rar[i][3] = GetKeyName(paths[i]);
		}
	    } else if (m_topNode!=null) {
		XmlNode kNode = m_topNode.SelectSingleNode("Keys");
		rar = new string [kNode.ChildNodes.Count][];
		for (int i=0;i<kNode.ChildNodes.Count;i++) {
		    rar[i] = new string [4];
		    rar[i][0] = XmlUtil.GetInnerText(kNode.ChildNodes[i], "code", "");
		    rar[i][1] = "";
		    rar[i][2] = XmlUtil.GetInnerText(kNode.ChildNodes[i], "Type", "");
		    rar[i][3] = XmlUtil.GetInnerText(kNode.ChildNodes[i], "Name", "");
		}
	    }
	    return rar;
	}
	public CdKsInfo GetKsInfo(string ks)
	{
	    for (int i=0;i<ksar.Count;i++) {
		CdKsInfo wcki = (CdKsInfo)ksar[i];
		if (ks==wcki.ks) {
		    return wcki;
		}
	    }
	    return null;
	}
	/// <summary>
	/// Fills rows from index si onward, one per set bit; bits are section contents indexes, so the
	/// map must come from the same section.
	/// </summary>
	public void SetDatas(ByteFunc bf, KsMapInfo kmi, string [][] ret, int si, string [][] paths)
	{
	    int retpos = si;
	    CdKsInfo cki = GetKsInfo(kmi.ks);
	    if (cki!=null) {
		for (int i=0;i<kmi.map.Length*8;i++) {
		    if (bf.bm_qus(kmi.map, i)==1) {
			ret[retpos] = new string [paths.Length];
			MainInfo mi = (MainInfo)cki.contentsar[i];
			SetDatasByMainInfo(ret[retpos], mi, paths);
			retpos++;
		    }
		}
	    }
	}
	/// <summary>
	/// Takes the text after the last '.' of each path code, so a "table.path" code asks the record
	/// for path alone.
	/// </summary>
	public void SetDatasByMainInfo(string [] row, MainInfo mi, string [][] paths)
	{
	    for (int i=0;i<paths.Length && i<row.Length;i++) {
		row[i] = mi.GetItemData(new string [] {paths[i][0].Substring(paths[i][0].LastIndexOf('.')+1)});
	    }
	}
	/// <summary>
	/// Counts all set bits first to size the result, then advances the start row by each map's bit
	/// count, so each map's rows are contiguous. This ksar parameter hides the field of the same
	/// name.
	/// </summary>
	public string [][] GetDatasByMap(string [][] paths, ArrayList ksar)
	{
	    ByteFunc bf = new ByteFunc();
	    int rcnt = GetCountByKsMapArray(ksar);
	    string [][] rar = new string [rcnt][];
	    int mpos = 0;
	    for (int i=0;i<ksar.Count;i++) {
		KsMapInfo ksmi = (KsMapInfo)ksar[i];
		SetDatas(bf, ksmi, rar, mpos, paths);
		mpos+=bf.bm_count(ksmi.map, 0);
	    }
	    return rar;
	}
	/// <summary>
	/// Here the bitmap indexes m_cdlst, not a single section.
	/// </summary>
	public string [][] GetDatasByMap(string [][] paths, byte [] map)
	{
	    ByteFunc bf = new ByteFunc();
	    int rcnt = bf.bm_count(map, 0);
	    string [][] rar = new string [rcnt][];
	    int retpos = 0;
	    for (int i=0;i<map.Length*8;i++) {
		if (bf.bm_qus(map, i)==1) {
		    rar[retpos] = new string [paths.Length];
		    MainInfo mi = (MainInfo)m_cdlst[i];
		    SetDatasByMainInfo(rar[retpos], mi, paths);
		    retpos++;
		}
	    }
	    return rar;
	}
	public void SetMainInfos(ByteFunc bf, KsMapInfo kmi, ArrayList ret, int si)
	{
	    int retpos = si;
	    CdKsInfo cki = GetKsInfo(kmi.ks);
	    if (cki!=null) {
		for (int i=0;i<kmi.map.Length*8;i++) {
		    if (bf.bm_qus(kmi.map, i)==1) {
			MainInfo mi = (MainInfo)cki.contentsar[i];
			ret.Add(mi);
			retpos++;
		    }
		}
	    }
	}
	/// <summary>
	/// The parameter is a bitmap over m_cdlst, despite its name.
	/// </summary>
	public ArrayList GetMainInfos(byte [] ksar)
	{
	    ByteFunc bf = new ByteFunc();
	    ArrayList maiar = new ArrayList();
		for (int i=0;i<m_cdlst.Count;i++) {
		    if (bf.bm_qus(ksar, i)==1) {
			MainInfo mi = (MainInfo)m_cdlst[i];
			maiar.Add(mi);
		    }
		}
	    return maiar;
	}
	public string GetPatPath(string ks, int kstype, string file)
	{
	    MainInfo mi = new MainInfo();
	    mi.ks = ks;
	    mi.kstype = kstype;
	    mi.file = file;
	    string ofname = mi.GetPatPath(m_dn, m_pver);
	    return ofname;
	}
	public bool IsKetuban(MainInfo mi)
	{
	    for (int i=0;i<mi.si.Count;i++) {
		if ((string)mi.si[i]=="欠") {
		    return true;
		}
	    }
	    return false;
	}
	/// <summary>
	/// Decodes with Encoding.Default and parses; surrounding spaces are accepted, so "  5" gives 5,
	/// while any failure, such as "12a", gives -1.
	/// </summary>
	public int CnvToInt(byte [] buf)
	{
	    int ret = -1;
	    try {
		string s = Encoding.Default.GetString(buf);
		ret = Convert.ToInt32(s);
	    }
	    catch {
		ret = -1;
	    }
	    return ret;
	}
	public string GetKeyName(string key)
	{
	    string ret = "";
	    if (m_topNode!=null) {
		XmlNode knode = m_topNode.SelectSingleNode("Keys/Key/code[.='"+key+"']/../Name");
		if (knode!=null) {
		    ret = knode.InnerText;
		}
	    }
	    return ret;
	}
	public string GetKeyType(string key)
	{
	    string ret = "";
	    if (m_topNode!=null) {
		XmlNode knode = m_topNode.SelectSingleNode("Keys/Key/code[.='"+key+"']/../Type");
		if (knode!=null) {
		    ret = knode.InnerText;
		}
	    }
	    return ret;
	}
	public XmlNode GetKeyNode(string key)
	{
	    if (m_topNode!=null) {
		XmlNode knode = m_topNode.SelectSingleNode("Keys/Key[code='"+key+"']");
		return knode;
	    }
	    return null;
	}
	public string [] GetKeyData(string key)
	{
	    string [] ret = GetKeyData(key, null);
	    return ret;
	}
	/// <summary>
	/// Returns the distinct values of a key, optionally filtered by a pattern (miRegcmp returning 0
	/// counts as a match), or null when nothing qualifies. "ks" lists only sections with kshts
	/// below 100 that have contents.
	/// </summary>
	public string [] GetKeyData(string key, string dat)
	{
	    string [] rar = null;
	    HTable ht = new HTable();
	    Regcmp rr = new Regcmp();
	    if (key=="ks") {
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cci = (CdKsInfo)ksar[i];
		    if (cci.kshts<100 && cci.contentsar.Count>0) {
			if (dat == null) {
			    ht.HTableAdd(cci.ks, cci.ks);
			} else {
			    if (rr.miRegcmp(dat, cci.ks)==0) {
				ht.HTableAdd(cci.ks, cci.ks);
			    }
			}
		    }
		}
	    } else if (key=="cdname") {
		if (dat == null) {
		    ht.HTableAdd(cdtype+hdate, cdtype+hdate);
		} else {
		    if (rr.miRegcmp(dat, cdtype+hdate)==0) {
			ht.HTableAdd(cdtype+hdate, cdtype+hdate);
		    }
		}
	    } else {
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cci = (CdKsInfo)ksar[i];
		    if (cci.kshts<100) {
			CdKeyListInfo ckli = GetCdKeyListInfo(cci, key);
			if (ckli!=null && ckli.ht!=null) {
			    for (int j=0;j<ckli.ht.hsidx.Count;j++) {
				HTable.HTableObj hto = (HTable.HTableObj)ckli.ht.hsidx[j];
				if (dat == null) {
				    ht.HTableAdd(hto.key, hto.key);
				} else {
				    if (rr.miRegcmp(dat, hto.key)==0) {
					ht.HTableAdd(hto.key, hto.key);
				    }
				}
			    }
			}
		    }
		}
	    }
	    if (ht.hsidx.Count>0) {
		rar = new string [ht.hsidx.Count];
		for (int i=0;i<ht.hsidx.Count;i++) {
		    HTable.HTableDat hto = (HTable.HTableDat)ht.hsidx[i];
		    rar[i] = hto.key;
		}
	    }
	    return rar;
	}
	/// <summary>
	/// Collects distinct values, cut to dlen characters when dlen is non-negative, so with dlen 4
	/// "12345" gives "1234". With gmap, a value is kept only when one of its pointers has its bit
	/// set, where gmap spans the concatenated contents of sections with kshts below 100.
	/// </summary>
	public string [] GetKeyAllData(string ktype, string key, int dlen, byte [] gmap)
	{
	    string [] rar = null;
	    HTable ht = new HTable();
	    ByteFunc bf = new ByteFunc();
	    int apos = 0;
	    if (key=="hdate") {
		string ahd = hdate;
		if (dlen >-1) {
		    ahd = ahd.Substring(0, dlen);
		}
		ht.HTableAdd(ahd, null);
	    } else if (key=="cdno") {
		ht.HTableAdd(hdate, null);
	    } else if (key=="ks") {
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cci = (CdKsInfo)ksar[i];
		    ht.HTableAdd((string)cci.ks, null);
		}
	    } else {
		for (int i=0;i<ksar.Count;i++) {
		    CdKsInfo cci = (CdKsInfo)ksar[i];
		    if (cci.kshts<100) {
			CdKeyListInfo ckli = GetCdKeyListInfo(cci, key);
			if (ckli!=null && ckli.ht!=null) {
			    for (int j=0;j<ckli.ht.hsidx.Count;j++) {
				HTable.HTableObj hto = (HTable.HTableObj)ckli.ht.hsidx[j];
				int fld = 1;
				if (gmap!=null) {
				    fld = 0;
				    for (int k=0;k<hto.objs.Count;k++) {
					// doc,ptr
					DocPtr [] dps = (DocPtr [])hto.objs[k];
					if (dps!=null) {
					    for (int l=0;l<dps.Length;l++) {
						if (dps[l].ptr>-1) {
						    if (bf.bm_qus(gmap, dps[l].ptr+apos)==1) {
							fld=1;
						    }
						}
					    }
					}
				    }
				}
				if (fld==1) {
				    string key0 = hto.key;
				    if (dlen>-1) {
					key0 = key0.Substring(0, dlen);
				    }
				    ht.HTableAdd(key0, null);
				}
			    }
			}
			apos+=cci.contentsar.Count;
		    }
		}
	    }
	    if (ht.hsidx.Count>0) {
		rar = new string [ht.hsidx.Count];
		for (int i=0;i<ht.hsidx.Count;i++) {
		    HTable.HTableDat hto = (HTable.HTableDat)ht.hsidx[i];
		    rar[i] = hto.key;
		}
	    }
	    return rar;
	}
	/// <summary>
	/// link is "name.ext": app returns the file's text, xml lists the file and format attributes of
	/// each child of the sequence list, and pdf is looked for in the parent of the document folder.
	/// amen 1 looks under AMEN00001. When no file is found, Type stays empty.
	/// </summary>
	public string GetSansyouData(string ks, string file, string link, int amen)
	{
	    XmlDocument rDoc = new XmlDocument();
	    rDoc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Type/>"+"<File/><Nai/><Files/></top>");
	    MainInfo mi = new MainInfo();
	    mi.ks = ks;
	    mi.file = file;
	    string dName = mi.GetPatPath(m_dn, m_pver);
	    string [] lars = link.Split('.');
	    if (lars[1]=="app") {
		string file1 = "";
		if (amen==0) {
		    file1 = dName+"\\"+lars[0]+"\\"+link;
		} else if (amen==1) {
		    file1 = dName+"\\AMEN00001\\"+lars[0]+"\\"+link;
		}
		if (File.Exists(file1)) {
		    StringUtil su = new StringUtil();
		    string rep = su.ReadFileString(file1);
		    XmlNode cnode = rDoc.SelectSingleNode("/top/Nai");
		    cnode.InnerText = rep;
		    cnode = rDoc.SelectSingleNode("/top/Type");
		    cnode.InnerText = "App";
		    cnode = rDoc.SelectSingleNode("/top/File");
		    cnode.InnerText = link;
		}
	    } else if (lars[1]=="xml") {
		string file1 = "";
		if (amen==0) {
		    file1 = dName+"\\"+lars[0]+"\\"+link;
		} else if (amen==1) {
		    file1 = dName+"\\AMEN00001\\"+lars[0]+"\\"+link;
		}
		if (File.Exists(file1)) {
		    XmlNode cnode = rDoc.SelectSingleNode("/top/Type");
		    cnode.InnerText = "Xml";
		    cnode = rDoc.SelectSingleNode("/top/Files");
		    XmlDocument xmlDoc = new XmlDocument();
		    xmlDoc.Load(file1);
		    XmlNamespaceManager nsmgr2 = new XmlNamespaceManager(xmlDoc.NameTable);
		    nsmgr2.AddNamespace("jp", "http://www.jpo.go.jp");
		    XmlNode fnode = xmlDoc.SelectSingleNode("/jp:sequence-list/p", nsmgr2);
		    if (fnode!=null) {
			for (int j=0;j<fnode.ChildNodes.Count;j++) {
			    XmlNode cnode2 = rDoc.CreateNode(XmlNodeType.Element, "File", "");
			    XmlAttribute xa = fnode.ChildNodes[j].Attributes["img-format"];
			    if (xa!=null) {
				XmlUtil.SetInnerText(cnode2, "Format", xa.Value);
			    }
			    xa = fnode.ChildNodes[j].Attributes["file"];
			    if (xa!=null) {
				XmlUtil.SetInnerText(cnode2, "Name", xa.Value);
			    }
			    cnode.AppendChild(cnode2);
			}
		    }
		}
	    } else if (lars[1]=="pdf") {
		DirectoryInfo di = new DirectoryInfo(dName);
		string fname = di.Parent.FullName+"\\"+link;
		if (File.Exists(fname)) {
		    XmlNode cnode = rDoc.SelectSingleNode("/top/Type");
		    cnode.InnerText = "Pdf";
		    cnode = rDoc.SelectSingleNode("/top/File");
		    cnode.InnerText = link;
		}
	    }

	    return rDoc.OuterXml;
	}

	/// <summary>
	/// The image is looked for in the folder named by the part of link before its first '.', inside
	/// the document folder.
	/// </summary>
	public byte [] GetSansyouImage(string ks, string file, string link, string name, int amen)
	{
	    byte [] ret = null;
	    MainInfo mi = new MainInfo();
	    mi.ks = ks;
	    mi.file = file;
	    string dName = mi.GetPatPath(m_dn, m_pver);
	    string [] lars = link.Split('.');
	    string file2 = dName+"\\"+lars[0]+"\\"+name;
	    if (File.Exists(file2)) {
		StringUtil su = new StringUtil();
		ret = su.ReadFileByte(file2);
	    }
	    return ret;
	}

	public byte [] GetSansyouPdf(string ks, string file, string link)
	{
	    byte [] ret = null;
	    MainInfo mi = new MainInfo();
	    mi.ks = ks;
	    mi.file = file;
	    string dName = mi.GetPatPath(m_dn, m_pver);
	    DirectoryInfo di = new DirectoryInfo(dName);
	    string fname = di.Parent.FullName+"\\"+link;
	    if (File.Exists(fname)) {
		StringUtil su = new StringUtil();
		ret = su.ReadFileByte(fname);
	    }
	    return ret;
	}

	public void LoadXsl(string xslpath)
	{
	    m_pi.LoadXsl(xslpath, "-ShowText");
	}
	public void LoadXsl(string xslpath, string ks)
	{
	    m_pi.LoadXsl(xslpath, ks, "-ShowText");
	}
	/// <summary>
	/// Always returns true; nothing is produced when GetPosInfo fails, and the image file is closed
	/// after the SGML text is built.
	/// </summary>
	public bool MakeSgmlData(PatDoc pd, int kstype, int pver, int max, string cdver)
	{
	    if (m_pi.GetPosInfo(pd)) {
		string outs = "";
		m_pi.OpenImageFile(pd.m_ims);
		m_pi.GetSgmlBuf(pd, null, kstype, 0, ref outs, max, cdver);
		m_pi.CloseImgFile();
	    }
	    return true;
	}
	/// <summary>
	/// Opens the document with its txt and pos parts; always returns true whether or not it opened.
	/// </summary>
	public bool GetChoosenImgData(PatReki pr, string fname, int kstype, int pver)
	{
	    PatDoc pd = new PatDoc();
	    if (pd.Open(pr, fname, "txt,pos")) {
		if (m_pi.GetPosInfo(pd)) {
		    string outs = "";
		    m_pi.GetChoosenImgData(pd, kstype, ref outs, "");
		}
		pd.Close();
	    }
	    return true;
	}
	public bool MakeSgmlData(PatDoc pd, int kstype, int pver, string cdver)
	{
	    return MakeSgmlData(pd, kstype, pver, 99999999, cdver);
	}
    }
}
