/*
 * Transfers the card identifier type pairs (identifier_type_name, card_identifier_type_id) between
 * databases as XML. Export selects through the ConversionEntity into a cardIdentifierTypeList
 * root, and Import clears staff.card_identifier_type and inserts every child element.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class CardIdentifierType
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("card_identifier_type", "card_identifier_type", "staff.card_identifier_type",
                                 new List<ConversionEntity.Field>
                                 {
                                    new ConversionEntity.Field("identifier_type_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                                    new ConversionEntity.Field("card_identifier_type_id", NpgsqlTypes.NpgsqlDbType.Integer)
                                 });

        /// <summary>
        /// Used as both the XML root name and the SaveEntity/LoadEntity key, so both directions
        /// must share it.
        /// </summary>
        private const string EntityName = "cardIdentifierTypeList";
        private const string HumanReadableName = "Соответствия типов карт доступа";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Соответствия типов карт доступа", Logger.OperationProgressType.Undefined);
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Соответствия типов карт доступа", Logger.OperationProgressType.Undefined);
            // Clearing runs before loading, so the table is emptied even if the file cannot be
            // read.
            ConversionEntity.Clear(context.Connection);
            var root = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, root.Elements());
        }
    }
}
