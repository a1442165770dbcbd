using System.Linq;
using DRAVEVIO.Robotics.Tps.Controls;
using Xunit;

namespace QuickSet.Tests
{
    public class QuickBarTests
    {
        [Fact]
        public void BarOpensClosesAndSwitchesMenus()
        {
            using (var p = new Pendant())
            {
                Pendant.Press(p.Button);
                Assert.True(p.Bar.Visible);
                Assert.Equal(new[] { "TpsMecUnit", "TpsIncrMode", "TpsRunMode", "TpsStepMode", "TpsSpeedSet", "TpsTaskSet" },
                    p.BarButtons.Select(b => b.Tag.GetType().Name));

                Pendant.Press(p.BarButtons[2]);
                Assert.Equal("TpsRunModeForm", p.Menu.GetType().Name);
                Pendant.Press(p.BarButtons[4]);
                Assert.Equal("TpsSpeedForm", p.Menu.GetType().Name);
                Pendant.Press(p.BarButtons[4]);
                Assert.Null(p.Menu);

                Pendant.Press(p.Button);
                Assert.False(p.Bar.Visible);
            }
        }
    }
}
