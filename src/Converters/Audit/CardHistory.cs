/*
 * Copies the card version history out of Oracle into a saved XML entity and later writes that
 * entity into a PostgreSQL table. Export merges the archived rows of card_history with the current
 * rows of card, turns each row into a card_history element and saves the list under
 * cardHistoryList. Import loads the list by the same key and passes its child elements to the
 * ConversionEntity below, so Export must have saved the entity first.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Audit
{
    public static class CardHistory
    {
        private const string EntityName = "cardHistoryList";
        private const string HumanReadableName = "История карт доступа";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: История карт доступа", Logger.OperationProgressType.Undefined);
            var resultElement = new XElement(EntityName);
            // The second branch turns each current card into one more version: its ver_enddate is
            // null and DECODE sets opertype to 1 when rec_version is 0 and to 2 otherwise, so a
            // card at version 3 gets 2. Ordering by cardid and then rec_version keeps each card's
            // versions together and ascending, e.g. archived versions 0 and 1 of card 7, then its
            // current version 2.
            string sqlText = @"select *
  from (SELECT cardid,
               cardabbr,
               fullcardcode,
               carddomain,
               cardstatus,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM card_history
        union all
        SELECT cardid,
               cardabbr,
               fullcardcode,
               carddomain,
               cardstatus,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM card)
 order by cardid, rec_version";

            using (var command = new OracleCommand(sqlText, context.Connection))
            {
                using (var dr = command.ExecuteReader())
                {
                    while (dr.Read())
                    {
                        // Reader positions 0 to 12 follow the SELECT list, so adding or reordering
                        // a query column means shifting every index after it.
                        resultElement.Add(new XElement("card_history",
                            new XAttribute("cardid", dr.GetNullableValue(0)),
                            new XAttribute("cardabbr", dr.GetNullableValue(1)),
                            new XAttribute("fullcardcode", dr.GetNullableValue(2)),
                            new XAttribute("carddomain", dr.GetNullableValue(3)),
                            new XAttribute("cardstatus", dr.GetNullableValue(4)),
                            new XAttribute("ver_startdate", dr.GetNullableValue(5)),
                            new XAttribute("ver_enddate", dr.GetNullableValue(6)),
                            new XAttribute("rec_version", dr.GetNullableValue(7)),
                            new XAttribute("operno", dr.GetNullableValue(8)),
                            new XAttribute("opertype", dr.GetNullableValue(9)),
                            new XAttribute("operation_mode", dr.GetNullableValue(10)),
                            new XAttribute("oper_ip_address", dr.GetNullableValue(11)),
                            new XAttribute("create_date", dr.GetNullableValue(12))
                            ));
                    }
                }
            }
            context.SaveEntity(EntityName, resultElement);
        }

        /// <summary>
        /// Describes the Import target: audit.card_history with one Field per column and its Npgsql
        /// type, named as the attributes Export writes.
        /// </summary>
        private readonly static ConversionEntity ConversionEntity =
            new ConversionEntity("card_history", "card_history", "audit.card_history", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("cardid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("cardabbr", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("fullcardcode", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("carddomain", NpgsqlDbType.Numeric),
                new ConversionEntity.Field("cardstatus", NpgsqlDbType.Numeric),
                new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ)
            });

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: История карт доступа", Logger.OperationProgressType.Undefined);
            // Clear runs before any row is inserted, so whatever it does to the target happens
            // before this run's data arrives.
            ConversionEntity.Clear(context.Connection);

            var element = context.LoadEntity(EntityName);
            // Elements() yields the card_history children of the saved root, one per exported row,
            // in cardid and rec_version order.
            ConversionEntity.Insert(context.Connection, element.Elements());
        }
    }
}
