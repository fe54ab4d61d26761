/*
 * Transfers the pass points of control areas from the source table DZDEF into staff.pass_points
 * through the XML document. Export saves the selected rows under the passPointList root. Import
 * clears the target table, loads that root and inserts its children.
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
    /// All three fields are renamed from DZDEF. DOORNO is read for device_id, DOORZONENO for
    /// control_area_id, and INPUT for incoming. incoming is written as a PostgreSQL boolean.
    /// </summary>
    public static class PassPoints
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "passPointList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Точки прохода областей контроля";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "pass_points",
            "DZDEF",
            "staff.pass_points",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("device_id", "DOORNO", NpgsqlDbType.Integer, "device_id"),
                new ConversionEntity.Field("control_area_id", "DOORZONENO", NpgsqlDbType.Integer, "control_area_id"),
                new ConversionEntity.Field("incoming", "INPUT", NpgsqlDbType.Boolean, "incoming"),
            }
        );
        /// <summary>
        /// Выгрузка  точек прохода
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
        /// Загрузка точек прохода
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Clearing before inserting makes the import a replacement of the whole table.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
