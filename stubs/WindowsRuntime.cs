// Stand-in for the phone system's types (Windows Runtime) that the background task and its host
// call: background tasks, string resources read from .resw files, and an in-memory calendar.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Foundation.Collections;

namespace Windows.Foundation.Collections
{
    /// <summary>
    /// Named values handed to a background task
    /// </summary>
    public sealed class ValueSet : Dictionary<string, object>
    {
    }
}

namespace Windows.ApplicationModel.Background
{
    /// <summary>
    /// Work that the system starts in the background
    /// </summary>
    public interface IBackgroundTask
    {
        void Run(IBackgroundTaskInstance taskInstance);
    }

    /// <summary>
    /// One run of a background task
    /// </summary>
    public interface IBackgroundTaskInstance
    {
        object TriggerDetails { get; }

        uint Progress { get; set; }

        event BackgroundTaskCanceledEventHandler Canceled;

        BackgroundTaskDeferral GetDeferral();
    }

    public delegate void BackgroundTaskCanceledEventHandler(IBackgroundTaskInstance sender, BackgroundTaskCancellationReason reason);

    public enum BackgroundTaskCancellationReason
    {
        Abort,
        Terminating
    }

    /// <summary>
    /// Keeps a task alive until Complete is called; counts the calls
    /// </summary>
    public sealed class BackgroundTaskDeferral
    {
        public int CompleteCount { get; private set; }

        public void Complete()
        {
            this.CompleteCount++;
        }
    }

    /// <summary>
    /// Details of an application trigger: the arguments the app passed
    /// </summary>
    public sealed class ApplicationTriggerDetails
    {
        public ValueSet Arguments { get; } = new ValueSet();
    }

    /// <summary>
    /// The host's side of a task run, created with its trigger details
    /// </summary>
    public sealed class BackgroundTaskInstance : IBackgroundTaskInstance
    {
        private readonly BackgroundTaskDeferral deferral = new BackgroundTaskDeferral();

        public BackgroundTaskInstance(object triggerDetails)
        {
            this.TriggerDetails = triggerDetails;
        }

        public object TriggerDetails { get; }

        public uint Progress { get; set; }

        public event BackgroundTaskCanceledEventHandler Canceled;

        public BackgroundTaskDeferral GetDeferral()
        {
            return this.deferral;
        }

        /// <summary>
        /// Cancels the run as the system would
        /// </summary>
        public void Cancel(BackgroundTaskCancellationReason reason)
        {
            this.Canceled?.Invoke(this, reason);
        }
    }
}

namespace Windows.ApplicationModel.Resources.Core
{
    public sealed class ResourceManager
    {
        public static ResourceManager Current { get; } = new ResourceManager();

        public ResourceMap MainResourceMap { get; } = new ResourceMap();
    }

    public sealed class ResourceMap
    {
        /// <summary>
        /// Resolves "A/B/C" to the entry C of the file A/B.resw under the program's folder;
        /// null when there is none
        /// </summary>
        public ResourceCandidate GetValue(string resource, ResourceContext context)
        {
            var slash = resource.LastIndexOf('/');
            var file = Path.Combine(AppContext.BaseDirectory, resource.Substring(0, slash) + ".resw");
            var value = !File.Exists(file) ? null : XDocument.Load(file).Root.Elements("data")
                .FirstOrDefault(data => (string)data.Attribute("name") == resource.Substring(slash + 1));
            return value == null ? null : new ResourceCandidate((string)value.Element("value"));
        }
    }

    public sealed class ResourceContext
    {
        public static ResourceContext GetForCurrentView()
        {
            return new ResourceContext();
        }
    }

    public sealed class ResourceCandidate
    {
        internal ResourceCandidate(string value)
        {
            this.ValueAsString = value;
        }

        public string ValueAsString { get; }
    }
}

namespace Windows.ApplicationModel.Appointments
{
    public enum AppointmentStoreAccessType
    {
        AppCalendarsReadWrite
    }

    public static class AppointmentManager
    {
        private static readonly AppointmentStore Store = new AppointmentStore();

        /// <summary>
        /// The calendar store, kept in memory and shared by the process
        /// </summary>
        public static Task<AppointmentStore> RequestStoreAsync(AppointmentStoreAccessType options)
        {
            return Task.FromResult(Store);
        }
    }

    public sealed class AppointmentStore
    {
        internal readonly List<AppointmentCalendar> Calendars = new List<AppointmentCalendar>();

        public Task<IReadOnlyList<AppointmentCalendar>> FindAppointmentCalendarsAsync()
        {
            return Task.FromResult<IReadOnlyList<AppointmentCalendar>>(this.Calendars.ToArray());
        }

        /// <summary>
        /// Creates a calendar of the app's own
        /// </summary>
        public Task<AppointmentCalendar> CreateAppointmentCalendarAsync(string name)
        {
            var calendar = new AppointmentCalendar(this, name);
            this.Calendars.Add(calendar);
            return Task.FromResult(calendar);
        }
    }

    public sealed class AppointmentCalendar
    {
        private readonly AppointmentStore store;
        private readonly List<Appointment> appointments = new List<Appointment>();

        internal AppointmentCalendar(AppointmentStore store, string displayName)
        {
            this.store = store;
            this.DisplayName = displayName;
        }

        public string DisplayName { get; }

        public Task DeleteAsync()
        {
            this.store.Calendars.Remove(this);
            return Task.CompletedTask;
        }

        public Task SaveAppointmentAsync(Appointment appointment)
        {
            this.appointments.Add(appointment);
            return Task.CompletedTask;
        }

        public Task<IReadOnlyList<Appointment>> FindAppointmentsAsync(DateTimeOffset rangeStart, TimeSpan rangeLength)
        {
            return Task.FromResult<IReadOnlyList<Appointment>>(this.appointments
                .Where(entry => entry.StartTime >= rangeStart && entry.StartTime < rangeStart + rangeLength).ToArray());
        }
    }

    public sealed class Appointment
    {
        public string Subject { get; set; }

        public string Details { get; set; }

        public DateTimeOffset StartTime { get; set; }

        public bool AllDay { get; set; }
    }
}

namespace Windows.Phone.Networking.Voip
{
}

namespace Windows.Storage
{
}
