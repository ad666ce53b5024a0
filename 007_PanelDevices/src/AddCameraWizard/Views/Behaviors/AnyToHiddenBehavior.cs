/*
 * Sets the attached element to Hidden while Items has any element and to Visible when it is empty.
 * It recomputes on every change of the collection.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using Loggers;
using UtilsWpf;
using UtilsDisposables;
using System.Reactive.Linq;
using System.Reactive;

namespace PanelDevices.AddCameraWizard.Views.Behaviors
{
    internal class AnyToHiddenBehavior: ReloadBehavior<FrameworkElement>
    {
        public static readonly DependencyProperty ItemsProperty = PropDpEx.Register(nameof(Items));

        public ICollection Items
        {
            get { return (ICollection)GetValue(ItemsProperty); }
            set { SetValue(ItemsProperty, value); }
        }

        public AnyToHiddenBehavior() : base(ItemsProperty)
        {

        }

        /// <summary>
        /// StartWith makes the check run once right away, before any change arrives. If Items is
        /// not INotifyCollectionChanged, including null, the failure is logged, an empty track is
        /// returned, and visibility is left alone.
        /// </summary>
        protected override IDisposable RunAction()
        {
            var track = new CompositeTrack();
            if (Items is INotifyCollectionChanged collectionChanged)
            {
                return collectionChanged
                    .ObserveCollectionChanged()
                    .Select(_=>Unit.Default)
                    .StartWith(Unit.Default)
                    .Subscribe(_ =>
                        {
                            // Hidden rather than Collapsed, so the element keeps its layout space.
                            AssociatedObject.Visibility = Items.Count > 0 ? Visibility.Hidden : Visibility.Visible;
                        }, e => e.Log(),
                        track);
            }
            else
                "Items is not INotifyCollectionChanged".Log();

            return track;
        }
    }
}
