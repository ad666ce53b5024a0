/*
 * Operating system kinds numbered 0 to 2, with Windows as the default.
 */
namespace Ixnotro.Common.Types
{
  public enum OsType
  {
    Windows = 0,
    Linux = 1,
    MacOs = 2
  }
}
