/*
 * Helpers that register WPF dependency properties, taking the property type and owner type from a
 * CLR property found by reflection on the calling class. The caller is located with new
 * StackFrame(1), the frame that invoked the helper, which is usually the owner's static field
 * initializer or static constructor. The helper must therefore be called directly from the owner
 * type; a call made from elsewhere searches that other type. The name comes from a string, from
 * [CallerMemberName], or from a lambda read through NameCatcher. Change callbacks adapt the WPF
 * (object, args) signature to typed instance actions.
 */
using System;
using System.Diagnostics;
using System.Dynamic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace UtilsWpf {
    public static class PropDpEx {
        /// <summary>
        /// The callback asks 'updated' for an action on the changed instance and calls it with the
        /// new value; a null action is skipped. For example, updated = o =&gt; o.OnCaption calls
        /// o.OnCaption(newValue). Here def is not converted, so it must already be of the
        /// property's type.
        /// </summary>
        public static DependencyProperty Register<T, V>(this string name, V def, Func<T, Action<V>?> updated) where T : DependencyObject {
            // GetProperty with no binding flags finds only public properties. ReflectedType is the
            // type that was searched, so even an inherited property registers with the calling
            // class as owner.
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType, new PropertyMetadata(def, (o, e) => {
                                                                                                                 updated.Invoke((T) o)?.Invoke((V) e.NewValue);
                                                                                                             }));
        }

        /// <summary>
        /// The same as above without a default, so WPF uses the default value of the property's
        /// type.
        /// </summary>
        public static DependencyProperty Register<T, V>(this string name, Func<T, Action<V>?> updated) where T : DependencyObject {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType, new PropertyMetadata((o, e) => {
                                                                                                               updated.Invoke((T) o)?.Invoke((V) e.NewValue);
                                                                                                           }));
        }

        /// <summary>
        /// Untyped form: 'updated' receives the instance as object, and the action it returns takes
        /// no arguments, so any new value must be read back from the instance.
        /// </summary>
        public static DependencyProperty Register(this string name, Func<object, Action?> updated) {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType, new PropertyMetadata((o, e) => { updated.Invoke(o)?.Invoke(); }));
        }

        public static DependencyProperty Register(this string path) {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(path);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(path, p.PropertyType, p.ReflectedType);
        }

        /// <summary>
        /// Unlike the callback overloads, this form converts its default to the property type
        /// before registering.
        /// </summary>
        public static DependencyProperty Register<T>(this string name, T defValue) {
            var p = new StackFrame(1).GetMethod()?.DeclaringType?.GetProperty(name);
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType, new PropertyMetadata(Default(defValue, p.PropertyType)));
        }

        // The generic arguments name the value type, the owner or both, in either order; the
        // registered type always comes from the CLR property. Without a name (a field
        // initializer), the field name less its "Property" suffix is the property name.
        public static DependencyProperty Register<T>([CallerMemberName] string name = "") =>
            Register(new StackFrame(1).GetMethod()?.DeclaringType, name, null, null);

        public static DependencyProperty Register<T1, T2>([CallerMemberName] string name = "") =>
            Register(new StackFrame(1).GetMethod()?.DeclaringType, name, null, null);

        /// <summary>
        /// def arrives boxed and is converted to the property type; a null def registers with no
        /// explicit default.
        /// </summary>
        public static DependencyProperty Register<T1, T2>(this string name, object def) =>
            Register(new StackFrame(1).GetMethod()?.DeclaringType, name, def, null);

        /// <summary>
        /// A plain pass-through with no reflection; the caller supplies the type and the owner.
        /// </summary>
        public static DependencyProperty Register(this string name, Type type, Type owner, PropertyChangedCallback changed) =>
            DependencyProperty.Register(name, type, owner, new PropertyMetadata(changed));

        // Lambda forms: o => o.Caption names the property; the optional second lambda,
        // o => o.SetCaption, names an instance method called with each new value.
        public static DependencyProperty Register(Func<dynamic, object> property) =>
            Register(new StackFrame(1).GetMethod()?.DeclaringType, NameCatcher.Of(property), null, null);

        /// <summary>
        /// The change method is looked up by name among the caller's public and non-public instance
        /// methods. If none is found, method is null and the callback does nothing. Invoke passes
        /// exactly one argument, so the method must take one parameter, and the name must not be
        /// overloaded, since GetMethod throws AmbiguousMatchException when more than one method
        /// matches.
        /// </summary>
        public static DependencyProperty Register(Func<dynamic, object> property, Func<dynamic, object> changed) {
            var owner = new StackFrame(1).GetMethod()?.DeclaringType;
            var method = owner?.GetMethod(NameCatcher.Of(changed), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return Register(owner, NameCatcher.Of(property), null, (o, e) => method?.Invoke(o, new[] { e.NewValue }));
        }

        /// <summary>
        /// The name is tried as given first. Only if that fails is a trailing "Property" removed,
        /// and the variable is reassigned, so the property registers under the shorter name; for
        /// example, CaptionProperty registers as "Caption".
        /// </summary>
        private static DependencyProperty Register(Type? owner, string name, object? def, PropertyChangedCallback? changed) {
            var p = owner?.GetProperty(name);
            if( p == null && name.EndsWith("Property") ) p = owner?.GetProperty(name = name.Substring(0, name.Length - "Property".Length));
            if( p?.PropertyType == null || p.ReflectedType == null ) return (DependencyProperty) DependencyProperty.UnsetValue;
            // Without a default, the metadata carries only the callback, which may be null.
            return DependencyProperty.Register(name, p.PropertyType, p.ReflectedType,
                def == null ? new PropertyMetadata(changed) : new PropertyMetadata(Default(def, p.PropertyType), changed));
        }

        // A default of another type (an int for a double property) is converted to the property type.
        private static object? Default(object? def, Type type) =>
            def == null || type.IsInstanceOfType(def) ? def : Convert.ChangeType(def, Nullable.GetUnderlyingType(type) ?? type);

        /// <summary>
        /// Passed to the lambda as its dynamic argument, so o.Caption calls TryGetMember, which
        /// records "Caption" and returns null. Because the read returns null, only one member
        /// access per lambda works.
        /// </summary>
        private class NameCatcher : DynamicObject {
            private string _name = "";

            public static string Of(Func<dynamic, object> member) {
                var catcher = new NameCatcher();
                // The lambda's result is discarded; if the lambda reads no member, the name stays
                // empty.
                member(catcher);
                return catcher._name;
            }

            public override bool TryGetMember(GetMemberBinder binder, out object? result) {
                _name = binder.Name;
                result = null;
                return true;
            }
        }
    }
}
