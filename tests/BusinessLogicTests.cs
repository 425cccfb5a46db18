using System;
using System.IO;
using System.Windows.Forms;
using CameraClient;
using SkyLordClientDbInterface;
using SkyLordGateClient.BusinessLogic;
using SkyLordGateClient.BusinessLogic.Database;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class BusinessLogicTests
    {
        BusinessLogicManager manager = BusinessLogicManager.Instance;

        [Fact]
        public void GetsAUsersNickName()
        {
            Assert.Equal("Alice", manager.GetUserName(1));
            // An unknown user is expected to give a null name.
            Assert.Null(manager.GetUserName(99));
        }

        [Fact]
        public void ListsAUsersTabNames()
        {
            Assert.Equal(new[] { "Friends", "Family" }, manager.GetTabNames(1));
        }

        [Fact]
        public void TabNamesThrowWhenTheDatabaseCannotBeRead()
        {
            // A fresh ClientDbInterfaces loads only on its first query, so with the file moved
            // away that query fails. Assert.Throws<Exception> then needs exactly Exception, not a
            // subclass, carrying the file name.
            ClientDbInterfaces loaded = DatabaseHelper.Instance.InterfaceDb;
            File.Move("ClientDb.xml", "ClientDb.moved");
            try
            {
                DatabaseHelper.Instance.InterfaceDb = new ClientDbInterfaces();
                Exception e = Assert.Throws<Exception>(() => manager.GetTabNames(1));
                Assert.Contains("ClientDb.xml", e.Message);
            }
            finally
            {
                // The file and the loaded instance are restored even when an assertion fails, so
                // later tests see the data.
                File.Move("ClientDb.moved", "ClientDb.xml");
                DatabaseHelper.Instance.InterfaceDb = loaded;
            }
        }

        [Fact]
        public void ListsTheOtherMembersOfATab()
        {
            // User 1 itself is left out of Family's members.
            Assert.Equal(new[] { 2, 4 }, manager.GetUsersForTab(1, "Family"));
            // An unknown tab name is expected to give -1 and an empty member list.
            Assert.Equal(-1, manager.GetTabID(1, "Work"));
            Assert.Empty(manager.GetUsersForTab(1, "Work"));
        }

        [Fact]
        public void StartsAndStopsTheVideoService()
        {
            Assert.NotEmpty(manager.GetVideoDevices());
            PictureBox picBox = new PictureBox();
            // Watch returns after the first frame or after about 5 seconds.
            Func<string> result = SubscriberTests.Watch(new Subscriber { IPAddress = "127.0.0.1", Port = 9000 }, picBox);
            Assert.NotNull(picBox.Image);
            manager.StopVideoService();
            Assert.Equal("No response from host", result());
            picBox.Image = null;
            // Once the service is stopped, a new subscription is expected to return a message and
            // show no image.
            Assert.NotEmpty(new Subscriber { IPAddress = "127.0.0.1", Port = 9000 }.SuscribeImage(picBox));
            Assert.Null(picBox.Image);
        }
    }
}
