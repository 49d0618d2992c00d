/*
 * Runs the backup client against the shared local services host, using files that each test
 * instance writes into its own temporary folder. The constructor builds a sources folder holding
 * four files, one of them nested, plus one lone file, and Dispose deletes the whole folder. Run
 * sets both as sources, starts a backup and polls it to its end, so tests can check each stage,
 * percent and final state. Sizes are all-zero files of known lengths, so the folder, per-kind and
 * total sizes can be checked exactly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BackupClient;
using BackupClient.REST;
using BackupClient.Service;
using BackupClient.ViewModel;
using Xunit;

namespace Tests.Backup
{
    /// <summary>
    /// The backup service client against the stand-in, on files made in a fresh folder.
    /// </summary>
    public class BackupServiceTests : IDisposable
    {
        private readonly BackupService _service = new BackupService();
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "backup-tests-" + Guid.NewGuid().ToString("N"));
        private readonly string _file;

        public BackupServiceTests()
        {
            // The value is discarded; reading it only makes sure the host is running before the
            // client is used.
            var _ = TestHost.Services;
            // The sources folder holds 100 + 50 + 30 + 20 = 200 bytes, and the lone movie file
            // holds 70.
            Directory.CreateDirectory(Path.Combine(_folder, "sources", "nested"));
            WriteFile("sources/photo.jpg", 100);
            WriteFile("sources/nested/song.mp3", 50);
            WriteFile("sources/notes.txt", 30);
            WriteFile("sources/data.bin", 20);
            _file = WriteFile("movie.mp4", 70);
        }

        public void Dispose()
        {
            // xUnit creates one instance per test and disposes it afterwards, so each test gets
            // and removes its own folder.
            Directory.Delete(_folder, true);
        }

        private string Sources => Path.Combine(_folder, "sources");

        private string WriteFile(string name, int size)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        private Task<BackupData> Get() => _service.GetBackup(CancellationToken.None);

        /// <summary>
        /// Sets the two sources and polls a run to its end; returns every answer of the run.
        /// </summary>
        private async Task<List<BackupData>> Run()
        {
            Assert.True(await _service.SetBackup(new List<string> { Sources, _file }, CancellationToken.None));
            Assert.True(await _service.RunBackup(CancellationToken.None));
            var answers = new List<BackupData>();
            // Polls until the state leaves Progress, stopping at 20 answers so a run that never
            // ends still returns.
            do
            {
                answers.Add(await Get());
            }
            while (answers.Last().State == BackupState.Progress && answers.Count < 20);

            return answers;
        }

        [Fact]
        public async Task SetSources_ReadsThemBackWithSizesByKind()
        {
            Assert.True(await _service.SetBackup(new List<string> { Sources, _file }, CancellationToken.None));

            var data = await Get();

            Assert.Equal(new[] { Sources, _file }, data.Sources.Select(source => source.Path));
            Assert.Equal(new[] { BackupSelectionType.Folder, BackupSelectionType.File }, data.Sources.Select(source => source.Type).ToArray());
            // The folder's size includes the nested file, 100 + 50 + 30 + 20 = 200, and the file
            // alone is 70.
            Assert.Equal(new ulong[] { 200, 70 }, data.Sources.Select(source => source.Size));
            // Sizes are grouped by file kind: jpg counts as pictures, mp4 as videos, mp3 as audio,
            // txt as documents and bin as other.
            Assert.Equal(100UL, data.Sizes[MemoryDataType.Pictures]);
            Assert.Equal(70UL, data.Sizes[MemoryDataType.Videos]);
            Assert.Equal(50UL, data.Sizes[MemoryDataType.Audio]);
            Assert.Equal(30UL, data.Sizes[MemoryDataType.Documents]);
            Assert.Equal(20UL, data.Sizes[MemoryDataType.Other]);
            Assert.Equal(270UL, data.TotalSize);
        }

        [Fact]
        public async Task Run_ReachesCompleted_ThenCompletedEmptyUntilAFileChanges()
        {
            var answers = await Run();

            var running = answers.Where(data => data.State == BackupState.Progress).Select(data => data.Progress).ToList();
            Assert.Equal(BackupProgressStage.Preparing, running.First().ProgressStage);
            var percents = running.Where(progress => progress.ProgressStage == BackupProgressStage.BackingUp).Select(progress => progress.ProgressPercent).ToList();
            Assert.True(percents.Count > 1);
            // Sorted distinct percents equal to the list as received means each poll showed a
            // strictly higher percent.
            Assert.Equal(percents.OrderBy(percent => percent).Distinct(), percents);
            var last = answers.Last();
            Assert.Equal(BackupState.Completed, last.State);
            Assert.Equal(BackupProgressStage.NotDefined, last.Progress.ProgressStage);
            // Five files: the four under sources plus the lone movie file.
            Assert.Equal(5, last.LastBackup.TotalFilesCount);
            Assert.NotNull(last.LastBackup.LastSucceededDate);
            Assert.Null(last.LastBackup.LastError);

            // A second run with nothing changed ends as CompletedEmpty.
            Assert.Equal(BackupState.CompletedEmpty, (await Run()).Last().State);

            // Appending to one file is enough for the next run to count as Completed again.
            File.AppendAllText(Path.Combine(Sources, "notes.txt"), "more");
            Assert.Equal(BackupState.Completed, (await Run()).Last().State);
        }

        [Fact]
        public async Task Stop_EndsTheRun()
        {
            Assert.True(await _service.SetBackup(new List<string> { Sources }, CancellationToken.None));
            // Recorded before the run, because stopping is expected to go back to this state.
            var before = (await Get()).State;
            Assert.True(await _service.RunBackup(CancellationToken.None));
            Assert.Equal(BackupState.Progress, (await Get()).State);

            Assert.True(await _service.StopBackup(CancellationToken.None));

            Assert.Equal(before, (await Get()).State);
            // Stopping when no run is active returns false.
            Assert.False(await _service.StopBackup(CancellationToken.None));
        }

        [Fact]
        public async Task Run_WithASourceThatIsGone_EndsWithAnError()
        {
            // The lone file source is removed before the run, while the folder source stays.
            File.Delete(_file);

            var answers = await Run();

            Assert.Equal(BackupProgressStage.Preparing, answers.First().Progress.ProgressStage);
            var last = answers.Last();
            Assert.Equal(BackupState.Completed, last.State);
            // The run still ends as Completed, but the last result carries a sourceNotFound error
            // whose message names the missing path.
            Assert.Equal("sourceNotFound", last.LastBackup.LastError.Category);
            Assert.Contains(_file, last.LastBackup.LastError.Message);
        }

        [Fact]
        public void IsPathValidForBackup_OnlyForAnExistingLocalPath()
        {
            Assert.True(BackupViewModel.IsPathValidForBackup(Sources));
            Assert.True(BackupViewModel.IsPathValidForBackup(_file));
            // A path that does not exist is not valid, whether it is meant as a file or a folder.
            Assert.False(BackupViewModel.IsPathValidForBackup(Path.Combine(_folder, "missing")));
        }
    }
}
