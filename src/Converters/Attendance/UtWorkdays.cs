/*
 * Copies ut_workdays rows as a streamed XML entity instead of an in-memory tree. Export runs its
 * own Oracle SELECT and writes one ut_workdays element per row straight into the writer from
 * GetXmlWriter, naming each attribute after a Field of ConversionEntity. Import calls Clear, then
 * scans the reader from GetXmlReader and inserts each ut_workdays element as soon as it reaches
 * it. Export and Import agree only through those attribute names and ConversionEntityName.
 */
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using System.Xml;
using System.Xml.Linq;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Attendance
{
	public static class UtWorkdays
	{
		private const string EntityName = "utWorkdayList";
		private const string HumanReadableName = "Табель учёта рабочих дней";
		/// <summary>
		/// Names each row element and is the value that Import's name test compares against, so
		/// elements written under any other name are skipped on import.
		/// </summary>
		private const string ConversionEntityName = "ut_workdays";

		/// <summary>
		/// The voffset field carries the source column OFFSET, the same renaming Export does when
		/// it writes the sixth selected column as voffset.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity(ConversionEntityName,
			"ut_workdays",
			"atd.ut_workdays",
			new System.Collections.Generic.List<ConversionEntity.Field>
			{
				new ConversionEntity.Field("ut_workday_id"    , NpgsqlDbType.Integer),
				new ConversionEntity.Field("ut_regime_id"     , NpgsqlDbType.Integer),
				new ConversionEntity.Field("day1"              , NpgsqlDbType.TimestampTZ),
				new ConversionEntity.Field("wdt_code"          , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("descr"             , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("voffset"           , "OFFSET"    , NpgsqlDbType.Smallint),
				new ConversionEntity.Field("mr_id"             , NpgsqlDbType.Integer),
				new ConversionEntity.Field("personid"          , NpgsqlDbType.Integer),
				new ConversionEntity.Field("worked_time"       , NpgsqlDbType.Varchar),
				new ConversionEntity.Field("smena"             , NpgsqlDbType.Varchar),
			});

		public static void Export(IEntityExportContext context)
		{
			// The select list fixes the reader positions: idx 0 is UT_WORKDAY_ID and idx 9 is
			// SMENA. Adding or moving a column needs the same change in the attribute writes
			// below.
			const string SelectCmd =
				@"SELECT UT_WORKDAY_ID,
       UT_REGIME_ID,
       DAY1,
       WDT_CODE,
       DESCR,
       OFFSET,
       MR_ID,
       PERSONID,
       WORKED_TIME,
       SMENA
  FROM UT_WORKDAYS";

			context.LogStartOperation("Экспорт: " + HumanReadableName,
				Logger.OperationProgressType.Undefined);
			var writer = context.GetXmlWriter(EntityName);
			writer.WriteStartDocument();
			writer.WriteStartElement(EntityName);

			using (var selectCommand = new OracleCommand(SelectCmd, context.Connection))
			{
				using (var reader = selectCommand.ExecuteReader())
				{
					while (reader.Read())
					{
						// idx restarts at 0 for each row and is post-incremented by each write.
						// The last write uses idx, already 9, without incrementing because no
						// column follows.
						int idx = 0;

						writer.WriteStartElement(ConversionEntityName);
						writer.WriteAttributeString("ut_workday_id"      , reader.GetValue(idx++).ToString());
						writer.WriteAttributeString("ut_regime_id"       , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("day1"               , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("wdt_code"           , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("descr"              , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("voffset"            , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("mr_id"              , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("personid"           , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("worked_time"        , reader.GetNullableValue(idx++).ToString());
						writer.WriteAttributeString("smena"              , reader.GetNullableValue(idx).ToString());
						writer.WriteEndElement();
					}
				}
			}
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Close();
		}
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName,
				  Logger.OperationProgressType.Undefined);
			ConversionEntity.Clear(context.Connection);
			using XmlReader reader = context.GetXmlReader(EntityName);
			// Read visits every node in document order, and only nodes named ut_workdays pass. The
			// utWorkdayList root, the XML declaration and whitespace are skipped.
			while (reader.Read())
				if (reader.Name.Equals(ConversionEntityName))
				{
					// ReadSubtree limits Load to the current row element, so rows are built and
					// inserted one at a time rather than as a whole document.
					XElement element = XElement.Load(reader.ReadSubtree());
					ConversionEntity.Insert(context.Connection, element);
				}
		}
	}
}
