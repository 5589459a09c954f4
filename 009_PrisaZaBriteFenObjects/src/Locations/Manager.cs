/*
 * Manager entity tied to a Location. Number is passed through RemoveSpecialCharacters on every
 * set, so reading it back may differ from the assigned value. ToString includes the location's
 * full ToString output.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class Manager : DBObject
    {
        private string _number;
        public const string DEFAULT_NAME = "GENERAL";

        public Location Location { get; set; }

        public string Number
        {
            get
            {
                return _number;
            }
            set
            {
                _number = value.RemoveSpecialCharacters();
            }
        }

        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}, Number={3}, IsNew={4}, Location={5}]", GetType().Name, ID, Name, Number, IsNew, Location);
        }
    }
}
