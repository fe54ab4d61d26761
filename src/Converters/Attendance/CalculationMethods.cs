/*
 * Transfers the time calculation method table. Export selects its rows from Oracle into an mrList
 * element. Import calls Clear on the PostgreSQL side, inserts the rows loaded from the file and
 * then adds one fixed row. That last step is the only one that bypasses ConversionEntity and
 * issues raw SQL on the import connection.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;

// Спецификация файлы с таблицей способов расчёта времени при посещениях
namespace VersionConverter.Converters.Attendance
{
    public static class CalculationMethods
    {
        private const string EntityName = "mrList";
        private const string HumanReadableName = "Методы расчёта";

        private static readonly Tools.ConversionEntity ConversionEntity = new Tools.ConversionEntity(
            "mr",
            "mr",
            "atd.mr",
            new List<Tools.ConversionEntity.Field>() {
                new Tools.ConversionEntity.Field("mr_id", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("mr_name", NpgsqlDbType.Varchar),
                new Tools.ConversionEntity.Field("is_visible", NpgsqlDbType.Smallint)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Format("Экспорт: {0}", HumanReadableName));

            var element = new XElement(EntityName);
            element.Add(ConversionEntity.Select(context.Connection));

            context.SaveEntity(EntityName, element);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Format("Импорт: {0}", HumanReadableName));

            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, element.Elements());

            // Runs after the bulk Insert, so the row with mr_id 8 is added on top of whatever the
            // file held. It targets atd.mr, the same table given to the entity above, and the
            // command is disposed once executed.
            using (var command = new NpgsqlCommand("INSERT INTO atd.mr (mr_id,mr_name,is_visible) VALUES (8,'8. Последний вход - первый вход',1);", context.Connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
