/*
 * Copies the global parameters table between databases through XML, in two directions that share
 * one field description. Export selects the rows over the export context's connection and wraps
 * them in a root element. It then saves that element under the entity name. Import empties the
 * target table, then loads the element with the same name and inserts each of its child elements
 * as a row. On import, the five time-of-day fields get their text converted by ConvertDateTime
 * before they are written.
 */
namespace VersionConverter.Converters.Common
{
	using VersionConverter.Tools;
	using Oracle.ManagedDataAccess.Client;
	using Npgsql;
	using NpgsqlTypes;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;
	using System;
	using System.Globalization;

	/// <summary>
	/// The static ConversionEntity is built once and used by both Export and Import, so its field
	/// list defines both the XML layout and the target columns. EntityName is the key for saving
	/// and for loading, so changing it stops Import from finding elements saved under the old name.
	/// </summary>
	public static class GlobalParams
	{
		/// <summary>
		/// Имя сущности для импорта/экспорта при работе с Xml
		/// </summary>
		private const string EntityName = "globalParamsList";
		
		/// <summary>
		/// Удобочитаемые имя сущности для записи в журнал
		/// </summary>
		private const string HumanReadableName = "Глобальные параметры";

		/// <summary>
		/// Описание сущности для импорта/экспорта данных
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"global_params", // Таблица в PostgreSql
			"GLOBPARAMS", // Таблица в Oracle
			"common.global_params", // Автоидентификатор
			new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("sid", NpgsqlDbType.Integer),
				new ConversionEntity.Field("orgname", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("orgemblem", NpgsqlDbType.Bytea),
				new ConversionEntity.Field("protmode", NpgsqlDbType.Integer),
				new ConversionEntity.Field("protflags", NpgsqlDbType.Integer),
				// Тип времени для PostgreSql: тип time (без timezone)
				// Тип времени для Oracle: тип date, отбрасываем часть с датой
				new ConversionEntity.Field("wtpregulartime", NpgsqlDbType.Time, ConvertDateTime),
				new ConversionEntity.Field("wtpbreaktime", NpgsqlDbType.Time, ConvertDateTime),
				new ConversionEntity.Field("wtpovertime1", NpgsqlDbType.Time, ConvertDateTime),
				new ConversionEntity.Field("wtpntstart", NpgsqlDbType.Time, ConvertDateTime),
				new ConversionEntity.Field("wtpntend", NpgsqlDbType.Time, ConvertDateTime),
				new ConversionEntity.Field("wtpworktimetype", NpgsqlDbType.Integer),
				new ConversionEntity.Field("wtproundtype", NpgsqlDbType.Integer),
				new ConversionEntity.Field("tmsynconstart", NpgsqlDbType.Integer),
				new ConversionEntity.Field("tmsyncperiod", NpgsqlDbType.Integer),
				new ConversionEntity.Field("tmsyncserver", NpgsqlDbType.Integer),
				new ConversionEntity.Field("pradmmode", NpgsqlDbType.Integer),
				new ConversionEntity.Field("pradmtime", NpgsqlDbType.Timestamp),
				new ConversionEntity.Field("pradmperiod", NpgsqlDbType.Integer),
				new ConversionEntity.Field("pradmday", NpgsqlDbType.Integer),
				new ConversionEntity.Field("pradmleave", NpgsqlDbType.Integer),
				new ConversionEntity.Field("pradmbackuppath", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("wtpadmmode", NpgsqlDbType.Integer),
				new ConversionEntity.Field("wtpadmtime", NpgsqlDbType.Timestamp),
				new ConversionEntity.Field("wtpadmperiod", NpgsqlDbType.Integer),
				new ConversionEntity.Field("wtpadmday", NpgsqlDbType.Integer),
				new ConversionEntity.Field("wtpadmleave", NpgsqlDbType.Integer),
				new ConversionEntity.Field("wtpadmbackuppath", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("enablemsgrouting", NpgsqlDbType.Integer),
				new ConversionEntity.Field("rconstpassfields", NpgsqlDbType.Integer),
				new ConversionEntity.Field("rtemppassfields", NpgsqlDbType.Integer),
				new ConversionEntity.Field("ronceonlypassfields", NpgsqlDbType.Integer),
				new ConversionEntity.Field("usedesktopreader", NpgsqlDbType.Integer),
				new ConversionEntity.Field("usekomak", NpgsqlDbType.Integer),
				new ConversionEntity.Field("restrictconstpass", NpgsqlDbType.Integer),
				new ConversionEntity.Field("usesites", NpgsqlDbType.Integer),
				new ConversionEntity.Field("protserver", NpgsqlDbType.Integer),
				new ConversionEntity.Field("passdelmode", NpgsqlDbType.Integer),
				new ConversionEntity.Field("passactivatetime", NpgsqlDbType.Integer),
				new ConversionEntity.Field("edittemppass", NpgsqlDbType.Integer),
				new ConversionEntity.Field("defpersonpriority", NpgsqlDbType.Integer),
				new ConversionEntity.Field("photowidth", NpgsqlDbType.Integer),
				new ConversionEntity.Field("snapshottype", NpgsqlDbType.Integer),
				new ConversionEntity.Field("savedeptreepos", NpgsqlDbType.Integer),
				new ConversionEntity.Field("msglifetime", NpgsqlDbType.Integer),
				new ConversionEntity.Field("showobsoletemsgs", NpgsqlDbType.Integer),
				new ConversionEntity.Field("gsmserver", NpgsqlDbType.Integer),
				new ConversionEntity.Field("gsmport", NpgsqlDbType.Integer),
				new ConversionEntity.Field("repl_enable", NpgsqlDbType.Integer),
				new ConversionEntity.Field("serveroracle", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("card_input_type", NpgsqlDbType.Integer),
				new ConversionEntity.Field("card_view_type", NpgsqlDbType.Integer),
				new ConversionEntity.Field("orgaddress", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("pinlength", NpgsqlDbType.Integer),
			});

		/// <summary>
		/// Метод преобразования данных поля из XML в формат PostgreSql
		/// </summary>
		private static object ConvertDateTime(string value)
		{
			// Converts XML text for a time-only column. The value may carry a date, because a
			// date-typed source column holds both parts.
			DateTime result;
			// Parsing with the invariant culture makes the result independent of the machine's
			// regional settings. For example, "2001-01-01T08:30:00" parses on every locale. A bare
			// "08:30:00" also parses, and takes the current date.
			if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
			{
				// An unparsable value, including an empty or null string, aborts the conversion
				// with a format error. No default time is stored instead.
				throw new AriesException(ErrorCode.WrongFormatError);
			}

			// Only the time of day is kept, as a TimeSpan, to fit a time column without a date or
			// time zone. For example, 2001-01-01 08:30:00 becomes 08:30:00.
			return result.TimeOfDay;
		}

		/// <summary>
		/// Экспорт в Xml
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			// The start is logged before any database work, so a failure in Select or SaveEntity
			// appears in the journal after this entity's name.
			context.LogStartOperation($"Экспорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);
			
			// Создание корневого xml элемента для сущности
			var entity = new XElement(EntityName);
			
			// Преобразование данных в формат xml и добавление полученного элемента в корневой xml-элемент 
			entity.Add(ConversionEntity.Select(context.Connection));

			// Сохранение корневого элемента
			context.SaveEntity(EntityName, entity);
		}

		/// <summary>
		/// Импорт из Xml
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			// After the start is logged, Clear runs before Insert, so the table ends up holding
			// only the rows from the XML and none that existed before the import.
			context.LogStartOperation($"Импорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);

			// Удаление всех записей из таблицы
			ConversionEntity.Clear(context.Connection);

			// Чтение корневого элемента
			var entity = context.LoadEntity(EntityName);

			// Преобразование данных из формата xml и импортирования их в БД
			ConversionEntity.Insert(context.Connection, entity.Elements());
		}
	}
}
