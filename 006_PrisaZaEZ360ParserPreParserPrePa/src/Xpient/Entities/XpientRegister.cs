/*
 * Tracks one register's open transaction and training flag. The register's business day is read
 * from its current transaction, which is zero when there is none. Switching directly to a
 * transaction of another day clears the training flag.
 */
namespace PrisaZa.EZ360Parser.PreParser.PreParsers.Xpient.Entities
{
    using System;

    internal class XpientRegister
    {
        public int Id { get; set; }

        // 20151031
        public int BusinessDayKey => CurrentTransaction?.BusinessDayKey ?? 0;

        public bool TrainingMode { get; set; }

        public XpientTransaction CurrentTransaction { get; private set; }

        public XpientRegister(int number)
        {
            Id = number;
        }

        public void SetCurrentTransaction(XpientTransaction transaction)
        {
            if (transaction == null)
            {
                throw new ArgumentNullException();
            }

            // The reset happens only while a previous transaction is still current; after
            // ResetCurrentTransaction the next transaction is taken without clearing TrainingMode,
            // even across days.
            if (CurrentTransaction != null && CurrentTransaction.BusinessDayKey != transaction.BusinessDayKey)
            {
                ResetRegisterVariables();
            }

            CurrentTransaction = transaction;
        }

        public void ResetCurrentTransaction()
        {
            CurrentTransaction = null;
        }

        public override string ToString()
        {
            return $@"Id: {Id}, Name: Register {Id}";
        }

        /// <summary>
        /// TrainingMode is the only register variable cleared here.
        /// </summary>
        private void ResetRegisterVariables()
        {
            TrainingMode = false;
        }
    }
}
