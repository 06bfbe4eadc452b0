namespace valroVex
{
	/// <summary>
	/// キーの文書ポインタ (doc: 文書番号, ptr: contentsar の位置、なしは -1)
	/// </summary>
	public class DocPtr
	{
		public int doc;
		/// <summary>
		/// Starts at -1 so a newly created pointer reads as having no position.
		/// </summary>
		public int ptr = -1;
	}
}
