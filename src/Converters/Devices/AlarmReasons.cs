namespace VersionConverter.Converters.Devices
{
	using VersionConverter.Tools;
	using Oracle.ManagedDataAccess.Client;
	using Npgsql;
	using NpgsqlTypes;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;

	/// <summary>
	/// Moves alarm reasons together with the current value of the Oracle id sequence, so that ids
	/// handed out after import do not collide with the ids that were moved.
	/// </summary>
	public static class AlarmReasons
	{
		/// <summary>
		/// Имя сущности для импорта/экспорта при работе с Xml
		/// </summary>
		private const string EntityName = "alarmReasonList";
		
		/// <summary>
		/// Удобочитаемые имя сущности для записи в журнал
		/// </summary>
		private const string HumanReadableName = "Причины тревожных событий";

		/// <summary>
		/// A sibling element of the rows inside alarmReasonList. On import it is told apart from
		/// the rows by its name.
		/// </summary>
		private const string SeqValueElementName = "sequence";

		/// <summary>
		/// On import, only elements with this name are treated as rows. It has to match the element
		/// name that Select produces for this table.
		/// </summary>
		private const string ConversionEntityName = "alarm_reasons";
		
		/// <summary>
		/// Описание сущности для импорта/экспорта данных
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"alarm_reasons", // Таблица в PostgreSql
			"ALARM_REASON", // Таблица в Oracle
			"driver.alarm_reasons", // Автоидентификатор
			new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("alarm_reason_id", "ID", NpgsqlDbType.Integer),
				new ConversionEntity.Field("text", NpgsqlDbType.Varchar),
			});

		/// <summary>
		/// Экспорт в Xml
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			// The sequence element is placed after the rows; on import it is found by name, so its
			// position does not matter.
			context.LogStartOperation($"Экспорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);

			// Создание корневого xml элемента для сущности
			var entity = new XElement(EntityName);

			// последовательность для RXT-411
			var connection = context.Connection;
			// Преобразование данных в формат xml и добавление полученного элемента в корневой xml-элемент 
			entity.Add(ConversionEntity.Select(connection));

			// The element is added to the tree before its value is set, and it carries the value
			// assigned below when the file is saved.
			var seqElement = new XElement(SeqValueElementName);
			entity.Add(seqElement);
			// Reading nextval moves the Oracle sequence forward by one on every export. The value
			// that is saved is therefore larger than any id handed out before it.
			using (var command = new OracleCommand("SELECT sq_alarm_reason.nextval FROM dual", connection))
			{
				// ExecuteScalar returns the single NUMBER column; ToString gives its text, for
				// example "42", which is later passed as the next PostgreSQL value.
				var result = command.ExecuteScalar();
				seqElement.Value = result.ToString();
			}

			// Сохранение корневого элемента
			context.SaveEntity(EntityName, entity);
		}

		/// <summary>
		/// Импорт из Xml
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			// The file must contain both the rows and the sequence element; a file without the
			// sequence element stops the import after the rows have already been inserted.
			context.LogStartOperation($"Импорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);

			// Удаление всех записей из таблицы
			ConversionEntity.Clear(context.Connection);
			
			// Чтение корневого элемента
			var mainElements = context.LoadEntity(EntityName).Elements().ToList();

			// Преобразование данных из формата xml и импортирования их в БД
			ConversionEntity.Insert(context.Connection, mainElements.Where(x => x.Name == ConversionEntityName));

			// последовательность для RXT-411
			var seqElement = mainElements.FirstOrDefault(x => x.Name == SeqValueElementName);
			// A missing sequence element is treated as an error instead of leaving the PostgreSQL
			// sequence at its old value.
			if (seqElement == null)
			{
				throw new AriesException(ErrorCode.WrongFormatError);
			}

			// This sets the PostgreSQL serial sequence that belongs to alarm_reason_id to the
			// exported Oracle value, so that new rows continue after the moved ids.
			PostgresDb.SetSequenceValue(context.Connection, "driver.alarm_reasons_alarm_reason_id_seq", seqElement.Value);
		}
	}
}
