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
	/// Moves the contents of software protection-control groups, with one row for each pair of
	/// software group id and hardware group id. The rows only refer to ids in ops_groups, so the
	/// group ids must be kept the same on both sides.
	/// </summary>
	public static class SwOpsGroupContents
	{
		/// <summary>
		/// Имя сущности для импорта/экспорта при работе с Xml
		/// </summary>
		private const string EntityName = "swOpsGroupContentList";
		
		/// <summary>
		/// Удобочитаемые имя сущности для записи в журнал
		/// </summary>
		private const string HumanReadableName = "Программные группы управления охраной";

		/// <summary>
		/// Описание сущности для импорта/экспорта данных
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
			"sw_ops_group_contents", // Таблица в PostgreSql
			"OPSGROUP_SW_CONTENT", // Таблица в Oracle
			"driver.sw_ops_group_contents", // Автоидентификатор
			new List<ConversionEntity.Field>()
			{
				new ConversionEntity.Field("sw_ops_group_id", "OPSG_SWC_SW_ID", NpgsqlDbType.Integer),
				new ConversionEntity.Field("hw_ops_group_id", "OPSG_SWC_HW_ID", NpgsqlDbType.Integer),
			});

		/// <summary>
		/// Экспорт в Xml
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			// The export keeps one XML element for each Oracle row, and duplicate pairs are
			// carried over unchanged.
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
			// Import clears the table and then inserts every element; duplicate pairs are not
			// filtered here.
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
