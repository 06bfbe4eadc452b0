/*
 * Collects bit maps in memory and writes them out as .idx files under the directory dn, with
 * idcount.dat tracking how many positions each division holds. There are three maps per level
 * (m_kms, m_mms, m_sms), with one KSIZE-byte row per code. The constructor reads the last
 * idcount.dat line, which sets DivNo and AddAdjust. SetMap then marks bits. WriteTempFile appends
 * the marked bits to each level's idx files, one tab-separated line per division is rewritten
 * through WriteMCount, and the buffers are zeroed for the next batch. When a batch would push a
 * division past DivCount, the overflow goes into a second division.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Xml.Serialization;
using quaneTro;

namespace cyviVo
{
	/// <summary>
	/// TohCdInfo の概要の説明です。
	/// </summary>
	public class TohCdInfo
	{
		/// <summary>
		/// Each row holds KSIZE*8 = 32000 bits, and SetMap wraps positions modulo that.
		/// </summary>
		public int KSIZE=4000;//1024;
		public int m_cdid=-1;
		public int count;
		public int lvl;
		public byte [][] m_kms;//根引き用mapファイル
		public byte [][] m_mms;//店名引き用mapファイル
		public byte [][] m_sms;//細目引き用mapファイル
		/// <summary>
		/// Row counts of the three maps, so one level's m_kms takes 4340*4000 = 17,360,000 bytes.
		/// </summary>
		public int ZBase=4340;
		public int KBase=5329;
		public int SBase=5184;
		public string m_cdn="";
		/// <summary>
		/// When a division's recorded count reaches exactly this value, GetLastDivCount starts the
		/// next division.
		/// </summary>
		public int DivCount=10000000;
		public int DivNo=-1;

		public int no;
		public string fname;
		public byte[] bc = new byte[8];
		public FileStream msfs;
		public byte [][] msbuf;
		public byte [][][] m_lcbuf;

		public MemoryStream mmap;//モザイクポジションファイル用
		public ByteFunc m_bf=new ByteFunc();
		public string dn;

		public int AddAdjust;

		public TohCdInfo(string ldn,int id, int lcount, int llvl, string cdn)
		{
			// GetLastDivCount also sets DivNo. AddAdjust is nonzero when the last division ends
			// inside a byte; for example, a count of 12 gives 4.
			int ldivno = this.GetLastDivCount(ldn+"\\idcount.dat");
			this.AddAdjust = ldivno % 8;
			this.m_cdn = cdn;
			this.dn=ldn;
			this.fname="cd-"+id.ToString();
			this.m_cdid=id;
			this.count=lcount;
			this.lvl=llvl;
			this.m_kms=new byte[llvl][];
			this.m_mms=new byte[llvl][];
			this.m_sms=new byte[llvl][];
			this.mmap=new MemoryStream();
			for(int i=0;i<llvl;i++){
				this.m_kms[i]=new byte[ZBase*KSIZE];
				this.m_mms[i]=new byte[KBase*KSIZE];
				this.m_sms[i]=new byte[SBase*KSIZE];
			}
			this.no=0;
			this.bc[0]=1;
			this.bc[1]=2;
			this.bc[2]=4;
			this.bc[3]=8;
			this.bc[4]=16;
			this.bc[5]=32;
			this.bc[6]=64;
			this.bc[7]=128;
		}

		public int InitTohCd(){int rt=0;
			return(rt);
		}
		public void InitMsBuf(){
		}

		/// <summary>
		/// Sums column 1 over every line of idcount.dat, while cdno and mcnt keep only the last
		/// line's columns 0 and 2. A missing file gives 0 for all three.
		/// </summary>
		public int GetTotalCount(ref int mcnt,ref int cdno){int rt=0;
			//idcount.dat
			mcnt=0;
			cdno=0;
			string idname = this.dn+"\\idcount.dat";
			if(File.Exists(idname)){
				StreamReader sr = new StreamReader(idname);
				string line = sr.ReadLine();
				while(line != null){
					string[] cols = line.Split('\t');
					cdno = System.Convert.ToInt32(cols[0]);
					rt += System.Convert.ToInt32(cols[1]);
					mcnt = System.Convert.ToInt32(cols[2]);
					line = sr.ReadLine();
				}
				sr.Close();
			}
			return(rt);
		}

		/// <summary>
		/// Widens each level's map.dat from omcnt to nmcnt bits per row. Reads only fill the first
		/// omcnt/8+1 bytes of ib, so the added bytes stay zero. For example, omcnt=20 and nmcnt=40
		/// read 3 bytes and write 6. A missing file becomes ZBase rows of zeros.
		/// </summary>
		public void ExMapFunc(string dn, int zlvl,int omcnt,int nmcnt){int i,j;
			byte[] ib=new byte[nmcnt/8+1];//テンポラリのバッファ
			for (i=0;i<zlvl;i++) {
				//乗っけるターゲットのフォルダの確認

				//mapのオーバーレイ
				string dname=dn+"\\lvl"+i.ToString();
				if(!Directory.Exists(dname)){
					Directory.CreateDirectory(dname);
				}
				dname = dn+"\\lvl"+i.ToString() + "\\map.dat";
				if(File.Exists(dname)){
					//既存のマップをテンポラリに変更
					string oldfname = dn+"\\lvl"+i.ToString() + "\\map.dat$$$";
					// The old map is renamed aside so the widened copy can be created under the
					// same name.
					File.Move(dname,oldfname);
					FileStream fs = new FileStream(oldfname,FileMode.Open);
					FileStream fs2 = new FileStream(dname,FileMode.Create,FileAccess.ReadWrite);
					for(int k=0;k<this.ZBase;k++){
						fs.Read(ib,0,(omcnt/8+1));
						fs2.Write(ib,0,(nmcnt/8+1));
					}
					fs2.Close();fs.Close();
					File.Delete(oldfname);
				}else{
					FileStream fs = new FileStream(dname,FileMode.Create,FileAccess.ReadWrite);
					for(int k=0;k<this.ZBase;k++){
						fs.Write(ib,0,(nmcnt/8+1));
					}
					fs.Close();
				}
			}
		}

		/// <summary>
		/// Returns column 1 of the last line whose column 0 equals cdno as text, or -1 if the file
		/// is missing or no line matches.
		/// </summary>
		public int GetMCount(string fname, int cdno){int rt=-1;
			if(File.Exists(fname)){
				StringUtil su = new StringUtil();
				string pickid = su.ReadFileString(fname);
				StringReader sr = new StringReader(pickid);
				string line="";
				line = sr.ReadLine();
				while(line != null){
					string[] cols = line.Split('\t');
					if(cols[0] == cdno.ToString()){
						rt=System.Convert.ToInt32(cols[1]);
					}
					line = sr.ReadLine();
				}
			}
			return(rt);
		}

		/// <summary>
		/// Rebuilds the whole file. Each line whose id matches gets the new count, an empty third
		/// column and cdn; other lines are kept; if no line matched, one is appended.
		/// </summary>
		public void WriteMCount(string fname, int cdid, int count,string cdn){
			StringUtil su = new StringUtil();
			int flg=0;
			string ws="";
			if(File.Exists(fname)){
				string pickid = su.ReadFileString(fname);
				StringReader sr = new StringReader(pickid);
				string line="";
				line = sr.ReadLine();
				while(line != null){
					string[] cols = line.Split('\t');
					if(cols[0] == cdid.ToString()){
						ws+=cols[0]+"\t"+count.ToString()+"\t\t"+cdn+"\r\n";
						flg=1;
					}else{
						ws+=line+"\r\n";
					}
					line = sr.ReadLine();
				}
			}
			if(flg == 0){
				ws+=cdid.ToString()+"\t"+count.ToString()+"\t\t"+cdn+"\r\n";
			}
			su.WriteFileString(fname,ws);
		}

		//mapの結合問題
		//既存のバッファに新規のバッファをくっつけるだけ
		public byte[] MargeBuf(FileStream fs, int mcnt, MemoryStream ms, int cnt,int ron){
			ByteFunc bf=new ByteFunc();
			ms.Flush();
			ms.Seek(0,SeekOrigin.Begin);
			byte[] rb = new byte[this.ZBase*((mcnt + ron -1)/8+1)];
			byte[] map = new byte[(cnt-1)/8+1];
			for(int i=0;i<this.ZBase;i++){
				fs.Read(rb,i*((mcnt+ron-1)/8+1),(mcnt-1)/8+1);
				ms.Read(map,0,map.Length);
				for(int j=0;j<ron;j++){
					if(bf.bm_qus(map,j)==1){
						bf.bm_set(rb,i*((mcnt+ron-1)/8+1),mcnt+j);
					}
				}
			}
			fs.Seek(0,SeekOrigin.Begin);
			fs.Write(rb,0,rb.Length);
			return(rb);
		}

		//returns: ファイルから最後の行を取ってこれる
		public int GetLastDivCount(string fname){int rt=0; this.DivNo=0;
			if(File.Exists(fname)){
				StringUtil su = new StringUtil();
				string pickid = su.ReadFileString(fname);
				StringReader sr = new StringReader(pickid);
				string line="";
				string wkl="";
				wkl = sr.ReadLine();
				while(wkl != null){
					if(wkl!=""){
						line=wkl;
					}
					wkl = sr.ReadLine();
				}
				if(line != ""){
					string[] cols = line.Split('\t');
					DivNo=System.Convert.ToInt32(cols[0]);
					rt=System.Convert.ToInt32(cols[1]);
					if(rt==DivCount){
						rt=0;
						DivNo++;
					}
				}
			}
			return(rt);
		}

		/// <summary>
		/// Like a remainder, except that exact multiples map to divcnt: 25,10 gives 5 and 20,10
		/// gives 10. A divcnt of 0 throws.
		/// </summary>
		public int GetDivCount(int zcnt,int divcnt){int x;
			x=zcnt%divcnt;
			if(x==0){
				x=divcnt;
			}
			return(x);
		}
		public void MakeIdxFunc(string fname, byte[] buf, int zmcnt, int lflg, int[] divs, int no, int n,int wlen,int bbase){
			//zmcnt:既存のコードの数
			//bbase=ZBase or KBase or SBase; fmap or kmap or smap
			//マップファイルが今回のデータを反映していない場合はそのまま全部１で出力
			ByteFunc bf=new ByteFunc();
			// n==0 appends this batch to the current division's file; otherwise it writes the
			// overflow division fresh.
			if(n==0){
				//HEADのツナギ
				if(divs[0]==0){
					//反映していない場合
					FileStream fs = new FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
					// No earlier bits exist, so only the first (divs[2]-1)/8+1 bytes of each
					// buffer row are written.
					int h = (divs[2]-1)/8+1;
					byte[] w = new byte[h];
					for(int i=0;i<bbase;i++){
						ByteFunc.SubByte(w,0,buf,i*KSIZE,h);
						fs.Write(w,0,h);
					}
					fs.Close();
					return;
				}else{
					string name0 = fname+"$$$";
					File.Move(fname,name0);
					FileStream fh = new FileStream(name0,FileMode.Open);
					// Rows grow to the division's new bit count divs[3]; the old row fills the
					// first (divs[0]-1)/8+1 bytes.
					int bytec = (divs[3]-1)/8+1;	//double check
					byte[] h1 = new byte[bytec];
						FileStream fs = new FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
						for(int i=0;i<bbase;i++){
							fh.Read(h1,0,(divs[0]-1)/8+1);
							// With a partial last byte, the first new byte is ORed into it and the
							// rest follow. With a byte-aligned end, for example divs[0]=16, the
							// new bytes start at index 2.
							if(this.AddAdjust > 0){
								//４ｂｙｔｅはコピーして、跨る桁では１で補完
								h1[((divs[0]-1)/8)]|=buf[(i*KSIZE)];
								for(int j=1;j<(wlen-1)/8+1;j++){
									h1[((divs[0]-1)/8)+j]=buf[((i*KSIZE)+j)];
								}
							}else{
								//８ｂｙｔｅはコピーして、跨る桁では１で補完
								for(int k=0;k<((wlen-1)/8+1);k++){
									
									h1[((divs[0]-1)/8)+1+k]=buf[((i*KSIZE)+k)];
								}
							}
							fs.Write(h1,0,bytec);
						}
						fs.Close();
					fh.Close();
					File.Delete(name0);
				}
			}else{
				FileStream fs = new FileStream(fname,FileMode.Create,FileAccess.ReadWrite);
				byte[] w = new byte[(divs[4]-1)/8+1];
				for(int i=0;i<bbase;i++){
					bf.bm_zero(w);
					// Moves the bits past the DivCount boundary to the start of the new division's
					// row. For example, divs[0]=9,999,990 and no=30 move bits 10..29 to 0..19.
					for(int j=0;j<no-(DivCount-divs[0]);j++){
						if(bf.bm_qus(buf,i*KSIZE,DivCount-divs[0]+j)==1){
							bf.bm_set(w,0,j);
						}
					}
					fs.Write(w,0,w.Length);
				}
				fs.Close();
			}
		}

		//テンポラリファイルの書き出し
		public void WriteTempFile(int zlvl,int len, int cmod){
			// A non-positive len writes nothing and leaves the buffers intact.
			if(len>0){//writeして良い行があった場合
				if(!Directory.Exists(this.dn)){
					Directory.CreateDirectory(this.dn);
				}
				string idcountn = this.dn+"\\idcount.dat";
				int ldivno=this.GetLastDivCount(idcountn);//テンポラリファイルのbit数を取得
				int i,j;
				//マップの結合の後、ディレクトリのidcount.datを見て周りながらディレクトリ継続情報を作るかどうかを決めて
				//５桁・・・とかって識別する
				int ngrp=1;//作るディレクトリ数
				int[] divs=new int[5];//[0]start,[1]number,[2]count,[3]lastdivmax,[4]nextdivmax
				// For example, with ldivno=9,999,990 and no=30, the sum exceeds 10,000,000, giving
				// two groups, with divs[4]=20 bits for the new division.
				if (ldivno+this.no > this.DivCount){//DivCountのしきい値を超えていれば追加で１ディレクトリを作る
					ngrp=2;
					divs[0]=ldivno;
					divs[1]=2;
					divs[2]=this.no;
					divs[3]=this.DivCount;
					divs[4]= ldivno + this.no-this.DivCount;
				}else{//notover
					divs[0]=ldivno;
					divs[1]=1;
					divs[2]=this.no;
					divs[3]=ldivno+len-cmod;
					divs[4]=0;
				}
				for (i=0;i<zlvl;i++){
					int ckt=ldivno;
					//ngrpは適当に何套かディレクトリ作るための入れ物
					for(int k=0;k<ngrp;k++){
						int cflg=0;
						// The flag is set once this group's upper bound passes count.
						if((k+1)*DivCount > count){
							cflg=1;
						}
						//今回の解析結果mapをファイル（現在のモザイクマップ＋取り込んだマップ）サイズに合わせて結合
						this.MakeIdxFunc(this.dn+"\\"+"map-"+i.ToString()+".idx",this.m_kms[i],ckt,cflg,divs,this.no,k,len,this.ZBase);
						this.MakeIdxFunc(this.dn+"\\"+"kmap-"+i.ToString()+".idx",this.m_mms[i],ckt,cflg,divs,this.no,k,len,this.KBase);
						this.MakeIdxFunc(this.dn+"\\"+"smap-"+i.ToString()+".idx",this.m_sms[i],ckt,cflg,divs,this.no,k,len,this.SBase);
						//レベルゼロの時だけcount.datを更新する
						if(i==0){
							if(k==0){
								this.WriteMCount(idcountn,k+DivNo,divs[3],this.m_cdn);
							}else{
								this.WriteMCount(idcountn,k+DivNo,(ldivno+this.no)%DivCount - cmod,this.m_cdn);
							}
						}
						// Groups after the first start with no existing bits.
						ckt=0;
					}
				}
				// After a flush the division ends on a fresh batch, so byte merging restarts
				// unadjusted.
				this.AddAdjust=0;
				//バッファのリフレッシュ
				//[2003-03-23]no bufことzeroリフレッシュ
				for(i=0;i<this.m_kms.Length;i++){
					for(j=0;j<this.m_kms[i].Length;j++){
						this.m_kms[i][j]=0;
					}
				}
				for(i=0;i<this.m_mms.Length;i++){
					for(j=0;j<this.m_mms[i].Length;j++){
						this.m_mms[i][j]=0;
					}
				}
				for(i=0;i<this.m_sms.Length;i++){
					for(j=0;j<this.m_sms[i].Length;j++){
						this.m_sms[i][j]=0;
					}
				}
			}
		}

		/// <summary>
		/// bk 0 selects m_kms, bk 1 selects m_mms, and any other value selects m_sms. Negative
		/// pcode or a level at or beyond lvl is ignored, and pcode must be below that map's row
		/// count. For example, no=32005 sets bit 5 of row pcode.
		/// </summary>
		public void SetMap(int lvl, int pcode, int no, int bk){
			//pcode:マップポインタ店舗では＞０
			//レベルファイル内のポインタが-1　or レベルファイルにポイントされた（オーバーフローの為）
			//fakemap分割出力の回避　２８４０店　　pcode=4779
			if((pcode>-1) && (lvl<this.lvl)){
				if(bk==0)this.m_bf.bm_set(this.m_kms[lvl],pcode*KSIZE,no%(KSIZE*8));
				else if(bk==1)this.m_bf.bm_set(this.m_mms[lvl],pcode*KSIZE,no%(KSIZE*8));
				else this.m_bf.bm_set(this.m_sms[lvl],pcode*KSIZE,no%(KSIZE*8));
			}
		}

		/// <summary>
		/// Appends mid to mmap as four bytes encoded by ByteFunc.SetInt.
		/// </summary>
		public void WriteMPos(int mid){
			byte[] bs = new byte[4];
			ByteFunc.SetInt(mid,bs,0);
			mmap.Write(bs,0,4);
		}
	}
}
