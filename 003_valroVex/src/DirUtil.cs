/*
 * Recursive directory utilities copy, delete and size directory trees, delete files by extension,
 * and report drive free space. Each tree walk handles a directory's own files first, then calls
 * itself on each subdirectory. Child paths are built by joining with a backslash.
 */
using System.IO;

namespace valroVex
{
	public class DirUtil
	{
		public DirUtil()
		{
		}

		/// <summary>
		/// ディレクトリ内容のコピー
		///
		/// ディレクトリ内のファイルすべてとサブディレクトリを
		/// コピーする。
		/// </summary>
		/// <param name="sdir">コピー元</param>
		/// <param name="odir">コピー先</param>
		public void DirectoryCopy(string sdir, string odir)
		{
			if (!Directory.Exists(odir))
			{
				Directory.CreateDirectory(odir);
			}
			string[] files = Directory.GetFiles(sdir);
			for (int i = 0; i < files.Length; i++)
			{
				FileInfo fi = new FileInfo(files[i]);
				// File.Copy without the overwrite flag throws if the target file already exists,
				// so copying into a populated folder can stop partway through.
				File.Copy(files[i], odir + @"\" + fi.Name);
			}

			string[] dirs = Directory.GetDirectories(sdir);
			for (int i = 0; i < dirs.Length; i++)
			{
				DirectoryInfo di = new DirectoryInfo(dirs[i]);
				DirectoryCopy(dirs[i], odir + @"\" + di.Name);
			}
		}

		/// <summary>
		///　ディレクトリを削除する。
		///
		/// ディレクトリ内のすべてのファイルとディレクトリを削除します。
		/// </summary>
		/// <param name="ddir">ディレクトリ名</param>
		public void DirectoryDelete(string ddir)
		{
			// Paths of two characters or fewer, such as "C:", are left untouched.
			if (ddir.Length <= 2)
			{
				return;
			}
			if (Directory.Exists(ddir) == false)
				return;
			string[] files = Directory.GetFiles(ddir);
			for (int i = 0; i < files.Length; i++)
			{
				File.Delete(files[i]);
			}
			string[] dirs = Directory.GetDirectories(ddir);
			for (int i = 0; i < dirs.Length; i++)
			{
				DirectoryDelete(dirs[i]);
			}
			// Directory.Delete without the recursive flag needs an empty directory, which is why
			// files and subdirectories are removed first.
			Directory.Delete(ddir);
		}
		/// <summary>
		///指定したディレクトリ内の拡張子指定のファイルを削除する。
		/// </summary>
		public void DeleteFile(string dn, string ext)
		{
			try
			{
				string[] files = Directory.GetFiles(dn, "*." + ext);
				for (int i = 0; i < files.Length; i++)
				{
					File.Delete(files[i]);
				}
			}
			catch { }
		}
		/// <summary>
		/// 指定したドライブの空き容量を返す
		/// リムーバブルドライブは指定できない。
		/// </summary>
		/// <returns>空きバイト数</returns>
		public long GetDriveFree(string dn)
		{
			if (dn != "")
			{
				// Only the first character is used, as the drive letter, so "D:\work" reads drive
				// D.
				DriveInfo di = new DriveInfo(dn.Substring(0, 1));
				return di.TotalFreeSpace;
			}
			// An empty name returns -1 instead of a size.
			return -1;
		}
		/// <summary>
		/// 指定したドライブの空き容量を返す
		/// リムーバブルドライブは指定できない。
		/// </summary>
		/// <param name="dn">ドライブ名</param>
		/// <param name="flg">0=バイト換算 1=KB換算 2=MB換算 3=GB換算 10=使用率</param>
		/// <returns>空き容量(文字列)</returns>
		public string GetDriveFree(string dn, int flg)
		{
			string strRet = "";
			if (dn != "")
			{
				DriveInfo di = new DriveInfo(dn.Substring(0, 1));
				if (flg == 0)
				{
					strRet = di.TotalFreeSpace.ToString();
				}
				if (flg == 1)
				{
					double dBuf = di.TotalFreeSpace / 1024d;
					strRet = dBuf.ToString("0.00");
				}
				if (flg == 2)
				{
					double dBuf = di.TotalFreeSpace / 1048576d;
					strRet = dBuf.ToString("0.00");
				}
				if (flg == 3)
				{
					double dBuf = di.TotalFreeSpace / 1073741824d;
					strRet = dBuf.ToString("0.00");
				}
				if (flg == 10)
				{
					// Gives used space as a percentage by dividing by one hundredth of the total.
					// For example, a total of 1000 with 250 free gives (1000-250)/10 = 75.00.
					long lBuf = di.TotalSize / 100;
					double dBuf = (di.TotalSize - di.TotalFreeSpace) / (double)lBuf;
					strRet = dBuf.ToString("0.00");
				}

			}
			// A flg value other than 0, 1, 2, 3 or 10 returns an empty string.
			return strRet;
		}

		/// <summary>
		/// Sums file lengths through the whole tree, and a directory that does not exist
		/// contributes 0.
		/// </summary>
		public long GetDirectorySize(string dn)
		{
			long size = 0;
			if (System.IO.Directory.Exists(dn))
			{
				DirectoryInfo di = new DirectoryInfo(dn);
				FileInfo[] files = di.GetFiles();
				for (int i = 0; i < files.Length; i++)
				{
					size = size + files[i].Length;
				}
				string[] dirs = Directory.GetDirectories(dn);
				for (int i = 0; i < dirs.Length; i++)
				{
					size = size + GetDirectorySize(dirs[i]);
				}
			}
			return size;
		}
	}
}
