// Stand-in helpers: reading requests and writing answers for the local services' stand-in.
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace LocalServices
{
    /// <summary>
    /// Reads a request body as UTF-8 text or JSON, and writes a status with an optional UTF-8 body,
    /// then closes the response.
    /// </summary>
    public static class Http
    {
        public static string ReadBody(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        public static T ReadJson<T>(HttpListenerContext context) => JsonConvert.DeserializeObject<T>(ReadBody(context));

        public static void Reply(HttpListenerContext context, int status, string body = null, string contentType = "text/plain")
        {
            context.Response.StatusCode = status;
            if (body != null)
            {
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.ContentType = contentType + "; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            context.Response.Close();
        }

        public static void ReplyJson(HttpListenerContext context, object value, int status = 200)
            => Reply(context, status, JsonConvert.SerializeObject(value), "application/json");
    }
}
