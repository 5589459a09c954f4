/*
 * Table entity placed under a controller, with a Guid, identification text and an optional number.
 */
namespace PrisaZa.BriteFen.Objects.Tables
{
    using PrisaZa.BriteFen.Objects.Locations;
    using System;

    public class Table : DBObject
    {
        #region Implement Properties

        public Guid Guid { get; set; }
        public Controller Controller { get; set; }
        public string Identification { get; set; }
        public int? Number { get; set; }

        #endregion

        /// <summary>
        /// Compares only the controller ID and Name, ignoring Guid and Number. The argument must
        /// not be null.
        /// </summary>
        public bool Equals(Table table)
        {
            if (Controller?.ID == table.Controller?.ID && Name == table.Name)
            {
                return true;
            }
            return false;
        }
    }
}
