using System;
using System.Collections.Generic;
using System.Reflection;
using com.ibm.team.foundation.ui.contributionloader;
using com.ibm.team.RTC.NET.diagnostic;

namespace com.ibm.team.foundation.ui.registry
{
    /// <summary>
    /// The context menu contributions by the type of element they apply to. Besides those that
    /// parts add, it holds one instance of each MenuContributionExtension found in the assemblies
    /// that reference this one, loaded or loading.
    /// </summary>
    public class MenuContributionRegistry
    {
        public static readonly MenuContributionRegistry INSTANCE = new MenuContributionRegistry();

        private readonly object sync = new object();
        private readonly List<KeyValuePair<Type, MenuContribution>> contributions = new List<KeyValuePair<Type, MenuContribution>>();
        private readonly HashSet<Assembly> scanned = new HashSet<Assembly>();
        private bool listening;

        private MenuContributionRegistry()
        {
        }

        public void AddContextMenuContribution(Type elementType, MenuContribution contribution)
        {
            lock (sync)
            {
                contributions.Add(new KeyValuePair<Type, MenuContribution>(elementType, contribution));
            }
        }

        /// <summary>
        /// Asks each contribution registered for a type that every selected element has to add its
        /// items to result.
        /// </summary>
        public void CollectContextMenuItemContributions(Selection selection, ICollection<ContributedMenuItem> result)
        {
            LoadExtensions();
            List<KeyValuePair<Type, MenuContribution>> all;
            lock (sync)
            {
                all = new List<KeyValuePair<Type, MenuContribution>>(contributions);
            }
            foreach (KeyValuePair<Type, MenuContribution> entry in all)
            {
                if (!selection.AreAllOfType(entry.Key))
                {
                    continue;
                }
                try
                {
                    entry.Value.CreateMenuItems(selection, result);
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Menu contribution " + entry.Value.GetType() + " failed: " + e);
                }
            }
        }

        /// <summary>
        /// Makes the MenuContributionExtensions of the assemblies loaded so far now (and of those
        /// loaded later as they load), so that the ones that subscribe to events in their
        /// constructor do so before the first context menu is shown.
        /// </summary>
        public void LoadContributions()
        {
            LoadExtensions();
        }

        private void LoadExtensions()
        {
            lock (sync)
            {
                if (!listening)
                {
                    listening = true;
                    AppDomain.CurrentDomain.AssemblyLoad += delegate(object sender, AssemblyLoadEventArgs e) { Scan(e.LoadedAssembly); };
                }
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Scan(assembly);
            }
        }

        private void Scan(Assembly assembly)
        {
            lock (sync)
            {
                if (!scanned.Add(assembly))
                {
                    return;
                }
            }
            bool referencesThis = false;
            foreach (AssemblyName name in assembly.GetReferencedAssemblies())
            {
                referencesThis |= name.Name == typeof(MenuContribution).Assembly.GetName().Name;
            }
            if (!referencesThis)
            {
                return;
            }
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types;
            }
            foreach (Type type in types)
            {
                if (type == null || type.IsAbstract || !typeof(MenuContributionExtension).IsAssignableFrom(type)
                    || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    continue;
                }
                try
                {
                    MenuContributionExtension extension = (MenuContributionExtension)Activator.CreateInstance(type, true);
                    AddContextMenuContribution(extension.ContributedType, extension);
                }
                catch (Exception e)
                {
                    RTCTrace.Msg(System.Diagnostics.TraceLevel.Warning, "Menu contribution " + type + " could not be made: " + e);
                }
            }
        }
    }
}
