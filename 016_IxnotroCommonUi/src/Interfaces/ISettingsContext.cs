using System;

namespace Ixnotro.Common.Ui.Interfaces
{
  /// <summary>
  /// The settings pages that one settings dialog shows together.
  /// </summary>
  public interface ISettingsContext : IDisposable
  {
    IGeneralSettings[] SettingsPresenters { get; }
  }
}
