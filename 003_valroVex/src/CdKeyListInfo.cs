/*
 * Holds the names, key strings, counts, block numbers and an optional HTable for one key list. The
 * constructor starts every string empty, every number at zero and ht at null.
 */
namespace valroVex
{
	public class CdKeyListInfo
	{
		public string key;
		public string name;
		public string ename;
		public string kid;
		public string lkey;

		public int keydoc;
		public int keylen;
		public int keynum;
	    
		public int sblk1;
		public int nblk1;
		public int sblk2;
		public int nblk2;
	    
		public global::quaneTro.HTable ht;

		public CdKeyListInfo()
		{
			key = "";     
			lkey = "";
			name = "";
			ename = "";
			kid = "";

			keydoc = 0;
			keylen = 0;
			keynum = 0;
		    
			sblk1 = 0;
			nblk1 = 0;
			sblk2 = 0;
			nblk2 = 0;
			ht = null;
		}

		/// <summary>
		/// Copies every field one by one. When ht is set, the copy gets its own ht.Clone() result;
		/// otherwise the copy's ht stays null.
		/// </summary>
		public CdKeyListInfo Clone()
		{
			CdKeyListInfo xx = new CdKeyListInfo();
			xx.key = this.key;      
			xx.lkey = this.lkey;
			xx.name = this.name;
			xx.ename = this.ename;
			xx.kid = this.kid;
			xx.keydoc = this.keydoc;
			xx.keylen = this.keylen;
			xx.keynum = this.keynum;
		    
			xx.sblk1 = this.sblk1;
			xx.nblk1 = this.nblk1;
			xx.sblk2 = this.sblk2;
			xx.nblk2 = this.nblk2;
		    
			if(this.ht != null)
				xx.ht = this.ht.Clone();
	    
			return xx;
		}

		public override string ToString()
		{
			return this.name;
		}
	}
}
