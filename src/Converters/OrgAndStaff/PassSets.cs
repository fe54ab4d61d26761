/*
 * Transfers staff.pass_set rows between the database and the passSetList entity. Export builds the
 * whole list as one XElement from Select and saves it. Import clears through
 * ConversionEntity.Clear, loads the entity by the same name and inserts its child elements. Both
 * directions share one static ConversionEntity.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class PassSets
    {
        #region Экспорт

        /// <summary>
        /// There are sixteen fields, mixing Varchar names such as file_name and foto_file_name with
        /// Smallint and Integer codes. setid is the same column name that PassSetDefinitions
        /// declares.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "pass_set",
            "pass_set",
            "staff.pass_set",
            new List<Field>()
            {
                new Field("file_name",       NpgsqlDbType.Varchar),
                new Field("name",            NpgsqlDbType.Varchar),
                new Field("bfoto_file_name", NpgsqlDbType.Varchar),
                new Field("ps_confirm",      NpgsqlDbType.Integer),
                new Field("oprs_group_ident",NpgsqlDbType.Smallint),
                new Field("oprs_id",         NpgsqlDbType.Integer),
                new Field("setid",           NpgsqlDbType.Integer),
                new Field("foto_file_name",  NpgsqlDbType.Varchar),
                new Field("passtype",        NpgsqlDbType.Smallint),
                new Field("passkindid",      NpgsqlDbType.Integer),
                new Field("privlevel",       NpgsqlDbType.Integer),
                new Field("def_al",          NpgsqlDbType.Smallint),
                new Field("is_mat",          NpgsqlDbType.Smallint),
                new Field("ord",             NpgsqlDbType.Integer),
                new Field("visible",         NpgsqlDbType.Smallint),
                new Field("def_passform",    NpgsqlDbType.Integer)
            }
        );

        /// <summary>
        /// This is also the name of the XElement root, which Import skips by inserting only
        /// xEntity.Elements().
        /// </summary>
        const string EntityName = "passSetList";
        const string HumanReadableName = "Наборы пропусков";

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
            // If LoadEntity returns null, the Elements() call throws, and only after Clear has
            // already run.
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
