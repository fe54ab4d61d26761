/*
 * Merges alarm_reason_history with the current alarm_reason rows into one ordered history list on
 * export, and on import writes that list back through ConversionEntity. The current rows are
 * shaped like history rows, with a null ver_enddate and an opertype computed from rec_version. The
 * union is sorted by id then rec_version, so each reason's versions appear in ascending order.
 * Import does no merging: it calls Clear and inserts every saved element.
 */
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Audit
{
	public static class AlarmReasonHistory
	{
		private const string EntityName = "alarmReasonHistoryList";
		private const string HumanReadableName = "История причин тревожных событий";

		/// <summary>
		/// The ten Field names are the same, and in the same order, as the attributes that Export
		/// writes.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("alarm_reason_history",
			"alarm_reason_history",
			"audit.alarm_reason_history",
			new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field("id"                          , NpgsqlDbType.Integer),
				new ConversionEntity.Field("text"                        , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("ver_startdate"               , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("ver_enddate"                 , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("rec_version"                 , NpgsqlDbType.Integer),
				new ConversionEntity.Field("operno"                      , NpgsqlDbType.Integer),
				new ConversionEntity.Field("opertype"                    , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("operation_mode"              , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("oper_ip_address"             , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("create_date"                 , NpgsqlDbType.TimestampTZ),
			});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			// decode(rec_version, 0, 1, 2) gives opertype 1 for a current row still at version 0
			// and 2 for any later version; for example, rec_version 5 gives 2. union all keeps
			// duplicate rows, so a version present in both tables is exported twice.
			using (var selectCommand = new OracleCommand(
					@"select *
  from (SELECT id,
               text,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM alarm_reason_history
        union all
        SELECT id,
               text,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          FROM alarm_reason a)
 order by id, rec_version", context.Connection))
			{
				using (var reader = selectCommand.ExecuteReader())
				{
					while (reader.Read())
					{
						// Positions 0 to 9 follow the select list. Reordering its columns without
						// changing these indexes would store values under the wrong attribute.
						element.Add(new XElement("alarm_reason_history",
							new XAttribute("id"                         , reader.GetNullableValue(0)),
							new XAttribute("text"                       , reader.GetNullableValue(1)),
							new XAttribute("ver_startdate"              , reader.GetNullableValue(2)),
							new XAttribute("ver_enddate"                , reader.GetNullableValue(3)),
							new XAttribute("rec_version"                , reader.GetNullableValue(4)),
							new XAttribute("operno"                     , reader.GetNullableValue(5)),
							new XAttribute("opertype"                   , reader.GetNullableValue(6)),
							new XAttribute("operation_mode"             , reader.GetNullableValue(7)),
							new XAttribute("oper_ip_address"            , reader.GetNullableValue(8)),
							new XAttribute("create_date"                , reader.GetNullableValue(9))
								   )
							 );
					}
				}
			}
			// The entity is saved only after every row has been added to element and the reader
			// and command have been disposed.
			context.SaveEntity(EntityName, element);
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			// Clear precedes LoadEntity, so it has taken effect even when loading or inserting
			// throws.
			ConversionEntity.Clear(context.Connection);
			XElement element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
