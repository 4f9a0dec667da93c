/*
 * Enumerations for item priority, the removal reasons passed to callbacks, and the kinds of
 * scheduler message.
 */
namespace Aldavo.Cache
{
    public enum ECacheItemPriority { Low, Normal, high }

    public enum ECacheItemRemovedReason { Expired, Removed, Scavenged, Unknown }

    public enum EScedulerMessage { DoScavenging, DoExpirations, Rundown}
}
