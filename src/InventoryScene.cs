/*
 * Runs the card inventory screen as a state machine. The states are Loading, Done, Main (album
 * overview), Info (one selected card or an empty slot), Sell, Levelup and Upgrade. OnOpen binds
 * the subview events to handlers and fills the subviews with localized text, then enters Loading.
 * Loading preloads assets and syncs cards, and only after both finish does Done show the view and
 * switch to Main. Each SetStateX method stores the state, builds a param for its subview and calls
 * UpdateDisplayCardList, which filters InventoryControl.CardMap by the current state and category
 * into the sorted displayCards. The fields selectedCard, selectedArtist and materialCards carry
 * choices between states, and each card's IsMaterial flag is set or cleared whenever it enters or
 * leaves materialCards.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra
{
  /// <summary>
  /// Every handler casts the inherited State to StateType to decide what to do, so behaviour
  /// depends on SetState having stored one of the StateType values.
  /// </summary>
  public class InventoryScene : Scene
  {
    /// <summary>
    /// Controls the category filter in Extract. All keeps every card that passes the state filter,
    /// and Album keeps only cards of the selected album. Category persists the int value, so
    /// reordering these members changes what a stored preference means.
    /// </summary>
    public enum CategoryType
    {
      All,
      Album,
    }

    /// <summary>
    /// Loading and Done are passed through while opening, and Main to Upgrade are interactive
    /// screens. OnBack and UpdateDisplayCardList switch on these values, and UpdateDisplayCardList
    /// has no case for Loading or Done, so in those states it leaves displayCards empty.
    /// </summary>
    public enum StateType
    {
      Loading,
      Done,
      Main,
      Info,
      Sell,
      Levelup,
      Upgrade,
    }

    /// <summary>
    /// Assigned in OnOpen and null until then, which is why OnUpdateCardCount checks it before use.
    /// </summary>
    private InventoryView        sceneView;

    /// <summary>
    /// Not cached: every read and write goes to PlayerPrefs, so the chosen category survives
    /// closing the scene and restarting. When no value is stored it defaults to All.
    /// </summary>
    public CategoryType          Category        { get { return (CategoryType)PlayerPrefs.GetInt("inven_category_type", (int)CategoryType.All); } set { PlayerPrefs.SetInt("inven_category_type", (int)value); } }
    /// <summary>
    /// Stored as the text bool.ToString gives ("True" or "False") and read back with bool.Parse,
    /// which throws FormatException for any other stored text. Defaults to true.
    /// </summary>
    public bool                  IsLevelAscending { get { return bool.Parse(PlayerPrefs.GetString("inven_level_ascending", bool.TrueString)); } set { PlayerPrefs.SetString("inven_level_ascending", value.ToString()); } }
    /// <summary>
    /// Same storage scheme as IsLevelAscending. In UpdateDisplayCardList a true value puts higher
    /// grades first.
    /// </summary>
    public bool                  IsGradeAscending { get { return bool.Parse(PlayerPrefs.GetString("inven_grade_ascending", bool.TrueString)); } set { PlayerPrefs.SetString("inven_grade_ascending", value.ToString()); } }

    /// <summary>
    /// Cards currently listed in the collect view, rebuilt from scratch by each
    /// UpdateDisplayCardList. OnCollectCard turns a tapped slot index straight into a position in
    /// this list, so the order must match what the scroller last drew.
    /// </summary>
    private List<Card>           displayCards;
    /// <summary>
    /// Cards picked for selling, as level-up materials, or as the single upgrade material.
    /// OnCollectCard caps the count at MaxSellCount, MaxMaterial or one depending on the state, and
    /// ClearMaterialCards empties the list on most state changes.
    /// </summary>
    private List<Card>           materialCards;

    /// <summary>
    /// Set from a main slot or a collect card and cleared on Sell, Shop and on back from Info or
    /// Sell. SetStateInfo, SetStateLevelup and SetStateUpgrade read its Name without a null check,
    /// so it must be set in those states.
    /// </summary>
    private ArtistDataWrapper.Data selectedArtist;
    /// <summary>
    /// May be null while selectedArtist is set, when the tapped album slot has no card; Info then
    /// draws an empty slot.
    /// </summary>
    private Card                   selectedCard;

    /// <summary>
    /// Binds every subview event to a handler and initializes each subview with localized strings.
    /// It then hides the view and the scene and starts loading; nothing is visible until
    /// SetStateDone calls Show and ShowScene.
    /// </summary>
    protected override void OnOpen()
    {
      Capabilities.Add("topView", null);

      Mina.Wrapper.BgmPlayer.PlaySingle(AssetPathControl.BGM_INVENTORY);

      // The cast throws if the attached component is not an InventoryView, and every line below
      // depends on it.
      sceneView = (InventoryView)SceneViewComponent;
      sceneView.BindEvent(InventoryView.EventType.Help, (evt, arg) => { OnHelp(); });

      // The Card event's argument is the touched slot's GameObject, whose name OnMainCard parses
      // as the card index.
      sceneView.MainView.BindEvent(InvenMainView.TouchEvent.List, (evt, arg) => { OnList(); });
      sceneView.MainView.BindEvent(InvenMainView.TouchEvent.Card, (evt, arg) => { OnMainCard((GameObject)arg); });

      sceneView.InfoView.BindEvent(InvenInfoView.EventType.Detail, (evt, arg)   => { OnDetail(); });
      sceneView.InfoView.BindEvent(InvenInfoView.EventType.Favorite, (evt, arg) => { OnFavorite(); });
      sceneView.InfoView.BindEvent(InvenInfoView.EventType.Lock, (evt, arg)     => { OnLock(); });
      sceneView.InfoView.BindEvent(InvenInfoView.EventType.Levelup, (evt, arg)  => { OnLevelup(); });
      sceneView.InfoView.BindEvent(InvenInfoView.EventType.Upgrade, (evt, arg)  => { OnUpgrade(); });
      sceneView.InfoView.BindEvent(InvenInfoView.EventType.Equip, (evt, arg)    => { OnEquip(); });
      sceneView.InfoView.BindEvent(InvenInfoView.EventType.Unequip, (evt, arg)  => { OnUnequip(); });

      // As in the main view, the GameObject name is parsed as an index, here into materialCards.
      sceneView.SellView.BindEvent(InvenSellView.TouchEvent.Card, (evt, arg)    => { OnSellCard((GameObject)arg); });
      sceneView.SellView.BindEvent(InvenSellView.TouchEvent.Execute, (evt, arg) => { OnSellExecute(); });

      sceneView.LevelupView.BindEvent(InvenLevelupView.TouchEvent.Material, (evt, arg) => { OnLevelupMaterial((GameObject)arg); });
      sceneView.LevelupView.BindEvent(InvenLevelupView.TouchEvent.Detail, (evt, arg) => { OnDetail(); });
      sceneView.LevelupView.BindEvent(InvenLevelupView.TouchEvent.Execute, (evt, arg) => { OnLevelupExecute(); });

      // The upgrade material event ignores its argument, because OnUpgradeMaterial always removes
      // the single entry at index 0.
      sceneView.UpgradeView.BindEvent(InvenUpgradeView.TouchEvent.Material, (evt, arg) => { OnUpgradeMaterial(); });
      sceneView.UpgradeView.BindEvent(InvenUpgradeView.TouchEvent.Detail, (evt, arg) => { OnDetail(); });
      sceneView.UpgradeView.BindEvent(InvenUpgradeView.TouchEvent.Execute, (evt, arg) => { OnUpgradeExecute(); });

      sceneView.CollectView.BindEvent(InvenCollectView.EventType.Level, (evt, arg)     => { OnSortLevel(); });
      sceneView.CollectView.BindEvent(InvenCollectView.EventType.Grade, (evt, arg)     => { OnSortGrade(); });
      sceneView.CollectView.BindEvent(InvenCollectView.EventType.Number, (evt, arg)    => { OnNumber(); });
      sceneView.CollectView.BindEvent(InvenCollectView.EventType.Recommend, (evt, arg) => { OnRecommend(); });
      sceneView.CollectView.BindEvent(InvenCollectView.EventType.Sell, (evt, arg)      => { OnSell(); });
      sceneView.CollectView.BindEvent(InvenCollectView.EventType.Shop, (evt, arg)      => { OnShop(); });
      sceneView.CollectView.BindEvent(InvenCollectView.EventType.Card, (evt, arg)      => { OnCollectCard((GameObject)arg); });

      // Expand and Select only play a click; the category actually changes through the All and
      // Album events.
      sceneView.CategoryView.BindEvent(InvenCategoryView.TouchEvent.Expand, (evt, arg)  => { Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL); });
      sceneView.CategoryView.BindEvent(InvenCategoryView.TouchEvent.All, (evt, arg)     => { OnCategory(CategoryType.All); });
      sceneView.CategoryView.BindEvent(InvenCategoryView.TouchEvent.Album, (evt, arg)   => { OnCategory(CategoryType.Album); });
      sceneView.CategoryView.BindEvent(InvenCategoryView.TouchEvent.Select, (evt, arg)  => { Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL); });

      // Refreshes the card counter whenever the account's card count is broadcast. OnClose removes
      // the same method, and the optional parameter lets OnUpdateCardCount serve as both this
      // handler and a direct call.
      Ext.Event.BroadcastTunnel<string, object[]>.Add("com.quaretra.account.user.card.count", OnUpdateCardCount);

      // Created before any state method runs, because UpdateDisplayCardList and ClearMaterialCards
      // use both lists without null checks.
      displayCards  = new List<Card>();
      materialCards = new List<Card>();
      {
        string groupHeader = LocaleControl.GetString(20404018);
        string groupNumber = LocaleControl.GetString(30300001);
        sceneView.Initialize(groupHeader, groupNumber);
      }
      {
        string headerText    = LocaleControl.GetString(20404019);
        string nameText      = LocaleControl.GetString(30300019);
        string scoreText     = LocaleControl.GetString(30300020);
        string raveText      = LocaleControl.GetString(30300021);
        string gradeEmptyText = LocaleControl.GetString(30300022);
        sceneView.MainView.Initialize(InventoryControl.AlbumCount, headerText, nameText, scoreText, raveText, gradeEmptyText);
        // Runs when the user scrolls the album pager. Scrolling to the page that is already
        // selected returns early, so no sound plays and nothing rebuilds. Any other page becomes
        // the selected album and the scene switches to Main from whatever state it was in.
        sceneView.MainView.PageJumpListener += (pageIndex) =>
        {
          if (InventoryControl.SelectedAlbumIndex == pageIndex)
          {
            return;
          }
          Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_SLIDE_SCROLL);

          InventoryControl.SelectedAlbumIndex = pageIndex;
          SetStateMain(true);
        };
      }
      sceneView.InfoView.Initialize(InventoryControl.AlbumCount);
      {
        string title   = LocaleControl.GetString(20102017);
        string message = LocaleControl.GetString(20403062);
        string execute = LocaleControl.GetString(20404025);
        sceneView.SellView.Initialize(title, message, execute);
      }
      {
        string title   = LocaleControl.GetString(20403063);
        string execute = LocaleControl.GetString(20404027);
        sceneView.LevelupView.Initialize(title, execute);
      }
      {
        string title   = LocaleControl.GetString(20403064);
        string message = LocaleControl.GetString(20403065);
        string execute = LocaleControl.GetString(20404028);
        sceneView.UpgradeView.Initialize(title, message, execute);
      }
      {
        string groupHeader = LocaleControl.GetString(20404022);
        string groupNumber = LocaleControl.GetString(20404023);
        string groupLevel  = LocaleControl.GetString(20404024);
        string groupGrade  = LocaleControl.GetString(20404026);
        // String id 20404025 is also the sell view's execute text, so the collect view's sell
        // label and the sell button share one string.
        string groupSell   = LocaleControl.GetString(20404025);
        sceneView.CollectView.Initialize(groupHeader, groupNumber, groupSell, groupLevel, groupGrade);
      }
      {
        string categoryAll   = LocaleControl.GetString(20404020);
        string categoryAlbum = LocaleControl.GetString(20404021);
        sceneView.CategoryView.Initialize(categoryAlbum, categoryAll);
      }

      // Hidden here and shown again only by SetStateDone, once preloading and the card sync have
      // both finished.
      sceneView.Hide();
      SceneControl.HideScene();
      SetStateLoading();
    }

    /// <summary>
    /// Unsubscribes the card count broadcast and removes the view bindings made in OnOpen.
    /// </summary>
    protected override void OnClose()
    {
      Ext.Event.BroadcastTunnel<string, object[]>.Remove("com.quaretra.account.user.card.count", OnUpdateCardCount);

      sceneView.RemoveEvent(InventoryView.EventType.Help);

      sceneView.MainView.RemoveEvent(InvenMainView.TouchEvent.List);
      sceneView.MainView.RemoveEvent(InvenMainView.TouchEvent.Card);

      sceneView.InfoView.RemoveEvent(InvenInfoView.EventType.Detail);
      sceneView.InfoView.RemoveEvent(InvenInfoView.EventType.Favorite);
      sceneView.InfoView.RemoveEvent(InvenInfoView.EventType.Lock);
      sceneView.InfoView.RemoveEvent(InvenInfoView.EventType.Levelup);
      sceneView.InfoView.RemoveEvent(InvenInfoView.EventType.Upgrade);
      sceneView.InfoView.RemoveEvent(InvenInfoView.EventType.Equip);
      sceneView.InfoView.RemoveEvent(InvenInfoView.EventType.Unequip);

      sceneView.SellView.RemoveEvent(InvenSellView.TouchEvent.Card);
      sceneView.SellView.RemoveEvent(InvenSellView.TouchEvent.Execute);

      sceneView.LevelupView.RemoveEvent(InvenLevelupView.TouchEvent.Material);
      sceneView.LevelupView.RemoveEvent(InvenLevelupView.TouchEvent.Execute);

      sceneView.UpgradeView.RemoveEvent(InvenUpgradeView.TouchEvent.Material);
      sceneView.UpgradeView.RemoveEvent(InvenUpgradeView.TouchEvent.Execute);

      sceneView.CollectView.RemoveEvent(InvenCollectView.EventType.Level);
      sceneView.CollectView.RemoveEvent(InvenCollectView.EventType.Grade);
      sceneView.CollectView.RemoveEvent(InvenCollectView.EventType.Number);
      sceneView.CollectView.RemoveEvent(InvenCollectView.EventType.Sell);
      sceneView.CollectView.RemoveEvent(InvenCollectView.EventType.Shop);
      sceneView.CollectView.RemoveEvent(InvenCollectView.EventType.Card);

      sceneView.CategoryView.RemoveEvent(InvenCategoryView.TouchEvent.Expand);
      sceneView.CategoryView.RemoveEvent(InvenCategoryView.TouchEvent.All);
      sceneView.CategoryView.RemoveEvent(InvenCategoryView.TouchEvent.Album);
      sceneView.CategoryView.RemoveEvent(InvenCategoryView.TouchEvent.Select);
    }

    /// <summary>
    /// Steps back one level. From Main it leaves for the previous scene. Info and Sell return to
    /// Main and drop the selection and materials. Levelup and Upgrade return to Info with the
    /// selection kept. In Loading or Done only the cancel sound plays.
    /// </summary>
    protected override void OnBack()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
      switch ((StateType)State)
      {
        case StateType.Main:
          // Leaving from Main clears new-card marks, then opens SceneControl.PrevSceneId with the
          // loading indicator shown.
          InventoryControl.HideNewMark();

          LoadingIndicator.Active();
          SetStateOpenScene(SceneControl.PrevSceneId, true);
          break;
        case StateType.Info:
          selectedCard   = null;
          selectedArtist = null;
          ClearMaterialCards();
          SetStateMain(true);
          break;
        case StateType.Sell:
          selectedCard   = null;
          selectedArtist = null;
          ClearMaterialCards();
          SetStateMain(true);
          break;
        // The selection is kept because Info redraws the same card; only the chosen materials are
        // dropped.
        case StateType.Levelup:
        case StateType.Upgrade:
          ClearMaterialCards();
          SetStateInfo(true);
          break;
      }
    }

    /// <summary>
    /// Queues the "Inventory" preload for every non-null album in DisplayAlbumList and every
    /// non-null card in CardMap. It then preloads that texture group and, inside its callback, runs
    /// CardSaveSync. SetStateDone therefore runs only after both steps have completed, in that
    /// order.
    /// </summary>
    private void SetStateLoading()
    {
      SetState(StateType.Loading);

      // Walks indexes 0 to AlbumCount-1 of DisplayAlbumList and skips null entries.
      for (int i = 0; i < InventoryControl.AlbumCount; i++)
      {
        var album = InventoryControl.DisplayAlbumList[i];
        if (album == null)
        {
          continue;
        }
        album.Preload("Inventory");
      }

      foreach (var kv in InventoryControl.CardMap)
      {
        var card = kv.Value;
        if (card == null)
        {
          continue;
        }
        card.Preload("Inventory", false);
      }

      LoadingIndicator.Active();
      PreloadControl.PreloadTexture("Inventory", () =>
      {
        InventoryControl.CardSaveSync(() =>
        {
          LoadingIndicator.Complete();
          Fade.Close();
          SetStateDone();
        });
      });
    }

    /// <summary>
    /// The order matters. SetCategory runs UpdateDisplayCardList while State is still Done, so that
    /// pass collects nothing. SetStateMain then builds the real list once State is Main. ShowScene
    /// comes last, after the first layout is in place.
    /// </summary>
    private void SetStateDone()
    {
      SetState(StateType.Done);
      sceneView.Show();

      sceneView.CollectView.SetLevel(IsLevelAscending);
      sceneView.CollectView.SetGrade(IsGradeAscending);
      // The main scroller asks for each slot by album data index and card index; the album comes
      // from DisplayAlbumList at that index.
      sceneView.MainView.SetSlot(InventoryControl.AlbumCount, (dataIndex, cardIndex) => { return GetMainCardParam(InventoryControl.DisplayAlbumList[dataIndex], cardIndex); });
      SetCategory(Category);
      OnUpdateCardCount();
      ClearMaterialCards();
      SetStateMain(true);

      SceneControl.ShowScene();
    }

    /// <summary>
    /// Fills the album header from SelectedAlbum, which it uses without a null check. isReload is
    /// passed on to UpdateDisplayCardList: true resets the collect slots and false only refreshes
    /// them.
    /// </summary>
    private void SetStateMain(bool isReload)
    {
      SetState(StateType.Main);
      var album = InventoryControl.SelectedAlbum;

      var param = new InvenMainView.Param();
      {
        param.albumName = album.Data.Name;
        param.albumPath = album.Data.ImageSmallPath;
        param.gradeEmpty = LocaleControl.GetString(30300007);
        param.grade = album.Grade;
        // Without a theme, both theme fields become empty strings rather than keeping their
        // default values.
        if (album.ThemeData != null)
        {
          param.themeLevel = string.Format("{0} {1}", LocaleControl.GetString(30000008), album.ThemeLevel);
          param.themeName  = album.ThemeData.Name;
        }
        else
        {
          param.themeLevel = string.Empty;
          param.themeName  = string.Empty;
        }
        param.score = album.Bonus;

        // Only theme levels 1, 2 and 3 have a rave string; any other level, for example 0, leaves
        // it empty.
        param.rave = string.Empty;
        switch (album.ThemeLevel)
        {
          case 1: param.rave = LocaleControl.GetString(30100018); break;
          case 2: param.rave = LocaleControl.GetString(30100019); break;
          case 3: param.rave = LocaleControl.GetString(30100020); break;
        }
      }
      sceneView.ShowMainLayout();
      sceneView.MainView.Refresh(param);
      sceneView.MainView.RefreshScroller();
      sceneView.MainView.JumpToDataIndex(InventoryControl.SelectedAlbumIndex, false);

      UpdateDisplayCardList(isReload);
    }

    /// <summary>
    /// Shows the selected card, or an empty slot when selectedCard is null. The collect list then
    /// narrows to cards of selectedArtist through ExtractWithArtist.
    /// </summary>
    private void SetStateInfo(bool isReload)
    {
      SetState(StateType.Info);

      var album  = InventoryControl.SelectedAlbum;
      var card   = selectedCard;
      var artist = selectedArtist.Name;
      // With no card there is no level to cap, so isMaxLevel is false.
      bool isMaxLevel = card != null ? card.IsMaxLevel : false;

      var param = new InvenInfoView.Param();
      {
        param.albumName      = album.Data.Name;
        param.albumPath      = album.Data.ImageSmallPath;
        param.statusParam    = GetStatusParam(card, artist, isMaxLevel);
        param.abilityParam   = ViewControl.GetCardAbilityParam(card);
        param.notice         = LocaleControl.GetString(20403180);
        param.upgradeText    = LocaleControl.GetString(20404028);
        param.levelupText    = LocaleControl.GetString(20404027);
        param.unequipText    = LocaleControl.GetString(20404030);
        param.equipText      = LocaleControl.GetString(20404029);
        // For an empty slot only isEmpty is set; the favorite, equip, lock and max-level flags
        // keep their Param defaults.
        if (card != null)
        {
          param.isEmpty      = false;
          param.isFavorite   = card.IsFavorite(UserControl.FavoriteCard);
          param.isEquip      = card.IsEquip;
          param.isLock       = card.IsLock;
          param.isMaxLevel   = card.IsMaxLevel;
        }
        else
        {
          param.isEmpty      = true;
        }
      }

      var messageBody = LocaleControl.GetString(30300005);
      sceneView.ShowInfoLayout(new string[] { messageBody });
      sceneView.InfoView.Refresh(param);

      UpdateDisplayCardList(isReload);
    }

    /// <summary>
    /// Totals the sell value of the chosen cards. For example, three cards with SellPrice 100, 200
    /// and 50 give number 3 and rhythmPoint 350. number counts every list entry, including any null
    /// ones that the sum skips.
    /// </summary>
    private void SetStateSell(bool isReload)
    {
      SetState(StateType.Sell);

      var param = new InvenSellView.Param();
      if (materialCards != null)
      {
        int rp     = 0;
        int number = materialCards.Count;
        for (int i = 0; i < number; i++)
        {
          var card = materialCards[i];
          if (card == null)
          {
            continue;
          }
          rp += card.SellPrice;
        }
        param.number      = number;
        param.rhythmPoint = rp;
      }

      var messageBody = LocaleControl.GetString(30300002);
      sceneView.ShowSellLayout(new string[] { messageBody });
      sceneView.SellView.Refresh(param);
      // Always MaxSellCount slots; indexes past materialCards.Count come back from
      // GetMaterialCardParam as placeholder slots.
      sceneView.SellView.SetSlot(InventoryControl.MaxSellCount, (dataIndex, index) => { return GetMaterialCardParam(materialCards, index); });

      UpdateDisplayCardList(isReload);
    }

    /// <summary>
    /// Projects the selected card's total exp after absorbing every material. Each material adds
    /// its MaterialExp, and a material that IsSameCard as the selection adds a further
    /// MaterialBonus percent, truncated to int. For example, AccrueExp 500 plus two materials of
    /// 100 exp, one of them the same card, with a bonus of 50 gives 500 + 100 + 100 + 50 = 750.
    /// </summary>
    private int GetAccrueExp()
    {
      int accrueExp = selectedCard.AccrueExp;
      for (int i = 0; i < materialCards.Count; i++)
      {
        var card = materialCards[i];
        if (card == null)
        {
          continue;
        }
        accrueExp += card.MaterialExp;
        if (card.IsSameCard(selectedCard))
        {
          accrueExp += (int)(card.MaterialExp * (InventoryControl.MaterialBonus / 100.0f));
        }
      }
      return accrueExp;
    }

    /// <summary>
    /// Looks up the balance row for the card's grade at the projected exp. GetLevel, GetMaxExp,
    /// GetScore and GetEnergy each call this, so each one walks materialCards again.
    /// </summary>
    private CardBalanceDataWrapper.Data GetData()
    {
      int accrueExp = GetAccrueExp();
      var data      = CardBalanceDataWrapper.GetDataWithAccrueExp(selectedCard.Grade, accrueExp);
      return data;
    }

    /// <summary>
    /// Levels gained is the projected row level minus the current level, clamped at zero. For
    /// example, current level 5 and row level 8 give 3.
    /// </summary>
    private int GetLevel()
    {
      var data  = GetData();
      int level = data.Level - selectedCard.Level;
      if (level < 0)
      {
        level = 0;
      }
      return level;
    }

    /// <summary>
    /// Exp already earned inside the projected level is the projected total minus the row's
    /// CardAccrueExp. For example, 750 minus 600 gives 150.
    /// </summary>
    private int GetExp()
    {
      int accrueExp = GetAccrueExp();
      var data      = CardBalanceDataWrapper.GetDataWithAccrueExp(selectedCard.Grade, accrueExp);
      return accrueExp - data.CardAccrueExp;
    }

    /// <summary>
    /// The projected row's CardExp becomes the maxExp increment passed to the level bar.
    /// </summary>
    private int GetMaxExp()
    {
      var data = GetData();

      return data.CardExp;
    }

    /// <summary>
    /// Projected score gain. The row's Score gets a percentage bonus chosen by card kind, and
    /// IsPrism is tested first, so a card that is both prism and sign uses SignPrismScore. The
    /// current score is then subtracted and the result clamped at zero.
    /// </summary>
    private int GetScore()
    {
      var data = GetData();
      int score = data.Score;
      if (selectedCard.IsPrism)
      {
        // For example, Score 1000 with a bonus of 20 gives 1000 + 200 = 1200; with a current score
        // of 1100 the gain shown is 100.
        score += (int)(data.Score * (data.SignPrismScore / 100.0f));
      }
      else if (selectedCard.IsSign)
      {
        score += (int)(data.Score * (data.PrismScore / 100.0f));
      }
      score = score - selectedCard.Score;
      if (score < 0)
      {
        score = 0;
      }
      return score;
    }

    /// <summary>
    /// Energy gain is the projected row energy minus the current energy, never below zero.
    /// </summary>
    private int GetEnergy()
    {
      var data   = GetData();
      int energy = data.Energy - selectedCard.Energy;
      if (energy < 0)
      {
        energy = 0;
      }
      return energy;
    }

    /// <summary>
    /// Cost of the level-up is the sum of MaterialPrice over non-null materials; with no materials
    /// it is 0.
    /// </summary>
    private int GetPrice()
    {
      int price = 0;
      for (int i = 0; i < materialCards.Count; i++)
      {
        var card = materialCards[i];
        if (card == null)
        {
          continue;
        }
        price += card.MaterialPrice;
      }
      return price;
    }

    /// <summary>
    /// Shows the level-up preview for selectedCard with the picked materials. selectedCard must be
    /// non-null, because every projection helper reads it; OnLevelup checks this before entering.
    /// </summary>
    private void SetStateLevelup(bool isReload)
    {
      SetState(StateType.Levelup);

      int plusLevel = GetLevel();
      int exp       = GetExp();
      int maxExp    = GetMaxExp();
      int score     = GetScore();
      int energy    = GetEnergy();
      int price     = GetPrice();

      var card   = selectedCard;
      var artist = selectedArtist.Name;

      var param = new InvenLevelupView.Param();
      {
        // Max level is judged on the projection, so a level 28 card gaining 2 levels with MaxLevel
        // 30 shows as maxed.
        bool isMaxLevel    = card.Level + plusLevel >= card.MaxLevel;
        param.statusParam = GetStatusParam(card, artist, isMaxLevel, plusLevel, exp, maxExp);
        param.abilityParam = ViewControl.GetCardAbilityParam(card, score, energy);
        param.materialParams = new List<InvenCardView.Param>();
        param.price = price;
        // Always MaxMaterial slots; indexes past the chosen materials become placeholders.
        for (int i = 0; i < InventoryControl.MaxMaterial; i++)
        {
          param.materialParams.Add(GetMaterialCardParam(materialCards, i));
        }
      }

      var textInfo   = LocaleControl.GetString(30300005);
      var textSelect = LocaleControl.GetString(30300003);
      sceneView.ShowLevelupLayout(new string[] { textInfo, textSelect });
      sceneView.LevelupView.Refresh(param);

      UpdateDisplayCardList(isReload);
    }

    /// <summary>
    /// Upgrade takes exactly one material, held at index 0. The price is that card's UpgradePrice,
    /// or 0 while no material is chosen. A null selectedCard is tolerated by the isMaxLevel test
    /// and by GetStatusParam.
    /// </summary>
    private void SetStateUpgrade(bool isReload)
    {
      SetState(StateType.Upgrade);

      var card   = selectedCard;
      var artist = selectedArtist.Name;
      var isMaxLevel = card != null ? card.IsMaxLevel : false;

      var param = new InvenUpgradeView.Param();
      {
        param.statusParam   = GetStatusParam(card, artist, isMaxLevel);
        param.abilityParam  = ViewControl.GetCardAbilityParam(card);
        param.materialParam = GetMaterialCardParam(materialCards, 0);
        if (materialCards != null && 0 < materialCards.Count)
        {
          param.price = materialCards[0].UpgradePrice;
        }
        else
        {
          param.price = 0;
        }
      }

      var messageBody   = LocaleControl.GetString(30300005);
      var messageSelect = LocaleControl.GetString(30300004);
      sceneView.ShowUpgradeLayout(new string[] { messageBody, messageSelect });
      sceneView.UpgradeView.Refresh(param);
      UpdateDisplayCardList(isReload);
    }

    /// <summary>
    /// Persists the category, moves the tab highlight and rebuilds the collect list with a slot
    /// reset.
    /// </summary>
    private void SetCategory(CategoryType type)
    {
      Category = type;
      switch (type)
      {
        case CategoryType.All:
          sceneView.CategoryView.SelectAll();
          break;
        case CategoryType.Album:
          sceneView.CategoryView.SelectAlbum();
          break;
      }
      UpdateDisplayCardList();
    }

    /// <summary>
    /// Rebuilds displayCards: it clears the list, runs every card in CardMap through the filter for
    /// the current state, then sorts. true resets the collect slots to the new count, and false
    /// only refreshes the scroller that is already set up.
    /// </summary>
    private void UpdateDisplayCardList(bool isReload = true)
    {
      displayCards.Clear();
      foreach (var kv in InventoryControl.CardMap)
      {
        var card = kv.Value;
        // Each state uses its own filter, and every filter ends in Extract, which applies the
        // category.
        switch ((StateType)State)
        {
          case StateType.Main:
            Extract(card);
            break;
          case StateType.Info:
            ExtractWithArtist(card, selectedArtist);
            break;
          case StateType.Sell:
          case StateType.Levelup:
            ExtractWithSafety(card, selectedCard);
            break;
          case StateType.Upgrade:
            ExtractWithUpgrade(card, selectedCard);
            break;
        }
      }
      // The comparators return 1 when l has the lower grade, so with IsGradeAscending true higher
      // grades come first and with false lower grades come first. Equal grades are ordered by
      // level in the same way, following IsLevelAscending, and equal levels by artist name through
      // CompareTo. For example, (grade 2, level 1), (3, 5) and (3, 2) with both flags true sort as
      // (3, 5), (3, 2), (2, 1). List.Sort is not stable, so full ties may swap between rebuilds.
      if (IsGradeAscending)
      {
        if (IsLevelAscending)
        {
          displayCards.Sort((l, r) =>
          { return (l.Grade < r.Grade) ? 1 : (l.Grade > r.Grade) ? -1 : (l.Level < r.Level) ? 1 : (l.Level > r.Level) ? -1 : l.Data.ArtistData.Name.CompareTo(r.Data.ArtistData.Name); });
        }
        else
        {
          displayCards.Sort((l, r) =>
          { return (l.Grade < r.Grade) ? 1 : (l.Grade > r.Grade) ? -1 : (l.Level > r.Level) ? 1 : (l.Level < r.Level) ? -1 : l.Data.ArtistData.Name.CompareTo(r.Data.ArtistData.Name); });
        }
      }
      else
      {
        if (IsLevelAscending)
        {
          displayCards.Sort((l, r) =>
          { return (l.Grade > r.Grade) ? 1 : (l.Grade < r.Grade) ? -1 : (l.Level < r.Level) ? 1 : (l.Level > r.Level) ? -1 : l.Data.ArtistData.Name.CompareTo(r.Data.ArtistData.Name); });
        }
        else
        {
          displayCards.Sort((l, r) =>
          { return (l.Grade > r.Grade) ? 1 : (l.Grade < r.Grade) ? -1 : (l.Level > r.Level) ? 1 : (l.Level < r.Level) ? -1 : l.Data.ArtistData.Name.CompareTo(r.Data.ArtistData.Name); });
        }
      }
      // Slot callbacks read displayCards by index, so a slot reset is needed whenever the number
      // of listed cards may have changed.
      if (isReload)
      {
        sceneView.CollectView.SetSlot(displayCards.Count, (dataIndex, index) => { return GetCollectCardParam(displayCards, index); });
      }
      else
      {
        sceneView.CollectView.RefreshScroller();
      }
    }

    /// <summary>
    /// In Info only cards by the selected artist are listed; with a null artist nothing is.
    /// </summary>
    private void ExtractWithArtist(Card card, ArtistDataWrapper.Data artist)
    {
      if (artist == null)
      {
        return;
      }
      if (card.Data.ArtistCode != artist.Code)
      {
        return;
      }
      Extract(card);
    }

    /// <summary>
    /// Sell and Levelup never list favorite, equipped or locked cards, or the selected card itself,
    /// so none of these can be picked through the collect list.
    /// </summary>
    private void ExtractWithSafety(Card card, Card selectedCard)
    {
      if ((card.IsFavorite(UserControl.FavoriteCard)))
      {
        return;
      }
      if ((card.IsEquip) || (card.IsLock))
      {
        return;
      }
      // Compared by ObjectId rather than by reference.
      if ((selectedCard != null) && (card.ObjectId == selectedCard.ObjectId))
      {
        return;
      }
      Extract(card);
    }

    /// <summary>
    /// Same exclusions as ExtractWithSafety. With a card selected, a candidate must also match its
    /// theme, artist, grade and level exactly. With no selection only the exclusions apply.
    /// </summary>
    private void ExtractWithUpgrade(Card card, Card selectedCard)
    {
      if ((card.IsFavorite(UserControl.FavoriteCard)))
      {
        return;
      }
      if ((card.IsEquip) || (card.IsLock))
      {
        return;
      }
      if (selectedCard != null)
      {
        if (card.ObjectId == selectedCard.ObjectId)
        {
          return;
        }
        if (card.Data.ThemeCode != selectedCard.Data.ThemeCode)
        {
          return;
        }
        if (card.Data.ArtistCode != selectedCard.Data.ArtistCode)
        {
          return;
        }
        if (card.Grade != selectedCard.Grade)
        {
          return;
        }
        if (card.Level != selectedCard.Level)
        {
          return;
        }
      }
      Extract(card);
    }

    /// <summary>
    /// Last filter step, shared by every state: All adds the card, and Album adds it only when its
    /// album code equals InventoryControl.SelectedAlbumCode.
    /// </summary>
    private void Extract(Card card)
    {
      switch (Category)
      {
        case CategoryType.All:
          displayCards.Add(card);
          break;
        case CategoryType.Album:
          if (card.Data.AlbumData.Code == InventoryControl.SelectedAlbumCode)
          {
            displayCards.Add(card);
          }
          break;
      }
    }

    /// <summary>
    /// Does no cap or duplicate check. OnCollectCard checks MaxMaterial and only calls this for
    /// cards whose IsMaterial is false.
    /// </summary>
    private void RegistMaterialCard(Card card)
    {
      if (card != null)
      {
        card.IsMaterial = true;
        materialCards.Add(card);
      }
    }

    /// <summary>
    /// List.Remove drops the first matching entry and does nothing if the card is absent.
    /// </summary>
    private void UnregistMaterialCard(Card card)
    {
      if (card != null)
      {
        card.IsMaterial = false;
        materialCards.Remove(card);
      }
    }

    /// <summary>
    /// Clears IsMaterial on every listed card as well as on every chosen one, so a flag on a card
    /// that is displayed but missing from materialCards is also reset before the list is emptied.
    /// </summary>
    private void ClearMaterialCards()
    {
      for (int i = 0; i < displayCards.Count; i++)
      {
        var card = displayCards[i];
        if (card == null)
        {
          continue;
        }
        card.IsMaterial = false;
      }
      for (int i = 0; i < materialCards.Count; i++)
      {
        var card = materialCards[i];
        if (card == null)
        {
          continue;
        }
        card.IsMaterial = false;
      }
      materialCards.Clear();
    }

    /// <summary>
    /// Silently ignores the card once MaxSellCount cards are chosen; OnCollectCard checks the cap
    /// first so it can play the failure sound.
    /// </summary>
    private void RegistSellCard(Card card)
    {
      if (InventoryControl.MaxSellCount <= materialCards.Count)
      {
        return;
      }
      if (card != null)
      {
        card.IsMaterial = true;
        materialCards.Add(card);
      }
    }

    /// <summary>
    /// Same steps as UnregistMaterialCard, used from the sell screens.
    /// </summary>
    private void UnregistSellCard(Card card)
    {
      if (card != null)
      {
        card.IsMaterial = false;
        materialCards.Remove(card);
      }
    }

   // ---------------------------------------------------------------------------

    private void OnCategory(CategoryType type)
    {
      // Plays the click sound and then applies the category through SetCategory, which also
      // persists it.
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
      SetCategory(type);
    }

    private void OnList()
    {
      // Opens the card theme guide for the selected album.
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var param    = new CardThemeGuidePresenter.Param();
      param.album  = InventoryControl.SelectedAlbum;
      var presenter = PresenterFactory.Open(PresenterFactory.Type.CardThemeGuide, param);
    }

    private void OnMainCard(GameObject go)
    {
      try
      {
        // The slot's GameObject name is its card index. A name that is not a number, or an index
        // outside Cards or Artists, throws, and the catch below only logs it, leaving the state
        // unchanged.
        int cardIndex = int.Parse(go.name);
        var album     = InventoryControl.SelectedAlbum;
        if (album != null)
        {
          Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
          // Cards and Artists are read at the same index, so an empty slot still gives an artist
          // and Info shows an empty card.
          selectedCard   = album.Cards[cardIndex];
          selectedArtist = album.Artists[cardIndex];
          SetStateInfo(true);
        }
      }
      catch (System.Exception e)
      {
        Debug.LogWarning(e);
      }
    }

    /// <summary>
    /// Requires selectedCard. The card is copied into a local before the asynchronous preload, so
    /// the popup shows that card even if the selection changes before the callback runs.
    /// </summary>
    private void OnDetail()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var card = selectedCard;
      card.Preload("CardDetail", true);

      LoadingIndicator.Active();
      PreloadControl.PreloadTexture("CardDetail", () =>
      {
        LoadingIndicator.Complete();
        var param                 = new CardDetailPopup.Param();
        // Title, button and headers all come from locale id 5000, with message indices 0 to 8.
        // Indices 4 and 6 are format strings that receive height and weight.
        param.title               = LocaleControl.GetString(5000, LocaleType.Title);
        param.btnOkText           = LocaleControl.GetString(5000, LocaleType.Button);
        param.artistName          = card.Data.ArtistData.Name;
        param.themeName           = card.Data.ThemeData.Name;
        param.level               = string.Format("{0} {1}", LocaleControl.GetString(30000008), card.Level);
        param.cardParam           = ViewControl.GetCardLargeParam(card, true);
        param.abilityParam        = ViewControl.GetCardAbilityParam(card);
        param.realNameHeader      = LocaleControl.GetString(5000, LocaleType.Message, 0);
        param.birthdayHeader      = LocaleControl.GetString(5000, LocaleType.Message, 1);
        param.bloodTypeHeader     = LocaleControl.GetString(5000, LocaleType.Message, 2);
        param.heightHeader        = LocaleControl.GetString(5000, LocaleType.Message, 3);
        param.height              = string.Format(LocaleControl.GetString(5000, LocaleType.Message, 4), card.Data.ArtistData.Height);
        param.weightHeader        = LocaleControl.GetString(5000, LocaleType.Message, 5);
        param.weight              = string.Format(LocaleControl.GetString(5000, LocaleType.Message, 6), card.Data.ArtistData.Weight);
        param.albumNameHeader     = LocaleControl.GetString(5000, LocaleType.Message, 7);
        param.albumReleaseHeader  = LocaleControl.GetString(5000, LocaleType.Message, 8);
        param.realName            = card.Data.ArtistData.RealName;
        param.birthday            = card.Data.ArtistData.Birthday;
        param.bloodType           = card.Data.ArtistData.BloodType;
        param.albumName           = card.Data.AlbumData.Name;
        param.albumRelease        = card.Data.AlbumData.ReleaseTime;
        Popup.Open("Popup_Card_Detail", param);
      });
    }
    
    /// <summary>
    /// Toggles favorite on the server. Code 1000 shows a toast and redraws Info without resetting
    /// slots. -7000 opens notice 5007, and every other code goes to ApiExceptControl.
    /// </summary>
    private void OnFavorite()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var card = selectedCard;
      if (card != null)
      {
        LoadingIndicator.Active();
        InventoryControl.FavoriteCard(card, (responseCode) =>
        {
          LoadingIndicator.Complete();
          if (responseCode == 1000)
          {
            Toast.Active(LocaleControl.GetString(20403128), ViewControl.ToastTouchable, ViewControl.ToastTime);
            SetStateInfo(false);
          }
          else if (responseCode == -7000)
          {
            ViewControl.OpenNotice1BtnPopup(5007);
            return;
          }
          else
          {
            ApiExceptControl.Except(responseCode);
            return;
          }
        });
      }
    }

    /// <summary>
    /// Chooses unlock or lock from the card's current IsLock, each with its own sound and toast.
    /// Response codes are handled as in OnFavorite.
    /// </summary>
    private void OnLock()
    {
      var card = selectedCard;
      if (card != null)
      {
        if (card.IsLock)
        {
          Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_UNLOCK_CARD_INVENTORY);
          LoadingIndicator.Active();
          InventoryControl.Unlock(card, (responseCode) =>
          {
            LoadingIndicator.Complete();
            if (responseCode == 1000)
            {
              Toast.Active(LocaleControl.GetString(20403125), ViewControl.ToastTouchable, ViewControl.ToastTime);
              SetStateInfo(false);
            }
            else if (responseCode == -7000)
            {
              ViewControl.OpenNotice1BtnPopup(5007);
              return;
            }
            else
            {
              ApiExceptControl.Except(responseCode);
              return;
            }
          });
        }
        else
        {
          Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_LOCK_CARD_INVENTORY);
          LoadingIndicator.Active();
          InventoryControl.Lock(card, (responseCode) =>
          {
            LoadingIndicator.Complete();
            if (responseCode == 1000)
            {
              Toast.Active(LocaleControl.GetString(20403124), ViewControl.ToastTouchable, ViewControl.ToastTime);
              SetStateInfo(false);
            }
            else if (responseCode == -7000)
            {
              ViewControl.OpenNotice1BtnPopup(5007);
              return;
            }
            else
            {
              ApiExceptControl.Except(responseCode);
              return;
            }
          });
        }
      }
    }

    private void OnLevelup()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var card = selectedCard;
      if (card != null)
      {
        // Materials are cleared first so no picks from an earlier screen carry over into the
        // projection.
        ClearMaterialCards();
        SetStateLevelup(true);
      }
    }

    private void OnUpgrade()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      // Unlike OnLevelup there is no null check; SetStateUpgrade and ExtractWithUpgrade both
      // accept a null selectedCard.
      ClearMaterialCards();
      SetStateUpgrade(true);
    }

    private void OnEquip()
    {
      var card = selectedCard;
      if (card != null)
      {
        // Passes the card currently in this artist's slot of the selected album, found at
        // selectedArtist.Index, as the equipped card. Info is redrawn on completion whatever the
        // result.
        var param    = new CardEquipPresenter.Param();
        param.artistName   = selectedArtist.Name;
        param.selectedCard = selectedCard;
        param.equippedCard = InventoryControl.SelectedAlbum.Cards[selectedArtist.Index];

        var c = new IPresenter.CompleteCallback((result) =>
        {
          SetStateInfo(false);
        });
        PresenterFactory.Open(PresenterFactory.Type.CardEquip, param, c);
      }
    }

    private void OnUnequip()
    {
      // Same response handling as OnFavorite, with its own toast on success.
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
      var card = selectedCard;
      if (card != null)
      {
        LoadingIndicator.Active();
        InventoryControl.Unequip(card, (responseCode) =>
        {
          LoadingIndicator.Complete();
          if (responseCode == 1000)
          {
            Toast.Active(LocaleControl.GetString(20403127), ViewControl.ToastTouchable, ViewControl.ToastTime);
            SetStateInfo(false);
          }
          else if (responseCode == -7000)
          {
            ViewControl.OpenNotice1BtnPopup(5007);
            return;
          }
          else
          {
            ApiExceptControl.Except(responseCode);
            return;
          }
        });
      }
    }

    private void OnSellCard(GameObject go)
    {
      try
      {
        // The slot index points into materialCards, so tapping an empty slot indexes past the
        // list, throws, and is only logged.
        int index = int.Parse(go.name);
        var card = materialCards[index];
        if (card != null)
        {
          Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
          UnregistSellCard(card);
          SetStateSell(false);
        }
      }
      catch (System.Exception e)
      {
        Debug.LogWarning(e);
      }
    }

    private void OnSellExecute()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);

      var param        = new CardSellPresenter.Param();
      // The presenter receives the materialCards list itself, not a copy, so the
      // ClearMaterialCards in the callback empties the same list the presenter was given.
      param.sellCards  = materialCards;
      var c = new IPresenter.CompleteCallback((result) =>
      {
        ClearMaterialCards();
        SetStateSell(true);
      });
      var presenter = PresenterFactory.Open(PresenterFactory.Type.CardSell, param, c);
    }

    private void OnLevelupMaterial(GameObject go)
    {
      try
      {
        // Same index handling as OnSellCard, but for level-up slots.
        int index = int.Parse(go.name);
        var card = materialCards[index];
        if (card != null)
        {
          Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
          UnregistMaterialCard(card);
          SetStateLevelup(false);
        }
      }
      catch (System.Exception e)
      {
        Debug.LogWarning(e);
      }
    }

    private void OnLevelupExecute()
    {
      // Nothing happens without at least one material, and no sound plays.
      if (materialCards.Count <= 0)
      {
        return;
      }

      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var param           = new CardLevelupPresenter.Param();
      param.selectedCard  = selectedCard;
      param.materialCards = materialCards;

      var c = new IPresenter.CompleteCallback((result) =>
      {
        ClearMaterialCards();
        // A card that has reached max level cannot level further, so the flow returns to Info;
        // otherwise level-up reopens with an empty material list.
        if (selectedCard.IsMaxLevel)
        {
          SetStateInfo(true);
        }
        else
        {
          SetStateLevelup(true);
        }
      });
      var presenter = PresenterFactory.Open(PresenterFactory.Type.CardLevelup, param, c);
    }

    private void OnUpgradeMaterial()
    {
      try
      {
        // The sound plays before the index is read, so with no material it still sounds, then the
        // index throws and is logged.
        Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
        var upgradeCard = materialCards[0];
        if (upgradeCard != null)
        {
          upgradeCard.IsMaterial = false;
          materialCards.Remove(upgradeCard);
        }
        SetStateUpgrade(false);
      }
      catch (System.Exception e)
      {
        Debug.LogWarning(e);
      }
    }

    private void OnUpgradeExecute()
    {
      // Upgrade needs its one material; with none the tap is ignored.
      if (materialCards.Count == 0)
      {
        return;
      }
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var param              = new CardUpgradePresenter.Param();
      param.selectedCard     = selectedCard;
      param.materialCard     = materialCards[0];
      var c = new IPresenter.CompleteCallback((result) =>
      {
        ClearMaterialCards();
        SetStateInfo(true);
      });
      var presenter = PresenterFactory.Open(PresenterFactory.Type.CardUpgrade, param, c);
    }

    private void OnSortLevel()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
      // Flips the persisted flag, updates the sort button and rebuilds the list with a slot reset.
      // OnSortGrade does the same for grade.
      IsLevelAscending = !IsLevelAscending;
      sceneView.CollectView.SetLevel(IsLevelAscending);
      UpdateDisplayCardList();
    }

    private void OnSortGrade()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
      IsGradeAscending = !IsGradeAscending;
      sceneView.CollectView.SetGrade(IsGradeAscending);
      UpdateDisplayCardList();
    }

    private void OnNumber()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var param = new InventoryExpandPresenter.Param();
      {
        param.type = InventoryExpandPresenter.StateType.Inventory;
      }
      // Only an OK result leaves for the store, on its diamond tab.
      var c = new IPresenter.CompleteCallback((result) =>
      {
        if (result.isOk)
        {
          LoadingIndicator.Active();
          StoreControl.SetStoreTabType(StoreScene.TYPE.Diamond);
          SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
        }
      });
      var presenter = PresenterFactory.Open(PresenterFactory.Type.InventoryExpand, param, c);
    }

    /// <summary>
    /// Picks one card per artist of the selected album from displayCards, so candidates depend on
    /// the current state and category. Only cards whose AlbumCode matches the selected album are
    /// considered. Higher grade wins, then higher level at equal grade, and on a full tie the first
    /// one found stays. For example, (grade 2, level 10), (3, 1) and (3, 4) give (3, 4).
    /// </summary>
    private void OnRecommend()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var album = InventoryControl.SelectedAlbum;
      if (album != null)
      {
        var recommnedCardList = new List<Card>();
        for (int i = 0; i < album.Artists.Count; i++)
        {
          var artist = album.Artists[i];
          if (artist == null)
          {
            continue;
          }
          Card recommendCrad = null;
          for (int j = 0; j < displayCards.Count; j++)
          {
            var card = displayCards[j];
            if (card == null)
            {
              continue;
            }
            if (card.Data.AlbumCode != InventoryControl.SelectedAlbumCode)
            {
              continue;
            }
            if (card.Data.ArtistCode == artist.Code)
            {
              if ((recommendCrad == null))
              {
                recommendCrad = card;
              }
              else if (recommendCrad.Grade < card.Grade)
              {
                recommendCrad = card;
              }
              else if ((recommendCrad.Grade == card.Grade) && (recommendCrad.Level < card.Level))
              {
                recommendCrad = card;
              }
            }
          }
          // An artist whose best card is already equipped is skipped, so it is not sent again.
          if ((recommendCrad != null) && (!recommendCrad.IsEquip))
          {
            recommnedCardList.Add(recommendCrad);
          }
        }

        // If no artist yields a card, only a toast is shown and no request is sent.
        if ((recommnedCardList != null) && 0 < recommnedCardList.Count)
        {
          LoadingIndicator.Active();
          InventoryControl.MulitEquip(recommnedCardList, (responseCode) =>
          {
            LoadingIndicator.Complete();
            if (responseCode == 1000)
            {
              Toast.Active(LocaleControl.GetString(20403126), ViewControl.ToastTouchable, ViewControl.ToastTime);
              // On success Main is refreshed without a slot reset.
              SetStateMain(false);
            }
            else
            {
              // Failure codes -7000 and -7001 open notices 5007 and 5008; any other code shows
              // nothing.
              switch (responseCode)
              {
                case -7000: ViewControl.OpenNotice1BtnPopup(5007); break;
                case -7001: ViewControl.OpenNotice1BtnPopup(5008); break;
              }
            }
          });
        }
        else
        {
          Toast.Active(LocaleControl.GetString(20403166), ViewControl.ToastTouchable, ViewControl.ToastTime);
        }
      }
    }

    private void OnSell()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      // The selection is cleared so that ExtractWithSafety excludes no selected card from the sell
      // list.
      selectedCard   = null;
      selectedArtist = null;
      ClearMaterialCards();
      SetStateSell(true);
    }

    private void OnShop()
    {
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      // Drops selection and materials before leaving for the store's card pack tab.
      selectedCard   = null;
      selectedArtist = null;
      ClearMaterialCards();
      StoreControl.SetStoreTabType(StoreScene.TYPE.CardPack);
      LoadingIndicator.Active();
      SceneControl.OpenScene(SceneControl.SCENE_TYPE.Store);
    }

    private void OnHelp()
    {
      // Opens the help presenter with selectCode 2.
      Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_NORMAL);
      var param = new HelpPresenter.Param();
      param.selectCode = 2;
      var presenter = PresenterFactory.Open(PresenterFactory.Type.Help, param);
    }

    private void OnCollectCard(GameObject go)
    {
      try
      {
        // As with the other slot handlers, the name is an index into displayCards, and a bad name
        // or index is only logged.
        int index = int.Parse(go.name);
        var card = displayCards[index];
        if (card != null)
        {
          StateType state = (StateType)State;
          switch (state)
          {
            case StateType.Main:
            case StateType.Info:
              Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_SMALL);
              {
                // Tapping a card switches the selected album to that card's album, so the header
                // and the Album category follow it.
                var album = InventoryControl.GetAlbum(card.Data.AlbumCode);
                if (album != null)
                {
                  InventoryControl.SelectedAlbumIndex = album.DisplayIndex;
                }
              }
              selectedCard   = card;
              selectedArtist = card.Data.ArtistData;
              // The slots are reset only when coming from Main; in Info the scroller is just
              // refreshed.
              SetStateInfo((state == StateType.Main));
              break;
            case StateType.Sell:
              if (card.IsMaterial)
              {
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
                UnregistSellCard(card);
                SetStateSell(false);
              }
              else
              {
                // Checks the cap here, not only in RegistSellCard, so the failure sound plays when
                // the sell list is full.
                if (InventoryControl.MaxSellCount <= materialCards.Count)
                {
                  Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_FAIL_CARD_INVENTORY);
                  return;
                }
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_CARD_INVENTORY);
                RegistSellCard(card);
                SetStateSell(false);
              }
              break;
            case StateType.Levelup:
              if (card.IsMaterial)
              {
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
                UnregistMaterialCard(card);
                SetStateLevelup(false);
              }
              else
              {
                if (InventoryControl.MaxMaterial <= materialCards.Count)
                {
                  Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_FAIL_CARD_INVENTORY);
                  return;
                }
                // Refuses more materials once the projection already reaches max level. For
                // example, level 28 with +2 projected and MaxLevel 30 is refused. The test uses
                // the projection before the new card is added, so the last card accepted may push
                // past the maximum.
                int level = GetLevel();
                if (level + selectedCard.Level >= selectedCard.MaxLevel)
                {
                  Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_FAIL_CARD_INVENTORY);
                  return;
                }

                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_CARD_INVENTORY);
                RegistMaterialCard(card);
                SetStateLevelup(false);
              }
              break;
            case StateType.Upgrade:
              // A tapped card of grade R at max level is refused with a toast before any add or
              // remove.
              if ((card.Grade == CardGrade.R) && (card.IsMaxLevel))
              {
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_CARD_INVENTORY);
                Toast.Active(LocaleControl.GetString(20403165), ViewControl.ToastTouchable, ViewControl.ToastTime);
                return;
              }
              if (card.IsMaterial)
              {
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_BUTTON_CANCEL);
                // Only one upgrade material can exist, so removing index 0 removes the tapped
                // material.
                var upgradeCard = materialCards[0];
                if (upgradeCard != null)
                {
                  upgradeCard.IsMaterial = false;
                  materialCards.Remove(upgradeCard);
                }
                SetStateUpgrade(false);
              }
              else
              {
                // A second material is refused while one is already chosen.
                if (0 < materialCards.Count)
                {
                  Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_FAIL_CARD_INVENTORY);
                  return;
                }
                Mina.Wrapper.SoundFx.Play(AssetPathControl.SOUND_EQUIP_CARD_INVENTORY);
                card.IsMaterial = true;
                materialCards.Add(card);
                SetStateUpgrade(false);
              }
              break;
          }
        }
      }
      catch (System.Exception e)
      {
        Debug.LogWarning(e);
      }
    }

   // ---------------------------------------------------------------------------

    private void OnUpdateCardCount(object[] args = null)
    {
      // Refreshes the card counter from InventoryControl.CardCount and
      // UserControl.CardInvenMaxCount; the broadcast arguments are ignored.
      if (sceneView == null)
      {
        return;
      }
      int cardCount    = InventoryControl.CardCount;
      int cardMaxCount = UserControl.CardInvenMaxCount;

      sceneView.CollectView.SetNumber(cardCount, cardMaxCount);
    }

   // ===========================================================================

    private InvenStatusView.Param GetStatusParam(Card card, string artistName, bool isMaxLevel, int levelPlus = 0, int increaseExp = 0, int increaseMaxExp = 0)
    {
      // With a null card it shows placeholder theme text, null card and level params, and no equip
      // mark. The level increments are non-zero only when called from SetStateLevelup.
      var param = new InvenStatusView.Param();
      {
        param.artistName = artistName;
      }
      if (card != null)
      {
        param.themeName = card.Data.ThemeData.Name;
        param.cardParam = ViewControl.GetCardLargeParam(card, true);
        param.levelParam = GetCardLevelParam(card, isMaxLevel, levelPlus, increaseExp, increaseMaxExp);
        param.isEquip = card.IsEquip;
      }
      else
      {
        param.themeName = LocaleControl.GetString(30300008);
        param.cardParam = null;
        param.levelParam = null;
        param.isEquip = false;
      }
      return param;
    }

    private CardLevelView.Param GetCardLevelParam(Card card, bool isMaxLevel, int levelPlus = 0, int increaseExp = 0, int increaseMaxExp = 0)
    {
      // The current level and exp are combined with the projected increases; outside Levelup all
      // three increases are 0.
      return new CardLevelView.Param()
      {
        levelHeader      = LocaleControl.GetString(30000008),
        level            = card.Level,
        exp              = card.Exp,
        maxExp           = card.MaxExp,
        useNumber        = true,
        isMaxLevel       = isMaxLevel,
        maxLevel         = LocaleControl.GetString(30300018),
        increaseLevel    = levelPlus,
        increaseExp      = increaseExp,
        increaseMaxExp   = increaseMaxExp,
      };
    }

    /// <summary>
    /// A null album gives a null param. An index past Cards gives a blank param. A null card shows
    /// the artist's name, read from Artists at the same index.
    /// </summary>
    private InvenCardView.Param GetMainCardParam(Album album, int index)
    {
      if (album == null)
      {
        return null;
      }

      var param = new InvenCardView.Param();
      if (album.Cards != null && index < album.Cards.Count)
      {
        var card = album.Cards[index];
        if (card != null)
        {
          param.cardParam = ViewControl.GetCardSmallParam(card);
        }
        else
        {
          var artist = album.Artists[index];
          if (artist != null)
          {
            param.artistName = artist.Name;
          }
        }
      }
      return param;
    }
    
    /// <summary>
    /// Every slot starts with placeholder text. A filled slot adds the card's small image and
    /// clears the new, lock, equip and favorite badges.
    /// </summary>
    private InvenCardView.Param GetMaterialCardParam(List<Card> cardList, int index)
    {
      var param = new InvenCardView.Param();
      {
        param.artistName = LocaleControl.GetString(30300008);
      }
      if (cardList != null && index < cardList.Count)
      {
        var card = cardList[index];
        if (card != null)
        {
          param.cardParam   = ViewControl.GetCardSmallParam(card);
          param.isNew       = false;
          param.isLock      = false;
          param.isEquip     = false;
          param.isFavorite  = false;
        }
      }
      return param;
    }
    
    /// <summary>
    /// Returns null for an index past the list. In Info the selected card is drawn with the
    /// material highlight to mark it, and with no selection nothing is highlighted; in every other
    /// state the highlight follows IsMaterial.
    /// </summary>
    private InvenCardView.Param GetCollectCardParam(List<Card> cardList, int index)
    {
      if (cardList != null && index < cardList.Count)
      {
        var card = cardList[index];
        if (card != null)
        {
          bool isMaterial = false;
          StateType state = (StateType)State;
          if (state == StateType.Info)
          {
            if (selectedCard != null)
            {
              if (selectedCard.ObjectId == card.ObjectId)
              {
                isMaterial = true;
              }
              else
              {
                isMaterial = card.IsMaterial;
              }
            }
          }
          else
          {
            isMaterial = card.IsMaterial;
          }
          return new InvenCardView.Param()
          {
            cardParam     = ViewControl.GetCardSmallParam(card, isMaterial),
            isNew         = card.IsNew,
            isLock        = card.IsLock,
            isEquip       = card.IsEquip,
            isFavorite    = card.IsFavorite(UserControl.FavoriteCard),
          };
        }
      }
      return null;
    }
  }
}
