using System;
using System.Collections.Generic;
using System.IO;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using AccountClient.REST;
using AccountClient.Service;
using BackupClient.Service;
using LocalServices;
using WebRedirection;
using Xunit;

namespace Tests.Account
{
    /// <summary>
    /// LoginService against the local account service and cloud sign-in stand-ins (the test config
    /// points the cloud settings at them).
    /// </summary>
    public class LoginServiceTests
    {
        private const string Password = "pa55word";
        private readonly LoginService _service;

        public LoginServiceTests()
        {
            // The property is read only for its effect before the service is built; its value is
            // discarded.
            _ = TestHost.Services;
            _service = new LoginService(false);
        }

        /// <summary>
        /// LoginService's account methods take the password as a SecureString, so the text is
        /// copied into one character by character.
        /// </summary>
        private static SecureString Secure(string text)
        {
            var secure = new SecureString();
            foreach (var c in text)
            {
                secure.AppendChar(c);
            }

            return secure;
        }

        private async Task<string> CreateAccount()
        {
            // The N format gives 32 hex digits without hyphens, so every call signs up a new
            // address and no test trips over another's account.
            var email = $"{Guid.NewGuid():N}@mail.example";
            Assert.Equal(AccountResult.Success, await _service.CreateAccount(email, Secure(Password), "Ann", "Lee", false, CancellationToken.None));
            return email;
        }

        [Fact]
        public async Task CreateAccount_LogsInPartially()
        {
            var email = await CreateAccount();

            var info = await _service.PollAccountInfo("1s");
            Assert.Equal(LoginState.PartiallyLoggedIn, info.State);
            Assert.Equal(email, info.Email);
        }

        [Fact]
        public async Task Login_SignsInEndToEnd_AndLogoutWakesTheLongPoll()
        {
            var email = await CreateAccount();

            Assert.Equal(AccountResult.Success, await _service.Login(email, Secure(Password), CancellationToken.None));
            var info = await _service.PollAccountInfo("1s");
            Assert.Equal(LoginState.LoggedIn, info.State);
            Assert.Equal(email, info.Email);

            // Nothing changed since the last poll, so this one waits for a change.
            var poll = _service.PollAccountInfo("1m");
            // The pause gives the poll time to finish on its own; it must still be open, or the
            // later completion would not prove that the logout woke it.
            await Task.Delay(300);
            Assert.False(poll.IsCompleted);
            Assert.True(await _service.Logout(CancellationToken.None));
            // Racing the poll against a 10 second delay bounds the wait, so a poll the logout
            // fails to wake fails the test instead of hanging for its full minute.
            Assert.Same(poll, await Task.WhenAny(poll, Task.Delay(10000)));
            Assert.Equal(LoginState.LoggedOut, (await poll).State);
        }

        [Fact]
        public async Task Login_WrongPassword_GivesBadCredentials()
        {
            var email = await CreateAccount();

            Assert.Equal(AccountResult.BadCredentials, await _service.Login(email, Secure("wrong"), CancellationToken.None));
        }

        [Fact]
        public async Task CreateAccount_ExistingEmail_GivesAlreadyExists()
        {
            var email = await CreateAccount();

            Assert.Equal(AccountResult.AlreadyExists, await _service.CreateAccount(email, Secure("other"), "Bo", "Lee", true, CancellationToken.None));
        }

        [Fact]
        public async Task GetLink_RedirectorSignedAndAliasLinks()
        {
            await CreateAccount();

            var help = await _service.GetLink(AccountClient.Service.LinkType.Help);
            // Only scheme, host and path are compared, because the returned links carry query
            // parameters such as the session.
            Assert.Equal(Redirector.GetUri(global::WebRedirection.LinkType.Help).GetLeftPart(UriPartial.Path), help.GetLeftPart(UriPartial.Path));

            var buy = await _service.GetLink(AccountClient.Service.LinkType.Buy);
            Assert.Equal(Redirector.GetUri(global::WebRedirection.LinkType.InApp).GetLeftPart(UriPartial.Path), buy.GetLeftPart(UriPartial.Path));
            // The Buy link is the one that carries a signed session, and the Browse link below
            // must repeat the same value.
            var session = HttpUtility.ParseQueryString(buy.Query)["session"];
            Assert.False(string.IsNullOrEmpty(session));

            var browse = await _service.GetLink(AccountClient.Service.LinkType.Browse);
            Assert.Equal(TestHost.Services.CloudSignIn.BaseAddress + "/browse", browse.GetLeftPart(UriPartial.Path));
            Assert.Equal(session, HttpUtility.ParseQueryString(browse.Query)["session"]);

            // Signed out, the local service signs nothing.
            Assert.True(await _service.Logout(CancellationToken.None));
            Assert.Null(await _service.GetLink(AccountClient.Service.LinkType.Browse));
        }

        [Fact]
        public async Task QuotaAndUsage_ShowInTheNextPoll()
        {
            await CreateAccount();
            var before = await _service.PollAccountInfo("1s");
            // No quota update has succeeded before quota polling starts, so the time is still the
            // minimum value.
            Assert.Equal(DateTime.MinValue, before.QuotaUpdated.LastSuccess);

            var rules = new UpdateRules { Delay = "0m5s", Timeout = "1m0s", MaxRetryCount = 3 };
            Assert.True(await _service.StartPollingQuota(rules, CancellationToken.None));
            var source = Path.GetTempFileName();
            File.WriteAllBytes(source, new byte[1234]);
            Assert.True(await new BackupService().SetBackup(new List<string> { source }, CancellationToken.None));
            Assert.True(await _service.UpdateUsage(CancellationToken.None));
            File.Delete(source);

            var info = await _service.PollAccountInfo("1s");
            Assert.Equal(CloudSignInRoutes.NewAccountQuota, info.Quota);
            Assert.NotEqual(DateTime.MinValue, info.QuotaUpdated.LastSuccess);
            Assert.Equal(1234UL, info.Usage);
        }
    }
}
