/*
 * Exposes one shared, writable static value, ZBase, that starts at 22900.
 */
namespace valroVex
{
    public class SysParam
    {
        public SysParam()
        {
        }
        static public int ZBase = 22900;

    }
}
