/*
 * Tracks one artist's card book progress: Value counts owned cards and ValueMax counts total
 * slots, and both are raised from the artist level. The getters fall back to short.MinValue, an
 * empty string or null paths when Data is null.
 */
#pragma warning disable 0168
#pragma warning disable 1591

using static Ext.Unity3D.Cdn.WWWFile;

namespace Quaretra {
	public class CardBookChart {
		
		public CardBookChart( ArtistDataWrapper.Data data ) {
			
			Data = data;
			Value = 0;
			ValueMax = 0;
		}
		
		public ArtistDataWrapper.Data Data { get; private set; }
		
		// 보유 카드 개수
		public int Value { get; set; }
		// 아티스트 카드 총 개수
		public int ValueMax { get; set; }
		
		public bool IsValid { get { return Data != null; } }
		public short Code { get { return IsValid ? Data.Code : short.MinValue; } }
		public string Name { get { return IsValid ? Data.Name : string.Empty; } }
		public DownloadPath PhotoPath { get { return IsValid ? Data.CardBookPhotoPath : null; } }
		public DownloadPath NamePath { get { return IsValid ? Data.CardBookNamePath : null; } }
		
		/// <summary>
		/// True only when the card's artist code equals this chart's Code. A null card gives false.
		/// </summary>
		public bool IsFocused( Card card ) {
			if ( card == null ) return false;
			return card.Data.ArtistCode == Code;
		}
		
		/// <summary>
		/// Adds the photo and name paths under key. Both paths are null when Data is null.
		/// </summary>
		public void Preload ( string key ) {
			PreloadControl.AddDownloadPath( key, PhotoPath );
			PreloadControl.AddDownloadPath( key, NamePath );
		}
	}
}
