/*
 * Transfers the desktop reader types into staff.desktop_readers through the XML document and
 * patches one entry on the way in. Export saves every row under the desktopReadersList root.
 * Import clears the table, then inserts the loaded elements one at a time. Before it is written,
 * the element with id 8 has its display name, description and library name replaced by fixed
 * values.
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
    public static class DesktopReaders
    {
        /// <summary>
        /// Имя сущности 
        /// </summary>
        const string EntityName = "desktopReadersList";

        /// <summary>
        ///  Отображаемое имя сущности
        /// </summary>
        const string HumanReadableName = "Типы настольных считывателей";

        /// <summary>
        /// Конвеертируемый объект
        /// </summary>
        static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "desktop_readers",
            "desktop_readers",
            "staff.desktop_readers",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("id", NpgsqlDbType.Integer),
                new ConversionEntity.Field("libname", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("description", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("displayname", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("connection_type", NpgsqlDbType.Integer),
            }
        );
        /// <summary>
        /// Выгрузка  настольных считывателей
        /// </summary>
        /// <param name="context"></param>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation(string.Concat("Экспорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            var entityExport = new XElement(EntityName);
            entityExport.Add(ConversionEntity.Select(context.Connection, ""));
            context.SaveEntity(EntityName, entityExport);
        }
		/// <summary>
		/// Inserts element by element rather than as one batch, because the loop may rewrite an
		/// element's attributes before it is stored.
		/// </summary>
		public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation(string.Concat("Импорт: ", HumanReadableName), Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);
            var entityImport = context.LoadEntity(EntityName);
			foreach (XElement el in entityImport.Elements())
            {
				// Only the element whose id attribute reads as 8 is changed. SetAttributeValue
				// overwrites each of the three exported values, or adds the attribute if the
				// element lacked it. Every other reader type is imported as exported.
				if (XelementHelper.GetInt(el, "id") == 8)
				{
	                el.SetAttributeValue("displayname", "Elsys-PW-USB-NFC");
	                el.SetAttributeValue("description", "Считыватель Elsys-PW-USB-NFC");
	                el.SetAttributeValue("libname", "PwDesktopEncryptionRs.dll");
	            }
				
                // Runs for every element, patched or not, so each exported reader type yields one
                // insert.
                ConversionEntity.Insert(context.Connection, el);
            }
        }
	}
}
