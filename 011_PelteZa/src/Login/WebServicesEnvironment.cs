namespace PelteZa.Login
{
    /// <summary>
    /// Numeric values are fixed; a numeric registry string parses straight to these.
    /// </summary>
    public enum WebServicesEnvironment
    {
        DEV = 0,
        UAT = 1,
        PREPROD = 2,
        PROD = 3,
        TEST = 4
    };
}
