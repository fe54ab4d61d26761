/*
 * Converts message profiles from the priors source table to driver.message_profiles. Export saves
 * every mapped row, and import clears the table and inserts each saved child element.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class MessageProfiles
    {
        /// <summary>
        /// MessageTypes fills its message_profile_id column from the PRIORITY source column. Those
        /// values are matched against the ids mapped here from ID.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("message_profiles", "priors", "driver.message_profiles", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("message_profile_id", "ID"),
                new ConversionEntity.Field("message_kind", "MESSAGETYPE"),
                new ConversionEntity.Field("is_system", "ISSYSTEM", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("priority"),
                new ConversionEntity.Field("font_color", "FONTCOLOR"),
                new ConversionEntity.Field("back_color", "BACKCOLOR"),
                new ConversionEntity.Field("sound_repeat", "SOUNDREPEAT")
            });
        
        private const string EntityName = "messageProfileList";
        private const string HumanReadableName = "Профили сообщений";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation($"Экспорт: {HumanReadableName}");

            var entityCollectionRoot = new XElement(EntityName);
            entityCollectionRoot.Add(ConversionEntity.Select(context.Connection));

            context.SaveEntity(EntityName, entityCollectionRoot);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation($"Импорт: {HumanReadableName}");

            ConversionEntity.Clear(context.Connection);
            var rootElement = context.LoadEntity(EntityName);
            // No fixed rows are appended and no sequence is restored, so after the clear the
            // target gets only the saved rows.
            ConversionEntity.Insert(context.Connection, rootElement.Elements());
        }
    }
}
