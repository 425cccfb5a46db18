/*
 * Builds one instance eagerly through a static field, and that instance creates its text chat and
 * video chat helpers in its private constructor. Name, tab list, member list and tab id queries go
 * to the DatabaseHelper singleton. Tab joins, leaves, switches and sends go to this instance's
 * TextChatHelper, and the device list and stop call go to its VideoChatHelper. Incoming texts
 * enter through RecieveTextMessage and leave through the TextMessageReceived event.
 */
using System;
using System.Collections.Generic;
using SkyLordGateClient.BusinessLogic.Database;
using SkyLordGateClient.BusinessLogic.TextChat;
using SkyLordGateClient.BusinessLogic.VideoChat;

namespace SkyLordGateClient.BusinessLogic
{
    /// <summary>
    /// The library's public face: a singleton that hands the caller's calls on to the database,
    /// text chat and video chat helpers, and received texts back to the caller.
    /// </summary>
    public class BusinessLogicManager
    {
        /// <summary>
        /// The static initializer runs before any caller can reach Instance, and the constructor is
        /// private, so this is the only instance and both helpers exist before any forwarded call.
        /// </summary>
        private static BusinessLogicManager instance = new BusinessLogicManager();
        private TextChatHelper textChat;
        private VideoChatHelper videoChat;

        // Raised with the sender's id, the tab's id and the text of each received message.
        public event Action<int, int, string> TextMessageReceived;

        private BusinessLogicManager()
        {
            textChat = new TextChatHelper();
            videoChat = new VideoChatHelper();
        }

        public static BusinessLogicManager Instance
        {
            get
            {
                return instance;
            }
        }

        public void WriteLogMessage(string message)
        {
            Console.WriteLine(message);
        }

        /// <summary>
        /// The null-conditional invoke drops a message that arrives before any handler subscribes,
        /// with nothing queued. Handlers run synchronously on the thread that calls this method.
        /// </summary>
        public void RecieveTextMessage(int senderID, int tabID, string text)
        {
            TextMessageReceived?.Invoke(senderID, tabID, text);
        }

        /// <summary>
        /// The database calls reach the shared DatabaseHelper.Instance on each call, unlike the
        /// chat and video calls, which use the helpers this instance owns.
        /// </summary>
        public string GetUserName(int userID) { return DatabaseHelper.Instance.GetUserName(userID); }
        public List<string> GetTabNames(int userID) { return DatabaseHelper.Instance.GetTabNames(userID); }
        public List<int> GetUsersForTab(int userID, string tabName) { return DatabaseHelper.Instance.GetUsersForTab(userID, tabName); }
        public int GetTabID(int userID, string tabName) { return DatabaseHelper.Instance.GetTabID(userID, tabName); }
        public void ConnectToTab(int userID, string tabName) { textChat.ConnectToTab(userID, tabName); }
        public void LeaveTab(int userID, string tabName) { textChat.LeaveTab(userID, tabName); }
        public void SwitchTabs(int userID, string oldTabName, string newTabName) { textChat.SwitchTabs(userID, oldTabName, newTabName); }
        public void SendTextMessage(int senderID, int tabID, int receiverID, string message) { textChat.SendTextMessage(senderID, tabID, receiverID, message); }
        public List<string> GetVideoDevices() { return videoChat.GetVideoDevices(); }
        public void StopVideoService() { videoChat.OnStop(); }
    }
}
