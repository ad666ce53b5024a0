/*
 * Lists the two calibration pages, region of interest and rules, with fixed values 0 and 1.
 */
namespace Garlebex.Calibration.ViewModels
{
    public enum ECalibrationPage
    {
        ROI = 0,
        Rules = 1,
    }
}
