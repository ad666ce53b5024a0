// Stand-in for the Microsoft.Xaml.Behaviors.Wpf package, which no registry here serves: the
// behaviour base classes, the attached Interaction.Behaviors collection that attaches them in
// XAML and Core.ActionCommand, as the product's code uses them.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/xaml/behaviors", "Microsoft.Xaml.Behaviors.Core")]

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Attaches to one object of the associated type at a time.
    /// </summary>
    public abstract class Behavior : Animatable
    {
        private readonly Type _associatedType;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        protected DependencyObject AssociatedObject { get; private set; }

        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObject)
                return;
            if (AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached to another object.");
            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
                throw new InvalidOperationException($"The behavior attaches to {_associatedType.Name} only.");
            AssociatedObject = dependencyObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }

        /// <summary>Hook for subclasses: runs after AssociatedObject is set.</summary>
        protected virtual void OnAttached() { }

        /// <summary>Hook for subclasses: runs while AssociatedObject is still set.</summary>
        protected virtual void OnDetaching() { }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable) Activator.CreateInstance(GetType());
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected new T AssociatedObject => (T) base.AssociatedObject;
    }

    /// <summary>
    /// Behaviours of one object: those added while it is attached are attached at once, removed
    /// ones are detached.
    /// </summary>
    public sealed class BehaviorCollection : FreezableCollection<Behavior>
    {
        private readonly List<Behavior> _attached = new List<Behavior>();

        public BehaviorCollection()
        {
            ((INotifyCollectionChanged) this).CollectionChanged += OnCollectionChanged;
        }

        internal DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject dependencyObject)
        {
            AssociatedObject = dependencyObject;
            Sync();
        }

        internal void Detach()
        {
            AssociatedObject = null;
            Sync();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Sync();
        }

        /// <summary>
        /// Detaches what left the collection (or everything once detached) and attaches the rest.
        /// </summary>
        private void Sync()
        {
            foreach (var b in _attached.ToArray())
                if (AssociatedObject == null || !Contains(b))
                {
                    b.Detach();
                    _attached.Remove(b);
                }
            if (AssociatedObject == null)
                return;
            foreach (var b in this)
                if (!_attached.Contains(b))
                {
                    b.Attach(AssociatedObject);
                    _attached.Add(b);
                }
        }

        protected override Freezable CreateInstanceCore()
        {
            return new BehaviorCollection();
        }
    }

    public static class Interaction
    {
        /// <summary>
        /// Registered under another name so that XAML goes through GetBehaviors, which creates
        /// the collection on first use.
        /// </summary>
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction),
            new FrameworkPropertyMetadata(OnBehaviorsChanged));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection) obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection();
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }

        private static void OnBehaviorsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            (args.OldValue as BehaviorCollection)?.Detach();
            (args.NewValue as BehaviorCollection)?.Attach(obj);
        }
    }
}
