/*
 * Controller entity that ties a GUID, a Location and a ControllerModel together and holds the URL
 * of its interface; ToString nests the model's and the location's own ToString output.
 */
using Newtonsoft.Json;
using System;

namespace PrisaZa.BriteFen.Objects.Locations
{
    public class Controller : DBObject
    {
        public Controller()
        {
        }

        public Guid GUID { get; set; }
        public Location Location { get; set; }
        public string ControllerInterfaceURL { get; set; }

        public ControllerModel Model { get; set; }

        public override string ToString()
        {
            return String.Format("[{0}: ID={1}, Model={2}, Name={3}, Guid={4}, Location={5}]", GetType().Name, ID,Model,Name, GUID, Location);
        }
    }
}
