/*
 * Wraps a server CardEntity together with the static card definition found by its card code, and
 * the balance and grade table rows found by grade and level. Most properties read the entity
 * directly. IsEquip and IsLock write through to the entity, so changes land on the shared entity
 * object. The file also has helpers that queue image preloads, turn recent rewards into new cards,
 * and collect object IDs from a card list.
 */
using System.Collections.Generic;

using UnityEngine;

using Ext.Unity3D.Cdn;

using Quaretra.Network.Model.Entity;

namespace Quaretra
{
	public class Card
	{
		/// <summary>
		/// This is the balance row for the card's current grade and level, and SetAccount replaces
		/// it.
		/// </summary>
		public CardBalanceDataWrapper.Data BalanceData;

		private CardGradeDataWrapper.Data gradeData;

		public Card(CardEntity account)
		{
			// SetAccount must run first, since the next line reads Entity.
			SetAccount(account);
			Data = CardDataWrapper.GetData(Entity.card);
			IsNew = false;
		}

		public CardEntity Entity
		{
			get;
			private set;
		}

		public CardDataWrapper.Data Data
		{
			get;
			private set;
		}

		public long ObjectId
		{
			get { return Entity.objectId; }
		}

		public short Code
		{
			get { return Entity.card; }
		}

		public CardGrade Grade
		{
			get { return Entity.grade; }
		}

		public int Level
		{
			get { return Entity.level; }
		}

		public int MaxLevel
		{
			get { return gradeData.MaxLevel; }
		}

		public int AccrueExp
		{
			get { return Entity.exp; }
		}

		public int Exp
		{
			// Experience within the current level is total accrued experience minus the accrued
			// amount in the balance row. For example, 1500 − 1200 = 300.
			get { return AccrueExp - BalanceData.CardAccrueExp; }
		}

		public int Score
		{
			get { return Entity.score; }
		}

		public int Energy
		{
			get { return Entity.energy; }
		}

		public bool IsEquip
		{
			get { return Entity.isEquip; }
			set { Entity.isEquip = value; }
		}

		public bool IsLock
		{
			get { return Entity.isLock; }
			set { Entity.isLock = value; }
		}

		public bool IsMaterial
		{
			get;
			set;
		}

		public bool IsNew
		{
			get;
			set;
		}

		public bool IsAnimation
		{
			// This relies on enum ordering, so it is true for R and every grade declared after it.
			get { return CardGrade.R <= Grade; }
		}

		public bool IsSign
		{
			// Prism cards count as sign cards too.
			get { return Data.Type == CardType.Sign || Data.Type == CardType.Prism; }
		}

		public bool IsPrism
		{
			get { return Data.Type == CardType.Prism; }
		}

		public int StatSummary
		{
			get { return Score + Energy; }
		}

		public string ThemeName
		{
			get { return Data.ThemeData.Name; }
		}

		public string ArtistName
		{
			get { return Data.ArtistData.Name; }
		}

		public System.DateTime AlbumReleaseTime
		{
			get { return Data.AlbumData.ReleaseTime; }
		}

		public string AlbumName
		{
			get { return Data.AlbumData.Name; }
		}

		public double GradeValue
		{
			get { return null != gradeData ? gradeData.GradeValue : 0.0; }
		}

		public int UpgradePrice
		{
			get { return null != gradeData ? gradeData.UpgradePrice : 0; }
		}

		public bool IsMaxLevel
		{
			get { return null != gradeData ? gradeData.MaxLevel <= Level : false; }
		}

		public int MaxExp
		{
			get { return null != BalanceData ? BalanceData.CardExp : 0; }
		}

		public int MaterialExp
		{
			get { return null != BalanceData ? BalanceData.MaterialExp : 0; }
		}

		public int MaterialPrice 
		{ 
			get { return null != BalanceData ? BalanceData.MaterialPrice : 0; }
		}

		public int SellPrice 
		{ 
			get { return null != BalanceData ? BalanceData.SellPrice : 0; } 
		}

		public WWWFile.DownloadPath SignImageSmallPath
		{
			get { return IsSign ? Data.ArtistData.SignImageSmallPath : null; }
		}
            
		public WWWFile.DownloadPath SignImageLargePath
		{
			get { return IsSign ? Data.ArtistData.SignImageLargePath : null; }
		}

		/// <summary>
		/// Calling this again with an updated entity refreshes both table rows for the new grade
		/// and level.
		/// </summary>
		public void SetAccount(CardEntity account)
		{
			Entity = account;
			BalanceData = CardBalanceDataWrapper.GetData(Grade, Level);
			gradeData = CardGradeDataWrapper.GetData(Grade);
        }

		public bool IsFavorite(Card card)
		{
			// Identity is decided by ObjectId alone.
			if (null != card && ObjectId == card.ObjectId)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// isLarge selects the large or small set of the card image, the artist sign image and the
		/// theme frame. The frame image is chosen by card grade and added only when the theme type
		/// has one.
		/// </summary>
		public void Preload(string key, bool isLarge)
		{
			if (isLarge)
			{
				PreloadControl.AddDownloadPath(key, Data.LargeImagePath);
				PreloadControl.AddDownloadPath(key, Data.ArtistData.SignImageLargePath);

				ThemeTypeDataWrapper.Data themeTypeData = Data.ThemeTypeLargeData;
				if (null != themeTypeData)
				{
					PreloadControl.AddDownloadPath(key, themeTypeData.GetImagePath(Grade));
				}
			}
			else
			{
				PreloadControl.AddDownloadPath(key, Data.SmallImagePath);
				PreloadControl.AddDownloadPath(key, Data.ArtistData.SignImageSmallPath);

				ThemeTypeDataWrapper.Data themeTypeData = Data.ThemeTypeSmallData;
				if (null != themeTypeData)
				{
					PreloadControl.AddDownloadPath(key, themeTypeData.GetImagePath(Grade));
				}
			}
        }

		/// <summary>
		/// Every converted card is marked IsNew. A null result from ToCard gives an empty list.
		/// </summary>
		public static List<Card> ConvertCardList(RecentProvide provide)
		{
			List<Card> list = new List<Card>();
			List<CardEntity> recent = provide.ToCard();
			if (null != recent)
			{
				for (int i = 0; i < recent.Count; ++i)
				{
					CardEntity entity = recent[i];
					Card card = new Card(entity);
					if (null != card)
					{
						card.IsNew = true;
						list.Add(card);
					}
				}
			}
			return list;
		}


		/// <summary>
		/// 두 카드가 같은 카드인지 검증
		/// </summary>
		public bool IsSameCard(Card card)
		{
			if (null == card)
			{
				return false;
			}
			
			if (card.Data.ThemeCode != Data.ThemeCode)
			{
				return false;
			}
			
			if (card.Data.ArtistCode != Data.ArtistCode)
			{
				return false;
			}
			
			return true;
		}
	}//!-- class Card

	public static class CardExtension
	{
		public static List<long> GetObjectIdList(this IList<Card> cardList)
		{
			// A null or empty input returns null rather than an empty list, and null entries are
			// skipped.
			if (null == cardList || 0 >= cardList.Count)
			{
				return null;
			}

			List<long> list = new List<long>();
			foreach (Card card in cardList)
			{
				if (null != card)
				{
					list.Add(card.ObjectId);
				}
			}
			return list;
		}
	}
}
