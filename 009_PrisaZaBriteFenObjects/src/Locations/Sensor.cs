/*
 * Sensor entity belonging to a Controller, with a GUID, a model and a number; ToString nests the
 * model and controller output but leaves out Number.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class Sensor : DBObject
    {
        public const string DEFAULT_NAME = "DEFAULT SENSOR";
        public Guid GUID { get; set; }
        public Controller Controller { get; set; }
        public SensorModel Model { get; set; }
        public int Number { get; set; }

        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Name={2}, GUID={3}, Model={4}, Controller={5}]", GetType().Name, ID,Name, GUID, Model, Controller);
        }
    }
}
