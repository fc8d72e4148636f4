// Plain stand-in for the cloud web-services client: no proxy is checked here.
namespace PelteZa.WebServices
{
    public class WebServices
    {
        public WebServices(ITranslationProvider translationProvider)
        {
        }

        public void ValidateProxy()
        {
        }
    }
}
