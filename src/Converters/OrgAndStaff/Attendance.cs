/*
 * Moves the atd.attendance rows between a PostgreSQL connection and the attendanceList entity. It
 * streams through an XmlWriter and XmlReader from the context, unlike XElement-based converters
 * such as TimeZones. Export writes a document rooted at EntityName and lets Select fill it only
 * when exportProtocol is true. Import clears through ConversionEntity.Clear and passes the reader
 * straight to Insert.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using NpgsqlTypes;
using VersionConverter.Tools;
using static VersionConverter.Tools.ConversionEntity;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class Attendance
    {
        #region Экспорт

        /// <summary>
        /// adatetime is declared TimestampTZ, whereas TimeBlocks and TimeZones declare their date
        /// columns as plain Timestamp.
        /// </summary>
        static ConversionEntity ConversionEntity = new ConversionEntity(
            "attendance",
            "attendance",
            "atd.attendance",
            new List<Field>()
            {
                new Field("adatetime", NpgsqlDbType.TimestampTZ)
                                    , new Field("id",              NpgsqlDbType.Integer)
                                    , new Field("ctrlareid",       NpgsqlDbType.Integer)
                                    , new Field("inserted_from_atdpro", NpgsqlDbType.Smallint)
                                    , new Field("comments",        NpgsqlDbType.Varchar)
                                    , new Field("personid",        NpgsqlDbType.Integer)
                                    , new Field("cardid",          NpgsqlDbType.Integer)                                    
                                    ,new Field("is_entrance",      NpgsqlDbType.Smallint)
            }
        );

        const string EntityName = "attendanceList";
        const string HumanReadableName = "Протокол входов и выходов";

        public static void Export(IEntityExportContext context, bool exportProtocol)
        {
            // Import ignores this flag and always asks for the entity, so both branches write a
            // document with the same attendanceList root; when the flag is false, that root has no
            // children.
            if (exportProtocol)
            {
                // здесь, только если разрешено экспортировать протокол
                context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
                using XmlWriter writer = context.GetXmlWriter(EntityName);
                writer.WriteStartDocument();
                writer.WriteStartElement(EntityName);
                // Select writes into the open root element, so it must run after WriteStartElement
                // and before WriteEndElement.
                ConversionEntity.Select(context.Connection, writer, "");
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
            }
            else
            {
                // This is the same envelope with nothing written between start and end.
                XmlWriter writer = context.GetXmlWriter(EntityName);
                writer.WriteStartDocument();
                writer.WriteStartElement(EntityName);
                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
            }
        }
        #endregion
        #region Импорт

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
            // Clear runs before the reader is obtained, so if GetXmlReader or Insert fails
            // afterwards, this method does not restore what Clear removed.
            ConversionEntity.Clear(context.Connection);
            XmlReader reader = context.GetXmlReader(EntityName);
            ConversionEntity.Insert(context.Connection, reader);
        }

        #endregion
    }
}
