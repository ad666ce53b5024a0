/*
 * Base contract for brand behaviours, each naming the interface type it serves.
 */
using System;

namespace BrandContract
{

    public interface IBrandSpecific
    {
        Type SpecificType { get; }
    }
}
