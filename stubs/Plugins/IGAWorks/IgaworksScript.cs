// Stand-in for the IGAWorks tracking plug-in (IgaworksScript): calls are accepted and do nothing.
public static class IgaworksScript
{
	public static void InitPlugin(string appKey, string hashKey) { }
	public static void Close() { }
	public static void StartSession() { }
	public static void EndSession() { }
	public static void SetUserID(string userId) { }
	public static void Purchase(string orderId, string productId, string productName, double price, int quantity, string currency, string category) { }
	public static void FirstTimeExperience(string name) { }
	public static void Retention(string name) { }
	public static void SetTargetingData(string userGroup, int userData) { }
}
