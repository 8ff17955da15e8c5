using System;

namespace BLL
{
    /// <summary>
    /// The base class of the product's business classes: the plain dispose pattern.
    /// </summary>
    public class BllDisposable : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
