// Stand-in for the native in-app purchase bridge SSIAPCS (the store plug-in that src/SSP.cs drives). No store is
// reachable here: billing is unavailable and no purchase is ever paid, unless a test calls TestSetPaid, which makes
// the store available and the next purchase paid. Nothing in src or host may call TestSetPaid.
// States as SSP.cs reads them: 0 idle (IsDone); 102 products read; 202 paid, 222 cancelled; 302 an unfinished paid
// purchase found, 304 none found.
using System.Text;

public static class SSIAPCS
{
	static bool available;
	static bool paidNext;
	static string nextTransactionId;
	static byte[] nextReceipt;
	/// <summary>A paid purchase that was not finished (consumed) yet; it comes back as incomplete.</summary>
	static string unfinishedSku;

	public static bool IsOpened { get; private set; }
	public static bool IsAvailable { get { return IsOpened && available; } }
	public static int State { get; private set; }
	public static int SubState { get; private set; }
	public static int LastError { get; private set; }
	public static bool IsDone { get { return State == 0; } }
	public static bool IsReadedProductInfos { get; private set; }
	public static string StoreAuthToken { get; set; }
	public static string SkuFromIncompletePurchase { get; private set; }
	public static string TransactionId { get; private set; }
	public static string PurchaseData { get; private set; }
	public static string DataSignature { get; private set; }
	public static byte[] Receipt { get; private set; }

	/// <summary>For tests only: the store becomes available and its next purchase is paid with this receipt, until
	/// the store is closed.</summary>
	public static void TestSetPaid(string transactionId, byte[] receipt)
	{
		available = true;
		paidNext = true;
		nextTransactionId = transactionId;
		nextReceipt = receipt;
	}

	public static void Open(bool debug)
	{
		IsOpened = true;
	}

	public static void Close()
	{
		IsOpened = available = paidNext = false;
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

	public static void StartPurchaseFlow(string sku)
	{
		if (!paidNext) {
			State = 222;
			return;
		}
		paidNext = false;
		unfinishedSku = sku;
		TransactionId = nextTransactionId;
		Receipt = nextReceipt;
		PurchaseData = nextReceipt == null ? null : Encoding.UTF8.GetString(nextReceipt);
		DataSignature = string.Empty;
		State = 202;
	}

	public static void StartIncompletePurchaseFlow()
	{
		SkuFromIncompletePurchase = unfinishedSku;
		State = unfinishedSku == null ? 304 : 302;
	}

	/// <summary>Ends the flow and consumes a paid purchase.</summary>
	public static void FinishPurchase()
	{
		if (State == 202 || State == 302) {
			unfinishedSku = null;
			TransactionId = PurchaseData = DataSignature = null;
			Receipt = null;
		}
		State = SubState = 0;
	}

	/// <summary>Ends the flow without consuming the purchase.</summary>
	public static void ForceClearPurchase() { State = SubState = 0; }
}
