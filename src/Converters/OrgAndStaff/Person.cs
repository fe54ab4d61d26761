/*
 * Copies the person table from an Oracle database into a PostgreSQL database through an
 * intermediate XML stream. Export reads every row of the Oracle person table and writes it as one
 * element whose attributes hold the column values as strings. It then appends one element carrying
 * the next value of the Oracle gperson sequence. Import reads that same stream: it empties the
 * target through the shared ConversionEntity mapping, inserts each row element into staff.person,
 * adds a replication_branch.info_persons row for elements with a person_uid, and sets
 * staff.gperson from the sequence element. The two methods agree only through the element and
 * attribute names declared here, so a column renamed on one side must be renamed on the other.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    /// <summary>
    /// Holds no state besides the constants and the shared field mapping, so Export and Import can
    /// run independently; Import only relies on the stream layout Export produces.
    /// </summary>
    public static class Person
    {
        /// <summary>
        /// Names both the stream requested from the context and the root element that wraps every
        /// row, so Export and Import must keep using the same value.
        /// </summary>
        private const string EntityName = "personList";
        private const string HumanReadableName = "Данные о персонале";
        /// <summary>
        /// Element written once, after all rows; Import treats a stream without it as a format
        /// error.
        /// </summary>
        private const string SeqValueElementName = "sequence";
        /// <summary>
        /// Element name for one row in the stream, matched by Import's switch, and also the name
        /// given to the field mapping below.
        /// </summary>
        private const string ConversionEntityName = "person";

        /// <summary>
        /// Maps the attributes of one row element onto columns of staff.person with their
        /// PostgreSQL types; the listed names match attributes Export writes. person_uid,
        /// owner_uid, version, version_photo and version_bio are written by Export but absent here,
        /// because Import stores them in replication_branch.info_persons instead. Adding a column
        /// means adding it to this list, to the SELECT, and to the attribute sequence in Export.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            ConversionEntityName,
            ConversionEntityName,
            "staff.person",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("addfld1", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld6", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld5", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld4", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld3", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld2", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("postid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("personid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("personcatid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("firstname", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("secondname", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("tableno", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("autotableno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("photo", NpgsqlDbType.Bytea),
                new ConversionEntity.Field("doctypeid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("docser", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("docno", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("docissuedate", NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("docissueorganid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("birthdate", NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("birthplace", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sitizenshipid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("priority", NpgsqlDbType.Integer),
                new ConversionEntity.Field("depid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("createdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("canconfirmrequests", NpgsqlDbType.Integer),
                new ConversionEntity.Field("phone", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("oper_host", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("comments", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("is_photo_was_change", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("imay_give_direction", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("can_delete_physically", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("is_deleted", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("oldid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("act_post_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("act_depid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("constantaccess", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("blockedcount", NpgsqlDbType.Integer),
                new ConversionEntity.Field("up_tableno", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("up_secondname", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("up_firstname", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("up_name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("sex", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("corp_code", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld20", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld19", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld18", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld17", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld16", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld15", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld14", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld13", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld12", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld11", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld10", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld9", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld8", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("addfld7", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("person_agreement_date", NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("is_person_agreement_exists", NpgsqlDbType.Integer)
            }
        );

        /// <summary>
        /// Streams the source table in one pass, writing each row as soon as it is read, so rows
        /// are never collected in memory. Each call also consumes one value from the Oracle
        /// sequence, because the final query uses nextval.
        /// </summary>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // The writer is requested under the same name that Import later passes to
            // GetXmlReader, which is how the two sides find the same stream.
            var writer = context.GetXmlWriter(EntityName);
            writer.WriteStartDocument();
            // Root element; every row element and the sequence element are written inside it and
            // closed together at the end.
            writer.WriteStartElement(EntityName);

            //Данные
            using (var command = new OracleCommand(
                @"SELECT p.addfld1,
       p.addfld6,
       p.addfld5,
       p.addfld4,
       p.addfld3,
       p.addfld2,
       p.postid,
       p.personid,
       p.personcatid,
       p.name,
       p.firstname,
       p.secondname,
       p.tableno,
       p.autotableno,
       p.photo,
       p.doctypeid,
       p.docser,
       p.docno,
       p.docissuedate,
       p.docissueorganid,
       p.birthdate,
       p.birthplace,
       p.address,
       p.sitizenshipid,
       p.priority,
       p.depid,
       p.createdate,
       p.canconfirmrequests,
       p.phone,
       p.create_date,
       p.oper_host,
       p.oper_ip_address,
       p.comments,
       p.is_photo_was_change,
       p.imay_give_direction,
       p.can_delete_physically,
       p.is_deleted,
       p.operation_mode,
       p.operno,
       p.rec_version,
       p.ver_startdate,
       p.oldid,
       p.act_post_id,
       p.act_depid,
       p.constantaccess,
       p.blockedcount,
       p.up_tableno,
       p.up_secondname,
       p.up_firstname,
       p.up_name,
       p.sex,
       p.corp_code,
       p.addfld20,
       p.addfld19,
       p.addfld18,
       p.addfld17,
       p.addfld16,
       p.addfld15,
       p.addfld14,
       p.addfld13,
       p.addfld12,
       p.addfld11,
       p.addfld10,
       p.addfld9,
       p.addfld8,
       p.addfld7,
       p.person_uid,
       p.owner_uid,
       p.version,
       p.version_photo,
       p.version_bio,
       p.person_agreement_date,
       p.is_person_agreement_exists
  FROM person p",
                context.Connection))
            using (var reader = command.ExecuteReader())
                while (reader.Read())
                {
                    // Columns are read by position, not by name: fieldIndex restarts at 0 for each
                    // row and advances once per attribute, so the attribute order below must
                    // follow the SELECT column order exactly. Inserting a column in the query
                    // without the matching line here shifts every later value into the wrong
                    // attribute.
                    var fieldIndex = 0;
                    writer.WriteStartElement(ConversionEntityName);
                    writer.WriteAttributeString("addfld1", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld6", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld5", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld4", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld3", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld2", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("postid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("personid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("personcatid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("name", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("firstname", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("secondname", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("tableno", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("autotableno", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    // Photo is binary, so it is written as Base64 instead of going through
                    // GetNullableValue; a NULL photo gives an empty attribute. IsDBNull and
                    // GetOracleBinary must both see the same index (14, after addfld1 through
                    // autotableno), so the increment follows the call instead of sitting inside
                    // it. For example, the bytes 01 02 03 become "AQID".
                    writer.WriteAttributeString("photo", reader.IsDBNull(fieldIndex) ? string.Empty : Convert.ToBase64String((byte[])reader.GetOracleBinary(fieldIndex)));++fieldIndex;
                    writer.WriteAttributeString("doctypeid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("docser", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("docno", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("docissuedate", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("docissueorganid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("birthdate", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("birthplace", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("address", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("sitizenshipid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("priority", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("depid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("createdate", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("canconfirmrequests", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("phone", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("create_date", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("oper_host", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("oper_ip_address", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    // Comments are free text and may hold characters XML cannot represent. Such a
                    // value is exported as an empty string, dropping the text but keeping the row;
                    // no other column is screened this way.
                    var comments = DbHelper.GetNullableValue(reader, fieldIndex++).ToString();
                    // The empty check skips the character scan for values that have nothing to
                    // scan.
                    if (!String.IsNullOrEmpty(comments) && XelementHelper.ContainsIllegalXmlChars(comments))
                        comments = String.Empty;
                    writer.WriteAttributeString("comments", comments);
                    writer.WriteAttributeString("is_photo_was_change", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("imay_give_direction", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("can_delete_physically", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("is_deleted", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("operation_mode", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("operno", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("rec_version", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("ver_startdate", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("oldid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("act_post_id", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("act_depid", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("constantaccess", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("blockedcount", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("up_tableno", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("up_secondname", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("up_firstname", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("up_name", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("sex", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("corp_code", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld20", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld19", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld18", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld17", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld16", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld15", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld14", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld13", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld12", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld11", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld10", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld9", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld8", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("addfld7", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    // The two UID columns go through GetNullableGuid rather than GetNullableValue.
                    // Like the three version columns after them, they are not part of the
                    // staff.person mapping; Import reads them back by name to fill
                    // replication_branch.info_persons.
                    writer.WriteAttributeString("person_uid", DbHelper.GetNullableGuid(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("owner_uid", DbHelper.GetNullableGuid(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("version", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("version_photo", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("version_bio", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    writer.WriteAttributeString("person_agreement_date", DbHelper.GetNullableValue(reader, fieldIndex++).ToString());
                    // Last column, so the index is read without incrementing; a column appended
                    // after this one needs the increment added here.
                    writer.WriteAttributeString("is_person_agreement_exists", DbHelper.GetNullableValue(reader, fieldIndex).ToString());
                    // Closes one row element; every row carries every attribute, with empty
                    // strings where a value was absent.
                    writer.WriteEndElement();
                }

            //Значение генератора
            writer.WriteStartElement(SeqValueElementName);
            // Selecting nextval advances the Oracle sequence by one on each export. The value
            // obtained has not been handed out by this sequence before, and Import uses it to set
            // the target sequence.
            using (var command = new OracleCommand("SELECT gperson.nextval FROM dual", context.Connection))
            {
                var sequenceValue = command.ExecuteScalar();
                // Written as the element's text, which Import reads back as a string through the
                // element's Value.
                writer.WriteValue(sequenceValue.ToString());
                writer.WriteEndElement();
            }

            // The root, the document and the writer are closed only after the sequence element, so
            // it stays inside the root where Import looks for it.
            writer.WriteEndElement();
            writer.WriteEndDocument();
            // Close flushes buffered output, so leaving it out could hand Import a truncated
            // stream.
            writer.Close();
        }

        /// <summary>
        /// Replaces the target data rather than merging: Clear runs before the stream is read, then
        /// rows are inserted one at a time as they are met. A stream without a sequence element is
        /// rejected only after every row in it has been inserted.
        /// </summary>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Runs before any element is read, so the mapped target is emptied even if the stream
            // later turns out to be malformed.
            ConversionEntity.Clear(context.Connection);
            var reader = context.GetXmlReader(EntityName);
            // Set only by the sequence case, and checked once the whole stream has been read.
            var sequenceExists = false;
            // Read visits every node in order; only elements named person or sequence match a
            // case, and the root and all other nodes fall through untouched.
            while (reader.Read())
                switch (reader.Name)
                {
                    case ConversionEntityName:
                        // ReadSubtree limits loading to this one element, so each row is built
                        // alone instead of loading the whole document. After loading, the outer
                        // reader sits on the row's last node and the next Read moves past it.
                        var conversionEntityElement = XElement.Load(reader.ReadSubtree());
                        // The staff.person row is inserted before the UID check, so a row without
                        // person_uid is still imported; it just gets no info_persons entry.
                        ConversionEntity.Insert(context.Connection, conversionEntityElement);
                        var personUid = XelementHelper.GetString(conversionEntityElement, "person_uid");
                        // Break leaves only the switch, so reading continues with the next node.
                        if (String.IsNullOrEmpty(personUid)) break;
                        using (var command = new NpgsqlCommand(@"insert into replication_branch.info_persons
  (person_id, person_uid, owner_uid, version, version_photo, version_bio)
values
  (:pId, :pUid, :pOwnerUid, :pVersion, :pVersionPhoto, :pVersionBio)", context.Connection))
                        {
                            // Uses the same personid that went into staff.person just above, tying
                            // the info_persons row to that person.
                            command.Parameters.AddWithValue("pId", XelementHelper.GetInt(conversionEntityElement, "personid"));
                            // The Guid constructor throws FormatException for a non-empty value
                            // that is not a GUID string, which stops the import at this row.
                            command.Parameters.AddWithValue("pUid", new Guid(personUid));
                            // An empty owner_uid becomes NULL.
                            var ownerUid = XelementHelper.GetString(conversionEntityElement, "owner_uid");
                            // The cast to object gives both branches of the conditional a common
                            // type, since DBNull and Guid share none otherwise.
                            command.Parameters.AddWithValue("pOwnerUid", String.IsNullOrEmpty(ownerUid) ? DBNull.Value : (object)new Guid(ownerUid));
                            // The three version values come from attributes Export wrote but the
                            // staff.person mapping ignores; they are stored only in this table.
                            command.Parameters.AddWithValue("pVersion", XelementHelper.GetInt(conversionEntityElement, "version"));
                            command.Parameters.AddWithValue("pVersionPhoto", XelementHelper.GetInt(conversionEntityElement, "version_photo"));
                            command.Parameters.AddWithValue("pVersionBio", XelementHelper.GetInt(conversionEntityElement, "version_bio"));
                            // One insert per row element, executed immediately, with no batching
                            // across rows.
                            command.ExecuteNonQuery();
                        }
                        break;
                    case SeqValueElementName:
                        // The text is the number as Export wrote it with ToString, passed on as a
                        // string.
                        var sequenceValue = XElement.Load(reader.ReadSubtree()).Value;
                        // Sets the target's staff.gperson from the value read from the source's
                        // gperson sequence.
                        PostgresDb.SetSequenceValue(context.Connection, "staff.gperson", sequenceValue);
                        sequenceExists = true;
                        break;
                }
            // Checked after the loop, so the error surfaces only once all rows have been inserted.
            // A stream cut off before the sequence element is reported as a wrong format instead
            // of finishing silently.
            if (!sequenceExists)
                throw new AriesException(ErrorCode.WrongFormatError);
        }
    }
}
