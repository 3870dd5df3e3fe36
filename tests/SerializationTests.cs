using System;
using System.Collections.Generic;
using CompactSerialization;
using Infrastructure;
using SOLTADEX.Communication.Plus.Application.Basic;
using SOLTADEX.Contracts;
using Xunit;

namespace SOLTADEX.Tests
{
    public class SerializationTests
    {
        [Fact]
        public void CompactObjectSerializer_RoundTripsAContractWithAListOfObjects()
        {
            DateTime uploaded = new DateTime(2026, 12, 1, 8, 30, 0);
            Coursewares sent = new Coursewares(new List<CoursewareItem> { new CoursewareItem("第一课.ppt", uploaded, 1024), null, new CoursewareItem(null, uploaded, 0) });

            byte[] bytes = CompactObjectSerializer.Instance().Serialize(sent);
            Coursewares received = CompactObjectSerializer.Instance().Deserialize<Coursewares>(bytes, 0);

            Assert.Equal(3, received.Items.Count);
            Assert.Equal("第一课.ppt", received.Items[0].FileName);
            Assert.Equal(uploaded, received.Items[0].UploadTime);
            Assert.Equal(1024, received.Items[0].Size);
            Assert.Null(received.Items[1]);
            Assert.Null(received.Items[2].FileName);
            Assert.True(received.Contains("第一课.ppt"));

            Assert.Null(CompactObjectSerializer.Instance().Deserialize<Coursewares>(CompactObjectSerializer.Instance().Serialize<Coursewares>(null), 0));
            Assert.Null(CompactObjectSerializer.Instance().Deserialize<Coursewares>(CompactObjectSerializer.Instance().Serialize(new Coursewares(null)), 0).Items);
        }

        [Fact]
        public void ObjectSerializer_ReadsAContractAtAnOffset()
        {
            byte[] body = ObjectSerializer.DefaultSerializer().Serialize(new ResUsersContract(new List<string> { "aa01", "", "bb02" }));
            byte[] packet = new byte[body.Length + 3];
            Buffer.BlockCopy(body, 0, packet, 3, body.Length);

            ResUsersContract received = ObjectSerializer.DefaultSerializer().Deserialize<ResUsersContract>(packet, 3);
            Assert.Equal(new List<string> { "aa01", "", "bb02" }, received.UserList);
        }

        [Fact]
        public void CurrentCoursewareFileInfo_TagStringKeepsTheManagerAndAnEmptyFile()
        {
            CurrentCoursewareFileInfo received = new CurrentCoursewareFileInfo(new CurrentCoursewareFileInfo(null, "aa01").ToTagString());

            Assert.Null(received.FileNameOrUrl);
            Assert.Equal("aa01", received.ManagerUserID);
            Assert.Equal("第一课.ppt", new CurrentCoursewareFileInfo(new CurrentCoursewareFileInfo("第一课.ppt", "").ToTagString()).FileNameOrUrl);
        }
    }
}
