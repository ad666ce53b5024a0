using System;
using System.IO;
using System.Windows;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Interfaces.Types;
using UtilsWpf;

namespace VideoArchive.ViewModels.Models
{
    /// <summary>
    /// One row of the events list: the stored event, its metadata file when one was found, and
    /// the row's marks. Rows of the same recording are grouped; one row is the selected one.
    /// </summary>
    internal class EventViewModel : DependencyObject
    {
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register<bool>("Selected", false);
        public static readonly DependencyProperty GroupedProperty = PropDpEx.Register<bool>("Grouped", false);

        public EventViewModel(StorageEventModel model, EventModel meta, string snapshotDir,
            IObservableCommand<EventViewModel> selectCommand)
        {
            Model = model;
            Meta = meta;
            SelectCommand = selectCommand;
            SnapshotPath = model.Snapshot?.FileName == null ? null : Path.Combine(snapshotDir, model.Snapshot.FileName);
        }

        public StorageEventModel Model { get; }

        /// <summary>
        /// Null when the event has no readable metadata file.
        /// </summary>
        public EventModel Meta { get; }

        public IObservableCommand<EventViewModel> SelectCommand { get; }

        /// <summary>
        /// Event time as stored, in UTC.
        /// </summary>
        public DateTime EventTime => Model.EventTime;

        public DateTime LocalTime => Model.EventTime.ToLocalTime();
        public EventTypeModels EventType => Model.EventType;
        public string RecordingName => Model.Recording?.FileName;
        public string SnapshotPath { get; }

        public bool Selected
        {
            get => (bool) GetValue(SelectedProperty);
            set => SetValue(SelectedProperty, value);
        }

        public bool Grouped
        {
            get => (bool) GetValue(GroupedProperty);
            set => SetValue(GroupedProperty, value);
        }
    }
}
