// Stand-in for the host SDK's configuration elements (namespace
// VideoOS.Platform.AccessControl.Elements): the units, the server and the types that a plug-in's
// configuration is made of. The host is not rebuilt; each element keeps what the plug-in reads.
using System.Collections.Generic;
using VideoOS.Platform.AccessControl.Plugin;

namespace VideoOS.Platform.AccessControl.Elements
{
    public abstract class ACElement
    {
        protected ACElement(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; }
        public string Name { get; }
    }

    public class ACUnit : ACElement
    {
        /// <summary>
        /// The icon key given is dropped in this stub, while the host SDK's unit keeps it.
        /// </summary>
        public ACUnit(string id, string name, string iconKey, IEnumerable<ACProperty> properties, string instanceTypeId, string parentUnitId)
            : base(id, name)
        {
            Properties = properties;
            InstanceTypeId = instanceTypeId;
            ParentUnitId = parentUnitId;
        }

        public IEnumerable<ACProperty> Properties { get; }
        public string InstanceTypeId { get; }
        public string ParentUnitId { get; }
    }

    public class ACServer : ACElement
    {
        /// <summary>
        /// This stub server keeps only its id and name and drops its icon key, properties and type,
        /// which the host SDK's server element keeps.
        /// </summary>
        public ACServer(string id, string name, string iconKey, IEnumerable<ACProperty> properties, string instanceTypeId)
            : base(id, name)
        {
        }
    }

    public class ACUnitType : ACElement
    {
        public ACUnitType(string id, string name, string iconKey, IEnumerable<ACProperty> properties, IEnumerable<string> categories,
            IEnumerable<string> stateTypeIds, IEnumerable<string> commandTypeIds, IEnumerable<string> eventTypeIds)
            : base(id, name)
        {
        }
    }

    public class ACServerType : ACUnitType
    {
        public ACServerType(string id, string name, string iconKey, IEnumerable<ACProperty> properties, IEnumerable<string> categories,
            IEnumerable<string> stateTypeIds, IEnumerable<string> commandTypeIds, IEnumerable<string> eventTypeIds)
            : base(id, name, iconKey, properties, categories, stateTypeIds, commandTypeIds, eventTypeIds)
        {
        }
    }

    public class ACEventType : ACElement
    {
        public ACEventType(string id, string name, string iconKey, IEnumerable<ACProperty> properties, IEnumerable<string> categories)
            : base(id, name)
        {
        }
    }

    public class ACStateType : ACElement
    {
        public ACStateType(string id, string name, string iconKey, IEnumerable<ACProperty> properties, IEnumerable<string> categories)
            : base(id, name)
        {
            IconKey = iconKey;
        }

        public string IconKey { get; }
    }

    public class ACCommandType : ACElement
    {
        public ACCommandType(string id, string name, string iconKey, IEnumerable<string> categories = null, int socVersion = 1)
            : base(id, name)
        {
        }
    }
}
