// Stand-in: the outside analytics service's collect endpoint (POST /collect), which the program's
// analytics events are sent to. It keeps the accepted events in memory.
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Web;

namespace LocalServices
{
    public class AnalyticsRoutes : IRoutes
    {
        private static readonly string[] Required = { "v", "tid", "cid", "t", "ec", "ea" };

        /// <summary>The form fields of each accepted event, oldest first.</summary>
        public List<NameValueCollection> Events { get; } = new List<NameValueCollection>();

        public bool Handle(HttpListenerContext context, string path)
        {
            if (path != "/collect" || context.Request.HttpMethod != "POST")
            {
                return false;
            }

            var form = HttpUtility.ParseQueryString(Http.ReadBody(context));
            if (Required.Any(name => string.IsNullOrEmpty(form[name])))
            {
                Http.Reply(context, 400, "Required fields: " + string.Join(", ", Required));
                return true;
            }

            lock (Events)
            {
                Events.Add(form);
            }

            Http.Reply(context, 200);
            return true;
        }
    }
}
