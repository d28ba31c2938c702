namespace Quaretra.Network.Protocol
{
	/// <summary>
	/// The server's answer: code 0 or more counts as success (1000 is ResponseCode.OK); result is
	/// left as JSON (JObject, JArray or a plain value) for each command to read; invoke holds the
	/// pushes that go to the invoke listeners.
	/// </summary>
	public class Response
	{
		public int code;
		public object result;
		public Invoke[] invoke;
	}
}
