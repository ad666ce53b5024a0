/*
 * Holds chunk size and archive size as WPF dependency properties. Start merges the streams built
 * for both properties and maps every element to Unit, so owners learn only that a value changed
 * and must read ChunkSize or ArchiveSize back when they need the number.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;

using UtilsDisposables;

using UtilsWpf;

namespace Player.Pipe.Dialogs.RecordingSettings.ViewModels
{
    internal class StorageSettingsViewModel : DependencyObject
    {
        #region Public Properties

        public int ChunkSize
        {
            get => (int)GetValue(ChunkSizeProperty);
            set => SetValue(ChunkSizeProperty, value);
        }

        public int ArchiveSize
        {
            get => (int)GetValue(ArchiveSizeProperty);
            set => SetValue(ArchiveSizeProperty, value);
        }

        #endregion

        #region Data

        public static readonly DependencyProperty ChunkSizeProperty = PropDpEx.Register(nameof(ChunkSize));
        public static readonly DependencyProperty ArchiveSizeProperty = PropDpEx.Register(nameof(ArchiveSize));

        #endregion

        #region Public methods

        /// <summary>
        /// Because the two streams are merged, the result completes only after both property
        /// streams complete.
        /// </summary>
        public IObservable<Unit> Start() =>
            FrameworkElementEx.FromDependencyProperty<int>(this, ChunkSizeProperty).Select(_ => Unit.Default).Merge(
            FrameworkElementEx.FromDependencyProperty<int>(this, ArchiveSizeProperty).Select(_ => Unit.Default));

        #endregion
    }
}
