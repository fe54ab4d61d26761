/*
 * Copies the reports.rptdep2 table, one row per rpt_id, depid and itype, between the database and
 * a saved XML entity. Export saves the rows returned by the shared ConversionEntity under
 * rptDep2List; Import runs Clear on the table, then inserts every child element of the saved root.
 */
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    public static class RptDep2
    {
        private const string EntityName = "rptDep2List";
        private const string HumanReadableName = "Выбранные узлы в критерии персонал";

        /// <summary>
        /// All three columns are declared integer, unlike the smallint itype in RptComputers2.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptdep2",
                "rptdep2",
                "reports.rptdep2",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("depid", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("itype", NpgsqlTypes.NpgsqlDbType.Integer),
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

            // Clear must run before Insert, since the loaded rows are inserted as they are.
            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());

        }
    }
}
