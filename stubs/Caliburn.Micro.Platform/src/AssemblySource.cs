// Stand-in for the WPF platform part of Caliburn.Micro (not served here): the assemblies views are looked for in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Caliburn.Micro
{
    public static class AssemblySource
    {
        private static Dictionary<string, Type> typesByName;

        public static readonly IObservableCollection<Assembly> Instance = new BindableCollection<Assembly>();

        static AssemblySource()
        {
            Instance.CollectionChanged += (sender, e) => typesByName = null;
        }

        /// <summary>
        /// The first of the full names that is a public type of one of the assemblies, or null.
        /// </summary>
        public static Type FindTypeByNames(IEnumerable<string> names)
        {
            var types = typesByName ?? (typesByName = BuildIndex());
            return names?.Select(name => types.TryGetValue(name, out var type) ? type : null).FirstOrDefault(type => type != null);
        }

        private static Dictionary<string, Type> BuildIndex()
        {
            var index = new Dictionary<string, Type>();
            foreach (var type in Instance.ToList().Distinct().SelectMany(ExportedTypes))
            {
                if (type.FullName != null && !index.ContainsKey(type.FullName)) index.Add(type.FullName, type);
            }
            return index;
        }

        private static IEnumerable<Type> ExportedTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null && t.IsPublic);
            }
        }
    }
}
