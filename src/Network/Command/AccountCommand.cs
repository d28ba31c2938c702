/*
 * Static client wrappers for the "Account" server class. Each method hands client a response
 * callback, an ignoreAsset flag, the class and method names and an argument array. When the reply
 * arrives, the wrapper checks isSucceed and a non-null result and converts the JSON into the typed
 * value it promises. It then passes that value to the optional callback, or null (0 for
 * authObjectID) when the call failed or returned nothing. login also stores the player's id in
 * Client.userObjectId, which later calls send back, so login has to succeed first.
 */
using Quaretra.Network.Model.Entity;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Quaretra.Network.Command
{
    public class AccountCommand : ICommand
    {
        public static long lastHeadphoneCharge = 0L;
        public static bool canAdvancement = false;
        public static short userLevel = 0;

        /// <summary>
        /// Matches the signatures of both client.request and client.requestFront, so login can pick
        /// either one and still build its request at a single call site.
        /// </summary>
        private delegate Client.NetworkHandler RequestFunc(Action<Client.NetworkHandler> callback, bool ignoreAsset, string clazz, string method, params object[] paramz);

        public static Client.NetworkHandler createAuthentication(Action<Client.NetworkHandler, Authentication> callback)
        {
            // Sends no arguments. The result must be a JSON object for the cast to succeed, and
            // its fields are mapped onto Authentication.
            return client.request((Client.NetworkHandler handle) =>
            {
                Authentication authentication = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    JObject result = (JObject)handle.response.result;

                    authentication = result.ToObject<Authentication>();
                }

                if (callback != null) callback(handle, authentication);
            },
            false, "Account", "createAuthentication");
        }

        /// <summary>
        /// 유저를 만든다.
        /// </summary>
        /// <param name="callback">콜백</param>
        /// <param name="authProvider">인증 제공자</param>
        /// <param name="userId">고유키</param>
        /// <param name="accessToken">인증 키</param>
        /// <param name="nickname">닉네임</param>
        /// <returns></returns>
        public static Client.NetworkHandler createAccount(Action<Client.NetworkHandler> callback, AuthProvider authProvider, string userId, string accessToken,
            string nickname, short language, Device device, bool ignoreAsset = true)
        {
            // Defaults ignoreAsset to true, unlike most calls here. The array order authProvider,
            // userId, accessToken, nickname, language, device is the argument order of the
            // request.
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            ignoreAsset, "Account", "createAccount", new object[] { authProvider, userId, accessToken, nickname, language, device });
        }

        /// <summary>
        /// 유저 로그인을 수행한다.
        /// </summary>
        /// <param name="callback">콜백</param>
        /// <param name="authProvider">인증 타입</param>
        /// <param name="userId">유니크 아이디</param>
        /// <param name="accessToken">인증 토큰</param>
        /// <param name="device">단말기</param>
        /// <param name="immediately">즉시종료 표시여부</param>
        /// <param name="isUpdateAccessToken">토큰 업데이트인지 여부 -> 토큰교체후 재로그인시 사용한다. -> 최우선 메시지로 발송</param>
        /// <returns></returns>
        public static Client.NetworkHandler login(Action<Client.NetworkHandler, Player, long> callback, AuthProvider authProvider, string userId, string accessToken, Device device, bool immediately, bool isUpdateAccessToken=false)
        {
            RequestFunc func = null;

            // isUpdateAccessToken is not sent. It only chooses requestFront, which the doc comment
            // describes as sending the login as the top-priority message.
            if (isUpdateAccessToken) func = client.requestFront;
            else func = client.request;

            return func((Client.NetworkHandler handle) =>
            {
                Player player = null;
                long authObjectID = 0;
                if (handle.isSucceed && handle.response.result != null)
                {
                    JObject result = (JObject)handle.response.result;

                    // Player is built from the nested "user" object, and then nickname, createdAt
                    // and sns are overwritten from top-level fields of the result. sns arrives as
                    // a short and is cast to PlatformChannel.
                    player = result["user"].ToObject<Player>();
                    player.nickname = result["nickname"].Value<string>();
                    player.createdAt = result["createdAt"].Value<long>();
                    player.sns = (PlatformChannel)result["sns"].Value<short>();
                    // Each lookup expects its key in the result. A missing key gives a null token,
                    // and converting it throws inside this callback.
                    authObjectID = result["authObjectID"].Value<long>();
					// Shared static state: changeLanguage and
					// AttendanceCommand.comebackAttendanceGetAndTake send this id, so they depend
					// on a successful login having run.
					Client.userObjectId = player.objectId;
                }

                if (callback != null) callback(handle, player, authObjectID);
            },
            false, "Account", "login", new object[] { authProvider, userId, accessToken, device, immediately });
        }

        /// <summary>
        /// 해당 유저를 SNS 연결한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="channel"></param>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        public static Client.NetworkHandler connectSNSAccount(Action<Client.NetworkHandler> callback, PlatformChannel channel, string uniqueKey)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "Account", "connectSNS", new object[] { (int)channel, uniqueKey });
        }

        /// <summary>
        /// 해당 유저의 SNS연결을 해지한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Client.NetworkHandler disconnectSNSAccount(Action<Client.NetworkHandler> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "Account", "disconnectSNS");
        }

        /// <summary>
        /// SNS된 유저를 찾는다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="authProviderUserID"></param>
        /// <param name="authProviderAccessToken"></param>
        /// <param name="channel"></param>
        /// <param name="uniqueKey"></param>
        /// <returns></returns>
        public static Client.NetworkHandler findSNSAccount(Action<Client.NetworkHandler, Authentication> callback, string authProviderUserID, string authProviderAccessToken, PlatformChannel channel, string uniqueKey)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                Authentication authentication = null;

                // Like the other parsers, a success with an empty result leaves authentication
                // null.
                if (handle.isSucceed && handle.response.result != null)
                {
                    JObject result = (JObject)handle.response.result;

                    authentication = result.ToObject<Authentication>();
                }

                if (callback != null) callback(handle, authentication);
            }, 
            false, "Account", "findUser", new object[] { (int)channel, uniqueKey });
        }

        /// <summary>
        /// 프로필 이미지를 변경한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="profileCode"></param>
        /// <param name="nationCode"></param>
        /// <returns></returns>
        public static Client.NetworkHandler changeProfileImage(Action<Client.NetworkHandler> callback, long profileCode, int nationCode)
        {
            // For both arguments, -1 is replaced by 0 before sending. For example, (-1, 82) sends
            // (0, 82). Any other value, including other negatives, passes through unchanged.
            if (profileCode == -1) profileCode = 0;
            if (nationCode == -1) nationCode = 0;

            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "Account", "changeProfileImage", new object[] { profileCode, nationCode });
        }

        /// <summary>
        /// 프로필 이미지를 구매한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static Client.NetworkHandler buyProfileImage(Action<Client.NetworkHandler> callback, long code)
        {
            // Passes true for ignoreAsset, as getBuyProfileImage does.
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            true, "Account", "buyProfileImage", new object[] { code });
        }

        /// <summary>
        /// 내가 구매한 프로필 이미지 리스트를 가져온다.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Client.NetworkHandler getBuyProfileImage(Action<Client.NetworkHandler, List<int>> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                List<int> buyProfiles = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    // The result must be a JSON array of numbers. Any other token type makes this
                    // cast throw inside the callback.
                    JArray result = (JArray)handle.response.result;

                    buyProfiles = result.ToObject<List<int>>();
                }

                if (callback != null) callback(handle, buyProfiles);
            },
            true, "Account", "getBuyProfileImage");
        }

        /// <summary>
        /// 대표 메시지를 변경한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static Client.NetworkHandler changeConditionMessage(Action<Client.NetworkHandler> callback, string message)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "Account", "changeConditionMessage", new object[] { message });
        }

        /// <summary>
        /// 단계별 전진퀘스트를 받아온다.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Client.NetworkHandler getAdvancement(Action<Client.NetworkHandler> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                // The response is not parsed here; the caller reads it from handle.response.
                if (callback != null) callback(handle);
            },
            false, "Account", "getLevelUpMission");
        }

        /// <summary>
        /// 단계별 전진퀘스트를 수령한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Client.NetworkHandler advancement(Action<Client.NetworkHandler, List<RecentProvide>> callback)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                List<RecentProvide> data = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    // The rewards arrive as a JSON array and are converted into RecentProvide
                    // entries. A non-array result makes the cast throw.
                    JArray result = (JArray)handle.response.result;

                    data = result.ToObject<List<RecentProvide>>();
                }

                if (callback != null) callback(handle, data);
            },
            false, "Account", "levelUp");
        }

        /// <summary>
        /// 단계별 전진퀘스트를 유료 수령한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <returns></returns>
        public static Client.NetworkHandler immediatelyAdvancement(Action<Client.NetworkHandler, List<RecentProvide>> callback)
        {
            // Parses the same way as advancement but calls "levelUpBuy", which the doc comment
            // describes as the paid version.
            return client.request((Client.NetworkHandler handle) =>
            {
                List<RecentProvide> data = null;

                if (handle.isSucceed && handle.response.result != null)
                {
                    JArray result = (JArray)handle.response.result;

                    data = result.ToObject<List<RecentProvide>>();
                }

                if (callback != null) callback(handle, data);
            },
            false, "Account", "levelUpBuy");
        }

        public static Client.NetworkHandler changeLanguage(Action<Client.NetworkHandler> callback, short language)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "Account", "changeLanguage", new object[] { Client.userObjectId, Client.accessToken, language});
        }

        /// <summary>
        /// 유효한 닉네임인지 검사한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="nickname"></param>
        public static Client.NetworkHandler isValidNickname(Action<Client.NetworkHandler> callback, string nickname)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                // Only the outcome on handle is reported; the result is not parsed.
                if (callback != null) callback(handle);
            },
            false, "Account", "isValidNickname", new object[] { nickname });
        }

        /// <summary>
        /// 닉네임을 변경한다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="nickname"></param>
        public static Client.NetworkHandler changeNickname(Action<Client.NetworkHandler> callback, string nickname)
        {
            // Like isValidNickname, this passes just the handle, with no parsed result.
            return client.request((Client.NetworkHandler handle) =>
            {
                if (callback != null) callback(handle);
            },
            false, "Account", "changeNickname", new object[] { nickname });
        }

        /// <summary>
        /// 유저를 오브젝트 아이디로 찾는다.
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="objectId"></param>
        public static Client.NetworkHandler findUserObjectID(Action<Client.NetworkHandler, Authentication> callback, long objectId)
        {
            return client.request((Client.NetworkHandler handle) =>
            {
                Authentication authentication = null;

                // Like findSNSAccount, an empty result leaves authentication null.
                if (handle.isSucceed && handle.response.result != null)
                {
                    // The result must be a JSON object for this cast to succeed.
                    JObject result = (JObject)handle.response.result;

                    authentication = result.ToObject<Authentication>();
                }

                if (callback != null) callback(handle, authentication);
            },
            false, "Account", "findUserObjectID", new object[] { objectId });
        }
    }
}
