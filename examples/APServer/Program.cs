using System;
using System.Runtime.Remoting;
using System.Threading;

namespace Obdalin.APServer
{
	/// <summary>
	/// Example host: serves AppProxy over .NET Remoting, as APServer.exe.config sets it up, until stopped.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			RemotingConfiguration.Configure(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, false);
			Console.WriteLine("APServer: serving AppProxy");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
