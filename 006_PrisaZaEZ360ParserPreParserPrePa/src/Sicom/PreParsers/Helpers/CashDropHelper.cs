/*
 * Fills a cash drop CashOperation from a SICOM XML element and its message, with one group of
 * fields per method. The register and employee come from attributes on the element itself, while
 * the manager and the net amount come from its Skim child. The dates come from the message's
 * times, not from the XML. Register and employee failures set an error status on the message and
 * log a warning, the manager lookup fails without either, and the net falls back to zero. Lookups
 * go through SearchEngine against the message's repository, and a miss yields a new object
 * carrying only the number.
 */
using System;
using System.Xml.Linq;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.Models;
using PrisaZa.BriteFen.Objects.Messages;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Sicom.PreParsers.Helpers
{
    public class CashDropHelper
    {
        private readonly ILogging logger = MainLogger.GetLogger;
        /// <summary>
        /// Returns true only when a non-blank terminal attribute is found and a register is
        /// assigned; on false the message status is already PREPARSER_ERROR_NO_REGISTER, so the
        /// caller can simply stop.
        /// </summary>
        public bool SetCashDropRegister(CashOperation cashDrop, SicomMessage message, XElement xmlElement)
        {
            bool result = false;

            // register
            // TERMINAL
            XAttribute terminalAttrib = xmlElement.Attribute("terminal");
            if (terminalAttrib != null)
            {
                string terminalString = terminalAttrib.Value.Trim();
                if (!string.IsNullOrEmpty(terminalString))
                {
                    // Convert.ToInt32 throws on a non-numeric value such as "T3", so that case
                    // leaves by exception instead of returning false.
                    int terminalNumber = Convert.ToInt32(terminalString);

                    // The search is scoped to the cash drop's Location, so Location must be set
                    // before this call.
                    Register register = SearchEngine.SearchRegister(ParserType.SICOM, message.Repository.Registers.Values, terminalNumber, SearchBy.NUMBER, cashDrop.Location);
                    // A miss builds a Register holding only the number and does not add it to the
                    // repository, so each later miss for the same terminal builds another one.
                    if (register == null)
                    {
                        // still not exists
                        register = new Register { Number = terminalNumber };
                    }

                    cashDrop.Register = register;

                    result = true;
                }
                else
                {
                    // error: terminal number is emtpy
                    message.BaseMessage.Status = MessageStatus.PREPARSER_ERROR_NO_REGISTER;
                    this.logger.Warning($"Register attribute is empty (terminal) (MessageID={message.BaseMessage.ID}).");
                }
            }
            else
            {
                // error: terminal terminal attribute gone missing
                message.BaseMessage.Status = MessageStatus.PREPARSER_ERROR_NO_REGISTER;
                this.logger.Warning($"No register attribute (terminal) (MessageID={message.BaseMessage.ID}).");
            }

            return result;
        }

        /// <summary>
        /// Follows the same flow as the register method, but the badge stays a string and is
        /// upper-cased before the search, so "ab12" and "AB12" look up the same employee.
        /// </summary>
        public bool SetCashDropEmployee(CashOperation cashDrop, SicomMessage message, XElement xmlElement)
        {
            bool result = false;

            // employee
            // EMPLOYEE_BADGE
            XAttribute badgeAttrib = xmlElement.Attribute("employee_badge");
            if (badgeAttrib != null)
            {
                string employeeString = badgeAttrib.Value.Trim().ToUpperInvariant();
                if (!string.IsNullOrEmpty(employeeString))
                {
                    Employee employee = SearchEngine.SearchEmployee(ParserType.SICOM, message.Repository.Employees.Values, employeeString, cashDrop.Location);
                    if (employee == null)
                    {
                        // are still not existed
                        employee = new Employee { Number = employeeString };
                    }

                    cashDrop.Employee = employee;

                    result = true;
                }
                else
                {
                    // error : employee number is emtpy
                    message.BaseMessage.Status = MessageStatus.PREPARSER_ERROR_NO_EMPLOYEE;
                    this.logger.Warning($"Employee number attribute is empty (employee_badge) (MessageID={message.BaseMessage.ID}).");
                }
            }
            else
            {
                // error : employee number attribute gone missing
                message.BaseMessage.Status = MessageStatus.PREPARSER_ERROR_NO_EMPLOYEE;
                this.logger.Warning($"No employee number attribute (employee_badge) (MessageID={message.BaseMessage.ID}).");
            }

            return result;
        }

        /// <summary>
        /// Unlike the register and employee methods, each failure here (no Skim child, no manager
        /// attribute, blank value) just returns false without touching the message status or
        /// logging anything.
        /// </summary>
        public bool SetCashDropManager(CashOperation cashDrop, SicomMessage message, XElement xmlElement)
        {
            bool result = false;

            XElement skimElement = xmlElement.Element("Skim");
            if (skimElement != null)
            {
                // manager
                XAttribute managerAttrib = skimElement.Attribute("manager");
                if (managerAttrib != null)
                {
                    string managerString = managerAttrib.Value.Trim().ToUpperInvariant();
                    if (!string.IsNullOrEmpty(managerString))
                    {
                        Manager manager = SearchEngine.SearchManager(ParserType.SICOM, message.Repository.Managers.Values, managerString, cashDrop.Location);
                        if (manager == null)
                        {
                            // are still not existed
                            manager = new Manager { Number = managerString };
                        }

                        cashDrop.Manager = manager;

                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// The dates come from the message's time, not from the XML: the transaction date is its
        /// local time and the business date that local calendar day, while CreatedOn keeps the UTC
        /// time. For example, 02:00 UTC on the 8th at a store five hours west of UTC gives business
        /// date the 7th.
        /// </summary>
        public void SetCashDropDate(CashOperation cashDrop, SicomMessage message, XElement xmlElement)
        {
            DateTime localTransactionDate = message.BaseMessage.LocalTime;
            // The new DateTime keeps only year, month and day, so 23:59 and 00:01 local fall on
            // different business dates; its Kind is Unspecified whatever Kind LocalTime had.
            cashDrop.BusinessDate = new DateTime(localTransactionDate.Year, localTransactionDate.Month, localTransactionDate.Day);
            cashDrop.TransactionDate = localTransactionDate;
            cashDrop.CreatedOn = message.BaseMessage.UtcTime;
        }

        public void SetCashDropNet(CashOperation cashDrop, SicomMessage message, XElement xmlElement)
        {
            // A missing Skim, missing amount attribute or blank amount all give 0, so an absent
            // amount cannot be told apart from a real zero drop.
            XElement skimElement = xmlElement.Element("Skim");
            if (skimElement != null)
            {
                // net
                // AMOUNT
                XAttribute amountAttrib = skimElement.Attribute("amount");
                if (amountAttrib != null)
                {
                    string amountString = amountAttrib.Value.Trim();
                    // For example, an amount of "1250" becomes 12.50; a value such as "12.5" would
                    // become 0.125, because the value is always scaled by one hundredth.
                    if (!string.IsNullOrEmpty(amountString))
                    {
                        // decimal always comes in cents
                        cashDrop.Net = Convert.ToDecimal(amountString) * 0.01m;
                    }
                    else
                    {
                        cashDrop.Net = 0;
                    }
                }
                else
                {
                    cashDrop.Net = 0;
                }
            }
            else
            {
                cashDrop.Net = 0;
            }
        }
    }
}
