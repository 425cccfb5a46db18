/*
 * Receives a stream of images over TCP and shows each one in a PictureBox. Port, socket options
 * and the address are set through the properties before subscribing. The subscribing method opens
 * the connection, then loops: it reads a 10-byte ASCII length header and that many image bytes,
 * writes one byte back, and replaces the displayed picture. A closed connection, a timeout or a
 * bad header ends the loop, and the reason is returned as text.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using CameraServer;

namespace CameraClient
{
    public class Subscriber
    {
        private VideoService vs = null;

        string ip = string.Empty;
        int port = 399;
        bool noDelay = false;
        /// <summary>
        /// Milliseconds; a Read that waits longer throws, and the loop reports that exception's
        /// message.
        /// </summary>
        int receiveTimeOut = 5000;
        int receiveBufferSize = 20000;
        bool isNetworkStrActive = true;
        public bool NoDelay { get => noDelay; set => noDelay = value; }
        public int ReceiveTimeOut { get => receiveTimeOut; set => receiveTimeOut = value; }
        public int ReceiveBufferSize { get => receiveBufferSize; set => receiveBufferSize = value; }
        public string IPAddress { set => ip = value; }
        public int Port { set => port = value; }


        TcpClient tcpClient = null;
        /// <summary>
        /// Returns null when no address was set or the connection attempt throws.
        /// </summary>
        private NetworkStream GetImageStream()
        {
            if(ip == string.Empty)
            {
                return null;
            }
            try
            {
                tcpClient = new TcpClient(ip, port);
                tcpClient.NoDelay = noDelay;    
                tcpClient.ReceiveTimeout = receiveTimeOut;
                tcpClient.ReceiveBufferSize = receiveBufferSize;
            }
            catch
            {
                return null;        
            }

            return tcpClient.GetStream();  
        }

        /// <summary>
        /// Blocks the calling thread for as long as images keep arriving, and returns a message
        /// describing why the subscription ended.
        /// </summary>
        public string SuscribeImage (PictureBox picBox)
        {
            NetworkStream networkStr = GetImageStream();
            // an earlier subscription that ended has set this to false
            isNetworkStrActive = true;
            string str;
            int itemSize,receivedBytes,totalReceivedBytes;
            byte[] itemSizeData = new byte[10];
            byte[] imageData = new byte[1000];
            MemoryStream ms = new MemoryStream(imageData);

            while (true)
            {
                try
                {
                    receivedBytes = networkStr.Read(itemSizeData, 0, 10);
                    // the header may come in more than one piece
                    for (int read = receivedBytes; read != 0 && receivedBytes < 10; receivedBytes += read)
                        read = networkStr.Read(itemSizeData, receivedBytes, 10 - receivedBytes);
                    // A Read of 0 means the host closed the connection, so the loop above stops
                    // short of 10 bytes.
                    if(receivedBytes != 10)
                    {
                        isNetworkStrActive = false;
                        return "No response from host";
                    }
                    str = Encoding.ASCII.GetString(itemSizeData);
                    // The header is a decimal byte count, e.g. "0000012345" gives 12345.
                    itemSize = Convert.ToInt32(str);
                    // With the 1000-byte starting buffer and a 12345-byte image, the buffer grows
                    // to 12345 and the socket buffer to 12355, room for one image plus its header.
                    if (itemSize > imageData.Length)
                    {
                        imageData = new byte[itemSize];
                        ms = new MemoryStream(imageData);
                        tcpClient.ReceiveBufferSize = itemSize + 10;
                    }
                    else
                    {
                        // a new buffer, as the bitmap shown last is still read from the old one
                        imageData = new byte[imageData.Length];
                        ms = new MemoryStream(imageData);
                    }
                    totalReceivedBytes = 0;
                    do
                    {
                        // Asks only for the bytes still missing, so the next image's header is
                        // never read into this buffer.
                        receivedBytes = networkStr.Read(imageData, totalReceivedBytes, itemSize - totalReceivedBytes);
                        if (receivedBytes != 0)
                        {
                            totalReceivedBytes += receivedBytes;
                        }
                        else
                        {
                            isNetworkStrActive = false;
                            return "No response from host";
                        }
                    } while (totalReceivedBytes != itemSize && isNetworkStrActive);
                    if (isNetworkStrActive)
                    {
                        // One byte goes back to the host after each complete image.
                        networkStr.Write(imageData, 0, 1);
                        // The old image is disposed only after the new one is set, so the
                        // PictureBox never holds a disposed image.
                        Image shown = picBox.Image;
                        picBox.Image = new Bitmap(ms);
                        shown?.Dispose();
                    }
                }
                catch (Exception e)
                {
                    isNetworkStrActive = false;
                    return e.Message;
                }
                finally
                {
                    // every return above ends the subscription
                    if (!isNetworkStrActive)
                        tcpClient?.Close();
                }
                if (!isNetworkStrActive)
                    break;
            }
            networkStr.Close();
            tcpClient.Close();
            networkStr = null;
            tcpClient = null;
            return "";
        }
    }
}
