// Stand-in for the chat server: it keeps each tab's members with their callback channels and
// passes the texts, entries and leavings of IChat between them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using SkyLordClientDbInterface;
using SkyLordGateClient.BusinessLogic.TextChat;

namespace ChatServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class ChatService : IChat
    {
        // tab id -> (user id -> callback channel)
        static Dictionary<int, Dictionary<int, IChatCallback>> tabs = new Dictionary<int, Dictionary<int, IChatCallback>>();

        static void Main()
        {
            using (ServiceHost host = new ServiceHost(typeof(ChatService)))
            {
                host.Open();
                Console.WriteLine("Chat service ready at " + host.Description.Endpoints[0].Address + "; Enter stops it.");
                // Without a console to read from, it runs until it is stopped.
                if (Console.ReadLine() == null)
                    Thread.Sleep(Timeout.Infinite);
            }
        }

        public void Say(UserConversationInfo msg)
        {
            Console.WriteLine("Say: user " + msg.SenderID + " to user " + msg.ReceiverID + " in tab " + msg.TabID + ": " + msg.text);
            Call(msg.TabID, id => id == msg.ReceiverID, c => c.Receive(new UserTabInfo(msg.SenderID, msg.TabID), msg));
        }

        public void Join(UserTabInfo userTab)
        {
            Console.WriteLine("Join: user " + userTab.UserID + " to tab " + userTab.TabID);
            Enter(userTab);
        }

        public void SwitchTabs(UserTabInfo userTab, int newTab)
        {
            Console.WriteLine("SwitchTabs: user " + userTab.UserID + " from tab " + userTab.TabID + " to tab " + newTab);
            Exit(userTab);
            Enter(new UserTabInfo(userTab.UserID, newTab));
        }

        public void Leave(UserTabInfo userTab)
        {
            Console.WriteLine("Leave: user " + userTab.UserID + " from tab " + userTab.TabID);
            Exit(userTab);
        }

        private void Enter(UserTabInfo userTab)
        {
            lock (tabs)
            {
                if (!tabs.ContainsKey(userTab.TabID))
                    tabs[userTab.TabID] = new Dictionary<int, IChatCallback>();
                Call(userTab.TabID, id => id != userTab.UserID, c => c.UserEnter(userTab));
                tabs[userTab.TabID][userTab.UserID] = OperationContext.Current.GetCallbackChannel<IChatCallback>();
            }
        }

        private void Exit(UserTabInfo userTab)
        {
            lock (tabs)
            {
                if (tabs.ContainsKey(userTab.TabID) && tabs[userTab.TabID].Remove(userTab.UserID))
                    Call(userTab.TabID, id => true, c => c.UserLeave(userTab));
            }
        }

        // Calls the tab's members whose ids pass the test; a member whose channel has failed is dropped.
        private static void Call(int tabID, Func<int, bool> test, Action<IChatCallback> call)
        {
            lock (tabs)
            {
                if (!tabs.ContainsKey(tabID))
                    return;
                foreach (KeyValuePair<int, IChatCallback> member in tabs[tabID].Where(m => test(m.Key)).ToList())
                {
                    try
                    {
                        call(member.Value);
                    }
                    catch (Exception)
                    {
                        tabs[tabID].Remove(member.Key);
                    }
                }
            }
        }
    }
}
