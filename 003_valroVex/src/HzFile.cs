using System;
using System.IO;
using System.Text;
using System.Collections;
using quaneTro;

namespace valroVex
{
 public class HzPos
 {
   public long m_pos;
   public int m_len;
 }
 public class HzFile
 {
   #region GetCountByCdNo GetFileList GetBackFileList
   /// <summary>
   /// Lines have the form cdno, tab, count. Blank lines are skipped, the first matching line wins,
   /// and -1 means none matched.
   /// </summary>
   public int GetCountByCdNo(string dn, int cdno)
   {
     string fn = dn + "\\idcount.dat";
     StreamReader sr = new StreamReader(fn);
     string cds = cdno.ToString();
     string stg = "";
     stg = sr.ReadLine();
     while (stg != null)
     {
       if (stg != "")
       {
         string[] rc = stg.Split('\t');
         if (rc[0] == cds)
         {
           sr.Close();
           return Convert.ToInt32(rc[1]);
         }
       }
       stg = sr.ReadLine();
     }
     sr.Close();
     return -1;
   }
   public ArrayList GetFileList(string dn, int cdno)
   {
     ArrayList ar = new ArrayList();
     Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
     string fn = dn + "\\fnames-" + cdno.ToString() + ".lst";
     StreamReader sr = new StreamReader(fn,enc);
     string stg = "";
     stg = sr.ReadLine();
     while (stg != null)
     {
       if (stg != "")
       {
         ar.Add(stg);
       }
       stg = sr.ReadLine();
     }
     sr.Close();
     return ar;
   }
   public ArrayList GetBackFileList(string dn, int cdno)
   {
     ArrayList ar = new ArrayList();
     Encoding enc = Encoding.GetEncoding("SHIFT-JIS");
     string fn = dn + "\\fnames-" + cdno.ToString() + ".lst";
     if (File.Exists(fn))
     {
       // After the rename the original name is free for a new list while the old one is read from
       // the $$$ copy. No file gives an empty list.
       File.Move(fn, fn + "$$$");
       StreamReader sr = new StreamReader(fn + "$$$", enc);
       string stg = "";
       stg = sr.ReadLine();
       while (stg != null)
       {
         if (stg != "")
         {
           ar.Add(stg);
         }
         stg = sr.ReadLine();
       }
       sr.Close();
     }
     return ar;
   }
   #endregion
   public HzPos[] m_hp;
   public int[] m_hc;
   public int m_cdno=-1;
   public int m_count=-1;
   public FileStream m_fs;
   public ArrayList m_fnamelst;
   public ArrayList m_loadpcode;
   public ByteFunc m_bf=new ByteFunc();
   #region Open BackOpen
   public bool Open(string dn, int cdno)
   {
     bool rs = Open(dn, cdno, -1);
     return rs;
   }
   /// <summary>
   /// A count of -1 means it is looked up in idcount.dat.
   /// </summary>
   public bool Open(string dn, int cdno, int count)
   {
     m_hp = new HzPos[8200];
     m_hc = new int[8200];
     m_cdno = cdno;
     if(count==-1)
     {
       m_count = GetCountByCdNo(dn, cdno);
     }
     else
     {
       m_count=count;
     }

     int i;
     string fn = dn + "\\cd-" + cdno.ToString() + ".jpl";

     FileStream fs = new FileStream(fn, FileMode.Open);
     // The .jpl size picks the layout. 32800 = 8200 × 4 holds lengths only, so m_hc stays 0, and
     // 65600 = 8200 × 8 holds a length then a count. Any other size leaves every m_hp entry null.
     if (fs.Length == 32800)
     {
       byte[] bf = new byte[32800];
       fs.Read(bf, 0, bf.Length);

       long totalpos = 0;
       for (i = 0; i < 8200; i++)
       {
         m_hp[i] = new HzPos();
         m_hp[i].m_len = ByteFunc.SubInt(bf, i * 4);
         // Blocks sit back to back in .jmp in code order, so an offset is the sum of the earlier
         // lengths: lengths 5, 0, 3 give offsets 0, 5, 5.
         m_hp[i].m_pos = totalpos;
         totalpos += m_hp[i].m_len;

         m_hc[i] = 0;
       }
     }
     else if(fs.Length==65600)
     {
       byte[] bf = new byte[65600];
       fs.Read(bf, 0, bf.Length);

       long totalpos = 0;
       for (i = 0; i < 8200; i++)
       {
         m_hp[i] = new HzPos();
         m_hp[i].m_len = ByteFunc.SubInt(bf, i * 8);
         m_hp[i].m_pos = totalpos;
         totalpos += m_hp[i].m_len;

         m_hc[i] = ByteFunc.SubInt(bf, i * 8+4);
       }
     }

     fs.Close();

     fn = dn + "\\cd-" + cdno.ToString() + ".jmp";
     m_fs = new FileStream(fn, FileMode.Open);
     return true;
   }
   public bool BackOpen(string dn, int cdno)
   {
     m_hp = new HzPos[8200];
     m_hc = new int[8200];
     m_cdno = cdno;
     m_count = GetCountByCdNo(dn, cdno);
     m_fnamelst = GetBackFileList(dn, cdno);

     int i;
     string fn = dn + "\\cd-" + cdno.ToString() + ".jpl";
     if (File.Exists(fn))
     {
       File.Move(fn, fn + "$$$");
       FileStream fs = new FileStream(fn + "$$$", FileMode.Open);
       if (fs.Length == 32800)
       {
         byte[] bf = new byte[32800];
         fs.Read(bf, 0, bf.Length);

         long totalpos = 0;
         for (i = 0; i < 8200; i++)
         {
           m_hp[i] = new HzPos();
           m_hp[i].m_len = ByteFunc.SubInt(bf, i * 4);
           m_hp[i].m_pos = totalpos;
           totalpos += m_hp[i].m_len;
         }
       }
       else if (fs.Length == 65600)
       {
         byte[] bf = new byte[65600];
         fs.Read(bf, 0, bf.Length);

         long totalpos = 0;
         for (i = 0; i < 8200; i++)
         {
           m_hp[i] = new HzPos();
           m_hp[i].m_len = ByteFunc.SubInt(bf, i * 8);
           m_hp[i].m_pos = totalpos;
           totalpos += m_hp[i].m_len;

           m_hc[i]=ByteFunc.SubInt(bf, i*8+4);
         }
       }

       fs.Close();
     }

     fn = dn + "\\cd-" + cdno.ToString() + ".jmp";
     if (File.Exists(fn))
     {
       File.Move(fn, fn + "$$$");
       m_fs = new FileStream(fn + "$$$", FileMode.Open);
     }

     return true;
   }
   #endregion
   public class KensakuCodeInfo
   {
     #region GetNextPos GetNextDoc EndDoc GetNextMap GetNextPoss
     public byte[] m_jbuf;
     public int m_pos;
     public int m_pno;

     public ArrayList m_par;

     public int m_len;
     public int m_ppos;
     public int m_i;

     /// <summary>
     /// Reads one entry: a length prefix, then that many bytes of gap codes. Bytes 255, 254 and 253
     /// add 25300, 2530 and 253 and continue, and any other byte ends a value, so 254, 253, 10
     /// gives 2793. Positions are running sums of the gaps, and max is raised to the largest one.
     /// </summary>
     public void GetNextPoss(ref int max)
     {
       m_par = new ArrayList();
       while (m_pos < m_jbuf.Length)
       {
         int len = 0;
         int eof = 0;
         while (eof == 0)
         {
           int l = ByteFunc.SubByte(m_jbuf, m_pos);
           if (l == 255)
           {
             len += 25300;
           }
           else if (l == 254)
           {
             len += 2530;
           }
           else if (l == 253)
           {
             len += 253;
           }
           else
           {
             len += l;
             eof = 1;
           }
           m_pos++;
         }

         int i;
         int hhbit = 0;
         // len counts bytes, continuation bytes included, not positions.
         for (i = 0; i < len; i++)
         {
           int id = ByteFunc.SubByte(m_jbuf, m_pos);
           if (id == 255)
           {
             hhbit += 25300;
           }
           else if (id == 254)
           {
             hhbit += 2530;
           }
           else if (id == 253)
           {
             hhbit += 253;
           }
           else
           {
             hhbit += id;

             if (hhbit > max) { max = hhbit; }

             m_par.Add(hhbit);
           }
           m_pos++;
         }
         return;
       }
     }
     public void GetNextDoc()
     {
       m_par = new ArrayList();
       while (m_pos < m_jbuf.Length)
       {
         m_len = 0;
         int eof = 0;
         while (eof == 0)
         {
           int l = ByteFunc.SubByte(m_jbuf, m_pos);
           if (l == 255)
           {
             m_len += 25300;
           }
           else if (l == 254)
           {
             m_len += 2530;
           }
           else if (l == 253)
           {
             m_len += 253;
           }
           else
           {
             m_len += l;
             eof = 1;
           }
           m_pos++;
         }
         m_ppos = 0;
         m_i = 0;
         return;
       }
     }
     public void EndDoc()
     {
       // m_i counts payload bytes already consumed, so this jumps straight to the next entry's
       // length prefix.
       m_pos += m_len - m_i;
     }
     /// <summary>
     /// Returns the next position minus m_pno, -1 if that is negative, -2 once this entry's bytes
     /// are used up, and -3 at the end of the buffer.
     /// </summary>
     public int GetNextPos()
     {
       while (m_pos < m_jbuf.Length)
       {
         while (m_i < m_len)
         {
           int l = ByteFunc.SubByte(m_jbuf, m_pos);
           m_pos++;
           if (l == 255)
           {
             m_ppos += 25300;
           }
           else if (l == 254)
           {
             m_ppos += 2530;
           }
           else if (l == 253)
           {
             m_ppos += 253;
           }
           else
           {
             m_ppos += l;
             m_i++;
             if ((m_ppos - m_pno) < 0)
             {
               return -1;
             }
             else
             {
               return m_ppos - m_pno;
             }
           }
           m_i++;
         }
         return -2;
       }
       return -3;
     }
     public byte[] GetNextMap(ByteFunc bf, int max)
     {
       // One bit per position below max, so max 20 gives 3 bytes. Positions below m_pno are
       // dropped.
       byte[] rs = new byte[(max - 1) / 8 + 1];
       for (int j = 0; j < m_par.Count; j++)
       {
         int ss = (int)m_par[j];
         if ((ss - m_pno) > -1)
         {
           bf.bm_set(rs, ss - m_pno);
         }
       }
       return rs;
     }
     #endregion
   }
   #region NewByte GetMinNo KensakuMap Close
   public byte[] NewByte(int max, byte ff)
   {
     byte[] rs = new byte[(max - 1) / 8 + 1];
     for (int i = 0; i < rs.Length; i++)
     {
       rs[i] = ff;
     }
     return rs;
   }
   /// <summary>
   /// Returns -2 if any value is below -1, and -1 if all values agree, which includes a single or
   /// empty array. Otherwise it returns the index of the smallest value, the first one on a tie.
   /// </summary>
   public int GetMinNo(int[] pposlst)
   {
     int i;
     for (i = 0; i < pposlst.Length; i++)
     {
       if (pposlst[i] < -1)
       {
         return -2;
       }
     }
     int yes = -1;
     for (i = 1; i < pposlst.Length; i++)
     {
       if (pposlst[0] != pposlst[i])
       {
         yes = 0;
         i = pposlst.Length;
       }
     }
     if (yes == -1)
     {
       return -1;
     }
     int id = 999999999;
     yes = -1;
     for (i = 0; i < pposlst.Length; i++)
     {
       if (id > pposlst[i])
       {
         id = pposlst[i];
         yes = i;
       }
     }
     return yes;
   }
   public void Close()
   {
     m_fs.Close();
   }
   #endregion
 }
}
