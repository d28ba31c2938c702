/*
 * Registers, once per process, handlers for named server invocations on the shared Client. Each
 * handler writes a pushed value or flag into static fields of other command classes. Those classes
 * can then read the values on their next check. The static constructor runs before ICommand or any
 * subclass is first used, so the listeners are in place before any command runs.
 */
namespace Quaretra.Network.Command
{
    using Proactor;
    using System;

    public abstract class ICommand
    {

        /// <summary>
        /// Cached from Client.instance when the static constructor runs.
        /// </summary>
        protected static Client client;

        static ICommand()
        {
            client = Client.instance;
            Client.registInvokeListener("refreshAccessToken", (object[] paramz) => {
                // The first argument must be a string, or the cast throws.
                Client.accessToken = (string)paramz[0];
            });
            Client.registInvokeListener("sendCardPackInPostBox", (object[] paramz) => {
                PostBoxCommand.isNewMessage = true;
            });
            Client.registInvokeListener("exceedMaxCardInventory", (object[] paramz) => {
                PostBoxCommand.isInventoryFull = true;
            });
            Client.registInvokeListener("comebackAttendanceAvailable", (object[] paramz) => {
                AttendanceCommand.isComebackAttendance = true;
            });
            Client.registInvokeListener("diamondStatus", (object[] paramz) => {
                // Convert accepts any boxed numeric type, so the server's integer width does not
                // matter. Paid comes first and free second.
                StoreCommand.diamondPaid = Convert.ToInt32(paramz[0]);
                StoreCommand.diamondFree = Convert.ToInt32(paramz[1]);
            });
            Client.registInvokeListener("selectCardAvailable", (object[] paramz) => {
                CardInventoryCommand.selectCardCode = Convert.ToInt32(paramz[0]);
            });
            Client.registInvokeListener("userLevelUp", (object[] paramz) => {
                AccountCommand.userLevel = Convert.ToInt16(paramz[0]);
                // The level comes first and the headphone charge time second.
                AccountCommand.lastHeadphoneCharge = Convert.ToInt64(paramz[1]);
            });
            Client.registInvokeListener("canUserLevelUp", (object[] paramz) => {
                AccountCommand.canAdvancement = true;
            });
        }
    }
}
