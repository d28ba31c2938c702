using System;
using Newtonsoft.Json;
using Quaretra.Network;
using Quaretra.Network.Cipher;
using Xunit;

namespace Quaretra.Tests
{
	public class CipherTests
	{
		[Fact]
		public void RequestBodyComesBackWholeOnlyWithItsIV()
		{
			string setting = Environment.GetEnvironmentVariable("SYSB_STRING_7145493");
			// The key comes from this test's own setting, read by the Sysb stand-in when the cipher opens.
			Environment.SetEnvironmentVariable("SYSB_STRING_7145493", "fedcba9876543210fedcba9876543210");
			Cipher.close();
			try
			{
				// The body and IV as Client.NetworkHandler.startRequest makes them.
				var packet = new Quaretra.Network.Protocol.Request { clazz = "Account", method = "login", paramz = new object[] { 42L, "token" } };
				string json = JsonConvert.SerializeObject(packet);
				byte[] iv = Client.instance.toIV(Client.instance.randomString(16));
				string body = Cipher.encrypt(iv, json);

				Assert.NotEqual(json, body);
				Assert.Equal(json, Cipher.decrypt(iv, body));
				Assert.NotEqual(json, Cipher.decrypt(System.Text.Encoding.UTF8.GetBytes("AAAAAAAAAAAAAAAA"), body));
			}
			finally
			{
				Environment.SetEnvironmentVariable("SYSB_STRING_7145493", setting);
				Cipher.close();   // the next user opens it again with its own setting
			}
		}
	}
}
