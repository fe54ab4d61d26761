// Stands in for the Oracle client's OracleDecimal, which only RETURNING output parameters give
// (Tools/OracleDbEntity.cs); no converter reads one.
using System;

namespace Oracle.ManagedDataAccess.Types
{
    public readonly struct OracleDecimal
    {
        public int ToInt32() => throw new NotSupportedException(nameof(OracleDecimal) + "." + nameof(ToInt32));
    }
}
