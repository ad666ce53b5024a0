/*
 * Converts a camera init value into its request form. Each camera source is converted under its
 * own key into an analytics source, whose options become zone or line options depending on the
 * runtime type of the source's options.
 */
using System.Linq;
using Ixnotro.Common.Models;
using Ixnotro.Communication.Common.Types;

namespace Ixnotro.Communication.Models
{
    public static class CameraInitEx
    {
        public static RequestCameraInit Convert(this CameraInit self)
        {
            return new RequestCameraInit
            {
                id = self.Id,
                sources = self.CameraSources.ToDictionary(k => k.Key, v => v.Value.Convert())
            };
        }

        public static RequestCameraInit.AnalyticsSources Convert(this CameraInit.Sources self)
        {
            RequestCameraInit.AnalyticsSources.Options sources;
            // Any options object that is not ZoneOptions is cast to LineOptions, so any other
            // subtype throws InvalidCastException here. Each coordinate point is copied into its
            // own array, giving a jagged array.
            if (self.CameraOptions is CameraInit.Sources.ZoneOptions)
                sources = new RequestCameraInit.AnalyticsSources.ZoneOptions
                {
                    color = self.CameraOptions.Color,
                    coords = self.CameraOptions.Coords.Select(it => it.ToArray()).ToArray()
                };
            else
                sources = new RequestCameraInit.AnalyticsSources.LineOptions
                {
                    direction = ((CameraInit.Sources.LineOptions)self.CameraOptions).Direction,
                    color = self.CameraOptions.Color,
                    coords = self.CameraOptions.Coords.Select(it => it.ToArray()).ToArray()
                };
            return new RequestCameraInit.AnalyticsSources
            {
                name = self.Name,
                type = self.Type,
                options = sources
            };
        }
    }
}
