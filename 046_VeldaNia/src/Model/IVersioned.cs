namespace VeldaNia.Model
{
    /// <summary>
    /// A reader or object that knows the format version of the data it carries.
    /// </summary>
    public interface IVersioned
    {
        int Version { get; }
    }
}
