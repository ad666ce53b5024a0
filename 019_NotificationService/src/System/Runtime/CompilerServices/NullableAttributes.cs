/*
 * Declares two internal attributes in System.Runtime.CompilerServices that carry nullability data
 * as bytes: one holds an array of flags, the other a single flag.
 */
namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        /// <summary>
        /// Wraps the single byte in a one-element array, so NullableFlags is an array under either
        /// constructor.
        /// </summary>
        public NullableAttribute(byte e)
        {
            this.NullableFlags = new[] { e };
        }

        public NullableAttribute(byte[] e)
        {
            // The array is stored as given, not copied.
            this.NullableFlags = e;
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Delegate | AttributeTargets.Struct | AttributeTargets.Interface, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableContextAttribute : Attribute
    {
        public readonly byte Flag;

        public NullableContextAttribute(byte e)
        {
            this.Flag = e;
        }
    }
}
