/*
 * Picks the real toast service when the OS major version is 10 or higher, and the no-op service
 * otherwise.
 */
using System;

namespace Toast
{
    public static class ToastServiceFactory
    {
        public static IToastService Create(string appId)
        {
            if (Environment.OSVersion.Version.Major >= 10)
            {
                return new ToastService(appId);
            }

            return new DummyToastService();
        }
    }
}
