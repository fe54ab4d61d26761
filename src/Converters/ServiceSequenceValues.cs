/*
 * Carries the current values of a fixed set of sequences from the Oracle database to PostgreSQL.
 * Export reads each Oracle sequence named in Item1. It writes a sequence element holding the
 * PostgreSQL name from Item2 and that value. Import reads those elements back and sets each named
 * PostgreSQL sequence, so the Oracle names never reach the saved file.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters
{
    public static class ServiceSequenceValues
    {
        private const string EntityName = "serviceSequenceValuesList";
        private const string HumanReadableName = "Значения служебных последовательностей";

        /// <summary>
        /// Each pair holds the Oracle name first and the schema-qualified PostgreSQL name second.
        /// Export walks this list. Import only follows the elements found in the file.
        /// </summary>
        private static readonly List<Tuple<string, string>> OracleToPostgresSequenceNameList = new List<Tuple<string, string>>
        {
	        new Tuple<string, string>("sq_script_next_id", "script.sq_script_number"),

	        new Tuple<string, string>("gtableno", "staff.gtableno"),
	        new Tuple<string, string>("sq_cardacc_curvalue", "staff.sq_cardacc_curvalue"),
	        new Tuple<string, string>("sq_pass_num_car_pass", "staff.sq_pass_num_car_pass"),
	        new Tuple<string, string>("sq_pass_num_const", "staff.sq_pass_num_const"),
	        new Tuple<string, string>("sq_pass_num_mat_values_pass", "staff.sq_pass_num_mat_values_pass"),
	        new Tuple<string, string>("sq_pass_num_once", "staff.sq_pass_num_once"),
	        new Tuple<string, string>("sq_pass_num_temp", "staff.sq_pass_num_temp"),
        };

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var root = new XElement(EntityName);

            foreach (var pair in OracleToPostgresSequenceNameList) {
	            // One element is written per pair, in list order, with the PostgreSQL name as the
	            // name attribute.
	            root.Add(new XElement("sequence", 
		            new XAttribute("name", pair.Item2),
		            new XAttribute("value", OracleDb.GetSequenceValue(context.Connection, pair.Item1))));	            
            }
            
            context.SaveEntity(EntityName, root);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            var root = context.LoadEntity(EntityName);

            // Only children named sequence are read. If one lacks a name or value attribute,
            // .Value throws NullReferenceException. Nothing is cleared before values are set.
            foreach (var seq in root.Elements("sequence"))
            {
	            PostgresDb.SetSequenceValue(context.Connection, seq.Attribute("name").Value, seq.Attribute("value").Value);
            }
        }
    }
}
