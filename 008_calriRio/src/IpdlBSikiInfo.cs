/*
 * Loads an XML file into IpdlBSikiInfo. The header values come from /top/SikiInfo, and each child
 * node of /top/Sikis becomes a KenBListInfo added to Sikis in document order. The parameterless
 * constructor leaves every field at its initializer.
 */
using System.Collections;
using System.Xml;

namespace calriRio {
	public class IpdlBSikiInfo {
		public string		Path = "";
		public string		Title = "";
		public string		Bunya = "";
        public string       Ronri = "";
        /// <summary>
        /// Stores KenBListInfo objects as untyped entries, so callers must cast each item back when
        /// reading it.
        /// </summary>
        public ArrayList	Sikis = new ArrayList();

		public IpdlBSikiInfo() {
		}

		public IpdlBSikiInfo(string fname) {
			XmlDocument	doc = new XmlDocument();
			// Load throws if the file cannot be read or is not well-formed XML, so no object is
			// built.
			doc.Load(fname);

			XmlNode node;

			node = doc.SelectSingleNode("/top/SikiInfo");
			Path  = fname;
			Title = XmlUtil.GetInnerText(node, "Title", "");
			Bunya = XmlUtil.GetInnerText(node, "Bunya", "");
            Ronri = XmlUtil.GetInnerText(node, "Ronri", "");
            node = doc.SelectSingleNode("/top/Sikis");
			// Requires /top/Sikis to exist, since SelectSingleNode returns null when nothing
			// matches.
			for (int i=0; i<node.ChildNodes.Count; i++) {
				KenBListInfo kenListInfo = new KenBListInfo();

                kenListInfo.No      = XmlUtil.GetInnerText(node.ChildNodes[i], "No"     , "");
                kenListInfo.Noa     = XmlUtil.GetInnerText(node.ChildNodes[i], "Noa"    , "");
                kenListInfo.Table   = XmlUtil.GetInnerText(node.ChildNodes[i], "Table"  , "");
                kenListInfo.Key     = XmlUtil.GetInnerText(node.ChildNodes[i], "Key"    , "");
                kenListInfo.KeyTitle= XmlUtil.GetInnerText(node.ChildNodes[i], "KeyTitle" , "");
                kenListInfo.KeyName = XmlUtil.GetInnerText(node.ChildNodes[i], "KeyName", "");
                kenListInfo.Value   = XmlUtil.GetInnerText(node.ChildNodes[i], "Value"  , "");
                // OrAnd passes "1" as its fallback argument, which matches the field initializer
                // in KenBListInfo.
                kenListInfo.OrAnd   = XmlUtil.GetInnerText(node.ChildNodes[i], "OrAnd"  , "1");

				this.Sikis.Add(kenListInfo);
			}
		}
	}

	public class KenBListInfo {
        public string No = "";
        public string Noa = "";
        public string Key = "";
        public string KeyName = "";
        public string KeyTitle = "";
        public string Table = "";
        public string Value = "";
        public string OrAnd = "1";
	}
}
