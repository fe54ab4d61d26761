/*
 * Copies access-card rows from an Oracle card table into XML and loads that XML into PostgreSQL.
 * Export writes one "card" element per row under a "cardList" root, then appends a "sequence"
 * element with a fresh value from the gcard sequence. Import clears staff.card and streams the
 * file. For each card it inserts the listed fields, and when card_uid is present it also inserts a
 * row into replication_branch.info_cards. The sequence value then sets staff.gcard, and the import
 * fails if the file has no sequence element.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using VersionConverter.Tools;
using Oracle.ManagedDataAccess.Types;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using Npgsql;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class Card
    {
        private const string EntityName = "cardList";
        private const string HumanReadableName = "Карты доступа";
        private const string SeqValueElementName = "sequence";
        private const string ConversionEntityName = "card";

        /// <summary>
        /// Field list for staff.card, with 23 columns against the 26 that Export selects. card_uid,
        /// owner_uid and version are absent here and reach the database only through the info_cards
        /// insert in Import. serialnumber carries a converter, so an exported empty string is
        /// written as DBNull rather than as "".
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            ConversionEntityName, ConversionEntityName, "staff.card",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("cardacc_issue", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("cardid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("createdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("returndate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("carddomain", NpgsqlDbType.Integer),
                new ConversionEntity.Field("cardabbr", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("cardstatus", NpgsqlDbType.Integer),
                new ConversionEntity.Field("blocked", NpgsqlDbType.Integer),
                new ConversionEntity.Field("personid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("fullcardcode", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("oper_host", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("serialnumber", NpgsqlDbType.Varchar,
                    s => s.Equals(string.Empty) ? DBNull.Value : (object)s),
                new ConversionEntity.Field("card_identifier_type_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("cardacc_type_card", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("master_mifareid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("prior_master_mifareid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("prior_mifer_card_status", NpgsqlDbType.Smallint)
            });

        /// <summary>
        /// Builds the whole cardList tree in memory before a single SaveEntity call, so nothing is
        /// saved if either query throws.
        /// </summary>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Карты доступа", Logger.OperationProgressType.Undefined);
            XElement xEntities = new XElement(EntityName);
            using (OracleCommand cmd = new OracleCommand(@"SELECT c.cardacc_issue,
       c.cardid,
       c.createdate,
       c.returndate,
       c.carddomain,
       c.cardabbr,
       c.cardstatus,
       c.blocked,
       c.personid,
       c.fullcardcode,
       c.ver_startdate,
       c.rec_version,
       c.operno,
       c.operation_mode,
       c.oper_ip_address,
       c.oper_host,
       c.create_date,
       c.serialnumber,
       c.card_identifier_type_id,
       c.cardacc_type_card,
       c.master_mifareid,
       c.prior_master_mifareid,
       c.prior_mifer_card_status, 
       c.card_uid, 
       c.owner_uid, 
       c.version
  FROM card c",
                     context.Connection))
            {
                using (OracleDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        XElement xCard = new XElement(ConversionEntityName);
                        xEntities.Add(xCard);
                        // Ordinal cursor into the SELECT list, advanced once per attribute.
                        // Attribute order must match the column order exactly. Adding a column
                        // mid-list without a matching attribute shifts every later value onto the
                        // wrong name.
                        int i = 0;
                        xCard.Add(new XAttribute("cardacc_issue", DbHelper.GetNullableValue(reader, i++)));
                        // cardid is read with reader.GetValue rather than the nullable helper, as
                        // is version at the end of the row.
                        xCard.Add(new XAttribute("cardid", reader.GetValue(i++)));
                        xCard.Add(new XAttribute("createdate", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("returndate", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("carddomain", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("cardabbr", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("cardstatus",DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("blocked", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("personid", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("fullcardcode", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("ver_startdate", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("rec_version", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("operno", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("operation_mode", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("oper_ip_address", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("oper_host", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("create_date", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("serialnumber", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("card_identifier_type_id", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("cardacc_type_card", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("master_mifareid", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("prior_master_mifareid", DbHelper.GetNullableValue(reader, i++)));
                        xCard.Add(new XAttribute("prior_mifer_card_status", DbHelper.GetNullableValue(reader, i++)));
                        // The two uid columns use GetNullableGuid. Import treats an empty string
                        // from either as absent and parses any other value with new Guid.
                        xCard.Add(new XAttribute("card_uid", DbHelper.GetNullableGuid(reader, i++)));
                        xCard.Add(new XAttribute("owner_uid", DbHelper.GetNullableGuid(reader, i++)));
                        // Last column, ordinal 25, so the cursor is used without a further
                        // increment.
                        xCard.Add(new XAttribute("version", reader.GetValue(i)));
                    }
                }
            }
            // Added after every card, so a streaming reader meets it only once all card elements
            // have passed.
            XElement xSequence = new XElement(SeqValueElementName);
            xEntities.Add(xSequence);
            // Selecting nextval consumes one value of the Oracle sequence on every export. The
            // number is kept so the PostgreSQL sequence can continue from it.
            using (OracleCommand cmd = new OracleCommand("SELECT gcard.nextval FROM dual", context.Connection))
            {
                object value = cmd.ExecuteScalar();
                xSequence.Value = value.ToString();
            }
            context.SaveEntity(EntityName, xEntities);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Карты доступа", Logger.OperationProgressType.Undefined);
            // Runs before the loop, so staff.card is cleared before any card row is inserted.
            // replication_branch.info_cards has no matching clear in this method.
            ConversionEntity.Clear(context.Connection);
            XmlReader reader = context.GetXmlReader(EntityName);
            bool seqImported = false;
            // Streams the file node by node; only the two element names below have a case, and the
            // root and every other node fall through unchanged.
            while (reader.Read())
            {
                switch (reader.Name)
                {
                    case ConversionEntityName:
                        // ReadSubtree plus Load consumes this card element completely, so the next
                        // Read continues after it.
                        XElement xEnt = XElement.Load(reader.ReadSubtree());
                        ConversionEntity.Insert(context.Connection, xEnt);
                        string cardUid = xEnt.GetString("card_uid");
                        // A card with no card_uid still gets its staff.card row but no info_cards
                        // row.
                        if (string.IsNullOrEmpty(cardUid))
                            break;
                        using (NpgsqlCommand cmd = new NpgsqlCommand(
                            @"insert into replication_branch.info_cards
  (card_id, card_uid, owner_uid, version)
values
  (:pId, :pUid, :pOwnerUid, :pVersion)",
                            context.Connection))
                        {
                            cmd.Parameters.AddWithValue("pId", xEnt.GetInt("cardid"));
                            // new Guid throws FormatException on a malformed uid, ending the
                            // import partway through.
                            cmd.Parameters.AddWithValue("pUid", new Guid(cardUid));
                            // An empty owner_uid becomes NULL.
                            string ownerUid = xEnt.GetString("owner_uid");
                            cmd.Parameters.AddWithValue("pOwnerUid", string.IsNullOrEmpty(ownerUid) ? DBNull.Value : (object)new Guid(ownerUid));
                            cmd.Parameters.AddWithValue("pVersion", xEnt.GetInt("version"));
                            cmd.ExecuteNonQuery();
                        }
                        break;
                    case SeqValueElementName:
                        XElement xSeq = XElement.Load(reader.ReadSubtree());
                        // Passes the exported number as text to set staff.gcard.
                        PostgresDb.SetSequenceValue(context.Connection, "staff.gcard", xSeq.Value);
                        seqImported = true;
                        break;
                }
            }
            // Reached only after the whole file is read; card rows inserted before this point are
            // not undone here.
            if (!seqImported)
                throw new AriesException(ErrorCode.WrongFormatError); // если не прочитали данные о последовательности, то ошибка
        }
    }
}
