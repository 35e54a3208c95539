/*
 * Builds the access-control type descriptions for doors, access points, the server and door
 * controllers. Door and access-point types take their event type IDs from the caller, while the
 * door's state and command IDs come from StateTypes and CommandTypes. The server and controller
 * types are static fields created once.
 */
namespace QualaRix.Constants;

using System.Collections.Generic;
using System.Linq;
using VideoOS.Platform.AccessControl;
using VideoOS.Platform.AccessControl.Elements;
using VideoOS.Platform.AccessControl.Plugin;

internal static class ElementTypes
{
    public static ACUnitType CreateDoorType(IEnumerable<string> eventTypeIds)
    {
        return new(
            "T_Door",
            "Door",
            ACBuiltInIconKeys.Door,
            null,
            new[] { TypeCategories.ACBuiltInUnitTypeCategories.Door },
            StateTypes.DoorStateTypes.Select(s => s.Id),
            CommandTypes.DoorCommands.Select(d => d.Id),
            eventTypeIds
        );
    }

    /// <summary>
    /// Declares no state or command types, only the caller's events.
    /// </summary>
    public static ACUnitType CreateAccessPointType(IEnumerable<string> eventTypeIds)
    {
        return new(
            "T_AccessPoint",
            "Access Point",
            ACBuiltInIconKeys.AccessPoint,
            null,
            new[] { TypeCategories.ACBuiltInUnitTypeCategories.AccessPoint },
            null,
            null,
            eventTypeIds
        );
    }

    public static ACServerType ServerType = new(
        "T_Server",
        "ProWatch Server",
        ACBuiltInIconKeys.Server,
        null,
        null,
        StateTypes.ServerStateTypes.Select(s => s.Id),
        null,
        EventTypes.ServerEventTypes.Select(t => t.Id));

    /// <summary>
    /// Everything after the icon is null, so this type lists no states, commands or events.
    /// </summary>
    public static ACUnitType DoorControllerType = new(
        "T_DoorController",
        "Door Controller",
        ACBuiltInIconKeys.Controller,
        null, null, null, null, null
    );
}
