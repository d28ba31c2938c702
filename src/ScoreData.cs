/*
 * Accumulates a play's score from judgements. Each AddScore derives a per-note value from the note
 * count and live card values in GameControl and IngameView. It adds a judgement-scaled amount to
 * the plain and displayed scores, and a bonus-boosted amount to the real score and the selected
 * member's total. The difference between the two builds up as a pending rave bonus until
 * ApplyRaveBonus folds it in. NextCard picks which member later scores go to, and Reset restores
 * the starting values.
 */
using Ext.Collection.AntiGC;

namespace Quaretra {
public class ScoreData {

	double currentPlainScore;

	double currentRealScore;
	double currentCardBonus;

	public int NoteCount;
	public double NoteCountInv;
	public int SelectedMember;
	public double SelectedDifficultyBonus;
	public int StartGradeBonus;
	public FastValueArray<double> MemberScores = new FastValueArray<double>( 15 );

	int judgementCount;

	public enum Operator : int {
		Add,
		Minus,
		Multiply
	};

	public int CurrentPlainScore {
		// Adding 0.5 before truncating rounds non-negative values half up, so 12.5 reads as 13.
		get { return (int)( currentPlainScore + 0.5 ); }
	}
	public int CurrentScore {
		get { return (int)( currentScore + 0.5 ); }
	}
	public int CurrentRealScore {
		get { return (int)( currentRealScore + 0.5 ); }
	}
	public int CurrentRaveBonus {
		get { return (int)( currentRaveBonus + 0.5 ); }
	}
	public int CurrentCardBonus {
		get { return (int)( currentCardBonus + 0.5 ); }
	}
	public static double[] DifficultyBonus = new double[] { GameControl.DifficultyBonusEasy, GameControl.DifficultyBonusNormal, GameControl.DifficultyBonusHard };

	public ScoreData( int noteCount, int memberCount, Difficult difficulty, int startGradeBonus ) {

		NoteCount = noteCount;
		// Per-note share: with 200 notes, each note's value is scaled by 0.005.
		NoteCountInv = 1.0f / noteCount;
		// Resizing before Reset lets Reset's loop zero every member slot.
		MemberScores.Resize( memberCount );

		// difficulty must map to 0, 1 or 2 to index this table.
		SelectedDifficultyBonus = DifficultyBonus[(int)difficulty];

		StartGradeBonus = startGradeBonus;

		Reset();
	}

    SvWrap.SecureValue<double> mCurrentScore = new SvWrap.SecureValue<double>( typeof( double ) );

    double currentScore {
        get { return mCurrentScore.get(); }
        set { mCurrentScore.set( value ); }
    }

    SvWrap.SecureValue<double> mCurrentRaveBonus = new SvWrap.SecureValue<double>( typeof( double ) );

    double currentRaveBonus {
        get { return mCurrentRaveBonus.get(); }
        set { mCurrentRaveBonus.set( value ); }
    }

    double CalcNoteScore() {

		return NoteCountInv * GameControl.NoteBalanceValue * ( IngameView.CurrentCardPointValue + GameControl.CardBalanceValue );
	}

	double CalcRaveScore( double noteScore, IngameView.JUDGEMENT judge ) {

		return noteScore * ( IngameView.JudgementScoreRate[(int)judge] + IngameView.CurrentRaveBonusRate ) * SelectedDifficultyBonus;
	}

	double CalcJudgeScore( double noteScore, IngameView.JUDGEMENT judge ) {

		return noteScore * IngameView.JudgementScoreRate[(int)judge] * SelectedDifficultyBonus;
	}

	public void AddScore( IngameView.JUDGEMENT judge, Note.NOTE_TYPE noteType ) {

		// Judgements at or below zero add nothing; a judgement of exactly zero also clears the
		// last card bonus.
		if( (int)judge <= 0 ) {

		    if( (int)judge == 0 ) currentCardBonus = 0;

			return;
		}

		double noteScore = CalcNoteScore();

		double raveScore = CalcRaveScore( noteScore, judge );

		double judgeScore = CalcJudgeScore( noteScore, judge );

		currentPlainScore += judgeScore;

		currentScore += judgeScore;
		currentRealScore += raveScore;
		// The rave bonus grows only by the CurrentRaveBonusRate share: with noteScore 10,
		// judgement rate 1, rave rate 0.5 and difficulty bonus 1, the judge score is 10, the rave
		// score 15, and the bonus rises by 5.
		currentRaveBonus += raveScore - judgeScore;

		// Holds only the latest note's judge score, not a running sum.
		currentCardBonus = judgeScore;

		// Member totals take the rave score; SelectedMember must be below the member count passed
		// to the constructor.
		MemberScores[SelectedMember] = MemberScores[SelectedMember] + raveScore;
	}

	public void CalcIngameScore( out int ingameCardScore, out int ingameScore, out int ingameRaveBonus ) {

		int currentScoreInt = CurrentScore;
		int currentRaveBonusInt = CurrentRaveBonus;

		ingameCardScore = CurrentPlainScore;
		// Each part is rounded before adding, so the rave bonus reported here is whatever
		// separates the total from the plain score.
		ingameScore = currentScoreInt + currentRaveBonusInt;
		ingameRaveBonus = ingameScore - ingameCardScore;
	}

	public void Reset() {

		currentPlainScore = StartGradeBonus;
		currentScore = StartGradeBonus;
		currentRealScore = StartGradeBonus;
		currentRaveBonus = 0;

		currentCardBonus = 0;

		for( int i = 0 ; i < MemberScores.Count ; i++ ) {

			MemberScores[i] = 0;
		}

	}

	public void NextCard( int selectedMember ) {

		SelectedMember = selectedMember;
	}

	public int ApplyRaveBonus() {

		// Both scores become the current score plus the pending bonus; the bonus is read, rounded,
		// before it is zeroed.
		currentScore = currentRealScore = ( currentScore + currentRaveBonus );

		int ret = CurrentRaveBonus;

		currentRaveBonus = 0.0;

		return ret;
	}
}
}
