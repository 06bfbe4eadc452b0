/*
 * Holds a key set by the constructor, the integers uniq and keydoc, and a datar list.
 */
using System.Collections;

namespace valroVex
{
	public class MainKeyInfo
	{
		public int uniq;
		public string key = "";
		public int keydoc;
		public ArrayList datar = new ArrayList();

		public MainKeyInfo(string lkey)
		{
			key = lkey;
		}
	}
}
