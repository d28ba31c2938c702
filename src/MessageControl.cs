/*
 * Manages the post box. It builds a Map of Data wrappers from message storage and derives a
 * DisplayList of unexpired messages, newest id first. It tracks a new-message mark by comparing
 * message ids with ids saved in PlayerPrefs. GetMessageList first pulls notices, then fetches the
 * list again only when RefreshTime has passed or a refresh is forced, and calls Open to rebuild
 * the state. Attachment actions send server results through CardBookControl.Regist before clearing
 * Map and queuing rewards. Map and DisplayList exist only between Open and Close. Find and
 * UpdateDisplayList check IsOpened, but HasReceipt, MessageListCompare and
 * MessageListSaveForClient read the collections directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static Quaretra.Network.Client;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Quaretra.Network.Storage;
using Ext;
using Ext.Collection.AntiGC;
using Ext.Event;
using Ext.Unity3D.Cdn;
using Newtonsoft.Json;
using UnityEngine;

namespace Quaretra
{
  public class MessageControl
  {
    public static bool  IsOpened     { get; private set; }
    /// <summary>
    /// Interval in seconds, compared against Unity's Time.time, between list fetches; 300 means
    /// five minutes.
    /// </summary>
    public static int   RefreshTime  = 300;
    private static bool isNewMark;
    /// <summary>
    /// Time.time deadline after which GetMessageList_Step_2 fetches again; it starts at 0, so the
    /// first call fetches once Time.time has moved past zero.
    /// </summary>
    private static float MessageRefreshTime;

    /// <summary>
    /// Number of saved ids, which are stored under keys msg_0 up to msg_{count-1}.
    /// </summary>
    private static int MessageCount {
      get {
        return PlayerPrefs.GetInt("msg_count", 0);
      }
      set {
        PlayerPrefs.SetInt("msg_count", value);
      }
    }

    /// <summary>
    /// Returns null when no id is stored at that index.
    /// </summary>
    private static string GetMessageID(int index)
    {
      return PlayerPrefs.GetString(string.Format("msg_{0}", index), null);
    }

    /// <summary>
    /// The long id is stored as a string because PlayerPrefs only stores int, float and string
    /// values.
    /// </summary>
    private static void SetMessageID(int index, long key)
    {
      PlayerPrefs.SetString(string.Format("msg_{0}", index), key.ToString());
    }

    private static void DeleteMessageID(int index)
    {
      PlayerPrefs.DeleteKey(string.Format("msg_{0}", index));
    }

    /// <summary>
    /// Wraps a server message; Subject and Description drop the locale token, and IsLocale records
    /// whether either field carried it.
    /// </summary>
    public class Data
    {
      private Quaretra.Network.Model.Entity.Message Raw;

      public Data(Quaretra.Network.Model.Entity.Message raw)
      {
        Raw = raw;

        var localeToken = "Locale@";

        IsLocale = false;
        // When the token is found, the first token-length characters are cut off; for example,
        // "Locale@9" becomes Subject "9" with IsLocale true.
        var subjectLocaleIndex = SubjectRaw.IndexOf(localeToken);
        if(subjectLocaleIndex != -1)
        {
          IsLocale = true;
          Subject = SubjectRaw.Substring(localeToken.Length);
        }
        else
        {
          Subject = SubjectRaw;
        }

        // The description is checked on its own, so IsLocale is true if either field has the
        // token.
        var descriptionLocaleIndex = DescriptionRaw.IndexOf(localeToken);
        if(descriptionLocaleIndex != -1)
        {
          IsLocale = true;
          Description = DescriptionRaw.Substring(localeToken.Length);
        }
        else
        {
          Description = DescriptionRaw;
        }
      }

      public long                            ObjectID    { get { return Raw.objectID; } }
      public ItemCategory?                   ProvideItem { get { return Raw.provideItem; } }
      public int?                            Quantity    { get { return Raw.quantity; } }
      public string                          Sender      { get { return Raw.sender; } }
      public MessageType                     Type        { get { return Raw.type; } }
      private string                         SubjectRaw     { get { return Raw.subject; } }
      private string                         DescriptionRaw { get { return Raw.description; } }
      public string                          Subject     { get; private set; }
      public string                          Description { get; private set; }
      /// <summary>
      /// Writing Status changes the underlying raw message, not a copy held by this wrapper.
      /// </summary>
      public MessageStatus                   Status {
        get { return Raw.status; }
        set { Raw.status = value; }
      }

      public DateTime ExpiredTime { get { return Raw.expiredAt.MsToDateTime(); } }

      /// <summary>
      /// A message with no sender counts as sent by the manager.
      /// </summary>
      public bool IsManagerSend     { get { return Sender == null; } }
      /// <summary>
      /// These checks compare the raw subject, token included, not the stripped Subject.
      /// </summary>
      public bool IsInvenFullMsg    { get { return SubjectRaw == "Locale@1"; } }
      public bool IsGiftMsg         { get { return SubjectRaw == "Locale@9"; } }
      /// <summary>
      /// Claimable only when both the item and the quantity are present.
      /// </summary>
      public bool IsReceipt         { get { return ProvideItem != null && Quantity != null; } }
      /// <summary>
      /// True only for the listed card pack categories; a missing item or any other category gives
      /// false.
      /// </summary>
      public bool IsCardProvideItem {
        get {
          var isCardProvideItem = false;
          if(ProvideItem != null)
          {
            switch((ItemCategory)ProvideItem)
            {
              case ItemCategory.CardPackNormal:
              case ItemCategory.CardPackPremium:
              case ItemCategory.CardPackSpecial:
              case ItemCategory.CardPackC:
              case ItemCategory.CardPackB:
              case ItemCategory.CardPackA:
              case ItemCategory.CardPackS:
              case ItemCategory.CardPackR:
              case ItemCategory.CardPackDesign:
              case ItemCategory.CardPackRuby:
                isCardProvideItem = true;
                break;

              default:
                break;
            }
          }
          return isCardProvideItem;
        }
      }
      public bool IsLocale {
        get;
        set;
      }

      public bool IsExpired(DateTime now)
      {
        return ExpiredTime <= now;
      }
    }

    /// <summary>
    /// JSON shape that ConvertDescription expects a message description to have.
    /// </summary>
    public class DescriptionResponse
    {
      public string image;
      public string href;
      public string text;
    }

    /// <summary>
    /// The setter broadcasts a mark-update notification naming PostBox only when the value actually
    /// changes.
    /// </summary>
    public static bool IsNewMark
    {
      get {
        return isNewMark;
      }

      set {
        if(isNewMark != value)
        {
          isNewMark = value;
          BroadcastTunnel<string, object[]>.Notify("com.quaretra.update.mark", new object[] { "PostBox" });
        }
      }
    }

    public static Dictionary<long, Data> Map            { get; private set; }
    public static FastArray<Data>        DisplayList    { get; private set; }

    /// <summary>
    /// Close runs first; Map is then rebuilt from every stored message, and Dictionary.Add throws
    /// if two messages share an ObjectID.
    /// </summary>
    public static void Open(bool isFullMessage)
    {
      Close();

      IsOpened = true;

      Map = new Dictionary<long, Data>(16);
      foreach(var raw in Quaretra.Network.Storage.Storage<long, Quaretra.Network.Model.Entity.Message>.Values)
      {
        var model = new MessageControl.Data(raw);
        Map.Add(model.ObjectID, model);
      }
      UpdateDisplayList();

      MessageListCompare();
    }

    /// <summary>
    /// Returns null when the post box is closed or the id is not in Map.
    /// </summary>
    public static MessageControl.Data Find(long id)
    {
      if(IsOpened)
      {
        Data model = null;
        if(Map.TryGetValue(id, out model))
        {
          return model;
        }
      }
      return null;
    }

    public static void Close()
    {
      if(IsOpened)
      {
        IsOpened = false;
        Map = null;
        DisplayList = null;
      }
    }

    /// <summary>
    /// Drops expired messages and sorts by ObjectID, highest first; for example, ids 5, 9 and 7
    /// come out as 9, 7, 5.
    /// </summary>
    public static void UpdateDisplayList()
    {
      if(IsOpened)
      {
        var now = TimeControl.CurrentTime;

        // Map.Count is an upper bound, so the array is sized once before expired items are
        // skipped.
        var count = Map.Count;          // For GC
        DisplayList = new FastArray<Data>(count);

        foreach(var item in Map.Values)
        {
          var isExpired = item.IsExpired(now);
          if(!isExpired)
          {
            DisplayList.Add(item);
          }
        }
        DisplayList.Sort((l, r) => l.ObjectID < r.ObjectID ? 1 : l.ObjectID > r.ObjectID ? -1 : 0);
      }
    }

    private static void ResetMessageRefreshTime()
    {
      MessageRefreshTime = Time.time + RefreshTime;
    }

    /// <summary>
    /// Expiry is checked again against the current time because DisplayList may have been built
    /// earlier; DisplayList must exist, so Open must have run.
    /// </summary>
    public static bool HasReceipt()
    {
      var now = TimeControl.CurrentTime;
      for(var i = 0; i < DisplayList.Count; ++i)
      {
        var temp = DisplayList[i];
        if(!temp.IsExpired(now) && temp.IsReceipt)
        {
          return true;
        }
      }
      return false;
    }

    #region Message New Mark
    /// <summary>
    /// Example: saved ids {10, 11} and Map keys {10, 11, 12} set the mark, because 12 is unsaved.
    /// Saved ids missing from Map do not matter. With no saved ids, any message sets the mark.
    /// </summary>
    public static void MessageListCompare()
    {
      IsNewMark = false;

      var count = MessageCount;
      if(0 < count)
      {
        var objectIDList = new List<long>();
        for(var i = 0; i < count; ++i)
        {
          // long.Parse expects every saved slot from 0 to count-1 to hold a numeric id.
          objectIDList.Add(long.Parse(GetMessageID(i)));
        }

        foreach(var key in Map.Keys)
        {
          var isExist = objectIDList.Contains(key);
          if(!isExist)
          {
            IsNewMark = true;
            break;
          }
        }
      }
      else if(0 < Map.Count)
      {
        IsNewMark = true;
      }
    }

    /// <summary>
    /// Saves Map's keys in enumeration order to msg_0 onward, then deletes slots past the new
    /// count; for example, 5 old ids and 3 keys delete msg_3 and msg_4.
    /// </summary>
    public static void MessageListSaveForClient()
    {
      var i = 0;
      foreach(var key in Map.Keys)
      {
        SetMessageID(i++, key);
      }

      var old = MessageCount;
      if(i < old)
      {
        for(var j = i; j < old; ++j)
        {
          DeleteMessageID(j);
        }
      }
      MessageCount = i;
    }
    #endregion

    /// <summary>
    /// Any exception, such as text that is not JSON, a JSON null or a malformed href, falls back to
    /// the raw text as bodyText. Out values assigned before the failure keep their values.
    /// </summary>
    public static void ConvertDescription(long objectID, string text, out WWWFile.DownloadPath imageDownloadPath, out Uri imageLink, out string bodyText)
    {
      imageDownloadPath = null;
      imageLink = null;
      bodyText = null;

      try
      {
        var data = JsonConvert.DeserializeObject<DescriptionResponse>(text);
        if(!string.IsNullOrEmpty(data.image))
        {
          imageDownloadPath = AssetPathControl.ToImagePath(data.image, AssetPathControl.PATH_FOLDER_IMAGE_MESSAGE, objectID.ToString(), null);
        }

        if(!string.IsNullOrEmpty(data.href))
        {
          // new Uri throws on a relative or malformed address, which sends control to the
          // fallback.
          imageLink = new Uri(data.href);
        }

        bodyText = data.text;
        return;
      }
      catch(Exception)
      {
        // idontCare
      }

      bodyText = text;
    }

    #region Action
    public static void TakeAttachment(bool isInvenFullMsg, long objectID, Action<int> callback)
    {
      PostBoxCommand.takeAttachment((handle, list) =>
                                      {

                                        if(handle.isSucceed)
                                        {
                                          CardBookRegist(list, callback);
                                        }
                                        else if(callback != null)
                                        {
                                          callback(handle.code);
                                        }
                                      }, objectID);
    }

    public static void TakeAttachmentAll(Action<int> callback)
    {
      PostBoxCommand.takeAttachmentAll((handle, list) =>
                                         {
                                           if(handle.isSucceed)
                                           {
                                             CardBookRegist(list, callback);
                                           }
                                           else if(callback != null)
                                           {
                                             callback(handle.code);
                                           }
                                         });
    }

    /// <summary>
    /// Runs after a successful take: once the card book registers the items, Map is emptied, so
    /// Find returns null until Open runs again. ProvideControl is then cleared and refilled. The
    /// callback gets the card book's response code whether or not it succeeded.
    /// </summary>
    private static void CardBookRegist(List<RecentProvide> list, Action<int> callback)
    {
      CardBookControl.Regist(list, responseCode =>
                                     {
                                       if(responseCode == (int)NetworkCode.Success)
                                       {
                                         Map.Clear();
                                         ProvideControl.Clear();

                                         // Walks backward so that removing an entry does not shift
                                         // entries not yet visited.
                                         for(var i = list.Count - 1; i >= 0; --i)
                                         {
                                           if(list[i].tag == "chargeTicket")
                                           {
                                             // This changes the caller's list, so chargeTicket
                                             // entries are neither queued as rewards nor tracked.
                                             list.Remove(list[i]);
                                           }
                                         }

                                         ProvideControl.AddRewards(list, "all");

                                         TrackingBusinessControl.SendProvideList(list, "Normal", "Message", "Message");
                                       }

                                       if(callback != null)
                                       {
                                         callback(responseCode);
                                       }
                                     });
    }

    /// <summary>
    /// Any failure is reported as NetworkCode.Error rather than the server code, and Map is not
    /// updated here.
    /// </summary>
    public static void Delete(long objectID, Action<int> callback)
    {
      PostBoxCommand.delete(handle =>
                            {
                              if(handle.isSucceed)
                              {
                                if(callback != null)
                                {
                                  callback((int)NetworkCode.Success);
                                }
                              }
                              else
                              {
                                if(callback != null)
                                {
                                  callback((int)NetworkCode.Error);
                                }
                              }
                            }, objectID);
    }

    /// <summary>
    /// A failed notice pull ends with NetworkCode.Error and never reaches the list fetch.
    /// </summary>
    public static void GetMessageList(bool isForce, Action<int> callback)
    {
      PostBoxCommand.pullNoticeMessage(handle =>
                                       {
                                         if(handle.isSucceed)
                                         {
                                           GetMessageList_Step_2(isForce, callback);
                                         }
                                         else
                                         {
                                           if(callback != null)
                                           {
                                             callback((int)NetworkCode.Error);
                                           }
                                         }
                                       });
    }

    private static void GetMessageList_Step_2(bool isForce, Action<int> callback)
    {
      // When the interval has not passed and no refresh is forced, success is reported without a
      // network call and Map is left as it is.
      var isTimeOut = MessageRefreshTime < Time.time;
      if(isTimeOut || isForce)
      {
        PostBoxCommand.getMessageList(handle =>
                                      {
                                        if (handle.isSucceed)
                                        {
                                          // The deadline is reset before Open rebuilds Map,
                                          // DisplayList and the new mark.
                                          ResetMessageRefreshTime();
                                          Open(PostBoxCommand.isNewMessage);

                                          if(callback != null)
                                          {
                                            callback((int)NetworkCode.Success);
                                          }
                                        }
                                        else
                                        {
                                          if(callback != null)
                                          {
                                            callback((int)NetworkCode.Error);
                                          }
                                        }
                                      });
      }
      else if(callback != null)
      {
        callback((int)NetworkCode.Success);
      }
    }
    #endregion
  }
}
