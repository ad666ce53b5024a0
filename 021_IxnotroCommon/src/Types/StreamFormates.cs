namespace Ixnotro.Common.Types
{
  /// <summary>
  /// Available stream formats to video decoding
  /// </summary>
  public enum StreamFormates
  {
    /// <summary>
    /// Auto is the default value 0.
    /// </summary>
    Auto = 0,
    MJPEG = 1
  }
}
