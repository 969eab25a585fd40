/*
 * Drives the birthday sync task end to end through its trigger, the shared in-memory calendar
 * store and a friends file named by FRIENDS_FILE. Run writes the JSON, points the variable at it,
 * passes an optional subject as a trigger argument and runs the task; EntriesAsync then reads back
 * what the calendar holds. Because the store and the environment variable live for the whole
 * process, each test sees what earlier runs left, and the assertions rely on every run replacing
 * the calendar.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BackgroundTasks;
using Facebook.SocialIntegration;
using Windows.ApplicationModel.Appointments;
using Windows.ApplicationModel.Background;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The task shares the process's calendar and environment, so its tests stay in this class.
    /// </summary>
    public class BackgroundSyncTaskTests
    {
        private static BackgroundTaskInstance Run(BackgroundSyncTask task, string friendsJson, string subject = null)
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            // A null friendsJson leaves the unique path unwritten, so reading the friends fails
            // with FileNotFoundException.
            if (friendsJson != null)
                File.WriteAllText(file, friendsJson);
            Environment.SetEnvironmentVariable("FRIENDS_FILE", file);
            var details = new ApplicationTriggerDetails();
            if (subject != null)
                details.Arguments["CalendarBirthdaySubject"] = subject;
            // Progress starts at 50 so a test can see the task reset it.
            var instance = new BackgroundTaskInstance(details) { Progress = 50 };
            task.Run(instance);
            File.Delete(file);
            return instance;
        }

        private static async Task<Appointment[]> EntriesAsync()
        {
            var store = await AppointmentManager.RequestStoreAsync(AppointmentStoreAccessType.AppCalendarsReadWrite);
            // Exactly one calendar is expected because each sync deletes the calendar of the same
            // name before creating its own. The 3000-day window, about 8.2 years, reaches a 29
            // February birthday that waits for the next leap year.
            var calendar = Assert.Single(await store.FindAppointmentCalendarsAsync());
            return (await calendar.FindAppointmentsAsync(DateTime.Today, TimeSpan.FromDays(3000)))
                .OrderBy(entry => entry.StartTime).ToArray();
        }

        [Fact]
        public async Task RunWritesEachNextBirthdayOnce()
        {
            var tomorrow = DateTime.Today.AddDays(1);
            var yesterday = DateTime.Today.AddDays(-1);
            // Ann's birthday is tomorrow and keeps its year; Bob's was yesterday with the year
            // hidden, so it moves to next year; Cid has no birthday and gets no entry.
            var json = "{\"data\":[{\"name\":\"Ann\",\"birthday\":\"" + tomorrow.ToString("MM/dd") + "/1990\"},"
                + "{\"name\":\"Bob\",\"birthday\":\"" + yesterday.ToString("MM/dd") + "\"},{\"name\":\"Cid\"}]}";
            var task = new BackgroundSyncTask();

            var instance = Run(task, json, "{0} turns a year older");
            // A second task over the same data must replace the calendar, so two entries remain
            // rather than four.
            Run(new BackgroundSyncTask(), json, "{0} turns a year older");

            var entries = await EntriesAsync();
            Assert.Equal(new[] { tomorrow, yesterday.AddYears(1) }, entries.Select(entry => entry.StartTime.Date));
            Assert.All(entries, entry => Assert.True(entry.AllDay));
            Assert.Equal("Ann turns a year older", entries[0].Subject);
            Assert.Equal("Wish Bob a happy birthday!", entries[1].Details);
            Assert.Equal(0u, instance.Progress);
            Assert.Equal(1, task.Deferral.CompleteCount);
        }

        [Fact]
        public void CancelCompletesTheDeferralAgain()
        {
            var task = new BackgroundSyncTask();
            var instance = Run(task, "{\"data\":[]}");

            instance.Cancel(BackgroundTaskCancellationReason.Abort);

            // The run already completed the deferral once, so cancelling makes the count 2.
            Assert.Equal(2, task.Deferral.CompleteCount);
        }

        [Fact]
        public async Task FailedSyncCompletesAndLeavesTheCalendar()
        {
            var store = await AppointmentManager.RequestStoreAsync(AppointmentStoreAccessType.AppCalendarsReadWrite);
            var calendars = await store.FindAppointmentCalendarsAsync();
            var task = new BackgroundSyncTask();

            Run(task, null);

            // The failure happens while reading the friends, before any calendar is touched, so
            // the same calendar instances remain. FRIENDS_FILE still names the missing file, so
            // the manager rethrows when asked to.
            Assert.Equal(1, task.Deferral.CompleteCount);
            Assert.Equal(calendars, await store.FindAppointmentCalendarsAsync());
            await Assert.ThrowsAsync<FileNotFoundException>(() => SyncManager.SyncAsync(true, throwOnError: true));
        }

        [Fact]
        public async Task LeapDayBirthdayWaitsForALeapYear()
        {
            Run(new BackgroundSyncTask(), "{\"data\":[{\"name\":\"Dee\",\"birthday\":\"02/29\"}]}");

            var date = Assert.Single(await EntriesAsync()).StartTime.Date;
            Assert.True(date.Month == 2 && date.Day == 29 && date >= DateTime.Today && date.Year < DateTime.Today.Year + 8);
        }

        [Fact]
        public void ReswHelperReadsNamedStringOrDefault()
        {
            // The helper is expected to find its strings in this file under the program's folder;
            // an unknown name yields the given fallback.
            var folder = Path.Combine(AppContext.BaseDirectory, "Facebook.Modern.Localization");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "StringLibrary.resw"),
                "<root><data name=\"Greeting\" xml:space=\"preserve\"><value>Hello</value></data></root>");

            Assert.Equal("Hello", ReswHelper.TryGetValue("Greeting", "none"));
            Assert.Equal("none", ReswHelper.TryGetValue("Missing", "none"));
        }
    }
}
