using System.IO;
using System.Collections;

using quaneTro;

namespace valroVex
{
 public class HZenIndex
 {
   #region INDEX
   public class HZenIndexRec
   {
     public int no = -1;
     public int max = -1;
     public byte[][] jmap;
   }
   public ArrayList m_files = new ArrayList();
   public int m_cdno = -1;
   public string m_dn = "";
   #region HAddFile GetPosInt WriteCdJMap 
   /// <summary>
   /// po counts only characters that yield a code, so positions are ordinals among indexed
   /// characters, not offsets into txt. Only codes 0 to 8199 reach jmap.
   /// </summary>
   public void HAddFile(int no, string txt)
   {
     HTable table = new HTable();
     int pcode = -1;
     PpCode pc = new PpCode(txt);
     pc.SetPropaty(pc.NAKAGURO | pc.YOUON | pc.OOMOJI | pc.BAIKAKU);
     int po = 0;
     while (pc.pos != -1)
     {
       pcode = pc.ToPCode();
       if (pcode > -1 && pc.type > -1)
       {
         table.HTableAddNumObject(pcode, po);
         po++;
       }
     }

     HZenIndexRec rec = new HZenIndexRec();
     rec.no = no;
     rec.jmap = new byte[8200][];
     for (int i = 0; i < rec.jmap.Length; i++)
     {
       ArrayList ar = table.GetHsNumObject(i);
       if (ar != null)
       {
         JyunMap map = new JyunMap();
         for (int k = 0; k < ar.Count; k++)
         {
           map.Add((int)ar[k]);
         }
         rec.jmap[i] = map.GetJMap();
       }
     }
     m_files.Add(rec);
   }
   public void WriteCdJMap()
   {
     byte[] be= new byte[1];
     ByteFunc.SetByte(0, be, 0);

     StringUtil st = new StringUtil();
     ByteFunc bf=new ByteFunc();

     int i,j;
     string fn = m_dn+"\\cd-"+m_cdno.ToString()+".jmp";
     FileStream fs = new FileStream(fn,FileMode.Create, FileAccess.ReadWrite);
     byte[] nl=new byte[65600];
     // Every code block holds exactly one entry per file, in m_files order, so the entry index is
     // the file index. A file without the code gets a single zero byte, which GetNextDoc decodes
     // as length 0.
     for(i=0;i<8200;i++)
     {
       int len=0;
       for(j=0;j<m_files.Count;j++)
       {
         HZenIndexRec rec=(HZenIndexRec)m_files[j];
         if(rec.jmap[i]!=null)
         {
           JyunMap hh=new JyunMap();
           hh.Add(rec.jmap[i].Length);
           byte[] hex=hh.GetJMap();
           fs.Write(hex,0,hex.Length);
           fs.Write(rec.jmap[i],0,rec.jmap[i].Length);
           len+=hex.Length + rec.jmap[i].Length;
         }
         else
         {
           fs.Write(be,0,1);
           len++;
         }
       }
       // Each .jpl slot is 8 bytes: the block length, then a count written as 0. The 8200 × 8 =
       // 65600 total is the size HzFile.Open checks for.
       ByteFunc.SetInt(len,nl,i*8);
       ByteFunc.SetInt(0,nl,i*8+4);
     }
     fs.Close();
     st.AddFileString(m_dn+"\\idcount.dat",m_cdno.ToString()+"\t"+m_files.Count.ToString()+"\r\n");

     fn=m_dn+"\\cd-"+m_cdno.ToString()+".jpl";
     fs=new FileStream(fn,FileMode.Create, FileAccess.ReadWrite);
     fs.Write(nl,0,nl.Length);
     fs.Close();
   }
   #endregion
   #endregion
 }
}
