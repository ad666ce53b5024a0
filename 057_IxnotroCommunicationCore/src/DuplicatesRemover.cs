/*
 * Keeps a function that reads an item's string id, a test for whether two items match, and a
 * per-channel map of item arrays that starts empty.
 */
using System;
using System.Collections.Generic;
using Ixnotro.Common.Types;
using UtilsCommon;

namespace Ixnotro.Communication.Core
{
	class DuplicatesRemover<T>
	{
		readonly Func<T, string> _getId;
		readonly Func<T, T, bool> _comparer;

		Dictionary<Id<ICoreChannelConfigModel>, T[]> _hash = new Dictionary<Id<ICoreChannelConfigModel>, T[]>();

		public DuplicatesRemover(Func<T, string> getId, Func<T, T, bool> comparer)
		{
			_getId = getId;
			_comparer = comparer;
		}
	}
}
