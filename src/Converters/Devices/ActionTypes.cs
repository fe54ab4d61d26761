/*
 * Copies device action type rows from the source database into an XML entity on export, and from
 * that entity into driver.action_types on import. Export selects every row through the shared
 * field mapping and saves it under the list element. Import clears the target table, streams the
 * saved rows one by one, and then appends two fixed script actions whose ids follow the highest
 * imported id.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Devices
{
    public static class ActionTypes
    {
        /// <summary>
        /// Maps each target column to its source column in SCACTION. The first argument is the
        /// element name each row is written under, and Import matches rows by that literal name.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity("action_types", "SCACTION", "driver.action_types", new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("action_type_id", "ACTIONNO"),
                new ConversionEntity.Field("driver_type_id", "DRIVERNO"),
                new ConversionEntity.Field("device_type_id", "DEVTYPE"),
                new ConversionEntity.Field("code", "ACTIONCODE"),
                new ConversionEntity.Field("name", "ACTIONNAME", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("parameter_type", "PARAMTYPE"),
                new ConversionEntity.Field("parameter_name", "PARAMNAME", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("parameter_max_value", "MAXPARAMVALUE"),
                new ConversionEntity.Field("parameter_min_value", "MINPARAMVALUE"),
                new ConversionEntity.Field("is_script_action", "ISSCACTION", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("image_index", "IMAGEINDEX"),
                new ConversionEntity.Field("driver_host_execute", "EXECUTEONSERVER", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("execute_in_main_thread", "EXECUTEINMAINTHREAD", NpgsqlDbType.Boolean)
            });
        
        private const string EntityName = "actionTypeList";
        private const string HumanReadableName = "Действия устройств";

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
                // Only row elements are loaded; the root and any other nodes are skipped. Reading
                // one row subtree at a time keeps just the current row in memory rather than the
                // whole entity.
                if(!reader.Name.Equals("action_types"))
                    continue;
                
                var rowElement = XElement.Load(reader.ReadSubtree());

                ConversionEntity.Insert(context.Connection, rowElement);

                // The running maximum supplies the ids for the two fixed rows inserted after the
                // loop.
                int id = XelementHelper.GetInt(rowElement, "action_type_id");
                if (id > maxId)
                    maxId = id;
            }

            const string insertQuery = @"insert into driver.action_types (action_type_id, driver_type_id, device_type_id, code, name, is_script_action) values ({0}, 0, 0, 5, 'Записать информацию в Active Directory', true);

insert into driver.action_types (action_type_id, driver_type_id, device_type_id, code, name, is_script_action) values ({1}, 0, 0, 2, 'Проверить полномочия', true);";

            // The format arguments are evaluated left to right. With a highest imported id of 40,
            // the first row gets 41 and the second 42; with no imported rows they get 1 and 2.
            // These inserts have no existence check and always run after the rows are imported.
            using (var command = new Npgsql.NpgsqlCommand(string.Format(insertQuery, ++maxId, ++maxId), context.Connection))
            {
                command.ExecuteNonQuery();
            }
        }
    }
}
