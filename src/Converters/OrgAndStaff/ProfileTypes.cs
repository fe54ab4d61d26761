/*
 * Carries the profile types from the source table profile_type into staff.profile_types by way of
 * the XML document. Export reads the rows described by the six-field list and saves them under the
 * profileTypeList root. Import clears the target table, loads that root and inserts each child as
 * a row. The one field list serves as the mapping for both directions.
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
    /// Every field is renamed from a source column: the PT_-prefixed columns and IS_NOT_NULL. For
    /// example, PT_ID is read for staff_profile_type_id, the same field name staff.profiles uses
    /// for a profile's type. is_not_null is written as a boolean; the rest are integers apart from
    /// name.
    /// </summary>
    public static class ProfileTypes
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "profileTypeList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Профили пользователей";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "profile_types",
            "profile_type",
            "staff.profile_types",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("internal_id", "PT_DRIVERINTERNAL_ID", NpgsqlDbType.Integer, "internal_id"),
                new ConversionEntity.Field("driver_type_id", "PT_DRIVERID", NpgsqlDbType.Integer, "driver_type_id"),
                new ConversionEntity.Field("staff_profile_type_id", "PT_ID", NpgsqlDbType.Integer, "staff_profile_type_id"),
                new ConversionEntity.Field("name", "PT_NAME", NpgsqlDbType.Varchar, "name"),
                new ConversionEntity.Field("is_not_null", "IS_NOT_NULL", NpgsqlDbType.Boolean, "is_not_null"),
                new ConversionEntity.Field("pass_link_type", "PT_PASS_LINK_TYPE", NpgsqlDbType.Integer, "pass_link_type")
            }
        );
        /// <summary>
        /// Выгрузка  профилей пользоватлелей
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
        /// Загрузка профилей пользователей
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // The table is emptied first, so the import replaces the existing profile types rather
            // than adding to them.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
