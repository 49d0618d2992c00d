/*
 * Drives the tray's protection client against the local services host that TestHost starts once
 * and shares. Alerts are raised directly on the host's Protection part through Raise and then
 * read, resolved and deleted through the client. Because the same host lives for the whole run and
 * tests run one after another, each test undoes its alerts, list entries and enable state in
 * finally blocks, or later tests would see them. Paths reduces one list's images to their paths
 * for membership checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ActiveProtectionClient.REST;
using ActiveProtectionClient.Service;
using ActiveProtectionClient.ViewModel;
using LocalServices;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.ActiveProtection
{
    /// <summary>
    /// The protection service client, as the tray registers it, against the stand-in's routes.
    /// </summary>
    public class ActiveProtectionServiceTests
    {
        /// <summary>
        /// Reading TestHost.Services starts the shared host on first use, and this field
        /// initializes before the client on the next line.
        /// </summary>
        private readonly ServiceHost _host = TestHost.Services;
        private readonly IActiveProtectionService _client = new ActiveProtectionService();
        private readonly CancellationToken _none = CancellationToken.None;

        /// <summary>
        /// Sends the alert JSON with iterant and eventType always set and path defaulting to null,
        /// and returns the id the host assigns to the alert.
        /// </summary>
        private int Raise(string type, string path = null, params string[] files)
            => _host.Protection.RaiseAlert(new JObject
            {
                ["type"] = type,
                ["path"] = path,
                ["iterant"] = true,
                ["eventType"] = "MbrProtection",
                ["affectedFiles"] = new JArray(files)
            });

        /// <summary>
        /// Only the paths are kept, so the checks below test membership without comparing whole
        /// image objects.
        /// </summary>
        private async Task<List<string>> Paths(ProcessImageListType type)
            => (await _client.GetProcessImages(type, _none)).Select(image => image.Path).ToList();

        [Fact]
        public async Task TurnOffAndOnChangesOnlySessionEnabled()
        {
            try
            {
                // Turning protection off touches only the session flag: self-defense must still
                // read as enabled afterwards.
                Assert.True(await _client.SetEnabled(false, _none));
                var settings = await _client.GetSettings(_none);
                Assert.False(settings.SessionEnabled);
                Assert.True(settings.SelfDefenseEnabled);

                Assert.True(await _client.SetEnabled(true, _none));
                Assert.True((await _client.GetSettings(_none)).SessionEnabled);
            }
            finally
            {
                // Re-enables even after a failed assertion, since the statistics test expects
                // samples only while protection is on.
                await _client.SetEnabled(true, _none);
            }
        }

        [Fact]
        public async Task AlertsAreReadAsTheirTypesAndAnUnknownTypeFailsTheRead()
        {
            // The three types are raised in this order, and the id ordering below assumes ids grow
            // in raise order.
            var ids = new[] { Raise("suspiciousProcess", "/opt/a.exe"), Raise("selfDefense"), Raise("mbrProtection", "/opt/b.exe") };
            try
            {
                // Only this test's ids are kept, since other alerts may be open on the shared
                // host.
                var alerts = (await _client.GetAlerts(_none)).Where(alert => ids.Contains(alert.Id)).OrderBy(alert => alert.Id).ToList();
                // Each type string maps to its own class: suspiciousProcess to ProcessAlert,
                // selfDefense to SelfDefense, and mbrProtection to MbrProtectionAlert.
                Assert.Equal(new[] { "ProcessAlert", "SelfDefense", "MbrProtectionAlert" }, alerts.Select(alert => alert.GetType().Name));
                Assert.True(((ProcessAlert)alerts[0]).Iterant);
                // The eventType string "MbrProtection" from Raise is read back as the enum value.
                Assert.Equal(SelfDefenseAlertType.MbrProtection, ((SelfDefense)alerts[1]).EventType);

                // One alert of a type the client does not know makes the whole GetAlerts call
                // throw, instead of skipping that alert.
                var unknown = Raise("somethingElse");
                try
                {
                    await Assert.ThrowsAsync<ApplicationException>(() => _client.GetAlerts(_none));
                }
                finally
                {
                    // The unknown alert is removed in finally, or every later GetAlerts on the
                    // shared host would throw.
                    Assert.True(await _client.DeleteAlert(unknown, _none));
                }
            }
            finally
            {
                foreach (var id in ids)
                {
                    Assert.True(await _client.DeleteAlert(id, _none));
                }
            }

            Assert.DoesNotContain(await _client.GetAlerts(_none), alert => ids.Contains(alert.Id));
            // Deleting an alert that is already gone returns false rather than throwing.
            Assert.False(await _client.DeleteAlert(ids[0], _none));
        }

        [Fact]
        public async Task AnOpenSuspiciousAlertIsWatchedAndAListActionMovesItsPathToThatListAlone()
        {
            const string path = "/opt/moved.exe";
            var blocked = Raise("suspiciousProcess", path);
            // Starts at 0 so the finally block can pass it to DeleteAlert even when the second
            // Raise never ran; that result is not checked.
            var allowed = 0;
            try
            {
                // While its suspicious alert is open, the process path is on the Watched list and
                // flagged as iterant.
                Assert.True((await _client.GetProcessImages(ProcessImageListType.Watched, _none)).Single(image => image.Path == path).Iterant);
                // Blacklisting through the alert puts the path on Black and takes it off Watched,
                // so it sits on one list only.
                Assert.True(await _client.ResolveAlert(blocked, AlertActionType.TerminateAndBlackList, _none));
                Assert.Contains(path, await Paths(ProcessImageListType.Black));
                Assert.DoesNotContain(path, await Paths(ProcessImageListType.Watched));

                allowed = Raise("suspiciousProcess", path);
                // A second alert on the same path, allowed this time, moves the path from Black to
                // White.
                Assert.True(await _client.ResolveAlert(allowed, AlertActionType.AllowAndWhiteList, _none));
                Assert.Contains(path, await Paths(ProcessImageListType.White));
                Assert.DoesNotContain(path, await Paths(ProcessImageListType.Black));
            }
            finally
            {
                await _client.DeleteAlert(blocked, _none);
                await _client.DeleteAlert(allowed, _none);
                // The path ends on the White list, so removing it from White alone is enough
                // cleanup.
                await _client.RemoveProcessImages(new List<string> { path }, ProcessImageListType.White, _none);
            }
        }

        [Fact]
        public async Task RestoreFinishesWithAStatusPerFile()
        {
            // One affected file that really exists, and one name beside it that does not.
            var present = Path.GetTempFileName();
            var missing = present + ".missing";
            var id = Raise("suspiciousProcess", "/opt/c.exe", present, missing);
            try
            {
                // The status moves one step per read: NotStarted before the action, InProgress on
                // the first read after it, Finished on the next.
                Assert.Equal(RestoreOperationStatus.NotStarted, await _client.GetRestoreStatus(id, _none));
                Assert.True(await _client.ResolveAlert(id, AlertActionType.RestoreFiles, _none));
                Assert.Equal(RestoreOperationStatus.InProgress, await _client.GetRestoreStatus(id, _none));
                Assert.Equal(RestoreOperationStatus.Finished, await _client.GetRestoreStatus(id, _none));

                var files = (await _client.GetAffectedFiles(id, _none)).ToDictionary(file => file.Path, file => file.Status);
                // The existing file is restored and the missing one fails, so one run reports a
                // separate result for each file.
                Assert.Equal(RestoreStatus.Succeeded, files[present]);
                Assert.Equal(RestoreStatus.Failed, files[missing]);
            }
            finally
            {
                await _client.DeleteAlert(id, _none);
                File.Delete(present);
            }

            // Once the alert is deleted, asking for its files gives null rather than an error.
            Assert.Null(await _client.GetAffectedFiles(id, _none));
        }

        [Fact]
        public async Task ProcessImagesAreAddedAndRemoved()
        {
            var paths = new List<string> { "/opt/d.exe", "/opt/e.exe" };
            Assert.True(await _client.AddProcessImages(paths, ProcessImageListType.Watched, _none));
            // An empty Except means both paths are now watched, even though other entries may be
            // on the list too.
            Assert.Empty(paths.Except(await Paths(ProcessImageListType.Watched)));

            Assert.True(await _client.RemoveProcessImages(paths.Take(1).ToList(), ProcessImageListType.Watched, _none));
            var watched = await _client.GetProcessImages(ProcessImageListType.Watched, _none);
            Assert.DoesNotContain(watched, image => image.Path == "/opt/d.exe");
            // The name is the file-name part of the path.
            Assert.Equal("e.exe", watched.Single(image => image.Path == "/opt/e.exe").Name);

            // Removes both paths, including the one already gone; the result is not checked.
            await _client.RemoveProcessImages(paths, ProcessImageListType.Watched, _none);
        }

        [Fact]
        public async Task AProcessRowRaisesCanBlockWhenOnlyItsBlacklistPermissionChanges()
        {
            const string path = "/opt/g.exe";
            await _client.AddProcessImages(new List<string> { path }, ProcessImageListType.White, _none);
            try
            {
                var image = (await _client.GetProcessImages(ProcessImageListType.White, _none)).Single(i => i.Path == path);
                var process = new Process();
                // The image comes from the White list, and the test expects it to allow
                // blacklisting at first.
                process.Set(image, ProcessStatus.Trusted);
                Assert.True(process.CanBlock);

                var raised = new List<string>();
                // Subscribes after the first Set, so only the notifications from the second Set
                // are recorded.
                process.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
                // Only the blacklist permission changes; the path and the Trusted status stay the
                // same.
                image.CanBeBlackListed = false;
                process.Set(image, ProcessStatus.Trusted);
                Assert.False(process.CanBlock);
                // A change in that permission alone must still raise CanBlock, or a bound block
                // button would keep its old state.
                Assert.Contains(nameof(Process.CanBlock), raised);
            }
            finally
            {
                await _client.RemoveProcessImages(new List<string> { path }, ProcessImageListType.White, _none);
            }
        }

        [Fact]
        public async Task StatisticsKeepASampleEachSecondAndNoneWhileProtectionIsOff()
        {
            var id = Raise("suspiciousProcess", "/opt/f.exe");
            // 1100 ms covers at least one full one-second sampling step while the alert is open.
            await Task.Delay(1100);
            Assert.True(await _client.DeleteAlert(id, _none));
            // Counted after the alert is deleted, so the open-alert samples should show one
            // watched process more than this.
            var watched = (await _client.GetProcessImages(ProcessImageListType.Watched, _none)).Count;
            var graphs = await _client.GetGraphs(5, _none);

            // At most five samples are requested, and the wait above should have produced at least
            // two.
            Assert.InRange(graphs.Count, 2, 5);
            Assert.All(graphs, sample => Assert.True(sample.TotalProcesses > 0));
            // The samples taken while the alert was open counted its process.
            Assert.Contains(graphs, sample => sample.WatchedProcesses == watched + 1);
            // Only one sample lists the alert's id among its open alerts.
            Assert.Single(graphs, sample => sample.AlertIds.Contains(id));
            // The test expects the newest sample to no longer list the deleted alert.
            Assert.DoesNotContain(id, graphs.Last().AlertIds);

            try
            {
                Assert.True(await _client.SetEnabled(false, _none));
                // While protection is off, the statistics come back empty.
                Assert.Empty(await _client.GetGraphs(5, _none));
            }
            finally
            {
                await _client.SetEnabled(true, _none);
            }
        }

        [Fact]
        public async Task HeartbeatIsFalseWhenTheServiceIsStoppedAndACancelledTokenThrows()
        {
            Assert.True(await _client.GetHeartbeat(_none));
            // A token that is already cancelled throws, while a stopped service makes the call
            // return false.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => _client.GetHeartbeat(new CancellationToken(true)));

            // Stops the shared host itself; the finally block starts it again so later tests can
            // reach it.
            _host.Stop();
            try
            {
                Assert.False(await _client.GetHeartbeat(_none));
            }
            finally
            {
                _host.Start();
            }

            Assert.True(await _client.GetHeartbeat(_none));
        }
    }
}
