/*
 * Keeps a list of keyed entries, hsidx, in ascending key order so that lookups can binary-search
 * it, and builds exact and wildcard searches on top of it. Every add method first calls GetHsKeyNo
 * or GetHsNumNo. These return the matching index, or -2 with an insertion index in the ref
 * argument, or -1 meaning append, and the add method then inserts, appends or merges. A table
 * holds one entry kind at a time, chosen by the add method used and recorded in addtype, because
 * the searches cast each entry to the kind their flag implies. Object entries often hold position
 * runs: int[] pairs of start and end, with end -1 for a single position. The search methods can
 * turn these runs into a bitmap through SetMapMPosArray.
 */
using System;
using System.Collections;
using System.Text;

namespace quaneTro
{
    /**************************************************************************/
    /*!Vヘッダ
    ' HTable.cs    Ver1.0.1 C#.net
    '
    ' （ハッシュテーブル取り扱いクラス（固定長用テーブル））
    */
    public class HTable
    {
        /// <summary>
        /// Entries in ascending key order. The order comes only from inserting at the position
        /// GetHsKeyNo reports, so adding with hsidx.Add or Insert directly, or changing m_enc once
        /// entries exist, leaves the binary searches looking in the wrong place.
        /// </summary>
        public ArrayList hsidx; // ハッシュテーブル リファレンス
        /// <summary>
        /// Value stored by HTableAdd under the reserved key "!etc" instead of as an entry;
        /// GetHsKeyDataIn returns it when no entry key is found inside the query.
        /// </summary>
        public string etc;		// ハッシュテーブル etc
        /// <summary>
        /// Set to 1 by the object-holding add methods; HTableAdd, HTableAddInt, HTableAddNone and
        /// HTableAddByte leave it as it is.
        /// </summary>
        public int type;		// ハッシュテーブル type 0=文字列データ 1=オブジェクト
        public string kname;	// テーブル名
        /// <summary>
        /// Records which add method ran last. Besides the listed values, HTableAddByte sets 6,
        /// HTableAddNumObject sets 7 and HTableAddMPosArray sets 8, and the Kensaku overloads
        /// choose their behaviour from this value.
        /// </summary>
        public int addtype = 0;	// 0 = HTableAdd() 1 = HTableAddInt() 2 = HtableAddNone() 3 = HTableAddObject() 4 = HTableAddArray() 5 = HTableAddObjects()
        private Regcmp reg = new Regcmp();
        /// <summary>
        /// When set, string keys are ordered and matched by comparing their bytes in this encoding
        /// through ByteFunc.Compare; when null, StringUtil.pnetStrcmp compares the strings.
        /// </summary>
        public Encoding m_enc = null;
        /// <summary>
        /// Merges positions into run lists for HTableAddArray, HTableAddMPosArray and
        /// ConvertMPosArrayObj.
        /// </summary>
        public MPosArray m_mpa = new MPosArray();

        /// <summary>
        /// Flag values for GetKeyValue: MAX picks the last, largest key and MIN the first.
        /// </summary>
        public static int MAX = 0;
        public static int MIN = 1;

        // 文字列以外の type
        // int || none || object || array || objects || byte || mo
        // mo = array && object

        public HTable()
        {
            m_enc = null;
            hsidx = new ArrayList();
            etc = "";
            type = 0;
            kname = "";
        }

        public HTable(string ename)
        {
            // Encoding.GetEncoding throws for a name it does not know; once set, keys are sorted
            // by their encoded bytes instead of by pnetStrcmp.
            m_enc = Encoding.GetEncoding(ename);
            hsidx = new ArrayList();
            etc = "";
            type = 0;
            kname = "";
        }

        /// <summary>
        /// Builds a new table with the same settings and a new list. In it, HTableObj, HTableDat,
        /// HTableByte and HTableByteObj entries are copied through their own Clone, so adding to or
        /// removing from a copied entry's objs leaves the source untouched. The objects inside
        /// objs, the byte arrays, and entries of any other kind are shared with the source. The
        /// copy gets its own reg and m_mpa from the field initializers.
        /// </summary>
        public HTable Clone()
        {
            HTable ht = new HTable();

            ht.etc = this.etc;
            ht.type = this.type;
            ht.kname = this.kname;
            ht.addtype = this.addtype;
            ht.m_enc = this.m_enc;

            for (int i = 0; i < this.hsidx.Count; i++)
            {
                HTableObj o = this.hsidx[i] as HTableObj;
                if (o != null)
                    ht.hsidx.Add(o.Clone());
                else if (this.hsidx[i] is HTableDat)
                    ht.hsidx.Add(((HTableDat)this.hsidx[i]).Clone());
                else if (this.hsidx[i] is HTableByte)
                    ht.hsidx.Add(((HTableByte)this.hsidx[i]).Clone());
                else if (this.hsidx[i] is HTableByteObj)
                    ht.hsidx.Add(((HTableByteObj)this.hsidx[i]).Clone());
                else
                    ht.hsidx.Add(this.hsidx[i]);
            }

            return ht;
        }

        // リソース開放
        public void Close()
        {
            // Only removes the entries; etc, addtype, type and m_enc keep their values, so the
            // table can be filled again with the same settings.
            hsidx.Clear();
        }

        // 先頭キー or 最後尾キー
        public string GetKeyValue(int flg)
        {
            string rt = null;
            HTableObj hsobj;

            // Because hsidx is sorted, the last entry holds the largest key and the first holds
            // the smallest. Entries are cast to HTableObj and the table must hold at least one
            // entry. Any flg other than MAX or MIN returns null.
            if (flg == MAX)
            {
                hsobj = (HTableObj)this.hsidx[this.hsidx.Count - 1];
                rt = hsobj.key;
            }
            else if (flg == MIN)
            {
                hsobj = (HTableObj)this.hsidx[0];
                rt = hsobj.key;
            }

            return rt;
        }

        // ハッシュデータ取得 type String
        public String GetHsKeyData(String key)
        {
            // The insertion index written to spos is not needed for a lookup; flg 0 makes
            // GetHsKeyNo read the entries as HTableDat.
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 0);

            if (pos > -1)
            {
                HTableDat hdat = (HTableDat)hsidx[pos];
                return hdat.dat;
            }
            else
                return null;
        }

        // ハッシュデータ取得 type Int
        public int GetHsKeyInt(string key)
        {
            int spos = -2;
            // flg 2 reads the entries as HTableInt; a missing key gives -1.
            int pos = GetHsKeyNo(key, ref spos, 2);

            if (pos > -1)
            {
                HTableInt hdat = (HTableInt)hsidx[pos];
                return hdat.dat;
            }
            else
                return -1;
        }

        // ハッシュデータ取得 type None
        public void GetHsKeyNone(string key)
        {
            ;
        }

        // ハッシュデータ取得 type Arraylist
        public ArrayList GetHsKeyObject(string key)
        {
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 1);

            if (pos > -1)
            {
                // Returns the entry's own objs list, not a copy, so changes the caller makes to it
                // show up in the table.
                HTableObj hobj = (HTableObj)hsidx[pos];
                return hobj.objs;
            }
            else
                return null;
        }

        // ハッシュデータ取得 type Byte
        public byte[] GetHsKeyByte(string key)
        {
            int spos = -2;
            // flg 4 reads the entries as HTableByte; the stored array itself is returned.
            int pos = GetHsKeyNo(key, ref spos, 4);

            if (pos > -1)
            {
                HTableByte hobj = (HTableByte)hsidx[pos];
                return hobj.map;
            }
            else
                return null;
        }

        // キー文字列をn文字で切り落とす
        public string HtSubString(String key, int len)
        {
            // Example: key "abcdef" with len 3 gives "abc", and a key no longer than len comes
            // back unchanged. GetStartEndPos uses this to compare only a key's prefix.
            string key2 = key;
            if (key.Length > len)
            {
                key2 = key.Substring(0, len);
            }

            return key2;
        }

        // MPosArray からメモリマップ
        public void SetMapMPosArray(byte[] kb, ArrayList ar)
        {
            ByteFunc bfunc = new ByteFunc();

            // Each element of ar is an int[] run: [0] is the first position and [1] the last, or
            // -1 when the run is a single position. Every position in the run is passed to bm_set
            // with kb, so {3, 5} marks 3, 4 and 5 while {7, -1} marks only 7. A null ar marks
            // nothing.
            if (ar != null)
            {
                for (int i = 0; i < ar.Count; i++)
                {
                    int n;
                    int[] objo = (int[])ar[i];
                    if (objo[1] == -1)
                    {
                        bfunc.bm_set(kb, objo[0]);
                    }
                    else
                    {
                        for (n = objo[0]; n <= objo[1]; n++)
                        {
                            bfunc.bm_set(kb, n);
                        }
                    }
                }
            }
        }

        // 検索部分 return byte[](0=not-fit 1=fit) (type Object)
        public byte[] Kensaku(string moji, int total)
        {
            // One bit per position 0..total-1, rounded up to whole bytes: total 20 gives 19 / 8 +
            // 1 = 3 bytes, and total 0 still gives one byte because -1 / 8 truncates to 0.
            byte[] map = new byte[(total - 1) / 8 + 1];
            ArrayList ar = null;
            char[] vct = { '*', '?' };
            int i;

            // A * or ? anywhere in moji, not only at its start, switches to the wildcard path.
            int tpos = moji.IndexOfAny(vct);
            if (tpos == -1)
            {
                // 先頭が * or ? でない時
                if (addtype == 3)
                {
                    ar = GetHsKeyObject(moji);
                }
                else if (addtype == 8)
                {
                    ar = GetHsKeyObject(moji);
                }

                // For an addtype other than 3 or 8, ar is still null here, so nothing is marked
                // and the map comes back all zero.
                SetMapMPosArray(map, ar);
            }
            else
            {
                // 先頭が * or ? の時 全検索
                HTableObj o;
                // A pattern other than a lone "*" is matched against each key by RegCmp, where 0
                // means a match. Runs are marked only when addtype is 8, so a table filled with
                // addtype 3 gives an empty map on this path.
                if (moji != "*")
                {
                    for (i = 0; i < this.hsidx.Count; i++)
                    {
                        o = (HTableObj)this.hsidx[i];
                        if (RegCmp(moji, o.key) == 0)
                        {
                            if (addtype == 8)
                            {
                                // addtype == 8 のみ
                                SetMapMPosArray(map, o.objs);
                            }
                            else
                            {
                            }
                        }
                    }
                }
                else
                {
                    // 全シェイプ
                    for (i = 0; i < this.hsidx.Count; i++)
                    {
                        o = (HTableObj)this.hsidx[i];
                        // A lone "*" skips matching and marks the runs of every entry, again only
                        // for addtype 8.
                        if (addtype == 8)
                        {
                            SetMapMPosArray(map, o.objs);
                        }
                    }
                }
            }

            return map;
        }

        // 検索部分 return int (type Object)
        public int Inq(string moji)
        {
            // Returns the start of the first run of the matching entry; for example, an entry
            // whose objs begin with {12, 15} gives 12. Exact keys go through the binary search.
            // With a wildcard, entries are tried in key order and the first match decides, so if
            // that entry has no runs the result is -1 even when a later entry would also match.
            char[] vct = { '*', '?' };
            int i;

            int tpos = moji.IndexOfAny(vct);
            if (tpos == -1)
            {
                // 先頭が * or ? でない時
                ArrayList ar = GetHsKeyObject(moji);
                if (ar != null)
                {
                    if (ar.Count > 0)
                    {
                        int[] objo = (int[])ar[0];
                        return objo[0];
                    }
                }
                return -1;
            }
            else
            {
                // 先頭が * or ? の時 全検索
                for (i = 0; i < this.hsidx.Count; i++)
                {
                    HTableObj o = (HTableObj)this.hsidx[i];
                    if (RegCmp(moji, o.key) == 0)
                    {
                        if (o.objs.Count > 0)
                        {
                            int[] objo = (int[])o.objs[0];
                            return objo[0];
                        }
                        return -1;
                    }
                }
                return -1;
            }
        }

        // ワイルド検索でのみ使用します（type Object）
        public ArrayList Kensaku(string moji)
        {
            // Without a wildcard and with addtype 3, the result is the entry's own objs list, or
            // null for a missing key; with any other addtype it is the empty list created here.
            ArrayList ar = new ArrayList();
            char[] vct = { '*', '?' };
            int i;

            int tpos = moji.IndexOfAny(vct);
            if (tpos == -1)
            {
                // 先頭が * or ? でない時
                if (this.addtype == 3)
                {
                    ar = GetHsKeyObject(moji);
                }
            }
            else
            {
                // 先頭が * or ? の時 全検索
                for (i = 0; i < this.hsidx.Count; i++)
                {
                    int j;
                    HTableObj o = (HTableObj)this.hsidx[i];
                    if (RegCmp(moji, o.key) == 0)
                    {
                        for (j = 0; j < o.objs.Count; j++)
                        {
                            // ArrayList.IndexOf compares with Equals, so a boxed int held under
                            // two matching keys is added once, while array elements are skipped
                            // only when they are the same instance.
                            if (ar.IndexOf(o.objs[j]) == -1)
                            {
                                ar.Add(o.objs[j]);
                            }
                        }
                    }
                }
            }

            return ar;
        }

        /// <summary>
        /// For an exact key that exists, returns a one-element array holding moji, otherwise null.
        /// For a wildcard, returns up to max matching keys in key order, or an empty array when
        /// none match.
        /// </summary>
        public string[] KeyKensaku(string moji, int max)
        {
            string[] rt = null;
            ArrayList ar = null;
            char[] vct = { '*', '?' };
            int i;

            int tpos = moji.IndexOfAny(vct);
            if (tpos == -1)
            {
                // 先頭が * or ? でない時
                ar = GetHsKeyObject(moji);
                if (ar != null)
                {
                    rt = new string[1];
                    rt[0] = moji;
                }
            }
            else
            {
                // 先頭が * or ? の時 全検索
                ar = new ArrayList();
                for (i = 0; i < this.hsidx.Count; i++)
                {
                    HTableObj o = (HTableObj)this.hsidx[i];
                    if (RegCmp(moji, o.key) == 0)
                    {
                        ar.Add(o.key);
                        // Setting i to the count ends the loop once enough keys are collected; the
                        // check runs after each add, so a max of 0 or less still returns the first
                        // match.
                        if (ar.Count >= max)
                        {
                            i = this.hsidx.Count;
                        }
                    }
                }
                rt = new string[ar.Count];
                for (i = 0; i < ar.Count; i++)
                {
                    rt[i] = (string)ar[i];
                }
            }
            return rt;
        }

        /// <summary>
        /// Narrows a wildcard search to the entries whose keys begin with the literal text before
        /// the first * or ?, writing the first such index to spos and one past the last to epos.
        /// dat must contain a wildcard, and spos should arrive as -1 because it is only set while
        /// still -1. When no key starts with the prefix, spos stays -1, which callers check before
        /// scanning.
        /// </summary>
        public void GetStartEndPos(string dat, ref int spos, ref int epos)
        {
            // On an empty table, spos and epos keep the caller's values.
            if (this.hsidx.Count == 0)
                return;

            string kdat = null;
            int n = dat.IndexOfAny("*?".ToCharArray());
            // A leading wildcard leaves no prefix to narrow by, so the whole table, 0 up to Count,
            // is returned.
            if (n == 0)
            {
                spos = 0;
                epos = this.hsidx.Count;
            }
            else
            {
                kdat = dat.Substring(0, n);

                int max = 0, min = 0, pos = 0, ipos = 0, i = 0, j = 0, dummy;
                // kubun 1 makes the probes read entries as HTableObj, so this method serves object
                // tables.
                int kubun = 1;
                string hkey = "";

                max = 0;
                min = this.hsidx.Count - 1;
                dummy = 0;
                while (dummy == 0)
                {
                    // Binary narrowing stops once min - max drops below 64, or as soon as a probed
                    // key's prefix equals kdat. A prefix above kdat moves min down and one below
                    // moves max up, so the search for keys starting with kdat continues between
                    // max and min.
                    if (((min - max) < 64))
                    {
                        dummy = 1;
                    }
                    else
                    {
                        pos = max + ((min - max) / 2);

                        hkey = "";
                        if (kubun == 0)
                        {
                            HTableDat o = (HTableDat)this.hsidx[pos];
                            // Only the first kdat.Length characters of the key are compared, so
                            // key "abc12" and prefix "abc" count as equal.
                            hkey = this.HtSubString(o.key, kdat.Length);
                        }
                        else if (kubun == 1)
                        {
                            HTableObj o = (HTableObj)this.hsidx[pos];
                            hkey = this.HtSubString(o.key, kdat.Length);
                        }
                        else if (kubun == 2)
                        {
                            HTableInt o = (HTableInt)this.hsidx[pos];
                            hkey = this.HtSubString(o.key, kdat.Length);
                        }
                        else if (kubun == 3)
                        {
                            HTableNone o = (HTableNone)this.hsidx[pos];
                            hkey = this.HtSubString(o.key, kdat.Length);
                        }

                        ipos = StringUtil.pnetStrcmp(hkey, kdat);
                        if (ipos == 0)
                        {
                            dummy = 1;
                        }
                        else if (ipos > 0)
                        {
                            min = pos;
                        }
                        else
                        {
                            max = pos;
                        }
                    }
                }
                // epos starts one past min and is then pulled back to just after the last key in
                // max..min that starts with kdat. Example: keys "aa", "ab1", "ab2", "ac" and dat
                // "ab*" give kdat "ab". With only 4 entries no narrowing happens, the scan finds
                // "ab1" and "ab2", and the result is spos 1, epos 3.
                epos = min + 1;
                // 一致位置より若いkeyの先頭位置を求める
                for (j = max; j < (min + 1); j++)
                {
                    hkey = "";
                    if (kubun == 0)
                    {
                        HTableDat o = (HTableDat)this.hsidx[j];
                        hkey = o.key;
                    }
                    else if (kubun == 1)
                    {
                        HTableObj o = (HTableObj)this.hsidx[j];
                        hkey = o.key;
                    }
                    else if (kubun == 2)
                    {
                        HTableInt o = (HTableInt)this.hsidx[j];
                        hkey = o.key;
                    }
                    else if (kubun == 2)
                    {
                        HTableNone o = (HTableNone)this.hsidx[j];
                        hkey = o.key;
                    }

                    // IndexOf returning 0 means the full key begins with kdat.
                    ipos = hkey.IndexOf(kdat);
                    if (ipos == 0)
                    {
                        if (spos == -1)
                        {
                            spos = j;
                        }
                        epos = j + 1;
                    }
                }
            }
        }

        // 検索部分 return ArrayList
        // 戻り値 ArrayList 要素 string[] key,string[] obj 要素([0]:key [1]:obj）
        public ArrayList KensakuKeyData(string key)
        {
            // Returns a list of two-element string arrays, with a matching key in the first slot
            // and the second slot left empty, or null when nothing matches. Wildcard patterns are
            // checked with RegCmp only inside the range GetStartEndPos gives. An exact key yields
            // one element when the key exists.
            ArrayList ar = null;
            int i;

            if (key.IndexOfAny("*?".ToCharArray()) > -1)
            {
                int spos = -1, epos = -1;
                GetStartEndPos(key, ref spos, ref epos);

                if (spos > -1 && epos > -1)
                {
                    for (i = spos; i < epos; i++)
                    {
                        HTableObj o = (HTableObj)this.hsidx[i];

                        if (RegCmp(key, o.key) == 0)
                        {
                            if (ar == null)
                            {
                                ar = new ArrayList();
                            }
                            string[] rec = { o.key, "" };
                            ar.Add(rec);
                        }
                    }
                }
            }
            else
            {
                ar = this.GetHsKeyObject(key);

                if (ar != null)
                {
                    // The looked-up objs list only serves as an existence check and is replaced by
                    // the result list.
                    ar = new ArrayList();
                    string[] rec = { key, "" };
                    ar.Add(rec);
                }
            }

            return ar;
        }

        // 検索部分 return ArrayList （addtype=3以外）
        public ArrayList KensakuObject(string key)
        {
            // Collects the objects of all entries matching a wildcard pattern into one new list,
            // keeping duplicates and key order, or returns null when nothing matches. An exact key
            // returns the entry's own objs list rather than a copy.
            ArrayList rt = null;
            int i;

            if (key.IndexOfAny("*?".ToCharArray()) > -1)
            {
                int spos = -1, epos = -1;
                GetStartEndPos(key, ref spos, ref epos);

                if (spos > -1 && epos > -1)
                {
                    for (i = spos; i < epos; i++)
                    {
                        int j;
                        HTableObj o = (HTableObj)this.hsidx[i];

                        if (RegCmp(key, o.key) == 0)
                        {
                            if (o.objs != null)
                            {
                                for (j = 0; j < o.objs.Count; j++)
                                {
                                    if (rt == null)
                                    {
                                        rt = new ArrayList();
                                    }
                                    rt.Add(o.objs[j]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                rt = this.GetHsKeyObject(key);
            }

            return rt;
        }

        // 検索部分 return ArrayList 第2版 -> mpos
        public ArrayList KensakuMPosArray(string key)
        {
            // Unlike KensakuObject, each element of the result is the whole objs list of one
            // matching entry, so two matching keys give a list of two lists. The inner lists are
            // the entries' own. An exact key gives a one-element list, and no match gives null.
            ArrayList rt = null;
            int i;

            if (key.IndexOfAny("*?".ToCharArray()) > -1)
            {
                int spos = -1, epos = -1;
                GetStartEndPos(key, ref spos, ref epos);

                if (spos > -1 && epos > -1)
                {
                    for (i = spos; i < epos; i++)
                    {
                        HTableObj o = (HTableObj)this.hsidx[i];

                        if (RegCmp(key, o.key) == 0)
                        {
                            if (o.objs != null)
                            {
                                if (rt == null)
                                {
                                    rt = new ArrayList();
                                }
                                rt.Add(o.objs);
                            }
                        }
                    }
                }
            }
            else
            {
                ArrayList ar = this.GetHsKeyObject(key);
                if (ar != null)
                {
                    rt = new ArrayList();
                    rt.Add(ar);
                }
            }
            return rt;
        }

        // ハッシュデータ取得 type Arraylist
        public ArrayList GetHsNumObject(int key)
        {
            // Looks up an int key in a table filled by HTableAddNumObject and returns that entry's
            // objs list, or null when the key is absent.
            int spos = -2;
            int pos = GetHsNumNo(key, ref spos);

            if (pos > -1)
            {
                HTableNum hobj = (HTableNum)this.hsidx[pos];
                return hobj.objs;
            }
            else
                return null;
        }

        // 該当レコードを含むかをチェック
        public string GetHsKeyDataIn(string key)
        {
            // Scans every entry in order, each of which must be an HSTableRec, and returns the dat
            // of the first one whose key occurs anywhere inside the given key; for example, entry
            // key "abc" matches the query "xxabcyy". The position in hsidx decides which entry
            // wins when several keys are contained, and etc is the fallback when none is.
            for (int i = 0; i < hsidx.Count; i++)
            {
                HSTableRec smod = (HSTableRec)hsidx[i];
                if (key.IndexOf(smod.key) > -1)
                {
                    return smod.dat;
                }
            }

            return etc;
        }

        // ハッシュのheadからセットされたデータを当該keyから検索する
        public int GetHsKeyNo(string dat, ref int no, int flg)
        {
            // Binary search for a string key. flg picks the kind each probed entry is cast to: 0
            // HTableDat, 1 HTableObj, 2 HTableInt, 3 HTableNone, 4 HTableByte. A match returns its
            // index and also writes it to no. A missing key with a larger key present returns -2,
            // with no set to that larger key's index, which is where the new key belongs. An empty
            // table, or one where every key is smaller, returns -1, meaning append, and leaves no
            // unchanged.
            int max, min, pos, i, j, dummy;
            String key = "";
            byte[] kekdat = null;

            if (m_enc != null)
            {
                // The query is encoded once up front, so each comparison only has to encode the
                // entry's key.
                kekdat = m_enc.GetBytes(dat);
            }

            max = 0;
            if (hsidx.Count == 0)
                return -1;
            min = hsidx.Count - 1;
            dummy = 0;
            while (dummy == 0)
            {
                // Halving stops once min - max drops below 64, and the rest is scanned linearly.
                // Example with 200 entries: window 0..199 is probed at 99; if that key is larger,
                // 0..99 is probed at 49; if that one is larger too, 0..49 is left to scan.
                if (((min - max) < 64))
                {
                    dummy = 1;
                }
                else
                {
                    pos = max + (min - max) / 2;
                    key = "";
                    if (flg == 0)
                    {
                        HTableDat o = (HTableDat)this.hsidx[pos];
                        key = o.key;
                    }
                    else if (flg == 1)
                    {
                        HTableObj o = (HTableObj)this.hsidx[pos];
                        key = o.key;
                    }
                    else if (flg == 2)
                    {
                        HTableInt o = (HTableInt)this.hsidx[pos];
                        key = o.key;
                    }
                    else if (flg == 3)
                    {
                        HTableNone o = (HTableNone)this.hsidx[pos];
                        key = o.key;
                    }
                    else if (flg == 4)
                    {
                        HTableByte o = (HTableByte)this.hsidx[pos];
                        key = o.key;
                    }
                    if (m_enc != null)
                    {
                        byte[] kekb = m_enc.GetBytes(key);
                        i = ByteFunc.Compare(kekb, kekdat);
                    }
                    else
                    {
                        i = StringUtil.pnetStrcmp(key, dat);
                    }
                    if (i == 0)
                    {
                        no = pos;
                        return pos;
                    }
                    else if (i > 0)
                    {
                        // The probed position stays inside the window, and the linear scan below
                        // includes both ends.
                        min = pos;
                    }
                    else
                    {
                        max = pos;
                    }
                }
            }
            // The linear scan walks upward from max. The first key equal to the query is the hit,
            // and the first key greater than it marks the insertion point. Example: keys "b" and
            // "d" with query "c" give -2 and no = 1, while query "e" passes every key and gives
            // -1.
            for (j = max; j < (min + 1); j++)
            {
                key = "";
                if (flg == 0)
                {
                    HTableDat o = (HTableDat)this.hsidx[j];
                    key = o.key;
                }
                else if (flg == 1)
                {
                    HTableObj o = (HTableObj)this.hsidx[j];
                    key = o.key;
                }
                else if (flg == 2)
                {
                    HTableInt o = (HTableInt)this.hsidx[j];
                    key = o.key;
                }
                else if (flg == 3)
                {
                    HTableNone o = (HTableNone)this.hsidx[j];
                    key = o.key;
                }
                else if (flg == 4)
                {
                    HTableByte o = (HTableByte)this.hsidx[j];
                    key = o.key;
                }
                if (m_enc != null)
                {
                    byte[] kekb = m_enc.GetBytes(key);
                    i = ByteFunc.Compare(kekb, kekdat);
                }
                else
                {
                    i = StringUtil.pnetStrcmp(key, dat);
                }
                if (i == 0)
                {
                    no = j;
                    return (j);
                }
                else if (i > 0)
                {
                    no = j;
                    return (-2);	/* no == -2 ならば（該当keyなし）ともに対象keyより大きい次を  （no-1 びぎ）で対象keyより小さい前の位置を得る */
                }
            }
            return -1;
        }

        // ハッシュのheadからセットされたデータを当該keyから検索する バイト配列
        public int GetHsKeyNo(byte[] datdat, ref int no, int flg)
        {
            // Same search as the string overload, but over HTableByteObj entries whose byte[] keys
            // are compared directly with ByteFunc.Compare; the return values and the meaning of no
            // are the same.
            int max, min, pos, i, j, dummy;
            HTableByteObj o;
            max = 0;
            if (hsidx.Count == 0)
                return -1;
            min = hsidx.Count - 1;
            dummy = 0;
            while (dummy == 0)
            {
                if (((min - max) < 64))
                {
                    dummy = 1;
                }
                else
                {
                    pos = max + (min - max) / 2;
                    o = (HTableByteObj)this.hsidx[pos];
                    {
                        i = ByteFunc.Compare(o.key, datdat);
                    }
                    if (i == 0)
                    {
                        no = pos;
                        return pos;
                    }
                    else if (i > 0)
                    {
                        min = pos;
                    }
                    else
                    {
                        max = pos;
                    }
                }
            }
            for (j = max; j < (min + 1); j++)
            {
                o = (HTableByteObj)this.hsidx[j];
                {
                    i = ByteFunc.Compare(o.key, datdat);
                }
                if (i == 0)
                {
                    no = j;
                    return (j);
                }
                else if (i > 0)
                {
                    no = j;
                    return (-2);	/* no == -2 ならば（該当keyなし）ともに対象keyより大きい次を  （no-1 びぎ）で対象keyより小さい前の位置を得る */
                }
            }
            return -1;
        }

        // ハッシュのheadからセットされたデータを当該keyから検索する int版
        public int GetHsNumNo(int dat, ref int no)
        {
            // Same search over HTableNum entries with int keys compared numerically. i is set to
            // 1, -1 or 0 like the sign of a compare result, so the rest of the logic matches the
            // string version.
            int max, min, pos, i, j, dummy;
            HTableNum o;
            max = 0;
            if (hsidx.Count == 0)
                return -1;
            min = hsidx.Count - 1;
            dummy = 0;
            while (dummy == 0)
            {
                if (((min - max) < 64))
                {
                    dummy = 1;
                }
                else
                {
                    pos = max + (min - max) / 2;
                    o = (HTableNum)this.hsidx[pos];
                    i = 0;
                    if (o.key > dat)
                    {
                        i = 1;
                    }
                    else if (o.key < dat)
                    {
                        i = -1;
                    }
                    if (i == 0)
                    {
                        no = pos;
                        return pos;
                    }
                    else if (i > 0)
                    {
                        min = pos;
                    }
                    else
                    {
                        max = pos;
                    }
                }
            }
            for (j = max; j < (min + 1); j++)
            {
                o = (HTableNum)this.hsidx[j];
                i = 0;
                if (o.key > dat)
                {
                    i = 1;
                }
                else if (o.key < dat)
                {
                    i = -1;
                }
                if (i == 0)
                {
                    no = j;
                    return (j);
                }
                else if (i > 0)
                {
                    no = j;
                    return (-2);	/* no == -2 ならば（該当keyなし）ともに対象keyより大きい次を  （no-1 ビギ）で対象keyより小さい前の位置を得る */
                }
            }
            return -1;
        }

        // ハッシュテーブル ADD
        public void HTableAdd(string key, string dat)
        {
            this.addtype = 0;

            // The reserved key "!etc" is kept in etc and never becomes an entry. For other keys a
            // new HTableDat is inserted where GetHsKeyNo points, or appended on -1. When the key
            // already exists nothing changes, so the first value stored for a key is kept.
            if (key == "!etc")
            {			/* 予約キー!etc 対応 */
                this.etc = dat;
            }
            else
            {
                int spos = -2;
                int pos = GetHsKeyNo(key, ref spos, 0);

                if (pos == -1)
                {
                    HTableDat mdat = new HTableDat(key, dat);
                    this.hsidx.Add(mdat);
                }
                else if (pos == -2)
                {
                    HTableDat mdat = new HTableDat(key, dat);
                    this.hsidx.Insert(spos, mdat);
                }
            }
        }

        // ハッシュテーブル ADD type Int
        public void HTableAddInt(string key, int dat)
        {
            this.addtype = 1;

            // As in HTableAdd, an existing key keeps its old value and the new one is dropped.
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 2);
            if (pos == -1)
            {
                HTableInt mdat = new HTableInt(key, dat);
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableInt mdat = new HTableInt(key, dat);
                this.hsidx.Insert(spos, mdat);
            }
        }

        // ハッシュテーブル ADD type none
        public void HTableAddNone(string key)
        {
            this.addtype = 2;

            // Stores only the key; adding a key that is already present does nothing.
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 3);
            if (pos == -1)
            {
                HTableNone mdat = new HTableNone(key);
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableNone mdat = new HTableNone(key);
                this.hsidx.Insert(spos, mdat);
            }
        }

        // ハッシュテーブル ADD type Object 単数
        public void HTableAddObject(string key, Object dat)
        {
            this.addtype = 3;
            this.type = 1;

            // Unlike the plain adds, an existing key is not skipped: dat is appended to its objs
            // list, so one key collects every object added under it, duplicates included.
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 1);
            if (pos == -1)
            {
                HTableObj mdat = new HTableObj(key, dat);
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableObj mdat = new HTableObj(key, dat);
                this.hsidx.Insert(spos, mdat);
            }
            else
            {
                HTableObj mdat = (HTableObj)hsidx[pos];
                mdat.objs.Add(dat);
            }
        }

        // ハッシュテーブル ADD type Object 単数  ［バイト型版］
        public void HTableAddObject(byte[] key, Object dat)
        {
            this.addtype = 3;
            this.type = 1;

            // Byte keys go to the byte[] overload of GetHsKeyNo and are stored as HTableByteObj;
            // that search casts every probed entry to HTableByteObj, so this overload works on
            // tables holding only byte-keyed entries.
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 1);
            if (pos == -1)
            {
                HTableByteObj mdat = new HTableByteObj(key, dat);
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableByteObj mdat = new HTableByteObj(key, dat);
                this.hsidx.Insert(spos, mdat);
            }
            else
            {
                HTableByteObj mdat = (HTableByteObj)hsidx[pos];
                mdat.objs.Add(dat);
            }
        }

        // ハッシュテーブル ADD type Array 複数
        public void HTableAddArray(string key, Object dat)
        {
            this.addtype = 4;
            this.type = 1;

            int spos = -2;

            // dat must be an ArrayList of ints. Each one is merged into the entry's objs through
            // m_mpa.AddMPosArray, for a new entry and for an existing key alike.
            int pos = GetHsKeyNo(key, ref spos, 1);
            if (pos == -1)
            {
                HTableObj mdat = new HTableObj();
                mdat.key = key;
                int i;
                ArrayList dats = (ArrayList)dat;
                for (i = 0; i < dats.Count; i++)
                {
                    m_mpa.AddMPosArray(mdat.objs, (int)dats[i]);
                }
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableObj mdat = new HTableObj();
                mdat.key = key;
                int i;
                ArrayList dats = (ArrayList)dat;
                for (i = 0; i < dats.Count; i++)
                {
                    m_mpa.AddMPosArray(mdat.objs, (int)dats[i]);
                }
                this.hsidx.Insert(spos, mdat);
            }
            else
            {
                HTableObj mdat = (HTableObj)hsidx[pos];
                int i;
                ArrayList dats = (ArrayList)dat;
                for (i = 0; i < dats.Count; i++)
                {
                    m_mpa.AddMPosArray(mdat.objs, (int)dats[i]);
                }
            }
        }

        // ハッシュテーブル ADD type Array 複数
        public void HTableAddObjects(string key, ArrayList dats)
        {
            this.addtype = 5;
            this.type = 1;

            int spos = -2;

            // A new entry gets its own copy of the dats list; for an existing key, the elements of
            // dats are appended in order to its objs.
            int pos = GetHsKeyNo(key, ref spos, 1);
            if (pos == -1)
            {
                HTableObj mdat = new HTableObj(key, dats);
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableObj mdat = new HTableObj(key, dats);
                this.hsidx.Insert(spos, mdat);
            }
            else
            {
                HTableObj mdat = (HTableObj)hsidx[pos];
                int i;
                for (i = 0; i < dats.Count; i++)
                {
                    Object o = (Object)dats[i];
                    mdat.objs.Add(o);
                }
            }
        }

        // ハッシュテーブル ADD type Array 複数
        public void HTableAddByte(string key, byte[] map)
        {
            this.addtype = 6;

            int spos = -2;

            // Stores the map array itself, not a copy; a key that already exists keeps its old
            // map.
            int pos = GetHsKeyNo(key, ref spos, 4);
            if (pos == -1)
            {
                HTableByte mdat = new HTableByte(key, map);
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableByte mdat = new HTableByte(key, map);
                this.hsidx.Insert(spos, mdat);
            }
        }

        // int 版
        public void HTableAddNumObject(int key, Object dat)
        {
            this.addtype = 7;
            this.type = 1;

            int spos = -2;
            // int keys go through GetHsNumNo into HTableNum entries; an existing key collects dat
            // in its objs, as HTableAddObject does.
            int pos = GetHsNumNo(key, ref spos);
            if (pos == -1)
            {
                HTableNum mdat = new HTableNum(key, dat);
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableNum mdat = new HTableNum(key, dat);
                this.hsidx.Insert(spos, mdat);
            }
            else
            {
                HTableNum mdat = (HTableNum)hsidx[pos];
                mdat.objs.Add(dat);
            }
        }

        // MPosArray 版
        public void HTableAddMPosArray(string key, int dat)
        {
            this.addtype = 8;
            this.type = 1;

            int spos = -2;
            // A new key starts its list with the value StringUtil.MakeBEPos builds from dat, while
            // an existing key merges dat in through m_mpa.AddMPosArray. Kensaku reads these lists
            // as runs when addtype is 8.
            int pos = GetHsKeyNo(key, ref spos, 1);
            if (pos == -1)
            {
                HTableObj mdat = new HTableObj();
                mdat.key = key;
                mdat.objs.Add(StringUtil.MakeBEPos(dat));
                this.hsidx.Add(mdat);
            }
            else if (pos == -2)
            {
                HTableObj mdat = new HTableObj();
                mdat.key = key;
                mdat.objs.Add(StringUtil.MakeBEPos(dat));
                this.hsidx.Insert(spos, mdat);
            }
            else
            {
                HTableObj mdat = (HTableObj)hsidx[pos];
                m_mpa.AddMPosArray(mdat.objs, dat);
            }
        }

        // 削除 addtype == 3
        public void HTableDeleteObject(Object dat)
        {
            int i;

            // Searches every entry in key order, each cast to HTableObj, and removes dat only from
            // the first entry whose objs contain it. If dat was that entry's only object, the
            // whole entry goes, so no key is left with an empty list. IndexOf compares with
            // Equals, so boxed ints match by value.
            for (i = 0; i < this.hsidx.Count; i++)
            {
                HTableObj mhs = (HTableObj)this.hsidx[i];
                int j = mhs.objs.IndexOf((Object)dat);
                if (j > -1)
                {
                    if (mhs.objs.Count == 1)
                    {
                        hsidx.RemoveAt(i);
                    }
                    else
                    {
                        mhs.objs.RemoveAt(j);
                    }
                    return;
                }
            }
        }

        // 指定キー削除 addtype == 3
        public void HTableDeleteObject(string key, Object dat)
        {
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 1);

            // Only the entry for key is touched; a missing key, or an object not in its list,
            // leaves the table unchanged.
            if (pos > -1)
            {
                HTableObj mhs = (HTableObj)this.hsidx[pos];
                int j = mhs.objs.IndexOf(dat);
                if (j > -1)
                {
                    if (mhs.objs.Count == 1)
                    {
                        hsidx.RemoveAt(pos);
                    }
                    else
                    {
                        mhs.objs.RemoveAt(j);
                    }
                }
            }
        }

        // MPosArray 指定キー削除
        public void HTableDeleteMPosArray(string key, int dat)
        {
            int spos = -2;
            int pos = GetHsKeyNo(key, ref spos, 1);

            if (pos > -1)
            {
                HTableObj mhs = (HTableObj)this.hsidx[pos];
                MPosArray mpa = new MPosArray();

                // Removes dat from the entry's run list; if that empties the list, the entry
                // itself is dropped, so the key disappears once it has no positions left.
                mpa.DeleteMPosArray(mhs.objs, dat);
                if (mhs.objs.Count == 0)
                {
                    hsidx.RemoveAt(pos);
                }
            }
        }

        // 更新 addtype == 3
        public void HTableUpdateObject(string key, Object dat)
        {
            int i;

            // Moves dat to key. It is taken out of the first entry that holds it, dropping that
            // entry if dat was its only object, and then added under key by HTableAddObject, which
            // also sets addtype to 3. If no entry holds dat, nothing is added. When the old and
            // new key are the same, dat ends up appended at the end of that key's list.
            for (i = 0; i < this.hsidx.Count; i++)
            {
                HTableObj mhs = (HTableObj)this.hsidx[i];
                int j = mhs.objs.IndexOf(dat);
                if (j > -1)
                {
                    if (mhs.objs.Count == 1)
                    {
                        hsidx.RemoveAt(i);
                    }
                    else
                    {
                        mhs.objs.RemoveAt(j);
                    }
                    this.HTableAddObject(key, dat);
                    return;
                }
            }
        }

        // キー名を更新 addtype==3
        public void HTableUpdateKey(string val, int no)
        {
            int i;

            // Same move as HTableUpdateObject for an int: IndexOf boxes no and matches stored
            // boxed ints by value. For example, moving 7 to val "b" takes 7 out of its current
            // key, dropping that key if 7 was alone, and appends it under "b".
            for (i = 0; i < this.hsidx.Count; i++)
            {
                HTableObj mhs = (HTableObj)this.hsidx[i];
                int j = mhs.objs.IndexOf(no);
                if (j > -1)
                {
                    if (mhs.objs.Count == 1)
                    {
                        hsidx.RemoveAt(i);
                    }
                    else
                    {
                        mhs.objs.RemoveAt(j);
                    }
                    this.HTableAddObject(val, no);
                    return;
                }
            }
        }

        // ワイルドサーチマッチ関数呼び出し
        public int RegCmp(string ws, string ds)
        {
            // Wildcard comparison of the pattern ws against the key ds; every caller in this class
            // treats a result of 0 as a match.
            int i = reg.miRegcmp(ws, ds);

            return i;
        }

        // バーチカル文字列参照配列をmpos配列に
        public HTableObj ConvertMPosArrayObj(HTableObj hobj)
        {
            // Builds a new entry with the same key from one whose objs hold plain boxed ints,
            // merging each into run form through m_mpa.AddMPosArray; hobj itself is not modified,
            // and any element that is not a boxed int makes the cast throw.
            HTableObj rt = new HTableObj();

            rt.key = hobj.key;

            for (int i = 0; i < hobj.objs.Count; i++)
            {
                m_mpa.AddMPosArray(rt.objs, (int)hobj.objs[i]);
            }

            return rt;
        }

        /**************************************************************************/
        /*!^ハッシュテーブルスタック型
        */
        public class HSTableRec
        {
            /// <summary>
            /// Entry read by GetHsKeyDataIn, where key is looked for as a substring of the query
            /// and dat is returned. The string constructor leaves objs null; the object constructor
            /// leaves dat null and starts objs with one element.
            /// </summary>
            public string key;
            public string dat;
            public ArrayList objs;

            public HSTableRec(string lkey, String ldat)
            {
                key = lkey;
                dat = ldat;
                objs = null;
            }

            public HSTableRec(string lkey, object obj)
            {
                key = lkey;
                dat = null;
                objs = new ArrayList();
                objs.Add(obj);
            }
        }

        //***************************************************
        // *hsidx には文字列を使うこと
        public class HTableDat
        {
            /// <summary>
            /// Entry made by HTableAdd; GetHsKeyNo reads it with flg 0.
            /// </summary>
            public string key;
            public String dat;

            public HTableDat(string lkey, string ldat)
            {
                key = lkey;
                dat = ldat;
            }

            public HTableDat Clone()
            {
                HTableDat o = new HTableDat(this.key, this.dat);
                return o;
            }
        }

        //***************************************************
        // *hsidx には文字列を使うこと
        public class HTableByte
        {
            public string key;
            public byte[] map;
            public HTableByte(string lkey, byte[] lmap)
            {
                key = lkey;
                map = lmap;
            }

            public HTableByte Clone()
            {
                // The copy shares the same map array, so writing into one entry's map also changes
                // the other's.
                HTableByte o = new HTableByte(this.key, this.map);
                return o;
            }
        }

        //***************************************************
        // *hsidx には文字列を使うこと
        public class HTableInt
        {
            /// <summary>
            /// Entry made by HTableAddInt; GetHsKeyNo reads it with flg 2.
            /// </summary>
            public string key;
            public int dat;

            public HTableInt(string lkey, int ldat)
            {
                key = lkey;
                dat = ldat;
            }
        }

        //***************************************************
        // *hsidx には文字列を使うこと
        public class HTableNone
        {
            /// <summary>
            /// Key-only entry made by HTableAddNone; GetHsKeyNo reads it with flg 3.
            /// </summary>
            public string key;

            public HTableNone(string lkey)
            {
                key = lkey;
            }
        }

        //***************************************************
        // *hsidx には文字列を使うこと
        public class HTableObj
        {
            /// <summary>
            /// Entry for the object, array and run adds, read with flg 1; every constructor creates
            /// objs, which holds all values stored under key.
            /// </summary>
            public string key;
            public ArrayList objs;

            public HTableObj()
            {
                key = "";
                objs = new ArrayList();
            }

            public HTableObj(string lkey, object obj)
            {
                key = lkey;
                objs = new ArrayList();
                objs.Add(obj);
            }

            /// <summary>
            /// Copies the elements of lobjs into a fresh list, so later changes to lobjs do not
            /// reach the entry; the elements themselves are shared.
            /// </summary>
            public HTableObj(string lkey, ArrayList lobjs)
            {
                key = lkey;
                objs = new ArrayList();
                for (int i = 0; i < lobjs.Count; i++)
                {
                    Object o = lobjs[i];
                    objs.Add(o);
                }
            }

            public HTableObj Clone()
            {
                // Shallow copy: a new objs list holding the same element references, so int[] runs
                // are shared between the original and the copy.
                HTableObj nobj = new HTableObj();

                nobj.key = this.key;
                for (int i = 0; i < this.objs.Count; i++)
                {
                    Object o = this.objs[i];
                    nobj.objs.Add(o);
                }

                return nobj;
            }
        }

        //***************************************************
        // *hsidx には バイト配列を使うこと
        public class HTableByteObj
        {
            /// <summary>
            /// Entry for the byte-key overload of HTableAddObject; the key array is stored as
            /// given, not copied.
            /// </summary>
            public byte[] key = null;
            public ArrayList objs;

            public HTableByteObj()
            {
                key = null;
                objs = new ArrayList();
            }

            public HTableByteObj(byte[] lkey, object obj)
            {
                key = lkey;
                objs = new ArrayList();
                objs.Add(obj);
            }

            public HTableByteObj(byte[] lkey, ArrayList lobjs)
            {
                key = lkey;
                objs = new ArrayList();
                for (int i = 0; i < lobjs.Count; i++)
                {
                    Object o = lobjs[i];
                    objs.Add(o);
                }
            }

            public HTableByteObj Clone()
            {
                HTableByteObj nobj = new HTableByteObj();

                // The copy shares the key array and the element references but has its own objs
                // list.
                nobj.key = this.key;
                for (int i = 0; i < this.objs.Count; i++)
                {
                    Object o = this.objs[i];
                    nobj.objs.Add(o);
                }

                return nobj;
            }
        }

        //***************************************************
        // *hsidx には int を使うこと
        public class HTableNum
        {
            /// <summary>
            /// Entry made by HTableAddNumObject, ordered by its int key through GetHsNumNo.
            /// </summary>
            public int key;
            public ArrayList objs;

            public HTableNum(int lkey, object obj)
            {
                key = lkey;
                objs = new ArrayList();
                objs.Add(obj);
            }
        }
    }
}
