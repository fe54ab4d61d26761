/*
 * Maps an entity type name to an XML file in one shared result folder and reads or writes that
 * file either as a whole tree or as a stream. SetFolder must run first, because every path is
 * built from the stored folder.
 */
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace VersionConverter
{
    public static class DataKeeper
    {
        private const string FilePostfix = ".xml";
        private static string _folderName;

        public static void SetFolder(string resultFolder)
        {
            _folderName = resultFolder;
        }

        /// <summary>
        /// Overwrites any existing file. For type "Cards" the path is the folder plus "Cards.xml".
        /// </summary>
        public static void SaveEntity(string type, XElement info)
        {
            var doc = new XDocument(info);
            doc.Save(Path.Combine(_folderName, type + FilePostfix));
        }

        public static XmlReader GetXmlReader(string type)
        {
            return new XmlTextReader(Path.Combine(_folderName, type + FilePostfix))
            {
                DtdProcessing = DtdProcessing.Prohibit,
                XmlResolver = null
            };
        }

        public static XmlWriter GetXmlWriter(string type)
        {
            return new XmlTextWriter(Path.Combine(_folderName, type + FilePostfix), Encoding.UTF8);
        }

        /// <summary>
        /// A missing file yields an empty element named after the type.
        /// </summary>
        public static XElement LoadEntity(string type)
        {
            var fileName = Path.Combine(_folderName, type + FilePostfix);
            return File.Exists(fileName) ? XDocument.Load(fileName).Root : new XElement(type);
        }
    }
}
