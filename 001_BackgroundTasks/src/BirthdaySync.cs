using SocialNetwork;
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Windows.ApplicationModel.Appointments;

namespace Facebook.SocialIntegration.Sync
{
    /// <summary>
    /// Writes the friends' birthdays into a calendar of the app's own
    /// </summary>
    public static class BirthdaySync
    {
        const string CalendarName = "Birthdays";

        /// <summary>
        /// The subject of each entry, {0} being the friend's name
        /// </summary>
        public static string BirthdaySubject { get; set; } = "{0}'s birthday";

        /// <summary>
        /// The details of each entry, {0} being the friend's name
        /// </summary>
        public static string BirthdayDetails { get; set; } = "Wish {0} a happy birthday!";

        /// <summary>
        /// Replaces the calendar's entries with one all-day entry per friend's next birthday
        /// </summary>
        public static async Task SyncAsync()
        {
            var friends = JsonDocument.Parse(await Server.GetFriendsAsync()).RootElement.GetProperty("data");
            var store = await AppointmentManager.RequestStoreAsync(AppointmentStoreAccessType.AppCalendarsReadWrite);
            foreach (var old in await store.FindAppointmentCalendarsAsync())
            {
                if (old.DisplayName == CalendarName)
                    await old.DeleteAsync();
            }
            var calendar = await store.CreateAppointmentCalendarAsync(CalendarName);
            var today = DateTime.Today;

            foreach (var friend in friends.EnumerateArray())
            {
                // "MM/DD/YYYY", or "MM/DD" when the year is hidden
                if (!friend.TryGetProperty("birthday", out var birthday))
                    continue;
                var parts = birthday.GetString().Split('/');
                int month = int.Parse(parts[0]), day = int.Parse(parts[1]);

                // The next birthday, today or later; 29 February waits for a leap year
                var date = DateTime.MinValue;
                for (var year = today.Year; date < today; year++)
                {
                    if (day <= DateTime.DaysInMonth(year, month))
                        date = new DateTime(year, month, day);
                }

                var name = friend.GetProperty("name").GetString();
                await calendar.SaveAppointmentAsync(new Appointment
                {
                    Subject = string.Format(BirthdaySubject, name),
                    Details = string.Format(BirthdayDetails, name),
                    StartTime = date,
                    AllDay = true
                });
            }
        }
    }
}
