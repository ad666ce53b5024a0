/*
 * Carries a config type and its processing flag for ConfigProcessingNotifier.
 */
using System;

namespace Ixnotro.Common.Configs
{
	public class LoadingType
	{
		public Type DataType { get; }
		public bool State { get; }
		public LoadingType( Type t, bool s )
		{
			DataType = t;
			State = s;
		}
	}
}
