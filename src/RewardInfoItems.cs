using Ext.String;
using Ext.Unity3D.Cdn;

using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One grade row of the league reward info: the grade, its reward icons and counts, and the
	/// mark on the player's own row.
	/// </summary>
	public class RewardInfoItems : View
	{
		public class Param
		{
			public int grade;
			public int index;
			/// <summary>
			/// Row index of the player, -1 when the player is not on this tab.
			/// </summary>
			public int indexMe;
			public int itemCount;
			public WWWFile.DownloadPath[] rewardIconPath;
			public int[] rewardValue;
		}
		#region EDITOR
		[SerializeField] Text grade;
		[SerializeField] RawImage[] icons;
		[SerializeField] Text[] values;
		[SerializeField] GameObject me;
		#endregion

		public void Refresh(Param param)
		{
			grade.text = param.grade.ToString();
			for (int i = 0; i < icons.Length; ++i)
			{
				bool has = i < param.itemCount && param.rewardIconPath != null && i < param.rewardIconPath.Length;
				icons[i].gameObject.SetActive(has);
				values[i].gameObject.SetActive(has);
				if (has)
				{
					WWWManaged.SetCdnTexture(icons[i], param.rewardIconPath[i]);
					values[i].text = param.rewardValue[i].ToCommaSeparatedStringI();
				}
			}
			me.SetActive(param.index == param.indexMe);
		}
	}
}
