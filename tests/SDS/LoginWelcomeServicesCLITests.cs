using System;
using System.Reflection;
using PelteZa.Login;
using SDS;
using Xunit;

namespace Tests.SDS
{
    /// <summary>
    /// The login and welcome objects the native client gets from GetInstance: their calls reach the
    /// services they wrap, and the login handlers stay subscribed until CleanUp.
    /// </summary>
    public class LoginWelcomeServicesCLITests
    {
        [Fact]
        public void LoginAndWelcomeServeTheClientUntilCleanUp()
        {
            LoginServicesCLI login = LoginServicesCLI.GetInstance();
            var services = (LoginServices)typeof(LoginServicesCLI).GetField("_loginServices", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(login);
            Func<string, object> handlers = name => typeof(LoginServices).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(services);

            login.RemoveTokenExpiringCallback(1);
            login.SetParentHWND(new IntPtr(1));
            WelcomeServicesCLI.GetInstance().SetParentHWND(new IntPtr(1));
            Assert.NotNull(handlers("UserDetailsChanged"));
            Assert.NotNull(handlers("AccessTokenExpiring"));

            login.CleanUp();
            Assert.Null(handlers("UserDetailsChanged"));
            Assert.Null(handlers("AccessTokenExpiring"));
        }
    }
}
