using System;
using System.Collections.Generic;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;
using QualaRix.Client;
using QualaRix.Plugin;

namespace QualaRix.Managers
{
    /// <summary>
    /// This class runs the door commands of a ProWatch AC system on the reader of each door.
    /// </summary>
    public class CommandManager : ACCommandManager
    {
        private ISystem _system;
        private ProWatchClient _client;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandManager"/> class.
        /// </summary>
        /// <param name="system">The system.</param>
        /// <param name="client">The client.</param>
        internal CommandManager(ISystem system, ProWatchClient client)
        {
            _system = system;
            _client = client;
        }

        /// <summary>
        /// Close this instance and all referenced resources.
        /// </summary>
        public void Close()
        {
        }

        /// <summary>
        /// Executes a door command on the reader of the given door unit.
        /// </summary>
        /// <param name="operationableInstanceId">The Id of the door unit.</param>
        /// <param name="commandTypeId">The Id of the command type.</param>
        /// <returns>The result of the command.</returns>
        public override ACCommandResult ExecuteCommand(string operationableInstanceId, string commandTypeId)
        {
            if (!Licensing.IsLicenseOk)
            {
                return Fail($"License is not valid. Cannot execute command {commandTypeId}.");
            }

            try
            {
                // Commands are accepted on doors and run on the door's reader.
                List<ACUnit> units = _system.ConfigurationManager.GetACUnits() ?? new List<ACUnit>();
                string readerId = _system.StateManager.GetReaderIdForDoor(operationableInstanceId, units);
                if (readerId == null)
                {
                    return Fail($"No reader found for unit {operationableInstanceId}.");
                }

                switch (commandTypeId)
                {
                    case "DC_Lock":
                        _client.Lock(readerId);
                        break;
                    case "DC_Unlock":
                        _client.Unlock(readerId);
                        break;
                    case "DC_Momentary":
                        _client.MomentaryUnlock(readerId);
                        break;
                    case "DC_Mask":
                        _client.Mask(readerId);
                        break;
                    case "DC_Unmask":
                        _client.UnMask(readerId);
                        break;
                    case "DC_TimeOverride":
                        _client.TimeOverride(readerId);
                        break;
                    default:
                        return Fail($"Unknown command type {commandTypeId}.");
                }

                return new ACCommandResult();
            }
            catch (Exception ex)
            {
                return Fail($"Command {commandTypeId} on unit {operationableInstanceId} failed: {ex.Message}");
            }
        }

        private static ACCommandResult Fail(string message)
        {
            Logger.Instance.LogError(message);
            return new ACCommandResult(message);
        }
    }
}
