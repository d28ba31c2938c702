using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Card level and experience gauge, with the increase a level-up would give.
	/// </summary>
	public class CardLevelView : View
	{
		public class Param
		{
			public string levelHeader;
			public int level;
			public int exp;
			public int maxExp;
			public bool useNumber;
			public bool isMaxLevel;
			public string maxLevel;
			public int increaseLevel;
			public int increaseExp;
			public int increaseMaxExp;
		}
		#region EDITOR
		[SerializeField] Text levelHeader;
		[SerializeField] Text level;
		[SerializeField] Text increaseLevel;
		[SerializeField] Text exp;
		[SerializeField] Image gauge;
		[SerializeField] Image increaseGauge;
		#endregion

		/// <summary>
		/// At the maximum level the gauge is full and the maxLevel text replaces the numbers.
		/// </summary>
		public void Refresh(Param param)
		{
			levelHeader.text = param.levelHeader;
			level.text = param.level.ToString();
			increaseLevel.gameObject.SetActive(0 < param.increaseLevel);
			increaseLevel.text = string.Format("+{0}", param.increaseLevel);
			int maxExp = param.maxExp + param.increaseMaxExp;
			if (param.isMaxLevel)
			{
				gauge.fillAmount = 1f;
				increaseGauge.fillAmount = 1f;
				exp.text = param.maxLevel;
			}
			else
			{
				gauge.fillAmount = 0 < param.maxExp ? Mathf.Clamp01((float)param.exp / param.maxExp) : 0f;
				increaseGauge.fillAmount = 0 < maxExp ? Mathf.Clamp01((float)(param.exp + param.increaseExp) / maxExp) : 0f;
				exp.text = param.useNumber ? string.Format("{0}/{1}", param.exp + param.increaseExp, maxExp) : string.Empty;
			}
		}
	}
}
