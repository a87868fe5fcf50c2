// Stands in for System.Data.OleDb.OleDbConnectionStringBuilder (System.Data), whose constructor
// throws NotImplementedException under Mono ("OleDb is not implemented"). DBFVariable and
// OLEDBVariable only build connection-string text with it, which the base class does; the compiler
// takes this type over the referenced one (warning CS0436).
using System.Data.Common;

namespace System.Data.OleDb
{
    internal sealed class OleDbConnectionStringBuilder : DbConnectionStringBuilder
    {
    }
}
