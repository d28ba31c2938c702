using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// One judgement row of the result hit score: its name and count.
	/// </summary>
	public class ResultHitScoreItemView : View
	{
		[SerializeField] Text hitName;
		[SerializeField] Text hitScore;

		public void SetHitName(string text)
		{
			hitName.text = text;
		}

		public void SetHitScore(string text)
		{
			hitScore.text = text;
		}
	}
}
