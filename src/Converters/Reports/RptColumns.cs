/*
 * Copies the reports.rptcolumns table between the database and a saved XML entity, and on import
 * adds four column rows for report 10. Export saves the rows returned by the shared
 * ConversionEntity under rptColumnList; Import runs Clear on the table, inserts every saved
 * element, then runs the guarded INSERTs. The four field names are the same as the subobject names
 * that RptCaptions adds for RPT_EVENT_STAT.
 */
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    public static class RptColumns
    {
        private const string EntityName = "rptColumnList";
        private const string HumanReadableName = "Наименования столбцов отчёта";

        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptcolumns",
                "rptcolumns",
                "reports.rptcolumns",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("fieldname", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("orderno", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("width", NpgsqlTypes.NpgsqlDbType.Integer),
                    });
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: "+HumanReadableName, Logger.OperationProgressType.Undefined);

            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);
            // Loads the whole saved entity at once, and every child element of its root is handed
            // to Insert.
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());

            // Adds DEPARTMENT and the three ICOUNT_DEP columns with order numbers 8 to 11 and
            // widths 250, 50, 50 and 50. Each row is skipped when report 10 already has that field
            // name; this check compares names exactly, without the UPPER used in RptCaptions.
            using (var nc = new NpgsqlCommand(@"INSERT INTO reports.RPTCOLUMNS (RPT_ID, FIELDNAME, ORDERNO, WIDTH) 
    SELECT 10, 'DEPARTMENT', 8, 250
    WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCOLUMNS WHERE RPT_ID = 10 AND FIELDNAME = 'DEPARTMENT');

INSERT INTO reports.RPTCOLUMNS (RPT_ID, FIELDNAME, ORDERNO, WIDTH) 
    SELECT 10, 'ICOUNT_DEP_IN', 9, 50
    WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCOLUMNS WHERE RPT_ID = 10 AND FIELDNAME = 'ICOUNT_DEP_IN');

INSERT INTO reports.RPTCOLUMNS (RPT_ID, FIELDNAME, ORDERNO, WIDTH) 
    SELECT 10, 'ICOUNT_DEP_OUT', 10, 50
    WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCOLUMNS WHERE RPT_ID = 10 AND FIELDNAME = 'ICOUNT_DEP_OUT');

INSERT INTO reports.RPTCOLUMNS (RPT_ID, FIELDNAME, ORDERNO, WIDTH) 
    SELECT 10, 'ICOUNT_DEP_ALL', 11, 50
    WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCOLUMNS WHERE RPT_ID = 10 AND FIELDNAME = 'ICOUNT_DEP_ALL');", context.Connection))
            {
                nc.ExecuteNonQuery();
            }

        }
    }
}
