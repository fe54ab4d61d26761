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
	/// Moves protection-control groups between the Oracle OPSGROUP table and the PostgreSQL
	/// ops_groups table through an XML element named opsGroupList. Each row keeps its identifier,
	/// so other entities that refer to a group by id still match after import.
	/// </summary>
	public static class OpsGroups
	{
		/// <summary>
		/// Имя сущности для импорта/экспорта при работе с Xml
		/// </summary>
		private const string EntityName = "opsGroupList";
		
		/// <summary>
		/// Удобочитаемые имя сущности для записи в журнал
		/// </summary>
		private const string HumanReadableName = "Группы управления охраной";

		/// <summary>
		/// Описание сущности для импорта/экспорта данных
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"ops_groups", // Таблица в PostgreSql
			"OPSGROUP", // Таблица в Oracle
			"driver.ops_groups", // Автоидентификатор
			new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("ops_group_id", "OPSG_ID", NpgsqlDbType.Integer),
				new ConversionEntity.Field("is_sw_group", "OPSG_TYPE", NpgsqlDbType.Boolean),
				new ConversionEntity.Field("can_user_modify", "OPSG_CANMODIFY", NpgsqlDbType.Boolean),
				new ConversionEntity.Field("name", "OPSG_NAME", NpgsqlDbType.Varchar),
				new ConversionEntity.Field("driver_instance_id", "OPSG_DIN", NpgsqlDbType.Integer),
				new ConversionEntity.Field("address", "OPSG_ADDRESS", NpgsqlDbType.Integer),
			});

		/// <summary>
		/// Экспорт в Xml
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			// Export only reads from the source connection; the element and field names must stay
			// the same as the ones Import expects.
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
			// Import wipes the target table before inserting, so running it twice gives the same
			// result, but any rows not present in the XML are lost.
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
