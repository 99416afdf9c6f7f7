// Stand-in for the host's database helper (ICoreDBManager): makes a value safe inside a quoted DataTable filter literal ('...').
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class CoreDBManager : ICoreDBManager
    {
        public string MakeArgumentForEqualStatement(string value)
        {
            return value.Replace("'", "''");
        }
    }
}
