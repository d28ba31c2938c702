/*
 * Init sets the tab labels, hides the total score and the three stamps, and opens the artist tab;
 * the caller then reveals the total with SetTotalScoreActive, updates it through SetTotalScore
 * during its count-up and plays stamps as earned. Each stamp shows its object, plays its animation
 * and raises StampSound with the object's name.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Quaretra
{
	/// <summary>
	/// Result screen score panel: artist score and hit score tabs, total score count-up and the
	/// all-combo, all-perfect and cleared stamps.
	/// </summary>
	public class ResultScoreView : View
	{
		public enum EVENT
		{
			StampSound,
		}

		public enum ShowScore
		{
			ArtistScore,
			HitScore,
		}

		public class Param
		{
			public string artistScoreText;
			public string hitScoreText;
		}
		#region EDITOR
		[SerializeField] Text artistScoreTab;
		[SerializeField] Text hitScoreTab;
		[SerializeField] ResultArtistScoreView artistScoreView;
		[SerializeField] GameObject hitScoreView;
		[SerializeField] ResultHitScoreItemView[] hitScoreItem;
		[SerializeField] Text totalScore;
		[SerializeField] Animation allComboAni;
		[SerializeField] Animation allPerfectAni;
		[SerializeField] Animation clearedAni;
		#endregion

		public ResultArtistScoreView ArtistScoreView { get { return artistScoreView; } }
		public ResultHitScoreItemView[] HitScoreItem { get { return hitScoreItem; } }
		public Animation AllComboAni { get { return allComboAni; } }
		public Animation AllPerfectAni { get { return allPerfectAni; } }
		public Animation ClearedAni { get { return clearedAni; } }

		public void Init(Param param)
		{
			artistScoreTab.text = param.artistScoreText;
			hitScoreTab.text = param.hitScoreText;
			totalScore.gameObject.SetActive(false);
			allComboAni.gameObject.SetActive(false);
			allPerfectAni.gameObject.SetActive(false);
			clearedAni.gameObject.SetActive(false);
			// The artist tab is the default each time Init runs.
			SetShowScore(ShowScore.ArtistScore);
		}

		public void SetShowScore(ShowScore showScore)
		{
			artistScoreView.gameObject.SetActive(showScore == ShowScore.ArtistScore);
			hitScoreView.SetActive(showScore == ShowScore.HitScore);
		}

		public void SetTotalScoreActive()
		{
			totalScore.gameObject.SetActive(true);
			// Starts at 0 so the count-up begins from zero before SetTotalScore is first called.
			totalScore.text = "0";
		}

		/// <summary>
		/// Shows the score scaled by progress (0 to 1).
		/// </summary>
		public void SetTotalScore(int score, float progress)
		{
			// Progress is clamped, then the product truncated: score 12345 at 0.5 gives 6172.5,
			// shown as 6,172 (N0 adds group separators by culture); at 1 or above it shows 12,345.
			totalScore.text = ((int)(score * Mathf.Clamp01(progress))).ToString("N0");
		}

		public void PlayAllCombo()
		{
			PlayStamp(allComboAni);
		}

		public void PlayAllPerfect()
		{
			PlayStamp(allPerfectAni);
		}

		public void PlayCleared()
		{
			PlayStamp(clearedAni);
		}

		private void PlayStamp(Animation ani)
		{
			ani.gameObject.SetActive(true);
			ani.Play();
			DoEvent(EVENT.StampSound, ani.name);
		}
	}
}
