// Stands in for the Oracle client's OracleBinary: the bytes of a BLOB or RAW value.
using System;

namespace Oracle.ManagedDataAccess.Types
{
    public readonly struct OracleBinary
    {
        private readonly byte[] _value;

        /// <summary>
        /// A null value stands for the database NULL; reading Value then throws, as the client does.
        /// </summary>
        internal OracleBinary(byte[] value) => _value = value;

        public byte[] Value => _value ?? throw new InvalidOperationException("The value is NULL");

        public static explicit operator byte[](OracleBinary value) => value.Value;
    }
}
