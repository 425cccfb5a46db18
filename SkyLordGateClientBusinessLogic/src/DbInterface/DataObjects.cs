/*
 * Holds plain data holders that pair ids with names or with each other. The two classes marked
 * DataContract carry users in tabs and text messages, and only their DataMember fields are
 * serialized. ChangeType and the two event argument classes tag a user or tab change.
 */
using System;
using System.Runtime.Serialization;

namespace SkyLordClientDbInterface
{
    public class UserInfo
    {
        public int UserID;
        public string NickName;
    }

    public class TabInfo
    {
        public int TabID;
        public string TabName;
    }

    // A user in a tab, as the chat service carries it.
    [DataContract]
    public class UserTabInfo
    {
        [DataMember] public int UserID;
        [DataMember] public int TabID;

        /// <summary>
        /// This constructor lets a UserTabInfo be created empty and have its two ids set
        /// afterwards.
        /// </summary>
        public UserTabInfo()
        {
        }

        public UserTabInfo(int userID, int tabID)
        {
            UserID = userID;
            TabID = tabID;
        }
    }

    // A text message from one member of a tab to another, as the chat service carries it.
    [DataContract]
    public class UserConversationInfo
    {
        [DataMember] public int SenderID;
        [DataMember] public int TabID;
        [DataMember] public int ReceiverID;
        [DataMember] public DateTime Time;
        /// <summary>
        /// With no Name given on DataMember, this field keeps its lowercase name "text" on the
        /// wire.
        /// </summary>
        [DataMember] public string text;

        /// <summary>
        /// There is no parameterless constructor, so code that builds a message must supply all
        /// five values. Time is stored as given, not stamped here.
        /// </summary>
        public UserConversationInfo(int senderID, int tabID, int receiverID, DateTime time, string text)
        {
            SenderID = senderID;
            TabID = tabID;
            ReceiverID = receiverID;
            Time = time;
            this.text = text;
        }
    }

    public enum ChangeType
    {
        /// <summary>
        /// ADDED is the only value and also the default of zero, so an unset changeType field still
        /// reads ADDED.
        /// </summary>
        ADDED
    }

    public class UserChangedEventArgs : EventArgs
    {
        public ChangeType changeType;
    }

    public class TabChangedEventArgs : EventArgs
    {
        public ChangeType changeType;
    }
}
