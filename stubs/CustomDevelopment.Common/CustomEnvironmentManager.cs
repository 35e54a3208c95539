// Stand-in for the maker's common environment helper (namespace
// CustomDevelopment.Common.CustomEnvironmentManager), which no registry serves. The stand-in
// environment is always ready, so the action runs at once.
using System;

namespace CustomDevelopment.Common.CustomEnvironmentManager
{
    public class CustomEnvironmentManager
    {
        public CustomEnvironmentManager(Guid pluginId, Guid kind, string name)
        {
        }

        public void ExecuteOnEnvironmentReadyOnce(Action action) => action();
    }
}
