/*
 * Reads and writes TIFF-style directory entries: TiffId parses one 12-byte entry from a buffer,
 * and TiffItem keeps such entries in idar. TiffItem looks values up or changes them by tag,
 * removes tags, and writes the list back in the same 12-byte layout after a 2-byte count.
 */
using System;
using System.Collections;

namespace quaneTro
{
	public class TiffId{
		public int id;
		public int type;
		public int idd;
		public int attr;
		public int val;
		public TiffId(){
			this.id=0;
			this.type=0;
			this.idd=0;
			this.attr=0;
			this.val=0;
		}

		/// <summary>
		/// Reads the tag from offset 0, the type from 2, attr from 4 and the value from 8. Type 3
		/// reads only 2 bytes of value; any other type reads 4. inbf is passed to ByteFunc
		/// unchanged.
		/// </summary>
		public TiffId(byte[] buf,int inbf){
			id=ByteFunc.imgSubShort(buf,0,inbf);
			type=ByteFunc.imgSubShort(buf,2,inbf);
			attr=ByteFunc.imgSubInt(buf,4,inbf);
			if(type==3){
				val=ByteFunc.imgSubShort(buf,8,inbf);
			}else{
				val=ByteFunc.imgSubInt(buf,8,inbf);
			}
		}
		public TiffId(TiffId tid){
			id=tid.id;
			type=tid.type;
			attr=tid.attr;
			val=tid.val;
		}
	}
	public class TiffItem
	{
		/// <summary>
		/// Tag numbers matched against TiffId.id; Ppos and P273 are both 0x111, so either finds the
		/// same entry.
		/// </summary>
		public static int Pw=0x100;
		public static int Ph=0x101;
		public static int P258=0x102;
		public static int Pcompress=0x103;
		public static int Pphot=0x106;
		public static int Pfillorder=0x10a;
		public static int P269=0x10d;
		public static int P270=0x10e;
		public static int Ppos=0x111;
		public static int P273=0x111;
		public static int P278=0x116;
		public static int Psize=0x117;
		public static int P282=0x11a;
		public static int P283=0x11b;
		public static int Pjpeg_proc=0x200;
		public static int Pjpeg_ICF=0x201;
		public static int Pjpeg_ICFL=0x202;
		public static int Pjpeg_QT=0x207;
		public static int Pjpeg_DCT=0x208;
		public static int Pjpeg_ACT=0x209;

		public int no;
		public int dsize;
		public int tagn;
		public byte[] m_dat=null;
	  public ArrayList idar=new ArrayList();
	  public byte[] docname=new byte[19];
	  public byte[] idnumber=new byte[8];
		public int id=-1;
		public int xnumerator=0,xdenominator=0;
		public int ynumerator=0,ydenominator=0;
		public byte[] bitcount=null;

		public TiffItem(){
			m_dat=null;
			dsize=0;
		}
		/// <summary>
		/// Returns the value of the first entry with this tag, or -1 when none has it, so a stored
		/// -1 looks the same as a missing tag.
		/// </summary>
		public int GetValue(int dtype){
			for(int i=0;i<idar.Count;i++){
				TiffId tid=(TiffId)idar[i];
				if(tid.id==dtype){
					return tid.val;
				}
			}
			return -1;
		}
		/// <summary>
		/// Changes only the first matching entry; an absent tag is neither added nor reported.
		/// </summary>
		public void SetValue(int dtype,int val){
			for(int i=0;i<idar.Count;i++){
				TiffId tid=(TiffId)idar[i];
				if(tid.id==dtype){
					tid.val=val;
					return;
				}
			}
		}

    /// <summary>
    /// Returns the bytes written, 2+12 per entry: 3 entries give 38. buf must already be that long
    /// from index 0.
    /// </summary>
    public int WriteBuf(byte[] buf){
      int bj=0;
      ByteFunc.SetShort(idar.Count,buf,bj);
      bj=2;
      for(int i=0;i<idar.Count;i++){
        TiffId tid=(TiffId)idar[i];
        ByteFunc.SetShort(tid.id,buf,bj);
        bj+=2;
        ByteFunc.SetShort(tid.type,buf,bj);
        bj+=2;
        ByteFunc.SetInt(tid.attr,buf,bj);
        bj+=4;        
        // A type-3 value is padded with 2 zero bytes so that every entry stays 12 bytes long.
        if(tid.type==3){//short
          ByteFunc.SetShort(tid.val,buf,bj);
          bj+=2;
          ByteFunc.SetShort(0,buf,bj);
          bj+=2;
        }else{
          ByteFunc.SetInt(tid.val,buf,bj);
          bj+=4;
        }
      }
      return bj;      
    }
    public bool IsInts(int[] ids,int id){
      for(int i=0;i<ids.Length;i++){
        if(ids[i]==id){
          return true;
        }
      }
      return false;
    }
    
    public void DeleteId(int[] ids){
      // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
      for(int i=idar.Count-1;i>-1;i--){
        TiffId tid=(TiffId)idar[i];
        if(IsInts(ids,tid.id)){
          idar.RemoveAt(i);
        }
      }
    }
	}
}
