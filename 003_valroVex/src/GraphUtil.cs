/*
 * Turns XML descriptions into graph layout settings and into a PDF document returned as bytes.
 * GraphTagData reads one graph definition node into its data items, class series and a table of
 * eight location and size defaults; only the entry selected by the graph type and Style is
 * overridden from the XML. CreatePdfFileData reads the environment settings and chooses the
 * PdfFile credentials by comparing a code derived from Sn with the supplied Hk. It then walks
 * every page under /top/Pages and every item under its Items node. Each item is parsed by
 * GetPdfItemParam into a PdfItemParam, and DrawPdfItem dispatches on its Type to one PdfFile
 * drawing call.
 */
using System;
using System.Xml;
using System.Collections;
using quaneTro;
using cyviVo;

namespace valroVex
{
	public class MemInfo
	{
		public int		id;
		public int		upd;
		public string	txt;

		public MemInfo()
		{
			id  = -1;
			upd = 0;
			txt = "";
		}
	}

	public class BinaryInfo
	{
		public int		id;
		public int		upd;
		public string[] dat;

		public BinaryInfo()
		{
			id  = -1;
			upd =  0;
			dat = null;
		}
	}

	public class GraphUtil
	{
		public Profile	m_pfile;
		public string	m_cdn="";
		public string[]	m_cddn;
		public string[]	m_seldvd;
		public string[]	m_idx;
		public XdbServer m_xserver;

//----------------------------------
//	Graph作成
//----------------------------------

		public class GraphItemData
		{
			public string Title	="";
			public string Value	="";
			public string Color	="";

			public GraphItemData(){
			}
		}

		public class ClassSerieInfo
		{
			public string Title	="";
			public string Siki	="";

			public ClassSerieInfo(){
			}
		}
	
		/// <summary>
		/// Settings of one graph read from XML; Style false means vertical and true horizontal, and
		/// xyrwht holds eight LocationSize defaults indexed by GetXYRWHTNo.
		/// </summary>
		public class GraphTagData
		{
			public bool		Style;
			public bool		StackedStyle;
			public int		DataType;
			public string	Node="";
			public string	Name="";
			public ArrayList Childs = new ArrayList();
			public string	Type="";
			public string	Key="";
			public bool		TimeSeries = true;
			public ArrayList ClassSeries = new ArrayList();
			public bool		ByDVD = true;

			/// <summary>
			/// Each instance builds its own list and its own LocationSize objects, so SetXYRWHT
			/// changing an entry affects only this graph.
			/// </summary>
			public ArrayList xyrwht = new ArrayList();

			public bool		Base	=true;
			public string	BaseKey	="";
			public string	BaseValue="";
			public string	DataKey	="";
			public ArrayList Datas	=new ArrayList();

			/// <summary>
			/// Position X, Y, radius R and size Width, Height, Tall; among the defaults, only the
			/// arc entry sets R and only the 3D bar entry sets Tall.
			/// </summary>
			public class LocationSize{
				public int	X;
				public int	Y;
				public int	R;
				public int	Width;
				public int	Height;
				public int	Tall;

				public LocationSize(int x, int y, int r, int w, int h, int t){
					X		= x;
					Y		= y;
					R		= r;
					Width	= w;	// 横
					Height	= h;	// 縦
					Tall	= t;	// 高さ
				}
			}

			public GraphTagData(){

				// The order of these eight entries must match the indexes 0 to 7 returned by
				// GetXYRWHTNo; inserting or reordering one breaks every lookup.
				xyrwht.Add(new LocationSize(400, 2200,    0, 1200, 1600, 0));	// BarGraph Style=false
				xyrwht.Add(new LocationSize(500,  400,    0, 1000, 1600, 0));	// BarGraph Style=true
				xyrwht.Add(new LocationSize(1000, 1200,  500,  0,  0, 0));		// Arc & ArcGraph
				xyrwht.Add(new LocationSize(400, 2200,	  0, 1200, 1600, 0));	// Line & LineGraph Style=false
				xyrwht.Add(new LocationSize(500,  700,	  0, 1000, 1400, 0));	// Line & LineGraph Style=true
				xyrwht.Add(new LocationSize(700, 2000,	  0, 1000,  600, 1400));// 3D Bar Style=fasle
				xyrwht.Add(new LocationSize(400, 2200,	  0, 1200, 1600, 0));	// StackedBarGraph Style=false
				xyrwht.Add(new LocationSize(500,  400,    0, 1000, 1600, 0));	// StackedBarGraph Style=true
			}

			public GraphTagData(XmlNode gNode){

				// Same defaults as the parameterless constructor; keep both lists and GetXYRWHTNo
				// in step.
				xyrwht.Add(new LocationSize(400, 2200,    0, 1200, 1600, 0));	// BarGraph Style=false
				xyrwht.Add(new LocationSize(500,  400,    0, 1000, 1600, 0));	// BarGraph Style=true
				xyrwht.Add(new LocationSize(1000, 1200,  500,  0,  0, 0));		// Arc & ArcGraph
				xyrwht.Add(new LocationSize(400, 2200,	  0, 1200, 1600, 0));	// Line & LineGraph Style=false
				xyrwht.Add(new LocationSize(500,  700,	  0, 1000, 1400, 0));	// Line & LineGraph Style=true
				xyrwht.Add(new LocationSize(700, 2000,	  0, 1000,  600, 1400));// 3D Bar Style=fasle
				xyrwht.Add(new LocationSize(400, 2200,	  0, 1200, 1600, 0));	// StackedBarGraph Style=false
				xyrwht.Add(new LocationSize(500,  400,    0, 1000, 1600, 0));	// StackedBarGraph Style=true

				this.Node	= XmlUtil.GetInnerText(gNode, "Node", "");
				this.Name	= XmlUtil.GetInnerText(gNode, "Name", "");
				this.Type	= XmlUtil.GetInnerText(gNode, "Type", "");
				// A missing Style counts as Vertical, but any other text, including a misspelling,
				// makes the graph horizontal.
				string sty	= XmlUtil.GetInnerText(gNode, "Style", "Vertical");
				if ( sty == "Vertical" ){
					this.Style	= false;
				}else {         		// sty = "Horizontal"
					this.Style	= true;
				}
				// StackedStyle is read only for StackedBarGraph and otherwise keeps its default
				// false.
				if ( this.Type == "StackedBarGraph" ){
					this.StackedStyle = XmlUtil.GetInnerBool(gNode, "StackedStyle", false);
				}
				// Must run after Type and Style are set, because they choose which default entry
				// gets overridden; calling it earlier would change the wrong entry.
				this.SetXYRWHT(gNode);

				this.TimeSeries	= XmlUtil.GetInnerBool(gNode, "TimeSeries", true);
				this.ByDVD		= XmlUtil.GetInnerBool(gNode, "ByDvd", true);
				// Each child of ClassSeriess becomes one ClassSerieInfo in document order; without
				// that node ClassSeries stays empty.
				XmlNode CSN		= gNode.SelectSingleNode("ClassSeriess");
				if ( CSN != null ){
					for ( int i = 0; i < CSN.ChildNodes.Count; i++ ){
						ClassSerieInfo cs	= new ClassSerieInfo();
						cs.Title	= XmlUtil.GetInnerText(CSN.ChildNodes[i], "Title", "");
						cs.Siki		= XmlUtil.GetInnerText(CSN.ChildNodes[i], "Siki", "");
						this.ClassSeries.Add(cs);
					}
				}
				// When BaseInfo/Base is missing, Base becomes false here, although the field
				// starts as true.
				this.Base			= XmlUtil.GetInnerBool(gNode, "BaseInfo/Base", false);
				this.BaseKey		= XmlUtil.GetInnerText(gNode, "BaseInfo/Key", "");
				this.BaseValue		= XmlUtil.GetInnerText(gNode, "BaseInfo/Value", "");

				// Each child of Datas becomes one GraphItemData whose Title, Value and Color
				// default to empty text.
				XmlNode DSN		= gNode.SelectSingleNode("Datas");
				for ( int i = 0; i < DSN.ChildNodes.Count; i++ ){
					GraphItemData gd	= new GraphItemData();
					gd.Title			= XmlUtil.GetInnerText(DSN.ChildNodes[i], "Title", "");
					gd.Value			= XmlUtil.GetInnerText(DSN.ChildNodes[i], "Value", "");
					gd.Color			= XmlUtil.GetInnerText(DSN.ChildNodes[i], "Color", "");
					this.Datas.Add( gd );
				}
			}

			/// <summary>
			/// Maps a type and this instance's Style to a slot in xyrwht, e.g. LineGraph with Style
			/// true gives 4. Types not listed, such as Arc or Line, fall through to 0, the vertical
			/// bar slot.
			/// </summary>
			public int	GetXYRWHTNo(string type){
				int no = 0;

				if ( type == "BarGraph" ){
					if ( this.Style == false ){
						no = 0;
					}else {
						no = 1;
					}
				}else if ( type == "ArcGraph" ){
					no = 2;
				}else if ( type == "LineGraph" ){
					if ( this.Style == false ){
						no = 3;
					}else {
						no = 4;
					}
				}else if ( type == "3DBarGraph" ){
					no = 5;
				}else if ( type == "StackedBarGraph" ){
					if ( this.Style == false ){
						no = 6;
					}else {
						no = 7;
					}
				}
				return 	no;
			}

			/// <summary>
			/// Overrides the selected default in place, and each missing element keeps its old
			/// value: a BarGraph with Style false and only Location/X set to 600 ends as 600, 2200,
			/// 0, 1200, 1600, 0.
			/// </summary>
			public void	SetXYRWHT(XmlNode gNode){
				int		no	= GetXYRWHTNo(this.Type);
				LocationSize ls = (LocationSize)xyrwht[no];

				ls.X		= XmlUtil.GetInnerInt(gNode, "Location/X", ls.X);
				ls.Y		= XmlUtil.GetInnerInt(gNode, "Location/Y", ls.Y);
				ls.R		= XmlUtil.GetInnerInt(gNode, "Location/R", ls.R);
				ls.Width	= XmlUtil.GetInnerInt(gNode, "Size/Width", ls.Width);
				ls.Height	= XmlUtil.GetInnerInt(gNode, "Size/Height", ls.Height);
				ls.Tall		= XmlUtil.GetInnerInt(gNode, "Size/Tall", ls.Tall);
			}

			/// <summary>
			/// Returns the stored object itself, so changes made by the caller alter the entry this
			/// graph keeps.
			/// </summary>
			public LocationSize	GetXYRWHT(){
				int		no	= GetXYRWHTNo(this.Type);
				return (LocationSize)xyrwht[no];
			}

			/// <summary>
			/// Looks the entry up by an explicit type but still uses this instance's Style to
			/// choose the vertical or horizontal slot.
			/// </summary>
			public LocationSize	GetXYRWHT(string type){
				int		no	= GetXYRWHTNo(type);
				return (LocationSize)xyrwht[no];
			}
		}
//----------------------------------
//	pdf作成
//----------------------------------
		private PdfRGB	MakeColor(XmlNode pNode){
				// Reads R, G and B as 0-255 integers (a missing one counts as 0) and scales them
				// to 0.0-1.0, e.g. 255, 128, 0 gives 1.0, about 0.502, 0.0. If any component is
				// outside 0-255, the result is null.
				PdfRGB color	= null;
				double r,g,b;

				r = XmlUtil.GetInnerInt(pNode, "R", 0);
				g = XmlUtil.GetInnerInt(pNode, "G", 0);
				b = XmlUtil.GetInnerInt(pNode, "B", 0);
				if ( (0 <= r && r <= 255) &&
				     (0 <= g && g <= 255) &&
				     (0 <= b && b <= 255)){
					color = new PdfRGB( ((double)r/255.0),  ((double)g/255.0),  ((double)b/255.0));
				}
				return color;
		}

		/// <summary>
		/// Parsed drawing parameters of one PDF item; -1 marks positions, sizes and angles absent
		/// from the XML, and paramcheck 0 means the item can be drawn.
		/// </summary>
		private class PdfItemParam{
			public	int		paramcheck;

			public	string	type="";

			public	string	txt="";
			public	int		x=-1;
			public	int		y=-1;

			public	int		r=-1;
			public	int		w=-1;
			public	int		h=-1;
			public	int		t=-1;

			/// <summary>
			/// 0 for vertical and 1 for horizontal; it is set only for BarGraph, LineGraph and
			/// StackedBarGraph.
			/// </summary>
			public	int		VH;
			public	int		startdeg=-1;
			public	int		enddeg=-1;

			public	int		lw=1;
			public	int		size=32;
			public	int		titlefontsize=32;
			public	int		datafontsize=32;
			public	int		height=50;
			public	int		rotation=0;

			/// <summary>
			/// Point list in which each entry holds X then Y; when present, Line and FillLine use
			/// it instead of x, y, w, h.
			/// </summary>
			public	int[][]	pos;

			public	PdfRGB	textcolor;
			public	PdfRGB	linecolor;
			public	PdfRGB	fillcolor;

			/// <summary>
			/// Only one of gdat (one value per data item) or gdats (a value list per data item) is
			/// filled, depending on the Datas layout; gtitle holds one title per data item in both
			/// cases.
			/// </summary>
			public	int[]	gdat;
			public	int[][]	gdats;
			public	string[] gtitle;
			public	string[] stitle;

			public	PdfRGB[] colortable;

			public	string	path="";
		}

		/// <summary>
		/// Reads every parameter of one item node, rescales stacked values to percentages, sets VH
		/// for graph types and validates Line colors into paramcheck.
		/// </summary>
		private	PdfItemParam GetPdfItemParam(XmlNode fNode){
			PdfItemParam	pitem	=	new PdfItemParam();

			pitem.type	= XmlUtil.GetInnerText(fNode,"Type","");
			string	stl	= XmlUtil.GetInnerText(fNode,"Style","");
			bool	stc	= XmlUtil.GetInnerBool(fNode,"StackedStyle",false);

			pitem.txt	= XmlUtil.GetInnerText(fNode,"Text","");

			pitem.x		= XmlUtil.GetInnerInt(fNode,"Position/X",-1);
			pitem.y		= XmlUtil.GetInnerInt(fNode,"Position/Y",-1);
			pitem.r		= XmlUtil.GetInnerInt(fNode,"Position/R",-1);

			pitem.w		= XmlUtil.GetInnerInt(fNode,"Size/Width",-1);
			pitem.h		= XmlUtil.GetInnerInt(fNode,"Size/Height",-1);
			pitem.t		= XmlUtil.GetInnerInt(fNode,"Size/Tall",-1);

			pitem.size	= XmlUtil.GetInnerInt(fNode,"FontSize",  32);
			pitem.titlefontsize	= XmlUtil.GetInnerInt(fNode,"TitleFontSize",  32);
			pitem.datafontsize	= XmlUtil.GetInnerInt(fNode,"DataFontSize",  32);
			pitem.height= XmlUtil.GetInnerInt(fNode,"FontHeight",50);

			pitem.lw	= XmlUtil.GetInnerInt(fNode,"Thin",1);

			pitem.rotation	= XmlUtil.GetInnerInt(fNode,"Rotation",0);

			pitem.startdeg	= XmlUtil.GetInnerInt(fNode,"Degree/Start",-1);
			pitem.enddeg	= XmlUtil.GetInnerInt(fNode,"Degree/End",-1);

			XmlNode	pNode;
			int		i,j;

			pNode	= fNode.SelectSingleNode("Positions");
			if (pNode != null){
				// Each child of Positions gives one point; a missing X or Y becomes -1.
				pitem.pos	= new int[(pNode.ChildNodes).Count][];
				for (i=0; i<(pNode.ChildNodes).Count ; i++ ){
					pitem.pos[i]	= new int[2];
					pitem.pos[i][0]	= XmlUtil.GetInnerInt(pNode.ChildNodes[i],"X", -1);
					pitem.pos[i][1]	= XmlUtil.GetInnerInt(pNode.ChildNodes[i],"Y", -1);
				}
			}

			// A missing color node gives black, but a present node with an out-of-range component
			// gives null through MakeColor, which only the Line check below reports.
			pNode	= fNode.SelectSingleNode("TextColor");
			if (pNode != null){
				pitem.textcolor	= this.MakeColor(pNode);
			}
			else{
				pitem.textcolor	= new PdfRGB(0.0, 0.0, 0.0);
			}

			pNode	= fNode.SelectSingleNode("LineColor");
			if (pNode != null){
				pitem.linecolor	= this.MakeColor(pNode);
			}
			else{
				pitem.linecolor	= new PdfRGB(0.0, 0.0, 0.0);
			}

			pNode	= fNode.SelectSingleNode("FillColor");
			if (pNode != null){
				pitem.fillcolor	= this.MakeColor(pNode);
			}
			else{
				pitem.fillcolor	= new PdfRGB(0.0, 0.0, 0.0);
			}

			pitem.path = XmlUtil.GetInnerText(fNode, "Path", "");

			pNode	= fNode.SelectSingleNode("SubTitles");
			if (pNode != null){
				pitem.stitle	= new string[(pNode.ChildNodes).Count];
				for (i=0; i<(pNode.ChildNodes).Count ; i++ ){
					pitem.stitle[i]	= pNode.ChildNodes[i].InnerText;
				}
			}
			
			// Each child is parsed as an HTML color string, e.g. #FF0000 gives 1.0, 0.0, 0.0; text
			// that cannot be parsed becomes black instead of failing the item.
			pNode	= fNode.SelectSingleNode("ColorTables");
			if (pNode != null){
				pitem.colortable	= new PdfRGB[(pNode.ChildNodes).Count];
				for (i=0; i<(pNode.ChildNodes).Count ; i++ ){
					try {
						System.Drawing.Color cl	= System.Drawing.ColorTranslator.FromHtml(pNode.ChildNodes[i].InnerText);
						pitem.colortable[i]		= new PdfRGB(cl.R/255.0, cl.G/255.0, cl.B/255.0);
					}
					catch{
						pitem.colortable[i]		= new PdfRGB(0,0,0);
					}
				}
			}
			
			pNode	= fNode.SelectSingleNode("Datas");
			if (pNode != null){
				XmlNode	qNode;
				// If any Data child has a Values node, every child is read as a value list into
				// gdats; otherwise each child gives a single Value into gdat and gdats stays null.
				qNode	= pNode.SelectSingleNode("Data/Values");
				if ( qNode == null ){
					pitem.gdat		= new int[(pNode.ChildNodes).Count];
					pitem.gtitle	= new string[(pNode.ChildNodes).Count];
					for (i=0; i<(pNode.ChildNodes).Count ; i++ ){
						pitem.gtitle[i]	= XmlUtil.GetInnerText(pNode.ChildNodes[i],"Title", "");
						pitem.gdat[i]	= XmlUtil.GetInnerInt(pNode.ChildNodes[i],"Value", 0);
					}
				}
				else{
					pitem.gdats	= new int[(pNode.ChildNodes).Count][];
					pitem.gtitle	= new string[(pNode.ChildNodes).Count];
					for (i=0; i<(pNode.ChildNodes).Count ; i++ ){
						pitem.gtitle[i]	= XmlUtil.GetInnerText(pNode.ChildNodes[i],"Title", "");
						// A child without Values leaves its gdats entry null, and a value that
						// does not convert to an integer becomes 0.
						qNode	= pNode.ChildNodes[i].SelectSingleNode("Values");
						if (qNode != null){
							pitem.gdats[i]	= new int[(qNode.ChildNodes).Count];
							for (j=0; j<(qNode.ChildNodes).Count ; j++ ){
								try {
									pitem.gdats[i][j]	= Convert.ToInt32(qNode.ChildNodes[j].InnerText);
								}catch{
									pitem.gdats[i][j]	= 0;
								}
							}
						}
					}
				}
			}
			// Stacked style rescales each value list to integer percentages, e.g. 1, 1, 2 (sum 4)
			// becomes 25, 25, 50; truncation can leave the total under 100, as 1, 1, 1 becomes 33,
			// 33, 33. Null lists and lists summing to 0 are left unchanged.
			if (stc && pitem.gdats != null)	////////// 積上げグラフのとき0から100にする
			{
				for (i=0; i<pitem.gdats.Length ; i++ )
				{
					if (pitem.gdats[i] == null) continue;
					int sum=0;
					for (j=0; j<pitem.gdats[i].Length;j++) sum += pitem.gdats[i][j];
					if (sum == 0) continue;
					for (j=0; j<pitem.gdats[i].Length;j++) pitem.gdats[i][j]=pitem.gdats[i][j]*100/sum;
				}
			}
			pitem.paramcheck = 0;

			// Only Line items are checked; when several colors are null, the later checks
			// overwrite the code, so a null fillcolor gives -4 whatever the others are.
			if ( pitem.type == "Line"){
				if ( pitem.textcolor == null ){
					pitem.paramcheck = -2;
				}
				if ( pitem.linecolor == null ){
					pitem.paramcheck = -3;
				}
				if ( pitem.fillcolor == null ){
					pitem.paramcheck = -4;
				}
			}else if ( pitem.type == "Image" ){
			}else if ( pitem.type == "BarGraph" ){
				// A Style other than Vertical or Horizontal, including none, leaves VH at 0.
				pitem.VH	= 0;
				if ( stl == "Vertical" )
				{
					pitem.VH = 0;
				}
				else if ( stl == "Horizontal" )
				{
					pitem.VH = 1;
				}
			}else if ( pitem.type == "LineGraph" ){
				pitem.VH	= 0;
				if ( stl == "Vertical" )
				{
					pitem.VH = 0;
				}
				else if ( stl == "Horizontal" )
				{
					pitem.VH = 1;
				}
			}else if ( pitem.type == "StackedBarGraph" ){
				// Here anything but Vertical, including a missing Style, sets VH to 1.
				pitem.VH	= 0;		//////////デフォルトは積上げ方向を縦にする
				if ( stl == "Vertical" )
				{
					pitem.VH = 0;
				}
				else
				{
					pitem.VH = 1;
				}
			}

			return(pitem);
		}

		/// <summary>
		/// Parses the item, and when paramcheck is 0, calls the single PdfFile method for its Type;
		/// an unknown Type draws nothing, and a nonzero paramcheck only writes a message to the
		/// console.
		/// </summary>
		private void DrawPdfItem(PdfFile pdf, int font, XmlNode fNode){
			PdfItemParam	pitem	=	new PdfItemParam();
			pitem = GetPdfItemParam(fNode);
		
			if (pitem.paramcheck == 0){
				if ( pitem.type == "Text" ){
					pdf.ShowPdfDrawText(pitem.txt, pitem.x, pitem.y, pitem.textcolor, pitem.lw, font, pitem.size, pitem.rotation);
				}else if ( pitem.type == "TextBox" ){
					pdf.ShowPdfDrawTextBox(pitem.txt, pitem.x, pitem.y, pitem.w, pitem.h, font, pitem.size, pitem.height);
				}else if ( pitem.type == "Line" ){
					// Without a Positions list, a Line draws a box from x, y, w, h; with one, it
					// draws a polyline through the points.
					if ( pitem.pos == null ){
						pdf.ShowPdfDrawBox(pitem.x, pitem.y, pitem.w, pitem.h, pitem.lw, pitem.linecolor);
					}else {
						pdf.ShowPdfDrawPolyLine(pitem.pos, pitem.lw, pitem.linecolor);
					}
				}else if ( pitem.type == "FillLine" ){
					if ( pitem.pos == null ){
						pdf.ShowPdfFillBox(pitem.x, pitem.y, pitem.w, pitem.h, pitem.lw, pitem.linecolor, pitem.fillcolor);
					}else {
						pdf.ShowPdfFillRect(pitem.pos, pitem.linecolor, pitem.fillcolor, pitem.lw);
					}
				}else if ( pitem.type == "Arc" ){
					// A partial arc needs both angles present, meaning not -1; otherwise the
					// full-circle overload is used, so an angle of exactly -1 cannot be requested.
					if ( (pitem.startdeg != -1) &&
						 (pitem.enddeg != -1) ){
						pdf.ShowPdfDrawArc(pitem.x, pitem.y, pitem.r, (double)pitem.startdeg, (double)pitem.enddeg, pitem.linecolor, pitem.lw);
					}else {
						pdf.ShowPdfDrawArc(pitem.x, pitem.y, pitem.r, pitem.linecolor, pitem.lw);
					}
				}else if ( pitem.type == "FillArc" ){
					if ( (pitem.startdeg != -1) &&
						 (pitem.enddeg != -1) ){
						pdf.ShowPdfFillArc(pitem.x, pitem.y, pitem.r, (double)pitem.startdeg, (double)pitem.enddeg, pitem.linecolor, pitem.fillcolor, pitem.lw);
					}else {
						pdf.ShowPdfFillArc(pitem.x, pitem.y, pitem.r, pitem.linecolor, pitem.fillcolor, pitem.lw);
					}
				}else if ( pitem.type == "Image" ){
					// Only files ending in .jpg or .jpeg, in any letter case, are embedded; other
					// extensions and any read or JPEG size error draw nothing.
					System.IO.FileInfo fi = new System.IO.FileInfo(pitem.path);
					if ( fi.Extension.ToLower() == ".jpg" ||
						 fi.Extension.ToLower() == ".jpeg" ){
						try {
							System.IO.FileStream fs = new System.IO.FileStream(pitem.path, System.IO.FileMode.Open);
							byte [] buffer = new byte[fs.Length];
							fs.Read(buffer, 0, buffer.Length);
							fs.Close();
							if ( buffer != null ){
								int	[]	jpgsize = new int[6];
								int	err;
								int	opi = 0;

								// JPEGサイズの取得
								err = pdf.GetJPEGSize(buffer, jpgsize);
								if ( err == 0 ){
									if ( jpgsize[2] == 0 ){					// small endian
										opi = 1;	// upside down
									}
									pdf.ShowPdfJpegBox(buffer, jpgsize[1], jpgsize[0], buffer.Length, pitem.x, pitem.y, pitem.w, pitem.h, opi );
								}
							}
						}catch{
						}
					}
				}else if ( pitem.type == "ArcGraph" ){
					// ArcGraph and BarGraph take the single-value gdat, while the three graph
					// kinds below take gdats plus subtitles, so the Datas layout must match the
					// Type.
					pdf.ShowPdfCircleGraph(pitem.x, pitem.y, pitem.r, pitem.gdat, pitem.gtitle, 
						pitem.textcolor, pitem.linecolor, pitem.lw, font, pitem.titlefontsize,pitem.datafontsize, pitem.colortable);
				}else if ( pitem.type == "BarGraph" ){
					pdf.ShowPdfBarGraph(pitem.x, pitem.y, pitem.w, pitem.h, pitem.gdat, pitem.gtitle,
						pitem.textcolor, pitem.linecolor, pitem.lw, pitem.VH, font, pitem.titlefontsize, pitem.datafontsize, pitem.colortable);
				}else if ( pitem.type == "LineGraph" ){
					pdf.ShowPdfLineGraph(pitem.x, pitem.y, pitem.w, pitem.h, pitem.gdats, pitem.gtitle, pitem.stitle,
						pitem.lw, pitem.VH, font, pitem.titlefontsize, pitem.datafontsize, pitem.colortable);
				}else if ( pitem.type == "3DBarGraph" ){
					pdf.ShowPdf3DBarGraph(pitem.x, pitem.y, pitem.w, pitem.t, pitem.h, pitem.gdats, pitem.gtitle, pitem.stitle,
						pitem.lw, font, pitem.titlefontsize, pitem.datafontsize, pitem.colortable);
				}else if ( pitem.type == "StackedBarGraph" ){
					pdf.ShowPdfStackedBarGraph(pitem.x, pitem.y, pitem.w, pitem.h, pitem.gdats, pitem.gtitle, pitem.stitle,
						pitem.lw, pitem.VH, font, pitem.colortable);
				}
			}else {
				System.Console.WriteLine("指定PdfItemデータに誤りがあります。(" + pitem.paramcheck.ToString() + ")");
			}
		}

		//
		// XMLで定義されたPDF情報からPDFドキュメントを作成して
		// バイナリデータで返しまます。
		//
		public byte [] CreatePdfFileData(XmlDocument doc){
			XmlNode pNode;

			// 環境変数取得
			string fontname = "Ryumin-Light";
			// Sn and Hk default to demo, and PdfFile gets the demo credentials unless the code
			// computed from Sn matches Hk.
			string sn		= "demo";
			string hk		= "demo";

			pNode = doc.SelectSingleNode("/top/Environment/FontName");
			if ( pNode != null ){
				// 指定可能なフォント名チェック
				fontname = pNode.InnerText;
				// Only these four font names are accepted; any other FontName makes the whole call
				// return null before a PdfFile is created.
				if (fontname != "Ryumin-Light"			&&
					fontname != "GothicBBB-Medium"		&&
					fontname != "HeiseiMincho-W3"		&&
					fontname != "HeiseiKakuGothic-W5"){
					return null;
				}
			}
			pNode = doc.SelectSingleNode("/top/Environment/Sn");
			if ( pNode != null ){
				sn = pNode.InnerText;
			}
			pNode = doc.SelectSingleNode("/top/Environment/Hk");
			if ( pNode != null ){
				hk = pNode.InnerText;
			}
			// Hk認証コード計算
			string [] hkc_engstr = new string[26];
			hkc_engstr[ 0] = "A";
			hkc_engstr[ 1] = "B";
			hkc_engstr[ 2] = "C";
			hkc_engstr[ 3] = "D";
			hkc_engstr[ 4] = "E"; 
			hkc_engstr[ 5] = "F";
			hkc_engstr[ 6] = "G";
			hkc_engstr[ 7] = "H";
			hkc_engstr[ 8] = "I";
			hkc_engstr[ 9] = "J";
			hkc_engstr[10] = "K";
			hkc_engstr[11] = "L";
			hkc_engstr[12] = "M";
			hkc_engstr[13] = "N";
			hkc_engstr[14] = "O";
			hkc_engstr[15] = "P";
			hkc_engstr[16] = "Q";
			hkc_engstr[17] = "R";
			hkc_engstr[18] = "S";
			hkc_engstr[19] = "T";
			hkc_engstr[20] = "U";
			hkc_engstr[21] = "V";
			hkc_engstr[22] = "W";
			hkc_engstr[23] = "X";
			hkc_engstr[24] = "Y";
			hkc_engstr[25] = "Z";

			int		i,j;
			// Ten accumulators start at 0 to 9; for each character of the prefixed serial,
			// accumulator j grows by the character code times j + 2, and each total modulo 26 then
			// picks a letter, giving a ten-letter uppercase code.
			int [] 	vec = {0,1,2,3,4,5,6,7,8,9};
			for ( i = 0; i < vec.Length; i++ ){
				vec[i] = i;
			}
			char	[] serial = ("PD001," + sn).ToCharArray();
			for ( i = 0; i < serial.Length; i++ ){
				for ( j = 0; j < vec.Length; j++ ){
					vec[j] += (int)serial[i] * (j + 2);
				}
			}
			string	hk_calc = "";
			for ( i = 0; i < vec.Length; i++ ){
				hk_calc += hkc_engstr[vec[i] % 26];
			}

			// PdfFile作成
			string	pwd1	= "demo";
			string	pwd2	= "demo";

			// Hk must equal the computed code exactly, including letter case, for the licensed
			// credentials to be used.
			if ( hk_calc == hk ){
				pwd1 = "<PDF_LICENSE_ID>";
				pwd2 = "<PDF_LICENSE_KEY>";
			}
			PdfFile	pdf	= new PdfFile(pwd1, pwd2);

			// Without a Pages node, no page is set up, but makePDF is still called below.
			pNode = doc.SelectSingleNode("/top/Pages");
			if ( pNode != null ){
				int	ix;
				// SetPage and createPDF must come before font creation and page drawing; the page
				// size is given in PDF points for A4.
				pdf.SetPage(595, 842);				// A4定形
				pdf.createPDF();                    // PDF文書を作成する
				pdf.SetPdfInfo("Patent", "Patent Document", "Title", "PatJust", "Obvalio");  // PDF文書の情報をセットする

				// 指定フォントの作成
				int	font = pdf.CreatePdfFont(fontname, 0, "EUC-H");
				// One font handle, created before this loop, is shared by every item on every
				// page; each child of Pages becomes one page, with its items drawn in document
				// order.
				for ( i = 0; i < pNode.ChildNodes.Count; i++ ){
					pdf.BeginPdfPage(2100, 2970);	// A4は 2100 x 2970
					XmlNode	cNode;
					cNode = pNode.ChildNodes[i].SelectSingleNode("Items");
					if ( cNode != null ){
						for ( ix = 0; ix < cNode.ChildNodes.Count; ix++ ){
							DrawPdfItem(pdf, font, cNode.ChildNodes[ix]);
						}
					}
					pdf.EndPdfPage();

				}
			}
		
			byte [] buf=null;
			// Any exception from makePDF is caught, and the method then returns null.
			try {
				buf = pdf.makePDF();		// PDF文書をMakeする
			}catch{
			}

			return buf;
		}
	}
}
