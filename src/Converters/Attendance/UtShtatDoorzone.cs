/*
 * Copies the two-column link rows between contracts and door zones out to an XML entity and back.
 * Export selects and saves under EntityName, and Import clears, loads the same name and inserts.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtShtatDoorzone
    {
        private const string EntityName = "utShtatDoorzoneList";
        private const string HumanReadableName = "Области контроля по штатному договору";

        /// <summary>
        /// ut_shtat_id and doorzoneno are both Integer, and no other column is carried.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_shtat_doorzone",
            "ut_shtat_doorzone",
            "atd.ut_shtat_doorzone",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("ut_shtat_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("doorzoneno", NpgsqlTypes.NpgsqlDbType.Integer)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Области контроля по штатному договору", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Области контроля по штатному договору", Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);

            // The same EntityName ties this load to the element Export saved.
            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
