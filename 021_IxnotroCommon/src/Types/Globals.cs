namespace Ixnotro.Common.Types
{
    public static class Globals
    {
        public static string Password { get; set; }
    }
}
