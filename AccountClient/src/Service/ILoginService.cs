/*
 * Declares the asynchronous account operations a caller can run: full or partial login, logout,
 * account creation, polling of account info and quota, usage update, a wait time before a login,
 * and fetching or signing links. Every member takes a cancellation token, optional only for
 * PollAccountInfo, GetLink and SignLink. Results come back as AccountResult codes, booleans,
 * AccountInfo, a TimeSpan or a Uri. The implementation decides how these calls reach a server.
 */
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using AccountClient.REST;

namespace AccountClient.Service
{
    public interface ILoginService
    {
        Task<AccountResult> Login(string login, SecureString password, CancellationToken token);

        Task<AccountResult> PartialLogin(string login, SecureString password, CancellationToken token);

        Task<bool> Logout(CancellationToken token);

        Task<AccountInfo> PollAccountInfo(string timeout, CancellationToken canceltoken = default(CancellationToken));

        Task<AccountResult> CreateAccount(string username, SecureString password, string firstName, string lastName, bool isBusinessCustomer, CancellationToken token);

        Task<bool> StartPollingQuota(UpdateRules updateRules, CancellationToken token);

        Task<bool> UpdateUsage(CancellationToken token);

        Task<TimeSpan> WhenCanLoginToAccountServer(string username, SecureString password, CancellationToken token);

        Task<Uri> GetLink(LinkType linkType, CancellationToken token = default(CancellationToken));

        Task<Uri> SignLink(Uri uri, CancellationToken token = default(CancellationToken));
    }
}
