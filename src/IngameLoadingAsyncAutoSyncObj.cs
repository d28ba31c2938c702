/*
 * Holds an IngameAutoSync reference on an object kept across scene loads.
 */
using UnityEngine;

namespace Quaretra
{
	public class IngameLoadingAsyncAutoSyncObj : MonoBehaviour
	{
		public IngameAutoSync Obj;

		void Awake()
		{
			GameObject.DontDestroyOnLoad(this);
		}
	}
}
