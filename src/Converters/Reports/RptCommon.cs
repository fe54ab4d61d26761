/*
 * Copies the reports.rptcommon table between the database and a saved XML entity. Export saves the
 * rows returned by the shared ConversionEntity under the entity name; Import runs Clear on the
 * table and inserts every child element of the saved root. Unlike the caption and column
 * converters, Import adds no fixed rows of its own.
 */
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    public static class RptCommon
    {
        /// <summary>
        /// This entity name contains a non-Latin letter "С"; the XML entity key must match exactly
        /// between export and import, so retyping it with a Latin letter breaks reading older files.
        /// </summary>
        private const string EntityName = "rptСommon";
        private const string HumanReadableName = "Настройки генератора отчётов";

        /// <summary>
        /// Every column listed here, including login, passwrd and the SMTP host and port, goes
        /// through the same ConversionEntity, so the field list decides which settings are carried
        /// across. The declared types must agree with the table columns: orglogo is bytea,
        /// is_set_rownum_limit is smallint, while mailexport and replacehelo are integer.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptcommon",
                "rptcommon",
                "reports.rptcommon",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("orgid", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("orgname", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("orgtype", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("orglogo", NpgsqlTypes.NpgsqlDbType.Bytea), 
                        new ConversionEntity.Field("orgdescr", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("orgwebsite", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("mailexport", NpgsqlTypes.NpgsqlDbType.Integer), 
                        new ConversionEntity.Field("fromname", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("fromaddress", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("organization", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("signature", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("smtphost", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("smtpport", NpgsqlTypes.NpgsqlDbType.Integer), 
                        new ConversionEntity.Field("login", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("passwrd", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("replacehelo", NpgsqlTypes.NpgsqlDbType.Integer), 
                        new ConversionEntity.Field("userfilepath", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("taskfilepath", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("userfilename", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("taskfilename", NpgsqlTypes.NpgsqlDbType.Varchar), 
                        new ConversionEntity.Field("is_set_rownum_limit", NpgsqlTypes.NpgsqlDbType.Smallint), 
                        new ConversionEntity.Field("rownum_limit", NpgsqlTypes.NpgsqlDbType.Integer),
                    });
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: "+HumanReadableName, Logger.OperationProgressType.Undefined);

            // The root element takes the entity name with its non-Latin letter, the same key used
            // by SaveEntity and LoadEntity.
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Clear runs before Insert, so the settings come only from the loaded file.
            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());

        }
    }
}
