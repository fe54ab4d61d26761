/*
 * Moves Active Directory user rows from the Oracle source into a file, and from that file into
 * PostgreSQL. Export logs, wraps the selected rows in an adUsersList element and saves it. Import
 * logs, calls Clear, loads the element of the same name and inserts its child elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;

namespace VersionConverter.Converters.ActiveDirectory
{
    public static class Users
    {
        private const string EntityName = "adUsersList";
        private const string HumanReadableName = "Пользователи, импортированные из Active Directory";

        /// <summary>
        /// The uid field is the only one here built with two names and a type, rather than one name
        /// and a type.
        /// </summary>
        private static readonly Tools.ConversionEntity ConversionEntity = new Tools.ConversionEntity(
            "ad_user",
            "ad_users",
            "active_directory.ad_users",
            new List<Tools.ConversionEntity.Field>() {
                new Tools.ConversionEntity.Field("ad_user_id", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("personid", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("uid", "uuid", NpgsqlDbType.Uuid),
                new Tools.ConversionEntity.Field("is_deleted", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("fullname", NpgsqlDbType.Varchar),
                new Tools.ConversionEntity.Field("is_blocked", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("is_exported", NpgsqlDbType.Integer)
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

            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);

            // Every child of the loaded element is handed to Insert unfiltered, whatever its name.
            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
