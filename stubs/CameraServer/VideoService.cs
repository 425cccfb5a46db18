// Stand-in for the camera server and its capture device: it serves the frames of a drawn
// picture to each subscriber, with the size in 10 ASCII digits before each PNG image, and
// waits for the subscriber's one-byte answer before the next frame.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace CameraServer
{
    public class VideoService
    {
        const string DeviceName = "Stand-in capture device";
        const int FrameWidth = 64, FrameHeight = 48;

        TcpListener listener;
        List<TcpClient> subscribers = new List<TcpClient>();

        public string IPAddress { get; set; }
        public int TCPPort { get; set; }

        public void OnStart()
        {
            listener = new TcpListener(System.Net.IPAddress.Parse(IPAddress), TCPPort);
            listener.Start();
            new Thread(AcceptSubscribers) { IsBackground = true }.Start();
        }

        public void OnStop()
        {
            listener.Stop();
            lock (subscribers)
            {
                foreach (TcpClient client in subscribers)
                    client.Close();
                subscribers.Clear();
            }
        }

        public List<string> GetVideoDevices()
        {
            return new List<string> { DeviceName };
        }

        private void AcceptSubscribers()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    lock (subscribers)
                    {
                        subscribers.Add(client);
                    }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception)
            {
                // the listener was stopped
            }
        }

        private void Serve(TcpClient client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                for (int frame = 0; ; frame++)
                {
                    byte[] image = CaptureFrame(frame);
                    byte[] data = new byte[10 + image.Length];
                    Encoding.ASCII.GetBytes(image.Length.ToString("D10")).CopyTo(data, 0);
                    image.CopyTo(data, 10);
                    stream.Write(data, 0, data.Length);
                    if (stream.ReadByte() < 0)
                        break;
                    Thread.Sleep(100);
                }
            }
            catch (Exception)
            {
                // the subscriber went away or the service was stopped
            }
            lock (subscribers)
            {
                subscribers.Remove(client);
            }
            client.Close();
        }

        // The stand-in capture device: a white square moving across a black frame.
        private static byte[] CaptureFrame(int frame)
        {
            using (Bitmap bitmap = new Bitmap(FrameWidth, FrameHeight))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            using (MemoryStream stream = new MemoryStream())
            {
                graphics.Clear(Color.Black);
                graphics.FillRectangle(Brushes.White, frame * 4 % FrameWidth, 16, 16, 16);
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
