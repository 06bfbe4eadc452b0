/*
 * Runs Service1 under the service control manager when started with no arguments. With "/d" as the
 * first argument it starts the child processes directly and then blocks. Any other argument exits
 * at once.
 */
using System;
using System.ServiceProcess;

namespace solviVex
{
	static class Program
	{
		/// <summary>
		/// アプリケーションのメイン エントリ ポイント。
		/// </summary>
		static void Main( string[] args)
		{
			if( args.Length==0 ){
				ServiceBase[] ServicesToRun;
				ServicesToRun = new ServiceBase[] 
				{ 
					new Service1() 
				};
				ServiceBase.Run(ServicesToRun);
			}else{
				if( args[0]=="/d" ){
					Service1 s1=new Service1 ();
					s1.StartService();
					// オブジェクトの生成
					object myObj = new Object();

					// オブジェクトをロックする
					System.Threading.Monitor.Enter(myObj);

					// The lock object is local and never pulsed, so Wait blocks the main thread
					// until the process is ended.
					try
					{
						// waitメソッドの実行
						System.Threading.Monitor.Wait(myObj);
					}
					finally
					{
						// ロックを解除
						System.Threading.Monitor.Exit(myObj);
					}
				}
			}
		}
	}
}
