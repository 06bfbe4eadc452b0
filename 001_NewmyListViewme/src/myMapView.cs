/*
 * Draws a scrollable grid of cells inside a UserControl. Column headers run along the top and row
 * headers, with vertical text, run down the left. Paint and every scroll-bar value change go
 * through DrawForm, which resets the scroll ranges, copies the bar values into m_scrx/m_scry and
 * the control size into m_formw/m_formh, then paints cells and headers shifted by those offsets.
 * Mouse handlers resize columns and rows by their header edges and select cells by click,
 * Ctrl-click, Shift-click box or drag rectangle; changed cells are queued in RedrawCells and
 * repainted by the parameterless DrawCell. Ctrl and Shift state comes from key events, and Ctrl+C
 * puts the selection on the clipboard as fixed-width text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;

namespace SyriRel {
	public class myMapView : UserControl {
		/// <summary>
		/// Both bars are docked and wired only by SetScrollBar during Load; their Value is the
		/// scroll offset that DrawForm copies into m_scrx and m_scry.
		/// </summary>
		public VScrollBar vsbar1 = new VScrollBar();
		public HScrollBar hsbar1 = new HScrollBar();
		public System.Collections.ObjectModel.Collection<myColMapHeader> Columns = new System.Collections.ObjectModel.Collection<myColMapHeader>();
		public System.Collections.ObjectModel.Collection<myMapViewItem> Items = new System.Collections.ObjectModel.Collection<myMapViewItem>();
		public System.Collections.ObjectModel.Collection<myMapViewCell> SelectedCells = new System.Collections.ObjectModel.Collection<myMapViewCell>();
		/// <summary>
		/// Row index of the first selected cell in row-major order as found by SetSelect, or -1
		/// when nothing is selected.
		/// </summary>
		public int SelectedCell=-1;
		/// <summary>
		/// Cells whose selection flag changed and still need repainting; the parameterless DrawCell
		/// paints them and empties the list.
		/// </summary>
		public System.Collections.ObjectModel.Collection<myMapViewCell> RedrawCells = new System.Collections.ObjectModel.Collection<myMapViewCell>();
		public int ColHeight = 20;
		/// <summary>
		/// The wheel step is Height/5*WhellJump, so a 400-pixel-high control moves 80*5 = 400
		/// pixels per notch.
		/// </summary>
		public int WhellJump = 5;
		/// <summary>
		/// RowHeaderHeight is the height of the top header band and the y where the first row
		/// starts; ColumnHeaderWidth is the width of the left band and the x where the first column
		/// starts (see GetCellX/GetCellY).
		/// </summary>
		public int RowHeaderHeight=20;
		public int ColumnHeaderWidth=20;
		public int m_layw=2100;
		public int m_layh=3200;
		public int m_dw=-1;
		public int m_dh=-1;
		/// <summary>
		/// Scroll offsets subtracted from every content coordinate when drawing and hit-testing;
		/// they are refreshed from the bars at each DrawForm.
		/// </summary>
		public int m_scrx=0;
		public int m_scry=0;
		public int	m_formw=0;
		public int	m_formh=0;

		/// <summary>
		/// Header being resized by a drag; both are reassigned on each left MouseDown and read by
		/// MouseMove.
		/// </summary>
		private myColMapHeader m_col=null;
		private myMapViewItem  m_mvi=null;
		/// <summary>
		/// Last pointer position during a resize drag; it is updated after each step, so the size
		/// changes by the delta since the previous move, not since the press.
		/// </summary>
		public int m_mdownx=-1;
		public int m_mdowny=-1;
		/// <summary>
		/// Anchor cell for Shift-click box selection; a plain click or an anchorless Shift-click
		/// sets it, and clicking off the cells clears it.
		/// </summary>
		public myMapViewCell m_cell = null;
		/// <summary>
		/// Each flag is 1 while its key is held: set in KeyDownFunc and cleared in KeyUpFunc, which
		/// the control and both scroll bars all feed.
		/// </summary>
		public int m_shiftkey=0;
		public int m_ctrlkey=0;

		private System.ComponentModel.IContainer components = null;

		public delegate void myMapViewShowLined(int no,myMapViewItem lvi);
		/// <summary>
		/// Raised by DrawRow for a row after its Visible flag has been updated.
		/// </summary>
		public event myMapViewShowLined ShowLined = null;
		void myMapView_ShowLined(int no,myMapViewItem lvi){
			if(ShowLined!=null){
				ShowLined((int)no,lvi);
			}
		}
		public bool MultLine=true;
		public bool UpDown=false;

		/// <summary>
		/// Set to 0 when a left press lands in the top 24-pixel band away from any resize edge,
		/// otherwise reset to -1 on each press.
		/// </summary>
		public int m_mcmode=-1;
		/// <summary>
		/// DrawForm paints only while this is null.
		/// </summary>
		public ArrayList m_chgrow=null;
		public int m_ud=0;
		/// <summary>
		/// Drag rectangle: X,Y is the client point of the first move, and Width/Height are the
		/// signed extent to the current pointer, negative when dragging left or up.
		/// </summary>
		public class MovePosition{
			public int X;
			public int Y;
			public int MaxX;
			public int MaxY;
			public int MinX;
			public int MinY;
			public int Width;
			public int Height;
			public MovePosition(int x,int y,int width,int height){
				X=x;
				Y=y;
				Width=width;
				Height=height;
			}
		}
		/// <summary>
		/// Orders cells by row, then by column, so Copy reads the selection in reading order.
		/// </summary>
		public class CellComparer : IComparer {
			public int Compare(object x,object y){
				myMapViewCell cx=(myMapViewCell)x;
				myMapViewCell cy=(myMapViewCell)y;
				int ret=0;
				if(cx.Row < cy.Row){
					ret=-1;
				}else if(cx.Row > cy.Row){
					ret=1;
				}else if(cx.Col < cy.Col){
					ret=-1;
				}else if(cx.Col > cy.Col){
					ret=1;
				}
				return(ret);
			}
		}
		/// <summary>
		/// Null when no drag is in progress; DragFunc creates it on the first left-button move and
		/// MouseUp clears it.
		/// </summary>
		public MovePosition m_mmstart=null;
		public int Danraku=1;
		public myMapView() {
			InitializeComponent();
			// The wheel is hooked on the control and on both bars, so wheeling over either bar
			// also scrolls vertically.
			MouseWheel +=new MouseEventHandler(myListView_MouseWheel);
			vsbar1.MouseWheel +=new MouseEventHandler(vsbar1_MouseWheel);
			hsbar1.MouseWheel +=new MouseEventHandler(hsbar1_MouseWheel);
		}
		public delegate void myMapViewSelectedIndexChanged(object sender,EventArgs e);
		public delegate void myMapViewColumnClick(object sender,ColumnClickEventArgs e);
		public event myMapViewSelectedIndexChanged SelectedIndexChanged = null;
		public event myMapViewColumnClick ColumnClick = null;
		protected virtual void OnSelectedIndexChanged(EventArgs e){
			if(SelectedIndexChanged!=null){
				SelectedIndexChanged(this,e);
			}
		}
		void myMapView_SelectedIndexChanged(object sender,EventArgs e){
			if(SelectedIndexChanged!=null){
				SelectedIndexChanged(sender,e);
			}
		}
		void myMapView_ColumnClick(object sender,ColumnClickEventArgs e){
			if(ColumnClick!=null){
				ColumnClick(sender,e);
			}
		}

		/// <summary>
		/// A negative Delta scrolls down one step unless that would reach
		/// Maximum-m_formh+ColHeight+5; in that case it jumps to Maximum-m_formh+ColHeight+10 if
		/// that value is in range. Example with step 400, Maximum 1050, m_formh 400: from 100 it
		/// goes to 500, then 900 is past 675, so it jumps to 680. A positive Delta steps up and
		/// clamps at 0.
		/// </summary>
		public void MouseWheelFunc(MouseEventArgs e,bool scr) {
			if(e.Delta<0){
				if(vsbar1.Value+(Height/5*WhellJump) < vsbar1.Maximum-m_formh+ColHeight+5){
					vsbar1.Value+=Height/5*WhellJump;
				}else{
					if( vsbar1.Maximum-m_formh+ColHeight+10 >= vsbar1.Minimum 
						&& vsbar1.Maximum-m_formh+ColHeight+10 <= vsbar1.Maximum){
						vsbar1.Value=vsbar1.Maximum-m_formh+ColHeight+10;
					}
				}
			}else if(e.Delta>0) {
				if(vsbar1.Value < Height/5*WhellJump){
					vsbar1.Value=0;
				}else{
					vsbar1.Value-=Height/5*WhellJump;
				}
			}
		}

		void myListView_MouseWheel(object sender,MouseEventArgs e){
			MouseWheelFunc(e,false);
		}
		void vsbar1_MouseWheel(object sender,MouseEventArgs e){
			MouseWheelFunc(e,true);
		}
		void hsbar1_MouseWheel(object sender,MouseEventArgs e){
			MouseWheelFunc(e,true);
		}
		/// <summary>
		/// Returns the horizontal bar's height when it is visible, else 0; DragScrool uses it to
		/// move the bottom and right auto-scroll zones inward.
		/// </summary>
		public int ScrollHeight(HScrollBar hsbar){
			int ss=0;

			if(hsbar.Visible){
				ss=hsbar.Height;
			}
			return(ss);
		}
		void vsbar1_ValueChanged(object sender, System.EventArgs e){
			// Each value change repaints the whole grid with a fresh Graphics; DrawForm reads the
			// new Value itself.
			Graphics g = this.CreateGraphics();
			DrawForm(g);
			g.Dispose();
		}
		void hsbar1_ValueChanged(object sender, System.EventArgs e){
			Graphics g = this.CreateGraphics();
			DrawForm(g);
			g.Dispose();
		}
		public void KeyUpFunc(KeyEventArgs e){
			if(e.KeyCode == Keys.ControlKey){
				m_ctrlkey=0;
			}else if(e.KeyCode == Keys.ShiftKey){
				m_shiftkey=0;  
			}
		}
		void vsbar1_KeyUp(System.Object send, KeyEventArgs e){
			KeyUpFunc(e);
		}
		/// <summary>
		/// Queues every selected cell for repaint before clearing its flag, so a following
		/// DrawCell() paints it back to white.
		/// </summary>
		public void ClearSelect(){
			RedrawCells.Clear();
			for( int row=0; row <Items.Count; row++){
				for (int col=0; col<Items[row].Cells.Count; col++){
					if(Items[row].Cells[col].Selected){
						RedrawCells.Add( Items[row].Cells[col]);
						Items[row].Cells[col].Selected=false;
					}
				}
 			}
			SelectedCells.Clear();
			SelectedCell=-1;
			m_cell=null;
		}
		/// <summary>
		/// Splits one row's tab-joined text into cells and each cell into its lines, e.g. "a\tb\nc"
		/// gives [["a"],["b","c"]].
		/// </summary>
		public string[][] DivCopyDat(string line){
			string[] ss=line.Split('\t');
			string[][] zz=new string[ss.Length][];
			for(int ii=0;ii<ss.Length;ii++){
				zz[ii]=ss[ii].Split('\n');
			}
			return(zz);
		}
		/// <summary>
		/// Returns the most lines held by any one cell, which is how many text lines the row needs;
		/// 0 for an empty array.
		/// </summary>
		public int GetMaxDat(string[][] tmp){
			int max=0;
			for(int ii=0;ii<tmp.Length;ii++){
				if(tmp[ii].Length > max){
					max=tmp[ii].Length;
				}
			}
			return(max);
		}
		/// <summary>
		/// Measures in bytes of Encoding.Default rather than in chars, so padding follows the byte
		/// count of that code page.
		/// </summary>
		public int GetStringLength(string msg){
			System.Text.Encoding enc = System.Text.Encoding.Default;
			byte[] b = enc.GetBytes(msg);
			return(b.Length);
		}
		public string MakeLoopMoji(char cc,int len){
			char[] ss=new char[len];
			for( int ii=0;ii < len; ii++){
				ss[ii]=cc;
			}
			string tmp=new string(ss);
			return(tmp);
		}
		/// <summary>
		/// Pads ss with cc up to len bytes, on the right when attr is 0 and on the left otherwise.
		/// A longer string is left as it is, e.g. "ab" with len 5 gives "ab   ".
		/// </summary>
		public string StringFmt(string ss ,char cc,int len ,int attr){
			string newstr="";
			string tmp=""; 
			int llen=GetStringLength(ss);
			if(len-llen>0){
				tmp=MakeLoopMoji(cc,(len - llen));
			}
			if(attr==0){
				newstr=ss+tmp;
			}else{
				newstr=tmp+ss;
			}
			return(newstr);
		}
		/// <summary>
		/// Returns line number no of a cell padded to len, or len blanks when the cell has fewer
		/// lines, so shorter cells keep later columns aligned.
		/// </summary>
		public string GetCellOutText(string[] dat, int no,int len){
			string msg="";
			if(no < dat.Length){
				msg=StringFmt(dat[no],' ',len,0);
			}else{
				msg=StringFmt("",' ',len,0);
			}
			return(msg);
		}
		/// <summary>
		/// Sorts the selected cells, joins each row's cells with tabs, then writes each row as many
		/// lines as its tallest cell, every cell padded to 20 bytes, with a dashed line between
		/// rows. Unselected columns between selected cells leave no gap. Example: a row holding "a"
		/// and "b\nc" prints "a" and "b" padded, then 20 blanks and "c".
		/// </summary>
		public void Copy(){
			ArrayList cells = new ArrayList();
			for (int ii=0;ii<SelectedCells.Count;ii++){
				cells.Add(SelectedCells[ii]);
			}
			CellComparer comparer = new CellComparer();
			cells.Sort(comparer);
			ArrayList newdat=new ArrayList();
			string msg=null;
			int rr=-1;
			for(int ii=0;ii<cells.Count;ii++){
				myMapViewCell cl=(myMapViewCell)cells[ii];
				// A new row starts here, so the previous row's text is split and stored first.
				if(cl.Row!=rr){
					if(msg != null){
						string[][] zz=DivCopyDat(msg);
						newdat.Add(zz);
					}
					// CRLF becomes LF so that DivCopyDat can split lines on '\n' alone.
					msg=cl.Text.Replace("\r\n","\n");
					rr=cl.Row;
				}else {
					msg+="\t";
					msg+=cl.Text.Replace("\r\n","\n");
				}
			}
			// Flushes the last row, which the loop never reaches.
			if(msg!=null){
				string[][] zz=DivCopyDat(msg);
				newdat.Add(zz);
			}
			ArrayList sss=new ArrayList();
			msg="";
			for(int iii=0 ;iii < newdat.Count; iii ++){
				string[][] zz=(string[][])newdat[iii];
					int llen=GetMaxDat(zz);
				for(int  ii=0; ii< llen ; ii++){
					for(int  jj=0; jj < zz.Length;  jj ++){
						msg+=GetCellOutText( zz[jj] , ii, 20 );
					}
					msg+="\r\n";
				}
				if(iii<newdat.Count-1){
					msg+="--------------------------------------\r\n";
				}
			}
			// With nothing selected the clipboard receives an empty string.
			Clipboard.SetDataObject(msg);
		}
		/// <summary>
		/// scr is true when the key came from a scroll bar; the arrow keys are marked handled there
		/// so the bars do not scroll from the keyboard. C copies only while the Ctrl flag is set.
		/// </summary>
		public void KeyDownFunc(object send, KeyEventArgs e,bool scr){
			if(e.KeyCode == Keys.ControlKey){
				m_ctrlkey=1;
			}else if(e.KeyCode == Keys.ShiftKey){
				m_shiftkey=1;  
			}else if(e.KeyCode == Keys.Up || e.KeyCode == Keys.Left){
				if(scr){
					e.Handled = true;
				}
			}else if(e.KeyCode == Keys.Down || e.KeyCode == Keys.Right){
				if(scr){
					e.Handled = true;
				}
			}else if(e.KeyCode == Keys.C){
				if(m_ctrlkey==1){
					Copy();
				}
			}
		}
		void vsbar1_KeyDown(System.Object send, KeyEventArgs e){
			KeyDownFunc(send,e,true);
		}
		void hsbar1_KeyUp(System.Object send, KeyEventArgs e){
			KeyUpFunc(e);
		}
		void hsbar1_KeyDown(System.Object send, KeyEventArgs e){
			KeyDownFunc(send,e,true);
		}
		/// <summary>
		/// Must run once: each call adds the bars again and attaches the handlers again. The docked
		/// bars sit inside the client area over the right and bottom edges of the drawing.
		/// </summary>
		public void SetScrollBar(){
			vsbar1.Dock= DockStyle.Right;
			Controls.Add(vsbar1);
			hsbar1.Dock= DockStyle.Bottom;
			Controls.Add(hsbar1);
			vsbar1.ValueChanged += new System.EventHandler(vsbar1_ValueChanged);
			hsbar1.ValueChanged += new System.EventHandler(hsbar1_ValueChanged);
			vsbar1.KeyUp += new System.Windows.Forms.KeyEventHandler(vsbar1_KeyUp);
			vsbar1.KeyDown += new System.Windows.Forms.KeyEventHandler(vsbar1_KeyDown);
			hsbar1.KeyUp += new System.Windows.Forms.KeyEventHandler(hsbar1_KeyUp);
			hsbar1.KeyDown += new System.Windows.Forms.KeyEventHandler(hsbar1_KeyDown);
		}
		private void myMapView_Load(object sender, EventArgs e){
			// Replaces the White background set in InitializeComponent.
			this.BackColor = System.Drawing.Color.Transparent;
			SetScrollBar();
		}
		private void SortByColumn(){
		} 
		/// <summary>
		/// Renumbers the columns so that m_no matches their position; MouseUp reports m_no in
		/// ColumnClick. Runs on every paint and every resize step.
		/// </summary>
		public void SetForm(){
			for(int iii=0;iii<Columns.Count;iii++){
				Columns[iii].m_no=iii;
			}
			SortByColumn();
		}
		public int GetColumnWidth(){
			int ax=0;
			for(int ii=0;ii<Columns.Count;ii++){
				myColMapHeader mm=(myColMapHeader)Columns[ii];
				ax+=mm.Width;
			}
			return(ax);
		}
		public int GetRowHeight(){
			int ay=0;
			for(int ii=0;ii<Items.Count;ii++){
				myMapViewItem mm=(myMapViewItem)Items[ii];
				ay+=mm.Height;
			}
			return(ay);
		}
		public int GetRowCount(){
			int ny=0;
			if(Items!=null){
				ny=Items.Count;
			}
			return(ny);
		}
		/// <summary>
		/// Sets Maximum to the content size plus 50 and LargeChange to the control size, and hides
		/// a bar when the content fits. Example: column widths summing to 300 give Maximum 350,
		/// which is hidden when Width is 400.
		/// </summary>
		private void LayoutScroll(){
			int ww=GetColumnWidth()+50;
			hsbar1.Minimum=0;
			hsbar1.Maximum=ww;
			hsbar1.LargeChange= Width;
			hsbar1.SmallChange= Width/5;
			if(hsbar1.Maximum <= hsbar1.LargeChange ){
				hsbar1.Visible=false;
			}else{
				hsbar1.Visible=true;
			}
			int nn=GetRowCount();
			int yy=GetRowHeight()+50;

			vsbar1.Minimum=0;
			vsbar1.Maximum=yy;
			vsbar1.LargeChange= Height ;
			vsbar1.SmallChange= Height/5 ;
			if(vsbar1.Maximum <= vsbar1.LargeChange ){
					vsbar1.Visible=false;
				}else{
					vsbar1.Visible=true;
				}
		}
		private void InitializeComponent() {
			SuspendLayout();
			
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.DoubleBuffered = true;
			this.Name = "myMapView";
			Load += new System.EventHandler(myMapView_Load);
			Paint += new System.Windows.Forms.PaintEventHandler(this.myMapView_Paint);
			MouseMove += new System.Windows.Forms.MouseEventHandler(this.myMapView_MouseMove);
			KeyUp += new System.Windows.Forms.KeyEventHandler(this.myMapView_KeyUp);
			MouseDown += new System.Windows.Forms.MouseEventHandler(this.myMapView_MouseDown);
			MouseUp += new System.Windows.Forms.MouseEventHandler(this.myMapView_MouseUp);
			SizeChanged += new System.EventHandler(this.myMapView_SizeChanged);
			KeyDown += new System.Windows.Forms.KeyEventHandler(this.myMapView_KeyDown);
			
			ResumeLayout(false);
		}
		/// <summary>
		/// type chooses which field pair receives w,h: 0 layout, 1 m_dw/m_dh, 2 scroll offsets, 3
		/// control size; any other value does nothing.
		/// </summary>
		private void SetLayout(int w,int h,int type){
			if(type==0){
				m_layw=w;
				m_layh=h;
			}else if(type==1){
				m_dw=w;
				m_dh=h;
			}else if(type==2){
				m_scrx=w;
				m_scry=h;
			}else if(type==3){
				m_formw=w;
				m_formh=h;
			}
		}
		/// <summary>
		/// Runs after the cells are painted so the headers cover cells scrolled beneath them.
		/// Column headers move only by m_scrx and row headers only by m_scry, so each stays fixed
		/// on its own axis.
		/// </summary>
		private void DrawHead(Graphics g){
			int dx= ColumnHeaderWidth;
			for(int ii=0; ii<Columns.Count;ii++){
				myColMapHeader clm=Columns[ii];
				g.DrawLine(new Pen(Brushes.White), dx - m_scrx , 0  ,
				                                  dx + clm.Width - m_scrx, 0);
				g.FillRectangle(Brushes.Beige, new Rectangle( dx - m_scrx, 1 , clm.Width , RowHeaderHeight));
				g.DrawLine(new Pen(Brushes.DarkGray),dx - m_scrx,RowHeaderHeight ,
				                                  dx + clm.Width - m_scrx,RowHeaderHeight);
				g.DrawLine(new Pen(Brushes.DarkGray),dx - m_scrx,4,dx - m_scrx,RowHeaderHeight);
				g.DrawLine(new Pen(Brushes.White),dx+1 - m_scrx,4,dx+1 - m_scrx,RowHeaderHeight);

				// nSort chooses a marker put before the header text; values above 100 show
				// nSort-99 followed by ")", e.g. 101 shows "2)", and unlisted values keep the
				// full-width space.
				string fmg="　";
				if(clm.nSort == 0 ){
					fmg="△"; 
				}else if(clm.nSort == 1){
					fmg="▽";
				}else if(clm.nSort == 2){
					fmg="▲";
				}else if(clm.nSort == 3){
					fmg="▼";
				}else if(clm.nSort == 4){
					fmg="↑"; 
				}else if(clm.nSort == 5){
					fmg="↓";
				}else if(clm.nSort == 6){
					fmg="∧";
				}else if(clm.nSort == 7){
					fmg="∨";
				}else if(clm.nSort == 8){
					fmg="Ａ";
				}else if(clm.nSort == 9){
					fmg="∀";
				}else if(clm.nSort > 100){
					fmg= (clm.nSort -99).ToString() +")";
				}
				g.DrawString(fmg+clm.Text, this.Font, Brushes.Black,dx + 4 - m_scrx, 4);
				dx+=clm.Width;
			}
			// Blanks the header band to the right of the last column.
			g.FillRectangle( new SolidBrush(Color.White) , dx - m_scrx + 1 , 0,m_formw,ColHeight);
			
			int dh=RowHeaderHeight ;
			dh=RowHeaderHeight;
			
			StringFormat sf = new StringFormat(StringFormatFlags.DirectionVertical  );
			dx=0;
			for(int ii=0; ii<Items.Count;ii++){
				myMapViewItem clm=Items[ii];
				g.DrawLine(new Pen(Brushes.White), 0 , dh - m_scry , 0,
				                                    dh + clm.Height  - m_scry );
				g.FillRectangle(Brushes.Beige, new Rectangle(dx+1, dh - m_scry , ColumnHeaderWidth, clm.Height+2));
				g.DrawLine(new Pen(Brushes.DarkGray),4, dh - m_scry , ColumnHeaderWidth, dh - m_scry  );
				g.DrawLine(new Pen(Brushes.White),4, dh + 1 - m_scry , ColumnHeaderWidth, dh + 1 - m_scry   );
				string fmg="";
				g.DrawString(fmg+clm.Text, this.Font, Brushes.Black,dx + 4, dh + 4 - m_scry, sf);
				dh+=clm.Height;
			}
			// Blanks below the last row header, then the top-left corner where the two bands meet.
			g.FillRectangle( new SolidBrush(Color.White) , dx  , dh - m_scry, RowHeaderHeight, m_formh );
			g.FillRectangle( new SolidBrush(Color.White) , 0 , 0,RowHeaderHeight, ColumnHeaderWidth);
		}
		/// <summary>
		/// Marks the row visible only when ddy+ColHeight+5 falls in [m_scry, m_scry+m_formh) and
		/// ddy is not above m_scry, then raises ShowLined either way. Example: m_scry 100, m_formh
		/// 400: ddy 200 gives 225, so visible; ddy 90 is hidden.
		/// </summary>
		public void DrawRow(Graphics g,int i,int ddy){
			StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
			int xx=GetColumnWidth();
			myMapViewItem lvi=Items[i];
			int sx=0;
			if( ddy<m_scry){
				lvi.Visible=false;
				myMapView_ShowLined(i,lvi);
			}else if(ddy+ColHeight+5>=m_scry && ddy+ColHeight+5<m_scry+m_formh){
				lvi.Visible=true;
				myMapView_ShowLined(i,lvi);
			}else {
				lvi.Visible=false;
				myMapView_ShowLined(i,lvi);
			}
			return;
		}
		/// <summary>
		/// Unscrolled x of a column: header width plus the widths of all earlier columns, found by
		/// a linear sum on each call.
		/// </summary>
		public int GetCellX(int col){
			int cx=ColumnHeaderWidth;
			for(int iii=0;iii <col;iii++){
				cx+=Columns[iii].Width;
			}
			return(cx);
		}
		public int GetCellY(int row){
			int cy=RowHeaderHeight; 
			for(int iii=0;iii <row;iii++){
				cy+=Items[iii].Height;
			}
			return(cy);
		}
		/// <summary>
		/// sx or sy of -1 means compute it from the cell's index. If the cell's top edge lies under
		/// the column-header band or its left edge under the row-header band, the fill is clipped
		/// to start at the band edge and no text is drawn. Example: screen y 10 with band 20 and
		/// row height 20 fills from y 20 with height 10. Selected cells are blue with white text,
		/// others white with black.
		/// </summary>
		public void DrawCell(Graphics g,myMapViewCell cell,int sx, int sy,StringFormat sf){
			if(sx==-1){
				sx=GetCellX(cell.Col); 
			}
			if(sy==-1){
				sy=GetCellY(cell.Row); 
			}

			if(cell.Selected){
				if( sy - m_scry < RowHeaderHeight){
					if( sx - m_scrx < ColumnHeaderWidth ){
						g.FillRectangle(new SolidBrush(Color.MediumBlue ), 
						ColumnHeaderWidth , 
						RowHeaderHeight , 
						Columns[cell.Col].Width + sx - m_scrx - ColumnHeaderWidth ,
						Items[cell.Row].Height  + sy - m_scry - RowHeaderHeight);
					}else{
						g.FillRectangle(new SolidBrush(Color.MediumBlue ), 
						sx - m_scrx  , 
						RowHeaderHeight,
						Columns[cell.Col].Width ,
						Items[cell.Row].Height  + sy - m_scry - RowHeaderHeight);
					}
				}else{
					if( sx - m_scrx < ColumnHeaderWidth){
						g.FillRectangle(new SolidBrush(Color.MediumBlue ), 
						ColumnHeaderWidth , sy - m_scry  , 
						Columns[cell.Col].Width+ sx - m_scrx - ColumnHeaderWidth, 
						Items[cell.Row].Height);
					}else{
						g.FillRectangle(new SolidBrush(Color.MediumBlue ), 
						sx - m_scrx , sy - m_scry, 
						Columns[cell.Col].Width, Items[cell.Row].Height);
						g.DrawString(Items[cell.Row].Cells[cell.Col].Text, this.Font, Brushes.White,
						             new RectangleF( new PointF( sx -m_scrx+2,sy -m_scry +2), 
										 new SizeF( Columns[cell.Col].Width - 2 , Items[cell.Row].Height - 2) )
						             ,sf);
					}
				}
				
			}else{
				if( sy - m_scry < RowHeaderHeight){
					if( sx - m_scrx < ColumnHeaderWidth){
						g.FillRectangle(new SolidBrush(Color.White ), 
						ColumnHeaderWidth , 
						RowHeaderHeight , 
						Columns[cell.Col].Width + sx - m_scrx - ColumnHeaderWidth ,
						Items[cell.Row].Height  + sy - m_scry - RowHeaderHeight);
					}else{
						g.FillRectangle(new SolidBrush(Color.White ), 
						sx - m_scrx  , 
						RowHeaderHeight,
						Columns[cell.Col].Width ,
						Items[cell.Row].Height  + sy - m_scry - RowHeaderHeight);
					}
				}else{
					if( sx - m_scrx < ColumnHeaderWidth){
						g.FillRectangle(new SolidBrush(Color.White ), 
						ColumnHeaderWidth , sy - m_scry  , 
						Columns[cell.Col].Width+ sx - m_scrx - ColumnHeaderWidth, 
						Items[cell.Row].Height)  ;
					}else{
						g.FillRectangle(new SolidBrush(Color.White ), 
						sx - m_scrx , sy - m_scry, 
						Columns[cell.Col].Width, Items[cell.Row].Height);
					g.DrawString(Items[cell.Row].Cells[cell.Col].Text, this.Font, Brushes.Black,
					             new RectangleF( new PointF( sx -m_scrx+2,sy -m_scry +2), 
								 new SizeF( Columns[cell.Col].Width - 2 , Items[cell.Row].Height - 2) )
					             ,sf);
					}
				}
			}
		}

		/// <summary>
		/// Paints all cells with running offsets instead of GetCellX/GetCellY, then grays the area
		/// right of the first row's end and below the last row, and finally draws the headers on
		/// top.
		/// </summary>
		public void DrawForm(Graphics g){
			StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
			
			if(m_chgrow==null){
				LayoutScroll();
				SetLayout(hsbar1.Value,vsbar1.Value,2);
				SetLayout(Size.Width,Size.Height,3);
				if(Items!=null)
				{
					int dah=RowHeaderHeight;
					int daend=-1;
					// The increment adds the height of the row just drawn, because iii has already
					// moved on to the next row.
					for(int iii=0;iii < Items.Count; iii++,dah+=Items[iii-1].Height )
					{
						int dw=ColumnHeaderWidth;
						for(int ii=0; ii < Items[iii].Cells.Count; ii++ )
						{
							DrawCell(g,Items[iii].Cells[ii],dw,dah,sf);
							// Columns is indexed by the cell index, so a row may not hold more
							// cells than there are columns.
							dw+=Columns[ii].Width;
						}
						if(daend==-1){
							daend=dw;
						}
					}
					if(daend - m_scrx < m_formw){
						g.FillRectangle(new SolidBrush(Color.LightGray ), 
								daend  - m_scrx,RowHeaderHeight, m_formw-daend  + m_scrx , m_formh );
					}
					if(dah  - m_scry< m_formh){
						g.FillRectangle(new SolidBrush(Color.LightGray ), 
								ColumnHeaderWidth,dah - m_scry, m_formw , m_formh-dah + m_scry );
					}
				}
				
				DrawHead(g);
			}
		}
        private void myMapView_Paint(object sender, PaintEventArgs e){
			SetForm();
			DrawForm(e.Graphics);
		}
		/// <summary>
		/// Turns the drag rectangle into content coordinates by adding the scroll offsets and tests
		/// whether it overlaps the cell box. The four branches handle negative Width/Height, where
		/// the start point is the far edge. Edges are inclusive. Example: X 100 with Width -30
		/// spans 70..100 and hits a cell at 60..80.
		/// </summary>
		public bool IsInBox(int x,int y,int width,int height){

			if(m_mmstart.Width < 0 ){
				if(m_mmstart.Height < 0 ){
					if(m_mmstart.Y + m_scry + m_mmstart.Height <= y + height
					   && m_mmstart.Y + m_scry>= y
					   && m_mmstart.X +m_scrx + m_mmstart.Width <= x + width 
					   && m_mmstart.X + m_scrx >= x)
					{
						return true;
					}

				}else{
					if(m_mmstart.Y + m_scry <= y + height 
					   && m_mmstart.Y + m_scry + m_mmstart.Height  >= y
					   && m_mmstart.X +m_scrx + m_mmstart.Width <= x + width 
					   && m_mmstart.X + m_scrx >= x)
					{
						return true;
					}

				}
			}else{
				if(m_mmstart.Height < 0 ){
					if(m_mmstart.Y + m_scry + m_mmstart.Height <= y + height 
					   && m_mmstart.Y + m_scry >= y
					   && m_mmstart.X +m_scrx <= x + width 
					   && m_mmstart.X + m_scrx + m_mmstart.Width >= x)
					{
						return true;
					}

				}else{
					if(m_mmstart.Y + m_scry <= y + height 
					   && (m_mmstart.Y + m_scry + m_mmstart.Height)  >=y
					   && m_mmstart.X + m_scrx <= x + width 
					   && m_mmstart.X + m_scrx + m_mmstart.Width >= x)
					{
						return true;
					}

				}
			}
			return false;
		}
		/// <summary>
		/// Repaints each queued cell at its computed position with one Graphics, then clears the
		/// queue even if it was empty.
		/// </summary>
		public void DrawCell(){
			if(RedrawCells.Count > 0){
				Graphics g = this.CreateGraphics();
				StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
				for( int ii=0; ii<RedrawCells.Count; ii++){
					DrawCell(g,RedrawCells[ii],-1,-1,sf);
				}
				g.Dispose();
			}
			RedrawCells.Clear();
		}
		/// <summary>
		/// Walks the grid like IsSelectCell, but for cells outside the box it tests and clears the
		/// row item's Selected flag rather than the cell's.
		/// </summary>
		public void IsSelectCel(System.Object sender, MouseEventArgs e){
			int dh=RowHeaderHeight;
			if(m_mmstart!=null)
			{
				for( int iii=0; iii<Items.Count; iii++ )
				{
					int sx=ColumnHeaderWidth;
					for ( int ii=0; ii<Items[iii].Cells.Count; ii++ )
					{
						if(IsInBox(sx,dh,Columns[ii].Width,Items[iii].Height))
						{
							if(!Items[iii].Cells[ii].Selected){
								Items[iii].Cells[ii].Selected=true;
								SelectedCells.Add(Items[iii].Cells[ii]);
								RedrawCells.Add(Items[iii].Cells[ii]);
							}
						}
						else
						{
							if(Items[iii].Selected)
							{
								Items[iii].Selected=false;
								SelectedCells.Remove(Items[iii].Cells[ii]);
								RedrawCells.Add(Items[iii].Cells[ii]);
							}
						}
						sx+=Columns[ii].Width;
					}
					dh+=Items[iii].Height;
				}
			}
			DrawCell();
			myMapView_SelectedIndexChanged(this,e);
		}
		/// <summary>
		/// Makes the selection exactly the cells touched by the drag box: cells inside are added,
		/// cells outside are removed, including earlier Ctrl-clicked ones. Then it repaints the
		/// changes and raises SelectedIndexChanged.
		/// </summary>
		public void IsSelectCell(System.Object sender, MouseEventArgs e){
			int dh=RowHeaderHeight;
			if(m_mmstart!=null)
			{
				for( int iii=0; iii<Items.Count; iii++ )
				{
					int sx=ColumnHeaderWidth;
					for ( int ii=0; ii<Items[iii].Cells.Count; ii++ )
					{
						if(IsInBox(sx,dh,Columns[ii].Width,Items[iii].Height))
						{
							if(!Items[iii].Cells[ii].Selected){
								Items[iii].Cells[ii].Selected=true;
								SelectedCells.Add(Items[iii].Cells[ii]);
								RedrawCells.Add(Items[iii].Cells[ii]);
							}
						}
						else
						{
							if(Items[iii].Cells[ii].Selected)
							{
								Items[iii].Cells[ii].Selected=false;
								SelectedCells.Remove(Items[iii].Cells[ii]);
								RedrawCells.Add(Items[iii].Cells[ii]);
							}
						}
						sx+=Columns[ii].Width;
					}
					dh+=Items[iii].Height;
				}
			}
			DrawCell();
			myMapView_SelectedIndexChanged(this,e);
		}
		/// <summary>
		/// When the pointer is within 20 pixels of an edge, scrolls one SmallChange and moves the
		/// anchor the other way, so the rectangle stays pinned to the same content point. Example:
		/// SmallChange 80, x 10, Value 160 gives Value 80, X+80, Width-80. Vertical scrolling also
		/// requires the anchor to be more than SmallChange from that edge.
		/// </summary>
		public void DragScrool(VScrollBar vsbar, HScrollBar hsbar, int x, int y){
			if(x < 20 ){
				if(hsbar.Value >= hsbar1.SmallChange ){
					hsbar.Value-=hsbar1.SmallChange;
					m_mmstart.X += hsbar1.SmallChange;
					m_mmstart.Width -= hsbar1.SmallChange;
				}
			}else if(x > m_formw - 20-ScrollHeight(hsbar)){
				if(hsbar.Value + hsbar1.SmallChange < hsbar.Maximum-m_formw + 5){
					hsbar.Value+=hsbar1.SmallChange;
					m_mmstart.X -= hsbar1.SmallChange;
					m_mmstart.Width += hsbar1.SmallChange;
				}

			}
			if( y < 20){
				if( m_mmstart.Y > vsbar1.SmallChange){
					if(vsbar.Value >= vsbar1.SmallChange ){
						vsbar.Value-=vsbar1.SmallChange;
						m_mmstart.Y += vsbar1.SmallChange;
						m_mmstart.Height -= vsbar1.SmallChange;
					}
				}
			}else if(y > m_formh-20-ScrollHeight(hsbar)){
				if( m_mmstart.Y < m_formh - vsbar1.SmallChange ){
					if(vsbar.Value + vsbar1.SmallChange < vsbar.Maximum-m_formh+5){
						vsbar.Value+=vsbar1.SmallChange;
						m_mmstart.Y -= vsbar1.SmallChange;
						m_mmstart.Height += vsbar1.SmallChange;
					}
				}
			}
		}
		/// <summary>
		/// The first move only places a zero-size anchor and selects nothing; later moves update
		/// the signed extent and reselect before auto-scrolling, so a scroll shift takes effect on
		/// the next move.
		/// </summary>
		public void DragFunc(object sender,MouseEventArgs e,VScrollBar vsbar, HScrollBar hsbar, int mX,int mY)
		{
			int mid=0;
			if(m_mmstart == null ){
				m_mmstart = new MovePosition(mX,mY,0,0);
				mid=1;
			}else{
				m_mmstart.Width=(mX - m_mmstart.X);
				m_mmstart.Height=(mY - m_mmstart.Y);
			}
			if(mid==0)IsSelectCell(sender,e);
			DragScrool(vsbar,hsbar,mX,mY);
		}
		/// <summary>
		/// Resize zone: the right quarter of a column header plus 4 pixels past its border, within
		/// the top 24 pixels. Example: tw 20, width 80, no scroll gives x from 84 to 104.
		/// </summary>
		private myColMapHeader  IsColumnOver(int sx,int sy){
			int tw=ColumnHeaderWidth; 
			for(int ii=0; ii < Columns.Count; ii++){
				myColMapHeader clm =Columns[ii];
				if(tw + 3 * clm.Width / 4 + 4 - m_scrx <= sx && clm.Width + tw + 4 - m_scrx >= sx && 0 <= sy && 24 >= sy )
				{
					return(clm);
				}
				tw+=clm.Width;
			}
				return(null);
		}
		/// <summary>
		/// Row counterpart: the bottom quarter of a row header plus 4 pixels, within the left band.
		/// </summary>
		private myMapViewItem  IsRowHeaderOver(int sx,int sy){
			int th=RowHeaderHeight; 
			for(int ii=0; ii < Items.Count; ii++){
				myMapViewItem mvi =Items[ii];
				if(th + 3 * mvi.Height / 4 + 4 - m_scry <= sy && mvi.Height + th + 4 - m_scry >= sy && 0 <= sx && ColumnHeaderWidth >= sx )
				{
					return(mvi);
				}
				th+=mvi.Height;
			}
			return(null);
		}
		/// <summary>
		/// Clearing UpDown here means any move between press and release stops MouseUp from raising
		/// a column click. With the left button held it resizes a column (width kept above 20) or a
		/// row (height above 0), or else drags a selection. With no button it only sets the cursor.
		/// </summary>
		private void myMapView_MouseMove(object sender, MouseEventArgs e) {
			UpDown=false;
			if(e.Button == MouseButtons.Left) {
				if(m_col!=null){
					if(m_col.Width + (e.Location.X - m_mdownx) > 20) 
					{
						m_col.Width+=e.Location.X-m_mdownx;
						m_mdownx=e.Location.X;
						SetForm();
						Graphics g = this.CreateGraphics();
						DrawForm(g);
						g.Dispose();
					}
				}else if(m_mvi!=null){
					if(m_mvi.Height + (e.Location.Y - m_mdowny) > 0)
					{
						m_mvi.Height+=e.Location.Y-m_mdowny;
						m_mdowny=e.Location.Y;
						SetForm();
						Graphics g = this.CreateGraphics();
						DrawForm(g);
						g.Dispose();
					}
				}else{
					DragFunc(sender,e, vsbar1,hsbar1, e.Location.X, e.Location.Y);
				}
			}else if(e.Button == MouseButtons.None){
				
				myColMapHeader mm=IsColumnOver(e.Location.X,e.Location.Y); 
				if(mm != null )
				{
					this.Cursor = Cursors.VSplit;
				}else{
					myMapViewItem tm=IsRowHeaderOver(e.Location.X,e.Location.Y);
					if(tm!=null)
					{
						this.Cursor = Cursors.HSplit;
					}else
					{
						this.Cursor = Cursors.Default ;

					}
				}
			}
		}
		/// <summary>
		/// Tests only y in [0,24]; x is ignored.
		/// </summary>
		public bool IsColumArea(int sx,int sy){
				if( 0 <= sy && 24 >= sy ){
					return(true);
				}
			return(false);
		}
		/// <summary>
		/// Returns the cell under a client point using half-open bounds, or null over headers or
		/// empty space. It indexes Cells by column, so each row needs one cell per column.
		/// </summary>
		public myMapViewCell IsRowClick(int mx,int my){
			if(Items != null ){
				int dh=RowHeaderHeight;
				int dw=0;
				for(int iii=0; iii<Items.Count; iii++ ){
					dw=ColumnHeaderWidth;
					for ( int ii=0; ii<Columns.Count; ii++ ){
						if(dw - m_scrx <= mx && mx < dw - m_scrx + Columns[ii].Width && dh - m_scry <= my && my < dh - m_scry + Items[iii].Height){ 
							return(Items[iii].Cells[ii]);
							}
						dw+=Columns[ii].Width;
					}
					dh+=Items[iii].Height;
				}
			}
			return(null);
		}
		/// <summary>
		/// flg 0 toggles the cell and always queues it; any other flg only selects it and queues it
		/// if it changed.
		/// </summary>
		public void SelectRow(myMapViewCell cell,int flg){
				if(flg==0){
					if(!cell.Selected){
						cell.Selected=true;
					}else{
						cell.Selected=false;
					}
					RedrawCells.Add(cell);
				}else{
					if(!cell.Selected){
						cell.Selected=true;
						RedrawCells.Add(cell);
					}
				}
		}
		/// <summary>
		/// Rebuilds SelectedCells and SelectedCell from the cells' flags in row-major order,
		/// bringing them back in line after SetBoxHit or a toggle.
		/// </summary>
		private void SetSelect(){
			SelectedCell=-1;
			SelectedCells.Clear();
			for( int row=0; row <Items.Count; row++){
				for (int col=0; col<Items[row].Cells.Count; col++){
					if(Items[row].Cells[col].Selected){
						if(SelectedCell==-1){
							SelectedCell=row;
						}
						SelectedCells.Add(Items[row].Cells[col]);

					}
				 }
 			}
		}
		/// <summary>
		/// False only when this cell is the single selected one, so clicking it again does not
		/// toggle it off.
		/// </summary>
		private bool IsNewSelected(myMapViewCell cell){
			if( SelectedCells.Count == 1){
				if(	SelectedCells[0].Row ==cell.Row
					   && SelectedCells[0].Col==cell.Col
					   )
				{
					return(false);
				}
			}
			return(true);
		}
		/// <summary>
		/// Row and column ranges are inclusive. Cells inside are selected and cells outside
		/// deselected, each change being queued; callers then run SetSelect to rebuild
		/// SelectedCells from the flags.
		/// </summary>
		public void SetBoxHit(int srow,int erow,int scol,int ecol){ 
			for( int iii=0; iii<Items.Count; iii++ ){
				if(srow <=iii && erow >=iii ){
					for ( int ii=0; ii< Columns.Count; ii++ ){
						if(scol <=ii  && ecol>=ii  ){
							if(!Items[iii].Cells[ii].Selected){
								Items[iii].Cells[ii].Selected=true;
								SelectedCells.Add(Items[iii].Cells[ii]);
								RedrawCells.Add(Items[iii].Cells[ii]);
							}
						}else{
							if(Items[iii].Cells[ii].Selected){
								Items[iii].Cells[ii].Selected=false;
								SelectedCells.Add(Items[iii].Cells[ii]);
								RedrawCells.Add(Items[iii].Cells[ii]);
							}

						}
					}
				}else{
					for ( int ii=0; ii< Columns.Count; ii++ ){
							if(Items[iii].Cells[ii].Selected){
								Items[iii].Cells[ii].Selected=false;
								SelectedCells.Add(Items[iii].Cells[ii]);
								RedrawCells.Add(Items[iii].Cells[ii]);
						}
					}



				}
			}
		}
		/// <summary>
		/// Checks in order: column resize edge, row resize edge, header band (m_mcmode 0), then
		/// cell selection. Shift with an anchor selects the box from the anchor and keeps the
		/// anchor; Shift without one toggles the cell and makes it the anchor. A plain click clears
		/// unless Ctrl is held, then toggles and sets the anchor; clicking off the cells clears
		/// all.
		/// </summary>
		private void myMapView_MouseDown(object sender, MouseEventArgs e) {
			m_mcmode=-1;
			UpDown=true;
			if(e.Button == MouseButtons.Left) {
				SelectedCell=-1;
				m_col=IsColumnOver(e.Location.X, e.Location.Y);
				if(m_col!=null){
					m_mdownx=e.Location.X;
					m_mdowny=e.Location.Y;
					m_col.m_stat=1;
				}else{
					m_mvi=IsRowHeaderOver(e.Location.X, e.Location.Y);
					if(m_mvi!=null){
						m_mdownx=e.Location.X;
						m_mdowny=e.Location.Y;
						m_mvi.m_stat=1;
					}else
					if(IsColumArea(e.Location.X,e.Location.Y)==false){
						if(m_shiftkey==1){
							myMapViewCell pcl=IsRowClick(e.Location.X,e.Location.Y);
							if(pcl!=null){
								if(m_cell!=null){
									myMapViewCell mcl=m_cell;
									m_cell=mcl;
									// SetBoxHit wants the low bound first, so these branches order
									// rows and columns. Equal rows or columns fall into the else
									// branches, which work either way.
									if(mcl.Row>pcl.Row){
										if(mcl.Col > pcl.Col){
											SetBoxHit(pcl.Row,mcl.Row,pcl.Col,mcl.Col);
										}else{
											SetBoxHit(pcl.Row,mcl.Row,mcl.Col,pcl.Col);
										}
									}else{
										if(mcl.Col > pcl.Col ){
											SetBoxHit(mcl.Row,pcl.Row,pcl.Col,mcl.Col);
										}else{
											SetBoxHit(mcl.Row,pcl.Row,mcl.Col,pcl.Col);
										}
									}
									SetSelect();
									DrawCell();
									myMapView_SelectedIndexChanged(this,e);
								}else{
									SelectRow(pcl,0);
									SetSelect();
									DrawCell();
									myMapView_SelectedIndexChanged(this,e);
									m_cell=pcl;
								}
							}
						}else  if(m_shiftkey==0){
							myMapViewCell pcl=IsRowClick(e.Location.X,e.Location.Y);
							if(pcl!=null){
								if(IsNewSelected(pcl)){
									if(m_ctrlkey==0){
										ClearSelect();
									}
									SelectRow(pcl,0);
									m_cell=pcl;
									SetSelect();
									DrawCell();
									myMapView_SelectedIndexChanged(this,e);
								}
							}else{
								ClearSelect();
								m_cell=null;
								SetSelect();
								DrawCell();
								myMapView_SelectedIndexChanged(this,e);
							}
						}
					}else{
						m_mcmode=0;
					}
				}
			}
		}
		/// <summary>
		/// Matches the whole header width with inclusive edges, so a border x goes to the left
		/// column; y must be within ColHeight+4.
		/// </summary>
		private myColMapHeader  IsColumnClick(int sx,int sy){
			int tw=ColumnHeaderWidth; 
			for(int ii=0; ii < Columns.Count; ii++){
				myColMapHeader clm =Columns[ii];
				if(tw - m_scrx <= sx && clm.Width + tw - m_scrx>= sx && 0 <= sy && ColHeight+4 >= sy )
				{
					return(clm);
				}
				tw+=clm.Width;
			}
			return(null);
		}
		/// <summary>
		/// Ends any drag, then raises ColumnClick only if no move happened since the press. Ctrl
		/// adds 10000 to the index, e.g. column 2 gives 10002.
		/// </summary>
		private void myMapView_MouseUp(object sender, MouseEventArgs e) {
			m_mmstart=null;
			if(UpDown){
				if(e.Button == MouseButtons.Left) {
					myColMapHeader mch=IsColumnClick(e.Location.X, e.Location.Y);
					if(mch!=null)
					{
						int no=mch.m_no;
						if(m_ctrlkey==1){
							no+=10000;
						}
						ColumnClickEventArgs newe = new ColumnClickEventArgs(no);
						myMapView_ColumnClick(sender,newe);
					}
				}
			}
			UpDown=false;

		}
        private void myMapView_KeyDown(object sender, KeyEventArgs e){
			KeyDownFunc(sender,e,false);		
		}
        private void myMapView_KeyUp(object sender, KeyEventArgs e){
			KeyUpFunc(e);
		}
        /// <summary>
        /// The first call only records the size. When the control grows, the scroll offset drops by
        /// the growth, clamped at 0, e.g. m_scrx 50 with 30 more pixels becomes 20; setting the
        /// bar's Value repaints. Shrinking leaves the offsets unchanged.
        /// </summary>
        private void myMapView_SizeChanged(object sender, EventArgs e){
			Size fx=new Size();
			if(m_size == fx ){
				m_size=Size;
			}else{
				if(Size.Width > m_size.Width ){
					int bx=Size.Width - m_size.Width;
					if(m_scrx - bx > 0){
						m_scrx-=bx;
						hsbar1.Value=m_scrx;
					}else{
						m_scrx=0;
						hsbar1.Value=0;
					}
				}
				if(Size.Height > m_size.Height ){
					int by=Size.Height - m_size.Height;
					if(m_scry - by > 0){
						m_scry-=by;
						vsbar1.Value=m_scry;
					}else{
						m_scry=0;
						vsbar1.Value=0;
					}
				}
			m_size=Size;
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// Size at the previous SizeChanged; the default empty Size means none has been recorded
		/// yet.
		/// </summary>
		public Size m_size=new Size();
		
	}
}
