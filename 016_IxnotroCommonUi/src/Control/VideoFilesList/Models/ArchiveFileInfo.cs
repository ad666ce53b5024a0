/*
 * Bindable state for one archived video file in the list: position, size, thumbnail, selection and
 * marking flags, plus durations and a start time taken from its ArchiveFileDescriptor. The
 * constructor stores the descriptor, but Duration, PhysicalDuration and StartTime are filled in
 * only when UpdateDescriptor runs. UpdateDuration overrides the descriptor's duration and pins it.
 * After that, UpdateDescriptor still takes name, path, date and size from each new descriptor but
 * keeps the current durations. Prev and Next chain items together and are set only through the
 * static LinkPrev and LinkNext.
 */
using System;
using System.Windows;
using System.Windows.Media;
using UtilsWpf;

namespace Ixnotro.Common.Ui.Control.VideoFilesList.Models
{
    public class ArchiveFileInfo : DependencyObject
    {
        public static readonly DependencyProperty StartTimeProperty = PropDpEx.Register<DateTime, ArchiveFileInfo>("StartTime");
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register<bool, ArchiveFileInfo>("Selected");
        public static readonly DependencyProperty ObserveToggleModeProperty = PropDpEx.Register<IObservable<bool>, ArchiveFileInfo>("ObserveToggleMode");
        public static readonly DependencyProperty MarkedProperty = PropDpEx.Register<bool, ArchiveFileInfo>("Marked");
        public static readonly DependencyProperty StartPositionXProperty = PropDpEx.Register<double, ArchiveFileInfo>("StartPositionX");
        public static readonly DependencyProperty StartPositionYProperty = PropDpEx.Register<double, ArchiveFileInfo>("StartPositionY");
        public static readonly DependencyProperty WidthProperty = PropDpEx.Register<double, ArchiveFileInfo>("Width");
        public static readonly DependencyProperty HeightProperty = PropDpEx.Register<double, ArchiveFileInfo>("Height");
        public static readonly DependencyProperty ThumbnailProperty = PropDpEx.Register<ImageSource, ArchiveFileInfo>("Thumbnail");
        public static readonly DependencyProperty DurationProperty = PropDpEx.Register<TimeSpan, ArchiveFileInfo>("Duration");
        public static readonly DependencyProperty PhysicalDurationProperty = PropDpEx.Register<TimeSpan, ArchiveFileInfo>("PhysicalDuration");

        /// <summary>
        /// Set by UpdateDuration and never cleared in this class; while true, UpdateDescriptor
        /// keeps the current durations.
        /// </summary>
        private bool _pinDuration;

        /// <summary>
        /// Stores the toggle-mode stream and the four commands as given; none of the commands is
        /// invoked in this class. Duration, PhysicalDuration and StartTime keep their defaults
        /// until UpdateDescriptor runs.
        /// </summary>
        public ArchiveFileInfo(ArchiveFileDescriptor descr, IObservable<bool> observeToggleMode, IObservableCommand<ArchiveFileInfo> showInFolderCommand, IObservableCommand<ArchiveFileDescriptor> deleteItem, IObservableCommand<ArchiveFileDescriptor> markItem, IObservableCommand<ArchiveFileDescriptor> selectItem)
        {
            ShowInFolderCommand = showInFolderCommand;
            ObserveToggleMode = observeToggleMode;
            MarkItemCommand = markItem;
            SelectItemCommand = selectItem;
            Descriptor = descr;
            DeleteItemCommand = deleteItem;
        }

        public bool Marked
        {
            get { return (bool)GetValue(MarkedProperty); }
            set { SetValue(MarkedProperty, value); }
        }

        public bool Selected
        {
            get { return (bool)GetValue(SelectedProperty); }
            set { SetValue(SelectedProperty, value); }
        }

        public IObservable<bool> ObserveToggleMode
        {
            get { return (IObservable<bool>)GetValue(ObserveToggleModeProperty); }
            set { SetValue(ObserveToggleModeProperty, value); }
        }

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public TimeSpan PhysicalDuration
        {
            get { return (TimeSpan)GetValue(PhysicalDurationProperty); }
            set { SetValue(PhysicalDurationProperty, value); }
        }

        public DateTime StartTime
        {
            get { return (DateTime)GetValue(StartTimeProperty); }
            set { SetValue(StartTimeProperty, value); }
        }

        public double StartPositionX
        {
            get { return (double)GetValue(StartPositionXProperty); }
            set { SetValue(StartPositionXProperty, value); }
        }

        public double StartPositionY
        {
            get { return (double)GetValue(StartPositionYProperty); }
            set { SetValue(StartPositionYProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public ImageSource Thumbnail
        {
            get { return (ImageSource)GetValue(ThumbnailProperty); }
            set { SetValue(ThumbnailProperty, value); }
        }

        /// <summary>
        /// Protected setters leave linking to LinkPrev, LinkNext and subclasses.
        /// </summary>
        public ArchiveFileInfo Prev { get; protected set; }

        public ArchiveFileInfo Next { get; protected set; }

        public ArchiveFileDescriptor Descriptor { get; private set; }

        public IObservableCommand<ArchiveFileDescriptor> DeleteItemCommand { get; }

        public IObservableCommand<ArchiveFileDescriptor> MarkItemCommand { get; }

        public IObservableCommand<ArchiveFileDescriptor> SelectItemCommand { get; }

        public IObservableCommand<ArchiveFileInfo> ShowInFolderCommand { get; }

        /// <summary>
        /// Sets only one direction; a two-way link needs both LinkPrev and LinkNext, each called on
        /// the right item.
        /// </summary>
        public static void LinkPrev(ArchiveFileInfo source, ArchiveFileInfo prev)
        {
            source.Prev = prev;
        }

        public static void LinkNext(ArchiveFileInfo source, ArchiveFileInfo next)
        {
            source.Next = next;
        }

        public void UpdateDescriptor(ArchiveFileDescriptor descr)
        {
            // Unpinned: the new descriptor replaces the old one, and both duration properties
            // follow it, converted from whole seconds.
            if (!_pinDuration)
            {
                Descriptor = descr;
                SetValue(DurationProperty, TimeSpan.FromSeconds(descr.Duration));
                SetValue(PhysicalDurationProperty, TimeSpan.FromSeconds(descr.PhysicalDuration));
            }
            else
            {
                // Pinned: name, path, date and size come from descr, while both durations come
                // from the current Descriptor, which must therefore be non-null. The Duration and
                // PhysicalDuration properties are left untouched.
                Descriptor = new ArchiveFileDescriptor(descr.Name, descr.Path, descr.Date, Descriptor.Duration, Descriptor.PhysicalDuration, descr.Width, descr.Height);
            }

            // StartTime follows descr.Date in both branches.
            SetValue(StartTimeProperty, descr.Date);
        }

        public void AddThumbnail(ImageSource thumb)
        {
            Thumbnail = thumb;
        }

        public void UpdateDuration(TimeSpan duration)
        {
            // The new duration is truncated to whole seconds, so 90.7 seconds becomes 90. Every
            // other field is copied from the current descriptor.
            var descriptor = new ArchiveFileDescriptor(Descriptor.Name, Descriptor.Path, Descriptor.Date, (int)duration.TotalSeconds, Descriptor.PhysicalDuration, Descriptor.Width, Descriptor.Height);
            UpdateDescriptor(descriptor);
            // The flag is set only after UpdateDescriptor, so this call still takes the unpinned
            // branch and applies 90. A later UpdateDescriptor carrying 60 seconds then keeps 90.
            _pinDuration = true;
        }
    }
}
