/*
 * Holds a name and password pair that is set once in the constructor and is read-only afterwards.
 */
using System;

namespace ValvoNia.Interfaces.Types
{
    [Serializable]
    public class ActivateModel
    {
        public string Name { get; }
        public string Password { get; }
        public ActivateModel(string name, string password)
        {
            Name = name;
            Password = password;
        }
    }
}
