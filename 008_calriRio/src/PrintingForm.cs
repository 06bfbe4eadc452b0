/*
 * Runs a print job from a small progress dialog. SetPpiPd copies the choices on a print-selection
 * form into the shared page state m_ppi and a new PrintDocument m_pd; that must happen before the
 * form is shown, because Shown starts the background worker that uses m_pd. The worker calls Print
 * once per job, and each PrintPage event goes through pd_Print to the abstract, text or list
 * printer chosen by m_ppi.PrintStyle. Those printers advance the CurDoc and CurPage cursors over
 * m_ppi.m_mis and set Stopped when the list runs out, which ends the worker loop. Progress reaches
 * the text boxes through Invoke of PrintInfo, and the stop button sets Stopping under a lock on
 * m_ppi.
 */
using System;
using System.Drawing;
using System.Collections;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Xml;
using quaneTro;
using SyriRel;
using valroVex;

namespace calriRio
{
	public partial class PrintingForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Joins the Sdo of each checked CheckSDO with commas and then splits the string again. It
		/// returns null, not an empty array, when nothing is checked. An Sdo that itself contains a
		/// comma ends up as several entries.
		/// </summary>
		public string[] GetSdoByCheckedList(CheckedListBox cLB)
		{
			string[] sdoarr = null;
			string sdolst = "";
			for(int i = 0;i < cLB.CheckedItems.Count;i++){
				SelectPrint.CheckSDO csdo = (SelectPrint.CheckSDO)cLB.CheckedItems[i];
				if(sdolst != ""){
					sdolst += ",";
				}
				sdolst += csdo.Sdo;
			}
			if(sdolst != ""){
				sdoarr = sdolst.Split(',');
			}
			return sdoarr;
		}
		/// <summary>
		/// Only text printing (style 2) with PrintType 1 keeps the checked sections. In every other
		/// case Sdo is null, and TextPrint then passes null to MakemyuPatDoc and skips the BIJ
		/// filtering.
		/// </summary>
		public void SetSDO(PrintPageInfo ppi,CheckedListBox cLB)
		{
			if(ppi.PrintStyle == 2){ //テキスト印刷
				if(ppi.PrintType == 1){
					ppi.Sdo = GetSdoByCheckedList(cLB);
				}else{
					ppi.Sdo = null;
				}
			}else{
				ppi.Sdo = null;
			}
		}
		/// <summary>
		/// Clears the document list and replaces m_pd, so any earlier job's settings are dropped.
		/// It always returns true.
		/// </summary>
		public bool SetPpiPd(SelectPrint spform,myListView mylview,TreeView tv,ListView lv,int dtype)
		{
			m_ppi.m_mis.Clear();

			m_pd = new System.Drawing.Printing.PrintDocument();
			m_pd.PrinterSettings.PrinterName = spform.comboBox1.Text;
			if(spform.checkBox1.Checked){
				m_pd.PrinterSettings.Duplex = Duplex.Vertical;
			}else{
				m_pd.PrinterSettings.Duplex = Duplex.Simplex;
			}
			m_pd.PrinterSettings.Copies = (short)spform.numericUpDown1.Value;

			m_ppi.pSource = null;
			if(spform.comboBox2.SelectedIndex != -1){
				// The combo index is used directly as an index into the chosen printer's
				// PaperSources, so the combo must list the sources in that same order.
				m_ppi.pSource = m_pd.PrinterSettings.PaperSources[spform.comboBox2.SelectedIndex];
			}
			// The combo index is shifted by one, so the first entry gives style 1. Style 0
			// (layout) comes out only when nothing is selected, because -1 + 1 = 0.
			m_ppi.PrintStyle = spform.comboBox4.SelectedIndex+1;
			m_ppi.PrintType = spform.comboBox6.SelectedIndex;

			m_ppi.StartPage = 1;
			// This acts as no page limit. Abstract printing may lower it just below.
			m_ppi.PrintPages = 999999999;

			if(m_ppi.PrintStyle == 1){ //抄録印刷
				SelectPrint.SLayoutFileInfo li = (SelectPrint.SLayoutFileInfo)spform.comboBox3.SelectedItem;
				// For a one-per-sheet layout (Div 1), PrintEnv/Lay3Max caps each document at
				// Lay3MaxPage pages, which defaults to 1.
				if(li.Div == 1 && m_pfile.GetProfileBool("PrintEnv","Lay3Max",false)){
					m_ppi.PrintPages = m_pfile.GetProfileInt("PrintEnv","Lay3MaxPage",1);
				}
			}else if(m_ppi.PrintStyle == 2){ //テキスト印刷
				SetSDO(m_ppi,spform.checkedListBox2);
			}else if(m_ppi.PrintStyle == 3){ //一覧印刷
			}
			// The list is filled from lv only when neither mylview nor tv is given. Otherwise
			// m_mis stays empty after the Clear above.
			if(mylview == null && tv == null){
				spform.SetMis(m_ppi.m_mis,lv);
			}
			if(m_ppi.PrintStyle == 1){	//抄録印刷
				// Reads m_layoutfile, so that field must be set before this call.
				m_ppi.m_sInfo = new SyourokuInfo(m_layoutfile);
			}
			if(m_ppi.PrintStyle == 0){  //レイアウト印刷
				m_ppi.TopMargin = m_pfile.GetProfileInt("LayoutPrint","TopMargin",0);
				// Layout margins are stored offset by 200. A profile value of 250 gives 50, and
				// the default gives 0.
				m_ppi.LeftMargin = m_pfile.GetProfileInt("LayoutPrint","LeftMargin",200) - 200;
				m_ppi.RightMargin = m_pfile.GetProfileInt("LayoutPrint","RightMargin",200) - 200;
			}else if(m_ppi.PrintStyle == 1){  //抄録印刷
				m_ppi.TopMargin = m_pfile.GetProfileInt("SLayoutPrint","TopMargin",100);
				m_ppi.LeftMargin = m_pfile.GetProfileInt("SLayoutPrint","LeftMargin",100);
				m_ppi.RightMargin = m_pfile.GetProfileInt("SLayoutPrint","RightMargin",100);
			}else if(m_ppi.PrintStyle == 2){  //テキスト印刷
				m_ppi.TopMargin = m_pfile.GetProfileInt("TextPrint","TopMargin",100);
				m_ppi.ButtomMargin = m_pfile.GetProfileInt("TextPrint","ButtomMargin",100);
				m_ppi.LeftMargin = m_pfile.GetProfileInt("TextPrint","LeftMargin",200);
				m_ppi.RightMargin = m_pfile.GetProfileInt("TextPrint","RightMargin",200);
			}else if(m_ppi.PrintStyle == 3){  //一覧印刷
				m_ppi.TopMargin = m_pfile.GetProfileInt("ListPrint","TopMargin",40);
				m_ppi.ButtomMargin = m_pfile.GetProfileInt("ListPrint","ButtomMargin",40);
				m_ppi.LeftMargin = m_pfile.GetProfileInt("ListPrint","LeftMargin",40);
				m_ppi.RightMargin = m_pfile.GetProfileInt("ListPrint","RightMargin",40);
			}
			return true;
		}
		/// <summary>
		/// Must run on the UI thread, so the print handlers reach it through Invoke. An entry in
		/// m_mis may be a MainInfo (its wpn is shown) or a plain string. With CurDoc 2 of 5 entries
		/// the counter reads "3/5". Text printing leaves the page box unchanged.
		/// </summary>
		public void PrintInfo()
		{
			if(m_ppi.CurDoc < m_ppi.m_mis.Count){
				if(m_ppi.m_mis[m_ppi.CurDoc] is MainInfo){
					textBox1.Text = ((MainInfo)m_ppi.m_mis[m_ppi.CurDoc]).wpn;
				}else{
					textBox1.Text = (String)m_ppi.m_mis[m_ppi.CurDoc];
				}
				textBox2.Text = (m_ppi.CurDoc+1).ToString() +  "/" + m_ppi.m_mis.Count.ToString();
				if(m_ppi.PrintStyle == 1){
					textBox3.Text = (m_ppi.CurPage+1).ToString();
				}else if(m_ppi.PrintStyle == 2){
				}else if(m_ppi.PrintStyle == 3){
					textBox3.Text = (m_ppi.CurPage+1).ToString();
				}
			}
		}
		/// <summary>
		/// Returns true as soon as any template item in m_sInfo.m_items has expand set.
		/// </summary>
		public bool ExsitExpand()
		{
			for(int i = 0;i < m_ppi.m_sInfo.m_items.Count;i++){
				SyourokuInfo.SyourokuItem si = (SyourokuInfo.SyourokuItem)m_ppi.m_sInfo.m_items[i];
				if(si.expand){
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns false only for a one-per-sheet layout with an expanding item and a page limit
		/// above 1. That is the case where one document may run over several pages. Otherwise up to
		/// m_div documents are packed onto each sheet.
		/// </summary>
		public bool LayOneDocument()
		{
			if(m_ppi.m_sInfo.m_div == 1 && ExsitExpand() && m_ppi.PrintPages > 1){
				return false;
			}
			return true;
		}
		/// <summary>
		/// Rebuilds the layout from the first page of dpi, moving every item up by m_topmarge.
		/// </summary>
		public void SetLayoutByXml(myLayout myLayout1,quaneTro.ixriTecDoc.DocPageInfo dpi,MainInfo mi)
		{
			myLayout1.ClearData();
			if(dpi.Pages.Count > 0){
				quaneTro.ixriTecDoc.DocPageRec dpr = (quaneTro.ixriTecDoc.DocPageRec)dpi.Pages[0];
				for(int j = 0;j < dpr.Items.Count;j++){
					quaneTro.ixriTecDoc.DocPageItem dpr1 = (quaneTro.ixriTecDoc.DocPageItem)dpr.Items[j];
					if(dpr1.Type == "RTI"){
						byte[] imagedata = null;
						if(imagedata != null){
							MemoryStream ms = new MemoryStream(imagedata);
							myLayout1.DrawImage(ms,dpr1.PW,dpr1.PH,
								dpr1.X,dpr1.Y - m_topmarge,dpr1.W,dpr1.H,-1);
						}
					}else if(dpr1.Type == "TXF"){
						int fs = dpr1.FS;
						int fh = dpr1.FH;
						// TXF items take the paragraph setting of their page. FH is used as the
						// line height and FH - FS as the gap, so FS 10 and FH 14 give a gap of 4.
						myLayout1.m_nodan = dpr.Danraku;
						myLayout1.DrawText(dpr1.Text,
							dpr1.X,dpr1.Y - m_topmarge,dpr1.W,dpr1.H,
							fs,fh,0,fh-fs,
							m_gaiji,m_gindex,m_pver,false,-1,"");
					}else if(dpr1.Type == "EMI"){
						byte[] imagedata = null;
						if(imagedata != null){
							if(dpr1.Pcompress == 6){
								MemoryStream msg = new MemoryStream(imagedata);
								Bitmap btmp = new Bitmap(msg);
								MemoryStream ms1 = new MemoryStream();
								btmp.Save(ms1,ImageFormat.Bmp);
								myLayout1.DrawImage(ms1,dpr1.PW,dpr1.PH,
									dpr1.X,dpr1.Y - m_topmarge,dpr1.W,dpr1.H,-1);
							}else{
								MemoryStream ms = new MemoryStream(imagedata);
								myLayout1.DrawImage(ms,dpr1.PW,dpr1.PH,
									dpr1.X,dpr1.Y - m_topmarge,dpr1.W,dpr1.H,-1);
							}
						}
					}
				}
			}
			// Refresh runs once, after all items are placed. A page with no items still clears and
			// refreshes the layout.
			myLayout1.Refresh();
		}
		
		/// <summary>
		/// Runs for each sub-item m_myLayout1 paints; Shown subscribes it. The sender is the item's
		/// SubDrawInfo. The image is fetched by file and image number, and the record is marked as
		/// an image (256) that holds it.
		/// </summary>
		private void myLayout1_ItemPaint(object sender, PaintEventArgs e)
		{
			myLayout.SubDrawInfo sdi = (myLayout.SubDrawInfo)sender;
			DlClass pr = new DlClass();
			byte[] bp = pr.GetDDImageData(sdi.m_file,sdi.m_ino);
			
			if(bp != null){

				MemoryStream ms = new MemoryStream(bp);
				sdi.mlrec.m_stat = 256;		//画像
				Image img = Image.FromStream(ms);
				sdi.mlrec.m_ss = img;

				if(sdi.mlrec.m_title != null ){
					// The item font size is scaled the way the layout scales everything else: by
					// m_cval and by the ratio of display width to layout width.
					float fs = sdi.m_fs * m_myLayout1.m_cval * m_myLayout1.m_dw / m_myLayout1.m_layw;
					Font fnt = new Font(new FontFamily(sdi.m_fnt),fs);
					SizeF sz = e.Graphics.MeasureString("山",fnt);
					int ypos = (int)sz.Height + 2;
					e.Graphics.DrawString(sdi.mlrec.m_title,fnt,
						Brushes.Black,e.ClipRectangle.X,e.ClipRectangle.Y);
					// The title takes the top ypos pixels, and the image below keeps the clip's
					// width-to-height ratio. A 200x100 clip with ypos 20 gives an image of 160x80.
					int width = (e.ClipRectangle.Height - ypos) * e.ClipRectangle.Width / e.ClipRectangle.Height;
					Rectangle rect = new Rectangle(e.ClipRectangle.X,e.ClipRectangle.Y + ypos,width,e.ClipRectangle.Height - ypos);
					e.Graphics.DrawImage(img,rect);
				}else{
					// Fits the image to the clip height first, then to the width if that
					// overflows. A 400x100 image in a 100x50 clip is 200 wide by height, so it
					// becomes 100x25.
					int width = e.ClipRectangle.Height * img.Width / img.Height;
					int height = e.ClipRectangle.Height;
					int fs = sdi.mlrec.m_fs;
					int color = sdi.mlrec.m_color;
					if(width > e.ClipRectangle.Width){
						width = e.ClipRectangle.Width;
						height = e.ClipRectangle.Width * img.Height / img.Width;
						fs = sdi.mlrec.m_fs;
						color = sdi.mlrec.m_fs * img.Height / img.Width;
					}
					// The chosen values are written back into the record, so later drawing of the
					// same item sees them.
					sdi.mlrec.m_fs = fs;
					sdi.mlrec.m_color = color;
			
					Rectangle rect = new Rectangle(e.ClipRectangle.X,e.ClipRectangle.Y,width,height);
					e.Graphics.DrawImage(img,rect);
				}
			}
		}
		/// <summary>
		/// Places every document of sInfo in its own horizontal band of m_LayHeight units: document
		/// j is offset by j * m_LayHeight. The band height is read from m_ppi.m_sInfo, not from
		/// sInfo. Everything is drawn in the SLayoutPrint font, which defaults to the profile
		/// value.
		/// </summary>
		public void SetLayoutByXml(myLayout myLayout1,SyourokuInfo sInfo)
		{
		
			myLayout1.ClearData();

			myLayout1.m_fnt = m_pfile.GetProfileString("SLayoutPrint","Font","ＭＳ ゴシック");
			DlClass pr = new DlClass();
			for(int j = 0;j < sInfo.m_mis.Count;j++){
				SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)sInfo.m_mis[j];

				//ボックス書き始
				if(sInfo.m_drawbox){
					// The box starts at 150 + j * m_LayHeight and is one band tall. The value 150
					// + (j + 1) * m_LayHeight passed to the calls below is therefore the bottom
					// edge of this document's box.
					myLayout1.DrawBox(100,150 + j * m_ppi.m_sInfo.m_LayHeight,1900,m_ppi.m_sInfo.m_LayHeight);
				}

				pr.ExpandMoveItem(sd.m_items);
				
				for(int i = 0;i < sd.m_items.Count;i++){
					SyourokuInfo.SyourokuItem si = (SyourokuInfo.SyourokuItem)sd.m_items[i];
					if(si.type == "Image"){
						int w = si.w;
						// Narrows the width to keep the picture's Pw:Ph ratio inside height h.
						// With w 400, h 200 and a 100x100 picture, 40000 > 20000, so w becomes 200
						// * 100 / 100 = 200.
						if(si.w * si.Ph > si.Pw * si.h){
							w = si.h*si.Pw/si.Ph;
						}
						byte[] bp = null;
						// An ID of 0 or less means no picture, so nothing is drawn.
						if(si.ID > 0){
							bp = pr.GetDDImageData(sd.title,si.ID);
						}
						if(bp != null){
							MemoryStream ms = new MemoryStream(bp);
							myLayout1.DrawImage(ms,si.Pw,si.Ph,
								si.x,si.y + j*m_ppi.m_sInfo.m_LayHeight,w,si.h,-1);
						}
					}else if(si.type == "Images"){
						if(sd.drjNode != null){
							myLayout.SubDocInfo sdoc = new myLayout.SubDocInfo();
							sdoc.Id = sd.Id;
							sdoc.ks = sd.ks;
							sdoc.file = sd.title;
							myLayout1.SLayImage(sd.drjNode,sdoc,si.x,si.y + j*m_ppi.m_sInfo.m_LayHeight,
								si.w,si.h,si.cols,si.rows,
								si.fs,si.fs + si.gkan,0,si.gkan,0,
								true,-1,myLayout1.m_fnt,
								si.m_id,si.exby,
								si.expand,si.wexpand,
								150+(j+1)*m_ppi.m_sInfo.m_LayHeight
								);
						}
					}else{
						// Single-line text uses the box height as its line height, with no gap.
						// Multi-line text uses fs + gkan. The BIJ case passes 1 where the others
						// pass 0.
						if(!si.multline){
							myLayout1.SLayText(si.Text,si.x,si.y + j*m_ppi.m_sInfo.m_LayHeight,
								si.w,si.h,si.fs,si.h,
								0,0,m_gaiji,m_gindex,
								0,
								true,-1,myLayout1.m_fnt,
								si.m_id,si.exby
								);
						}else if(si.type == "BIJ"){
							myLayout1.SLayText(si.Text,si.x,si.y + j*m_ppi.m_sInfo.m_LayHeight,
								si.w,si.h,si.fs,si.fs + si.gkan,
								1,si.gkan,m_gaiji,m_gindex,
								0,
								true,-1,myLayout1.m_fnt,
								si.m_id,si.exby,
								si.expand,si.wexpand,
								150+(j+1)*m_ppi.m_sInfo.m_LayHeight
								);
						}else{
							myLayout1.SLayText(si.Text,si.x,si.y + j*m_ppi.m_sInfo.m_LayHeight,
								si.w,si.h,si.fs,si.fs + si.gkan,
								0,si.gkan,m_gaiji,m_gindex,
								0,
								true,-1,myLayout1.m_fnt,
								si.m_id,si.exby,
								si.expand,si.wexpand,
								150+(j+1)*m_ppi.m_sInfo.m_LayHeight
								);
						}
					}
				}
			}
			// Page layout is computed once, after all documents are placed, so Pages.Count
			// reflects the whole sheet.
			myLayout1.MakePageLayout();
		}

		/// <summary>
		/// A null MainInfo adds nothing.
		/// </summary>
		public void SetMi(SyourokuInfo sInfo,MainInfo mi)
		{
			if(mi != null){
				SyourokuInfo.SyourokuDoc sdd = new SyourokuInfo.SyourokuDoc();
				sdd.Id = mi.Id;
				sdd.dvdno = mi.dvdno;
				sdd.ks = mi.ks;
				sdd.file = mi.file;
				sInfo.m_mis.Add(sdd);
			}
		}
		/// <summary>
		/// An empty document number adds nothing. Element 0 of the key array becomes ks and element
		/// 2 becomes file, so GetDocKey must return at least three entries.
		/// </summary>
		public void SetMi(SyourokuInfo sInfo,string docno)
		{
			if(docno != ""){
				SyourokuInfo.SyourokuDoc sdd = new SyourokuInfo.SyourokuDoc();
				string[] arr_pat = XmlUtil.GetDocKey(Program.m_form.m_pr,docno);
				sdd.title = docno;
				sdd.ks = arr_pat[0];
				sdd.file = arr_pat[2];
				sInfo.m_mis.Add(sdd);
			}
		}
		/// <summary>
		/// Always returns -1. GetLayXml passes that as the first-image number to GetLayoutData.
		/// </summary>
		public int GetFirstImageNo()
		{
			int imgno = -1;
			return imgno;
		}
		/// <summary>
		/// Works on a clone, so the template sInfo keeps its own document list. Each document whose
		/// save folder has document.xml gets its item list rebuilt from the template items and its
		/// DRJ image numbers. If the folder or file is missing, or any step throws, the document
		/// keeps the items it had in the clone. The sdd parameter is not read, and the clone is
		/// returned, never null.
		/// </summary>
		public SyourokuInfo GetLayXml(SyourokuInfo.SyourokuDoc sdd,SyourokuInfo sInfo)
		{
			SyourokuInfo sInfo1 = sInfo.Clone();
			for(int i = 0;i < sInfo1.m_mis.Count;i++){
				SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)sInfo1.m_mis[i];
				MainInfo mi = new MainInfo();
				mi.title = sd.title;
				mi.file = sd.file;
				mi.ks = sd.ks;

				string fn = DlClass.GetSaveDir(sd.title);
				if(Directory.Exists(fn)){
					if(File.Exists(fn+"\\document.xml")){
						try{
							DlClass pr = new DlClass();
							string data = pr.GetSaveText(sd.title);
							quaneTro.ixriTecDoc.DocSdoInfo dsi = pr.MakemyuPatDoc(data,null);
							string s = dsi.GetSdo("BIJ");
							string w = dsi.GetSdo("ABJ");
							string x = dsi.GetSdo("CLJ");
							string y = dsi.GetSdo("DEJ");
							string z = dsi.GetSdo("DRJ");
							int imgno = GetFirstImageNo();
							sd.m_items = sInfo.GetLayoutData(dsi,sInfo.m_items,s,w,x,y,z,0,imgno);

							//DRJ
							sd.drjNode = pr.GetDrjImageNos(dsi);
						}catch{
						}
					}
				}
			}
			return sInfo1;
		}
		
		public void SLayoutPrint(PrintPageEventArgs e)
		{
			// The layout is built only on the first page of a job. Later events reuse it and just
			// move CurPage.
			if(m_ppi.CurPage == 0){
				DlClass pr = new DlClass();
				// Scales the printable width by the share of a 2100-unit page left between the
				// margins. Margins of 100 and 100 give 1800/2100, about 0.857. The height uses
				// MarginBounds.Bottom.
				float lwRatio = (2000 - m_ppi.LeftMargin - m_ppi.RightMargin)/ (float)2100;
				m_ppi.lw = e.MarginBounds.Width*lwRatio;
				m_ppi.lh = e.MarginBounds.Bottom*lwRatio;
				m_myLayout1.SetLayout((int)m_ppi.lw,(int)m_ppi.lh,1);
				m_myLayout1.TopMargin = m_ppi.TopMargin ;
				m_myLayout1.LeftMargin = m_ppi.LeftMargin ;
				m_myLayout1.m_cval = 1.00000F;
				m_ppi.m_sInfo.m_mis.Clear();
				if(!LayOneDocument()){
					for(int i = 0;i < m_ppi.m_sInfo.m_div;i++){
						if(m_ppi.CurDoc < m_ppi.m_mis.Count){
							String d =  (String)m_ppi.m_mis[m_ppi.CurDoc];
							SetMi(m_ppi.m_sInfo,d);
						}
					}
					if(m_ppi.m_sInfo.m_mis.Count > 0){
						// In the one-per-sheet case the document is laid out with DlClass's own
						// GetLayXml and SetLayoutByXml, not with this form's methods.
						if(m_ppi.m_sInfo.m_mis.Count == 1){
							SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)m_ppi.m_sInfo.m_mis[0];
							SyourokuInfo sInfo = pr.GetLayXml(sd,m_ppi.m_sInfo);
							if(sInfo != null)
								pr.SetLayoutByXml(m_myLayout1,sInfo);
						}
						this.Invoke(new PrintInfoDelegate(PrintInfo));
						m_myLayout1.Draw(e.Graphics);
						m_ppi.CurPage++;
						// A document ends when the layout has no more pages or the PrintPages cap
						// is hit. The job then ends and CurDoc moves on, so the worker starts a
						// new job for the next document.
						if(m_ppi.CurPage >= m_myLayout1.Pages.Count || m_ppi.CurPage >= m_ppi.PrintPages){
							e.HasMorePages = false;
							m_ppi.CurDoc++;
							if(m_ppi.CurDoc >= m_ppi.m_mis.Count){
								m_ppi.Stopped = true;
							}
						}
						else{
							e.HasMorePages = true;
						}
						// Checked after HasMorePages is set, so a stop request overrides it. The
						// worker loop then sees Stopping and exits.
						lock(m_ppi){
							if (m_ppi.Stopping){
								e.HasMorePages = false;
								return;
							}
						}
					}
				}else{
					// Packing mode takes up to m_div documents for this sheet and moves CurDoc
					// past each one. The job keeps going with more pages while documents remain.
					for(int i = 0;i < m_ppi.m_sInfo.m_div;i++){
						if(m_ppi.CurDoc < m_ppi.m_mis.Count){
							String d =  (String)m_ppi.m_mis[m_ppi.CurDoc];
							SetMi(m_ppi.m_sInfo,d);
							m_ppi.CurDoc++;
						}
					}
					if(m_ppi.m_sInfo.m_mis.Count > 0){
						for(int i = 0;i < m_ppi.m_sInfo.m_mis.Count;i++){
							SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)m_ppi.m_sInfo.m_mis[i];
							SyourokuInfo sInfo = GetLayXml(sd,m_ppi.m_sInfo);
							if(sInfo != null)
								SetLayoutByXml(m_myLayout1,sInfo);
						}
						this.Invoke(new PrintInfoDelegate(PrintInfo));
						m_myLayout1.Draw(e.Graphics);
					}
					if(m_ppi.CurDoc >= m_ppi.m_mis.Count){
						e.HasMorePages = false;
						m_ppi.Stopped = true;
					}
					else{
						e.HasMorePages = true;
					}
					lock(m_ppi){
						if (m_ppi.Stopping){
							e.HasMorePages = false;
							return;
						}
					}
				}
			}else{
				// A continuation page of the same document: the layout built on page 0 is only
				// moved to CurPage and drawn again.
				m_myLayout1.CurPage = m_ppi.CurPage;	
				this.Invoke(new PrintInfoDelegate(PrintInfo));
				m_myLayout1.Draw(e.Graphics);
				m_ppi.CurPage++;
				if(m_ppi.CurPage >= m_myLayout1.Pages.Count || m_ppi.CurPage >= m_ppi.PrintPages){
					e.HasMorePages = false;
					m_ppi.CurDoc++;
					if(m_ppi.CurDoc >= m_ppi.m_mis.Count){
						m_ppi.Stopped = true;
					}
				}
				else{
					e.HasMorePages = true;
				}
				lock(m_ppi){
					if (m_ppi.Stopping){
						e.HasMorePages = false;
						return;
					}
				}
			}
		}
		/// <summary>
		/// Draws one list row. Cell dno sits at TopMargin + colh + dno * dh, and cells run left to
		/// right with the widths from CalcItemWidth. The entry at CurDoc is cast to MainInfo, so
		/// list printing needs MainInfo entries in m_mis. Text is inset 2 units inside each cell
		/// border.
		/// </summary>
		public void PrintLine(Graphics g,int dno,int colh,int dh,Font fnt)
		{
			MainInfo mi = (MainInfo)m_ppi.m_mis[m_ppi.CurDoc];
			Rectangle g_area;
			int pxpos = 0;
			for(int j = 0;j < m_ppi.PrintListItems.Length;j++){
				g_area = new Rectangle(m_ppi.LeftMargin + pxpos,
					m_ppi.TopMargin + dno * dh + colh,
					m_ppi.PrintListItems[j].Width,
					dh);
				g.DrawRectangle(new Pen(Brushes.Black),g_area);

				string disp = mi.GetItemData(m_ppi.PrintListItems[j].Keys);
				Image img = null;
				if(disp != null){
					g_area = new Rectangle(
						m_ppi.LeftMargin + pxpos + 2,
						m_ppi.TopMargin + dno * dh + 2 + colh,
						m_ppi.PrintListItems[j].Width-4,
						dh-4);

					g.DrawString(disp,fnt,Brushes.Black,g_area);
				}else if(img != null){
					//画像サイズは可変にする

					int w = (dh - 4) * img.Width/img.Height;
					int h = dh - 4;
					if(w > m_ppi.PrintListItems[j].Width - 4){
						w = m_ppi.PrintListItems[j].Width - 4;
						h = (m_ppi.PrintListItems[j].Width - 4) * img.Height/img.Width;
					}
					
					g.DrawImage(img,m_ppi.LeftMargin + pxpos + 2,m_ppi.TopMargin + dno * dh + 2 + colh,w,h);
				}
				pxpos += m_ppi.PrintListItems[j].Width;
			}
		}
		/// <summary>
		/// Shares the width among the columns in proportion to Len. A width of 600 with Lens 1 and
		/// 2 gives 200 and 400. Integer division can leave the total a few units short. If every
		/// Len is zero the division throws.
		/// </summary>
		public void CalcItemWidth(int width)
		{
			int total = 0;
			int x;
			for(x = 0;x < m_ppi.PrintListItems.Length;x++){
				total += m_ppi.PrintListItems[x].Len;
			}
			for(x = 0;x < m_ppi.PrintListItems.Length;x++){
				m_ppi.PrintListItems[x].Width = width * m_ppi.PrintListItems[x].Len/total;
			}
		}
		/// <summary>
		/// Joins the Key of each child of /top/DispBIJs in DispBIJ.xml under m_cdn with commas.
		/// With no file it returns an empty string. With the resolver set to null, the XML load
		/// resolves no external resources.
		/// </summary>
		public String GetAllKeys()
		{
			String allkeys = "";
			string fn1 = m_cdn+ "\\DispBIJ.xml";
			if(File.Exists(fn1)){
				XmlDocument xd = new XmlDocument();
				xd.XmlResolver = null;
				xd.Load(fn1);
				XmlNode xn;
				xn = xd.SelectSingleNode("/top/DispBIJs");
				for(int i = 0;i < xn.ChildNodes.Count;i++){
					string key = XmlUtil.GetInnerText(xn.ChildNodes[i],"Key","");
					if(allkeys != ""){
						allkeys += ",";
					}
					allkeys += key;
				}
			}
			return allkeys;
		}
		/// <summary>
		/// Filters each BIJ section item in place. Its text is split into entries, each starting at
		/// a line that begins with "(", and the lines that follow are joined on with CRLF. So
		/// "(1)a【x】", "b", "(2)c" gives "(1)a【x】\r\nb" and "(2)c". An item that yields no entries
		/// keeps its text.
		/// </summary>
		public void GetBijs(quaneTro.ixriTecDoc.DocSdoInfo dsi)
		{
			for(int i = 0;i < dsi.Sdos.Count;i++){
				quaneTro.ixriTecDoc.DocSdoRec dsr = (quaneTro.ixriTecDoc.DocSdoRec)dsi.Sdos[i];
				if(dsr.Sdo == "BIJ"){
					ArrayList bijar = new ArrayList();
					for(int j = 0;j < dsr.Items.Count;j++){
						bijar.Clear();
						quaneTro.ixriTecDoc.DocSdoItem dsi1 = (quaneTro.ixriTecDoc.DocSdoItem)dsr.Items[j];
						StringReader sr = new StringReader(dsi1.Text);
						string key = "";
						string s = "";
						s = sr.ReadLine();
						while(s != null){
							if(s.StartsWith("(")){
								if(key != ""){
									bijar.Add(key);
								}
								key = s;
							}else{
								if(key != ""){
									key += "\r\n";
								}
								key += s;
							}
							s = sr.ReadLine();
						}
						if(key != ""){
							bijar.Add(key);
						}
						if(bijar.Count > 0){
							// Entries are kept when the text before the first 【 is in the
							// Text/DispBIJ list. "All" means every key from DispBIJ.xml. An entry
							// with no 【, or with one at position 0, is dropped.
							string fitems = m_pfile.GetProfileString("Text","DispBIJ","All");
							if(fitems == "All"){
								fitems = GetAllKeys();
							}
							string[] attrs = fitems.Split(',');
							string eitems = "";
							for(int z = 0;z < bijar.Count;z++){
								s = (string)bijar[z];
								int zz = s.IndexOf("【");
								if(zz > 0){
									string ss = s.Substring(0,zz);
									if(StringUtil.IsAttrs(attrs,ss)){
										eitems += s+"\r\n";
									}
								}
							}
							dsi1.Text = eitems;
						}
					
					}
				}
			}
		}
		
		/// <summary>
		/// Builds a 1-bit glyph image for the given id, or returns null when either table is
		/// missing or the id is not found. The lookup is read as a short count at offset 0, then
		/// 6-byte entries with a 4-character id at 6i+2 and a short position at 6i+6. A non-numeric
		/// id string makes Convert.ToInt32 throw.
		/// </summary>
		public Image GetGaijiBitMapImage(byte[] gss,byte[] gss1,int id,int font)
		{
			if(gss == null || gss1 == null)
				return null;
			string vars;
			int ii;
			int total;
			int pos1 = -1;
			total = ByteFunc.SubShort(gss1,0);
			for(ii = 0;ii < total;ii++){
				vars = ByteFunc.SubString(gss1,6*ii+2,4);
				if(Convert.ToInt32(vars) == id){
					pos1 = ByteFunc.SubShort(gss1,6*ii+6);
					// Setting ii to total ends the search at the first match.
					ii = total;
				}
			}
			if(pos1 == -1){
				return null;
			}

			Bitmap btmp = new Bitmap(font,font,PixelFormat.Format1bppIndexed);
			BitmapData  bit = btmp.LockBits(new Rectangle(0,0,btmp.Width,btmp.Height),ImageLockMode.ReadWrite,btmp.PixelFormat);
			IntPtr setData = bit.Scan0;
			int setCount = 0;
			int i;
			for(ii = 0;ii < font;ii++){
				for(i = 0;i < font/8;i++){
					// The position is 1-based. Each glyph takes font * font / 8 bytes, so with
					// font 32 and position 3 the glyph starts at byte 256. Rows are written back
					// to back, which lines up with the bitmap only when a row of font/8 bytes
					// equals its stride, as with 32.
					byte bs = gss[(pos1-1)*(font*font/8) + ii*font/8 + i];
					// Bits are inverted before they are written into the bitmap.
					bs =(byte) (bs ^ 0xff);
					Marshal.WriteByte(setData,setCount,bs);
					setCount++;
				}
			}
			btmp.UnlockBits(bit);
			MemoryStream ms1 = new MemoryStream();
			// Saving to a stream and reloading gives an image that stays valid after btmp is
			// disposed.
			btmp.Save(ms1,ImageFormat.Bmp);
			btmp.Dispose();
			Image img = Image.FromStream(ms1);
			return img;
		}


		/// <summary>
		/// Splits the document into pages of positioned records in dsi.Pages, which PrintPage draws
		/// later. The sizes are in units of a 2100-wide page scaled by lw: with lw 1050, a
		/// TopMargin of 100 becomes 50. The text area is 2000 by 2800 units less the margins.
		/// </summary>
		public void PageDiv(Graphics g,DlClass dlc,string docno,quaneTro.ixriTecDoc.DocSdoInfo dsi,Font fnt,int fs,int gkan)
		{
			SizeF szz = g.MeasureString("A",fnt);
			SizeF sz = g.MeasureString("山",fnt);
			int topmargin = (int)((float)m_ppi.TopMargin*m_ppi.lw/2100);
			int lineh = fs + gkan;
			int leftmargin = (int)((float)m_ppi.LeftMargin*m_ppi.lw/2100);
			// A character is placed before the line-full test is repeated, so a line can pass
			// max_w by one character.
			int max_w = (int)((float)(2000 - m_ppi.LeftMargin-m_ppi.RightMargin)*m_ppi.lw/2100);
			int max_h = (int)((float)(2800 - m_ppi.TopMargin-m_ppi.ButtomMargin)*m_ppi.lw/2100);
			StringUtil su = new StringUtil();
			string tagbuf="";
			int aatag = 0;
			int amptag = 0;
			int pastag = 0;
			int spantag = 0;
			int utag = 0;
			int hantag = 0;
			
			int now_w = 0;
			int now_x = leftmargin;

			quaneTro.ixriTecDoc.DocSdoPage dsp = new quaneTro.ixriTecDoc.DocSdoPage();
			int now_h = topmargin;
			for(int i = 0;i < dsi.Sdos.Count;i++){
				quaneTro.ixriTecDoc.DocSdoRec dsr = (quaneTro.ixriTecDoc.DocSdoRec)dsi.Sdos[i];
				for(int j = 0;j < dsr.Items.Count;j++){
					quaneTro.ixriTecDoc.DocSdoItem dsi1 = (quaneTro.ixriTecDoc.DocSdoItem)dsr.Items[j];
					if(dsi1.Type == "EMI"){
						byte[] imagedata = dlc.GetDDImageData(docno,dsi1.ID);
			
						if(imagedata != null){
							MemoryStream ms = null;
							if(dsi1.Pcompress == 6){
								MemoryStream msg = new MemoryStream(imagedata);
								Bitmap btmp = new Bitmap(msg);
								ms = new MemoryStream();
								btmp.Save(ms,ImageFormat.Bmp);
							}else{
								ms = new MemoryStream(imagedata);
							}
							if(ms  != null){
								Image img = Image.FromStream(ms);
								int img_w = img.Width;
								int img_h = img.Height;
								// An image wider than the text area is shrunk in proportion. With
								// lw 700 and max_w 600, its width becomes 600 * 2100 / 700 = 1800
								// units.
								if(img_w * m_ppi.lw/2100 > max_w){
									img_w = (int)(max_w*2100/m_ppi.lw);
									img_h = img.Height*img_w/img.Width;
								}

								if(now_h + img_h * m_ppi.lw/2100 > max_h){
									now_h = topmargin;
									dsi.Pages.Add(dsp);	
									dsp = new quaneTro.ixriTecDoc.DocSdoPage();
								}
								quaneTro.ixriTecDoc.DocRec dr0 = new quaneTro.ixriTecDoc.DocRec();
								dr0.m_stat = 256;			//画像
								dr0.m_x = leftmargin;
								dr0.m_y = now_h;
								// For images, m_fs and m_color hold the width and height in
								// unscaled units. PrintPage scales them when drawing.
								dr0.m_fs = img_w;
								dr0.m_color = img_h;	//テンポラリ所
								dr0.m_ss = img;
								dsp.Recs.Add(dr0);
								now_h += (int)((float)dr0.m_color*m_ppi.lw/2100);
							}
						}
					}else{
						char[] da = dsi1.Text.ToCharArray();
						for(int k = 0;k < da.Length;k++){
							// CR is ignored and only LF starts a new line. On a page break the new
							// line starts at topmargin without adding lineh.
							if(da[k] == '\r'){
							}else if(da[k] == '\n'){
								if(now_h + lineh > max_h){
									now_h = topmargin;
									dsi.Pages.Add(dsp);	
									dsp = new quaneTro.ixriTecDoc.DocSdoPage();
								}else{
									now_h += lineh;
								}
								quaneTro.ixriTecDoc.DocRec dr0 = new quaneTro.ixriTecDoc.DocRec();
								dr0.m_ss = null;
								dr0.m_x = -1;
								dr0.m_y = -1;
								dr0.m_stat = 16;			//改行
								dsp.Recs.Add(dr0);
								now_x = leftmargin;
								now_w = 0;
							}else if(da[k] == '<'){
								aatag = 1;
								tagbuf = "";
							}else if(da[k] == '>'){
								aatag = 0;
								if(tagbuf.ToLower() == "br"){
									if(now_h + lineh > max_h){
										now_h = topmargin;
										dsi.Pages.Add(dsp);	
										dsp = new quaneTro.ixriTecDoc.DocSdoPage();
									}else{
										now_h += lineh;
									}
									now_x = leftmargin;
									now_w = 0;
								}else if(tagbuf.ToLower() == "sb"){
									pastag = 1;
								}else if(tagbuf.ToLower() == "/sb"){
									pastag = 0;
								}else if(tagbuf.ToLower() == "sp"){
									spantag = 1;
								}else if(tagbuf.ToLower() == "/sp"){
									spantag = 0;
								}else if(tagbuf.ToLower() == "u"){
									utag = 1;
								}else if(tagbuf.ToLower() == "/u"){
									utag = 0;
								}else if(tagbuf.ToLower() == "han"){
									hantag = 1;
								}else if(tagbuf.ToLower() == "/han"){
									hantag = 0;
								}else if(tagbuf.IndexOf("GAI ") == 0){
									int id = su.GetTagValInt(tagbuf,"ID",-1);
									if(id > -1){
										// The glyph is looked up at 32 pixels but takes the width
										// of a full-width character on the line.
										Image img = GetGaijiBitMapImage(m_gaiji,m_gindex,id,32);
										if(img != null){
											if(now_w >= max_w){
												if(now_h + lineh > max_h){
													now_h = topmargin;
													dsi.Pages.Add(dsp);	
													dsp = new quaneTro.ixriTecDoc.DocSdoPage();
												}else{
													now_h += lineh;
												}
												now_w = 0;
												now_x = leftmargin;
											}

											quaneTro.ixriTecDoc.DocRec dr0 = new quaneTro.ixriTecDoc.DocRec();
											dr0.m_stat = 256;			//外字
											dr0.m_x = now_x;
											dr0.m_y = now_h;
											dr0.m_fs = fs;
											dr0.m_color = fs;	//テンポラリ所
											dr0.m_ss = img;
											dsp.Recs.Add(dr0);
											now_x += (int)sz.Width;
											now_w += (int)sz.Width;
										}
									}
								}
							}else if(da[k] == '&'){
								amptag = 1;
							}else if(da[k] == ';' && amptag == 1){
								amptag = 0;
							}else if(aatag == 0){
								if(amptag == 0){
									if(now_w >= max_w){
										if(now_h + lineh > max_h){
											now_h = topmargin;
											dsi.Pages.Add(dsp);	
											dsp = new quaneTro.ixriTecDoc.DocSdoPage();
										}else{
											now_h += lineh;
										}
										now_w = 0;
										now_x = leftmargin;
									}

									quaneTro.ixriTecDoc.DocRec dr0 = new quaneTro.ixriTecDoc.DocRec();
									dr0.m_ss = (object)da[k];
									int st = 0;
									// ASCII characters and those under the sb, sp or han flags
									// advance by the width of "A". All others advance by the width
									// of "山".
									if(da[k] < 128){
										st = 1;
									}
									if(pastag == 1){
										dr0.m_stat |= 1;			//縦横比固定
										st = 1;
									}
									if(spantag == 1){
										dr0.m_stat |= 2;			//横2倍
										st = 1;
									}
									if(utag == 1){
										dr0.m_stat |= 4;			//下線
									}
									if(hantag == 1){
										dr0.m_stat |= 8;
										st = 1;
									}
									dr0.m_x = now_x;
									dr0.m_y = now_h;
									if(st == 1){
										dr0.m_fs = fs/2;	//テンポラリ所
										now_x += (int)szz.Width;
										now_w += (int)szz.Width;
									}else{
										dr0.m_fs = fs;	//テンポラリ所
										now_x += (int)sz.Width;
										now_w += (int)sz.Width;
									}
									dsp.Recs.Add(dr0);
								}
							}else{
								tagbuf += da[k];
							}
						}
					}
				}
			}
			// The last page is always added, so a document with no items still has one page.
			dsi.Pages.Add(dsp);	
		}
		/// <summary>
		/// Draws one page made by PageDiv. Image records (256) are scaled by lw/2100, while their x
		/// and y are used as they are. Records below 16, whatever flag bits they carry, are drawn
		/// as single characters in fnt. Line-break records (16) draw nothing.
		/// </summary>
		public void PrintPage(Graphics g,quaneTro.ixriTecDoc.DocSdoInfo dsi,int CurPage,Font fnt)
		{
			quaneTro.ixriTecDoc.DocSdoPage dsp = (quaneTro.ixriTecDoc.DocSdoPage)dsi.Pages[CurPage];
			for(int i = 0;i < dsp.Recs.Count;i++){
				string s = "";
				if(dsp.Recs[i].m_stat == 256){	//画像
					float x = dsp.Recs[i].m_x;
					float y = dsp.Recs[i].m_y;
					float w = dsp.Recs[i].m_fs*m_ppi.lw/2100;
					float h = dsp.Recs[i].m_color*m_ppi.lw/2100;
					g.DrawImage((Image)dsp.Recs[i].m_ss,new Rectangle((int)x,(int)y,(int)w,(int)h));
				}else if(dsp.Recs[i].m_stat < 16){
					if(dsp.Recs[i].m_ss != null){
						s = "" + (char)dsp.Recs[i].m_ss;
					}
					g.DrawString(s,fnt,Brushes.Black,(float)dsp.Recs[i].m_x,(float)dsp.Recs[i].m_y);
				}
			}
		}
		public void TextPrint(PrintPageEventArgs e)
		{
			String fontName = m_pfile.GetProfileString("TextPrint","Font","ＭＳ ゴシック");
            int fontSize = m_pfile.GetProfileInt("TextPrint","FontSize",10);
            int gyokan = m_pfile.GetProfileInt("TextPrint","GyouKan",5);
            Font fnt = new Font(new FontFamily(fontName), 
                fontSize);


			String docno = (String)m_ppi.m_mis[m_ppi.CurDoc];

			bool sts = true;
			DlClass pr = new DlClass();
			// m_dsi carries the paginated document across page events. Null means a new document
			// must be loaded and split. The BIJ filter runs only when sections were chosen and
			// Text/AllBIJ is false.
			if(m_dsi == null){
				string data = pr.GetSaveText(docno);
					m_dsi = pr.MakemyuPatDoc(data,m_ppi.Sdo);
				if(m_dsi != null){
					if(m_ppi.Sdo != null && !m_pfile.GetProfileBool("Text","AllBIJ",true)){
						GetBijs(m_dsi);
					}
					PageDiv(e.Graphics,pr,docno,m_dsi,fnt,fontSize,gyokan);
				}else{
					sts = false;
					// If the document cannot be parsed, it is skipped and the job ends without
					// drawing a page.
					m_ppi.m_pd = null;
				}
			}
			if(sts){

				this.Invoke(new PrintInfoDelegate(PrintInfo));
				PrintPage(e.Graphics,m_dsi,m_ppi.CurPage,fnt);
				m_ppi.CurPage++;
				// After the last page the cursors reset and m_dsi is cleared, so the worker's next
				// job starts on the next document.
				if(m_ppi.CurPage >= m_dsi.Pages.Count){
					e.HasMorePages = false;
					m_ppi.CurPage = 0;
					m_ppi.CurDoc++;
					m_dsi = null;
					if(m_ppi.CurDoc >= m_ppi.m_mis.Count){
						m_ppi.Stopped = true;
					}
				}
				else{
					e.HasMorePages = true;
				}
			}else{
				e.HasMorePages = false;
				m_ppi.CurPage = 0;
				m_ppi.CurDoc++;
				if(m_ppi.CurDoc >= m_ppi.m_mis.Count){
					m_ppi.Stopped = true;
				}
			}
			fnt.Dispose();

			lock(m_ppi){
				if (m_ppi.Stopping){
					e.HasMorePages = false;
					return;
				}
			}
		}
		public void ListPrint(PrintPageEventArgs e)
		{
			RectangleF vcb = e.Graphics.VisibleClipBounds;
			if(vcb.Width == 0 && vcb.Height == 0){	//Mono の印刷ではクリップ領域が空なので用紙の大きさ（ポイント）
				// PageBounds is in hundredths of an inch and the graphics unit is points, so the
				// factor is 0.72. A width of 850 becomes 612.
				vcb = new RectangleF(0,0,e.PageBounds.Width*0.72F,e.PageBounds.Height*0.72F);
			}
			// Landscape lists are drawn rotated 90 degrees about the shifted origin.
			if(m_ppi.ListOrientation){
				e.Graphics.TranslateTransform(vcb.Width,0);
				e.Graphics.RotateTransform((float)(90));
			}
			int rows = m_pfile.GetProfileInt("ListForm","PrnRowHeight",60);
			string fontName = m_pfile.GetProfileString("ListForm","PrnFontName","ＭＳ ゴシック");
            int fontSize = m_pfile.GetProfileInt("ListForm","PrnFontSize",9);
            Font fnt = new Font(fontName, fontSize);
			Font smallfnt = new Font(fontName, (float)9);
			SizeF s = e.Graphics.MeasureString("山",fnt);
			SizeF s1 = e.Graphics.MeasureString("A",smallfnt);

			int smallheight = (int)s1.Height + (int)2;
			int rowheight = (int)s.Height + 4;
			// PrnRowHeight is the row height, not a row count. A height of 792 with margins 40 and
			// 40 and a header of 16 gives (792 - 80 - 16) / 60 = 11 rows.
			int rows1 = ((int)vcb.Height-m_ppi.TopMargin - m_ppi.ButtomMargin - rowheight)/rows;
			int width = (int)vcb.Width-m_ppi.LeftMargin - m_ppi.RightMargin;
			CalcItemWidth(width);
			e.Graphics.DrawString("("+(m_ppi.CurPage+1).ToString()+")",fnt,
				Brushes.Black,m_ppi.LeftMargin + width/2 - 10,m_ppi.TopMargin);
			int pxpos = 0;
			for(int j = 0;j < m_ppi.PrintListItems.Length;j++){
				Rectangle g_area = new Rectangle(
					m_ppi.LeftMargin + pxpos,m_ppi.TopMargin + smallheight,
					m_ppi.PrintListItems[j].Width,rowheight);
				e.Graphics.DrawRectangle(new Pen(Brushes.Black),g_area);
				
				g_area = new Rectangle(
					m_ppi.LeftMargin + pxpos + 2,m_ppi.TopMargin + 2 + smallheight,
					m_ppi.PrintListItems[j].Width-4,rowheight-4);
				e.Graphics.DrawString(m_ppi.PrintListItems[j].Title,fnt,Brushes.Black,g_area);
				pxpos += m_ppi.PrintListItems[j].Width;
			}
			for(int i = 0;i < rows1;i++){
				PrintLine(e.Graphics,i,
					rowheight + smallheight,
					rows,fnt);
				this.Invoke(new PrintInfoDelegate(PrintInfo));
				// Every row moves CurDoc on. When the list runs out, the job ends mid-page and the
				// print run stops.
				m_ppi.CurDoc++;
				if(m_ppi.CurDoc >= m_ppi.m_mis.Count){
					e.HasMorePages = false;
					m_ppi.Stopped = true;
					return;
				}
			}
			m_ppi.CurPage++;
			e.HasMorePages = true;
		}
		/// <summary>
		/// Sets the paper source and point units for each page. It also derives the origin and a
		/// 95% drawing size, which SLayoutPrint replaces on its first page. Any other style,
		/// including 0, draws nothing and ends the run.
		/// </summary>
		private void pd_Print(object sender, PrintPageEventArgs e)
		{
			if(m_ppi.pSource != null){
				e.PageSettings.PaperSource = m_ppi.pSource;
			}
	
			e.Graphics.PageUnit=GraphicsUnit.Point;
			m_ppi.ly = e.MarginBounds.Top ;
			m_ppi.lx = e.MarginBounds.Left + m_ppi.LeftMargin;

			m_ppi.lw = e.MarginBounds.Width*0.95F;
			m_ppi.lh = e.MarginBounds.Bottom*0.95F;
			
			if(m_ppi.PrintStyle == 1)	//抄録印刷
				SLayoutPrint(e);
			else
			if(m_ppi.PrintStyle == 2)	//テキスト印刷
				TextPrint(e);
			else
			if(m_ppi.PrintStyle == 3)	//一覧印刷
				ListPrint(e);
			else
				m_ppi.Stopped = true;
		}
		/// <summary>
		/// Lets the worker thread run PrintInfo on the UI thread through Invoke.
		/// </summary>
		private delegate void PrintInfoDelegate();

		/// <summary>
		/// Runs off the UI thread. StandardPrintController prints without the usual status dialog.
		/// The handlers are attached once, and then each loop pass runs one Print job until a
		/// handler sets Stopped or a stop is requested. With an empty list, the style 2 branch
		/// indexes m_mis and throws, and the error is shown by RunWorkerCompleted.
		/// </summary>
		private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
		{
			m_pd.PrintController = new StandardPrintController();
			m_pd.PrintPage += new PrintPageEventHandler(pd_Print);
			m_pd.EndPrint  += new PrintEventHandler(pd_EndPrint);

			m_ppi.CurDoc = 0;
			while(!m_ppi.Stopped){
				lock(m_ppi){
					if (m_ppi.Stopping)
							break;
				}
				if(m_ppi.PrintStyle == 1){	//抄録
					if(!LayOneDocument()){
						m_pd.DocumentName = (String)m_ppi.m_mis[m_ppi.CurDoc];
					}else{
						m_pd.DocumentName = "抄録印刷";
					}
				}else
				if(m_ppi.PrintStyle == 2){
					m_pd.DocumentName = (String)m_ppi.m_mis[m_ppi.CurDoc];
				}else
				if(m_ppi.PrintStyle == 3)	//一覧印刷
					m_pd.DocumentName = "一覧印刷";
				m_ppi.CurPage = 0;
				// Each job starts at StartPage, counted from 1.
				if(m_ppi.StartPage > 1)
					m_ppi.CurPage = m_ppi.StartPage - 1;

				m_ppi.CurDiv = 0;
				m_ppi.m_pagear = null;
				this.Invoke(new PrintInfoDelegate(PrintInfo));
				m_pd.Print();
			}
		}
		private void pd_EndPrint(object sender,PrintEventArgs e)
		{
			// Runs after every job and closes m_ppi.m_pd only when it is set.
			if(m_ppi.m_pd != null){
				m_ppi.m_pd.Close();
				m_ppi.m_pd = null;
			}
		}

		/// <summary>
		/// Only requests a stop. The current page finishes, and the handlers and worker loop read
		/// the flag under the same lock.
		/// </summary>
		private void button1_Click(object sender, System.EventArgs e)
		{
			lock(m_ppi){
				m_ppi.Stopping = true;
			}
		}

		/// <summary>
		/// Runs on the UI thread. Any worker exception is shown. DialogResult is set to OK in every
		/// case, which closes the form when it was shown modally.
		/// </summary>
		private void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
		{
			if(e.Error != null){
				MessageBox.Show(this, e.Error.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
