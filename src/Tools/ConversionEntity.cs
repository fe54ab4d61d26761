/*
 * Copies table rows from Oracle into PostgreSQL by way of XML elements. A ConversionEntity holds
 * an ordered list of Field descriptors. Each descriptor maps one XML attribute name to an Oracle
 * column, a PostgreSQL column and an NpgsqlDbType, and carries a reader and a converter delegate.
 * Select queries the Oracle table with the columns in list order and turns each row into one
 * element whose attributes hold the fields' read values, either as XElements or streamed to an
 * XmlWriter. Insert goes the other way: it converts each attribute string back to a typed value
 * and runs one parameterized INSERT per element, while Clear deletes every row of the PostgreSQL
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using NpgsqlTypes;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter.Tools
{
    public class ConversionEntity
    {
        /// <summary>
        /// Describes one copied column: the XML attribute name, the Oracle select expression, the
        /// PostgreSQL column, the Npgsql type, and the delegates that read an Oracle value and turn
        /// attribute text into a parameter value.
        /// </summary>
        public class Field
        {
            /// <summary>
            /// Uses the one name for the attribute, the Oracle column and the PostgreSQL column,
            /// and keeps both default delegates.
            /// </summary>
            public Field(string name, NpgsqlDbType dbType)
                : this(name, name, dbType, name)
            {

            }

            /// <summary>
            /// Shorthand for an Integer column whose three names are all the same.
            /// </summary>
            public Field(string name)
                : this(name, NpgsqlDbType.Integer)
            {
            }

            /// <summary>
            /// The attribute and PostgreSQL column both take name, while the Oracle side reads
            /// oracleName as an Integer.
            /// </summary>
            public Field(string name, string oracleName)
                : this(name, oracleName, NpgsqlDbType.Integer)
            {
            }

            /// <summary>
            /// Only the reader is custom here, and the converter falls back to DefaultConverter.
            /// This differs from the (name, dbType, converter) overload.
            /// </summary>
            public Field(string name, NpgsqlDbType dbType, Func<OracleDataReader, int, object> parameterReader)
                : this(name, name, dbType, parameterReader, null, name)
            {

            }

            /// <summary>
            /// The PostgreSQL column takes the same name as the attribute.
            /// </summary>
            public Field(string name, string oracleName, NpgsqlDbType dbType)
                : this(name, oracleName, dbType, name)
            {
            }

            /// <summary>
            /// Both delegates are null here, so the reader and the converter are the type-driven
            /// defaults.
            /// </summary>
            public Field(string descriptionName, string oracleName, NpgsqlDbType dbType, string postgresName)
                : this(descriptionName, oracleName, dbType, null, null, postgresName)
            {

            }

            /// <summary>
            /// The PostgreSQL column reuses descriptionName.
            /// </summary>
            public Field(string descriptionName, string oracleName, NpgsqlDbType dbType, Func<string, object> parameterConverter)
                : this(descriptionName, oracleName, dbType, parameterConverter, descriptionName)
            {

            }

            /// <summary>
            /// The reader always falls back to DefaultReader here. To set a custom reader, use an
            /// overload that takes a parameterReader.
            /// </summary>
            public Field(string descriptionName, string oracleName, NpgsqlDbType dbType, Func<string, object> parameterConverter, string postgresName)
            {
                // A null converter selects DefaultConverter.
                _parameterConverter = parameterConverter ?? DefaultConverter;
                _parameterReader = DefaultReader;

                DescriptionName = descriptionName;
                OracleName = oracleName;
                DbType = dbType;
                PostgresName = postgresName;
            }

            /// <summary>
            /// The attribute, Oracle and PostgreSQL names are all descriptionName.
            /// </summary>
            public Field(string descriptionName, NpgsqlDbType dbType, Func<string, object> parameterConverter)
                : this(descriptionName, descriptionName, dbType, parameterConverter, descriptionName)
            {
            }

            /// <summary>
            /// Either delegate may be null and then falls back to its default. The defaults are
            /// instance methods that switch on DbType when they are called, so binding them before
            /// DbType is assigned is harmless.
            /// </summary>
            public Field(string descriptionName, string oracleName, NpgsqlDbType dbType, Func<OracleDataReader, int, object> parameterReader, Func<string, object> parameterConverter, string postgresName)
            {
                _parameterReader = parameterReader ?? DefaultReader;
                _parameterConverter = parameterConverter ?? DefaultConverter;

                DescriptionName = descriptionName;
                OracleName = oracleName;
                DbType = dbType;
                PostgresName = postgresName;
            }

            /// <summary>
            /// The PostgreSQL column reuses descriptionName.
            /// </summary>
            public Field(string descriptionName, string oracleName, NpgsqlDbType dbType, Func<OracleDataReader, int, object> parameterReader, Func<string, object> parameterConverter)
                : this(descriptionName, oracleName, dbType, parameterReader, parameterConverter, descriptionName)
            {

            }

            /// <summary>
            /// Serves as the XML attribute name and as the key in the owning entity's field map.
            /// </summary>
            public string DescriptionName { get; }
            /// <summary>
            /// Placed unquoted into the SELECT list, so any text valid there works as a column.
            /// </summary>
            public string OracleName { get; }
            /// <summary>
            /// Used both as the INSERT column name and, prefixed with ":p", as the parameter name.
            /// </summary>
            public string PostgresName { get; }
            public NpgsqlDbType DbType { get; }

            private readonly Func<string, object> _parameterConverter;
            private readonly Func<OracleDataReader, int, object> _parameterReader;

            /// <summary>
            /// Produces the value that Select puts into the XML. Bytea becomes Base64 text and Uuid
            /// becomes the Guid string built from the raw bytes. A NULL in either of those columns
            /// yields an empty string, which DefaultConverter turns back into DBNull.
            /// </summary>
            private object DefaultReader(OracleDataReader reader, int index)
            {
                switch (DbType)
                {
                    case NpgsqlDbType.Bytea:
                        return reader.IsDBNull(index) ? string.Empty : Convert.ToBase64String((byte[])reader.GetOracleBinary(index));
                    case NpgsqlDbType.Uuid:
                        // new Guid(byte[]) needs exactly 16 bytes and throws ArgumentException
                        // otherwise.
                        return reader.IsDBNull(index) ? string.Empty : new Guid(((byte[])reader[index])).ToString();
                    default:
                        // All other types are read through the helper.
                        return DbHelper.GetNullableValue(reader, index);
                }
            }

            /// <summary>
            /// Turns attribute text into a value for an NpgsqlParameter based on DbType. For most
            /// types an empty string stands for NULL, and malformed text raises AriesException with
            /// WrongFormatError.
            /// </summary>
            private object DefaultConverter(string value)
            {
                switch (DbType)
                {
                    case NpgsqlDbType.Varchar:
                        // An empty string and a NULL both end up as DBNull.
                        return value.Equals(string.Empty) ? (object)DBNull.Value : value;
                    case NpgsqlDbType.Integer:
                    case NpgsqlDbType.Smallint:
                        {
                            if (value.Equals(string.Empty))
                                return DBNull.Value;
                            int valueInt;
                            // Smallint shares this branch, so the text is parsed as a 32-bit int.
                            // With the default integer style "12.0" is rejected.
                            if (!int.TryParse(value, out valueInt))
                                throw new AriesException(ErrorCode.WrongFormatError);
                            return valueInt;
                        }
                    case NpgsqlDbType.Date:
                        {
                            if (value.Equals(string.Empty))
                                return DBNull.Value;
                            DateTime valueDateTime;
                            // With DateTimeStyles.None, text without an offset parses as
                            // Unspecified kind, and text with an offset or Z is adjusted to local
                            // time.
                            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out valueDateTime))
                                throw new AriesException(ErrorCode.WrongFormatError);
                            return valueDateTime;
                        }
                    case NpgsqlDbType.TimestampTZ:
                        {
                            if (value.Equals(string.Empty))
                                return DBNull.Value;
                            DateTime timestamp;
                            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
                                throw new AriesException(ErrorCode.WrongFormatError);
                            // ToUniversalTime treats an Unspecified value as local machine time,
                            // so text without an offset is shifted by the local UTC offset.
                            return timestamp.ToUniversalTime();
                        }
                    case NpgsqlDbType.Timestamp:
                        {
                            if (value.Equals(string.Empty))
                                return DBNull.Value;
                            DateTime timestamp;
                            if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out timestamp))
                                throw new AriesException(ErrorCode.WrongFormatError);
                            // Plain Timestamp keeps the parsed value without any shift.
                            return timestamp;
                        }
                    case NpgsqlDbType.Real:
                        {
                            if (value.Equals(string.Empty))
                                return DBNull.Value;
                            float valueFloat;
                            // NumberStyles.Any accepts group separators, a currency sign and an
                            // exponent, so under the invariant culture "1,234.5" parses as 1234.5.
                            if (!float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out valueFloat))
                                throw new AriesException(ErrorCode.WrongFormatError);
                            return valueFloat;
                        }
                    case NpgsqlDbType.Double:
                        {
                            if (value.Equals(string.Empty))
                                return DBNull.Value;
                            double valueDouble;
                            if (!double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out valueDouble))
                                throw new AriesException(ErrorCode.WrongFormatError);
                            return valueDouble;
                        }
                    case NpgsqlDbType.Numeric:
                        {
                            if (value.Equals(string.Empty))
                                return DBNull.Value;
                            decimal valueDecimal;
                            if (!decimal.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out valueDecimal))
                                throw new AriesException(ErrorCode.WrongFormatError);
                            return valueDecimal;
                        }
                    case NpgsqlDbType.Boolean:
                        // Only "1", "0" and the empty string are accepted. Empty maps to false,
                        // not to NULL.
                        switch (value)
                        {
                            case "":
                                return false;
                            case "1":
                                return true;
                            case "0":
                                return false;
                            default:
                                throw new AriesException(ErrorCode.WrongFormatError, "Could not parse value to boolean: " + value);
                        }
                    case NpgsqlDbType.Bytea:
                        // Reverses the Base64 encoding done by DefaultReader. Invalid Base64
                        // throws FormatException.
                        return value.Equals(string.Empty) ? (object)DBNull.Value : Convert.FromBase64String(value);
                    case NpgsqlDbType.Bigint:
                        // long.Parse uses the current culture and throws FormatException or
                        // OverflowException rather than AriesException.
                        return value.Equals(string.Empty) ? (object)DBNull.Value : long.Parse(value);
                    case NpgsqlDbType.Uuid:
                        // Bad Guid text throws FormatException.
                        return value.Equals(string.Empty) ? (object)DBNull.Value : new Guid(value);
                    default:
                        // Any other type passes the raw string through for Npgsql to handle.
                        return value;
                }
            }

            public object GetParameterValue(string value)
            {
                return _parameterConverter(value);
            }

            /// <summary>
            /// index must be the field's position in the SELECT list. Select ensures this by
            /// listing the columns in _fieldList order.
            /// </summary>
            public object ReadValue(OracleDataReader reader, int index)
            {
                return _parameterReader(reader, index);
            }
        }
        
        /// <summary>
        /// Insert iterates this map. Its order does not matter, because column names and
        /// placeholders are built from the same parameterList.
        /// </summary>
        private readonly Dictionary<string, Field> _fieldMap;
        /// <summary>
        /// Defines the SELECT column order, and so the reader index of each field.
        /// </summary>
        private readonly List<Field> _fieldList;
        private readonly string _entityName;
        private readonly string _oracleTableName;
        private readonly string _postgresTableName;

        public ConversionEntity(string entityName, string oracleTableName, string postgresTableName, List<Field> fields)
        {
            _entityName = entityName;
            _oracleTableName = oracleTableName;
            _postgresTableName = postgresTableName;
            _fieldList = fields;
            // A duplicate DescriptionName throws ArgumentException. The list is stored by
            // reference, so later changes to it reach _fieldList but not this map.
            _fieldMap = fields.ToDictionary(x => x.DescriptionName);
        }

        /// <summary>
        /// Loads the whole result into memory as one element per row.
        /// </summary>
        public List<XElement> Select(OracleConnection connection, string selectFilter = "")
        {
            var selectColumns = String.Join(", ", _fieldList.Select(x => x.OracleName));
            // selectFilter is appended after WHERE as raw SQL. Null or empty leaves the WHERE
            // clause out.
            var query = string.IsNullOrEmpty(selectFilter)
                ? "SELECT " + selectColumns + " FROM " + _oracleTableName
                : "SELECT " + selectColumns + " FROM " + _oracleTableName + " WHERE " + selectFilter;

            using (var command = connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = query;

                var output = new List<XElement>();

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var desctiption = new XElement(_entityName);
                        for (var i = 0; i < _fieldList.Count; i++)
                        {
                            // XAttribute formats the value itself. A null value throws
                            // ArgumentNullException.
                            desctiption.Add(new XAttribute(_fieldList[i].DescriptionName, _fieldList[i].ReadValue(reader, i)));
                        }
                        output.Add(desctiption);
                    }
                }

                return output;
            }
        }

        /// <summary>
        /// Streams the rows to the writer instead of building XElements. It writes no root element,
        /// so the writer must already be at a point where sibling elements can be written.
        /// </summary>
        public void Select(OracleConnection connection, XmlWriter writer, string selectFilter = "")
        {
            var selectColumns = String.Join(", ", _fieldList.Select(x => x.OracleName));
            var query = string.IsNullOrEmpty(selectFilter)
                ? "SELECT " + selectColumns + " FROM " + _oracleTableName
                : "SELECT " + selectColumns + " FROM " + _oracleTableName + " WHERE " + selectFilter;

            using (var command = connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = query;

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each row is written as an element named after the entity, with one
                        // attribute per field in list order.
                        writer.WriteStartElement(_entityName);
                        for (var i = 0; i < _fieldList.Count; i++)
                        {
                            // Convert.ToString turns DBNull into "", which matches the empty-as-NULL
                            // rule in DefaultConverter; numbers and dates are written in the invariant
                            // culture that DefaultConverter parses.
                            writer.WriteAttributeString(_fieldList[i].DescriptionName, Convert.ToString(_fieldList[i].ReadValue(reader, i), CultureInfo.InvariantCulture));
                        }
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Moves to the first descendant element named after the entity and returns without
        /// inserting if there is none. It then inserts that element and each following sibling of
        /// the same name, so matching elements nested elsewhere are not visited.
        /// </summary>
        public void Insert(NpgsqlConnection connection, XmlReader reader)
        {
            if (!reader.ReadToDescendant(_entityName)) return;

            do
            {
                // ReadSubtree limits loading to the current element and its children, which keeps
                // the outer reader at that element's level for ReadToNextSibling.
                var description = XElement.Load(reader.ReadSubtree());

                Insert(connection, description);
            } while (!reader.EOF && reader.ReadToNextSibling(_entityName));
        }

        /// <summary>
        /// Each element is inserted with its own statement.
        /// </summary>
        public void Insert(NpgsqlConnection connection, IEnumerable<XElement> descriptionList)
        {
            foreach (var description in descriptionList)
            {
                Insert(connection, description);
            }
        }

        /// <summary>
        /// Builds one INSERT from the attributes that are present. A missing attribute leaves its
        /// column out of the statement, while an empty attribute sends NULL for most types.
        /// </summary>
        public void Insert(NpgsqlConnection connection, XElement description)
        {
            var parameterList = new List<Field>();

            using (var command = connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;

                foreach (var field in _fieldMap.Values)
                {
                    var attribute = description.Attribute(field.DescriptionName);
                    if (attribute == null) continue;
                    parameterList.Add(field);
                    // Conversion errors are raised here, before any SQL runs. The parameter name
                    // must match the placeholder text built below.
                    command.Parameters.Add(new NpgsqlParameter(":p" + field.PostgresName, field.DbType) { Value = field.GetParameterValue(attribute.Value), Direction = ParameterDirection.Input });
                }

                // An element with none of the known attributes inserts nothing and returns without
                // error.
                if (parameterList.Count == 0) return;

                // Columns and placeholders come from the same list in the same order. With fields
                // a and b this gives "INSERT INTO t (a,b) VALUES (:pa,:pb)".
                var insertFields = string.Join(",", parameterList.Select(x => x.PostgresName ?? ""));
                var insertParameters = string.Join(",", parameterList.Select(x => ":p" + x.PostgresName));

                command.CommandText = "INSERT INTO " + _postgresTableName + " (" + insertFields + ") VALUES (" +
                                      insertParameters +
                                      ")";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row of the PostgreSQL table with no filter.
        /// </summary>
        public void Clear(NpgsqlConnection connection)
        {
            using (var command = connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "DELETE FROM " + _postgresTableName;
                command.ExecuteNonQuery();
            }
        }
    }
}
