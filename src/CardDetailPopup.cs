/*
 * OnBuild reads the Param handed to the popup and fills the title texts, the large card and
 * ability views, and a table of profile rows. The headers and values arrays are paired slot by
 * slot.
 */
using System;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Card detail: the large card, its ability and the artist's profile and album.
	/// </summary>
	public class CardDetailPopup : Popup
	{
		public class Param : Popup.Param
		{
			public string artistName;
			public string themeName;
			public string level;
			public CardLargeView.Param cardParam;
			public CardAbilityView.Param abilityParam;
			public string realNameHeader;
			public string realName;
			public string birthdayHeader;
			public DateTime birthday;
			public string bloodTypeHeader;
			public string bloodType;
			public string heightHeader;
			public string height;
			public string weightHeader;
			public string weight;
			public string albumNameHeader;
			public string albumName;
			public string albumReleaseHeader;
			public DateTime albumRelease;
		}
		#region EDITOR
		[SerializeField] Text artistName;
		[SerializeField] Text themeName;
		[SerializeField] Text level;
		[SerializeField] CardLargeView card;
		[SerializeField] CardAbilityView ability;
		[SerializeField] Text[] headers;
		[SerializeField] Text[] values;
		[SerializeField] string dateFormat = "yyyy.MM.dd";
		#endregion

		protected override void OnBuild()
		{
			base.OnBuild();

			// paramBuffer must hold a CardDetailPopup.Param, or the cast throws.
			var p = (Param)paramBuffer;
			artistName.text = p.artistName;
			themeName.text = p.themeName;
			level.text = p.level;
			card.Refresh(p.cardParam);
			ability.Refresh(p.abilityParam);
			// The rows in order: real name, birthday, blood type, height, weight, album, release.
			var h = new string[] { p.realNameHeader, p.birthdayHeader, p.bloodTypeHeader, p.heightHeader, p.weightHeader, p.albumNameHeader, p.albumReleaseHeader };
			// Both dates are formatted with the serialized dateFormat. The other values are shown
			// as given.
			var v = new string[] { p.realName, p.birthday.ToString(dateFormat), p.bloodType, p.height, p.weight, p.albumName, p.albumRelease.ToString(dateFormat) };
			// The loop stops at the shorter of headers and the seven rows. With five header slots,
			// the album and release rows are dropped, and extra slots beyond seven are left
			// untouched. values is indexed alongside headers and must be at least as long.
			for (int i = 0; i < headers.Length && i < h.Length; ++i)
			{
				headers[i].text = h[i];
				values[i].text = v[i];
			}
		}
	}
}
