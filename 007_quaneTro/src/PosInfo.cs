/*
 * Turns a patent-gazette document into position records, a bracket-tag markup stream, and then
 * HTML fragments or a PDF. It works either from text plus binary position records or from XML run
 * through per-kind XSL stylesheets. The record list car is the shared spine: loaders fill it,
 * selectors such as GetSdoPosRec and GetPageItemsFunc read it, and its offsets index EUC-JP byte
 * buffers held in m_sgmlbuf, m_posbuf or PatDoc streams. The XML path runs GetXmlNai, ExBrLine,
 * GetPageBody, a per-page stylesheet transform and GetSgmlDataFromDvd with WriteSgml, which writes
 * markup and new records; GetPageItems then cuts the markup into PageRec and DivItem boxes that
 * MakePdfByPageAr draws, with images from OpenImageFile. Layout cursors and section state sit in
 * instance fields that carry across calls, so one instance serves one document at a time, and a
 * loader must fill car before any selector reads it.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Xsl;
using System.Collections;

namespace quaneTro
{
	/// <summary>
	/// Keeps one document's record list, byte buffers and layout cursors between calls; most
	/// methods read or change these fields rather than taking them as arguments.
	/// </summary>
	public class PosInfo
	{
		/// <summary>
		/// Length of a header in front of the section text; GetText and GetPageItemsFunc add it to
		/// every record offset before seeking, so 0 means record offsets are already absolute.
		/// </summary>
		public int m_headlen = 0;
		public int m_txtlen = 0;
		public int m_imglen = 0;
		public int m_poslen = 0;
		public int m_page;
		/// <summary>
		/// Kind codes; position i here selects the stylesheet in xsl[i], so the two arrays must
		/// stay the same length and order.
		/// </summary>
		public string[] kss = null;
		/// <summary>
		/// One compiled stylesheet per entry of kss; a slot stays null when the three-argument
		/// LoadXsl skips that kind, and GetXslHandle then returns null for it.
		/// </summary>
		public System.Xml.Xsl.XslTransform[] xsl = null;
		/// <summary>
		/// Base folder of the XSL and DTD directories, reused when each page's stylesheet and
		/// DOCTYPE paths are built.
		/// </summary>
		public string xsldtd = "";
		/// <summary>
		/// Most text-to-byte conversions go through this encoding, so the byte counts it yields are
		/// the units of PosRec offsets and of the width arithmetic in CalcWidth and CalcHeight.
		/// </summary>
		Encoding enc = Encoding.GetEncoding("EUC-JP");
		/// <summary>
		/// Set by GetTDir: ffname is the full path without extension and ftitle the bare name;
		/// ftitle also names the image file in image links and the entry added to m_choosen.
		/// </summary>
		public string ffname = "";
		public string ftitle = "";
		/// <summary>
		/// Current kind code, copied from PatDoc.m_ks by GetPosInfo(PatDoc); it picks the
		/// stylesheet, the DTD name and several font and layout rules.
		/// </summary>
		public string ks = ""; 
		public string pndocnumber = "";
		/// <summary>
		/// Ordered position records; each SDO record opens a section, and the DP, TXF, EMI, RTI and
		/// other records after it belong to that section until the next SDO.
		/// </summary>
		public ArrayList car =null; 
		/// <summary>
		/// Image container opened by OpenImageFile; when opening fails it is null, GetTiffItem then
		/// returns null, and images drop out of the PDF.
		/// </summary>
		private ImgFile img = null; 
		public string tdir = "";
		private byte[] gaiji = null;
		private byte[] gindex = null;
		/// <summary>
		/// 0 means text, images and positions come as separate streams; 1 means one combined file
		/// where image data follows the header and text (see OpenImageFile).
		/// </summary>
		public int m_doctype = 0; 
		/// <summary>
		/// Stylesheet output built by GetPosInfoPVer2; its sdo nodes stay referenced from SDO
		/// records through m_sNode, and GetSdoText reads their text directly.
		/// </summary>
		public XmlDocument m_sdoc = null;
		/// <summary>
		/// Bracket markup built by GetPosInfoPVer2; for version 2 documents, GetSgmlBuf, GetSgmlMem
		/// and GetPdf encode it to EUC-JP and use it as the section text.
		/// </summary>
		public string m_nai = "";
		/// <summary>
		/// m_xmlform, m_flow, m_pdb and m_mid are copied into image links by GetTextNai whenever
		/// m_flow is not empty.
		/// </summary>
		public string m_xmlform = "";
		public string m_flow = "";
		public string m_pdb = "";
		public int m_mid = -1;
		/// <summary>
		/// Y coordinates for drawing placement: ZUDAN (1500) is where the lower band starts, and
		/// ZUDAN1 (2700) is the limit that moves WriteZumenSgml from the left lower slot to the
		/// right lower slot.
		/// </summary>
		public int ZUDAN = 0x5dc;
		public int ZUDAN1 = 0xa8c;
		/// <summary>
		/// Drawing-layout state that GetDivItems and MakeDivItem share across calls. compress
		/// records whether the last image used compression 6, niz/newdan/nodan classify the current
		/// drawing, m_ndrdan is the slot index (even gives x 200, odd gives x 1100), m_nlh is a gap
		/// added before each drawing, and ooy is a saved y restored once.
		/// </summary>
		public int compress = 0;
		public int ztitle = 0;
		public int niz = 0;
		public int m_ndrdan = 0;
		public int dannum = 0;
		public int m_nlh = 60;
		public int newdan = 0;
		public int nodan = 0;
		public int ooy = -1;
		/// <summary>
		/// Y where a page body starts; GetPageItems(string) sets 300 for page 1 and 250 for later
		/// pages before GetDivItems lays the page out.
		/// </summary>
		public int startsy = 300;
		/// <summary>
		/// When 1, abstract text is narrowed to 784 and set in the smaller font, leaving room for
		/// the chosen image beside it.
		/// </summary>
		public int m_chooseimg = 0;
		/// <summary>
		/// Cursor for AddItem and ItemDans. m_sx is an x offset. m_sy is the running y, where -1
		/// turns off vertical flow so each item keeps its own y. m_my is the largest y reached,
		/// used for items with y=-2.
		/// </summary>
		public int m_sx = 0;
		public int m_sy = -1;
		public int m_my = 0;
		/// <summary>
		/// Pen position for WriteSgml and WriteZumenSgml; every frame they write advances m_ly by
		/// its height in the same units as LY.
		/// </summary>
		public int m_lx = 200;
		public int m_ly = 300;
		/// <summary>
		/// Byte offset just past the last node read by GetTextNode or GetImageNode.
		/// </summary>
		public int m_lastpos = 0;
		/// <summary>
		/// Parallel arrays: entry i of m_sgmlbuf holds a markup chunk, and entry i of m_posbuf
		/// holds that chunk's 14-byte position records; GetPosInfo(int) and GetPdf(...,dno,...)
		/// index both with the same number.
		/// </summary>
		public byte[][] m_sgmlbuf = null;
		public byte[][] m_posbuf = null;
		/// <summary>
		/// One "KIND,title,imageIndex" string is appended per processed document; the index is
		/// zero-based and -1 when no image was found.
		/// </summary>
		public ArrayList m_choosen = new ArrayList();
		/// <summary>
		/// Open section id and its record; GetSgmlDataFromDvd keeps them across pages so a section
		/// spanning pages is written once, and its length is fixed when the next section opens or
		/// the last page ends.
		/// </summary>
		public string lsdo = "";
		public PosRec lRec = null;


		public PosInfo()
		{
			// The order of this list fixes the index of each kind's stylesheet in xsl.
			string kstr = "a,a5,a6,s,s5,s6,t,t5,t6,uc,u9,b6,b9,bc,u7,ub,uc,dg,dgc";
			kss = kstr.Split(',');
			car = new ArrayList();
		}

		/// <summary>
		/// Returns section ids in record order; a section that occurs twice appears twice.
		/// </summary>
		public ArrayList GetSdoList()
		{
			ArrayList slist = new ArrayList();
			for(int i=0;i<car.Count;i++)
			{
				PosRec nRec = (PosRec)car[i];
				if(nRec.mcmd=="SDO")
				{
					slist.Add(nRec.scmd);
				}
			}
			return slist;
		}

		/// <summary>
		/// A null filter accepts every id, which is how callers ask for all sections; an empty
		/// array accepts none. Example: {"ABJ","CLJ"} accepts "CLJ" but not "DRJ".
		/// </summary>
		public bool IsSdo(string[] sdos,string sdo)
		{
			if(sdos==null) return true;
			for(int i=0;i<sdos.Length;i++)
			{
				if(sdos[i]==sdo)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Collects matching SDO records, plus RTI records that come after a matching SDO. f
		/// carries the match state of the last SDO, so an RTI inside a rejected section is dropped;
		/// other record kinds are never returned. Callers test Count&gt;0 to learn whether any
		/// section was selected.
		/// </summary>
		public ArrayList GetSdoPosRec(string[] sdo)
		{
			ArrayList sarr = new ArrayList();
			int f = 0;

			for(int i=0;i<car.Count;i++)
			{
				PosRec nRec = (PosRec)car[i];
				if(nRec.mcmd=="SDO")
				{
					if(IsSdo(sdo,nRec.scmd)==true)
					{
						sarr.Add(nRec);
						f = 1;
					}
					else
					{
						f = 0;
					}
				}
				else if(nRec.mcmd=="RTI")
				{
					if(f==1)
					{
						sarr.Add(nRec);
					}
				}
			}
			return sarr;
		}

		/// <summary>
		/// All SDO records without filtering and without their RTI records; GetText(pd,kstype,...)
		/// uses it to return one entry per section.
		/// </summary>
		public ArrayList GetSdoPosRec()
		{
			ArrayList sarr = new ArrayList();
			for(int i=0;i<car.Count;i++)
			{
				PosRec nRec = (PosRec)car[i];
				if(nRec.mcmd=="SDO")
				{
					sarr.Add(nRec);
				}
			}
			return sarr;
		}

		/// <summary>
		/// Groups records by section under keys 0, 1, 2… in SDO order; each value is a list whose
		/// first element is the SDO record itself. The list must start with an SDO, because an
		/// earlier record would look up key -1, which holds no list.
		/// </summary>
		public Hashtable GetPosRecBySdo()
		{
			Hashtable tb = new Hashtable();
			string lsdo = "";
			int c = -1;
			for(int i=0;i<car.Count;i++)
			{
				PosRec nRec = (PosRec)car[i];
				if(nRec.mcmd=="SDO")
				{
					c++;
					ArrayList ar = new ArrayList();
					ar.Add(nRec);
					tb[c] = ar;
					lsdo = nRec.scmd;
				}
				else 
				{
					ArrayList ar = (ArrayList)tb[c];
					ar.Add(nRec);
				}
			}
			return tb;
		}

		/// <summary>
		/// Returns matching SDO records, every DP record whatever its section (so page numbers stay
		/// known), and the other records of matching sections. wabi becomes 1 when an EMI appears
		/// in the ABJ section, even if ABJ is not selected; otherwise it is left as passed in.
		/// </summary>
		public ArrayList GetSdoAr(string[] sdo,ref int wabi)
		{
			ArrayList sarr = new ArrayList();
			string lsdo = "";

			for(int i=0;i<car.Count;i++)
			{
				PosRec nRec = (PosRec)car[i];
				if(nRec.mcmd=="SDO")
				{
					if(IsSdo(sdo,nRec.scmd)==true)
					{
						sarr.Add(nRec);
					}
					lsdo = nRec.scmd;
				}
				else
				{
					if(nRec.mcmd=="DP")
					{
						sarr.Add(nRec);
					}
					else
					{
						if(lsdo=="ABJ")
						{
							if(nRec.mcmd=="EMI")
							{
								wabi = 1;
							}
						}
						if(IsSdo(sdo,lsdo)==true)
						{
							sarr.Add(nRec);
						}
					}
				}
			}
			return sarr;
		}

		/// <summary>
		/// Buckets non-DP records by page, relative to sp; records before the first DP count as
		/// page 1. Example: sp=2 and cnt=3 keeps pages 2 to 4 under keys 0 to 2, and a record on
		/// page 5 is ignored. maxp becomes key+1 of the last record kept in list order, and keys
		/// exist only for pages that got records.
		/// </summary>
		public Hashtable GetPagePosRec(ArrayList sdoar,int sp,int cnt,ref int maxp)
		{
			Hashtable pgHt = new Hashtable();
			int  pno = 1;

			for(int i=0;i<sdoar.Count;i++)
			{
				PosRec rec = (PosRec)sdoar[i];
				if(rec.mcmd=="DP")
				{
					pno = Convert.ToInt32(rec.scmd);
				}
				else
				{
					if(pno>=sp && pno<(sp+cnt))
					{
						ArrayList ar = (ArrayList)pgHt[pno-sp];
						if(ar==null)
						{
							ar = new ArrayList();
						}
						ar.Add(rec);
						pgHt[pno-sp] = ar;
						maxp = pno-sp+1;
					}
				}
			}
			return pgHt;
		}

		/// <summary>
		/// 公報パトスト用XSLを構築
		/// </summary>
		public void LoadXsl(string dname,string sxsl)
		{
			// Loads every kind's stylesheet from dname\XSL{sxsl}\gat-{kind}.xsl; a missing or
			// invalid file makes Load throw, which stops the loop with later slots still null.
			xsldtd = dname;
			xsl = new System.Xml.Xsl.XslTransform[kss.Length];
			for(int i=0;i<kss.Length;i++)
			{
				xsl[i] = new System.Xml.Xsl.XslTransform();
				string sdir = dname+"\\XSL"+sxsl+"\\gat-"+kss[i]+".xsl";
				xsl[i].Load(sdir);
			}
		}

		/// <summary>
		/// 公報パトスト用XSLを構築
		/// </summary>
		public void LoadXsl(string dname,string ks,string sxsl)
		{
			xsldtd = dname;
			xsl = new System.Xml.Xsl.XslTransform[kss.Length];
			// ks is a slash-separated list, lowercased before matching, so "A/S5" matches the a
			// and s5 entries; only kinds that StringUtil.IsAttrs accepts against that list get a
			// stylesheet, and the other slots stay null.
			string lks = ks.ToLower();
			string[] attrs = lks.Split('/');
			for(int i=0;i<kss.Length;i++)
			{
				if(StringUtil.IsAttrs(attrs,kss[i])==true)
				{
					xsl[i] = new System.Xml.Xsl.XslTransform();
					string sdir = dname+"\\XSL"+sxsl+"\\gat-"+kss[i]+".xsl";
					xsl[i].Load(sdir);
				}
			}
		}

		/// <summary>
		/// Exact, case-sensitive match against kss; returns null when the kind is unknown or its
		/// slot was not loaded. LoadXsl must have run first, or xsl is null.
		/// </summary>
		public System.Xml.Xsl.XslTransform GetXslHandle(string ks)
		{
			for(int i=0;i<xsl.Length;i++)
			{
				if(kss[i]==ks)
				{
					return xsl[i];
				}
			}
			return null;
		}

	
		/// <summary>
		/// Scans backwards and returns the latest record of the given type; the car parameter hides
		/// the field, so any list can be searched.
		/// </summary>
		public PosRec GetLastPosRec(ArrayList car,int gtype)
		{
			for(int i=car.Count-1;i>-1;i--)
			{
				PosRec rec = (PosRec)car[i];
				if(rec.type==gtype)
				{
					return rec;
				}
			}
			return null;
		}

  
		/// <summary>
		/// For a combined file the stored text length is used; otherwise the size of fname+".txt",
		/// or -1 when that file is missing.
		/// </summary>
		public int GetTxtFileLength(string fname)
		{
			int len = -1;
			if(m_doctype==1)
			{
				len = m_txtlen;
			}
			else
			{
				if(System.IO.File.Exists(fname+".txt")==true)
				{
					FileStream fs = new FileStream(fname+".txt",System.IO.FileMode.Open,System.IO.FileAccess.Read);
					len = (int)fs.Length;
					fs.Close();
				}
			}
			return len;
		}

		/// <summary>
		/// Fills rd2 for each TXF record of section scmd with the gap to the next such TXF's rd1;
		/// the last one gets the section's rd2 minus its rd1. Example: rd1 0, 40, 90 with section
		/// rd2 150 gives 40, 50, 60. DRJ is left untouched.
		/// </summary>
		public void MentePosRec(ArrayList car,string scmd)
		{
			PosRec rec = null;
			PosRec trec = null;

			int slx = 0;
			int swi = 0;
			if(scmd!="DRJ")
			{
				for(int i=0;i<car.Count;i++)
				{
					rec = (PosRec)car[i];
					if(rec.mcmd=="SDO")
					{
						if(rec.scmd==scmd)
						{
							slx = rec.rd1; swi = rec.rd2;
						}
					}
					else if(rec.mcmd=="TXF")
					{
						if(rec.scmd==scmd)
						{
							if(trec!=null)
							{
								trec.rd2 = rec.rd1 - trec.rd1;
							}
							trec = rec;
						}
					}
				}
				if(trec!=null)
				{
					trec.rd2 = swi - trec.rd1;
				}
			}
		}
		
		/// <summary>
		/// Example: val 125, div 10, fmt "000.0" gives "012.5"; the decimal mark follows the
		/// current culture.
		/// </summary>
		public string RealToString(int val,int div,string fmt)
		{
			float f = val;
			f = f / div;
			string s = f.ToString(fmt);
			return s;
		}

		/// <summary>
		/// delw is a comma-separated list of substrings removed in order; an empty delw returns msg
		/// unchanged. Example: msg "A(B)" with delw "(,)" gives "AB".
		/// </summary>
		public string DelWord(string msg,string delw)
		{
			string smsg = msg;
			if(delw!="")
			{
				string[] dw = delw.Split(',');
				for(int i=0;i<dw.Length;i++)
				{
					smsg = smsg.Replace(dw[i],"");
				}
			}
			return smsg;
		}


		public int InChar(char ss,char[] hss)
		{
			for(int i=0;i<hss.Length;i++)
			{
				if(hss[i]==ss)
					return i;
			}
			return -1;
		}

		/// <summary>
		/// Each marker character in han picks one conversion: '(' for parentheses, '0' for digits
		/// and hyphen, 'a' for Latin letters; other characters in han are ignored.
		/// </summary>
		public string ToHankaku(string msg,string han)
		{
			char[] hh = han.ToCharArray(); 
			for(int i=0;i<hh.Length;i++)
			{
				if(hh[i]=='(')
				{
					msg = ToHankakuFunc(msg,0);			// （）→()変換
				}
				else if(hh[i]=='0')
				{
					msg = ToHankakuFunc(msg,5);			// 全角数字→半角数字変換
				}
				else if(hh[i]=='a')
				{
					msg = ToHankakuFunc(msg,6);			// 全角英字→半角英字変換
				}
			}
			return msg;
		}

		/// <summary>
		/// The two tables are matched by position, so each full-width character is replaced by the
		/// half-width character at the same index; an unknown flag returns msg unchanged.
		/// </summary>
		public string ToHankakuFunc(string msg,int flg)
		{
			string rmsg = msg;
			char[] sss=null;
			char[] rrr=null;
			if(flg==0)
			{
				sss = "（）".ToCharArray();
				rrr = "()".ToCharArray();
			}
			else if(flg==5)
			{
				sss = "０１２３４５６７８９－".ToCharArray();
				rrr = "0123456789-".ToCharArray();
			}
			else if(flg==6)
			{
				sss = "ａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺ".ToCharArray();
				rrr = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
			}
			if(sss!=null)
			{
				char[] cc = msg.ToCharArray();
				int p;
				for(int i=0;i<cc.Length;i++)
				{
					p = InChar(cc[i],sss);
					if(p>-1)
					{
						cc[i] = rrr[p];
					}
				}
				rmsg = new string(cc);
			}
			return rmsg;
		}

		/// <summary>
		/// ib=-1 turns spacing off. Otherwise full-width parentheses become ASCII first, and then
		/// ib spaces follow every character with a code from 129 to 65199. Example: ib=1 turns
		/// "日本A" into "日 本 A".
		/// </summary>
		public string InsertSpace(string msg,int ib)
		{
			string rmsg = msg;
			if(ib!=-1)
			{
				string sp = "";
				for(int i=0;i<ib;i++)
				{
					sp += " ";
				}
				msg = msg.Replace("（","(").Replace("）",")");
				char[] cms = msg.ToCharArray();
				rmsg = "";
				for(int i=0;i<cms.Length;i++)
				{
					rmsg += cms[i];
					if(cms[i]>128 && cms[i]<65200)
					{
						rmsg += sp;
					}
				}
			}
			return rmsg;
		}

		/// <summary>
		/// 文字列の幅を計算 （半角文字は0.5として計算
		/// <param name="msg">計算文字列</param>
		/// <param name="f">文字フォント</param>
		/// </summary>
		public int CalcWidth(string msg,int f)
		{
			// Width counts EUC-JP bytes as half-width units. Example: "ab漢" is 4 bytes, so with
			// f=40 the width is 4*40/2=80; integer division drops any remainder.
			byte[] bs = enc.GetBytes(msg);
			return bs.Length*f/2;
		}

		/// <summary>
		/// 指定幅で折り返した行数から文字列の高さを返す
		/// <param name="msg">入力文字列</param>
		/// <param name="wi">文字列の幅</param>
		/// <param name="fs">文字の大きさ</param>
		/// <param name="rh">一行の高さ</param>
		/// </summary>
		public int CalcHeight(string msg,int wi,int fs,int rh)
		{
			// Each CRLF-separated line starts at one row and gains a row whenever the byte offset
			// times fs/2 reaches wi times the rows so far. Example: wi=400 and fs=40 with a
			// 45-byte line adds rows at bytes 20 and 40, giving 3 rows; an empty line still counts
			// 1. The result is rows times rh.
			msg = msg.Replace("\r\n","\t");
			string[] ss = msg.Split('\t');
			int clen = 0;
			int j=0;
			for(int i=0;i<ss.Length;i++)
			{
				byte[] bs = enc.GetBytes(ss[i]);
				int cc = 1;
				j=0;
				for(;j<bs.Length;j++)
				{
					if(j*fs/2 >= wi*cc)
					{
						cc++;
					}
				}
				clen += cc;
			}
			return rh*clen;
		}

		/// <summary>
		/// Result of CalcWordHeight: h is the total height and nai is the text with &lt;BR&gt;
		/// inserted at wrap points.
		/// </summary>
		public class CalcWord
		{
			public int h = 0;
			public string nai = "";
		}

		/// <summary>
		/// 文字列が指定幅以上の場合に、&lt;BR&gt;を入れて高さを返す
		/// <param name="msg">入力文字列</param>
		/// <param name="wi">文字列の幅</param>
		/// <param name="fs">文字の大きさ</param>
		/// <param name="rh">一行の高さ</param>
		/// </summary>
		public CalcWord CalcWordHeight(string msg,int wi,int fs,int rh)
		{
			// Counts width in half-width units: ASCII 1, other characters 2, tags 0, and an &...;
			// entity 1 (only its ';' counts). A row holds wi*2/fs units, e.g. 1600*2/40=80, which
			// is 40 full-width characters. The trailing empty piece from a final CRLF is not
			// counted as a row, but the CRLF is still written back.
			CalcWord clwd = new CalcWord();
			WsString ws = new WsString();

			msg = msg.Replace("\r\n","\t");
			string[] ss = msg.Split('\t');
			int clen = ss.Length;
			if(ss[ss.Length-1]=="")
			{
				clen--;
			}
			int ik=0;
			int j=0,i=0;
			char[] s;
			int i_in_tag = 0;
			int langth_back = 0;
			int i_in_amp = 0;
			for(int ii=0;ii<clen;ii++)
			{
				s = ss[ii].ToCharArray();
				int cc = 1;
				j = 0;

				i_in_tag = 0;
				langth_back = 0;
				i_in_amp = 0;

				for(i=0;i<s.Length;i++)
				{
					if(s[i]=='<')
					{
						i_in_tag = 1;
					}
					if(i_in_tag==0)
					{
						if(s[i]<128)
						{
							if(s[i]=='&')
							{
								i_in_amp = 1;
							}
							else if(s[i]==';')
							{
								i_in_amp = 0;
							}
							if(i_in_amp==0)
							{
								j++;
							}
							langth_back = 1;
						}
						else
						{
							j = j + 2;
							langth_back = 2;
						}
					}
					if(s[i]=='>')
					{
						i_in_tag = 0;
					}
					// A 2-unit character that crosses the limit goes to the next row: <BR> is
					// written before it, and the count restarts at that character's width. No <BR>
					// is added in front of a line's last character.
					if(j > wi*2/fs)
					{
						if(i<s.Length-1)
						{
							ws.Write("<BR>");
							cc++;
						}
						j = langth_back;
					}
					ws.Write(s[i]);
					// A row filled exactly, or past the limit, ends after this character, so the
					// count restarts at 0 for the next one.
					if(j >= wi*2/fs)
					{
						if(i<s.Length-1)
						{
							ws.Write("<BR>");
							cc++;
						}
						j = 0;
					}
				}
				ik += cc;
				if(ii<ss.Length-1)
				{
					ws.Write("\r\n");
				}
			}
			clwd.h = rh*ik;
			clwd.nai = ws.GetString();
			return clwd;
		}

		/// <summary>
		/// Turns one item node into markup by the attribute it carries: font writes a TXF text
		/// frame, thin writes a LINE, and id writes an EMI image. Missing numeric attributes
		/// default to 100. Sizes are written in tenths, so h=125 becomes HE=012.5.
		/// </summary>
		public void AddItem(XmlNode tNode,WsString ws)
		{
			XmlAttribute atr = tNode.Attributes["font"];
			if(atr!=null)
			{
				int fs = Convert.ToInt32(atr.Value);
				int h = XmlUtil.GetAttributeInt(tNode,"h",100);
				int w = XmlUtil.GetAttributeInt(tNode,"w",100);
				int x = XmlUtil.GetAttributeInt(tNode,"x",100);
				int y = XmlUtil.GetAttributeInt(tNode,"y",100);
				// y=-2 places the item at the lowest point reached so far (m_my).
				if(y==-2)
				{
					y = m_my;
				}
				// With vertical flow on, the running cursor replaces the item's own y, and after
				// writing, the item's height moves the cursor down.
				if(m_sy!=-1)
				{
					y = m_sy;
				}
				x += m_sx;
				int ib = XmlUtil.GetAttributeInt(tNode,"ib",-1);
				string delw = XmlUtil.GetAttributeText(tNode,"delw","");
				string text = DelWord(tNode.InnerText,delw);
				string han = XmlUtil.GetAttributeText(tNode,"han","");
				text = ToHankaku(text,han);
				text = InsertSpace(text,ib);
				// A zero width or height is computed from the cleaned text; h uses the item's rh
				// attribute as the row height.
				if(w==0)
				{
					w = CalcWidth(text,fs);
				}
				if(h==0)
				{
					int rh = XmlUtil.GetAttributeInt(tNode,"rh",-1);
					h = CalcHeight(text,w,fs,rh);
				}
				// Example: h=125, w=800, x=200, y=300, font 40 writes <TXF FR=0001 HE=012.5
				// WI=080.0 LX=0200 LY=0300 font=40>.
				ws.Write("<TXF FR=0001 HE=" + RealToString(h,10,"000.0") + " WI=" + RealToString(w,10,"000.0") + " LX=" +x.ToString("0000") + " LY=" +y.ToString("0000") + " font=" + fs.ToString() + ">");
				ws.Write(text);
				if(m_sy!=-1)
				{
					m_sy += h;
				}
			}
			else
			{
				// Lines ignore the m_sx and m_sy cursor and keep their own position.
				atr = tNode.Attributes["thin"];
				if(atr!=null)
				{
					int w = XmlUtil.GetAttributeInt(tNode,"w",100);
					int x = XmlUtil.GetAttributeInt(tNode,"x",100);
					int y = XmlUtil.GetAttributeInt(tNode,"y",100);
					int tp = XmlUtil.GetAttributeInt(tNode,"type",0);
					ws.Write("<LINE LX=" +x.ToString("0000") + " LY=" +y.ToString("0000") + " WI=" + RealToString(w,10,"000.0") + " THIN=" + atr.Value + " TYPE="+tp.ToString()+">");
				}
				else
				{
					atr = tNode.Attributes["id"];
					if(atr!=null)
					{
						int id = Convert.ToInt32(atr.Value);
						int h = XmlUtil.GetAttributeInt(tNode,"h",100);
						int w = XmlUtil.GetAttributeInt(tNode,"w",100);
						int x = XmlUtil.GetAttributeInt(tNode,"x",100);
						// Only a positive offset is added to image x, so a negative m_sx never
						// shifts images left.
						if(m_sx>0)
						{
							x = x + m_sx;
						}

						int y = XmlUtil.GetAttributeInt(tNode,"y",100);
						if(m_sy!=-1)
						{
							y = m_sy;
						}
						ws.Write("<EMI ID=" + id.ToString("000000") + " HE=" + RealToString(h,10,"000.0") + " WI=" + RealToString(w,10,"000.0") + " LX=" +x.ToString("0000") + " LY=" +y.ToString("0000") + ">");
						if(m_sy!=-1)
						{
							m_sy += h;
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes each item child of one row; other children are ignored.
		/// </summary>
		public void ItemDan(XmlNode pNode,WsString ws)
		{
			for(int i=0;i<pNode.ChildNodes.Count;i++)
			{
				if(pNode.ChildNodes[i].Name=="item")
				{
					AddItem(pNode.ChildNodes[i],ws);
				}
			}
		}

		/// <summary>
		/// Lays the dans children out as rows. dx children share a row, each shifted right by dxw,
		/// and after dx children x returns to 0 and y to where the last one ended. Example: dx=2
		/// and dxw=800 put children at x offsets 0 and 800. A new page starts at y 200 once a row
		/// would pass 2600.
		/// </summary>
		public void ItemDans(XmlNode pNode,WsString ws)
		{
			int y = XmlUtil.GetAttributeInt(pNode,"y",-1);
			if(y==-1)
			{
				y = m_my;
			}
			int fixh = XmlUtil.GetAttributeInt(pNode,"fixh",-1);
			int dxw = 0;
			int dx = XmlUtil.GetAttributeInt(pNode,"dx",-1);
			if(dx>-1)
			{
				dxw = XmlUtil.GetAttributeInt(pNode,"dxw",-1);
			}
			// With a fixed row height, the first row is checked before anything is written; a DP
			// record and a <DP N=....> tag are emitted together so that records and markup stay in
			// step.
			if(fixh!=-1)
			{
				if(y+fixh>2600)
				{
					m_page++;
					PosRec rec = new PosRec ();
					rec.mcmd = "DP";
					rec.scmd = m_page.ToString("0000");
					car.Add(rec);
					ws.Write("<DP N="+m_page.ToString("0000")+">");
					y = 200;
				}
			}
			int yy=0;
			for(int i=0;i<pNode.ChildNodes.Count;i++)
			{
				if(fixh!=-1)
				{
					// With a fixed height, the wrap check runs before the next child is placed, so
					// a page break never follows the last child.
					if(yy==dx)
					{
						m_sx = 0;
						yy=0;
						y = m_sy;
						if(y+fixh>2600)
						{
							m_page++;
							PosRec rec = new PosRec ();
							rec.mcmd = "DP";
							rec.scmd = m_page.ToString("0000");
							car.Add(rec);
							ws.Write("<DP N="+m_page.ToString("0000")+">");
							y = 200;
						}
					}
				}
				// Each child starts at the row's y; ItemDan moves m_sy down, and m_my keeps the
				// maximum for later y=-2 items.
				m_sy = y;
				ItemDan(pNode.ChildNodes[i],ws);
				if(m_my<m_sy)
				{
					m_my = m_sy;
				}
				if(dxw>-1)
				{
					m_sx += dxw;
					yy++;
					// Without a fixed height, the wrap runs after a child (except the last), and
					// the break test uses the bottom reached rather than y plus a height.
					if(fixh==-1)
					{
						if(i<pNode.ChildNodes.Count-1)
						{
							if(yy==dx)
							{
								m_sx = 0;
								yy=0;
								y = m_sy;
								if(y>2600)
								{
									m_page++;
									PosRec rec = new PosRec ();
									rec.mcmd = "DP";
									rec.scmd = m_page.ToString("0000");
									car.Add(rec);
									ws.Write("<DP N="+m_page.ToString("0000")+">");
									y = 200;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Wraps one sdo node's items and dans rows in an &lt;SDO id&gt; ... &lt;/SDO&gt; pair.
		/// </summary>
		public void AddItems(XmlNode pNode,WsString ws,string sdo)
		{
			ws.Write("<SDO "+sdo+">");
			for(int i=0;i<pNode.ChildNodes.Count;i++)
			{
				if(pNode.ChildNodes[i].Name=="item")
				{
					AddItem(pNode.ChildNodes[i],ws);
				}
				else if(pNode.ChildNodes[i].Name=="dans")
				{
					ItemDans(pNode.ChildNodes[i],ws);
				}
			}
			ws.Write("</SDO>");
		}

		/// <summary>
		/// Rebuilds car from chunk dno's 14-byte records, reading until a short read. Each type-1
		/// record's rd2 becomes the distance to the next type-1 record, and the last one runs to
		/// the chunk end. Example: offsets 0, 120 and 300 with a 500-byte chunk give 120, 180 and
		/// 200. Always returns true.
		/// </summary>
		public bool GetPosInfo(int dno)
		{
			car.Clear();
			MemoryStream ms = new MemoryStream(m_posbuf[dno]);
			if(ms!=null)
			{
				string err="";
				int slen = m_sgmlbuf[dno].Length;
				byte[] bf = new byte[14];
				PosRec rec1;
				int first=-1;
				for(int n = ms.Read(bf,0,14);n==14;n=ms.Read(bf,0,14))
				{
					PosRec rec2=new PosRec(bf,ref err);
					if(rec2.type==1)
					{
						if(first!=-1)
						{
							rec1 = GetLastPosRec(car,1);
							if(rec1!=null)
							{
								rec1.rd2 = rec2.rd - rec1.rd;
							}
						}
						else
						{
							first = rec2.rd;
						}
						rec2.rd2 = slen - rec2.rd;
					}
					car.Add(rec2);
				}
				ms.Close();
			}
			return true;
		}


		/// <summary>
		/// Builds the version 2 layout: takes text from the gazette marker onward, repairs three
		/// empty-element tag kinds so the text parses as XML, applies the kind's stylesheet, parses
		/// the result into m_sdoc, and then writes one SDO record and markup block per sdo child
		/// into m_nai. Without the marker nothing is built.
		/// </summary>
		public void GetPosInfoPVer2(PatDoc pd)
		{
			string kss;
			StringUtil su = new StringUtil();
			kss = su.ReadFileString(pd.m_tms,su.mEncEUC);
			string ds="<DES-GAZ>";
			if(ks=="dgc")
			{
				ds = "<COR-DES-GAZ>";
			}
			int m = kss.IndexOf(ds);
			if(m>-1)
			{
				WsString ws = new WsString();

				XmlDocument xd1 = new XmlDocument();
				kss = kss.Substring(m);
				kss = kss.Replace("\r\n","");
				int n=0;
				// The '/' is put right before each '>' so the tag closes itself: <IMAGE a="1">
				// becomes <IMAGE a="1"/>. The same is done for the two loops that follow.
				n = kss.IndexOf("<IMAGE ");
				while(n>-1)
				{
					int r = kss.IndexOf(">",n);
					if(r>-1)
					{
						kss = kss.Insert(r,"/");
						n = r;
					}
					n = kss.IndexOf("<IMAGE ",n);
				}
				n=0;
				n = kss.IndexOf("<PART-DESIGN ");
				while(n>-1)
				{
					int r = kss.IndexOf(">",n);
					if(r>-1)
					{
						kss = kss.Insert(r,"/");
						n = r;
					}
					n = kss.IndexOf("<PART-DESIGN ",n);
				}
				n=0;
				n = kss.IndexOf("<ATTORNEY-RIGHT ");
				while(n>-1)
				{
					int r = kss.IndexOf(">",n);
					if(r>-1)
					{
						kss = kss.Insert(r,"/");
						n = r;
					}
					n = kss.IndexOf("<ATTORNEY-RIGHT ",n);
				}
				xd1.LoadXml(kss);
				System.Xml.Xsl.XslTransform xIt = GetXslHandle(ks);
				StringWriter stw = new StringWriter();
				XmlTextWriter xtw = new XmlTextWriter(stw);
				try
				{
					xIt.Transform(xd1,null,xtw,null);
					ws.Write(stw.ToString());
				}
				catch(System.Xml.Xsl.XsltException)
				{
				}
				string snw = ws.GetString();
				ws = new WsString();
				m_sdoc = new XmlDocument();
				m_sdoc.LoadXml(snw);
				XmlNode sRoot = m_sdoc.SelectSingleNode("document");
				// Page 1 is opened only when the first section arrives, so a result with no sdo
				// children has no DP record.
				m_page = -1;
				for(int i=0;i<sRoot.ChildNodes.Count;i++)
				{
					if(sRoot.ChildNodes[i].Name=="sdo")
					{
						XmlAttribute atr = sRoot.ChildNodes[i].Attributes["id"];
						if(atr!=null)
						{
							PosRec sr = new PosRec();
							sr.mcmd = "SDO";
							sr.scmd = atr.Value;
							sr.m_sNode = sRoot.ChildNodes[i];
							car.Add(sr);
							// rd and rd2 are positions in the markup reported by ws.curPos, so the
							// section record spans exactly what AddItems wrote.
							sr.rd = ws.curPos;
							sr.rd1 = 0;
							PosRec rec;
							if(m_page==-1)
							{
								m_page = 1;
								rec = new PosRec ();
								rec.mcmd = "DP";
								rec.scmd = m_page.ToString("0000");
								car.Add(rec);
								ws.Write("<DP N="+m_page.ToString("0000")+">");
							}
							AddItems(sRoot.ChildNodes[i],ws,atr.Value);
							sr.rd2 = ws.curPos - sr.rd;
							// An npage attribute ends the page after this section: the next
							// section starts on a new DP record and tag.
							XmlAttribute natr = sRoot.ChildNodes[i].Attributes["npage"];
							if(natr!=null)
							{
								m_page++;
								rec = new PosRec ();
								rec.mcmd = "DP";
								rec.scmd = m_page.ToString("0000");
								car.Add(rec);
								ws.Write("<DP N="+m_page.ToString("0000")+">");
							}
						}
					}
				}
				m_nai = ws.GetString();
			}
		}

		/// <summary>
		/// Reads binary records from the position stream if there is one, otherwise from stream 2
		/// of the document. Version 0 records are 14 bytes and get type-1 spans as in
		/// GetPosInfo(int), using pd.m_txtlen as the end; other versions use 34-byte records and
		/// keep every one. Reading stops at the first short read.
		/// </summary>
		public void GetPosInfoPVerOther(PatDoc pd)
		{
			string err="";
			if(pd.m_pms!=null)
			{
				if(pd.m_pver==0)
				{
					int slen = pd.m_txtlen;
					byte[] bf = new byte[14];
					PosRec rec;
					int first=-1;
					PosRec nRec;
					int n = pd.m_pms.Read(bf,0,14);
					for(;n==14;n=pd.m_pms.Read(bf,0,14))
					{
						nRec=new PosRec(bf,ref err);
						if(nRec.type==1)
						{
							if(first!=-1)
							{
								rec = GetLastPosRec(car,1);
								if(rec!=null)
								{
									rec.rd2 = nRec.rd - rec.rd;
								}
							}
							else
							{
								first = nRec.rd;
							}
							nRec.rd2 = slen - nRec.rd;
						}
						car.Add(nRec);
					}
				}
				else
				{
					byte[] bf = new byte[34];
					string s="";

					int n = pd.m_pms.Read(bf,0,34);
					for(;n==34;n=pd.m_pms.Read(bf,0,34))
					{
						PosRec nRec=new PosRec(bf,ref err);
						if(nRec.mcmd=="SDO")
						{
							s = nRec.scmd;
						}
						if(s=="ABJ" || s=="SRJ")
						{
							car.Add(nRec);
						}
						else
						{
							car.Add(nRec);
						}
					}
				}
			}
			else
			{
				if(pd.m_doctype==0)
				{
					if(pd.m_pver==0)
					{
						int slen = pd.m_txtlen;
						byte[] bf = new byte[14];
						PosRec rec;
						int first=-1;
						PosRec nRec;
						int n = pd.Read(bf,0,14,2);
						for(;n==14;n=pd.Read(bf,0,14,2))
						{
							nRec=new PosRec(bf,ref err);
							if(nRec.type==1)
							{
								if(first!=-1)
								{
									rec = GetLastPosRec(car,1);
									if(rec!=null)
									{
										rec.rd2 = nRec.rd - rec.rd;
									}
								}
								else
								{
									first = nRec.rd;
								}
								nRec.rd2 = slen - nRec.rd;
							}
							car.Add(nRec);
						}
					}
					else
					{
						byte[] bf = new byte[34];
						string s="";

						int n = pd.Read(bf,0,34,2);
						for(;n==34;n=pd.Read(bf,0,34,2))
						{
							PosRec nRec=new PosRec(bf,ref err);
							if(nRec.mcmd=="SDO")
							{
								s = nRec.scmd;
							}
							if(s=="ABJ" || s=="SRJ")
							{
								car.Add(nRec);
							}
							else
							{
								car.Add(nRec);
							}
						}
					}
				}
				else if(pd.m_doctype==1)
				{
					
					// In a combined file the records are read from the start of stream 2, so it is
					// rewound first.
					pd.Seek(0,System.IO.SeekOrigin.Begin,2);
					int slen = pd.m_txtlen;
					byte[] bf = new byte[14];
					PosRec rec;
					int first=-1;
					PosRec nRec;

					int n = pd.Read(bf,0,14,2);
					for(;n==14;n=pd.Read(bf,0,14,2))
					{
						nRec=new PosRec(bf,ref err);
						if(nRec.type==1)
						{
							if(first!=-1)
							{
								rec = GetLastPosRec(car,1);
								if(rec!=null)
								{
									rec.rd2 = nRec.rd - rec.rd;
								}
							}
							else
							{
								first = nRec.rd;
							}
							nRec.rd2 = slen - nRec.rd;
						}
						car.Add(nRec);
					}
				}
			}
		}

		/// <summary>
		/// Example: "C:\d\abc.xml" gives ftitle "abc" and ffname "C:\d\abc"; the name is cut at its
		/// first dot, so "a.b.xml" gives "a".
		/// </summary>
		public void GetTDir(string fname)
		{
			FileInfo fi = new FileInfo(fname);
			string f = fi.Name;
			string[] ftt = f.Split('.');
			ftitle = ftt[0];
			ffname = fi.DirectoryName+"\\"+ftt[0];			
		}

		/// <summary>
		/// Clears car and loads records through the XML path for version 2 or the binary path
		/// otherwise; returns false without loading when the document has no kind code.
		/// </summary>
		public bool GetPosInfo(PatDoc pd)
		{
			car.Clear();
			if(pd.m_ks!="")
			{
				ks = pd.m_ks;
				if(pd.m_pver==2)
				{
					GetPosInfoPVer2(pd);
				}
				else
				{
					GetPosInfoPVerOther(pd);
				}
			}
			else
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Maps u6, u and y9 (any case) to the kind whose DTD and stylesheet they share; any other
		/// code is returned as given, case kept.
		/// </summary>
		public string GetKindDtd(string ks)
		{
			string gks = ks;
			if(ks.ToLower()=="u6")
			{
				gks = "a6";
			}
			else if(ks.ToLower()=="u")
			{
				gks = "a";
			}
			else if(ks.ToLower()=="y9")
			{
				gks = "b9";
			}
			return gks;
		}

		/// <summary>
		/// Maps a kind code to the upper-case value written as kind-of-st16; codes not listed are
		/// just upper-cased, e.g. "a5" gives "A5".
		/// </summary>
		public string GetKindSt16(string gks)
		{
			string rgks="";

			string st = gks.ToUpper();
			if(st=="B9")
			{
				rgks = "B2";
			}
			else if(st=="BC")
			{
				rgks = "B6";
			}
			else if(st=="Y9")
			{
				rgks = "Y2";
			}
			else if(st=="S")
			{
				rgks = "A1";
			}
			else if(st=="S5")
			{
				rgks = "A5";
			}
			else if(st=="S6")
			{
				rgks = "A6";
			}
			else if(st=="T")
			{
				rgks = "A";
			}
			else if(st=="T5")
			{
				rgks = "A5";
			}
			else if(st=="T6")
			{
				rgks = "A6";
			}
			else if(st=="U9")
			{
				rgks = "U";
			}
			else if(st=="UC")
			{
				rgks = "U6";
			}
			else
			{
				rgks = st;
			}
			return rgks;
		}

		/// <summary>
		/// taglvl is a stack of open tags. Closing tag T pops everything above T and T itself and
		/// returns their closers innermost first. Example: stack [sub,u] closing sub gives
		/// "&lt;/u&gt;&lt;/sub&gt;". When T is absent the whole stack is still emptied, and "" is
		/// returned.
		/// </summary>
		public string GetTojiTag(ArrayList taglvl,string tag)
		{
			string rtag = "";
			for(int i=taglvl.Count-1;i>-1;i--)
			{
				string s = (string)taglvl[i];
				if(s==tag)
				{
					taglvl.RemoveAt(i);
					rtag += "</"+s+">";
					return rtag;
				}
				else
				{
					taglvl.RemoveAt(i);
					rtag += "</"+s+">";
				}
			}
			return "";
		}

		/// <summary>
		/// Turns bracket markup into HTML-like text: SB, SP, U and HAN become sub, sup, u and han;
		/// EMI becomes an img link and GAI a gai placeholder; BR and unknown tags are dropped; text
		/// is copied. Example: "&lt;SB&gt;2&lt;/SB&gt;" gives "&lt;sub&gt;2&lt;/sub&gt;". Tags
		/// still open at the end are not closed.
		/// </summary>
		public string GetTextNai(string nai)
		{
			ArrayList taglvl = new ArrayList();
			char[] t = nai.ToCharArray();
			StringUtil su = new StringUtil();
			WsString ws = new WsString();
			string cs = "";
			int mc = 0;
			for(int n=0;n<t.Length;n++)
			{
				if(t[n]=='<')
				{
					mc = 1;
				}
				else if(t[n]=='>')
				{
					string[] tt = cs.Split(' ');
					if(tt[0]=="BR")
					{
					}
					else if(tt[0]=="SB")
					{
						taglvl.Add("sub");
						ws.Write("<sub>");
					}
					else if(tt[0]=="/SB")
					{
						string rs = GetTojiTag(taglvl,"sub");
						if(rs!="")
						{
							ws.Write(rs);
						}
					}
					else if(tt[0]=="SP")
					{
						taglvl.Add("sup");
						ws.Write("<sup>");
					}
					else if(tt[0]=="/SP")
					{
						string rs = GetTojiTag(taglvl,"sup");
						if(rs!="")
						{
							ws.Write(rs);
						}
					}
					else if(tt[0]=="U")
					{
						taglvl.Add("u");
						ws.Write("<u>");
					}
					else if(tt[0]=="/U")
					{
						string rs = GetTojiTag(taglvl,"u");
						if(rs!="")
						{
							ws.Write(rs);
						}
					}
					else if(tt[0]=="HAN")
					{
						taglvl.Add("han");
						ws.Write("<han>");
					}
					else if(tt[0]=="/HAN")
					{
						string rs = GetTojiTag(taglvl,"han");
						if(rs!="")
						{
							ws.Write(rs);
						}
					}
					else if(tt[0]=="EMI")
					{
						string id = su.GetTagValue(cs,"ID");
						// With m_flow set, the link goes to the flow page carrying form, database,
						// document and image ids; otherwise it names the image file by ftitle.
						if(m_flow!="")
						{
							ws.Write("<img src=\"MainPage.aspx?xmlform="+m_xmlform+"&flow="+m_flow+"&pdb="+m_pdb+"&id="+m_mid.ToString()+"&iid="+id+"\" id=\""+id+"\"/>");
						}
						else
						{
							ws.Write("<img src=\"ShowImage.aspx?dat="+ftitle+".img&id="+id+"\" id=\""+id+"\"/>");
						}
					}
					else if(tt[0]=="GAI")
					{
						string id = su.GetTagValue(cs,"ID");
						ws.Write("<gai id=\""+id+"\"/>");
					}
					mc = 0;
					cs = "";
				}
				else
				{
					if(mc==1)
						cs += t[n];
					else
						ws.Write(t[n]);
				}
			}
			string s = ws.GetString();
			return s;
		}

		/// <summary>
		/// Runs the XML path: GetXmlNai rebuilds section XML with page markers, ExBrLine removes
		/// layout line breaks, and GetPageBody splits the text into pages. Each page is wrapped in
		/// a gazette root, transformed and written by GetSgmlDataFromDvd into markup and records.
		/// Every max pages become one TxtPosRec chunk.
		/// </summary>
		public ArrayList GetSgmlStream(MemoryStream fs,int kstype,string[] sdo,ref string err,int max,string cdver)
		{
			ArrayList rar = new ArrayList();
			string nai = GetXmlNai(fs,kstype,cdver);
			if(nai!="")
			{
				car.Clear();
				string xmsg="";
				try
				{
					TxtPosRec tr = new TxtPosRec();
					// Section state is reset so the first page opens a fresh section and page
					// record.
					m_page = -1;
					lsdo = "";
					lRec = null;
					WsString ws = new WsString(WsString.WS_EUC);
					nai = ExBrLine(nai);
					ArrayList pna = GetPageBody(nai);
					int m = 0;
					int imgid=-1;
					for(int i=0;i<pna.Count;i++)
					{
						PageBodyInfo pbi = (PageBodyInfo)pna[i];
						XmlDocument xd1 = new XmlDocument();
						xmsg="<?xml version=\"1.0\" encoding=\"SHIFT-JIS\" ?>";
						xmsg+="<?xml-stylesheet type=\"text/xsl\" href=\""+xsldtd+"\\XSL\\gat-"+ks+".xsl\" ?>";
						xmsg+="<!DOCTYPE jp-official-gazette PUBLIC \"-//JPO//DTD PUBLISHED PATENT/UTILITY MODEL APPLICATION 1.0//EN\" \""+xsldtd+"\\DTD\\gat-"+GetKindDtd(ks)+".dtd\" []>";
						xmsg+="<jp-official-gazette kind-of-jp=\""+ks.ToUpper()+"\" kind-of-st16=\""+GetKindSt16(ks)+"\" lang=\"ja\" dtd-version=\"1.0\" country=\"JP\" xmlns:jp=\"http://www.jpo.go.jp\">";
						xmsg+=pbi.body;
						xmsg+="</jp-official-gazette>";
						xd1.LoadXml(xmsg);
						XmlNamespaceManager xnm = new XmlNamespaceManager(xd1.NameTable);
						xnm.AddNamespace("jp","http://www.jpo.go.jp");
						xnm.AddNamespace("jpopc","http://www.jpo.go.jp");
						// The image id comes from the first page that has one: the chosen-drawing
						// element first, otherwise the first figure's img. It is stored
						// zero-based, so id 3 becomes 2.
						if(imgid==-1)
						{
							XmlNode iin = xd1.SelectSingleNode("jp-official-gazette/jp:image-of-chosen-drawing/img",xnm);
							if(iin!=null)
							{
								XmlAttribute atr = iin.Attributes["id"];
								if(atr!=null)
								{
									imgid = Convert.ToInt32(atr.Value)-1;
								}
							}
							else
							{
								iin = xd1.SelectSingleNode("jp-official-gazette/drawings/figure[position()=1]/img");
								if(iin!=null)
								{
									XmlAttribute atr = iin.Attributes["id"];
									if(atr!=null)
									{
										imgid = Convert.ToInt32(atr.Value)-1;
									}
								}
							}
						}
						// The stylesheet is looked up through GetKindDtd, so kinds sharing a DTD
						// share it; a page with no stylesheet is skipped, and a transform error
						// only sets err.
						System.Xml.Xsl.XslTransform xIt = GetXslHandle(GetKindDtd(ks));
						if(xIt!=null)
						{
							StringWriter stw = new StringWriter();
							XmlTextWriter xtw = new XmlTextWriter(stw);
							try
							{
								xIt.Transform(xd1,null,xtw,null);
								string snw = stw.ToString();
								if(snw!="")
								{
									GetSgmlDataFromDvd(ws,snw,pbi.page,tr.car);
								}
							}
							catch(System.Xml.Xsl.XsltException e)
							{
								err = e.Message;
							}
						}
						m++;
						// At each chunk boundary the open section is closed and lsdo cleared; the
						// next chunk has a new record list, so its first section opens with its
						// own SDO record. Example: max=2 over 5 pages gives chunks of 2, 2 and 1.
						if(m==max)
						{
							if(lsdo!="")
							{
								ws.Write("</SDO>");
								lsdo = "";
							}
							ws.Flush();
							tr.ms = ws.GetStream();
							rar.Add(tr);
							ws = new WsString(WsString.WS_EUC);
							tr = new TxtPosRec();
							m = 0;
						}
					}
					if(m>0)
					{
						if(lsdo!="")
						{
							ws.Write("</SDO>");
							lsdo = "";
						}
						ws.Flush();
						tr.ms = ws.GetStream();
						rar.Add(tr);
					}
					string ncc = ftitle;
					// Titles longer than 8 characters lose their first two, e.g. "JP12345678"
					// becomes "12345678".
					if(ncc.Length>8)
					{
						ncc = ncc.Substring(2);
					}
					m_choosen.Add(ks.ToUpper()+","+ncc+","+imgid.ToString());
				}
				catch
				{
				}
			}
			return rar;
		}

		/// <summary>
		/// Walks the same pages as GetSgmlStream only to find the chosen image id; it transforms
		/// nothing, builds the DTD name from ks directly, and lets exceptions propagate.
		/// </summary>
		public void GetChoosenImg(MemoryStream fs,int kstype,string[] sdo,ref string err,string cdver)
		{
			string nai = GetXmlNai(fs,kstype,cdver);
			if(nai!="")
			{
				car.Clear();
				string xmsg="";
				TxtPosRec tr = new TxtPosRec();
				m_page = -1;
				lsdo = "";
				lRec = null;
				WsString ws = new WsString(WsString.WS_EUC);
				nai = ExBrLine(nai);
				ArrayList pna = GetPageBody(nai);
				int imgid=-1;
				for(int i=0;i<pna.Count;i++)
				{
					PageBodyInfo pbi = (PageBodyInfo)pna[i];
					XmlDocument xd1 = new XmlDocument();
					xmsg="<?xml version=\"1.0\" encoding=\"SHIFT-JIS\" ?>";
					xmsg+="<?xml-stylesheet type=\"text/xsl\" href=\""+xsldtd+"\\XSL\\gat-"+ks+".xsl\" ?>";
					xmsg+="<!DOCTYPE jp-official-gazette PUBLIC \"-//JPO//DTD PUBLISHED PATENT/UTILITY MODEL APPLICATION 1.0//EN\" \""+xsldtd+"\\DTD\\gat-"+ks+".dtd\" []>";
					xmsg+="<jp-official-gazette kind-of-jp=\""+ks.ToUpper()+"\" kind-of-st16=\""+GetKindSt16(ks)+"\" lang=\"ja\" dtd-version=\"1.0\" country=\"JP\" xmlns:jp=\"http://www.jpo.go.jp\">";
					xmsg+=pbi.body;
					xmsg+="</jp-official-gazette>";
					xd1.LoadXml(xmsg);
					XmlNamespaceManager xnm = new XmlNamespaceManager(xd1.NameTable);
					xnm.AddNamespace("jp","http://www.jpo.go.jp");
					xnm.AddNamespace("jpopc","http://www.jpo.go.jp");
					if(imgid==-1)
					{
						XmlNode iin = xd1.SelectSingleNode("jp-official-gazette/jp:image-of-chosen-drawing/img",xnm);
						if(iin!=null)
						{
							XmlAttribute atr = iin.Attributes["id"];
							if(atr!=null)
							{
								imgid = Convert.ToInt32(atr.Value)-1;
							}
						}
						else
						{
							iin= xd1.SelectSingleNode("jp-official-gazette/drawings/figure[position()=1]/img");
							if(iin!=null)
							{
								XmlAttribute atr = iin.Attributes["id"];
								if(atr!=null)
								{
									imgid = Convert.ToInt32(atr.Value)-1;
								}
							}
						}
					}
				}
				string ncc = ftitle;
				if(ncc.Length>8)
				{
					ncc = ncc.Substring(2);
				}
				m_choosen.Add(ks.ToUpper()+","+ncc+","+imgid.ToString());
			}
		}

		/// <summary>
		/// Decodes m_posbuf[0] as 4-byte command, 6-byte id and 4-byte offset records. It prefers
		/// an EMI tag that ends the ABJ section's text right before the closing tag, then the first
		/// EMI found in the DRJ text, returning a zero-based image number or -1.
		/// </summary>
		public int GetChoosenImageNo()
		{
			int rs = -1;
			int n = 0;
			int bj = -1;
			int ab = -1;
			int chosen = -1;
			int drj = -1;
			int rti=-1;
			string xcmd="";
			string sdo = "";
			string id = "";
			int pos;
			int sdno = -1;
			byte[] fbuf = m_sgmlbuf[0];
			char[] cT = " ".ToCharArray();
			int sdc = -1;
			string s;
			while(n<m_posbuf[0].Length)
			{
				xcmd = ByteFunc.SubString(m_posbuf[0],n,4);
				n += 4;
				xcmd = xcmd.TrimEnd(cT);
				if(xcmd=="SDO")
				{
					sdo = ByteFunc.SubString(m_posbuf[0],n,6);
					n += 6;
				}
				else
				{
					id = ByteFunc.SubString(m_posbuf[0],n,6);
					n += 6;
				}
				pos = ByteFunc.SubInt(m_posbuf[0],n);
				n += 4;
				// Non-SDO records keep the id of the last SDO, so an EMI is judged by the section
				// it sits in.
				sdo = sdo.TrimEnd(cT);
				if(xcmd=="SDO")
				{
					if(sdo=="ABJ")
					{
						sdno = pos;
					}
					else if(sdo=="CLJ")
					{
						if(sdno>-1)
						{
							sdc = pos;
						}
					}
					else if(sdo=="DRJ")
					{
						drj = pos;
					}
					else
					{
						if(drj>-1)
						{
							rti = pos;
						}
					}
				}
				else if(xcmd=="EMI")
				{
					if(sdo=="ABJ")
					{
						if(bj==-1)
						{
							bj = Convert.ToInt32(id)-1;
						}
					}
					else if(sdo=="DRJ")
					{
						if(ab==-1)
						{
							ab = Convert.ToInt32(id)-1;
						}
					}
				}
			}
			// CLJ's offset marks where ABJ's text ends; the last six characters are skipped, the
			// length of the </SDO> closer this class writes, and the tag just before them is
			// tested.
			if(sdno>-1 && sdc>-1)
			{
				s = enc.GetString(fbuf,sdno,sdc-sdno);
				if(s.Substring(s.Length-7,1)==">")
				{
					n = s.LastIndexOf("<",s.Length-7);
					string t1=s.Substring(n,s.Length-6-n);
					if(t1.IndexOf("<EMI ")==0)
					{
						StringUtil su1 = new StringUtil();
						int id1 = su1.GetTagValInt(t1,"ID",-1);
						if(id1>-1)
						{
							chosen = id1-1;
						}
					}
				}
			}
			// Without an image ending the abstract, the DRJ text is searched up to the section
			// after it (or the buffer end) for its first EMI tag.
			if(chosen==-1)
			{
				if(drj>-1)
				{
					s = "";
					if(rti==-1)
					{
						s = enc.GetString(fbuf,drj,fbuf.Length-drj);
					}
					else
					{
						s = enc.GetString(fbuf,drj,rti-drj);
					}
					n = s.IndexOf("<EMI ");
					if(n>-1)
					{
						pos = s.IndexOf(">",n);
						string ss = s.Substring(n,pos-n+1);
						StringUtil su1 = new StringUtil();
						int id1 = su1.GetTagValInt(ss,"ID",-1);
						if(id1>-1)
						{
							ab = id1-1;
						}
					}
				}
			}
			if(chosen>-1)
			{
				rs = chosen;
			}
			else
			{
				if(ab>-1)
				{
					rs = ab;
				}
			}
			return rs;
		}

		/// <summary>
		/// Fills m_sgmlbuf and m_posbuf by document version and returns true even when nothing was
		/// selected. Version 0 copies the text stream and packs car; version 1 builds chunks
		/// through GetSgmlStream; version 2 encodes m_nai. Only version 0 records a chosen image
		/// here, while version 1 records it inside GetSgmlStream.
		/// </summary>
		public bool GetSgmlBuf(PatDoc pd,string[] sdo,int kstype,int flg,ref string err ,int max,string cdver)
		{
			m_sgmlbuf = null;
			m_posbuf = null;

			ArrayList sdoArr = GetSdoPosRec(sdo);
			if(sdoArr.Count>0)
			{
				if(pd.m_pver==0)
				{
					if(pd.m_tms!=null)
					{
						pd.m_tms.Seek(0,System.IO.SeekOrigin.Begin);
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[pd.m_tms.Length];
						pd.m_tms.Read(m_sgmlbuf[0],0,(int)pd.m_tms.Length);
						m_posbuf = new byte[1][];
						// The packed records keep only SDO, DP, RTI and EMI entries, which is what
						// GetPosInfo(int) and GetChoosenImageNo read back.
						m_posbuf[0] = GetPosBuf(sdo,car,flg,ref err);
						int ri = GetChoosenImageNo();
						m_choosen.Add(ks.ToUpper()+","+pd.m_ftitle+","+ri.ToString());
					}
				}
				else if(pd.m_pver==1)
				{
					ArrayList tar = GetSgmlStream(pd.m_tms,kstype,sdo,ref err,max,cdver);
					if(tar.Count>0)
					{
						m_sgmlbuf = new byte[tar.Count][];
						m_posbuf = new byte[tar.Count][]; 
						for(int i=0;i<tar.Count;i++)
						{
							TxtPosRec tr = (TxtPosRec)tar[i];
							m_sgmlbuf[i] = new byte[tr.ms.Length];
							tr.ms.Seek(0,System.IO.SeekOrigin.Begin);
							tr.ms.Read(m_sgmlbuf[i],0,(int)tr.ms.Length);
							tr.ms.Close();
							m_posbuf[i] = GetPosBuf(sdo,tr.car,flg,ref err);
						}
					}
				}
				else if(pd.m_pver==2)
				{
					byte[] txtbuf = enc.GetBytes(m_nai);
					MemoryStream ms = new MemoryStream(txtbuf);
					if(ms!=null)
					{
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[ms.Length];
						ms.Read(m_sgmlbuf[0],0,(int)ms.Length);
						ms.Close();
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosBuf(sdo,car,flg,ref err);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Like GetSgmlBuf, but for version 1 it hands only the first chunk's markup stream and
		/// packed record stream to the document object instead of filling the byte buffers.
		/// </summary>
		public bool GetSgmlMem(PatDoc pd,string[] sdo,int kstype,int flg,ref string err ,int max,string cdver)
		{
			m_sgmlbuf = null;
			m_posbuf = null;

			ArrayList sdoArr = GetSdoPosRec(sdo);
			if(sdoArr.Count>0)
			{
				if(pd.m_pver==0)
				{
					if(pd.m_tms!=null)
					{
						int ri = GetChoosenImageNo();
						m_choosen.Add(ks.ToUpper()+","+pd.m_ftitle+","+ri.ToString());
					}
				}
				else if(pd.m_pver==1)
				{
					ArrayList tar = GetSgmlStream(pd.m_tms,kstype,sdo,ref err,max,cdver);
					if(tar.Count>0)
					{
						TxtPosRec tr = (TxtPosRec)tar[0];
						pd.m_xtms = tr.ms;
						pd.m_xpms = GetPosMem(sdo,tr.car,flg,ref err);
					}
				}
				else if(pd.m_pver==2)
				{
					byte[] txtbuf = enc.GetBytes(m_nai);
					MemoryStream ms = new MemoryStream(txtbuf);
					if(ms!=null)
					{
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[ms.Length];
						ms.Read(m_sgmlbuf[0],0,(int)ms.Length);
						ms.Close();
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosBuf(sdo,car,flg,ref err);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A null filter selects every section, so any document with a section record is processed;
		/// only the chosen image id is computed.
		/// </summary>
		public bool GetChoosenImgData(PatDoc pd,int kstype,ref string err,string cdver)
		{
			string[] sdo = null;
			int flg = 0;
			m_sgmlbuf = null;
			m_posbuf = null;

			ArrayList sdoArr = GetSdoPosRec(sdo);
			if(sdoArr.Count>0)
			{
				if(pd.m_pver==0)
				{
					if(pd.m_tms!=null)
					{
						pd.m_tms.Seek(0,System.IO.SeekOrigin.Begin);
						m_sgmlbuf = new byte[1][];
						m_sgmlbuf[0] = new byte[pd.m_tms.Length];
						pd.m_tms.Read(m_sgmlbuf[0],0,(int)pd.m_tms.Length);
						m_posbuf = new byte[1][];
						m_posbuf[0] = GetPosBuf(sdo,car,flg,ref err);
						int ri = GetChoosenImageNo();
						m_choosen.Add(ks.ToUpper()+","+pd.m_ftitle+","+ri.ToString());
					}
				}
				else if(pd.m_pver==1)
				{
					GetChoosenImg(pd.m_tms,kstype,sdo,ref err,cdver);
				}
				else if(pd.m_pver==2)
				{
				}
			}
			return true;
		}
		
		/// <summary>
		/// Packs records as 14-byte entries: command padded with spaces to 4 bytes, id padded to 6,
		/// then rd as a 4-byte integer at byte 10. Other record kinds are left out, so TXF lengths
		/// do not survive the round trip.
		/// </summary>
		public byte[] GetPosBuf(string[] sdo,ArrayList tar,int flg,ref string err)
		{
			byte[] rar = null;
			byte[] tbuf = new byte[100];
			MemoryStream ms = new MemoryStream();
			for(int i=0;i<tar.Count;i++)
			{
				PosRec rec = (PosRec)tar[i];
				if(rec.mcmd=="SDO" || rec.mcmd=="DP" || rec.mcmd=="RTI" || rec.mcmd=="EMI")
				{
					ByteFunc.SetString(rec.mcmd,tbuf,0,4,0x20);
					ByteFunc.SetString(rec.scmd,tbuf,4,6,0x20);
					ByteFunc.SetInt(rec.rd,tbuf,10);
					ms.Write(tbuf,0,14);
				}
			}
			ms.Flush();
			ms.Seek(0,System.IO.SeekOrigin.Begin);
			rar = new byte[ms.Length];
			ms.Read(rar,0,(int)ms.Length);
			ms.Close();
			return rar;
		}

		/// <summary>
		/// Same packing as GetPosBuf, but the stream is returned rewound instead of being copied
		/// out.
		/// </summary>
		public MemoryStream GetPosMem(string[] sdo,ArrayList tar,int flg,ref string err)
		{
			byte[] tbuf = new byte[100];
			MemoryStream ms = new MemoryStream();
			for(int i=0;i<tar.Count;i++)
			{
				PosRec rec = (PosRec)tar[i];
				if(rec.mcmd=="SDO" || rec.mcmd=="DP" || rec.mcmd=="RTI" || rec.mcmd=="EMI")
				{
					ByteFunc.SetString(rec.mcmd,tbuf,0,4,0x20);
					ByteFunc.SetString(rec.scmd,tbuf,4,6,0x20);
					ByteFunc.SetInt(rec.rd,tbuf,10);
					ms.Write(tbuf,0,14);
				}
			}
			ms.Flush();
			ms.Seek(0,System.IO.SeekOrigin.Begin);
			return ms;
		}

		/// <summary>
		/// For version 0, reads each selected record's bytes [rd, rd+rd2) from the text stream and
		/// joins their GetTextNai output; selected RTI records are read the same way. It returns ""
		/// when nothing matches.
		/// </summary>
		public string GetText(PatDoc pd,string[] sdo,int kstype,int flg,ref string err)
		{
			string rxml = "";
			ArrayList sdoArr = GetSdoPosRec(sdo);
			PosRec ur;
			if(sdoArr.Count>0)
			{
				string txt="";
				if(pd.m_pver==0)
				{
					if(pd.m_tms!=null)
					{
						WsString wnai = new WsString();
						for(int n=0;n<sdoArr.Count;n++)
						{
							ur = (PosRec)sdoArr[n];
							byte[] tbuf = new byte[ur.rd2];
							pd.m_tms.Seek(ur.rd,System.IO.SeekOrigin.Begin);
							pd.m_tms.Read(tbuf,0,ur.rd2);
							txt = enc.GetString(tbuf);
							if(txt!="")
							{
								wnai.Write(GetTextNai(txt));
							}
						}
						rxml = wnai.GetString();
					}
				}
			}
			return rxml;
		}

		/// <summary>
		/// Returns one [section id, HTML] pair per section; unlike the filtered overload it seeks
		/// rd plus m_headlen. The array is null when there are no sections, and the HTML parts stay
		/// "" for versions other than 0.
		/// </summary>
		public string[][] GetText(PatDoc pd,int kstype,int flg,ref string err)
		{
			string[][] rar = null;
			ArrayList sdoArr = GetSdoPosRec();
			PosRec ur;
			if(sdoArr.Count>0)
			{
				rar = new string[sdoArr.Count][];
				string txt="";
				if(pd.m_pver==0)
				{
					if(pd.m_tms!=null)
					{
						for(int n=0;n<sdoArr.Count;n++)
						{
							ur = (PosRec)sdoArr[n];
							rar[n] = new string[2];
							rar[n][0] = ur.scmd;
							rar[n][1] = "";
							byte[] tbuf = new byte[ur.rd2];
							pd.m_tms.Seek(ur.rd + m_headlen,System.IO.SeekOrigin.Begin);
							pd.m_tms.Read(tbuf,0,ur.rd2);
							txt = enc.GetString(tbuf);
							if(txt!="")
							{
								rar[n][1] = GetTextNai(txt);
							}
						}
					}
				}
			}
			return rar;
		}

		/// <summary>
		/// Returns the selected sections' text, each wrapped in &lt;SDO id="..."&gt;, with line
		/// breaks as &lt;br/&gt;; "." is returned when nothing matches. "ABCLJ" asks for ABJ and
		/// CLJ but keeps only the first of them that has text.
		/// </summary>
		public string GetSdoText(PatDoc pd,string[] sdo,int kstype,int flg,ref string err,string cdver)
		{
			string rxml = ".";
			int app = 0;
			if(sdo!=null)
			{
				if(sdo.Length==1)
				{
					if(sdo[0]=="ABCLJ")
					{
						sdo = new string[2];
						sdo[0] = "ABJ";
						sdo[1] = "CLJ";
						app = 1;
					}
				}
			}
			ArrayList sdoArr = GetSdoPosRec(sdo);
			if(sdoArr.Count>0)
			{
				PosRec ur;
				int i;
				string txt="";
				WsString wnai;
				if(pd.m_pver==0)
				{
					if(pd.m_fs!=null)
					{
						wnai = new WsString();
						for(i=0;i<sdoArr.Count;i++)
						{
							ur = (PosRec)sdoArr[i];
							byte[] tbuf = new byte[ur.rd2];
							pd.Seek(ur.rd,System.IO.SeekOrigin.Begin,0);
							pd.Read(tbuf,0,ur.rd2,0);
							txt = enc.GetString(tbuf);
							if(txt!="")
							{
								wnai.Write("<SDO id=\""+ur.scmd+"\">");
								wnai.Write(GetTextNai(txt));
								wnai.Write("</SDO>");
							}
							if(app==1)
							{
								if(txt!="")
								{
									// Setting the index past the end stops the loop once one
									// non-empty section has been written.
									i = sdoArr.Count;
								}
							}
						}
						rxml = wnai.GetString();
						rxml = rxml.Replace("\r\n","<br/>");
					}
				}
				else if(pd.m_pver==1)
				{
					// A very large chunk size keeps the whole document in one chunk, so only
					// tar[0] needs reading.
					ArrayList tar = GetSgmlStream(pd.m_tms,kstype,sdo,ref err,999999999,cdver);
					if(tar.Count>0)
					{
						MemoryStream xms = ((TxtPosRec)tar[0]).ms;
						string sdou="";
						ArrayList par = GetPageItems(xms,sdo);
						wnai = new WsString();
						for(i=0;i<par.Count;i++)
						{
							PageRec pr = (PageRec)par[i];
							for(int j=0;j<pr.par.Count;j++)
							{
								DivItem di = (DivItem)pr.par[j];
								if(di.nai!="")
								{
									// The <BR> marks inserted by CalcWordHeight are dropped and
									// real line breaks become <br/>; a new SDO wrapper opens
									// whenever the section id of consecutive boxes changes.
									di.nai = di.nai.Replace("<BR>","");
									di.nai = di.nai.Replace("\r\n","<br/>");
									if(di.sdo!=sdou)
									{
										if(sdou!="")
										{
											wnai.Write("</SDO>");
										}
										wnai.Write("<SDO id=\""+di.sdo+"\">");
										sdou = di.sdo;
									}
									wnai.Write(di.nai);
								}
							}
						}
						if(sdou!="")
						{
							wnai.Write("</SDO>");
						}
						rxml = wnai.GetString();
						xms.Close();
					}
				}
				else if(pd.m_pver==2)
				{
					// Version 2 joins the plain inner text of the stored sdo nodes, with no
					// wrappers and no markup.
					wnai = new WsString();
					for(i=0;i<sdoArr.Count;i++)
					{
						ur = (PosRec)sdoArr[i];
						wnai.Write(ur.m_sNode.InnerText);
					}
					rxml = wnai.GetString();
				}
			}
			return rxml;
		}

		/// <summary>
		/// Reads up to 20000 bytes from rd+rd1 and returns the first complete element. Depth goes
		/// up on each open tag, down on each close tag, and stays the same on self-closing tags;
		/// the scan stops at the first '&gt;' that brings it back to 0. Example:
		/// "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;tail" gives "&lt;a&gt;&lt;b/&gt;&lt;/a&gt;". The length
		/// found is added to m_lastpos.
		/// </summary>
		public string GetTextNode(System.IO.FileStream fs,PosRec pRec)
		{
			string txml="";
			char[] spc = " ".ToCharArray();

			byte[] nbuf = new byte[20000];
			byte[] nxbuf = null;
			string s = "";
			int kf = 0;
			int kf2 = 0;
			int sp = 0;
			int lp = 0;
			fs.Seek(pRec.rd + pRec.rd1,System.IO.SeekOrigin.Begin);
			int n = fs.Read(nbuf,0,20000);
			for(int i=0;i<n;i++)
			{
				if(nbuf[i]==0x3c)
				{
					sp = 1;
					nxbuf = null;
					kf = 1;
				}
				else if(nbuf[i]==0x3e)
				{
					if(nxbuf!=null)
					{
						s = Encoding.Default.GetString(nxbuf);
						s = s.Trim(spc);
						if(s.Substring(s.Length-1)!="/")
						{
							if(s.Substring(0,1)=="/")
							{
								kf2--;
							}
							else
							{
								kf2++;
							}
						}
					}
					kf = 0;
					
					if(sp==1 && kf2==0)
					{
						lp = i+1;
						i=n+1;
					}
				}
				else
				{
					if(kf==1)
					{
						nxbuf = ByteFunc.addByte(nxbuf,nbuf[i]);
					}
				}
			}
			if(lp>0)
			{
				m_lastpos += lp;
				txml = enc.GetString(nbuf,0,lp);
			}
			return txml;
		}

		/// <summary>
		/// Same element scan as GetTextNode over 2000 bytes from pos; len receives the element's
		/// byte length and m_lastpos is set to pos+len. If no element closes, len keeps its
		/// incoming value.
		/// </summary>
		public string GetImageNode(System.IO.FileStream fs,int pos,ref int len)
		{
			string txml="";
			char[] spc = " ".ToCharArray();

			byte[] nbuf = new byte[2000];
			byte[] nxbuf = null;
			string s = "";
			int kf = 0;
			int kf2 = 0;
			int sp = 0;
			fs.Seek(pos,System.IO.SeekOrigin.Begin);
			fs.Read(nbuf,0,2000);
			for(int i=0;i<2000;i++)
			{
				if(nbuf[i]==0x3c)
				{
					sp = 1;
					nxbuf = null;
					kf = 1;
				}
				else if(nbuf[i]==0x3e)
				{
					if(nxbuf!=null)
					{
						s = Encoding.Default.GetString(nxbuf);
						s = s.Trim(spc);
						if(s.Substring(s.Length-1)!="/")
						{
							if(s.Substring(0,1)=="/")
							{
								kf2--;
							}
							else
							{
								kf2++;
							}
						}
					}
					kf = 0;
					
					if(sp==1 && kf2==0)
					{
						len = i+1;
						i=2001;
					}
				}
				else
				{
					if(kf==1)
					{
						nxbuf = ByteFunc.addByte(nxbuf,nbuf[i]);
					}
				}
			}
			if(len>0)
			{
				m_lastpos = pos+len;
				txml = enc.GetString(nbuf,0,len);
			}
			return txml;
		}

		/// <summary>
		/// Counts rows: &lt;br&gt; and '\n' start a new row, '\r' is ignored, ASCII takes fs/2,
		/// other characters take fs, and text inside &lt;han&gt; always takes fs/2. A row wraps
		/// when it passes w. Each row is 50 high whatever fs is. Example: w=1600, fs=40 and 80
		/// full-width characters give 2 rows, which is 100.
		/// </summary>
		public int CalcTxtHeight(string nai,int w,int fs)
		{
			char[] t = nai.ToCharArray();
			string s="";
			int mc=0;
			int rn=0;
			int n_han=0;
			int nw = 0;
			for(int i=0;i<t.Length;i++)
			{
				if(t[i]=='<')
				{
					mc = 1;
					s = "";
				}
				else if(t[i]=='>')
				{
					if(s=="han")
					{
						n_han = 1;
					}
					else if(s=="/han")
					{
						n_han = 0;
					}				
					else if(s=="br")
					{
						rn++;
						nw=0;
					}
					mc = 0;
				}
				else
				{
					if(t[i]=='\r')
					{
					}
					else if(t[i]=='\n')
					{
						rn++;
						nw=0;
					}
					else
					{
						if(mc==1)
						{
							s += t[i];
						}
						else
						{
							int ww = 0;

							if(n_han==0)
							{
								if(t[i]<127)
								{
									ww = fs/2;
								}
								else
								{
									ww = fs;
								}
							}
							else
							{
								ww = fs/2;
							}
							nw+=ww;
							if(nw>w)
							{
								rn++;
								nw = ww;
							}
						}
					}
				}
			}
			if(nw>0)
			{
				rn++;
			}
			return rn*50;
		}

		/// <summary>
		/// Makes the text box that precedes an image, 1600 wide (784 for an abstract beside a
		/// chosen image), with height from CalcTxtHeight at font 40. For DRJ it also decides where
		/// the next drawing goes, updating the shared slot state and possibly sy.
		/// </summary>
		public DivItem MakeDivItem(WsString ws,DivItem idi,string sdo,ref int sx,ref int sy)
		{
			string s = ws.GetString();
			DivItem di = new DivItem ();
			di.nai = s;
			di.sdo = sdo;
			di.x = sx;
			di.y = sy;
			di.w = 1600;
			if(sdo=="abj")
			{
				if(m_chooseimg==1)
				{
					di.w = 784;
				}
			}
			di.h = CalcTxtHeight(di.nai,di.w,40);
			if(sdo=="drj")
			{
				niz = 0;
				ztitle = 1;
				newdan = 0;
				// Images with compression 6 (which MakePdfByPageAr draws as JPEG) use their own
				// rules; newdan marks the first such image after others, and nodan marks tall ones
				// (height over 1260).
				if(idi.ti!=null)
				{
					if(idi.ti.GetValue(TiffItem.Pcompress)==6)
					{
						if(compress==0)	newdan = 1;
						compress = 6;
						if(idi.h>1260)
						{
							if(nodan==0)
							{
								nodan = 2;
							}
							else
							{
								nodan = 1;
							}
						}
						else
						{
							nodan = 0;
						}
					}
					else
					{
						compress = 0;
						nodan = 0;
					}
				}
				// For these images, the first one below y 300 jumps to the lower band if it fits;
				// the slot resets to 0 once the lower band is passed or the page bottom (2820)
				// would be exceeded.
				if(compress==6)
				{
					if(newdan==1)
					{
						if(sy>300)
						{
							if(sy>ZUDAN)
							{
								m_ndrdan = 0;
							}
							else if(sy+m_nlh+idi.h>2820)
							{
								m_ndrdan = 0;
							}
							else
							{
								sy = ZUDAN;
								m_ndrdan = 0;
							}
						}
					}
					else
					{
						if(sy+m_nlh+idi.h>2820)
						{
							m_ndrdan = 0;
						}
					}
				}
				else
				{
					if(nodan>0)
					{
						if(ooy!=-1)
						{
							sy = ooy;
							ooy = -1;
						}
						m_ndrdan=0;
						if(nodan==1)
						{
							if(sy+m_nlh+idi.h>2820)
							{
								m_ndrdan = 0;
							}
						}
						else
						{
							if(sy>300)
							{
								m_ndrdan = 0;
							}
						}
						nodan = 1;
					}
					else
					{
						ooy = -1;
						// niz classifies a drawing: +1 if taller than 1300, +2 if wider than 1000,
						// so 3 means both tall and wide.
						if(niz==0)
						{
							if(idi.h>0x514)	// 1300
							{
								niz++;
							}
							if(idi.w>0x3e8)	// 1000
							{
								niz+=2;
							}
						}
						// Small drawings fill left-upper, right-upper, left-lower, then
						// right-lower. Example: sy=1200, gap 60, height 400 gives 1660, which is
						// over 1500, so the slot becomes 1 and sy returns to startsy, placing it
						// at x 1100, y 300.
						if(niz==0)
						{
							if(m_ndrdan<2)
							{
								if(sy+m_nlh+idi.h > ZUDAN)
								{
									m_ndrdan++;
									if(m_ndrdan==1)
									{
										sy = startsy;
									}
									else if(m_ndrdan==2)
									{
										sy = ZUDAN;
									}
									dannum = 0;
								}
							}
							else
							{
								if(sy+m_nlh+idi.h > 2820)
								{
									m_ndrdan++;
									if(m_ndrdan==3)
									{
										sy = ZUDAN;
									}
									else if(m_ndrdan==4)
									{
										m_ndrdan = 0;
									}
									dannum = 0;
								}
							}
						}
						else if(niz==1)
						{
							if(m_ndrdan<2)
							{
								if(sy+m_nlh+idi.h > 2820)
								{
									m_ndrdan++;
									if(m_ndrdan==1)
									{
										sy = startsy;
									}
									else if(m_ndrdan==2)
									{
										m_ndrdan = 0;
									}
									dannum = 0;
								}
							}
							else
							{
								if(sy+m_nlh+idi.h > 2820)
								{
									m_ndrdan++;
									m_ndrdan = 0;
									dannum = 0;
								}
							}
						}
						else if(niz==2)
						{
							if(m_ndrdan<1)
							{
								if(sy>300)
								{
									if(sy+m_nlh+idi.h>2820)
									{
										m_ndrdan = 0;
										dannum = 0;
									}
									else if(sy+m_nlh+idi.h > ZUDAN)
									{
										m_ndrdan = 2;
										sy = ZUDAN;
										dannum = 0;
									}
								}
							}
							else if(m_ndrdan==1)
							{
								if(sy+m_nlh+idi.h > ZUDAN)
								{
									m_ndrdan = 2;
									sy = ZUDAN;
									dannum = 3;
								}
							}
							else
							{
								if(sy+m_nlh+idi.h > 2820)
								{
									m_ndrdan = 0;
									dannum = 1;
								}
							}
						}
						else if(niz==3)
						{
							if(sy+m_nlh+idi.h > 2820)
							{
								m_ndrdan = 2;
								dannum = 0;
							}
							else
							{
								m_ndrdan = 2;
							}
						}
					}
				}
				// Even slots sit at x 200 and odd slots at x 1100.
				di.x = 200 + m_ndrdan%2*900;
				di.y = sy;
			}
			else if(sdo=="ofj")
			{
				di.w = 1700;
			}
			return di;
		}

		/// <summary>
		/// Splits one page's HTML-like text into boxes: text runs become type-0 boxes, each img
		/// becomes a type-1 box (wi/he scaled by 10) preceded by the text before it, and sdo tags
		/// switch the section. Other tags stay in the text. sdo is passed by reference, so the
		/// section carries into the next page.
		/// </summary>
		public PageRec GetDivItems(string txt,ref string sdo) 
		{
			PageRec pr = new PageRec();
			DivItem div = null;
			int sx = 200;
			int sy = startsy;
			StringUtil su = new StringUtil();
			WsString ws = null;
			char[] dT = txt.ToCharArray();
			int kf = 0;
			string tmp = "";
			m_ndrdan = 0;
			for(int i=0;i<dT.Length;i++)
			{
				if(dT[i]=='<')
				{
					kf = 1;
					tmp = "";
				}
				else if(dT[i]=='>')
				{
					kf= 0;
					string[] st = tmp.Split(' ');
					if(st[0]=="img")
					{
						div = new DivItem();
						div.sdo = sdo;
						div.type = 1;
						div.id = su.GetTagValInt(tmp,"id",-1);
						div.x = sx;
						div.w = su.GetTagValInt(tmp,"wi",-1)*10;
						div.h = su.GetTagValInt(tmp,"he",-1)*10;
						div.ti = GetTiffItem(div.id);
						int uy = sy;
						int dx = sx;
						if(ws!=null)
						{
							if(ws!=null)
							{
								DivItem rdi = MakeDivItem(ws,div,sdo,ref sx,ref sy);
								sy +=  rdi.h;
								dx = dx + rdi.w + 100;
								pr.par.Add(rdi);
								ws = null;
							}
						}
						// In an abstract, the image sits to the right of its text at the text's
						// starting y; elsewhere it goes below the text.
						if(sdo=="abj")
						{
							div.y = uy;
							div.x = dx;
						}
						else
						{
							div.y = sy;
						}

						if(div.ti!=null && div.ti.GetValue(TiffItem.Pcompress)==6)
						{
							compress = 6;
						}
						else
						{
							compress = 0;
						}
						if(sdo=="drj")
						{
							if(ztitle==0)
							{
							}
							else
							{
								ztitle = 0;
							}
							div.x = 200 + m_ndrdan%2*900;
							div.y = sy;
						}
						sy += div.h;
						pr.par.Add(div);
					}
					else if(st[0]=="/img")
					{
					}
					else if(st[0]=="sdo")
					{
						if(ws!=null)
						{
							string ss = ws.GetString();
							div = new DivItem ();
							div.nai = ss;
							div.sdo = sdo;
							div.x = sx;
							div.y = sy;
							div.w = 1600;
							if(sdo=="abj")
							{
								if(m_chooseimg==1)
								{
									div.w = 784;
								}
							}
							div.h = CalcTxtHeight(div.nai,div.w,40);
							sy += div.h;
							pr.par.Add(div);
							ws = null;
						}
						sdo = su.GetTagValue(tmp,"id");
						// A drawings section that begins below the page start but above the lower
						// band moves to the lower band (slot 2); one already below the band
						// restarts at slot 0.
						if(sdo=="drj")
						{
							if(sy>ZUDAN)
							{
								m_ndrdan = 0;
							}
							else
							{
								if(sy>startsy)
								{
									sy = ZUDAN;
									m_ndrdan = 2;
								}
							}
						}
						if(sdo=="ofj")
						{
							sy = 200;
						}
					}
					else
					{
						if(ws==null)
						{
							ws = new WsString();
						}
						ws.Write("<"+tmp+">");
					}
				}
				else
				{
					if(kf==0)
					{
						if(ws==null)
						{
							ws = new WsString();
						}
						ws.Write(dT[i]);
					}
					else
					{
						tmp += dT[i];
					}
				}
			}
			if(ws!=null)
			{
				string ss = ws.GetString();
				div = new DivItem ();
				div.nai = ss;
				div.sdo = sdo;
				div.x = sx;
				div.y = sy;
				div.w = 1600;
				if(sdo=="ofj")
				{
					div.w = 1700;
				}
				else if(sdo=="abj")
				{
					if(m_chooseimg==1)
					{
						div.w = 784;
					}
				}
				div.h = CalcTxtHeight(div.nai,div.w,40);
				// An abstract beside a chosen image advances x instead of y, leaving room for the
				// image to its right.
				if(sdo=="abj" && m_chooseimg==1)
				{
					sx += div.w;
				}
				else
				{
					sy += div.h;
				}
				pr.par.Add(div);
			}
			return pr;
		}
		

		/// <summary>
		/// Attaches the collected text to the pending box; nothing happens if either is missing, so
		/// a text run without a box is dropped.
		/// </summary>
		public void AddTxf(PageRec pr,WsString ws,DivItem di)
		{
			if(ws!=null)
			{
				if(di!=null)
				{
					di.nai = ws.GetString();
					pr.par.Add(di);
				}
			}
		}

		/// <summary>
		/// Reads each selected section's bytes from a FileStream (flg 0) or a MemoryStream (flg 1)
		/// at rd+rd1+m_headlen and parses the bracket tags into PageRec boxes. DP starts a page
		/// when the number changes; RTI, TXF, EMI and LINE open boxes placed by LX/LY; HE and WI
		/// are scaled by 10, so HE=012.5 gives 125.
		/// </summary>
		public ArrayList GetPageItemsFunc(Object obj,int flg,string [] sdo)
		{
			ArrayList ar = new ArrayList();
			PageRec pr = null;
			int pno = -1;
			StringUtil su = new StringUtil();
			DivItem div = null;
			WsString ws = null;
			string tmp = "";
			int kk = 0;
			int f = 0;
			string lcmd = "";
			for(int i=0;i<car.Count;i++)
			{
				PosRec rec = (PosRec)car[i];
				if(rec.mcmd=="SDO")
				{
					if(IsSdo(sdo,rec.scmd)==true)
					{
						byte[] tbuf = new byte[rec.rd2];
						if(flg==0)
						{
							FileStream  fs = (FileStream)obj;
							fs.Seek(rec.rd + rec.rd1 + m_headlen,System.IO.SeekOrigin.Begin);
							fs.Read(tbuf,0,rec.rd2);
						}
						else
						{
							MemoryStream  ms = (MemoryStream)obj;
							ms.Seek(rec.rd + rec.rd1 + m_headlen,System.IO.SeekOrigin.Begin);
							ms.Read(tbuf,0,rec.rd2);
						}
						string txt = enc.GetString(tbuf);
						char[] nT = {'\0'};
						txt = txt.TrimEnd(nT);
						if(txt!="")
						{
							kk = 0;
							tmp = "";
							char[] dT = txt.ToCharArray();
							for(int j=0;j<dT.Length;j++)
							{
								if(dT[j]=='<')
								{
									kk = 1;
								}
								else if(dT[j]=='>')
								{
									string[] st = tmp.Split(' ');
									if(st[0]=="SDO")
									{
									}
									else if(st[0]=="/SDO")
									{
									}
									else if(st[0]=="DP")
									{
										// A page tag closes the pending box first, so text never
										// spills onto the next page.
										AddTxf(pr,ws,div);
										div = null;
										int n = su.GetTagValInt(tmp,"N",-1);
										if(pno!=n)
										{
											pr = new PageRec();
											ar.Add(pr);
											pno = n;
										}
										pr.page = n;
									}
									else if(st[0]=="RTI")
									{
										if(pr==null)
										{
											pr = new PageRec();
											pr.page = pno;
											ar.Add(pr);
										}
										AddTxf(pr,ws,div);
										div = new DivItem ();
										div.type = 1;
										div.id = su.GetTagValInt(tmp,"ID",-1);
										// Images inside an RTI frame collect their text until
										// /RTI; the f flag marks that state for the EMI case.
										div.h = (int)Math.Floor(su.GetTagValReal(tmp,"HE",-1)*10);
										div.w = (int)Math.Floor(su.GetTagValReal(tmp,"WI",-1)*10);
										div.x = su.GetTagValInt(tmp,"LX",-1);
										div.y = su.GetTagValInt(tmp,"LY",-1);
										div.sdo = rec.scmd;
										div.page = pno;
										div.ti = GetTiffItem(div.id);
										f = 1;
										ws = new WsString();
									}
									else if(st[0]=="/RTI")
									{
										AddTxf(pr,ws,div);
										div = null;
										f = 0;
									}
									else if(st[0]=="TXF")
									{
										if(pr==null)
										{
											pr = new PageRec();
											pr.page = pno;
											ar.Add(pr);
										}
										AddTxf(pr,ws,div);
										div = new DivItem ();
										div.h = (int)Math.Floor(su.GetTagValReal(tmp,"HE",-1)*10);
										div.w = (int)Math.Floor(su.GetTagValReal(tmp,"WI",-1)*10);
										div.x = su.GetTagValInt(tmp,"LX",-1);
										div.y = su.GetTagValInt(tmp,"LY",-1);
										div.fs = su.GetTagValInt(tmp,"font",-1);
										div.sdo = rec.scmd;
										div.page = pno;
										ws = new WsString();
									}
									else if(st[0]=="EMI")
									{
										if(pr==null)
										{
											pr = new PageRec();
											pr.page = pno;
											ar.Add(pr);
										}
										AddTxf(pr,ws,div);
										if(f==0) // <RTI>に入り子になっているEMIはスキップ
										{
											div = new DivItem ();
											div.type = 1;
											div.id = su.GetTagValInt(tmp,"ID",-1);
											div.h = (int)Math.Floor(su.GetTagValReal(tmp,"HE",-1)*10);
											div.w = (int)Math.Floor(su.GetTagValReal(tmp,"WI",-1)*10);
											div.x = su.GetTagValInt(tmp,"LX",-1);
											div.y = su.GetTagValInt(tmp,"LY",-1);
											div.fs = su.GetTagValInt(tmp,"font",-1);
											div.sdo = rec.scmd;
											div.page = pno;
											div.ti = GetTiffItem(div.id);
											pr.par.Add(div);
										}
										div = null;
										ws = new WsString();
									}
									else if(st[0]=="LINE")
									{
										if(pr==null)
										{
											pr = new PageRec();
											pr.page = pno;
											ar.Add(pr);
										}
										AddTxf(pr,ws,div);
										div = new DivItem ();
										div.type = 2;
										// For lines, fs stores THIN and h stores TYPE, which
										// MakePdfByPageAr reads as thickness and stroke count.
										div.w = (int)Math.Floor(su.GetTagValReal(tmp,"WI",-1)*10);
										div.x = su.GetTagValInt(tmp,"LX",-1);
										div.y = su.GetTagValInt(tmp,"LY",-1);
										div.fs = su.GetTagValInt(tmp,"THIN",-1);
										div.h = su.GetTagValInt(tmp,"TYPE",-1);
										div.sdo = rec.scmd;
										div.page = pno;
										ws = new WsString();
									}
									else
									{
										if(ws!=null)
										{
											ws.Write("<"+tmp+">");
										}
									}
									tmp = "";
									kk = 0;
								}
								else
								{
									if(kk==1)
									{
										tmp += dT[j];
									}
									else
									{
										if(ws!=null)
										{
											ws.Write(dT[j]);
										}
									}
								}
							}
							AddTxf(pr,ws,div);
							div = null;
						}
					}
					lcmd = rec.scmd;
				}
				else if(rec.mcmd=="DP")
				{
					if(IsSdo(sdo,lcmd)==false)
					{
						pno = Convert.ToInt32(rec.scmd);
						if(pr!=null)
						{
							pr=null;
						}
					}
				}
			}
			return ar;
		}

		public ArrayList GetPageItems(System.IO.FileStream fs,string [] sdo)
		{
			ArrayList ar = GetPageItemsFunc(fs,0,sdo);
			return ar;
		}

		public ArrayList GetPageItems(System.IO.MemoryStream fs,string [] sdo)
		{
			ArrayList ar = GetPageItemsFunc(fs,1,sdo);
			return ar;
		}

		/// <summary>
		/// Splits HTML-like text into pages at pagenext tags and lays each page out with
		/// GetDivItems. br becomes CRLF, raw CR and LF are ignored, and the text before the first
		/// marker is page 1.
		/// </summary>
		public ArrayList GetPageItems(string txt)
		{
			ArrayList ar = new ArrayList();
			char[] dT = txt.ToCharArray();
			WsString ws = null;
			StringUtil su = new StringUtil();
			string tmp = "";
			string sdo = "";
			int kk = 0;
			int pno=1;
			for(int i=0;i<dT.Length;i++)
			{
				if(dT[i]=='\r' || dT[i]=='\n')
				{
				}
				else if(dT[i]=='<')
				{
					kk = 1;
				}
				else if(dT[i]=='>')
				{
					string[] st = tmp.Split(' ');
					if(st[0]=="pagenext")
					{
						if(ws!=null)
						{
							string ss = ws.GetString();
							PageRec pr = GetDivItems(ss,ref sdo);
							pr.page = pno;
							ar.Add(pr);
							ws = null;
						}
						// startsy is set for the text after this marker, so page 1 starts at 300
						// and later pages at 250.
						pno = su.GetTagValInt(tmp,"page",-1);
						if(pno==1)
						{
							startsy = 300;
						}
						else
						{
							startsy = 250;
						}
					}
					else if(st[0]=="/pagenext")
					{
					}
					else if(st[0]=="br" || st[0]=="br/")
					{
						if(ws==null)
						{
							ws = new WsString();
						}
						ws.Write("\r\n");
					}
					else
					{
						if(ws==null)
						{
							ws = new WsString();
						}
						ws.Write("<"+tmp+">");
					}
					tmp = "";
					kk = 0;
				}
				else
				{
					if(kk==1)
					{
						tmp += dT[i];
					}
					else
					{
						if(ws==null)
						{
							ws = new WsString();
						}
						ws.Write(dT[i]);
					}
				}
			}
			if(ws!=null)
			{
				string ss = ws.GetString();
				PageRec pr = GetDivItems(ss,ref sdo);
				pr.page = pno;
				ar.Add(pr);
			}
			return ar;
		}

		/// <summary>
		/// Separate streams open the image stream from byte 0; a combined file skips header plus
		/// text length to reach image data. A failed open leaves img null.
		/// </summary>
		public void OpenImageFile(PatDoc pd)
		{
			if(pd.m_doctype==0)
			{
				img = new ImgFile();
				img.m_headlen = 0;
				img.m_datalen = pd.m_imglen;
				if(img.Open(pd.m_ims,img.TIFF)==false)
				{
					img = null;
				}
			}
			else if(pd.m_doctype==1)
			{
				img = new ImgFile();
				img.m_headlen = pd.m_headlen+pd.m_txtlen;
				img.m_datalen = pd.m_imglen;
				if(img.Open(pd.m_fs,img.TIFF)==false)
				{
					img = null;
				}
			}
		}

		public void OpenImageFile(Stream ms)
		{
            if (ms != null)
            {
                img = new ImgFile();
                img.m_headlen = 0;
                img.m_datalen = (int)ms.Length;
                if (img.Open(ms, img.TIFF) == false)
                {
                    img = null;
                }
            }
		}

		/// <summary>
		/// Image ids are 1-based, while the container index is 0-based, so id 5 reads entry 4.
		/// </summary>
		public TiffItem GetTiffItem(int id)
		{
			TiffItem ti = null;
			if(img!=null)
			{
				ti = img.GetTiffItem(id-1);
			}
			return ti;
		}

		public byte[] GetTiffData(PatDoc pd,TiffItem ti)
		{
			byte[] rar = null;
			if(pd.m_doctype==0)
			{
				if(img!=null)
				{
					rar = img.GetTiffData((System.IO.Stream)pd.m_ims,ti);
				}
			}
			else if(pd.m_doctype==1)
			{
				if(img!=null)
				{
					rar = img.GetTiffData((System.IO.Stream)pd.m_fs,ti);
				}
			}
			return rar;
		}

		public byte[] GetTiffData(Stream ms,TiffItem ti)
		{
			byte[] rar = null;
			if(img!=null)
			{
				rar = img.GetTiffData(ms,ti);
			}
			return rar;
		}

		public void CloseImgFile()
		{
			if(img!=null)
			{
				img.Close();
			}
		}

		/// <summary>
		/// Page 1 only sets the body start to 1700. From page 2 on, it writes "(page)" and the
		/// document number, and for version 0 kinds other than t it also writes two column numbers
		/// outside drawing and OFJ sections, e.g. page 3 gets 3 and 4.
		/// </summary>
		public void PrintHeader(StringUtil su,PdfFile pdf,int page,int font,int fs,int fh,int pver)
		{
			if(page > 1)
			{
				string pstr = "";
				byte[] bs=null;
				if(pver==0)
				{
					if(ks.ToLower()!="t")
					{
						if(pdf.fsdo!="DRJ" && pdf.fsdo!="OFJ")
						{
						pstr = (page*2-3).ToString();
						bs = su.ConvJab(pstr,su.CJ_SJIS_EUC);
						pdf.ShowPdfTextBox(bs,600,200,0,0,"left","",font,fs);
						pstr = (page*2-2).ToString();
						bs = su.ConvJab(pstr,su.CJ_SJIS_EUC);
						pdf.ShowPdfTextBox(bs,1500,200,0,0,"left","",font,fs);
						}
					}
				}
				pstr = "("+page+")";
				bs = su.ConvJab(pstr,su.CJ_SJIS_EUC);
				pdf.ShowPdfTextBox(bs,1050,150,0,0,"left","",font,fs);
				pstr = pndocnumber;
				bs = su.ConvJab(pstr,su.CJ_SJIS_EUC);
				pdf.ShowPdfTextBox(bs,1700,100,0,0,"left","",font,fs);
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
				pdf.startdany=1700;
			}
		}

		/// <summary>
		/// For version 0 kinds t and s, sections other than BIJ and ABJ use font size 40; otherwise
		/// fs is returned unchanged.
		/// </summary>
		public int GetFontSizeByKsSdo(string sdo,int fs,int pver)
		{
			int rfs = fs;
			if(pver==0)
			{
				if(ks.ToLower()=="t" || ks.ToLower()=="s")
				{
					string[] nsdo = "BIJ,ABJ".Split(',');
					if(IsSdo(nsdo,sdo)==false)
					{
						rfs = 40;
					}
				}
			}
			return rfs;
		}
		/// <summary>
		/// Starts from the given sizes. Version 0 kinds t and s use 40/82/42 from page 2 on;
		/// version 1 uses 32/50/18 for OFJ and for an abstract beside a chosen image.
		/// </summary>
		public FontSizeHeight GetFontSizeByKsPage(int page,int fs,int fh,int gkan,string sdo,int pver)
		{
			FontSizeHeight fsh = new FontSizeHeight();
			fsh.fs = fs;
			fsh.fh = fh;
			fsh.gkan = gkan;
			if(pver==0)
			{
				if(ks.ToLower()=="t" || ks.ToLower()=="s")
				{
					if(page>1)
					{
						fsh.fs = 40;
						fsh.fh = 82;
						fsh.gkan= 42;
					}
				}
			}
			else if(pver==1)
			{
				if(sdo=="abj")
				{
					if(m_chooseimg==1)
					{
						fsh.fs = 32;
						fsh.fh = 50;
						fsh.gkan = 18;
					}
				}
				else if(sdo=="ofj")
				{
					fsh.fs = 32;
					fsh.fh = 50;
					fsh.gkan = 18;
				}
			}
			return fsh;
		}

		/// <summary>
		/// Ten counters start at 0 to 9, and each character adds its code times 2 to 11; each
		/// counter mod 26 picks a letter. Example: "A" (65) gives counter 0 = 130, which gives "A",
		/// and counter 1 = 196, which gives "O".
		/// </summary>
		private string MakeAppCode(string ss)
		{
			string[] aa= {"A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z"};
			int[] tt = new int[10];
			for(int i=0;i<tt.Length;i++)
			{
				tt[i] = i;
			}
			char[] ch = ss.ToCharArray();
			for(int i=0;i<ch.Length;i++)
			{
				for(int j=0;j<tt.Length;j++)
				{
					tt[j] += ch[i]*(j+2);
				}
			}
			string c="";
			for(int i=0;i<tt.Length;i++)
			{
				c += aa[tt[i]%26];
			}

			return c;
		}
		

		/// <summary>
		/// Draws each PageRec on a 2100 by 2970 page space: type 0 boxes as laid-out text, type 1
		/// as images from ms, and type 2 as lines. maxp 0 draws every page; otherwise only entries
		/// with index below maxp are drawn, and null entries still count.
		/// </summary>
		public byte[] MakePdfByPageAr(MemoryStream ms,ArrayList pagear,int maxp,int fs,int fh,int gkan,int pver)
		{
			StringUtil su = new StringUtil();
			string sid = System.Guid.NewGuid().ToString("N");
			string code = MakeAppCode(sid);
			PdfFile pdf = new PdfFile(sid,code);
			pdf.SetPage(595,842);
			pdf.createPDF();
			pdf.SetPdfInfo("Patent","Patent Document","Title","PatJust","Obvalio");
			int font = pdf.CreatePdfFont("#82l#82r#83S#83V#83b#83N",0,"EUC-H");
			pdf.pver = pver;
			for(int n=0;n<pagear.Count;n++)
			{
				PageRec pr = (PageRec)pagear[n];
				if(pr!=null)
				{
					if(maxp==0 || n<maxp)
					{
						pdf.BeginPdfPage(2100,2970);
						if(pr.par.Count>0)
						{
							DivItem di = (DivItem)pr.par[0];
							// The first box's section tells PrintHeader whether to print column
							// numbers.
							pdf.fsdo = di.sdo;
						}
						PrintHeader(su,pdf,pr.page,font,32,18,pver);
						for(int i=0;i<pr.par.Count;i++)
						{
							DivItem di = (DivItem)pr.par[i];
							if(di.type==0)
							{
								// A box's own font size (e.g. from a TXF font attribute) wins over
								// the kind-and-page default, while line height always comes from
								// the default.
								FontSizeHeight fsh = GetFontSizeByKsPage(pr.page,fs,fh,gkan,di.sdo,pver);
								int mfs = fsh.fs;
								if(di.fs!=-1)
								{
									mfs = di.fs;
								}
								byte[] s = su.ConvJab(di.nai,su.CJ_SJIS_EUC);
								
								if(di.sdo=="drj" || di.sdo=="DRJ" || di.sdo=="ABJ" || di.sdo=="ofj" || di.sdo=="OFJ")
								{
									pdf.nodan = 1;
								}
								else
								{
									if(pdf.pver==2)
									{
										pdf.nodan = 1;
									}
									else
									{
										pdf.nodan = 0;
									}
								}
								pdf.DrawLayPdf(font,s,0,0,0,di.x,di.y,di.w,di.h,mfs,fsh.fh,0,fsh.fh-mfs,pdf.DLT_NOTCR,gaiji,gindex,-1);
							}
							else if(di.type==1)
							{
								if(di.ti!=null)
								{
									byte[] bf = GetTiffData(ms,di.ti);
									if(bf!=null)
									{
										// Compression 6 data is drawn as JPEG using the size
										// GetJPEGSize reads; otherwise raw image data is drawn
										// with the stored width and height.
										if(di.ti.GetValue(TiffItem.Pcompress)==6)
										{
											int[] ii = new int[6];
											int ncp=0;
											if(pdf.GetJPEGSize(bf,ii)==0)
											{
												if(ii[2]==0)
												{
													ncp = 1;
												}
												pdf.ShowPdfJpegBox(bf,ii[1],ii[0],bf.Length,di.x,di.y,di.w,di.h,ncp);
											}
										}
										else
										{
											pdf.ShowPdfImageBox(bf,di.ti.GetValue(TiffItem.Pw),di.ti.GetValue(TiffItem.Ph),bf.Length,di.x,di.y,di.w,di.h,0);
										}
									}
								}
							}
							else if(di.type==2)
							{
								// A line with TYPE n is drawn as n strokes 2 units apart; e.g. n=2
								// at y 500 gives strokes at 500 and 502.
								int i1 = 0;
								for(;i1<di.h;i1++)
								{
									pdf.ShowPdfDrawLine(di.x,di.y+i1*2,di.x+di.w,di.y+i1*2,di.fs);
								}
							}
						}
						pdf.EndPdfPage();
					}
				}
			}
			byte[] b = pdf.makePDF();
			return b;
		}

		/// <summary>
		/// Returns 1 when the latest SDO record has this id, i.e. the section is still open and
		/// continues; returns 0 otherwise, including when no SDO exists.
		/// </summary>
		public int GetLastRecCheck(string sdo)
		{
			for(int i=car.Count-1;i>-1;i--)
			{
				PosRec rec = (PosRec)car[i];
				if(rec.mcmd=="SDO")
				{
					if(rec.scmd==sdo)
					{
						return 1;
					}
					else
					{
						return 0;
					}
				}
			}
			return 0;
		}

		public int GetLastRecCheck(ArrayList ar,string sdo)
		{
			for(int i=ar.Count-1;i>-1;i--)
			{
				PosRec rec = (PosRec)ar[i];
				if(rec.mcmd=="SDO")
				{
					if(rec.scmd==sdo)
					{
						return 1;
					}
					else
					{
						return 0;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// One chunk of markup together with the records whose offsets point into it.
		/// </summary>
		public class TxtPosRec
		{
			public MemoryStream ms = null;
			public ArrayList car = new ArrayList();
		}

		/// <summary>
		/// A layout box: type 0 text, 1 image, 2 line; x, y, w and h are in page units, and for
		/// lines fs and h hold thickness and stroke count.
		/// </summary>
		public class DivItem
		{
			public int type = 0;
			public int uflg = 0;
			public int spflg = 0;
			public int sbflg = 0;
			public int hanflg = 0;
			public string nai = "";		// テキスト
			public int id = -1;			// 画像ID
			public int x = -1;
			public int y = -1;
			public int w = -1;
			public int h = -1;
			public int fs = -1;			// フォントサイズ
			public int page = 0;
			public string sdo = "";
			public TiffItem ti = null;
		}

		public class PageRec
		{
			public int page = -1;
			public ArrayList par = null;
			public PageRec()
			{
				par = new ArrayList();
			}
		}

		/// <summary>
		/// Font size, line height and gap; the constructor sets the 32/50/18 defaults used by most
		/// sections.
		/// </summary>
		public class FontSizeHeight
		{
			public int fs;
			public int fh;
			public int gkan;
			public FontSizeHeight()
			{
				this.fs = 32;
				this.fh = 50;
				this.gkan = 18;
			}
		}

		public class ImgAttr
		{
			public int id;
			public int wi;
			public int he;
			public string title;
			/// <summary>
			/// Attributes that are missing leave id, wi and he at 0.
			/// </summary>
			public ImgAttr(XmlNode pNode)
			{
				XmlAttribute atr = pNode.Attributes["id"];
				if(atr!=null)
				{
					id = Convert.ToInt32(atr.Value);
				}
				atr = pNode.Attributes["wi"];
				if(atr!=null)
				{
					wi = Convert.ToInt32(atr.Value);
				}
				atr = pNode.Attributes["he"];
				if(atr!=null)
				{
					he = Convert.ToInt32(atr.Value);
				}
				title = "";
			}
		}

		/// <summary>
		/// One page of section XML with its ancestor elements reopened at the start and closed at
		/// the end.
		/// </summary>
		public class PageBodyInfo
		{
			public string body = "";
			public int page = -1;
		}

		/// <summary>
		/// Reverses GetTextNai's inline tag names so WriteSgml can write bracket markup; other
		/// names pass through unchanged.
		/// </summary>
		public string ConvertTag(string tag)
		{
			string rt = tag;
			if(tag=="u")
			{
				rt = "U";
			}
			else if(tag=="sup")
			{
				rt = "SP";
			}
			else if(tag=="sub")
			{
				rt = "SB";
			}
			return rt;
		}

		/// <summary>
		/// Snaps an image height to a multiple of 5. Type 0 trims more as the height grows, and
		/// type 1 rounds up. nw other than 0 changes only heights over 96. Example: type 0, he=50
		/// gives 45 with nw 0 and stays 50 with nw 1; type 1, he=10 gives 15.
		/// </summary>
		public int CalcHeight(int hctype,int he,int nw)
		{
			int reth = he;
			if(hctype==0)
			{
				if(nw==0)
				{
					if(he>96)
					{
						reth=((he-6)/5)*5;
					}
					else if(he>75)
					{
						reth=((he-4)/5)*5;
					}
					else if(he>40)
					{
						reth=((he-2)/5)*5;
					}
					else if(he>19)
					{
						reth=((he-1)/5)*5;
					}
					else
					{
						reth=(he/5)*5;
					}
				}
				else
				{
					if(he>96)
					{
						reth=((he-6)/5)*5;
					}
				}
			}
			else
			{
				if(nw==0)
				{
					if(he>96)
					{
						reth=(he/5)*5;
					}
					else if(he>75)
					{
						reth=(he/5)*5;
					}
					else if(he>40)
					{
						reth=((he+3)/5)*5;
					}
					else if(he>19)
					{
						reth=((he+4)/5)*5;
					}
					else
					{
						reth=(he/5)*5+5;
					}
				}
				else
				{
					if(he>96)
					{
						reth=(he/5)*5;
					}
				}
			}
			return reth;
		}

		/// <summary>
		/// Writes one node as markup at (m_lx, m_ly). Text and inline elements pile up in wc and
		/// are flushed as a TXF frame whose height comes from CalcWordHeight. Each img flushes and
		/// then writes an EMI, and nested sdo nodes recurse. font is written only when fs is not
		/// 32. Example: a height of 150 writes HE=015.
		/// </summary>
		public void WriteSgml(WsString ws,XmlNode pNode,int w,int fs,int rh)
		{
			int ix,iy;
			string t1;
			WsString wc = null;
			for(int i=0;i<pNode.ChildNodes.Count;i++)
			{
				if(pNode.ChildNodes[i].NodeType==XmlNodeType.Text)
				{
					if(wc==null)
					{
						wc = new WsString();
					}
					wc.Write(pNode.ChildNodes[i].OuterXml);
				}
				else if(pNode.ChildNodes[i].NodeType==XmlNodeType.Element)
				{
					if(pNode.ChildNodes[i].Name=="img")
					{
						int ptype=0;
						XmlAttribute pt = pNode.ChildNodes[i].Attributes["ptype"];
						if(pt!=null)
						{
							if(pt.Value=="p")
							{
								ptype = 1;
							}
						}
						ImgAttr ia = new ImgAttr(pNode.ChildNodes[i]);
						// The written height (iy) and the y advance (ix*10) use different
						// rounding, so each image leaves its own gap below it.
						ix = CalcHeight(ptype,ia.he,0);
						iy = CalcHeight(ptype,ia.he,1);
						if(wc!=null)
						{
							CalcWord cw = CalcWordHeight(wc.GetString(),w,fs,rh);
							if(fs!=32)
							{
								ws.Write("<TXF FR=0001 HE=" + (cw.h/10).ToString("000") + " WI=" +(w/10).ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
							}
							else
							{
								ws.Write("<TXF FR=0001 HE=" + (cw.h/10).ToString("000") + " WI=" +(w/10).ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + ">");
							}
							ws.Write(cw.nai);
							m_ly += cw.h;
							wc = null;
						}
						ws.Write("<EMI ID=" + ia.id.ToString("000000") + " HE=" + iy.ToString("000") + " WI=" +ia.wi.ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + ">");
						m_ly += ix*10;
					}
					else if(pNode.ChildNodes[i].Name=="br")
					{
						if(wc==null)
						{
							wc = new WsString();
						}
						wc.Write("\r\n");
					}
					else if(pNode.ChildNodes[i].Name=="sdo")
					{
						if(wc!=null)
						{
							m_lx = 200;
							CalcWord cw = CalcWordHeight(wc.GetString(),w,fs,rh);
							if(fs!=32)
							{
								ws.Write("<TXF FR=0001 HE=" + (cw.h/10).ToString("000") + " WI=" +(w/10).ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
							}
							else
							{
								ws.Write("<TXF FR=0001 HE=" + (cw.h/10).ToString("000") + " WI=" +(w/10).ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + ">");
							}
							ws.Write(cw.nai);
							m_ly += cw.h;
							wc = null;
						}
						XmlAttribute sAttr = pNode.ChildNodes[i].Attributes["id"];
						// A nested drawings section goes to WriteZumenSgml so its figures use the
						// slot layout.
						if(sAttr.Value=="DRJ")
						{
							WriteZumenSgml(ws,pNode.ChildNodes[i],w,fs,rh);
						}
						else
						{
							m_lx = 200;
							WriteSgml(ws,pNode.ChildNodes[i],w,fs,rh);
						}
					}
					else
					{
						if(wc==null)
						{
							wc = new WsString();
						}
						t1 = ConvertTag(pNode.ChildNodes[i].Name);
						wc.Write("<"+t1+">" + pNode.ChildNodes[i].InnerXml + "</"+t1+">");
					}
				}
			}
			if(wc!=null)
			{
				CalcWord cw = CalcWordHeight(wc.GetString(),w,fs,rh);
				if(fs!=32)
				{
					ws.Write("<TXF FR=0001 HE=" + (cw.h/10).ToString("000") + " WI=" +(w/10).ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
				}
				else
				{
					ws.Write("<TXF FR=0001 HE=" + (cw.h/10).ToString("000") + " WI=" +(w/10).ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + ">");
				}
				ws.Write(cw.nai);
				m_ly += cw.h;
				wc = null;
			}
		}

		/// <summary>
		/// Places figures in four slots: left-upper, right-upper (x 1050, y 300), left-lower from
		/// ZUDAN, and right-lower. Each figure gets a title frame of height rh and an EMI whose
		/// record is added to car. A start below y 300 begins at the left-lower slot.
		/// </summary>
		public void WriteZumenSgml(WsString ws,XmlNode pNode,int w,int fs,int rh)
		{
			ArrayList ar = new ArrayList();
			string ts = "";
			int drdan = 0;
			m_lx = 200;
			if(m_ly>300)
			{
				m_ly = ZUDAN;
				drdan = 2;
			}
			for(int i=0;i<pNode.ChildNodes.Count;i++)
			{
				if(pNode.ChildNodes[i].NodeType==XmlNodeType.Text)
				{
					ts = pNode.ChildNodes[i].InnerText;
				}
				else if(pNode.ChildNodes[i].NodeType==XmlNodeType.Element)
				{
					if(pNode.ChildNodes[i].Name=="img")
					{
						ImgAttr ia = new ImgAttr(pNode.ChildNodes[i]);
						ia.title = ts;
						ar.Add(ia);
					}
				}
			}
			for(int i=0;i<ar.Count;i++)
			{
				ImgAttr ia = (ImgAttr)ar[i];
				int h = CalcHeight(0,ia.he,0);
				int ncomp = 0;
				if(img!=null)
				{
					TiffItem ti = img.GetTiffItemById(ia.id);
					ncomp = ti.GetValue(TiffItem.Pcompress);
				}
				// Example: m_ly=1200, he=40 gives 1200+400+50, which reaches 1500; a compression 6
				// image moves to the lower band, and any other moves to the right-upper slot at y
				// 300.
				if(drdan==0)
				{
					if(m_ly>300)
					{
						if(m_ly+h*10+50>=ZUDAN)
						{
							if(ncomp==6)
							{
								drdan = 2;
								m_lx = 200;
								if(m_ly<=ZUDAN)
								{
									m_ly = ZUDAN;
								}
							}
							else
							{
								drdan = 1;
								m_lx = 0x41a;
								m_ly = 300;
							}
						}
					}
				}
				else if(drdan==1)
				{
					if(m_ly+h*10+50>(ZUDAN))
					{
						drdan = 2;
						m_lx = 200;
						m_ly = ZUDAN;
					}
				}
				else if(drdan==2)
				{
					if(m_ly+h*10+50>(ZUDAN1))
					{
						drdan=3;
						m_lx = 0x41a;
						m_ly = ZUDAN;
					}
				}
				else if(drdan==3)
				{
				}
				if(fs!=32)
				{
					ws.Write("<TXF FR=0001 HE=" + (rh/10).ToString("000") + " WI=020 LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + " font=" + fs.ToString() + ">");
				}
				else
				{
					ws.Write("<TXF FR=0001 HE=" + (rh/10).ToString("000") + " WI=020 LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + ">");
				}
				ws.Write(ia.title);
				m_ly+=rh;
				PosRec rec = new PosRec();
				rec.mcmd = "EMI";
				rec.scmd = ia.id.ToString("000000");
				rec.rd = ws.curPos;
				car.Add(rec);
				ws.Write("<EMI ID=" + ia.id.ToString("000000") + " HE=" + h.ToString("000") + " WI=" +ia.wi.ToString("000") + " LX=" +m_lx.ToString("0000") + " LY=" +m_ly.ToString("0000") + ">");
				m_ly += h*10;
			}
			// After the figures, the cursor never stays in the upper band, so the next section
			// starts at the lower band.
			if(drdan==0 || drdan==1)
			{
				m_ly = ZUDAN;
			}
		}

		/// <summary>
		/// Turns one transformed page into markup and records in tar, resetting the pen to 200,300.
		/// A new section closes the previous one, sets its length and opens an SDO record, adding a
		/// DP when the page changes. A continuing section gets only the DP and its content. Each
		/// section kind sets its own width, font and position.
		/// </summary>
		public void GetSgmlDataFromDvd(WsString ws,string sgm,int spage,ArrayList tar)
		{
			XmlDocument xd = new XmlDocument();
			xd.LoadXml(sgm);
			XmlNode xn = xd.SelectSingleNode("document");
			m_ly = 300;
			m_lx = 200;
			for(int i=0;i<xn.ChildNodes.Count;i++)
			{
				if(xn.ChildNodes[i].Name=="sdo")
				{
					XmlAttribute xa = xn.ChildNodes[i].Attributes["id"];
					if(xa!=null)
					{
						if(GetLastRecCheck(tar,xa.Value)==0)
						{
							if(lsdo!="")
							{
								ws.Write("</SDO>");
								lsdo = "";
							}
							if(lRec!=null)
							{
								lRec.rd2 = ws.curPos - lRec.rd;
							}
							PosRec sr = new PosRec();
							sr.mcmd = "SDO";
							sr.scmd = xa.Value;
							sr.m_sNode = xn.ChildNodes[i];
							tar.Add(sr);
							sr.rd = ws.curPos;
							sr.rd1 = 0;
							ws.Write("<SDO "+xa.Value+">");
							lsdo = xa.Value;
							lRec = sr;
							sr.rd2 = ws.curPos - sr.rd;
							// The page record is emitted only when the page number changes, so two
							// sections on one page share a DP.
							if(m_page!=spage)
							{
								m_page = spage;
								PosRec dpr = new PosRec ();
								dpr.mcmd = "DP";
								dpr.scmd = m_page.ToString("0000");
								dpr.rd = ws.curPos;
								tar.Add(dpr);
								ws.Write("<DP N="+m_page.ToString("0000")+">");
							}
							if(xa.Value=="BIJ")
							{
								XmlAttribute iAttr = xn.ChildNodes[i].Attributes["iid"];
								if(iAttr!=null)
								{
									int iid = Convert.ToInt32(iAttr.Value);
									PosRec dpr = new PosRec ();
									dpr.mcmd = "RTI";
									dpr.scmd = iid.ToString("000000");
									dpr.rd = ws.curPos;
									tar.Add(dpr);
									// A front-page image is written as a fixed RTI frame holding
									// the node's inner XML rather than laid-out text.
									ws.Write("<RTI ID="+iid.ToString("000000")+" HE=140 WI=160 LX=0200 LY=0300>"+xn.ChildNodes[i].InnerXml+"</RTI>");
								}
								else
								{
									WriteSgml(ws,xn.ChildNodes[i],1700,40,50);
								}
							}
							else if(xa.Value=="ABJ")
							{
								// An abstract with a chosen image is set 800 wide at y 1750, with
								// the image to its right at x 1100.
								XmlAttribute iAttr = xn.ChildNodes[i].Attributes["iid"];
								if(iAttr!=null)
								{
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws,xn.ChildNodes[i],800,32,50);
									int iid = Convert.ToInt32(iAttr.Value);
									PosRec dpr = new PosRec ();
									dpr.mcmd = "EMI";
									dpr.scmd = iid.ToString("000000");
									dpr.rd = ws.curPos;
									tar.Add(dpr);
									ws.Write("<EMI ID=" + iid.ToString("000000") + " HE=" + 100.ToString("000") + " WI=" +80.ToString("000") + " LX=" +1100.ToString("0000") + " LY=" +1750.ToString("0000") + ">");
								}
								else
								{
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws,xn.ChildNodes[i],1600,40,50);
								}
							}
							else if(xa.Value=="CLJ")
							{
								if(ks=="b9")
								{
									m_lx = 200;
									m_ly = 1750;
									WriteSgml(ws,xn.ChildNodes[i],1600,40,50);
								}
								else
								{
									WriteSgml(ws,xn.ChildNodes[i],1600,40,50);
								}
							}
							else if(xa.Value=="DRJ")
							{
								WriteZumenSgml(ws,xn.ChildNodes[i],1600,40,50);
							}
							else if(xa.Value=="OFJ")
							{
								WriteSgml(ws,xn.ChildNodes[i],1700,32,50);
							}
							else
							{
								m_lx = 200;
								WriteSgml(ws,xn.ChildNodes[i],1600,40,50);
							}
						}
						else
						{
							m_page = spage;
							PosRec dpr = new PosRec ();
							dpr.mcmd = "DP";
							dpr.scmd = m_page.ToString("0000");
							dpr.rd = ws.curPos;
							tar.Add(dpr);
							ws.Write("<DP N="+m_page.ToString("0000")+">");
							if(xa.Value=="DRJ")
							{
								WriteZumenSgml(ws,xn.ChildNodes[i],1600,40,50);
							}
							else if(xa.Value=="OFJ")
							{
								WriteSgml(ws,xn.ChildNodes[i],1700,32,50);
							}
							else if(xa.Value=="BIJ")
							{
								XmlAttribute iAttr = xn.ChildNodes[i].Attributes["iid"];
								if(iAttr!=null)
								{
									int iid = Convert.ToInt32(iAttr.Value);
									dpr = new PosRec ();
									dpr.mcmd = "RTI";
									dpr.scmd = iid.ToString("000000");
									dpr.rd = ws.curPos;
									tar.Add(dpr);
									ws.Write("<RTI ID="+iid.ToString("000000")+" HE=140 WI=160 LX=0200 LY=0300>"+xn.ChildNodes[i].InnerXml+"</RTI>");
								}
								else
								{
									WriteSgml(ws,xn.ChildNodes[i],1600,40,50);
								}
							}
							else
							{
								WriteSgml(ws,xn.ChildNodes[i],1600,40,50);
							}
						}
					}
				}
			}
			// The last open section's length is updated after every page, so a section running
			// across pages ends with the full span.
			if(lRec!=null)
			{
				lRec.rd2 = ws.curPos - lRec.rd;
			}
		}

		/// <summary>
		/// Returns the index of '&lt;' if it is the first non-space before kpos, pos if other text
		/// comes first (keeping the spaces), or kpos if all are spaces.
		/// </summary>
		public int GetNotSpace(string xdat,int pos,int kpos)
		{
			for(int i=pos;i<kpos;i++)
			{
				if(xdat[i]!=' ')
				{
					if(xdat[i]=='<')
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
		/// Removes each CRLF, together with the spaces after it, when the next non-space is a tag,
		/// so indentation between elements does not become text. CRLFs before plain text are still
		/// removed but their spaces kept. Double spaces then become one full-width space.
		/// </summary>
		public string ExBrLine(string xdat)
		{
			WsString ws = new WsString();
			int spos=0;
			int mm=0;
			mm = xdat.IndexOf("\r\n",spos);
			while(mm!=-1)
			{
				int mc = xdat.IndexOf("<",mm);
				if(mc>0)
				{
					ws.Write(xdat.Substring(spos,mm-spos));
					spos = GetNotSpace(xdat,mm+2,mc);
				}
				else
				{
					ws.Write(xdat.Substring(spos,mm-spos));
					spos = mm+2;
				}
				mm = xdat.IndexOf("\r\n",spos);
			}
			ws.Write(xdat.Substring(spos));
			string s = ws.GetString();
			s = s.Replace("  ","　");
			return s;
		}

		/// <summary>
		/// Cuts at the first '/' and one character before it, then takes the first space-separated
		/// word, e.g. 'pagenext page="2"/' gives "pagenext".
		/// </summary>
		public string GetTagName(string cmsg)
		{
			int n = cmsg.IndexOf("/");
			if(n>-1)
			{
				cmsg = cmsg.Substring(0,n-1);
			}
			string[] tt = cmsg.Split(' ');
			return tt[0];
		}

		public class DepthRec
		{
			public string name = "";
			public ArrayList ar = new ArrayList();
		}

		/// <summary>
		/// Reopens the first Depth elements with their attributes plus title="no". Example: [p
		/// num="1"] at depth 1 gives &lt;p num="1" title="no"&gt;.
		/// </summary>
		public string GetOpenPath(ArrayList dpar,int Depth)
		{
			string rs = "";
			for(int i=0;i<Depth;i++)
			{
				DepthRec dr = (DepthRec)dpar[i];
				rs += "<"+dr.name;
				for(int j=0;j<dr.ar.Count;j++)
				{
					rs += " "+(string)dr.ar[j];
				}
				rs += " title=\"no\">";
			}
			return rs;
		}

		/// <summary>
		/// Closes the same elements innermost first, matching GetOpenPath.
		/// </summary>
		public string GetClosePath(ArrayList dpar,int Depth)
		{
			string rs = "";
			for(int i=Depth-1;i>-1;i--)
			{
				DepthRec dr = (DepthRec)dpar[i];
				rs += "</"+dr.name+">";
			}
			return rs;
		}

		/// <summary>
		/// Two spaces per depth level.
		/// </summary>
		string GetSpace(int depth)
		{
			string rs = "";
			for(int i=0;i<depth;i++)
			{
				rs += "  ";
			}
			return rs;
		}

		/// <summary>
		/// Attribute tokens after the tag name; a value containing spaces is split but rejoined
		/// with single spaces by GetOpenPath.
		/// </summary>
		public ArrayList GetAttributes(string cmsg)
		{
			ArrayList ar = new ArrayList();
			string[] tt = cmsg.Split(' ');
			for(int i=1;i<tt.Length;i++)
			{
				ar.Add(tt[i]);
			}
			return ar;
		}

		/// <summary>
		/// Splits the text at each pagenext tag. Each page body starts by reopening the open
		/// ancestors and ends by closing them, so every page parses on its own. Closing tags pop
		/// the depth stack, and full-width spaces inside tags become plain spaces. Any exception
		/// ends the scan, and the remaining text goes to the last page.
		/// </summary>
		public ArrayList GetPageBody(string xmsg)
		{
			ArrayList rar = new ArrayList();
			PageBodyInfo	 pb = null ; 
			StringUtil su = new StringUtil();
			ArrayList dpar = new ArrayList();
			string cmsg;
			string tname="";
			int kk =-1;
			int Depth =0;
			int bPos=-1;
			int sPos=-1;
			int scPos=0;
			int ePos=0;
			int kf=0;
			string cxmsg="";
			int oc=-1;
			try
			{
				char[] xx = xmsg.ToCharArray();
				for(int n=0;n<xx.Length;n++)
				{
					if(xx[n]=='<')
					{
						kf=1;
						sPos=n+1;
						scPos = n;
					}
					else if(xx[n]=='>')
					{
						ePos=n+1;
						cxmsg=xmsg.Substring(sPos,n-sPos);
						int io = cxmsg.IndexOf("　");
						if(io>-1)
						{
							xx[sPos+io]=' ';
							xmsg = new string(xx);
						}
						cxmsg = cxmsg.Replace("　"," ");
						if(cxmsg.IndexOf("/")==0)
						{
							// cmsg holds the text from the end of the previous tag to this closing
							// tag.
							cmsg = xmsg.Substring(oc,sPos-1-oc);
							Depth--;
							kk=1;
							dpar.RemoveAt(dpar.Count-1);
						}
						else if(cxmsg.IndexOf("/")>0)
						{
							cmsg = "";
							tname = GetTagName(cxmsg);
							kk = 0;
						}
						else
						{
							kk=0;
							Depth++;
							DepthRec dr = new DepthRec();
							tname = GetTagName(cxmsg);
							dr.name = tname;
							dr.ar = GetAttributes(cxmsg);
							dpar.Add(dr);
						}
						if(kk==0)
						{
							if(tname=="pagenext")
							{
								if(pb!=null)
								{
									// The text since the previous marker ends this page; the
									// marker's page attribute numbers the page that follows.
									pb.body += xmsg.Substring(bPos,scPos-bPos);
									pb.body += GetClosePath(dpar,Depth);
									rar.Add(pb);
								}
								pb = new PageBodyInfo ();
								pb.body = GetOpenPath(dpar,Depth);
								pb.page = su.GetTagValInt(cxmsg,"page",-1);
								bPos = ePos;
							}
						}
						kf=0;
						oc = n+1;
					}
				}
			}
			catch
			{
			}
			if(pb!=null)
			{
				pb.body += xmsg.Substring(bPos);
				rar.Add(pb);
			}
			return rar;
		}

		public byte[] ReadXmlByte(byte[] tbuf,int rd,int rd2)
		{
			byte[] kk = ByteFunc.SubByte(tbuf,rd,rd2);
			return kk;
		}

		/// <summary>
		/// Start of the next TXF (rd+rd1) or EMI (rd) in the same section; -1 at the next section
		/// or at the end of the list.
		/// </summary>
		public int GetNextPos(int si)
		{
			for(int i=si;i<car.Count;i++)
			{
				PosRec rc = (PosRec)car[i];
				if(rc.mcmd=="TXF")
				{
					return rc.rd+rc.rd1;
				}
				else if(rc.mcmd=="EMI")
				{
					return rc.rd;
				}
				else if(rc.mcmd=="SDO")
				{
					return -1;
				}
			}
			return -1;
		}

		/// <summary>
		/// Same search as GetNextPos, but returns nrd (the section end) instead of -1.
		/// </summary>
		public int GetNextTextPos(int si,int nrd)
		{
			for(int i=si;i<car.Count;i++)
			{
				PosRec rc = (PosRec)car[i];
				if(rc.mcmd=="TXF")
				{
					return rc.rd+rc.rd1;
				}
				else if(rc.mcmd=="EMI")
				{
					return rc.rd;
				}
				else if(rc.mcmd=="SDO")
				{
					return nrd;
				}
			}
			return nrd;
		}

		/// <summary>
		/// Offset of section sdo's start (flg 0) or end (rd+rd2). For kinds 2000 to 2999 the first
		/// occurrence is skipped and the second is used; -1 if none.
		/// </summary>
		public int GetSdoPos(string sdo,int flg,int kstype)
		{
			int cols = 0;
			int cp=0;
			if(kstype>=2000 && kstype<3000)
				cols = 1;
			for(int i=0;i<car.Count;i++)
			{
				PosRec rc = (PosRec)car[i];
				if(rc.mcmd=="SDO" && rc.scmd==sdo)
				{
					if(cp==cols)
					{
						if(flg==0)
						{
							return rc.rd;
						}
						else
						{
							return rc.rd+rc.rd2;
						}
					}
					else
					{
						cp++;
					}
				}
			}
			return -1;
		}

		/// <summary>
		/// Bytes from the end of BIJ to the start of DEJ, or null when either is missing or out of
		/// order.
		/// </summary>
		public byte[] GetChosenImg(byte[] tbuf,int kstype)
		{
			byte[] rar=null;
			int sp = GetSdoPos("BIJ",1,kstype);
			int ep = GetSdoPos("DEJ",0,-1);
			if(sp>-1 && ep>-1 && ep>sp)
			{
				rar = ByteFunc.SubByte(tbuf,sp,ep-sp);
			}
			return rar;
		}

		public int GetSdoCount()
		{
			int n=0;
			for(int i=0;i<car.Count;i++)
			{
				PosRec rc = (PosRec)car[i];
				if(rc.mcmd=="SDO")
				{
					n++;
				}
			}
			return n;
		}

		/// <summary>
		/// Byte length from spos through the end of the first match of etag, or -1. Example: spos
		/// 100 and an 11-byte tag at 150 give 61.
		/// </summary>
		public int GetLastPosByTag(byte[] tbuf,int spos,string etag)
		{
			byte[] eb = enc.GetBytes(etag);
			for(int i=spos;i<tbuf.Length-eb.Length;i++)
			{
				int uv = ByteFunc.Compare(eb,tbuf,i,eb.Length);
				if(uv==0)
				{
					return i-spos+eb.Length;
				}
			}
			return -1;
		}

		/// <summary>
		/// Rebuilds section XML from the stream with &lt;pagenext page="N"/&gt; markers at page
		/// records; N drops leading zeros, so "0003" gives 3. Each section is written whole unless
		/// TXF or EMI records write it as slices between record starts, and those slices let the
		/// markers fall between them.
		/// </summary>
		public string GetXmlNai(MemoryStream fs,int kstype,string cdver)
		{
			byte[] tbuf = null;
			int bb = -1;
			int ss;
			WsString wns = new WsString();
			fs.Seek(0,System.IO.SeekOrigin.Begin);
			tbuf = new byte[fs.Length];
			fs.Read(tbuf,0,(int)fs.Length);
			Encoding senc = Encoding.GetEncoding("EUC-JP");
			byte[] myb = null;
			string att = "";
			int lrd = 0;
			int lrd2 = 0;
			PosRec lpr = null;
			int zz = GetSdoCount();
			for(int i=0;i<car.Count;i++)
			{
				PosRec cc = (PosRec)car[i];
				if(cc.mcmd=="SDO")
				{
					if(myb!=null)
					{
						if(bb==-1)
						{
							wns.Write(senc.GetString(myb));
							if(att=="BIJ")
							{
								byte[] imt = GetChosenImg(tbuf,kstype);
								if(imt!=null)
								{
									wns.Write(senc.GetString(imt));
								}
							}
						}
					}
					// A lone section runs from its start to 24 bytes before the buffer end.
					if(zz==1)
					{
						myb = ReadXmlByte(tbuf,cc.rd,tbuf.Length-cc.rd-24);
					}
					else
					{
						// For this data version, abstract and claims lengths are found by
						// searching for their closing tags, and the record's rd2 is overwritten.
						if(cdver=="10")
						{
							if(cc.scmd=="ABJ")
							{
								int p1 = GetLastPosByTag(tbuf,cc.rd,"</abstract>");
								if(p1>-1)
								{
									cc.rd2 = p1;
								}
							}
							else if(cc.scmd=="CLJ")
							{
								int p1 = GetLastPosByTag(tbuf,cc.rd,"</claims>");
								if(p1>-1)
								{
									cc.rd2 = p1;
								}
							}
						}
						if(cc.rd2>-1)
						{
							myb = ReadXmlByte(tbuf,cc.rd,cc.rd2);
						}
					}
					// bb=-1 marks that no slice of this section has been written yet, so the next
					// section start writes it whole.
					ss = 0;
					bb = -1;
					att = cc.scmd; 
					lrd = cc.rd; 
					lrd2 = cc.rd2;
					lpr = null;
				}
				else if(cc.mcmd=="TXF")
				{
					if(att!="ABJ")
					{
						if(cdver=="10")
						{
							if(att=="DRJ")
							{
								ss = cc.rd-lrd;
								int lld = cc.rd2;
								// The first slice of a section starts at byte 0, so text before
								// the first record is kept.
								if(lpr==null)
								{
									lld += ss;
									ss = 0;
								}
								wns.Write(senc.GetString(myb,ss,lld));
							}
							else
							{
								ss = cc.rd1;
								bb = cc.rd2;
								int lld = bb;
								if(lpr==null)
								{
									lld += ss;
									ss = 0;
								}
								int np =GetNextTextPos(i+1,lrd+lrd2); 
								if(np!=-1)
								{
									lld = np - ss - cc.rd;
								}
								wns.Write(senc.GetString(myb,ss,lld));
							}
						}
						else
						{
							ss = cc.rd1;
							bb = cc.rd2;
							int lld = bb;
							if(lpr==null)
							{
								ss = 0;
								lld = ss+bb;
							}
							int np =GetNextTextPos(i+1,lrd+lrd2); 
							if(np!=-1)
							{
								lld = np - ss - cc.rd;
							}
							wns.Write(senc.GetString(myb,ss,lld));
						}
					}
					lpr = cc;
				}
				else if(cc.mcmd=="EMI")
				{
					if(att!="ABJ")
					{
						int pp = 0;
						ss = cc.rd-lrd;
						if(lpr==null)
						{
							pp = ss;
							ss = 0;
						}
						int np =GetNextPos(i+1); 
						if(np!=-1)
						{
							bb = np-cc.rd+pp;
							wns.Write(senc.GetString(myb,ss,bb));
						}
						else
						{
							wns.Write(senc.GetString(myb,ss,myb.Length-ss));
						}
					}
					lpr = cc;
				}
				else if(cc.mcmd=="DP")
				{
					int a = Convert.ToInt32(cc.scmd);
					wns.Write("<pagenext page=\""+a.ToString()+"\"/>");
				}
			}
			string snp = wns.GetString();
			return snp;
		}

		/// <summary>
		/// Builds a PDF from chunk dno, with images read from the file named by ffname; the image
		/// stream is opened, used and closed around MakePdfByPageAr.
		/// </summary>
		public byte[] GetPdf(string[] sdo,string ks,int kstype,int dno,int maxp,ref string err)
		{
			byte[] rar=null;
			MemoryStream ms = new MemoryStream(m_sgmlbuf[dno]);
			if(ms!=null)
			{
				PatDoc pd = new PatDoc();
				MemoryStream timg = pd.OpenMemoryStream(ffname,1);
				OpenImageFile(timg);
				ArrayList par = GetPageItems(ms,sdo);
				rar = MakePdfByPageAr(timg,par,maxp,32,50,18,pd.m_pver);
				CloseImgFile();
				if(timg!=null)
				{
					timg.Close();
				}
			}
			ms.Close();
			return rar;
		}

		/// <summary>
		/// Version 0 lays out the text stream directly, version 1 goes through GetSgmlStream as one
		/// chunk, and version 2 uses m_nai; the result is null when nothing could be built.
		/// </summary>
		public byte[] GetPdf(PatDoc pd,string[] sdo,int kstype,int maxp,ref string err,string cdver)
		{
			byte[] rar=null;
			WsString ws1 = new WsString();
			int ncs = 0;
			if(pd.m_pver==0)
			{
				OpenImageFile(pd.m_ims);
				ArrayList par = GetPageItems(pd.m_tms,sdo);
				rar = MakePdfByPageAr(pd.m_ims,par,maxp,32,50,18,pd.m_pver);
				CloseImgFile();
			}
			else
			{
				if(pd.m_pver==1)
				{
					ArrayList tar = GetSgmlStream(pd.m_tms,kstype,sdo,ref err,999999999,cdver);
					if(tar.Count>0)
					{
						MemoryStream ms = ((TxtPosRec)tar[0]).ms;
						OpenImageFile(pd.m_ims);
						ArrayList par = GetPageItems(ms,sdo);
						rar = MakePdfByPageAr(pd.m_ims,par,maxp,32,50,18,pd.m_pver);
						CloseImgFile();
						ms.Close();
					}
				}
				else
				{
					if(pd.m_pver==11111111)
					{
						int mxp = -1;
						int wabi1 = 0;
						// This branch rebuilds page XML from ffname+".xml" using page-bucketed
						// records: drawing text and images are read as whole elements,
						// search-report text is dropped, and other records are read by offset.
						ArrayList sar = GetSdoAr(sdo,ref wabi1);
						Hashtable ht = GetPagePosRec(sar,1,9999999,ref mxp);
						m_lastpos = 0;
						FileStream fs = new System.IO.FileStream(ffname+".xml",System.IO.FileMode.Open,System.IO.FileAccess.Read);
						if(fs!=null)
						{
							string stmp = "";
							for(int i=0;i<mxp;i++)
							{
								sar = (ArrayList)ht[i];
								if(sar!=null)
								{
									ws1.Write("<pagenext page=\""+(i+1).ToString()+"\"/>");
									for(int j=0;j<sar.Count;j++)
									{
										PosRec rec = (PosRec)sar[j];
										if(rec.mcmd!="SDO")
										{
											if(rec.mcmd=="TXF" && rec.scmd=="DRJ")
											{
												stmp = GetTextNode(fs,rec);
											}
											else if(rec.mcmd=="TXF" && rec.scmd=="SRJ")
											{
												stmp = "";
											}
											else if(rec.mcmd=="RTI" || rec.mcmd=="EMI")
											{
												int n = 0;
												stmp = GetImageNode(fs,rec.rd,ref n);
											}
											else
											{
												byte[] kbf = new byte[rec.rd2];
												fs.Seek(rec.rd+rec.rd1,System.IO.SeekOrigin.Begin);
												fs.Read(kbf,0,rec.rd2);
												m_lastpos = rec.rd+rec.rd1+rec.rd2;
												stmp = enc.GetString(kbf);
											}
											if(stmp!="")
											{
												ws1.Write(stmp);
											}
										}
										else
										{
											if(rec.scmd=="BIJ")
											{
												byte[] kbf = new byte[rec.rd2];
												fs.Seek(rec.rd+rec.rd1,System.IO.SeekOrigin.Begin);
												fs.Read(kbf,0,rec.rd2);
												m_lastpos = rec.rd+rec.rd1+rec.rd2;
												stmp = enc.GetString(kbf);
												if(stmp!="")
												{
													ws1.Write(stmp);
												}
											}
											else if(rec.scmd=="DRJ")
											{
												// ncs tracks the open wrapper, so drawings and
												// search-report sections are wrapped and each
												// wrapper closes before the next section starts.
												ncs = 1;
												ws1.Write("<drawings>");
											}
											else if(rec.scmd=="CLJ")
											{
												ncs = 2;
											}
											else if(rec.scmd=="DEJ")
											{
												ncs = 3;
											}
											else if(rec.scmd=="SRJ")
											{
												if(ncs==1)
												{
													ws1.Write("</drawings>");
												}
												ncs = 4;
												ws1.Write("<jp:search-report-group>");
											}
											else if(rec.scmd=="AMJ")
											{
												if(ncs==1)
												{
													ws1.Write("</drawings>");
												}
												else if(ncs==4)
												{
													ws1.Write("</jp:search-report-group>");
												}
												ncs = 5;
											}
											else
											{
												if(ncs==1)
												{
													ws1.Write("</drawings>");
												}
												else if(ncs==4)
												{
													ws1.Write("</jp:search-report-group>");
												}
												ncs = 0;
											}
										}
									}
								}
							}
							if(ncs==1)
							{
								ws1.Write("</drawings>");
							}
							string txts = ws1.GetString();
							if(txts!="")
							{			
								FileInfo fi = new FileInfo(ffname);
								car.Clear();
								m_page = -1;
								lsdo = "";
								lRec = null;
								WsString ws = new WsString(WsString.WS_EUC);
								txts = ExBrLine(txts);
								StringUtil su = new StringUtil();
								ArrayList pna = GetPageBody(txts);
								// Each rebuilt page goes through the same wrapping, transform and
								// markup writing as GetSgmlStream, here into car.
								for(int i=0;i<pna.Count;i++)
								{
									PageBodyInfo pbi = (PageBodyInfo)pna[i];
									XmlDocument xd1 = new XmlDocument();
									txts="<?xml version=\"1.0\" encoding=\"SHIFT-JIS\" ?>";
									txts+="<?xml-stylesheet type=\"text/xsl\" href=\""+xsldtd+"\\XSL\\gat-"+ks+".xsl\" ?>";
									txts+="<!DOCTYPE jp-official-gazette PUBLIC \"-//JPO//DTD PUBLISHED PATENT/UTILITY MODEL APPLICATION 1.0//EN\" \""+xsldtd+"\\DTD\\gat-"+ks+".dtd\" []>";
									txts+="<jp-official-gazette kind-of-jp=\""+ks.ToUpper()+"\" kind-of-st16=\""+GetKindSt16(ks)+"\" lang=\"ja\" dtd-version=\"1.0\" country=\"JP\" xmlns:jp=\"http://www.jpo.go.jp\">";
									txts+=pbi.body;
									txts+="</jp-official-gazette>";
									xd1.LoadXml(txts);
									System.Xml.Xsl.XslTransform xIt = GetXslHandle(ks);
									if(xIt!=null)
									{
										StringWriter stw = new StringWriter();
										XmlTextWriter xtw = new XmlTextWriter(stw);
										try
										{
											xIt.Transform(xd1,null,xtw,null);
											string snw = stw.ToString();
											if(snw!="")
											{
												GetSgmlDataFromDvd(ws,snw,pbi.page,car);
											}
										}
										catch(System.Xml.Xsl.XsltException e)
										{
											err = e.Message;
										}
									}
								}
								if(lsdo!="")
								{
									ws.Write("</SDO>");
									lsdo = "";
								}
								ws.Flush();
								MemoryStream nms = ws.GetStream();
								
								if(nms!=null)
								{
									OpenImageFile(pd.m_ims);
									ArrayList par = GetPageItems(nms,sdo);
									rar = MakePdfByPageAr(pd.m_ims,par,maxp,32,50,18,pd.m_pver);
									CloseImgFile();
								}
								string test = ws.GetString();
								if(test!="")
								{
									su.WriteFileString("G:\\09000002t.TXT",test);
								}
							}
							fs.Close();
						}
					}
					else
					{
						if(pd.m_pver==2)
						{
							byte[] txtbuf = enc.GetBytes(m_nai);
							MemoryStream ms = new MemoryStream(txtbuf);
							if(ms!=null)
							{
								OpenImageFile(pd.m_ims);
								ArrayList par = GetPageItems(ms,sdo);
								rar = MakePdfByPageAr(pd.m_ims,par,maxp,32,50,18,pd.m_pver);
								CloseImgFile();
							}
							ms.Close();
						}
					}
				}
			}
			return rar;
		}
	}
}
