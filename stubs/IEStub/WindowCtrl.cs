// Stand-in for zenvatroWinCtrl.WindowCtrl (user32: FindWindow / button click / SetForegroundWindow).
// The stand-in browser (InternetExplorer.cs) opens no dialog windows and has no window of its own,
// so no dialog is ever found, no button is pressed and there is no window to bring to the front.
using System;

namespace zenvatroWinCtrl
{
	public class WindowCtrl
	{
		public WindowCtrl()
		{
		}

		// タイトルのダイアログを探す（スタンドインのブラウザはダイアログを開かない）
		public bool FindWindow(string title)
		{
			return false;
		}

		// 見つけたダイアログのボタンを押す（見つかるダイアログはない）
		public void ButtonClick(string text)
		{
		}

		// ウインドウを前面に出す（hwnd 0: ウインドウなし）
		public static bool SetForegroundWindow(int hwnd)
		{
			return hwnd != 0;
		}
	}
}
