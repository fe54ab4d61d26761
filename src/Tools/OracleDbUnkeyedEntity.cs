/*
 * Writes rows of one Oracle table with SQL text built at run time from XML elements; each Field
 * maps one attribute to one column. Key fields must be present on the element and identify rows in
 * WHERE clauses. Other fields are written only when their attribute is present, except in the
 * array Insert, which reads every attribute of every element. Values are bound by name as ":p"
 * plus the column name, after each field's converter has turned the attribute text into a typed
 * value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Oracle.ManagedDataAccess.Client;

namespace VersionConverter.Tools
{
    public class OracleDbUnkeyedEntity
    {
        /// <summary>
        /// Maps one attribute to one column and turns the attribute text into the value bound for
        /// that column.
        /// </summary>
        public class Field
        {
            private readonly Func<string, object> _parameterConverter;

            public Field(string name,
                OracleDbType dbType)
                : this(name, name, dbType, null)
            {
            }

            public Field(string name,
                OracleDbType dbType,
                Func<string, object>? parameterConverter)
                : this(name, name, dbType, parameterConverter)
            {
            }

            public Field(string descriptionName,
                string dbName,
                OracleDbType dbType)
                : this(descriptionName, dbName, dbType, null)
            {
            }

            public Field(
                string descriptionName,
                string dbName,
                OracleDbType dbType,
                Func<string, object>? parameterConverter)
            {
                _parameterConverter = parameterConverter ?? DefaultConverter;
                DescriptionName = descriptionName;
                DbName = dbName;
                DbType = dbType;
            }

            public string DescriptionName { get; }

            public string DbName { get; }

            public OracleDbType DbType { get; }

            /// <summary>
            /// Empty text becomes DBNull for every type except Varchar2, where "" is passed as is.
            /// Int32 parses with the current culture, Date and Single with the invariant one, and a
            /// parse failure throws WrongFormatError with no Comments. Other types, Blob included,
            /// get the raw string. For Int32: "" gives DBNull, "12" gives 12, and "x" throws.
            /// </summary>
            private object DefaultConverter(string value)
            {
                if (DbType != OracleDbType.Varchar2 && string.IsNullOrEmpty(value))
                {
                    return DBNull.Value;
                }

                switch (DbType)
                {
                    case OracleDbType.Int32:
                    {
                        if (!int.TryParse(value, out var parsed))
                        {
                            throw new AriesException(ErrorCode.WrongFormatError);
                        }

                        return parsed;
                    }

                    case OracleDbType.Date:
                    {
                        // Parsed with the invariant culture, so the same date text reads the
                        // same on machines with other regional settings.
                        if (!DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
                        {
                            throw new AriesException(ErrorCode.WrongFormatError);
                        }

                        return parsed;
                    }

                    case OracleDbType.Single:
                    {
                        if (!float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var parsed))
                        {
                            throw new AriesException(ErrorCode.WrongFormatError);
                        }

                        return parsed;
                    }

                    default:
                        return value;
                }
            }

            public object GetParameterValue(string value)
            {
                return _parameterConverter(value);
            }
        }

        private readonly string _tableName;
        /// <summary>
        /// Non-key fields; in the single-element methods, each is written only when its attribute
        /// is present.
        /// </summary>
        private readonly Dictionary<string, Field> _fieldMap;
        /// <summary>
        /// Key fields; required on each element and used to build WHERE clauses.
        /// </summary>
        private readonly Dictionary<string, Field> _keyFieldMap;

        public OracleDbUnkeyedEntity(string tableName,
            IEnumerable<Field> keyFields,
            IEnumerable<Field> fields)
        {
            _tableName = tableName;
            // Keyed by DescriptionName, so two fields with the same attribute name make
            // ToDictionary throw ArgumentException.
            _fieldMap = fields.ToDictionary(x => x.DescriptionName);
            _keyFieldMap = keyFields.ToDictionary(x => x.DescriptionName);
        }

        public void Insert(OracleConnection connection,
            XElement description)
        {
            var columns = new List<Field>();
            using var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            command.BindByName = true;
            // Every key attribute is required; a missing one throws WrongFormatError before any
            // SQL runs.
            foreach (var field in _keyFieldMap.Values)
            {
                var attribute = description.Attribute(field.DescriptionName);
                if (attribute == null)
                {
                    throw new AriesException(ErrorCode.WrongFormatError);
                }

                columns.Add(field);
                // Values are converted as parameters are added, so a bad value throws before the
                // statement text is built.
                command.Parameters.Add("p" + field.DbName, field.DbType, field.GetParameterValue(attribute.Value),
                    System.Data.ParameterDirection.Input);
            }

            foreach (var field in _fieldMap.Values)
            {
                var attribute = description.Attribute(field.DescriptionName);
                if (attribute == null)
                {
                    // A missing non-key attribute leaves that column out of the INSERT, so the
                    // column gets the table's default or NULL.
                    continue;
                }

                columns.Add(field);
                command.Parameters.Add("p" + field.DbName, field.DbType, field.GetParameterValue(attribute.Value),
                    System.Data.ParameterDirection.Input);
            }

            // Only reachable with no key fields and no attribute present; in that case nothing is
            // inserted.
            if (columns.Count == 0)
            {
                return;
            }

            // With table T, key Id and attribute Name present, the text becomes "INSERT INTO T
            // (Id,Name) VALUES (:pId,:pName)". The "p" prefix matches the parameter names added
            // above.
            var columnNames = string.Join(",", columns.Select(x => x.DbName));
            var columnValues = string.Join(",", columns.Select(x => ":p" + x.DbName));
            command.CommandText = $"INSERT INTO {_tableName} ({columnNames}) VALUES ({columnValues})";
            command.ExecuteNonQuery();
            // After the insert, Blob parameters have their value cleared, and every parameter is
            // disposed.
            foreach (OracleParameter parameter in command.Parameters)
            {
                if (parameter.OracleDbType == OracleDbType.Blob)
                {
                    parameter.Value = null;
                }

                parameter.Dispose();
            }
        }

        /// <summary>
        /// Inserts all elements in one call using Oracle array binding. One statement lists every
        /// key and non-key column, and each parameter is bound to an array holding that column's
        /// value for each row.
        /// </summary>
        public void Insert(OracleConnection connection,
            XElement[] description)
        {
            var columns = new List<Field>();
            using var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            command.BindByName = true;
            columns.AddRange(_keyFieldMap.Values);
            columns.AddRange(_fieldMap.Values);
            var columnCount = columns.Count;
            var columnNames = string.Join(",", columns.Select(x => x.DbName));
            var columnValues = string.Join(",", columns.Select(x => ":p" + x.DbName));
            command.CommandText = $"INSERT INTO {_tableName} ({columnNames}) VALUES ({columnValues})";
            var rowCount = description.Length;
            // One object array per column, indexed by row. With 3 elements and 2 columns,
            // boundArrays[1][2] holds the second column's value for the third element.
            var boundArrays = new Array[columnCount];
            for (var j = 0; j < columnCount; j++)
            {
                boundArrays[j] = new object[rowCount];
            }

            for (var i = 0; i < rowCount; i++)
            {
                var element = description.ElementAt(i);
                for (var j = 0; j < columnCount; j++)
                {
                    var field = columns[j];
                    // The attribute is dereferenced without a null check, so every element must
                    // carry every key and non-key attribute; this variant has no optional columns.
                    boundArrays[j].SetValue(
                        field.GetParameterValue(element.Attribute(field.DescriptionName)!.Value), i);
                }
            }

            // ArrayBindCount gives the number of rows in each array, so a single ExecuteNonQuery
            // applies the insert for all of them.
            command.ArrayBindCount = rowCount;
            command.BindByName = true;
            for (var j = 0; j < columnCount; j++)
            {
                var field = columns[j];
                command.Parameters.Add("p" + field.DbName, field.DbType, boundArrays[j],
                    System.Data.ParameterDirection.Input);
            }

            command.ExecuteNonQuery();
            foreach (OracleParameter parameter in command.Parameters)
            {
                if (parameter.OracleDbType == OracleDbType.Blob)
                {
                    parameter.Value = null;
                }


                parameter.Dispose();
            }
        }

        public void Update(OracleConnection connection,
            XElement description)
        {
            var columns = new List<Field>();
            using var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            command.BindByName = true;
            // Key attributes are required and bound for the WHERE clause, but they never appear in
            // SET.
            foreach (var field in _keyFieldMap.Values)
            {
                var attribute = description.Attribute(field.DescriptionName);
                if (attribute == null)
                {
                    throw new AriesException(ErrorCode.WrongFormatError);
                }

                command.Parameters.Add("p" + field.DbName, field.DbType, field.GetParameterValue(attribute.Value),
                    System.Data.ParameterDirection.Input);
            }

            foreach (var field in _fieldMap.Values)
            {
                var attribute = description.Attribute(field.DescriptionName);
                if (attribute == null)
                {
                    continue;
                }

                columns.Add(field);
                command.Parameters.Add("p" + field.DbName, field.DbType, field.GetParameterValue(attribute.Value),
                    System.Data.ParameterDirection.Input);
            }

            // When no non-key attribute is present there is nothing to set, so no statement runs.
            if (columns.Count == 0)
            {
                return;
            }

            // With keys A and B this builds "A = :pA and B = :pB". With no key fields there is no
            // WHERE and every row is updated.
            var key = string.Join(" and ", _keyFieldMap.Values.Select(x => x.DbName + " = :p" + x.DbName));
            // With Name and Age present, this gives "Name = :pName,Age = :pAge".
            var value = string.Join(",", columns.Select(x => x.DbName + " = :p" + x.DbName));
            command.CommandText = "UPDATE " + _tableName + " SET " + value + (key.Length > 0 ? " WHERE " + key : "");
            command.ExecuteNonQuery();
        }

        public void Delete(OracleConnection connection,
            XElement description)
        {
            using var command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.Text;
            command.BindByName = true;
            // Every key attribute is required; non-key attributes are ignored here.
            foreach (var field in _keyFieldMap.Values)
            {
                var attribute = description.Attribute(field.DescriptionName);
                if (attribute == null)
                {
                    throw new AriesException(ErrorCode.WrongFormatError);
                }

                command.Parameters.Add("p" + field.DbName, field.DbType, field.GetParameterValue(attribute.Value),
                    System.Data.ParameterDirection.Input);
            }

            var key = string.Join(" and ", _keyFieldMap.Values.Select(x => x.DbName + " = :p" + x.DbName));
            // With no key fields, the WHERE clause is left out and every row of the table is
            // deleted.
            command.CommandText = "DELETE FROM " + _tableName + (key.Length > 0 ? " WHERE " + key : "") + " ";
            command.ExecuteNonQuery();
        }
    }
}
