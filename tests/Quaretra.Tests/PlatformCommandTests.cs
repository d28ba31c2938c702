using System;
using Quaretra.Network;
using Quaretra.Network.Command;
using Xunit;

namespace Quaretra.Tests
{
	public class PlatformCommandTests
	{
		[Fact]
		public void GetTimestampAnswersTheServersTime()
		{
			using (var server = new TestServer())
			{
				Client.endpoint = server.Server.BaseAddress + "api";
				long before = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				long timestamp = 0;
				int code = 0;
				PlatformCommand.getTimestamp((handle, ms) => { code = handle.code; timestamp = ms; });

				Assert.True(TestServer.Pump(() => code != 0));
				long after = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
				Assert.Equal(1000, code);
				Assert.InRange(timestamp, before, after);
			}
		}
	}
}
