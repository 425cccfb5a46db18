/*
 * Starts a CameraServer video service as soon as it is constructed, using the address and port
 * from the application settings, and exposes its device list and stop call.
 */
using System.Collections.Generic;
using CameraServer;
using System.Windows.Forms;
using System.Configuration;
using SkyLordGateClient.BusinessLogic;

namespace SkyLordGateClient.BusinessLogic.VideoChat
{
    internal class VideoChatHelper
    {
        VideoService vsrv = null;

        public VideoChatHelper()
        {
                vsrv = new VideoService();
                vsrv.IPAddress = ConfigurationManager.AppSettings["ServerIP"];
                // int.Parse throws if the setting is missing or not numeric, so the constructor
                // fails before OnStart.
                vsrv.TCPPort = int.Parse(ConfigurationManager.AppSettings["PortForVideoCapture"]);
                vsrv.OnStart();
        }
        

        public List<string> GetVideoDevices()
        {
            return vsrv.GetVideoDevices();
            
        }
        public void OnStop()
        {
            
            vsrv.OnStop();
        }
    }
}
