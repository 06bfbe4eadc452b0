namespace valroVex
{
	public class quaneTro {

	#region 定数

		#region 定数
		#endregion

		#region 変数
		#endregion

		#region プロパティー
		#endregion

		#region コンストラクタなど
		public quaneTro() {
		}
		#endregion  //コンストラクタ
 
	#endregion

	#region 内部処理

		#region イベント
		#endregion //イベント

		#region 内部関数
		#endregion

		#region スレッド
		#endregion //スレッド

	#endregion //内部処理

	#region イベント処理
	#endregion

	#region 通常関数 [普通の関数]

		#region パブリック
		#endregion //パブリック

		#region 多重定義
		#endregion 多重定義

	#endregion //通常関数

	}
}
