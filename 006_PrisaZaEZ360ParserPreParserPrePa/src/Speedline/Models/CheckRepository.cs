/*
 * Collects Speedline spy messages into checks, cash operations and time clock actions, each kept
 * in a list owned by its repository. Every add builds a local time from two parts: the date comes
 * from the message's UTC time shifted by the utc value in minutes, and the time of day comes from
 * the body's DateTime element. A check closes on a Save Ticket or Void Ticket function. A new
 * check is stored only when no open check with its ID exists. The action classes wrap their raw
 * XML for output.
 */
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.Models
{
    public class CheckRepository
    {
        private readonly ILogging logger = MainLogger.GetLogger;

        public CheckRepository()
        {
            CheckCollection = new List<Check>();
        }

        public List<Check> CheckCollection { get; }

        /// <summary>
        /// Combines the year, month and day of localTime with the hour, minute and second parsed
        /// from eventTime, dropping fractions of a second. Missing or unparsable text sets result
        /// to false and returns a fixed fallback date. For example, a localTime early in a day
        /// combined with 11:42:10 PM gives 23:42:10 on that same day. checkID is not read.
        /// </summary>
        public static DateTime ExtractTime(long checkID, DateTime localTime, string eventTime, out bool result)
        {
            if (!DateTime.TryParse(eventTime, out DateTime localDateTimeExtracted))
            {
                result = false;
                return new DateTime(2000, 1, 1);
            }

            DateTime localDateTime = new DateTime(localTime.Year, localTime.Month, localTime.Day, localDateTimeExtracted.Hour, localDateTimeExtracted.Minute, localDateTimeExtracted.Second);
            result = true;
            return localDateTime;
        }

        public void AddNewCheck(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            // This test is case-sensitive, but the UpdateCheck call below re-tests the same
            // message ignoring case, so the check still closes.
            Check checkInstance = new Check
            {
                CheckID = message.CheckID,
                IsCheckClosed = ((message.FunctionName == "Save Ticket") || (message.FunctionName == "Void Ticket")),
                IsProcessed = false,
                Actions = new List<SpyMessage>(),
                Utc = utc,
                Checksum = checksum,
                Location = location,
                Controller = controller,
                Register = register
            };

            string eventTimeRaw = message.Body?.Element("DateTime")?.Value ?? string.Empty;
            bool extractTimeWorked = false;
            // Utc is applied as minutes: a UtcTime of 02:30 with utc -300 gives 21:30 on the
            // previous day, and that date is then joined with the body's time.
            DateTime date = message.UtcTime.AddMinutes(utc);
            checkInstance.TransactionDate = ExtractTime(checkInstance.CheckID, date, eventTimeRaw, out extractTimeWorked);
            if (!extractTimeWorked)
            {
                logger.Warning($"Error while parsing event time in transaction date generation method: {checkInstance.CheckID}.");
            }

            checkInstance.UtcTime = message.UtcTime;
            // LocalTime equals TransactionDate, including the fallback date when parsing failed.
            checkInstance.LocalTime = checkInstance.TransactionDate;
            // Records the creating message as the check's first action.
            UpdateCheck(checkInstance, message);

            // Duplicates are judged by ID among open checks only, so a closed check's ID can start
            // a new check. When an open check with this ID exists, this instance and its action
            // are discarded.
            if (!CheckCollection.Any(x => ((x.CheckID == checkInstance.CheckID) && (!x.IsCheckClosed))))
            {
                CheckCollection.Add(checkInstance);
            }
        }

        /// <summary>
        /// Once closed, a check stays closed. Every message, closing or not, is appended to
        /// Actions. A null check only logs a warning.
        /// </summary>
        public void UpdateCheck(Check check, SpyMessage message)
        {
            if (check != null)
            {
                if (!check.IsCheckClosed)
                {
                    check.IsCheckClosed = (string.Equals(message.FunctionName, "Save Ticket", StringComparison.InvariantCultureIgnoreCase) ||
                                           string.Equals(message.FunctionName, "Void Ticket", StringComparison.InvariantCultureIgnoreCase));
                }
                check.Actions.Add(message);
            }
            else
            {
                logger.Warning($"Error while parsing CheckID in UpdateCheck method for checkID: {message.CheckID}.");
            }
        }
    }

    /// <summary>
    /// One parsed spy entry. Body is the XML element that the repositories store and later wrap.
    /// </summary>
    public class SpyMessage
    {
        public long RawDataID { get; set; }
        public XElement Body { get; set; }
        public long CheckID { get; set; }
        public DateTime UtcTime { get; set; }
        public DateTime LocalTime { get; set; }
        public string FunctionName { get; set; }
        public string Type { get; set; }

        /// <summary>
        /// Adds a UtcTime attribute to Body itself rather than to a copy, and only when none
        /// exists, so repeated calls leave a single attribute. The value uses the current culture's
        /// date format. A null Body throws.
        /// </summary>
        public XElement AsXml()
        {
            XAttribute dateAttribute = new XAttribute("UtcTime", UtcTime.ToString());
            if ((Body.Attributes().FirstOrDefault(x => x.Name == "UtcTime")) == null)
            {
                Body.Add(dateAttribute);
            }
            return Body;
        }
    }

    public class CashOperationAction
    {
        public bool IsProcessed { get; set; }
        public XElement RawData { get; set; }
        public long RawDataID { get; set; }
        public string Number { get; set; }
        /// <summary>
        /// Adding an element that already has a parent clones it, so RawData keeps its own parent
        /// while the wrapper holds the copy.
        /// </summary>
        public string GenerateOutputRawData()
        {
            XElement xElement = new XElement("CashOperation");
            xElement.Add(RawData);
            return xElement.ToString();
        }
        public ulong Checksum { get; set; }
        public DateTime UtcTime { get; set; }
        public long Utc { get; set; }
        public DateTime LocalTime { get; set; }
        public Location Location { get; set; }
        public Controller Controller { get; set; }
        public Register Register { get; set; }
    }

    /// <summary>
    /// Mirrors CashOperationAction but wraps RawData in a TimeClock element.
    /// </summary>
    public class TimeClockAction
    {
        public bool IsProcessed { get; set; }
        public XElement RawData { get; set; }
        public long RawDataID { get; set; }
        public string Number { get; set; }
        public string GenerateOutputRawData()
        {
            XElement xElement = new XElement("TimeClock");
            xElement.Add(RawData);
            return xElement.ToString();
        }
        public ulong Checksum { get; set; }
        public DateTime UtcTime { get; set; }
        public long Utc { get; set; }
        public DateTime LocalTime { get; set; }
        public Location Location { get; set; }
        public Controller Controller { get; set; }
        public Register Register { get; set; }
    }

    /// <summary>
    /// Each call appends a new action with no duplicate check. When the body's time cannot be
    /// parsed, LocalTime takes ExtractTime's fallback date.
    /// </summary>
    public class CashOperationRepository
    {
        public CashOperationRepository()
        {
            CashOperationCollection = new List<CashOperationAction>();
        }

        public List<CashOperationAction> CashOperationCollection { get; }       

        public void AddNewCashOperation(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            CashOperationAction cashOperationAction = new CashOperationAction
            {
                IsProcessed = false,
                RawData = message.Body,
                RawDataID = message.RawDataID,
                Checksum = checksum,
                Controller = controller,
                Location = location,
                Number = message.CheckID.ToString(),
                Register = register,
                Utc = utc
            };

            string eventTimeRaw = message.Body?.Element("DateTime")?.Value ?? string.Empty;
            bool extractTimeWorked = false;
            DateTime date = message.UtcTime.AddMinutes(utc);
            var localDateTime = CheckRepository.ExtractTime(0, date, eventTimeRaw, out extractTimeWorked);
            cashOperationAction.LocalTime = localDateTime;
            cashOperationAction.UtcTime = message.UtcTime;
            CashOperationCollection.Add(cashOperationAction);
        }
    }

    /// <summary>
    /// Follows the same flow as the cash operation repository, storing TimeClockAction items
    /// instead.
    /// </summary>
    public class TimeClockRepository
    {
        public TimeClockRepository()
        {
            TimeClockCollection = new List<TimeClockAction>();
        }

        public List<TimeClockAction> TimeClockCollection { get; }

        public void AddNewTimeClock(SpyMessage message, ulong checksum, long utc, Location location, Controller controller, Register register)
        {
            TimeClockAction timeClockAction = new TimeClockAction
            {
                IsProcessed = false,
                RawData = message.Body,
                RawDataID = message.RawDataID,
                Checksum = checksum,
                Controller = controller,
                Location = location,
                Number = message.CheckID.ToString(),
                Register = register,
                Utc = utc
            };

            string eventTimeRaw = message.Body?.Element("DateTime")?.Value ?? string.Empty;
            bool extractTimeWorked = false;
            DateTime date = message.UtcTime.AddMinutes(utc);
            var localDateTime = CheckRepository.ExtractTime(0, date, eventTimeRaw, out extractTimeWorked);
            timeClockAction.LocalTime = localDateTime;
            timeClockAction.UtcTime = message.UtcTime;
            TimeClockCollection.Add(timeClockAction);
        }
    }
}
