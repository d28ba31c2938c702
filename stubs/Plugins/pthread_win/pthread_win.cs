// Stand-in for the pthread_win native library (POSIX threads on Windows): .NET threads need no setup.
public static class pthread_win
{
	public static void Setup()
	{
	}
}
