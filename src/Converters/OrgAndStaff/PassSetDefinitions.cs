/*
 * Copies staff.pass_set_def rows out to the passSetDefinitionsList entity and back in. Export
 * collects Select's output under a root XElement and saves it by EntityName. Import runs Clear on
 * the connection first, then loads that entity and inserts only its child elements, so the root
 * itself is never inserted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class PassSetDefinitions
    {
        #region Экспорт

        /// <summary>
        /// setid is also a field of PassSets, and both declare it Integer.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "pass_set_def",
            "pass_set_def",
            "staff.pass_set_def",
            new List<Field>()
            {
                new Field("defid",    NpgsqlDbType.Integer),
                new Field("setid",    NpgsqlDbType.Integer),
                new Field("dictvalid",NpgsqlDbType.Integer),
                new Field("is_dictval",NpgsqlDbType.Smallint),
                new Field("prf_id",   NpgsqlDbType.Integer)
            }
        );

        /// <summary>
        /// Export saves and Import loads under this key, so after a rename Import cannot find
        /// entities saved under the old name.
        /// </summary>
        const string EntityName = "passSetDefinitionsList";
        const string HumanReadableName = "Настройки наборов пропусков";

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
