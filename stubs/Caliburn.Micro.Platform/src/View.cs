// Stand-in for the WPF platform part of Caliburn.Micro (not served here): attached properties that place the view of a view model and mark generated windows.
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Caliburn.Micro
{
    public static class View
    {
        private static readonly Lazy<bool> inDesignMode = new Lazy<bool>(() => DesignerProperties.GetIsInDesignMode(new DependencyObject()));

        /// <summary>
        /// Setting a view model locates its view, binds it and makes it the element's content.
        /// </summary>
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        /// <summary>
        /// Marks a window the window manager made around a view; the view, not the window, is then
        /// the one bound.
        /// </summary>
        public static readonly DependencyProperty IsGeneratedProperty =
            DependencyProperty.RegisterAttached("IsGenerated", typeof(bool), typeof(View), new PropertyMetadata(false));

        public static bool InDesignMode => inDesignMode.Value;

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        public static bool GetIsGenerated(DependencyObject d) => (bool) d.GetValue(IsGeneratedProperty);

        public static void SetIsGenerated(DependencyObject d, bool value) => d.SetValue(IsGeneratedProperty, value);

        public static object GetFirstNonGeneratedView(object view)
        {
            return view is ContentControl contentControl && GetIsGenerated(contentControl) ? contentControl.Content : view;
        }

        internal static void ExecuteOnLoad(FrameworkElement element, Action<object> handler)
        {
            if (element.IsLoaded)
            {
                handler(element);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (sender, e) =>
            {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        internal static void ExecuteOnLayoutUpdated(FrameworkElement element, Action<object> handler)
        {
            EventHandler updated = null;
            updated = (sender, e) =>
            {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        private static void OnModelChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue) return;
            if (e.NewValue == null)
            {
                SetContent(target, null);
                return;
            }
            var view = ViewLocator.LocateForModel(e.NewValue, null);
            ViewModelBinder.Bind(e.NewValue, view, null);
            SetContent(target, view);
        }

        /// <summary>
        /// A view still shown elsewhere (a cached one) is taken out of its old host first.
        /// </summary>
        private static void SetContent(DependencyObject target, object view)
        {
            if (view is FrameworkElement element && element.Parent is ContentControl oldHost && oldHost != target)
            {
                oldHost.Content = null;
            }
            if (target is ContentControl host)
            {
                host.Content = view;
                return;
            }
            var contentProperty = target.GetType().GetCustomAttributes(typeof(ContentPropertyAttribute), true)
                .OfType<ContentPropertyAttribute>().FirstOrDefault()?.Name;
            if (contentProperty != null) target.GetType().GetProperty(contentProperty)?.SetValue(target, view);
        }
    }
}
