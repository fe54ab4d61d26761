/*
 * Moves staff.profile_passes rows between the database and the profilePassesList entity. Export
 * wraps Select's output in a root XElement and saves it by EntityName. Import clears through
 * ConversionEntity.Clear, then loads that entity and inserts its child elements.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class ProfilePasses
    {
        #region Экспорт

        /// <summary>
        /// All four fields are Integer in the four-argument form; the upper-case PS_ names sit
        /// second, alongside the PROFILE_PASS second constructor argument.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "profile_passes",
            "PROFILE_PASS",
            "staff.profile_passes",
            new List<Field>()
            {
                new Field("pass_id",          "PS_PASSID",    NpgsqlDbType.Integer, "pass_id"),
                new Field("link_type",        "PS_TYPEID",    NpgsqlDbType.Integer, "link_type"),
                new Field("check_type",       "PS_CHECKTYPE", NpgsqlDbType.Integer, "check_type"),                
                new Field("staff_profile_id", "PS_PROFID",    NpgsqlDbType.Integer, "staff_profile_id")
            }
        );

        /// <summary>
        /// Both directions key on this name. Export also uses it as the root element, which Import
        /// discards by taking Elements().
        /// </summary>
        const string EntityName = "profilePassesList";
        const string HumanReadableName = "Профили пропусков";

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
