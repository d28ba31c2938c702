// Stand-in for the maker's native helper library SSNative: there is nothing native to set up here.
public static class SSNative
{
	public static void Setup()
	{
	}
}
