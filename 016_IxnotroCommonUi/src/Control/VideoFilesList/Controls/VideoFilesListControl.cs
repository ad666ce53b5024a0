/*
 * Shows a canvas of thumbnail elements that follows the ArchiveFileInfo arrays pushed through
 * ObserveUpdateVisible, and passes the control's size and mouse-wheel input on to commands bound
 * from outside. On Loaded it looks up the PART_HOST canvas in its template and starts a session of
 * three subscriptions, kept in a SerialTrack. When DataContext turns null, Clear empties that
 * session and removes every tracked element. The _visibleItems map and the canvas children change
 * together: each thumbnail is added to or removed from both in the same step.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.VideoFilesList.Controls
{
    public class VideoFilesListControl : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty OnUpdateSizeCommandProperty = PropDpEx.Register<IObservableCommand<Size>, VideoFilesListControl>("OnUpdateSizeCommand");
        public static readonly DependencyProperty ObserveUpdateVisibleProperty = PropDpEx.Register<IObservable<ArchiveFileInfo[]>, VideoFilesListControl>("ObserveUpdateVisible");
        public static readonly DependencyProperty ThumbListItemStyleProperty = PropDpEx.Register<Style, VideoFilesListControl>("ThumbListItemStyle");
        public static readonly DependencyProperty OnMouseWheelCommandProperty = PropDpEx.Register<IObservableCommand<double>, VideoFilesListControl>("OnMouseWheelCommand");
        /// <summary>
        /// Element whose wheel events are observed; Start reads it once, and if it is unset then
        /// the control listens on itself.
        /// </summary>
        public static readonly DependencyProperty MouseWheelHostProperty = PropDpEx.Register<FrameworkElement, VideoFilesListControl>("MouseWheelHost");

        /// <summary>
        /// Holds the current session's subscriptions; OnLoaded assigns a fresh Start() result and
        /// Clear assigns null.
        /// </summary>
        private readonly SerialTrack _sessionDisposable;
        /// <summary>
        /// Maps each displayed file to its ThumbElement on the canvas; its keys are the old side of
        /// the diff in UpdateVisibleItems.
        /// </summary>
        private readonly Dictionary<ArchiveFileInfo, ThumbElement> _visibleItems;

        public VideoFilesListControl()
        {
            _sessionDisposable = new SerialTrack();
            _visibleItems = new Dictionary<ArchiveFileInfo, ThumbElement>();
            Loaded += OnLoaded;
            DataContextChanged += VideoFilesListControl_DataContextChanged;
        }

        public FrameworkElement MouseWheelHost
        {
            get { return (FrameworkElement)GetValue(MouseWheelHostProperty); }
            set { SetValue(MouseWheelHostProperty, value); }
        }

        public IObservableCommand<Size> OnUpdateSizeCommand
        {
            get { return (IObservableCommand<Size>)GetValue(OnUpdateSizeCommandProperty); }
            set { SetValue(OnUpdateSizeCommandProperty, value); }
        }

        public IObservableCommand<double> OnMouseWheelCommand
        {
            get { return (IObservableCommand<double>)GetValue(OnMouseWheelCommandProperty); }
            set { SetValue(OnMouseWheelCommandProperty, value); }
        }

        public IObservable<ArchiveFileInfo[]> ObserveUpdateVisible
        {
            get { return (IObservable<ArchiveFileInfo[]>)GetValue(ObserveUpdateVisibleProperty); }
            set { SetValue(ObserveUpdateVisibleProperty, value); }
        }

        public Style ThumbListItemStyle
        {
            get { return (Style)GetValue(ThumbListItemStyleProperty); }
            set { SetValue(ThumbListItemStyleProperty, value); }
        }

        private Canvas Host { get; set; }

        /// <summary>
        /// Only a null DataContext triggers cleanup; a switch to another non-null context keeps the
        /// session and the elements as they are.
        /// </summary>
        private void VideoFilesListControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext == null)
            {
                Clear();
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs re)
        {
            // Host stays null if the template has no Canvas named PART_HOST; Clear copes with that
            // through the null-conditional.
            Host = Template.FindName("PART_HOST", this) as Canvas;
            // Each Loaded replaces the holder's value with a new set of subscriptions built from
            // the property values current at that moment.
            _sessionDisposable.Disposable = Start();
        }

        private void Clear()
        {
            try
            {
                // The session holder is emptied first, then each tracked element leaves the canvas
                // and the map is cleared, so a later Loaded starts from an empty map.
                _sessionDisposable.Disposable = null;
                foreach (var element in _visibleItems.Values)
                {
                    Host?.Children.Remove(element);
                }
                _visibleItems.Clear();
            }
            catch (Exception e)
            {
                // Exceptions during cleanup are logged and not rethrown, so they never leave the
                // DataContextChanged handler.
                LoggerEx.Log(e);
            }
        }

        private IDisposable Start()
        {
            // All three subscriptions register with this composite, which is returned as the
            // session.
            var c = new CompositeTrack();

            // Sends the current size once at start and again after each size change. The int casts
            // truncate, so a 0.7 x 300 size is dropped as having zero width. Nothing is sent while
            // OnUpdateSizeCommand is null.
            SafeEx.Subscribe(
                FrameworkElementEx.ObserveSizeChanged(this)
                    .Select(_ => new Size(ActualWidth, ActualHeight))
                    .StartWith(new Size(ActualWidth, ActualHeight))
                    .Where(size => (int)size.Width > 0 && (int)size.Height > 0),
                size => ((ICommand)OnUpdateSizeCommand)?.Execute(size),
                e => LoggerEx.Log(e),
                c);

            // Any wheel delta becomes a fixed step of 24 with the sign flipped: +120 sends -24,
            // -120 sends +24, and 0 sends 0. MouseWheelHost is read only here, so a later change
            // takes effect only at the next Loaded.
            SafeEx.Subscribe(
                FrameworkElementEx.ObserveMouseWheel(MouseWheelHost ?? this, true),
                it => ((ICommand)OnMouseWheelCommand)?.Execute(Math.Sign(it.Delta) * -24d),
                e => LoggerEx.Log(e),
                c);

            // ObserveUpdateVisible is also read once here. Each array it pushes is diffed against
            // the files already shown.
            SafeEx.Subscribe(
                ObserveUpdateVisible,
                UpdateVisibleItems,
                e => LoggerEx.Log(e),
                c);

            return c;
        }

        /// <summary>
        /// The key selectors match shown and incoming files by Descriptor.Path, not by object
        /// identity.
        /// </summary>
        private void UpdateVisibleItems(ArchiveFileInfo[] items)
        {
            var update = EnumerableEx.UpdateJoin(_visibleItems.Keys, items, i => i.Descriptor.Path, i => i.Descriptor.Path);

            EnumerableEx.ForEach(update.ToAdd, i =>
            {
                // A new element gets the current ThumbListItemStyle and the file as DataContext.
                // It is placed on the canvas before it is recorded in the map.
                var element = new ThumbElement();
                element.Style = ThumbListItemStyle;
                element.DataContext = i;
                Host.Children.Add(element);
                _visibleItems.Add(i, element);
            }, e => LoggerEx.Log(e));

            EnumerableEx.ForEach(update.ToRemove, i =>
            {
                // Removal looks up the element through the map, takes it off the canvas, then
                // drops the map entry.
                var element = _visibleItems[i];
                Host.Children.Remove(element);
                _visibleItems.Remove(i);
            }, e => LoggerEx.Log(e));
        }
    }
}
