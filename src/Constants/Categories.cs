/*
 * Declares two access-control event categories, door error and return to normal, as shared static
 * instances.
 */
using VideoOS.Platform.AccessControl.Plugin;

namespace QualaRix.Constants
{
    internal static class Categories
    {
        public static ACCategoryInfo DoorErrorEvent = new ACCategoryInfo("EC_DoorError", "Door Error", ACCategoryInfo.ACTypes.Event);
        public static ACCategoryInfo ReturnToNormal = new ACCategoryInfo("EC_ReturnToNormal", "Return To Normal", ACCategoryInfo.ACTypes.Event);
    }
}
