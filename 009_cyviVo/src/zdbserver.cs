/*
 * Connects to a set of ZRtObject instances listed in an XML config and keeps them in parallel
 * lists for lookup. The instances are either TCP remoting proxies or objects built in this
 * process. Open picks the path from m_local, and LocalOpen pairs each configured port with index
 * and db folders read from a service environment file. The lookup methods then pick an object by
 * list position, by a database id in that service file, or by a running total of per-object
 * counts.
 */
using System;
using System.Runtime;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using quaneTro;

namespace cyviVo
{
	public class ZdbServer
	{
		public System.Collections.ArrayList remotear;
		/// <summary>
		/// Filled only by LocalOpen with {idx, db} pairs, so it stays empty after a remote Open.
		/// </summary>
		public System.Collections.ArrayList zdnar;
		/// <summary>
		/// Holds each object's GetCount() in the same order as remotear, because both lists are
		/// appended together; GetMyObjectByNo depends on this pairing.
		/// </summary>
		public System.Collections.ArrayList countar;
		public int m_mod;					
		/// <summary>
		/// 0 makes Open connect over TCP; LocalOpen sets it to 1.
		/// </summary>
		public int m_local;					
		public int m_tno=-1;						// リモートのzdbnoと一致
		public string m_localdn="";		
		//*****************************************************************************
		public ZdbServer()
		{
			remotear=new System.Collections.ArrayList();
			zdnar=new System.Collections.ArrayList();
			countar=new System.Collections.ArrayList();
		}
		//*****************************************************************************
		public bool Open(string dn,string appcode)
		{
			const string xfilename="zconnectzserver.xml";
			if(m_local==0){
				try{
					System.Collections.Hashtable properties = new System.Collections.Hashtable();
					properties.Add("port",0);
					properties.Add("name","");
					properties.Add("secure",true);
					BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
					// Port 0 lets the system choose a free port for this process's own channel.
					TcpChannel channel = new TcpChannel(properties, null,serverProvider );
					ChannelServices.RegisterChannel( channel,false );	
					string fn=dn+"\\"+xfilename;
					if(System.IO.File.Exists(fn)){
						System.Xml.XmlDocument doc=new System.Xml.XmlDocument();
						doc.Load(fn);
						System.Xml.XmlNode njcfg=doc.SelectSingleNode("/top");
						Boolean local=XmlUtil.GetInnerBool(njcfg,"local",false);
						System.Xml.XmlNode nzdbs=njcfg.SelectSingleNode("zdbs");
						string xip;
						string port;
						for(int i=0;i<nzdbs.ChildNodes.Count;i++){
							xip=XmlUtil.GetInnerText(nzdbs.ChildNodes[i],"host","");
							port=XmlUtil.GetInnerText(nzdbs.ChildNodes[i],"port","");
							if(xip!="" && port!=""){
								// GetObject only builds a proxy, so an unreachable host shows up
								// at the GetCount call, whose SocketException is caught below.
								ZRtObject obj=(ZRtObject)Activator.GetObject(typeof(ZRtObject),"tcp://"+xip+":"+port+"/ZRtObject");
								if(obj!=null){
									// This is the config child index, which differs from the
									// remotear position once any entry has been skipped.
									m_tno=i;
									remotear.Add(obj);
									int count=obj.GetCount();
									countar.Add(count);
								}
							}
						}
					}
					// A missing config file also returns true, leaving the lists empty.
					return true;
				}catch(System.Net.Sockets.SocketException ){
					return false;
				}
			}else{
				bool rc= LocalOpen(m_localdn,"",appcode);
				return rc;
			}
		}

		public string[] GetLocalIdxDn(string sdn,int port)
		{
			string[] rc=null;
			string sfn=sdn+"\\"+"zserviceenv.xml";
			if(System.IO.File.Exists(sfn)){
				System.Xml.XmlDocument doc=new System.Xml.XmlDocument();
				doc.Load(sfn);
				// Finds the channel whose port child equals the given number; the result is {idx,
				// db}, or null when the file or the channel is absent.
				System.Xml.XmlNode nch=doc.SelectSingleNode("/serviceenv/channels/channel[port='"+port.ToString()+"']");
				if(nch!=null){
					rc=new string[2];
					rc[0]=XmlUtil.GetInnerText(nch,"idx","");
					rc[1]=XmlUtil.GetInnerText(nch,"db","");
				}
			}
			return rc;
		}

		public bool LocalOpen(string xdn,string sdn,string appcode)
		{
			const string xfilename="zconnectzserver.xml";
			m_local=1;
			// Once any object is loaded, later calls add nothing.
			if(remotear.Count==0){
				string fn=xdn+"\\"+xfilename;
				if(System.IO.File.Exists(fn)){
					System.Xml.XmlDocument doc=new System.Xml.XmlDocument();
					doc.Load(fn);
					System.Xml.XmlNode njcfg=doc.SelectSingleNode("/top");
					Boolean local=XmlUtil.GetInnerBool(njcfg,"local",false);
					System.Xml.XmlNode nzdbs=njcfg.SelectSingleNode("zdbs");
					string xip;
					int port;
					for(int i=0;i<nzdbs.ChildNodes.Count;i++){
						xip=XmlUtil.GetInnerText(nzdbs.ChildNodes[i],"host","");
						port=XmlUtil.GetInnerInt(nzdbs.ChildNodes[i],"port",-1);
						string[] rc=GetLocalIdxDn(sdn,port);
						// Entries whose port has no channel in sdn's service file are skipped.
						if(xip!="" && port!=-1 && rc!=null){
							ZRtObject obj=new ZRtObject();
							obj.InitDir(sdn,appcode);
							obj.InitZdb(port,rc[0],rc[1]);
							m_tno=i;
							remotear.Add(obj);
							zdnar.Add(rc);
							int count=obj.GetCount();
							countar.Add(count);
						}
					}
				}
			}
			return true;
		}

		private static string XPathLiteral(string s)
		{
			if(s==null) s="";
			// Example: O'Brien becomes "O'Brien", while a'b"c, which holds both quote kinds,
			// becomes concat('a',"'",'b"c').
			if(s.IndexOf('\'')<0) return "'"+s+"'";
			if(s.IndexOf('"')<0) return "\""+s+"\"";
			return "concat('"+s.Replace("'","',\"'\",'")+"')";
		}

		public ZRtObject GetMyObject(string dn,string pdb)
		{
			string fn=dn+"\\zserviceenv.xml";
			if(System.IO.File.Exists(fn)){
				System.Xml.XmlDocument doc=new System.Xml.XmlDocument();
				doc.Load(fn);
				System.Xml.XmlNode ndb=doc.SelectSingleNode("/serviceenv/dbs/db[id="+XPathLiteral(pdb)+"]");
				if(ndb!=null){
					// The db's no element is used as a position in remotear.
					int ino=XmlUtil.GetInnerInt(ndb,"no",-1);
					if(ino>-1){
						ZRtObject zrt=GetMyObject(ino);
						return zrt;
					}
				}
			}
			return null;
		}

		public ZRtObject GetMyObject(int no)
		{
			ZRtObject zrt=null;
			if(no<remotear.Count){
				zrt=(ZRtObject)remotear[no];
			}
			return zrt;
		}

		public ZRtObject GetMyObjectByNo(int no)
		{
			int cur_count=0;
			// With counts [10,5], numbers 0–9 map to the first object, 10–14 to the second, and 15
			// or more return null.
			for(int i=0;i<countar.Count;i++){
				cur_count+=(int)countar[i];
				if(no<cur_count){
					return (ZRtObject)remotear[i];
				}
			}
			return null;
		}


		public ZRtObject GetMyObjectByZId(int no)
		{
			if(no<countar.Count){
				return (ZRtObject)remotear[no];
			}
			return null;
		}

	}
}
