/*
 * Drives two browser windows through COM automation, following an XML script held in m_doc. Each
 * public operation looks up an Order node by its Type and hands its Pages node to ExePages.
 * ExePages walks each page, fills inputs, clicks a Go element, waits for the browser to settle and
 * reads back select options, table cells or font text. Parameters travel as "name\ttab value"
 * strings whose values replace [name] placeholders in the script text. CurrentPage, CurrentBPage
 * and GoErrorMsg carry state between calls, and m_doc and m_ie must be set before most operations
 * run, as they use them directly.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Collections;
using System.Threading;
using SHDocVw;
using mshtml;
using quaneTro;
using System.Text;
using System.Runtime.InteropServices;
using zenvatroWinCtrl;

namespace calriRio
{
	public partial class IPDLClass{

		/// <summary>
		/// Main window, used by the TextKensaku orders. m_ke is the second window, opened by
		/// OpenBangoKensaku and used by MoveInq.
		/// </summary>
		public InternetExplorer m_ie;
		public InternetExplorer m_ke;
		/// <summary>
		/// Script document; every XPath in this class starts at /top.
		/// </summary>
		public XmlDocument m_doc;


		/// <summary>
		/// Called twice by GetCacheByUrl: once with a zero pointer to learn the needed buffer size,
		/// then with a buffer of that size.
		/// </summary>
		[DllImport("wininet.dll", CharSet=CharSet.Auto, SetLastError=true)]
		private static extern bool GetUrlCacheEntryInfo(
			[MarshalAs(UnmanagedType.LPTStr)] string lpszUrlName,
			IntPtr lpCacheEntryInfo,
			ref int lpdwCacheEntryInfoBufferSize);

		/// <summary>
		/// Field order must match the native layout, because PtrToStructure reads the fields in
		/// sequence from the start of the buffer.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		private struct INTERNET_CACHE_ENTRY_INFO
		{
			public int dwStructSize;
			public IntPtr lpszSourceUrlName;
			public IntPtr lpszLocalFileName;
			public int CacheEntryType;
			public int dwUseCount;
			public int dwHitRate;
			public int dwSizeLow;
			public int dwSizeHigh;
			public System.Runtime.InteropServices.ComTypes.FILETIME LastModifiedTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME ExpireTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME LastSyncTime;
			public IntPtr lpHeaderInfo;
			public int dwHeaderInfoSize;
			public IntPtr lpszFileExtension;
			public int dwExemptDelta;
		}

		/// <summary>
		/// Looks the URL up in the wininet cache, copies out the local file path and returns that
		/// file's full bytes. Returns null when there is no entry or the file is gone.
		/// </summary>
		public byte[] GetCacheByUrl(string dn, string url)
		{
			byte[] dat=null;
			try
			{
				// Percent-encodes spaces so the lookup key matches, e.g. "a b.gif" becomes
				// "a%20b.gif".
				url = url.Replace(" ", "%20");
			
				int bufSize = 0;
				// The return value is ignored; only the size written back into bufSize matters
				// here.
				GetUrlCacheEntryInfo(url, IntPtr.Zero, ref bufSize);
				// A size still at zero means no cache entry was found.
				if (bufSize <= 0)
				{
					return null;
				}
				IntPtr buffer = Marshal.AllocHGlobal(bufSize);
				GetUrlCacheEntryInfo(url.ToString(), buffer, ref bufSize);
				INTERNET_CACHE_ENTRY_INFO ice = (INTERNET_CACHE_ENTRY_INFO)Marshal.PtrToStructure(buffer, typeof(INTERNET_CACHE_ENTRY_INFO));
				// The path pointer points into the same buffer, so the string is copied before
				// FreeHGlobal releases it.
				string cachePath = Marshal.PtrToStringAuto(ice.lpszLocalFileName);
			
				if (System.IO.File.Exists(cachePath))
				{
					FileStream inf=new FileStream(cachePath,FileMode.Open,FileAccess.Read);
					// The whole file is read in one Read call sized to the stream length.
					dat=new byte[inf.Length];
					inf.Read(dat,0,dat.Length);
					inf.Close();
				}
				Marshal.FreeHGlobal(buffer);
			}
			catch
			{
				// wininet.dll のない所では、スタンドインのIEのキャッシュから
				dat=InternetExplorer.GetCacheData(url);
			}

			return dat;
		}


		/// <summary>
		/// Takes the values "Doc", "Kensaku" and "List". GetListTable chooses its leaving order
		/// from it, and MoveKensaku skips work when it is already "Kensaku".
		/// </summary>
		public string CurrentPage="";
		public string CurrentDoc="";
		public string CurrentType="";
		/// <summary>
		/// Page state of the m_ke window. MoveInq runs only when it is "List" and then sets "Inq".
		/// </summary>
		public string CurrentBPage="";
		/// <summary>
		/// Cleared at the start of each ExePages. DialogFunc sets it to the third tab field of a
		/// dialog spec, and ExePages sets it when the GoBack text is found. GoBangoList shows it to
		/// the user.
		/// </summary>
		public string GoErrorMsg="";

		/// <summary>
		/// Dialog attribute text read by WatchDialog on its own thread; SetDialogThread overwrites
		/// it on each call.
		/// </summary>
		public string m_DialogThread="";
		public bool StopWatch=false;


		/// <summary>
		/// One line of KensakuLines or NotKensakuLines, filled by GetKeyInputName.
		/// </summary>
		public class KeyInputName
		{
			public string Key="";
			public string Value="";
			public string OrAnd="";
		}

		public class DownLoadImageData
		{
			public byte[] img;
			public string id="";
		}

		/// <summary>
		/// Result of DownLoad: markup filtered by MakeSaveData, plus DownLoadImageData items.
		/// </summary>
		public class DownLoadData
		{
			public string xml="";
			public ArrayList imgs=new ArrayList();
		}

		public IPDLClass()
		{
		}

		/// <summary>
		/// Releases the COM reference and nulls m_ie, so later code finds no window.
		/// </summary>
		public void m_ie_OnQuit()
		{
			//IEが開いている時に終了した場合。
			MessageBox.Show("IEがユーザによって終了しました。メニューから再起動してください。");
			if(Marshal.IsComObject(m_ie)) Marshal.ReleaseComObject(m_ie);
			m_ie=null;
		}

		public void OpenBangoKensaku()
		{
			m_ke=Alive(m_ke);

			// A new window is created and navigated only when Alive returns null.
			if(m_ke == null){
				m_ke = new InternetExplorerClass();
				m_ke.Visible = true;

				// Navigate takes an XPath, so the start URL comes from the script.
				Navigate(m_ke,"/top/BangoKensaku/Url");
			}
		}

		/// <summary>
		/// Returns -1 when the KensakuType has no IME node or its text is not an integer.
		/// </summary>
		public int GetImeMode(string keyno)
		{
			int imemode=-1;
			XmlNode tmpNode = m_doc.SelectSingleNode(
				"/top/TextKensaku/KensakuTypes/KensakuType[Key='" + keyno + "']/IME");
			if(tmpNode != null){
				try{
					imemode=Convert.ToInt32(tmpNode.InnerText);
				}
				catch{
				}
			}
			return imemode;
		}

		/// <summary>
		/// Two lookups: the KensakuType's HelpId, then the KeyHelp Dat with that Id. helpid is
		/// written only when the first node exists, and the result is empty when either node is
		/// missing.
		/// </summary>
		public string GetKeyHelp(string keyno,ref string helpid)
		{
			string help="";
			XmlNode tmpNode = m_doc.SelectSingleNode(
				"/top/TextKensaku/KensakuTypes/KensakuType[Key='" + keyno + "']/HelpId");
			if(tmpNode != null){
				helpid=tmpNode.InnerText;
				XmlNode datNode = m_doc.SelectSingleNode(
					"/top/TextKensaku/KeyHelps/KeyHelp[Id='" + tmpNode.InnerText + "']/Dat");
				if(datNode != null){
					help=datNode.InnerText;
				}
			}
			return help;
		}

		/// <summary>
		/// Entries have the form "key\tvalue" and the first match wins. A missing key gives null,
		/// so ConvertInput leaves that placeholder untouched.
		/// </summary>
		public string GetParamValue(string key,string[] Params)
		{
			for(int i=0;i<Params.Length;i++){
				string[] tmp=Params[i].Split('\t');
				if(tmp[0] == key){
					return tmp[1];
				}
			}
			return null;
		}

		/// <summary>
		/// Only the names listed in the Param attribute are replaced. Example: text
		/// "input:*\tname\tq\t[key]" with Param="key" and Params {"key\tabc"} becomes
		/// "input:*\tname\tq\tabc".
		/// </summary>
		public string ConvertInput(XmlNode pNode,string[] Params)
		{
			string pinput=pNode.InnerText;
			if(Params!=null){
				XmlAttribute ap=pNode.Attributes["Param"];
				if(ap!=null){
					string[] ps=ap.Value.Split(',');
					for(int i=0;i<ps.Length;i++){
						string p_val=GetParamValue(ps[i],Params);
						if(p_val!=null){
							pinput=pinput.Replace("[" + ps[i] + "]",p_val);
						}
					}
				}
			}
			return pinput;
		}

		/// <summary>
		/// The part of tag before ':' picks the element kind, and only tagkey "name" has any
		/// effect. input and textarea search the top document by name and set only the first match.
		/// select goes through GetElement, so a frame path is honoured, and it sets every select
		/// with that name.
		/// </summary>
		public void SetInputData(HTMLDocument iedoc,string tag,string tagkey,string tagname,string value)
		{
			string[] s=tag.Split(':');
			if(s[0] == "input"){
				if(tagkey == "name"){
					foreach(IHTMLElement it_tmp in iedoc.getElementsByName(tagname)){
						HTMLInputElement input_c=(HTMLInputElement)it_tmp;
						if(input_c.type == "checkbox"){
							try{
								// A checkbox value must parse as "True" or "False"; anything else
								// is silently ignored.
								input_c.@checked=Convert.ToBoolean(value);
							}
							catch{
							}
						}
						else{
							input_c.value=value;
						}
						break;
					}
				}
			}else if(s[0] == "select"){
				IHTMLElementCollection element=GetElement(iedoc,tag);
				foreach(IHTMLElement it_tmp in element){
					HTMLSelectElement select_c=(HTMLSelectElement)it_tmp;
					if(tagkey == "name"){
						if(select_c.name == tagname){
							select_c.value=value;
						}
					}
				}
			}

			else if(s[0] == "textarea"){
				if(tagkey == "name"){
					foreach(IHTMLElement it_tmp in iedoc.getElementsByName(tagname)){
						HTMLTextAreaElement t_c=(HTMLTextAreaElement)it_tmp;
						t_c.value=value;
						break;
					}
				}
			}
		}

		/// <summary>
		/// nai is an element's outerHTML. Its first and last characters are cut off, it is split on
		/// spaces, and each "name=value" piece is compared with the lowercased tag. Example:
		/// "&lt;input onclick=\"f()\"&gt;" with "onClick" gives f(). A value containing a space is
		/// split apart and cannot match.
		/// </summary>
		public string GetAttribute(string nai,string tag)
		{
			string val="";
			tag=tag.ToLower();
			nai=nai.Substring(1,nai.Length-2);
			foreach(string t in nai.Split(' ')){
				string[] at=t.Split('=');
				if(at.Length == 2){
					if(at[0]==tag){
						val=at[1];
						if(at[1].StartsWith("\"")){
							val=val.Substring(1,val.Length-2);
						}
					}
				}
			}
			return val;
		}

		/// <summary>
		/// The converted text has the form "kind[:frames]\tmatchBy\tmatchValue". Inputs match by
		/// name, value or onClick, and anchors by name or innerText. Only the first matching
		/// element is clicked; with no match nothing happens.
		/// </summary>
		public void GoClick(HTMLDocument iedoc,XmlNode tNode,string[] Params)
		{
			string go_data=ConvertInput(tNode,Params);
			string[] go=go_data.Split('\t');
			string[] elm=go[0].Split(':');

			IHTMLElementCollection element=GetElement(iedoc,go[0]);
			foreach(object it_tmp in element){
				//サブミットタグの取得
				if(elm[0] == "input"){
					HTMLInputElementClass input_c=(HTMLInputElementClass)it_tmp;
					if(go[1] == "name"){
						if(input_c.name == go[2]){
							input_c.click();
							return;
						}
					}
					else if(go[1] == "value"){
						if(input_c.value == go[2]){
							input_c.click();
							return;
						}
					}
					else if(go[1] == "onClick"){
						string val=GetAttribute(input_c.outerHTML,"onClick");
						if(val == go[2]){
							input_c.click();
							return;
						}
					}
				}
				else if(elm[0] == "a"){
					HTMLAnchorElementClass a_c=(HTMLAnchorElementClass)it_tmp;
					if(go[1] == "name"){
						if(a_c.name == go[2]){
							a_c.click();
							return;
						}
					}
					else if(go[1] == "innerText"){
						if(a_c.innerText == go[2]){
							a_c.click();
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// tmp[0] is the tag kind and is skipped. Each later entry names a frame inside the
		/// document found so far. Example: {"html","tjswh","tjitemcntkt"} finds frame tjswh, then
		/// tjitemcntkt inside it. A name that is not found leaves doc at the current level.
		/// </summary>
		public HTMLDocument GetFrameDocument(HTMLDocument doc,string[] tmp)
		{
			for(int ri=1;ri<tmp.Length;ri++){
				for(int fi=0;fi<doc.frames.length;fi++){
					object fidx=fi;
					HTMLWindow2Class frame=(HTMLWindow2Class)doc.frames.item(ref fidx);
					if(frame.name == tmp[ri]){
						// Setting fi to the frame count ends the inner loop after the first frame
						// with that name.
						fi=doc.frames.length;
						doc=(HTMLDocument)frame.document;
					}
				}
			}
			return doc;
		}

		/// <summary>
		/// Forms of htype: "img" searches the top document. "img:*" returns the first frame
		/// document that has any img, and the top document itself is not searched. "img:f1:f2"
		/// follows the frame path.
		/// </summary>
		public IHTMLElementCollection GetElement(HTMLDocument doc,string htype)
		{
			// Starts from a tag name that normal pages don't use, so a failed lookup returns an
			// empty collection rather than null.
			IHTMLElementCollection element=doc.getElementsByTagName("tekitou");
			if(htype.IndexOf(':') >-1){
				string[] el=htype.Split(':');
				if(el[1]=="*"){
					for(int i=0;i<doc.frames.length;i++){
						object iidx=i;
						HTMLWindow2Class hw=(HTMLWindow2Class)doc.frames.item(ref iidx);
						HTMLDocument doc2=(HTMLDocument)hw.document;
						element=doc2.getElementsByTagName(el[0]);
						if(element.length>0){
							return element;
						}
					}
				}
				else{
					HTMLDocument doc2=GetFrameDocument(doc,el);
					if(doc2!=null){
						element=doc2.getElementsByTagName(el[0]);
						return element;
					}
				}
			}else{
				element=doc.getElementsByTagName(htype);
			}
			return element;
		}

		/// <summary>
		/// Only the first cell of the first row is compared with thdat.
		/// </summary>
		public bool IsGetTable(HTMLTableClass table_c,string thtd,string thdat)
		{
			IHTMLElementCollection trs=table_c.rows;
			IEnumerator tr_enum=trs.GetEnumerator();
			tr_enum.MoveNext();
			HTMLTableRow tr=(HTMLTableRow)tr_enum.Current;
			IHTMLElementCollection tds=tr.cells;
			IEnumerator td_enum=tds.GetEnumerator();
			td_enum.MoveNext();
			HTMLTableCell td=(HTMLTableCell)td_enum.Current;
			if(td.innerText == thdat){
				return true;
			}
			return false;
		}

		/// <summary>
		/// The node text has the form "kind[:frames]\tmatchBy\tmatchValue" and is not run through
		/// ConvertInput. A select gives one {value,text} pair per option, a table gives
		/// GetTableDat's rows, and a font gives a 1×1 array of its text. No match returns null.
		/// </summary>
		public string[][] GetDocData(HTMLDocument iedoc,XmlNode tNode)
		{
			string[][] data=null;
			string[] go=tNode.InnerText.Split('\t');
			string[] elm=go[0].Split(':');

			if(elm[0] == "select"){
				IHTMLElementCollection element=GetElement(iedoc,go[0]);
				foreach(IHTMLElement it_tmp in element){
					HTMLSelectElement select_c=(HTMLSelectElement)it_tmp;
					if(go[1] == "name"){
						if(select_c.name == go[2]){
							HTMLSelectElementClass sl=(HTMLSelectElementClass)select_c.options;
							// The array is sized from the options count, so each option fills
							// exactly one row.
							data=new string[sl.length][];
							int ci=0;
							foreach(HTMLOptionElement op in sl){
								data[ci] = new string[2];
								data[ci][0]=op.value;
								data[ci][1]=op.text;
								ci++;
							}
							return data;
						}
					}
				}
			}
			else if(elm[0] == "table"){
				IHTMLElementCollection element=GetElement(iedoc,go[0]);
				foreach(IHTMLElement it_tmp in element){
					// table要素
					HTMLTableClass table_c = (HTMLTableClass)it_tmp;
					if(IsGetTable(table_c,go[1],go[2])){
						data=GetTableDat(table_c);
						return data;
					}
				}
			}
			else if(elm[0] == "input"){
			}
			else if(elm[0] == "font"){
				// Uses "font" with no frame path, so only the top document is searched.
				IHTMLElementCollection element=GetElement(iedoc,"font");
				foreach(IHTMLElement it_tmp in element){
					HTMLFontElementClass font_c = (HTMLFontElementClass)it_tmp;
					if(go[1] == "color"){
						if((font_c.color!=null) && (font_c.color.ToString() == go[2])){
							if(font_c.innerText != null){
								data=new string[1][];
								data[0]=new string[1];
								data[0][0]=font_c.innerText;
								return data;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// ddat comes from GetDialogData: [0] holds slash-separated window titles, [1] the button
		/// passed to ButtonClick and [2] the message. Unlike the string overload, it goes on trying
		/// every title after a hit.
		/// </summary>
		public void DialogFunc(string[] ddat)
		{
			if(ddat != null){
				string[] tls=ddat[0].Split('/');
				WindowCtrl win=new WindowCtrl();
				for(int n=0;n<tls.Length;n++){
					if(win.FindWindow(tls[n])){
						GoErrorMsg=ddat[2];
						win.ButtonClick(ddat[1]);
					}
				}
			}
		}

		// pageに変化があるか調べる
		public bool WaitInput(InternetExplorer ie,string[] ddat,bool byAuto)
		{
			// The first 1-second sleep gives the navigation time to start before Busy is polled.
			int wc=0;
			System.Threading.Thread.Sleep(1000);
			while((ie.Busy == true) || (ie.ReadyState != tagREADYSTATE.READYSTATE_COMPLETE)){
				Application.DoEvents();
				System.Threading.Thread.Sleep(200);
				// Dialogs are checked on every 200 ms poll, so a dialog that appears during
				// loading is handled inside this loop.
				DialogFunc(ddat);

				wc++;
				// After 150 polls (about 30 s) it gives up only when byAuto is true; otherwise it
				// keeps waiting. ExePages passes false.
				if(wc>150){
					if(byAuto){
						return false;
					}
				}
			}
			System.Threading.Thread.Sleep(500);
			return true;
		}

		/// <summary>
		/// Waits for the inner tjitemcntkt frame rather than the top page. The document is fetched
		/// only once, before polling starts.
		/// </summary>
		public bool WaitPage(InternetExplorer ie, bool byAuto)
		{
			int wc=0;
			System.Threading.Thread.Sleep(1000);
			HTMLDocument doc=(HTMLDocument)ie.Document;
			string[] chk={"html", "tjswh", "tjitemcntkt"};
			if(chk.Length > 1){
				doc=GetFrameDocument(doc,chk);
			}
			if(doc!=null){
				// This loop does not pump messages, unlike the loop in WaitInput.
				while(doc.readyState != "complete"){
					System.Threading.Thread.Sleep(200);
					wc++;
					if(wc>150){
						if(byAuto){
							return false;
						}
					}
				}
			}
			System.Threading.Thread.Sleep(500);
			return true;
		}

		/// <summary>
		/// Returns null when the Dialog attribute is missing or empty; otherwise returns its tab
		/// fields.
		/// </summary>
		public string[] GetDialogData(XmlNode tNode)
		{
			string[] gData=null;
			XmlAttribute att=tNode.Attributes["Dialog"];
			if(att != null){
				if(att.Value!=""){
					gData=att.Value.Split('\t');
				}
			}
			return gData;
		}

		/// <summary>
		/// Starts a watcher whenever the attribute exists, even if it is empty, and returns null
		/// otherwise.
		/// </summary>
		public Thread SetDialogThread(XmlNode cNode)
		{
			// ダイアログの検索スレッド開始
			Thread thread=null;
			XmlAttribute att=cNode.Attributes["Dialog"];
			if(att != null){
				StopWatch=false;
				m_DialogThread=att.Value;
				thread=new Thread(new ThreadStart(WatchDialog));
				thread.Start();
			}
			return thread;
		}

		/// <summary>
		/// Returns true after clicking the button in the first window found from the
		/// slash-separated titles.
		/// </summary>
		public bool DialogFunc(string dline)
		{
			string[] scp=dline.Split('\t');
			WindowCtrl win=new WindowCtrl();
			string[] tls=scp[0].Split('/');
			for(int n=0;n<tls.Length;n++){
				if(win.FindWindow(tls[n])){
					GoErrorMsg=scp[2];
					win.ButtonClick(scp[1]);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Waits 1 second, then makes a single dialog check.
		/// </summary>
		public void WatchDialog()
		{
			System.Threading.Thread.Sleep(1000);
			if(DialogFunc(m_DialogThread)){
				return;
			}
			if(StopWatch){
			}
		}
		
		/// <summary>
		/// Processes each child of pNode in order: its Inputs are filled, then its Go element is
		/// clicked and waited on, then its Get is read. data keeps only the last Get result. result
		/// becomes false only when WaitInput gives up.
		/// </summary>
		public string[][] ExePages(InternetExplorer ie,XmlNode pNode,string[] Params,ref bool result)
		{
			result=true;
			string[][] data=null;
			GoErrorMsg="";

			// Read once and reused for every page, including after a Go has navigated.
			HTMLDocument iedoc=(HTMLDocument)ie.Document;

			for(int ipc=0;ipc<pNode.ChildNodes.Count;ipc++){
				// input
				XmlNode tmpNode=pNode.ChildNodes[ipc].SelectSingleNode("Inputs");
				if(tmpNode != null){
					for(int oi=0;oi<tmpNode.ChildNodes.Count;oi++){
						string pinput=ConvertInput(tmpNode.ChildNodes[oi],Params);
						string[] scp=pinput.Split('\t');
						// Each Inputs line needs four tab fields: tag, tagkey, tagname and value.
						SetInputData(iedoc,scp[0],scp[1],scp[2],scp[3]);
					}
				}

				// go
				tmpNode=pNode.ChildNodes[ipc].SelectSingleNode("Go");
				if(tmpNode != null){
					string[] gData=GetDialogData(tmpNode);
					// ダイアログの検索スレッド開始
					Thread thread=SetDialogThread(tmpNode);
					GoClick(iedoc,tmpNode,Params);
					if(!WaitInput(ie,gData,false)){
						result=false;
					}
					if((thread != null) && (thread.IsAlive)){
						StopWatch=true;
					}
				}

				// get
				tmpNode=pNode.ChildNodes[ipc].SelectSingleNode("Get");
				if(tmpNode != null){
					bool reTry=false;
					XmlAttribute att=tmpNode.Attributes["ReTry"];
					if(att!=null){
						try{
							reTry=Convert.ToBoolean(att.Value);
						}
						catch{
						}
					}
					// With ReTry true, a null read is retried every second; rc exceeding 30 stops
					// it after 31 attempts.
					bool lp=true;
					int rc=0;
					lp=true;
					while(lp){
						data=GetDocData(iedoc,tmpNode);
						lp=false;
						if(data==null){
							if(reTry){
								lp=true;
								System.Threading.Thread.Sleep(1000);
								rc++;
								if(rc>30){
									lp=false;
								}
							}
						}
					}
					// エラー
					att=pNode.ChildNodes[ipc].Attributes["GoBack"];
					if(att!=null){
						if(iedoc.body.innerText.IndexOf(att.Value)>-1){
							GoErrorMsg="ただいま、サーバが混み合っています。しばらくしてから接続して下さい。";
							ie.GoBack();
						}
					}
				}
			}

			if(Marshal.IsComObject(iedoc)) Marshal.ReleaseComObject(iedoc);

			return data;
		}

		/// <summary>
		/// flg 0 shows m_ie and any other value shows m_ke, then brings that window to the front.
		/// </summary>
		public void DispNaiv(int flg){
			if(flg == 0){
				if(m_ie.Visible==false){
					m_ie.Visible=true;
				}
				WindowCtrl.SetForegroundWindow(m_ie.HWND);
			}
			else{
				if(m_ke.Visible==false){
					m_ke.Visible=true;
				}
				WindowCtrl.SetForegroundWindow(m_ke.HWND);
			}
		}

		/// <summary>
		/// Returns the InnerText of each child of the node, or null when the path matches nothing.
		/// </summary>
		public string[] GetParamsData(string path)
		{
			string[] rslt=null;
			XmlNode pNode=m_doc.SelectSingleNode(path);
			if(pNode!=null){
				rslt=new string[pNode.ChildNodes.Count];
				for(int i=0;i<pNode.ChildNodes.Count;i++){
					rslt[i]=pNode.ChildNodes[i].InnerText;
				}
			}
			return rslt;
		}

		public string[][] GetKeyList()
		{
			string[][] ks_dat=null;
			// Runs the GetKeyList order and returns its last Get data, or null when the order is
			// missing.
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='GetKeyList']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				ks_dat=ExePages(m_ie,pNode,null,ref result);
			}
			return ks_dat;
		}

		// 実行
		public void ClearKenLine()
		{
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='ClearKenLine']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				ExePages(m_ie,pNode,null,ref result);
			}
		}

		// 実行
		public void SetKs(bool ks1,bool ks2,bool ks3,bool ks4,bool ks5,
			bool ks6,bool ks7,bool ks8)
		{
			// Each flag becomes "ksN\tTrue" or "ksN\tFalse", ready to fill [ksN] placeholders.
			string[] Params=new string[8];
			Params[0]="ks1"+"\t"+ks1.ToString();
			Params[1]="ks2"+"\t"+ks2.ToString();
			Params[2]="ks3"+"\t"+ks3.ToString();
			Params[3]="ks4"+"\t"+ks4.ToString();
			Params[4]="ks5"+"\t"+ks5.ToString();
			Params[5]="ks6"+"\t"+ks6.ToString();
			Params[6]="ks7"+"\t"+ks7.ToString();
			Params[7]="ks8"+"\t"+ks8.ToString();
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='SetKs']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				ExePages(m_ie,pNode,Params,ref result);
			}
		}

		// 実行
		public void AddKenLine()
		{
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='AddKenLine']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				ExePages(m_ie,pNode,null,ref result);
			}
		}

		/// <summary>
		/// flg 1 selects NotKensakuLines and any other value KensakuLines. A missing node gives an
		/// empty list.
		/// </summary>
		public ArrayList GetKeyInputName(int flg)
		{
			ArrayList akn=new ArrayList();
			string pn="/top/TextKensaku/KensakuLines";
			if(flg == 1){
				pn="/top/TextKensaku/NotKensakuLines";
			}
			XmlNode kns=m_doc.SelectSingleNode(pn);
			if(kns != null){
				for(int ki=0;ki<kns.ChildNodes.Count;ki++){
					//<KensakuLines><KensakuLine><Key>フリーワード</Key>
					//<Value></Value><OrAnd>0</OrAnd></KensakuLine>
					KeyInputName kin=new KeyInputName();
					kin.Key=XmlUtil.GetInnerText(kns.ChildNodes[ki],"Key","");
					kin.Value=XmlUtil.GetInnerText(kns.ChildNodes[ki],"Value","");
					kin.OrAnd=XmlUtil.GetInnerText(kns.ChildNodes[ki],"OrAnd","");
					akn.Add(kin);
				}
			}
			return akn;
		}

		// キー入力
		public void SetKenLine(string[] Params)
		{
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='SetKenLine']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				ExePages(m_ie,pNode,Params,ref result);
			}
		}

		// 検索を実行
		public string GoKensaku()
		{
			string html="";
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='GoKensaku']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				string[][] ret=ExePages(m_ie,pNode,null,ref result);
				if(ret!=null){
					// The search result is the single cell of the last Get, e.g. font text.
					html=ret[0][0];
				}
			}
			return html;
		}

		// 現在の文献表示の一覧ページに変更する。
		public string[][] GetListTable()
		{
			string[][] tdata=null;
			bool result=true;

			// First leaves the current page through DocToList or kensakuToList; that order must
			// exist in the script, as its node is used without a null check.
			if(CurrentPage=="Doc"){
				XmlNode DocOrder=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='DocToList']");
				XmlNode DocPages=DocOrder.SelectSingleNode("Pages");
				tdata=ExePages(m_ie,DocPages,null,ref result);
			}
			else if(CurrentPage=="Kensaku"){
				XmlNode KenOrder=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='kensakuToList']");
				XmlNode KenPages=KenOrder.SelectSingleNode("Pages");
				tdata=ExePages(m_ie,KenPages,null,ref result);
			}

			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='GetListTable']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				// Overwrites tdata from the earlier order, so only the list table is returned.
				tdata=ExePages(m_ie,pNode,null,ref result);
				CurrentPage="List";
			}
			return tdata;
		}

		/// <summary>
		/// Returns true also when the script has no DispDoc order, and then the page state is left
		/// unchanged. The state is updated only after ExePages succeeds.
		/// </summary>
		public bool DispDoc(string aname,string DispType,string TextType,string docnumber,string disptype)
		{
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='DispDoc']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				string[] Params=new string[3];
				Params[0]="name"+"\t"+aname;
				Params[1]="DispType"+"\t"+DispType;
				Params[2]="TextType"+"\t"+TextType;
				bool result=true;
				ExePages(m_ie,pNode,Params,ref result);
				if(!result){
					return false;
				}

				CurrentPage="Doc";
				CurrentDoc=docnumber;
				CurrentType=disptype;
			}
			return true;
		}
		
		public bool DispDocWait(string aname,string DispType,string TextType,string docnumber,string disptype)
		{
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='DispDoc']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				string[] Params=new string[3];
				Params[0]="name"+"\t"+aname;
				Params[1]="DispType"+"\t"+DispType;
				Params[2]="TextType"+"\t"+TextType;
				bool result=true;
				ExePages(m_ie,pNode,Params,ref result);
				if(!result){
					return false;
				}
				// The state is set before WaitPage; with byAuto false, WaitPage returns only once
				// the inner frame reports complete.
				CurrentPage="Doc";
				CurrentDoc=docnumber;
				CurrentType=disptype;

				if(!WaitPage(m_ie,false)){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Takes the last query part ending in ".gif". Example: "x?a=1&amp;amp;img=/p/123.gif"
		/// gives parts "a=1" and "img=/p/123.gif", so the result is "123". A part like "f=abc.gif"
		/// with no slash gives "abc". An empty string means no such part.
		/// </summary>
		public string GetIdBySrc(string src)
		{
			string id="";
			src=src.Replace("&amp;","&");
			string[] sc1=src.Split('?');
			string[] sc2=null;
			if(sc1.Length == 1){
				sc2=sc1[0].Split('&');
			}else{
				sc2=sc1[1].Split('&');
			}
			for(int k=0;k<sc2.Length;k++){
				if(sc2[k].ToLower().EndsWith(".gif")){
					string sc=sc2[k].Substring(sc2[k].LastIndexOf('/')+1);
					if(sc.IndexOf('=') > -1){
						string[] id_scp=sc.Split('=');
						id=id_scp[1].Substring(0,id_scp[1].Length-4);
					}
					else{
						id=sc.Substring(0,sc.Length-4);
					}
				}
			}

			return id;
		}

		/// <summary>
		/// Rewrites tag text, without its angle brackets, so every attribute reads name="value".
		/// Example: A href=x.htm name="a b" becomes A href="x.htm" name="a b". Quote characters are
		/// dropped, spaces inside quotes are kept, and an attribute with no value gets ="".
		/// </summary>
		public string RevisionTag(string tag)
		{
			char[] sweet_c=tag.ToCharArray();
			ArrayList ats=new ArrayList();
			int fg=0;
			int mogi=0;
			string data="";
			// fg is 1 inside quotes. mogi marks that the current token already had its first '=',
			// so later '=' characters stay in the value.
			for(int i=0;i<sweet_c.Length;i++){
				if(sweet_c[i] == '\"'){
					if(fg == 0){
						fg=1;
					}
					else{
						fg=0;
					}
				}
				else if(sweet_c[i] == ' '){
					if(fg == 0){
						ats.Add(data);
						data="";
						mogi=0;
					}else{
						data+=" ";
					}
				}
				else if(sweet_c[i] == '='){
					if(mogi == 0){
						data+="\t";
						mogi=1;
					}
					else{
						data+=sweet_c[i];
					}
				}
				else{
					data+=sweet_c[i];
				}
			}
			if(data!=""){
				ats.Add(data);
			}
			string rslt="";
			for(int i=0;i<ats.Count;i++){
				if(i==0){
					rslt+=(string)ats[0];
				}
				else{
					data=(string)ats[i];
					string[] scp=data.Split('\t');
					if(scp.Length > 1){
						rslt=rslt + " " + scp[0] + "=\"" + scp[1] + "\"";
					}
					else if(scp[0] != ""){
						rslt=rslt + " " + scp[0] + "=\"\"";
					}
				}
			}
			return rslt;
		}

		/// <summary>
		/// Keeps only text and whitelisted tags found between SDO and /SDO tags. Text is collected
		/// in chk and written at the next '&lt;' while data_write is 1. Tag names are matched
		/// case-sensitively in uppercase. A and IMG are normalized through RevisionTag, while SPAN
		/// and unlisted tags are dropped, leaving their text.
		/// </summary>
		public string MakeSaveData(string msg)
		{
			WsString sb=new WsString();
			StringUtil su=new StringUtil();

			char[] sc=msg.ToCharArray();
			string chk=""; // ＜で始まるがタグを保存しておく。
			string tag="";
			int chk_f=0;
			int data_write=0; // 対象のタグかどうかの判定。
			for(int n=0;n<sc.Length;n++){
				if(sc[n]=='<'){
					if(data_write == 1){
						sb.Write(chk);
					}
					chk="";
					chk_f=1;
				}
				else if(sc[n]=='>'){
					// "SDO d1" is written as <SDO id="d1">. The "SDO " prefix guarantees stag has
					// a second element.
					if(tag.StartsWith("SDO ")){
						string[] stag=tag.Split(' ');
						string swid=stag[1];
						sb.Write("<" + stag[0] + " id=\"" + stag[1] + "\">");
						data_write=1;
					}
					else if(tag=="/SDO"){
						sb.Write("<" + tag + ">");
						data_write=0;
					}
					else if(data_write==1){ // 対象のタグの場合。
						if(tag=="BR"){
							sb.Write("<" + tag + "/>");
						}
						else if(tag=="B"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="/B"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="I"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="/I"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="SUB"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="/SUB"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="SUP"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="/SUP"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="PRE"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="/PRE"){
							sb.Write("<" + tag + ">");
						}
						else if(tag=="HR/"){
							sb.Write("<" + tag + ">");
						}
						else if(tag.StartsWith("A ")){
							tag=RevisionTag(tag);
							sb.Write("<" + tag + ">");
						}
						else if(tag=="/A"){
							sb.Write("<" + tag + ">");
						}
						else if(tag.StartsWith("SPAN ")){
						}
						else if(tag=="/SPAN"){
						}
						else if(tag.StartsWith("IMG ")){ // 対象のタグの場合。
							tag=RevisionTag(tag);
							sb.Write("<" + tag + "/>");
						}
					}
					chk_f=0;
					tag="";
				}
				else if(chk_f == 0){
					chk+=sc[n];
				}
				else{
					tag+=sc[n];
				}
			}
			string tst=sb.GetString();
			return tst;
		}

		/// <summary>
		/// Each Pages/Page child is "html[:frames]" or "img[:frames]", and the Page node must
		/// exist. html sets xml, with a later line overwriting an earlier one. img collects every
		/// image whose cached bytes are found.
		/// </summary>
		public DownLoadData DownLoad()
		{
			DownLoadData rslt=null;
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='DownLoad']");
			if(oNode!=null){
				rslt=new DownLoadData();
				XmlNode pNode=oNode.SelectSingleNode("Pages/Page");
				for(int i=0;i<pNode.ChildNodes.Count;i++){
					string[] ch_p=pNode.ChildNodes[i].InnerText.Split(':');

					if(ch_p[0] == "html"){
						HTMLDocument doc=(HTMLDocument)m_ie.Document;

						if(ch_p.Length > 1){
							HTMLDocument doc2=GetFrameDocument(doc,ch_p);
							if(doc2!=null){
								rslt.xml=MakeSaveData(doc2.body.innerHTML);
							}
						}
						else{
							rslt.xml=MakeSaveData(doc.body.innerHTML);
						}
					}
					else if(ch_p[0] == "img"){
						string cache_dir=Environment.GetFolderPath(Environment.SpecialFolder.InternetCache);
						HTMLDocument doc=(HTMLDocument)m_ie.Document;
						if(ch_p.Length > 1){
							HTMLDocument doc2=GetFrameDocument(doc,ch_p);
							if(doc2!=null){
								IHTMLElementCollection element=GetElement(doc2,"img");
								foreach(IHTMLElement it_tmp in element){
									HTMLImgClass img_c = (HTMLImgClass)it_tmp;
									byte[] dat=GetCacheByUrl(cache_dir,img_c.src);
									if(dat!=null){
										DownLoadImageData id_dat=new DownLoadImageData();
										// The id comes from the second word of alt, taking the
										// part after '=' when present. For example, alt "fig
										// id=12" gives "12". Without a second word, the id comes
										// from the src.
										string[] ci_tmp=img_c.alt.Split(' ');
										if(ci_tmp.Length > 1){
											string[] ki_tmp=ci_tmp[1].Split('=');
											if(ki_tmp.Length==2){
												id_dat.id=ki_tmp[1];
											}
											else{
												id_dat.id=ci_tmp[1];
											}
										}else{
											id_dat.id=GetIdBySrc(img_c.src);
										}
										id_dat.img=dat;
										rslt.imgs.Add(id_dat);
									}
								}
							}
						}
						else{
							IHTMLElementCollection element=GetElement(doc,"img");
							foreach(IHTMLElement it_tmp in element){
								HTMLImgClass img_c = (HTMLImgClass)it_tmp;
								byte[] dat=GetCacheByUrl(cache_dir,img_c.src);
								if(dat!=null){
									DownLoadImageData id_dat=new DownLoadImageData();
									string[] ci_tmp=img_c.alt.Split(' ');
									if(ci_tmp.Length > 1){
										// Here the second alt word is used whole, so "fig id=12"
										// gives "id=12".
										id_dat.id=ci_tmp[1];
									}else{
										id_dat.id=GetIdBySrc(img_c.src);
									}
									id_dat.img=dat;
									rslt.imgs.Add(id_dat);
								}
							}
						}
					}
				}
			}
			return rslt;
		}

		public void ReSetKensaku()
		{
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='ReSetKensaku']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				ExePages(m_ie,pNode,null,ref result);
			}
		}

		public void MoveKensaku()
		{
			// Does nothing when already on the search page or when the order is missing.
			if(CurrentPage!="Kensaku"){
				XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='MoveKensaku']");
				if(oNode!=null){
					XmlNode pNode=oNode.SelectSingleNode("Pages");
					bool result=true;
					ExePages(m_ie,pNode,null,ref result);
					CurrentPage="Kensaku";
				}
			}
		}

		/// <summary>
		/// Works on the m_ke window with the BangoKensaku orders.
		/// </summary>
		public void MoveInq()
		{
			if(CurrentBPage=="List"){
				XmlNode oNode=m_doc.SelectSingleNode("/top/BangoKensaku/Orders/Order[@Type='MoveInq']");
				if(oNode!=null){
					XmlNode pNode=oNode.SelectSingleNode("Pages");
					bool result=true;
					ExePages(m_ke,pNode,null,ref result);
					CurrentBPage="Inq";
				}
			}
		}

		public string GetKsByDoc(string aks,string kkey)
		{
			return "A";
		}

		/// <summary>
		/// Up to 12 entries of the form "a@b@doc" become ks0..ks11 and doc0..doc11 pairs, and later
		/// entries are ignored. Unused slots get empty values. Example: "x@y@2001/123" gives
		/// "doc0\t2001-123".
		/// </summary>
		public string[] SetBangoKensakuParam(ArrayList ar)
		{
			string[] Params=new string[24];
			for(int i=0;i<12;i++){
				if(i<ar.Count){
					string ri=(string)ar[i];
					string[] params_tmp=ri.Split('@');
					Params[i*2]="ks"+i.ToString()+"\t"+XmlUtil.GetDocKs(params_tmp[0],params_tmp[1]);
					// A string whose first slash is at index 0 is left unchanged.
					if(params_tmp[2].IndexOf('/') > 0){
						params_tmp[2]=params_tmp[2].Replace("/","-");
					}
					Params[i*2+1]="doc"+i.ToString()+"\t"+params_tmp[2];
				}else{
					Params[i*2]="ks"+i.ToString()+"\t";
					Params[i*2+1]="doc"+i.ToString()+"\t";
				}
			}

			return Params;

		}

		/// <summary>
		/// The letter selects one of ks1..ks8: A, B, W, C, D, X, Y, Z in that order. For example,
		/// "C" gives "ks4\tTrue". An unknown letter leaves every flag False. Numbering here starts
		/// at 1, unlike the ArrayList overload.
		/// </summary>
		public string[] SetBangoKensakuParam(string ks,string key,string value)
		{
			string[] Params=new string[10];
			bool[] ks_n=new bool[8];
			for(int ri=0;ri<8;ri++){
				ks_n[ri]=false;
			}
			switch(ks){
				case "A":
					ks_n[0]=true;
					break;
				case "B":
					ks_n[1]=true;
					break;
				case "W":
					ks_n[2]=true;
					break;
				case "C":
					ks_n[3]=true;
					break;
				case "D":
					ks_n[4]=true;
					break;
				case "X":
					ks_n[5]=true;
					break;
				case "Y":
					ks_n[6]=true;
					break;
				case "Z":
					ks_n[7]=true;
					break;
			}

			for(int ri=0;ri<8;ri++){
				Params[ri]="ks"+(ri+1).ToString()+"\t"+ks_n[ri].ToString();
			}
			Params[8]="key\t"+key;
			Params[9]="value\t"+value;

			return Params;
		}

		public bool GoBangoList(string ks,string key,string value)
		{
			bool ret=true;
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='GoBangoList']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				string[] Params=SetBangoKensakuParam(ks,key,value);

				bool result=true;
				ExePages(m_ie,pNode,Params,ref result);
				// Reads the message through Program.m_ipdlclass, which matches this ExePages run
				// only when that field refers to this instance.
				if(Program.m_ipdlclass.GoErrorMsg!=""){
					MessageBox.Show(Program.m_ipdlclass.GoErrorMsg);
					ret=false;
				}
				// Set even when an error message was shown.
				CurrentPage="Kensaku";
			}
			return ret;
		}

		/// <summary>
		/// Scrolls the inner tjitemcntkt frame to the vertical offset scroll, in pixels. Only the
		/// top document reference is released.
		/// </summary>
		public void BeginScroll(int scroll)
		{
			string[] chk={"html", "tjswh", "tjitemcntkt"};
			HTMLDocument doc=(HTMLDocument)m_ie.Document;
			HTMLDocument doc2=GetFrameDocument(doc,chk);
			doc2.parentWindow.scrollTo(0,scroll);
			if(Marshal.IsComObject(doc)) Marshal.ReleaseComObject(doc);
		}

		public string[][] GetImageCount()
		{
			string[][] ks_dat=null;
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='GetImageCount']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				bool result=true;
				ks_dat=ExePages(m_ie,pNode,null,ref result);
			}
			return ks_dat;
		}

		public void SetImageNo(string opval)
		{
			XmlNode oNode=m_doc.SelectSingleNode("/top/TextKensaku/Orders/Order[@Type='SetImageNo']");
			if(oNode!=null){
				XmlNode pNode=oNode.SelectSingleNode("Pages");
				string[] Params=new string[1];
				// opval fills the [key] placeholder of the SetImageNo script.
				Params[0]="key\t"+opval;
				bool result=true;
				ExePages(m_ie,pNode,Params,ref result);
			}
		}
	}
}
