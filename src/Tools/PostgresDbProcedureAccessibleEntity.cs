/*
 * Writes XML descriptions to PostgreSQL through stored procedures named at construction, one each
 * for insert, update and delete. Each Field turns the description into one procedure parameter,
 * either by reading an attribute and converting its text or through a caller-supplied delegate.
 * Insert and Update add one parameter per field in list order, then an integer key taken from the
 * key attribute. Delete passes only the key. Any field or key failure throws before the procedure
 * is executed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml.Linq;
using Npgsql;

namespace VersionConverter.Tools
{
	public class PostgresDbProcedureAccessibleEntity
	{
		public class Field
		{
			/// <summary>
			/// Lets a field compute its value from the whole description instead of from one
			/// attribute; the result is returned through value.
			/// </summary>
			public delegate void ProcessDescriptionDelegate(XElement description, out object value);
			

			/// <summary>
			/// The one-name forms use the same name for the description attribute and for DbName.
			/// </summary>
			public Field(string name, NpgsqlTypes.NpgsqlDbType dbType) : this(name, name, dbType) { }
			public Field(string name, NpgsqlTypes.NpgsqlDbType dbType, Func<string,object> parameterConverter) : this(name, name, dbType, parameterConverter) { }
			public Field(string descriptionName, string dbName, NpgsqlTypes.NpgsqlDbType dbType) : this(descriptionName, dbName, dbType, null) { }
			/// <summary>
			/// Attribute form: the value is read from the attribute named descriptionName and
			/// converted by parameterConverter, or by DefaultConverter when null is passed.
			/// </summary>
			public Field(string descriptionName, string dbName, NpgsqlTypes.NpgsqlDbType dbType, Func<string,object> parameterConverter)
			{
				_processDescription = DefaultProcessDescription;
				_parameterConverter = parameterConverter ?? DefaultConverter;
				_descriptionName = descriptionName;
				DbName = dbName;
				DbType = dbType;
			}
			public Field(ProcessDescriptionDelegate processDescription, string dbName, NpgsqlTypes.NpgsqlDbType dbType) : this(processDescription, dbName, dbType, null) { }
			/// <summary>
			/// Delegate form: _descriptionName stays empty and the default attribute lookup is
			/// skipped. The converter runs only if the delegate itself calls GetParameterValue.
			/// </summary>
			public Field(ProcessDescriptionDelegate processDescription, string dbName, NpgsqlTypes.NpgsqlDbType dbType, Func<string,object> parameterConverter)
			{
				_descriptionName = string.Empty;
				_processDescription = processDescription;
				_parameterConverter = parameterConverter ?? DefaultConverter;
				DbName = dbName;
				DbType = dbType;
			}

			private void DefaultProcessDescription(XElement description, out object value)
			{
				// A missing attribute and a failed conversion both become WrongFormatError, with
				// different messages. The catch replaces an exception of any type, including one
				// thrown by a custom converter.
				var attribute = description.Attribute(_descriptionName);
				if (attribute == null)
					throw new AriesException(ErrorCode.WrongFormatError)
						{Comments = ErrorMessageHelper.MissingAttributeMessage(_descriptionName, description)};
				try
				{
					value = GetParameterValue(attribute.Value);
				}
				catch
				{
					throw new AriesException(ErrorCode.WrongFormatError)
						{Comments = ErrorMessageHelper.WrongAttributeValueMessage(attribute, description)};
				}
			}
			
			private object DefaultConverter(string value)
			{
				// Integer uses int.Parse under the current culture. Boolean accepts only true or
				// false text, in any letter case. Bytea yields the UTF-8 bytes of the text, and
				// any other type passes the string through.
				switch (DbType)
				{
					case NpgsqlTypes.NpgsqlDbType.Integer:
						return int.Parse(value);
					case NpgsqlTypes.NpgsqlDbType.Timestamp:
						// Dates, Real and Double use the invariant culture, so "1.5" parses
						// whatever the machine settings.
						return DateTime.Parse(value, CultureInfo.InvariantCulture);
					case NpgsqlTypes.NpgsqlDbType.Real:
						return Single.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
					case NpgsqlTypes.NpgsqlDbType.Double:
						return Double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
					case NpgsqlTypes.NpgsqlDbType.Boolean:
						return bool.Parse(value);
					case NpgsqlTypes.NpgsqlDbType.Bytea:
						return System.Text.Encoding.UTF8.GetBytes(value);
					default:
						return value;
				}
			}

			public object GetParameterValue(string value)
			{
				return _parameterConverter(value);
			}
			public void ProcessDescription(XElement description, out object value)
			{
				_processDescription(description, out value);
			}


			public string DbName { get; }
			
			public NpgsqlTypes.NpgsqlDbType DbType { get; }

			
			private readonly string _descriptionName;
			private readonly ProcessDescriptionDelegate _processDescription;
			private readonly Func<string,object> _parameterConverter;
		}

		/// <summary>
		/// Sets only the procedure names and fields. _keyField and _keyAttribute stay null here and
		/// are filled by the public constructor.
		/// </summary>
		protected PostgresDbProcedureAccessibleEntity(string insertProcedureName, string updateProcedureName, string deleteProcedureName, IEnumerable<Field> fieldMap)
		{
			_insertProcedureName = insertProcedureName;
			_updateProcedureName = updateProcedureName;
			_deleteProcedureName = deleteProcedureName;
			_allFieldList = fieldMap;
		}
		
		/// <summary>
		/// keyField is used as the key parameter name exactly as given, without the :p prefix the
		/// field parameters get. keyAttribute names the integer attribute read for the key's value.
		/// </summary>
		public PostgresDbProcedureAccessibleEntity(string insertProcedureName, string updateProcedureName, string deleteProcedureName, string keyField, string keyAttribute, IEnumerable<Field> fieldMap) :
			this(insertProcedureName, updateProcedureName, deleteProcedureName, fieldMap)
		{
			_keyField = keyField;
			_keyAttribute = keyAttribute;
		}

		public virtual void Insert(NpgsqlConnection connection, XElement description)
		{
			using (var command = connection.CreateCommand())
			{
				foreach (var field in _allFieldList)
				{
					// Each field parameter is named :p followed by its DbName, so a field with
					// DbName code becomes :pcode.
					field.ProcessDescription(description, out object value);
					command.Parameters.Add(new NpgsqlParameter(":p" + field.DbName, field.DbType) {
						Value = value,
						Direction = ParameterDirection.Input
					});
				}
				// The key is added last, after every field. GetInt throws WrongFormatError if the
				// attribute is missing or not an integer, so the procedure never runs.
				command.Parameters.Add(new NpgsqlParameter(_keyField, NpgsqlTypes.NpgsqlDbType.Integer) {
					Value = description.GetInt(_keyAttribute),
					Direction = ParameterDirection.Input
				});
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _insertProcedureName;
				command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Builds the same parameter list as Insert, fields in order and then the key, and differs
		/// only in the procedure it calls.
		/// </summary>
		public virtual void Update(NpgsqlConnection connection, XElement description)
		{
			using (var command = connection.CreateCommand())
			{
				foreach (var field in _allFieldList)
				{
					field.ProcessDescription(description, out object value);
					command.Parameters.Add(new NpgsqlParameter(@":p" + field.DbName, field.DbType) {
						Value = value,
						Direction = ParameterDirection.Input
					});
				}

				command.Parameters.Add(new NpgsqlParameter(_keyField, NpgsqlTypes.NpgsqlDbType.Integer) {
					Value = description.GetInt(_keyAttribute),
					Direction = ParameterDirection.Input
				});
				command.CommandType = CommandType.StoredProcedure;
				command.CommandText = _updateProcedureName;
				command.ExecuteNonQuery();
			}
		}

		public virtual void Delete(NpgsqlConnection connection, int keyValue)
		{
			// Only the key value is needed, so no description is read and no field converter runs.
			using (var command = new NpgsqlCommand(_deleteProcedureName, connection) {CommandType = CommandType.StoredProcedure})
			{
				command.Parameters.Add(new NpgsqlParameter(_keyField, NpgsqlTypes.NpgsqlDbType.Integer) {
					Value = keyValue,
					Direction = ParameterDirection.Input
				});
				command.ExecuteNonQuery();
			}
		}

		
		/// <summary>
		/// This list is enumerated again on every Insert and Update call.
		/// </summary>
		private readonly IEnumerable<Field> _allFieldList;
		private readonly string _deleteProcedureName;
		private readonly string _insertProcedureName;
		private readonly string _keyAttribute;
		private readonly string _keyField;
		private readonly string _updateProcedureName;
	}
}
