/*
 * Plays one music preview at a time, tracking it by handle, music code and file path; stopping
 * resets these to null, -1 and empty. PlayPreview starts a track only when a different code is
 * requested. A fade-out begins with StopPreviewWithFadeOut and progresses only while the caller
 * keeps calling UpdateStopPreviewVolume.
 */
namespace Quaretra
{

public class MusicPreviewAssist
{

	/// <summary>ポップアップEMP曲プレビュー再生ハンドル。</summary>
	private Mina.MiniAudio previewHandle;
	/// <summary>ポップアップEMP曲プレビュー再生中の楽曲コード。</summary>
	private short previewMusicCode = -1;
	/// <summary>ポップアップEMP曲プレビュー再生中のファイルパス。</summary>
	private string previewPath = string.Empty;

	/// <summary>フェードアウト停止中か。</summary>
	private bool isStopPreviewWithFadeOut;

	/// <summary>フェードアウト停止の開始秒</summary>
	private float stopPreviewWithFadeOutStartSec;
	/// <summary>フェードアウト停止の長さ秒</summary>
	private float stopPreviewWithFadeOutLengthSec;
	/// <summary>フェードアウト停止の開始音量</summary>
	private float stopPreviewWithFadeOutStartVolume;

	public MusicPreviewAssist()
	{
	}

	/// <summary>プレビューの再生。</summary>
	public void PlayPreview(MusicDataWrapper.Data musicData)
	{
		// A null argument counts as already playing, so nothing starts. The same code never
		// restarts either.
		if(IsPlayingPreview(musicData) == false) {
			// 違う楽曲を再生中なら区別する為一度止める。
			StopPreview();
			// 再生。
			previewMusicCode = musicData.Code;
			previewPath = Ext.Unity3D.Cdn.WWWFile.DownloadPath.GetFileInstalledUri(musicData.SoundPreviewDownloadPath);
			previewHandle = Mina.Wrapper.BgmPlayer.Play(previewPath, true, 1f, true, false);
			// Starting a new track cancels any fade-out still pending.
			isStopPreviewWithFadeOut = false;
		}
	}

	/// <summary>この楽曲のプレビュー再生中か。</summary>
	public bool IsPlayingPreview(MusicDataWrapper.Data md)
	{
		// Null returns true so that PlayPreview does nothing for it.
		if(md == null) {
			return true;
		}
		return previewMusicCode == md.Code;
	}

	/// <summary>プレビューの一時静止。</summary>
	public void PausePreview()
	{
		if(previewHandle != null) {
			Mina.MiniAudio.Pause(previewHandle.Handle);
		}
	}

	/// <summary>プレビューの再開。</summary>
	public void ResumePreview()
	{
		if(previewHandle != null) {
			Mina.MiniAudio.Resume(previewHandle.Handle);
		}
	}

	/// <summary>プレビューの停止。</summary>
	public void StopPreview()
	{
		if(previewHandle != null) {
			// Stops by the stored path, then clears all tracking fields.
			bool exe = Mina.Wrapper.BgmPlayer.Stop(previewPath);
			previewHandle = null;
			previewPath = string.Empty;
			previewMusicCode = -1;
			isStopPreviewWithFadeOut = false;
		}
	}

	/// <summary>プレビューの停止。フェードアウト付き</summary>
	public void StopPreviewWithFadeOut(float length)
	{
		if(previewHandle != null) {
			isStopPreviewWithFadeOut = true;
			stopPreviewWithFadeOutStartSec = UnityEngine.Time.time;
			stopPreviewWithFadeOutLengthSec = length;
			stopPreviewWithFadeOutStartVolume = Mina.MiniAudio.GetVolume(previewHandle.Handle);
			// A start volume of zero or less stops at once instead of fading.
			if(0.0f >= stopPreviewWithFadeOutStartVolume) {
				StopPreview();
			}
		}
	}

	/// <summary>プレビューの音量更新</summary>
	public void UpdateStopPreviewVolume()
	{
		if(isStopPreviewWithFadeOut) {
			float diff = UnityEngine.Time.time - stopPreviewWithFadeOutStartSec;
			// Linear fade. Example: with a length of 2 and 0.5 seconds elapsed, alpha is 0.25 and
			// the volume is 0.75 of the start volume. An alpha of 1 or more stops the preview.
			float alpha = diff / stopPreviewWithFadeOutLengthSec;
			if(1.0f <= alpha) {
				StopPreview();
			}
			else {
				float invAlpha = 1.0f - alpha;
				float vol = stopPreviewWithFadeOutStartVolume * invAlpha;
				Mina.MiniAudio.SetVolume(previewHandle.Handle, vol);
			}
		}
	}

}	// MusicPreviewAssist

}	// Quaretra
