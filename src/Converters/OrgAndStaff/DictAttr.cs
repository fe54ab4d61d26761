/*
 * Carries the dictionary attribute types from dictattr into staff.dictattr through the XML
 * document. One three-field mapping serves both directions. Export selects the rows over the
 * export connection and saves them under the dictAttrList root. Import clears the target table,
 * loads that same root and inserts its children, so the target ends up holding only the exported
 * rows.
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
    public static class DictAttr
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "dictAttrList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Типы словарных значений";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "dictattr",
            "dictattr",
            "staff.dictattr",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("corporate_code", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("attribname", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("attributeid", NpgsqlDbType.Integer),
            }
        );
        /// <summary>
        /// Выгрузка  типов словарных значений
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // attributeid is declared as an integer, and corporate_code and attribname as varchar.
            // These Npgsql types are what the values are written as on import.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка типов словарных значений
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Clearing first makes the import replace the table's contents. Repeated runs do not
            // duplicate rows.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
