using System.IO;
using System.Web.UI;
using Galrinor;
using Xunit;

namespace FreeRssMuncherTests
{
    public class FreeRssMuncherTests
    {
        private static string Render(FreeRSSMuncher control)
        {
            StringWriter text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        [Fact]
        public void NoFeedShowsTheMessageInTheTitleStyleAndTheCreditLine()
        {
            string html = Render(new FreeRSSMuncher());

            Assert.Matches("<span style=\"color:Black;[^\"]*font-size:11pt;[^\"]*\">No RSS feed to display</span>", html);
            Assert.Contains("Add <b>Free RSS Muncher</b> to your website!</a></div></span>", html);
        }
    }
}
