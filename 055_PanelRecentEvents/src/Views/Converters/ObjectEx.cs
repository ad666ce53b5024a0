/*
 * Reads a public property by name through reflection as text and swaps in an application resource
 * with that key when one exists.
 */
using System.Linq;
using System.Windows;

namespace PanelRecentEvents.Views.Converters
{
    static class ObjectEx
    {
        public static string GetPropertyString(this object self, string name)
        {
             var res = self.GetType().GetProperties().FirstOrDefault(i => i.Name == name)?.GetValue(self)?.ToString();

            // No such property, or a null value, gives null.
            if (res is null)
                return null;

            return Application.Current.TryFindResource(res)?.ToString() ?? res;
        }
    }
}
