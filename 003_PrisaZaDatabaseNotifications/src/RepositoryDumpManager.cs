/*
 * Watches a Dumps folder beside the application for changes to a JSON config whose boolean flags
 * request repository dumps. StartFileWatcher first writes a default config with every flag false,
 * then hooks the watcher. On a change in the folder, HandleFileChanged reads the file into a fresh
 * instance, publishes one event per true flag through a shared event aggregator, and rewrites the
 * file with all flags false. JsonIgnore keeps the watcher, paths, aggregator and logger out of the
 * JSON, so only the public flags round-trip.
 */
using PrisaZa.BriteFen.Objects.Logging.Abstraction;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Threading;

namespace PrisaZa.DatabaseNotifications
{
  class RepositoryDumpManager
  {
    #region File IO - Set Up


    [JsonIgnore]
    private FileSystemWatcher FileSystemWatcher;

    [JsonIgnore]
    private string watchedPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dumps");


    [JsonIgnore]
    private string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dumps", "DumpConfig.txt");


    #endregion


    #region File IO - Properties


    /// <summary>
    /// These public flags are the file's content; each true flag makes PublishDumps send its
    /// matching event, after which the file is reset.
    /// </summary>
    public bool FullRepoDump = false;

    public bool DiscountRepoDump = false;

    public bool EmployeeRepoDump = false;

    public bool LocationRepoDump = false;

    public bool PaymentRepoDump = false;

    public bool ProductRepoDump = false;

    public bool RegisterRepoDump = false;

    public bool TaxRepoDump = false;


    #endregion


    #region File IO - Miscellaneous


    [JsonIgnore]
    private const string WATCHED_FILE_NAME = "DumpConfig.txt";

    [JsonIgnore]
    private const string FILES_DIRECTORY = @"Dumps";

    /// <summary>
    /// Shared retry limit; with a 500 ms pause after each failure, writing or handling gives up
    /// after 5 tries, about 2.5 seconds.
    /// </summary>
    [JsonIgnore]
    private const int MAX_TRY_ATTEMPTS = 5;


    #endregion


    #region File IO - Behavior


    public void CreateDefaultFile()
    {
      if (!Directory.Exists(watchedPath))
      {
        Directory.CreateDirectory(watchedPath);
      }

      // Retries because the file may be held by another process; after five failures the method
      // returns silently with no log.
      var tryCount = 0;
      var succeeded = false;

      while (tryCount < MAX_TRY_ATTEMPTS && !succeeded)
      {
        try
        {
          using (var sw = new StreamWriter(filePath))
          {
            // A freshly constructed instance serializes with every flag false, giving the default
            // content.
            var fileContent = JsonConvert.SerializeObject(new RepositoryDumpManager(), Formatting.Indented);
            sw.Write(fileContent);
          }

          succeeded = true;
        }
        catch (Exception)
        {
          Thread.Sleep(500);
          tryCount++;
        }
      }
    }

    public void StartFileWatcher()
    {
      // Writing the default before the watcher exists raises no Changed event and clears any flags
      // left in an older file.
      CreateDefaultFile();

      FileSystemWatcher = new FileSystemWatcher(watchedPath);
      FileSystemWatcher.Changed += HandleFileChanged;
      FileSystemWatcher.EnableRaisingEvents = true;
    }

    public void StopFileWatcher()
    {
      if (FileSystemWatcher != null)
      {
        FileSystemWatcher.EnableRaisingEvents = false;
        FileSystemWatcher.Changed -= HandleFileChanged;
        FileSystemWatcher.Dispose();
      }    
    }

    private void HandleFileChanged(object source, FileSystemEventArgs e)
    {
      var tryCount = 0;
      var succeeded = false;
      Exception exception = null;

      while (tryCount < MAX_TRY_ATTEMPTS && !succeeded)
      {
        try
        {
          // Raising is paused so the handler's own rewrite of the file does not trigger another
          // handling; it is turned back on after the loop, whether or not handling succeeded.
          FileSystemWatcher.EnableRaisingEvents = false;

          RepositoryDumpManager instance = null;

          using (var sr = new StreamReader(filePath))
          {           
            // Flags go into a new instance, leaving this one's untouched; that instance's
            // aggregator field initializer yields the same shared Instance.
            instance = JsonConvert.DeserializeObject<RepositoryDumpManager>(sr.ReadToEnd());
          }

          instance.PublishDumps();

          using (var sw = new StreamWriter(filePath))
          {
            var serializerSettings = new JsonSerializerSettings()
            {
              ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
              Formatting = Formatting.Indented
            };

            // Resetting to a default instance sets each flag back to false, so an edit leads to
            // one round of dumps.
            var fileContent = JsonConvert.SerializeObject(new RepositoryDumpManager(), serializerSettings);
            sw.Write(fileContent);

          }

          succeeded = true;
        }
        catch (Exception ex)
        {
          // Each failed try logs at Trace; only when all five fail does a Warning with the last
          // exception's message follow.
          logger.Trace($"Error while attempting to handle DumpConfig change. Try: {tryCount}. Exception: {ex.Message}");

          exception = ex;
          Thread.Sleep(500);
          tryCount++;
        }
      }

      if (!succeeded)
      {
        logger.Warning($"Error while attempting to handle DumpConfig change. Exception: {exception.Message}.");
      }

      FileSystemWatcher.EnableRaisingEvents = true;
    }


    #endregion


    #region Publish Logic

    [JsonIgnore]
    private EventBasedCommunication.EventAggregator eventAggregator = EventBasedCommunication.EventAggregator.Instance;

    #endregion


    #region Logging


    [JsonIgnore]
    protected readonly ILogging logger = BriteFen.Objects.Logging.MainLogger.GetLogger;


    #endregion


    /// <summary>
    /// Flags are checked in a fixed order, publishing a new event object for each true one; with
    /// FullRepoDump and TaxRepoDump true, two events go out, full first, then tax.
    /// </summary>
    private void PublishDumps()
    {
      if (FullRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.FullRepoDump());
      }

      if (DiscountRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.DiscountRepoDump());
      }

      if (EmployeeRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.EmployeeRepoDump());
      }

      if (LocationRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.LocationRepoDump());
      }

      if (PaymentRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.PaymentRepoDump());
      }

      if (ProductRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.ProductRepoDump());
      }

      if (RegisterRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.RegisterRepoDump());
      }

      if (TaxRepoDump)
      {
        eventAggregator.Publish(new BriteFen.Objects.RepositoryDumps.TaxRepoDump());
      }
    }

  }
}
