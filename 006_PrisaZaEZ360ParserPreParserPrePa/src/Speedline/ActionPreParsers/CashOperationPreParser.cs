/*
 * Copies a collected cash operation action onto a CashOperation domain object field by field. The
 * action's Number becomes NumberRaw, and its raw XML is wrapped in a CashOperation element.
 */
using PrisaZa.BriteFen.Objects.CashOperations;
using PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.Models;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Speedline.ActionPreParsers
{
    internal class CashOperationPreParser
    {
        public CashOperation PreParseCashOperation(CashOperationAction cashOperationAction)
        {
            CashOperation cashOperation = new CashOperation();
            cashOperation.Utc = cashOperationAction.Utc;
            cashOperation.UtcTime = cashOperationAction.UtcTime;
            cashOperation.LocalTime = cashOperationAction.LocalTime;
            cashOperation.Checksum = cashOperationAction.Checksum;
            cashOperation.Location = cashOperationAction.Location;
            cashOperation.NumberRaw = cashOperationAction.Number;
            // Serialized to a string here, so later changes to the action's XML do not reach the
            // domain object.
            cashOperation.RawData = cashOperationAction.GenerateOutputRawData();
            cashOperation.RawDataID = cashOperationAction.RawDataID;
            return cashOperation;
        }
    }
}
