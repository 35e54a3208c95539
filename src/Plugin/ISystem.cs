using QualaRix.Managers;

namespace QualaRix.Plugin
{
    /// <summary>
    /// Gives the managers the concrete manager types of the system they belong to.
    /// </summary>
    internal interface ISystem
    {
        ConnectionManager ConnectionManager { get; }
        ConfigurationManager ConfigurationManager { get; }
        CredentialHolderManager CredentialHolderManager { get; }
        CommandManager CommandManager { get; }
        StateManager StateManager { get; }
        EventManager EventManager { get; }
    }
}
