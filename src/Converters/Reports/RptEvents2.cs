/*
 * Copies the reports.rptevents2 table between the database and a saved XML entity. Export saves
 * the rows returned by the shared ConversionEntity under rptEvents2List; Import runs Clear on the
 * table and inserts every child element of the saved root. Each row ties an rpt_id to one event
 * criterion, described by the driver, port, device, message and priority columns.
 */
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    public static class RptEvents2
    {
        private const string EntityName = "rptEvents2List";
        private const string HumanReadableName = "Выбранные узлы критериев событий";

        /// <summary>
        /// nvc_id_for_events is the only varchar column; all the others are declared integer, and
        /// these types must agree with the table for rows to be written back.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptevents2",
                "rptevents2",
                "reports.rptevents2",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("nvc_id_for_events", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("driverno", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("deviceportno", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("devicetype", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("sdn", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("msgtypesid", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("messagecode", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("messagetype", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("priority", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("driver_mask", NpgsqlTypes.NpgsqlDbType.Integer),
                    });
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: "+HumanReadableName, Logger.OperationProgressType.Undefined);

            // The root element name, the SaveEntity key and the key that Import loads are all
            // EntityName.
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Clear runs first so the table afterwards holds only the rows from the file.
            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());

        }
    }
}
