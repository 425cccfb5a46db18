/*
 * Relays text chat between this client and a duplex chat service, with this helper acting as its
 * own callback object, so the service's Receive, UserEnter and UserLeave calls arrive on this
 * instance. ConnectToTab, LeaveTab and SwitchTabs each turn a tab name into a tab ID by reading
 * the user's tabs through the DatabaseHelper singleton, then call the proxy. The contract marks
 * Say and Leave as non-initiating, so a session has to be opened with ConnectToTab or SwitchTabs
 * before SendTextMessage or LeaveTab is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SkyLordGateClient;
using System.ServiceModel;
using SkyLordClientDbInterface;  
using SkyLordGateClient.BusinessLogic;
using SkyLordGateClient.BusinessLogic.Database;
namespace SkyLordGateClient.BusinessLogic.TextChat
{
      internal class TextChatHelper
    :IChatCallback
    {
         /// <summary>
         /// One duplex proxy for the helper's whole lifetime; every outgoing call and the session
         /// it carries go through it.
         /// </summary>
         private ChatClient proxy;

          public TextChatHelper( )
          {
             // The context registers this instance as the callback target, so the IChatCallback
             // methods below are what the service invokes.
             InstanceContext context = new InstanceContext( this );
             proxy = new ChatClient( context );	   
          }
          public void ConnectToTab(int userID,string tabName)
          {
              BusinessLogicManager.Instance.WriteLogMessage(" In .ConnectToTab() method");
              UserTabInfo UsrTab= new UserTabInfo();
              List<TabInfo> tabInfoList = new List<TabInfo>();

              //retrieve the tabs for a particular user and find the one with the given name
              string hresult = DatabaseHelper.Instance.InterfaceDb.GetTabsForUser(userID, out tabInfoList);
              // A null list is how the database interface reports failure, and its returned string
              // becomes the exception message.
              if (tabInfoList == null)
                  throw new Exception(hresult);
              // The loop does not stop at a match, so if two tabs share the name the later one is
              // used; if none match, the UserTabInfo from the parameterless constructor is sent
              // unchanged.
              foreach (TabInfo t in tabInfoList)
              {
                  if (t.TabName == tabName)
                      UsrTab = new UserTabInfo(userID, t.TabID);
              }
              //call join
              proxy.Join(UsrTab);
           
         }

          public void LeaveTab(int userID, string tabName)
          {
              BusinessLogicManager.Instance.WriteLogMessage(" In .LeaveTab() method");
              UserTabInfo UsrTab = new UserTabInfo();
              List<TabInfo> tabInfoList = new List<TabInfo>();

              //retrieve the tabs for a particular user and find the one with the given name
              string hresult = DatabaseHelper.Instance.InterfaceDb.GetTabsForUser(userID, out tabInfoList);
              if (tabInfoList == null)
                  throw new Exception(hresult);
              // This is the same lookup as in ConnectToTab, but Leave is non-initiating, so it
              // needs a session already opened by Join.
              foreach (TabInfo t in tabInfoList)
              {
                  if (t.TabName == tabName)
                      UsrTab = new UserTabInfo(userID, t.TabID);
              }
              //call leave
              proxy.Leave(UsrTab);
          }

          public void SwitchTabs(int userID,string oldTabName,string newTabName)
          {
              BusinessLogicManager.Instance.WriteLogMessage(" In .SwitchTabs() method");
              int newTabID = -1;
              UserTabInfo oldUsrTab = new UserTabInfo();
              List<TabInfo> tabInfoList = new List<TabInfo>();

              //retrieve the tabs for a particular user and find the old and new tabs
              string hresult = DatabaseHelper.Instance.InterfaceDb.GetTabsForUser(userID, out tabInfoList);
              if (tabInfoList == null)
                  throw new Exception(hresult);
              foreach (TabInfo t in tabInfoList)
              {
                  // With the else-if, one tab can fill only one role: if both names are "Main",
                  // only oldUsrTab is set and newTabID stays -1, which is also what is sent when
                  // the new name is not found.
                  if (t.TabName == oldTabName)
                      oldUsrTab = new UserTabInfo(userID, t.TabID);
                  else if (t.TabName == newTabName)
                      newTabID = t.TabID;
              }
              //call switch
              proxy.SwitchTabs(oldUsrTab, newTabID);
          }


                        
        #region IChatCallback Members
          
          public void Receive( UserTabInfo sender, UserConversationInfo message )
          {
              // Callbacks share this lock with SendTextMessage, so forwarding an incoming message
              // and sending an outgoing one never run at the same time on this instance.
              lock ( this )
              {
                  BusinessLogicManager.Instance.WriteLogMessage(" In .Receive() method");
                  //display this message on the chat interface
                  BusinessLogicManager.Instance.RecieveTextMessage(sender.UserID, message.TabID, message.text);
              }
          }//End of Receive method
        
          public void UserEnter( UserTabInfo userTab)
          {
              // UserEnter and UserLeave only log, and the userTab argument is not read.
              lock ( this )
              {
                  BusinessLogicManager.Instance.WriteLogMessage(" In .UserEnter() method");
              }
          }//End of UserEnter method

          public void UserLeave(UserTabInfo userTab)
          {
              lock ( this )
              {
                  BusinessLogicManager.Instance.WriteLogMessage(" In .UserLeave() method");
              }
          }//End of UserLeave method

        #endregion

          public void SendTextMessage(int senderID, int tabID, int receiverID, string message)
          {
              lock (this)
              {
                  BusinessLogicManager.Instance.WriteLogMessage(" In .SendTextMessage() method: SenderID = " + senderID + " ReceiverID = " + receiverID + " TabID = " + tabID + " Message = " + message);
                  // The timestamp comes from this machine's local clock at the moment of sending.
                  UserConversationInfo messageInfo = new UserConversationInfo(senderID, tabID, receiverID, System.DateTime.Now, message);
                  // Say is one-way in the contract, so this returns once the message is handed to
                  // the channel, without waiting for any reply from the service.
                  proxy.Say(messageInfo);
              }//End of lock
          }//End of SendTextMessage method
    }//End of TextChatHelper class
}//End of namespace
//End of file
