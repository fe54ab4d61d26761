/*
 * Round-trips staff.time_blocks rows through the timeBlockList entity. Export builds one XElement
 * from Select and hands it to SaveEntity. Import calls Clear on the connection, loads the entity
 * saved under the same name and inserts its child elements. The same static ConversionEntity
 * drives both directions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class TimeBlocks
    {
        #region Экспорт

        /// <summary>
        /// startdate and enddate are plain Timestamp. blockno is also a column name in TimeZones
        /// and TimezoneDevices, where it is declared Integer as well.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "time_blocks",
            "time_blocks",
            "staff.time_blocks",
            new List<Field>()
            {
                new Field("blockname",     NpgsqlDbType.Varchar),
                new Field("blockno",       NpgsqlDbType.Integer),
                new Field("startdate",     NpgsqlDbType.Timestamp),
                new Field("period",        NpgsqlDbType.Smallint),
                new Field("elsnotusehol",  NpgsqlDbType.Smallint),
                new Field("enddate",       NpgsqlDbType.Timestamp),
                new Field("parentid",      NpgsqlDbType.Integer)
            }
        );

        const string EntityName = "timeBlockList";
        const string HumanReadableName = "Временные блоки";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var xEntity = new XElement(EntityName);
            xEntity.Add(ConversionEntity.Select(context.Connection, ""));
            // SaveEntity receives the whole tree at once, so every selected row is held in memory
            // before saving; Attendance streams instead.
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
