/*
 * Builds the card collection book from a JSON token holding heart points, the current reward code
 * and registered cards. Construction order matters. One chart is created per displayed artist,
 * then albums and slots for every card definition, linked to their artist charts, then the
 * registered slots from JSON. Cards added later register slots and add any hearts they return.
 * Rewards advance when hearts reach the current reward's HeartValue, and NextData moves to the
 * next code. Lookups walk album, theme, artist, slot list by card type, then slot by grade.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json.Linq;

namespace Quaretra
{
	public class CardBook
	{
		public CardBook(JToken token)
		{
			int albumPoint = token["albumPoint"].Value<int>();
			short rewardCode = token["rewardCode"].Value<short>();
			JArray cards = token["card"].ToObject<JArray>();

			Heart = albumPoint;
			Data = CardBookRewardDataWrapper.GetData(rewardCode);

			// Charts must exist before CreateAlbum links slots to them, and albums must exist
			// before registered slots can be placed.
			CreateChart();
			CreateAlbum();
			AddSlot(cards);
		}

		public CardBookRewardDataWrapper.Data Data
		{
			get;
			private set;
		}

		public List<CardBookChart> ChartList
		{
			get;
			private set;
		}

		public List<CardBookAlbum> AlbumList
		{
			get;
			private set;
		}

		public int Heart
		{
			get;
			private set;
		}

		public bool IsNext
		{
			// Data becomes null when no further reward code exists, which ends the reward chain.
			get { return null != Data; }
		}

		public short RewardCode
		{
			get { return IsNext ? Data.Code : short.MinValue; }
		}

		public bool IsReceive
		{
			// For example, Heart 120 against a HeartValue of 100 is receivable. This is always
			// false once no reward remains.
			get { return IsNext ? Heart >= Data.HeartValue : false; }
		}

		public long HeartTargetValue
		{
			get { return IsNext ? Data.HeartValue : long.MinValue; }
		}

		public int GetCardCount()
		{
			int number = 0;

			// Each chart's Value is summed, skipping null charts.
			for (int i = 0; i < ChartList.Count; ++i)
			{
				CardBookChart chart = ChartList[i];
				if (null == chart)
				{
					continue;
				}

				number += chart.Value;
			}

			return number;
		}

		public int GetCardMaxCount()
		{
			int number = 0;

			for (int i = 0; i < ChartList.Count; ++i)
			{
				CardBookChart chart = ChartList[i];
				if (null == chart)
				{
					continue;
				}
				
				number += chart.ValueMax;
			}
			
			return number;
		}

		public CardBookAlbum GetAlbum(short code)
		{
			if (null != AlbumList)
			{
				for (int i = 0; i < AlbumList.Count; ++i)
				{
					CardBookAlbum album = AlbumList[i];
					if (null == album)
					{
						continue;
					}

					if (album.Data.Code == code)
					{
						return album;
					}
				}
			}

			return null;
		}

		public bool IsContains(Card card)
		{
			// A null card, or any missing album, theme, artist or slot along the path, returns
			// true, so an unresolvable card reads as already registered.
			if (null == card)
			{
				return true;
			}

			int index = -1;
			// Slot position comes from grade: R=0, S=1, A=2, B=3, C=4.
			switch (card.Grade)
			{
			case CardGrade.R:
				index = 0;
				break;
			case CardGrade.S:
				index = 1;
				break;
			case CardGrade.A:
				index = 2;
				break;
			case CardGrade.B:
				index = 3;
				break;
			case CardGrade.C:
				index = 4;
				break;
			}

			CardBookAlbum album = GetAlbum(card.Data.AlbumCode);
			if (null == album)
			{
				return true;
			}

			CardBookTheme theme = album.GetTheme(card.Data.ThemeCode);
			if (null == theme)
			{
				return true;
			}

			CardBookArtist artist = theme.GetArtist(card.Data.ArtistCode);
			if (null == artist)
			{
				return true;
			}

			List<CardBookSlot> slotList = artist.GetSlotList(card.Data.Type);
			if (null == slotList)
			{
				return true;
			}

			CardBookSlot slot = slotList[index];
			if (null == slot)
			{
				return true;
			}

			return slot.IsRegistered;
		}

		public bool IsFirstGet(Card card)
		{
			// This walks the same path as IsContains but reports the slot's IsNew flag, with the
			// same true fallbacks.
			if (null == card)
			{
				return true;
			}

			int index = -1;
			switch (card.Grade)
			{
			case CardGrade.R:
				index = 0;
				break;
			case CardGrade.S:
				index = 1;
				break;
			case CardGrade.A:
				index = 2;
				break;
			case CardGrade.B:
				index = 3;
				break;
			case CardGrade.C:
				index = 4;
				break;
			}

			CardBookAlbum album = GetAlbum(card.Data.AlbumCode);
			if (null == album)
			{
				return true;
			}
			
			CardBookTheme theme = album.GetTheme(card.Data.ThemeCode);
			if (null == theme)
			{
				return true;
			}
			
			CardBookArtist artist = theme.GetArtist(card.Data.ArtistCode);
			if (null == artist)
			{
				return true;
			}
			
			List<CardBookSlot> slotList = artist.GetSlotList(card.Data.Type);
			if (null == slotList)
			{
				return true;
			}
			
			CardBookSlot slot = slotList[index];
			if (null == slot)
			{
				return true;
			}

			return slot.IsNew;
		}

		public void AddSlot(List<Card> list)
		{
			if (null == list || 0 >= list.Count)
			{
				return;
			}

			for (int i = 0; i < list.Count; ++i)
			{
				Card card = list[i];
				if (null == card)
				{
					continue;
				}

				AddSlot(card);
			}
		}

		public void AddSlot(Card card)
		{
			if (null == card)
			{
				return;
			}

			// Hearts are added only when registering the slot returns a positive amount.
			int heart = AddSlot(new CardBookSlot(card.Data, card.Grade, true));
			if (0 < heart)
			{
				Heart += heart;
			}
		}

		public void NextData()
		{
			// Reward codes are stepped through consecutively. If code + 1 has no data, Data
			// becomes null and IsNext turns false.
			Data = CardBookRewardDataWrapper.GetData((short)(RewardCode + 1));
		}

		public void SaveSync(List<string> array)
		{
			for (int i = 0; i < AlbumList.Count; ++i)
			{
				CardBookAlbum album = AlbumList[i];
				if (null == album)
				{
					continue;
				}

				album.SaveSync(array);
			}
		}
		
		public void LoadSync(List<string> array, System.Action<bool> callback)
		{
			// The same callback is passed to every album.
			for (int i = 0; i < AlbumList.Count; ++i)
			{
				CardBookAlbum album = AlbumList[i];
				if (null == album)
				{
					continue;
				}
				
				album.LoadSync(array, callback);
			}
		}

		public void Preload(string key, bool isContainChildren)
		{
			for (int i = 0; i < ChartList.Count; ++i)
			{
				CardBookChart chart = ChartList[i];
				if (null == chart)
				{
					continue;
				}
				chart.Preload(key);
			}

			for (int i = 0; i < AlbumList.Count; ++i)
			{
				CardBookAlbum album = AlbumList[i];
				if (null == album)
				{
					continue;
				}

				if (isContainChildren)
				{
					// An album's own contents are preloaded only when isContainChildren is set,
					// but its large image is always queued.
					album.Preload(key);
				}
				PreloadControl.AddDownloadPath(key, album.Data.ImageLargePath);
			}
		}

		public void HideNew()
		{
			for (int i = 0; i < AlbumList.Count; ++i)
			{
				CardBookAlbum album = AlbumList[i];
				if (null == album)
				{
					continue;
				}

				album.HideNew();
			}
		}

		public bool IsNew()
		{
			for (int i = 0; i < AlbumList.Count; ++i)
			{
				CardBookAlbum album = AlbumList[i];
				if (null == album)
				{
					continue;
				}

				if (album.IsNew())
				{
					return true;
				}
			}
			return false;
		}

		private void CreateChart()
		{
			if (null == ChartList)
			{
				ChartList = new List<CardBookChart>();
			}
			// A rebuild clears the existing charts instead of appending to them.
			ChartList.Clear();

			for (int i = 0; i < ArtistDataWrapper.DisplayList.Count; ++i)
			{
				ArtistDataWrapper.Data artist = ArtistDataWrapper.DisplayList[i];
				if (null == artist)
				{
					continue;
				}
				ChartList.Add(new CardBookChart(artist));
			}
		}

		private void CreateAlbum()
		{
			AlbumList = new List<CardBookAlbum>();
			
			// An album is created the first time one of its cards appears. Its chart is null when
			// the artist is not in the display list.
			foreach (KeyValuePair<short, CardDataWrapper.Data> pair in CardDataWrapper.Map)
			{
				CardDataWrapper.Data data = pair.Value;
				if (null == data)
				{
					continue;
				}

				CardBookChart chart = GetChart(data.ArtistCode);
				CardBookAlbum album = GetAlbum(data.AlbumCode);
				if (null == album)
				{
					album = new CardBookAlbum(data.AlbumData);
					AlbumList.Add(album);
				}

				album.CreateSlot(data, chart);
			}

			Sort();
		}

		private CardBookChart GetChart(short code)
		{
			if (null != ChartList)
			{
				for (int i = 0; i < ChartList.Count; ++i)
				{
					CardBookChart chart = ChartList[i];
					if (null == chart)
					{
						continue;
					}

					if (chart.Code == code)
					{
						return chart;
					}
				}
			}
			return null;
		}

		private void Sort()
		{
			if (null == AlbumList || 0 >= AlbumList.Count)
			{
				return;
			}

			// Albums are ordered by ascending Data.Index, then each album sorts its own contents.
			AlbumList.Sort((l, r) => 
			{
				if (l.Data.Index < r.Data.Index)
				{
					return -1;
				}
				else if (l.Data.Index > r.Data.Index)
				{
					return 1;
				}
				return 0;
			});

			for (int i = 0; i < AlbumList.Count; ++i)
			{
				CardBookAlbum album = AlbumList[i];
				if (null == album)
				{
					continue;
				}

				album.Sort();
			}
		}

		private void AddSlot(JArray jArray)
		{
			for (var token = jArray.First; null != token; token = token.Next)
			{
				// The hearts returned here are discarded, so Heart keeps the server's albumPoint
				// value.
				AddSlot(new CardBookSlot(token));
			}
		}

		private int AddSlot(CardBookSlot slot)
		{
			if (null == slot)
			{
				return 0;
			}

			// This returns 0 hearts when the artist has no chart or the album is unknown.
			CardBookChart chart = GetChart(slot.Data.ArtistCode);
			if (null == chart)
			{
				return 0;
			}

			CardBookAlbum album = GetAlbum(slot.Data.AlbumCode);
			if (null == album)
			{
				return 0;
			}

			return album.AddSlot(chart, slot);
		}
	}
}
