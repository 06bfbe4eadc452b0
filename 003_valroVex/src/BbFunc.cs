/*
 * Carries one public byte array, ms, and no behavior of its own.
 */
namespace valroVex
{
	public class BbFunc
	{
		public BbFunc()
		{
		}

		public byte[] ms;
	}
}
