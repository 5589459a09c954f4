/*
 * Records a payment item removed at a given time, along with its order. ToString reads
 * PaymentItem.Name, so it throws if PaymentItem is null.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Payments
{
    public class PaymentDeleted
    {
        public DateTime ChangeDateTime { get; set; }

        public int Order { get; set; }

        public PaymentItem PaymentItem { get; set; }

        public override string ToString()
        {
            return $"[{GetType().Name}: ({Order}) Item={PaymentItem.Name}, ChangeDateTime={ChangeDateTime}]";
        }
    }
}
