/*
 * Keeps a static list of name card statistics. GetStatistics sends the request, and on success
 * CreateList turns the JSON array in the response into NameCardStatistics objects, which are
 * stored in statisticsList and passed to the callback. Open resets the list to empty and Close
 * sets it to null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Ext;
using static Quaretra.Network.Client;
using Quaretra.Network.Command;

namespace Quaretra
{
    /// <summary>
    /// 유저가 보유에 카드에 대한 통계를 만들기
    /// 코인환산, 총 소유 개수, 총 등급평균
    /// </summary>
    public class ProfileControl
    {
        public static bool IsOpened
        {
            get;
            private set;
        }
        /// <summary>
        /// Replaced by each successful GetStatistics, even while closed, and null after Close.
        /// </summary>
        public static List<NameCardStatistics> statisticsList;

        public static void Open()
        {
            Close();
            IsOpened = true;
            statisticsList = new List<NameCardStatistics>();
        }

        public static void Close()
        {
            if (IsOpened)
            {

                IsOpened = false;
                statisticsList = null;
            }
        }

        /// <summary>
        /// responseResult must be a Json.NET JArray or the cast throws. Its tokens are walked in
        /// order through First and Next, and an empty array yields an empty list.
        /// </summary>
        public static List<NameCardStatistics> CreateList(object responseResult)
        {
            List<NameCardStatistics> list = new List<NameCardStatistics>();
            Newtonsoft.Json.Linq.JArray arr = (Newtonsoft.Json.Linq.JArray)responseResult;
            for (var obj = arr.First; obj != null; obj = obj.Next)
            {
                list.Add(new NameCardStatistics(obj));
            }
            return list;
        }

        /// <summary>
        /// On failure the callback gets the error code and null, and statisticsList keeps its
        /// previous value.
        /// </summary>
        public static void GetStatistics(long userObjectId, Action<int, List<NameCardStatistics>> callback)
        {
            MyRoomCommand.getStatistics((handle) =>
            {
                if (handle.isSucceed)
                {
                    List<NameCardStatistics> list = CreateList(handle.response.result);
                    statisticsList = list;
                    callback?.Invoke(ERROR.SUCCESS, list);
                }
                else
                {
                    callback?.Invoke(handle.code, null);
                }
            }, userObjectId);
        }
    }
}
