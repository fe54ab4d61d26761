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
        private const string EntityName = "rptTasksAcceptList";
        private const string HumanReadableName = "Получатели электронной почты заданий";

        /// <summary>
        /// The source and target have the same name. Only the schema-qualified sequence name tells
        /// the reports tables apart from the script ones.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            table: "rpttasks_accepts",
            view: "rpttasks_accepts",
            seqName: "reports.rpttasks_accepts",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(name: "task_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "mailto", toType: NpgsqlTypes.NpgsqlDbType.Varchar)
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

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица шаблонов.
    /// </summary>
    public static class RptTemplates
    {
        private const string EntityName = "rptTemplateList";
        private const string HumanReadableName = "Шаблоны отчётов";

        /// <summary>
        /// For the two SQL text columns, the strings are rewritten on import, so stored queries
        /// point at reports.bmsgview in PostgreSQL.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            table: "rpttemplates",
            view: "rpttemplates",
            seqName: "reports.rpttemplates",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(name: "template_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "viewname", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "screenshot", toType: NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field(name: "sql", toType: NpgsqlTypes.NpgsqlDbType.Varchar, xToDb: s => s.Replace("tables", "reports.bmsgview")),
                new ConversionEntity.Field(name: "sqlempty", toType: NpgsqlTypes.NpgsqlDbType.Varchar, xToDb: s => s.Replace("BMSGREPORT", "reports.bmsgview")),
                new ConversionEntity.Field(name: "viewalias", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "template", toType: NpgsqlTypes.NpgsqlDbType.Bytea)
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

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица rptusers2.
    /// </summary>
    public static class RptUsers2
    {
        private const string EntityName = "rptUsers2List";
        private const string HumanReadableName = "Выбранные пользователи отчётов";

        /// <summary>
        /// itype is narrowed to Smallint. Values outside the 16-bit range fail on insert.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            table: "rptusers2",
            view: "rptusers2",
            seqName: "reports.rptusers2",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(name: "rpt_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "user_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "itype", toType: NpgsqlTypes.NpgsqlDbType.Smallint)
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
        /// Account, mail password and SMTP values are copied unchanged. Bytea and Smallint fields
        /// need their XML text in a form that the ConversionEntity mapping can parse.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            table: "rpttasks",
            view: "rpttasks",
            seqName: "reports.rpttasks",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(name: "rpt_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "task_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "task_name", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "compname", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "comp_ip", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "task_account", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "task_password", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "out_name", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "out_format", toType: NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field(name: "out_path", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "form_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "is_history", toType: NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field(name: "exportmail", toType: NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field(name: "is_mail", toType: NpgsqlTypes.NpgsqlDbType.Smallint),
                new ConversionEntity.Field(name: "mail_from", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "mail_from_password", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "mail_smtp_host", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "mail_msg_body", toType: NpgsqlTypes.NpgsqlDbType.Varchar)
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

            ConversionEntity.Insert(context.Connection, entity.Elements());
        }
    }

    /// <summary>
    /// Таблица mail_mlists.
    /// </summary>
    public static class MailLists
    {
        private const string EntityName = "mailistList";
        private const string HumanReadableName = "Списки рассылки";

        /// <summary>
        /// Because the EntityName "mailistList" is also the XML key, it must not change between
        /// export and import.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            table: "mail_mlists",
            view: "mail_mlists",
            seqName: "reports.mail_mlists",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(name: "ml_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "ml_name", toType: NpgsqlTypes.NpgsqlDbType.Varchar)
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
        /// An extra child element, put next to the rpt rows in the same saved entity, holds the
        /// next report number.
        /// </summary>
        private const string SeqValueElementName = "sequence";
        /// <summary>
        /// This is used on import to tell report rows apart from the sequence element.
        /// </summary>
        private const string ConversionEntityName = "rpt";

        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            table: "rpt",
            view: "rpt",
            seqName: "reports.rpt",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field(name: "rpt_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "parent_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "group_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "rpt_name", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "criteria", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "objects", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "events", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "personal", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "computers", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "users", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "tableview", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "tablefilter", toType: NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field(name: "preview", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "screenshot", toType: NpgsqlTypes.NpgsqlDbType.Bytea),
                new ConversionEntity.Field(name: "fixedperiod", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "datetime1", toType: NpgsqlTypes.NpgsqlDbType.Timestamp),
                new ConversionEntity.Field(name: "datetime2", toType: NpgsqlTypes.NpgsqlDbType.Timestamp),
                new ConversionEntity.Field(name: "period_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "template_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "preset_id", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "sort_name", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "defaultrpt", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "privlevel", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "addfields", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "description", toType: NpgsqlTypes.NpgsqlDbType.Varchar),
                new ConversionEntity.Field(name: "is_critery_objevents", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "is_mtfilter_cards", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "is_mtfilter_normal", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "is_mtfilter_trouble", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "is_mtfilter_fault", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "is_critery_personal", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "mtfilter_passtype", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "mtfilter_perstype", toType: NpgsqlTypes.NpgsqlDbType.Integer), 
                new ConversionEntity.Field(name: "is_critery_computers", toType: NpgsqlTypes.NpgsqlDbType.Integer),
                new ConversionEntity.Field(name: "is_critery_users", toType: NpgsqlTypes.NpgsqlDbType.Integer),
            });

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            XElement result = new XElement(EntityName);

            result.Add(ConversionEntity.Select(context.Connection, ""));

            // The sequence element is added after the rows. Import finds it by name, so its
            // position does not matter.
            XElement xElement = new XElement(SeqValueElementName);
            result.Add(xElement);

            // IDs up to 255 are not counted. The result is at least 256. For example, with a
            // maximum rpt_id of 300 it gives 301, and with no IDs above 255 it gives 256 through
            // nvl.
            const string query = "select nvl(max(rpt_id) + 1, 256) from rpt where rpt_id > 255";
            using (var cmd = new OracleCommand(query, context.Connection))
            {
                object o = cmd.ExecuteScalar();
                // An aggregate with nvl always returns one row, so o is not null here.
                xElement.Value = o.ToString();
            }
                
            context.SaveEntity(EntityName, result);
        }

        /// <summary>
        /// Import has three steps: clear the table, insert only the rpt elements, then reset the
        /// sequence from the exported value.
        /// </summary>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var connection = context.Connection;

            ConversionEntity.Clear(connection);

            var xElements = context.LoadEntity(EntityName).Elements().ToList();

            // Without this name filter, the sequence element would be handed to Insert as a row.
            ConversionEntity.Insert(connection, xElements.Where(x => x.Name == ConversionEntityName));

            var element = xElements.FirstOrDefault(x => x.Name == SeqValueElementName);
            // A file saved without the sequence element stops the import, but only after the rows
            // have been inserted.
            if (element == null)
            {
                throw new AriesException(-1);
            }

            // The sequence is set from the text value exported from Oracle, so new reports
            // continue above the converted IDs.
            PostgresDb.SetSequenceValue(connection, "reports.sq_rpt", element.Value);
        }
    }
}
