/*
 * Saves, deletes, queries and commits records of one table kept in in-memory arrays, each record
 * either an XML text (MemInfo) or a field array (BinaryInfo), chosen by m_binary. Reads take
 * MemLock(0) and read slot set 0; writes take MemLock(2), open the working membase copy, change
 * slot set 1, refresh the key structures through UpdateKey and call CommitFunc once GetUpdCount
 * reaches autocommit. CommitFunc rewrites only the data files whose mdiv-record block holds
 * changed records, then saves whichever key structure exists (m_keyindex, m_hkey or m_keydoc). A
 * few helpers create table folders and edit generated class and project files.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using quaneTro;

namespace valroVex
{
	public partial class GXdb
	{
		/// <summary>
		/// Fills each non-null row of dat with the stored values of matching records, leaving
		/// positions flagged by sid untouched. It tries the key index first, then the key document,
		/// and only then scans every record, so the cheaper lookups win whenever they exist.
		/// </summary>
		public void GetDatasByDatasAnd(
			string[][] paths,
			string[][] dat,
			int[] sid,
			Hashtable sht)
		{
			MemLock(0);

			byte[] buf;
			MemInfo mi;
			int ddate=-1;
			int i,j;
			int k;

			ByteFunc bf=new ByteFunc();

			KeyIndex[] kha = GetKeyIndexAnd(paths,sid);
			if(kha!=null){
				int acnt=MemBaseCount(0);
				for(i=0;i<dat.Length;i++){
					if(dat[i]!=null){
						// The map holds one bit per record number from 0 to acnt-1; bm_qus returns
						// 1 for records that match every key value of this row.
						MemoryStream map = GetKeyMapAnd(bf,kha,acnt,dat[i],sid,sht);
						if(map!=null){

							for(j=0;j<acnt;j++){
								if(bf.bm_qus(map,j)==1){
									mi=(MemInfo)GetDataToArray(0,j);
									string xml=GetOuterXml(mi,j,ref ddate);
									if(xml!=""){
										string[] dd = GetDataByXml(mi,xml,paths);
										// With several matches, each later record overwrites the
										// row, so the last matching record number wins.
										for(k=0;k<dat[i].Length;k++){
											if(!StringUtil.IsAttrs(sid,k)){
												dat[i][k] = dd[k];
											}
										}
									}
								}
							}

							map.Close();
						}
					}
				}
			}else{

				KeyDoc[] kds = GetKeyDocAnd(paths,sid);
				if(kds!=null){
					int acnt=MemBaseCount(0);
					for(i=0;i<dat.Length;i++){
						if(dat[i]!=null){
							MemoryStream map = GetKeyMapAnd(bf,kds,acnt,dat[i],sid,sht);
							if(map!=null){

								for(j=0;j<acnt;j++){
									if(bf.bm_qus(map,j)==1){
										mi=(MemInfo)GetDataToArray(0,j);
										string xml=GetOuterXml(mi,j,ref ddate);
										if(xml!=""){
											string[] dd = GetDataByXml(mi,xml,paths);
											for(k=0;k<dat[i].Length;k++){
												if(!StringUtil.IsAttrs(sid,k)){
													dat[i][k] = dd[k];
												}
											}
										}
									}
								}

								map.Close();
							}

						}
					}
				}else{
					// chk is per-row state that SetKenData keeps across the whole scan.
					int[] chk=new int[dat.Length];

					for(j=0;j<dat.Length;j++){
						chk[j]=0;
					}

					for(j=0 ;j < MemBaseCount(0); j++)
					{
						buf = GetMemBase(0,j);

						int n = ByteFunc.SubInt(buf,0);
						if(n > -1){

							mi=(MemInfo)GetDataToArray(0,n);
							string xml=GetOuterXml(mi,n,ref ddate);
							if(xml!=""){
								string[] rr = GetDataByXml(mi,xml,paths);

								// A false result means no more rows need matching; setting j to
								// the count ends the scan early.
								if(!SetKenData(dat,rr,sid,chk))
									j = MemBaseCount(0);
									
							}
						}					
					}

				}

			}
			MemUnLock(0);
		}

		/// <summary>
		/// Returns 1 only when m2 exists and the first tag of m1 sorts after the first tag of m2 as
		/// a string, else 0; GetRanking uses this as a year offset.
		/// </summary>
		public int CheckMaeYear(string[] m1 , string[] m2)
		{
			int sw=0 ;
			if( m2 != null )
			{
				if(m1[0].CompareTo(m2[0]) > 0)
				{
					sw=1;
				}
			}
			return sw;
		}

		/// <summary>
		/// Returns 0 when y1 plus myear equals y2, else -1. Example: myear 1, y1 "2019", y2 "2020"
		/// gives 0. Non-numeric text makes Convert.ToInt32 throw.
		/// </summary>
		public int YearCheck(int myear,string y1,string y2)
		{
			int sw=0;
			int t1=Convert.ToInt32(y1);
			int t2=Convert.ToInt32(y2);

			if((t1 + myear) != t2)
				sw=-1;
			return sw;
		}

		/// <summary>
		/// Keeps ar sorted by val in descending order and no longer than nn. Example: vals 5,3 and
		/// ff 4 with nn 2 inserts at index 1 to give 5,4,3, then drops 3. An equal value goes after
		/// the existing ones.
		/// </summary>
		public void AddRanking(ArrayList ar,double ff,string xdat,int nn)
		{
			RunkDat rd;
			int i;
			RunkDat m=new RunkDat();
			m.val=ff;
			m.xdat=xdat;

			for(i=0;i<ar.Count;i++)
			{
				rd=(RunkDat)ar[i];
				if(ff > rd.val)
				{
					ar.Insert(i,m);
					m=null;
					// Setting i to the count stops the loop after the single insert; m is cleared
					// so it isn't added again below.
					i=ar.Count;
				}
			}
			if(m != null)
			{
				ar.Add(m);
			}
			if(ar.Count > nn)
			{
				ar.RemoveAt(ar.Count-1);
			}
		}

		/// <summary>
		/// Ranks records by a score for flg 11 and returns the top nn as XML lines with an mx-rank
		/// attribute; flg 0 ranks nothing and returns an empty result. The try/finally releases the
		/// lock even if a conversion throws.
		/// </summary>
		public string GetRanking(int flg,int nn,string tag,string tag1)
		{
			MemLock(0);
			try
			{
			byte[] buf=null;
			MemInfo mi;
			ArrayList ar=new ArrayList();

			int ddate=-1;
			int i;
			string[] tgs=null;
			string[] tgs1=null;
			int ret;
			int n;
			string xml;
			string str,s1,s2,s3,s4,s5;
			double ff;
			WsString sp;
			RunkDat rd;
			string sw;

			int idx;
			string xmlnd;
			if(tag != null)
			{
				tgs = tag.Split(',');
			}

			if(tag1 != null)
			{
				tgs1 = tag1.Split(',');
			}

			// ret becomes 0 or 1 and is the year gap YearCheck requires between the tag value and
			// the tag1 value.
			ret=CheckMaeYear(tgs,tgs1);

			for(i=0 ;i < MemBaseCount(0); i++)
			{
				buf = GetMemBase(0,i);

				n = ByteFunc.SubInt(buf,0);
				if(n > -1)
				{

					mi=(MemInfo)GetDataToArray(0,n);
					xml=GetOuterXml(mi,n,ref ddate);
					switch(flg)
					{
						case 0:
							break;

						case 11:
							str=GetDataFromXml(tgs[0],xml);
							s1=GetDataFromXml(tgs[1],xml);
							s2=GetDataFromXml(tgs[2],xml);

							s3=GetDataFromXml(tgs1[0],xml);
							s4=GetDataFromXml(tgs1[1],xml);
							s5=GetDataFromXml(tgs1[2],xml);
							if(str != "" && s3 != "" && s1 != "" && s4 != ""  && s2 != "" && s5 != "" && YearCheck(ret,str,s3) == 0)
							{
								// Score is (s4/s5)/(s1/s2). Example: s1 10, s2 5, s4 30, s5 10
								// gives 3/2 = 1.5.
								ff=Convert.ToDouble(s4)/Convert.ToDouble(s5)/(Convert.ToDouble(s1)/Convert.ToDouble(s2));
								AddRanking(ar,ff,xml,nn);
							}

							break;
					}
				}
			}

			sp=new WsString();
			for(i=0;i<ar.Count;i++)
			{
				rd=(RunkDat)ar[i];
				xmlnd=GetRXmlNode(rd.xdat,m_baseNode.InnerXml);
				// The attribute goes before the first '>', so "<data id=\"3\">..." becomes "<data
				// id=\"3\" mx-rank=\"1.5\">...".
				idx=xmlnd.IndexOf('>');
				if(idx > -1)
					sp.Write(xmlnd.Substring(0,idx)+" mx-rank=\""+rd.val.ToString()+"\""+xmlnd.Substring(idx)+"\r\n");
				else
					sp.Write(xmlnd+"\r\n");
			}

			sw=sp.GetString();

			return sw;
			}
			finally
			{
				MemUnLock(0);
			}
		}


		/// <summary>
		/// Picks an id for a new record: the first entry of m_delbase if any; when m_newnextid is
		/// 0, the first slot of set 1 whose leading int is -1, or the slot count if none is free;
		/// otherwise the current nextid, which is then advanced.
		/// </summary>
		public int GetNewId()
		{
			int nid=nextid;
			byte[] buf=null;

			if(m_delbase.Count > 0 )
			{
				return (int)m_delbase[0];
			}

			if(m_newnextid == 0)
			{
				int i;
				for(i=0; i < MemBaseCount(1); i++)
				{
					buf = GetMemBase(1,i);

					int n = ByteFunc.SubInt(buf,0);
					if(n==-1)
					{
						return i;
					}
				}
				return i;
			}
			else
			{
				nextid++;
				return nid;
			}
		}

		public int SetMemInfoData( object mobj, string [][] paths,string[] dat)
		{
			int nid=-1;
			if( m_binary != 1 )
			{
				MemInfo mi = (MemInfo)mobj;
				mi.upd=1;

				mi.txt="<data";
				for(int i=0; i < dat.Length; i++)
				{
					if(paths[i][0] != "")
					{
						if(paths[i][0].Substring(0,1)== "@")
						{
							if(paths[i][0]=="@id")
							{
								nid=CnvInt(dat[i],-1);
								if(nid == -1)
								{
									mi.id=GetNewId();
								}
								else
								{
									mi.id=nid;
								}
								mi.txt=mi.txt + " id=\"" + mi.id.ToString() + "\">";
							}
						}
						else
						{
							if(dat[i]!="Xdb.DbNull")
								mi.txt=mi.txt + "<"+paths[i][1]+ ">" + dat[i] +"</"+paths[i][1]+">";
						}
					}
				}
				mi.txt+="</data>";
			}
			else
			{
				BinaryInfo bi = (BinaryInfo)mobj;
				bi.upd=1;

				bi.dat=new string[paths.Length];
				for(int i=0; i < paths.Length; i++)
				{
					if(paths[i][0] != "")
					{
						if(paths[i][0].Substring(0,1)== "@")
						{
							if(paths[i][0]=="@id")
							{
								nid=CnvInt(dat[i],-1);
								if(nid == -1)
								{
									bi.id=GetNewId();
								}
								else
								{
									bi.id=nid;
								}
								bi.dat[i]=bi.id.ToString();
							}
							else
							{
								bi.dat[i]="";
							}
						}
						else
						{
							// In binary mode a field's slot comes from ToIntKBan of its name plus
							// 2; paths with empty first entries leave their slot null.
							int idx=StringUtil.ToIntKBan(paths[i][1])+2;
							bi.dat[idx]=dat[i];
						}
					}
				}
			}
			return nid;
		}

		/// <summary>
		/// Deletes records by number from set 1. When key paths exist, each tab-separated value of
		/// a record's key field is first removed from the matching key index, so it must be read
		/// before DeleteDataToArray drops the record. Always returns 0.
		/// </summary>
		public int DeleteByNos(int[][] nos)
		{
			MemLock(2);

			OpenTFileBase();

			int i,j;
			int ddate=-1;
			if(m_mkey != null)
			{
				string[] mkys=m_mkey.Split(',');

				for(i=0; i < nos.Length; i++)
				{
					for(j=0; j < nos[i].Length; j++)
					{

						if(m_binary==0)
						{
							MemInfo mi=(MemInfo)GetDataToArray(1,nos[i][j]);

							string xml=GetOuterXml(mi,nos[i][j],ref ddate);

							int k;
							string[] m;
							for(k=0;k < mkys.Length ;k++)
							{
								// Only the part before ':' is used, as the path to read from the
								// record.
								m=mkys[k].Split(':');

								if(m_keyindex!=null)
								{
									if(m_keyindex[k]!=null)
									{
										string s=GetDataFromXml(m[0],xml);
										if(s!=null)
										{
											string[] ss;
											ss=s.Split('\t');
											for(int l=0;l<ss.Length;l++)
											{
												m_keyindex[k].DeleteKeyData(ss[l],mi.id);				
											}

										}
									}
								}

							}
							DeleteDataToArray(nos[i][j]);
						}
						else
						{
							BinaryInfo bi=(BinaryInfo)GetDataToArray(1,nos[i][j]);

							string[] xml=GetOuterXml(bi,nos[i][j],null,ref ddate);

							int k;
							string[] m;
							for(k=0;k < mkys.Length ;k++)
							{
								m=mkys[k].Split(':');

								if(m_keyindex!=null)
								{
									if(m_keyindex[k]!=null)
									{
										string s=GetDataFromXml(m[0],xml);
										if(s!=null)
										{
											string[] ss;
											ss=s.Split('\t');
											for(int l=0;l<ss.Length;l++)
											{
												m_keyindex[k].DeleteKeyData(ss[l],bi.id);				
											}

										}
									}
								}

							}
							DeleteDataToArray(nos[i][j]);
						}
					}
				}
			}
			else
			{
				for(i=0; i < nos.Length; i++)
				{
					for(j=0; j < nos[i].Length; j++)
					{
						DeleteDataToArray(nos[i][j]);
					}
				}
			}


			MemUnLock(2);

			return 0;
		}

		/// <summary>
		/// When m_space is 1, empty fields from index 3 onward become "Xdb.DbNull", which
		/// SetMemInfoData then leaves out of the XML text.
		/// </summary>
		public void ExchangeSpageData(string[] dat)
		{
			if(m_space==1)
				for(int i=3;i<dat.Length;i++)
					if(dat[i]=="")
						dat[i]="Xdb.DbNull";
		}


		/// <summary>
		/// Saves one record and returns its id, -2 if a field marked uniq already has this value,
		/// or -1 if dat is null.
		/// </summary>
		public int SaveData(string[][] paths,string[] dat,string txt,string actxt,Hashtable sht)
		{
			int nid=-1;
			MemLock(2);

			OpenTFileBase();

			if(dat!=null)
			{
				if(IsUniq(paths,dat)==0)
				{
					ExchangeSpageData(dat);

					int ddate=-1;
					if(m_binary==0)
					{
						MemInfo mi=new MemInfo();
						int ii=SetMemInfoData(mi,paths,dat);
						nid=mi.id;

						string xml=null;

						// ii above -1 means the caller gave an existing id; the old XML is read
						// before SetDataToArray overwrites the slot so UpdateKey can compare old
						// and new key values.
						if(ii > -1 && mi.id < MemBaseCount(1))
						{
							xml=GetOuterXml((MemInfo)GetDataToArray(1,mi.id),mi.id,ref ddate);
						}

						SetDataToArray(1,mi.id,mi);

						UpdateKey(mi,0,xml,txt,actxt,sht);
					}
					else
					{
						BinaryInfo bi=new BinaryInfo();
						int ii=SetMemInfoData(bi,paths,dat);
						nid=bi.id;

						string[] xml=null;

						if(ii > -1 && bi.id < MemBaseCount(1))
						{
							xml=GetOuterXml((BinaryInfo)GetDataToArray(1,bi.id),bi.id,null,ref ddate);
						}

						SetDataToArray(1,bi.id,bi);

						UpdateKey(bi,0,xml,txt,actxt,sht);
					}

					if(GetUpdCount()>=autocommit)
					{
						CommitFunc(sht);
					}
				}
				else
				{
					nid=-2;
				}

			}

			MemUnLock(2);

			return nid;
		}

		/// <summary>
		/// Saves one record without the uniqueness check or the DbNull replacement, and takes the
		/// previous version from GetHDXml.
		/// </summary>
		public int SaveData(string[][] paths,string[] dat,string[][] sdotxt,Hashtable sht)
		{
			int nid=-1;
			MemLock(2);

			OpenTFileBase();

			if(dat!=null)
			{
				int ddate=-1;
				if(m_binary==0)
				{
					MemInfo mi=new MemInfo();
					int ii=SetMemInfoData(mi,paths,dat);
					nid=mi.id;

					string xml=null;

					if(ii > -1)
					{
						xml=GetHDXml(mi,mi.id,ref ddate);
					}

					SetDataToArray(1,mi.id,mi);

					UpdateKey(mi,0,xml,sdotxt,sht);
				}
				else
				{
					BinaryInfo bi=new BinaryInfo();
					int ii=SetMemInfoData(bi,paths,dat);
					nid=bi.id;

					string[] xml=null;

					if(ii > -1)
					{
						xml=GetHDXml(bi,bi.id,ref ddate);
					}

					SetDataToArray(1,bi.id,bi);

					UpdateKey(bi,0,xml,sdotxt,paths,sht);
				}

				if(GetUpdCount()>=autocommit)
				{
					CommitFunc(sht);
				}
			}
			MemUnLock(2);

			return nid;
		}

		/// <summary>
		/// Returns the index of the first path whose fifth entry contains "uniq", or -1.
		/// </summary>
		public int GetUniqKey(string[][] paths)
		{
			for(int i=0;i < paths.Length; i++)
			{
				if(paths[i][4].IndexOf("uniq")>-1)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns 1 when a record with the same uniq value is found by GetId, so callers save only
		/// on 0.
		/// </summary>
		public int IsUniq(string[][] paths,string[] dat)
		{
			int n=GetUniqKey(paths);
			if(n>-1)
			{
				int i=GetId(paths[n][1],dat[n]);
				if(i > -1)
				{
					return 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Opens the working file once: membase.dat is copied to membase.dat$$$, which is then
		/// opened for read and write, leaving the original unchanged.
		/// </summary>
		public void OpenTFileBase()
		{
			if(m_tfilebase==null)
			{
				string path1=m_tdn+"\\"+"membase.dat";
				string path2=m_tdn+"\\"+"membase.dat$$$";
				if(File.Exists(path1))
					File.Copy(path1,path2,true);
				m_tfilebase=new FileStream(path2,FileMode.OpenOrCreate,FileAccess.ReadWrite);
			}
		}

		public int GetMBInfoId(object mobj)
		{
			if(m_binary==0)
			{
				MemInfo mi = (MemInfo)mobj;
				return mi.id;
			}
			else
			{
				BinaryInfo bi = (BinaryInfo)mobj;
				return bi.id;
			}
		}

		/// <summary>
		/// Stores one record and updates its keys, returning its id. A nonzero reupd skips reading
		/// the old version and storing the record, so only the keys are rebuilt; m is passed
		/// through to GetHDXml.
		/// </summary>
		public int UpdateKeyFunc( string[][] paths,string[] dat,Hashtable sht,ref int m,int reupd)
		{
			int node=-1;

			MemInfo mi = null;
			BinaryInfo bi = null;

			if(m_binary==0)
			{
				mi = new MemInfo();
				int ii=SetMemInfoData(mi,paths,dat);

				node=mi.id;

				string xml=null;

				if(reupd==0)
				{
					if(ii > -1)
					{
						xml=GetHDXml(mi,mi.id,ref m);
					}
					SetDataToArray(1,mi.id,mi);
				}
				UpdateKey(mi,0,xml,(string[][])null,sht);
			}
			else
			{
				bi = new BinaryInfo();
				int ii=SetMemInfoData(bi,paths,dat);

				node=bi.id;

				string[] xml=null;

				if(reupd==0)
				{
					if(ii > -1)
					{
						xml=GetHDXml(bi,bi.id,ref m);
					}
					SetDataToArray(1,bi.id,bi);
				}
				UpdateKey(bi,0,xml,(string[][])null,paths,sht);
			}

			return node;
		}


		/// <summary>
		/// Saves many rows and returns one id per row, -1 for null rows and rows rejected by the
		/// uniqueness check. The commit check runs once after all rows.
		/// </summary>
		public int[] SaveDatas(string[][] paths,string[][] dat,Hashtable sht)
		{
			int[] rets=null;

			MemLock(2);

			if(dat!=null)
			{

				OpenTFileBase();

				rets=new int[dat.Length];
				for(int i=0;i < dat.Length;i ++)
				{
					rets[i]=-1;
				}

				int ddate=-1;

				for(int i=0;i < dat.Length;i ++)
				{
					if(dat[i] != null )
					{
						if(IsUniq(paths,dat[i])==0)
						{
							ExchangeSpageData(dat[i]);
							rets[i]=UpdateKeyFunc(paths,dat[i],sht,ref ddate,0);
						}
					}
				}

				if(GetUpdCount()>=autocommit)
				{
					CommitFunc(sht);
				}
			}

			MemUnLock(2);

			return rets;
		}

		public int[] SaveDatas(string[][] paths,ArrayList dats,Hashtable sht)
		{
			int[] rets=null;

			MemLock(2);

			if(dats!=null)
			{
				OpenTFileBase();

				rets=new int[dats.Count];
				for(int i=0;i < dats.Count;i ++)
				{
					rets[i]=-1;
				}

				int ddate=-1;

				for(int i=0;i < dats.Count;i ++)
				{
					string[] dat=(string[])dats[i];
					if(dat != null )
					{
						if(IsUniq(paths,dat)==0)
						{
							ExchangeSpageData(dat);
							rets[i]=UpdateKeyFunc(paths,dat,sht,ref ddate,0);
						}
					}
				}

				if(GetUpdCount()>=autocommit)
				{
					CommitFunc(sht);
				}
			}

			MemUnLock(2);

			return rets;
		}

		/// <summary>
		/// Returns the value at path for record no from set 0, or null when the record is missing
		/// or its text is empty.
		/// </summary>
		public string GetKeyValueByNo(string path,int no)
		{
			string val=null;
			int ddate=-1;

			MemLock(0);

			MemInfo mi=(MemInfo)GetDataToArray(0,no);

			if(mi!=null)
			{
				string xml=GetOuterXml(mi,no,ref ddate);

				if(xml != "")
				{
					val=GetDataFromXml(path,xml);
				}
			}

			MemUnLock(0);

			return val;
		}

		/// <summary>
		/// Replaces one value in record no of set 1 and updates its keys.
		/// </summary>
		public int SaveKeyValueByNo(string path,string val,int no)
		{
			int node=-1;
			int ddate=-1;

			MemLock(2);

			OpenTFileBase();

			MemInfo mi1=(MemInfo)GetDataToArray(1,no);

			if(mi1!=null)
			{
				string xml=GetOuterXml(mi1,no,ref ddate);

				if(xml != "")
				{
					mi1.txt=SetDataFromXml(path,val,xml);

					mi1.upd=1;

					SetDataToArray(1,mi1.id,mi1);

					UpdateKey(mi1,0,null,(string[][])null,null);
				}
			}

			MemUnLock(2);

			return node;
		}

		/// <summary>
		/// Adds 1 to the integer at path and writes it back formatted with rout. Example: "7" with
		/// "000" becomes "008". If the value doesn't parse, nothing is written and null is
		/// returned.
		/// </summary>
		public string IncKeyValueByNo(string path,string rout,int no)
		{
			string val=null;
			int ddate=-1;

			MemLock(2);

			OpenTFileBase();

			MemInfo mi1=(MemInfo)GetDataToArray(1,no);

			if(mi1!=null)
			{
				string xml=GetOuterXml(mi1,no,ref ddate);

				if(xml != "")
				{
					string val1=GetDataFromXml(path,xml);

					if(val1!=null)
					{

						try
						{
							val=(Convert.ToInt32(val1)+1).ToString(rout);
						}
						catch
						{
							val=null;
						}

						if(val != null)
						{
							mi1.txt=SetDataFromXml(path,val,xml);

							mi1.upd=1;
							SetDataToArray(1,mi1.id,mi1);
							UpdateKey(mi1,0,null,(string[][])null,null);
						}
					}
				}
			}

			MemUnLock(2);

			return val;
		}
		/// <summary>
		/// Returns 1 if any record in the block from sm to the smaller of cnt and sm+mdiv has a
		/// pending update, else 0.
		/// </summary>
		public int UpdateDivData(ArrayList m_infos,int sm,int cnt)
		{
			for(int i=sm; i<cnt && i<sm+mdiv;i++)
			{
				if(m_binary==0)
				{
					MemInfo mi=(MemInfo)GetDataToArray( 1 ,i );

					if(mi.upd > 0)
						return 1;
				}
				else
				{
					BinaryInfo bi=(BinaryInfo)GetDataToArray( 1 ,i );
					if(bi.upd > 0)
						return 1;
				}
			}
			return 0;
		}

		/// <summary>
		/// Rewrites the data file for the block starting at m; the file number is m/mdiv, so with
		/// mdiv 100 records 200 to 299 go to data2. The old lines or records are read first so
		/// untouched records keep their stored content.
		/// </summary>
		public void WriteMDivFile(int m ,int cnt)
		{
			string path;

			if(m_binary==0)
			{

				path=m_dn+"\\"+m_co+"\\"+m_table+"\\"+"data"+(m/mdiv).ToString()+".xml";
				string[] s = new string[mdiv];
		
				int i;
				for(i=0;i < mdiv ;i++)
				{
					s[i]=null;
				}

				if(File.Exists(path))
				{
					StreamReader sr=new StreamReader(path,enc);

					i=0;
					string data=sr.ReadLine();
					while(data!=null)
					{
						s[i]=data;
						i++;
						data=sr.ReadLine();
					}
					sr.Close();
				}

			
				StreamWriter sw=new StreamWriter(path,false,enc);

				for(i=m; i <cnt && i < m+mdiv;i++)
				{
					MemInfo mi=(MemInfo)GetDataToArray(1,i);
					// upd 1 writes the new text, upd 2 writes a del="1" marker, anything else
					// copies the old line. The slot's text is then cleared and upd reset.
					if(mi.upd == 1)
					{
						sw.Write(mi.txt + "\r\n");
					}
					else if(mi.upd ==2)
					{
						sw.Write("<data id=\""+mi.id.ToString()+ "\" del=\"1\"></data>\r\n");
					}
					else
					{
						if(s[i-m]!=null)
							sw.Write(s[i-m] + "\r\n");
					}
					mi.upd=0;
					mi.txt="";
					SetDataToArray(1,i,mi);
				}
				sw.Close();
			}
			else
			{
				path=m_dn+"\\"+m_co+"\\"+m_table+"\\"+"data"+(m/mdiv).ToString()+".bdt";

				FileStream fs=null;
		
				const int bufsize=2;


				byte[][] s = new byte[mdiv][];
		
				byte[] sbuf=new byte[bufsize];

				int i;
				for(i=0;i < mdiv ;i++)
				{
					s[i]=null;
				}

				if(File.Exists(path))
				{
					fs=new FileStream(path,FileMode.Open,FileAccess.Read);

					int fpos=0;
					i=0;
					// Each binary record is a 2-byte length followed by that many bytes; a length
					// of 0 marks a deleted record.
					while(fpos < fs.Length)
					{
						fs.Read(sbuf,0,bufsize);
						fpos+=bufsize;
						int len=ByteFunc.SubShort(sbuf,0);
						s[i]=new byte[len];
						fs.Read(s[i],0,len);
						fpos+=len;
						i++;
					}
					fs.Close();
					File.Delete(path);
				}

			
				fs=new FileStream(path,FileMode.Create,FileAccess.ReadWrite);

				for(i=m; i <cnt && i < m+mdiv;i++)
				{
					BinaryInfo bi=(BinaryInfo)GetDataToArray(1,i);
					if(bi.upd == 1)
					{
						byte[] cbuf=this.WriteLineData(bi.dat);
						ByteFunc.SetShort(cbuf.Length,sbuf,0);
						fs.Write(sbuf,0,bufsize);
						fs.Write(cbuf,0,cbuf.Length);
					}
					else if(bi.upd ==2)
					{
						ByteFunc.SetShort(0,sbuf,0);
						fs.Write(sbuf,0,bufsize);
					}
					else
					{
						if(s[i-m]!=null)
						{
							ByteFunc.SetShort(s[i-m].Length,sbuf,0);
							fs.Write(sbuf,0,bufsize);
							fs.Write(s[i-m],0,s[i-m].Length);
						}
					}
					bi.upd=0;
					bi.dat=null;
					SetDataToArray(1,i,bi);
				}
				fs.Close();
			}
		}



		/// <summary>
		/// Writes every key bucket to a $$$ temp file, recording each one's start and end offsets.
		/// Buckets with no buffer are read by GetChildData from the existing key file, so that file
		/// is deleted and replaced only after the temp file is complete.
		/// </summary>
		public void MakeKeyIndex(HTable ht,string tag)
		{
			string path1=m_dn+"\\"+m_co+"\\"+m_table+"\\"+"key"+tag.Replace('/','-')+".xml";
			string path2=m_dn+"\\"+m_co+"\\"+m_table+"\\"+"key"+tag.Replace('/','-')+"$$$.xml";

			FileStream fs = new FileStream(path2,FileMode.Create,FileAccess.ReadWrite);

			for(int i=0;i < ht.hsidx.Count;i++)
			{
				HTable.HTableObj hto=(HTable.HTableObj)ht.hsidx[i];
				KyRec rec=(KyRec)hto.objs[0];

				if(rec.buf==null)
				{
					byte[] cbuf = GetChildData(path1,ht,i);
					rec.pos = (int)fs.Seek(0,SeekOrigin.Current);
					rec.epos = rec.pos + cbuf.Length;

					fs.Write(cbuf,0,cbuf.Length);
				}
				else
				{
					rec.pos = (int)fs.Seek(0,SeekOrigin.Current);
					rec.epos = rec.pos + rec.buf.Length;

					fs.Write(rec.buf,0,rec.buf.Length);
				}
			}
			fs.Close();

			if(File.Exists(path1))
			{
				File.Delete(path1);
			}
			File.Move(path2,path1);
		}


		/// <summary>
		/// Writes buf in 1000-byte chunks. Example: 2500 bytes gives n 3 and writes 1000, 1000 and
		/// 500.
		/// </summary>
		public void divWrite(MemoryStream fs,byte[] buf)
		{
			int i;
			int n=(buf.Length/1000)+1;
			for (i=0;i<n;i++)
			{
				if(i==n-1)
				{
					fs.Write(buf,i*1000,buf.Length%1000);
				}
				else
				{
					fs.Write(buf,i*1000,1000);
				}
			}
		}

		/// <summary>
		/// Joins the buffered key data of every bucket and returns each trimmed line wrapped in a
		/// code element.
		/// </summary>
		public string GetKeyIndex(HTable ht,string tag)
		{
			MemoryStream sw =new MemoryStream();


			for(int i=0;i < ht.hsidx.Count;i++)
			{
				HTable.HTableObj hto=(HTable.HTableObj)ht.hsidx[i];
				KyRec rec=(KyRec)hto.objs[0];
				if(rec.buf!=null)
				{
					// Growing the capacity only to the exact length keeps GetBuffer below free of
					// unused trailing bytes.
					if(sw.Capacity<sw.Length+rec.buf.Length)
						sw.Capacity=(int)(sw.Length+rec.buf.Length);
					sw.Write(rec.buf,0,rec.buf.Length);
				}
			}

			sw.Flush();

			WsString sp=new WsString();

			LineFile d=new LineFile();
			d.Open(sw.GetBuffer(),enc);

			string s="";
			s=d.ReadLine();
			while(s!=null)
			{
				s=s.Trim();
				sp.Write("<code>"+s+"</code>\r\n");
				s=d.ReadLine();
			}

			string ss=sp.GetString();

			sw.Close();
			return ss;
		}

		/// <summary>
		/// Writes every block holding changes, flushes the membase, saves the key structure in use,
		/// then resets the update count and the text stream for the next batch.
		/// </summary>
		public void CommitFunc(Hashtable sht)
		{
			m_txts.Flush();

			int i=0;
			// The count is read again on each pass, and i advances by whole blocks of mdiv.
			while( i < MemBaseCount(1))
			{
				if(UpdateDivData(m_infos,i,MemBaseCount(1))==1)
				{
					WriteMDivFile(i,MemBaseCount(1));
				}
				i+=mdiv;
			}

			FlushMemBase();

			if(m_mkey!="")
			{
				string[] mkys=m_mkey.Split(',');
				if(m_keyindex!=null)
				{
					for(i=0;i < mkys.Length;i++)
					{
						m_keyindex[i].Save();
					}
				}
				else if(m_hkey!=null)
				{
					for(i=0;i < mkys.Length;i++)
					{
						string[] cc=mkys[i].Split(':');

						MakeKeyIndex(m_hkey[i],cc[0]);
					}
				}
				else if(m_keydoc!=null)
				{
					for(i=0;i < mkys.Length;i++)
					{
						m_keydoc[i].m_maincount=GetCount();
							m_keydoc[i].Save(sht);
					}
				}
			}

			m_txts.Close();
			updcnt=0;
			m_txts = new MemoryStream();


		}

		public void Commit(Hashtable sht)
		{
			MemLock(2);

			CommitFunc(sht);

			MemUnLock(2);

		}

		/// <summary>
		/// Builds one diagnostic line per key document from its counters.
		/// </summary>
		public string Report()
		{
			string st="";

			if(m_keydoc!=null)
			{
				for(int i=0;i < m_keydoc.Length;i++)
				{
					st+=m_keydoc[i].m_table+":"+m_keydoc[i].m_skey+":"+m_keydoc[i].m_ffind
						+" same="+m_keydoc[i].test_same_cnt
						+" last="+m_keydoc[i].test_last_cnt
						+" /"+m_keydoc[i].test_total_cnt
						+" ("+m_keydoc[i].find_first_cnt
						+":"+m_keydoc[i].find_old_cnt
						+"/"+m_keydoc[i].find_total_cnt
						+")\r\n";
				}
			}
			return st;
		}
		/// <summary>
		/// Creates the table folder with a ctrl.xml whose nextid is 0. Returns 0 on success, -1 if
		/// the folder already exists, -2 if creating it or the file fails.
		/// </summary>
		public int AddTable(string co,string fname,string tag)
		{
			int ret=0;

			string s1=m_dn+"\\"+co;

			if(Directory.Exists(s1)==false)
			{
				Directory.CreateDirectory(s1);
			}

			s1=s1+"\\"+fname;

			if(Directory.Exists(s1)==false)
			{
				try
				{
					Directory.CreateDirectory(s1);

					string s2=s1+"\\ctrl.xml";
					XmlDocument dd=new XmlDocument();
					dd.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><sys><nextid>0</nextid></sys></top>");
					dd.Save(s2);
				}
				catch
				{
					ret=-2;
				}
			}
			else
			{
				ret=-1;
			}

			return ret;
		}

		/// <summary>
		/// Replaces the rest of the first line after "namespace ", so "namespace Foo\r\n{" becomes
		/// "namespace ClassDB\r\n{".
		/// </summary>
		public string XChangeNameSpace(string nai,string nspace)
		{
			int  idx=nai.IndexOf("namespace ");
			int  idx2=nai.IndexOf("\r\n",idx);

			string s1=nai.Substring(0,idx);
			string s2=nai.Substring(idx2);

			return s1+"namespace "+nspace+s2;
		}

		/// <summary>
		/// Writes the class text, with its namespace set to ClassDB, into the ClassDB folder under
		/// ddn, creating the folder if needed. Always returns an empty string.
		/// </summary>
		public string AddClass(string ddn,string co,string fname,string nai)
		{
			StringUtil su=new StringUtil();
			nai=XChangeNameSpace( nai, "ClassDB");

			if(Directory.Exists(ddn+"\\"+"ClassDB")==false)
			{
				Directory.CreateDirectory(ddn+"\\"+"ClassDB");
			}
			su.WriteFileString(ddn+"\\"+"ClassDB\\"+fname,nai);

			return "";
		}

		/// <summary>
		/// Inserts a Compile Include line for sfn before the first indented Compile element of the
		/// project file.
		/// </summary>
		public void InsertProject(string fname,string sfn)
		{
			StringUtil su=new StringUtil();
			string data=su.ReadFileString(fname);

			int i=data.IndexOf("    <Compile");

			string s1=data.Substring(0,i);
			string s2=data.Substring(i);

			data=s1+"    <Compile Include=\""+sfn+"\" />\r\n"+s2;

			su.WriteFileString(fname,data);

		}

	}
}
