/*
 * Resolves localized text by numeric code for the player's language, which is kept in PlayerPrefs
 * and falls back to the build language. Plain lookups read a LocaleData entry from its storage and
 * return the koKR or enUS field. Popup lookups first find a PopupLocaleData entry, then resolve
 * its icon, title, message or button code through the same plain lookup. A failed parse, an
 * unopened storage, a missing code or an unhandled language all give string.Empty. Open and Close
 * only toggle IsOpened.
 */
using Quaretra.Network.Model.Asset;
using Quaretra.Network.Storage;
using UnityEngine;

namespace Quaretra
{
	public static class LocaleControl
	{
		public static bool IsOpened { get; private set; } = false;
		
		public static void Open ()
		{
			// Close only clears the flag, so calling Open twice simply leaves IsOpened true.
			Close();
			
			IsOpened = true;
		}
		
		public static void Close ()
		{
			if (IsOpened == false) return;
			
			IsOpened = false;
		}
		
		public static short LanguageCode
		{
			// The language is stored as an int under "language". Until something is saved, the
			// build language from VersionControl is returned.
			get { return (short)PlayerPrefs.GetInt("language", (short)VersionControl.BuildLanguage); }
			set { PlayerPrefs.SetInt("language", value); }
		}
		
		// 로컬라이징 매니저 {----------------------|
		
		public static Language LanguageBuiltInType
		{
			get { return (Language)LocaleControl.LanguageCode; }
		}
		
		// try parse, return string.empty
		public static string TryParseString (string codeString)
		{
			return LocaleControl.TryParseString( codeString, LocaleControl.LanguageBuiltInType );
		}
		
		public static string TryParseString (string codeString, Language language)
		{
			int outInt;
			// Text that is not numeric, or that falls outside the int range, yields string.Empty
			// and never reaches the storage lookup.
			if( int.TryParse( codeString, out outInt ) == true )
			{
				return GetString(outInt, language);
			}
			return string.Empty;
		}
		
		// get, return string.empty
		public static string GetString (long code)
		{
			return GetString(code, LocaleControl.LanguageBuiltInType);
		}
		
		public static string GetString (long code, Language language)
		{
			if( Storage<long, LocaleData>.IsOpened == true )
			{
				Quaretra.Network.Model.Asset.LocaleData localeData = Storage<long, LocaleData>.Find(code);
				if( localeData != null )
				{
					// Only koKR and enUS have cases. Any other Language value falls out of the
					// switch and returns string.Empty.
					switch( language )
					{
						case Language.koKR: return localeData.koKR;
						case Language.enUS: return localeData.enUS;
					}
				}
			}
			return string.Empty; 
		}
		
		
		public static string TryParseString (string codeString, LocaleType type = LocaleType.None, int index = 0)
		{
			return LocaleControl.TryParseString( codeString, LocaleControl.LanguageBuiltInType, type, index );
		}
		
		public static string TryParseString (string codeString, Language language, LocaleType type = LocaleType.None, int index = 0)
		{
			// With LocaleType.None this reduces to the plain lookup, so the popup storage is never
			// touched.
			if( type == LocaleType.None )
			{
				return TryParseString(codeString, language);
			}
			
			int outInt;
			if( int.TryParse( codeString, out outInt ) == true )
			{
				return GetString(outInt, language, type, index);
			}
			return string.Empty;
		}

		public static string GetString (long code, LocaleType type = LocaleType.None, int index = 0)
		{
			return LocaleControl.GetString(code, LocaleControl.LanguageBuiltInType, type, index);
		}
		
		public static string GetString (long code, Language language, LocaleType type = LocaleType.None, int index = 0)
		{
			// With LocaleType.None the code is treated as a LocaleData code rather than a
			// PopupLocaleData code.
			if( type == LocaleType.None )
			{
				return GetString(code, language);
			}
			
			string defaultNone = GetString(10001001L, language);
			
			if( Storage<long, PopupLocaleData>.IsOpened == true )
			{
				Quaretra.Network.Model.Asset.PopupLocaleData popupLocaleData = Storage<long, PopupLocaleData>.Find(code);
				if( popupLocaleData != null )
				{
					// The icon, title and message or button entries of a popup record are
					// themselves locale codes, which are resolved through the plain GetString
					// overload.
					if( type == LocaleType.Icon )
					{
						return GetString(popupLocaleData.icon, language);
					}
					
					if( type == LocaleType.Title )
					{
						return GetString(popupLocaleData.title, language);
					}
					
					if( type == LocaleType.Message )
					{
						// The index must lie inside msgs. For example, with two messages, index 1
						// gives the second and index 2 gives string.Empty.
						if (popupLocaleData.msgs != null && 0 < popupLocaleData.msgs.Length && 0 <= index && index < popupLocaleData.msgs.Length)
						{
							return GetString(popupLocaleData.msgs[index], language);
						}
					}
					
					if( type == LocaleType.Button )
					{
						// Buttons use the same bounds rule as messages, applied to btns.
						if (popupLocaleData.btns != null && 0 < popupLocaleData.btns.Length && 0 <= index && index < popupLocaleData.btns.Length)
						{
							return GetString(popupLocaleData.btns[index], language);
						}
					}
				}
			}
			return string.Empty;
		}
	}
}
