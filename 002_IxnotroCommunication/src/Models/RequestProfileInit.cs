/*
 * Profile init request: id, integer profile type, name and an integer analytic flag that
 * ProfileInitEx sets to 1 or 0.
 */
using System.Reactive;

namespace Ixnotro.Communication.Models
{
    public class RequestProfileInit
    {
        public string id { get; set; }

        public int profile_type { get; set; }

        public string profile_name { get; set; }

        public int analytic { get; set; }
    }
}
