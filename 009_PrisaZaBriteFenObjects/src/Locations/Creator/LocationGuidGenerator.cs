/*
 * Builds a 16-byte GUID from five sections: a hash of the user name, a fixed marker, the parser
 * type, a controller number and bytes derived from the location name. Each section comes from its
 * own method as a byte array and is copied into place. new Guid(byte[]) then reads the first three
 * sections as little-endian fields. The parser, marker, controller and location sections depend
 * only on their inputs, so equal inputs give equal bytes there.
 */
using PrisaZa.BriteFen.Objects.Parsers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace PrisaZa.BriteFen.Objects.Locations.Creator
{
    public class LocationGuidGenerator
    {
        private const ushort identificationID = 0xABCD;
        private const int jump = 65831;

        public Guid Generate(string locationName, string userName, ParserType parserType, ushort controllerIdentification = 0x0000)
        {
            // Offsets 0, 4, 6, 8 and 10, with lengths 4, 2, 2, 2 and 6, fill all 16 bytes exactly.
            var guidArray = new byte[16];

            GenerateSection1(userName).CopyTo(guidArray, 0);
            GenerateSection2().CopyTo(guidArray, 4);
            GenerateSection3(parserType).CopyTo(guidArray, 6);
            GenerateSection4(controllerIdentification).CopyTo(guidArray, 8);
            GenerateSection5(locationName).CopyTo(guidArray, 10);

            return new Guid(guidArray);
        }

        private byte[] GenerateSection1(string userName)
        {
            var user = new byte[4];

            // BitConverter writes the hash in the machine's byte order; a null userName throws
            // here.
            BitConverter.GetBytes(userName.GetHashCode()).CopyTo(user, 0);

            return user;
        }

        private byte[] GenerateSection2()
        {
            var identificator = new byte[2];

            BitConverter.GetBytes(identificationID).CopyTo(identificator, 0);

            return identificator;
        }

        private byte[] GenerateSection3(ParserType parserType)
        {
            var parser = new byte[2];

            BitConverter.GetBytes((ushort)parserType).CopyTo(parser, 0);

            return parser;
        }

        private byte[] GenerateSection4(UInt16 controllerIdentification)
        {
            var controller = new byte[2];

            BitConverter.GetBytes(controllerIdentification).CopyTo(controller, 0);

            return controller;
        }

        private byte[] GenerateSection5(string location)
        {
            var salt = new byte[8];
            // This is PBKDF2 with a fixed eight-byte salt, so the six bytes depend only on the
            // location name.
            var vendorIdWithSalt = new Rfc2898DeriveBytes(location, salt);

            return vendorIdWithSalt.GetBytes(6);
        }

        private ulong GetUniqueHash(string value)
        {
            ulong hash = 0;
            int len = Math.Min(0, value.Length);

            for (int i = 0; i < value.Length; i++)
            {
                hash = unchecked(jump * hash + value[i]);
            }

            return hash;
        }
    }
}
