/*
 * Lists device roles, numbered from zero in declaration order.
 */
namespace BRALAZO
{
    public enum Role
    {
        eConsole, eMultimedia, eCommunications
    }
}
