using System;
using System.Collections.Generic;
using System.Linq;
using SkyLordClientDbInterface;
namespace SkyLordGateClient.BusinessLogic.Database
{
    /// <summary>
    /// Singleton holding the one shared ClientDbInterfaces instance; it is created eagerly when the
    /// class is first used.
    /// </summary>
    class DatabaseHelper
    {
        private static DatabaseHelper instance=new DatabaseHelper();
        public ClientDbInterfaces InterfaceDb=new ClientDbInterfaces();
        private DatabaseHelper()
        {
            //Registering the events from the clientdbinterfaces class object
            InterfaceDb.UserChanged += new System.EventHandler(InterfaceDb_UserChanged);
            InterfaceDb.TabChanged += new System.EventHandler(InterfaceDb_TabChanged);
        }
        public static DatabaseHelper Instance
        {
            get
            {
                return instance;
            }
        }
        public string  GetUserName(int uID)
        {
            SkyLordClientDbInterface.UserInfo info = new SkyLordClientDbInterface.UserInfo();
           
            //retrieve the user with the given id
            InterfaceDb.GetUser(uID, out info);

            // Returns the NickName of whatever GetUser put in info, without checking whether the
            // user was found.
            return info.NickName;
        }

        

      
        public List<string> GetTabNames(int userID)
        {
            List<SkyLordClientDbInterface.TabInfo> tabInfo = new List<SkyLordClientDbInterface.TabInfo>();

            //retrieve the tabs for a particular user
            string hresult = InterfaceDb.GetTabsForUser(userID, out tabInfo);
            // A null list signals failure, and the string returned by GetTabsForUser becomes the
            // exception message.
            if (tabInfo == null)
            {
                throw new Exception(hresult);
            }
            List<string> tabNames = new List<string>();
            for (int i = 0; i < tabInfo.Count; i++)
            {
                tabNames.Add(tabInfo[i].TabName);
            }
            return tabNames;
        }
        public List<int> GetUsersForTab(int userID, string tabName)
        {
            List<int> userIDList = new List<int>();
            // GetTabID returns -1 when the user has no tab with that name; the result is then an
            // empty list.
            int tabID = GetTabID(userID, tabName);
            if (tabID != -1)
            {
                List<SkyLordClientDbInterface.UserInfo> info = new List<SkyLordClientDbInterface.UserInfo>();
                InterfaceDb.GetUsersForTab(tabID, out info);
                foreach (SkyLordClientDbInterface.UserInfo i in info)
                {
                    // Leaves the asking user out, so the list holds only the other members of the
                    // tab.
                    if (i.UserID != userID)
                        userIDList.Add(i.UserID);
                }
            }
            return userIDList;
        }

        #region Events
        //executed when one of the data objects in the interface object of the type UserInfo changes
        private void InterfaceDb_UserChanged(object sender, EventArgs e)
        {
            // The cast assumes the interface always raises UserChanged with UserChangedEventArgs;
            // other argument types throw InvalidCastException.
            SkyLordClientDbInterface.UserChangedEventArgs eventargs = (SkyLordClientDbInterface.UserChangedEventArgs)e;
            if (eventargs.changeType == SkyLordClientDbInterface.ChangeType.ADDED)
                Console.WriteLine("TestInterface receives the UserAdded event.");

        }

        //This function is executed when one of the data objects of the Tab changes
        private void InterfaceDb_TabChanged(object sender, EventArgs e)
        {
            // The cast assumes TabChanged always carries TabChangedEventArgs.
            SkyLordClientDbInterface.TabChangedEventArgs eventargs = (SkyLordClientDbInterface.TabChangedEventArgs)e;
            if (eventargs.changeType == SkyLordClientDbInterface.ChangeType.ADDED)
                Console.WriteLine("TestInterface receives the TabAdded event.");
        }
        
        #endregion
        
        //checks for the tab id for the associated with the tab that has been clicked
        public int GetTabID(int userID, string tabName)
        {
            int tabIDcurrentTab = -1;
            List<TabInfo> tabInfoList = new List<TabInfo>();

            string hresult = InterfaceDb.GetTabsForUser(userID, out tabInfoList);
            // A null list signals failure, as in GetTabNames.
            if (tabInfoList == null)
            {
                throw new Exception(hresult);
            }
            // Unlike the loops in TextChatHelper, this one stops at the first tab whose name
            // matches.
            for (int i = 0; i < tabInfoList.Count; i++)
            {
                if (tabInfoList[i].TabName == tabName)
                {
                    tabIDcurrentTab = tabInfoList[i].TabID;
                    break;
                }
            }
            return tabIDcurrentTab;
        }

    }//End of DatabaseHelper class
}//End of the namespace
//End of DatabaseHelper file
