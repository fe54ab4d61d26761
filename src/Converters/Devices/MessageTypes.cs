/*
 * Converts device message types from MSGTYPES into driver.message_types and then adds a set of
 * fixed system messages. Export saves every mapped row. Import clears the target, streams the
 * saved rows one at a time while tracking the highest message_type_id, and then runs two insert
 * commands whose ids continue from that maximum. Most of the fixed rows are guarded, so each is
 * added only when the imported data has no row with the same driver type, device type and code.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class MessageTypes
    {
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("message_types", "MSGTYPES", "driver.message_types", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("message_type_id", "ID"),
                new ConversionEntity.Field("driver_type_id", "DRIVERID"),
                new ConversionEntity.Field("device_type_id", "DEVICETYPE"),
                new ConversionEntity.Field("code", "MESSAGECODE"),
                new ConversionEntity.Field("message_profile_id", "PRIORITY"),
                new ConversionEntity.Field("text", "MESSAGETEXT", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("new_state", "NEWSTATE"),
                new ConversionEntity.Field("is_passage", "USEINCTRLAREAS", NpgsqlDbType.Boolean, s => s.Equals("1")),
                new ConversionEntity.Field("pass_direction", "PASSDIRECTION", NpgsqlDbType.Boolean, s =>
                {
                    // An empty source value becomes NULL. Any other value is inverted: "1" gives
                    // false, and anything else, such as "0", gives true. The is_passage converter
                    // above is not inverted: only "1" gives true, and an empty value gives false
                    // rather than NULL.
                    if(s.Equals(string.Empty))
                        return DBNull.Value;
                    return !s.Equals("1");
                }),
            });
        
        private const string EntityName = "messageTypeList";
        private const string HumanReadableName = "События устройств";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation($"Экспорт: {HumanReadableName}");

            var entityCollectionRoot = new XElement(EntityName);
            entityCollectionRoot.Add(ConversionEntity.Select(context.Connection));

            context.SaveEntity(EntityName, entityCollectionRoot);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation($"Импорт: {HumanReadableName}");

            ConversionEntity.Clear(context.Connection);

            int maxId = 0;
            var reader = context.GetXmlReader(EntityName);
            while (reader.Read())
            {
                // Only elements named message_types are loaded. Each one is inserted as soon as it
                // is read, so only one row is held in memory at a time.
                if(!reader.Name.Equals("message_types"))
                    continue;
                
                var rowElement = XElement.Load(reader.ReadSubtree());

                ConversionEntity.Insert(context.Connection, rowElement);

                // The highest id seen becomes the base for the fixed rows added after the loop.
                int id = XelementHelper.GetInt(rowElement, "message_type_id");
                if (id > maxId)
                    maxId = id;
            }

            // Each ++maxId is evaluated left to right while the string is built, whether or not
            // its insert later runs. With a highest imported id of 300, the nine rows get ids 301
            // to 309, and an insert skipped by its guard leaves a gap. The guards also compare
            // driver_type_id, so the two code 176 rows, with driver types 1 and 0, are checked
            // separately. The last statement has no guard and is always inserted.
            using (var command = new Npgsql.NpgsqlCommand(
                         $@"insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 1, 0, 176, 4, 'Печать QR-кода'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 176 and driver_type_id = 1);


insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 185, 4, 'Автоматическая блокировка неиспользуемых пропусков'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 185 and driver_type_id = 0);


insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 175, 4, 'Сообщение доставлено в Telegram'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 175 and driver_type_id = 0);

insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 176, 4, 'Сообщение не доставлено в Telegram'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 176 and driver_type_id = 0);

insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 177, 4, 'СМС доставлено на SMPP-сервер'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 177 and driver_type_id = 0);

insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 178, 4, 'СМС не доставлено на SMPP-сервер'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 178 and driver_type_id = 0);

insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 179, 4, 'Email доставлено на SMTP-сервер'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 179 and driver_type_id = 0);

insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 180, 4, 'Email не доставлено на SMTP-сервер'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 180 and driver_type_id = 0);

insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
values ({++maxId}, 5, 46, 3, 1, 'Запуск сценария пропущен');", context.Connection))
            {
                command.ExecuteNonQuery();
            }
            
            // This separate command continues the same counter, so in the example above its row
            // gets 310. It is guarded in the same way as the earlier batch.
            using (var command = new Npgsql.NpgsqlCommand(
                       $@"insert into driver.message_types(message_type_id, driver_type_id, device_type_id, code, message_profile_id, text) 
select {++maxId}, 0, 0, 199, 4, 'Автоматическая блокировка пропусков с просроченным COVID-сертификатом'  
where not exists (select 1 from driver.message_types where device_type_id = 0 and code = 199 and driver_type_id = 0);", context.Connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
