using QualaRix.Client;
using QualaRix.Configuration;
using QualaRix.Managers;
using System.Collections.Generic;
using VideoOS.Platform.AccessControl.Model;
using VideoOS.Platform.AccessControl.Plugin;

namespace QualaRix.Plugin
{
    /// <summary>
    /// Represents one access control system. Init creates the shared properties, one ProWatch
    /// client built over them, and the managers and alarm synchronizer that all use that client,
    /// each receiving this system as owner. The overrides expose the managers to the platform as
    /// base types, while the explicit ISystem members return the same instances typed as the
    /// concrete classes. Close shuts the managers down first, then the synchronizer, and the client
    /// last, because the others use it. SetProperties passes new values to the same properties
    /// object the client and configuration manager were given.
    /// </summary>
    public class QualaRixSystem : ACSystem, ISystem
    {
        /// <summary>
        /// Nothing in this class adds commands, so the platform sees an empty sequence.
        /// </summary>
        private List<ACExternalCommand> _externalCommands = [];
        private SystemProperties _systemProperties;
        private ProWatchClient _client;
        private ConnectionManager _connectionManager;
        private ConfigurationManager _configurationManager;
        private CredentialHolderManager _credentialHolderManager;
        private CommandManager _commandManager;
        private StateManager _stateManager;
        private EventManager _eventManager;
        private AlarmSynchronizer _alarmSynchronizer;
        public override ACConnectionManager ConnectionManager => _connectionManager;
        public override ACConfigurationManager ConfigurationManager => _configurationManager;
        public override ACCredentialHolderManager CredentialHolderManager => _credentialHolderManager;
        public override ACCommandManager CommandManager => _commandManager;
        public override ACStateManager StateManager => _stateManager;
        public override ACEventManager EventManager => _eventManager;
        public override IEnumerable<ACExternalCommand> ExternalCommands => _externalCommands;

        ConnectionManager ISystem.ConnectionManager => _connectionManager;
        ConfigurationManager ISystem.ConfigurationManager => _configurationManager;
        CredentialHolderManager ISystem.CredentialHolderManager => _credentialHolderManager;
        CommandManager ISystem.CommandManager => _commandManager;
        StateManager ISystem.StateManager => _stateManager;
        EventManager ISystem.EventManager => _eventManager;

        /// <summary>
        /// Must run before Close or SetProperties, because until then every manager field and
        /// _systemProperties are null and those calls would throw NullReferenceException.
        /// </summary>
        public override void Init(ACConfiguration configuration)
        {
            Logger.Instance.LogDebug($"Init called with {(configuration == null ? "null" : "not null")} config");

            _systemProperties = new SystemProperties();
            // Created before the managers, which all receive this single client instance and so
            // share one connection to ProWatch.
            _client = new ProWatchClient(_systemProperties);
            _connectionManager = new ConnectionManager(this, _client);
            _configurationManager = new ConfigurationManager(this, _systemProperties, _client, configuration);
            _credentialHolderManager = new CredentialHolderManager(this, _client);
            _commandManager = new CommandManager(this, _client);
            _stateManager = new StateManager(this, _client);
            _eventManager = new EventManager(this, _client);
            // ACAlarmRepository is inherited from the base system, so the synchronizer writes
            // alarms into the platform's repository for this system.
            _alarmSynchronizer = new AlarmSynchronizer(_client, ACAlarmRepository);

        }

        public override void Close()
        {
            // Stops monitoring command, config and state access control events
            _commandManager.Close();
            _configurationManager.Close();
            _connectionManager.Close();
            _credentialHolderManager.Close();
            _eventManager.Close();
            _stateManager.Close();

            // Stops ProWatch to VMS alarm synchronization (all state changes through state handling code is done in state manager)
            _alarmSynchronizer.Close();

            // Stop client and let go of any potential access to agent aka ProWatch Business Process Data
            _client.Close();

            // Logged only after every component has closed; if one of the Close calls throws, this
            // line is never reached.
            Logger.Instance.Log("Access control system unloaded.");
        }

        public override void SetProperties(IEnumerable<ACProperty> properties)
        {
            // Updates the instance created in Init rather than replacing it, so the client and
            // configuration manager keep a reference to the same object.
            _systemProperties.UpdateProperties(properties);
        }
    }
}
