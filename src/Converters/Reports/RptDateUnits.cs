/*
 * Copies the reports.rptdateunits table, pairs of unit_id and unit_name, between the database and
 * a saved XML entity. Export saves the rows returned by the shared ConversionEntity under
 * rptDateUnitList; Import runs Clear on the table and inserts every child element of the saved
 * root, with no rows added beyond those in the file.
 */
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;



namespace VersionConverter.Converters.Reports
{
    public static class RptDateUnits
    {
        private const string EntityName = "rptDateUnitList";
        private const string HumanReadableName = "Наименования единиц измерения времени";

        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptdateunits",
                "rptdateunits",
                "reports.rptdateunits",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("unit_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("unit_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                    });
 
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // The root element and the SaveEntity key share EntityName, and Import loads the same
            // key.
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());

        }
    }
}
