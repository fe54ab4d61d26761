/*
 * Transfers staff.car_pass_item rows (order_num, cp_id, cars_id, cpi_id) between databases as XML.
 * Export selects through the ConversionEntity into a carPassItemList root. Import clears the table
 * and inserts every child element of the loaded root.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class CarPassItem
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("car_pass_item", "car_pass_item", "staff.car_pass_item",
                                 new List<ConversionEntity.Field>
                                 {
                                    new ConversionEntity.Field("order_num", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("cp_id", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("cars_id", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("cpi_id", NpgsqlTypes.NpgsqlDbType.Integer)
                                 });

        /// <summary>
        /// Serves as both the root element name and the key under which SaveEntity stores the file
        /// and LoadEntity finds it.
        /// </summary>
        private const string EntityName        = "carPassItemList";
        private const string HumanReadableName = "Элементы транспортного пропуска";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Элементы транспортного пропуска", Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Элементы транспортного пропуска", Logger.OperationProgressType.Undefined);
            // The table is cleared before the file is read, so a failed load still leaves it
            // empty.
            ConversionEntity.Clear(context.Connection);
            var root = context.LoadEntity(EntityName);
            // All children go to Insert, since the root holds nothing but rows written by Select.
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
