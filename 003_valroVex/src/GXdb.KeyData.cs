/*
 * Keeps key indexes in step with the records held in memory slot 0, and derives code-frequency
 * tables from key listing files. DeleteKey drives DeleteKeyData, which rewrites one chunk of a key
 * table and splits the chunk once it reaches twice cdiv lines. The MakeKey overloads scan every
 * live record and pull each key's tab-separated values from its XML, optionally adding an empty
 * element for a missing key. They feed the values to a KeyIndex, a KeyDoc or an HTable chosen by
 * m_newdb, and rewrite the divided data blocks when any record text changed. GetKeys and GetHKeys
 * read dat-N.dat files in sequence, rank entries by position count and tally PpCode codes into
 * arrays that ResetCountTable and ResetCountHTable store as 4-byte integers. The lookups
 * GetKeyDatas and GetKeyAllData run between MemLock(0) and MemUnLock(0).
 */
using System;
using System.Collections;
using System.Text;
using System.Xml;
using System.Windows.Forms;
using quaneTro;
using cyviVo;
using System.IO;

namespace valroVex
{

    public partial class GXdb
    {
        /// <summary>
        /// Removes record id from the entry for value dat in one chunk of the key table ht. It
        /// finds the chunk, loads its text through GetChildRec and copies it line by line into a
        /// new buffer, changing only the first line whose value equals dat. The rewritten text
        /// replaces kyr.buf, and a chunk of 2 × cdiv lines or more is split in two.
        /// </summary>
        public void DeleteKeyData(HTable ht, string tag, string dat, int id)
        {
            // Path of the key file for this tag, with every '/' turned into '-'. For example, tag
            // "a/b" gives m_dn\m_co\m_table\keya-b.xml.
            string kfn = this.m_dn + "\\" + this.m_co + "\\" + this.m_table + "\\key" + tag.Replace('/', '-') + ".xml";
            int hitno = -2;
            // hitno starts at -2 and is filled in by GetHsKeyNo. A result of zero or more, or
            // exactly -2, takes hitno as the chunk index. A result of -1 falls back to the last
            // hsidx entry, or to no chunk when hsidx is empty. Any other result leaves findNo at
            // -1, and then nothing is rewritten.
            int ret = ht.GetHsKeyNo(dat, ref hitno, 1);
            int findNo = -1;
            if (ret > -1) findNo = hitno;
            else if (ret == -2) findNo = hitno;
            else if (ret == -1)
            {
                findNo = -1;
                if (ht.hsidx.Count > 0)
                {
                    findNo = ht.hsidx.Count - 1;
                }
            }
            if (findNo > -1)
            {
                KyRec kyr = this.GetChildRec(kfn, ht, findNo);
                if (kyr != null)
                {
                    WsString ws = new WsString();
                    MemoryStream ms = new MemoryStream(kyr.buf);
                    StreamReader sr = new StreamReader(ms, enc);
                    string line;
                    int cnt = 0;
                    int cp = -1;
                    // Each line must hold "</dat>". The value is taken from character 5 up to that
                    // tag, so "<dat>abc</dat>..." yields "abc".
                    for (line = sr.ReadLine(); line != null; line = sr.ReadLine())
                    {
                        int spos = line.IndexOf("</dat>");
                        string ldat = line.Substring(5, spos - 5);
                        int retcmp = -1;
                        // Once dat has been set to null, retcmp stays -1, so every later line
                        // takes the plain copy branch below and is not compared again.
                        if (dat != null)
                        {
                            retcmp = ldat.CompareTo(dat);
                        }
                        cp = ws.curPos;
                        if (retcmp == 0)
                        {
                            // DeleteLinePos gets the matching line and the id. When it returns
                            // null the line is left out of the new buffer and is not counted in
                            // cnt, so the chunk shrinks by one line.
                            line = DeleteLinePos(line, ldat, id);
                            // Clearing dat stops any further comparison, so only the first equal
                            // line is ever changed.
                            dat = null;
                            if (line != null)
                            {
                                ws.Write(line + "\r\n");
                                cnt++;
                                if (cnt == this.cdiv + 1)
                                {
                                    cp = ws.curPos;
                                }
                            }
                        }
                        else if (retcmp < 0)
                        {
                            // Lines that sort before dat are copied unchanged and counted.
                            ws.Write(line + "\r\n");
                            cnt++;
                            if (cnt == this.cdiv + 1)
                            {
                                cp = ws.curPos;
                            }
                        }
                        else if (retcmp > 0)
                        {
                            // The first line that sorts after dat shows that no equal line exists.
                            // dat is cleared, so this line and all the lines after it are copied
                            // unchanged.
                            dat = null;
                            cp = ws.curPos;
                            ws.Write(line + "\r\n");
                            cnt++;
                            if (cnt == this.cdiv + 1)
                            {
                                cp = ws.curPos;
                            }
                        }
                    }
                    cp = ws.curPos;
                    sr.Close();
                    ms.Close();
                    // kyr.buf now holds only the lines kept, each ending in CRLF.
                    kyr.buf = ws.GetBuffer();
                    // The chunk is split when the count of lines kept reaches twice cdiv. For
                    // example, with cdiv 50 a chunk of 100 or more lines is split.
                    if (cnt >= this.cdiv * 2)
                    {
                        string en2 = "";
                        string st2 = "";
                        // DivKyRec cuts the buffer into two records. The first replaces this
                        // chunk's buffer, and the second is added to ht under the string returned
                        // in st2.
                        KyRec[] kyr2 = this.DivKyRec(kyr.buf, ref en2, ref st2);
                        kyr.buf = kyr2[0].buf;
                        ht.HTableAddObject(st2, kyr2[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Removes record mi.id from every key index that is open. m_mkey is a comma-separated list
        /// of "name:..." entries, and entry i pairs with table m_hkey[i]. Entries whose table is
        /// null are skipped.
        /// </summary>
        public void DeleteKey(MemInfo mi, int flg)
        {
            if (this.m_mkey != "")
            {
                string[] keys = this.m_mkey.Split(',');
                for (int i = 0; i < keys.Length; i++)
                {
                    string[] key = keys[i].Split(':');
                    if (this.m_hkey[i] != null)
                    {

                        int xflg = -1;
                        // The record's XML is read again for each key, and the value of the key
                        // named before the ':' is taken from it.
                        string xml = this.GetOuterXml(mi, mi.id, ref xflg);
                        string dat = this.GetDataFromXml(key[0], xml);
                        if (dat != null)
                        {
                            // A multi-valued field is tab-separated, and each value is removed
                            // from the index on its own. For example, "x\ty" removes mi.id from
                            // both "x" and "y".
                            string[] vals = dat.Split('\t');
                            for (int j = 0; j < vals.Length; j++)
                            {
                                this.DeleteKeyData(this.m_hkey[i], key[0], vals[j], mi.id);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds an empty element named key just before the first "&lt;/data&gt;". For example,
        /// "&lt;data&gt;&lt;a&gt;1&lt;/a&gt;&lt;/data&gt;" with key "b" gives
        /// "&lt;data&gt;&lt;a&gt;1&lt;/a&gt;&lt;b&gt;&lt;/b&gt;&lt;/data&gt;". xdat must contain
        /// "&lt;/data&gt;": otherwise IndexOf gives -1 and Insert throws.
        /// </summary>
        public string NewDataByBase(string xdat, string key)
        {
            int loc = xdat.IndexOf("</data>");
            string nxdat = xdat.Insert(loc, "<" + key + "></" + key + ">");
            return nxdat;
        }

        /// <summary>
        /// Builds the index for one key from every live record in slot 0. With setb 1, a record
        /// that lacks the key gets an empty element, is marked updated and is indexed under the
        /// empty string. The whole run holds MemLock(2).
        /// </summary>
        public void MakeKey(string key, int setb, Hashtable sht)
        {
            //ワーキング３を作成
            byte[] obuf = null;
            MemInfo mi;
            int k, i;
            int findid = -1;
            int rc = 0;
            KeyDoc kd = null;
            KeyIndex ki = null;
            HTable ht = null;
            this.MemLock(2);		//ワーキング3
            // m_newdb picks the index store. A value of 2 writes to a KeyIndex, 1 writes to a
            // KeyDoc, and any other value collects into a new HTable that MakeKeyIndex stores at
            // the end.
            if (this.m_newdb == 2)
            {
                ki = this.GetKeyIndex(key);
                for (k = 0; k < this.MemBaseCount(0); k++)
                {
                    obuf = this.GetMemBase(0, k);
                    // The first four bytes of each base entry hold the record id. Entries with a
                    // negative id are skipped.
                    int id = ByteFunc.SubInt(obuf, 0);
                    if (id > -1)
                    {
                        mi = (MemInfo)this.GetDataToArray(0, id);
                        string xml = this.GetOuterXml(mi, id, ref findid);
                        string dat = this.GetDataFromXml(key, xml);
                        // A missing key with setb 1 sets dat to "". Splitting "" on tab gives one
                        // empty string, so the record is still indexed, under the empty value. rc
                        // notes that the record text changed.
                        if (dat == null && setb == 1)
                        {
                            mi.txt = this.NewDataByBase(xml, key);
                            mi.upd = 1;
                            this.SetDataToArray(0, k, mi);
                            dat = "";
                            rc = 1;
                        }
                        if (dat != null)
                        {
                            // Each tab-separated value is indexed under the same mi.id.
                            string[] vals = dat.Split('\t');
                            for (i = 0; i < vals.Length; i++)
                            {
                                ki.UpdateKeyData(vals[i], mi.id);
                            }
                        }
                    }
                }
            }
            else if (this.m_newdb == 1)
            {
                kd = this.GetKeyDoc(key);
                for (k = 0; k < this.MemBaseCount(0); k++)
                {
                    obuf = this.GetMemBase(0, k);
                    int id = ByteFunc.SubInt(obuf, 0);
                    if (id > -1)
                    {
                        mi = (MemInfo)this.GetDataToArray(0, id);
                        string xml = this.GetOuterXml(mi, id, ref findid);
                        string dat = this.GetDataFromXml(key, xml);
                        if (dat == null && setb == 1)
                        {
                            mi.txt = this.NewDataByBase(xml, key);
                            mi.upd = 1;
                            this.SetDataToArray(0, k, mi);
                            dat = "";
                            rc = 1;
                        }
                        if (dat != null)
                        {
                            string[] vals = dat.Split('\t');
                            for (i = 0; i < vals.Length; i++)
                            {
                                kd.UpdateKeyData(vals[i], mi.id, this.m_minpos, 0);
                            }
                        }
                    }
                }
            }
            else
            {
                // This store is built from scratch in memory. It is only written out by
                // MakeKeyIndex after the scan, and then closed.
                ht = new HTable();
                for (k = 0; k < this.MemBaseCount(0); k++)
                {
                    obuf = this.GetMemBase(0, k);
                    int id = ByteFunc.SubInt(obuf, 0);
                    if (id > -1)
                    {
                        mi = (MemInfo)this.GetDataToArray(0, id);
                        string xml = this.GetOuterXml(mi, id, ref findid);
                        string dat = this.GetDataFromXml(key, xml);
                        if (dat == null && setb == 1)
                        {
                            mi.txt = this.NewDataByBase(xml, key);
                            mi.upd = 1;
                            this.SetDataToArray(0, k, mi);
                            dat = "";
                            rc = 1;
                        }
                        if (dat != null)
                        {
                            string[] vals = dat.Split('\t');
                            for (i = 0; i < vals.Length; i++)
                            {
                                this.UpdateKeyData(ht, key, vals[i], mi.id);
                            }
                        }
                    }
                }
            }
            // When any record text changed, the base is walked in steps of mdiv. Each block start
            // whose UpdateDivData result is 1 is written back. For example, with mdiv 100 and 250
            // entries, the starts are 0, 100 and 200.
            if (rc == 1)
            {
                //bdivファイルに対して、コードが生成されて変更になっている場合、
                //インデックスファイルを更新し、保存する
                for (k = 0; k < this.MemBaseCount(0); k += this.mdiv)
                {
                    int fl;
                    fl = this.UpdateDivData(this.m_infos, k, this.MemBaseCount(0));	//キーの追加
                    if (fl == 1) this.WriteMDivFile(k, this.MemBaseCount(0));
                }
            }
            //キーの更新
            if (this.m_newdb == 2)
            {
                // The index is saved only after the divided blocks have been rewritten.
                ki.Save();
            }
            else if (this.m_newdb == 1)
            {
                kd.Save(sht);
            }
            else
            {
                this.MakeKeyIndex(ht, key);
                ht.Close();
            }
            // Releases the lock taken at the start. It must pair with MemLock(2).
            this.MemUnLock(2);		//ワーキング3
        }

        /// <summary>
        /// Parses a comma-separated position list into KeyIndexPos items. A part without '-'
        /// becomes a single position, and "a-b" becomes a range built from both numbers, each
        /// parsed by su.ToNumInteger62. In a part with more than one '-', only the first two pieces
        /// are used.
        /// </summary>
        public ArrayList GetKeyIndexPos(StringUtil su, string line)
        {
            ArrayList ret = new ArrayList();
            foreach (string s in line.Split(','))
            {
                string[] ps = s.Split('-');
                if (ps.Length == 1)
                {
                    ret.Add(new KeyIndexPos(su.ToNumInteger62(ps[0])));
                }
                else
                {
                    ret.Add(new KeyIndexPos(su.ToNumInteger62(ps[0]), su.ToNumInteger62(ps[1])));
                }
            }
            return ret;
        }

        /// <summary>
        /// Counts the positions in the list. An item whose m_epos is -1 counts as one, and a range
        /// counts every value from m_bpos to m_epos inclusive. A range of 5-9 counts 5, and a range
        /// with m_epos below m_bpos counts 0.
        /// </summary>
        public int GetCountByKeyIndexPos(ArrayList poss)
        {
            int cnt = 0;
            for (int i = 0; i < poss.Count; i++)
            {
                KeyIndexPos kip = (KeyIndexPos)poss[i];
                if (kip.m_epos == -1)
                {
                    cnt++;
                }
                else
                {
                    for (int j = kip.m_bpos; j <= kip.m_epos; j++)
                    {
                        cnt++;
                    }
                }
            }
            return cnt;
        }

        /// <summary>
        /// Returns the next code for the loop in GetHitPCode. m_pcode holds a code waiting to be
        /// returned and m_ppos marks whether the text ended early. When ToPCode also sets
        /// kmakecode, kmakecode is returned first and the code from ToPCode is kept for the next
        /// call.
        /// </summary>
        public int GetTPCode(PpCode pc, ref int m_pcode, ref int m_ppos)
        {
            int rpc = -1;
            if (m_pcode != -1)
            {
                //送り仮名からは成しゅことをする
                rpc = m_pcode;
                m_pcode = -1;
                // The earlier call forced pos from -1 back to 0 so that the loop would run once
                // more for the waiting code. Now that code has been handed out, pos goes back to
                // -1 and the loop ends.
                if (m_ppos == -1) pc.pos = -1;
                //取得を１回づつストップ

            }
            else
            {
                int vpc = pc.ToPCode();
                if (pc.kmakecode != -1)
                {
                    rpc = pc.kmakecode;
                    m_pcode = vpc;
                    // The text ended on this step, but a code is still waiting. pos is set to 0 so
                    // the caller's loop continues, and m_ppos remembers that the end was reached.
                    if (pc.pos == -1)
                    {
                        m_ppos = -1;
                        pc.pos = 0;
                    }
                }
                else
                {
                    rpc = vpc;
                }
            }
            return rpc;
        }

        public void GetHitPCode(int[][] lvlp, string txt)
        {
            // Tallies the codes of txt into lvlp. Row 0 counts single codes, and rows 1 to 15
            // count the codes that MakeJPCode builds from the current code and up to six earlier
            // ones. Every index used must be below the row length, which GetKeys makes 22900.
            PpCode pc = new PpCode(txt);
            pc.SetPropaty(pc.NAKAGURO | pc.YOUON | pc.OOMOJI | pc.BAIKAKU);
            int m_pcode = -1;
            int m_ppos = 0;
            int i, vpc;
            int hpc = -1;
            int bpc = -1;
            int b2pc = -1;
            int b3pc = -1;
            int b4pc = -1;
            int p2pc = -1;
            int p3pc = -1;
            int lvlcode = 0;
            lvlcode = 16;

            // The loop ends when pc.pos becomes -1. GetTPCode may hold it at 0 for one more pass
            // to hand out a waiting code.
            while (pc.pos != -1)
            {
                vpc = this.GetTPCode(pc, ref m_pcode, ref m_ppos);
                // A step that gives code -1 or a negative type is not counted, and it does not
                // enter the history either.
                if (vpc != -1 && pc.type > -1)
                {
                    lvlp[0][vpc]++;
                    // i runs from 0 to 14, so MakeJPCode is asked for 15 levels that fill rows 1
                    // to 15. A result of -1 is not counted.
                    for (i = 0; i < lvlcode - 1; i++)
                    {
                        hpc = pc.MakeJPCode(vpc, bpc, b2pc, b3pc, b4pc, p2pc, p3pc, i);
                        if (hpc != -1)
                        {
                            lvlp[i + 1][hpc]++;
                        }
                    }
                    // Shifts the history along the chain vpc → bpc → b2pc → b3pc → b4pc → p2pc →
                    // p3pc. Each slot only moves once the slot before it is filled. After codes A,
                    // B and C: bpc is C, b2pc is B, b3pc is A, and the rest stay -1.
                    if (bpc > -1)
                    {
                        if (b2pc > -1)
                        {
                            if (b3pc > -1)
                            {
                                if (b4pc > -1)
                                {
                                    if (p2pc > -1) p3pc = p2pc;
                                    p2pc = b4pc;
                                }
                                b4pc = b3pc;
                            }
                            b3pc = b2pc;
                        }
                        b2pc = bpc;
                    }
                    bpc = vpc;
                }
            }
        }

        /// <summary>
        /// Joins the objects of ht into CRLF-separated lines, walking hsidx from the last entry
        /// backwards. At most tcnt hsidx entries are visited. Output stops once more than tcnt
        /// lines have been written, so it can hold up to tcnt + 1 lines.
        /// </summary>
        public string GetTableKeyData(HTable ht, int tcnt)
        {
            string rs = "";
            int tcd = 0;
            WsString ws = new WsString();
            for (int i = ht.hsidx.Count - 1; i > -1 && i > ht.hsidx.Count - tcnt - 1; i--)
            {
                HTable.HTableNum hn = (HTable.HTableNum)ht.hsidx[i];
                for (int j = 0; j < hn.objs.Count; j++)
                {
                    ws.Write((string)hn.objs[j]+"\r\n");
                    tcd++;
                    if (tcd > tcnt)
                    {
                        rs = ws.GetString();
                        return rs;
                    }
                }
            }
            rs = ws.GetString();
            return rs;
        }

        public string GetKeyDatas(string dn, int tcnt)
        {
            HTable ht = new HTable();
            // The Shift-JIS reading is kept in the variable named euc.
            Encoding euc = Encoding.GetEncoding("SHIFT-JIS");
            StringUtil su = new StringUtil();
            // Reads dat-0.dat, dat-1.dat and so on until the first missing number, then stops by
            // setting i to the loop bound. For example, with files 0, 1 and 3, only 0 and 1 are
            // read.
            for (int i = 0; i < 9999999; i++)
            {
                string fn = dn + "\\dat-" + i.ToString() + ".dat";
                if (File.Exists(fn))
                {
                    StreamReader sr = new StreamReader(fn, euc);
                    string line;
                    for (line = sr.ReadLine(); line != null; line = sr.ReadLine())
                    {
                        // Each line is "text<TAB>positions". A line with empty text is skipped,
                        // and a line with text needs the tab, or li[1] is out of range.
                        string[] li = line.Split('\t');
                        if (li[0] != "")
                        {
                            ArrayList poss = this.GetKeyIndexPos(su, li[1]);
                            int cnt = this.GetCountByKeyIndexPos(poss);
                            // The text is filed in ht under the count of its positions, so that
                            // later walks over hsidx see it grouped by that number.
                            ht.HTableAddNumObject(cnt, li[0]);
                        }
                    }
                }
                else
                {
                    i = 9999999; //ループ抜け
                }
            }
            string ws = this.GetTableKeyData(ht, tcnt);
            return ws;
        }

        public int[][] GetKeys(string dn, int tcnt)
        {
            // Reads the same files as GetKeyDatas, then builds 16 count rows of 22900 cells with
            // GetHitPCode. Only the objects in the last tcnt hsidx entries are tallied.
            HTable ht = new HTable();
            Encoding euc = Encoding.GetEncoding("SHIFT-JIS");
            StringUtil su = new StringUtil();
            for (int i = 0; i < 9999999; i++)
            {
                string fn = dn + "\\dat-" + i.ToString() + ".dat";
                if (File.Exists(fn))
                {
                    StreamReader sr = new StreamReader(fn, euc);
                    string line;
                    for (line = sr.ReadLine(); line != null; line = sr.ReadLine())
                    {
                        string[] li = line.Split('\t');
                        if (li[0] != "")
                        {
                            ArrayList poss = this.GetKeyIndexPos(su, li[1]);
                            int cnt = this.GetCountByKeyIndexPos(poss);
                            ht.HTableAddNumObject(cnt, li[0]);
                        }
                    }
                }
                else
                {
                    i = 9999999; //ループ抜け
                }
            }
            int[][] lvlp;
            int lvlcode;
            //4K x 2 x 3 x 16 ＝ 1.5M 位
            lvlcode = 16;
            lvlp = new int[lvlcode][];
            for (int i = 0; i < lvlcode; i++)
            {
                // Every code that ToPCode or MakeJPCode gives for these texts must stay below
                // 22900, or the count step throws.
                lvlp[i] = new int[22900];
                for (int j = 0; j < 22900; j++)
                {
                    lvlp[i][j] = 0;
                }
            }
            for (int i = ht.hsidx.Count - 1; i > -1 && i > ht.hsidx.Count - tcnt - 1; i--)
            {
                HTable.HTableNum hn = (HTable.HTableNum)ht.hsidx[i];
                for (int j = 0; j < hn.objs.Count; j++)
                {
                    this.GetHitPCode(lvlp, (string)hn.objs[j]);
                }
            }
            return lvlp;
        }

        public void GetHitHPCode(int[] pcodes, string txt)
        {
            // Counts only single codes. It calls ToPCode directly, without the waiting-code step
            // of GetTPCode, so each code must be below the 8200 cells that GetHKeys allocates.
            PpCode pc = new PpCode(txt);
            pc.SetPropaty(pc.NAKAGURO | pc.YOUON | pc.OOMOJI | pc.BAIKAKU);
            int vpc;
            while (pc.pos != -1)
            {
                vpc = pc.ToPCode();
                if (vpc > -1 && pc.type > -1)
                {
                    pcodes[vpc]++;
                }
            }
        }

        public int[] GetHKeys(string dn, int tcnt)
        {
            HTable ht = new HTable();
            Encoding euc = Encoding.GetEncoding("SHIFT-JIS");
            StringUtil su = new StringUtil();
            for (int i = 0; i < 9999999; i++)
            {
                string fn = dn + "\\dat-" + i.ToString() + ".dat";
                if (File.Exists(fn))
                {
                    StreamReader sr = new StreamReader(fn, euc);
                    string line;
                    for (line = sr.ReadLine(); line != null; line = sr.ReadLine())
                    {
                        string[] li = line.Split('\t');
                        if (li[0] != "")
                        {
                            ArrayList poss = this.GetKeyIndexPos(su, li[1]);
                            int cnt = this.GetCountByKeyIndexPos(poss);
                            ht.HTableAddNumObject(cnt, li[0]);
                        }
                    }
                }
                else
                {
                    i = 9999999; //ループ抜け
                }
            }
            int[] pcodes;
            // Single-code counts, the same width that ResetCountHTable writes.
            pcodes = new int[8200];
            for (int i = 0; i < 8200; i++)
            {
                pcodes[i] = 0;
            }
            for (int i = ht.hsidx.Count - 1; i > -1 && i > ht.hsidx.Count - tcnt - 1; i--)
            {
                HTable.HTableNum hn = (HTable.HTableNum)ht.hsidx[i];
                for (int j = 0; j < hn.objs.Count; j++)
                {
                    this.GetHitHPCode(pcodes, (string)hn.objs[j]);
                }
            }
            return pcodes;
        }

        public ArrayList GetTopPcode(int[][] lvlp, int tcnt)
        {
            // Files every cell of lvlp in ht under its count, as the string "row,column". For
            // example, cell lvlp[3][120] becomes "3,120". Cells with a count of zero are included.
            // Each row must have at least 22900 cells.
            HTable ht = new HTable();
            for (int i = 0; i < lvlp.Length; i++)
            {
                for (int j = 0; j < 22900; j++)
                {
                    ht.HTableAddNumObject(lvlp[i][j], i.ToString() + "," + j.ToString());
                }
            }

            ArrayList rt = new ArrayList();
            // Collects names from the last hsidx entry backwards and returns as soon as tcnt names
            // are held. With tcnt 0 or less, it returns after the first name.
            for (int i = ht.hsidx.Count - 1; i > -1; i--)
            {
                HTable.HTableNum hn = (HTable.HTableNum)ht.hsidx[i];
                for (int j = 0; j < hn.objs.Count; j++)
                {
                    rt.Add((string)hn.objs[j]);
                    if (rt.Count > tcnt - 1) return rt;
                }
            }
            return rt;
        }

        public void ResetCountHTable(string dn, int[] pcodes)
        {
            string fn = dn + "\\CountHTable.dat";
            // The file always holds 8200 four-byte slots (32800 bytes), with code i at offset i ×
            // 4. Slots beyond pcodes.Length stay zero, and pcodes longer than 8200 would overrun.
            byte[] obuf = new byte[8200 * 4];
            for (int i = 0; i < pcodes.Length; i++)
            {
                ByteFunc.SetInt(pcodes[i], obuf, i * 4);
            }
            // FileMode.Create replaces any existing file.
            FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.ReadWrite);
            fs.Write(obuf, 0, obuf.Length);
            fs.Close();
        }

        public void ResetCountTable(string dn, int[][] lvlp)
        {
            for (int i = 0; i < lvlp.Length; i++)
            {
                // One file per row, CountTable-0.dat to CountTable-15.dat for the 16 rows from
                // GetKeys. Each holds 22900 four-byte counts, which is 91600 bytes.
                string fn = dn + "\\CountTable-" + i.ToString() + ".dat";
                byte[] obuf = new byte[22900 * 4];
                for (int j = 0; j < lvlp[i].Length; j++)
                {
                    ByteFunc.SetInt(lvlp[i][j], obuf, j * 4);
                }
                FileStream fs = new FileStream(fn, FileMode.Create, FileAccess.ReadWrite);
                fs.Write(obuf, 0, obuf.Length);
                fs.Close();
            }
        }

        public void ReadZindex(string key, string andn, string xdn)
        {
            // Acts only when m_newdb is 2. It counts the texts listed in andn, up to 10000 hsidx
            // entries, and writes the tables under ki.m_dn\zkey followed by m_skey. An m_lvl of -1
            // or less selects the single-code table, and any other value selects the 16 leveled
            // tables.
            if (this.m_newdb == 2)
            {
                KeyIndex ki = this.GetKeyIndex(key);
                if (ki.m_lvl > -1)
                {
                    int[][] lvlp = this.GetKeys(andn, 10000);
                    this.ResetCountTable(ki.m_dn + "\\zkey" + ki.m_skey, lvlp);
                }
                else
                {
                    int[] pcodes = this.GetHKeys(andn, 10000);
                    this.ResetCountHTable(ki.m_dn + "\\zkey" + ki.m_skey, pcodes);
                }
            }
        }

        public string GetKeyDataByHit(string key)
        {
            // Lists key texts from the ki folder of the key's KeyIndex, up to 10000 hsidx entries.
            // Any other m_newdb returns "".
            if (this.m_newdb == 2)
            {
                KeyIndex ki = this.GetKeyIndex(key);
                string ret = this.GetKeyDatas(ki.m_dn + "\\ki" + ki.m_skey, 10000);
                return ret;
            }
            return "";
        }

        /// <summary>
        /// Multi-key version of MakeKey. Each key is "name:...". The stores are opened from the
        /// table folder with the split parts, filled during a single pass over the records, and
        /// saved per key before the divided blocks are rewritten.
        /// </summary>
        public void MakeKey(string[] key, int setb, Hashtable sht)
        {
            //ワーキング３を作成
            byte[] obuf = null;
            MemInfo mi;
            int k, i, j;
            int findid = -1;
            int rc = 0;
            KeyIndex[] ki = null;
            KeyDoc[] kd = null;
            HTable ht = null;
            if (this.m_newdb == 2)
            {
                ki = new KeyIndex[key.Length];
                for (j = 0; j < key.Length; j++)
                {
                    ki[j] = this.ReadKeyIndex(this.m_dn + "\\" + this.m_co + "\\" + this.m_table, key[j].Split(':'));
                }

                for (k = 0; k < this.MemBaseCount(0); k++)
                {
                    obuf = this.GetMemBase(0, k);
                    int id = ByteFunc.SubInt(obuf, 0);
                    if (id > -1)
                    {
                        mi = (MemInfo)this.GetDataToArray(0, id);
                        string xml = this.GetOuterXml(mi, id, ref findid);
                        // dat[j] holds the value of key j for this record. A missing key with setb
                        // 1 is handled like the single-key case.
                        string[] dat = new string[key.Length];
                        for (j = 0; j < key.Length; j++)
                        {
                            string[] keyset = key[j].Split(':');
                            dat[j] = this.GetDataFromXml(keyset[0], xml);
                            if (dat[j] == null && setb == 1)
                            {
                                mi.txt = this.NewDataByBase(xml, keyset[0]);
                                // xml takes the new text, so that a later missing key in the same
                                // record is added on top of the element just inserted. Without
                                // this, only the last missing key's element would survive in
                                // mi.txt. For example, with a and b both missing, b is inserted
                                // into text that already holds <a></a>.
                                xml = mi.txt;
                                mi.upd = 1;
                                this.SetDataToArray(0, k, mi);
                                dat[j] = "";
                                rc = 1;
                            }
                            if (dat[j] != null)
                            {
                                string[] vals = dat[j].Split('\t');
                                for (i = 0; i < vals.Length; i++)
                                {
                                    ki[j].UpdateKeyData(vals[i], mi.id);
                                }
                            }
                        }
                    }
                }
                for (j = 0; j < key.Length; j++)
                {
                    ki[j].Save();
                }
            }
            else if (this.m_newdb == 1)
            {
                kd = new KeyDoc[key.Length];
                for (j = 0; j < key.Length; j++)
                {
                    kd[j] = this.ReadKeyDoc(this.m_dn + "\\" + this.m_co + "\\" + this.m_table, key[j].Split(':'));
                }

                for (k = 0; k < this.MemBaseCount(0); k++)
                {
                    obuf = this.GetMemBase(0, k);
                    int id = ByteFunc.SubInt(obuf, 0);
                    if (id > -1)
                    {
                        mi = (MemInfo)this.GetDataToArray(0, id);
                        // In this branch the record's upd and txt are cleared before its XML is
                        // read.
                        mi.upd = 0;
                        mi.txt = "";
                        string xml = this.GetOuterXml(mi, id, ref findid);
                        string[] dat = new string[key.Length];
                        for (j = 0; j < key.Length; j++)
                        {
                            string[] keyset = key[j].Split(':');
                            dat[j] = this.GetDataFromXml(keyset[0], xml);
                            if (dat[j] == null && setb == 1)
                            {
                                mi.txt = this.NewDataByBase(xml, keyset[0]);
                                xml = mi.txt;
                                mi.upd = 1;
                                this.SetDataToArray(0, k, mi);
                                dat[j] = "";
                                rc = 1;
                            }
                            if (dat[j] != null)
                            {
                                string[] vals = dat[j].Split('\t');
                                for (i = 0; i < vals.Length; i++)
                                {
                                    kd[j].UpdateKeyData(vals[i], mi.id, this.m_minpos, 0);
                                }
                            }
                        }
                    }
                }
                for (j = 0; j < key.Length; j++)
                {
                    kd[j].Save(sht);
                }
            }
            else
            {
                // One HTable collects the values of every key. After the scan, MakeKeyIndex is
                // called once per key name with that same table.
                ht = new HTable();
                for (k = 0; k < this.MemBaseCount(0); k++)
                {
                    obuf = this.GetMemBase(0, k);
                    int id = ByteFunc.SubInt(obuf, 0);
                    if (id > -1)
                    {
                        mi = (MemInfo)this.GetDataToArray(0, id);
                        string xml = this.GetOuterXml(mi, id, ref findid);
                        string[] dat = new string[key.Length];
                        for (j = 0; j < key.Length; j++)
                        {
                            string[] keyset = key[j].Split(':');
                            dat[j] = this.GetDataFromXml(keyset[0], xml);
                            if (dat[j] == null && setb == 1)
                            {
                                mi.txt = this.NewDataByBase(xml, keyset[0]);
                                xml = mi.txt;
                                mi.upd = 1;
                                this.SetDataToArray(0, k, mi);
                                dat[j] = "";
                                rc = 1;
                            }
                            if (dat[j] != null)
                            {
                                string[] vals = dat[j].Split('\t');
                                for (i = 0; i < vals.Length; i++)
                                {
                                    this.UpdateKeyData(ht, keyset[0], vals[i], mi.id);
                                }
                            }
                        }
                    }
                }
            }
            // The same block rewrite as in the single-key MakeKey, run when any record gained an
            // element.
            if (rc == 1)
            {
                //bdivファイルに対して、コードが生成されて変更になっている場合、
                //インデックスファイルを更新し、保存する
                for (k = 0; k < this.MemBaseCount(0); k += this.mdiv)
                {
                    int fl;
                    fl = this.UpdateDivData(this.m_infos, k, this.MemBaseCount(0));	//キーの追加
                    if (fl == 1) this.WriteMDivFile(k, this.MemBaseCount(0));
                }
            }
            //キーの更新
            if (this.m_newdb == 2)
            {
            }
            else if (this.m_newdb == 1)
            {
            }
            else
            {
                for (j = 0; j < key.Length; j++)
                {
                    string[] keyset = key[j].Split(':');
                    this.MakeKeyIndex(ht, keyset[0]);
                }
                ht.Close();
            }
        }

        public String[][] GetKeyDatas(string key, string dat, int withmpos, int getcount, Hashtable sht)
        {
            // The lookup runs under MemLock(0), released just before the return.
            MemLock(0);
            Regcmp rp = new Regcmp();
            String[][] keylis = null;
            byte[] obuf = new byte[12];
            MemInfo mi;
            BinaryInfo bi;
            int j;
            int findid = -1;

            //keyは必ず　xxxxx:typeの形式が必須
            KeyIndex ki = GetKeyIndex(key);
            // Uses the KeyIndex list when there is one, then the KeyDoc list. Only without either
            // does it scan every record.
            if (ki != null)
            {
                keylis = ki.GetKeyList(null, dat, withmpos, getcount);
            }
            else
            {
                KeyDoc kd = this.GetKeyDoc(key);
                if (kd != null)
                {
                    keylis = kd.GetKeyList(dat, withmpos, getcount, sht);
                }
                else
                {
                    // Builds the list by scanning slot 0. m_binary 0 reads records as MemInfo
                    // text, and other values read them as BinaryInfo field arrays. Empty values
                    // are left out, and a tab-separated field adds each of its values.
                    HTable ht = new HTable();
                    for (j = 0; j < MemBaseCount(0); j++)
                    {
                        obuf = GetMemBase(0, j);
                        int id = ByteFunc.SubInt(obuf, 0);
                        if (id > -1)
                        {
                            //key + 正規表現keyを作る事　あちこちに漏れなく使いたいので、最初に作る
                            if (this.m_binary == 0)
                            {
                                mi = (MemInfo)GetDataToArray(0, id);
                                string xml = GetOuterXml(mi, id, ref findid);
                                if (xml != "")
                                {
                                    string xdat = GetDataFromXml(key, xml);
                                    if (xdat != null && xdat != "")
                                    {
                                        string[] vals = xdat.Split('\t');
                                        for (int i = 0; i < vals.Length; i++)
                                        {
                                            // Each value is added as both its key and its object.
                                            ht.HTableAdd(vals[i], vals[i]);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                bi = (BinaryInfo)GetDataToArray(0, id);
                                string[] xml = GetOuterXml(bi, id, null, ref findid);
                                string xdat = GetDataFromXml(key, xml);
                                if (xdat != null && xdat != "")
                                {
                                    string[] vals = xdat.Split('\t');
                                    for (int i = 0; i < vals.Length; i++)
                                    {
                                        ht.HTableAdd(vals[i], vals[i]);
                                    }
                                }
                            }
                        }
                    }
                    // Each row has two slots. Slot 0 is the value, and slot 1 is left null. keylis
                    // stays null when nothing was found.
                    if (ht.hsidx.Count > 0)
                    {
                        keylis = new String[ht.hsidx.Count][];
                        //最初に作ったもので評価したセットを行う。
                        for (j = 0; j < ht.hsidx.Count; j++)
                        {
                            keylis[j] = new String[2];
                            HTable.HTableDat htn = (HTable.HTableDat)ht.hsidx[j];
                            keylis[j][0] = htn.key;
                        }
                    }
                }
            }
            MemUnLock(0);
            return keylis;
        }

        /// <summary>
        /// Lists each record's whole value for the key, without splitting on tabs. It uses
        /// KeyIndex.GetKeyAllData when an index exists, and only that path receives map.
        /// </summary>
        public String[] GetKeyAllData(String key, int datalen, byte[] map)
        {
            MemLock(0);
            String[] listdata = null;
            KeyIndex ki = GetKeyIndex(key);
            if (ki != null)
            {
                listdata = ki.GetKeyAllData(null, datalen, map);
            }
            else
            {
                HTable ht = new HTable();
                byte[] obuf = null;
                int j;
                for ( j = 0; j < MemBaseCount(0); j++)
                {
                    obuf = GetMemBase(0, j);
                    int id = ByteFunc.SubInt(obuf, 0);
                    if (id > -1)
                    {
                        //key + 正規表現keyを作る事　あちこちに漏れなく使いたいので、最初に作る
                        if (this.m_binary == 0)
                        {
                            MemInfo mi = (MemInfo)GetDataToArray(0, id);
                            int findid = -1;
                            string xml = GetOuterXml(mi, id, ref findid);
                            if (xml != "")
                            {
                                string xdat = GetDataFromXml(key, xml);
                                // Empty values are kept here, unlike in GetKeyDatas.
                                if (xdat != null)
                                {
                                    // A positive datalen cuts each value to that length, so
                                    // "abcdef" with datalen 3 becomes "abc". A datalen of 0 or
                                    // less keeps the full value.
                                    if (datalen > 0 && xdat.Length > datalen)
                                    {
                                        xdat = xdat.Substring(0, datalen);
                                    }
                                    ht.HTableAdd(xdat, xdat);
                                }
                            }
                        }
                        else
                        {
                            BinaryInfo bi = (BinaryInfo)GetDataToArray(0, id);
                            int findid = -1;
                            string[] xml = GetOuterXml(bi, id, null, ref findid);
                            // Binary records are searched by the key name before ':', while text
                            // records above get the whole key string.
                            string[] ki2 = key.Split(':');
                            string xdat = GetDataFromXml(ki2[0], xml);
                            if (xdat != null)
                            {
                                if (datalen > 0 && xdat.Length > datalen)
                                {
                                    xdat = xdat.Substring(0, datalen);
                                }
                                ht.HTableAdd(xdat, xdat);
                            }
                        }
                    }
                }
                // listdata stays null when no record holds the key.
                if (ht.hsidx.Count > 0)
                {
                    listdata = new String[ht.hsidx.Count];
                    //最初に作ったもので評価したセットを行う。
                    for (j = 0; j < ht.hsidx.Count; j++)
                    {
                        HTable.HTableDat htn = (HTable.HTableDat)ht.hsidx[j];
                        listdata[j] = htn.key;
                    }
                }
            }
            MemUnLock(0);
            return listdata;
        }

        public int GetUpdCount()
        {
            return this.updcnt;
        }

        /// <summary>
        /// Writes each attribute of dNode as a space, then name="value". Only the value goes
        /// through SecurityElement.Escape, which turns &lt;, &gt;, &amp;, " and ' into entities.
        /// For example, id with value a&amp;b becomes id="a&amp;amp;b".
        /// </summary>
        public void WriteAttribute(WsString ws, XmlNode dNode)
        {
            for (int k = 0; k < dNode.Attributes.Count; k++)
            {
                ws.Write(" ");
                ws.Write(dNode.Attributes[k].Name);
                ws.Write("=\"");
                ws.Write(System.Security.SecurityElement.Escape(dNode.Attributes[k].Value));
                ws.Write("\"");
            }
        }
    }
}
