/*
 * Drives a card-book screen through a loading step, a chart summary, an album list and an album
 * detail page, and switches the view's layout for each state. OnOpen binds the view events to
 * handlers and starts loading. The loading callback reaches Done, which moves to Chart and shows
 * the scene. Back steps from Detail to List to Chart, and from Chart out to the previous scene.
 * The selected album, theme index and artist index are shared by the detail builder and by the
 * arrow, artist and back handlers, so they must stay valid indices into that album's lists.
 */
using Quaretra;
using Ext.Unity3D.Cdn;
using Ext.String;
using Mina.Wrapper;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra
{
	public class CardBookScene : Scene
	{
		/// <summary>
		/// Cast from SceneViewComponent in OnOpen; every handler and state method dereferences it,
		/// so none of them may run before OnOpen.
		/// </summary>
		private CardBookView sceneView;
		/// <summary>
		/// Set only in OnAlbum; it is null until an album is picked, and the detail and back paths
		/// check for that.
		/// </summary>
		private CardBookAlbum selectedAlbum;
		/// <summary>
		/// Index into selectedAlbum.ThemeList; OnArrow wraps it and the Detail branch of OnBack
		/// resets it to 0.
		/// </summary>
		private int selectedThemeIndex = 0;
		/// <summary>
		/// Index into the current theme's ArtistList; it is reset to 0 when leaving detail and
		/// whenever a theme has too few artists to keep it.
		/// </summary>
		private int selectedArtistIndex = 0;
	
		private List<WWWFile.DownloadPath> testTextures = new List<WWWFile.DownloadPath>();
		
		/// <summary>
		/// Cast to and from the base State; Loading and Done are passed through on the way to Chart
		/// and have no case in OnBack.
		/// </summary>
		public enum StateType
		{
			Loading,
			Done,
			
			Chart,
			List,
			Detail,
		}
		
		public CardBookScene() { }
	
		/// <summary>
		/// Each event bound here is removed by name in OnClose, so a new binding needs a matching
		/// RemoveEvent there. ListView.Initialize runs before any SetData call from SetStateList.
		/// </summary>
		protected override void OnOpen()
		{
			sceneView = (CardBookView)SceneViewComponent;
			sceneView.BindEvent(CardBookView.EventType.Help, (evt, arg) =>
			{
				OnHelp();
			});
			sceneView.ChartView.BindEvent(CardBookChartView.EventType.Receive, (evt, arg) =>
			{
				OnReceive();
			});
            sceneView.ChartView.BindEvent(CardBookChartView.EventType.List, (evt, arg) =>
            {
                OnList();
            });
			sceneView.ListView.BindEvent(CardBookListView.EventType.Album, (evt, arg) =>
			{
				OnAlbum((GameObject)arg);
			});
			sceneView.DetailView.BindEvent(CardBookDetailView.EventType.Artist, (evt, arg) =>
			{
				OnArtist((GameObject)arg);
			});
			sceneView.DetailView.BindEvent(CardBookDetailView.EventType.Left, (evt, arg) =>
			{
				OnArrow(true);
			});
			sceneView.DetailView.BindEvent(CardBookDetailView.EventType.Right, (evt, arg) =>
			{
				OnArrow(false);
			});
			
			sceneView.ListView.Initialize();

			// The scene stays hidden until SetStateDone shows it, which happens only after the
			// card-book textures have loaded.
			SceneControl.HideScene();
			SetStateLoading();
		}

		protected override void OnClose()
		{
			sceneView.RemoveEvent(CardBookView.EventType.Help);
			sceneView.ChartView.RemoveEvent(CardBookChartView.EventType.Receive);
			sceneView.ChartView.RemoveEvent(CardBookChartView.EventType.List);
			sceneView.ListView.RemoveEvent(CardBookListView.EventType.Album);
			sceneView.DetailView.RemoveEvent(CardBookDetailView.EventType.Artist);
			sceneView.DetailView.RemoveEvent(CardBookDetailView.EventType.Left);
			sceneView.DetailView.RemoveEvent(CardBookDetailView.EventType.Right);
		}

		/// <summary>
		/// The cancel sound plays on every back press, but only Chart, List and Detail respond, so
		/// back is ignored while the scene is loading.
		/// </summary>
		protected override void OnBack()
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
			switch ((StateType)State)
			{
				case StateType.Chart:
				{
					// From the chart, the new-mark state is checked first, then the background is
					// set up, and only in that callback is the previous scene opened behind the
					// loading indicator.
					CardBookControl.CheckNewMark();
					ViewControl.SetupBackground(() =>
					{
						LoadingIndicator.Active();
						SetStateOpenScene(SceneControl.PrevSceneId, true);
					});
				}
				break;
				case StateType.List:
				{
					SetStateChart();
				}
				break;
				case StateType.Detail:
				{
					// Hide last badge.
					CardBookAlbum album = selectedAlbum;
					if (album != null)
					{
						// The indices are used without bounds checks, so OnArrow and OnArtist must
						// keep them in range.
						var theme = album.ThemeList[selectedThemeIndex];
						var artist = theme.ArtistList[selectedArtistIndex];
						if (artist != null)
						{
							artist.HideNew();
						}
					}
	
					// To list scene.
					PreloadControl.RemoveTexture("CardBookAlbum", () =>
					{
						selectedThemeIndex = 0;
						selectedArtistIndex = 0;
						SetStateList();
					});
				}
				break;
			}
		}
	
		/// <summary>
		/// Queues the card book's assets under the "CardBook" group, then preloads that group. The
		/// callback completes the indicator, closes the fade and only then reaches Done, so the
		/// chart is built after its textures are present.
		/// </summary>
		private void SetStateLoading()
		{
			SetState(StateType.Loading);
			CardBook cardBook = CardBookControl.CardBook;
			if (cardBook != null)
			{
				cardBook.Preload("CardBook", false);
			}
			LoadingIndicator.Active();
			PreloadControl.PreloadTexture("CardBook", () =>
			{
				LoadingIndicator.Complete();
				Fade.Close();
				SetStateDone();
			});
		}
	
		private void SetStateDone()
		{
			SetState(StateType.Done);
			SetStateChart();
			SceneControl.ShowScene();
		}
	
		/// <summary>
		/// Rebuilds the chart parameters from CardBookControl.CardBook on every call, so coming
		/// back from the list or from a reward shows current counts and receive state. If there is
		/// no card book, the state is still set to Chart but the layout is not switched.
		/// </summary>
		private void SetStateChart()
		{
			SetState(StateType.Chart);
			CardBook cardBook = CardBookControl.CardBook;
			if (cardBook != null)
			{
				var param = new CardBookChartView.Param();
				param.cellParams = GetChartCellParams();
				param.heart = cardBook.Heart;
				param.cardCount = cardBook.GetCardCount();
				param.cardMaxCount = cardBook.GetCardMaxCount();
				param.isNext = cardBook.IsNext;
				// The localized format string receives the heart target value, passed through
				// ToCommaSeparatedStringL, as its {0}.
				param.rewardHeader = string.Format(LocaleControl.GetString(30600010), StringExtension.ToCommaSeparatedStringL(cardBook.HeartTargetValue, 3));
				param.productParam = ViewControl.GetProductParam(cardBook.Data, true);
				param.btnReceiveText = LocaleControl.GetString(20404046);
				param.isReceive = cardBook.IsReceive;
				param.btnListText = LocaleControl.GetString(20404047);
				param.isNew = cardBook.IsNew();
				sceneView.ShowChartLayout(LocaleControl.GetString(30600011));
				sceneView.ChartView.Refresh(param);
			}
		}
	
		/// <summary>
		/// The list view is given only a count and a factory, and it asks for cell data by index.
		/// The factory returns null for an out-of-range index or a null album.
		/// </summary>
		private void SetStateList()
		{
			SetState(StateType.List);
			CardBook cardBook = CardBookControl.CardBook;
			if (cardBook != null)
			{
				sceneView.ShowListLayout(LocaleControl.GetString(30600012));
				sceneView.ListView.SetData(cardBook.AlbumList.Count, (dataIndex, index) =>
				{
					if (index < cardBook.AlbumList.Count)
					{
						CardBookAlbum album = cardBook.AlbumList[index];
						if (album != null)
						{
							return new CardBookAlbumCellView.Param
							{
								albumPath = album.Data.ImageLargePath,
								name = album.Data.Name,
								number = string.Format("<color=#DCDCDCFF>{0} </color>/ {1}", album.GetCount(), album.GetMaxCount()),
								isNew = album.IsNew()
							};
						}
					}
					return null;
				});
			}
		}
	
		/// <summary>
		/// isFirst defaults to -1 and is forwarded unchanged to DetailView.Refresh. OnAlbum passes
		/// 0, while the arrow and artist handlers pass -1.
		/// </summary>
		private void SetStateDetail(int isFirst = -1)
		{
			SetState(StateType.Detail);
			CardBookAlbum album = selectedAlbum;
			if (album != null)
			{
				var theme = album.ThemeList[selectedThemeIndex];
				// When switching themes, selectedArtistIndex is kept if the new theme has that
				// many artists, and reset to 0 otherwise.
				var artist = theme.ArtistList[selectedArtistIndex];
				var param = new CardBookDetailView.Param();
				param.albumPath = album.Data.ImageLargePath;
				param.albumCategory = album.Data.CategoryName;
				param.albumName = album.Data.Name;
				param.themeName = theme.Data.Name;
				param.themeCount = album.ThemeList.Count;
				param.themeIndex = selectedThemeIndex;
				param.artistParams = new List<CardBookDetailView.ArtistParam>();
				// The artist at selectedArtistIndex is used without a null check, so that index
				// must point to a non-null entry.
				param.artistName = artist.Data.Name;
				// Null artists are skipped, so each entry in artistParams is one non-null artist
				// of the current theme, in list order.
				for (int i = 0; i < theme.ArtistList.Count; i++)
				{
					CardBookArtist data = theme.ArtistList[i];
					if (data == null)
					{
						continue;
					}
					var cellParam = new CardBookDetailView.ArtistParam();
					cellParam.artistName = data.Data.Name;
					cellParam.isNew = data.IsNew();
					param.artistParams.Add(cellParam);
				}
				param.normalCardParams = GetCardParam(artist.GetSlotList(CardType.Normal));
				param.normalHeader = LocaleControl.GetString(30600007);
				param.prismCardParams = GetCardParam(artist.GetSlotList(CardType.Sign));
				param.prismHeader = LocaleControl.GetString(30600008);
				param.signatureHeader = LocaleControl.GetString(30600009);
				param.signatureCardParams = GetCardParam(artist.GetSlotList(CardType.Prism));
				sceneView.ShowDetailLayout(LocaleControl.GetString(30600013));
				sceneView.DetailView.Refresh(param, isFirst);
			}
		}
	
		/// <summary>
		/// After the reward request returns, the reward presentation opens, and the chart is
		/// rebuilt only when that presentation closes, so the receive button reflects the new
		/// state.
		/// </summary>
		private void OnReceive()
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			LoadingIndicator.Active();
			CardBookControl.GetReward((responseCode) =>
			{
			LoadingIndicator.Complete();
			ProvidePresenter.AddParam(ProvidePresenter.ViewType.All);
			ProvidePresenter.Open(() => {
			SetStateChart();
			});
			});
		}
	
        private void OnList()
        {
            SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
            SetStateList();
        }

		private void OnHelp()
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
			PresenterFactory.Open(PresenterFactory.Type.Help, new HelpPresenter.Param
			{
				selectCode = 9
			});
		}
		
		/// <summary>
		/// The album index is parsed from the clicked cell's GameObject name, so list cells must be
		/// named by their data index. A non-numeric name or an out-of-range index throws, and the
		/// exception is caught and logged. The theme and artist indices are not reset here; OnAlbum
		/// relies on the Detail branch of OnBack having set them to 0.
		/// </summary>
		private void OnAlbum(GameObject go)
		{
			try
			{
				int index = int.Parse(go.name);
				CardBook cardBook = CardBookControl.CardBook;
				if (cardBook != null)
				{
					CardBookAlbum album = cardBook.AlbumList[index];
					if (album != null)
					{
						selectedAlbum = album;
						// The album's assets go into the "CardBookAlbum" group, which is the same
						// group that OnBack removes when leaving detail.
						album.Preload("CardBookAlbum");
						SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
						LoadingIndicator.Active();
						PreloadControl.PreloadTexture("CardBookAlbum", () =>
						{
							LoadingIndicator.Complete();
							SetStateDetail(0);
						});
					}
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e);
			}
		}
	
		/// <summary>
		/// The artist index comes from the cell's GameObject name, the same way as in OnAlbum.
		/// Clicking the artist that is already selected does nothing. Otherwise, after SaveSync
		/// completes, the new badge of the artist being left is hidden before the index moves, so
		/// leaving an artist clears its badge.
		/// </summary>
		private void OnArtist(GameObject go)
		{
			try
			{
				int index = int.Parse(go.name);
				if (index != selectedArtistIndex)
				{
					CardBookControl.SaveSync(() =>
					{
						SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
						CardBookAlbum album = selectedAlbum;
						if (album != null)
						{
							var theme = album.ThemeList[selectedThemeIndex];
							var artist = theme.ArtistList[selectedArtistIndex];
							if (artist != null)
							{
								artist.HideNew();
							}
						}
						selectedArtistIndex = index;
						SetStateDetail(-1);
					});
				}
			}
			catch (Exception e)
			{
				Debug.LogWarning(e);
			}
		}
	
		/// <summary>
		/// Assumes selectedAlbum is set. Theme indices wrap around: with 4 themes, left from 0
		/// gives 3 and right from 3 gives 0. Afterwards the artist index is clamped against the new
		/// theme's artist count.
		/// </summary>
		private void OnArrow(bool isLeft)
		{
			SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
			int themeIndex = selectedThemeIndex;
			if (isLeft)
			{
				themeIndex--;
				themeIndex = themeIndex < 0 ? selectedAlbum.ThemeList.Count - 1 : themeIndex;
			}
			else
			{
				themeIndex++;
				themeIndex = themeIndex >= selectedAlbum.ThemeList.Count ? 0 : themeIndex;
			}
			selectedThemeIndex = themeIndex;
			if (selectedArtistIndex >= selectedAlbum.ThemeList[themeIndex].ArtistList.Count)
			{
				selectedArtistIndex = 0;
			}
			SetStateDetail(-1);
		}
	
		/// <summary>
		/// Returns null when there is no card book; otherwise returns one cell for each non-null
		/// chart entry, with focus decided by the user's favorite card.
		/// </summary>
		private List<CardBookChartCellView.Param> GetChartCellParams()
		{
			CardBook cardBook = CardBookControl.CardBook;
			if (cardBook == null)
			{
				return null;
			}
			var list = new List<CardBookChartCellView.Param>();
			for (int i = 0; i < cardBook.ChartList.Count; i++)
			{
				CardBookChart data = cardBook.ChartList[i];
				if (data == null)
				{
					continue;
				}
				var param = new CardBookChartCellView.Param();
				param.value = data.Value;
				param.valueMax = data.ValueMax;
				param.photoPath = data.PhotoPath;
				param.namePath = data.NamePath;
				param.isFocused = data.IsFocused(UserControl.FavoriteCard);
				list.Add(param);
			}
			return list;
		}
	
		/// <summary>
		/// Null slots are skipped. A slot that is not registered gets isCover true, so its card is
		/// drawn covered.
		/// </summary>
		private List<CardBookCardCellView.Param> GetCardParam(List<CardBookSlot> list)
		{
			var imageList = new List<CardBookCardCellView.Param>();
			for (int i = 0; i < list.Count; i++)
			{
				CardBookSlot data = list[i];
				if (data == null)
				{
					continue;
				}
				var param = new CardBookCardCellView.Param();
				param.cardParam = ViewControl.GetCardSmallParam(data.Data, data.Grade, true);
				param.cardParam.isCover = data.IsRegistered ? false : true;
				param.isNew = data.IsNew;
				imageList.Add(param);
			}
			return imageList;
		}
	}
}
