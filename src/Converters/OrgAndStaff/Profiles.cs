/*
 * Copies staff profiles from the source table PROFILE into staff.profiles through the XML
 * document. Export reads the rows described by the six-field list and saves them under the
 * profilesList root. Import clears the target table, loads that root and inserts its children. The
 * target then holds exactly the exported profiles.
 */
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Linq;
using System.Data;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    /// <summary>
    /// Each field is read from a PRF_-prefixed source column. PRF_PROFILETYPE becomes
    /// staff_profile_type_id, the field that staff.profile_types fills from PT_ID. specific_params
    /// is typed as text rather than varchar, and predifined as a boolean.
    /// </summary>
    public static class Profiles
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "profilesList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Профили персонала";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "profiles",
            "PROFILE",
            "staff.profiles",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("staff_profile_type_id", "PRF_PROFILETYPE", NpgsqlDbType.Integer, "staff_profile_type_id"),
                new ConversionEntity.Field("name", "PRF_NAME", NpgsqlDbType.Varchar, "name"),
                new ConversionEntity.Field("description", "PRF_DESCRIPTION", NpgsqlDbType.Varchar, "description"),
                new ConversionEntity.Field("predifined", "PRF_PREDIFINED", NpgsqlDbType.Boolean, "predifined"),
                new ConversionEntity.Field("specific_params", "PRF_SPECIFICPARAMS", NpgsqlDbType.Text, "specific_params"),
                new ConversionEntity.Field("staff_profile_id", "PRF_ID", NpgsqlDbType.Integer, "staff_profile_id"),
            }
        );
        /// <summary>
        /// Выгрузка  профилей персонала
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка профилей персонала
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Clearing before inserting makes the import a full replacement, so repeated runs do
            // not duplicate profiles.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
