/*
 * Moves reports.mail_accepts, one id and one address per row, through the mailAcceptList file.
 * Export logs "Экспорт: " plus the readable name and saves the rows from Select under that root.
 * Import logs, clears the table, loads the root and inserts its child elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    /// <summary>
    /// Copies the e-mail addresses that mailing lists send reports to through XML.
    /// </summary>
    public static class MailAccepts
    {
        private const string EntityName = "mailAcceptList";
        private const string HumanReadableName = "Адресаты рассылки";

        /// <summary>
        /// ma_id is also the second field of MailAggMlistsAccepts, which links addresses to mailing
        /// lists. Both files carry the id as an ordinary field, so those links refer to the same
        /// numbers after import.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "mail_accepts",
                "mail_accepts",
                "reports.mail_accepts",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("ma_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("mailto", NpgsqlTypes.NpgsqlDbType.Varchar),
                    });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());
        }
    }
}
