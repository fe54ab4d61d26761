/*
 * Exports report forms by logging the start, wrapping data selected through the context's
 * connection in an XML root element, and saving it.
 */
using System.Xml.Linq;

namespace VersionConverter.Converters.Reports
{
    public static partial class RptForms
    {
        #region Fields

        private const string EntityName = "rptFormList";
        private const string HumanReadableName = "Формы отчётов";

        #endregion

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: " + HumanReadableName, Logger.OperationProgressType.Undefined);

            // The same EntityName is used as the root element's name and as the key for
            // SaveEntity.
            XElement root = new XElement(EntityName);

            root.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity(EntityName, root);
        }
    }
}
