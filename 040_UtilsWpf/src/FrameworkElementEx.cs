/*
 * Extension methods that turn WPF events, dependency-property changes and visual-tree lookups into
 * values that callers can compose with Reactive Extensions. Nearly every method wraps one event in
 * Observable.FromEventPattern. That call attaches a fresh handler on each Subscribe and detaches
 * it when the subscription is disposed, and a Select then drops the sender so only the event
 * arguments flow on. Methods with a forceHandle or forcehandle flag register through AddHandler,
 * so passing true also delivers routed events that an earlier handler already marked Handled;
 * methods without the flag use the plain CLR event. Nothing is attached until Subscribe is called,
 * and values reach observers synchronously, inside the handler, on the thread that raised the
 * event.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace UtilsWpf
{
    /// <summary>
    /// Holds no state, so every call builds an independent observable, and disposing one
    /// subscription never detaches another subscriber's handler on the same control.
    /// </summary>
    public static class FrameworkElementEx
    {
        public static IObservable<T> FromDependencyProperty<T>(this DependencyObject target, DependencyProperty property)
        {
            // Observable.Create runs this body once per subscriber, so two subscribers get two
            // descriptors registrations and each removes only its own on dispose.
            return Observable.Create<T>(observer =>
            {
                // The descriptor is resolved per subscription against the runtime type of target
                // rather than a fixed owner type, and it is reused by both the handler and the
                // teardown below.
                var descriptor = DependencyPropertyDescriptor.FromProperty(property, target.GetType());
                // The handler ignores its arguments and reads the property again from target after
                // the change. The current value is not emitted at subscription, so callers who
                // need it add StartWith. If the stored value is not a T, for example T=int on a
                // double property, the cast throws InvalidCastException inside the change
                // notification.
                EventHandler handler = (o, e) => observer.OnNext((T)descriptor.GetValue(target));
                descriptor.AddValueChanged(target, handler);
                // Until this teardown runs, the handler stays registered on target, so each
                // subscription must be disposed for the registration to be removed.
                return () => descriptor.RemoveValueChanged(target, handler);
            });
        }

        /// <summary>
        /// Returns the nearest visual ancestor of type T, or null when the walk reaches the root
        /// without a match. The element itself is never tested, so calling
        /// FindVisualAncestor&lt;Border&gt;() on a Border returns an enclosing Border, not the
        /// element.
        /// </summary>
        public static T FindVisualAncestor<T>(this DependencyObject dependencyObject) where T : class
        {
            var target = dependencyObject;
            // The do-while takes the first step to the parent before testing. Trace for a Button
            // in a StackPanel in a Window, asking for Window: Button→StackPanel (not a Window,
            // continue)→Window (match, stop).
            do
            {
                target = VisualTreeHelper.GetParent(target);
            }
            while (target != null && !(target is T));
            // When the loop stopped because GetParent returned null, the as-cast yields null
            // rather than throwing.
            return target as T;
        }


        /// <summary>
        /// PasswordChanged 
        /// </summary>
        public static IObservable<RoutedEventArgs> ObservePasswordChanged(this PasswordBox self)
        {
            // The args carry no password text, so subscribers read self.Password when a value
            // arrives.
            return Observable
                .FromEventPattern<RoutedEventHandler,RoutedEventArgs>(
                    h => self.PasswordChanged += h,
                    h => self.PasswordChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<EventArgs> ObserveSourceUpdated(this ItemsControl self)
        {
            // The handler type is EventHandler<DataTransferEventArgs>, but the element type is
            // declared as EventArgs, so subscribers receive DataTransferEventArgs typed as
            // EventArgs and must cast to reach its members. WPF raises SourceUpdated only for
            // bindings with NotifyOnSourceUpdated set.
            return Observable
                .FromEventPattern<EventHandler<DataTransferEventArgs>, EventArgs>(
                    h => self.SourceUpdated += h,
                    h => self.SourceUpdated -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<NotifyCollectionChangedEventArgs> ObserveCollectionChanged(this INotifyCollectionChanged self)
        {
            // Works on any INotifyCollectionChanged, not only UI elements. The args are forwarded
            // as raised, so Action decides which of NewItems and OldItems are filled; on Reset
            // both are null.
            return Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    h => self.CollectionChanged += h,
                    h => self.CollectionChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }


        public static IObservable<RoutedPropertyChangedEventArgs<double>> ObserveValueChanged(this ScrollBar ctrl)
        {
            // Wraps RangeBase.ValueChanged, which carries OldValue and NewValue as doubles and
            // fires for every change of Value, including one set from code.
            return Observable.FromEventPattern<
                    RoutedPropertyChangedEventHandler<double>,
                    RoutedPropertyChangedEventArgs<double>>(
                h => ctrl.ValueChanged += h,
                h => ctrl.ValueChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<ScrollEventArgs> ObserveScrollChanged(this ScrollBar ctrl)
        {
            // Despite the name, this wraps ScrollBar.Scroll, whose args carry ScrollEventType and
            // NewValue. The overload is chosen over the ScrollViewer one purely by the static type
            // of the receiver.
            return Observable.FromEventPattern<
                    ScrollEventHandler,
                    ScrollEventArgs>(
                h => ctrl.Scroll += h,
                h => ctrl.Scroll -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<ScrollChangedEventArgs> ObserveScrollChanged(this ScrollViewer ctrl)
        {
            // ScrollChanged is a bubbling routed event, so a ScrollViewer nested inside ctrl can
            // also raise it here; OriginalSource tells the two apart. The args carry offsets,
            // extents and their deltas.
            return Observable.FromEventPattern<
                    ScrollChangedEventHandler,
                    ScrollChangedEventArgs>(
                h => ctrl.ScrollChanged += h,
                h => ctrl.ScrollChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RequestBringIntoViewEventArgs> ObserveRequestBringIntoView(this FrameworkElement ctrl)
        {
            // The same args instance reaches the subscriber synchronously. Marking it Handled
            // inside OnNext therefore keeps ordinary handlers further up the route from acting on
            // the request.
            return Observable.FromEventPattern<
                    RequestBringIntoViewEventHandler,
                    RequestBringIntoViewEventArgs>(
                h => ctrl.RequestBringIntoView += h,
                h => ctrl.RequestBringIntoView -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<DependencyPropertyChangedEventArgs> ObserveDataContextChanged(this FrameworkElement ctrl)
        {
            // Emits only changes made after Subscribe, with OldValue and NewValue boxed as object.
            return Observable.FromEventPattern<
                    DependencyPropertyChangedEventHandler,
                    DependencyPropertyChangedEventArgs>(
                h => ctrl.DataContextChanged += h,
                h => ctrl.DataContextChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<object> ObserveBehaviorDataContextChanged(this FrameworkElement ctrl)
        {
            // Emits just the new DataContext rather than the args, preceded by the value current
            // when this method was called.
            return Observable.FromEventPattern<
                    DependencyPropertyChangedEventHandler,
                    DependencyPropertyChangedEventArgs>(
                h => ctrl.DataContextChanged += h,
                h => ctrl.DataContextChanged -= h)
                .Select(evarg => evarg.EventArgs.NewValue)
                .StartWith(ctrl.DataContext);
        }

        public static IObservable<RoutedPropertyChangedEventArgs<object> > ObserveSelectedItemChanged(this TreeView ctrl)
        {
            // OldValue and NewValue arrive as object, so subscribers cast them to their own item
            // type.
            return Observable.FromEventPattern<
                    RoutedPropertyChangedEventHandler<object>,
                    RoutedPropertyChangedEventArgs<object> >(
                h => ctrl.SelectedItemChanged += h,
                h => ctrl.SelectedItemChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<SelectionChangedEventArgs> ObserveSelectionChanged(this ListBox ctrl)
        {
            // SelectionChanged bubbles, so a ComboBox or other selector inside a ListBox item also
            // raises it here. Comparing OriginalSource with ctrl filters those out; AddedItems and
            // RemovedItems list what changed.
            return Observable.FromEventPattern<
                    SelectionChangedEventHandler,
                    SelectionChangedEventArgs>(
                h => ctrl.SelectionChanged += h,
                h => ctrl.SelectionChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<SelectionChangedEventArgs> ObserveSelectionChanged(this ComboBox ctrl)
        {
            // Same body as the ListBox overload. The compiler picks between them by the static
            // receiver type, and a ListBox-typed or ComboBox-typed variable each binds to its own
            // overload.
            return Observable.FromEventPattern<
                    SelectionChangedEventHandler,
                    SelectionChangedEventArgs>(
                h => ctrl.SelectionChanged += h,
                h => ctrl.SelectionChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveUnloaded(this FrameworkElement ctrl)
        {
            // Unloaded can fire more than once over an element's life, for example when it is
            // removed and re-added, and this sequence never completes. It suits TakeUntil for
            // ending other subscriptions.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Unloaded += h,
                h => ctrl.Unloaded -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveLoaded(this FrameworkElement ctrl)
        {
            // Emits only Loaded events raised after Subscribe. If ctrl is already loaded, nothing
            // arrives until it is loaded again; ObserveBehaviorLoaded below covers that case.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Loaded += h,
                h => ctrl.Loaded -= h)
                .Select(evarg => evarg.EventArgs);
        }

        /// <summary>あとから追加したLoadedでもFireする</summary>
        public static IObservable<Unit> ObserveBehaviorLoaded(this FrameworkElement ctrl)
        {
            // IsLoaded is read once, when this method is called. If it is true, every subscription
            // first receives one immediate Unit; if it is false, only real Loaded events arrive.
            // Example: called on a loaded element and subscribed twice, each subscriber gets its
            // own immediate Unit. Called before loading but subscribed after, nothing arrives
            // until the next Loaded.
            var init = ctrl.IsLoaded ? new[] { Unit.Default } : Enumerable.Empty<Unit>();

            // Projecting to Unit lets the replayed start value and real events share one element
            // type, since the replay has no args to offer.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Loaded += h,
                h => ctrl.Loaded -= h)
                .Select(_ => Unit.Default)
                .StartWith(init);
                    
        }

        public static IObservable<RoutedEventArgs> ObserveChecked(this RadioButton ctrl)
        {
            // Since RadioButton derives from ToggleButton, a RadioButton-typed receiver binds here
            // as the more specific overload. The behaviour matches the ToggleButton version.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Checked += h,
                h => ctrl.Checked -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<EventArgs> ObserveLayoutUpdated(this FrameworkElement ctrl)
        {
            // LayoutUpdated is raised after every layout pass of the dispatcher, not only when
            // ctrl's own layout changes. It can fire often, so work done in subscribers that
            // itself changes layout triggers further passes.
            return Observable.FromEventPattern<
                    EventHandler,
                    EventArgs>(
                h => ctrl.LayoutUpdated += h,
                h => ctrl.LayoutUpdated -= h)
                .Select(evarg => evarg.EventArgs);

        }

        public static IObservable<RoutedEventArgs> ObserveUnchecked(this RadioButton ctrl)
        {
            // Pair this with ObserveChecked to track the state; each event reflects a change
            // already applied to IsChecked.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Unchecked += h,
                h => ctrl.Unchecked -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveChecked(this ToggleButton ctrl)
        {
            // Checked fires when IsChecked becomes true, including a change made from code.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Checked += h,
                h => ctrl.Checked -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<RoutedEventArgs> ObserveUnchecked(this ToggleButton ctrl)
        {
            // A three-state ToggleButton moving to null raises Indeterminate instead, which
            // neither this method nor ObserveChecked observes.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Unchecked += h,
                h => ctrl.Unchecked -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<EventArgs> ObserveClosed(this Window ctrl)
        {
            // Raised after the window has closed, so there is no chance to cancel here.
            return Observable.FromEventPattern<
                    EventHandler,
                    EventArgs>(
                h => ctrl.Closed += h,
                h => ctrl.Closed -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<CancelEventArgs> ObserveClosing(this Window ctrl)
        {
            // The CancelEventArgs instance is passed through unchanged and synchronously. A
            // subscriber that sets Cancel to true inside OnNext keeps the window open, but only if
            // it does so before returning, not after ObserveOn or an await.
            return Observable.FromEventPattern<
                    CancelEventHandler,
                    CancelEventArgs>(
                h => ctrl.Closing += h,
                h => ctrl.Closing -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<EventArgs> ObserveLocationChanged(this Window ctrl)
        {
            // The args are empty; subscribers read ctrl.Left and ctrl.Top for the new position.
            return Observable.FromEventPattern<
                    EventHandler,
                    EventArgs>(
                h => ctrl.LocationChanged += h,
                h => ctrl.LocationChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveTreeViewItemExpanded(this TreeViewItem ctrl)
        {
            // Expanded bubbles, so expanding a child TreeViewItem also reaches a parent's
            // subscription. OriginalSource identifies the item that actually expanded.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Expanded += h,
                h => ctrl.Expanded -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveTreeViewItemCollapsed(this TreeViewItem ctrl)
        {
            // Collapsed bubbles the same way as Expanded, so check OriginalSource when only ctrl
            // itself matters.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Collapsed += h,
                h => ctrl.Collapsed -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<EventArgs> ObserveClosed(this Popup ctrl)
        {
            // Popup.Closed uses plain EventArgs, so the values carry no information beyond the
            // fact that the popup closed.
            return Observable.FromEventPattern<
                    EventHandler,
                    EventArgs>(
                h => ctrl.Closed += h,
                h => ctrl.Closed -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<EventArgs> ObserveOpened(this Popup ctrl)
        {
            // Opened also uses plain EventArgs; read ctrl.IsOpen or the child for state.
            return Observable.FromEventPattern<
                    EventHandler,
                    EventArgs>(
                h => ctrl.Opened += h,
                h => ctrl.Opened -= h)
                .Select(evarg => evarg.EventArgs);
        }


        public static IObservable<SizeChangedEventArgs> ObserveSizeChanged(this FrameworkElement ctrl)
        {
            // Args carry PreviousSize, NewSize and WidthChanged/HeightChanged flags, so one
            // subscriber can react to a single axis.
            return Observable.FromEventPattern<
                    SizeChangedEventHandler,
                    SizeChangedEventArgs>(
                h => ctrl.SizeChanged += h,
                h => ctrl.SizeChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        /// <summary>TextChanged</summary>
        public static IObservable<TextChangedEventArgs> ObserveTextChanged(this TextBox ctrl)
        {
            // Fires for every edit, including Text set from code. The args describe Changes, not
            // the resulting string, so subscribers read ctrl.Text.
            return Observable.FromEventPattern<
                    TextChangedEventHandler,
                    TextChangedEventArgs>(
                h => ctrl.TextChanged += h,
                h => ctrl.TextChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<TextCompositionEventArgs> ObserveTextInput(this TextBox ctrl)
        {
            // Attaches with +=, so it sees only TextInput that no earlier handler marked Handled.
            // Unlike the AddHandler-based methods, it offers no flag to include those.
            return Observable.FromEventPattern<
                    TextCompositionEventHandler,
                    TextCompositionEventArgs>(
                h => ctrl.TextInput += h,
                h => ctrl.TextInput -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<DragEventArgs> ObserveDragOver(this FrameworkElement ctrl, bool forceHandle = false)
        {
            // Subscribers set Effects inside OnNext, synchronously, to tell the drag source what
            // the drop would do. Drag events reach ctrl only when AllowDrop is true on it.
            return Observable.FromEventPattern<
                    DragEventHandler,
                    DragEventArgs>(
                h => ctrl.AddHandler(UIElement.DragOverEvent, h, forceHandle),
                h => ctrl.RemoveHandler(UIElement.DragOverEvent, h))
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<DragEventArgs> ObserveDragEnter(this FrameworkElement ctrl, bool forceHandle = false)
        {
            // Same registration pattern as ObserveDragOver; forceHandle true includes DragEnter
            // already marked Handled lower in the tree.
            return Observable.FromEventPattern<
                    DragEventHandler,
                    DragEventArgs>(
                h => ctrl.AddHandler(UIElement.DragEnterEvent, h, forceHandle),
                h => ctrl.RemoveHandler(UIElement.DragEnterEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<DragEventArgs> ObserveDragLeave(this FrameworkElement ctrl, bool forceHandle = false)
        {
            // DragLeave also fires as the pointer moves onto a child element, so a leave does not
            // always mean the drag left ctrl's whole area.
            return Observable.FromEventPattern<
                    DragEventHandler,
                    DragEventArgs>(
                h => ctrl.AddHandler(UIElement.DragLeaveEvent, h, forceHandle),
                h => ctrl.RemoveHandler(UIElement.DragLeaveEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        /// <summary>PreviewDragOver</summary>
        public static IObservable<DragEventArgs> ObservePreviewDragOver(this FrameworkElement ctrl)
        {
            // PreviewDragOver tunnels from the root down before DragOver bubbles, letting a
            // subscriber act before children do. Because it attaches with +=, a preview already
            // marked Handled by an ancestor is skipped.
            return Observable.FromEventPattern<
                    DragEventHandler,
                    DragEventArgs>(
                h => ctrl.PreviewDragOver += h,
                h => ctrl.PreviewDragOver -= h)
                .Select(arg => arg.EventArgs);
        }


        public static IObservable<DragDeltaEventArgs> ObserveDragDelta(this Thumb ctrl)
        {
            // HorizontalChange and VerticalChange are forwarded as raised; the wrapper does not
            // accumulate them, so moving something by them is the subscriber's job.
            return Observable.FromEventPattern<
                    DragDeltaEventHandler,
                    DragDeltaEventArgs>(
                h => ctrl.DragDelta += h,
                h => ctrl.DragDelta -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<RoutedEventArgs> ObserveMenuItemClick(this MenuItem ctrl)
        {
            // Click bubbles, so a click on a submenu item also reaches a parent MenuItem's
            // subscription; OriginalSource identifies the clicked item.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Click += h,
                h => ctrl.Click -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<KeyEventArgs> ObserveKeyDown(this UIElement ctrl, bool forceHandle = false)
        {
            // Controls that consume a key mark the KeyDown Handled. Passing true still delivers
            // those presses, while false sees only keys nobody consumed.
            return Observable.FromEventPattern<
                    KeyEventHandler,
                     KeyEventArgs>(
                h => ctrl.AddHandler(UIElement.KeyDownEvent, h, forceHandle),
                h => ctrl.RemoveHandler(UIElement.KeyDownEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<KeyEventArgs> ObserveKeyUp(this UIElement ctrl, bool forceHandle = false)
        {
            // KeyUp uses the same flag behaviour as ObserveKeyDown.
            return Observable.FromEventPattern<
                    KeyEventHandler,
                    KeyEventArgs>(
                h => ctrl.AddHandler(UIElement.KeyUpEvent, h, forceHandle),
                h => ctrl.RemoveHandler(UIElement.KeyUpEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveButtonClick(this Button ctrl)
        {
            // A Button-typed receiver binds here; the ButtonBase overloads below behave the same
            // for buttons, apart from the flag.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Click += h,
                h => ctrl.Click -= h)
                .Select(evarg => evarg.EventArgs);
        }

        /// <summary>
        /// Read the payload from e.Data inside OnNext. As with the other drag events, ctrl needs
        /// AllowDrop set.
        /// </summary>
        public static IObservable<DragEventArgs> ObserveDrop(this FrameworkElement ctrl, bool forceHandle = false)
        {
            return Observable.FromEventPattern<
                    DragEventHandler,
                    DragEventArgs>(
                h => ctrl.AddHandler(UIElement.DropEvent, h, forceHandle),
                h => ctrl.RemoveHandler(UIElement.DropEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        /// <summary>
        /// A call with no argument binds here rather than to ObserveClick(ButtonBase, bool),
        /// because C# prefers the candidate that needs no default argument filled in. To reach the
        /// AddHandler version, pass the flag explicitly.
        /// </summary>
        public static IObservable<RoutedEventArgs> ObserveClick(this ButtonBase ctrl)
        {
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.Click += h,
                h => ctrl.Click -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseEventArgs> ObserveMouseEnter(this FrameworkElement ctrl)
        {
            // MouseEnter is a direct routed event raised on ctrl itself, so moving between ctrl's
            // children does not raise it again.
            return Observable.FromEventPattern<
                    MouseEventHandler,
                    MouseEventArgs>(
                h => ctrl.MouseEnter += h,
                h => ctrl.MouseEnter -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<MouseEventArgs> ObserveMouseLeave(this FrameworkElement ctrl,bool forcehandle = false)
        {
            // Registered through AddHandler, so forcehandle true includes MouseLeave already
            // marked Handled.
            return Observable.FromEventPattern<
                    MouseEventHandler,
                    MouseEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseLeaveEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseLeaveEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseEventArgs> ObserveMouseMove(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // MouseMove arrives at a high rate during movement; Sample or Throttle downstream
            // keeps subscriber work bounded.
            return Observable.FromEventPattern<
                    MouseEventHandler,
                    MouseEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseMoveEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseMoveEvent, h))
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<MouseEventArgs> ObserveMouseMovePreview(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // The preview form tunnels from the root toward the element under the pointer,
            // reaching ctrl before any child sees the move.
            return Observable.FromEventPattern<
                    MouseEventHandler,
                    MouseEventArgs>(
                h => ctrl.AddHandler(UIElement.PreviewMouseMoveEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.PreviewMouseMoveEvent, h))
                .Select(evarg => evarg.EventArgs);
        }


        public static IObservable<MouseButtonEventArgs> ObserveMouseLeftButtonDown(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // Controls such as ButtonBase mark MouseLeftButtonDown Handled, so over a button this
            // emits nothing unless forcehandle is true.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseLeftButtonDownEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseLeftButtonDownEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveExpanded(this Expander ctrl, bool forcehandle = false)
        {
            // OriginalSource identifies the Expander that opened when ctrl contains nested
            // Expanders.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.AddHandler(Expander.ExpandedEvent, h, forcehandle),
                h => ctrl.RemoveHandler(Expander.ExpandedEvent, h))
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<RoutedEventArgs> ObserveCollapsed(this Expander ctrl, bool forcehandle = false)
        {
            // Pair this with ObserveExpanded to follow IsExpanded as the user toggles it.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.AddHandler(Expander.CollapsedEvent, h, forcehandle),
                h => ctrl.RemoveHandler(Expander.CollapsedEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveClick(this ButtonBase ctrl, bool forcehandle = false)
        {
            // Reached only by passing forcehandle explicitly, because the call without arguments
            // binds to the parameterless ButtonBase overload above.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.AddHandler(ButtonBase.ClickEvent, h, forcehandle),
                h => ctrl.RemoveHandler(ButtonBase.ClickEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<RoutedEventArgs> ObserveClick(this MenuItem ctrl, bool forcehandle = false)
        {
            // No clash with the ButtonBase overloads arises, since MenuItem does not derive from
            // ButtonBase; the routed MenuItem.ClickEvent is used.
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.AddHandler(MenuItem.ClickEvent, h, forcehandle),
                h => ctrl.RemoveHandler(MenuItem.ClickEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseDoubleClick(this Control ctrl, bool forcehandle = false)
        {
            // Raised for a double-click with any mouse button; check ChangedButton when only the
            // left one should count.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(Control.MouseDoubleClickEvent, h, forcehandle),
                h => ctrl.RemoveHandler(Control.MouseDoubleClickEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseLeftButtonDownPreview(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // The preview tunnels down to ctrl before a child can consume the press, so it sees
            // clicks that the bubbling form would lose.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.PreviewMouseLeftButtonDownEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.PreviewMouseLeftButtonDownEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseLeftButtonUp(this UIElement ctrl, bool forcehandle = false)
        {
            // Typed on UIElement rather than FrameworkElement, so non-framework elements can use
            // it too.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseLeftButtonUpEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseLeftButtonUpEvent, h))
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<MouseButtonEventArgs> ObserveMouseLeftButtonUpPreview(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // The preview tunnels down before the MouseLeftButtonUp bubble, mirroring
            // ObserveMouseLeftButtonDownPreview.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.PreviewMouseLeftButtonUpEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.PreviewMouseLeftButtonUpEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseRightButtonDown(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // With forcehandle false, presses already handled by a child, such as one opening a
            // context menu, are not delivered.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseRightButtonDownEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseRightButtonDownEvent, h))
                .Select(evarg => evarg.EventArgs);
        }


        public static IObservable<MouseButtonEventArgs> ObserveMouseRightButtonDownPreview(this FrameworkElement ctrl)
        {
            // Attaches with += and offers no flag, so previews marked Handled by an ancestor are
            // skipped.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.PreviewMouseRightButtonDown += h,
                h => ctrl.PreviewMouseRightButtonDown -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseRightButtonUp(this UIElement ctrl, bool forcehandle = false)
        {
            // Right-button release is delivered with the same flag behaviour as the press.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseRightButtonUpEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseRightButtonUpEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseRightButtonUpPreview(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // The tunnelling counterpart of ObserveMouseRightButtonUp.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.PreviewMouseRightButtonUpEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.PreviewMouseRightButtonUpEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseDown(this FrameworkElement ctrl)
        {
            // Raised for any mouse button; subscribers test ChangedButton. Attaching with += means
            // presses handled below, such as left clicks on a button, do not arrive.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.MouseDown += h,
                h => ctrl.MouseDown -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseButtonEventArgs> ObserveMouseUp(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // Like ObserveMouseDown but registered through AddHandler, so forcehandle true
            // includes presses already handled.
            return Observable.FromEventPattern<
                    MouseButtonEventHandler,
                    MouseButtonEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseUpEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseUpEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<DependencyPropertyChangedEventArgs> ObserveIsMouseCapturedChanged(this FrameworkElement ctrl)
        {
            // NewValue is a boxed bool that is true only while ctrl itself holds mouse capture.
            return Observable.FromEventPattern<
                    DependencyPropertyChangedEventHandler,
                    DependencyPropertyChangedEventArgs> (
                h => ctrl.IsMouseCapturedChanged += h,
                h => ctrl.IsMouseCapturedChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<DependencyPropertyChangedEventArgs> ObserveIsMouseCaptureWithinChanged(this FrameworkElement ctrl)
        {
            // Unlike ObserveIsMouseCapturedChanged, this one is also true while any descendant of
            // ctrl holds capture.
            return Observable.FromEventPattern<
                    DependencyPropertyChangedEventHandler,
                    DependencyPropertyChangedEventArgs>(
                h => ctrl.IsMouseCaptureWithinChanged += h,
                h => ctrl.IsMouseCaptureWithinChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }


        public static IObservable<MouseEventArgs> ObserveGotMouseCapture(this FrameworkElement ctrl)
        {
            // GotMouseCapture fires when ctrl captures the mouse, typically at the start of a
            // drag.
            return Observable.FromEventPattern<
                    MouseEventHandler,
                    MouseEventArgs>(
                h => ctrl.GotMouseCapture += h,
                h => ctrl.GotMouseCapture -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<MouseEventArgs> ObserveLostMouseCapture(this FrameworkElement ctrl)
        {
            // LostMouseCapture fires however capture ends, including capture taken away by the
            // system, so it is a reliable point to end a drag.
            return Observable.FromEventPattern<
                    MouseEventHandler,
                    MouseEventArgs>(
                h => ctrl.LostMouseCapture += h,
                h => ctrl.LostMouseCapture -= h)
                .Select(evarg => evarg.EventArgs);
        }

        /// <summary>
        /// LostFocus bubbles, so a child losing logical focus also reaches ctrl; compare
        /// OriginalSource with ctrl if only ctrl matters.
        /// </summary>
        public static IObservable<RoutedEventArgs> ObserveLostFocuse(this FrameworkElement ctrl, bool forcehandle = false)
        {
            return Observable.FromEventPattern<
                    RoutedEventHandler,
                    RoutedEventArgs>(
                h => ctrl.AddHandler(UIElement.LostFocusEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.LostFocusEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        /// <summary>
        /// OldFocus and NewFocus tell whether focus moved to another element inside ctrl or left it
        /// entirely, since changes in descendants bubble here too.
        /// </summary>
        public static IObservable<KeyboardFocusChangedEventArgs> ObserveLostKeyboardFocus(this FrameworkElement ctrl, bool forcehandle = false)
        {
            return Observable.FromEventPattern<
                    KeyboardFocusChangedEventHandler,
                    KeyboardFocusChangedEventArgs>(
                h => ctrl.AddHandler(UIElement.LostKeyboardFocusEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.LostKeyboardFocusEvent, h))
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<KeyboardFocusChangedEventArgs> ObserveGotKeyboardFocus(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // Same routing as ObserveLostKeyboardFocus; NewFocus may be a descendant of ctrl
            // rather than ctrl.
            return Observable.FromEventPattern<
                    KeyboardFocusChangedEventHandler,
                    KeyboardFocusChangedEventArgs>(
                h => ctrl.AddHandler(UIElement.GotKeyboardFocusEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.GotKeyboardFocusEvent, h))
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<DependencyPropertyChangedEventArgs> ObserveIsMouseDirectlyOverChanged(this FrameworkElement ctrl)
        {
            // Directly-over is true only when ctrl itself is the topmost hit element, not when the
            // pointer is over one of its children.
            return Observable.FromEventPattern<
                    DependencyPropertyChangedEventHandler,
                    DependencyPropertyChangedEventArgs>(
                h => ctrl.IsMouseDirectlyOverChanged += h,
                h => ctrl.IsMouseDirectlyOverChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<DependencyPropertyChangedEventArgs> ObserveIsHitTestVisibleChanged(this FrameworkElement ctrl)
        {
            // NewValue is a boxed bool with the new IsHitTestVisible state.
            return Observable.FromEventPattern<
                    DependencyPropertyChangedEventHandler,
                    DependencyPropertyChangedEventArgs>(
                h => ctrl.IsHitTestVisibleChanged += h,
                h => ctrl.IsHitTestVisibleChanged -= h)
                .Select(evarg => evarg.EventArgs);
        }

        public static IObservable<MouseWheelEventArgs> ObserveMouseWheelPreview(this FrameworkElement ctrl)
        {
            // A ScrollViewer in ctrl's subtree marks MouseWheel Handled. This preview form,
            // attached with +=, sees the wheel before that, and setting Handled here keeps the
            // viewer from scrolling.
            return Observable.FromEventPattern<
                    MouseWheelEventHandler,
                    MouseWheelEventArgs>(
                h => ctrl.PreviewMouseWheel += h,
                h => ctrl.PreviewMouseWheel -= h)
                .Select(evarg => evarg.EventArgs);
        }
        public static IObservable<MouseWheelEventArgs> ObserveMouseWheel(this FrameworkElement ctrl, bool forcehandle = false)
        {
            // With forcehandle true, wheel events already consumed by an inner ScrollViewer are
            // still delivered to the subscriber.
            return Observable.FromEventPattern<
                    MouseWheelEventHandler,
                    MouseWheelEventArgs>(
                h => ctrl.AddHandler(UIElement.MouseWheelEvent, h, forcehandle),
                h => ctrl.RemoveHandler(UIElement.MouseWheelEvent, h))
                .Select(evarg => evarg.EventArgs);
        }


    }
}
