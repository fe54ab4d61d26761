/*
 * Copies the biometric rows of bio_person into staff.bio_person by way of an XML document. Export
 * reads every row described by the field list from the export connection, puts them under a root
 * element named by EntityName and passes it to the context to save. Import empties the target
 * table, loads the element saved under that same name and inserts each of its children as a row.
 * EntityName is the only link between the two halves, so it has to stay the same on both sides.
 */
using System.Linq;
using Npgsql;
using NpgsqlTypes;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Linq;
using System.Data;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class BioPerson
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "bioPersonList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Биометрические данные персонала";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "bio_person",
            "bio_person",
            "staff.bio_person",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("bio_index_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("template", NpgsqlDbType.Bytea),
                new ConversionEntity.Field("bio_person_id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("duress", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("bio_index_comment", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("personid", NpgsqlDbType.Integer)
            }
        );
        /// <summary>
        /// Выгрузка  биометрических данных персонала
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            // The one field list above drives both this Select and the Insert in Import. A column
            // added there therefore changes both the saved XML and the insert. The template field
            // is declared as bytea and duress as smallint.
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);

        }
        /// <summary>
        /// Загрузка биометрических данных персонала
        /// </summary>
        /// <param name="context"></param>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            // Clearing before inserting makes the import a full replacement. Running it twice
            // leaves one copy of each exported row, not two.
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, entityImport.Elements());
        }
    }
}
