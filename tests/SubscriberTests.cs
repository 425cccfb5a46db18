/*
 * Tests the camera client's Subscriber against the VideoService stub and against a bare listener
 * on ports 9101 and 9102. The Watch helper, also used by BusinessLogicTests, runs the blocking
 * SuscribeImage on its own thread. It then polls every 50 ms, up to 100 times, until the picture
 * box shows an image.
 */
using System;
using System.Drawing;
using System.Net;
using System.Net.Sockets;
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
            // the same Subscriber, after a subscription that failed as no server listened yet
            Subscriber subscriber = new Subscriber { IPAddress = "127.0.0.1", Port = 9101 };
            // With nothing listening yet, the call is expected to return a non-empty message
            // rather than throw.
            Assert.NotEmpty(subscriber.SuscribeImage(new PictureBox()));
            VideoService service = new VideoService { IPAddress = "127.0.0.1", TCPPort = 9101 };
            service.OnStart();
            PictureBox picBox = new PictureBox();
            Func<string> result = Watch(subscriber, picBox);
            Image first = picBox.Image;
            // This waits up to about 5 seconds for a second frame to replace the first.
            for (int i = 0; i < 100 && picBox.Image == first; i++)
                Thread.Sleep(50);
            // the frame shown before is released
            Assert.Throws<ArgumentException>(() => first.Width);
            service.OnStop();
            // After the stop, the last frame stays shown at the stub's 64 by 48 size.
            Assert.Equal(64, picBox.Image.Width);
            Assert.Equal(48, picBox.Image.Height);
            Assert.Equal("No response from host", result());
        }

        // Watches a camera server on a thread of its own until the first frame; the
        // function returned waits for SuscribeImage's result.
        internal static Func<string> Watch(Subscriber subscriber, PictureBox picBox)
        {
            // The watching thread writes this result, and the Join before reading it makes the
            // write visible.
            string result = null;
            Thread watching = new Thread(() => result = subscriber.SuscribeImage(picBox));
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
        public void ClosesTheConnectionWhenTheHostSendsNothing()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 9102);
            listener.Start();
            // The listener never sends anything. With a 200 ms receive timeout, the subscriber is
            // expected to close its side, so Read returns 0 well inside the host's 5-second
            // timeout.
            new Thread(() => new Subscriber { IPAddress = "127.0.0.1", Port = 9102, ReceiveTimeOut = 200 }.SuscribeImage(new PictureBox())).Start();
            using (TcpClient host = listener.AcceptTcpClient())
            {
                host.ReceiveTimeout = 5000;
                Assert.Equal(0, host.GetStream().Read(new byte[1], 0, 1));
            }
            listener.Stop();
        }

        [Fact]
        public void ReturnsAMessageWithoutAnAddress()
        {
            // No address or port is set, and a message is still expected instead of an exception.
            Assert.NotEmpty(new Subscriber().SuscribeImage(new PictureBox()));
        }
    }
}
