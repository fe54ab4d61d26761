// Stands in for the Oracle client's OracleParameter and OracleParameterCollection: input
// parameters bound by name, handed on to MySqlConnector by OracleCommand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Oracle.ManagedDataAccess.Client
{
    public sealed class OracleParameter : IDisposable
    {
        internal OracleParameter(string parameterName, OracleDbType oracleDbType, object value)
        {
            ParameterName = parameterName;
            OracleDbType = oracleDbType;
            Value = value;
        }

        public string ParameterName { get; }

        public OracleDbType OracleDbType { get; }

        public object Value { get; set; }

        public void Dispose()
        {
        }
    }

    public sealed class OracleParameterCollection : IEnumerable<OracleParameter>
    {
        private readonly List<OracleParameter> _parameters = new List<OracleParameter>();

        public OracleParameter Add(string name, OracleDbType dbType, object value, ParameterDirection direction)
        {
            // Unlike the Oracle client, which binds output, input-output and return-value
            // parameters, this stub keeps input parameters only and throws NotSupportedException
            // for any other direction.
            if (direction != ParameterDirection.Input)
            {
                throw new NotSupportedException(nameof(OracleParameterCollection) + "." + nameof(Add) + " with " + direction);
            }

            var parameter = new OracleParameter(name, dbType, value);
            _parameters.Add(parameter);
            return parameter;
        }

        public OracleParameter Add(string name, OracleDbType dbType, ParameterDirection direction)
        {
            throw new NotSupportedException(nameof(OracleParameterCollection) + "." + nameof(Add) + " with " + direction);
        }

        public IEnumerator<OracleParameter> GetEnumerator() => _parameters.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
