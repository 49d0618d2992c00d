/*
 * Loads a JSON list of campaigns into the shared host's Ipn part and reads them back through a new
 * IpnService. The settings fix a build, a language and no prepublish, so only the campaigns
 * matching them are expected back. The first test covers the not-ready first answer for the
 * campaign list, and the second covers reading one campaign, deleting it, and getting null once it
 * is gone.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using IpnClient.Service;
using IpnClient.ViewModel;
using Xunit;

namespace Tests.IpnClient
{
    public class IpnServiceTests
    {
        /// <summary>
        /// Build 5.2.100 with language 1033 is what campaign 1 names exactly and campaign 4 misses
        /// by one build.
        /// </summary>
        private static readonly IpnSettings Settings = new IpnSettings { Build = new Version(5, 2, 100), Language = 1033 };

        // Campaigns 1 and 5 fit build 5.2.100, language 1033, not prepublish.
        private const string Campaigns = @"[
            { ""id"": 1, ""title"": ""Sale"", ""text"": ""Half price"", ""button"": ""Buy"", ""link"": ""http://localhost/sale"", ""icon"": 4,
              ""major"": 5, ""minor"": 2, ""build"": 100, ""lang"": 1033, ""prepublish"": false },
            { ""id"": 2, ""title"": ""Other language"", ""lang"": 1049 },
            { ""id"": 3, ""title"": ""Prepublish"", ""prepublish"": true },
            { ""id"": 4, ""title"": ""Other build"", ""major"": 5, ""minor"": 2, ""build"": 101 },
            { ""id"": 5, ""title"": ""Everyone"" }
        ]";

        private static void LoadCampaigns()
        {
            // The JSON goes through a temporary file that is deleted as soon as Load returns or
            // throws.
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, Campaigns);
                TestHost.Services.Ipn.Load(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public async Task GetIpnCampaignsIsNotReadyFirstThenGivesFittingCampaigns()
        {
            LoadCampaigns();
            var service = new IpnService();

            // The first request on a fresh service throws IpnNotReadyException, and the same call
            // made again then answers.
            await Assert.ThrowsAsync<IpnNotReadyException>(() => service.GetIpnCampaigns(Settings));
            var campaigns = await service.GetIpnCampaigns(Settings);

            // Campaign 2 is dropped for its language, 3 for prepublish and 4 for its build,
            // leaving 1 and 5 in id order.
            Assert.Equal(new ulong[] { 1, 5 }, campaigns.Select(c => c.Id));
            var sale = campaigns[0];
            Assert.Equal(("Sale", "Half price", "Buy", "http://localhost/sale", 4), (sale.Title, sale.Text, sale.ButtonText, sale.Url, sale.Icon));
        }

        [Fact]
        public async Task GetIpnGivesCampaignUntilDeletedAndNullForFailedAnswer()
        {
            LoadCampaigns();
            var service = new IpnService();

            Assert.Equal("Everyone", (await service.GetIpn(5, Settings)).Title);
            // Campaign 2 exists but does not fit the settings, and it comes back as null instead
            // of throwing.
            Assert.Null(await service.GetIpn(2, Settings));

            Assert.True(await service.DeleteIpn(5));
            Assert.Null(await service.GetIpn(5, Settings));
            // A second delete of the same campaign returns false.
            Assert.False(await service.DeleteIpn(5));
        }
    }
}
