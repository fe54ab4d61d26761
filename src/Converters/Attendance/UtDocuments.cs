/*
 * Moves the order documents table between the Oracle source and PostgreSQL through an intermediate
 * XML file. Each row carries a person, a document type, a number and date, a small integer type
 * and a foundation document id. Export saves the selected rows under utDocumentList, and Import
 * clears the target before inserting what it loads.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;

// спецификация файла с определением документов (в ут. терминологии)
namespace VersionConverter.Converters.Attendance
{
    public static class UtDocuments
    {
        private const string EntityName = "utDocumentList";
        private const string HumanReadableName = "Таблица документов-распоряжений";

        /// <summary>
        /// ut_doctypeid matches the key column of UtDoctype, and ut_foundation_documentid has the
        /// same integer type as ut_documentid. dtdocdate is sent as a timestamp with time zone and
        /// itype as a smallint.
        /// </summary>
        private static readonly Tools.ConversionEntity ConversionEntity = new Tools.ConversionEntity(
            "ut_documents",
            "ut_documents",
            "atd.ut_documents",
            new List<Tools.ConversionEntity.Field>() {
                new Tools.ConversionEntity.Field("ut_documentid", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("personid", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("ut_doctypeid", NpgsqlDbType.Integer),
                new Tools.ConversionEntity.Field("nvcdocnum", NpgsqlDbType.Varchar),
                new Tools.ConversionEntity.Field("dtdocdate", NpgsqlDbType.TimestampTZ),
                new Tools.ConversionEntity.Field("itype", NpgsqlDbType.Smallint),
                new Tools.ConversionEntity.Field("ut_foundation_documentid", NpgsqlDbType.Integer)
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
        }
    }
}
