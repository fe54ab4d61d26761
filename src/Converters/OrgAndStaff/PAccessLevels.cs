/*
 * Transfers the device-to-access-level rows of pacclev into staff.pacclev through the XML
 * document. The source is an inner join of pacclev with SUBDEVID on subdeviceno = SDN. Export
 * saves the selected rows under the pAccessLevelList root. Import clears the target table and
 * inserts the loaded children.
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
    public static class PAccessLevels
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "pAccessLevelList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Устройства в уровнях доступа";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "pacclev",
            "pacclev p join SUBDEVID s ON p.subdeviceno = s.SDN",
            "staff.pacclev",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("blockno", "p.blockno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("accesslevel", "p.accesslevel", NpgsqlDbType.Integer),
                new ConversionEntity.Field("subdeviceno", "p.subdeviceno", NpgsqlDbType.Integer),
            }
        );
        /// <summary>
        /// Выгрузка устройств в уровнях доступа
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // Because of the inner join, a pacclev row with no matching SDN is left out. A row
            // whose subdeviceno matches two SDN rows is exported twice. Each field reads its
            // p.-qualified column, so the names resolve to pacclev and not to SUBDEVID.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка устройств в уровнях доступа
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Clearing before inserting makes the import a full replacement. Running it again does
            // not duplicate rows.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
