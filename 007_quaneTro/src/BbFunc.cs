namespace quaneTro {
	/// <summary>
	/// ビットボード・テーブル配列を司るクラス
	/// </summary>
	public class BbFunc
	{
		/// <summary>
		/// Starts null and is never allocated in this class; callers must assign it.
		/// </summary>
		public byte[] ms = null;

		public BbFunc()
		{
		}
	}
}
