/*
 * Builds a new controller for a location and registers it in that location's Controllers
 * collection, so both sides see the link.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Locations.Creator
{
    public class ControllerGenerator
    {
        public Controller CreateController(Location location, Guid guid, ControllerModel model, string name, string displayAs = null)
        {
            if (displayAs == null)
            {
                displayAs = name;
            }

            var controller = new Controller
            {
                DisplayAs = displayAs,
                GUID = guid,
                IsNew = true,
                Location = location,
                Model = model,
                Name = name

            };

            // Adding it here is what lets Location.GetController find it; there is no duplicate
            // check, so each call adds another controller.
            location.Controllers.Add(controller);

            return controller;
        }
    }
}
