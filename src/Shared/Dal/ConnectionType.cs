/*
 * Names the connection strings that NewConnection looks up by member name.
 */
namespace SmartGrocer.Shared.Dal.HelperClasses;

public enum ConnectionType
{
    ssRprt
}
