/*
 * Declares a disposable subscription handle that also offers an explicit Unsubscribe.
 */
using System;

namespace Infrastructure.Shared
{
    public interface ISubscription : IDisposable
    {
        void Unsubscribe();
    }
}
