/*
 * Builds Russian-language error texts for XML validation that name elements and attributes by
 * local name, without namespace. The entity classes store these texts in AriesException.Comments.
 */
using System.Xml.Linq;

namespace VersionConverter.Tools


{
    public static class ErrorMessageHelper
    {
        private const int MaxAttributeLength = 8192;

        public static string MissingNodeMessage(string missingNodeName, XElement parentNode)
        {
            return "Для узла " + parentNode.Name.LocalName + " не задан обязательный дочерний узел " + missingNodeName;
        }

        public static string MissingAttributeMessage(string missingAttributeName, XElement parentNode)
        {
            return "В узле " + parentNode.Name.LocalName + " не задан обязательный атрибут " + missingAttributeName;
        }

        public static string WrongAttributeValueMessage(XAttribute attribute, XElement parentNode)
        {
            // Caps the quoted value at 8192 characters, so a 10000-character attribute is shown by
            // its first 8192 only.
            string value = attribute.Value.Length > MaxAttributeLength
                ? attribute.Value.Substring(0, MaxAttributeLength)
                : attribute.Value;
            return "Неверное значение атрибута " + attribute.Name.LocalName + " в узле " + parentNode.Name.LocalName +
                   " (текущее значение: " + value + ")";
        }
    }
}
