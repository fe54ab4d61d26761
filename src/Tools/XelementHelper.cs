/*
 * Extension methods read typed values from XML attributes and turn missing or malformed ones into
 * WrongFormatError. The error carries a message built from the attribute and its element. A
 * separate check reports characters that XML cannot hold.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Linq;

namespace VersionConverter.Tools
{
	public static class XelementHelper
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Guid GetGuid(this XAttribute att)
		{
			if (!Guid.TryParse(att.Value, out Guid val))
			{
				throw new AriesException(ErrorCode.WrongFormatError) { Comments = ErrorMessageHelper.WrongAttributeValueMessage(att, att.Parent) };
			}

			return val;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static int GetInt(this XElement node, string attName)
		{
			var attribute = node.Attribute(attName);
			if (attribute == null)
			{
				throw new AriesException(ErrorCode.WrongFormatError) { Comments = ErrorMessageHelper.MissingAttributeMessage(attName, node) };
			}
			// int.TryParse rejects values outside the int range, so 3000000000 is reported as a
			// wrong value, not as a missing one.
			if (!int.TryParse(attribute.Value, out int val))
			{
				throw new AriesException(ErrorCode.WrongFormatError) { Comments = ErrorMessageHelper.WrongAttributeValueMessage(attribute, node) };
			}

			return val;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static string GetString(this XElement node, string attName)
		{
			var attribute = node.Attribute(attName);
			if (attribute == null)
			{
				throw new AriesException(ErrorCode.WrongFormatError) { Comments = ErrorMessageHelper.MissingAttributeMessage(attName, node) };
			}

			// Any present value is returned as is, including an empty one.
			return attribute.Value;
		}


		public static bool ContainsIllegalXmlChars(string str)
		{
			try 
			{  
				// VerifyXmlChars throws XmlException at the first character not allowed in XML,
				// and that is turned into true. A null string is not caught and throws
				// ArgumentNullException.
				XmlConvert.VerifyXmlChars(str);
				return false;
			}
			catch (XmlException) 
			{   
				return true; 
			}
		}
	}
}
