using System.Collections;
using System.Xml;

namespace calriRio
{
    /// <summary>
    /// Like IpdlBSikiInfo, but with five flags and a second list, NotSikis, read the same way from
    /// /top/NotSikis.
    /// </summary>
    public class IpdlSikiInfo
    {
        public string Path = "";
        public string Title = "";
        public string Bunya = "";
        /// <summary>
        /// The length must stay 5 because the constructor writes indices 0 to 4.
        /// </summary>
        public bool[] Ks = new bool[5];
        public ArrayList Sikis = new ArrayList();
        public ArrayList NotSikis = new ArrayList();

        public bool GoKensaku = false;

        public IpdlSikiInfo()
		{
		}
		public IpdlSikiInfo(string fname)
		{
            XmlDocument doc = new XmlDocument();
            doc.Load(fname);

			XmlNode node;

            node = doc.SelectSingleNode("/top/SikiInfo");

            Path = fname;
            Title = XmlUtil.GetInnerText(node, "Title", "");
            Bunya = XmlUtil.GetInnerText(node, "Bunya", "");
            // Element names are one-based and indices zero-based, so Ks1 goes to Ks[0] and Ks5 to
            // Ks[4].
            Ks[0] = XmlUtil.GetInnerBool(node, "Ks1", false);
            Ks[1] = XmlUtil.GetInnerBool(node, "Ks2", false);
            Ks[2] = XmlUtil.GetInnerBool(node, "Ks3", false);
            Ks[3] = XmlUtil.GetInnerBool(node, "Ks4", false);
            Ks[4] = XmlUtil.GetInnerBool(node, "Ks5", false);

            // Both /top/Sikis and /top/NotSikis must exist. Each child node yields one
            // KenListInfo, kept in document order.
            node = doc.SelectSingleNode("/top/Sikis");
            for (int i = 0; i < node.ChildNodes.Count; ++i) {
                KenListInfo kenListInfo = new KenListInfo();

                kenListInfo.Key      = XmlUtil.GetInnerText(node.ChildNodes[i], "Key", "");
                kenListInfo.KeyTitle = XmlUtil.GetInnerText(node.ChildNodes[i], "KeyTitle", "");
                kenListInfo.Value    = XmlUtil.GetInnerText(node.ChildNodes[i], "Value", "");
                kenListInfo.OrAnd    = XmlUtil.GetInnerText(node.ChildNodes[i], "OrAnd", "1");

                this.Sikis.Add(kenListInfo);
            }
            node = doc.SelectSingleNode("/top/NotSikis");
            for (int i = 0; i < node.ChildNodes.Count; ++i) {
                KenListInfo kenListInfo = new KenListInfo();

                kenListInfo.Key = XmlUtil.GetInnerText(node.ChildNodes[i], "Key", "");
                kenListInfo.KeyTitle = XmlUtil.GetInnerText(node.ChildNodes[i], "KeyTitle", "");
                kenListInfo.Value = XmlUtil.GetInnerText(node.ChildNodes[i], "Value", "");
                kenListInfo.OrAnd = XmlUtil.GetInnerText(node.ChildNodes[i], "OrAnd", "1");

                this.NotSikis.Add(kenListInfo);
            }
        }
    }

    public class KenListInfo
    {
        public string Key = "";
        public string KeyTitle = "";
        public string Value = "";
        public string OrAnd = "1";
    }
}
