/*
 * Copies the entry and exit protocol rows out to an XML entity and back. Export reads through the
 * shared ConversionEntity and saves one element named by EntityName. Import clears the table,
 * loads that element and inserts its children. Logging comes first in each method, so the start of
 * the step is recorded before any database work.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtAttendance
    {
        private const string EntityName = "utAttendanceList";
        private const string HumanReadableName = "Протокол входов/выходов по открытым периодам";

        /// <summary>
        /// Eight fields. adatetime is TimestampTZ, is_entrance and inserted_from_atdpro are
        /// Smallint, and comments is the only Varchar.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_attendance",
            "ut_attendance",
            "atd.ut_attendance",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ctrlareid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("adatetime", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("is_entrance", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("cardid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("personid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("comments", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("inserted_from_atdpro", NpgsqlTypes.NpgsqlDbType.Smallint)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Протокол входов/выходов по открытым периодам", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            // The rows from Select become children of the EntityName element, and Import later
            // inserts exactly those children.
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Протокол входов/выходов по открытым периодам", Logger.OperationProgressType.Undefined);

            // Clear must stay ahead of Insert; reversed, it would also act on the rows just
            // loaded.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
