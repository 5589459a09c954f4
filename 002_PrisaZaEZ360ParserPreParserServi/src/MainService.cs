/*
 * Windows service host for the pre-parser. OnStart creates and initializes a MainProcess and, if
 * initialization succeeds, sets up the control center link before starting processing. OnStop
 * stops processing and the link. StartService lets a caller run the same start path outside the
 * service control manager. Reports from ControlCenterService are routed to Log by severity, and
 * receipts it receives are passed to MainProcess.SendTextOverlay. The MainProcess_* handlers turn
 * parser information, configuration and repository events into log lines.
 */
using PrisaZa.EZ360Parser.PreParser;
using PrisaZa.EZ360Parser.PreParser.Events;
using PrisaZa.EZ360Parser.PreParserService.ControlCenterServiceInterface;
using PrisaZa.BriteFen.Configurations;
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Communication;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Parsers.Events;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.ServiceProcess;
using System.Reflection;

namespace PrisaZa.EZ360Parser.PreParserService
{
    internal class MainService : ServiceBase
    {
        /// <summary>
        /// Null until StartParser and again after StopParser.
        /// </summary>
        private MainProcess _mainProcess;
        /// <summary>
        /// Created only when MainProcess supplies a ControlCenterServiceURL and left null
        /// otherwise, which StopControllerConnection checks before calling Stop.
        /// </summary>
        private ControlCenterService _controlCenterService;

        private IContainer components;

        public MainService()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Also disposes the parser process if one still exists, which is the case when the service
        /// is disposed without OnStop having cleared it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (_mainProcess != null)
            {
                _mainProcess.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs the same start path as the service control manager would. The args are logged
        /// joined by "; ", so {"-console","x"} is logged as "-console; x".
        /// </summary>
        public void StartService(string[] args)
        {
            Log.Info($"Start service: {ServiceName}, args: {string.Join("; ", args) }.");
            OnStart(args);
        }

        protected override void OnStart(string[] args)
        {
            Log.Info($"Version: {FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion}.");
            Log.Info($"Starting {ServiceName}.....");

            StartParser();
            
            Log.Info("Started.");
        }

        /// <summary>
        /// StopParser already stops the controller link when processing was running. The second
        /// StopControllerConnection covers the case where it was not; on an already stopped
        /// ControlCenterService, Stop only reports and returns.
        /// </summary>
        protected override void OnStop()
        {
            Log.Info("Stopping...");

            StopParser();

            Log.Info("Stopped.");

            StopControllerConnection();

            Log.Info("[ControlCenterService] Stopped.");
        }

        /// <summary>
        /// The controller link is set up only after Initialize succeeds, because its settings are
        /// read from MainProcess, and it is set up before Start. If initialization fails,
        /// StopParser disposes the half-built process.
        /// </summary>
        private void StartParser()
        {
            _mainProcess = new MainProcess();
                        
            if (_mainProcess.Initialize())
            {
                StartControllerConnection();

                _mainProcess.Start();
            }
            else
            {
                Log.Error("Parser hasn't initialized.");
                StopParser();
            }
        }

        /// <summary>
        /// Disposes and clears _mainProcess whether or not it was processing, so a later
        /// StartParser builds a new one. The controller link is stopped only in the processing
        /// branch.
        /// </summary>
        private void StopParser()
        {
            if (_mainProcess != null)
            {
                if(_mainProcess.IsProcessing)
                {
                    StopControllerConnection();
                    _mainProcess.Stop();                    
                }
                else
                {
                    Log.Warn("Parser is not working.");
                }

                _mainProcess.Dispose();
                _mainProcess = null;
            }
            else
            {
                Log.Warn("Parser is not initialized.");
            }
        }

        private void StartControllerConnection()
        {
            try
            {
                // A null URL means no control center is configured. That case is logged as a
                // warning instead of throwing, so the parser still starts without it.
                if (_mainProcess?.ControlCenterServiceURL != null)
                {
                    // The service name comes from application settings, not from this
                    // ServiceBase's ServiceName, and the version is the executing assembly's file
                    // version.
                    var setttings = new ControlCenterServiceSettings(
                        _mainProcess?.ControlCenterServiceURL,
                        _mainProcess?.HubName,
                        _mainProcess.HubReconnectionTries,
                        _mainProcess.HubReconnectionDelay,
                        Properties.Settings.Default.ServiceName,
                        FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion,
                        _mainProcess.UseWebSocket);

                    _controlCenterService = new ControlCenterService(setttings);
                    _controlCenterService.OnReport += ControlCenterService_OnReport;
                    _controlCenterService.OnReceiptReceived += ControlCenterService_OnReceiptReceived;

                    // Init returns before any connection attempt, so the "Started" line below
                    // means the worker thread was launched, not that the hub was reached.
                    _controlCenterService.Init();

                    Log.Info("[ControlCenterService] Started.");
                }
                else
                {
                    Log.Warn("[ControlCenterService] Not configured (ControlCenterServiceURL=null).");
                }
            }
            catch (Exception ex)
            {
                // Errors while building the link are logged and swallowed, so parser start-up
                // continues.
                Log.Error("[ControlCenterService] " + ex.Message);
            }
        }

        private void StopControllerConnection()
        {
            try
            {
                if (_controlCenterService != null)
                {
                    _controlCenterService.Stop();
                }
            }
            catch (Exception ex)
            {
                Log.Error("[ControlCenterService] " + ex.Message);
            }
        }

        /// <summary>
        /// Maps each ControlCenterService level to the Log method of the same severity; any other
        /// value is logged as info.
        /// </summary>
        private void ControlCenterService_OnReport(object sender, CCSEventArgs e)
        {
            switch (e.InformationLevel)
            {
                case Level.TRACE:
                    Log.Trace(e.Message);
                    break;
                case Level.INFORMATION:
                    Log.Info(e.Message);
                    break;
                case Level.WARNING:
                    Log.Warn(e.Message);
                    break;
                case Level.ERROR:
                    Log.Error(e.Message);
                    break;
                case Level.FATAL:
                    Log.Fatal(e.Message);
                    break;
                default:
                    Log.Info(e.Message);
                    break;
            }            
        }

        /// <summary>
        /// Raised by ControlCenterService when an action with the subject "Receipt" arrives, and
        /// passes the deserialized message on to the parser.
        /// </summary>
        private void ControlCenterService_OnReceiptReceived(object sender, ReceiptReceivedEventArgs e)
        {
            _mainProcess.SendTextOverlay(e.Message);
        }

        private void MainProcess_ShowInformation(object sender, ParserInformationEventArgs args)
        {
            switch (args.Priority)
            {
                case InformationPriority.TRACE:
                    Log.Trace(args.Information);
                    break;
                case InformationPriority.INFORMATION:
                    Log.Info(args.Information);
                    break;
                case InformationPriority.WARNING:
                    Log.Warn(args.Information);
                    break;
                case InformationPriority.ERROR:
                    Log.Error(args.Information);
                    break;
                case InformationPriority.FATAL:
                    Log.Fatal(args.Information);
                    break;
                default:
                    Log.Info(args.Information);
                    break;
            }            
        }

        /// <summary>
        /// Calls StartControllerConnection, which builds a new ControlCenterService and assigns it
        /// to _controlCenterService, then logs the main settings of the loaded configuration, one
        /// per line.
        /// </summary>
        private void MainProcess_ConfigurationLoaded(object sender, ParserConfigEventArgs args)
        {
            StartControllerConnection();

            PreParserConfiguration configuration = args.Config;
            Log.Info($"PROCESS ID: {configuration.ProcessID}");
            Log.Info($"AUTO RECOGNIZE: {configuration.AutoRecognize.ToString()}");
            Log.Info($"ACTIVE PARSER: {configuration.ParserType}");
            Log.Info($"OBJECTS CONNECTION STRING: {configuration.ObjectsConnectionString}");
            Log.Info($"OBJECTS COMMUNICATION STRING: {configuration.CommunicationConnectionString}");
            Log.Info($"TIMER INTERVAL [ms]: {configuration.TimerInterval}");
            Log.Info($"DATABASE TIMEOUT [s]: {configuration.DatabaseTimeout}");
            Log.Info($"DATABASE TIMEOUT INTERVAL [s]: {configuration.DatabaseTimeoutInterval}");
            Log.Info($"DELAY AFTER DATABASE ERROR [s]: {configuration.DelayAfterDatabaseError}");
            Log.Info($"ROWS: {configuration.Rows}");
            Log.Info($"DELAY DELETE NOT SERVED TRANSACTIONS [h]: {configuration.DelayDeleteNotServedTransaction}");
            Log.Info($"WEBSERVICE (TRANSACTIONS): {configuration.TransactionWebservice}");
            Log.Info($"WEBSERVICE (ACTIONS): {configuration.ActionWebservice}");
            Log.Info($"WEBSERVICE (CASH OPER.): {configuration.CashOperationWebservice}");
            Log.Info($"SENDER TIME INTERVAL [ms]: {configuration.SenderTimerInterval}");
            Log.Info($"MAX ROWS TO SEND: {configuration.MaxRowsToSend}");
            Log.Info($"MAX SENDER QUEUES: {configuration.MaxSenderQueues}");
            Log.Info($"COMPRESS WEB REQUEST: {configuration.CompressWebRequest}");
        }

        /// <summary>
        /// Logs how many items of each kind the loaded repository holds. Registers and Employees
        /// are counted with LINQ Count(), the others through a Count property.
        /// </summary>
        private void MainProcess_RepositoryLoaded(object sender, ParserRepositoryEventArgs args)
        {
            Repository repository = args.Repository;
            Log.Info($"BRANDS: {repository.Brands.Count}");
            Log.Info($"LOCATIONS: {repository.Locations.Count}");
            Log.Info($"REGISTERS: {repository.Registers.Count()}");
            Log.Info($"EMPLOYEES: {repository.Employees.Count()}");
            Log.Info($"PRODUCT CATEGORIES: {repository.ProductCategories.Count}");
            Log.Info($"PRODUCT SUBCATEGORIES: {repository.ProductSubcategories.Count}");
            Log.Info($"PRODUCTS: {repository.Products.Count}");
            Log.Info($"DISCOUNT CATEGORIES: {repository.DiscountCategories.Count}");
            Log.Info($"DISCOUNTS: {repository.Discounts.Count}");
            Log.Info($"PAYMENT TYPES: {repository.Payments.Count}");
            Log.Info($"TAX TYPES: {repository.Taxes.Count}");
        }
        
        /// <summary>
        /// Sets the ServiceBase name used in log lines; the name the service is installed under is
        /// set separately in ProjectInstaller.
        /// </summary>
        private void InitializeComponent()
        {
            ServiceName = "MainService";
        }
    }
}
