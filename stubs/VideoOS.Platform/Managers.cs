// Stand-in for the host SDK's access-control manager bases (namespace
// VideoOS.Platform.AccessControl.Plugin). The host is not rebuilt: each Fire... method raises a
// public event, so that the host's part can see what the plug-in reports.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACConnectionManager
    {
        public event EventHandler<bool> ConnectionStateChanged;

        public abstract void Connect();
        public abstract void Disconnect();

        protected void FireACSystemConnectionStateChanged(bool connected) => ConnectionStateChanged?.Invoke(this, connected);
    }

    public abstract class ACConfigurationManager
    {
        public event EventHandler<ACFetchConfigurationStatusChangedEventArgs> FetchConfigurationStatusChanged;

        public abstract void ApplyConfiguration(ACConfiguration configuration);
        public abstract void StartFetchConfiguration();
        public abstract void CancelFetchConfiguration();

        protected void FireFetchConfigurationStatusChanged(ACFetchConfigurationStatusChangedEventArgs e) => FetchConfigurationStatusChanged?.Invoke(this, e);
    }

    public abstract class ACCredentialHolderManager
    {
        public event EventHandler<ACCredentialHolder[]> CredentialHoldersChanged;

        public abstract bool CredentialHolderImageOverrideEnabled { get; }
        public abstract bool CredentialHolderSearchSupported { get; }
        public abstract ACCredentialHolder GetCredentialHolder(string credentialHolderId);
        public abstract ACCredentialHolderSearchResults SearchCredentialHolders(string searchString, int searchLimit);

        protected void FireCredentialHoldersChanged(ACCredentialHolder[] credentialHolders) => CredentialHoldersChanged?.Invoke(this, credentialHolders);
    }

    public abstract class ACEventManager
    {
        public event EventHandler<ACEvent[]> EventsOccurred;

        protected void FireEventsOccurred(ACEvent[] events) => EventsOccurred?.Invoke(this, events);
    }

    public abstract class ACStateManager
    {
        public event EventHandler<ACState[]> StatesChanged;
        public event EventHandler StatesInvalidated;

        public abstract IEnumerable<ACState> GetStates(IEnumerable<string> operationableInstanceIds);

        protected void FireStatesChanged(ACState[] states) => StatesChanged?.Invoke(this, states);
        protected void FireStatesInvalidated() => StatesInvalidated?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// The host runs a command type on a unit through ExecuteCommand.
    /// </summary>
    public abstract class ACCommandManager
    {
        public abstract ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId);
    }

    /// <summary>
    /// Success when made without a message; otherwise a failure that says why.
    /// </summary>
    public class ACCommandResult
    {
        public ACCommandResult() { }

        public ACCommandResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public bool Success => ErrorMessage == null;
        public string ErrorMessage { get; }
    }
}
