/*
 * Copies the organizational unit table between databases. Export reads rows through a
 * ConversionEntity over the Oracle connection and saves them under one XML element. Import clears
 * the PostgreSQL side, loads that element back and inserts its children. The entity is built once
 * as a static field, and both methods share it.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

// спецификация файла привязок organizational unit
namespace VersionConverter.Converters.ActiveDirectory
{
    public static class OrganizationalUnits
    {
        private const string EntityName = "adOrganizationalUnitList";
        private const string HumanReadableName = "Привязки organizational unit";

        /// <summary>
        /// Six columns, each paired with its Npgsql type; Export and Import both go through this
        /// one list.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity("organizational_unit", "organizational_units", "active_directory.organizational_units",
            new List<ConversionEntity.Field>() {
                new ConversionEntity.Field("id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("ou_uid", NpgsqlDbType.Uuid),
                new ConversionEntity.Field("ou_name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("accesslevel_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("dep_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_deleted", NpgsqlDbType.Integer)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Format("Экспорт: {0}", HumanReadableName));

            var element = new XElement(EntityName);
            element.Add(ConversionEntity.Select(context.Connection));

            context.SaveEntity(EntityName, element);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Format("Импорт: {0}", HumanReadableName));

            // Clear runs before LoadEntity, so it still happens if loading the file then throws.
            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
