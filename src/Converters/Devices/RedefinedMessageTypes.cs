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
	/// Moves redefined device messages. The Oracle source is a join with SUBDEVID, so only messages
	/// whose SUBDEVICENO matches a device row are exported.
	/// </summary>
	public static class RedefinedMessageTypes
	{
		/// <summary>
		/// Имя сущности для импорта/экспорта при работе с Xml
		/// </summary>
		private const string EntityName = "redefinedMessageTypeList";
		
		/// <summary>
		/// Удобочитаемые имя сущности для записи в журнал
		/// </summary>
		private const string HumanReadableName = "Переопределённые сообщения";

		/// <summary>
		/// Описание сущности для импорта/экспорта данных
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"redefined_message_types", // Таблица в PostgreSql
			
			"MESSAGES m join SUBDEVID s ON m.SUBDEVICENO = s.SDN", // Таблица в Oracle
			
			"driver.redefined_message_types", // Автоидентификатор
			new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("redefined_message_type_id", "m.MESSAGEID", NpgsqlDbType.Integer),
				new ConversionEntity.Field("device_id", "m.SUBDEVICENO", NpgsqlDbType.Integer),
				new ConversionEntity.Field("message_type_code", "m.DRVCODE", NpgsqlDbType.Integer),
				new ConversionEntity.Field("message_profile_id", "m.PRIORITY", NpgsqlDbType.Integer),
				new ConversionEntity.Field("text", "m.TEXT", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("sound", "m.SOUND", NpgsqlDbType.Varchar),
			});

		/// <summary>
		/// Экспорт в Xml
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			// The field names carry the "m." alias because the source is a join, and the alias
			// must match the one in the table expression above.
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
			// The table is cleared first, so the XML has to contain the full set of redefined
			// messages rather than just the changes.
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
