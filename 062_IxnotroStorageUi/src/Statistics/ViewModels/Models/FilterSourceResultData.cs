/*
 * Wraps a dictionary from Guid keys to int arrays. The dictionary passed in is kept by reference,
 * so later changes to it show through.
 */
using System;
using System.Collections.Generic;
using Ixnotro.Common.Models;
using Ixnotro.Storage.Ui.Statistics.ViewModels.SourceUtils;

namespace Ixnotro.Storage.Ui.Statistics.ViewModels.Models
{
    public class FilterSourceResultData
    {
        public Dictionary<Guid, int[]> Data { get; }
        
        public FilterSourceResultData(Dictionary<Guid, int[]> data)
        {
            Data = data;
        }
    }
}
