/*
 * Contract for running a caller's Action under an implementation's exception handling.
 */
using System;

namespace PrisaZa.BriteFen.Objects.Logging.ExceptionHandler
{
    public interface IExceptionHandler
    {
        void RunAction(Action action);
    }
}
