/*
 * Restores reports.rptforms from the saved XML. Import logs its start, clears the table, loads the
 * element stored under EntityName and inserts its children using the field list below.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using VersionConverter.Tools;

namespace VersionConverter.Converters.Reports
{
    /// <summary>
    /// The report forms that rpttasks.form_id refers to: their table and their import.
    /// </summary>
    public static partial class RptForms
    {
        /// <summary>
        /// form_data is declared Bytea, so each form travels as raw bytes beside its integer id and
        /// text name.
        /// </summary>
        private static readonly ConversionEntity ConversionEntity =
            new ConversionEntity(
                "rptforms",
                "rptforms",
                "reports.rptforms",
                new List<ConversionEntity.Field>
                    {
                        new ConversionEntity.Field("form_id", NpgsqlTypes.NpgsqlDbType.Integer),
                        new ConversionEntity.Field("form_name", NpgsqlTypes.NpgsqlDbType.Varchar),
                        new ConversionEntity.Field("form_data", NpgsqlTypes.NpgsqlDbType.Bytea),
                    });

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            ConversionEntity.Clear(context.Connection);
            var xl = context.LoadEntity(EntityName);
            ConversionEntity.Insert(context.Connection, xl.Elements());
        }
    }
}
