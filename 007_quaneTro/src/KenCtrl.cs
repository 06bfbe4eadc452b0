/*
 * Keeps an ordered list of search result records (KenItem) and evaluates logical expressions over
 * their bitmaps. Records added with nao 0 or 3 take the next number from currno and hold their own
 * bitmap. A record with nao 1 or 2 ANDs or ORs its bitmap into the latest numbered record's bitmap
 * in place, and keeps only the resulting count. Count and GetTotalMap evaluate a string such as
 * "0*1+2", where numbers are record numbers, '*' is AND, '+' is OR and brackets group. The result
 * is cached until the next Add or Clear.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace quaneTro
{
    public class KenCtrl
    {
        /// <summary>
        /// Records in insertion order; only those with nao 0 or 3 can be named in an expression.
        /// </summary>
        ArrayList kitems = new ArrayList();

        /// <summary>
        /// m_ronri and m_tken cache the last evaluated expression and its result. Every Add and
        /// Clear blanks them so the next Count or GetTotalMap recomputes.
        /// </summary>
        string m_ronri="";
        KenItem m_tken = null;
        ByteFunc bf = new ByteFunc();
        /// <summary>
        /// Record numbers start at 0 and rise by one, so numbered records occupy keys 0..n-1. That
        /// is why pp.Count in Count is the first free key for temporaries.
        /// </summary>
        public int currno = 0;
        /// <summary>
        /// Number of the record just added, as text, or empty when the last Add produced an
        /// unnumbered record.
        /// </summary>
        string m_lastrno = "";

        public KenCtrl()
        {
        }

        public int GetKenItemCount()
        {
            return kitems.Count;
        }
        public KenItem GetKenItem(int no)
        {
            return (KenItem)kitems[no] ;
        }
        /// <summary>
        /// Searches backwards, so nao 1/2 records combine into the nearest preceding numbered
        /// record; null when none exists.
        /// </summary>
        private KenItem GetLastRonri()
        {
            for (int i = kitems.Count - 1; i > -1; i--)
            {
                KenItem item = (KenItem)kitems[i];
                if (item.m_nao == 0 || item.m_nao == 3 )
                {
                    return item;
                }
            }
            return null;
        }
        public int Add(int nao, string key, string keyname, string keytable, string txt, ArrayList ar)
        {
            int ret = Add(nao, key, keyname, keytable, txt, ar, -1 );
            return ret;
        }
        public int Add(int nao, string key, string keyname, string keytable, string txt, ArrayList ar, int cnt)
        {
            KenItem item = new KenItem();
            item.m_nao = nao;
            item.m_txt = txt;
            item.m_key = key;
            item.m_keyname = keyname;
            item.m_keytable = keytable;
            // Only numbered records keep the list passed in; other records store null.
            if (nao == 0 || nao == 3)
            {
                item.m_rno = currno++;
                m_lastrno = item.m_rno.ToString();
                item.m_ar = ar;
            }
            else
            {
                item.m_rno = -1;
                m_lastrno = "";
                item.m_ar = null;
                if (ar != null)
                {
                    KenItem lr = GetLastRonri();
                    if (lr!=null)
                    {
                    }
                }

            }
            kitems.Add(item);
            m_tken = null;
            m_ronri = "";
            return item.m_cnt;

        }



        public int Add(int nao,string key,string keyname,string keytable,string txt,byte[] map)
        {
            int ret = Add(nao, key, keyname, keytable, txt, map , -1 );
            return ret;
        }

        /// <summary>
        /// A numbered record stores its map via ByteFunc.CopyByte. A cnt of -1 means its set bits
        /// are counted; any other value is used as the count.
        /// </summary>
        public int Add(int nao, string key, string keyname, string keytable, string txt, byte[] map, int cnt)
        {
            KenItem item = new KenItem();
            item.m_nao = nao;
            item.m_txt = txt;
            item.m_key = key;
            item.m_keyname = keyname;
            item.m_keytable = keytable;
            if (nao == 0 || nao == 3)
            {
                item.m_rno = currno++;
                m_lastrno = item.m_rno.ToString();
                item.m_map = ByteFunc.CopyByte(map);
                if (cnt == -1)
                {
                    item.m_cnt = bf.bm_count(item.m_map, 0);
                }
                else
                {
                    item.m_cnt = cnt;
                }

            }
            else
            {
                item.m_rno = -1;
                m_lastrno = "";
               item.m_map = null;
                // nao 1 ANDs and nao 2 ORs the given map into the latest numbered record's own
                // bitmap. That record's map and the count taken here therefore reflect every
                // refinement so far. If map is null or no numbered record exists, m_cnt keeps the
                // value the new KenItem starts with.
                if (map != null)
                {
                    KenItem lr = GetLastRonri();
                    if (lr!=null)
                    {
                        if (nao == 1)
                        {
                            bf.bm_and(lr.m_map, map, 0);
                        }
                        else if (nao == 2)
                        {
                            bf.bm_or(lr.m_map, map, 0);
                        }
                        item.m_cnt = bf.bm_count(lr.m_map, 0);
                    }
                }

            }
            kitems.Add(item);
            m_tken = null;
            m_ronri = "";
            return item.m_cnt;

        }
        /// <summary>
        /// Adds an unnumbered record that carries only a caller-supplied count and no bitmap.
        /// </summary>
        public int Add(int nao,string key,string keyname,string keytable,string txt,int cnt )
        {
            KenItem item = new KenItem();
            item.m_rno = -1;
            item.m_nao = nao;
            item.m_txt = txt;
            item.m_key = key;
            item.m_keyname = keyname;
            item.m_keytable = keytable;
            item.m_map = null;
            item.m_cnt = cnt;
            m_lastrno = "";
            kitems.Add(item);
            m_tken = null;
            m_ronri = "";
            return item.m_cnt;
        }
        /// <summary>
        /// Rebuilds the bitmap from text: ToByte62 turns ctxt into bytes, DeCompress expands them
        /// to olen, and the byte[] Add stores the result with the given count.
        /// </summary>
        public int Add(int nao, string key, string keyname, string keytable, string txt, int cnt, string ctxt,int olen)
        {
            byte[] ctx = ByteFunc.ToByte62(ctxt);
            byte[] map = bf.DeCompress(ctx, olen);
            int ret = Add(nao, key, keyname, keytable, txt, map, cnt);
            return ret;
        }
        /// <summary>
        /// Same conversion without decompression. This overload passes -1, so the count is taken
        /// from the bitmap.
        /// </summary>
        public int Add(int nao,string key,string keyname,string keytable,string txt,string ftxt)
        {
            byte[] map = ByteFunc.ToByte62(ftxt);
            int ret = Add(nao, key, keyname, keytable, txt, map);
            return ret;
        }
        public string GetLastRNo()
        {
            return m_lastrno;
        }
        private int GetPPKenItem(string msg,int[] pp)
        {
            int no = Convert.ToInt32(msg);
            return pp[no];
        }
        /// <summary>
        /// msg must be an integer string or Convert.ToInt32 throws; a number with no entry yields
        /// null from the Hashtable.
        /// </summary>
        private KenItem GetPPKenItem(string msg, Hashtable pp)
        {
            int no = Convert.ToInt32(msg);
            return (KenItem) pp[no];
        }

        /// <summary>
        /// Folds a flat list of numbers joined by one operator, left to right: '*' (AND) when flg
        /// is 0, '+' (OR) when flg is 1. The first record found has its bitmap copied into a new
        /// KenItem, and each later operand is combined into that copy with bm_and or bm_or. Numbers
        /// without an entry are skipped; if the first one is missing, ret stays null and so does
        /// the result. Empty tokens from doubled operators are ignored.
        /// </summary>
        private KenItem CalcKenItemSub(string ronri,Hashtable pp,int np,int flg)
        {
            KenItem ret = null;
            KenItem wp = null;

            int ptr;
            string tstr;
            int sidx;
            string op = "*";
            if (flg == 1)
            {
                op = "+";
            }
            int tnao = -1;
            for (ptr = 0; ptr != -1; )
            {
                sidx = ronri.IndexOfAny(op.ToCharArray(),ptr);
                if (sidx > -1)
                {
                    if (sidx > ptr)
                    {
                        tstr = ronri.Substring(ptr, sidx - ptr);
                        wp = GetPPKenItem(tstr, pp);

                        if (wp != null)
                        {
                            if (tnao == -1)
                            {
                                ret = new KenItem();
                                ret.m_nao = 0 ;
                                ret.m_map = ByteFunc.CopyByte(wp.m_map);

                            }
                            else if (tnao == 1)
                            {
                                if (ret != null)
                                {
                                    bf.bm_and(ret.m_map, wp.m_map, 0);
                                }
                            }
                            else if (tnao == 2)
                            {
                                if (ret != null)
                                {
                                    bf.bm_or(ret.m_map, wp.m_map, 0);
                                }
                            }
                        }
                        tstr = ronri.Substring(sidx, 1);
                        if (tstr == "*")
                        {
                            tnao = 1;
                        }
                        else if (tstr == "+")
                        {
                            tnao = 2;
                        }
                    }
                    ptr = sidx + 1;
                }
                else
                {
                    // Text after the last operator is the final operand; a trailing operator
                    // leaves nothing here.
                    if (ptr < ronri.Length)
                    {
                        tstr = ronri.Substring(ptr);
                        wp = GetPPKenItem(tstr, pp);
                        if (wp != null)
                        {
                            if (tnao == -1)
                            {
                                ret = new KenItem();
                                ret.m_nao = 0;
                                ret.m_map = ByteFunc.CopyByte(wp.m_map);

                            }
                            else if (tnao == 1)
                            {
                                if (ret != null)
                                {
                                    bf.bm_and(ret.m_map, wp.m_map, 0);
                                }
                            }
                            else if (tnao == 2)
                            {
                                if (ret != null)
                                {
                                    bf.bm_or(ret.m_map, wp.m_map, 0);
                                }
                            }

                        }
                    }
                    ptr = -1;
                }
            }


            return ret;
        }
        /// <summary>
        /// Rewrites the expression into pp slots from np upward. Each bracket group is evaluated
        /// recursively, stored at pp[np] and replaced in the text by np; with np 3, "0*(1+2)"
        /// becomes "0*3". The text is then split on '+': every AND term becomes a slot, and
        /// CalcKenItemSub ORs the joined slot numbers. This is what makes '*' bind tighter than
        /// '+'.
        /// </summary>
        private KenItem CalcKenItem(string ronri,Hashtable pp,int np)
        {
            string ktmp="";
            string kret;
            int sidx, eidx;
          
           
            int flg = 0;
            while (flg == 0)
            {
                sidx = ronri.IndexOf("(", 0);
                if (sidx > -1)
                {
                    eidx = StringUtil.GetTojiKakko(ronri, sidx + 1);
                    ktmp = ronri.Substring(sidx + 1, eidx - sidx - 1);
                    // The recursive call uses slots from np upward for its own temporaries. Only
                    // its returned result is kept at pp[np], and later slots are reused
                    // afterwards.
                    pp[np] = CalcKenItem(ktmp,pp,np);
                    
                    ronri = ronri.Replace("(" + ktmp + ")", np.ToString());
                    np++;
                }
                else
                {
                    flg = 1;
                }
            }
            ktmp = "";
            int ptr;

            for (ptr = 0; ptr != -1; )
            {
                sidx = ronri.IndexOfAny("+".ToCharArray(), ptr);
                if (sidx > -1)
                {
                    if (sidx > ptr)
                    {
                        kret = ronri.Substring (ptr, sidx - ptr) ;
                        // A term before a '+' has no brackets or '+' left, so the recursive call
                        // ends as an AND fold wrapped in a one-operand OR.
                        pp[np] = CalcKenItem(kret, pp, np);
                        ktmp += np.ToString();
                        ktmp += ronri.Substring(sidx, 1);
                        np++;
                    }
                    ptr = sidx + 1;
                }
                else
                {
                    if (ptr < ronri.Length)
                    {
                        kret = ronri.Substring(ptr);
                        pp[np] = CalcKenItemSub(kret, pp, np,0);

                        ktmp += np.ToString();
                        np++;
                    }
                    ptr = -1;
                }
            }

            // Final OR over the term slots, e.g. "3+4". The result also stays in pp at its slot.
            pp[np] = CalcKenItemSub(ktmp, pp, np,1);
            return (KenItem)pp[np];
       }

        public  void Clear()
        {
            kitems.Clear();
            m_ronri = "";
            m_tken = null;
            currno = 0;
        }


        /// <summary>
        /// Returns the number of set bits in the expression's combined bitmap, or -1 when the
        /// expression yields no bitmap.
        /// </summary>
        public int Count(string ronri)
        {
            int ret = -1;
            if (m_tken == null || m_ronri != ronri)
            {
                m_ronri = ronri;
                Hashtable pp = new Hashtable();


                for  (int i=0; i< kitems.Count ;i++)
                {
                    KenItem item = (KenItem) kitems[i];
                    if (item.m_nao == 0 || item.m_nao==3)
                    {
                        // Keys are the records' m_rno values, which are the numbers an expression
                        // refers to.
                        pp[item.m_rno] = item;
                    }
                }
                // Temporaries start at pp.Count, just past the record numbers. Example with
                // records 0-2: "0*1+2" stores 0 AND 1 at 3, a copy of 2 at 4, and their OR at 5.
                m_tken = CalcKenItem(ronri, pp, pp.Count);


            }
            // ここからが集計
            if (m_tken != null)
            {
                ret = bf.bm_count(m_tken.m_map, 0);
            }

            return ret;
        }
        /// <summary>
        /// Same caching as Count, but returns the combined bitmap itself (the one held in the
        /// cache), or null.
        /// </summary>
        public byte[] GetTotalMap(string ronri)
        {
            if (m_tken == null || m_ronri != ronri)
            {
                m_ronri = ronri;
                Hashtable pp = new Hashtable();


                for (int i = 0; i < kitems.Count; i++)
                {
                    KenItem item = (KenItem)kitems[i];
                    if (item.m_nao == 0 || item.m_nao == 3)
                    {
                        pp[item.m_rno] = item;
                    }
                }
                m_tken = CalcKenItem(ronri, pp, pp.Count);


            }
            if (m_tken != null)
            {
                return m_tken.m_map;
            }
            return null;
        }

    }
}
