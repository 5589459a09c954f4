/*
 * Splits one message into groups keyed by number and payment total, where each child element of
 * the message carries chk_num, uws_trans_num and pymnt_ttl tags. The first child sets the
 * reference check number and payment, and each differing child produces a group. Every group
 * becomes a trimmed deep copy in the returned list, while the original message is trimmed in place
 * to the reference group, so callers must keep using the mutated original.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Micros.Models.Helpers
{
	public static class MessageExtractor
	{
	    public static List<XElement> Process(XElement message)
	    {
	        var result = new List<XElement>();
	        var addInfos = new List<NumberInfo>();
	        // Reference values come from the first child's first node, and a missing tag becomes
	        // an empty string. An empty chkNumber skips all splitting, so the method returns an
	        // empty list and leaves message unchanged.
	        var chkNumber = ((message.FirstNode as XElement)?.FirstNode as XElement)?.Element("chk_num")?.Value ?? string.Empty;
            var uwsNumber = ((message?.FirstNode as XElement)?.FirstNode as XElement)?.Element("uws_trans_num")?.Value ?? string.Empty;
	        var pymnt_ttl = ((message?.FirstNode as XElement)?.FirstNode as XElement)?.Element("pymnt_ttl")?.Value ?? string.Empty;

            if (!string.IsNullOrEmpty(chkNumber))
            {
                foreach (var element in message.Elements())
                {
                    // Each child's last node is cast to XElement, so a child whose last node is
                    // text throws InvalidCastException.
                    var number = ((XElement)element?.LastNode)?.Element("chk_num")?.Value ?? string.Empty;
                    var payment = ((XElement)element?.LastNode)?.Element("pymnt_ttl")?.Value ?? string.Empty;
                    var uws_number = ((XElement)element?.LastNode)?.Element("uws_trans_num")?.Value ?? string.Empty;

                    // A child without chk_num is grouped by uws_trans_num, and a child with a
                    // different chk_num is grouped by that number. A child with a matching chk_num
                    // but a different payment is grouped by uws_trans_num when present, otherwise
                    // by chk_num. Children that match both reference values add nothing. The Any
                    // checks keep one entry per type, number and payment.
                    if (string.IsNullOrEmpty(number))
                    {
                        if (!addInfos.Any(x => x.Number == uws_number 
                        && x.Type == "UWS"
                        && x.PaymentTotal == payment))
                        {
                            addInfos.Add(new NumberInfo()
                            {
                                Number = uws_number,
                                Type = "UWS",
                                PaymentTotal = payment
                            });
                        }
                    }
                    else if (number != chkNumber)
                    {
                        if (!addInfos.Any(x => x.Number == number 
                        && x.Type == "CHK"
                        && x.PaymentTotal == payment))
                        {
                            addInfos.Add(new NumberInfo()
                            {
                                Number = number,
                                Type = "CHK",
                                PaymentTotal = payment
                            });
                        }
                    }
                    else if (number == chkNumber
                        && payment != pymnt_ttl
                        && !addInfos.Any(x => x.Number == (string.IsNullOrEmpty(uws_number) ? number : uws_number)
                        && x.Type == (string.IsNullOrEmpty(uws_number) ? "CHK" : "UWS")
                        && x.PaymentTotal == payment))
                    {
                        addInfos.Add(new NumberInfo()
                        {
                            Number = string.IsNullOrEmpty(uws_number) ? number : uws_number,
                            Type = string.IsNullOrEmpty(uws_number) ? "CHK" : "UWS",
                            PaymentTotal = payment
                        });
                    }
                }
            }

            // Example: children (chk 12, pay 5), (chk 12, pay 5), (chk 13, pay 7) and (no chk, uws
            // 4, pay 2) with reference 12/5 yield groups CHK 13/7 and UWS 4/2. The result holds
            // one copy per group containing only its matching child, and message keeps the two
            // 12/5 children.
            if (addInfos.Count != 0)
            {
                foreach (var addNumberInfo in addInfos)
                {
                    var message2 = new XElement(message);

                    switch (addNumberInfo.Type)
                    {
                        case "UWS":
                            // Removal compares the raw tag values, which are null for a missing
                            // tag. A child that lacks the tag therefore never matches and is
                            // removed, even when the group number is empty.
                            message2.Elements().Where(x => ((XElement)x?.LastNode)?.Element("uws_trans_num")?.Value != addNumberInfo.Number
                                || ((XElement)x?.LastNode)?.Element("pymnt_ttl")?.Value != addNumberInfo.PaymentTotal).Remove();
                            result.Add(message2);
                            break;
                        case "CHK":
                            message2.Elements().Where(x => ((XElement)x?.LastNode)?.Element("chk_num")?.Value != addNumberInfo.Number
                                || ((XElement)x?.LastNode)?.Element("pymnt_ttl")?.Value != addNumberInfo.PaymentTotal).Remove();
                            result.Add(message2);
                            break;
                    }
                }

                if (!string.IsNullOrEmpty(chkNumber))
                {
                    message.Elements().Where(x => ((XElement)x?.LastNode)?.Element("chk_num")?.Value != chkNumber
                    || ((XElement)x?.LastNode)?.Element("pymnt_ttl")?.Value != pymnt_ttl).Remove();

                }
                else if(!string.IsNullOrEmpty(uwsNumber))
                {
                    message.Elements().Where(x => ((XElement)x?.LastNode)?.Element("uws_trans_num")?.Value != uwsNumber
                    || ((XElement)x?.LastNode)?.Element("pymnt_ttl")?.Value != pymnt_ttl).Remove();

                }
            }

            return result;
        }
	}

    /// <summary>
    /// Describes one split-off group: Type is CHK or UWS and says which tag Number is matched
    /// against, and PaymentTotal is matched against pymnt_ttl.
    /// </summary>
    public class NumberInfo
    {
        public string Number { get; set; }
        public string Type { get; set; }
        public string PaymentTotal { get; set; }
    }
}
