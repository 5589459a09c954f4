/*
 * Maps numeric event codes to named point-of-sale events such as transaction start, item and
 * condiment changes, totals, tenders, clock-ins and cash drawer changes. The codes are explicit
 * and not contiguous, so casting an unlisted integer gives an unnamed value, not Unknown.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.RadiantDTT.Enums
{
    enum EventType
    {
        Unknown = 0,
        StartTran = 1000,
        AddComboItem = 1002,
        AddFoodItem = 1003,
        ModifyComboItem = 1006,
        ModifyFoodItem = 1007,
        ModifyCondimentItem = 1008,
        AddSideItem = 1014,
        RemoveCondimentItem = 1015,
        AddCondimentItem = 1016,
        CancelItem = 1019,
        StoreTran = 1020,
        RecallTran = 1021,
        TotalTran = 1022,
        TenderTran = 1023,
        RegisterOpen = 1028,
        RegisterClosed = 1029,
        ClockIn = 1040,
        ClockOut = 1041,
        AddCoupon = 1045,
        AddDiscount = 1046,
        RemoveDiscount = 1048,
        NoSalesTran = 1049,
        AddAutoCombo = 1050,
        CashDrawerOpened = 1060,
        CashDrawerClosed = 1061
    }
}
