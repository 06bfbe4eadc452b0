using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xunit;
using static Tests.TestUtil;
using quaneTro;
using velviLix;
using SyriRel;

namespace Tests
{
	public class VelviLixTests
	{
		// velviLix.Program reads PatDocReki.xml and keeps velviLix.xml in the working folder when it is first touched.
		static readonly string Dir = MakeDir();

		static string MakeDir()
		{
			string dn = TestUtil.NewDir("velvi");
			File.WriteAllText(Path.Combine(dn, "PatDocReki.xml"), "<top><kss>"
				+ "<ks><key>A</key><name>公開特許公報</name><kstype>0</kstype><htstype>0</htstype></ks>"
				+ "<ks><key>U</key><name>公開実用新案公報</name><kstype>1</kstype><htstype>0</htstype></ks>"
				+ "<ks><key>Z</key><name>外国</name><kstype>60</kstype><htstype>0</htstype></ks></kss></top>");
			string cwd = Directory.GetCurrentDirectory();
			Directory.SetCurrentDirectory(dn);
			// Runs velviLix.Program's static constructor with the working folder set to dn, so it
			// reads the PatDocReki.xml above. The folder is restored right after so other tests
			// keep their own, and a static constructor never runs twice, so later uses of Program
			// keep this state.
			RuntimeHelpers.RunClassConstructor(typeof(MainForm).Assembly.GetType("velviLix.Program").TypeHandle);
			Directory.SetCurrentDirectory(cwd);
			return dn;
		}

		static string NewDir(string name)
		{
			string dn = Path.Combine(Dir, name);
			Directory.CreateDirectory(dn);
			return dn;
		}

		[Fact]
		public void MainFormListsMakesAndDeletesLayoutFiles()
		{
			string dn = NewDir("list");
			File.WriteAllText(Path.Combine(dn, "other.xml"), "<top><Other/></top>");
			File.WriteAllText(Path.Combine(dn, "old.xml"), "<top><Layout><Name>旧</Name><Date>2020/01/01</Date><Owner>u1</Owner><Div>4</Div><Items/></Layout></top>");
			// Passes the path quoted. The edit test passes it bare, so both argument forms are
			// exercised.
			using (MainForm mf = new MainForm(new string[] { "dn=\"" + dn + "\"" }))
			{
				mf.Show();
				// other.xml has no Layout element, so only old.xml is listed.
				Assert.Single(mf.listView1.Items);
				Assert.Equal(new[] { "旧", "u1", "2020/01/01", "4" }, Texts(mf.listView1.Items[0]));

				ListViewItem lvi = mf.NewLayout();
				ListViewItem lvi2 = mf.NewLayout();
				Assert.Equal("新規レイアウト2", lvi2.Text);
				string fname = ((Lay3Form.TagDataInfo)lvi.Tag).m_fname;
				Assert.True(File.Exists(fname));
				SyourokuInfo si = new SyourokuInfo(fname);
				Assert.Equal(3, si.m_div);
				Assert.Empty(si.m_items);

				mf.DeleteLayout(lvi);
				Assert.False(File.Exists(fname));
				mf.SetList();
				Assert.Equal(2, mf.listView1.Items.Count);
				// The list order is not fixed, so either order is accepted.
				Assert.Contains(mf.listView1.Items[0].Text + mf.listView1.Items[1].Text, new[] { "新規レイアウト2旧", "旧新規レイアウト2" });
			}
		}

		static string[] Texts(ListViewItem lvi)
		{
			string[] res = new string[lvi.SubItems.Count];
			for (int i = 0; i < res.Length; i++) res[i] = lvi.SubItems[i].Text;
			return res;
		}

		[Fact]
		public void LayoutEditorAddsArrangesAndSavesItemsThatSyourokuInfoReads()
		{
			using (MainForm mf = new MainForm(new string[] { "dn=" + NewDir("edit") }))
			{
				mf.Show();
				ListViewItem lvi = mf.NewLayout();
				Lay3Form l3f = mf.OpenLayout(lvi);
				Assert.Same(l3f, mf.OpenLayout(lvi));

				// 追加 from the right-click menu lands where the menu was opened, with an empty clipboard
				Clipboard.Clear();
				Cursor.Position = l3f.myLayouter1.PointToScreen(new System.Drawing.Point(30, 40));
				Call(l3f, "contextMenuStrip1_Opening", null, new System.ComponentModel.CancelEventArgs());
				Call(l3f, "文字TToolStripMenuItem_Click", null, EventArgs.Empty);
				// Converts the 30 px menu point to layout units with integer division. For
				// example, with an m_dw of 700 it gives 30 * 2100 / 700 = 90.
				Assert.Equal(30 * 2100 / l3f.myLayouter1.m_dw, l3f.myLayouter1.Items[0].x);
				l3f.AddLayoutItem(1, 200, 200);
				l3f.myLayouter1.AddedItemData(60, 90);
				Assert.StartsWith("*", l3f.Text);
				// Putting Items[0] first in the selection makes it the item the arrange lines up
				// with, which is why the saved items share x.
				l3f.myLayouter1.SelectedItems.Insert(0, l3f.myLayouter1.Items[0]);
				l3f.myLayouter1.Items[1].title = "(11)/【公開番号】";
				l3f.ArrangeObject(0);
				l3f.ChangeLayDiv(1);
				l3f.SaveLayout();

				Assert.Equal("1", lvi.SubItems[3].Text);
				Assert.Equal(0, l3f.Modify);
				Assert.False(l3f.Text.StartsWith("*"));
				SyourokuInfo si = new SyourokuInfo(((Lay3Form.TagDataInfo)lvi.Tag).m_fname);
				Assert.Equal(1, si.m_div);
				Assert.Equal(2, si.m_items.Count);
				SyourokuInfo.SyourokuItem t = (SyourokuInfo.SyourokuItem)si.m_items[0];
				SyourokuInfo.SyourokuItem b = (SyourokuInfo.SyourokuItem)si.m_items[1];
				Assert.Equal("Text", t.type);
				Assert.Equal("文字", t.title);
				Assert.Equal("BIJ", b.type);
				Assert.Equal("(11)/【公開番号】", b.title);
				Assert.Equal(t.x, b.x);
				Assert.True(b.y > t.y);

				l3f.Copy();
				Assert.True(l3f.HaveClipboard());
				l3f.Past();
				// Copying and pasting the two items gives four.
				Assert.Equal(4, l3f.myLayouter1.Items.Count);
				l3f.SaveLayout();
				l3f.Close();
			}
		}

		[Fact]
		public void PropertyEditorsWriteBackIntoTheLayoutItem()
		{
			myLayouter.myLayoutItem li = new myLayouter.myLayoutItem();
			li.type = "BIJ"; li.title = "(54)"; li.x = 200; li.y = 100; li.w = 200; li.h = 50; li.fs = 32; li.gkan = 18;
			using (Lay3Property p = new Lay3Property())
			{
				p.Show();
				p.SetValue(li);
				ListView lv = (ListView)Get(p, "listView1");

				Click(p, lv, 0);
				Assert.Equal("(54)", ((TextBox)Get(p, "input")).Text);
				Call(Get(p, "input"), "Finish", "(11)/【公開番号】");
				Click(p, lv, 1);
				ComboBox cb = (ComboBox)Get(p, "inputcb");
				Assert.Equal(new object[] { "False", "True" }, new object[] { cb.Items[0], cb.Items[1] });
				Call(cb, "Finish", "True");
				Click(p, lv, 3);
				NumericUpDown nud = (NumericUpDown)Get(p, "inputnud");
				Assert.Equal(200m, nud.Value);
				Assert.Equal(2000m, nud.Maximum);
				Call(nud, "Finish", 300);

				Assert.Equal("(11)/【公開番号】", li.title);
				Assert.True(li.deltitle);
				Assert.Equal(300, li.x);
				Assert.Equal("300", lv.Items[3].SubItems[1].Text);
			}

			File.WriteAllText(Path.Combine(Dir, "SelectBIJ.xml"), "<top><BIJ><Title>(11)</Title><Title>(54)</Title></BIJ><ABJ><Title>【課題】</Title></ABJ></top>");
			using (SelectBIJ sf = new SelectBIJ())
			{
				sf.m_cdn = Dir;
				sf.m_sdo = "BIJ";
				sf.m_selectbij = "(54)/【独自】";
				sf.Show();
				CheckedListBox clb = (CheckedListBox)Get(sf, "checkedListBox1");
				// Three items: the two titles from the file plus 【独自】 taken from m_selectbij. The
				// two already in m_selectbij start checked.
				Assert.Equal(3, clb.Items.Count);
				Assert.Equal(2, clb.CheckedItems.Count);
				clb.SetItemChecked(0, true);
				Call(sf, "button1_Click", sf, EventArgs.Empty);
				Assert.Equal("(11)/(54)/【独自】", sf.m_selectbij);
			}
		}

		static void Click(Lay3Property p, ListView lv, int row)
		{
			System.Drawing.Rectangle r = lv.Items[row].SubItems[1].Bounds;
			// Clicks 5 px into the value column at mid-height of the row.
			Call(p, "listView1_MouseClick", lv, new MouseEventArgs(MouseButtons.Left, 1, r.X + 5, r.Y + r.Height / 2, 0));
		}

		static void Mouse(myLayouter lay, myLayouter.myLayoutItem li, params string[] handlers)
		{
			// Converts layout units to control pixels, 5 units inside the item's corner so the hit
			// lands on the item. For example, x = 200 with m_dw 700 and m_layw 2100 gives 205 *
			// 700 / 2100 = 68.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, (li.x + 5) * lay.m_dw / lay.m_layw, (li.y + 5) * lay.m_dw / lay.m_layw, 0);
			foreach (string h in handlers)
			{
				// Move handlers get no button and zero clicks, so they act as a hover rather than
				// a drag.
				Call(lay, h, lay, h.EndsWith("Move") ? new MouseEventArgs(MouseButtons.None, 0, e.X, e.Y, 0) : e);
			}
		}

		[Fact]
		public void PerKindLayoutIsCopiedFromAKindThatHasOne()
		{
			string dn = NewDir("kind");
			string item = "<Item><Type>Text</Type><Title>{0}</Title><X>{1}</X><Y>100</Y><Width>200</Width><Height>50</Height><FontSize>32</FontSize></Item>";
			File.WriteAllText(Path.Combine(dn, "k.xml"), "<top><Layout><Name>k</Name><Div>3</Div><Items>" + string.Format(item, "共通", 10)
				+ "</Items></Layout><Kss><Ks><Key>A</Key><Items>" + string.Format(item, "A1", 20) + string.Format(item, "A2", 30) + "</Items></Ks></Kss></top>");
			using (MainForm mf = new MainForm(new string[] { "dn=" + dn }))
			{
				mf.Show();
				Lay3Form l3f = mf.OpenLayout(mf.listView1.Items[0]);
				TreeView tv = (TreeView)Get(l3f, "treeView1");
				Assert.Equal(2, tv.Nodes[0].Nodes.Count);
				myLayouter lay = l3f.myLayouter1;
				Mouse(lay, lay.Items[0], "myLayouter_MouseDown", "myLayouter_MouseClick", "myLayouter_MouseMove");
				Assert.Single(lay.SelectedItems);

				// Both stay -1 if the dialog never appeared, so the asserts below fail instead of
				// passing.
				int roots = -1, kinds = -1;
				// The menu handler below does not return while Lay3SelCopy is open. This timer,
				// started before the call, ticks inside that dialog's message loop, records its
				// tree and closes it with OK. It stops first so it cannot answer twice.
				Timer timer = new Timer();
				timer.Interval = 200;
				timer.Tick += delegate
				{
					foreach (Form f in Application.OpenForms)
					{
						Lay3SelCopy ls = f as Lay3SelCopy;
						if (ls == null) continue;
						timer.Stop();
						roots = ls.treeView1.Nodes.Count;
						kinds = ls.treeView1.Nodes[0].Nodes.Count;
						ls.treeView1.SelectedNode = ls.treeView1.Nodes[0].Nodes[0];
						ls.DialogResult = DialogResult.OK;
						break;
					}
				};
				tv.SelectedNode = tv.Nodes[0].Nodes[1];
				timer.Start();
				Call(l3f, "公報種別毎作成CToolStripMenuItem_Click", null, EventArgs.Empty);
				timer.Dispose();
				Assert.Equal(1, roots);
				Assert.Equal(1, kinds);
				Assert.Equal(2, lay.Items.Count);
				// items of the new kind's layout can be selected with the mouse
				Mouse(lay, lay.Items[1], "myLayouter_MouseDown", "myLayouter_MouseClick");
				Assert.Same(lay.Items[1], lay.SelectedItems[0]);
				l3f.SaveLayout();
				l3f.Close();
			}
			SyourokuInfo si = new SyourokuInfo(Path.Combine(dn, "k.xml"));
			Assert.Equal(2, si.m_kss.Count);
			// U has no items of its own, so it reads the two copied from A.
			Assert.Equal("A2", ((SyourokuInfo.SyourokuItem)si.GetKsItems("U")[1]).title);
			// B has no per-kind items and falls back to the common layout.
			Assert.Equal("共通", ((SyourokuInfo.SyourokuItem)si.GetKsItems("B")[0]).title);
		}
	}
}
