using System;

using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;			//レジストリアクセス
using System.IO;				//FileInfo
using System.Security.Permissions;

using System.Drawing;
using System.Drawing.Imaging;

using System.Net;

using System.Diagnostics;

using quaneTro;

namespace valroVex
{
	public class PcCtrl
	{
		//------------------------------
		//	キー入力関連
		//------------------------------
		public enum type : int {
			INPUT_MOUSE = 0,
			INPUT_KEYBOARD = 1,
			INPUT_HARDWARE = 2
		};
		public enum dwFlags : int {
			KEYEVENTF_KEYDOWN = 0x0000,
			KEYEVENTF_EXTENDEDKEY = 0x0001,
			KEYEVENTF_KEYUP = 0x0002,
			KEYEVENTF_SCANCODE = 0x0008,
			KEYEVENTF_UNICODE = 0x0004,
			MOUSEEVENTF_MOVED = 0x0001,
			MOUSEEVENTF_LEFTDOWN = 0x0002,
			MOUSEEVENTF_LEFTUP = 0x0004,
			MOUSEEVENTF_RIGHTDOWN = 0x0008,
			MOUSEEVENTF_RIGHTUP = 0x0010,
			MOUSEEVENTF_MIDDLEDOWN = 0x0020,
			MOUSEEVENTF_MIDDLEUP = 0x0040,
			MOUSEEVENTF_WHEEL = 0x0800,
			MOUSEEVENTF_XDOWN = 0x0100,
			MOUSEEVENTF_XUP = 0x0200,
			MOUSEEVENTF_ABSOLUTE = 0x8000
		};
		[StructLayout(LayoutKind.Explicit)]
		public struct KEYBDINPUT
		{
			[FieldOffset(0)]
			public short wVk;
			[FieldOffset(2)]
			public short wScan;
			[FieldOffset(4)]
			public dwFlags dwFlags;
			[FieldOffset(8)]
			public int time;
			[FieldOffset(12)]
			public IntPtr dwExtraInfo;
		};

		[StructLayout(LayoutKind.Explicit)]
		public struct MOUSEINPUT
		{
			[FieldOffset(0)]
			public int dx;
			[FieldOffset(4)]
			public int dy;
			[FieldOffset(8)]
			public int mouseData;
			[FieldOffset(12)]
			public dwFlags dwFlags;
			[FieldOffset(16)]
			public int time;
			[FieldOffset(20)]
			public IntPtr dwExtraInfo;
		};

		[StructLayout(LayoutKind.Explicit)]
		public struct HARDWAREINPUT
		{
			[FieldOffset(0)]
			public int uMsg;
			[FieldOffset(4)]
			public short wParamL;
			[FieldOffset(6)]
			public short wParamH;
		};

		[StructLayout(LayoutKind.Explicit)]
		public struct INPUT
		{
			[FieldOffset(0)]
			public type type;
			[FieldOffset(4)]
			public MOUSEINPUT mi;
			[FieldOffset(4)]
			public KEYBDINPUT ki;
			[FieldOffset(4)]
			public HARDWAREINPUT hi;
		};

		[DllImport("user32.dll")]
		public static extern uint SendInput(
		 uint nInputs, //INPUT構造体の配列の要素数
		 INPUT[] pInputs,  //INPUT構造体の配列
		 int cbSize    //INPUT構造体のサイズ
		);

		//------------------------------
		//	スクリーンキャプチャー関連
		//------------------------------
		private const int SRCCOPY = 13369376;			//スクリーンキャプチャーに必要
		[DllImport("user32.dll")]
		static extern IntPtr GetDC(IntPtr hwnd);					//スクリーンキャプチャーに必要
		[DllImport("gdi32.dll")]
		static extern int BitBlt(IntPtr hDestDC,
			int x, int y, int nWidth, int nHeight, IntPtr hSrcDC,
			int xSrc, int ySrc, int dwRop);							//スクリーンキャプチャーに必要
		[DllImport("user32.dll")]
		static extern IntPtr ReleaseDC(IntPtr hwnd, IntPtr hdc);	//スクリーンキャプチャーに必要

		//------------------------------
		// 音を鳴らす
		//------------------------------
		[System.Flags]
		public enum PlaySoundFlags : int
		{
			SND_SYNC = 0x0000,  /* play synchronously (default) */
			SND_ASYNC = 0x0001,  /* play asynchronously */
			SND_NODEFAULT = 0x0002,  /* silence not default, if sound not found */
			SND_LOOP = 0x0008,  /* loop the sound until next sndPlaySound */
			SND_NOSTOP = 0x0010,  /* don't stop any currently playing sound */
			SND_NOWAIT = 0x00002000, /* don't wait if the driver is busy */
			SND_FILENAME = 0x00020000, /* name is file name */
			SND_RESOURCE = 0x00040004  /* name is resource name or atom */
		}
		[DllImport("winmm.DLL", EntryPoint = "PlaySound", SetLastError = true)]
		private static extern bool PlaySound(string szSound, IntPtr hMod, PlaySoundFlags flags);

		//------------------------------
		// フラッシュ表示
		//------------------------------
		public struct FLASHWINFO
		{
			public UInt32 cbSize;
			public IntPtr hwnd;
			public UInt32 dwFlags;
			public UInt32 uCount;
			public UInt32 dwTimeout;
		}

		// Constants
		public const UInt32 FLASHW_STOP = 0;
		public const UInt32 FLASHW_CAPTION = 1;
		public const UInt32 FLASHW_TRAY = 2;
		public const UInt32 FLASHW_ALL = 3;
		public const UInt32 FLASHW_TIMER = 4;
		public const UInt32 FLASHW_TIMERNOFG = 12;

		// The function that does the work
		[DllImport("user32.dll")]
		private static extern Int32 FlashWindowEx(ref FLASHWINFO pwfi);


		//------------------------------
		//「サービスの作成」を行う
		//------------------------------
		[DllImport("advapi32.dll")]
		public static extern IntPtr OpenSCManager(string lpMachineName,
								string lpSCDB, int scParameter);
		[DllImport("Advapi32.dll")]
		public static extern IntPtr CreateService(IntPtr SC_HANDLE, string lpSvcName,
								string lpDisplayName, int dwDesiredAccess, int dwServiceType,
								int dwStartType, int dwErrorControl, string lpPathName,
								string lpLoadOrderGroup, int lpdwTagId,
								string lpDependencies, string lpServiceStartName,
								string lpPassword);
		[DllImport("advapi32.dll")]
		public static extern void CloseServiceHandle(IntPtr SCHANDLE);

		//------------------------------
		//「サービスを開始する」を行う
		//------------------------------
		[DllImport("advapi32.dll")]
		public static extern int StartService(IntPtr SVHANDLE,
								int dwNumServiceArgs, string lpServiceArgVectors);
		[DllImport("advapi32.dll", SetLastError = true)]
		public static extern IntPtr OpenService(IntPtr SCHANDLE, string lpSvcName, int dwNumServiceArgs);

		//------------------------------
		//「サービスの削除を行う」を行う
		//------------------------------
		[DllImport("advapi32.dll")]
		public static extern int DeleteService(IntPtr SVHANDLE);
		[DllImport("kernel32.dll")]
		public static extern int GetLastError();

		//------------------------------
		//	コンストラクタなど
		//------------------------------
		public PcCtrl() {
		}


		//------------------------------
		//ドライブ情報の取得
		//------------------------------
		//ドライブ名を返す
		public string[] GetDrive(int type, string[] jyogai) {
			string[] s = null;
			System.Collections.ArrayList ar = new System.Collections.ArrayList();

			string n = "";
			char[] c = new char[1];
			string d = "";
			c[0] = 'A';
			while (c[0] <= 'Z') {
				n = new string(c);
				if (StringUtil.IsAttrs(jyogai, n + ":") == false) {
					DriveInfo di = new DriveInfo(n);
					if (di != null && di.IsReady && di.DriveType != DriveType.NoRootDirectory) {
						if (type == 0) {
							if (di.VolumeLabel != "") {
								d = di.VolumeLabel + "(" + n + ":)";
							} else {
								switch (di.DriveType) {
								case DriveType.Fixed:
									d = "ローカル ディスク(" + n + ":)";
									break;
								case DriveType.Removable:
									d = "リムーバブル ディスク(" + n + ":)";
									break;
								case DriveType.Network:
									d = "ネットワーク ディスク(" + n + ":)";
									break;
								default:
									d = "その他(" + n + ":)";
									break;
								}
							}
						} else if (type == 1) {
							d = n + ":";
						} else if (type == 2) {
							DirectoryInfo dir = new DirectoryInfo(n + ":\\");
							string p = dir.LastWriteTime.Year.ToString("0000")
								+ dir.LastWriteTime.Month.ToString("00")
								+ dir.LastWriteTime.Day.ToString("00")
								+ dir.LastWriteTime.Hour.ToString("00")
								+ dir.LastWriteTime.Minute.ToString("00")
								+ dir.LastWriteTime.Second.ToString("00")
								+ dir.LastWriteTime.Millisecond.ToString("000")
								;
							if (di.VolumeLabel != "") {
								d = di.VolumeLabel + "(" + n + ":)"
									+ "\t" + n + ":\\"
									+ "\t" + p
									;
							} else {
								switch (di.DriveType) {
								case DriveType.Fixed:
									d = "ローカル ディスク(" + n + ":)"
										+ "\t" + n + ":\\"
										+ "\t" + p
										;
									break;
								case DriveType.Removable:
									d = "リムーバブル ディスク(" + n + ":)"
										+ "\t" + n + ":\\"
										+ "\t" + p
										;
									break;
								case DriveType.Network:
									d = "ネットワーク ディスク(" + n + ":)"
										+ "\t" + n + ":\\"
										+ "\t" + p
										;
									break;
								default:
									d = "その他(" + n + ":)"
										+ "\t" + n + ":\\"
										+ "\t" + p
										;
									break;
								}
							}
						}
						ar.Add(d);
					}
				}
				c[0]++;
			}
			if (ar.Count > 0) {
				s = new string[ar.Count];
				for (int i = 0; i < ar.Count; i++) {
					s[i] = (string)ar[i];
				}
			}
			return s;
		}
		public string[] GetDrive() {
			string[] s = GetDrive(0, null);
			return s;
		}
		public string[] GetDrive(int type) {
			string[] s = GetDrive(type, null);
			return s;
		}
		public string[] GetDrive(string[] jyogai) {
			string[] s = GetDrive(0, jyogai);
			return s;
		}


		//------------------------------
		//	スクリーンキャプチャー
		//  ---- 全画面
		//------------------------------
		public byte[] GetScreen() {
			byte[] yd = null;
			try {
				Rectangle rc = Screen.PrimaryScreen.Bounds;
				Bitmap bmp = new Bitmap(rc.Width, Screen.PrimaryScreen.Bounds.Height);
				Graphics g = Graphics.FromImage(bmp);
				g.CopyFromScreen(new Point(0, 0), new Point(0, 0), bmp.Size);
				g.Dispose();
				MemoryStream ms = new MemoryStream();
				bmp.Save(ms, ImageFormat.Gif);
				yd = new byte[ms.Length];
				ms.Seek(0, SeekOrigin.Begin);
				ms.Read(yd, 0, yd.Length);
				ms.Close();
			} catch {
			}
			return yd;
		}
		//	スクリーンキャプチャー
		//  ---- 指定範囲
		//------------------------------
		public byte[] GetScreen(int x, int y, int w, int h) {
			Bitmap bmp = new Bitmap(w, h);
			Graphics g = Graphics.FromImage(bmp);
			g.CopyFromScreen(new Point(x, y), new Point(0, 0), bmp.Size);
			g.Dispose();
			MemoryStream ms = new MemoryStream();
			bmp.Save(ms, ImageFormat.Gif);
			byte[] yd = new byte[ms.Length];
			ms.Seek(0, SeekOrigin.Begin);
			ms.Read(yd, 0, yd.Length);
			ms.Close();
			return yd;
		}
		//	スクリーンキャプチャー
		//  ---- API使用（アクティブウィンドウがキャプチャー禁止時は失敗する）
		//------------------------------
		public byte[] CaptureScreen() {
			IntPtr myHdc = GetDC(IntPtr.Zero);
			Rectangle rc = Screen.PrimaryScreen.Bounds;
			Bitmap myBitmap = new Bitmap(rc.Width, Screen.PrimaryScreen.Bounds.Height);
			Graphics myGraphics = Graphics.FromImage(myBitmap);
			IntPtr myBitmapHdc = myGraphics.GetHdc();
			BitBlt(myBitmapHdc, 0, 0, myBitmap.Width, myBitmap.Height, myHdc, 0, 0, SRCCOPY);
			myGraphics.ReleaseHdc(myBitmapHdc);
			myGraphics.Dispose();
			// Hdc解放 
			ReleaseDC(IntPtr.Zero, myHdc);
			MemoryStream ms = new MemoryStream();
			myBitmap.Save(ms, ImageFormat.Gif);
			byte[] yd = new byte[ms.Length];
			ms.Seek(0, SeekOrigin.Begin);
			ms.Read(yd, 0, yd.Length);
			ms.Close();
			return yd;
		}
		//	スクリーンキャプチャー
		//  ---- プリントスクリーン押下
		//------------------------------
		public byte[] GetPrintScreen() {
			try {
				SendKeys.SendWait("^{PRTSC}");
				IDataObject iData = Clipboard.GetDataObject();
				Image img = (Image)iData.GetData(DataFormats.Bitmap);
				Bitmap bmp = new Bitmap(img);
				MemoryStream ms = new MemoryStream();
				bmp.Save(ms, ImageFormat.Gif);
				byte[] yd = new byte[ms.Length];
				ms.Seek(0, SeekOrigin.Begin);
				ms.Read(yd, 0, yd.Length);
				ms.Close();
				return yd;
			} catch {
			}
			return null;
		}

		//------------------------------
		//	音を鳴らす
		//------------------------------
		public void GoSound(string fname) {
			PlaySound(fname, new System.IntPtr(), PlaySoundFlags.SND_SYNC);
		}

		//------------------------------
		//	ホスト名の取得
		//------------------------------
		public static string GetHostName() {
			string hostname = "";
			try {
				hostname = Dns.GetHostName();
			} catch {
			}
			if (hostname == "") {
				hostname = "localhost";
			}
			return hostname;
		}

		//------------------------------
		//	フラッシュ表示
		//------------------------------
		public void GoFlashTaskBar(UInt32 count) {
			FLASHWINFO fi = new FLASHWINFO();
			fi.cbSize = Convert.ToUInt32(Marshal.SizeOf(fi));
			Process process = Process.GetCurrentProcess(); ;
			fi.hwnd = process.MainWindowHandle;
			fi.dwFlags = FLASHW_ALL;
			fi.uCount = count;
			fi.dwTimeout = 0;
			FlashWindowEx(ref fi);
		}

		//フラッシュ表示停止
		public void StopFlashTaskBar() {
			FLASHWINFO fi = new FLASHWINFO();
			fi.cbSize = Convert.ToUInt32(Marshal.SizeOf(fi));
			Process process = Process.GetCurrentProcess(); ;
			fi.hwnd = process.MainWindowHandle;
			fi.dwFlags = FLASHW_STOP;
			fi.dwTimeout = 0;
			FlashWindowEx(ref fi);
		}

	}

}
