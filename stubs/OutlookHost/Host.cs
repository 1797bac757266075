// Stand-in for Outlook, which can't run here: loads the add-in as Outlook and the VSTO runtime do (the class marked
// [StartupObject], its life cycle, its ribbon XML and callbacks), plays Outlook's part with the object model of
// stubs/Office, and runs typed commands, one a line, on its UI thread. The add-in's own windows are real windows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools.Outlook;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using Exception = System.Exception;
using OutlookApplication = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookHost
{
    /// <summary>
    /// Reads the ribbon XML the add-in returns for the explorer and the appointment inspector into
    /// one flat list of buttons, each tagged explorer, inspector or menu. Attributes named getX are
    /// resolved by calling that method on the ribbon object by reflection. Their results are cached
    /// in shown, keyed by place, attribute, element id and control id, until Invalidate,
    /// InvalidateControl or a change of open inspector clears them. Every call into the add-in or
    /// the Outlook objects must run on the one STA thread behind marshal. Execute does not switch
    /// threads itself, so other threads reach it through Post or Run once Start has returned.
    /// </summary>
    public class Host : IRibbonUI, IServiceProvider
    {
        private class RibbonControl : IRibbonControl
        {
            public string Id { get; set; }
            public object Context { get; set; }
            public string Tag { get; set; }
            public XElement Element;
            public string Where;
        }

        private readonly List<RibbonControl> controls = new List<RibbonControl>();
        private readonly Dictionary<string, string> shown = new Dictionary<string, string>();
        private readonly HashSet<string> images = new HashSet<string>();
        private static Control marshal;
        private IEntryPoint addIn;
        private object ribbon;
        private Inspector readFor;
        private bool quit;

        public OutlookApplication App { get; private set; }
        public TextWriter Out { get; set; } = TextWriter.Synchronized(Console.Out);
        public bool Exited { get; private set; }
        public event Action Closed;

        /// <summary>
        /// Loads the add-in in a new Outlook and returns once it is loaded. All of them share one UI thread, as Mono's
        /// Windows Forms synchronization context serves only the first thread it was made on.
        /// </summary>
        public static Host Start(string user, string addInPath)
        {
            lock (typeof(Host))
            {
                if (marshal == null)
                {
                    var ready = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        marshal = new Control();
                        marshal.CreateControl();
                        ready.Set();
                        System.Windows.Forms.Application.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    ready.Wait();
                }
            }
            var host = new Host();
            host.Run(() =>
            {
                host.App = new OutlookApplication(user);
                host.App.QuitRequested += host.Quit;
                host.App.RequestSent += r => host.Out.WriteLine($"sent: {Describe(r)}");
                host.Load(addInPath);
                return host;
            });
            return host;
        }

        private static string Describe(MeetingItem request)
        {
            var item = request.GetAssociatedAppointment(false);
            var to = string.Join(", ", item.Recipients.Cast<Recipient>().Select(r => r.Address));
            return $"{(request.Class == OlObjectClass.olMeetingCancellation ? "cancellation" : "meeting request")} \"{item.Subject}\" to {(to.Length > 0 ? to : "(nobody)")}";
        }

        private void Load(string path)
        {
            var assembly = Assembly.LoadFrom(path);
            var type = assembly.GetTypes().First(t => t.GetCustomAttributes(typeof(StartupObjectAttribute), false).Length > 0);
            addIn = (IEntryPoint)Activator.CreateInstance(type, new Factory(), this);
            addIn.Initialize();
            ribbon = ((OutlookAddInBase)addIn).RequestService(typeof(IRibbonExtensibility).GUID);
            foreach (var id in new[] { "Microsoft.Outlook.Explorer", "Microsoft.Outlook.Appointment" })
            {
                var xml = XDocument.Parse(((IRibbonExtensibility)ribbon).GetCustomUI(id));
                var where = id.EndsWith("Explorer") ? "explorer" : "inspector";
                foreach (var button in xml.Descendants().Where(e => e.Name.LocalName == "button"))
                {
                    var menu = button.Ancestors().Any(a => a.Name.LocalName == "contextMenu");
                    controls.Add(new RibbonControl { Id = (string)button.Attribute("id"), Element = button, Where = menu ? "menu" : where });
                }
                var onLoad = (string)xml.Root.Attribute("onLoad");
                if (onLoad != null) Call(onLoad, this);
                var loadImage = (string)xml.Root.Attribute("loadImage");
                foreach (var image in xml.Descendants().Select(e => (string)e.Attribute("image")).Where(i => i != null && images.Add(i)))
                {
                    try { Call(loadImage, image); }
                    catch (Exception ex) { Out.WriteLine($"image {image}: not shown, this machine can't convert it ({ex.GetBaseException().GetType().Name})"); }
                }
            }
            addIn.FinishInitialization();
            addIn.InitializeDataBindings();
            Out.WriteLine($"Outlook stand-in: {type.FullName} loaded for {App.Session.CurrentUser.AddressEntry.GetExchangeUser().PrimarySmtpAddress}; type help for commands.");
        }

        object IServiceProvider.GetService(Type serviceType) => serviceType == typeof(OutlookApplication) ? App : null;

        public void Invalidate() => shown.Clear();

        public void InvalidateControl(string id)
        {
            foreach (var key in shown.Keys.Where(k => k.EndsWith(":" + id)).ToList()) shown.Remove(key);
        }

        private object Call(string callback, params object[] args)
        {
            var method = ribbon.GetType().GetMethod(callback) ?? throw new MissingMethodException(ribbon.GetType().Name, callback);
            // An exception thrown by a callback reaches the command's caller, and Execute prints
            // it as an error line. Office instead ignores callback exceptions unless showing
            // add-in user interface errors is turned on.
            try { return method.Invoke(ribbon, args); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        private string Get(RibbonControl control, XElement element, string name, string fallback)
        {
            var fixedValue = (string)element.Attribute(name);
            var callback = (string)element.Attribute("get" + char.ToUpper(name[0]) + name.Substring(1));
            if (callback == null) return fixedValue ?? fallback;
            // A getVisible on the enclosing group is called with the button's control, whose Id is
            // the button's id. Office passes the group's own control, whose Id is the group's id.
            // Because the key holds both ids, each button caches the group's result separately.
            var key = $"{control.Where}:{name}:{element.Attribute("id")?.Value}:{control.Id}";
            if (!shown.TryGetValue(key, out var value)) shown[key] = value = Convert.ToString(Call(callback, control), CultureInfo.InvariantCulture);
            return value;
        }

        private string Show(RibbonControl control)
        {
            var group = control.Element.Parent;
            var visible = bool.Parse(Get(control, group, "visible", "True")) && bool.Parse(Get(control, control.Element, "visible", "True"));
            var enabled = bool.Parse(Get(control, control.Element, "enabled", "True"));
            return $"  {control.Id,-22} \"{Get(control, control.Element, "label", "")}\" {(visible ? "visible" : "hidden")}, {(enabled ? "enabled" : "disabled")}";
        }

        private RibbonControl Control(string id)
        {
            var control = controls.FirstOrDefault(c => c.Id == id) ?? throw new ArgumentException($"no control {id}");
            control.Context = control.Where == "inspector" ? (object)App.Inspector ?? throw new ArgumentException("no item is open") : App.ActiveExplorer();
            return control;
        }

        private MAPIFolder Folder => App.ActiveExplorer().CurrentFolder;

        private AppointmentItem Item(string n) =>
            int.TryParse(n, out var i) && i >= 1 && i <= Folder.Items.Count ? Folder.Items[i] : throw new ArgumentException($"no item {n} in {Folder.Name}");

        private static DateTime Time(string text) => DateTime.Parse(text.Trim(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

        private static string Props(AppointmentItem item) =>
            string.Join(", ", item.UserProperties.All.Select(p => $"{p.Key}={p.Value}"));

        /// <summary>Runs a command on the UI thread without waiting for it; what it prints goes to Out.</summary>
        public void Post(string line) => Begin(() => Out.WriteLine(Execute(line)));

        /// <summary>Runs code on the UI thread without waiting for it.</summary>
        public void Begin(Action code) => marshal.BeginInvoke(code);

        /// <summary>Runs code on the UI thread and waits for it.</summary>
        public T Run<T>(Func<T> code)
        {
            try { return (T)marshal.Invoke(code); }
            catch (TargetInvocationException ex) { throw ex.InnerException; }
        }

        public string Execute(string line)
        {
            var words = line.Trim().Split(new[] { ' ' }, 2);
            var rest = words.Length > 1 ? words[1].Trim() : "";
            var parts = rest.Split('|').Select(p => p.Trim()).ToArray();
            try
            {
                switch (words[0].ToLowerInvariant())
                {
                    case "": return "";
                    case "help":
                        return string.Join(Environment.NewLine,
                            "ribbon                              the ribbon's controls: label, visible, enabled",
                            "click ID                            a ribbon control's action (menu ID: the calendar's context menu)",
                            "new SUBJECT | START | END | a@x, b@y a new appointment in the current calendar, opened",
                            "open N | close | items | show [N]   open item N; close it; list the calendar; item N (or the open one) whole",
                            "invite N | body N TEXT              item N becomes a received invitation; set its body",
                            "send N | cancel N                   send item N's meeting request or its cancellation",
                            "select START | END                  the calendar view's selected time range",
                            "calendar own | calendar shared OWNER@x.example",
                            "quit");
                    case "ribbon":
                        if (readFor != App.Inspector) { foreach (var k in shown.Keys.Where(k => k.StartsWith("inspector")).ToList()) shown.Remove(k); readFor = App.Inspector; }
                        var lines = new List<string> { "explorer:" };
                        lines.AddRange(controls.Where(c => c.Where != "inspector").Select(c => { c.Context = App.ActiveExplorer(); return Show(c); }));
                        if (App.Inspector != null)
                        {
                            lines.Add($"inspector: \"{((AppointmentItem)App.Inspector.CurrentItem).Subject}\" in {((AppointmentItem)App.Inspector.CurrentItem).Parent.Name}");
                            lines.AddRange(controls.Where(c => c.Where == "inspector").Select(c => { c.Context = App.Inspector; return Show(c); }));
                        }
                        return string.Join(Environment.NewLine, lines);
                    case "click":
                    case "menu":
                        var clicked = Control(rest);
                        Call((string)clicked.Element.Attribute("onAction"), clicked);
                        return $"clicked {rest}";
                    case "new":
                        AppointmentItem item = Folder == App.Calendar ? App.CreateItem(OlItemType.olAppointmentItem) : Folder.Items.Add(OlItemType.olAppointmentItem);
                        item.Subject = parts[0];
                        item.Start = Time(parts[1]);
                        item.End = Time(parts[2]);
                        foreach (var a in parts.Length > 3 ? parts[3].Split(',').Select(a => a.Trim()).Where(a => a.Length > 0) : new string[0]) item.Recipients.Add(a);
                        if (item.Recipients.Count > 0) item.MeetingStatus = OlMeetingStatus.olMeeting;
                        item.Save();
                        item.Display(false);
                        return $"item {Folder.Items.Count} opened";
                    case "close":
                        App.Display(null);
                        return "item closed";
                    case "open":
                        Item(rest).Display(false);
                        return $"item {rest} opened";
                    case "items":
                        return string.Join(Environment.NewLine, Folder.Items.Cast<AppointmentItem>().Select((it, i) =>
                            $"{i + 1}. \"{it.Subject}\" {it.Start:yyyy-MM-dd HH:mm} - {it.End:HH:mm} location={it.Location} status={it.MeetingStatus} [{Props(it)}]").DefaultIfEmpty($"{Folder.Name} is empty"));
                    case "show":
                        var s = rest == "" ? (AppointmentItem)App.Inspector?.CurrentItem ?? throw new ArgumentException("no item is open") : Item(rest);
                        return $"subject: {s.Subject}\nstart: {s.Start:yyyy-MM-dd HH:mm}\nend: {s.End:yyyy-MM-dd HH:mm}\nlocation: {s.Location}\nstatus: {s.MeetingStatus}\n" +
                               $"recipients: {string.Join(", ", s.Recipients.Cast<Recipient>().Select(r => r.Address))}\nproperties: {Props(s)}\nbody:\n{s.Body}";
                    case "invite":
                        Item(rest).MeetingStatus = OlMeetingStatus.olMeetingReceived;
                        return $"item {rest} is a received invitation";
                    case "body":
                        var b = rest.Split(new[] { ' ' }, 2);
                        Item(b[0]).Body = b.Length > 1 ? b[1] : "";
                        return $"item {b[0]} body set";
                    case "send":
                    case "cancel":
                        var sent = App.Send(new MeetingItem(Item(rest), words[0] == "send" ? OlObjectClass.olMeetingRequest : OlObjectClass.olMeetingCancellation));
                        return sent ? "" : $"send of item {rest} held by the add-in";
                    case "select":
                        var view = (CalendarView)App.ActiveExplorer().CurrentView;
                        view.SelectedStartTime = Time(parts[0]);
                        view.SelectedEndTime = Time(parts[1]);
                        return $"selected {view.SelectedStartTime:yyyy-MM-dd HH:mm} - {view.SelectedEndTime:HH:mm}";
                    case "calendar":
                        var owner = rest.StartsWith("shared ") ? rest.Substring(7).Trim() : null;
                        App.ActiveExplorer().CurrentFolder = owner == null ? App.Calendar : App.SharedCalendar(owner);
                        return $"current calendar: {Folder.Name}";
                    case "quit":
                        Quit();
                        return "Outlook closed";
                    default:
                        return $"unknown command {words[0]}; type help";
                }
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                return $"error: {ex.Message}";
            }
        }

        private void Quit()
        {
            if (quit) return;
            quit = true;
            App.RaiseQuit();
            addIn.OnShutdown();
            Exited = true;
            Closed?.Invoke();
        }
    }
}
