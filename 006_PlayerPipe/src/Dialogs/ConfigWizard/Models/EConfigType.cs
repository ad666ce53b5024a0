/*
 * Enum of five config kinds; None is first, so default(EConfigType) is None.
 */
using Ixnotro.Storage.Configs;
using Player.Pipe.Dialogs.ChannelInfoSettings.Models;

namespace Player.Pipe.Dialogs.ConfigWizard.Models
{
  public enum EConfigType
  {
    None, VehiclesPeople, People, FaceDetect, Other
  }
}
