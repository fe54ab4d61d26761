/*
 * Moves dictionary values from the Oracle table dictvals into PostgreSQL table staff.dictvals and
 * fills the replication tables for values that carry a uid. Export reads a fixed column list by
 * position and writes one dictvals element per row. These elements also carry
 * dictionary_value_uid, owner_uid and version, which are not in the ConversionEntity field list.
 * It then appends the next value of gdictvals as a sequence element. Import streams the saved XML:
 * each row element is inserted into staff.dictvals and, when it has a uid, also into one
 * replication table chosen by attributeid. The sequence element sets staff.gdictvals. Two fixed
 * system values are added at the end, and the import fails if no sequence element was found.
 */
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    /// <summary>
    /// Конвертация значений словарей
    /// </summary>
    public static class DictVal
    {
        /// <summary>
        /// Имя сущности
        /// </summary>
        private const string EntityName = "dictValList";

        /// <summary>
        /// Человекочитаемое имя сущности
        /// </summary>
        private const string HumanReadableName = "Значения словарей";


        /// <summary>
        /// Имя элемента, колторый служит в качестве контейнера для значения sequence
        /// </summary>
        private const string SeqValueElementName = "sequence";

        /// <summary>
        /// Имя сущности, которая будет подхвачена механизмом импорта и экспорта
        /// </summary>
        private const string ConversionEntityName = "dictvals";

        /// <summary>
        /// Таблица
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            ConversionEntityName,
            ConversionEntityName,
            "staff.dictvals",
            new System.Collections.Generic.List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("dictvalid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("attributeid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("attributeval", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("def_al", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("up_attributeval", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("dv_parentid", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("workplaceorg", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("workplacedep", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("ver_startdate", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("operno", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("operation_mode", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ican_free_in_out_in_worktime", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("child_deps", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("oper_ip_address", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("oper_host", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("create_date", NpgsqlTypes.NpgsqlDbType.TimestampTZ),
                new ConversionEntity.Field("isystem", NpgsqlTypes.NpgsqlDbType.Smallint),
            });


        ///<summary>Экспорт справочника</summary>
        ///<param name="context">Контекст экспорта</param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            var items = new XElement(EntityName);

            // The column order here must match the index order in the loop below: 20 columns read
            // by position. The last three are read back by Import for the replication tables.
            const string Sql = @"select dictvalid,
       attributeid,
       attributeval,
       def_al,
       up_attributeval,
       dv_parentid,
       workplaceorg,
       workplacedep,
       ver_startdate,
       operno,
       operation_mode,
       ican_free_in_out_in_worktime,
       child_deps,
       oper_ip_address,
       oper_host,
       create_date,
       isystem,
       dictionary_value_uid,
       owner_uid,
       version
  from dictvals";

            // Both the command and the reader are disposed when the block ends.
            using (var sourceCommand = new OracleCommand(Sql, context.Connection))
            using (var source = sourceCommand.ExecuteReader())
            {
                while (source.Read())
                {
                    // The element name equals ConversionEntityName, which is the case label Import
                    // switches on to recognise row elements.
                    var xElement = new XElement(ConversionEntityName);

                    // The element is attached before its attributes are added; it is the same
                    // object, so the attributes filled in below still end up in the saved tree.
                    items.Add(xElement);

                    // index restarts at 0 for each row, and every line below increments it, so
                    // moving or removing one line shifts all later columns onto the wrong
                    // attribute names.
                    int index = 0;

                    // Plain GetValue is used for dictvalid, attributeid, attributeval, dv_parentid
                    // and version, while the remaining columns go through the nullable helpers.
                    xElement.Add(new XAttribute("dictvalid", source.GetValue(index++)));
                    xElement.Add(new XAttribute("attributeid", source.GetValue(index++)));
                    xElement.Add(new XAttribute("attributeval", source.GetValue(index++)));
                    xElement.Add(new XAttribute("def_al", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("up_attributeval", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("dv_parentid", source.GetValue(index++)));
                    xElement.Add(new XAttribute("workplaceorg", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("workplacedep", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("ver_startdate", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("operno", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("operation_mode", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("ican_free_in_out_in_worktime", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("child_deps", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("oper_ip_address", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("oper_host", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("create_date", source.GetNullableValue(index++)));
                    xElement.Add(new XAttribute("isystem", source.GetNullableValue(index++)));
                    // Both uid columns go through GetNullableGuid; Import treats an empty
                    // dictionary_value_uid as "no replication row" and an empty owner_uid as NULL.
                    xElement.Add(new XAttribute("dictionary_value_uid", source.GetNullableGuid(index++)));
                    xElement.Add(new XAttribute("owner_uid", source.GetNullableGuid(index++)));
                    xElement.Add(new XAttribute("version", source.GetValue(index++)));                    
                }
            }
            // The sequence element is added after all rows, and Import recognises it by name
            // wherever it appears.
            var sequence = new XElement(SeqValueElementName);
            items.Add(sequence);
            // Reading nextval advances gdictvals by one in the source database, and the value
            // becomes the PostgreSQL sequence value on import.
            using (var command = new OracleCommand("SELECT gdictvals.nextval FROM dual", context.Connection))
            {
                object result = command.ExecuteScalar();
                sequence.Value = result.ToString();
            }

            context.SaveEntity(EntityName, items);
        }


        ///<summary>Импорт справочника</summary>
        ///<param name="context">Контекст импорта</param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Clear runs before any element is read, so every insert below goes into the table as
            // Clear leaves it.
            ConversionEntity.Clear(context.Connection);

            // The entity is read through a reader element by element instead of being loaded as
            // one tree.
            var source = context.GetXmlReader(EntityName);
            bool isSequenceLoaded = false;
            // Read visits every node, including the root and end tags; the switch acts only on the
            // two element names and ignores all other nodes.
            while (source.Read())
            {
                switch (source.Name)
                {
                    case ConversionEntityName:
                        {
                            // ReadSubtree limits the load to the current element, so one row at a
                            // time is turned into an XElement.
                            var element = XElement.Load(source.ReadSubtree());
                            // Every row element is inserted into staff.dictvals first, whether or
                            // not it goes on to a replication table.
                            ConversionEntity.Insert(context.Connection, element);

                            // для справочника "Договорных подразделений" заполним таблицу replication_branch.info_organization_nodes
                            var uid = XelementHelper.GetString(element, "dictionary_value_uid");
                            if (string.IsNullOrEmpty(uid))
                            {
                                // Inside the switch, continue moves on to the next Read of the
                                // enclosing while loop; rows without a uid get no replication
                                // entry.
                                continue;
                            }

                            var attributeId = XelementHelper.GetInt(element, "attributeid");
                            // Attribute ids 6 and 7 go to info_organization_nodes, for example
                            // attributeid 6 with dictvalid 40 gives organization_node_id 40, and
                            // any other attribute id falls through to info_dictionary_values.
                            if (attributeId == 6 || attributeId == 7)
                            {
                                const string sql =
                                    @"insert into replication_branch.info_organization_nodes
  (organization_node_id, organization_node_uid, owner_uid, version)
values
  (:pId, :pUid, :pOwnerUid, :pVersion)";
                                using (var dest = new NpgsqlCommand(sql, context.Connection))
                                {
                                    dest.Parameters.AddWithValue("pId", XelementHelper.GetInt(element, "dictvalid"));
                                    // new Guid throws a FormatException if the uid text is not a
                                    // valid GUID, which stops the import at this row.
                                    dest.Parameters.AddWithValue("pUid", new System.Guid(uid));
                                    // For these two attribute ids an empty owner_uid becomes NULL.
                                    var ownerUid = XelementHelper.GetString(element, "owner_uid");
                                    dest.Parameters.AddWithValue("pOwnerUid", string.IsNullOrEmpty(ownerUid) ? System.DBNull.Value : (object)new System.Guid(ownerUid));
                                    // version is read as an int, the same way as in the
                                    // info_dictionary_values insert below.
                                    dest.Parameters.AddWithValue("pVersion", XelementHelper.GetInt(element, "version"));

                                    dest.ExecuteNonQuery();
                                }

                                // Skips the insert below, so each row with a uid lands in exactly
                                // one of the two replication tables.
                                continue;
                            }

                            // IDs для прочих видов справочников могут пересекаться - 
                            // для равномерности заполним taблицy replication_branch.info_dictionary_values
                            const string sql2 =
                                @"insert into replication_branch.info_dictionary_values
  (dictionary_value_id, dictionary_value_uid, version)
values
  (:pId, :pUid, :pVersion)";
                            // Only id, uid and version are written here; owner_uid is not used for
                            // these attribute ids.
                            using (var dest = new NpgsqlCommand(sql2, context.Connection))
                            {
                                dest.Parameters.AddWithValue("pId", XelementHelper.GetInt(element, "dictvalid"));
                                dest.Parameters.AddWithValue("pUid", new System.Guid(uid));
                                dest.Parameters.AddWithValue("pVersion", XelementHelper.GetInt(element, "version"));

                                dest.ExecuteNonQuery();
                            }
                            // Goes on to the next node of the reader, as with the other continue
                            // statements in this case.
                            continue;
                        }
                    case SeqValueElementName:
                        {
                            var element = XElement.Load(source.ReadSubtree());
                            // The sequence is set as soon as its element is met, and the flag
                            // records that a sequence element was seen for the final check.
                            PostgresDb.SetSequenceValue(context.Connection, "staff.gdictvals", element.Value);
                            isSequenceLoaded = true;

                            // break leaves only the switch, and the while loop goes on reading the
                            // following nodes.
                            break;
                        }
                }
            }


            // Two fixed system values, with attributeid 13 and ids -1113 and -1119, are inserted
            // after all loaded rows, so the exported data must not contain these ids as well.
            const string sql3 = @"INSERT INTO staff.dictvals
  (dictvalid, attributeid, attributeval, dv_parentid, isystem)
VALUES
  (-1113,
   13,
   'Автоматическая блокировка неиспользуемых пропусков',
   -1,
   1)";

            // Runs on the same connection as the loaded rows, after the reader loop has finished.
            using (var command = new NpgsqlCommand(sql3, context.Connection))
            {
                command.ExecuteNonQuery();
            }

            const string sql4 = @"INSERT INTO staff.dictvals
  (dictvalid, attributeid, attributeval, dv_parentid, isystem)
VALUES
  (-1119,
   13,
   'Срок действия COVID-сертификата закончился',
   -1,
   1);";

            // Inserts the second fixed system value, -1119, after the first one.
            using (var command = new NpgsqlCommand(sql4, context.Connection))
            {
                command.ExecuteNonQuery();
            }

            // The check comes last, so a file with no sequence element still fails the import, but
            // only after every row and both fixed values have been written.
            if (!isSequenceLoaded)
            {
                throw new AriesException(ErrorCode.WrongFormatError);
            }
        }
    }
}
