/*
 * A class whose only member is a private Match method taking a Guid.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Ixnotro.Storage.Interfaces.Types
{
  public class StorageResult
  {
 
    void Match(Guid requestSnapshot)
    {
      
    }
  }
}
