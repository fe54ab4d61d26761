/*
 * Reads the Last_number of a named sequence, as text, from the current schema's user_sequences
 * view.
 */
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter.Tools
{
    public static class OracleDb
    {
        private const string SelectSequenceCurrentValueSql =
            "select to_char(Last_number)\r\nfrom user_sequences\r\nwhere UPPER(sequence_name)=UPPER(:sequenceName)";

        public static string GetSequenceValue(OracleConnection conn, string sequenceName)
        {
            using var cmd = conn.CreateCommand();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = SelectSequenceCurrentValueSql;
            // The name is bound as a parameter and both sides are upper-cased, so "seq_a" and
            // "SEQ_A" find the same sequence.
            cmd.Parameters.Add("sequenceName", OracleDbType.Varchar2, sequenceName, System.Data.ParameterDirection.Input);
            using var reader = cmd.ExecuteReader();
            reader.Read();
            return reader.GetString(0);
        }
    }
}
