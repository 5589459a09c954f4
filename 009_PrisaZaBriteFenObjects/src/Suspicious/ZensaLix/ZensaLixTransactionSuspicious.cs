namespace PrisaZa.BriteFen.Objects.Suspicious.ZensaLix
{
	using PrisaZa.BriteFen.Objects.Suspicious.Abstraction;
	using PrisaZa.BriteFen.Objects.Transactions;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Globalization;

	public class ZensaLixTransactionSuspicious : ITransactionSuspicious
	{
		public void SetTransactionIsSuspicious(Transaction transaction, IParams param)
		{
			if (param is ZensaLixTransactionSuspiciousParams parameters)
			{
				var obj = parameters.Json;

				var amountStr = obj.Value<string>("amount"); // Suspicious if this amount is less than 1
				var voidAmountStr = obj.Value<string>("voidAmount"); // Suspicious if this amountVoid is greater than 5
				var hasVoidStr = obj.Value<string>("hasVoid"); // Suspicious if hasVoid is `true`

				// A missing or unparsable value makes its clause false, and numbers parse with the
				// invariant culture. Any true clause flags the transaction. False is also written,
				// which replaces an earlier flag. Example: amount "0.50" flags it even when
				// hasVoid is "false".
				transaction.IsSuspicious =
					(bool.TryParse(hasVoidStr, out var hasVoid) && hasVoid) ||
					(decimal.TryParse(amountStr, NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) && amount < 1) ||
					(decimal.TryParse(voidAmountStr, NumberStyles.Number, CultureInfo.InvariantCulture, out var voidAmount) && voidAmount > 5);
			}
			else
			{
				throw new ArgumentException("Invalid Suspicious Parameters type.", nameof(param));
			}
		}
	}
}
