namespace VersionConverter.Converters.Devices
{
	using VersionConverter.Tools;
	using Oracle.ManagedDataAccess.Client;
	using Npgsql;
	using NpgsqlTypes;
	using System.Collections.Generic;
	using System.Linq;
	using System.Xml.Linq;
	using System;

	/// <summary>
	/// Moves device groupings. Each row is a triple of group type, owner device and member device.
	/// On import, repeated triples are skipped.
	/// </summary>
	public static class DeviceGroupContents
	{
		/// <summary>
		/// Имя сущности для импорта/экспорта при работе с Xml
		/// </summary>
		private const string EntityName = "deviceGroupContentList";
		
		/// <summary>
		/// Удобочитаемые имя сущности для записи в журнал
		/// </summary>
		private const string HumanReadableName = "Группировки устройств";

		/// <summary>
		/// Описание сущности для импорта/экспорта данных
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"device_group_contents", // Таблица в PostgreSql
			"SUBDEVGROUP_CONTENT", // Таблица в Oracle
			"driver.device_group_contents", // Автоидентификатор
			new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("device_group_type_id", "GROUPTYPEID", NpgsqlDbType.Integer),
				new ConversionEntity.Field("owner_device_id", "GROUPID", NpgsqlDbType.Integer),
				new ConversionEntity.Field("member_device_id", "MEMBERID", NpgsqlDbType.Integer),
			});

		/// <summary>
		/// Экспорт в Xml
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			// The export writes every source row, including duplicate triples; those are removed
			// only when the file is imported.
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
			// The table is cleared before any rows are inserted, so the duplicate check only has
			// to look at the current XML and not at rows already in the database.
			context.LogStartOperation($"Импорт: {HumanReadableName}", Logger.OperationProgressType.Undefined);

			// Удаление всех записей из таблицы
			ConversionEntity.Clear(context.Connection);
			
			// Чтение корневого элемента
			var entity = context.LoadEntity(EntityName);

			// Holds the triples that have already been inserted. Tuple compares by value, so the
			// triple (1, 5, 7) is matched a second time even though it is a new object.
			var dublicateCheckSet = new HashSet<Tuple<int, int, int>>();

			// Преобразование данных из формата xml и импортирования их в БД
			foreach (var element in entity.Elements())
			{
				// Проверяем все дубликаты
				var group_type_id = element.GetInt("device_group_type_id");
				// All three values are read before the check, so an element that lacks one of them
				// fails even if it would have been a duplicate.
				var owner_device_id = element.GetInt("owner_device_id");
				var member_device_id = element.GetInt("member_device_id");

				var dublicateCheckValue = new Tuple<int, int, int>(group_type_id, owner_device_id, member_device_id);

				// The first occurrence in document order is the one that is kept; any later copies
				// are dropped without a message.
				if (!dublicateCheckSet.Contains(dublicateCheckValue))
				{
					// Вставляем данные
					ConversionEntity.Insert(context.Connection, element);
					// The triple is added only after a successful insert, so if Insert throws,
					// that triple is not marked as seen.
					dublicateCheckSet.Add(dublicateCheckValue);
				}
				// Игнорируем дубликаты
			}
		}
	}
}
