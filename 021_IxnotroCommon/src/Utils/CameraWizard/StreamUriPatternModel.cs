/*
 * Carries a pattern's fields through SerializationEx: StreamUriPattern.ToString fills it and
 * FromString reads it back.
 */
namespace Ixnotro.Common.Utils.CameraWizard
{
    public class StreamUriPatternModel
    {
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public string Prefix { get; set; }
        public string RightPart { get; set; }
        public int? Port { get; set; }
        public StreamUriPatternType PType { get; set; }
    }
}
