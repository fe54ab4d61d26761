/*
 * Copies material value rows from mat_value into staff.mat_value by way of the XML document.
 * Export reads every row described by the 24-field list and stores them under the matValuesList
 * root. Import removes all rows from the target table, loads the same root and inserts each child
 * as a row. The field list is declared once and used by both Select and Insert. Adding or removing
 * a column there changes both the saved XML and the insert.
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
    /// The twenty generic fields valfld1 to valfld20 are all carried as varchar. Only order_num,
    /// vpc_id, vp_id and dictvalid are typed as integers. The field vp_id also appears in the
    /// mat_values_pass field list.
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
            "mat_value",
            "mat_value",
            "staff.mat_value",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("valfld9", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld10", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("order_num", NpgsqlDbType.Integer),
                new ConversionEntity.Field("valfld11", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld12", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld13", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld3", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld2", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld1", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("vpc_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("vp_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("valfld14", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld15", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld16", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld17", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld18", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld19", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld20", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("dictvalid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("valfld5", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld4", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld6", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld7", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("valfld8", NpgsqlDbType.Varchar),
            }
        );
        /// <summary>
        /// Выгрузка  материальных ценностей
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // Each selected row becomes one child of the matValuesList root, which Import later
            // reads back by the same name.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка материальных ценностей
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Clearing before inserting makes the import a full replacement of staff.mat_value
            // rather than an append.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
