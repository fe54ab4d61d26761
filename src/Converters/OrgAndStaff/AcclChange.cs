/*
 * Copies access-level change records between databases through an XML file. Export reads rows
 * through the shared ConversionEntity into an acclChangeList root and saves them. Import empties
 * staff.acclchange, loads the same file and inserts its child elements. Both directions use the
 * one field list, so a column added to it is carried each way.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class AcclChange
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("acclchange", "acclchange", "staff.acclchange",
                                 new List<ConversionEntity.Field>
                                 {
                                    new ConversionEntity.Field("reason", NpgsqlTypes.NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("complstat", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("acclcid", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("passid", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("accesslevel", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("adatetime", NpgsqlTypes.NpgsqlDbType.TimestampTZ)
                                 });

        /// <summary>
        /// This is both the XML root name and the key given to SaveEntity and LoadEntity, so Export
        /// and Import find the same file only while both use it.
        /// </summary>
        private const string EntityName        = "acclChangeList";
        private const string HumanReadableName = "Изменения уровней доступа";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Изменения уровней доступа", Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Изменения уровней доступа", Logger.OperationProgressType.Undefined);
            // This runs before the file is loaded, so the table is emptied even when loading then
            // fails.
            ConversionEntity.Clear(context.Connection);
            var root = context.LoadEntity(EntityName);
            // Every child of the root goes to Insert without filtering, because Export puts
            // nothing but entity rows under it.
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
