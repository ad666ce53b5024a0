using System;

namespace Ixnotro.Common.Utils.HardwareInfo
{
	/// <summary>
	/// Source of CPU load figures and one-time system data.
	/// </summary>
	public interface IHardwareInfo
	{
		/// <summary> averaged current CPU load </summary>
		float GetAverageCpu();

		/// <summary> WMI current CPU load for diferrent cores </summary>
		float[] GetCpuStates();

		/// <summary>
		/// get Init data WMI
		/// OS name
		/// Memory size
		/// Count of CPU atm
		/// </summary>
		IObservable<CpuData> ObserveCpuData { get; }
	}
}
