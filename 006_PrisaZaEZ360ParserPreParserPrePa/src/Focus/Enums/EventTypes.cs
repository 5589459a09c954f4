/*
 * Defines Focus event codes. EventTypes numbers events 1 to 33, gives some of them second names,
 * and adds codes 34 to 36. EventTypesNotTransaction repeats a subset of those names with the same
 * numbers.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Focus.Enums
{
    enum EventTypes
    {
        StartingFocus = 1,
        StoppingFocus = 2,
        OpenDrawer = 3,

        DeleteDiscount = 4,
        DeleteAdvance = 5,
        DeleteItem = 6,
        VoidItem = 7,
        UnvoidItem = 8,
        VoidGiftCard = 9,
        VoidPayment = 10,
        CashAdvance = 11,

        Discount = 12,

        Subtotal = 13,

        NewSeat = 14,

        StartCheck = 15,
        AccessCheck = 16,

        SelectSeat = 17,

        SplitCheck = 18,

        OrderItem = 19,

        Payment = 20,

        BalanceDue = 21,
        ChangeDue = 22,

        EmployeeLogin = 23,
        EmployeeLogout = 24,

        StartTrainingMode = 25,
        StopTrainingMode = 26,

        Print = 27,

        AddGratuity = 28,
        RemoveGratuity = 29,

        Transfer = 30,
        Giftcardactivate = 31,
        GiftCardIncrement = 32,
        GiftCardBalance = 33,

        // Names the pre-parser's storage uses. Where its own words name one of the events above
        // (seat count, payment, balance due, change due, login), the name has that event's code.
        StartDay = StartingFocus,
        /// <summary>
        /// An alias is the same value, so ToString may print either name, and a switch cannot have
        /// case labels for both.
        /// </summary>
        CheckSeatChanged = NewSeat,
        SeatRequest = AccessCheck,
        PaymentCheckProcess = Payment,
        CheckBalance = BalanceDue,
        PickupInformation = ChangeDue,
        TimeIn = EmployeeLogin,
        TimeOut = EmployeeLogout,
        /// <summary>
        /// These are the first codes after 33, so these three share no value with another name.
        /// </summary>
        ClosedCheck = 34,
        TimeClock = 35,
        CheckCleared = 36
    }

   /// <summary>
   /// Each name keeps its EventTypes number, so casting a value between the two enums keeps its
   /// meaning. Codes 4 to 8, 10 to 13, 15, 16, 19, 20, 28, 29, 34 and 36 are not listed here.
   /// </summary>
   internal enum EventTypesNotTransaction
    {
        StartingFocus = 1,
        StoppingFocus = 2,
        OpenDrawer = 3,

        VoidGiftCard = 9,

        NewSeat = 14,

        SelectSeat = 17,

        SplitCheck = 18,

        BalanceDue = 21,
        ChangeDue = 22,

        EmployeeLogin = 23,
        EmployeeLogout = 24,

        StartTrainingMode = 25,
        StopTrainingMode = 26,

        Print = 27,

        Transfer = 30,
        Giftcardactivate = 31,
        GiftCardIncrement = 32,
        GiftCardBalance = 33,

        TimeClock = 35
    }
}
