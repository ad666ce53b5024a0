/*
 * Binds dependency properties to an IObservable that is exposed as a named property of the
 * control's DataContext. ProvideValue records each target property in a list kept in the control's
 * Tag and in this instance's own set, hooks Loaded and Unloaded, and returns the property type's
 * default. On Loaded, each recorded property that this instance provided gets a subscription that
 * follows DataContext changes. Each emitted value passes through Converter, ConvertInternal and,
 * for TextBlock, StringFormat before SetValue. Subscriptions are grouped per control and released
 * on Unloaded or on application exit, and errors are written to the console.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using UtilsCommon;
using UtilsDisposables;

namespace UtilsWpf
{
    internal static class ExceptionEx
    {
        /// <summary>
        /// Writes the optional message and then the exception to the console, and returns the same
        /// exception so the call can be used inline.
        /// </summary>
        public static Exception LogError(this Exception err, string message = null)
        {
            if (message != null)
                Console.WriteLine(message);
            Console.WriteLine(err);
            return err;
        }
    }

    [ContentProperty("Contexts")]
    public class BindObservableExtension : MarkupExtension
    {
        /// <summary>
        /// Positional path from the constructor; when set, it takes precedence over Path in
        /// OnUpdate.
        /// </summary>
        private readonly string _path;

        [DefaultValue(null)]
        [ConstructorArgument("StringFormat")]
        public string StringFormat { get; set; }

        [DefaultValue(null)]
        [ConstructorArgument("MultiConverter")]
        public IMultiValueConverter MultiConverter { get; set; }

        [DefaultValue(null)]
        [ConstructorArgument("Converter")]
        public IValueConverter Converter { get; set; }

        [DefaultValue(null)]
        [ConstructorArgument("ConverterParameter")]
        public object ConverterParameter { get; set; }

        [DefaultValue(null)]
        [ConstructorArgument("Source")]
        public object Source { get; set; }

        [DefaultValue(null)]
        [ConstructorArgument("RelativeSource")]
        public RelativeSource RelativeSource { get; set; }

        [DefaultValue(null)]
        [ConstructorArgument("ElementName")]
        public string ElementName { get; set; }

        [DefaultValue(BindingMode.Default)]
        [ConstructorArgument("Mode")]
        public BindingMode Mode { get; set; }

        /// <summary>
        /// Used only when no positional path was given; its Path string is read as a single
        /// property name on the DataContext.
        /// </summary>
        [DefaultValue(null)]
        [ConstructorArgument("Path")]
        public PropertyPath Path { get; set; }

        public BindObservableExtension(string path)
        {
            _path = path;
        }

        public BindObservableExtension()
        {
        }

        /// <summary>
        /// Holds one CompositeTrack per loaded control with all of that control's subscriptions; an
        /// entry is removed on Unloaded, and all entries are cleared on application exit.
        /// </summary>
        private readonly Dictionary<FrameworkElement, CompositeTrack> _disposables = new Dictionary<FrameworkElement, CompositeTrack>();

        /// <summary>
        /// The properties this extension instance was provided for.
        /// </summary>
        private readonly HashSet<DependencyProperty> _ownProperties = new HashSet<DependencyProperty>();

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ReleaseLocal(sender);
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            ReleaseCommon();
        }
        private void ReleaseCommon()
        {
            _disposables.ForEach(i => i.Value.Dispose(e => e.LogError()), e => e.LogError());
            _disposables.Clear();
        }
        private void ReleaseLocal(object sender)
        {
            // Senders that are not FrameworkElements, or that never loaded with this instance, are
            // ignored.
            if (!(sender is FrameworkElement frameworkElement))
                return;
            if (!_disposables.ContainsKey(frameworkElement))
                return;

            _disposables[frameworkElement].Dispose(e => e.LogError());
            _disposables.Remove(frameworkElement);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var control = sender as FrameworkElement;
            if (control == null)
                return;
            // The Tag carries the list built by ProvideValue; if something else replaced the Tag,
            // the control gets no subscriptions.
            var props = control.Tag as IReadOnlyList<DependencyProperty>;
            if (props == null)
                return;

            Application.Current.Exit += Current_Exit;

            var disp = new CompositeTrack();
            _disposables[control] = disp;
            // The Tag list can hold properties from other extension instances on the same control,
            // so only the properties that this instance provided are started.
            props
                .Where(p => _ownProperties.Contains(p))
                .Select(p => new TargetContext(control, p))
                .ToList()
                .ForEach(ctx => Start(ctx, disp));
        }

        private class TargetContext
        {
            public FrameworkElement Control { get; }
            public DependencyProperty Property { get; }
            public TargetContext(FrameworkElement control, DependencyProperty property)
            {
                Control = control;
                Property = property;
            }
        }

        private void Start(TargetContext ctx, CompositeTrack disp)
        {
            // The SerialTrack holds only the subscription for the current DataContext, so a change
            // of context disposes the old inner subscription.
            var contextDisposable = disp.AddNew(new SerialTrack());
            ctx.Control.ObserveDataContextChanged()
                .Select(it => it.NewValue, e => e.LogError())
                .StartWith(ctx.Control.DataContext)
                .Subscribe(it =>
                {
                    // Clearing first disposes the previous observable's subscription, even when
                    // the new context is null.
                    contextDisposable.Disposable = null;
                    if (it != null)
                        contextDisposable.Disposable = OnUpdate(it, ctx);
                }, err => err.LogError(), disp);
        }

        private IDisposable OnUpdate(object it, TargetContext ctx)
        {
            // The path is looked up as a single public property on the context's runtime type; a
            // dotted path such as "A.B" finds no property and results in an empty disposable.
            var path = _path ?? Path?.Path;
            object value = null;
            string ntype = "";
            if (path == null)
                return System.Reactive.Disposables.Disposable.Empty;
            try
            {
                var type = it.GetType();
                ntype = type.Name + ".";
                value = type.GetProperty(path)?.GetValue(it);
                if (value != null)
                    return Subscribe((dynamic)value, ctx);
            }
            catch (Exception error)
            {
                error.LogError($"property name: {ntype}{path} value: {value ?? "Null"}");
            }

            return System.Reactive.Disposables.Disposable.Empty;
        }

        private IDisposable Subscribe<T>(IObservable<T> observable, TargetContext ctx)
        {
            string ctrlFullName;
            string viewModelType;
            try
            {
                ctrlFullName = ctx.Control.GetType().FullName;
                viewModelType = ctx.Control.DataContext?.GetType().FullName ?? "";
                return observable?.Subscribe(v =>
                {
                    try
                    {
                        // The converter's targetType is the emitted value's type, or object when
                        // the value is null, and a null conversion result falls back to the raw
                        // value.
                        var val = Converter?.Convert(v, v?.GetType() ?? typeof(object), ConverterParameter, System.Globalization.CultureInfo.CurrentCulture)
                                  ?? v;
                        // Coerces the value to the property's type through ConverterEx.To<T>.
                        var value = ConvertInternal(val, ctx.Property.PropertyType);
                           // StringFormat applies only to TextBlock targets and is applied after
                           // conversion; for example, "Total: {0}" with the converted value "5"
                           // sets "Total: 5".
                           if (ctx.Control is TextBlock && !string.IsNullOrWhiteSpace(StringFormat))
                            {
                                var text = string.Format(StringFormat, value);
                                ctx.Control.SetValue(ctx.Property, text);
                          }
                          else
                           {
                                try
                                {
                                    ctx.Control.SetValue(ctx.Property, value);
                                }
                                catch (Exception e1)
                                {
                                    // The control and view model type names identify which binding
                                    // failed.
                                    e1.LogError("Full type name: " + ctrlFullName + " " + Environment.NewLine + Environment.NewLine + "View model: " + viewModelType);
                                }
                            }
                       
                    }
                    catch (Exception e)
                    {
                        e.LogError();
                    }
                });
            }
            catch (Exception e)
            {
                e.LogError();
            }
            // Reached only when setting up the subscription threw.
            return System.Reactive.Disposables.Disposable.Empty;
        }

        public override object ProvideValue(IServiceProvider provider)
        {
            var target = (IProvideValueTarget)provider.GetService(typeof(IProvideValueTarget));
            // Inside templates and styles the target is a SharedDp placeholder; returning the
            // extension itself defers evaluation until the template is applied to a real element.
            if (target.TargetObject.GetType().FullName == "System.Windows.SharedDp")
            {
                return this;
            }
            var ctrl = target.TargetObject as FrameworkElement;
            if (ctrl != null)
            {
                var dp = target.TargetProperty as DependencyProperty;
                if (dp != null)
                {
                    // Several uses on one control share one list in the Tag; any Tag value that is
                    // not such a list is replaced.
                    var props = (ctrl.Tag as List<DependencyProperty>) ?? new List<DependencyProperty>();
                    props.Add(dp);
                    _ownProperties.Add(dp);

                    ctrl.Tag = props;
                    ctrl.Loaded += OnLoaded;
                    ctrl.Unloaded += OnUnloaded;

                    // The property holds default(T) for its type until the observable first emits.
                    return GetDefault(dp.PropertyType);
                }
            }

            return null;
        }

        private object ConvertInternal(object obj, Type to)
        {
            // GetMethod by name expects exactly one public method named To on ConverterEx, and
            // overloads would make it throw AmbiguousMatchException; the generic method is static
            // and is invoked with a null target.
            var methodInfo = typeof(ConverterEx).GetMethod("To");
            if (methodInfo == null)
                return null;
            var generic = methodInfo.MakeGenericMethod(to);
            return generic.Invoke(null, new[] { obj });
        }
        private object GetDefault(Type from)
        {
            // Same lookup as ConvertInternal, for a parameterless generic GetDefault<T>.
            var methodInfo = typeof(ConverterEx).GetMethod("GetDefault");
            if (methodInfo == null)
                return null;
            var generic = methodInfo.MakeGenericMethod(from);
            return generic.Invoke(null, new object[0]);
        }
    }
}
