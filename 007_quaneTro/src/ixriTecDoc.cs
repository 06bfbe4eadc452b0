using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing;
using System.IO;
using System.Text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Xml.XPath;

namespace quaneTro
{
	public class ixriTecDoc
	{
		public ixriTecDoc()
		{
		}
		/// <summary>
		/// Source format chosen by Open: 0 for the TXT+POS pair and for the container, 1 for an XML
		/// source, 2 for an SGM source, and -1 until Open finds one. GetPosInfo, GetSgmlMem,
		/// SetSgml and the text extractors branch on it.
		/// </summary>
		public int m_pver = -1;
		/// <summary>
		/// Offset of the text section within the stream that holds it. It is 12 in the container,
		/// whose header is three 4-byte lengths, and 0 for separate files. OpenImageFile adds
		/// m_txtlen to it to find where the images start.
		/// </summary>
		public int m_headlen;
		/// <summary>
		/// Byte lengths of the text, image and position sections. In the container they come from
		/// the header, and Seek adds them up to find where each section starts. GetPosInfoPVerOther
		/// and AddPageRec use m_txtlen as the end of the last text range. GetSgmlMem overwrites
		/// m_txtlen and m_poslen with the lengths of the generated streams.
		/// </summary>
		public int m_txtlen;
		public int m_imglen;
		public int m_poslen;
		/// <summary>
		/// Number of the last page marker written during generation. GetSgmlDataFromDvd compares it
		/// with the incoming page, so a DP record is written only when the page changes. Setting it
		/// to -1 forces the next page to emit a marker.
		/// </summary>
		public int m_page;
		/// <summary>
		/// 0 marks separate files. Seek, Read, OpenImageFile and GetTiffData choose their stream
		/// from this value.
		/// </summary>
		public int m_doctype = -1;		// doc = 1
		/// <summary>
		/// Path prefix before the first directory named "document". SetTDir reloads the GAIJI
		/// tables only when this prefix changes, so documents under one root share the tables
		/// already loaded.
		/// </summary>
		public string m_tdir = "";
		/// <summary>
		/// Lower-cased directory name that follows "document" in the path. It serves as the kind
		/// code for XSL lookup, DTD names, font rules and header layout. GetPosInfo returns false
		/// while it is empty.
		/// </summary>
		public string m_ks = "";
		public string m_ftitle = "";		// ファイル名（拡張子除く）
		public string ftitle = "";			// ファイル名（拡張子除く）
		public string m_pndocnumber = ""; // ページ番号に付与される文書番号

		/// <summary>
		/// Text offsets in car count bytes of this encoding, not characters, so every byte range
		/// read from the text section is decoded with it.
		/// </summary>
		private System.Text.Encoding	m_enc = System.Text.Encoding.GetEncoding("EUC-JP");

		/// <summary>
		/// Raw contents of font.32 and GAIINDEX from the GAIJI folder under m_tdir. They are handed
		/// unchanged to DrawLayPdf when text is drawn, and stay null until such a folder is found.
		/// </summary>
		public byte[] m_gaiji = null;
		public byte[] m_gindex = null;
	
		public FileStream m_fs = null;							// doc,doc.bjにアクセス
		public FileStream m_txtfs = null;						// TXTにアクセス
		public FileStream m_imgfs = null;						// IMGにアクセス
		public FileStream m_posfs = null;						// POSにアクセス
		/// <summary>
		/// When set, Read and Seek for type 0 use this stream instead of m_txtfs, so generated text
		/// replaces the file text without callers changing. Open and Dispose close it.
		/// </summary>
		public MemoryStream m_txtms = null;	// TXTに生成したストリームにアクセス
		/// <summary>
		/// Same role for type 2. GetSgmlMem fills it with 14-byte records from GetPosMem, and
		/// GetPosInfoPVerOther reads from it first when it is present.
		/// </summary>
		public MemoryStream  m_posms	= null;	// POSに生成したストリームにアクセス
		/// <summary>
		/// Ordered position records for the loaded document. Each record has an offset rd into the
		/// text and, for some, an extra offset rd1 and a length rd2. GetPosInfo fills the list and
		/// the generation pass in GetSgmlStream/GetSgmlMem replaces it; the query methods walk it
		/// in order.
		/// </summary>
		public ArrayList car = new ArrayList();
		/// <summary>
		/// Image index over the image section, created by OpenImageFile. It is null when there are
		/// no images or their Open failed, in which case GetTiffItem and GetTiffData return null.
		/// </summary>
		private ImgFile			img = null;

		/// <summary>
		/// Generation state for GetSgmlDataFromDvd. lsdo names the segment whose &lt;SDO&gt; tag is
		/// still open, so it can be closed before the next one starts. lRec is that segment's
		/// record; its rd2 is set once the segment's end is known.
		/// </summary>
		public string lsdo		= "";
		public PosRec lRec		= null;

		private	StringUtil			m_su	= new StringUtil();

		/// <summary>
		/// Result of the SGM transform. Each SDO record built from it keeps its source node in
		/// m_sNode, which GetSdoText reads for the SGM format.
		/// </summary>
		public XmlDocument m_sdoc = null;
		/// <summary>
		/// Tagged text produced from the SGM source by GetPosInfoPVer2; GetSgmlMem encodes it into
		/// m_txtms.
		/// </summary>
		public string m_nai = "";
		/// <summary>
		/// kss[i] names the kind handled by xsl[i], and GetXslHandle relies on the two arrays
		/// lining up. xsldtd is the folder prefixed to the XSL and DTD paths written into each
		/// generated page.
		/// </summary>
		public string[] kss = null;
		public XslTransform[] xsl = null;
		public string xsldtd = "";

		public string m_xmlform = "";
		public string m_flow = "";
		public string		m_pdb = "";
		public int			m_mid = -1;
		public bool			m_Sample	= false;
		/// <summary>
		/// Vertical limits used by WriteZumenSgml. Drawings move from the upper area to the lower
		/// band at ZUDAN, and to the right column of that band at ZUDAN1.
		/// </summary>
		public int ZUDAN = 1500;
		public int ZUDAN1 = 2700;
		public int	compress	= 0;
		public int	ztitle		= 0;
		public int	niz			= 0;
		public int	m_ndrdan	= 0;
		public int	dannum		= 0;
		public int	m_nlh		= 60;
		
		public int	newdan		= 0;
		public int	nodan		= 0;
		public int	ooy			= -1;
		public int	startsy		= 300;
		
		/// <summary>
		/// When this is 1, GetFontSizeByKsPage resets the font of segment "abj" to 32/50/18.
		/// </summary>
		public int m_chooseimg	= 0;

		/// <summary>
		/// Cursor for SGM item layout. m_sx is added to each item's x, and m_sy, when not -1,
		/// replaces each item's y and grows by each item's height. m_my keeps the lowest y reached;
		/// it is used when an item's y is -2 or a dans has no y.
		/// </summary>
		public int m_sx = 0;
		public int m_sy = -1;
		public int m_my = 0;
		public int m_lastpos = 0;

		/// <summary>
		/// Used only for the TXT format: the whole text file and the serialized position records.
		/// GetSgmlMem fills them and GetChoosenImageNo reads them.
		/// </summary>
		public byte[][]		m_sgmlbuf = null;
		public byte[][]		m_posbuf	= null;
		/// <summary>
		/// Each generation appends one "KIND,title,index" string, where index is the zero-based
		/// chosen image, or -1 when none was found.
		/// </summary>
		public ArrayList	m_choosen	= new ArrayList();
		/// <summary>
		/// Layout cursor while text is generated: the x and y at which the next TXF or EMI tag is
		/// placed. 200 and 300 are the start values that GetSgmlDataFromDvd restores for each page.
		/// </summary>
		public int m_lx = 200;
		public int m_ly = 300;

		public int ErrorNo = 0;
		public bool			m_AbjImage	= false;

		/// <summary>
		/// MemoInfo entries whose character ranges SetMemos colours in the page items before a PDF
		/// is made.
		/// </summary>
		public ArrayList	m_memos = new ArrayList();

		/// <summary>
		/// One chunk of generated output: the text stream plus the position records that point into
		/// it. GetSgmlStream starts a new chunk every max pages.
		/// </summary>
		public class TxtPosRec
		{
			public MemoryStream ms = null;
			public ArrayList car = new ArrayList();
			public TxtPosRec()
			{
			}
		}

		/// <summary>
		/// An open element met by GetPageBody: its name and its attribute tokens. They are kept so
		/// a page split can close and then reopen the same element path.
		/// </summary>
		public class DepthRec
		{
			public string name = "";
			public ArrayList ar = new ArrayList();
			public DepthRec()
			{
			}
		}

		/// <summary>
		/// Body text of one page cut out by GetPageBody, with the number read from its pagenext
		/// tag.
		/// </summary>
		public class PageBodyInfo
		{
			public string body = "";
			public int page = -1;
			public PageBodyInfo()
			{
			}
		}

		/// <summary>
		/// Reads the id, wi and he attributes of an img element. A missing attribute leaves the
		/// field at 0, and a non-numeric value makes Convert.ToInt32 throw.
		/// </summary>
		public class ImgAttr
		{
			public int id;
			public int wi;
			public int he;
			public string title;
			public ImgAttr(XmlNode pNode)
			{
				XmlAttribute attr = pNode.Attributes["id"];
				if (attr != null)
				{
					id = Convert.ToInt32(attr.Value);
				}
				attr = pNode.Attributes["wi"];
				if (attr != null)
				{
					wi = Convert.ToInt32(attr.Value);
				}
				attr = pNode.Attributes["he"];
				if (attr != null)
				{
					he = Convert.ToInt32(attr.Value);
				}
				title = "";
			}
		}


		public void SetTDir(PatReki pr,string fname)
		{
			string[] cols;
			string per;
			string nd;
			char[] splitchar = { '.' };
			ByteFile bf = new ByteFile();

			System.IO.FileInfo	fi	= new System.IO.FileInfo(fname);
			string rfile = fi.Name;

			// The title is the file name up to its first dot, so "X1.v2" gives "X1".
			cols = rfile.Split(splitchar);
			m_ftitle = cols[0];
			per = fi.DirectoryName + @"\" + cols[0];
			nd = "";
			string org = fname;
			char[]	spc = { '\\' };
			string[] dirar = org.Split(spc);
			m_ks = "";
			for(int i = 0;i < dirar.Length;i++)
			{
				if(dirar[i].ToLower() == "document")
				{
					// The GAIJI tables are read only when the root changes. If the new root has no
					// GAIJI folder, the earlier tables stay loaded.
					if(m_tdir != nd)
					{
						if (System.IO.Directory.Exists(nd + @"\GAIJI")) 
						{
							m_gaiji = bf.ReadFile(nd + @"\GAIJI\font.32");
							m_gindex = bf.ReadFile(nd + @"\GAIJI\GAIINDEX");
						}
						m_tdir = nd;
					}
					m_ks = dirar[i + 1].ToLower();
					// Without a PatReki the document number keeps its earlier value, and
					// PrintHeader prints that value.
					if(pr != null)
					{
						// PatReki.mdb より　文書番号を求める
						m_pndocnumber = PatUtil.GetDocumentTitle(pr, m_ks, m_ftitle);
					}
					return;
				}
				// The separator goes only between components, so the prefix has no leading or
				// trailing backslash.
				if(nd != "")
				{
					nd += @"\";
				}
				nd += dirar[i];
			}
		}

		/// <summary>
		/// Expects fname without an extension and probes fname.doc, .txt, .xml and .sgm in that
		/// order; the first that exists fixes m_doctype and m_pver. Exceptions from opening files
		/// are caught, so a missing .POS for the TXT or XML forms makes Open return false.
		/// </summary>
		public bool Open(PatReki pr,string fname)
		{
			ErrorNo = 0;
			bool res = false;
			try
			{
				SetTDir(pr, fname);
				// File and StreamClose and Instance Clear
				car.Clear();
				// State of any previous document is dropped here: car has just been cleared, and
				// the memory streams are closed so Read and Seek fall back to the new files.
				if (m_txtms != null)
				{
					m_txtms.Close();
					m_txtms = null;
				}
				if (m_posms != null)
				{
					m_posms.Close();
					m_posms = null;
				}

				m_doctype	= -1;
				// If no source file is found, m_pver keeps its earlier value (-1 on a new
				// instance). None of the branches below then open a file, and res stays false.
				if (m_doctype == -1)
				{
					if (System.IO.File.Exists(fname + ".doc"))
					{
						m_doctype = 1;
						m_pver = 0;
					}
					else
					{
						m_doctype	= 0;
						if (System.IO.File.Exists(fname + ".txt"))
						{
							m_pver = 0;
							// A TXT source must begin with the five bytes "<SDO ". Anything else
							// is rejected with ErrorNo -2 before any other file is opened.
							byte[] buf = new byte[5];
							System.IO.FileStream fs = new System.IO.FileStream(fname + ".txt", System.IO.FileMode.Open, System.IO.FileAccess.Read);
							fs.Read(buf, 0, 5);
							fs.Close();
							string head = m_enc.GetString(buf);
							if (head != "<SDO ")
							{
								ErrorNo = -2;
								return false;
							}
						}
						else if (File.Exists(fname + ".xml"))
						{
							m_pver = 1;
						}
						else if (File.Exists(fname + ".sgm"))
						{
							m_pver = 2;
						}
					}
				}

				if (m_doctype == 0)
				{
					if (m_pver == 0)
					{
						// TXT form: the .TXT text and the .POS positions are required and the .IMG
						// images are optional. Offsets in POS are relative to the text file, so
						// m_headlen is 0.
						m_txtfs = new FileStream(fname + ".TXT", System.IO.FileMode.Open, System.IO.FileAccess.Read);
						m_txtlen		= (int)m_txtfs.Length;

						if (System.IO.File.Exists(fname + ".IMG"))
						{
							m_imgfs = new FileStream(fname + ".IMG", System.IO.FileMode.Open, System.IO.FileAccess.Read);
							m_imglen		= (int)m_imgfs.Length;
						}

						m_posfs = new FileStream(fname + ".POS", System.IO.FileMode.Open, System.IO.FileAccess.Read);
						m_poslen		= (int)m_posfs.Length;
						m_headlen	= 0;
						res = true;
					}
					else if (m_pver == 1)
					{
						m_txtfs = new FileStream(fname + ".XML", System.IO.FileMode.Open, System.IO.FileAccess.Read);
						m_txtlen		= (int)m_txtfs.Length;

						if (System.IO.File.Exists(fname + ".TIF"))
						{
							m_imgfs = new FileStream(fname + ".TIF", System.IO.FileMode.Open, System.IO.FileAccess.Read);
							m_imglen		= (int)m_imgfs.Length;
						}

						m_posfs = new FileStream(fname + ".POS", System.IO.FileMode.Open, System.IO.FileAccess.Read);
						m_poslen		= (int)m_posfs.Length;
						m_headlen	= 0;
						res = true;
					}
					else if (m_pver == 2)
					{
						// The SGM form has no position file; GetPosInfoPVer2 builds positions
						// later by transforming the text itself.
						m_txtfs = new FileStream(fname + ".SGM", System.IO.FileMode.Open, System.IO.FileAccess.Read);
						m_txtlen		= (int)m_txtfs.Length;

						if (System.IO.File.Exists(fname + ".TIF"))
						{
							m_imgfs = new FileStream(fname + ".TIF", System.IO.FileMode.Open, System.IO.FileAccess.Read);
							m_imglen		= (int)m_imgfs.Length;
						}

						res = true;
					}
				}
				else
				{
					// Container: the first 12 bytes hold the text, image and position lengths as
					// three ints at offsets 0, 4 and 8, and the sections follow in that order.
					// Seek relies on this layout.
					m_headlen = 12;
					m_fs = new System.IO.FileStream(fname + ".DOC", System.IO.FileMode.Open, System.IO.FileAccess.Read);
					byte[] buf = new byte[12];
					m_fs.Read(buf, 0, 12);
					m_txtlen		= ByteFunc.SubInt(buf, 0);
					m_imglen		= ByteFunc.SubInt(buf, 4);
					m_poslen		= ByteFunc.SubInt(buf, 8);
					res = true;
				}
			}
			catch
			{
				ErrorNo = -3;
			}
			ErrorNo = -1;
			return res;
		}

		/// <summary>
		/// Only for the XML form, this reopens the .TIF image file after Close has released it. The
		/// other formats need nothing here, and every path returns true.
		/// </summary>
		public bool FileOpen(string fname)
		{
			if (m_doctype == 0)
			{
				if (m_pver == 0)
				{
				}
				else if (m_pver == 1)
				{
					if (m_imgfs == null)
					{
						if (System.IO.File.Exists(fname + ".TIF"))
						{
							m_imgfs = new FileStream(fname + ".TIF", System.IO.FileMode.Open);
						}
					}
				}
				else if (m_pver == 2)
				{
				}
			}
			else
			{
			}
			return true;
		}

		/// <summary>
		/// Releases the file streams and the image index but keeps m_txtms and m_posms. Generated
		/// text therefore stays readable until Dispose or the next Open.
		/// </summary>
		public void Close()
		{
			// File and Stream Close
			if (m_fs != null)
			{
				m_fs.Close();
				m_fs = null;
			}

			if (m_txtfs != null)
			{
				m_txtfs.Close();
				m_txtfs = null;
			}

			if (m_posfs != null)
			{
				m_posfs.Close();
				m_posfs = null;
			}

			if (img != null)
			{
				img.Close();
				img = null;
			}

			if (m_imgfs != null)
			{
				m_imgfs.Close();
				m_imgfs = null;
			}
			
		}

		public void Dispose()
		{
			// MemoryStream Close
			if (m_txtms != null)
			{
				m_txtms.Close();
				m_txtms = null;
			}

			if (m_posms != null)
			{
				m_posms.Close();
				m_posms = null;
			}

		}

		/// <summary>
		/// Finds an SDO record named sdo in car and returns its start offset rd (flg 0) or its end
		/// rd + rd2 (any other flg). For kstype from 2000 to 2999 the first match is skipped and
		/// the second returned; otherwise the first match is returned. For example, kstype 2500
		/// with BIJ records at 100 and 900 returns 900. Returns -1 when no qualifying record
		/// exists.
		/// </summary>
		public int GetSdoPos(string sdo, int flg,int kstype)
		{
			// 	明細書：２頁まで						2000	２頁目(1)
			// 	抄録書：すべて							3000	１頁目(0)
			int i;
			int defpages		= 0;	// デフォルトは１頁目

			int getpage = 0;

			if (kstype >= 2000)
			{
				if (kstype < 3000)
				{
					defpages = 1;
				}
			}
			for (i = 0; i < car.Count; i++)
			{
				PosRec	pRec = (PosRec)car[i];
				if (pRec.mcmd == "SDO" && pRec.scmd == sdo)
				{
					if (getpage == defpages)
					{
						if (flg == 0)
						{
							return pRec.rd;
						}
						else
						{
							return (pRec.rd + pRec.rd2);
						}
					}
					else
					{
						getpage++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns the bytes between the end of the BIJ segment and the start of the first DEJ
		/// segment in fs. Returns null when either is missing or when DEJ does not come after BIJ.
		/// GetXmlNai appends these bytes after the BIJ text.
		/// </summary>
		public byte[] GetChosenImg(Stream fs,int kstype)
		{
			byte[] sgml = null;

			int bij = GetSdoPos("BIJ",1, kstype);
			int dej = GetSdoPos("DEJ",0, -1);
			if(bij > -1 && dej > -1 && dej > bij)
			{
				sgml = new byte[dej - bij];
				fs.Seek(bij, SeekOrigin.Begin);
				fs.Read(sgml, 0, dej - bij);
			}

			return sgml;
		}

		/// <summary>
		/// Scans from index si and returns where the current text run ends: rd + rd1 of the next
		/// TXF, rd of the next EMI, or nrd (the segment end) when an SDO or the end of the list
		/// comes first.
		/// </summary>
		public int GetNextTextPos(int si,int nrd)
		{
			int i;
			for (i = si; i < car.Count; i++)
			{
				PosRec	pRec = (PosRec)car[i];
				if(pRec.mcmd == "TXF")
				{
					return pRec.rd + pRec.rd1;
				}
				else if(pRec.mcmd == "EMI")
				{
					return pRec.rd;
				}
				else if(pRec.mcmd == "SDO")
				{
					return nrd;
				}
			}
			return nrd;
		}

		public int GetSdoCount()
		{
			int i;
			int cnt = 0;
			for (i = 0; i < car.Count; i++)
			{
				PosRec	pRec = (PosRec)car[i];
				if (pRec.mcmd == "SDO")
				{
					cnt++;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Returns the element name from a tag's inner text. For a self-closing tag the text is cut
		/// one character before the slash, then the first space-separated token is taken, so img
		/// id="1"/ gives img. GetPageBody never passes text that starts with a slash, where
		/// Substring(0, -1) would throw.
		/// </summary>
		public string GetTagName(string cmsg)
		{
			int i = cmsg.IndexOf("/");
			if(i > -1)
			{
				cmsg = cmsg.Substring(0,i - 1);
			}

			char[]	spc = { ' ' };
			string[] conar = cmsg.Split(spc);
			return conar[0];
		}

		/// <summary>
		/// Rebuilds the start tags of the first Depth open elements, outermost first, with their
		/// attribute tokens plus an added title="no". For example, [a, p id="1"] with Depth 2 gives
		/// &lt;a title="no"&gt;&lt;p id="1" title="no"&gt;.
		/// </summary>
		public string GetOpenPath(ArrayList dpar,int Depth)
		{
			string ret = "";
			for (int i = 0; i < Depth; i++)
			{
				DepthRec dpr = (DepthRec)dpar[i];
				ret += "<" + dpr.name;
				for (int j = 0; j < dpr.ar.Count; j++)
				{
					ret += " " + (string)dpr.ar[j];
				}
				ret += " title=\"no\">";
			}

			return ret;
		}

		/// <summary>
		/// Splits XML text into pages at each self-closing pagenext tag. During the scan it keeps a
		/// stack of open elements, so each page body is closed with end tags for every element
		/// still open. The next body reopens those elements through GetOpenPath, so every page
		/// parses on its own. Text before the first pagenext is dropped, and any exception ends the
		/// scan and returns the pages found so far.
		/// </summary>
		public ArrayList GetPageBody(string xmsg)
		{
			ArrayList	par = new ArrayList();
			PageBodyInfo pbi = null;
			ArrayList	dpar = new ArrayList();
			string curtag = "";
			string targ = "";
			int act = -1;
			int Depth = 0;
			int i = 0;
			int bospos = 0;
			int eospos = 0;
			int bocpos = -1;
			int eocpos = -1;
			int cpos = -1;
			int Sts = 0;

			try
			{
				char[] xspl = xmsg.ToCharArray();

				for (i = 0; i < xspl.Length ; i++)
				{
					if (xspl[i] == '<')
					{
						Sts = 1;
						// eocpos marks the first character inside the tag and eospos marks the '<'
						// itself, so a page body can end just before a pagenext tag.
						eocpos = i + 1;
						eospos = i;
					}
					else if	(xspl[i] == '>')
					{
						// "<>"まで終わったらtargを取り出して判断
						bocpos = i + 1;
						string tagtext = xmsg.Substring(eocpos, i - eocpos);
						// An end tag pops the innermost open element. A tag with a slash later in
						// its text is self-closing and leaves the stack unchanged. Any other tag
						// pushes a DepthRec.
						if (tagtext.IndexOf("/") == 0)
						{
							curtag = xmsg.Substring(cpos, eocpos - 1 - cpos);
							Depth--;
							act = 1;
							dpar.RemoveAt(dpar.Count - 1);
						}
						else if(tagtext.IndexOf("/") > 0)
						{
							curtag = "";
							targ = GetTagName(tagtext);
							act = 0;
						}
						else
						{
							act = 0;
							Depth++;
							DepthRec dpr = new DepthRec();
							targ = GetTagName(tagtext);
							dpr.name = targ;
							dpr.ar = GetAttributes(tagtext);
							dpar.Add(dpr);
						}

						// Example: <a><pagenext page="1"/>x<b><pagenext page="2"/>y</b></a> gives
						// page 1 as <a title="no">x<b></b></a> and page 2 as <a title="no"><b
						// title="no">y</b></a>.
						if(act == 0)
						{
							if (targ == "pagenext")
							{
								if (pbi != null)
								{
									// Finishes the previous page with the text from its start up
									// to this tag's '<', then closes the elements still open.
									pbi.body += xmsg.Substring(bospos, eospos - bospos);
									pbi.body += GetClosePath(dpar, Depth);
									par.Add(pbi);
								}
								pbi = new PageBodyInfo();
								pbi.body = GetOpenPath(dpar, Depth);
								pbi.page = m_su.GetTagValInt(tagtext, "page", -1);
								// The new page's own text starts right after this tag's '>'.
								bospos = bocpos;
							}
						}
						Sts = 0;
						cpos = i + 1;
					}
				}
			}
			catch
			{
			}
			if (pbi != null)
			{
				// The last page takes everything to the end of the text, including the closing
				// tags already present in it.
				pbi.body += xmsg.Substring(bospos);
				par.Add(pbi);
			}
			return par;
		}

		/// <summary>
		/// Reads rd2 bytes starting at rd with a single Read call. The returned buffer has rd2
		/// bytes regardless of how many Read filled.
		/// </summary>
		public byte[] ReadXmlByte(Stream fs,int rd, int rd2)
		{
			byte[] dat = new byte[rd2];
			fs.Seek(rd, SeekOrigin.Begin);
			fs.Read(dat, 0, rd2);
			return dat;
		}

		/// <summary>
		/// Like GetNextTextPos, but returns -1 when an SDO or the end of the list comes first;
		/// GetXmlNai treats -1 as "read to the end of the segment buffer".
		/// </summary>
		public int GetNextPos(int si)
		{
			// SDO待ち（ここまで：FRT）
			// TXT待ち（ここまで：FRT）
			int i;
			for (i = si; i < car.Count; i++)
			{
				PosRec	pRec = (PosRec)car[i];
				if(pRec.mcmd == "TXF")
				{
					return pRec.rd + pRec.rd1;
				}
				else if(pRec.mcmd == "EMI")
				{
					return pRec.rd;
				}
				else if(pRec.mcmd == "SDO")
				{
					return -1;
				}
			}
			return -1;
		}

		/// <summary>
		/// Rebuilds the text of the XML source from its byte ranges in car. Each SDO record loads
		/// its segment into xbuf; with a single SDO, everything from its start up to 24 bytes
		/// before the end of fs is loaded. TXF and EMI records write slices of that buffer, and DP
		/// records insert pagenext tags that GetPageBody later splits on. When the next SDO
		/// arrives, the previous buffer is written whole, followed after BIJ by the bytes
		/// GetChosenImg returns. Within segment ABJ, TXF and EMI slices are not written.
		/// </summary>
		public string GetXmlNai(FileStream fs, int kstype)
		{
			System.Text.Encoding	enc		= System.Text.Encoding.GetEncoding("EUC-JP");
			byte[] xbuf = null;
			string lastnai = "";
			int endrdlen = -1;
			WsString yws = new WsString();

			fs.Seek(0, SeekOrigin.Begin);

			int rA = -1;
			int rB = -1;
			int i;
			int lrd = 0;
			int lrdlen = 0;
			PosRec lpRec = null;
			int sdocnt = GetSdoCount();
			for (i = 0; i < car.Count; i++)
			{
				PosRec	pRec = (PosRec)car[i];
				if (pRec.mcmd == "SDO")
				{
					if (xbuf != null)
					{
						if (endrdlen == -1)
						{
							yws.Write(enc.GetString(xbuf));
							if (lastnai == "BIJ")
							{
								byte[] zphotos = GetChosenImg(fs, kstype);
								if(zphotos != null)
								{
									yws.Write(enc.GetString(zphotos));
								}
							}
						}
					}

					if (sdocnt == 1)
					{
						xbuf = ReadXmlByte(fs, pRec.rd, (int)fs.Length - pRec.rd - 24);
					}
					else
					{
						xbuf = ReadXmlByte(fs, pRec.rd, pRec.rd2);
					}
					rA = 0;
					rB = -1;
					lastnai = pRec.scmd;
					lrd = pRec.rd;
					lrdlen = pRec.rd2;
					lpRec = null;
				}
				else if (pRec.mcmd == "TXF")
				{
					// A TXF slice starts at rd1 in the segment buffer, or at 0 for the first text
					// record after the SDO. Its length runs to the next text position from
					// GetNextTextPos. With segment start 1000, TXF rd 1000 and the next EMI at
					// 1200, the first record writes buffer bytes 0 to 200.
					if (lastnai != "ABJ")
					{
						rA = pRec.rd1;
						rB = pRec.rd2;
						int rdx = rB;
						if (lpRec == null)
						{
							// 段落の先頭の文章の場合
							rA = 0;
							rdx += rA;
						}
						// 改ページ越えの場合の補正
						int zr = GetNextTextPos(i + 1,lrd + lrdlen);
						if(zr != -1)
						{
							rdx = zr - rA - pRec.rd;
						}
						yws.Write(enc.GetString(xbuf, rA, rdx));
					}
					lpRec = pRec;
				}
				else if (pRec.mcmd == "EMI")
				{
					if (lastnai != "ABJ")
					{
						// An EMI slice starts at the record's offset within the segment. For the
						// first record after the SDO it starts at 0 instead, and the skipped
						// length rdx is added back. With segment start 1000, EMI at 1200 and the
						// next TXF at 1300 (rd1 0), rA is 0 and rB is 1300 - 1200 + 200 = 300
						// bytes.
						rA = pRec.rd - lrd;
						int rdx = 0;
						if (lpRec == null)
						{
							rdx = rA;
							rA = 0;
						}
						int zr = GetNextPos(i + 1);
						if (zr != -1)
						{
							rB = zr - pRec.rd + rdx;
							yws.Write(enc.GetString(xbuf, rA, rB));
						}
						else
						{
							yws.Write(enc.GetString(xbuf, rA, xbuf.Length - rA));
						}
					}
					lpRec = pRec;
				}
				else if (pRec.mcmd == "DP")
				{
					// Page records carry the number as four digits, so "0002" becomes pagenext
					// page="2".
					int pp = Convert.ToInt32(pRec.scmd);
					yws.Write("<pagenext page=\"" + pp.ToString() + "\"/>");
				}
			}
			string cnv = yws.GetString();
			return cnv;
		}

		/// <summary>
		/// Returns the space-separated tokens after the element name. An attribute value containing
		/// spaces is split across tokens, and GetOpenPath joins them back with single spaces.
		/// </summary>
		public ArrayList GetAttributes(string cmsg)
		{
			ArrayList	dpar = new ArrayList();
			char[]	spc = { ' ' };
			string[] conar = cmsg.Split(spc);
			for(int i = 1;i < conar.Length;i++)
			{
				dpar.Add(conar[i]);
			}
			return dpar;
		}

		/// <summary>
		/// Decides where text resumes after a line break. If the first non-space character before
		/// kpos is '&lt;', the indentation is skipped and that index is returned. If it is other
		/// text, pos is returned so the spaces are kept. If every character is a space, kpos is
		/// returned.
		/// </summary>
		public int GetNotSpace(string xdat, int pos, int kpos)
		{
			for (int i = pos; i < kpos; i++)
			{
				if(xdat[i] != ' ')
				{
					if(xdat[i] == '<')
					{
						return i;
					}
					else
					{
						return pos;
					}
				}
			}

			return kpos;
		}

		/// <summary>
		/// Removes CRLF breaks from the XML text before the page split. Indentation after a break
		/// is dropped only when a tag follows it. At the end each pair of ASCII spaces becomes one
		/// full-width space. So "ab\r\n   &lt;p&gt;" gives "ab&lt;p&gt;", while "ab\r\n  cd" gives
		/// "ab", a full-width space, then "cd".
		/// </summary>
		public string ExBrLine(string xdat)
		{
			WsString values = new WsString();
			int st = 0;
			int kp = 0;
			kp = xdat.IndexOf("\r\n", st);
			while (kp != -1)
			{
				int kp2 = xdat.IndexOf("<", kp);
				if (kp2 > 0)
				{
					values.Write(xdat.Substring(st, kp - st));
					st = GetNotSpace(xdat, kp + 2, kp2);
				}
				else
				{
					values.Write(xdat.Substring(st, kp - st));
					st = kp + 2;
				}
				kp = xdat.IndexOf("\r\n", st);
			}
			values.Write(xdat.Substring(st));
			string allval = values.GetString();
			allval = allval.Replace("  ", "　");
			return allval;
		}

		/// <summary>
		/// End tags for the first Depth open elements, innermost first, matching the tags
		/// GetOpenPath opened.
		/// </summary>
		public string GetClosePath(ArrayList dpar,int Depth)
		{
			string ret = "";
			for (int i = Depth - 1; i > -1; i--)
			{
				DepthRec dpr = (DepthRec)dpar[i];
				ret += "</" + dpr.name + ">";
			}
			return ret;
		}

		/// <summary>
		/// Maps three kind codes to the code whose DTD and XSL are used for them. Every other code
		/// is returned unchanged, in its original case.
		/// </summary>
		public string GetKindDtd(string ks)
		{
			string ret = ks;
			if(ks.ToLower() == "u6")
			{
				ret = "a6";
			}
			else if(ks.ToLower() == "u")
			{
				ret = "a";
			}
			else if(ks.ToLower() == "y9")
			{
				ret = "b9";
			}
			return ret;
		}

		/// <summary>
		/// Gives the value for the kind-of-st16 attribute. It upper-cases the kind and maps eleven
		/// codes to other codes; any other code is returned upper-cased.
		/// </summary>
		public string GetKindSt16(string gks)
		{
			string ret = "";
			string kind = gks.ToUpper();
			if(kind == "B9")
			{
				ret = "B2";
			}
			else if(kind == "BC")
			{
				ret = "B6";
			}
			else if(kind == "Y9")
			{
				ret = "Y2";
			}
			else if(kind == "S")
			{
				ret = "A1";
			}
			else if(kind == "S5")
			{
				ret = "A5";
			}
			else if(kind == "S6")
			{
				ret = "A6";
			}
			else if(kind == "T")
			{
				ret = "A";
			}
			else if(kind == "T5")
			{
				ret = "A5";
			}
			else if(kind == "T6")
			{
				ret = "A6";
			}
			else if(kind == "U9")
			{
				ret = "U";
			}
			else if(kind == "UC")
			{
				ret = "U6";
			}
			else
			{
				ret = kind;
			}

			return ret;
		}

		/// <summary>
		/// Linear search for the transform registered for ks; returns null when none matches. kss
		/// must be at least as long as xsl, and xsl must be set before this runs.
		/// </summary>
		public XslTransform GetXslHandle(string ks)
		{
			for (int i = 0; i < xsl.Length; i++)
			{
				if (kss[i] == ks)
				{
					return xsl[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Returns 1 when the last SDO record in ar is named sdo, meaning a segment of that name is
		/// still running from the previous page. Returns 0 otherwise, or when ar has no SDO record.
		/// </summary>
		public int GetLastRecCheck(ArrayList ar, string sdo)
		{
			for (int i = ar.Count - 1; i > -1; i--)
			{
				PosRec pRec = (PosRec)ar[i];
				if (pRec.mcmd == "SDO")
				{
					if (pRec.scmd == sdo)
					{
						return 1;
					}
					return 0;
				}
			}
			return 0;
		}

		/// <summary>
		/// Renames inline elements to the tag names that the page and text parsers recognise (U,
		/// SP, SB); other names pass through unchanged.
		/// </summary>
		public string ConvertTag(string tag)
		{
			string ret = tag;
			if (tag == "u")
			{
				ret = "U";
			}
			else if (tag == "sup")
			{
				ret = "SP";
			}
			else if (tag == "sub")
			{
				ret = "SB";
			}
			return ret;
		}

		/// <summary>
		/// Rounds an image height to a multiple of 5. With hctype 0 (ptype other than p) and nw 0,
		/// a band-dependent amount is subtracted before rounding down: he 50 gives 45 and he 100
		/// gives 90. With hctype 1 values are rounded up or kept: he 50 gives 50, he 30 gives 30
		/// and he 10 gives 15. With nw 1 only heights above 96 change, in the same way as with nw
		/// 0.
		/// </summary>
		public int CalcHeight(int hctype,int he,int nw)
		{
			int rh = he;
			// nw == 0:行内
			// nw == 1:行外
			if(hctype == 0)
			{
				if(nw == 0)
				{
					if(he > 96)
					{
						rh = ((he - 6) / 5) * 5;
					}
					else if(he > 75)
					{
						rh = ((he - 4) / 5) * 5;
					}
					else if(he > 40)
					{
						rh = ((he - 2) / 5) * 5;
					}
					else if(he > 19)
					{
						rh = ((he - 1) / 5) * 5;
					}
					else
					{
						rh = (he / 5) * 5;
					}
				}
				else
				{
					if(he > 96)
					{
						rh = ((he - 6) / 5) * 5;
					}
				}
			}
			else
			{
				if(nw == 0)
				{
					if(he > 96)
					{
						rh = (he / 5) * 5;
					}
					else if(he > 75)
					{
						rh = (he / 5) * 5;
					}
					else if(he > 40)
					{
						rh = ((he + 3) / 5) * 5;
					}
					else if(he > 19)
					{
						rh = ((he + 4) / 5) * 5;
					}
					else
					{
						rh = ((he / 5) * 5) + 5;
					}
				}
				else
				{
					if(he > 96)
					{
						rh = (he / 5) * 5;
					}
				}
			}

			return rh;
		}

		/// <summary>
		/// Result of CalcWordHeight: the total height, and the text with &lt;BR&gt; inserted at the
		/// computed line ends.
		/// </summary>
		public class CalcWord
		{
			public int	h		= 0;
			public string nai	= "";
			public CalcWord()
			{
			}
		}

		/// <summary>
		/// Wraps text to a box width and returns the height. Each CRLF-separated line is measured
		/// in half-width units. ASCII outside tags counts 1 (an &amp;...; entity counts once, at
		/// its ';'), other characters count 2, and tag text counts 0. A line holds wi * 2 / fs
		/// units, so wi 1600 with fs 40 allows 80 units, or 40 full-width characters. 100 such
		/// characters then take 3 lines, and with rh 50 the height is 150.
		/// </summary>
		public CalcWord CalcWordHeight(string msg, int wi, int fs, int rh)
		{
			CalcWord cw = new CalcWord();
			WsString yws = new WsString();
			msg = msg.Replace("\r\n", "\t");
			string[] conar = msg.Split('\t');
			int max = conar.Length;
			// A trailing CRLF leaves an empty last element, which is not counted as a line.
			if (conar[conar.Length - 1] == "")
			{
				max--;
			}
			int lc;
			int istrn = 0;
			for (int j = 0; j < max; j++)
			{
				char[] ch = conar[j].ToCharArray();
				lc = 1;
				int	i;
				int nn = 0;
				int tfl = 0;	// 1:hankaku	2:zenkaku
				int thflg = 0;
				int thi = 0;
				for(i = 0;i < ch.Length;i++)
				{
					if(ch[i] == '<')
					{
						thflg = 1;
					}
					if(thflg == 0)
					{
						if(ch[i] < 128)
						{
							if (ch[i] == '&')
							{
								thi = 1;
							}
							else if (ch[i] == ';')
							{
								thi = 0;
							}
							if (thi == 0)
							{
								nn++;
							}
							tfl = 1;
						}
						else
						{
							nn += 2;
							tfl = 2;
						}
					}
					if(ch[i] == '>')
					{
						thflg = 0;
					}

					// If the current character pushed the count past the limit, the break goes
					// before it and the new line starts with that character's width. If the
					// character exactly filled the line, the break goes after it. No break is
					// written after the last character of a line.
					if(nn > wi * 2 / fs)
					{
						if(i < ch.Length - 1)
						{
							yws.Write("<BR>");
							lc++;
						}
						nn = tfl;
					}
					yws.Write(ch[i]);
					if(nn >= wi * 2 / fs)
					{
						if(i < ch.Length - 1)
						{
							yws.Write("<BR>");
							lc++;
						}
						nn = 0;
					}
				}
				istrn += lc;
				// CRLFs are written between lines, so the lines stay separate in the output text.
				if(j < conar.Length - 1)
				{
					yws.Write("\r\n");
				}
			}
			cw.h = rh * istrn;
			cw.nai = yws.GetString();
			return cw;
		}

		/// <summary>
		/// Lays out the children of one sdo node as tagged text in ws, moving m_ly down as it goes.
		/// Text, br and inline elements are gathered in ss. An img, a nested sdo or the end of the
		/// node flushes ss as a TXF frame sized by CalcWordHeight. Sizes in the tags are tenths of
		/// the layout values, so w 1600 is written as WI=160 and a height of 150 as HE=015.
		/// </summary>
		public void WriteSgml(	WsString ws, XmlNode pNode, int w, int fs, int rh)
		{
			int i;
			WsString	ss = null;
			for (i = 0; i < pNode.ChildNodes.Count; i++)
			{
				if (pNode.ChildNodes[i].NodeType == XmlNodeType.Text)
				{
					if (ss == null)
					{
						ss = new WsString();
					}
					ss.Write(pNode.ChildNodes[i].OuterXml);
				}
				else if (pNode.ChildNodes[i].NodeType == XmlNodeType.Element)
				{
					if (pNode.ChildNodes[i].Name == "img")
					{
						int type = 0;
						// ptype p selects the variant of CalcHeight that does not shrink heights.
						XmlAttribute attr = pNode.ChildNodes[i].Attributes["ptype"];
						if (attr != null)
						{
							if (attr.Value == "p")
							{
								type = 1;
							}
						}
						ImgAttr iattr = new ImgAttr(pNode.ChildNodes[i]);
						// ih, from the nw 0 variant, moves the cursor down (times 10). iw, from
						// the nw 1 variant, is written as the HE attribute.
						int ih = CalcHeight(type,iattr.he,0);
						int iw = CalcHeight(type,iattr.he,1);

						if (ss != null)
						{
							CalcWord cw = CalcWordHeight(ss.GetString(), w, fs, rh);
							if (fs != 32)
							{
								ws.Write("<TXF FR=0001 HE=" + ((cw.h / 10).ToString("000")) + " WI=" + ((w / 10).ToString("000")) + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
							}
							else
							{
								ws.Write("<TXF FR=0001 HE=" + ((cw.h / 10).ToString("000")) + " WI=" + ((w / 10).ToString("000")) + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + ">");
							}
							ws.Write(cw.nai);
							m_ly += cw.h;
							ss = null;
						}

						ws.Write("<EMI ID=" + iattr.id.ToString("000000") + " HE=" + iw.ToString("000") + " WI=" + iattr.wi.ToString("000") + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + ">");
						m_ly += ih * 10;
					}
					else if (pNode.ChildNodes[i].Name == "br")
					{
						if (ss == null)
						{
							ss = new WsString();
						}
						ss.Write("\r\n");
					}
					else if (pNode.ChildNodes[i].Name == "sdo")
					{
						if (ss != null)
						{
							// x returns to the left margin before the pending text is flushed, so
							// that text is placed at the margin too.
							m_lx = 200;
							CalcWord cw = CalcWordHeight(ss.GetString(), w, fs, rh);
							if (fs != 32)
							{
								ws.Write("<TXF FR=0001 HE=" + ((cw.h / 10).ToString("000")) + " WI=" + ((w / 10).ToString("000")) + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
							}
							else
							{
								ws.Write("<TXF FR=0001 HE=" + ((cw.h / 10).ToString("000")) + " WI=" + ((w / 10).ToString("000")) + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + ">");
							}
							ws.Write(cw.nai);
							m_ly += cw.h;
							ss = null;
						}

						XmlAttribute attr = pNode.ChildNodes[i].Attributes["id"];
						// A nested DRJ node gets the drawing layout. Any other nested sdo is laid
						// out recursively with the same width and font.
						if (attr.Value == "DRJ")
						{
							WriteZumenSgml(ws, pNode.ChildNodes[i], w, fs, rh);
						}
						else
						{
							m_lx = 200;
							WriteSgml(ws, pNode.ChildNodes[i], w, fs, rh);
						}
					}
					else
					{
						if (ss == null)
						{
							ss = new WsString();
						}
						string curtag = ConvertTag(pNode.ChildNodes[i].Name);
						// Inline elements keep their inner XML as it is; only their own names are
						// converted.
						ss.Write("<" + curtag + ">" + pNode.ChildNodes[i].InnerXml + "</" + curtag + ">");
					}
				}
			}
			if (ss != null)
			{
				CalcWord cw = CalcWordHeight(ss.GetString(), w, fs, rh);
				if (fs != 32)
				{
					ws.Write("<TXF FR=0001 HE=" + ((cw.h / 10).ToString("000")) + " WI=" + ((w / 10).ToString("000")) + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
				}
				else
				{
					ws.Write("<TXF FR=0001 HE=" + ((cw.h / 10).ToString("000")) + " WI=" + ((w / 10).ToString("000")) + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + ">");
				}
				ws.Write(cw.nai);
				m_ly += cw.h;
			}
		}

		/// <summary>
		/// Places the drawings of a DRJ node in a grid of two columns and two bands. zsts tracks
		/// the slot: 0 is upper left, 1 is upper right from y 300 at x 1050, 2 is lower left from
		/// ZUDAN, and 3 is lower right from ZUDAN. Each image is preceded by its title as a
		/// one-line TXF frame, and it is also recorded as an EMI record in car.
		/// </summary>
		public void WriteZumenSgml(WsString ws, XmlNode pNode, int w, int fs, int rh)
		{
			ArrayList	imgdat = new ArrayList();
			string		title = "";
			int i;
			int zsts = 0;

			m_lx = 200;

			// If the cursor is already below the top margin, the drawings start directly in the
			// lower band.
			if(m_ly > 300)
			{
				m_ly = ZUDAN;
				zsts = 2;
			}

			for (i = 0; i < pNode.ChildNodes.Count; i++)
			{
				if (pNode.ChildNodes[i].NodeType == XmlNodeType.Text)
				{
					// The latest text node before an img becomes that image's title, so
					// consecutive images with no text between them share a title.
					title = pNode.ChildNodes[i].InnerText;
				}
				else if (pNode.ChildNodes[i].NodeType == XmlNodeType.Element)
				{
					if (pNode.ChildNodes[i].Name == "img")
					{
						ImgAttr iattr = new ImgAttr(pNode.ChildNodes[i]);
						iattr.title = title;
						imgdat.Add(iattr);
					}
				}
			}
			int preView = -1;
			for (i = 0; i < imgdat.Count; i++)
			{
				ImgAttr iattr = (ImgAttr)imgdat[i];
				int ih = CalcHeight(0, iattr.he, 0);
				int istsz = 0;
				TiffItem ti;
				if (img != null)
				{
					ti = img.GetTiffItemById(iattr.id);
					istsz = ti.GetValue(TiffItem.Pcompress);
				}
				if (zsts == 0)
				{
					// While the cursor is still at the top margin the image stays where it is.
					// Otherwise it moves when the image plus 50 would reach ZUDAN. With m_ly 1300
					// and ih 30, 1300 + 300 + 50 = 1650 is not below 1500, so a compression 6
					// image goes to the lower band and any other image goes to the upper right
					// column.
					if (m_ly > 300)
					{
						if (m_ly + ih * 10 + 50 < ZUDAN)
						{
						}
						else
						{
							if (istsz == 6)
							{
								zsts = 2;
								m_lx = 200;
								// The lower band starts at ZUDAN, or lower if the cursor has
								// already passed it.
								if (m_ly <= ZUDAN)
								{
									m_ly = ZUDAN;
								}
							}
							else
							{
								zsts = 1;
								m_lx = 1050;
								m_ly = 300;
							}
						}
					}
				}
				else if (zsts == 1)
				{
					// 中央で
					if (m_ly + ih * 10 + 50 < ZUDAN)
					{
					}
					else
					{
						zsts = 2;
						m_lx = 200;
						m_ly = ZUDAN;
					}
				}
				else if (zsts == 2)
				{
					// In the lower band overflow is tested against ZUDAN1. State 3 has no further
					// move, so later images continue down the right column.
					if (m_ly + ih * 10 + 50 < ZUDAN1)
					{
					}
					else
					{
						zsts = 3;
						m_lx = 1050;
						m_ly = ZUDAN;
					}
				}
				if (fs != 32)
				{
					ws.Write("<TXF FR=0001 HE=" + ((rh / 10).ToString("000")) + " WI=020 LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
				}
				else
				{
					ws.Write("<TXF FR=0001 HE=" + ((rh / 10).ToString("000")) + " WI=020 LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + ">");
				}
				ws.Write(iattr.title);
				m_ly += rh;
				PosRec	pRec2 = new PosRec();
				pRec2.mcmd = "EMI";
				pRec2.scmd = iattr.id.ToString("000000");
				// rd is the writer position before the EMI tag, so the record points at the tag
				// itself.
				pRec2.rd = ws.curPos;
				car.Add(pRec2);
				ws.Write("<EMI ID=" + iattr.id.ToString("000000") + " HE=" + ih.ToString("000") + " WI=" + iattr.wi.ToString("000") + " LX=" + m_lx.ToString("0000") + " LY=" + m_ly.ToString("0000") + ">");
				m_ly += ih * 10;
				preView = istsz;
			}

			// If the drawings stayed in the upper area, the following content is pushed down to
			// ZUDAN so it does not overlap them.
			if (zsts == 0 || zsts == 1)
			{
				m_ly = ZUDAN;
			}
		}

		/// <summary>
		/// Converts one transformed page (a document element with sdo children) into tagged text in
		/// ws and position records in tar. The cursor restarts at x 200, y 300 for each page. A
		/// segment whose name differs from the last SDO in tar opens a new &lt;SDO&gt; tag and
		/// record. A segment with the same name, continuing from the previous page, adds only a
		/// page marker.
		/// </summary>
		public void GetSgmlDataFromDvd(WsString ws, string sgm, int spage, ArrayList tar)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.LoadXml(sgm);

			XmlNode pNode = xmlDoc.SelectSingleNode("document");

			m_ly = 300;
			m_lx = 200;
			for (int i = 0; i < pNode.ChildNodes.Count; i++)
			{
				if (pNode.ChildNodes[i].Name == "sdo")
				{
					XmlAttribute attr = pNode.ChildNodes[i].Attributes["id"];
					if (attr != null)
					{
						if (GetLastRecCheck(tar, attr.Value) == 0)
						{
							// Closes the previous segment's tag and sets its length to end here,
							// before the new segment starts.
							if (lsdo != "")
							{
								ws.Write("</SDO>");
								lsdo = "";
							}
							if(lRec != null)
							{
								if(ws.curPos - lRec.rd > 0)
								{
									lRec.rd2 = ws.curPos - lRec.rd;
								}
							}

							PosRec pRec		= new PosRec();
							pRec.mcmd		= "SDO";
							pRec.scmd		= attr.Value;
							pRec.m_sNode	= pNode.ChildNodes[i];
							tar.Add(pRec);

							pRec.rd			= ws.curPos;
							pRec.rd1		= 0;
							ws.Write("<SDO " + attr.Value + ">");
							lsdo			= attr.Value;
							lRec			= pRec;
							// rd2 first covers only the <SDO> tag. It is extended when the next
							// segment starts or when the page ends.
							pRec.rd2		= ws.curPos - pRec.rd;

							// A page marker is written only when the page number has changed, so
							// several segments on one page share one DP record.
							if (m_page != spage)
							{
								m_page = spage;
								PosRec tpRec = new PosRec();
								tpRec.mcmd	= "DP";
								tpRec.scmd	= m_page.ToString("0000");
								tpRec.rd		= ws.curPos;
								tar.Add(tpRec);
								ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							}

							// BIJ with an iid becomes an RTI block at a fixed position, holding
							// the node's inner XML unchanged. Without an iid it is laid out as
							// text 1700 wide at font 40.
							if (attr.Value == "BIJ")
							{
								XmlAttribute attr2 = pNode.ChildNodes[i].Attributes["iid"];
								if (attr2 != null)
								{
									int iid = Convert.ToInt32(attr2.Value);
									PosRec tpRec = new PosRec();
									tpRec.mcmd		= "RTI";
									tpRec.scmd		= iid.ToString("000000");
									tpRec.rd		= ws.curPos;
									tar.Add(tpRec);
					ws.Write("<RTI ID=" + iid.ToString("000000") + " HE=140 WI=160 LX=0200 LY=0300>");
					ws.Write(pNode.ChildNodes[i].InnerXml);
					ws.Write("</RTI>");
								}
								else
								{
									WriteSgml(ws, pNode.ChildNodes[i], 1700, 40, 50);
								}
							}
							else if (attr.Value == "ABJ")
							{
								XmlAttribute attr2 = pNode.ChildNodes[i].Attributes["iid"];
								// ABJ with an iid is laid out in a narrow column from y 1750, with
								// its image at a fixed position to the right; m_AbjImage records
								// which of the two layouts was used.
								if (attr2 != null)
								{
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws, pNode.ChildNodes[i], 800, 32, 50);
									int iid = Convert.ToInt32(attr2.Value);
									PosRec tpRec = new PosRec();
									tpRec.mcmd		= "EMI";
									tpRec.scmd		= iid.ToString("000000");
									tpRec.rd		= ws.curPos;
									tar.Add(tpRec);
									ws.Write("<EMI ID=" + iid.ToString("000000") + " HE=100 WI=080 LX=1100 LY=1750>");
									m_AbjImage = true;
								}
								else
								{
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
									m_AbjImage = false;
								}
							}
							else if (attr.Value == "CLJ")
							{
								// For kinds b9 and y9 the CLJ text starts at y 1750 on page 1 and
								// at the top margin on other pages. Other kinds keep the cursor
								// where it is.
								if (m_ks == "b9" || m_ks == "y9")
								{
									m_lx = 200;
									if (spage == 1)
									{
										m_ly = 1750;
									}
									else
									{
										m_ly = 300;
									}
									WriteSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
								}
								else
								{
									WriteSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
								}
							}
							else if (attr.Value == "DRJ")
							{
								WriteZumenSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
							}
							else if (attr.Value == "OFJ")
							{
								WriteSgml(ws, pNode.ChildNodes[i], 1700, 32,50);
							}
							else
							{
								m_lx = 200;
								WriteSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
							}
						}
						else
						{
							// A segment continuing from the previous page gets a page marker
							// unconditionally, and its content follows without a new SDO tag. Here
							// ABJ and CLJ get the default text layout.
							m_page = spage;
							PosRec tpRec = new PosRec();
							tpRec.mcmd	= "DP";
							tpRec.scmd	= m_page.ToString("0000");
							tpRec.rd		= ws.curPos;
							tar.Add(tpRec);
							ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							if (attr.Value == "DRJ")
							{
								WriteZumenSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
							}
							else if (attr.Value == "OFJ")
							{
								WriteSgml(ws, pNode.ChildNodes[i], 1700, 32, 50);
							}
							else if (attr.Value == "BIJ")
							{
								XmlAttribute attr2 = pNode.ChildNodes[i].Attributes["iid"];
								if (attr2 != null)
								{
									int iid = Convert.ToInt32(attr2.Value);
									PosRec tpRec1 = new PosRec();
									tpRec1.mcmd		= "RTI";
									tpRec1.scmd		= iid.ToString("000000");
									tpRec1.rd		= ws.curPos;
									tar.Add(tpRec1);
					ws.Write("<RTI ID=" + iid.ToString("000000") + " HE=140 WI=160 LX=0200 LY=0300>");
					ws.Write(pNode.ChildNodes[i].InnerXml);
					ws.Write("</RTI>");
								}
								else
								{
									WriteSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
								}
							}
							else
							{
								WriteSgml(ws, pNode.ChildNodes[i], 1600, 40, 50);
							}
						}
					}
				}
			}
			if(lRec != null)
			{
				// The segment open last is extended to the current end, so the next page's call
				// can extend it again.
				lRec.rd2 = ws.curPos - lRec.rd;
			}
		}

		/// <summary>
		/// Runs the XML pipeline. GetXmlNai rebuilds the text, the pages to keep are chosen, and
		/// ExBrLine and GetPageBody split the text into pages. Each kept page is wrapped in a full
		/// XML document, transformed with the XSL for the kind, and laid out by GetSgmlDataFromDvd.
		/// Output is cut into TxtPosRec chunks of max pages each. totalpage receives the number of
		/// pages found, not the number kept.
		/// </summary>
		public ArrayList GetSgmlStream(FileStream fs, int kstype, string[] sdo, int page, ref string err, int max, ref int totalpage)
		{
			ArrayList ret = new ArrayList();
			string cnv = GetXmlNai(fs, kstype);
			if (cnv != "")
			{
				ArrayList pgDat = null;
				// With a segment list, pgDat collects the page numbers where a chosen segment has
				// content: each DP inside a chosen segment, plus the page already running when a
				// chosen segment starts. For the sequence BIJ, DP 1, CLJ, DP 2, DEJ with sdo
				// {CLJ}, it holds 1 and 2.
				if (sdo != null)
				{
					int lp = -1;
					int readsdo = 0;
					for (int i = 0; i < car.Count; i++)
					{
						PosRec pRec = (PosRec)car[i];
						if (pRec.mcmd == "SDO")
						{
							if (StringUtil.IsAttrs(sdo,pRec.scmd))
							{
								readsdo = 1;
								if (lp != -1)
								{
									if (pgDat == null)
									{
										pgDat = new ArrayList();
									}
									pgDat.Add(lp);
								}
							}
							else
							{
								readsdo = 0;
							}
						}
						else if (pRec.mcmd == "DP")
						{
							lp = Convert.ToInt32(pRec.scmd);
							if (readsdo == 1)
							{
								if (pgDat == null)
								{
									pgDat = new ArrayList();
								}
								pgDat.Add(lp);
							}
						}
					}
				}
				else if(page > -1)
				{
					// Without a list, page selects a single page. With neither a list nor a page,
					// pgDat stays null and every page is kept.
					pgDat = new ArrayList();
					pgDat.Add(page);
				}
				// ここからコンパイル
				car.Clear();
				// From here the output gets fresh offsets, which is why car has just been cleared
				// after its last use above. m_page, lsdo and lRec are reset for the same reason.
				TxtPosRec txtpos = new TxtPosRec();
				m_page = -1;
				lsdo = "";
				lRec = null;
				WsString ws = new WsString(WsString.WS_EUC);
				cnv = ExBrLine(cnv);
				ArrayList bdAr = GetPageBody(cnv);
				totalpage = bdAr.Count;
				int rpc = 0;
				// This local, not the field of the same name, holds the zero-based chosen image.
				int ooy = -1;
				for (int i = 0; i < bdAr.Count; i++)
				{
					// Pages are matched by their position i + 1 in the split, not by the number in
					// their pagenext tag.
					if (pgDat == null || pgDat.IndexOf(i + 1) > -1)
					{
						PageBodyInfo pbi = (PageBodyInfo)bdAr[i];
						XmlDocument ysxmlDoc = new XmlDocument();
						// The page body is wrapped with an XML declaration, a stylesheet
						// instruction, a DOCTYPE whose paths are built from xsldtd and the kind,
						// and a root element that declares the jp prefix used in the queries
						// below.
						string yaccode = "<?xml version=\"1.0\" encoding=\"SHIFT-JIS\" ?>";
						yaccode += "<?xml-stylesheet type=\"text/xsl\" href=\"" + xsldtd + @"\XSL\gat-" + m_ks + ".xsl\" ?>";
						yaccode += "<!DOCTYPE jp-official-gazette PUBLIC \"-//JPO//DTD PUBLISHED PATENT/UTILITY MODEL APPLICATION 1.0//EN\" \"" + xsldtd + @"\DTD\gat-" + GetKindDtd(m_ks) + ".dtd\" []>";
						yaccode += "<jp-official-gazette kind-of-jp=\"" + m_ks.ToUpper() + "\" kind-of-st16=\"" + GetKindSt16(m_ks) + "\" lang=\"ja\" dtd-version=\"1.0\" country=\"JP\" xmlns:jp=\"http://www.jpo.go.jp\">";
						yaccode += pbi.body + "</jp-official-gazette>";
						ysxmlDoc.LoadXml(yaccode);
						XmlNamespaceManager ysnsmgr = new XmlNamespaceManager(ysxmlDoc.NameTable);
						ysnsmgr.AddNamespace("jp", "http://www.jpo.go.jp");
						ysnsmgr.AddNamespace("jpopc", "http://www.jpo.go.jp");
						// The chosen image is set by the first kept page that has one: the img
						// under jp:image-of-chosen-drawing, or else the first figure's img. Its id
						// minus 1 gives a zero-based index.
						if (ooy == -1)
						{
							XmlNode pNode = ysxmlDoc.SelectSingleNode("jp-official-gazette/jp:image-of-chosen-drawing/img",ysnsmgr);
							if (pNode != null)
							{
								XmlAttribute attrib = pNode.Attributes["id"];
								if (attrib != null)
								{
									ooy = Convert.ToInt32(attrib.Value) - 1;
								}
							}
							else
							{
								pNode = ysxmlDoc.SelectSingleNode("jp-official-gazette/drawings/figure[position()=1]/img");
								if (pNode != null)
								{
									XmlAttribute attrib = pNode.Attributes["id"];
									if (attrib != null)
									{
										ooy = Convert.ToInt32(attrib.Value) - 1;
									}
								}
							}
						}

						XslTransform aXslt = GetXslHandle(GetKindDtd(m_ks));
						if (aXslt != null)
						{
							StringWriter strWriterResult = new StringWriter();
							XmlTextWriter xmlWriterResult = new XmlTextWriter(strWriterResult);
							try
							{
								aXslt.Transform(ysxmlDoc, null, xmlWriterResult, null);
								string ysgml = strWriterResult.ToString();
								if (ysgml != "")
								{
									GetSgmlDataFromDvd(ws, ysgml, pbi.page, txtpos.car);
								}
							}
							catch (System.Xml.Xsl.XsltException e)
							{
								// A transform error is reported through err and that page produces
								// no output; other exceptions propagate.
								err = e.Message;
							}
						}
						rpc++;
						// Every max pages the open segment is closed and the chunk is stored.
						// SetSgml passes 999999, so there a single chunk results.
						if (rpc == max)
						{
							if (lsdo != "")
							{
								ws.Write("</SDO>");
								lsdo = "";
							}
							ws.Flush();
							txtpos.ms = ws.GetStream();
							ret.Add(txtpos);
							ws = new WsString(WsString.WS_EUC);
							txtpos = new TxtPosRec();
							rpc = 0;
						}
					}
				}
				if (rpc > 0)
				{
					if (lsdo != "")
					{
						ws.Write("</SDO>");
						lsdo = "";
					}
					ws.Flush();
					txtpos.ms = ws.GetStream();
					ret.Add(txtpos);
				}
				string fid = m_ftitle;
				// Titles longer than 8 characters lose their first two characters in the m_choosen
				// entry.
				if (fid.Length > 8)
				{
					fid = fid.Substring(2);
				}
				m_choosen.Add(m_ks.ToUpper() + "," + fid + "," + ooy.ToString());
			}
			return ret;
		}

		/// <summary>
		/// Divides val by div and formats the result, so 455, 10, "000.0" gives "045.5", using the
		/// current culture's decimal separator.
		/// </summary>
		public string RealToString(int val, int div, string fmt)
		{
			float fval = val;
			fval = fval / div;
			string rs = fval.ToString(fmt);
			return rs;
		}

		/// <summary>
		/// Removes every occurrence of each comma-separated word in delw. An empty delw leaves msg
		/// unchanged.
		/// </summary>
		public string DelWord(string msg,string delw)
		{
			string ret = msg;
			if (delw != "")
			{
				string[] dws = delw.Split(',');
				for (int j = 0; j < dws.Length; j++)
				{
					ret = ret.Replace(dws[j], "");
				}
			}
			return ret;
		}

		public int InChar(char ss,char[] hss)
		{
			for (int j = 0; j < hss.Length; j++)
			{
				if (hss[j] == ss)
				{
					return j;
				}
			}
			return -1;
		}

		/// <summary>
		/// Maps full-width characters to ASCII for one set: flg 0 converts parentheses, 5 converts
		/// digits and the hyphen, and 6 converts Latin letters. s and h are parallel, so position j
		/// in one matches position j in the other. Any other flg returns msg unchanged.
		/// </summary>
		public string ToHankakuFunc(string msg,int flg)
		{
			string ret = msg;
			char[] s = null;
			char[] h = null;
			if (flg == 0)
			{
				s = ("（）").ToCharArray();
				h = ("()").ToCharArray();
			}
			else if (flg == 5)
			{
				s = ("０１２３４５６７８９－").ToCharArray();
				h = ("0123456789-").ToCharArray();
			}
			else if(flg == 6)
			{
				s = ("ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ").ToCharArray();
				h = ("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ").ToCharArray();
			}
			if (s != null)
			{
				char[] ss = msg.ToCharArray();
				for (int i = 0; i < ss.Length; i++)
				{
					int j = InChar(ss[i],s);
					if (j > -1)
					{
						ss[i] = h[j];
					}
				}

				ret = new string(ss);
			}
			return ret;
		}

		/// <summary>
		/// Each marker character in han applies one set: '(' for parentheses, '0' for digits, 'a'
		/// for letters. So "(0" turns "（１２）" into "(12)".
		/// </summary>
		public string ToHankaku(string msg,string han)
		{
			char[] hs = han.ToCharArray();
			for (int i = 0; i < hs.Length; i++)
			{
				if (hs[i] == '(')
				{
					msg = ToHankakuFunc(msg,0);
				}
				else if(hs[i] == '0')
				{
					msg = ToHankakuFunc(msg, 5);
				}
				else if(hs[i] == 'a')
				{
					msg = ToHankakuFunc(msg, 6);
				}
			}
			return msg;
		}

		/// <summary>
		/// When ib is not -1, converts full-width parentheses to ASCII, then appends ib spaces
		/// after every character whose code is above 128 and below 65200. With ib 1, two kanji
		/// followed by A become kanji, space, kanji, space, A.
		/// </summary>
		public string InsertSpace(string msg,int ib)
		{
			string ret = msg;
			if(ib != -1)
			{
				string ss = "";
				for (int j = 0; j < ib; j++)
				{
					ss += " ";
				}
				msg = msg.Replace("（", "(").Replace("）", ")");
				char[] ch = msg.ToCharArray();
				ret = "";
				for (int i = 0; i < ch.Length; i++)
				{
					ret += ch[i];
					if (ch[i] > 128 && ch[i] < 65200)
					{
						ret += ss;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Width at half the font size per encoded byte, so a two-byte character takes one full
		/// font width. "AB" plus one kanji is 4 bytes, so with f 40 the width is 80.
		/// </summary>
		public int CalcWidth(string msg,int f)
		{
			byte[] ch = m_enc.GetBytes(msg);
			return (ch.Length * f / 2);
		}
		/// <summary>
		/// Counts lines for each CRLF-separated line, byte by byte: a new line starts each time the
		/// byte offset times fs / 2 reaches the next multiple of wi. With wi 400 and fs 40, a
		/// 30-byte line breaks at byte 20 and gives 2 lines, so the result is 2 * rh.
		/// </summary>
		public int CalcHeight(string msg, int wi,int fs, int rh)
		{
			msg = msg.Replace("\r\n", "\t");
			string[] conar = msg.Split('\t');
			byte[] ch;
			int	ff;
			int nn;
			int ss;
			int istrn = 0;
			for (int j = 0; j < conar.Length; j++)
			{
				ch = m_enc.GetBytes(conar[j]);
				ss = 1;
				for (ff = 0; ff < ch.Length; ff++)
				{
					nn = (ff * fs / 2);
					if (nn >= wi * ss)
					{
						ss++;
					}
				}
				istrn += ss;
			}
			return rh * istrn;
		}

		/// <summary>
		/// Writes one SGM item as a TXF, LINE or EMI tag, chosen by whether it has a font, thin or
		/// id attribute, checked in that order. Sizes and positions default to 100 when absent. HE
		/// and WI are written in tenths with one decimal, so h 455 is written as 045.5.
		/// </summary>
		public void AddItem(XmlNode tNode,WsString ws)
		{
			// ここでTXF/LINE/EMIわけする
			int zh;
			int zw;
			int lx;
			int ly;
			XmlAttribute attr = tNode.Attributes["font"];
			if(attr != null)
			{
				int font = Convert.ToInt32(attr.Value);
				zh = XmlUtil.GetAttributeInt(tNode, "h", 100);
				zw = XmlUtil.GetAttributeInt(tNode, "w", 100);
				lx = XmlUtil.GetAttributeInt(tNode, "x", 100);
				ly = XmlUtil.GetAttributeInt(tNode, "y", 100);
				// y -2 places the item at the lowest y reached so far. Inside a dans, m_sy
				// overrides y so the items stack.
				if (ly == -2)
				{
					ly = m_my;
				}
				if (m_sy != -1)
				{
					ly = m_sy;
				}
				lx = lx + m_sx;
				int ib = XmlUtil.GetAttributeInt(tNode, "ib", -1);
				string delw = XmlUtil.GetAttributeText(tNode, "delw", "");
				// The text is cleaned in a fixed order: listed words are removed, then full-width
				// characters become ASCII, then spacing is inserted. The width and height below
				// are measured on the result.
				string nai = DelWord(tNode.InnerText,delw);
				string han = XmlUtil.GetAttributeText(tNode, "han", "");
				nai = ToHankaku(nai,han);
				nai = InsertSpace(nai,ib);
				// ここから補正
				if (zw == 0)
				{
					zw = CalcWidth(nai,font);
				}
				// A zero h is computed as the line count times rh; a zero w, just above, is
				// computed from the byte count.
				if (zh == 0)
				{
					int rh = XmlUtil.GetAttributeInt(tNode, "rh", -1);
					zh = CalcHeight(nai,zw, font, rh);
				}
				// TXFデータを作る
				ws.Write("<TXF FR=0001 HE=" + RealToString(zh, 10, "000.0") + " WI=" + RealToString(zw, 10, "000.0") + " LX=" + lx.ToString("0000") + " LY=" + ly.ToString("0000") + " font=" + font.ToString() + ">");
				ws.Write(nai);
				// Stacked items move the running y down by their height, so the next item starts
				// below.
				if(m_sy != -1)
				{
					m_sy += zh;
				}
			}
			else
			{
				attr = tNode.Attributes["thin"];
				if(attr != null)
				{
					zw = XmlUtil.GetAttributeInt(tNode, "w", 100);
					lx = XmlUtil.GetAttributeInt(tNode, "x", 100);
					ly = XmlUtil.GetAttributeInt(tNode, "y", 100);
					int	spn = XmlUtil.GetAttributeInt(tNode, "type", 0);
					ws.Write("<LINE LX=" + lx.ToString("0000") + " LY=" + ly.ToString("0000") + " WI=" + RealToString(zw, 10, "000.0") + " THIN=" + attr.Value + " TYPE=" + spn.ToString() + ">");
				}
				else
				{
					attr	= tNode.Attributes["id"];
					if(attr != null)
					{
						int id	= Convert.ToInt32(attr.Value);
						zh = XmlUtil.GetAttributeInt(tNode, "h", 100);
						zw = XmlUtil.GetAttributeInt(tNode, "w", 100);
						lx = XmlUtil.GetAttributeInt(tNode, "x", 100);
						// Images are shifted only when m_sx is positive, unlike text items.
						if (m_sx > 0)
						{
							lx = lx + m_sx;
						}
						ly = XmlUtil.GetAttributeInt(tNode, "y", 100);
						if (m_sy != -1)
						{
							ly = m_sy;
						}
						// 画像データを作る
						ws.Write("<EMI ID=" + id.ToString("000000") + " HE=" + RealToString(zh, 10, "000.0") + " WI=" + RealToString(zw, 10, "000.0") + " LX=" + lx.ToString("0000") + " LY=" + ly.ToString("0000") + ">");
						if (m_sy != -1)
						{
							m_sy += zh;
						}
					}
				}
			}
		}

		/// <summary>
		/// Adds only the item children of one cell; other child elements are ignored.
		/// </summary>
		public void ItemDan(XmlNode pNode,WsString ws)
		{
			for(int i = 0;i < pNode.ChildNodes.Count;i++)
			{
				if(pNode.ChildNodes[i].Name == "item")
				{
					AddItem(pNode.ChildNodes[i],ws);
				}
			}
		}

		/// <summary>
		/// Lays out the children of a dans node as a grid of cells. Each child's items are stacked
		/// from y, dxw moves the next cell to the right, and after dx cells the row wraps to the
		/// lowest y of the last cell. When dx is absent, dxw stays 0 and cnt never equals dx, so
		/// every cell starts at the same x and y. fixh gives a row height, checked against 2600
		/// before a row starts; a row that does not fit gets a new page marker and y 200.
		/// </summary>
		public void ItemDans(XmlNode pNode,WsString ws)
		{
			int i;
			int y = XmlUtil.GetAttributeInt(pNode, "y", -1);
			if(y == -1)
			{
				y = m_my;
			}
			int fixh = XmlUtil.GetAttributeInt(pNode, "fixh", -1);
			int dxw = 0;
			int cnt = 0;
			int dx = XmlUtil.GetAttributeInt(pNode, "dx", -1);
			if (dx > -1)
			{
				dxw = XmlUtil.GetAttributeInt(pNode, "dxw", -1);
			}
			if (fixh != -1)
			{
				if (y + fixh > 2600)
				{
					m_page++;
					PosRec tpRec	= new PosRec();
					tpRec.mcmd		= "DP";
					tpRec.scmd		= m_page.ToString("0000");
					car.Add(tpRec);
					ws.Write("<DP N=" + m_page.ToString("0000") + ">");
					y = 200;
				}
			}
			for (i = 0; i < pNode.ChildNodes.Count; i++)
			{
				if (fixh != -1)
				{
					if(cnt == dx)
					{
						m_sx = 0;
						cnt = 0;
						y = m_sy;
						if (y + fixh > 2600)
						{
							m_page++;
							PosRec tpRec	= new PosRec();
							tpRec.mcmd		= "DP";
							tpRec.scmd		= m_page.ToString("0000");
							car.Add(tpRec);
							ws.Write("<DP N=" + m_page.ToString("0000") + ">");
							y = 200;
						}
					}
				}
				m_sy = y;
				ItemDan(pNode.ChildNodes[i], ws);
				// m_my keeps the deepest point reached, which a later dans without y starts from.
				if (m_my < m_sy)
				{
					m_my = m_sy;
				}
				if(dxw > -1)
				{
					m_sx += dxw;
					cnt++;
					// Without fixh the row wraps right after it fills, except after the last cell.
					// A new page starts only when the end of the row is already past 2600.
					if(fixh == -1)
					{
						if(i < pNode.ChildNodes.Count - 1)
						{
							if(cnt == dx)
							{
								m_sx = 0;
								cnt = 0;
								y = m_sy;
								if (y > 2600)
								{
									m_page++;
									PosRec tpRec	= new PosRec();
									tpRec.mcmd		= "DP";
									tpRec.scmd		= m_page.ToString("0000");
									car.Add(tpRec);
									ws.Write("<DP N=" + m_page.ToString("0000") + ">");
									y = 200;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Wraps one segment's items in SDO tags; dans children go through the grid layout.
		/// </summary>
		public void AddItems(XmlNode pNode,WsString ws,string sdo)
		{
			ws.Write("<SDO " + sdo + ">");
			for (int i = 0; i < pNode.ChildNodes.Count; i++)
			{
				if (pNode.ChildNodes[i].Name == "item")
				{
					AddItem(pNode.ChildNodes[i], ws);
				}
				else if (pNode.ChildNodes[i].Name == "dans")
				{
					ItemDans(pNode.ChildNodes[i], ws);
				}
			}
			ws.Write("</SDO>");
		}

		/// <summary>
		/// Builds positions for the SGM format. It reads the text from the start tag onward,
		/// removes CRLFs, and makes IMAGE, PART-DESIGN and ATTORNEY-RIGHT start tags self-closing
		/// so the fragment parses as XML. The result is transformed with the XSL for m_ks. The sdo
		/// elements of the output are then laid out with AddItems into m_nai, while SDO and DP
		/// records go into car.
		/// </summary>
		public void GetPosInfoPVer2()
		{
			string ysgml = m_su.ReadFileString(m_txtfs);
			string st = "<DES-GAZ>";
			if (m_ks == "dgc")
			{
				st = "<COR-DES-GAZ>";
			}
			int si = ysgml.IndexOf(st);
			if (si > -1)
			{
				WsString yyy = new WsString();
				XmlDocument xmlDoc = new XmlDocument();
				ysgml = ysgml.Substring(si);
				ysgml = ysgml.Replace("\r\n", "");
				int i;
				int j;
				i = 0;
				i = ysgml.IndexOf("<IMAGE ");
				while (i > -1)
				{
					j = ysgml.IndexOf(">", i);
					if (j > -1)
					{
						// Inserting '/' before '>' turns <IMAGE id="1"> into <IMAGE id="1"/>. The
						// search then resumes from the inserted slash.
						ysgml = ysgml.Insert(j, "/");
						i = j;
					}
					i = ysgml.IndexOf("<IMAGE ", i);
				}
				i = 0;
				i = ysgml.IndexOf("<PART-DESIGN ");
				while (i > -1)
				{
					j = ysgml.IndexOf(">", i);
					if (j > -1)
					{
						ysgml = ysgml.Insert(j, "/");
						i = j;
					}
					i = ysgml.IndexOf("<PART-DESIGN ", i);
				}
				i = 0;
				i = ysgml.IndexOf("<ATTORNEY-RIGHT ");
				while (i > -1)
				{
					j = ysgml.IndexOf(">", i);
					if (j > -1)
					{
						ysgml = ysgml.Insert(j, "/");
						i = j;
					}
					i = ysgml.IndexOf("<ATTORNEY-RIGHT ", i);
				}
				xmlDoc.LoadXml(ysgml);

				XslTransform aXslt = GetXslHandle(m_ks);
				StringWriter strWriterResult = new StringWriter();
				XmlTextWriter xmlWriterResult = new XmlTextWriter(strWriterResult);
				try
				{
					aXslt.Transform(xmlDoc, null, xmlWriterResult, null);
					yyy.Write(strWriterResult.ToString());
				}
				catch (System.Xml.Xsl.XsltException)
				{
				}
				// A transform error above is swallowed, which leaves yyy empty for the load below.
				string	sgml = yyy.GetString();
				yyy = new WsString();
				m_sdoc = new XmlDocument();
				m_sdoc.LoadXml(sgml);

				XmlNode pNode = m_sdoc.SelectSingleNode("document");
				m_page = -1;
				for (int k = 0; k < pNode.ChildNodes.Count; k++)
				{
					if (pNode.ChildNodes[k].Name == "sdo")
					{
						XmlAttribute attr = pNode.ChildNodes[k].Attributes["id"];
						if (attr != null)
						{
							PosRec pRec		= new PosRec();
							pRec.mcmd		= "SDO";
							pRec.scmd		= attr.Value;
							pRec.m_sNode	= pNode.ChildNodes[k];
							car.Add(pRec);
							// rd is taken before the first page marker is written, so the first
							// segment's range includes that DP tag.
							pRec.rd			= yyy.curPos;
							pRec.rd1		= 0;
							if (m_page == -1)
							{
								m_page = 1;
								PosRec tpRec = new PosRec();
								tpRec.mcmd		= "DP";
								tpRec.scmd		= m_page.ToString("0000");
								car.Add(tpRec);
								yyy.Write("<DP N=" + m_page.ToString("0000") + ">");
							}
							AddItems(pNode.ChildNodes[k],yyy,attr.Value);
							pRec.rd2		 = yyy.curPos - pRec.rd;
							// An npage attribute forces a page marker after the segment, so the
							// next segment starts on a new page.
							attr = pNode.ChildNodes[k].Attributes["npage"];
							if(attr != null)
							{
								m_page++;
								PosRec tpRec = new PosRec();
								tpRec.mcmd		= "DP";
								tpRec.scmd		= m_page.ToString("0000");
								car.Add(tpRec);
								yyy.Write("<DP N=" + m_page.ToString("0000") + ">");
							}
						}
					}
				}
				m_nai = yyy.GetString();
			}
		}

		/// <summary>
		/// Returns the latest record in car whose type equals gtype, scanning from the end, or null
		/// if there is none.
		/// </summary>
		public PosRec GetLastPosRec(ArrayList car, int gtype)
		{
			for (int i = car.Count - 1; i > -1; i--)
			{
				PosRec pRec = (PosRec)car[i];
				if (pRec.type == gtype)
				{
					return pRec;
				}
			}
			return null;
		}

		/// <param name="offset">オフセット</param>
		/// <param name="origin">シーク位置</param>
		///  0 : テキストデータ
		///  1 : 画像データ
		///  2 : 位置データ
		/// <param name="type"></param>
		/// <returns></returns>
		public long Seek(long offset, System.IO.SeekOrigin origin,int type)
		{
			// Positions one section's stream. For separate files, types 0 and 2 use the memory
			// streams when present. In the container the section base is 12, 12 + m_txtlen, or 12
			// + m_txtlen + m_imglen. Begin adds that base and subtracts it from the result, so
			// with m_txtlen 5000 a Begin seek of 10 for type 1 moves to 5022 and returns 10. For
			// separate files an unknown type returns -1.
			long ret = -1;
			if (m_doctype == 0)
			{
				switch (type)
				{
					case 0:
						if (m_txtms != null)
						{
							ret = m_txtms.Seek(offset, origin);
						}
						else
						{
							ret = m_txtfs.Seek(offset, origin);
						}
						break;
					case 1:
						ret = m_imgfs.Seek(offset, origin);
						break;
					case 2:
						if (m_posms != null)
						{
							ret = m_posms.Seek(offset, origin);
						}
						else
						{
							ret = m_posfs.Seek(offset, origin);
						}
						break;
				}
			}
			else
			{
				int off = 0;
				if (type == 0)
				{
					off = 12;
				}
				else if(type == 1)
				{
					off = 12 + m_txtlen;
				}
				else if (type == 2)
				{
					off = 12 + m_txtlen + m_imglen;
				}

				if (origin == System.IO.SeekOrigin.Begin)
				{
					// 先頭からoffset分移動したストリームの位置(current)を返す
					ret = m_fs.Seek(offset + off, origin) - off;
				}
				else if (origin == System.IO.SeekOrigin.Current)
				{
					ret = m_fs.Seek(offset, origin) - off;
				}
				else if (origin == System.IO.SeekOrigin.End)
				{
					ret = m_fs.Seek(offset, origin);
				}
			}
			return ret;
		}

		/// <summary>
		/// Reads one byte at a time from text offset pos and returns the text up to and including
		/// the first '&gt;'.
		/// </summary>
		public string ReadEnd(int pos)
		{
			string ret = "";
			byte[] buf = new byte[1];
			Seek(pos, System.IO.SeekOrigin.Begin, 0);

			int fin = 0;
			while (fin == 0)
			{
				Read(buf, 0, 1, 0);
				ret += m_enc.GetString(buf);
				if (buf[0] == '>')
				{
					fin = 1;
				}
			}
			return ret;
		}

		/// <summary>
		/// Read命令
		/// </summary>
		/// <param name="buf">受けトリバッファ</param>
		/// <param name="offset">受けトリバッファのオフセット</param>
		/// <param name="count">受けトリバイト数</param>
		/// <param name="type">受けトリファイル</param>
		///  0 : テキストデータ
		///  1 : 画像データ
		///  2 : 位置データ
		/// <returns></returns>
		public int Read(byte[] buf, int offset, int count, int type)
		{
			// Reads from the section's stream. In the container every section shares m_fs, so a
			// read continues wherever the last Seek of any type left it; callers therefore Seek
			// first.
			int ret = -1;
			if (m_doctype == 0)
			{
				switch (type)
				{
					case 0:
						if (m_txtms != null)
						{
							ret = m_txtms.Read(buf, offset, count);
						}
						else
						{
							ret = m_txtfs.Read(buf, offset, count);
						}
						break;
					case 1:
						ret = m_imgfs.Read(buf, offset, count);
						break;
					case 2:
						if (m_posms != null)
						{
							ret = m_posms.Read(buf, offset, count);
						}
						else
						{
							ret = m_posfs.Read(buf, offset, count);
						}
						break;
				}
			}
			else
			{
				ret = m_fs.Read(buf, offset, count);
			}
			return ret;
		}
		
		/// <summary>
		/// Parses the position section into car. TXT and container records are 14 bytes and XML
		/// records are 34 bytes; reading stops at the first short read. Records come from m_posms
		/// when it exists, otherwise through Read with type 2. Only the container path seeks to the
		/// section start first.
		/// </summary>
		public void GetPosInfoPVerOther()
		{
			string dat = "";
			int i;
			int cur;
			if (m_posms != null)
			{
				if (m_pver == 0)
				{
					// TXTのバイト数
					cur = m_txtlen;

					// 読み取りバッファ
					byte[] buf = new byte[14];
					i = -1;
					// 最初
					int jj = m_posms.Read(buf, 0, 14);

					// 最後まで
					while (jj == 14)
					{
						// For 14-byte records, each type-1 record's rd2 first runs to the end of
						// the text, then is trimmed when the next type-1 record arrives. Type-1
						// records at 0, 800 and 2000 with m_txtlen 2600 get lengths 800, 1200 and
						// 600.
						PosRec pRec = new PosRec(buf, ref dat);
						if (pRec.type == 1)
						{
							// 最初のレコードでないときは一個前のレコードに長さを記録する
							if (i != -1)
							{
								PosRec lpRec = GetLastPosRec(car, 1);
								if (lpRec != null)
								{
									lpRec.rd2	= pRec.rd - lpRec.rd;
								}
							}
							else
							{
								// ここは属性とデータの境目
								i = pRec.rd;
							}

							pRec.rd2 = cur - pRec.rd;
						}
						car.Add(pRec);

						// 次
						jj = m_posms.Read(buf, 0, 14);
					}
				}
				else
				{
					// 読み取りバッファ
					byte[] buf = new byte[34];

					string sdo = "";
					// 最初
					int jj = m_posms.Read(buf, 0, 34);
					// 最後まで

					while (jj == 34)
					{
						PosRec pRec = new PosRec(buf, ref dat);
						if (pRec.mcmd == "SDO")
						{
							sdo = pRec.scmd;
						}
						if (sdo == "ABJ" || sdo == "SRJ")
						{
							car.Add(pRec);
						}
						else
						{
							car.Add(pRec);
						}

						// 次
						jj = m_posms.Read(buf, 0, 34);
					}
				}
			}
			else
			{
				if (m_doctype == 0)
				{
					if (m_pver == 0)
					{
						// TXTのバイト数
						cur = m_txtlen;

						// 読み取りバッファ
						byte[] buf = new byte[14];
						i = -1;
						// 最初
						int jj = Read(buf, 0, 14,2);

						// 最後まで
						while (jj == 14)
						{
							PosRec pRec = new PosRec(buf, ref dat);
							// Same length rule for type-1 records as for the memory stream above.
							if (pRec.type == 1)
							{
								// 最初のレコードでないときは一個前のレコードに長さを記録する
								if (i != -1)
								{
									PosRec lpRec = GetLastPosRec(car, 1);
									if (lpRec != null)
									{
										lpRec.rd2 = pRec.rd - lpRec.rd;
									}
								}
								else
								{
									// ここは属性とデータの境目
									i = pRec.rd;
								}

								pRec.rd2 = cur - pRec.rd;
							}
							car.Add(pRec);

							// 次
							jj = Read(buf, 0, 14, 2);
						}
					}
					else
					{
						// 読み取りバッファ
						byte[] buf = new byte[34];

						string sdo = "";
						// 最初
						int jj = Read(buf, 0, 34, 2);
						// 最後まで

						while (jj == 34)
						{
							PosRec pRec = new PosRec(buf, ref dat);
							if (pRec.mcmd == "SDO")
							{
								sdo = pRec.scmd;
							}
							if (sdo == "ABJ" || sdo == "SRJ")
							{
								car.Add(pRec);
							}
							else
							{
								car.Add(pRec);
							}
							// 次
							jj = Read(buf, 0, 34, 2);
						}
					}
				}
				else if (m_doctype == 1)
				{
					Seek(0, SeekOrigin.Begin, 2);
					// TXTのバイト数
					cur = m_txtlen;

					// 読み取りバッファ
					byte[] buf = new byte[14];
					i = -1;
					// 最初
					int jj = Read(buf, 0, 14, 2);

					// 最後まで
					while (jj == 14)
					{
						PosRec pRec = new PosRec(buf, ref dat);
						// Same length rule again, reading the container's position section.
						if (pRec.type == 1)
						{
							// 最初のレコードでないときは一個前のレコードに長さを記録する
							if (i != -1)
							{
								PosRec lpRec = GetLastPosRec(car, 1);
								if (lpRec != null)
								{
									lpRec.rd2 = pRec.rd - lpRec.rd;
								}
							}
							else
							{
								// ここは属性とデータの境目
								i = pRec.rd;
							}

							pRec.rd2 = cur - pRec.rd;
						}
						car.Add(pRec);

						// 次
						jj = Read(buf, 0, 14, 2);
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds car from scratch. Returns false without parsing when no kind code was found in
		/// the path.
		/// </summary>
		public bool GetPosInfo()
		{
			car.Clear();
			if (m_ks != "")
			{
				if (m_pver == 2)
				{
					GetPosInfoPVer2();
				}
				else
				{
					GetPosInfoPVerOther();
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Opens the image index: over the image file from offset 0 for separate files, or over the
		/// container starting after the header and text (12 + m_txtlen). img becomes null when its
		/// Open fails.
		/// </summary>
		public void OpenImageFile()
		{
			if (m_doctype == 0)
			{
				img = new ImgFile();
				img.m_headlen = 0;
				img.m_datalen = m_imglen;
				if(!img.Open(m_imgfs, img.TIFF))
				{
					img = null;
				}
			}
			else if (m_doctype == 1)
			{
				img = new ImgFile();
				img.m_headlen = m_headlen + m_txtlen;
				img.m_datalen = m_imglen;
				if (!img.Open(m_fs, img.TIFF))
				{
					img = null;
				}
			}
		}

		/// <summary>
		/// Reads one image's bytes from whichever stream holds the images; null when no index is
		/// open.
		/// </summary>
		public byte[] GetTiffData(TiffItem ti)
		{
			byte[] imgdat = null;
			if (img != null)
			{
				if (m_doctype == 0)
				{
					imgdat = img.GetTiffData(m_imgfs, ti);
				}
				else
				{
					imgdat = img.GetTiffData(m_fs, ti);
				}
			}
			return imgdat;
		}

		/// <summary>
		/// Returns one image as a standalone stream. Compression 4 is rewrapped in a single-image
		/// TIFF built in memory, compression 6 is decoded as a Bitmap and saved as BMP, and other
		/// values give null. img must be open, since GetDataPos is called on it first.
		/// </summary>
		public MemoryStream GetImageOne(TiffItem ti)
		{
			int brow = img.GetDataPos();
			MemoryStream ms = null;
			int[] imgSize = new int[2];

			int	stsz	 = ti.GetValue(TiffItem.Pcompress);
			if (stsz == 4)
			{
				ImgFile img2 = new ImgFile();
				TiffItem ti2 = ImgFile.CopyTiffItem(ti);
				byte[] imgdat = GetTiffData(ti);
				imgSize[0] = ti.GetValue(TiffItem.Pw);
				imgSize[1] = ti.GetValue(TiffItem.Ph);
				brow = img2.AddTiffItem(ti2, imgdat, 4, imgSize[0], imgSize[1], brow);
				ms = img2.SaveMemory();
				return ms;
			}
			else if (stsz == 6)
			{
				byte[] imgdat = GetTiffData(ti);
				MemoryStream ii = new MemoryStream(imgdat);
				System.Drawing.Bitmap pimage = new System.Drawing.Bitmap(ii);
				ms = new MemoryStream();
				pimage.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
				
				return ms;
			}
			return null;
		}

		/// <summary>
		/// A null list selects every segment.
		/// </summary>
		public bool IsSdo(string[] sdos, string sdo)
		{
			if (sdos == null) return true;
			for(int i = 0 ; i < sdos.Length; i++)
			{
				if (sdos[i] == sdo)
				{
					return true;
				}
			}
			return false;
		}

		// セグメント名を指定してそのデータをPOSから取り出す
		public ArrayList GetSdoPosRec(string[] sdo)
		{
			// Returns the SDO records of the selected segments together with the RTI records that
			// follow them inside those segments, in car order.
			ArrayList	pcar = new ArrayList();
			int	flg = 0;
			int i;
			for (i = 0; i < car.Count; i++)
			{
				PosRec	pRec = (PosRec) car[i];
				if(pRec.mcmd == "SDO")
				{
					if(IsSdo(sdo,pRec.scmd))
					{
						pcar.Add(pRec);
						flg = 1;
					}
					else
					{
						flg = 0;
					}
				}
				else if(pRec.mcmd == "RTI")
				{
					// 選択図の中のSDOのものだけ
					if(flg == 1)
					{
						pcar.Add(pRec);
					}
				}
			}

			return pcar;
		}

		// 選択図No. がどの画像であったか
		public int GetChoosenImageNo()
		{
			// Finds the zero-based chosen image for the TXT format from m_posbuf (14-byte records:
			// a 4-character command, a 6-character name or id, and a 4-byte offset) and m_sgmlbuf.
			// Parsing stops at the first page marker above 1. If the ABJ text ends with an EMI tag
			// just before its last six characters (the length of "</SDO>"), that tag's ID minus 1
			// is used. Otherwise the first DRJ image is used, and failing that -1.
			int ret = -1;
			int pos = 0;
			int abjimg = -1;
			int chimg = -1;
			int imgstno = -1;
			string cmd = "";
			string tcmd = "";
			string cmds1 = "";
			int sonai1 = -1;
			int sonai2 = -1;
			char[] del = " ".ToCharArray();

			while (pos < m_posbuf[0].Length)
			{
				cmd = ByteFunc.SubString(m_posbuf[0], pos, 4);
				pos += 4;
				cmd = cmd.TrimEnd(del);
				if (cmd == "SDO")
				{
					// tcmd keeps the name of the last segment, so the EMI records below are
					// attributed to the segment they sit in.
					tcmd = ByteFunc.SubString(m_posbuf[0], pos, 6);
					pos += 6;
				}
				else
				{
					cmds1 = ByteFunc.SubString(m_posbuf[0], pos, 6);
					pos += 6;
				}
				int data = ByteFunc.SubInt(m_posbuf[0], pos);
				pos += 4;
				tcmd = tcmd.TrimEnd(del);
				if (cmd == "SDO")
				{
					if (tcmd == "ABJ")
					{
						sonai1 = data;
					}
					else if (tcmd == "CLJ")
					{
						sonai2 = data;
					}
				}
				else if (cmd == "EMI")
				{
					if (tcmd == "ABJ")
					{
						if (abjimg == -1)
						{
							abjimg = Convert.ToInt32(cmds1) - 1;
						}
					}
					else if (tcmd == "DRJ")
					{
						if (chimg == -1)
						{
							chimg = Convert.ToInt32(cmds1) - 1;
						}
					}
				}
				else if (cmd == "DP")
				{
					int ipg = Convert.ToInt32(cmds1);
					if (ipg > 1)
					{
						pos = m_posbuf[0].Length;
					}
				}
			}
			if (sonai1 > -1 && sonai2 > -1)
			{
				string cs = m_enc.GetString(m_sgmlbuf[0], sonai1, sonai2 - sonai1);
				if (cs.Substring(cs.Length - 7, 1) == ">")
				{
					// 最終EMIタグを特定する
					pos = cs.LastIndexOf("<", cs.Length - 7);
					string xcs = cs.Substring(pos, cs.Length - 6 - pos);
					if (xcs.IndexOf("<EMI ") == 0)
					{
						int iid = m_su.GetTagValInt(xcs, "ID", -1);
						if (iid > -1)
						{
							imgstno = iid - 1;
						}
					}
				}
			}
			if (imgstno > -1)
			{
				ret = imgstno;
			}
			else
			{
				if (chimg > -1)
				{
					ret = chimg;
				}
			}
			return ret;
		}

		/// <summary>
		/// Serializes the SDO, DP, RTI and EMI records from tar into 14-byte records: the command
		/// padded with spaces to 4 bytes, the name padded to 6 bytes, and the offset as an int at
		/// byte 10. TXF records are left out. The stream is rewound so it can be read from the
		/// start.
		/// </summary>
		public MemoryStream GetPosMem(string[] sdo, ArrayList tar, int flg, ref string err)
		{
			// タイプ類、ID数値、絶対位置 固定長14バイト
			// 出力バッファ
			byte[] buf = new byte[100];
			MemoryStream ms = new MemoryStream();
			for (int i = 0; i < tar.Count; i++)
			{
				PosRec pRec = (PosRec)tar[i];

				if (pRec.mcmd == "SDO" || pRec.mcmd == "DP" || pRec.mcmd == "RTI" || pRec.mcmd == "EMI")
				{
					// バッファに今回のデータを書き込み
					ByteFunc.SetString(pRec.mcmd, buf, 0, 4, 0x20); 
					ByteFunc.SetString(pRec.scmd, buf, 4, 6, 0x20);
					ByteFunc.SetInt(pRec.rd, buf, 10);
					ms.Write(buf, 0, 14);
				}
			}
			ms.Flush();
			ms.Seek(0, SeekOrigin.Begin);
			return ms;
		}

		// 全XMLをMemory Streamにする
		// TXTポジション情報
		// POSポジション情報
		// 選択図
		// 画像POSポジション情報
		public int GetSgmlMem(string[] sdo, int page, int kstype, int flg, ref string err,int max)
		{
			// Prepares in-memory text and positions for the selected segments, and does nothing
			// when none exists. TXT: the whole file and the serialized car go to
			// m_sgmlbuf/m_posbuf, and the chosen image is recorded. XML: only the first chunk from
			// GetSgmlStream is kept; its stream and records replace m_txtms, m_posms and car, and
			// the page total is returned. SGM: m_nai becomes m_txtms. The result is -1 except for
			// the XML form.
			int tp = -1;
			
			m_sgmlbuf	= null;
			m_posbuf		= null;

			ArrayList pgc = GetSdoPosRec(sdo);
			if (pgc.Count > 0)
			{
				if (m_pver == 0)
				{
					if (m_txtfs != null)
					{
						m_txtfs.Seek(0, SeekOrigin.Begin);
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[m_txtfs.Length];
						m_txtfs.Read(m_sgmlbuf[0], 0, (int)m_txtfs.Length);
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosMem(sdo, car, flg, ref err).ToArray();
						int cgn = GetChoosenImageNo();
						m_choosen.Add(m_ks.ToUpper() + "," + m_ftitle + "," + cgn.ToString());
					}
				}
				// SDO指定でStreamにする。
				else if (m_pver == 1)
				{
					ArrayList ms = GetSgmlStream(m_txtfs, kstype, sdo, page, ref err, max, ref tp);
					if (ms.Count > 0)
					{
						TxtPosRec extpos = (TxtPosRec)ms[0];
						m_txtms	= extpos.ms;
						m_txtlen	= (int)extpos.ms.Length;
						// テキストのメモリストリームをMemoryStreamに変換する
						m_posms = GetPosMem(sdo, extpos.car, flg,ref err);
						m_poslen	= (int)m_posms.Length;
						car = extpos.car;
					}
				}
				else if (m_pver == 2)
				{
					byte[] nbuf = m_enc.GetBytes(m_nai);
					m_txtms = new MemoryStream(nbuf);
					if (m_txtms != null)
					{
						// テキストのメモリストリームをMemoryStreamに変換する
						m_posms = GetPosMem(sdo, car, flg,ref err);
						m_poslen	= (int)m_posms.Length;
					}
				}
			}
			return tp;
		}

		/// <summary>
		/// Entry point after Open. For the XML form it installs the kind list, transforms and DTD
		/// folder (a null argument keeps the current value), then parses positions, opens images
		/// and regenerates the text as one chunk, returning the page total. Other forms only parse
		/// positions and open images, and return -1.
		/// </summary>
		public int SetSgml(int kstype, string[] lkss,XslTransform[] lxsl,string lxsldtd, string[] sdo, int page)
		{
			int tp = -1;
			if (m_pver == 1)
			{
				if (lkss != null)
				{
					kss = lkss;
				}
				if (lxsl != null)
				{
					xsl = lxsl;
				}
				if (lxsldtd != null)
				{
					xsldtd = lxsldtd;
				}

				if (GetPosInfo())
				{
					string err		= "";
					// 画像を開く
					OpenImageFile();
					tp = GetSgmlMem(sdo, page, kstype, 0, ref err, 999999);
				}
			}
			else
			{
				if (GetPosInfo())
				{
					// 画像を開く
					OpenImageFile();
				}
			}
			return tp;
		}

		/// <summary>
		/// Font size fs, line height fh and gkan, with defaults 32, 50 and 18, plus Danraku, which
		/// stays -1 unless a rule sets 0 or 1.
		/// </summary>
		public class FontSizeHeight
		{
			public int fs;
			public int fh;
			public int gkan;
			public int Danraku = -1;
			public FontSizeHeight()
			{
				fs = 32;
				fh = 50;
				gkan = 18;
				Danraku = -1;
			}
		}

		/// <summary>
		/// Starts from the given values and applies rules by format, page, kind and segment. pver 0
		/// with orgpver 0 changes only pages above 1: CLJ, DEJ, EDJ and AMJ set Danraku 0. For
		/// kinds t and s, every segment except BIJ, ABJ and OFJ becomes 40/85/45 with Danraku 0
		/// raised to 1; for u and u9 only DEJ does. Page 2, kind t, CLJ therefore gives 40/85/45
		/// with Danraku 1. Other pver values return the inputs with Danraku -1.
		/// </summary>
		public FontSizeHeight GetFontSizeByKsPage(int page,int fs,int fh,int gkan,string sdo,int pver,int orgpver)
		{
			FontSizeHeight fsh = new FontSizeHeight();
			fsh.fs = fs;
			fsh.fh = fh;
			fsh.gkan = gkan;
			if (pver == 0)
			{
				if (orgpver == 0)
				{
					if (page > 1)
					{
						if (sdo == "CLJ" || sdo == "DEJ" || sdo == "EDJ" || sdo == "AMJ")
						{
							fsh.Danraku = 0;
						}
						if (m_ks.ToLower() == "t" || m_ks.ToLower() == "s")
						{
							if (sdo != "BIJ" && sdo != "ABJ" && sdo != "OFJ")
							{
								fsh.fs = 40;
								fsh.fh = 85;
								fsh.gkan = 45;
								if(fsh.Danraku == 0)
								{
									fsh.Danraku = 1;
								}
							}
						}
						else if (m_ks.ToLower() == "u" || m_ks.ToLower() == "u9")
						{
							if (sdo == "DEJ")
							{
								fsh.fs = 40;
								fsh.fh = 85;
								fsh.gkan = 45;
								if (fsh.Danraku == 0)
								{
									fsh.Danraku = 1;
								}
							}
						}
					}
				}
				else if (orgpver == 1)
				{
					// For orgpver 1, and for pver 1 below, the listed segments set Danraku 1.
					// Lower-case "abj" (when m_chooseimg is 1) and "ofj" are reset to 32/50/18.
					if (sdo == "CLJ" || sdo == "DEJ" || sdo == "EDJ")
					{
						fsh.Danraku = 1;
					}
					if(sdo == "abj")
					{
						if (m_chooseimg == 1)
						{
							fsh.fs = 32;
							fsh.fh = 50;
							fsh.gkan = 18;
						}
					}
					else if (sdo == "ofj")
					{
						fsh.fs = 32;
						fsh.fh = 50;
						fsh.gkan = 18;
					}
				}
			}
			else if (pver == 1)
			{
				if (sdo == "BIJ" || sdo == "CLJ" || sdo == "DEJ" || sdo == "EDJ")
				{
					fsh.Danraku = 1;
				}
				if(sdo == "abj")
				{
					if (m_chooseimg == 1)
					{
						fsh.fs = 32;
						fsh.fh = 50;
						fsh.gkan = 18;
					}
				}
				else if (sdo == "ofj")
				{
					fsh.fs = 32;
					fsh.fh = 50;
					fsh.gkan = 18;
				}
			}
			return fsh;
		}

		/// <summary>
		/// Turns the text gathered in ws into one DivRec per character and adds di to the page.
		/// ASCII characters get half the font size and others the full size. Because records map
		/// one-to-one to characters, SetColor can index them by character offset. Nothing happens
		/// when ws or di is null; otherwise pr must be set.
		/// </summary>
		public void AddTxf(PageRec pr,WsString ws,DivItem di)
		{
			if (ws != null)
			{
				if (di != null)
				{
					string ss = ws.GetString();
					char[] chs = ss.ToCharArray();
					int lx = di.x;
					int ly = di.y;
					for (int i = 0; i < chs.Length; i++)
					{
						if (chs[i] < 128)
						{
							DivRec dr = new DivRec();
							dr.m_ss = "" + chs[i];
							dr.m_x = di.x;
							dr.m_fs = (di.fs / 2);
							lx += di.fs / 2;
							dr.m_y = ly;
							di.m_recs.Add(dr);
						}
						else
						{
							DivRec dr = new DivRec();
							dr.m_ss = "" + chs[i];
							dr.m_x = di.x;
							dr.m_fs = (di.fs);
							lx += di.fs;
							dr.m_y = ly;
							di.m_recs.Add(dr);
						}
					}
					pr.par.Add(di);
				}
			}
		}

		/// <summary>
		/// Tag ids count from 1 while the image index counts from 0, so id 1 is item 0. Returns
		/// null when no image index is open.
		/// </summary>
		public TiffItem		GetTiffItem(int id)
		{
			TiffItem ti = null;
			if (img != null)
			{
				ti = img.GetTiffItem(id - 1);
			}
			return ti;
		}

		/// <summary>
		/// Builds the page items used for PDF output from the selected segments. Each selected
		/// segment's text is read from rd + rd1 for rd2 bytes, trailing NULs are dropped, and its
		/// tags are scanned. DP starts a new PageRec when the number changes, TXF starts a text
		/// item, RTI starts an image item whose inner text is collected until /RTI, EMI adds a
		/// standalone image unless inside an RTI, LINE adds a line item, and other tags are copied
		/// into the text. Pending text is finished through AddTxf whenever a new item begins.
		/// </summary>
		public ArrayList GetPageItemsFunc(string[] sdo)
		{
			ArrayList par = new ArrayList();
			PageRec pr = null;
			// Current page number, set by DP tags in selected segments and by DP records of
			// skipped segments, so items are filed under the page already running.
			int sts = -1;
			DivItem di = null;
			WsString ws = null;
			string sgml = "";
			int	istags = 0;
			int isdata = 0;
			string pmsdo = "";
			int fpos = -1;

			for (int i = 0; i < car.Count; i++)
			{
				PosRec pRec = (PosRec)car[i];
				if (pRec.mcmd == "SDO")
				{
					if (IsSdo(sdo, pRec.scmd))
					{
						byte[] buf = new byte[pRec.rd2];
						Seek(pRec.rd + pRec.rd1, SeekOrigin.Begin, 0);
						Read(buf, 0, pRec.rd2, 0);
						fpos = pRec.rd + pRec.rd1;
						string txt = m_enc.GetString(buf);
						char[] spc = { '\0' };
						txt = txt.TrimEnd(spc);
						if(txt != "")
						{
							istags = 0;
							sgml = "";
							char[] chs = txt.ToCharArray();

							int fpos2 = 0;
							for (int j = 0; j < chs.Length; j++)
							{
								if (chs[j] == '<')
								{
									istags = 1;
								}
								else if (chs[j] == '>')
								{
									// タグ
									string[] conar = sgml.Split(' ');
									if (conar[0] == "SDO" || conar[0] == "/SDO")
									{
									}
									else if (conar[0] == "DP")
									{
										AddTxf(pr, ws, di);
										di = null;
										int pno = m_su.GetTagValInt(sgml, "N" , -1);
										if (sts != pno)
										{
											pr = new PageRec();
											par.Add(pr);
											sts = pno;
										}
										pr.page = pno;
									}
									else if (conar[0] == "RTI")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.page = sts;
											par.Add(pr);
										}

										AddTxf(pr, ws, di);
										di			= new DivItem();
										di.type		= 1;
										di.id		= m_su.GetTagValInt(sgml, "ID", -1);
										di.h		= (int)Math.Floor(m_su.GetTagValReal(sgml, "HE",-1) * 10);
										di.w		= (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
										di.x		= m_su.GetTagValInt(sgml, "LX", -1);
										di.y		= m_su.GetTagValInt(sgml, "LY", -1);
										di.sdo		= pRec.scmd;
										di.page		= sts;
										di.ti		= GetTiffItem(di.id);
										// fpos2 is the offset of this tag's '>' from the segment
										// start, so fpos gives that position as a text-section
										// offset.
										di.fpos		= fpos + fpos2;
										isdata		= 1;

										ws			= new WsString();
									}
									else if (conar[0] == "/RTI")
									{
										AddTxf(pr, ws, di);
										di = null;
										isdata = 0;
									}
									else if (conar[0] == "TXF")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.page = sts;
											par.Add(pr);
										}

										AddTxf(pr, ws, di);
										di			= new DivItem();
										di.h		= (int)Math.Floor(m_su.GetTagValReal(sgml, "HE", -1) * 10);
										di.w		= (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
										di.x		= m_su.GetTagValInt(sgml, "LX", -1);
										di.y		= m_su.GetTagValInt(sgml, "LY", -1);
										di.fs		= m_su.GetTagValInt(sgml, "font", -1);
										di.sdo		= pRec.scmd;
										di.page		= sts;
										di.fpos		= fpos + fpos2;
										ws			= new WsString();
									}
									else if (conar[0] == "EMI")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.page = sts;
											par.Add(pr);
										}

										AddTxf(pr, ws, di);
										if (isdata == 0)
										{
											di = new DivItem();
											di.type = 1;
											di.id = m_su.GetTagValInt(sgml, "ID", -1);
											di.h = (int)Math.Floor(m_su.GetTagValReal(sgml, "HE", -1) * 10);
											di.w = (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
											di.x = m_su.GetTagValInt(sgml, "LX", -1);
											di.y = m_su.GetTagValInt(sgml, "LY", -1);
											di.fs = m_su.GetTagValInt(sgml, "font", -1);
											di.sdo = pRec.scmd;
											di.page = sts;
											di.ti = GetTiffItem(di.id);
											di.fpos = fpos + fpos2;
											pr.par.Add(di);
										}

										di = null;
										ws = new WsString();
									}
									else if (conar[0] == "LINE")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.page = sts;
											par.Add(pr);
										}

										AddTxf(pr, ws, di);
										di = new DivItem();
										di.type = 2;
										di.w = (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
										di.x = m_su.GetTagValInt(sgml, "LX", -1);
										di.y = m_su.GetTagValInt(sgml, "LY", -1);
										// For LINE items the THIN value is kept in fs and TYPE in
										// h; PrintPagePdf draws h lines of thickness fs.
										di.fs = m_su.GetTagValInt(sgml, "THIN", -1);
										di.h = m_su.GetTagValInt(sgml, "TYPE", -1);
										di.sdo = pRec.scmd;
										di.page = sts;
										di.fpos = fpos + fpos2;
										ws = new WsString();
									}
									else
									{
										if (ws != null)
										{
											ws.Write("<" + sgml + ">");
										}
									}
									sgml = "";
									istags = 0;
								}
								else
								{
									if (istags == 1)
									{
										sgml += chs[j];
									}
									else
									{
										if (ws != null)
										{
											ws.Write(chs[j]);
										}
									}
								}
								// The offset advances by one for each ASCII character and by two
								// for any other, so the count follows byte offsets for one- and
								// two-byte characters.
								if (chs[j] < 128)
								{
									fpos2++;
								}
								else
								{
									fpos2 += 2;
								}
							}
							AddTxf(pr, ws, di);
							di = null;
						}
					}
					pmsdo = pRec.scmd;
				}
				else if (pRec.mcmd == "DP")
				{
					// A DP record outside the selection still updates the page number and ends the
					// current page, so the next selected content starts a new PageRec.
					if (!IsSdo(sdo, pmsdo))
					{
						sts = Convert.ToInt32(pRec.scmd);
						if (pr != null)
						{
							pr = null;
						}
					}
				}
			}
			return par;
		}

		public System.Collections.ArrayList GetPageItems(string[] sdo)
		{
			System.Collections.ArrayList er	= GetPageItemsFunc(sdo);
			return er;
		}

		/// <summary>
		/// Reads a tag's geometry. HE and WI are in tenths, so HE=045.5 becomes 455 (floor of the
		/// value times 10). flg 0 reads ID into id, and any other flg reads FR.
		/// </summary>
		public void GetTagValue(string tag, int flg, ref int id, ref int he, ref int wi, ref int lx, ref int ly,ref int fs)
		{
			if (flg == 0)
			{
				id = m_su.GetTagValInt(tag, "ID", -1);
			}
			else
			{
				id = m_su.GetTagValInt(tag, "FR", -1);
			}
			he = (int)Math.Floor(m_su.GetTagValReal(tag, "HE", -1) * 10);
			wi = (int)Math.Floor(m_su.GetTagValReal(tag, "WI", -1) * 10);
			lx = m_su.GetTagValInt(tag, "LX", -1);
			ly = m_su.GetTagValInt(tag, "LY", -1);
			fs = m_su.GetTagValInt(tag, "font", -1);
		}

		/// <summary>
		/// These three methods build the Item element form of a layout item, one child element per
		/// field, with the same names that DocPageItem reads back.
		/// </summary>
		public XmlNode CreateTXFNode(XmlDocument doc,string sgml,int fr, int he, int wi, int lx, int ly, int fs,int fh)
		{
			XmlNode pNode = doc.CreateNode(XmlNodeType.Element, "Item", "");
			XmlUtil.SetInnerText(pNode, "Type", "TXF");
			XmlUtil.SetInnerInt(pNode, "FR", fr);
			XmlUtil.SetInnerInt(pNode, "H", he);
			XmlUtil.SetInnerInt(pNode, "W", wi);
			XmlUtil.SetInnerInt(pNode, "X", lx);
			XmlUtil.SetInnerInt(pNode, "Y", ly);
			XmlUtil.SetInnerInt(pNode, "Font", fs);
			XmlUtil.SetInnerInt(pNode, "FH", fh);
			XmlUtil.SetInnerText(pNode, "Text", sgml);
			return pNode;
		}

		public XmlNode CreateRTINode(XmlDocument doc,string sgml, int id, int he, int wi, int lx, int ly)
		{
			XmlNode pNode = doc.CreateNode(XmlNodeType.Element, "Item", "");
			XmlUtil.SetInnerText(pNode, "Type", "RTI");
			XmlUtil.SetInnerInt(pNode, "ID", id);
			XmlUtil.SetInnerInt(pNode, "H", he);
			XmlUtil.SetInnerInt(pNode, "W", wi);
			XmlUtil.SetInnerInt(pNode, "X", lx);
			XmlUtil.SetInnerInt(pNode, "Y", ly);
			XmlUtil.SetInnerText(pNode, "Text", sgml);
			return pNode;
		}

		public XmlNode CreateEMINode(XmlDocument doc,int id, int he, int wi, int lx, int ly)
		{
			XmlNode pNode = doc.CreateNode(XmlNodeType.Element, "Item", "");
			XmlUtil.SetInnerText(pNode, "Type", "EMI");
			XmlUtil.SetInnerInt(pNode, "ID", id);
			XmlUtil.SetInnerInt(pNode, "H", he);
			XmlUtil.SetInnerInt(pNode, "W", wi);
			XmlUtil.SetInnerInt(pNode, "X", lx);
			XmlUtil.SetInnerInt(pNode, "Y", ly);
			return pNode;
		}

		/// <summary>
		/// Returns the first record at or after index i whose command is in tag, or null when there
		/// is none.
		/// </summary>
		public PosRec GetNextRec(string[] tag,int i)
		{
			for (; i < car.Count; i++)
			{
				PosRec pRec = (PosRec)car[i];
				if (StringUtil.IsAttrs(tag, pRec.mcmd))
				{
					return pRec;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads one page's text span and adds its items to dpr. cmdflg 0 reads from pRec up to the
		/// next SDO or DP record, 1 reads pRec.rd2 bytes, and other values read up to the next DP.
		/// With no later record the span ends at m_txtlen. Inline tags stay in the text, TXF starts
		/// a frame, RTI and EMI add images with their TIFF sizes, and any other tag ends the
		/// pending frame.
		/// </summary>
		public void AddPageRec(DocPageRec dpr,PosRec pRec,int getpage,int i,int fs,int fh,int gkan,string cursdo,int cmdflg
			,int orgpver)
		{
			dpr.Page = getpage;
			byte[] buf = null;
			if (cmdflg == 0)
			{
				PosRec npRec = GetNextRec(("SDO,DP").Split(','), i + 1);
				int tlen = 0;
				if (npRec != null)
				{
					tlen = npRec.rd - pRec.rd;
				}
				else
				{
					tlen = m_txtlen - pRec.rd;
				}
				buf = new byte[tlen];
				Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
				Read(buf, 0, tlen, 0);
			}
			else if (cmdflg == 1)
			{
				buf = new byte[pRec.rd2];
				Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
				Read(buf, 0, pRec.rd2, 0);
			}
			else
			{
				PosRec npRec = GetNextRec(("DP").Split(','), i + 1);
				int tlen = 0;
				if (npRec != null)
				{
					tlen = npRec.rd - pRec.rd;
				}
				else
				{
					tlen = m_txtlen - pRec.rd;
				}
				buf = new byte[tlen];
				Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
				Read(buf, 0, tlen, 0);
			}
			string sgml = m_enc.GetString(buf);
			string tag = "";
			int	istags = 0;
			int	istxf = 0;
			string ptgr = "";
			int rd = -1;
			int rdlen = -1;
			int rd2 = -1;
			int rdlen2 = -1;
			// GetTagValue fills these in the order id, HE, WI, LX, LY, font, so rdlen holds the
			// height, rdlen2 the width, yw the x and ah the y.
			int yw = -1;
			int ah = -1;
			int fsy = -1;
			int imgpcomp = -1;
			int imgpah = -1;
			int imgpagh = -1;
			char[] chs = sgml.ToCharArray();
			for (int j = 0; j < chs.Length; j++)
			{
				if (chs[j] == '<')
				{
					tag = "";
					istags = 1;
				}
				else if (chs[j] == '>')
				{
					string[] conar = tag.Split(' ');
					if ( conar[0] == "BR" ||
						conar[0] == "SB" ||conar[0] == "/SB" ||	conar[0] == "SP" ||conar[0] == "/SP" ||
						conar[0] == "U" ||conar[0] == "/U" ||conar[0] == "HAN" ||conar[0] == "/HAN" ||
						conar[0] == "GAI"||
						conar[0] == "a" ||conar[0] == "/a" ||conar[0] == "b" ||conar[0] == "/b" ||
						conar[0] == "i" ||conar[0] == "/i" )
					{
						ptgr = ptgr + "<" + tag + ">";
					}
					else if (conar[0] == "RTI")
					{
						if (istxf == 1)
						{
							FontSizeHeight ffh = GetFontSizeByKsPage(i, fs, fh, gkan, cursdo, -1, orgpver);
							int ffs = ffh.fs;
							// A font attribute on the TXF tag overrides the size from the rules.
							// dpr.Danraku takes the value from the last frame flushed.
							if(fsy != -1)
							{
								ffs = fsy;
							}
							dpr.Danraku = ffh.Danraku;
							DocPageItem dpiz = new DocPageItem("TXF", ptgr, rd2, -1, rdlen, rdlen2, yw, ah, -1, -1, -1, ffs,ffh.fh);
							dpr.Items.Add(dpiz);
							ptgr = "";
							istxf = 0;
						}
						GetTagValue(tag, 0, ref rd, ref rdlen, ref rdlen2, ref yw, ref ah,ref fsy);
						TiffItem ti = GetTiffItem(rd);
						imgpcomp = ti.GetValue(TiffItem.Pcompress);
						imgpah = ti.GetValue(TiffItem.Pw);
						imgpagh = ti.GetValue(TiffItem.Ph);
					}
					else if (conar[0] == "/RTI")
					{
						DocPageItem dpiz = new DocPageItem("RTI", ptgr, -1,rd, rdlen, rdlen2,yw,ah,imgpah,imgpagh,imgpcomp,32,50);
						dpr.Items.Add(dpiz);
						ptgr = "";
					}
					else if (conar[0] == "TXF")
					{
						if (istxf == 1)
						{
							FontSizeHeight ffh = GetFontSizeByKsPage(i, fs, fh, gkan, cursdo, 0, orgpver);
							int ffs = ffh.fs;
							if (fsy != -1)
							{
								ffs = fsy;
							}
							dpr.Danraku = ffh.Danraku;
							DocPageItem dpiz = new DocPageItem("TXF", ptgr, rd2, -1, rdlen, rdlen2, yw, ah, -1, -1, -1,ffs ,ffh.fh);
							dpr.Items.Add(dpiz);
							ptgr = "";
							istxf = 0;
						}
						istxf = 1;
						GetTagValue(tag, 1, ref rd2, ref rdlen, ref rdlen2, ref yw, ref ah,ref fsy);
					}
					else if (conar[0] == "EMI")
					{
						DocPageItem dpiz = null;
						if (istxf == 1)
						{
							FontSizeHeight ffh = GetFontSizeByKsPage(i, fs, fh, gkan, cursdo, m_pver, orgpver);
							int ffs = ffh.fs;
							if (fsy != -1)
							{
								ffs = fsy;
							}
							dpr.Danraku = ffh.Danraku;
							dpiz = new DocPageItem("TXF", ptgr, rd2, -1, rdlen, rdlen2, yw, ah, -1, -1, -1, ffs, ffh.fh);
							dpr.Items.Add(dpiz);
							ptgr = "";
							istxf = 0;
						}
						GetTagValue(tag, 0, ref rd, ref rdlen, ref rdlen2, ref yw, ref ah,ref fsy);
						TiffItem ti = GetTiffItem(rd);
						// An EMI whose image is not in the index adds no item.
						if (ti != null)
						{
							imgpcomp = ti.GetValue(TiffItem.Pcompress);
							imgpah = ti.GetValue(TiffItem.Pw);
							imgpagh = ti.GetValue(TiffItem.Ph);
							dpiz =
								new DocPageItem("EMI", ptgr, -1, rd, rdlen, rdlen2,
									yw, ah, imgpah, imgpagh, imgpcomp, 32, 50);
							dpr.Items.Add(dpiz);
						}
					}
					else
					{
						if (istxf == 1)
						{
							FontSizeHeight ffh = GetFontSizeByKsPage(i, fs, fh, gkan, cursdo, 0, orgpver);
							int ffs = ffh.fs;
							if (fsy != -1)
							{
								ffs = fsy;
							}
							dpr.Danraku = ffh.Danraku;
							DocPageItem dpiz = new DocPageItem("TXF", ptgr, rd2, -1, rdlen, rdlen2, yw, ah, -1, -1,-1,ffs,ffh.fh);
							dpr.Items.Add(dpiz);
							ptgr = "";
							istxf = 0;
						}
					}
					istags = 0;
				}
				else
				{
					if (istags == 1)
					{
						tag += chs[j];
					}
					else
					{
						ptgr += chs[j];
					}
				}
			}
			if (istxf == 1)
			{
				// and fontsize
				FontSizeHeight ffh = GetFontSizeByKsPage(i, fs, fh, gkan, cursdo,m_pver, orgpver);
				int ffs = ffh.fs;
				if (fsy != -1)
				{
					ffs = fsy;
				}
				dpr.Danraku = ffh.Danraku;
				DocPageItem dpiz = new DocPageItem("TXF", ptgr, rd2, -1, rdlen, rdlen2, yw, ah, -1, -1, -1, ffs,ffh.fh);
				dpr.Items.Add(dpiz);
				ptgr = "";
				istxf = 0;
			}
		}

		/// <summary>
		/// True when the next record is a page marker exactly 9 bytes after this SDO record, the
		/// length of a tag such as "&lt;SDO BIJ&gt;". That means the segment starts right at a page
		/// marker.
		/// </summary>
		public bool IsNextPageSdo(PosRec pRec,int i)
		{
			if (i + 1 < car.Count)
			{
				PosRec pRecPost = (PosRec)car[i + 1];
				if (pRecPost.mcmd == "DP")
				{
					if (pRec.rd + 9 == pRecPost.rd)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Collects the items of page getpage. Without a segment list every DP record counts as a
		/// page, and its span runs to the next DP. With a list, pages are counted only at DP
		/// records inside selected segments, and a selected segment starting mid-page is added to
		/// the page that holds it. TotalPage is totalpage when given, otherwise the number of pages
		/// counted.
		/// </summary>
		public DocPageInfo GetDocPageInfo(string[] sdo,int getpage,int fs,int fh,int gkan,int orgpver,int totalpage)
		{
			DocPageInfo dpi = new DocPageInfo();
			DocPageRec dpr = null;
			string cursdo	= "";
			int i;
			int j;
			int	ipage = 0;
			// For the XML form ipage starts at getpage - 1, so the first page counted is taken as
			// the requested page.
			if(m_pver == 1)
			{
				if(getpage != -1)
				{
					ipage = getpage - 1;
				}
			}
			dpi.Page		= getpage;
			dpi.Pver		= m_pver;
			dpi.OrgPver		= orgpver;
			int set			= 0;

			if (sdo == null)
			{
				for (i = 0; i < car.Count; i++)
				{
					PosRec pRec = (PosRec)car[i];
					if (pRec.mcmd == "SDO")
					{
						cursdo = pRec.scmd;
					}
					else if (pRec.mcmd == "DP")
					{
						if (IsSdo(sdo, cursdo))
						{
							ipage++;

							if (ipage == getpage)
							{
								dpr = new DocPageRec();
								dpr.Sdo = cursdo;
								AddPageRec(dpr, pRec, getpage, i, fs, fh, gkan, cursdo, -1, orgpver);
								dpi.Pages.Add(dpr);
							}
						}
						else
						{
							set = 0;
						}
					}
				}
			}
			else
			{
				PosRec pRec = null;
				for (i = 0; i < car.Count; i++)
				{
					pRec = (PosRec)car[i];
					if (pRec.mcmd == "SDO")
					{
						cursdo = pRec.scmd;
						pRec = pRec.Clone();
					}
					else if (pRec.mcmd == "DP")
					{
						dpr = null;
						int isptr;
						if (IsSdo(sdo, cursdo))
						{
							isptr = 0;
							if (dpr == null)
							{
								dpr = new DocPageRec();
								ipage++;
								isptr = 1;
							}
							if (ipage == getpage)
							{
								AddPageRec(dpr, pRec, getpage, i, fs, fh, gkan, cursdo, 0, orgpver);
								if (isptr == 1)
								{
									dpi.Pages.Add(dpr);
								}
							}
						}
						// Looks ahead to the next DP. Selected segments that start inside this
						// page, rather than right at a page marker, add their text to the same
						// page. The outer loop then resumes just before that DP.
						for (j = 1; i + j < car.Count; j++)
						{
							PosRec pRectmp = (PosRec)car[i + j];
							if (pRectmp.mcmd == "DP")
							{
								i = i + j - 1;
								j = car.Count;
							}
							else if (pRectmp.mcmd == "SDO")
							{
								cursdo = pRectmp.scmd;
								pRec = pRectmp.Clone();
								if (!IsNextPageSdo(pRectmp, i + j))
								{
									if (IsSdo(sdo, cursdo))
									{
										isptr = 0;
										// When the page's own segment was not selected, dpr is
										// still null here, so a selected segment starting mid-page
										// counts as a new page.
										if (dpr == null)
										{
											dpr = new DocPageRec();
											ipage++;
											isptr = 1;
										}
										if (ipage == getpage)
										{
											AddPageRec(dpr, pRectmp, getpage, i + j, fs, fh, gkan, cursdo, 0, orgpver);
											if (isptr == 1)
											{
												dpi.Pages.Add(dpr);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			if(totalpage != -1)
			{
				dpi.TotalPage	= totalpage;
			}
			else
			{
				dpi.TotalPage	= ipage;
			}
			return dpi;
		}

		public string GetPageXml(string[] sdo,int getpage, int fs, int fh, int gkan, int orgpver)
		{
			string ret = "";
			DocPageInfo dpi = GetDocPageInfo(sdo,getpage,fs,fh,gkan,orgpver,-1);
			if (dpi != null)
			{
				ret = dpi.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Splits each selected segment into text, RTI and EMI items for the XML summary. BR is
		/// dropped, inline tags stay in the text, and TXF tags only separate text items. Image
		/// items carry their tag size (in tenths, times 10) and the TIFF pixel size when the image
		/// is indexed.
		/// </summary>
		public DocSdoInfo GetDocSdoInfo(string[] sdo)
		{
			DocSdoInfo dsi = new DocSdoInfo();
			for (int i = 0; i < car.Count; i++)
			{
				PosRec pRec = (PosRec)car[i];
				if (pRec.mcmd == "SDO")
				{
					if (IsSdo(sdo, pRec.scmd))
					{
						DocSdoRec dsr = new DocSdoRec();
						dsr.Sdo = pRec.scmd;
						byte[] buff = new byte[pRec.rd2];
						Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
						Read(buff, 0, pRec.rd2, 0);
						string sgml = m_enc.GetString(buff);
						string tag = "";
						int	istags = 0;
						int	istxf = 0;
						int	rd;
						int yw, ah, imgpah, imgpagh;
						rd = -1;
						yw = -1;
						ah = -1;
						imgpah = -1;
						imgpagh = -1;
						string ptgr = "";
						char[] chs = sgml.ToCharArray();
						for (int j = 0; j < chs.Length; j++)
						{
							if (chs[j] == '<')
							{
								tag = "";
								istags = 1;
							}
							else if (chs[j] == '>')
							{
								string[] conar = tag.Split(' ');
								if (conar[0] == "BR")
								{
								}
								else if (conar[0] == "SB" || conar[0] == "/SB" ||
									conar[0] == "SP" || conar[0] == "/SP" ||
									conar[0] == "U" || conar[0] == "/U" ||
									conar[0] == "HAN" || conar[0] == "/HAN" ||
									conar[0] == "GAI" ||
									conar[0] == "a" || conar[0] == "/a" ||
									conar[0] == "b" || conar[0] == "/b" ||
									conar[0] == "i" || conar[0] == "/i")
								{
									ptgr = ptgr + "<" + tag + ">";
								}
								else if (conar[0] == "RTI")
								{
									if (istxf == 1)
									{
										DocSdoItem ddi = new DocSdoItem();
										ddi.Type = "TXF";
										ddi.Text = ptgr;
										dsr.Items.Add(ddi);
										ptgr = "";
										istxf = 0;
									}
									yw  = (int)Math.Floor(m_su.GetTagValReal(tag, "WI", -1) * 10);
									ah  = (int)Math.Floor(m_su.GetTagValReal(tag, "HE", -1) * 10);
									rd = m_su.GetTagValInt(tag, "ID", -1);
									TiffItem ti = GetTiffItem(rd);
									if (ti != null)
									{
										imgpah = ti.GetValue(TiffItem.Pw);
										imgpagh = ti.GetValue(TiffItem.Ph);
									}
								}
								else if (conar[0] == "/RTI")
								{
									DocSdoItem ddi = new DocSdoItem();
									ddi.Type = "RTI";
									ddi.Text = ptgr;
									ddi.W = yw;
									ddi.H = ah;
									ddi.Pw = imgpah;
									ddi.Ph = imgpagh;
									dsr.Items.Add(ddi);
									ptgr = "";
								}
								else if (conar[0] == "TXF")
								{
									if (istxf == 1)
									{
										DocSdoItem ddi = new DocSdoItem();
										ddi.Type = "TXF";
										ddi.Text = ptgr;
										dsr.Items.Add(ddi);
										ptgr = "";
										istxf = 0;
									}
									istxf = 1; 
								}
								else if (conar[0] == "EMI")
								{
									DocSdoItem ddi = null;
									if (istxf == 1)
									{
										ddi = new DocSdoItem();
										ddi.Type = "TXF";
										ddi.Text = ptgr;
										dsr.Items.Add(ddi);
										ptgr = "";
										istxf = 0;
									}
									rd = m_su.GetTagValInt(tag, "ID", -1);
									ddi = new DocSdoItem();
									ddi.Type = "EMI";
									ddi.ID = rd;
									ddi.W = (int)Math.Floor(m_su.GetTagValReal(tag, "WI", -1) * 10);
									ddi.H = (int)Math.Floor(m_su.GetTagValReal(tag, "HE", -1) * 10);
									TiffItem ti = GetTiffItem(rd);
									if (ti != null)
									{
										ddi.Pw = ti.GetValue(TiffItem.Pw);
										ddi.Ph = ti.GetValue(TiffItem.Ph);
										ddi.Pcompress = ti.GetValue(TiffItem.Pcompress);
									}
									dsr.Items.Add(ddi);
								}
								istags = 0;
							}
							else
							{
								if (istags == 1)
								{
									tag += chs[j];
								}
								else
								{
									ptgr += chs[j];
								}
							}
						}
						if (istxf == 1)
						{
							DocSdoItem ddi = new DocSdoItem();
							ddi.Type = "TXF";
							ddi.Text = ptgr;
							dsr.Items.Add(ddi);
						}
						dsi.Sdos.Add(dsr);
					}
				}
			}

			return dsi;
		}

		public string GetSdoXml(string[] sdo)
		{
			string ret = "";
			DocSdoInfo dsi = GetDocSdoInfo(sdo);
			if (dsi != null)
			{
				ret = dsi.ToString();
			}
			return ret;
		}

		/// <summary>
		/// Like GetPageItemsFunc, but groups items by segment instead of by page. A new PageRec
		/// starts when the selected segment's name differs from the previous segment's, DP tags are
		/// ignored, and RTI blocks become text items without an image.
		/// </summary>
		public ArrayList GetSdoItemsFunc(string[] sdo)
		{
			PageRec pr = null;
			DivItem di = null;
			WsString ws = null;
			string sgml = "";
			int	istags = 0;
			int isdata = 0;
			string pmsdo = "";
			int fpos = -1;
			ArrayList snodes = new ArrayList();
			for (int i = 0; i < car.Count; i++)
			{
				PosRec pRec = (PosRec)car[i];
				if (pRec.mcmd == "SDO")
				{
					if (IsSdo(sdo, pRec.scmd))
					{
						// The first selected segment gets its PageRec lazily, from the first tag
						// that needs one.
						if (pmsdo != "")
						{
							if (pmsdo != pRec.scmd)
							{
								// SDOが切り替わったときにPageRecを分ける
								pr = new PageRec();
								pr.sdo = pRec.scmd;
								snodes.Add(pr);
							}
						}
						byte[] buf = new byte[pRec.rd2];
						Seek(pRec.rd + pRec.rd1, SeekOrigin.Begin, 0);
						Read(buf, 0, pRec.rd2, 0);
						fpos = pRec.rd + pRec.rd1;
						string txt = m_enc.GetString(buf);
						char[] spc = { '\0' };
						txt = txt.TrimEnd(spc);
						if(txt != "")
						{
							istags = 0;
							sgml = "";
							char[] chs = txt.ToCharArray();
							int fpos2 = 0;
							for (int j = 0; j < chs.Length; j++)
							{
								if (chs[j] == '<')
								{
									istags = 1;
								}
								else if (chs[j] == '>')
								{
									// タグ
									string[] conar = sgml.Split(' ');
									if (conar[0] == "SDO" || conar[0] == "/SDO" || conar[0] == "DP")
									{
									}
									else if (conar[0] == "RTI")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.sdo = pRec.scmd;
											snodes.Add(pr);
										}
										AddTxf(pr, ws, di);
										di = new DivItem();
										di.type = 0;
										di.id = m_su.GetTagValInt(sgml, "ID", -1);
										di.h = (int)Math.Floor(m_su.GetTagValReal(sgml, "HE", -1) * 10);
										di.w = (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
										di.x = m_su.GetTagValInt(sgml, "LX", -1);
										di.y = m_su.GetTagValInt(sgml, "LY", -1);
										di.sdo = pRec.scmd;
										di.ti = null;
										di.fpos = fpos + fpos2;
										isdata = 1;

										ws = new WsString();
									}
									else if (conar[0] == "/RTI")
									{
										AddTxf(pr, ws, di);
										di = null;
										isdata = 0;
									}
									else if (conar[0] == "TXF")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.sdo = pRec.scmd;
											snodes.Add(pr);
										}

										AddTxf(pr, ws, di);
										di = new DivItem();
										di.h = (int)Math.Floor(m_su.GetTagValReal(sgml, "HE", -1) * 10);
										di.w = (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
										di.x = m_su.GetTagValInt(sgml, "LX", -1);
										di.y = m_su.GetTagValInt(sgml, "LY", -1);
										di.fs = m_su.GetTagValInt(sgml, "font", -1);
										di.sdo = pRec.scmd;
										di.fpos = fpos + fpos2;
										ws = new WsString();
									}
									else if (conar[0] == "EMI")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.sdo = pRec.scmd;
											snodes.Add(pr);
										}

										AddTxf(pr, ws, di);
										if (isdata == 0)
										{
											di = new DivItem();
											di.type = 1;
											di.id = m_su.GetTagValInt(sgml, "ID", -1);
											di.h = (int)Math.Floor(m_su.GetTagValReal(sgml, "HE", -1) * 10);
											di.w = (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
											di.x = m_su.GetTagValInt(sgml, "LX", -1);
											di.y = m_su.GetTagValInt(sgml, "LY", -1);
											di.fs = m_su.GetTagValInt(sgml, "font", -1);
											di.sdo = pRec.scmd;
											di.ti = GetTiffItem(di.id);
											di.fpos = fpos + fpos2;
											pr.par.Add(di);
										}

										di = null;
										ws = new WsString();
									}
									else if (conar[0] == "LINE")
									{
										if (pr == null)
										{
											pr = new PageRec();
											pr.sdo = pRec.scmd;
											snodes.Add(pr);
										}

										AddTxf(pr, ws, di);
										di = new DivItem();
										di.type = 2;
										di.w = (int)Math.Floor(m_su.GetTagValReal(sgml, "WI", -1) * 10);
										di.x = m_su.GetTagValInt(sgml, "LX", -1);
										di.y = m_su.GetTagValInt(sgml, "LY", -1);
										di.fs = m_su.GetTagValInt(sgml, "THIN", -1);
										di.h = m_su.GetTagValInt(sgml, "TYPE", -1);
										di.sdo = pRec.scmd;
										di.fpos = fpos + fpos2;
										ws = new WsString();
									}
									else
									{
										if (ws != null)
										{
											ws.Write("<" + sgml + ">");
										}
									}
									sgml = "";
									istags = 0;
								}
								else
								{
									if (istags == 1)
									{
										sgml += chs[j];
									}
									else
									{
										if (ws != null)
										{
											ws.Write(chs[j]);
										}
									}
								}
								if (chs[j] < 128)
								{
									fpos2++;
								}
								else
								{
									fpos2 += 2;
								}
							}
							AddTxf(pr, ws, di);
							di = null;
						}
					}
					pmsdo = pRec.scmd;
				}
			}
			return snodes;
		}

		public ArrayList GetSdoItems(string[] sdo)
		{
			ArrayList er = GetSdoItemsFunc(sdo);
			return er;
		}

		/// <summary>
		/// Derives a 10-letter code from ss. Letter j starts at j, adds each character's code times
		/// j + 2, and is then taken modulo 26. For "A" (65) the first letter is 130 mod 26 = 0,
		/// giving A, and the second is 196 mod 26 = 14, giving O. The same input always yields the
		/// same code.
		/// </summary>
		private string MakeAppCode(string ss)
		{
			string[] alph = new string[26] {
		"A","B","C","D","E",
		"F","G","H","I","J",
		"K","L","M","N","O",
		"P","Q","R","S","T",
		"U","V","W","X","Y",
		"Z"};

			string mform = "";
			int[] fsts;
			int i;
			int j;
			fsts = new int[10];
			for (i = 0; i < fsts.Length; i++)
			{
				fsts[i] = i;
			}
			char[] ch = ss.ToCharArray();
			for (i = 0; i < ch.Length; i++)
			{
				for (j = 0; j < fsts.Length; j++)
				{
					fsts[j] += ch[i] * (j + 2);
				}
			}
			for (i = 0; i < fsts.Length; i++)
			{
				mform += alph[fsts[i] % 26];
			}

			return mform;
		}

		/// <summary>
		/// Prints page labels for pages after the first and sets where the body starts: y 300 on
		/// those pages, and 1700 on page 1, which gets no labels. For pver 0, pages whose first
		/// segment is CLJ, DEJ or EDJ also get two column numbers, page * 2 - 3 and page * 2 - 2
		/// (page 3 prints 3 and 4). This is skipped when the kind and segment raise dan to 1,
		/// following the same rules as GetFontSizeByKsPage.
		/// </summary>
		public void PrintHeader(PdfFile pdf, int page,int font,int fs,int fh,int pver)
		{
			// 頁番号
			if (page > 1)
			{
				string pgn = "";
				byte[] pgnb = null;
				int dan = -1;
				if (pver == 0)
				{
					if (pdf.fsdo == "CLJ" || pdf.fsdo == "DEJ" || pdf.fsdo == "EDJ")
					{
						dan = 0;
					}
					if (m_ks.ToLower() == "t" || m_ks.ToLower() == "s")
					{
						if (pdf.fsdo != "BIJ" && pdf.fsdo != "ABJ" && pdf.fsdo != "OFJ")
						{
							if(dan == 0)
							{
								dan = 1;
							}
						}
					}
					else if (m_ks.ToLower() == "u" || m_ks.ToLower() == "u9")
					{
						if(pdf.fsdo == "DEJ")
						{
							if (dan == 0)
							{
								dan = 1;
							}
						}
					}
					if(dan == 0)
					{
						pgn = (page * 2 - 3).ToString();
						pgnb = m_su.ConvJab(pgn, m_su.CJ_SJIS_EUC);
						pdf.ShowPdfTextBox(pgnb, 600, 200, 0, 0, "left", "", font, fs);

						pgn = (page * 2 - 2).ToString();
						pgnb = m_su.ConvJab(pgn, m_su.CJ_SJIS_EUC);
						pdf.ShowPdfTextBox(pgnb, 1500, 200, 0, 0, "left", "", font, fs);
					}
				}

				// The page number in parentheses and the document number from SetTDir are printed
				// on every page after the first.
				pgn = "(" + page.ToString() + ")";
				pgnb = m_su.ConvJab(pgn, m_su.CJ_SJIS_EUC);
				pdf.ShowPdfTextBox(pgnb, 1050, 150, 0, 0, "left", "", font, fs);
				pgn = m_pndocnumber;
				pgnb = m_su.ConvJab(pgn, m_su.CJ_SJIS_EUC);
				pdf.ShowPdfTextBox(pgnb, 1700, 100, 0, 0, "left", "", font, fs);
				if (pver == 0)
				{
					pdf.startdany = 300;
				}
				else 
				{
					 pdf.startdany = 300;
				}
			}
			else
			{
				pdf.startdany = 1700;
			}
		}

		/// <summary>
		/// Each PDF gets a random 32-digit hex code and the code MakeAppCode derives from it, both
		/// passed to PdfFile.
		/// </summary>
		public PdfFile CreatePdf(int pver)
		{
			string appcode = Guid.NewGuid().ToString("N");
			string capcode = MakeAppCode(appcode);
			PdfFile pdf = new PdfFile(appcode, capcode);
			pdf.SetPage(595, 842);
			pdf.createPDF();
			pdf.SetPdfInfo("Patent", "Patent Document", "Title", "PatJust", "Obvalio");
			pdf.pver = pver;
			return pdf;
		}

		public void PrintPagePdf(PdfFile pdf, PageRec pr, int font, int fs, int fh, int gkan,int pver,int orgpver)
		{
			pdf.BeginPdfPage(2100, 2970);
			if (pr.par.Count > 0)
			{
				DivItem divit = (DivItem)pr.par[0];
				pdf.fsdo = divit.sdo;
			}
			PrintHeader(pdf, pr.page, font,32,18,pver);
			for (int j = 0; j < pr.par.Count; j++)
			{
				DivItem di = (DivItem)pr.par[j];
				if (di.type == 0)
				{
					FontSizeHeight ffh = GetFontSizeByKsPage(pr.page, fs, fh, gkan, di.sdo, pver, orgpver);
					int ffs = ffh.fs;
					if (di.fs != -1)
					{
						ffs = di.fs;
					}
					byte[] nai = m_su.ConvJab(di.GetNai(), m_su.CJ_SJIS_EUC);
					pdf.nodan = ffh.Danraku;
					pdf.DrawLayPdf(font, nai, 0, 0, 0, di.x, di.y, di.w, di.h, ffs, ffh.fh, 0, ffh.fh - ffs, pdf.DLT_NOTCR, m_gaiji, m_gindex, -1);
				}
				else if (di.type == 1)
				{
					if (di.ti != null)
					{
						byte[] img = GetTiffData(di.ti);
						if (img != null)
						{
							if (di.ti.GetValue(TiffItem.Pcompress) == 6)
							{
								int[] size = new int[6];
								int sw = 0;
								if (pdf.GetJPEGSize(img, size) == 0)
								{
									if (size[2] == 0)
									{
										sw = 1;
									}
									pdf.ShowPdfJpegBox(img, size[1], size[0], img.Length, di.x, di.y, di.w, di.h, sw);
								}
							}
							else
							{
								pdf.ShowPdfImageBox(img, di.ti.GetValue(TiffItem.Pw), di.ti.GetValue(TiffItem.Ph), img.Length, di.x, di.y,di.w,di.h, 0);
							}
						}
					}
				}
				else if (di.type == 2)
				{
					// line
					for (int k = 0; k < di.h; k++)
					{
						// For example, TYPE 3 with THIN 1 draws three lines at y, y + 2 and y + 4,
						// each di.w long.
						pdf.ShowPdfDrawLine(di.x, di.y + k * 2, di.x + di.w, di.y + k * 2, di.fs);
					}
				}
			}
			if (m_Sample == false)
			{
				pdf.ShowPdfDrawText("Sample", 500, 200, 2, font, 300, 60);
			}
			pdf.EndPdfPage();
		}

		/// <summary>
		/// Creates the PDF and picks its font from pfont. Two names map to specific CJK fonts with
		/// EUC-H encoding; any other name uses the fallback font name in the else branch.
		/// </summary>
		public PdfFile CreatePdfFile(string pfont, int pver)
		{
			string appcode = Guid.NewGuid().ToString("N");
			string capcode = MakeAppCode(appcode);
			PdfFile pdf = new PdfFile(appcode, capcode);
			pdf.SetPage(595, 842);
			pdf.createPDF();
			pdf.SetPdfInfo("Patent", "Patent Document", "Title", "PatJust", "Obvalio");

			if (pfont == "ＭＳ ゴシック")
			{
				pdf.m_font = pdf.CreatePdfFont("GothicBBB-Medium", 0, "EUC-H");
			}
			else if (pfont == "ＭＳ 明朝")
			{
				pdf.m_font = pdf.CreatePdfFont("Ryumin-Light", 0, "EUC-H");
			}
			else
			{
				pdf.m_font = pdf.CreatePdfFont("#82l#82r#83S#83V#83b#83N", 0, "EUC-H");
			}
			pdf.pver = pver;
			return pdf;
		}

		/// <summary>
		/// maxp 0 prints every page; otherwise only pages whose index is below maxp are printed,
		/// counted over the whole list including null entries.
		/// </summary>
		public byte[] MakePdfByPageAr(ArrayList pagear, int maxp, int fs, int fh, int gkan,string pfont, int pver,int orgpver)
		{
			PdfFile pdf = CreatePdfFile(pfont,pver);
			for (int i = 0; i < pagear.Count; i++)
			{
				PageRec pr = (PageRec)pagear[i];
				if (pr != null)
				{
					if (maxp == 0 || i < maxp)
					{
						PrintPagePdf(pdf, pr, pdf.m_font, fs, fh, gkan,pver,orgpver);
					}
				}
			}
			byte[] pdffile = pdf.makePDF();
			return pdffile;
		}

		/// <summary>
		/// Appends the first page of all segments to an existing PDF with the default sizes 32, 50
		/// and 18.
		/// </summary>
		public void AddFontPage(PdfFile pdf,int font,int orgpver)
		{
			ArrayList ar = GetPageItems(null);
			if (ar.Count > 0)
			{
				PageRec pr = (PageRec)ar[0];
				if (pr != null)
				{
					PrintPagePdf(pdf, pr, font, 32, 50, 18,m_pver,orgpver);
				}
			}
		}

		/// <summary>
		/// Colours the characters of a memo range. For each item whose character range starting at
		/// fpos contains sp, the records from sp - fpos onward get colorname, up to len records or
		/// the end of the item. With fpos 100, 50 records, sp 120 and len 10, records 20 to 29 are
		/// coloured.
		/// </summary>
		public void SetColor(ArrayList pagear,int sp,int len,string colorname,int id)
		{
			for (int j = 0; j < pagear.Count; j++)
			{
				PageRec pr = (PageRec)pagear[j];
				int i;
				for (i = 0; i < pr.par.Count; i++)
				{
					DivItem di = (DivItem)pr.par[i];
					if (di.fpos <= sp && sp < di.fpos + di.m_recs.Count)
					{
						int k = sp - di.fpos;
						for (; k < (sp - di.fpos) + len && k < di.m_recs.Count; k++)
						{
							DivRec dr = (DivRec)di.m_recs[k];
							dr.m_colorname = colorname;
						}
					}
				}
			}
		}

		// メモデータが入っている配列に対してSetColorしてループする
		public void SetMemos(ArrayList pagear)
		{
			int i;
			for (i = 0; i < m_memos.Count; i++)
			{
				MemoInfo mi = (MemoInfo)m_memos[i];
				SetColor(pagear,mi.sp,mi.len,mi.col,mi.id);
			}
		}

		/// <summary>
		/// Builds a PDF of the selected segments: page items first, then memo colours, then fixed
		/// sizes 32, 50 and 18 with the current format.
		/// </summary>
		public byte[] GetPdf(string[] sdo,string ks, int kstype, int dno,int maxp, string pfont,int orgpver,ref string err)
		{
			byte[] pdffile = null;
			ArrayList pagear = GetPageItems(sdo);

			// メモ用
			SetMemos(pagear);

			pdffile = MakePdfByPageAr(pagear, maxp,32,50,18, pfont,m_pver,orgpver);
			return pdffile;
		}

		/// <summary>
		/// Adds the same pages as GetPdf to an existing PDF, without memo colours.
		/// </summary>
		public void AddPdf(PdfFile pdf,string[] sdo, int maxp, int orgpver,ref string err)
		{
			ArrayList pagear = GetPageItems(sdo);
			for (int i = 0; i < pagear.Count; i++)
			{
				PageRec pr = (PageRec)pagear[i];
				if (pr != null)
				{
					if (maxp == 0 || i < maxp)
					{
						PrintPagePdf(pdf, pr, pdf.m_font, 32,50,18,m_pver,orgpver);
					}
				}
			}
		}

		/// <summary>
		/// Closes tags from the stack down to and including tag, emitting end tags innermost first:
		/// stack [sub, u] closed at sub gives &lt;/u&gt;&lt;/sub&gt; and leaves the stack empty. If
		/// tag is not on the stack, the stack is emptied and an empty string is returned.
		/// </summary>
		public string GetTojiTag(ArrayList taglvl, string tag)
		{
			// 指定の終了タグが見つかるまで終了タグを吐き出す
			string ret = "";
			for (int i = taglvl.Count - 1; i > -1; i--)
			{
				string tgg = (string)taglvl[i];
				if (tgg == tag)
				{
					taglvl.RemoveAt(i);
					ret = ret + "</" + tgg + ">";
					return ret;
				}
				taglvl.RemoveAt(i);
				ret = ret + "</" + tgg + ">";
			}
			return "";
		}

		/// <summary>
		/// Converts internal tagged text into an XHTML-like fragment. SB, SP, U and HAN become sub,
		/// sup, u and han, with balanced closing through GetTojiTag. EMI becomes an img element
		/// whose src carries the title and image id, and GAI becomes a gai element. Every other
		/// tag, BR included, is dropped.
		/// </summary>
		public string GetTextNai(string nai)
		{
			ArrayList taglvl = new ArrayList();
			char[]	chf = nai.ToCharArray();
			WsString ws = new WsString();
			string sgml = "";
			int istags = 0;
			for (int j = 0; j < chf.Length; j++)
			{
				if (chf[j] == '<')
				{
					istags = 1;
				}
				else if (chf[j] == '>')
				{
					string[] conar = sgml.Split(' ');
					if (conar[0] == "BR")
					{
					}
					else if (conar[0] == "SB")
					{
						taglvl.Add("sub");
						ws.Write("<sub>");
					}
					else if (conar[0] == "/SB")
					{
						string ttt = GetTojiTag(taglvl, "sub");
						if (ttt != "")
						{
							ws.Write(ttt);
						}
					}
					else if (conar[0] == "SP")
					{
						taglvl.Add("sup");
						ws.Write("<sup>");
					}
					else if (conar[0] == "/SP")
					{
						string ttt = GetTojiTag(taglvl, "sup");
						if (ttt != "")
						{
							ws.Write(ttt);
						}
					}
					else if (conar[0] == "U")
					{
						taglvl.Add("u");
						ws.Write("<u>");
					}
					else if (conar[0] == "/U")
					{
						string ttt = GetTojiTag(taglvl, "u");
						if (ttt != "")
						{
							ws.Write(ttt);
						}
					}
					else if (conar[0] == "HAN")
					{
						taglvl.Add("han");
						ws.Write("<han>");
					}
					else if (conar[0] == "/HAN")
					{
						string ttt = GetTojiTag(taglvl, "han");
						if (ttt != "")
						{
							ws.Write(ttt);
						}
					}
					else if (conar[0] == "EMI")
					{
						string emi = m_su.GetTagValue(sgml, "ID");
						if (m_flow != "")
						{
							ws.Write("<img src=\"ShowImage.aspx?dat=" + m_ftitle + ".img&amp;id=" + emi + "\" id=\"" + emi + "\"/>");
						}
						else
						{
							ws.Write("<img src=\"ShowImage.aspx?dat=" + m_ftitle + ".img&amp;id=" + emi + "\" id=\"" + emi + "\"/>");
						}
					}
					else if (conar[0] == "GAI")
					{
						string emi = m_su.GetTagValue(sgml, "ID");
						ws.Write("<gai id=\"" + emi + "\"/>");
					}
					istags = 0;
					sgml = "";
				}
				else
				{
					if (istags == 1)
					{
						sgml += chf[j];
					}
					else
					{
						ws.Write(chf[j]);
					}
				}
			}
			string cnv = ws.GetString();
			return cnv;
		}

		/// <summary>
		/// Lists drawing labels. Each EMI tag is paired with the text seen since the previous EMI,
		/// trimmed of CR, LF and the 【】 brackets and passed through ToHankakuZuban. This gives one
		/// "text&lt;TAB&gt;ID" line per image that has an ID. TXF tags do not reset the collected
		/// text.
		/// </summary>
		public string GetZubanInfoFunc(string nai)
		{
			string ret = "";
			char[]	chf = nai.ToCharArray();
			int istags = 0;
			string sgml = "";
			string sgml2 = "";

			char[] delcs = "\r\n【】".ToCharArray();

			for (int j = 0; j < chf.Length; j++)
			{
				if (chf[j] == '<')
				{
					istags = 1;
				}
				else if (chf[j] == '>')
				{
					if (sgml2.StartsWith("TXF "))
					{
					}
					else if (sgml2.StartsWith("EMI "))
					{
						sgml = sgml.Trim(delcs);
						StringUtil su = new StringUtil();
						string ns = su.GetTagValue(sgml2, "ID",""); 
						if (ns != "")
						{
							if (ret != "") ret += "\n";
							ret += StringUtil.ToHankakuZuban(sgml) + "\t" + ns;
						}
						sgml = "";
					}
					sgml2 = "";
					istags = 0;
				}
				else
				{
					if (istags == 0)
					{
						sgml += "" + chf[j];
					}
					else
					{
						sgml2 += "" + chf[j];
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Only works for the container with exactly one DRJ record and no RTI inside it; in every
		/// other case the result is empty.
		/// </summary>
		public string GetZubanInfo(ref string err)
		{
			string ret = "";

			string[] sdos;
			string sdo = "DRJ";
			char[] spc = { ',' };
			sdos = sdo.Split(spc);
			ArrayList rdar = GetSdoPosRec(sdos);
			if (rdar.Count == 1)
			{
				if (m_pver == 0)
				{
					if (m_fs != null)
					{
						PosRec pRec = (PosRec)rdar[0];
						byte[] buf = new byte[pRec.rd2];
						Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
						Read(buf, 0, pRec.rd2, 0);
						string sgml = m_enc.GetString(buf);
						ret = GetZubanInfoFunc(sgml);
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns the selected segments as text; "ABCLJ" means ABJ then CLJ, stopping after the
		/// first one with text. For the container each segment becomes an SDO element around the
		/// GetTextNai output, with CRLF replaced by &lt;br/&gt;. For SGM the source nodes' inner
		/// text is joined. "." is returned when nothing applies.
		/// </summary>
		public string GetSdoText(string[] sdo, int kstype, int flg, ref string err)
		{
			string ret = ".";
			int zubanonly = 0;
			if (sdo != null)
			{
				if (sdo.Length == 1)
				{
					// ABCLJ
					if (sdo[0] == "ABCLJ")
					{
						sdo = new string[2];
						sdo[0] = "ABJ";
						sdo[1] = "CLJ";
						zubanonly = 1;
					}
				}
			}
			ArrayList rdar = GetSdoPosRec(sdo);
			if (rdar.Count > 0)
			{
				String ss = "";
				if (m_pver == 0)
				{
					if (m_fs != null)
					{
						WsString ws = new WsString();
						for (int i = 0; i < rdar.Count; i++)
						{
							PosRec pRec = (PosRec)rdar[i];
							byte[] buf = new byte[pRec.rd2];
							Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
							Read(buf, 0, pRec.rd2, 0);
							ss = m_enc.GetString(buf);
							if (ss != "")
							{
								ws.Write("<SDO id=\"" + pRec.scmd + "\">");
								ws.Write(GetTextNai(ss));
								ws.Write("</SDO>");
							}
							if (zubanonly == 1)
							{
								if (ss != "")
								{
									i = rdar.Count;
								}
							}
						}
						ret = ws.GetString();
						ret = ret.Replace("\r\n", "<br/>");
					}
				}
				else if (m_pver == 2)
				{
					WsString ws = new WsString();
					for (int i = 0; i < rdar.Count; i++)
					{
						PosRec pRec = (PosRec)rdar[i];
						ws.Write(pRec.m_sNode.InnerText);
					}
					ret = ws.GetString();
				}
			}
			return ret;
		}

		/// <summary>
		/// Drops every tag, so "&lt;TXF A&gt;ab&lt;BR&gt;c" gives "abc".
		/// </summary>
		public string ExTag(string nai)
		{
			string ret = "";
			char[] chf = nai.ToCharArray();
			int istags = 0;

			for (int j = 0; j < chf.Length; j++)
			{
				if (chf[j] == '<')
				{
					istags = 1;
				}
				else if (chf[j] == '>')
				{
					istags = 0;
				}
				else
				{
					if (istags == 0)
					{
						ret += "" + chf[j];
					}
				}
			}
			return ret;
		}

		public string GetSdoString(ArrayList ar, string sdo)
		{
			string ret = GetSdoString(ar, sdo, -1);
			return ret;
		}

		/// <summary>
		/// Reads the first SDO in ar named sdo. BIJ text has its tags removed and, when maxlen is
		/// not -1, is cut to maxlen characters. Returns empty when no text source is open or no
		/// record matches.
		/// </summary>
		public string GetSdoString(ArrayList ar, string sdo, int maxlen)
		{
			if (m_fs != null || m_txtfs != null)
			{
				for (int j = 0; j < ar.Count; j++)
				{
					PosRec pRec = (PosRec)ar[j];
					if (pRec.mcmd == "SDO")
					{
						if (pRec.scmd == sdo)
						{
							byte[] buf = new byte[pRec.rd2];
							Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
							Read(buf, 0, pRec.rd2, 0);
							string ss = m_enc.GetString(buf);
							if (sdo == "BIJ")
							{
								if (maxlen == -1)
								{
									ss = ExTag(ss);
								}
								else
								{
									ss = ExTag(ss);
									ss = ss.Substring(0, Math.Min(maxlen, ss.Length));
								}
							}
							return ss;
						}
					}
				}
			}
			return "";
		}

		/// <summary>
		/// One [name, converted text] pair per selected record, SDO and RTI alike, since a null
		/// list selects all. Only the TXT and container form fills the pairs; other forms leave the
		/// entries null.
		/// </summary>
		public string[][] GetText(int kstype, int flg, ref string err)
		{
			string[][] ret = null;
			ArrayList rdar = GetSdoPosRec(null);
			if (rdar.Count > 0)
			{
				ret = new string[rdar.Count][];
				string ss = "";
				if (m_pver == 0)
				{
					for (int i = 0; i < rdar.Count; i++)
					{
						PosRec pRec = (PosRec)rdar[i];
						ret[i] = new string[2];
						ret[i][0] = pRec.scmd;
						ret[i][1] = "";
						byte[] buf = new byte[pRec.rd2];
						Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
						Read(buf, 0, pRec.rd2, 0);
						ss = m_enc.GetString(buf);
						if (ss != "")
						{
							ret[i][1] = GetTextNai(ss);
						}
					}
				}
			}
			return ret;
		}

		public int GetSdoId(string[] sdo,string scmd)
		{
			for (int i = 0; i < sdo.Length; i++)
			{
				if (sdo[i] == scmd)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Result slot i holds the text of segment sdo[i]; if a name occurs more than once, the
		/// last record wins. Other forms keep empty strings.
		/// </summary>
		public string[] GetText(string[] sdo,int kstype, int flg, ref string err)
		{
			string[] ret = null;
			ArrayList rdar = GetSdoPosRec(null);
			if (rdar.Count > 0)
			{
				ret = new string[sdo.Length];
				for (int i = 0; i < sdo.Length; i++)
				{
					ret[i] = "";
				}
				string ss = "";
				if (m_pver == 0)
				{
					for (int i = 0; i < rdar.Count; i++)
					{
						PosRec pRec = (PosRec)rdar[i];
						int idx = GetSdoId(sdo,pRec.scmd);
						if (idx > -1)
						{
							byte[] buf = new byte[pRec.rd2];
							Seek(pRec.rd, System.IO.SeekOrigin.Begin, 0);
							Read(buf, 0, pRec.rd2, 0);
							ss = m_enc.GetString(buf);
							if (ss != "")
							{
								ret[idx] = GetTextNai(ss);
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// One output page: its number or segment name, and the list of DivItems drawn on it.
		/// </summary>
		public class PageRec
		{
			public int page = -1;
			public string sdo = "";
			public ArrayList par = null;
			public PageRec()
			{
				par = new ArrayList();
			}
		}

		/// <summary>
		/// One character of a text item, with its position, size and the memo colour name set by
		/// SetColor.
		/// </summary>
		public class DivRec
		{
			public object m_ss;
			public float m_x;
			public float m_y;
			public int m_fs;
			public int m_color;
			public int m_drag = 0;
			public string m_colorname = "";
			public int m_stat = 0;
			public int m_mid = -1;
			public DivRec()
			{
			}
		}

		/// <summary>
		/// A page item: type 0 is text, 1 is an image, 2 is a line. For lines fs holds the
		/// thickness and h the line count. fpos is the text offset that SetColor compares against.
		/// </summary>
		public class DivItem
		{
			public int type = 0;
			public int uflg = 0;
			public int spflg = 0;
			public int sbflg = 0;
			public int hanflg = 0;
			public ArrayList m_recs = new ArrayList();
			public int id = -1;
			public int x = -1;
			public int y = -1;
			public int w = -1;
			public int h = -1;
			public int fs = -1;
			public int page = 0;
			public string sdo = "";
			public TiffItem ti = null;
			public int fpos = -1;
			public DivItem()
			{
			}
			public string GetNai()
			{
				string ret = "";
				for (int i = 0; i < m_recs.Count; i++)
				{
					DivRec dr = (DivRec)m_recs[i];
					ret += dr.m_ss;
				}
				return ret;
			}
		}

		/// <summary>
		/// Page item in the form serialized by GetPageXml. The XmlNode constructor and SetXmlNode
		/// read and write the same element names for each type.
		/// </summary>
		public class DocPageItem
		{
			public string Type = "";
			public int ID = -1;
			public int FR = -1;
			public int H = -1;
			public int W = -1;
			public int X = -1;
			public int Y = -1;
			public int PW = -1;
			public int PH = -1;
			public int Pcompress = -1;
			public int FS = -1;
			public int FH = -1;
			public string Text = "";
			public DocPageItem(string type, string sgml, int fr, int id, int he, int wi, int lx, int ly, int Pw, int Ph, int pcompress, int sfs, int fh)
			{
				Type = type;
				Text = sgml;
				ID = id;
				FR = fr;
				H = he;
				W = wi;
				X = lx;
				Y = ly;
				PW = Pw;
				PH = Ph;
				Pcompress = pcompress;
				FS = sfs;
				FH = fh;
			}
			public DocPageItem(XmlNode pNode)
			{
				Type = XmlUtil.GetInnerText(pNode, "Type", "");
				if (Type == "RTI")
				{
					ID = XmlUtil.GetInnerInt(pNode, "ID", -1);
					H = XmlUtil.GetInnerInt(pNode, "H", -1);
					W = XmlUtil.GetInnerInt(pNode, "W", -1);
					X = XmlUtil.GetInnerInt(pNode, "X", -1);
					Y = XmlUtil.GetInnerInt(pNode, "Y", -1);
					PH = XmlUtil.GetInnerInt(pNode, "PH", -1);
					PW = XmlUtil.GetInnerInt(pNode, "PW", -1);
					Pcompress = XmlUtil.GetInnerInt(pNode, "PCompress", -1);
					Text = XmlUtil.GetInnerText(pNode, "Text", "");
				}
				else if (Type == "TXF")
				{
					FR = XmlUtil.GetInnerInt(pNode, "FR", -1);
					H = XmlUtil.GetInnerInt(pNode, "H", -1);
					W = XmlUtil.GetInnerInt(pNode, "W", -1);
					X = XmlUtil.GetInnerInt(pNode, "X", -1);
					Y = XmlUtil.GetInnerInt(pNode, "Y", -1);
					FS = XmlUtil.GetInnerInt(pNode, "Font", -1);
					FH = XmlUtil.GetInnerInt(pNode, "FH", -1);
					Text = XmlUtil.GetInnerText(pNode, "Text", "");
				}
				else if (Type == "EMI")
				{
					ID = XmlUtil.GetInnerInt(pNode, "ID", -1);
					H = XmlUtil.GetInnerInt(pNode, "H", -1);
					W = XmlUtil.GetInnerInt(pNode, "W", -1);
					X = XmlUtil.GetInnerInt(pNode, "X", -1);
					Y = XmlUtil.GetInnerInt(pNode, "Y", -1);
					PH = XmlUtil.GetInnerInt(pNode, "PH", -1);
					PW = XmlUtil.GetInnerInt(pNode, "PW", -1);
					Pcompress = XmlUtil.GetInnerInt(pNode, "PCompress", -1);
				}
			}
			public void SetXmlNode(XmlNode pNode)
			{
				XmlNode iNode = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Item", "");
				if (Type == "RTI")
				{
					XmlUtil.SetInnerText(iNode, "Type", "RTI");
					XmlUtil.SetInnerInt(iNode, "ID", ID);
					XmlUtil.SetInnerInt(iNode, "H", H);
					XmlUtil.SetInnerInt(iNode, "W", W);
					XmlUtil.SetInnerInt(iNode, "X", X);
					XmlUtil.SetInnerInt(iNode, "Y", Y);
					XmlUtil.SetInnerInt(iNode, "PH", PH);
					XmlUtil.SetInnerInt(iNode, "PW", PW);
					XmlUtil.SetInnerInt(iNode, "PCompress", Pcompress);
					XmlUtil.SetInnerText(iNode, "Text", Text);
				}
				else if (Type == "TXF")
				{
					XmlUtil.SetInnerText(iNode, "Type", "TXF");
					XmlUtil.SetInnerInt(iNode, "FR", FR);
					XmlUtil.SetInnerInt(iNode, "H", H);
					XmlUtil.SetInnerInt(iNode, "W", W);
					XmlUtil.SetInnerInt(iNode, "X", X);
					XmlUtil.SetInnerInt(iNode, "Y", Y);
					XmlUtil.SetInnerInt(iNode, "Font", FS);
					XmlUtil.SetInnerInt(iNode, "FH", FH);
					XmlUtil.SetInnerText(iNode, "Text", Text);
				}
				else if (Type == "EMI")
				{
					XmlUtil.SetInnerText(iNode, "Type", "EMI");
					XmlUtil.SetInnerInt(iNode, "ID", ID);
					XmlUtil.SetInnerInt(iNode, "H", H);
					XmlUtil.SetInnerInt(iNode, "W", W);
					XmlUtil.SetInnerInt(iNode, "X", X);
					XmlUtil.SetInnerInt(iNode, "Y", Y);
					XmlUtil.SetInnerInt(iNode, "PH", PH);
					XmlUtil.SetInnerInt(iNode, "PW", PW);
					XmlUtil.SetInnerInt(iNode, "PCompress", Pcompress);
				}
				pNode.AppendChild(iNode);
			}
		}

		public class DocPageRec
		{
			public int Page = -1;
			public string Sdo = "";
			public int Danraku = -1;
			public ArrayList Items = new ArrayList();
			public DocPageRec()
			{
			}
			/// <summary>
			/// Reverse of SetXmlNode: reads No, Sdo and Danraku, then one DocPageItem per child of
			/// Items.
			/// </summary>
			public DocPageRec(XmlNode pNode)
			{
				Page = XmlUtil.GetInnerInt(pNode, "No", -1);
				Sdo = XmlUtil.GetInnerText(pNode, "Sdo", "");
				Danraku = XmlUtil.GetInnerInt(pNode, "Danraku", -1);
				XmlNode iNode = pNode.SelectSingleNode("Items");
				for (int i = 0; i < iNode.ChildNodes.Count; i++)
				{
					DocPageItem dpi = new DocPageItem(iNode.ChildNodes[i]);
					Items.Add(dpi);
				}
			}
			public void SetXmlNode(XmlNode pNode)
			{
				XmlNode pgNode = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Page", "");
				XmlUtil.SetInnerInt(pgNode, "No", Page);
				XmlUtil.SetInnerText(pgNode, "Sdo", Sdo);
				XmlUtil.SetInnerInt(pgNode, "Danraku", Danraku);
				XmlNode iNode = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Items", "");
				for (int i = 0; i < Items.Count; i++)
				{
					DocPageItem dpi = (DocPageItem)Items[i];
					dpi.SetXmlNode(iNode);
				}
				pgNode.AppendChild(iNode);
				pNode.AppendChild(pgNode);
			}
		}

		public class DocPageInfo
		{
			public int TotalPage = -1;
			public int Page = -1;
			public int Pver = -1;
			public int OrgPver = -1;
			public ArrayList Pages = new ArrayList();
			public bool m_AbjImage = false;
			public DocPageInfo()
			{
			}
			/// <summary>
			/// Parses the XML produced by ToString. Setting XmlResolver to null stops external
			/// references from being resolved.
			/// </summary>
			public DocPageInfo(string nai)
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(nai);
				XmlNode pNode = doc.SelectSingleNode("/top/DocInfo");
				Page = XmlUtil.GetInnerInt(pNode, "Page", -1);
				TotalPage = XmlUtil.GetInnerInt(pNode, "TotalPage", -1);
				Pver = XmlUtil.GetInnerInt(pNode, "Pver", -1);
				OrgPver = XmlUtil.GetInnerInt(pNode, "OrgPver", -1);
				m_AbjImage = XmlUtil.GetInnerBool(pNode, "AbjImage", false);
				pNode = doc.SelectSingleNode("/top/Pages");
				for (int i = 0; i < pNode.ChildNodes.Count; i++)
				{
					DocPageRec dpr = new DocPageRec(pNode.ChildNodes[i]);
					Pages.Add(dpr);
				}
			}
			/// <summary>
			/// Builds the top/DocInfo/Pages document, declared as Shift_JIS, and returns its text.
			/// </summary>
			public override string ToString()
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><DocInfo/><Pages/></top>");
				XmlNode pNode = doc.SelectSingleNode("/top/DocInfo");
				XmlUtil.SetInnerInt(pNode, "Page", Page);
				XmlUtil.SetInnerInt(pNode, "TotalPage", TotalPage);
				XmlUtil.SetInnerInt(pNode, "Pver", Pver);
				XmlUtil.SetInnerInt(pNode, "OrgPver", OrgPver);
				XmlUtil.SetInnerBool(pNode, "AbjImage", m_AbjImage);
				pNode = doc.SelectSingleNode("/top/Pages");
				for (int i = 0; i < Pages.Count; i++)
				{
					DocPageRec dpr = (DocPageRec)Pages[i];
					dpr.SetXmlNode(pNode);
				}
				return doc.OuterXml;
			}
		}

		/// <summary>
		/// Only EMI items serialize their dimensions; other types carry Type and Text alone.
		/// </summary>
		public class DocSdoItem
		{
			public string Type = "";
			public string Text = "";
			public int ID = -1;
			public int W = -1;
			public int H = -1;
			public int Pw = -1;
			public int Ph = -1;
			public int Pcompress = -1;
			public DocSdoItem()
			{
			}
			public DocSdoItem(XmlNode pNode)
			{
				Type = XmlUtil.GetInnerText(pNode, "Type", "");
				if (Type == "EMI")
				{
					ID = XmlUtil.GetInnerInt(pNode, "ID", -1);
					W = XmlUtil.GetInnerInt(pNode, "W", -1);
					H = XmlUtil.GetInnerInt(pNode, "H", -1);
					Pw = XmlUtil.GetInnerInt(pNode, "Pw", -1);
					Ph = XmlUtil.GetInnerInt(pNode, "Ph", -1);
					Pcompress = XmlUtil.GetInnerInt(pNode, "PCompress", -1);
				}
				else
				{
					Text = XmlUtil.GetInnerText(pNode, "Text", "");
				}
			}
			public void SetXmlNode(XmlNode pNode)
			{
				XmlNode iNode = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Item", "");
				if (Type == "EMI")
				{
					XmlUtil.SetInnerText(iNode, "Type", Type);
					XmlUtil.SetInnerInt(iNode, "ID", ID);
					XmlUtil.SetInnerInt(iNode, "W", W);
					XmlUtil.SetInnerInt(iNode, "H", H);
					XmlUtil.SetInnerInt(iNode, "Pw", Pw);
					XmlUtil.SetInnerInt(iNode, "Ph", Ph);
					XmlUtil.SetInnerInt(iNode, "PCompress", Pcompress);
				}
				else
				{
					XmlUtil.SetInnerText(iNode, "Type", Type);
					XmlUtil.SetInnerText(iNode, "Text", Text);
				}
				pNode.AppendChild(iNode);
			}
		}

		/// <summary>
		/// Serialized with the segment name under a Tag element.
		/// </summary>
		public class DocSdoRec
		{
			public string Sdo = "";
			public ArrayList Items = new ArrayList();
			public DocSdoRec()
			{
			}
			public DocSdoRec(XmlNode pNode)
			{
				Sdo = XmlUtil.GetInnerText(pNode, "Tag", "");
				XmlNode iNode = pNode.SelectSingleNode("Items");
				for (int i = 0; i < iNode.ChildNodes.Count; i++)
				{
					DocSdoItem dsi = new DocSdoItem(iNode.ChildNodes[i]);
					Items.Add(dsi);
				}
			}
			public void SetXmlNode(XmlNode pNode)
			{
				XmlNode sNode = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Sdo", "");
				XmlUtil.SetInnerText(sNode, "Tag", Sdo);
				XmlNode iNode = pNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Items", "");
				for (int i = 0; i < Items.Count; i++)
				{
					DocSdoItem dsi = (DocSdoItem)Items[i];
					dsi.SetXmlNode(iNode);
				}
				sNode.AppendChild(iNode);
				pNode.AppendChild(sNode);
			}
		}

		public class DocRec
		{
			public object m_ss;
			public float m_x;
			public float m_y;
			public int m_fs;
			public int m_color;
			public int m_drag = 0;
			public string m_colorname = "";
			public int m_stat = 0;
			public int m_mid = -1;
			public int m_fpos = -1;
			public DocRec()
			{
			}
		}

		public class DocSdoPage
		{
			public System.Collections.ObjectModel.Collection<DocRec> Recs = new System.Collections.ObjectModel.Collection<DocRec>();
			public DocSdoPage()
			{
			}
		}

		public class DocSdoInfo
		{
			public ArrayList Sdos = new ArrayList();
			public ArrayList Pages = new ArrayList();
			public string Dn = "";
			public string DocNumber = "";
			public string FirstImageId = "";
			public DocSdoInfo()
			{
			}
			/// <summary>
			/// Any parse error is swallowed, which leaves Sdos empty.
			/// </summary>
			public DocSdoInfo(string nai)
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(nai);
					XmlNode pNode = doc.SelectSingleNode("/top/Sdos");
					for (int i = 0; i < pNode.ChildNodes.Count; i++)
					{
						DocSdoRec dsr = new DocSdoRec(pNode.ChildNodes[i]);
						Sdos.Add(dsr);
					}
				}
				catch
				{
				}
			}
			public override string ToString()
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><Sdos/></top>");
				XmlNode pNode = doc.SelectSingleNode("/top/Sdos");
				for (int i = 0; i < Sdos.Count; i++)
				{
					DocSdoRec dsr = (DocSdoRec)Sdos[i];
					dsr.SetXmlNode(pNode);
				}
				return doc.OuterXml;
			}
			/// <summary>
			/// Concatenates the text of every item of every segment; EMI items add empty text.
			/// </summary>
			public string GetText()
			{
				string ret = "";
				for (int i = 0; i < Sdos.Count; i++)
				{
					DocSdoRec dsr = (DocSdoRec)Sdos[i];
					for (int j = 0; j < dsr.Items.Count; j++)
					{
						DocSdoItem dsi = (DocSdoItem)dsr.Items[j];
						ret += dsi.Text;
					}
				}
				return ret;
			}
			/// <summary>
			/// Text of the first segment named type, or empty when there is none.
			/// </summary>
			public string GetSdo(string type)
			{
				for (int i = 0; i < Sdos.Count; i++)
				{
					DocSdoRec dsr = (DocSdoRec)Sdos[i];
					if (dsr.Sdo == type)
					{
						string ret = "";
						for (int j = 0; j < dsr.Items.Count; j++)
						{
							DocSdoItem dsi = (DocSdoItem)dsr.Items[j];
							ret += dsi.Text;
						}
						return ret;
					}
				}
				return "";
			}
		}

		/// <summary>
		/// A memo range: sp and len are the start and length that SetColor uses, and col is the
		/// colour name.
		/// </summary>
		public class MemoInfo
		{
			public int sp = -1;
			public int len = -1;
			public int id = -1;
			public string col = "";
			public string comment = "";
			public MemoInfo()
			{
			}
		}
	}
}
