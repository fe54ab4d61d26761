/*
 * Exports the version history of acclname records by merging acclname_history with the current
 * acclname rows in one Oracle query. Each current row becomes one more history row with no end
 * date and an opertype derived from its rec_version. Sorting by accesslevel then rec_version puts
 * every level's versions in ascending order. Import does no merging: it calls Clear and inserts
 * the saved elements through ConversionEntity as they are.
 */
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Audit
{
	public static class AcclnameHistory
	{
		private const string EntityName = "acclnameHistoryList";
		private const string HumanReadableName = "История уровней доступа";

		private static readonly ConversionEntity ConversionEntity = new ConversionEntity("acclname_history",
			"acclname_history",
			"audit.acclname_history",
			new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field("accesslevel"                , NpgsqlDbType.Numeric),
				new ConversionEntity.Field("accesslevelname"            , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("ver_startdate"              , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("ver_enddate"                , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("rec_version"                , NpgsqlDbType.Integer),
				new ConversionEntity.Field("operno"                     , NpgsqlDbType.Integer),
				new ConversionEntity.Field("opertype"                   , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("operation_mode"             , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("oper_ip_address"            , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("create_date"                , NpgsqlDbType.TimestampTZ),
			});

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var element = new XElement(EntityName);
			// In the second union branch, ver_enddate is null and decode sets opertype to 1 when
			// rec_version is 0, else 2. A current row at rec_version 3 therefore gets opertype 2
			// and no end date. union all keeps both rows if the same version exists in both
			// tables.
			using (var selectCommand = new OracleCommand(
					@"select *
  from (SELECT accesslevel,
               accesslevelname,
               ver_startdate,
               ver_enddate,
               rec_version,
               operno,
               opertype,
               operation_mode,
               oper_ip_address,
               create_date
          FROM acclname_history
        union all
        select accesslevel,
               accesslevelname,
               ver_startdate,
               null,
               rec_version,
               operno,
               decode(rec_version, 0, 1, 2),
               operation_mode,
               oper_ip_address,
               create_date
          from acclname)
 order by accesslevel, rec_version", context.Connection))
			{
				using (var reader = selectCommand.ExecuteReader())
				{
					while (reader.Read())
					{
						// Columns are read by position 0 to 9 in select order and stored under the
						// Field names of ConversionEntity, so the query's column list and these
						// indexes must change together.
						element.Add(new XElement("acclname_history",
							new XAttribute("accesslevel"                , reader.GetNullableValue(0)),
							new XAttribute("accesslevelname"            , reader.GetNullableValue(1)),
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
			// Called after the using blocks end, so the reader and command are disposed before the
			// entity is saved.
			context.SaveEntity(EntityName, element);
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			// Clear runs before LoadEntity, so it has been applied even if loading fails.
			ConversionEntity.Clear(context.Connection);
			XElement element = context.LoadEntity(EntityName);
			ConversionEntity.Insert(context.Connection, element.Elements());
		}
	}
}
