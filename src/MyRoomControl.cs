/*
 * Combines the new-item marks of the card book and achievements: IsNewMark is true when either one
 * reports a mark, and CheckNewMark asks both to recheck, card book first.
 */
using UnityEngine;
using Facebook.Unity;
using Ext;
using Ext.Async;
using Quaretra.Network;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Command;

namespace Quaretra
{
	public static class MyRoomControl
	{
		public static float ChatRefreshTime
			= 1.5f;

		static bool isNewMark = false;

        public static bool IsOpened
        {
            get;
            private set;
        }

        public static bool IsNewMark
        {
            get
            {
                // Asked on every read, not cached.
                if ( CardBookControl.IsNewMark )
                {
                    return true;
                }

                if ( AchievementControl.IsNewMark )
                {
                    return true;
                }

                return false;
            }
        }

		public static void CheckNewMark()
		{	
			CardBookControl.CheckNewMark();
			AchievementControl.CheckNewMark();
		}
	}
}
