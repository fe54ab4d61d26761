/*
 * Copies replication branches by hand rather than through ConversionEntity; each exported branch
 * element is split across two target tables. Export reads the id, name, pass-target flag, two uids
 * and version from the Oracle table and writes one branch element per row under the EntityName
 * root. Import deletes the target branches, then for each branch element inserts the id, name and
 * flag into branches and, when a branch uid is present, the uid, owner uid and version into
 * info_branches.
 */
using System;
using System.Xml.Linq;
using Npgsql;
using NpgsqlTypes;
using Oracle.ManagedDataAccess.Client;
using VersionConverter.Tools;
using Logger = VersionConverter.Logger;

namespace VersionConverter.Converters.Replication.Branch
{
	public static class Branches
	{
		#region Поля

		private const string EntityName = "branchesList_branch";
		private const string HumanReadableName = "Филиалы репликации (филиал репликации)";
		private const string ConversionEntityName = "branch";

		#endregion

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
			var xw = context.GetXmlWriter(EntityName);
			xw.WriteStartDocument();
			xw.WriteStartElement(EntityName);

			// The export connection is Oracle; branch_id and version are read with GetInt32, while
			// the flag and both uids go through the nullable helpers.
			using (var command = new OracleCommand("select branch_id, name, is_pass_target, branch_uid, owner_uid, version\r\n  from RPB_BRANCHES", context.Connection))
			using (var reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					new XElement(ConversionEntityName,
						new XAttribute("branch_id", reader.GetInt32(0)),
						new XAttribute("name", reader.GetString(1)),
						new XAttribute("is_pass_target", reader.GetNullableValue(2)),
						new XAttribute("branch_uid", reader.GetNullableGuid(3)),
						new XAttribute("owner_uid", reader.GetNullableGuid(4)),
						new XAttribute("version", reader.GetInt32(5))).WriteTo(xw);
				}
			}
			xw.WriteEndElement();
			xw.WriteEndDocument();
			xw.Close();
		}

		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			using (var command = new NpgsqlCommand("delete from replication_branch.branches", context.Connection))
				command.ExecuteNonQuery();

			var reader = context.GetXmlReader(EntityName);
			// Both insert commands are created once with typed parameters and reused for every
			// element; only the parameter values change per row.
			using (var command = new NpgsqlCommand("insert into replication_branch.branches\r\n  (branch_id, name, is_pass_target)\r\nvalues\r\n  (:pId, :pName, :pIsPassTarget)", context.Connection))
			{
				var pId = command.Parameters.Add("pId", NpgsqlDbType.Integer);
				var pName = command.Parameters.Add("pName", NpgsqlDbType.Varchar);
				var pIsPassTarget = command.Parameters.Add("pIsPassTarget", NpgsqlDbType.Boolean);

				using (var cmdGuid = new NpgsqlCommand("insert into replication_branch.info_branches\r\n  (branch_id, branch_uid, owner_uid, version)\r\nvalues\r\n  (:pId, :pUid, :pOwnerUid, :pVersion)", context.Connection))
				{
					var pGuidId = cmdGuid.Parameters.Add("pId", NpgsqlDbType.Integer);
					var pGuidUid = cmdGuid.Parameters.Add("pUid", NpgsqlDbType.Uuid);
					var pGuidOwnerUid = cmdGuid.Parameters.Add("pOwnerUid", NpgsqlDbType.Uuid);
					var pGuidVersion = cmdGuid.Parameters.Add("pVersion", NpgsqlDbType.Integer);

					// Every node of the file is visited, but only elements named branch are
					// loaded; the EntityName root never matches.
					while (reader.Read())
						if (reader.Name.Equals(ConversionEntityName))
						{
							var el = XElement.Load(reader.ReadSubtree());
							pId.Value = el.GetInt("branch_id");
							pName.Value = el.GetString("name");
							var value = el.GetString("is_pass_target");
							// The flag becomes a boolean: "1" gives true, "0" or any other number
							// gives false, an empty string gives NULL; a non-numeric value makes
							// int.Parse throw.
							pIsPassTarget.Value = string.IsNullOrEmpty(value) ? DBNull.Value : (object)(int.Parse(value) == 1);
							command.ExecuteNonQuery();

							var guid = el.GetString("branch_uid");
							// The info row is written only when branch_uid is present; an empty
							// owner_uid becomes NULL.
							if (!string.IsNullOrEmpty(guid))
							{
								pGuidId.Value = el.GetInt("branch_id");
								// A malformed uid string makes the Guid constructor throw after
								// the branch row for that element was already inserted.
								pGuidUid.Value = new Guid(guid);
								var ownerUid = el.GetString("owner_uid");
								pGuidOwnerUid.Value = string.IsNullOrEmpty(ownerUid) ? DBNull.Value : (object)new Guid(ownerUid);
								pGuidVersion.Value = el.GetInt("version");
								cmdGuid.ExecuteNonQuery();
							}
						}
				}
			}
		}
	}
}
