/*
 * Holds in-game data types: an audio timing snapshot printable as text, the fever visual effect
 * with its timed fades, and fever thresholds scaled to a chart's note count. FeverFx is driven by
 * Init, then SetFocus to fade in and Up or Hide to fade out, with Fade called each frame while
 * IsFade is true.
 */
namespace Quaretra {
using UnityEngine;
using System.Text;

public class AudioSyncInfo
{
    /// <summary>
    /// Shared by every instance's ToString, which clears it before each use.
    /// </summary>
    public static StringBuilder SBAudioSync = new StringBuilder(512);
    public float realSec, seqSec, deltaSec, audioRealSec, audioSyncSec, addedOffsetSec, seekSec;

    /// <summary>
    /// The fifth argument is the delta, not the audio sync value.
    /// </summary>
    public AudioSyncInfo(float rel, float seq, float arl, float asy, float dlt, float add, float sek)
    {
        realSec = rel;
        seqSec = seq;
        audioRealSec = arl;
        audioSyncSec = asy;
        deltaSec = dlt;
        addedOffsetSec = add;
        seekSec = sek;
    }

    public StringBuilder Print(StringBuilder sb)
    {
        // Each field is written as a label and value followed by ", ".
        return sb.Append("sec:").Append(realSec).Append(',').Append(' ')
            .Append("seqSec:").Append(seqSec).Append(',').Append(' ')
            .Append("real:").Append(audioRealSec).Append(',').Append(' ')
            .Append("sync:").Append(audioSyncSec).Append(',').Append(' ')
            .Append("delta:").Append(deltaSec).Append(',').Append(' ')
            .Append("off:").Append(addedOffsetSec).Append(',').Append(' ')
            .Append("seek:").Append(seekSec).Append(',').Append(' ');
    }

    public override string ToString()
    {
        SBAudioSync.Length = 0;
        return Print(SBAudioSync).ToString();
    }
}

[System.Serializable]
public class FeverFx
{
    public Color PressBeamColor;
    public float BgAlpha;
    public UIFrameAnimationGauge Gauge;
    public UIGaugeNormalizedAction GaugeAction;
    public com.quaretra.project.ngui.UICache ColorBgs;
    public UISpriteColor ColorBgsColor;
    public Perspective2dParticle Particle;

    public string TextSpriteName;
    public UIAtlas.Sprite TextSprite { get; private set; }

    public float TextAnimSpeed;

    public GameObject TopRaveBonusText;

    public int NoteIndex, LongStartIndex, LongNoteIndex, LongLineIndex;

    private float FadeAlphaStart, FadeAlphaLength;
    private float FadeTimeStart, FadeTimeLength;
    private bool IsFadeOut;
    private float FadeDarkBgAlphaStart, FadeDarkBgAlphaEnd;
    public bool IsFocused { get; private set; }

    /// <summary>
    /// Starts unfocused with no fade running, color backgrounds and particles fully transparent,
    /// and the gauge set to firstGaugeValue.
    /// </summary>
    public void Init(IngameRenderer renderer, float firstGaugeValue)
    {
        IsFocused = false;
        FadeTimeStart = FadeTimeLength = 0f;
        if (ColorBgs.gameObject)
        {
            ColorBgs.Rebuild(false);
            ColorBgsColor.Alpha = ColorBgsColor.ForceAlpha = 0f;
        }
        if (Particle)
        {
            Particle.ForceAlpha = 0f;
        }
        var text = renderer.FeverText;
        if (text && text.sprite && !string.IsNullOrEmpty(TextSpriteName))
        {
            // The text sprite is looked up by name in the atlas of the renderer's fever text
            // sprite.
            TextSprite = text.sprite.atlas.GetSprite(TextSpriteName);
        }
        IngameRenderer.SetGauge(Gauge, GaugeAction, firstGaugeValue, true);
    }

    /// <summary>
    /// A fade is running while FadeTimeStart is nonzero; Fade sets it back to zero when the fade
    /// ends.
    /// </summary>
    public bool IsFade { get { return 0f != FadeTimeStart; } }

    public void SetFocus(IngameRenderer renderer, float fadeTime)
    {
        // Only the first focus starts the fade-in; later calls refresh the sprite, gauge and text
        // animation.
        if (!IsFocused)
        {
            IsFocused = true;
            SetFadeIn(fadeTime, renderer);
            if (TopRaveBonusText)
            {
                TopRaveBonusText.SetActive(true);
            }
        }
        // With no fade running the dark background takes BgAlpha at once; during a fade-in Fade
        // moves it there.
        if (!IsFade)
        {
            renderer.FeverBg.sprite.alpha = BgAlpha;
        }
        renderer.FeverText.sprite.sprite = TextSprite;
        renderer.FeverText.sprite.isChanged = true;
        Gauge.Play(0);

        renderer.TopRaveTextLoopAnimState.normalizedTime = 0.5f;
        renderer.TopRaveTextLoopAnimState.speed = TextAnimSpeed;
    }

    /// <summary>
    /// Ends focus with a fade-out and fills the gauge.
    /// </summary>
    public void Up(float fadeTime)
    {
        if (IsFocused)
        {
            IsFocused = false;
            SetFadeOut(fadeTime);
            if (TopRaveBonusText)
            {
                TopRaveBonusText.SetActive(false);
            }
        }
        IngameRenderer.SetGauge(Gauge, GaugeAction, 1f, true);
    }

    /// <summary>
    /// Ends focus with a fade-out, empties the gauge and stops its animation.
    /// </summary>
    public void Hide(float fadeTime)
    {
        if (IsFocused)
        {
            IsFocused = false;
            SetFadeOut(fadeTime);
            if (TopRaveBonusText)
            {
                TopRaveBonusText.SetActive(false);
            }
        }
        IngameRenderer.SetGauge(Gauge, GaugeAction, 0f, true);
        Gauge.Stop();
    }

    private void SetFadeIn(float fadeTime, IngameRenderer renderer)
    {
        if (ColorBgs.gameObject)
        {
            ColorBgs.gameObject.SetActive(true);
            if (IngameView.EnableRaveParticle && Particle)
            {
                Particle.Clear();
                Particle.StartRandom(Time.time, 100f, 100f);
            }
            // With a zero or negative fadeTime, or alpha already 1, no fade starts.
            if (0f < fadeTime)
            {
                float currentAlpha = ColorBgsColor.ForceAlpha;
                if (1f > currentAlpha)
                {
                    FadeAlphaStart = currentAlpha;
                    FadeAlphaLength = 1f - currentAlpha;
                    // Duration scales with the remaining alpha: from 0.4 with fadeTime 1, the
                    // fade-in lasts 0.6.
                    fadeTime *= FadeAlphaLength;
                    FadeTimeStart = Time.time;
                    FadeTimeLength = fadeTime;
                    FadeDarkBgAlphaStart = renderer.FeverBg.sprite.alpha;
                    FadeDarkBgAlphaEnd = BgAlpha;
                    IsFadeOut = false;
                }
            }
        }
    }

    private void SetFadeOut(float fadeTime)
    {
        if (ColorBgs.gameObject)
        {
            if (0f < fadeTime)
            {
                float currentAlpha = ColorBgsColor.ForceAlpha;
                if (0f < currentAlpha)
                {
                    FadeAlphaStart = currentAlpha;
                    FadeAlphaLength = currentAlpha;
                    // From alpha 0.8 with fadeTime 0.5, the fade-out lasts 0.4.
                    fadeTime *= FadeAlphaLength;
                    FadeTimeStart = Time.time;
                    FadeTimeLength = fadeTime;
                    IsFadeOut = true;
                }
                else
                {
                    // Already transparent, or no fade time: the backgrounds are hidden at once.
                    ColorBgs.gameObject.SetActive(false);
                }
            }
            else
            {
                ColorBgs.gameObject.SetActive(false);
            }
        }
    }

    public void Fade(IngameRenderer renderer)
    {
        var elapsed = Time.time - FadeTimeStart;
        // Progress runs from 0 to 1 over FadeTimeLength; reaching 1 clamps it and ends the fade.
        var trate = elapsed / FadeTimeLength;
        if (1f <= trate)
        {
            trate = 1f;
            FadeTimeStart = FadeTimeLength = 0f;
        }

        var adjusted = trate * FadeAlphaLength;
        // Alpha moves from the start by progress times the span: a fade-out from 0.8 at progress
        // 0.5 gives 0.4.
        float finalAlpha = IsFadeOut ? FadeAlphaStart - adjusted : FadeAlphaStart + adjusted;
        ColorBgsColor.ForceAlpha = finalAlpha;
        if (IngameView.EnableRaveParticle && Particle)
        {
            Particle.ForceAlpha = finalAlpha;
        }
        if (IsFadeOut)
        {
            // The backgrounds are hidden only when the fade-out completes.
            if (trate == 1f)
            {
                ColorBgs.gameObject.SetActive(false);
            }
        }
        else
        {
            // During a fade-in the dark background moves from its starting alpha to BgAlpha at the
            // same rate.
            renderer.FeverBg.sprite.alpha = Mathf.Lerp(FadeDarkBgAlphaStart, FadeDarkBgAlphaEnd, trate);
        }
    }
}

/// <summary>
/// Fever thresholds scaled by how the note count compares with the base count. FeverLevelPoint
/// holds entry points for levels 1 to 5 after a leading 0; FeverLevelBonus holds level 1 to 4
/// scores starting at index 2.
/// </summary>
public class FeverTableData
{
    public int FeverCount = GameControl.FeverLevelEnterCount;
    public float[] FeverLevelPoint = new float[] { 0f, GameControl.FeverLevel_1_Enter, GameControl.FeverLevel_2_Enter, GameControl.FeverLevel_3_Enter, GameControl.FeverLevel_4_Enter, GameControl.FeverLevel_5_Enter };
    public double[] FeverLevelBonus = new double[] { 0d, 0d, GameControl.FeverLevel_1_Score, GameControl.FeverLevel_2_Score, GameControl.FeverLevel_3_Score, GameControl.FeverLevel_4_Score };
    public FeverTableData(int noteCount)
    {
        // A chart with half the base note count gives 0.5, halving the entry points and rounding
        // the fever count up.
        float indexScoreRate = noteCount / (float)IngameView.BaseFeverNoteCount;
        FeverCount = (int)Mathf.Ceil(FeverCount * indexScoreRate);
        // Only the entry points are scaled; bonus values stay as set.
        for (int i = 0; i < FeverLevelPoint.Length; ++i)
        {
            FeverLevelPoint[i] *= indexScoreRate;
        }
    }
}
}
