// Stand-in for UTEnum.TrackedSoftwareTypes of the usage tracking service: the kind of software a
// session is for.
namespace UTEnum
{
    public enum TrackedSoftwareTypes
    {
        SOFT_TYPE_SMART_EXCLUSIVE
    }
}
