// The start: both parts joined as one console program for one user, `mono Example.exe <userID>`.
using System;
using System.Threading;
using System.Windows.Forms;
using CameraClient;
using SkyLordGateClient.BusinessLogic;

namespace Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // A missing or non-numeric first argument throws here, before the loop's handler, and
            // ends the program.
            int userID = int.Parse(args[0]);
            BusinessLogicManager manager = BusinessLogicManager.Instance;
            // The handler prints the sender's ID and name, the tab ID and the text.
            manager.TextMessageReceived += (senderID, tabID, text) =>
                Console.WriteLine(senderID + " " + manager.GetUserName(senderID) + " in tab " + tabID + ": " + text);
            Console.WriteLine(manager.GetUserName(userID));
            string line;
            // The loop ends at end of input or on "quit", and either way the video service is then
            // stopped.
            while ((line = Console.ReadLine()) != null && line != "quit")
            {
                // say <tab> <receiverID> <text...>: the text is the fourth part
                string[] words = line.Split(new[] { ' ' }, 4);
                // A missing word (IndexOutOfRangeException), a bad number or a failing manager
                // call is printed, and the loop goes on.
                try
                {
                    switch (words[0])
                    {
                        case "tabs": Console.WriteLine(string.Join(" ", manager.GetTabNames(userID))); break;
                        case "users":
                            // The tab is given by name and is resolved for this user by the
                            // manager.
                            foreach (int id in manager.GetUsersForTab(userID, words[1]))
                                Console.WriteLine(id + " " + manager.GetUserName(id));
                            break;
                        case "join": manager.ConnectToTab(userID, words[1]); break;
                        case "switch": manager.SwitchTabs(userID, words[1], words[2]); break;
                        case "leave": manager.LeaveTab(userID, words[1]); break;
                        // For example, "say Friends 2 hi there" sends "hi there" to user 2 in the
                        // ID that GetTabID gives for Friends.
                        case "say": manager.SendTextMessage(userID, manager.GetTabID(userID, words[1]), int.Parse(words[2]), words[3]); break;
                        case "devices": Console.WriteLine(string.Join(" ", manager.GetVideoDevices())); break;
                        // The window runs on a background thread so the console keeps reading
                        // commands. Being a background thread, the window ends when Main returns.
                        case "watch": new Thread(() => Watch(words[1], int.Parse(words[2]))) { IsBackground = true }.Start(); break;
                        default: Console.WriteLine("Commands: tabs, users, join, switch, leave, say, devices, watch, quit"); break;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            manager.StopVideoService();
        }

        // A window that shows the camera server's frames until SuscribeImage returns.
        static void Watch(string ip, int port)
        {
            Form form = new Form { Text = "Camera " + ip + ":" + port };
            PictureBox picBox = new PictureBox { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };
            form.Controls.Add(picBox);
            // SuscribeImage blocks, so it runs on its own thread, started when the form is shown,
            // while this thread runs the form's message loop.
            form.Shown += (sender, e) => new Thread(() =>
            {
                Console.WriteLine(new Subscriber { IPAddress = ip, Port = port }.SuscribeImage(picBox));
                // If the user already closed the window, the form is disposed and nothing is
                // closed. Otherwise Close is queued onto the form's own thread.
                if (!form.IsDisposed)
                    form.BeginInvoke(new Action(form.Close));
            }) { IsBackground = true }.Start();
            Application.Run(form);
            // hands the closing on to the X server, which Mono leaves waiting otherwise
            Application.DoEvents();
        }
    }
}
