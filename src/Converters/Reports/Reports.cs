/*
 * Moves the report generator's tables from an Oracle source into the PostgreSQL reports schema,
 * with XML in between. Every class pairs a ConversionEntity field list with two steps. Export
 * selects rows over context.Connection into a root element named by EntityName and passes it to
 * SaveEntity. Import clears the target, loads the element of that same name with LoadEntity and
 * inserts its children. Export and Import in a class find each other's data only through the
 * EntityName constant. Rpt also exports a next-id number beside its rows and, on import, sets
 * reports.sq_rpt from it after the rows are inserted.
 */
namespace VersionConverter.Converters.Reports
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Oracle.ManagedDataAccess.Client;

    using global::VersionConverter.Tools;

    /// <summary>
    /// Таблица rpttasks_accepts.
    /// </summary>
    public static class RptTasksAccepts
    {
        /// <summary>
        /// Used as the root element name in Export and as the key for both SaveEntity and
        /// LoadEntity, so data saved under this name is what Import reads back. Changing it makes
        /// previously exported data unreadable.
        /// </summary>
        private const string EntityName = "rptTasksAcceptList";
        /// <summary>
        /// Appears only in the progress log text.
        /// </summary>
        private const string HumanReadableName = "Получатели электронной почты заданий";

        /// <summary>
        /// The reports.-qualified name and each Field's NpgsqlDbType describe the PostgreSQL side.
        /// Both columns are copied unchanged, and task_id is written as Integer.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "rpttasks_accepts",
            "rpttasks_accepts",
            "reports.rpttasks_accepts",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("task_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("mailto", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            // Logged before any database work, so a failure further down still shows which table
            // was being processed.
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            // Select yields row elements that become the root's children. On import each child
            // turns back into one row.
            result.Add(ConversionEntity.Select(context.Connection, ""));

            // Everything about this table is written as one unit under EntityName.
            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Clear runs before any Insert, so the import replaces what the table held instead of
            // appending to it.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            // Every child of the loaded root is treated as a row. This class stores nothing else
            // under its root.
            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица шаблонов.
    /// </summary>
    public static class RptTemplates
    {
        /// <summary>
        /// Must match between Export and Import; the same pattern holds for every class here.
        /// </summary>
        private const string EntityName = "rptTemplateList";
        private const string HumanReadableName = "Шаблоны отчётов";

        /// <summary>
        /// sql and sqlempty each carry a string transformer. Replace is exact and case-sensitive,
        /// so "select * from tables" becomes "select * from reports.bmsgview", and "from
        /// BMSGREPORT" becomes "from reports.bmsgview". Text in any other letter case stays as it
        /// is. screenshot and template are Bytea columns, so their binary content is carried
        /// through, not treated as text.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "rpttemplates",
            "rpttemplates",
            "reports.rpttemplates",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("template_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("viewname", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("screenshot", NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field("sql", NpgsqlTypes.NpgsqlDbType.Varchar, s => s.Replace("tables", "reports.bmsgview")),
                new ConversionEntity.Field("sqlempty", NpgsqlTypes.NpgsqlDbType.Varchar, s => s.Replace("BMSGREPORT", "reports.bmsgview")),
                new ConversionEntity.Field("viewalias", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("template", NpgsqlTypes.NpgsqlDbType.Bytea)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            // Same row export as the other tables; the two transformers are declared on the Field
            // and are not invoked here.
            result.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Existing templates are removed before the loaded ones are inserted.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            // Every child element of rptTemplateList becomes one row.
            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица rptusers2.
    /// </summary>
    public static class RptUsers2
    {
        /// <summary>
        /// Root element and storage key for this table's rows.
        /// </summary>
        private const string EntityName = "rptUsers2List";
        private const string HumanReadableName = "Выбранные пользователи отчётов";

        /// <summary>
        /// Three columns linking a report and a user; itype is written as Smallint, not Integer.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "rptusers2",
            "rptusers2",
            "reports.rptusers2",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("user_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("itype", NpgsqlTypes.NpgsqlDbType.Smallint)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            result.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            // Every child element becomes one row; there are no transforms and no extra elements.
            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица rpttasks.
    /// </summary>
    public static class RptTasks
    {
        private const string EntityName = "rptTaskList";
        private const string HumanReadableName = "Задания генератора отчётов";

        /// <summary>
        /// Eighteen columns, all copied without transformation. out_format, is_history and is_mail
        /// are Smallint. exportmail is Bytea, so it is copied as raw bytes.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "rpttasks",
            "rpttasks",
            "reports.rpttasks",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("task_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("task_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("compname", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("comp_ip", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("task_account", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("task_password", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("out_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("out_format", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("out_path", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("form_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_history", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("exportmail", NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field("is_mail", NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field("mail_from", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("mail_from_password", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("mail_smtp_host", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("mail_msg_body", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            // One child element per rpttasks row.
            result.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // The table is emptied before the loaded tasks are inserted.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица mail_mlists.
    /// </summary>
    public static class MailLists
    {
        /// <summary>
        /// Storage key for the mailing lists. It must be the same in Export and Import.
        /// </summary>
        private const string EntityName = "mailistList";
        private const string HumanReadableName = "Списки рассылки";

        /// <summary>
        /// Two columns: a list id and its name, both copied unchanged.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "mail_mlists",
            "mail_mlists",
            "reports.mail_mlists",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("ml_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("ml_name", NpgsqlTypes.NpgsqlDbType.Varchar)
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            // One child element per mail_mlists row.
            result.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Existing lists are cleared first so that reimporting does not duplicate them.
            ConversionEntity.Clear(context.Connection);

            XElement entity = context.LoadEntity(EntityName);

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица rpt.
    /// </summary>
    public static class Rpt
    {
        private const string EntityName = "rptList";
        private const string HumanReadableName = "Отчёты";
        /// <summary>
        /// A child of rptList that holds the next report id next to the row elements. It must
        /// differ from ConversionEntityName, or Import would try to insert it as a row.
        /// </summary>
        private const string SeqValueElementName = "sequence";
        /// <summary>
        /// Equal to the first ConversionEntity argument. Import relies on this name to tell row
        /// elements apart from the sequence element.
        /// </summary>
        private const string ConversionEntityName = "rpt";

        /// <summary>
        /// Most columns are Integer. tablefilter and screenshot are Bytea, and datetime1/datetime2
        /// are Timestamp. There are no transformers, so values pass through as exported.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "rpt",
            "rpt",
            "reports.rpt",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("rpt_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("parent_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("group_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("rpt_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("criteria", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("objects", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("events", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("personal", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("computers", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("users", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("tableview", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("tablefilter", NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field("preview", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("screenshot", NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field("fixedperiod", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("datetime1", NpgsqlTypes.NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("datetime2", NpgsqlTypes.NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("period_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("template_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("preset_id", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("sort_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("defaultrpt", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("privlevel", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("addfields", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("description", NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field("is_critery_objevents", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_mtfilter_cards", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_mtfilter_normal", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_mtfilter_trouble", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_mtfilter_fault", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_critery_personal", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("mtfilter_passtype", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("mtfilter_perstype", NpgsqlTypes.NpgsqlDbType.Integer), 
                new ConversionEntity.Field("is_critery_computers", NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_critery_users", NpgsqlTypes.NpgsqlDbType.Integer),
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            // Rows are added first, and the sequence element is appended after them as the last
            // child.
            result.Add(ConversionEntity.Select(context.Connection, ""));

            XElement xElement = new XElement(SeqValueElementName);
            result.Add(xElement);

            // Only ids above 255 are counted. With ids 3, 300 and 412 the result is 413. With only
            // ids up to 255, or none at all, max is null and nvl gives 256. The exported value is
            // therefore never below 256.
            const string query = "select nvl(max(rpt_id) + 1, 256) from rpt where rpt_id > 255";
            using (var cmd = new OracleCommand(query, context.Connection))
            {
                // ExecuteScalar returns the first column of the first row, which is the single
                // aggregate value.
                object nextRptId = cmd.ExecuteScalar();
                // An aggregate with nvl always returns one row, so nextRptId is not null here.
                xElement.Value = nextRptId.ToString();
            }
                
            // Saved only after both the rows and the sequence value are in the element.
            context.SaveEntity(EntityName, result);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // One connection is used for Clear, Insert and the sequence update.
            var connection = context.Connection;

            ConversionEntity.Clear(connection);

            // Materialised because the same children are scanned twice, once for rows and once for
            // the sequence element.
            var xElements = context.LoadEntity(EntityName).Elements().ToList();

            // Only elements named rpt are inserted, so the sequence child is skipped.
            ConversionEntity.Insert(connection, xElements.Where(x => x.Name == ConversionEntityName));

            // A missing sequence child means the data lacks the number that Export always writes.
            var element = xElements.FirstOrDefault(x => x.Name == SeqValueElementName);
            // At this point the rows have already been inserted; only the sequence update is
            // skipped by the throw.
            if (element == null)
            {
                throw new AriesException(ErrorCode.WrongFormatError);
            }

            // The exported number, for example 413 or 256, is passed as text to set reports.sq_rpt
            // after the rows have been inserted.
            PostgresDb.SetSequenceValue(connection, "reports.sq_rpt", element.Value);
        }
    }
}
