/*
 * Parses a JSON array into gem Items. Find returns the first item whose slot matches, or null when
 * nothing is parsed. Clear marks every item inactive without removing any.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

namespace Quaretra
{
	public class IngameLoadingGemData
	{
		public Item[]	Items;

		public static IngameLoadingGemData Instance;

		/// <summary>
		/// Items is null when the JSON text is the literal null.
		/// </summary>
		public static IngameLoadingGemData Parse(string jsonString)
		{
			return new IngameLoadingGemData()
			{
				Items = JsonConvert.DeserializeObject<Item[]>(jsonString)
			};
		}

		public void Clear()
		{
			if (Items == null) return;

			for (int i = 0; i < Items.Length; ++i)
			{
				Items[i].isActive = false;
			}
		}

		public Item Find(int slot)
		{
			if (Items == null) return null;

			for (int i = 0; i < Items.Length; ++i)
			{
				if (Items[i].slot == slot) return Items[i];
			}
			return null;
		}

		public class Item
		{
			public Int16	code;
			public int		slot;
			public string	icon;

			public int		iconEffectType;
			public string[]	resource;
			public int[]	animation;

			public bool		isActive;
		}
	}
}
