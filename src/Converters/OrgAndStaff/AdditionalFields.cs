/*
 * Round-trips the staff.personfname rows between a PostgreSQL connection and an XML entity kept by
 * the conversion context. Export has ConversionEntity.Select fill a root XElement named by
 * EntityName and passes it to SaveEntity. Import calls Clear on the target connection, loads the
 * entity saved under the same name and gives its child elements to Insert. Both directions share
 * the static ConversionEntity, so its field list shapes what is written and what is read back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class AdditionalFields
    {
        #region Экспорт

        /// <summary>
        /// Each Field pairs a column name with its declared NpgsqlDbType; here there are five
        /// Smallint, two Varchar and one Integer.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "personfname",
            "personfname",
            "staff.personfname",
            new List<Field>()
            {
                new Field("usefield", NpgsqlDbType.Smallint),
                new Field("fldtype",  NpgsqlDbType.Smallint),
                new Field("fldname",  NpgsqlDbType.Varchar),
                new Field("fldstrid", NpgsqlDbType.Varchar),
                new Field("id",       NpgsqlDbType.Integer),
                new Field("itype",    NpgsqlDbType.Smallint),
                new Field("pos",      NpgsqlDbType.Smallint),
                new Field("fldrequired",NpgsqlDbType.Smallint)
            }
        );

        const string EntityName = "additionalFieldList";
        const string HumanReadableName = "Настройки дополнительных полей";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var xEntity = new XElement(EntityName);
            xEntity.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, xEntity);
        }
        #endregion
        #region Импорт

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
