/*
 * Wraps the JObject that ZensaLixTransactionSuspicious reads; the object is kept as passed and can
 * be replaced later.
 */
namespace PrisaZa.BriteFen.Objects.Suspicious.ZensaLix
{
	using PrisaZa.BriteFen.Objects.Suspicious.Abstraction;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	public class ZensaLixTransactionSuspiciousParams : IParams
	{
		public ZensaLixTransactionSuspiciousParams(JObject json)
		{
			Json = json;
		}

		public JObject Json { get; set; }
	}
}
