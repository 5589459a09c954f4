/*
 * Owns a single Sender, feeds it the parsed messages raised by the parser event module, and runs a
 * background loop that makes it send in batches. CreateSender builds the sender from configuration
 * and subscribes the handlers. StartSender launches DoWork on a task, and StopSender cancels the
 * loop and blocks until DoWork signals that it has finished. The loop ends by itself once the
 * sender reports empty, and the next added message starts it again, so it runs only while there is
 * queued work. Statistics events go to the statistics module and sent-status updates go to the
 * repository module's communication database. CleanUp unsubscribes and disposes the sender only
 * when the loop is not running.
 */
using PrisaZa.EZ360Parser.PreParser.Senders;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using PrisaZa.BriteFen.Objects.Parsers.Events;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    /// <summary>
    /// This module is used for controlling instance of sender class and passing sender
    /// statistics to the statistics module.
    /// </summary>
    internal class SenderControllerModule
    {
        private const string ModuleName = "SENDER";
        /// <summary>
        /// The logger is static, so each new instance's constructor replaces the logger used by all
        /// instances.
        /// </summary>
        private static ILogging _logger;
        private Sender _sender;
        private Task _senderTask;
        private CancellationTokenSource _tokenSource;
        /// <summary>
        /// A new source is created on each StartSender. DoWork keeps its own copy, so a later start
        /// does not change which signal an older loop completes.
        /// </summary>
        private TaskCompletionSource<bool> _senderDone;
        private RepositoryControllerModule _repositoryControllerModule;
        private StatisticsModule _statisticsModule;
        private EventModule _eventModule;
        private ParserEventModule _parserEventModule;
        /// <summary>
        /// This is in milliseconds. DoWork waits this long for more messages when fewer rows than a
        /// batch are queued. CreateSender overwrites it from configuration.
        /// </summary>
        private int _senderTimerInterval = 10000;
        
        public SenderControllerModule (RepositoryControllerModule repositoryControllerModule, StatisticsModule statisticsModule)
        {
            _logger = new ModuleLogger(ModuleName);

            _eventModule = EventModule.GetInstance();
            _parserEventModule = ParserEventModule.GetInstance();
            _repositoryControllerModule = repositoryControllerModule;
            _statisticsModule = statisticsModule;
        }

        /// <summary>
        /// Check if sender is initialized.
        /// </summary>
        public Boolean SenderIsInitialized
        {
            // This stays true after the loop stops; only CleanUp clears it. Until then
            // CreateSender refuses to build a second sender.
            get { return _sender != null; }
        }

        /// <summary>
        /// Check if sender is running.
        /// </summary>
        public Boolean SenderIsRunning { get; private set; }

        /// <summary>
        /// Check if sender is waiting for it to start.
        /// </summary>
        public Boolean SenderStartPending { get; private set; }

        /// <summary>
        /// Check if sender is waiting for webservice.
        /// </summary>
        public Boolean SenderIsWaitingForWebservice
        {
            // This reads directly from the sender, so call it only after CreateSender has
            // succeeded.
            get { return _sender.IsWaitingForWebservice; }
        }

        /// <summary>
        /// Check if sender is empty.
        /// </summary>
        public Boolean SenderIsEmpty
        {
            // DoWork uses this to end the loop. Like the property above, it needs a created
            // sender.
            get { return _sender.IsEmpty; }
        }

        /// <summary>
        /// Create sender instace.
        /// </summary>
        /// <param name="config">Configuration of Parser.</param>
        public Boolean CreateSender(PreParserConfiguration config)
        {
            if (SenderIsInitialized)
            {
                _logger.Warning("Sender is already initialized.");

                return false;
            }
            else
            {
                try
                {
                    _logger.Information("Creating sender.");

                    _sender = new Sender(config.SenderTimerInterval, config.MaxRowsToSend, config.MaxSenderQueues, config.CompressWebRequest)
                    {
                        ActionsWebserviceAddress = config.ActionWebservice,
                        CashOperationsWebserviceAddress = config.CashOperationWebservice,
                        TimeClocksWebserviceAddress = config.TimeClockWebservice,
                        ReportsWebserviceAddress = config.ReportWebservice,
                        TransactionsWebserviceAddress = config.TransactionWebservice,
                        DataWebserviceAddress = config.DataWebservice
                    };

                    _senderTimerInterval = config.SenderTimerInterval;

                    // Handlers are attached only after construction succeeds. If the constructor
                    // or an initializer throws, _sender stays null and nothing is subscribed.
                    _eventModule.ShowStatistics += SenderShowStatistics;
                    _eventModule.UpdateMessageStatus += SenderUpdateMessageStatus;
                    
                    // All six parser send events go to the same handler. It queues the message and
                    // starts the loop if the loop is idle.
                    _parserEventModule.SendTransaction += SenderAddMessage;
                    _parserEventModule.SendAction += SenderAddMessage;
                    _parserEventModule.SendCashOperation += SenderAddMessage;
                    _parserEventModule.SendTimeClock += SenderAddMessage;
                    _parserEventModule.SendReport += SenderAddMessage;
                    _parserEventModule.SendData += SenderAddMessage;

                    _logger.Information("Sender was created successfully.");

                    return true;
                }
                catch (Exception ex)
                {
                    _logger.Error("Error occured", ex);
                    _logger.Error("Can't create sender.");

                    return false;
                }
            }
        }

        /// <summary>
        /// Start sender.
        /// </summary>
        public Boolean StartSender()
        {
            // The flag is set before the checks, so SenderAddMessage skips its own StartSender
            // call while the task is still being scheduled. Every failing branch clears it, and
            // DoWork clears it once the loop begins.
            SenderStartPending = true;
            if (SenderIsInitialized)
            {
                if (!SenderIsRunning)
                {
                    try
                    {
                        _tokenSource = new CancellationTokenSource();
                        _senderDone = new TaskCompletionSource<bool>();
                        // _senderTask completes as soon as DoWork reaches its first await, so it
                        // does not track the loop; _senderDone does.
                        _senderTask = Task.Factory.StartNew(() => { DoWork(_tokenSource.Token); });

                        _logger.Information("Sender started successfully.");

                        return true;
                    }
                    catch (Exception ex)
                    {
                        _logger.Error("Error occured", ex);
                        _logger.Error("Sender cannot be started because of an internal error.");

                        SenderStartPending = false;
                        return false;
                    }
                }
                else
                {
                    // The loop is already running, so this returns false and clears the pending
                    // flag set above.
                    SenderStartPending = false;
                    return false;
                }
            }
            else
            {
                _logger.Warning("Sender is not initialized.");

                SenderStartPending = false;
                return false;
            }
        }

        /// <summary>
        /// Stop sender.
        /// </summary>
        public void StopSender()
        {
            _logger.Warning("Sender stop was requested.");

            // If the loop has already ended on its own because the sender was empty, there is
            // nothing to cancel and the call returns without waiting.
            if (SenderIsRunning)
            {
                _tokenSource.Cancel();
                // Because DoWork is async void, this waits on the completion signalled by DoWork
                // when the loop has stopped.
                _senderDone.Task.Wait();
            }
            else
            {
                _logger.Warning("Sender is not running.");
            }
        }

        /// <summary>
        /// This method causes, that sender will send messages in the configured interval. This method works
        /// like timer.
        /// </summary>
        public async void DoWork(CancellationToken cancellationToken)
        {
            // The source is captured before the first await, so the completion below goes to the
            // source created by the StartSender call that launched this loop.
            var senderDone = _senderDone;
            SenderStartPending = false;
            SenderIsRunning = true;

            try
            {
                while (true)
                {
                    // This is checked before cancellation, so an empty sender ends the loop with
                    // the trace message rather than as a requested stop.
                    if (SenderIsEmpty)
                    {
                        _logger.Trace("Sender was stopped because it is empty.");
                        break;
                    }

                    // On cancellation the loop exits once the sender is empty or the web service
                    // has stopped answering; otherwise it keeps sending until the queues drain.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        if (_sender.IsEmpty || _sender.IsWaitingForWebservice)
                        {
                            // This throws OperationCanceledException, which the outer catch logs
                            // as a stop at request.
                            cancellationToken.ThrowIfCancellationRequested();
                        }
                        else
                        {
                            _logger.Information("Sender is stopping but is not yet empty.");
                        }
                    }

                    // For example, with MaxRowsToSend 100 and 40 rows queued, the loop waits one
                    // interval and then sends. With 100 or more rows queued, it sends at once.
                    if (_sender.AllQueuesLenght < _sender.MaxRowsToSend)
                    {
                        _logger.Information("Sender is waiting for more messages.");
                        try
                        {
                            // Cancellation cuts the wait short. The exception is swallowed here so
                            // the queued rows are still sent below before the next cancellation
                            // check.
                            await Task.Delay(_senderTimerInterval, cancellationToken);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }

                    // This runs after every wait, or at once when a full batch is queued. An
                    // exception from it ends the loop through the general catch.
                    _sender.PrepareAndSend();
                }
            }
            catch (OperationCanceledException)
            {
                _logger.Information("Sender was stopped at request.");
            }
            catch (Exception ex)
            {
                _logger.Error("Error occured", ex);
                _logger.Error("Sender was stopped because of an error.");
            }

            // This is reached on every exit path, errors included. StopSender's wait returns, and
            // a later added message can start a new loop.
            SenderIsRunning = false;
            senderDone?.TrySetResult(true);
        }

        /// <summary>
        /// Cleanup.
        /// </summary>
        public void CleanUp()
        {
            // Nothing happens while the loop runs, so call StopSender first. Otherwise the
            // handlers stay attached and the sender is kept.
            if (SenderIsInitialized && !SenderIsRunning)
            {
                _eventModule.ShowStatistics -= SenderShowStatistics;
                _eventModule.UpdateMessageStatus -= SenderUpdateMessageStatus;

                _parserEventModule.SendTransaction -= SenderAddMessage;
                _parserEventModule.SendAction -= SenderAddMessage;
                _parserEventModule.SendCashOperation -= SenderAddMessage;
                _parserEventModule.SendTimeClock -= SenderAddMessage;
                _parserEventModule.SendReport -= SenderAddMessage;
                _parserEventModule.SendData -= SenderAddMessage;

                _sender.Dispose();
                _sender = null;
            }
        }

        /// <summary>
        /// This event update statistics when sender send at least one row.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void SenderShowStatistics(object sender,SenderStatisticsEventArgs eventArgs )
        {
            // The counts are added to the statistics module's running totals, not written over
            // them.
            _statisticsModule.LogSentMessages(eventArgs.SentActions, eventArgs.SentCashOperations, eventArgs.SentTimeClocks, eventArgs.SentTransactions, eventArgs.SentRequests);
            _statisticsModule.LogQueueMessages(eventArgs.QueueAction, eventArgs.QueueCashOperation, eventArgs.QueueTimeClock, eventArgs.QueueTransaction, eventArgs.QueueData);
        }
        
        /// <summary>
        /// This method updates status of sent messages in databse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void SenderUpdateMessageStatus(object sender, SenderUpdateMessageStatusEventArgs eventArgs)
        {
            // This needs the repository module to hold an open communication connection, because
            // GetDBCommunication is used without a null check.
            _repositoryControllerModule.GetDBCommunication.UpdateLocalMessagesAsSent(eventArgs.RawDataIDs);
        }

        /// <summary>
        /// This method add Message parsed message into the sender.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void SenderAddMessage(object sender, ISendEventArgs eventArgs)
        {
            // The message is queued before the running check, so a loop started by this call finds
            // it and does not stop at once as empty.
            _sender.AddMessage(eventArgs.Message);

            if(!SenderIsRunning && !SenderStartPending)
            {
                StartSender();
            }
        }
    }
}
