/*
 * Keeps the camera list of the shared repository current by rereading cameras from the objects
 * database on a background task every configured number of minutes. For cameras already listed,
 * only the two video fields are overwritten in place; unknown cameras are added, and none are
 * removed. After an exception the loop waits one interval and starts a fresh task. Cancellation
 * from CleanUp ends both the loop and that restart.
 */
using PrisaZa.BriteFen.Objects;
using PrisaZa.BriteFen.Objects.Configurations;
using PrisaZa.BriteFen.Objects.Locations;
using PrisaZa.BriteFen.Objects.Logging.Abstraction;

using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PrisaZa.EZ360Parser.PreParser.Modules
{
    internal class SynchronizationModule
    {
        private const string ModuleName = "SYNCHRONIZATION";
        private ILogging _logger;
        private RepositoryControllerModule _repositoryControllerModule;

        /// <summary>
        /// One source serves the module's whole lifetime. Once CleanUp cancels it, Initialize
        /// starts a loop that exits at once.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;

        public SynchronizationModule(RepositoryControllerModule repositoryControllerModule)
        {
            _logger = new ModuleLogger(ModuleName);
            _repositoryControllerModule = repositoryControllerModule;
            _cancellationTokenSource = new CancellationTokenSource();
        }

        /// <summary>
        /// Initializes synchronization module.
        /// </summary>
        /// <param name="config">PreParser configuration</param>
        public Boolean Initialize(PreParserConfiguration config)
        {
            _logger.Information("Initializing Synchronization module.");

            if (config != null)
            {
                // The repository module must already be loaded, because the first pass reads its
                // repository and database objects.
                Task.Factory.StartNew(() => SynchronizeCameraInfo(config.SynchronizationIntervalMinutes, _cancellationTokenSource.Token));
                return true;
            }
            _logger.Error("Error during initialization of Synchronization module, configuration is not loaded properly.");
            return false;
        }

        private void SynchronizeCameraInfo(int interval, CancellationToken token)
        {
            try
            {
                while (!token.IsCancellationRequested)
                {
                    _logger.Information("Synchronizing cameras info.");

                    ConcurrentSortedList<long, Camera> cameras = _repositoryControllerModule.GetRepository.Cameras;
                    foreach (Camera updCamera in _repositoryControllerModule.GetDBObjects.ReadCameras())
                    {
                        if (cameras.ContainsKey(updCamera.ID))
                        {
                            // This finds the entry that ContainsKey matched. Its camera object is
                            // updated in place, so anyone holding that instance sees the new video
                            // values.
                            var camera = cameras.First(c => c.Key == updCamera.ID);
                            camera.Value.VideoHQ = updCamera.VideoHQ;
                            camera.Value.VideoLQ = updCamera.VideoLQ;
                        }
                        else
                        {
                            cameras.Add(updCamera.ID,updCamera);
                        }
                    }
                    // The interval is in minutes, so 5 becomes 300000 ms. Waiting on the handle
                    // lets cancellation wake the task at once instead of sleeping out the whole
                    // interval.
                    token.WaitHandle.WaitOne(interval * 60 * 1000);
                }

            }
            catch (Exception e)
            {
                _logger.Warning($"Exception during synchronization of Cameras info: {e.Message}");
                if (!token.IsCancellationRequested)
                {
                    token.WaitHandle.WaitOne(interval * 60 * 1000);
                    if (!token.IsCancellationRequested)
                    {
                        // The failed task ends here, and a new task continues with the same
                        // interval and token.
                        Task.Factory.StartNew(() => SynchronizeCameraInfo(interval, token));
                    }
                }
            }
        }

        internal void CleanUp()
        {
            _cancellationTokenSource.Cancel();
        }
    }
}
