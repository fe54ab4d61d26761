// Stands in for the Oracle client's OracleDbType: only the members the project names.
namespace Oracle.ManagedDataAccess.Client
{
    public enum OracleDbType
    {
        Blob,
        Date,
        Int32,
        Single,
        Varchar2,
    }
}
