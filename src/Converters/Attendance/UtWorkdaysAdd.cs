/*
 * Copies the twenty-five columns listed in ConversionEntity through an XML entity keyed by
 * utWorkdaysAddList. Export builds the whole entity as one XElement from ConversionEntity.Select
 * and saves it. Import loads it back whole, calls Clear, and passes every child element of the
 * root to Insert. Unlike UtWorkdays, the full row set is held in memory on both sides.
 */
using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Attendance
{
	public static class UtWorkdaysAdd
	{
		/// <summary>
		/// Both the root element name and the storage key shared by SaveEntity and LoadEntity, so
		/// Export and Import must use the same value.
		/// </summary>
		private const string EntityName = "utWorkdaysAddList";
		private const string HumanReadableName = "Специальные рабочие дни";

		/// <summary>
		/// Each Field gives its column's NpgsqlDbType. day1, datetime_last_update, datetime_insert
		/// and oper_date are TimestampTZ. time_to_add, the sv1, sv2, ev, holiday and night times
		/// and worked_time are Varchar.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("ut_workdays_add",
			"ut_workdays_add",
			"atd.ut_workdays_add",
			new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field("ut_wd_add_id"               , NpgsqlDbType.Integer),
				new ConversionEntity.Field("ut_regime_id"               , NpgsqlDbType.Integer),
				new ConversionEntity.Field("day1"                            , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("gap_after"                  , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("wdt_code"                   , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("descr"                      , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("time_to_add"                , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("sv1_time"                   , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("sv2_time"                   , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("ev_time"                    , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("holiday_time"               , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("night_time"                 , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("mr_id"                      , NpgsqlDbType.Integer),
				new ConversionEntity.Field("personid"                   , NpgsqlDbType.Integer),
				new ConversionEntity.Field("imanual_time_edit"          , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("worked_time"                , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("smena"                      , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("ut_direction_documentid"    , NpgsqlDbType.Integer),
				new ConversionEntity.Field("ut_foundation_documentid"   , NpgsqlDbType.Integer),
				new ConversionEntity.Field("is_manual"                  , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("datetime_last_update"       , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("datetime_insert"            , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("oper_date"                       , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("operno_last_update"         , NpgsqlDbType.Integer),
				new ConversionEntity.Field("operno_insert"              , NpgsqlDbType.Integer),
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
			// Clear is called before LoadEntity, so it has already run if loading or inserting
			// fails later.
			ConversionEntity.Clear(context.Connection);
			XElement element = context.LoadEntity(EntityName);
			// Elements() yields the row elements directly under the root; the root itself is never
			// passed to Insert.
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
