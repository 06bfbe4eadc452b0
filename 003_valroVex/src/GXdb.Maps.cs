/*
 * Evaluates search conditions against the records of memory base 0 and expresses the outcome as
 * bitmaps holding one bit per record, then reads records back out through such bitmaps. For a tag,
 * an existing KeyIndex is tried first, then a KeyDoc, then an HTable, and only if none exists is
 * every record's XML scanned and compared. Bitmaps are byte arrays or MemoryStreams of
 * (count-1)/8+1 bytes; they are combined with ByteFunc, and logical expressions parsed by DatRonri
 * are folded by myCalcRonri through the mycr_ callbacks. The methods that walk records hold
 * MemLock(0) while they read and release it with MemUnLock(0) before returning.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.IO;
using quaneTro;

namespace valroVex
{
	public partial class GXdb
	{
		/// <summary>
		/// Evaluates a condition string built from key=value terms, ' and ', ' or ' and parentheses
		/// into a record bitmap, looking each key up as a KeyDoc in hts. Parentheses are resolved
		/// innermost first by recursion, and each group's result is replaced by its index in car.
		/// For "(a=1 or b=2) and c=3" with an empty car, the inner call stores a=1 at 0 and b=2 at
		/// 1, the group lands at 2, and the outer text becomes "2 and c=3".
		/// </summary>
		public GXdb.CalcResult CalcLineKeyDoc(ByteFunc bf,ArrayList car,Regcmp reg,Hashtable hts,string dat,Hashtable sht)
		{
			GXdb.CalcResult retkekka=new GXdb.CalcResult();

			// The same list is passed into every recursive call, so indices written into the text
			// stay valid across all levels.
			if(car==null) car=new ArrayList();

			for(;;){
				// The first ')' paired with the last '(' before it is always an innermost group,
				// because no other parenthesis can lie between them.
				int end=dat.IndexOf(')');
				if(end>-1){
					int st=dat.LastIndexOf('(',end);

					string tmpst=dat.Substring(st+1,end-st-1);

					GXdb.CalcResult keika=CalcLineKeyDoc(bf,car,reg,hts,tmpst,sht);
					int ind=car.Add(keika);

					dat=dat.Substring(0,st)+ind.ToString()+dat.Substring(end+1);
				}else{
					// ' or ' binds looser than ' and ': the text is split on ' or ' first, and
					// each part is then split on ' and '.
					dat=dat.Replace(" or ","\t");
					string[] darr=dat.Split('\t');

					retkekka.b=false;
					retkekka.map=null;

					for(int i=0;i<darr.Length;i++){
						byte[] map=null;

						darr[i]=darr[i].Replace(" and ","\t");
						string[] arr=darr[i].Split('\t');

						for(int j=0;j<arr.Length;j++){
							// A term with '=' is looked up in its KeyDoc; a term without one must
							// be an index that the parenthesis step wrote into the text.
							if(arr[j].IndexOf('=')>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();
								string[] arrarr=arr[j].Split('=');

								KeyDoc kd=(KeyDoc)hts[arrarr[0]];


								int kcnt=-1;
								MemoryStream ms=GetBaseMsMap(ref kcnt);
								kd.GetKeyMap(ms,kcnt,arrarr[1],sht);
								keika.map=bf.ReadMap(ms);

								// The first term of an and-group copies its bitmap, so the term's
								// own map in car is not changed by the ANDs that follow.
								if(map==null){
									map=bf.bm_copy(keika.map);
								}else{
									bf.bm_and(map,keika.map,0);
								}

								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else{
								GXdb.CalcResult keika=(GXdb.CalcResult)car[Convert.ToInt32(arr[j])];
								if(map==null){
									map=bf.bm_copy(keika.map);
								}else{
									bf.bm_and(map,keika.map,0);
								}
							}
						}

						// Each finished and-group is ORed into the result; the first one is copied
						// so the group map stays separate from the result.
						if(retkekka.map==null){
							retkekka.map=bf.bm_copy(map);
						}else{
							bf.bm_or(retkekka.map,map,0);
						}
					}
					return retkekka;
				}
			}
		}


		/// <summary>
		/// Decides whether a single record's XML text gval meets a condition. It uses the same
		/// parenthesis and and/or handling as CalcLineKeyDoc, but each term yields a bool. A term
		/// is true only if its comparison holds, an and-group is true only if all its terms are,
		/// and the result is true if any group is.
		/// </summary>
		public GXdb.CalcResult CalcLine(ArrayList car,Regcmp reg,string gval,string dat)
		{
			GXdb.CalcResult retkekka=new GXdb.CalcResult();

			if(car==null) car=new ArrayList();
			

			for(;;){
				int end=dat.IndexOf(')');
				if(end>-1){
				int st=dat.LastIndexOf('(',end);

					string tmpst=dat.Substring(st+1,end-st-1);

					GXdb.CalcResult keika=CalcLine(car,reg,gval,tmpst);
					int ind=car.Add(keika);

					dat=dat.Substring(0,st)+ind.ToString()+dat.Substring(end+1);
				}else{
					dat=dat.Replace(" or ","\t");
					string[] darr=dat.Split('\t');

					retkekka.b=false;

					for(int i=0;i<darr.Length;i++){
						bool b=true;

						darr[i]=darr[i].Replace(" and ","\t");
						string[] arr=darr[i].Split('\t');

						for(int j=0;j<arr.Length;j++){
							// '=' is tested before the dotted operators, so any term containing
							// '=' is treated as a pattern match even if it also contains one of
							// them.
							if(arr[j].IndexOf('=')>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();
								string[] arrarr=arr[j].Split('=');

								string tmpgval=GetDataFromXml(arrarr[0],gval);
								// A miRegcmp result of 0 counts as a match; any other value makes
								// the term fail.
								if(reg.miRegcmp(arrarr[1],tmpgval)!=0){
									b=false;
								}

								// The entry added here is only a placeholder; the term's outcome
								// has already been folded into b.
								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else if(arr[j].IndexOf(".eq.")>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();
								arr[j]=arr[j].Replace(".eq.","\t");
								string[] arrarr=arr[j].Split('\t');

								string tmpgval=GetDataFromXml(arrarr[0],gval);
								if(reg.miRegcmp(arrarr[1],tmpgval)!=0){
									b=false;
								}

								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else if(arr[j].IndexOf(".ge.")>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();
								arr[j]=arr[j].Replace(".ge.","\t");
								string[] arrarr=arr[j].Split('\t');

								string tmpgval=GetDataFromXml(arrarr[0],gval);
								// The .ge/.gt/.le/.lt comparisons are integer comparisons; if
								// either side fails to convert, the term counts as false.
								try{
									int v=Convert.ToInt32(tmpgval);
									int vv=Convert.ToInt32(arrarr[1]);
									if(v<vv){
										b=false;
									}
								}catch{
									b=false;
								}
								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else if(arr[j].IndexOf(".gt.")>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();
								arr[j]=arr[j].Replace(".gt.","\t");
								string[] arrarr=arr[j].Split('\t');

								string tmpgval=GetDataFromXml(arrarr[0],gval);
								try{
									int v=Convert.ToInt32(tmpgval);
									int vv=Convert.ToInt32(arrarr[1]);
									if(v<=vv){
										b=false;
									}
								}catch{
									b=false;
								}
								
								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else if(arr[j].IndexOf(".le.")>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();
								arr[j]=arr[j].Replace(".le.","\t");

								string[] arrarr=arr[j].Split('\t');

								string tmpgval=GetDataFromXml(arrarr[0],gval);
								try{
									if(Convert.ToInt32(tmpgval)>Convert.ToInt32(arrarr[1])){
										b=false;
									}
								}catch{
									b=false;
								}
								
								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else if(arr[j].IndexOf(".lt.")>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();
								arr[j]=arr[j].Replace(".lt.","\t");
								string[] arrarr=arr[j].Split('\t');

								string tmpgval=GetDataFromXml(arrarr[0],gval);
								try{
									if(Convert.ToInt32(tmpgval)>=Convert.ToInt32(arrarr[1])){
										b=false;
									}
								}catch{
									b=false;
								}
								
								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else if(arr[j].IndexOf(".ne.")>-1){
								GXdb.CalcResult keika=new GXdb.CalcResult();

								arr[j]=arr[j].Replace(".ne.","\t");
								string[] arrarr=arr[j].Split('\t');

								string tmpgval=GetDataFromXml(arrarr[0],gval);
								// .ne. compares the strings exactly, with no pattern matching.
								if(tmpgval==arrarr[1]){
									b=false;
								}

								int ind=car.Add(keika);
								arr[j]=ind.ToString();
							}else{
								// An index token takes the bool that an earlier parenthesised
								// group stored in car.
								GXdb.CalcResult keika=(GXdb.CalcResult)car[Convert.ToInt32(arr[j])];
								if(!keika.b)b=false;
							}
						}
						// One passing and-group is enough to make the whole line true.
						if(b)retkekka.b=true;
					}


					return retkekka;
				}
			}
		}

		/// <summary>
		/// Sets bits in the caller's map for matching records. In the scan and HTable branches, the
		/// bit set is the integer value read from each matching record's lnk field, not the
		/// record's own position. In the KeyIndex and KeyDoc branches, the key bitmap is read
		/// straight into map instead.
		/// </summary>
		public byte[] GetLinkMap(byte[] map,string tag,string dat,string lnk,Hashtable sht)
		{
			MemLock(0);
			int cnt=(MemBaseCount(0)-1)/8; cnt++;

			Regcmp reg=new Regcmp();
			MemInfo mi;

			int enc=-1;
			ByteFunc bf=new ByteFunc();

			if(tag==null){
				//// 全データ抽出

				Hashtable hts=GetHTables(dat);
				// Without a tag, records are scanned with CalcLine only when GetHTables finds
				// nothing for dat; otherwise map is returned unchanged.
				if(hts==null){
					XmlDocument doc=new XmlDocument();
	
					byte[] rnmap=null;
					for(int i=0;i<MemBaseCount(0);i++){
						rnmap=GetMemBase(0,i);
						int idx=ByteFunc.SubInt(rnmap,0);
						if(idx>-1){
							mi=(MemInfo)GetDataToArray(0,idx);
							string rn=GetOuterXml(mi,idx,ref enc);
							if(rn!=""){
								GXdb.CalcResult kek=CalcLine(null,reg,rn,dat);
	
								if(kek.b){
									string lntag=GetDataFromXml(lnk,rn);
									// A lnk value that is not an integer is skipped silently.
									try{
										int ii=Convert.ToInt32(lntag);
										bf.bm_set(map,ii);
									}catch{
									}
								}
							}
						}
					}
				}
			}else{
				KeyIndex ki=GetKeyIndex(tag);
				if(ki!=null){
					int kcnt=-1;
					MemoryStream ms=GetBaseMsMap(ref kcnt);
					ki.GetKeyMap(null,ms,kcnt,dat);
					bf.ReadMap(ms,map);
					ms.Close();
				}else{
					KeyDoc kd=GetKeyDoc(tag);
					if(kd!=null){
						int kcnt=-1;
						MemoryStream ms=GetBaseMsMap(ref kcnt);
						kd.GetKeyMap(ms,kcnt,dat,sht);
						bf.ReadMap(ms,map);
						ms.Close();
					}else{
						HTable ht=GetHTable(tag);
						if(ht!=null){
							// GetKeyAr yields record indices, and sorting them makes records be
							// read in ascending order.
							ArrayList ykek=GetKeyAr(ht,tag,dat);
							if(ykek!=null){
								ykek.Sort();
	
								for(int i=0;i<ykek.Count;i++){
									int idx=(int)ykek[i];
									mi=(MemInfo)GetDataToArray(0,idx);
									string rn=GetOuterXml(mi,idx,ref enc);
									if(rn!=""){
										string lntag=GetDataFromXml(lnk,rn);
										try{
											int ii=Convert.ToInt32(lntag);
											bf.bm_set(map,ii);
										}catch{
										}
									}
								}
							}
						}else{
							XmlDocument doc=new XmlDocument();
	
							byte[] mapp=null;
							for(int i=0;i<MemBaseCount(0);i++){
								mapp=GetMemBase(0,i);
								int idx=ByteFunc.SubInt(mapp,0);
								if(idx>-1){
									mi=(MemInfo)GetDataToArray(0,idx);
									string rn=GetOuterXml(mi,idx,ref enc);
									if(rn!=""){
										string lntag=GetDataFromXml(tag,rn);
										// RegcmpArray tests the record's tag value against dat,
										// with alternatives separated by tabs; 0 means a match.
										if(lntag!=null && RegcmpArray(reg,dat,lntag,'\t')==0){
	
											lntag=GetDataFromXml(lnk,rn);
											try{
												int ii=Convert.ToInt32(lntag);
												bf.bm_set(map,ii);
											}catch{
											}
										}
									}
								}
							}
						}
					}
				}
			}
			MemUnLock(0);
			return map;
		}

		/// <summary>
		/// Returns a zeroed bitmap with one bit per record. With 17 records, (17-1)/8+1 = 3 bytes
		/// (24 bits); with 0 records, C# division truncates -1/8 to 0, so the result is still 1
		/// byte.
		/// </summary>
		public byte[] GetBaseMap()
		{
			int cnt=(MemBaseCount(0)-1)/8; cnt++;
			byte[] map=new byte[cnt];
			return map;
		}

		/// <summary>
		/// Writes a zeroed bitmap into a new stream and reports the current record count through
		/// kcnt, which callers then pass to GetKeyMap together with the stream.
		/// </summary>
		public MemoryStream GetBaseMsMap(ref int kcnt)
		{
			System.IO.MemoryStream ms=new System.IO.MemoryStream();

			kcnt=MemBaseCount(0);
			byte[] map=new byte[(kcnt-1)/8+1];
			ms.Write(map,0,(kcnt-1)/8+1);

			return ms;
		}

		/// <summary>
		/// Same as GetBaseMsMap, but the size comes from the given kcnt instead of the current
		/// record count.
		/// </summary>
		public MemoryStream GetBaseMap(int kcnt)
		{
			System.IO.MemoryStream ms=new System.IO.MemoryStream();

			byte[] map=new byte[(kcnt-1)/8+1];
			ms.Write(map,0,(kcnt-1)/8+1);

			return ms;
		}

		/// <summary>
		/// Returns the number of set bits in GetMap's result, or -1 when GetMap returns null.
		/// </summary>
		public int GetMapCount(string[] path,string dat,Hashtable sht)
		{
			int icnt=-1;
			byte[] map=GetMap(path,dat,sht,null);
			if(map!=null){
				ByteFunc bf=new ByteFunc();
				icnt=bf.bm_count(map,0);
			}

			return icnt;
		}

		/// <summary>
		/// And-callback for myCalcRonri on bitmaps: ANDs obj2 into obj1 in place.
		/// </summary>
		private void mycr_CalcAnd(object obj1,object obj2)
		{
			ByteFunc bf=new ByteFunc();
			bf.bm_and((byte[])obj1,(byte[])obj2,0);
		}

		private void mycr_CalcOr(object obj1,object obj2)
		{
			ByteFunc bf=new ByteFunc();
			bf.bm_or((byte[])obj1,(byte[])obj2,0);
		}

		/// <summary>
		/// Here a value of 0 means a match. r keeps 0 only if d is also 0, so the result matches
		/// only when both sides match.
		/// </summary>
		private void mycr_CalcAnd1(object obj1,object obj2)
		{
			int[] r=(int[])obj1;
			int[] d=(int[])obj2;
			if(r[0]==0 && d[0]!=0){
				r[0]=d[0];
			}
		}

		/// <summary>
		/// Or on the same 0-means-match values: r becomes 0 if either side is 0.
		/// </summary>
		private void mycr_CalcOr1(object obj1,object obj2)
		{
			int[] r=(int[])obj1;
			int[] d=(int[])obj2;
			if(r[0]==0 || d[0]==0){
				r[0]=0;
			}
		}

		public string GuiConvert(string key,string dat)
		{
			string r=dat;

			r=StringUtil.GuiKeyDataConvert(key,dat);
			return r;
		}

		/// <summary>
		/// Builds a bitmap of records whose path[1] value satisfies dat; path[0] is only used as
		/// the GuiConvert key. Unlike most of the other readers, the lock is released in finally,
		/// so an exception cannot leave base 0 locked.
		/// </summary>
		public byte[] GetMap(string[] path,string dat,Hashtable sht,int[] tcd)
		{
			MemLock(0);

			byte[] map=new byte[(MemBaseCount(0)-1)/8+1];
			try{

			Regcmp reg=new Regcmp();
			MemInfo mi;
			BinaryInfo br;

			int enc=-1;
			ByteFunc bf=new ByteFunc();

			// In the scan branches, bits are set at the base position i, while idx (the first int
			// of the base entry) selects the record to read.
			if(path[1]==null){
				//// 全データ抽出

				Hashtable hts=GetHTables(dat);
				if(hts==null){
					XmlDocument doc=new XmlDocument();
	
					byte[] rnmap=null;
					for(int i=0;i<MemBaseCount(0);i++){
						rnmap=GetMemBase(0,i);
						int idx=ByteFunc.SubInt(rnmap,0);
						if(idx>-1){
							mi=(MemInfo)GetDataToArray(0,idx);
							string rn=GetOuterXml(mi,idx,ref enc);
							if(rn!=""){
								GXdb.CalcResult kek=CalcLine(null,reg,rn,dat);
	
								if(kek.b){
									bf.bm_set(map,i);
								}
							}
						}
					}
				}
			}else{
				KeyIndex ki=GetKeyIndex(path[1]);
				if(ki!=null){
					int kcnt=-1;

					// DatRonri splits dat into a logic expression and its operands (rpar). Each
					// operand gets its own key bitmap, and GoCalc combines them with mycr_CalcAnd
					// and mycr_CalcOr.
					DatRonri dr=new DatRonri(dat);
					myCalcRonri cr=new myCalcRonri(dr.ronri);
					cr.CalcAnd+=new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcAnd);
					cr.CalcOr+=new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcOr);

					for(int kk=0;kk<dr.rpar.Count;kk++){
						byte[] rr=null;
						// For key types other than 0 the operand stays null.
						if(ki.m_keytype==0){
							string key=GuiConvert(path[0],(string)dr.rpar[kk]);

							MemoryStream ms=GetBaseMsMap(ref kcnt);
							ki.GetKeyMap(null,ms,kcnt,key);
							rr=bf.ReadMap(ms);
						}
						cr.SetObject(kk,rr);
					}
					map=(byte[])(cr.GoCalc());
				}else{
					KeyDoc kd=GetKeyDoc(path[1]);
					if(kd != null){
						int kcnt=-1;
						// In key type 0, every tab-separated value runs GetKeyMap on the same
						// stream, so all the values land in one bitmap.
						if(kd.m_keytype==0){
							MemoryStream ms=GetBaseMsMap(ref kcnt);
							string []arr=dat.Split('\t');
							for(int ii=0;ii<arr.Length;ii++){
								kd.GetKeyMap(ms,kcnt,arr[ii],sht);
							}
							map=bf.ReadMap(ms);
						}else if(kd.m_keytype==1){
							byte[] kmap=null;

							NGram ng=new NGram();
							// map is replaced only when ng.Open accepts dat; otherwise the zeroed
							// map stays.
							if(ng.Open(dat)){
								MemoryStream ms=GetBaseMsMap(ref kcnt);
								Hashtable hwrd=null;
								int ss=ng.Read();
								while(ss>-1){
									if(ng.word!=null){
										string word=ng.word;
										if(ng.word.Length < ng.NUM){
											word+="*";
											if(hwrd!=null){
												ss=-1;
											}
										}
									}
	
									ss=ng.Read();
								}
								
								if(hwrd!=null){
									for(int ii=0;ii<kcnt;ii++){
										if(hwrd[ii]!=null){
											bf.bm_set(ms,ii);
										}
									}
								}
								kmap=bf.ReadMap(ms);
								ms.Close();
							}

							if(kmap!=null){
								map=kmap;
							}
						}
					}else{
						HTable ht=GetHTable(path[1]);
						if(ht!=null){
							ArrayList ykek=GetKeyAr(ht,path[1],dat);
							if(ykek!=null){
								ykek.Sort();
	
								// HTable hits set bits at the record index itself.
								for(int i=0;i<ykek.Count;i++){
									int idx=(int)ykek[i];
									bf.bm_set(map,idx);
								}
							}
						}else{
							XmlDocument doc=new XmlDocument();
	
							byte[] mapp=null;
							for(int i=0;i<MemBaseCount(0);i++){
								mapp=GetMemBase(0,i);
								int idx=ByteFunc.SubInt(mapp,0);
								if(idx>-1){
									if(m_binary==0){
										mi=(MemInfo)GetDataToArray(0,idx);
										string rn=GetOuterXml(mi,idx,ref enc);
										if(rn!=""){
												string lntag=GetDataFromXml(path[1],rn);
												if(lntag!=null){
													// The expression is parsed again for each record,
													// and each operand becomes a 0-means-match int,
													// combined by mycr_CalcAnd1 and mycr_CalcOr1.
													DatRonri dr=new DatRonri(dat);
													myCalcRonri cr=new myCalcRonri(dr.ronri);

													cr.CalcAnd+=new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcAnd1);
													cr.CalcOr+=new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcOr1);

													for(int kk=0;kk<dr.rpar.Count;kk++){
														int[] tgd=new int[1];
														tgd[0]=RegcmpArray(reg,(string)dr.rpar[kk],lntag,'\t');

														cr.SetObject(kk,tgd);
													}
													int[] res=(int[])cr.GoCalc();
													if(res[0]==0){
														bf.bm_set(map,i);
													}
											}
										}
									}else{
										// Binary records are compared against the whole of dat,
										// without logic parsing.
										br=( BinaryInfo)GetDataToArray(0,idx);
										string []brr=GetOuterXml(br,idx,null,ref enc);
										if(brr!=null){
											string lntag=GetDataFromXml(path[1],brr);
											if(lntag!=null && RegcmpArray(reg,dat,lntag,'\t')==0){
												bf.bm_set(map,i);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			}finally{
				MemUnLock(0);
			}
			return map;
		}

		/// <summary>
		/// Flattens an HTable into pairs: slot 2k holds the key's bytes from enc and slot 2k+1 its
		/// bitmap. For example, 3 entries give 6 slots. An empty table gives null.
		/// </summary>
		public byte[][] MakeMapByOwnData(HTable ht)
		{
			byte[][] ret=null;

			if(ht.hsidx.Count > 0){
				ret=new byte[ht.hsidx.Count*2][];
				int r=0;
				for(int i=0;i<ht.hsidx.Count;i++){
					HTable.HTableByte htb=(HTable.HTableByte)ht.hsidx[i];
					ret[r++]=enc.GetBytes(htb.key);
					ret[r++]=htb.map;
				}
			}

			return ret;
		}

		/// <summary>
		/// Groups records by a key made from their tag value truncated or shaped by MakeOwnKey with
		/// len, and returns one bitmap per distinct key in MakeMapByOwnData's layout. KeyIndex and
		/// KeyDoc compute this themselves.
		/// </summary>
		public byte[][] GetMapsByOwnData(string tag, string[] dats, int len,Hashtable sht,int[] tcd)
		{
			MemLock(0);
			byte[][] ret=null;


			ArrayList arr=new ArrayList();

			Regcmp reg=new Regcmp();
			MemInfo mi;

			int enc=-1;
			ByteFunc bf=new ByteFunc();


			KeyIndex ki=GetKeyIndex(tag);
			if(ki!=null){
				int kcnt=GetCount();
				ret=ki.GetMapByOwnData(null, dats, len, kcnt,sht);
			}else{

				KeyDoc kd=GetKeyDoc(tag);
				if(kd!=null){
					int kcnt=GetCount();
					ret=kd.GetMapByOwnData(dats,len,kcnt,sht);
				}else{
					BlockData dat=new BlockData(0);
					HTable ht=new HTable();

					XmlDocument doc=new XmlDocument();

					int kcnt=GetCount();

					byte[] map=null;
					int i;
					for(i=0;i<MemBaseCount(0);i++){
						map=GetMemBase(0,i);
						int idx=ByteFunc.SubInt(map,0);
						if(idx>-1){
							mi=(MemInfo)GetDataToArray(0,idx);
							string rn=GetOuterXml(mi,idx,ref enc);
							if(rn!=""){
								string tag1=GetDataFromXml(tag,rn);
								if(tag1!=null){
									tag1=dat.MakeOwnKey(tag1,len);
									byte[] retmap=ht.GetHsKeyByte(tag1);
									// The first record with a new key creates that key's bitmap;
									// later records with the same key set their bit in it.
									if(retmap==null){
										retmap=new byte[(kcnt-1)/8+1];
										bf.bm_set(retmap,i);
										ht.HTableAddByte(tag1,retmap);
									}else{
										bf.bm_set(retmap,i);
									}
								}
							}
						}
					}

					ret=MakeMapByOwnData(ht);
				}

			}
			MemUnLock(0);
			return ret;
		}

		/// <summary>
		/// Uses only a KeyIndex. For each record in tag's key bitmap for dat, it sets the bit given
		/// by the record's ktag integer, in a map sized by the caller's kcnt. Without a KeyIndex
		/// the map stays all zero.
		/// </summary>
		public byte[] GetMapSetMid(string tag,string dat, int kcnt,string ktag,string xdn)
		{
			byte[] map=new byte[(kcnt-1)/8+1];

			MemLock(0);

			ByteFunc bf=new ByteFunc();

			int i;
			int enc=-1;

			KeyIndex ki=GetKeyIndex(tag);
			if(ki!=null){
				int kk=-1;
				MemoryStream ms=GetBaseMsMap(ref kk);
				ki.GetKeyMap(null,ms,kk,dat);
				// The bit position is used directly as the record index here.
				for(i=0;i<kk;i++){
					if(bf.bm_qus(ms,i)==1){
						MemInfo mi=(MemInfo)GetDataToArray(0,i);

						string rn=GetOuterXml(mi,i,ref enc);
						if(rn!=""){
							string lin=GetDataFromXml(ktag,rn);
							try{
								int ll=Convert.ToInt32(lin);
								bf.bm_set(map,ll);
							}catch{
							}
						}
					}
				}
			}
			MemUnLock(0);
			return map;
		}


		/// <summary>
		/// Returns the paths field values of records matching dat on tag, one string array per
		/// record, or null when nothing matches. A null tag returns every record.
		/// </summary>
		public string [][] GetDatas(string [][] paths,string tag,string dat,Hashtable sht)
		{
			MemLock(0);

			string[][] ret=null;

			ArrayList arr=new ArrayList();

			Regcmp reg=new Regcmp();
			MemInfo mi;
			BinaryInfo br;

			int enc=-1;

			int i;
			if(tag==null){
				byte[] map=null;
				for(i=0;i<MemBaseCount(0);i++){
					map=GetMemBase(0,i);
					int idx=ByteFunc.SubInt(map,0);
					if(idx>-1){
						mi=(MemInfo)GetDataToArray(0,idx);
						string rn=GetOuterXml(mi,idx,ref enc);
						string[] str=GetDataByXml(mi,rn,paths);
						arr.Add(str);
					}
				}
			}else{
				ByteFunc bf=new ByteFunc();

				KeyIndex ki=GetKeyIndex(tag);
				if(ki!=null){
					int kcnt=-1;

					DatRonri dr=new DatRonri(dat);
					myCalcRonri cr=new myCalcRonri(dr.ronri);
					cr.CalcAnd+=new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcAnd);
					cr.CalcOr+=new myCalcRonri.myCalcRonriCalcAnd(mycr_CalcOr);

					for(int kk=0;kk<dr.rpar.Count;kk++){
						byte[] rr=null;
						if(ki.m_keytype==0){
							string key=GuiConvert(ki.m_skey,(string)dr.rpar[kk]);

							MemoryStream ms=GetBaseMsMap(ref kcnt);
							ki.GetKeyMap(null,ms,kcnt,key);
							rr=bf.ReadMap(ms);
						}
						cr.SetObject(kk,rr);
					}
					// Records are read in bit order, up to the count set by the last GetBaseMsMap
					// call.
					byte[] map=(byte[])(cr.GoCalc());

					if(map!=null){
						for(i=0;i<kcnt;i++){
							if(bf.bm_qus(map,i)==1){
								if(m_binary==0){
									mi=(MemInfo)GetDataToArray(0,i);
									string rn=GetOuterXml(mi,i,ref enc);
									if(rn!=""){
										string[] str=GetDataByXml(mi,rn,paths);
										arr.Add(str);
									}
								}else{
									br=(BinaryInfo)GetDataToArray(0,i);
									string[] str=GetOuterXml(br,i,paths,ref enc);
									arr.Add(str);
								}
							}
						}
					}
				}else{
					KeyDoc kd=GetKeyDoc(tag);
					if(kd!=null){
						int kcnt=-1;

						MemoryStream ms=GetBaseMsMap(ref kcnt);
						kd.GetKeyMap(ms,kcnt,dat,sht);


						for(i=0;i<kcnt;i++){
							if(bf.bm_qus(ms,i)==1){
								mi=(MemInfo)GetDataToArray(0,i);
								string rn=GetOuterXml(mi,i,ref enc);
								if(rn!=""){
									string[] str=GetDataByXml(mi,rn,paths);
									arr.Add(str);
								}
							}
						}
						ms.Close();
					}else{
						HTable ht=GetHTable(tag);
						if(ht!=null){
							ArrayList ykek=GetKeyAr(ht,tag,dat);
							if(ykek!=null){
								ykek.Sort();

								for(i=0;i<ykek.Count;i++){
									int idx=(int)ykek[i];
									mi=(MemInfo)GetDataToArray(0,idx);
									string rn=GetOuterXml(mi,idx,ref enc);
									if(rn!=""){
										string[] str=GetDataByXml(mi,rn,paths);
										arr.Add(str);
									}
								}
							}
						}else{
							byte[] map=null;
							for(i=0;i<MemBaseCount(0);i++){
								map=GetMemBase(0,i);
								int idx=ByteFunc.SubInt(map,0);
								if(idx>-1){
									if(m_binary==0){
										mi=(MemInfo)GetDataToArray(0,idx);
										string rn=GetOuterXml(mi,idx,ref enc);
										if(rn!=""){
									
											string lntag=GetDataFromXml(tag,rn);
											if(lntag!=null && RegcmpArray(reg,dat,lntag,'\t')==0){
												string[] str=GetDataByXml(mi,rn,paths);
												arr.Add(str);
											}
										}
									}else{
										br=( BinaryInfo)GetDataToArray(0,idx);
										string[] arrr=GetOuterXml(br,idx,paths,ref enc);

										if(arrr!=null){
											string lntag=GetDataFromXml(tag,arrr);
											if(lntag!=null && RegcmpArray(reg,dat,lntag,'\t')==0){
												arr.Add(arrr);
											}
										}
									}
								}
							}
						}

					}
				}
			}

			// The collected rows are copied into a jagged array, and null is kept when nothing was
			// collected.
			if(arr.Count>0){
				ret=new string[arr.Count][];
				for(i=0;i<arr.Count;i++){
					ret[i]=(string [])arr[i];
				}
			}
			MemUnLock(0);
			return ret;
		}

		/// <summary>
		/// Joins, with CRLF line endings, the node text GetRXmlNode builds for each record whose
		/// bit is set, relative to the base node's inner XML.
		/// </summary>
		public string GetNodesByMap(byte[] map)
		{
			MemLock(0);

			WsString retsub=new WsString();
			MemInfo mi;

			int enc=-1;
			ByteFunc bf=new ByteFunc();

			for(int i=0;i<MemBaseCount(0);i++){
				if(bf.bm_qus(map,i)==1){
					mi=(MemInfo)GetDataToArray(0,i);
					string rn=GetOuterXml(mi,i,ref enc);
					string ret=GetRXmlNode(rn,m_baseNode.InnerXml);
					retsub.Write(ret+"\r\n");
				}
			}
			MemUnLock(0);
			string sub=retsub.GetString();
			return sub;
		}

		/// <summary>
		/// Paging filter: it counts the matches seen so far in cnt and accepts only those numbered
		/// pagestart to pagestart+pagecnt-1. With pagestart 10 and pagecnt 5, matches 10 to 14
		/// (counting from 0) are accepted. A negative pagestart accepts everything and leaves cnt
		/// unchanged.
		/// </summary>
		public bool IsReturnData(ref int cnt,int pagestart,int pagecnt)
		{
			bool ret=true;
			if(pagestart>-1){
				if(cnt < pagestart || cnt>=pagestart+pagecnt){
					ret=false;
				}
				cnt++;
			}
			return ret;
		}

		public string [][] GetDatasByMap(string [][] paths,byte[] map,int pagestart,int pagecnt)
		{
			MemLock(0);

			string[][] ret=null;

			ArrayList arr=new ArrayList();

			WsString retsub=new WsString();
			MemInfo mi;
			BinaryInfo br;

			int enc=-1;
			ByteFunc bf=new ByteFunc();

			int i;
			int cnt=0;
			for(i=0;i<MemBaseCount(0);i++){
				// Because of short-circuit &&, only records whose bit is set advance the paging
				// counter.
				if(bf.bm_qus(map,i)==1 && IsReturnData(ref cnt,pagestart,pagecnt)){
					if(m_binary==0){
						mi=(MemInfo)GetDataToArray(0,i);
						string rn=GetOuterXml(mi,i,ref enc);
						if(rn!=""){
							string[] str=GetDataByXml(mi,rn,paths);
							arr.Add(str);
						}
					}else{
						br=(BinaryInfo)GetDataToArray(0,i);
						string[] str=GetOuterXml(br,i,paths,ref enc);
						if(str!=null){
							arr.Add(str);
						}
					}
				}
			}

			if(arr.Count>0){
				ret=new string[arr.Count][];
				for(i=0;i<arr.Count;i++){
					ret[i]=(string [])arr[i];
				}
			}

			MemUnLock(0);
			return ret;
		}

	}
}
