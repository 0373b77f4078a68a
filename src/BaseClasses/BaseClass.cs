using System;

namespace BaseClasses
{
    /// <summary>
    /// Dispose pattern shared by the classes that hold handles from the database API. Subclasses
    /// release their handles in an override of Dispose(bool) and call the base at the end.
    /// </summary>
    public class BaseClass : IDisposable
    {
        private bool disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            disposed = true;
        }

        ~BaseClass()
        {
            if (!disposed)
            {
                Dispose(false);
            }
        }
    }
}
