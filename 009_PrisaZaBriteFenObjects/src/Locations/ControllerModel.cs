/*
 * Controller model entity with named defaults; DEFAULT_MODEL_ID is the model ID that
 * Location.GetController prefers when it is called with no ID.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class ControllerModel : DBObject
    {
        public const string DEFAULT_MODEL = "Legacy360iQ";
        public const long DEFAULT_MODEL_ID = 1;

        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}]", GetType().Name, ID, Name);
        }
    }
}
