#:project ../001_BackgroundTasks/BackgroundTasks.csproj
// Plays the host: turns each key=value argument into a trigger argument, runs the birthday sync
// task and prints the calendar's entries.
using BackgroundTasks;
using Windows.ApplicationModel.Appointments;
using Windows.ApplicationModel.Background;

var details = new ApplicationTriggerDetails();
foreach (var argument in args)
{
    var pair = argument.Split('=', 2);
    details.Arguments[pair[0]] = pair[1];
}
var task = new BackgroundSyncTask();
task.Run(new BackgroundTaskInstance(details));

var store = await AppointmentManager.RequestStoreAsync(AppointmentStoreAccessType.AppCalendarsReadWrite);
foreach (var calendar in await store.FindAppointmentCalendarsAsync())
{
    foreach (var entry in await calendar.FindAppointmentsAsync(DateTime.Today, TimeSpan.FromDays(3000)))
    {
        Console.WriteLine($"{entry.StartTime:yyyy-MM-dd}  {entry.Subject}  {entry.Details}");
    }
}
Console.WriteLine("Deferral completed: " + (task.Deferral.CompleteCount > 0));
