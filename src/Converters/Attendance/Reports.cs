/*
 * Copies the report list out to an XML entity and back, like the other attendance converters, with
 * one extra step on import. Export selects rows and saves them under EntityName. Import clears the
 * table, inserts the loaded child elements and then runs a fixed INSERT that adds one more row
 * with rp_report_id 7. The fixed statement runs as an NpgsqlCommand on the same import connection
 * that Clear and Insert use.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class Reports
    {
        private const string EntityName = "reportsList";
        private const string HumanReadableName = "Список отчётов";

        /// <summary>
        /// Fifteen fields. The hand-written INSERT in Import names these same columns in the same
        /// order, so a column added, removed or renamed here must be changed there too.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "rp_reports",
            "rp_reports",
            "atd.rp_reports",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("rp_report_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("report_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("parent_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("subsystem_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("show_dep", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("show_person", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("show_ctrlarea", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("show_date_month", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("filename", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("show_date_period", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("show_date_day", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("show_sv_type", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("show_time", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("show_smena", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("rp_report_type_id", NpgsqlTypes.NpgsqlDbType.Integer)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Список отчётов", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Список отчётов", Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            // The exported rows go in first and the fixed row last, both on context.Connection.
            ConversionEntity.Insert(context.Connection, entity.Elements());

            // Values map in column order: rp_report_id 7, report_name the quoted text, parent_id
            // 2, subsystem_id 1, show_dep 1, show_person 1, show_ctrlarea NULL, show_date_month 0,
            // filename, show_date_period 1, show_date_day NULL, show_sv_type NULL, show_time 0,
            // show_smena 0, rp_report_type_id 7. Each four-backslash run in the C# literal reaches
            // the SQL text as two backslash characters. The \r\n breaks only lay out the
            // statement.
            string sqlCommand = "INSERT INTO atd.rp_reports\r\n" +
                "  (rp_report_id,\r\n" +
                "   report_name,\r\n" +
                "   parent_id,\r\n" +
                "   subsystem_id,\r\n" +
                "   show_dep,\r\n" +
                "   show_person,\r\n" +
                "   show_ctrlarea,\r\n" +
                "   show_date_month,\r\n" +
                "   filename,\r\n" +
                "   show_date_period,\r\n" +
                "   show_date_day,\r\n" +
                "   show_sv_type,\r\n" +
                "   show_time,\r\n" +
                "   show_smena,\r\n" +
                "   rp_report_type_id)\r\n" +
                "VALUES\r\n" +
                "  (7,\r\n" +
                "   'Отчет по раннему выходу (настройка)',\r\n" +
                "   2,\r\n" +
                "   1,\r\n" +
                "   1,\r\n" +
                "   1,\r\n" +
                "   NULL,\r\n" +
                "   0,\r\n" +
                "   'Reports\\\\AtdPro\\\\РаннийВыход.fr3',\r\n" +
                "   1,\r\n" +
                "   NULL,\r\n" +
                "   NULL,\r\n" +
                "   0,\r\n" +
                "   0,\r\n" +
                "   7)";

            // ExecuteNonQuery runs the single statement once, and the using block disposes the
            // command even if it throws.
            using (var cmd = new NpgsqlCommand(sqlCommand, context.Connection))
            {
                cmd.ExecuteNonQuery();
            }
        }
    }
}
