/*
 * Holds the equipped cards of one album in slots indexed by artist index, and derives the album's
 * grade, dominant theme level and bonus from them. SetupCards fills the slots from a card map, and
 * EquipCard and UnequipCard change one slot. Each of these updates the cards' IsEquip flags and
 * reruns BonusCheck. BonusCheck averages card grade values when every slot is filled and picks the
 * theme with the most cards. It scales that count into a theme level, then takes the bonus for the
 * grade and level from InventoryControl.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Ext.Event;

namespace Quaretra
{
	public class Album
	{
		/// <summary>
		/// These defaults stand when the map holds no equipped card of this album, because
		/// BonusCheck then never runs.
		/// </summary>
		public Album(AlbumDataWrapper.Data data, Dictionary<long, Card> map)
		{
			Data = data;
			Grade = CardGrade.N;
			ThemeData = null;
			ThemeLevel = 0;
			Bonus = 0;

			SetupCards(map);

			DisplayIndex = -1;
		}

		public AlbumDataWrapper.Data Data
		{
			get;
			private set;
		}

		public List<ArtistDataWrapper.Data> Artists
		{
			// This is a shared static list, the same for every album.
			get { return ArtistDataWrapper.DisplayList; }
		}

		public List<Card> Cards
		{
			get;
			private set;
		}

		public int DisplayIndex
		{
			get;
			set;
		}

		public CardGrade Grade
		{
			get;
			private set;
		}

		public ThemeDataWrapper.Data ThemeData
		{
			get;
			private set;
		}

		public int ThemeLevel
		{
			get;
			private set;
		}

		public int Bonus
		{
			get;
			private set;
		}
			
		public void SetupCards(Dictionary<long, Card> map)
		{
			// The list is filled with MemberCount nulls so that slots can be assigned directly by
			// artist index.
			Cards = new List<Card>();
			for (int i = 0; i < Data.MemberCount; ++i)
			{
				Cards.Add(null);
			}

			foreach (KeyValuePair<long, Card> pair in map)
			{
				Card card = pair.Value;
				if (null == card)
				{
					continue;
				}

				AlbumDataWrapper.Data data = card.Data.AlbumData;
				// A later equipped card with the same artist index overwrites an earlier one.
				// BonusCheck reruns over all slots after each card, so only the last run's theme
				// preference remains.
				if (data.Code == Data.Code && card.IsEquip)
				{
					Cards[card.Data.ArtistData.Index] = card;
					BonusCheck(card.Data.ThemeCode);
				}
			}
		}

		/// <summary>
		/// An album is displayed if now falls in its display term, or, when the IsExistCard switch
		/// is on, if the player owns any card of this album.
		/// </summary>
		public bool IsDisplayed(DateTime now, Dictionary<long, Card> map)
		{
			bool isValue = Data.DisplayTerm.Contains(now);
			bool isCheck = AlbumDataWrapper.IsExistCard ? CheckExistCard(map) : false;
			return isValue || isCheck;
		}

		public void EquipCard(Card card)
		{
			if (null != card)
			{
				int index = card.Data.ArtistData.Index;
				// Equipping into an occupied slot first clears the previous occupant's IsEquip
				// flag.
				if (null != Cards[index])
				{
					Cards[index].IsEquip = false;
				}

				Cards[index] = card;
				Cards[index].IsEquip = true;
				BonusCheck(card.Data.ThemeCode);

				// 교체 버튼에서 장착 UI를 갱신하지 못하는 문제가 발생하여
				// 교체 시에 관련 UI를 갱신할 수 있는 Notify 함수를 추가
				BroadcastTunnel<string, object[]>.Notify("com.quaretra.inventory.card.equip");
			}
		}

		public void UnequipCard(Card card)
		{
			if (null != card)
			{
				// The slot is chosen by the card's artist index alone, and whichever card
				// currently occupies it is the one unequipped.
				int index = card.Data.ArtistData.Index;
				if (null != Cards[index])
				{
					Cards[index].IsEquip = false;
					Cards[index] = null;
					BonusCheck(card.Data.ThemeCode);

                    // 카드 합성에서 장착된 카드가 Material로 등록된 문제점
                    // 그 해결 방법은 Material에 unequip 처리까지 해버리는 것.
                    BroadcastTunnel<string, object[]>.Notify("com.quaretra.inventory.card.unequip");
				}
			}
		}

		public void BonusCheck(short code)
		{
			// BonusCheck recomputes Grade, ThemeData, ThemeLevel and Bonus from the current slots.
			// The code argument is the theme that wins a tie for the most cards.
			Dictionary<short, int> countMap = new Dictionary<short, int>();

			bool isValid = true;
			int sameThemeCount = 0;
			double score = 0.0;

			for (int i = 0; i < Cards.Count; ++i)
			{
				Card card = Cards[i];
				if (null == card)
				{
					// A single empty slot keeps the grade at N, but themes are still counted for
					// the filled slots.
					isValid = false;
					continue;
				}

				score += card.GradeValue;

				if (countMap.ContainsKey(card.Data.ThemeCode))
				{
					countMap[card.Data.ThemeCode] += 1;
				}
				else
				{
					countMap.Add(card.Data.ThemeCode, 1);
				}

				if (code == card.Data.ThemeCode)
				{
					sameThemeCount += 1;
				}
			}

			if (isValid)
			{
				// For example, four members with grade values 3, 3, 2 and 2 average 2.5, and a
				// null lookup result falls back to N.
				score = score / Data.MemberCount;
				CardGradeDataWrapper.Data data = CardGradeDataWrapper.IsContain(score);
				if (data != null)
				{
					Grade = (CardGrade)data.Code;
				}
				else
				{
					Grade = CardGrade.N;
				}
			}
			else
			{
				Grade = CardGrade.N;
			}

			List<KeyValuePair<short, int>> list = new List<KeyValuePair<short, int>>(countMap);
			// The themes are sorted by card count, descending. List.Sort is not stable, so the
			// order among equal counts is not fixed.
			list.Sort((l, r) =>
			{
				if (l.Value < r.Value)
				{
					return 1;
				}
				else if (l.Value > r.Value)
				{
					return -1;
				}

				return 0;
			});

			short themeCode = -1;
			int themeValue = 0;

			if (0 < list.Count)
			{
				themeCode = list[0].Key;
				themeValue = list[0].Value;

				// sameThemeCount is one of the counted values, so it can never exceed the top
				// count. This branch therefore only fires on a tie, and the tie goes to the given
				// code.
				if (list[0].Value <= sameThemeCount)
				{
					themeCode = code;
					themeValue = sameThemeCount;
				}
			}

			// Theme level is floor(count × MaxThemeLevel / MemberCount). For example, with
			// MaxThemeLevel 3 and 4 members, 3 matching cards give 2.25, which becomes 2. With no
			// cards, themeValue stays 0, so the level is 0 and ThemeData is cleared.
			float themeLevelF = themeValue * ((float)InventoryControl.MaxThemeLevel / Data.MemberCount);
			int themeLevel = (int)Mathf.Floor(themeLevelF);
			ThemeDataWrapper.Data themeData = ThemeDataWrapper.GetData(themeCode);
			if (null != themeData && 0 < themeLevel)
			{
				ThemeData = themeData;
				ThemeLevel = themeLevel;
			}
			else
			{
				ThemeData = null;
				ThemeLevel = 0;
			}

			// Only theme levels 0 to 3 under grades N, C, B, A, S and R set Bonus. Any other
			// combination leaves the previous Bonus unchanged.
			if (Grade == CardGrade.N)
			{
				switch (ThemeLevel)
				{
				case 0:
					Bonus = InventoryControl.AlbumGradeThemeBonusN0;
					break;

				case 1:
					Bonus = InventoryControl.AlbumGradeThemeBonusN1;
					break;

				case 2:
					Bonus = InventoryControl.AlbumGradeThemeBonusN2;
					break;

				case 3:
					Bonus = InventoryControl.AlbumGradeThemeBonusN3;
					break;
				}
			}
			else if (Grade == CardGrade.C)
			{
				switch (ThemeLevel)
				{
				case 0:
					Bonus = InventoryControl.AlbumGradeThemeBonusC0;
					break;

				case 1:
					Bonus = InventoryControl.AlbumGradeThemeBonusC1;
					break;

				case 2:
					Bonus = InventoryControl.AlbumGradeThemeBonusC2;
					break;

				case 3:
					Bonus = InventoryControl.AlbumGradeThemeBonusC3;
					break;
				}
			}
			else if (Grade == CardGrade.B)
			{
				switch (ThemeLevel)
				{
				case 0:
					Bonus = InventoryControl.AlbumGradeThemeBonusB0;
					break;

				case 1:
					Bonus = InventoryControl.AlbumGradeThemeBonusB1;
					break;

				case 2:
					Bonus = InventoryControl.AlbumGradeThemeBonusB2;
					break;

				case 3:
					Bonus = InventoryControl.AlbumGradeThemeBonusB3;
					break;
				}
			}
			else if (Grade == CardGrade.A)
			{
				switch (ThemeLevel)
				{
				case 0:
					Bonus = InventoryControl.AlbumGradeThemeBonusA0;
					break;

				case 1:
					Bonus = InventoryControl.AlbumGradeThemeBonusA1;
					break;

				case 2:
					Bonus = InventoryControl.AlbumGradeThemeBonusA2;
					break;

				case 3:
					Bonus = InventoryControl.AlbumGradeThemeBonusA3;
					break;
				}
			}
			else if (Grade == CardGrade.S)
			{
				switch (ThemeLevel)
				{
				case 0:
					Bonus = InventoryControl.AlbumGradeThemeBonusS0;
					break;

				case 1:
					Bonus = InventoryControl.AlbumGradeThemeBonusS1;
					break;

				case 2:
					Bonus = InventoryControl.AlbumGradeThemeBonusS2;
					break;

				case 3:
					Bonus = InventoryControl.AlbumGradeThemeBonusS3;
					break;
				}
			}
			else if (Grade == CardGrade.R)
			{
				switch (ThemeLevel)
				{
				case 0:
					Bonus = InventoryControl.AlbumGradeThemeBonusR0;
					break;

				case 1:
					Bonus = InventoryControl.AlbumGradeThemeBonusR1;
					break;

				case 2:
					Bonus = InventoryControl.AlbumGradeThemeBonusR2;
					break;

				case 3:
					Bonus = InventoryControl.AlbumGradeThemeBonusR3;
					break;
				}
			}
		}

		public void Preload(string key)
		{
			// Only equipped cards are preloaded, always with small images.
			for (int i = 0; i < Cards.Count; ++i)
			{
				Card card = Cards[i];
				if (null == card)
				{
					continue;
				}

				card.Preload(key, false);
			}
		}

		private bool CheckExistCard(Dictionary<long, Card> map)
		{
			// Any owned card of this album counts, whether or not it is equipped.
			foreach (Card card in map.Values)
			{
				CardDataWrapper.Data data = card.Data;
				if (Data.Code == data.AlbumData.Code)
				{
					return true;
				}
			}

			return false;
		}
	}
}
