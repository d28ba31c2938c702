namespace Quaretra
{
	/// <summary>
	/// Result codes the login and account flows hand to their callers. They are compared with the
	/// int the callbacks receive, so each is a server or client code as LoginControl passes it on.
	/// </summary>
	public static class NetworkUtility
	{
		public static class Result
		{
			public const int Success = ResponseCode.OK;
			// An auto login whose saved credentials no longer match (LoginControl turns -3001 into it).
			public const int LoginFailed = ResponseCode.NOT_EXIST_USER;
			public const int UpdateContentsFailed = ResponseCode.REQUIRED_UPDATE_ASSET_DATA;
			// No call in src produces it; it differs from every other code.
			public const int BlackUserFailed = -5003;
			public const int InAppComplete_FailedWriting = ResponseCode.IAP_EXCEPT;
			public const int SnsAccountNotFound = ResponseCode.NOT_CONNECT_PLATFORM;
		}
	}
}
