using UnityEngine;

namespace Quaretra
{
	/// <summary>
	/// The device folders the game writes to: documents (kept data) and temp (cache).
	/// </summary>
	public static class UnityPath
	{
		public static string DocumentPath { get { return Application.persistentDataPath; } }
		public static string TempPath { get { return Application.temporaryCachePath; } }
	}
}
