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
    /// Converts material values: numbered string fields valfld1 to valfld20 plus the integer keys
    /// order_num, vpc_id, vp_id and dictvalid.
    /// </summary>
    public static class MatValues
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "matValuesList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Материальные ценности";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            sourceTable: "mat_value",
            targetTable: "mat_value",
            conversionTable: "staff.mat_value",
            fields: new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(targetField:"valfld9", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld10", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"order_num", typeTransfered:NpgsqlDbType.Integer),
                new ConversionEntity.Field(targetField:"valfld11", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld12", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld13", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld3", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld2", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld1", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"vpc_id", typeTransfered:NpgsqlDbType.Integer),
                new ConversionEntity.Field(targetField:"vp_id", typeTransfered:NpgsqlDbType.Integer),
                new ConversionEntity.Field(targetField:"valfld14", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld15", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld16", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld17", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld18", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld19", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld20", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"dictvalid", typeTransfered:NpgsqlDbType.Integer),
                new ConversionEntity.Field(targetField:"valfld5", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld4", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld6", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld7", typeTransfered:NpgsqlDbType.Varchar),
                new ConversionEntity.Field(targetField:"valfld8", typeTransfered:NpgsqlDbType.Varchar),
            }
        );
        /// <summary>
        /// Выгрузка  материальных ценностей
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            // The progress type is Undefined, like the other converters in this folder.
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // Columns are read in the order of the field list, which does not affect the result
            // because fields are matched by name.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            // The export file is named by EntityName, which must stay the same as in Import.
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка материальных ценностей
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            // Material values must be imported after anything they refer to through vp_id, vpc_id
            // or dictvalid if the target enforces foreign keys; the order is set where these
            // converters are called.
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // The target is cleared, so the import replaces the table as a whole.
            ConversionEntity.Clear(context.Connection);
            // LoadEntity returns the element saved by Export, whose children are single rows.
            var entityImport = context.LoadEntity(EntityName);
            // All rows are passed in one call, so a failure in Insert stops the rest of this
            // entity.
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
