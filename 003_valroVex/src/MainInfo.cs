using System;
using System.Collections;
using System.IO;
using System.Text;
using quaneTro;

namespace valroVex
{
	/// <summary>
	/// Applicant entry; all fields start as "" so concatenation never meets null.
	/// </summary>
	public class CdPaInfo
	{
		public string co;
		public string num;
		public string name;
		public CdPaInfo() {
			co = "";
			num = "";
			name = "";
		}
		public CdPaInfo Clone()
		{
			CdPaInfo cpi = new CdPaInfo();
			cpi.co = this.co;
			cpi.num = this.num;
			cpi.name = this.name;
			return cpi;
		}
	}
	/// <summary>
	/// One contents record of a ks. pos is the record's byte offset in its contents file; index
	/// pointers on disc refer to records by that offset.
	/// </summary>
	public class MainInfo
	{
		public string ks;
		public string file;
		public string bk;
		public ArrayList si;
		public string pn;
		public string wpn;
		public string pd;
		public string an;
		public string ad;
		public string title;
		public ArrayList ipc;
		public ArrayList pa;
		public int pos;
		public string eban;
		public int kstype;
		public int ksno;
		public int kssno;
		
		public object Tag;

		public int Id = -1;
		public int dvdno = -1;
		public int dbno = -1;
		public string dockey = "";
		public ArrayList keyar = new ArrayList();
		public int fimg = -1;
		public MainInfo()
		{
			ks="";
			file="";
			bk="";
			si= new ArrayList();
			pn="";
			wpn="";
			pd="";
			an="";
			ad="";
			title="";
			ipc = new ArrayList();
			pa = new ArrayList();
			pos=0;
			file = "";
			eban = "";
			ks = "";
			kstype = -1;
			ksno = 0;
		}
		public string GetItemData(string[] keys)
		{
			string itemdata = "";
			string tagdat = "";
			itemdata = GetItemData(keys,ref tagdat);
			return itemdata;
		}
		/// <summary>
		/// Joins the requested fields with CRLF in keys order; IPC and PA give one line per entry,
		/// unknown keys add nothing, and null keys give "". A separator follows only non-empty
		/// text, so empty values before it leave no blank line. tagdat is set only for PN: kssno 12
		/// with file "12345678" gives "0012-12345678".
		/// </summary>
		public string GetItemData(string[] keys,ref string tagdat)
		{
			string itemdata = "";
			if(keys != null){
				for(int i = 0;i < keys.Length;i++){
					if(keys[i] == "PN"){
						if(itemdata != ""){
							itemdata += "\r\n";
						}
						itemdata += wpn;
						tagdat = kssno.ToString("0000") + "-" + file;
					}else if(keys[i] == "AN"){
						if(itemdata != ""){
							itemdata += "\r\n";
						}
						itemdata += an;
					}else if(keys[i] == "IPC"){
						for(int j = 0;j < ipc.Count;j++){
							if(itemdata != ""){
								itemdata += "\r\n";
							}
							itemdata += (String)ipc[j];
						}
					}else if(keys[i] == "PA"){
						for(int j = 0;j < pa.Count;j++){
							if(itemdata != ""){
								itemdata += "\r\n";
							}
							CdPaInfo cpi = (CdPaInfo)pa[j];
							itemdata += cpi.name;
						}
					}else if(keys[i] == "Title"){
						if(itemdata != ""){
							itemdata += "\r\n";
						}
						itemdata += title;
					}else if(keys[i] == "Image"){
						if(itemdata != ""){
							itemdata += "\r\n";
						}
						itemdata += "Image";
					}else if(keys[i] == "ABJ"){
						if(itemdata != ""){
							itemdata += "\r\n";
						}
						itemdata += "ABJ";
					}else if(keys[i] == "CLJ"){
						if(itemdata != ""){
							itemdata += "\r\n";
						}
						itemdata += "CLJ";
					}else if(keys[i] == "ABCLJ"){
						if(itemdata != ""){
							itemdata += "\r\n";
						}
						itemdata += "ABCLJ";
					}
				}
			}
			return itemdata;
		}
		/// <summary>
		/// Builds the document path from the trailing serial of file: 6 digits for pver 0 and 2, 8
		/// for pver 1. The serial is grouped in blocks of 10, 100 and 1000, and each directory is
		/// named after its block's first number. Example, pver 0, file "12123457": serial 123457
		/// gives blocks 123451, 123401 and 123001, so the path ends in
		/// \12123001\12123401\12123451\12123457. An exception (file shorter than the digit count,
		/// or non-digits) or any other pver gives "".
		/// </summary>
		public string GetPatPath(string dn,int pver)
		{
			string path = "";
			try{
				// This file value sits directly under the ks directory with no grouping.
				if(file == "99999999"){
					path = dn + "\\DOCUMENT\\" + ks + "\\" + file;
				}else if(pver == 0){
					string snn = file.Substring(file.Length - 6, 6);
					int sn = Convert.ToInt32(snn) - 1;
					// Subtracting 1 before rounding makes blocks start at ...1: 123460 still maps
					// to 123451, while 123461 maps to 123461.
					int sn10 = (sn) / 10 * 10 + 1;
					string snnn = sn10.ToString("000000");
					string sn000 = snnn.Substring(0, 4) + "0" + snnn[5];
					string sn00 = snnn.Substring(0, 3) + "00" + snnn[5];

					string dn000 = file.Substring(0, file.Length - 6);
					
					path = dn + "\\DOCUMENT\\" + ks + "\\" + dn000 + sn00 +
						"\\" + dn000 + sn000 + "\\" + dn000 + snnn + "\\" + file;
				}
				else if(pver == 1){
					string snn = file.Substring(file.Length - 8, 8);
					int sn = Convert.ToInt32(snn) - 1;
					int sn10 = (sn) / 10 * 10 + 1;
					string snnn = sn10.ToString("00000000");
					string sn000 = snnn.Substring(0, 6) + "0" + snnn[7];
					string sn00 = snnn.Substring(0, 5) + "00" + snnn[7];

					string dn000 = file.Substring(0, file.Length - 8);
					
					path = dn + "\\DOCUMENT\\" + ks + "\\" + dn000 + sn00 +
						"\\" + dn000 + sn000 + "\\" + dn000 + snnn + "\\" + file;
				}
				else if(pver == 2){
					string snn = file.Substring(file.Length - 6, 6);
					int sn = Convert.ToInt32(snn) - 1;
					int sn10 = (sn) / 10 * 10 + 1;
					string snnn = sn10.ToString("000000");
					string sn000 = snnn.Substring(0, 4) + "0" + snnn[5];
					string sn00 = snnn.Substring(0, 3) + "00" + snnn[5];

					string dn000 = file.Substring(0, file.Length - 6);
					
					// pver 2 appends eban, such as "_004" from MakeFileName, to the last path
					// part.
					path = dn + "\\DOCUMENT\\" + ks + "\\" + dn000 + sn00 +
						"\\" + dn000 + sn000 + "\\" + dn000 + snnn + "\\" + file + eban;
				}
			}catch{
			}
			return path;
		}
		/// <summary>
		/// Lists are copied so adding or removing entries on the clone leaves this one unchanged;
		/// pa entries are cloned, but keyar elements and Tag still refer to the same objects.
		/// </summary>
		public MainInfo Clone()
		{
			MainInfo mi = (MainInfo)this.MemberwiseClone();
			mi.si = new ArrayList(si);
			mi.ipc = new ArrayList(ipc);
			mi.pa = new ArrayList();
			for(int i = 0;i < pa.Count;i++){
				mi.pa.Add(((CdPaInfo)pa[i]).Clone());
			}
			mi.keyar = new ArrayList(keyar);
			return mi;
		}
		/// <summary>
		/// Linear search; the first entry with that key, or null.
		/// </summary>
		public MainKeyInfo GetMainKeyInfo(string key)
		{
			for(int i = 0;i < keyar.Count;i++){
				MainKeyInfo mki = (MainKeyInfo)keyar[i];
				if(mki.key == key){
					return mki;
				}
			}
			return null;
		}
		/// <summary>
		/// CONTENTSレコードの作成 (PCdrom.GetMainInfo が読み戻す形式、pver 2 は意匠のCSV行)
		/// </summary>
		public byte[] MakeTitle(StringUtil su,int pver,ref int pos,PatReki pr,string mkver,Encoding enc)
		{
			byte[] ret;
			// pver 2 writes one CSV line whose columns follow the header rows MakeAbstruct writes
			// first; only the first si, ipc and pa entry are kept. pos returns the byte count to
			// write.
			if(pver == 2){
				string co = "";
				string name = "";
				if(pa.Count > 0){
					co = ((CdPaInfo)pa[0]).co;
					name = ((CdPaInfo)pa[0]).name;
				}
				string line = (si.Count > 0 ? (string)si[0] : "") + "," + wpn + "," + (ipc.Count > 0 ? (string)ipc[0] : "") + "," +
					title + "," + pd + "," + an + "," + ad + "," + co + "," + name + "\r\n";
				ret = enc.GetBytes(line);
				pos = ret.Length;
				return ret;
			}
			// Fixed layout in the field order GetMainInfo and ReadKsContents read back: bk 5, si,
			// wpn, an 11, ipc count and 20-byte entries, 3-digit title byte length and title, then
			// pa count and per entry co length, co, name length, name, num 11.
			MemoryStream ms = new MemoryStream();
			AddField(ms,Encoding.Default,bk,5);
			// With no mkver there is a single 2-byte si slot; blank means none when read back.
			if(mkver == ""){
				AddField(ms,enc,si.Count > 0 ? (string)si[0] : "",2);
			}else{
				AddField(ms,enc,si.Count.ToString("00"),2);
				for(int i = 0;i < si.Count;i++){
					AddField(ms,enc,(string)si[i],2);
				}
			}
			if(mkver == "1"){
				// Lengths are byte counts in enc, because the reader slices bytes with the same
				// encoding.
				AddField(ms,Encoding.Default,enc.GetByteCount(wpn).ToString("00"),2);
				AddField(ms,enc,wpn,enc.GetByteCount(wpn));
			}else{
				AddField(ms,enc,wpn,11);
			}
			AddField(ms,enc,an,11);
			AddField(ms,Encoding.Default,ipc.Count.ToString("00"),2);
			for(int i = 0;i < ipc.Count;i++){
				AddField(ms,enc,(string)ipc[i],20);
			}
			AddField(ms,enc,enc.GetByteCount(title).ToString("000"),3);
			AddField(ms,enc,title,enc.GetByteCount(title));
			AddField(ms,enc,pa.Count.ToString("00"),2);
			for(int i = 0;i < pa.Count;i++){
				CdPaInfo cpi = (CdPaInfo)pa[i];
				AddField(ms,enc,enc.GetByteCount(cpi.co).ToString("00"),2);
				AddField(ms,enc,cpi.co,enc.GetByteCount(cpi.co));
				AddField(ms,enc,enc.GetByteCount(cpi.name).ToString("000"),3);
				AddField(ms,enc,cpi.name,enc.GetByteCount(cpi.name));
				AddField(ms,enc,cpi.num,11);
			}
			// Size prefix of men ASCII digits, space-padded on the right, counting itself plus the
			// body: a 120-byte body with men 3 gives "123". Only men characters are copied, so the
			// total must fit in men digits.
			int men = mkver == "1" ? 4 : 3;
			byte[] body = ms.ToArray();
			ret = new byte[men + body.Length];
			byte[] size = Encoding.Default.GetBytes((men + body.Length).ToString().PadRight(men,' '));
			Array.Copy(size,0,ret,0,men);
			Array.Copy(body,0,ret,men,body.Length);
			pos = ret.Length;
			return ret;
		}
		/// <summary>
		/// Writes exactly len bytes, padding with spaces; null is written as "".
		/// </summary>
		void AddField(MemoryStream ms,Encoding enc,string val,int len)
		{
			byte[] f = new byte[len];
			ByteFunc.SetString(val == null ? "" : val,f,0,len,(byte)' ',enc);
			ms.Write(f,0,len);
		}
	}
}
