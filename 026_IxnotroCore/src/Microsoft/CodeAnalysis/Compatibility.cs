/*
 * Declares, inside this assembly, the attribute types that C# nullable reference type annotations
 * are stored with, for target frameworks that do not provide them. All are internal and sealed, so
 * they stay invisible to other assemblies.
 */
using System;
// ReSharper disable ClassNeverInstantiated.Local
// ReSharper disable UnusedType.Global
// ReSharper disable UnusedType.Local

// ReSharper disable once CheckNamespace
namespace Microsoft.CodeAnalysis
{
    /// <summary>
    /// An empty marker attribute with no members.
    /// </summary>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }
}

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// One flag per type position: 0 oblivious, 1 not annotated, 2 annotated.
        /// </summary>
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte flag)
        {
            // A single flag is wrapped in a one-element array, so readers can always read
            // NullableFlags as an array.
            this.NullableFlags = new byte[1] { flag };
        }

        public NullableAttribute(byte[] flags)
        {
            // Stores the given array as is; it is not copied here.
            this.NullableFlags = flags;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// The default nullability flag for the declarations within the marked scope.
        /// </summary>
        public readonly byte Flag;

        public NullableContextAttribute(byte flag)
        {
            this.Flag = flag;
        }
    }
}
