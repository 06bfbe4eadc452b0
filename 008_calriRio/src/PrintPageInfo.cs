using System;
using System.Collections;
using System.Drawing.Printing;
using quaneTro;

namespace calriRio
{
	/// <summary>
	/// 印刷・出力のページ情報
	/// </summary>
	public class PrintPageInfo
	{
		public class PrintListItem
		{
			public string Title = "";		//見出し
			public string[] Keys = null;	//項目キー
			public int Len = 0;				//幅の割合
			public int Width = 0;			//幅
		}

		public ArrayList m_mis = new ArrayList();	//文献番号
		public SyourokuInfo m_sInfo = null;		//抄録レイアウト
		/// <summary>
		/// The PDF form sets 0 for sequential output. The print form handles 1 to 3 and ends the
		/// run on any other value.
		/// </summary>
		public int PrintStyle = 0;		//1:抄録印刷 2:テキスト印刷 3:一覧印刷
		public int PrintType = 0;
		public int StartPage = 1;
		/// <summary>
		/// 999999999 acts as "no page limit".
		/// </summary>
		public int PrintPages = 999999999;
		public int CurDoc = 0;
		public int CurPage = 0;
		public int CurDiv = 0;
		public int TopMargin = 0;
		public int ButtomMargin = 0;
		public int LeftMargin = 0;
		public int RightMargin = 0;
		public float lw = 0;
		public float lh = 0;
		public float lx = 0;
		public float ly = 0;
		public string[] Sdo = null;
		public PaperSource pSource = null;
		public bool Stopped = false;
		public bool Stopping = false;
		public bool ListOrientation = false;
		public PrintListItem[] PrintListItems = new PrintListItem[0];
		public ixriTecDoc m_pd = null;
		public ArrayList m_pagear = null;
		public string OutDn = "";
		public string LayoutFile = "";
	}
}
