/*
 * Loads documents saved as Shift-JIS markup in a per-document folder, parses them into sections of
 * text and image items, and lays them out on a page. MakemyuPatDoc scans the markup one character
 * at a time and groups the content between SDO tags into DocSdoRec records of TXF text items and
 * EMI image items. It also picks a representative image id from the ABJ or DRJ section. GetLayXml
 * reads and parses each listed document, then fills its layout items and drawing node.
 * SetLayoutByXml works out which items expanding items push down, sends each item to myLayout by
 * type, and finally calls MakePageLayout.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml ;
using SyriRel;
using quaneTro;
using static quaneTro.ixriTecDoc ;
using Microsoft.Win32;
using System.IO;
using System.Windows.Forms;
using System.Drawing;

namespace calriRio
{
	public class DlClass
	{
		// ダウンロード先フォルダ
		public static string GetSaveDn()
		{
			// The folder comes from the DownLoad/SaveDn profile entry and falls back to
			// Program.m_form.m_cdn when that entry is not set.
			return Program.m_util.GetProfileString("DownLoad", "SaveDn", Program.m_form.m_cdn);
		}

		// 文献の保存フォルダ（"/"は"-"にする）
		public static string GetSaveDir(string docnumber)
		{
			// Example: docnumber "A/123" gives SaveDn\SaveDData\A-123.
			return GetSaveDn() + "\\SaveDData\\" + docnumber.Replace("/", "-");
		}

		/// <summary>
		/// Returns an empty string when document.xml is absent, so a parse of the result yields no
		/// sections.
		/// </summary>
		public string GetSaveText(string docnumber)
		{
			string text = "";
			string fname = GetSaveDir(docnumber) + "\\document.xml";
			if (File.Exists(fname))
			{
				System.Text.Encoding enc = System.Text.Encoding.GetEncoding("SHIFT-JIS");
				StreamReader sr = new StreamReader(fname, enc);
				text = sr.ReadToEnd();
				sr.Close();
			}
			return text;
		}

		/// <summary>
		/// Collects the characters after the first '&lt;' at or after spos and returns them when a
		/// '&gt;' is reached, so "x&lt;A href=1&gt;" from 0 gives "A href=1". Returns "" if no
		/// '&gt;' follows.
		/// </summary>
		public string GetNextLinkTag(string text , int spos)
		{
			int i;
			char[] ch;
			int level=0;
			string tag="";

			ch = text.ToCharArray();
			
			for (i = spos; i < ch.Length; i++)
			{
				if (ch[i] == '<')
				{
						level = 1;
				}
				else if(ch[i] == '>')
				{
					return tag ;
				}
				else if (level == 1)
					tag += ch[i];
			}
			return "";
		}
		/// <summary>
		/// Decodes &amp;amp; and returns the value of the N0553 query parameter, so
		/// "p?a=1&amp;amp;N0553=7" gives "7". If the href has no query or no such parameter, the
		/// whole decoded href is returned.
		/// </summary>
		public string GetImageNoByHref(string href)
		{
			if (href != "")
			{
				href = href.Replace("&amp;", "&");
				string[] sa1 = href.Split('?');
				if (sa1.Length > 1)
				{
					string[] sa2 = sa1[1].Split('&');
					foreach (string ss in sa2)
					{
						string[] sa3 = ss.Split('=');
						if (sa3[0] == "N0553")
						{
							return sa3[1];
						}
					}
				}
				return href ;
			}
			return "";
		}
		/// <summary>
		/// Takes the first item whose text contains 【選択図】 and reads the href of the next tag after
		/// that marker as the representative image number. Later items are never examined.
		/// </summary>
		public string GetDaihyouzu(DocSdoRec dsr)
		{
			StringUtil su = new StringUtil();
			for (int i = 0; i < dsr.Items.Count; i++)
			{
				DocSdoItem dsi = (DocSdoItem)dsr.Items[i];
				int pos = dsi.Text.IndexOf("【選択図】");
				if (pos > 0)
				{
					string nexttag = GetNextLinkTag(dsi.Text, pos);
					if (nexttag != "")
					{
						string href = su.GetTagValue(nexttag, "href");
						string imageno = GetImageNoByHref(href);
						return imageno;
					}
					else
					{
						return "";
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Unlike GetNextLinkTag, this resets the collected tag after each '&gt;'. It returns only
		/// the first tag that starts with "IMG ", without its brackets, or "" if there is none.
		/// </summary>
		public string GetImageTag(string text)
		{
			int i;
			char[] ch;
			int level=0;
			string tag="";

			ch = text.ToCharArray();
			
			for (i = 0; i < ch.Length; i++)
			{
				if (ch[i] == '<')
				{
						level = 1;
				}
				else if(ch[i] == '>')
				{
					if (tag.StartsWith("IMG "))
					{
						return tag;
					}
					else
					{
						tag = "";
						level = 0;
					}
				}
				else if (level == 1)
					tag += ch[i];
			}
			return "";
		}
		/// <summary>
		/// Expects an alt value of exactly two space-separated parts and returns what follows '='
		/// in the second part, so "fig ID=3" gives "3". Any other shape gives "".
		/// </summary>
		public string GetZuBySrc(string tag)
		{
			StringUtil su = new StringUtil();
			string alt = su.GetTagValue(tag, "alt");
			if (alt != "")
			{
				string[] sa1 = alt.Split(' ');
				if (sa1.Length == 2)
				{
					string[] sa2 = sa1[1].Split('=');
					if (sa2.Length == 2)
					{
						return sa2[1];
					}
				}
			}
			return "";
		}
		/// <summary>
		/// Returns the ID of the first image item padded to six digits, so 3 gives "000003". This
		/// matches the GIF file names that GetDDImageData reads.
		/// </summary>
		public string GetFirstzu(DocSdoRec dsr)
		{
			for (int i = 0; i < dsr.Items.Count; i++)
			{
				DocSdoItem dsi = (DocSdoItem)dsr.Items[i];
				if (dsi.Type == "EMI")
				{
					return dsi.ID.ToString("000000");
				}
			}
			return "";
		}


		/// <summary>
		/// Parser state: level is 1 while inside a tag, ds is the open section (null outside a
		/// selected SDO), and di is the item currently collecting text. A null sdo keeps every
		/// section; otherwise only ids listed in sdo are kept.
		/// </summary>
		public DocSdoInfo MakemyuPatDoc(string msg, string[] sdo)
		{
			int i;
			int level=0;
			DocSdoInfo dsi = new DocSdoInfo();
			DocSdoRec ds = null ;
			DocSdoItem di = null;
			StringUtil su = new StringUtil();

			char[] ch;
			string tag = "";
			
			

			ch = msg.ToCharArray();
			for (i = 0; i < ch.Length; i++)
			{
				if (ch[i] == '<')
				{
						level = 1;
				}
				else if (ch[i] == '>')
				{
					if (tag.StartsWith("SDO "))
					{
						string ss;

						ss = su.GetTagValue(tag, "id");
						// A section that is not selected leaves ds null, so its content and its
						// closing tag are skipped.
						if (sdo == null || StringUtil.IsAttrs(sdo, ss))
						{
							ds = new DocSdoRec();
							ds.Sdo = su.GetTagValue(tag, "id");
							di = null;
						}
					}
					else if (tag == "/SDO")
					{
						if (ds != null)
						{
							// ABJ always sets FirstImageId from its 【選択図】 link. DRJ uses its first
							// image only while FirstImageId is still empty.
							if (ds.Sdo == "ABJ")
							{
								dsi.FirstImageId = GetDaihyouzu(ds);
							}
							else if (ds.Sdo == "DRJ")
							{
								if (dsi.FirstImageId == "")
								{
									dsi.FirstImageId = GetFirstzu(ds);
								}
							}
							dsi.Sdos.Add(ds);
							ds = null;
						}
					}	// /SDO
					else if (ds != null && (di != null || tag.StartsWith("IMG ")))
					{
						if (tag.StartsWith("IMG "))
						{
							// Each image becomes its own EMI item. Its ID comes from the ID entry
							// inside the alt attribute, and width and height come from the tag,
							// each -1 when absent. Clearing di makes any following text start a
							// new TXF item.
							di = new DocSdoItem();
							ds.Items.Add(di);
							StringUtil.TagValueClass tv = new StringUtil.TagValueClass(tag);
							string  altp = tv.GetTagString("alt", "");
							StringUtil.TagValueClass tvalt = new StringUtil.TagValueClass(altp);
							di.ID = tvalt.GetTagInt("ID", -1);
							di.W = tv.GetTagInt("width", -1);
							di.H = tv.GetTagInt("height", -1);
							di.Type = "EMI";
							di = null;
						}
						else if (tag == "BR/")
						{
							di.Text += "\r\n";
						}
						else if (tag == "PRE" || tag == "/PRE" || tag == "I" || tag == "/I" || tag == "B" || tag == "/B")
						{
						}
						else
						{
							di.Text = di.Text + "<" + tag + ">";
						}
					}
					tag = "";
					level = 0;
				}
				else if (level == 0)
				{
					if (ds != null)
					{
						if (di == null)
						{
							di = new DocSdoItem();
							di.Type = "TXF";
							ds.Items.Add(di);
						}
						di.Text += ch[i];
					}
				}
				else
				{
					tag += ch[i];
				}
			}
			return dsi;
		}
		
		/// <summary>
		/// Returns the first path that does not yet exist, trying dn\title-YYYYMMDD.ext, then
		/// title-YYYYMMDD-1.ext, -2 and so on. ext must include its dot. The loop only ends by
		/// returning.
		/// </summary>
		public string MakeFileByDate(string dn, string title, string ext)
		{
			string fdate;
			string strz = "";
			int num;
			int flag;
			
			int yy = DateTime.Now.Year;
			fdate = yy.ToString("0000") + DateTime.Now.Month.ToString("00") + DateTime.Now.Day.ToString("00");
			strz = "";
			num = 0;
			flag = 0;
			while (flag == 0)
			{
				if (num == 0)
				{
					strz = dn + "\\" + title + "-" + fdate + ext;
				}
				else
				{
					strz = dn + "\\" + title + "-" + fdate + "-" + num.ToString() + ext;
				}
				if (!File.Exists(strz))
					return strz;
				num++;
			}
			return "";
		}

		// タグを除去する
		public string TrimTag(string ss)
		{
			// Drops everything from '<' through '>', so "a<b>c" gives "ac". An unclosed '<' drops
			// the rest of the string.
			string rs = "";
			char[] ch;
			int level;

			level = 0;
			ch = ss.ToCharArray();
			for (int i = 0; i < ch.Length; i++)
			{
				if (ch[i] == '<')
				{
						level = 1;
				}
				else if (ch[i] == '>')
				{
					level = 0;
				}
				else if (level == 0)
					rs += ch[i];
			}
			return rs;
		}

		// 図面のノードを取得
		public XmlNode GetDrjImageNos(DocSdoInfo dsi)
		{
			int i;
			int j;
			string title = "";
			char[] trimchars = "\r\n".ToCharArray();

			// Only the first DRJ section is used. Each EMI item becomes an ImageInfo whose Title
			// is the latest preceding TXF text, with trailing line breaks and tags removed, and
			// whose Pw and Ph are -1. Returns null when there is no DRJ section.
			for (i = 0; i < dsi.Sdos.Count; i++)
			{
				DocSdoRec ds = (DocSdoRec)dsi.Sdos[i];
				if (ds.Sdo == "DRJ")
				{
					XmlDocument xml = new XmlDocument();
					xml.LoadXml("<?xml version=\"1.0\" encoding=\"Shift_JIS\"?><top><ImageInfos/></top>");
					XmlNode imageinfos = xml.SelectSingleNode("/top/ImageInfos");
					for (j = 0; j < ds.Items.Count; j++)
					{
						DocSdoItem di = (DocSdoItem)ds.Items[j];
						if (di.Type == "TXF")
						{
							title = TrimTag(di.Text.TrimEnd(trimchars));
						}
						else if (di.Type == "EMI")
						{
							XmlNode chijiten = xml.CreateNode(XmlNodeType.Element, "ImageInfo", "");
							XmlUtil.SetInnerInt(chijiten,  "Id", di.ID);
							XmlUtil.SetInnerText(chijiten, "Title", title);
							int pw, ph;
							pw = -1;
							ph = -1;
							XmlUtil.SetInnerInt (chijiten, "Pw", pw );
							XmlUtil.SetInnerInt (chijiten, "Ph", ph);
							imageinfos.AppendChild(chijiten);
						}
					}
					return imageinfos;
				}
			}
			return null;
		}

		// 図面の画像データを取得
		public byte[] GetDDImageData(string docnumber, int ino)
		{
			byte [] rdata = null;
			
			// Image 12 maps to 000012.gif. The method returns null when that file is missing.
			string fname = GetSaveDir(docnumber) + "\\" + ino.ToString("000000") + ".gif";
			if (File.Exists(fname))
			{
				FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
				rdata = new byte[fs.Length];
				fs.Read(rdata, 0, rdata.Length);
				fs.Close();
			}
			return rdata;
		}

		// 図面を読み込んでjpegイメージを取得
		public byte[] GetDDJpegData(string docnumber, int ino)
		{
			byte [] rdata = null;
			
			string fname = GetSaveDir(docnumber) + "\\" + ino.ToString("000000") + ".gif";
			if (File.Exists(fname))
			{
				// The file is read into memory first, so the Image is not decoded directly from
				// the file on disk.
				Image img = Image.FromStream(new MemoryStream(File.ReadAllBytes(fname)));
				MemoryStream ms = new MemoryStream();
				img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
				rdata = new byte[ms.Length];
				ms.Seek(0, SeekOrigin.Begin);
				ms.Read(rdata, 0, rdata.Length);
				ms.Close();
			}
			return rdata;
		}
		/// <summary>
		/// Performs the same JPEG encoding as GetDDJpegData, but for an image already in memory.
		/// </summary>
		public byte[] ConvertJpegData(Image img)
		{
			byte [] rdata = null;
			MemoryStream ms = new MemoryStream();
			img.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
			rdata = new byte[ms.Length];
			ms.Seek(0, SeekOrigin.Begin);
			ms.Read(rdata, 0, rdata.Length);
			ms.Close();
			return rdata;
		}
		public void ExpandMoveItemCheck(ArrayList items, int id, int y,int x, int w)
		{
			int i;
			
			for (i = 0; i < items.Count; i++)
			{
				SyourokuInfo.SyourokuItem si = (SyourokuInfo.SyourokuItem)items[i];

				// Marks items lying below y whose horizontal range overlaps [x, x+w). For example,
				// x 100 and w 200 overlap an item at x 250 but not one at x 300.
				if (si.y > y && si.x < x+w && x < si.x+si.w)
				{
					si.exby.Add(id);
				}
			}
		}

		public void ExpandMoveItem(ArrayList items)
		{
			int i;

			for (i = 0; i < items.Count; i++)
			{
				SyourokuInfo.SyourokuItem si = (SyourokuInfo.SyourokuItem)items[i];
				// m_id is set to the list index, and that index is what gets recorded in other
				// items' exby lists.
				si.m_id = i;
				if (si.expand)
				{
					ExpandMoveItemCheck(items, i, si.y, si.x, si.w);
				}
			}
		}
		public int GetFirstImageNo(string fzno)
		{
			// Returns -1 for an empty or non-numeric string.
			int n = -1;
			if (fzno != "")
			{
				try
				{
					n =  Convert.ToInt32(fzno);
				}
				catch
				{
				}
			}
			return n;
		}

		public SyourokuInfo GetLayXml(SyourokuInfo.SyourokuDoc sdd, SyourokuInfo sInfo)
		{
			// Works on a clone and fills each entry's items from its BIJ, ABJ, CLJ, DEJ and DRJ
			// section texts using the template in sInfo.m_items. A document whose folder or
			// document.xml is missing, or whose processing throws, keeps the items it already had.
			SyourokuInfo si = sInfo.Clone();

			for (int i = 0; i < si.m_mis.Count; i++)
			{
				SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)si.m_mis[i];
				string dir = GetSaveDir(sd.title);
				if (System.IO.Directory.Exists( dir) &&
					System.IO.File.Exists(dir + "\\document.xml"))
				{
					try
					{
						DlClass dlc = new DlClass();
						string text = dlc.GetSaveText(sd.title);
						DocSdoInfo dsi = dlc.MakemyuPatDoc(text, null);
						string title = dsi.GetSdo("BIJ");
						string pro = dsi.GetSdo("ABJ");
						string spo = dsi.GetSdo("CLJ");
						string reg = dsi.GetSdo("DEJ");
						string drj = dsi.GetSdo("DRJ");
						int intfzno = GetFirstImageNo(dsi.FirstImageId);
						sd.m_items = sInfo.GetLayoutData(dsi, sInfo.m_items, title, pro, spo, reg, drj, 0, intfzno);
						sd.drjNode = dlc.GetDrjImageNos(dsi);
					}
					catch
					{
					}
				}
			}
			return si;
		}
		/// <summary>
		/// Each document gets a band of m_LayHeight starting at y 150, and document i's items are
		/// shifted down by i*m_LayHeight. Expanding items receive the band's bottom; for example,
		/// with m_LayHeight 900, document 1 spans 1050 to 1950.
		/// </summary>
		public void SetLayoutByXml(myLayout myLayout1, SyourokuInfo sInfo)
		{
			int i;
			myLayout1.ClearData();

			// 印刷フォント取得
			myLayout1.m_fnt = Program.m_util.GetProfileString("SLayoutPrint", "Font", "ＭＳ ゴシック");

			DlClass dlc = new DlClass();
			for (i = 0; i < sInfo.m_mis.Count; i++)
			{
				SyourokuInfo.SyourokuDoc sd = (SyourokuInfo.SyourokuDoc)sInfo.m_mis[i];
				
				if (sInfo.m_drawbox)
				{
					myLayout1.DrawBox(100, 150 + i * sInfo.m_LayHeight,
						1900, sInfo.m_LayHeight);
				}

				// This must run before items are placed so that their exby lists are filled.
				dlc.ExpandMoveItem(sd.m_items);
				for (int j = 0; j < sd.m_items.Count; j++)
				{
					SyourokuInfo.SyourokuItem si = (SyourokuInfo.SyourokuItem)sd.m_items[j];
					if (si.type == "Image")
					{
						myLayout.SubDocInfo subinfo = new myLayout.SubDocInfo();
						subinfo.Id = sd.Id;
						subinfo.ks = sd.ks;
						subinfo.file = sd.title;
						myLayout1.SLayImage(subinfo, si.x, si.y + i * sInfo.m_LayHeight, si.w, si.h, si.Pw, si.Ph, 0, si.h, si.gkan, si.ID, myLayout1.m_fnt, si.ID);
					}
					else if (si.type == "Images")
					{
						if (sd.drjNode != null)
						{
							myLayout.SubDocInfo subinfo = new myLayout.SubDocInfo();
							subinfo.Id = sd.Id;
							subinfo.ks = sd.ks;
							subinfo.file = sd.title;
							myLayout1.SLayImage(sd.drjNode, subinfo, si.x, si.y + i * sInfo.m_LayHeight, si.w, si.h, si.cols, si.rows, si.fs, si.fs + si.gkan, 0, si.gkan, 0, true, -1, myLayout1.m_fnt, si.m_id, si.exby, si.expand, si.wexpand, 150 + (i + 1) * sInfo.m_LayHeight);
						}
					} 
					else if (si.multline == false)
					{
						myLayout1.SLayText(si.Text, si.x, si.y + i * sInfo.m_LayHeight, si.w, si.h, si.fs, si.h, 0, 0, null, null, 0, true, -1, myLayout1.m_fnt, si.m_id, si.exby);
					}
					else if (si.type == "BIJ")
					{
						myLayout1.SLayText(si.Text, si.x, si.y + i * sInfo.m_LayHeight, si.w, si.h, si.fs, si.fs + si.gkan, 1, si.gkan, null, null, 0, true, -1, myLayout1.m_fnt, si.m_id, si.exby, si.expand, si.wexpand, 150 + (i + 1) * sInfo.m_LayHeight);
					}
					else
					{
						myLayout1.SLayText(si.Text, si.x, si.y + i * sInfo.m_LayHeight, si.w, si.h, si.fs, si.fs + si.gkan, 0, si.gkan, null, null, 0, true, -1, myLayout1.m_fnt, si.m_id, si.exby, si.expand, si.wexpand, 150 + (i + 1) * sInfo.m_LayHeight);
					}
				}
			}

			// Called once, after all documents' items have been added.
			myLayout1.MakePageLayout();

		}
	}
}
