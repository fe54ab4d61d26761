/*
 * Copies reports.mail_agg_mlists_accepts, pairs of a mailing list id and an address id, through
 * mailAggMlistsAcceptList. Export stores the rows from Select under that root. Import clears the
 * table and inserts every child of the loaded root.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    /// <summary>
    /// Copies the links between mailing lists and their addresses through XML.
    /// </summary>
    public static class MailAggMlistsAccepts
    {
        private const string EntityName = "mailAggMlistsAcceptList";
        private const string HumanReadableName = "Адресаты списков рассылки";

        /// <summary>
        /// Neither field is a row id of its own: ml_id and ma_id together make one link. ma_id is
        /// the address id that MailAccepts carries, so a list with three addresses gives three rows
        /// here.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "mail_agg_mlists_accepts",
                "mail_agg_mlists_accepts",
                "reports.mail_agg_mlists_accepts",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("ml_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("ma_id", NpgsqlTypes.NpgsqlDbType.Integer),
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
