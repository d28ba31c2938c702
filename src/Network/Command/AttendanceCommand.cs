/*
 * Static wrappers for the "Attendance" server class, following the AccountCommand pattern. Each
 * sends a request, converts a successful non-null JSON result into typed data and passes it to the
 * optional callback, or null otherwise.
 */
using Quaretra.Network.Model.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra.Network.Command
{
    public class AttendanceCommand : ICommand
    {
        public static bool isComebackAttendance = false;

        public static Client.NetworkHandler getAttendanceInfo(Action<Client.NetworkHandler, AttendanceInfo> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                AttendanceInfo data = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    // getAttendanceInfo expects a JSON object here; any other token type makes the
                    // cast throw.
                    JObject result = (JObject)handle.response.result;

                    data = result.ToObject<AttendanceInfo>();
                }

                if (callback != null) callback(handle, data);
            },
            false, "Attendance", "getAttendanceInfo");
        }

        public static Client.NetworkHandler checkAttendance(Action<Client.NetworkHandler, List<RecentProvide>> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                List<RecentProvide> data = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    // Rewards arrive as a JSON array; an object here makes the cast throw.
                    JArray result = (JArray)handle.response.result;

                    data = result.ToObject<List<RecentProvide>>();
                }

                if (callback != null) callback(handle, data);
            },
            false, "Attendance", "checkAttendance");
        }

        public static Client.NetworkHandler comebackAttendanceGetAndTake(Action<Client.NetworkHandler, ComebackStatus, List<RecentProvide>> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                ComebackStatus comebackStatus = null;
                List<RecentProvide> data = null;

                // The result holds the comeback status (null when none is running) and the rewards
                // taken today.
                if (handle.isSucceed && handle.response.result != null)
                {
                    JObject result = (JObject)handle.response.result;
                    // Both keys are read by name. A missing key returns a null token, and calling
                    // ToObject on it throws.
                    comebackStatus = result["comebackStatus"].ToObject<ComebackStatus>();
                    data = result["recentProvidedList"].ToObject<List<RecentProvide>>();
                }

                if (callback != null) callback(handle, comebackStatus, data);
            },
            false, "Attendance", "comebackAttendanceGetAndTake", new object[] { Client.userObjectId, Client.accessToken});
        }
    }
}
