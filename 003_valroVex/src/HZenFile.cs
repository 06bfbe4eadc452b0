using System;
using System.IO;
using System.Collections;

using quaneTro;
using cyviVo;

namespace valroVex
{
 public class HZenFile
 {
   #region HZenFile
   public string m_dn = "";
   public ArrayList m_ar = new ArrayList();
   #region Close Kensaku... CodeBuf WordByte
   public void Clear()
   {
     m_ar.Clear();
   }
   /// <summary>
   /// Prepares one MemoryStream and one flag per code, 8200 in all, the same count the index files
   /// use.
   /// </summary>
   public void InitHZen(string dn)
   {
     m_dn = dn + "\\hz";
     if (!Directory.Exists(m_dn)) Directory.CreateDirectory(m_dn);
     m_ms = new MemoryStream[8200];
     m_set = new bool[8200];
     for (int i = 0; i < m_ms.Length; i++)
     {
       m_ms[i] = new MemoryStream();
       m_set[i] = false;
     }
   }
   private byte[] ReadBuf(string fname)
   {
     byte[] bf=null;
     FileStream fsr = new FileStream(fname,FileMode.Open,FileAccess.Read);
     bf=new byte[fsr.Length];
     fsr.Read(bf,0,bf.Length);
     fsr.Close();
     return bf;
   }
   public bool Open(string dn, int ReadWrite)
   {
     m_ReadWrite = ReadWrite;
     m_dn = dn + "\\hz";
     int no = 0;
     int eof = 0;
     // Index files are numbered from 0 upward. The first missing number ends the scan, so a gap
     // hides every later file.
     while (eof == 0)
     {
       if (File.Exists(m_dn + "\\m-" + no.ToString() + ".dat"))
       {
         // ReadWrite 0 opens each file for searching and keeps its d- stream open until Close. Any
         // other value only registers placeholders, whose slots load on first use through
         // GetToh1000.
         if (ReadWrite == 0)
         {
           Ken1000 ken = new Ken1000();
           ken.m_no = no;

           //開いておいて、必要な場合にのせる

           byte[] bf = ReadBuf(m_dn + "\\m-" + no.ToString() + ".dat");

           // Offsets into the d- file are the running sum of the stored lengths, because the
           // streams were written back to back in code order. Example: lengths 0, 40, 12 give
           // offsets 0, 0, 40.
           int sb = 0;
           for (int i = 0; i < 8200; i++)
           {
             ken.m_len[i] = ByteFunc.SubInt(bf, i * 4);
             ken.m_pos[i] = sb;
             sb += ken.m_len[i];
           }

           FileStream fsk = new FileStream(m_dn + "\\d-" + no.ToString() + ".dat",FileMode.Open,FileAccess.Read);
           ken.m_fs = fsk;

           m_ar.Add(ken);
         }
         else
         {
           Toh1000 toh = new Toh1000();
           toh.m_no = no;
           toh.m_upd = 0;
           toh.m_tbar = null;
           m_ar.Add(toh);
         }
       }
       else { eof = 1; }
       no++;
     }
     return true;
   }
   /// <summary>
   /// In read mode this closes the data streams. In write mode it rewrites the d- and m- files only
   /// for entries whose slots were loaded or created; files never touched are left as they are.
   /// </summary>
   public void Close()
   {
     if (m_ReadWrite == 0)
     {
       for (int i = 0; i < m_ar.Count; i++)
       {
         Ken1000 ken = (Ken1000)m_ar[i];
         ken.m_fs.Close();
       }
       m_ar.Clear();
     }
     else
     {
       if (!Directory.Exists(m_dn)) Directory.CreateDirectory(m_dn);

       byte[] nz = new byte[1];
       nz[0] = 0;
       for (int i = 0; i < m_ar.Count; i++)
       {
         Toh1000 toh = (Toh1000)m_ar[i];
         if (toh.m_tbar != null)
         {
           int j, k;
           MemoryStream[] msc = new MemoryStream[8200];
           for (j = 0; j < 8200; j++)
             msc[j] = new MemoryStream();

           // Every code stream gets exactly one entry per slot, 1000 in all. Each entry is either
           // a length prefix plus bytes or a single zero byte for an empty slot. ReadTohByteArray
           // relies on this order to map the n-th entry back to slot n.
           for (j = 0; j < 1000; j++)
           {
             for (k = 0; k < 8200; k++)
             {
               if (toh.m_tbar[j] != null)
               {
                 if (toh.m_tbar[j].buf[k] != null)
                 {
                   JyunMap jm = new JyunMap();
                   jm.Add(toh.m_tbar[j].buf[k].Length);
                   byte[] fug = jm.GetJMap();
                   msc[k].Write(fug, 0, fug.Length);
                   msc[k].Write(toh.m_tbar[j].buf[k], 0, toh.m_tbar[j].buf[k].Length);
                 }
                 else
                 {
                   msc[k].Write(nz, 0, 1);
                 }
               }
               else
               {
                 msc[k].Write(nz, 0, 1);
               }
             }
           }

           byte[] bf = null;
           int[] koteilen = new int[8200];

           string fn = m_dn + "\\d-" + toh.m_no.ToString() + ".dat";
           FileStream fd = new FileStream(fn, FileMode.Create, FileAccess.ReadWrite);
           for (j = 0; j < 8200; j++)
           {
             // A stream made only of the 1000 single zero markers is exactly 1000 bytes long. Such
             // a stream is left out of the d- file and recorded with length 0.
             if (msc[j].Length > 1000)
             {
               msc[j].Flush();
               msc[j].Seek(0, SeekOrigin.Begin);

               bf = new byte[msc[j].Length];
               msc[j].Read(bf, 0, bf.Length);
               fd.Write(bf, 0, bf.Length);

               koteilen[j] = (int)msc[j].Length;
             }
             else
             {
               koteilen[j] = 0;
             }

             msc[j].Close();
           }
           fd.Close();
           // The m- file holds 8200 four-byte lengths, 32800 bytes, in code order. Offsets into
           // the d- file are not stored; they are rebuilt as running sums when the file is read.
           bf = new byte[32800];
           for (j = 0; j < 8200; j++)
           {
             ByteFunc.SetInt(koteilen[j], bf, j * 4);
           }

           fn = m_dn + "\\m-" + toh.m_no.ToString() + ".dat";
           fd = new FileStream(fn, FileMode.Create, FileAccess.ReadWrite);
           fd.Write(bf, 0, 32800);
           fd.Close();
         }
       }
     }
   }
   #endregion
   public MemoryStream[] m_ms;
   public bool[] m_set;
   public int m_ReadWrite;
   #region MakeIndex TohMap GetPosInt ReadTohByteArray GetToh1000 //--Read write update sabun
   /// <summary>
   /// Record no lives in file no / 1000 at slot no % 1000. Example: 2345 goes to file 2, slot 345.
   /// </summary>
   public void TohMap(int no, byte[][] jmap)
   {
     int k;
     k = no / 1000;
     Toh1000 toh = GetToh1000(k, 0);
     toh.m_tbar[no % 1000] = new TohByteArray();
     toh.m_tbar[no % 1000].buf = jmap;
   }
   /// <summary>
   /// Each ending byte closes a gap that is added to the running total, so the list holds absolute
   /// positions rather than gaps. Example: 5, 253, 3 gives positions 5 and 261.
   /// </summary>
   public ArrayList GetPosInt(byte[] buf)
   {
     ArrayList ar = new ArrayList();

     int bp = 0;
     int hhbit = 0;
     for (int i = 0; i < buf.Length; i++)
     {
       int id = ByteFunc.SubByte(buf, bp);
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
         ar.Add(hhbit);
       }
       bp++;
     }
     return ar;
   }
   public TohByteArray[] ReadTohByteArray(int idxno)
   {
     TohByteArray[] cl = new TohByteArray[1000];
     byte[] bf = ReadBuf(m_dn + "\\m-" + idxno.ToString() + ".dat");
     int sb = 0;
     int i;
     int[] dbsize = new int[8200];
     int[] dbpos = new int[8200];
     for (i = 0; i < 8200; i++)
     {
       dbsize[i]=ByteFunc.SubInt(bf,i*4);
       dbpos[i] = sb;
       sb += dbsize[i];
     }

     string fn = m_dn + "\\d-" + idxno.ToString() + ".dat";
     FileStream fd = new FileStream(fn, FileMode.Open, FileAccess.Read);
     for (i = 0; i < 8200; i++)
     {
       if (dbsize[i]>0)
       {
         fd.Seek(dbpos[i],SeekOrigin.Begin);
         bf = new byte[dbsize[i]];
         fd.Read(bf, 0, dbsize[i]);
         int bufp = 0;
         int eofmap=0;
         int kosuu = 0;
         // Walks the stream entry by entry. kosuu is the slot number and advances for empty
         // entries too, which keeps the slots aligned.
         while (eofmap == 0)
         {
           int l = GetBufLen(bf, ref bufp);
           if (l > 0)
           {
             if (cl[kosuu] == null)
             {
               cl[kosuu] = new TohByteArray();
             }
             if (cl[kosuu].buf == null)
             {
               cl[kosuu].buf = new byte[8200][];
             }
             cl[kosuu].buf[i] = ByteFunc.SubByte(bf, bufp, l);
             bufp += l;
           }
           else if (l == -1)
           {
             eofmap = 1;
           }
           kosuu++;
         }        
       }
     }
     fd.Close();
     return cl;
   }
   /// <summary>
   /// Returns the entry for idxno and loads its slots from disk on first access. When there is no
   /// entry, flg 0 creates an empty one and flg 1 returns null.
   /// </summary>
   public Toh1000 GetToh1000(int idxno, int flg)
   {
     Toh1000 toh = null;
     int i;
     for (i = 0; i < m_ar.Count; i++)
     {
       toh = (Toh1000)m_ar[i];
       if (toh.m_no==idxno)
       {
         if (toh.m_tbar == null)
         {
           toh.m_tbar = ReadTohByteArray(idxno);
         }
         return toh;
       }
     }
     toh = null;
     if (flg == 0)
     {
       toh = new Toh1000();
       toh.m_no = idxno;
       toh.m_upd = 1;
       toh.m_tbar = new TohByteArray[1000];
       m_ar.Add(toh);
     }
     return toh;
   }
   #endregion
   #region Add Delete GetLoadKey
   public void Add(byte[][] jmap)
   {
     Hashtable ht = new Hashtable();
     for (int j = 0; j < jmap.Length; j++)
     {
       if (jmap[j] != null)
       {
         ht[j] = jmap[j];
       }
     }
     m_ar.Add(ht);
   }
   public void Delete(int id)
   {
     int k;
     k = id / 1000;
     Toh1000 toh = GetToh1000(k, 1);
     if (toh != null)
     {
       toh.m_tbar[id%1000] = null;
     }
   }
   /// <summary>
   /// Concatenates the pcode stream of every open file in file order, so the record chunks of later
   /// files follow those of earlier ones. This needs read mode, because every entry is cast to
   /// Ken1000.
   /// </summary>
   private byte[] GetLoadKey(int pcode)
   {
     byte[] oom = null;
     int j, hch = 0;
     int all = 0;
     for(j=0;j<m_ar.Count;j++)
     {
       Ken1000 ken =(Ken1000)m_ar[j];
       if (ken.m_len[pcode] > 0)
       {
         all += ken.m_len[pcode];
       }
     }
     oom=new byte[all];
     for(j=0;j<m_ar.Count;j++)
     {
       Ken1000 ken =(Ken1000)m_ar[j];
       if (ken.m_len[pcode] > 0)
       {
         ken.m_fs.Seek((long)ken.m_pos[pcode], SeekOrigin.Begin);
         ken.m_fs.Read(oom, hch, ken.m_len[pcode]);

         hch += ken.m_len[pcode];
       }
     }
     return oom;
   }
   #endregion
   #region GetBufLen CodeBuf WordByte
   public int GetBufLen(byte[] buf, ref int bpos)
   {
     int len = 0;
     if (bpos < buf.Length)
     {
       while (bpos < buf.Length)
       {
         int l = (int)ByteFunc.SubByte(buf, bpos);
         bpos++;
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
           return len;
         }
       }
     }
     return -1;
   }
   /// <summary>
   /// Cursor over one code's data. bpos is where the current record chunk starts, len is its length
   /// (-1 before a chunk is read), ppos is the read offset inside the chunk and pos is the running
   /// position.
   /// </summary>
   public class CodeBuf
   {
     public byte[] buf;
     public int bpos;
     public int len = -1;
     public int ppos;
     public int pos = -1;
   }
   public class WordByte
   {
     public ArrayList bar = new ArrayList();
     public int pcode = -1;
   }
   #endregion

   #region ReadCodeBuf CodeKensaku KensakuMap
   public int ReadCodeBuf(CodeBuf cb)
   {
     int len = 0;
     while (cb.ppos < cb.len)
     {
       int l = (int)ByteFunc.SubByte(cb.buf, cb.bpos + cb.ppos);
       cb.ppos++;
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
         return len;
       }
     }
     return -1;
   }
   /// <summary>
   /// Returns 1 only when the buffers line up so that buffer i holds position p + i for one common
   /// p, that is, when the codes occur one after another in list order. The first round reads every
   /// buffer. Each later round advances only the buffer whose position minus its index is smallest.
   /// Returns 0 as soon as any buffer runs out. Example: first positions 3 and 4 in two buffers
   /// line up at p = 3.
   /// </summary>
   public int CodeKensaku(ArrayList cbar)
   {
     int yes = 0;
     int eof = 0;
     int hitcheck = -1;
     while (eof == 0)
     {
       int hitcount = -1;
       int hirapos = 999999999;
       int hitchpos = -1;
       for (int i = 0; i < cbar.Count; i++)
       {
         CodeBuf cb = (CodeBuf)cbar[i];
         if (hitcheck == -1 || hitcheck == i)
         {
           int l = ReadCodeBuf(cb);
           if (l == -1)
           {
             return 0;
           }
           cb.pos += l;
         }
         if ((cb.pos - i) < hirapos)
         {
           hitcount = i;
           hirapos = cb.pos - i;
         }
         if (hitchpos == -1)
         {
           hitchpos = cb.pos;
         }
         else if (hitchpos != -2)
         {
           if (hitchpos != cb.pos - i)
           {
             hitchpos = -2;
           }
         }
       }
       if (hitchpos > -1)
       {
         return 1;
       }
       hitcheck = hitcount;
     }
     return yes;
   }
   /// <summary>
   /// Builds a bitmap with one bit per record, (count - 1) / 8 + 1 bytes; count 20 gives 3 bytes.
   /// Each code's data is a sequence of per-record chunks, and all codes are consumed in step. A
   /// bit is set when the codes occur consecutively in that record.
   /// </summary>
   public byte[] KensakuMap(ByteFunc bf, string moji, int count)
   {
     byte[] bm = new byte[(count - 1) / 8 + 1];
     ArrayList cbar = new ArrayList();
     PpCode pc = new PpCode(moji);
     pc.SetPropaty(pc.NAKAGURO | pc.YOUON | pc.OOMOJI | pc.BAIKAKU);
     int hit = -1;
     while (pc.pos != -1)
     {
       hit = pc.ToPCode();
       if (hit > -1 && pc.type > -1)
       {
         CodeBuf cb = new CodeBuf();
         cb.buf = GetLoadKey(hit);
         if (cb.buf != null)
         {
           cbar.Add(cb);
         }
         else
         {
           return null;
         }
       }
     }
     int eof = 0;
     int bpos = 0;
     while (eof == 0)
     {
       int i;
       for (i = 0; i < cbar.Count; i++)
       {
         CodeBuf cb = (CodeBuf)cbar[i];
         cb.len = GetBufLen(cb.buf, ref cb.bpos);
         cb.ppos = 0;
         cb.pos = 0;
         // Matching stops at the first code whose data has no more chunks.
         if (cb.len < 0)
         {
           eof = 1;
         }
       }

       if (eof == 0)
       {
         if (CodeKensaku(cbar) == 1)
         {
           bf.bm_set(bm, bpos);
         }

         for (i = 0; i < cbar.Count; i++)
         {
           CodeBuf cb = (CodeBuf)cbar[i];
           cb.bpos += cb.len;
         }
       }
       bpos++;
     }
     return bm;
   }
   #endregion
   #region GetKensakuWordArray GetKensakuMojiArray
   public ArrayList GetKensakuWordArray(string moji)
   {
     ArrayList banar = new ArrayList();
     PpCode pc = new PpCode(moji);
     pc.SetPropaty(pc.NAKAGURO | pc.YOUON | pc.OOMOJI | pc.BAIKAKU);
     int hit = -1;
     while (pc.pos != -1)
     {
       hit = pc.ToPCode();
       if (hit > -1 && pc.type > -1)
       {
         WordByte wb = new WordByte();
         wb.pcode = hit;
         byte[] buf = GetLoadKey(hit);
         if (buf != null)
         {

           int len;
           int bpos = 0;
           while (bpos < buf.Length)
           {
             len = GetBufLen(buf, ref bpos);
             byte[] so = ByteFunc.SubByte(buf, bpos, len);
             wb.bar.Add(so);
             bpos += len;
           }
         }
         banar.Add(wb);
       }
     }
     return banar;
   }
   public ArrayList GetKensakuMojiArray(string ss)
   {
     ArrayList gets = new ArrayList();

     ss = ss.Replace("　", " ");
     string[] moji = ss.Split(' ');
     for (int j = 0; j < moji.Length; j++)
     {
       ArrayList har = GetKensakuWordArray(moji[j]);
       gets.Add(har);
     }
     return gets;
   }
   public ArrayList GetKensakuMojiArrays(ArrayList mws)
   {
     ArrayList mar = new ArrayList();
     for (int k = 0; k < mws.Count; k++)
     {
       ArrayList sar = new ArrayList();
       string[] hg = (string[])mws[k];
       for (int j = 0; j < hg.Length; j++)
       {
         ArrayList ar = new ArrayList();
         string ss = hg[j];

         string[] moji = ss.Split('|');
         for (int i = 0; i < moji.Length; i++)
         {
           ArrayList gets = GetKensakuWordArray(moji[i]);
           ar.Add(gets);
         }
         sar.Add(ar);
       }
       mar.Add(sar);
     }
     return mar;
   }
   #endregion
   #region Kensaku KensakuWordData KensakuData KensakuDatasLast KensakuDatasAnd KensakuDatas
   /// <summary>
   /// Terms are separated by ASCII or full-width spaces. OrAnd 0 ORs the term maps and any other
   /// value ANDs them. A null map from a later term is ignored.
   /// </summary>
   public byte[] Kensaku(ByteFunc bf, string ss, int OrAnd, int count)
   {
     ss = ss.Replace("　", " ");
     string[] moji = ss.Split(' ');

     byte[] rs = null;
     for (int j = 0; j < moji.Length; j++)
     {
       if (rs == null)
       {
         rs = KensakuMap(bf, moji[j], count);
       }
       else
       {
         byte[] kn = KensakuMap(bf, moji[j], count);
         if (kn != null)
         {
           if (OrAnd == 0)
           {
             bf.bm_or(rs, kn, 0);
           }
           else
           {
             bf.bm_and(rs, kn, 0);
           }
         }
       }
     }
     return rs;
   }

   /// <summary>
   /// Phrase test for record no, using the same alignment walk as CodeKensaku. Returns 0 when any
   /// code has no chunk for that record.
   /// </summary>
   public int KensakuWordData(ArrayList ar, int no)
   {
     ArrayList cbar = new ArrayList();
     for (int j = 0; j < ar.Count; j++)
     {
       WordByte wb = (WordByte)ar[j];
       if (no < wb.bar.Count)
       {
         CodeBuf cb = new CodeBuf();
         cb.buf = (byte[])wb.bar[no];
         cb.pos = 0;
         cb.len = cb.buf.Length;
         cbar.Add(cb);
       }
       else
       {
         return 0;
       }
     }

     int yes = 0;
     int eof = 0;
     int hitcheck = -1;
     while (eof == 0)
     {
       int hitcount = -1;
       int hirapos = 999999999;
       int hitchpos = -1;
       for (int i = 0; i < cbar.Count; i++)
       {
         CodeBuf cb = (CodeBuf)cbar[i];


         if (hitcheck == -1 || hitcheck == i)
         {
           int l = ReadCodeBuf(cb);
           if (l == -1)
           {
             return 0;
           }
           cb.pos += l;
         }

         if ((cb.pos - i) < hirapos)
         {
           hitcount = i;
           hirapos = cb.pos - i;
         }
         if (hitchpos == -1)
         {
           hitchpos = cb.pos;
         }
         else if (hitchpos != -2)
         {
           if (hitchpos != cb.pos - i)
           {
             hitchpos = -2;
           }
         }
       }
       if (hitchpos > -1)
       {
         return 1;
       }

       hitcheck = hitcount;
     }
     return yes;
   }
   public bool KensakuData(ArrayList mkar, int no)
   {
     for (int i = 0; i < mkar.Count; i++)
     {
       ArrayList har = (ArrayList)mkar[i];
       int yes = KensakuWordData(har, no);
       if (yes == 1)
       {
         return true;
       }
     }
     return false;
   }
   public bool KensakuDatasLast(ArrayList car, int no)
   {
     for (int i = 0; i < car.Count; i++)
     {
       ArrayList har = (ArrayList)car[i];
       int yes = KensakuWordData(har, no);
       if (yes == 1)
       {
         return true;
       }
     }
     return false;
   }
   public bool KensakuDatasAnd(ArrayList ar, int no)
   {
     for (int i = 0; i < ar.Count; i++)
     {
       ArrayList car = (ArrayList)ar[i];
       bool yes = KensakuDatasLast(car, no);
       if (yes == false)
       {
         return false;
       }
     }
     return true;
   }
   /// <summary>
   /// Evaluates the nesting built by GetKensakuMojiArrays for record no. It is true if any group
   /// has every element matched, where an element matches when any of its '|' alternatives matches.
   /// </summary>
   public bool KensakuDatas(ArrayList mkar, int no)
   {
     for (int i = 0; i < mkar.Count; i++)
     {
       ArrayList har = (ArrayList)mkar[i];
       bool yes = KensakuDatasAnd(har, no);
       if (yes == true)
       {
         return true;
       }
     }
     return false;
   }
   #endregion
   #endregion
 }
}
