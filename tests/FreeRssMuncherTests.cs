/*
 * Renders the FreeRSSMuncher control against feeds served by a FeedServer and checks the markup,
 * judging order by comparing IndexOf positions. xUnit builds a new class instance per test, so
 * each test gets its own server and port, points the ad service setting at it in the constructor
 * and stops it in Dispose. Render draws the control alone, without a page or request; RenderInPage
 * runs it inside TestPage with a BrowserRequest, so request headers and a client address are
 * present, and the caching and ad tests go that way.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using Galrinor;
using Xunit;

namespace FreeRssMuncherTests
{
    public class FreeRssMuncherTests : IDisposable
    {
        private FeedServer server = new FeedServer();

        /// <summary>
        /// Each test's server has its own port, so the setting is written again for every instance.
        /// </summary>
        public FreeRssMuncherTests()
        {
            // The ad service is asked on this machine only.
            Galrinor.Properties.Settings.Default["FreeRssMuncher_com_galrinor_AdService"] = server.Url + "AdService.asmx";
        }

        public void Dispose()
        {
            server.Dispose();
        }

        private static string Render(FreeRSSMuncher control)
        {
            StringWriter text = new StringWriter();
            control.RenderControl(new HtmlTextWriter(text));
            return text.ToString();
        }

        // A page that holds the control, rendered as a site does.
        private class TestPage : Page
        {
            private FreeRSSMuncher control;

            public TestPage(FreeRSSMuncher control)
            {
                this.control = control;
            }

            protected override void OnInit(EventArgs e)
            {
                base.OnInit(e);
                // Adding the control in OnInit puts it in the page's control tree, so
                // ProcessRequest renders it along with the page.
                Controls.Add(control);
            }
        }

        // A browser's request: its Host, Accept-Language and address.
        private class BrowserRequest : SimpleWorkerRequest
        {
            /// <summary>
            /// Application at "/" in the temp folder, page a.aspx, empty query string; everything
            /// the page writes goes to output.
            /// </summary>
            public BrowserRequest(TextWriter output) : base("/", Path.GetTempPath(), "a.aspx", "", output)
            {
            }

            public override string GetKnownRequestHeader(int index)
            {
                // Fixed values, so the ad test can expect this host as Domain and fr-FR, the first
                // Accept-Language entry, as UserCulture.
                if (index == HeaderHost)
                    return "news.example.org";
                if (index == HeaderAcceptLanguage)
                    return "fr-FR,fr;q=0.8";
                return base.GetKnownRequestHeader(index);
            }

            public override string GetRemoteAddress()
            {
                return "127.0.0.2";
            }
        }

        private static string RenderInPage(FreeRSSMuncher control)
        {
            StringWriter text = new StringWriter();
            HttpContext context = new HttpContext(new BrowserRequest(text));
            new TestPage(control).ProcessRequest(context);
            // The response is buffered; Flush pushes it into the StringWriter before the text is
            // read.
            context.Response.Flush();
            return text.ToString();
        }

        [Fact]
        public void NoFeedShowsTheMessageInTheTitleStyleAndTheCreditLine()
        {
            string html = Render(new FreeRSSMuncher());

            // With no feed URL set, the message takes the title's default styling: black, 11pt.
            Assert.Matches("<span style=\"color:Black;[^\"]*font-size:11pt;[^\"]*\">No RSS feed to display</span>", html);
            Assert.Contains("Add <b>Free RSS Muncher</b> to your website!</a></div></span>", html);
        }

        [Fact]
        public void HeadlinesOfTwoFeedsAreMergedNewestFirst()
        {
            // Merged by date, the items run Beta one (Dec 11), Alpha one (10), Beta script (9),
            // Alpha two (8), Alpha old (1); MaxItemsToDispaly 4 cuts Alpha old.
            server.Feeds["/a.xml"] = FeedServer.Rss(
                FeedServer.Item("Alpha one", "http://127.0.0.1/a1", "Thu, 10 Dec 2026 10:00:00 GMT"),
                FeedServer.Item("Alpha two", "https://127.0.0.1/a2", "Tue, 08 Dec 2026 10:00:00 GMT"),
                FeedServer.Item("Alpha old", "http://127.0.0.1/a3", "Tue, 01 Dec 2026 10:00:00 GMT"));
            server.Feeds["/b.xml"] = FeedServer.Rss(
                FeedServer.Item("Beta <one> & co", "http://127.0.0.1/b1", "Fri, 11 Dec 2026 10:00:00 GMT"),
                FeedServer.Item("Beta script", "javascript:alert(1)", "Wed, 09 Dec 2026 10:00:00 GMT"));
            FreeRSSMuncher control = new FreeRSSMuncher();
            control.Title = "Merged news";
            control.MaxItemsToDispaly = 4;
            control.RssFeedURLNo1 = server.Url + "a.xml";
            control.RssFeedURLNo2 = server.Url + "b.xml";

            string html = Render(control);

            int title = html.IndexOf("Merged news</span>");
            // The title was escaped only for the XML, so the control reads "<one> & co" and the
            // markup shows it HTML-encoded.
            int beta = html.IndexOf(">Beta &lt;one&gt; &amp; co</a>");
            int alpha = html.IndexOf("<a href=\"http://127.0.0.1/a1\"  style=\"color:Black\">Alpha one</a>");
            // Its javascript: link is dropped: the title is followed by <br /> with no anchor
            // closing around it.
            int script = html.IndexOf(">Beta script<br />");
            int alphaTwo = html.IndexOf("<a href=\"https://127.0.0.1/a2\"");
            Assert.True(title >= 0 && title < beta && beta < alpha && alpha < script && script < alphaTwo, html);
            Assert.DoesNotContain("Alpha old", html);
            Assert.DoesNotContain("javascript:", html);
            // UseBullets and OpenLinksInNewWindow are left unset here, so no list and no
            // new-window target appear.
            Assert.DoesNotContain("<ul>", html);
            Assert.DoesNotContain("_blank", html);
        }

        [Fact]
        public void DisplayOptionsReachTheMarkup()
        {
            string pubDate = "Thu, 10 Dec 2026 10:00:00 GMT";
            server.Feeds["/options.xml"] = FeedServer.Rss(FeedServer.Item("Styled", "http://127.0.0.1/s", pubDate));
            FreeRSSMuncher control = new FreeRSSMuncher();
            control.Title = "Options";
            control.RssFeedURLNo1 = server.Url + "options.xml";
            control.UseBullets = true;
            control.OpenLinksInNewWindow = true;
            control.ShowPublishDate = true;
            control.TitleColor = Color.Red;
            control.ItemColor = ColorTranslator.FromHtml("#123456");
            control.BackColor = ColorTranslator.FromHtml("#abcdef");

            string html = Render(control);

            Assert.Contains("<table style=\"width: 100%; height: 100%; background-color: #abcdef\">", html);
            Assert.Matches("<span style=\"color:Red;[^\"]*\">Options</span>", html);
            // The date is shown as DateTime.Parse(pubDate).ToString(), which depends on the local
            // time zone and culture, so the expected text is built the same way.
            Assert.Matches("<span style=\"color:#123456;[^\"]*\"><ul><li><a href=\"http://127.0.0.1/s\"  Target=\"_blank\" style=\"color:#123456\">Styled</a> \\("
                + Regex.Escape(DateTime.Parse(pubDate).ToString()) + "\\)<br /></li></ul></span>", html);
        }

        [Fact]
        public void ItemWithoutAValidDateFollowsTheItemBeforeIt()
        {
            // "soon" does not parse as a date; the asserted order keeps Undated right above Dated,
            // its neighbour in the feed, while Later, 20 s newer, comes first.
            server.Feeds["/dates.xml"] = FeedServer.Rss(
                FeedServer.Item("Dated", "http://127.0.0.1/1", "Thu, 10 Dec 2026 10:00:00 GMT"),
                FeedServer.Item("Undated", "http://127.0.0.1/2", "soon"),
                FeedServer.Item("Later", "http://127.0.0.1/3", "Thu, 10 Dec 2026 10:00:20 GMT"));
            FreeRSSMuncher control = new FreeRSSMuncher();
            control.RssFeedURLNo1 = server.Url + "dates.xml";

            string html = Render(control);

            int later = html.IndexOf(">Later</a>");
            int undated = html.IndexOf(">Undated</a>");
            int dated = html.IndexOf(">Dated</a>");
            Assert.True(later >= 0 && later < undated && undated < dated, html);
        }

        [Fact]
        public void SecondRenderShowsTheCachedFeedText()
        {
            server.Feeds["/cached.xml"] = FeedServer.Rss(FeedServer.Item("First text", "http://127.0.0.1/1", "Thu, 10 Dec 2026 10:00:00 GMT"));
            FreeRSSMuncher control = new FreeRSSMuncher();
            control.RssFeedURLNo1 = server.Url + "cached.xml";
            control.EnableRSSCaching = true;
            control.RSSCacheDuration = 1.5;

            Assert.Contains("First text", RenderInPage(control));
            // The feed changes on the server; only a new fetch could show Second text.
            server.Feeds["/cached.xml"] = FeedServer.Rss(FeedServer.Item("Second text", "http://127.0.0.1/2", "Fri, 11 Dec 2026 10:00:00 GMT"));
            string html = RenderInPage(control);

            Assert.Contains("First text", html);
            Assert.DoesNotContain("Second text", html);

            // A read within the duration does not push its end back: the text runs out 1.5 s after the fetch.
            Thread.Sleep(1000);
            // About 1 s after the fetch, still inside 1.5 s. Had this read pushed the end back to
            // about 2.5 s, the render at about 2 s would still show First text.
            Assert.Contains("First text", RenderInPage(control));
            Thread.Sleep(1000);
            // About 2 s after the fetch the cached text has run out, so the changed feed is
            // fetched.
            Assert.Contains("Second text", RenderInPage(control));
        }

        [Fact]
        public void UncachedFeedIsFetchedAgainOnEveryRender()
        {
            server.Feeds["/live.xml"] = FeedServer.Rss(FeedServer.Item("Live one", "http://127.0.0.1/1", "Thu, 10 Dec 2026 10:00:00 GMT"));
            FreeRSSMuncher control = new FreeRSSMuncher();
            control.RssFeedURLNo1 = server.Url + "live.xml";

            Assert.Contains("Live one", RenderInPage(control));
            server.Feeds["/live.xml"] = FeedServer.Rss(FeedServer.Item("Live two", "http://127.0.0.1/2", "Fri, 11 Dec 2026 10:00:00 GMT"));
            // Without EnableRSSCaching each render asks the server again, so the changed text
            // shows at once and stays.
            Assert.Contains("Live two", RenderInPage(control));
            Assert.Contains("Live two", RenderInPage(control));
        }

        [Fact]
        public void AdFromTheAdServiceEndsTheListAndFollowsTheCreditLine()
        {
            server.Feeds["/ad.xml"] = FeedServer.Rss(FeedServer.Item("Paid for", "http://127.0.0.1/p", "Thu, 10 Dec 2026 10:00:00 GMT"));
            // The answer has three parts split by <newpart>: the ad's title, its link and HTML
            // placed after the credit line. FeedServer escapes it in the SOAP body, so the control
            // gets it as written.
            server.AdAnswer = "Ad title<newpart>http://127.0.0.1/ad<newpart><b>Bottom part</b>";
            FreeRSSMuncher control = new FreeRSSMuncher();
            control.RssFeedURLNo1 = server.Url + "ad.xml";

            string html = RenderInPage(control);

            // The ad is the last list entry, with "[Ad] " before its title, in the item style.
            Assert.Contains(">Paid for</a><br /><a href=\"http://127.0.0.1/ad\"  style=\"color:Black\">[Ad] Ad title</a></span>", html);
            Assert.Contains("to your website!</a></div></span><br /><b>Bottom part</b><br />", html);
            // The request body carries the host, client address and first language that
            // BrowserRequest supplies, and the feed URL in use.
            Assert.Contains("<Domain>news.example.org</Domain><ControlVersion>frm 2.00</ControlVersion><rssUsed>" + server.Url
                + "ad.xml</rssUsed><UserIP>127.0.0.2</UserIP><UserCulture>fr-FR</UserCulture>", server.AdRequest);
        }

        [Fact]
        public void FeedsThatFailAreSkipped()
        {
            server.Feeds["/text.xml"] = "this is not XML";
            server.Feeds["/good.xml"] = FeedServer.Rss(FeedServer.Item("Good news", "http://127.0.0.1/g", "Thu, 10 Dec 2026 10:00:00 GMT"));
            FreeRSSMuncher control = new FreeRSSMuncher();
            // missing.xml answers 404, text.xml is not XML and slot 3 is left empty; the feed in
            // slot 4 still shows.
            control.RssFeedURLNo1 = server.Url + "missing.xml";
            control.RssFeedURLNo2 = server.Url + "text.xml";
            control.RssFeedURLNo4 = server.Url + "good.xml";

            string html = Render(control);

            Assert.Contains(">Good news</a>", html);
        }
    }
}
