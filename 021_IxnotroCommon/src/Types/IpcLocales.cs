/*
 * Serializable locale list numbered 0 to 8 in declaration order.
 */
using System;

namespace Ixnotro.Common.Types
{
	[Serializable]
	public enum IpcLocales
	{
		ch_Ch = 0,
		da_DA,
		de_DE,
		en_EN,
		es_ES,
		fa_IR,
		it_IT,
		ru_RU,
		tr_TR
	}
}
