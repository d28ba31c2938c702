namespace Quaretra
{
	/// <summary>
	/// The languages the built-in data ships in, as the Language values LocaleControl reports.
	/// </summary>
	public static class LanguageControl
	{
		public static class BuiltInType
		{
			public const Language KR = Language.koKR;
		}
	}
}
