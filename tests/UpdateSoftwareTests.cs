using System.Threading.Tasks;
using TFT.Services;
using Xunit;

namespace TFT.Tests
{
    public class UpdateSoftwareTests : StandIns
    {
        [Fact]
        public async Task CheckSoftwareReportsANewestTagUnlikeTagBase()
        {
            // Against the served tags, the default TAG_BASE counts as no new version.
            Assert.False(await new UpdateSoftwareServices().CheckSoftware());

            string tag = UpdateSoftwareServices.TAG_BASE;
            // 1.0.0 differs from the newest tag 1.1.0, so an update and its link are reported.
            UpdateSoftwareServices.TAG_BASE = "1.0.0";
            try
            {
                Assert.True(await new UpdateSoftwareServices().CheckSoftware());
                Assert.Equal("http://127.0.0.1/releases/tag/1.1.0", UpdateSoftwareServices.Github_Link_Download_newVersion);
            }
            finally
            {
                UpdateSoftwareServices.TAG_BASE = tag;
            }
        }

        [Fact]
        public async Task OfflineCheckSoftwareWarnsOnlyOnce()
        {
            string repo = UpdateSoftwareServices.GITHUB_REPO;
            // An unreachable repository must give false and exactly one message.
            UpdateSoftwareServices.GITHUB_REPO = "http://127.0.0.1:" + FreePort() + "/repos/owner/TFT/releases/latest";
            try
            {
                Assert.False(await new UpdateSoftwareServices().CheckSoftware());
                Assert.Equal(new[] { "Can't connect to Network" }, Shown);
            }
            finally
            {
                UpdateSoftwareServices.GITHUB_REPO = repo;
            }
        }
    }
}
