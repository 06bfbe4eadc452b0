/*
 * Shows the properties of one layout item in a two-column list view and writes edits back into
 * that item. SetValue builds the rows from GetListItems according to the item's type, and each
 * row's Tag holds its PropertyItemInfo. A left click on a row opens a text, combo or numeric
 * editor chosen by the row's Type. The editor's finish event, or the Return key through
 * ProcessDialogKey, reaches SetLayoutItem, which stores the value into m_li by Id and refreshes
 * the owning Lay3Form. Clicks do nothing until SetValue has set m_li; window position and column
 * widths are restored on Load and saved on FormClosing.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.Permissions;
using SyriRel;
using static SyriRel.myLayouter;

namespace velviLix
{
	/// <summary>
	/// LayoutProperty の概要の説明です。
	/// </summary>
	public class Lay3Property : System.Windows.Forms.Form
	{
		/// <summary>
		/// Describes one list row. Id picks the layout-item field in SetLayoutItem, Type picks the
		/// editor (0 free text, 1 False/True combo, 2 numeric), Text is the initial cell text, and
		/// Min/Max bound the numeric editor.
		/// </summary>
		public class PropertyItemInfo{
			public int Id = -1;
			public string Title = "";
			public int Type = -1;
			public string Text = "";
			public int Min = -1;
			public int Max = -1;
			/// <summary>
			/// This form sets the range 0 to 10000, so the numeric 行間 row, built with it, accepts 0
			/// to 10000.
			/// </summary>
			public PropertyItemInfo(int id,string title,int type,string text){
				Id = id;
				Title = title;
				Type = type;
				Text = text;
				Min = 0; Max = 10000;
			}
			public PropertyItemInfo(int id,string title,int type,string text,int min,int max){
				Id = id;
				Title = title;
				Type = type;
				Text = text;
				Min=min; Max=max;
			}
		}

		/// <summary>
		/// Owning layout window; when set, every applied edit refreshes its layouter and calls its
		/// UpdateList.
		/// </summary>
		public Lay3Form m_l3form = null;
		/// <summary>
		/// Item being edited; null until SetValue, and while null both the click handler and
		/// SetLayoutItem do nothing.
		/// </summary>
		public SyriRel.myLayouter.myLayoutItem m_li = null;
		/// <summary>
		/// Handed unchanged to the SelectBIJ dialog opened from the context menu.
		/// </summary>
		public string m_cdn = "";
		/// <summary>
		/// Only when this equals 1 do the ABJ, ABCLJ, CLJ, DEJ and Images rows include Ids 12 and
		/// 13.
		/// </summary>
		public int m_divlay = 3;
		/// <summary>
		/// Latest editor of each kind, replaced on every click, kept so ProcessDialogKey can commit
		/// whichever one has focus.
		/// </summary>
		ListViewInputBox input = null;
		ListViewComboBox inputcb = null;
		ListViewNumericUpDown inputnud = null;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listView1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem データ一覧DToolStripMenuItem;
		private System.Windows.Forms.ImageList imageList1;
	
		public Lay3Property()
		{
			InitializeComponent();
		}

		private void Lay3Property_Load(object sender, System.EventArgs e)
		{
			// The key "Lay3Property" must match the one used when saving in FormClosing.
			Program.m_pfile.OpenWindowRec(this, "Lay3Property");
			Program.m_pfile.OpenListViewColumn(this.listView1, "Lay3Property");
			// A 1-pixel-wide, 20-pixel-high small image size makes every row 20 pixels tall
			// without visibly indenting the titles.
			listView1.SmallImageList.ImageSize = new Size(1,20);
		}

		//レイアウト項目からプロパティ項目を作る。
		public ArrayList GetListItems(SyriRel.myLayouter.myLayoutItem li)
		{
			// Rows are added in a fixed Id order per type, matched by exact string comparison; a
			// null item or an unknown type yields an empty list. For example, "Image" yields four
			// rows, Ids 3 to 6.
			ArrayList res = new ArrayList();
			if (li != null){
				// Text items edit their title as free text and have no boolean rows.
				if (li.type=="Text"){
					res.Add(new PropertyItemInfo(0,"文字",0,li.title));
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
					res.Add(new PropertyItemInfo(8,"フォントサイズ",2,li.fs.ToString(),2,2000));
				}
				if (li.type=="BIJ"){
					res.Add(new PropertyItemInfo(0,"タイトル",0,li.title));
					res.Add(new PropertyItemInfo(1,"タイトルを取る",1,li.deltitle.ToString()));
					res.Add(new PropertyItemInfo(2,"（）を取る",1,li.deltail.ToString()));
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
					res.Add(new PropertyItemInfo(7,"複数行",1,li.multline.ToString()));
					res.Add(new PropertyItemInfo(8,"フォントサイズ",2,li.fs.ToString(),2,2000));
					res.Add(new PropertyItemInfo(9,"行間",2,li.gkan.ToString()));
				}
				if (li.type=="ABJ"){
					res.Add(new PropertyItemInfo(0,"タイトル",0,li.title));
					res.Add(new PropertyItemInfo(1,"タイトルを取る",1,li.deltitle.ToString()));
					res.Add(new PropertyItemInfo(2,"（）を取る",1,li.deltail.ToString()));
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
					res.Add(new PropertyItemInfo(7,"複数行",1,li.multline.ToString()));
					res.Add(new PropertyItemInfo(8,"フォントサイズ",2,li.fs.ToString(),2,2000));
					res.Add(new PropertyItemInfo(9,"行間",2,li.gkan.ToString()));
					// Ids 12 and 13 are appended after Id 9, so row order still follows Id order.
					if (m_divlay==1){
						res.Add(new PropertyItemInfo(12,"拡張",1,li.expand.ToString()));
						res.Add(new PropertyItemInfo(13,"幅拡張",1,li.wexpand.ToString()));
					}
				}
				if (li.type=="ABCLJ"){
					res.Add(new PropertyItemInfo(0,"タイトル",0,li.title));
					res.Add(new PropertyItemInfo(1,"タイトルを取る",1,li.deltitle.ToString()));
					res.Add(new PropertyItemInfo(2,"（）を取る",1,li.deltail.ToString()));
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
					res.Add(new PropertyItemInfo(7,"複数行",1,li.multline.ToString()));
					res.Add(new PropertyItemInfo(8,"フォントサイズ",2,li.fs.ToString(),2,2000));
					res.Add(new PropertyItemInfo(9,"行間",2,li.gkan.ToString()));
					if (m_divlay==1){
						res.Add(new PropertyItemInfo(12,"拡張",1,li.expand.ToString()));
						res.Add(new PropertyItemInfo(13,"幅拡張",1,li.wexpand.ToString()));
					}
				}
				if (li.type=="CLJ"){
					res.Add(new PropertyItemInfo(0,"タイトル",0,li.title));
					res.Add(new PropertyItemInfo(1,"タイトルを取る",1,li.deltitle.ToString()));
					res.Add(new PropertyItemInfo(2,"（）を取る",1,li.deltail.ToString()));
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
					res.Add(new PropertyItemInfo(7,"複数行",1,li.multline.ToString()));
					res.Add(new PropertyItemInfo(8,"フォントサイズ",2,li.fs.ToString(),2,2000));
					res.Add(new PropertyItemInfo(9,"行間",2,li.gkan.ToString()));
					if (m_divlay==1){
						res.Add(new PropertyItemInfo(12,"拡張",1,li.expand.ToString()));
						res.Add(new PropertyItemInfo(13,"幅拡張",1,li.wexpand.ToString()));
					}
				}
				if (li.type=="DEJ"){
					res.Add(new PropertyItemInfo(0,"タイトル",0,li.title));
					res.Add(new PropertyItemInfo(1,"タイトルを取る",1,li.deltitle.ToString()));
					res.Add(new PropertyItemInfo(2,"（）を取る",1,li.deltail.ToString()));
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
					res.Add(new PropertyItemInfo(7,"複数行",1,li.multline.ToString()));
					res.Add(new PropertyItemInfo(8,"フォントサイズ",2,li.fs.ToString(),2,2000));
					res.Add(new PropertyItemInfo(9,"行間",2,li.gkan.ToString()));
					if (m_divlay==1){
						res.Add(new PropertyItemInfo(12,"拡張",1,li.expand.ToString()));
						res.Add(new PropertyItemInfo(13,"幅拡張",1,li.wexpand.ToString()));
					}
				}
				if (li.type=="Image"){
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
				}
				if (li.type=="Images"){
					res.Add(new PropertyItemInfo(3,"x位置",2,li.x.ToString(),0,2000));
					res.Add(new PropertyItemInfo(4,"y位置",2,li.y.ToString(),0,3000));
					res.Add(new PropertyItemInfo(5,"Width",2,li.w.ToString(),10,2000));
					res.Add(new PropertyItemInfo(6,"Height",2,li.h.ToString(),10,3000));
					// Column count is limited to 1 to 10 and row count to 1 to 20 by the numeric
					// editor.
					res.Add(new PropertyItemInfo(10,"分割数 横",2,li.cols.ToString(),1,10));
					res.Add(new PropertyItemInfo(11,"分割数 縦",2,li.rows.ToString(),1,20));
					if (m_divlay==1){
						res.Add(new PropertyItemInfo(12,"拡張",1,li.expand.ToString()));
						res.Add(new PropertyItemInfo(13,"幅拡張",1,li.wexpand.ToString()));
					}
				}
			}
			return res;
		}

		public void SetWindowTitle(SyriRel.myLayouter.myLayoutItem li)
		{
			// Appends a label for the known types; any other non-null type, "Text" included, gets
			// 文字, and a null item leaves only the prefix.
			this.Text = "プロパティ： ";
			if (li != null){
				if (li.type=="BIJ"){ this.Text += "書誌"; return; }
				if (li.type=="ABJ"){ this.Text += "要約"; return; }
				if (li.type=="ABCLJ"){ this.Text += "要約→請求項"; return; }
				if (li.type=="CLJ"){ this.Text += "請求項"; return; }
				if (li.type=="DEJ"){ this.Text += "詳細な説明"; return; }
				if (li.type=="Image"){ this.Text += "代表図"; return; }
				if (li.type=="Images"){ this.Text += "図面"; return; }
				this.Text += "文字"; 
			}
		}

		public void SetValue(SyriRel.myLayouter.myLayoutItem li)
		{
			SetWindowTitle(li);
			// The list is cleared and rebuilt on every call; the Tag of each row is read back by
			// the click handler and by SetLayoutItem.
			ArrayList pil = GetListItems(li);
			m_li = li;
			listView1.Items.Clear();
			for (int i=0; i<pil.Count; i++){
				PropertyItemInfo pi = (PropertyItemInfo)pil[i];
				ListViewItem lvi = new ListViewItem(pi.Title);
				lvi.SubItems.Add(pi.Text);
				lvi.Tag = pi;
				listView1.Items.Add(lvi);
			}
		}

		private void listView1_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
		}

		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand,Window=UIPermissionWindow.AllWindows) ]
			protected override bool ProcessDialogKey(Keys keyData)
		{
			// Return while an editor has focus commits its current value and is swallowed, so the
			// form's own dialog-key handling never sees it. Masking with Keys.KeyCode means
			// Shift+Return and similar combinations also commit.
			if (input != null && input.Focused == true && (keyData & Keys.KeyCode) == Keys.Return){
				input.Finish(input.Text);
				return true;
			}
			if (inputcb != null && inputcb.Focused == true && (keyData & Keys.KeyCode) == Keys.Return){
				inputcb.Finish(inputcb.Text);
				return true;
			}
			if (inputnud != null && inputnud.Focused == true && (keyData & Keys.KeyCode) == Keys.Return){
				// NumericUpDown.Value is a decimal, and the cast truncates it to int.
				inputnud.Finish((int)inputnud.Value);
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		private void listView1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (m_li != null){
				// Only a left click on a row with a hit subitem opens an editor, and the editor is
				// always placed on column 1, the value column.
				ListViewHitTestInfo hit = listView1.HitTest(e.X, e.Y); 
				if (hit.Item == null) return;
				PropertyItemInfo pi = (PropertyItemInfo)hit.Item.Tag;
				if (hit.SubItem != null && e.Button == MouseButtons.Left){
					if (pi.Type == 0){
						input = new ListViewInputBox(listView1, hit.Item, 1);
						input.FinishInput += new ListViewInputBox.InputEventHandler(this.input_FinishInput);
						input.Show();
						return;
					}
					if (pi.Type == 1){
						// The chosen text later passes through Convert.ToBoolean in SetLayoutItem.
						inputcb = new ListViewComboBox(listView1, hit.Item, 1, "False/True");
						inputcb.FinishCombo += new ListViewComboBox.InputEventHandler(this.input_FinishCombo);
						inputcb.Show();
						return;
					}
					if (pi.Type == 2){
						inputnud = new ListViewNumericUpDown(listView1, hit.Item, 1);
						// Range comes from the row; for a Width row, for example, 10 to 2000.
						inputnud.Minimum = pi.Min;
						inputnud.Maximum = pi.Max;
						inputnud.FinishNumeric += new ListViewNumericUpDown.InputEventHandler(this.input_FinishNumeric);
						inputnud.Show();
					}
				}
			}
		}

		/// <summary>
		/// Reads text for Ids 0, 1, 2, 7, 12 and 13 and value for Ids 3 to 6 and 8 to 11; an Id
		/// outside 0 to 13 changes nothing but still triggers the refresh.
		/// </summary>
		public void SetLayoutItem(ListViewItem lvi,string text,int value,bool bo)
		{
			PropertyItemInfo pi = (PropertyItemInfo)lvi.Tag;
			if (m_li != null){
				switch(pi.Id){
					case 0: m_li.title = text; break;
						
					// Resetting to false first means text Convert.ToBoolean rejects, such as
					// "yes", leaves false instead of the old value; "true" in any letter case
					// gives true.
					case 1: m_li.deltitle = false; 
						try{ m_li.deltitle = Convert.ToBoolean(text);}
						catch { }
						break;

					case 2: m_li.deltail = false; 
						try{ m_li.deltail = Convert.ToBoolean(text);}
						catch { }
						break;

					// Numbers are stored as given, so their range is enforced only by the numeric
					// editor's Minimum and Maximum.
					case 3: m_li.x = value; break;
					case 4: m_li.y = value; break;
					case 5: m_li.w = value; break;
					case 6: m_li.h = value; break;
	
					case 7: m_li.multline = false; 
						try{ m_li.multline = Convert.ToBoolean(text);}
						catch { }
						break;

					case 8: m_li.fs = value; break;
					case 9: m_li.gkan = value; break;

					case 10: m_li.cols = value; break;
					case 11: m_li.rows = value; break;

					case 12: m_li.expand = false; 
						try{ m_li.expand = Convert.ToBoolean(text);}
						catch { }
						break;

					case 13: m_li.wexpand = false; 
						try{ m_li.wexpand = Convert.ToBoolean(text);}
						catch { }
						break;
				}

				// Redraws the owner's layout view and list after each change; skipped when no
				// owner is set.
				if (m_l3form != null){
					m_l3form.myLayouter1.Refresh();
					m_l3form.UpdateList();
				}
			}
		}

		private void input_FinishInput(object sender, ListViewInputBox.InputEventArgs e)
		{
			// The value argument of -1 is ignored, because text rows read only the text.
			SetLayoutItem(e.lvi, e.NewName, -1, false);
		}

		private void input_FinishCheck(object sender, ListViewCheckBox.InputEventArgs e)
		{
			// The check box value goes in as bo, with empty text.
			SetLayoutItem(e.lvi, "", -1, e.NewValue);
		}

		private void input_FinishCombo(object sender, ListViewComboBox.InputEventArgs e)
		{
			// Combo text is "False" or "True", which feeds the boolean branches.
			SetLayoutItem(e.lvi, e.NewName, -1, false);
		}

		private void input_FinishNumeric(object sender, ListViewNumericUpDown.InputEventArgs e)
		{
			// Text is empty here, because numeric Ids read only value.
			SetLayoutItem(e.lvi, "", e.NewValue, false);
		}

		private void Lay3Property_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Saved under the same key that Load uses to restore.
			Program.m_pfile.SaveListViewColumn(this.listView1, "Lay3Property");
			Program.m_pfile.SaveWindowRec(this, "Lay3Property");
		}

		private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// The menu is enabled only when exactly the first row is selected; for the text types
			// that is the title row, for Image and Images it is the x位置 row.
			if (listView1.SelectedItems.Count == 1 && listView1.SelectedIndices[0]==0){
				データ一覧DToolStripMenuItem.Enabled = true;
			}
			else{
				データ一覧DToolStripMenuItem.Enabled = false;
			}
		}

		private void データ一覧DToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count == 1){
				// The dialog gets m_cdn, the item's type and the current cell text. On OK the
				// chosen text replaces the cell and is applied through SetLayoutItem, where the
				// row's Tag Id decides which field receives it.
				SelectBIJ sf = new SelectBIJ();
				sf.m_cdn = m_cdn;
				if (m_li != null){
					sf.m_sdo = m_li.type;
				}
				sf.m_selectbij = listView1.SelectedItems[0].SubItems[1].Text;
				if (sf.ShowDialog() == DialogResult.OK){
					listView1.SelectedItems[0].SubItems[1].Text = sf.m_selectbij;
					SetLayoutItem(listView1.SelectedItems[0], listView1.SelectedItems[0].SubItems[1].Text, -1, false);
				}
			}
		}


		#region Windows フォーム デザイナ サポート

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components owns the context menu and image list, so disposing it releases them with
			// the form.
			if( disposing )
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Lay3Property));
			this.listView1 = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.データ一覧DToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.contextMenuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
			this.listView1.ContextMenuStrip = this.contextMenuStrip1;
			this.listView1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listView1.FullRowSelect = true;
			this.listView1.HideSelection = false;
			this.listView1.Location = new System.Drawing.Point(0, 0);
			this.listView1.Margin = new System.Windows.Forms.Padding(2);
			this.listView1.Name = "listView1";
			this.listView1.Size = new System.Drawing.Size(283, 228);
			this.listView1.SmallImageList = this.imageList1;
			this.listView1.TabIndex = 1;
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseDoubleClick);
			this.listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseClick);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "パラメータ";
			this.columnHeader1.Width = 134;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "値";
			this.columnHeader2.Width = 136;
			// 
			// contextMenuStrip1
			// 
			this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.データ一覧DToolStripMenuItem});
			this.contextMenuStrip1.Name = "contextMenuStrip1";
			this.contextMenuStrip1.Size = new System.Drawing.Size(139, 26);
			this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStrip1_Opening);
			// 
			// データ一覧DToolStripMenuItem
			// 
			this.データ一覧DToolStripMenuItem.Name = "データ一覧DToolStripMenuItem";
			this.データ一覧DToolStripMenuItem.Size = new System.Drawing.Size(138, 22);
			this.データ一覧DToolStripMenuItem.Text = "データ選択(&D)";
			this.データ一覧DToolStripMenuItem.Click += new System.EventHandler(this.データ一覧DToolStripMenuItem_Click);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// Lay3Property
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(283, 228);
			this.Controls.Add(this.listView1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new System.Drawing.Size(291, 255);
			this.Name = "Lay3Property";
			this.Text = "プロパティ：";
			this.Load += new System.EventHandler(this.Lay3Property_Load);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Lay3Property_FormClosing);
			this.contextMenuStrip1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
