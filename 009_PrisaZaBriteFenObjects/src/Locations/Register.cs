/*
 * Register entity and its model type; a register belongs to a Controller and carries a GUID, a
 * number, a model and video flags.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class RegisterModel : DBObject
    {
        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}, IsNew={3}]", GetType().Name, ID, Name, IsNew);
        }
    }

    public class Register : DBObject
    {
        public const string DEFAULT_NAME = "DEFAULT REGISTER";
        public Guid GUID { get; set; }
        public Controller Controller { get; set; }
        /// <summary>
        /// CameraNumber and CameraID both start at -1 until set, while Number starts at 0.
        /// </summary>
        public Int16 CameraNumber { get; set; } = -1;
        public int Number { get; set; }
        public bool VideoHQ { get; set; }
        public bool VideoLQ { get; set; }

        public Int64 CameraID { get; set; } = -1;
        public RegisterModel Model { get; set; }

        /// <summary>
        /// Controller and Model are formatted through their own ToString, so the output nests the
        /// controller and its location.
        /// </summary>
        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}, GUID={3}, Number={4}, Model={5}, Controller={6}]", GetType().Name, ID, Name, GUID, Number, Model, Controller);
        }
    }
}
