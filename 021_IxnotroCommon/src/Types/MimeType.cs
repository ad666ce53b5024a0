/*
 * Serializable media kind: Video is 0 and Image is 1.
 */
using System;

namespace Ixnotro.Common.Types
{
  [Serializable]
  public enum MimeType
  {
    Video = 0,
    Image = 1
  }
}
