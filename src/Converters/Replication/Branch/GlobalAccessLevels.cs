/*
 * Copies global access levels by hand, splitting each one across two target tables. Export reads
 * the id, name, linked branch level id, uid and version from the Oracle table and streams one
 * level element per row into the EntityName document. Import deletes the target access levels,
 * then inserts each level element's id, name and linked id into global_access_levels and, when it
 * has a uid, the uid and version into info_global_access_levels under the same id.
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
	public static class GlobalAccessLevels
	{
		#region Поля

		private const string EntityName = "globalAccessLevelsList_branch";
		private const string HumanReadableName = "Глобальные уровни доступа (филиал репликации)";
		private const string ConversionEntityName = "level";

		#endregion

		public static void Export(IEntityExportContext context)
		{
			context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);
			var xw = context.GetXmlWriter(EntityName);
			xw.WriteStartDocument();
			xw.WriteStartElement(EntityName);

			// The id and version are read as non-nullable integers; the linked id and uid go
			// through the nullable helpers.
			using (var command = new OracleCommand("select global_access_level_id,\r\n       name,\r\n       linked_branch_access_level_id,\r\n       global_access_level_uid,\r\n       version\r\n  from RPB_GLOBAL_ACCESS_LEVELS", context.Connection))
			using (var reader = command.ExecuteReader())
			{
				while (reader.Read())
				{
					new XElement(ConversionEntityName,
						new XAttribute("global_access_level_id", reader.GetInt32(0)),
						new XAttribute("name", reader.GetString(1)),
						new XAttribute("linked_branch_access_level_id", reader.GetNullableValue(2)),
						new XAttribute("global_access_level_uid", reader.GetNullableGuid(3)),
						new XAttribute("version", reader.GetInt32(4))).WriteTo(xw);
				}
			}
			xw.WriteEndElement();
			xw.WriteEndDocument();
			xw.Close();
		}

		public static void Import(IEntityImportContext context)
		{
			context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

			// All existing access levels are deleted before any insert, so the import replaces
			// rather than merges.
			using (var command = new NpgsqlCommand("delete from replication_branch.global_access_levels", context.Connection))
				command.ExecuteNonQuery();

			using (var command = new NpgsqlCommand("insert into replication_branch.global_access_levels\r\n  (global_access_level_id, name, linked_branch_access_level_id)\r\nvalues\r\n  (:pId, :pName, :pLinkedId)", context.Connection))
			{
				var pId = command.Parameters.Add("pId", NpgsqlDbType.Integer);
				var pName = command.Parameters.Add("pName", NpgsqlDbType.Varchar);
				var pLinkedId = command.Parameters.Add("pLinkedId", NpgsqlDbType.Integer);

				using (var cmdGuid = new NpgsqlCommand("insert into replication_branch.info_global_access_levels\r\n  (global_access_level_id, global_access_level_uid, version)\r\nvalues\r\n  (:pId, :pUid, :pVersion)", context.Connection))
				{
					var pGuidId = cmdGuid.Parameters.Add("pId", NpgsqlDbType.Integer);
					var pGuidUid = cmdGuid.Parameters.Add("pUid", NpgsqlDbType.Uuid);
					var pGuidVersion = cmdGuid.Parameters.Add("pVersion", NpgsqlDbType.Integer);
					// The file is opened only once both insert commands and their parameters
					// exist; the commands are reused for every level element.
					var reader = context.GetXmlReader(EntityName);
					while (reader.Read())
						if (reader.Name.Equals(ConversionEntityName))
						{
							var el = XElement.Load(reader.ReadSubtree());
							pId.Value = el.GetInt("global_access_level_id");
							pName.Value = el.GetString("name");
							var linkedBranchAccessLevelId = el.GetString("linked_branch_access_level_id");
							// An empty linked id stores NULL; otherwise "7" becomes 7, and a
							// non-numeric value makes int.Parse throw.
							pLinkedId.Value = string.IsNullOrEmpty(linkedBranchAccessLevelId) ? DBNull.Value : (object)int.Parse(linkedBranchAccessLevelId);
							command.ExecuteNonQuery();

							var guid = el.GetString("global_access_level_uid");
							// Levels without a uid get only the main row; with one, the info row
							// reuses the same id so the two rows stay linked.
							if (!string.IsNullOrEmpty(guid))
							{
								pGuidId.Value = el.GetInt("global_access_level_id");
								pGuidUid.Value = new Guid(guid);
								pGuidVersion.Value = el.GetInt("version");
								cmdGuid.ExecuteNonQuery();
							}
						}
				}
			}
		}
	}
}
