/*
 * Base class for record types read from a DataRow. Each subclass constructor maps column positions
 * to property names through WriteValue, which parses the text by the property's type via
 * reflection. SetChecksum then hashes the whole row into Checksum. Type exposes RecordTypeID cast
 * to the RecordType enum.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Data;
using System.Reflection;
using System.Globalization;

namespace PrisaZa.BriteFen.Objects.Transactions.ProfiTrackTransactions.Records
{
    public abstract class Record
    {
        private string[] dateformats = new string[]
        {
            "dd/MM/yyyy HH:mm:ss", "dd-MM-yyyy HH:mm:ss", "dd-MM-yyyy", "HH:mm:ss"
        };

        public RecordType Type
        {
            get
            {
                return (RecordType)RecordTypeID;
            }
        }

        public int RecordTypeID { get; set; }

        public ulong Checksum { get; set; }

        /// <summary>
        /// propertyName must exactly match a public property, since GetProperty is case sensitive
        /// and a miss throws outside the try. Empty text, including DBNull, leaves the default
        /// value. Parse failures are only logged, and property types other than the five handled
        /// are skipped.
        /// </summary>
        protected virtual void WriteValue(DataRow row, int position, string propertyName)
        {
            string dataValue = row[position].ToString();
            PropertyInfo objProperty = GetType().GetProperty(propertyName);
            Type objType = objProperty.PropertyType;
            try
            {
                if (dataValue != "" && dataValue != null)
                {
                    if (objType == typeof(int))
                    {
                        objProperty.SetValue(this, int.Parse(dataValue));
                    }
                    else if (objType == typeof(string))
                    {
                        objProperty.SetValue(this, dataValue);
                    }
                    else if (objType == typeof(double))
                    {
                        objProperty.SetValue(this, double.Parse(dataValue, CultureInfo.InvariantCulture));
                    }
                    else if (objType == typeof(bool))
                    {
                        // Only the exact text "1" gives true; "true" or "0" give false.
                        objProperty.SetValue(this, dataValue.Equals("1"));
                    }
                    else if (objType == typeof(DateTime))
                    {
                        DateTime parsedDateTime;
                        // A value matching none of the four formats leaves the property unchanged;
                        // the time-only format takes the current date.
                        if (DateTime.TryParseExact(dataValue, this.dateformats, CultureInfo.InvariantCulture, DateTimeStyles.None, out parsedDateTime))
                        {
                            objProperty.SetValue(this, parsedDateTime);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error parsing value at " + propertyName + ": " + ex.Message);
            }

        }

        /// <summary>
        /// Joins every column's text with no separator and ASCII-encodes it, so rows whose texts
        /// join to the same string share a checksum. The first 8 bytes of the MD5 digest are then
        /// read as a ulong in machine byte order.
        /// </summary>
        protected void SetChecksum(DataRow dataRow)
        {
            string ret = "";
            foreach (object item in dataRow.ItemArray)
            {
                ret += item.ToString();
            }

            using (MD5 md5 = MD5.Create())
            {
                byte[] originalBytes = Encoding.ASCII.GetBytes(ret);
                ulong checksum;

                checksum = BitConverter.ToUInt64(md5.ComputeHash(originalBytes), 0);
                Checksum = checksum;
            }
        }
    }
}
