/*
 * Maps an XML element onto one row of a PostgreSQL table and runs parameterized INSERT, UPDATE and
 * DELETE statements for it. Each Field ties a column name and NpgsqlDbType either to an attribute
 * of the element or to a custom delegate, and converts the attribute text into a parameter value.
 * Insert and Update walk the field list, keep only fields whose ProcessDescription returns true,
 * and build the column or SET list from those fields alone, so attributes absent from the element
 * are left out of the statement. The key column is read back through RETURNING on insert and
 * matched in the WHERE clause of update and delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;

namespace VersionConverter.Tools
{
    public class PostgresDbEntity
    {
        #region Вложенный класс Field

        /// <summary>
        /// Describes one column: where its value comes from in the element and how the text becomes
        /// a typed parameter.
        /// </summary>
        public class Field
        {
            #region Делегаты

            /// <summary>
            /// Returns false when the element carries no value for the field, which drops the
            /// column from the statement; on true, value holds the already converted parameter
            /// value.
            /// </summary>
            public delegate bool ProcessDescriptionDelegate(XElement description, out object value);

            #endregion

            #region Поля класса

            /// <summary>
            /// Name of the attribute read by the default description handler; it is empty when a
            /// custom delegate is supplied, since that path never reads it.
            /// </summary>
            private readonly string _descriptionName;
            private readonly Func<string, object> _parameterConverter;
            private readonly ProcessDescriptionDelegate _processDescription;

            #endregion

            #region Конструктор(ы) класса

            /// <summary>
            /// Attribute name and column name are the same, and DefaultConverter chooses the
            /// parsing from dbType.
            /// </summary>
            public Field(string name, NpgsqlDbType dbType)
                : this(name, name, dbType, null)
            {
            }
            public Field(string name, NpgsqlDbType dbType, Func<string, object> parameterConverter)
                : this(name, name, dbType, parameterConverter)
            {
            }

            /// <summary>
            /// For an attribute name that differs from the column name, such as attribute Name
            /// stored in column person_name.
            /// </summary>
            public Field(string descriptionName, string dbName, NpgsqlDbType dbType)
                : this(descriptionName, dbName, dbType, null)
            {
            }

            public Field(string descriptionName, string dbName, NpgsqlDbType dbType, Func<string, object> parameterConverter)
            {
                _processDescription = DefaultProcessDescription;
                // A null converter falls back to DefaultConverter, which parses according to
                // DbType.
                _parameterConverter = parameterConverter ?? DefaultConverter;

                _descriptionName = descriptionName;
                DbName = dbName;
                DbType = dbType;
            }

            /// <summary>
            /// The delegate decides both whether the field is present and what its value is,
            /// bypassing attribute lookup; GetParameterValue still uses DefaultConverter.
            /// </summary>
            public Field(ProcessDescriptionDelegate processDescription, string dbName, NpgsqlDbType dbType)
            {
                _descriptionName = string.Empty;
                _processDescription = processDescription;
                _parameterConverter = DefaultConverter;

                DbName = dbName;
                DbType = dbType;
            }

            #endregion

            #region Свойства класса

            public string DbName { get; private set; }

            public NpgsqlDbType DbType { get; private set; }

            #endregion

            #region Методы класса

            private bool DefaultProcessDescription(XElement description, out object value)
            {
                XAttribute attribute = description.Attribute(_descriptionName);
                // A missing attribute is not an error: the field is simply omitted, which for
                // Update keeps the column's current value.
                if (attribute == null)
                {
                    value = null;
                    return false;
                }

                // Any conversion failure is reported as an AriesException(ErrorCode.WrongFormatError). The message names
                // both the attribute and its element.
                try
                {
                    // Goes through GetParameterValue, so a custom converter's exceptions are
                    // wrapped exactly like the built-in parse failures.
                    value = GetParameterValue(attribute.Value);
                }
                catch
                {
                    throw new AriesException(ErrorCode.WrongFormatError)
                    {
                        Comments = ErrorMessageHelper.WrongAttributeValueMessage(attribute, description)
                    };
                }

                return true;
            }

            /// <summary>
            /// Real and double values are parsed with the invariant culture, so a decimal point is
            /// required. Timestamps use DateTime.Parse with the invariant culture. Bytea stores the
            /// attribute text as UTF-8 bytes and does not decode it.
            /// </summary>
            private object DefaultConverter(string value)
            {
                // Integer and Boolean use current-culture int.Parse and bool.Parse; bool.Parse
                // accepts True or False in any letter case, but not 1 or 0.
                switch (DbType)
                {
                    case NpgsqlDbType.Integer:
                        return int.Parse(value);
                    case NpgsqlDbType.Timestamp:
                        return DateTime.Parse(value, CultureInfo.InvariantCulture);
                    case NpgsqlDbType.Real:
                        return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case NpgsqlDbType.Double:
                        return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case NpgsqlDbType.Boolean:
                        return bool.Parse(value);
                    case NpgsqlDbType.Bytea:
                        return Encoding.UTF8.GetBytes(value);
                    // Every other column type, text types included, receives the attribute string
                    // unchanged.
                    default:
                        return value;
                }
            }

            public object GetParameterValue(string value)
            {
                return _parameterConverter(value);
            }

            public bool ProcessDescription(XElement description, out object value)
            {
                return _processDescription(description, out value);
            }

            #endregion
        }

        #endregion

        #region Поля класса

        /// <summary>
        /// Enumerated once per Insert or Update call, and its order sets the order of columns and
        /// parameters in the generated SQL.
        /// </summary>
        private readonly IEnumerable<Field> _allFieldList;
        private readonly string _keyAttribute;
        /// <summary>
        /// Set only by the public constructor; the protected one leaves it and _keyAttribute null.
        /// </summary>
        private readonly string _keyField;
        private readonly string _tableName;

        #endregion

        #region Конструктор(ы) класса

        protected PostgresDbEntity(string tableName, IEnumerable<Field> fieldMap)
        {
            _tableName = tableName;
            _allFieldList = fieldMap;
        }

        public PostgresDbEntity(string tableName, string keyField, string keyAttribute, IEnumerable<Field> fieldMap)
            : this(tableName, fieldMap)
        {
            _keyField = keyField;
            _keyAttribute = keyAttribute;
        }

        #endregion

        #region Методы класса

        /// <summary>
        /// Returns the new key from RETURNING, or -1 without touching the database when no field
        /// found a value in the element.
        /// </summary>
        public virtual int Insert(NpgsqlConnection connection, XElement description)
        {
            var usedFields = new List<Field>();
            using (NpgsqlCommand cmd = connection.CreateCommand())
            {
                foreach (Field field in _allFieldList)
                {
                    object value;
                    if (field.ProcessDescription(description, out value))
                    {
                        usedFields.Add(field);
                        // Parameter names carry the same :p prefix used as placeholders in the
                        // VALUES list, so each field binds to its own placeholder.
                        cmd.Parameters.Add(new NpgsqlParameter(":p" + field.DbName, field.DbType)
                        {
                            Value = value,
                            Direction = ParameterDirection.Input
                        });
                    }
                }

                if (usedFields.Count == 0)
                {
                    return -1;
                }

                // For example, fields Name and Age with only Name present give INSERT INTO t
                // (Name) VALUES (:pName) returning id.
                string fieldNames = string.Join(",", usedFields.Select(x => x.DbName ?? ""));
                string parFieldNames = string.Join(",", usedFields.Select(x => ":p" + x.DbName));
                cmd.CommandText = "INSERT INTO " + _tableName + " (" + fieldNames + ") VALUES (" +
                                  parFieldNames + ") returning " + _keyField;

                var result = cmd.ExecuteScalar();
                // An insert that returns no key is reported as an AriesException with
                // ErrorCode.DBError naming the table and the key column.
                if (result == null)
                {
                    throw new AriesException(ErrorCode.DBError, "Ошибка вставки сущности в таблицу " + _tableName + ": " + _keyField + " = null");
                }

                // Unboxing requires the key column to be a 32-bit integer.
                return (int)result;
            }
        }

        /// <summary>
        /// The key must be present and parse as an int, otherwise AriesException(ErrorCode.WrongFormatError) is thrown.
        /// Only the attributes present are changed. Columns absent from the element keep their
        /// values.
        /// </summary>
        public virtual void Update(NpgsqlConnection connection, XElement description)
        {
            XAttribute keyAttr = description.Attribute(_keyAttribute);
            if (keyAttr == null)
            {
                throw new AriesException(ErrorCode.WrongFormatError);
            }

            int keyValue;
            // The key is validated before any field is processed, so a bad key fails before any
            // attribute conversion error can be raised.
            if (!int.TryParse(keyAttr.Value, out keyValue))
            {
                throw new AriesException(ErrorCode.WrongFormatError);
            }

            var usedFields = new List<Field>();
            using (NpgsqlCommand cmd = connection.CreateCommand())
            {
                foreach (Field field in _allFieldList)
                {
                    object value;
                    if (field.ProcessDescription(description, out value))
                    {
                        usedFields.Add(field);
                        cmd.Parameters.Add(new NpgsqlParameter(":p" + field.DbName, field.DbType)
                            {
                                Value = value,
                                Direction = ParameterDirection.Input
                            });
                    }
                }

                // Added even when no field is present; the early return below then discards the
                // command without executing it.
                cmd.Parameters.Add(new NpgsqlParameter(":p" + _keyField, NpgsqlDbType.Integer)
                {
                    Value = keyValue,
                    Direction = ParameterDirection.Input
                });

                if (usedFields.Count == 0)
                {
                    return;
                }

                // For example, with key attribute and key column both id, the attributes id="7"
                // and Name="x" give UPDATE t SET Name = :pName WHERE id = :pid, with :pid bound to
                // 7.
                string setInfo = string.Join(",", usedFields.Select(x => x.DbName + " = :p" + x.DbName));
                cmd.CommandText = "UPDATE " + _tableName + " SET " + setInfo + " WHERE " + _keyField + " = :p" +
                                  _keyField;

                // A key that matches no row updates nothing and raises no error, since the
                // affected-row count is ignored.
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes the row whose key column equals keyValue; the affected-row count is ignored, so
        /// a missing row is not reported.
        /// </summary>
        public virtual void Delete(NpgsqlConnection connection, int keyValue)
        {
            using (NpgsqlCommand command = connection.CreateCommand())
            {
                command.Parameters.AddWithValue("p" + _keyField, NpgsqlDbType.Integer, keyValue);
                command.CommandText = "DELETE FROM " + _tableName + " WHERE " + _keyField + " = :p" + _keyField;
                command.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
