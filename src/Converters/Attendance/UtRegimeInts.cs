using NpgsqlTypes;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Tools.Logger;

namespace VersionConverter.Converters.Attendance
{
	/// <summary>
	/// Work time intervals, copied whole; dbegin and dend are carried as text, not timestamps.
	/// </summary>
	public static class UtRegimeInts
	{
		private const string EntityName = "utRegimeIntList";
		private const string HumanReadableName = "Интервалы рабочего времени";

		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(tableName: "ut_regime_ints",
			oracleTableName: "ut_regime_ints",
			pgTableName: "atd.ut_regime_ints",
			fields: new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field(pgColumnName: "ut_regime_int_id"              , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "ut_regime_id"                  , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "ut_interval_type_id"           , pgDbType: NpgsqlDbType.Integer      , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "is_uptime"                     , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "is_main_uptime"                , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "dbegin"                        , pgDbType: NpgsqlDbType.Varchar , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "dend"                          , pgDbType: NpgsqlDbType.Varchar , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "is_late"                       , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "is_away"                       , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
				new ConversionEntity.Field(pgColumnName: "n_int"                         , pgDbType: NpgsqlDbType.Smallint     , type: ConversionEntity.Field.FieldTypes.Normal),
			});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			// The empty condition exports every interval row.
			element.Add(ConversionEntity.Select(context.Connection, ""));
			context.SaveEntity(EntityName, element);
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			// Clearing before loading keeps reruns from adding duplicate intervals; an empty file
			// leaves the table empty.
			ConversionEntity.Clear(context.Connection);
			XElement element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
