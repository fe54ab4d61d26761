/*
 * Exports staff.time_zones rows into the timeZoneList entity and imports them back. Export gathers
 * Select's output under a root XElement and saves it by EntityName. Import first calls Clear on
 * the connection, then loads the same entity and hands its child elements to Insert. Both steps
 * use one shared static ConversionEntity, so the field list is the single description of a row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class TimeZones
    {
        #region Экспорт

        /// <summary>
        /// There are 38 fields in all: holiday, holiday2, seven weekday columns, day31 down to day8
        /// (24 Smallint columns), the starttime and endtime Timestamp pair, blockno, zonename and
        /// zoneno. The names are taken as written, including thirsday and teusday, and changing
        /// them changes the field names the entity is built with.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "time_zones",
            "time_zones",
            "staff.time_zones",
            new List<Field>()
            {
                new Field("holiday",  NpgsqlDbType.Smallint),
                new Field("endtime",  NpgsqlDbType.Timestamp),
                new Field("starttime",NpgsqlDbType.Timestamp),
                new Field("day31",    NpgsqlDbType.Smallint),
                new Field("day30",    NpgsqlDbType.Smallint),
                new Field("day29",    NpgsqlDbType.Smallint),
                new Field("day28",    NpgsqlDbType.Smallint),
                new Field("day27",    NpgsqlDbType.Smallint),
                new Field("day26",    NpgsqlDbType.Smallint),
                new Field("day25",    NpgsqlDbType.Smallint),
                new Field("day24",    NpgsqlDbType.Smallint),
                new Field("day23",    NpgsqlDbType.Smallint),
                new Field("day22",    NpgsqlDbType.Smallint),
                new Field("day21",    NpgsqlDbType.Smallint),
                new Field("day20",    NpgsqlDbType.Smallint),
                new Field("day19",    NpgsqlDbType.Smallint),
                new Field("day18",    NpgsqlDbType.Smallint),
                new Field("day17",    NpgsqlDbType.Smallint),
                new Field("day16",    NpgsqlDbType.Smallint),
                new Field("day15",    NpgsqlDbType.Smallint),
                new Field("day14",    NpgsqlDbType.Smallint),
                new Field("day13",    NpgsqlDbType.Smallint),
                new Field("day12",    NpgsqlDbType.Smallint),
                new Field("day11",    NpgsqlDbType.Smallint),
                new Field("day10",    NpgsqlDbType.Smallint),
                new Field("day9",     NpgsqlDbType.Smallint),
                new Field("day8",     NpgsqlDbType.Smallint),
                new Field("holiday2", NpgsqlDbType.Smallint),
                new Field("blockno",  NpgsqlDbType.Integer),
                new Field("saturday", NpgsqlDbType.Smallint),
                new Field("friday",   NpgsqlDbType.Smallint),
                new Field("thirsday", NpgsqlDbType.Smallint),
                new Field("wednesday",NpgsqlDbType.Smallint),
                new Field("teusday",  NpgsqlDbType.Smallint),
                new Field("monday",   NpgsqlDbType.Smallint),
                new Field("sunday",   NpgsqlDbType.Smallint),
                new Field("zonename", NpgsqlDbType.Varchar),
                new Field("zoneno",   NpgsqlDbType.Integer)

            }
        );

        /// <summary>
        /// Export and Import key on the same name, and it is also the root element whose children
        /// Import inserts.
        /// </summary>
        const string EntityName = "timeZoneList";
        const string HumanReadableName = "Временные зоны";

        public static void Export(IEntityExportContext context)
        {
            // The log text becomes, for example, Экспорт: Временные зоны.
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
            // Clear comes before LoadEntity, so if LoadEntity returns null, xEntity.Elements()
            // throws after Clear has run.
            ConversionEntity.Clear(context.Connection);

            XElement xEntity = context.LoadEntity(EntityName);

            // Only the children of the loaded root are inserted, which matches the rows Export
            // added under it.
            ConversionEntity.Insert(context.Connection, xEntity.Elements());
        }

        #endregion
    }
}
