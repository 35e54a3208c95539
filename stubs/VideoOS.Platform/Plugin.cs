// Stand-in for the host SDK's access-control plug-in types (namespace
// VideoOS.Platform.AccessControl.Plugin): the plug-in definition, the plug-in and its system, the
// configuration, properties, states, events and credential holders that pass between the host and
// the plug-in. The host is not rebuilt; these hold what the plug-in and the host's part read.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VideoOS.Platform.AccessControl.Alarms;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Model;

namespace VideoOS.Platform.AccessControl.Plugin
{
    public abstract class ACPluginDefinition
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract string Manufacturer { get; }
        public abstract string VersionString { get; }
        public abstract List<ACPlugin> ACPlugins { get; }
        public abstract void Init();
        public abstract void Close();
    }

    public abstract class ACPlugin
    {
        public abstract Guid Id { get; }
        public abstract string Name { get; }
        public abstract Version Version { get; }
        public abstract string VersionText { get; }
        public abstract Image Icon { get; }
        public abstract void Init();
        public abstract void Close();
        public abstract IEnumerable<ACIconInfo> GetIcons();
        public abstract IEnumerable<ACCategoryInfo> GetCategories();
        public abstract IEnumerable<ACPropertyDefinition> GetPropertyDefinitions();
        public abstract ACPropertyValidationResult ValidateProperties(IEnumerable<ACProperty> properties);
        public abstract ACSystem GenerateAccessControlSystem();
    }

    public abstract class ACSystem
    {
        /// <summary>
        /// The host's alarm repository, given by the host before it calls Init.
        /// </summary>
        public ACAlarmRepository ACAlarmRepository { get; set; }

        public abstract ACConnectionManager ConnectionManager { get; }
        public abstract ACConfigurationManager ConfigurationManager { get; }
        public abstract ACCredentialHolderManager CredentialHolderManager { get; }
        public abstract ACCommandManager CommandManager { get; }
        public abstract ACStateManager StateManager { get; }
        public abstract ACEventManager EventManager { get; }
        public abstract IEnumerable<ACExternalCommand> ExternalCommands { get; }
        public abstract void Init(ACConfiguration configuration);
        public abstract void Close();
        public abstract void SetProperties(IEnumerable<ACProperty> properties);
    }

    public class ACConfiguration
    {
        private ACConfiguration(ACElement[] elements)
        {
            ACElements = elements;
            ACServer = elements.OfType<ACServer>().FirstOrDefault();
        }

        public ACServer ACServer { get; }
        public ACElement[] ACElements { get; }

        /// <summary>
        /// Keeps the elements; two elements with one Id make the configuration invalid.
        /// </summary>
        public static ACConfiguration CreateACConfiguration(DateTime timestamp, IEnumerable<ACElement> elements)
        {
            var duplicate = elements.GroupBy(e => e.Id).FirstOrDefault(g => g.Count() > 1);
            if (duplicate != null)
            {
                throw new ACConfigurationException($"More than one element has the Id '{duplicate.Key}'.");
            }

            return new ACConfiguration(elements.ToArray());
        }
    }

    public class ACConfigurationException : Exception
    {
        public ACConfigurationException(string message) : base(message) { }
    }

    public class ACProperty
    {
        public ACProperty(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }
        public string Value { get; }
    }

    public class ACPropertyDefinition
    {
        /// <summary>
        /// Only the key, the display name and the default value are kept here; the display order,
        /// advanced flag, description and value type arguments are dropped, unlike the SDK class,
        /// which exposes them.
        /// </summary>
        public ACPropertyDefinition(string key, string displayName, string defaultValue, int displayOrder, bool isAdvanced,
            string description, string valueTypeName, IEnumerable<ACProperty> valueTypeProperties)
        {
            Key = key;
            DisplayName = displayName;
            DefaultValue = defaultValue;
        }

        public string Key { get; }
        public string DisplayName { get; }
        public string DefaultValue { get; }
    }

    /// <summary>
    /// Valid when made without a key; otherwise it names the failing property and why.
    /// </summary>
    public class ACPropertyValidationResult
    {
        public ACPropertyValidationResult() { }

        public ACPropertyValidationResult(string key, string errorMessage)
        {
            Key = key;
            ErrorMessage = errorMessage;
        }

        public bool IsValid => Key == null;
        public string Key { get; }
        public string ErrorMessage { get; }
    }

    public class ACCategoryInfo
    {
        public enum ACTypes
        {
            Event
        }

        /// <summary>
        /// The empty body drops the id, name and type, so this stub cannot give back any of them.
        /// </summary>
        public ACCategoryInfo(string id, string name, ACTypes type)
        {
        }
    }

    public class ACIconInfo
    {
    }

    public class ACState
    {
        /// <summary>
        /// The properties argument is dropped here and is never exposed.
        /// </summary>
        public ACState(string id, IEnumerable<string> stateTypeIds, string iconKey, IEnumerable<ACProperty> properties = null)
        {
            Id = id;
            StateTypeIds = stateTypeIds;
            IconKey = iconKey;
        }

        public string Id { get; }
        public IEnumerable<string> StateTypeIds { get; }
        public string IconKey { get; }
    }

    public class ACEvent
    {
        /// <summary>
        /// Only the ids, source and message are kept; the timestamp, description, credential
        /// holders, related sources and properties are dropped in this stub.
        /// </summary>
        public ACEvent(string id, string eventTypeId, string sourceId, DateTime timestamp, string message, string description,
            IEnumerable<string> credentialHolderIds, IEnumerable<string> relatedSourceIds, IEnumerable<ACProperty> properties)
        {
            Id = id;
            EventTypeId = eventTypeId;
            SourceId = sourceId;
            Message = message;
        }

        public string Id { get; }
        public string EventTypeId { get; }
        public string SourceId { get; }
        public string Message { get; }
    }

    public class ACCredentialHolder
    {
        public ACCredentialHolder(string id, string name, IEnumerable<string> credentialHolderTypes, Image image, ACProperty[] properties)
        {
            Id = id;
            Name = name;
            CredentialHolderTypes = credentialHolderTypes;
            Image = image;
            Properties = properties;
        }

        public string Id { get; }
        public string Name { get; }
        public IEnumerable<string> CredentialHolderTypes { get; }
        public Image Image { get; }
        public ACProperty[] Properties { get; }
    }

    public class ACCredentialHolderSearchResult
    {
        /// <summary>
        /// The credential holder types are dropped here and are not exposed.
        /// </summary>
        public ACCredentialHolderSearchResult(string id, string name, IEnumerable<string> credentialHolderTypes)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }

    public class ACCredentialHolderSearchResults
    {
        public ACCredentialHolderSearchResults(IEnumerable<ACCredentialHolderSearchResult> results, bool searchMore)
        {
            Results = results;
            SearchMore = searchMore;
        }

        public IEnumerable<ACCredentialHolderSearchResult> Results { get; }
        public bool SearchMore { get; }
    }

    /// <summary>
    /// A fetch reports progress, then ends with either a configuration or an error.
    /// </summary>
    public class ACFetchConfigurationStatusChangedEventArgs : EventArgs
    {
        public ACFetchConfigurationStatusChangedEventArgs(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public ACFetchConfigurationStatusChangedEventArgs(double progress, string message)
        {
            Progress = progress;
            Message = message;
        }

        public ACFetchConfigurationStatusChangedEventArgs(ACConfiguration configuration)
        {
            Configuration = configuration;
        }

        public string ErrorMessage { get; }
        public double Progress { get; }
        public string Message { get; }
        public ACConfiguration Configuration { get; }
    }
}

namespace VideoOS.Platform.AccessControl.Model
{
    public class ACExternalCommand
    {
    }
}
