/*
 * Writes XML descriptions to one PostgreSQL table with SQL text built at each call; rows are
 * identified by a set of key fields. Insert, Update and Delete all require every key attribute.
 * Insert and Update then take only the non-key attributes the description has, so absent
 * attributes leave their columns out of the statement. Each Field maps a description attribute to
 * a column and converts the attribute text into the parameter value.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Npgsql;

namespace VersionConverter.Tools
{
	public class PostgresDbUnkeyedEntity
	{
		/// <summary>
		/// Both maps are keyed by DescriptionName, so a duplicate name within either list makes
		/// ToDictionary throw ArgumentException here.
		/// </summary>
		public PostgresDbUnkeyedEntity(string tableName, IEnumerable<Field> keyFields, IEnumerable<Field> fields)
		{
			_tableName = tableName;
			_fieldMap = fields.ToDictionary(x => x.DescriptionName);
			_keyFieldMap = keyFields.ToDictionary(x => x.DescriptionName);

		}

		public void Insert(NpgsqlConnection connection, XElement description)
		{
			// Collects every field that gets a parameter, keys included. The column list and the
			// parameter list are built from this same list, so they stay in the same order.
			var daneFields = new List<Field>();
			using (var command = connection.CreateCommand())
			{
				command.CommandType = CommandType.Text;
				foreach (var keyField in _keyFieldMap.Values)
				{
					var attribute = description.Attribute(keyField.DescriptionName);
					// A missing key attribute throws WrongFormatError with no message text, before
					// any statement is built.
					if (attribute == null)
					{
						throw new AriesException(ErrorCode.WrongFormatError) { };
					}
					daneFields.Add(keyField);
					command.Parameters.Add(new NpgsqlParameter(":p" + keyField.DbName, keyField.DbType) {
						Value = keyField.GetParameterValue(attribute.Value),
						Direction = ParameterDirection.Input
					});
				}
                foreach (var fieldConversion in _fieldMap.Values)
                {
	                var attribute = description.Attribute(fieldConversion.DescriptionName);
	                // An absent non-key attribute is skipped rather than sent as null, so its
	                // column is left out of the INSERT entirely.
	                if (attribute != null)
	                {
		                daneFields.Add(fieldConversion);
		                command.Parameters.Add(new NpgsqlParameter(":p" + fieldConversion.DbName, fieldConversion.DbType) {
			                Value = fieldConversion.GetParameterValue(attribute.Value),
			                Direction = ParameterDirection.Input
		                });
	                }
                }
                // This return is reached only when there are no key fields and none of the other
                // attributes are present.
                if (daneFields.Count == 0) return;
                var fieldNames = string.Join(",", daneFields.Select(x => x.DbName ?? ""));
                var parameterNames = string.Join(",", daneFields.Select(x => ":p" + x.DbName));
                // For example, key id and field name with both attributes present give INSERT INTO
                // t (id,name) VALUES (:pid,:pname). Table and column names are written into the
                // text; only the values go in as parameters.
                command.CommandText = "INSERT INTO " + _tableName + " (" + fieldNames + ") VALUES (" + parameterNames + ")";
				command.ExecuteNonQuery();
			}
		}

		public void Update(NpgsqlConnection connection, XElement description)
		{
			// Unlike Insert, only non-key fields are collected here, because the keys belong in
			// the WHERE clause.
			var daneFields = new List<Field>();
            using (var command = connection.CreateCommand())
            {
	            command.CommandType = CommandType.Text;
	            foreach (var keyField in _keyFieldMap.Values)
	            {
		            var attribute = description.Attribute(keyField.DescriptionName);
		            if (attribute == null)
		            {
			            throw new AriesException(ErrorCode.WrongFormatError) { };
		            }
		            command.Parameters.Add(new NpgsqlParameter(":p" + keyField.DbName, keyField.DbType) { Value = keyField.GetParameterValue(attribute.Value), Direction = ParameterDirection.Input });
	            }
	            foreach (var field in _fieldMap.Values)
	            {
		            var attribute = description.Attribute(field.DescriptionName);
		            if (attribute != null)
		            {
			            daneFields.Add(field);
			            command.Parameters.Add(new NpgsqlParameter(":p" + field.DbName, field.DbType) {
				            Value = field.GetParameterValue(attribute.Value),
				            Direction = ParameterDirection.Input
			            });
		            }
	            }
	            // A description holding only key attributes returns here, so no UPDATE is sent and
	            // the row is left as it is.
	            if (daneFields.Count == 0) return;
	            var keyFields = string.Join(" and ", _keyFieldMap.Values.Select(x => x.DbName + " = :p" + x.DbName));
	            var fieldParameters = string.Join(",", daneFields.Select(x => x.DbName + " = :p" + x.DbName));
	            // For example, key id plus a present name attribute give UPDATE t SET name =
	            // :pname WHERE id = :pid. Several keys are joined with and.
	            command.CommandText = "UPDATE " + _tableName + " SET " + fieldParameters + " WHERE " + keyFields;
				command.ExecuteNonQuery();
			}
		}

		public void Delete(NpgsqlConnection connection, XElement description)
		{
			using (var command = connection.CreateCommand())
			{
				command.CommandType = CommandType.Text;
				foreach (var keyField in _keyFieldMap.Values)
				{
					var attribute = description.Attribute(keyField.DescriptionName);
					if (attribute == null)
					{
						throw new AriesException(ErrorCode.WrongFormatError) { };
					}
					command.Parameters.Add(new NpgsqlParameter(":p" + keyField.DbName, keyField.DbType) {
						Value = keyField.GetParameterValue(attribute.Value),
						Direction = ParameterDirection.Input
					});
				}

				var keyFields = string.Join(" and ", _keyFieldMap.Values.Select(x => x.DbName + " = :p" + x.DbName));
				// With the example key this becomes DELETE FROM t WHERE id = :pid, which removes
				// every row matching all the key values.
				command.CommandText = "DELETE FROM " + _tableName + " WHERE " + keyFields + " ";
				command.ExecuteNonQuery();
			}
		}

		public class Field
		{
			/// <summary>
			/// The one-name forms use the same name for the attribute and the column.
			/// </summary>
			public Field(string name, NpgsqlTypes.NpgsqlDbType dbType) : this(name, name, dbType) { }
			public Field(string name, NpgsqlTypes.NpgsqlDbType dbType, Func<string,object> parameterConverter) : this(name, name, dbType, parameterConverter) { }
			public Field(string descriptionName, string dbName, NpgsqlTypes.NpgsqlDbType dbType) : this(descriptionName, dbName, dbType, null) { }
			
			public Field(string descriptionName, string dbName, NpgsqlTypes.NpgsqlDbType dbType, Func<string,object> parameterConverter)
			{
				_parameterConverter = parameterConverter ?? DefaultConverter;
					
				DescriptionName = descriptionName;
				DbName = dbName;
				DbType = dbType;
			}

			/// <summary>
			/// Dates, Real and Double are parsed with the invariant culture that the exported text
			/// uses. Types not listed pass through as the raw string.
			/// </summary>
			private object DefaultConverter(string value)
			{
				// Integer and Boolean use TryParse with default settings, and int follows the
				// current culture. Every failed parse becomes WrongFormatError without message
				// text. Bytea cannot fail, since it only encodes the text as UTF-8.
				switch (DbType)
				{
					case NpgsqlTypes.NpgsqlDbType.Integer:
						if (!int.TryParse(value, out int intValue))
						{
							throw new AriesException(ErrorCode.WrongFormatError);
						}
						return intValue;
					case NpgsqlTypes.NpgsqlDbType.Timestamp:
						if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateTimeValue))
						{
							throw new AriesException(ErrorCode.WrongFormatError);
						}
						return dateTimeValue;
					case NpgsqlTypes.NpgsqlDbType.Real:
						if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float floatValue))
						{
							throw new AriesException(ErrorCode.WrongFormatError);
						}
						return floatValue;
					case NpgsqlTypes.NpgsqlDbType.Double:
						if (!double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double doubleValue))
						{
							throw new AriesException(ErrorCode.WrongFormatError);
						}
						return doubleValue;
					case NpgsqlTypes.NpgsqlDbType.Boolean:
						if (!bool.TryParse(value, out bool boolValue))
						{
							throw new AriesException(ErrorCode.WrongFormatError);
						}
						return boolValue;
					case NpgsqlTypes.NpgsqlDbType.Bytea:
						return System.Text.Encoding.UTF8.GetBytes(value);
					default:
						return value;
				}

			}
			
			public string DescriptionName { get; }
			public string DbName { get; }
			public NpgsqlTypes.NpgsqlDbType DbType { get; }

			/// <summary>
			/// Runs the caller's converter, or DefaultConverter when the constructor received null.
			/// </summary>
			public object GetParameterValue(string value)
			{
				return _parameterConverter(value);
			}

			private readonly Func<string,object> _parameterConverter;
		}

				
		private readonly Dictionary<string, Field> _fieldMap;
		private readonly Dictionary<string, Field> _keyFieldMap;
		private readonly string _tableName;
	}
	
}
