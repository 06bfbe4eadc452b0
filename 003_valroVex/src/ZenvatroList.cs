using System.IO;
using System.Windows.Forms;

namespace valroVex
{
	public class TohByteArray {
		public byte[][] buf;
	}

	public class Toh1000
	{
		public TohByteArray[] m_tbar;
		public int			m_upd;
		public MemoryStream[] m_ms;
		public int m_no = -1;
		public bool[] m_set;
	}

	public class Ken1000
	{
		public FileStream m_fs;
		public int m_no = -1;

		public int[] m_pos = new int[8200];
		public int[] m_len = new int[8200];
	}

}
