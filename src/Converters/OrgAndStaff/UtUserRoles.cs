using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
	/// <summary>
	/// Соответствие операторов и ролей УРВ ПРО.
	/// </summary>
	public static class UtUserRoles
	{
		/// <summary>
		/// Имя ветви в xml.
		/// </summary>
		private const string EntityName = "utUserRoleList";

		/// <summary>
		/// Наименование сущности.
		/// </summary>
		private const string HumanReadableName = "Соответствие операторов и ролей УРВ ПРО";
		

		/// <summary>
		/// Конверсионная сущность.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("ut_user_roles", "ut_user_roles", "staff.ut_user_roles",
			new List<ConversionEntity.Field>()
				{
					new ConversionEntity.Field("operno", NpgsqlDbType.Numeric),
					new ConversionEntity.Field("ut_role_id", NpgsqlDbType.Numeric)
				});
		
		#region Функции сущности
		
		/// <summary>
		/// Экспорт.
		/// </summary>
		public static void Export(IEntityExportContext context)
		{
			// This mapping is exported in full through an in-memory XML tree, regardless of the
			// protocol option.
			context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
			
			var xml = new XElement(EntityName);
			xml.Add(ConversionEntity.Select(context.Connection, ""));
			context.SaveEntity(EntityName, xml);
		}

		/// <summary>
		/// Импорт.
		/// </summary>
		public static void Import(IEntityImportContext context)
		{
			// Clearing first replaces all operator and role links with those from the file, and an
			// empty file leaves none.
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			// Очистить целевую сущность.
			ConversionEntity.Clear(context.Connection);

			// Загрузить xml в память.
			var xml = context.LoadEntity(EntityName);
			
			// Вставить записи.
			ConversionEntity.Insert(context.Connection, xml.Elements());
		}
		
		#endregion
	}
}
