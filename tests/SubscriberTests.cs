using System;
using System.Threading;
using System.Windows.Forms;
using CameraClient;
using CameraServer;
using Xunit;

namespace Tests
{
    public class SubscriberTests
    {
        [Fact]
        public void ShowsFramesUntilTheServerStops()
        {
            VideoService service = new VideoService { IPAddress = "127.0.0.1", TCPPort = 9101 };
            service.OnStart();
            PictureBox picBox = new PictureBox();
            Func<string> result = Watch(9101, picBox);
            service.OnStop();
            Assert.Equal(64, picBox.Image.Width);
            Assert.Equal(48, picBox.Image.Height);
            Assert.Equal("No response from host", result());
        }

        // Watches a camera server on loopback on a thread of its own until the first frame; the
        // function returned waits for SuscribeImage's result.
        internal static Func<string> Watch(int port, PictureBox picBox)
        {
            string result = null;
            Thread watching = new Thread(() => result = new Subscriber { IPAddress = "127.0.0.1", Port = port }.SuscribeImage(picBox));
            watching.Start();
            for (int i = 0; i < 100 && picBox.Image == null; i++)
                Thread.Sleep(50);
            return () =>
            {
                watching.Join();
                return result;
            };
        }

        [Fact]
        public void ReturnsAMessageWithoutAnAddress()
        {
            Assert.NotEmpty(new Subscriber().SuscribeImage(new PictureBox()));
        }
    }
}
