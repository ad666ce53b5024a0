/*
 * Serializable rendering mode choice; DrawingContext is 0 and therefore the default.
 */
using System;

namespace Ixnotro.Common.Types
{
  [Serializable]
  public enum PlayerTypeIpc
  {
    DrawingContext = 0,
    WrietableBitmap = 1
  }
}
