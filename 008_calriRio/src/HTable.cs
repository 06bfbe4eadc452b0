/*
 * Keeps keyed records in the list hsidx in ascending key order and serves as a lookup table over
 * them. Each Add method finds the key's slot with GetHsKeyNo or GetHsNumNo: a binary search that
 * narrows to a window of under 64 entries, then a linear scan. A new key is appended when it sorts
 * after every entry and otherwise inserted before the first larger key; an existing key is either
 * left alone or has objects merged into its list. Keys compare with string.CompareTo, or, when an
 * encoding name was given, as that encoding's bytes through ByteFunc.Compare. The flg value picks
 * the record class to cast, so one table must be filled and searched through a single record kind.
 * Patterns with * or ? are narrowed by GetStartEndPos to keys sharing the literal prefix, and each
 * candidate is then tested with Regcmp.
 */
using System;
using System.Text;


using System.Security;
using Microsoft.Win32;

using System.Collections;

using Microsoft.VisualBasic;

using quaneTro;

namespace calriRio
{
    public class HTable
    {
        /// <summary>
        /// Selectors for GetKeyValue: MAX reads the last, largest key and MIN the first, smallest
        /// key.
        /// </summary>
        public static int MAX = 0;
        public static int MIN = 1;

        // ハッシュテーブル要素のクラス
        public class HTableDat
        {
            public string key = "";     // 重複なし
            public string dat = "";

            public HTableDat(string lkey, string ldat)
            {
                key = lkey;
                dat = ldat;
            }

            /// <summary>
            /// Builds a new record with the same key and data strings.
            /// </summary>
            public HTableDat Clone()
            {
                HTableDat hrec = new HTableDat(key,dat);

                return hrec;
            }

        }

        // ハッシュテーブル要素のクラス
        public class HTableByte
        {
            public string key = "";     // 重複なし
            /// <summary>
            /// The byte array is held by reference. Clone passes the same array to the copy, so
            /// both records see changes to its bytes.
            /// </summary>
            public byte[] map;

            public HTableByte(string lkey, byte[] lmap)
            {
                key = lkey;
                map = lmap;
            }

            public HTableByte Clone()
            {
                HTableByte hrec = new HTableByte(key, map);

                return hrec;
            }

        }
        // ハッシュテーブル要素のクラス
        public class HTableInt
        {
            public string key = "";     // 重複なし
            /// <summary>
            /// GetHsKeyInt also returns -1 when a key is missing, so a stored -1 looks the same to
            /// its caller.
            /// </summary>
            public int dat = -1;

            public HTableInt(string lkey, int ldat)
            {
                key = lkey;
                dat = ldat;
            }
        }

        public class HTableNone
        {
            public string key = "";     // 重複なし

            public HTableNone(string lkey)
            {
                key = lkey;
            }
        }

        /// <summary>
        /// Record read by GetHsKeyDataIn. The object constructor leaves dat null and starts objs
        /// with one element.
        /// </summary>
        public class HSTableRec
        {
            public string key = "";     // 重複なし
            public string dat = "";
            public ArrayList objs = null;

            public HSTableRec(string lkey, string ldat)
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

        /// <summary>
        /// One key with a list of objects. Adding to an existing key appends to objs, so one key
        /// can carry many objects.
        /// </summary>
        public class HTableObj
        {
            public string key = "";     // 重複あり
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
            /// Copies the elements into a new list, so later changes to lobjs don't reach this
            /// record.
            /// </summary>
            public HTableObj(string lkey, ArrayList lobjs)
            {
                Object obj;
                key = lkey;
                objs = new ArrayList();
                for (int i = 0; i < lobjs.Count; i++)
                {
                    obj = lobjs[i];
                    objs.Add(obj);
                }
            }

            /// <summary>
            /// The copy gets its own list holding the same element references.
            /// </summary>
            public HTableObj Clone()
            {
                Object obj;
                HTableObj hrec = new HTableObj();

                hrec.key = key;
                for (int i = 0; i < objs.Count; i++)
                {
                    obj = objs[i];
                    hrec.objs.Add(obj);
                }

                return hrec;
            }

        }

        /// <summary>
        /// Record with an integer key, searched by GetHsNumNo and filled by HTableAddNumObject.
        /// </summary>
        public class HTableNum
        {
            public int key = -1;     // 重複あり
            public ArrayList objs;

            public HTableNum(int lkey, object obj)
            {
                key = lkey;
                objs = new ArrayList();
                objs.Add(obj);
            }

        }
        /// <summary>
        /// Sorted entries. Every search depends on the ascending order the Add methods keep, so
        /// adding to this list directly breaks lookups.
        /// </summary>
        public ArrayList hsidx;           // キー又はハッシュテーブル要素格納
        /// <summary>
        /// HTableAddArray, HTableAddMPosArray and ConvertMPosArrayObj add integers to a record's
        /// list through its AddMPosArray.
        /// </summary>
        public MPosArray m_mpa = new MPosArray();   //MposArray 変換要素
        // 部分一致等の文字列正規表現コンパを行う
        Regcmp reg = new Regcmp();
        /// <summary>
        /// Fallback value returned by GetHsKeyDataIn when no key matches. HTableAdd sets it for the
        /// key "!etc".
        /// </summary>
        public string etc;
        /// <summary>
        /// The object adders set this to 1. GetStartEndPos uses its own local type instead.
        /// </summary>
        public int type; // 0 : string , 1 : class , 2 :integer
        /// <summary>
        /// Records which Add method ran last, from 0 to 8 below. Kensaku does an exact lookup only
        /// when it is 3.
        /// </summary>
        public int addtype; // 0 : string 1 : int 2 : NONE 3 : object
        public string kname;
        /// <summary>
        /// When set, keys are compared as encoded byte arrays instead of as strings.
        /// </summary>
        public System.Text.Encoding m_enc = null;


        public HTable()
        {
            m_enc = null;
            hsidx = new ArrayList();
            etc = "";
            type = 0;
            kname = "";
        }

        /// <summary>
        /// Encoding.GetEncoding throws when the name is unknown.
        /// </summary>
        public HTable(string ename)
        {
            m_enc = System.Text.Encoding.GetEncoding(ename);
            hsidx = new System.Collections.ArrayList();
            etc = "";
            type = 0;
            kname = "";
        }

        #region clone処理
        /// <summary>
        /// Copies the settings and the entries. HTableObj, HTableDat and HTableByte entries are
        /// cloned (a HTableByte copy still shares its byte array), and other kinds are shared as
        /// the same instance. The copy gets new m_mpa and reg objects.
        /// </summary>
        public HTable Clone()
        {
            HTableObj obj;
            HTable hdat = new HTable();

            hdat.etc = etc;
            hdat.type = type;
            hdat.kname = kname;
            hdat.addtype = addtype;
            hdat.m_enc = m_enc;

            for (int i = 0; i < hsidx.Count; i++)
            {
                obj = hsidx[i] as HTableObj;
                if (obj != null)
                    hdat.hsidx.Add(obj.Clone());
                else if (hsidx[i] is HTableDat)
                    hdat.hsidx.Add(((HTableDat)hsidx[i]).Clone());
                else if (hsidx[i] is HTableByte)
                    hdat.hsidx.Add(((HTableByte)hsidx[i]).Clone());
                else
                    hdat.hsidx.Add(hsidx[i]);
            }

            return hdat;
        }
        #endregion

        #region close
        /// <summary>
        /// Empties the entries but keeps etc, the encoding and the type fields.
        /// </summary>
        public void Close()
        {
               hsidx.Clear();
        }
        #endregion

        #region キー値をハッシュ要素から取得する処理
        /// <summary>
        /// Expects a non-empty table of HTableObj entries. Since the list is sorted, the last entry
        /// holds the largest key; any other flg returns null.
        /// </summary>
        public string GetKeyValue(int flg)
        {
            string ret = null;

            if (flg == HTable.MAX)
            {
                HTableObj rec = (HTableObj)hsidx[hsidx.Count-1];
                ret = rec.key;
            }
            else if (flg == HTable.MIN)
            { 
                HTableObj rec = (HTableObj)hsidx[0];
                ret = rec.key;
            }
            return ret ;
        }
        #endregion

        #region HSテーブルのキー(DATA) 検索処理
        /// <summary>
        /// Returns the data of an exact HTableDat key, or null when the key is missing.
        /// </summary>
        public string GetHsKeyData(string key)
        {
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 0);

            if (ret > -1)
            {
                HTableDat rec = (HTableDat)hsidx[ret];
                return rec.dat;
            }
            return null;
        }
        #endregion

        #region HSテーブルのキー(INT) 検索処理
        /// <summary>
        /// Returns the int of an exact HTableInt key, or -1 when the key is missing.
        /// </summary>
        public int GetHsKeyInt(string key)
        {
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 2);

            if (ret > -1)
            {
                HTableInt rec = (HTableInt)hsidx[ret];
                return rec.dat;
            }
            return -1;
        }
        #endregion

        #region HSテーブルのキー(None) 検索処理
        public void GetHsKeyNone(string key)
        {
        }
        #endregion

        #region HSテーブルのキー(Obj) 検索処理
        /// <summary>
        /// Returns the record's own list, not a copy, so a caller changing it changes the table. A
        /// missing key gives null.
        /// </summary>
        public ArrayList GetHsKeyObject(string key)
        {
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 1);

            if (ret > -1)
            {
                HTableObj rec = (HTableObj)hsidx[ret];
                return rec.objs;
            }
            return null;
        }
        #endregion

        #region HSテーブルのキー(byte) 検索処理
        /// <summary>
        /// Returns the stored array reference for an exact HTableByte key, or null.
        /// </summary>
        public byte[] GetHsKeyByte(string key)
        {
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 4);

            if (ret > -1)
            {
                // テーブルを取得する
                HTableByte rec = (HTableByte)hsidx[ret];
                return rec.map;
            }
            return null;
        }
        #endregion

        #region キーの文字列のサブストリング取得
        /// <summary>
        /// Cuts a key to its first len characters so only the prefix is compared. "abcdef" with 3
        /// gives "abc", and shorter keys come back unchanged.
        /// </summary>
        public string HtSubString(string key, int len)
        {
            string dst = key;

            if (key.Length > len)
            {
                dst = key.Substring(0, len);
            }

            return dst;
        }
        #endregion

        #region HSテーブルのキー(Obj) 検索処理
        /// <summary>
        /// Without wildcards the result comes from GetHsKeyObject, and only when addtype is 3;
        /// otherwise the empty list is returned. A missing key gives null. With wildcards every
        /// entry is tested through RegCmp, and the objects of each matching key are gathered.
        /// IndexOf skips an object already collected from another key.
        /// </summary>
        public ArrayList Kensaku(string moji)
        {
            ArrayList aretobj = new ArrayList();
            //wild card
            char[] sep = "*?".ToCharArray();

            int cl = moji.IndexOfAny(sep);
            if (cl == -1)
            {
                if (this.addtype == 3)
                {
                    aretobj = GetHsKeyObject(moji);
                }
            }
            else
            {
                for (int i = 0; i < hsidx.Count; i++)
                {
                    HTableObj hrec = (HTableObj)hsidx[i];
                    if (RegCmp(moji, hrec.key) == 0)
                    {
                        for (int k = 0; k < hrec.objs.Count; k++)
                        {
                            if (aretobj.IndexOf(hrec.objs[k]) == -1)
                            {
                                aretobj.Add(hrec.objs[k]);
                            }
                        }
                    }
                }
            }

            return aretobj;
        }
        #endregion

        /// <summary>
        /// Callers pass patterns containing * or ?, and s is the literal text before the first one.
        /// A pattern that starts with a wildcard covers the whole table. Otherwise the binary
        /// search compares key prefixes of s.Length characters until one equals s or the window is
        /// under 64 entries. The scan then sets spos to the first key starting with s and epos to
        /// one past the last. With no such key spos keeps the caller's -1, which callers test. On
        /// an empty table spos and epos are left untouched.
        /// </summary>
        public void GetStartEndPos(string dat, ref int spos, ref int epos)
        {
            int i, j;
            // The local type is fixed at 1, so entries are read as HTableObj records.
            int type = 1;
            if (hsidx.Count == 0)
            {
                return;
            }

            int idx = dat.IndexOfAny("*?".ToCharArray());

            if (idx == 0)
            {
                spos = 0;
                epos = hsidx.Count;
                return;
            }

            string s = dat.Substring(0, idx);
            string buf = "";

            int st = 0;
            int ed = hsidx.Count - 1;
            int mid;
            int stat;


            stat = 0;


            while (stat == 0)
            {
                if (ed - st < 64)
                {
                    stat = 1;
                    break;
                }
                // With st=0 and ed=200, mid is 100. A larger prefix sets ed=100 and a smaller one
                // sets st=100, so mid stays inside the window.
                mid = st + (ed - st) / 2;

                buf = "";
                if (type == 0)
                {
                    HTableDat hrec = (HTableDat)hsidx[mid];

                    buf = HtSubString(hrec.key, s.Length);
                }
                else if (type == 1)
                {
                    HTableObj hrec = (HTableObj)hsidx[mid];

                    buf = HtSubString(hrec.key, s.Length);
                }
                else if (type == 2)
                {
                    HTableInt hrec = (HTableInt)hsidx[mid];

                    buf = HtSubString(hrec.key, s.Length);
                }
                else if (type == 3)
                {
                    HTableNone hrec = (HTableNone)hsidx[mid];

                    buf = HtSubString(hrec.key, s.Length);
                }

                j = buf.CompareTo(s);

                if (j == 0)
                {
                    stat = 1;
                    break;
                }
                else if (j > 0)
                {
                    ed = mid;
                }
                else
                {
                    st = mid;
                }
            }

            // epos starts at the window's end and is moved below to one past the last key that
            // starts with s.
            epos = ed + 1;

            #region 検索
            for (i = st; i < ed + 1; i++)
            {
                buf = "";
                if (type == 0)
                {
                    HTableDat hrec = (HTableDat)hsidx[i];

                    buf = hrec.key;
                }
                else if (type == 1)
                {
                    HTableObj hrec = (HTableObj)hsidx[i];

                    buf = hrec.key;
                }
                else if (type == 2)
                {
                    HTableInt hrec = (HTableInt)hsidx[i];

                    buf = hrec.key;
                }
                else if (type == 2)
                {
                    HTableNone hrec = (HTableNone)hsidx[i];

                    buf = hrec.key;
                }
                // IndexOf returning 0 means the key starts with s. Because the keys are sorted,
                // matches form one contiguous stretch.
                j = buf.IndexOf(s);

                if (j == 0)
                {
                    if (spos == -1)
                    {
                        spos = i;
                    }
                    epos = i + 1;
                }
            }
            #endregion

        }
        #region データハッシュテーブルの検索 
        /// <summary>
        /// Returns one {key, ""} pair for each key the pattern matches, not the stored objects, or
        /// null when nothing matches. For a plain key, the GetHsKeyObject result only shows that
        /// the key exists and is then replaced by a single pair.
        /// </summary>
        public ArrayList KensakuKeyData(string key)
        {
            ArrayList rets = null;

            //*や?が含まれているかどうかチェック
            if (key.IndexOfAny("*?".ToCharArray()) > -1)
            {
                int spos = -1;
                int epos = -1;
                // wild cardのsposとeposを設定する
                GetStartEndPos(key, ref spos, ref epos);
                if (spos > -1 && epos > -1)
                {
                    for (int i = spos; i < epos;i++)
                    {
                        HTableObj hrec = (HTableObj)hsidx[i];
                        if (RegCmp(key, hrec.key) == 0)
                        {
                            if (rets == null)
                            {
                                rets = new ArrayList();
                            }
                            //where句はつけない(hrec.objのため)
                            string[] where = { hrec.key, "" };
                            rets.Add(where);
                        }
                    }
                }
            }
            else
            {
                rets = GetHsKeyObject(key);
                if (rets != null)
                {
                    rets = new ArrayList();
                    //where句はつけない(hrec.objのため)
                    string[] where = { key, "" };
                    rets.Add(where);
                }
            }

            return rets;
        }
        #endregion

        #region HSテーブルのキーオブジェクトの検索処理
        /// <summary>
        /// With wildcards, the objects of every matching key are flattened into one new list, or
        /// null if none match. A plain key returns that record's own list.
        /// </summary>
        public ArrayList KensakuObject(string key)
        {
            ArrayList rets = null;

            //*や?が含まれているかどうかチェック
            if (key.IndexOfAny("*?".ToCharArray()) > -1)
            {
                int spos = -1;
                int epos = -1;
                // wild cardのsposとeposを設定する
                GetStartEndPos(key, ref spos, ref epos);
                if (spos > -1 && epos > -1)
                {
                    for (int i = spos; i < epos; i++)
                    {
                        HTableObj hrec = (HTableObj)hsidx[i];
                        if (RegCmp(key, hrec.key) == 0)
                        {
                            if (hrec.objs != null)
                            {
                                for (int j = 0; j < hrec.objs.Count; j++)
                                {
                                    if (rets == null)
                                    {
                                        rets = new ArrayList();
                                    }
                                    rets.Add(hrec.objs[j]);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                rets = GetHsKeyObject(key);
            }

            return rets;
        }
        #endregion

        #region HSテーブルのキーMposArrayの検索処理
        /// <summary>
        /// Returns one element per matching key, each being that key's whole object list. A plain
        /// key gives a one-element list, or null when it is missing.
        /// </summary>
        public ArrayList KensakuMPosArray(string key)
        {
            ArrayList rets = null;

            //*や?が含まれているかどうかチェック
            if (key.IndexOfAny("*?".ToCharArray()) > -1)
            {
                int spos = -1;
                int epos = -1;
                // wild cardのsposとeposを設定する
                GetStartEndPos(key, ref spos, ref epos);
                if (spos > -1 && epos > -1)
                {
                    for (int i = spos; i < epos; i++)
                    {
                        HTableObj hrec = (HTableObj)hsidx[i];
                        if (RegCmp(key, hrec.key) == 0)
                        {
                            if (hrec.objs != null)
                            {
                                if (rets == null)
                                {
                                    rets = new ArrayList();
                                }
                                rets.Add(hrec.objs);
                            }
                        }
                    }
                }
            }
            else
            {
                ArrayList lrets = GetHsKeyObject(key);
                if (lrets != null)
                {
                    rets = new ArrayList();
                    rets.Add(lrets);
                }
            }

            return rets;
        }
        #endregion

        #region HSテーブルのキー(Obj) 検索処理
        /// <summary>
        /// Returns the object list for an exact integer key, or null when it is missing.
        /// </summary>
        public ArrayList GetHsNumObject(int key)
        {
            int no = -2;
            int ret = GetHsNumNo(key, ref no);

            if (ret > -1)
            {
                HTableNum rec = (HTableNum)hsidx[ret];
                return rec.objs;
            }
            return null;
        }
        #endregion

        #region ハッシュテーブル要素から本キーを検索しデータ取得
        /// <summary>
        /// Linear scan that returns dat of the first entry whose key occurs anywhere inside the
        /// given string. With entries "ab" and "x", the string "zabz" gives the data of "ab".
        /// Entries must be HSTableRec, and etc is returned when none match.
        /// </summary>
        public string GetHsKeyDataIn(string key)
        {
            for (int i = 0; i < hsidx.Count; i++)
            {
                HSTableRec hrec = (HSTableRec)hsidx[i];

                if (key.IndexOf(hrec.key) > -1)
                {
                    return hrec.dat;
                }
            }
            return etc;
        }
        #endregion

        #region HSテーブルのキー検索処理(エスケープシーケンスや漢字の範囲検索に使う)
        /// <summary>
        /// Returns the index of an exact match, with no set to the same index. It returns -2 when a
        /// larger key is met first, with no set to that key's index as the insertion point. It
        /// returns -1 when the table is empty or all keys in the final window are smaller. With
        /// keys "b" and "d", searching "c" gives no=1 and -2, and searching "e" gives -1, so the
        /// Add methods append. flg picks the class: 0 HTableDat, 1 HTableObj, 2 HTableInt, 3
        /// HTableNone, 4 HTableByte.
        /// </summary>
        public int GetHsKeyNo(string dat, ref int no, int flg)
        {
            int st = 0;
            int ed, j, i;

            string obj = "";
            byte[] dstbuf = null;

            // エンコーディングを使う場合は、バイト配列にエンコードして、
            // オブジェクトと比較する
            if (m_enc != null)
            {
                // The search key is encoded once here and compared against each entry's encoded
                // key.
                dstbuf = m_enc.GetBytes(dat);
            }
            // 最初に本キーを探す
            st = 0;

            if (hsidx.Count == 0)
            {
                return -1;
            }

            ed = hsidx.Count - 1;

            int stat, mid;
            stat = 0;

            while (stat == 0)
            {
                // Once fewer than 64 entries remain, the linear scan below takes over.
                if (ed - st < 64)
                {
                    stat = 1;
                    break;
                }
                mid = st + (ed - st) / 2;


                obj = "";
                if (flg == 0)
                {
                    HTableDat hrec = (HTableDat)hsidx[mid];
                    obj = hrec.key;

                }
                else if (flg == 1)
                {
                    HTableObj hrec = (HTableObj)hsidx[mid];
                    obj = hrec.key;
                }
                else if (flg == 2)
                {
                    HTableInt hrec = (HTableInt)hsidx[mid];
                    obj = hrec.key;
                }
                else if (flg == 3)
                {
                    HTableNone hrec = (HTableNone)hsidx[mid];
                    obj = hrec.key;
                }
                else if (flg == 4)
                {
                    HTableByte hrec = (HTableByte)hsidx[mid];
                    obj = hrec.key;
                }


                if (m_enc != null)
                {
                    byte[] buf1 = m_enc.GetBytes(obj);

                    // バイト配列で比較する 大きければ１ ０等しければ ０ 小さければ－１
                    j = ByteFunc.Compare(buf1, dstbuf);
                }
                else
                {
                    j = obj.CompareTo(dat);
                }

                if (j == 0)
                {
                    no = mid;
                    return mid;
                }
                else if (j > 0)
                {
                    // ed becomes mid rather than mid-1, so the candidate stays in the window; the
                    // loop still ends because the window shrinks below 64.
                    ed = mid;
                }
                else
                {
                    st = mid;
                }
            }

            // The scan stops at the first larger key, which only gives the right insertion point
            // because the entries are in ascending order.
            for (i = st; i < ed + 1; i++)
            {
                obj = "";
                if (flg == 0)
                {
                    HTableDat hrec = (HTableDat)hsidx[i];
                    obj = hrec.key;

                }
                else if (flg == 1)
                {
                    HTableObj hrec = (HTableObj)hsidx[i];
                    obj = hrec.key;
                }
                else if (flg == 2)
                {
                    HTableInt hrec = (HTableInt)hsidx[i];
                    obj = hrec.key;
                }
                else if (flg == 3)
                {
                    HTableNone hrec = (HTableNone)hsidx[i];
                    obj = hrec.key;
                }
                else if (flg == 4)
                {
                    HTableByte hrec = (HTableByte)hsidx[i];
                    obj = hrec.key;
                }

                if (m_enc != null)
                {
                    byte[] buf1 = m_enc.GetBytes(obj);
                    j = ByteFunc.Compare(buf1, dstbuf);
                }
                else
                {
                    j = obj.CompareTo(dat);
                }

                if (j == 0)
                {
                    no = i;
                    return i;
                }
                if (j > 0)
                {
                    no = i;
                    return -2;
                }
            }
            return -1;
        }
        #endregion

        #region HSテーブルのキー検索処理
        /// <summary>
        /// Follows the same contract as GetHsKeyNo, but compares the integer keys of HTableNum
        /// entries directly.
        /// </summary>
        public int GetHsNumNo(int dat, ref int no)
        {
            int st = 0;
            int ed, i;
            int mid, stat;

            stat = 0;

            if (hsidx.Count == 0)
            {
                return -1;
            }

            ed = hsidx.Count - 1;

            while (stat == 0)
            {
                if (ed - st < 64)
                {
                    stat = 1;
                    break;
                }
                mid = st + (ed - st) / 2;

                HTableNum hrec = (HTableNum)hsidx[mid];
                int ret = 0;
                if (hrec.key > dat)
                    ret = 1;
                else if (hrec.key < dat)
                    ret = -1;

                if (ret == 0)
                {
                    no = mid;
                    return mid;
                }
                if (ret > 0)
                {
                    ed = mid;
                }
                else
                {
                    st = mid;
                }
            }

            for (i = st; i < ed + 1; i++)
            {

                HTableNum hrec = (HTableNum)hsidx[i];
                int ret = 0;
                if (hrec.key > dat)
                    ret = 1;
                else if (hrec.key < dat)
                    ret = -1;

                if (ret == 0)
                {
                    no = i;
                    return i;
                }
                if (ret > 0)
                {
                    no = i;
                    return -2;
                }
            }
            return -1;
        }
        #endregion

        #region HSテーブルへのキー追加(データ型)
        /// <summary>
        /// The key "!etc" sets the fallback value instead of adding an entry. An existing key is
        /// left alone, so its first value is kept.
        /// </summary>
        public void HTableAdd(string key, string dat)
        {
            addtype = 0;
            if (key == "!etc")
            {
                this.etc = dat;
                return;
            }
            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 0);
            if (ret == -1)
            {
                HTableDat hrec = new HTableDat(key, dat);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableDat hrec = new HTableDat(key, dat);
                hsidx.Insert(no, hrec);
                return;
            }
            else
                return;
        }
        #endregion

        #region HSテーブルへのキー追加(int型)
        /// <summary>
        /// New keys are inserted in order, and an existing key keeps its first int.
        /// </summary>
        public void HTableAddInt(string key, int dat)
        {
            addtype = 1;
            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 2);
            if (ret == -1)
            {
                HTableInt hrec = new HTableInt(key, dat);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableInt hrec = new HTableInt(key, dat);
                hsidx.Insert(no, hrec);
                return;
            }
            else
                return;
        }
        #endregion

        #region HSテーブルへのキー追加(NONE)
        /// <summary>
        /// Stores the key alone. Adding an existing key changes nothing.
        /// </summary>
        public void HTableAddNone(string key)
        {
            addtype = 2;
            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 3);
            if (ret == -1)
            {
                HTableNone hrec = new HTableNone(key);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableNone hrec = new HTableNone(key);
                hsidx.Insert(no, hrec);
                return;
            }
            else
                return;
        }
        #endregion

        #region HSテーブルへのキー追加(Obj型)
        /// <summary>
        /// A new key gets a record holding dat, and an existing key has dat appended to its list.
        /// </summary>
        public void HTableAddObject(string key, Object dat)
        {
            addtype = 3;
            type = 1;

            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 1);
            if (ret == -1)
            {
                HTableObj hrec = new HTableObj(key, dat);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableObj hrec = new HTableObj(key, dat);
                hsidx.Insert(no, hrec);
                return;
            }
            else
            {
                // ハッシュテーブルに同一のキーがある場合のオブジェクト追加 0511
                HTableObj rec = (HTableObj)hsidx[ret];
                rec.objs.Add(dat);
                return;
            }
        }
        #endregion

        #region HSテーブルへのキー追加(配列)
        /// <summary>
        /// dat must be an ArrayList of boxed ints, or a cast throws. Each int goes into the
        /// record's list through m_mpa.AddMPosArray, for a new or an existing key alike.
        /// </summary>
        public void HTableAddArray(string key, Object dat)
        {
            addtype = 4;
            type = 1;

            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 1);
            if (ret == -1)
            {
                HTableObj hrec = new HTableObj();
                hrec.key = key;

                // 配列をキー項目として使用する

                // ArrayListでキャストする
                ArrayList lds = (ArrayList)dat;
                for (int i = 0; i < lds.Count; i++)
                {
                    m_mpa.AddMPosArray(hrec.objs, (int)lds[i]);
                }

                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableObj hrec = new HTableObj();
                hrec.key = key;

                // 配列をキー項目として使用する
                // ArrayListでキャストする
                ArrayList lds = (ArrayList)dat;
                for (int i = 0; i < lds.Count; i++)
                {
                    m_mpa.AddMPosArray(hrec.objs, (int)lds[i]);
                }

                hsidx.Insert(no, hrec);
                return;
            }
            else
            {
                // ハッシュテーブルに同一のキーがある場合のオブジェクト追加 0511
                HTableObj rec = (HTableObj)hsidx[ret];
                ArrayList lds = (ArrayList)dat;

                for (int i = 0; i < lds.Count; i++)
                {
                    m_mpa.AddMPosArray(rec.objs, (int)lds[i]);
                }

                return;
            }
        }
        #endregion

        #region HSテーブルへのキー追加(Obj型)
        /// <summary>
        /// A new key gets a copy of dats through the constructor, and an existing key has each
        /// element appended.
        /// </summary>
        public void HTableAddObjects(string key, ArrayList dats)
        {
            addtype = 5;
            type = 1;

            int i;
            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 1);
            if (ret == -1)
            {
                HTableObj hrec = new HTableObj(key, dats);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableObj hrec = new HTableObj(key, dats);
                hsidx.Insert(no, hrec);
                return;
            }
            else
            {
                HTableObj rec = (HTableObj)hsidx[ret];
                for (i = 0; i < dats.Count; i++)
                {
                    Object obj = dats[i];
                    rec.objs.Add(obj);
                }
                return;
            }
        }
        #endregion

        #region HSテーブルへのキー追加(byte配列型)
        /// <summary>
        /// Stores the array reference without copying it. An existing key keeps its first array.
        /// </summary>
        public void HTableAddByte(string key, byte[] map)
        {
            addtype = 6;
            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 4);
            if (ret == -1)
            {
                HTableByte hrec = new HTableByte(key, map);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableByte hrec = new HTableByte(key, map);
                hsidx.Insert(no, hrec);
                return;
            }
            else
                return;
        }
        #endregion

        #region HSテーブルへのキー追加(Obj型)
        /// <summary>
        /// Integer-keyed form of HTableAddObject. It works only on a table holding HTableNum
        /// entries, because GetHsNumNo casts every entry it reads.
        /// </summary>
        public void HTableAddNumObject(int key, Object dat)
        {
            addtype = 7;
            type = 1;
            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsNumNo(key, ref no);
            if (ret == -1)
            {
                HTableNum hrec = new HTableNum(key, dat);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableNum hrec = new HTableNum(key, dat);
                hsidx.Insert(no, hrec);
                return;
            }
            else
            {
                HTableNum rec = (HTableNum)hsidx[ret];
                rec.objs.Add(dat);
                return;
            }
        }
        #endregion


        #region HSテーブルへのキー追加(Obj型)
        // このメソッドは、MPosArrayのポインタredisidMpossを追加する
        public void HTableAddMPosArray(string key, int dat)
        {
            // Uses the same slot logic as HTableAddObject, but the int enters the list through
            // m_mpa.AddMPosArray rather than being added directly.
            addtype = 8;
            type = 1;

            // ハッシュテーブル要素検索
            int no = -2;
            int ret = GetHsKeyNo(key, ref no, 1);
            if (ret == -1)
            {
                HTableObj hrec = new HTableObj();
                hrec.key = key;
                m_mpa.AddMPosArray(hrec.objs, dat);
                hsidx.Add(hrec);
                return;
            }
            else if (ret == -2)
            {
                HTableObj hrec = new HTableObj();
                hrec.key = key;
                m_mpa.AddMPosArray(hrec.objs, dat);
                hsidx.Insert(no, hrec);
                return;
            }
            else
            {
                // ハッシュテーブルに同一のキーがある場合のオブジェクト追加 0511
                HTableObj rec = (HTableObj)hsidx[ret];
                m_mpa.AddMPosArray(rec.objs, dat);
                return;
            }
        }
        #endregion

        #region objectから本キーを検索し削除
        // HTableオブジェクトと該当オブジェクトが単品の場合、本体HTableオブジェクトを削除する。
        // オブジェクトが複数存在する場合は、オブジェクト別のみ削除する
        public void HTableDeleteObject(Object dat)
        {
            // ハッシュテーブル要素を検索
            for (int i = 0; i < hsidx.Count; i++)
            {
                // Linear scan that removes only the first occurrence it finds, matched through
                // IndexOf. An entry whose last object goes is removed whole, so no key is left
                // with an empty list.
                HTableObj hrec = (HTableObj)hsidx[i];
                // 当該オブジェクトの要素位置検索
                int no = hrec.objs.IndexOf(dat);
                if (no > -1)
                {
                    // 一致するオブジェクトが最終項目の場合の削除
                    if (hrec.objs.Count == 1)
                    {
                        hsidx.RemoveAt(i);
                        return;
                    }
                    else
                    {
                        hrec.objs.RemoveAt(no);
                        return;
                    }
                }
            }
        }
        #endregion

        #region キー検索によりobjectを削除
        // HTableオブジェクトと該当オブジェクトが単品の場合、本体HTableオブジェクトを削除する。
        // オブジェクトが複数存在する場合は、オブジェクト別のみ削除する
        public void HTableDeleteObject(string key, Object dat)
        {
            // 本HTableオブジェクトを単品で検索
            int no = -2;
            // Finds the key by binary search instead of scanning, then removes dat the same way as
            // the other overload.
            int titem = GetHsKeyNo(key, ref no, 1);
            if (titem > -1)
            {
                // HTableオブジェクトの検索結果
                HTableObj hrec = (HTableObj)hsidx[titem];
                // 当該オブジェクトの要素位置検索
                int obno = hrec.objs.IndexOf(dat);
                if (obno > -1)
                {
                    // 一致するオブジェクトが最終項目の場合の削除
                    if (hrec.objs.Count == 1)
                    {
                        hsidx.RemoveAt(titem);
                        return;
                    }
                    else
                    {
                        hrec.objs.RemoveAt(obno);
                        return;
                    }

                }
            }
        }
        #endregion

        #region 更新 HSテーブルから検索による削除。非同期に追加
        // 簡単な更新 キーから一意的に削除し、非同期に追加する
        public void HTableUpdateObject(string key, Object dat)
        {
            // ハッシュテーブル要素を検索
            for (int i = 0; i < hsidx.Count; i++)
            {
                // Moves the first found occurrence of dat to key by removing it and adding it
                // again; RemoveAt keeps the remaining order sorted. If no entry holds dat, nothing
                // is added.
                HTableObj hrec = (HTableObj)hsidx[i];
                // 当該オブジェクトの要素位置検索
                int no = hrec.objs.IndexOf(dat);
                if (no > -1)
                {
                    // 一致するオブジェクトが最終項目の場合の削除
                    if (hrec.objs.Count == 1)
                    {
                        hsidx.RemoveAt(i);
                    }
                    else
                    {
                        hrec.objs.RemoveAt(no);
                    }
                    // 新規キーの追加
                    HTableAddObject(key, dat);
                    return;
                }
            }
        }
        #endregion

        #region 更新 
        // 簡単な更新 キーから一意的に削除し、非同期に追加する
        public void HTableUpdateKey(string val, int no)
        {
            // ハッシュテーブル要素を検索
            for (int i = 0; i < hsidx.Count; i++)
            {
                // no is boxed for IndexOf, which matches any stored int of equal value. That
                // occurrence is then moved under the key val.
                HTableObj hrec = (HTableObj)hsidx[i];
                // 当該オブジェクトの要素位置検索
                int fno = hrec.objs.IndexOf(no);
                if (fno > -1)
                {
                    // 一致するオブジェクトが最終項目の場合の削除
                    if (hrec.objs.Count == 1)
                    {
                        hsidx.RemoveAt(i);
                    }
                    else
                    {
                        hrec.objs.RemoveAt(fno);
                    }
                    // 新規キーの追加
                    HTableAddObject(val, no);
                    return;
                }
            }
        }
        #endregion

        #region 文字列正規表現コンパイル・マッチ(Posix系互換)
        /// <summary>
        /// Returns the result of Regcmp.miRegcmp for the pattern ws against the key ds. Callers
        /// treat 0 as a match.
        /// </summary>
        public int RegCmp(string ws, string ds)
        {
            int i;
            i = reg.miRegcmp(ws, ds);
            return i;
        }
        #endregion

        #region MposArrayへの変換
        /// <summary>
        /// Builds a new record with the same key, passing each element, which must be an int,
        /// through AddMPosArray. The original record is left unchanged.
        /// </summary>
        public HTableObj ConvertMPosArrayObj(HTableObj hobj)
        {
            HTableObj hobj2 = new HTableObj();

            hobj2.key = hobj.key;
            for (int i = 0; i < hobj.objs.Count; i++)
            {
                m_mpa.AddMPosArray(hobj2.objs, (int)hobj.objs[i]);
            }

            return hobj2;
        }
        #endregion

    }
}
