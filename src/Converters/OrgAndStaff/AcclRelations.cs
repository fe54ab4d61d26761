/*
 * Transfers access-level relation rows (ord, child_al, parent_al) between databases as XML. Export
 * selects through the ConversionEntity into an acclRelList root, and Import clears staff.acclrel
 * and inserts every child element of the loaded root.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class AcclRelations
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("acclrel", "acclrel", "staff.acclrel",
                                 new List<ConversionEntity.Field>
                                 {
                                    new ConversionEntity.Field("ord", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("child_al", NpgsqlTypes.NpgsqlDbType.Integer),
                                    new ConversionEntity.Field("parent_al", NpgsqlTypes.NpgsqlDbType.Integer)
                                 });

        /// <summary>
        /// The XML root name and the SaveEntity/LoadEntity key are the same string, which keeps
        /// Export and Import paired.
        /// </summary>
        private const string EntityName        = "acclRelList";
        private const string HumanReadableName = "Иерархия уровней доступа";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Иерархия уровней доступа", Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Иерархия уровней доступа", Logger.OperationProgressType.Undefined);
            // Clearing comes before the file is loaded, so an unreadable file still leaves the
            // relation table empty.
            ConversionEntity.Clear(context.Connection);
            var root = context.LoadEntity(EntityName);
            // Children are passed unfiltered, because Export writes only entity rows under the
            // root.
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
