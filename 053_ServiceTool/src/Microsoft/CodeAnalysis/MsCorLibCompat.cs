/*
 * Declares the attribute types the C# compiler emits for nullable reference annotations, such as
 * the ServiceController? variable used elsewhere, so they compile when the referenced core library
 * does not provide them. EmbeddedAttribute is the marker the compiler expects on such locally
 * declared attribute types.
 */
using System;

namespace Microsoft.CodeAnalysis
{
    internal sealed class EmbeddedAttribute : Attribute
    {
        public EmbeddedAttribute() : base() { }
    }
}
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        /// <summary>
        /// Holds one flag byte per type position in the annotated signature, in the order the
        /// compiler writes them.
        /// </summary>
        public readonly byte[] NullableFlags;
        /// <summary>
        /// A single flag stands for every type position of the target.
        /// </summary>
        public NullableAttribute(byte flag) => NullableFlags = new byte[] { flag };
        public NullableAttribute(byte[] flags) => NullableFlags = flags;
    }
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        /// <summary>
        /// The default that applies to members of the annotated type or method that carry no
        /// NullableAttribute of their own.
        /// </summary>
        public readonly byte Flag;
        public NullableContextAttribute(byte flag) => Flag = flag;
    }
}
