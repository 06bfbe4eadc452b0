/*
 * Lays out and paints a scrollable document inside a WinForms user control. Callers build content
 * on Pages[CurPage] with DrawText, SLayText, SLayImage, DrawDispText, DrawDispImage, DrawImage and
 * DrawBox. Each of these appends a myLayoutObject whose m_type picks the drawing rule and whose
 * Recs hold one record per character, bitmap or externally painted item. Paint calls Draw, which
 * sizes the scroll bar, reflows some types, scales layout units to pixels by m_dw/m_layw and
 * subtracts the scroll value; items it does not draw itself go to ItemPaint handlers.
 * MakePageLayout shifts, widens and splits the first page into several pages. Mouse handlers
 * hit-test records to keep a selection in m_drag and raise ZuOver and ZuClick for link records,
 * and FindString, HantenString and Copy work on the same records.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace SyriRel {
    /// <summary>
    /// Holds all pages, the scroll bar and the selection state. Nearly every public method reads or
    /// writes Pages[CurPage], so CurPage must index an existing page before content is added,
    /// painted or searched.
    /// </summary>
    public class myLayout : UserControl {
        /// <summary>
        /// Raised from Draw for records the control does not paint itself. The sender is a
        /// SubDrawInfo, and the PaintEventArgs carry the Graphics plus the pixel rectangle the item
        /// should fill.
        /// </summary>
        public delegate void myLayoutItemPaint(object sender, PaintEventArgs e);
        private event myLayoutItemPaint myLayoutItemPaintEvent;

        /// <summary>
        /// Raised while the mouse moves without the left button over a record whose zuLink is
        /// exactly 1; the sender is that myLayoutRec.
        /// </summary>
        public delegate void myLayoutZuOver(object sender, MouseEventArgs e);
        private event myLayoutZuOver myLayoutZuOverEvent;

        /// <summary>
        /// Raised on a click over any record with zuLink above 0, which covers pattern links (1)
        /// and &lt;a&gt; links (2); the sender is the record.
        /// </summary>
        public delegate void myLayoutZuClick(object sender, MouseEventArgs e);
        private event myLayoutZuClick myLayoutZuClickEvent;

        /// <summary>
        /// Raised by DrawText when expanding text runs past exmax and a page is started. The sender
        /// is the new page's Objects collection, so a handler can add objects to it.
        /// </summary>
        public delegate void myLayoutNewPage(object sender, System.EventArgs e);
        private event myLayoutNewPage myLayoutNewPageEvent;

        /// <summary>
        /// Each page owns its own object list. The constructor adds the first page so
        /// Pages[CurPage] is valid from the start, and DivPage replaces the whole collection.
        /// </summary>
        public Collection<myLayoutPage> Pages = new Collection<myLayoutPage>();
        /// <summary>
        /// Index of the page used for building, painting, hit testing and searching; DrawText and
        /// PageNew move it forward, and ClearData resets it to 0.
        /// </summary>
        public int CurPage = 0;



        /// <summary>
        /// Top y, in layout units, of the text object that DrawText starts on each page it creates.
        /// </summary>
        public int NewPageY = 160;
        /// <summary>
        /// Logical page size in layout units. Positions of types 0, 1, 5 and 6 are stored in these
        /// units and scaled to pixels by m_dw/m_layw; with the default 2100 and a 700-pixel-wide
        /// control, one pixel covers three units.
        /// </summary>
        public int m_layw = 2100;
        public int m_layh = 3200;

        /// <summary>
        /// Device size in pixels, copied from the control size on Resize and -1 until then. m_dh is
        /// also the visible height that clips types 2 and 11 in Draw.
        /// </summary>
        public int m_dw = -1;
        public int m_dh = -1;
        /// <summary>
        /// Horizontal and vertical offsets subtracted by the drawing of types 3, 4 and 5; they are
        /// separate from the scroll bar value.
        /// </summary>
        public int m_scrx = 0;
        public int m_scry = 0;

        /// <summary>
        /// m_formw is the width of the white fills for types 3 and 4, and m_formh bounds the
        /// visible rows of type 3. Draw also overwrites m_formh with the control height when the
        /// first object is type 2 or 11.
        /// </summary>
        public int m_formw = 0;
        public int m_formh = 0;

        /// <summary>
        /// Object and record index of the selection anchor. GetDrawPos sets them on mouse down and
        /// SetDrawDrag reads them; -1 means no anchor.
        /// </summary>
        public int m_ono = 0;
        public int m_rno = 0;
        /// <summary>
        /// Position of the last left mouse press, already converted to layout units.
        /// </summary>
        public int m_msx = -1;
        public int m_msy = -1;

        /// <summary>
        /// Font family used by CalcHeight, type 2 drawing, the bold small font in DrawStringSu, the
        /// watermark and the short DrawText overload.
        /// </summary>
        public string m_fnt = "MS UI Gothic";
        public int m_fs = 10;
        public int m_rowh = 50;

        /// <summary>
        /// Header row height and right edge in pixels. Both start at -1 and are filled in while a
        /// type 4 object is drawn, then used to offset and size the type 3 rows.
        /// </summary>
        public int m_colh = -1;
        public int m_colw = -1;
        public int m_roww = 20;

        /// <summary>
        /// Bit masks read by bmh_qus: entry k selects bit k of a byte counted from the most
        /// significant end, so entry 0 is 128 and entry 7 is 1.
        /// </summary>
        public byte[] hensu = new byte[8];
        /// <summary>
        /// Scale applied to m_fs of types 0 and 6 when their font is built. With m_fs 32, m_dw 700
        /// and m_layw 2100 the font size is 32*0.7/3, about 7.47.
        /// </summary>
        public float m_cval = 0.7f;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Sender of ItemPaint. For type 1 records with m_stat 512 it comes from AddImage, and Draw
        /// fills in mlrec, m_draw, m_fs and m_fnt before each raise. For type 11, Draw builds a
        /// fresh one holding m_ino, m_compress, m_draw and m_Rec.
        /// </summary>
        public class SubDrawInfo {
            public myLayoutRec mlrec = null;
            public int m_ino = 0;
            public int m_compress = 0;
            public int m_draw = 0;
            public myLayoutRec m_Rec = null;

            public int m_Id = -1;
            public int m_idxid = -1;
            public string cdinfo = "";
            public string m_ks = "";
            public string m_file = "";

            public int m_fs = 32;
            public string m_fnt = "";
            public int m_Pw = -1;
            public int m_Ph = -1;
        }
        /// <summary>
        /// Carrier of document fields that AddImage copies into each SubDrawInfo it creates.
        /// </summary>
        public class SubDocInfo {
            public int Id = -1;
            public int idxid = -1;
            public string cdinfo = "";
            public string ks = "";
            public string file = "";
        }
        /// <summary>
        /// One placed item. m_ss holds a boxed char for text, a one-character string for non-ASCII
        /// characters from myLayoutObject.DrawText and for type 3 cells, an Image when m_stat is
        /// 256, a SubDrawInfo when m_stat is 512, or null for a line break. m_fs is the advance
        /// width, and for image records m_color is the drawn height.
        /// </summary>
        public class myLayoutRec {
            public Object m_ss;
            public int m_ino;
            public float m_x;
            public float m_y;
            public int m_w;
            public int m_h;
            public int m_fs;
            public int m_color;
            /// <summary>
            /// Selection flag; 1 paints the item inverted. It is changed through SetDrawRec so the
            /// screen is repainted at the same time.
            /// </summary>
            public int m_drag = 0;
            public string m_colorname = "";
            /// <summary>
            /// Bit flags set by the markup: 1 from &lt;sb&gt;, 2 from &lt;sp&gt;, 4 from &lt;u&gt;
            /// and 8 from &lt;han&gt;. 16 marks a line break, 256 a bitmap record and 512 an
            /// externally painted record; these three are compared with == rather than tested as
            /// bits.
            /// </summary>
            public int m_stat = 0;
            public int m_mid = -1;
            public int m_fpos = -1;
            /// <summary>
            /// 1 when SetZuLink matched a figure pattern, which enables both hover and click
            /// events; 2 for characters inside &lt;a&gt;...&lt;/a&gt;, which enables click only.
            /// Any value above 0 draws blue and underlined when the record has no style bits or
            /// color.
            /// </summary>
            public int zuLink = 0;
            /// <summary>
            /// Link text handed to ZuClick handlers. It is either the half-width form of the
            /// matched text from SetZuLink, or the anchor text followed by a tab and the sdo value
            /// from SetLinkTarget.
            /// </summary>
            public string zuText = null;
            /// <summary>
            /// Target from an &lt;a href=...&gt; tag; only DrawDispText sets it.
            /// </summary>
            public string aLink = null;
            public int m_compress = -1;
            /// <summary>
            /// Caption set by AddImage. SLayImageRow turns it into a text object above the image
            /// and then clears it, so a second run adds nothing.
            /// </summary>
            public string m_title = null;
        }
        /// <summary>
        /// A page is only an ordered list of objects. Drawing follows list order, so later objects
        /// paint over earlier ones.
        /// </summary>
        public class myLayoutPage {
            public Collection<myLayoutObject> Objects = new Collection<myLayoutObject>();
        }
        /// <summary>
        /// One block of content whose m_type chooses how Draw paints it. Types 0 and 6 are text in
        /// layout units, 1 is images in layout units, 2 and 11 are text and images laid out in
        /// pixels by CalcHeight, 3 and 4 are table and header cells, and 5 is a box outline.
        /// </summary>
        public class myLayoutObject {
            public string m_fnt;
            public Collection<myLayoutRec> Recs = new Collection<myLayoutRec>();
            public int m_type = -1;
            public int m_row = -1;
            public int m_col = -1;
            public int m_sel = 0;
            public int m_fs = 32;
            /// <summary>
            /// Line height. It is the line step of DrawText and SLayText, and in CalcHeight m_fh -
            /// m_fs gives the extra spacing between lines.
            /// </summary>
            public int m_fh = 50;
            public int m_x = 0;
            public int m_y = 0;
            public int m_w = 0;
            public int m_h = 0;
            /// <summary>
            /// Height at creation. GetExpandHeight takes m_h - m_orgh as the growth that pushes
            /// dependent objects down.
            /// </summary>
            public int m_orgh = 0;
            /// <summary>
            /// Gap added to m_fs to get the line step when types 0 and 6 are reflowed, drawn and
            /// hit-tested.
            /// </summary>
            public int m_gkan = 18;
            /// <summary>
            /// Key that GetLayoutObject and JumpSdo search for.
            /// </summary>
            public string m_sdo = "";
            public int m_stat = 0;
            public string m_ss = "";

            public int m_show = 0;
            public Image m_image = null;
            public int m_imgw = 0;
            public int m_imgh = 0;
            public int m_addh = 0;
            public int m_fpos = -1;
            /// <summary>
            /// m_expand records whether the text may grow downward; m_wexpand lets MakePageLayout
            /// try to widen the object into free space beside it.
            /// </summary>
            public bool m_expand = false;
            public bool m_wexpand = false;
            /// <summary>
            /// m_exby lists the m_id values of objects whose growth pushes this object down; see
            /// GetExpandHeight and ExpandItems.
            /// </summary>
            public int m_id = -1;
            public ArrayList m_exby = null;
            public int m_exph = -1;
            /// <summary>
            /// Height used by ExsitObjects when deciding whether this object blocks widening;
            /// AjustImageHeight sets it and it is -1 until then.
            /// </summary>
            public int m_ajustheight = -1;
            /// <summary>
            /// Appends one record per character, starting at (x, y) on a single line, with no
            /// wrapping. ASCII characters are stored as boxed chars and advance fs/2, other
            /// characters as one-character strings and advance fs. A '\n' becomes a null record
            /// that still advances fs/2, and '\r' is dropped.
            /// </summary>
            public void DrawText(string txt, int x, int y, int fs, int fh) {
                char[] ss = txt.ToCharArray();
                for (int i = 0; ss.Length > i; i++) {
                    if ((ss[i] < 128)) {
                        if ((ss[i] != 13)) {
                            myLayoutRec lRec = new myLayoutRec();
                            if ((ss[i] == 10)) {
                                lRec.m_ss = null;
                            }
                            else {
                                lRec.m_ss = ss[i];
                            }
                            lRec.m_x = x;
                            lRec.m_fs = fs / 2;
                            x += fs / 2;
                            lRec.m_y = y;
                            this.Recs.Add(lRec);
                        }
                    }
                    else {
                        myLayoutRec lRec = new myLayoutRec();
                        lRec.m_ss = "" + ss[i];
                        lRec.m_x = x;
                        lRec.m_fs = fs;
                        x += fs;
                        lRec.m_y = y;
                        this.Recs.Add(lRec);
                    }
                }
            }
            /// <summary>
            /// Copies the scalar fields and the image reference into a new object with an empty
            /// Recs list; m_exby, m_exph, m_ajustheight and m_orgh keep their defaults. DivPage
            /// relies on the empty list so each page's copy receives only the records that fall on
            /// that page.
            /// </summary>
            public myLayoutObject Clone(int flg) {
                myLayoutObject mobj = new myLayoutObject();
                mobj.m_type = m_type;
                mobj.m_row = m_row;
                mobj.m_col = m_col;
                mobj.m_sel = m_sel;
                mobj.m_fs = m_fs;
                mobj.m_fh = m_fh;
                mobj.m_x = m_x;
                mobj.m_y = m_y;
                mobj.m_w = m_w;
                mobj.m_h = m_h;
                mobj.m_orgh = m_orgh;
                mobj.m_gkan = m_gkan;
                mobj.m_fnt = m_fnt;
                mobj.m_sdo = m_sdo;
                mobj.m_stat = m_stat;
                mobj.m_ss = m_ss;
                mobj.m_show = m_show;
                mobj.m_image = m_image;
                mobj.m_imgw = m_imgw;
                mobj.m_imgh = m_imgh;
                mobj.m_addh = m_addh;
                mobj.m_fpos = m_fpos;
                mobj.m_expand = m_expand;
                mobj.m_wexpand = m_wexpand;
                mobj.m_id = m_id;
                return mobj;
            }
        }
        /// <summary>
        /// Orders objects by bottom edge (m_y + m_h), smallest first, with equal bottoms comparing
        /// as 0. GetExpandObjects uses it so widening starts with the object that ends highest.
        /// </summary>
        public class ObjectComparer : IComparer
        {
            public int Compare(object x, object y) {
                myLayoutObject mobj1 = (myLayoutObject)x;
                myLayoutObject mobj2 = (myLayoutObject)y;
                int ret = 0;
                if ((mobj1.m_y + mobj1.m_h > mobj2.m_y + mobj2.m_h)) {
                    ret = 1;
                }
                else if ((mobj1.m_y + mobj1.m_h < mobj2.m_y + mobj2.m_h)) {
                    ret = -1;
                }
                return ret;
            }
        }
        public ArrayList LayObjects = new ArrayList();
        /// <summary>
        /// Search and selection cursor: si is an object index and sj a record index on the current
        /// page.
        /// </summary>
        public class myLayoutInfo {
            public int si = 0;
            public int sj = 0;
            public int y = 0;
            public string sdo = "";
        }
        /// <summary>
        /// Where FindString continues. Mouse down and double click set it, and ClearData resets it.
        /// </summary>
        myLayoutInfo m_curmdr = null;
        public class ObjRecInfo {
            public int ono = -1;
            public int rno = -1;
            public ObjRecInfo(int o, int r) {
                ono = o;
                rno = r;
            }
        }
        /// <summary>
        /// Its Value is in pixels. The drawing of types 0, 1, 2, 5, 6 and 11, SetDrawRec and the
        /// hit tests all subtract it; changing it repaints through ValueChanged.
        /// </summary>
        private VScrollBar vbar1 = new VScrollBar();
        /// <summary>
        /// Controls DrawDanraku and PrintHeader. Any value above -1 enables line numbers, 1 moves
        /// them to x 1850, and 0 adds the two extra numbers in the header.
        /// </summary>
        public int m_nodan = 0;
        /// <summary>
        /// Page number shown by PrintHeader; nothing is printed unless it is above 1.
        /// </summary>
        public int m_pPage = -1;
        /// <summary>
        /// Multiplier applied to SmallChange for each wheel notch.
        /// </summary>
        public int WhellJump = 1;
        public string m_pDocNumer = "";
        public int m_pPDan = 0;

        /// <summary>
        /// Offset that enters the modulo test in DrawDanraku.
        /// </summary>
        public int m_topmarge = 250;
        /// <summary>
        /// Added to layout x and y before scaling, in the drawing of types 0, 1, 5 and 6 and in
        /// PrintHeader and DrawDanraku.
        /// </summary>
        public int LeftMargin = 0;
        public int TopMargin = 0;

        /// <summary>
        /// When true, DrawText, SLayText and DrawDispText run SetZuLink on each object they build.
        /// </summary>
        public bool ZuLink = false;
        /// <summary>
        /// With m_BijPage set, DrawDanraku subtracts 1450 from y before testing; with m_AbjImage
        /// set as well, the numbers go back to x 1030.
        /// </summary>
        public bool m_BijPage = false;
        public bool m_AbjImage = false;
        /// <summary>
        /// When false, Draw ends by writing a large rotated "Sample" over the content.
        /// </summary>
        public bool m_Sample = false;
        /// <summary>
        /// y of the last line number drawn by DrawDanraku, so that several characters on one line
        /// label it only once; ClearData resets it to -1.
        /// </summary>
        public float m_dany = -1;

        /// <summary>
        /// The first page is created first so Pages[CurPage] is valid. The scroll bar is docked
        /// right inside the control and hooked to repaint, and hensu receives the bit masks that
        /// bmh_qus reads.
        /// </summary>
        public myLayout() {

            myLayoutPage mlp = new myLayoutPage();
            Pages.Add(mlp);
            InitializeComponent();
            vbar1.Dock = DockStyle.Right;
            vbar1.ValueChanged += new EventHandler(vbar1_ValueChanged);

            this.Controls.Add(vbar1);
            this.MouseWheel += new MouseEventHandler(myLayout_MouseWheel);

            hensu[0] = 128;
            hensu[1] = 64;
            hensu[2] = 32;
            hensu[3] = 16;
            hensu[4] = 8;
            hensu[5] = 4;
            hensu[6] = 2;
            hensu[7] = 1;
        }
        /// <summary>
        /// Public add/remove accessors forward to the private backing events, so only this class
        /// can raise them; the myLayout_ helpers below check for subscribers first.
        /// </summary>
        public event myLayoutItemPaint ItemPaint {
            add {
                myLayoutItemPaintEvent += value;
            }
            remove {
                myLayoutItemPaintEvent -= value;
            }
        }
        public event myLayoutZuOver ZuOver {
            add {
                myLayoutZuOverEvent += value;
            }
            remove {
                myLayoutZuOverEvent -= value;
            }
        }
        public event myLayoutZuClick ZuClick {
            add {
                myLayoutZuClickEvent += value;
            }
            remove {
                myLayoutZuClickEvent -= value;
            }
        }
        public event myLayoutNewPage NewPage {
            add {
                myLayoutNewPageEvent += value;
            }
            remove {
                myLayoutNewPageEvent -= value;
            }
        }
        private void myLayout_ItemPaint(object sender, PaintEventArgs e) {
            if ((myLayoutItemPaintEvent != null)) {
                myLayoutItemPaintEvent(sender, e);
            }
        }
        private void myLayout_ZuOver(object sender, MouseEventArgs e) {
            if ((myLayoutZuOverEvent != null)) {
                myLayoutZuOverEvent(sender, e);
            }
        }
        private void myLayout_ZuClick(object sender, MouseEventArgs e) {
            if ((myLayoutZuClickEvent != null)) {
                myLayoutZuClickEvent(sender, e);
            }
        }
        private void myLayout_NewPage(object sender, System.EventArgs e) {
            if ((myLayoutNewPageEvent != null)) {
                myLayoutNewPageEvent(sender, e);
            }
        }
        /// <summary>
        /// A positive Delta scrolls up and a negative one down, by SmallChange*WhellJump pixels.
        /// The lower limit is Maximum - LargeChange, the highest value the bar reaches by dragging,
        /// and Math.Max keeps it at 0 when the content is shorter than a page. With Maximum 1066,
        /// LargeChange 106, Value 950 and step 20, 970 passes 960, so Value becomes 960.
        /// </summary>
        private void myLayout_MouseWheel(object sender, MouseEventArgs e) {
            if ((e.Delta >= 0)) {
                if ((vbar1.Value - vbar1.SmallChange * WhellJump < 0)) {
                    vbar1.Value = 0;
                }
                else {
                    vbar1.Value = vbar1.Value - vbar1.SmallChange * WhellJump;
                }
            }
            else {
                if ((vbar1.Value + vbar1.SmallChange * WhellJump > vbar1.Maximum - vbar1.LargeChange)) {
                    vbar1.Value = Math.Max(0, vbar1.Maximum - vbar1.LargeChange);
                }
                else {
                    vbar1.Value = vbar1.Value + vbar1.SmallChange * WhellJump;
                }
            }
        }
        /// <summary>
        /// Every scroll change repaints the whole control; Draw reads vbar1.Value directly, so no
        /// other state needs updating.
        /// </summary>
        void vbar1_ValueChanged(object sender, EventArgs e) {
            this.Refresh();
        }

        /// <summary>
        /// All painting goes through Draw, using the Graphics of the paint event.
        /// </summary>
        private void myLayout_Paint(object sender, PaintEventArgs e) {
            Draw(e.Graphics);
        }
        /// <summary>
        /// type selects which pair receives w and h: 0 the layout size, 1 the device size, 2 the
        /// scroll offsets, 3 the form size. Any other type changes nothing.
        /// </summary>
        public void SetLayout(int w, int h, int type) {
            if ((type == 0)) {
                m_layw = w;
                m_layh = h;
            }
            else if ((type == 1)) {
                m_dw = w;
                m_dh = h;
            }
            else if ((type == 2)) {
                m_scrx = w;
                m_scry = h;
            }
            else if ((type == 3)) {
                m_formw = w;
                m_formh = h;
            }
        }
        /// <summary>
        /// Returns val unchanged, so type 2 fonts and widths use m_fs as given, with no scaling.
        /// </summary>
        public float ToFloat(int val, int dw, int lw) {
            return val;
        }
        public float ToFloat(float val, int dw, int lw) {
            return val;
        }
        /// <summary>
        /// Half-open test: the left and top edges count as inside, the right and bottom edges do
        /// not. For a box at (10, 20) sized 30 by 40, x 40 is outside.
        /// </summary>
        public bool InBox(int bx, int by, int bw, int bh, float x, float y) {
            if (((bx <= x && x < bx + bw) &&
                (by <= y && y < by + bh))) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when a line starting at y still fits, with y between by and by+bh-lh and both ends
        /// included. With by 100, bh 300 and lh 60, lines starting at 100 through 340 pass and 341
        /// fails.
        /// </summary>
        public bool InBoxHeight(int by, int bh, int y, int lh) {
            if (((by <= y && y <= by + bh - lh))) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Lays out type 2 and 11 objects in pixels, top to bottom, and returns the content height
        /// that Draw uses as the scroll maximum. One cursor (i1, j1) runs across all objects, so
        /// each object starts where the previous one stopped. Every object's m_x, m_y and m_w are
        /// overwritten, with m_w set to m_dw.
        /// </summary>
        public int CalcHeight(Graphics g) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            float i1 = 10;
            float j1 = 10;
            for (int i = 0; i < Objects.Count; i++) {
                Objects[i].m_x = (int)i1;
                Objects[i].m_y = (int)j1;
                Objects[i].m_w = m_dw;
                // Widths are measured once per object from two samples: the full-width one for
                // non-ASCII characters and images, and the ASCII one for codes below 128.
                if ((Objects[i].m_type == 2)) {
                    float fs = ToFloat(Objects[i].m_fs, m_dw, m_layw);
                    Font f1 = new Font(new FontFamily(m_fnt), fs);
                    SizeF s1 = g.MeasureString("山", f1);
                    SizeF s2 = g.MeasureString("A", f1);
                    for (int j = 0; j < Objects[i].Recs.Count; j++) {
                        if ((Objects[i].Recs[j].m_ss != null)) {
                            // A line wraps once the cursor passes 50 pixels short of the right
                            // edge. The line step is the sample height plus the extra spacing m_fh
                            // - m_fs.
                            if ((i1 > m_dw - 50)) {
                                i1 = 10;
                                j1 += s1.Height + (Objects[i].m_fh - Objects[i].m_fs);
                            }
                            Objects[i].Recs[j].m_x = i1;
                            Objects[i].Recs[j].m_y = j1;

                            float xplus = s1.Width;
                            // Records with m_stat 256 hold an Image, so the char cast is taken
                            // only for the other records.
                            if ((Objects[i].Recs[j].m_stat != 256)) {
                                string tmp = "" + (char)(Objects[i].Recs[j].m_ss);
                                if (tmp[0] < 128) {
                                    xplus = s2.Width;
                                }
                            }

                            i1 += xplus;
                        }
                        else {
                            i1 = 10;
                            j1 += (s1.Height + (Objects[i].m_fh - Objects[i].m_fs));
                        }
                    }
                    // The block height is the distance from its top to the top of its last line,
                    // plus 80.
                    Objects[i].m_h = (int)j1 - Objects[i].m_y + 60 + 20;
                }
                else if ((Objects[i].m_type == 11)) {
                    int ss = 0;
                    for (int j = 0; j < Objects[i].Recs.Count; j++) {
                        i1 = 10;
                        Objects[i].Recs[j].m_x = i1;
                        Objects[i].Recs[j].m_y = j1;
                        i1 = 10;
                        j1 += (Objects[i].Recs[j].m_color);
                        ss = Objects[i].Recs[j].m_color;
                    }
                    Objects[i].m_h = (int)j1 - Objects[i].m_y + ss + 20;
                }
            }
            // Leaves 200 pixels of slack below the last line or image.
            return (int)(j1 + 200);
        }
        /// <summary>
        /// Measures the full-width sample once and forwards it; the sample size places and sizes
        /// the link underline.
        /// </summary>
        public void DrawStrings(Graphics g, myLayout.myLayoutObject lobj, int rno, Font fnt, float ffs, int setdrag) {
            SizeF msize = g.MeasureString("山", fnt);
            DrawStrings(g, lobj, rno, fnt, ffs, setdrag, msize);
        }
        /// <summary>
        /// Paints one record of a type 0 or 6 object in scaled coordinates. setdrag 1 paints it
        /// selected (black box, white text), 0 erases it with a white box and paints black text,
        /// and -1 paints text only, for a full repaint on the white background. The first matching
        /// flag among 1, 2 and 8 picks the style, so a record carrying both 1 and 2 gets the bit 1
        /// style; bit 4 then adds an underline.
        /// </summary>
        public void DrawStrings(Graphics g, myLayout.myLayoutObject lobj, int rno, Font fnt, float ffs, int setdrag, SizeF msize) {
            float ix = lobj.Recs[rno].m_x + LeftMargin;
            float iy = lobj.Recs[rno].m_y + TopMargin;
            string ss = "";
            if ((lobj.Recs[rno].m_ss != null))
                ss = ("" + (char)(lobj.Recs[rno].m_ss));
            // Bit 1: the character is drawn lower than its cell top by half the record width.
            if ((lobj.Recs[rno].m_stat & 1) == 1) {
                if ((setdrag == 1)) {
                    g.FillRectangle(Brushes.Black, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    g.DrawString(ss, fnt, Brushes.White, new PointF(ix * m_dw / m_layw, (iy + (lobj.Recs[rno].m_fs / 2)) * m_dw / m_layw - vbar1.Value));
                }
                else {
                    if ((setdrag == 0))
                        g.FillRectangle(Brushes.White, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    g.DrawString(ss, fnt, Brushes.Black, new PointF(ix * m_dw / m_layw, (iy + (lobj.Recs[rno].m_fs / 2)) * m_dw / m_layw - vbar1.Value));
                }
            }
            else if ((lobj.Recs[rno].m_stat & 2) == 2) {
                Font f2 = new Font(new FontFamily(lobj.m_fnt), ffs * 2 / 3);
                if ((setdrag == 1)) {
                    g.FillRectangle(Brushes.Black, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    g.DrawString(ss, f2, Brushes.White, new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                }
                else {
                    if ((setdrag == 0))
                        g.FillRectangle(Brushes.White, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    g.DrawString(ss, f2, Brushes.Black, new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                }
            }
            else if ((lobj.Recs[rno].m_stat & 8) == 8) {
                if ((setdrag == 1)) {
                    g.FillRectangle(Brushes.Black, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    g.DrawString(ss, fnt, Brushes.White, new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                }
                else {
                    if ((setdrag == 0))
                        g.FillRectangle(Brushes.White, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    g.DrawString(ss, fnt, Brushes.Black, new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                }
            }
            else {
                if ((setdrag == 1)) {
                    g.FillRectangle(Brushes.Black, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    g.DrawString(ss, fnt, Brushes.White, new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                }
                else {
                    if ((setdrag == 0))
                        g.FillRectangle(Brushes.White, (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                    if ((lobj.Recs[rno].m_colorname != "")) {
                        Color mycolor = Color.FromName(lobj.Recs[rno].m_colorname);
                        Color invertColor = Color.FromArgb(mycolor.R ^ 255, mycolor.G ^ 255, mycolor.B ^ 255);
                        g.FillRectangle(new SolidBrush(invertColor), (ix + 0) * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value, lobj.Recs[rno].m_fs * m_dw / m_layw, lobj.m_fs * m_dw / m_layw);
                        g.DrawString(ss, fnt, new SolidBrush(mycolor), new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                    }
                    else {
                        if ((lobj.Recs[rno].zuLink > 0)) {
                            Color mycolor = Color.Blue;
                            g.DrawString(ss, fnt, new SolidBrush(mycolor), new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                            g.DrawLine(new Pen(Brushes.Blue, 1), new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value + msize.Height), new PointF(ix * m_dw / m_layw + msize.Width, iy * m_dw / m_layw - vbar1.Value + msize.Height));
                        }
                        else {
                            g.DrawString(ss, fnt, Brushes.Black, new PointF(ix * m_dw / m_layw, iy * m_dw / m_layw - vbar1.Value));
                        }
                    }
                }
            }
            // The bit 4 underline lies m_fs+2 layout units below the cell top and spans the
            // record's advance width. It is white on selected records so it shows against the
            // black box.
            if (((lobj.Recs[rno].m_stat & 4) == 4)) {
                if ((setdrag == 1)) {
                    g.DrawLine(new Pen(Brushes.White), ix * m_dw / m_layw, (iy + lobj.m_fs + 2) * m_dw / m_layw - vbar1.Value, (ix + lobj.Recs[rno].m_fs) * m_dw / m_layw, (iy + lobj.m_fs + 2) * m_dw / m_layw - vbar1.Value);
                }
                else {
                    g.DrawLine(new Pen(Brushes.Black), ix * m_dw / m_layw, (iy + lobj.m_fs + 2) * m_dw / m_layw - vbar1.Value, (ix + lobj.Recs[rno].m_fs) * m_dw / m_layw, (iy + lobj.m_fs + 2) * m_dw / m_layw - vbar1.Value);
                }
            }
        }
        /// <summary>
        /// Draws a line number every tenth line in a side column. With the defaults (m_topmarge
        /// 250, no page offset) and fh 50, the test reduces to y % 500 == 0, so a line at y 500 is
        /// labelled 10 and one at 1000 is labelled 20. m_dany stops a line from being labelled once
        /// per character.
        /// </summary>
        public void DrawDanraku(Graphics g, float y, Font fnt, int fh) {
            if (m_nodan > -1) {
                int fs = 0;
                int xs = 1030;
                if (m_nodan == 1) {
                    xs = 1850;
                }


                if ((m_BijPage)) {
                    fs = 1450;
                    if ((m_AbjImage)) {
                        xs = 1030;
                    }
                }


                // The test is exact, so only lines whose offset y lands exactly on a multiple of
                // ten line heights get a number.
                if ((((y - fs - 300 + m_topmarge + fh) % (fh * 10)) == 0)) {
                    if ((m_dany != y - fs)) {
                        g.DrawString(((y - fs - 300 + m_topmarge + fh) / fh).ToString(), fnt, Brushes.Black, new PointF((xs + LeftMargin) * m_dw / m_layw, (y + TopMargin) * m_dw / m_layw - vbar1.Value));
                        m_dany = y - fs;
                    }
                }
            }
        }
        /// <summary>
        /// Only from page 2 on. It draws "(n)", the document number and, when m_nodan is 0, the two
        /// numbers 2n-3 and 2n-2, so page 3 shows (3), 3 and 4. These positions are not moved by
        /// the scroll bar.
        /// </summary>
        public void PrintHeader(Graphics g) {
            if ((m_pPage > 1)) {
                g.DrawString("(" + m_pPage.ToString() + ")", this.Font, Brushes.Black, (1030 + LeftMargin) * m_dw / m_layw, (150 + TopMargin) * m_dw / m_layw);
                g.DrawString(m_pDocNumer, this.Font, Brushes.Black, (1600 + LeftMargin) * m_dw / m_layw, (100 + TopMargin) * m_dw / m_layw);
                if ((m_nodan == 0)) {
                    g.DrawString(((m_pPage * 2 - 3).ToString()), this.Font, Brushes.Black, (600 + LeftMargin) * m_dw / m_layw, (200 + TopMargin) * m_dw / m_layw);
                    g.DrawString(((m_pPage * 2 - 2).ToString()), this.Font, Brushes.Black, (1500 + LeftMargin) * m_dw / m_layw, (200 + TopMargin) * m_dw / m_layw);
                }
            }
        }
        /// <summary>
        /// Paints one type 2 record directly in pixels. The background box comes first: black when
        /// selected, the inverted color for colored records, white otherwise. Bits 1 and 2 use a
        /// bold m_fnt font at two thirds of ffs, and bit 1 is also lowered by a third of gkan; bits
        /// 4 and 8 draw no differently here.
        /// </summary>
        public void DrawStringSu(Graphics g, string ss, myLayoutRec lRec, float ix, float iy, Font fnt, float ffs, int gkan, float fwidth, float fheight) {
            if ((lRec.m_drag == 1)) {
                g.FillRectangle(Brushes.Black, ix, iy, fwidth, fheight);
            }
            else {
                if ((lRec.m_colorname != "")) {
                    Color mycolor = Color.FromName(lRec.m_colorname);
                    Color invertColor = Color.FromArgb(mycolor.R ^ 255, mycolor.G ^ 255, mycolor.B ^ 255);
                    g.FillRectangle(new SolidBrush(invertColor), ix, iy, fwidth, fheight);
                }
                else
                    g.FillRectangle(Brushes.White, ix, iy, fwidth, fheight);
            }

            if ((lRec.m_stat & 1) == 1) {
                Font f2 = new Font(new FontFamily(m_fnt), ffs * 2 / 3, FontStyle.Bold);
                if ((lRec.m_drag == 1)) {
                    g.DrawString(ss, f2, Brushes.White, new PointF(ix, iy + (gkan / 3)));
                }
                else {
                    if ((lRec.m_colorname != "")) {
                        Color mycolor = Color.FromName(lRec.m_colorname);
                        g.DrawString(ss, f2, new SolidBrush(mycolor), new PointF(ix, iy + (gkan / 3)));
                    }
                    else {
                        g.DrawString(ss, f2, Brushes.Black, new PointF(ix, iy + (gkan / 3)));
                    }
                }
                // The temporary bold font is disposed as soon as the character is drawn.
                f2.Dispose();
            }
            else if ((lRec.m_stat & 2) == 2) {
                Font f2 = new Font(new FontFamily(m_fnt), ffs * 2 / 3, FontStyle.Bold);
                if ((lRec.m_drag == 1)) {
                    g.DrawString(ss, f2, Brushes.White, new PointF(ix, iy));
                }
                else {
                    if ((lRec.m_colorname != "")) {
                        Color mycolor = Color.FromName(lRec.m_colorname);
                        g.DrawString(ss, f2, new SolidBrush(mycolor), new PointF(ix, iy));
                    }
                    else {
                        g.DrawString(ss, f2, Brushes.Black, new PointF(ix, iy));
                    }
                }
                f2.Dispose();
            }
            else {
                if ((lRec.m_drag == 1)) {
                    g.DrawString(ss, fnt, Brushes.White, new PointF(ix, iy));
                }
                else {
                    if ((lRec.m_colorname != "")) {
                        Color mycolor = Color.FromName(lRec.m_colorname);
                        g.DrawString(ss, fnt, new SolidBrush(mycolor), new PointF(ix, iy));
                    }
                    else {
                        g.DrawString(ss, fnt, Brushes.Black, new PointF(ix, iy));
                    }
                }
            }
        }
        /// <summary>
        /// Paints the current page and returns 10. The first object sets the scroll range: types 2
        /// and 11 get their pixel layout from CalcHeight, while other types scale m_layh to pixels.
        /// Objects are then painted in list order by m_type; text of types 0 and 6 goes through
        /// DrawStrings, type 2 through DrawStringSu, and type 11 and m_stat 512 records of type 1
        /// go to ItemPaint.
        /// </summary>
        public float Draw(Graphics g) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            // Bicubic interpolation smooths images scaled into their layout boxes.
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            PrintHeader(g);
            int i = 0, j = 0;
            float retval = 10;
            int lx = 0;
            int maxh = m_formh;
            int maxWidth = 1000;


            // In the second branch, m_layh 3200, m_layw 2100 and m_dw 700 give Maximum 1066,
            // SmallChange 10 and LargeChange 106.
            if ((Objects.Count > 0)) {
                if ((Objects[0].m_type == 2 || Objects[0].m_type == 11))
                {
                    maxWidth = CalcHeight(g);
                    vbar1.Maximum = maxWidth;
                    vbar1.SmallChange = Objects[0].m_fh;
                    vbar1.LargeChange = m_dh;
                    m_formh = this.Size.Height;
                }
                else {
                    maxWidth = m_layh * m_dw / m_layw;
                    vbar1.Maximum = maxWidth;
                    vbar1.SmallChange = maxWidth / 100;
                    vbar1.LargeChange = maxWidth / 10;
                }
            }
            for (i = 0; i < Objects.Count; i++) {
                // Type 0 text is reflowed on every paint and the positions are written back to the
                // records, so hit testing and selection repaint use the places actually drawn.
                if ((Objects[i].m_type == 0)) {
                    float fs = Objects[i].m_fs * m_cval * m_dw / m_layw;
                    Font f1 = new Font(new FontFamily(Objects[i].m_fnt), fs);
                    SizeF s1 = g.MeasureString("山", f1);
                    float sx = Objects[i].m_x;
                    float sy = Objects[i].m_y;
                    float plus = 0;
                    int le = 0;
                    for (j = 0; j < Objects[i].Recs.Count; j++) {
                        string ss = "";
                        // Image records advance by the previous record's width and wrap once their
                        // start passes the right edge.
                        if ((Objects[i].Recs[j].m_stat == 256)) {
                            sx += plus;
                            plus = Objects[i].Recs[j].m_fs;
                            if ((sx > Objects[i].m_x + Objects[i].m_w)) {
                                sx = Objects[i].m_x;
                                sy += Objects[i].m_fs + Objects[i].m_gkan; // 文字サイズ+文字間マージン
                            }
                            Objects[i].Recs[j].m_x = sx;
                            Objects[i].Recs[j].m_y = sy;
                        }
                        else {
                            // le carries a break from a null record to the next record, which then
                            // starts a new line at the object's left edge; the line step is m_fs +
                            // m_gkan.
                            if ((le == 1)) {
                                sx = Objects[i].m_x;
                                sy += Objects[i].m_fs + Objects[i].m_gkan; // 文字サイズ+文字間マージン
                                le = 0;
                            }
                            else {
                                sx += plus;
                            }
                            plus = Objects[i].Recs[j].m_fs;
                            if ((Objects[i].Recs[j].m_ss == null)) {
                                le = 1;
                            }
                            else {
                                ss = "" + (char)(Objects[i].Recs[j].m_ss);
                                // A character wraps when its right edge would pass m_x + m_w. With
                                // m_x 200, m_w 600 and width 40, a character at 760 ends at 800
                                // and fits; one at 800 would end at 840 and moves to the next
                                // line.
                                if ((sx + plus > Objects[i].m_x + Objects[i].m_w)) {
                                    sx = Objects[i].m_x;
                                    sy += Objects[i].m_fs + Objects[i].m_gkan; // 文字サイズ+文字間マージン
                                }
                            }
                            Objects[i].Recs[j].m_x = sx;
                            Objects[i].Recs[j].m_y = sy;
                        }

                        // Only lines that start inside the object's box with room for a full line
                        // are painted; text laid out beyond m_h is not shown.
                        if ((InBoxHeight(Objects[i].m_y, Objects[i].m_h, (int)sy, Objects[i].m_fs + Objects[i].m_gkan))) {
                            if ((Objects[i].Recs[j].m_stat == 256)) {
                                if ((Objects[i].Recs[j].m_drag == 1)) {
                                    // Selected images swap black and white through a remap table
                                    // instead of receiving a fill.
                                    ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                                    myColorMap[0].OldColor = Color.White;
                                    myColorMap[0].NewColor = Color.Black;
                                    myColorMap[1].OldColor = Color.Black;
                                    myColorMap[1].NewColor = Color.White;

                                    ImageAttributes myImageAtt = new ImageAttributes();
                                    myImageAtt.SetRemapTable(myColorMap);
                                    Image bimg = (Image)Objects[i].Recs[j].m_ss;
                                    g.DrawImage(bimg, new Rectangle(Convert.ToInt32(((Objects[i].Recs[j].m_x + LeftMargin) * m_dw / m_layw)), Convert.ToInt32(((Objects[i].Recs[j].m_y + TopMargin) * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw)), Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw))), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                                }
                                else {
                                    g.DrawImage((Image)Objects[i].Recs[j].m_ss, new Rectangle(Convert.ToInt32(((Objects[i].Recs[j].m_x + LeftMargin) * m_dw / m_layw)), Convert.ToInt32(((Objects[i].Recs[j].m_y + TopMargin) * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw)), Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw))));
                                }
                            }
                            else {
                                if ((Objects[i].Recs[j].m_drag == 1)) {
                                    DrawStrings(g, Objects[i], j, f1, fs, 1, s1);
                                }
                                else {
                                    if ((Objects[i].Recs[j].m_colorname != "")) {
                                        Color mycolor = Color.FromName(Objects[i].Recs[j].m_colorname);
                                        Color invertColor = Color.FromArgb(mycolor.R ^ 255, mycolor.G ^ 255, mycolor.B ^ 255);
                                        DrawStrings(g, Objects[i], j, f1, fs, -1, s1);
                                    }
                                    else {
                                        DrawStrings(g, Objects[i], j, f1, fs, -1, s1);
                                    }
                                }
                                // Called for each painted character; m_dany limits it to one
                                // number per line.
                                DrawDanraku(g, Objects[i].Recs[j].m_y, f1, Objects[i].m_fh);
                            }
                        }
                    }
                    f1.Dispose();
                }
                else if ((Objects[i].m_type == 1)) {
                    for (j = 0; j < Objects[i].Recs.Count; j++) {
                        if ((Objects[i].Recs[j].m_stat == 256)) {
                            // 行間画像
                            if ((Objects[i].Recs[j].m_drag == 1)) {
                                ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                                myColorMap[0].OldColor = Color.White;
                                myColorMap[0].NewColor = Color.Black;
                                myColorMap[1].OldColor = Color.Black;
                                myColorMap[1].NewColor = Color.White;

                                ImageAttributes myImageAtt = new ImageAttributes();
                                myImageAtt.SetRemapTable(myColorMap);
                                Image bimg = (Image)Objects[i].Recs[j].m_ss;
                                g.DrawImage(bimg, new Rectangle(Convert.ToInt32(((Objects[i].Recs[j].m_x + LeftMargin) * m_dw / m_layw)), Convert.ToInt32(((Objects[i].Recs[j].m_y + TopMargin) * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw)), Convert.ToInt32((Objects[i].Recs[j].m_color * m_dw / m_layw))), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                            }
                            else {
                                g.DrawImage((Image)Objects[i].Recs[j].m_ss, new Rectangle(Convert.ToInt32(((Objects[i].Recs[j].m_x + LeftMargin) * m_dw / m_layw)), Convert.ToInt32(((Objects[i].Recs[j].m_y + TopMargin) * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw)), Convert.ToInt32((Objects[i].Recs[j].m_color * m_dw / m_layw))));
                            }
                        }
                        else if ((Objects[i].Recs[j].m_stat == 512)) {
                            // Records with m_stat 512 are painted by ItemPaint handlers. The
                            // SubDrawInfo kept in the record is refreshed with the selection state
                            // and object font before each raise.
                            SubDrawInfo dinfo = (SubDrawInfo)Objects[i].Recs[j].m_ss;
                            dinfo.m_draw = Objects[i].Recs[j].m_drag;
                            dinfo.mlrec = Objects[i].Recs[j];
                            dinfo.m_fs = Objects[i].m_fs;
                            dinfo.m_fnt = Objects[i].m_fnt;
                            PaintEventArgs arg = new PaintEventArgs(g, new Rectangle(Convert.ToInt32(((Objects[i].Recs[j].m_x + LeftMargin) * m_dw / m_layw)), Convert.ToInt32(((Objects[i].Recs[j].m_y + TopMargin) * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw)), Convert.ToInt32((Objects[i].Recs[j].m_color * m_dw / m_layw))));
                            myLayout_ItemPaint(dinfo, arg);
                        }
                    }
                }
                else if ((Objects[i].m_type == 2)) {
                    float fs = ToFloat(Objects[i].m_fs, m_dw, m_layw);
                    Font f1 = new Font(new FontFamily(m_fnt), fs);
                    for (j = 0; j < Objects[i].Recs.Count; j++) {
                        if ((Objects[i].Recs[j].m_ss != null)) {
                            int ix = (int)Objects[i].Recs[j].m_x;
                            int iy = (int)Objects[i].Recs[j].m_y - vbar1.Value;

                            if ((iy >= 0) && (iy < m_dh)) {
                                if ((Objects[i].Recs[j].m_stat == 256)) {
                                    SizeF msize = g.MeasureString("山", f1);
                                    if ((Objects[i].Recs[j].m_drag == 1)) {
                                        ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                                        myColorMap[0].OldColor = Color.White;
                                        myColorMap[0].NewColor = Color.Black;
                                        myColorMap[1].OldColor = Color.Black;
                                        myColorMap[1].NewColor = Color.White;

                                        ImageAttributes myImageAtt = new ImageAttributes();
                                        myImageAtt.SetRemapTable(myColorMap);
                                        Image bimg = (Image)Objects[i].Recs[j].m_ss;
                                        g.DrawImage(bimg, new Rectangle(ix, iy, Convert.ToInt32(msize.Width), Convert.ToInt32(msize.Height)), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                                    }
                                    else {
                                        g.DrawImage((Image)Objects[i].Recs[j].m_ss, new Rectangle(ix, iy, Convert.ToInt32(msize.Width), Convert.ToInt32(msize.Height)));
                                    }
                                }
                                else {
                                    string ss = "" + (char)(Objects[i].Recs[j].m_ss);
                                    SizeF msize = g.MeasureString("山", f1);
                                    // ASCII characters get the narrower sample cell for their
                                    // background box and underline.
                                    if (((char)(Objects[i].Recs[j].m_ss) < 128)) {
                                        msize = g.MeasureString("A", f1);
                                    }

                                    if ((Objects[i].Recs[j].m_drag == 1)) {
                                        DrawStringSu(g, ss, Objects[i].Recs[j], ix, iy, f1, fs, Objects[i].m_gkan, msize.Width, msize.Height);
                                    }
                                    else {
                                        if ((Objects[i].Recs[j].zuLink > 0)) {
                                            Color mycolor = Color.Blue;
                                            g.DrawString(ss, f1, new SolidBrush(mycolor), new PointF(ix, iy));
                                            g.DrawLine(new Pen(Brushes.Blue, 1), new PointF(ix, iy + msize.Height), new PointF(ix + msize.Width, iy + msize.Height));
                                        }
                                        else {
                                            DrawStringSu(g, ss, Objects[i].Recs[j], ix, iy, f1, fs, Objects[i].m_gkan, msize.Width, msize.Height);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    f1.Dispose();
                }
                else if ((Objects[i].m_type == 3)) {
                    if ((Objects[i].m_y < m_scry)) {
                        if ((Objects[i].m_col == 0)) {
                            g.FillRectangle(Brushes.White, 0, m_colh, m_formw, Objects[i].m_h);
                        }
                    }
                    else if ((Objects[i].m_y >= m_scry && Objects[i].m_y < (m_scry + m_formh))) {
                        if ((Objects[i].m_col == 0)) {
                            lx = 0;
                        }
                        Objects[i].m_x = lx;
                        int sx = Objects[i].m_x;
                        int sy = Objects[i].m_y;
                        if ((Objects[i].m_col == 0)) {
                            if ((Objects[i].m_sel == 0)) {
                                g.FillRectangle(Brushes.White, 0, Objects[i].m_y - m_scry + m_colh, m_formw, Objects[i].m_h);
                            }
                            else {
                                g.FillRectangle(Brushes.Gold, 0, Objects[i].m_y - m_scry + m_colh, m_colw, Objects[i].m_h);
                            }
                            maxh = Objects[i].m_y - m_scry + m_colh + Objects[i].m_h;
                        }
                        Font fnt2 = new Font(new FontFamily(Objects[i].m_fnt), Objects[i].m_fs);
                        for (j = 0; j < Objects[i].Recs.Count; j++) {
                            if ((Objects[i].Recs[j].m_ss != null)) {
                                string ss = (string)Objects[i].Recs[j].m_ss;
                                int plus = 0;
                                // A string's width comes from its first character: 4/5 of m_fs for
                                // ASCII and 8/5 otherwise. Text wraps inside the cell width with a
                                // line step of 3/2 of m_fh.
                                if ((ss[0] < 128)) {
                                    plus = Objects[i].m_fs * 4 / 5;
                                }
                                else {
                                    plus = Objects[i].m_fs * 8 / 5;
                                }
                                if ((sx - Objects[i].m_x + plus >= Objects[i].m_w)) {
                                    sx = Objects[i].m_x;
                                    sy += Objects[i].m_fh * 3 / 2; //文字サイズ+文字間マージン
                                }
                                Objects[i].Recs[j].m_x = sx;
                                Objects[i].Recs[j].m_y = sy;

                                // Only text whose line ends within 50 of the cell top is drawn, so
                                // each cell shows just its first line or lines.
                                if ((Objects[i].Recs[j].m_y - Objects[i].m_y + Objects[i].m_fh * 3 / 2 <= 50)) {
                                    g.DrawString(ss, fnt2, Brushes.Black, (float)(Objects[i].Recs[j].m_x - m_scrx), (float)(Objects[i].Recs[j].m_y - m_scry + m_colh));
                                }

                                sx += plus;
                            }
                            else {
                                sy += Objects[i].m_fh * 3 / 2;
                                sx = Objects[i].m_x;
                            }
                        }
                        // The four points give the left, bottom and right edges; no top edge is
                        // drawn for the cell.
                        Point[] p = { new Point(Objects[i].m_x - m_scrx, Objects[i].m_y + m_colh - m_scry), new Point(Objects[i].m_x - m_scrx, Objects[i].m_y + Objects[i].m_h + m_colh - 1 - m_scry), new Point(Objects[i].m_x + Objects[i].m_w - m_scrx, Objects[i].m_y + Objects[i].m_h + m_colh - 1 - m_scry), new Point(Objects[i].m_x + Objects[i].m_w - m_scrx, Objects[i].m_y + m_colh - m_scry) };
                        g.DrawLines(new Pen(Brushes.Black), p);
                        fnt2.Dispose();
                        lx += Objects[i].m_w;
                    }
                }
                else if ((Objects[i].m_type == 4)) {// ヘッダー
                    Font fn = new Font(new FontFamily(Objects[i].m_fnt), Objects[i].m_fs);
                    if ((m_colh == -1)) {
                        Size fontSize = System.Windows.Forms.TextRenderer.MeasureText(g, "A", fn);
                        m_colh = fontSize.Height + 5;
                    }
                    if ((Objects[i].m_col == 0)) {
                        g.FillRectangle(Brushes.White, 0, 0, m_formw, m_colh);
                    }
                    if ((Objects[i].m_x + Objects[i].m_w > m_colw)) {
                        m_colw = Objects[i].m_x + Objects[i].m_w;
                    }
                    if ((Objects[i].m_stat & 1) == 1) {
                        if ((Objects[i].m_col == 0)) {
                            lx = 0;
                        }
                        Objects[i].m_x = lx;
                        g.FillRectangle(Brushes.Gray, Objects[i].m_x - m_scrx, Objects[i].m_y, Objects[i].m_w, m_colh);
                        for (j = 0; j < Objects[i].Recs.Count; j++) {
                            string ss = "" + (char)(Objects[i].Recs[j].m_ss);
                            g.DrawString(ss, fn, Brushes.Black, (float)(Objects[i].m_x + Objects[i].Recs[j].m_x - m_scrx), (float)(Objects[i].Recs[j].m_y + 2));
                        }
                        lx += Objects[i].m_w;
                    }
                    else {
                        Objects[i].m_x = lx;
                        g.FillRectangle(Brushes.WhiteSmoke, Objects[i].m_x - m_scrx, Objects[i].m_y, Objects[i].m_w - 1, m_colh);
                        g.DrawRectangle(new Pen(Brushes.Black, 2), Objects[i].m_x - m_scrx, Objects[i].m_y, Objects[i].m_w, m_colh);
                        for (j = 0; j < Objects[i].Recs.Count; j++) {
                            string ss = "" + (char)(Objects[i].Recs[j].m_ss);
                            g.DrawString(ss, fn, Brushes.Black, (float)(Objects[i].m_x + Objects[i].Recs[j].m_x - m_scrx), (float)(Objects[i].Recs[j].m_y + 2));
                        }
                        lx += Objects[i].m_w;

                    }
                    fn.Dispose();
                }
                else if ((Objects[i].m_type == 5)) {
                    g.DrawRectangle(new Pen(Brushes.Black), (Objects[i].m_x + LeftMargin) * m_dw / m_layw, (Objects[i].m_y + TopMargin - m_scry) * m_dw / m_layw - vbar1.Value, Objects[i].m_w * m_dw / m_layw, Objects[i].m_h * m_dw / m_layw);
                }
                else if ((Objects[i].m_type == 6)) {
                    float fs = Objects[i].m_fs * m_cval * m_dw / m_layw;
                    Font f1 = new Font(new FontFamily(Objects[i].m_fnt), fs);
                    SizeF s1 = g.MeasureString("山", f1);
                    float sx = Objects[i].m_x;
                    float sy = Objects[i].m_y;
                    float plus = 0;
                    int le = 0;
                    for (j = 0; j < Objects[i].Recs.Count; j++) {
                        string ss = "";
                        if ((InBoxHeight(Objects[i].m_y, Objects[i].m_h, (int)sy, Objects[i].m_fs + Objects[i].m_gkan))) {
                            if ((Objects[i].Recs[j].m_stat == 256)) {
                                if ((Objects[i].Recs[j].m_drag == 1)) {
                                    ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                                    myColorMap[0].OldColor = Color.White;
                                    myColorMap[0].NewColor = Color.Black;
                                    myColorMap[1].OldColor = Color.Black;
                                    myColorMap[1].NewColor = Color.White;

                                    ImageAttributes myImageAtt = new ImageAttributes();
                                    myImageAtt.SetRemapTable(myColorMap);
                                    Image bimg = (Image)Objects[i].Recs[j].m_ss;
                                    g.DrawImage(bimg, new Rectangle(Convert.ToInt32(((Objects[i].Recs[j].m_x + LeftMargin) * m_dw / m_layw)), Convert.ToInt32(((Objects[i].Recs[j].m_y + TopMargin) * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw)), Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw))), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                                }
                                else {
                                    g.DrawImage((Image)Objects[i].Recs[j].m_ss, new Rectangle(Convert.ToInt32(((Objects[i].Recs[j].m_x + LeftMargin) * m_dw / m_layw)), Convert.ToInt32(((Objects[i].Recs[j].m_y + TopMargin) * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw)), Convert.ToInt32((Objects[i].Recs[j].m_fs * m_dw / m_layw))));
                                }
                            }
                            else {
                                if ((Objects[i].Recs[j].m_drag == 1)) {
                                    DrawStrings(g, Objects[i], j, f1, fs, 1, s1);
                                }
                                else {
                                    if ((Objects[i].Recs[j].m_colorname != "")) {
                                        Color mycolor = Color.FromName(Objects[i].Recs[j].m_colorname);
                                        Color invertColor = Color.FromArgb(mycolor.R ^ 255, mycolor.G ^ 255, mycolor.B ^ 255);
                                        DrawStrings(g, Objects[i], j, f1, fs, -1, s1);
                                    }
                                    else {
                                        DrawStrings(g, Objects[i], j, f1, fs, -1, s1);
                                    }
                                }
                                DrawDanraku(g, Objects[i].Recs[j].m_y, f1, Objects[i].m_fh);
                            }
                        }
                    }
                    f1.Dispose();
                }
                else if ((Objects[i].m_type == 11)) {
                    for (j = 0; j < Objects[i].Recs.Count; j++) {
                        int ix = (int)Objects[i].Recs[j].m_x;
                        int iy = (int)Objects[i].Recs[j].m_y - vbar1.Value;

                        if ((iy + Objects[i].Recs[j].m_color >= 0) && (iy < m_dh)) {
                            PaintEventArgs arg = new PaintEventArgs(g, new Rectangle(ix, iy, Objects[i].Recs[j].m_fs, Objects[i].Recs[j].m_color));
                            SubDrawInfo csd = new SubDrawInfo();
                            csd.m_ino = Objects[i].Recs[j].m_ino;
                            csd.m_compress = Objects[i].Recs[j].m_compress;
                            csd.m_draw = Objects[i].Recs[j].m_drag;
                            csd.m_Rec = Objects[i].Recs[j];
                            this.myLayout_ItemPaint(csd, arg);
                        }
                    }
                }
            }
            // Drawn after all content, so it lies on top. The rotation affects only drawing done
            // after it on this Graphics.
            if (!m_Sample) {
                g.RotateTransform(60);
                Font tf = new Font(m_fnt, 100);
                g.DrawString("Sample", tf, Brushes.Black, 200, -200);
            }
            return retval;
        }
        /// <summary>
        /// Reads name=value from markup text. A quoted value runs to the next quote, so GAI ID="12"
        /// with tag ID gives 12. An unquoted value runs to the first space after the tag or to the
        /// end, so GAI ID=12 X also gives 12. A missing tag returns def; the match is case
        /// sensitive and takes the first occurrence.
        /// </summary>
        public string GetTagValue(string line, string tag, string def) {
            string retval = def;
            int p1 = line.IndexOf(tag + "=");
            if (p1 > -1) {
                int p2 = line.IndexOf("\"", p1);
                // The quote counts only when it comes right after '='; otherwise the value is read
                // as unquoted.
                if (p2 != p1 + tag.Length + 1) {
                    p2 = p1 + tag.Length + 1;
                    int p3 = line.IndexOf(" ", p1);
                    if (p3 == -1) {
                        retval = line.Substring(p2);
                    }
                    else {
                        retval = line.Substring(p2, p3 - p2);
                    }
                }
                else {
                    int p3 = line.IndexOf("\"", p2 + 1);
                    // A missing closing quote takes the rest of the line.
                    if (p3 == -1) p3 = line.Length;
                    retval = line.Substring(p2 + 1, p3 - p2 - 1);
                }
            }
            return retval;
        }
        /// <summary>
        /// A missing tag returns def. The conversion is not guarded, so a value that is not an
        /// integer makes Convert.ToInt32 throw.
        /// </summary>
        public int GetTagValInt(string tag, string name, int def) {
            string r;
            string d = "" + def;
            r = GetTagValue(tag, name, d);
            return Convert.ToInt32(r);
        }
        /// <summary>
        /// Reads an unsigned 16-bit little-endian number, with b[pos] as the low byte and b[pos+1]
        /// as the high byte, so bytes 0x34, 0x12 give 0x1234 (4660). Reading past the end returns
        /// -2.
        /// </summary>
        public int SubShort(byte[] b, int pos) {
            int x;
            try {
                if ((b[pos + 1] < 0)) {
                    x = 256 + b[pos + 1];
                }
                else {
                    x = b[pos + 1];
                }
                x <<= 8;
                if ((b[pos] < 0)) {
                    x += 256 + b[pos];
                }
                else {
                    x += b[pos];
                }
            }
            catch (IndexOutOfRangeException) {
                return -2;
            }

            return x;
        }
        /// <summary>
        /// Decodes len bytes with Encoding.Default, so the result depends on the platform's default
        /// encoding.
        /// </summary>
        public string SubString(byte[] b, int pos, int len) {
            Encoding srcEnc = Encoding.Default; //Shift JIS

            string retval = srcEnc.GetString(b, pos, len);
            return retval;
        }
        /// <summary>
        /// Looks up a glyph by id and returns a copy of its bits. gss1 is an index: a 2-byte count,
        /// then 6-byte entries each made of a 4-character id and a 2-byte, 1-based glyph number.
        /// gss holds glyphs of font*font bits back to back, so glyph n starts at byte
        /// (n-1)*font*font/8, which is 128 bytes per glyph for font 32. osize[0] receives the byte
        /// count; null means missing data or an unknown id.
        /// </summary>
        public byte[] GetGaiji(byte[] gss, byte[] gss1, int id, int font, int[] osize) {
            string ss;
            byte[] data;
            if ((gss == null || gss1 == null))
                return null;

            data = new byte[font * font / 8];
            int np = -1;
            int cnt = SubShort(gss1, 0);

            // The loop ends early by setting i to cnt on a match, so the first matching entry
            // wins.
            for (int i = 0; i < cnt; i++) {
                ss = SubString(gss1, 6 * i + 2, 4);
                // Convert.ToInt32 accepts leading and trailing spaces, so an id padded to four
                // characters still compares as a number.
                if ((Convert.ToInt32(ss) == id)) {
                    np = SubShort(gss1, 6 * i + 6);
                    i = cnt;
                }
            }
            if ((np == -1)) {
                return null;
            }

            for (int i = 0; i < font * font / 8; i++) {
                data[i] = gss[(np - 1) * (font * font / 8) + i];
            }
            osize[0] = font * font / 8;
            return data;
        }
        /// <summary>
        /// Performs the same index lookup as GetGaiji, but turns the glyph bits into a
        /// 1-bit-per-pixel bitmap returned as a new Image. Each source byte is inverted before it
        /// is written.
        /// </summary>
        public Image GetGaijiBitMapImage(byte[] gss, byte[] gss1, int id, int font) {
            string ss;
            if ((gss == null || gss1 == null))
                return null;

            int np = -1;
            int cnt = SubShort(gss1, 0);

            for (int i = 0; i < cnt; i++) {
                ss = SubString(gss1, 6 * i + 2, 4);
                if ((Convert.ToInt32(ss) == id)) {
                    np = SubShort(gss1, 6 * i + 6);
                    i = cnt;
                }
            }
            if ((np == -1)) {
                return null;
            }
            Bitmap bmp_new = new Bitmap(font, font, PixelFormat.Format1bppIndexed);
            BitmapData bmpd = bmp_new.LockBits(new Rectangle(0, 0, bmp_new.Width, bmp_new.Height), ImageLockMode.ReadWrite, bmp_new.PixelFormat);
            IntPtr ptr = bmpd.Scan0;
            int pos = 0;
            // pos advances one byte per source byte. With font 32 each row is four bytes, which
            // equals the bitmap's row stride, and every caller in this class passes 32.
            for (int i = 0; i < font; i++) {
                for (int j = 0; j < font / 8; j++) {
                    byte data = gss[(np - 1) * (font * font / 8) + i * font / 8 + j];
                    data ^= 0xFF;
                    System.Runtime.InteropServices.Marshal.WriteByte(ptr, pos, data);
                    pos++;
                }
            }
            bmp_new.UnlockBits(bmpd);


            // The bitmap goes through a BMP stream and comes back as an Image read from that
            // stream. The stream stays open, and GDI+ images loaded from a stream rely on it for
            // their lifetime.
            System.IO.MemoryStream msres = new System.IO.MemoryStream();
            bmp_new.Save(msres, ImageFormat.Bmp);
            bmp_new.Dispose();
            Image iimg = Image.FromStream(msres);
            return iimg;
        }

        /// <summary>
        /// Returns bit cnt of the array, counting from the most significant bit of b[0]. For cnt 10
        /// it reads byte 1 with the mask hensu[2] = 32.
        /// </summary>
        public int bmh_qus(byte[] b, int cnt) {
            int a = (cnt / 8);
            int b1 = (cnt % 8);
            if ((b[a] & (hensu[b1])) == hensu[b1]) {
                return 1;
            }
            return 0;
        }


        /// <summary>
        /// Turns size*size row-major bits into black (1) and white (0) pixels of a 32x32 bitmap.
        /// Pixel (i, j) reads bit j*size+i, so size must not exceed 32.
        /// </summary>
        private Image GetBitMap(byte[] fss, int size) {
            Bitmap bmp_new = new Bitmap(32, 32);
            for (int i = 0; i < size; i++) {
                for (int j = 0; j < size; j++) {
                    if ((bmh_qus(fss, j * size + i) == 1)) {
                        bmp_new.SetPixel(i, j, Color.Black);
                    }
                    else {
                        bmp_new.SetPixel(i, j, Color.White);
                    }
                }
            }
            System.IO.MemoryStream msres = new System.IO.MemoryStream();
            bmp_new.Save(msres, ImageFormat.Bmp);
            bmp_new.Dispose();
            Image iimg = Image.FromStream(msres);
            msres.Dispose();
            return iimg;
        }
        /// <summary>
        /// First link of the overload chain: it supplies m_fnt as the font name, and the next
        /// overload adds expand false and exmax 0.
        /// </summary>
        public int DrawText(string txt, int x, int y, int w, int h, int fs, int fh, int crb, int gkan, byte[] gss, byte[] gss1, int pver, bool exbr, int fpos, string sdo) {
            int ret = DrawText(txt, x, y, w, h, fs, fh, crb, gkan, gss, gss1, pver, exbr, fpos, sdo, m_fnt);
            return ret;
        }
        public int DrawText(string txt, int x, int y, int w, int h, int fs, int fh, int crb, int gkan, byte[] gss, byte[] gss1, int pver, bool exbr, int fpos, string sdo, string fnt) {
            int ret = DrawText(txt, x, y, w, h, fs, fh, crb, gkan, gss, gss1, pver, exbr, fpos, sdo, fnt, false, 0);
            return ret;
        }
        /// <summary>
        /// Width a character will take: half of fs for ASCII or under &lt;sb&gt;, &lt;sp&gt; or
        /// &lt;han&gt;, otherwise fs. It follows the same rules as isHan when the record is made,
        /// so the wrap test and the actual advance agree.
        /// </summary>
        public int GetAddFontSize(char cc, int fs, int sbflg, int spflg, int hanflg) {
            if ((cc < 128 || sbflg == 1 || spflg == 1 || hanflg == 1)) {
                return fs / 2;
            }
            return fs;
        }
        /// <summary>
        /// Joins the characters collected between &lt;a&gt; and &lt;/a&gt; and gives each of those
        /// records the same zuText: the joined text, a tab, then sdo. Characters A and B with sdo X
        /// give "AB", a tab and "X". Each item must hold a char.
        /// </summary>
        public void SetLinkTarget(ArrayList lar, string sdo) {
            string moji = "";
            for (int i = 0; i < lar.Count; i++) {
                myLayoutRec lrec = (myLayoutRec)lar[i];
                moji += ("" + (char)lrec.m_ss);
            }
            for (int i = 0; i < lar.Count; i++) {
                myLayoutRec lrec = (myLayoutRec)lar[i];
                lrec.zuText = moji + "\t" + sdo;
            }
        }
        /// <summary>
        /// Builds a type 0 object from marked-up text, placing records in layout units from (x, y)
        /// with a line step of fh and wrapping at width w. br, sb, sp, u and han match in any case;
        /// a, /a and GAI match only as written, and text between '&amp;' and ';' is dropped.
        /// Without expand, text stops once the next line would pass h. With expand, h grows a line
        /// at a time while y + lh + fh stays below exmax, and past that a new page starts. Returns
        /// the height added on the final page.
        /// </summary>
        public int DrawText(string txt, int x, int y, int w, int h, int fs, int fh, int crb, int gkan, byte[] gss, byte[] gss1, int pver, bool exbr, int fpos, string sdo, string fnt, bool expand, int exmax) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            // Kept so each object started on a new page begins at the original height.
            int orgh = h;

            int retval = 0;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 0; // Text
            m.m_fs = fs;
            m.m_fnt = fnt;
            m.m_fh = fh;
            m.m_x = x;
            m.m_y = y;
            m.m_w = w;
            m.m_h = h;
            m.m_gkan = gkan;
            m.m_fpos = fpos;

            int lx = 0;
            if ((pver == 0)) {
                if ((x == 200)) {
                    lx = 1;
                }
                else if ((x == 1100)) {
                    lx = 2;
                }
            }
            string ss = "";
            int sbflg = 0;
            int lh = 0;
            int spflg = 0;
            int px = x;
            int py = y;
            int mflg = 0;
            int tflg = 0;
            int ssflg = 0;
            int hanflg = 0;
            int entflg = 0;
            int okflg = 0;
            int aflg = 0; // <a>タグ
            char[] chars = txt.ToCharArray();
            // Records created inside the current <a> tag, handed to SetLinkTarget when </a>
            // arrives.
            ArrayList alink = new ArrayList();
            string abc = "";
            for (int i = 0; i < chars.Length; i++) {
                // Carriage returns are dropped, so CRLF counts as a single break.
                if ((chars[i] == '\r')) {
                    continue;
                }
                if ((chars[i] == '\n')) {
                    lh += fh;
                    int flg2 = 0;
                    if ((expand == false)) {
                        // With h 300 and fh 50, lines start at lh 0, 50 and so on up to 250, six
                        // in all; the break that would start a seventh at 300 ends parsing and
                        // adds no break record.
                        if ((lh + fh > h)) {
                            i = chars.Length;
                            flg2 = 1;
                        }
                    }
                    else {
                        if ((lh + fh > h)) {
                            // With y 1000, h 300, fh 50 and exmax 2800, at lh 300 the sum
                            // 300+50+1000 = 1350 is below 2800, so h becomes 350 and 50 is added
                            // to the result.
                            if ((lh + fh + y < exmax)) {
                                h += fh;
                                retval += fh;
                            }
                            else {
                                // Page break: the current object is closed at its grown height and
                                // stored, a new page becomes current, and a fresh object with the
                                // same settings starts at NewPageY. NewPage handlers receive the
                                // new page's object list.
                                m.m_h = h;
                                Objects.Add(m);
                                CurPage += 1;
                                myLayoutPage p = new myLayoutPage();
                                Pages.Add(p);
                                Objects = Pages[CurPage].Objects;
                                h = orgh;
                                m = new myLayoutObject();
                                m.m_type = 0; // Text
                                m.m_fs = fs;
                                m.m_fnt = fnt;
                                m.m_fh = fh;
                                m.m_x = x;
                                m.m_y = NewPageY;
                                m.m_w = w;
                                m.m_h = h;
                                m.m_gkan = gkan;
                                m.m_fpos = fpos;
                                y = NewPageY;
                                lh = 0;
                                py = y;
                                retval = 0;

                                EventArgs e = new EventArgs();
                                myLayout_NewPage(Objects, e);

                            }
                        }
                    }


                    // A break is stored as a null record with m_stat 16 and position -1, -1. Draw
                    // and CalcHeight read a null m_ss as the start of a new line.
                    if ((flg2 == 0)) {
                        myLayoutRec lRec = new myLayoutRec();
                        lRec.m_ss = null;
                        lRec.m_x = -1;
                        lRec.m_y = -1;
                        lRec.m_stat = 16;
                        m.Recs.Add(lRec);

                        py += fh;
                        px = x;
                        sbflg = 0;
                    }
                }
                else if ((chars[i] == '<')) {
                    tflg = 1;
                    abc = "";
                }
                else if ((chars[i] == '>')) {
                    tflg = 0;
                    if ((abc.ToLower() == "br")) {
                        if ((exbr == false)) {
                            sbflg = 0;
                            myLayoutRec lRec = new myLayoutRec();
                            lRec.m_ss = null;
                            lRec.m_x = -1;
                            lRec.m_y = -1;
                            lRec.m_stat = 16;
                            m.Recs.Add(lRec);
                            py += fh;
                            px = x;
                            sbflg = 0;
                        }
                    }
                    else if ((abc.ToLower() == "sb")) {
                        ssflg = 1;
                    }
                    else if ((abc.ToLower() == "/sb")) {
                        ssflg = 0;
                    }
                    else if ((abc.ToLower() == "sp")) {
                        spflg = 1;
                    }
                    else if ((abc.ToLower() == "/sp")) {
                        spflg = 0;
                    }
                    else if ((abc.ToLower() == "u")) {
                        mflg = 1;
                    }
                    else if ((abc.ToLower() == "/u")) {
                        mflg = 0;
                    }
                    else if ((abc.ToLower() == "han")) {
                        hanflg = 1;
                    }
                    else if ((abc.ToLower() == "/han")) {
                        hanflg = 0;
                    }
                    else if ((abc.IndexOf("GAI ") == 0)) {
                        int[] osize = new int[1];
                        int id = (int)GetTagValInt(abc, "ID", -1);
                        if ((id > -1)) {
                            Image simg = this.GetGaijiBitMapImage(gss, gss1, id, 32);
                            if (simg != null) {
                                myLayoutRec lRec = new myLayoutRec();
                                lRec.m_stat = 256;
                                lRec.m_x = px;
                                lRec.m_y = py;
                                lRec.m_ss = simg;
                                lRec.m_fs = fs;
                                m.Recs.Add(lRec);
                                px += fs;
                                sbflg += fs;
                            }
                        }
                    }
                    else if ((abc == "a")) {
                        aflg = 1;
                        alink.Clear();
                    }
                    else if ((abc == "/a")) {
                        aflg = 0;
                        SetLinkTarget(alink, sdo);
                        alink.Clear();
                    }
                }
                else if ((chars[i] == '&')) {
                    entflg = 1;
                    okflg = 0;
                    ss = "";
                }
                else if ((chars[i] == ';' && entflg == 1)) {
                    entflg = 0;
                    okflg = 0;
                    ss = "";
                }
                else {
                    if ((tflg == 0)) {
                        if ((entflg == 0)) {
                            int flg2 = 0;
                            int axs = GetAddFontSize(chars[i], fs, ssflg, spflg, hanflg);
                            // The wrap test uses the width the character will take. With w 600 and
                            // fs 40, fifteen full-width characters fill 600 exactly, and the
                            // sixteenth starts a new line because 600 + 40 > 600.
                            if ((sbflg + axs > w)) {
                                lh += fh;
                                py += fh;
                                px = x;
                                sbflg = 0;
                                if ((expand == false)) {
                                    if ((lh + fh > h)) {
                                        i = chars.Length;
                                        flg2 = 1;
                                    }
                                }
                                else {
                                    if ((lh + fh > h)) {
                                        if ((lh + fh + y < exmax)) {
                                            h += fh;
                                            retval += fh;
                                        }
                                        else {
                                            m.m_h = h;
                                            Objects.Add(m);
                                            CurPage += 1;
                                            myLayoutPage p = new myLayoutPage();
                                            Pages.Add(p);
                                            Objects = Pages[CurPage].Objects;
                                            h = orgh;
                                            m = new myLayoutObject();
                                            m.m_type = 0; // Text
                                            m.m_fs = fs;
                                            m.m_fnt = fnt;
                                            m.m_fh = fh;
                                            m.m_x = x;
                                            m.m_y = NewPageY;
                                            m.m_w = w;
                                            m.m_h = h;
                                            m.m_gkan = gkan;
                                            m.m_fpos = fpos;
                                            y = NewPageY;
                                            lh = 0;
                                            py = y;
                                            retval = 0;

                                            EventArgs e = new EventArgs();
                                            myLayout_NewPage(Objects, e);

                                        }
                                    }
                                }

                            }
                            // The character record takes style bits from the open tags. Every
                            // style except <u> also makes the character half width, as ASCII
                            // characters are.
                            if ((flg2 == 0)) {
                                myLayoutRec lRec = new myLayoutRec();
                                lRec.m_ss = chars[i];
                                int isHan = 0;
                                if (((char)chars[i] < 128)) {
                                    isHan = 1;
                                }
                                if ((ssflg == 1)) {
                                    lRec.m_stat |= 1; //shita
                                    isHan = 1;
                                }
                                if ((spflg == 1)) {
                                    lRec.m_stat |= 2; //**shita
                                    isHan = 1;
                                }
                                if ((mflg == 1)) {
                                    lRec.m_stat |= 4; //uwa
                                }
                                if ((hanflg == 1)) {
                                    lRec.m_stat |= 8; // han hankaku
                                    isHan = 1;
                                }
                                lRec.m_x = px;
                                lRec.m_y = py;
                                if ((isHan == 1)) {
                                    lRec.m_fs = fs / 2;
                                    px += (fs / 2);
                                    sbflg += (fs / 2);
                                }
                                else {
                                    lRec.m_fs = fs; // 文字サイズ
                                    px += fs;
                                    sbflg += fs;
                                }
                                // Inside <a>, records get zuLink 2 and are gathered for
                                // SetLinkTarget.
                                if ((aflg == 1)) {
                                    lRec.zuLink = 2;
                                    alink.Add(lRec);
                                }
                                m.Recs.Add(lRec);
                            }
                        }
                    }
                    else {
                        abc += chars[i];
                    }
                }
            }

            // The object is added only here, with its final height, on whichever page is current
            // once parsing ends.
            m.m_h = h;
            if ((ZuLink)) {
                SetZuLink(m);
            }
            Objects.Add(m);

            return retval;
        }
        /// <summary>
        /// Makes a new empty page current. The index is simply incremented, so CurPage is expected
        /// to be the last page.
        /// </summary>
        public void PageNew() {
            CurPage += 1;
            myLayoutPage p = new myLayoutPage();
            Pages.Add(p);
        }
        public void ClearSLay() {
        }
        /// <summary>
        /// Text of the first node matching the XPath tag under pNode, or def when the node or the
        /// match is missing.
        /// </summary>
        private string GetInnerText(XmlNode pNode, string tag, string def) {
            string retval = def;
            if ((pNode != null)) {
                XmlNode r = pNode.SelectSingleNode(tag);
                if ((r != null)) {
                    retval = r.InnerText;
                }
            }
            return retval;
        }
        /// <summary>
        /// Same lookup as GetInnerText, parsed as an integer; any failure, including a non-numeric
        /// value, yields def.
        /// </summary>
        private int GetInnerInt(XmlNode pNode, string tag, int def) {
            int retval = def;
            try {
                if ((pNode != null)) {
                    XmlNode r = pNode.SelectSingleNode(tag);
                    if ((r != null)) {
                        retval = Convert.ToInt32(r.InnerText);
                    }
                }
            }
            catch { }
            return retval;
        }
        /// <summary>
        /// Forwards with no title.
        /// </summary>
        public void AddImage(
            myLayoutObject mdobj,
            SubDocInfo sdoc, // info
            int id, // id
            int iw, // width
            int ih, // height
            int x, int y, int w, int h
            ) {
            AddImage(mdobj, sdoc, id, iw, ih, x, y, w, h, null);
        }
        /// <summary>
        /// Adds an m_stat 512 record to mdobj carrying a SubDrawInfo built from sdoc, for
        /// ItemPaint. The image is fitted into w by h keeping its ratio: first to the box height,
        /// then to the width if that is too wide. With iw 800, ih 600, w 400 and h 400, 400*800/600
        /// = 533 exceeds 400, so the result is 400 by 300. iw and ih must not be 0; m_fs gets the
        /// width, m_color the height, and m_w and m_h keep the cell box.
        /// </summary>
        public void AddImage(
            myLayoutObject mdobj,
            SubDocInfo sdoc, // info
            int id, // id
            int iw, // width
            int ih, // height
            int x, int y, int w, int h,
        string title) {
            myLayoutRec mlrec = new myLayoutRec();
            mlrec.m_stat = 512; // image
            SubDrawInfo sinfo = new SubDrawInfo();
            sinfo.m_Id = sdoc.Id;
            sinfo.m_idxid = sdoc.idxid;
            sinfo.cdinfo = sdoc.cdinfo;
            sinfo.m_ino = id;
            sinfo.m_ks = sdoc.ks;
            sinfo.m_file = sdoc.file;
            sinfo.m_Pw = iw;
            sinfo.m_Ph = ih;
            mlrec.m_ss = sinfo;
            mlrec.m_x = x;
            mlrec.m_y = y;
            mlrec.m_w = w;
            mlrec.m_h = h;
            mlrec.m_title = title;
            int tw = h * iw / ih;
            int th = h;
            if ((tw > w)) {
                tw = w;
                th = w * ih / iw;
            }
            mlrec.m_fs = tw;
            mlrec.m_color = th;
            mdobj.Recs.Add(mlrec);
        }
        /// <summary>
        /// Builds one type 1 object holding a single externally painted image record fitted into
        /// the box.
        /// </summary>
        public int SLayImage(
            SubDocInfo sdoc, // info
            int x, int y, int w, int h,
            int Pw, int Ph,
            int fs, int fh, int gkan,
            int id /* id*/, string fnt /* fnt*/, int sid
            ) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 1;
            m.m_x = x;
            m.m_y = y;
            m.m_w = w;
            m.m_h = h;
            m.m_id = sid;
            m.m_expand = false;
            m.m_wexpand = false;
            m.m_fnt = fnt;
            AddImage(m, sdoc, id, Pw, Ph, x, y, w, h, null);
            Objects.Add(m);
            return 0;
        }
        /// <summary>
        /// Builds a type 1 object from the child nodes of pNode, one externally painted image per
        /// child, on a grid of col by row cells. Child i goes to column i % col and row i / col, in
        /// cells w/col wide and h/row high. With col 2, row 2, w 800 and h 600, child 3 sits at
        /// (x+400, y+300) in a 400 by 300 cell. col and row must be above 0.
        /// </summary>
        public int SLayImage(
            XmlNode pNode, SubDocInfo sdoc,
            int x, int y, int w, int h, int col, int row, // extend width and height
            int fs, int fh, int crb, int gkan,
            int pver, bool exbr, int fpos, string fnt /* fnt*/,
            int sid, ArrayList exby, bool expand, bool wexpand, int exmax) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 1;
            m.m_x = x;
            m.m_y = y;
            m.m_w = w;
            m.m_h = h;
            m.m_fpos = fpos;
            m.m_exby = SetBy(exby);
            m.m_id = sid;
            m.m_expand = expand;
            m.m_wexpand = wexpand;
            m.m_fnt = fnt;

            if ((pNode != null)) {
                int addh = 0;
                int i = 0;
                while (i < pNode.ChildNodes.Count) {
                    int flg = 0;
                    if ((expand == false)) {
                        // Without expand, children beyond the grid are not placed.
                        if ((i / col >= row)) {
                            flg = 1;
                            i = pNode.ChildNodes.Count;
                        }
                    }
                    if ((flg == 0)) {
                        string title = GetInnerText(pNode.ChildNodes[i], "Title", "");
                        int id = GetInnerInt(pNode.ChildNodes[i], "Id", -1);
                        int ww = GetInnerInt(pNode.ChildNodes[i], "Pw", -1);
                        int hh = GetInnerInt(pNode.ChildNodes[i], "Ph", -1);
                        AddImage(m, sdoc, id, ww, hh, x + i % col * w / col, y + i / col * h / row, w / col, h / row, title);
                    }
                    i++;
                }
                // The height changes by whole rows: the rows needed by all children, minus row,
                // times the cell height. With five children, col 2, row 2 and h 600, three rows
                // are needed, one more than given, so m_h grows by 300.
                int addRow = pNode.ChildNodes.Count / col;
                if (pNode.ChildNodes.Count % col > 0) {
                    addRow++;
                }
                addRow -= row;
                addh = addRow * (h / row);
                m.m_h += addh;
            }
            Objects.Add(m);
            return 0;
        }
        /// <summary>
        /// Overload with expanding turned off.
        /// </summary>
        public int SLayText(string txt, int x, int y, int w, int h, int fs, int fh, int crb, int gkan, byte[] gss /* gaiji data */, byte[] gss1 /* gaiji data index */, int pver, bool exbr, int fpos, string fnt, int id, ArrayList exby) {
            int retval = SLayText(txt, x, y, w, h, fs, fh, crb, gkan, gss, gss1, pver, exbr, fpos, fnt, id, exby, false, false, 0);
            return retval;
        }
        /// <summary>
        /// Copies the id list into a new one. exby must not be null and every element must be a
        /// boxed int.
        /// </summary>
        public ArrayList SetBy(ArrayList exby) {
            ArrayList rexby = new ArrayList();
            for (int i = 0; i < exby.Count; i++) {
                rexby.Add((int)exby[i]);
            }
            return rexby;
        }
        /// <summary>
        /// Decides whether SLayText ignores a '\n'; it applies only when crb is 0. The break is
        /// kept if the character two places back is '】' or '。' and dropped otherwise. It looks two
        /// back because with CRLF input ss[no-1] is the '\r', so "abc。" followed by CRLF keeps its
        /// break while "abc" followed by CRLF joins the next line. A '\n' at index 0 or 1 is always
        /// kept, and any other crb keeps every break.
        /// </summary>
        public bool IsExpectCrlf(char[] ss, int no, int crb) {
            bool ex = false;
            if ((no > 1)) {
                if ((crb == 0)) {
                    if ((ss[no - 2] == '】' || ss[no - 2] == '。')) {
                        return false;
                    }
                    else {
                        return true;
                    }
                }
            }
            return ex;
        }
        /// <summary>
        /// Builds a type 6 object the way DrawText builds type 0, with three differences:
        /// IsExpectCrlf can join newlines, &lt;a&gt; is not handled, and expand grows h without
        /// limit and never starts a page. m_orgh keeps the original height and m_exph the growth;
        /// GetExpandHeight later reads the growth as m_h - m_orgh. Returns the growth.
        /// </summary>
        public int SLayText(string txt, int x, int y, int w, int h, int fs, int fh, int crb, int gkan, byte[] gss /* gaiji data */, byte[] gss1 /* gaiji data index */, int pver, bool exbr, int fpos, string fnt, int sid, ArrayList exby, bool expand, bool wexpand, int exmax) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            int orgh = h;

            int retval = 0;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 6; // Text
            m.m_fs = fs;
            m.m_fnt = fnt;
            m.m_fh = fh;
            m.m_x = x;
            m.m_y = y;
            m.m_w = w;
            m.m_h = h;
            m.m_orgh = h;
            m.m_gkan = gkan;
            m.m_fpos = fpos;
            m.m_exby = SetBy(exby);
            m.m_id = sid;
            m.m_expand = expand;
            m.m_wexpand = wexpand;
            int lx = 0;
            if ((pver == 0)) {
                if ((x == 200)) {
                    lx = 1;
                }
                else if ((x == 1100)) {
                    lx = 2;
                }
            }
            string ss = "";
            int sbflg = 0;
            int lh = 0;
            int spflg = 0;
            int px = x;
            int py = y;
            int mflg = 0;
            int tflg = 0;
            int ssflg = 0;
            int hanflg = 0;
            int entflg = 0;
            int okflg = 0;
            string astr = "";
            char[] chars = txt.ToCharArray();

            for (int i = 0; i < chars.Length; i++) {
                if ((chars[i] == '\r')) {
                    continue;
                }
                if ((chars[i] == '\n')) {
                    // A joined newline adds no break record and does not reset the line width.
                    bool crlf = IsExpectCrlf(chars, i, crb);
                    if (crlf == false) {
                        lh += fh;
                        int flg2 = 0;
                        if ((expand == false)) {
                            if ((lh + fh > h)) {
                                i = chars.Length;
                                flg2 = 1;
                            }
                        }
                        else {
                            if ((lh + fh > h)) {
                                h += fh;
                                retval += fh;
                            }
                        }
                        if ((flg2 == 0)) {
                            myLayoutRec lRec = new myLayoutRec();
                            lRec.m_ss = null;
                            lRec.m_x = -1;
                            lRec.m_y = -1;
                            lRec.m_stat = 16;
                            m.Recs.Add(lRec);

                            py += fh;
                            px = x;
                            sbflg = 0;
                        }
                    }
                }
                else if ((chars[i] == '<')) {
                    tflg = 1;
                    astr = "";
                }
                else if ((chars[i] == '>')) {
                    tflg = 0;
                    if ((astr.ToLower() == "br")) {
                        if ((exbr == false)) {
                            sbflg = 0;
                            myLayoutRec lRec = new myLayoutRec();
                            lRec.m_ss = null;
                            lRec.m_x = -1;
                            lRec.m_y = -1;
                            lRec.m_stat = 16;
                            m.Recs.Add(lRec);

                            py += fh;
                            px = x;
                            sbflg = 0;
                        }
                    }
                    else if ((astr.ToLower() == "sb")) {
                        ssflg = 1;
                    }
                    else if ((astr.ToLower() == "/sb")) {
                        ssflg = 0;
                    }
                    else if ((astr.ToLower() == "sp")) {
                        spflg = 1;
                    }
                    else if ((astr.ToLower() == "/sp")) {
                        spflg = 0;
                    }
                    else if ((astr.ToLower() == "u")) {
                        mflg = 1;
                    }
                    else if ((astr.ToLower() == "/u")) {
                        mflg = 0;
                    }
                    else if ((astr.ToLower() == "han")) {
                        hanflg = 1;
                    }
                    else if ((astr.ToLower() == "/han")) {
                        hanflg = 0;
                    }
                    else if ((astr.IndexOf("GAI ") == 0)) {
                        int[] osize = new int[1];
                        int id = (int)GetTagValInt(astr, "ID", -1);
                        if ((id > -1)) {
                            Image simg = this.GetGaijiBitMapImage(gss, gss1, id, 32);
                            if (simg != null) {
                                myLayoutRec lRec = new myLayoutRec();
                                lRec.m_stat = 256;
                                lRec.m_x = px;
                                lRec.m_y = py;
                                lRec.m_ss = simg;
                                lRec.m_fs = fs;
                                m.Recs.Add(lRec);
                                px += fs;
                                sbflg += fs;
                            }
                        }
                    }
                }
                else if ((chars[i] == '&')) {
                    entflg = 1;
                    okflg = 0;
                    ss = "";
                }
                else if ((chars[i] == ';' && entflg == 1)) {
                    entflg = 0;
                    okflg = 0;
                    ss = "";
                }
                else {
                    if ((tflg == 0)) {
                        if ((entflg == 0)) {
                            int flg2 = 0;
                            int axs = GetAddFontSize(chars[i], fs, ssflg, spflg, hanflg);
                            if ((sbflg + axs > w)) {
                                lh += fh;
                                py += fh;
                                px = x;
                                sbflg = 0;
                                if ((expand == false)) {
                                    if ((lh + fh > h)) {
                                        i = chars.Length;
                                        flg2 = 1;
                                    }
                                }
                                else {
                                    // With expand there is no page limit; each extra line adds fh
                                    // to both h and the result.
                                    if ((lh + fh > h)) {
                                        h += fh;
                                        retval += fh;
                                    }
                                }
                            }
                            if ((flg2 == 0)) {
                                myLayoutRec lRec = new myLayoutRec();
                                lRec.m_ss = chars[i];
                                int isHan = 0;
                                if ((chars[i] < 128)) {
                                    isHan = 1;
                                }
                                if ((ssflg == 1)) {
                                    lRec.m_stat |= 1; //shita
                                    isHan = 1;
                                }
                                if ((spflg == 1)) {
                                    lRec.m_stat |= 2; //**shita
                                    isHan = 1;
                                }
                                if ((mflg == 1)) {
                                    lRec.m_stat |= 4; //uwa
                                }
                                if ((hanflg == 1)) {
                                    lRec.m_stat |= 8; // han hankaku
                                    isHan = 1;
                                }
                                lRec.m_x = px;
                                lRec.m_y = py;
                                if ((isHan == 1)) {
                                    lRec.m_fs = fs / 2;
                                    px += (fs / 2);
                                    sbflg += (fs / 2);
                                }
                                else {
                                    lRec.m_fs = fs; // 文字サイズ
                                    px += fs;
                                    sbflg += fs;
                                }
                                m.Recs.Add(lRec);
                            }
                        }
                    }
                    else {
                        astr += chars[i];
                    }
                }
            }

            m.m_exph = retval;
            m.m_h = h;
            if ((ZuLink)) {
                SetZuLink(m);
            }
            Objects.Add(m);

            return retval;
        }
        /// <summary>
        /// The first object with the id decides; null when none matches.
        /// </summary>
        public ArrayList GetObjectExByById(Collection<myLayoutObject> Objects, int id) {
            for (int i = 0; i < Objects.Count; i++) {
                if ((Objects[i].m_id == id)) {
                    return Objects[i].m_exby;
                }
            }
            return null;
        }
        /// <summary>
        /// True when any object named in exby has dependencies of its own (a non-empty m_exby),
        /// that is, when the chain has more than one level.
        /// </summary>
        public bool ExsitBy(Collection<myLayoutObject> Objects, ArrayList exby) {
            for (int i = 0; i < exby.Count; i++) {
                int id = (int)exby[i];
                ArrayList exby2 = GetObjectExByById(Objects, id);
                if ((exby2 != null)) {
                    if ((exby2.Count > 0)) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Downward shift for an object that depends on the ids in exby. If none of those objects
        /// has dependencies of its own, the shift is the largest growth (m_h - m_orgh) among them;
        /// otherwise the growths are added. Dependencies that grew by 100 and 50 give 100, or 150
        /// when one of them has its own dependencies. -1 means no shift: exby is null or empty or,
        /// in the first case, no object matched.
        /// </summary>
        public int GetExpandHeight(Collection<myLayoutObject> Objects, ArrayList exby) {
            if (exby != null) {
                if (exby.Count > 0) {
                    int maxh = -1;
                    if (!ExsitBy(Objects, exby)) {
                        maxh = -1;
                        for (int i = 0; i < Objects.Count; i++) {
                            if ((exby.IndexOf(Objects[i].m_id) > -1)) {
                                int lh = Objects[i].m_h - Objects[i].m_orgh;
                                if ((lh > maxh)) {
                                    maxh = lh;
                                }
                            }
                        }
                        return maxh;
                    }
                    else {
                        maxh = 0;
                        for (int i = 0; i < Objects.Count; i++) {
                            if ((exby.IndexOf(Objects[i].m_id) > -1)) {
                                int lh = Objects[i].m_h - Objects[i].m_orgh;
                                maxh += lh;
                            }
                        }
                        return maxh;
                    }

                }
            }
            return -1;
        }
        /// <summary>
        /// Growth of the first object with the id, or -1 when none has it.
        /// </summary>
        public int GetExpandHeight(Collection<myLayoutObject> Objects, int id) {
            for (int i = 0; i < Objects.Count; i++) {
                if ((Objects[i].m_id == id)) {
                    int h = Objects[i].m_h - Objects[i].m_orgh;
                    return h;
                }
            }
            return -1;
        }
        /// <summary>
        /// Moves each object on the current page down by the shift its dependencies require. Break
        /// records keep y -1, which WideExpand uses to skip them.
        /// </summary>
        public void ExpandItems() {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            for (int i = 0; i < Objects.Count; i++) {
                int hs = GetExpandHeight(Objects, Objects[i].m_exby);
                if ((hs > -1)) {
                    Objects[i].m_y = Objects[i].m_y + hs;
                    for (int j = 0; j < Objects[i].Recs.Count; j++) {
                        if (Objects[i].Recs[j].m_stat != 16) {
                            Objects[i].Recs[j].m_y = Objects[i].Recs[j].m_y + hs;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Objects allowed to widen, ordered by bottom edge. ArrayList.Sort is not stable, so
        /// objects with equal bottoms may come in any order.
        /// </summary>
        public ArrayList GetExpandObjects(Collection<myLayoutObject> Objects) {
            ArrayList ob = new ArrayList();
            for (int i = 0; i < Objects.Count; i++) {
                if ((Objects[i].m_wexpand)) {
                    ob.Add(Objects[i]);
                }
            }
            ObjectComparer obc = new ObjectComparer();
            ob.Sort(obc);
            return ob;
        }
        /// <summary>
        /// True when the list contains exid; a null list counts as empty.
        /// </summary>
        public bool EffectObject(ArrayList exby, int exid) {
            if (exby != null) {
                if (exby.IndexOf(exid) > -1) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True when another object blocks the strip [sx, ex) at height y. Such an object sits at a
        /// different position, is not a box, does not depend on exid, and reaches below y by its
        /// m_ajustheight. The horizontal test uses half-open ranges, so an object ending exactly at
        /// sx does not block. Objects are told apart from mlobj by position only.
        /// </summary>
        public bool ExsitObjects(Collection<myLayoutObject> Objects, myLayoutObject mlobj, int y, int sx, int ex, int exid) {
            for (int i = 0; i < Objects.Count; i++) {
                if ((Objects[i].m_x != mlobj.m_x || Objects[i].m_y != mlobj.m_y)) {
                    if ((Objects[i].m_type != 5)) {
                        if ((!EffectObject(Objects[i].m_exby, exid))) {
                            if ((y < Objects[i].m_y + Objects[i].m_ajustheight)) {
                                if ((!(sx >= Objects[i].m_x + Objects[i].m_w || Objects[i].m_x >= ex))) {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// flg 0 asks whether the object can grow left: x - cw must stay at or above 0 and nothing
        /// may block [layl, x). flg 1 asks about the right: x + cw must not pass layr and nothing
        /// may block [x, layr). Any other flg gives false.
        /// </summary>
        public bool IsGoCheck(Collection<myLayoutObject> Objects, myLayoutObject mlobj, int y, int x, int cw, int flg, int exid, int layl, int layr) {
            if ((flg == 0)) {
                if ((x - cw >= 0)) {
                    if ((ExsitObjects(Objects, mlobj, y, layl, x, exid) == false)) {
                        return true;
                    }
                }
            }
            else if ((flg == 1)) {
                if ((x + cw <= layr)) {
                    if ((ExsitObjects(Objects, mlobj, y, x, layr, exid) == false)) {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Leftmost x among non-box objects; lay1 is returned only when the list is empty.
        /// </summary>
        public int GetMinX(Collection<myLayoutObject> Objects, int lay1) {
            int x = lay1;
            if ((Objects.Count > 0)) {
                x = 99999999;
                for (int i = 0; i < Objects.Count; i++) {
                    if ((Objects[i].m_type != 5)) {
                        if ((Objects[i].m_x < x)) {
                            x = Objects[i].m_x;
                        }
                    }
                }
            }
            return x;
        }
        /// <summary>
        /// Rightmost edge among non-box objects; layr is returned only when the list is empty.
        /// </summary>
        public int GetMaxX(Collection<myLayoutObject> Objects, int layr) {
            int x = layr;
            if ((Objects.Count > 0)) {
                x = 0;
                for (int i = 0; i < Objects.Count; i++) {
                    if ((Objects[i].m_type != 5)) {
                        if ((Objects[i].m_x + Objects[i].m_w > x)) {
                            x = Objects[i].m_x + Objects[i].m_w;
                        }
                    }
                }
            }
            return x;
        }
        /// <summary>
        /// Reflows mlobj's records from index no on after the object is widened; records before no
        /// keep their positions. flg 0 restarts each line at layl, wraps at the object's current
        /// right edge, then moves m_x to layl. flg 1 keeps the left edge, wraps at layr, then
        /// stretches m_w to reach layr. The height becomes the last line's y minus m_y plus one
        /// line height.
        /// </summary>
        public void ReLocate(Collection<myLayoutObject> Objects, myLayoutObject mlobj, int no, int layl, int layr, int flg) {
            int i;
            float lx = mlobj.Recs[no].m_x;
            if ((flg == 0)) {
                if ((mlobj.m_type == 1)) {
                    lx = layl;
                }
                else {
                    lx = layl;
                }
            }
            float x = lx;
            float y = mlobj.Recs[no].m_y;
            if ((flg == 0)) {
                for (i = no; i < mlobj.Recs.Count; i++) {
                    // A break record starts a new line. Its own position is not written, so it
                    // stays at -1.
                    if ((mlobj.Recs[i].m_stat == 16)) {
                        lx = x;
                        y += mlobj.m_fh;
                    }
                    else {
                        if ((lx + mlobj.Recs[i].m_fs <= mlobj.m_x + mlobj.m_w)) {
                            mlobj.Recs[i].m_x = lx;
                            mlobj.Recs[i].m_y = y;
                        }
                        else {
                            lx = x;
                            // For image objects a wrapped line steps down by the record's cell
                            // height (m_h) and advances by its cell width (m_w). Text uses m_fh
                            // and the advance width m_fs.
                            if ((mlobj.m_type == 1)) {
                                y += mlobj.Recs[i].m_h;
                            }
                            else {
                                y += mlobj.m_fh;
                            }
                            mlobj.Recs[i].m_x = lx;
                            mlobj.Recs[i].m_y = y;
                        }
                        lx += (mlobj.m_type == 1) ? mlobj.Recs[i].m_w : mlobj.Recs[i].m_fs;
                    }
                }
                mlobj.m_x = layl;
                mlobj.m_h = (int)y - mlobj.m_y + (mlobj.m_fh);
            }
            else {
                for (i = no; i < mlobj.Recs.Count; i++) {
                    if ((mlobj.Recs[i].m_stat == 16)) {
                        lx = x;
                        y += mlobj.m_fh;
                    }
                    else {
                        if ((lx + mlobj.Recs[i].m_fs <= layr)) {
                            mlobj.Recs[i].m_x = lx;
                            mlobj.Recs[i].m_y = y;
                        }
                        else {
                            lx = x;
                            y += mlobj.m_fh;
                            mlobj.Recs[i].m_x = lx;
                            mlobj.Recs[i].m_y = y;
                        }
                        lx += mlobj.Recs[i].m_fs;
                    }
                }
                mlobj.m_w = layr - mlobj.m_x;
                mlobj.m_h = (int)y - mlobj.m_y + (mlobj.m_fh);
            }
        }
        /// <summary>
        /// Tries, line by line from the top, to widen mlobj into free space beside it, left first
        /// and then right. The room needed is ten times the record width for text, or the record
        /// width for images, so a 40-unit character needs 400 units free. The first line with room
        /// is reflowed from that record on and true is returned; false leaves the object unchanged.
        /// </summary>
        public bool WideExpand(Collection<myLayoutObject> Objects, myLayoutObject mlobj, int layl, int layr) {
            int i = 0;
            int oy = -1;
            float preyx = -1;
            float preyy = -1;
            for (i = 0; i < mlobj.Recs.Count; i++) {
                // Break records at -1 are skipped, and a line is checked once, when its y first
                // differs from the previous record's.
                if ((mlobj.Recs[i].m_y != -1)) {
                    if ((mlobj.Recs[i].m_y != oy)) {
                        oy = (int)(mlobj.Recs[i].m_y);
                        int hh = mlobj.Recs[i].m_fs * 10;
                        if ((mlobj.m_type == 1)) {
                            hh = mlobj.Recs[i].m_fs;
                        }
                        if (IsGoCheck(Objects, mlobj, oy, mlobj.m_x, hh, 0, mlobj.m_id, layl, layr)) {
                            ReLocate(Objects, mlobj, i, layl, layr, 0);
                            return true;
                        }
                        else if (IsGoCheck(Objects, mlobj, oy, mlobj.m_x + mlobj.m_w, hh, 1, mlobj.m_id, layl, layr)) {
                            ReLocate(Objects, mlobj, i, layl, layr, 1);
                            mlobj.m_w = layr - mlobj.m_x;
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Moves every object in Objects, mlobj included, down by mlobj's growth. The shift is the
        /// same for each object, and nothing moves when mlobj's id is not found.
        /// </summary>
        public void ExpandItem(Collection<myLayoutObject> Objects, myLayoutObject mlobj) {
            for (int i = 0; i < Objects.Count; i++) {
                int hs = GetExpandHeight(Objects, mlobj.m_id);
                if ((hs > -1)) {
                    Objects[i].m_y = Objects[i].m_y + hs;
                    for (int j = 0; j < Objects[i].Recs.Count; j++) {
                        if (Objects[i].Recs[j].m_stat != 16) {
                            Objects[i].Recs[j].m_y = Objects[i].Recs[j].m_y + hs;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns page number page of newPages, appending a single new page when the index is one
        /// past the end; npage reports whether it was created.
        /// </summary>
        public myLayoutPage GetLayoutPage(Collection<myLayoutPage> newPages, int page, ref bool npage) {
            npage = false;
            if (page < newPages.Count) {
                return newPages[page];
            }
            myLayoutPage p = new myLayoutPage();
            newPages.Add(p);
            npage = true;
            return p;
        }
        /// <summary>
        /// Splits one page's objects into pages by y. Each object is cloned onto the first page,
        /// and its records are added to that clone until a record's bottom reaches the limit. The
        /// limit is 2850 on the first page and the overflow record's y plus 2700 after that. A new
        /// clone starting at y 150 then takes the following records, shifted so the overflow
        /// record's top lands at 150. The clones share the original record instances, so the shift
        /// changes them in place. The new collection then replaces Pages, and CurPage is left as it
        /// was.
        /// </summary>
        public void DivPage(Collection<myLayoutObject> Objects) {
            Collection<myLayoutPage> newPages = new Collection<myLayoutPage>();
            myLayoutObject imgObj = null;
            bool imgFlg = false;

            int pg = 0;
            for (int i = 0; i < Objects.Count; i++) {
                pg = 0;
                bool npage = false;
                myLayoutPage mp = GetLayoutPage(newPages, pg, ref npage);
                myLayoutObject newObj = Objects[i].Clone(1);
                mp.Objects.Add(newObj);
                // A box is cloned onto the first page only here. It is remembered so that each
                // page created later gets a copy of the latest box.
                if ((Objects[i].m_type == 5)) {
                    imgObj = Objects[i];
                    imgFlg = true;
                }
                else {
                    float sy = 2850;
                    int ajust = 0;
                    float ajustmax = -1;
                    int adjustHeight = 150;
                    for (int j = 0; j < Objects[i].Recs.Count; j++) {
                        if ((Objects[i].m_stat != 16)) {
                            //改ページで改算する行
                            int height = 0;
                            // Externally painted images use their drawn height, and text uses one
                            // line, m_fs + m_gkan.
                            if ((Objects[i].Recs[j].m_stat == 512)) {
                                height = Objects[i].Recs[j].m_color;
                            }
                            else {
                                height = Objects[i].m_fs + Objects[i].m_gkan;
                            }
                            // A line at y 2820 with height 50 reaches 2870, so it moves to page
                            // two at 150, and a following line at 2870 lands at 200.
                            if ((Objects[i].Recs[j].m_y + height >= sy)) {
                                pg += 1;
                                sy = Objects[i].Recs[j].m_y + 2700;

                                ajustmax = Objects[i].Recs[j].m_y;
                                ajust = -adjustHeight;

                                npage = false;
                                mp = GetLayoutPage(newPages, pg, ref npage);
                                newObj = Objects[i].Clone(1);
                                newObj.m_y = adjustHeight;
                                mp.Objects.Add(newObj);
                                if ((npage)) {
                                    if ((imgObj != null)) {
                                        myLayoutObject imgObj2 = imgObj.Clone(1);
                                        mp.Objects.Add(imgObj2);
                                    }
                                }
                            }
                            // Once an object has spilled over, every later record of it is shifted
                            // by the same amount.
                            if ((ajustmax > -1)) {
                                Objects[i].Recs[j].m_y -= ajustmax;
                                Objects[i].Recs[j].m_y += adjustHeight;
                            }
                            newObj.Recs.Add(Objects[i].Recs[j]);
                        }
                        else {
                            newObj.Recs.Add(Objects[i].Recs[j]);
                        }
                    }
                }
            }
            Pages = newPages;
        }
        /// <summary>
        /// Sets m_ajustheight for every object on the first page; ExsitObjects uses it as the
        /// blocking height. Text keeps m_h. For an image object, each image that crosses the
        /// running page limit adds the distance from its top to that limit: with limit 2850, an
        /// image at 2800 of height 200 adds 200 - (3000 - 2850) = 50. It must run before
        /// WideExpand.
        /// </summary>
        public void AjustImageHeight() {
            Collection<myLayoutObject> Objects = Pages[0].Objects;
            for (int i = 0; i < Objects.Count; i++) {
                if ((Objects[i].m_type == 1)) {
                    int ajust = 0;
                    float ajustk = 0;
                    float sy = 2850;
                    float ajustmax = -1;
                    for (int j = 0; j < Objects[i].Recs.Count; j++) {
                        if ((Objects[i].m_stat != 16)) {
                            int height = Objects[i].Recs[j].m_color;
                            if ((Objects[i].Recs[j].m_y + height >= sy)) {
                                ajust++;
                                ajustk += height - ((Objects[i].Recs[j].m_y + height) - sy);
                                sy = Objects[i].Recs[j].m_y + 2700;
                                ajustmax = Objects[i].Recs[j].m_y;
                            }
                        }
                    }
                    Objects[i].m_ajustheight = Objects[i].m_h + (int)ajustk;
                }
                else {
                    Objects[i].m_ajustheight = Objects[i].m_h;
                }
            }
        }
        /// <summary>
        /// Adds a one-line type 6 text object with no markup. Line breaks are skipped and nothing
        /// wraps; ASCII characters take half of fs and other characters fs.
        /// </summary>
        public void AddTitle(Collection<myLayoutObject> Objects, string txt, int x, int y, int w, int h, int fs, int fh, int gkan, int fpos, string fnt) {
            int orgh = h;

            myLayoutObject m = new myLayoutObject();
            m.m_type = 6; // Text
            m.m_fs = fs;
            m.m_fnt = fnt;
            m.m_fh = fh;
            m.m_x = x;
            m.m_y = y;
            m.m_w = w;
            m.m_h = h;
            m.m_gkan = gkan;
            m.m_fpos = fpos;

            int lx = 0;
            int sbflg = 0;
            int spflg = 0;
            int px = x;
            int py = y;
            int mflg = 0;
            int tflg = 0;
            int ssflg = 0;
            int hanflg = 0;
            int okflg = 0;
            string astr = "";
            char[] chars = txt.ToCharArray();
            for (int i = 0; i < chars.Length; i++) {
                if ((chars[i] == '\r')) {
                    continue;
                }
                if ((chars[i] == '\n')) {
                    continue;
                }
                int axs = GetAddFontSize(chars[i], fs, ssflg, spflg, hanflg);
                myLayoutRec lRec = new myLayoutRec();
                lRec.m_ss = chars[i];
                int isHan = 0;
                if ((chars[i] < 128)) {
                    isHan = 1;
                }
                if ((hanflg == 1)) {
                    lRec.m_stat |= 8; // han hankaku
                    isHan = 1;
                }
                lRec.m_x = px;
                lRec.m_y = py;
                if ((isHan == 1)) {
                    lRec.m_fs = fs / 2;
                    px += (fs / 2);
                    sbflg += (fs / 2);
                }
                else {
                    lRec.m_fs = fs; // 文字サイズ
                    px += fs;
                    sbflg += fs;
                }
                m.Recs.Add(lRec);
            }
            m.m_h = h;
            Objects.Add(m);
        }
        /// <summary>
        /// Gives every titled image on every page a caption line. AddTitle places the text at the
        /// image cell, then the image moves down by fs + 2 and shrinks to keep its ratio. With fs
        /// 32 and a drawn size of 400 by 300, the new height is 266 and the new width 266*400/300 =
        /// 354. Clearing m_title keeps a second call from adding the captions again.
        /// </summary>
        public void SLayImageRow() {
            for (int i = 0; i < Pages.Count; i++) {
                Collection<myLayoutObject> Objects = Pages[i].Objects;
                // Objects.Count is read again on each pass, and the appended captions are type 6,
                // so the loop steps over them.
                for (int j = 0; j < Objects.Count; j++) {
                    if ((Objects[j].m_type == 1)) {
                        for (int k = 0; k < Objects[j].Recs.Count; k++) {
                            myLayoutRec lrec = Objects[j].Recs[k];
                            if ((lrec.m_stat == 512)) // image
                            {
                                if ((lrec.m_title != null)) {
                                    AddTitle(Objects, lrec.m_title, (int)lrec.m_x, (int)lrec.m_y, lrec.m_w, lrec.m_h, Objects[j].m_fs, Objects[j].m_fs + 2, 2, -1, Objects[j].m_fnt);
                                    lrec.m_title = null;
                                    int ww1 = lrec.m_color - Objects[j].m_fs - 2;
                                    lrec.m_y = lrec.m_y + Objects[j].m_fs + 2;
                                    lrec.m_h = lrec.m_h - (Objects[j].m_fs + 2);
                                    int www = (lrec.m_h - Objects[j].m_fs - 2) * lrec.m_w / lrec.m_h;
                                    lrec.m_w = www;
                                    www = (lrec.m_color - Objects[j].m_fs - 2) * lrec.m_fs / lrec.m_color;
                                    lrec.m_fs = www;
                                    lrec.m_color = ww1;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs the page steps on the first page in a fixed order: shift dependent objects by
        /// growth, set the blocking heights, find the content's left and right limits, widen
        /// objects in bottom-edge order, split into pages, then add image captions. ExpandItems
        /// works on Pages[CurPage], so CurPage is expected to be 0 here. Captions are added after
        /// the split, so DivPage never moves them.
        /// </summary>
        public void MakePageLayout() {
            Collection<myLayoutObject> Objects = Pages[0].Objects;
            ExpandItems();
            AjustImageHeight();
            int layl = 100;
            int layr = 2000;

            layl = GetMinX(Objects, layl);
            layr = GetMaxX(Objects, layr);

            ArrayList newObj = GetExpandObjects(Objects);
            for (int i = 0; i < newObj.Count; i++) {
                WideExpand(Objects, (myLayoutObject)newObj[i], layl, layr);
            }
            DivPage(Objects);
            SLayImageRow();
        }
        /// <summary>
        /// Joins the values of cnt records starting at sp. Null records and indexes past the end
        /// add nothing.
        /// </summary>
        public string GetMoji(myLayoutObject mdobj, int sp, int cnt) {
            string retval = "";
            for (int i = sp; i < sp + cnt; i++) {
                if ((i < mdobj.Recs.Count)) {
                    if ((mdobj.Recs[i].m_ss != null)) {
                        retval += mdobj.Recs[i].m_ss;
                    }
                }
            }
            return retval;
        }
        /// <summary>
        /// Selects the range and repaints it at once. Null records are skipped, and sp + cnt must
        /// not pass the record count.
        /// </summary>
        public void SetDrag(Graphics g, myLayoutObject mdobj, int sp, int cnt) {
            for (int i = sp; i < sp + cnt; i++) {
                if ((mdobj.Recs[i].m_ss != null)) {
                    SetDrawRec(g, mdobj, i, 1);
                }
            }
        }
        /// <summary>
        /// Finds the next occurrence of moji (flg 0) or the previous one (any other flg) on the
        /// current page, starting from m_curmdr, then selects it and scrolls it into view. A
        /// forward search resumes just after the last hit, a backward one just before it. Scrolling
        /// sets the bar to the hit's y minus 10: directly for types 2 and 11, whose y is in pixels,
        /// and after scaling for other types. With no hit, the selection and the cursor stay as
        /// they were.
        /// </summary>
        public void FindString(string moji, int flg) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            Graphics g = this.CreateGraphics();
            if ((flg == 0)) {
                if ((m_curmdr == null)) {
                    m_curmdr = new myLayoutInfo();
                    m_curmdr.si = 0;
                    m_curmdr.sj = 0;
                }
                char[] mp = moji.ToCharArray();
                int sj = m_curmdr.sj;
                for (int i = m_curmdr.si; i < Objects.Count; i++) {
                    // sj applies to the first object searched; later objects start at record 0.
                    for (int j = sj; j < Objects[i].Recs.Count - mp.Length; j++) {
                        string tmp = GetMoji(Objects[i], j, mp.Length);
                        if ((moji == tmp)) {
                            ClearDrag(g);
                            SetDrag(g, Objects[i], j, mp.Length);
                            m_curmdr.si = i;
                            m_curmdr.sj = j + mp.Length;
                            if ((Objects[i].Recs[j].m_y - vbar1.Value > m_dh)) {
                                if ((Objects[i].m_type == 2 || Objects[i].m_type == 11)) {
                                    vbar1.Value = (int)(Objects[i].Recs[j].m_y) - 10;
                                }
                                else {
                                    vbar1.Value = (int)(Objects[i].Recs[j].m_y) * m_dw / m_layw - 10;
                                }
                            }
                            else if ((Objects[i].Recs[j].m_y - vbar1.Value < 0)) {
                                if ((Objects[i].m_type == 2 || Objects[i].m_type == 11)) {
                                    vbar1.Value = (int)(Objects[i].Recs[j].m_y) - 10;
                                }
                                else {
                                    vbar1.Value = (int)(Objects[i].Recs[j].m_y) * m_dw / m_layw - 10;
                                }
                            }
                            g.Dispose();
                            return;
                        }
                    }
                    sj = 0;
                }
            }
            else {
                char[] mp = moji.ToCharArray();
                if ((m_curmdr == null)) {
                    m_curmdr = new myLayoutInfo();
                    // A backward search with no cursor starts from the end of the last object.
                    m_curmdr.si = Objects.Count - 1;
                    m_curmdr.sj = Objects[Objects.Count - 1].Recs.Count - mp.Length;
                }
                int sj = m_curmdr.sj;
                for (int i = m_curmdr.si; i > -1; i--) {
                    for (int j = sj - 1; j > -1; j--) {
                        string tmp = GetMoji(Objects[i], j, mp.Length);
                        if ((moji == tmp)) {
                            ClearDrag(g);
                            SetDrag(g, Objects[i], j, mp.Length);
                            m_curmdr.si = i;
                            m_curmdr.sj = j;
                            if ((Objects[i].Recs[j].m_y - vbar1.Value > m_dh) || (Objects[i].Recs[j].m_y - vbar1.Value < 0)) {
                                if ((Objects[i].m_type == 2 || Objects[i].m_type == 11)) {
                                    vbar1.Value = (int)(Objects[i].Recs[j].m_y) - 10;
                                }
                                else {
                                    vbar1.Value = (int)(Objects[i].Recs[j].m_y) * m_dw / m_layw - 10;
                                }
                            }
                            g.Dispose();
                            return;
                        }
                    }
                    if ((i - 1 > -1)) {
                        sj = Objects[i - 1].Recs.Count - mp.Length;
                    }
                }
            }
            g.Dispose();
        }
        public void SetColorg(myLayoutObject mdobj, int sp, int cnt, string colorname) {
            for (int i = sp; i < sp + cnt; i++) {
                mdobj.Recs[i].m_colorname = colorname;
            }
        }
        /// <summary>
        /// Marks every occurrence of moji on the current page with colorname, which Draw shows as
        /// colored text on the inverted color. An empty colorname clears the marks from all
        /// records. Nothing is repainted here.
        /// </summary>
        public void HantenString(string moji, string colorname) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            if ((colorname != "")) {
                char[] mp = moji.ToCharArray();
                for (int i = 0; i < Objects.Count; i++) {
                    for (int j = 0; j < Objects[i].Recs.Count - mp.Length; j++) {
                        string tmp = GetMoji(Objects[i], j, mp.Length);
                        if ((moji == tmp)) {
                            SetColorg(Objects[i], j, mp.Length, colorname);
                        }
                    }
                }
            }
            else {
                for (int i = 0; i < Objects.Count; i++) {
                    for (int j = 0; j < Objects[i].Recs.Count; j++) {
                        Objects[i].Recs[j].m_colorname = "";
                    }
                }
            }
        }
        /// <summary>
        /// First object on the current page whose m_sdo equals sdo, or null.
        /// </summary>
        public myLayoutObject GetLayoutObject(string sdo) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            for (int i = 0; i < Objects.Count; i++) {
                if ((Objects[i].m_sdo == sdo)) {
                    return Objects[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Scrolls so the object's top sits 10 pixels below the window top, reading m_y as a pixel
        /// value as types 2 and 11 store it. An object with m_y below 10 leaves the scroll
        /// unchanged.
        /// </summary>
        public void JumpSdo(string sdo) {
            myLayoutObject mdobj = GetLayoutObject(sdo);
            if ((mdobj != null)) {
                if ((mdobj.m_y - 10 > -1)) {
                    vbar1.Value = mdobj.m_y - 10;
                }
            }
        }
        /// <summary>
        /// Type of the first object holding a selected record, or -1 when nothing is selected.
        /// </summary>
        public int GetCopyType() {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            for (int i = 0; i < Objects.Count; i++) {
                for (int j = 0; j < Objects[i].Recs.Count; j++) {
                    if ((Objects[i].Recs[j].m_drag == 1)) {
                        return Objects[i].m_type;
                    }
                }
            }
            return -1;
        }
        /// <summary>
        /// Returns the first run of selected records. Text becomes a string, with "\r\n" for break
        /// records. If the run begins in a type 1 or 11 object, that record's m_ss object is
        /// returned instead. The run ends at the first unselected record after it starts, even
        /// across objects, and an empty string comes back when nothing is selected.
        /// </summary>
        public Object Copy() {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            string moji = "";
            for (int i = 0; i < Objects.Count; i++) {
                for (int j = 0; j < Objects[i].Recs.Count; j++) {
                    if ((Objects[i].Recs[j].m_drag == 1)) {
                        if ((Objects[i].Recs[j].m_ss == null)) {
                            moji += "\r\n";
                        }
                        else {
                            if ((moji == "")) {
                                if ((Objects[i].m_type != 11 && Objects[i].m_type != 1)) {
                                    moji += Objects[i].Recs[j].m_ss;
                                }
                                else {
                                    return Objects[i].Recs[j].m_ss;
                                }
                            }
                            else {
                                if ((Objects[i].m_type != 11 && Objects[i].m_type != 1)) {
                                    moji += Objects[i].Recs[j].m_ss;
                                }
                            }
                        }
                    }
                    else {
                        if ((moji != "")) {
                            return moji;
                        }
                    }
                }
            }
            return moji;
        }
        /// <summary>
        /// True for ASCII and full-width digits and Latin letters.
        /// </summary>
        public bool IsNumber(char ss) {
            if ("０１２３４５６７８９0123456789ＡＢＣＤＥＦＧＨＩＪＫＬＭＮＯＰＱＲＳＴＵＶＷＸＹＺａｂｃｄｅｆｇｈｉｊｋｌｍｎｏｐｑｒｓｔｕｖｗｘｙｚABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".IndexOf(ss) > -1) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns ss with full-width digits turned into ASCII digits and every Latin letter,
        /// full-width or ASCII, turned into upper-case ASCII, so "図１２ａ" becomes "図12A". Other
        /// characters pass through unchanged.
        /// </summary>
        public string ToHankakuZuban(string ss) {
            string moji = "";
            char[] chars = ss.ToCharArray();
            for (int i = 0; i < chars.Length; i++) {
                if ((chars[i] == '０')) {
                    moji += "0";
                }
                else if ((chars[i] == '１')) {
                    moji += "1";
                }
                else if ((chars[i] == '２')) {
                    moji += "2";
                }
                else if ((chars[i] == '３')) {
                    moji += "3";
                }
                else if ((chars[i] == '４')) {
                    moji += "4";
                }
                else if ((chars[i] == '５')) {
                    moji += "5";
                }
                else if ((chars[i] == '６')) {
                    moji += "6";
                }
                else if ((chars[i] == '７')) {
                    moji += "7";
                }
                else if ((chars[i] == '８')) {
                    moji += "8";
                }
                else if ((chars[i] == '９')) {
                    moji += "9";
                }
                else if ((chars[i] == 'ａ')) {
                    moji += "A";
                }
                else if ((chars[i] == 'ｂ')) {
                    moji += "B";
                }
                else if ((chars[i] == 'ｃ')) {
                    moji += "C";
                }
                else if ((chars[i] == 'ｄ')) {
                    moji += "D";
                }
                else if ((chars[i] == 'ｅ')) {
                    moji += "E";
                }
                else if ((chars[i] == 'ｆ')) {
                    moji += "F";
                }
                else if ((chars[i] == 'ｇ')) {
                    moji += "G";
                }
                else if ((chars[i] == 'ｈ')) {
                    moji += "H";
                }
                else if ((chars[i] == 'ｉ')) {
                    moji += "I";
                }
                else if ((chars[i] == 'ｊ')) {
                    moji += "J";
                }
                else if ((chars[i] == 'ｋ')) {
                    moji += "K";
                }
                else if ((chars[i] == 'ｌ')) {
                    moji += "L";
                }
                else if ((chars[i] == 'ｍ')) {
                    moji += "M";
                }
                else if ((chars[i] == 'ｎ')) {
                    moji += "N";
                }
                else if ((chars[i] == 'ｏ')) {
                    moji += "O";
                }
                else if ((chars[i] == 'ｐ')) {
                    moji += "P";
                }
                else if ((chars[i] == 'ｑ')) {
                    moji += "Q";
                }
                else if ((chars[i] == 'ｒ')) {
                    moji += "R";
                }
                else if ((chars[i] == 'ｓ')) {
                    moji += "S";
                }
                else if ((chars[i] == 'ｔ')) {
                    moji += "T";
                }
                else if ((chars[i] == 'ｕ')) {
                    moji += "U";
                }
                else if ((chars[i] == 'ｖ')) {
                    moji += "V";
                }
                else if ((chars[i] == 'ｗ')) {
                    moji += "W";
                }
                else if ((chars[i] == 'ｘ')) {
                    moji += "X";
                }
                else if ((chars[i] == 'ｙ')) {
                    moji += "Y";
                }
                else if ((chars[i] == 'ｚ')) {
                    moji += "Z";
                }
                else if ((chars[i] == 'Ａ')) {
                    moji += "A";
                }
                else if ((chars[i] == 'Ｂ')) {
                    moji += "B";
                }
                else if ((chars[i] == 'Ｃ')) {
                    moji += "C";
                }
                else if ((chars[i] == 'Ｄ')) {
                    moji += "D";
                }
                else if ((chars[i] == 'Ｅ')) {
                    moji += "E";
                }
                else if ((chars[i] == 'Ｆ')) {
                    moji += "F";
                }
                else if ((chars[i] == 'Ｇ')) {
                    moji += "G";
                }
                else if ((chars[i] == 'Ｈ')) {
                    moji += "H";
                }
                else if ((chars[i] == 'Ｉ')) {
                    moji += "I";
                }
                else if ((chars[i] == 'Ｊ')) {
                    moji += "J";
                }
                else if ((chars[i] == 'Ｋ')) {
                    moji += "K";
                }
                else if ((chars[i] == 'Ｌ')) {
                    moji += "L";
                }
                else if ((chars[i] == 'Ｍ')) {
                    moji += "M";
                }
                else if ((chars[i] == 'Ｎ')) {
                    moji += "N";
                }
                else if ((chars[i] == 'Ｏ')) {
                    moji += "O";
                }
                else if ((chars[i] == 'Ｐ')) {
                    moji += "P";
                }
                else if ((chars[i] == 'Ｑ')) {
                    moji += "Q";
                }
                else if ((chars[i] == 'Ｒ')) {
                    moji += "R";
                }
                else if ((chars[i] == 'Ｓ')) {
                    moji += "S";
                }
                else if ((chars[i] == 'Ｔ')) {
                    moji += "T";
                }
                else if ((chars[i] == 'Ｕ')) {
                    moji += "U";
                }
                else if ((chars[i] == 'Ｖ')) {
                    moji += "V";
                }
                else if ((chars[i] == 'Ｗ')) {
                    moji += "W";
                }
                else if ((chars[i] == 'Ｘ')) {
                    moji += "X";
                }
                else if ((chars[i] == 'Ｙ')) {
                    moji += "Y";
                }
                else if ((chars[i] == 'Ｚ')) {
                    moji += "Z";
                }
                else if ((chars[i] == 'a')) {
                    moji += "A";
                }
                else if ((chars[i] == 'b')) {
                    moji += "B";
                }
                else if ((chars[i] == 'c')) {
                    moji += "C";
                }
                else if ((chars[i] == 'd')) {
                    moji += "D";
                }
                else if ((chars[i] == 'e')) {
                    moji += "E";
                }
                else if ((chars[i] == 'f')) {
                    moji += "F";
                }
                else if ((chars[i] == 'g')) {
                    moji += "G";
                }
                else if ((chars[i] == 'h')) {
                    moji += "H";
                }
                else if ((chars[i] == 'i')) {
                    moji += "I";
                }
                else if ((chars[i] == 'j')) {
                    moji += "J";
                }
                else if ((chars[i] == 'k')) {
                    moji += "K";
                }
                else if ((chars[i] == 'l')) {
                    moji += "L";
                }
                else if ((chars[i] == 'm')) {
                    moji += "M";
                }
                else if ((chars[i] == 'n')) {
                    moji += "N";
                }
                else if ((chars[i] == 'o')) {
                    moji += "O";
                }
                else if ((chars[i] == 'p')) {
                    moji += "P";
                }
                else if ((chars[i] == 'q')) {
                    moji += "Q";
                }
                else if ((chars[i] == 'r')) {
                    moji += "R";
                }
                else if ((chars[i] == 's')) {
                    moji += "S";
                }
                else if ((chars[i] == 't')) {
                    moji += "T";
                }
                else if ((chars[i] == 'u')) {
                    moji += "U";
                }
                else if ((chars[i] == 'v')) {
                    moji += "V";
                }
                else if ((chars[i] == 'w')) {
                    moji += "W";
                }
                else if ((chars[i] == 'x')) {
                    moji += "X";
                }
                else if ((chars[i] == 'y')) {
                    moji += "Y";
                }
                else if ((chars[i] == 'z')) {
                    moji += "Z";
                }
                else {
                    moji += chars[i];
                }
            }
            return moji;
        }
        /// <summary>
        /// Marks figure references in plain text records (m_stat 0 only) with zuLink 1 and a
        /// zuText. It finds two forms: '図' followed by letters or digits, and '第' followed by
        /// letters or digits and then '図'. zu tracks the first form (1 after '図', 2 once a letter
        /// or digit follows), ke tracks the second (1 after '第', 2 after a letter or digit), and
        /// pos marks where the current match began.
        /// </summary>
        public void SetZuLink(myLayoutObject mdobj) {
            int zu = 0;
            int ke = 0;
            string nstr = "";
            string evs = "";
            int pos = -1;
            myLayoutRec irec = null;
            for (int i = 0; i < mdobj.Recs.Count; i++) {
                myLayoutRec lr = mdobj.Recs[i];
                if (lr.m_stat == 0) {
                    // For "第3図", '第' sets ke to 1 and pos to 0, '3' raises ke to 2, and '図' then
                    // links records 0 to 2 with the zuText "第3図".
                    if ((char)lr.m_ss == '図') {
                        if (ke > 0) {
                            if (ke == 2) {
                                if (pos > -1) {
                                    nstr = "";
                                    for (int j = pos; j < i + 1; j++) {
                                        irec = mdobj.Recs[j];
                                        nstr += irec.m_ss;
                                        irec.zuLink = 1;
                                    }
                                    for (int j = pos; j < i + 1; j++) {
                                        irec = mdobj.Recs[j];
                                        irec.zuText = ToHankakuZuban(nstr);
                                    }
                                }
                            }
                            ke = 0;
                        }
                        else {
                            nstr = "";
                            zu = 1;
                            pos = i;
                        }
                    }
                    else if ((char)lr.m_ss == '第') {
                        nstr = "";
                        ke = 1;
                        pos = i;
                    }
                    else {
                        // For "図12を", '図' sets zu to 1, '1' links the '図' and itself and sets zu
                        // to 2, '2' is linked, and 'を' ends the match, giving records 0 to 2 the
                        // zuText "図12".
                        if (zu > 0) {
                            if (this.IsNumber((char)lr.m_ss)) {
                                if ((zu == 1)) {
                                    if ((pos > -1)) {
                                        irec = mdobj.Recs[pos];
                                        nstr = "図";
                                        irec.zuLink = 1;
                                    }
                                    zu = 2;
                                }
                                lr.zuLink = 1;
                                nstr += lr.m_ss;
                            }
                            else {
                                if ((zu == 2)) {
                                    for (int j = pos; j < i; j++) {
                                        irec = mdobj.Recs[j];
                                        irec.zuText = ToHankakuZuban(nstr);
                                    }
                                }
                                pos = -1;
                                zu = 0;
                            }
                        }
                        if (ke > 0) {
                            if (this.IsNumber((char)lr.m_ss)) {
                                if ((ke == 1)) {
                                    ke = 2;
                                }
                            }
                            else {
                                ke = 0;
                            }
                        }
                    }
                }
            }
            // A match still open when the text ends gets its zuText on every record from its start
            // to the end.
            if ((zu == 2)) {
                for (int j = pos; j < mdobj.Recs.Count; j++) {
                    irec = mdobj.Recs[j];
                    irec.zuText = ToHankakuZuban(nstr);
                }
            }
        }
        /// <summary>
        /// Builds a type 2 object. Only x positions and widths are set here; y stays -1 until
        /// CalcHeight lays the object out in pixels at paint time. Only '\n' breaks lines, while
        /// &lt;br&gt; is accepted and has no effect. &lt;sub&gt; and &lt;sup&gt; work like
        /// &lt;sb&gt; and &lt;sp&gt;, and &lt;a href=...&gt; marks the following characters as
        /// links.
        /// </summary>
        public void DrawDispText(string txt, int fs, int fh, int gkan, string fnt, string ssdo, byte[] gss /* gaiji data */, byte[] gss1 /* gaiji data index */) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 2; // DispText
            m.m_fs = fs;
            m.m_fnt = fnt;
            m.m_fh = fh;
            m.m_x = 50;
            m.m_sdo = ssdo;

            string abc = "";
            string ss = "";
            int sbflg = 0;
            int px = 50;
            int tflg = 0;
            int ssflg = 0;
            int spflg = 0;
            int mflg = 0;
            int hanflg = 0;
            int entflg = 0;
            int okflg = 0;
            int aflg = 0; // <a>タグ
            string astr = "";
            ArrayList alink = new ArrayList();
            char[] chars = txt.ToCharArray();
            for (int i = 0; i < chars.Length; i++) {
                if ((chars[i] == '\r')) {
                    continue;
                }
                if ((chars[i] == '\n')) {
                    myLayoutRec lRec = new myLayoutRec();
                    lRec.m_ss = null;
                    lRec.m_x = -1;
                    lRec.m_y = -1;
                    lRec.m_stat = 16;
                    m.Recs.Add(lRec);
                    px = 50;
                    sbflg = 0;
                }
                else if ((chars[i] == '<')) {
                    tflg = 1;
                    abc = "";
                }
                else if ((chars[i] == '>')) {
                    // astr is cleared at every '>', so aLink reaches only the characters between
                    // an <a ...> tag and the next tag of any kind.
                    astr = "";
                    tflg = 0;
                    if ((abc.ToLower() == "br")) {
                    }
                    else if ((abc.ToLower() == "sb" || abc.ToLower() == "sub")) {
                        ssflg = 1;
                    }
                    else if ((abc.ToLower() == "/sb" || abc.ToLower() == "/sub")) {
                        ssflg = 0;
                    }
                    else if ((abc.ToLower() == "sp" || abc.ToLower() == "sup")) {
                        spflg = 1;
                    }
                    else if ((abc.ToLower() == "/sp" || abc.ToLower() == "/sup")) {
                        spflg = 0;
                    }
                    else if ((abc.ToLower() == "u")) {
                        mflg = 1;
                    }
                    else if ((abc.ToLower() == "/u")) {
                        mflg = 0;
                    }
                    else if ((abc.ToLower() == "han")) {
                        hanflg = 1;
                    }
                    else if ((abc.ToLower() == "/han")) {
                        hanflg = 0;
                    }
                    else if ((abc.ToLower().StartsWith("a "))) {
                        aflg = 1;
                        astr = GetTagValue(abc, "href", "");
                        alink.Clear();
                    }
                    else if ((abc.ToLower() == "/a")) {
                        aflg = 0;
                        SetLinkTarget(alink, ssdo);
                        alink.Clear();
                    }
                    else if ((abc.IndexOf("GAI ") == 0)) {
                        int[] osize = new int[1];
                        int id = (int)GetTagValInt(abc, "ID", -1);
                        if ((id > -1)) {
                            Image simg = this.GetGaijiBitMapImage(gss, gss1, id, 32);
                            if (simg != null) {
                                myLayoutRec lRec = new myLayoutRec();
                                lRec.m_stat = 256;
                                lRec.m_x = px;
                                lRec.m_y = -1;
                                lRec.m_ss = simg;
                                m.Recs.Add(lRec);
                                px += fs;
                                sbflg += fs;
                            }
                        }
                    }
                }
                else if ((chars[i] == '&')) {
                    entflg = 1;
                    okflg = 0;
                    ss = "";
                    if ((tflg == 1)) {
                        abc = string.Concat(abc, chars[i]);
                    }
                }
                else if ((chars[i] == ';' && entflg == 1)) {
                    entflg = 0;
                    okflg = 0;
                    ss = "";
                    if ((tflg == 1)) {
                        abc = string.Concat(abc, chars[i]);
                    }
                }
                else {
                    if ((tflg == 0)) {
                        if ((entflg == 0)) {
                            myLayoutRec lRec = new myLayoutRec();
                            lRec.m_ss = chars[i];
                            int isHan = 0;
                            if ((chars[i] < 128)) {
                                isHan = 1;
                            }
                            if ((ssflg == 1)) {
                                lRec.m_stat |= 1; //shita
                                isHan = 1;
                            }
                            if ((spflg == 1)) {
                                lRec.m_stat |= 2; //**shita
                                isHan = 1;
                            }
                            if ((mflg == 1)) {
                                lRec.m_stat |= 4; //uwa
                            }
                            if ((hanflg == 1)) {
                                lRec.m_stat |= 8; // han hankaku
                                isHan = 1;
                            }
                            lRec.m_x = px;
                            lRec.m_y = -1; // 行
                            if ((isHan == 1)) {
                                lRec.m_fs = fs / 2;
                                px += (fs / 2);
                                sbflg += (fs / 2);
                            }
                            else {
                                lRec.m_fs = fs; // 文字サイズ
                                px += fs;
                                sbflg += fs;
                            }
                            if ((aflg == 1)) {
                                lRec.zuLink = 2;
                                alink.Add(lRec);
                            }
                            if ((astr != "")) {
                                lRec.aLink = astr;
                            }
                            m.Recs.Add(lRec);
                        }
                    }
                    else {
                        abc += chars[i];
                    }
                }
            }
            if ((ZuLink)) {
                SetZuLink(m);
            }
            Objects.Add(m);
        }
        /// <summary>
        /// Adds an outline box (type 5) in layout coordinates. MakePageLayout handles boxes
        /// separately: it leaves them out of the extent and blocking checks and repeats them on new
        /// pages.
        /// </summary>
        public void DrawBox(int x, int y, int w, int h) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 5; // Box
            m.m_x = x;
            m.m_y = y;
            m.m_w = w;
            m.m_h = h;
            Objects.Add(m);
        }
        /// <summary>
        /// Adds a type 11 image scaled to width w, with height ih*w/iw, so 1000 by 500 at w 600
        /// gives 300. The image is stored, but Draw passes type 11 records to ItemPaint; only
        /// SetDrawRec paints the stored image, when the selection changes.
        /// </summary>
        public void DrawDispImage(System.IO.MemoryStream ms, int iw, int ih, int w, int h, int fpos) {

            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 11; // Image
            m.m_x = 50;
            m.m_w = w;
            m.m_h = h;
            m.m_fpos = fpos;
            myLayoutRec lrec = new myLayoutRec();
            lrec.m_ss = Image.FromStream(ms);
            lrec.m_x = 50;
            lrec.m_fs = w;
            lrec.m_color = ih * w / iw;
            m.Recs.Add(lrec);

            Objects.Add(m);
        }
        /// <summary>
        /// Same as the overload above but without image data; m_ino and m_compress reach ItemPaint
        /// handlers, which draw the image.
        /// </summary>
        public void DrawDispImage(int ino, int iw, int ih, int w, int h, int fpos, int compress) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 11; // Image
            m.m_x = 50;
            m.m_w = w;
            m.m_h = h;
            m.m_fpos = fpos;
            myLayoutRec lrec = new myLayoutRec();
            lrec.m_ino = ino;
            lrec.m_compress = compress;
            lrec.m_x = 50;
            lrec.m_fs = w;
            lrec.m_color = ih * w / iw;
            m.Recs.Add(lrec);

            Objects.Add(m);
        }
        /// <summary>
        /// Adds a type 1 image that Draw paints itself, fitted into w by h the same way as
        /// AddImage.
        /// </summary>
        public void DrawImage(System.IO.MemoryStream ms, int iw, int ih, int x, int y, int w, int h, int fpos) {

            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            myLayoutObject m = new myLayoutObject();
            m.m_type = 1; // Image
            m.m_x = x;
            m.m_y = y;
            m.m_w = w;
            m.m_h = h;
            m.m_fpos = fpos;
            myLayoutRec lrec = new myLayoutRec();
            lrec.m_stat = 256;
            lrec.m_ss = Image.FromStream(ms);
            lrec.m_x = x;
            lrec.m_y = y;
            int tw = h * iw / ih;
            int th = h;
            if ((tw > w)) {
                tw = w;
                th = w * ih / iw;
            }
            lrec.m_fs = tw;
            lrec.m_color = th;
            m.Recs.Add(lrec);

            Objects.Add(m);
        }

        /// <summary>
        /// Empties every page and removes all but the first, so Pages[CurPage] stays valid. It then
        /// resets the page index, search cursor, scroll position and line-number memory.
        /// </summary>
        public void ClearData() {
            for (int i = 0; i < Pages.Count; i++) {
                Pages[i].Objects.Clear();
            }
            for (int i = Pages.Count - 1; i > 0; i--) {
                Pages.RemoveAt(i);
            }
            CurPage = 0;
            m_curmdr = null;

            vbar1.Value = 0;
            m_dany = -1;
        }

        /// <summary>
        /// Unselects every selected record on the current page, repainting each one on g at once.
        /// </summary>
        public void ClearDrag(Graphics g) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            for (int i = 0; i < Objects.Count; i++) {
                for (int j = 0; j < Objects[i].Recs.Count; j++) {
                    if ((Objects[i].Recs[j].m_drag == 1)) {
                        SetDrawRec(g, Objects[i], j, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Hit test that does not return the indexes.
        /// </summary>
        public myLayoutRec GetMemDrawRec(Graphics g, int sx, int sy) {
            int ono = 0, rno = 0;
            myLayoutRec rec = GetMemDrawRec(g, sx, sy, ref ono, ref rno);
            return rec;
        }
        /// <summary>
        /// Finds the record under a point given in layout units and returns the first hit in list
        /// order, with its object and record index, or null. Types 2 and 11 convert the point back
        /// to pixels and add the scroll value, since they are stored in pixels; other types add the
        /// scroll value in layout units. With m_layw 2100 and m_dw 700, a click at pixel x 150
        /// arrives as 450, and a type 2 test uses 150 again.
        /// </summary>
        public myLayoutRec GetMemDrawRec(Graphics g, int sx, int sy, ref int ono, ref int rno) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            int m = 10;

            Size fontSize = System.Windows.Forms.TextRenderer.MeasureText(g, "A", this.Font);
            m = fontSize.Width;

            for (int i = 0; i < Objects.Count; i++) {
                if ((Objects[i].m_type == 2 || Objects[i].m_type == 11)) {
                    int px = sx * m_dw / m_layw;
                    int py = sy * m_dw / m_layw + vbar1.Value;
                    if ((Objects[i].m_type == 2)) {
                        if ((Objects[i].m_y <= py && py < Objects[i].m_y + Objects[i].m_h)) {
                            for (int j = 0; j < Objects[i].Recs.Count; j++) {
                                if ((Objects[i].Recs[j].m_ss != null)) {
                                    // Character boxes are measured with the object's own font and
                                    // size; images use the full-width sample.
                                    Font f1 = new Font(new FontFamily(Objects[i].m_fnt), Objects[i].m_fs);
                                    string tmp = "";
                                    if ((Objects[i].Recs[j].m_stat == 256)) {
                                        tmp = "山";
                                    }
                                    else {
                                        tmp = "" + (char)(Objects[i].Recs[j].m_ss);
                                    }
                                    SizeF s2 = g.MeasureString(tmp, f1);
                                    if ((Objects[i].Recs[j].m_x <= px && px <= Objects[i].Recs[j].m_x + s2.Width && Objects[i].Recs[j].m_y <= py && py <= Objects[i].Recs[j].m_y + s2.Height)) {
                                        ono = i;
                                        rno = j;
                                        return Objects[i].Recs[j];
                                    }
                                }
                            }
                        }
                    }
                    else if ((Objects[i].m_type == 11)) {
                        for (int j = 0; j < Objects[i].Recs.Count; j++) {
                            if ((Objects[i].Recs[j].m_x <= px && px <= Objects[i].Recs[j].m_x + Objects[i].Recs[j].m_fs && Objects[i].Recs[j].m_y <= py && py <= Objects[i].Recs[j].m_y + Objects[i].Recs[j].m_color)) {
                                ono = i;
                                rno = j;
                                return Objects[i].Recs[j];
                            }
                        }
                    }
                }
                else {
                    int px = sx;
                    int py = sy + vbar1.Value * m_layw / m_dw;
                    if ((Objects[i].m_type == 0 || Objects[i].m_type == 6)) {
                        for (int j = 0; j < Objects[i].Recs.Count; j++) {
                            // The object's range is extended by one m_fs so clicks on its last
                            // line count. Character boxes are half width for ASCII and one line
                            // (m_fs + m_gkan) high.
                            if ((InBoxHeight(Objects[i].m_y, Objects[i].m_h + Objects[i].m_fs, py, 0))) {
                                if ((Objects[i].Recs[j].m_ss != null)) {
                                    int ks = Objects[i].m_fs;
                                    if ((Objects[i].Recs[j].m_stat != 256)) {
                                        if (((char)Objects[i].Recs[j].m_ss < 128)) {
                                            ks = Objects[i].m_fs / 2;
                                        }
                                    }
                                    if ((Objects[i].Recs[j].m_x <= px && px <= Objects[i].Recs[j].m_x + ks && Objects[i].Recs[j].m_y <= py && py <= Objects[i].Recs[j].m_y + Objects[i].m_fs + Objects[i].m_gkan)) {
                                        ono = i;
                                        rno = j;
                                        return Objects[i].Recs[j];
                                    }
                                }
                            }
                        }
                    }
                    else if ((Objects[i].m_type == 1)) {
                        for (int j = 0; j < Objects[i].Recs.Count; j++) {
                            if ((Objects[i].Recs[j].m_x <= px && px <= Objects[i].Recs[j].m_x + Objects[i].Recs[j].m_fs && Objects[i].Recs[j].m_y <= py && py <= Objects[i].Recs[j].m_y + Objects[i].Recs[j].m_color)) {
                                ono = i;
                                rno = j;
                                return Objects[i].Recs[j];
                            }
                        }
                    }
                    else if ((Objects[i].m_type == 4)) {
                        int j;
                        for (j = 0; j < Objects[i].Recs.Count; j++) {
                            Objects[i].Recs[j].m_drag = 1;
                        }
                        return (j > 0) ? Objects[i].Recs[j - 1] : null;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets m_ono and m_rno from a hit test, both -1 on a miss, and marks the hit selected when
        /// setdrag is 1. It returns the indexes as a cursor, or null on a miss.
        /// </summary>
        public myLayoutInfo GetDrawPos(Graphics g, int sx, int sy, int setdrag) {
            m_ono = -1;
            m_rno = -1;
            myLayoutRec rec = GetMemDrawRec(g, sx, sy, ref m_ono, ref m_rno);
            if ((rec != null)) {
                if ((setdrag == 1)) {
                    rec.m_drag = 1;
                }
            }
            myLayoutInfo mdi = null;
            if ((m_ono > -1)) {
                mdi = new myLayoutInfo();
                mdi.si = m_ono;
                mdi.sj = m_rno;
            }
            return mdi;
        }
        /// <summary>
        /// On a left press, converts the point to layout units, clears the old selection, and
        /// stores the anchor and the search cursor at the pressed record.
        /// </summary>
        private void myLayout_MouseDown(object sender, MouseEventArgs e) {

            if ((e.Button == MouseButtons.Left)) {
                Graphics g = this.CreateGraphics();
                m_msx = e.Location.X * m_layw / m_dw;
                m_msy = e.Location.Y * m_layw / m_dw;
                ClearDrag(g);
                m_curmdr = GetDrawPos(g, m_msx, m_msy, 0);
                g.Dispose();
            }
        }
        /// <summary>
        /// Changes one record's selection flag and repaints just that record on g, in the style of
        /// its object type. Nothing happens when the flag already holds the requested value, so
        /// callers can pass whole selection maps cheaply.
        /// </summary>
        public void SetDrawRec(Graphics g, myLayoutObject lobj, int rno, int setdrag) {
            if ((lobj.Recs[rno].m_drag != setdrag)) {
                lobj.Recs[rno].m_drag = setdrag;
                if ((lobj.Recs[rno].m_ss != null)) {
                    if (lobj.m_type == 0 || lobj.m_type == 6) {
                        if ((lobj.Recs[rno].m_stat == 256)) {
                            // Glyph images in text objects are drawn in a square twice the width
                            // of "A" in the control font, then scaled.
                            Size fontSize = System.Windows.Forms.TextRenderer.MeasureText(g, "A", this.Font);
                            int m = fontSize.Width;

                            float fs = lobj.m_fs * m_cval * m_dw / m_layw;
                            if ((setdrag == 0)) {
                                g.DrawImage((Image)lobj.Recs[rno].m_ss, new Rectangle(Convert.ToInt32((lobj.Recs[rno].m_x * m_dw / m_layw)), Convert.ToInt32((lobj.Recs[rno].m_y * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((m * 2 * m_dw / m_layw)), Convert.ToInt32((m * 2 * m_dw / m_layw))));
                            }
                            else {
                                ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                                myColorMap[0].OldColor = Color.White;
                                myColorMap[0].NewColor = Color.Black;
                                myColorMap[1].OldColor = Color.Black;
                                myColorMap[1].NewColor = Color.White;

                                ImageAttributes myImageAtt = new ImageAttributes();
                                myImageAtt.SetRemapTable(myColorMap);
                                Image bimg = (Image)lobj.Recs[rno].m_ss;
                                g.DrawImage(bimg, new Rectangle(Convert.ToInt32((lobj.Recs[rno].m_x * m_dw / m_layw)), Convert.ToInt32((lobj.Recs[rno].m_y * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((m * 2 * m_dw / m_layw)), Convert.ToInt32((m * 2 * m_dw / m_layw))), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                            }
                        }
                        else {
                            string ss = "" + (char)(lobj.Recs[rno].m_ss);
                            float fs = lobj.m_fs * m_cval * m_dw / m_layw;
                            Font f1 = new Font(new FontFamily(lobj.m_fnt), fs);
                            if ((setdrag == 0)) {
                                DrawStrings(g, lobj, rno, f1, fs, setdrag);
                            }
                            else {
                                DrawStrings(g, lobj, rno, f1, fs, setdrag);
                            }
                        }
                    }
                    else if ((lobj.m_type == 1)) {
                        if ((setdrag == 0)) {
                            g.DrawImage((Image)lobj.Recs[rno].m_ss, new Rectangle(Convert.ToInt32((lobj.Recs[rno].m_x * m_dw / m_layw)), Convert.ToInt32((lobj.Recs[rno].m_y * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((lobj.Recs[rno].m_fs * m_dw / m_layw)), Convert.ToInt32((lobj.Recs[rno].m_color * m_dw / m_layw))));
                        }
                        else {
                            ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                            myColorMap[0].OldColor = Color.White;
                            myColorMap[0].NewColor = Color.Black;
                            myColorMap[1].OldColor = Color.Black;
                            myColorMap[1].NewColor = Color.White;

                            ImageAttributes myImageAtt = new ImageAttributes();
                            myImageAtt.SetRemapTable(myColorMap);
                            Image bimg = (Image)lobj.Recs[rno].m_ss;
                            g.DrawImage(bimg, new Rectangle(Convert.ToInt32((lobj.Recs[rno].m_x * m_dw / m_layw)), Convert.ToInt32((lobj.Recs[rno].m_y * m_dw / m_layw)) - vbar1.Value, Convert.ToInt32((lobj.Recs[rno].m_fs * m_dw / m_layw)), Convert.ToInt32((lobj.Recs[rno].m_color * m_dw / m_layw))), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                        }
                    }
                    else if ((lobj.m_type == 2)) {
                        string ss = "";
                        float fs = ToFloat(lobj.m_fs, m_dw, m_layw);
                        float ix = lobj.Recs[rno].m_x;
                        float iy = lobj.Recs[rno].m_y - vbar1.Value;
                        if ((lobj.Recs[rno].m_stat == 256)) {
                            Font f1 = new Font(new FontFamily(lobj.m_fnt), lobj.m_fs);
                            SizeF s2 = g.MeasureString("山", f1);
                            if ((setdrag == 0)) {
                                g.DrawImage((Image)lobj.Recs[rno].m_ss, new Rectangle(Convert.ToInt32(ix), Convert.ToInt32(iy), Convert.ToInt32(s2.Width), Convert.ToInt32(s2.Height)));
                            }
                            else {
                                ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                                myColorMap[0].OldColor = Color.White;
                                myColorMap[0].NewColor = Color.Black;
                                myColorMap[1].OldColor = Color.Black;
                                myColorMap[1].NewColor = Color.White;

                                ImageAttributes myImageAtt = new ImageAttributes();
                                myImageAtt.SetRemapTable(myColorMap);
                                Image bimg = (Image)lobj.Recs[rno].m_ss;
                                g.DrawImage(bimg, new Rectangle(Convert.ToInt32(ix), Convert.ToInt32(iy), Convert.ToInt32(s2.Width), Convert.ToInt32(s2.Height)), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                            }
                        }
                        else {
                            ss = "" + (char)(lobj.Recs[rno].m_ss);
                            Font f1 = new Font(new FontFamily(lobj.m_fnt), lobj.m_fs);
                            SizeF msize = new SizeF(0, 0);
                            if (((char)lobj.Recs[rno].m_ss < 128)) {
                                msize = g.MeasureString("A", f1);
                            }
                            else {
                                msize = g.MeasureString("山", f1);
                            }
                            DrawStringSu(g, ss, lobj.Recs[rno], ix, iy, f1, fs, lobj.m_gkan, msize.Width, msize.Height);
                        }
                    }
                    else if ((lobj.m_type == 11)) { // image
                        int ix = (int)lobj.Recs[rno].m_x;
                        int iy = (int)lobj.Recs[rno].m_y - vbar1.Value;

                        if ((setdrag == 0)) {
                            g.DrawImage((Image)lobj.Recs[rno].m_ss, new Rectangle(ix, iy, lobj.Recs[rno].m_fs, lobj.Recs[rno].m_color));
                        }
                        else {
                            ColorMap[] myColorMap = { new ColorMap(), new ColorMap() };
                            myColorMap[0].OldColor = Color.White;
                            myColorMap[0].NewColor = Color.Black;
                            myColorMap[1].OldColor = Color.Black;
                            myColorMap[1].NewColor = Color.White;

                            ImageAttributes myImageAtt = new ImageAttributes();
                            myImageAtt.SetRemapTable(myColorMap);
                            Image bimg = (Image)lobj.Recs[rno].m_ss;
                            g.DrawImage(bimg, new Rectangle(ix, iy, lobj.Recs[rno].m_fs, lobj.Recs[rno].m_color), 0, 0, bimg.Width, bimg.Height, GraphicsUnit.Pixel, myImageAtt);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Applies a map of selection flags with one row per object and one entry per record; only
        /// changed records are repainted.
        /// </summary>
        public void SetDrawRecArray(Graphics g, int[][] dragar) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            for (int i = 0; i < dragar.Length; i++) {
                for (int j = 0; j < dragar[i].Length; j++) {
                    SetDrawRec(g, Objects[i], j, dragar[i][j]);
                }
            }
        }
        /// <summary>
        /// Extends the selection from the anchor (m_ono, m_rno) to the record under the point, in
        /// either direction and including both ends; everything else is unselected. With the anchor
        /// at (1, 5) and the point over (3, 2), it selects object 1 from record 5 on, all of object
        /// 2, and object 3 up to record 2. With no anchor yet, the hit becomes the anchor.
        /// </summary>
        public void SetDrawDrag(Graphics g, int sx, int sy) {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            int tmpo = 0;
            int tmpr = 0;
            myLayoutRec rec = GetMemDrawRec(g, sx, sy, ref tmpo, ref tmpr);
            if ((rec != null)) {
                if ((m_ono == -1)) {
                    m_ono = tmpo;
                    m_rno = tmpr;
                }
                else {
                    int[][] dragar = new int[Objects.Count][];
                    for (int i = 0; i < Objects.Count; i++) {
                        dragar[i] = new int[Objects[i].Recs.Count];
                    }
                    if ((m_ono == tmpo)) {
                        if ((m_rno < tmpr)) {
                            for (int i = m_rno; i < tmpr + 1; i++) {
                                dragar[m_ono][i] = 1;
                            }
                        }
                        else {
                            for (int i = tmpr; i < m_rno + 1; i++) {
                                dragar[m_ono][i] = 1;
                            }
                        }
                    }
                    else {
                        if ((m_ono < tmpo)) {
                            for (int i = m_rno; i < Objects[m_ono].Recs.Count; i++) {
                                dragar[m_ono][i] = 1;
                            }
                            for (int i = m_ono + 1; i < tmpo; i++) {
                                for (int j = 0; j < Objects[i].Recs.Count; j++) {
                                    dragar[i][j] = 1;
                                }
                            }
                            for (int i = 0; i < tmpr + 1; i++) {
                                dragar[tmpo][i] = 1;
                            }
                        }
                        else if ((m_ono > tmpo)) {
                            for (int i = tmpr; i < Objects[tmpo].Recs.Count; i++) {
                                dragar[tmpo][i] = 1;
                            }
                            for (int i = tmpo + 1; i < m_ono; i++) {
                                for (int j = 0; j < Objects[i].Recs.Count; j++) {
                                    dragar[i][j] = 1;
                                }
                            }
                            for (int i = 0; i < m_rno + 1; i++) {
                                dragar[m_ono][i] = 1;
                            }
                        }
                    }
                    SetDrawRecArray(g, dragar);
                }
            }
        }

        public class DragInfo {
            public int sp = -1;
            public int len = -1;
        }
        /// <summary>
        /// Start and length of the first selected run on the current page. sp is the first selected
        /// record's m_fpos plus its index, and len counts records up to the first unselected one;
        /// null when nothing is selected.
        /// </summary>
        public DragInfo GetDragInfo() {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            DragInfo ret = null;
            for (int i = 0; i < Objects.Count; i++) {
                for (int j = 0; j < Objects[i].Recs.Count; j++) {
                    if ((Objects[i].Recs[j].m_drag == 1)) {
                        if ((ret == null)) {
                            ret = new DragInfo();
                            ret.sp = Objects[i].Recs[j].m_fpos + j;
                            ret.len = 1;
                        }
                        else {
                            ret.len++;
                        }
                    }
                    else {
                        if ((ret != null)) {
                            return ret;
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// With the left button held, extends the selection; otherwise, hovering over a record with
        /// zuLink 1 raises ZuOver. A Graphics is created and disposed on every move.
        /// </summary>
        private void myLayout_MouseMove(object sender, MouseEventArgs e) {

            Graphics g = this.CreateGraphics();
            if ((e.Button == MouseButtons.Left)) {
                SetDrawDrag(g, e.Location.X * m_layw / m_dw, e.Location.Y * m_layw / m_dw);
            }
            else {
                myLayoutRec rec = GetMemDrawRec(g, e.Location.X * m_layw / m_dw, e.Location.Y * m_layw / m_dw);
                if ((rec != null)) {
                    if ((rec.zuLink == 1)) {
                        myLayout_ZuOver(rec, e);
                    }
                }
            }
            g.Dispose();
        }
        /// <summary>
        /// With any button, a click on a record whose zuLink is above 0 raises ZuClick.
        /// </summary>
        private void myLayout_MouseClick(object sender, MouseEventArgs e) {
            Graphics g = this.CreateGraphics();
            myLayoutRec rec = GetMemDrawRec(g, e.Location.X * m_layw / m_dw, e.Location.Y * m_layw / m_dw);
            if ((rec != null)) {
                if ((rec.zuLink > 0)) {
                    myLayout_ZuClick(rec, e);
                }
            }
            g.Dispose();
        }
        /// <summary>
        /// Selects the single record under the pointer. The MouseDown that comes before every
        /// double click has already cleared the old selection, and Refresh repaints the whole page.
        /// </summary>
        private void myLayout_MouseDoubleClick(object sender, MouseEventArgs e) {
            if ((e.Button == MouseButtons.Left)) {
                Graphics g = this.CreateGraphics();
                m_curmdr = GetDrawPos(g, e.X * m_layw / m_dw, e.Y * m_layw / m_dw, 1);
                this.Refresh();
                g.Dispose();
            }
        }
        /// <summary>
        /// The device size follows the control size, which also changes the scale of every layout
        /// coordinate; then everything is repainted.
        /// </summary>
        private void myLayout_Resize(object sender, System.EventArgs e) {
            SetLayout(this.Width, this.Height, 1);
            this.Refresh();
        }
        /// <summary>
        /// Scrolls down by lines*SmallChange only when the result stays below Maximum -
        /// LargeChange. Otherwise nothing moves and false is returned, which a caller can use to
        /// stop paging.
        /// </summary>
        public bool ScrollLine(int lines) {
            if ((vbar1.Value + vbar1.SmallChange * lines < vbar1.Maximum - vbar1.LargeChange)) {
                vbar1.Value = vbar1.Value + vbar1.SmallChange * lines;
                return true;
            }
            else {
                return false;
            }
        }
        public void ScrollTop() {
            vbar1.Value = 0;
        }
        private void myLayout_KeyDown(object sender, KeyEventArgs e) {
        }
        /// <summary>
        /// True as soon as any record on the current page is selected.
        /// </summary>
        public bool IsSelected() {
            Collection<myLayoutObject> Objects = Pages[CurPage].Objects;
            for (int i = 0; i < Objects.Count; i++) {
                for (int j = 0; j < Objects[i].Recs.Count; j++) {
                    if ((Objects[i].Recs[j].m_drag == 1)) {
                        return true;
                    }
                }
            }
            return false;
        }
        protected override void Dispose(bool disposing) {
            //'UserControl は、コンポーネント一覧に後処理を実行します。
            if ((disposing && components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Wires paint, mouse, resize and key events to the handlers above. DoubleBuffered paints
        /// each frame off-screen first, which avoids flicker on the frequent repaints caused by
        /// scrolling.
        /// </summary>
        private void InitializeComponent() {
            this.SuspendLayout();
            //'myLayout
            this.AutoScaleDimensions = new System.Drawing.SizeF(6, 12);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "myLayout";
            this.Size = new System.Drawing.Size(112, 120);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.myLayout_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.myLayout_MouseMove);
            this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.myLayout_MouseDoubleClick);
            this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.myLayout_MouseClick);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.myLayout_MouseDown);
            this.Resize += new System.EventHandler(this.myLayout_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.myLayout_KeyDown);
            this.ResumeLayout(false);

        }
    }
}
