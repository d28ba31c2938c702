/*
 * Supplies an empty string as the Fyber user id, the only callback this subclass overrides.
 */
using UnityEngine;
using TapjoyUnity;

namespace TapjoyUnity
{
	//============================================
	/// <summary>
	/// Tapjoy callbacks sample.
	/// </summary>
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
		public override string GetFyberUserId()
		{
			return string.Empty;
		}
	}
}
