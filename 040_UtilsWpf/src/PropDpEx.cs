using System;
using System.Diagnostics;
using System.Windows;

namespace UtilsWpf {
    /// <summary>
    /// Registers a dependency property named after a CLR property of the caller's declaring type,
    /// found through the stack frame.
    /// </summary>
    public static class PropDpEx {
        public static DependencyProperty Register<T, V>(this string name, V def, Func<T, Action<V>?> updated) where T : DependencyObject {
            // StackFrame(1) is the caller, so these methods must be called straight from the
            // owner's static initializer; inlining or a wrapper method would find the wrong type.
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            // If no property of that name exists, UnsetValue cast to DependencyProperty is
            // returned in place of registering.
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType, new PropertyMetadata(def, (o, e) => {
                                                                                                                 // The callback asks the owner for an action and
                                                                                                                 // calls it with the new value; a null action is
                                                                                                                 // skipped.
                                                                                                                 updated.Invoke((T) o)?.Invoke((V) e.NewValue);
                                                                                                             }));
        }

        public static DependencyProperty Register<T, V>(this string name, Func<T, Action<V>?> updated) where T : DependencyObject {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType, new PropertyMetadata((o, e) => {
                                                                                                               updated.Invoke((T) o)?.Invoke((V) e.NewValue);
                                                                                                           }));
        }

        public static DependencyProperty Register(this string name, Func<object, Action?> updated) {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType, new PropertyMetadata((o, e) => { updated.Invoke(o)?.Invoke(); }));
        }

        public static DependencyProperty Register(this string name) {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType);
        }

        public static DependencyProperty Register<T>(this string name, T defValue) {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            // Here the property type comes from T, not the CLR property, so the two must match or
            // WPF rejects the default.
            return DependencyProperty.Register(name, typeof(T), p.ReflectedType, new PropertyMetadata(defValue));
        }
    }
}
