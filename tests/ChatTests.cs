using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using ChatServer;
using SkyLordGateClient.BusinessLogic;
using SkyLordGateClient.BusinessLogic.TextChat;
using Xunit;

namespace Tests
{
    // Bob (user 2) chats through BusinessLogicManager, Alice (user 1) through a TextChatHelper of her own.
    public class ChatTests : IDisposable
    {
        static ServiceHost host = StartChatService();
        BusinessLogicManager bob = BusinessLogicManager.Instance;
        TextChatHelper alice = new TextChatHelper();
        List<string> received = new List<string>();

        static ServiceHost StartChatService()
        {
            ServiceHost chatHost = new ServiceHost(typeof(ChatService));
            chatHost.AddServiceEndpoint(typeof(IChat), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:8731/Chat");
            chatHost.Open();
            return chatHost;
        }

        public ChatTests()
        {
            bob.TextMessageReceived += Receive;
        }

        public void Dispose()
        {
            bob.TextMessageReceived -= Receive;
        }

        /// <summary>
        /// The handler can be called on a service thread, so it appends under the lock as "sender
        /// tab text".
        /// </summary>
        void Receive(int senderID, int tabID, string text)
        {
            lock (received)
                received.Add(senderID + " " + tabID + " " + text);
        }

        /// <summary>
        /// This waits up to 5 seconds for at least count entries, then returns a copy. With count 0
        /// it returns at once.
        /// </summary>
        List<string> Received(int count)
        {
            SpinWait.SpinUntil(() => received.Count >= count, 5000);
            lock (received)
                return received.ToList();
        }

        [Fact]
        public void JoinedMembersReceiveTexts()
        {
            bob.ConnectToTab(2, "Friends");
            alice.ConnectToTab(1, "Friends");
            // This gives the joins time to reach the service before the send.
            Thread.Sleep(500);
            alice.SendTextMessage(1, 1, 2, "hello");
            // "1 1 hello" means sender 1 in tab 1, the ID these tests use for Friends.
            Assert.Equal(new[] { "1 1 hello" }, Received(1));
        }

        [Fact]
        public void SwitchingTabsMovesWhereTextsArrive()
        {
            bob.ConnectToTab(2, "Friends");
            bob.SwitchTabs(2, "Friends", "Family");
            Thread.Sleep(500);
            // Bob has moved from tab 1 to tab 2 (Family), so only the tab-2 text is expected.
            alice.SendTextMessage(1, 1, 2, "old tab");
            alice.SendTextMessage(1, 2, 2, "new tab");
            Assert.Equal(new[] { "1 2 new tab" }, Received(1));
        }

        [Fact]
        public void LeftMembersReceiveNoTexts()
        {
            bob.ConnectToTab(2, "Family");
            bob.LeaveTab(2, "Family");
            Thread.Sleep(500);
            alice.SendTextMessage(1, 2, 2, "gone");
            // Received(0) does not wait, so this pause gives a wrongly delivered text time to
            // arrive.
            Thread.Sleep(1000);
            Assert.Empty(Received(0));
        }
    }
}
