using System;
using System.Collections.Concurrent;

namespace ALVEZO.Gng.Wrapper.Actions.ActionDispatcher
{
    /// <summary>
    ///     Implements a simple cyclic dispatcher which can be used to 
    ///     process incoming requests and events asynchronously and
    ///     individually from the calling thread.
    /// </summary>
    public partial class GngActionDispatcher : IDisposable
    {
        /// <summary>
        ///     Creates a dispatcher object.
        /// </summary>
        public GngActionDispatcher()
        {
        }
        /// <summary>
        /// This private Dispose is not reached through the interface; callers holding an
        /// IDisposable always run the explicit implementation below instead.
        /// </summary>
        private void Dispose()
        {
        }
        /// <summary>
        /// Reached only through an IDisposable reference or a using block, and currently does
        /// nothing.
        /// </summary>
        void IDisposable.Dispose()
        {
        }
    }
}
