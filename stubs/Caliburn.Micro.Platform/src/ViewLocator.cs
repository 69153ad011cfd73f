// Stand-in for the WPF platform part of Caliburn.Micro (not served here): finds and creates the view of a view model by naming rules.
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class ViewLocator
    {
        private const string DefaultViewSuffix = "View";
        private const string ViewModelSuffix = "ViewModel";
        private const string NameRegex = @"[A-Za-z_]\w*";
        private const string NamespaceRegex = @"([A-Za-z_]\w*\.)*";

        public static readonly NameTransformer NameTransformer = new NameTransformer();

        /// <summary>
        /// Default rules: Ns.FooViewModel gives Ns.FooView, and Ns.ViewModels.Sub.FooViewModel
        /// gives Ns.Views.Sub.FooView.
        /// </summary>
        static ViewLocator()
        {
            AddNamespaceMapping(string.Empty, string.Empty);
            AddTypeMapping("(?<nsbefore>" + NamespaceRegex + ")(?<subns>ViewModels\\.)(?<nsafter>" + NamespaceRegex + ")",
                new[] { "${nsbefore}Views.${nsafter}" }, DefaultViewSuffix);
        }

        /// <summary>
        /// View models in nsSource ("*" for any namespace part; empty for "the model's own namespace") get their view in
        /// nsTarget, named base name + viewSuffix.
        /// </summary>
        public static void AddNamespaceMapping(string nsSource, string nsTarget, string viewSuffix = DefaultViewSuffix)
        {
            var encoded = (nsSource + ".").Replace(".", @"\.").Replace(@"*\.", NamespaceRegex);
            if (!string.IsNullOrEmpty(nsSource)) encoded = "^" + encoded;
            AddTypeMapping("(?<origns>" + encoded + ")", new[] { nsTarget + "." }, viewSuffix);
        }

        private static void AddTypeMapping(string nsSourceReplaceRegex, string[] nsTargetsRegex, string viewSuffix)
        {
            NameTransformer.AddRule(nsSourceReplaceRegex + "(?<basename>" + NameRegex + ")(?<suffix>" + ViewModelSuffix + ")$",
                nsTargetsRegex.Select(t => t + "${basename}" + viewSuffix).ToArray());
        }

        /// <summary>
        /// The view type of the model type (or of one of its interfaces).
        /// </summary>
        public static Type LocateTypeForModelType(Type modelType)
        {
            var name = modelType.FullName ?? modelType.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0) name = name.Substring(0, tick);
            var viewType = AssemblySource.FindTypeByNames(NameTransformer.Transform(name));
            if (viewType != null) return viewType;
            return modelType.GetInterfaces().Select(LocateTypeForModelType).FirstOrDefault(t => t != null);
        }

        public static UIElement LocateForModelType(Type modelType)
        {
            var viewType = LocateTypeForModelType(modelType);
            return viewType == null
                ? new TextBlock { Text = "Cannot find view for " + modelType + "." }
                : GetOrCreateViewType(viewType);
        }

        /// <summary>
        /// The view the model already has, unless that is a window (a window is made anew), else a
        /// new one of its view type.
        /// </summary>
        public static UIElement LocateForModel(object model, object context)
        {
            if ((model as IViewAware)?.GetView(context) is UIElement view && !(view is Window))
            {
                return view;
            }
            return LocateForModelType(model.GetType());
        }

        /// <summary>
        /// A registered instance of the view type, else a new one; its InitializeComponent is run.
        /// </summary>
        public static UIElement GetOrCreateViewType(Type viewType)
        {
            var view = IoC.GetAllInstances(viewType).FirstOrDefault() as UIElement;
            if (view == null)
            {
                if (viewType.IsInterface || viewType.IsAbstract || !typeof(UIElement).IsAssignableFrom(viewType))
                {
                    return new TextBlock { Text = "Cannot create " + viewType.FullName + "." };
                }
                view = (UIElement) Activator.CreateInstance(viewType);
            }
            viewType.GetMethod("InitializeComponent", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null)?.Invoke(view, null);
            return view;
        }
    }
}
