/*
 * Holds one static, mutable ServiceDetails list shared across the whole application domain.
 */
using System.Collections.Generic;

namespace PrisaZa.BriteFen.Objects.Communication
{
    public static class ServiceDetailsRepository
    {
        public static List<ServiceDetails> ServiceDetails = new List<ServiceDetails>();
    }
}
