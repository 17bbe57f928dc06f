/*
 * Unit tests of three client pieces that need no server: the query texts and titles
 * SearchQueryHelper builds, the LocalData save-and-load round trip, and FolderMonitor feeding new
 * files into a FileEvents queue. The settings test points XDG_DATA_HOME at a fresh temp folder and
 * puts the old value back afterwards. The monitor test writes two files, polls the queue until
 * something arrives and then drains it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using EvroNo.Client.General;
using EvroNo.Client.Helpers;
using EvroNo.Client.Services;
using EvroNo.Common;
using Xunit;

namespace EvroNo.Client.Tests
{
    public class ClientTests
    {
        [Fact]
        public void ExplorerQueriesSearchTheDayAndTheOwner()
        {
            var userId = Guid.NewGuid();
            // The local day is written as eight digits, year then month then day with no
            // separators, which is the form the expected query texts are built from.
            var today = DateTime.Now.ToString("yyyyMMdd");

            // The all-documents query carries an empty query text.
            Assert.Equal(string.Empty, SearchQueryHelper.AllDocumentsQuery().QueryText);
            Assert.Equal("DateAccessed:" + today, SearchQueryHelper.AllDocumentsTodayQuery().QueryText);
            // The owner clause is joined to the day clause with " AND ", so the expected text is
            // the today query with "OwnerId:" and the Guid appended.
            Assert.Equal("DateAccessed:" + today + " AND OwnerId:" + userId, SearchQueryHelper.MyDocumentsTodayQuery(userId).QueryText);
            Assert.Equal("My Documents > Today", SearchQueryHelper.MyDocumentsTodayQuery(userId).Title);
        }

        [Fact]
        public void LocalDataSavedIsLoadedAgain()
        {
            // Mono takes the user's data folder from XDG_DATA_HOME, so the real settings stay untouched.
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            // The old value is kept, and it may be null, so the finally block can restore it for
            // later tests in the same process.
            var oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                // Every property set here is compared after loading. KnownServers is filled after
                // construction, so a new LocalData must already hold a list.
                var saved = new LocalData { WorkingFolder = "work", LastServer = "server:5000", LastLoginId = "ann", LastSessionId = Guid.NewGuid(), MainWindowWidth = 800 };
                saved.KnownServers.Add("server:5000");
                Assert.True(saved.Save());

                // A fresh instance shows that the values come from what Save wrote and not from
                // the saved object.
                var loaded = new LocalData();
                Assert.True(loaded.Load());
                Assert.Equal("work", loaded.WorkingFolder);
                Assert.Equal("server:5000", loaded.LastServer);
                Assert.Equal("ann", loaded.LastLoginId);
                Assert.Equal(saved.LastSessionId, loaded.LastSessionId);
                Assert.Equal(800, loaded.MainWindowWidth);
                Assert.Equal(new List<string> { "server:5000" }, loaded.KnownServers);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void FolderMonitorQueuesNewFileButNotIgnoredOne()
        {
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            var queue = new FileEvents();
            var monitor = new FolderMonitor();
            try
            {
                // With ".tmp" in the list passed last, the test expects scan.tmp never to reach
                // the queue.
                monitor.Start(folder, true, queue, new[] { ".tmp" });
                File.WriteAllText(Path.Combine(folder, "scan.tmp"), "x");
                File.WriteAllText(Path.Combine(folder, "letter.txt"), "x");
                // Waits at most 50 × 100 ms, which is 5 seconds, for the first event.
                for (var i = 0; i < 50 && queue.IsEmpty; i++)
                    Thread.Sleep(100);
                // The extra 300 ms lets later events arrive, so a late event for scan.tmp would
                // still show up in the drained list.
                Thread.Sleep(300);

                var paths = new List<string>();
                while (!queue.IsEmpty)
                    paths.Add(queue.Pop().FullPath);
                // List equality also fails on a duplicate event for letter.txt, not only on an
                // event for the ignored file.
                Assert.Equal(new List<string> { Path.Combine(folder, "letter.txt") }, paths);
            }
            finally
            {
                // The monitor is stopped before its folder is deleted.
                monitor.Stop();
                Directory.Delete(folder, true);
            }
        }
    }
}
