// Stand-in for UTEnum.SMARTProducts of the usage tracking service: the product a session is for.
namespace UTEnum
{
    public enum SMARTProducts
    {
        INK_DOCVIEWER
    }
}
