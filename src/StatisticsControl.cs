/*
 * Fetches a user's statistics from the server and turns each element of the returned JSON array
 * into a Statistics object, keeping array order.
 */
using System;
using System.Collections.Generic;
using static Quaretra.Network.Client;
using Quaretra.Network.Command;
using Quaretra.Network.Model.Entity;
using Newtonsoft.Json.Linq;

namespace Quaretra
{
    public class StatisticsControl
    {
        public StatisticsControl()
        {
        }

        public static List<Statistics> CreateList(object responseResult)
        {
            List<Statistics> list = new List<Statistics>();

            // The response must be a JArray; an empty array gives an empty list.
            JArray array = (JArray)responseResult;
            for (JToken t = array.First; null != t; t = t.Next)
            {
                list.Add(new Statistics(t));
            }

            return list;
        }

        /// <summary>
        /// On success the callback gets 1000 and the parsed list; on failure it gets the handler's
        /// code and a null list. A null callback is skipped.
        /// </summary>
        public static void GetStatistics(long userObjectId, Action<int, List<Statistics>> callback)
        {
            MyRoomCommand.getStatistics((NetworkHandler handle) =>
            {
                if (handle.isSucceed)
                {
                    List<Statistics> statisticsList = CreateList(handle.response.result);

                    if (null != callback)
                    {
                        callback(1000, statisticsList);
                    }
                }
                else if (null != callback)
                {
                    callback(handle.code, null);
                }
            }, userObjectId);
        }
    }
}
