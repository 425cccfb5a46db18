using System.CodeDom.Compiler;
using System.ServiceModel;
using SkyLordClientDbInterface;

namespace SkyLordGateClient.BusinessLogic.TextChat
{
    [ServiceContract( ConfigurationName = "IChat",
             SessionMode = SessionMode.Required, 
	         CallbackContract = typeof( IChatCallback ) )] 
    [GeneratedCode( "System.ServiceModel", "4.0.0.0" )]
    public interface IChat
    {
        [OperationContract( IsOneWay = true, IsInitiating = false, Action = "http://tempuri.org/IChat/Say" )]  //no need to include  IsTerminating = false,
        void Say(UserConversationInfo msg);

        [OperationContract( IsOneWay = true, Action = "http://tempuri.org/IChat/Join" )]
        void Join(UserTabInfo userTab); 
       
        [OperationContract( IsOneWay = true, Action = "http://tempuri.org/IChat/SwitchTabs" )]
        void SwitchTabs(UserTabInfo userTab,int newTab);

        [OperationContract( IsOneWay = true, IsTerminating = false, IsInitiating = false, Action = "http://tempuri.org/IChat/Leave" )]
        void Leave(UserTabInfo userTab);
      

    }

    [GeneratedCode( "System.ServiceModel", "4.0.0.0" )]
    public interface IChatCallback
    {
        [OperationContract( IsOneWay = true, Action = "http://tempuri.org/IChat/Receive" )]
        void Receive(UserTabInfo sender, UserConversationInfo message);

        [OperationContract( IsOneWay = true, Action = "http://tempuri.org/IChat/UserEnter" )]
        void UserEnter(UserTabInfo userTab);

        [OperationContract( IsOneWay = true, Action = "http://tempuri.org/IChat/UserLeave" )]
        void UserLeave(UserTabInfo userTab);
    }

    // The duplex proxy; its endpoint comes from the calling program's config, contract "IChat".
    [GeneratedCode( "System.ServiceModel", "4.0.0.0" )]
    public class ChatClient : DuplexClientBase<IChat>, IChat
    {
        public ChatClient( InstanceContext callbackInstance ) : base( callbackInstance )
        {
        }

        public void Say(UserConversationInfo msg)
        {
            Channel.Say(msg);
        }

        public void Join(UserTabInfo userTab)
        {
            Channel.Join(userTab);
        }

        public void SwitchTabs(UserTabInfo userTab, int newTab)
        {
            Channel.SwitchTabs(userTab, newTab);
        }

        public void Leave(UserTabInfo userTab)
        {
            Channel.Leave(userTab);
        }
    }
}//End of namespace
//End of IChat file
//End of file
