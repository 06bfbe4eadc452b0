/*
 * Turns position records and tagged document text into page layouts and PDF bytes. Position
 * records are kept in order in car: an SDO record opens a section, DP records mark page changes,
 * and TXF, EMI, RTI and LINE records place text, images and rules. The GetPosInfo variants fill
 * car from 14- or 34-byte binary blocks, or, for pver 2, from an XSL transform of XML. GetSgmlBuf,
 * GetSgmlStream and GetPdf rebuild a tagged EUC-JP stream with DP page markers through GetXmlNai,
 * GetPageBody, XSL, GetSgmlDataFromDvd, WriteSgml and WriteZumenSgml. GetPageItemsFunc parses that
 * stream into PageRec and DivItem lists, and MakePdfByPageAr draws them. LoadXsl must run before
 * any transform, car must be filled before the section queries, and OpenImageFile must run before
 * GetTiffItem or GetTiffData; much layout state (m_page, lsdo, lRec, m_lx, m_ly, m_sx, m_sy, m_my)
 * is shared between calls.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using quaneTro;

namespace valroVex
{
	/// <summary>
	/// PosInfo の概要の説明です。
	/// </summary>
	public class PosInfo
	{
		/// <summary>
		/// Kind codes; index i of this array pairs with xsl[i] from LoadXsl, and GetXslHandle finds
		/// a transform by searching this array.
		/// </summary>
		public string[]			kss = "a,a5,a6,s,s5,s6,t,t5,t6,uc,u9,b6,b9,bc,u7,ub,uc,dg,dgc".Split(',');
		/// <summary>
		/// One transform per kss entry at the same index; the selective LoadXsl overload leaves
		/// entries for unselected kinds null.
		/// </summary>
		public XslTransform[] 	xsl;
		/// <summary>
		/// Ordered PosRec list; a record belongs to the section opened by the nearest SDO record
		/// before it, so callers must keep insertion order.
		/// </summary>
		public ArrayList 		car;
		/// <summary>
		/// Set by OpenImageFile and left null when the image container cannot be opened;
		/// GetTiffItem and GetTiffData return null while it is null.
		/// </summary>
		private ImgFile	img;
		private byte[]	gaiji;
		private byte[]	gindex;
		/// <summary>
		/// GetTxtFileLength treats 1 as meaning the text length is already known in m_txtlen, so no
		/// .txt file is probed.
		/// </summary>
		public int  			m_doctype;
		/// <summary>
		/// Added to record offsets when seeking into text streams in GetText(PatDoc,int,int,ref
		/// string) and GetPageItemsFunc.
		/// </summary>
		public int	 			m_headlen;
		public int		m_txtlen;
		public int		m_imglen;
		public int		m_poslen;
		/// <summary>
		/// Record offsets and widths are counted in bytes of this encoding; CalcWidth and
		/// CalcHeight treat a two-byte character as full width.
		/// </summary>
		private Encoding	enc = Encoding.GetEncoding("EUC-JP");
		/// <summary>
		/// m_sgmlbuf and m_posbuf are parallel: index dno pairs a tagged text buffer with the
		/// 14-byte position blocks that GetPosBuf built for it.
		/// </summary>
		public byte[][]			m_sgmlbuf;
		public byte[][]			m_posbuf;
		/// <summary>
		/// Last SDO record written by GetSgmlDataFromDvd; its rd2 is rewritten to the current
		/// output length when the next section starts and after each page.
		/// </summary>
		public PosRec			lRec;
		public string			xsldtd = "";
		public string ffname = "";
		public string ftitle = "";
		public string ks = "";
		public string pndocnumber = "";
		public string tdir = "";
		/// <summary>
		/// Tagged text built by GetPosInfoPVer2; pver 2 paths encode it back to EUC-JP bytes for
		/// buffers and PDF output.
		/// </summary>
		public string m_nai = "";
		/// <summary>
		/// m_xmlform, m_flow, m_pdb and m_mid feed the image URL that GetTextNai writes when m_flow
		/// is not empty.
		/// </summary>
		public string m_xmlform = "";
		public string m_flow = "";
		public string m_pdb = "";
		public int m_mid = -1;
		/// <summary>
		/// Y position of the lower drawing band; MakeDivItem, GetDivItems and WriteZumenSgml move
		/// drawings here when the upper band is full.
		/// </summary>
		public int ZUDAN = 1500;
		/// <summary>
		/// Lower limit of the left lower drawing band in WriteZumenSgml; past it a drawing moves to
		/// the right lower slot.
		/// </summary>
		public int ZUDAN1 = 2700;
		/// <summary>
		/// Added to every drawing height in MakeDivItem's fit checks, so each test is sy + m_nlh +
		/// height against a band limit.
		/// </summary>
		public int m_nlh = 60;
		public XmlDocument m_sdoc;

		/// <summary>
		/// Saved y for MakeDivItem; -1 means nothing is saved, and a saved value is used once and
		/// then reset to -1.
		/// </summary>
		public int ooy = -1;
		/// <summary>
		/// Top y for the first row of a page; GetPageItems(string) sets 300 for page 1 and 250 for
		/// later pages before each page is laid out.
		/// </summary>
		public int startsy = 300;
		/// <summary>
		/// When -1, AddItem takes each item's y from its node; otherwise AddItem places the item at
		/// m_sy and advances m_sy by its height, stacking items downward.
		/// </summary>
		public int m_sy = -1;
		public int	m_page;
		/// <summary>
		/// compress, ztitle, niz, m_ndrdan, dannum, newdan and nodan carry drawing placement state
		/// from one MakeDivItem or GetDivItems call to the next.
		/// </summary>
		public int	compress;
		public int	ztitle;
		public int	niz;
		public int	m_ndrdan;
		public int	dannum;
		public int	newdan;
		public int	nodan;
		public int	m_chooseimg;

		/// <summary>
		/// m_sx is the horizontal offset AddItem adds to x; m_my is the lowest y reached by
		/// ItemDans and the value AddItem uses for y = -2.
		/// </summary>
		public int	m_sx;
		public int	m_my;
		/// <summary>
		/// End offset of the last node read by GetTextNode (advanced by its length) or GetImageNode
		/// (set to an absolute end).
		/// </summary>
		public int	m_lastpos;

		/// <summary>
		/// Entries of the form "KIND,title,imageIndex", where imageIndex is 0-based or -1 when no
		/// chosen image was found.
		/// </summary>
		public ArrayList	m_choosen = new ArrayList();
		/// <summary>
		/// Id of the SDO section still open in the output stream; a non-empty value means a closing
		/// "&lt;/SDO&gt;" is still owed.
		/// </summary>
		public string	lsdo = "";
		/// <summary>
		/// Pen position used by WriteSgml and WriteZumenSgml for the LX and LY values they write;
		/// both advance it as items are emitted.
		/// </summary>
		public int	m_lx = 200;
		public int	m_ly = 300;


		public PosInfo()
		{
			kss = "a,a5,a6,s,s5,s6,t,t5,t6,uc,u9,b6,b9,bc,u7,ub,uc,dg,dgc".Split(',');
			car = new ArrayList();
		}
		/// <summary>
		/// Returns the scmd of every SDO record in car order; a section that appears more than once
		/// is listed more than once.
		/// </summary>
		public ArrayList	GetSdoList()
		{
			ArrayList	ar = new ArrayList();
			for(int	i = 0; i < car.Count; i++){
				PosRec	rc = (PosRec)car[i];
				if(rc.mcmd == "SDO"){
					ar.Add(rc.scmd);
				}
			}
			return ar;
		}
		/// <summary>
		/// Section filter used throughout: a null list accepts every section, otherwise the match
		/// is exact and case-sensitive.
		/// </summary>
		public bool	IsSdo(string[] sdos, string sdo)
		{
			if(sdos == null)
				return true;

			for(int	i = 0; i < sdos.Length; i++){
				if(sdos[i] == sdo){
					return true;
				}
			}
			return false;
		}
		public ArrayList	GetSdoPosRec(string[] sdo)
		{
			ArrayList	sar = new ArrayList();
			int	hit = 0;
			// A hit flag remembers whether the last SDO was selected, so only SDO records and the
			// RTI records after a selected SDO are kept; for SDO ABJ, RTI, SDO CLJ, RTI with
			// filter {ABJ} the result is SDO ABJ and its RTI.
			for(int	i = 0; i < car.Count; i++){
				PosRec	rc = (PosRec)car[i];
				if(rc.mcmd == "SDO"){
					if(IsSdo(sdo, rc.scmd)){
						sar.Add(rc);
						hit = 1;
					}
					else
						hit = 0;
				}
				else if(rc.mcmd == "RTI" && hit == 1){
					sar.Add(rc);
				}
			}
			return sar;
		}
		/// <summary>
		/// Every SDO record in order, with none of the records that follow them.
		/// </summary>
		public ArrayList	GetSdoPosRec()
		{
			ArrayList	sar = new ArrayList();
			for(int	i = 0; i < car.Count; i++){
				PosRec	rc = (PosRec)car[i];
				if(rc.mcmd == "SDO"){
					sar.Add(rc);
				}
			}
			return sar;
		}
		/// <summary>
		/// Groups records by section under keys 0, 1, 2 in order of their SDO records; car is
		/// expected to start with an SDO record, because a record before it looks up key -1, which
		/// holds no list.
		/// </summary>
		public Hashtable	GetPosRecBySdo()
		{
			Hashtable	tar = new Hashtable();
			int	page = -1;
			for(int	i = 0; i < car.Count; i++){
				PosRec	rc = (PosRec)car[i];
				if(rc.mcmd == "SDO"){
					page++;
					ArrayList	ar = new ArrayList();
					ar.Add(rc);
					tar[page] = ar;
					string	sdo = rc.scmd;
				}
				else {
					ArrayList	ar = (ArrayList)tar[page];
					ar.Add(rc);
				}
			}
			return tar;
		}
		/// <summary>
		/// Keeps the selected sections' SDO and body records and every DP record of any section, so
		/// GetPagePosRec still sees all page changes; wabi is set to 1 when an EMI appears in an
		/// ABJ section, whatever the filter, and is never reset here.
		/// </summary>
		public ArrayList	GetSdoAr(string[] sdo, ref int wabi)
		{
			ArrayList	sar = new ArrayList();
			string	osdo = "";
			for(int	i = 0; i < car.Count; i++){
				PosRec	rc = (PosRec)car[i];
				if(rc.mcmd == "SDO"){
					if(IsSdo(sdo, rc.scmd)){
						sar.Add(rc);
					}
					osdo = rc.scmd;
				}
				else if(rc.mcmd == "DP"){
					sar.Add(rc);
				}
				else {
					if(osdo == "ABJ" && rc.mcmd == "EMI")
						wabi = 1;
					if(IsSdo(sdo, osdo)){
						sar.Add(rc);
					}
				}
			}
			return sar;
		}
		/// <summary>
		/// DP records set the current page (1 before the first DP); other records on pages sp to
		/// sp+cnt-1 go into lists keyed page - sp, and maxp becomes the key plus one of the last
		/// record stored. With sp 2 and cnt 3, pages 2, 3 and 4 map to keys 0, 1 and 2, and a
		/// record on page 4 sets maxp to 3.
		/// </summary>
		public Hashtable	GetPagePosRec(ArrayList	sdoar, int	sp, int	cnt, ref int maxp)
		{
			Hashtable	tar = new Hashtable();
			int	page = 1;
			for(int	i = 0; i < sdoar.Count; i++){
				PosRec	rc = (PosRec)sdoar[i];
				if(rc.mcmd == "DP"){
					page = Convert.ToInt32(rc.scmd);
				}
				else {
					if(page >= sp && page < (sp + cnt)){
						ArrayList	ar = (ArrayList)tar[page - sp];
						if(ar == null)
							ar = new ArrayList();
						ar.Add(rc);
						tar[page - sp] = ar;
						maxp = page - sp + 1;
					}
				}
			}
			return tar;
		}
		/// <summary>
		/// Loads one transform per kind from dname\XSL{sxsl}\gat-{kind}.xsl; xsldtd keeps dname for
		/// the DTD and stylesheet paths built later.
		/// </summary>
		public void	LoadXsl(string	dname,string sxsl)
		{
			xsldtd = dname;
			xsl = new XslTransform[kss.Length];
			for(int	i = 0; i < kss.Length; i++){
				xsl[i] = new XslTransform();
				string	fname = dname + @"\XSL" + sxsl + @"\gat-" + kss[i] + ".xsl";
				xsl[i].Load(fname);
			}
		}
		public void	LoadXsl(string	dname,string ks,string sxsl)
		{
			xsldtd = dname;
			xsl = new XslTransform[kss.Length];

			// The kind list is lower-cased and split on '/', and only the kinds that
			// StringUtil.IsAttrs matches against that list get a loaded transform.
			string	s = ks.ToLower();
			string[] ar = s.Split('/');
			for(int	i = 0; i < kss.Length; i++){
				if(StringUtil.IsAttrs(ar, kss[i])){
					xsl[i] = new XslTransform();
					string	fname = dname + @"\XSL" + sxsl + @"\gat-" + kss[i] + ".xsl";
					xsl[i].Load(fname);
				}
			}
		}
		/// <summary>
		/// xsl must already have been created by LoadXsl; returns null when the kind is not in kss
		/// or its transform was not loaded.
		/// </summary>
		public XslTransform	GetXslHandle(string ks)
		{
			for(int	i = 0; i < xsl.Length; i++){
				if(kss[i] == ks)
					return xsl[i];
			}
			return null;
		}
		/// <summary>
		/// Scans from the end, so it returns the most recent record of the given type, or null.
		/// </summary>
		public PosRec	GetLastPosRec(ArrayList	car, int gtype)
		{
			for(int	i = car.Count - 1; i > -1; i--){
				PosRec	prec = (PosRec)car[i];
				if(prec.type == gtype)
					return prec;
			}
			return null;
		}
		/// <summary>
		/// Returns -1 when the doctype is not 1 and no fname.txt exists; otherwise the byte length.
		/// </summary>
		public int	GetTxtFileLength(string	fname)
		{
			int	len = -1;
			if(m_doctype == 1){
				len = m_txtlen;
			}
			else {
				if(File.Exists(fname + @".txt")){
					FileStream	tfs = new FileStream(fname + @".txt", FileMode.Open, FileAccess.Read);
					len = (int)tfs.Length;
					tfs.Close();
				}
			}
			return len;
		}

		/// <summary>
		/// Gives each TXF record of the section scmd a length rd2 equal to the gap to the next such
		/// record's rd1, and the last one a length up to bpos taken from the section's SDO record;
		/// for TXF records at rd1 100 and 250 the first gets 150. DRJ is left untouched.
		/// </summary>
		public void MentePosRec(ArrayList	car, string	scmd)
		{
			PosRec	prec;
			PosRec	lrec = null; 
			int	bpos = 0;

			if(scmd == "DRJ") return;

			for(int	i = 0; i < car.Count; i++){
				prec = (PosRec)car[i];
				if(prec.mcmd == "SDO"){
					if(prec.scmd == scmd){
						bpos = prec.rd1;
						bpos = prec.rd2;
					}
				}
				else if(prec.mcmd == "TXF"){
					if(prec.scmd == scmd){
						if(lrec != null){
							lrec.rd2 = prec.rd1 - lrec.rd1;
						}
						lrec = prec;
					}
				}
			}
			if(lrec != null){
				lrec.rd2 = bpos - lrec.rd1;
			}
		}

		/// <summary>
		/// Scales an integer in tenths (or any divisor) to text; val 125, div 10 and "000.0" give
		/// "012.5", the form written into HE and WI attributes.
		/// </summary>
		public string	RealToString(int val, int div, string fmt)
		{
			float	fval = (float)val;
			fval /= (float)div;

			string	str = fval.ToString(fmt);

			return str;
		}
		/// <summary>
		/// delw is a comma-separated list and every occurrence of each word is removed; an empty
		/// delw returns msg unchanged.
		/// </summary>
		public string	DelWord(string msg, string delw)
		{
			string	str = msg;

			if(delw != ""){
				string[]	del = delw.Split(',');
				for(int	i = 0; i < del.Length; i++){
					str = str.Replace(del[i], "");
				}
			}
			return str;
		}
		/// <summary>
		/// Index of ss in hss, or -1; ToHankakuFunc uses the index to pick the replacement at the
		/// same position.
		/// </summary>
		public int	InChar(char	ss, char[] hss)
		{
			for(int	i = 0; i < hss.Length; i++){
				if(hss[i] == ss)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Replaces each character found in the first table with the character at the same index in
		/// the second: flg 0 maps full-width parentheses, 5 full-width digits and minus, 6
		/// full-width Latin letters, all to ASCII; any other flg returns msg unchanged, so "（１）"
		/// with flg 5 becomes "（1）".
		/// </summary>
		public string	ToHankakuFunc(string msg, int flg)
		{
			string	str = msg;
			char[]	han = null;
			char[]	zen = null;

			if(flg == 0){
				han = "（）".ToCharArray();
				zen = "()".ToCharArray();
			}
			else if(flg == 5){
				han = "０１２３４５６７８９－".ToCharArray();
				zen = "0123456789-".ToCharArray();
			}
			else if(flg == 6){
				han = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ".ToCharArray();
				zen = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
			}
			if(han != null){
				char[]	mss = msg.ToCharArray();
				for(int	i = 0; i < mss.Length; i++){
					int	pos = InChar(mss[i], han);
					if(pos > -1){
						mss[i] = zen[pos];
					}
				}
				str = new string(mss);
			}
			return str;
		}

		/// <summary>
		/// Each character of han selects one pass of ToHankakuFunc: '(' for parentheses, '0' for
		/// digits, 'a' for letters; other characters are ignored and passes run in the order given.
		/// </summary>
		public string	ToHankaku(string msg, string han)
		{
			char[]	ss = han.ToCharArray();

			for(int	i = 0; i < ss.Length; i++){
				if(ss[i] == '(')
					msg = ToHankakuFunc(msg, 0);
				else if(ss[i] == '0')
					msg = ToHankakuFunc(msg, 5);
				else if(ss[i] == 'a')
					msg = ToHankakuFunc(msg, 6);
			}
			return msg;
		}
		/// <summary>
		/// With ib -1 the text is returned untouched; otherwise full-width parentheses become ASCII
		/// first and ib spaces follow every character whose code lies between 128 and 65200, so
		/// "A漢" with ib 1 becomes "A漢 ".
		/// </summary>
		public string	InsertSpace(string msg, int ib)
		{
			string	str = msg;
			if(ib != -1){
				string	ss = "";
				for(int	i = 0; i < ib; i++){
					ss += " ";
				}
				msg = msg.Replace("（", "(");
				msg = msg.Replace("）", ")");
				char[]	cs = msg.ToCharArray();
				str = "";
				for(int	i = 0; i < cs.Length; i++){
					str = str + cs[i];
					if(cs[i] > 128 && cs[i] < 65200){
						str = str + ss;
					}
				}
			}
			return str;
		}
		/// <summary>
		/// Width is EUC-JP bytes × f / 2, so a two-byte character counts a full font size and an
		/// ASCII one half; "AB漢" with f 40 is 4 bytes and gives 80.
		/// </summary>
		public int	CalcWidth(string msg, int f)
		{
			byte[]	cs = enc.GetBytes(msg);
			return ((cs.Length * f) / 2);
		}
		/// <summary>
		/// Lines split on CRLF and tab; within a line a new row starts whenever the byte index × fs
		/// / 2 reaches wi × the current row count. A 10-byte line with fs 40 and wi 100 reaches 100
		/// at byte 5 only, giving 2 rows, so rh 50 yields 100; an empty line still counts one row.
		/// </summary>
		public int	CalcHeight(string	msg, int wi, int fs, int rh)
		{
			msg = msg.Replace("\r\n", "\t");
			string[]	ss = msg.Split('\t');
			int	yc = 0;
			for(int	i = 0; i < ss.Length; i++){
				byte[]	cs = enc.GetBytes(ss[i]);
				int	hr = 1;
				for(int	j = 0; j < cs.Length; j++){
					if((j * fs / 2) >= (wi * hr))
						hr++;
				}
				yc += hr;
			}
			return rh * yc;
		}
		/// <summary>
		/// Wraps text by inserting "&lt;BR&gt;" and returns the height rh × rows with the wrapped
		/// text. Width is counted in half-width units (ASCII 1, other characters 2), skipping tag
		/// contents and counting an entity such as "&amp;amp;" as one unit; the limit is wi × 2 /
		/// fs, so wi 1600 and fs 40 allow 80 units, 40 full-width characters per row.
		/// </summary>
		public CalcWord	CalcWordHeight(string msg, int wi, int fs, int rh)
		{
			CalcWord	cw = new CalcWord();
			WsString	ws = new WsString();
			msg = msg.Replace("\r\n", "\t");
			string[]	ss = msg.Split('\t');
			int	len = ss.Length;
			// A trailing empty segment from a final line break is not counted as a row.
			if(ss[ss.Length - 1] == "")
				len--;
			int	yc = 0;
			for(int	i = 0; i < len; i++){
				char[]	cs = ss[i].ToCharArray();
				int	hr = 1;
				int	wor = 0;
				int	bcc = 0;
				int	tagflg = 0;
				int	xfg = 0;
				for(int	j = 0; j < cs.Length; j++){
					// '<' turns on tag mode before the width test and '>' turns it off after, so
					// neither bracket nor anything between them adds width.
					if(cs[j] == '<'){
						tagflg = 1;
					}
					if(tagflg == 0){
						if(cs[j] < 128){
							if(cs[j] == '&')
								xfg = 1;
							else if(cs[j] == ';')
								xfg = 0;
							if(xfg == 0)
								wor += 1;
							bcc = 1;
						}
						else {
							wor += 2;
							bcc = 2;
						}
					}
					
					if(cs[j] == '>'){
						tagflg = 0;
					}

					// Before writing a character: if the row already overflowed, break before it
					// and start the next row with that character's width (bcc); no break is
					// written after a line's last character.
					if(wor > ((wi * 2) / fs)){
						if(j < (cs.Length - 1)){
							ws.Write("<BR>");
							hr++;
						}
						wor = bcc;
					}

					ws.Write(cs[j]);

					// After writing: a row that exactly fills the limit breaks after this
					// character and the next row starts at zero.
					if(wor >= ((wi * 2) / fs)){
						if(j < (cs.Length - 1)){
							ws.Write("<BR>");
							hr++;
						}
						wor = 0;
					}
				}
				yc += hr;
				// The test uses ss.Length, so when a trailing empty segment was dropped the last
				// counted line still gets its CRLF and the original trailing line break is kept.
				if(i < (ss.Length - 1))
					ws.Write("\r\n");
			}
			cw.h = rh * yc;
			cw.nai = ws.GetString();

			return cw;
		}
		public class	CalcWord
		{
			public int	h;
			public string	nai = "";
		}

		/// <summary>
		/// The node's attributes choose what is written: "font" gives a TXF text item, "thin" a
		/// LINE, "id" an EMI image, and a node with none of them writes nothing. Coordinates
		/// default to 100, HE and WI are written in tenths through RealToString, and LX and LY as
		/// four digits.
		/// </summary>
		public void	AddItem(XmlNode tNode, WsString ws)
		{
			XmlAttribute	attr;
			attr = tNode.Attributes["font"];
			if(attr != null){
				int	fsz = Convert.ToInt32(attr.Value);
				int	he = XmlUtil.GetAttributeInt(tNode, "h", 100); 
				int	wi = XmlUtil.GetAttributeInt(tNode, "w", 100);
				int	lx = XmlUtil.GetAttributeInt(tNode, "x", 100);
				int	ly = XmlUtil.GetAttributeInt(tNode, "y", 100);
				// y = -2 places the item at the lowest y reached so far, and an active m_sy
				// overrides any y; text items always receive the m_sx offset.
				if(ly == -2)
					ly = m_my;
				if(m_sy != -1)
					ly = m_sy;
				lx += m_sx;

				int	ib = XmlUtil.GetAttributeInt(tNode, "ib", -1);
				string	del = XmlUtil.GetAttributeText(tNode, "delw", "");
				string nai = DelWord(tNode.InnerText, del);
				string	han = XmlUtil.GetAttributeText(tNode, "han", "");
				nai = ToHankaku(nai, han); 
				nai = InsertSpace(nai, ib);

				// Width 0 means measure the cleaned text, and height 0 means wrap it to that width
				// using the node's rh row height.
				if(wi == 0)
					wi = CalcWidth(nai, fsz);
				if(he == 0){
					int	rh = XmlUtil.GetAttributeInt(tNode, "rh", -1);
					he = CalcHeight(nai, wi, fsz, rh);
				}
				ws.Write("<TXF FR=0001 HE=" + RealToString(he, 10, "000.0") + " WI=" + RealToString(wi, 10, "000.0") + " LX=" +
							lx.ToString("0000") + " LY=" + ly.ToString("0000") +
							" font=" + fsz.ToString() +">");
				ws.Write(nai);
				// Stacking mode moves the next item's y below this one.
				if(m_sy != -1)
					m_sy += he;
			}
			else {
				// Lines take their position straight from the node and ignore m_sx and m_sy.
				attr = tNode.Attributes["thin"];
				if(attr != null){
					int	wi = XmlUtil.GetAttributeInt(tNode, "w", 100); 
					int	lx = XmlUtil.GetAttributeInt(tNode, "x", 100);
					int	ly = XmlUtil.GetAttributeInt(tNode, "y", 100);
					int	type = XmlUtil.GetAttributeInt(tNode, "type", 0);
					ws.Write("<LINE LX=" + lx.ToString("0000") + " LY=" + ly.ToString("0000") + " WI=" + RealToString(wi, 10, "000.0")
						+ " THIN=" + attr.Value + " TYPE=" + type.ToString() + ">");
				}
				else {
					attr = tNode.Attributes["id"];
					if(attr != null){
						int	fnum = Convert.ToInt32(attr.Value);

						int	he = XmlUtil.GetAttributeInt(tNode, "h", 100); 
						int	wi = XmlUtil.GetAttributeInt(tNode, "w", 100);
						int	lx = XmlUtil.GetAttributeInt(tNode, "x", 100);
						// Images receive the horizontal offset only when it is positive, unlike
						// text items.
						if(m_sx > 0){
							lx += m_sx;
						}
						int	ly = XmlUtil.GetAttributeInt(tNode, "y", 100);
						if(m_sy != -1)
							ly = m_sy;
						ws.Write("<EMI ID=" + fnum.ToString("000000") + " HE=" + RealToString(he, 10, "000.0") + " WI=" + RealToString(wi, 10, "000.0") + " LX=" +
							lx.ToString("0000") + " LY=" + ly.ToString("0000") +  ">");
						if(m_sy != -1)
							m_sy += he;
					}
				}
			}
		}
		/// <summary>
		/// Only "item" children are written, in document order; other child elements are skipped.
		/// </summary>
		public void	ItemDan(XmlNode	pNode, WsString ws)
		{
			for(int	dd = 0; dd < pNode.ChildNodes.Count; dd++){
				if(pNode.ChildNodes[dd].Name == "item"){
					AddItem(pNode.ChildNodes[dd], ws);
				}
			}
		}
		/// <summary>
		/// Lays out the children of a "dans" node as rows of items. Each child starts at y ddly;
		/// with "dx" set, every child shifts m_sx by "dxw" and after dx children the next row
		/// returns to column 0 and starts at the bottom of the previous row. "fixh" gives a fixed
		/// row height used to test against a page bottom of 2600 before each row; page breaks add a
		/// DP record to car, write "&lt;DP N=nnnn&gt;" and restart at y 200.
		/// </summary>
		public void	ItemDans(XmlNode	pNode, WsString ws)
		{
			int	ddy;
			// Without a "y" attribute the block starts below the lowest item placed so far.
			int ddly = XmlUtil.GetAttributeInt(pNode, "y", -1);
			if(ddly == -1)
				ddly = m_my;
			int ddfh = XmlUtil.GetAttributeInt(pNode, "fixh", -1);
			int ddx = 0;
			int ddc = XmlUtil.GetAttributeInt(pNode, "dx", -1);
			if(ddc > -1)
				ddx = XmlUtil.GetAttributeInt(pNode, "dxw", -1);

			// The fixed-height check runs once before the first row, so a block that cannot fit
			// starts on a new page.
			if(ddfh != -1 && (ddly + ddfh) > 2600){
				m_page++;
				PosRec	prec = new PosRec();
				prec.mcmd = "DP";
				prec.scmd = m_page.ToString("0000");
				car.Add(prec);
				ws.Write("<DP N=" + m_page.ToString("0000") + ">");
				ddly = 200;
			}
				
			int	jc = 0;
			for(ddy = 0; ddy < pNode.ChildNodes.Count; ddy++){
				// Row change for fixed-height blocks happens before writing the next child, so the
				// page test uses that row's start y plus fixh.
				if(ddfh != -1 && jc == ddc){
					m_sx = 0;
					jc = 0;
					ddly = m_sy;
					if((ddly + ddfh) > 2600){
						m_page++;
						PosRec	prec = new PosRec();
						prec.mcmd = "DP";
						prec.scmd = m_page.ToString("0000");
						car.Add(prec);
						ws.Write("<DP N=" + m_page.ToString("0000") + ">");
						ddly = 200;
					}
				}
				// Every item of this child is stacked from ddly through m_sy, and m_my keeps the
				// lowest point for later blocks.
				m_sy = ddly;
				ItemDan(pNode.ChildNodes[ddy], ws);
				if(m_my < m_sy)
					m_my = m_sy;
				if(ddx > -1){
					m_sx += ddx;
					jc++;
					// Without fixh the row change happens after the child, only when more children
					// remain, and the page test uses the row's bottom y alone.
					if(ddfh == -1 && ddy < (pNode.ChildNodes.Count - 1) && jc == ddc){
						m_sx = 0;
						jc = 0;
						ddly = m_sy;
						if(ddly > 2600){
							m_page++;
							PosRec	prec = new PosRec();
							prec.mcmd = "DP";
							prec.scmd = m_page.ToString("0000");
							car.Add(prec);
							ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							ddly = 200;
						}
					}
				}
			}
		}
		/// <summary>
		/// Wraps one section in "&lt;SDO id&gt;" and "&lt;/SDO&gt;"; its "item" children go through
		/// AddItem and "dans" children through ItemDans, other children are ignored.
		/// </summary>
		public void	AddItems(XmlNode	pNode, WsString ws, string	sdo)
		{
			ws.Write("<SDO " + sdo + ">");
			for(int	dd = 0; dd < pNode.ChildNodes.Count; dd++){
				if(pNode.ChildNodes[dd].Name == "item"){
					AddItem(pNode.ChildNodes[dd], ws);
				}
				else if(pNode.ChildNodes[dd].Name == "dans"){
					ItemDans(pNode.ChildNodes[dd], ws);
				}
			}
			ws.Write("</SDO>");
		}
		/// <summary>
		/// Rebuilds car from m_posbuf[dno] in 14-byte blocks; a shorter tail is ignored and the
		/// method always returns true.
		/// </summary>
		public bool	GetPosInfo(int dno)
		{
			car.Clear();
			MemoryStream	pms = new MemoryStream(m_posbuf[dno]);
			if(pms != null){
				string	err = "";
				int	slen = m_sgmlbuf[dno].Length;
				PosRec	srec = null;
				byte[]	tba1 = new byte[14];
				int	spos = -1;
				int rlen = pms.Read(tba1, 0, 14);
				// Each type-1 record first gets a length up to the end of m_sgmlbuf[dno], and the
				// arrival of the next type-1 record trims the previous one to the gap; with slen
				// 1000 and records at 100 and 400 the lengths become 300 and 600.
				while(rlen == 14){
					PosRec	prec = new PosRec(tba1, ref err);
					if(prec.type == 1){
						if(spos != -1){
							srec = GetLastPosRec(car, 1);
							if(srec != null){
								srec.rd2 = prec.rd - srec.rd;
							}
						}
						else
							spos = prec.rd;
						prec.rd2 = slen - prec.rd;
					}
					car.Add(prec);
					rlen = pms.Read(tba1, 0, 14);
				}
				pms.Close();
			}
			return true;
		}

		/// <summary>
		/// Builds car and m_nai for pver 2 documents from the text of pd.m_tms, starting at
		/// "&lt;DES-GAZ&gt;", or "&lt;COR-DES-GAZ&gt;" when ks is "dgc"; when the marker is absent
		/// nothing changes.
		/// </summary>
		public void	GetPosInfoPVer2(PatDoc pd)
		{
			StringUtil	su = new StringUtil();
			string	dat = su.ReadFileString(pd.m_tms, su.mEncEUC);
			string	istr = "<DES-GAZ>";
			if(ks == "dgc")
				istr = "<COR-DES-GAZ>";
			int	ss = dat.IndexOf(istr);
			if(ss > -1){
				WsString	ws = new WsString();
				XmlDocument	xdoc = new XmlDocument();
				dat = dat.Substring(ss);
				dat = dat.Replace("\r\n", "");

				// A "/" is inserted before the ">" of every IMAGE, PART-DESIGN and ATTORNEY-RIGHT
				// start tag, turning them into empty elements so LoadXml can parse text that never
				// closes them; each search resumes at the inserted slash.
				int	tag = 0;
				tag = dat.IndexOf("<IMAGE ");
				while(tag > -1){
					int	ic = dat.IndexOf(">", tag);
					if(ic > -1){
						dat = dat.Insert(ic, "/");
						tag = ic;
					}
					tag = dat.IndexOf("<IMAGE ", tag);
				}

				tag = 0;
				tag = dat.IndexOf("<PART-DESIGN ");
				while(tag > -1){
					int	ic = dat.IndexOf(">", tag);
					if(ic > -1){
						dat = dat.Insert(ic, "/");
						tag = ic;
					}
					tag = dat.IndexOf("<PART-DESIGN ", tag);
				}

				tag = 0;
				tag = dat.IndexOf("<ATTORNEY-RIGHT ");
				while(tag > -1){
					int	ic = dat.IndexOf(">", tag);
					if(ic > -1){
						dat = dat.Insert(ic, "/");
						tag = ic;
					}
					tag = dat.IndexOf("<ATTORNEY-RIGHT ", tag);
				}
				xdoc.LoadXml(dat);
				XslTransform	xslt = GetXslHandle(ks);
				StringWriter		sw = new StringWriter();
				XmlTextWriter		xw = new XmlTextWriter(sw);
				try {
					// An XSLT error is caught and leaves ws empty, so the LoadXml call below
					// receives no transformed text.
					xslt.Transform(xdoc, null,xw,null);
					ws.Write(sw.ToString());
				}
				catch(System.Xml.Xsl.XsltException){
				}

				string	sgmstr = ws.GetString();
				ws = new WsString();

				m_sdoc = new XmlDocument();
				m_sdoc.LoadXml(sgmstr);

				// Each "sdo" element with an id becomes an SDO record whose rd is the output
				// position before its content and whose rd2 is the length written for it; m_sNode
				// keeps the element for GetSdoText.
				XmlNode xn = m_sdoc.SelectSingleNode("document");
				m_page = -1;
				for(int	i = 0; i < xn.ChildNodes.Count; i++){
					if(xn.ChildNodes[i].Name == "sdo"){
						XmlAttribute	attr = xn.ChildNodes[i].Attributes["id"];
						if(attr	!= null){
							PosRec	prec = new PosRec();
							prec.mcmd = "SDO";
							prec.scmd = attr.Value;
							prec.m_sNode = xn.ChildNodes[i];
							car.Add(prec);
							prec.rd = ws.curPos;
							prec.rd1 = 0;
							// The first section writes page marker 0001 after its SDO record's rd
							// is taken, so that marker falls inside the first section's range.
							if(m_page == -1){
								m_page = 1;
								PosRec	prec1 = new PosRec();
								prec1.mcmd = "DP";
								prec1.scmd = m_page.ToString("0000");
								car.Add(prec1);
								ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							}
							AddItems(xn.ChildNodes[i], ws, attr.Value);
							prec.rd2 = ws.curPos - prec.rd;

							// An "npage" attribute forces a page break after the section; ItemDans
							// may already have advanced m_page inside it.
							XmlAttribute	patr = xn.ChildNodes[i].Attributes["npage"];
							if(patr != null){
								m_page++;
								PosRec	prec2 = new PosRec();
								prec2.mcmd = "DP";
								prec2.scmd = m_page.ToString("0000");
								car.Add(prec2);
								ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							}
						}
					}
				}
				m_nai = ws.GetString();
			}
		}
		/// <summary>
		/// Appends records to car without clearing it; GetPosInfo(PatDoc) clears it first. The
		/// source is pd.m_pms when present, otherwise pd.Read on stream 2 for doctype 0, or stream
		/// 2 rewound to the start for doctype 1.
		/// </summary>
		public void	GetPosInfoPVerOther(PatDoc pd)
		{
			string	err = "";
			if(pd.m_pms != null){
				int	slen;
				byte[]	ba;
				PosRec	srec;
				int	spos,rlen;
				PosRec	prec;
				// pver 0 uses 14-byte blocks with the same type-1 length chaining as
				// GetPosInfo(int), measured against pd.m_txtlen; other versions read 34-byte
				// blocks and keep them as parsed.
				if(pd.m_pver == 0){
					slen = pd.m_txtlen;
					ba = new byte[14];
					spos = -1;
					rlen = pd.m_pms.Read(ba, 0, 14);
					while(rlen == 14){
						prec = new PosRec(ba, ref err);
						if(prec.type == 1){
							if(spos != -1){
								srec = GetLastPosRec(car, 1);
								if(srec != null){
									srec.rd2 = prec.rd - srec.rd;
								}
							}
							else
								spos = prec.rd;
							prec.rd2 = slen - prec.rd;
						}
						car.Add(prec);
						rlen = pd.m_pms.Read(ba, 0, 14);
					}
				}
				else {
					byte[]	tba = new byte[34];
					string	osdo = "";
					rlen = pd.m_pms.Read(tba, 0, 34);
					while(rlen == 34){
						prec = new PosRec(tba, ref err);
						if(prec.mcmd == "SDO")
							osdo = prec.scmd;
						if(osdo == "ABJ" || osdo == "SRJ")
							car.Add(prec);
						else
							car.Add(prec);
						rlen = pd.m_pms.Read(tba, 0, 34);
					}
				}
			}
			else if(pd.m_doctype == 0){
				int	slen;
				byte[]	ba;
				PosRec	srec;
				int	spos,rlen;
				PosRec	prec;
				if(pd.m_pver == 0){
					slen = pd.m_txtlen;
					ba = new byte[14];
					spos = -1;
					rlen = pd.Read(ba, 0, 14, 2);
					while(rlen == 14){
						prec = new PosRec(ba, ref err);
						if(prec.type == 1){
							if(spos != -1){
								srec = GetLastPosRec(car, 1);
								if(srec != null){
									srec.rd2 = prec.rd - srec.rd;
								}
							}
							else
								spos = prec.rd;
							prec.rd2 = slen - prec.rd;
						}
						car.Add(prec);
						rlen = pd.Read(ba, 0, 14, 2);
					}
				}
				else {
					byte[]	tba = new byte[34];
					string	osdo = "";
					rlen = pd.Read(tba, 0, 34, 2);
					while(rlen == 34){
						prec = new PosRec(tba, ref err);
						if(prec.mcmd == "SDO")
							osdo = prec.scmd;
						if(osdo == "ABJ" || osdo == "SRJ")
							car.Add(prec);
						else
							car.Add(prec);
						rlen = pd.Read(tba, 0, 34, 2);
					}
				}
			}
			else if(pd.m_doctype == 1){
				pd.Seek(0, SeekOrigin.Begin, 2);
				int	slen = pd.m_txtlen;
				byte[]	ba = new byte[14];
				PosRec	srec;
				int	spos = -1;
				int rlen = pd.Read(ba, 0, 14, 2);
				while(rlen == 14){
					PosRec	prec = new PosRec(ba, ref err);
					if(prec.type == 1){
						if(spos != -1){
							srec = GetLastPosRec(car, 1);
							if(srec != null){
								srec.rd2 = prec.rd - srec.rd;
							}
						}
						else
							spos = prec.rd;
						prec.rd2 = slen - prec.rd;
					}
					car.Add(prec);
					rlen = pd.Read(ba, 0, 14, 2);
				}
			}
		}
		/// <summary>
		/// Takes the file name part before its first '.' as ftitle and joins it to the directory
		/// for ffname; "D:\x\ab.cd.txt" gives ftitle "ab" and ffname "D:\x\ab".
		/// </summary>
		public void	GetTDir(string fname)
		{
			FileInfo	fi = new FileInfo(fname);
			string[]	sar = fi.Name.Split('.');
			ftitle = sar[0];
			ffname = fi.DirectoryName + @"\" + sar[0];
		}
		/// <summary>
		/// Clears car and returns false when the document has no kind; otherwise the kind is copied
		/// into ks, which later picks the XSL, DTD and layout rules.
		/// </summary>
		public bool	GetPosInfo(PatDoc pd)
		{
			car.Clear();
			if(pd.m_ks != ""){
				ks = pd.m_ks;
				if(pd.m_pver == 2){
					GetPosInfoPVer2(pd);
				}
				else
					GetPosInfoPVerOther(pd);
			}
			else
				return false;

			return true;
		}
		/// <summary>
		/// Maps u6 to a6, u to a and y9 to b9, ignoring case; any other kind is returned as given,
		/// in its original case.
		/// </summary>
		public string	GetKindDtd(string ks)
		{
			string	allkind = ks;
			if(ks.ToLower() == "u6")
				allkind = "a6";
			else if(ks.ToLower() == "u")
				allkind = "a";
			else if(ks.ToLower() == "y9")
				allkind = "b9";
			return allkind;
		}
		/// <summary>
		/// Maps an upper-cased kind to its second kind code; kinds without a mapping are returned
		/// upper-cased.
		/// </summary>
		public string	GetKindSt16(string gks)
		{
			string	skind = "";
			string	kind = gks.ToUpper();
			if(kind == "B9"){
				skind = "B2";
			}
			else if(kind == "BC"){
				skind = "B6";
			}
			else if(kind == "Y9"){
				skind = "Y2";
			}
			else if(kind == "S"){
				skind = "A1";
			}
			else if(kind == "S5"){
				skind = "A5";
			}
			else if(kind == "S6"){
				skind = "A6";
			}
			else if(kind == "T"){
				skind = "A";
			}
			else if(kind == "T5"){
				skind = "A5";
			}
			else if(kind == "T6"){
				skind = "A6";
			}
			else if(kind == "U9"){
				skind = "U";
			}
			else if(kind == "UC"){
				skind = "U6";
			}
			else {
				skind = kind;
			}
			return skind;
		}
		/// <summary>
		/// Pops the open-tag stack from the innermost entry back to the named tag and returns the
		/// closing tags; stack [sub, u] with tag "sub" returns "&lt;/u&gt;&lt;/sub&gt;" and empties
		/// it. If the tag is not open the whole stack is emptied and "" is returned.
		/// </summary>
		public string	GetTojiTag(ArrayList taglvl, string tag)
		{
			string	toji = "";
			for(int	i = taglvl.Count - 1; i > -1; i--){
				string	otag = (string)taglvl[i];
				if(otag == tag){
					taglvl.RemoveAt(i);
					toji += "</" + otag + ">";
					return toji;
				}
				taglvl.RemoveAt(i);
				toji += "</" + otag + ">";
			}
			return "";
		}
		/// <summary>
		/// Converts record-style tags into HTML-like markup: SB, SP, U and HAN open sub, sup, u and
		/// han and their closing forms close them through GetTojiTag, EMI becomes an img, GAI a gai
		/// element, and BR and unknown tags are dropped while text outside tags is copied; tags
		/// still open at the end stay unclosed.
		/// </summary>
		public string	GetTextNai(string nai)
		{
			ArrayList	tar = new ArrayList();
			char[] ss = nai.ToCharArray();
			StringUtil	su = new StringUtil();
			WsString	ws = new WsString();
			string	kanji = "";
			int	tagflg = 0;
			string[]	tws;
			string	id, toname;
			for(int	i = 0; i < ss.Length; i++){
				if(ss[i] == '<'){
					tagflg = 1;
				}
				else if(ss[i] == '>'){
					// The word before the first space is the tag name; the whole tag text is kept
					// for attribute lookups.
					tws = kanji.Split(' ');
					if(tws[0] == "BR"){
					}
					else if(tws[0] == "SB"){
						tar.Add("sub");
						ws.Write("<sub>");
					}
					else if(tws[0] == "/SB"){
						toname = GetTojiTag(tar, "sub");
						if(toname != "")
							ws.Write(toname);
					}
					else if(tws[0] == "SP"){
						tar.Add("sup");
						ws.Write("<sup>");
					}
					else if(tws[0] == "/SP"){
						toname = GetTojiTag(tar, "sup");
						if(toname != "")
							ws.Write(toname);
					}
					else if(tws[0] == "U"){
						tar.Add("u");
						ws.Write("<u>");
					}
					else if(tws[0] == "/U"){
						toname = GetTojiTag(tar, "u");
						if(toname != "")
							ws.Write(toname);
					}
					else if(tws[0] == "HAN"){
						tar.Add("han");
						ws.Write("<han>");
					}
					else if(tws[0] == "/HAN"){
						toname = GetTojiTag(tar, "han");
						if(toname != "")
							ws.Write(toname);
					}
					else if(tws[0] == "EMI"){
						// With m_flow set, the image URL carries the form, flow, database,
						// document id and image id; otherwise it points at ShowImage.aspx with
						// ftitle + ".img". Values are inserted as they are, without escaping.
						id = su.GetTagValue(kanji, "ID");
						if(m_flow != ""){
							ws.Write("<img src=\"MainPage.aspx?xmlform=" + m_xmlform + "&flow=" + m_flow + "&pdb=" + m_pdb + "&id=" + m_mid.ToString() + "&iid=" + id + "\" id=\"" + id + "\"/>");
						}
						else
							ws.Write("<img src=\"ShowImage.aspx?dat=" + this.ftitle + ".img&id=" + id + "\" id=\"" + id + "\"/>");
					}
					else if(tws[0] == "GAI"){
						id = su.GetTagValue(kanji, "ID");
						ws.Write("<gai id=\"" + id + "\"/>");
					}
					// The tag buffer is reset after every '>', so text after a tag starts clean.
					tagflg = 0;
					kanji = "";
				}
				else if(tagflg == 1){
					kanji = kanji + ss[i];
				}
				else {
					ws.Write(ss[i]);
				}
			}
			string	nws = ws.GetString();
			return nws;
		}
		/// <summary>
		/// Rebuilds tagged text for a pver 1 document: GetXmlNai reassembles XML from pd data,
		/// ExBrLine removes line breaks, GetPageBody splits it into pages, and each page is wrapped
		/// in a gazette root, transformed by the kind's XSL and written by GetSgmlDataFromDvd into
		/// an EUC-JP stream with its own position records. Output comes in TxtPosRec chunks of up
		/// to max pages; returns an empty list when GetXmlNai returns nothing.
		/// </summary>
		public ArrayList GetSgmlStream(MemoryStream fs, int kstype, string[] sdo, ref string err, int max, string cdver)
		{
			ArrayList	star = new ArrayList();
			string	xdat = GetXmlNai(fs,kstype, cdver);
			if(xdat != ""){
				car.Clear();
				string	msg, hmsg;

				msg = @"<?xml version=""1.0"" encoding=""SHIFT-JIS"" ?>";
				hmsg = @"<!DOCTYPE jp-official-gazette PUBLIC ""-//JPO//DTD PUBLISHED PATENT/UTILITY MODEL APPLICATION 1.0//EN"" """;
				string	dname = xsldtd;

				try {
					// Page and section state is reset so the first page always writes a new DP
					// record and a new SDO.
					PosInfo.TxtPosRec	trec = new PosInfo.TxtPosRec();
					m_page = -1;
					lsdo = "";
					lRec = null;
					WsString	ws = new WsString(WsString.WS_EUC);

					xdat = ExBrLine(xdat);

					ArrayList	xar = GetPageBody(xdat);
					string	dtdfile;
					int	pno = 0;
					int imgpno = -1;

					for(int tmp = 0; tmp < xar.Count; tmp ++){
						PosInfo.PageBodyInfo	pi = (PosInfo.PageBodyInfo)xar[tmp];
						// Create a new XmlDocument.
						XmlDocument	doc;
						doc = new XmlDocument();
						msg = @"<?xml version=""1.0"" encoding=""SHIFT-JIS"" ?>";
						string	ss = msg + @"<?xml-stylesheet type=""text/xsl"" href=""" + dname + @"\XSL\gat-" + ks + @".xsl"" ?>";
						// The DTD path uses the kind mapped by GetKindDtd, while the stylesheet
						// instruction uses ks itself.
						dtdfile = dname + @"\DTD\gat-" + GetKindDtd(ks) + ".dtd";
						string	osdtdfile = hmsg + dtdfile + @""" []>";
						ss = ss + osdtdfile;
						ss = ss + @"<jp-official-gazette kind-of-jp=""" + ks.ToUpper() + @""" kind-of-st16=""" + GetKindSt16(ks) + @""" lang=""ja"" dtd-version=""1.0"" country=""JP"" xmlns:jp=""http://www.jpo.go.jp"">";
						ss = ss + pi.body + @"</jp-official-gazette>";
						doc.LoadXml(ss);

						XmlNamespaceManager	xnm = new XmlNamespaceManager(doc.NameTable);
						xnm.AddNamespace("jp", @"http://www.jpo.go.jp");
						xnm.AddNamespace("jpopc", @"http://www.jpo.go.jp");

						// The chosen image is taken from the first page that has either the
						// chosen-drawing img or a first figure img; its 1-based id is stored
						// 0-based.
						if(imgpno == -1){
							XmlNode	xnc = doc.SelectSingleNode("jp-official-gazette/jp:image-of-chosen-drawing/img", xnm);
							if(xnc != null){
								XmlAttribute	xaid = xnc.Attributes["id"];
								if(xaid != null)
									imgpno = Convert.ToInt32(xaid.Value) - 1;
							}
							else {
								xnc = doc.SelectSingleNode("jp-official-gazette/drawings/figure[position()=1]/img");
								if(xnc != null){
									XmlAttribute	xaid = xnc.Attributes["id"];
									if(xaid != null)
										imgpno = Convert.ToInt32(xaid.Value) - 1;
								}
							}
						}

						// Transform the file.
						XslTransform	xslt = GetXslHandle(GetKindDtd(ks));
						// Pages whose kind has no loaded transform are skipped but still count
						// toward the chunk size.
						if(xslt != null){
							StringWriter		sw = new StringWriter();
							XmlTextWriter		xw = new XmlTextWriter(sw);
							try {
								xslt.Transform(doc, null,xw,null);
								msg = sw.ToString();
								if(msg != ""){
									GetSgmlDataFromDvd(ws, msg, pi.page, trec.car);
								}
							}
							catch(System.Xml.Xsl.XsltException e){
								err = e.Message;
							}
						}
						pno++;
						// When max pages have been written, the open section is closed and the
						// stream becomes a chunk; with max 2 and five pages, chunks hold 2, 2 and
						// 1 pages.
						if(pno == max){
							if(lsdo != ""){
								ws.Write("</SDO>");
								lsdo = "";
							}
								ws.Flush();
								trec.ms = ws.GetStream();

								star.Add(trec);
								ws = new WsString(WsString.WS_EUC);
								trec = new PosInfo.TxtPosRec();
								pno = 0;
						}
					}

					// A final partial chunk is added only when it holds at least one page.
					if(pno > 0){
						if(lsdo != ""){
							ws.Write("</SDO>");
							lsdo = "";
						}
						ws.Flush();
						trec.ms = ws.GetStream();
						star.Add(trec);
					}
					// A title longer than 8 characters loses its first 2 characters before being
					// recorded; a 10-character title keeps its last 8.
					string	xtitle = ftitle;
					if(xtitle.Length > 8){
						xtitle = xtitle.Substring(2);
					}
					m_choosen.Add(ks.ToUpper() + "," + xtitle + "," + imgpno.ToString());
					}
				catch {
				}
			}
			return star;
		}
		/// <summary>
		/// Runs the same page split as GetSgmlStream but only looks for the chosen image and
		/// records it in m_choosen; nothing is transformed and no stream is built, and parse errors
		/// are not caught here.
		/// </summary>
		public void GetChoosenImg(MemoryStream fs, int kstype, string[] sdo, ref string err, string cdver)
		{
			string	xdat = GetXmlNai(fs,kstype, cdver);
			if(xdat != ""){
				car.Clear();
				m_page = -1;
				lsdo = "";
				lRec = null;

				xdat = ExBrLine(xdat);
				string msg, hmsg;
				msg = @"<?xml version=""1.0"" encoding=""SHIFT-JIS"" ?>";
				hmsg = @"<!DOCTYPE jp-official-gazette PUBLIC ""-//JPO//DTD PUBLISHED PATENT/UTILITY MODEL APPLICATION 1.0//EN"" """;
				string	dname = xsldtd;
				// The DTD path uses ks directly, unlike GetSgmlStream, which maps it through
				// GetKindDtd.
				string	dtdfile = dname + @"\DTD\gat-" + ks + ".dtd";

				ArrayList	xar = GetPageBody(xdat);
				int imgpno = -1;

				for(int tmp = 0; tmp < xar.Count; tmp ++){
					PosInfo.PageBodyInfo	pi = (PosInfo.PageBodyInfo)xar[tmp];
					// Create a new XmlDocument.
					XmlDocument	doc;
					doc = new XmlDocument();
					msg = @"<?xml version=""1.0"" encoding=""SHIFT-JIS"" ?>";
					string	ss = msg + @"<?xml-stylesheet type=""text/xsl"" href=""" + dname + @"\XSL\gat-" + ks + @".xsl"" ?>";
					string	osdtdfile = hmsg + dtdfile + @""" []>";
					ss = ss + osdtdfile;
					ss = ss + @"<jp-official-gazette kind-of-jp=""" + ks.ToUpper() + @""" kind-of-st16=""" + GetKindSt16(ks) + @""" lang=""ja"" dtd-version=""1.0"" country=""JP"" xmlns:jp=""http://www.jpo.go.jp"">";
					ss = ss + pi.body + @"</jp-official-gazette>";
					doc.LoadXml(ss);

					XmlNamespaceManager	xnm = new XmlNamespaceManager(doc.NameTable);
					xnm.AddNamespace("jp", @"http://www.jpo.go.jp");
					xnm.AddNamespace("jpopc", @"http://www.jpo.go.jp");

					if(imgpno == -1){
						XmlNode	xnc = doc.SelectSingleNode("jp-official-gazette/jp:image-of-chosen-drawing/img", xnm);
						if(xnc != null){
							XmlAttribute	xaid = xnc.Attributes["id"];
							if(xaid != null)
								imgpno = Convert.ToInt32(xaid.Value) - 1;
						}
						else {
							xnc = doc.SelectSingleNode("jp-official-gazette/drawings/figure[position()=1]/img");
							if(xnc != null){
								XmlAttribute	xaid = xnc.Attributes["id"];
								if(xaid != null)
									imgpno = Convert.ToInt32(xaid.Value) - 1;
							}
						}
					}
				}
				string	xtitle = ftitle;
				if(xtitle.Length > 8){
					xtitle = xtitle.Substring(2);
				}
				m_choosen.Add(ks.ToUpper() + "," + xtitle + "," + imgpno.ToString());
			}
		}
		/// <summary>
		/// Finds the 0-based chosen image number from m_posbuf[0] and m_sgmlbuf[0], preferring an
		/// EMI tag that ends the abstract, then the first EMI in the drawings section; returns -1
		/// when neither is found.
		/// </summary>
		public int GetChoosenImageNo()
		{
			int	imgno = -1;
			int		rd = 0;
			int	bstart = -1, dstart = -1, cstart = -1;
			int	astart = -1, aend = -1;
			int	brec = -1, drre = -1;
			string	id = "", iid = "", mid = "";
			int	rdrec = -1;
			char[]	spa = " ".ToCharArray();

			// Blocks are 14 bytes: a 4-byte name, a 6-byte id and a 4-byte offset read with
			// ByteFunc.SubInt, matching what GetPosBuf writes.
			while(rd < m_posbuf[0].Length){
				id = ByteFunc.SubString(m_posbuf[0], rd, 4); 
				rd += 4;
				id = id.TrimEnd(spa);
				if(id == "SDO"){
					iid = ByteFunc.SubString(m_posbuf[0], rd, 6); 
					rd += 6;
				}
				else {
					mid = ByteFunc.SubString(m_posbuf[0], rd, 6); 
					rd += 6;
				}
				int	posid = ByteFunc.SubInt(m_posbuf[0], rd);
				rd += 4;
				// iid changes only on SDO blocks, so for EMI blocks it still names the section
				// they belong to.
				iid = iid.TrimEnd(spa);
				// Offsets record the abstract's start, the claims' start as its end, the drawings'
				// start and the next section's start after the drawings.
				if(id == "SDO"){
					if(iid == "ABJ"){
						astart = posid;
					}
					else if(iid == "CLJ"){
						if(astart > -1)
							aend = posid;
					}
					else if(iid == "DRJ"){
						brec = posid;
					}
					else if(brec > -1){
						drre = posid;
					}
				}
				else if(id == "EMI"){
					if(iid == "ABJ"){
						if(bstart == -1)
							bstart = System.Convert.ToInt32(mid) - 1;
					}
					else if(iid == "DRJ"){
						if(dstart == -1)
							dstart = System.Convert.ToInt32(mid) - 1;
					}
				}
			}
			// The abstract text is decoded from its start to the claims' start; when the character
			// seven from the end is '>', the tag ending there is cut out, skipping the final six
			// characters.
			if(astart > -1 && aend > -1){
				string	cmsg = enc.GetString(m_sgmlbuf[0], astart, aend - astart);
				if(cmsg.Substring(cmsg.Length - 7, 1) == @">"){
					rdrec = cmsg.LastIndexOf("<", cmsg.Length - 7);
					string	ccmsg = cmsg.Substring(rdrec, cmsg.Length - 6 - rdrec);
					if(ccmsg.IndexOf(@"<EMI ") == 0){
						StringUtil	su = new	StringUtil();
						int	ccid = su.GetTagValInt(ccmsg, "ID", -1);
						if(ccid > -1)
							cstart = ccid - 1;
					}
				}
			}
			// When the abstract gave no image, the drawings section is searched up to the next
			// section, or to the end of the buffer when none follows.
			if(cstart == -1 && brec > -1){
				string	cmsg;
				if(drre == -1)
					cmsg = enc.GetString(m_sgmlbuf[0], brec, m_sgmlbuf[0].Length - brec);
				else
					cmsg = enc.GetString(m_sgmlbuf[0], brec, drre - brec);
				rd = cmsg.IndexOf("<EMI ");
				if(rd > -1){
					aend = cmsg.IndexOf(">", rd);
					string	ccmsg = cmsg.Substring(rd, aend - rd + 1);
					StringUtil	su = new	StringUtil();
					int	ccid = su.GetTagValInt(ccmsg, "ID", -1);
					if(ccid > -1)
						dstart = ccid - 1;
				}
			}

			if(cstart > -1)
				imgno = cstart;
			else if(dstart > -1)
				imgno = dstart;

			return imgno;
		}
		/// <summary>
		/// Resets both buffers and fills them only when the filter selects a section in car; always
		/// returns true.
		/// </summary>
		public bool GetSgmlBuf(PatDoc pd, string[] sdo, int kstype, int flg, ref string err, int max, string cdver)
		{
			m_sgmlbuf = null;
			m_posbuf = null;

			ArrayList	tar = GetSdoPosRec(sdo);
			if(tar.Count > 0){
				// For pver 0 the whole text stream becomes buffer 0 and its position blocks come
				// from car; m_posbuf[0] must exist before GetChoosenImageNo, which reads it.
				if(pd.m_pver == 0){
					if(pd.m_tms != null){
						pd.m_tms.Seek(0, SeekOrigin.Begin);
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[pd.m_tms.Length];
						pd.m_tms.Read(m_sgmlbuf[0], 0, (int)pd.m_tms.Length);
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosBuf(sdo, car, flg, ref err);
						int	choosen = GetChoosenImageNo();
						m_choosen.Add(ks.ToUpper() + "," + pd.m_ftitle + "," + choosen.ToString());
					}
				}
				else if(pd.m_pver == 1){
					ArrayList	ar = GetSgmlStream(pd.m_tms, kstype, sdo , ref err, max, cdver);
					if(ar.Count > 0){
						m_sgmlbuf = new byte[ar.Count][];
						m_posbuf = new byte[ar.Count][];
						for(int	i = 0; i < ar.Count; i++){
							TxtPosRec	trc = (TxtPosRec)ar[i];
							m_sgmlbuf[i] = new byte[trc.ms.Length];
							trc.ms.Seek(0, SeekOrigin.Begin);
							trc.ms.Read(m_sgmlbuf[i], 0, (int)trc.ms.Length);
							trc.ms.Close();
							m_posbuf[i] = GetPosBuf(sdo, trc.car, flg, ref err);
						}
					}
				}
				else if(pd.m_pver == 2){
					byte[]	nba = enc.GetBytes(m_nai);
					MemoryStream	nms = new MemoryStream(nba);
					if(nms != null){
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[nms.Length];
						nms.Read(m_sgmlbuf[0], 0, (int)nms.Length);
						nms.Close();
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosBuf(sdo, car, flg, ref err);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Same selection as GetSgmlBuf, but for pver 1 only the first chunk is kept and handed to
		/// pd.m_xtms, with its position blocks as a stream in pd.m_xpms, instead of the buffer
		/// arrays.
		/// </summary>
		public bool GetSgmlMem(PatDoc pd, string[] sdo, int kstype, int flg, ref string err, int max, string cdver)
		{
			m_sgmlbuf = null;
			m_posbuf = null;

			ArrayList	tar = GetSdoPosRec(sdo);
			if(tar.Count > 0){
				if(pd.m_pver == 0){
					if(pd.m_tms != null){
						int	choosen = GetChoosenImageNo();
						m_choosen.Add(ks.ToUpper() + "," + pd.m_ftitle + "," + choosen.ToString());
					}
				}
				else if(pd.m_pver == 1){
					ArrayList	ar = GetSgmlStream(pd.m_tms, kstype, sdo , ref err, max, cdver);
					if(ar.Count > 0){
						TxtPosRec	trc = (TxtPosRec)ar[0];
						pd.m_xtms = trc.ms;
						pd.m_xpms = GetPosMem(sdo, trc.car, flg, ref err);
					}
				}
				else if(pd.m_pver == 2){
					byte[]	nba = enc.GetBytes(m_nai);
					MemoryStream	nms = new MemoryStream(nba);
					if(nms != null){
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[nms.Length];
						nms.Read(m_sgmlbuf[0], 0, (int)nms.Length);
						nms.Close();
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosBuf(sdo, car, flg, ref err);
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Considers every section (null filter); pver 0 fills buffers and computes the chosen
		/// image from them, pver 1 uses GetChoosenImg, and other versions do nothing.
		/// </summary>
		public bool GetChoosenImgData(PatDoc pd, int kstype, ref string err, string cdver)
		{
			string[]	sdo = null;
			int	flg = 0;

			m_sgmlbuf = null;
			m_posbuf = null;

			ArrayList	tar = GetSdoPosRec(sdo);
			if(tar.Count > 0){
				if(pd.m_pver == 0){
					if(pd.m_tms != null){
						pd.m_tms.Seek(0, SeekOrigin.Begin);
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[pd.m_tms.Length];
						pd.m_tms.Read(m_sgmlbuf[0], 0, (int)pd.m_tms.Length);
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosBuf(sdo, car, flg, ref err);
						int	choosen = GetChoosenImageNo();
						m_choosen.Add(ks.ToUpper() + "," + pd.m_ftitle + "," + choosen.ToString());
					}
				}
				else if(pd.m_pver == 1){
					GetChoosenImg(pd.m_tms, kstype, sdo , ref err, cdver);
				}
			}
			return true;
		}
		/// <summary>
		/// Serializes SDO, DP, RTI and EMI records into 14-byte blocks: the name padded with spaces
		/// to 4 bytes, scmd padded to 6, and rd as an integer at offset 10; other record kinds such
		/// as TXF and LINE are left out.
		/// </summary>
		public byte[]	GetPosBuf(string[] sdo, ArrayList tar, int flg, ref string err)
		{
			byte[]		sbuf = null;
			byte[]		tba = new byte[100];
			MemoryStream	tms = new MemoryStream();
			for(int	i = 0; i < tar.Count; i++){
				PosRec	srec = (PosRec)tar[i];
				// The same 100-byte scratch array is reused for every block, and only its first 14
				// bytes are written each time.
				if(srec.mcmd == "SDO" || srec.mcmd == "DP" || srec.mcmd == "RTI" || srec.mcmd == "EMI"){
					ByteFunc.SetString(srec.mcmd, tba, 0, 4, (byte)' ');
					ByteFunc.SetString(srec.scmd, tba, 4, 6, (byte)' ');
					ByteFunc.SetInt(srec.rd, tba, 10);
					tms.Write(tba, 0, 14);
				}
			}
			tms.Flush();
			tms.Seek(0, SeekOrigin.Begin);
			sbuf = new byte[tms.Length];
			tms.Read(sbuf, 0, (int)tms.Length);
			tms.Close();
			return sbuf;
		}
		/// <summary>
		/// Builds the same 14-byte blocks as GetPosBuf but returns the stream rewound to its start;
		/// the caller owns and closes it.
		/// </summary>
		public MemoryStream	GetPosMem(string[] sdo, ArrayList tar, int flg, ref string err)
		{
			byte[]		tba = new byte[100];
			MemoryStream	tms = new MemoryStream();
			for(int	i = 0; i < tar.Count; i++){
				PosRec	srec = (PosRec)tar[i];
				if(srec.mcmd == "SDO" || srec.mcmd == "DP" || srec.mcmd == "RTI" || srec.mcmd == "EMI"){
					ByteFunc.SetString(srec.mcmd, tba, 0, 4, (byte)' ');
					ByteFunc.SetString(srec.scmd, tba, 4, 6, (byte)' ');
					ByteFunc.SetInt(srec.rd, tba, 10);
					tms.Write(tba, 0, 14);
				}
			}
			tms.Flush();
			tms.Seek(0, SeekOrigin.Begin);
			return tms;
		}

		/// <summary>
		/// For pver 0 only: each selected SDO and RTI record's rd2 bytes at rd are decoded and
		/// converted with GetTextNai, and the results are concatenated; unlike the next overload,
		/// no m_headlen is added.
		/// </summary>
		public string	GetText(PatDoc pd, string[] sdo, int kstype, int flg, ref string err)
		{
			string	stext = "";
			ArrayList	tar = GetSdoPosRec(sdo);
			if(tar.Count > 0){
				if(pd.m_pver == 0){
					if(pd.m_tms != null){
						WsString	ws = new WsString();
						for(int	i = 0; i < tar.Count; i++){
							PosRec	prec = (PosRec)tar[i];
							byte[]	ba = new byte[prec.rd2];
							pd.m_tms.Seek(prec.rd, SeekOrigin.Begin);
							pd.m_tms.Read(ba, 0, prec.rd2);
							string	msg = enc.GetString(ba);
							if(msg != "")
								ws.Write(GetTextNai(msg));
						}
						stext = ws.GetString();
					}
				}
			}
			return stext;
		}
		/// <summary>
		/// Returns one [section id, text] pair per SDO record, reading at rd + m_headlen; null when
		/// car has no SDO records, and for pver other than 0 the pairs stay null.
		/// </summary>
		public string[][]	GetText(PatDoc pd, int kstype, int flg, ref string err)
		{
			string[][]	sar = null;
			ArrayList	tar = GetSdoPosRec();
			if(tar.Count > 0){
				sar = new string[tar.Count][];
				if(pd.m_pver == 0){
					if(pd.m_tms != null){
						for(int	i = 0; i < tar.Count; i++){
							PosRec	prec = (PosRec)tar[i];
							sar[i] = new string[2];
							sar[i][0] = prec.scmd;
							sar[i][1] = "";
							byte[]	ba = new byte[prec.rd2];
							// The header length is skipped because record offsets here are counted
							// from the end of the header.
							pd.m_tms.Seek(prec.rd + m_headlen, SeekOrigin.Begin);
							pd.m_tms.Read(ba, 0, prec.rd2);
							string	msg = enc.GetString(ba);
							if(msg != "")
								sar[i][1] = GetTextNai(msg);
						}
					}
				}
			}
			return sar;
		}
		/// <summary>
		/// Returns "." when nothing is selected. pver 0 reads sections directly and wraps each in
		/// "&lt;SDO id=...&gt;", pver 1 rebuilds the stream and joins text items by section, and
		/// pver 2 joins the InnerText of the kept section nodes.
		/// </summary>
		public string	GetSdoText(PatDoc pd, string[] sdo, int kstype, int flg, ref string err, string cdver)
		{
			string	stext = ".";
			int	mflg = 0;
			// "ABCLJ" selects the abstract and claims but keeps only the first that has text, so
			// the claims appear only when the abstract is empty.
			if(sdo != null && sdo.Length == 1 && sdo[0] == "ABCLJ"){
				sdo = new string[2];
				sdo[0] = "ABJ";
				sdo[1] = "CLJ";
				mflg = 1;
			}
			ArrayList	tar = GetSdoPosRec(sdo);
			if(tar.Count > 0){
				if(pd.m_pver == 0){
					if(pd.m_fs != null){
						WsString	ws = new WsString();
						for(int	i = 0; i < tar.Count; i++){
							PosRec	prec = (PosRec)tar[i];
							byte[]	ba = new byte[prec.rd2];
							pd.Seek(prec.rd, SeekOrigin.Begin, 0);
							pd.Read(ba, 0, prec.rd2, 0);
							string	msg = enc.GetString(ba);
							if(msg != ""){
								ws.Write(@"<SDO id=""" + prec.scmd + @""">");
								ws.Write(GetTextNai(msg));
								ws.Write("</SDO>");
							}
							// Setting i to the list size ends the loop after the first non-empty
							// section.
							if(mflg == 1 && msg != ""){
								i = tar.Count;
							}
						}
						stext = ws.GetString();
						stext = stext.Replace("\r\n", "<br/>");
					}
				}
				else if(pd.m_pver == 1){
					ArrayList	star = GetSgmlStream(pd.m_tms, kstype, sdo, ref err, 999999999, cdver);
					if(star.Count > 0){
						MemoryStream	fs = ((TxtPosRec)star[0]).ms;
						string	lsdo = "";
						ArrayList	car = GetPageItems(fs, sdo);
						WsString	ws = new WsString();
						for(int	i = 0; i < car.Count; i++){
							PosInfo.PageRec	pr = (PosInfo.PageRec)car[i];
							for(int	j = 0; j < pr.par.Count; j++){
								PosInfo.DivItem	di = (PosInfo.DivItem)pr.par[j];
								if(di.nai != ""){
									di.nai = di.nai.Replace("<BR>", "");
									di.nai = di.nai.Replace("\r\n", "<br/>");
									// A new SDO wrapper opens only when the section changes, so
									// items of one section over several pages share one wrapper.
									if(di.sdo != lsdo){
										if(lsdo != "")
											ws.Write(@"</SDO>");
										ws.Write(@"<SDO id=""" + di.sdo + @""">");
										lsdo = di.sdo;
									}
									ws.Write(di.nai);
								}
							}
						}
						if(lsdo != "")
							ws.Write(@"</SDO>");
						stext = ws.GetString();
						fs.Close();
					}
				}
				else if(pd.m_pver == 2){
					WsString	ws = new WsString();
					for(int	i = 0; i < tar.Count; i++){
						PosRec	prec = (PosRec)tar[i];
						ws.Write(prec.m_sNode.InnerText);
					}
					stext = ws.GetString();
				}
			}
			return stext;
		}
		/// <summary>
		/// Reads up to 20000 bytes from rd + rd1 and returns the first balanced element found
		/// there, decoded as EUC-JP, or "" when it does not close within the bytes read; m_lastpos
		/// grows by the returned length.
		/// </summary>
		public string	GetTextNode(FileStream fs, PosRec pRec)
		{
			string	nai = "";
			char[]				space = " ".ToCharArray();
			byte[]				tba = new byte[20000];
			byte[]				oba = null;
			string				sstrg = "";
			int					pf = 0, nf = 0, depth = 0;
			int					endp = 0;
			fs.Seek(pRec.rd + pRec.rd1, SeekOrigin.Begin);
			int	rlen = fs.Read(tba, 0, 20000);
			// Depth rises on each start tag and falls on each end tag, self-closing tags leave it
			// unchanged, and the scan stops at the '>' that brings it back to 0; "<a><b/>x</a>"
			// ends at its final '>'.
			for(int	i = 0; i < rlen; i++){
				if(tba[i] == 0x3c){
					pf = 1;
					oba = null;
					nf = 1;
				}
				else if(tba[i] == 0x3e){
					if(oba != null){
						sstrg = System.Text.Encoding.Default.GetString(oba);
						sstrg = sstrg.Trim(space);
						// Tag text is decoded with the system default encoding only for this slash
						// test.
						if(sstrg.Substring(sstrg.Length - 1) != @"/"){
							if(sstrg.Substring(0, 1) == @"/")
								depth--;
							else
								depth++;
						}
					}
					nf = 0;
					// pf ensures a '>' met before any '<' cannot end the scan.
					if(pf == 1 && depth == 0){
						endp = i + 1;
						i = rlen + 1;
					}
				}
				else if(nf == 1){
					oba = ByteFunc.addByte(oba, tba[i]);
				}
			}
			// Reading the bytes again as EUC-JP keeps multibyte text intact in the result.
			if(endp > 0){
				m_lastpos += endp;
				nai = enc.GetString(tba, 0, endp);
			}

			return nai;
		}
		/// <summary>
		/// Same balanced-element scan as GetTextNode over a 2000-byte window at an absolute
		/// position; len must be 0 on entry, because a positive value is treated as a found end.
		/// </summary>
		public string	GetImageNode(FileStream fs, int pos, ref int len)
		{
			string	nai = "";
			char[]				space = " ".ToCharArray();
			byte[]				tba = new byte[2000];
			byte[]				oba = null;
			string				sstrg = "";
			int					pf = 0, nf = 0, depth = 0;
			fs.Seek(pos, SeekOrigin.Begin);
			fs.Read(tba, 0, 2000);
			for(int	i = 0; i < 2000; i++){
				if(tba[i] == 0x3c){
					pf = 1;
					oba = null;
					nf = 1;
				}
				else if(tba[i] == 0x3e){
					if(oba != null){
						sstrg = System.Text.Encoding.Default.GetString(oba);
						sstrg = sstrg.Trim(space);
						if(sstrg.Substring(sstrg.Length - 1) != @"/"){
							if(sstrg.Substring(0, 1) == @"/")
								depth--;
							else
								depth++;
						}
					}
					nf = 0;
					if(pf == 1 && depth == 0){
						len = i + 1;
						i = 2001;
					}
				}
				else if(nf == 1){
					oba = ByteFunc.addByte(oba, tba[i]);
				}
			}
			// m_lastpos is set to the absolute end of the element, not advanced.
			if(len > 0){
				m_lastpos = pos + len;
				nai = enc.GetString(tba, 0, len);
			}
			return nai;
		}
		/// <summary>
		/// Counts rows as GetDivItems and MakeDivItem expect and returns rows × 50. ASCII
		/// characters take half the font size and others a full one, everything inside &lt;han&gt;
		/// takes half, a "br" tag or a '\n' starts a row and '\r' is ignored.
		/// </summary>
		public int CalcTxtHeight(string nai, int w, int fs)
		{
			char[]	cs = nai.ToCharArray();
			string	pw = "";
			string	at = "";
			int	exflg = 0;
			int	yc = 0;
			int	hflg = 0;
			int	cc = 0;
			for(int	i = 0; i < cs.Length; i++){
				if(cs[i] == '<'){
					exflg = 1;
					pw = "";
				}
				else if(cs[i] == '>'){
					if(pw == "han")
						hflg = 1;
					else if(pw == "/han")
						hflg = 0;
					else if(pw == "br"){
						yc++;
						cc = 0;
					}
					exflg = 0;
				}
				else if(cs[i] == '\r'){
				}
				else if(cs[i] == '\n'){
					yc++;
					cc = 0;
					at = "";
				}
				else {
					if(exflg == 1)
						pw = pw + cs[i];
					else {
						// With w 1600 and fs 40, 80 ASCII characters fill a row exactly; the 81st
						// makes it exceed w and starts row 2, so the result is 100.
						int	sp = 0;
						if(hflg == 0){
							if(cs[i] < 127)
								sp = fs / 2;
							else
								sp = fs;
						}
						else
							sp = fs / 2;
						cc += sp;
						if(cc > w){
							yc++;
							at = "";
							cc = sp;
						}
						at = at + cs[i];
					}
				}
			}
			// A final partial row is counted; text ending right after a line break adds no extra
			// row.
			if(cc > 0)
				yc++;
			return yc * 50;
		}

		/// <summary>
		/// Turns buffered text into a text item at sx, sy, 1600 wide (784 for abj when m_chooseimg
		/// is 1) with height from CalcTxtHeight at font 40. For drj the text is the caption of the
		/// image idi that follows, and its position decides where that image goes, updating sy
		/// through ref.
		/// </summary>
		public DivItem MakeDivItem(WsString ws, DivItem idi, string sdo, ref int sx, ref int sy)
		{
			string	ss = ws.GetString();
			DivItem	di = new DivItem();
			di.nai = ss;
			di.sdo = sdo;
			di.x = sx;
			di.y = sy;
			// The height is computed at width 1600 before the ofj branch at the end widens the
			// item to 1700.
			di.w = 1600;
			if(sdo == "abj"){
				if(m_chooseimg == 1)
					di.w = 784;
			}
			di.h = CalcTxtHeight(di.nai, di.w, 40);

			// Drawings sit in up to four slots: m_ndrdan even for the left column (x 200), odd for
			// the right (x 1100); the upper band starts at startsy and the lower band at ZUDAN,
			// with 2820 as page bottom.
			if(sdo == "drj"){
				niz = 0;
				ztitle = 1;
				newdan = 0;
				// For JPEG-compressed images (compression value 6), newdan marks the change from a
				// non-JPEG image, and nodan becomes 2 for the first tall one (over 1260) and 1 for
				// later tall ones.
				if(idi.ti != null){
					if(idi.ti.GetValue(TiffItem.Pcompress) == 6){
						if(compress == 0)
							newdan = 1;
						compress = 6;
						if(idi.h > 1260){
							if(nodan == 0)
								nodan = 2;
							else
								nodan = 1;
						}
						else
							nodan = 0;
					}
					else {
						compress = 0;
						nodan = 0;
					}
				}

				// JPEG drawings go to the left column of the lower band when a new run starts
				// below the top and there is room, otherwise to the left column.
				if(compress == 6){
					if(newdan == 1){
						if(sy > 300){
							if(sy > ZUDAN){
								m_ndrdan = 0;
							}
							else if((sy + m_nlh + idi.h) > 2820){
								m_ndrdan = 0;
							}
							else {
								sy = ZUDAN;
								m_ndrdan = 0;
							}
						}
					}
					else if((sy + m_nlh + idi.h) > 2820){
						m_ndrdan = 0;
					}
				}
				else if(nodan > 0){
					// A saved y from ooy is used once before placing tall JPEG drawings.
					if(ooy != -1){
						sy = ooy;
						ooy = -1;
					}
					m_ndrdan = 0;
					if(nodan == 1){
						if((sy + m_nlh + idi.h) > 2820){
							m_ndrdan = 0;
						}
					}
					else if(sy > 300){
						m_ndrdan = 0;
					}
					nodan = 1;
				}
				else {
					ooy = -1;
					// niz classifies the image as 0 (small), 1 (taller than 1300), 2 (wider than
					// 1000) or 3 (both), and is reset on every call.
					if(niz == 0){
						if(idi.h > 1300){
							niz++;
						}
						if(idi.w > 1000){
							niz += 2;
						}
					}
					// Small drawings fill the upper band's columns against ZUDAN, then the lower
					// band's against 2820; starting at m_ndrdan 0 with sy 1400, m_nlh 60 and
					// height 200, 1660 exceeds 1500, so the drawing moves to the right column at
					// startsy.
					if(niz == 0){
						if(m_ndrdan < 2){
							if((sy + m_nlh + idi.h) > ZUDAN){
								m_ndrdan++;
								if(m_ndrdan == 1){
									sy = startsy;
								}
								else if(m_ndrdan == 2){
									sy = ZUDAN;
								}
								dannum = 0;
							}
						}
						else {
							if((sy + m_nlh + idi.h) > 2820){
								m_ndrdan++;
								if(m_ndrdan == 3){
									sy = ZUDAN;
								}
								else if(m_ndrdan == 4){
									m_ndrdan = 0;
								}
								dannum = 0;
							}
						}
					}
					else if(niz == 1){
						// Tall drawings use only the upper band's two columns, checked against the
						// page bottom, and wrap back to column 0.
						if(m_ndrdan < 2){
							if((sy + m_nlh + idi.h) > 2820){
								m_ndrdan++;
								if(m_ndrdan == 1){
									sy = startsy;
								}
								else if(m_ndrdan == 2){
									m_ndrdan = 0;
								}
								dannum = 0;
							}
						}
						else {
							if((sy + m_nlh + idi.h) > 2820){
								m_ndrdan++;
								m_ndrdan = 0;
								dannum = 0;
							}
						}
					}
					else if(niz == 2){
						// Wide drawings take the full width, so they move to the lower band at
						// ZUDAN when they would cross it, and return to slot 0 when they would
						// cross the page bottom.
						if(m_ndrdan < 1){
							if(sy > 300){
								if((sy + m_nlh + idi.h) > 2820){
									m_ndrdan = 0;
									dannum = 0;
								}
								else if((sy + m_nlh + idi.h) > ZUDAN){
									m_ndrdan = 2;
									sy = ZUDAN;
									dannum = 0;
								}
							}
						}
						else if(m_ndrdan == 1){
							if((sy + m_nlh + idi.h) > ZUDAN){
								m_ndrdan = 2;
								sy = ZUDAN;
								dannum = 3;
							}
						}
						else {
							if((sy + m_nlh + idi.h) > 2820){
								m_ndrdan = 0;
								dannum = 1;
							}
						}
					}
					else if(niz == 3){
						// Drawings both tall and wide always use slot 2.
						if((sy + m_nlh + idi.h) > 2820){
							m_ndrdan = 2;
							dannum = 0;
						}
						else {
							m_ndrdan = 2;
						}
					}
				}
				// The caption is moved to the chosen slot's column and y; the image is placed from
				// the same values in GetDivItems.
				di.x = 200 + ((m_ndrdan % 2) * 900);
				di.y = sy;
			}
			else if(sdo == "ofj"){
				di.w = 1700;
			}
			return di;
		}
		/// <summary>
		/// One output page: its number and its items in drawing order.
		/// </summary>
		public class	PageRec
		{
			public ArrayList	par;
			public int			page = -1;
			public PageRec()
			{
				par = new ArrayList();
			}
		}
		/// <summary>
		/// type 0 is text, 1 an image and 2 a line; for lines fs holds the thickness and h the
		/// repeat count. Positions and sizes are in the 2100 × 2970 page units that MakePdfByPageAr
		/// draws in.
		/// </summary>
		public class	DivItem
		{
			public int			type;
			public int			uflg;
			public int			spflg;
			public int			sbflg;
			public int			hanflg;
			public int			page;
			public string		nai = "";
			public int			id = -1;
			public int			x = -1;
			public int			y = -1;
			public int			w = -1;
			public int			h = -1;
			public int			fs = -1;
			public string		sdo = "";
			public TiffItem		ti;
			public DivItem()
			{
			}
		}
		/// <summary>
		/// Lays out one page of HTML-like text. Text collects in ws until an img tag, which first
		/// turns the pending text into an item through MakeDivItem, or an sdo tag, which closes the
		/// text with plain sizing and switches section; other tags stay inside the text. sdo is
		/// passed by ref so a section continues onto the next page, and m_ndrdan restarts at 0 for
		/// each page.
		/// </summary>
		public	PageRec	GetDivItems(string txt, ref	string sdo)
		{
			PageRec	pr = new PageRec();
			DivItem	di = null;
			int	sx = 200;
			int	sy = startsy;
			StringUtil	su = new StringUtil();
			WsString	ws = null;
			" ".ToCharArray();
			char[]	ss = txt.ToCharArray();
			int	exf = 0;
			string	cmd = "";
			m_ndrdan = 0;
			for(int	i = 0; i < ss.Length; i++){
				if(ss[i] == '<'){
					exf = 1;
					cmd = "";
				}
				else if(ss[i] == '>'){
					exf = 0;
					string[]	aar = cmd.Split(' ');
					// Image sizes come from wi and he in tenths, so wi 80 gives width 800; the
					// TIFF entry is looked up by id.
					if(aar[0] == "img"){
						di = new DivItem();
						di.sdo = sdo;
						di.type = 1;
						di.id = su.GetTagValInt(cmd, "id", -1);
						di.x = sx;
						di.w = su.GetTagValInt(cmd, "wi", -1) * 10;
						di.h = su.GetTagValInt(cmd, "he", -1) * 10;
						di.ti = GetTiffItem(di.id);

						// For abj the image goes to the right of its text at the text's top: x is
						// the text's left plus its width plus 100.
						int	imgx = sx;
						int	imgy = sy;
						if(ws != null){
							if(ws != null){
								DivItem	rdi = MakeDivItem(ws, di, sdo, ref sx, ref sy);
								sy += rdi.h;
								imgx += rdi.w + 100;
								pr.par.Add(rdi);
								ws = null;
							}
						}
						if(sdo == "abj"){
							di.y = imgy;
							di.x = imgx;
						}
						else
							di.y = sy;
						if(di.ti != null && di.ti.GetValue(TiffItem.Pcompress) == 6)
							compress = 6;
						else
							compress = 0;
						// Drawing images take the column chosen for their caption by MakeDivItem.
						if(sdo == "drj"){
							if(ztitle != 0)
								ztitle = 0;
							di.x = 200 + ((m_ndrdan % 2) * 900);
							di.y = sy;
						}
						sy += di.h;
						pr.par.Add(di);
					}
					else if(aar[0] == "/img"){
					}
					else {
						if(aar[0] == "sdo"){
							if(ws != null){
								string	txs = ws.GetString();
								di = new DivItem();
								di.nai = txs;
								di.sdo = sdo;
								di.x = sx;
								di.y = sy;
								di.w = 1600;
								if(sdo == "abj"){
									if(m_chooseimg == 1)
										di.w = 784;
								}
								di.h = CalcTxtHeight(di.nai, di.w, 40);
								sy += di.h;
								pr.par.Add(di);
								ws = null;
							}
							sdo = su.GetTagValue(cmd, "id");
							// Entering the drawings section: below ZUDAN it starts in column 0,
							// and below the page top it jumps to the lower band's left slot.
							if(sdo == "drj"){
								if(sy > ZUDAN){
									m_ndrdan = 0;
								}
								else if(sy > startsy){
									sy = ZUDAN;
									m_ndrdan = 2;
								}
							}
							// The ofj section always restarts near the top of the page at y 200.
							if(sdo == "ofj"){
								sy = 200;
							}
						}
						else {
							if(ws == null)
								ws = new WsString();
							ws.Write("<" + cmd + ">");
						}
					}
				}
				else if(exf == 0){
					if(ws == null)
						ws = new WsString();
					ws.Write(ss[i]);
				}
				else {
					cmd = cmd + ss[i];
				}
			}
			// Trailing text becomes the page's last item; for abj with a chosen image it advances
			// x, since the image sits beside it, otherwise y.
			if(ws != null){
				string	txs = ws.GetString();
				di = new DivItem();
				di.nai = txs;
				di.sdo = sdo;
				di.x = sx;
				di.y = sy;
				di.w = 1600;
				if(sdo == "ofj"){
					di.w = 1700;
				}
				else if(sdo == "abj"){
					if(m_chooseimg == 1)
						di.w = 784;
				}

				di.h = CalcTxtHeight(di.nai, di.w, 40);
				if(sdo == "abj"){
					if(m_chooseimg == 1){
						sx += di.w;
					}
					else {
						sy += di.h;
					}
				}
				else {
					sy += di.h;
				}
				pr.par.Add(di);
			}
			return pr;
		}
		/// <summary>
		/// Attaches the pending text to the pending item and adds it to the page; called before
		/// starting any new item so text lands in the item it followed.
		/// </summary>
		public void	AddTxf(PageRec pr, WsString ws, DivItem di)
		{
			if(ws != null){
				if(di != null){
					di.nai = ws.GetString();
					pr.par.Add(di);
				}
			}
		}
		/// <summary>
		/// Parses the tagged stream into PageRec lists by walking car: each selected SDO record's
		/// rd2 bytes at rd + rd1 + m_headlen are read from a FileStream (flg 0) or a MemoryStream
		/// (flg 1) and scanned tag by tag. Text reaching no TXF, RTI or LINE item has no buffer and
		/// is dropped.
		/// </summary>
		public ArrayList	GetPageItemsFunc(object obj, int flg, string[] sdo)
		{
			ArrayList	ar = new ArrayList();
			PageRec	prec = null;
			int	pageno = -1;
			StringUtil	su = new StringUtil();
			DivItem	tar = null;
			WsString	ws = null;
			string	cmsg = "";
			int	exflg = 0;
			int htxf = 0;
			string	lsdo = "";
			for(int	rec = 0; rec < car.Count; rec++){
				PosRec	rc = (PosRec)car[rec];
				if(rc.mcmd == "SDO"){
					if(IsSdo(sdo, rc.scmd)){
						byte[]	tba = new byte[rc.rd2];
						if(flg == 0){
							FileStream	tms = (FileStream)obj;
							tms.Seek(rc.rd + rc.rd1 + m_headlen, SeekOrigin.Begin);
							tms.Read(tba, 0, rc.rd2);
						}
						else {
							MemoryStream	tms = (MemoryStream)obj;
							tms.Seek(rc.rd + rc.rd1 + m_headlen, SeekOrigin.Begin);
							tms.Read(tba, 0, rc.rd2);
						}
						// Trailing NUL bytes are trimmed so a buffer shorter than rd2 adds no
						// text.
						string	msg = enc.GetString(tba);
						msg = msg.TrimEnd('\0');
						if(msg != ""){
							exflg = 0;
							cmsg = "";
							char[]	cs = msg.ToCharArray();
							for(int	ix = 0; ix < cs.Length; ix++){
								if(cs[ix] == '<'){
									exflg = 1;
								}
								else if(cs[ix] == '>'){
									string[]	cst = cmsg.Split(' ');
									// ＳＤＯはタグ情報からは省く
									if(cst[0] == "SDO" || cst[0] == "/SDO"){
									}
									else if(cst[0] == "DP"){
										// A DP tag starts a new PageRec only when the number
										// changes, so a page continuing across sections keeps one
										// record.
										AddTxf(prec, ws, tar);
										tar = null;
										int	pp = su.GetTagValInt(cmsg, "N", -1);
										if(pageno != pp){
											prec = new PageRec();
											ar.Add(prec);
											pageno = pp;
										}
										prec.page = pp;
									}
									else if(cst[0] == "RTI"){
										// Items met before any page marker get a page with the
										// last known number.
										if(prec == null){
											prec = new PageRec();
											prec.page = pageno;
											ar.Add(prec);
										}
										AddTxf(prec, ws, tar);
										tar = new DivItem();
										tar.type = 1;
										tar.id = su.GetTagValInt(cmsg, "ID", -1);
										// HE and WI come in tenths with one decimal, so HE=012.5
										// gives 125.
										tar.h = (int)Math.Floor(su.GetTagValReal(cmsg, "HE", -1) * 10);
										tar.w = (int)Math.Floor(su.GetTagValReal(cmsg, "WI", -1) * 10);
										tar.x = su.GetTagValInt(cmsg, "LX", -1);
										tar.y = su.GetTagValInt(cmsg, "LY", -1);
										tar.sdo = rc.scmd;
										tar.page = pageno;
										tar.ti = GetTiffItem(tar.id);
										// Inside an RTI block, embedded EMI tags do not add
										// separate image items; the RTI item already stands for
										// the image.
										htxf = 1;
										ws = new WsString();
									}
									else if(cst[0] == "/RTI"){
										AddTxf(prec, ws, tar);
										tar = null;
										htxf = 0;
									}
									else if(cst[0] == "TXF"){
										if(prec == null){
											prec = new PageRec();
											prec.page = pageno;
											ar.Add(prec);
										}
										AddTxf(prec, ws, tar);
										tar = new DivItem();
										tar.h = (int)Math.Floor(su.GetTagValReal(cmsg, "HE", -1) * 10);
										tar.w = (int)Math.Floor(su.GetTagValReal(cmsg, "WI", -1) * 10);
										tar.x = su.GetTagValInt(cmsg, "LX", -1);
										tar.y = su.GetTagValInt(cmsg, "LY", -1);
										tar.fs = su.GetTagValInt(cmsg, "font", -1);
										tar.sdo = rc.scmd;
										tar.page = pageno;
										ws = new WsString();
									}
									else if(cst[0] == "EMI"){
										if(prec == null){
											prec = new PageRec();
											prec.page = pageno;
											ar.Add(prec);
										}
										AddTxf(prec, ws, tar);

										// An EMI outside an RTI block becomes its own image item,
										// and text after it has no item until the next TXF.
										if(htxf == 0){
											tar = new DivItem();
											tar.type = 1;
											tar.id = su.GetTagValInt(cmsg, "ID", -1);
											tar.h = (int)Math.Floor(su.GetTagValReal(cmsg, "HE", -1) * 10);
											tar.w = (int)Math.Floor(su.GetTagValReal(cmsg, "WI", -1) * 10);
											tar.x = su.GetTagValInt(cmsg, "LX", -1);
											tar.y = su.GetTagValInt(cmsg, "LY", -1);
											tar.fs = su.GetTagValInt(cmsg, "font", -1);
											tar.sdo = rc.scmd;
											tar.page = pageno;
											tar.ti = GetTiffItem(tar.id);
											prec.par.Add(tar);
										}
										tar = null;
										ws = new WsString();
									}
									else if(cst[0] == "LINE"){
										if(prec == null){
											prec = new PageRec();
											prec.page = pageno;
											ar.Add(prec);
										}
										AddTxf(prec, ws, tar);
										// A LINE stores its thickness in fs and its repeat count
										// in h, which MakePdfByPageAr draws as that many parallel
										// lines.
										tar = new DivItem();
										tar.type = 2;
										tar.w = (int)Math.Floor(su.GetTagValReal(cmsg, "WI", -1) * 10);
										tar.x = su.GetTagValInt(cmsg, "LX", -1);
										tar.y = su.GetTagValInt(cmsg, "LY", -1);
										tar.fs = su.GetTagValInt(cmsg, "THIN", -1);
										tar.h = su.GetTagValInt(cmsg, "TYPE", -1);
										tar.sdo = rc.scmd;
										tar.page = pageno;
										ws = new WsString();
									}
									else {
										if(ws != null){
											ws.Write("<" + cmsg + ">");
										}
									}
									cmsg = "";
									exflg = 0;
								}
								else if(exflg == 1){
									cmsg = cmsg + cs[ix];
								}
								else {
									if(ws != null){
										ws.Write(cs[ix]);
									}
								}
							}
							AddTxf(prec, ws, tar);
							tar = null;
						}
					}
					lsdo = rc.scmd;
				}
				else if(rc.mcmd == "DP"){
					if(!IsSdo(sdo, lsdo)){
						pageno = Convert.ToInt32(rc.scmd);
						if(prec != null){
							prec = null;
						}
					}
				}
			}
			return ar;
		}
        /// <summary>
        /// FileStream input; reads go through GetPageItemsFunc with flg 0.
        /// </summary>
        public ArrayList    GetPageItems(FileStream fs, string[] sdo)
		{
			ArrayList	ar = GetPageItemsFunc(fs, 0, sdo);
			return ar;
		}
        /// <summary>
        /// MemoryStream input; reads go through GetPageItemsFunc with flg 1.
        /// </summary>
        public ArrayList    GetPageItems(MemoryStream fs, string[] sdo)
		{
			ArrayList	ar = GetPageItemsFunc(fs, 1, sdo);
			return ar;
		}
        /// <summary>
        /// Splits HTML-like text into pages at pagenext tags, dropping CR and LF, turning br into
        /// CRLF and keeping other tags; each page is laid out by GetDivItems, with mohei carrying
        /// the section from page to page. Text before the first pagenext is page 1.
        /// </summary>
        public ArrayList    GetPageItems(string txt)
		{
			ArrayList	ar = new ArrayList();
			char[]	ss = txt.ToCharArray();
			WsString	ws = null;
			StringUtil	su = new StringUtil();
			string	cmd = "";
			string	mohei = "";
			int		exflg = 0;
			int		pno = 1;
			startsy = 300;
			for(int	i = 0; i < ss.Length; i++){
				if(ss[i] == '\r' || ss[i] == '\n')
					;
				else if(ss[i] == '<'){
					exflg = 1;
				}
				else if(ss[i] == '>'){
					string[]	car = cmd.Split(' ');
					if(car[0] == "pagenext"){
						if(ws != null){
							string	pxs = ws.GetString();
							PageRec	ppr = GetDivItems(pxs, ref mohei);
							ppr.page = pno;
							ar.Add(ppr);
							ws = null;
						}
						// The number applies to the text after this tag, and startsy is set before
						// that page is laid out.
						pno = su.GetTagValInt(cmd, "page", -1);
						if(pno == 1)
							startsy = 300;
						else	// ２ページ目以降は、1センチ上から始める
							startsy = 250;
					}
					else if(car[0] == "/pagenext"){
					}
					else if(car[0] == "br" || car[0] == "br/"){
						if(ws == null)
							ws = new WsString();
						ws.Write("\r\n");
					}
					else {
						if(ws == null)
							ws = new WsString();
						ws.Write("<" + cmd + ">");
					}
					cmd = "";
					exflg = 0;
				}
				else if(exflg == 1){
					cmd = cmd + ss[i];
				}
				else {
					if(ws == null)
						ws = new WsString();
					ws.Write(ss[i]);
				}
			}
			// The final page is laid out even without a closing marker.
			if(ws != null){
				string	pxs = ws.GetString();
				PageRec	ppr = GetDivItems(pxs, ref mohei);
				ppr.page = pno;
				ar.Add(ppr);
			}
			return ar;
		}

		/// <summary>
		/// Doctype 0 images live in pd.m_ims from offset 0; doctype 1 images follow the header and
		/// text in pd.m_fs, so their offset is header length plus text length. img is null when
		/// opening fails.
		/// </summary>
		public void OpenImageFile(PatDoc pd)
		{
			if(pd.m_doctype == 0){
				img = new ImgFile();
				img.m_headlen = 0;
				img.m_datalen = pd.m_imglen;
				if(!img.Open(pd.m_ims, img.TIFF)){
					img = null;
				}
			}
			else if(pd.m_doctype == 1){
				img = new ImgFile();
				img.m_headlen = (pd.m_headlen + pd.m_txtlen);
				img.m_datalen = pd.m_imglen;
				if(!img.Open(pd.m_fs, img.TIFF))
					img = null;
			}
		}
		/// <summary>
		/// Uses the whole stream as image data; a null stream leaves img as it was.
		/// </summary>
		public void OpenImageFile(Stream ms)
		{
			if(ms != null){
				img = new ImgFile();
				img.m_headlen = 0;
				img.m_datalen = (int)ms.Length;
				if(!img.Open(ms, img.TIFF)){
					img = null;
				}
			}
		}
		/// <summary>
		/// Image ids are 1-based, so id 1 reads index 0; null when no image file is open.
		/// </summary>
		public TiffItem GetTiffItem(int id)
		{
			TiffItem	ti = null;
				if(img != null){
					ti = img.GetTiffItem(id - 1);
				}
			return ti;
		}

		/// <summary>
		/// Reads from the stream that matches the document type, as in OpenImageFile.
		/// </summary>
		public byte[]	GetTiffData(PatDoc pd, TiffItem ti)
		{
			byte[]	data = null;
			if(pd.m_doctype == 0){
				if(img != null){
					data = img.GetTiffData(pd.m_ims, ti);
				}
			}
			else if(pd.m_doctype == 1){
				if(img != null){
					data = img.GetTiffData(pd.m_fs, ti);
				}
			}
			return data;
		}

		public byte[]	GetTiffData(Stream ms, TiffItem ti)
		{
			byte[]	data = null;
				if(img != null){
					data = img.GetTiffData(ms, ti);
				}
			return data;
		}
		/// <summary>
		/// Closes the image file opened by OpenImageFile; the GetPdf methods call it after drawing.
		/// </summary>
		public void CloseImgFile()
		{
			if(img != null){
				img.Close();
			}
		}
		/// <summary>
		/// Page 1 has no header and its layout starts at y 1700. Later pages show "(n)" and
		/// pndocnumber near the top, and for pver 0 kinds other than t, outside DRJ and OFJ, two
		/// column numbers 2n-3 and 2n-2, so page 3 shows 3 and 4.
		/// </summary>
		public void PrintHeader(StringUtil su, PdfFile pdf, int page, int font, int fs, int fh, int pver)
		{
			if(page > 1){
				string	wsx = "";
				byte[]	szx = null;
				if(pver == 0 && ks.ToLower() != "t" && pdf.fsdo != "DRJ" && pdf.fsdo != "OFJ"){
					int	fks = (page * 2) - 3;
					wsx = fks.ToString();
					szx = su.ConvJab(wsx, su.CJ_SJIS_EUC);
					pdf.ShowPdfTextBox(szx, 600, 200, 0, 0,"left", "", font, fs);

					wsx = ((page * 2) - 2).ToString();
					szx = su.ConvJab(wsx, su.CJ_SJIS_EUC);
					pdf.ShowPdfTextBox(szx, 1500, 200, 0, 0,"left", "", font, fs);
				}
				wsx = "(" + page.ToString() + ")";
				szx = su.ConvJab(wsx, su.CJ_SJIS_EUC);
				pdf.ShowPdfTextBox(szx, 1050, 150, 0, 0,"left", "", font, fs);
				wsx = pndocnumber;
				szx = su.ConvJab(wsx, su.CJ_SJIS_EUC);
				pdf.ShowPdfTextBox(szx, 1700, 100, 0, 0,"left", "", font, fs);
				if(pver == 0)
					pdf.startdany = 300;
				else
					pdf.startdany = 300;
			}
			else {
				pdf.startdany = 1700;
			}
		}
		/// <summary>
		/// For pver 0 with kind t or s, every section except BIJ and ABJ uses font 40; otherwise fs
		/// is returned unchanged.
		/// </summary>
		public int	GetFontSizeByKsSdo(string sdo, int fs, int pver)
		{
			int	retfs = fs;
			if(pver == 0){
				if(ks.ToLower() == "t" || ks.ToLower() == "s"){
					string	xx = "BIJ,ABJ";
					if(!IsSdo(xx.Split(','), sdo))
						retfs = 40;
				}
			}
			return retfs;
		}
		/// <summary>
		/// Default font size 32, row height 50 and spacing 18.
		/// </summary>
		public class	FontSizeHeight
		{
			public	int	fs, fh, gkan;
			public FontSizeHeight()
			{
				fs = 32;
				fh = 50;
				gkan = 18;
			}
		}

		/// <summary>
		/// For pver 0 kinds t and s, pages after the first use 40, 82 and 42; for pver 1, abj with
		/// a chosen image and ofj are forced to 32, 50 and 18; otherwise the given values pass
		/// through.
		/// </summary>
		public FontSizeHeight	GetFontSizeByKsPage(int page, int fs, int fh, int gkan, string sdo, int pver)
		{
			FontSizeHeight	fr = new FontSizeHeight();
			fr.fs = fs;
			fr.fh = fh;
			fr.gkan = gkan;
			if(pver == 0){
				if((ks.ToLower() == "t" || ks.ToLower() == "s") && page > 1){
					fr.fs = 40;
					fr.fh = 82;
					fr.gkan = 42;
				}
			}
			else if(pver == 1){
				if(sdo == "abj"){
					if(m_chooseimg == 1){
						fr.fs = 32;
						fr.fh = 50;
						fr.gkan = 18;
					}
				}
				else if(sdo == "ofj"){
					fr.fs = 32;
					fr.fh = 50;
					fr.gkan = 18;
				}
			}
			return fr;
		}

		/// <summary>
		/// Ten running sums start at 0 to 9, each character adds its code × (j + 2) to sum j, and
		/// each sum modulo 26 picks a letter; for "a" (97), sum 0 is 194, giving 'M', and sum 1 is
		/// 292, giving 'G'.
		/// </summary>
		private string	MakeAppCode(string ss)
		{
			string[]	alpha = "A,B,C,D,E,F,G,H,I,J,K,L,M,N,O,P,Q,R,S,T,U,V,W,X,Y,Z".Split(',');
			int[]	sum = new int[10];
			for(int	i = 0; i < sum.Length; i++)
				sum[i] = i;
			char[]	cs = ss.ToCharArray();
			for(int	i = 0; i < cs.Length; i++){
				for(int	j = 0; j < sum.Length; j++){
					sum[j] += cs[i] * (j + 2);
				}
			}
			string	code = "";
			for(int	i = 0; i < sum.Length; i++)
				code += alpha[sum[i] % 26];
			return code;
		}

		/// <summary>
		/// Draws pages onto a 595 × 842 PDF page size in 2100 × 2970 layout units; maxp 0 draws
		/// every page, otherwise only the first maxp entries. A null PageRec is skipped but still
		/// uses up an index.
		/// </summary>
		public byte[]	MakePdfByPageAr(MemoryStream ms, ArrayList pagear, int maxp, int fs, int fh, int gkan, int pver)
		{
			StringUtil	su = new StringUtil();
			string	fname = System.Guid.NewGuid().ToString("N");
			string	appcode = MakeAppCode(fname);
			PdfFile		pdf = new PdfFile(fname, appcode);
			pdf.SetPage(595, 842);
			pdf.createPDF();
			pdf.SetPdfInfo("Patent", "Patent Document", "Title", "PatJust", "Obvalio");
			int	font = pdf.CreatePdfFont("#82l#82r#83S#83V#83b#83N", 0, "EUC-H");
			pdf.pver = pver;

			for(int	rec = 0; rec < pagear.Count; rec++){
				PageRec	pr = (PageRec)pagear[rec];
				if(pr != null){
					if(maxp == 0 || rec < maxp){
						pdf.BeginPdfPage(2100, 2970);
						if(pr.par.Count > 0){
							// The first item's section decides header details in PrintHeader and
							// drawing modes for the page.
							DivItem	di = (DivItem)pr.par[0];
							pdf.fsdo = di.sdo;
						}
						PrintHeader(su, pdf, pr.page, font, 32, 18, pver);
						for(int	i = 0; i < pr.par.Count; i++){
							DivItem	di = (DivItem)pr.par[i];
							if(di.type == 0){
								FontSizeHeight	fr = GetFontSizeByKsPage(pr.page, fs, fh, gkan, di.sdo, pver);
								int	fsz = fr.fs;
								// An item's own font size from a TXF font attribute overrides the
								// page default.
								if(di.fs != -1)
									fsz = di.fs;
								byte[]	nai = su.ConvJab(di.nai, su.CJ_SJIS_EUC);
								// These sections, and every section for pver 2, set nodan to 1
								// before drawing; other sections set 0.
								if(di.sdo == "drj" || di.sdo == "DRJ" || di.sdo == "ABJ" || di.sdo == "ofj" || di.sdo == "OFJ")
									pdf.nodan = 1;
								else {
									if(pdf.pver == 2)
										pdf.nodan = 1;
									else
										pdf.nodan = 0;
								}
								pdf.DrawLayPdf(font, nai, 0, 0, 0, di.x, di.y, di.w, di.h, fsz, fr.fh, 0, fr.fh - fsz,pdf.DLT_NOTCR, gaiji, gindex,-1);
							}
							else if(di.type == 1){
								if(di.ti != null){
									byte[]	imgbuf = GetTiffData(ms, di.ti);
									if(imgbuf != null){
										// JPEG-compressed entries (compression value 6) are
										// measured with GetJPEGSize and drawn only when it returns
										// 0; other entries are drawn as raw image data using the
										// TIFF width and height.
										if(di.ti.GetValue(TiffItem.Pcompress) == 6){
											int[]	jinfo = new int[6];
											int   cd = 0;
											if(pdf.GetJPEGSize(imgbuf, jinfo) == 0){
												if(jinfo[2] == 0)
													cd = 1;
												pdf.ShowPdfJpegBox(imgbuf, jinfo[1], jinfo[0], imgbuf.Length, di.x, di.y, di.w, di.h, cd);
											}
										}
										else {
											pdf.ShowPdfImageBox(imgbuf, di.ti.GetValue(TiffItem.Pw), di.ti.GetValue(TiffItem.Ph), imgbuf.Length, di.x, di.y, di.w, di.h, 0);
										}
									}
								}
							}
							else if(di.type == 2){
								// A line with count 3 is drawn at y, y + 2 and y + 4, each di.w
								// long.
								for(int	j = 0; j < di.h; j++)
									pdf.ShowPdfDrawLine(di.x, di.y + (j * 2), di.x + di.w, di.y + (j * 2), di.fs);
							}
						}
						pdf.EndPdfPage();
					}
				}
			}
			byte[]	pdfdat = pdf.makePDF();
			return pdfdat;
		}
		/// <summary>
		/// Returns 1 when the last SDO record in car has this id, 0 when it differs or there is
		/// none.
		/// </summary>
		public int	GetLastRecCheck(string	sdo)
		{
			for(int	i = car.Count - 1; i > -1; i--){
				PosRec	cr = (PosRec)car[i];
				if(cr.mcmd == "SDO"){
					if(cr.scmd == sdo)
						return 1;
					else
						return 0;
				}
			}
			return 0;
		}
		/// <summary>
		/// Same check on a given list; GetSgmlDataFromDvd uses it to see whether a page continues
		/// the section already open.
		/// </summary>
		public int	GetLastRecCheck(ArrayList	ar, string	sdo)
		{
			for(int	i = ar.Count - 1; i > -1; i--){
				PosRec	cr = (PosRec)ar[i];
				if(cr.mcmd == "SDO"){
					if(cr.scmd == sdo)
						return 1;
					else
						return 0;
				}
			}
			return 0;
		}
		/// <summary>
		/// Turns u, sup and sub back into U, SP and SB, the reverse of GetTextNai's mapping; other
		/// names pass unchanged.
		/// </summary>
		public string	ConvertTag(string	tag)
		{
			string	ctag = tag;
			if(tag == "u")
				ctag = "U";
			else if(tag == "sup")
				ctag = "SP";
			else if(tag == "sub")
				ctag = "SB";
			return ctag;
		}
		/// <summary>
		/// Rounds an image height to a multiple of 5. hctype 0 rounds down after subtracting a
		/// margin that grows with size: 50 gives 45 and 100 gives 90. Other hctype values round up
		/// for smaller heights: 50 stays 50, 23 gives 25 and 10 gives 15. With nw non-zero only
		/// heights above 96 change.
		/// </summary>
		public int	CalcHeight(int hctype, int he, int nw)
		{
			int		rhe = he;
			if(hctype == 0){
				if(nw == 0){
					if(he > 96)
						rhe = ((he - 6) / 5) * 5;
					else if(he > 75)
						rhe = ((he - 4) / 5) * 5;
					else if(he > 40)
						rhe = ((he - 2) / 5) * 5;
					else if(he > 19)
						rhe = ((he - 1) / 5) * 5;
					else
						rhe = (he / 5) * 5;
				}
				else{
					if(he > 96)
						rhe = ((he - 6) / 5) * 5;
				}
			}
			else {
				if(nw == 0){
					if(he > 96)
						rhe = (he / 5) * 5;
					else if(he > 75)
						rhe = (he / 5) * 5;
					else if(he > 40)
						rhe = ((he + 3) / 5) * 5;
					else if(he > 19)
						rhe = ((he + 4) / 5) * 5;
					else
						rhe = ((he / 5) * 5) + 5;
				}
				else{
					if(he > 96)
						rhe = (he / 5) * 5;
				}
			}
			return rhe;
		}
		/// <summary>
		/// Writes a section's XML as TXF and EMI tags: text and inline elements collect in txf and
		/// are written as one wrapped TXF block before each img, before a nested sdo, and at the
		/// end. HE is written as the wrapped height / 10, so 150 gives HE=015, WI as w / 10, and a
		/// font attribute only when fs is not 32.
		/// </summary>
		public void	WriteSgml(WsString ws, XmlNode pNode, int w, int fs, int rh)
		{
			WsString	txf = null;
			for(int	pnode = 0; pnode < pNode.ChildNodes.Count; pnode++){
				if(pNode.ChildNodes[pnode].NodeType == XmlNodeType.Text){
					if(txf == null)
						txf = new WsString();
					txf.Write(pNode.ChildNodes[pnode].OuterXml);
				}
				else if(pNode.ChildNodes[pnode].NodeType == XmlNodeType.Element){
					// A ptype of "p" switches to the rounding-up mode of CalcHeight.
					if(pNode.ChildNodes[pnode].Name == "img"){
						int	ptype = 0;
						XmlAttribute	patr = pNode.ChildNodes[pnode].Attributes["ptype"];
						if(patr != null && patr.Value == "p")
							ptype = 1;
						ImgAttr	imga = new ImgAttr(pNode.ChildNodes[pnode]);
						// The EMI tag carries the height rounded with nw 1, while the pen advances
						// by the nw 0 height × 10.
						int	he = CalcHeight(ptype, imga.he, 0);
						int	ohe = CalcHeight(ptype, imga.he, 1);
						if(txf != null){
							CalcWord	cw = CalcWordHeight(txf.GetString(), w, fs, rh);
							if(fs != 32){
								ws.Write("<TXF FR=0001 HE=" + (cw.h / 10).ToString("000") + " WI=" +
									(w / 10).ToString("000") + " LX=" +
									m_lx.ToString("0000") + " LY=" +
									m_ly.ToString("0000") +
									" font=" + fs.ToString() +">");
							}
							else {
								ws.Write("<TXF FR=0001 HE=" + (cw.h / 10).ToString("000") + " WI=" +
									(w / 10).ToString("000") + " LX=" +
									m_lx.ToString("0000") + " LY=" +
									m_ly.ToString("0000") +
									">");
							}
							ws.Write(cw.nai);
							m_ly += cw.h;
							txf = null;
						}
						ws.Write("<EMI ID=" + imga.id.ToString("000000") + " HE=" +
							ohe.ToString("000") + " WI=" +imga.wi.ToString("000") +
							" LX=" +
							m_lx.ToString("0000") + " LY=" +
							m_ly.ToString("0000") + ">");
						m_ly += he * 10;
					}
					else if(pNode.ChildNodes[pnode].Name == "br"){
						if(txf == null)
							txf = new WsString();
						txf.Write("\r\n");
					}
					else if(pNode.ChildNodes[pnode].Name == "sdo"){
						if(txf != null){
							m_lx = 200;
							CalcWord	cw = CalcWordHeight(txf.GetString(), w, fs, rh);
							if(fs != 32){
								ws.Write("<TXF FR=0001 HE=" + (cw.h / 10).ToString("000") + " WI=" +
									(w / 10).ToString("000") + " LX=" +
									m_lx.ToString("0000") + " LY=" +
									m_ly.ToString("0000") +
									" font=" + fs.ToString() +">");
							}
							else {
								ws.Write("<TXF FR=0001 HE=" + (cw.h / 10).ToString("000") + " WI=" +
									(w / 10).ToString("000") + " LX=" +
									m_lx.ToString("0000") + " LY=" +
									m_ly.ToString("0000") +
									">");
							}
							ws.Write(cw.nai);
							m_ly += cw.h;
							txf = null;
						}
						// Nested sdo elements must carry an id; DRJ sections get the drawing
						// layout and others recurse with x reset to 200.
						XmlAttribute	id = pNode.ChildNodes[pnode].Attributes["id"];
						if(id.Value == "DRJ")
							WriteZumenSgml(ws, pNode.ChildNodes[pnode], w, fs, rh);
						else {
							m_lx = 200;
							WriteSgml(ws, pNode.ChildNodes[pnode], w, fs, rh);
						}
					}
					else {
						// Other elements keep their inner markup and get their names mapped by
						// ConvertTag.
						if(txf == null)
							txf = new WsString();
						string	xs = ConvertTag(pNode.ChildNodes[pnode].Name);
						txf.Write("<" + xs + ">" + pNode.ChildNodes[pnode].InnerXml + "</" + xs + ">");
					}
				}
			}
			if(txf != null){
				CalcWord	cw = CalcWordHeight(txf.GetString(), w, fs, rh);
				if(fs != 32){
					ws.Write("<TXF FR=0001 HE=" + (cw.h / 10).ToString("000") + " WI=" +
						(w / 10).ToString("000") + " LX=" +
						m_lx.ToString("0000") + " LY=" +
						m_ly.ToString("0000") +
						" font=" + fs.ToString() +">");
				}
				else {
					ws.Write("<TXF FR=0001 HE=" + (cw.h / 10).ToString("000") + " WI=" +
						(w / 10).ToString("000") + " LX=" +
						m_lx.ToString("0000") + " LY=" +
						m_ly.ToString("0000") +
						">");
				}
				ws.Write(cw.nai);
				m_ly += cw.h;
			}
		}
		/// <summary>
		/// Lays out the drawings section: each img element is collected with the last text node
		/// before it as its title, and each is written as a caption TXF followed by an EMI, filling
		/// four slots in turn: nx 0 upper left, 1 upper right, 2 lower left from ZUDAN, 3 lower
		/// right.
		/// </summary>
		public void	WriteZumenSgml(WsString ws, XmlNode pNode, int w, int fs, int rh)
		{
			ArrayList	imgar = new ArrayList();
			string	title = "";
			int		nx;
			m_lx = 200;
			// A section starting below the page top begins in the lower band.
			if(m_ly > 300){
				m_ly = ZUDAN;
				nx = 2;
			}
			else
				nx = 0;
			for(int	pnode = 0; pnode < pNode.ChildNodes.Count; pnode++){
				if(pNode.ChildNodes[pnode].NodeType == XmlNodeType.Text){
					title = pNode.ChildNodes[pnode].InnerText;
				}
				else if(pNode.ChildNodes[pnode].NodeType == XmlNodeType.Element){
					if(pNode.ChildNodes[pnode].Name == "img"){
						ImgAttr	imga = new ImgAttr(pNode.ChildNodes[pnode]);
						imga.title = title;
						imgar.Add(imga);
					}
				}
			}
			for(int	dno = 0; dno < imgar.Count; dno++){
				ImgAttr	idi = (ImgAttr)imgar[dno];
				int	he = CalcHeight(0, idi.he, 0);
				int		tno = 0;
				// The compression value decides whether an image that overflows the upper left
				// slot moves to the upper right (other values) or to the lower band (value 6).
				if(img != null){
					TiffItem	tif = img.GetTiffItemById(idi.id);
					tno = tif.GetValue(TiffItem.Pcompress);
				}
				if(nx == 0){
					if(m_ly > 300){
						if((m_ly + (he * 10) + 50) >= ZUDAN){
							if(tno == 6){
								nx = 2;
								m_lx = 200;
								if(m_ly <= ZUDAN)
									m_ly = ZUDAN;
							}
							else {
								nx = 1;
								m_lx = 1050;
								m_ly = 300;
							}
						}
					}
				}
				else if(nx == 1){
					if((m_ly + (he * 10) + 50) > ZUDAN){
						nx = 2;
						m_lx = 200;
						m_ly = ZUDAN;
					}
				}
				else if(nx == 2){
					if((m_ly + (he * 10) + 50) > ZUDAN1){
						nx = 3;
						m_lx = 1050;
						m_ly = ZUDAN;
					}
				}

				if(fs != 32){
					ws.Write("<TXF FR=0001 HE=" + (rh / 10).ToString("000") + " WI=020 LX=" +
						m_lx.ToString("0000") + " LY=" +
						m_ly.ToString("0000") +
						" font=" + fs.ToString() +">");
				}
				else {
					ws.Write("<TXF FR=0001 HE=" + (rh / 10).ToString("000") + " WI=020 LX=" +
						m_lx.ToString("0000") + " LY=" +
						m_ly.ToString("0000") +
						">");
				}
				ws.Write(idi.title);
				m_ly += rh;
				// An EMI record is added to car at the output position just before the tag, so
				// position buffers can find the drawing.
				PosRec	pi = new PosRec();
				pi.mcmd = "EMI";
				pi.scmd = idi.id.ToString("000000");
				pi.rd = ws.curPos;
				car.Add(pi);
				ws.Write("<EMI ID=" + idi.id.ToString("000000") + " HE=" +
					he.ToString("000") + " WI=" +idi.wi.ToString("000") + " LX=" +
					m_lx.ToString("0000") + " LY=" +
					m_ly.ToString("0000") + ">");
				m_ly += he * 10;
			}
			// Ending in the upper band moves the pen to ZUDAN for whatever follows.
			if(nx == 0 || nx == 1)
				m_ly = ZUDAN;
		}
		/// <summary>
		/// Writes one transformed page into the shared stream. A section not already open closes
		/// the previous one, gets a new SDO record and "&lt;SDO id&gt;" tag, and a DP marker when
		/// the page changed; a section continuing from the previous page writes only a DP marker
		/// and its content. Layout depends on the section: fixed RTI geometry for BIJ with an
		/// image, text and image side by side for ABJ, the drawing layout for DRJ, and widths of
		/// 1600 or 1700.
		/// </summary>
		public void GetSgmlDataFromDvd(WsString ws, string sgm, int spage, ArrayList	tar)
		{
			XmlDocument	xdoc = new XmlDocument();
			xdoc.LoadXml(sgm);
			XmlNode xn = xdoc.SelectSingleNode("document");
			m_ly = 300;	// キャプションが入るので１０ミリ上げとく
			m_lx = 200;
			for(int	i = 0; i < xn.ChildNodes.Count; i++){
				if(xn.ChildNodes[i].Name == "sdo"){
					XmlAttribute	attr = xn.ChildNodes[i].Attributes["id"];
					if(attr	!= null){
						// Continuation is detected from the last SDO record in tar, so a section
						// split across pages keeps one SDO record.
						if(GetLastRecCheck(tar, attr.Value) == 0){
							if(lsdo != ""){
								ws.Write("</SDO>");
								lsdo = "";
							}
							// The previous section's length is fixed at the current position
							// before the new SDO record is added.
							if(lRec != null)
								lRec.rd2 = ws.curPos - lRec.rd;
							PosRec	prec = new PosRec();
							prec.mcmd = "SDO";
							prec.scmd = attr.Value;
							prec.m_sNode = xn.ChildNodes[i];
							tar.Add(prec);
							prec.rd = ws.curPos;
							prec.rd1 = 0;
							ws.Write(@"<SDO " + attr.Value + ">");
							lsdo = attr.Value;
							lRec = prec;
							prec.rd2 = ws.curPos - prec.rd;
							// A DP marker is written only when the page changes, so two sections
							// on one page share one marker.
							if(m_page != spage){
								m_page = spage;
								PosRec	prec1 = new PosRec();
								prec1.mcmd = "DP";
								prec1.scmd = m_page.ToString("0000");
								prec1.rd = ws.curPos;
								tar.Add(prec1);
								ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							}
							// BIJ with an "iid" attribute becomes an RTI block of fixed size whose
							// content is the element's inner markup as it is.
							if(attr.Value == "BIJ"){
								XmlAttribute	iattr = xn.ChildNodes[i].Attributes["iid"];
								if(iattr != null){
									int	rti = Convert.ToInt32(iattr.Value);
									PosRec	prec2 = new PosRec();
									prec2.mcmd = "RTI";
									prec2.scmd = rti.ToString("000000");
									prec2.rd = ws.curPos;
									tar.Add(prec2);
									ws.Write("<RTI ID=" + rti.ToString("000000") + " HE=140 WI=160 LX=0200 LY=0300>");
									ws.Write(xn.ChildNodes[i].InnerXml);
									ws.Write("</RTI>");
								}
								else
									WriteSgml(ws, xn.ChildNodes[i], 1700, 40, 50);
							}
							else if(attr.Value == "ABJ"){
								XmlAttribute	iattr = xn.ChildNodes[i].Attributes["iid"];
								if(iattr != null){
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws, xn.ChildNodes[i], 800, 32, 50);
									int	rti = Convert.ToInt32(iattr.Value);
									PosRec	prec2 = new PosRec();
									prec2.mcmd = "EMI";
									prec2.scmd = rti.ToString("000000");
									prec2.rd = ws.curPos;
									tar.Add(prec2);
									ws.Write("<EMI ID=" + rti.ToString("000000") + " HE=100 WI=080 LX=1100 LY=1750>");
								}
								else {
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
								}
							}
							else if(attr.Value == "CLJ"){
								if(ks == "b9"){
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
								}
								else {
									WriteSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
								}
							}
							else if(attr.Value == "DRJ"){
								WriteZumenSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
							}
							else if(attr.Value == "OFJ"){
								WriteSgml(ws, xn.ChildNodes[i], 1700, 32, 50);
							}
							else {
								m_lx = 200;
								WriteSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
							}
						}
						else {
							// A continuation always writes a DP marker, even when the page number
							// has not changed.
							m_page = spage;
							PosRec	prec1 = new PosRec();
							prec1.mcmd = "DP";
							prec1.scmd = m_page.ToString("0000");
							prec1.rd = ws.curPos;
							tar.Add(prec1);
							ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							if(attr.Value == "DRJ"){
								WriteZumenSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
							}
							else if(attr.Value == "OFJ"){
								WriteSgml(ws, xn.ChildNodes[i], 1700, 32, 50);
							}
							else if(attr.Value == "BIJ"){
								XmlAttribute	iattr = xn.ChildNodes[i].Attributes["iid"];
								if(iattr != null){
									int	rti = Convert.ToInt32(iattr.Value);
									prec1 = new PosRec();
									prec1.mcmd = "RTI";
									prec1.scmd = rti.ToString("000000");
									prec1.rd = ws.curPos;
									tar.Add(prec1);
									ws.Write("<RTI ID=" + rti.ToString("000000") + " HE=140 WI=160 LX=0200 LY=0300>");
									ws.Write(xn.ChildNodes[i].InnerXml);
									ws.Write("</RTI>");
								}
								else
									WriteSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
							}
							else {
								WriteSgml(ws, xn.ChildNodes[i], 1600, 40, 50);
							}
						}
					}
				}
			}
			// lRec's length is updated after every page, so a section open across pages ends up
			// covering all of them.
			if(lRec != null)
				lRec.rd2 = ws.curPos - lRec.rd;
		}
		/// <summary>
		/// Scans from pos to kpos: returns the index of '&lt;' when only spaces come before it,
		/// returns pos when other text comes first, and returns kpos when all are spaces.
		/// </summary>
		public int	GetNotSpace(string xdat, int pos, int kpos)
		{
			for(int	i = pos; i < kpos; i++){
				if(xdat[i] != ' '){
					if(xdat[i] == '<')
						return i;
					else
						return pos;
				}
			}
			return kpos;
		}
		/// <summary>
		/// Removes CRLF line breaks; when the next line's leading spaces run straight into a tag
		/// they are dropped too, otherwise kept. Every remaining pair of spaces then becomes one
		/// full-width space, so "a\r\n  &lt;b&gt;" becomes "a&lt;b&gt;" and "a\r\n  x" becomes "a"
		/// + full-width space + "x".
		/// </summary>
		public string	ExBrLine(string xdat)
		{
			WsString	ws = new WsString();
			int	pos = 0;
			int	lf = xdat.IndexOf("\r\n", pos);
			while(lf != -1){
				int	et = xdat.IndexOf("<", lf);
				// With no later '<' only the CRLF itself is removed.
				if(et > 0){
					ws.Write(xdat.Substring(pos, lf - pos));
					int	gstart = GetNotSpace(xdat, lf + 2, et);
					pos = gstart;
				}
				else {
					ws.Write(xdat.Substring(pos, lf - pos));
					pos = lf + 2;
				}
				lf = xdat.IndexOf("\r\n", pos);
			}
			ws.Write(xdat.Substring(pos));
			string	nws = ws.GetString();
			nws = nws.Replace("  ", "　");
			return nws;
		}
		/// <summary>
		/// Returns the first space-separated word of a tag's text, its element name; GetPageBody
		/// uses it for start and self-closing tags.
		/// </summary>
		public string	GetTagName(string	cmsg)
		{
			int	pos = cmsg.IndexOf("/");
			if(pos > -1){
				cmsg = cmsg.Substring(0, pos - 1);
			}
			string	[]	tar = cmsg.Split(' ');
			return tar[0];
		}
		/// <summary>
		/// Reopens the first Depth open elements with their stored attributes plus title="no";
		/// stack [a with x="1"] gives &lt;a x="1" title="no"&gt;.
		/// </summary>
		public string	GetOpenPath(ArrayList dpar, int	Depth)
		{
			string	xs = "";
			for(int	i = 0; i < Depth; i++){
				PosInfo.DepthRec	dr = (PosInfo.DepthRec)dpar[i];
				xs = xs + "<" + dr.name;
				for(int j = 0; j < dr.ar.Count; j++){
					xs = xs + " " + (string)dr.ar[j];
				}
				xs += @" title=""no"">";
			}
			return xs;
		}
		/// <summary>
		/// Closes the first Depth open elements innermost first, matching GetOpenPath.
		/// </summary>
		public string	GetClosePath(ArrayList dpar, int	Depth)
		{
			string	xs = "";
			for(int	i = Depth - 1; i > -1; i--){
				PosInfo.DepthRec	dr = (PosInfo.DepthRec)dpar[i];
				xs = xs + "</" + dr.name + ">"; 
			}
			return xs;
		}

		/// <summary>
		/// Two spaces per depth level.
		/// </summary>
		private string	GetSpace(int	depth)
		{
			string	xs = "";
			for(int	i = 0; i < depth; i++){
				xs += "  ";
			}
			return xs;
		}
		/// <summary>
		/// Words after the tag name; a value with spaces is split into several entries, which
		/// GetOpenPath joins again with single spaces.
		/// </summary>
		public ArrayList	GetAttributes(string	cmsg)
		{
			ArrayList	ar = new ArrayList();
			string	[]	tar = cmsg.Split(' ');
			for(int	i = 1; i < tar.Length; i++){
				ar.Add(tar[i]);
			}
			return ar;
		}
		/// <summary>
		/// Attributes that are missing stay 0, and title starts empty until WriteZumenSgml sets it.
		/// </summary>
		public class	ImgAttr
		{
			public int	id;
			public int	wi;
			public int	he;
			public string	title;
			public ImgAttr(XmlNode pNode)
			{
				XmlAttribute	attr = pNode.Attributes["id"];
				if(attr != null)
					id = Convert.ToInt32(attr.Value);
				attr = pNode.Attributes["wi"];
				if(attr != null)
					wi = Convert.ToInt32(attr.Value);
				attr = pNode.Attributes["he"];
				if(attr != null)
					he = Convert.ToInt32(attr.Value);
				title = "";
			}
		}
		/// <summary>
		/// One page of markup from GetPageBody and its pagenext number.
		/// </summary>
		public class	PageBodyInfo
		{
			public	string	body = "";
			public int		page = -1;
			public PageBodyInfo()
			{
			}
		}
		/// <summary>
		/// An open element name and its attribute words, kept on GetPageBody's stack.
		/// </summary>
		public class	DepthRec
		{
			public	string	name = "";
			public	ArrayList	ar = new ArrayList();
			public DepthRec()
			{
			}
		}
		/// <summary>
		/// Cuts the document at every pagenext tag into pages that each parse on their own, keeping
		/// a stack of open elements: a page body begins by reopening all open ancestors through
		/// GetOpenPath and ends by closing them through GetClosePath. "&lt;a&gt;&lt;pagenext
		/// page="1"/&gt;x&lt;pagenext page="2"/&gt;y&lt;/a&gt;" gives "&lt;a
		/// title="no"&gt;x&lt;/a&gt;" and "&lt;a title="no"&gt;y&lt;/a&gt;"; text before the first
		/// pagenext is dropped.
		/// </summary>
		public	ArrayList	GetPageBody(string xmsg)
		{
			ArrayList	ar = new ArrayList();
			PageBodyInfo	pbi = null;
			StringUtil	su = new StringUtil();
			ArrayList	tar = new ArrayList();
			string	amsg = "";
			int		closeCode = -1;
			int		Depth = 0;

			int	ei = 0;
			int ts = 0;
			int	te = 0;
			int	rstart = -1;
			int	stagStart = -1;
			int	xflg = 0;

			// Any exception ends the scan; the pages found so far and the remainder after the last
			// pagenext are still returned.
			try {
				int	i;
				string	cmsg;
				char[]	cs = xmsg.ToCharArray();
				for(i = 0; i < cs.Length; i++){
					if(cs[i] == '<'){
						xflg = 1;
						rstart = i + 1;
						ts = i;
					}
					else if(cs[i] == '>'){
						te = i + 1;
						cmsg = xmsg.Substring(rstart, i - rstart);

						// A full-width space inside a tag is turned into an ASCII space so
						// attribute splitting works; the first one is also written back into xmsg.
						int	tr = cmsg.IndexOf("　");
						if(tr > -1){
							cs[rstart + tr] = ' ';
							xmsg = new string(cs);
						}
						cmsg = cmsg.Replace("　", " ");

						// End tags pop the stack and self-closing tags leave it unchanged, so
						// Depth always equals the number of open elements.
						if(cmsg.IndexOf("/") == 0){
							amsg = xmsg.Substring(stagStart, rstart - 1 - stagStart);
							Depth--;
							closeCode = 1;
							tar.RemoveAt(tar.Count - 1);
						}
						else if(cmsg.IndexOf("/") > 0){
							amsg = GetTagName(cmsg);
							closeCode = 0;
						}
						else {
							closeCode = 0;
							Depth++;
							DepthRec	dr = new DepthRec();
							amsg = GetTagName(cmsg);
							dr.name = amsg;
							dr.ar = GetAttributes(cmsg);
							tar.Add(dr);
						}
						if(closeCode == 0 && amsg == "pagenext"){	/* pageタグで区切っていく */
							if(pbi != null){
								pbi.body += xmsg.Substring(ei, ts - ei);
								pbi.body += GetClosePath(tar, Depth);
								ar.Add(pbi);
							}
							pbi = new PageBodyInfo();
							pbi.body = GetOpenPath(tar, Depth);
							pbi.page = su.GetTagValInt(cmsg, "page", -1);
							ei = te;
						}
						xflg = 0;
						stagStart = i + 1;
					}
				}
			}
			catch {
			}
			// The last page takes everything after the last pagenext, including the closing tags
			// already in the text.
			if(pbi != null){
				pbi.body += xmsg.Substring(ei);
				ar.Add(pbi);
			}
			return ar;
		}
		/// <summary>
		/// Passes the start offset and length to ByteFunc.SubByte.
		/// </summary>
		public byte[]	ReadXmlByte(byte[] tbuf, int rd, int rd2)
		{
			byte[]	tba = ByteFunc.SubByte(tbuf, rd, rd2); 
			return tba;
		}

		/// <summary>
		/// Start of the next TXF (rd + rd1) or EMI (rd) within the current section; -1 when the
		/// next SDO or the end of car comes first.
		/// </summary>
		public int	GetNextPos(int si)
		{
			for(int	i = si; i < car.Count; i++){
				PosRec	prec = (PosRec)car[i];
				if(prec.mcmd == "TXF")
					return prec.rd + prec.rd1;
				else if(prec.mcmd == "EMI")
					return prec.rd;
				else if(prec.mcmd == "SDO")
					return -1;
			}
			return -1;
		}
		/// <summary>
		/// Like GetNextPos, but returns nrd, the section end, instead of -1.
		/// </summary>
		public int	GetNextTextPos(int si, int nrd)
		{
			for(int	i = si; i < car.Count; i++){
				PosRec	prec = (PosRec)car[i];
				if(prec.mcmd == "TXF")
					return prec.rd + prec.rd1;
				else if(prec.mcmd == "EMI")
					return prec.rd;
				else if(prec.mcmd == "SDO")
					return nrd;
			}
			return nrd;
		}
		/// <summary>
		/// Finds a section's offset: for kstype 2000 to 2999 the first occurrence is skipped and
		/// the second used. flg 0 returns its start and any other flg its end (rd + rd2); -1 when
		/// not found.
		/// </summary>
		public int	GetSdoPos(string sdo, int flg, int kstype)
		{
			int	mms = 0;
			int	dif = 0;
			int	ix;
			if(kstype >= 2000 && kstype < 3000)
				mms = 1;
			for(ix = 0; ix < car.Count; ix++){
				PosRec	prec = (PosRec)car[ix];
				if(prec.mcmd == "SDO"){
					if(prec.scmd == sdo){
						if(dif == mms){
							if(flg == 0)
								return prec.rd;
							else
								return prec.rd + prec.rd2;
						}
						dif++;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Returns the bytes from the end of BIJ to the start of DEJ, or null when either is
		/// missing or DEJ does not come after BIJ; DEJ always uses its first occurrence.
		/// </summary>
		public byte[]	GetChosenImg(byte[] tbuf, int kstype)
		{
			byte[]	rba = null;
			int		bstart = GetSdoPos("BIJ", 1, kstype);
			int		bend = GetSdoPos("DEJ", 0, -1);
			if(bstart > -1 && bend > -1){
				if(bend > bstart)
					rba = ByteFunc.SubByte(tbuf, bstart, bend - bstart);
			}
			return rba;
		}
		/// <summary>
		/// Number of SDO records in car.
		/// </summary>
		public int	GetSdoCount()
		{
			int cno = 0;
			for(int	rec = 0; rec < car.Count; rec++){
				PosRec	pr = (PosRec)car[rec];
				if(pr.mcmd == "SDO")
					cno++;
			}
			return cno;
		}
		/// <summary>
		/// Searches from spos for the EUC-JP bytes of etag and returns the length from spos to the
		/// end of the first match; spos 100 with an 11-byte tag at 150 gives 61. Returns -1 when
		/// not found.
		/// </summary>
		public int	GetLastPosByTag(byte[] tbuf, int spos, string etag)
		{
			byte[]	eba = enc.GetBytes(etag);
			int		ehit;
			for(int	i = spos; i < tbuf.Length - eba.Length; i++){
				ehit = ByteFunc.Compare(eba, tbuf, i, eba.Length);
				if(ehit == 0){
					return i - spos + eba.Length; 
				}
			}
			return -1;
		}

		/// <summary>
		/// Reassembles XML from the raw buffer using car: each SDO record reads its section bytes
		/// into syori, TXF and EMI records write slices of it up to the next record, and DP records
		/// write pagenext markers.
		/// </summary>
		public	string	GetXmlNai(MemoryStream fs, int kstype, string cdver)
		{
			byte[]	tba = null;
			int		si = -1;
			int		rd;
			WsString	ws = new WsString();
			fs.Seek(0, SeekOrigin.Begin);
			tba = new byte[fs.Length];
			fs.Read(tba, 0, (int)fs.Length);
			Encoding	enc = Encoding.GetEncoding("EUC-JP");
			byte[]	syori = null;
			string msg = "";
			int crd = 0;
			int upos = -1, lpos = 0;
			PosRec	urec = null;

			// With a single section, its bytes run from rd to 24 bytes before the buffer end;
			// otherwise rd2 bytes are taken.
			int	scnt = GetSdoCount();

			for(rd = 0; rd < car.Count; rd++){
				PosRec	prec = (PosRec)car[rd];
				if(prec.mcmd == "SDO"){
					// A section whose bytes were never written in slices (si still -1) is written
					// whole when the next SDO arrives, followed by the chosen image bytes after
					// BIJ.
					if(syori != null && si == -1){
						ws.Write(enc.GetString(syori));
						if(msg == "BIJ"){
							byte[]	cba = GetChosenImg(tba, kstype);
							if(cba != null)
								ws.Write(enc.GetString(cba));
						}
					}
					if(scnt == 1){
						syori = ReadXmlByte(tba, prec.rd, tba.Length - prec.rd - 24);
					}
					else {
						// For cdver "10" the abstract and claims lengths are extended to their
						// closing tags.
						if(cdver == "10"){
							if(prec.scmd == "ABJ"){
								int	npos = GetLastPosByTag(tba, prec.rd, "</abstract>");
								if(npos > -1)
									prec.rd2 = npos;
							}
							else if(prec.scmd == "CLJ"){
								int	npos = GetLastPosByTag(tba, prec.rd, "</claims>");
								if(npos > -1)
									prec.rd2 = npos;
							}
						}
						if(prec.rd2 > -1)
							syori = ReadXmlByte(tba, prec.rd, prec.rd2);
					}
					upos = 0;
					si = -1;
					msg = prec.scmd;
					crd = prec.rd;
					lpos = prec.rd2;
					urec = null;
				}
				else if(prec.mcmd == "TXF"){
					if(msg != "ABJ"){
						if(cdver == "10"){
							if(msg == "DRJ"){
								upos = prec.rd - crd;
								int	cw = prec.rd2;
								// The first record of a section (urec null) starts its slice at 0,
								// taking in the section's opening markup.
								if(urec == null){
									cw += upos;
									upos = 0;
								}
								ws.Write(enc.GetString(syori, upos, cw));
							}
							else {
								upos = prec.rd1;
								si = prec.rd2;
								int	cw = si;
								if(urec == null){
									cw += upos;
									upos = 0;
								}
								// A slice ends at the next TXF or EMI, or at the section end when
								// the next record is another SDO.
								int	npos = GetNextTextPos(rd + 1, crd + lpos);
								if(npos != -1)
									cw = npos - upos - prec.rd;
								ws.Write(enc.GetString(syori, upos, cw));
							}
						}
						else {
							upos = prec.rd1;
							si = prec.rd2;
							int	cw = si;
							if(urec == null){
								upos = 0;
								cw = upos + si;
							}
							int	npos = GetNextTextPos(rd + 1, crd + lpos);
							if(npos != -1)
								cw = npos - upos - prec.rd;
							ws.Write(enc.GetString(syori, upos, cw));
						}
					}
					urec = prec;
				
				}
				else if(prec.mcmd == "EMI"){
					if(msg != "ABJ"){
						// Section at 1000, EMI at 1200 and next TXF at 1500 as the first record:
						// ppt 200, upos 0, si 500, so bytes 0 to 500 of the section are written.
						upos = prec.rd - crd;
						int	ppt = 0;
						if(urec == null){
							ppt = upos;
							upos = 0;
						}
						int	npos = GetNextPos(rd + 1);
						if(npos != -1){
							si = npos - prec.rd + ppt;
							ws.Write(enc.GetString(syori, upos, si));
						}
						else {
							ws.Write(enc.GetString(syori, upos, syori.Length - upos));
						}
					}
					urec = prec;
				}
				else if(prec.mcmd == "DP"){
					int	pno = Convert.ToInt32(prec.scmd);
					ws.Write("<pagenext page=\"" + pno.ToString() + "\"/>");
				}
			}

			string s = ws.GetString();

			return s;
		}
		/// <summary>
		/// Draws buffer dno as a PDF with images from the file named ffname; car must still hold
		/// the position records matching that buffer, since GetPageItems walks car.
		/// </summary>
		public byte[]	GetPdf(string[] sdo, string ks,  int kstype, int dno, int maxp, ref string err)
		{
			byte[]	rba = null;
			MemoryStream	fs = new MemoryStream(m_sgmlbuf[dno]);
			if(fs != null){
				PatDoc	pd = new PatDoc();
				MemoryStream	mms = pd.OpenMemoryStream(ffname, 1);
				OpenImageFile(mms);
				// GetPageItems reads through car, so its records must give offsets into this
				// buffer.
				ArrayList	car = GetPageItems(fs,  sdo);
				rba = MakePdfByPageAr(mms, car, maxp, 32, 50, 18, pd.m_pver);
				CloseImgFile();
				if(mms != null){
					mms.Close();
				}
			}
			fs.Close();
			return rba;
		}

		/// <summary>
		/// Draws the document as a PDF: pver 0 straight from pd.m_tms with car, pver 1 from a
		/// regenerated single-chunk stream, pver 2 from m_nai; the 11111111 branch rebuilds XML
		/// from ffname.xml page by page before drawing. Returns null when nothing is drawn.
		/// </summary>
		public	byte[]	GetPdf(PatDoc pd, string[] sdo, int kstype, int maxp, ref string err, string cdver)
		{
			byte[]	rba = null;
			WsString	ws = new WsString();
			if(pd.m_pver == 0){
				OpenImageFile(pd.m_ims);
				ArrayList	car = GetPageItems(pd.m_tms,  sdo);
				rba = MakePdfByPageAr(pd.m_ims, car, maxp, 32, 50, 18, pd.m_pver);
				CloseImgFile();
			}
			else if(pd.m_pver == 1){
				ArrayList	ar = GetSgmlStream(pd.m_tms, kstype, sdo , ref err, 999999999, cdver);
				if(ar.Count > 0){
					MemoryStream	fs = ((TxtPosRec)ar[0]).ms;
					OpenImageFile(pd.m_ims);
					ArrayList	car = GetPageItems(fs,  sdo);
					rba = MakePdfByPageAr(pd.m_ims, car, maxp, 32, 50, 18, pd.m_pver);
					CloseImgFile();
					fs.Close();
				}
			}
			else if(pd.m_pver == 11111111){
				int	dno = -1;
				int	drre = 0;
				int	secno = 0;
				ArrayList	r2car = GetSdoAr(sdo, ref drre);
				Hashtable	x2har = GetPagePosRec(r2car, 1, 9999999, ref dno);
				m_lastpos = 0;
				FileStream	tms = new FileStream(ffname + ".xml", FileMode.Open, FileAccess.Read);
				if(tms != null){
					string	xmsg = "";
					for(int	i = 0; i < dno; i++){
						ArrayList	sdar = (ArrayList)x2har[i];
						if(sdar != null){
							ws.Write("<pagenext page=\"" + (i + 1) + "\"/>");
							for(int	j = 0; j < sdar.Count; j++){
								PosRec	prc = (PosRec)sdar[j];
								if(prc.mcmd == "SDO"){
									// BIJ content is copied as it is; other sections contribute
									// only their body records.
									if(prc.scmd == "BIJ"){
										byte[]	tba = new byte[prc.rd2];
										tms.Seek(prc.rd + prc.rd1, SeekOrigin.Begin);
										tms.Read(tba, 0, prc.rd2);
										m_lastpos = prc.rd + prc.rd1 + prc.rd2;
										xmsg = enc.GetString(tba);
										if(xmsg != "")
											ws.Write(xmsg);
									}
									else if(prc.scmd == "DRJ"){
										secno = 1;
										ws.Write("<drawings>");
									}
									else if(prc.scmd == "CLJ"){
										secno = 2;
									}
									else if(prc.scmd == "DEJ"){
										secno = 3;
									}
									else if(prc.scmd == "SRJ"){
										if(secno == 1)
											ws.Write("</drawings>");
										secno = 4;
										ws.Write("<jp:search-report-group>");
									}
									else if(prc.scmd == "AMJ"){
										if(secno == 1)
											ws.Write("</drawings>");
										else if(secno == 4)
											ws.Write("</jp:search-report-group>");
										secno = 5;
									}
									else {
										if(secno == 1)
											ws.Write("</drawings>");
										else if(secno == 4)
											ws.Write("</jp:search-report-group>");
										secno = 0;
									}
								}
								else {
									if(prc.mcmd == "TXF" && prc.scmd == "DRJ"){
										xmsg = GetTextNode(tms, prc);
									}
									else if(prc.mcmd == "TXF" && prc.scmd == "SRJ"){
										xmsg = "";
									}
									else if(prc.mcmd == "RTI" || prc.mcmd == "EMI"){
										int	rlen = 0;
										xmsg = GetImageNode(tms, prc.rd, ref rlen);
									}
									else {
										byte[]	tba = new byte[prc.rd2];
										tms.Seek(prc.rd + prc.rd1, SeekOrigin.Begin);
										tms.Read(tba, 0, prc.rd2);
										m_lastpos = prc.rd + prc.rd1 + prc.rd2;
										xmsg = enc.GetString(tba);
									}
									if(xmsg != "")
										ws.Write(xmsg);
								}
							}
						}
					}
					// A drawings block still open at the end is closed so the document parses.
					if(secno == 1){
						ws.Write("</drawings>");
					}
					string	xxs = ws.GetString();
					if(xxs != ""){
						FileInfo	fi = new FileInfo(ffname);
						car.Clear();
						m_page = -1;
						lsdo = "";
						lRec = null;
						WsString	zws = new WsString(WsString.WS_EUC);
						xxs = ExBrLine(xxs);
						
						StringUtil	su = new StringUtil();
						string	hmsg = @"<!DOCTYPE jp-official-gazette PUBLIC ""-//JPO//DTD PUBLISHED PATENT/UTILITY MODEL APPLICATION 1.0//EN"" """;
						// The rebuilt text goes through the same page split, transform and
						// GetSgmlDataFromDvd steps as GetSgmlStream, with car as the record list.
						ArrayList	csar = GetPageBody(xxs);
						for(int tmp = 0; tmp < csar.Count; tmp ++){
							PosInfo.PageBodyInfo	pi = (PosInfo.PageBodyInfo)csar[tmp];

							XmlDocument	doc;
							doc = new XmlDocument();
							string	msg = @"<?xml version=""1.0"" encoding=""SHIFT-JIS"" ?>";
							string	ss = msg + @"<?xml-stylesheet type=""text/xsl"" href=""" + xsldtd + @"\XSL\gat-" + ks + @".xsl"" ?>";
							string	dtdfile = xsldtd + @"\DTD\gat-" + ks + ".dtd";

							string	osdtdfile = hmsg + dtdfile + @""" []>";
							
							ss = ss + osdtdfile;
							ss = ss + @"<jp-official-gazette kind-of-jp=""" + ks.ToUpper() + @""" kind-of-st16=""" + GetKindSt16(ks) + @""" lang=""ja"" dtd-version=""1.0"" country=""JP"" xmlns:jp=""http://www.jpo.go.jp"">";
							ss = ss + pi.body + @"</jp-official-gazette>";
							

							doc.LoadXml(ss);
							XslTransform	xslt = GetXslHandle(ks);
							if(xslt != null){
								StringWriter		sw = new StringWriter();
								XmlTextWriter		xw = new XmlTextWriter(sw);
								try {
									xslt.Transform(doc, null,xw,null);
									msg = sw.ToString();
									if(msg != ""){
										GetSgmlDataFromDvd(zws, msg, pi.page, car);
									}
								}
								catch(System.Xml.Xsl.XsltException e){
									err = e.Message;
								}
							}
						}
						{
							// The open section is closed before the stream is taken, so the last
							// SDO is complete.
							if(lsdo != ""){
								zws.Write("</SDO>");
								lsdo = "";
							}
							zws.Flush();
							MemoryStream	ms = zws.GetStream();
							if(ms != null){
								OpenImageFile(pd.m_ims);
								ArrayList	pcar = GetPageItems(ms,  sdo);
								rba = MakePdfByPageAr(pd.m_ims, pcar, maxp, 32, 50, 18, pd.m_pver);
								CloseImgFile();
							}
							string	txstr = zws.GetString();
							if(txstr != ""){
								su.WriteFileString(@"G:\09000002t.TXT", txstr);
							}
						}
					}
					tms.Close();
				}
			}
			else if(pd.m_pver == 2){
				byte[]	nba = enc.GetBytes(m_nai);
				MemoryStream	nms = new MemoryStream(nba);
				if(nms != null){
					OpenImageFile(pd.m_ims);
					ArrayList	car = GetPageItems(nms,  sdo);
					rba = MakePdfByPageAr(pd.m_ims, car, maxp, 32, 50, 18, pd.m_pver);
					CloseImgFile();
				}
				nms.Close();
			}
			return rba;
		}
		/// <summary>
		/// One chunk from GetSgmlStream: its EUC-JP tagged text and the position records whose
		/// offsets point into it.
		/// </summary>
		public class	TxtPosRec
		{
			public MemoryStream ms;
			public ArrayList	car = new ArrayList();
			public TxtPosRec()
			{
			}
		}
	}
}
