/*
 * Loads users, tabs and tab memberships from an XML file on the first query and answers every
 * later query from those in-memory lists. Each public query calls Load first and returns Load's
 * status string alongside its out value. Load runs under a lock on the instance and assigns users
 * last, so a non-null users list marks a finished load. A failed load leaves users null, so the
 * next query tries again. Until a load succeeds, the list queries give null and GetUser gives an
 * empty UserInfo.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SkyLordClientDbInterface
{
    /// <summary>
    /// The client database: users, tabs and each tab's members, read from the XML file named by
    /// the ClientDbFile setting at the first query.
    /// </summary>
    public class ClientDbInterfaces
    {
        public event EventHandler UserChanged;
        public event EventHandler TabChanged;

        private List<UserInfo> users;
        private List<TabInfo> tabs;
        private Dictionary<int, List<int>> tabMembers;

        public string GetUser(int userID, out UserInfo info)
        {
            string result = Load();
            // An unknown ID gives a new UserInfo rather than null, and so does a failed load.
            info = users?.FirstOrDefault(u => u.UserID == userID) ?? new UserInfo();
            return result;
        }

        public string GetTabsForUser(int userID, out List<TabInfo> tabInfo)
        {
            string result = Load();
            tabInfo = tabs == null ? null : tabs.Where(t => tabMembers[t.TabID].Contains(userID)).ToList();
            return result;
        }

        public string GetUsersForTab(int tabID, out List<UserInfo> info)
        {
            string result = Load();
            // A tabID with no members entry gives an empty list, not an exception. Users keep
            // their file order.
            info = users == null ? null : users.Where(u => tabMembers.ContainsKey(tabID) && tabMembers[tabID].Contains(u.UserID)).ToList();
            return result;
        }

        // Reads the data file once, raising UserChanged and TabChanged for each user and tab that
        // it adds; returns "OK", or why the file can't be read.
        private string Load()
        {
            // This lock makes concurrent first queries load the file once. The events are raised
            // while it is held.
            lock (this)
            {
                if (users != null)
                    return "OK";
                try
                {
                    // The file name comes from the ClientDbFile setting and is resolved against
                    // the application's base directory. A missing setting makes Path.Combine
                    // throw, which the catch turns into the returned message.
                    XElement db = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ClientDbFile"]));
                    List<UserInfo> fileUsers = new List<UserInfo>();
                    tabs = new List<TabInfo>();
                    tabMembers = new Dictionary<int, List<int>>();
                    foreach (XElement u in db.Elements("User"))
                    {
                        // A missing ID attribute throws on the int cast and fails the whole load.
                        // A missing NickName only gives null.
                        fileUsers.Add(new UserInfo { UserID = (int)u.Attribute("ID"), NickName = (string)u.Attribute("NickName") });
                        UserChanged?.Invoke(this, new UserChangedEventArgs { changeType = ChangeType.ADDED });
                    }
                    foreach (XElement t in db.Elements("Tab"))
                    {
                        tabs.Add(new TabInfo { TabID = (int)t.Attribute("ID"), TabName = (string)t.Attribute("Name") });
                        // Members are IDs separated by single spaces, for example "1 2 4" gives
                        // [1, 2, 4]. A double space or an empty attribute yields "", which
                        // int.Parse rejects, and a missing attribute throws on Split.
                        tabMembers[(int)t.Attribute("ID")] = ((string)t.Attribute("Members")).Split(' ').Select(int.Parse).ToList();
                        TabChanged?.Invoke(this, new TabChangedEventArgs { changeType = ChangeType.ADDED });
                    }
                    users = fileUsers;
                    return "OK";
                }
                catch (Exception e)
                {
                    // This clears the partly filled tabs so GetTabsForUser returns null instead of
                    // a partial list.
                    tabs = null;
                    return "The client database can't be read: " + e.Message;
                }
            }
        }
    }
}
