/*
 * Keeps seven ingame atlas references on a component whose object is kept across scene loads.
 */
using UnityEngine;

namespace Quaretra
{
	public class IngameLoadingAsyncResources : MonoBehaviour
	{
		public UIAtlas IngameAtlas1;
		public UIAtlas IngameAtlas2;
		public UIAtlas IngameAtlas3;
		public UIAtlas IngameAtlas4;
		public UIAtlas IngameAtlas5;
		public UIAtlas IngameAtlas6;
		public UIAtlas IngameAtlas7;

		void Awake()
		{
			GameObject.DontDestroyOnLoad(this);
		}
	}
}
