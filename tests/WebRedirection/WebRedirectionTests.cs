/*
 * Checks how the web redirection code builds links and sends analytics events, reading the base
 * addresses and tracking id from the WebRedirection settings. Link tests compare each query
 * parameter against values taken from the runtime, such as assembly build, UI culture and OS
 * version. Event tests read what the shared host's Analytics part recorded, and they restore the
 * tracking id in finally because the settings object is shared by later tests.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Utils;
using WebRedirection;
using WebRedirection.Properties;
using Xunit;

namespace Tests.WebRedirection
{
    public class WebRedirectionTests
    {
        [Fact]
        public void GetUriAddsParametersToSuffixQuery()
        {
            var first = Redirector.GetUri(LinkType.InApp);
            var query = HttpUtility.ParseQueryString(first.Query);

            // The in-app link is the configured base plus a fixed path, with the parameters in its
            // query.
            Assert.Equal(Settings.Default.RedirectorBaseUri + "/inapp/store/", first.GetLeftPart(UriPartial.Path));
            Assert.Equal("in_app_store_cloud", query["ep"]);
            Assert.Equal($"{typeof(Redirector).Assembly.GetName().Version.Build}", query["build"]);
            Assert.Equal($"{CultureInfo.CurrentUICulture.LCID}", query["language"]);
            Assert.Equal($"{Environment.OSVersion.Version}", query["winver"]);
            // gaID is a GUID and stays the same across link types, as the next line checks against
            // the Help link.
            Assert.True(Guid.TryParse(query["gaID"], out _));
            Assert.Equal(query["gaID"], HttpUtility.ParseQueryString(Redirector.GetUri(LinkType.Help).Query)["gaID"]);
            // The restricted-product link is the configured address as it stands, with no
            // parameters added.
            Assert.Equal(new Uri(Settings.Default.RedirectorRestrictedProduct), Redirector.GetUri(LinkType.RestrictedProduct));
        }

        [Fact]
        public async Task SendEventPostsToCollectAndThrowsOnRejection()
        {
            // A live view of every event the host has recorded, so its last entry is the event
            // just sent.
            var events = TestHost.Services.Analytics.Events;
            var analytics = new GoogleAnalytics();
            var cid = new ClientId();

            await analytics.SendEvent(new GoogleAnalytics.Event { Category = "tray", Action = "open", Value = 3 }, cid);
            var sent = events.Last();
            Assert.Equal("tray", sent["ec"]);
            Assert.Equal("open", sent["ea"]);
            // The numeric value reaches the host as the string "3".
            Assert.Equal("3", sent["ev"]);
            Assert.Equal(cid.Value, sent["cid"]);

            var count = events.Count;
            // An action that is only a space is rejected on the client with ArgumentException.
            await Assert.ThrowsAsync<ArgumentException>(
                () => analytics.SendEvent(new GoogleAnalytics.Event { Category = "tray", Action = " " }, cid));

            var trackingId = Settings.Default.TrackingId;
            // An empty tracking id makes the host answer BadRequest, which surfaces as a plain
            // Exception carrying that status in its message.
            Settings.Default["TrackingId"] = "";
            try
            {
                var ex = await Assert.ThrowsAsync<Exception>(
                    () => analytics.SendEvent(new GoogleAnalytics.Event { Category = "tray", Action = "open" }, cid));
                Assert.Contains("BadRequest", ex.Message);
            }
            finally
            {
                Settings.Default["TrackingId"] = trackingId;
            }

            // Neither rejected call added an event to the host's record.
            Assert.Equal(count, events.Count);
        }
    }
}
