/*
 * Reads and writes a TIFF-style container of image directories, keeping each directory as a
 * TiffItem in m_titem. Open hands TIFF input to TiffOpen, which follows the chain of directories
 * from the header's first offset, or switches to fixed 260-byte records when an entry count looks
 * wrong. GetTiffData then extracts one item's strip or JPEG bytes, from mbuf if it is set or else
 * from the stream, often with a 10-byte header of "MR", width and height in front. AddTiffItem
 * appends items whose data carries that same header. Save, SaveMemory and GetBuf write a
 * little-endian file that puts every directory first and all image data after them.
 */
using System;
using System.IO;
using System.Collections;
namespace quaneTro{
	public class ImgFile{
		public ImgFile(){
		}
		/// <summary>
		/// Count of directories parsed so far; TiffOpen uses it as each item's no and as the
		/// fallback id when the 8-byte number is not an integer.
		/// </summary>
		public int           m_ntcnt;
		public int           m_ncid;
		/// <summary>
		/// Added to every directory, strip and JPEG offset taken from the file, but not to the
		/// header position, which uses only m_headlen.
		/// </summary>
		public int           m_nts;
		/// <summary>
		/// Format code last passed to Open; stays -1 until Open runs.
		/// </summary>
		public int           m_nimagetype=-1;
		/// <summary>
		/// Format codes compared against the fmt argument of Open; only TIFF leads to any parsing.
		/// </summary>
		public int TIFF=0;
		public int GIF =1;
		public int JPEG=2;
		public int BMP=3;
		/// <summary>
		/// Parsed or added TiffItem objects in directory order; the save methods write them in this
		/// order, and GetTiffItem expects an item's no to equal its index.
		/// </summary>
		public ArrayList m_titem= new ArrayList();
		/// <summary>
		/// Zero selects the directory loop that also reads each directory's name, number and ratios
		/// and is bounded by m_datalen; any other value reads only the tag entries and stops when a
		/// seek does not land where asked.
		/// </summary>
		public int           m_njp=0;
		/// <summary>
		/// When not null, GetTiffData copies image bytes from this array at the stored offset plus
		/// m_nts instead of reading the stream.
		/// </summary>
		public sbyte[]       mbuf=null;
		private ByteFunc bf = new ByteFunc();
		/// <summary>
		/// Position of the TIFF header inside the stream; reads in TiffOpen and in the Stream
		/// overload of GetTiffData add it.
		/// </summary>
		public int m_headlen=0;
		/// <summary>
		/// Upper bound on directory offsets in the m_njp==0 loop; at the default -1 that loop ends
		/// before reading any directory.
		/// </summary>
		public int m_datalen=-1;
		/// <summary>
		/// Linear membership test; false for an empty array, and a null array throws
		/// NullReferenceException.
		/// </summary>
		public static bool IsInts(int[] ids,int id){
			for(int i=0;i<ids.Length;i++){
				if(ids[i]==id) return true;
			}
			return false;
		}
		
		/// <summary>
		/// Element-by-element copy, so the result shares no storage with buf; a null buf throws.
		/// </summary>
		private static byte[] CopyBuf(byte[] buf){
			byte[] rv = new byte[buf.Length];
			for(int i=0;i<buf.Length;i++){
				rv[i]=buf[i];
			}
			return rv;
		}
		
		/// <summary>
		/// Only the tag entries (each cloned through the TiffId copy constructor), docname,
		/// idnumber and id are carried over; other fields of the copy keep whatever a new TiffItem
		/// starts with.
		/// </summary>
		public static TiffItem CopyTiffItem(TiffItem ti){
			TiffItem t = new TiffItem();
			for(int i=0;i<ti.idar.Count;i++){
				TiffId obj = (TiffId)ti.idar[i];
				TiffId nt = new TiffId(obj);
				t.idar.Add(nt);

			}
			t.docname = CopyBuf(ti.docname);
			t.idnumber = CopyBuf(ti.idnumber);
			t.id = ti.id;
			return t;
		}
		/// <summary>
		/// Returns false only when an exception is thrown, after closing the stream; a null stream
		/// returns true with nothing read. Items added before a failure stay in m_titem.
		/// </summary>
		public bool TiffOpen(Stream stream){
			byte[] buf= new byte[100];
			byte[] buf1= new byte[10];
			System.Text.Encoding en = System.Text.Encoding.Default;
			TiffItem ti;
			int result=-1,therot=8,oldp=0;
			int r,i,j,m,n;
			try{	
				if(stream!=null){
					stream.Seek(m_headlen,SeekOrigin.Begin);	
					stream.Read(buf,0,2);
					// oldp is passed to imgSubShort and imgSubInt so counts, offsets and tags
					// follow the file's byte order; the SubInt calls elsewhere do not take it.
					if(ByteFunc.Strncmp(buf,"MM",2)==0) oldp=1;
					stream.Read(buf,0,2);
					int ver = ByteFunc.SubShort(buf,0);
					stream.Seek(4+m_headlen,SeekOrigin.Begin);
					// The first directory offset is stored in bytes 4 to 7 of the header.
					stream.Read(buf,0,4);				//offset + 4  therot;
					therot = ByteFunc.imgSubInt(buf,0,oldp);
					if(m_njp==0){
						i=0;
						while(i==0){	//goto next dir
							// A directory here is a 2-byte entry count, n 12-byte entries, a
							// 4-byte next offset, then 19 bytes of name, 8 of number and 16 of
							// ratios, the 12n+49 bytes that GetDataPos counts.
							if(therot+m_nts <m_datalen){
								result = (int)stream.Seek(therot+m_nts+m_headlen,SeekOrigin.Begin);
								stream.Seek(therot+m_nts+m_headlen,SeekOrigin.Begin);
								stream.Read(buf,0,2);
								n= ByteFunc.imgSubShort(buf,0,oldp);
								// An entry count outside 10..100 is taken to mean the data is not
								// a directory chain; i=99 leaves the loop for the fixed-record
								// reader below, which discards every item read so far.
								if(n<10 || n>100){
									i=99;
									break;
								}
								// The next-directory offset follows the count and the entries: for
								// therot=8 and n=15 it is read at 8+2+180=190, before m_nts and
								// m_headlen are added.
								stream.Seek(therot+n*12+2+m_nts+m_headlen,SeekOrigin.Begin);
								result=stream.Read(buf,0,4);
								if(result<4){
									i =1;
								}else{
									m= ByteFunc.imgSubInt(buf,0,oldp);
									// An offset below 9 cannot point past the 8-byte header, so
									// this directory is still read but ends the walk; the save
									// methods write 0 there for the final item.
									if(m<9) i = 1;
									ti = new TiffItem();
									for(j=0;j<n;j++){	//read tag
										r = therot+2+j*12;
										stream.Seek(r+m_nts+m_headlen,SeekOrigin.Begin);
										stream.Read(buf,0,12);
										TiffId tigd = new TiffId(buf,oldp);
										ti.idar.Add(tigd);
									}
									// therot+2+12n+4 skips the count, the entries and the next
									// offset to reach the trailer.
									stream.Seek(therot+6+n*12+m_nts+m_headlen,SeekOrigin.Begin);
									stream.Read(ti.docname,0,19);
									stream.Read(ti.idnumber,0,8);
									// idnumber is read as decimal text in the system default
									// encoding; if it does not parse, the running count stands in
									// as the id.
									try{
										ti.id=(int)Convert.ToInt32(en.GetString(ti.idnumber,0,8));
									}catch{
										ti.id=m_ntcnt;
									}
									// The four ratio values go through SubInt, so they are not
									// adjusted for an "MM" file.
									stream.Read(buf,0,16);
									ti.xnumerator = ByteFunc.SubInt(buf,0);
									ti.xdenominator = ByteFunc.SubInt(buf,4);
									ti.ynumerator = ByteFunc.SubInt(buf,8);
									ti.ydenominator = ByteFunc.SubInt(buf,12);
									ti.no=m_ntcnt;
									m_titem.Add(ti);
									therot = m;   //seek next tag
									m_ntcnt++;
								}
							}else{
								i = 1;
							}
						}
					} else {
						i=0;
						// Same walk without the m_datalen bound: a Seek that returns a position
						// other than the one requested ends it. No trailer is read, so these items
						// get no name, number, ratios or parsed id.
						while(i==0){
							result = (int)stream.Seek(therot+m_nts+m_headlen,SeekOrigin.Begin);
							if(therot+m_nts+m_headlen!=result){
								i = 1;
							}else {
								stream.Seek(therot+m_nts+m_headlen,SeekOrigin.Begin);
								stream.Read(buf,0,2);
								n= ByteFunc.imgSubShort(buf,0,oldp);
								if(n<10 || n>100){
									i=99;
									break;
								}
								stream.Seek(therot+n*12+2+m_nts+m_headlen,SeekOrigin.Begin);
								result=stream.Read(buf,0,4);
								if(result<4){
									i =1;
									break;
								}else{
									m= ByteFunc.imgSubInt(buf,0,oldp);
									if(m<9) i = 1;
									ti = new TiffItem();
									for(j=0;j<n;j++){	//read tag
										r = therot+2+j*12;
										stream.Seek(r+m_nts+m_headlen,SeekOrigin.Begin);
										stream.Read(buf,0,12);
										TiffId tigd = new TiffId(buf,oldp);
										ti.idar.Add(tigd);
									}
									ti.no=m_ntcnt;
									m_titem.Add(ti);
									therot = m;   //seek next tag
									m_ntcnt++;
								}
							}
						}
					}
					// Fallback layout of fixed 260-byte records after the 8-byte header. In record
					// ax the width sits at 8+260ax+34, the height at +46, the data position at
					// +118 and the data size at +166; for ax=1 the width is read at 302.
					if(i==99){
						m_titem.Clear();
						byte[] buf2 = new byte[100];
						int ax=0;
						m_ntcnt=0;
						stream.Seek(m_headlen,SeekOrigin.Begin);
						result=-1;
						while(result!=0){
							ti = new TiffItem();
							r = 8 + 260*ax + 34;
							stream.Seek(r+m_headlen,SeekOrigin.Begin);
							result=stream.Read(buf2,0,4);
							TiffId tigd = new TiffId();
							tigd.id = TiffItem.Pw;
							tigd.val = ByteFunc.SubInt(buf2,0);
							ti.idar.Add(tigd);
							r = 8 + 260*ax + 46;
							result = (int)stream.Seek(r+m_headlen,SeekOrigin.Begin);
							result = stream.Read(buf2,0,4);
							tigd = new TiffId();
							tigd.id = TiffItem.Ph;
							tigd.val = ByteFunc.SubInt(buf2,0);
							ti.idar.Add(tigd);
							r = 8 + 260*ax + 166;
							result = (int)stream.Seek(r+m_headlen,SeekOrigin.Begin);
							result = stream.Read(buf2,0,4);
							tigd = new TiffId();
							tigd.id = TiffItem.Psize;
							tigd.val = ByteFunc.SubInt(buf2,0);
							ti.idar.Add(tigd);
							r = 8 + 260*ax + 118;
							stream.Seek(r+m_headlen,SeekOrigin.Begin);
							stream.Read(buf2,0,4);
							tigd = new TiffId();
							tigd.id = TiffItem.Ppos;
							tigd.val = ByteFunc.SubInt(buf2,0);
							ti.idar.Add(tigd);
							ti.no=m_ntcnt;
							m_titem.Add(ti);
							m_ntcnt++;
							// 8+260(ax+1)-42 is offset 218 inside the current record; a short read
							// or a zero value there ends the scan, and any other value moves on to
							// the next record.
							stream.Seek(+8+260*(ax+1)-42+m_headlen,SeekOrigin.Begin);
							result=stream.Read(buf2,0,4);
							if(result<4){	//reach the end
								result=0;
							} else {
								result = ByteFunc.SubInt(buf2,0);
								ax++;
							}
						} //eof while
					}
				}
			}catch{
				// The stream is closed only on failure; after a successful parse it is left open
				// for the caller.
				if(stream!=null){	//tiff reader, close here else might open error
					stream.Close();
					stream = null;
				}
				return false;
			}
			return true;

		}

		/// <summary>
		/// Records fmt as m_nimagetype; for any format other than TIFF nothing is read and true is
		/// returned.
		/// </summary>
		public bool Open(Stream ms,int fmt){
			m_nimagetype = fmt;
			bool rv=true ;
			if(fmt==TIFF){
				rv = TiffOpen(ms);
			}
			return rv;
		}

		/// <summary>
		/// dat must start with the same 10-byte header that GetTiffData builds ("MR", width,
		/// height), so the payload size is dat.Length-10: a 1010-byte dat gives Psize 1000 and
		/// moves dpos forward by 1000.
		/// </summary>
		public int AddTiffItem(TiffItem ti,byte[] dat,int ctype,int w,int h,int dpos){
			ti.m_dat = dat;
			// When the compression changes, the JPEG tags 512 to 521 listed below are dropped, and
			// bits per sample and photometric are reset, because the stored values no longer match
			// the new data.
			if(ti.GetValue(TiffItem.Pcompress)!=ctype){
				int[] ids ={ 512, 513, 514, 519, 520, 521};
				ti.DeleteId(ids);
				ti.SetValue(TiffItem.P258,1);
				ti.SetValue(TiffItem.Pcompress,ctype);
				ti.SetValue(TiffItem.Pphot,0);
			}
			ti.SetValue(TiffItem.Psize,dat.Length-10);//size
			ti.SetValue(TiffItem.Pw,w);
			ti.SetValue(TiffItem.Ph,h);
			ti.SetValue(TiffItem.P278,h);
			m_titem.Add(ti);
			dpos += dat.Length-10;
			return dpos;
		}

		/// <summary>
		/// Returns the item at index no only when its no field equals that index; items appended by
		/// AddTiffItem keep whatever no they already carry.
		/// </summary>
		public TiffItem GetTiffItem(int no){
			if(no<m_titem.Count){
				TiffItem ti = (TiffItem)m_titem[no];
				if(ti.no==no) return ti;
			}
			return null;
		}
		/// <summary>
		/// Returns the first item whose id matches, or null when none does.
		/// </summary>
		public TiffItem GetTiffItemById(int no){
			for(int i=0;i<m_titem.Count;i++){
				TiffItem ti = (TiffItem)m_titem[i];
				if(ti.id==no) return ti;
			}
			return null;
		} 


		/// <summary>
		/// JPEG process 1 returns Pjpeg_ICFL bytes from the Pjpeg_ICF offset unchanged; otherwise
		/// the Psize bytes at Ppos are returned. With mbuf set, only compression 4 gets the 10-byte
		/// "MR", width and height header, while the stream path always adds it.
		/// </summary>
		public byte[] GetTiffData(Stream ms,TiffItem tItem){
			byte[] buf1= new byte[10];
			byte[] buf=null;
			int i;
			if(mbuf!=null){
				if(tItem.GetValue(TiffItem.Pjpeg_proc)==1){
					buf = new byte[tItem.GetValue(TiffItem.Pjpeg_ICFL)];
					ByteFunc.imgSubByte(buf,mbuf,tItem.GetValue(TiffItem.Pjpeg_ICF)+m_nts,tItem.GetValue(TiffItem.Pjpeg_ICFL));
				}else{
					if(tItem.GetValue(TiffItem.Pcompress)==4){
						buf = new byte[tItem.GetValue(TiffItem.Psize)+10];
						ByteFunc.SetString("MR",buf,0,2);
						ByteFunc.SetInt(tItem.GetValue(TiffItem.Pw),buf,2);
						ByteFunc.SetInt(tItem.GetValue(TiffItem.Ph),buf,6);
						ByteFunc.imgSubByte(buf,10,mbuf,tItem.GetValue(TiffItem.Ppos)+m_nts,tItem.GetValue(TiffItem.Psize));
						// TIFF fill order 2 stores the low bit first. Each byte's bits 0..7 are
						// copied to positions 15..8 of the two-byte scratch buf1, and buf1[1],
						// cleared beforehand, then replaces the original, which mirrors the byte.
						// The item is then marked fill order 1, and later calls and the save
						// methods see that value.
						if(tItem.GetValue(TiffItem.Pfillorder)==2){
							for(i=0;i<tItem.GetValue(TiffItem.Psize);i++){
								buf1[0] = buf[i+10];
								buf1[1] = 0;
								if(bf.bm_qus(buf1,0)==1)  bf.bm_set(buf1,15);
								if(bf.bm_qus(buf1,1)==1)  bf.bm_set(buf1,14);
								if(bf.bm_qus(buf1,2)==1)  bf.bm_set(buf1,13);
								if(bf.bm_qus(buf1,3)==1)  bf.bm_set(buf1,12);
								if(bf.bm_qus(buf1,4)==1)  bf.bm_set(buf1,11);
								if(bf.bm_qus(buf1,5)==1)  bf.bm_set(buf1,10);
								if(bf.bm_qus(buf1,6)==1)  bf.bm_set(buf1,9);
								if(bf.bm_qus(buf1,7)==1)  bf.bm_set(buf1,8);
								buf[i+10] = buf1[1];
							}
							tItem.SetValue(TiffItem.Pfillorder,1);
						}
					}else{
						// Other compressions read from mbuf come back as bare strip bytes, with no
						// header and a length of exactly Psize.
						buf = new byte[tItem.GetValue(TiffItem.Psize)];
						ByteFunc.imgSubByte(buf,mbuf,tItem.GetValue(TiffItem.Ppos)+m_nts,tItem.GetValue(TiffItem.Psize));
						if(tItem.GetValue(TiffItem.Pfillorder)==2){
							for(i=0;i<tItem.GetValue(TiffItem.Psize);i++){
								buf1[0] = buf[i];
								buf1[1] = 0;
								if(bf.bm_qus(buf1,0)==1)  bf.bm_set(buf1,15);
								if(bf.bm_qus(buf1,1)==1)  bf.bm_set(buf1,14);
								if(bf.bm_qus(buf1,2)==1)  bf.bm_set(buf1,13);
								if(bf.bm_qus(buf1,3)==1)  bf.bm_set(buf1,12);
								if(bf.bm_qus(buf1,4)==1)  bf.bm_set(buf1,11);
								if(bf.bm_qus(buf1,5)==1)  bf.bm_set(buf1,10);
								if(bf.bm_qus(buf1,6)==1)  bf.bm_set(buf1,9);
								if(bf.bm_qus(buf1,7)==1)  bf.bm_set(buf1,8);
								buf[i] = buf1[1];
							}
							tItem.SetValue(TiffItem.Pfillorder,1);
						}
					}
				}
			}else{
				if(tItem.GetValue(TiffItem.Pjpeg_proc)==1){
					buf = new byte[tItem.GetValue(TiffItem.Pjpeg_ICFL)];
					// Stream offsets add m_headlen as well as m_nts, unlike the mbuf path.
					ms.Seek(tItem.GetValue(TiffItem.Pjpeg_ICF)+m_nts+m_headlen,SeekOrigin.Begin);
					ms.Read(buf,0,tItem.GetValue(TiffItem.Pjpeg_ICFL));
				}else{
					// The stream path adds the header for every non-JPEG compression, not only for
					// 4.
					buf = new byte[tItem.GetValue(TiffItem.Psize)+10];
					ByteFunc.SetString("MR",buf,0,2);
					ByteFunc.SetInt(tItem.GetValue(TiffItem.Pw),buf,2);
					ByteFunc.SetInt(tItem.GetValue(TiffItem.Ph),buf,6);
					ms.Seek(tItem.GetValue(TiffItem.Ppos)+m_nts+m_headlen,SeekOrigin.Begin);
					ms.Read(buf,10,tItem.GetValue(TiffItem.Psize));
					if(tItem.GetValue(TiffItem.Pfillorder)==2){
						for(i=0;i<tItem.GetValue(TiffItem.Psize);i++){
							buf1[0] = buf[i+10];
							buf1[1] = 0;
							if(bf.bm_qus(buf1,0)==1)  bf.bm_set(buf1,15);
							if(bf.bm_qus(buf1,1)==1)  bf.bm_set(buf1,14);
							if(bf.bm_qus(buf1,2)==1)  bf.bm_set(buf1,13);
							if(bf.bm_qus(buf1,3)==1)  bf.bm_set(buf1,12);
							if(bf.bm_qus(buf1,4)==1)  bf.bm_set(buf1,11);
							if(bf.bm_qus(buf1,5)==1)  bf.bm_set(buf1,10);
							if(bf.bm_qus(buf1,6)==1)  bf.bm_set(buf1,9);
							if(bf.bm_qus(buf1,7)==1)  bf.bm_set(buf1,8);
							buf[i+10] = buf1[1];
						}
						tItem.SetValue(TiffItem.Pfillorder,1);
					}
				}
			}
			return buf;
		}
		/// <summary>
		/// Same cases as the Stream overload, with two differences: raw==1 returns compression-4
		/// data without the 10-byte header, and stream reads add only m_nts, not m_headlen. The
		/// argument count picks the overload, so passing a MemoryStream with two arguments calls
		/// the other one.
		/// </summary>
		public byte[] GetTiffData(MemoryStream ms,TiffItem tItem,int raw){
			byte[] buf1= new byte[10];
			byte[] buf=null;
			int i;
			if(mbuf!=null){
				if(tItem.GetValue(TiffItem.Pjpeg_proc)==1){
					buf = new byte[tItem.GetValue(TiffItem.Pjpeg_ICFL)];
					ByteFunc.imgSubByte(buf,mbuf,tItem.GetValue(TiffItem.Pjpeg_ICF)+m_nts,tItem.GetValue(TiffItem.Pjpeg_ICFL));
				}else{
					if(tItem.GetValue(TiffItem.Pcompress)==4){
						if(raw==1){
							buf = new byte[tItem.GetValue(TiffItem.Psize)];
							ByteFunc.imgSubByte(buf,0,mbuf,tItem.GetValue(TiffItem.Ppos)+m_nts,tItem.GetValue(TiffItem.Psize));
							if(tItem.GetValue(TiffItem.Pfillorder)==2){
								for(i=0;i<tItem.GetValue(TiffItem.Psize);i++){
									buf1[0] = buf[i];
									buf1[1] = 0;
									if(bf.bm_qus(buf1,0)==1)  bf.bm_set(buf1,15);
									if(bf.bm_qus(buf1,1)==1)  bf.bm_set(buf1,14);
									if(bf.bm_qus(buf1,2)==1)  bf.bm_set(buf1,13);
									if(bf.bm_qus(buf1,3)==1)  bf.bm_set(buf1,12);
									if(bf.bm_qus(buf1,4)==1)  bf.bm_set(buf1,11);
									if(bf.bm_qus(buf1,5)==1)  bf.bm_set(buf1,10);
									if(bf.bm_qus(buf1,6)==1)  bf.bm_set(buf1,9);
									if(bf.bm_qus(buf1,7)==1)  bf.bm_set(buf1,8);
									buf[i] = buf1[1];
								}
								tItem.SetValue(TiffItem.Pfillorder,1);
							}
						}else{
							buf = new byte[tItem.GetValue(TiffItem.Psize)+10];
							ByteFunc.SetString("MR",buf,0,2);
							ByteFunc.SetInt(tItem.GetValue(TiffItem.Pw),buf,2);
							ByteFunc.SetInt(tItem.GetValue(TiffItem.Ph),buf,6);
							ByteFunc.imgSubByte(buf,10,mbuf,tItem.GetValue(TiffItem.Ppos)+m_nts,tItem.GetValue(TiffItem.Psize));
							if(tItem.GetValue(TiffItem.Pfillorder)==2){
								for(i=0;i<tItem.GetValue(TiffItem.Psize);i++){
									buf1[0] = buf[i+10];
									buf1[1] = 0;
									if(bf.bm_qus(buf1,0)==1)  bf.bm_set(buf1,15);
									if(bf.bm_qus(buf1,1)==1)  bf.bm_set(buf1,14);
									if(bf.bm_qus(buf1,2)==1)  bf.bm_set(buf1,13);
									if(bf.bm_qus(buf1,3)==1)  bf.bm_set(buf1,12);
									if(bf.bm_qus(buf1,4)==1)  bf.bm_set(buf1,11);
									if(bf.bm_qus(buf1,5)==1)  bf.bm_set(buf1,10);
									if(bf.bm_qus(buf1,6)==1)  bf.bm_set(buf1,9);
									if(bf.bm_qus(buf1,7)==1)  bf.bm_set(buf1,8);
									buf[i+10] = buf1[1];
								}
								tItem.SetValue(TiffItem.Pfillorder,1);
							}
						}
					}else{
						buf = new byte[tItem.GetValue(TiffItem.Psize)];
						ByteFunc.imgSubByte(buf,mbuf,tItem.GetValue(TiffItem.Ppos)+m_nts,tItem.GetValue(TiffItem.Psize));
						if(tItem.GetValue(TiffItem.Pfillorder)==2){
							for(i=0;i<tItem.GetValue(TiffItem.Psize);i++){
								buf1[0] = buf[i];
								buf1[1] = 0;
								if(bf.bm_qus(buf1,0)==1)  bf.bm_set(buf1,15);
								if(bf.bm_qus(buf1,1)==1)  bf.bm_set(buf1,14);
								if(bf.bm_qus(buf1,2)==1)  bf.bm_set(buf1,13);
								if(bf.bm_qus(buf1,3)==1)  bf.bm_set(buf1,12);
								if(bf.bm_qus(buf1,4)==1)  bf.bm_set(buf1,11);
								if(bf.bm_qus(buf1,5)==1)  bf.bm_set(buf1,10);
								if(bf.bm_qus(buf1,6)==1)  bf.bm_set(buf1,9);
								if(bf.bm_qus(buf1,7)==1)  bf.bm_set(buf1,8);
								buf[i] = buf1[1];
							}
							tItem.SetValue(TiffItem.Pfillorder,1);
						}
					}
				}
			}else{
				if(tItem.GetValue(TiffItem.Pjpeg_proc)==1){
					buf = new byte[tItem.GetValue(TiffItem.Pjpeg_ICFL)];
					ms.Seek(tItem.GetValue(TiffItem.Pjpeg_ICF)+m_nts,SeekOrigin.Begin);
					ms.Read(buf,0,tItem.GetValue(TiffItem.Pjpeg_ICFL));
				}else{
					buf = new byte[tItem.GetValue(TiffItem.Psize)+10];
					ByteFunc.SetString("MR",buf,0,2);
					ByteFunc.SetInt(tItem.GetValue(TiffItem.Pw),buf,2);
					ByteFunc.SetInt(tItem.GetValue(TiffItem.Ph),buf,6);
					ms.Seek(tItem.GetValue(TiffItem.Ppos)+m_nts,SeekOrigin.Begin);
					ms.Read(buf,10,tItem.GetValue(TiffItem.Psize));
					if(tItem.GetValue(TiffItem.Pfillorder)==2){
						for(i=0;i<tItem.GetValue(TiffItem.Psize);i++){
							buf1[0] = buf[i+10];
							buf1[1] = 0;
							if(bf.bm_qus(buf1,0)==1)  bf.bm_set(buf1,15);
							if(bf.bm_qus(buf1,1)==1)  bf.bm_set(buf1,14);
							if(bf.bm_qus(buf1,2)==1)  bf.bm_set(buf1,13);
							if(bf.bm_qus(buf1,3)==1)  bf.bm_set(buf1,12);
							if(bf.bm_qus(buf1,4)==1)  bf.bm_set(buf1,11);
							if(bf.bm_qus(buf1,5)==1)  bf.bm_set(buf1,10);
							if(bf.bm_qus(buf1,6)==1)  bf.bm_set(buf1,9);
							if(bf.bm_qus(buf1,7)==1)  bf.bm_set(buf1,8);
							buf[i+10] = buf1[1];
						}
						tItem.SetValue(TiffItem.Pfillorder,1);
					}
				}
			}
			return buf;
		}
		/// <summary>
		/// Writes one 12-byte directory entry at npos and returns npos+12. The tag id fills the
		/// first two bytes, the next six are skipped and keep what buf already held, and a 4-byte
		/// value follows. For npos=10 the value lands at 18 and 22 is returned.
		/// </summary>
		public int WriteId(byte[] buf,TiffItem ti,int id,int npos){
			ByteFunc.SetShort(id,buf,npos);
			npos+=8;
			switch(id){
				case 254:
					ByteFunc.SetInt(0,buf,npos);npos+=4;
					break;
				case 255:
					ByteFunc.SetInt(1,buf,npos);npos+=4;
					break;
				case 256:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Pw),buf,npos);npos+=4;
					break;
				case 257:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Ph),buf,npos);npos+=4;
					break;
				case 258:
					ByteFunc.SetInt(1,buf,npos);npos+=4;
					break;
				case 259:
					// SetShort fills only the first two bytes of the value field; npos still
					// advances by 4, so every entry stays 12 bytes.
					ByteFunc.SetShort(ti.GetValue(TiffItem.Pcompress),buf,npos);npos+=4;
					break;
				case 262:
					ByteFunc.SetShort(ti.GetValue(TiffItem.Pphot),buf,npos);npos+=4;
					break;
				case 266:
					ByteFunc.SetShort(ti.GetValue(TiffItem.Pfillorder),buf,npos);npos+=4;
					break;
				case 269:
					ByteFunc.SetInt(230,buf,npos);npos+=4;
					break;
				case 270:
					ByteFunc.SetInt(249,buf,npos);npos+=4;
					break;
				case 273:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Ppos),buf,npos);npos+=4;
					break;
				case 274:
					ByteFunc.SetInt(1,buf,npos);
					npos+=4;
					break;
				case 277:
					ByteFunc.SetInt(1,buf,npos);npos+=4;
					break;
				case 278:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Ph),buf,npos);npos+=4;
					break;
				case 279:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Psize),buf,npos);npos+=4;
					break;
				case 282:
					ByteFunc.SetInt(257,buf,npos);npos+=4;
					break;
				case 283:
					ByteFunc.SetInt(265,buf,npos);npos+=4;
					break;
				case 293:
					ByteFunc.SetInt(0,buf,npos);npos+=4;
					break;
				case 296:
					ByteFunc.SetInt(2,buf,npos);npos+=4;
					break;
				case 512:
					ByteFunc.SetShort(ti.GetValue(TiffItem.Pjpeg_proc),buf,npos);npos+=4;
					break;
				case 513:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Pjpeg_ICF),buf,npos);npos+=4;
					break;
				case 514:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Pjpeg_ICFL),buf,npos);npos+=4;
					break;
				case 519:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Pjpeg_QT),buf,npos);npos+=4;
					break;
				case 520:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Pjpeg_DCT),buf,npos);npos+=4;
					break;
				case 521:
					ByteFunc.SetInt(ti.GetValue(TiffItem.Pjpeg_ACT),buf,npos);npos+=4;
					break;
				// Tags without a case get a zero value.
				default:
					ByteFunc.SetInt(0,buf,npos);npos+=4;
					break;

			}
			return npos;
		}
		/// <summary>
		/// Offset of the first image byte in a saved file: the 8-byte header plus 12n+49 bytes for
		/// each directory. For two items with 15 and 12 entries that is 8+229+193=430.
		/// </summary>
		public int GetDataPos(){
			int len=8;
			TiffItem ti;
			for(int i=0;i<m_titem.Count;i++){
				ti = (TiffItem)m_titem[i];
				len += ti.idar.Count *12 + 49;
			}
			return len;
		}

		public MemoryStream SaveMemory(){
			byte[] buf= new byte[400];
			int i, nseek;
			MemoryStream ms = new MemoryStream();
			// "II" marks little-endian data and 0x2A is the TIFF magic number; since 4 bytes are
			// already written, the first directory offset stored next is 8.
			ByteFunc.SetString("II",buf,0,2);
			ByteFunc.SetShort(0x2A,buf,2);
			ms.Write(buf,0,4);
			int seeknext = (int)ms.Seek(0,SeekOrigin.Current);
			ByteFunc.SetInt(seeknext+4,buf,0);
			ms.Write(buf,0,4);
			int datapos = GetDataPos();
			// nofdir tracks where the current directory starts, beginning right after the header.
			int nofdir= 8;
			for(i=0;i<m_titem.Count;i++){
				TiffItem ti = (TiffItem)m_titem[i];
				// Pointers into this directory's trailer: the name at +12n+6 (after count, entries
				// and next offset), the number at +25, the X ratio pair at +33 and the Y ratio
				// pair at +41. For nofdir=8 and n=15 the name is at 194.
				int	P269 = nofdir + (ti.idar.Count *12) +6; 
				ti.SetValue(TiffItem.P269,P269);
				int	pathlen = nofdir+ (ti.idar.Count *12) +25;
				ti.SetValue(TiffItem.P270,pathlen);
				int	P282 = nofdir + (ti.idar.Count *12) +33; 
				ti.SetValue(TiffItem.P282,P282);
				int	P283 = nofdir + (ti.idar.Count *12) +41; 
				ti.SetValue(TiffItem.P283,P283);
				nofdir += ti.idar.Count *12 +49;
				// Image data follows all the directories in list order, so each strip offset is
				// the previous one plus that item's Psize.
				ti.SetValue(TiffItem.P273,datapos);
				datapos += ti.GetValue(TiffItem.Psize);
				int pnpos = ti.WriteBuf(buf);
				ms.Write(buf,0,pnpos);
				nseek=0;
				if(i< m_titem.Count -1){
					// After the entries the position is at the next-offset field; adding 47 skips
					// that field and the 19+8+16 trailer bytes to reach the next directory's
					// start. The last item writes 0, which ends TiffOpen's walk.
					nseek=(int)ms.Seek(0,SeekOrigin.Current)+47;
				}
				ByteFunc.SetInt(nseek,buf,0);
				ms.Write(buf,0,4);
				ms.Write(ti.docname,0,19);
				ms.Write(ti.idnumber,0,8);
				ByteFunc.SetInt(ti.xnumerator,buf,0);
				ByteFunc.SetInt(ti.xdenominator,buf,4);
				ByteFunc.SetInt(ti.ynumerator,buf,8);
				ByteFunc.SetInt(ti.ydenominator,buf,12);
				ms.Write(buf,0,16);
			}
			// After all directories, each item's m_dat is written from byte 10, skipping its
			// header, so every item needs an m_dat of at least Psize+10 bytes, which is what
			// AddTiffItem sets up.
			for(i=0;i<m_titem.Count;i++){
				TiffItem ti = (TiffItem)m_titem[i];
				ms.Write(ti.m_dat,10,ti.GetValue(TiffItem.Psize));
			}
			// The stream is returned positioned at its end; seek to 0 before reading it.
			return ms;
		}



		/// <summary>
		/// Writes the same layout as SaveMemory to fname; FileMode.Create replaces any existing
		/// file.
		/// </summary>
		public void Save(string fname){
			byte[] buf= new byte[400];
			int i, nseek;
			FileStream fs = new FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
			//open file
			ByteFunc.SetString("II",buf,0,2);
			ByteFunc.SetShort(0x2A,buf,2);
			fs.Write(buf,0,4);
			int seeknext = (int)fs.Seek(0,SeekOrigin.Current);
			ByteFunc.SetInt(seeknext+4,buf,0);
			fs.Write(buf,0,4);
			
			int datapos = GetDataPos();//start address of image data

			int nofdir= 8;
			for(i=0;i<m_titem.Count;i++){
				TiffItem ti = (TiffItem)m_titem[i];
				int	P269 = nofdir + (ti.idar.Count *12) +6;
				ti.SetValue(TiffItem.P269,P269);
				int	pathlen = nofdir+ (ti.idar.Count *12) +25;
				ti.SetValue(TiffItem.P270,pathlen);
				int	P282 = nofdir + (ti.idar.Count *12) +33;
				ti.SetValue(TiffItem.P282,P282);
				int	P283 = nofdir + (ti.idar.Count *12) +41;
				ti.SetValue(TiffItem.P283,P283);
				nofdir += ti.idar.Count *12 +49;
				ti.SetValue(TiffItem.P273,datapos);
				datapos += ti.GetValue(TiffItem.Psize);
				int pnpos = ti.WriteBuf(buf);
				fs.Write(buf,0,pnpos);
				nseek=0;
				if(i< m_titem.Count -1){
					nseek=(int)fs.Seek(0,SeekOrigin.Current)+47;
				}
				ByteFunc.SetInt(nseek,buf,0);
				fs.Write(buf,0,4);
				fs.Write(ti.docname,0,19);
				fs.Write(ti.idnumber,0,8);
				ByteFunc.SetInt(ti.xnumerator,buf,0);
				ByteFunc.SetInt(ti.xdenominator,buf,4);
				ByteFunc.SetInt(ti.ynumerator,buf,8);
				ByteFunc.SetInt(ti.ydenominator,buf,12);
				fs.Write(buf,0,16);
			}
			for(i=0;i<m_titem.Count;i++){
				TiffItem ti = (TiffItem)m_titem[i];
				fs.Write(ti.m_dat,10,ti.GetValue(TiffItem.Psize));
			}
			fs.Close();
		}
		/// <summary>
		/// Builds the same bytes as SaveMemory, then seeks back to the start and copies them out
		/// into an array.
		/// </summary>
		public byte[] GetBuf(){
			byte[] buf= new byte[400];
			int i, nseek;
			MemoryStream fs = new MemoryStream();
			ByteFunc.SetString("II",buf,0,2);
			ByteFunc.SetShort(0x2A,buf,2);
			fs.Write(buf,0,4);
			int seeknext = (int)fs.Seek(0,SeekOrigin.Current);
			ByteFunc.SetInt(seeknext+4,buf,0);
			fs.Write(buf,0,4);
			
			int datapos = GetDataPos();//start address of image data

			int nofdir= 8;
			for(i=0;i<m_titem.Count;i++){
				TiffItem ti = (TiffItem)m_titem[i];
				int	P269 = nofdir + (ti.idar.Count *12) +6;
				ti.SetValue(TiffItem.P269,P269);
				int	pathlen = nofdir+ (ti.idar.Count *12) +25;
				ti.SetValue(TiffItem.P270,pathlen);
				int	P282 = nofdir + (ti.idar.Count *12) +33;
				ti.SetValue(TiffItem.P282,P282);
				int	P283 = nofdir + (ti.idar.Count *12) +41;
				ti.SetValue(TiffItem.P283,P283);
				nofdir += ti.idar.Count *12 +49;
				ti.SetValue(TiffItem.P273,datapos);
				datapos += ti.GetValue(TiffItem.Psize);
				int pnpos = ti.WriteBuf(buf);
				fs.Write(buf,0,pnpos);
				nseek=0;
				if(i< m_titem.Count -1){
					nseek=(int)fs.Seek(0,SeekOrigin.Current)+47;
				}
				ByteFunc.SetInt(nseek,buf,0);
				fs.Write(buf,0,4);
				fs.Write(ti.docname,0,19);
				fs.Write(ti.idnumber,0,8);
				ByteFunc.SetInt(ti.xnumerator,buf,0);
				ByteFunc.SetInt(ti.xdenominator,buf,4);
				ByteFunc.SetInt(ti.ynumerator,buf,8);
				ByteFunc.SetInt(ti.ydenominator,buf,12);
				fs.Write(buf,0,16);
			}
			for(i=0;i<m_titem.Count;i++){
				TiffItem ti = (TiffItem)m_titem[i];
				fs.Write(ti.m_dat,10,ti.GetValue(TiffItem.Psize));
			}
			fs.Flush();
			byte[] rv= new byte[fs.Length];
			fs.Seek(0,SeekOrigin.Begin);
			fs.Read(rv,0,rv.Length);
			fs.Close();
			return rv;
		}

		/// <summary>
		/// Nothing is released here: TiffOpen keeps no reference to the stream, so closing it after
		/// a successful Open is up to the caller.
		/// </summary>
		public void Close(){
			if(m_nimagetype==TIFF){
			}
		}
	}
}
