/*
 * Defines the three license light states, an immutable license record built on them, and
 * conversions to and from a mutable data class. The record derives its flags from the state:
 * Logged is false only for NotLogged, and Valid is false only for NeedConfirmation, so an Active
 * license is both logged and valid. UpdateId and RestoreId join and split a guid and an id around
 * an underscore.
 */
using System;
using System.Linq;

namespace ValvoNia.Interfaces.Types
{
    [Serializable]
    public enum LicenseLightStates
    {
        Active,
        NeedConfirmation,
        NotLogged
    }

    [Serializable]
    public sealed class LightLicense
    {
        public LightLicense(string id, string userName, string email, LicenseLightStates licenseLightState)
        {
            // Only the id is trimmed, and a null id stays null.
            Id = id?.Trim();
            UserName = userName;
            LicenseLightState = licenseLightState;
            Email = email;
        }

        public string Id { get; }
        public string Email { get; }
        public string UserName { get; }
        public LicenseLightStates LicenseLightState { get; }

        public override string ToString()
        {
            return $"licensed to: {UserName} ({Email})";
        }

        public string Key => "LightVersion";
        public bool IsLight => true;
        public bool Logged => LicenseLightState != LicenseLightStates.NotLogged;
        public bool Valid => LicenseLightState != LicenseLightStates.NeedConfirmation;
        public bool Hide => false;

        public static string UpdateId(string guid, string id)
        {
            return $"{guid}_{id}";
        }

        public static string RestoreId(string id)
        {
            // For a non-null id, Split returns at least one element, so this yields the text
            // before the first underscore; for "abc_12" it returns "abc".
            return id.Split('_').FirstOrDefault() ?? id;
        }
    }

    public static class LightLicenseEx
    {
        public static LightLicense Convert(this LightLicenseData model)
        {
            return new LightLicense(model.Id, model.UserName, model.Email, model.LicenseLightState);
        }

        public static LightLicenseData Convert(this LightLicense model)
        {
            return new LightLicenseData()
            {
                Id = model.Id,
                UserName = model.UserName,
                Email = model.Email,
                LicenseLightState = model.LicenseLightState
            };
        }
    }
}
