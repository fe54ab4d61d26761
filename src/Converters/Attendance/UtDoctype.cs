/*
 * Transfers the document type table, which has two columns: an id and a name. Export reads the
 * rows from Oracle into a utDoctypeList element and saves it. Import clears the PostgreSQL table,
 * reloads that element and inserts its children.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;

// спецификация файла с типами документов (для пользователя - распоряжения)
namespace VersionConverter.Converters.Attendance
{
    public static class UtDoctype
    {
        private const string EntityName = "utDoctypeList";
        private const string HumanReadableName = "Типы документов";

        /// <summary>
        /// UtDocuments refers to these rows through its own ut_doctypeid column, so both files
        /// carry an id of that name.
        /// </summary>
        private static readonly Tools.ConversionEntity ConversionEntity = new Tools.ConversionEntity(
            "ut_doctype",
            "ut_doctype",
            "atd.ut_doctype",
            new List<Tools.ConversionEntity.Field>() {
                new Tools.ConversionEntity.Field("ut_doctypeid", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("nvcname", NpgsqlDbType.Varchar)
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

            // Insert receives the children as a lazy sequence straight from the loaded element.
            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
