// Stand-in for the native in-app purchase bridge SSIAPCS (the store plug-in that src/SSP.cs drives). No store is
// reachable here: IsAvailable is always false, so SSP answers "unavailable" before any read or purchase flow starts
// and nothing is ever paid. The flow members below exist because SSP calls them; their states are SSP.cs's:
// 0 idle (IsDone); 102 products read; 222 cancelled; 304 no unfinished paid purchase.
public static class SSIAPCS
{
	public static bool IsOpened { get; private set; }
	public static bool IsAvailable { get { return false; } }
	public static int State { get; private set; }
	public static int SubState { get; private set; }
	public static int LastError { get; private set; }
	public static bool IsDone { get { return State == 0; } }
	public static bool IsReadedProductInfos { get; private set; }
	public static string StoreAuthToken { get; set; }
	public static string SkuFromIncompletePurchase { get; }
	public static string TransactionId { get; }
	public static string PurchaseData { get; }
	public static string DataSignature { get; }
	public static byte[] Receipt { get; }

	public static void Open(bool debug)
	{
		IsOpened = true;
	}

	public static void Close()
	{
		IsOpened = false;
		State = SubState = 0;
	}

	public static void ClearState() { State = SubState = 0; }
	public static void ClearLastError() { LastError = 0; }

	/// <summary>The store has no product to tell of, so the read ends at once with no prices.</summary>
	public static void ReadProductInfos(string[] skus) { State = 102; }
	public static void CancelReadProductInfos() { }
	public static void FinishReadProductInfos()
	{
		IsReadedProductInfos = State == 102;
		State = 0;
	}

	public static string GetPriceCurrencyString(string sku) { return null; }
	public static double GetPriceAmount(string sku) { return 0; }
	public static double GetPriceAmountAdvanced(string sku, int digits, int mode) { return 0; }
	public static string GetPriceAmountLocalizedString(string sku) { return null; }
	public static string GetPriceSymbol(string sku) { return null; }
	public static string GetPriceSymbolWithoutCurrencyCode(string sku) { return null; }
	public static string GetSkuDetail(string sku) { return null; }

	public static void StartPurchaseFlow(string sku) { State = 222; }
	public static void StartIncompletePurchaseFlow() { State = 304; }

	/// <summary>Ends the flow (there is never a paid purchase to consume).</summary>
	public static void FinishPurchase() { State = SubState = 0; }

	/// <summary>Ends the flow without consuming the purchase.</summary>
	public static void ForceClearPurchase() { State = SubState = 0; }
}
