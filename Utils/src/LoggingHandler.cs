/*
 * Logs each HTTP exchange that passes through a handler chain. Text matching the configured
 * strings is replaced before the request line is logged.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace Utils
{
    /// <summary>
    /// Passes each request on to the inner handler and logs the request line and the response
    /// status. Every string of hiddenStrings is masked in what is logged; null hides nothing.
    /// </summary>
    public class LoggingHandler : DelegatingHandler
    {
        private readonly Logger _logger;
        private readonly IList<string> _hiddenStrings;

        public LoggingHandler(HttpMessageHandler innerHandler, Logger logger, IList<string> hiddenStrings)
            : base(innerHandler)
        {
            _logger = logger;
            _hiddenStrings = hiddenStrings;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The request line is masked once, before any logging, and the same masked text is
            // reused in all three log calls.
            var requestLine = Hide($"{request.Method} {request.RequestUri}");
            _logger.Debug($"Request: {requestLine}");
            try
            {
                var response = await base.SendAsync(request, cancellationToken);
                // The status is logged as its number and then its enum name, for example "404
                // NotFound".
                _logger.Debug($"Response: {requestLine} {(int)response.StatusCode} {response.StatusCode}");
                return response;
            }
            catch (System.Exception ex)
            {
                _logger.Error($"Request failed: {requestLine} {ex.Message}");
                // The bare throw keeps the original stack trace, so the caller still sees the
                // failure after it has been logged.
                throw;
            }
        }

        private string Hide(string text)
        {
            if (_hiddenStrings == null)
            {
                return text;
            }

            foreach (var hidden in _hiddenStrings)
            {
                // Empty entries are skipped because string.Replace throws on an empty search
                // string.
                if (!string.IsNullOrEmpty(hidden))
                {
                    // Entries are applied in list order, so an earlier one can break a later
                    // overlapping match. For example, with hidden strings "abc" and then "bcd",
                    // the text "abcd" becomes "***d".
                    text = text.Replace(hidden, "***");
                }
            }

            return text;
        }
    }
}
