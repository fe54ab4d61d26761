/*
 * Copies pass records from the Oracle PASS table into the PostgreSQL staff.pass table, using a
 * saved XML entity named passList as the carrier. Export reads every PASS row, plus an activation
 * time looked up in LASTPLACE, into one "pass" element per row with column values as attributes.
 * It then appends a "sequence" element holding the next value of sq_pass. Import streams that XML
 * back and hands each pass element to ConversionEntity.Insert; when a pass has a pass_uid, it also
 * writes a row to replication_branch.info_passes. It sets staff.sq_pass from the sequence element,
 * nulls empty pincodes and fails if no sequence element was found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using NpgsqlTypes;

using Oracle.ManagedDataAccess.Client;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class Pass
    {
        /// <summary>
        /// Name of the element that carries the Oracle sequence value; Import needs at least one
        /// such element in the entity or it throws after processing everything else.
        /// </summary>
        private const string SeqValueElementName = "sequence";

        /// <summary>
        /// Element name for a single pass record, shared by the element Export writes and the
        /// switch case Import matches, so both sides must keep the same value.
        /// </summary>
        private const string ConversionEntityName = "pass";
        /// <summary>
        /// Column map used by Clear and Insert during Import; each field name must match an
        /// attribute Export writes. pass_uid, owner_uid, version and version_properties are
        /// exported but absent here, because Import writes them to replication_branch.info_passes
        /// instead. The last entry gives two names, activation_time being the attribute Export
        /// writes and activatetime the column alias in the Oracle query.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            ConversionEntityName,
            "pass",
            "staff.pass",
            new List<ConversionEntity.Field>()
            {
                new ConversionEntity.Field("pincode", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("pass_opsgroup_identification", NpgsqlDbType.Integer),
                new ConversionEntity.Field("pass_opsgroup_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("pass_number", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("oper_host", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("createdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("alterdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
                new ConversionEntity.Field("acceptperson", NpgsqlDbType.Integer),
                new ConversionEntity.Field("startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("enddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("visitgoalid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("confirmperson", NpgsqlDbType.Integer),
                new ConversionEntity.Field("returnreasonid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("noapb", NpgsqlDbType.Integer),
                new ConversionEntity.Field("cardstatus", NpgsqlDbType.Integer),
                new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
                new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("ps_comment", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("is_mat", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("passformid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("unblockeddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("blockeddate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("blockedid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("corp_code", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("passtype", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("starttime", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("returndate", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("endtime", NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("export_count", NpgsqlDbType.Integer),
                new ConversionEntity.Field("cp_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("route_sdn", NpgsqlDbType.Integer),
                new ConversionEntity.Field("acceptorgid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("print_count", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("personid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("cardid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("passkindid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("accesslevel", NpgsqlDbType.Integer),
                new ConversionEntity.Field("passid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("acceptdepid", NpgsqlDbType.Integer),
                new ConversionEntity.Field("activation_time", "activatetime", NpgsqlDbType.TimestampTZ)
            });
        /// <summary>
        /// Name of the root element and the key under which Export saves the entity and Import
        /// reads it back.
        /// </summary>
        private const string EntityName = "passList";

        /// <summary>
        /// Builds the passList element from Oracle and saves it through the context; the passes
        /// come first and the sequence element is appended last.
        /// </summary>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт пропусков", Logger.OperationProgressType.Undefined);
            
            XElement xmlEntities = new XElement(EntityName);

            // Column order in this query fixes the ordinals used by the reads below, so adding or
            // moving a column shifts every following index. The activatetime scalar subquery
            // yields NULL when LASTPLACE has no row for the pass, and Oracle raises an error if it
            // has more than one.
            using (OracleCommand cmd = new OracleCommand(
                "SELECT p.passid,\r\n       p.accesslevel,\r\n       p.passkindid,\r\n       p.cardid,\r\n       p.personid,\r\n       p.pincode,\r\n       p.cardstatus,\r\n       p.createdate,\r\n       p.alterdate,\r\n       p.operno,\r\n       p.acceptperson,\r\n       p.startdate,\r\n       p.enddate,\r\n       p.visitgoalid,\r\n       p.confirmperson,\r\n       p.returnreasonid,\r\n       p.noapb,\r\n       p.acceptdepid,\r\n       p.acceptorgid,\r\n       p.starttime,\r\n       p.endtime,\r\n       p.returndate,\r\n       p.passtype,\r\n       p.corp_code,\r\n       p.blockedid,\r\n       p.blockeddate,\r\n       p.unblockeddate,\r\n       p.passformid,\r\n       p.is_mat,\r\n       p.ps_comment,\r\n       p.ver_startdate,\r\n       p.rec_version,\r\n       p.operation_mode,\r\n       p.print_count,\r\n       p.export_count,\r\n       p.oper_ip_address,\r\n       p.oper_host,\r\n       p.create_date,\r\n       p.pass_number,\r\n       p.pass_opsgroup_id,\r\n       p.pass_opsgroup_identification,\r\n       p.route_sdn,\r\n       p.cp_id,\r\n       (select activatetime from LASTPLACE l where l.passid = p.passid) as activatetime,\r\n       p.pass_uid,\r\n       p.owner_uid,\r\n       p.version,\r\n       p.version_properties\r\n  FROM PASS p",
                context.Connection))
            {
                using (OracleDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        // The element is attached to the root before its attributes are filled; it
                        // is the same object, so attributes added afterwards still end up in the
                        // saved document.
                        var xPass = new XElement(ConversionEntityName);
                        xmlEntities.Add(xPass);

                        // The first columns other than passkindid and pincode are read with plain
                        // GetValue, while the rest go through GetNullableValue.
                        xPass.Add(new XAttribute("passid", rd.GetValue(0)));
                        xPass.Add(new XAttribute("accesslevel", rd.GetValue(1)));
                        xPass.Add(new XAttribute("passkindid", rd.GetNullableValue(2)));
                        xPass.Add(new XAttribute("cardid", rd.GetValue(3)));
                        xPass.Add(new XAttribute("personid", rd.GetValue(4)));
                        xPass.Add(new XAttribute("pincode", rd.GetNullableValue(5)));
                        xPass.Add(new XAttribute("cardstatus", rd.GetValue(6)));
                        xPass.Add(new XAttribute("createdate", rd.GetNullableValue(7)));
                        xPass.Add(new XAttribute("alterdate", rd.GetNullableValue(8)));
                        xPass.Add(new XAttribute("operno", rd.GetNullableValue(9)));
                        xPass.Add(new XAttribute("acceptperson", rd.GetNullableValue(10)));
                        xPass.Add(new XAttribute("startdate", rd.GetNullableValue(11)));
                        xPass.Add(new XAttribute("enddate", rd.GetNullableValue(12)));
                        xPass.Add(new XAttribute("visitgoalid", rd.GetNullableValue(13)));
                        xPass.Add(new XAttribute("confirmperson", rd.GetNullableValue(14)));
                        xPass.Add(new XAttribute("returnreasonid", rd.GetNullableValue(15)));
                        xPass.Add(new XAttribute("noapb", rd.GetNullableValue(16)));
                        xPass.Add(new XAttribute("acceptdepid", rd.GetNullableValue(17)));
                        xPass.Add(new XAttribute("acceptorgid", rd.GetNullableValue(18)));
                        xPass.Add(new XAttribute("starttime", rd.GetNullableValue(19)));
                        xPass.Add(new XAttribute("endtime", rd.GetNullableValue(20)));
                        xPass.Add(new XAttribute("returndate", rd.GetNullableValue(21)));
                        xPass.Add(new XAttribute("passtype", rd.GetNullableValue(22)));
                        xPass.Add(new XAttribute("corp_code", rd.GetNullableValue(23)));
                        xPass.Add(new XAttribute("blockedid", rd.GetNullableValue(24)));
                        xPass.Add(new XAttribute("blockeddate", rd.GetNullableValue(25)));
                        xPass.Add(new XAttribute("unblockeddate", rd.GetNullableValue(26)));
                        xPass.Add(new XAttribute("passformid", rd.GetNullableValue(27)));
                        xPass.Add(new XAttribute("is_mat", rd.GetNullableValue(28)));
                        xPass.Add(new XAttribute("ps_comment", rd.GetNullableValue(29)));
                        xPass.Add(new XAttribute("ver_startdate", rd.GetNullableValue(30))); 
                        xPass.Add(new XAttribute("rec_version", rd.GetNullableValue(31))); 
                        xPass.Add(new XAttribute("operation_mode", rd.GetNullableValue(32)));
                        xPass.Add(new XAttribute("print_count", rd.GetNullableValue(33)));
                        xPass.Add(new XAttribute("export_count", rd.GetNullableValue(34)));
                        xPass.Add(new XAttribute("oper_ip_address", rd.GetNullableValue(35)));
                        xPass.Add(new XAttribute("oper_host", rd.GetNullableValue(36)));
                        xPass.Add(new XAttribute("create_date", rd.GetNullableValue(37)));
                        xPass.Add(new XAttribute("pass_number", rd.GetNullableValue(38)));
                        xPass.Add(new XAttribute("pass_opsgroup_id", rd.GetNullableValue(39)));
                        xPass.Add(new XAttribute("pass_opsgroup_identification", rd.GetNullableValue(40)));
                        xPass.Add(new XAttribute("route_sdn", rd.GetNullableValue(41)));
                        xPass.Add(new XAttribute("cp_id", rd.GetNullableValue(42)));
                        xPass.Add(new XAttribute("activation_time", rd.GetNullableValue(43)));
                        // The two identifiers are read as GUIDs; on import an empty pass_uid means
                        // no replication row is written for this pass.
                        xPass.Add(new XAttribute("pass_uid", rd.GetNullableGuid(44)));
                        xPass.Add(new XAttribute("owner_uid", rd.GetNullableGuid(45)));
                        // GetInt32 has no null handling, so a NULL version or version_properties
                        // stops the export with an exception.
                        xPass.Add(new XAttribute("version", rd.GetInt32(46)));
                        xPass.Add(new XAttribute("version_properties", rd.GetInt32(47)));
                    }
                }
            }

            // Appended after every pass element, so in document order Import meets the sequence
            // last.
            XElement xSeqValue = new XElement(SeqValueElementName);
            xmlEntities.Add(xSeqValue);
            using (OracleCommand cmd = new OracleCommand(
                $"SELECT sq_pass.nextval FROM dual",
                context.Connection))
            {
                // Reading nextval advances the Oracle sequence, so each export run consumes one
                // value; ExecuteScalar's result is stored as text.
                object sequenceValue = cmd.ExecuteScalar();
                xSeqValue.Value = sequenceValue.ToString();
            }

            // Hands the finished tree to the context under EntityName, the same key Import later
            // opens.
            context.SaveEntity(EntityName, xmlEntities);
        }

        /// <summary>
        /// Reads the passList entity back into PostgreSQL; the order is Clear, then per-element
        /// inserts and sequence setting, then pincode cleanup, then the sequence check.
        /// </summary>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт пропусков", Logger.OperationProgressType.Undefined);
            
            // Called before any element is read, so rows inserted in this run are not affected by
            // it.
            ConversionEntity.Clear(context.Connection);

            var reader = context.GetXmlReader(EntityName);

            // Set only by the sequence case; checked after the whole stream is processed.
            bool seqValueFinded = false;
            while (reader.Read())
            {
                // Nodes with other names, such as the passList root, fall through without action.
                // ReadSubtree with XElement.Load takes one element at a time, so the whole
                // document is never held in memory.
                switch (reader.Name)
                {
                    case ConversionEntityName:
                        {
                            XElement entity = XElement.Load(reader.ReadSubtree());

                            // The pass is written to staff.pass before its replication row, using
                            // the attribute names matched against the ConversionEntity field list.
                            ConversionEntity.Insert(context.Connection, entity);

                            // A missing or empty pass_uid skips the info_passes insert entirely;
                            // the pass itself is already inserted.
                            string strUid = entity.GetString("pass_uid");
                            if (!string.IsNullOrEmpty(strUid))
                            {
                                using (NpgsqlCommand cmd = new NpgsqlCommand(
                                    "insert into replication_branch.info_passes\r\n  (pass_id, pass_uid, owner_uid, version, version_properties)\r\nvalues\r\n  (:pId, :pUid, :pOwnerUid, :pVersion, :pVersionProperties)",
                                    context.Connection))
                                {
                                    cmd.Parameters.AddWithValue("pId", entity.GetInt("passid"));
                                    // new Guid throws FormatException if the attribute text is not
                                    // a GUID, which aborts the import at this pass.
                                    cmd.Parameters.AddWithValue("pUid", new Guid(strUid));
                                    // An empty owner_uid becomes NULL.
                                    string ownerUid = entity.GetString("owner_uid");
                                    // The cast to object gives both branches of the conditional a
                                    // common type, which C# needs when one side is DBNull and the
                                    // other is Guid.
                                    cmd.Parameters.AddWithValue("pOwnerUid", string.IsNullOrEmpty(ownerUid) ? DBNull.Value : (object)new Guid(ownerUid));
                                    cmd.Parameters.AddWithValue("pVersion", entity.GetInt("version"));
                                    cmd.Parameters.AddWithValue("pVersionProperties", entity.GetInt("version_properties"));
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            break;
                        }
                    case SeqValueElementName:
                        {
                            XElement seqElement = XElement.Load(reader.ReadSubtree());
                            // The text written by Export is passed as is; if several sequence
                            // elements appear, each one is applied in turn.
                            PostgresDb.SetSequenceValue(context.Connection,
                                "staff.sq_pass",
                                seqElement.Value);
                            seqValueFinded = true;
                            break;
                        }
                }
            }
            // Runs over the whole table after all inserts, turning every empty-string pincode into
            // NULL, whichever pass it came from.
            using (var cmd = new NpgsqlCommand(
                "update staff.pass set pincode=null where pincode='';",
                context.Connection))
            {
                cmd.ExecuteNonQuery();
            }
            // The check comes after all inserts and the pincode update, so a missing sequence
            // element throws only once that work is done.
            if (!seqValueFinded)
            {
                throw new AriesException(ErrorCode.WrongFormatError);
            }
        }
    }
}
