/*
 * Holds the top level of a card book. An album owns themes, which are created on demand as card
 * data is fed through CreateSlot, and each theme owns artists that own the grade slots. Every
 * other method walks the theme list, skips null entries and forwards to the theme method of the
 * same name, so totals, new flags, saving and preloading all come from the artist level. Sort
 * orders the themes and then each theme's artists by their Data.Index.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using System;
using System.Collections.Generic;

namespace Quaretra {
	
	public class CardBookAlbum {
		
		public CardBookAlbum( AlbumDataWrapper.Data data ) {
			
			Data = data;
			ThemeList = new List<CardBookTheme>();
		}
		
		public AlbumDataWrapper.Data Data { get; private set; }
		public List<CardBookTheme> ThemeList { get; private set; }
		
		/// <summary>
		/// Finds the theme by the card's ThemeCode, adding a new theme built from the card's
		/// ThemeData when none matches, then lets that theme place the card. The chart is passed
		/// down so the artist level can raise ValueMax.
		/// </summary>
		public void CreateSlot( CardDataWrapper.Data data, CardBookChart chart ) {
			
			CardBookTheme theme = GetTheme ( data.ThemeCode );
			if ( theme == null ) {
				theme = new CardBookTheme( data.ThemeData );
				ThemeList.Add( theme );
			}
			theme.CreateSlot( data, chart );
		}
		
		/// <summary>
		/// Linear search that returns the first theme whose Data.Code equals code, or null when
		/// none matches.
		/// </summary>
		public CardBookTheme GetTheme( short code ) {
			if ( ThemeList != null ) {
				for ( int i = 0; i < ThemeList.Count; i++ ) {
					CardBookTheme theme = ThemeList[i];
					if ( theme == null ) continue;
					if ( theme.Data.Code == code ) return theme;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Returns the heart value that the artist level gives for the slot, or 0 when no theme has
		/// the slot's ThemeCode. CreateSlot must already have run for that card, or the slot is
		/// never placed.
		/// </summary>
		public int AddSlot( CardBookChart chart, CardBookSlot slot ) {
			CardBookTheme theme = GetTheme ( slot.Data.ThemeCode );
			if ( theme == null ) return 0;
			return theme.AddSlot( chart, slot );
		}
		
		/// <summary>
		/// The comparison is ascending by Data.Index. Equal indexes return 0, so List.Sort leaves
		/// their relative order unspecified.
		/// </summary>
		public void Sort() {
			if ( ThemeList == null || 0 >= ThemeList.Count ) return;
			
			ThemeList.Sort( delegate( CardBookTheme l, CardBookTheme r ) {
				return l.Data.Index < r.Data.Index ? -1 : l.Data.Index > r.Data.Index ? 1 : 0;
			});
			
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				theme.Sort();
			}
		}
		
		public void SaveSync ( List<string> array ) {
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				theme.SaveSync ( array );
			}
		}
		
		/// <summary>
		/// The callback is not called here but by each artist, so it can fire once per artist
		/// across all themes, each time with that artist's own result.
		/// </summary>
		public void LoadSync ( List<string> array, Action<bool> callback ) {
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				theme.LoadSync ( array, callback );
			}
		}
		
		public void HideNew() {
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				theme.HideNew();
			}
		}
		
		public bool IsNew() {
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				if ( theme.IsNew() ) return true;
			}
			return false;
		}
		
		public void Preload ( string key ) {
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				theme.Preload ( key );
			}
		}
		
		/// <summary>
		/// Sums registered slots across all themes. GetMaxCount below sums every slot, registered
		/// or not, so the two give the owned and total counts.
		/// </summary>
		public int GetCount() {
			int v = 0;
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				v += theme.GetCount();
			}
			return v;
		}
		
		public int GetMaxCount() {
			int v = 0;
			for ( int i = 0; i < ThemeList.Count; i++ ) {
				CardBookTheme theme = ThemeList[i];
				if ( theme == null ) continue;
				v += theme.GetMaxCount();
			}
			return v;
		}
	}
}
