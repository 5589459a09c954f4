/*
 * Builds the smallest object graph a pre-parser needs and hooks into ParserEventModule. Each
 * request the module raises is turned into a T by the record function and kept in Sent. The
 * constructor wires the location, controller and register, installs a configuration, then
 * subscribes Collect to all five send events, which Dispose removes again. Because the module is
 * one shared instance, each harness must be disposed before the next one is made.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using PrisaZa.EZ360Parser.PreParser.Modules;

namespace PrisaZa.Tests.Shared
{
    /// <summary>
    /// One location with one controller and one register in a Repository, a loaded configuration on
    /// ParserEventModule, and every send of ParserEventModule recorded in Sent (as record makes it).
    /// </summary>
    internal abstract class ParserHarness<T> : IDisposable
    {
        public static readonly DateTime Time = new DateTime(2024, 3, 5, 10, 15, 0);

        protected static readonly BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// GetInstance returns the shared module, so subscriptions made here outlive the harness
        /// unless Dispose removes them.
        /// </summary>
        protected readonly ParserEventModule Events = ParserEventModule.GetInstance();

        private readonly Func<ISendEventArgs, T> _record;

        protected ParserHarness(Location location, int controllerId, Register register, int processId, Func<ISendEventArgs, T> record)
        {
            _record = record;
            Location = location;
            // The controller is linked both ways: it is added to the location and also set on the
            // register.
            var controller = new Controller { ID = controllerId, Location = location, Model = new ControllerModel { ID = 1 } };
            location.Controllers.Add(controller);
            register.Controller = controller;
            Register = register;
            Repository.Locations.Add(location.ID, location);
            Repository.Registers.Add(register.ID, register);

            // The configuration the controller would have loaded from configuration.json.
            Configuration = new PreParserConfiguration { ProcessID = processId };
            ConfigurationModule = new ConfigurationModule();
            // Setting the private _configuration field by reflection installs the configuration
            // without reading any file.
            typeof(ConfigurationModule).GetField("_configuration", Private).SetValue(ConfigurationModule, Configuration);
            // This must come after the field assignment, so the module is handed over with its
            // configuration already in place.
            Events.InitializeConfigModule(ConfigurationModule);

            Events.SendTransaction += Collect;
            Events.SendCashOperation += Collect;
            Events.SendTimeClock += Collect;
            Events.SendReport += Collect;
            Events.SendData += Collect;
        }

        public Repository Repository { get; } = new Repository();
        public Location Location { get; }
        public Register Register { get; }
        public PreParserConfiguration Configuration { get; }
        public List<T> Sent { get; } = new List<T>();

        protected ConfigurationModule ConfigurationModule { get; }

        public virtual void Dispose()
        {
            Events.SendTransaction -= Collect;
            Events.SendCashOperation -= Collect;
            Events.SendTimeClock -= Collect;
            Events.SendReport -= Collect;
            Events.SendData -= Collect;
        }

        protected void Collect(object sender, ISendEventArgs e)
        {
            // The lock keeps concurrent sends from corrupting the list.
            lock (Sent)
            {
                Sent.Add(_record(e));
            }
        }
    }
}
