/*
 * Holds the settings objects passed in, replacing a null array with an empty one. After Dispose,
 * SettingsPresenters returns null.
 */
using Ixnotro.Common.Ui.Interfaces;

namespace Ixnotro.Common.Ui
{
  public class SettingsContext : ISettingsContext
  {
    public SettingsContext(params IGeneralSettings[] presenters)
    {
      SettingsPresenters = presenters ?? new IGeneralSettings[0];
    }

    public IGeneralSettings[] SettingsPresenters { get; private set; }

    public void Dispose()
    {
      SettingsPresenters = null;
    }
  }
}
