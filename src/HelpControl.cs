/*
 * Keeps a static open flag for help and finds, across groups 0 to menuCount − 1, the largest
 * number of HelpDataWrapper.Map entries that share one group.
 */
using UnityEngine;
using Ext.Async;

namespace Quaretra
{
	public class HelpControl
	{
        /// <summary>
        /// Rescans the whole map once per group, so the cost is menuCount times the map size. With
        /// menuCount at 0 the loop never runs and the result is 0. An entry that throws while being
        /// read is logged and left out of its group's count.
        /// </summary>
        public static int GetMaxChildCount
        {
            get
            {
                int output = 0;
                for (int menu = 0; menu < HelpControl.menuCount; menu++)
                {
                    int childCount = 0;
                    var enu = HelpDataWrapper.Map.GetEnumerator();
                    while (enu.MoveNext())
                    {
                        try
                        {
                            HelpDataWrapper.Data data = enu.Current.Value;
                            if (data.Group == menu)
                            {
                                childCount++;
                            }
                        }
                        catch (System.Exception e)
                        {
                            Ext.Debugging.DebugX.LogWarning(e);
                        }
                    }

                    if ( childCount > output)
                    {
                        output = childCount;
                    }
                }

                return output;
            }
        }
        public static int menuCount = 0;

        public static bool IsOpened
        {
            get;
            private set;
        }

        public static void Open ()
		{
            Close();
            IsOpened = true;
        }

		public static void Close ()
		{
			if (IsOpened)
            {
                IsOpened = false;
            }
		}

	}
}
