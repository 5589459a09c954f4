/*
 * Runs an action and retries up to maxTryCount times, waiting tryDelay milliseconds after each
 * failure. Once every try has failed, it throws a plain Exception.
 */
using System;
using System.Threading;

namespace PrisaZa.BriteFen.Objects.Logging.ExceptionHandler
{
    public class RepeatActionExceptionHandler : IExceptionHandler
    {
        private int maxTryCount;
        private int tryDelay;

        public RepeatActionExceptionHandler(int maxTryCount, int tryDelay)
        {
            this.maxTryCount = maxTryCount;
            this.tryDelay = tryDelay;
        }

        public void RunAction(Action action)
        {
            var currentTryCount = 0;
            bool succeeded = false;

            // With maxTryCount at 0 or less, the action never runs and the method throws. With 3
            // tries and a delay of 500, three failures take about 1.5 seconds before the throw,
            // because it also sleeps after the last try.
            while ((currentTryCount < maxTryCount) && !succeeded)
            {
                try
                {
                    action.Invoke();
                    succeeded = true;
                }
                catch (Exception)
                {
                    Thread.Sleep(tryDelay);
                    currentTryCount++;
                }
            }

            if (!succeeded)
            {
                throw new Exception();
            }
        }
    }
}
