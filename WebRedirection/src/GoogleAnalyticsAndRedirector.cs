/*
 * Sends analytics events over HTTP and builds redirector links that carry tracking and environment
 * query parameters. GoogleAnalytics holds one static HttpClient for the process, built with
 * default credentials and the endpoint from Settings. SendEvent form-encodes the event fields,
 * posts them to the collect path, and throws if the reply is not a success. Redirector turns a
 * LinkType into a base-plus-suffix URI, then GetUri(Uri) appends build, gaID, language and winver,
 * reusing or creating a ClientId.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Net.Http;

using Utils;

using System.Web;
using WebRedirection.Properties;

namespace WebRedirection {
    public class GoogleAnalytics {
        /// <summary>
        /// Read once in the static constructor and sent as "av" with every event.
        /// </summary>
        private static readonly Version Version;
        private static readonly HttpClient Client;

        /// <summary>
        /// Runs once before first use, so every SendEvent call shares the same handler, credentials
        /// and base address.
        /// </summary>
        static GoogleAnalytics() {
            var handler = new WebRequestHandler {
                UseDefaultCredentials = true,
                UnsafeAuthenticatedConnectionSharing = true
            };
            Version = Assembly.GetExecutingAssembly().GetName().Version;

            Client = new HttpClient(handler) {
                BaseAddress = new Uri(Settings.Default.GoogleAnalyticsEndpoint)
            };
        }

        /// <summary>
        /// Category and Action must be non-blank or the method throws before any request is made.
        /// Label and Value are optional and are left out when empty.
        /// </summary>
        public async Task SendEvent(Event ev, ClientId cid, IDictionary<string, string> extraParams = null) {
            if (string.IsNullOrWhiteSpace(ev.Category) || string.IsNullOrWhiteSpace(ev.Action)) {
                throw new ArgumentException("Event Action and Category should not be empty.");
            }

            // Parsing an empty string gives an empty collection whose ToString URL-encodes the
            // pairs into a key=value&key=value body.
            var builder = HttpUtility.ParseQueryString("");
            builder.Add("v", "1");
            builder.Add("tid", Settings.Default.TrackingId);
            builder.Add("cid", cid.Value);
            builder.Add("t", "event");
            builder.Add("ec", ev.Category);
            builder.Add("ea", ev.Action);

            if (!string.IsNullOrWhiteSpace(ev.Label)) {
                builder.Add("el", ev.Label);
            }

            if (ev.Value != null) {
                // Formats the integer, so a Value of 5 is sent as ev=5.
                builder.Add("ev", $"{ev.Value.Value}");
            }

            // The client ID is sent a second time under this key, alongside "cid".
            builder.Add("cd2", cid.Value);
            builder.Add("an", Settings.Default.ApplicationNameForGA);
            builder.Add("av", Version.ToString());
            builder.Add("ul", Thread.CurrentThread.CurrentUICulture.IetfLanguageTag);

            if (extraParams != null) {
                // Add appends rather than replaces, so an extra key that repeats a standard one is
                // sent with both values.
                foreach (var param in extraParams) {
                    builder.Add(param.Key, param.Value);
                }
            }

            var content = new StringContent(builder.ToString());

            // The message is captured inside the using block, so the response is disposed before
            // the exception is thrown.
            var errorInfo = string.Empty;
            using (var response = await Client.PostAsync(Settings.Default.GoogleAnalyticsCollect, content)) {
                if (!response.IsSuccessStatusCode) {
                    errorInfo = $"Failed to send GA event. Server replied status: {response.StatusCode}, Reason: {response.ReasonPhrase}";
                }
            }
            if (errorInfo != string.Empty) {
                throw new Exception(errorInfo);
            }
        }

        public struct Event {
            public string Category;
            public string Action;
            public string Label;
            public int? Value;
        }
    }

    public enum LinkType {
        Help,
        Feedback,
        InApp,
        ReleaseNotes,
        ServerRestriction,
        Uninstall,
        PatentNotices,
        ThirdPartyNotices,
        ForgotPassword,
        KB,
        RestrictedProduct
    }

    public static class Redirector {
        /// <summary>
        /// RestrictedProduct returns its configured absolute URI unchanged, without the appended
        /// query. Every other known type combines its suffix with the base URI and goes through
        /// GetUri(Uri). An undefined enum value throws.
        /// </summary>
        public static Uri GetUri(LinkType type) {
            var baseUri = new Uri(Settings.Default.RedirectorBaseUri);
            switch (type) {
                case LinkType.Help:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorHelpSuffix));
                case LinkType.Feedback:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorFeedbackSuffix));
                case LinkType.InApp:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorInappSuffix));
                case LinkType.ReleaseNotes:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorReleaseNotes));
                case LinkType.Uninstall:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorUninstall));
                case LinkType.ServerRestriction:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorServiceRestriction));
                case LinkType.PatentNotices:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorPatentNotices));
                case LinkType.ThirdPartyNotices:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorThirdPartyNotices));
                case LinkType.ForgotPassword:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorForgotPassword));
                case LinkType.KB:
                    return GetUri(baseUri.Combine(Settings.Default.RedirectorKB));
                case LinkType.RestrictedProduct:
                    return new Uri(Settings.Default.RedirectorRestrictedProduct);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Existing query pairs are kept, and the four keys below overwrite any pairs of the same
        /// name. For example, ".../help?x=1" becomes
        /// "...?x=1&amp;build=…&amp;gaID=…&amp;language=…&amp;winver=…".
        /// </summary>
        public static Uri GetUri(Uri uri) {
            var uriBuilder = new UriBuilder(uri);
            var query = HttpUtility.ParseQueryString(uri.Query);
            var gaUid = new ClientId();
            query["build"] = $"{Assembly.GetExecutingAssembly().GetName().Version.Build}";
            query["gaID"] = gaUid.Value;
            query["language"] = $"{Common.GetCurrentLanguageId()}";
            query["winver"] = $"{Environment.OSVersion.Version}";
            uriBuilder.Query = query.ToString();
            // The ClientId is saved only when JustCreated is set, after its value has been written
            // into the query.
            if (gaUid.JustCreated) {
                gaUid.Save();
            }
            return uriBuilder.Uri;
        }
    }
}
