/*
 * Moves the common.bconsts settings table between a database and an XML export, then seeds default
 * settings after an import and offers lookups of a few flags. Export selects the table through the
 * shared ConversionEntity mapping and saves the result under the constsList key. Import clears the
 * table, inserts each bconsts element read from that key while tracking the largest id, and then
 * runs one batch that adds missing default names with ids above that id. The check methods each
 * read one value by name, and ConvertReplicationConsts rewrites legacy '1' replication values to
 * 'true', the only value two of those checks accept.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Common
{
    public static class Consts
    {
        /// <summary>
        /// Export saves under this key and Import asks the context for a reader by it, so the two
        /// sides must keep the same value.
        /// </summary>
        private const string EntityName = "constsList";
        private const string HumanReadableName = "Общие настройки";

        /// <summary>
        /// Wraps what ConversionEntity.Select returns for common.bconsts in a single constsList
        /// element and hands it to the context to persist.
        /// </summary>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Общие настройки", Logger.OperationProgressType.Undefined);
            var element = new XElement(EntityName);
            element.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, element);
        }

        /// <summary>
        /// The table is cleared first, so import replaces its contents. Rows that existed before
        /// and are absent from the file are lost, except for the default names that the closing
        /// batch adds back with default values.
        /// </summary>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Общие настройки", Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);
            // Largest imported id, kept so the seeded default rows get ids above it. It stays 0
            // when the file holds no bconsts elements, and the defaults then start at 1.
            var maxId = 0;
            var xmlReader = context.GetXmlReader(EntityName);
            // Walks the reader node by node instead of handing it to the ConversionEntity.Insert
            // reader overload, so each row's id can be seen as it is inserted.
            while (xmlReader.Read())
            {
                if (xmlReader.Name.Equals("bconsts"))
                {
                    // Loads only this element's subtree into an XElement, so the same object can
                    // be inserted and have its id read.
                    var el = XElement.Load(xmlReader.ReadSubtree());
                    ConversionEntity.Insert(context.Connection, el);
                    // Ids are taken from the file as they are. Only their maximum matters here, so
                    // the order of elements in the file does not.
                    var id = XelementHelper.GetInt(el, "id");
                    if (id > maxId)
                    {
                        maxId = id;
                    }
                }
            }

            // Each {++maxId} is evaluated while the C# string is built, in text order, so the 41
            // statements get consecutive ids whether or not their rows are actually inserted.
            // Example: with a highest imported id of 40, WEBP_PORTAL_ADDRESS gets 41 and
            // WEBP_SHOW_ADDFLD20 gets 81. A name that is already present skips its insert through
            // the not-exists guard, which leaves a gap in the ids but no duplicate name. The
            // portal and mail sender settings default to empty strings, the next two to '0', and
            // every WEBP_SHOW flag to '1'.
            using (DbCommand insertCommand = new NpgsqlCommand(
                $@"insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_PORTAL_ADDRESS', '', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_PORTAL_ADDRESS');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_EMAIL_SENDER_ADDRESS', '', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_EMAIL_SENDER_ADDRESS');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_EMAIL_SENDER_PASSWORD', '', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_EMAIL_SENDER_PASSWORD');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_EMAIL_SENDER_SMTP_HOST', '', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_EMAIL_SENDER_SMTP_HOST');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_EMAIL_SENDER_SMTP_PORT', '', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_EMAIL_SENDER_SMTP_PORT');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_EMAIL_SENDER_SMTP_USE_SSL', '', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_EMAIL_SENDER_SMTP_USE_SSL');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'QR_PASS_FORMAT_TYPE', '0', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'QR_PASS_FORMAT_TYPE');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SELF_REG_PASS_DEP', '0', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SELF_REG_PASS_DEP');


insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_PHONE', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_PHONE');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDRESS', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDRESS');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_CITIZENSHIP', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_CITIZENSHIP');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_BIRTHPLACE', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_BIRTHPLACE');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_BIRTHDATE', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_BIRTHDATE');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_SEX', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_SEX');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_DOCTYPE', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_DOCTYPE');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_DOCSER', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_DOCSER');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_DOCNO', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_DOCNO');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_DOCISSUEORGAN', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_DOCISSUEORGAN');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_DOCISSUEDATE', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_DOCISSUEDATE');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_PHOTO', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_PHOTO');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_PHOTOWITHPASSPORT', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_PHOTOWITHPASSPORT');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD1', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD1');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD2', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD2');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD3', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD3');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD4', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD4');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD5', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD5');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD6', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD6');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD7', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD7');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD8', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD8');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD9', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD9');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD10', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD10');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD11', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD11');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD12', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD12');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD13', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD13');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD14', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD14');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD15', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD15');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD16', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD16');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD17', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD17');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD18', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD18');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD19', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD19');

insert into common.bconsts (id, name, value, constant_group) 
select {++maxId}, 'WEBP_SHOW_ADDFLD20', '1', 'COMMON' 
where not exists (select 1 from common.bconsts where name = 'WEBP_SHOW_ADDFLD20');", context.Connection))
            {
                // Sends the whole multi-statement text as one command on the import connection.
                insertCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns true only when the LOG_HISTORY value is exactly the string '1'. With no such
        /// row, ExecuteScalar returns null, which the cast passes through and the comparison turns
        /// into false.
        /// </summary>
        public static bool CheckAuditEnabled(NpgsqlConnection connection)
        {
            using (DbCommand command = new NpgsqlCommand(@"SELECT value FROM common.bconsts where name= 'LOG_HISTORY'", connection))
            {
                var auditEnabled = (string)command.ExecuteScalar();
                return string.Equals(auditEnabled, "1");
            }
        }

        /// <summary>
        /// Unlike the audit check, this compares with 'true'. The as-cast turns a missing row or a
        /// non-string value into null, and so into false. A legacy '1' therefore reads as disabled
        /// until ConvertReplicationConsts has run.
        /// </summary>
        public static bool CheckReplicationEnabled(NpgsqlConnection connection)
        {
            using (DbCommand command = new NpgsqlCommand(@"SELECT value FROM common.bconsts where name= 'Replication.IsIn'", connection))
            {
                var replEnabled = command.ExecuteScalar() as string;
                return string.Equals(replEnabled, "true");
            }
        }

        /// <summary>
        /// Rewrites the two replication flags from '1' to 'true', so the check methods, which
        /// accept only 'true', see them as enabled. Rows holding any other value, and missing rows,
        /// are left as they are, so running it a second time changes nothing more.
        /// </summary>
        public static void ConvertReplicationConsts(NpgsqlConnection connection)
        {
            using (DbCommand command = new NpgsqlCommand(@"update common.bconsts set value='true' where name='Replication.IsIn' and value='1'", connection))
            {
                command.ExecuteNonQuery();
            }

            // Applies the same rewrite to the center flag that CheckReplicationCenterEnabled
            // reads.
            using (DbCommand command = new NpgsqlCommand(@"update common.bconsts set value='true' where name='Replication.IsCenterEnabled' and value='1'", connection))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Follows the same rules as CheckReplicationEnabled, applied to
        /// Replication.IsCenterEnabled.
        /// </summary>
        public static bool CheckReplicationCenterEnabled(NpgsqlConnection connection)
        {
            using (DbCommand command = new NpgsqlCommand(@"SELECT value FROM common.bconsts where name= 'Replication.IsCenterEnabled'", connection))
            {
                var replEnabled = command.ExecuteScalar() as string;
                return string.Equals(replEnabled, "true");
            }
        }

        /// <summary>
        /// Mapping shared by Export and Import. It targets common.bconsts with four columns, each
        /// given an Npgsql type; the three text columns also carry a second, upper-case name next
        /// to the column name.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "bconsts",
            "bconsts",
            "common.bconsts",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", "CONST_NAME", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("value", "CONST_VALUE", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("constant_group", "CONST_GROUP", NpgsqlDbType.Varchar),
            });
    }
}
