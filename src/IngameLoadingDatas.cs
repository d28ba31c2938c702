/*
 * Holds everything preloaded for one play session: background, audio, card sprites, gem data,
 * persistent resources, the sequence and note lists, scoring tables and the auto-sync objects.
 * IsSucceed treats a non-null LoadedFeverTable as the sign that loading finished. Clear closes or
 * destroys what it owns and puts fields back to their initial values.
 */
using UnityEngine;
using Ext.Collection.AntiGC;
using Ext.Unity3D;
using Mina;
using SEQ;

namespace Quaretra
{
	public class IngameLoadingDatas
	{
		public Texture2D						LoadedBG;
		public MiniAudio						LoadedAudio;

		/// <summary>
		/// These arrays are created once with capacity 64; Clear empties them rather than dropping
		/// them.
		/// </summary>
		public FastArray<UIAtlas.Sprite>		LoadedArtistAtlasSprites = new FastArray<UIAtlas.Sprite>(64);

		public FastArray<IngameView.IngameCard>		LoadedCardList = new FastArray<IngameView.IngameCard>(64);
		public FastValueArray<int>				LoadedCardRandomList = new FastValueArray<int>(64);

		public FastArray<UIAtlas.Sprite>		LoadedCardAtlasSprites = new FastArray<UIAtlas.Sprite>(64);
		public FastArray<UIAtlas.Sprite>		LoadedTierAtlasSprites = new FastArray<UIAtlas.Sprite>(64);
		public FastArray<UIAtlas.Sprite>		LoadedSignAtlasSprites = new FastArray<UIAtlas.Sprite>(64);

		public IngameLoadingGemData				LoadedGemData;

		public IngameLoadingAsyncResources		LoadedIngameResources;
		public FastArray<MiniAudio>				LoadedIngameSfxs;

		public SeqContext						LoadedContext;
		public SeqSequencer						LoadedSequencer;
		public FastArray<Note>					LoadedNotes;
		public CachedList<Note>					LoadedBottomNotes;
		public CachedList<LongNoteInfo>			LoadedLongNotes;
		public FastArray<Note>					LoadedSingleNotes;
		public int								LoadedPlayNoteCount;
		public SEQInfo							LoadedSequenceInfo;
		public SEQTempo							LoadedTempo;

		public	float							LoadedSpeed = 1f;

		/// <summary>
		/// -1 is the unset value, restored by Clear.
		/// </summary>
		public	int								LoadedMissionValue = -1;
		public int								LoadedRaveBonus = -1;

		public ScoreData						LoadedScore;
		public FeverTableData					LoadedFeverTable;

		public IngameLoadingAsyncAutoSyncObj	LoadedIngameAutoSyncObj;
		public IngameAutoSync					LoadedIngameAutoSync;

		public static bool IsSucceed(IngameLoadingDatas datas)
		{
			return null != datas && null != datas.LoadedFeverTable;
		}

		/// <summary>
		/// Closes sound effects, then the sequencer, then the context. LoadedIngameSfxs itself is
		/// dropped, unlike the preallocated arrays. Null entries are skipped.
		/// </summary>
		public void Clear()
		{
			if (LoadedBG)
			{
				Object.Destroy(LoadedBG);
				LoadedBG = null;
			}

			if (LoadedAudio != null)
			{
				LoadedAudio.Close();
				LoadedAudio = null;
			}

			LoadedArtistAtlasSprites.Clear();

			LoadedCardList.Clear();
			LoadedCardRandomList.Clear();
			LoadedCardAtlasSprites.Clear();
			LoadedTierAtlasSprites.Clear();
			LoadedSignAtlasSprites.Clear();

			LoadedGemData = null;

			if (LoadedIngameResources)
			{
				LoadedIngameResources.gameObject.Destroy();
				LoadedIngameResources = null;
			}

			if (LoadedIngameSfxs != null)
			{
				for (int i = 0; i < LoadedIngameSfxs.Count; ++i)
				{
					MiniAudio sfx = LoadedIngameSfxs[i];
					if (sfx != null)
					{
						sfx.Close();
					}
				}
				LoadedIngameSfxs.Clear();
				LoadedIngameSfxs = null;
			}

			if (LoadedSequencer != null)
			{
				LoadedSequencer.Close();
				LoadedSequencer = null;
			}

			if (LoadedContext != null)
			{
				LoadedContext.Close();
				LoadedContext = null;
			}

			LoadedNotes = null;
			LoadedBottomNotes = null;
			LoadedLongNotes = null;
			LoadedSingleNotes = null;
			LoadedPlayNoteCount = 0;

			LoadedSpeed = 1f;

			LoadedScore = null;

			LoadedFeverTable = null;

			// Both auto-sync holders are destroyed through their GameObjects, so a reloaded
			// session creates them again.
			if (LoadedIngameAutoSyncObj)
			{
				LoadedIngameAutoSyncObj.gameObject.Destroy();
				LoadedIngameAutoSyncObj = null;
			}

			if (LoadedIngameAutoSync)
			{
				LoadedIngameAutoSync.gameObject.Destroy();
				LoadedIngameAutoSync = null;
			}

			LoadedMissionValue = -1;
			LoadedRaveBonus = -1;
		}
	}
}
