/*
 * Holds a database's transaction settings: whether transactions and deferred transactions are
 * used, the flush interval and the lock timeout. Empty marks an unset value through IsEmpty, and
 * the copy constructor, which Clone uses, copies the settings.
 */
namespace TELLERA.Components.Database
{
    using System;

    public struct TransactionProperties : ICloneable 
    {

        #region Fields
        
        public const int UseDefaultFlushInterval = -1;

        #endregion

        #region Properties

        public bool UseDeferredTransaction { get; set; }

        public bool UseTransaction { get; set; }

        public int TransactionFlushInterval { get; set; }

        public bool UseTransactionLockTimeout { get; set; }

        public int TransactionLockTimeout { get; set; }

        public bool IsEmpty { get; private set; }

        /// <summary>
        /// Returns a new value on each access, with IsEmpty and UseDeferredTransaction true and
        /// every other member false or 0.
        /// </summary>
        public static TransactionProperties Empty
        {
            get 
            {
                TransactionProperties result = new TransactionProperties()
                                                   {
                                                       IsEmpty = true,
                                                       UseDeferredTransaction = true,
                                                       TransactionFlushInterval = 0
                                                   };
                
                result.TransactionFlushInterval = 0;

                return result; 
            }
        }
        #endregion

        #region Methods

        public TransactionProperties(TransactionProperties src) : this() 
        {
            this.UseDeferredTransaction = src.UseDeferredTransaction;
            this.UseTransaction = src.UseTransaction;
            this.TransactionFlushInterval = src.TransactionFlushInterval;
            this.UseTransactionLockTimeout = src.UseTransactionLockTimeout;
            this.TransactionLockTimeout = src.TransactionLockTimeout;
            // IsEmpty is not copied but set to false, so copying Empty gives a non-empty value
            // whose deferred flag is still true.
            this.IsEmpty = false;
        }

        public object Clone() 
        {
            return new TransactionProperties(this);
        }
        #endregion
    }
}
