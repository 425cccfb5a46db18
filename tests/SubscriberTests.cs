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
            Subscriber subscriber = new Subscriber { IPAddress = "127.0.0.1", Port = 9101 };
            string result = null;
            Thread watching = new Thread(() => result = subscriber.SuscribeImage(picBox));
            watching.Start();
            for (int i = 0; i < 100 && picBox.Image == null; i++)
                Thread.Sleep(50);
            service.OnStop();
            Assert.Equal(64, picBox.Image.Width);
            Assert.Equal(48, picBox.Image.Height);
            watching.Join();
            Assert.Equal("No response from host", result);
        }

        [Fact]
        public void ReturnsAMessageWithoutAnAddress()
        {
            Assert.NotEmpty(new Subscriber().SuscribeImage(new PictureBox()));
        }
    }
}
