/*
 * Creates and caches presenters by enum key. The static constructor maps every member of Type to a
 * constructor lambda. Open looks in the cache first, builds and stores an instance only on a miss,
 * and then calls IPresenter.Open on it. Each type therefore has one shared presenter until Clear
 * empties the cache.
 */
namespace Quaretra
{
	using System.Collections.Generic;


	public static class PresenterFactory
	{
		private delegate IPresenter FactoryFunc();
		/// <summary>
		/// Each member needs an entry in the static constructor. Open indexes SingleFactory
		/// directly, so a member without an entry would throw KeyNotFoundException.
		/// </summary>
		public enum Type
		{
			Tutorial,
			Help,
			CardEquip,
			CardLevelup,
			CardUpgrade,
			CardSell,
			CardThemeGuide,
			InventoryExpand,
			UserAdvancement,
			Schedule,
			Achievement,
			Statistics,
			ChangeNickname,
			ChangeCondition,
			CreateUser,
			Notice,
			GameSetting,
			MusicRanking,
			TutorialHelp,
			TutorialProfile,
			ConditionStore,
            MusicUnlock,
			InstallMusic,
            Attendance,
			ProfileBuy,
			TermsAndPolicy,
			ProfileUnavailable,
			TutorialSkip,
			LeagueWeeklyReward,
			LeagueRewardInfo,
			Message,
        }


		/// <summary>
		/// Filled once by the static constructor and only read after that.
		/// </summary>
		private static Dictionary<Type, FactoryFunc> SingleFactory;
		/// <summary>
		/// Holds at most one presenter per Type. Entries are added only by Open and dropped only by
		/// Clear.
		/// </summary>
		private static Dictionary<Type, IPresenter> cacheMap;


		public static IPresenter Open(Type type, IPresenter.Param param = null, IPresenter.CompleteCallback callback = null)
		{
			// 캐시에서 데이터를 가져옴.
			var presenter = GetPresenter(type);
			if (null == presenter)
			{
				// On a miss the new instance is cached before it is opened, so a later Open of the
				// same type reuses it even if this one has not closed.
				presenter = SingleFactory[type]();
				cacheMap.Add(type, presenter);
			}

			// For a cached presenter this replaces its stored parameter and callback. A callback
			// from an earlier Open that has not yet fired is then never called.
			presenter.Open(param, callback);
			return presenter;
		}

		public static void Clear()
		{
			// Only forgets the instances: none of them is closed, and the next Open of each type
			// builds a new presenter.
			cacheMap.Clear();
		}

		/// <summary>
		/// Returns null when the type has not been opened since the last Clear; it never creates an
		/// instance.
		/// </summary>
		public static IPresenter GetPresenter(Type type)
		{
			IPresenter presenter = null;
			if (cacheMap.TryGetValue(type, out presenter))
			{
				return presenter;
			}
			return null;
		}


		static PresenterFactory()
		{
			// single factory
			var factoryFuncMap = new Dictionary<Type, FactoryFunc>();
			factoryFuncMap.Add(Type.Tutorial, () => { return new TutorialPresenter(); });
			factoryFuncMap.Add(Type.Help, () => { return new HelpPresenter(); });


			factoryFuncMap.Add(Type.CardEquip, () => { return new CardEquipPresenter(); });
			factoryFuncMap.Add(Type.CardLevelup, () => { return new CardLevelupPresenter(); });
			factoryFuncMap.Add(Type.CardUpgrade, () => { return new CardUpgradePresenter(); });
			factoryFuncMap.Add(Type.CardSell, () => { return new CardSellPresenter(); });
			factoryFuncMap.Add(Type.CardThemeGuide, () => { return new CardThemeGuidePresenter(); });
			
			factoryFuncMap.Add(Type.InventoryExpand, () => { return new InventoryExpandPresenter(); });
			factoryFuncMap.Add(Type.UserAdvancement, () => { return new UserAdvancementPresenter(); });
			factoryFuncMap.Add(Type.Schedule, () => { return new SchedulePresenter(); });
			factoryFuncMap.Add(Type.Achievement, () => { return new AchievementPresenter(); });
			factoryFuncMap.Add(Type.Statistics, () => { return new StatisticsPresenter(); });
			
			factoryFuncMap.Add(Type.ChangeNickname, () => { return new ChangeNicknamePresenter(); });
			factoryFuncMap.Add(Type.ChangeCondition, () => { return new ChangeConditionPresenter(); });
			factoryFuncMap.Add(Type.CreateUser, () => { return new CreateUserPresenter(); });

			factoryFuncMap.Add(Type.Notice, () => { return new NoticePresenter(); });
			factoryFuncMap.Add(Type.GameSetting, () => { return new GameSettingPresenter(); });
			factoryFuncMap.Add(Type.MusicRanking, () => { return new MusicRankingPresenter(); });


			factoryFuncMap.Add(Type.TutorialHelp, () => { return new TutorialHelpPresenter(); });
			factoryFuncMap.Add(Type.TutorialProfile, () => { return new TutorialProfilePresenter(); });

			factoryFuncMap.Add(Type.ConditionStore, () => { return new ConditionStorePresenter(); });
			factoryFuncMap.Add(Type.MusicUnlock, () => { return new MusicUnlockPresenter(); });
			factoryFuncMap.Add(Type.InstallMusic, () => { return new InstallMusicPresenter(); });

            factoryFuncMap.Add(Type.Attendance, () => { return new AttendancePresenter(); });
            factoryFuncMap.Add(Type.ProfileBuy, () => { return new ProfileBuyPresenter(); });
			factoryFuncMap.Add(Type.TermsAndPolicy, () => { return new TermsAndPolicyPresenter(); });
			factoryFuncMap.Add(Type.ProfileUnavailable, () => { return new ProfileUnavailablePresenter(); });
			factoryFuncMap.Add(Type.TutorialSkip, () => { return new TutorialSkipPresenter(); });
			factoryFuncMap.Add(Type.LeagueWeeklyReward, () => { return new LeagueWeeklyRewardPresenter(); });
			factoryFuncMap.Add(Type.LeagueRewardInfo, () => { return new LeagueRewardInfoPresenter(); });
			factoryFuncMap.Add(Type.Message, () => { return new MessagePresenter(); });

			// Both maps are assigned here, and the static constructor finishes before any other
			// member of the class can run, so Open and GetPresenter always see them set.
			SingleFactory = factoryFuncMap;
			cacheMap = new Dictionary<Type, IPresenter>();
		}
	}
}
