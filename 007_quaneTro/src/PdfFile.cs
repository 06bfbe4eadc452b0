/*
 * Builds a PDF file in two stages. The drawing calls only queue PdfObj records in m_obj. makePDF,
 * makePDF_old, or the makeBeginPDF/makeObjPdf/makeEndPDF trio later turn that list into numbered
 * PDF objects, page content streams, an xref table and a trailer. Callers lay out content in units
 * where the page is 2100 wide and y grows downward; at output time y is flipped against the first
 * page's height and every value is scaled by A4w/m_npw. Text boxes, tagged text layout and the
 * pie, bar, line, stacked and 3D bar graphs all reduce to the same few records: text, polylines,
 * filled polygons, rectangles and images. The output expects objects 1 to 3 to come from the
 * records queued by createPDF and SetPdfInfo, and each page's records must sit between
 * BeginPdfPage and EndPdfPage.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace quaneTro
{
	public class PdfFile
	{
		/// <summary>
		/// Record type codes stored in PdfObj.type. Every serializer picks its branch with these
		/// values, so one code must mean the same thing in makePDF, makePDF_old and makeObjPdf.
		/// </summary>
		private const int	PN_Pages = 0;			//ページ一覧
		private const int	PN_Catalog = 1;			//カタログ
		private const int	PN_AIFU = 2;			//文書情報
		private const int	PN_Page = 3;			//ページ開始
		private const int	PN_Font = 4;			//フォント
		private const int	PN_FontResource = 5;	//フォントリソース
		private const int	PN_Texts = 9;			//文字列
		private const int	PN_Box = 10;			//テキストボックス
		private const int	PN_IMG = 11;			//TIFFイメージ
		private const int	PN_Images = 12;			//TIFFイメージ表示
		private const int	PN_EPage = 13;			//ページ終了
		private const int	PN_Line = 14;			//線
		private const int	PN_RB = 15;				//ビットマップ
		private const int	PN_JPEG = 16;			//JPEGイメージ
		private const int	PN_Jpeg = 17;			//JPEGイメージ表示
		private const int	PN_Rectangle = 20;		//四角
		private const int	PN_Arc = 21;			//円弧
		private const int	PN_SLine = 22;			//塗りつぶし図形

		/// <summary>
		/// Records in call order. The serializers walk it front to back, so the order of drawing
		/// calls becomes the order of operators inside each page's content streams.
		/// </summary>
		public ArrayList	m_obj;			//PDF object
		public string	fsdo = "";		//フォントを探すディレクトリ名
		/// <summary>
		/// Output page width and height. They are written straight into each page's /MediaBox, and
		/// A4w is also the numerator of the output scale factor.
		/// </summary>
		internal int		A4w;			//PDFファイル横幅
		internal int		A4h;			//PDFファイル高さ
		/// <summary>
		/// Static reference width, so it is shared by every instance and reset by each constructor.
		/// Output coordinates are multiplied by A4w and divided by this value; with both at 2100
		/// the factor is 1, and after SetPage(595,842) a layout x of 2100 comes out as 595.
		/// </summary>
		private static int		m_npw;			//PDFファイル横幅
		private static int		m_nph;			//PDFファイル高さ
		/// <summary>
		/// Starts at 1 and is set to 0 by the constructor when the name check matches. While it is
		/// 1, EndPdfPage adds a fixed line of text to every page.
		/// </summary>
		private int		m_demo = 1;							//未登録時＝1、試用版登録＝0
		/// <summary>
		/// Incremented for each queued record and stored in PdfObj.no. The serializers number
		/// output objects from 4 on their own and overwrite no on font and image records as they
		/// write them.
		/// </summary>
		internal int			m_nobjcnt;						// オブジェクトカウンタ
		/// <summary>
		/// Next font index to hand out. CreatePdfFont returns it, and it becomes the /F name used
		/// by text records.
		/// </summary>
		internal int			m_nfontcount;					// フォントカウンタ
		public int			m_font = -1;					// フォント
		/// <summary>
		/// Index shared by an image data record and its placement record. It becomes the /I
		/// resource name, so the pair must use the same value, and it is advanced only after both
		/// have been queued.
		/// </summary>
		internal int			m_nimgcount;					// イメージカウンタ
		/// <summary>
		/// When non-empty, DrawLayPdf prints this string at (1600,50) on every page it opens
		/// through an automatic page break.
		/// </summary>
		public string	m_chpn;							//英字見出し文字列

		public StringUtil	su = new StringUtil();	//文字列変換用ユーティリティ

		/// <summary>
		/// Bit values for DrawLayPdf's stat argument. DrawLayPdf itself tests the literal 0x1 and
		/// ByteFunc.DLT_AUTOP, not these fields.
		/// </summary>
		public int		DLT_NOTCR = 1;		// 改行コードが登場したら改行しない
		public int		DLT_NORESIZE = 2;	// PDFはページサイズに合わせて自動縮小される
		public int		DLT_SEIKI = 0x4;	// 正規表現あり
		public int		DLT_VCENTER = 0x8;	// 縦中央
		public int		DLT_CRB = 0x10;		// 改行コードが登場しても＜br＞タグでしか改行されない
		public int		DLT_AUTOP = 0x20;	// 自動改ページ

		/// <summary>
		/// Underline state that persists across DrawLayPdf calls. &lt;u&gt; sets it and &lt;/u&gt;
		/// clears it; while it is 1, each flushed run of text gets a zero-height box drawn 4 units
		/// below it as a rule.
		/// </summary>
		public int		u = 0;				//下線状態
		/// <summary>
		/// Base y for paragraph numbering. DrawDanraku numbers a line at y as (y-startdany+fh)/fh.
		/// </summary>
		public int		startdany = 300;	//段落番号の表示開始高さ
		/// <summary>
		/// Controls DrawDanraku output: -1 or below prints no numbers, 0 prints them at x 1030, 1
		/// at x 1850. Any other value prints nothing.
		/// </summary>
		public int		nodan = 0;			//段落番号場所
		/// <summary>
		/// When 0, DrawLayPdf derives its dan value from the x position it is given.
		/// </summary>
		public int		pver = 0;			//v3.1タイプなら１、v3.3タイプなら0	

		#region 独自色カラーテーブル
		/// <summary>
		/// Fallback palette used by the graph methods when the caller passes no table. Series or
		/// slice i takes entry i modulo the table length, so ten entries repeat from the eleventh
		/// series on.
		/// </summary>
		public PdfRGB[] ColorTable = null;
		#endregion

		#region PdfFileクラス

		/// <summary>
		/// Derives a 10-letter string from co and compares it with name to set m_demo, then builds
		/// the default palette and resets the counters and page dimensions.
		/// </summary>
		public PdfFile(string co, string name)
		{
			// Letter lookup table; each accumulator below is reduced mod 26 to index into it.
			string[] no = new string[26];

			no[0] = "A";no[1] = "B";no[2] = "C";no[3] = "D";no[4] = "E";
			no[5] = "F";no[6] = "G";no[7] = "H";no[8] = "I";no[9] = "J";
			no[10] = "K";no[11] = "L";no[12] = "M";no[13] = "N";no[14] = "O";
			no[15] = "P";no[16] = "Q";no[17] = "R";no[18] = "S";no[19] = "T";
			no[20] = "U";no[21] = "V";no[22] = "W";no[23] = "X";no[24] = "Y";
			no[25] = "Z";

			int i,j;
			// Ten accumulators, seeded with their own index 0 to 9.
			int[] x = new int[10];

			for(i=0;i<10;i++){
				x[i]  = i;
			}

			// Each character of the prefixed code adds its char code times (j+2) to slot j, so
			// every one of the ten slots depends on every character, each with a different weight.
			char[] nk = ("PD002," + co).ToCharArray();
			for(i=0;i<nk.Length;i++){
				for(j=0;j<10;j++){
					x[j] += nk[i] * (j + 2);
				}
			}
			//コードから登録名を取得
			string	name_t = "";
			// Each slot mod 26 picks one letter, giving a 10-letter string in upper-case A to Z.
			for(i=0;i<10;i++){
				name_t += no[x[i]%26];
			}
			// Only an exact, case-sensitive match clears m_demo; any other name, including null,
			// leaves it at 1.
			if(name_t == name){
				m_demo = 0;			//登録済み
			}

			#region 独自色カラーテーブルの作成
			// Ten fill colours with RGB components in 0..1, the form the serializers print with
			// the rg and RG operators.
			ColorTable = new PdfRGB[10];
			ColorTable[0] = new PdfRGB(1.0,0.0,0.0);
			ColorTable[1] = new PdfRGB(0.0,1.0,0.0);
			ColorTable[2] = new PdfRGB(0.0,0.0,1.0);
			ColorTable[3] = new PdfRGB(0.8,0.8,0.4);
			ColorTable[4] = new PdfRGB(1.0,0.0,1.0);
			ColorTable[5] = new PdfRGB(0.0,1.0,1.0);

			ColorTable[6] = new PdfRGB(0.5,0.1,0.1);
			ColorTable[7] = new PdfRGB(0.1,0.7,0.7);
			ColorTable[8] = new PdfRGB(0.5,0.2,0.7);
			ColorTable[9] = new PdfRGB(0.5,0.5,0.0);
			#endregion

			m_obj = new ArrayList();

			// The page size and the static reference width start equal, so the output scale is 1
			// until SetPage changes A4w.
			A4w = 2100;
			A4h = 2970;
			m_nobjcnt = 0;
			m_nfontcount = 0;
			m_nimgcount = 0;
			m_chpn = "";
			
			m_npw = 2100;
			m_nph = 2970;
		}

		//PDFページサイズを変更
		public void SetPage(int w,int h)
		{
			// Changes only the output scale and the /MediaBox. Layout coordinates stay in
			// 2100-wide units, because m_npw is not touched here.
			this.A4w = w;
			this.A4h = h;
		}


		//PDFファイルを作成
		//@return		0
		public int createPDF()
		{
			// Queues the Pages and Catalog records. The second serializer pass writes them as
			// objects 1 and 2 by fixed number, and the trailer's /Root 2 0 R and every page's
			// /Parent 1 0 R refer to them, so this must be called before serializing.
			PdfObj obj = new PdfObj(this);

			obj.no = ++m_nobjcnt;
			obj.type = PN_Pages;
			m_obj.Add((PdfObj)(obj));

			obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Catalog;
			m_obj.Add((PdfObj)(obj));

			return 0;
		}

		//バイトデータの上位と下位を入れ替える
		private int SwapEndian(int S)
		{
			// Swaps the two low bytes of a 16-bit value and drops any higher bits. For example,
			// 0xD8FF becomes 0xFFD8.
			int rtn;

			rtn = S & 0xFF;
			rtn = rtn << 8;

			rtn |= (S & 0xFF00) >> 8;

			return rtn;
		}

		//JPEGファイルの横幅高さを取得
		//@param	img		JPEGイメージ		
		//@param	jparam	横幅格納
		public int GetJPEGSize(byte[] img,int[] jparam)
		{
			// Walks the JPEG marker segments from offset 0 until it reaches a baseline (0xFFC0) or
			// progressive (0xFFC2) frame header, then fills jparam. Returns -1 when the first two
			// bytes do not swap to 0xFFD8; in every other case it returns 0.
			int pos,len;
			byte[] cc = new byte[1];
			int imagesig_sof0 = 0xFFC0;
			int imagesig_sof2 = 0xFFC2;

			pos = 0;
			len = ByteFunc.SubShort(img, pos);pos+=2;
			// The comparison with 0xFFD8 after swapping means SubShort's result is read in
			// reversed byte order relative to the file.
			if(this.SwapEndian(len)!=0xFFD8)return -1;

			while(true){
				len = ByteFunc.SubShort(img, pos);pos+=2;
				len = this.SwapEndian(len);
				// Inside a frame header, the 2-byte segment length and the 1-byte sample precision
				// are skipped. Then come height, width and the component count, in that order.
				if(len == imagesig_sof0 || len == imagesig_sof2){
					pos+=2;
					pos++;

					len = ByteFunc.SubShort(img, pos);
					// jparam[0] receives the frame's first 16-bit field (height) and jparam[1] the
					// second (width).
					jparam[0] = this.SwapEndian(len);
					pos+=2;

					len = ByteFunc.SubShort(img, pos);
					jparam[1] = this.SwapEndian(len);
					pos+=2;

					ByteFunc.SubByte(cc,img,pos,1);pos+=1;
					// The component count becomes a flag: 3 components give -1, 4 give 1, and any
					// other count gives 0.
					switch(cc[0]){
						case 0x03:	//RGB
							jparam[2] = -1;
							break;
						case 0x04:	//CMYK
							jparam[2] = 1;
							break;
						default:
							jparam[2] = 0;
							break;
					}
					return 0;
				}else if(len == 0xffff || len == 0xffd9){
					return 0;
				}else{
					// Any other segment is skipped by its stored length. The length counts its own
					// two bytes, so a length of 16 moves pos 2 bytes for the length field plus 14
					// more.
					len = ByteFunc.SubShort(img, pos);pos+=2;
					pos += (this.SwapEndian(len) - 2);
				}
			}
		}

		public byte[] GetJpegInfoByData(byte[] img,int[] param)
		{
			int[] jparam = new int[5];
			if(this.GetJPEGSize(img ,jparam) == -1){
				return null;
			}
			return null;
		}

		//PDFファイルのプロパティを設定
		//@param	keyword
		//@param	subject
		//@param	title
		//@param	creator
		//@param	author
		public void SetPdfInfo(string Keywords, string Subject, string Title, string Creator, string Author)
		{
			PdfObj obj;
			string	dd;

			// Builds the creation stamp as 14 digits, year-month-day-hour-minute-second in local
			// time. It is written later as /CreationDate (D:...).
			System.DateTime dt = System.DateTime.Today;
			System.DateTime dm = System.DateTime.Now;
			string ss00 = dt.Year.ToString("0000");
			string ss01 = dt.Month.ToString("00");
			string ss02 = dt.Day.ToString("00");
			string ss03 = dm.Hour.ToString("00");
			string ss04 = dm.Minute.ToString("00");
			string ss05 = dm.Second.ToString("00");

			dd = ss00+ss01+ss02+ss03+ss04+ss05;

			// Queues the record that becomes object 3. The trailer always points /Info at 3 0 R,
			// so without this call that xref entry keeps offset 0.
			obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_AIFU;
			// Keywords, Subject, Title, Creator and Author go into s1 to s5 and are printed in
			// that order inside parentheses.
			obj.s1 = Keywords;
			obj.s2 = Subject;
			obj.s3 = Title;
			obj.s4 = Creator;
			obj.s5 = Author;
			obj.s6 = dd;
			m_obj.Add((PdfObj)(obj));
		}

		//PDFファイルにフォントを定義
		//@param	font	フォント名
		//@param	type	フォントタイプ
		//@param	enc		文字コード名
		//return		フォント番号
		public int CreatePdfFont(string font, int type, string enc)
		{
			PdfObj obj;
			// pn is the font index this call hands out. Three calls return 0, 1 and 2, and text
			// records name the fonts /F0, /F1 and /F2.
			int pn=m_nfontcount;
			//Font定義
			obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Font;
			obj.p1 = m_nfontcount++;
			// p2 becomes the number after /Subtype/Type, so type 0 writes /Subtype/Type0.
			obj.p2 = type;
			obj.s1 = new string(font.ToCharArray());
			obj.s2 = new string(enc.ToCharArray());
			m_obj.Add((PdfObj)(obj));

			//Font Resource定義
			if(pn == 0){
				obj = new PdfObj(this);
				obj.no = ++m_nobjcnt;
				obj.type = PN_FontResource;
				obj.s1 = "" + pn;
				m_obj.Add((PdfObj)(obj));
			}else{
				// GetObjByType returns the first resource record, which the pn==0 branch created
				// earlier.
				obj = (PdfObj)this.GetObjByType(PN_FontResource);
				obj.s1 += "," + pn;
			}
			return pn;
		}

		//ページを作成する
		//@param	w	横幅
		//@param	h	高さ
		public void BeginPdfPage(int w,int h)
		{
			// Queues a page start. The first such record's p2 becomes hh, the height every
			// serializer flips y against, so pages queued later with other heights are still
			// flipped against the first.
			PdfObj obj = new PdfObj(this);
			
			obj.no = ++m_nobjcnt;
			obj.type = PN_Page;
			obj.p1 = w;
			obj.p2 = h;

			m_obj.Add((PdfObj)(obj));
		}

		//ぺージの終了を設定する
		public void EndPdfPage()
		{
			// The extra text is queued before the page-end record so that it lands on this page.
			// It uses the most recently created font at size 32, placed near the foot of a
			// 2970-high layout.
			if(m_demo==1){
				this.ShowPdfDrawText("株式会社ミューテック http://www.vendor.example/",800,2700,new PdfRGB(0.0,0.0,0.0),1,(this.m_nfontcount-1),32);
			}
			// The page-end record is what makes the serializers flush this page's text and
			// graphics streams and write its resource and page objects.
			PdfObj obj = new PdfObj(this);
			
			obj.no = ++m_nobjcnt;
			obj.type = PN_EPage;
			m_obj.Add((PdfObj)(obj));
		}

		//文字変換
		//@param	txt			ＰＤＦ変換前の文字列
		public string ConvSpcialChar(string txt)
		{
			// Puts a backslash before every ( and ) so they cannot close a PDF literal string
			// early; "a(b)" becomes "a\(b\)". Every other character passes through unchanged.
			string	rss;
			char[] cc = txt.ToCharArray();
			rss= new string("".ToCharArray());
			for(int i=0;i<cc.Length;i++){
				if(cc[i] == '(' || cc[i] == ')'){
					rss+="\\";
				}
				rss += cc[i];
			}
			return rss;
		}

		public byte[] ConvSpcialChar(byte[] cc)
		{
			// Byte form of the same escape. rss starts as null and is only grown by
			// ByteFunc.addByte, so an empty input returns null.
			byte[] rss=null;
			for(int i=0;i<cc.Length;i++){
				if(cc[i] == '(' || cc[i] == ')'){
					rss = ByteFunc.addByte(rss,"\\");
				}
				rss = ByteFunc.addByte(rss,cc[i]);
			}
			return(rss);
		}

		//指定した識別子のオブジェクトへのポインタを返す
		//@param type		識別子
		//@return			指定したオブジェクト
		public PdfObj GetPnObj(int type)
		{
			// Linear search that returns the first non-null record of the given type, or null.
			PdfObj obj;
			for(int i=0;i<m_obj.Count;i++){
				obj = (PdfObj)(m_obj[i]);
				if(obj!=null){
					if(obj.type == type){
						return obj;
					}
				}
			}
			return null;
		}

		//文字列表示
		//@param	txt		表示文字列
		//@param	x		横位置
		//@param	y		縦位置
		//@param	lw
		//@param	font	フォント名は＝「/F+ font +nSize+size」
		//@param	size	フォントのサイズ
		public void ShowPdfDrawText(string txt,int x,int y,int lw,int font,int size)
		{
			// The shorter overloads supply black and rotation 0 and funnel into the byte[] form
			// that takes both colour and rotation.
			this.ShowPdfDrawText(txt,x,y,new PdfRGB(0,0,0),lw,font,size,0);
		}
		public void ShowPdfDrawText(byte[] txt,int x,int y,int lw,int font,int size)
		{
			this.ShowPdfDrawText(txt,x,y,new PdfRGB(0,0,0),lw,font,size,0);
		}
		public void ShowPdfDrawText(string txt,int x,int y,PdfRGB color,int lw,int font,int size)
		{
			this.ShowPdfDrawText(txt,x,y,color,lw,font,size,0);
		}
		public void ShowPdfDrawText(byte[] txt,int x,int y,PdfRGB color,int lw,int font,int size)
		{
			this.ShowPdfDrawText(txt,x,y,color,lw,font,size,0);
		}

		public void ShowPdfDrawText(string txt,int x,int y,int lw,int font,int size,int rotation)
		{
			this.ShowPdfDrawText(txt,x,y,new PdfRGB(0,0,0),lw,font,size,rotation);
		}
		public void ShowPdfDrawText(byte[] txt,int x,int y,int lw,int font,int size,int rotation)
		{
			this.ShowPdfDrawText(txt,x,y,new PdfRGB(0,0,0),lw,font,size,rotation);
		}

		public void ShowPdfDrawText(string txt,int x,int y,PdfRGB color,int lw,int font,int size,int rotation)
		{
			// The string is converted with su.CJ_SJIS_EUC before queuing, and those bytes are
			// placed unchanged inside the PDF literal string.
			byte[] cc = su.ConvJab(txt,su.CJ_SJIS_EUC);
			this.ShowPdfDrawText(cc,x,y,color,lw,font,size,rotation);
		}
		public void ShowPdfDrawText(byte[] txt,int x,int y,PdfRGB color,int lw,int font,int size,int rotation)
		{
			// A null text queues nothing, so callers may flush empty runs without checking.
			if ( txt == null ) return;
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Texts;
			// The escaped copy is stored, so the serializers can wrap dat in parentheses directly.
			obj.dat = this.ConvSpcialChar(txt);
			obj.p1 = x;
			obj.p2 = y;

			// s1 holds the first four numbers of the Tm text matrix, and the serializer appends
			// the translation after them. Rotation 0 uses the identity "1 0 0 1 ".
			if(rotation==0){
				obj.s1 = "1 0 0 1 ";
			}else{
				// 6.28318 stands for two pi, so this converts degrees to radians. Rotation 90
				// gives y1 of about 1.5708 and s1 = ".000 -1.000 1.000 .000 ", because the format
				// drops the leading zero.
				double x1 = 6.28318;
				double y1 = rotation;
				y1 = (x1 * y1) / 360;
				obj.s1 = System.Math.Cos(y1).ToString(".000") + " " + (-1 * System.Math.Sin(y1)).ToString(".000") + " " + 
					System.Math.Sin(y1).ToString(".000") + " " + System.Math.Cos(y1).ToString(".000") + " ";
			}
			// p5 is the /F font index and p6 the size in layout units; the serializer scales the
			// size by A4w/m_npw.
			obj.p5 = font;
			obj.p6 = size;
			
			// The colour is copied into the record. With null, no rg operator is written, and the
			// text keeps whatever fill colour was last set in the page's text block.
			if(color != null){
				obj.rgb = new PdfRGB[1];
				obj.rgb[0] = new PdfRGB(color.r,color.g,color.b);
			}

			m_obj.Add((PdfObj)(obj));
		}

		//四角上に複数行文字列を出力
		//@param	txt			テキスト
		//@param	x			横位置
		//@param	y			縦位置
		//@param	w			幅
		//@param	h			高さ
		//@param	font		フォント名は＝「/F+ font +nSize+size」
		//@param	size		フォントのサイズ
		//@param	height		行間
		public void ShowPdfDrawTextBox(string txt,int x,int y,int w,int h,int font,int size,int height)
		{
			this.ShowPdfDrawTextBox(txt, x, y, w, h, new PdfRGB(0.0,0.0,0.0), font, size, height);
		}

		//四角上に複数行文字列を出力
		//@param	txt			テキスト
		//@param	x			横位置
		//@param	y			縦位置
		//@param	w			幅
		//@param	h			高さ
		//@param	textcolor	文字色
		//@param	font		フォント名は＝「/F+ font +nSize+size」
		//@param	size		フォントのサイズ
		//@param	height		行間
		public void ShowPdfDrawTextBox(string txt,int x,int y,int w,int h,PdfRGB textcolor,int font,int size,int height)
		{
			// Wraps text into lines of at most w measured units, as measured by GetStringLength.
			// Line i is drawn at y plus i times height; lines whose bottom would pass h are
			// skipped but still move the line counter.
			string	str="";
			char[] sjs = txt.ToCharArray();
			int lcnt=0;

			for(int i=0;i<sjs.Length; i++){
				// Carriage returns are dropped, so CR LF and LF both end a line exactly once.
				if(sjs[i] == '\x0d'){
				}else if(sjs[i] == '\x0a'){
					if(str != null){
						if(lcnt+height <= h)this.ShowPdfDrawText(str,x,y+lcnt,1,font,size);
						str = "";
					}
					lcnt+=height;
				}else{
					// The width check only runs once a line holds at least one character, so a
					// single character wider than w still gets a line of its own.
					if(str != ""){
						// Example at size 32 with w 100: ASCII characters measure 16 each. After
						// "abcdef" (96), adding g gives 112, which exceeds 100, so "abcdef" is
						// drawn and g starts the next line.
						if(this.GetStringLength(str+sjs[i],size) > w){
							if(lcnt+height <= h)this.ShowPdfDrawText(str,x,y+lcnt,1,font,size);
							str=null;
							lcnt+=height;
						}
					}
					str=str+sjs[i];
				}
			}
			// Flushes the final partial line, subject to the same height limit as the others.
			if(str != ""){
				if(lcnt+height <= h)this.ShowPdfDrawText(str,x,y+lcnt,1,font,size);
			}
		}

		//四角上に複数行文字列を出力する
		//@param	txt			文字列
		//@param	x			横位置
		//@param	y			縦位置
		//@param	n1			幅
		//@param	n2			高さ
		//@param	Font		フォント名は＝「/F+ font +nSize+size」
		//@param	n3			left
		//@param	size		フォントのサイズ
		public void ShowPdfTextBox(byte[] txt,int x,int y,int n1,int n2,string Font,string n3,int font,int size)
		{
			// Queues a text record that the serializer places at (x,y) with font p5 and size p6,
			// using an identity text matrix and no colour operator of its own.
			if ( txt == null ) return;
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Box;
			obj.dat = this.ConvSpcialChar(txt);
			obj.p1 = x;
			obj.p2 = y;
			obj.p3 = n1;
			obj.p4 = n2;
			obj.p5 = font;
			obj.p6 = size;

			obj.s1 = Font;
			obj.s2 = n3;
			m_obj.Add((PdfObj)(obj));
		}

		public void ShowPdfTextBox(string txt,int x,int y,int n1,int n2,string wpos,string n3,int font,int size)
		{
			// A null string queues nothing; otherwise the string is converted with su.CJ_SJIS_EUC
			// and passed to the byte overload.
			if(txt==null)return;
			byte[] cc = su.ConvJab(txt, su.CJ_SJIS_EUC);
			ShowPdfTextBox(cc,x,y,n1,n2,wpos,n3,font,size);
		}

		//図形保管
		//@param	img			図形情報
		//@param	imgs		情報長
		//@param	iw			元図形幅
		//@param	ih			元図形高さ
		//@param	x			横位置
		//@param	y			縦位置
		//@param	w			幅
		//@param	h			高さ
		//@param	th			文字色の線の太さ
		public void ShowPdfDrawBmp(byte[] img,int imgs,int iw,int ih, int x, int y, int w, int h, int th)
		{
			// Queues a 1-bit glyph bitmap. At serialization, each set bit becomes a 1-unit-long
			// horizontal stroke placed by scaling the source grid (iw by ih) onto the target box
			// (w by h) at (x,y).
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.dat = new byte[img.Length];
			for(int i=0;i<img.Length;i++)obj.dat[i] = img[i];

			obj.type = PN_RB;
			// xy layout: [0] source width, [1] source height, [2] x, [3] y, [4] target width, [5]
			// target height.
			obj.xy = new int[6];
			obj.xy[0] = iw;
			obj.xy[1] = ih;
			obj.xy[2] = x;
			obj.xy[3] = y;
			obj.xy[4] = w;
			obj.xy[5] = h;
			// p1 is the stroke width. The serializer uses it only when this is the page's first
			// graphics record.
			obj.p1 = th;
			obj.p2 = 5;
			m_obj.Add((PdfObj)(obj));
		}

		//図形描画
		//@param	x1			点1の横位置
		//@param	y1			点1の縦位置
		//@param	x2			点2の横位置
		//@param	y2			点2の縦位置
		//@param	w			文字色の線の太さ
		public void ShowPdfDrawLine(int x1, int y1, int x2, int y2, int w)
		{
			// Passing null for the colour makes the serializer skip RG, so the line uses the
			// stroke colour last set in the page's graphics stream.
			this.ShowPdfDrawLine(x1,y1,x2,y2,w,null);
		}

		public void ShowPdfDrawLine(int x1, int y1, int x2, int y2, int lw, PdfRGB color)
		{
			// A two-point PN_Line record; the same record type carries polylines and box outlines.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Line;

			obj.pos = new double[2][];
			obj.pos[0] = new double[2];
			obj.pos[0][0] = x1;
			obj.pos[0][1] = y1;
			obj.pos[1] = new double[2];
			obj.pos[1][0] = x2;
			obj.pos[1][1] = y2;

			obj.p1 = lw;
			if(color!=null){
				obj.rgb = new PdfRGB[1];
				obj.rgb[0] = new PdfRGB(color.r,color.g,color.b);
			}
			m_obj.Add((PdfObj)(obj));
		}

		//折線図書く
		//@param	pos			座標配列
		//@param	w			線の太さ
		//@param	color		色
		public void ShowPdfDrawPolyLine(int[][] pos , int lw ,PdfRGB color)
		{
			// Queues an open polyline. Every point must have at least two entries, and only [0]
			// and [1] are read at output.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Line;
			// The points are copied into new double arrays, so the caller may reuse or change pos
			// after the call; the line graph relies on this.
			obj.pos = new double[pos.Length][];
			for(int i=0;i<pos.Length;i++){
				obj.pos[i] = new double[pos[i].Length];
				for(int j=0;j<pos[i].Length;j++){
					obj.pos[i][j] = pos[i][j];
				}
			}
			obj.p1 = lw;
			if(color!=null){
				obj.rgb = new PdfRGB[1];
				obj.rgb[0] = new PdfRGB(color.r,color.g,color.b);
			}
			m_obj.Add((PdfObj)(obj));
		}

		//囲みを書く
		public void ShowPdfDrawBox(int x, int y, int w, int h, int th)
		{
			// Outline only, in black.
			this.ShowPdfDrawBox(x,y,w,h,th,new PdfRGB(0,0,0));
		}

		public void ShowPdfDrawBox(int x, int y, int w, int h, int th, PdfRGB linecolor)
		{
			// Five points that return to the start, so the stroked path closes even though the
			// serializer strokes with S, not s.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Line;

			obj.pos = new double[5][];
			obj.pos[0] = new double[2];
			obj.pos[0][0] = x;
			obj.pos[0][1] = y;
			obj.pos[1] = new double[2];
			obj.pos[1][0] = x+w;
			obj.pos[1][1] = y;
			obj.pos[2] = new double[2];
			obj.pos[2][0] = x+w;
			obj.pos[2][1] = y + h;
			obj.pos[3] = new double[2];
			obj.pos[3][0] = x;
			obj.pos[3][1] = y + h;
			obj.pos[4] = new double[2];
			obj.pos[4][0] = x;
			obj.pos[4][1] = y;

			obj.p1 = th;

			obj.rgb = new PdfRGB[1];
			obj.rgb[0] = new PdfRGB(linecolor.r,linecolor.g,linecolor.b);

			m_obj.Add((PdfObj)(obj));
		}

		//塗りつぶした箱を書く
		public void ShowPdfFillBox(int x, int y, int w, int h, int th, PdfRGB linecolor, PdfRGB fillcolor)
		{
			// Same five corner points as ShowPdfDrawBox, queued as a filled polygon with separate
			// stroke and fill colours in rgb[0] and rgb[1].
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_SLine;

			obj.pos = new double[5][];
			obj.pos[0] = new double[2];
			obj.pos[0][0] = x;
			obj.pos[0][1] = y;
			obj.pos[1] = new double[2];
			obj.pos[1][0] = x+w;
			obj.pos[1][1] = y;
			obj.pos[2] = new double[2];
			obj.pos[2][0] = x+w;
			obj.pos[2][1] = y + h;
			obj.pos[3] = new double[2];
			obj.pos[3][0] = x;
			obj.pos[3][1] = y + h;
			obj.pos[4] = new double[2];
			obj.pos[4][0] = x;
			obj.pos[4][1] = y;

			obj.p1 = th;
			obj.rgb = new PdfRGB[2];
			obj.rgb[0]=new PdfRGB(linecolor.r,linecolor.g,linecolor.b);
			obj.rgb[1]=new PdfRGB(fillcolor.r,fillcolor.g,fillcolor.b);

			m_obj.Add((PdfObj)(obj));
		}


		//TIFF図形表示
		//@param	img			TIFFイメージ
		//@param	imgw		元図形幅
		//@param	imgh		元図形高さ
		//@param	imgs		圧縮長
		//@param	swx			横位置
		//@param	swy			縦位置
		//@param	sww			幅
		//@param	swh			高さ
		//@param	flg			0:RGB,1:白黒		
		public void ShowPdfImageBox(byte[] img, int imgw, int imgh, int imgs, int swx, int swy, int sww, int swh,int flg)
		{
			// Fits the image inside the sww by swh box, keeping its aspect ratio. Example: a
			// 400x200 image in a 300x300 box gives 400*300 > 200*300, so the width is 300 and h =
			// 200*300/400 = 150.
			int i,w,h;
			PdfObj obj, obj1;
		
			// Cross-multiplying compares the two aspect ratios without floating point, but
			// imgw*swh and imgh*sww must stay within int range.
			if ( imgw * swh > imgh * sww ) {
				//横長
				h = imgh * sww / imgw;
				w = sww;
			} else {
				//縦長
				h = swh;
				w = imgw * swh / imgh;
			}

			obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj1 = obj;
			// When the data starts with the two bytes 'M' and 'R', the first 10 bytes are dropped
			// before storing.
			if ( img[0] == 'M' && img[1] == 'R' ) {
				obj.dat = new byte[img.Length-10];
				for(i=0;i<img.Length-10;i++)obj.dat[i] = img[i+10];
			}else{
				obj.dat = new byte[img.Length];
				for(i=0;i<img.Length;i++)obj.dat[i] = img[i];
			}
			obj.type = PN_IMG;
			obj.p1 = imgw;
			obj.p2 = imgh;
			// The stored length is taken from the copied data, not from imgs, so /Length always
			// matches the bytes written.
			obj.p3 = obj.dat.Length;
			// Both records carry the same m_nimgcount. The data record is declared as /I<n> in the
			// page resources and the placement record draws /I<n>.
			obj.p4 = m_nimgcount;			//m_nobjcountではないことに注意
			m_obj.Add((PdfObj)(obj));
		
			obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Images;
			obj.p1 = swx;
			obj.p2 = swy;
			obj.p3 = w;
			obj.p4 = h;
			obj.p5 = flg;
			obj.p6 = m_nimgcount;			//m_nobjcountではないことに注意
			m_obj.Add((PdfObj)(obj));
			
			// The counter is advanced only after both records are queued, so the pair shares one
			// index.
			m_nimgcount ++;
		}

		//JPEG図形表示
		//@param	img			JPEGイメージ
		//@param	imgw		元図形幅
		//@param	imgh		元図形高さ
		//@param	imgs		圧縮長
		//@param	swx			横位置
		//@param	swy			縦位置
		//@param	sww			幅
		//@param	swh			高さ
		//@param	flg			0:RGB,1:白黒		
		public void ShowPdfJpegBox(byte[] img, int imgw, int imgh, int imgs, int swx, int swy, int sww, int swh,int flg)
		{
			// Same aspect fit as ShowPdfImageBox. The JPEG bytes are stored whole, and the
			// serializer declares them as /DCTDecode.
			int i,w,h;
			PdfObj obj, obj1;
		
			if ( imgw * swh > imgh * sww ) {
				//横長
				h = imgh * sww / imgw;
				w = sww;
			} else {
				//縦長
				h = swh;
				w = imgw * swh / imgh;
			}

			obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj1 = obj;
			obj.dat = new byte[img.Length];
			for(i=0;i<img.Length;i++)obj.dat[i] = img[i];
			obj.type = PN_JPEG;
			obj.p1 = imgw;
			obj.p2 = imgh;
			// The caller's imgs becomes /Length, so it must equal img.Length or the stream length
			// will not match the bytes written.
			obj.p3 = imgs;
			obj.p4 = m_nimgcount;			//m_nobjcountではないことに注意
			// flg 1 makes the serializer declare /DeviceGray; any other value gives /DeviceRGB.
			obj.p5 = flg;			
			m_obj.Add((PdfObj)(obj));
		
			obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Jpeg;
			obj.p1 = swx;
			obj.p2 = swy;
			obj.p3 = w;
			obj.p4 = h;
			obj.p5 = flg;
			obj.p6 = m_nimgcount;			//m_nobjcountではないことに注意
			m_obj.Add((PdfObj)(obj));
			
			m_nimgcount ++;
		}

		//線で囲む四角
		//@param	pos		座標
		//@param	line	線の色
		//@param	fill	塗りつぶし色
		//@param	lw		線の太さ
		public void ShowPdfFillRect(int[][] pos , PdfRGB line, PdfRGB fill,int lw)
		{
			// Queues an arbitrary filled polygon as PN_SLine with p2 = 1. The serializer fills it,
			// then strokes the outline in the line colour starting from the second point, so the
			// segment from the first point to the second gets no line-coloured edge.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_SLine;
			obj.p1 = lw;
			// p2 = 1 selects the fill-then-partial-outline branch in the serializers.
			obj.p2 = 1;

			obj.pos = new double[pos.Length][];
			for(int i=0;i<pos.Length;i++){
				obj.pos[i] = new double[2];
				obj.pos[i][0] = pos[i][0];
				obj.pos[i][1] = pos[i][1];
			}
			obj.rgb = new PdfRGB[2];
			obj.rgb[0]=new PdfRGB(line.r,line.g,line.b);
			obj.rgb[1]=new PdfRGB(fill.r,fill.g,fill.b);

			m_obj.Add((PdfObj)(obj));
		}

		//指定色で四角を塗りつぶす
		//@param x 			開始横位置
		//@param y 			開始縦位置
		//@param w			横幅	
		//@param h			高さ
		//@param line		線の色
		//@param fill		塗りつぶし色
		//@param lw			線の太さ
		public void ShowPdfFillRect(int x, int y, int w, int h,PdfRGB line, PdfRGB fill, int lw)
		{
			// Queues a PN_Rectangle, written with the re operator and B (fill and stroke). A
			// negative h grows the box upward: with hh 2970, y 1000 and h -200, the PDF rectangle
			// starts at 2970-1000+200 = 2170 and has height -200, covering layout y 800 to 1000.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Rectangle;
			obj.p1 = x;
			obj.p2 = y;
			obj.p3 = w;
			obj.p4 = h;
			obj.p5 = lw;
			obj.rgb = new PdfRGB[2];
			obj.rgb[0]=new PdfRGB(line.r,line.g,line.b);
			obj.rgb[1]=new PdfRGB(fill.r,fill.g,fill.b);

			m_obj.Add((PdfObj)(obj));
		}

		/// <summary>
		/// Approximates a full circle with points every 1/72 of a turn (5 degrees), starting at the
		/// top (x, y-r) and moving clockwise on the page, since layout y grows downward. The
		/// serializer closes and strokes it with s.
		/// </summary>
		public void ShowPdfDrawArc(int x, int y, int r, PdfRGB line, int lw)
		{
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Arc;
			obj.p1 = lw;
			obj.p2 = -1;
			obj.p3 = -1;

			double x1=6.28318;
			ArrayList arr = new ArrayList();
			double y1 = 0;
			double[] kk;

			// The loop stops before reaching two pi, so the start point is not repeated. The
			// closing segment comes from the s operator.
			while(y1 < x1){
				kk = new double[2];
				kk[0] = x + r * System.Math.Sin(y1);
				kk[1] = y - r * System.Math.Cos(y1);
				arr.Add(kk);
				y1 = y1 + x1 / 72;
			}

			obj.pos = new double[arr.Count][];
			for(int i=0;i<arr.Count;i++){
				obj.pos[i] = (double[])arr[i];
			}
			obj.rgb = new PdfRGB[1];
			obj.rgb[0]=new PdfRGB(line.r,line.g,line.b);
			m_obj.Add((PdfObj)(obj));
		}

		//開始から終了角度を表示
		//@param	x 			X座標
		//@param	y 			Y座標
		//@param	r			半径	
		//@param	startdeg	開始角度
		//@param	enddeg		終了角度
		//@param	line	線の色
		//@param	lw			線の太さ
		public void ShowPdfDrawArc(int x, int y, int r,double startdeg ,double enddeg, PdfRGB line, int lw)
		{
			// Queues a wedge outline: the centre first, then points every 5 degrees from startdeg,
			// then the exact point at enddeg. Closing with s draws both radii. Example: 0 to 90
			// degrees gives the centre, 0, 5, ..., 85 degrees, then 90 degrees, 21 points in all.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_Arc;
			obj.p1 = lw;

			//度をラジアンに
			double x1=6.28318;
			double y1=startdeg;
			y1 = x1 * y1 / 360;
			double y2=enddeg;
			y2 = x1 * y2 / 360;

			ArrayList arr = new ArrayList();
			double y11;

			double[] kk = new double[2];
			kk[0]=x;
			kk[1]=y;
			arr.Add(kk);

			y11 = y1;
			while(y11 < y2){
				kk = new double[2];
				kk[0] = x + r * System.Math.Sin(y11);
				kk[1] = y - r * System.Math.Cos(y11);
				arr.Add(kk);
				y11 = y11 + x1 / 72;
			}
			// The end angle is added explicitly because the 5-degree steps usually stop short of
			// it. When startdeg >= enddeg, the wedge is just the centre, the start point and the
			// end point.
			kk = new double[2];
			kk[0] = x + r * System.Math.Sin(y2);
			kk[1] = y - r * System.Math.Cos(y2);
			arr.Add(kk);

			obj.pos = new double[arr.Count][];
			for(int i=0;i<arr.Count;i++){
				obj.pos[i] = (double[])arr[i];
			}
			obj.rgb = new PdfRGB[1];
			obj.rgb[0]=new PdfRGB(line.r,line.g,line.b);
			m_obj.Add((PdfObj)(obj));
		}

		//塗りつぶして丸を書く
		//@param	x 			X座標
		//@param	y 			Y座標
		//@param	r			半径	
		//@param	line	線の色
		//@param	fill	塗りつぶし色
		//@param	lw			線の太さ
		public void ShowPdfFillArc(int x, int y, int r, PdfRGB line, PdfRGB fill, int lw)
		{
			// Same 72-step circle as ShowPdfDrawArc, queued as PN_SLine with p2 = 0. That branch
			// fills it and outlines the whole boundary in the line colour.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_SLine;
			obj.p1 = lw;
			obj.p2 = 0;								//円
			double x1=6.28318;
			ArrayList arr = new ArrayList();
			double y1 = 0;
			double[] kk;

			while(y1 < x1){
				kk = new double[2];
				kk[0] = x + r * System.Math.Sin(y1);
				kk[1] = y - r * System.Math.Cos(y1);
				arr.Add(kk);
				y1 = y1 + x1 / 72;
			}

			obj.pos = new double[arr.Count][];
			for(int i=0;i<arr.Count;i++){
				obj.pos[i] = (double[])arr[i];
			}

			obj.rgb = new PdfRGB[2];
			obj.rgb[0]=new PdfRGB(line.r,line.g,line.b);
			obj.rgb[1]=new PdfRGB(fill.r,fill.g,fill.b);
			m_obj.Add((PdfObj)(obj));
		}

		//指定した場所の角度に文字を配置する為の角度座標値を返す
		//@param	x 			X座標
		//@param	y 			Y座標
		//@param	r			半径	
		//@param	startdeg	開始角度
		//@return	文字配置位置
		public double[] GetArcTitlePos(int x, int y ,int r ,double startdeg)
		{
			// Returns the point at angle startdeg on a circle of radius r around (x,y), using the
			// arc methods' convention. Example: (0,0), r 100, 90 degrees gives about (100, 0); 0
			// degrees gives (0, -100).
			double[] rr = new double[2];
			double x1=6.28318;
			double y1=startdeg;
			y1 = x1 * y1 / 360;
			rr[0] = x + r * System.Math.Sin(y1);
			rr[1] = y - r * System.Math.Cos(y1);
			return rr;
		}
		//開始から終了角度を表示し、塗りつぶし
		//@param	x 			X座標
		//@param	y 			Y座標
		//@param	r			半径	
		//@param	startdeg	開始角度
		//@param	enddeg		終了角度
		//@param	line		線の色
		//@param	fill		塗りつぶし色
		//@param	lw			線の太さ
		public void ShowPdfFillArc(int x, int y, int r,double startdeg ,double enddeg, PdfRGB line, PdfRGB fill, int lw)
		{
			// Filled wedge with p2 = 1. The serializer fills it and then strokes only from the
			// first arc point onward, so the curved edge is outlined in the line colour but the
			// two radii are not.
			PdfObj obj = new PdfObj(this);
			obj.no = ++m_nobjcnt;
			obj.type = PN_SLine;
			obj.p1 = lw;
			obj.p2 = 1;							//扇形

			//度をラジアンに
			double x1=6.28318;
			double y1=startdeg;
			y1 = x1 * y1 / 360;
			double y2=enddeg;
			y2 = x1 * y2 / 360;

			ArrayList arr = new ArrayList();
			double y11;

			double[] kk = new double[2];
			kk[0]=x;
			kk[1]=y;
			arr.Add(kk);

			y11 = y1;
			while(y11 < y2){
				kk = new double[2];
				kk[0] = x + r * System.Math.Sin(y11);
				kk[1] = y - r * System.Math.Cos(y11);
				arr.Add(kk);
				y11 = y11 + x1 / 72;
			}
			kk = new double[2];
			kk[0] = x + r * System.Math.Sin(y2);
			kk[1] = y - r * System.Math.Cos(y2);
			arr.Add(kk);

			obj.pos = new double[arr.Count][];
			for(int i=0;i<arr.Count;i++){
				obj.pos[i] = (double[])arr[i];
			}

			obj.rgb = new PdfRGB[2];
			obj.rgb[0]=new PdfRGB(line.r,line.g,line.b);
			obj.rgb[1]=new PdfRGB(fill.r,fill.g,fill.b);
			m_obj.Add((PdfObj)(obj));
		}

		//指定した座標で４角柱を表示
		public void ShowPdfFill3DBox(int[][] box, int val , PdfRGB linecolor, PdfRGB fillcolor, int lw)
		{
			// Draws one prism of the 3D bar chart from the four floor corners in box, raised by
			// val. It fills a 7-point outline made of floor corners and the same corners moved up
			// by val, then strokes three edges so the prism reads as a solid.
			int[][] pos;
			// A non-negative height raises the top above the floor (smaller layout y). A negative
			// val takes the other branch, where box[1][1]-val lies below the floor.
			if(val>=0){
				pos = new int[7][];
				pos[0]=this.CopyPos(box[1][0],box[1][1]);
				pos[1]=this.CopyPos(box[2][0],box[2][1]);
				pos[2]=this.CopyPos(box[3][0],box[3][1]);
				pos[3]=this.CopyPos(box[3][0],box[3][1]-val);
				pos[4]=this.CopyPos(box[0][0],box[0][1]-val);
				pos[5]=this.CopyPos(box[1][0],box[1][1]-val);
				pos[6]=this.CopyPos(box[1][0],box[1][1]);
				this.ShowPdfFillRect(pos, linecolor, fillcolor,lw);

				// These three lines trace the vertical edge at corner 2 and the two top edges that
				// meet above it.
				this.ShowPdfDrawLine(box[2][0],box[2][1],box[2][0],box[2][1]-val,lw,linecolor);		//縦
				this.ShowPdfDrawLine(box[3][0],box[3][1]-val,box[2][0],box[2][1]-val,lw,linecolor);	//横1
				this.ShowPdfDrawLine(box[1][0],box[1][1]-val,box[2][0],box[2][1]-val,lw,linecolor);	//横1
			}else{
				// For negative heights the outline runs corner 0 to corner 1, down, across to
				// corner 3, back up and closes at corner 0. The floor edges through corner 2 are
				// then stroked.
				pos = new int[7][];
				pos[0]=this.CopyPos(box[0][0],box[0][1]);
				pos[1]=this.CopyPos(box[1][0],box[1][1]);
				pos[2]=this.CopyPos(box[1][0],box[1][1]-val);
				pos[3]=this.CopyPos(box[2][0],box[2][1]-val);
				pos[4]=this.CopyPos(box[3][0],box[3][1]-val);
				pos[5]=this.CopyPos(box[3][0],box[3][1]);
				pos[6]=this.CopyPos(box[0][0],box[0][1]);
				this.ShowPdfFillRect(pos, linecolor, fillcolor,lw);

				this.ShowPdfDrawLine(box[1][0],box[1][1],box[2][0],box[2][1],lw,linecolor);		//横1
				this.ShowPdfDrawLine(box[2][0],box[2][1],box[3][0],box[3][1],lw,linecolor);		//横1
				this.ShowPdfDrawLine(box[2][0],box[2][1],box[2][0],box[2][1]-val,lw,linecolor);		//縦
			}
		}

		//デフォルトの図表作成色設定の設定
		//@param	colors		設定する色データテーブル（デフォルトで設定済み）
		public void SetDefaltColorTable(PdfRGB[] colors)
		{
			// Stores the caller's array itself, so later changes to that array change the colours
			// of graphs drawn afterwards.
			this.ColorTable = colors;
		}

		//円グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	r			円グラフ半径
		//@param	gdat		グラフ表示データ
		//@param	gtitle		タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	font		フォント
		public void ShowPdfCircleGraph(int x, int y, int r ,int[] gdat ,string[] gtitle ,PdfRGB textcolor ,PdfRGB linecolor ,int lw ,int font)
		{
			// Title and value text default to size 32, and a null colour table falls back to
			// ColorTable.
			this.ShowPdfCircleGraph(x,y,r,gdat,gtitle,textcolor,linecolor,lw,font,32,32,null);
		}
		//円グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	r			円グラフ半径
		//@param	gdat		グラフ表示データ
		//@param	gtitle		タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	font		フォント
		//@param	colortable	色テーブル
		public void ShowPdfCircleGraph(int x, int y, int r ,int[] gdat ,string[] gtitle ,PdfRGB textcolor ,PdfRGB linecolor ,int lw ,int font ,PdfRGB[] colortable)
		{
			this.ShowPdfCircleGraph(x,y,r,gdat,gtitle,textcolor,linecolor,lw,font,32,32,colortable);
		}
		//円グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	r			円グラフ半径
		//@param	gdat		グラフ表示データ
		//@param	gtitle		タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	font		フォント
		//@param	titlefontsize	タイトルのフォントサイズ
		//@param	datafontsize	表示データのフォントサイズ
		//@param	colortable	色テーブル
		public void ShowPdfCircleGraph(int x, int y, int r ,int[] gdat ,string[] gtitle ,
			PdfRGB textcolor ,PdfRGB linecolor ,int lw ,int font , int titlefontsize, int datafontsize ,PdfRGB[] colortable)
		{
			// The sum of all values sets each slice's share. When the sum is zero or negative,
			// nothing is drawn.
			int sum = 0;
			int i=0;
			for(i=0;i<gdat.Length;i++){
				sum += gdat[i];
			}
			// A null table falls back to the instance palette; slice i uses entry i modulo the
			// table length.
			PdfRGB[] ctable = colortable;
			if(ctable==null){
				ctable = this.ColorTable;
			}
			double kps=0;
			double gps=0;
			if(sum > 0){
				for(i=0;i<gdat.Length;i++){
					// kps is the slice's start angle and gps its running end angle. Example:
					// values {1,3} give slices 0-90 and 90-360 degrees.
					kps = gps;
					double deg = gdat[i];
					// deg is a double, so shares that do not divide 360 evenly do not leave a gap
					// before the last slice closes at 360.
					deg = deg * 360 / sum;
					gps += deg;
					this.ShowPdfFillArc(x,y,r,kps,gps,linecolor,ctable[i%(ctable.Length)],lw);
					// Labels sit on a circle 100 units outside the pie, at the slice's middle
					// angle, around a centre moved 50 left and 50 up so the text's top-left corner
					// lands near that point. gtitle must have at least as many entries as gdat.
					double[] pos = this.GetArcTitlePos(x - 50 ,y - 50 ,r + 100 , (kps + gps) / 2 );
					this.ShowPdfDrawText(gtitle[i],(int)pos[0],(int)pos[1],textcolor,lw,font,titlefontsize);
					// The value is printed under its title, offset by the title size plus 8.
					this.ShowPdfDrawText(gdat[i].ToString(), (int)pos[0],(int)(pos[1]+8+titlefontsize),textcolor,lw,font,datafontsize);
				}
			}
		}

		//棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		グラフ表示データ
		//@param	gtitle		タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	VH			０；縦、１：横
		//@param	font		フォント
		public void ShowPdfBarGraph(int x, int y ,int w,int h
			,int[] gdat ,string[] gtitle ,PdfRGB textcolor ,PdfRGB linecolor ,int lw ,int VH ,int font)
		{
			// Title and value text default to size 32, and a null colour table falls back to
			// ColorTable.
			this.ShowPdfBarGraph(x,y,w,h,gdat,gtitle,textcolor,linecolor,lw,VH,font,32,32,null);
		}

		//棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		グラフ表示データ
		//@param	gtitle		タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	VH			０；縦、１：横
		//@param	font		フォント
		//@param	colortable	色テーブル
		public void ShowPdfBarGraph(int x, int y ,int w,int h
			,int[] gdat ,string[] gtitle ,PdfRGB textcolor ,PdfRGB linecolor ,int lw ,int VH ,int font ,PdfRGB[] colortable)
		{
			this.ShowPdfBarGraph(x,y,w,h,gdat,gtitle,textcolor,linecolor,lw,VH,font,32,32,colortable);
		}

		//棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		グラフ表示データ
		//@param	gtitle		タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	VH			０；縦、１：横
		//@param	font		フォント
		//@param	titlefontsize	タイトルのフォントサイズ
		//@param	datafontsize	表示データのフォントサイズ
		//@param	colortable	色テーブル
		public void ShowPdfBarGraph(int x, int y ,int w,int h
			,int[] gdat ,string[] gtitle ,PdfRGB textcolor ,PdfRGB linecolor ,int lw ,int VH ,int font ,int titlefontsize ,int datafontsize,PdfRGB[] colortable)
		{
			// Draws one bar per value, scaled so the largest value fills h (vertical) or w
			// (horizontal). Axes and a scale are drawn with DrawScale from 0 to that maximum.
			int max;
			int i=0;
			int gx;
			int gy;
			
			// max starts at 0, so all-negative data keeps max 0, and every bar then gets length 0
			// through the max > 0 guard.
			max=0;
			for(i=0;i<gdat.Length;i++){
				if(gdat[i] > max){
					max = gdat[i];
				}
			}
			PdfRGB[] ctable = colortable;
			if(ctable==null){
				ctable = this.ColorTable;
			}
			// VH 0 draws vertical bars rising from the baseline y; any other value draws
			// horizontal bars growing right from x.
			if(VH==0){
				// Each value gets a slot of w/n. The bar starts a quarter slot in and fills the
				// remaining three quarters. Example: w 800 and 4 values give 200-wide slots, and
				// bar 1 spans x+250 to x+400.
				gx = w / gdat.Length;
				int width;
		
				for(i=0;i<gdat.Length;i++){
					gy=h;
					// The scaling is done in long so h*value cannot overflow int. Example: h 600,
					// max 300, value 150 gives 300, negated to -300 so the rectangle grows upward.
					long a2=(long)gy;
					if(max > 0){
						a2 = a2 * gdat[i] / max;
					}else{
						a2 = 0;
					}
					gy = (int)((-1) * a2);

					//棒グラフの場合
					this.ShowPdfFillRect(x+i*gx+gx/4,y,gx-gx/4,gy,linecolor,ctable[i%(ctable.Length)],lw);
					if(gtitle!=null){
						// Positive values print above the bar top, and the title runs rotated 90
						// degrees from the baseline. A negative value's bar hangs below y, so its
						// value goes under the bar and its title is moved above the axis by its
						// own measured width plus 80.
						if(gdat[i]>=0){
							this.ShowPdfDrawText(gdat[i].ToString(), x+i*gx+gx/4,y+gy-50,textcolor,1,font,datafontsize);
							this.ShowPdfDrawText(gtitle[i], x+i*gx+gx/4,y,textcolor,1,font,titlefontsize,90);
						}else{
							this.ShowPdfDrawText(gdat[i].ToString(), x+i*gx+gx/4,y+gy+40,textcolor,1,font,datafontsize);
							width = this.GetStringLength(gtitle[i], titlefontsize);
							this.ShowPdfDrawText(gtitle[i], x+i*gx+gx/4,y-80-width,textcolor,1,font,titlefontsize,90);
						}
					}
				}
				// The value axis extends 100 past h so the top tick and label fit inside it.
				this.ShowPdfDrawLine(x,y,x,y-h-100,1,new PdfRGB(0,0,0));			//縦線
				this.ShowPdfDrawLine(x,y,x+w,y,1,new PdfRGB(0,0,0));				//横線

				// min is 0 and adjustment 0, which makes DrawScale skip the tick at 0 itself.
				this.DrawScale(x,y,w,h,0,max,0,VH,font,datafontsize);
			}else{
				// Horizontal layout mirrors the vertical one: slots of h/n down the page, bar
				// lengths scaled to w. The bar rectangles always use line width 1 here, whatever
				// lw is.
				gy = h / gdat.Length;
				int width;
		
				for(i=0;i<gdat.Length;i++){
					gx=w;
					long a2=gx;
					if(max > 0){
						a2 = a2 * gdat[i] / max;
					}else{
						a2 = 0;
					}
					gx = (int)a2;
					//棒グラフの場合
					this.ShowPdfFillRect(x,y+i*gy+gy/4,gx,gy-gy/4,linecolor,ctable[i%(ctable.Length)],1);
					if(gtitle!=null){
						// Titles are right-aligned 50 units left of the axis by subtracting their
						// measured width.
						width = this.GetStringLength(gtitle[i],titlefontsize);
						if(gdat[i]>=0){
							this.ShowPdfDrawText(gdat[i].ToString(), x+gx+50,y+i*gy+gy/4,textcolor,1,font,datafontsize);
							this.ShowPdfDrawText(gtitle[i],x-width-50,y+i*gy+gy/4,textcolor,1,font,titlefontsize);
						}else{
							// A negative value's bar extends left of x, so its label is
							// right-aligned 50 units before the bar's end.
							int width2 = this.GetStringLength(gdat[i].ToString(), datafontsize);
							this.ShowPdfDrawText(gdat[i].ToString(), x+gx-width2-50,y+i*gy+gy/4,textcolor,1,font,datafontsize);
							this.ShowPdfDrawText(gtitle[i],x+50,y+i*gy+gy/4,textcolor,1,font,titlefontsize);
						}
					}
				}
				this.ShowPdfDrawLine(x,y,x+w+100,y,1,new PdfRGB(0,0,0));			//横線
				this.ShowPdfDrawLine(x,y,x,y+h,1,new PdfRGB(0,0,0));				//縦線

				this.DrawScale(x,y,w,h,0,max,0,VH,font,datafontsize);
			}
		}

		//横幅を返す
		//@param	str		文字列
		//@param	size	サイズ
		//@return	横幅
		private int GetStringLength(string str,int size)
		{
			// Estimates text width: characters below 128 count half the size and all others a full
			// size. Example at size 32: "ab" plus one kanji gives 16+16+32 = 64.
			char[] cc = str.ToCharArray();
			int rtn=0;
			for(int i=0;i<cc.Length;i++){
				if((int)cc[i] < 128){
					rtn += size / 2;
				}else{
					rtn += size;
				}
			}
			return rtn;
		}

		//表示目盛りを表示
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	min			最小値
		//@param	max			最大値
		//@param	adjustment	調整値
		//@param	VH			縦方向か横方向か
		//@param	font		フォント
		//@param	fontsize	フォントサイズ
		public void DrawScale(int x ,int y ,int w ,int h ,int min ,int max,int adjustment, int VH ,int font ,int fontsize)
		{
			// Draws tick marks and numeric labels from min to max at a rounded step. The step
			// starts at 10 and is multiplied by 10 until the range divided by the step is below
			// 20. It is then doubled when that quotient is above 10 and halved when below 5.
			long sa = max - min;
			long scale = 0;
			long scaleunit = 10;
			int scaleflg=0;
			long tmp=0;
			
			// Example: range 300 gives 300/10 = 30 (not below 20), then step 100 with quotient 3,
			// which is below 5, so the step becomes 50 and the ticks are 0, 50, ..., 300. Range
			// 150 stays at step 10 with quotient 15, which is doubled to 20. A range of 0 ends
			// with step 5.
			while(scaleflg==0){
				tmp = sa / scaleunit;
				if(tmp < 20){
					scaleflg=1;
				}else{
					scaleunit *= 10;
				}
			}
			if(tmp > 10){
				scaleunit *= 2;
			}else if(tmp < 5){
				scaleunit /= 2;
			}

			long strw;
			if(VH==0){
				// The first tick is min rounded toward zero to a multiple of the step; for
				// example, min -37 with step 10 starts at -30.
				scale = min / scaleunit * scaleunit;
				for(;scale <= max;scale += scaleunit){
					strw = this.GetStringLength(scale.ToString(), fontsize);
					// A zero range draws no ticks at all, which keeps the divisions by max-min
					// from dividing by zero.
					if(max - min > 0){
						// Ticks at offset 0 plus adjustment or less are skipped. With adjustment 0
						// that drops the tick at min, which lies on the other axis. The line graph
						// passes 100 so its ticks line up with points that it also raises by 100.
						if(h * (scale - min)/(max - min)+adjustment > 0){
					
							// VH 0 puts 30-unit ticks to the left of the vertical axis, with
							// labels right-aligned 50 units before it and raised 25 to centre them
							// on the tick.
							ShowPdfDrawLine(x,
								(int)(y - h * (scale - min)/(max - min) - adjustment),
								x - 30,
								(int)(y - h * (scale - min)/(max - min) - adjustment),1);
					
							this.ShowPdfDrawText(scale.ToString(),(int)(x - 50 - strw),(int)(y - h * (scale - min)/(max - min) - adjustment - 25),1,font,fontsize);
					
						}
					}
				}
			}else if(VH==1){
				scale = min / scaleunit * scaleunit;
				for(;scale <= max;scale += scaleunit){
					strw = this.GetStringLength(scale.ToString(), fontsize);

					if(max - min > 0){
						if(w * (scale - min)/(max - min)+adjustment > 0){
					
							// VH 1 puts ticks along the horizontal axis, rising 30 from y, with
							// labels rotated 90 degrees and placed above the axis by their
							// measured width plus 80.
							this.ShowPdfDrawLine((int)(x + w * (scale - min)/(max - min) + adjustment),
								y,
								(int)(x + w * (scale - min)/(max - min) + adjustment),
								y - 30,1);
					
							this.ShowPdfDrawText(scale.ToString(),(int)(x + w * (scale - min)/(max - min) + adjustment - 16),(int)(y - 80 - strw),1,font,fontsize,90);
					
						}
					}
				}
			}else if(VH==2){
				// VH 2, used by the 3D chart, puts ticks to the right of x with no adjustment and
				// no skipped ticks.
				if(max - min > 0){
					scale = min / scaleunit * scaleunit;
					for(;scale <= max;scale += scaleunit){
						this.ShowPdfDrawLine(x,
							(int)(y - h * (scale - min)/(max - min)),
							x + 30,
							(int)(y - h * (scale - min)/(max - min)),1);
					
						this.ShowPdfDrawText(scale.ToString(),x + 50,(int)(y - h * (scale - min)/(max - min) - 25),1,font,fontsize);
					}
				}
			}
		}

		//折れ線グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		グラフ表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	VH			０；縦、１：横
		//@param	font		フォント
		public void ShowPdfLineGraph(int x, int y ,int w,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle ,int lw ,int VH ,int font)
		{
			// Title and value text default to size 32, and a null colour table falls back to
			// ColorTable.
			this.ShowPdfLineGraph(x,y,w,h,gdat,gtitle,dtitle,lw,VH,font,32,32,null);
		}

		//折れ線グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		グラフ表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	VH			０；縦、１：横
		//@param	font		フォント
		//@param	colortable	色テーブル
		public void ShowPdfLineGraph(int x, int y ,int w,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle ,int lw ,int VH ,int font ,PdfRGB[] colortable)
		{
			this.ShowPdfLineGraph(x,y,w,h,gdat,gtitle,dtitle,lw,VH,font,32,32,colortable);
		}

		/// <summary>
		/// Holds one series label with the last plotted point of that series, so labels can be
		/// sorted and moved apart after all lines are drawn.
		/// </summary>
		private class LastLineData{
			public string title = "";
			public int x=0;
			public int y=0;
			public int id=0;
			public int VH=0;

			public LastLineData(){}
		}
		/// <summary>
		/// Sorts labels for the line graph. When VH is 0 it puts larger y first (lower on the
		/// page); otherwise it puts smaller x first. Only a's VH is read, which is safe because
		/// every entry in one list comes from the same call.
		/// </summary>
		public class TitleDataComparer : IComparer
		{
			public int Compare(Object x, Object y)
			{
				LastLineData a = (LastLineData)x;
				LastLineData b = (LastLineData)y;
			
				int ret=0;
				if(a.VH==0){
					if(a.y < b.y){
						ret = 1;
					}else if(a.y > b.y){
						ret = -1;
					}else{
						ret = 0;
					}
				}else{
					if(a.x > b.x){
						ret = 1;
					}else if(a.x < b.x){
						ret = -1;
					}else{
						ret = 0;
					}
				}
				return ret;
			}
		}

		//折れ線グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		グラフ表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	VH			０；縦、１：横
		//@param	font		フォント
		//@param	titlefontsize	タイトルのフォントサイズ
		//@param	datafontsize	表示データのフォントサイズ
		//@param	colortable	色テーブル
		public void ShowPdfLineGraph(int x, int y ,int w,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle ,int lw ,int VH ,int font ,int titlefontsize ,int datafontsize,PdfRGB[] colortable)
		{
			// gdat[i] is category i and gdat[i][j] is series j within it. Each series becomes one
			// polyline across the categories, scaled between the global minimum and maximum. The
			// series count comes from gdat[0].Length, so every row needs at least that many
			// entries.
			ArrayList arr = new ArrayList();
			int[] minmax = null;
			int i,j;
			int gw,gh;

			// Global minimum and maximum across all series. The first value seeds both, so this
			// works with all-negative data.
			for(i=0;i<gdat.Length;i++){
				for(j=0;j<gdat[i].Length;j++){
					if(minmax==null){
						minmax = new int[2];
						minmax[0] = gdat[i][j];
						minmax[1] = gdat[i][j];
					}else{
						if(gdat[i][j] < minmax[0]){
							minmax[0] = gdat[i][j];
						}
						if(gdat[i][j] > minmax[1]){
							minmax[1] = gdat[i][j];
						}
					}
				}
			}

			PdfRGB[] ctable = colortable;
			if(ctable==null){
				ctable = this.ColorTable;
			}
			if(VH == 0){
				// Each category gets a slot of w/n, and its point sits at the slot centre.
				gw = w / gdat.Length;
				int range=0;

				range = minmax[1]-minmax[0];
				int[][] posxy;
				posxy = new int[gdat.Length][];
				int lastx=0;
				int lasty=0;
				int lastw=0;
				LastLineData lld;

				// Outer loop over series, inner over categories. The final lastx and lasty are the
				// series' last point, where its label goes.
				for(j=0;j<gdat[0].Length;j++){
					for(i=0;i<gdat.Length;i++){
						// posxy gets fresh inner arrays each pass. ShowPdfDrawPolyLine copies
						// them, so reusing the outer array for the next series does not change
						// lines already queued.
						posxy[i] = new int[2];
						posxy[i][0] = x+i*gw+gw/2;
						// Scaling is done in long. When all values are equal the range is 0 and
						// every point sits at full height h. Example: min 0, max 50, h 500 and
						// value 25 gives 250.
						long a2 = h;
						if((minmax[1] != minmax[0])){
							a2 = a2 * (gdat[i][j] - minmax[0] ) / (minmax[1] - minmax[0]);
						}
						// Points are raised an extra 100 above the scaled height, so the minimum
						// value sits 100 above the axis rather than on it.
						posxy[i][1] = y-(int)(a2)-100;
						lastx = posxy[i][0];
						lasty = posxy[i][1];
					}
					this.ShowPdfDrawPolyLine(posxy,1,ctable[j % (ctable.Length)]);
					// Series labels are collected only when dtitle is given, and then dtitle needs
					// an entry for every series.
					if(dtitle!=null){
						lld = new LastLineData();
						lld.id = j;
						lld.title = dtitle[j];
						lld.x=lastx;
						lld.y=lasty;
						lld.VH=VH;
						arr.Add(lld);
					}
				}
				//最終点に題名をおく
				TitleDataComparer cmp = new TitleDataComparer();
				arr.Sort(cmp);
				
				int plus=0;
				for(i=0;i<arr.Count;i++){
					lld = (LastLineData)(arr[i]);
					// A label less than 50 above the previous one is pushed right by the previous
					// label's width plus 20. The offset builds up until it reaches 250 and then
					// resets to 0; a label with room resets it at once.
					if(i>0){
						if(lld.y > lasty - 50){
							if(plus < 250){
								plus += lastw+20;
							}else{
								plus=0;
							}
						}else{
							plus=0;
						}
					}
					// Each label is drawn in its series colour, 50 right of the last point and
					// raised 25 to centre it.
					this.ShowPdfDrawText(lld.title,lld.x+plus+50,lld.y-25,ctable[lld.id % (ctable.Length)],1,font,titlefontsize);
					lasty = lld.y;
					lastw = this.GetStringLength(lld.title,titlefontsize);
				}
				//グラフタイトルを書く
				if(gtitle!=null){
					for(i=0;i<gdat.Length;i++){
						// Category titles run rotated 90 degrees under the axis, centred on each
						// slot by the 16-unit shift.
						this.ShowPdfDrawText(gtitle[i],x+i*gw+gw/2-16,y+20,1,font,titlefontsize,90);
					}
				}
				this.ShowPdfDrawLine(x,y,x,y-h-100,1,new PdfRGB(0,0,0));			//縦線
				this.ShowPdfDrawLine(x,y,x+w,y,1,new PdfRGB(0,0,0));				//横線

				// Adjustment 100 makes the scale's ticks match the 100-unit lift given to the
				// points.
				this.DrawScale(x,y,w,h,minmax[0],minmax[1],100,VH,font,datafontsize);
			}else{
				// Horizontal layout swaps axes: categories run down the page in slots of h/n, and
				// values extend right from x plus 100.
				gh = h / gdat.Length;
		
				int range=0;

				range = minmax[1]-minmax[0];
				int[][] posxy;
				posxy = new int[gdat.Length][];
				int lastx=0;
				int lasty=0;
				int lastw=0;
				LastLineData lld;

				for(j=0;j<gdat[0].Length;j++){
					for(i=0;i<gdat.Length;i++){
						posxy[i] = new int[2];
						long a2 = w;
						if((minmax[1] != minmax[0])){
							a2 = a2 * (gdat[i][j] - minmax[0] ) / (minmax[1] - minmax[0]);
						}
						posxy[i][0] = x+(int)(a2) + 100;
						posxy[i][1] = y+i*gh+gh/2;
						lastx = posxy[i][0];
						lasty = posxy[i][1];
					}
					this.ShowPdfDrawPolyLine(posxy,1,ctable[j % (ctable.Length)]);

					if(dtitle!=null){
						lld = new LastLineData();
						lld.id = j;
						lld.title = dtitle[j];
						lld.x=lastx;
						lld.y=lasty;
						lld.VH=VH;
						arr.Add(lld);
					}
				}
				//最終点に題名をおく
				TitleDataComparer cmp = new TitleDataComparer();
				arr.Sort(cmp);
				
				int plus=0;
				for(i=0;i<arr.Count;i++){
					lld = (LastLineData)(arr[i]);
					if(i>0){
						// In this layout the labels are rotated and stacked downward. One less
						// than 50 right of the previous is pushed down by the previous label's
						// width plus 20, with the same 250 reset.
						if(lld.x < lastx + 50){
							if(plus < 250){
								plus += lastw+20;
							}else{
								plus=0;
							}
						}else{
							plus=0;
						}
					}
					this.ShowPdfDrawText(lld.title,lld.x-16,lld.y+plus-25,ctable[lld.id % (ctable.Length)],1,font,titlefontsize,90);
					lastx = lld.x;
					lastw = this.GetStringLength(lld.title,titlefontsize);
				}
				//グラフタイトルを書く
				if(gtitle!=null){
					for(i=0;i<gdat.Length;i++){
						// Category titles are drawn rotated 180 degrees left of the axis.
						this.ShowPdfDrawText(gtitle[i],x-20,y+i*gh+gh/2-48,1,font,titlefontsize,180);
					}
				}
				this.ShowPdfDrawLine(x,y,x+w+100,y,1,new PdfRGB(0,0,0));			//横線
				this.ShowPdfDrawLine(x,y,x,y+h,1,new PdfRGB(0,0,0));				//縦線

				this.DrawScale(x,y,w,h,minmax[0],minmax[1],100,VH,font,datafontsize);
			}
		}

		//４角柱作成上の座標を求める
		//@param	x			X座標
		//@param	y			Y座標
		//@param	dw			横幅
		//@param	dh			高さ
		//@param	i			座標補正横幅
		//@param	j			座標補正高さ
		//@return	座標位置
		private int[][] GetBaseBox(int x ,int y ,int dw ,int dh ,int i ,int j)
		{
			// Returns the four floor corners of cell (i,j) in the 3D chart. Each corner starts at
			// the column's x offset on the front edge and is moved along the 315-degree depth
			// direction by its row's depth offset, so rows recede down and to the left on the
			// page.
			int[][] rrs;
			rrs = new int[4][];
			rrs[0] = Rotate(x + dw * i + dw / 2, y				, dh*j+dh/2	,315);
			rrs[1] = Rotate(x + dw * (i+1)		, y				, dh*j+dh/2	,315);
			rrs[2] = Rotate(x + dw * (i+1)		, y				, dh*(j+1)	,315);
			rrs[3] = Rotate(x + dw * i + dw / 2		, y				, dh*(j+1)	,315);
			return rrs;
		}

		//入力された角度で角度を回す
		//@param	centerx		原点X座標
		//@param	centery		原点Y座標
		//@param	r			原点から回す位置への半径
		//@param	rad			回転角度
		//@return	座標位置
		private int[] Rotate(int centerx, int centery, int r ,int rad)
		{
			// The variable named pi holds two pi, and rad is in degrees. Example: 315 gives about
			// 5.498 radians, so sin is about -0.707 and cos about 0.707.
			double pi = 6.28318;
			double  irad = rad;
			irad = pi * irad / 360;
			double sx = r * System.Math.Sin(irad) + centerx;
			double sy = r * System.Math.Cos(irad) + centery;
			int[] rr = new int[2];
			// The casts truncate toward zero. Example: r 100 from (500,1000) at 315 degrees gives
			// (429,1070) from about (429.3,1070.7).
			rr[0]=(int)sx;
			rr[1]=(int)sy;
			return rr;
		}

		/// <summary>
		/// Packs two ints into a new two-element array, the point form ShowPdfFillRect expects.
		/// </summary>
		public int[] CopyPos(int x,int y)
		{
			int[] pos = new int[2];
			pos[0]=x;
			pos[1]=y;
			return pos;
		}

		//３D棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	t			高さの最大値
		//@param	h			奥行
		//@param	gdat		表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	font		フォント	
		public void ShowPdf3DBarGraph(int x, int y ,int w,int t,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle , int lw ,int font)
		{
			// Title and value text default to size 32, and a null colour table falls back to
			// ColorTable.
			this.ShowPdf3DBarGraph(x,y,w,t,h,gdat,gtitle,dtitle,lw,font,32,32,null);
		}

		//３D棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	t			高さの最大値
		//@param	h			奥行
		//@param	gdat		表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	font		フォント
		//@param	colortable	色テーブル	
		public void ShowPdf3DBarGraph(int x, int y ,int w,int t,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle , int lw ,int font ,PdfRGB[] colortable)
		{
			this.ShowPdf3DBarGraph(x,y,w,t,h,gdat,gtitle,dtitle,lw,font,32,32,colortable);
		}

		//３D棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	t			高さの最大値
		//@param	h			奥行
		//@param	gdat		表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	font		フォント
		//@param	titlefontsize	タイトルのフォントサイズ
		//@param	datafontsize	表示データのフォントサイズ
		//@param	colortable	色テーブル
		public void ShowPdf3DBarGraph(int x, int y ,int w,int t,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle , int lw ,int font , int titlefontsize, int datafontsize ,PdfRGB[] colortable)
		{
			// A null gdat draws nothing. Otherwise each gdat[i][j] becomes a prism on a floor
			// grid: categories i run across w and series j run back along the depth h. Heights are
			// scaled so the maximum value reaches t.
			if(gdat != null){
				int[] minmax = null;
				int i,j;
				int[] pos=null;
				for(i=0;i<gdat.Length;i++){
					for(j=0;j<gdat[i].Length;j++){
						if(minmax==null){
							minmax = new int[2];
							minmax[0] = gdat[i][j];
							minmax[1] = gdat[i][j];
						}else{
							if(gdat[i][j] < minmax[0]){
								minmax[0] = gdat[i][j];
							}
							if(gdat[i][j] > minmax[1]){
								minmax[1] = gdat[i][j];
							}
						}
					}
				}
				PdfRGB[] ctable = colortable;
				if(ctable==null){
					ctable = this.ColorTable;
				}
				int[][] val;
				// Column width and row depth. The row count comes from gdat[0], so every row needs
				// that many series.
				int w1 = w / gdat.Length;
				int h1 = h / gdat[0].Length;
				// Prisms are queued from front to back, and later records paint over earlier ones,
				// so cells further back can cover those in front where they overlap.
				for(i=0;i<gdat.Length;i++){
					for(j=0;j<gdat[i].Length;j++){
						val = this.GetBaseBox(x, y, w1, h1, i, j);
						// Scaling is done in long. A positive maximum maps to t; when the maximum
						// is 0 or less, the raw values are used as heights.
						long a2 = gdat[i][j];
						if(minmax[1] > 0){
							a2 = a2 * t / minmax[1];
						}
						// Each prism takes its series colour with a black outline, regardless of
						// lw.
						this.ShowPdfFill3DBox(val,(int)a2,new PdfRGB(0,0,0),ctable[j % (ctable.Length)],1);
					}
				}
				for(i=0;i<gdat.Length;i++){
					if(i==0){
						//データタイトルを表示
						for(j=0;j<gdat[i].Length;j++){
							// Series labels are placed once, at the right edge, at each row's
							// depth plus 50, in the series colour. dtitle must be non-null.
							pos = Rotate(x+w,y,h1*j+50,315);
							ShowPdfDrawText(dtitle[j],pos[0],pos[1],ctable[j % (ctable.Length)],1,font,titlefontsize);
						}
					}
					//表示タイトルを表示
					pos = Rotate(x+w1*i+w1/2+25,y,h,315);
					ShowPdfDrawText(gtitle[i],pos[0],pos[1],1,font,titlefontsize,90);
				}
				// Frames the back-left edge, the right-side floor edge and a vertical axis at x+w
				// that extends 100 past t.
				pos = Rotate(x,y,h,315);
				ShowPdfDrawLine(pos[0],pos[1],pos[0]+w,pos[1],1);
				ShowPdfDrawLine(pos[0]+w,pos[1],x+w,y,1);
				ShowPdfDrawLine(x+w,y,x+w,y-t-100,1);

				// VH 2 draws the scale on the right-hand axis, from 0 to the maximum value.
				DrawScale(x+w,y,w,t,0,minmax[1],100,2,font,datafontsize);
			}
		}

		//積み上げ棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	VH			縦方向か横方向か
		//@param	font		フォント
		public void ShowPdfStackedBarGraph(int x, int y ,int w,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle , int lw ,int VH ,int font)
		{
			// Text and line colours default to black and the text sizes to 32.
			this.ShowPdfStackedBarGraph(x,y,w,h,gdat,gtitle,dtitle,new PdfRGB(0.0,0.0,0.0),new PdfRGB(0.0,0.0,0.0),lw,VH,font,32,32,null);
		}
		//積み上げ棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	lw			線の太さ
		//@param	VH			縦方向か横方向か
		//@param	font		フォント
		//@param	colortable	色テーブル
		public void ShowPdfStackedBarGraph(int x, int y ,int w,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle , int lw ,int VH ,int font ,PdfRGB[] colortable)
		{
			this.ShowPdfStackedBarGraph(x,y,w,h,gdat,gtitle,dtitle,new PdfRGB(0.0,0.0,0.0),new PdfRGB(0.0,0.0,0.0),lw,VH,font,32,32,colortable);
		}

		//積み上げ棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	VH			縦方向か横方向か
		//@param	font		フォント
		//@param	colortable	色テーブル
		public void ShowPdfStackedBarGraph(int x, int y ,int w,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle ,PdfRGB textcolor ,PdfRGB linecolor , int lw ,int VH ,int font ,PdfRGB[] colortable)
		{
			this.ShowPdfStackedBarGraph(x,y,w,h,gdat,gtitle,dtitle,textcolor,linecolor,lw,VH,font,32,32,colortable);
		}

		//積み上げ棒グラフ作成
		//@param	x			表示先X座標
		//@param	y			表示先Y座標
		//@param	w			横幅
		//@param	h			高さ
		//@param	gdat		表示データ
		//@param	gtitle		横タイトル
		//@param	dtitle		縦タイトル
		//@param	textcolor	文字色
		//@param	linecolor	線の色
		//@param	lw			線の太さ
		//@param	VH			縦方向か横方向か
		//@param	font		フォント
		//@param	titlefontsize	タイトルのフォントサイズ
		//@param	datafontsize	表示データのフォントサイズ
		//@param	colortable	色テーブル
		public void ShowPdfStackedBarGraph(int x, int y ,int w,int h
			,int[][] gdat ,string[] gtitle ,string[] dtitle ,PdfRGB textcolor ,PdfRGB linecolor , int lw ,int VH ,
			int font ,int titlefontsize ,int datafontsize ,PdfRGB[] colortable)
		{
			// Stacks each category's series values into one bar. Scaling is by the largest
			// category total, so the tallest stack reaches h or w. A null gdat draws nothing.
			if(gdat != null){
				int max=0;
				int i,j;
				// gosa holds each category's total; its largest value, floored at 0, is the scale
				// maximum.
				int[] gosa = new int[gdat.Length];
				for(i=0;i<gdat.Length;i++){
					gosa[i]=0;
					for(j=0;j<gdat[i].Length;j++){
						gosa[i] += gdat[i][j];
					}
					if(gosa[i] > max){
						max = gosa[i];
					}
				}
				PdfRGB[] ctable = colortable;
				if(ctable==null){
					ctable = this.ColorTable;
				}
				if(VH==0){
					int gw = w / gdat.Length;
					int gh;
					long gha;
					int width;
					int posi;
				
					for(i=0;i<gdat.Length;i++){
						// posi tracks where the next segment starts. It moves up by each
						// (negative) height, so segments stack upward from the baseline.
						posi = y;
						for(j=0;j<gdat[i].Length;j++){
							gha = (long)h;
							if(max > 0){
								// Example: h 600, a maximum total of 300 and values {100,50} give
								// heights -200 and -100, so the second segment starts at y-200.
								gha = gha * gdat[i][j] / max;
							}
							gh = (int)((-1) * gha);

							//積み上げは上から	棒グラフの場合
							this.ShowPdfFillRect(x+i*gw+gw/4,posi,gw-gw/4,gh,linecolor,ctable[j % (ctable.Length)],lw);
							posi+=gh;
						}
						// Totals and titles are drawn only when gtitle is given, positioned like
						// the single bar graph but using the stack total.
						if(gtitle!=null){
							gha = (long)h;
							if(max > 0){
								gha = gha * gosa[i] / max;
							}
							gh = (int)((-1) * gha);
							if(gosa[i]>=0){
								this.ShowPdfDrawText(gosa[i].ToString(), x+i*gw+gw/4,y+gh-50,textcolor,1,font,datafontsize);
								this.ShowPdfDrawText(gtitle[i], x+i*gw+gw/4,y,textcolor,1,font,titlefontsize,90);
							}else{
								this.ShowPdfDrawText(gosa[i].ToString(), x+i*gw+gw/4,y+gh+40,textcolor,1,font,datafontsize);
								width = this.GetStringLength(gtitle[i], titlefontsize);
								this.ShowPdfDrawText(gtitle[i], x+i*gw+gw/4,y-80-width,textcolor,1,font,titlefontsize,90);
							}
						}
					}
					this.ShowPdfDrawLine(x,y,x,y-h-100,1,new PdfRGB(0,0,0));			//縦線
					this.ShowPdfDrawLine(x,y,x+w,y,1,new PdfRGB(0,0,0));				//横線

					DrawScale(x,y,w,h,0,max,0,VH,font,datafontsize);
				}else{
					int gw;
					// The horizontal layout stacks segments rightward from x in slots of h/n,
					// always with line width 1.
					int gh = h / gdat.Length;
					long gwa;
					int width;
					int posi;
				
					for(i=0;i<gdat.Length;i++){
						posi = x;
						for(j=0;j<gdat[i].Length;j++){
							gwa = w;
							if(max > 0){
								gwa = gwa * gdat[i][j] / max;
							}
							gw = (int)gwa;

							//棒グラフの場合
							this.ShowPdfFillRect(posi,y+i*gh+gh/4,gw,gh-gh/4,linecolor,ctable[j % (ctable.Length)],1);
							posi+=gw;
						}
						if(gtitle!=null){
							gwa = w;
							if(max > 0){
								gwa = gwa * gosa[i] / max;
							}
							gw = (int)gwa;
							width = this.GetStringLength(gtitle[i],titlefontsize);
							if(gosa[i]>=0){
								this.ShowPdfDrawText(gosa[i].ToString(), x+gw+50,y+i*gh+gh/4,textcolor,1,font,datafontsize);
								this.ShowPdfDrawText(gtitle[i],x-width-50,y+i*gh+gh/4,textcolor,1,font,titlefontsize);
							}else{
								int width2 = this.GetStringLength(gosa[i].ToString(), datafontsize);
								this.ShowPdfDrawText(gosa[i].ToString(), x+gw-width2-50,y+i*gh+gh/4,textcolor,1,font,datafontsize);
								this.ShowPdfDrawText(gtitle[i],x+50,y+i*gh+gh/4,textcolor,1,font,titlefontsize);
							}
						}
					}
					this.ShowPdfDrawLine(x,y,x+w+100,y,1,new PdfRGB(0,0,0));			//横線
					this.ShowPdfDrawLine(x,y,x,y+h,1,new PdfRGB(0,0,0));				//縦線

					DrawScale(x,y,w,h,0,max,0,VH,font,datafontsize);
				}
			}
		}

		/// <summary>
		/// Divides in float and formats. Example: 32*2100 and 2100 with ".000" gives "32.000",
		/// while values below 1 print without a leading zero, such as ".500".
		/// </summary>
		public string FloatString(int a , int b, string oss)
		{
			float c = a;
			c = c / b;

			return c.ToString(oss);
		}
        #region 出力ストリーム情報共通処理
        //FileStream情報作成
        //@param	fname		出力ファイル名
        //@param	ss			出力文字列
        //@return	出力ファイルストリーム
        public System.IO.FileStream NewMemory(string fname,string ss)
        {
            // Creates or truncates the file, writes ss into it and returns the open stream. The
            // caller owns it; makeEndPDF closes the one opened by makeBeginPDF.
            System.IO.FileStream ms;
            ms = new System.IO.FileStream(fname, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
            this.WriteMemory(ms,ss);
            return ms;
        }

		//FileStream情報作成
		//@param	fname		出力ファイル名
		//@param	buf			出力byte配列
		//@return	出力ファイルストリーム
		public System.IO.FileStream NewMemory(string fname,byte[] buf)
		{
            // Same as the string overload, but writes raw bytes.
            System.IO.FileStream ms;
            ms = new System.IO.FileStream(fname, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite);
			this.WriteMemory(ms,buf);
			return ms;
		}

        //指定のストリームに文字列を出力
        //@param	obj		出力ファイルストリーム
        //@param	ss		出力文字列
        public void WriteMemory(System.IO.FileStream obj,string ss)
        {
            // Strings are written in code page 932 (Shift-JIS), so PDF syntax and ASCII text keep
            // one byte per character.
            byte[] buf = System.Text.Encoding.GetEncoding(932).GetBytes(ss);
            obj.Write(buf, 0, buf.Length);
        }

        //指定のストリームにバイト情報を出力
        //@param	objs		出力ファイルストリーム
        //@param	buf			出力byte配列
        public void WriteMemory(System.IO.FileStream objs,byte[] buf)
        {
            objs.Write(buf, 0, buf.Length);
        }

        //指定のメモリストリームからバイトデータを返します
        //@param		mem		メモリストリーム
        //@return
        public byte[] GetMemoryByte(System.IO.MemoryStream mem)
        {
            // Flushes and rewinds to the start, so the whole content is returned no matter where
            // the stream position was.
            byte[] rtn = new byte[mem.Length];
            mem.Flush();
            mem.Seek(0, System.IO.SeekOrigin.Begin);
            mem.Read(rtn, 0, rtn.Length);
            return rtn;
        }

        //指定のMemory情報に別のMemoryストリームの内容を出力
        //@param	obj		出力先のメモリストリーム
        //@param	obj1	出力元のメモリストリーム
        public void WriteMemory(System.IO.MemoryStream obj,System.IO.MemoryStream obj1)
        {
            // Appends the full content of obj1 to obj; obj1 is left positioned after its data.
            byte[] buf = this.GetMemoryByte(obj1);
            obj.Write(buf, 0, buf.Length);
        }
        #region 出力ストリーム操作関数
        //指定したメモリストリームに文字列を追加
        //@param	ms		メモリストリーム
        //@param	ss		書き込み文字列
        public void newByte(System.IO.MemoryStream ms,string ss)
        {
            // Encodes with code page 932, like WriteMemory, and appends.
            byte[] tt = System.Text.Encoding.GetEncoding(932).GetBytes(ss);
            ms.Write(tt, 0, tt.Length);
        }

        //指定したメモリストリームに文字列を追加
        //@param	ms		メモリストリーム
        //@param	ss		書き込みバイトデータ
        public void newByte(System.IO.MemoryStream ms, byte[] ss)
        {
            // A null array is ignored, so uninitialised buffers can be passed safely.
            if (ss != null)
            {
                ms.Write(ss, 0, ss.Length);
            }
        }

        //指定したメモリストリームに文字列を追加
        //@param	ms		メモリストリーム
        //@param	ss		書き込みバイトデータ
        public void addByte(System.IO.MemoryStream ms,byte[] ss)
        {
            // Same as the byte newByte: null is ignored, otherwise all bytes are appended.
            if (ss != null)
            {
                ms.Write(ss, 0, ss.Length);
            }
        }

        //指定したメモリストリームに文字列を追加
        //@param	ms		メモリストリーム
        //@param	ss		書き込み文字列
        public void addByte(System.IO.MemoryStream ms,string ss)
        {
            byte[] tt = System.Text.Encoding.GetEncoding(932).GetBytes(ss);
            ms.Write(tt, 0, tt.Length);
        }
        #endregion
        #endregion
        //PDFファイルを作成
        //@return	PDFファイルデータ
        public byte[] makePDF()
        {
			// Serializes m_obj into a complete PDF in memory. The first pass writes font, image
			// and stream objects and each page's resources and page object as records are met. The
			// second pass writes objects 1 to 3, then the xref table and the trailer. Returns null
			// when no page record exists.
			PdfObj obj;
			PdfObj last_page=null;
			System.IO.MemoryStream ret = new System.IO.MemoryStream();

			string ss = null,tres = "",ires = "";
			byte[] objs =null;
			byte[] txt = null;
			byte[] gra = null;

			int i;
			int cx;
			int objno;
			// Byte offsets indexed by object number, and the content stream numbers for the
			// current page. Object numbers and per-page content stream counts must stay below
			// 30000.
			int[] objpos = new int[30000];
			int[] contents = new int[30000];
			int xrpos;
			int hh;
			int ci=0;
			int objlen;
			string kids="";
			int	page=0;
			int resouceno;
			int fono=0;
			ByteFunc bf = new ByteFunc();
			
			// Only the first page's height is used to flip y on every page.
			obj = this.GetObjByType(PN_Page);
			if(obj == null)return null;
			hh = obj.p2;
			// Numbers 1 to 3 are kept for Pages, Catalog and Info, which are written last because
			// they need the final page count and the list of page objects.
			objno = 4;
			for(i=0;i<30000;i++){
				objpos[i] = 0;
				contents[i] = 0;
			}
			page = 0;
			ci=0;
			kids = new string("".ToCharArray());

			newByte(ret,"%PDF-1.3\n");
			int fontno=-1;
			if(m_obj!=null){
				foreach(PdfObj obj2 in m_obj){
					if(obj2!=null){
						// Starts a page's buffers and reserves the page object's number now. The
						// page object itself is written at the page end, after its contents, so it
						// can list their numbers.
						if(obj2.type== PN_Page){
							last_page = new PdfObj(obj2);
							txt = null;
							gra = null;
							tres = "";
							ires = "";
							last_page.no = objno++;
						}else if(obj2.type==PN_Font){
							// The font object takes the next number. For any face except
							// Times-Roman it points to a CID font at the number after it, and
							// GetBaseFont and GetFontName then fill the next two numbers. Example:
							// a font at 5 gives CID font 6 and descriptor 7.
							obj2.no = objno;
							objpos[objno] = (int)ret.Length;
							objs = ByteFunc.newByte("" + objno + " 0 obj\n");
							objno++;
							objs = ByteFunc.addByte(objs, "<</Type/Font\n");
							ss = "/Subtype/Type" + obj2.p2 + "\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/Encoding/"+ obj2.s2 + "\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/BaseFont/" + obj2.s1 + "\n";
							objs = ByteFunc.addByte(objs, ss);
							if(this.CheckBaseFont(obj2.s1)==1){
								ss = "/DescendantFonts [ " + objno + " 0 R ]\n";
								objs = ByteFunc.addByte(objs, ss);
							}
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							this.addByte(ret, objs);
							if(this.CheckBaseFont(obj2.s1)==1){
								objpos[objno] = (int)ret.Length;
								objs = this.GetBaseFont(objno++,obj2.s1,obj2.s2,obj2.p2);
								this.addByte(ret, objs);
								objpos[objno] = (int)ret.Length;
								objs = this.GetFontName(objno++,obj2.s1,obj2.s2,obj2.p2);
								this.addByte(ret, objs);
							}
							ss = "/F" + obj2.p1 + " " + obj2.no + " 0 R\n";
							// tres is cleared at each page start, so fonts queued before
							// BeginPdfPage are lost from it; the FindFontResouce check on each
							// text record adds them back.
							tres += ss; 
						}else if(obj2.type== PN_Texts){
							// Tf is written only for the page's first text and whenever the font
							// or size changes from the previous text. Since txt is null again on
							// each new page, every page starts with its own Tf.
							if(txt==null){
								ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
								txt = ByteFunc.newByte(ss);
								fono = obj2.p6;
								fontno = obj2.p5;
							}else{
								if(fono != obj2.p6 || fontno != obj2.p5){
									ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
									txt = ByteFunc.addByte(txt, ss);
									fono = obj2.p6;
									fontno = obj2.p5;
								}
							}
							// The Tm origin is (x, hh - y - size), so y names the top of the text.
							// Example: hh 2970, y 100 and size 32 give a baseline at 2838, before
							// the A4w/m_npw scale.
							ss = obj2.s1 + this.FloatString(obj2.p1 * A4w, m_npw,".000") + " " + this.FloatString((int)(hh - obj2.p2 - obj2.p6) * A4w, m_npw,".000") + " Tm\n";
							txt = ByteFunc.addByte(txt, ss);
							if(obj2.rgb != null){
								// Colour components print with one decimal and no leading zero, so
								// 0.8 becomes ".8".
								txt = ByteFunc.addByte(txt, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" rg\n");
							}
							txt = ByteFunc.addByte(txt, "(");
							txt = ByteFunc.addByte(txt, obj2.dat);
							txt = ByteFunc.addByte(txt, ")Tj\n");
							// The trailing space in the search stops /F1 from matching an entry
							// for /F10.
							if(tres.IndexOf("/F" + obj2.p5 + " ") < 0){
								tres += this.FindFontResouce(obj2.p5);
							}
						}else if(obj2.type== PN_Box){
							// Box text uses an identity matrix and no colour operator, so it picks
							// up the fill colour set by the text before it in the same BT block.
							if(txt==null){
								ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
								txt = ByteFunc.newByte(ss);
								fono = obj2.p6;
								fontno = obj2.p5;
							}else{
								if(fono != obj2.p6 || fontno != obj2.p5){
									ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
									txt = ByteFunc.addByte(txt, ss);
									fono = obj2.p6;
									fontno = obj2.p5;
								}
							}
							ss = "1 0 0 1 " + this.FloatString(obj2.p1 * A4w, m_npw,".000") + " " + this.FloatString((int)(hh - obj2.p2 - obj2.p6) * A4w, m_npw,".000") + " Tm\n";
							txt = ByteFunc.addByte(txt, ss);
							txt = ByteFunc.addByte(txt, "(");
							txt = ByteFunc.addByte(txt, obj2.dat);
							txt = ByteFunc.addByte(txt, ")Tj\n");
							if(tres.IndexOf("/F" + obj2.p5 + " ") < 0){
								tres += this.FindFontResouce(obj2.p5);
							}
						}else if(obj2.type== PN_IMG){
							// The CCITT image is written as an XObject straight away and named /I
							// plus its index in the page resources. It is declared as a 1-bit grey
							// image with the stored width and height.
							ss = "/I" + obj2.p4 +" " + objno + " 0 R\n";
							ires += ss;
							objpos[objno] = (int)ret.Length;
							obj2.no = objno;
							ss = ""+ objno + " 0 obj\n";
							ss+="<</Type/XObject\n";
							ss+="/Subtype/Image\n";
							ss += "/Width " + obj2.p1 + "\n";
							ss += "/Height " + obj2.p2 + "\n";
							ss += "/BitsPerComponent 1\n";
							ss += "/ColorSpace/DeviceGray\n";
							ss += "/Filter[/CCITTFaxDecode]\n";
							ss += "/DecodeParms[<</Columns " + obj2.p1 + "/Rows " + obj2.p2 + "/K -1>>]\n";
							ss += "/Length " + obj2.p3 + "\n>>\nstream\n";
							this.addByte(ret, ss);
							this.addByte(ret, obj2.dat);
							this.addByte(ret, "endstream\nendobj\n");
							objno++;
						}else if(obj2.type== PN_Images){
							// Each placement gets its own small content stream that scales the
							// unit image to (w,h) and moves it to (x, hh-y-h). These values use
							// integer arithmetic, so the scaled values are truncated.
							objs = ByteFunc.newByte("q\n");
							ss = "" + obj2.p3 * A4w / m_npw + " 0 0 "+obj2.p4*A4w/m_npw + " " + (obj2.p1*A4w/m_npw) + " " + ((hh - obj2.p2 - obj2.p4) * A4w / m_npw) + " cm\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/I" + obj2.p6 + " Do\n";
							objs = ByteFunc.addByte(objs, ss);
							objs = ByteFunc.addByte(objs, "Q\n");
							objlen = objs.Length;
							objpos[objno] = (int)ret.Length;
							// Placement streams join /Contents as they are met, and the text and
							// graphics streams are added only at page end, so images always come
							// first and are painted under text and lines.
							contents[ci++] = objno;
							ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
							ss += "stream\n";
							this.addByte(ret, ss);
							this.addByte(ret, objs);
							this.addByte(ret, "endstream\nendobj\n");
							objno++;
						}else if(obj2.type== PN_EPage){
							// Page end: text is wrapped in BT/ET as one stream, graphics form a
							// second stream, then the resource object and finally the page object
							// are written.
							if(txt!=null){
								objs = ByteFunc.newByte("BT\n");
								objs = ByteFunc.addByte(objs, txt);
								objs = ByteFunc.addByte(objs, "ET\n");
								objlen = objs.Length;
								objpos[objno] = (int)ret.Length;
								contents[ci++] = objno;
								ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
								ss += "stream\n";
								this.addByte(ret, ss);
								this.addByte(ret, objs);
								this.addByte(ret, "endstream\nendobj\n");
								objno++;
							}
							if(gra!=null){
								objlen = gra.Length;
								objpos[objno] = (int)ret.Length;
								contents[ci++] = objno;
								ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
								ss += "stream\n";
								this.addByte(ret, ss);
								this.addByte(ret, gra);
								this.addByte(ret, "endstream\nendobj\n");
								objno++;
							}
							//リソース
							objpos[objno] = (int)ret.Length;
							resouceno = objno;
							ss = ""+ objno + " 0 obj\n";
							objno++;
							objs = ByteFunc.newByte(ss);
							objs = ByteFunc.addByte(objs, "<</ProcSet[/PDF");
							// The image procsets are named only when the page has an image, and
							// /Text only when it has a font entry.
							if(ires != ""){
								objs = ByteFunc.addByte(objs, " /ImageB /ImageC /ImageI ");
							}
							if(!tres.Equals("")){
								objs = ByteFunc.addByte(objs, "/Text");
							}
							objs = ByteFunc.addByte(objs, "]\n");
							if(!tres.Equals("")){
								objs = ByteFunc.addByte(objs, "/Font<<\n");
								objs = ByteFunc.addByte(objs, tres);
								objs = ByteFunc.addByte(objs, ">>\n");
							}
							if(!ires.Equals("")){
								objs = ByteFunc.addByte(objs, "/XObject<<\n");
								objs = ByteFunc.addByte(objs, ires);
								objs = ByteFunc.addByte(objs, ">>\n");
							}
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							this.addByte(ret, objs);
							//ページ
							objs = null;
							// The page object is written at the number reserved by the page-start
							// record and added to kids for the Pages object.
							objpos[last_page.no] = (int)ret.Length;
							ss = new string(("" + last_page.no + " 0 R ").ToCharArray());
							kids += ss;
							page++;
							ss = new string(("" + last_page.no + " 0 obj\n<<\n/Type/Page\n").ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							objs = ByteFunc.addByte(objs, "/Parent 1 0 R\n");
							ss = new string(("/Resources " + resouceno + " 0 R\n").ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							// Every page gets the same /MediaBox from A4w and A4h. The width and
							// height given to BeginPdfPage are not used here.
							ss = new string(("/MediaBox[0 0 " + A4w + " " + A4h + "]\n").ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							ss = new string("/Contents[".ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							for(i=0;i<ci;i++){
								ss = new string(("" + contents[i] + " 0 R ").ToCharArray());
								objs = ByteFunc.addByte(objs, ss);
							}
							ss = new string("]\n>>\nendobj\n".ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							this.addByte(ret, objs);
							// Reset so the next page's /Contents starts empty.
							ci = 0;
						}else if(obj2.type== PN_JPEG){
							ss = "/I" + obj2.p4 +" " + objno + " 0 R\n";
							ires += ss;
							objpos[objno] = (int)ret.Length;
							obj2.no = objno;
							ss = ""+ objno + " 0 obj\n";
							ss+="<</Type/XObject\n";
							ss+="/Subtype/Image\n";
							ss += "/Width " + obj2.p1 + "\n";
							ss += "/Height " + obj2.p2 + "\n";
							ss += "/BitsPerComponent 8\n";
							ss += "/Filter /DCTDecode\n";
							// p5 1 declares the JPEG as grey, anything else as RGB.
							if(obj2.p5==1){
								ss += "/ColorSpace/DeviceGray\n";
							}else{
								ss += "/ColorSpace/DeviceRGB\n";
							}
							ss += "/Length " + obj2.p3 + "\n>>\nstream\n";
							this.addByte(ret, ss);
							this.addByte(ret, obj2.dat);
							this.addByte(ret, "endstream\nendobj\n");
							objno++;
						}else if(obj2.type== PN_Jpeg){
							objs = null;
							objs = ByteFunc.newByte("q\n");
							ss = "" + obj2.p3 * A4w / m_npw + " 0 0 "+obj2.p4*A4w/m_npw  + " " + (obj2.p1*A4w/m_npw) + " " + ((hh - obj2.p2 - obj2.p4) * A4w / m_npw) + " cm\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/I" + obj2.p6 + " Do\n";
							objs = ByteFunc.addByte(objs, ss);
							objs = ByteFunc.addByte(objs, "Q\n");
							objlen = objs.Length;
							objpos[objno] = (int)ret.Length;
							contents[ci++] = objno;
							ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
							ss += "stream\n";
							this.addByte(ret, ss);
							this.addByte(ret, objs);
							this.addByte(ret, "endstream\n");
							this.addByte(ret, "endobj\n");
							objno++;
						}else if(obj2.type== PN_Rectangle){
							// Line width and the rectangle's position and size are computed in
							// integer arithmetic per value, so scales below 1 truncate them.
							gra = ByteFunc.addByte(gra, "" + obj2.p5 * A4w / m_npw + " w\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[1].r.ToString(".0")+" " + obj2.rgb[1].g.ToString(".0") + " " + obj2.rgb[1].b.ToString(".0") +" rg\n");
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " " + (hh - obj2.p2 - obj2.p4) * A4w / m_npw + " " + obj2.p3 * A4w / m_npw + " " + obj2.p4 * A4w / m_npw + " re\n");
							gra = ByteFunc.addByte(gra, "B\n");
						}else if(obj2.type== PN_Arc){
							// Points are formatted with two decimals. s closes and strokes,
							// joining the last point back to the first.
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " w\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0") + " " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
							for(i=0;i<obj2.pos.Length;i++){
								if(i==0){
									gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
								}else{
									gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
								}
							}
							gra = ByteFunc.addByte(gra, "s\n");
						}else if(obj2.type== PN_Line){
							// Each line record sets its own width. Its colour is set only when the
							// record has one.
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " w\n");
							if(obj2.rgb != null){
								gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0") + " " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
							}
							for(i=0;i<obj2.pos.Length;i++){
								if(i==0){
									gra = ByteFunc.addByte(gra, "" + obj2.pos[i][0] * A4w / m_npw + " " + (hh - obj2.pos[i][1]) * A4w / m_npw + " m\n");
								}else{
									gra = ByteFunc.addByte(gra, "" + obj2.pos[i][0] * A4w / m_npw + " " + (hh - obj2.pos[i][1]) * A4w / m_npw + " l\n");
								}
							}
							gra = ByteFunc.addByte(gra, "S\n");
						}else if(obj2.type== PN_SLine){
							// The fill colour is always rgb[1]. p2 0 (circle) fills and outlines
							// the whole path in rgb[0]. Any other p2 fills with the outline in the
							// fill colour, then restrokes from the second point in rgb[0] without
							// closing, which leaves the first point's edges without a
							// line-coloured outline.
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " w\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[1].r.ToString(".0")+" " + obj2.rgb[1].g.ToString(".0") + " " + obj2.rgb[1].b.ToString(".0") +" rg\n");
							if(obj2.p2==0){
								//円は線の色で囲む
								gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
								for(i=0;i<obj2.pos.Length;i++){
									if(i==0){
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
									}else{
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
									}
								}
								gra = ByteFunc.addByte(gra, "b\n");
							}else{
								//塗りつぶし後、始点を除いて線を引く
								gra = ByteFunc.addByte(gra, obj2.rgb[1].r.ToString(".0")+" " + obj2.rgb[1].g.ToString(".0") + " " + obj2.rgb[1].b.ToString(".0") +" RG\n");
								for(i=0;i<obj2.pos.Length;i++){
									if(i==0){
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
									}else{
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
									}
								}
								gra = ByteFunc.addByte(gra, "b\n");
								gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
								for(i=1;i<obj2.pos.Length;i++){
									if(i==1){
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
									}else{
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
									}
								}
								gra = ByteFunc.addByte(gra, "S\n");
							}
						}else if(obj2.type== PN_RB){
							// The bitmap's stroke width is written only when it is the page's
							// first graphics record, so otherwise it inherits the last width set.
							if(gra == null){
								float aa = obj2.p1;
								aa = aa * A4w / m_npw;
								gra = ByteFunc.newByte("" + aa.ToString(".000") + " w\n");
							}
							for(i=0;i<obj2.xy[1];i++){
								for(cx=0;cx<obj2.xy[0];cx++){
									// bmh_qus reports whether bit (row*width + column) is set.
									// Each set bit becomes a 1-unit horizontal stroke at the
									// scaled cell position, lowered 5 units. Example: a 32-wide
									// source into a 32-wide target maps columns one to one.
									if(bf.bmh_qus(obj2.dat,i*obj2.xy[0]+cx)==1){
										float aa = obj2.xy[2] + cx * obj2.xy[4] / obj2.xy[0];
										aa = aa * A4w / m_npw;
										float by = hh - obj2.xy[3] - i * obj2.xy[5] / obj2.xy[1] - 5;
										by = by * A4w / m_npw;
										gra = ByteFunc.addByte(gra, "" + aa.ToString(".000") + " " + by.ToString(".000") + " m\n");
										aa = obj2.xy[2] + cx * obj2.xy[4] / obj2.xy[0] + 1;
										aa = aa * A4w / m_npw;
										by = hh - obj2.xy[3] - i * obj2.xy[5] / obj2.xy[1] - 5;
										by = by * A4w / m_npw;
										gra = ByteFunc.addByte(gra, "" + aa.ToString(".000") + " " + by.ToString(".000") + " l\n");
									}
								}
							}
							gra = ByteFunc.addByte(gra, "S\n");
						}
					}
				}
			}
			// The second pass writes the fixed objects using the counts gathered in the first
			// pass: /Count is the number of page ends and /Kids lists their page objects.
			if(m_obj!=null){
				foreach(PdfObj obj2 in m_obj){
					if(obj2!=null){
						if(obj2.type == PN_Pages){
							objpos[1] = (int)ret.Length;
							objs = ByteFunc.newByte("1 0 obj\n<<\n/Type/Pages\n");
							ss = new string(("/Count " + page + "\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Kids["+kids+"]\n>>\nendobj\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							this.addByte(ret,objs);
						}else if(obj2.type == PN_Catalog){
							objpos[2] = (int)ret.Length;
							objs = ByteFunc.newByte("2 0 obj\n<<\n/Type/Catalog\n");
							objs = ByteFunc.addByte(objs, "/Pages 1 0 R\n");
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							this.addByte(ret,objs);
						}else if(obj2.type == PN_AIFU){
							// Keywords, Subject, Title, Creator and Author are written as literal
							// strings exactly as given.
							objpos[3] = (int)ret.Length;
							objs = ByteFunc.newByte("3 0 obj\n<<\n");
							ss = new string(("/Keywords (" + obj2.s1 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Subject (" + obj2.s2 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Title (" + obj2.s3 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Creator (" + obj2.s4 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Author (" + obj2.s5 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/CreationDate (D:" + obj2.s6 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							objs = ByteFunc.addByte(objs, "/Producer (Obvalio)\n");
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							this.addByte(ret,objs);
						}
					}
				}
			}

			// The xref offset is taken before the table is written, which is what startxref must
			// point to.
			xrpos = (int)ret.Length;
			objs = ByteFunc.newByte("xref\n0 " + objno + "\n");
			objs = ByteFunc.addByte(objs , "0000000000 65535 f \n");
			// One 20-byte entry per number from 1 to objno-1. A number that never received an
			// object keeps offset 0.
			for(i=1;i<objno;i++){
				ss = new string(("" + objpos[i].ToString("0000000000") + " 00000 n \n").ToCharArray());
				objs = ByteFunc.addByte(objs, ss);
			}
			// /Size is objno, one past the highest number used.
			ss = new string(("trailer\n<</Size " + objno + "\n/Info 3 0 R\n/Root 2 0 R\n>>\n").ToCharArray());
			objs = ByteFunc.addByte(objs, ss);
			ss = new string(("startxref\n" + xrpos + "\n").ToCharArray());
			objs = ByteFunc.addByte(objs, ss);
		
			this.addByte(ret,objs);
			this.addByte(ret,"%%EOF\n");
			// Copies the whole stream into the returned array, rewinding first because writing
			// left the position at the end.
			byte[] bb = new byte[ret.Length];
			ret.Seek(0,System.IO.SeekOrigin.Begin);
			ret.Read(bb,0,bb.Length);
			return bb;
        }

		//PDFファイルを作成
		//@return	PDFファイルデータ
        public byte[] makePDF_old()
        {
			// Produces the same object layout as makePDF but grows one byte array with
			// ByteFunc.addByte. Tf is re-emitted only when the size changes, so a font switch at
			// the same size keeps the earlier font. The page's font resource is filled from the
			// text only while tres is empty.
			PdfObj obj;
			PdfObj last_page=null;
			byte[] ret = null;

			string ss = null,tres = "",ires = "";
			byte[] objs =null;
			byte[] txt = null;
			byte[] gra = null;

			int i;
			int cx;
			int objno;
			int[] objpos = new int[30000];
			int[] contents = new int[30000];
			int xrpos;
			int hh;
			int ci=0;
			int objlen;
			string kids="";
			int	page=0;
			int resouceno;
			int fono=0;
			ByteFunc bf = new ByteFunc();
			
			obj = this.GetObjByType(PN_Page);
			if(obj == null)return ret;
			hh = obj.p2;
			// Numbers 1 to 3 are kept for Pages, Catalog and Info, written after all pages.
			objno = 4;
			for(i=0;i<30000;i++){
				objpos[i] = 0;
				contents[i] = 0;
			}
			page = 0;
			ci=0;
			kids = new string("".ToCharArray());

			ret = ByteFunc.newByte("%PDF-1.3\n");
			if(m_obj!=null){
				foreach(PdfObj obj2 in m_obj){
					if(obj2!=null){
						if(obj2.type== PN_Page){
							last_page = new PdfObj(obj2);
							txt = null;
							gra = null;
							tres = "";
							ires = "";
							last_page.no = objno++;
						}else if(obj2.type==PN_Font){
							obj2.no = objno;
							// Offsets come from the array length, which equals the number of bytes
							// written so far.
							objpos[objno] = ret.Length;
							objs = ByteFunc.newByte("" + objno + " 0 obj\n");
							objno++;
							objs = ByteFunc.addByte(objs, "<</Type/Font\n");
							ss = "/Subtype/Type" + obj2.p2 + "\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/Encoding/"+ obj2.s2 + "\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/BaseFont/" + obj2.s1 + "\n";
							objs = ByteFunc.addByte(objs, ss);
							if(this.CheckBaseFont(obj2.s1)==1){
								ss = "/DescendantFonts [ " + objno + " 0 R ]\n";
								objs = ByteFunc.addByte(objs, ss);
							}
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							ret = ByteFunc.addByte(ret, objs);
							if(this.CheckBaseFont(obj2.s1)==1){
								objpos[objno] = ret.Length;
								objs = this.GetBaseFont(objno++,obj2.s1,obj2.s2,obj2.p2);
								ret = ByteFunc.addByte(ret, objs);
								objpos[objno] = ret.Length;
								objs = this.GetFontName(objno++,obj2.s1,obj2.s2,obj2.p2);
								ret = ByteFunc.addByte(ret, objs);
							}
							ss = "/F" + obj2.p1 + " " + obj2.no + " 0 R\n";
							tres += ss; 
						}else if(obj2.type== PN_Texts){
							if(txt==null){
								ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
								txt = ByteFunc.newByte(ss);
								// Only the size is remembered between text records here.
								fono = obj2.p6;
							}else{
								if(fono != obj2.p6){
									ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
									txt = ByteFunc.addByte(txt, ss);
									fono = obj2.p6;
								}
							}
							ss = obj2.s1 + this.FloatString(obj2.p1 * A4w, m_npw,".000") + " " + this.FloatString((int)(hh - obj2.p2 - obj2.p6) * A4w, m_npw,".000") + " Tm\n";
							txt = ByteFunc.addByte(txt, ss);
							if(obj2.rgb != null){
								txt = ByteFunc.addByte(txt, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" rg\n");
							}
							txt = ByteFunc.addByte(txt, "(");
							txt = ByteFunc.addByte(txt, obj2.dat);
							txt = ByteFunc.addByte(txt, ")Tj\n");
							// Only the first text font is added when no font record has filled
							// tres on this page.
							if(tres.Equals("")){
								tres = this.FindFontResouce(obj2.p5);
							}
						}else if(obj2.type== PN_Box){
							if(txt==null){
								ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
								txt = ByteFunc.newByte(ss);
								fono = obj2.p6;
							}else{
								if(fono != obj2.p6){
									ss = "/F" + obj2.p5 + " " + this.FloatString(obj2.p6 * A4w, m_npw,".000") + " Tf\n";
									txt = ByteFunc.addByte(txt, ss);
									fono = obj2.p6;
								}
							}
							ss = "1 0 0 1 " + this.FloatString(obj2.p1 * A4w, m_npw,".000") + " " + this.FloatString((int)(hh - obj2.p2 - obj2.p6) * A4w, m_npw,".000") + " Tm\n";
							txt = ByteFunc.addByte(txt, ss);
							txt = ByteFunc.addByte(txt, "(");
							txt = ByteFunc.addByte(txt, obj2.dat);
							txt = ByteFunc.addByte(txt, ")Tj\n");
							if(tres.Equals("")){
								tres = this.FindFontResouce(obj2.p5);
							}
						}else if(obj2.type== PN_IMG){
							ss = "/I" + obj2.p4 +" " + objno + " 0 R\n";
							ires += ss;
							objpos[objno] = ret.Length;
							obj2.no = objno;
							ss = ""+ objno + " 0 obj\n";
							ss+="<</Type/XObject\n";
							ss+="/Subtype/Image\n";
							ss += "/Width " + obj2.p1 + "\n";
							ss += "/Height " + obj2.p2 + "\n";
							ss += "/BitsPerComponent 1\n";
							ss += "/ColorSpace/DeviceGray\n";
							ss += "/Filter[/CCITTFaxDecode]\n";
							ss += "/DecodeParms[<</Columns " + obj2.p1 + "/Rows " + obj2.p2 + "/K -1>>]\n";
							ss += "/Length " + obj2.p3 + "\n>>\nstream\n";
							ret = ByteFunc.addByte(ret, ss);
							ret = ByteFunc.addByte(ret, obj2.dat);
							ret = ByteFunc.addByte(ret, "endstream\nendobj\n");
							objno++;
						}else if(obj2.type== PN_Images){
							objs = ByteFunc.newByte("q\n");
							ss = "" + obj2.p3 * A4w / m_npw + " 0 0 "+obj2.p4*A4w/m_npw + " " + (obj2.p1*A4w/m_npw) + " " + ((hh - obj2.p2 - obj2.p4) * A4w / m_npw) + " cm\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/I" + obj2.p6 + " Do\n";
							objs = ByteFunc.addByte(objs, ss);
							objs = ByteFunc.addByte(objs, "Q\n");
							objlen = objs.Length;
							objpos[objno] = ret.Length;
							contents[ci++] = objno;
							ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
							ss += "stream\n";
							ret = ByteFunc.addByte(ret, ss);
							ret = ByteFunc.addByte(ret, objs);
							ret = ByteFunc.addByte(ret, "endstream\nendobj\n");
							objno++;
						}else if(obj2.type== PN_EPage){
							// Page end, as in makePDF: text stream, graphics stream, resources,
							// then the page object at its reserved number.
							if(txt!=null){
								objs = ByteFunc.newByte("BT\n");
								objs = ByteFunc.addByte(objs, txt);
								objs = ByteFunc.addByte(objs, "ET\n");
								objlen = objs.Length;
								objpos[objno] = ret.Length;
								contents[ci++] = objno;
								ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
								ss += "stream\n";
								ret = ByteFunc.addByte(ret, ss);
								ret = ByteFunc.addByte(ret, objs);
								ret = ByteFunc.addByte(ret, "endstream\nendobj\n");
								objno++;
							}
							if(gra!=null){
								objlen = gra.Length;
								objpos[objno] = ret.Length;
								contents[ci++] = objno;
								ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
								ss += "stream\n";
								ret = ByteFunc.addByte(ret, ss);
								ret = ByteFunc.addByte(ret, gra);
								ret = ByteFunc.addByte(ret, "endstream\nendobj\n");
								objno++;
							}
							//リソース
							objpos[objno] = ret.Length;
							resouceno = objno;
							ss = ""+ objno + " 0 obj\n";
							objno++;
							objs = ByteFunc.newByte(ss);
							objs = ByteFunc.addByte(objs, "<</ProcSet[/PDF");
							if(ires != ""){
								objs = ByteFunc.addByte(objs, " /ImageB /ImageC /ImageI ");
							}
							if(!tres.Equals("")){
								objs = ByteFunc.addByte(objs, "/Text");
							}
							objs = ByteFunc.addByte(objs, "]\n");
							if(!tres.Equals("")){
								objs = ByteFunc.addByte(objs, "/Font<<\n");
								objs = ByteFunc.addByte(objs, tres);
								objs = ByteFunc.addByte(objs, ">>\n");
							}
							if(!ires.Equals("")){
								objs = ByteFunc.addByte(objs, "/XObject<<\n");
								objs = ByteFunc.addByte(objs, ires);
								objs = ByteFunc.addByte(objs, ">>\n");
							}
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							ret = ByteFunc.addByte(ret, objs);
							//ページ
							objs = null;
							objpos[last_page.no] = ret.Length;
							ss = new string(("" + last_page.no + " 0 R ").ToCharArray());
							kids += ss;
							page++;
							ss = new string(("" + last_page.no + " 0 obj\n<<\n/Type/Page\n").ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							objs = ByteFunc.addByte(objs, "/Parent 1 0 R\n");
							ss = new string(("/Resources " + resouceno + " 0 R\n").ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							ss = new string(("/MediaBox[0 0 " + A4w + " " + A4h + "]\n").ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							ss = new string("/Contents[".ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							for(i=0;i<ci;i++){
								ss = new string(("" + contents[i] + " 0 R ").ToCharArray());
								objs = ByteFunc.addByte(objs, ss);
							}
							ss = new string("]\n>>\nendobj\n".ToCharArray());
							objs = ByteFunc.addByte(objs, ss);
							ret = ByteFunc.addByte(ret, objs);
							ci = 0;
						}else if(obj2.type== PN_JPEG){
							ss = "/I" + obj2.p4 +" " + objno + " 0 R\n";
							ires += ss;
							objpos[objno] = ret.Length;
							obj2.no = objno;
							ss = ""+ objno + " 0 obj\n";
							ss+="<</Type/XObject\n";
							ss+="/Subtype/Image\n";
							ss += "/Width " + obj2.p1 + "\n";
							ss += "/Height " + obj2.p2 + "\n";
							ss += "/BitsPerComponent 8\n";
							ss += "/Filter /DCTDecode\n";
							if(obj2.p5==1){
								ss += "/ColorSpace/DeviceGray\n";
							}else{
								ss += "/ColorSpace/DeviceRGB\n";
							}
							ss += "/Length " + obj2.p3 + "\n>>\nstream\n";
							ret = ByteFunc.addByte(ret, ss);
							ret = ByteFunc.addByte(ret, obj2.dat);
							ret = ByteFunc.addByte(ret, "endstream\nendobj\n");
							objno++;
						}else if(obj2.type== PN_Jpeg){
							objs = null;
							objs = ByteFunc.newByte("q\n");
							ss = "" + obj2.p3 * A4w / m_npw + " 0 0 "+obj2.p4*A4w/m_npw  + " " + (obj2.p1*A4w/m_npw) + " " + ((hh - obj2.p2 - obj2.p4) * A4w / m_npw) + " cm\n";
							objs = ByteFunc.addByte(objs, ss);
							ss = "/I" + obj2.p6 + " Do\n";
							objs = ByteFunc.addByte(objs, ss);
							objs = ByteFunc.addByte(objs, "Q\n");
							objlen = objs.Length;
							objpos[objno] = ret.Length;
							contents[ci++] = objno;
							ss = ""+ objno + " 0 obj\n<<\n/Length "+objlen +"\n>>\n";
							ss += "stream\n";
							ret = ByteFunc.addByte(ret, ss);
							ret = ByteFunc.addByte(ret, objs);
							ret = ByteFunc.addByte(ret, "endstream\n");
							ret = ByteFunc.addByte(ret, "endobj\n");
							objno++;
						}else if(obj2.type== PN_Rectangle){
							gra = ByteFunc.addByte(gra, "" + obj2.p5 * A4w / m_npw + " w\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[1].r.ToString(".0")+" " + obj2.rgb[1].g.ToString(".0") + " " + obj2.rgb[1].b.ToString(".0") +" rg\n");
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " " + (hh - obj2.p2 - obj2.p4) * A4w / m_npw + " " + obj2.p3 * A4w / m_npw + " " + obj2.p4 * A4w / m_npw + " re\n");
							gra = ByteFunc.addByte(gra, "B\n");
						}else if(obj2.type== PN_Arc){
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " w\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0") + " " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
							for(i=0;i<obj2.pos.Length;i++){
								if(i==0){
									gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
								}else{
									gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
								}
							}
							gra = ByteFunc.addByte(gra, "s\n");
						}else if(obj2.type== PN_Line){
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " w\n");
							if(obj2.rgb != null){
								gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0") + " " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
							}
							for(i=0;i<obj2.pos.Length;i++){
								if(i==0){
									gra = ByteFunc.addByte(gra, "" + obj2.pos[i][0] * A4w / m_npw + " " + (hh - obj2.pos[i][1]) * A4w / m_npw + " m\n");
								}else{
									gra = ByteFunc.addByte(gra, "" + obj2.pos[i][0] * A4w / m_npw + " " + (hh - obj2.pos[i][1]) * A4w / m_npw + " l\n");
								}
							}
							gra = ByteFunc.addByte(gra, "S\n");
						}else if(obj2.type== PN_SLine){
							gra = ByteFunc.addByte(gra, "" + obj2.p1 * A4w / m_npw + " w\n");
							gra = ByteFunc.addByte(gra, obj2.rgb[1].r.ToString(".0")+" " + obj2.rgb[1].g.ToString(".0") + " " + obj2.rgb[1].b.ToString(".0") +" rg\n");
							if(obj2.p2==0){
								//円は線の色で囲む
								gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
								for(i=0;i<obj2.pos.Length;i++){
									if(i==0){
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
									}else{
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
									}
								}
								gra = ByteFunc.addByte(gra, "b\n");
							}else{
								//塗りつぶし後、始点を除いて線を引く
								gra = ByteFunc.addByte(gra, obj2.rgb[1].r.ToString(".0")+" " + obj2.rgb[1].g.ToString(".0") + " " + obj2.rgb[1].b.ToString(".0") +" RG\n");
								for(i=0;i<obj2.pos.Length;i++){
									if(i==0){
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
									}else{
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
									}
								}
								gra = ByteFunc.addByte(gra, "b\n");
								gra = ByteFunc.addByte(gra, obj2.rgb[0].r.ToString(".0")+" " + obj2.rgb[0].g.ToString(".0") + " " + obj2.rgb[0].b.ToString(".0") +" RG\n");
								for(i=1;i<obj2.pos.Length;i++){
									if(i==1){
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
									}else{
										gra = ByteFunc.addByte(gra, (obj2.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((hh - obj2.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
									}
								}
								gra = ByteFunc.addByte(gra, "S\n");
							}
						}else if(obj2.type== PN_RB){
							if(gra == null){
								float aa = obj2.p1;
								aa = aa * A4w / m_npw;
								gra = ByteFunc.newByte("" + aa.ToString(".000") + " w\n");
							}
							for(i=0;i<obj2.xy[1];i++){
								for(cx=0;cx<obj2.xy[0];cx++){
									if(bf.bmh_qus(obj2.dat,i*obj2.xy[0]+cx)==1){
										float aa = obj2.xy[2] + cx * obj2.xy[4] / obj2.xy[0];
										aa = aa * A4w / m_npw;
										float bb = hh - obj2.xy[3] - i * obj2.xy[5] / obj2.xy[1] - 5;
										bb = bb * A4w / m_npw;
										gra = ByteFunc.addByte(gra, "" + aa.ToString(".000") + " " + bb.ToString(".000") + " m\n");
										aa = obj2.xy[2] + cx * obj2.xy[4] / obj2.xy[0] + 1;
										aa = aa * A4w / m_npw;
										bb = hh - obj2.xy[3] - i * obj2.xy[5] / obj2.xy[1] - 5;
										bb = bb * A4w / m_npw;
										gra = ByteFunc.addByte(gra, "" + aa.ToString(".000") + " " + bb.ToString(".000") + " l\n");
									}
								}
							}
							gra = ByteFunc.addByte(gra, "S\n");
						}
					}
				}
			}
			// Objects 1 to 3 are written last, with the final page count and kids list.
			if(m_obj!=null){
				foreach(PdfObj obj2 in m_obj){
					if(obj2!=null){
						if(obj2.type == PN_Pages){
							objpos[1] = ret.Length;
							objs = ByteFunc.newByte("1 0 obj\n<<\n/Type/Pages\n");
							ss = new string(("/Count " + page + "\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Kids["+kids+"]\n>>\nendobj\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ret = ByteFunc.addByte(ret,objs);
						}else if(obj2.type == PN_Catalog){
							objpos[2] = ret.Length;
							objs = ByteFunc.newByte("2 0 obj\n<<\n/Type/Catalog\n");
							objs = ByteFunc.addByte(objs, "/Pages 1 0 R\n");
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							ret = ByteFunc.addByte(ret,objs);
						}else if(obj2.type == PN_AIFU){
							objpos[3] = ret.Length;
							objs = ByteFunc.newByte("3 0 obj\n<<\n");
							ss = new string(("/Keywords (" + obj2.s1 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Subject (" + obj2.s2 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Title (" + obj2.s3 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Creator (" + obj2.s4 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/Author (" + obj2.s5 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							ss = new string(("/CreationDate (D:" + obj2.s6 + ")\n").ToCharArray());
							objs = ByteFunc.addByte(objs,ss);
							objs = ByteFunc.addByte(objs, "/Producer (Obvalio)\n");
							objs = ByteFunc.addByte(objs, ">>\nendobj\n");
							ret = ByteFunc.addByte(ret,objs);
						}
					}
				}
			}

			// The xref and trailer follow the same rules as in makePDF: /Size objno and offsets
			// left at 0 for unwritten numbers.
			xrpos = ret.Length;
			objs = ByteFunc.newByte("xref\n0 " + objno + "\n");
			objs = ByteFunc.addByte(objs , "0000000000 65535 f \n");
			for(i=1;i<objno;i++){
				ss = new string(("" + objpos[i].ToString("0000000000") + " 00000 n \n").ToCharArray());
				objs = ByteFunc.addByte(objs, ss);
			}
			ss = new string(("trailer\n<</Size " + objno + "\n/Info 3 0 R\n/Root 2 0 R\n>>\n").ToCharArray());
			objs = ByteFunc.addByte(objs, ss);
			ss = new string(("startxref\n" + xrpos + "\n").ToCharArray());
			objs = ByteFunc.addByte(objs, ss);
		
			ret = ByteFunc.addByte(ret,objs);
			ret = ByteFunc.addByte(ret,"%%EOF\n");
			return ret;
        }

		//PDFファイル作成の為の出力ストリーム、各種変数を返す
		//@param	fname		出力ファイル名
		//@return	各種変数
		public makePdfInfo makeBeginPDF(string fname)
		{
			// Opens the output file, writes the header and returns the state that makeObjPdf and
			// makeEndPDF share. The caller then passes every record of m_obj to makeObjPdf in list
			// order and finishes with makeEndPDF. Returns null, without creating the file, when no
			// page record exists.
			PdfObj	obj;
			makePdfInfo mpi = new makePdfInfo();

			obj = this.GetObjByType(PN_Page);
			if(obj == null)return null;
			// As in makePDF, the first page's height is used to flip y for all pages.
			mpi.hh = obj.p2;
			// Numbers 1 to 3 are kept for the objects makeEndPDF writes.
			mpi.objno = 4;
			for(int i=0;i<30000;i++){
				mpi.objpos[i] = 0;
				mpi.contents[i] = 0;
			}
			mpi.page = 0;
			mpi.ci=0;
			mpi.kids = new string("".ToCharArray());
			mpi.ret = this.NewMemory(fname,"%PDF-1.3\n");
			return mpi;
		}

		//指定種別のオブジェクトを出力する
		//@param		mpi		作成中のデータ
		//@param		obj		出力オブジェクト
		public void makeObjPdf(makePdfInfo mpi,PdfObj obj)
		{
			// Serializes one record with the same rules as the body of makePDF's first loop,
			// writing straight to mpi.ret. Everything that must survive between calls (buffers,
			// counters, offsets and the current page) lives in mpi, so records must arrive in list
			// order and each page start before its page end.
			int i;
			int cx;

			if(obj!=null){
				if(obj.type== PN_Page){
					// Reserves the page object's number and clears the per-page buffers, which
					// makes this record required before any page content.
					mpi.pobj = new PdfObj(obj);
					mpi.txt = null;
					mpi.gra = null;
					mpi.tres = "";
					mpi.ires = "";
					mpi.pobj.no = mpi.objno++;
				}else if(obj.type==PN_Font){
					// Font object plus, for any face other than Times-Roman, its CID font and
					// descriptor at the next two numbers. Offsets come from the file stream's
					// current length.
					obj.no = mpi.objno;
					mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
					mpi.objs = ByteFunc.newByte("" + mpi.objno + " 0 obj\n");
					mpi.objno++;
					mpi.objs = ByteFunc.addByte(mpi.objs, "<</Type/Font\n");
					mpi.cmsg = "/Subtype/Type" + obj.p2 + "\n";
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.cmsg = "/Encoding/"+ obj.s2 + "\n";
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.cmsg = "/BaseFont/" + obj.s1 + "\n";
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					if(this.CheckBaseFont(obj.s1)==1){
						mpi.cmsg = "/DescendantFonts [ " + mpi.objno + " 0 R ]\n";
						mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					}
					mpi.objs = ByteFunc.addByte(mpi.objs, ">>\nendobj\n");
					this.WriteMemory(mpi.ret,mpi.objs);
					if(this.CheckBaseFont(obj.s1)==1){
						mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
						mpi.objs = this.GetBaseFont(mpi.objno++,obj.s1,obj.s2,obj.p2);
						this.WriteMemory(mpi.ret, mpi.objs);
						mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
						mpi.objs = this.GetFontName(mpi.objno++,obj.s1,obj.s2,obj.p2);
						this.WriteMemory(mpi.ret, mpi.objs);
					}
					mpi.cmsg = "/F" + obj.p1 + " " + obj.no + " 0 R\n";
					mpi.tres += mpi.cmsg; 
				}else if(obj.type== PN_Texts){
					// ofs and ofno remember the last size and font, so Tf is written only when
					// either changes or the page's text buffer is new.
					if(mpi.txt==null){
						mpi.cmsg = "/F" + obj.p5 + " " + this.FloatString(obj.p6 * A4w, m_npw,".000") + " Tf\n";
						mpi.txt = ByteFunc.newByte(mpi.cmsg);
						mpi.ofs = obj.p6;
						mpi.ofno = obj.p5;
					}else{
						if(mpi.ofs != obj.p6 || mpi.ofno != obj.p5){
							mpi.cmsg = "/F" + obj.p5 + " " + this.FloatString(obj.p6 * A4w, m_npw,".000") + " Tf\n";
							mpi.txt = ByteFunc.addByte(mpi.txt, mpi.cmsg);
							mpi.ofs = obj.p6;
							mpi.ofno = obj.p5;
						}
					}
					mpi.cmsg = obj.s1 + this.FloatString(obj.p1 * A4w, m_npw,".000") + " " + this.FloatString((int)(mpi.hh - obj.p2 - obj.p6) * A4w, m_npw,".000") + " Tm\n";
					mpi.txt = ByteFunc.addByte(mpi.txt, mpi.cmsg);
					if(obj.rgb != null){
						mpi.txt = ByteFunc.addByte(mpi.txt, obj.rgb[0].r.ToString(".0")+" " + obj.rgb[0].g.ToString(".0") + " " + obj.rgb[0].b.ToString(".0") +" rg\n");
					}
					mpi.txt = ByteFunc.addByte(mpi.txt, "(");
					mpi.txt = ByteFunc.addByte(mpi.txt, obj.dat);
					mpi.txt = ByteFunc.addByte(mpi.txt, ")Tj\n");
					// The trailing space stops /F1 from matching an entry for /F10.
					if(mpi.tres.IndexOf("/F" + obj.p5 + " ") < 0){
						mpi.tres += this.FindFontResouce(obj.p5);
					}
				}else if(obj.type== PN_Box){
					if(mpi.txt==null){
						mpi.cmsg = "/F" + obj.p5 + " " + this.FloatString(obj.p6 * A4w, m_npw,".000") + " Tf\n";
						mpi.txt = ByteFunc.newByte(mpi.cmsg);
						mpi.ofs = obj.p6;
						mpi.ofno = obj.p5;
					}else{
						if(mpi.ofs != obj.p6 || mpi.ofno != obj.p5){
							mpi.cmsg = "/F" + obj.p5 + " " + this.FloatString(obj.p6 * A4w, m_npw,".000") + " Tf\n";
							mpi.txt = ByteFunc.addByte(mpi.txt, mpi.cmsg);
							mpi.ofs = obj.p6;
							mpi.ofno = obj.p5;
						}
					}
					mpi.cmsg = "1 0 0 1 " + this.FloatString(obj.p1 * A4w, m_npw,".000") + " " + this.FloatString((int)(mpi.hh - obj.p2 - obj.p6) * A4w, m_npw,".000") + " Tm\n";
					mpi.txt = ByteFunc.addByte(mpi.txt, mpi.cmsg);
					mpi.txt = ByteFunc.addByte(mpi.txt, "(");
					mpi.txt = ByteFunc.addByte(mpi.txt, obj.dat);
					mpi.txt = ByteFunc.addByte(mpi.txt, ")Tj\n");
					if(mpi.tres.IndexOf("/F" + obj.p5 + " ") < 0){
						mpi.tres += this.FindFontResouce(obj.p5);
					}
				}else if(obj.type== PN_IMG){
					// Written straight away as an XObject and named in the page's image resources.
					mpi.cmsg = "/I" + obj.p4 +" " + mpi.objno + " 0 R\n";
					mpi.ires += mpi.cmsg;
					mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
					obj.no = mpi.objno;
					mpi.cmsg = ""+ mpi.objno + " 0 obj\n";
					mpi.cmsg+="<</Type/XObject\n";
					mpi.cmsg+="/Subtype/Image\n";
					mpi.cmsg += "/Width " + obj.p1 + "\n";
					mpi.cmsg += "/Height " + obj.p2 + "\n";
					mpi.cmsg += "/BitsPerComponent 1\n";
					mpi.cmsg += "/ColorSpace/DeviceGray\n";
					mpi.cmsg += "/Filter[/CCITTFaxDecode]\n";
					mpi.cmsg += "/DecodeParms[<</Columns " + obj.p1 + "/Rows " + obj.p2 + "/K -1>>]\n";
					mpi.cmsg += "/Length " + obj.p3 + "\n>>\nstream\n";
					this.WriteMemory(mpi.ret, mpi.cmsg);
					this.WriteMemory(mpi.ret, obj.dat);
					this.WriteMemory(mpi.ret, "endstream\nendobj\n");
					mpi.objno++;
				}else if(obj.type== PN_Images){
					// A separate content stream per image placement, added to the current page's
					// contents ahead of the text and graphics streams flushed at page end.
					mpi.objs = ByteFunc.newByte("q\n");
					mpi.cmsg = "" + obj.p3 * A4w / m_npw + " 0 0 "+obj.p4*A4w/m_npw + " " + (obj.p1*A4w/m_npw) + " " + ((mpi.hh - obj.p2 - obj.p4) * A4w / m_npw) + " cm\n";
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.cmsg = "/I" + obj.p6 + " Do\n";
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.objs = ByteFunc.addByte(mpi.objs, "Q\n");
					mpi.objlen = mpi.objs.Length;
					mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
					mpi.contents[mpi.ci++] = mpi.objno;
					mpi.cmsg = ""+ mpi.objno + " 0 obj\n<<\n/Length "+mpi.objlen +"\n>>\n";
					mpi.cmsg += "stream\n";
					this.WriteMemory(mpi.ret, mpi.cmsg);
					this.WriteMemory(mpi.ret, mpi.objs);
					this.WriteMemory(mpi.ret, "endstream\nendobj\n");
					mpi.objno++;
				}else if(obj.type== PN_EPage){
					// Page end: flushes text and graphics streams, then writes the resources and
					// the page object, and clears the content list.
					if(mpi.txt!=null){
						mpi.objs = ByteFunc.newByte("BT\n");
						mpi.objs = ByteFunc.addByte(mpi.objs, mpi.txt);
						mpi.objs = ByteFunc.addByte(mpi.objs, "ET\n");
						mpi.objlen = mpi.objs.Length;
						mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
						mpi.contents[mpi.ci++] = mpi.objno;
						mpi.cmsg = ""+ mpi.objno + " 0 obj\n<<\n/Length "+mpi.objlen +"\n>>\n";
						mpi.cmsg += "stream\n";
						this.WriteMemory(mpi.ret, mpi.cmsg);
						this.WriteMemory(mpi.ret, mpi.objs);
						this.WriteMemory(mpi.ret, "endstream\nendobj\n");
						mpi.objno++;
					}
					if(mpi.gra!=null){
						mpi.objlen = mpi.gra.Length;
						mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
						mpi.contents[mpi.ci++] = mpi.objno;
						mpi.cmsg = ""+ mpi.objno + " 0 obj\n<<\n/Length "+mpi.objlen +"\n>>\n";
						mpi.cmsg += "stream\n";
						this.WriteMemory(mpi.ret, mpi.cmsg);
						this.WriteMemory(mpi.ret, mpi.gra);
						this.WriteMemory(mpi.ret, "endstream\nendobj\n");
						mpi.objno++;
					}
					//リソース
					mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
					mpi.resouceno = mpi.objno;
					mpi.cmsg = ""+ mpi.objno + " 0 obj\n";
					mpi.objno++;
					mpi.objs = ByteFunc.newByte(mpi.cmsg);
					mpi.objs = ByteFunc.addByte(mpi.objs, "<</ProcSet[/PDF");
					if(mpi.ires != ""){
						mpi.objs = ByteFunc.addByte(mpi.objs, " /ImageB /ImageC /ImageI ");
					}
					if(!mpi.tres.Equals("")){
						mpi.objs = ByteFunc.addByte(mpi.objs, "/Text");
					}
					mpi.objs = ByteFunc.addByte(mpi.objs, "]\n");
					if(!mpi.tres.Equals("")){
						mpi.objs = ByteFunc.addByte(mpi.objs, "/Font<<\n");
						mpi.objs = ByteFunc.addByte(mpi.objs, mpi.tres);
						mpi.objs = ByteFunc.addByte(mpi.objs, ">>\n");
					}
					if(!mpi.ires.Equals("")){
						mpi.objs = ByteFunc.addByte(mpi.objs, "/XObject<<\n");
						mpi.objs = ByteFunc.addByte(mpi.objs, mpi.ires);
						mpi.objs = ByteFunc.addByte(mpi.objs, ">>\n");
					}
					mpi.objs = ByteFunc.addByte(mpi.objs, ">>\nendobj\n");
					this.WriteMemory(mpi.ret, mpi.objs);
					//ページ
					mpi.objs = null;
					// The page object goes at the number reserved by the page-start record.
					mpi.objpos[mpi.pobj.no] = (int)mpi.ret.Length;
					mpi.cmsg = new string(("" + mpi.pobj.no + " 0 R ").ToCharArray());
					mpi.kids += mpi.cmsg;
					mpi.page++;
					mpi.cmsg = new string(("" + mpi.pobj.no + " 0 obj\n<<\n/Type/Page\n").ToCharArray());
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.objs = ByteFunc.addByte(mpi.objs, "/Parent 1 0 R\n");
					mpi.cmsg = new string(("/Resources " + mpi.resouceno + " 0 R\n").ToCharArray());
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.cmsg = new string(("/MediaBox[0 0 " + A4w + " " + A4h + "]\n").ToCharArray());
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.cmsg = new string("/Contents[".ToCharArray());
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					for(i=0;i<mpi.ci;i++){
						mpi.cmsg = new string(("" + mpi.contents[i] + " 0 R ").ToCharArray());
						mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					}
					mpi.cmsg = new string("]\n>>\nendobj\n".ToCharArray());
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					this.WriteMemory(mpi.ret, mpi.objs);
					mpi.ci = 0;
				}else if(obj.type== PN_JPEG){
					mpi.cmsg = "/I" + obj.p4 +" " + mpi.objno + " 0 R\n";
					mpi.ires += mpi.cmsg;
					mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
					obj.no = mpi.objno;
					mpi.cmsg = ""+ mpi.objno + " 0 obj\n";
					mpi.cmsg+="<</Type/XObject\n";
					mpi.cmsg+="/Subtype/Image\n";
					mpi.cmsg += "/Width " + obj.p1 + "\n";
					mpi.cmsg += "/Height " + obj.p2 + "\n";
					mpi.cmsg += "/BitsPerComponent 8\n";
					mpi.cmsg += "/Filter /DCTDecode\n";
					if(obj.p5==1){
						mpi.cmsg += "/ColorSpace/DeviceGray\n";
					}else{
						mpi.cmsg += "/ColorSpace/DeviceRGB\n";
					}
					mpi.cmsg += "/Length " + obj.p3 + "\n>>\nstream\n";
					this.WriteMemory(mpi.ret, mpi.cmsg);
					this.WriteMemory(mpi.ret, obj.dat);
					this.WriteMemory(mpi.ret, "endstream\nendobj\n");
					mpi.objno++;
				}else if(obj.type== PN_Jpeg){
					// Same placement stream as for CCITT images, referring to the JPEG's /I name.
					mpi.objs = ByteFunc.newByte("q\n");
					mpi.cmsg = "" + obj.p3 * A4w / m_npw + " 0 0 "+obj.p4*A4w/m_npw + " " + (obj.p1*A4w/m_npw) + " " + ((mpi.hh - obj.p2 - obj.p4) * A4w / m_npw) + " cm\n";
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.cmsg = "/I" + obj.p6 + " Do\n";
					mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
					mpi.objs = ByteFunc.addByte(mpi.objs, "Q\n");
					mpi.objlen = mpi.objs.Length;
					mpi.objpos[mpi.objno] = (int)mpi.ret.Length;
					mpi.contents[mpi.ci++] = mpi.objno;
					mpi.cmsg = ""+ mpi.objno + " 0 obj\n<<\n/Length "+mpi.objlen +"\n>>\n";
					mpi.cmsg += "stream\n";
					this.WriteMemory(mpi.ret, mpi.cmsg);
					this.WriteMemory(mpi.ret, mpi.objs);
					this.WriteMemory(mpi.ret, "endstream\n");
					this.WriteMemory(mpi.ret, "endobj\n");
					mpi.objno++;
				}else if(obj.type== PN_Rectangle){
					// Rectangle with fill and stroke. Values use integer arithmetic before being
					// written.
					mpi.gra = ByteFunc.addByte(mpi.gra, "" + obj.p5 * A4w / m_npw + " w\n");
					mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[0].r.ToString(".0")+" " + obj.rgb[0].g.ToString(".0") + " " + obj.rgb[0].b.ToString(".0") +" RG\n");
					mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[1].r.ToString(".0")+" " + obj.rgb[1].g.ToString(".0") + " " + obj.rgb[1].b.ToString(".0") +" rg\n");
					mpi.gra = ByteFunc.addByte(mpi.gra, "" + obj.p1 * A4w / m_npw + " " + (mpi.hh - obj.p2 - obj.p4) * A4w / m_npw + " " + obj.p3 * A4w / m_npw + " " + obj.p4 * A4w / m_npw + " re\n");
					mpi.gra = ByteFunc.addByte(mpi.gra, "B\n");
				}else if(obj.type== PN_Line){
					mpi.gra = ByteFunc.addByte(mpi.gra, "" + obj.p1 * A4w / m_npw + " w\n");
					if(obj.rgb != null){
						mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[0].r.ToString(".0")+" " + obj.rgb[0].g.ToString(".0") + " " + obj.rgb[0].b.ToString(".0") +" RG\n");
					}
					for(i=0;i<obj.pos.Length;i++){
						if(i==0){
							mpi.gra = ByteFunc.addByte(mpi.gra, "" + obj.pos[i][0] * A4w / m_npw + " " + (mpi.hh - obj.pos[i][1]) * A4w / m_npw + " m\n");
						}else{
							mpi.gra = ByteFunc.addByte(mpi.gra, "" + obj.pos[i][0] * A4w / m_npw + " " + (mpi.hh - obj.pos[i][1]) * A4w / m_npw + " l\n");
						}
					}
					mpi.gra = ByteFunc.addByte(mpi.gra, "S\n");
				}else if(obj.type== PN_Arc){
					mpi.gra = ByteFunc.addByte(mpi.gra, "" + obj.p1 * A4w / m_npw + " w\n");
					mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[0].r.ToString(".0") + " " + obj.rgb[0].g.ToString(".0") + " " + obj.rgb[0].b.ToString(".0") +" RG\n");
					for(i=0;i<obj.pos.Length;i++){
						if(i==0){
							mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
						}else{
							mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
						}
					}
					mpi.gra = ByteFunc.addByte(mpi.gra, "s\n");
				}else if(obj.type== PN_SLine){
					// Same fill rules as makePDF: p2 0 outlines everything in the line colour, and
					// any other p2 restrokes only from the second point.
					mpi.gra = ByteFunc.addByte(mpi.gra, "" + obj.p1 * A4w / m_npw + " w\n");
					mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[1].r.ToString(".0")+" " + obj.rgb[1].g.ToString(".0") + " " + obj.rgb[1].b.ToString(".0") +" rg\n");
					if(obj.p2==0){
						//円は線の色で囲む
						mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[0].r.ToString(".0")+" " + obj.rgb[0].g.ToString(".0") + " " + obj.rgb[0].b.ToString(".0") +" RG\n");
						for(i=0;i<obj.pos.Length;i++){
							if(i==0){
								mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
							}else{
								mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
							}
						}
						mpi.gra = ByteFunc.addByte(mpi.gra, "b\n");
					}else{
						//塗りつぶし後、始点を除いて線を引く
						mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[1].r.ToString(".0")+" " + obj.rgb[1].g.ToString(".0") + " " + obj.rgb[1].b.ToString(".0") +" RG\n");
						for(i=0;i<obj.pos.Length;i++){
							if(i==0){
								mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
							}else{
								mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
							}
						}
						mpi.gra = ByteFunc.addByte(mpi.gra, "b\n");
						mpi.gra = ByteFunc.addByte(mpi.gra, obj.rgb[0].r.ToString(".0")+" " + obj.rgb[0].g.ToString(".0") + " " + obj.rgb[0].b.ToString(".0") +" RG\n");
						for(i=1;i<obj.pos.Length;i++){
							if(i==1){
								mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " m\n");
							}else{
								mpi.gra = ByteFunc.addByte(mpi.gra, (obj.pos[i][0] * A4w / m_npw).ToString("0.00") + " " + ((mpi.hh - obj.pos[i][1]) * A4w / m_npw).ToString("0.00") + " l\n");
							}
						}
						mpi.gra = ByteFunc.addByte(mpi.gra, "S\n");
					}
				}else if(obj.type== PN_RB){
					// Bitmap strokes use the record's width only when they are the page's first
					// graphics.
					if(mpi.gra == null){
						float aa = obj.p1;
						aa = aa * A4w / m_npw;
						mpi.gra = ByteFunc.newByte("" + aa.ToString(".000") + " w\n");
					}
					for(i=0;i<obj.xy[1];i++){
						for(cx=0;cx<obj.xy[0];cx++){
							if(mpi.bf.bmh_qus(obj.dat,i*obj.xy[0]+cx)==1){
								float aa = obj.xy[2] + cx * obj.xy[4] / obj.xy[0];
								aa = aa * A4w / m_npw;
								float bb = mpi.hh - obj.xy[3] - i * obj.xy[5] / obj.xy[1] - 5;
								bb = bb * A4w / m_npw;
								mpi.gra = ByteFunc.addByte(mpi.gra, "" + aa.ToString(".000") + " " + bb.ToString(".000") + " m\n");
								aa = obj.xy[2] + cx * obj.xy[4] / obj.xy[0] + 1;
								aa = aa * A4w / m_npw;
								bb = mpi.hh - obj.xy[3] - i * obj.xy[5] / obj.xy[1] - 5;
								bb = bb * A4w / m_npw;
								mpi.gra = ByteFunc.addByte(mpi.gra, "" + aa.ToString(".000") + " " + bb.ToString(".000") + " l\n");
							}
						}
					}
					mpi.gra = ByteFunc.addByte(mpi.gra, "S\n");
				}
			}
		}

		//出力ストリームをヘッダ情報等を出力し終了する
		//@param		mpi		作成中のデータ
		public void makeEndPDF(PdfFile.makePdfInfo mpi)
		{
			// Writes the Pages, Catalog and Info objects, the xref table, the trailer and the end
			// marker, then closes the file. mpi.ret cannot be written after this call.
			PdfObj obj=null;
			if(m_obj!=null){
				foreach(PdfObj obj2 in m_obj){
					obj = obj2;
					if(obj!=null){
						if(obj.type == PN_Pages){
							// Page count and kids come from the page ends that makeObjPdf has
							// processed.
							mpi.objpos[1] = (int)mpi.ret.Length;
							mpi.objs = ByteFunc.newByte("1 0 obj\n<<\n/Type/Pages\n");
							mpi.cmsg = new string(("/Count " + mpi.page + "\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							mpi.cmsg = new string(("/Kids["+mpi.kids+"]\n>>\nendobj\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							this.WriteMemory(mpi.ret,mpi.objs);
						}else if(obj.type == PN_Catalog){
							mpi.objpos[2] = (int)mpi.ret.Length;
							mpi.objs = ByteFunc.newByte("2 0 obj\n<<\n/Type/Catalog\n");
							mpi.objs = ByteFunc.addByte(mpi.objs, "/Pages 1 0 R\n");
							mpi.objs = ByteFunc.addByte(mpi.objs, ">>\nendobj\n");
							this.WriteMemory(mpi.ret,mpi.objs);
						}else if(obj.type == PN_AIFU){
							mpi.objpos[3] = (int)mpi.ret.Length;
							mpi.objs = ByteFunc.newByte("3 0 obj\n<<\n");
							mpi.cmsg = new string(("/Keywords (" + obj.s1 + ")\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							mpi.cmsg = new string(("/Subject (" + obj.s2 + ")\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							mpi.cmsg = new string(("/Title (" + obj.s3 + ")\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							mpi.cmsg = new string(("/Creator (" + obj.s4 + ")\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							mpi.cmsg = new string(("/Author (" + obj.s5 + ")\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							mpi.cmsg = new string(("/CreationDate (D:" + obj.s6 + ")\n").ToCharArray());
							mpi.objs = ByteFunc.addByte(mpi.objs,mpi.cmsg);
							mpi.objs = ByteFunc.addByte(mpi.objs, "/Producer (Obvalio)\n");
							mpi.objs = ByteFunc.addByte(mpi.objs, ">>\nendobj\n");
							this.WriteMemory(mpi.ret,mpi.objs);
						}
					}
				}
			}


			// The xref starts here. Numbers from 1 to objno-1 without an object keep offset 0.
			mpi.xrpos = (int)mpi.ret.Length;
			mpi.objs = ByteFunc.newByte("xref\n0 " + mpi.objno + "\n");
			mpi.objs = ByteFunc.addByte(mpi.objs , "0000000000 65535 f \n");
			for(int i=1;i<mpi.objno;i++){
				mpi.cmsg = new string(("" + mpi.objpos[i].ToString("0000000000") + " 00000 n \n").ToCharArray());
				mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
			}
			mpi.cmsg = new string(("trailer\n<</Size " + mpi.objno + "\n/Info 3 0 R\n/Root 2 0 R\n>>\n").ToCharArray());
			mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
			mpi.cmsg = new string(("startxref\n" + mpi.xrpos + "\n").ToCharArray());
			mpi.objs = ByteFunc.addByte(mpi.objs, mpi.cmsg);
		
			this.WriteMemory(mpi.ret,mpi.objs);
			this.WriteMemory(mpi.ret,"%%EOF\n");
			mpi.ret.Close();
		}

		//指定した識別子のオブジェクトへのポインタを返す
		//@param type		識別子
		//@return			指定したオブジェクト
		public PdfObj GetObjByType(int type)
		{
			// First non-null record of the type, or null. makePDF and makeBeginPDF use it to find
			// the first page's height, and CreatePdfFont uses it to find the shared font resource
			// record.
			PdfObj obj;
			if(m_obj!=null){
				foreach(PdfObj obj2 in m_obj){
					obj = obj2;
					if(obj!=null){
						if(obj.type == type){
							return obj;
						}
					}
				}
			}
			return null;
		}

		//指定したフォントが標準フォントか
		//@param		face	フォント名
		//@return		0=標準フォント　1=この方法で追加するフォント
		public int CheckBaseFont(string face)
		{
			// Only the exact name "Times-Roman" counts as a built-in face; every other name, in
			// any case, gets CID descendant and descriptor objects.
			if(face.Equals("Times-Roman")==true)return 0;

			return 1;
		}

		//リソース情報（埋め込みフォント情報も含む）を作成する
		//@param		objno	リソース番最初の番号
		//@param		face	フォント名
		//@param		enc		文字コード名
		//@param		type	フォントタイプ
		//@return		リソースのバイト情報
		public byte[] GetBaseFont(int objno ,string face ,string enc ,int type)
		{
			// Writes the CID font object at objno. Its /FontDescriptor points at objno+1, which is
			// where makePDF writes GetFontName's object, so the two must stay consecutive.
			string s = new string((""+objno+" 0 obj\n<<\n" + "/Type /Font\n").ToCharArray());
			s+=new string(("/Subtype /CIDFontType2\n".ToCharArray()));
			s+=new string(("/BaseFont /" + face + "\n").ToCharArray());
			s+=new string(("/WinCharSet 128\n").ToCharArray());
			s+=new string(("/FontDescriptor "+(objno+1)+" 0 R\n").ToCharArray());
			s+=new string(("/CIDSystemInfo\n".ToCharArray()));
			s+=new string(("<<\n".ToCharArray()));
			s+=new string(("/Registry(Adobe)\n/Ordering(Japan1)\n".ToCharArray()));
			// /DW 1000 is the default width, and the /W entries set CIDs 231 to 389 and CID 631 to
			// width 500.
			s+=new string(("/Supplement 2\n>>\n/DW 1000\n/W [\n".ToCharArray()));
			s+= "231 389 500\n";
			s+=	"631 631 500\n";
			s+= "]\n>>\n";
			s+=new string(("endobj\n".ToCharArray()));
			// Encoded in code page 932 like the other object text.
			return System.Text.Encoding.GetEncoding(932).GetBytes(s);
		}

		//出力するフォントのフォントオブジェクト作成
		//@param		objno	フォント情報に使用するOBJ番号
		//@param		face	フォント名
		//@param		enc		文字コード名
		//@param		type	フォントタイプ
		//@return		フォントオブジェクトのバイト情報
		public byte[] GetFontName(int objno ,string face ,string enc ,int type)
		{
			// Writes a font descriptor with fixed metrics and bounding box for the named face, for
			// use at the number GetBaseFont points to.
			string s = new string((""+objno+" 0 obj\n<<\n").ToCharArray());
			s+=new string(("/Type /FontDescriptor\n".ToCharArray()));

			s+=new string(("/FontName /" + face + "\n").ToCharArray());
			s+=new string(("/Flags 7\n/FontBBox [ -100 -141 1100 1000 ]\n".ToCharArray()));
			s+=new string(("/MissingWidth 500\n/StemV 91\n/StemH 91\n".ToCharArray()));
			s+=new string(("/ItalicAngle 0\n/CapHeight 859\n/XHeight 430\n".ToCharArray()));
			s+=new string(("/Ascent 859\n/Descent -141\n/Leading 0\n".ToCharArray()));
			s+=new string(("/MaxWidth 1000\n/AvgWidth 500\n/Style\n".ToCharArray()));
			s+=new string(("<< /Panose <000000400000000000000000> >>\n".ToCharArray()));
			s+=new string((">>\nendobj\n".ToCharArray()));
			return System.Text.Encoding.GetEncoding(932).GetBytes(s);
		}

		//指定したフォント番号の定義を返す
		//@param		fno		フォント番号
		//@return
		public string FindFontResouce(int fno)
		{
			// Returns "/F<n> <obj> 0 R" for the font record with index fno, or "" when none
			// exists. It reads obj.no, which the serializers overwrite with the output number when
			// they reach the font record, so the entry is right only for fonts already written.
			PdfObj obj;
			string ss="";
			if(m_obj!=null){
				foreach(PdfObj obj2 in m_obj){
					obj = obj2;
					if(obj!=null){
						if(obj.type==PN_Font){
							if(obj.p1 == fno){
								ss = new string(("/F"+obj.p1 + " " + obj.no + " 0 R\n").ToCharArray());
								return ss;
							}
						}
					}
				}
			}
			return ss;
		}

		//外字IDから該当フォントデータを取り出す
		//@param	gss		外字データ
		//@param	gss1	外字の番号の対応表
		//@param	id		外字ID
		//@param	font	フォントサイズ
		//@param	osize	戻り値の長さ
		//@return	戻り値
		public byte[] PnGetGaiji(byte[] gss,byte[] gss1,int id ,int font,int[] osize)
		{
			// Looks up glyph id in the index table gss1 and returns the bitmap bytes for it from
			// gss, or null when either table is null or the id is absent.
			if ( gss == null || gss1 == null ) return null;

			string ss;
			// One glyph is font*font bits, so at 32 it is 128 bytes.
			byte[] mji = new byte[font*font/8];

			int i=0;
			int maxno;
			int sp=-1;
		
			// The table starts with a 16-bit entry count. Entry i is 6 bytes from offset 2: a
			// 4-character decimal id, then a 16-bit glyph number at 6i+6.
			maxno = ByteFunc.SubShort(gss1,0);
			for(i=0;i<maxno;i++){
				ss = ByteFunc.SubString(gss1,6*i+2,4);
				// Convert.ToInt32 throws when the 4 characters are not a number.
				if(System.Convert.ToInt32(ss)==id){
					sp = ByteFunc.SubShort(gss1,6*i+6);
					// Setting i to maxno ends the search at the first match.
					i = maxno;
				}
			}
			if(sp==-1){
				return null;
			}

			// Glyph numbers start at 1. Example: at size 32, glyph 3 is bytes 256 to 383 of gss.
			for(i=0;i<((font*font)/8);i++){
				mji[i] = gss[(sp-1)*(font*font/8)+i];
			}
			// Reports the length through the one-element out array.
			osize[0] = (font*font/8);
			return mji;
		}

		//段落番号を表示する
		//@param	dan		段落レベル
		//@param	li		該当行
		//@param	xfont	位置タイプ
		//@param	hh		表示縦位置
		//@param	fh		縦幅
		//@param	font	フォント番号
		public void DrawDanraku(int dan , int li , int xfont ,int hh ,int fh ,int font)
		{
			// Prints a line number at the given y for every tenth line counted from startdany.
			// Example: startdany 300, fh 50 and hh 750 give (750-300+50)/50 = 10, so "10" is
			// printed.
			if(nodan>-1){
				// Integer division makes every y inside the same fh band count as the same line.
				if(((hh-startdany+fh)/fh)%10==0){
					string ss = ((hh-startdany+fh)/fh).ToString();
					if(nodan==0){
						this.ShowPdfTextBox(ss,1030,hh,0,0,"left","",font,32);
					}else if(nodan==1){
						this.ShowPdfTextBox(ss,1850,hh,0,0,"left","",font,32);
					}
				}
			}

		}

		//外字IDから該当フォントデータを取り出す
		//@param	gss		外字データ
		//@param	gss1	外字の番号の対応表
		//@param	id		外字ID
		//@param	font	フォントサイズ
		//@param	osize	戻り値の長さ
		//@return	戻り値
		public byte[] GetGaiji(byte[] gss,byte[] gss1,int id ,int font,int[] osize)
		{
			// Same lookup as PnGetGaiji: a 16-bit count, 6-byte entries holding a 4-digit id and a
			// 1-based glyph number, and font*font/8 bytes per glyph.
			if ( gss == null || gss1 == null ) return null;
			string ss;
			byte[] mji = new byte[font*font/8];

			int i=0;
			int maxno;
			int sp=-1;
		
			maxno = ByteFunc.SubShort(gss1,0);
			for(i=0;i<maxno;i++){
				ss = ByteFunc.SubString(gss1,6*i+2,4);
				if(System.Convert.ToInt32(ss)==id){
					sp = ByteFunc.SubShort(gss1,6*i+6);
					i = maxno;
				}
			}
			if(sp==-1){
				return null;
			}

			for(i=0;i<((font*font)/8);i++){
				mji[i] = gss[(sp-1)*(font*font/8)+i];
			}
			osize[0] = (font*font/8);
			return mji;
		}

		//指定したテキスト情報をタグに従ってページに配置する
		//@param	font		フォント番号
		//@param	scc			テキストデータ
		//@param	sp			読み込み開始位置
		//@param	ep			読み込み終了位置
		//@param	spos		読み込み開始位置
		//@param	x			横位置
		//@param	y			縦位置
		//@param	w			横幅
		//@param	h			縦幅
		//@param	fs			フォントサイズ
		//@param	fh			縦方向の幅
		//@param	crb			<br>タグで改行されるか
		//@param	gkan		行間
		//@param	stat		表示モード
		//@param	gss			外字フォント
		//@param	gss1		外字IDテーブル
		//@param	xfont		ルビフォントサイズ
		//@return	表示した行数	
		public int DrawLayPdf(int font,byte[] scc,int sp , int ep, int spos,int x,int y,int w,int h,int fs,int fh,int crb,int gkan,int stat,byte[] gss,byte[] gss1 ,int xfont)
		{
			// Lays out bytes sp to ep of scc as tagged text, from (x,y) within w by h. Characters
			// collect in wc1 and are flushed as one text box at each line break, wrap, or tag that
			// changes style. Returns jp, the number of line advances since the last automatic page
			// break.
			byte[] monji;
			byte[] tag;			//タグ文字列
			byte[] ent;			//実体参照文字列
			byte[] wc1;			//出力待ち文字列
			byte[] han;			//半角変換文字列
			// A null text draws nothing and returns 0.
			if(scc == null)return 0;

			int	l;
			int i;
			int	jp;				//行番号
			int	j;				//行内の文字数
			int hs;				//タグ読み込み中
			int tag_flg;		//実体参照読み込み中
			int entlen;			//実体参照の長さ
			int jp_flg;			//全角文字の２バイト目なら１
			int hh_flg;			//半角起動中
			int	indent;			//行内の表示位置
			int	cnt;			//表示停止
			int	dan = 0;		//段落番号の表示位置
			byte[] dss;

			// dan is chosen from two fixed x positions and passed on to DrawDanraku.
			if(pver == 0){
				if(x == 200){
					dan = 1;
				}else if(x == 1100){
					dan = 2;
				}
			}
			// A font size of 0 falls back to the full box height.
			if(fs==0)fs = h;
			// ep 0 means read to the end of scc, and an empty or reversed range returns 0.
			if(ep==0){
				l = scc.Length - sp;
			}else{
				l = ep - sp;
			}
			if(l<1)return 0;
			monji = ByteFunc.SubByte(scc,sp,l);
			tag = null;
			wc1 = null;
			han = null;
			ent = null;
			tag_flg = 0;
			entlen = 0;
			hs = 0;
			jp = 0;
			j = 0;
			hh_flg = 0;
			indent = 0;
			jp_flg = -1;
			cnt = 0;

			// The loop also stops once cnt is set by running out of height.
			for(i=0;i<monji.Length && cnt==0;i++){
				// Carriage returns are skipped entirely, but still update the double-byte tracking
				// at the end of the loop body.
				if(monji[i] != '\x0d'){
					// A line feed flushes the pending run, draws its underline if active, prints
					// the paragraph number, then moves to the next line at indent 0.
					if(monji[i] == '\n'){
						if(wc1!=null){
							// Runs are placed at y plus jp times (fs+gkan), so gkan is the extra
							// gap between lines.
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
							if(u==1){
								this.ShowPdfDrawBox(x+indent,y+jp*(fs+gkan)+fs+4,j*fs/2,0,2);
							}
						}
						this.DrawDanraku(dan,jp,xfont,y+jp*(fs+gkan),fh,font);
						wc1 = null;
						jp++;			//改行
						j = 0;
						indent = 0;
						if((stat & ByteFunc.DLT_AUTOP)==ByteFunc.DLT_AUTOP){
							if(y + jp * fh > 2670){
								this.EndPdfPage();
								this.BeginPdfPage(2100,2970);
								y = 200;
								jp = 0;
								if(this.m_chpn != ""){
									dss = su.ConvJab(this.m_chpn, su.CJ_SJIS_EUC);
									this.ShowPdfTextBox(dss,1600,50,0,0,"left","",font,32);
								}
							}
						}else{
							// Without automatic paging, layout stops when the next line's bottom
							// would pass h.
							if((jp+1)*(fs+gkan)>h){
								cnt=1;				// stop
							}
						}
					}else if(monji[i]=='<' && jp_flg < 1){
						hs = 1;
						tag = null;
					}else if(monji[i]=='>' && jp_flg < 1){
						hs = 0;
						// <br> breaks the line only when bit 0x1 of stat is clear; otherwise it is
						// ignored.
						if(ByteFunc.Stricmp(tag,"br")==0){
							if(!((stat & 0x1)==0x1)){
								if(wc1!=null){
									this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
									if(u==1){
										this.ShowPdfDrawBox(x+indent,y+jp*(fs+gkan)+fs+4,j*fs/2,0,2);
									}
									wc1 = null;
								}
								this.DrawDanraku(dan,jp,xfont,y+jp*(fs+gkan),fh,font);
								jp++;			//改行
								j = 0;
								indent = 0;
								if((stat & ByteFunc.DLT_AUTOP)==ByteFunc.DLT_AUTOP){
									if(y + jp * fh > 2670){
										wc1 = null;
										this.EndPdfPage();
										this.BeginPdfPage(2100,2970);
										y = 200;
										jp = 0;
										if(this.m_chpn != ""){
											dss = su.ConvJab(this.m_chpn, su.CJ_SJIS_EUC);
											this.ShowPdfTextBox(dss,1600,50,0,0,"left","",font,32);
										}
									}
								}else{
									if((jp+1)*(fs+gkan)>h){
										cnt=1;				// stop
									}
								}
							}
						}else if(ByteFunc.Stricmp(tag,"sb")==0){
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
							wc1 = null;
							indent+=j*fs/2;
							j = 0;
						}else if(ByteFunc.Stricmp(tag,"/sb")==0){
							// </sb> draws the run at three quarters size, lowered by a quarter of
							// fs, as a subscript.
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan)+fs/4,0,0,"left","",font,fs*3/4);
							wc1 = null;
							indent+=j*fs/2;
							j = 0;
						}else if(ByteFunc.Stricmp(tag,"sp")==0){
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
							wc1 = null;
							indent+=j*fs/2;
							j = 0;
						}else if(ByteFunc.Stricmp(tag,"/sp")==0){
							// </sp> draws the run at three quarters size on the normal line
							// position.
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs*3/4);
							wc1 = null;
							indent+=j*fs/2;
							j = 0;
						}else if(ByteFunc.Stricmp(tag,"u")==0){
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
							wc1 = null;
							indent+=j*fs/2;
							j = 0;
							// The underline flag persists in the field, so it also applies to runs
							// in later calls until </u> is seen.
							u = 1;
						}else if(ByteFunc.Stricmp(tag, "/u")==0){
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
							// The closing tag rules the run it closes, fs+4 below the line's top.
							this.ShowPdfDrawBox(x+indent,y+jp*(fs+gkan)+fs+4,j*fs/2,0,2);
							wc1 = null;
							indent+=j*fs/2;
							j = 0;
							u = 0;
						}else if(ByteFunc.Stricmp(tag, "han")==0){
							hh_flg = 1;
							han = null;
						}else if(ByteFunc.Stricmp(tag, "/han")==0){
							// On closing, the collected bytes are converted to Shift-JIS,
							// measured, converted with ToHankaku and back to EUC, and appended. j
							// grows by half the measured length.
							hh_flg = 0;
							if(han!=null){
								string ss = su.ConvJa(han,su.CJ_EUC_SJIS);
								int ww = ByteFunc.GetStringLength(ss);
								j += ww/2;
								ss = this.su.ToHankaku(ss,10);
								ss = su.ConvJa(ss, su.CJ_SJIS_EUC);
								wc1 = ByteFunc.addByte(wc1,ss);
							}
						}else if(ByteFunc.Strncmp(tag,"GAI ",4)==0){
							this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
							wc1 = null;
							indent+=j*fs/2;
							j = 0;
							int[] kk = new int[1];
							int gid = this.su.GetTagValInt(tag, "ID",-1);
							if(gid>-1){
								byte[] gss2 = this.GetGaiji(gss,gss1,gid,32,kk);
								if ( gss2 != null ) {
									this.ShowPdfDrawBmp(gss2,kk[0],32,32,x+indent,y+jp*(fs+gkan),fs,fs,2);
									indent += fs;
								}
							}
						}
						tag = null;
					}else if(monji[i]=='&'){
						tag_flg = 1;
						entlen = 0;
						ent = null;
					}else if(monji[i]==';' && tag_flg == 1){
						byte[] kk = new byte[1];
						if(ByteFunc.Strcmp(ent,"gt")==0){
							kk[0] = 62;
						}else if(ByteFunc.Strcmp(ent,"lt")==0){
							kk[0] = 60;
						}else if(ByteFunc.Strcmp(ent,"amp")==0){
							kk[0] = 38;
						}else if(ByteFunc.Strcmp(ent,"apos")==0){
							kk[0] = 39;
						}else if(ByteFunc.Strcmp(ent,"quot")==0){
							kk[0] = 34;
						}
						wc1 = ByteFunc.addByte(wc1,kk);
						j++;
						tag_flg = 0;
						entlen = 0;
						ent = null;
					}else{ 
						// Text bytes are handled only outside a tag; inside one, they are
						// collected into tag further down.
						if(hs==0){
							// The wrap check runs only on the first byte of a character (jp_flg
							// 0), so a double-byte character is never split across lines. It does
							// not run on the very first byte (jp_flg -1).
							if(jp_flg==0){
								if(tag_flg==0){
									//１文字分入らなければ改行
									if((j+1)*fs + indent*2 >= w*2){
										if(wc1!=null){
											this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
											if(u==1){
												this.ShowPdfDrawBox(x+indent,y+jp*(fs+gkan)+fs+4,j*fs/2,0,2);
											}
											wc1 = null;
										}
										this.DrawDanraku(dan,jp,xfont,y+jp*(fs+gkan),fh,font);
										jp++;			//改行
										j = 0;
										indent = 0;
										if((stat & ByteFunc.DLT_AUTOP)==ByteFunc.DLT_AUTOP){
											if(y + jp * fh > 2670){
												wc1 = null;
												this.EndPdfPage();
												this.BeginPdfPage(2100,2970);
												y = 200;
												jp = 0;
												if(this.m_chpn != ""){
													dss = su.ConvJab(this.m_chpn, su.CJ_SJIS_EUC);
													this.ShowPdfTextBox(dss,1600,50,0,0,"left","",font,32);
												}
											}
										}else{
											if((jp+1)*(fs+gkan)>h){
												cnt=1;				// stop
											}
										}
									}
								}else{
									//長すぎる実体参照はそのまま出力
									if(entlen > 20){
										// An entity name longer than 20 bytes is given up and
										// appended as plain text, without its leading &.
										wc1 = ByteFunc.addByte(wc1,ent);
										j++;
										ent = null;
										entlen = 0;
										tag_flg = 0;
									}else{
										ent = ByteFunc.addByte(ent,monji[i]);
										entlen++;
									}
								}
							}
							// Once layout has stopped, the current byte is not added.
							if(cnt==0){
								if(tag_flg==0){
									if(hh_flg==1){
										han = ByteFunc.addByte(han,monji[i]);
									}else{
										wc1 = ByteFunc.addByte(wc1,monji[i]);
										j++;
									}
								}
							}
						}
						if(hs==1){
							tag = ByteFunc.addByte(tag,monji[i]);
						}
					}
				}
				// jp_flg tracks double-byte characters: a byte above 127 met at a character start
				// marks the next byte as its second byte (1), and that byte resets it to 0.
				if(jp_flg == 0 || jp_flg == -1){
					if(monji[i] > 127){
						jp_flg=1;
					}else{
						jp_flg=0;
					}
				}else if(jp_flg==1){
					jp_flg=0;
				}
			}
			// Flushes the last run, with its underline and paragraph number, since text need not
			// end in a line break.
			if(wc1 != null){
				this.ShowPdfTextBox(wc1,x+indent,y+jp*(fs+gkan),0,0,"left","",font,fs);
				if(u==1){
					this.ShowPdfDrawBox(x+indent,y+jp*(fs+gkan)+fs+4,j*fs/2,0,2);
				}
				this.DrawDanraku(dan,jp,xfont,y+jp*(fs+gkan),fh,font);
			}
			// Counts line advances, not drawn lines, so text that fits on one line returns 0.
			return jp;
		}

		//ストリーム出力中の作成情報
		public class makePdfInfo
		{
			/// <summary>
			/// State carried between makeBeginPDF, makeObjPdf and makeEndPDF, mirroring makePDF's
			/// local variables. ret is the open output file, objpos holds offsets by object number,
			/// and contents holds the current page's stream numbers, each for numbers below 30000.
			/// </summary>
			public string kids;
			public int objno;
			public int objlen;
			public int resouceno;
			public int xrpos;
			public int hh;
			public int ci;
			public int page;
			/// <summary>
			/// Copy of the current page-start record, whose no is the page object's reserved
			/// number.
			/// </summary>
			public PdfObj pobj = null;
			public System.IO.FileStream ret = null;
			public string cmsg = "";
			public string tres = "";
			public string ires = "";
			public byte[] objs = null;
			public byte[] txt = null;
			public byte[] gra = null;
			public int[] objpos = new int[30000];
			public int[] contents = new int[30000];
			/// <summary>
			/// Size and font index of the last text written on the page; -1 for the font means none
			/// yet.
			/// </summary>
			public int ofs = 0;
			public int ofno = -1;
			public ByteFunc bf = new ByteFunc();
		}

	}//pdf file end classs
	#endregion
}
