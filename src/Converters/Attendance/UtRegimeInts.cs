/*
 * Copies the ten columns listed in ConversionEntity through an XML entity keyed by
 * utRegimeIntList. Export places the result of ConversionEntity.Select under a root of that name
 * and saves it. Import loads the same key, calls Clear, then inserts every child element of the
 * root.
 */
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Attendance
{
	public static class UtRegimeInts
	{
		/// <summary>
		/// Serves as both the root element name and the key given to SaveEntity and LoadEntity, so
		/// changing it stops Import from finding entities saved under the old value.
		/// </summary>
		private const string EntityName = "utRegimeIntList";
		private const string HumanReadableName = "Интервалы рабочего времени";

		/// <summary>
		/// Each Field pairs a column name with its NpgsqlDbType. dbegin and dend are declared
		/// Varchar rather than a timestamp type, and the is_ columns and n_int are Smallint.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("ut_regime_ints",
			"ut_regime_ints",
			"atd.ut_regime_ints",
			new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field("ut_regime_int_id"              , NpgsqlDbType.Integer),
				new ConversionEntity.Field("ut_regime_id"                  , NpgsqlDbType.Integer),
				new ConversionEntity.Field("ut_interval_type_id"           , NpgsqlDbType.Integer),
				new ConversionEntity.Field("is_uptime"                     , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("is_main_uptime"                , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("dbegin"                        , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("dend"                          , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("is_late"                       , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("is_away"                       , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("n_int"                         , NpgsqlDbType.Smallint),
			});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			element.Add(ConversionEntity.Select(context.Connection, ""));
			context.SaveEntity(EntityName, element);
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			// Clear runs before LoadEntity, so it has already been applied if loading fails
			// afterwards.
			ConversionEntity.Clear(context.Connection);
			XElement element = context.LoadEntity(EntityName);
			// Elements() yields only the direct children of the loaded root, one per row, and
			// never the root itself.
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
