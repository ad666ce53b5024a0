using System.Windows;

namespace Ixnotro.Resources.Theme.OverlappedWindow;

/// <summary>
/// Field order left, top, right, bottom sets the struct's memory layout.
/// </summary>
public struct RECT
{
	/// <summary>
	/// X-coordinate of the upper-left corner
	/// </summary>
	private int _left;

	/// <summary>
	/// Y-coordinate of the upper-left corner
	/// </summary>
	private int _top;

	/// <summary>
	/// X-coordinate of the lower-right corner
	/// </summary>
	private int _right;

	/// <summary>
	/// Y-coordinate of the lower-right corner
	/// </summary>
	private int _bottom;

    #region Public Methods

    // Summary:
    //     Determines whether the specified object is a Rect structure and whether it
    //     is equal to this Rect structure.
    //
    // Parameters:
    //   obj:
    //     Object with which to make the comparison.
    //
    // Returns:
    //     true if the object is an instance of Rect and if it has the same value as
    //     this Rect structure; otherwise, false.
    public override bool Equals(object obj)
    {
        try
        {
            // Unboxing needs obj to be a boxed RECT; any other type throws InvalidCastException,
            // which is caught below.
            RECT rect = (RECT)obj;
            return ((((rect._bottom == this._bottom) && (rect._left == this._left)) && (rect._right == this._right)) && (rect._top == this._top));
        }
        catch (System.InvalidCastException)
        {
            return false;
        }
    }

    /// <summary>
    /// This method performs a bitwise conversion of i to a 16-bit signed integer.
    /// </summary>
    /// <param name="i"></param>
    public static int LOWORD(int i)
    {
        // Keeps the low 16 bits and sign-extends them: 0x12345 gives 0x2345, 0x8000 gives -32768.
        return (short)(i & 0xffff);
    }

    // Summary:
    //     Produces a hash value.
    //
    // Returns:
    //     Returns a hash code for the current Rect structure.
    public override int GetHashCode()
    {
        // Left=1, right=2, top=0, bottom=3 gives (0x10000|2) ^ 3 = 0x10001.
        return ((((this._left << 16) | LOWORD(this._right)) ^ ((this._top << 16) | LOWORD(this._bottom))));
    }

    #endregion
}
