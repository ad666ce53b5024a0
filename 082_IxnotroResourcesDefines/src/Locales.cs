using System;

namespace Ixnotro.Resources.Defines
{
	/// <summary>
	/// UI languages; each has a Culture.*.xaml dictionary in the resources assembly. English is 0,
	/// the default of a fresh config.
	/// </summary>
	[Serializable]
	public enum Locales
	{
		EnEN = 0,
		ZhCN,
		DaDK,
		DeDE,
		EsES,
		FaIR,
		ItIT,
		RuRU,
		TrTR
	}
}
