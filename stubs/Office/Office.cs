// Stand-in for what Office and the VSTO runtime hand an add-in: the ribbon interfaces (Microsoft.Office.Core) and the
// add-in base classes of the Visual Studio Tools for Office runtime (Microsoft.Office.Tools.*,
// Microsoft.VisualStudio.Tools.Applications.Runtime). Only the members the add-in calls or overrides, and
// IEntryPoint/RequestService, through which the Outlook stand-in runs the add-in's life cycle.
using System;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    public interface IRibbonControl
    {
        string Id { get; }
        object Context { get; }
        string Tag { get; }
    }
}

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order) { }
    }

    /// <summary>How the runtime drives a loaded add-in.</summary>
    public interface IEntryPoint
    {
        void Initialize();
        void FinishInitialization();
        void InitializeDataBindings();
        void OnShutdown();
    }
}

namespace Microsoft.Office.Tools
{
    public interface ICachedDataHost
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public interface IRibbonExtension { }

    public class RibbonFactory { }

    public class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory) { }
        protected T GetRibbonContextCollection<T>(object context) where T : RibbonCollectionBase => this as T;
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    using Microsoft.Office.Core;
    using Microsoft.VisualStudio.Tools.Applications.Runtime;

    public interface IFormRegion { }

    public class Factory { }

    public class FormRegionCollectionBase : List<IFormRegion>
    {
        protected FormRegionCollectionBase(IList<IFormRegion> list) : base(list) { }
    }

    public class OutlookAddInBase : IEntryPoint
    {
        private readonly IServiceProvider serviceProvider;

        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            this.serviceProvider = serviceProvider;
        }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected ICachedDataHost DataHost => null;

        /// <summary>
        /// The cookie is ignored here; the host item is whatever the service provider returns for
        /// the type, where VSTO locates the host item by its cookie.
        /// </summary>
        protected T GetHostItem<T>(Type type, string cookie) => (T)serviceProvider.GetService(type);

        protected void BeginInit() { }
        protected void EndInit() { }

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { }
        protected virtual void InitializeDataBindings() { }
        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);
        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);
        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() => null;
        protected virtual Microsoft.Office.Tools.Ribbon.IRibbonExtension[] CreateRibbonObjects() => null;

        /// <summary>
        /// The window is ignored, and each call builds a new collection of the given type over an
        /// empty list, so no form region is ever found. VSTO returns the regions open in that
        /// window.
        /// </summary>
        public object GetFormRegions(object window, Type type) => Activator.CreateInstance(type, new List<IFormRegion>());

        /// <summary>Office asks for the add-in's ribbon this way.</summary>
        public object RequestService(Guid serviceGuid) =>
            serviceGuid == typeof(IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;

        void IEntryPoint.Initialize() => Initialize();
        void IEntryPoint.FinishInitialization() => FinishInitialization();
        void IEntryPoint.InitializeDataBindings() => InitializeDataBindings();
        void IEntryPoint.OnShutdown() => OnShutdown();
    }
}
