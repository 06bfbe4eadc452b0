/*
 * Describes one key set: names, a range string, number and type codes, buffer sizes and three
 * lists. The lists hold strings, MainInfo items and CdKeyListInfo items; the numeric codes start
 * at -1 and the lists start empty.
 */
using System.Collections;

using quaneTro;

namespace valroVex
{
	public class CdKsInfo
	{
		public string name;
		public string ename;

		public string brange;

		public string ks;
		public int ksno;
		public int kstype;
		public int kshts;
		public int Count;
		public ArrayList bar;
		public ArrayList contentsar;
		public ArrayList keyar;

		public int buflen;
		public int b1;
		public int b2;
		public int ba;

		public string fpn = "";
		public string epn = "";
		public Hashtable posht = new Hashtable();

		public CdKsInfo()
		{
			name = "";
			ename = "";
			ks = "";
			ksno = -1;
			kstype = -1;
			kshts = -1;
			brange = "";
			bar = new ArrayList();
			contentsar = new ArrayList();
			keyar = new ArrayList();

			buflen = 0;
			b1 = 0;
			b2 = 0;
			ba = 0;
		}


		/// <summary>
		/// Builds a copy field by field. Each bar entry is cast to string and added as is, while
		/// each contentsar and keyar entry is copied through its own Clone. An entry of any other
		/// type throws InvalidCastException.
		/// </summary>
		public CdKsInfo Clone()
		{
			CdKsInfo xx = new CdKsInfo();
			xx.name = this.name;
			xx.ename = this.ename;
			xx.ks = this.ks;
			xx.kshts = this.kshts;
			xx.ksno = this.ksno;
			xx.kstype = this.kstype;
			xx.brange = this.brange;
			xx.Count = this.Count;
			xx.fpn = this.fpn;
			xx.epn = this.epn;
			xx.buflen = this.buflen;
			xx.b1 = this.b1;
			xx.b2 = this.b2;
			xx.ba = this.ba;
			for(int ii=0;ii<this.bar.Count;ii++)
			{
				xx.bar.Add(((string)this.bar[ii]));
			}
			for(int ii=0;ii<this.contentsar.Count;ii++)
			{
				MainInfo mi = (MainInfo)contentsar[ii];
				xx.contentsar.Add(mi.Clone());
			}
			for(int ii=0;ii<this.keyar.Count;ii++)
			{
				CdKeyListInfo mi = (CdKeyListInfo)keyar[ii];
				xx.keyar.Add(mi.Clone());
			}

			return xx;
		}

	}
}
