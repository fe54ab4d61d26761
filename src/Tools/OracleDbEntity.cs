/*
 * Writes records described by XML elements into an Oracle table. Each Field supplies one column
 * value, either by reading a named attribute and converting its text by OracleDbType, or through a
 * custom delegate that can derive the value from the whole element. Insert, Update and Delete
 * build parameterized SQL and name each parameter "p" plus the column name. Insert returns the
 * generated key through a RETURNING clause, and Update finds its row by the integer in the key
 * attribute. Fields that yield no value are left out of the statement.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;

namespace VersionConverter.Tools
{
    public class OracleDbEntity
    {
        /// <summary>
        /// One column of the target table, with the rule for getting its value out of an XML
        /// element.
        /// </summary>
        public class Field
        {
            /// <summary>
            /// Attribute-driven field. A null converter selects the type-driven DefaultConverter.
            /// </summary>
            public Field(string descriptionName, string dbName, OracleDbType dbType, Func<string, object> parameterConverter)
            {
                _processDescription = DefaultProcessDescription;
                _parameterConverter = parameterConverter ?? DefaultConverter;

                DbName = dbName;
                DbType = dbType;
                _descriptionName = descriptionName;
            }

            /// <summary>
            /// Custom field whose delegate decides both whether the column is written and what
            /// value it gets. The attribute name stays empty because the default attribute lookup
            /// is not used.
            /// </summary>
            public Field(ProcessDescriptionDelegate processDescription, string dbName, OracleDbType dbType)
            {
                _descriptionName = string.Empty;
                _processDescription = processDescription;
                _parameterConverter = DefaultConverter;

                DbName = dbName;
                DbType = dbType;


            }

            public string DbName { get; }
            public OracleDbType DbType { get; }

            private readonly Func<string, object> _parameterConverter;
            private readonly ProcessDescriptionDelegate _processDescription;
            private readonly string _descriptionName;

            /// <summary>
            /// Returning false leaves the column out of the statement. Returning true includes it
            /// with value.
            /// </summary>
            public delegate bool ProcessDescriptionDelegate(XElement description, out object value);

            /// <summary>
            /// A missing attribute returns false, so the column is skipped. Any exception from the
            /// converter is replaced by AriesException with a message built from the attribute and
            /// its element.
            /// </summary>
            private bool DefaultProcessDescription(XElement description, out object value)
            {
                var attribute = description.Attribute(_descriptionName);
                if (attribute == null)
                {
                    value = null;
                    return false;
                }

                try
                {
                    value = GetParameterValue(attribute.Value);
                }
                catch
                {
                    throw new AriesException(ErrorCode.WrongFormatError) { Comments = ErrorMessageHelper.WrongAttributeValueMessage(attribute, description) };
                }

                return true;
            }

            /// <summary>
            /// Int32 uses int.Parse with the current culture. Date and Single use the invariant
            /// culture, so "1.5e3" gives 1500 for Single. Blob stores the UTF-8 bytes of the text,
            /// not decoded Base64. Empty text throws for Int32, Date and Single.
            /// </summary>
            private object DefaultConverter(string value)
            {
                switch (DbType)
                {
                    case OracleDbType.Int32:
                        return int.Parse(value);
                    case OracleDbType.Date:
                        // This uses the invariant culture, like Single.
                        return DateTime.Parse(value, CultureInfo.InvariantCulture);
                    case OracleDbType.Single:
                        return float.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
                    case OracleDbType.Blob:
                        return Encoding.UTF8.GetBytes(value);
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
        }

        /// <summary>
        /// Sets the key column and key attribute that Insert, Update and Delete depend on.
        /// </summary>
        public OracleDbEntity(string tableName, string keyField, string keyAttribute, IEnumerable<Field> fieldMap)
            : this(tableName, fieldMap)
        {
            _keyField = keyField;
            _keyAttribute = keyAttribute;
        }

        /// <summary>
        /// Leaves the key column and key attribute null.
        /// </summary>
        protected OracleDbEntity(string tableName, IEnumerable<Field> fieldMap)
        {
            _tableName = tableName;
            _allFieldList = fieldMap;
        }

        private readonly string _tableName;
        private readonly string _keyField;
        private readonly string _keyAttribute;

        /// <summary>
        /// Enumerated again on every Insert and Update, in the order given.
        /// </summary>
        private readonly IEnumerable<Field> _allFieldList;

        /// <summary>
        /// Inserts one row built from the element and returns the key the database generated, or -1
        /// when no field gave a value.
        /// </summary>
        public virtual int Insert(OracleConnection connection, XElement description)
        {
            var parameterList = new List<Field>();

            using (var command = connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                // Parameters bind to the :p placeholders by name rather than by position.
                command.BindByName = true;

                foreach (var field in _allFieldList)
                {
                    object value;
                    if (!field.ProcessDescription(description, out value)) continue;
                    parameterList.Add(field);
                    command.Parameters.Add(("p" + field.DbName), field.DbType, value, ParameterDirection.Input);
                }

                // The key comes back through this output parameter, filled by the RETURNING
                // clause.
                var keyFieldParameter = command.Parameters.Add(("p" + _keyField), OracleDbType.Int32, ParameterDirection.Output);

                // No statement runs when nothing is to be written, and -1 signals that.
                if (parameterList.Count == 0) return -1;

                var insertFields = string.Join(",", parameterList.Select(x => x.DbName ?? ""));
                var insertParameters = string.Join(",", parameterList.Select(x => ":p" + x.DbName));
                // string.Format receives the finished text as its format string, so a brace in a
                // table or column name would throw FormatException. For fields NAME and CODE with
                // key ID this gives "INSERT INTO T (NAME,CODE) VALUES (:pNAME,:pCODE) returning ID
                // into :pID".
                command.CommandText = string.Format("INSERT INTO " + _tableName + " (" + insertFields + ") VALUES (" + insertParameters + ") returning " + _keyField + " into :p" + _keyField);
                command.ExecuteNonQuery();
                // The output value is cast to OracleDecimal. ToInt32 throws if the key does not
                // fit in an int.
                return ((OracleDecimal)keyFieldParameter.Value).ToInt32();
            }
        }

        /// <summary>
        /// Updates the row whose key equals the integer in the key attribute, setting only the
        /// columns whose fields yield a value.
        /// </summary>
        public virtual void Update(OracleConnection connection, XElement description)
        {
            // first try to find Id attribute in description
            var idAttribute = description.Attribute(_keyAttribute);

            // A missing or non-integer key attribute is rejected before the database is touched.
            if (idAttribute == null)
                throw new AriesException(ErrorCode.WrongFormatError);

            int id;

            if (!int.TryParse(idAttribute.Value, out id))
                throw new AriesException(ErrorCode.WrongFormatError);

            var parameterList = new List<Field>();

            using (var command = connection.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.BindByName = true;

                foreach (var field in _allFieldList)
                {
                    object value;
                    if (!field.ProcessDescription(description, out value)) continue;
                    parameterList.Add(field);
                    command.Parameters.Add(("p" + field.DbName), field.DbType, value, ParameterDirection.Input);
                }

                command.Parameters.Add(("p" + _keyField), OracleDbType.Int32, id, ParameterDirection.Input);

                // With no columns to set, the method returns without running any statement.
                if (parameterList.Count == 0) return;

                // For fields NAME and CODE this gives "NAME = :pNAME,CODE = :pCODE".
                var updateFields = string.Join(",", parameterList.Select(x => x.DbName + " = :p" + x.DbName));
                command.CommandText = "UPDATE " + _tableName + " SET " + updateFields + " WHERE " + _keyField + " = :p" + _keyField;
                command.ExecuteNonQuery();
            }

        }

        /// <summary>
        /// Deletes the row with the given key. Only one parameter is bound, so name binding is not
        /// needed.
        /// </summary>
        public virtual void Delete(OracleConnection connection, int keyValue)
        {
            using (var command = connection.CreateCommand())
            {
                command.Parameters.Add(("p" + _keyField), OracleDbType.Int32, keyValue, ParameterDirection.Input);
                command.CommandText = "DELETE FROM " + _tableName + " WHERE " + _keyField + " = :p" + _keyField;
                command.ExecuteNonQuery();
            }
        }
    }
}
