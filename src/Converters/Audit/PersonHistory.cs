/*
 * Moves the employee history to the target database, adding one extra history row for each row of
 * the person table as it is exported. Export runs a single Oracle query that combines
 * person_history and person with union all, sorts by personid and rec_version, and streams every
 * result row to an XML writer as one person_history element whose attributes are named after the
 * declared fields. Import clears the target through the shared ConversionEntity and inserts from a
 * reader opened under the same EntityName, so the attribute names written here must stay aligned
 * with that field list.
 */
using System;
using System.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;
using System.Collections.Generic;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter.Converters.Audit
{
	public static class PersonHistory
	{
		/// <summary>
		/// Key for both GetXmlWriter in Export and GetXmlReader in Import, and also the root
		/// element name, so both sides must agree on it.
		/// </summary>
		private const string EntityName = "personHistoryList";
		private const string HumanReadableName = "История данных сотрудников";
		/// <summary>
		/// The 51 fields follow the same order as the query's select list and the reader ordinals 0
		/// to 50 used in Export; adding a column means extending this list, both branches of the
		/// query and the attribute writes together.
		/// </summary>
		private static readonly ConversionEntity ConversionEntity = new ConversionEntity
			(
				"person_history", 
				"person_history", 
                "audit.person_history",
				new List<ConversionEntity.Field>
				{
					new ConversionEntity.Field("personid", NpgsqlDbType.Integer),
					new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("firstname", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("secondname", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("tableno", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("personcatid", NpgsqlDbType.Integer),
					new ConversionEntity.Field("postid", NpgsqlDbType.Integer),
					new ConversionEntity.Field("depid", NpgsqlDbType.Integer),
					new ConversionEntity.Field("doctypeid", NpgsqlDbType.Integer),
					new ConversionEntity.Field("docno", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("docser", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("docissueorganid", NpgsqlDbType.Integer),
					new ConversionEntity.Field("docissuedate", NpgsqlDbType.TimestampTZ),
					new ConversionEntity.Field("sitizenshipid", NpgsqlDbType.Integer),
					new ConversionEntity.Field("birthdate", NpgsqlDbType.TimestampTZ),
					new ConversionEntity.Field("birthplace", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("sex", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("address", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("phone", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("photo", NpgsqlDbType.Bytea),
					new ConversionEntity.Field("constantaccess", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("addfld1", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld2", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld3", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld4", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld5", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld6", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld7", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld8", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld9", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld10", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld11", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld12", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld13", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld14", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld15", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld16", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld17", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld18", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld19", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("addfld20", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("is_photo_was_change", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("comments", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("ver_startdate", NpgsqlDbType.TimestampTZ),
					new ConversionEntity.Field("ver_enddate", NpgsqlDbType.TimestampTZ),
					new ConversionEntity.Field("rec_version", NpgsqlDbType.Integer),
					new ConversionEntity.Field("operno", NpgsqlDbType.Integer),
					new ConversionEntity.Field("opertype", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("operation_mode", NpgsqlDbType.Smallint),
					new ConversionEntity.Field("oper_ip_address", NpgsqlDbType.Varchar),
					new ConversionEntity.Field("create_date", NpgsqlDbType.TimestampTZ)
				}
			);

		/// <summary>
		/// Экспорт "История данных сотрудников"
		/// </summary>
		/// <param name="context">Контекст экспорта сущности.</param>
		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: История данных сотрудников");
            // The using declaration disposes the writer when the method ends, after the explicit
            // Close below, and the root is opened before the query runs.
            using var xmlWriter = context.GetXmlWriter(EntityName);
            xmlWriter.WriteStartDocument();
            // The root element is named by EntityName, like the XElement root the other converters
            // build.
            xmlWriter.WriteStartElement(EntityName);
		    // In a union all Oracle names the result columns after the first branch, so the
		    // unaliased CASE and null in the second branch surface as is_photo_was_change and
		    // ver_enddate. Each person row becomes a history row: is_photo_was_change is 1 when
		    // photo is not null and 0 otherwise, ver_enddate is null, and decode sets opertype to
		    // 1 for rec_version 0 and to 2 for any other value, null included. For person_history
		    // rows nvl turns a null is_photo_was_change into 0. union all keeps duplicate rows
		    // rather than merging them.
		    using (var selectCommand =
		        new OracleCommand(
		            @"select *
         from (SELECT personid,
                      name,
                      firstname,
                      secondname,
                      tableno,
                      personcatid,
                      postid,
                      depid,
                      doctypeid,
                      docno,
                      docser,
                      docissueorganid,
                      docissuedate,
                      sitizenshipid,
                      birthdate,
                      birthplace,
                      sex,
                      address,
                      phone,
                      photo,
                      constantaccess,
                      addfld1,
                      addfld2,
                      addfld3,
                      addfld4,
                      addfld5,
                      addfld6,
                      addfld7,
                      addfld8,
                      addfld9,
                      addfld10,
                      addfld11,
                      addfld12,
                      addfld13,
                      addfld14,
                      addfld15,
                      addfld16,
                      addfld17,
                      addfld18,
                      addfld19,
                      addfld20,
                      nvl(is_photo_was_change, 0) as is_photo_was_change,
                      comments,
                      ver_startdate,
                      ver_enddate,
                      rec_version,
                      operno,
                      opertype,
                      operation_mode,
                      oper_ip_address,
                      create_date
                 FROM person_history
               union all
               SELECT personid,
                      name,
                      firstname,
                      secondname,
                      tableno,
                      personcatid,
                      postid,
                      depid,
                      doctypeid,
                      docno,
                      docser,
                      docissueorganid,
                      docissuedate,
                      sitizenshipid,
                      birthdate,
                      birthplace,
                      sex,
                      address,
                      phone,
                      photo,
                      constantaccess,
                      addfld1,
                      addfld2,
                      addfld3,
                      addfld4,
                      addfld5,
                      addfld6,
                      addfld7,
                      addfld8,
                      addfld9,
                      addfld10,
                      addfld11,
                      addfld12,
                      addfld13,
                      addfld14,
                      addfld15,
                      addfld16,
                      addfld17,
                      addfld18,
                      addfld19,
                      addfld20,
                      CASE
                        WHEN photo IS NULL THEN
                         0
                        ELSE
                         1
                      END,
                      comments,
                      ver_startdate,
                      null,
                      rec_version,
                      operno,
                      decode(rec_version, 0, 1, 2),
                      operation_mode,
                      oper_ip_address,
                      create_date
                 FROM person)
        order by personid, rec_version", context.Connection))
		    using (var reader = selectCommand.ExecuteReader())
		    {
		        // Rows arrive sorted by personid, then rec_version, across both tables: for one
		        // person with history rows at rec_version 0 and 1 and a person row at 2, the
		        // elements are written in the order 0, 1, 2.
		        while (reader.Read())
		        {
                    // Each row becomes one element with every value as an attribute, so row
                    // elements hold no child elements.
                    xmlWriter.WriteStartElement("person_history");
                    // The ordinal passed to GetNullableValue is the column's position in the
                    // select list, and the attribute name repeats the field name at that position;
                    // inserting a column into the query shifts every later ordinal.
                    xmlWriter.WriteAttributeString("personid", DbHelper.GetNullableValue(reader, 0).ToString());
                    xmlWriter.WriteAttributeString("name", DbHelper.GetNullableValue(reader, 1).ToString());
                    xmlWriter.WriteAttributeString("firstname", DbHelper.GetNullableValue(reader, 2).ToString());
                    xmlWriter.WriteAttributeString("secondname", DbHelper.GetNullableValue(reader, 3).ToString());
                    xmlWriter.WriteAttributeString("tableno", DbHelper.GetNullableValue(reader, 4).ToString());
                    xmlWriter.WriteAttributeString("personcatid", DbHelper.GetNullableValue(reader, 5).ToString());
                    xmlWriter.WriteAttributeString("postid", DbHelper.GetNullableValue(reader, 6).ToString());
                    xmlWriter.WriteAttributeString("depid", DbHelper.GetNullableValue(reader, 7).ToString());
                    xmlWriter.WriteAttributeString("doctypeid", DbHelper.GetNullableValue(reader, 8).ToString());
                    xmlWriter.WriteAttributeString("docno", DbHelper.GetNullableValue(reader, 9).ToString());
                    xmlWriter.WriteAttributeString("docser", DbHelper.GetNullableValue(reader, 10).ToString());
                    xmlWriter.WriteAttributeString("docissueorganid", DbHelper.GetNullableValue(reader, 11).ToString());
                    xmlWriter.WriteAttributeString("docissuedate", DbHelper.GetNullableValue(reader, 12).ToString());
                    xmlWriter.WriteAttributeString("sitizenshipid", DbHelper.GetNullableValue(reader, 13).ToString());
                    xmlWriter.WriteAttributeString("birthdate", DbHelper.GetNullableValue(reader, 14).ToString());
                    xmlWriter.WriteAttributeString("birthplace", DbHelper.GetNullableValue(reader, 15).ToString());
                    xmlWriter.WriteAttributeString("sex", DbHelper.GetNullableValue(reader, 16).ToString());
                    xmlWriter.WriteAttributeString("address", DbHelper.GetNullableValue(reader, 17).ToString());
                    xmlWriter.WriteAttributeString("phone", DbHelper.GetNullableValue(reader, 18).ToString());
                    // Photo is the only column read as binary: a null writes an empty attribute,
                    // otherwise the OracleBinary is cast to a byte array and Base64-encoded, so
                    // bytes 01 02 03 become AQID.
                    xmlWriter.WriteAttributeString("photo", reader.IsDBNull(19) ? string.Empty : Convert.ToBase64String((byte[]) reader.GetOracleBinary(19)));
                    xmlWriter.WriteAttributeString("constantaccess", DbHelper.GetNullableValue(reader, 20).ToString());
                    xmlWriter.WriteAttributeString("addfld1", DbHelper.GetNullableValue(reader, 21).ToString());
                    xmlWriter.WriteAttributeString("addfld2", DbHelper.GetNullableValue(reader, 22).ToString());
                    xmlWriter.WriteAttributeString("addfld3", DbHelper.GetNullableValue(reader, 23).ToString());
                    xmlWriter.WriteAttributeString("addfld4", DbHelper.GetNullableValue(reader, 24).ToString());
                    xmlWriter.WriteAttributeString("addfld5", DbHelper.GetNullableValue(reader, 25).ToString());
                    xmlWriter.WriteAttributeString("addfld6", DbHelper.GetNullableValue(reader, 26).ToString());
                    xmlWriter.WriteAttributeString("addfld7", DbHelper.GetNullableValue(reader, 27).ToString());
                    xmlWriter.WriteAttributeString("addfld8", DbHelper.GetNullableValue(reader, 28).ToString());
                    xmlWriter.WriteAttributeString("addfld9", DbHelper.GetNullableValue(reader, 29).ToString());
                    xmlWriter.WriteAttributeString("addfld10", DbHelper.GetNullableValue(reader, 30).ToString());
                    xmlWriter.WriteAttributeString("addfld11", DbHelper.GetNullableValue(reader, 31).ToString());
                    xmlWriter.WriteAttributeString("addfld12", DbHelper.GetNullableValue(reader, 32).ToString());
                    xmlWriter.WriteAttributeString("addfld13", DbHelper.GetNullableValue(reader, 33).ToString());
                    xmlWriter.WriteAttributeString("addfld14", DbHelper.GetNullableValue(reader, 34).ToString());
                    xmlWriter.WriteAttributeString("addfld15", DbHelper.GetNullableValue(reader, 35).ToString());
                    xmlWriter.WriteAttributeString("addfld16", DbHelper.GetNullableValue(reader, 36).ToString());
                    xmlWriter.WriteAttributeString("addfld17", DbHelper.GetNullableValue(reader, 37).ToString());
                    xmlWriter.WriteAttributeString("addfld18", DbHelper.GetNullableValue(reader, 38).ToString());
                    xmlWriter.WriteAttributeString("addfld19", DbHelper.GetNullableValue(reader, 39).ToString());
                    xmlWriter.WriteAttributeString("addfld20", DbHelper.GetNullableValue(reader, 40).ToString());
                    // Always 0 or 1 for person rows through the CASE, and the stored value or 0
                    // for history rows through nvl.
                    xmlWriter.WriteAttributeString("is_photo_was_change", DbHelper.GetNullableValue(reader, 41).ToString());
                    xmlWriter.WriteAttributeString("comments", DbHelper.GetNullableValue(reader, 42).ToString());
                    xmlWriter.WriteAttributeString("ver_startdate", DbHelper.GetNullableValue(reader, 43).ToString());
                    // Null for every row that came from the person table, since that branch
                    // selects a literal null in this position.
                    xmlWriter.WriteAttributeString("ver_enddate", DbHelper.GetNullableValue(reader, 44).ToString());
                    xmlWriter.WriteAttributeString("rec_version", DbHelper.GetNullableValue(reader, 45).ToString());
                    xmlWriter.WriteAttributeString("operno", DbHelper.GetNullableValue(reader, 46).ToString());
                    // The stored opertype for history rows; for person rows 1 when rec_version is
                    // 0, else 2.
                    xmlWriter.WriteAttributeString("opertype", DbHelper.GetNullableValue(reader, 47).ToString());
                    xmlWriter.WriteAttributeString("operation_mode", DbHelper.GetNullableValue(reader, 48).ToString());
                    xmlWriter.WriteAttributeString("oper_ip_address", DbHelper.GetNullableValue(reader, 49).ToString());
                    xmlWriter.WriteAttributeString("create_date", DbHelper.GetNullableValue(reader, 50).ToString());
                    // Closes this row's element before the next Read, so the row elements stay
                    // siblings under the root.
                    xmlWriter.WriteEndElement();
                }
		    }
            // These calls run only after the reader's using block ends, so an exception thrown
            // inside the loop skips them.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndDocument();
            // Close flushes and closes the writer before the method returns; the using declaration
            // then disposes an already closed writer.
            xmlWriter.Close();
        }

		/// <summary>
		/// Импорт "История данных сотрудников"
		/// </summary>
		/// <param name="context">Контекст импорта сущности.</param>
		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: История данных сотрудников");
			// Clear runs before the reader is opened and before any insert, so whatever it removes
			// never includes rows from this import.
			ConversionEntity.Clear(context.Connection);
			// Reads through GetXmlReader rather than LoadEntity, matching the streaming Export,
			// and uses the same EntityName key.
			var xmlReader = context.GetXmlReader(EntityName);
			// This Insert overload takes the reader itself rather than a sequence of elements.
			ConversionEntity.Insert(context.Connection, xmlReader);
		}
	}
}
