/*
 * Copies holiday rows between databases as a single "holidayList" XML element. Export places the
 * rows returned by the shared entity's Select under that root and saves it. Import clears
 * staff.holidays, then inserts every child element of the loaded root. Unlike the card converter,
 * it writes and restores no sequence value.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using NpgsqlTypes;
using VersionConverter.Tools;

namespace VersionConverter.Converters.OrgAndStaff
{
    public static class Holidays
    {
        private static readonly ConversionEntity ConversionEntity = new ConversionEntity(
            "holidays", "holidays", "staff.holidays",
            new List<ConversionEntity.Field>
            {
                new ConversionEntity.Field("holidaytype", NpgsqlDbType.Smallint),
                new ConversionEntity.Field("hdate", NpgsqlDbType.Timestamp),
                new ConversionEntity.Field("name", NpgsqlDbType.Varchar),
                new ConversionEntity.Field("n_no", NpgsqlDbType.Integer),
            });

        private const string HumanReadableName = "Праздничные дни";

        public static void Export(IEntityExportContext context)
        {
            context.LogStartOperation("Экспорт: Праздничные дни", Logger.OperationProgressType.Undefined);
            XElement xEntities = new XElement("holidayList");
            // Select returns the row elements themselves, which are added directly under the root
            // with no wrapper.
            xEntities.Add(ConversionEntity.Select(context.Connection, ""));

            context.SaveEntity("holidayList", xEntities);
        }

        public static void Import(IEntityImportContext context)
        {
            context.LogStartOperation("Импорт: Праздничные дни", Logger.OperationProgressType.Undefined);
            ConversionEntity.Clear(context.Connection);
            XElement xEntities = context.LoadEntity("holidayList");
            // Each direct child of holidayList becomes one inserted row; an empty list inserts
            // nothing after the clear.
            ConversionEntity.Insert(context.Connection, xEntities.Elements());
        }
    }
}
