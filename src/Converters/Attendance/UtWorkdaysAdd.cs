using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Tools.Logger;

namespace VersionConverter.Converters.Attendance
{
	/// <summary>
	/// Special work days are copied column for column: the export selects every mapped field with
	/// no filter and the import replaces the table.
	/// </summary>
	public static class UtWorkdaysAdd
	{
		private const string EntityName = "utWorkdaysAddList";
		private const string HumanReadableName = "Специальные рабочие дни";

		/// <summary>
		/// All columns share their name in both databases, since no Oracle column name is given.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(tableName: "ut_workdays_add",
			oracleTableName: "ut_workdays_add",
			pgTableName: "atd.ut_workdays_add",
			fields: new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field(pgColumnName: "ut_wd_add_id"               , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "ut_regime_id"               , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "day1"                            , pgDbType: NpgsqlDbType.TimestampTZ    , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "gap_after"                  , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "wdt_code"                   , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "descr"                      , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "time_to_add"                , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "sv1_time"                   , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "sv2_time"                   , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "ev_time"                    , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "holiday_time"               , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "night_time"                 , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "mr_id"                      , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "personid"                   , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "imanual_time_edit"          , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "worked_time"                , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "smena"                      , pgDbType: NpgsqlDbType.Varchar      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "ut_direction_documentid"    , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "ut_foundation_documentid"   , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "is_manual"                  , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "datetime_last_update"       , pgDbType: NpgsqlDbType.TimestampTZ    , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "datetime_insert"            , pgDbType: NpgsqlDbType.TimestampTZ    , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "oper_date"                       , pgDbType: NpgsqlDbType.TimestampTZ    , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "operno_last_update"         , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "operno_insert"              , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
			});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			// The empty string is passed as the condition, so every row of ut_workdays_add is
			// exported.
			element.Add(ConversionEntity.Select(context.Connection, ""));
			context.SaveEntity(EntityName, element);
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			// The table is emptied before loading, so a rerun does not leave duplicates; a failed
			// insert leaves it partly loaded.
			ConversionEntity.Clear(context.Connection);
			// The whole file is loaded into memory here, unlike the streamed work days table.
			XElement element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
