/*
 * Common base for a single rule: identity (Id, Guid), a bindable Name and Selected flag, and the
 * shared select and delete commands supplied by the owner. Subclasses own the drawn shape and
 * implement selection, enabling and renaming against it. ParentSelected records whether the page
 * that contains the rule is active, so subclasses can combine it with Selected.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UtilsWpf;

#nullable enable

namespace Garlebex.Calibration.ViewModels
{
    public abstract class RuleViewModel : DependencyObject
    {
        #region Properties

        public static readonly DependencyProperty NameProperty = PropDpEx.Register<string>();
        public static readonly DependencyProperty SelectedProperty = PropDpEx.Register<bool>();

        /// <summary>
        /// A rule may cover more than one detection line; for example, a speed wire reports the ids
        /// of both of its lines.
        /// </summary>
        public abstract int[] Ids { get; }

        public IObservableCommand<RuleViewModel> DeleteCommand { get; }
        public IObservableCommand<RuleViewModel> SelectCommand { get; }
        public string Name { get => (string)GetValue(NameProperty); set => SetValue(NameProperty, value); }
        public int Id { get; }
        public Guid Guid { get; }
        public bool Selected { get => (bool)GetValue(SelectedProperty); set => SetValue(SelectedProperty, value); }
        public ICommand SetNameCommand { get; }


        /// <summary>
        /// Written by ParentSelect; false until the containing page has been selected at least
        /// once.
        /// </summary>
        protected bool ParentSelected { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Only the name property is set here; each subclass passes the name to its own shape when
        /// it builds it after this constructor returns.
        /// </summary>
        protected RuleViewModel(string name, int id, Guid guid, IObservableCommand<RuleViewModel> Select, IObservableCommand<RuleViewModel> Delete)
        {
            Guid = guid;
            Id = id;
            Name = name;
            DeleteCommand = Delete;
            SelectCommand = Select;
            // Renaming updates the bound Name and then the drawn label through SetShapeName,
            // keeping the two in step. A null CanExecute delegate is passed.
            SetNameCommand = new SimpleCommand<string>(n =>
            {
                SetValue(RuleViewModel.NameProperty, n);
                SetShapeName(n);
            }, null);
        }

        #endregion

        #region Public methods

        public abstract void Select(bool select = true);
        public abstract void Enable(bool select = true);
        public abstract void ParentSelect(bool select = true);
        public abstract void SetShapeName(string shapeName);

        #endregion
    }
}
