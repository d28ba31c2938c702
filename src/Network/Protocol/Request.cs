namespace Quaretra.Network.Protocol
{
	/// <summary>
	/// The body of one API call: the server class, its method and the arguments in order.
	/// </summary>
	public class Request
	{
		public string clazz;
		public string method;
		public object[] paramz;
	}
}
