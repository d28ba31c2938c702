namespace Quaretra.Network.Protocol
{
	/// <summary>
	/// One push from the server, handed by name to the listeners registered with
	/// Client.registInvokeListener.
	/// </summary>
	public class Invoke
	{
		public string method;
		public object[] paramz;
	}
}
