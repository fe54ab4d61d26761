/*
 * Transfers control area rows, each carrying an id, a parent_control_area_id and a level, between
 * databases as XML under a controlAreasList root. Export selects through the ConversionEntity, and
 * Import clears staff.control_areas and inserts every child element. Unlike the other converters,
 * the entity's second name here is DOORZONE rather than the element name, and most fields use the
 * four-argument form.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class ControlAreas
    {
        /// <summary>
        /// The four-argument fields pair each lowercase name with a differently spelled uppercase
        /// one, for example control_area_id with DOORZONENO and enable_counter with CALCRAMS.
        /// visible uses the two-argument form with a single name, and three fields are declared
        /// Boolean.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("control_areas", "DOORZONE", "staff.control_areas",
                                 new List<ConversionEntity.Field>
                                 {
                                    new ConversionEntity.Field("enable_counter", "CALCRAMS", NpgsqlTypes.NpgsqlDbType.Boolean, "enable_counter"),
                                    new ConversionEntity.Field("enable_attendance", "USEINWTP", NpgsqlTypes.NpgsqlDbType.Boolean, "enable_attendance"),
                                    new ConversionEntity.Field("visible", NpgsqlTypes.NpgsqlDbType.Boolean),
                                    new ConversionEntity.Field("control_area_id", "DOORZONENO", NpgsqlTypes.NpgsqlDbType.Integer, "control_area_id"),
                                    new ConversionEntity.Field("level", "DZLEVEL", NpgsqlTypes.NpgsqlDbType.Integer, "level"),
                                    new ConversionEntity.Field("parent_control_area_id", "PARENT", NpgsqlTypes.NpgsqlDbType.Integer, "parent_control_area_id"),
                                    new ConversionEntity.Field("name", "DOORZONENAME", NpgsqlTypes.NpgsqlDbType.Varchar, "name")
                                 });

        /// <summary>
        /// This is both the root element name and the SaveEntity/LoadEntity key, so Export and
        /// Import locate the same file through it.
        /// </summary>
        private const string EntityName        = "controlAreasList";
        private const string HumanReadableName = "Области контроля";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Области контроля", Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Области контроля", Logger.OperationProgressType.Undefined);
            // Clearing happens before the file is read, so a failed load still leaves
            // staff.control_areas empty.
            ConversionEntity.Clear(context.Connection);
            var root = context.LoadEntity(EntityName);
            // Children are inserted in the order they appear in the file, with no filtering,
            // because the root holds only the rows Select produced.
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
