/*
 * Runs the example APServer as a separate mono process and talks to it over a .NET Remoting tcp
 * channel, as a client would. It retries the first call until the server is listening, then checks
 * the configuration the server reports and one real call through to the test database. The process
 * is killed in finally, even when an assertion fails.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Xunit;

namespace Obdalin.APCommon.Tests
{
	/// <summary>
	/// The example host, started as the README starts it, called by a client over tcp.
	/// </summary>
	public class ServerTests
	{
		[Fact]
		public void TheHostServesAppProxyWithItsServersPartitionsAndServices()
		{
			TestDb.Execute("insert into messys10h values ('t01','served')");
			// The example's directory mirrors the test output path, with the tests segment swapped
			// for the examples one.
			string dir = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "APCommon.Tests"), Path.Combine("examples", "APServer"));
			ProcessStartInfo start = new ProcessStartInfo("mono", "APServer.exe");
			start.WorkingDirectory = dir;
			start.UseShellExecute = false;
			Process server = Process.Start(start);
			try
			{
				ChannelServices.RegisterChannel(new TcpClientChannel(), false);
				AppProxy proxy = (AppProxy)Activator.GetObject(typeof(AppProxy), "tcp://localhost:8085/AppProxy");
				ArrayList servers = null;
				// The server needs time to start. Failed calls are retried every 500 ms, and the
				// 61st failure is rethrown, about 30 seconds in all.
				for (int i = 0; servers == null; i++)
				{
					try
					{
						servers = proxy.GetServerList();
					}
					catch (Exception)
					{
						if (i == 60)
						{
							throw;
						}
						Thread.Sleep(500);
					}
				}
				string[] entry = (string[])((ArrayList)servers[0])[0];
				Assert.Equal(new string[] { "apcommon", "APCommon on the local PostgreSQL", "apcommon", "PostgreSQL", "127.0.0.1", "postgres", "", "GB" }, entry);

				string[] dll = (string[])proxy.GetIdentityNames()[0];
				Assert.Equal(new string[] { "APCommon", "APCommon.dll", "common", Path.Combine(dir, "dlls", "common", "APCommon.dll") }, dll);
				Assert.Contains("Obdalin.APCommon.AppProxy,APCommon;AppProxy", proxy.GetWellKnownServiceTypes());
				Assert.Contains("Obdalin.APCommon.AppProxy, APCommon", proxy.GetActivatedServiceTypes());
				// The request carries the test connection string, so the server reads the row
				// seeded above.
				Assert.Equal("served", proxy.PBValueOne(TestDb.Request("t01", "key", "t01")));
			}
			finally
			{
				server.Kill();
			}
		}
	}
}
