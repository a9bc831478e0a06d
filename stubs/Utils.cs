// Stand-in for the maker's CalroVex.Utils assembly: user levels and the application's current one.
namespace CalroVex.Utils
{
    public enum UserLevels
    {
        Operator,
        Supervisor,
        Administrator
    }
}

namespace CalroVex.Utils.MainApp
{
    public static class App
    {
        public static UserLevels UserLevel { get; set; }
    }
}
