/*
 * Describes one camera stream address template and builds concrete URIs from it. The constructor
 * validates and trims its inputs, and the Is...Required properties ask PatternUriConstructor which
 * placeholders the right part contains. ToUri passes the stored prefix, port and right part, plus
 * the caller's values, to PatternUriConstructor.GetUri. ToString and FromString round-trip the six
 * stored fields through StreamUriPatternModel and SerializationEx.
 */
using System;
using UtilsCommon;
using Ixnotro.Common.Types;

namespace Ixnotro.Common.Utils.CameraWizard
{
    public class StreamUriPattern
    {
        private readonly string _manufacturer;
        private readonly string _model;
        private readonly string _prefix;
        private readonly StreamUriPatternType _streamType;
        private readonly string _rightPart;
        private readonly int? _port;

        public string Text { get; }
        public string Tag { get; }

        public bool IsChannelRequired => PatternUriConstructor.IsParamRequired(PatternUriConstructor.Tags.Channel, _rightPart);

        /// <summary>
        /// Username and password give the same answer: a username, password or auth placeholder in
        /// the right part makes both true.
        /// </summary>
        public bool IsUsernameRequired => AuthRequired();

        public bool IsPasswordRequired => AuthRequired();

        public bool IsWidthRequired => PatternUriConstructor.IsParamRequired(PatternUriConstructor.Tags.Width, _rightPart);

        public bool IsHeightRequired => PatternUriConstructor.IsParamRequired(PatternUriConstructor.Tags.Height, _rightPart);

        public string Manufacturer => _manufacturer;
        public string Model => _model;

        public StreamUriPatternType StreamType => _streamType;
        public string Prefix => _prefix;
        public int? Port => _port;
        public string Uri => _rightPart;

        public bool AuthRequired()
        {
            var passwordIsRequired = PatternUriConstructor.IsParamRequired(PatternUriConstructor.Tags.Password, _rightPart);
            var usernameIsRequired = PatternUriConstructor.IsParamRequired(PatternUriConstructor.Tags.Username, _rightPart);
            var authIsRequired     = PatternUriConstructor.IsParamRequired(PatternUriConstructor.Tags.Auth,     _rightPart);
            return passwordIsRequired || usernameIsRequired || authIsRequired;
        }

        /// <summary>
        /// Goes back through the validating constructor, so serialized data with a blank prefix or
        /// a port outside 1..65535 throws instead of loading.
        /// </summary>
        public static StreamUriPattern FromString(string dat)
        {
            var data = SerializationEx.Deserialize<StreamUriPatternModel>(dat);
            return new StreamUriPattern(data.Manufacturer, data.Model, data.Prefix, data.PType, data.RightPart,
                data.Port);
        }

        public override string ToString()
        {
            var sUriPM = new StreamUriPatternModel
            {
                Manufacturer = _manufacturer,
                Model = _model,
                Port = _port,
                Prefix = _prefix,
                PType = _streamType,
                RightPart = _rightPart
            };

            return SerializationEx.Serialize(sUriPM);
        }

        public StreamUriPattern(string manufacturer, string model, string prefix, StreamUriPatternType streamType, string rightPart, int? port)
        {
            // Only the case where both are blank is rejected, so one may be empty. For example,
            // manufacturer "Axis" with model null gives Text "Axis " with a trailing space.
            if (string.IsNullOrWhiteSpace(manufacturer) && string.IsNullOrWhiteSpace(model))
            {
                throw new ArgumentException("manufacturer and model");
            }
            if (string.IsNullOrWhiteSpace(prefix))
            {
                throw new ArgumentException("prefix");
            }
            // Null means no explicit port. Otherwise only 1..65535 is allowed, so 0 and 65536 both
            // throw.
            if (port != null && (port <= 0 || port >= 65536))
            {
                throw new ArgumentOutOfRangeException("port");
            }

            _manufacturer = (manufacturer ?? "").Trim();
            _model = (model ?? "").Trim();
            _prefix = prefix.Trim();
            _streamType = streamType;
            _rightPart = (rightPart ?? "").Trim();
            _port = port;

            Text = _manufacturer + " " + _model;
            // Tag is the lowercased Text, so "Axis M1011" becomes "axis m1011".
            Tag = Text.ToLower();
        }

        public string ToUri(string ipAddress, string channel, string username, string password, string width, string height)
        {
            if (string.IsNullOrWhiteSpace(ipAddress))
            {
                throw new ArgumentException("ipAddress");
            }
            ipAddress = ipAddress.Trim();
            // A null port is passed as 0. Width, height and channel are passed as given, even when
            // the pattern has no placeholder for them.
            return PatternUriConstructor.GetUri(new PatternData(_prefix, ipAddress, _port ?? 0, _rightPart, width, height, channel), new Credentials(username, password));
        }
    }
}
