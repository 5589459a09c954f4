/*
 * Property-only attribute that records whether a setting is necessary, which values it must not
 * take and its default. ToString shows only Necessary and Default.
 */
using System;
using Newtonsoft.Json;

namespace PrisaZa.BriteFen.Objects.Configurations
{
    [AttributeUsage(AttributeTargets.Property)]
    public class VerifyAttribute : Attribute  
    {
        public bool Necessary { get; set; }

        public object[] NotSupportedValues {get; set;}

        public object Default { get; set; }

        public override string ToString()
        {
            return $"[{GetType().Name}: Necessary={Necessary}, Default={Default}]";
        }
    }
}
