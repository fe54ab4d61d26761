/*
 * Copies the reports.rptcomputers2 table between the database and a saved XML entity. Export saves
 * the rows returned by the shared ConversionEntity under rptComputers2List; Import runs Clear on
 * the table, then inserts every child element of the saved root.
 */
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    public static class RptComputers2
    {
        private const string EntityName = "rptComputers2List";
        private const string HumanReadableName = "Таблица для хранения выбранных компьютеров";

        /// <summary>
        /// itype is declared smallint here, while RptDep2 declares its itype column as integer;
        /// each type must match its own table.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptcomputers2",
                "rptcomputers2",
                "reports.rptcomputers2",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("wsid", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("itype", NpgsqlTypes.NpgsqlDbType.Smallint),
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

            // Clear has to come first: Insert adds the loaded elements with no check for rows
            // already present.
            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());

        }
    }
}
