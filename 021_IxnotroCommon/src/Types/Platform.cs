/*
 * Processor architecture kinds numbered 0 to 3, with x86 as the default.
 */
namespace Ixnotro.Common.Types
{
  public enum Platform
  {
    x86 = 0,
    x64 = 1,
    arm86 = 2,
    arm64 = 3
  }
}
