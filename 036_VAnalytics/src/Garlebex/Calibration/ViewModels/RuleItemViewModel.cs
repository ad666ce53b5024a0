/*
 * Holds one group of rules of a single kind, such as tripwires, zones or speed wires, and keeps
 * track of which one is selected. Every change to the list goes through Add or Delete, which
 * publish a fresh array snapshot on a replay subject of size one, so a late subscriber still
 * receives the current contents. Selection is exclusive within the group: Select clears every item
 * before marking the new one. The parent page's selection is passed down through ParentSelected so
 * that items can combine it with their own state.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Subjects;
using System.Windows;
using Loggers;
using UtilsCommon;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public abstract class RuleItemViewModel : DependencyObject
    {
        #region Properties

        public static readonly DependencyProperty SelectedProperty = UtilsWpf.PropDpEx.Register<RuleViewModel?>();
        public abstract string Title { get; }


        /// <summary>
        /// Null means no rule in this group is selected.
        /// </summary>
        public RuleViewModel? Selected { get => (RuleViewModel?)GetValue(SelectedProperty); set => SetValue(SelectedProperty, value); }
        public ObservableCollection<RuleViewModel> Items { get; }
        /// <summary>
        /// Buffers only the most recent snapshot; each emitted array is a copy, so later changes to
        /// Items do not alter arrays already sent.
        /// </summary>
        private readonly ISubject<RuleViewModel[]> _subjCollectionChanged = new ReplaySubject<RuleViewModel[]>(1);
        public IObservable<RuleViewModel[]> ObserveCollectionChanged => _subjCollectionChanged;
        public IObservableCommand<Type> AddItemCommand { get; }

        #endregion

        #region Constructor

        protected RuleItemViewModel(RuleViewModel[] items, IObservableCommand<Type> AddItemCommand)
        {
            Items = new ObservableCollection<RuleViewModel>(items);
            // Seeds the subject so that subscribers receive the starting list even if Add or
            // Delete is never called.
            _subjCollectionChanged.OnNext(Items.ToArray());
            this.AddItemCommand = AddItemCommand;
        }

        #endregion

        #region Public methods

        public void Add(RuleViewModel item)
        {
            Items.Add(item);
            _subjCollectionChanged.OnNext(Items.ToArray());
        }

        public void Delete(RuleViewModel item)
        {
            // ObservableCollection.Remove removes only the first matching occurrence and does
            // nothing if the item is absent; a snapshot is published in both cases.
            Items.Remove(item);
            _subjCollectionChanged.OnNext(Items.ToArray());

            // When the removed rule was the selected one, selection moves to the first remaining
            // rule, or to null if the group is now empty.
            if (Selected == item)
            {
                Select(Items.FirstOrDefault());
            }
        }

        public void ParentSelected(bool select)
        {
            Items.ForEach(i => i.ParentSelect(select), e => e.Log());
        }

        public void Select(RuleViewModel item)
        {
            // Every item is deselected first, so at most one item in the group stays marked after
            // this call.
            Items.ForEach(i => i.Select(false), e => e.Log());

            SetValue(RuleItemViewModel.SelectedProperty, item);

            // A null item just leaves the group with nothing selected.
            if (item != null)
            {
                item.Select(true);
            }
        }

        public void Enable(bool enable)
        {
            Items.ForEach(i => i.Enable(enable), e => e.Log());
        }

        #endregion
    }
}
