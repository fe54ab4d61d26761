/*
 * Copies the history of dictionary values out of Oracle into a saved XML entity and later writes
 * that entity into a PostgreSQL table. Export combines the archived rows of dictvals_history with
 * the current rows of dictvals and saves one dictvals_history element per row under
 * dictvalsHistoryList. Import loads the same key and passes every child element to the
 * ConversionEntity declared here. As a result, the export must run before the import.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Audit
{
    public static class DictvalsHistory
    {
        private const string EntityName = "dictvalsHistoryList";
        private const string HumanReadableName = "История словарных значений";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: История словарных значений", Logger.OperationProgressType.Undefined);
            var resultElement = new XElement(EntityName);
            // The current rows are appended as the newest version of each value: ver_enddate is
            // null and opertype is derived by DECODE, 1 for rec_version 0 and 2 for anything else,
            // so rec_version 2 gives 2. Ordering by dictvalid and then rec_version keeps every
            // value's versions adjacent and ascending.
            string sqlText = @"select *
  from (SELECT dictvalid,
               attributeid,
               attributeval,
               dv_parentid,
               workplacedep,
               workplaceorg,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM dictvals_history
        union all
        SELECT dictvalid,
               attributeid,
               attributeval,
               dv_parentid,
               workplacedep,
               workplaceorg,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM dictvals)
 order by dictvalid, rec_version";

            using (var command = new OracleCommand(sqlText, context.Connection))
            {
                using (var dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Each attribute reads the reader column at the same position in the
                        // SELECT list, 0 to 13. Changing the query's column order would write
                        // values under the wrong attribute names.
                        resultElement.Add(new XElement("dictvals_history",
                            new XAttribute("dictvalid", dr.GetNullableValue(0)),
                            new XAttribute("attributeid", dr.GetNullableValue(1)),
                            new XAttribute("attributeval", dr.GetNullableValue(2)),
                            new XAttribute("dv_parentid", dr.GetNullableValue(3)),
                            new XAttribute("workplacedep", dr.GetNullableValue(4)),
                            new XAttribute("workplaceorg", dr.GetNullableValue(5)),
                            new XAttribute("ver_startdate", dr.GetNullableValue(6)),
                            new XAttribute("ver_enddate", dr.GetNullableValue(7)),
                            new XAttribute("rec_version", dr.GetNullableValue(8)),
                            new XAttribute("operno", dr.GetNullableValue(9)),
                            new XAttribute("opertype", dr.GetNullableValue(10)),
                            new XAttribute("operation_mode", dr.GetNullableValue(11)),
                            new XAttribute("oper_ip_address", dr.GetNullableValue(12)),
                            new XAttribute("create_date", dr.GetNullableValue(13))
                            ));
                    }
                }
            }
            context.SaveEntity(EntityName, resultElement);
        }

        /// <summary>
        /// Describes the Import target, audit.dictvals_history. Each Field's name matches an
        /// attribute written by Export and carries the Npgsql type for that column.
        /// </summary>
        private readonly static ConversionEntity ConversionEntity =
            new ConversionEntity("dictvals_history", "dictvals_history", "audit.dictvals_history", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("dictvalid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("attributeid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("attributeval", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("dv_parentid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("workplacedep", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("workplaceorg", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ)
            });

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: История словарных значений", Logger.OperationProgressType.Undefined);
            // Clear is invoked before the saved entity is loaded, so its effect on the target
            // precedes any insert from this run.
            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);
            // The children passed here are the dictvals_history elements built by Export, one per
            // query row.
            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
