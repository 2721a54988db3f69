using RalvaVel.ScreenSystem.Screens;
using RalvaVel.Core.ScreenSystem.Screens;
using Xunit;

namespace RalvaVel.Tests
{
    public class StartTests
    {
        [Fact]
        public void LogosLeadToTheTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Frames(1);
                Assert.NotNull(driver.Screen<LogoWELVEREX>());
                Assert.True(driver.RunUntil(() => driver.Screen<StartUpScreen>() != null && driver.Screen<LogoSG>() == null, 3000));
            }
        }
    }
}
