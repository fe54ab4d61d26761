/*
 * Writes one XML element to Oracle through named stored procedures for insert, update and delete.
 * Each Field maps one element attribute, or a custom reader delegate, to one procedure parameter
 * and its Oracle type. Insert and Update process every field, bind each value by name, then add an
 * Int32 key parameter read from the key attribute. Delete binds only a key passed in directly. A
 * missing or unconvertible attribute on the default path surfaces as AriesException with
 * WrongFormatError and a message in Comments.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter.Tools
{
    public class OracleDbProcedureAccessibleEntity
    {
        /// <summary>
        /// Describes one procedure parameter, its name and type, and how its value is taken from an
        /// element: from one named attribute, or through a caller-supplied delegate.
        /// </summary>
        public class Field
        {
            public delegate void ProcessDescriptionDelegate(XElement description,
                out object value);

            /// <summary>
            /// Name of the attribute read on the default path; empty when a delegate is supplied.
            /// </summary>
            private readonly string _descriptionName;

            private readonly System.Func<string, object> _parameterConverter;

            private readonly ProcessDescriptionDelegate _processDescription;

            public Field(string name,
                OracleDbType dbType)
                : this(name, name, dbType, null)
            {
            }

            public Field(string name,
                OracleDbType dbType,
                System.Func<string, object>? parameterConverter)
                : this(name, name, dbType, parameterConverter)
            {
            }

            public Field(string descriptionName,
                string dbName,
                OracleDbType dbType)
                : this(descriptionName, dbName, dbType, null)
            {
            }

            /// <summary>
            /// Default path: ProcessDescription reads the attribute named descriptionName and
            /// converts its text with parameterConverter. When parameterConverter is null, it uses
            /// DefaultConverter, which switches on dbType.
            /// </summary>
            public Field(string descriptionName,
                string dbName,
                OracleDbType dbType,
                System.Func<string, object>? parameterConverter)
            {
                _processDescription = DefaultProcessDescription;
                _parameterConverter = parameterConverter ?? DefaultConverter;
                _descriptionName = descriptionName;
                DbName = dbName;
                DbType = dbType;
            }

            public Field(ProcessDescriptionDelegate processDescription,
                string dbName,
                OracleDbType dbType)
                : this(processDescription, dbName, dbType, null)
            {
            }

            /// <summary>
            /// Delegate path: the delegate alone produces the value, so the converter runs only if
            /// something calls GetParameterValue.
            /// </summary>
            public Field(
                ProcessDescriptionDelegate processDescription,
                string dbName,
                OracleDbType dbType,
                System.Func<string, object>? parameterConverter)
            {
                _descriptionName = string.Empty;
                _processDescription = processDescription;
                _parameterConverter = parameterConverter ?? DefaultConverter;
                DbName = dbName;
                DbType = dbType;
            }

            public string DbName { get; }

            public OracleDbType DbType { get; }

            /// <summary>
            /// A missing attribute and a failed conversion both give WrongFormatError. The catch
            /// takes any exception from the converter and replaces it with one whose Comments names
            /// the attribute and its value.
            /// </summary>
            private void DefaultProcessDescription(XElement description, out object value)
            {
                var attribute = description.Attribute(_descriptionName);
                if (attribute == null)
                {
                    throw new AriesException(ErrorCode.WrongFormatError)
                    {
                        Comments = ErrorMessageHelper.MissingAttributeMessage(_descriptionName, description)
                    };
                }

                try
                {
                    value = GetParameterValue(attribute.Value);
                }
                catch
                {
                    throw new AriesException(ErrorCode.WrongFormatError)
                    {
                        Comments = ErrorMessageHelper.WrongAttributeValueMessage(attribute, description)
                    };
                }
            }

            /// <summary>
            /// Switches on DbType. Int32 is parsed with the current culture, Date and Single with
            /// the invariant culture. Blob becomes the UTF-8 bytes of the text, and any other type
            /// passes the string through. For example, "1.5" as Single gives 1.5f, and "abc" as
            /// Int32 throws, which DefaultProcessDescription turns into WrongFormatError.
            /// </summary>
            private object DefaultConverter(string value)
            {
                switch (DbType)
                {
                    case OracleDbType.Int32:
                        return int.Parse(value);

                    case OracleDbType.Date:
                        return System.DateTime.Parse(value, CultureInfo.InvariantCulture);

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

            public void ProcessDescription(XElement description, out object value)
            {
                _processDescription(description, out value);
            }
        }

        private readonly string _insertProcedureName;

        private readonly string _updateProcedureName;

        private readonly string _deleteProcedureName;

        /// <summary>
        /// Name of the procedure parameter that receives the key.
        /// </summary>
        private readonly string _keyField;

        /// <summary>
        /// Name of the element attribute that holds the key value.
        /// </summary>
        private readonly string _keyAttribute;

        private readonly IEnumerable<Field> _allFieldList;

        /// <summary>
        /// For derived types only; sets the procedure names and field list and leaves _keyField and
        /// _keyAttribute null.
        /// </summary>
        protected OracleDbProcedureAccessibleEntity(
            string insertProcedureName,
            string updateProcedureName,
            string deleteProcedureName,
            IEnumerable<Field> fieldMap)
        {
            _insertProcedureName = insertProcedureName;
            _updateProcedureName = updateProcedureName;
            _deleteProcedureName = deleteProcedureName;
            _allFieldList = fieldMap;
        }

        public OracleDbProcedureAccessibleEntity(
            string insertProcedureName,
            string updateProcedureName,
            string deleteProcedureName,
            string keyField,
            string keyAttribute,
            IEnumerable<Field> fieldMap) :
            this(insertProcedureName, updateProcedureName, deleteProcedureName, fieldMap)
        {
            _keyField = keyField;
            _keyAttribute = keyAttribute;
        }

        public virtual void Insert(
            OracleConnection connection,
            XElement description)
        {
            using var command = connection.CreateCommand();
            // Fields are processed in list order, so the first failing attribute stops the insert
            // before anything is sent to the database.
            foreach (var field in _allFieldList)
            {
                field.ProcessDescription(description, out var value);
                command.Parameters.Add(field.DbName, field.DbType, value, System.Data.ParameterDirection.Input);
            }

            // The key parameter is added after all fields, read as an int from the key attribute.
            command.Parameters.Add(_keyField, OracleDbType.Int32, XelementHelper.GetInt(description, _keyAttribute),
                System.Data.ParameterDirection.Input);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            // BindByName matches parameters to the procedure's argument names, so the order in
            // which fields and key were added does not matter.
            command.BindByName = true;
            command.CommandText = _insertProcedureName;
            command.ExecuteNonQuery();
        }

        public virtual void Update(
            OracleConnection connection,
            XElement description)
        {
            // Here the key is read before any field is processed, unlike Insert, where it is read
            // last.
            var keyValue = XelementHelper.GetInt(description, _keyAttribute);
            using var command = connection.CreateCommand();
            foreach (var field in _allFieldList)
            {
                field.ProcessDescription(description, out var value);
                command.Parameters.Add(field.DbName, field.DbType, value, System.Data.ParameterDirection.Input);
            }

            command.Parameters.Add(_keyField, OracleDbType.Int32, keyValue, System.Data.ParameterDirection.Input);
            command.CommandType = System.Data.CommandType.StoredProcedure;
            command.BindByName = true;
            command.CommandText = _updateProcedureName;
            command.ExecuteNonQuery();
        }

        /// <summary>
        /// Takes the key value directly rather than from an element, and binds it as the only
        /// parameter of the delete procedure.
        /// </summary>
        public virtual void Delete(OracleConnection connection, int keyValue)
        {
            var command = new OracleCommand(_deleteProcedureName, connection);
            {
                command.CommandType = System.Data.CommandType.StoredProcedure;
                command.BindByName = true;
                // The using block disposes the command after it runs, also when ExecuteNonQuery
                // throws.
                using (command)
                {
                    command.Parameters.Add(_keyField, OracleDbType.Int32, keyValue,
                        System.Data.ParameterDirection.Input);
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
