/*
 * Copies the reports.rptcaptions table between the PostgreSQL database and a saved XML entity,
 * then adds five fixed caption rows if they are missing. Export puts the rows returned by the
 * shared ConversionEntity under one root element and saves it under rptCaptionList. Import runs
 * Clear on the table, streams the saved rows back one element at a time while tracking the highest
 * caption_id, then runs guarded INSERTs whose ids continue upward from that maximum. Export and
 * Import share the static ConversionEntity and the entity name, which must match for a saved file
 * to be read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Npgsql;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    public static class RptCaptions
    {
        private const string EntityName = "rptCaptionList";
        private const string HumanReadableName = "Наименования объектов БД";

        /// <summary>
        /// The import loop matches XML elements by the name rptcaptions, the same string passed
        /// here, so renaming one without the other stops any rows from being read.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptcaptions",
                "rptcaptions",
                "reports.rptcaptions",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("caption_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("objecttype", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("objectname", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("subobjectname", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("caption", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("fieldkind", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("fieldtype", NpgsqlTypes.NpgsqlDbType.Varchar),
                    });
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: "+HumanReadableName, Logger.OperationProgressType.Undefined);

            // The root element name and the key passed to SaveEntity are both EntityName, and
            // Import opens the reader with that same key.
            var root = new XElement(EntityName);
            root.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Clear runs before any insert, so every row inserted below comes from the file or
            // from the fixed SQL that follows.
            ConversionEntity.Clear(context.Connection);
            
            // Starts at 0, so if the file holds no rptcaptions elements the added captions get ids
            // 1 to 5.
            int maxCaptionId = 0;
            using var reader = context.GetXmlReader(EntityName);
            // The file is read with a streaming reader rather than LoadEntity, and each matching
            // element is loaded as its own subtree and inserted before the next one is read.
            while (reader.Read())
            {
                if (reader.Name.Equals("rptcaptions"))
                {
                    var element = XElement.Load(reader.ReadSubtree());
                    ConversionEntity.Insert(context.Connection, element);
                    // The maximum is taken over the ids in the file, so the new ids below are
                    // higher than every imported caption_id.
                    var captionId = element.GetInt("caption_id");
                    if (captionId > maxCaptionId)
                    {
                        maxCaptionId = captionId;
                    }
                }
            }

            // Each INSERT is skipped when a row with the same object and subobject name already
            // exists, compared in upper case, so a file that already carries one of these captions
            // keeps its own row; caption_id plays no part in the check.
            const string sql =
                @"INSERT INTO reports.RPTCAPTIONS(CAPTION_ID, OBJECTTYPE, OBJECTNAME, SUBOBJECTNAME, CAPTION, FIELDKIND, FIELDTYPE) 
SELECT {0}, 1, 'RPT_EVENT_STAT', 'ICOUNT_DEP_IN', 'Входов (подр)', 'NORMAL', 'INT' 
WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCAPTIONS WHERE UPPER(OBJECTNAME)='RPT_EVENT_STAT' AND UPPER(SUBOBJECTNAME)='ICOUNT_DEP_IN');

INSERT INTO reports.RPTCAPTIONS(CAPTION_ID, OBJECTTYPE, OBJECTNAME, SUBOBJECTNAME, CAPTION, FIELDKIND, FIELDTYPE) 
SELECT {1}, 1, 'RPT_EVENT_STAT', 'ICOUNT_DEP_OUT', 'Выходов (подр)', 'NORMAL', 'INT' 
WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCAPTIONS WHERE UPPER(OBJECTNAME)='RPT_EVENT_STAT' AND UPPER(SUBOBJECTNAME)='ICOUNT_DEP_OUT');

INSERT INTO reports.RPTCAPTIONS(CAPTION_ID, OBJECTTYPE, OBJECTNAME, SUBOBJECTNAME, CAPTION, FIELDKIND, FIELDTYPE) 
SELECT {2}, 1, 'RPT_EVENT_STAT', 'ICOUNT_DEP_ALL', 'Всего (подр)', 'NORMAL', 'INT' 
WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCAPTIONS WHERE UPPER(OBJECTNAME)='RPT_EVENT_STAT' AND UPPER(SUBOBJECTNAME)='ICOUNT_DEP_ALL');

INSERT INTO reports.RPTCAPTIONS(CAPTION_ID, OBJECTTYPE, OBJECTNAME, SUBOBJECTNAME, CAPTION, FIELDKIND, FIELDTYPE) 
SELECT {3}, 1, 'RPT_EVENT_STAT', 'DEPARTMENT', 'Подразделение', 'NORMAL', 'STRING' 
WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCAPTIONS WHERE UPPER(OBJECTNAME)='RPT_EVENT_STAT' AND UPPER(SUBOBJECTNAME)='DEPARTMENT');";

            // Arguments are evaluated left to right: with a maximum of 57 the placeholders get 58,
            // 59, 60 and 61, and maxCaptionId ends at 61. An id is used up even when NOT EXISTS
            // skips its row, which leaves a gap.
            using (var nc = new NpgsqlCommand(string.Format(sql, ++maxCaptionId, ++maxCaptionId, ++maxCaptionId, ++maxCaptionId), context.Connection))
            {
                nc.ExecuteNonQuery();
            }

            const string sql2 = @"INSERT INTO reports.RPTCAPTIONS(CAPTION_ID, OBJECTTYPE, OBJECTNAME, SUBOBJECTNAME, CAPTION, FIELDKIND, FIELDTYPE) 
SELECT {0}, 1, 'BMSGREPORT', 'FULL_TEXT', 'Номер ТС', 'NORMAL', 'STRING' 
WHERE NOT EXISTS (SELECT 1 FROM reports.RPTCAPTIONS WHERE UPPER(OBJECTNAME)='BMSGREPORT' AND UPPER(SUBOBJECTNAME)='FULL_TEXT');";

            // Continues from the counter left by the previous command, giving 62 in that example.
            using (var nc = new NpgsqlCommand(string.Format(sql2, ++maxCaptionId), context.Connection))
            {
                nc.ExecuteNonQuery();
            }

        }

    }
}
