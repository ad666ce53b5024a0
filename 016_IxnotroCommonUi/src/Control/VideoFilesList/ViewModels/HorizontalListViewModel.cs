using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixnotro.Common.Ui.Control.ArchivePlayer.Models;
using Ixnotro.Common.Ui.Control.VideoFilesList.Models;
using Loggers;
using UtilsCommon;
using UtilsDisposables;
using UtilsWpf;
using Result = Ixnotro.Common.Ui.Results.HorizontalListViewModel.Result;

namespace Ixnotro.Common.Ui.Control.VideoFilesList.ViewModels
{
    /// <summary>
    /// The recordings of one folder in the chosen date range, newest first, laid out as one row
    /// of thumbnails; only the thumbnails inside the view go to the list control.
    /// </summary>
    public class HorizontalListViewModel : DependencyObject
    {
        public static readonly DependencyProperty IsAllMarkedProperty =
            PropDpEx.Register<HorizontalListViewModel, bool?>(nameof(IsAllMarked), false);

        private const double Gap = 4;

        private readonly List<ArchiveFileInfo> _items = new List<ArchiveFileInfo>();
        private readonly BehaviorSubject<ArchiveFileInfo[]> _subjVisible = new BehaviorSubject<ArchiveFileInfo[]>(new ArchiveFileInfo[0]);
        private Size _size;
        private double _offset;

        /// <summary>
        /// False when nothing is marked, true when every file is, null in between.
        /// </summary>
        public bool? IsAllMarked
        {
            get => (bool?) GetValue(IsAllMarkedProperty);
            set => SetValue(IsAllMarkedProperty, value);
        }

        public IObservable<ArchiveFileInfo[]> ObserveUpdateVisible => _subjVisible;
        public IObservableCommand<Size> OnUpdateSizeCommand { get; } = new SubjectCommand<Size>();
        public IObservableCommand<double> OnMouseWheelCommand { get; } = new SubjectCommand<double>();

        public ArchiveFileDescriptor[] MarkedVideos => _items.Where(i => i.Marked).Select(i => i.Descriptor).ToArray();

        /// <summary>
        /// A new folder or date range restarts the folder watch, so the row is rebuilt from the
        /// new listing. The watch, the file details and the thumbnails are delivered on the
        /// calling thread's context, so Start must be called on the UI thread.
        /// </summary>
        public IObservable<Result> Start(IObservable<string> observeRecordingsPath,
            IObservable<DateFilterModel> observeTimeFilter, IObservable<bool> observeToggleMode,
            IObservable<string> observeBringToRecord, IArchiveDataProvider archProvider)
        {
            var track = new CompositeTrack();
            var watcher = track.AddNew(new VideoArchiveWatcher(archProvider));
            var showInFolder = new SubjectCommand<ArchiveFileInfo>();
            var delete = new SubjectCommand<ArchiveFileDescriptor>();
            var mark = new SubjectCommand<ArchiveFileDescriptor>();
            var select = new SubjectCommand<ArchiveFileDescriptor>();
            var toggleMode = observeToggleMode.Replay(1).RefCount();

            ArchiveFileInfo Create(ArchiveFileDescriptor descr)
            {
                var info = new ArchiveFileInfo(descr, toggleMode, showInFolder, delete, mark, select);
                info.UpdateDescriptor(descr);
                watcher.RunFieInfoTask(descr.Path).Subscribe(info.UpdateDescriptor, e => e.Log(), track);
                watcher.RunThumbnailTask(descr.Path).Subscribe(b => info.AddThumbnail(ToImage(b)), e => e.Log(), track);
                return info;
            }

            var files = observeRecordingsPath.CombineLatest(observeTimeFilter, (path, filter) => new { path, filter })
                .Select(it =>
                {
                    Directory.CreateDirectory(it.path);
                    return watcher.Start(it.path, it.filter);
                }, e => e.Log())
                .Switch()
                .DoSafe(it => it.Match(
                    initial =>
                    {
                        _items.Clear();
                        _offset = 0;
                        _items.AddRange(initial.Select(Create));
                        return 0;
                    },
                    added =>
                    {
                        _items.RemoveAll(i => i.Descriptor.Path == added.Path);
                        _items.Add(Create(added));
                        return 0;
                    },
                    removed => _items.RemoveAll(i => i.Descriptor.Path == removed),
                    changed =>
                    {
                        _items.Where(i => i.Descriptor.Path == changed.Path).ForEach(i => i.UpdateDescriptor(changed), e => e.Log());
                        return 0;
                    }), e => e.Log())
                .DoSafe(_ =>
                {
                    _items.Sort((a, b) => b.Descriptor.Date.CompareTo(a.Descriptor.Date));
                    UpdateMarked();
                    Layout();
                }, e => e.Log());

            var size = OnUpdateSizeCommand.DoSafe(it =>
            {
                _size = it;
                Layout();
            }, e => e.Log());

            var wheel = OnMouseWheelCommand.DoSafe(it =>
            {
                _offset += it;
                Layout();
            }, e => e.Log());

            // Brings the recording of a chosen event into view and marks it as the selected one.
            var bring = observeBringToRecord.DoSafe(name =>
            {
                var item = _items.FirstOrDefault(i => i.Descriptor.Name == name);
                if (item == null)
                    return;
                SetSelected(item.Descriptor);
                _offset = item.StartPositionX + _offset - (_size.Width - item.Width) / 2;
                Layout();
            }, e => e.Log());

            return Result.Merge(
                    files.Select(_ => Result.SkipReturn()),
                    size.Select(_ => Result.SkipReturn()),
                    wheel.Select(_ => Result.SkipReturn()),
                    bring.Select(_ => Result.SkipReturn()),
                    select.Select(it =>
                    {
                        SetSelected(it);
                        return Result.ReturnWithSelect(it);
                    }),
                    mark.Select(it =>
                    {
                        _items.Where(i => i.Descriptor.Path == it.Path).ForEach(i => i.Marked = !i.Marked, e => e.Log());
                        UpdateMarked();
                        return Result.ReturnWithMark(it);
                    }),
                    delete.Select(it => Result.ReturnWithDelete(new[] { it })),
                    showInFolder.Select(Result.ReturnWithShowInFolder))
                .FinallySafe(track.Dispose, e => e.Log());
        }

        public ArchiveFileDescriptor GetItemForPath(string path) =>
            _items.FirstOrDefault(i => i.Descriptor.Path == path)?.Descriptor;

        public void UpdateDuration(MediaDurationModel model) =>
            _items.Where(i => i.Descriptor.Path == model.Path).ForEach(i => i.UpdateDuration(model.Duration), e => e.Log());

        private void SetSelected(ArchiveFileDescriptor descr) =>
            _items.ForEach(i => i.Selected = i.Descriptor.Path == descr.Path, e => e.Log());

        private void UpdateMarked()
        {
            var marked = _items.Count(i => i.Marked);
            IsAllMarked = marked == 0 ? false : marked == _items.Count ? true : (bool?) null;
        }

        /// <summary>
        /// Thumbnails fill the view's height at their file's aspect ratio, one after another from
        /// the left; the scroll offset stays between the first and the last thumbnail. Before the
        /// view has a size every file counts as visible.
        /// </summary>
        private void Layout()
        {
            var height = _size.Height;
            var x = 0d;
            foreach (var item in _items)
            {
                item.Height = height;
                item.Width = height * item.Descriptor.AspectRatio;
                item.StartPositionY = 0;
                item.StartPositionX = x;
                x += item.Width + Gap;
            }

            _offset = Math.Max(0, Math.Min(_offset, x - _size.Width));
            _items.ForEach(i => i.StartPositionX -= _offset, e => e.Log());
            _subjVisible.OnNext(_size.Width <= 0
                ? _items.ToArray()
                : _items.Where(i => i.StartPositionX + i.Width >= 0 && i.StartPositionX <= _size.Width).ToArray());
        }

        private static ImageSource ToImage(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            {
                var frame = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                frame.Freeze();
                return frame;
            }
        }
    }
}
