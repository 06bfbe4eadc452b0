/*
 * Resolves a data directory and index subfolder into the run of numbered map files and, for the
 * zindex folder, the highest index level, then offers helpers around them. Bit maps are sized one
 * bit per item, written zeroed to disk by Initdsys or built in memory by GetBaseMap. GetTPCode
 * carries a pending code between calls through its ref arguments. Key/count pairs are held as
 * RKeyValue entries, ordered by RKeyValueComparer and read out by GetTitle and GetData, while
 * search history is a list capped at 100 and guarded by a lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using quaneTro;

namespace valroVex
{
    public class brariMexDB
    {

        public ArrayList m_mapar = null;
        public string m_dn = "";
        public string m_idx = "";
        public ArrayList m_history = new ArrayList();
        /// <summary>
        /// Filled by GetCdNos in the constructor; null when cd-0.map is missing.
        /// </summary>
        public int[] m_cdno = null;
        public MemoryStream km_map = null;
        /// <summary>
        /// Highest N with cd-0-N.idx present, set only for zindex; stays 0 when none exist, the
        /// same as when only cd-0-0.idx exists.
        /// </summary>
        public int m_lvl;

        /// <summary>
        /// One history entry, created only by AddKensakuHistory.
        /// </summary>
        public class KensakuHistoryInfo
        {
            public string m_moji = "";
            public string m_hist = "";
        }

        public ByteFunc m_bf = new ByteFunc();

        public ArrayList m_loadpcode = new ArrayList();

        public brariMexDB(string dn, string idx)
        {            
            m_dn = dn;
            m_idx = idx;

            // m_dn and m_idx must be assigned first because GetCdNos builds its paths from them.
            m_cdno = GetCdNos();

            if (idx == "zindex")
            {
                for (int i=0; i<100; i++)
                {
                    string f = dn + "\\zindex\\" + "cd" + "-" + "0" + "-" + i.ToString() + ".idx";
                    if (File.Exists(f))
                    {
                        m_lvl = i;
                    }
                    else
                    {
                        // Forcing i to 100 ends the loop at the first gap, so m_lvl is the end of
                        // the unbroken run from 0; with cd-0-0 to cd-0-3 present and cd-0-4
                        // missing it is 3.
                        i = 100;
                    }
                }
            }
        }

        
        /// <summary>
        /// Probes cd-0.map, cd-1.map and so on, stopping at the first missing file; with cd-0 to
        /// cd-2 present it returns {0, 1, 2}, files after a gap are ignored, and a missing cd-0.map
        /// gives null.
        /// </summary>
        public int[] GetCdNos()
        {
            int[] cdno = null;

             int i = 0;
             while (true)
            {
                string file = m_dn + "\\" + m_idx + "\\" + "cd" + "-" + i.ToString() + ".map";

                if (!File.Exists(file))
                {
                    if (i > 0)
                    {
                        cdno = new int[i];
                        for (i = 0; i< cdno.Length; i++)
                        {
                            cdno[i] = i;
                        }
                    }
                    return cdno;
                }
                i++;
             }

        }

        public void Initdsys(string idx, int max)
        {

           string file = idx + "\\dsys.idx";

           // One bit per item, rounded up to whole bytes: max 16 gives 2 bytes, max 17 gives 3,
           // and max 0 gives 1 since -1/8 truncates to 0.
           int bsize = (max -1)/8 + 1;

           byte[] dat = new byte[bsize];

           for (int i = 0; i < dat.Length; i++)
           {
               dat[i] = 0;
           }

            // FileMode.Create truncates any existing dsys.idx, so earlier bits are lost.
            FileStream fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite);

            fs.Write(dat, 0, dat.Length);


            fs.Close();
            
        }


        /// <summary>
        /// When pc has a kmakecode, that code is returned first and pc.ToPCode() is held in
        /// m_pcode; the next call returns the held code and clears it. If pc.pos was -1 it is set
        /// to 0 and m_ppos marks this, so the second call puts pc.pos back to -1. This method only
        /// ever sets m_ppos to -1.
        /// </summary>
        public int GetTPCode(PpCode pc, ref int m_pcode, ref int m_ppos)
        {
            int code = -1;
            if (m_pcode != -1)
            {
                code = m_pcode;
                m_pcode = -1;
                if (m_ppos == -1)
                {
                    pc.pos = -1;
                }
            }
            else
            {
                int n_pcode = pc.ToPCode();
                if (pc.kmakecode != -1)
                {
                    code = pc.kmakecode;
                    m_pcode = n_pcode;
                    if (pc.pos == -1)
                    {
                        m_ppos = -1;
                        pc.pos = 0;
                    }
                }
                else
                {
                    code = n_pcode;
                }
            }

            return code;
        }

        /// <summary>
        /// Each row gives a count in column 0 and a cd number in column 2; a row {"120", _, "1"}
        /// sets mappos[1] to 119. A cd number outside 0 to dat.Length-1 throws, a repeated one
        /// keeps the later row, and slots no row names stay 0.
        /// </summary>
        public int[] MakeMapPos(string[][] dat)
        {
            int[] mappos = new int[dat.Length];

            for (int i = 0; i < dat.Length; i++)
            {
                int cdno = Convert.ToInt32(dat[i][2]);
                int max = Convert.ToInt32(dat[i][0]);

                mappos[cdno] = max - 1;
            }

            return mappos;
        }

        /// <summary>
        /// Always one byte more than kcnt/8, so kcnt 16 gives 3 bytes. The stream position is left
        /// at the end after the write, so a reader must seek to 0.
        /// </summary>
        public MemoryStream GetBaseMap(int kcnt)
        {

            MemoryStream ms = new MemoryStream();
            byte[] dat = new byte[kcnt/8 + 1];
            ms.Write(dat,0, kcnt/8 + 1);
            return ms;
        }

        /// <summary>
        /// Walks hsidx from its last entry back to its first, collecting strings until zload are
        /// gathered. The check follows each add, so a zload of 0 or 1 still returns one string when
        /// any exists.
        /// </summary>
        public ArrayList GetTopPcode(HTable ht, int zload)
        {
            ArrayList ar = new ArrayList();
            for (int i = ht.hsidx.Count - 1; i > -1; i--)
            {
                HTable.HTableNum h = (HTable.HTableNum)ht.hsidx[i];
                for (int j = 0; j < h.objs.Count; j++)
                {
                    ar.Add((string)h.objs[j]);
                    if (ar.Count > zload - 1)
                    {
                        return ar;
                    }
                }
            }

            return ar;
        }

        public class RKeyValue
        {
            public string key = "";
            public int cnt = 0;
        }

        /// <summary>
        /// A .pdx file wins over an .idx file; when neither exists the caller's press value is
        /// returned unchanged.
        /// </summary>
        public int CheckPressType(string dn, int press)
        {

            string file = dn + ".pdx";
            if (File.Exists(file))
            {
                return 1;
            }

            file = dn + ".idx";
            if (File.Exists(file))
            {
                return 0;
            }


            return press;
        }
        public class RKeyValueComparer : IComparer
        {
            #region IComparer メンバ

            /// <summary>
            /// Sorts higher counts first (5 before 3), and equal counts by key with
            /// string.CompareTo.
            /// </summary>
            public int Compare(object x, object y)
            {
                RKeyValue rx = (RKeyValue)x;
                RKeyValue ry = (RKeyValue)y;

                int a = 0;
                if (rx.cnt < ry.cnt)
                {
                    a = 1;
                }
                else if (rx.cnt > ry.cnt)
                {
                    a = -1;
                }
                else
                {
                    a = rx.key.CompareTo(ry.key);
                }

                return a;

            }

            #endregion
        }

      
        /// <summary>
        /// Linear membership test; a null cds throws.
        /// </summary>
        public bool IsExit(int[] cds, int id)
        {
            for (int i = 0; i < cds.Length; i++)
            {
                if (cds[i] == id)
                {
                    return true;
                }
            }

            return false;
        }

        public void AddKensakuHistory(string moji, string hist)
        {
           lock(m_history)
            {
                // The cap holds only while every entry is added here, since one item is dropped
                // solely when the count is exactly 100.
                if (m_history.Count == 100)
                {
                    m_history.RemoveAt(0);
                }
                KensakuHistoryInfo kh = new KensakuHistoryInfo();
                kh.m_moji = moji;
                kh.m_hist = hist;
                m_history.Add(kh);
            }
        }

        public byte[] GetAndMap(string dn, int lno, int pcode, ArrayList loadpcode, brariMexDB gdb)
        {
            return null;          
        }

        /// <summary>
        /// Returns the first entry whose key matches by ordinal string equality, or null.
        /// </summary>
        public RKeyValue GetRKeyValue(ArrayList ar, string key)
        {
            for (int i = 0; i < ar.Count; i++)
            {
                RKeyValue rr = (RKeyValue)ar[i];
                if (rr.key == key)
                {
                    return rr;   
                }
            }

            return null;
        }

        /// <summary>
        /// Takes the first min(Count, max) keys, so after sorting with RKeyValueComparer these are
        /// the highest counts; a negative max throws when the array is created.
        /// </summary>
        public string[] GetTitle(ArrayList ar, int max)
        {

            int cnt = ar.Count;
            if (cnt > max)
            {
                cnt = max;
            }
            string [] sdat = new string [cnt];
           
            for (int i = 0; i < cnt; i++)
            {
                RKeyValue rr = (RKeyValue)ar[i];
                sdat[i] = rr.key;
            }

            return sdat;
        }

        /// <summary>
        /// Reads the same leading entries as GetTitle, so both arrays line up index by index.
        /// </summary>
        public int[] GetData(ArrayList ar, int max)
        {

            int cnt = ar.Count;
            if (cnt > max)
            {
                cnt = max;
            }

            int[] sdat = new int[cnt];

            for (int i = 0; i < cnt; i++)
            {
                RKeyValue rr = (RKeyValue)ar[i];
                sdat[i] = rr.cnt;
            }

            return sdat;
        }

        /// <summary>
        /// Ten accumulators start at 0 to 9, and each character adds its code times (j + 2) to
        /// accumulator j; each total mod 26 picks a letter. For "A" (65), accumulator 0 becomes
        /// 130, giving A, and accumulator 1 becomes 196, giving O. An empty string gives
        /// ABCDEFGHIJ.
        /// </summary>
        private string MakeAppCode(string ss)
        {

            string[] alpha = new string[] { "A","B","C","D","E","F","G","H","I","J","K","L","M","N","O","P","Q","R","S","T","U","V","W","X","Y","Z" };

            int[] ary = new int[10];
            for (int i = 0; i < ary.Length; i++)
            {
                ary[i] = i;
            }

            char[] dat = ss.ToCharArray();
            for (int i = 0; i < dat.Length; i++)
            {
                for (int j = 0; j < ary.Length; j++)
                {
                    ary[j] += dat[i] * (j + 2);
                }
            }

            string file = "";
            for (int i = 0; i < ary.Length; i++)
            {
                file += alpha[ary[i] % 26];
            }

            return file;
            
        }

        public string GetPatText(PatReki pr, string fname, string[] sdo, int pver)
        {

            string mtext = "";

            PosInfo pi = new PosInfo();
            // The stylesheet is loaded only for pver 1 or 2, keyed by the value PatUtil.GetKs
            // derives from the file name.
            if ((pver == 1)||(pver == 2))
            {
                string lks =PatUtil.GetKs(fname);
                pi.LoadXsl("G:\\XdbData\\Xsl", lks, "-ShowText");
            }


            string rubi = "";
            PatDoc pd = new PatDoc();
            // Returns an empty string when the open or GetPosInfo fails; the rubi output is
            // discarded, and Close runs only after a successful Open.
            if (pd.Open(pr, fname, "txt,pos"))
            {
                if (pi.GetPosInfo(pd))
                {
                    mtext = pi.GetSdoText(pd, sdo, -1, 0, ref rubi, "");                    
                }
               pd.Close();
            }

            return mtext;
        }

        /// <summary>
        /// Works like GetPatText but takes lks from the caller, requests the txt,pos stream after
        /// opening, and returns null on failure.
        /// </summary>
        public string[][] GetText(PatReki pr, string fname, string lks, string[] sdo, int pver)
        {
            string[][] mtd = null;

            PosInfo pi = new PosInfo();
            if ((pver == 1) || (pver == 2))
            {
                pi.LoadXsl("G:\\XdbData\\Xsl", lks, "-ShowText");
            }


            string rubi = "";
            PatDoc pd = new PatDoc();
            if (pd.Open(pr, fname))
            {
                pd.GetMemoryStream("txt,pos");
                if (pi.GetPosInfo(pd))
                {
                    int mtype = PatUtil.GetKsType(lks, 0);
                    mtd = pi.GetText(pd, mtype,0, ref rubi);
                }
                pd.Close();
            }

            return mtd;

        }

        public void ClosePatDoc(FileStream[] fs)
        {
            // A null array is ignored, but a null element throws.
            if (fs != null)
            {
                for (int i = 0; i < fs.Length; i++)
                {
                    fs[i].Close();
                }
            }

        }


        public int GetFirstImageNo()
        {
            return 2;
        }


    }
}
