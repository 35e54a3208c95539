/*
 * Blocks callers until the custom environment manager reports that the environment is ready. The
 * first call registers a one-time callback that sets a flag and signals a manual-reset event.
 * Every call, the first included, then waits on that event, so once it is set any later call
 * returns at once.
 */
using CustomDevelopment.Common.CustomEnvironmentManager;
using System;

namespace QualaRix
{
    internal static class EnvironmentHelper
    {
        private static readonly Guid dummyPluginId = new Guid("f29f0ce5-14d6-42ea-954a-67c4cf87e602");
        private static readonly Guid dummyKind = new Guid("4214f385-de0b-49af-9b95-49b37b499cbf");
        private static readonly string dummyName = "Dummy Honeywell Access Control name";
        private static readonly CustomEnvironmentManager customEnvironmentManager = new CustomEnvironmentManager(dummyPluginId, dummyKind, dummyName);
        private static bool executeOnEnvironmentReadyOnceCalled = false;
        private static bool environmentReady = false;
        private static readonly System.Threading.ManualResetEventSlim environmentReadyEvent = new System.Threading.ManualResetEventSlim(initialState: false);

        public static void EnsureEnvironmentIsReady()
        {
            if (!executeOnEnvironmentReadyOnceCalled)
            {
                customEnvironmentManager.ExecuteOnEnvironmentReadyOnce(() =>
                {
                    environmentReady = true;
                    environmentReadyEvent.Set();
                });
                executeOnEnvironmentReadyOnceCalled = true;
            }

            // Waits with no timeout, so if the ready callback never runs, the calling thread stays
            // blocked here.
            environmentReadyEvent.Wait();
        }
    }
}
