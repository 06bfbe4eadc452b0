using System.IO;

namespace quaneTro
{
    public class ByteFile
    {
        public ByteFile()
        {
        }

        public byte[] ReadFile(string fname)
        {
            byte[] buf = null;

            if (System.IO.File.Exists(fname) == true)
            {
                System.IO.FileStream fs = new System.IO.FileStream(fname, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                if (fs != null)
                {
                    buf = new byte[fs.Length];
                    fs.Read(buf, 0, (int)fs.Length);
                    fs.Close();
                }
            }
            return buf;
        }
    }
}
