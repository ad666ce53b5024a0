/*
 * JSON request model for a camera: its id and a dictionary of named analytics sources. Each source
 * has a type, a name and options, which are either a zone or a line with a direction. Property
 * names are the JSON keys.
 */
using System.Collections.Generic;

namespace Ixnotro.Communication.Models
{
    public class RequestCameraInit
    {
        #region json API

        public string id { get; set; }

        public Dictionary<string, AnalyticsSources> sources { get; set; } = new Dictionary<string, AnalyticsSources>();

        public class AnalyticsSources
        {
            public string type { get; set; }

            public string name { get; set; }

            public Options options { get; set; }

            public abstract class Options
            {
                public int color { get; set; }

                /// <summary>
                /// Starts as an empty jagged array rather than null.
                /// </summary>
                public double[][] coords { get; set; } = new double[0][];
            }

            public class ZoneOptions : Options
            {
            }

            public class LineOptions : Options
            {
                public int direction { get; set; }
            }
        }

        #endregion 
    }
}
