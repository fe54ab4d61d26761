/*
 * Copies operator accounts from the Oracle source into PostgreSQL table operator.operators through
 * an XML entity, together with the next value of the Oracle sequence sq_opers. Export writes one
 * child per selected row, then a single sequence element, and saves them under operatorList.
 * Import clears the target, inserts only the children named like the rows, adds two built-in
 * operators, and then sets operator.operators_operator_id_seq from the sequence element. If that
 * element is absent, Import fails with WrongFormatError, but only after all inserts have run.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Opers
{
    using NpgsqlDbType = global::NpgsqlTypes.NpgsqlDbType;

    /// <summary>
    /// Операторы
    /// </summary>
    public static class Operators
    {
        /// <summary>
        /// Имя сущности, в которую входят все остальные подсущности
        /// </summary>
        private const string EntityName = "operatorList";

        /// <summary>
        /// Условное человекочитаемое имя сущности
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private const string HumanReadableName = "Операторы";

        /// <summary>
        /// Имя элемента, колторый служит в качестве контейнера для значения sequence
        /// </summary>
        private const string SeqValueElementName = "sequence";

        /// <summary>
        /// Имя сущности, которая будет подхвачена механизмом импорта и экспорта
        /// </summary>
        private const string ConversionEntityName = "operators";


        /// <summary>
        /// Таблица
        /// </summary>
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "operators",
            "opers",
            "operator.operators",
            new System.Collections.Generic.List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("operator_id", "OPERNO", NpgsqlDbType.Integer),
                new ConversionEntity.Field("operator_role_id", "PROFILENAME", NpgsqlDbType.Integer),
                new ConversionEntity.Field("name", "OPERNAME", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("password", "PWD", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("person_id", "PERSONID", NpgsqlDbType.Integer),
                new ConversionEntity.Field("is_active", "ISACTIVE", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("can_confirm_request", "CANCONFIRMREQUESTS", NpgsqlDbType.Boolean),
                new ConversionEntity.Field("is_ldap_user", "ISLDAPUSER", NpgsqlDbType.Boolean)
            });

        ///<summary>Экспорт справочника</summary>
        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // Root container: its children are the row elements followed by one sequence element,
            // and Import tells them apart only by element name.
            var operatorList = new XElement(EntityName);

            var connection = context.Connection;
            // Import keeps only children named "operators", so the row elements written here must
            // carry that name, which is the entity's first constructor argument.
            operatorList.Add(ConversionEntity.Select(connection, string.Empty));

            // The sequence element is appended after the rows, so it is the last child of
            // operatorList.
            var sequence = new XElement(SeqValueElementName);
            operatorList.Add(sequence);
            // Reading nextval advances sq_opers by one in the source database, and the value read
            // becomes the starting point for the PostgreSQL id sequence on import.
            using (var command = new OracleCommand("SELECT sq_opers.nextval FROM dual", connection))
            {
                object result = command.ExecuteScalar();
                sequence.Value = result.ToString();
            }

            // The saved name is the same EntityName that Import passes to LoadEntity, so the two
            // must stay equal.
            context.SaveEntity(EntityName, operatorList);
        }

        ///<summary>Импорт справочника</summary>
        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var connection = context.Connection;

            // Runs before every insert below, so both the loaded rows and the two built-in
            // operators go into the table as Clear leaves it.
            ConversionEntity.Clear(connection);

            // Materialised to a list because it is scanned twice, once for the rows and once for
            // the sequence element.
            List<XElement> operatorsList = context.LoadEntity(EntityName).Elements().ToList();
            // The name filter drops the sequence element, so only row elements reach Insert.
            ConversionEntity.Insert(
                connection,
                operatorsList.Where(x => x.Name == ConversionEntityName));

            // Two built-in operators get fixed negative ids and role -66 after the exported rows
            // are loaded, so those ids must not also appear in the export. Their passwords are
            // settings (VersionConverter.dll.config).
            InsertOperator(connection, -20, -66, "ИКС", Properties.Settings.Default.IksOperatorPassword);
            InsertOperator(connection, -21, -66, "АСЗП", Properties.Settings.Default.AszpOperatorPassword);

            // FirstOrDefault gives null when the export holds no sequence element; if there are
            // several, the first one wins.
            var sequence = operatorsList.FirstOrDefault(x => x.Name == SeqValueElementName);
            if (sequence == null)
            {
                // Thrown only after the loaded rows and both built-in operators have already been
                // inserted.
                throw new AriesException(ErrorCode.WrongFormatError);
            }

            // The value is passed on as the text that Export wrote, for example "151" if nextval
            // returned 151.
            PostgresDb.SetSequenceValue(
                connection,
                "operator.operators_operator_id_seq",
                sequence.Value);
        }

        /// <summary>
        /// Inserts one operator with only id, role, name and password set; the table's other
        /// columns get their defaults.
        /// </summary>
        private static void InsertOperator(NpgsqlConnection connection, int operatorId, int roleId,
            string name, string password)
        {
            const string sql =
                @"INSERT INTO operator.operators
  (operator_id, operator_role_id, name, password)
VALUES
  (:pOperatorId, :pOperatorRoleId, :pName, :pPassword);";

            using (var command = new NpgsqlCommand(sql, connection) { CommandType = CommandType.Text })
            {
                // Each parameter is given an explicit NpgsqlDbType, so its SQL type does not
                // depend on type inference from the CLR value.
                command.Parameters.AddWithValue("pOperatorId", NpgsqlDbType.Integer, operatorId);
                command.Parameters.AddWithValue("pOperatorRoleId", NpgsqlDbType.Integer, roleId);
                command.Parameters.AddWithValue("pName", NpgsqlDbType.Varchar, name);
                command.Parameters.AddWithValue("pPassword", NpgsqlDbType.Varchar, password);

                command.ExecuteNonQuery();
            }
        }
    }
}
