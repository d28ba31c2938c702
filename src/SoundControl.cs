namespace Quaretra {
	public static class SoundControl {
		/*
		 * 핵심 함수들
		 */
		/** 조작클래스에 대한 오픈처리. SystemControl을 통해서 핵심 클래스. */
		public static bool IsOpened { get; private set; }
		public static void Open() {
			Close();

			IsOpened = true;

			// 서버값을 호출하는데서 사용
			Mina.Wrapper.BgmPlayer.isBGM = (BGM == 0 ? false : true);
			Mina.Wrapper.BgmPlayer.isEffectSound = (EffectSound == 0 ? false : true);
		}
		/** 리소스 해제 */
		public static void Close() {
			if (IsOpened) {
				IsOpened = false;
			}
		}

		// BGM ON / OFF
		public static int BGM {
			// Defaults to 1, so sound is on when the setting was never saved.
			get { return UnityEngine.PlayerPrefs.GetInt("setting_bgm", 1); }
			set { UnityEngine.PlayerPrefs.SetInt("setting_bgm", value); }
		}
		// SFX ON / OFF
		public static int EffectSound {
			get { return UnityEngine.PlayerPrefs.GetInt("setting_effect_sound", 1); }
			set { UnityEngine.PlayerPrefs.SetInt("setting_effect_sound", value); }
		}

		public static bool isBGM {
			get { return (BGM == 0 ? false : true); }
		}
		public static bool isEffectSound {
			get { return (EffectSound == 0 ? false : true); }
		}
	}
}
