// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), which only Outlook on Windows provides.
// It holds only the members the add-in calls, with real state (items, folders, recipients, user properties)
// and Outlook's behaviour where the add-in relies on it: Display opens the inspector, Save files the item,
// Send raises ItemSend and, when not cancelled, hands the request on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }
    public enum OlMeetingStatus { olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5 }
    public enum OlResponseStatus { olResponseNone = 0, olResponseOrganized = 1, olResponseNotResponded = 5 }
    public enum OlUserPropertyType { olText = 1, olNumber = 3 }
    public enum OlViewType { olTableView = 0, olCalendarView = 2 }
    public enum OlObjectClass
    {
        olAppointment = 26, olMeetingRequest = 53, olMeetingCancellation = 54, olMeetingResponseNegative = 55,
        olMeetingResponsePositive = 56, olMeetingResponseTentative = 57, olMeetingForwardNotification = 181
    }

    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void ApplicationEvents_11_QuitEventHandler();

    public interface _Application { void Quit(); }

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        event ApplicationEvents_11_QuitEventHandler Quit;
    }

    public class Application : _Application, ApplicationEvents_11_Event
    {
        private ApplicationEvents_11_QuitEventHandler quit;
        private readonly Explorer explorer;

        public Application(string currentUser)
        {
            Session = new NameSpace(currentUser);
            Calendar = new MAPIFolder("Calendar", currentUser) { Application = this };
            explorer = new Explorer(Calendar);
        }

        /// <summary>
        /// Fixed here, whereas Outlook reports the build that is installed.
        /// </summary>
        public string Version => "16.0.0.0";
        public NameSpace Session { get; }
        public MAPIFolder Calendar { get; }
        public Inspector Inspector { get; private set; }
        /// <summary>Raised for each request that goes out: Send raised ItemSend for it and nobody cancelled.</summary>
        public event Action<MeetingItem> RequestSent;
        public event Action QuitRequested;
        public event ApplicationEvents_11_ItemSendEventHandler ItemSend;

        event ApplicationEvents_11_QuitEventHandler ApplicationEvents_11_Event.Quit { add => quit += value; remove => quit -= value; }

        private readonly Dictionary<string, MAPIFolder> shared = new Dictionary<string, MAPIFolder>();

        public Explorer ActiveExplorer() => explorer;

        /// <summary>Another mailbox's calendar, opened in this Outlook.</summary>
        public MAPIFolder SharedCalendar(string owner)
        {
            if (!shared.TryGetValue(owner, out var folder)) shared[owner] = folder = new MAPIFolder($"Calendar - {owner}", owner) { Application = this };
            return folder;
        }
        /// <summary>
        /// Any type string returns the session here; Outlook accepts only "MAPI".
        /// </summary>
        public NameSpace GetNamespace(string type) => Session;
        /// <summary>
        /// The type is ignored here: even olMailItem gives an AppointmentItem in the Calendar
        /// folder, where Outlook would create a mail item.
        /// </summary>
        public dynamic CreateItem(OlItemType type) => new AppointmentItem(this, Calendar);

        /// <summary>
        /// Quitting through _Application only raises QuitRequested here. Outlook would close and
        /// raise its Quit event, which here comes only from RaiseQuit.
        /// </summary>
        void _Application.Quit() => QuitRequested?.Invoke();

        /// <summary>Raises Application.Quit, as Outlook does when it closes.</summary>
        public void RaiseQuit() => quit?.Invoke();

        public void Display(AppointmentItem item) => Inspector = item == null ? null : new Inspector(item);

        /// <summary>Outlook's send: ItemSend first, then the request goes out unless a handler cancelled it.</summary>
        public bool Send(MeetingItem request)
        {
            var cancel = false;
            ItemSend?.Invoke(request, ref cancel);
            if (!cancel) RequestSent?.Invoke(request);
            return !cancel;
        }
    }

    public class NameSpace
    {
        /// <summary>Outlook's own user has an Exchange mailbox: its address entry holds the mailbox's legacy DN.</summary>
        public NameSpace(string currentUser) => CurrentUser = CreateRecipient(AddressEntry.Mailbox(currentUser));
        public Recipient CurrentUser { get; }
        public Recipient CreateRecipient(string address) => new Recipient(address);
    }

    public class Recipient
    {
        public Recipient(string address)
        {
            Address = address;
            AddressEntry = new AddressEntry(address);
        }
        public string Address { get; }
        public AddressEntry AddressEntry { get; }
    }

    public class AddressEntry
    {
        private static readonly Dictionary<string, string> mailboxes = new Dictionary<string, string>();
        public AddressEntry(string address) => Address = address;
        public string Address { get; }

        /// <summary>The legacy DN of the Exchange mailbox with this SMTP address, as Exchange names it.</summary>
        internal static string Mailbox(string smtp)
        {
            var dn = "/o=ExchangeLabs/ou=Exchange Administrative Group/cn=Recipients/cn=" + smtp.Split('@')[0];
            lock (mailboxes) mailboxes[dn] = smtp;
            return dn;
        }

        /// <summary>Every entry with a mailbox's legacy DN or an SMTP-like address is an Exchange user here; others are not.</summary>
        public ExchangeUser GetExchangeUser()
        {
            string smtp;
            lock (mailboxes) mailboxes.TryGetValue(Address, out smtp);
            var at = Address.LastIndexOf('@');
            if (smtp == null && (at < 1 || Address.IndexOf('/') >= 0)) return null;
            var user = new ExchangeUser();
            // Lower-cased here, whereas Outlook returns the address as the directory stores it.
            user.PrimarySmtpAddress = (smtp ?? Address).ToLowerInvariant();
            return user;
        }
    }

    public class Recipients : IEnumerable
    {
        private readonly List<Recipient> list = new List<Recipient>();
        public int Count => list.Count;
        public Recipient Add(string address)
        {
            var recipient = new Recipient(address);
            list.Add(recipient);
            return recipient;
        }
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }

    public class Items : IEnumerable
    {
        private readonly MAPIFolder folder;
        public readonly List<AppointmentItem> List = new List<AppointmentItem>();
        internal Items(MAPIFolder folder) => this.folder = folder;
        public int Count => List.Count;
        public AppointmentItem this[int index] => List[index - 1];
        /// <summary>
        /// The type argument is ignored and an AppointmentItem always comes back, where Outlook
        /// creates the item type it is asked for.
        /// </summary>
        public dynamic Add(object type) => new AppointmentItem(folder.Application, folder);
        public IEnumerator GetEnumerator() => List.GetEnumerator();
    }

    public class MAPIFolder
    {
        public MAPIFolder(string name, string owner)
        {
            Name = name;
            Items = new Items(this);
            // Exchange's store ids carry the mailbox's legacy DN in UTF-16, as hex.
            var dn = "0000000038A1BB1005E5101AA1BB08002B2A56C20000454D534D44422E444C4C00000000" +
                     "/o=ExchangeLabs/ou=Exchange Administrative Group/cn=Recipients/cn=" + owner;
            StoreID = string.Concat(System.Text.Encoding.Unicode.GetBytes(dn).Select(b => b.ToString("X2"))) + "0000";
        }
        internal Application Application { get; set; }
        public string Name { get; }
        public string StoreID { get; }
        public Items Items { get; }
    }

    public class View
    {
        public OlViewType ViewType { get; protected set; } = OlViewType.olTableView;
    }

    public class CalendarView : View
    {
        public CalendarView()
        {
            ViewType = OlViewType.olCalendarView;
            // The selection is fixed at today 9:00 to 9:30 local time; in Outlook it follows what
            // the user selected in the calendar.
            SelectedStartTime = DateTime.Today.AddHours(9);
            SelectedEndTime = SelectedStartTime.AddMinutes(30);
        }
        public DateTime SelectedStartTime { get; set; }
        public DateTime SelectedEndTime { get; set; }
    }

    public class Explorer
    {
        public Explorer(MAPIFolder folder) => CurrentFolder = folder;
        public MAPIFolder CurrentFolder { get; set; }
        public object CurrentView { get; set; } = new CalendarView();
    }

    public class Inspector
    {
        public Inspector(object item) => CurrentItem = item;
        public object CurrentItem { get; }
    }

    public class AppointmentItem
    {
        private DateTime startUtc = DateTime.UtcNow, endUtc = DateTime.UtcNow.AddMinutes(30);
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();
        internal readonly Application Application;
        internal MAPIFolder Folder;

        public AppointmentItem(Application application, MAPIFolder folder)
        {
            Application = application;
            Folder = folder;
        }

        public string Subject { get; set; }
        public string Location { get; set; }
        public string Body { get; set; }
        public string Mileage { get; set; }
        public OlMeetingStatus MeetingStatus { get; set; } = OlMeetingStatus.olNonMeeting;
        public OlResponseStatus ResponseStatus { get; set; } = OlResponseStatus.olResponseNone;
        public Recipients Recipients { get; } = new Recipients();
        public DateTime StartUTC { get => startUtc; set => startUtc = DateTime.SpecifyKind(value, DateTimeKind.Utc); }
        public DateTime EndUTC { get => endUtc; set => endUtc = DateTime.SpecifyKind(value, DateTimeKind.Utc); }
        public DateTime Start { get => startUtc.ToLocalTime(); set => startUtc = value.ToUniversalTime(); }
        public DateTime End { get => endUtc.ToLocalTime(); set => endUtc = value.ToUniversalTime(); }
        public MAPIFolder Parent => Folder;
        public UserProperties UserProperties => UserPropertyExtensions.Wrap(this);

        public void Save()
        {
            if (!Folder.Items.List.Contains(this)) Folder.Items.List.Add(this);
        }

        /// <summary>
        /// The modal argument is ignored, so Display never blocks here, while Outlook's modal
        /// display waits until the inspector closes.
        /// </summary>
        public void Display(object modal = null) => Application.Display(this);

        public void Send()
        {
            Save();
            Application.Send(new MeetingItem(this, OlObjectClass.olMeetingRequest));
        }
    }

    public class MeetingItem
    {
        private readonly AppointmentItem appointment;
        public MeetingItem(AppointmentItem appointment, OlObjectClass cls)
        {
            this.appointment = appointment;
            Class = cls;
        }
        public OlObjectClass Class { get; }
        /// <summary>
        /// addToCalendar is ignored: the appointment that produced the request comes back whether
        /// or not it was asked for.
        /// </summary>
        public AppointmentItem GetAssociatedAppointment(bool addToCalendar) => appointment;
    }

    // The three types the add-in releases with Marshal.ReleaseComObject: COM objects under Mono (created through
    // libole32.so's CoCreateInstance), so they hold no members; theirs are the extension members below.
    [ComImport, Guid("00063042-0000-0000-C000-000000000046")]
    public class UserProperties { }

    [ComImport, Guid("00063043-0000-0000-C000-000000000046")]
    public class UserProperty { }

    [ComImport, Guid("00067A31-0000-0000-C000-000000000046")]
    public class ExchangeUser { }

    public static class UserPropertyExtensions
    {
        private sealed class PropertyRef
        {
            public AppointmentItem Item;
            public string Name;
        }

        private static readonly ConditionalWeakTable<UserProperties, AppointmentItem> owners = new ConditionalWeakTable<UserProperties, AppointmentItem>();
        private static readonly ConditionalWeakTable<UserProperty, PropertyRef> properties = new ConditionalWeakTable<UserProperty, PropertyRef>();
        private static readonly ConditionalWeakTable<ExchangeUser, string[]> smtp = new ConditionalWeakTable<ExchangeUser, string[]>();

        internal static UserProperties Wrap(AppointmentItem item)
        {
            var wrapper = new UserProperties();
            owners.Add(wrapper, item);
            return wrapper;
        }

        private static UserProperty Wrap(AppointmentItem item, string name)
        {
            var wrapper = new UserProperty();
            properties.Add(wrapper, new PropertyRef { Item = item, Name = name });
            return wrapper;
        }

        private static PropertyRef Ref(UserProperty p) => properties.TryGetValue(p, out var r) ? r : throw new COMException("The property was deleted.");

        extension(UserProperties ps)
        {
            public UserProperty Add(string name, OlUserPropertyType type, object addToFolderFields = null, object displayFormat = null)
            {
                owners.TryGetValue(ps, out var item);
                var key = item.Properties.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase)) ?? name;
                item.Properties[key] = null;
                return Wrap(item, key);
            }

            public UserProperty Find(string name, object custom = null)
            {
                owners.TryGetValue(ps, out var item);
                var key = item.Properties.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase));
                return key == null ? null : Wrap(item, key);
            }

            public IEnumerable<KeyValuePair<string, object>> All => owners.TryGetValue(ps, out var item) ? item.Properties.ToList() : new List<KeyValuePair<string, object>>();
        }

        extension(UserProperty p)
        {
            // Always olText here, whatever type Add was given, where Outlook reports the
            // property's own type.
            public OlUserPropertyType Type => OlUserPropertyType.olText;
            public string Name => Ref(p).Name;

            public dynamic Value
            {
                get { var r = Ref(p); return r.Item.Properties.TryGetValue(r.Name, out var v) ? v : null; }
                set { var r = Ref(p); r.Item.Properties[r.Name] = value; }
            }

            public void Delete()
            {
                var r = Ref(p);
                r.Item.Properties.Remove(r.Name);
                properties.Remove(p);
            }
        }

        extension(ExchangeUser user)
        {
            public string PrimarySmtpAddress
            {
                get => smtp.TryGetValue(user, out var a) ? a[0] : null;
                set { smtp.Remove(user); smtp.Add(user, new[] { value }); }
            }
        }
    }
}
