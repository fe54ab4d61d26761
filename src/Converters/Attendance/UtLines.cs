/*
 * Copies shift schedule rows out to an XML entity and back. Export selects through the shared
 * ConversionEntity and saves one element named by EntityName. Import clears the table, loads the
 * element saved under that name and inserts its children. The eight-field list below is the single
 * description both methods rely on.
 */
using System.Collections.Generic;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Attendance
{
    using Client = Oracle.ManagedDataAccess.Client;
    using Npgsql;
    using System.Xml.Linq;

    public static class UtLines
    {
        private const string EntityName = "utLinesList";
        private const string HumanReadableName = "Графики сменности";

        /// <summary>
        /// length and gap are Integer and Smallint, is_def and separate_days are Smallint, and
        /// descr, line_name and is_def_for are Varchar.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "ut_lines",
            "ut_lines",
            "atd.ut_lines",
            new List<ConversionEntity.Field> {    
                new ConversionEntity.Field("ut_line_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("length", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("gap", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("descr", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("line_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("is_def", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("is_def_for", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("separate_days", NpgsqlTypes.NpgsqlDbType.Smallint)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Графики сменности", Logger.OperationProgressType.Undefined);

            XElement entity = new XElement(EntityName);
            // Select's rows become children of this element, and Import later passes exactly these
            // children to Insert.
            entity.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, entity);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Графики сменности", Logger.OperationProgressType.Undefined);

            // Clear comes before the load and insert, so it never acts on the rows this import
            // adds.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }
}
