/*
 * Turns a message body holding journal XML into a JournalEntry. GetJournalEntryFromBody parses the
 * body and takes the first JournalEntry element. Each known child element is read as trimmed text
 * and converted with TryParse, so missing or unreadable values fall back to 0, 0m or
 * DateTime.MinValue rather than failing. The date and time are then combined into one DateTime.
 * Any exception on this path is swallowed and yields an empty JournalEntry. A second path first
 * strips spaces and wrapper tags from the raw body, rebuilds the first entry as its own XML, and
 * parses it with slightly different date and time formats.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch.Entities;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.POSiTouch
{
  internal static class XmlProcessor
  {
        
    
    public static JournalEntry GetJournalEntryFromBody(Message message)
    {
      try
      {
        // The try block catches all exceptions, so a malformed body, a body without JournalEntry,
        // or an unparsable combined date all give a default JournalEntry instead of null. Callers
        // can only tell from its contents that parsing failed.
        return GetJournalEntryFromXml(message);
      }
      catch (Exception)
      {
        return new JournalEntry();
      }
    }

    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Whatever.")]
    private static JournalEntry GetJournalEntryFromXml(Message message)
    {
      // Only the first JournalEntry is read. If there is none, element is null and the next line
      // throws, which the caller's catch turns into an empty entry.
      var element = XElement.Parse(message.Body).Descendants("JournalEntry").ToList().FirstOrDefault();
      // The ?. operator means a missing child gives a null string, and the TryParse calls below
      // treat null as a failure and leave the default value.
      var businessDate = element.Element("BusinessDate")?.Value.Trim();
      var transactionDateTime = element.Element("TransactionDate")?.Value.Trim();
      var transactionTimeZone = element.Element("TransactionTime")?.Value.Trim();
      var functionNumber = element.Element("FunctionNumber")?.Value.Trim();
      var functionName = element.Element("FunctionName")?.Value.Trim();
      var deviceId = element.Element("DeviceNumber")?.Value.Trim();
      var registerName = element.Element("DeviceName")?.Value.Trim();
      var employeeNumber = element.Element("UserNumber")?.Value.Trim();
      var employeeName = element.Element("UserName")?.Value.Trim();
      var operationNumber = element.Element("CheckNumber")?.Value.Trim();
      var tableNumber = element.Element("TableNumber")?.Value.Trim();
      var itemNumber = element.Element("ItemNumber")?.Value.Trim();
      var itemName = element.Element("ItemName")?.Value.Trim();
      var itemQuantity = element.Element("ItemQuantity")?.Value.Trim();
      var itemPrice = element.Element("ItemPrice")?.Value.Trim();
      var subFunction = element.Element("SubFunction")?.Value.Trim();
      var deletionReasonId = element.Element("DeletionReason")?.Value.Trim();
      var deletionReason = element.Element("DeletionReasonText")?.Value.Trim();
      var paymentTypeNumber = element.Element("PaymentType")?.Value.Trim();
      var paymentName = element.Element("PaymentName")?.Value.Trim();
      var amount = element.Element("Amount")?.Value.Trim();
      var amountTendered = element.Element("AmountTendered")?.Value.Trim();
      var checkTotal = element.Element("CheckTotal")?.Value.Trim();
      var taxTotal = element.Element("TaxTotal")?.Value.Trim();
      var issueAmount = element.Element("IssueAmount")?.Value.Trim();
      var discountAmount = element.Element("DiscountAmount")?.Value.Trim();
      var bumpTimestamp = element.Element("BumpTime")?.Value.Trim();
      var employeeSaNumber = element.Element("EmployeeNumber")?.Value.Trim();
      var employeeSaName = element.Element("EmployeeName")?.Value.Trim();
      var memo = element.Element("Memo")?.Value.Trim();
      var cardType = element.Element("CardType")?.Value.Trim();

      DateTime businessDateFormated;
      // The TryParse result is ignored. Parsing is day first, so "05/03/2021" is read as day 5 of
      // month 3, and on failure the value is DateTime.MinValue.
      DateTime.TryParseExact(businessDate, "dd/MM/yyyy", CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowInnerWhite, out businessDateFormated);
      DateTime transactionDateTimeFormated;
      DateTime.TryParseExact(transactionDateTime, "dd/MM/yyyy", CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowInnerWhite, out transactionDateTimeFormated);
      DateTime transactionTimeZoneFormated;
      // When the time does not parse, the value is MinValue, whose time of day is midnight, so the
      // combined DateTime falls at 00:00:00 of the transaction date.
      DateTime.TryParseExact(transactionTimeZone, "HH: mm:ss", CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowInnerWhite, out transactionTimeZoneFormated);
      // ToLongTimeString and ToShortDateString use the current culture, and Convert.ToDateTime
      // below parses their joined text with that same culture.
      string transactionTimeZoneString  = transactionTimeZoneFormated.ToLongTimeString();
      string transactionDateTimeFormatedString = transactionDateTimeFormated.ToShortDateString();

      int functionNumberInt;
      // int.TryParse leaves 0 on failure, so a missing number and a real 0 look the same in the
      // JournalEntry.
      int.TryParse(functionNumber, out functionNumberInt);

      // Convert.ToString on a string returns it unchanged, so a missing element stays null here.
      var functionNameString = Convert.ToString(functionName);
      int deviceIdInt;
      int.TryParse(deviceId, out deviceIdInt);

      var registerNameString = Convert.ToString(registerName);
      int employeeNumberInt;
      int.TryParse(employeeNumber, out employeeNumberInt);

      var employeeNameString = Convert.ToString(employeeName);
      int operationNumberInt;
      int.TryParse(operationNumber, out operationNumberInt);
      int tableNumberInt;
      int.TryParse(tableNumber, out tableNumberInt);
      int itemNumberInt;
      int.TryParse(itemNumber, out itemNumberInt);

      var itemNameString = Convert.ToString(itemName);
      decimal itemQuantityDecimal;
      // decimal.TryParse with no culture argument uses the current culture's decimal and group
      // separators for these amounts.
      decimal.TryParse(itemQuantity, out itemQuantityDecimal);
      decimal itemPriceDecimal;
      decimal.TryParse(itemPrice, out itemPriceDecimal);

      var subFunctionString = Convert.ToString(subFunction);
      int deletionReasonIdInt;
      int.TryParse(deletionReasonId, out deletionReasonIdInt);

      var deletionReasonString = Convert.ToString(deletionReason);
      int paymentTypeNumberInt;
      int.TryParse(paymentTypeNumber, out paymentTypeNumberInt);

      var paymentNameString = Convert.ToString(paymentName);
      decimal amountDecimal;
      decimal.TryParse(amount, out amountDecimal);
      decimal amountTenderedDecimal;
      decimal.TryParse(amountTendered, out amountTenderedDecimal);
      decimal checkTotalDecimal;
      decimal.TryParse(checkTotal, out checkTotalDecimal);
      decimal taxTotalDecimal;
      decimal.TryParse(taxTotal, out taxTotalDecimal);
      decimal issueAmountDecimal;
      decimal.TryParse(issueAmount, out issueAmountDecimal);
      decimal discountAmountDecimal;
      decimal.TryParse(discountAmount, out discountAmountDecimal);

      var bumpTimestampString = Convert.ToString(bumpTimestamp);
      int employeeSaNumberInt;
      int.TryParse(employeeSaNumber, out employeeSaNumberInt);

      var employeeSaNameString = Convert.ToString(employeeSaName);
      var memoString = Convert.ToString(memo);
      var cardTypeString = Convert.ToString(cardType);
      // Joins the short date text and the long time text. For example, a date of day 5 month 3 and
      // a time of 14:30:00 become 14:30 on that day. If the joined text cannot be parsed, this
      // throws and the whole entry becomes the empty fallback.
      var dateTime = Convert.ToDateTime(transactionDateTimeFormatedString + " " + transactionTimeZoneString); 
      // The argument order must match the JournalEntry constructor. The message id and UTC time
      // pass straight through, and the time of day is passed as its formatted string.
      return new JournalEntry(
        message.ID,
        businessDateFormated,
        transactionDateTimeFormated,
        transactionTimeZoneString,
        functionNumberInt,
        functionNameString,
        employeeNumberInt,
        employeeNameString,
        operationNumberInt,
        tableNumberInt,
        registerNameString,
        deviceIdInt,
        itemNumberInt,
        itemNameString,
        itemQuantityDecimal,
        itemPriceDecimal,
        subFunctionString,
        deletionReasonIdInt,
        deletionReasonString,
        paymentTypeNumberInt,
        paymentNameString,
        amountDecimal,
        amountTenderedDecimal,
        checkTotalDecimal,
        taxTotalDecimal,
        issueAmountDecimal,
        discountAmountDecimal,
        bumpTimestampString,
        employeeSaNumberInt,
        employeeSaNameString,
        memoString,
        cardTypeString,
        dateTime,
        message.UtcTime);
    }

    /// <summary>
    /// Removes every space in the body, including spaces inside values, so a two-word name comes
    /// out joined. It also drops the Journal and closing JournalEntry tags, then splits on the
    /// opening JournalEntry tag, so each piece is one entry's inner elements.
    /// </summary>
    private static JournalEntry GetJournalFromInvalidXML(Message message)
    {
      string[] arr = message.Body.Replace(" ", string.Empty).Replace("</Journal>", string.Empty).Replace("</JournalEntry>", string.Empty).Replace("<Journal>", string.Empty).Split(new string[] { "<JournalEntry>" }, StringSplitOptions.RemoveEmptyEntries);
      for (int i = 0; i < arr.Length; i++)
      {
        // Each piece is wrapped again in Journal and JournalEntry, so that it parses as a full
        // document on its own.
        arr[i] = "<Journal><JournalEntry>" + arr[i] + "</JournalEntry></Journal>";
      }
      // Only the first rebuilt entry is parsed. The value is null when the split left no pieces.
      string cuttedXML = arr.FirstOrDefault();
      
      return GetJournalFromCutXML(cuttedXML,  message);
    }

    private static JournalEntry GetJournalFromCutXML(string cuttedXML, Message message)
    {
      // This does the same extraction as GetJournalEntryFromXml, with no try/catch here, and
      // differs only in the time format and the date string used for the combined DateTime.
      var element = XElement.Parse(cuttedXML).Descendants("JournalEntry").ToList().FirstOrDefault();
      var businessDate = element.Element("BusinessDate")?.Value.Trim();
      var transactionDateTime = element.Element("TransactionDate")?.Value.Trim();
      var transactionTimeZone = element.Element("TransactionTime")?.Value.Trim();
      var functionNumber = element.Element("FunctionNumber")?.Value.Trim();
      var functionName = element.Element("FunctionName")?.Value.Trim();
      var deviceId = element.Element("DeviceNumber")?.Value.Trim();
      var registerName = element.Element("DeviceName")?.Value.Trim();
      var employeeNumber = element.Element("UserNumber")?.Value.Trim();
      var employeeName = element.Element("UserName")?.Value.Trim();
      var operationNumber = element.Element("CheckNumber")?.Value.Trim();
      var tableNumber = element.Element("TableNumber")?.Value.Trim();
      var itemNumber = element.Element("ItemNumber")?.Value.Trim();
      var itemName = element.Element("ItemName")?.Value.Trim();
      var itemQuantity = element.Element("ItemQuantity")?.Value.Trim();
      var itemPrice = element.Element("ItemPrice")?.Value.Trim();
      var subFunction = element.Element("SubFunction")?.Value.Trim();
      var deletionReasonId = element.Element("DeletionReason")?.Value.Trim();
      var deletionReason = element.Element("DeletionReasonText")?.Value.Trim();
      var paymentTypeNumber = element.Element("PaymentType")?.Value.Trim();
      var paymentName = element.Element("PaymentName")?.Value.Trim();
      var amount = element.Element("Amount")?.Value.Trim();
      var amountTendered = element.Element("AmountTendered")?.Value.Trim();
      var checkTotal = element.Element("CheckTotal")?.Value.Trim();
      var taxTotal = element.Element("TaxTotal")?.Value.Trim();
      var issueAmount = element.Element("IssueAmount")?.Value.Trim();
      var discountAmount = element.Element("DiscountAmount")?.Value.Trim();
      var bumpTimestamp = element.Element("BumpTime")?.Value.Trim();
      var employeeSaNumber = element.Element("EmployeeNumber")?.Value.Trim();
      var employeeSaName = element.Element("EmployeeName")?.Value.Trim();
      var memo = element.Element("Memo")?.Value.Trim();
      var cardType = element.Element("CardType")?.Value.Trim();

      DateTime businessDateFormated;
      DateTime.TryParseExact(businessDate, "dd/MM/yyyy", CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowInnerWhite, out businessDateFormated);
      DateTime transactionDateTimeFormated;
      DateTime.TryParseExact(transactionDateTime, "dd/MM/yyyy", CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowInnerWhite, out transactionDateTimeFormated);
      DateTime transactionTimeZoneFormated;
      // The hh pattern is 12-hour, so "02:30:00" reads as 2:30 but "14:30:00" fails and falls back
      // to midnight.
      DateTime.TryParseExact(transactionTimeZone, "hh:mm:ss", CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowInnerWhite, out transactionTimeZoneFormated);
      string transactionTimeZoneString = transactionTimeZoneFormated.ToLongTimeString();
      // Long date text, unlike the short date used on the body path, and Convert.ToDateTime at the
      // end parses it back with the current culture.
      string transactionDateTimeFormatedString = transactionDateTimeFormated.ToLongDateString();
      var newTransactionDateTIme = transactionDateTimeFormated.ToString("dd/MM/yyyy");
      var newTransactionTime = transactionTimeZoneFormated.ToString("hh:mm:ss");

      int functionNumberInt;
      int.TryParse(functionNumber, out functionNumberInt);

      var functionNameString = Convert.ToString(functionName);
      int deviceIdInt;
      int.TryParse(deviceId, out deviceIdInt);

      var registerNameString = Convert.ToString(registerName);
      int employeeNumberInt;
      int.TryParse(employeeNumber, out employeeNumberInt);

      var employeeNameString = Convert.ToString(employeeName);
      int operationNumberInt;
      int.TryParse(operationNumber, out operationNumberInt);
      int tableNumberInt;
      int.TryParse(tableNumber, out tableNumberInt);
      int itemNumberInt;
      int.TryParse(itemNumber, out itemNumberInt);

      var itemNameString = Convert.ToString(itemName);
      decimal itemQuantityDecimal;
      decimal.TryParse(itemQuantity, out itemQuantityDecimal);
      decimal itemPriceDecimal;
      decimal.TryParse(itemPrice, out itemPriceDecimal);

      var subFunctionString = Convert.ToString(subFunction);
      int deletionReasonIdInt;
      int.TryParse(deletionReasonId, out deletionReasonIdInt);

      var deletionReasonString = Convert.ToString(deletionReason);
      int paymentTypeNumberInt;
      int.TryParse(paymentTypeNumber, out paymentTypeNumberInt);

      var paymentNameString = Convert.ToString(paymentName);
      decimal amountDecimal;
      decimal.TryParse(amount, out amountDecimal);
      decimal amountTenderedDecimal;
      decimal.TryParse(amountTendered, out amountTenderedDecimal);
      decimal checkTotalDecimal;
      decimal.TryParse(checkTotal, out checkTotalDecimal);
      decimal taxTotalDecimal;
      decimal.TryParse(taxTotal, out taxTotalDecimal);
      decimal issueAmountDecimal;
      decimal.TryParse(issueAmount, out issueAmountDecimal);
      decimal discountAmountDecimal;
      decimal.TryParse(discountAmount, out discountAmountDecimal);

      var bumpTimestampString = Convert.ToString(bumpTimestamp);
      int employeeSaNumberInt;
      int.TryParse(employeeSaNumber, out employeeSaNumberInt);

      var employeeSaNameString = Convert.ToString(employeeSaName);
      var memoString = Convert.ToString(memo);
      var cardTypeString = Convert.ToString(cardType);
      // Combines the long date and long time strings, and throws if the current culture cannot
      // read them back; nothing in this method catches it.
      var dateTime = Convert.ToDateTime(transactionDateTimeFormatedString + " " + transactionTimeZoneString);
      // Same constructor argument order as on the body path.
      return new JournalEntry(
        message.ID,
        businessDateFormated,
        transactionDateTimeFormated,
        transactionTimeZoneString,
        functionNumberInt,
        functionNameString,
        employeeNumberInt,
        employeeNameString,
        operationNumberInt,
        tableNumberInt,
        registerNameString,
        deviceIdInt,
        itemNumberInt,
        itemNameString,
        itemQuantityDecimal,
        itemPriceDecimal,
        subFunctionString,
        deletionReasonIdInt,
        deletionReasonString,
        paymentTypeNumberInt,
        paymentNameString,
        amountDecimal,
        amountTenderedDecimal,
        checkTotalDecimal,
        taxTotalDecimal,
        issueAmountDecimal,
        discountAmountDecimal,
        bumpTimestampString,
        employeeSaNumberInt,
        employeeSaNameString,
        memoString,
        cardTypeString,
        dateTime,
        message.UtcTime);
    }
  }
}
