using System;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Plugin;
using QualaRix.Client;
using QualaRix.Plugin;

namespace QualaRix.Managers
{
    /// <summary>
    /// This class manages credential holders for a ProWatch AC system.
    /// </summary>
    public class CredentialHolderManager : ACCredentialHolderManager
    {
        private ISystem _system;
        private ProWatchClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialHolderManager"/> class.
        /// </summary>
        /// <param name="system">The system.</param>
        /// <param name="client">The client.</param>
        internal CredentialHolderManager(ISystem system, ProWatchClient client)
        {
            _system = system;
            _client = client;
            // Subscribing here ties this manager to the client's lifetime; Close must be called to
            // detach the handler.
            _client.CredentialHolderChanged += _client_CredentialHolderChanged;
        }

        /// <summary>
        /// Close this instance and all referenced resources.
        /// </summary>
        public void Close()
        {
            _client.CredentialHolderChanged -= _client_CredentialHolderChanged;
        }

        /// <summary>
        /// Gets a value indicating whether credential holder image override is enabled/disabled.
        /// </summary>
        /// <returns>True, if credential holder image override is enabled. Otherwise false.</returns>
        /// <remarks>Indicates if the platform should override its internal handling of credential holder images.</remarks>
        public override bool CredentialHolderImageOverrideEnabled
        {
            // Always true, so the platform leaves credential holder images to this plugin.
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating whether this plugin supports credential holder searches
        /// </summary>
        /// <returns>True, if this plugin supports credential holder searches. Otherwise false.</returns>
        /// <remarks>Indicated if it is possible to search the credential holders.</remarks>
        public override bool CredentialHolderSearchSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a credential holder with a given ID.
        /// </summary>
        /// <param name="credentialHolderId">The Id of the credential holder.</param>
        /// <returns>ACCredentialHolder if found otherwise null.</returns>
        public override ACCredentialHolder GetCredentialHolder(string credentialHolderId)
        {
            if (Licensing.IsLicenseOk)
            {
                // Blocks the calling thread until the client returns; with an invalid licence this
                // returns null, the same as a holder that was not found.
                return _client.GetCredentialHolderAsync(credentialHolderId).GetAwaiter().GetResult();
            }
            return null;
        }

        /// <summary>
        /// Searches credential holders with a given string. 
        /// </summary>
        /// <param name="searchString">The string to search for.</param>
        /// <param name="searchLimit">The limit of the number of credential holders to search for.</param>
        /// <returns>The result of the search.</returns>
        public override ACCredentialHolderSearchResults SearchCredentialHolders(string searchString, int searchLimit)
        {
            if (Licensing.IsLicenseOk)
            {
                // Blocks until the search completes; an invalid licence gives null rather than an
                // empty result.
                return _client.SearchCredentialHoldersAsync(searchString, searchLimit).GetAwaiter().GetResult();
            }
            return null;
        }

        /// <summary>
        /// async void, so any exception must be caught inside; otherwise it would escape onto the
        /// thread pool instead of being logged.
        /// </summary>
        private async void _client_CredentialHolderChanged(object sender, CredentialHolderChangedEventArgs e)
        {
            if (Licensing.IsLicenseOk)
            {
                try
                {
                    // The change notification carries only an Id, so the full holder is fetched
                    // again before it is forwarded; a holder that is not found is skipped.
                    var credentialHolder = await _client.GetCredentialHolderAsync(e.CredentialHolderId);
                    if (credentialHolder != null)
                    {
                        FireCredentialHoldersChanged(new ACCredentialHolder[] { credentialHolder });
                    }
                }
                catch (Exception ex)
                {
                    Logger.Instance.LogException(ex);
                }
            }
        }
    }
}
