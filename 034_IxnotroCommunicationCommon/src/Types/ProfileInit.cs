/*
 * Read-only profile description holding an identifier, preset type, enabled flag, name and
 * AI-support flag.
 */
using Ixnotro.Common.Models;

namespace Ixnotro.Communication.Common.Types
{
    public class ProfileInit
    {
        public string Id { get; }
        public PresetTypes PresetType { get; }
        public bool Enabled { get; }
        public string Name { get; }
        public bool SupportsAi { get; }

        /// <summary>
        /// The parameter order differs from the property order: supportsAi comes second, so
        /// positional callers must follow this signature.
        /// </summary>
        public ProfileInit(string id, bool supportsAi, PresetTypes presetType, bool enabled, string name)
        {
            SupportsAi = supportsAi;
            Id = id;
            PresetType = presetType;
            Enabled = enabled;
            Name = name;
        }
    }
}
