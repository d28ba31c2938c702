/*
 * Feeds a canned server response carrying one invoke entry through a request handler's fake path.
 * It checks that the invoke writes StoreCommand's diamond fields and that the handler's callback
 * receives that same handler, marked succeeded.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Quaretra.Network;
using Quaretra.Network.Command;
using Xunit;

namespace Quaretra.Tests
{
	public class ClientTests
	{
		[Fact]
		public void DiamondStatusInvokeReachesStoreCommandAndCallbackSucceeds()
		{
			// ICommand's static constructor registers the invoke listeners; in the game the first command call runs it.
			RuntimeHelpers.RunClassConstructor(typeof(ICommand).TypeHandle);
			// Both fields start at -1, so the asserts show the invoke wrote them rather than
			// keeping earlier values.
			StoreCommand.diamondPaid = StoreCommand.diamondFree = -1;
			var response = JsonConvert.DeserializeObject<Quaretra.Network.Protocol.Response>(
				"{\"code\":1000,\"result\":null,\"invoke\":[{\"method\":\"diamondStatus\",\"paramz\":[1234,56]}]}");
			Client.NetworkHandler called = null;
			var handler = new Client.NetworkHandler(h => called = h, null, false, "Store", "getBuyCount");

			handler.doFake(response);

			Assert.Equal(1234, StoreCommand.diamondPaid);
			Assert.Equal(56, StoreCommand.diamondFree);
			Assert.Same(handler, called);
			Assert.True(called.isSucceed);
		}
	}
}
