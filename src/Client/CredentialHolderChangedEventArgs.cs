/*
 * Names, by id, the credential holder that changed, for subscribers of a change event.
 */
namespace QualaRix.Client;

using System;

internal class CredentialHolderChangedEventArgs : EventArgs
{
    public string CredentialHolderId { get; }

    public CredentialHolderChangedEventArgs(string credentialHolderId)
    {
        this.CredentialHolderId = credentialHolderId;
    }
}
