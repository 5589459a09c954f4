/*
 * Fills in the register and raw-data fields of a pre-parser transaction from the ProtoTransaction
 * it was built from. SetRegister searches the base parser's repository registers by number at the
 * transaction's location, and creates a register when none is found. SetRawData builds an XML
 * snapshot of the transaction's header fields, its actions and its flags, then stores it as a
 * trimmed string. XmlTools supplies the XmlSerializer-based string conversion that SetRawData uses
 * for each action.
 */
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
	/// <summary>
	///   A default implementation of <see cref="IPropertySetter" />.
	/// </summary>
	internal class PropertySetter : IPropertySetter
	{
		/// <summary>
		/// Static, so every new PropertySetter reassigns the one logger shared by all instances.
		/// </summary>
		private static ILogging _logger;
		private PositouchPreParser _baseParser;

		public PropertySetter(PositouchPreParser baseParser)
		{
			_logger = MainLogger.GetLogger;
			_baseParser = baseParser;
		}

		public void SetRegister(IPreParserObject transaction, ProtoTransaction protoTransaction)
		{
			var registerId = protoTransaction.RegisterId;
			var newRegister = SearchEngine.SearchRegister(_baseParser.ParserType, _baseParser.Repository.Registers.Values, registerId,
				SearchBy.NUMBER, transaction.Location);

			if (newRegister == null)
			{
			  // No register matched, so a new one is made with the proto's register id and bound
			  // to controller 1 of the location; this method only assigns it to the transaction
			  // and does not add it to the repository.
			  var controller = transaction.Location.GetController(1);
			  newRegister = new Register {Number = registerId, Controller = controller};
			}

			transaction.Register = newRegister;
		}

		public void SetRawData(IPreParserObject transaction, ProtoTransaction protoTransaction)
		{
			var dataXml = new XElement("PosItouchStream");
			dataXml.Add(new XElement("RegisterID", protoTransaction.RegisterId));
			dataXml.Add(new XElement("TransactionID", protoTransaction.Id));
			dataXml.Add(new XElement("EmployeeID", protoTransaction.EmployeeId));
			dataXml.Add(new XElement("Timestamp", protoTransaction.StartTime));
            
			var mainJouranalEntries = new XElement("MainJournalEntry");
			foreach (var action in protoTransaction.Actions)
			{
				// The action's serialized XML is passed as a string, so LINQ to XML stores it as
				// escaped text content of the Entry element, not as nested child elements.
				mainJouranalEntries.Add(new XElement("Entry",
					new XAttribute("transid", action.CheckNumber),
					new XAttribute("time", action.Timestamp),
					new XAttribute("utc", action.Utc),
                    action.ToXmlString()));
			}
			dataXml.Add(mainJouranalEntries);			

			dataXml.Add(new XElement("IsRefund", protoTransaction.IsRefund));
			dataXml.Add(new XElement("IsWeird", protoTransaction.IsWeird));

			// XElement.ToString writes indented XML, so RawData is multi-line.
			transaction.RawData = dataXml.ToString().Trim();
		}
	}

	public static class XmlTools
	{
		/// <summary>
		/// The serializer is built for the compile-time type T, so an action held in a base-typed
		/// variable is serialized as that base type.
		/// </summary>
		public static string ToXmlString<T>(this T input)
		{
			using (var writer = new StringWriter())
			{
				ToXml(input, writer);
				return writer.ToString();
			}
		}

		private static void ToXml<T>(this T objectToSerialize, StringWriter writer)
		{
			// A new XmlSerializer is created on every call, once for each action serialized.
			var xmlSerializer = new XmlSerializer(typeof(T));
			xmlSerializer.Serialize(writer, objectToSerialize);
		}
	}

}
