// Stand-in for zenvatroWinCtrl.WindowCtrl (user32: FindWindow / button click / SetForegroundWindow).
// The stand-in browser (InternetExplorer.cs) opens no dialog windows and has no window of its own,
// so no dialog is ever found and there is no window to bring to the front.
using System;

namespace zenvatroWinCtrl
{
	public class WindowCtrl
	{
		private string m_title = null;

		public WindowCtrl()
		{
		}

		// タイトルのウインドウを探す（スタンドインのブラウザはダイアログを開かない）
		public bool FindWindow(string title)
		{
			m_title = null;
			return false;
		}

		// 見つけたウインドウのボタンを押す
		public void ButtonClick(string text)
		{
			if (m_title == null)
			{
				return;
			}
		}

		public static bool SetForegroundWindow(int hwnd)
		{
			return hwnd != 0;
		}
	}
}
