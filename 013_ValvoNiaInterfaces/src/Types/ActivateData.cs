/*
 * Carries a user's activation details as a mutable, serializable object: user id, name, email,
 * password and license light state.
 */
using System;

namespace ValvoNia.Interfaces.Types
{
    [Serializable]
    public class ActivateData
    {
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public LicenseLightStates Status { get; set; }
        public ActivateData() { }
        /// <summary>
        /// The parameters come in a different order from the properties: email is first and the
        /// user id fourth.
        /// </summary>
        public ActivateData(string email, string name, string password, string userId, LicenseLightStates stat)
        {
            UserId = userId;
            Email = email;
            Password = password;
            Name = name;
            Status = stat;
        }
    }
}
