/*
 * Defines the light license as a mutable data record and an immutable LicenseState, with extension
 * methods copying between them field by field. The immutable form derives its flags from the state
 * enum: Rejected means not logged in, NeedConfirmation means not valid, and Active is both.
 */
using ValvoNia.Interfaces.Types;

namespace Ixnotro.Light.ValvoNia.Models
{
    public class LightLicenseData
    {
        public string Id { get; set; }
        public string Email { get; set; }

        public string UserName { get; set; }

        public LicenseLightStates LicenseLightState { get; set; }
    }

    public sealed class LightLicense : LicenseState
    {
        public override string Id { get; }

        public override string Email { get; }

        public override string UserName { get; }
        public LicenseLightStates LicenseLightState { get; }

        public LightLicense(string id, string userName, string email, LicenseLightStates licenseLightState)
        {
            // Only the id is trimmed and a null id stays null, so converting back to
            // LightLicenseData yields the trimmed id.
            Id = id?.Trim();
            UserName = userName;
            LicenseLightState = licenseLightState;
            Email = email;
        }

        public override string Key => "LightVersion";
        public override bool IsLight => true;

        public override bool Logged => LicenseLightState != LicenseLightStates.Rejected;
        /// <summary>
        /// Rejected still counts as Valid, since only NeedConfirmation fails this check; Logged is
        /// what excludes it.
        /// </summary>
        public override bool Valid => LicenseLightState != LicenseLightStates.NeedConfirmation;
        public override bool Hide => false;
    }

    static class LightLicenseEx
    {
        public static LightLicense Convert(this LightLicenseData model)
        {
            return new LightLicense(model.Id, model.UserName, model.Email, model.LicenseLightState);
        }

        public static LightLicenseData Convert(this LightLicense model)
        {
            return new LightLicenseData { Id = model.Id, UserName = model.UserName, Email = model.Email, LicenseLightState = model.LicenseLightState };
        }
    }

    public enum LicenseLightStates
    {
        Active,
        Rejected,
        NeedConfirmation,
    }
}
