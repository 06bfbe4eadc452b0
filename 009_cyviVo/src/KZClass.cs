/*
 * Builds and searches a character-trigram index over a directory. KZAddFile normalizes one
 * document's text, cuts it into three-character grams with their positions and writes a sorted
 * temporary file per document. TohClose merges those files with the existing index into zkkey.pos
 * (12-byte pointers), numbered zkkey-N.dat files (key plus document numbers) and zkpos-N.dat files
 * (per-document position lists). Searches find keys by binary search over zkkey.pos and turn
 * document lists into bitmaps with one bit per document, combined through ByteFunc. Position lists
 * and the per-document offsets in sdo.pos serve phrase, proximity, section and scoring queries.
 * Total, loaded by Open or TohOpen, sizes every bitmap, and building needs TohOpen, then KZAddFile
 * per document, then TohClose.
 */
using System; 
using System.Xml;
using System.IO;
using System.Text;
using System.Collections;
using quaneTro;

namespace cyviVo
{
	public class KZClass
	{
		/// <summary>
		/// Reader over the previous index, renamed with the $$$ suffix, during a merge; its pending
		/// key is tagged with slot -1 in the merge structures.
		/// </summary>
		public KZClass.DataReader m_brd;

		/// <summary>
		/// Size threshold in bytes: once a zkkey-N.dat or zkpos-N.dat file grows past it, the merge
		/// closes both and starts the next file number.
		/// </summary>
		public int DATADIV = 1000000000;
		/// <summary>
		/// Grams are stored and compared as bytes in this encoding, so key order in the index is
		/// the byte order of the encoded text.
		/// </summary>
		public System.Text.Encoding m_enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
		public string m_dn = "";
		public int AddCount;
		/// <summary>
		/// Holds the document numbers added since TohOpen; the merge replaces each entry in place
		/// with a TmpReader whose ci is its index here.
		/// </summary>
		public System.Collections.ArrayList m_tnar = new System.Collections.ArrayList();
		/// <summary>
		/// Stays -1 until Open or TohOpen runs; NKensaku sizes its result bitmap from it.
		/// </summary>
		public int Total = -1;
		public ByteFunc m_bf = new ByteFunc();
		/// <summary>
		/// Collects one 12-byte record per added document (end of ABJ section, end of CLJ section,
		/// gram count); TohClose appends them to sdo.pos, where searches read document k at offset
		/// k*12, so append order has to match document numbers.
		/// </summary>
		public MemoryStream sdoms;
		public bool Debug;
		long minmlong = (long)281474976710656;

		public KZClass()
		{
		}

		/// <summary>
		/// Only records the directory and loads Total; index files are opened inside each search
		/// call, so nothing stays open between calls.
		/// </summary>
		public bool Open(string dn)
		{
			m_dn = dn;
			ReadTotal();
				return true;
		}
		public void Close()
		{
		}

		/// <summary>
		/// One matched key: its key file number (fsno), the offset of its position block in
		/// zkpos-fsno.dat (pno), its document numbers, and, once loaded, the position block whose
		/// entries follow the same order as Nos.
		/// </summary>
		public class KeyPosInfo
		{
			public int[] Nos = null;
			public int fsno = -1;
			public int pno = -1;
			public byte[] pbuf = null;
		}

		/// <summary>
		/// Opens zkkey-0.dat, zkkey-1.dat and so on up to the first missing number, so the array
		/// index equals the file number stored in zkkey.pos; returns null rather than an empty
		/// array when zkkey-0.dat is absent.
		/// </summary>
		public FileStream[] OpenKeyFiles(string dn)
		{
			ArrayList araf = new ArrayList();
			int pend = 0;
			int fno = 0;
			FileStream fs;
			while(pend == 0){
				if(File.Exists(dn+"\\zkkey-"+fno.ToString()+".dat")){
					fs = new FileStream(dn+"\\zkkey-"+fno.ToString()+".dat",FileMode.Open,FileAccess.Read);
					araf.Add(fs);
					fno++;
				}else{
					pend = 1;
				}
			}

			FileStream[] sraf = null;
			if(araf.Count > 0){
				sraf = new FileStream[araf.Count];
				for(int i=0;i<araf.Count;i++){
					sraf[i] = (FileStream)araf[i];
				}
			}
			return sraf;
		}

		/// <summary>
		/// Same numbering rule as OpenKeyFiles, so index i here is zkpos-i.dat.
		/// </summary>
		public FileStream[] OpenPosFiles(string dn)
		{
			ArrayList araf = new ArrayList();
			int pend = 0;
			int fno = 0;
			FileStream fs;
			while(pend == 0){
				if(File.Exists(dn+"\\zkpos-"+fno.ToString()+".dat")){
					fs = new FileStream(dn+"\\zkpos-"+fno.ToString()+".dat",FileMode.Open,FileAccess.Read);
					araf.Add(fs);
					fno++;
				}else{
					pend = 1;
				}
			}

			FileStream[] sraf = null;
			if(araf.Count > 0){
				sraf = new FileStream[araf.Count];
				for(int i=0;i<araf.Count;i++){
					sraf[i] = (FileStream)araf[i];
				}
			}
			return sraf;
		}

		public void CloseFiles(FileStream[] fs)
		{
			for(int i=0;i<fs.Length;i++){
				fs[i].Close();
			}
		}

		/// <summary>
		/// Reads zkkey.pos record mp (file number, key offset, position offset) and the
		/// length-prefixed key it points to. The key stream is left just past the key bytes, which
		/// is where callers read the 4-byte document count next, so nothing may read fss[fsno] in
		/// between.
		/// </summary>
		public string GetKeyValue(FileStream ms,FileStream[] fss,int mp,ref int fsno,ref int ppos)
		{
			byte[] ba = new byte[12];
			ms.Seek(mp*12,SeekOrigin.Begin);
			ms.Read(ba,0,12);
			fsno = ByteFunc.SubInt(ba,0);
			int pos = ByteFunc.SubInt(ba,4);
			ppos = ByteFunc.SubInt(ba,8);
			fss[fsno].Seek(pos,SeekOrigin.Begin);
			fss[fsno].Read(ba,0,1);
			int ml = ByteFunc.SubByte(ba,0);
			byte[] bk = new byte[ml];
			fss[fsno].Read(bk,0,ml);
			string key = ByteFunc.SubString(bk,0,ml);
			return key;
		}

		/// <summary>
		/// Finds dat in the sorted zkkey.pos: bisection narrows [big, sml] until fewer than 64
		/// records remain, then a linear scan finishes. Returns the record number on an exact
		/// match, -2 with no set to the first greater key, or -1 for an empty file or when every
		/// key is smaller; key, fsno and ppos describe the last record read.
		/// </summary>
		public int GetFirstKey(FileStream pfs,FileStream[] fss,Regcmp reg,string dat,ref string key,ref int no,ref int fsno,ref int ppos)
		{
			int big = 0;
			if(pfs.Length == 0) return -1;
			int sml = (int)pfs.Length/12 - 1;
			while(true){
				// With 1000 records the loop tests record 499, then 249 or 749, and so on until
				// the gap drops below 64.
				if(sml-big<64){
					break;
				}
				int no2 = big+(sml-big)/2;
				key = GetKeyValue(pfs,fss,no2,ref fsno,ref ppos);
				// The sign picks the half: positive moves the upper bound to no2, negative the
				// lower bound; bounds move to no2 itself, and the final scan covers both ends.
				int cks = reg.miRegcmp(key,dat);
				if(cks == 0){
					no = no2;
					return no2;
				}else if(cks > 0 ){
					sml = no2;
				}else if(cks < 0){
					big = no2;
				}
			}
			// The scan stops at the first key that compares greater, which in a sorted file is
			// where dat would be inserted; NKensaku's prefix mode starts its walk there.
			for(int i=big;i<sml+1;i++){
				key = GetKeyValue(pfs,fss,i,ref fsno,ref ppos);
				int cks = reg.miRegcmp(key,dat);
				if(cks == 0){
					no = i;
					return i;
				}else if(cks > 0){
					no = i;
					return -2;
				}
			}

			return -1;
		}

		/// <summary>
		/// Reads ocnt document numbers from the key file, continuing from where the count was read,
		/// and sets each one's bit in ret. With kpiar given it also records a KeyPosInfo so the
		/// caller can load this key's position block from pno later.
		/// </summary>
		public void SetResult(ByteFunc bf,byte[] ret,FileStream[] fss,ArrayList kpiar,int fsno,int pno,int ocnt)
		{
			byte[] bb = null;
			if(kpiar != null){
				KZClass.KeyPosInfo kpi = new KZClass.KeyPosInfo();
				kpi.fsno = fsno;
				kpi.pno = pno;
				kpi.Nos = new int[ocnt];
				bb = new byte[ocnt*8];
				fss[fsno].Read(bb,0,ocnt*8);
				for(int i=0;i<ocnt;i++){
					int fp = ByteFunc.SubInt(bb,i*4);
					bf.bm_set(ret,fp);
					kpi.Nos[i] = fp;
				}
				kpiar.Add(kpi);
			}else{
				bb = new byte[ocnt*8];
				fss[fsno].Read(bb,0,ocnt*8);
				for(int i=0;i<ocnt;i++){
					int fp = ByteFunc.SubInt(bb,i*4);
					bf.bm_set(ret,fp);
				}
			}
		}

		/// <summary>
		/// Returns a bitmap of (Total-1)/8+1 bytes, one bit per document; 20 documents give 19/8+1
		/// = 3 bytes. With wcflg set only a key equal to moji counts; otherwise every consecutive
		/// key whose first moji.Length characters equal moji is merged in, starting where
		/// GetFirstKey stopped.
		/// </summary>
		public byte[] NKensaku(ByteFunc bf,FileStream pfs,FileStream[] fss,Regcmp reg,string moji,bool wcflg,ArrayList kpiar)
		{
			byte[] ret = new byte[(Total-1)/8+1];
			byte[] bb = new byte[12];
			int no = -1;
			int fsno = -1;
			int ppos = -1;
			string key = "";
			if(wcflg){
				if(GetFirstKey(pfs,fss,reg,moji,ref key,ref no,ref fsno,ref ppos) > -1){
					// Valid only right after GetKeyValue, which leaves the key file at the count
					// field.
					fss[fsno].Read(bb,0,4);
					int ocnt = ByteFunc.SubInt(bb,0);
					if(ocnt > 0){
						SetResult(bf,ret,fss,kpiar,fsno,ppos,ocnt);
					}
				}
			}else{
				int wflg = GetFirstKey(pfs,fss,reg,moji,ref key,ref no,ref fsno,ref ppos);
				// no is set both for an exact hit and for the first greater key (the -2 result),
				// and either can start the prefix run.
				if(no > -1){
					string k2 = key.Length < moji.Length ? key : key.Substring(0,moji.Length);
					wflg = StringUtil.pnetStrcmp(k2,moji);
					if(wflg == 0){
						int pend = 0;
						int nmax = (int)pfs.Length/12;
						while(pend == 0){
							fss[fsno].Read(bb,0,4);
							int ocnt = ByteFunc.SubInt(bb,0);
							if(ocnt > 0){
								SetResult(bf,ret,fss,kpiar,fsno,ppos,ocnt);
							}
							// Walks forward one record at a time; GetKeyValue repositions the key
							// file, so the next count read belongs to the new key. The run ends at
							// the first key whose prefix differs or at the last record.
							if(no+1<nmax){
								key = GetKeyValue(pfs,fss,++no,ref fsno,ref ppos);
								k2 = key.Length < moji.Length ? key : key.Substring(0,moji.Length);
								wflg = StringUtil.pnetStrcmp(k2,moji);
								if(wflg != 0){
									pend = 1;
								}
							}else{
								pend = 1;
							}
						}
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Slides a three-character window over txt and returns each full window as encoded bytes:
		/// 'ABCD' gives 'ABC' and 'BCD', and text shorter than three characters gives an empty
		/// list.
		/// </summary>
		public ArrayList GetNGramMoji(string txt)
		{
			ArrayList ar = new ArrayList();
			KZClass.KZMojiInfo kzmi = new KZMojiInfo();
			kzmi.m_enc = m_enc;
			char[] sc = txt.ToCharArray();
			for(int i=0;i<sc.Length;i++)
			{
				kzmi.SetChar(sc[i]);
				byte[] mb = kzmi.GetMoji();
				if(mb != null)
					ar.Add(mb);
			}
			return ar;
		}

		/// <summary>
		/// Normalizes a query the way KZAddFile normalizes documents: CCInfo converts each
		/// character with the next one as lookahead, and ignored characters and punctuation (MType
		/// 1) are dropped.
		/// </summary>
		public string ConvZK(string moji)
		{
			string mb = "";
			KZClass.CCInfo cc = new CCInfo();
			char[] sc = moji.ToCharArray();
			for(int i=0;i<sc.Length;i++)
			{
				if(i<sc.Length-1)
					cc.ConvChar(sc[i],sc[i+1]);
				else
					cc.ConvChar(sc[i],'\0');
				if(cc.Ig == false && cc.MType == 0)mb += cc.Rc;
			}
			return mb;
		}

		/// <summary>
		/// Routes by normalized length: over three characters ANDs the bitmaps of every trigram
		/// (for 'ABCDE' a document needs ABC, BCD and CDE), exactly three looks up one key, and
		/// fewer runs a prefix search. Only the first trigram's key details go into kpiar, so later
		/// position checks use that trigram alone.
		/// </summary>
		public byte[] ZKensaku(ByteFunc bf,FileStream pfs,FileStream[] fss,Regcmp reg,string moji,ArrayList kpiar)
		{
			byte[] ret = null;
			moji = ConvZK(moji);
			int slen = moji.Length;
			if(slen > 3){
				ArrayList ar = GetNGramMoji(moji);
				for(int i=0;i<ar.Count;i++){
					string ws = m_enc.GetString((byte[])ar[i]);
					if(ret == null){
						ret = NKensaku(bf,pfs,fss,reg,ws,true,kpiar);
					}else{
						byte[] bb = NKensaku(bf,pfs,fss,reg,ws,true,null);
						bf.bm_and(ret,bb,0);
					}
				}
			}else if(slen == 3){
				ret = NKensaku(bf,pfs,fss,reg,moji,true,kpiar);
			}else{
				ret = NKensaku(bf,pfs,fss,reg,moji,false,kpiar);
			}
			return ret;
		}

		/// <summary>
		/// Handles 'word*ABJ' and 'word*CLJ': after the normal match, each hit document's positions
		/// are tested against its sdo.pos record, and documents with no position strictly inside
		/// the section lose their bit. ABJ means (0, end of ABJ) and CLJ means (end of ABJ, end of
		/// CLJ); any other name leaves both bounds 0, so no position qualifies. ht receives the
		/// in-section count per document.
		/// </summary>
		public byte[] SKensaku(ByteFunc bf,FileStream pfs,FileStream[] fss,FileStream[] fsps,Regcmp reg,string moji,string sdo,Hashtable ht)
		{
			byte[] ans = null;
			// Without sdo.pos the method returns null, the same as no match.
			if(File.Exists(m_dn+"\\sdo.pos")){
				if(ht == null){
					ht = new Hashtable();
				}
				FileStream sdop = new FileStream(m_dn+"\\sdo.pos",FileMode.Open,FileAccess.Read);
				ArrayList fspar = new ArrayList();
				byte[] lsdb = new byte[12];
				ans = ZKensaku(bf,pfs,fss,reg,moji,fspar);
				if(ans != null){
					for(int e=0;e<fspar.Count;e++){
						KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)fspar[e];
						fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
						fsps[kpi.fsno].Read(lsdb,0,4);
						int pbuflen = ByteFunc.SubInt(lsdb,0);
						kpi.pbuf = new byte[pbuflen];
						fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
						byte[] jb = null;
						int pos = 0;
						int jln = -1;
						int i = 0;
						pos = 0;
						// The block holds one length-prefixed entry per number in kpi.Nos, in the
						// same order, so i tracks which document the entry at pos belongs to;
						// entries of documents already cleared are skipped by their length.
						while(pos < kpi.pbuf.Length){
							if(bf.bm_qus(ans,kpi.Nos[i]) == 1){
								sdop.Seek(kpi.Nos[i]*12,SeekOrigin.Begin);
								sdop.Read(lsdb,0,12);
								int sp0 = ByteFunc.SubInt(lsdb,0);
								int sp1 = ByteFunc.SubInt(lsdb,4);
								int s0 = 0;
								int s1 = 0;
								if(sdo=="ABJ"){
									s0 = 0;
									s1 = sp0;
								}else if(sdo=="CLJ"){
									s0 = sp0;
									s1 = sp1;
								}
								jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
								jb = new byte[jln];
								ByteFunc.SubByte(jb,kpi.pbuf,pos,jln);pos += jln;
								ArrayList jar = ReadJun(jb);
								for(int j=0;j<jar.Count;j++){
									int jun = (int)jar[j];
									if(s0<jun && jun < s1){	
										if(ht[kpi.Nos[i]] == null)
											ht[kpi.Nos[i]] = (int)1; 
										else{
											int jn = (int)ht[kpi.Nos[i]];
											ht[kpi.Nos[i]] = jn+1;
										}
									}else if(jun > s1){
										j = jar.Count;
									}
								}
								if(ht[kpi.Nos[i]] == null)
									bf.bm_unset(ans,kpi.Nos[i]);
							}else{
								jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
								pos += jln;
							}
							i++;
						}
					}
				}
				sdop.Close();
			}
			return ans;
		}

		/// <summary>
		/// Matches moji like ZKensaku, optionally limited to map, and adds a score per document to
		/// ht from where its positions fall: before sp0 (end of ABJ), from sp0 to sp1 (end of CLJ),
		/// or from sp1 on, sp2 being the gram total. Each region scores count*ptotal*100/length +
		/// count*(100-ptotal)/100, times xab or xcl for the first two. Two hits in a 100-gram
		/// region with ptotal 50 and xab 3 give (100+1)*3 = 303, all integer arithmetic.
		/// </summary>
		public byte[] SSKensaku(ByteFunc bf,FileStream pfs,FileStream[] fss,FileStream[] fsps,Regcmp reg,string moji,byte[] map,Hashtable ht,int xab,int xcl,int ptotal)
		{
			byte[] ans = null;
			if(File.Exists(m_dn+"\\sdo.pos")){
				FileStream sdop = new FileStream(m_dn+"\\sdo.pos",FileMode.Open,FileAccess.Read);
				ArrayList fspar = new ArrayList();
				byte[] lsdb = new byte[12];
				ans = ZKensaku(bf,pfs,fss,reg,moji,fspar);
				if(ans != null){
					if(map != null){
						bf.bm_and(ans,map,0);
					}
					for(int e=0;e<fspar.Count;e++){
						KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)fspar[e];
						fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
						fsps[kpi.fsno].Read(lsdb,0,4);
						int pbuflen = ByteFunc.SubInt(lsdb,0);
						kpi.pbuf = new byte[pbuflen];
						fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
						byte[] jb = null;
						int pos = 0;
						int jln = -1;
						int i = 0;
						pos = 0;
						while(pos < kpi.pbuf.Length){
							if(bf.bm_qus(ans,kpi.Nos[i]) == 1){
								sdop.Seek(kpi.Nos[i]*12,SeekOrigin.Begin);
								sdop.Read(lsdb,0,12);
								int sp0 = ByteFunc.SubInt(lsdb,0);
								int sp1 = ByteFunc.SubInt(lsdb,4);
								int sp2 = ByteFunc.SubInt(lsdb,8);
								int s0 = 0;
								int s1 = 0;
								int s2 = 0;
								jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
								jb = new byte[jln];
								ByteFunc.SubByte(jb,kpi.pbuf,pos,jln);pos += jln;
								ArrayList jar = ReadJun(jb);
								for(int j=0;j<jar.Count;j++){
									int jun = (int)jar[j];
									// Unlike SKensaku the lower bounds are inclusive here, so a
									// position equal to sp0 falls in the middle region.
									if(jun<sp0)
										s0++;
									else if(sp0<=jun && jun<sp1)
										s1++;
									else if(sp1<=jun)
										s2++;
								}
								if(s0>0){
									s0 = (s0*ptotal*100/sp0+s0*(100-ptotal)/100)*xab;
									if(ht[kpi.Nos[i]] == null)
										ht[kpi.Nos[i]] = s0; 
									else{
										int j = (int)ht[kpi.Nos[i]];
										ht[kpi.Nos[i]] = j+s0;
									}
								}
								if(s1>0){
									s1 = (s1*ptotal*100/(sp1-sp0)+s1*(100-ptotal)/100)*xcl;
									if(ht[kpi.Nos[i]] == null)
										ht[kpi.Nos[i]] = s1; 
									else{
										int j = (int)ht[kpi.Nos[i]];
										ht[kpi.Nos[i]] = j+s1;
									}
								}
								if(s2>0){
									s2 = s2*ptotal*100/(sp2-sp1)+s2*(100-ptotal)/100;
									if(ht[kpi.Nos[i]] == null)
										ht[kpi.Nos[i]] = s2; 
									else{
										int j = (int)ht[kpi.Nos[i]];
										ht[kpi.Nos[i]] = j+s2;
									}
								}
							}else{
								jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
								pos += jln;
							}
							i++;
						}
					}
				}
				sdop.Close();
			}
			return ans;
		}

		/// <summary>
		/// Like ZKensaku but without ConvZK normalization; for more than three characters each
		/// trigram gets its own KeyPosInfo list in arar, in trigram order, so the caller can align
		/// positions, while three or fewer characters add nothing to arar.
		/// </summary>
		public byte[] DKensaku(ByteFunc bf,FileStream pfs,FileStream[] fss,Regcmp reg,string moji,System.Collections.ArrayList arar)
		{
			byte[] ret = null;
			int slen = moji.Length;
			if(slen > 3){
				ArrayList ar = GetNGramMoji(moji);
				for(int i=0;i<ar.Count;i++){
					string ws = m_enc.GetString((byte[])ar[i]);
					if(ret == null){
						ArrayList nar = new ArrayList();
						ret = NKensaku(bf,pfs,fss,reg,ws,true,nar);
						arar.Add(nar);
					}else{
						ArrayList nar = new ArrayList();
						byte[] bb = NKensaku(bf,pfs,fss,reg,ws,true,nar);
						bf.bm_and(ret,bb,0);
						arar.Add(nar);
					}
				}
			}else if(slen == 3){
				ret = NKensaku(bf,pfs,fss,reg,moji,true,null);
			}else{
				ret = NKensaku(bf,pfs,fss,reg,moji,false,null);
			}
			return ret;
		}

		/// <summary>
		/// Loads each key's position block: a 4-byte length at pno followed by that many bytes.
		/// </summary>
		public void ReadPoss(FileStream[] fsps,ArrayList kpiar)
		{
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
					byte[] lsdb = new byte[4];
					fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
					fsps[kpi.fsno].Read(lsdb,0,4);
					int pbuflen = ByteFunc.SubInt(lsdb,0);
					kpi.pbuf = new byte[pbuflen];
					fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
			}
		}

		/// <summary>
		/// Builds, per document set in map, a MemoryStream bitmap of the term's positions through
		/// bm_wset with hinnum; several keys hitting one document share one stream. Kensaku ANDs
		/// two such tables to test whether two terms lie near each other.
		/// </summary>
		public Hashtable ReadPossRec(ByteFunc bf,FileStream[] fsps,ArrayList kpiar,byte[] map,int hinnum)
		{
			Hashtable ht = new Hashtable();
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				byte[] lsdb = new byte[4];
				fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
				fsps[kpi.fsno].Read(lsdb,0,4);
				int pbuflen = ByteFunc.SubInt(lsdb,0);
				kpi.pbuf = new byte[pbuflen];
				fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
				byte[] jb = null;
				int pos = 0;
				int jln = -1;
				pos = 0;
				int n=0;
				while(pos < kpi.pbuf.Length){
					if(bf.bm_qus(map,kpi.Nos[n]) == 1){
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						jb = new byte[jln];
						ByteFunc.SubByte(jb,kpi.pbuf,pos,jln);pos += jln;
						if(ht[kpi.Nos[n]] == null){
							MemoryStream ms = new MemoryStream();
							SetJun(bf,ms,jb,hinnum);
							ht[kpi.Nos[n]] = ms;
						}else{
							MemoryStream ms = (MemoryStream)ht[kpi.Nos[n]];
							SetJun(bf,ms,jb,hinnum);
							ht[kpi.Nos[n]] = ms;
						}
					}else{
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						pos += jln;
					}
					n++;
				}
			}
			return ht;
		}

		/// <summary>
		/// Like ReadPossRec but sets the bit at position minus junnum, the trigram's index in the
		/// phrase. For 'ABCDE' at position 10, ABC sits at 10, BCD at 11 and CDE at 12; subtracting
		/// 0, 1 and 2 puts all three on bit 10, so ANDing the tables keeps a bit only where the
		/// trigrams are consecutive.
		/// </summary>
		public Hashtable ReadPossJun(ByteFunc bf,FileStream[] fsps,ArrayList kpiar,byte[] map,int junnum)
		{
			Hashtable ht = new Hashtable();
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				byte[] lsdb = new byte[4];
				fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
				fsps[kpi.fsno].Read(lsdb,0,4);
				int pbuflen = ByteFunc.SubInt(lsdb,0);
				kpi.pbuf = new byte[pbuflen];
				fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
				byte[] jb = null;
				int pos = 0;
				int jln = -1;
				pos = 0;
				int n=0;
				while(pos < kpi.pbuf.Length){
					if(bf.bm_qus(map,kpi.Nos[n]) == 1){
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						jb = new byte[jln];
						ByteFunc.SubByte(jb,kpi.pbuf,pos,jln);pos += jln;
						if(ht[kpi.Nos[n]] == null){
							MemoryStream ms = new MemoryStream();
							SetJunJun(bf,ms,jb,junnum);
							ht[kpi.Nos[n]] = ms;
						}else{
							MemoryStream ms = (MemoryStream)ht[kpi.Nos[n]];
							SetJunJun(bf,ms,jb,junnum);
							ht[kpi.Nos[n]] = ms;
						}
					}else{
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						pos += jln;
					}
					n++;
				}
			}
			return ht;
		}

		/// <summary>
		/// Same walk as ReadPossRec, keeping plain position lists; a second key for the same
		/// document appends through AddJun, so a list is ascending only within each key.
		/// </summary>
		public Hashtable ReadPossRec_old(ByteFunc bf,FileStream[] fsps,ArrayList kpiar,byte[] map)
		{
			Hashtable ht = new Hashtable();
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				byte[] lsdb = new byte[4];
				fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
				fsps[kpi.fsno].Read(lsdb,0,4);
				int pbuflen = ByteFunc.SubInt(lsdb,0);
				kpi.pbuf = new byte[pbuflen];
				fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
				byte[] jb = null;
				int pos = 0;
				int jln = -1;
				pos = 0;
				int n=0;
				while(pos < kpi.pbuf.Length){
					if(bf.bm_qus(map,kpi.Nos[n]) == 1){
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						jb = new byte[jln];
						ByteFunc.SubByte(jb,kpi.pbuf,pos,jln);pos += jln;
						if(ht[kpi.Nos[n]] == null){
							ht[kpi.Nos[n]] = ReadJun(jb);
						}else{
							ArrayList ar = (ArrayList)ht[kpi.Nos[n]];
							AddJun(ar,jb);
							ht[kpi.Nos[n]] = ar;
						}
					}else{
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						pos += jln;
					}
					n++;
				}
			}
			return ht;
		}

		/// <summary>
		/// Collects one PossRecInfo per matching key and document and sorts them by document number
		/// with JunComparer, so entries of one document become adjacent for ReadArray.GetNext.
		/// </summary>
		public ArrayList ReadPossRec_bak(ByteFunc bf,FileStream[] fsps,ArrayList kpiar,byte[] map)
		{
			ArrayList prar = new ArrayList();
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				byte[] lsdb = new byte[4];
				fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
				fsps[kpi.fsno].Read(lsdb,0,4);
				int pbuflen = ByteFunc.SubInt(lsdb,0);
				kpi.pbuf = new byte[pbuflen];
				fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
				byte[] jb = null;
				int pos = 0;
				int jln = -1;
				pos = 0;
				int n=0;
				while(pos < kpi.pbuf.Length){
					if(bf.bm_qus(map,kpi.Nos[n]) == 1){
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						jb = new byte[jln];
						ByteFunc.SubByte(jb,kpi.pbuf,pos,jln);pos += jln;
						PossRecInfo pri = new PossRecInfo();
						pri.no = kpi.Nos[n];
						pri.jar = ReadJun(jb);
						prar.Add(pri);
					}else{
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						pos += jln;
					}
					n++;
				}
			}
			JunComparer cr = new JunComparer();
			prar.Sort(cr);
			return prar;
		}

		public class PossRecInfo{
			public int no = -1;
			public ArrayList jar = new ArrayList();
		}

		/// <summary>
		/// Totals, per document set in map, the positions across all keys, then clears documents
		/// whose total is below hinnum: with hinnum 3 a document at {4, 9, 30} stays and one at {4,
		/// 9} is dropped.
		/// </summary>
		public void ReadPossCount(ByteFunc bf,FileStream[] fsps,ArrayList kpiar,byte[] map,int hinnum,int Total)
		{
			Hashtable mht = new Hashtable();
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				byte[] lsdb = new byte[4];
				fsps[kpi.fsno].Seek(kpi.pno,SeekOrigin.Begin);
				fsps[kpi.fsno].Read(lsdb,0,4);
				int pbuflen = ByteFunc.SubInt(lsdb,0);
				kpi.pbuf = new byte[pbuflen];
				fsps[kpi.fsno].Read(kpi.pbuf,0,pbuflen);
				byte[] jb = null;
				int pos = 0;
				int jln = -1;
				pos = 0;
				int n=0;
				while(pos < kpi.pbuf.Length){
					if(bf.bm_qus(map,kpi.Nos[n]) == 1){
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						jb = new byte[jln];
						ByteFunc.SubByte(jb,kpi.pbuf,pos,jln);pos += jln;
						ArrayList ar = ReadJun(jb);
						if(mht[kpi.Nos[n]] == null){
							mht[kpi.Nos[n]] = ar.Count;
						}else{
							int cnt = (int)mht[kpi.Nos[n]];
							mht[kpi.Nos[n]] = cnt + ar.Count;
						}
					}else{
						jln = ByteFunc.SubShort(kpi.pbuf,pos);pos += 2;
						pos += jln;
					}
					n++;
				}
			}
			//ヒット数による足切り
			for(int i=0;i<Total;i++){
				if(bf.bm_qus(map,i) == 1){
					int cnt = (int)mht[i];
					if(cnt < hinnum)
						bf.bm_unset(map,i);
				}
			}
		}

		/// <summary>
		/// Decodes 2-byte values where each 0xFFFF marker adds 65534 to every later value: 5,
		/// 0xFFFF, 4466 decodes to 5 and 70000. Only Length/2 values are read, so an odd trailing
		/// byte is ignored.
		/// </summary>
		public ArrayList ReadJun(byte[] buf)
		{
			ArrayList ar = new ArrayList();
			if(buf != null){
				int off = 0;
				for(int i=0;i<buf.Length/2;i++){
					int jun = ByteFunc.SubShort(buf,i*2);
					if(jun == 0xFFFF){
						off++;
					}else{
						ar.Add(jun+off*65534);
					}
				}
			}
			return ar;
		}

		/// <summary>
		/// Same decoding as ReadJun, appending to an existing list.
		/// </summary>
		public void AddJun(ArrayList ar,byte[] buf)
		{
			if(buf != null){
				int off = 0;
				for(int i=0;i<buf.Length/2;i++){
					int jun = ByteFunc.SubShort(buf,i*2);
					if(jun == 0xFFFF){
						off++;
					}else{
						ar.Add(jun+off*65534);
					}
				}
			}
		}

		/// <summary>
		/// Same decoding, setting each position in the stream through bm_wset instead of listing
		/// it.
		/// </summary>
		public void SetJun(ByteFunc bf,MemoryStream ms,byte[] buf,int hinnum)
		{
			if(buf != null){
				int off = 0;
				for(int i=0;i<buf.Length/2;i++){
					int jun = ByteFunc.SubShort(buf,i*2);
					if(jun == 0xFFFF){
						off++;
					}else{
						bf.bm_wset(ms,jun+off*65534,hinnum);
					}
				}
			}
		}

		/// <summary>
		/// Same decoding, setting the bit at position minus junnum; ReadPossJun shows why the shift
		/// aligns trigrams.
		/// </summary>
		public void SetJunJun(ByteFunc bf,MemoryStream ms,byte[] buf,int junnum)
		{
			if(buf != null){
				int off = 0;
				for(int i=0;i<buf.Length/2;i++){
					int jun = ByteFunc.SubShort(buf,i*2);
					if(jun == 0xFFFF){
						off++;
					}else{
						bf.bm_set(ms,jun+off*65534-junnum);
					}
				}
			}
		}

		/// <summary>
		/// Skips no length-prefixed entries of a position block and decodes the next, giving the
		/// positions of the document at index no of the key's Nos.
		/// </summary>
		public ArrayList GetPossInt(byte[] pbuf,int no)
		{
			byte[] lsdb = new byte[2];
			int pos = 0;
			int jln = -1;
			int i;
			for(i=0;i<no;i++){
				jln = ByteFunc.SubShort(pbuf,pos);pos += 2;
				pos += jln;
			}
			jln = ByteFunc.SubShort(pbuf,pos);pos += 2;
			lsdb = new byte[jln];
			ByteFunc.SubByte(lsdb,pbuf,pos,jln);
			ArrayList par = ReadJun(lsdb);
			return par;
		}

		public int GetPossCount(byte[] pbuf,int no)
		{
			int pos = 0;
			int jln = -1;
			int i;
			for(i=0;i<no;i++){
				jln = ByteFunc.SubShort(pbuf,pos);pos += 2;
				pos += (jln*4);
			}
			int ln = ByteFunc.SubShort(pbuf,pos);pos += 2;
			return ln;
		}

		/// <summary>
		/// Sets bits no-range up to no+range-1 and skips negatives: range 2 around 1 sets bits 0, 1
		/// and 2.
		/// </summary>
		public void SetRange(ByteFunc bf,MemoryStream ms,int no,int range)
		{
			for(int i=no-range;i<no+range;i++){
				if(i > -1){
					bf.bm_set(ms,i);
				}
			}
		}

		/// <summary>
		/// For document no, marks a window of width range around every position in every key where
		/// it appears, giving a bitmap that can be ANDed with another term's positions.
		/// </summary>
		public MemoryStream GetPoss(ByteFunc bf,ArrayList kpiar,int no,int range)
		{
			MemoryStream ms = new MemoryStream();
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				for(int n=0;n<kpi.Nos.Length;n++){
					if(kpi.Nos[n] == no){
						ArrayList par = GetPossInt(kpi.pbuf,n);
						for(int j=0;j<par.Count;j++){
							SetRange(bf,ms,(int)par[j],range);
						}
					}
				}
			}
			return ms;
		}

		/// <summary>
		/// Returns -1 when document no appears under no key; when it appears under several, the
		/// last key's value wins.
		/// </summary>
		public int GetPossCount(ArrayList kpiar,int no)
		{
			int cnt = -1;
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				for(int n=0;n<kpi.Nos.Length;n++){
					if(kpi.Nos[n] == no){
						cnt = GetPossCount(kpi.pbuf,n);
					}
				}
			}
			return cnt;
		}

		/// <summary>
		/// Sets each position of document no shifted down by hpos, the same alignment as SetJunJun.
		/// </summary>
		public MemoryStream GetDPoss(ByteFunc bf,ArrayList kpiar,int no,int hpos)
		{
			MemoryStream ms = new MemoryStream();
			for(int i=0;i<kpiar.Count;i++){
				KZClass.KeyPosInfo kpi = (KZClass.KeyPosInfo)kpiar[i];
				for(int n=0;n<kpi.Nos.Length;n++){
					if(kpi.Nos[n] == no){
						ArrayList par = GetPossInt(kpi.pbuf,n);
						for(int j=0;j<par.Count;j++){
							bf.bm_set(ms,(int)par[j]-hpos);
						}
					}
				}
			}
			return ms;
		}

		public byte[] Kensaku(string moji,int flg,int kflg,int kparam)
		{
			byte[] ret = null;
			if(File.Exists(m_dn+"\\zkkey.pos")){
				FileStream pfs = new FileStream(m_dn+"\\zkkey.pos",FileMode.Open,FileAccess.Read);
				int nmax = (int)pfs.Length/12;
				FileStream[] fss = OpenKeyFiles(m_dn);
				FileStream[] fsps = OpenPosFiles(m_dn);
				if(fss != null){
					Regcmp reg = new Regcmp();
					ByteFunc bf = new ByteFunc();
					string scb = moji;
					string[] scr = scb.Split('@');
					if(scr.Length==1){
						scb = moji;
						string[] sox = scb.Split('*');
						if(sox.Length==1){
							ret = ZKensaku(bf,pfs,fss,reg,moji,null);
						}else{
							ret = SKensaku(bf,pfs,fss,fsps,reg,sox[0],sox[1],null);
						}
					}else{
						int wf = kparam;
						int jf = kparam;
						if(scr[0] == ""){
							if(scr.Length>2){
								jf = System.Convert.ToInt32(scr[2]);
							}
							ArrayList lar = new ArrayList();
							ret = ZKensaku(bf,pfs,fss,reg,scr[1],lar);
							// ReadPossCount filters ret in place, so ret becomes the answer
							// directly.
							if(ret != null)ReadPossCount(bf,fsps,lar,ret,jf,Total);
							lar.Clear();
						}else if(scr[1] == ""){
							ArrayList lar = new ArrayList();
							ret = DKensaku(bf,pfs,fss,reg,scr[0],lar);
							if(lar.Count > 0){
								Hashtable[] htar = new Hashtable[lar.Count];
								for(int i=0;i<lar.Count;i++){
									ArrayList kpiar = (ArrayList)lar[i];
									htar[i] = ReadPossJun(bf,fsps,kpiar,ret,i);
								}
								// A document survives only if ANDing its aligned trigram bitmaps
								// leaves a bit, that is, the trigrams occur one after another
								// somewhere.
								for(int i=0;i<Total;i++){
									if(bf.bm_qus(ret,i) == 1){
										MemoryStream msx = null;
										for(int e=0;e<htar.Length;e++){
											if(e == 0){
												msx = (MemoryStream)htar[e][i];
											}else{
												MemoryStream msy = (MemoryStream)htar[e][i];
												bf.bm_and(msx,msy,0);
											}
										}
										if(bf.bm_count(msx,0) == 0)
											bf.bm_unset(ret,i);
									}
								}
								lar.Clear();
							}
						}else{
							if(scr.Length>2){
								wf = System.Convert.ToInt32(scr[2]);
							}
							ArrayList kpiar = new ArrayList();
							ArrayList nkpi = new ArrayList();
							ret = ZKensaku(bf,pfs,fss,reg,scr[0],kpiar);
							byte[] ms = ZKensaku(bf,pfs,fss,reg,scr[1],nkpi);
							// The AND first keeps only documents holding both terms, and
							// ReadPossRec then loads positions for just those.
							if(ret != null && ms != null){
								bf.bm_and(ret,ms,0);
								KZClass.ReadArray ma = new KZClass.ReadArray();
								KZClass.ReadArray na = new KZClass.ReadArray();
								ma.ht = ReadPossRec(bf,fsps,kpiar,ret,wf);
								na.ht = ReadPossRec(bf,fsps,nkpi,ret,wf);
								for(int i=0;i<Total;i++){
									if(bf.bm_qus(ret,i) == 1){
										MemoryStream lms = (MemoryStream)ma.ht[i];
										MemoryStream nms = (MemoryStream)na.ht[i];
										if(lms != null && nms != null){
											bf.bm_and(lms,nms,0);
											int cnt = bf.bm_count(lms,0);
											if(cnt == 0)
												bf.bm_unset(ret,i);
										}
										if(lms != null)lms.Close();
										if(nms != null)nms.Close();
									}
								}
							}
							kpiar.Clear();
							nkpi.Clear();
						}
					}
				}
				if(fss != null)CloseFiles(fss);
				if(fsps != null)CloseFiles(fsps);
				pfs.Close();
			}
			return ret;
		}

		/// <summary>
		/// Orders PossRecInfo by document number only; equal numbers compare as 0.
		/// </summary>
		public class JunComparer : System.Collections.IComparer
		{
			public int Compare(object x,object y)
			{
				PossRecInfo cx = (PossRecInfo)x;
				PossRecInfo cy = (PossRecInfo)y;
				int ans = 0;
				if(cx.no<cy.no){
					ans = -1;
				}else if(cx.no>cy.no){
					ans = 1;
				}
				return ans;
			}
		}

		/// <summary>
		/// Cursor over a sorted PossRecInfo list: GetNext walks from CurId while entries carry
		/// document number No, taken from the first entry on the first call, marks a window of
		/// width range around each position, and sets Last once CurId passes the end. Kensaku uses
		/// only its ht field.
		/// </summary>
		public class ReadArray
		{
			public ArrayList rpr;
			public int CurId;
			public bool Last;
			public int No = -1;
			public System.Collections.Hashtable ht;

			public void SetRange(ByteFunc bf,MemoryStream ms,int no,int range)
			{
				for(int i=no-range;i<no+range;i++){
					if(i > -1){
						bf.bm_set(ms,i);
					}
				}
			}
			public MemoryStream GetNext(ByteFunc bf,int range)
			{
				MemoryStream ms = new MemoryStream();
					if(CurId < rpr.Count){
						for(int i=CurId;i<rpr.Count;i++){
							PossRecInfo pri = (PossRecInfo)rpr[i];
							if(No == -1){
								No = pri.no;
								for(int j=pri.jar.Count-1;j>-1;j--){
									SetRange(bf,ms,(int)pri.jar[j],range);
								}
							}else{
								if(No == pri.no){
									CurId = i;
									for(int j=pri.jar.Count-1;j>-1;j--){
										SetRange(bf,ms,(int)pri.jar[j],range);
									}
								}else{
									i = rpr.Count;
								}
							}
						}
						CurId++;
					}else{
						Last = true;
					}
				return ms;
			}
		}

		public ArrayList ReadKeyData()
		{
			ArrayList ar = new ArrayList();
			if(File.Exists(m_dn+"\\zkkey.pos")){
				FileStream pfs = new FileStream(m_dn+"\\zkkey.pos",FileMode.Open,FileAccess.Read);
				int nmax = (int)pfs.Length/12;
				FileStream[] fss = OpenKeyFiles(m_dn);
				FileStream[] fsps = OpenPosFiles(m_dn);
				if(fss != null)CloseFiles(fss);
				if(fsps != null)CloseFiles(fsps);
				pfs.Close();
			}
			return ar;
		}

		/// <summary>
		/// One ranked result of JunKensaku: document number and weighted score.
		/// </summary>
		[Serializable]
		public class JunItemInfo
		{
			public int no;
			public double value;
		}

		/// <summary>
		/// Sums term n's score for document no weighted by inpjun[n]/100; past the end of inpjun
		/// the last weight read is reused, and 1.0 applies when inpjun is null. inpjun {50} with
		/// scores 200 and 40 gives 0.5*200 + 0.5*40 = 120. Each entry read is nulled, so a repeated
		/// call for the document adds nothing from it.
		/// </summary>
		public double CalcHt(Hashtable[] ht,int no,int[] inpjun)
		{
			double ansd = 0;
			double wf = 0;
			int inj=100;
			for(int n=0;n<ht.Length;n++){
				if(inpjun != null && n<inpjun.Length) inj = inpjun[n];
				wf = inj;
				wf = wf/100;
				int cnts = 0;
				if(ht[n] != null && ht[n][no] != null){
					cnts = (int)ht[n][no];
					ht[n][no] = null;
				}
				ansd += wf*cnts;
			}
			return ansd;
		}

		/// <summary>
		/// Ranks documents for a space-separated query, full-width spaces included. Terms in the
		/// first half (count/2, rounded down) are scored alone: ret gathers their AND, bb their OR.
		/// Each later term is searched only inside ret, narrows ret and cuts bb to ret, so only
		/// documents matching every term so far remain. With three terms, term 0 is in the first
		/// half and terms 1 and 2 narrow. Each document left in bb gets its CalcHt score.
		/// </summary>
		public ArrayList JunKensaku(string moji,int xab,int xcl,int ptotal,int[] inpjun)
		{
			ArrayList jtrar = new ArrayList();
			if(File.Exists(m_dn+"\\zkkey.pos")){
				FileStream pfs = new FileStream(m_dn+"\\zkkey.pos",FileMode.Open,FileAccess.Read);
				int nmax = (int)pfs.Length/12;
				FileStream[] fss = OpenKeyFiles(m_dn);
				FileStream[] fsps = OpenPosFiles(m_dn);
				if(fss != null){
					Regcmp reg = new Regcmp();
					ByteFunc bf = new ByteFunc();
					moji = moji.Replace("　"," ");
					string[] scgr = moji.Split(' ');
					byte[] ret = null;
					byte[] bb = null;
					Hashtable[] htar = new Hashtable[scgr.Length];	
					for(int i=0;i<scgr.Length;i++){
						htar[i] = new Hashtable();
						int inj=100;
						if(inpjun != null && i<inpjun.Length) inj = inpjun[i];
						// Each term has its own score table in htar, so CalcHt can weight terms
						// separately.
						if(i<(scgr.Length)/2){ //arr1
							if(ret == null){
								ret = SSKensaku(bf,pfs,fss,fsps,reg,scgr[i],null,htar[i],xab,xcl,ptotal);
								bb = bf.bm_copy(ret);
							}else{
								byte[] ss = SSKensaku(bf,pfs,fss,fsps,reg,scgr[i],null,htar[i],xab,xcl,ptotal);
								if(ss != null){
									bf.bm_and(ret,ss,0);
									bf.bm_or(bb,ss,0);
								}
							}
						}else{ //arr2
							if(ret == null){
								ret = SSKensaku(bf,pfs,fss,fsps,reg,scgr[i],null,htar[i],xab,xcl,ptotal);
								bb = bf.bm_copy(ret);
							}else{
								byte[] ss = SSKensaku(bf,pfs,fss,fsps,reg,scgr[i],ret,htar[i],xab,xcl,ptotal);
								if(ss != null){
									bf.bm_and(ret,ss,0);
									bf.bm_and(bb,ret,0);
								}
							}
						}
					}
					for(int i=0;i<Total;i++){
						if(bf.bm_qus(bb,i) == 1){
							KZClass.JunItemInfo jti = new KZClass.JunItemInfo();
							jti.no = i;
							jti.value = CalcHt(htar,i,inpjun);
							jtrar.Add(jti);
						}
					}
				}
				if(fss != null)CloseFiles(fss);
				if(fsps != null)CloseFiles(fsps);
				pfs.Close();
			}
			return jtrar;
		}

		/// <summary>
		/// Ring buffer of the last GRAMNUM characters: SetChar overwrites the oldest slot, and
		/// after three characters GetMoji returns the window oldest first as encoded bytes. Feeding
		/// '\0' yields shorter tail grams: after 'ABC' one '\0' gives 'BC', a second gives 'C', and
		/// a third gives null because only nulls remain.
		/// </summary>
		public class KZMojiInfo
		{
			public int GRAMNUM = 3;
			private char[] ss;
			private int pos;
			private bool full;
			public System.Text.Encoding m_enc;
			
			public KZMojiInfo()
			{
				ss = new char[GRAMNUM];
			}

			public char ConvChar(char b)
			{
				return b;
			}

			public void SetChar(char b)
			{
				ss[pos] = ConvChar(b);
				pos++;
				if(pos == GRAMNUM){
					full = true;
					pos = 0;
				}
			}

			/// <summary>
			/// full returns only when pos wraps, so every slot is rewritten before the next gram
			/// and old contents never enter it.
			/// </summary>
			public void ClearChar()
			{
				full = false;
				pos = 0;
			}

			public byte[] GetMoji()
			{
				byte[] ret = null;
				if(full){
					char[] cs = new char[GRAMNUM];
					int cnt = 0;
					for(int i=0;i<GRAMNUM;i++){
						// pos points at the slot written next, which is the oldest, so the window
						// starts there.
						cs[i] = ss[(pos+i)%GRAMNUM];
						if(cs[i] != '\0')
							cnt++;
					}
					if(cnt > 0){
						// In the flush sequence nulls only trail the window, so taking the first
						// cnt characters drops exactly them.
						string snw = new string(cs,0,cnt);
						ret = m_enc.GetBytes(snw);
					}
				}
				return ret;
			}
		}
		/// <summary>
		/// One gram occurrence: encoded gram bytes and its gram position in the document.
		/// </summary>
		public class KZMojiPos
		{
			public byte[] Moji = null;
			public int Pos = -1;
			public KZMojiPos(byte[] moji,int pos)
			{
				Moji = moji;
				Pos = pos;
			}
		}

		/// <summary>
		/// Sorts occurrences by gram bytes and then by position, so each gram's positions come out
		/// ascending; MakeJun needs that order to emit 0xFFFF markers only forward.
		/// </summary>
		public class MojiPosComparer : System.Collections.IComparer
		{
			public int Compare(object x,object y)
			{
				KZMojiPos cx = (KZMojiPos)x;
				KZMojiPos cy = (KZMojiPos)y;
				int ans = StringUtil.pnetStrcmp(cx.Moji,cy.Moji);
				if(ans == 0){
					if(cx.Pos<cy.Pos){
						ans = -1;
					}else if(cx.Pos>cy.Pos){
						ans = 1;
					}
				}
				return ans;
			}
		}

		/// <summary>
		/// Orders raw gram byte arrays with the same comparison used for index keys.
		/// </summary>
		public class MojiComparer : System.Collections.IComparer
		{
			public int Compare(object x,object y)
			{
				byte[] cx = (byte[])x;
				byte[] cy = (byte[])y;
				int ans = StringUtil.pnetStrcmp(cx,cy);
				return ans;
			}
		}

		/// <summary>
		/// Normalizes one character for indexing: Rc gets the result, Ig marks a character to drop
		/// and MType 1 marks punctuation that breaks gram windows. The lookahead b1 folds a
		/// following voicing mark into the kana: か (0x304B) before 0x309B becomes が (0x304C), は
		/// (0x306F) before 0x309C becomes ぱ (0x3071), and the mark itself is dropped when it comes
		/// up as its own character.
		/// </summary>
		public class CCInfo
		{
			public char Rc;
			public bool Ig;
			public int MType;

			public void ConvChar(char b,char b1)
			{
				int w = b;
				int w1 = b1;
				// Flags are reset first because one CCInfo is reused for every character.
				Ig = false;
				MType = 0;
				if(w < 0x20)
					Ig = true;
					//濁点・半濁点
				else if(w == 0x309b || w == 0x309c)
					Ig = true;
					//半角数字→全角
				else if(0x30 <= w && w <=0x39)
					w += 0xFEE0;
					//半角大文字英字→全角
				else if(0x41 <= w && w <= 0x5A)
					w += 0xFEE0;
					//半角小文字英字→全角大文字
				else if(0x61 <= w && w <= 0x7A)
					w += 0xFEC0;
					//小文字英字→大文字
				else if(0xff41 <= w && w <= 0xff5a)
					w -= 0x20;
					//ひらがな小文字→大文字
				else if(
					w == 0x3041 ||
					w == 0x3043 ||
					w == 0x3045 ||
					w == 0x3047 ||
					w == 0x3049 ||
					w == 0x3063 ||
					w == 0x3083 ||
					w == 0x3085 ||
					w == 0x3087 ||
					w == 0x308e)
				  w = w+0x01;
				else if(w == 0x3090)
					w = 0x3044;
				else if(w == 0x3091)
					w = 0x3048;
					//カタカナ小文字→大文字
				else if(
					w == 0x30a1 ||
					w == 0x30a3 ||
					w == 0x30a5 ||
					w == 0x30a7 ||
					w == 0x30a9 ||
					w == 0x30c3 ||
					w == 0x30e3 ||
					w == 0x30e5 ||
					w == 0x30e7 ||
					w == 0x30ee)
				  w = w+0x01;
				else if(w == 0x30f0)
					w = 0x30a4;
				else if(w == 0x30f1)
					w = 0x30a8;
				else if(w == 0x30f5)
					w = 0x30ab;
				else if(w == 0x30f6)
					w = 0x30b1;
					//長音ををーにする
				else if(
					w == 45 || //半角ハイフン
					w == 0x2010 || //全角ハイフン
					w == 0x2015 || //―
					w == 0xff0d //－
				)
					w = 0x30fc;
					//句点等
				else if(
					w == 0x3002 || //。
					w == 0x3001 || //、
					w == 0x30fb || //・
					w == 0xff08 || //（
					w == 0xff09 || //）
					w == 0x2c || //,
					w == 0xff1a || //：
					w == 0x300c || //「
					w == 0x300d || //」
					w == 0xff5b || //｛
					w == 0xff5d || //｝
					w == 0x2192 || 
					w == 0x3014 || //〔
					w == 0x3015 || //〕
					w == 0x201d //”
				)
					MType = 1;
				// The lookahead runs after the main mapping, so a small kana enlarged above can
				// still be voiced; ウ before 0x309B becomes ヴ (0x30F4).
				if(w1 == 0x309b){
					switch(w){
						case 0x304B: //か
						case 0x304D: //き
						case 0x304F: //く
						case 0x3051: //け
						case 0x3053: //こ
						case 0x3055: //さ
						case 0x3057: //し
						case 0x3059: //す
						case 0x305B: //せ
						case 0x305D: //そ
						case 0x305F: //た
						case 0x3061: //ち
						case 0x3064: //つ
						case 0x3066: //て
						case 0x3068: //と
						case 0x306F: //は
						case 0x3072: //ひ
						case 0x3075: //ふ
						case 0x3078: //へ
						case 0x307b: //ほ
							w++;
							break;
						case 0x30AB: //カ
						case 0x30AD: //キ
						case 0x30AF: //ク
						case 0x30B1: //ケ
						case 0x30B3: //コ
						case 0x30B5: //サ
						case 0x30B7: //シ
						case 0x30B9: //ス
						case 0x30BB: //セ
						case 0x30BD: //ソ
						case 0x30BF: //タ
						case 0x30C1: //チ
						case 0x30C4: //ツ
						case 0x30C6: //テ
						case 0x30C8: //ト
						case 0x30CF: //ハ
						case 0x30D2: //ヒ
						case 0x30D5: //フ
						case 0x30D8: //ヘ
						case 0x30DB: //ホ
							w++;
							break;
						case 0x30A6: //ウ
							w = 0x30F4;
							break;
						default:
							break;
					}
				}else if(w1 == 0x309c){
					switch(w){
						case 0x306F: //は
						case 0x3072: //ひ
						case 0x3075: //ふ
						case 0x3078: //へ
						case 0x307B: //ほ
							w = w+2;
							break;
						case 0x30CF: //ハ
						case 0x30D2: //ヒ
						case 0x30D5: //フ
						case 0x30D8: //ヘ
						case 0x30DB: //ホ
							w = w+2;
							break;
						default:
							break;
					}
				}
				Rc = (char)w;
			}
		}

		/// <summary>
		/// Reads the existing index entry by entry in zkkey.pos order, exposing the current key
		/// (Moji), its document numbers (Nos) and one position entry per document (PBuf); with bup
		/// set it reads the $$$ copies from BackupKeyPos. Moji is null at the end, and from the
		/// start when zkkey.pos is absent, since fs then stays null.
		/// </summary>
		public class DataReader
		{
			private string m_dn = "";
			public int CurFno = -1;
			private FileStream fs;
			private FileStream keyfs;
			private FileStream posfs;
			public byte[] Moji = null;
			public int[] Nos = null;
			public byte[][] PBuf = null;
			public string ExAdd = "";
			public bool Debug = false;

			public DataReader(string dn,bool bup)
			{
				if(bup)
					ExAdd = "$$$";
				if(File.Exists(dn+"\\zkkey.pos"+ExAdd)){
					m_dn = dn;
					fs = new FileStream(dn+"\\zkkey.pos"+ExAdd,FileMode.Open,FileAccess.Read);
					ReadLine();
				}
			}
			public void ReadLine()
			{
				byte[] lsdb = new byte[12];
				// A short read of the 12-byte pointer means the end of zkkey.pos; streams are
				// closed and fields cleared, which is how the merge sees this source is finished.
				if(fs.Read(lsdb,0,12) == 12){
					int fno = ByteFunc.SubInt(lsdb,0);
					int pos = ByteFunc.SubInt(lsdb,4);
					int ppos = ByteFunc.SubInt(lsdb,8);
					// Key and position files are switched only when the file number changes, which
					// works because records are written one file after another.
					if(CurFno != fno){
						if(keyfs != null){
							keyfs.Close();
							posfs.Close();
						}
						keyfs = new FileStream(m_dn+"\\zkkey-"+fno.ToString()+".dat"+ExAdd,FileMode.Open,FileAccess.Read);
						posfs = new FileStream(m_dn+"\\zkpos-"+fno.ToString()+".dat"+ExAdd,FileMode.Open,FileAccess.Read);
						CurFno = fno;
					}
					keyfs.Seek(pos,SeekOrigin.Begin);
					lsdb = new byte[4];
					keyfs.Read(lsdb,0,1);
					int ml = ByteFunc.SubByte(lsdb,0);
					Moji = new byte[ml];
					keyfs.Read(Moji,0,ml);
					keyfs.Read(lsdb,0,4);
					int no = ByteFunc.SubInt(lsdb,0);
					byte[] bb = new byte[no*4];
					keyfs.Read(bb,0,no*4);
					Nos = new int[no];
					for(int i=0;i<no;i++){
						Nos[i] = ByteFunc.SubInt(bb,i*4);
					}
					// The position block has a 4-byte length, then one 2-byte-length entry per
					// document, split here so the merge can copy them individually.
					PBuf = new byte[no][];
					posfs.Seek(ppos,SeekOrigin.Begin);
					posfs.Read(lsdb,0,4);
					int pbuflen = ByteFunc.SubInt(lsdb,0);
					bb = new byte[pbuflen];
					posfs.Read(bb,0,pbuflen);
					int bpos = 0;
					for(int i=0;i<no;i++){
						int bln = ByteFunc.SubShort(bb,bpos);bpos += 2;
						PBuf[i] = new byte[bln];
						ByteFunc.SubByte(PBuf[i],bb,bpos,bln);bpos += bln;
					}
				}else{
					if(fs!=null){
						fs.Close();
						fs = null;
					}
					if(keyfs!=null){
						keyfs.Close();
						keyfs = null;
					}
					if(posfs!=null){
						posfs.Close();
						posfs = null;
					}
					Moji = null;
					Nos = null;
					PBuf = null;
				}
			}
			public void ReadNext()
			{
				if(fs != null)
					ReadLine();
			}
		}

		/// <summary>
		/// Reads a p{no}.tdt file from KZAddFile one record per call: 1-byte key length, key,
		/// 2-byte position length, encoded positions. At end of file it clears Moji and PBuf,
		/// closes the stream and deletes the file unless Debug is set, so a merge consumes its
		/// temporary files; no and ci are set by the caller.
		/// </summary>
		public class TmpReader
		{
			private System.IO.FileStream fs;
			public int no = -1;
			public int ci = -1;
			private string Fname="";
			public byte[] Moji;
			public byte[] PBuf;
			public bool Debug;

			public void ReadLine()
			{
				byte[] lsdb = new byte[4];
				if(fs.Read(lsdb,0,1) == 1){
					int ln = ByteFunc.SubByte(lsdb,0);
					Moji = new byte[ln];
					fs.Read(Moji,0,Moji.Length);
					fs.Read(lsdb,0,2);
					ln = ByteFunc.SubShort(lsdb,0);
					PBuf = new byte[ln];
					fs.Read(PBuf,0,ln);
				}else{
					Moji = null;
					PBuf = null;
					fs.Close();
					if(!Debug)File.Delete(Fname);
					fs = null;
				}
			}

			public TmpReader(string fname)
			{
				if(File.Exists(fname)){
					Fname = fname;
					fs = new FileStream(fname,FileMode.Open,FileAccess.Read);
					ReadLine();
				}
			}

			public void ReadNext()
			{
				if(fs != null)
					ReadLine();
			}
		}

		/// <summary>
		/// Gathers every source holding the current smallest key during the merge: ar holds
		/// document numbers (-1 for the old index, expanded later) and car the matching m_tnar
		/// slots.
		/// </summary>
		public class MinRecInfo
		{
			public ArrayList ar;
			public ArrayList car;
			public byte[] Moji;

			public MinRecInfo(byte[] moji,int no,int ci)
			{
				ar = new ArrayList();
				car = new ArrayList();
				ar.Add(no);
				car.Add(ci);
				Moji = moji;
			}

			public void AddNo(int no,int ci)
			{
				ar.Add(no);
				car.Add(ci);
			}

			public void Reset(byte[] moji,int no,int ci)
			{
				ar.Clear();
				car.Clear();
				ar.Add(no);
				car.Add(ci);
				Moji = moji;
			}
		}

		/// <summary>
		/// Byte trie node for the merge: ht maps the next key byte to a child, sort keeps those
		/// bytes ascending, nos lists sources whose pending key ends here, and phc and key link
		/// back to the parent for pruning.
		/// </summary>
		public class HashChild
		{
			public System.Collections.Hashtable ht;
			public System.Collections.ArrayList sort = new System.Collections.ArrayList();
			public System.Collections.ArrayList nos;
			public KZClass.HashChild phc;
			public byte key;
		}

		/// <summary>
		/// Starts an add session: creates the directory if needed, forgets earlier added documents,
		/// reloads Total and starts a fresh sdoms; the result is always false.
		/// </summary>
		public bool TohOpen(string dn)
		{
			if(!Directory.Exists(dn)){
				Directory.CreateDirectory(dn);
			}
			m_dn = dn;
			m_tnar.Clear();
			ReadTotal();
			AddCount = 0;
			sdoms = new MemoryStream();
			return false;
		}

		/// <summary>
		/// Encodes ascending positions as 2-byte values modulo 65534, writing one 0xFFFF marker for
		/// each 65534 block crossed: 5 and 70000 give 5, 0xFFFF, 4466, which ReadJun turns back.
		/// </summary>
		public byte[] MakeJun(ArrayList par)
		{
			MemoryStream ms = new MemoryStream();
			byte[] sb = new byte[2];
			int seki = 0;
			int jun = 0;
			int hi=0;
			int ma;
			for(int i=0;i<par.Count;i++){
				jun = (int)par[i];
				ma = jun/65534;
				if(ma==seki){
					ByteFunc.SetShort(jun%65534,sb,0);
					ms.Write(sb,0,2);
				}else{
					for(hi=0;hi<ma-seki;hi++){
						ByteFunc.SetShort(65535,sb,0);
						ms.Write(sb,0,2);
					}
					seki = ma;
					ByteFunc.SetShort(jun%65534,sb,0);
					ms.Write(sb,0,2);
				}
			}
			ms.Flush();
			ms.Seek(0,SeekOrigin.Begin);
			byte[] ret = new byte[ms.Length];
			ms.Read(ret,0,ret.Length);
			ms.Close();
			return ret;
		}

		/// <summary>
		/// Builds one temporary-file record: 1-byte key length, key, 2-byte length of the encoded
		/// positions, positions; the length fields fit a key of up to 255 bytes and positions of up
		/// to 65535 bytes.
		/// </summary>
		public byte[] MakeData(byte[] moji,ArrayList par)
		{
			byte[] pjun = MakeJun(par);
			byte[] ret = new byte[1+moji.Length+2+pjun.Length];
			ByteFunc.SetByte((byte)moji.Length,ret,0);
			ByteFunc.SetByte(moji,ret,1,moji.Length);
			ByteFunc.SetShort(pjun.Length,ret,1+moji.Length);
			ByteFunc.SetByte(pjun,ret,3+moji.Length,pjun.Length);
			return ret;
		}

		/// <summary>
		/// Writes each byte as three decimal digits, so {5, 200} becomes "005200".
		/// </summary>
		public string ToHString(byte[] moji)
		{
			string ss = "";
			for(int i=0;i<moji.Length;i++){
				ss += moji[i].ToString("000");
			}
			return ss;
		}

		/// <summary>
		/// Indexes document no. Text inside &lt;...&gt; is skipped, but closing tags /ABJ and /CLJ
		/// record the current gram count as section ends, and a heading in 【...】 or (...) at the
		/// start of a line is skipped to its closing bracket. Other characters go through CCInfo
		/// into the trigram window, punctuation flushes it so grams never span it, and the grams,
		/// sorted and grouped through MakeData, go to p{no}.tdt for TohClose.
		/// </summary>
		public void KZAddFile(int no,string txt)
		{
			ArrayList ar = new ArrayList();
			KZClass.KZMojiInfo kzmi = new KZMojiInfo();
			kzmi.m_enc = m_enc;
			KZClass.CCInfo cc = new CCInfo();
			char[] sc = txt.ToCharArray();
			int mcnt = 0;
			int tmp = 0;
			string tag = "";
			int htag=0;
			int hst = 0;
			byte[] sb = new byte[12];
			for(int i=0;i<sc.Length;i++)
			{
				if(sc[i] == '<'){
					tmp = 1;
				}else if(sc[i] == '>'){
					tmp = 0;
					if(tag == "/ABJ"){
						ByteFunc.SetInt(mcnt,sb,0);
					}else if(tag == "/CLJ"){
						ByteFunc.SetInt(mcnt,sb,4);
					}
					tag = "";
				}else if(sc[i]=='\n'){
					// hst counts kept characters since the newline, so the heading check fires
					// only before any text on a line.
					hst = 0;
				}else if(hst==0 && sc[i] =='【'){
					htag = 1;
				}else if(hst==0 && sc[i] =='('){
					htag = 2;
				}else if(tmp == 0){
					if(htag==0){
						if(i<sc.Length-1)
							cc.ConvChar(sc[i],sc[i+1]);
						else
							cc.ConvChar(sc[i],'\0');
						if(cc.Ig == false){
												// Punctuation emits the tail grams of the current
												// window at consecutive positions and then restarts
												// the window.
												if(cc.MType == 1){
													byte[] mb = null;
													int fend = 0;
													fend = 0;
													while(fend == 0){
														kzmi.SetChar('\0');
														mb = kzmi.GetMoji();
														if(mb != null){
															ar.Add(new KZMojiPos(mb,mcnt));
															mcnt++;
													}else{
															fend = 1;
													}
													}
													kzmi.ClearChar();
												}else{
							kzmi.SetChar(cc.Rc);
													byte[] mb = kzmi.GetMoji();
							if(mb != null){
								ar.Add(new KZMojiPos(mb,mcnt));
								mcnt++;
							}
												}
							hst++;
						}
					}else if(htag==1){
							if(sc[i] =='】'){
								htag = 0;
								hst = 0;
							}
					}else if(htag==2){
							if(sc[i]==')'){
								htag = 0;
								hst = 0;
						}
					}
				}else{
					tag += sc[i];
				}
			}
			// Flushes the tail grams at the end of the text the same way punctuation does.
			kzmi.SetChar('\0');
			byte[] emb = kzmi.GetMoji();
			while(emb != null){
				ar.Add(new KZMojiPos(emb,mcnt));
				mcnt++;
				kzmi.SetChar('\0');
				emb = kzmi.GetMoji();
			}
			// The third field is the document's gram total; a section not found keeps 0 because sb
			// is new for each document.
			ByteFunc.SetInt(mcnt,sb,8);
			sdoms.Write(sb,0,12);
			KZClass.MojiPosComparer mc = new MojiPosComparer();
			ar.Sort(mc);
			byte[] bg = null;
			MemoryStream fs = new MemoryStream();
			ArrayList par = new ArrayList();
			byte[] buf = null;
			// After sorting, equal grams are adjacent, so each change of key writes the previous
			// key with all its positions.
			for(int i=0;i<ar.Count;i++){
				KZClass.KZMojiPos kzp = (KZClass.KZMojiPos)ar[i];
				if(StringUtil.pnetStrcmp(kzp.Moji,bg) != 0){
					if(bg != null){
						buf = MakeData(bg,par);
						fs.Write(buf,0,buf.Length);
						par.Clear();
					}
					bg = kzp.Moji;
					par.Add(kzp.Pos);
				}else{
					par.Add(kzp.Pos);
				}
			}
			if(par.Count>0){
				buf = MakeData(bg,par);
				fs.Write(buf,0,buf.Length);
			}
			fs.Flush();
			fs.Seek(0,SeekOrigin.Begin);
			byte[] ret = new byte[fs.Length];
			fs.Read(ret,0,ret.Length);
			fs.Close();

			FileStream ps =  new FileStream(m_dn+"\\p"+no.ToString()+".tdt",FileMode.Create,FileAccess.ReadWrite);

			ps.Write(ret,0,ret.Length);
			ps.Close();

			m_tnar.Add(no);
			AddCount++;
		}

		/// <summary>
		/// Packs the first six key bytes big-endian into a long, padding short keys with zero
		/// bytes: {1, 2} gives 0x010200000000, and keys sharing their first six bytes map to the
		/// same value.
		/// </summary>
		public long MakeLong(byte[] moji)
		{
			long mk=0;
			for(int i=0;i<6;i++){
				mk = mk << 8;
				if(i<moji.Length)
					mk += moji[i];
			}
			return mk;
		}

		/// <summary>
		/// Inserts the key byte by byte, creating missing children and keeping their bytes sorted
		/// in sort, and appends source no to the final node's nos, so sources with the same key
		/// share one node.
		/// </summary>
		public void SetHashTree(KZClass.HashChild hc,byte[] moji,int no)
		{
			for(int i=0;i<moji.Length;i++){
				if(hc.ht[moji[i]] == null){
					if(hc.sort == null){
						hc.sort = new ArrayList();
						hc.sort.Add(moji[i]);
					}else if(hc.sort.IndexOf(moji[i]) == -1){
						hc.sort.Add(moji[i]);
						hc.sort.Sort();
					}
					KZClass.HashChild nhc = new HashChild();
					nhc.ht = new System.Collections.Hashtable();
					nhc.phc = hc;
					nhc.key = moji[i];
					hc.ht[moji[i]] = nhc;
					hc = nhc;
				}else{
					hc = (KZClass.HashChild)hc.ht[moji[i]];
				}
			}
			if(hc != null){
				if(hc.nos == null){
					hc.nos = new ArrayList();
				}
				hc.nos.Add(no);
			}
		}

		/// <summary>
		/// Seeds the merge trie with each source's first pending key: the old index as -1 and each
		/// TmpReader by its slot index.
		/// </summary>
		public KZClass.HashChild BeginMin(int debug)
		{
			KZClass.HashChild hc = new HashChild();
			hc.ht = new Hashtable();
			if(m_brd.Moji != null)
				SetHashTree(hc,m_brd.Moji,-1);
			for(int i=0;i<m_tnar.Count;i++){
				KZClass.TmpReader tr = (KZClass.TmpReader)m_tnar[i];
				if(tr.Moji != null){
					SetHashTree(hc,tr.Moji,i);
				}
			}
			return hc;
		}

		/// <summary>
		/// Same seeding into an HTable instead of the trie.
		/// </summary>
		public HTable BeginMin()
		{
			HTable ht = new HTable();
			if(m_brd.Moji != null)
				ht.HTableAddObject(m_brd.Moji,-1);
			for(int i=0;i<m_tnar.Count;i++){
				KZClass.TmpReader tr = (KZClass.TmpReader)m_tnar[i];
				if(tr.Moji != null){
					ht.HTableAddObject(tr.Moji,i);
				}
			}
			return ht;
		}

		/// <summary>
		/// Returns a 256-bit map with a bit set for every integer key in ht.
		/// </summary>
		public byte[] GetHMap(Hashtable ht)
		{
			byte[] ans = new byte[32];
			foreach (System.Collections.DictionaryEntry de in ht)
			{
				int fp = (int)de.Key;
				m_bf.bm_set(ans,fp);
			}
			return ans;
		}

		/// <summary>
		/// Descends through the smallest child byte until a node with sources, which holds the
		/// smallest pending key; a key that is a prefix of another is reached first, matching byte
		/// order. Returns null for an empty trie.
		/// </summary>
		public KZClass.HashChild GetMinTable(KZClass.HashChild hc,int[] rc)
		{
			if(hc.nos != null) return hc;
			if(hc.sort.Count>0)
				return GetMinTable((KZClass.HashChild)hc.ht[hc.sort[0]],rc);
			else
				return null;
		}

		/// <summary>
		/// Removes a childless node from its parent and repeats upward, so branches leading only to
		/// consumed keys vanish and GetMinTable does not walk into them.
		/// </summary>
		public void DeleteTree(KZClass.HashChild hc)
		{
			if(hc.ht.Count == 0){
				byte key = hc.key;
				hc = hc.phc;
				if(hc!=null){
					hc.ht.Remove(key);
					hc.sort.Remove(key);
					DeleteTree(hc);
				}
			}
		}

		public void DeleteMinTable(KZClass.HashChild hc)
		{
			hc.nos.Clear();
			hc.nos = null;
			DeleteTree(hc);
		}

		/// <summary>
		/// Collects every source waiting at the smallest key into one MinRecInfo and removes that
		/// key from the trie; null means every source is exhausted, which ends the merge loop.
		/// </summary>
		public KZClass.MinRecInfo GetMin(KZClass.HashChild hc)
		{
			KZClass.MinRecInfo mr = null;
			int[] rcs = new int[6];
			KZClass.HashChild mht = GetMinTable(hc,rcs);
			if(mht != null){
				for(int i=0;i<mht.nos.Count;i++){
					int ci = (int)mht.nos[i];
					if(ci == -1){
						if(m_brd.Moji != null){
							if(mr == null)
								mr = new KZClass.MinRecInfo(m_brd.Moji,-1,-1);
							else
								mr.AddNo(-1,-1);
						}
					}else{
						KZClass.TmpReader r = (KZClass.TmpReader)m_tnar[ci];
						if(r.Moji != null){
							if(mr == null)
								mr = new KZClass.MinRecInfo(r.Moji,r.no,r.ci);
							else
								mr.AddNo(r.no,r.ci);
						}
					}
				}
				DeleteMinTable(mht);
			}
			return mr;
		}

		/// <summary>
		/// Groups slot numbers by MakeLong of the key, so keys equal in their first six bytes share
		/// one list.
		/// </summary>
		public void AddMin(Hashtable ht,byte[] moji,int ci)
		{
			long ky = MakeLong(moji);
			if(ht[ky] == null){
				ArrayList ar = new ArrayList();
				ar.Add(ci);
				ht[ky] = ar;
			}else{
				ArrayList ar = (ArrayList)ht[ky];
				ar.Add(ci);
				ht[ky] = ar;
			}
		}

		/// <summary>
		/// Takes the first hsidx entry as the next key group and removes it.
		/// </summary>
		public KZClass.MinRecInfo GetMin(HTable ht)
		{
			KZClass.MinRecInfo mr = null;
			if(ht.hsidx.Count > 0){
				HTable.HTableByteObj hb = (HTable.HTableByteObj)ht.hsidx[0];
				for(int i=0;i<hb.objs.Count;i++){
					int ci = (int)hb.objs[i];
					if(ci == -1){
						if(m_brd.Moji != null){
							if(mr == null)
								mr = new KZClass.MinRecInfo(m_brd.Moji,-1,-1);
							else
								mr.AddNo(-1,-1);
						}
					}else{
						KZClass.TmpReader r = (KZClass.TmpReader)m_tnar[ci];
						if(r.Moji != null){
							if(mr == null)
								mr = new KZClass.MinRecInfo(r.Moji,r.no,r.ci);
							else
								mr.AddNo(r.no,r.ci);
						}
					}
				}
				ht.hsidx.RemoveAt(0);
			}
			return mr;
		}

		/// <summary>
		/// Counts documents of a merged key: a -1 entry stands for all of the old index's documents
		/// for this key, any other entry for one.
		/// </summary>
		public int GetArCount(ArrayList ar)
		{
			int cnt;
			cnt = 0;
			for(int i=0;i<ar.Count;i++){
				int fx = (int)ar[i];
				if(fx == -1){
					cnt += m_brd.Nos.Length;
				}else{
					cnt++;
				}
			}
			return cnt;
		}

		/// <summary>
		/// Same as the HashChild overload, re-adding each source's next key to the HTable.
		/// </summary>
		public byte[][] MakeIndexData(KZClass.MinRecInfo mri,HTable ht)
		{
			int acnt = GetArCount(mri.ar);
			int vln = 1+mri.Moji.Length+4+acnt*4;
			byte[][] ret = new byte[2][];
			ret[0] = new byte[vln];
			int p = 0;
			ByteFunc.SetByte((byte)mri.Moji.Length,ret[0],p);p += 1;
			ByteFunc.SetByte(mri.Moji,ret[0],p,mri.Moji.Length);p += mri.Moji.Length;
			ByteFunc.SetInt(acnt,ret[0],p);p += 4;
			int vln2 = 4;
			for(int i=0;i<mri.ar.Count;i++){
				int no = (int)mri.ar[i];
				int ci = (int)mri.car[i];
				if(no == -1){
					for(int j=0;j<m_brd.Nos.Length;j++){
						ByteFunc.SetInt(m_brd.Nos[j],ret[0],p);p += 4;
					}
					for(int j=0;j<m_brd.PBuf.Length;j++){
						vln2 += m_brd.PBuf[j].Length+2;
					}
				}else{
					ByteFunc.SetInt(no,ret[0],p);p += 4;
					KZClass.TmpReader tr = (KZClass.TmpReader)m_tnar[ci];
					vln2 += tr.PBuf.Length+2;
				}
			}
			ret[1] = new byte[vln2];
			ByteFunc.SetInt(vln2-4,ret[1],0);
			p = 4;
			for(int i=0;i<mri.ar.Count;i++){
				int no = (int)mri.ar[i];
				int ci = (int)mri.car[i];
				if(no == -1){
					for(int j=0;j<m_brd.PBuf.Length;j++){
						ByteFunc.SetShort(m_brd.PBuf[j].Length,ret[1],p);p += 2;
						ByteFunc.SetByte(m_brd.PBuf[j],ret[1],p,m_brd.PBuf[j].Length);p += m_brd.PBuf[j].Length;
					}
					m_brd.ReadNext();
					if(m_brd.Moji != null)
						ht.HTableAddObject(m_brd.Moji,-1);
				}else{
					KZClass.TmpReader tr = (KZClass.TmpReader)m_tnar[ci];
					ByteFunc.SetShort(tr.PBuf.Length,ret[1],p);p += 2;
					ByteFunc.SetByte(tr.PBuf,ret[1],p,tr.PBuf.Length);p += tr.PBuf.Length;
					tr.ReadNext();
					if(tr.Moji != null)
						ht.HTableAddObject(tr.Moji,ci);
				}
			}
			return ret;
		}

		/// <summary>
		/// Builds the two records of one merged key. ret[0] for zkkey: 1-byte key length, key,
		/// 4-byte document count, document numbers in mri.ar order. ret[1] for zkpos: 4-byte length
		/// of the rest, then a 2-byte length and position entry per document in the same order.
		/// Each copied source is advanced and its next key put into the trie, so the trie holds one
		/// pending key per unfinished source.
		/// </summary>
		public byte[][] MakeIndexData(KZClass.MinRecInfo mri,HashChild hc)
		{
			int acnt = GetArCount(mri.ar);
			int vln = 1+mri.Moji.Length+4+acnt*4;
			byte[][] ret = new byte[2][];
			ret[0] = new byte[vln];
			int p = 0;
			ByteFunc.SetByte((byte)mri.Moji.Length,ret[0],p);p += 1;
			ByteFunc.SetByte(mri.Moji,ret[0],p,mri.Moji.Length);p += mri.Moji.Length;
			ByteFunc.SetInt(acnt,ret[0],p);p += 4;
			// vln2 starts at 4 for the length header: entries of 6 and 10 bytes give 4+8+12 = 24,
			// and 20 is stored.
			int vln2 = 4;
			for(int i=0;i<mri.ar.Count;i++){
				int no = (int)mri.ar[i];
				int ci = (int)mri.car[i];
				if(no == -1){
					for(int j=0;j<m_brd.Nos.Length;j++){
						ByteFunc.SetInt(m_brd.Nos[j],ret[0],p);p += 4;
					}
					for(int j=0;j<m_brd.PBuf.Length;j++){
						vln2 += m_brd.PBuf[j].Length+2;
					}
				}else{
					ByteFunc.SetInt(no,ret[0],p);p += 4;
					KZClass.TmpReader tr = (KZClass.TmpReader)m_tnar[ci];
					vln2 += tr.PBuf.Length+2;
				}
			}
			ret[1] = new byte[vln2];
			ByteFunc.SetInt(vln2-4,ret[1],0);
			p = 4;
			for(int i=0;i<mri.ar.Count;i++){
				int no = (int)mri.ar[i];
				int ci = (int)mri.car[i];
				if(no == -1){
					for(int j=0;j<m_brd.PBuf.Length;j++){
						ByteFunc.SetShort(m_brd.PBuf[j].Length,ret[1],p);p += 2;
						ByteFunc.SetByte(m_brd.PBuf[j],ret[1],p,m_brd.PBuf[j].Length);p += m_brd.PBuf[j].Length;
					}
					m_brd.ReadNext();
					if(m_brd.Moji != null)
						SetHashTree(hc,m_brd.Moji,-1);
				}else{
					KZClass.TmpReader tr = (KZClass.TmpReader)m_tnar[ci];
					ByteFunc.SetShort(tr.PBuf.Length,ret[1],p);p += 2;
					ByteFunc.SetByte(tr.PBuf,ret[1],p,tr.PBuf.Length);p += tr.PBuf.Length;
					tr.ReadNext();
					if(tr.Moji != null)
						SetHashTree(hc,tr.Moji,ci);
				}
			}
			return ret;
		}

		/// <summary>
		/// Renames the current index files with a $$$ suffix so DataReader can read them while new
		/// files under the plain names are written; key and position files move in pairs up to the
		/// first missing number.
		/// </summary>
		public void BackupKeyPos()
		{
			int pend = 0;
			int fno = 0;
			while(pend == 0){
				if(File.Exists(m_dn+"\\zkkey-"+fno.ToString()+".dat")){
					File.Move(m_dn+"\\zkkey-"+fno.ToString()+".dat",m_dn+"\\zkkey-"+fno.ToString()+".dat$$$");
					File.Move(m_dn+"\\zkpos-"+fno.ToString()+".dat",m_dn+"\\zkpos-"+fno.ToString()+".dat$$$");
					fno++;
				}else{
					pend = 1;
				}
			}
			if(File.Exists(m_dn+"\\zkkey.pos")){
				File.Move(m_dn+"\\zkkey.pos",m_dn+"\\zkkey.pos$$$");
			}
		}

		/// <summary>
		/// Deletes the $$$ copies once the merge has written the new index.
		/// </summary>
		public void RemoveBackupKeyPos()
		{
			int pend = 0;
			int fno = 0;
			while(pend == 0){
				if(File.Exists(m_dn+"\\zkkey-"+fno.ToString()+".dat$$$")){
					File.Delete(m_dn+"\\zkkey-"+fno.ToString()+".dat$$$");
					File.Delete(m_dn+"\\zkpos-"+fno.ToString()+".dat$$$");
					fno++;
				}else{
					pend = 1;
				}
			}
			if(File.Exists(m_dn+"\\zkkey.pos$$$")){
					File.Delete(m_dn+"\\zkkey.pos$$$");
			}
		}

		/// <summary>
		/// Runs the TohClose merge with the HTable structure instead of the trie, filling m_tnar
		/// with consecutive document numbers from 0, and skips the sdo.pos, backup and Total.xml
		/// steps.
		/// </summary>
		public void TohCloseTest()
		{
			m_brd = new KZClass.DataReader(m_dn,true);
			for(int i=0;i<19968;i++){
				m_tnar.Add(i);
			}
			for(int i=0;i<m_tnar.Count;i++){
				int tno = (int)m_tnar[i];
				TmpReader tr = new KZClass.TmpReader(m_dn+"\\p"+tno.ToString()+".tdt");
				tr.no = tno;
				tr.ci = i;
				tr.Debug = Debug;
				m_tnar[i] = tr;
			}

			int fno = 0;
			byte[] sb = new byte[12];
			FileStream fs = null;
			FileStream pfs = new FileStream(m_dn+"\\zkkey.pos",FileMode.Create,FileAccess.ReadWrite);
			FileStream fsp = null;
			KZClass.MinRecInfo mr = null;
			HTable ht = BeginMin();
			mr = GetMin(ht);
			while(mr != null){
				if(fs == null){
					fs = new FileStream(m_dn+"\\zkkey-"+fno.ToString()+".dat",FileMode.Create,FileAccess.ReadWrite);
					fsp = new FileStream(m_dn+"\\zkpos-"+fno.ToString()+".dat",FileMode.Create,FileAccess.ReadWrite);
				}
				byte[][] buf = MakeIndexData(mr,ht);
				ByteFunc.SetInt(fno,sb,0);
				ByteFunc.SetInt((int)fs.Seek(0,SeekOrigin.Current),sb,4);
				ByteFunc.SetInt((int)fsp.Seek(0,SeekOrigin.Current),sb,8);
				fs.Write(buf[0],0,buf[0].Length);
				fsp.Write(buf[1],0,buf[1].Length);
				pfs.Write(sb,0,12);

				if(fs.Length>DATADIV || fsp.Length>DATADIV){
					fs.Close();
					fsp.Close();
					fno++;
					fs = null;
					fsp = null;						
				}
				mr = GetMin(ht);
			}
			if(fs != null){
				fs.Close();
				fsp.Close();
			}
			pfs.Close();
			m_tnar.Clear();
		}

		/// <summary>
		/// Finishes an add session: appends the sdo records to sdo.pos, moves the old index aside,
		/// merges it with the temporary files in ascending key order into new zkkey.pos,
		/// zkkey-N.dat and zkpos-N.dat files, deletes the backups and writes Total+AddCount to
		/// Total.xml. It reads the documents listed in m_tnar, so it must follow TohOpen and the
		/// KZAddFile calls.
		/// </summary>
		public void TohClose()
		{
			sdoms.Flush();
			byte[] ret = new byte[sdoms.Length];
			sdoms.Seek(0,SeekOrigin.Begin);
			sdoms.Read(ret,0,ret.Length);
			sdoms.Close();
			sdoms = null;

			FileStream sdom = new FileStream(m_dn+"\\sdo.pos",FileMode.OpenOrCreate,FileAccess.ReadWrite);
			sdom.Seek(0,SeekOrigin.End);
			sdom.Write(ret,0,ret.Length);
			sdom.Close();

			BackupKeyPos();

			m_brd = new KZClass.DataReader(m_dn,true);
			for(int i=0;i<m_tnar.Count;i++){
				int tno = (int)m_tnar[i];
				TmpReader tr = new KZClass.TmpReader(m_dn+"\\p"+tno.ToString()+".tdt");
				tr.no = tno;
				tr.ci = i;
				m_tnar[i] = tr;

			}
			int fno = 0;
			byte[] sb = new byte[12];
			FileStream fs = null;
			FileStream pfs = new FileStream(m_dn+"\\zkkey.pos",FileMode.Create,FileAccess.ReadWrite);
			FileStream fsp = null;
			KZClass.MinRecInfo mr = null;
			KZClass.HashChild hc = BeginMin(0);
			mr = GetMin(hc);
			while(mr != null){
				if(fs == null){
					fs = new FileStream(m_dn+"\\zkkey-"+fno.ToString()+".dat",FileMode.Create,FileAccess.ReadWrite);
					fsp = new FileStream(m_dn+"\\zkpos-"+fno.ToString()+".dat",FileMode.Create,FileAccess.ReadWrite);
				}
				byte[][] buf = MakeIndexData(mr,hc);
				ByteFunc.SetInt(fno,sb,0);
				// Offsets are taken before writing, so the pointer record marks the start of this
				// key's entries; a file is closed once past DATADIV, so these offsets stay within
				// int range.
				ByteFunc.SetInt((int)fs.Seek(0,SeekOrigin.Current),sb,4);
				ByteFunc.SetInt((int)fsp.Seek(0,SeekOrigin.Current),sb,8);
				fs.Write(buf[0],0,buf[0].Length);
				fsp.Write(buf[1],0,buf[1].Length);
				pfs.Write(sb,0,12);

				// The size check runs after writing, so one key's records never span two files and
				// a file can exceed DATADIV by one record.
				if(fs.Length>DATADIV || fsp.Length>DATADIV){
					fs.Close();
					fsp.Close();
					fno++;
					fs = null;
					fsp = null;						
				}
				mr = GetMin(hc);
			}
			if(fs != null){
				fs.Close();
				fsp.Close();
			}
			pfs.Close();
			// Its TmpReaders have all reached end of file and deleted their files by now.
			m_tnar.Clear();

			RemoveBackupKeyPos();

			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<top>"+"<Count/>"+"</top>");
			XmlNode n = doc.SelectSingleNode("/top");
			XmlUtil.SetInnerInt(n,"Count",Total+AddCount);
			doc.Save(m_dn+"\\Total.xml");
		}

		/// <summary>
		/// Sets Total to 0 when Total.xml does not exist.
		/// </summary>
		public void ReadTotal()
		{
			string fn = m_dn+"\\Total.xml";
			if(File.Exists(fn)){
				XmlDocument doc = new XmlDocument();
				doc.Load(fn);
				XmlNode n = doc.SelectSingleNode("/top");
				Total = XmlUtil.GetInnerInt(n,"Count",0);
			}else{
				Total = 0;
			}
		}
	}
}
