/*
 * Sorts the children of a message's root by which child they carry (item, attendance, employee or
 * device) and turns each non-empty group into one parser object. Item records are split further by
 * the Header description of their first child into sale, no-sale, punch and cash-operation groups.
 * Each group is copied under a new "B" element and passed to one of four sub-parsers, which the
 * constructor builds with the caller's XmlHelper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Enums;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.Utils;
using PrisaZa.BriteFen.Objects.Messages;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Transactions;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Panasonic7900.SubParsers {
	internal class SubPreParser : ISubPreParser {
		private IXmlHelper xmlHelper;
		private IBasicPreParser transactionPreParser;
		private IBasicPreParser timeClockPreParser;
		private IBasicPreParser dataPreParser;
		private IBasicPreParser cashOperationPreParser;

		public SubPreParser(IXmlHelper helper)
		{
			xmlHelper = helper;
			this.transactionPreParser = new TransactionPreParser(helper);
			this.timeClockPreParser = new TimeClockPreParser(helper);
			this.dataPreParser = new DataPreParser(helper);
			this.cashOperationPreParser = new CashOperationPreParser(helper);
		}

		public IList<IParserObject> Parse(Message message, XElement xElement, Location location)
		{
			IList<IParserObject> preParserObjects = null;

			try
			{
				preParserObjects = SelectBasicPreParser(message, xElement, location);
			}
			catch
			{
				// Any exception from grouping or sub-parsing is reported as null instead of
				// thrown, for example a first child that is text and cannot be reparsed. The
				// caller treats null as no output.
				return null;
			}

			return preParserObjects;
		}

		private IList<IParserObject> SelectBasicPreParser(Message message, XElement xElement, Location location)
		{
			IList<IParserObject> preParserObject = new List<IParserObject>();

			// Only the direct children of each root child are tested. An element holding both an
			// item child and an attendance child lands in both groups and yields two objects.
			var messages = xElement.Elements().Where(x => x.Element("item") != null).ToList();
			var attendanceMessages = xElement.Elements().Where(x => x.Element("attendance") != null).ToList();
			var employeeMessages = xElement.Elements().Where(x => x.Element("employee") != null).ToList();
			var deviceMessages = xElement.Elements().Where(x => x.Element("device") != null).ToList();

			// Results are appended in a fixed order: the item-based groups first, then attendance,
			// employee and device.
			if (messages.Count != 0 )
			{
				SelectMessageType(preParserObject, messages, message, location);
			}
			if (attendanceMessages.Count != 0)
			{
				ParseData(preParserObject, attendanceMessages, message, location, DataType.Attendance);
			}
			if(employeeMessages.Count != 0 )
			{
				ParseData(preParserObject, employeeMessages, message, location, DataType.Employee);
			}
			if (deviceMessages.Count != 0)
			{
				ParseData(preParserObject, deviceMessages, message, location, DataType.Device);
			}

			return preParserObject;
		}

		private void SelectMessageType(IList<IParserObject> parserObjects, List<XElement> elements, Message message, Location location)
		{
			var extractedSales = new List<XElement>();
			var noSale = new List<XElement>();
			var pInOut = new List<XElement>();
			var pCashOperation = new List<XElement>();

			foreach (var element in elements)
			{
				// GetXMLNextNode reparses the first child into a detached copy. It is called again
				// for each comparison below, so that child is parsed anew each time.
				var tempHeader = (xmlHelper.GetXMLNextNode(element) != null)
								? xmlHelper.GetXMLNextNode(element).Element("Header")
								: null;

				// A record whose first child has no Header is dropped and produces no object.
				if(tempHeader == null)
				{
					continue;
				}
				// Comparisons are exact and case-sensitive. Any other description, or a missing
				// attribute, puts the record in the sale group.
				if(string.Equals(xmlHelper.GetXMLAttributeValue(xmlHelper.GetXMLNextNode(element), "Header", "ejtt_sDescription"), "Punch In/Out/Brk"))
				{
					pInOut.Add(element);
				}
				else if(string.Equals(xmlHelper.GetXMLAttributeValue(xmlHelper.GetXMLNextNode(element), "Header", "ejtt_sDescription"), "No sales"))
				{
					noSale.Add(element);
				}
				else if(string.Equals(xmlHelper.GetXMLAttributeValue(xmlHelper.GetXMLNextNode(element), "Header", "ejtt_sDescription"), "P/O"))
				{
					pCashOperation.Add(element);
				}
				else
				{
					extractedSales.Add(element);
				}
			}

			if (extractedSales.Count != 0)
			{
				ParseData(parserObjects, extractedSales, message, location, DataType.Sale);
			}
			if (noSale.Count != 0)
			{
				ParseData(parserObjects, noSale, message, location, DataType.NoSale);
			}
			if (pInOut.Count != 0)
			{
				ParseData(parserObjects, pInOut, message, location, DataType.Event);
			}
			if (pCashOperation.Count != 0)
			{
				ParseData(parserObjects, pCashOperation, message, location, DataType.CashOperation);
			}
		}
		private void ParseData(IList<IParserObject> parserObjects, List<XElement> elements, Message message, Location location, DataType dataType)
		{
			// One object is made per group, not per record. For example, three sale records and
			// one "No sales" record give two transaction objects, and the first wraps all three
			// sales.
			var dataToSend = new XElement("B");

			elements.ForEach(x =>
			{
				// Add copies an element that already has a parent, so the incoming message tree is
				// left untouched.
				dataToSend.Add(x);
			});

			switch (dataType)
			{
				// DataType values without a case here add nothing to the list.
				default:
					break;
				case DataType.Sale:
				case DataType.NoSale:
					parserObjects.Add(transactionPreParser.Parse(message, dataToSend, location));
					break;
				case DataType.Event:
				case DataType.Attendance:
					parserObjects.Add(timeClockPreParser.Parse(message, dataToSend, location));
					break;
				case DataType.Employee:
				case DataType.Device:
					parserObjects.Add(dataPreParser.Parse(message, dataToSend, location));
					break;
				case DataType.CashOperation:
					parserObjects.Add(cashOperationPreParser.Parse(message, dataToSend, location));
					break;
			}
		}
	}
}
